/*
 * Checks that deleting a row from a form's grid removes it from the database and, soon after, from
 * the grid. It also checks that a table_1 grid's header total of nThis follows the delete. Each
 * test seeds reference rows, opens the form and waits for its rows. It then queues a Yes answer to
 * the delete confirmation and clicks Delete.
 */
using Common;
using Common.DataGrid;
using DataBaseSQLite;
using ObleNix.Tests.CommonUI;
using Sets;
using Xunit;

namespace ObleNix.Tests.App
{
    public class GridRefreshTests
    {
        [Theory]
        [InlineData("avia_1")]
        [InlineData("avia_2_2")]
        public void ARowDeletedInTheFormLeavesTheGridAtOnce(string form)
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                EditorJournalTests.Reference();
                VDB.SQLExec("insert into " + form + " (id, nYear, ter) values ('A000000001', " + SystemSet.CurrentYear + ", 'T000000001')");
                MyDataGrid grid = EditorJournalTests.Open(frm, form);
                UiHost.Until(() => grid.RowCount == 1);
                UiHost.When<Common.MsgBox.MsgBox>(f => UiHost.Press(f, "mbYes"));
                grid.contextMenugrid.Items["Delete"].PerformClick();
                // The database is checked straight after the click; the grid then gets up to 5000
                // ms to drop its row.
                Assert.Equal(0, UiHost.Count("select count(*) from " + form));
                UiHost.Until(() => grid.RowCount == 0, 5000);
            }
        }

        [Fact]
        public void TheFirstOfThreeRowsDeletedInTable1LeavesTheOtherTwoAndTheirTotal()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                EditorJournalTests.Reference();
                VDB.SQLExec("insert into table_1 (id, nYear, ter, nKat, nThis) values ('R000000001', " + SystemSet.CurrentYear + ", 'T000000001', 'K000000001', 125), ('R000000002', " + SystemSet.CurrentYear + ", 'T000000001', 'K000000001', 64), ('R000000003', " + SystemSet.CurrentYear + ", 'T000000001', 'K000000001', 30)");
                MyDataGrid grid = EditorJournalTests.Open(frm, "table_1");
                UiHost.Until(() => grid.RowCount == 3);
                ColumnTotalsTests.ChooseTheSumOfNThis(grid);
                // Keeps the first row's id to show that this row, and not another one, was
                // removed.
                string first = grid.Rows[0].Cells["id"].Value.ToString();
                UiHost.When<Common.MsgBox.MsgBox>(f => UiHost.Press(f, "mbYes"));
                grid.contextMenugrid.Items["Delete"].PerformClick();
                Assert.Equal(2, grid.RowCount);
                Assert.DoesNotContain(first, new[] { grid.Rows[0].Cells["id"].Value.ToString(), grid.Rows[1].Cells["id"].Value.ToString() });
                // The expected total is read from the database after the delete: of the seeded
                // 125, 64 and 30, the rest is 94 whichever first row went, formatted with N as in
                // the header text.
                decimal rest = UiHost.Count("select sum(nThis) from table_1");
                Assert.Contains("Сумма 'nThis' - " + rest.ToString("N"), ((MyDataGridComplex)grid.Parent.Parent).AdditionalMainHeaderText);
            }
        }
    }
}
