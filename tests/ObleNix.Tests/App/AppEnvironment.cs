using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Common;
using DataBaseSQLite;
using ObleNix.Tests.CommonServices;
using Sets;

namespace ObleNix.Tests.App
{
    /// <summary>
    /// The program started as Program.Main starts it, in a temp program folder with the program's
    /// XMLS and Templates: ini.xml points at a fresh database (TestDatabase) and remembers the
    /// administrator's login; the affiliation is the given one ("" - first start).
    /// </summary>
    public static class AppEnvironment
    {
        /// <summary>
        /// Program.Main attaches the program's exception handler, whose dialog lets the user go on.
        /// With no handler, Mono's WinForms in a process that is not interactive, as the test host
        /// is, prints the exception and closes every window (Application.Exit), and the tests after
        /// it find none. The tests print it and go on.
        /// </summary>
        static AppEnvironment()
        {
            Application.ThreadException += (sender, e) => Console.WriteLine(e.Exception);
        }

        /// <summary> The program folder with its files, ini.xml as the summary above says. </summary>
        public static string Folder(string prinad = "010000", string updateSource = "http://127.0.0.1:8085/ObleNix/version")
        {
            string bin = TestDatabase.Bin;
            string db = TestDatabase.Create();
            var files = new List<string>();
            foreach (string f in Directory.GetFiles(Path.Combine(bin, "XMLS"), "*.xml"))
                files.AddRange(new[] { Path.GetFileNameWithoutExtension(f), File.ReadAllText(f) });
            int ini = files.IndexOf("ini") + 1;
            files[ini] = files[ini].Replace("${basedir}/ObleNix.db", db)
                .Replace("http://127.0.0.1:8085/ObleNix/version", updateSource)
                .Replace("<ini Prinad=\"\" />", "<ini Prinad=\"" + prinad + "\" />")
                .Replace("<settings />", "<settings /><KeptLogin Login=\"admin\" Pwd=\"" + GlobSet.encode("admin") + "\" />");
            string appPath = ServicesEnvironment.Create(files.ToArray());
            Directory.CreateDirectory(appPath + "Templates");
            foreach (string t in Directory.GetFiles(Path.Combine(bin, "Templates")))
                File.Copy(t, appPath + "Templates/" + Path.GetFileName(t));
            foreach (string file in new[] { "Data.SellaBex.Importer.dll", "ObleNix.exe" })
                File.Copy(Path.Combine(bin, file), appPath + file);
            return appPath;
        }

        public static main_frm Start(string prinad = "010000", string updateSource = "http://127.0.0.1:8085/ObleNix/version")
        {
            string appPath = Folder(prinad, updateSource);
            Environment.CurrentDirectory = appPath;
            VDB.MainThread = Thread.CurrentThread;
            XMLService.InitInstance();
            if (!GlobSet.TheSystemIDs.ContainsKey("prinad"))
                SystemSet.InitInstance();
            TestDatabase.DumperIdle();
            // a fresh start: the table parser is made again and fills this start's alias tables
            ((System.Collections.Hashtable)typeof(Common.MyXML.XMLTableParser).GetField("m_Instances", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            // as are the filters, from this start's files (a test of the services reads its own)
            ((System.Collections.Hashtable)typeof(Common.Filter.BaseFilterComponent).GetField("FilterXmlHash", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            // and the settings (current year, subject) are read from this start's files, as the
            // process's first start reads them
            typeof(SystemSet).GetField("_SetsDS", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            SystemSet.CurrentYear = DateTime.Now.Year;
            var frm = new main_frm(appPath.TrimEnd('/'));
            frm.Show();
            Application.DoEvents();
            // main_frm starts the dumper once it is shown
            TestDatabase.DumperIdle();
            return frm;
        }
    }
}
