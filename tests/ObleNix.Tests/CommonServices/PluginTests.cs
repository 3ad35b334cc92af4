/*
 * Compiles a small plugin from source into Plugins/Echo/Echo.ipl under the app path. PluginManager
 * is then initialised with that folder and an XML settings document. The first test checks
 * loading, settings, auto-start, writing settings back to the same XmlDocument and listing in the
 * manager form. The second test places beside the plugin a library whose base type's assembly has
 * been deleted, and the plugin must still load. PluginManager state is static, so each test tears
 * it down in finally. Find<T> is shared by other test classes.
 */
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Common.Plugin;
using Interfaces.Plugin;
using Microsoft.CSharp;
using Xunit;

namespace ObleNix.Tests.CommonServices
{
    public class PluginTests
    {
        /// <summary>
        /// The plugin's Info reports the name "Эхо", which the ini and the assertions match on.
        /// DoApplySettings copies the Greeting setting into a public field, with "нет" as the
        /// default.
        /// </summary>
        const string PluginSource = @"
using System;
using System.Drawing;
using Common.Plugin;
using Interfaces.Plugin;

namespace TestPlugins
{
    public class EchoPlugin : PluginBase
    {
        class Info : IPluginBaseInfo
        {
            public string Name { get { return ""Эхо""; } }
            public string GUID { get { return ""0000000001""; } }
            public string Manufacturer { get { return ""Тест""; } }
            public Version ModuleVersion { get { return new Version(1, 2); } }
            public string Information { get { return ""Повторяет приветствие""; } }
            public Image Picture { get { return null; } }
            public PluginUserManageMode UserManageMode { get { return PluginUserManageMode.CanBeStarted; } }
            public Type PluginType { get { return typeof(EchoPlugin); } }
        }
        readonly Info _info = new Info();
        public string Greeting;
        public override IPluginBaseInfo PluginInformation { get { return _info; } }
        public override void DoApplySettings()
        {
            Greeting = (string)PluginBaseAdtTabBody.GetSetsHTVal(GetSettingsHashTable(), ""Greeting"", ""нет"");
        }
    }
}";

        static string BuildPlugin(string folder)
        {
            // Returns the folder it was given so callers can pass it straight to
            // InitPluginManager.
            ServicesEnvironment.Compile(PluginSource, Path.Combine(folder, "Echo", "Echo.ipl"));
            return folder;
        }

        [Fact]
        public void APluginFromAFolderIsLoadedStartedItsSettingsStoredAndListed()
        {
            string appPath = ServicesEnvironment.Create();
            string folder = BuildPlugin(Path.Combine(appPath, "Plugins"));
            XmlDocument ini = new XmlDocument();
            // The Plugin element is matched by the name "Эхо". It sets AutoStart and a Greeting of
            // "Привет" that the plugin must pick up during init.
            ini.LoadXml(@"<all><Plugins><Plugin Name=""Эхо"" LoadMode=""AutoStart""><Settings><Setting Name=""Greeting"" Value=""Привет"" /></Settings></Plugin></Plugins></all>");

            PluginManager.InitPluginManager(folder, ini, PluginContext.Client);
            try
            {
                Loaded(ini);
            }
            finally
            {
                // the process's plugins end with it: the programs that later tests start load none
                PluginManager.DestroyAllPlugins();
                PluginManager.DeinitPluginManager();
                PluginManager.PluginArrayList.Clear();
            }
        }

        /// <summary>
        /// A library in the plugin folder whose class derives from a type of an assembly that is
        /// not there: the plugin beside it is still loaded.
        /// </summary>
        [Fact]
        public void AFileWithATypeThatCannotLoadLeavesTheOtherPluginsLoaded()
        {
            string appPath = ServicesEnvironment.Create();
            string folder = BuildPlugin(Path.Combine(appPath, "Plugins"));
            // The base-type library is built outside the plugin folder.
            string dependency = ServicesEnvironment.Compile("public class MissingBase { }", Path.Combine(appPath, "Gone", "Gone.dll"));
            // Broken.dll references that library and is compiled while the library still exists.
            var parameters = new CompilerParameters(new[] { dependency }) { OutputAssembly = Path.Combine(folder, "Echo", "Broken.dll") };
            // Compiling must succeed, so the only load failure later comes from deleting the
            // dependency.
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(parameters, "public class Broken : MissingBase { }").Errors.HasErrors);
            File.Delete(dependency);
            XmlDocument ini = new XmlDocument();
            // The Plugins section is empty, so Echo can only be found by scanning the folder.
            ini.LoadXml(@"<all><Plugins /></all>");

            PluginManager.InitPluginManager(folder, ini, PluginContext.Client);
            try
            {
                Assert.Contains(PluginManager.PluginArrayList.Cast<PluginBase>(), p => p.GetPluginInfo().Name == "Эхо");
            }
            finally
            {
                PluginManager.DestroyAllPlugins();
                PluginManager.DeinitPluginManager();
                PluginManager.PluginArrayList.Clear();
            }
        }

        private static void Loaded(XmlDocument ini)
        {
            // Single also fails if the plugin was loaded twice.
            PluginBase plugin = PluginManager.PluginArrayList.Cast<PluginBase>().Single(p => p.GetPluginInfo().Name == "Эхо");
            Assert.True(plugin.IsInitialized);
            Assert.Equal(PluginLoadMode.AutoStart, plugin.LoadMode);
            // The plugin type exists only at run time, so its public field is read by reflection.
            // "Привет" proves DoApplySettings ran with the ini's value during init.
            Assert.Equal("Привет", plugin.GetType().GetField("Greeting").GetValue(plugin));

            PluginManager.StartAutomaticPlugins();
            Assert.Equal(PluginState.Enabled, plugin.CurrentState);

            // The setting is changed in the plugin's hashtable. SavePluginToXml must write it into
            // the same XmlDocument given at init.
            plugin.GetSettingsHashTable()["Greeting"] = "Здравствуйте";
            PluginManager.SavePluginToXml(plugin);
            Assert.Equal("Здравствуйте", ini.SelectSingleNode("all/Plugins/Plugin[@Name='Эхо']/Settings/Setting[@Name='Greeting']/@Value").Value);
            Assert.Equal("AutoStart", ini.SelectSingleNode("all/Plugins/Plugin[@Name='Эхо']/@LoadMode").Value);

            PluginListBox list = Find<PluginListBox>(PluginManager._pluginManagerForm).Single();
            Assert.Contains(plugin, list.Items.Cast<object>());
        }

        /// <summary>
        /// Walks the tree depth first and lazily, yielding each matching child before that child's
        /// descendants. The parent itself is never yielded.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T)
                    yield return (T)c;
                foreach (T inner in Find<T>(c))
                    yield return inner;
            }
        }
    }
}
