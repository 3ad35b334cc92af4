/*
 * Shows the grid for alias table_7 and lets the user add or edit rows through the table_7_Add
 * editor. The designer binds the grid to table_7 and sets the caption. The constructor connects
 * the grid's custom add and edit events to the handlers below. Each handler shows a modal editor
 * owned by the main application form, then refills the grid so it reflects what the editor did.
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
    /// Таблица 19 Договоры на охрану лесов других ведомств.
    /// </summary>
    [SuppressMessage( "Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores" )]
    public partial class table_7 : SimpleForm
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public table_7()
        {
            // Fires_cmplx exists only after this call, so it must stay ahead of every line that
            // follows.
            this.InitializeComponent();

            this.Fires_cmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.RefreshData;

            this.Fires_cmplx.MainDataGrid.OnCustomAdd += this.MainDataGrid_OnCustomAdd;
            this.Fires_cmplx.MainDataGrid.OnCustomEdit += this.MainDataGrid_OnCustomEdit;
            // These lookups by name require the items Copy, Paste and toolStripSeparator4 in the
            // grid's menu; a missing name yields null from the string indexer.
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
            // ShowDialog returns only when the editor closes, so the reload below always follows
            // the user's work in it.
            new table_7_Add( this, RowEditorState.Insert ).ShowDialog( Sets.GlobSet.CMFC.TheForm );

            this.Fires_cmplx.MainDataGrid.ExecFillQuery( false );

            // OK is reported to the grid no matter which button closed the editor.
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
            table_7_Add editForm = new table_7_Add( this, RowEditorState.Edit ) { Icon = System.Drawing.Icon.FromHandle( Common.MediaResource.MediaResource.edit.GetHicon() ) };
            // The alias must equal the designer's AliaseName of table_7, so the editor works on
            // the same alias the grid shows.
            editForm.FireEditor.RECI.EditAliase = "table_7";
            // This requires a current row with a non-null id cell; that value's text is passed as
            // the key to load.
            editForm.FireEditor.LoadValsByID( this.Fires_cmplx.MainDataGrid.CurrentRow.Cells[ "id" ].Value.ToString() );
            // Set after loading, so the editor is always in Edit state when it appears, regardless
            // of the load.
            editForm.FireEditor.RECI.EditState = RowEditorState.Edit;
            editForm.Text = this.Text;
            editForm.ShowDialog( Sets.GlobSet.CMFC.TheForm );
            this.Fires_cmplx.MainDataGrid.ExecFillQuery( false );
        }

        /// <summary>
        /// Вызов помощи по форме.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="hlpevent">Обрабатываемое событие.</param>
        private void table_7_HelpRequested( object sender, HelpEventArgs hlpevent )
        {
            // Shows the menu_data.htm topic of Help.chm, the same topic the other table forms use.
            Help.ShowHelp( this, "Help.chm", "menu_data.htm" );
        }
    }
}
