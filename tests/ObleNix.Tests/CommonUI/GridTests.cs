/*
 * Sets up a ui_item table, its XML description and filter, and opens the table in a
 * SimpleGridForm; the other UI tests reuse OpenItems. The tests drive the record editor through
 * UiHost.When handlers to add, edit and delete rows. They also check the journal entry that an
 * edit leaves and that an empty required field is refused.
 */
using System.Linq;
using System.Windows.Forms;
using Common;
using Common.Forms;
using Common.MsgBox;
using DataBaseSQLite;
using Xunit;

namespace ObleNix.Tests.CommonUI
{
    public class GridTests : UiTest
    {
        /// <summary>
        /// The filter named in Filter supplies GetFilter[]. ToolButtons lists the grid's buttons,
        /// and id gets a new key from GetSetting[NewId].
        /// </summary>
        private const string Tables = @"<Tables>
  <Table Aliase='ui_item' Name='ui_item' Caption='Изделия' FillQuery='select ui_item.* from ui_item where GetFilter[] order by name' Filter='UiFilters\ui_item' ToolButtons='Add,Edit,Remove'>
    <Column Name='id' Caption='Код' Type='ctTextBox' Key='true' Show='false' Edit='false' Value='GetSetting[NewId]' />
    <Column Name='name' Caption='Наименование' Type='ctTextBox' Show='true' Edit='true' Width='150' />
    <Column Name='qty' Caption='Количество' Type='ctNumBox' Show='true' Edit='true' Width='80' />
  </Table>
</Tables>";

        /// <summary>
        /// One single-valued string parameter on name, used by both the filter bar and the filter
        /// window.
        /// </summary>
        private const string Filters = @"<Filter>
  <FilterForm table='ui_item'>
    <Parameter Name='name' Caption='Наименование' InputType='Single' Type='String' ReturnValueName='ui_item.name' UseMaskWithoutValue='true' />
  </FilterForm>
</Filter>";

        /// <summary>
        /// Starts the host, creates the table with one row (Болт, 3), installs both XMLs and waits
        /// for the asynchronous fill to show that row. It returns the grid so callers can insert
        /// rows and refill.
        /// </summary>
        internal static MyDataGrid OpenItems()
        {
            UiHost.Start();
            VDB.SQLDMLExec("create table ui_item (id char(10) not null primary key, name varchar(50) not null, qty int null)");
            VDB.SQLDMLExec("insert into ui_item (id, name, qty) values ('0000000001', 'Болт', 3)");
            UiHost.SetXml("UiTables", Tables);
            UiHost.SetXml("UiFilters", Filters);
            SimpleGridForm form = SimpleGridForm.ShowFormForEdit("UiTables\\ui_item");
            MyDataGrid grid = form.myDataGridComplex1.MainDataGrid;
            UiHost.Until(() => grid.AsyncFillingState == AsyncFillingStateEnum.FillingOrFinished && grid.RowCount == 1);
            return grid;
        }

        [Fact]
        public void GridFormAddsEditsAndDeletesRowsThroughTheRecordEditor()
        {
            MyDataGrid grid = OpenItems();
            Assert.Equal("Изделия", grid.Caption);
            Assert.Equal("Болт", grid.Rows[0].Cells["name"].Value);

            // Handlers are registered before the grid call that opens the editor. Each one answers
            // the next form of its type.
            UiHost.When<RowEditForm>(f => UiHost.FillAndSave(f, "name", "Гайка", "qty", "7"));
            grid.AddRec();
            UiHost.Until(() => grid.RowCount == 2);
            // Count returns the query's first value, which here is qty itself.
            Assert.Equal(7, UiHost.Count("select qty from ui_item where name = 'Гайка'"));
            Assert.Equal("Гайка", grid.CurrentRow.Cells["name"].Value);

            UiHost.When<RowEditForm>(f => UiHost.FillAndSave(f, "qty", "8"));
            grid.EditRec();
            UiHost.Until(() => UiHost.Count("select qty from ui_item where name = 'Гайка'") == 8);

            // Deleting asks for confirmation, and mbYes accepts it.
            UiHost.When<MsgBox>(m => UiHost.Press(m, "mbYes"));
            grid.DelRec();
            UiHost.Until(() => grid.RowCount == 1);
            Assert.Equal(0, UiHost.Count("select count(*) from ui_item where name = 'Гайка'"));
        }

        [Fact]
        public void AnEditThroughTheRecordEditorIsJournaledWithItsChangedField()
        {
            MyDataGrid grid = OpenItems();
            UiHost.When<RowEditForm>(f => UiHost.FillAndSave(f, "qty", "5"));
            grid.EditRec();
            UiHost.Until(() => UiHost.Count("select qty from ui_item") == 5);

            // The edit leaves one _Journal row with template Data.Edit and the record's key. It
            // also leaves one _JournalRecDiff row, since only qty changed; qty is the third column
            // and is recorded as field 3.
            MyDataTable journal = VDB.SQLExec("select * from _Journal where cTableAliase = 'ui_item'");
            Assert.Equal(1, journal.Rows.Count);
            Assert.Equal("Data.Edit", journal.GC(0, "cJournalTemplate").ToString());
            Assert.Equal("0000000001", journal.GC(0, "cID").ToString());
            MyDataTable diff = VDB.SQLExec("select * from _JournalRecDiff where id_journal = '" + journal.GC(0, "id") + "'");
            Assert.Equal(1, diff.Rows.Count);
            Assert.Equal("3", diff.GC(0, "nFieldID").ToString());
            Assert.Equal("5", diff.GC(0, "cNewValue").ToString());
        }

        [Fact]
        public void RecordEditorRefusesAnEmptyRequiredField()
        {
            MyDataGrid grid = OpenItems();
            // name is left empty, so the save brings up a message, which OK closes. The editor is
            // then cancelled, and no row is added.
            UiHost.When<RowEditForm>(f => UiHost.FillAndSave(f, "name", null, "qty", "1"));
            UiHost.When<MsgBox>(m => UiHost.Press(m, "mbOk"));
            UiHost.When<RowEditForm>(f => UiHost.Press(f, "CancelBtn"));
            grid.AddRec();
            Assert.Equal(1, UiHost.Count("select count(*) from ui_item"));
            Assert.Equal(1, grid.RowCount);
        }
    }
}
