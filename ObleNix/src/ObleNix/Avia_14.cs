/*
 * Lists the avia_14 records in a filtered grid and sends the grid's add and edit commands to modal
 * Avia_14_Add dialogs. The constructor builds the controls, hooks the grid's custom add and edit
 * events and hides its copy and paste menu entries. The Load handler then resets filter state and
 * runs the first fill query. After each dialog closes, the grid is queried again so the list shows
 * any change.
 */
namespace ObleNix
{
    using Common;
    using Common.Filter;
    using Common.Forms;
    using ObleNix.Forms.User;
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Windows.Forms;

    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class Avia_14 : SimpleForm
    {
        private IContainer components;
        private MyDataGridComplex Fires_cmplx;

        public Avia_14()
        {
            // This must run first, because the lines below dereference Fires_cmplx, which
            // InitializeComponent creates.
            this.InitializeComponent();
            this.Fires_cmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.ForceRefreshDataGridView;
            this.Fires_cmplx.MainDataGrid.OnCustomAdd += new DelegateOnAdd(this.MainDataGrid_OnCustomAdd);
            this.Fires_cmplx.MainDataGrid.OnCustomEdit += new DelegateOnCopy(this.MainDataGrid_OnCustomEdit);
            // Menu items are looked up by name, so each of these names must exist in the grid's
            // context menu.
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DialogResult MainDataGrid_OnCustomAdd(object sender, MyValCollection e)
        {
            // ShowDialog blocks until the insert dialog closes, so the requery below runs
            // afterwards. The grid is refilled and OK is returned whatever the dialog's result
            // was.
            new Avia_14_Add(this, Interfaces.CommonEnums.RowEditorState.Insert).ShowDialog(Sets.GlobSet.CMFC.TheForm);
            this.Fires_cmplx.MainDataGrid.ExecFillQuery(false);
            return DialogResult.OK;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void MainDataGrid_OnCustomEdit(object sender, MyValCollection e)
        {
            // The current row and its id cell must be non-null, because the id is turned into a
            // string and used to load the record into the editor.
            Avia_14_Add add = new Avia_14_Add(this, Interfaces.CommonEnums.RowEditorState.Update);
            add.Icon = Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon());
            // This alias matches the grid's AliaseName set in InitializeComponent.
            add.FireEditor.RECI.EditAliase = "avia_14";
            add.FireEditor.LoadValsByID(this.Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());
            add.FireEditor.RECI.EditState = Interfaces.CommonEnums.RowEditorState.Update;
            add.Text = this.Text;
            add.ShowDialog(Sets.GlobSet.CMFC.TheForm);
            // The grid is refilled once the modal editor closes, whether or not anything was
            // saved.
            this.Fires_cmplx.MainDataGrid.ExecFillQuery(false);
        }

        private void Avia_14_Load(object sender, EventArgs e)
        {
            // A fresh filter storer replaces any earlier one before the first fill query, and
            // focus then moves to the grid.
            this.FilterParametersStorer = new FilterParameterStorer();
            this.Fires_cmplx.ExecFillQuery(false);
            this.Fires_cmplx.MainDataGrid.Focus();
        }

        private void Avia_14_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Help.ShowHelp(this, "Help.chm", "menu_data.htm");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while the grid is configured. It fills a 768 by 430 (0x300 by 430)
        /// client area, split horizontally with a fixed 1-pixel splitter at 426 (0x1aa), so Panel2
        /// gets 430 - 426 - 1 = 3 pixels. The inherited filter bar is sized 768 by 25. The two
        /// SetChildIndex calls leave filterBarComp at z-order index 0 and Fires_cmplx at index 1.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Avia_14));
            this.Fires_cmplx = new MyDataGridComplex();
            this.Fires_cmplx.SuspendLayout();
            base.SuspendLayout();
            this.filterBarComp.Size = new System.Drawing.Size(0x300, 0x19);
            this.Fires_cmplx.AliaseName = "avia_14";
            this.Fires_cmplx.CloseOnDoubleClick = false;
            this.Fires_cmplx.CustomExecFillQury = false;
            this.Fires_cmplx.Dock = DockStyle.Fill;
            this.Fires_cmplx.FixedPanel = FixedPanel.Panel2;
            this.Fires_cmplx.IsClosedByDoubleClick = false;
            this.Fires_cmplx.IsSplitterFixed = true;
            this.Fires_cmplx.Location = new Point(0, 0);
            this.Fires_cmplx.Name = "Fires_cmplx";
            this.Fires_cmplx.Orientation = Orientation.Horizontal;
            this.Fires_cmplx.Panel2MinSize = 0;
            this.Fires_cmplx.ReadOnly = false;
            this.Fires_cmplx.ReqKey = null;
            this.Fires_cmplx.ReqType = MyColumnTypes.None;
            this.Fires_cmplx.ShowCaption = true;
            this.Fires_cmplx.ShowColumnsSelector = true;
            this.Fires_cmplx.Size = new System.Drawing.Size(0x300, 430);
            this.Fires_cmplx.SplitterDistance = 0x1aa;
            this.Fires_cmplx.SplitterWidth = 1;
            this.Fires_cmplx.TabIndex = 0;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(0x300, 430);
            base.Controls.Add(this.Fires_cmplx);
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.Name = "Avia_14";
            base.TabText = "Форма 14-авиа: Список летного состава";
            this.Text = "Форма 14-авиа: Список летного состава";
            this.HelpRequested += new HelpEventHandler(this.Avia_14_HelpRequested);
            base.Load += new EventHandler(this.Avia_14_Load);
            base.Controls.SetChildIndex(this.Fires_cmplx, 0);
            base.Controls.SetChildIndex(this.filterBarComp, 0);
            this.Fires_cmplx.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
