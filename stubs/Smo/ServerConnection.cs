// Stand-in for Microsoft.SqlServer.Management.Common.ServerConnection (SMO is not served here),
// written from the calls Dumper2 makes: it runs the given SQL on the SQLite database that the
// connection string names.
using System.Data;
using System.Data.SQLite;

namespace Microsoft.SqlServer.Management.Common
{
    /// <summary>
    /// SqlConnectionObject gives a SQLiteConnection, made on first use from ConnectionString, where
    /// the library's ServerConnection gives a SqlConnection to a SQL Server instance.
    /// </summary>
    public class ServerConnection
    {
        private SQLiteConnection _connection;
        private string _connectionString;

        public string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                Disconnect();
                _connection = null;
                _connectionString = value;
            }
        }

        public SQLiteConnection SqlConnectionObject
        {
            get
            {
                if (_connection == null)
                    _connection = new SQLiteConnection(_connectionString);
                return _connection;
            }
        }

        public void Connect()
        {
            if (SqlConnectionObject.State != ConnectionState.Open)
                SqlConnectionObject.Open();
        }

        public void Disconnect()
        {
            if (_connection != null)
                _connection.Close();
        }

        /// <summary>
        /// This returns a SQLite reader on the one shared connection, where the library's method
        /// returns a SqlDataReader read from SQL Server.
        /// </summary>
        public IDataReader ExecuteReader(string sqlCommand)
        {
            lock (this)
            {
                Connect();
                SQLiteCommand cmd = SqlConnectionObject.CreateCommand();
                cmd.CommandText = sqlCommand;
                return cmd.ExecuteReader();
            }
        }

        public object ExecuteScalar(string sqlCommand)
        {
            return ExecuteScalar(sqlCommand, null);
        }

        /// <summary>
        /// Runs the command with the given parameters; used by the schema readers in Smo.cs.
        /// </summary>
        internal object ExecuteScalar(string sqlCommand, string name)
        {
            lock (this)
            {
                Connect();
                using (SQLiteCommand cmd = SqlConnectionObject.CreateCommand())
                {
                    cmd.CommandText = sqlCommand;
                    if (name != null)
                        cmd.Parameters.AddWithValue("@name", name);
                    return cmd.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Runs a command with parameters given as name, value pairs; used by Table.Alter.
        /// </summary>
        internal void Execute(string sqlCommand, params object[] parameters)
        {
            lock (this)
            {
                Connect();
                using (SQLiteCommand cmd = SqlConnectionObject.CreateCommand())
                {
                    cmd.CommandText = sqlCommand;
                    for (int i = 0; i < parameters.Length; i += 2)
                        cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        internal DataTable Query(string sqlCommand, string name)
        {
            lock (this)
            {
                Connect();
                using (SQLiteCommand cmd = SqlConnectionObject.CreateCommand())
                {
                    cmd.CommandText = sqlCommand;
                    if (name != null)
                        cmd.Parameters.AddWithValue("@name", name);
                    DataTable result = new DataTable();
                    using (SQLiteDataReader rd = cmd.ExecuteReader())
                    {
                        for (int i = 0; i < rd.FieldCount; i++)
                            result.Columns.Add(rd.GetName(i), typeof(object));
                        object[] values = new object[rd.FieldCount];
                        while (rd.Read())
                        {
                            rd.GetValues(values);
                            result.Rows.Add(values);
                        }
                    }
                    return result;
                }
            }
        }
    }
}
