/*
 * Starts the main window, checks the administrator session, then clicks every leaf of the main
 * menu. Screens yields the leaf items recursively and skips a fixed list of names. A timer closes
 * and records each visible top-level form other than the main window. Pump keeps messages flowing
 * for a fixed time so that both the click's window and the timer get to run. Failures are gathered
 * by name and asserted empty at the end, so one run lists them all.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Common;
using Interfaces;
using Sets;
using Xunit;

namespace ObleNix.Tests.App
{
    public class StartTests
    {
        [Fact]
        public void MainWindowStartsAndSignsTheAdministratorIn()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Assert.True(frm.IsMdiContainer);
                Assert.Equal(ObleNixUserType.Administrator, GlobSet.CMFC.CurrentUser.UserState);
                Assert.True(frm.MainMenuStrip.Items["dataMenu"].Visible);
                Assert.Equal("010000", SystemSet.Prinad);
            }
        }

        private static IEnumerable<ToolStripMenuItem> Screens(ToolStripItemCollection items)
        {
            // Leaf entries with these names are left out of the walk.
            var actions = new[] { "exitMenu", "logoutMenu", "updateMenu", "cascadeMenu", "horizontalMenu", "verticalMenu", "closeAllMenu" };
            foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
            {
                // Only leaves are yielded; an item with drop-down items is a submenu, walked by
                // the recursion below.
                if (item.DropDownItems.Count == 0 && !actions.Contains(item.Name))
                    yield return item;
                foreach (ToolStripMenuItem inner in Screens(item.DropDownItems))
                    yield return inner;
            }
        }

        private static void Pump(int milliseconds)
        {
            // Sleeps 10 ms between DoEvents calls until the time is up, so Pump(200) makes about
            // twenty rounds.
            for (var sw = Stopwatch.StartNew(); sw.ElapsedMilliseconds < milliseconds; System.Threading.Thread.Sleep(10))
                Application.DoEvents();
        }

        /// <summary>
        /// Each menu entry of a screen opens it (a window in the main window or a dialog, which is
        /// closed as it shows), and each grid's Add opens its record editor (form 13-avia adds
        /// technique to the unit it shows).
        /// </summary>
        [Fact]
        public void EachMenuEntryOpensItsScreenAndEachGridItsEditor()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                // Gives form 13-avia a unit, so its technique grid has a row to add to.
                DataBaseSQLite.VDB.SQLExec("insert into avia_13 (id, nYear, cPodr) values ('U000000001', " + SystemSet.CurrentYear + ", 'Отряд')");
                var dialogs = new List<Form>();
                var timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // ToArray copies the forms first, because closing a form changes
                    // Application.OpenForms during the loop.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != frm && !f.IsMdiChild && f.Visible).ToArray())
                    {
                        dialogs.Add(f);
                        f.Close();
                    }
                };
                timer.Start();
                var failed = new List<string>();
                var opened = new HashSet<Form>();
                foreach (ToolStripMenuItem item in Screens(frm.MainMenuStrip.Items).ToArray())
                {
                    dialogs.Clear();
                    item.PerformClick();
                    Pump(200);
                    // opened.Add is true only for a window not seen before, so only new MDI
                    // children count, together with the dialogs the timer caught.
                    Form[] screens = frm.MdiChildren.Where(opened.Add).Concat(dialogs).ToArray();
                    // An entry fails if nothing opened or if a MsgBox was among the windows.
                    if (screens.Length == 0 || screens.Any(f => f is Common.MsgBox.MsgBox))
                        failed.Add(item.Name);
                    foreach (MyDataGrid grid in screens.SelectMany(f => CommonServices.PluginTests.Find<MyDataGrid>(f)).ToArray())
                    {
                        dialogs.Clear();
                        // Add must show an editor, which the timer records and closes; no dialog,
                        // or a MsgBox, is a failure.
                        grid.AddRec();
                        Pump(200);
                        if (dialogs.Count == 0 || dialogs.Any(f => f is Common.MsgBox.MsgBox))
                            failed.Add(item.Name + " " + grid.Name);
                    }
                    // Closing every MDI child keeps the next entry's windows apart from this
                    // one's.
                    foreach (Form f in frm.MdiChildren)
                        f.Close();
                }
                timer.Dispose();
                Assert.Empty(failed);
            }
        }
    }
}
