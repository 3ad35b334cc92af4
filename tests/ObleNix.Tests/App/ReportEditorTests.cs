using System.Windows.Forms;
using Common.Reporting;
using DataBaseSQLite;
using Interfaces;
using Sets;
using ObleNix.Tests.CommonUI;
using Xunit;

namespace ObleNix.Tests.App
{
    public class ReportEditorTests
    {
        /// <summary>
        /// Отчеты → Редактор отчетов: the catalogue's reports are copied into the user's list, the
        /// first entry of its first folder is deleted (the folder is numbered again from 1), then
        /// the folder itself.
        /// </summary>
        [Fact]
        public void AnEntryOfTheUsersListIsDeleted()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                string first = null, second = null;
                int folders = 0, left = 0;
                UiHost.When<ReportEditor>(editor =>
                {
                    UiHost.When<Form>(m => m.PressResult(DialogResult.Yes));
                    editor.Find<Button>("btnCopySystemReports").PerformClick();
                    TreeView tree = editor.Find<TreeView>("treeUser");
                    TreeNode folder = tree.Nodes[0];
                    second = folder.Nodes[1].Text.Substring(5);
                    tree.SelectedNode = folder.Nodes[0];
                    UiHost.When<Form>(m => m.PressResult(DialogResult.Yes));
                    editor.Find<Button>("btnDelUserReport").PerformClick();
                    first = folder.Nodes[0].Text;
                    folders = tree.Nodes.Count;
                    tree.SelectedNode = folder;
                    UiHost.When<Form>(m => m.PressResult(DialogResult.Yes));
                    editor.Find<Button>("btnDelUserReport").PerformClick();
                    left = tree.Nodes.Count;
                    editor.Close();
                });
                UserInput.Menu(frm, "reportEditorMenu");
                Assert.Equal("  1. " + second, first);
                Assert.Equal(folders - 1, left);
            }
        }

        /// <summary>
        /// Отчеты → Редактор отчетов: typing J, N, X, T, N in the editor shows the button that
        /// imports a catalogue over the system list and every user's list to the administrator, but
        /// not to an operator (the editor keeps each user's own list; the menu here lists it for
        /// the administrator, so the signed-in user is made an operator as the editor reads it).
        /// </summary>
        [Fact]
        public void TheKeySequenceShowsTheImportButtonOnlyToTheAdministrator()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                bool admin = ImportShownAfterTheKeySequence(frm);
                GlobSet.CMFC.CurrentUser.UserState = ObleNixUserType.Operator;
                bool operatorToo = ImportShownAfterTheKeySequence(frm);
                Assert.True(admin);
                Assert.False(operatorToo);
            }
        }

        /// <summary> Whether the editor, opened from the menu, shows its import button once J, N, X, T, N are typed. </summary>
        private static bool ImportShownAfterTheKeySequence(main_frm frm)
        {
            bool shown = false;
            UiHost.When<ReportEditor>(editor =>
            {
                UserInput.Keys(editor.Find<TreeView>("treeUser"), "j", "n", "x", "t", "n");
                shown = editor.Find<Button>("btnImportXml").Visible;
                editor.Close();
            });
            UserInput.Menu(frm, "reportEditorMenu");
            return shown;
        }

        /// <summary>
        /// Отчеты → Наборы отчетов: stored sets with a comment among them (as one writes into the
        /// XML by hand) are shown, and Save keeps them.
        /// </summary>
        [Fact]
        public void StoredSetsWithACommentAreShownAndSaved()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                VDB.SQLExec("insert into _XML_ReportSet (userId, xml) values ('system', '<ReportSetNode Name=\"Наборы\" Type=\"Container\"><!-- sets of the unit -->" +
                    "<ReportSetNode Name=\"A\" Type=\"ReportSet\"><ReportInReportSet ID=\"1\" Container=\"Авиационные формы\" ReportName=\"Форма 1-авиа\" /></ReportSetNode></ReportSetNode>')");
                int sets = 0;
                UiHost.When<ReportSetEditor>(editor =>
                {
                    sets = editor.Find<TreeView>("reportSetTree").Nodes.Count;
                    editor.Find<Button>("btnSave").PerformClick();
                });
                UserInput.Menu(frm, "reportSetEditorMenu");
                Assert.Equal(1, sets);
                string xml = VDB.SQLExec("select xml from _XML_ReportSet").GC(0, 0).ToString();
                Assert.Contains("\"A\"", xml);
                Assert.Contains("Форма 1-авиа", xml);
            }
        }

        /// <summary>
        /// Отчеты → Наборы отчетов: of two sets, the last report of the first set is deleted, then
        /// the last set, and the change is saved.
        /// </summary>
        [Fact]
        public void TheLastReportOfASetAndTheLastSetAreDeletedAndSaved()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                VDB.SQLExec("insert into _XML_ReportSet (userId, xml) values ('system', '<ReportSetNode Name=\"Наборы\" Type=\"Container\"><ReportSetNode Name=\"A\" Type=\"ReportSet\">" +
                    "<ReportInReportSet ID=\"1\" Container=\"Авиационные формы\" ReportName=\"Форма 1-авиа\" /><ReportInReportSet ID=\"2\" Container=\"Авиационные формы\" ReportName=\"Форма 3-авиа\" />" +
                    "</ReportSetNode><ReportSetNode Name=\"B\" Type=\"ReportSet\" /></ReportSetNode>')");
                UiHost.When<ReportSetEditor>(editor =>
                {
                    TreeView sets = editor.Find<TreeView>("reportSetTree");
                    TreeView reports = editor.Find<TreeView>("reportsInReportSetTree");
                    sets.SelectedNode = sets.Nodes[0];
                    reports.SelectedNode = reports.Nodes[1];
                    UiHost.When<Form>(m => m.PressResult(DialogResult.Yes));
                    editor.Find<Button>("button1").PerformClick();
                    sets.SelectedNode = sets.Nodes[1];
                    UiHost.When<Form>(m => m.PressResult(DialogResult.Yes));
                    editor.Find<Button>("removeReportSetBtn").PerformClick();
                    editor.Find<Button>("btnSave").PerformClick();
                });
                UserInput.Menu(frm, "reportSetEditorMenu");
                string xml = VDB.SQLExec("select xml from _XML_ReportSet").GC(0, 0).ToString();
                Assert.Contains("Форма 1-авиа", xml);
                Assert.DoesNotContain("Форма 3-авиа", xml);
                Assert.DoesNotContain("\"B\"", xml);
            }
        }
    }
}
