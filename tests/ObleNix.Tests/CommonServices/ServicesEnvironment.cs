using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using System.Linq;
using Common;
using Common.Forms;
using DataBaseSQLite;
using Microsoft.CSharp;
using Xunit;
using Torsalin.Interfaces.Logging;
using Torsalin.Logging.Nlog;
using Torsalin.ReferenceCollector;

namespace ObleNix.Tests.CommonServices
{
    /// <summary>
    /// A program folder for the services' tests: a temp AppPath with XMLS/ files, the
    /// XMLService cache emptied and the user-folder copies of the documents removed.
    /// </summary>
    public static class ServicesEnvironment
    {
        public static string UserXmlFolder
        {
            get { return Path.GetDirectoryName(Application.LocalUserAppDataPath); }
        }

        /// <summary>Makes the folder with the given XMLS files (name, text) and points GlobSet at it.</summary>
        public static string Create(params string[] xmlNamesAndTexts)
        {
            if (!RC.IsRegistered<ILog>())
                RC.Register<ILog>(new Nlogger());
            string appPath = Path.Combine(Path.GetTempPath(), "ObleNix-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(appPath + "XMLS");
            for (int i = 0; i + 1 < xmlNamesAndTexts.Length; i += 2)
            {
                File.WriteAllText(appPath + "XMLS/" + xmlNamesAndTexts[i] + ".xml", xmlNamesAndTexts[i + 1]);
                File.Delete(Path.Combine(UserXmlFolder, xmlNamesAndTexts[i] + ".xml"));
            }
            File.Delete(Path.Combine(UserXmlFolder, "cache.xml"));
            LoadedXmls.Clear();
            Sets.GlobSet.AppPath = appPath;
            return appPath;
        }

        /// <summary>XMLService's documents in memory, by name.</summary>
        public static Hashtable LoadedXmls
        {
            get { return (Hashtable)typeof(XMLService).GetField("_XMLS", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        /// <summary>
        /// The program as main_frm sets it up: a fresh database, the main component on a shown
        /// form, the administrator signed in, the dumper ready. The XMLS files are the program's own, those given
        /// replace them. The current folder is the program folder.
        /// </summary>
        public static Form Program(params string[] xmlNamesAndTexts)
        {
            string bin = TestDatabase.Bin;
            var files = new System.Collections.Generic.List<string>();
            foreach (string f in Directory.GetFiles(Path.Combine(bin, "XMLS"), "*.xml"))
            {
                string name = Path.GetFileNameWithoutExtension(f);
                if (Array.IndexOf(xmlNamesAndTexts, name) % 2 != 0)
                    files.AddRange(new[] { name, File.ReadAllText(f) });
            }
            files.AddRange(xmlNamesAndTexts);
            string appPath = Create(files.ToArray());
            Environment.CurrentDirectory = appPath;
            TestDatabase.Open();
            // The UI thread's context, as Application.Run has it: background workers report back here.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Form host = new Form { IsMdiContainer = true };
            CommonMainFormComponent cmfc = new CommonMainFormComponent();
            Sets.GlobSet.CMFC = cmfc;
            VDB.CMFC = cmfc;
            host.Show();
            cmfc.TheForm = host;
            cmfc.CurrentUser = Common.AccessManage.ObleNixUser.GetUserByGUID("0000000001");
            TestDatabase.DumperIdle();
            Common.Dumper.Dumper2._IsReady = false;
            Common.Dumper.Dumper2.InitDumpAsync(host);
            Assert.True(NetCoreTests.Pump(() => Common.Dumper.Dumper2.IsReady));
            TestDatabase.DumperIdle();
            return host;
        }

        /// <summary>Compiles C# source into a library at path against the program's assemblies.</summary>
        public static string Compile(string source, string path)
        {
            string bin = TestDatabase.Bin;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var parameters = new CompilerParameters(new[] { "System.dll", "System.Data.dll", "System.Xml.dll", "System.Drawing.dll", "System.Windows.Forms.dll",
                Path.Combine(bin, "Common.dll"), Path.Combine(bin, "Interfaces.dll"), Path.Combine(bin, "DataBaseSQLite.dll") })
            {
                OutputAssembly = path
            };
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>().Select(e => e.ErrorText)));
            return path;
        }

        public const string Ini =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<All>
  <ini Prinad=""010000"" />
  <app>
    <ConStr DataSource=""base.db"" TimeOut=""5"" />
    <Options />
  </app>
  <Versions>
    <ProductName>ObleNix</ProductName>
    <Copyright>(c) ObleNix</Copyright>
  </Versions>
  <SizeLocation />
</All>";
    }
}
