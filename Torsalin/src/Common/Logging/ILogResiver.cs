/*
 * Defines a disposable log receiver with a name, a level, a description and journal name and
 * prefix settings. It accepts messages through Log, which also gets the writing context and an
 * event code, and it keeps listeners and writers that callers add and remove.
 */
using System;
using Torsalin.Common.Persistence;

namespace Torsalin.Common.Logging
{
    public interface ILogResiver : IDisposable
    {
        String Name { get; set; }
        /// <summary>
        /// This level belongs to the receiver and is separate from the LoggingLevel that each
        /// ILogWriter has.
        /// </summary>
        LoggingLevel LoggingLevel { get; set; }
        String Description { get; set; }
        String JournalName { get; set; }
        String JournalPrefix { get; set; }

        /// <summary>
        /// Записать сообщение в журнал
        /// </summary>
        /// <param name="writer">Контект записи</param>
        /// <param name="message">Сообщение</param>
        /// <param name="loggingLevel">Уровень сообщения</param>
        /// <param name="eventID">Код события</param>
        void Log(ILogWriter writer, Object message, LoggingLevel loggingLevel, Int32 eventID);

        void AddListener(ILogListener listener);
        void RemoveListener(ILogListener listener);

        /// <summary>
        /// Writers in turn hold LogResiverRef entries, so writers and receivers refer to each
        /// other.
        /// </summary>
        void AddWriter(ILogWriter writer);
        void RemoveWriter(ILogWriter writer);
    }
}
