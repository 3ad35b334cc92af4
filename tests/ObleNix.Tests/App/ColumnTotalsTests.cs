/*
 * Checks that a column total chosen in the grid's totals dialog appears in the header text of the
 * grid's enclosing MyDataGridComplex. Two table_1 rows are inserted and the grid is opened.
 * ChooseTheSumOfNThis sets up a handler for the dialog and then clicks mnuCalcs. The test then
 * reopens the dialog, reads the nThis choice and picks the last entry for nThisPlan.
 */
using Common;
using Common.DataGrid;
using DataBaseSQLite;
using ObleNix.Tests.CommonUI;
using Sets;
using Xunit;

namespace ObleNix.Tests.App
{
    public class ColumnTotalsTests
    {
        /// <summary>
        /// The total chosen in the dialog appears in the header; opened again, the dialog shows it,
        /// and choosing another column's keeps it.
        /// </summary>
        [Fact]
        public void TheChosenTotalAppearsAndTheDialogShowsAndKeepsItWhenAnotherIsChosen()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                EditorJournalTests.Reference();
                // Worked totals: nThis sums to 5 + 7 = 12, and nThisPlan averages (30 + 31) / 2 =
                // 30.5.
                VDB.SQLExec("insert into table_1 (id, nYear, ter, nKat, nThisPlan, nThis) values ('R000000001', " + SystemSet.CurrentYear + ", 'T000000001', 'K000000001', 30, 5), ('R000000002', " + SystemSet.CurrentYear + ", 'T000000001', 'K000000001', 31, 7)");
                MyDataGrid grid = EditorJournalTests.Open(frm, "table_1");
                UiHost.Until(() => grid.RowCount == 2);
                ChooseTheSumOfNThis(grid);
                // The expected number is formatted with "N" in the current culture, as the
                // header's text is expected to be.
                Assert.Contains("Сумма 'nThis' - " + 12m.ToString("N"), ((MyDataGridComplex)grid.Parent.Parent).AdditionalMainHeaderText);
                string shown = null;
                // The handler is registered before the mnuCalcs click that opens the dialog.
                UiHost.When<GridCalcEditorForm>(f =>
                {
                    shown = ((RowEditComboBox)f.MainEditor.RECI.GetControlRow("nThis")).ComboBox.Text;
                    UserInput.Keys(((RowEditComboBox)f.MainEditor.RECI.GetControlRow("nThisPlan")).ComboBox, "End");
                    UiHost.Press(f, "SaveBtn");
                });
                grid.contextMenugrid.Items["mnuCalcs"].PerformClick();
                Assert.Equal("Суммирование", shown);
                string header = ((MyDataGridComplex)grid.Parent.Parent).AdditionalMainHeaderText;
                Assert.Contains("Сумма 'nThis' - " + 12m.ToString("N"), header);
                Assert.Contains("Среднее 'nThisPlan' - " + 30.5m.ToString("N"), header);
            }
        }

        /// <summary> Chooses Суммирование for nThis in the grid's totals dialog and saves it. </summary>
        internal static void ChooseTheSumOfNThis(MyDataGrid grid)
        {
            UiHost.When<GridCalcEditorForm>(f =>
            {
                // the column's list: (Нет операции), Суммирование, Среднее значение
                UserInput.Keys(((RowEditComboBox)f.MainEditor.RECI.GetControlRow("nThis")).ComboBox, "End", "Up");
                UiHost.Press(f, "SaveBtn");
            });
            grid.contextMenugrid.Items["mnuCalcs"].PerformClick();
        }
    }
}
