using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Common;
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
