/*
 * Checks that importing a report catalogue from XML text stores it as the 'system' row of
 * _XML_Reports and rewrites each user's saved list against that catalogue. A user row is seeded
 * first, then the catalogue is imported, and both stored documents are read back and queried with
 * XPath.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common.Filter;
using Common.Reporting;
using DataBaseSQLite;
using Xunit;

namespace ObleNix.Tests.CommonServices
{
    public class ReportsTests
    {
        [Fact]
        public void AnImportedCatalogueBecomesTheSystemListAndRebuildsTheUsersLists()
        {
            using (ServicesEnvironment.Program())
            {
                // The user's list holds one report the catalogue also has and one it lacks, so
                // both outcomes of the rebuild are exercised. Its folder name differs from the
                // catalogue's container, so keeping that name shows the user's structure survives.
                VDB.SQLExec("insert into _XML_Reports (id_user, xml) values ('0000000001', '<?xml version=\"1.0\"?><Reporting><ReportNode Name=\"Мои\" Type=\"Container\">"
                    + "<ReportNode Name=\"Форма А\" Type=\"Report\" /><ReportNode Name=\"Старая\" Type=\"Report\" /></ReportNode></Reporting>')");
                string catalogue = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Reporting>
  <ReportNode Name=""Формы"" Type=""Container"">
    <ReportNode Name=""Форма А"" Type=""Report""><Execution Type=""Assembly"" ReportingMethod=""A"" /></ReportNode>
    <ReportNode Name=""Форма Б"" Type=""Report""><Execution Type=""Assembly"" ReportingMethod=""B"" /></ReportNode>
  </ReportNode>
</Reporting>";

                ReportEditor.LoadXMLToBDFromText(catalogue);

                var system = new System.Xml.XmlDocument();
                system.LoadXml(VDB.SQLExec("select xml from _XML_Reports where id_user = 'system'").GC(0, 0).ToString());
                // Both Report nodes under the catalogue's one container are stored, so two nodes
                // sit at that depth.
                Assert.Equal(2, system.SelectNodes("Reporting/ReportNode/ReportNode").Count);
                var user = new System.Xml.XmlDocument();
                user.LoadXml(VDB.SQLExec("select xml from _XML_Reports where id_user = '0000000001'").GC(0, 0).ToString());
                // The user keeps his folder; a report still in the catalogue takes its definition, a removed one goes.
                Assert.Equal("Мои", user.SelectSingleNode("Reporting/ReportNode/@Name").Value);
                // Only "Форма А" remains, and the next assertion shows it now carries the
                // catalogue's Execution element, which the seeded user copy lacked.
                Assert.Equal(new[] { "Форма А" }, user.SelectNodes("Reporting/ReportNode/ReportNode/@Name").Cast<System.Xml.XmlNode>().Select(n => n.Value).ToArray());
                Assert.Equal("A", user.SelectSingleNode("Reporting/ReportNode/ReportNode/Execution/@ReportingMethod").Value);
            }
        }
    }
}
