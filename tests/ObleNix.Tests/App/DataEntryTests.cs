using System;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using Common;
using DataBaseSQLite;
using Interfaces;
using ObleNix.Forms.User;
using ObleNix.Tests.CommonServices;
using ObleNix.Tests.CommonUI;
using Sets;
using Xunit;

namespace ObleNix.Tests.App
{
    public class DataEntryTests
    {
        private static void WaitFilled(MyDataGrid grid)
        {
            // The fill starts on another thread: wait for it to begin and to end.
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < 500 || (grid.AsyncFillingState == AsyncFillingStateEnum.Filling && sw.ElapsedMilliseconds < 10000))
                Application.DoEvents();
            Application.DoEvents();
        }

        private static void Reference()
        {
            VDB.SQLExec("insert into Ter (id, year, name, cod) values ('T000000001', " + SystemSet.CurrentYear + ", 'Субъект', '01')");
            VDB.SQLExec("insert into KatDolgTable1 (id, name, cod, Year) values ('K000000001', 'Руководители', '1', " + SystemSet.CurrentYear + ")");
        }

        [Fact]
        public void GridOpenedByAliasShowsTheRowsWithReferenceNames()
        {
            using (AppEnvironment.Start())
            {
                Reference();
                VDB.SQLExec("insert into table_1 (id, nYear, ter, nKat, nThis) values ('R000000001', " + SystemSet.CurrentYear + ", 'T000000001', 'K000000001', 5)");
                var form = (table_1)GlobSet.CMFC.CallFormByName("table_1", null);
                WaitFilled(form.HeadGrid);
                Assert.Equal(1, form.HeadGrid.Rows.Count);
                Assert.Equal("Субъект", form.HeadGrid.Rows[0].Cells["ter_display"].Value);
                Assert.Equal("Руководители", form.HeadGrid.Rows[0].Cells["nKat_display"].Value);
            }
        }
    
        [Fact]
        public void UnitGridShowsTheTechniqueOfItsCurrentUnit()
        {
            using (AppEnvironment.Start())
            {
                Reference();
                VDB.SQLExec("insert into avia_13 (id, nYear, ter, cPodr) values ('U000000001', " + SystemSet.CurrentYear + ", 'T000000001', 'Отряд')");
                VDB.SQLExec("insert into avia_13_tech (id, id_main, nKolTech) values ('V000000001', 'U000000001', 2), ('V000000002', 'U000000002', 3)");
                var form = GlobSet.CMFC.CallFormByName("avia_13", null);
                MyDataGrid units = ((MyDataGridComplex)form.Controls.Find("Fires_cmplx", true)[0]).MainDataGrid;
                MyDataGrid technique = ((MyDataGridComplex)form.Controls.Find("Tech_cmplx", true)[0]).MainDataGrid;
                WaitFilled(units);
                WaitFilled(technique);
                Assert.Equal(1, units.Rows.Count);
                Assert.Equal(1, technique.Rows.Count);
                Assert.Equal(2, Convert.ToInt32(technique.Rows[0].Cells["nKolTech"].Value));
            }
        }

        [Fact]
        public void EditorSavesTheRowItWasGiven()
        {
            using (AppEnvironment.Start())
            {
                Reference();
                // The grid form as the editor's owner, loaded without being shown (one fill).
                var grid = new table_1();
                grid.DoLoad(false);
                WaitFilled(grid.HeadGrid);
                using (var editor = new table_1_Add(grid, CommonEnums.RowEditorState.Insert))
                {
                    editor.Show();
                    Application.DoEvents();
                    ((RowEdit)editor.FireEditor.RECI.MyControls["ter"]).SetValue("T000000001");
                    ((RowEdit)editor.FireEditor.RECI.MyControls["nKat"]).SetValue("K000000001");
                    // a text that is no number, loaded as a new row's value is loaded, is passed over
                    ((RowEdit)editor.FireEditor.RECI.MyControls["nThisPlan"]).SetValue(new object[] { "нет" });
                    ((RowEdit)editor.FireEditor.RECI.MyControls["nThisPlan"]).SetValue(12);
                    editor.SaveBtn.PerformClick();
                    Assert.Equal(DialogResult.OK, editor.DialogResult);
                }
                var row = VDB.SQLExec("select nYear, ter, nKat, nThisPlan from table_1");
                Assert.Equal(1, row.Rows.Count);
                Assert.Equal(SystemSet.CurrentYear.ToString(), row.GC(0, "nYear").ToString());
                Assert.Equal("T000000001", row.GC(0, "ter").ToString());
                Assert.Equal("K000000001", row.GC(0, "nKat").ToString());
                Assert.Equal(12m, Convert.ToDecimal(row.GC(0, "nThisPlan")));
            }
        }

