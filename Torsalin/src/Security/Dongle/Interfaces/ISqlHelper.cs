using System;
using System.Data;
using System.Data.SqlClient;

namespace Torsalin.Security.Dongle.Interfaces
{
    /// <summary>
    /// Runs SqlCommand objects against the database that holds the key data. ExecuteLong and
    /// ExecuteString return the first field of the result as Int64 or String. ExecuteReader returns
    /// an open SqlDataReader, which the caller must close or dispose to free the reader.
    /// GetErrorText and GetQueryText build text from the command for use in logs and error
    /// messages.
    /// </summary>
    public interface ISqlHelper
    {
        /// <summary>
        /// Выполняет sql-запрос sqlCommand.
        /// </summary>
        /// <param name="sqlCommand">Команда sql.</param>
        void ExecuteNonQuery(SqlCommand sqlCommand);

        /// <summary>
        /// Выполняет sql-запрос sqlCommand и возвращает первое поле.
        /// </summary>
        /// <param name="sqlCommand">Команда sql.</param>
        /// <returns>Первое поле.</returns>
        object ExecuteScalar(SqlCommand sqlCommand);

        /// <summary>
        /// Выполняет sql-запрос sqlCommand и возвращает первое поле как Int64.
        /// </summary>
        /// <param name="sqlCommand">Команда sql.</param>
        /// <returns>Первое поле.</returns>
        long ExecuteLong(SqlCommand sqlCommand);

        /// <summary>
        /// Выполняет sql-запрос sqlCommand и возвращает первое поле как String.
        /// </summary>
        /// <param name="sqlCommand">Команда sql.</param>
        /// <returns>Первое поле.</returns>
        string ExecuteString(SqlCommand sqlCommand);

        /// <summary>
        /// Выполняет sql-запрос sqlCommand и возвращает sqlDataReader.
        /// </summary>
        /// <param name="sqlCommand">Команда sql.</param>
        /// <returns>sqlDataReader.</returns>
        SqlDataReader ExecuteReader(SqlCommand sqlCommand);

        /// <summary>
        /// Читает из таблицы sqlTableName структуру в виде DataTable.
        /// </summary>
        /// <param name="sqlTableName">Имя таблицы.</param>
        /// <returns>DataTable.</returns>
        DataTable GetSchemaTable(string sqlTableName);

        /// <summary>
        /// Выводит текст ошибки при выполнении SqlCommand.
        /// </summary>
        /// <param name="sqlCommand">Команда sql.</param>
        /// <param Name="ex">Текст соощения об ошибки.</param>
        /// <returns>Текст ошибки.</returns>
        string GetErrorText(SqlCommand sqlCommand, Exception ex);

        /// <summary>
        /// Выводит запрос для sqlCommand.
        /// </summary>
        /// <param name="sqlCommand">Команда sql.</param>
        /// <returns>Запрос.</returns>
        string GetQueryText(SqlCommand sqlCommand);
    }
}
