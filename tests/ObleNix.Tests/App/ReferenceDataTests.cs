using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common;
using Common.Forms;
using DataBaseSQLite;
using Interfaces;
using ObleNix.Controls.Settings;
using ObleNix.Forms.User;
using ObleNix.Tests.CommonServices;
using ObleNix.Tests.CommonUI;
using Sets;
using Xunit;

namespace ObleNix.Tests.App
{
    /// <summary>
    /// The settings tab's downloads from the IAS stand-in serving its own reference data
    /// (IasServer.db, built beside the tests), as README's start serves it. The settings tab is
    /// put away while its server still answers: its connection's close then waits once (60 s).
    /// </summary>
    public class ReferenceDataTests
    {
        private static readonly string Ias = TestDatabase.Bin + "IasServer.db";

        private static T Find<T>(Control settings, string name = null) where T : Control
        {
            return PluginTests.Find<T>(settings).Single(c => name == null || c.Name == name);
        }

        /// <summary>
        /// On the settings tab, whose year starts at the first one with subjects (the seed's, last
        /// year), the year after it is chosen and its subjects are downloaded.
        /// </summary>
        private static bool DownloadThisYearsSubjects(MACommonSets settings)
        {
            UserInput.Keys(Find<NumericUpDown>(settings), "Up");
            Find<Button>(settings, "DownloadRegionBtn").PerformClick();
            return NetCoreTests.Pump(() => Find<ComboBox>(settings).Items.Count == 2);
        }

        /// <summary>
        /// The IAS server at the port that the program's ObleNix.exe.config names (changed by the
        /// user) gives the subjects and the lists: an editor saves a row with a Марка ВС chosen from
        /// its list. The test host is another program with a .config of its own: the program's
        /// settings are read from the program folder's ObleNix.exe.config instead, as ObleNix.exe
        /// reads it.
        /// </summary>
        [Fact]
        public void TheIasServerThatObleNixExeConfigNamesGivesTheListsAnEditorSavesARowFrom()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                string config = Path.Combine(Environment.CurrentDirectory, "ObleNix.exe.config");
                File.WriteAllText(config, File.ReadAllText(TestDatabase.Bin + "ObleNix.exe.config").Replace("<value>8733</value>", "<value>8734</value>"));
                var settings = (ApplicationSettingsBase)typeof(MACommonSets).Assembly.GetType("ObleNix.Properties.Settings").GetProperty("Default").GetValue(null);
                // read once, the settings' provider has its file map
                Assert.Equal("8733", settings["RemotePort"]);
                object provider = settings.Providers["LocalFileSettingsProvider"];
                object impl = provider.GetType().GetField("impl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(provider);
                var map = (ExeConfigurationFileMap)impl.GetType().GetField("exeMapCurrent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(impl);
                string own = map.ExeConfigFilename;
                map.ExeConfigFilename = config;
                settings.Reload();
                using (Process server = DownloadTests.StartServer(Ias, 8734))
                {
                    try
                    {
                        using (var host = new Form())
                        {
                            var tab = new MACommonSets();
                            host.Controls.Add(tab);
                            host.Show();
                            Assert.True(DownloadThisYearsSubjects(tab));
                            Button data = Find<Button>(tab, "btnDownloadData");
                            data.PerformClick();
                            Assert.True(NetCoreTests.Pump(() => data.Enabled));
                        }
                    }
                    finally
                    {
                        DownloadTests.Stop(server);
                        map.ExeConfigFilename = own;
                        settings.Reload();
                    }
                }
                UserInput.Menu(frm, "AviationWork");
                var grid = frm.MdiChildren.OfType<SellaBex_GridForm<AviationWork>>().Single();
                using (var editor = new AviationWork(grid, CommonEnums.RowEditorState.Insert))
                {
                    editor.Show();
                    Application.DoEvents();
                    UserInput.Keys((Control)editor.FireEditor.RECI.MyControls["terId"], "Down");
                    UserInput.Keys((Control)editor.FireEditor.RECI.MyControls["markaId"], "Down");
                    UserInput.Type((Control)editor.FireEditor.RECI.MyControls["airlinesName"], "Avialesookhrana");
                    editor.SaveBtn.PerformClick();
                }
                MyDataTable row = VDB.SQLExec("select Marka.Name, AviationWork.airlinesName from AviationWork join Marka on Marka.MarkaId = AviationWork.markaId");
                Assert.Equal("Ан-2", row.GC(0, "Name").ToString());
                Assert.Equal("Avialesookhrana", row.GC(0, "airlinesName").ToString());
            }
        }

