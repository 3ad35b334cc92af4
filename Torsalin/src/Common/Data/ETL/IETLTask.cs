using System.Linq;
using Torsalin.Common.Threading;

namespace Torsalin.Common.Data.ETL
{
    /// <summary>
    /// Being an IRunnable, an ETL task can be handed to IScheduler.AddTask with its schedules.
    /// </summary>
    public interface IETLTask : IRunnable
    {
        IDataSource Source { get; set; }
        IDataSource Dest { get; set; }

        /// <summary>
        /// Delta from Source time zone to Dest time zone of no zero
        /// </summary>
        int TimeZoneDelta { get; }

        string Description { get; set; }
    }
}
