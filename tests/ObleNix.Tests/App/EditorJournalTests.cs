/*
 * Checks, through the running main window, that adding, editing and deleting rows in the data
 * forms writes rows to _Journal, with each edit's field changes going to _JournalRecDiff.
 * Reference seeds the lookup rows that the editors' lists offer. Open opens a menu entry's form
 * and waits until its grid stops filling. Field finds the control a test types into. Each test
 * queues a UiHost.When handler for the window that a click will show, then clicks, then waits with
 * UiHost.Until until the database reflects the save.
 */
using System;
using System.Windows.Forms;
using Common;
using Common.Forms;
using DataBaseSQLite;
using ObleNix.Forms.User;
using ObleNix.Tests.CommonUI;
using Sets;
using Xunit;

namespace ObleNix.Tests.App
{
    /// <summary>
    /// What the user adds, edits and deletes in a form of the program goes into the journal, in
    /// the form's session (Data.Session.Start), which the journal window lists.
    /// </summary>
    public class EditorJournalTests
    {
        internal static void Reference()
        {
            // Seeds one subject and one category; their ids, 'T000000001' and 'K000000001', are
            // the ones the tests insert rows against and expect in the journal.
            VDB.SQLExec("insert into Ter (id, year, name, cod) values ('T000000001', " + SystemSet.CurrentYear + ", 'Субъект', '01')");
            VDB.SQLExec("insert into KatDolgTable1 (id, name, cod, Year) values ('K000000001', 'Руководители', '1', " + SystemSet.CurrentYear + ")");
            // the lists give the working year's rows: the seed's air base and division have no year
            VDB.SQLExec("insert into ALO (id, cod, sokr, year) values ('A000000001', '010100', 'АО', " + SystemSet.CurrentYear + ")");
        }

        /// <summary> The form of that main-menu entry, its grid filled. </summary>
        internal static MyDataGrid Open(Form main, string menu)
        {
            // After the menu click the new window is the active MDI child; it is cast to
            // SimpleForm to reach its HeadGrid.
            UserInput.Menu(main, menu);
            MyDataGrid grid = ((SimpleForm)main.ActiveMdiChild).HeadGrid;
            // Waits until filling stops, so row counts are never read from a half-filled grid.
            UiHost.Until(() => grid.AsyncFillingState != AsyncFillingStateEnum.Filling);
            return grid;
        }

        /// <summary> The box of the editor's field that the user types into (a list: its combo box). </summary>
        internal static Control Field(SellaBex_Add editor, string name)
        {
            // A SellaBex_Add keeps its fields in FireEditor, so the lookup goes to the RowEditor
            // overload.
            return Field(editor.FireEditor, name);
        }

        internal static Control Field(RowEditor editor, string name)
        {
            // Finds the field's control by name in RECI.MyControls; a combo-box field yields its
            // inner ComboBox, and any other field yields the first TextBox that UiHost.FirstOf
            // finds inside it.
            Control field = (Control)editor.RECI.MyControls[name];
            return field is RowEditComboBox ? ((RowEditComboBox)field).ComboBox : (Control)UiHost.FirstOf<TextBox>(field);
        }

        private static string Session(MyDataTable journal, int row)
        {
            // A journal row names its session through cSessionID; the session is itself a _Journal
            // row, and its cJournalTemplate tells what kind of entry it is.
            return VDB.SQLExec("select cJournalTemplate from _Journal where id = '" + journal.GC(row, "cSessionID") + "'").GC(0, 0).ToString();
        }

        [Fact]
        public void AnAddAndAnEditInTheEditorAreJournaledWithTheOldAndNewValue()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                // A second category gives the edit a value to move to: Down in nKat picks
                // K000000001 on the add, and Down again in the edit moves to K000000002, as the
                // diff checks expect.
                VDB.SQLExec("insert into KatDolgTable1 (id, name, cod, Year) values ('K000000002', 'Специалисты', '2', " + SystemSet.CurrentYear + ")");
                MyDataGrid grid = Open(frm, "table_1");
                // Queued before the Add click, so the handler is ready when the editor opens.
                UiHost.When<table_1_Add>(f =>
                {
                    UserInput.Keys(Field(f, "ter"), "Down");
                    UserInput.Keys(Field(f, "nKat"), "Down");
                    UserInput.Type(Field(f, "nThisPlan"), "7");
                    f.SaveBtn.PerformClick();
                });
                grid.contextMenugrid.Items["Add"].PerformClick();
                // Waiting for the grid's single row makes sure the add is saved before Edit is
                // clicked on that row.
                UiHost.Until(() => grid.RowCount == 1);
                UiHost.When<table_1_Add>(f =>
                {
                    UserInput.Keys(Field(f, "nKat"), "Down");
                    f.SaveBtn.PerformClick();
                });
                grid.contextMenugrid.Items["Edit"].PerformClick();
                // The edit is done once the one row has the new category and still holds nThisPlan
                // 7 from the add.
                UiHost.Until(() => UiHost.Count("select count(*) from table_1 where nKat = 'K000000002' and nThisPlan = 7") == 1);

