using System.Windows.Forms;
using Common.Reporting;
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
    }
}
