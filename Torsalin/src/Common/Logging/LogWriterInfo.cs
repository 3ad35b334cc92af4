namespace Torsalin.Common.Logging
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Информация о писателе.
    /// </summary>
    public class LogWriterInfo
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public LogWriterInfo()
        {
        }
        /// <summary>
        /// Имя писателя.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Уровень протоколирования.
        /// </summary>
        public LoggingLevel LoggingLevel { get; set; }
        /// <summary>
        /// Ссылки на получателей.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<LogResiverRefInfo> LogResivers { get; set; }
    }
}
