/*
 * Shows the avia_2_1 table in a grid and edits it through modal Avia_2_1_Add dialogs owned by the
 * main application form. On load the form sets a new filter storer, fills the grid and focuses it.
 * After each add or edit dialog closes, the grid is queried again so it matches the table.
 */
using Common;
using Common.Filter;
using DataBaseSQLite;
using Interfaces;
using ObleNix.Forms.User;
using Sets;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace ObleNix
{
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public partial class Avia_2_1 : Common.Forms.SimpleForm
    {
        public Avia_2_1()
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
            // The dialog blocks until it is closed, so the refill runs after a save or a cancel
            // alike.
            new Avia_2_1_Add(this, CommonEnums.RowEditorState.Insert).ShowDialog(GlobSet.CMFC.TheForm);

            Fires_cmplx.MainDataGrid.ExecFillQuery();

            // OK is returned regardless of the dialog's result.
            return DialogResult.OK;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void MainDataGrid_OnCustomEdit(object sender, MyValCollection e)
        {
            // The editor loads the record whose id is in the current row's id cell, so a current
            // row must exist.
            Avia_2_1_Add editor = new Avia_2_1_Add(this, CommonEnums.RowEditorState.Edit)
            {
                Icon = Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon())
            };
            editor.FireEditor.RECI.EditAliase = "avia_2_1";
            editor.FireEditor.LoadValsByID(Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());

            editor.FireEditor.RECI.EditState = CommonEnums.RowEditorState.Edit;

            editor.Text = Text;

            editor.ShowDialog(GlobSet.CMFC.TheForm);

            Fires_cmplx.MainDataGrid.ExecFillQuery();
        }

        /// <summary>
        /// The new storer is set before the first fill, so that fill runs with it.
        /// </summary>
        private void Avia_4_Load(object sender, EventArgs e)
        {
            FilterParametersStorer = new FilterParameterStorer();
            Fires_cmplx.ExecFillQuery();

            Fires_cmplx.MainDataGrid.Focus();
        }

        private void Avia_2_1_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // F1 opens the avia_2_1.htm topic of Help.chm.
            Help.ShowHelp(this, "Help.chm", "avia_2_1.htm");
        }
    }
}
