using System.Linq;
using Common;
using Common.Logging.RecDiffLog;
using DataBaseSQLite;
using ObleNix.Forms.User;
using ObleNix.Tests.CommonUI;
using Sets;
using Xunit;
using static Interfaces.CommonEnums.RowEditorState;

namespace ObleNix.Tests.App
{
    /// <summary> The journal window (Сервис - Журнал изменений) shows what the user did in a form. </summary>
    public class JournalWindowTests
    {
        [Fact]
        public void TheJournalWindowShowsAnAddAnEditWithItsOldAndNewValuesAndADelete()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                EditorJournalTests.Reference();
                VDB.SQLExec("insert into KatDolgTable1 (id, name, cod, Year) values ('K000000002', 'Специалисты', '2', " + SystemSet.CurrentYear + ")");
                MyDataGrid grid = EditorJournalTests.Open(frm, "table_1");
                UiHost.When<table_1_Add>(f =>
                {
                    UserInput.Keys(EditorJournalTests.Field(f, "ter"), "Down");
                    UserInput.Keys(EditorJournalTests.Field(f, "nKat"), "Down");
                    UserInput.Type(EditorJournalTests.Field(f, "nThisPlan"), "7");
                    f.SaveBtn.PerformClick();
                });
                grid.contextMenugrid.Items["Add"].PerformClick();
                UiHost.Until(() => grid.RowCount == 1);
                UiHost.When<table_1_Add>(f =>
                {
                    UserInput.Keys(EditorJournalTests.Field(f, "nKat"), "Down");
                    UserInput.Type(EditorJournalTests.Field(f, "nThisPlan"), "5");
                    f.SaveBtn.PerformClick();
                });
                grid.contextMenugrid.Items["Edit"].PerformClick();
                UiHost.Until(() => UiHost.Count("select count(*) from table_1 where nKat = 'K000000002' and nThisPlan = 5") == 1);
                UiHost.When<Common.MsgBox.MsgBox>(f => UiHost.Press(f, "mbYes"));
                grid.contextMenugrid.Items["Delete"].PerformClick();
                UiHost.Until(() => UiHost.Count("select count(*) from table_1") == 0);

                UserInput.Menu(frm, "journalMenu");
                RecItemDisplayer[] entries = null;
                UiHost.Until(() => (entries = UiHost.All(frm.ActiveMdiChild).OfType<RecItemDisplayer>().Where(d => d.CurrentData != null).ToArray()).Length == 3);
                Assert.Equal(new[] { Modify, Insert, Delete }, entries.Select(d => d.CurrentData.EditType).OrderBy(t => t).ToArray());
                RecItemDisplayer edit = entries.Single(d => d.CurrentData.EditType == Modify);
                // the entry's box: the first click folds the entry, which starts unfolded at its folded height
                UserInput.Click(edit, new System.Drawing.Point(10, 10));
                UserInput.Click(edit, new System.Drawing.Point(10, 10));
                RowEditor shown = edit.CurrentData.DisplayStatus.EditorView;
                Assert.True(shown.Visible && edit.Height >= shown.Bottom);
                Assert.Equal("Руководители", EditorJournalTests.Field(shown, "nKat").Text);
                Assert.Equal("Специалисты", EditorJournalTests.Field(shown, "nKat_NewVal").Text);
                Assert.Equal("7,00", EditorJournalTests.Field(shown, "nThisPlan").Text);
                Assert.Equal("5,00", EditorJournalTests.Field(shown, "nThisPlan_NewVal").Text);
            }
        }
    }
}
