using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Data.GalnoLin.Model.Old;
using DataBaseSQLite;
using ObleNix.Download;
using Torsalin.Download;
using Xunit;

namespace ObleNix.Tests.App
{
    public class DownloadTests
    {
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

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
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IasServer.exe");
            bool mono = Type.GetType("Mono.Runtime") != null;
            var psi = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + "\"" + database + "\" " + port + " IAS pw")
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
            string local = TestDatabase.Open();
            Exec(local, "insert into Okrug (id, year, name) values ('0000000001', 2024, 'Старое имя')");
            int port = FreePort();
            using (Process server = StartServer(remote, port))
            {
                try
                {
                    using (var downloader = new Downloader(null))
                    {
                        downloader.LocalDataProvider = new LocalDbContextProvider { ConnectionString = "Data Source=" + local };
                        downloader.RemoteDataProvider = new RemoteIasDataAccessProvider("127.0.0.1", "127.0.0.1", port.ToString(), "net.tcp://{0}:{1}/",
                            "IAS", "pw", "WcfAuthentication", "WcfContextDataService");
                        int year = 2024;
                        downloader.Register<Okrug, Data.SellaBex.Model.Okrug>(q => q.Where(x => x.year == year), x => x.year == year,
                            rem => new Data.SellaBex.Model.Okrug { id = rem.id, year = rem.year, name = rem.name },
                            (x, y) => x.id == y.id, (newObj, locObj) => newObj.id = locObj.id, "Округ");
                        downloader.Download();
                    }
                }
                finally
                {
                    server.Kill();
                    // Mono's WCF client leaves an ambient transaction on this thread (as its
                    // ServiceHost does, see WcfTests); a connection a later test opens here would
                    // enlist in it and never commit.
                    System.Transactions.Transaction.Current = null;
                }
            }
            var names = VDB.SQLExec("select name from Okrug order by id");
            Assert.Equal(new[] { "Северо-Западный", "Южный" }, names.Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()).ToArray());
        }
    }
}
