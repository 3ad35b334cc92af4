/*
 * Shows the avia_1 table in a grid and sends the grid's add and edit commands to modal Avia_1_Add
 * dialogs owned by the main application form. Each handler refills the grid once its dialog
 * closes, so saved changes show up without reopening the form.
 */
using Common;
using Common.Filter;
using DataBaseSQLite;
using Interfaces;
using ObleNix.Forms.User;
using Sets;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace ObleNix
{
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public partial class Avia_1 : Common.Forms.SimpleForm
    {
        public Avia_1()
        {
            InitializeComponent();

            // The grid is refilled after a change, so a deleted row leaves it at once.
            Fires_cmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.RefreshData;

            Fires_cmplx.MainDataGrid.OnCustomAdd += MainDataGrid_OnCustomAdd;
            Fires_cmplx.MainDataGrid.OnCustomEdit += this.MainDataGrid_OnCustomEdit;

            // Copy, Paste and the toolStripSeparator4 divider are hidden by their item keys. A key
            // that is not in the menu gives null here, and setting Visible on it throws.
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DialogResult MainDataGrid_OnCustomAdd(object sender, MyValCollection e)
        {
            // The dialog is modal, so the refill below runs only after it closes, whether the user
            // saved or cancelled.
            new Avia_1_Add(this, CommonEnums.RowEditorState.Insert).ShowDialog(GlobSet.CMFC.TheForm);

            Fires_cmplx.MainDataGrid.ExecFillQuery();

            // OK is returned whatever the dialog returned.
            return DialogResult.OK;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void MainDataGrid_OnCustomEdit(object sender, MyValCollection e)
        {
            // A current row is required: its id cell loads the record, and a null CurrentRow
            // throws before any dialog opens.
            Avia_1_Add editor = new Avia_1_Add(this, CommonEnums.RowEditorState.Edit)
            {
                Icon = Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon())
            };
            editor.FireEditor.RECI.EditAliase = "avia_1";
            editor.FireEditor.LoadValsByID(Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());

            editor.FireEditor.RECI.EditState = CommonEnums.RowEditorState.Edit;

            // The editor's title copies this form's caption.
            editor.Text = Text;

            editor.ShowDialog(GlobSet.CMFC.TheForm);
            Fires_cmplx.MainDataGrid.ExecFillQuery();
        }

        private void Avia_1_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // F1 opens the avia_1.htm topic of Help.chm.
            Help.ShowHelp(this, "Help.chm", "avia_1.htm");
        }
    }
}
