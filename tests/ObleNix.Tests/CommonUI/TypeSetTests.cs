/*
 * Checks TypeSetEditorForm on a set stored as _Settings rows. Its parameters, each with a control
 * type, come from the ui_param fill query, and values are shown and written back by parameter
 * name. The shared Tables XML is extended for the test and restored afterwards.
 */
using System.Linq;
using System.Xml;
using Common;
using Common.MsgBox;
using DataBaseSQLite;
using Xunit;

namespace ObleNix.Tests.CommonUI
{
    public class TypeSetTests : UiTest
    {
        /// <summary>
        /// Reads one stored value of the set by parameter name.
        /// </summary>
        private static string Stored(string name)
        {
            return VDB.SQLExec("select cValue from _Settings where set_id = 'UISET00001' and cName = '" + name + "'").GC(0, 0).ToString();
        }

        [Fact]
        public void TheTypeSetEditorStoresTheValuesOfTheSet()
        {
            UiHost.Start();
            // Rate uses a numeric box and Town a text box, and both start with stored values.
            VDB.SQLDMLExec("create table ui_param (cName varchar(50) not null primary key, cValueType varchar(50) not null)");
            VDB.SQLDMLExec("insert into ui_param values ('Rate', 'ctNumBox')");
            VDB.SQLDMLExec("insert into ui_param values ('Town', 'ctTextBox')");
            VDB.SQLDMLExec("insert into _Settings (set_id, cName, cValue) values ('UISET00001', 'Rate', '5')");
            VDB.SQLDMLExec("insert into _Settings (set_id, cName, cValue) values ('UISET00001', 'Town', 'Тверь')");

            // the set (the _Settings rows) and its parameters (the parent's fill query) by alias
            XmlDocument tables = XMLService.GetXML("Tables");
            // The extra tables go into a deep copy, so the original document can be put back.
            XmlDocument withSet = (XmlDocument)tables.CloneNode(true);
            XmlDocument part = new XmlDocument();
            part.LoadXml(@"<Tables>
  <Table Aliase='ui_set' Name='_Settings' ParentAliase='ui_param' />
  <Table Aliase='ui_param' Name='ui_param' FillQuery='select cName, cValueType from ui_param order by cName' />
</Tables>");
            // ImportNode is needed because the nodes belong to another document.
            foreach (XmlNode table in part.DocumentElement.ChildNodes)
                withSet.DocumentElement.AppendChild(withSet.ImportNode(table, true));
            XMLService.SetXML("Tables", withSet);
            // Restoring in finally returns Tables to the original for later tests, even when an
            // assertion fails.
            try
            {
                object[] shown = null;
                // Captures the shown values before changing them, then confirms with btnOk; the
                // message after it is accepted.
                UiHost.When<TypeSetEditorForm>(f =>
                {
                    RowEdit rate = f.MainEditor.RECI.ControlCollect.Cast<RowEdit>().First(r => r.ReqKey == "Rate");
                    RowEdit town = f.MainEditor.RECI.ControlCollect.Cast<RowEdit>().First(r => r.ReqKey == "Town");
                    shown = new object[] { rate.GetValue(), town.GetValue() };
                    rate.SetValue(7);
                    town.SetValue("Псков");
                    UiHost.Press(f, "btnOk");
                });
                UiHost.When<MsgBox>(m => UiHost.Press(m, "mbYes"));
                TypeSetEditorForm.ShowTypeSet("ui_set", 150, 150, true, null);

                // The numeric box yields decimal 5 from the stored '5'. Saving writes the values
                // back as text.
                Assert.Equal(5m, shown[0]);
                Assert.Equal("Тверь", shown[1]);
                Assert.Equal("7", Stored("Rate"));
                Assert.Equal("Псков", Stored("Town"));
            }
            finally
            {
                XMLService.SetXML("Tables", tables);
            }
        }
    }
}
