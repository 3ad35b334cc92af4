using Common;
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
                Assert.Equal(0, UiHost.Count("select count(*) from " + form));
                UiHost.Until(() => grid.RowCount == 0, 5000);
            }
        }
    }
}
