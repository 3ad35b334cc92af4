namespace Torsalin.Common.Logging
{
    /// <summary>
    /// Ссылка на получателей сообщений.
    /// </summary>
    public class LogResiverRef
    {
        /// <summary>
        /// Pairs a receiver with the level used for it; both are fixed at construction and have no
        /// setters.
        /// </summary>
        private ILogResiver logResiver;
        private LoggingLevel loggingLevel;
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="resiver">Получателя сообщений.</param>
        /// <param name="level">Уровень протоколирования.</param>
        public LogResiverRef(ILogResiver resiver, LoggingLevel level)
        {
            // Neither argument is checked, so a null receiver is stored as is.
            this.logResiver = resiver;
            this.loggingLevel = level;
        }
        /// <summary>
        /// Получатель сообщений.
        /// </summary>
        public ILogResiver LogResiver
        {
            get { return this.logResiver; }
        }
        /// <summary>
        /// Уровень протоколирования.
        /// </summary>
        public LoggingLevel LoggingLevel
        {
            get { return this.loggingLevel; }
        }
    }
}
