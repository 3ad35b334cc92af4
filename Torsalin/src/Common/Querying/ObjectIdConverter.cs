/*
 * Normalizes an object id into either a Guid or a string of at most 10 characters. For example,
 * integer 42 becomes eight spaces followed by "42", and "ABCDEFGHIJKL" keeps its last ten
 * characters, "CDEFGHIJKL".
 */
using System;

namespace Torsalin.Common.Querying
{
	public class ObjectIdConverter
	{
		public static void PrepareObjectId(object idAsObject, out string idAsString, out Guid? idAsGuid)
		{
			// код ниже приводит Id к определенному формату
			idAsString = idAsObject as string;
			idAsGuid = null;

			// A null input leaves both outputs null.
			if (null == idAsString)
				if (idAsObject is Guid)
					idAsGuid = (Guid)idAsObject;
				else if (idAsObject is byte || idAsObject is short || idAsObject is int || idAsObject is long)
					idAsString = string.Format("{0,10}", idAsObject);
				else if (idAsObject != null)
					idAsString = idAsObject.ToString();

			if (null != idAsString && idAsString.Length > 10)
				idAsString = idAsString.Substring(idAsString.Length - 10);
		}
	}
}
