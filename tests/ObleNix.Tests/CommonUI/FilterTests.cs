/*
 * Checks both ways of narrowing a grid by name: the filter bar on the form and the shared
 * FilterForm window. Both use the name parameter from GridTests' filter XML, whose value reaches
 * the fill query through GetFilter[].
 */
using System.Linq;
using System.Windows.Forms;
using Common;
using Common.Filter;
using Common.Forms;
using DataBaseSQLite;
using Xunit;

namespace ObleNix.Tests.CommonUI
{
    public class FilterTests : UiTest
    {
        [Fact]
        public void FilterBarAndFilterFormNarrowTheGrid()
        {
            MyDataGrid grid = GridTests.OpenItems();
            VDB.SQLDMLExec("insert into ui_item (id, name, qty) values ('0000000002', 'Гайка', 5)");
            grid.ExecFillQuery(true);
            UiHost.Until(() => grid.RowCount == 2);

            SimpleForm form = grid.SimpleParent;
            // The first masked box is the name parameter. Update_btn refills the grid with it,
            // leaving only 'Гайка' of the two rows.
            UiHost.FirstOf<MaskedTextBox>(form.filterBarComp).Text = "Гайка";
            form.filterBarComp.Find<Button>("Update_btn").PerformClick();
            UiHost.Until(() => grid.RowCount == 1);
            Assert.Equal("Гайка", grid.Rows[0].Cells["name"].Value);

            // With this style the form's filter shows in the shared window instead of the bar.
            form.FilterFormStyle = FilterFormStyleEnum.FilterForm;
            // switching windows hands the form's filter to the shared filter window
            Form other = new Form { MdiParent = UiHost.Main };
            other.Show();
            form.Activate();
            FilterForm filterForm = UiHost.CMFC.FilterForm;
            // The window is ready once it holds exactly one control.
            UiHost.Until(() => filterForm.Visible && filterForm.Controls.Count == 1);
            UiHost.FirstOf<MaskedTextBox>(filterForm).Text = "Болт";
            filterForm.Find<Button>("btnRefresh").PerformClick();
            // Both conditions are awaited, because the row count alone is 1 both before and after
            // the refill.
            UiHost.Until(() => grid.RowCount == 1 && (string)grid.Rows[0].Cells["name"].Value == "Болт");

            // the program keeps a filter's values for the session: an empty filter shows all again
            UiHost.FirstOf<MaskedTextBox>(filterForm).Text = "";
            filterForm.Find<Button>("btnRefresh").PerformClick();
            UiHost.Until(() => grid.RowCount == 2);
            other.Close();
            form.Close();
        }
    }
}
