/*
 * Keeps an in-memory record of the latest events per source. StatisticCollector maps each source
 * name plus ID to a StatisticInfo, and each StatisticInfo keeps, per event name, only the last
 * body and time. Every event is logged at debug level on arrival. GetEvents turns all entries of
 * one source name into an XML tree with one element per ID, and GetRegisterSource lists the
 * distinct source names. Each dictionary is guarded by a lock on its own SyncRoot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Torsalin.Common.Extensions;
using Torsalin.Exceptions;
using Torsalin.Interfaces.Logging;
using Torsalin.Interfaces.Statistic;
using Torsalin.ReferenceCollector;


namespace Torsalin.Statistic
{
    public class StatisticCollector : IStatistic
    {
        #region Переменные и константы

        /// <summary>
        /// Joins source name and ID in the dictionary key: source "Car" with ID "7" becomes
        /// "Car&lt;&gt;7"; GetRegisterSource cuts keys at the first occurrence.
        /// </summary>
        private const string Delimeter = @"<>";
        private Dictionary<string, StatisticInfo> lsi = new Dictionary<string, StatisticInfo>();

        #endregion

        #region IStatistic Members

        public void RegisterEvent(string eventSourceName, string sourceID, string eventName, string eventBody)
        {
            ILog log = RC.Get<ILog>();
            log.Debug("{0} | {1} | {2} | {3}", eventSourceName, sourceID, eventName, eventBody);

            string key = String.Format("{0}{1}{2}", eventSourceName, Delimeter, sourceID);
            StatisticInfo si;

            // The outer lock spans the whole lookup-and-add, and the inner lock on the same object
            // simply re-enters it, since Monitor locks are reentrant per thread.
            lock(((ICollection)lsi).SyncRoot)
            if(!lsi.TryGetValue(key, out si))
            {
                lock(((ICollection)lsi).SyncRoot)
                {
                    if(!lsi.TryGetValue(key, out si))
                    {
                        si = new StatisticInfo(eventSourceName, sourceID);
                        lsi.Add(key, si);
                    }
                }
            }

            // Runs outside the collector lock; StatisticInfo guards its own event map with a
            // separate lock.
            si.RegisterEvent(eventName, eventBody);
        }

        public void RegisterEvent(string eventSourceName, string sourceID, string eventName, byte[] eventBody)
        {
            // Binary bodies are turned into text with ToDecimalString and then stored like string
            // bodies.
            this.RegisterEvent(eventSourceName, sourceID, eventName, eventBody.ToDecimalString());
        }

        public XDocument GetEvents(string eventSourceName)
        {
            // Matching on name plus delimiter keeps source "Car" from picking up keys of source
            // "Cart".
            string matchKey = String.Format("{0}{1}", eventSourceName, Delimeter);
            XElement root = new XElement("root");

            lock(((ICollection)lsi).SyncRoot)
            foreach(var pair in lsi.Where(it => it.Key.StartsWith(matchKey)))
            {
                root.Add(pair.Value.GetEvents());
            }

            // With no matching keys, the document holds only an empty root element.
            return new XDocument(root);

        }

        public List<string> GetRegisterSource()
        {
            var res = new List<string>();

            lock(((ICollection)lsi).SyncRoot)
            foreach(var statistic in lsi)
            {
                // Cutting at the delimiter recovers the source name; the Contains check keeps each
                // name once although it may appear with several IDs.
                string source = statistic.Key.Remove(statistic.Key.IndexOf(Delimeter));
                if (!res.Contains(source))
                    res.Add(source);
            }
            return res;
        }

        #endregion

    }

    #region class StatisticInfo

    /// <summary>
    /// Holds the latest state for one source name and ID pair: the time of its last event and the
    /// last body seen for each event name.
    /// </summary>
    internal class StatisticInfo
    {
        // Источник событий.
        public string EventSourceName { get; private set; }

        // Код источника - 229072 для машины, и 34252 для заявки и т.д.
        public string SourceID { get; private set; }

        // Дата последнего события.
        public DateTime LastEventDate { get; private set; }

        /// <summary>
        /// Keyed by event name, so a repeated event overwrites the previous entry and only its last
        /// date and body are kept.
        /// </summary>
        private Dictionary<string, StatisticEventInfo> events = new Dictionary<string, StatisticEventInfo>();

        #region Конструкторы

        public StatisticInfo(string eventSourceName, string sourceID)
        {
            this.EventSourceName = eventSourceName;
            this.SourceID = sourceID;
        }

        #endregion

        #region Public

        public void RegisterEvent(string eventName, string eventBody)
        {
            try
            {
                lock (((ICollection)events).SyncRoot)
                {
                    // Set inside the lock, so the source date and the event date written below are
                    // the same local-time value.
                    LastEventDate = DateTime.Now;

                    StatisticEventInfo sei;
                    if (events.TryGetValue(eventName, out sei))
                    {
                        sei.EventDate = LastEventDate;
                        sei.EventBody = eventBody;
                    }
                    else
                    {
                        events.Add(eventName, new StatisticEventInfo() { EventDate = LastEventDate, EventBody = eventBody });
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown to the caller.
                RC.Get<ILog>().Error(ex);
            }
        }
        
        // Преобразует информацию об источнике и его событиях в XML.
        public XElement GetEvents()
        {
            XElement element;

            try
            {
                // The source name becomes the XML element name, so a name that is not a valid XML
                // name, such as one with a space, makes XElement throw; that is logged and
                // rethrown with the name and ID attached.
                element = new XElement(this.EventSourceName,
                    new XAttribute("ID", this.SourceID),
                    new XAttribute("Date", this.LastEventDate.ToString("o")));
            }
            catch (Exception ex)
            {
                RC.Get<ILog>().Error(ex);
                throw new TorsalinException(String.Format("EventSourceName={0} SourceID={1}", this.EventSourceName, this.SourceID), ex);
            }

            lock (((ICollection)events).SyncRoot)
            foreach(var e in this.events)
            {
                // Dates use the round-trip "o" format, and each event name becomes the ID
                // attribute.
                element.Add(new XElement("Event", 
                    new XAttribute("ID", e.Key),
                    new XAttribute("Date", e.Value.EventDate.ToString("o")),
                    new XAttribute("Body", e.Value.EventBody)));
            }

            return element;
        }
        #endregion
    }
    #endregion
}