                // Ordering by nOperationType puts the add at index 0 and the edit at index 1,
                // which the checks below rely on.
                MyDataTable journal = VDB.SQLExec("select * from _Journal where cTableAliase = 'table_1' order by nOperationType");
                Assert.Equal(2, journal.Rows.Count);
                Assert.Equal("Data.Add", journal.GC(0, "cJournalTemplate").ToString());
                Assert.Equal("Data.Edit", journal.GC(1, "cJournalTemplate").ToString());
                string id = VDB.SQLExec("select id from table_1").GC(0, 0).ToString();
                Assert.Equal(id, journal.GC(0, "cID").ToString());
                Assert.Equal(id, journal.GC(1, "cID").ToString());
                Assert.Equal("Data.Session.Start", Session(journal, 0));
                // Both operations share one session, because they were made in the same open form.
                Assert.Equal(journal.GC(0, "cSessionID"), journal.GC(1, "cSessionID"));
                MyDataTable diff = VDB.SQLExec("select * from _JournalRecDiff where id_journal = '" + journal.GC(1, "id") + "'");
                // Only nKat changed, so exactly one diff row must exist, holding the old and the
                // new category id.
                Assert.Equal(1, diff.Rows.Count);
                Assert.Equal("4", diff.GC(0, "nFieldID").ToString());
                Assert.Equal("K000000001", diff.GC(0, "cOldValue").ToString());
                Assert.Equal("K000000002", diff.GC(0, "cNewValue").ToString());
            }
        }

        private static void JournaledAsDeleted(string table, string id)
        {
            // An empty table marks the delete as finished, so the journal is read only after that
            // point.
            UiHost.Until(() => UiHost.Count("select count(*) from " + table) == 0);
            MyDataTable journal = VDB.SQLExec("select * from _Journal where cTableAliase = '" + table + "'");
            Assert.Equal(1, journal.Rows.Count);
            Assert.Equal("Data.Del", journal.GC(0, "cJournalTemplate").ToString());
            Assert.Equal(id, journal.GC(0, "cID").ToString());
            Assert.Equal("Data.Session.Start", Session(journal, 0));
        }

        [Fact]
        public void ADeleteInTheGridIsJournaled()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                VDB.SQLExec("insert into table_1 (id, nYear, ter, nKat, nThis) values ('R000000001', " + SystemSet.CurrentYear + ", 'T000000001', 'K000000001', 5)");
                MyDataGrid grid = Open(frm, "table_1");
                UiHost.Until(() => grid.RowCount == 1);
                // The table_1 delete asks for confirmation; the Yes answer is queued through the
                // MsgBox button mbYes before the click.
                UiHost.When<Common.MsgBox.MsgBox>(f => UiHost.Press(f, "mbYes"));
                grid.contextMenugrid.Items["Delete"].PerformClick();
                JournaledAsDeleted("table_1", "R000000001");
            }
        }

        [Fact]
        public void ADeleteInForm4AviaIsJournaled()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                Reference();
                // The row is inserted directly with the working year and the seeded subject, so
                // the avia_4 grid lists it.
                VDB.SQLExec("insert into avia_4 (id, nYear, ter, alo, pri_kpri) values ('F000000001', " + SystemSet.CurrentYear + ", 'T000000001', '0000000002', '0000000001')");
                MyDataGrid grid = Open(frm, "avia_4");
                UiHost.Until(() => grid.RowCount == 1);
                // no other form has rows of this one: it goes without asking
                grid.contextMenugrid.Items["Delete"].PerformClick();
                JournaledAsDeleted("avia_4", "F000000001");
            }
        }
    }
}
