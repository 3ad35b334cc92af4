using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Common.Plugin;
using Common.Plugin.CommonPages;
using Interfaces.Plugin;
using ObleNix.Tests.CommonServices;
using ObleNix.Tests.CommonUI;
using Xunit;

namespace ObleNix.Tests.App
{
    public class PluginManagerTests
    {
        /// <summary>
        /// A program's process starts with no log system (no record written, no log page): the
        /// one that earlier tests of this process started is stopped and dropped.
        /// </summary>
        private static void FreshLogSystem()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            FieldInfo finished = typeof(AdvLogSystem).GetField("_m_ThreadFinished", flags);
            var thread = (Thread)typeof(AdvLogSystem).GetField("_m_Thread", flags).GetValue(null);
            finished.SetValue(null, true);
            while (thread != null && thread.IsAlive)
                UserInput.Pump(20);
            finished.SetValue(null, false);
            typeof(AdvLogSystem).GetField("_messageList", flags).SetValue(null, null);
            AdvLogSystem._logControls = null;
        }

        /// <summary>
        /// Сервис → Подключаемые модули, "Журнал событий": a record written in the session is listed.
        /// </summary>
        [Fact]
        public void ThePluginManagersLogPageListsARecordOfTheSession()
        {
            FreshLogSystem();
            using (main_frm frm = AppEnvironment.Start())
            {
                string text = "Запись " + Guid.NewGuid().ToString("N");
                bool listed = false;
                UiHost.When<PluginManager_frm>(f =>
                {
                    TabControl tabs = f.Find<TabControl>("tabsMain");
                    tabs.SelectedTab = tabs.TabPages["tpLogView"];
                    AdvLogSystem.AddLogRecord(text, typeof(PluginManagerTests), DateTime.Now, LogRecordType.Warning, "");
                    LogListBox list = PluginTests.Find<LogListBox>(f).Single();
                    listed = NetCoreTests.Pump(() => list.Items.Cast<object[]>().Any(r => (string)r[3] == text));
                    f.Close();
                });
                UserInput.Menu(frm, "pluginsMenu");
                Assert.True(listed);
            }
        }
    }
}
