using System;
using System.Collections.Generic;
using System.Linq;

namespace Torsalin.Common.Notification
{
    /// <summary>
    /// Worker interface that define object that subsribe on different entities events.
    /// </summary>
    public interface IEntityMonitor
    {
        /// <summary>
        /// Add specified observer to list of observers.
        /// </summary>
        /// <typeparam name="T">Type of entity to observe.</typeparam>
        /// <param name="subscriber">Observer.</param>
        void Subscribe<T>(IEntityMonitorSubscriber<T> subscriber) where T : class;
        /// <summary>
        /// Remove specified observer from list of observers.
        /// </summary>
        /// <typeparam name="T">Type of entity to observe.</typeparam>
        /// <param name="subscriber">Observer.</param>
        void Unsubscribe<T>(IEntityMonitorSubscriber<T> subscriber) where T : class;
        /// <summary>
        /// Specified observer that entity was changed
        /// </summary>
        /// <typeparam name="T">Type of changed entity.</typeparam>
        /// <param name="monitorEvent">Event that accured.</param>
        /// <param name="entity">Entity that was received.</param>
        void Notify<T>(EntityMonitorEvent monitorEvent, T entity) where T : class;
        /// <summary>
        /// Collection form for changes of one event kind to several entities.
        /// </summary>
        void Notify<T>(EntityMonitorEvent monitorEvent, ICollection<T> entities) where T : class;
        /// <summary>
        /// Carries neither event nor entities, only the entity type T.
        /// </summary>
        void Notify<T>() where T : class;
    }

    /// <summary>
    /// Interface that define subscriber of with entity of type T can work.
    /// </summary>
    /// <typeparam name="T">Type of entities that subscriber can work with.</typeparam>
    public interface IEntityMonitorSubscriber<T> where T : class
    {
        /// <summary>
        /// Method that will invoked when entity was changed
        /// </summary>
        void Notify(EntityMonitorEvent monitorEvent, ICollection<T> entities);
    }
}
