using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using DataBaseSQLite;
using Torsalin.Interfaces.Logging;
using Torsalin.Logging.Nlog;
using Torsalin.ReferenceCollector;

namespace ObleNix.Tests
{
    /// <summary>
    /// A fresh copy of the program's database for a test: built from Data/ObleNix.sql (copied
    /// beside the tests with XMLS/) by the sqlite3 tool, as the program's build does, in a temp
    /// file. Open() also points VDB at it the way main_frm does.
    /// </summary>
    public static class TestDatabase
    {
        /// <summary>Makes the database file and returns its path.</summary>
        public static string Create()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string path = Path.Combine(Path.GetTempPath(), "ObleNix-" + Guid.NewGuid().ToString("N") + ".db");
            var psi = new ProcessStartInfo("sqlite3", "\"" + path + "\" \".read Data/ObleNix.sql\"")
            {
                WorkingDirectory = baseDir,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            using (var p = Process.Start(psi))
            {
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0 || err.Length > 0)
                    throw new InvalidOperationException("sqlite3: " + err);
            }
            return path;
        }

        /// <summary>
        /// Makes a fresh database and connects the program's statics to it on this thread:
        /// an ILog in RC, VDB.MainThread and VDB.InitInstance. Returns the file's path.
        /// </summary>
        public static string Open()
        {
            string path = Create();
            if (!RC.IsRegistered<ILog>())
                RC.Register<ILog>(new Nlogger());
            VDB.MainThread = Thread.CurrentThread;
            if (!VDB.InitInstance("Data Source=" + path))
                throw new InvalidOperationException("VDB: " + VDB.getLastError());
            return path;
        }
    }
}
