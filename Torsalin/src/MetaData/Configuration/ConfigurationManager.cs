/*
 * Loads parsed configuration and keeps it cached: DOD definitions, DOD views, and Grid, Card and
 * Arrangement configurations. Each getter first checks its dictionary under a lock. On a miss it
 * asks the finder from RC for the XML node, passes the node to the matching reader, and then
 * stores the result. Reader errors of type GenUIConfigurationException are rethrown with the
 * requested names in the message. GetDODs lists DOD names from the directory given by
 * IPathManager.
 */
using System;
using System.IO;
using Torsalin.MetaData.Configuration.UI;
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.ReferenceCollector;
using Torsalin.MetaData.Readers;
using Torsalin.MetaData.Interfaces;
using System.Collections;
using System.Collections.Generic;
using Torsalin.MetaData.Configuration.UI.Visualizers;
using Torsalin.MetaData.Helpers;
using System.Xml.Linq;
using Torsalin.Exceptions;
using Torsalin.Environment;
using Torsalin.Interfaces.Logging;
using Torsalin.Common.Extensions;

namespace Torsalin.MetaData.Configuration
{
    /// <summary>
    /// Класс, который разбирает XML с конфигурацией и реализует структуры описания Grid, Card, Arrangement.
    /// </summary>
    public class ConfigurationManager : IGenUIConfigurationManager
    {
        /// <summary>
        /// The finder is resolved from RC once, here, so it must be registered in RC before the
        /// manager is created; every later lookup reuses it.
        /// </summary>
        public ConfigurationManager()
        {
            configurationFinder = RC.Get<IGenUIConfigurationFinder>();
        }

        IGenUIConfigurationFinder configurationFinder;

        /// <summary>
        /// Caches keyed by DOD name, by view name, and by the composite key built in
        /// GetConfiguration; nothing in this class removes an entry once it is added.
        /// </summary>
        Dictionary<string, ObjectDefinition> configurationDODs = new Dictionary<string, ObjectDefinition>();
        Dictionary<string, ViewDefinition> configurationViews = new Dictionary<string, ViewDefinition>();
        Dictionary<string, IConfiguration> configurations = new Dictionary<string, IConfiguration>();

        DodReader DodReader = new DodReader();
        IConfigurationReader gridreader = new GridReader();
        IConfigurationReader cardReader = new CardReader();
        IConfigurationReader arrReader = new ArrangementReader();
        ViewReader viewReader = new ViewReader();

        public ObjectDefinition GetDOD(string name)
        {
            try
            {
                ObjectDefinition od;
                // The cache is read and written under a lock. Two threads missing the cache at the
                // same time can both read the same DOD; the later one simply overwrites the entry.
                lock (((ICollection)configurationDODs).SyncRoot)
                    if (configurationDODs.TryGetValue(name, out od))
                        return od;

                 // On a cache miss the finder supplies the node and DodReader parses it; if this
                 // throws, nothing is cached, so the next call reads again.
                 var node = configurationFinder.GetDodNode(name);
                 od = DodReader.ReadDod(node);

                lock (((ICollection)configurationDODs).SyncRoot)
                    configurationDODs[name] = od;
                return od;
            }
            catch (GenUIConfigurationFileNotFoundException)
            {
                // A missing file is rethrown as is, so callers see the original exception without
                // the DOD-name prefix added below.
                throw;
            }
            catch (GenUIConfigurationException ex)
            {
                // Other configuration errors become a new exception whose message is a newline,
                // then DOD read error with the name, a newline and the reader's message.
                throw new GenUIConfigurationException("{0}DOD read error '{1}'{0}{2}".f(System.Environment.NewLine, name, ex.Message));
            }
        }

