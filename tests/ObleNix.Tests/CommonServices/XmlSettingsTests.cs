using System.IO;
using System.Xml;
using Common;
using Sets;
using Xunit;

namespace ObleNix.Tests.CommonServices
{
    public class XmlSettingsTests
    {
        [Fact]
        public void IniValuesAreReadWrittenAndSavedToTheUserFolder()
        {
            ServicesEnvironment.Create("ini", ServicesEnvironment.Ini);

            XMLIniFile ini = new XMLIniFile("ini");
            Assert.Equal("base.db", ini.readString("app", "ConStr", "DataSource"));
            Assert.Equal("ObleNix", ini.ReadValue("All", "Versions", "ProductName", IniXmlRecordType.InnerText));
            Assert.Equal(5, ini.readInteger("app", "ConStr", "TimeOut", 1));
            Assert.True(ini.writeInteger("app", "Options", "LogDispRecordsLimit", 250));

            MyIni.InitInstance();
            Assert.Equal("010000", MyIni.ReadIniVal("Prinad"));
            MyIni.WriteIniVal("Prinad", "020000");
            MyIni.SaveLoacationSize("main_frm", new System.Drawing.Rectangle(10, 20, 800, 600));

            XMLService.SaveXMLS();

            XmlDocument saved = new XmlDocument();
            saved.Load(Path.Combine(ServicesEnvironment.UserXmlFolder, "ini.xml"));
            Assert.Equal("250", saved.SelectSingleNode("All/app/Options/@LogDispRecordsLimit").Value);
            Assert.Equal("020000", saved.SelectSingleNode("All/ini/@Prinad").Value);
            Assert.Equal("800;600", saved.SelectSingleNode("All/SizeLocation/SL[@Name='main_frm']/@Size").Value);
        }

        [Fact]
        public void AProgramCopyChangedSinceItWasCachedWinsOtherwiseTheNewerCopy()
        {
            string appPath = ServicesEnvironment.Create("ini", ServicesEnvironment.Ini);
            string userCopy = Path.Combine(ServicesEnvironment.UserXmlFolder, "ini.xml");
            File.WriteAllText(userCopy, ServicesEnvironment.Ini.Replace("base.db", "user.db"));
            File.SetLastWriteTime(userCopy, File.GetLastWriteTime(appPath + "XMLS/ini.xml").AddMinutes(1));

            // First load: the program copy is not in the cache yet, so it is taken as updated.
            Assert.Equal("base.db", new XMLIniFile("ini").readString("app", "ConStr", "DataSource"));

            ServicesEnvironment.LoadedXmls.Remove("ini");
            Assert.Equal("user.db", new XMLIniFile("ini").readString("app", "ConStr", "DataSource"));
        }
    }
}
