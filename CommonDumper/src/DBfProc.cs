/*
 * Plain data holders describe database dump and import work: a pending import step with its
 * command and parameters, a serializable copy of such a step, per-table dump settings, and the
 * arguments for a pre-import hook that can be cancelled.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Common.Dumper
{
	public class ImportElement
	{
		public Dumper2.DumpOperations Operation;
		public Hashtable Parameters;
		public string TableName;
		public string SqlCommand;
		public string BaseCommand;
		public object Tag;
	}

	public class DumpRule
	{
		public Dictionary<string, System.Collections.Specialized.StringCollection> ProtectedFields = new Dictionary<string,System.Collections.Specialized.StringCollection>();
	}

	[System.Serializable()]
	public class ImportElementForStore
	{
		public Dumper2.DumpOperations Operation;
		public string TableName;
		public string SqlCommand;
		public object Tag;
		public ArrayList Keys = new ArrayList();
		public ArrayList Values = new ArrayList();

		/// <summary>
		/// Keys and Values stay parallel, with index i of each forming one parameter; BaseCommand
		/// is not copied, and calling this twice appends a second set.
		/// </summary>
		public void LoadFromImpElem( ImportElement elem )
		{
			this.Operation = elem.Operation;
			this.TableName = elem.TableName;
			this.SqlCommand = elem.SqlCommand;
			this.Tag = elem.Tag;

			// A null Parameters table makes this foreach throw NullReferenceException; entries
			// come out in Hashtable enumeration order.
			foreach ( DictionaryEntry kvp in elem.Parameters )
			{
				this.Keys.Add(kvp.Key);
				this.Values.Add(kvp.Value);
			}
		}
	}

	public class TableDescriptor
	{
		public string TableName;
		public Dumper2.TypeOfTables TableType;
		public Dumper2.DumpType DumpType;
		public string Caption;

		public bool DisableIdentities;
		public bool StoringWithShcema = true;

		/// <summary>
		/// Starts at -1 until a size is assigned.
		/// </summary>
		public long TableSize = -1;
	}

	public class DataBeforeImportArguments
	{
		public  DataBeforeImportArguments(string _TableName,Dumper2.DumpOperations _Operation,string _CommandText,Hashtable _Parameters,object _Tag)
		{
			TableName    = _TableName;
			Operation    = _Operation;
			CommandText  = _CommandText;
			Parameters   = _Parameters;
			Tag          = _Tag;
		}
		public  string   TableName;
		public  Dumper2.DumpOperations     Operation;
		public  string   CommandText;
		public  Hashtable Parameters;
		public  object   Tag;

		/// <summary>
		/// Starts false; the constructor leaves it unset.
		/// </summary>
		public	bool	 Cancel = false;
	}
}
