using System;
using System.Configuration;

namespace Torsalin.Environment
{
    /// <summary>
    /// Gives the configuration folders, the temp path and named paths the application uses.
    /// </summary>
    public interface IPathManager
    {
        string ConfigurationDOD { get; }

        string ConfigurationDefault { get; }

        string ConfigurationCustom { get; }

        string ConfigurationPermission { get; }

        string TempPath { get; }

        /// <summary>
        /// Путь к шаблонам
        /// </summary>
        string Templates { get; }

        /// <summary>
        /// Путь где лежат шаблоны отчетов
        /// </summary>
        string ReportTempPath { get; }

        /// <summary>
        /// Путь в папку документов пользователя "(диск):\Users\(пользователь)\Документы"
        /// </summary>
        string MyDocuments { get; }

        /// <summary>
        /// Looks up a path by its name.
        /// </summary>
        string GetPath(string name);
    }
}
