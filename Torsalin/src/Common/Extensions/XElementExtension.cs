/*
 * Converts a LINQ to XML element into a System.Xml XmlElement by serializing it to text and
 * parsing that text into a new XmlDocument.
 */
using System.Xml.Linq;
using System.Xml;

namespace Torsalin.Common.Extensions
{
    public static class XElementExtension
    {
        public static System.Xml.XmlElement ToXmlNode(this XElement elem)
        {
            var retVal = new XmlDocument(); retVal.LoadXml(elem.ToString());
            return retVal.DocumentElement;
        }
    }
}
