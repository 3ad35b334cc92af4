/*
 * Routes entity change notifications to subscribers registered per entity type. Subscribe and
 * Unsubscribe edit a dictionary that maps typeof(T) to a list of weak references. The Notify
 * overloads walk the list for exactly that T, calling each live subscriber and dropping entries
 * whose target has been collected. All these operations lock the instance, and subscriber
 * callbacks run while that lock is held.
 */
namespace Torsalin.Common.Notification
{
    using System;
    using System.Collections.Generic;
    using Torsalin.ReferenceCollector;
    using Torsalin.Interfaces.Logging;

    /// <summary>
    /// Класс, реализующий основную логику сервера оповещения.
    /// </summary>
    public sealed class EntityMonitor : IEntityMonitor
    {
        /// <summary>
        /// Спсок подписчиков.
        /// </summary>
        private Dictionary<Type, List<WeakReference>> subscribers = new Dictionary<Type, List<WeakReference>>();
        
        #region IEntityMonitor Members

        /// <summary>
        /// Добавить подписчика.
        /// </summary>
        /// <typeparam name="T">Оповещаемый тип.</typeparam>
        /// <param name="subscriber">Подписчик.</param>
        public void Subscribe<T>(IEntityMonitorSubscriber<T> subscriber) where T : class
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException("subscriber");
            }
            
            // Weak references let subscribers be garbage-collected without unsubscribing; their
            // dead entries are purged only by Notify.
            lock (this)
            {
                List<WeakReference> typeSubscribers = null;
                Type type = typeof(T);
                
                if (subscribers.ContainsKey(type))
                {
                    typeSubscribers = subscribers[type];
                }
                else
                {
                    typeSubscribers = new List<WeakReference>();
                    subscribers.Add(type, typeSubscribers);
                }

                // The duplicate check compares Target by reference, so subscribing the same object
                // twice under the same T leaves a single entry; dead entries are skipped over, not
                // removed.
                foreach (WeakReference wr in typeSubscribers)
                {
                    if (wr.Target == subscriber)
                    {
                        return;
                    }
                }

                typeSubscribers.Add(new WeakReference(subscriber)); 
                 
            }
        }

        /// <summary>
        /// Удалить подписчика.
        /// </summary>
        /// <typeparam name="T">Оповещаемый тип.</typeparam>
        /// <param name="subscriber">Подписчик.</param>
        public void Unsubscribe<T>(IEntityMonitorSubscriber<T> subscriber) where T : class
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException("subscriber");
            }
            
            lock (this)
            {
                Type type = typeof(T);
                if (subscribers.ContainsKey(type))
                {
                    List<WeakReference> typeSubscribers = subscribers[type];
                    // Only the first match found from the end is removed. An unknown subscriber or
                    // type is a no-op, and a list emptied here stays in the dictionary.
                    for (int i = typeSubscribers.Count - 1; i >= 0; --i)
                    {
                        if (typeSubscribers[i].Target == subscriber)
                        {
                            typeSubscribers.RemoveAt(i);
                            return;
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// Передать оповещение о событии с указанным сущностью.
        /// </summary>
        /// <typeparam name="T">Оповещаемый тип.</typeparam>
        /// <param name="monitorEvent">Тип события.</param>
        /// <param name="entity">Сущность, с которой произошло событие.</param>
        public void Notify<T>(EntityMonitorEvent monitorEvent, T entity) where T : class
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            
            // A single entity is wrapped in a one-element list so that it goes through the same
            // delivery loop as a collection.
            this.Notify<T>(monitorEvent, new List<T> { entity }); 
        }

        /// <summary>
        /// Передать оповещение о событии со списком сущностей.
        /// </summary>
        /// <typeparam name="T">Оповещаемый тип.</typeparam>
        /// <param name="monitorEvent">Тип события.</param>
        /// <param name="entities">Сущности, с которыми произошло событие.</param>
        public void Notify<T>(EntityMonitorEvent monitorEvent, ICollection<T> entities) where T : class
        {
            if (entities == null)
            {
                throw new ArgumentNullException("entities");
            }
            
            lock (this)
            {
                Type type = typeof(T);
                // The key is exactly typeof(T), so subscribers registered for a base type or
                // interface of T are not reached.
                if (subscribers.ContainsKey(type))
                {
                    List<WeakReference> typeSubscribers = subscribers[type];
                    // Walking backwards keeps indexes valid when dead entries are removed, and it
                    // calls the most recently added subscriber first.
                    for (int i = typeSubscribers.Count - 1; i >= 0; --i)
                    {
                        WeakReference wr = typeSubscribers[i];
                        if (wr.IsAlive)
                        {
                            // The cast holds because Subscribe<T> stores only
                            // IEntityMonitorSubscriber<T> instances under typeof(T).
                            IEntityMonitorSubscriber<T> subscriber = (IEntityMonitorSubscriber<T>)wr.Target;
                            try
                            {
                                subscriber.Notify(monitorEvent, entities);
                            }
                            catch (Exception ex)
                            {
                                // A failing subscriber is logged through the ILog obtained from
                                // RC, and delivery continues to the remaining subscribers.
                                RC.Get<ILog>().Error(ex);
                            }
                        }
                        else
                        {
                            typeSubscribers.RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Передать оповещение о том, что произошли большие изменения.
        /// </summary>
        /// <typeparam name="T">Оповещаемый тип.</typeparam>
        public void Notify<T>() where T : class
        {
            // The ManyChanges event carries an empty list, so subscribers receive no particular
            // entities with it.
            this.Notify<T>(EntityMonitorEvent.ManyChanges, new List<T>()); 
        }

        #endregion
    }
}
