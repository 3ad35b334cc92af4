using System;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Torsalin.Interfaces.Environment;
using Torsalin.ReferenceCollector;
using Torsalin.Security.Dongle.Interfaces;

namespace Torsalin.Security.Dongle.Services
{
    /// <summary>
    /// Обертка для работы с MS SQL. Один класс - SqlHelper на все типы запросов (как
    /// INSERT, DELETE и т.д., так и SELECT) Создан для того, чтобы сконцентрировать
    /// весь код по открытию/закрытию соединений в одном месте.
    /// </summary>
    public class SqlHelper: ISqlHelper
    {
        /// <summary>
        /// Stored once at construction, so a later change to the registered connection string
        /// manager does not affect an existing helper.
        /// </summary>
        private string connectionString;

        /// <summary>
        /// Конструктор. Строка соединения берется из зарегистрированного менеджера строк соединения.
        /// </summary>
        public SqlHelper()
        {
            // Resolved through RC at construction time; if nothing is registered for
            // IConnectionStringsManager, RC returns null and this line throws a
            // NullReferenceException.
            connectionString = RC.Get<IConnectionStringsManager>().GetConnectionString();
        }

		/// <summary>
		/// Конструктор. В качестве параметра указывается строка соединения.
		/// </summary>
        public SqlHelper(string connectionString)
        {
            this.connectionString = connectionString;
        }
       
       
       /// <summary>
       /// Своединяется с сервером MS SQL
       /// </summary>
       private SqlConnection getConnection ()
       {
          // Every call gets a fresh, unopened connection; callers open it and are responsible for
          // disposing it.
          return new SqlConnection(connectionString);
       }


        /// <summary>
        /// Выполняет "ненужный" запрос, типа INSERT, DELETE, UPDATE
        /// </summary>
        /// <param name="sqlCommand">SqlCommand</param>
        public void ExecuteNonQuery(SqlCommand sqlCommand)
        {
            try
            {
                // Any connection already assigned to the command is replaced and never disposed by
                // this method.
                sqlCommand.Connection = getConnection ();
                sqlCommand.Connection.Open();
                sqlCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The original exception is not kept as the inner exception; only its message
                // survives, together with the query text and its parameters.
                throw new Exception(
                  String.Format("Error in the SqlHelper.ExecuteNonQuery(){0}", GetErrorText(sqlCommand, ex)));
            }
            finally
            {
                // Runs even when Open fails, so a connection that never opened is still disposed.
                // The command is also disposed, so a caller cannot reuse it after this call.
                sqlCommand.Connection.Dispose ();
                sqlCommand.Dispose();
            }
        }

       /// <summary>
       /// Выполняет такие запросы, как SELECT ?,?,? FROM someTable, которые возвращают только одну
       /// строку и один столбец
       /// </summary>
       /// <param name="sqlCommand">SqlCommand</param>
       public object ExecuteScalar(SqlCommand sqlCommand)
       {
           try
           {
               sqlCommand.Connection = getConnection ();
               sqlCommand.Connection.Open();
               // Returns null for an empty result set and DBNull.Value for a SQL NULL in the first
               // cell.
               return sqlCommand.ExecuteScalar();
           }
           catch (Exception ex)
           {
                throw new Exception(
                  String.Format("Error in the SqlHelper.ExecuteScalar(){0}", GetErrorText(sqlCommand, ex)));
           }
           finally
           {
                sqlCommand.Connection.Dispose ();
                sqlCommand.Dispose();
           }
       }

       /// <summary>
       /// Выполняет такие запросы, как SELECT ?,?,? FROM someTable, которые возвращают только одну
       /// строку и один столбец, преобразовывает его в long
       /// </summary>
       /// <param name="sqlCommand">SqlCommand</param>
       public long ExecuteLong(SqlCommand sqlCommand)
       {
           try
           {
               // DBNull.Value throws an InvalidCastException here, while a null result (no rows)
               // converts to 0.
               return Convert.ToInt64(ExecuteScalar(sqlCommand));
           }
           catch (Exception ex)
           {
               throw new Exception(
                 String.Format("{0}Error in the SqlHelper.ExecuteLong(){0}{1}", System.Environment.NewLine, ex.Message));
           }
       }

