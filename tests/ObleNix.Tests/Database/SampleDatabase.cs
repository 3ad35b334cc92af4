using System.IO;
using System.Threading;
using DataBaseSQLite;
using Torsalin.Interfaces.Logging;
using Torsalin.Logging.Nlog;
using Torsalin.ReferenceCollector;
using Xunit;

namespace ObleNix.Tests.Database
{
    /// <summary>
    /// Opens VDB the way the program does, on a new SQLite file beside the program
    /// ("${basedir}"), and runs the given DDL.
    /// </summary>
    internal static class SampleDatabase
    {
        public static string Open(string name, params string[] ddl)
        {
            RC.Register<ILog>(new Nlogger());
            string file = Path.Combine(Path.GetDirectoryName(typeof(VDB).Assembly.Location), name + ".db");
            File.Delete(file);
            VDB.MainThread = Thread.CurrentThread;
            Assert.True(VDB.InitInstance(VDB.GetConnString("${basedir}/" + name + ".db", null, null, 0, null, null, 0)));
            foreach (string sql in ddl)
                Assert.True(VDB.SQLDMLExec(sql), sql);
            return file;
        }
    }
}