        [Fact]
        public void EditorRefusesARowWithoutItsRequiredFields()
        {
            using (AppEnvironment.Start())
            {
                Reference();
                // with one subject of the year the editor chooses it itself
                VDB.SQLExec("insert into Ter (id, year, name, cod) values ('T000000002', " + SystemSet.CurrentYear + ", 'Второй субъект', '02')");
                var grid = new table_1();
                grid.DoLoad(false);
                WaitFilled(grid.HeadGrid);
                using (var editor = new table_1_Add(grid, CommonEnums.RowEditorState.Insert))
                using (var driver = new DialogDriver())
                {
                    editor.Show();
                    Application.DoEvents();
                    ((RowEdit)editor.FireEditor.RECI.MyControls["nKat"]).SetValue("K000000001");
                    editor.SaveBtn.PerformClick();
                    Assert.Contains("Не заполнены обязательные поля", driver.Messages.Single());
                    Assert.NotEqual(DialogResult.OK, editor.DialogResult);
                }
                Assert.Equal(0, VDB.SQLExec("select * from table_1").Rows.Count);
            }
        }

        /// <summary>
        /// Dates typed with a day above 12, as the Russian culture reads them (dd.MM.yyyy), saved
        /// on a machine of that culture and on one whose culture puts the month first (en-US).
        /// </summary>
        [Theory]
        [InlineData("ru-RU")]
        [InlineData("en-US")]
        public void Form14AviaSavesAPersonBornOnADayAbove12(string culture)
        {
            System.Globalization.CultureInfo current = System.Threading.Thread.CurrentThread.CurrentCulture;
            using (main_frm frm = AppEnvironment.Start())
            {
                EditorJournalTests.Reference();
                MyDataGrid grid = EditorJournalTests.Open(frm, "avia_14");
                UiHost.When<Avia_14_Add>(f =>
                {
                    UserInput.Type(EditorJournalTests.Field(f, "FIO"), "Ivanov");
                    // an arrow key shows the empty date field's date (today), Home goes to its start,
                    // the digits overwrite it; Tab goes on to the next date
                    UserInput.Send(EditorJournalTests.Field(f, "nDrYear").Parent, "key --delay 30 Left Home 1 4 0 4 1 9 8 0 Tab Left Home 0 1 0 7 2 0 0 0 mousemove --window " + f.SaveBtn.Handle.ToInt64() + " 10 10 click 1");
                });
                // the editor's loop runs on this thread, with its culture
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
                try
                {
                    grid.contextMenugrid.Items["Add"].PerformClick();
                    UiHost.Until(() => UiHost.Count("select count(*) from avia_14 where date(nDrYear) = '1980-04-14' and date(dVypusk) = '2000-07-01'") == 1);
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = current;
                }
            }
        }

        /// <summary>
        /// A month typed over a date's first month digit (the caret on the dot before it) that is
        /// shorter than the day (31, then 11): the date takes that month's last day, and the key
        /// raises no error.
        /// </summary>
        [Fact]
        public void Form14AviaTakesTheLastDayOfATypedMonthShorterThanTheDay()
        {
            Assert.Empty(UiHost.Errors(() =>
            {
                using (main_frm frm = AppEnvironment.Start())
                {
                    EditorJournalTests.Reference();
                    MyDataGrid grid = EditorJournalTests.Open(frm, "avia_14");
                    UiHost.When<Avia_14_Add>(f =>
                    {
                        UserInput.Type(EditorJournalTests.Field(f, "FIO"), "Ivanov");
                        // 01.01.1980 first, then 31 over the day and 1 with the caret on the dot;
                        // Tab goes on to the graduation date
                        UserInput.Send(EditorJournalTests.Field(f, "nDrYear").Parent, "key --delay 30 Left Home 0 1 0 1 1 9 8 0 Home 3 1 1 Tab Left Home 0 1 0 7 2 0 0 0 mousemove --window " + f.SaveBtn.Handle.ToInt64() + " 10 10 click 1");
                    });
                    grid.contextMenugrid.Items["Add"].PerformClick();
                    UiHost.Until(() => UiHost.Count("select count(*) from avia_14 where date(nDrYear) = '1980-11-30'") == 1);
                }
            }));
        }