       /// <summary>
       /// Выполняет такие запросы, как SELECT ?,?,? FROM someTable, которые возвращают только одну
       /// строку и один столбец, преобразовывает его в строку
       /// </summary>
       /// <param name="sqlCommand">SqlCommand</param>
       public string ExecuteString(SqlCommand sqlCommand)
       {
           try
           {
               // With no rows, ExecuteScalar returns null and this throws a
               // NullReferenceException, which is wrapped below. A SQL NULL gives an empty string.
               return ExecuteScalar(sqlCommand).ToString();
           }
           catch (Exception ex)
           {
               // The message names ExecuteLong even though this is ExecuteString; log searches
               // should expect that text.
               throw new Exception(
                 String.Format("{0}Error in the SqlHelper.ExecuteLong(){0}{1}", System.Environment.NewLine, ex.Message));
           }
       }

       /// <summary>
       /// Выполняет такие запросы, как SELECT ?,?,?, ?, ?,?  FROM someTable, которые возвращают
       /// какое-то количество строк и столбцов
       /// </summary>
       /// <param name="sqlCommand">SqlDataReader</param>
       public  SqlDataReader ExecuteReader(SqlCommand sqlCommand)
       {
           try
           {
               sqlCommand.Connection = getConnection ();
               sqlCommand.Connection.Open();
               // CloseConnection ties the connection to the reader, so the caller must dispose the
               // reader to release the connection.
               return sqlCommand.ExecuteReader(CommandBehavior.CloseConnection);
           }
           catch (Exception ex)
           {
                throw new Exception(
                  String.Format("Error in the SqlHelper.ExecuteReader(){0}", GetErrorText(sqlCommand, ex)));
           }
           finally
           {
                // Only the command is disposed here; the connection stays open for the returned
                // reader. If Open or ExecuteReader fails, the connection is left undisposed.
                sqlCommand.Dispose();
           }
       }

