/*
 * Checks the two-grid form: a top grid of groups and a child grid of parts, filtered on the
 * current group's id through GetParent[id]. Parts copied under one group and pasted under another
 * must become new rows owned by the target group, while the originals stay where they were.
 */
using System.Linq;
using System.Windows.Forms;
using Common;
using Common.Forms;
using DataBaseSQLite;
using Xunit;

namespace ObleNix.Tests.CommonUI
{
    public class DoubleGridTests : UiTest
    {
        /// <summary>
        /// ui_part names ui_group as its ParentAliase. GetParent[id] supplies both the filter in
        /// FillQuery and the group_id of new rows, and GetSetting[NewId] gives new keys.
        /// </summary>
        private const string Tables = @"<Tables>
  <Table Aliase='ui_group' Name='ui_group' Caption='Группы' FillQuery='select ui_group.* from ui_group where GetFilter[] order by name'>
    <Column Name='id' Caption='Код' Type='ctTextBox' Key='true' Show='false' Edit='false' Value='GetSetting[NewId]' />
    <Column Name='name' Caption='Группа' Type='ctTextBox' Show='true' Edit='true' Width='150' />
  </Table>
  <Table Aliase='ui_part' Name='ui_part' ParentAliase='ui_group' Caption='Детали' FillQuery='select ui_part.* from ui_part where ui_part.group_id = GetParent[id] order by name'>
    <Column Name='id' Caption='Код' Type='ctTextBox' Key='true' Show='false' Edit='false' Value='GetSetting[NewId]' />
    <Column Name='group_id' Caption='Группа' Type='ctTextBox' Show='false' Edit='false' Value='GetParent[id]' />
    <Column Name='name' Caption='Деталь' Type='ctTextBox' Show='true' Edit='true' Width='150' />
  </Table>
</Tables>";

        [Fact]
        public void DoubleGridFormShowsTheChildrenOfTheCurrentRowAndPasteReparentsCopiedRows()
        {
            UiHost.Start();
            VDB.SQLDMLExec("create table ui_group (id char(10) not null primary key, name varchar(50) not null)");
            VDB.SQLDMLExec("create table ui_part (id char(10) not null primary key, group_id char(10) not null references ui_group(id), name varchar(50) not null)");
            VDB.SQLDMLExec("insert into ui_group values ('g1', 'Первая'), ('g2', 'Вторая')");
            VDB.SQLDMLExec("insert into ui_part values ('p1', 'g1', 'Ось'), ('p2', 'g1', 'Втулка'), ('p3', 'g2', 'Шкив')");
            UiHost.SetXml("UiParts", Tables);
            // the main window starts the dumper, which knows the tables' foreign keys (ready
            // again once it has read this database's)
            TestDatabase.DumperIdle();
            // The dumper is marked not ready and restarted, so the wait ends only once it has read
            // this database, including ui_part's foreign key.
            Common.Dumper.Dumper2._IsReady = false;
            Common.Dumper.Dumper2.InitDumpAsync(UiHost.Main);
            UiHost.Until(() => Common.Dumper.Dumper2.IsReady);

            DoubleGridForm form = DoubleGridForm.ShowFormForEditAll("UiParts\\ui_part");
            MyDataGrid groups = form.TopGridCmplx.MainDataGrid;
            MyDataGrid parts = form.MainGridCmplx.MainDataGrid;
            // Groups are ordered by name, and "Вторая" sorts before "Первая". So the first and
            // current row is g2, which has one part.
            UiHost.Until(() => groups.RowCount == 2 && parts.AsyncFillingState == AsyncFillingStateEnum.FillingOrFinished);
            Assert.Equal("Вторая", groups.CurrentRow.Cells["name"].Value);
            UiHost.Until(() => parts.RowCount == 1);
            Assert.Equal("Шкив", parts.Rows[0].Cells["name"].Value);

            // The last group is g1, which has two parts; both are selected and copied.
            groups.goLast();
            UiHost.Until(() => parts.RowCount == 2);
            parts.SelectAll();
            parts.contextMenugrid.Items["Copy"].PerformClick();
            // Back on g2 (one part), the paste adds the two copies there. g2 ends with 3 rows and
            // g1 keeps its 2.
            groups.goFirst();
            UiHost.Until(() => parts.RowCount == 1);
            parts.contextMenugrid.Items["Paste"].PerformClick();
            UiHost.Until(() => parts.RowCount == 3);
            Assert.Equal(3, UiHost.Count("select count(*) from ui_part where group_id = 'g2'"));
            Assert.Equal(2, UiHost.Count("select count(*) from ui_part where group_id = 'g1'"));
        }
    }
}
