using Common;
using DataBaseSQLite;
using ObleNix.Tests.CommonUI;
using Sets;
using Xunit;

namespace ObleNix.Tests.App
{
    public class GridRefreshTests
    {
        [Fact]
        public void ARowDeletedInForm1AviaLeavesTheGridAtOnce()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                EditorJournalTests.Reference();
                VDB.SQLExec("insert into avia_1 (id, nYear, ter, alo, nOsmPl) values ('A000000001', " + SystemSet.CurrentYear + ", 'T000000001', '0000000002', 5)");
                MyDataGrid grid = EditorJournalTests.Open(frm, "avia_1");
                UiHost.Until(() => grid.RowCount == 1);
                UiHost.When<Common.MsgBox.MsgBox>(f => UiHost.Press(f, "mbYes"));
                grid.contextMenugrid.Items["Delete"].PerformClick();
                Assert.Equal(0, UiHost.Count("select count(*) from avia_1"));
                UiHost.Until(() => grid.RowCount == 0, 5000);
            }
        }
    }
}
