/*
 * Describes a named log writer with its own level and a list of receiver references, and Log takes
 * any object with a level and an event code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Torsalin.Common.Persistence;

namespace Torsalin.Common.Logging
{
    public interface ILogWriter
    {
        String Name { get; set; }
        LoggingLevel LoggingLevel { get; set; }
        /// <summary>
        /// Turns off the analysis rule that is raised because LogResivers has a setter.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        IList<LogResiverRef> LogResivers { get; set; }

        void Log(Object obj, LoggingLevel loggingLevel, Int32 eventID);
    }
}
