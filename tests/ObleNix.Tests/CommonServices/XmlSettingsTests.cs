/*
 * Tests the XML settings layer. XMLIniFile and MyIni read and write values in a loaded XML
 * document, and XMLService.SaveXMLS writes changed documents to the user's XML folder, where the
 * tests read them back. One test covers which copy is used when both the program folder and the
 * user folder hold one, using the LoadedXmls cache. The last test has XMLTableParser read a table
 * description and write column values back.
 */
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
            // Writes the sample ini XML to the program folder under the name 'ini' before any
            // reader opens it.
            ServicesEnvironment.Create("ini", ServicesEnvironment.Ini);

            XMLIniFile ini = new XMLIniFile("ini");
            // Values are attributes reached by a section path such as app/ConStr. readInteger
            // returns its last argument only when the value is missing, so getting 5 shows the
            // stored value was read.
            Assert.Equal("base.db", ini.readString("app", "ConStr", "DataSource"));
            Assert.Equal("ObleNix", ini.ReadValue("All", "Versions", "ProductName", IniXmlRecordType.InnerText));
            Assert.Equal(5, ini.readInteger("app", "ConStr", "TimeOut", 1));
            // The write changes only the loaded document; nothing reaches disk until SaveXMLS.
            Assert.True(ini.writeInteger("app", "Options", "LogDispRecordsLimit", 250));

            // InitInstance runs before the static MyIni readers and writers use the ini document.
            MyIni.InitInstance();
            Assert.Equal("010000", MyIni.ReadIniVal("Prinad"));
            MyIni.WriteIniVal("Prinad", "020000");
            // The size is stored as "width;height", which is 800;600 here.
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
            // The user copy is made a minute newer than the program copy and names user.db, so a
            // newest-wins rule would choose it.
            File.SetLastWriteTime(userCopy, File.GetLastWriteTime(appPath + "XMLS/ini.xml").AddMinutes(1));

            // First load: the program copy is not in the cache yet, so it is taken as updated.
            Assert.Equal("base.db", new XMLIniFile("ini").readString("app", "ConStr", "DataSource"));

            // With the loaded document dropped, the next reader loads again. The program copy is
            // now unchanged since the first load, so the newer user copy wins.
            ServicesEnvironment.LoadedXmls.Remove("ini");
            Assert.Equal("user.db", new XMLIniFile("ini").readString("app", "ConStr", "DataSource"));
        }

        /// <summary>
        /// The parser reads MainSize as "width;height" and the table's caption and name. Key, Show,
        /// Edit and Width give each column's settings.
        /// </summary>
        const string Tables = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Tables>
  <Table Aliase=""Appraisal"" Name=""Appraisal"" Caption=""Оценки"" MainSize=""400;300"" FillQuery=""select Appraisal.* from Appraisal where GetFilter[]"" Filter=""*"">
    <Column Name=""id"" Caption=""Код"" Type=""ctTextBox"" Key=""true"" Show=""false"" Edit=""false"" />
    <Column Name=""Name"" Caption=""Наименование"" Type=""ctTextBox"" Show=""true"" Edit=""true"" Width=""150"" />
    <Column Name=""Code"" Caption=""Шифр"" Type=""ctTextBox"" Show=""true"" Edit=""true"" Width=""80"" />
  </Table>
</Tables>";

        [Fact]
        public void TableDescriptionsAreReadAndColumnValuesSaved()
        {
            // Program is given this XML under the name Tables, and disposing it ends the
            // environment when the block exits.
            using (ServicesEnvironment.Program("Tables", Tables))
            {
                Common.MyXML.XMLTableParser parser = new Common.MyXML.XMLTableParser("Tables");
                Assert.Equal("Appraisal", parser.GetTableName("Appraisal"));
                Assert.Equal("Оценки", parser.GetTableCaption("Appraisal"));
                Assert.Equal(new System.Drawing.Size(400, 300), parser.GetMainSize("Appraisal"));
                // The caption is also found in the shared HTNamesWithCaption map, keyed by alias.
                Assert.Equal("Оценки", GlobSet.CMFC.HTNamesWithCaption["Appraisal"]);

                MyValCollection columns = new MyValCollection();
                MyDataGrid grid = null;
                // One entry is filled per Column element; a null grid is passed by ref here.
                parser.FillMyValCollection("Appraisal", columns, ref grid);
                Assert.True(columns.ByName("id").Key);
                Assert.Equal("Наименование", columns.ByName("Name").Caption);
                Assert.True(columns.ByName("Name").Edit);
                Assert.Equal(150, columns.ByName("Name").Width);

                columns.ByName("Name").systemValue = "Отлично";
                // systemValue is stored as the column's Value attribute in the loaded document,
                // and SaveXMLS then writes Tables.xml to the user folder.
                parser.SaveMyValsToXml("Appraisal", columns);
                XMLService.SaveXMLS();

                XmlDocument saved = new XmlDocument();
                saved.Load(Path.Combine(ServicesEnvironment.UserXmlFolder, "Tables.xml"));
                Assert.Equal("Отлично", saved.SelectSingleNode("Tables/Table[@Aliase='Appraisal']/Column[@Name='Name']/@Value").Value);
            }
        }
    }
}
