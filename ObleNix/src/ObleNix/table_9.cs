/*
 * Shows the grid for alias table_9 and edits its rows with the table_9_Add editor. Both the add
 * and the edit handlers open that editor modally and then reload the grid.
 */
namespace ObleNix
{
    using System.Windows.Forms;
    using Common;
    using Common.Forms;
    using Interfaces;
    using static Interfaces.CommonEnums;
    using ObleNix.Forms.User;
    using System.Drawing;
    using System.Diagnostics.CodeAnalysis;
    using Common.MediaResource;
    using Sets;

    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public partial class table_9 : SimpleForm
    {
        /// <summary>
        /// Hooks the grid's custom add and edit events and hides the copy and paste menu items; all
        /// three item names must exist in the context menu.
        /// </summary>
        public table_9()
        {
            // Must run first, because it creates the Fires_cmplx grid used below.
            this.InitializeComponent();

            this.Fires_cmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.RefreshData;

            this.Fires_cmplx.MainDataGrid.OnCustomAdd += this.MainDataGrid_OnCustomAdd;
            this.Fires_cmplx.MainDataGrid.OnCustomEdit += this.MainDataGrid_OnCustomEdit;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;
        }

        /// <summary>
        /// Opens an insert editor, reloads the grid after it closes, and reports OK whatever the
        /// user chose.
        /// </summary>
        [SuppressMessage( "Microsoft.Reliability", "CA2000:Dispose objects before losing scope" )]
        private DialogResult MainDataGrid_OnCustomAdd( object sender, MyValCollection e )
        {
            new table_9_Add(this, RowEditorState.Insert).ShowDialog( Sets.GlobSet.CMFC.TheForm );
            this.Fires_cmplx.MainDataGrid.ExecFillQuery( false );

            return DialogResult.OK;
        }

        /// <summary>
        /// Opens an editor on the current row, which must exist and have a non-null id cell, then
        /// reloads the grid.
        /// </summary>
        [SuppressMessage( "Microsoft.Reliability", "CA2000:Dispose objects before losing scope" )]
        private void MainDataGrid_OnCustomEdit( object sender, MyValCollection e )
        {
            table_9_Add Edit_frm = new table_9_Add(this, RowEditorState.Edit ) { Icon = Icon.FromHandle(MediaResource.edit.GetHicon()) };
            // The hard-coded alias must match the designer's AliaseName, table_9.
            Edit_frm.FireEditor.RECI.EditAliase = "table_9";
            Edit_frm.FireEditor.LoadValsByID( this.Fires_cmplx.MainDataGrid.CurrentRow.Cells[ "id" ].Value.ToString() );
            // Set after the load, so the editor is shown in Edit state.
            Edit_frm.FireEditor.RECI.EditState = RowEditorState.Edit;
            Edit_frm.Text = this.Text;
            Edit_frm.ShowDialog( GlobSet.CMFC.TheForm );
            this.Fires_cmplx.MainDataGrid.ExecFillQuery( false );
        }

        /// <summary>
        /// Opens the menu_data.htm topic of Help.chm.
        /// </summary>
        private void table_9_HelpRequested( object sender, HelpEventArgs hlpevent )
        {
            Help.ShowHelp( this, "Help.chm", "menu_data.htm" );
        }
    }
}
