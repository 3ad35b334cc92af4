// Stand-in for SQL Server Management Objects (Microsoft.SqlServer.Management.Smo), which is not
// served here, written from the calls Dumper2 makes. It reads the schema of the connected SQLite
// database: tables from sqlite_master, columns, keys, indexes and foreign keys from the
// table_info, index_list, index_info and foreign_key_list pragmas, sizes from dbstat; the tables'
// extended properties from table _ExtendedProperties (TableName, Name, Value), where Alter writes
// them. The schema name ("dbo") is not used: a SQLite database has one set of tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Smo
{
    public enum IndexKeyType { None = 0, DriPrimaryKey = 1, DriUniqueKey = 2 }

    public enum ForeignKeyAction { NoAction = 0, Cascade = 1, SetNull = 2, SetDefault = 3 }

    public class Server
    {
        /// <summary>
        /// This stub ignores the serverInstance argument: SMO's Server connects to that instance,
        /// while here a database is reached only through ConnectionContext.ConnectionString.
        /// </summary>
        public Server(string serverInstance)
        {
            ConnectionContext = new ServerConnection();
            Databases = new DatabaseCollection(this);
        }

        public ServerConnection ConnectionContext { get; private set; }
        public DatabaseCollection Databases { get; private set; }
    }

    public class DatabaseCollection
    {
        private readonly Server _server;
        private Database _database;

        internal DatabaseCollection(Server server) { _server = server; }

        /// <summary>
        /// The connection opens one database file, so every name gives that database.
        /// </summary>
        public Database this[string name]
        {
            get
            {
                if (_database == null)
                    _database = new Database(_server.ConnectionContext);
                return _database;
            }
        }
    }

    public class Database
    {
        internal Database(ServerConnection connection) { Tables = new TableCollection(connection); }
        public TableCollection Tables { get; private set; }
    }

    /// <summary>
    /// A list looked up by name, case-insensitively as SQLite matches names.
    /// </summary>
    public class NamedCollection<T> : IEnumerable<T>
    {
        private List<T> _items;
        private readonly Func<T, string> _nameOf;
        protected Func<List<T>> Load;

        internal NamedCollection(Func<List<T>> load, Func<T, string> nameOf)
        {
            Load = load;
            _nameOf = nameOf;
        }

        private List<T> Items
        {
            get
            {
                if (_items == null)
                    _items = Load();
                return _items;
            }
        }

        public int Count { get { return Items.Count; } }
        public T this[int index] { get { return Items[index]; } }

        public T this[string name]
        {
            get
            {
                foreach (T item in Items)
                    if (string.Equals(_nameOf(item), name, StringComparison.OrdinalIgnoreCase))
                        return item;
                return default(T);
            }
        }

        public bool Contains(string name) { return this[name] != null; }
        public void Refresh() { _items = null; }
        public void Add(T item) { Items.Add(item); }

        public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TableCollection : NamedCollection<Table>
    {
        internal TableCollection(ServerConnection connection)
            : base(null, t => t.Name)
        {
            Load = () =>
            {
                List<Table> tables = new List<Table>();
                foreach (DataRow row in connection.Query("select name from sqlite_master where type = 'table' and name not like 'sqlite[_]%' escape '[' order by rowid", null).Rows)
                    tables.Add(new Table(this, connection, row["name"].ToString()));
                return tables;
            };
        }

        /// <summary>
        /// This stub ignores the schema argument, so a table of that name matches whatever schema
        /// is asked for. SMO looks the table up by both name and schema.
        /// </summary>
        public Table this[string name, string schema] { get { return this[name]; } }
        public bool Contains(string name, string schema) { return Contains(name); }
    }

    public class ColumnCollection : NamedCollection<Column>
    {
        internal ColumnCollection(Func<List<Column>> load) : base(load, c => c.Name) { }
    }

    public class IndexCollection : NamedCollection<Index>
    {
        internal IndexCollection(Func<List<Index>> load) : base(load, i => i.Name) { }
    }

    public class IndexedColumnCollection : NamedCollection<IndexedColumn>
    {
        internal IndexedColumnCollection() : base(() => new List<IndexedColumn>(), c => c.Name) { }
    }

    public class ForeignKeyCollection : NamedCollection<ForeignKey>
    {
        internal ForeignKeyCollection(Func<List<ForeignKey>> load) : base(load, f => f.Name) { }
    }

    public class ForeignKeyColumnCollection : NamedCollection<ForeignKeyColumn>
    {
        internal ForeignKeyColumnCollection() : base(() => new List<ForeignKeyColumn>(), c => c.Name) { }
    }

    public class ExtendedPropertyCollection : NamedCollection<ExtendedProperty>
    {
        internal ExtendedPropertyCollection(Func<List<ExtendedProperty>> load) : base(load, p => p.Name) { }
    }

    public class Table
    {
        private readonly TableCollection _tables;
        private readonly ServerConnection _connection;

        internal Table(TableCollection tables, ServerConnection connection, string name)
        {
            _tables = tables;
            _connection = connection;
            Name = name;
            Columns = new ColumnCollection(LoadColumns);
            Indexes = new IndexCollection(LoadIndexes);
            ForeignKeys = new ForeignKeyCollection(LoadForeignKeys);
            ExtendedProperties = new ExtendedPropertyCollection(LoadExtendedProperties);
        }

        public string Name { get; private set; }
        public ColumnCollection Columns { get; private set; }
        public IndexCollection Indexes { get; private set; }
        public ForeignKeyCollection ForeignKeys { get; private set; }

        /// <summary>
        /// The table's rows of _ExtendedProperties; what is added or changed is written by Alter.
        /// </summary>
        public ExtendedPropertyCollection ExtendedProperties { get; private set; }

        /// <summary>Pages of the table, in kilobytes.</summary>
        public double DataSpaceUsed { get { return SpaceUsed("select sum(pgsize) from dbstat where name = @name"); } }

        /// <summary>Pages of the table's indexes, in kilobytes.</summary>
        public double IndexSpaceUsed { get { return SpaceUsed("select sum(pgsize) from dbstat where name in (select name from sqlite_master where type = 'index' and tbl_name = @name)"); } }

        public void Refresh()
        {
            Columns.Refresh();
            Indexes.Refresh();
            ForeignKeys.Refresh();
        }

        /// <summary>
        /// Writes the extended properties into _ExtendedProperties.
        /// </summary>
        public void Alter()
        {
            foreach (ExtendedProperty property in ExtendedProperties)
                _connection.Execute("insert or replace into _ExtendedProperties (TableName, Name, Value) values (@table, @name, @value)",
                    "@table", Name, "@name", property.Name, "@value", property.Value);
        }

        private List<ExtendedProperty> LoadExtendedProperties()
        {
            List<ExtendedProperty> properties = new List<ExtendedProperty>();
            foreach (DataRow row in _connection.Query("select Name, Value from _ExtendedProperties where TableName = @name", Name).Rows)
                properties.Add(new ExtendedProperty(this, row["Name"].ToString()) { Value = row["Value"] });
            return properties;
        }

        private double SpaceUsed(string sql)
        {
            object bytes = _connection.ExecuteScalar(sql, Name);
            return bytes is DBNull || bytes == null ? 0 : Convert.ToDouble(bytes) / 1024;
        }

        private DataTable TableInfo()
        {
            return _connection.Query("select * from pragma_table_info(@name) order by cid", Name);
        }

        private List<Column> LoadColumns()
        {
            List<Column> columns = new List<Column>();
            DataTable info = TableInfo();
            string sql = Convert.ToString(_connection.ExecuteScalar("select sql from sqlite_master where type = 'table' and name = @name", Name));
            bool autoincrement = sql.IndexOf("autoincrement", StringComparison.OrdinalIgnoreCase) >= 0;
            foreach (DataRow row in info.Rows)
            {
                Column column = new Column();
                column.Name = row["name"].ToString();
                // Only an INTEGER PRIMARY KEY declared AUTOINCREMENT numbers itself as an identity does.
                column.Identity = autoincrement && Convert.ToInt32(row["pk"]) == 1 &&
                    string.Equals(row["type"].ToString(), "integer", StringComparison.OrdinalIgnoreCase);
                columns.Add(column);
            }
            return columns;
        }

        private List<Index> LoadIndexes()
        {
            List<Index> indexes = new List<Index>();
            DataTable list = _connection.Query("select * from pragma_index_list(@name) order by seq desc", Name);

            // The primary key: its columns in key order, under the name of SQLite's index for it
            // (a rowid table's INTEGER PRIMARY KEY has none, so it is named as SQL Server would).
            List<DataRow> pkColumns = new List<DataRow>();
            foreach (DataRow row in TableInfo().Rows)
                if (Convert.ToInt32(row["pk"]) > 0)
                    pkColumns.Add(row);
            if (pkColumns.Count > 0)
            {
                pkColumns.Sort((a, b) => Convert.ToInt32(a["pk"]).CompareTo(Convert.ToInt32(b["pk"])));
                Index pk = new Index("PK_" + Name, IndexKeyType.DriPrimaryKey, true);
                foreach (DataRow row in list.Rows)
                    if (row["origin"].ToString() == "pk")
                        pk.Name = row["name"].ToString();
                foreach (DataRow row in pkColumns)
                    pk.IndexedColumns.Add(new IndexedColumn(row["name"].ToString()));
                indexes.Add(pk);
            }

            foreach (DataRow row in list.Rows)
            {
                if (row["origin"].ToString() == "pk")
                    continue;
                Index index = new Index(row["name"].ToString(),
                    row["origin"].ToString() == "u" ? IndexKeyType.DriUniqueKey : IndexKeyType.None,
                    Convert.ToInt32(row["unique"]) == 1);
                foreach (DataRow col in _connection.Query("select name from pragma_index_info(@name) order by seqno", index.Name).Rows)
                    index.IndexedColumns.Add(new IndexedColumn(col["name"].ToString()));
                indexes.Add(index);
            }
            return indexes;
        }

        private List<ForeignKey> LoadForeignKeys()
        {
            List<ForeignKey> keys = new List<ForeignKey>();
            ForeignKey key = null;
            List<string> referencedColumns = null;
            foreach (DataRow row in _connection.Query("select * from pragma_foreign_key_list(@name) order by id desc, seq", Name).Rows)
            {
                if (key == null || Convert.ToInt32(row["seq"]) == 0)
                {
                    if (key != null)
                        key.ReferencedKey = FindReferencedKey(key.ReferencedTable, referencedColumns);
                    key = new ForeignKey();
                    key.Name = "FK_" + Name + "_" + row["table"] + "_" + row["id"];
                    Table referenced = _tables[row["table"].ToString()];
                    key.ReferencedTable = referenced != null ? referenced.Name : row["table"].ToString();
                    key.DeleteAction = DeleteActionOf(row["on_delete"].ToString());
                    referencedColumns = new List<string>();
                    keys.Add(key);
                }
                key.Columns.Add(new ForeignKeyColumn(row["from"].ToString()));
                if (!(row["to"] is DBNull))
                    referencedColumns.Add(row["to"].ToString());
            }
            if (key != null)
                key.ReferencedKey = FindReferencedKey(key.ReferencedTable, referencedColumns);
            return keys;
        }

        /// <summary>
        /// The name of the referenced table's key whose columns the foreign key names; no
        /// columns named means its primary key.
        /// </summary>
        private string FindReferencedKey(string tableName, List<string> columns)
        {
            Table table = _tables[tableName];
            if (table == null)
                return null;
            foreach (Index index in table.Indexes)
            {
                if (columns.Count == 0 && index.IndexKeyType == IndexKeyType.DriPrimaryKey)
                    return index.Name;
                if (columns.Count == index.IndexedColumns.Count && index.IsUnique)
                {
                    bool same = true;
                    for (int i = 0; i < columns.Count; i++)
                        same &= string.Equals(columns[i], index.IndexedColumns[i].Name, StringComparison.OrdinalIgnoreCase);
                    if (same)
                        return index.Name;
                }
            }
            return null;
        }

        private static ForeignKeyAction DeleteActionOf(string action)
        {
            switch (action.ToUpperInvariant())
            {
                case "CASCADE": return ForeignKeyAction.Cascade;
                case "SET NULL": return ForeignKeyAction.SetNull;
                case "SET DEFAULT": return ForeignKeyAction.SetDefault;
                default: return ForeignKeyAction.NoAction;
            }
        }
    }

    public class Column
    {
        public string Name { get; internal set; }
        public bool Identity { get; internal set; }
    }

    public class Index
    {
        internal Index(string name, IndexKeyType keyType, bool isUnique)
        {
            Name = name;
            IndexKeyType = keyType;
            IsUnique = isUnique;
            IndexedColumns = new IndexedColumnCollection();
        }

        public string Name { get; internal set; }
        public IndexKeyType IndexKeyType { get; private set; }
        public bool IsUnique { get; private set; }
        public IndexedColumnCollection IndexedColumns { get; private set; }
    }

    public class IndexedColumn
    {
        internal IndexedColumn(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class ForeignKey
    {
        internal ForeignKey()
        {
            Columns = new ForeignKeyColumnCollection();
        }

        public string Name { get; internal set; }
        public string ReferencedTable { get; internal set; }
        public string ReferencedKey { get; internal set; }
        public ForeignKeyAction DeleteAction { get; internal set; }
        public ForeignKeyColumnCollection Columns { get; private set; }
    }

    public class ForeignKeyColumn
    {
        internal ForeignKeyColumn(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class ExtendedProperty
    {
        /// <summary>
        /// This stub ignores the parent argument, so the property keeps no link to its table; SMO's
        /// ExtendedProperty keeps it as its Parent.
        /// </summary>
        public ExtendedProperty(Table parent, string name) { Name = name; }
        public string Name { get; private set; }
        public object Value { get; set; }
    }
}
