/*
 * Locates configuration XML for cards, grids and arrangements, and also the DOD and view
 * definition files. On the first Get call with an empty index, it walks the Card, Grid and
 * Arrangement subfolders of the default configuration folder. It maps a lowercase
 * "consumer.dod.name" key to the file that holds each top-level element. Later Get calls look up
 * the key and reload that file to return the element. DOD and view nodes are not indexed: every
 * call loads them straight from the DOD folder by file name.
 */
using Torsalin.Environment;
using Torsalin.Exceptions;
using Torsalin.Interfaces.Logging;
using Torsalin.MetaData.Configuration;
using Torsalin.MetaData.Interfaces;
using Torsalin.ReferenceCollector;
using System;
using System.Collections.Generic;
using Torsalin.Common.Extensions;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Torsalin.MetaData.Readers
{
    public class ConfigurationFinder : IGenUIConfigurationFinder
    {
        const string CONST_DOD = "DOD";

        /// <summary>
        /// Maps the lowercase key built by getConfigKey to the full path of the file that declares
        /// that configuration. Only addConfigKey fills it, during a scan.
        /// </summary>
        private Dictionary<string, string> nameToFileName = new Dictionary<string, string>();

        /// <summary>
        /// Создает экземпляр ConfigurationFinder
        /// </summary>
        public ConfigurationFinder()
        {
        }

        /// <summary>
        /// Searches RootFolder\consumer and all its subfolders for .xml files and registers every
        /// direct child of each root element. A file that fails to load or register is logged and
        /// skipped, but entries registered from it before the failure stay in the index. A failure
        /// listing the folder, such as a missing folder, is logged and rethrown as fatal.
        /// </summary>
        private void ScanFolders(ConfigurationConsumerType consumer, string RootFolder)
        {
            string consumerFolder = Path.Combine(RootFolder, consumer.ToString());
            try
            {
                foreach (string file in Directory.GetFiles(consumerFolder, "*.xml", SearchOption.AllDirectories))
                {
                    try
                    {
                        foreach (var x in XDocument.Load(file).Root.Elements())
                        {
                            addConfigKey(consumer, x, file);
                        }
                    }
                    catch (Exception exc)
                    {
                        RC.Get<ILog>().Error("ConfigurationFinder :: File parse error '{1}'{0}{2}".f(System.Environment.NewLine, file, exc.Message));
                    }

                }
            }
            catch (Exception exc)
            {
                RC.Get<ILog>().Error("ConfigurationFinder :: Scan folders error{0}{1}".f(System.Environment.NewLine, exc.Message));
                //это фатальная ошибка, надо сообщить наверх
                throw new TorsalinException("ConfigurationFinder :: Scan folders error", exc);
            }
        }

        /// <summary>
        /// Выдает требуемую конфигурацию или кидает исключение
        /// </summary>
        /// <param name="consumer">Тип конфигурации</param>
        /// <param name="dodName">Имя ДоД</param>
        /// <param name="configurationName">Имя конфигурации</param>
        /// <returns></returns>
        public XElement Get(ConfigurationConsumerType consumer, string dodName, string configurationName)
        {
            // Only these three consumer folders are scanned, and the scan runs again whenever the
            // index is still empty.
            if (nameToFileName.Count == 0)
            {
                var pathManager = RC.Get<IPathManager>();
                ScanFolders(ConfigurationConsumerType.Card, pathManager.ConfigurationDefault);
                ScanFolders(ConfigurationConsumerType.Grid, pathManager.ConfigurationDefault);
                ScanFolders(ConfigurationConsumerType.Arrangement, pathManager.ConfigurationDefault);
            }
            // The lookup ignores case because both stored and searched keys are lowercased.
            string key = getConfigKey(consumer, dodName, configurationName);
            if (nameToFileName.ContainsKey(key))
            {
                // The file is reloaded on each call and the element matched by case-insensitive
                // Name and Dod; an element without Name makes this throw.
                return XDocument.Load(nameToFileName[key]).Root.Elements().FirstOrDefault(x => x.Attribute("Name").Value.ToLower() == configurationName.ToLower() && x.Attribute("Dod").SafeValue().ToLower() == dodName.ToLower());
            }
            else
            {
                string msg = "Consumer={0} Object={1} ConfigurationName={2}".f(consumer, dodName, configurationName);
                throw new UIException("Конфигурация не найдена: " + msg, "Configuration was not found: " + msg);
            }
        }

        private string getConfigKey(ConfigurationConsumerType consumer, string dodName, string configurationName)
        {
            // For example, Grid, "Client" and "Main" give "grid.client.main".
            return string.Format("{0}.{1}.{2}", consumer.ToString(), dodName, configurationName).ToLower();
        }

        /// <summary>
        /// Elements whose Dod or Name is missing or blank are skipped without error. A key already
        /// in the index makes Add throw, and the error is wrapped with the key; ScanFolders then
        /// logs it and skips the rest of that file.
        /// </summary>
        private void addConfigKey(ConfigurationConsumerType consumer, XElement x, string filename)
        {
            string dod = x.Attribute("Dod").SafeValue();
            string name = x.Attribute("Name").SafeValue();
            try
            {
                if(!string.IsNullOrWhiteSpace(dod) && !string.IsNullOrWhiteSpace(name))
                    nameToFileName.Add(getConfigKey(consumer, dod, name), filename);
            }
            catch (Exception exc)
            {
                throw new TorsalinException("Problem with configKey '{0}'".f(getConfigKey(consumer, dod, name)), exc);
            }
        }

        /// <summary>
        /// Resolves the name plus ".xml" inside the DOD configuration folder. It throws if the path
        /// manager fails, returns a blank folder, or the file does not exist.
        /// </summary>
        private string getFullFileName(string name)
        {
            string filePath;
            try
            {
                filePath = RC.Get<IPathManager>().ConfigurationDOD;
            }
            catch (Exception exc)
            {
                throw new GenUIConfigurationException(string.Format("ConfigurationFinder.getFullFileName не смог определить путь ConfigurationDOD :: {0}", exc.Message));
            }

            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new GenUIConfigurationException("ConfigurationFinder.getFullFileName не смог определить путь ConfigurationDOD :: IPathManager вернул пустой путь");
            }

            string colPath = Path.Combine(filePath, "{0}.xml".f(name));
            if (File.Exists(colPath))
            {
                return colPath;
            }
            else
            {
                throw new GenUIConfigurationFileNotFoundException("Файл {0} не найден".f(colPath));
            }

        }

        /// <summary>
        /// Возвращает элемент с ДоД
        /// </summary>
        /// <param name="name">Имя ДоД</param>
        /// <returns>XML Элемент</returns>
        public XElement GetDodNode(string name)
        {
            XElement el = null;
            // The name is lowercased before lookup, so "Client" resolves to client.xml.
            name = name.ToLower();

            string fileName = getFullFileName(name);

            XDocument doc;
            XElement root;

            try
            {
                doc = XDocument.Load(fileName);
            }
            catch (Exception exc)
            {
                throw new GenUIConfigurationException(string.Format("Не удалось открыть файл: {0} по причине: {1}", fileName, exc.Message));
            }

            root = doc.Root;
            // The root must be named DOD exactly, and the whole root element is returned.
            if (root.Name != CONST_DOD)
            {
                throw new GenUIConfigurationException(string.Format("В файле {0} ДоД не найден", fileName));
            }

            el = root;

            return el;
        }

        /// <summary>
        /// Возвращает элемент с Представлением ДоД
        /// </summary>
        /// <param name="name">Имя ДоД</param>
        /// <returns>XML Элемент</returns>
        public XElement GetDodViewNode(string name)
        {
            XElement el = null;
            name = name.ToLower();

            // The suffix is appended after lowercasing, so "Client" resolves to client.UI.xml.
            string fileName = getFullFileName(name + ".UI");

            XDocument doc;
            XElement root;

            try
            {
                doc = XDocument.Load(fileName);
            }
            catch (Exception exc)
            {
                throw new GenUIConfigurationException(string.Format("Не удалось открыть файл: {0} по причине: {1}", fileName, exc.Message));
            }

            root = doc.Root;
            // Unlike in GetDodNode, the root here must be named UI.
            if (root.Name != "UI")
            {
                throw new GenUIConfigurationException(string.Format("В файле {0} UI не найден", fileName));
            }
            el = root;

            return el;
        }
    }
}
