/*
 * Lists the avia_8 records in a filtered grid and sends the grid's add and edit commands to modal
 * Avia_8_Add dialogs over Sets.GlobSet.CMFC.TheForm. The constructor creates the controls,
 * subscribes to the grid's custom add and edit events and hides the copy and paste menu items. The
 * Load handler, named Avia_7_Load, resets filter state and runs the first fill. The grid is
 * requeried after every dialog closes.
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
    public class Avia_8 : SimpleForm
    {
        private IContainer components;
        private MyDataGridComplex Fires_cmplx;

        public Avia_8()
        {
            // The grid setup below uses Fires_cmplx, which this call creates, so it must run
            // first.
            this.InitializeComponent();
            this.Fires_cmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.ForceRefreshDataGridView;
            this.Fires_cmplx.MainDataGrid.OnCustomAdd += new DelegateOnAdd(this.MainDataGrid_OnCustomAdd);
            this.Fires_cmplx.MainDataGrid.OnCustomEdit += new DelegateOnCopy(this.MainDataGrid_OnCustomEdit);
            // Each item is fetched by name, so these names must exist in the grid's context menu.
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DialogResult MainDataGrid_OnCustomAdd(object sender, MyValCollection e)
        {
            // The call blocks until the insert dialog closes, and the grid is then refilled. OK is
            // returned regardless of the dialog's outcome.
            new Avia_8_Add(this, Interfaces.CommonEnums.RowEditorState.Insert).ShowDialog(Sets.GlobSet.CMFC.TheForm);
            this.Fires_cmplx.MainDataGrid.ExecFillQuery(false);
            return DialogResult.OK;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void MainDataGrid_OnCustomEdit(object sender, MyValCollection e)
        {
            // This edits the current grid row, which must be non-null and have a non-null id cell,
            // since the id is converted to a string for loading.
            Avia_8_Add add = new Avia_8_Add(this, Interfaces.CommonEnums.RowEditorState.Update);
            add.Icon = Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon());
            // This is the same alias as the grid's AliaseName "avia_8".
            add.FireEditor.RECI.EditAliase = "avia_8";
            add.FireEditor.LoadValsByID(this.Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());
            add.FireEditor.RECI.EditState = Interfaces.CommonEnums.RowEditorState.Update;
            add.Text = this.Text;
            add.ShowDialog(Sets.GlobSet.CMFC.TheForm);
            // The list is refilled once the editor closes, even if it was cancelled.
            this.Fires_cmplx.MainDataGrid.ExecFillQuery(false);
        }

        private void Avia_7_Load(object sender, EventArgs e)
        {
            // The filter storer is replaced with a fresh one before the first fill query, and
            // focus then goes to the grid.
            this.FilterParametersStorer = new FilterParameterStorer();
            this.Fires_cmplx.ExecFillQuery(false);
            this.Fires_cmplx.MainDataGrid.Focus();
        }

        private void Avia_8_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // F1 on this form opens the avia_8.htm topic of Help.chm.
            Help.ShowHelp(this, "Help.chm", "avia_8.htm");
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
        /// The grid fills a 792 by 566 (0x236) client area, split horizontally with a fixed 1-pixel
        /// splitter at 0x232 = 562, leaving Panel2 566 - 562 - 1 = 3 pixels. The inherited filter
        /// bar is 792 by 25. After the two SetChildIndex calls, filterBarComp is at z-order index 0
        /// and Fires_cmplx follows it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Avia_8));
            this.Fires_cmplx = new MyDataGridComplex();
            this.Fires_cmplx.SuspendLayout();
            base.SuspendLayout();
            this.filterBarComp.Size = new System.Drawing.Size(792, 0x19);
            this.Fires_cmplx.AliaseName = "avia_8";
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
            this.Fires_cmplx.Size = new System.Drawing.Size(792, 0x236);
            this.Fires_cmplx.SplitterDistance = 0x232;
            this.Fires_cmplx.SplitterWidth = 1;
            this.Fires_cmplx.TabIndex = 0;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(792, 0x236);
            base.Controls.Add(this.Fires_cmplx);
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.Name = "Avia_8";
            base.TabText = "Форма 8-авиа: Сведения о работе парашютной и десантно-пожарной службы по тушению лесных пожаров";
            this.Text = "Форма 8-авиа: Сведения о работе парашютной и десантно-пожарной службы по тушению лесных пожаров";
            this.HelpRequested += new HelpEventHandler(this.Avia_8_HelpRequested);
            base.Load += new EventHandler(this.Avia_7_Load);
            base.Controls.SetChildIndex(this.Fires_cmplx, 0);
            base.Controls.SetChildIndex(this.filterBarComp, 0);
            this.Fires_cmplx.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
