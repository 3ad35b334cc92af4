using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DataBaseSQLite;
using ObleNix.Download;
using Xunit;

namespace ObleNix.Tests.App
{
    public class DownloadTests
    {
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
        private static Process StartServer(string database, int port)
        {
            string exe = Path.Combine(TestDatabase.Bin, "IasServer.exe");
            bool mono = Type.GetType("Mono.Runtime") != null;
            var psi = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + "\"" + database + "\" " + port + " IAS \"<remote-password>\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            Process server = Process.Start(psi);
            server.StandardOutput.ReadLine();
            return server;
        }

        [Fact]
        public void RegionsOfTheYearComeFromTheIasServerIntoTheLocalDatabase()
        {
            string remote = TestDatabase.Create();
            Exec(remote, "insert into Okrug (id, year, name) values ('0000000001', 2024, 'Северо-Западный'), ('0000000002', 2024, 'Южный'), ('0000000003', 2023, 'Прошлый')");
            Exec(remote, "insert into Ter (id, year, name, cod) values ('T000000001', 2024, 'Субъект', '01')");
            using (AppEnvironment.Start())
            {
                VDB.SQLExec("insert into Okrug (id, year, name) values ('0000000001', 2024, 'Старое имя')");
                // The program's settings point at this machine, port 8733.
                using (Process server = StartServer(remote, 8733))
                {
                    try
                    {
                        using (var downloader = new GalnoLinDownloader())
                            downloader.GetTer(2024).Wait();
                    }
                    finally
                    {
                        server.Kill();
                    }
                }
                var names = VDB.SQLExec("select name from Okrug order by id");
                Assert.Equal(new[] { "Северо-Западный", "Южный" }, names.Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()).ToArray());
                Assert.Equal("Субъект", VDB.SQLExec("select name from Ter where id = 'T000000001'").GC(0, 0).ToString());
            }
        }
    }
}
