/*
 * Adds rows through the editors of avia_5_2016 and table_5 in the running main window, and checks
 * that they are stored and that no message is shown. Both tests reuse EditorJournalTests to seed
 * reference rows, open the grid and find fields. A DialogDriver records every message box, so
 * Assert.Empty on its Messages fails the test if a save reports an error.
 */
using System.Linq;
using Common;
using DataBaseSQLite;
using ObleNix.Forms.User;
using ObleNix.Tests.CommonServices;
using ObleNix.Tests.CommonUI;
using Xunit;

namespace ObleNix.Tests.App
{
    /// <summary> A new row gets its id in the editors of Форма 5-авиа and Таблица 9. </summary>
    public class EditorNewRowTests
    {
        [Fact]
        public void Form5AviaSavesTwoNewRows()
        {
            using (main_frm frm = AppEnvironment.Start())
            using (var driver = new DialogDriver())
            {
                EditorJournalTests.Reference();
                MyDataGrid grid = EditorJournalTests.Open(frm, "avia_5_2016");
                // Two adds in a row: the second must get an id of its own, which the distinct
                // count at the end checks.
                for (int i = 1; i <= 2; i++)
                {
                    UiHost.When<avia_5_2016>(f =>
                    {
                        UserInput.Keys(EditorJournalTests.Field(f, "terId"), "Down");
                        UserInput.Type(EditorJournalTests.Field(f, "quantity"), "3");
                        f.SaveBtn.PerformClick();
                    });
                    grid.contextMenugrid.Items["Add"].PerformClick();
                    // The messages are checked after each add, so a failure shows at the add that
                    // caused it.
                    Assert.Empty(driver.Messages);
                }
                MyDataTable rows = VDB.SQLExec("select id from avia_5_2016 where quantity = 3 and terId is not null");
                Assert.Equal(2, rows.Rows.Count);
                // Both ids must be distinct and 10 characters long; a repeated id, or one of
                // another length, drops the count below 2.
                Assert.Equal(2, rows.GetColumnStringValues("id").Distinct().Count(id => id.Length == 10));
            }
        }

        [Fact]
        public void Table9TakesANewRowWithItsAreaTyped()
        {
            using (main_frm frm = AppEnvironment.Start())
            using (var driver = new DialogDriver())
            {
                EditorJournalTests.Reference();
                MyDataGrid grid = EditorJournalTests.Open(frm, "table_5");
                UiHost.When<table_5_Add>(f =>
                {
                    UserInput.Keys(EditorJournalTests.Field(f, "ter"), "Down");
                    UserInput.Keys(EditorJournalTests.Field(f, "alo"), "Down");
                    UserInput.Type(EditorJournalTests.Field(f, "nOsmPl"), "5");
                    f.SaveBtn.PerformClick();
                });
                grid.contextMenugrid.Items["Add"].PerformClick();
                // The row counts as saved once the database holds one table_5 row with nOsmPl 5.
                UiHost.Until(() => UiHost.Count("select count(*) from table_5 where nOsmPl = 5") == 1);
                Assert.Empty(driver.Messages);
            }
        }
    }
}
