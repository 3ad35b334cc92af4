namespace Torsalin.Common.Logging
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Информация о получателе сообщений.
    /// </summary>
    public class LogResiverInfo
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public LogResiverInfo()
        {
        }
        /// <summary>
        /// Имя получателя сообщений.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Описание получателя сообщений.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Имя журнала событий.
        /// </summary>
        public string JournalName { get; set; }
        /// <summary>
        /// Префикс имени журнала событий.
        /// </summary>
        public string JournalPrefix { get; set; }
        /// <summary>
        /// Флаг получателя собщений по умолчанию.
        /// </summary>
        public bool DefaultResiver { get; set; }
        /// <summary>
        /// Имя сборки получателя сообщений.
        /// </summary>
        public string AssemblyName { get; set; }
        /// <summary>
        /// Имя класса получателя сообщений.
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// Уровень протоколирования.
        /// </summary>
        public LoggingLevel LoggingLevel { get; set; }

        /// <summary>
        /// Ссылки на получателей сообщений.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<LogResiverInfo> LogSinkRefs { get; set; }
    }
}
