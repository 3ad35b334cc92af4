/*
 * Checks that the client configuration can be loaded and writes a summary to the debug log.
 * Validate first records the two configuration directories. It then loads every DOD and DOD view
 * found in the DOD directory, followed by every Grid, Card and Arrangement configuration listed in
 * the matching subfolders of the default directory. getConfigurationNames collects those
 * configurations as confDesc entries, and validateConfiguration loads them. Each item that loads
 * is added to the summary, while a failing item is logged as an error and skipped; only a failure
 * to read the two paths stops the run.
 */
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.MetaData.Configuration.UI;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Helpers;
using Torsalin.MetaData.Readers;
using Torsalin.MetaData;
using Torsalin.ReferenceCollector;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Torsalin.Exceptions;
using System.Text;
using Torsalin.MetaData.Interfaces;
using Torsalin.Environment;
using Torsalin.Interfaces.Logging;
using Torsalin.Common.Extensions;

namespace Torsalin.MetaData.Helpers
{
    /// <summary>
    /// Валидация конфигурации клиента.
    /// </summary>
    public static class ConfigurationValidator
    {
        /// <summary>
        /// Проверка конфигурации клиента.
        /// </summary>
        public static void Validate()
        {
            // Both services come from RC, so they must be registered before Validate is called.
            var confManager = RC.Get<IGenUIConfigurationManager>();
            var ipm = RC.Get<IPathManager>();

            StringBuilder sb = new StringBuilder("Configuration validation result:");

            // Reading the two directory paths is the only step whose failure ends the run: the
            // exception is logged and rethrown wrapped in TorsalinException.
            try
            {
                sb.AppendLine();
                var dodDir = new DirectoryInfo(ipm.ConfigurationDefault);
                sb.Append("ConfigurationDefault = ");
                sb.AppendLine(dodDir.FullName);
                dodDir = new DirectoryInfo(ipm.ConfigurationDOD);
                sb.Append("ConfigurationDOD     = ");
                sb.AppendLine(dodDir.FullName);
            }
            catch (Exception ex)
            {
                RC.Get<ILog>().Error("ConfigurationValidator.Validate.IPathManager", ex);
                throw new TorsalinException("ConfigurationValidator.Validate.IPathManager", ex);
            }

            try
            {
                var dodDir = new DirectoryInfo(ipm.ConfigurationDOD);
                // A missing DOD directory only logs a warning; the DOD part of the summary is then
                // left out, and the Grid, Card and Arrangement checks still run.
                if (!dodDir.Exists) RC.Get<ILog>().Warn("Директория с DOD {0} не обнаружена.", dodDir.FullName);
                else
                {
                    var dods = new System.Collections.Generic.List<string>();
                    var duis = new System.Collections.Generic.List<string>();

                    // Same split as ConfigurationManager.GetDODs: Orders.xml goes to dods as
                    // Orders, and Orders.ui.xml goes to duis as Orders after the second extension
                    // is stripped.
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

                    sb.AppendLine();
                    sb.Append("DOD:");

                    foreach (var item in dods)
                    {
                        try
                        {
                            // The result is discarded; the call only tests whether loading throws,
                            // and a successful load also leaves the DOD in the manager's cache.
                            confManager.GetDOD(item);
                            sb.Append(" ");
                            sb.Append(item);
                        }
                        catch (GenUIConfigurationException gce)
                        {
                            // Configuration errors are logged by message only and other exceptions
                            // in full; either way the name stays out of the summary and the loop
                            // goes on.
                            RC.Get<ILog>().Error(gce.Message + System.Environment.NewLine);
                            continue;
                        }
                        catch (Exception ex)
                        {
                            RC.Get<ILog>().Error("MetadataConfigurationService", ex);
                            continue;
                        }
                    }

                    sb.AppendLine();
                    sb.Append("DOD.UI:");

                    foreach (var item in duis)
                    {
                        try
                        {
                            confManager.GetDODView(item);
                            sb.Append(" ");
                            sb.Append(item);
                        }
                        catch (GenUIConfigurationException gce)
                        {
                            RC.Get<ILog>().Error(gce.Message + System.Environment.NewLine);
                            continue;
                        }
                        catch (Exception ex)
                        {
                            RC.Get<ILog>().Error("MetadataConfigurationService", ex);
                            continue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-item handlers, such as listing the directory,
                // so the configuration checks below still run.
                RC.Get<ILog>().Error("MetadataConfigurationService", ex);
            }

            try
            {
                var confDir = new DirectoryInfo(ipm.ConfigurationDefault);
                if (!confDir.Exists) RC.Get<ILog>().Warn("Директория с конфигурацией {0} не обнаружена.", confDir.FullName);
                else
                {
                    // One list is reused for the three consumers and cleared between them, so each
                    // validateConfiguration call sees only its own consumer's entries.
                    var confs = new System.Collections.Generic.List<confDesc>();
                    // Each consumer has its own subfolder, named Grid, Card or Arrangement, under
                    // the default configuration directory.
                    getConfigurationNames(ref confs, Path.Combine(ipm.ConfigurationDefault, "Grid"), ConfigurationConsumerType.Grid);
                    sb.AppendLine();
                    sb.AppendLine();
                    sb.Append("Grid:");
                    validateConfiguration(sb, confs, confManager);

                    confs.Clear();
                    getConfigurationNames(ref confs, Path.Combine(ipm.ConfigurationDefault, "Card"), ConfigurationConsumerType.Card);
                    sb.AppendLine();
                    sb.AppendLine();
                    sb.Append("Card:");
                    validateConfiguration(sb, confs, confManager);

                    confs.Clear();
                    getConfigurationNames(ref confs, Path.Combine(ipm.ConfigurationDefault, "Arrangement"), ConfigurationConsumerType.Arrangement);
                    sb.AppendLine();
                    sb.AppendLine();
                    sb.Append("Arrangement:");
                    validateConfiguration(sb, confs, confManager);
                }
            }
            catch (Exception ex)
            {
                RC.Get<ILog>().Error("MetadataConfigurationService", ex);
            }

            // The summary is written only at Debug level; the errors found above were already
            // logged separately.
            RC.Get<ILog>().Debug(sb.ToString());
        }

        /// <summary>
        /// Loads each collected configuration through the manager; on success the pair is appended
        /// as DOD.name, for example Orders and Main give Orders.Main.
        /// </summary>
        private static void validateConfiguration(StringBuilder sb, System.Collections.Generic.List<confDesc> confs, IGenUIConfigurationManager cm)
        {
            foreach (var cd in confs)
            {
                try
                {
                    cm.GetConfiguration(cd.consumer, cd.dodName, cd.configurationName);
                    sb.Append(" ");
                    sb.Append(cd.dodName);
                    sb.Append(".");
                    sb.Append(cd.configurationName);
                }
                catch (GenUIConfigurationException gce)
                {
                    RC.Get<ILog>().Error(System.Environment.NewLine + gce.Message + System.Environment.NewLine);
                    continue;
                }
                catch (Exception ex)
                {
                    RC.Get<ILog>().Error("MetadataConfigurationService", ex);
                    continue;
                }
            }
        }

        /// <summary>
        /// One configuration to check: its consumer, plus the DOD and configuration name read from
        /// the Dod and Name attributes.
        /// </summary>
        private class confDesc
        {
            public ConfigurationConsumerType consumer;
            public string dodName;
            public string configurationName;
        }

        /// <summary>
        /// Adds one entry to confs for each complete element found; a missing folder logs a warning
        /// and adds nothing.
        /// </summary>
        private static void getConfigurationNames(ref System.Collections.Generic.List<confDesc> confs, string dirName, ConfigurationConsumerType consumer)
        {
            DirectoryInfo fullDir = new DirectoryInfo(dirName);
            if (!fullDir.Exists)
            {
                RC.Get<ILog>().Warn("Директория с конфигурацией {0} не обнаружена.", fullDir.FullName);
                return;
            }

            foreach (var file in fullDir.GetFiles("*.xml"))
            {
                try
                {
                    // Only direct children of the root whose element name equals the consumer name
                    // are read, for example Grid elements for the Grid consumer; nested elements
                    // are not searched.
                    var nodeChildren = XDocument.Load(file.FullName).Root.Elements(consumer.ToString());

                    bool empty = true;
                    foreach (var x in nodeChildren)
                    {
                        empty = false;
                        var attrName = x.Attribute("Name");
                        var attrDODName = x.Attribute("Dod");
                        // An element needs both attributes to be listed; when both are missing,
                        // only the Name error is logged, because that branch is tested first.
                        if (attrName != null && attrDODName != null)
                        {
                            confs.Add(new confDesc { consumer = consumer, configurationName = attrName.Value, dodName = attrDODName.Value });
                        }
                        else if (attrName == null)
                        {
                            RC.Get<ILog>().Error("{0}File parse error '{1}' :: Attribute 'Name' is expected{0}{2}{0}".f(System.Environment.NewLine, file.FullName, x.ToString()));
                        }
                        else if (attrDODName == null)
                        {
                            RC.Get<ILog>().Error("{0}File parse error '{1}' :: Attribute 'Dod' is expected{0}{2}{0}".f(System.Environment.NewLine, file.FullName, x.ToString()));
                        }
                    }
                    // A file with no matching element at all is reported as a parse error, and
                    // nothing is added for it.
                    if (empty)
                    {
                        RC.Get<ILog>().Error("{0}File parse error '{1}' :: Elements '{2}' are expected.{0}".f(System.Environment.NewLine, file.FullName, consumer));
                    }
                }
                catch (Exception ex)
                {
                    // A file that cannot be loaded, such as malformed XML, is logged with its path
                    // and skipped, and the remaining files are still read.
                    RC.Get<ILog>().Error("{0}File parse error '{1}'{0}{2}{0}".f(System.Environment.NewLine, file.FullName, ex.Message));
                    continue;
                }
            }
        }
    }
}
