/*
 * Lets the downloader read and write the local SQLite database through one connection opened by
 * Initialize. Get<T> reads every row of the table named after T, copies each column into the
 * same-named writable property ignoring case, and then filters the objects in memory. Save<T>
 * upserts each entity inside a single transaction: it tries an UPDATE by key and falls back to an
 * INSERT when no row changed. Initialize must run before Get or Save, because both use the
 * connection. Dispose releases the connection, and later Dispose calls do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Objects;
using System.Data.SQLite;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using DataBaseSQLite;
using Torsalin.Download;

namespace ObleNix.Download
{
    /// <summary>
    /// Доступ к локальной базе (SQLite) для загрузчика справочников: строки таблицы с именем класса
    /// (Data.SellaBex.Model) читаются в объекты по именам столбцов и сохраняются обратно по ключу
    /// (id или свойство «ИмяКлассаId»).
    /// </summary>
    public class LocalDbContextProvider : IDataAccess
    {
        /// <summary>
        /// The connection is null until Initialize runs and again after Dispose.
        /// </summary>
        private SQLiteConnection connection;
        private bool disposed;

        /// <summary>
        /// Строка подключения к локальной базе ("Data Source=..."; путь может начинаться с ${basedir}).
        /// </summary>
        public string ConnectionString { get; set; }

        public void Initialize()
        {
            // Repeated calls keep the first open connection. A ConnectionString changed after that
            // point is ignored.
            if (connection != null)
                return;
            var builder = new SQLiteConnectionStringBuilder(ConnectionString);
            // Only the data source is rewritten; every other key of the connection string is kept
            // as given.
            builder.DataSource = VDB.ResolveSpecialfolderPath(builder.DataSource);
            connection = new SQLiteConnection(builder.ConnectionString);
            connection.Open();
        }

        /// <summary>
        /// Запросы к ObjectQuery выполняет только удаленная сторона.
        /// </summary>
        public IList<T> Get<T>(Expression<Func<ObjectQuery<T>, IQueryable<T>>> query) where T : class
        {
            // This overload always throws.
            throw new NotSupportedException();
        }

        public IList<T> Get<T>(Func<T, bool> query) where T : class
        {
            var result = new List<T>();
            // The whole table is read, because the query delegate is applied only after each
            // object has been built.
            using (var cmd = new SQLiteCommand("select * from \"" + typeof(T).Name + "\"", connection))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // T needs a public parameterless constructor.
                    var item = Activator.CreateInstance<T>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        PropertyInfo prop = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        // A column with no matching property, a read-only property, or a NULL
                        // value leaves the property at its default.
                        if (prop == null || !prop.CanWrite || reader.IsDBNull(i))
                            continue;
                        // Nullable types are unwrapped because Convert.ChangeType cannot convert
                        // to Nullable<T>. For example, an INTEGER read as Int64 into an int?
                        // property becomes an Int32. A value that cannot be converted throws and
                        // ends the read.
                        Type type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                        prop.SetValue(item, Convert.ChangeType(reader.GetValue(i), type), null);
                    }
                    // A null query keeps every row.
                    if (query == null || query(item))
                        result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Каждая запись обновляется по ключу, а если такой строки нет - добавляется. Столбцы таблицы,
        /// которых нет в классе, не меняются.
        /// </summary>
        public void Save<T>(List<T> entities) where T : class
        {
            // All entities share one transaction. If anything throws before Commit, disposing the
            // transaction rolls back every write.
            using (var tran = connection.BeginTransaction())
            {
                foreach (object entity in entities)
                {
                    // The table name comes from the entity's runtime type, not from T.
                    Type type = entity.GetType();
                    // Only primitive, string, decimal and DateTime properties (nullable or not)
                    // are treated as columns; other properties are skipped.
                    PropertyInfo[] props = type.GetProperties().Where(p => p.CanRead && IsColumn(p.PropertyType)).ToArray();
                    // The key is the property named exactly "id", or else "<TypeName>Id". If
                    // neither exists, First throws InvalidOperationException.
                    PropertyInfo key = props.FirstOrDefault(p => p.Name == "id")
                                       ?? props.First(p => p.Name == type.Name + "Id");
                    using (var cmd = new SQLiteCommand(connection) { Transaction = tran })
                    {
                        // Parameters @p0…@pN follow property order and are shared by both the
                        // UPDATE and the INSERT. Null values are sent as DBNull.
                        for (int i = 0; i < props.Length; i++)
                            cmd.Parameters.AddWithValue("@p" + i, props[i].GetValue(entity, null) ?? DBNull.Value);
                        // For example, a Region class with id and name produces: update "Region"
                        // set id = @p0, name = @p1 where id = @p0.
                        cmd.CommandText = "update \"" + type.Name + "\" set "
                                          + string.Join(", ", props.Select((p, i) => p.Name + " = @p" + i))
                                          + " where " + key.Name + " = @p" + Array.IndexOf(props, key);
                        // When zero rows are updated, the same command and parameters are reused
                        // for the INSERT.
                        if (cmd.ExecuteNonQuery() == 0)
                        {
                            cmd.CommandText = "insert into \"" + type.Name + "\" (" + string.Join(", ", props.Select(p => p.Name))
                                              + ") values (" + string.Join(", ", props.Select((p, i) => "@p" + i)) + ")";
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                tran.Commit();
            }
        }

        private static bool IsColumn(Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime);
        }

        public void Dispose()
        {
            if (disposed)
                return;
            if (connection != null)
                connection.Dispose();
            connection = null;
            disposed = true;
        }
    }
}
