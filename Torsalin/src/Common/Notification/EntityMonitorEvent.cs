using System;

namespace Torsalin.Common.Notification
{
    /// <summary>
    /// Enum that represent different events with entities.
    /// </summary>
    public enum EntityMonitorEvent
    {
        /// <summary>
        /// Entity was added.
        /// </summary>
        Added,
        /// <summary>
        /// Entity was updated.
        /// </summary>
        Updated,
        /// <summary>
        /// Entity was deleted.
        /// </summary>
        Deleted,
        /// <summary>
        /// Contanins more entities then passed to <see cref="IEntityMonitor.Notify"/>
        /// </summary>
        ManyChanges
    }
}
