using System.Linq;
using System.Windows.Forms;
using Common;
using Common.Filter.FilterElements;
using Common.Logging.RecDiffLog;
using DataBaseSQLite;
using ObleNix.Forms.User;
using ObleNix.Tests.CommonUI;
using Sets;
using Xunit;
using static Interfaces.CommonEnums.RowEditorState;
using static ObleNix.Tests.App.EditorJournalTests;

namespace ObleNix.Tests.App
{
    /// <summary> The journal window (Сервис - Журнал изменений) shows what the user did in a form. </summary>
    public class JournalWindowTests
    {
        /// <summary> The entries the journal window lists. </summary>
        private static RecItemDisplayer[] Shown(main_frm frm)
        {
            // while a window is opened or closed, no child may be active
            if (frm.ActiveMdiChild == null)
                return new RecItemDisplayer[0];
            return UiHost.All(frm.ActiveMdiChild).OfType<RecItemDisplayer>().Where(d => d.CurrentData != null).ToArray();
        }

        /// <summary> The entries of the journal window, opened from the menu, once it lists that many. </summary>
        private static RecItemDisplayer[] Entries(main_frm frm, int count)
        {
            UserInput.Menu(frm, "journalMenu");
            RecItemDisplayer[] entries = null;
            UiHost.Until(() => (entries = Shown(frm)).Length == count);
            return entries;
        }

        /// <summary> The entry's fields, unfolded with its box (the first click folds it: it starts unfolded at its folded height). </summary>
        private static RowEditor Unfold(RecItemDisplayer entry)
        {
            UserInput.Click(entry, new System.Drawing.Point(10, 10));
            UserInput.Click(entry, new System.Drawing.Point(10, 10));
            RowEditor shown = entry.CurrentData.DisplayStatus.EditorView;
            Assert.True(shown.Visible && entry.Height >= shown.Bottom);
            // and it is the editor seen there: no other editor covers it
            Assert.Same(shown, entry.GetChildAtPoint(new System.Drawing.Point(shown.Left + 1, shown.Top + 1)));
            return shown;
        }

        [Fact]
        public void TheJournalWindowShowsTheOldAndNewValuesOfEditsAndADelete()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                VDB.SQLExec("insert into KatDolgTable1 (id, name, cod, Year) values ('K000000002', 'Специалисты', '2', " + SystemSet.CurrentYear + ")");
                VDB.SQLExec("insert into table_1 (id, nYear, ter, nKat, nThisPlan) values ('R000000001', " + SystemSet.CurrentYear + ", 'T000000001', 'K000000001', 7)");
                MyDataGrid grid = Open(frm, "table_1");
                UiHost.Until(() => grid.RowCount == 1);
                UiHost.When<table_1_Add>(f =>
                {
                    UserInput.Keys(Field(f, "nKat"), "Down");
                    f.SaveBtn.PerformClick();
                });
                grid.contextMenugrid.Items["Edit"].PerformClick();
                UiHost.Until(() => UiHost.Count("select count(*) from table_1 where nKat = 'K000000002'") == 1);
                RowEditor shown = Unfold(Entries(frm, 1).Single());
                Assert.Equal("Руководители", Field(shown, "nKat").Text);
                Assert.Equal("Специалисты", Field(shown, "nKat_NewVal").Text);
                frm.ActiveMdiChild.Close();

