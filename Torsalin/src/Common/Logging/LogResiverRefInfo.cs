namespace Torsalin.Common.Logging
{
    /// <summary>
    /// Информация о ссылке на получателя сообщений.
    /// </summary>
    public class LogResiverRefInfo
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public LogResiverRefInfo()
        { }
        /// <summary>
        /// Получатель сообщений.
        /// </summary>
        public LogResiverInfo LogResiver { get; set; }
        /// <summary>
        /// Уровень протоколирования.
        /// </summary>
        public LoggingLevel LoggingLevel { get; set; }
    }
}
