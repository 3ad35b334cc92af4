/*
 * Plain data records for database import: a pending element with a parameter Hashtable, a
 * serializable copy of it, a table descriptor, and the arguments given to a before-import handler.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Dumper;
using System.Data.SqlClient;
using System.Data.SQLite;

namespace DataBaseSQLite
{
    public class ImportElement
    {
        public DumpOperations Operation;
        public string TableName;
        public Hashtable Parameters;
        public string SqlCommand;
        public string BaseCommand;
        public object Tag;
    }

    /// <summary>
    /// Serializable counterpart of ImportElement. BaseCommand is not carried over, and the
    /// Hashtable parameters are split into parallel Keys and Values lists.
    /// </summary>
    [Serializable]
    public class ImportElementForStore
    {
        public DumpOperations Operation;
        public string TableName;
        public string SqlCommand;
        public object Tag;
        public ArrayList Keys = new ArrayList();
        public ArrayList Values = new ArrayList();
        /// <summary>
        /// Appends each parameter pair so that Keys[i] pairs with Values[i]. Calling it again
        /// appends to the lists rather than replacing them, and a null Parameters throws in the
        /// foreach.
        /// </summary>
        public void LoadFromImpElem(ImportElement elem)
        {
            Operation = elem.Operation;
            TableName = elem.TableName;
            SqlCommand = elem.SqlCommand;
            Tag = elem.Tag;

            foreach (DictionaryEntry _Item in elem.Parameters)
            {
                Keys.Add(_Item.Key);
                Values.Add(_Item.Value);
            }
        }
    }

    public class TableDescriptor
    {
        public string TableName;
        public TypeOfTables TableType;
        public DumpType DumpType;
        public string Caption;
        public bool StoringWithShcema;
        public bool DisableIdentities;
        /// <summary>
        /// Starts at -1 until a size is assigned.
        /// </summary>
        public long TableSize = -1;
    }

    public class DataBeforeImportArguments
    {
        public string TableName;
        public DumpOperations Operation;
        public string CommandText;
        public Hashtable Parameters;
        public object Tag;
        /// <summary>
        /// Not a constructor parameter, so it starts false until a handler sets it.
        /// </summary>
        public bool Cancel;
        public DataBeforeImportArguments(string _TableName, DumpOperations _Operation, string _CommandText, Hashtable _Parameters, object _Tag)
        {
            this.TableName = _TableName;
            this.Operation = _Operation;
            this.CommandText = _CommandText;
            this.Parameters = _Parameters;
            this.Tag = _Tag;
        }
    }
}
