/*
 * Checks the grid's column calculation: the context menu opens GridCalcEditorForm, the chosen
 * operation for qty is saved, and the result appears in the complex grid's header text.
 */
using System.Windows.Forms;
using Common;
using Common.DataGrid;
using DataBaseSQLite;
using Xunit;

namespace ObleNix.Tests.CommonUI
{
    public class ColumnCalcTests : UiTest
    {
        private static void Choose(MyDataGrid grid, int operation)
        {
            // The handler is registered before the menu click because that click opens the editor.
            // Operation 1 gives a sum and 2 an average, as the assertions show.
            UiHost.When<GridCalcEditorForm>(f =>
            {
                f.MainEditor.RECI.GetControlRow("qty").SetValue(operation);
                UiHost.Press(f, "SaveBtn");
            });
            grid.contextMenugrid.Items["mnuCalcs"].PerformClick();
        }

        [Fact]
        public void ColumnTotalsSumAndAverageTheColumn()
        {
            MyDataGrid grid = GridTests.OpenItems();
            VDB.SQLDMLExec("insert into ui_item (id, name, qty) values ('0000000002', 'Гайка', 6)");
            grid.ExecFillQuery(true);
            UiHost.Until(() => grid.RowCount == 2);
            // The grid sits two levels below its MyDataGridComplex, which holds the header text.
            MyDataGridComplex complex = (MyDataGridComplex)grid.Parent.Parent;

            // The rows hold 3 and 6, so the sum is 9 and the average 4.5, both in the current
            // culture's N format.
            Choose(grid, 1);
            Assert.Contains("Сумма 'Количество' - " + 9m.ToString("N"), complex.AdditionalMainHeaderText);

            Choose(grid, 2);
            Assert.Contains("Среднее 'Количество' - " + 4.5m.ToString("N"), complex.AdditionalMainHeaderText);
        }
    }
}
