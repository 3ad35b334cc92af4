/*
 * Holds a parsed logging setup as two Hashtables: writers and receivers, each keyed by name.
 * LoggerConfigurationParser.Parse fills them with LogWriterInfo and LogResiverInfo values, and
 * LoggerConfigurationParser.Write reads them back; either table may be null.
 */
namespace Torsalin.Common.Logging
{
    using System;
    using System.Collections;

    /// <summary>
    /// Конфигурация писателей и получателей.
    /// </summary>
    public class LoggerConfiguration : ICloneable
    {
        private Hashtable logWriters;
        private Hashtable logResivers;
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="logWriters">Писателей.</param>
        /// <param name="logResivers">Получателей.</param>
        public LoggerConfiguration(Hashtable logWriters, Hashtable logResivers)
        {
            this.logWriters = logWriters;
            this.logResivers = logResivers;
        }
        /// <summary>
        /// Писатели.
        /// </summary>
        public Hashtable LogWriters
        {
            get
            {
                return this.logWriters;
            }
        }

        /// <summary>
        /// Получатели.
        /// </summary>
        public Hashtable LogResivers
        {
            get
            {
                return this.logResivers;
            }
        }
        /// <summary>
        /// Копирование конфигурации.
        /// </summary>
        /// <returns>Новый экземпляр конфигурации.</returns>
        public object Clone()
        {
            // Hashtable.Clone makes a shallow copy. The copy gets its own tables, so adding or
            // removing entries leaves the source alone, but the info objects inside stay shared
            // with it. A null table stays null.
            Hashtable myLogWriters = this.logWriters != null ? (Hashtable)this.logWriters.Clone() : null;
            Hashtable myLogResivers = this.logResivers != null ? (Hashtable)this.logResivers.Clone() : null;
            return new LoggerConfiguration(myLogWriters, myLogResivers);
        }
    }
}
