/*
 * Drives record editors through the running main window and checks the results in the database.
 * Each test starts the program, seeds reference rows with SQL for the working year, and opens a
 * screen's grid from the menu. It then fills the modal Add editor through Add, Choose and Type,
 * and queries the tables. Open must come before Add, because Add acts on whichever grid has the
 * focus.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Common;
using Common.NumEdit;
using DataBaseSQLite;
using ObleNix.Forms.User;
using ObleNix.Tests.CommonServices;
using ObleNix.Tests.CommonUI;
using Sets;
using Xunit;

namespace ObleNix.Tests.App
{
    /// <summary>
    /// Record editors as a user works them: a screen from the main menu, its grid clicked (a key
    /// in it), Add on the tool bar, the editor's lists chosen with the Down key, numbers typed,
    /// Save.
    /// </summary>
    public class RecordEditorTests
    {
        /// <summary>
        /// Presses Add on the tool bar with the focus where the program left it (it acts on the
        /// focused grid); the editor is modal, so fill runs on it inside its loop once it shows.
        /// </summary>
        private static void Add(main_frm frm, Action<SellaBex_Add> fill)
        {
            // Clicking Add shows the editor modally, so the click does not return until the
            // editor's loop ends; this UI-thread timer ticks inside that loop and is the only way
            // to reach the editor.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // The timer polls every 100 ms; ticks that come before the editor is visible
                    // find nothing and wait for the next one.
                    SellaBex_Add editor = Application.OpenForms.OfType<SellaBex_Add>().FirstOrDefault(f => f.Visible);
                    if (editor == null)
                        return;
                    // Stopping before fill makes each Add fill and save the editor only once.
                    timer.Stop();
                    fill(editor);
                    // Save is pressed in the same tick, right after fill has set the fields.
                    editor.SaveBtn.PerformClick();
                };
                timer.Start();
                // The button is looked up by name across every tool strip of the main form; First
                // throws if no item is named AddRecBtn.
                PluginTests.Find<ToolStrip>(frm).SelectMany(t => t.Items.Cast<ToolStripItem>()).First(i => i.Name == "AddRecBtn").PerformClick();
                // Pumps messages for 300 ms after the click returns, so the next step starts after
                // the queued UI work.
                UserInput.Pump(300);
            }
        }

        /// <summary> Takes the first entry of each of the editor's lists. </summary>
        private static void Choose(SellaBex_Add editor)
        {
            // Only visible, enabled lists are changed; ToArray fixes the set before any key press
            // can alter the controls.
            foreach (ComboBox list in PluginTests.Find<ComboBox>(editor).Where(c => c.Visible && c.Enabled).ToArray())
                UserInput.Keys(list, "Down");
        }

        private static void Type(SellaBex_Add editor, string field, string text)
        {
            // The field name selects the control that the editor registered in MyControls, and its
            // first NumEditBox gets the typed text; First throws if the field holds none.
            UserInput.Type(PluginTests.Find<NumEditBox>((Control)editor.FireEditor.RECI.MyControls[field]).First(), text);
        }

        private static MyDataGrid Open(main_frm frm, string alias)
        {
            // The menu item carries the same name as the screen's alias; the grid is then found in
            // the active MDI child by that alias.
            UserInput.Menu(frm, alias);
            MyDataGrid grid = PluginTests.Find<MyDataGrid>(frm.ActiveMdiChild).First(g => g.AliaseName == alias);
            // Home puts the focus in the grid, which the tool bar's Add acts on.
            UserInput.Keys(grid, "Home");
            return grid;
        }

        private static void Reference()
        {
            // Every reference row carries SystemSet.CurrentYear, because the editor's lists give
            // only the working year's rows.
            VDB.SQLExec("insert into Ter (id, year, name, cod) values ('T000000001', " + SystemSet.CurrentYear + ", 'Субъект', '01')");
            VDB.SQLExec("insert into Prinad (id, name, cod, year) values ('P000000001', 'Лесничество', '01', " + SystemSet.CurrentYear + ")");
            // the lists give the working year's rows: the seed's air base and division have no year
            VDB.SQLExec("insert into ALO (id, cod, sokr, year) values ('A000000001', '010100', 'АО', " + SystemSet.CurrentYear + ")");
        }

        [Fact]
        public void TheMainWindowTakesInputAgainAfterEachEditor()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                // table_1's category list needs a row of the working year.
                VDB.SQLExec("insert into KatDolgTable1 (id, name, cod, Year) values ('K000000001', 'Руководители', '1', " + SystemSet.CurrentYear + ")");
                Open(frm, "table_1");
                Add(frm, editor => { Choose(editor); Type(editor, "nThisPlan", "12"); });
                Add(frm, editor => { Choose(editor); Type(editor, "nThis", "34"); });
                // Two rows show that the second Add still reached the editor after the first one
                // closed.
                Assert.Equal(2, VDB.SQLExec("select * from table_1").Rows.Count);
            }
        }

        /// <summary>
        /// With rows of two years, the lists give the working year's: last year, chosen in the
        /// settings (the seed's subject; this year's sorts first by name).
        /// </summary>
        [Fact]
        public void TheListsOfferTheWorkingYearsRowsOnly()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                // K000000001 is this year's and K000000002 last year's, so after the year is
                // lowered only K000000002 can be chosen.
                VDB.SQLExec("insert into KatDolgTable1 (id, name, cod, Year) values ('K000000001', 'Летнабы', '1', " + SystemSet.CurrentYear + "), ('K000000002', 'Руководители', '1', " + (SystemSet.CurrentYear - 1) + ")");
                UiHost.When<Common.Settings.SettingsForm>(f =>
                {
                    // Waits for the settings form to load before its year field is changed.
                    UserInput.Pump(500);
                    // Down lowers numYear by one, so the working year becomes last year.
                    UserInput.Keys(f.Find<NumericUpDown>("numYear"), "Down");
                    f.Find<Button>("SaveBtn").PerformClick();
                });
                UserInput.Menu(frm, "settingsMenu");
                Open(frm, "table_1");
                Add(frm, editor => { Choose(editor); Type(editor, "nThisPlan", "12"); });
                // The subject comes from the seed, because Reference's rows belong to the current
                // year, not the working one.
                Assert.Equal("0000000001 K000000002", Convert.ToString(VDB.SQLExec("select ter || ' ' || nKat from table_1").GC(0, 0)));
            }
        }

        [Fact]
        public void TheScreenTakesInputAgainAfterTheDeleteQuestion()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                VDB.SQLExec("insert into KatDolgTable1 (id, name, cod, Year) values ('K000000001', 'Руководители', '1', " + SystemSet.CurrentYear + ")");
                MyDataGrid grid = Open(frm, "table_1");
                Add(frm, editor => { Choose(editor); Type(editor, "nThisPlan", "12"); });
                // The delete question raised by the Delete key is answered while the DialogDriver
                // is in scope.
                using (new DialogDriver())
                    UserInput.Keys(grid, "Delete");
                Add(frm, editor => { Choose(editor); Type(editor, "nThis", "34"); });
                // A result of just "34" shows that the first row was deleted and the second was
                // saved.
                Assert.Equal("34", Convert.ToString(VDB.SQLExec("select group_concat(nThis) from table_1").GC(0, 0)));
            }
        }

        [Fact]
        public void ANumberFieldKeepsEveryTypedDigit()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                Open(frm, "avia_4");
                Add(frm, editor => { Choose(editor); Type(editor, "nVoznKol", "1234"); });
                // Reading back 1234 rather than a shorter number shows that no typed digit was
                // lost.
                Assert.Equal(1234m, Convert.ToDecimal(VDB.SQLExec("select nVoznKol from avia_4").GC(0, "nVoznKol")));
            }
        }

        /// <summary>
        /// Editors whose Save drops fields or writes them itself (Форма 2-1-, 13-, 14-авиа, Таблица 20,
        /// 2012's table 21): a number typed into such a field (if the editor shows it) is saved.
        /// </summary>
        [Fact]
        public void EditorsSaveTheNumbersTyped()
        {
            // Maps each screen's alias to the fields whose saving the test checks.
            var dropped = new System.Collections.Generic.Dictionary<string, string[]>
            {
                { "avia_2_1", new[] { "nOther", "nOpozd" } },
                { "avia_13", new[] { "nNalAll", "nNalBorba", "nNalProch" } },
                { "avia_14", new[] { "SeatKpk", "SeatVlek" } },
                { "table_8", new[] { "nSam", "nOsadki" } },
                { "table_21_2012", new[] { "PortableCount1", "MoveableCount1", "StationaryCount1" } },
            };
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                foreach (var alias in dropped)
                {
                    // Starting with "1 = 1" keeps the where clause valid even when the editor
                    // shows none of the listed fields.
                    var typed = new System.Collections.Generic.List<string> { "1 = 1" };
                    Open(frm, alias.Key);
                    Add(frm, editor =>
                    {
                        Choose(editor);
                        foreach (string field in alias.Value)
                            if (editor.FireEditor.RECI.MyControls[field] is RowEditNumBox)
                            {
                                Type(editor, field, "7");
                                typed.Add(field + " = 7");
                            }
                        // avia_13 also gets text in cPodr before Save.
                        if (alias.Key == "avia_13")
                            UserInput.Type(EditorJournalTests.Field(editor, "cPodr"), "Otryad");
                    });
                    // Exactly one row must match every typed value together.
                    Assert.Equal(1, UiHost.Count("select count(*) from " + alias.Key + " where " + string.Join(" and ", typed)));
                }
            }
        }

        /// <summary> A row of Форма 15-авиа saved with no aircraft type and no hours is edited and saved again. </summary>
        [Fact]
        public void Form15AviaEditsARowSavedWithoutAircraft()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                MyDataGrid grid = Open(frm, "avia_15");
                // Only the lists are chosen and no numbers are typed, so the row is saved with no
                // aircraft type and no hours.
                Add(frm, Choose);
                UiHost.Until(() => grid.RowCount == 1);
                // The handler is registered before the context menu's Edit opens the editor, so it
                // runs once the editor shows.
                UiHost.When<Avia_15_Add>(f => { Type(f, "nSp", "5"); f.SaveBtn.PerformClick(); });
                grid.contextMenugrid.Items["Edit"].PerformClick();
                // The untyped hours read back as 0, and nSp as the 5 typed in the second edit.
                UiHost.Until(() => UiHost.Count("select count(*) from avia_15 where nSp = 5 and nNal = 0") == 1);
            }
        }

        [Fact]
        public void Forms7_8_14_15ShowTheirGridAndTheRowAdded()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                // These screens also need a zone of the working year in their lists.
                VDB.SQLExec("insert into Zona (id, name, cod, year) values ('Z000000001', 'Зона', '01', " + SystemSet.CurrentYear + ")");
                foreach (string alias in new[] { "avia_7", "avia_8", "avia_14", "avia_15" })
                {
                    MyDataGrid grid = Open(frm, alias);
                    Add(frm, Choose);
                    // DisplayedRowCount(false) counts only fully shown rows; the alias names the
                    // screen that failed.
                    Assert.True(NetCoreTests.Pump(() => grid.DisplayedRowCount(false) == 1), alias);
                }
            }
        }

        /// <summary> Отмена or Escape, after typing, asks; Нет keeps the editor, Да closes it unsaved. </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CancelAfterTypingAsksYesNoNoKeepsTheEditorYesClosesItWithoutSaving(bool escape)
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                MyDataGrid grid = Open(frm, "table_1");
                // These stay null and None if the editor's handler never runs, so the assertions
                // fail.
                string kept = null;
                DialogResult closed = DialogResult.None;
                UiHost.When<table_1_Add>(f =>
                {
                    Control field = EditorJournalTests.Field(f, "nThisPlan");
                    UserInput.Type(field, "7");
                    // The theory runs once with Escape in the field and once with the Cancel
                    // button.
                    Action cancel = () => { if (escape) UserInput.Keys(field, "Escape"); else f.CancelBtn.PerformClick(); };
                    cancel();
                    // The first question is answered No, so the editor must still be open with "7"
                    // in the field.
                    kept = f.Visible ? field.Text : null;
                    cancel();
                    closed = f.DialogResult;
                });
                // These two handlers are registered in the order the questions come: No first,
                // then Yes.
                UiHost.When<Common.MsgBox.MsgBox>(f => UiHost.Press(f, "mbNo"));
                UiHost.When<Common.MsgBox.MsgBox>(f => UiHost.Press(f, "mbYes"));
                // The context menu opens the editor here, because the UiHost.When handler drives
                // it instead of the Add helper.
                grid.contextMenugrid.Items["Add"].PerformClick();
                Assert.Equal("7", kept);
                Assert.Equal(DialogResult.Cancel, closed);
                // No row shows that closing with Yes saved nothing.
                Assert.Equal(0, UiHost.Count("select count(*) from table_1"));
            }
        }
    }
}