                // opened again, the window shows what was done since
                UiHost.When<table_1_Add>(f =>
                {
                    UserInput.Type(Field(f, "nThisPlan"), "5");
                    f.SaveBtn.PerformClick();
                });
                grid.contextMenugrid.Items["Edit"].PerformClick();
                UiHost.Until(() => UiHost.Count("select count(*) from table_1 where nThisPlan = 5") == 1);
                UiHost.When<Common.MsgBox.MsgBox>(f => UiHost.Press(f, "mbYes"));
                grid.contextMenugrid.Items["Delete"].PerformClick();
                UiHost.Until(() => UiHost.Count("select count(*) from table_1") == 0);
                RecItemDisplayer[] entries = Entries(frm, 3);
                Assert.Contains(entries, e => e.CurrentData.EditType == Delete);
                shown = Unfold(entries.Single(e => e.CurrentData.ChangeVals != null && e.CurrentData.ChangeVals.ByName("nThisPlan") != null));
                Assert.Equal("7,00", Field(shown, "nThisPlan").Text);
                Assert.Equal("5,00", Field(shown, "nThisPlan_NewVal").Text);
            }
        }

        /// <summary>
        /// An entry whose text holds no key values (journaled with a plain descriptor, as
        /// LogSystem.AddRec takes one) is left out, and the window lists the entry beside it.
        /// </summary>
        [Fact]
        public void AnEntryThatFailsToLoadIsLeftOutAndTheOtherIsListed()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                RecordLogSession session = LogSystem.NewLogSection("Data.Session.Start");
                MyDataTable oldValues = VDB.SQLExec("select * from Appraisal where id = '0000000001'");
                var newValues = new System.Collections.Hashtable { { "Name", "Отлично" } };
                LogSystem.AddRec(LogAboutEditing.EditedRecord, "Appraisal", "0000000001", session.SessionID, "Хорошо", oldValues, newValues);
                LogSystem.AddRec(LogAboutEditing.EditedRecord, "Appraisal", "0000000001", session.SessionID,
                    LogSystem.EncodeKeyValuesForLogStore("Appraisal", "0000000001"), oldValues, newValues);
                Assert.Equal("Appraisal", Entries(frm, 1).Single().CurrentData.TableName);
            }
        }

        [Fact]
        public void AnEntryUnfoldedInALineThatShowedAnotherEntryShowsItsOwnFields()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                VDB.SQLExec("insert into table_1 (id, nYear, ter, nKat, nThis) values ('R000000001', " + SystemSet.CurrentYear + ", 'T000000001', 'K000000001', 130)");
                VDB.SQLExec("insert into Prinad (id, name, cod, year) values ('P000000001', 'Лесничество', '01', " + SystemSet.CurrentYear + ")");
                VDB.SQLExec("insert into avia_4 (id, nYear, ter, alo, pri_kpri, nVoznKol) values ('F000000001', " + SystemSet.CurrentYear + ", 'T000000001', 'A000000001', 'P000000001', 23)");
                // each edited from its screen, Форма 4-авиа last: its entry is listed first
                foreach (string[] edit in new[] { new[] { "table_1", "nThis", "137" }, new[] { "avia_4", "nVoznKol", "31" } })
                {
                    MyDataGrid grid = Open(frm, edit[0]);
                    UiHost.Until(() => grid.RowCount == 1);
                    UiHost.When<SellaBex_Add>(f =>
                    {
                        UserInput.Type(Field(f, edit[1]), edit[2]);
                        f.SaveBtn.PerformClick();
                    });
                    grid.contextMenugrid.Items["Edit"].PerformClick();
                    UiHost.Until(() => UiHost.Count("select count(*) from " + edit[0] + " where " + edit[1] + " = " + edit[2]) == 1);
                    // the journal orders by dDate, which is kept to the second
                    System.Threading.Thread.Sleep(1000);
                }
                RecItemDisplayer line = Entries(frm, 2).Single(e => e.CurrentData.TableName == "avia_4");
                Assert.Equal("23", Field(Unfold(line), "nVoznKol").Text);
                ComboBox type = UiHost.All(frm.ActiveMdiChild).OfType<FilterElementCombo>().Single().ComboElement;
                UserInput.Keys(type, Enumerable.Repeat("Down", type.FindString("Таблица 1")).ToArray());
                UiHost.Until(() => Shown(frm).Select(d => d.CurrentData.TableName).SequenceEqual(new[] { "table_1" }));
                Assert.Same(line, Shown(frm).Single());
                Assert.Equal("130,00", Field(Unfold(line), "nThis").Text);
            }
        }

        /// <summary> The journal ids of the entries that the lines show, from the top. </summary>
        private static string[] Listed(main_frm frm)
        {
            return Shown(frm).OrderBy(d => d.Top).Select(d => d.CurrentData.LogID).ToArray();
        }

        /// <summary>
        /// Drags the scroll bar's thumb, where it is drawn, to the bottom of the bar with the mouse:
        /// the lines show the last entries of the list, each once, and nothing under the last,
        /// which is in view.
        /// </summary>
        private static void DragToTheBottom(main_frm frm, string[] list)
        {
            ScrollBar bar = UiHost.All(frm.ActiveMdiChild).OfType<VScrollBar>().Single();
            // shown, and laid out again beside the list
            UiHost.Until(() => bar.Visible && bar.Bottom == bar.Parent.ClientSize.Height);
            UiHost.Pump();
            var thumb = (System.Drawing.Rectangle)typeof(ScrollBar).GetField("thumb_pos", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(bar);
            string window = "mousemove --window " + bar.Handle.ToInt64() + " " + bar.Width / 2 + " ";
            UserInput.Xdotool(window + (thumb.Y + thumb.Height / 2) + " mousedown 1 sleep 0.3 " + window + (bar.Height - 1) + " sleep 0.3 mouseup 1");
            string[] shown = Listed(frm);
            Assert.True(shown.Length >= 1 && shown.Length < list.Length, "lines " + shown.Length + " at " + bar.Value + " of " + bar.Maximum + ", thumb " + thumb + ", bar " + bar.Bounds);
            Assert.Equal(list.Skip(list.Length - shown.Length), shown);
            MyTablePanel lines = UiHost.All(frm.ActiveMdiChild).OfType<MyTablePanel>().Single();
            Assert.InRange(lines.Top + Shown(frm).Max(d => d.Bottom), 1, lines.Parent.Height);
            // and the lines are as wide as the list beside the scroll bar
            Assert.All(Shown(frm), d => Assert.Equal(lines.Width, d.Width));
        }

        [Fact]
        public void TheThumbDraggedToTheBottomShowsTheLastEntryLastAlsoUnfoldedAndAfterAFilterChange()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                VDB.SQLExec("insert into Prinad (id, name, cod, year) values ('P000000001', 'Лесничество', '01', " + SystemSet.CurrentYear + ")");
                VDB.SQLExec("insert into avia_4 (id, nYear, ter, alo, pri_kpri, nVoznKol) values ('F000000001', " + SystemSet.CurrentYear + ", 'T000000001', 'A000000001', 'P000000001', 0)");
                MyDataGrid grid = Open(frm, "avia_4");
                UiHost.Until(() => grid.RowCount == 1);
                // more edits than the journal window shows lines
                const int edits = 24;
                for (int value = 1; value <= edits; value++)
                {
                    UiHost.When<SellaBex_Add>(f =>
                    {
                        UserInput.Type(Field(f, "nVoznKol"), value.ToString());
                        f.SaveBtn.PerformClick();
                    });
                    grid.contextMenugrid.Items["Edit"].PerformClick();
                    UiHost.Until(() => UiHost.Count("select count(*) from avia_4 where nVoznKol = " + value) == 1);
                }
                Entries(frm, edits);
                string[] list = Listed(frm);
                DragToTheBottom(frm, list);

                // the same after the list is loaded again: a form with no entries, this form, all
                ComboBox type = UiHost.All(frm.ActiveMdiChild).OfType<FilterElementCombo>().Single().ComboElement;
                foreach (string choice in new[] { "Форма 1-авиа", "Форма 4-авиа", "(Все)" })
                {
                    Pick(type, choice);
                    UiHost.Until(() => type.Text.StartsWith(choice) && Shown(frm).Length == (choice == "Форма 1-авиа" ? 0 : edits));
                    UiHost.Settle();
                    list = Listed(frm);
                    if (list.Length > 0)
                        DragToTheBottom(frm, list);
                }

                // an entry unfolded near the end comes into view at the bottom (one of a single field)
                Unfold(Shown(frm).OrderBy(d => d.CurrentData.DisplayStatus.EditorView.Height).ThenByDescending(d => d.Top).First());
                DragToTheBottom(frm, list);

                // in a window where all fit, the list has no scroll bar and shows them from the first
                frm.ActiveMdiChild.WindowState = FormWindowState.Maximized;
                UiHost.Until(() => !UiHost.All(frm.ActiveMdiChild).OfType<VScrollBar>().Single().Visible);
                Assert.Equal(list, Listed(frm));
            }
        }

        /// <summary> Deletes a row of Таблица 1 and one of Форма 4-авиа, each from its own screen. </summary>
        private static void DeleteARowOfTable1AndOfForm4Avia(main_frm frm)
        {
            Reference();
            VDB.SQLExec("insert into table_1 (id, nYear, ter, nKat, nThis) values ('R000000001', " + SystemSet.CurrentYear + ", 'T000000001', 'K000000001', 5)");
            VDB.SQLExec("insert into avia_4 (id, nYear, ter, alo, pri_kpri) values ('F000000001', " + SystemSet.CurrentYear + ", 'T000000001', '0000000002', '0000000001')");
            MyDataGrid grid = Open(frm, "table_1");
            UiHost.Until(() => grid.RowCount == 1);
            UiHost.When<Common.MsgBox.MsgBox>(f => UiHost.Press(f, "mbYes"));
            grid.contextMenugrid.Items["Delete"].PerformClick();
            grid = Open(frm, "avia_4");
            UiHost.Until(() => grid.RowCount == 1);
            grid.contextMenugrid.Items["Delete"].PerformClick();
            UiHost.Until(() => UiHost.Count("select count(*) from table_1") + UiHost.Count("select count(*) from avia_4") == 0);
        }

        [Fact]
        public void TheWheelRolledDownAListLongerThanItsLinesShowsItsLastEntry()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                VDB.SQLExec("insert into table_1 (id, nYear, ter, nKat, nThisPlan) values ('R000000001', " + SystemSet.CurrentYear + ", 'T000000001', 'K000000001', 7)");
                MyDataGrid grid = Open(frm, "table_1");
                UiHost.Until(() => grid.RowCount == 1);
                UiHost.When<table_1_Add>(f =>
                {
                    UserInput.Type(Field(f, "nThisPlan"), "5");
                    f.SaveBtn.PerformClick();
                });
                grid.contextMenugrid.Items["Edit"].PerformClick();
                UiHost.Until(() => UiHost.Count("select count(*) from table_1 where nThisPlan = 5") == 1);
                UiHost.When<Common.MsgBox.MsgBox>(f => UiHost.Press(f, "mbYes"));
                grid.contextMenugrid.Items["Delete"].PerformClick();
                UiHost.Until(() => UiHost.Count("select count(*) from table_1") == 0);
                // more entries than the window has lines: the delete again, a day earlier, so the
                // list (newest first) keeps the edit in its first lines whether or not the edit and
                // the delete fell in one second
                for (int i = 1; i <= 150; i++)
                    VDB.SQLExec("insert into _Journal (id, dDate, nOperationType, nRecordGroup, nMessageType, cTableAliase, cID, cMsg, cUserID, cSessionID, cJournalTemplate) " +
                        "select 'W" + i.ToString("000000000") + "', datetime(dDate, '-1 day'), nOperationType, nRecordGroup, nMessageType, cTableAliase, cID, cMsg, cUserID, cSessionID, cJournalTemplate " +
                        "from _Journal where cJournalTemplate = 'Data.Del' and id not like 'W%'");
                UserInput.Menu(frm, "journalMenu");
                UiHost.Until(() => frm.ActiveMdiChild != null && Shown(frm).Length == UiHost.All(frm.ActiveMdiChild).OfType<RecItemDisplayer>().Count());
                ScrollBar bar = UiHost.All(frm.ActiveMdiChild).OfType<VScrollBar>().Single();
                UiHost.Until(() => bar.Visible);
                // the wheel goes where the focus is: the edit's line clicked takes it (into its
                // fields, which the line lets go of when it shows another entry)
                RecItemDisplayer line = Shown(frm).Single(d => d.CurrentData.ChangeVals != null);
                UserInput.Click(line, new System.Drawing.Point(200, 10));
                UserInput.Xdotool("mousemove --window " + line.Handle.ToInt64() + " 200 10 click --repeat 60 --delay 20 5");
                MyTablePanel lines = UiHost.All(frm.ActiveMdiChild).OfType<MyTablePanel>().Single();
                RecItemDisplayer[] inView = Shown(frm).Where(d => lines.Top + d.Bottom > 0 && lines.Top + d.Top < lines.Parent.Height).OrderBy(d => d.Top).ToArray();
                Assert.True(inView.Length > 0, "no entry in view at " + bar.Value + " of " + bar.Maximum + ", list at " + lines.Top);
                var entries = (System.Collections.Generic.IList<RecItemData>)typeof(RecDiffViewEx).GetField("DataItems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .GetValue(UiHost.All(frm.ActiveMdiChild).OfType<RecDiffViewEx>().Single());
                Assert.Equal(152, entries.Count);
                Assert.Equal(entries.Last().LogID, inView.Last().CurrentData.LogID);
            }
        }

        /// <summary> The journal window opened from the menu, its "Журнал событий" page clicked; gives that page's type list. </summary>
        private static ComboBox EventJournal(main_frm frm)
        {
            UserInput.Menu(frm, "journalMenu");
            TreeView pages = UiHost.FirstOf<TreeView>(frm.ActiveMdiChild);
            System.Drawing.Rectangle events = pages.Nodes[1].Bounds;
            UserInput.Click(pages, new System.Drawing.Point(events.X + 5, events.Y + events.Height / 2));
            return UiHost.All(frm.ActiveMdiChild).OfType<FilterElementCombo>().Single().ComboElement;
        }

        /// <summary>
        /// Picks the entry with the mouse: the list's button opens it, the wheel scrolls it to its
        /// top (it opens at the chosen entry), and the entry is clicked.
        /// </summary>
        private static void Pick(ComboBox list, string entry)
        {
            int y = list.Height + 1 + list.FindString(entry) * list.ItemHeight + list.ItemHeight / 2;
            UserInput.Click(list, new System.Drawing.Point(list.Width - 8, list.Height / 2));
            UserInput.Xdotool("mousemove --window " + list.Handle.ToInt64() + " 20 " + y + " click --repeat 10 4 click 1");
        }

        [Fact]
        public void TheDataTypeChoiceOfAFormListsThatFormsEntriesOnlyAndAllListsAll()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                DeleteARowOfTable1AndOfForm4Avia(frm);
                Entries(frm, 2);
                ComboBox type = UiHost.All(frm.ActiveMdiChild).OfType<FilterElementCombo>().Single().ComboElement;
                // each type walked past reloads the list, which never grows taller than its lines
                // (past 32767 pixels it could not be painted any more)
                MyTablePanel list = UiHost.All(frm.ActiveMdiChild).OfType<MyTablePanel>().Single();
                int tallest = 0;
                list.SizeChanged += (sender, e) => tallest = System.Math.Max(tallest, list.Height);
                UserInput.Keys(type, Enumerable.Repeat("Down", type.FindString("Форма 4-авиа")).ToArray());
                UiHost.Until(() => Shown(frm).Select(d => d.CurrentData.TableName).SequenceEqual(new[] { "avia_4" }));
                Assert.InRange(tallest, 1, list.Controls.Cast<Control>().Sum(c => c.Height));
                UserInput.Keys(type, "Home");
                UiHost.Until(() => Shown(frm).Length == 2);
                // and keeps one header row, not one more for each type walked past
                Assert.Single(list.Controls.OfType<RecHeader>());
            }
        }

        [Fact]
        public void TheEventJournalsDataTypeListNamesTheForms()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                ComboBox type = EventJournal(frm);
                Assert.Contains("Таблица 1: Структура личного состава", type.Items.Cast<object>().Select(type.GetItemText));
            }
        }

        [Fact]
        public void TheEventJournalsTypePickedWithTheMouseListsThatTypesEventsOnlyAndAllListsAll()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                DeleteARowOfTable1AndOfForm4Avia(frm);
                ComboBox type = EventJournal(frm);
                MyDataGrid events = UiHost.All(frm.ActiveMdiChild).OfType<MyDataGrid>().Single(g => g.AliaseName == "JournalTables");
                System.Func<string[]> tables = () => events.Rows.Cast<DataGridViewRow>().Select(r => System.Convert.ToString(r.Cells["cTableAliase"].Value)).ToArray();
                Pick(type, "Форма 4-авиа");
                UiHost.Until(() => tables().SequenceEqual(new[] { "avia_4" }));
                Pick(type, "(Все)");
                UiHost.Until(() => tables().Length == UiHost.Count("select count(*) from _Journal"));
            }
        }

        [Fact]
        public void Form5AviaShowsItsAddAndItsEditWithTheChangedFieldInTheJournalWindow()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                MyDataGrid grid = Open(frm, "avia_5_2016");
                UiHost.When<avia_5_2016>(f =>
                {
                    UserInput.Keys(Field(f, "terId"), "Down");
                    UserInput.Type(Field(f, "quantity"), "3");
                    f.SaveBtn.PerformClick();
                });
                grid.contextMenugrid.Items["Add"].PerformClick();
                UiHost.Until(() => grid.RowCount == 1);
                UiHost.When<avia_5_2016>(f =>
                {
                    UserInput.Type(Field(f, "quantity"), "4");
                    f.SaveBtn.PerformClick();
                });
                grid.contextMenugrid.Items["Edit"].PerformClick();
                UiHost.Until(() => UiHost.Count("select count(*) from avia_5_2016 where quantity = 4") == 1);

                RecItemData[] entries = Entries(frm, 2).Select(d => d.CurrentData).ToArray();
                Assert.Contains(entries, e => e.EditType == Insert);
                MyValCollection changed = entries.Single(e => e.EditType == Modify).ChangeVals;
                Assert.Equal(3, System.Convert.ToInt32(changed.ByName("quantity").Value));
                Assert.Equal(4, System.Convert.ToInt32(changed.ByName("quantity_NewVal").Value));
            }
        }
    }
}
