/*
 * Reads the entry named "ConnectionString" from the application configuration file and returns its
 * connection string. Both methods return the same value; the path argument of the second does not
 * affect the result.
 */
using System;
using System.Configuration;
using Torsalin.Interfaces.Environment;

namespace Torsalin.Environment
{
    /// <summary>
    /// Работа со строкой соединения, хранящейся в конфигурационном файле приложения
    /// </summary>
    public class ConnectionStringsManager : IConnectionStringsManager
    {
        public string GetConnectionString()
        {
            // If the configuration has no entry with this name, the indexer returns null and
            // reading ConnectionString on it throws NullReferenceException.
            return ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
        }


        public string GetConnectionString(string path)
        {
            return ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
        }
    }
}
