/*
 * Shows the table_8 rows in a composite grid whose add and view commands open a modal table_8_Add
 * editor. The constructor creates the controls first and then sets full redraw, subscribes the
 * custom handlers and hides Copy, Paste and their separator. After each dialog closes, the handler
 * runs the grid's fill query again. No Load handler is wired here, so this class itself neither
 * resets the filter storer nor fills the grid when the form opens.
 */
using System.Windows.Forms;

namespace ObleNix
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class table_8 : Common.Forms.SimpleForm
    {
        System.ComponentModel.IContainer components;
        /// <summary>
        /// Created by InitializeComponent and bound to the "table_8" alias there.
        /// </summary>
        private Common.MyDataGridComplex Fires_cmplx;

        public table_8()
        {
            InitializeComponent();
            Fires_cmplx.MainDataGrid.UpdateMechanism = Common.MyDataGridRefreshMechanism.MyDataGridRefreshMechanism_FullRedraw;
            Fires_cmplx.MainDataGrid.OnCustomAdd += new Common.DelegateOnAdd(MainDataGrid_OnCustomAdd);
            Fires_cmplx.MainDataGrid.OnCustomEdit += new Common.DelegateOnCopy(MainDataGrid_OnCustomEdit);
            // Each item is found by name; if a name is missing, the result is null and setting
            // Visible throws.
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;
        }

        /// <summary>
        /// OK is returned no matter how the Add dialog was closed, once the grid has been refilled.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DialogResult MainDataGrid_OnCustomAdd(object sender, Common.MyValCollection e)
        {
            ObleNix.Forms.User.table_8_Add t = new ObleNix.Forms.User.table_8_Add(this, Interfaces.CommonEnums.RowEditorState.Add);
            t.ShowDialog(Sets.GlobSet.CMFC.TheForm);
            Fires_cmplx.MainDataGrid.ExecFillQuery(false);
            return DialogResult.OK;
        }

        /// <summary>
        /// Needs a current row with a non-null id cell, whose text selects the record that
        /// LoadValsByID loads.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void MainDataGrid_OnCustomEdit(object sender, Common.MyValCollection e)
        {
            ObleNix.Forms.User.table_8_Add t = new ObleNix.Forms.User.table_8_Add(this, Interfaces.CommonEnums.RowEditorState.Show);
            t.Icon = System.Drawing.Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon());
            t.FireEditor.RECI.EditAliase = "table_8";
            t.FireEditor.LoadValsByID(Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());
            // Show is reassigned after loading, so the editor opens in that state.
            t.FireEditor.RECI.EditState = Interfaces.CommonEnums.RowEditorState.Show;
            t.Text = this.Text;
            t.ShowDialog(Sets.GlobSet.CMFC.TheForm);
            Fires_cmplx.MainDataGrid.ExecFillQuery(false);
        }

        private void table_8_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Help opens the general menu_data topic rather than a page named after this table.
            Help.ShowHelp(this, "Help.chm", "menu_data.htm");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Only HelpRequested is subscribed on the form itself; the filter bar is placed at child
        /// index 0, ahead of the grid.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(table_8));
            this.Fires_cmplx = new Common.MyDataGridComplex();
            ((System.ComponentModel.ISupportInitialize)(this.Fires_cmplx)).BeginInit();
            this.Fires_cmplx.SuspendLayout();
            this.SuspendLayout();
            // 
            // filterBarComp
            // 
            this.filterBarComp.Size = new System.Drawing.Size(633, 25);
            // 
            // Fires_cmplx
            // 
            this.Fires_cmplx.AliaseName = "table_8";
            this.Fires_cmplx.CloseOnDoubleClick = false;
            this.Fires_cmplx.CustomExecFillQury = false;
            this.Fires_cmplx.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Fires_cmplx.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.Fires_cmplx.InfoPlaceOrientation = Common.MyDataGridComplex.InfoPlaceOrientationEnum.Horizontal;
            this.Fires_cmplx.IsClosedByDoubleClick = false;
            this.Fires_cmplx.IsSplitterFixed = true;
            this.Fires_cmplx.Location = new System.Drawing.Point(0, 0);
            this.Fires_cmplx.Name = "Fires_cmplx";
            this.Fires_cmplx.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.Fires_cmplx.Panel2MinSize = 0;
            this.Fires_cmplx.ReadOnly = false;
            this.Fires_cmplx.ReqKey = null;
            this.Fires_cmplx.ReqType = Common.MyColumnTypes.MyColumn_UInt;
            this.Fires_cmplx.ShowCaption = true;
            this.Fires_cmplx.ShowColumnsSelector = true;
            this.Fires_cmplx.Size = new System.Drawing.Size(633, 430);
            this.Fires_cmplx.SplitterDistance = 426;
            this.Fires_cmplx.SplitterWidth = 1;
            this.Fires_cmplx.TabIndex = 0;
            // 
            // table_8
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(633, 430);
            this.Controls.Add(this.Fires_cmplx);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "table_8";
            this.TabText = "Таблица 20: Количественные показатели применения пожарно-технических средств ";
            this.Text = "Таблица 20: Количественные показатели применения пожарно-технических средств ";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.table_8_HelpRequested);
            this.Controls.SetChildIndex(this.Fires_cmplx, 0);
            this.Controls.SetChildIndex(this.filterBarComp, 0);
            ((System.ComponentModel.ISupportInitialize)(this.Fires_cmplx)).EndInit();
            this.Fires_cmplx.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }

}
