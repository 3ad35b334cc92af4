/*
 * Shows the grid for alias table_3 and lets the user add or edit its rows through the table_3_Add
 * editor. The designer binds the grid to table_3 and sets the caption. The constructor routes the
 * grid's custom add and edit events to the handlers here. Each handler opens a modal editor owned
 * by the application's main form and reloads the grid once the editor closes.
 */
namespace ObleNix
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;

    using Common;
    using Common.Forms;
    using Interfaces;
    using static Interfaces.CommonEnums;
    using ObleNix.Forms.User;

    /// <summary>
    /// Таблица 2 Подготовка и повышение квалификации кадров.
    /// </summary>
    [SuppressMessage( "Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores" )]
    public partial class table_3 : SimpleForm
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public table_3()
        {
            // Creates Fires_cmplx, so this call must come before every later line that uses the
            // grid.
            this.InitializeComponent();

            this.Fires_cmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.RefreshData;

            this.Fires_cmplx.MainDataGrid.OnCustomAdd += this.MainDataGrid_OnCustomAdd;
            this.Fires_cmplx.MainDataGrid.OnCustomEdit += this.MainDataGrid_OnCustomEdit;
            // Items are found by name, so all three names must exist in the grid's context menu;
            // the string indexer gives null for a missing name.
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;
        }

        /// <summary>
        /// Добавление.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="e">Передаваемый параметр.</param>
        /// <returns>Результат работы.</returns>
        [SuppressMessage( "Microsoft.Reliability", "CA2000:Dispose objects before losing scope" )]
        private DialogResult MainDataGrid_OnCustomAdd( object sender, MyValCollection e )
        {
            // The dialog blocks until it is closed, so the refill runs only afterwards. OK is
            // returned whatever the user chose.
            new table_3_Add( this, RowEditorState.Insert ).ShowDialog( Sets.GlobSet.CMFC.TheForm );
            this.Fires_cmplx.MainDataGrid.ExecFillQuery( false );

            return DialogResult.OK;
        }

        /// <summary>
        /// Редактирование.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="e">Передаваемый параметр.</param>
        [SuppressMessage( "Microsoft.Reliability", "CA2000:Dispose objects before losing scope" )]
        private void MainDataGrid_OnCustomEdit( object sender, MyValCollection e )
        {
            table_3_Add Edit_frm = new table_3_Add( this, RowEditorState.Edit ) { Icon = System.Drawing.Icon.FromHandle( Common.MediaResource.MediaResource.edit.GetHicon() ) };
            // This alias is hard-coded and has to match the AliaseName set in the designer, so the
            // editor and the grid use the same alias.
            Edit_frm.FireEditor.RECI.EditAliase = "table_3";
            // This needs a current row whose id cell is not null; the cell value as text is the
            // key that gets loaded.
            Edit_frm.FireEditor.LoadValsByID( this.Fires_cmplx.MainDataGrid.CurrentRow.Cells[ "id" ].Value.ToString() );
            // Written after the load, so the editor opens in Edit state whatever the load left in
            // EditState.
            Edit_frm.FireEditor.RECI.EditState = RowEditorState.Edit;
            Edit_frm.Text = this.Text;
            Edit_frm.ShowDialog( Sets.GlobSet.CMFC.TheForm );
            this.Fires_cmplx.MainDataGrid.ExecFillQuery( false );
        }

        /// <summary>
        /// Вызов помощи по форме.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="hlpevent">Обрабатываемое событие.</param>
        private void table_3_HelpRequested( object sender, HelpEventArgs hlpevent )
        {
            // Opens the menu_data.htm topic of Help.chm when help is requested on this form.
            Help.ShowHelp( this, "Help.chm", "menu_data.htm" );
        }
    }
}
