/*
 * Checks what signing in changes on the main window: role-dependent menu items and the clock
 * label. It then opens a grid form by its XML alias as an MDI child and checks the row counter
 * label and the lookup of open windows by grid alias.
 */
using System.Linq;
using System.Windows.Forms;
using Common;
using Common.Forms;
using DataBaseSQLite;
using Xunit;

namespace ObleNix.Tests.CommonUI
{
    /// <summary> CommonMainFormComponent drives a main window made as main_frm makes it. </summary>
    public class MainWindowTests : UiTest
    {
        /// <summary>
        /// Returns an item under the first top-level menu, looked up by name.
        /// </summary>
        private static ToolStripItem Item(string name)
        {
            return ((ToolStripMenuItem)UiHost.Menu.Items[0]).DropDownItems[name];
        }

        /// <summary>
        /// Signs in and asserts success; calling it again switches the user.
        /// </summary>
        private static void SignIn(string login, string pwd)
        {
            UiHost.When<logon_frm>(f =>
            {
                f.Find<TextBox>("txtLogin").Text = login;
                f.Find<TextBox>("txtPwd").Text = pwd;
                f.Find<Button>("btnOk").PerformClick();
            });
            Assert.True(UiHost.CMFC._login());
        }

        [Fact]
        public void SignInShowsTheRolesMenuTheClockRunsAndAFormOpensByAlias()
        {
            MyDataGrid grid = GridTests.OpenItems();
            grid.SimpleParent.Close();
            // petrov is inserted directly with status 1 and an encoded password, and he then signs
            // in without the Admin menu.
            VDB.SQLDMLExec("insert into _users (id, login, pwd, status, fio, is_active) values ('0000000077', 'petrov', '" + Sets.GlobSet.encode("p") + "', 1, 'Петров', 'true')");

            SignIn("admin", "admin");
            Assert.True(Item("Admin").Available);
            Assert.True(Item("All").Available);
            // Waits up to 5000 for the clock to show text after sign-in.
            UiHost.Until(() => UiHost.CMFC.TheClockLabel.Text.Length > 0, 5000);

            SignIn("petrov", "p");
            Assert.False(Item("Admin").Available);
            Assert.True(Item("All").Available);

            // The alias is the XML name, a backslash, then the table alias.
            Form form = UiHost.CMFC.CallFormByName("UiTables\\ui_item", null);
            Assert.IsType<SimpleGridForm>(form);
            Assert.Same(UiHost.Main, form.MdiParent);
            MyDataGrid opened = ((SimpleGridForm)form).myDataGridComplex1.MainDataGrid;
            UiHost.Until(() => opened.AsyncFillingState == AsyncFillingStateEnum.FillingOrFinished && opened.RowCount == 1);
            // The counter shows the position and total once the single row is current.
            UiHost.Until(() => UiHost.CMFC.TheRowCounterLabel.Text == "Запись 1 из 1", 5000);
            // open windows are known by the grid alias (the part after the XML name)
            Assert.True(UiHost.CMFC.isWindowsOpenByGrid("ui_item"));
            form.Close();
        }
    }
}
