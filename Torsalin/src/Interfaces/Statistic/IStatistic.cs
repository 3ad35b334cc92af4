/*
 * Registers events by source name, source id and event name, with a text or byte-array body.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Torsalin.Interfaces.Statistic
{
    public interface IStatistic
    {
        void RegisterEvent(string eventSourceName, string sourceID, string eventName, string eventBody);

        void RegisterEvent(string eventSourceName, string sourceID, string eventName, byte[] eventBody);

        /// <summary>
        /// Events come back per source as an XDocument, and GetRegisterSource lists the source
        /// names.
        /// </summary>
        XDocument GetEvents(string eventSourceName);

        List<string> GetRegisterSource();
    }
}
