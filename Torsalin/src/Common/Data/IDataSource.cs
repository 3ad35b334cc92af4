using System;

namespace Torsalin.Common.Data
{
    /// <summary>
    /// Объект, представляющий источник данных
    /// </summary>
    public interface IDataSource
    {
        /// <summary>
        /// Строка подключения к источнику данных
        /// </summary>
        string ConnectionString { get; set; }

        /// <summary>
        /// Together with the other side's zone, this gives the delta an ETL task reports between
        /// Source and Dest.
        /// </summary>
        TimeZoneInfo TimeZone { get; set; }
    }
}
