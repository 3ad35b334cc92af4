/*
 * Drives the settings tab against a separate server process that serves a second SQLite file, and
 * checks that the chosen year's regions, its subject and that subject's air division reach the
 * local database. Exec writes rows straight into the server's file before the server starts.
 * StartServer launches the server and blocks until it prints its first line. Stop runs in a
 * finally block, so the server is always ended. The local tables are read back through VDB only
 * after the server's using block has closed.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataBaseSQLite;
using ObleNix.Controls.Settings;
using ObleNix.Tests.CommonServices;
using Xunit;

namespace ObleNix.Tests.App
{
    public class DownloadTests
    {
        /// <summary>
        /// Opens a new connection for each statement and disposes it at once, so this process holds
        /// no handle on the file once the call returns.
        /// </summary>
        private static void Exec(string database, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + database))
            using (var cmd = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The IAS stand-in in its own process, as the real server is another machine (a net.tcp
        /// host inside the test process also upsets SQLite's file locks under Mono).
        /// </summary>
        internal static Process StartServer(string database, int port, string password = "<remote-password>")
        {
            string exe = Path.Combine(TestDatabase.Bin, "IasServer.exe");
            // Under Mono the exe is passed as the first, quoted argument to mono; elsewhere the
            // exe is started itself, so the two argument strings differ only by that path.
            bool mono = Type.GetType("Mono.Runtime") != null;
            // The arguments are the quoted database path, the port, the fixed word IAS and the
            // quoted password, in that order.
            var psi = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + "\"" + database + "\" " + port + " IAS \"" + password + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            Process server = Process.Start(psi);
            // Blocks until the server has written its first output line, so the caller's requests
            // come after it; the line's text is discarded.
            server.StandardOutput.ReadLine();
            return server;
        }

        /// <summary> Stops the stand-in unless it has ended: a test's own failure then shows, not Kill's. </summary>
        internal static void Stop(Process server)
        {
            // Kill throws on a process that has already exited, hence the check; WaitForExit then
            // waits in both cases.
            if (!server.HasExited)
                server.Kill();
            server.WaitForExit();
        }

        /// <summary>
        /// The settings tab's "download regions" brings the year's regions and subjects; its
        /// "update reference data" then brings the chosen subject's (here its air division).
        /// </summary>
        [Fact]
        public void RegionsAndTheSubjectsReferenceDataComeFromTheIasServerThroughTheSettingsTab()
        {
            int year = DateTime.Today.Year;
            string remote = TestDatabase.Create();
            // Two regions belong to this year and one to last year, so the final check that
            // exactly two names remain shows that the year filter works.
            Exec(remote, "insert into Okrug (id, year, name) values ('0000000001', " + year + ", 'Северо-Западный'), ('0000000002', " + year + ", 'Южный'), ('0000000003', " + (year - 1) + ", 'Прошлый')");
            // The subject and its air division point at each other through id_alo and id_ter.
            Exec(remote, "insert into Ter (id, year, name, cod, id_alo) values ('T000000001', " + year + ", 'Субъект', '01', 'A000000001')");
            Exec(remote, "insert into ALO (id, year, name, cod, id_ter) values ('A000000001', " + year + ", 'Авиаотделение субъекта', '020100', 'T000000001')");
            using (AppEnvironment.Start())
            {
                // A local row with the same id but an old name: the final check expects it renamed
                // to 'Северо-Западный', not duplicated.
                VDB.SQLExec("insert into Okrug (id, year, name) values ('0000000001', " + year + ", 'Старое имя')");
                // The program's settings point at this machine, port 8733.
                using (Process server = StartServer(remote, 8733))
                {
                    try
                    {
                        using (var host = new Form())
                        {
                            var settings = new MACommonSets();
                            host.Controls.Add(settings);
                            host.Show();
                            // Sets the year in the tab's only NumericUpDown; Single fails the test
                            // if the tab holds more than one.
                            PluginTests.Find<NumericUpDown>(settings).Single().Value = year;
                            Button regions = PluginTests.Find<Button>(settings).Single(b => b.Name == "DownloadRegionBtn");
                            Assert.True(regions.Enabled);
                            regions.PerformClick();
                            // Waits until the download has put the single subject into the tab's
                            // only combo box; the result is asserted, so a timeout fails the test
                            // here.
                            Assert.True(NetCoreTests.Pump(() => PluginTests.Find<ComboBox>(settings).Single().Items.Count == 1));
                            // Fetches reference data for the subject now chosen in the combo box;
                            // the wait ends once its air division is stored locally.
                            PluginTests.Find<Button>(settings).Single(b => b.Name == "btnDownloadData").PerformClick();
                            Assert.True(NetCoreTests.Pump(() => VDB.SQLExec("select name from ALO where id = 'A000000001'").Rows.Count == 1));
                        }
                    }
                    finally
                    {
                        Stop(server);
                    }
                }
                var names = VDB.SQLExec("select name from Okrug order by id");
                // Rows are ordered by id, so '0000000001' comes before '0000000002'; last year's
                // '0000000003' must be absent.
                Assert.Equal(new[] { "Северо-Западный", "Южный" }, names.Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()).ToArray());
                Assert.Equal("Субъект", VDB.SQLExec("select name from Ter where id = 'T000000001'").GC(0, 0).ToString());
                Assert.Equal("Авиаотделение субъекта", VDB.SQLExec("select name from ALO where id = 'A000000001'").GC(0, 0).ToString());
            }
        }
    }
}
