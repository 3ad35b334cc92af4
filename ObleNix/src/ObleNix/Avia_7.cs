/*
 * Shows the avia_7 records in a filtered grid inside a form set to modal mode, and hands the
 * grid's add and edit commands to Avia_7_Add dialogs. The constructor builds the controls,
 * attaches handlers for the grid's custom add and edit events and hides the copy and paste menu
 * entries. Load resets filter state and fills the grid. Each dialog close triggers a fresh query
 * so the list stays current.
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
    public class Avia_7 : SimpleForm
    {
        private IContainer components;
        private MyDataGridComplex Fires_cmplx;

        public Avia_7()
        {
            // Fires_cmplx is created here, so the grid setup below depends on this call running
            // first.
            this.InitializeComponent();
            this.Fires_cmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.ForceRefreshDataGridView;
            this.Fires_cmplx.MainDataGrid.OnCustomAdd += new DelegateOnAdd(this.MainDataGrid_OnCustomAdd);
            this.Fires_cmplx.MainDataGrid.OnCustomEdit += new DelegateOnCopy(this.MainDataGrid_OnCustomEdit);
            // Items are found by name, so the grid's context menu must contain each of these
            // names.
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DialogResult MainDataGrid_OnCustomAdd(object sender, MyValCollection e)
        {
            // ShowDialog returns only after the insert dialog closes, so the grid is refilled
            // afterwards. OK is returned whatever the user chose.
            new Avia_7_Add(this, Interfaces.CommonEnums.RowEditorState.Insert).ShowDialog(Sets.GlobSet.CMFC.TheForm);
            this.Fires_cmplx.MainDataGrid.ExecFillQuery(false);
            return DialogResult.OK;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void MainDataGrid_OnCustomEdit(object sender, MyValCollection e)
        {
            // This opens an editor for the grid's current row. CurrentRow and its id cell must not
            // be null, because the id's string form selects the record to load.
            Avia_7_Add add = new Avia_7_Add(this, Interfaces.CommonEnums.RowEditorState.Update);
            add.Icon = Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon());
            // This alias matches the grid's AliaseName "avia_7".
            add.FireEditor.RECI.EditAliase = "avia_7";
            add.FireEditor.LoadValsByID(this.Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());
            add.FireEditor.RECI.EditState = Interfaces.CommonEnums.RowEditorState.Update;
            add.Text = this.Text;
            add.ShowDialog(Sets.GlobSet.CMFC.TheForm);
            // The grid is refilled after the edit dialog closes, whether or not a change was
            // saved.
            this.Fires_cmplx.MainDataGrid.ExecFillQuery(false);
        }

        private void Avia_7_Load(object sender, EventArgs e)
        {
            // A new filter storer replaces any previous one before the initial fill query, and the
            // grid then takes focus.
            this.FilterParametersStorer = new FilterParameterStorer();
            this.Fires_cmplx.ExecFillQuery(false);
            this.Fires_cmplx.MainDataGrid.Focus();
        }

        private void Avia_7_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // F1 on this form opens the avia_7.htm topic of Help.chm.
            Help.ShowHelp(this, "Help.chm", "avia_7.htm");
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
        /// splitter at 0x232 = 562. Panel2 keeps 566 - 562 - 1 = 3 pixels. The inherited filter bar
        /// is sized 792 by 25. This form also sets ModalMode to true. The two SetChildIndex calls
        /// end with filterBarComp at z-order index 0 and Fires_cmplx at index 1.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Avia_7));
            this.Fires_cmplx = new MyDataGridComplex();
            this.Fires_cmplx.SuspendLayout();
            base.SuspendLayout();
            this.filterBarComp.Size = new System.Drawing.Size(792, 0x19);
            this.Fires_cmplx.AliaseName = "avia_7";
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
            base.ModalMode = true;
            base.Name = "Avia_7";
            base.TabText = "Форма 7-авиа: Сведения о распределении лесных и тундровых пожаров, обнаруженных пилотируемой авиацией, по площади ликвидации и времени, затраченному на их тушение";
            this.Text = "Форма 7-авиа: Сведения о распределении лесных и тундровых пожаров, обнаруженных пилотируемой авиацией, по площади ликвидации и времени, затраченному на их тушение";
            this.HelpRequested += new HelpEventHandler(this.Avia_7_HelpRequested);
            base.Load += new EventHandler(this.Avia_7_Load);
            base.Controls.SetChildIndex(this.Fires_cmplx, 0);
            base.Controls.SetChildIndex(this.filterBarComp, 0);
            this.Fires_cmplx.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
