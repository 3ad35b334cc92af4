/*
 * Lists the avia_15 records in a filtered grid and routes the grid's add and edit commands to
 * Avia_15_Add dialogs shown modally over Sets.GlobSet.CMFC.TheForm. The constructor creates the
 * controls, subscribes to the grid's custom add and edit events and hides its copy and paste menu
 * items. On Load the filter storer is reset and the grid filled. Every dialog close is followed by
 * a requery of the grid.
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
    public class Avia_15 : SimpleForm
    {
        private IContainer components;
        private MyDataGridComplex Fires_cmplx;

        public Avia_15()
        {
            // This creates Fires_cmplx, which the following lines dereference, so it has to come
            // first.
            this.InitializeComponent();
            this.Fires_cmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.ForceRefreshDataGridView;
            this.Fires_cmplx.MainDataGrid.OnCustomAdd += new DelegateOnAdd(this.MainDataGrid_OnCustomAdd);
            this.Fires_cmplx.MainDataGrid.OnCustomEdit += new DelegateOnCopy(this.MainDataGrid_OnCustomEdit);
            // These lookups use item names, so the context menu must contain items called Copy,
            // Paste and toolStripSeparator4.
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DialogResult MainDataGrid_OnCustomAdd(object sender, MyValCollection e)
        {
            // The call blocks until the insert dialog is closed, and then the list is refilled. OK
            // is returned regardless of how the dialog ended.
            new Avia_15_Add(this, Interfaces.CommonEnums.RowEditorState.Insert).ShowDialog(Sets.GlobSet.CMFC.TheForm);
            this.Fires_cmplx.MainDataGrid.ExecFillQuery(false);
            return DialogResult.OK;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void MainDataGrid_OnCustomEdit(object sender, MyValCollection e)
        {
            // This edits the grid's current row, which must be non-null with a non-null id cell,
            // since that id is passed as a string to LoadValsByID.
            Avia_15_Add add = new Avia_15_Add(this, Interfaces.CommonEnums.RowEditorState.Update);
            add.Icon = Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon());
            // This is the same alias the grid uses as its AliaseName.
            add.FireEditor.RECI.EditAliase = "avia_15";
            add.FireEditor.LoadValsByID(this.Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());
            add.FireEditor.RECI.EditState = Interfaces.CommonEnums.RowEditorState.Update;
            add.Text = this.Text;
            add.ShowDialog(Sets.GlobSet.CMFC.TheForm);
            // The list is requeried after the editor closes, even if nothing was changed.
            this.Fires_cmplx.MainDataGrid.ExecFillQuery(false);
        }

        private void Avia_4_Load(object sender, EventArgs e)
        {
            // The filter storer is replaced with a new one before the first fill query runs, and
            // then the grid receives focus.
            this.FilterParametersStorer = new FilterParameterStorer();
            this.Fires_cmplx.ExecFillQuery(false);
            this.Fires_cmplx.MainDataGrid.Focus();
        }

        private void Avia_15_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // F1 on this form opens the avia_15.htm topic of Help.chm.
            Help.ShowHelp(this, "Help.chm", "avia_15.htm");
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
        /// The grid fills a 768 by 430 client area (0x300 = 768), split horizontally with a fixed
        /// 1-pixel splitter at 0x1aa = 426. That leaves Panel2 with 430 - 426 - 1 = 3 pixels. The
        /// inherited filter bar is 768 by 25 (0x19). After the two SetChildIndex calls,
        /// filterBarComp is at z-order index 0, ahead of Fires_cmplx.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Avia_15));
            this.Fires_cmplx = new MyDataGridComplex();
            this.Fires_cmplx.SuspendLayout();
            base.SuspendLayout();
            this.filterBarComp.Size = new System.Drawing.Size(0x300, 0x19);
            this.Fires_cmplx.AliaseName = "avia_15";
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
            base.Name = "Avia_15";
            base.TabText = "Форма 15-авиа: Работа в зоне контроля";
            this.Text = "Форма 15-авиа: Работа в зоне контроля";
            this.HelpRequested += new HelpEventHandler(this.Avia_15_HelpRequested);
            base.Load += new EventHandler(this.Avia_4_Load);
            base.Controls.SetChildIndex(this.Fires_cmplx, 0);
            base.Controls.SetChildIndex(this.filterBarComp, 0);
            this.Fires_cmplx.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