        /// <summary>
        /// The caret moved to the month with the arrow keys stays there when a day is picked in
        /// the calendar: the digits typed next change the month.
        /// </summary>
        [Fact]
        public void Form14AviaTypesTheMonthWhereTheArrowsLeftTheCaretAfterADayIsPicked()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                EditorJournalTests.Reference();
                MyDataGrid grid = EditorJournalTests.Open(frm, "avia_14");
                var next = new Timer { Interval = 1000 };
                UiHost.When<Avia_14_Add>(f =>
                {
                    UserInput.Type(EditorJournalTests.Field(f, "FIO"), "Ivanov");
                    Control date = EditorJournalTests.Field(f, "nDrYear");
                    // 14.04.1980, then Home and three steps right: the caret is on the month
                    UserInput.Send(date.Parent, "key --delay 30 Left Home 1 4 0 4 1 9 8 0 Home Right Right Right");
                    next.Tick += (sender, e) =>
                    {
                        next.Stop();
                        // the calendar's button, then its day 20 (Monday-first, six rows below the day names)
                        UserInput.Click(((Control)f.FireEditor.RECI.MyControls["nDrYear"]).Controls.Find("PoupupBtn", true).First(), new System.Drawing.Point(5, 5));
                        MyCalendar calendar = Application.OpenForms.Cast<Form>().Where(w => w.Visible).SelectMany(w => PluginTests.Find<MyCalendar>(w)).First();
                        DateTime first = new DateTime(calendar.CurrentDate.Year, calendar.CurrentDate.Month, 1);
                        int cell = ((int)first.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7 + 19;
                        UserInput.Click(calendar, new System.Drawing.Point(cell % 7 * (calendar.Width / 7) + calendar.Width / 14, (int)(calendar.Height * (0.35 + 0.1 * (cell / 7)))));
                        // the picked day shows in the box before the month is typed, as a user sees it
                        UiHost.Until(() => date.Text.StartsWith("20."));
                        UserInput.Send(date, "key --delay 30 0 5 Tab Left Home 0 1 0 7 2 0 0 0 mousemove --window " + f.SaveBtn.Handle.ToInt64() + " 10 10 click 1");
                    };
                    next.Start();
                });
                grid.contextMenugrid.Items["Add"].PerformClick();
                UiHost.Until(() => UiHost.Count("select count(*) from avia_14") == 1);
                next.Dispose();
                Assert.Equal("1980-05-20", Convert.ToString(VDB.SQLExec("select date(nDrYear) from avia_14").GC(0, 0)));
            }
        }

        /// <summary>
        /// Backspace in a date box that holds the empty phrase (no date, as GeneralValue takes
        /// SpecialStringDateEnum.NULL): the box stays empty, and the key raises no error.
        /// </summary>
        [Fact]
        public void BackspaceInADateBoxThatHoldsTheEmptyPhraseRaisesNoError()
        {
            using (AppEnvironment.Start())
            using (var form = new Form())
            using (var close = new Timer { Interval = 500 })
            {
                var box = new ExtDataTimeBox { GeneralValue = SpecialStringDateEnum.NULL };
                form.Controls.Add(box);
                close.Tick += (sender, e) => { close.Stop(); form.Close(); };
                UiHost.When<Form>(f =>
                {
                    UserInput.Send(box.timeEditBox.timeEdit1, "key --delay 30 BackSpace");
                    close.Start();
                });
                Assert.Empty(UiHost.Errors(() => form.ShowDialog()));
                Assert.Equal("", box.timeEditBox.timeEdit1.Text);
            }
        }

        /// <summary>
        /// A month outside 1 to 12 (13) has no day count: Save lists the days rule and saves
        /// nothing, instead of the day count throwing.
        /// </summary>
        [Fact]
        public void Form6AviaRefusesAMonthOutsideTheYear()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                EditorJournalTests.Reference();
                MyDataGrid grid = EditorJournalTests.Open(frm, "avia_6");
                string[] listed = null;
                UiHost.When<Avia_6_Add>(f =>
                {
                    UserInput.Type(EditorJournalTests.Field(f, "nMes"), "13");
                    f.SaveBtn.PerformClick();
                    listed = f.Find<ListBox>("Errors").Items.Cast<string>().ToArray();
                    f.CancelBtn.PerformClick();
                });
                UiHost.When<Common.MsgBox.MsgBox>(f => UiHost.Press(f, "mbYes"));
                grid.contextMenugrid.Items["Add"].PerformClick();
                UiHost.Until(() => listed != null);
                Assert.Contains(listed, m => m.StartsWith("кол-во дней в указанном месяце"));
                Assert.Equal(0, UiHost.Count("select count(*) from avia_6"));
            }
        }

        /// <summary>
        /// After a Save that Форма 4-авиа's missing data refuses, a field rule broken and then
        /// mended turns Save off and on again.
        /// </summary>
        [Fact]
        public void Form8AviaSaveButtonFollowsTheFieldRulesAfterARefusedSave()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                EditorJournalTests.Reference();
                VDB.SQLExec("insert into Prinad (id, name, cod, year) values ('P000000001', 'Лесничество', '01', " + SystemSet.CurrentYear + ")");
                MyDataGrid grid = EditorJournalTests.Open(frm, "avia_8");
                bool? broken = null, mended = null;
                UiHost.When<Avia_8_Add>(f =>
                {
                    UserInput.Keys(EditorJournalTests.Field(f, "pri_kpri"), "Down");
                    UserInput.Type(EditorJournalTests.Field(f, "nPps"), "1");
                    f.SaveBtn.PerformClick();
                    // гр.3 всего (nPrAll, 0) below гр.3 в районах АСС
                    UserInput.Type(EditorJournalTests.Field(f, "nPrAllAss"), "1");
                    broken = f.SaveBtn.Enabled;
                    UserInput.Type(EditorJournalTests.Field(f, "nPrAll"), "1");
                    mended = f.SaveBtn.Enabled;
                    f.CancelBtn.PerformClick();
                });
                UiHost.When<Common.MsgBox.MsgBox>(f => UiHost.Press(f, "mbYes"));
                grid.contextMenugrid.Items["Add"].PerformClick();
                UiHost.Until(() => mended != null);
                Assert.False(broken);
                Assert.True(mended);
                Assert.Equal(0, UiHost.Count("select count(*) from avia_8"));
            }
        }

        /// <summary> The tallest editor's Добавить is clicked with the mouse: the screen must hold it. </summary>
        [Fact]
        public void Form3AviaEditorSavesARowWithItsAddButtonClicked()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                EditorJournalTests.Reference();
                MyDataGrid grid = EditorJournalTests.Open(frm, "avia_3");
                UiHost.When<Avia_3_Add>(f =>
                {
                    UserInput.Type(EditorJournalTests.Field(f, "nObslPl"), "5");
                    UserInput.Click(f.SaveBtn, new System.Drawing.Point(10, 10));
                });
                grid.contextMenugrid.Items["Add"].PerformClick();
                UiHost.Until(() => UiHost.Count("select count(*) from avia_3 where nObslPl = 5") == 1);
            }
        }

        [Fact]
        public void PrintPutsTheGridsCaptionHeadersAndRowsIntoExcel()
        {
            using (AppEnvironment.Start())
            {
                lock (Office.ExcelObject.Shown)
                    Office.ExcelObject.Shown.Clear();
                Reference();
                VDB.SQLExec("insert into table_1 (id, nYear, ter, nKat, nThis) values ('R000000001', " + SystemSet.CurrentYear + ", 'T000000001', 'K000000001', 5)");
                var form = (table_1)GlobSet.CMFC.CallFormByName("table_1", null);
                WaitFilled(form.HeadGrid);
                // the export runs on the form's worker; its errors come as message boxes
                var worker = (System.ComponentModel.BackgroundWorker)typeof(Common.Forms.SimpleForm).GetField("bgw", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
                using (var driver = new DialogDriver())
                {
                    form.PrintForm();
                    Assert.True(NetCoreTests.Pump(() => !worker.IsBusy));
                    Assert.Empty(driver.Messages);
                }
                Assert.Equal(1, Reports.ReportEnvironment.Shown);
                Assert.Equal("Таблица 1: Структура личного состава", Reports.ReportEnvironment.Cell("A1"));
                Assert.Equal("Субъект РФ", Reports.ReportEnvironment.Cell("B2"));
                Assert.Equal("Субъект", Reports.ReportEnvironment.Cell("B3"));
                Assert.Equal(5, Convert.ToInt32(Reports.ReportEnvironment.Cell("D3")));
            }
        }
    }
}
