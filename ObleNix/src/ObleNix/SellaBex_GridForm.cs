/*
 * Shows a grid of rows for a table chosen at run time by its alias, and opens an editor of type
 * TEdit to insert or edit a row. The constructor binds the grid to the alias and takes the window
 * caption from the XML table description. The add and edit handlers are attached to the grid's
 * custom add and edit events. Each handler builds a modal TEdit from this form and a
 * RowEditorState, then reloads the grid after the dialog closes. If EditFormElementsChangeHandler
 * is set, it is passed to every editor these handlers create.
 */
namespace ObleNix
{
    using System;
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

    /// <summary>
    /// Грид для МФО.
    /// </summary>
    /// <typeparam name="TEdit">Тип класса для редактирования.</typeparam>
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public partial class SellaBex_GridForm<TEdit> : SimpleForm
        where TEdit : SellaBex_Add
    {
        /// <summary>
        /// Имя класса со свойствами редактирумого элемента.
        /// </summary>
        private string editAliase;

        /// <summary>
        /// Получает или устанавливает делегат EventHandler для элементов вызывающей формы.
        /// </summary>
        public EventHandler EditFormElementsChangeHandler { get; set; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="editAliase">Имя класса со свойствами редактирумого элемента.</param>
        public SellaBex_GridForm(string editAliase)
        {
            // InitializeComponent creates Fires_cmplx, so it must run before every later line that
            // touches the grid.
            this.InitializeComponent();
            // The alias is kept in the field because the edit handler reuses it, so the grid and
            // the editor refer to the same alias.
            this.editAliase = editAliase;
            this.Fires_cmplx.AliaseName = editAliase;
            this.Text = Common.MyXML.XMLTableParser.GetInstance().GetTableCaption(editAliase);
            
            this.Fires_cmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.RefreshData;

            this.Fires_cmplx.MainDataGrid.OnCustomAdd += this.MainDataGrid_OnCustomAdd;
            this.Fires_cmplx.MainDataGrid.OnCustomEdit += this.MainDataGrid_OnCustomEdit;
            // Items are looked up by name. All three names must exist in the grid's context menu,
            // because the string indexer returns null for a missing name and setting Visible on
            // null would throw.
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
            try
            {
                // Activator needs TEdit to have a public constructor taking this form and a
                // RowEditorState. Without one, creation fails at run time with
                // MissingMethodException, which the catch rethrows unchanged.
                TEdit frm = (TEdit)Activator.CreateInstance( typeof( TEdit ), this, RowEditorState.Insert );
                // The handler is attached only if it was assigned before Add is used; a null
                // handler is skipped, so editors opened earlier are not affected by a later
                // assignment.
                if ( this.EditFormElementsChangeHandler != null )
                {
                    frm.AddHandlerToElementChange( this.EditFormElementsChangeHandler );
                }

                // ShowDialog blocks until the editor closes, so the refill below runs only after
                // the user is done with it.
                frm.ShowDialog( GlobSet.CMFC.TheForm );

                this.Fires_cmplx.MainDataGrid.ExecFillQuery( false );
                // OK is returned no matter how the user closed the dialog.
                return DialogResult.OK;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Редактирование.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="e">Передаваемый параметр.</param>
        [SuppressMessage( "Microsoft.Reliability", "CA2000:Dispose objects before losing scope" )]
        private void MainDataGrid_OnCustomEdit( object sender, MyValCollection e )
        {
            // The using block disposes the editor once its dialog returns, because a form shown
            // with ShowDialog is not disposed when it closes.
            using ( TEdit editForm = (TEdit)Activator.CreateInstance( typeof( TEdit ), this, RowEditorState.Edit ) )
            {
                if ( this.EditFormElementsChangeHandler != null )
                {
                    editForm.AddHandlerToElementChange( this.EditFormElementsChangeHandler );
                }

                editForm.Icon = Icon.FromHandle( MediaResource.edit.GetHicon() );
                editForm.FireEditor.RECI.EditAliase = this.editAliase;
                // This needs a current row whose id cell is not null. That value turned to text is
                // the key the editor loads; for example, an id of 42 loads the row with key "42".
                editForm.FireEditor.LoadValsByID( this.Fires_cmplx.MainDataGrid.CurrentRow.Cells[ "id" ].Value.ToString() );
                // EditState is written after the load, so the editor is shown in Edit state
                // whatever LoadValsByID left there.
                editForm.FireEditor.RECI.EditState = RowEditorState.Edit;
                editForm.Text = this.Text;
                editForm.ShowDialog( GlobSet.CMFC.TheForm );
                this.Fires_cmplx.MainDataGrid.ExecFillQuery( false );
            }
        }

        /// <summary>
        /// Вызов помощи по форме.
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие.</param>
        /// <param name="hlpevent">Обрабатываемое событие.</param>
        private void table_7_HelpRequested( object sender, HelpEventArgs hlpevent )
        {
            // Opens the menu_data.htm topic of Help.chm, the same topic the fixed table forms
            // open.
            Help.ShowHelp( this, "Help.chm", "menu_data.htm" );
        }
    }
}