        /// <summary>
        /// A download that the server refuses (another password) shows its error; the next one, of
        /// another year, brings that year's subjects.
        /// </summary>
        [Fact]
        public void AfterAFailedDownloadTheNextOneOfAnotherYearBringsThatYearsRows()
        {
            using (AppEnvironment.Start())
            using (var driver = new DialogDriver())
            {
                using (var host = new Form())
                {
                    var tab = new MACommonSets();
                    host.Controls.Add(tab);
                    host.Show();
                    // the first year again, whose subject then stands in the list
                    UserInput.Keys(Find<NumericUpDown>(tab), "Up", "Down");
                    using (Process wrong = DownloadTests.StartServer(Ias, 8733, "another password"))
                    {
                        Find<Button>(tab, "btnDownloadData").PerformClick();
                        bool shown = NetCoreTests.Pump(() => driver.Messages.Count == 1);
                        DownloadTests.Stop(wrong);
                        Assert.True(shown);
                    }
                    using (Process server = DownloadTests.StartServer(Ias, 8733))
                    {
                        try
                        {
                            Assert.True(DownloadThisYearsSubjects(tab));
                            host.Dispose();
                        }
                        finally
                        {
                            DownloadTests.Stop(server);
                        }
                    }
                }
                Assert.Equal(2, Convert.ToInt32(VDB.SQLExec("select count(*) from Ter where year = " + DateTime.Today.Year).GC(0, 0)));
            }
        }

        /// <summary>
        /// A download, then one with the server stopped (its error shown, while the connection's
        /// ping tries the server again); then an edit in Чартерные рейсы saves at once.
        /// </summary>
        [Fact]
        public void AfterADownloadWithTheServerStoppedAnEditSavesAtOnce()
        {
            using (main_frm frm = AppEnvironment.Start())
            using (var driver = new DialogDriver())
            {
                using (var host = new Form())
                {
                    var tab = new MACommonSets();
                    host.Controls.Add(tab);
                    host.Show();
                    Button data = Find<Button>(tab, "btnDownloadData");
                    using (Process server = DownloadTests.StartServer(Ias, 8733))
                    {
                        try
                        {
                            Assert.True(DownloadThisYearsSubjects(tab));
                            data.PerformClick();
                            Assert.True(NetCoreTests.Pump(() => data.Enabled));
                        }
                        finally
                        {
                            DownloadTests.Stop(server);
                        }
                    }
                    data.PerformClick();
                    UiHost.Until(() => driver.Messages.Count == 1, 300000);
                }
                VDB.SQLExec("insert into CharterFlight values ('C000000001', " + SystemSet.CurrentYear + ", '1000000001', '2025-07-14', 'Route', 'Team', 'Charterer', 'Company', '1000000001', 3, 100)");
                MyDataGrid grid = EditorJournalTests.Open(frm, "CharterFlight");
                // each fill runs on a pool thread, the next one on another: refreshed, the grid is
                // filled by the threads that the ping used too
                for (int i = 0; i < 8; i++)
                {
                    grid.contextMenugrid.Items["Refresh"].PerformClick();
                    UiHost.Until(() => grid.AsyncFillingState != AsyncFillingStateEnum.Filling);
                }
                UiHost.Until(() => grid.RowCount == 1);
                UiHost.When<CharterFlight>(f =>
                {
                    UserInput.Type(EditorJournalTests.Field(f, "Route"), "2");
                    f.SaveBtn.PerformClick();
                });
                grid.contextMenugrid.Items["Edit"].PerformClick();
                UiHost.Until(() => UiHost.Count("select count(*) from CharterFlight where Route <> 'Route'") == 1, 3000);
            }
        }
    }
}
