/*
 * Converts between an XML element and a LoggerConfiguration in both directions. Parse first
 * collects every logging-resiver element into a name-keyed table. It then reads each
 * logging-writer and resolves its logging-resiver-ref children against that table, so receivers
 * must already be known when writers point at them. Required attributes go through
 * GetAttributeValue, which turns a missing or empty value into a LoggerException, and level text
 * goes through ParseLoggingLevel. Write does the reverse: it emits receivers and then writers
 * sorted by name, with levels and the default flag in a form that Parse accepts again.
 */
namespace Torsalin.Common.Logging
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Парсер конифигурации.
    /// </summary>
    public class LoggerConfigurationParser
    {
        /// <summary>
        /// Element and attribute names are shared by Parse and Write, so changing one changes both
        /// the accepted input and the produced output.
        /// </summary>
        private const string dataXmlNode = "data";
        private const string loggingResiverXmlNode = "logging-resiver";
        private const string loggingWriterXmlNode = "logging-writer";
        private const string loggingResiverRefXmlNode = "logging-resiver-ref";
        private const string parameterXmlNode = "parameter";
        private const string nameXmlAttr = "name";
        private const string descriptionXmlAttr = "description";
        private const string valueXmlAttr = "value";
        private const string assemblyXmlAttr = "assembly";
        private const string classXmlAttr = "class";
        private const string levelXmlAttr = "level";
        private const string defaultXmlAttr = "default";

        /// <summary>
        /// These lower-case level names are compared against the lowered level attribute, which
        /// makes input matching case-insensitive.
        /// </summary>
        private const string debugLevel = "debug";
        private const string infoLevel = "info";
        private const string warningLevel = "warning";
        private const string errorLevel = "error";
        /// <summary>
        /// Parameter names recognised inside a receiver element; they are compared case-sensitively
        /// against the parameter's name attribute.
        /// </summary>
        private const string journalNameAttr = "Journal";
        private const string journalPrefixAttr = "Prefix";

        /// <summary>
        /// Загрузить конфигурацию из Xml-документа.
        /// </summary>
        /// <param name="data">Xml-документ с конфигурацией.</param>
        /// <exception cref="LoggerException">Ошибка конфигурирования.</exception>
        /// <returns>Загруженная конфигурация.</returns>
        public static LoggerConfiguration Parse(XmlElement data)
        {
            // Both tables are keyed by the element's name attribute, which GetAttributeValue
            // guarantees is non-empty.
            Hashtable logWriters = new Hashtable();
            Hashtable logResivers = new Hashtable();

            try
            {
                // получатели
                XmlNodeList loggingResiverNodeList = data.GetElementsByTagName(loggingResiverXmlNode);
                // GetElementsByTagName matches receiver elements at any depth below data, in
                // document order.
                for (int resiverIndex = 0;
                    resiverIndex < loggingResiverNodeList.Count;
                    resiverIndex++)
                {
                    LogResiverInfo logResiverInfo = ParseLogResiverInfo((XmlElement)loggingResiverNodeList[resiverIndex]);
                    // A repeated receiver name is rejected rather than overwritten, so two
                    // elements with the same name fail the whole parse.
                    if (logResivers.ContainsKey(logResiverInfo.Name))
                    {
                        throw new LoggerException(string.Format("Повторное конфигурирование получателя сообщений '{0}'.", logResiverInfo.Name));
                    }

                    logResivers.Add(logResiverInfo.Name, logResiverInfo);
                }

                // писатели
                XmlNodeList loggingWriterNodeList = data.GetElementsByTagName(loggingWriterXmlNode);
                for (int writerIndex = 0;
                    writerIndex < loggingWriterNodeList.Count;
                    writerIndex++)
                {
                    // Writers are read only after all receivers because ParseLogWriterInfo looks
                    // each referenced receiver up in logResivers; a reference to an unknown
                    // receiver fails the parse.
                    LogWriterInfo logWriterInfo = ParseLogWriterInfo((XmlElement)loggingWriterNodeList[writerIndex], logResivers);
                    if (logWriters.ContainsKey(logWriterInfo.Name))
                    {
                        throw new LoggerException(string.Format("Повторное конфигурирование писателя сообщений '{0}'.", logWriterInfo.Name));
                    }

                    logWriters.Add(logWriterInfo.Name, logWriterInfo);
                }
            }
            catch (XmlException xe)
            {
                // Only XmlException is wrapped here, adding the element name and line number;
                // LoggerException thrown by the helpers passes out unchanged.
                throw new LoggerException(string.Format("Ошибка конфигурирования '{0}' в строке {2}. {1}", data.Name, xe, xe.LineNumber));
            }

            return new LoggerConfiguration(logWriters, logResivers);
        }

        /// <summary>
        /// Reads one receiver element. The name, description, assembly, class and default
        /// attributes are required and throw LoggerException when absent or empty; only level may
        /// be left out.
        /// </summary>
        private static LogResiverInfo ParseLogResiverInfo(XmlElement data)
        {
            string name = GetAttributeValue(data, nameXmlAttr);
            string description = GetAttributeValue(data, descriptionXmlAttr);
            string assemblyName = GetAttributeValue(data, assemblyXmlAttr);
            string className = GetAttributeValue(data, classXmlAttr);
            string defaultResiver = GetAttributeValue(data, defaultXmlAttr);
            // The level attribute is read directly rather than through GetAttributeValue, so an
            // absent level keeps the Debug default set below instead of failing.
            string loggingLevelString = data.GetAttribute(levelXmlAttr);
            string journalName = null;
            string journalPrefix = null;
            bool defaultResiverBool = false;
            LoggingLevel loggingLevel = LoggingLevel.Debug;
            // Only the text true, in any letter case, sets the flag; any other non-empty value,
            // for example 1 or yes, yields false.
            switch (defaultResiver.ToLower())
            {
                case "true":
                    defaultResiverBool = true;
                    break;
                case "false":
                    defaultResiverBool = false;
                    break;
                default:
                    defaultResiverBool = false;
                    break;
            }

            if (!string.IsNullOrEmpty(loggingLevelString))
            {
                loggingLevel = ParseLoggingLevel(loggingLevelString, data.Name);
            }

            // SelectNodes with a plain name takes only direct parameter children, unlike the
            // any-depth search in Parse.
            XmlNodeList parameterNodeList = data.SelectNodes(parameterXmlNode);
            for (int parameterIndex = 0; parameterIndex < parameterNodeList.Count; parameterIndex++)
            {
                XmlNode parameterNode = parameterNodeList[parameterIndex];
                if (parameterNode.NodeType == XmlNodeType.Element)
                {
                    XmlElement parameter = (XmlElement)parameterNode;
                    // Every parameter needs a non-empty name and value even when its name is
                    // neither Journal nor Prefix; such other parameters are otherwise ignored.
                    string attrName = GetAttributeValue(parameter, nameXmlAttr);
                    string attrValue = GetAttributeValue(parameter, valueXmlAttr);

                    // When a parameter name repeats, the later element's value wins.
                    if (attrName == journalNameAttr)
                    {
                        journalName = attrValue;
                    }
                    if (attrName == journalPrefixAttr)
                    {
                        journalPrefix = attrValue;
                    }
                }
            }

            // LogSinkRefs is not set here and stays null.
            return new LogResiverInfo
            {
                Name = name,
                Description = description,
                AssemblyName = assemblyName,
                ClassName = className,
                DefaultResiver = defaultResiverBool,
                JournalName = journalName,
                JournalPrefix = journalPrefix,
                LoggingLevel = loggingLevel
            };
        }

        /// <summary>
        /// Maps level text to LoggingLevel without regard to letter case; for example Warning
        /// lowers to warning and yields LoggingLevel.Warning. Any other text throws LoggerException
        /// naming the element passed in path.
        /// </summary>
        private static LoggingLevel ParseLoggingLevel(string loggingLevelString, string path)
        {
            LoggingLevel loggingLevel;
            switch (loggingLevelString.ToLower())
            {
                case debugLevel:
                    loggingLevel = LoggingLevel.Debug;
                    break;
                case infoLevel:
                    loggingLevel = LoggingLevel.Info;
                    break;
                case warningLevel:
                    loggingLevel = LoggingLevel.Warning;
                    break;
                case errorLevel:
                    loggingLevel = LoggingLevel.Error;
                    break;
                default:
                    throw new LoggerException(string.Format("Ошибка в {0}. Неверное значение '{1}' уровня протоколирования '{2}'", path, loggingLevelString, levelXmlAttr));
            }

            return loggingLevel;
        }

        /// <summary>
        /// Builds one writer, resolving each logging-resiver-ref child against the receivers table
        /// that Parse has already filled.
        /// </summary>
        private static LogWriterInfo ParseLogWriterInfo(XmlElement data, IDictionary resivers)
        {
            string name = GetAttributeValue(data, nameXmlAttr);
            // Unlike a receiver, a writer must carry a level attribute; GetAttributeValue throws
            // when it is missing.
            LoggingLevel loggingLevel = ParseLoggingLevel(GetAttributeValue(data, levelXmlAttr), data.Name);

            IList<LogResiverRefInfo> logResivers = new List<LogResiverRefInfo>();
            // Only direct logging-resiver-ref children are read, and they keep their document
            // order in the list.
            foreach (XmlNode lri in data.SelectNodes(loggingResiverRefXmlNode))
            {
                XmlElement lriData = lri as XmlElement;
                if (lri != null)
                {
                    string resiverName = GetAttributeValue(lriData, nameXmlAttr);
                    
                    // по умолчанию уровень логирования писателя наследуется для получателя
                    LoggingLevel s_loggingLevel = loggingLevel;
                    // A ref's own level overrides the inherited writer level. For a writer at
                    // info, a ref with level="error" gets Error and a ref without level gets Info.
                    string loggingLevelString = lriData.GetAttribute(levelXmlAttr);
                    if (!string.IsNullOrEmpty(loggingLevelString))
                    {
                        s_loggingLevel = ParseLoggingLevel(loggingLevelString, lriData.Name);
                    }
                    
                    // перепривязываем из предварительного списка на готовые объекты
                    LogResiverInfo logResiverInfo = (LogResiverInfo)resivers[resiverName];
                    // The Hashtable indexer returns null for an unknown key, and that case becomes
                    // a LoggerException here.
                    if (logResiverInfo == null)
                    {
                        throw new LoggerException(string.Format("Ошибка в {0}. Задан неизвестный приёмник сообщений '{2}={1}'", data.Name, resiverName, loggingResiverRefXmlNode));
                    }
                    // The ref points at the same LogResiverInfo instance stored in the receivers
                    // table, so writers share receiver objects rather than copies.
                    LogResiverRefInfo logResiverRef = new LogResiverRefInfo { LogResiver = logResiverInfo, LoggingLevel = s_loggingLevel };

                    if (!logResivers.Contains(logResiverRef))
                    {
                        logResivers.Add(logResiverRef);
                    }
                }
            }

            return new LogWriterInfo
            {
                Name = name,
                LoggingLevel = loggingLevel,
                LogResivers = logResivers
            };
        }

        /// <summary>
        /// Returns a required attribute. XmlElement.GetAttribute yields an empty string for a
        /// missing attribute, so absent and empty are both reported as a LoggerException naming the
        /// element and attribute.
        /// </summary>
        private static string GetAttributeValue(XmlElement data, string attributeName)
        {
            string attrValue = data.GetAttribute(attributeName);
            if ((attrValue == null) || string.IsNullOrEmpty(attrValue))
            {
                throw new LoggerException(string.Format("Ошибка неверное значение параметра '{2}={1}' в элементе '{0}'", data.Name, attrValue, attributeName));
            }

            return attrValue;
        }

        /// <summary>
        /// Сохранить конфигурацию в Xml-документ.
        /// </summary>
        /// <param name="loggerConfiguration">Конфигурация.</param>
        /// <exception cref="LoggerException">Ошибка конфигурирования.</exception>
        /// <returns>Xml-документ с конфигурацией.</returns>
        public static XmlElement Write(LoggerConfiguration loggerConfiguration)
        {
            // The document serves only to create nodes; the element built from it is returned
            // without being appended to the document.
            XmlDocument doc = new XmlDocument();
            XmlNode data = null;
            try
            {
                data = doc.CreateNode(XmlNodeType.Element, dataXmlNode, null);

                // Copying receivers into a SortedDictionary orders the output by name with the
                // default string comparer, so repeated writes of the same configuration give the
                // same element order. A name occurring twice throws ArgumentException here, which
                // the outer catch wraps.
                SortedDictionary<string, LogResiverInfo> logResivers
                    = new SortedDictionary<string, LogResiverInfo>();
                foreach (LogResiverInfo logResiverInfo
                    in loggerConfiguration.LogResivers.Values)
                {
                    logResivers.Add(logResiverInfo.Name, logResiverInfo);
                }
                foreach (LogResiverInfo logResiverInfo in logResivers.Values)
                {
                    XmlNode logResiverData
                        = doc.CreateNode(XmlNodeType.Element, loggingResiverXmlNode,
                        null);

                    XmlNode parameterData = null;

                    XmlAttribute logResiverDataAttr = null;
                    logResiverDataAttr = doc.CreateAttribute(nameXmlAttr);
                    logResiverDataAttr.Value = logResiverInfo.Name;
                    logResiverData.Attributes.Append(logResiverDataAttr);
                    logResiverDataAttr = doc.CreateAttribute(levelXmlAttr);
                    // LoggingLevel.ToString gives names such as Debug, which ParseLoggingLevel
                    // accepts because it lowers the text first.
                    logResiverDataAttr.Value = logResiverInfo.LoggingLevel.ToString();
                    logResiverData.Attributes.Append(logResiverDataAttr);
                    logResiverDataAttr = doc.CreateAttribute(descriptionXmlAttr);
                    logResiverDataAttr.Value = logResiverInfo.Description;
                    logResiverData.Attributes.Append(logResiverDataAttr);
                    logResiverDataAttr = doc.CreateAttribute(assemblyXmlAttr);
                    logResiverDataAttr.Value = logResiverInfo.AssemblyName;
                    logResiverData.Attributes.Append(logResiverDataAttr);
                    logResiverDataAttr = doc.CreateAttribute(classXmlAttr);
                    logResiverDataAttr.Value = logResiverInfo.ClassName;
                    logResiverData.Attributes.Append(logResiverDataAttr);
                    logResiverDataAttr = doc.CreateAttribute(defaultXmlAttr);
                    // bool.ToString gives True or False, and the parse side lowers it, so the flag
                    // survives a round trip.
                    logResiverDataAttr.Value = logResiverInfo.DefaultResiver.ToString();
                    logResiverData.Attributes.Append(logResiverDataAttr);

                    // Journal and Prefix parameters are written only when their value is not
                    // null or empty.
                    parameterData
                        = doc.CreateNode(XmlNodeType.Element, parameterXmlNode,
                        null);
                    logResiverDataAttr = doc.CreateAttribute(nameXmlAttr);
                    logResiverDataAttr.Value = journalNameAttr;
                    parameterData.Attributes.Append(logResiverDataAttr);
                    logResiverDataAttr = doc.CreateAttribute(valueXmlAttr);
                    logResiverDataAttr.Value = logResiverInfo.JournalName;
                    parameterData.Attributes.Append(logResiverDataAttr);
                    // An omitted parameter reads back as null, so an empty JournalName or
                    // JournalPrefix becomes null after Write followed by Parse.
                    if (!string.IsNullOrEmpty(logResiverInfo.JournalName))
                    {
                        logResiverData.AppendChild(parameterData);
                    }

                    parameterData
                        = doc.CreateNode(XmlNodeType.Element, parameterXmlNode,
                        null);
                    logResiverDataAttr = doc.CreateAttribute(nameXmlAttr);
                    logResiverDataAttr.Value = journalPrefixAttr;
                    parameterData.Attributes.Append(logResiverDataAttr);
                    logResiverDataAttr = doc.CreateAttribute(valueXmlAttr);
                    logResiverDataAttr.Value = logResiverInfo.JournalPrefix;
                    parameterData.Attributes.Append(logResiverDataAttr);
                    if (!string.IsNullOrEmpty(logResiverInfo.JournalPrefix))
                    {
                        logResiverData.AppendChild(parameterData);
                    }

                    data.AppendChild(logResiverData);
                }

                // Writers are emitted after all receivers and sorted by name the same way; the
                // refs inside each writer keep their list order.
                SortedDictionary<string, LogWriterInfo> logWriters
                    = new SortedDictionary<string, LogWriterInfo>();
                foreach (LogWriterInfo logWriterInfo
                    in loggerConfiguration.LogWriters.Values)
                {
                    logWriters.Add(logWriterInfo.Name, logWriterInfo);
                }
                foreach (LogWriterInfo logWriterInfo in logWriters.Values)
                {
                    XmlNode logWriterData
                        = doc.CreateNode(XmlNodeType.Element, loggingWriterXmlNode,
                        null);

                    XmlNode logResiverRefData = null;

                    XmlAttribute logWriterDataAttr = null;
                    logWriterDataAttr = doc.CreateAttribute(nameXmlAttr);
                    logWriterDataAttr.Value = logWriterInfo.Name;
                    logWriterData.Attributes.Append(logWriterDataAttr);
                    logWriterDataAttr = doc.CreateAttribute(levelXmlAttr);
                    logWriterDataAttr.Value = logWriterInfo.LoggingLevel.ToString();
                    logWriterData.Attributes.Append(logWriterDataAttr);

                    foreach (LogResiverRefInfo logResiverInfo
                        in logWriterInfo.LogResivers)
                    {
                        logResiverRefData
                            = doc.CreateNode(XmlNodeType.Element,
                            loggingResiverRefXmlNode,
                            null);
                        logWriterDataAttr = doc.CreateAttribute(nameXmlAttr);
                        logWriterDataAttr.Value = logResiverInfo.LogResiver.Name;
                        logResiverRefData.Attributes.Append(logWriterDataAttr);
                        logWriterDataAttr = doc.CreateAttribute(levelXmlAttr);
                        // Each ref's level is written explicitly, so a level that was inherited
                        // from the writer during parsing becomes an explicit attribute after
                        // writing.
                        logWriterDataAttr.Value = logResiverInfo.LoggingLevel.ToString();
                        logResiverRefData.Attributes.Append(logWriterDataAttr);
                        logWriterData.AppendChild(logResiverRefData);
                    }

                    data.AppendChild(logWriterData);
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // ThreadAbortException is rethrown as is. Every other exception becomes a
                // LoggerException that carries the original as its inner exception, including a
                // NullReferenceException from a null configuration or table.
                throw;
            }
            catch (Exception ex)
            {
                throw new LoggerException(string.Format("Ошибка экспорта конфигурации. {0}", ex.Message), ex);
            }

            return (XmlElement)data;
        }
    }
}