        public ViewDefinition GetDODView(string name)
        {
            try
            {
                ViewDefinition vd;
                lock (((ICollection)configurationViews).SyncRoot)
                    if (configurationViews.TryGetValue(name, out vd))
                        return vd;

                // Same miss-then-read pattern as GetDOD, using the view node and ViewReader.
                var node = configurationFinder.GetDodViewNode(name);
                vd = viewReader.GetConfiguration(node);

                lock (((ICollection)configurationViews).SyncRoot)
                    configurationViews[name] = vd;
                return vd;
            }
            catch (GenUIConfigurationException ex)
            {
                throw new GenUIConfigurationException("{0}DOD.UI read error '{1}'{0}{2}".f(System.Environment.NewLine, name, ex.Message));
            }
        }

        public IConfiguration GetConfiguration(ConfigurationConsumerType consumer, string dodName, string configurationName)
        {
            // The cache key is the plain concatenation of both names and the numeric consumer
            // value; for example, Orders, Main and a consumer with value 1 give OrdersMain1.
            string hash = dodName + configurationName + ((int)consumer);

            IConfiguration reint;
            lock (((ICollection)configurations).SyncRoot)
                if (configurations.TryGetValue(hash, out reint))
                    return reint;

            try
            {
                XElement ret = configurationFinder.Get(consumer, dodName, configurationName);
                // The consumer selects the reader; any value other than Grid, Card or Arrangement
                // is logged as an error and then thrown as TorsalinException.
                switch(consumer)
                {
                    case ConfigurationConsumerType.Grid:
                        reint = gridreader.Get(ret);
                        break;
                    case ConfigurationConsumerType.Card:
                        reint = cardReader.Get(ret);
                        break;
                    case ConfigurationConsumerType.Arrangement :
                        reint = arrReader.Get(ret);
                        break;
                    default:
                        var msg = "ConfigurationConsumerType {0} doesn't supported.".f(consumer);
                        RC.Get<ILog>().Error(msg);
                        throw new TorsalinException(msg);
                }
            }
            catch (GenUIConfigurationException ex)
            {
                // Reader errors are rethrown with consumer, DOD and configuration name in the
                // message, so the caller can tell which file failed.
                throw new GenUIConfigurationException("{0}Configuratiorn read error: Consumer='{1}' DOD='{2}' Name='{3}'{0}{4}".f(System.Environment.NewLine, consumer, dodName, configurationName, ex.Message));
            }

            try
            {
                // Unlike the indexer used in GetDOD, Add throws if another thread stored the same
                // key after the check above; that is logged as a warning and this call still
                // returns its own result.
                lock (((ICollection)configurations).SyncRoot)
                    configurations.Add(hash, reint);
            }
            catch (Exception ex)
            {
                RC.Get<ILog>().Warn("this.configurations.Add(hash, ret) :: " + ex.Message);
            }
            return reint;
        }

        /// <summary>
        /// Returns the DOD names found in the DOD directory; for example, Orders.xml gives Orders,
        /// while Orders.ui.xml counts as a view file and is not returned.
        /// </summary>
        public List<string> GetDODs()
        {
            List<string> ret = null;
            try
            {
                var ipm = RC.Get<IPathManager>();
                var dodDir = new DirectoryInfo(ipm.ConfigurationDOD);
                // A missing directory only logs a warning and leaves ret null, whereas a caught
                // exception below yields an empty list.
                if (!dodDir.Exists)
                    RC.Get<ILog>().Warn("Директория с DOD {0} не обнаружена.", dodDir.FullName);
                else
                {                   
                    var dods = new List<string>();
                    var duis = new List<string>();

                    foreach (var fi in dodDir.GetFiles("*.xml"))
                    {
                        var name = Path.GetFileNameWithoutExtension(fi.Name);
                        if (name.EndsWith(".ui", StringComparison.OrdinalIgnoreCase))
                        {
                            duis.Add(Path.GetFileNameWithoutExtension(name));
                        }
                        else
                        {
                            dods.Add(name);
                        }
                    }
                    ret = dods;
                }
            }
            catch (Exception ex)
            {
                RC.Get<ILog>().Error("Ошибка получения списка конфигураций DOD.", ex);
                ret = new List<string>();
            }
            return ret;
        }
    }
}