       /// <summary>
       /// Гетает схему данных из таблицы tableName
       /// </summary>
       [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
       public DataTable GetSchemaTable(string sqlTableName)
       {
           using (SqlConnection cn = getConnection())
           {
               using (SqlCommand cmdSchema = cn.CreateCommand())
               {
                   // TOP 0 returns no rows, only column metadata; KeyInfo adds key and base-table
                   // details to the schema.
                   cmdSchema.CommandText = "Select top 0 * From " + QuoteTableName(sqlTableName);
                   cn.Open();
                   // The reader is not disposed explicitly; disposing the connection when the
                   // using block ends closes it.
                   return cmdSchema.ExecuteReader(CommandBehavior.KeyInfo).GetSchemaTable();
               }
           }
       }

       /// <summary>
       /// Экранирует имя таблицы (с учетом схемы) для подстановки в запрос
       /// </summary>
       private static string QuoteTableName(string sqlTableName)
       {
           if (sqlTableName == null)
               return null;

           // Splitting on '.' also breaks apart a bracketed part that contains a dot, e.g. [a.b]
           // becomes the two parts "[a" and "b]".
           string[] nameParts = sqlTableName.Split('.');
           for (int i = 0; i < nameParts.Length; i++)
           {
               string part = nameParts[i].Trim();
               // Already bracketed parts are unwrapped first so they are not bracketed twice. For
               // example, "dbo.[My]]T]" gives "[dbo].[My]]T]]]".
               if (part.StartsWith("[") && part.EndsWith("]") && part.Length >= 2)
                   part = part.Substring(1, part.Length - 2).Replace("]]", "]");
               // Doubling ']' keeps the name inside a single bracketed identifier.
               nameParts[i] = "[" + part.Replace("]", "]]") + "]";
           }
           return String.Join(".", nameParts);
       }

       /// <summary>
       /// Starts with a newline so the text can follow the "Error in ..." prefix directly.
       /// </summary>
       public string GetErrorText(SqlCommand sqlCommand, Exception ex)
       {
           StringBuilder errorText = new StringBuilder();
           errorText.Append(System.Environment.NewLine);
           errorText.Append(GetQueryText(sqlCommand));
           errorText.Append(System.Environment.NewLine);
           errorText.Append("Inner error message:");
           errorText.Append(System.Environment.NewLine);
           errorText.Append(ex.Message);

           return errorText.ToString();
       }

       /// <summary>
       /// Возвращает запрос и его переменные в текстовом варианте
       /// </summary>
       public string GetQueryText(SqlCommand sqlCommand)
       {
           StringBuilder builder = new StringBuilder();
           // A 110-character dashed rule separates the parameter block from the query text.
           builder.AppendLine("".PadRight(110, '-'));
           builder.AppendLine("--Parameters:");
           foreach (SqlParameter sqlParameter in sqlCommand.Parameters)
           {
               builder.Append("Declare ");
               // Parameters may be added with or without '@', but the dump always shows the name
               // with '@'.
               builder.Append(sqlParameter.ParameterName.StartsWith("@") ? sqlParameter.ParameterName : "@" + sqlParameter.ParameterName);
               builder.Append(" ");
               builder.Append(sqlParameter.SqlDbType);
               builder.Append(" = ");
               // A DBNull.Value parameter is not null, so it reaches the type branches below; for
               // date types the cast to DateTime then throws.
               if (sqlParameter.Value == null)
               {
                   builder.Append("Null");
               }
               else if (sqlParameter.SqlDbType == SqlDbType.Bit)
               {
                   // Compares against the text "True", so a Bit value given as the integer 1 is
                   // printed as 0.
                   builder.Append(sqlParameter.Value.ToString() == "True" ? "1" : "0");
               }
               else if (sqlParameter.SqlDbType == SqlDbType.VarChar ||
                   sqlParameter.SqlDbType == SqlDbType.NVarChar)
               {
                   // Quotes inside the value are not doubled, so the output may not be valid SQL
                   // to rerun.
                   builder.AppendFormat("'{0}'", sqlParameter.Value);
               }
               else if (
                   sqlParameter.SqlDbType == SqlDbType.Date ||
                   sqlParameter.SqlDbType == SqlDbType.DateTime ||
                   sqlParameter.SqlDbType == SqlDbType.DateTime2)
               {
                   // The compact yyyyMMddHHmmss form, e.g. 2020-01-02 03:04:05 becomes
                   // '20200102030405', loses fractional seconds.
                   builder.AppendFormat("'{0}'", ((DateTime)sqlParameter.Value).ToString("yyyyMMddHHmmss"));
               }
               else
               {
                   builder.Append(sqlParameter.Value);
               }
               builder.AppendLine("");
           }
           builder.AppendLine("".PadRight(110, '-'));
           builder.AppendLine("--Query:");
           builder.AppendLine(sqlCommand.CommandText);

           return builder.ToString();
       }

       /// <summary>
       /// Выполняет запрос и возвращает таблицу DataTable  
       /// </summary>
       /// <param name="sqlCommand">SqlCommand</param>
       [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
       public DataTable ExecuteTable(SqlCommand sqlCommand)
       {
           try
           {
               sqlCommand.Connection = getConnection ();
               // The adapter sees an already open connection and leaves it open after Fill;
               // the finally block disposes that connection.
               sqlCommand.Connection.Open();

               DataTable dataTable = new DataTable();

               using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand))
               {
                   sqlDataAdapter.Fill(dataTable);
               }

               return dataTable;
           }
           catch (Exception ex)
           {
                throw new Exception(
                  String.Format("Error in the SqlHelper.ExecuteTable(){0}", GetErrorText(sqlCommand, ex)));
           }
           finally
           {
                // Both the connection and the command are disposed here.
                sqlCommand.Connection.Dispose ();
                sqlCommand.Dispose();
           }
       }

       /// <summary>
       /// Выполняет добавление данных в таблицу через использование SqlBulkCopy  
       /// </summary>
       /// <param name="tableName">Название таблицы</param>
       /// <param name="dtData">Данные</param>
       public void ExecuteInsertBulk(string tableName, DataTable dtData)
       {
           SqlBulkCopy sqlBulk = null;
           try
           {
               // Only the connection string is used; the connection object created here is never
               // opened or disposed.
               sqlBulk = new SqlBulkCopy(this.getConnection().ConnectionString);
               sqlBulk.DestinationTableName = tableName;
               
               //Мапим колонки
               for (int i = 0; i < dtData.Columns.Count; i++)
               {
                   // Columns are mapped by name, so the destination table must have a column for
                   // every DataTable column name, and column order does not matter.
                   sqlBulk.ColumnMappings.Add(
                       new SqlBulkCopyColumnMapping(dtData.Columns[i].ColumnName, dtData.Columns[i].ColumnName));
               }
               sqlBulk.WriteToServer(dtData);
           }
           catch (Exception ex)
           {
               // Only the message is rethrown, with no table name or inner exception.
               throw new Exception(
                 String.Format("Error in the SqlHelper.ExecuteInsertBulk(){0}", ex.Message));
           }
           finally
           {
               if (sqlBulk != null)
                   sqlBulk.Close();
           }
       }
    }
}
