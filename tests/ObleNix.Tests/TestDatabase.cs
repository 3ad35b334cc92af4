using System;
using System.ComponentModel;
using System.Reflection;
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
        /// <summary>
        /// The tests' folder, where the program's files are copied. The tests run in the test
        /// host's own application domain (xunit.runner.json), whose base is the host's folder.
        /// </summary>
        public static readonly string Bin = Path.GetDirectoryName(typeof(TestDatabase).Assembly.Location) + "/";

        /// <summary>Makes a new empty folder under the temporary folder and returns its path.</summary>
        public static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ObleNix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Makes the database file and returns its path.</summary>
        public static string Create()
        {
            string baseDir = Bin;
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
            // the program's connection string (main_frm's, without its ini.xml)
            if (!VDB.InitInstance(VDB.GetConnString(path, null, null, 5, null, null, 1)))
                throw new InvalidOperationException("VDB: " + VDB.getLastError());
            return path;
        }

        /// <summary>
        /// Lets the dumper's background start (Dumper2.InitDumpAsync) end, its completion included,
        /// which the program's UI thread delivers while it pumps. A completion left for a thread
        /// that pumps no more keeps the worker busy for good, and every later start is skipped:
        /// such a worker, whose work has ended, is dropped.
        /// </summary>
        public static void DumperIdle()
        {
            FieldInfo field = typeof(Common.Dumper.Dumper2).GetField("bgWorkerInitDumper", BindingFlags.NonPublic | BindingFlags.Static);
            var worker = (BackgroundWorker)field.GetValue(null);
            for (DateTime end = DateTime.Now.AddSeconds(5); worker != null && worker.IsBusy && DateTime.Now < end; Thread.Sleep(10))
                System.Windows.Forms.Application.DoEvents();
            if (worker != null && worker.IsBusy)
                field.SetValue(null, null);
        }
    }
}
