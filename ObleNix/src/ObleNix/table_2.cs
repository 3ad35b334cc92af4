/*
 * Lists the table_2 rows in a composite grid and handles adding and viewing through a modal
 * table_2_Add dialog. The constructor must build the controls before it switches the grid to full
 * redraw, hooks the custom add and edit delegates and hides the copy and paste menu entries. Both
 * handlers show the dialog owned by the main application form and then run the grid's fill query
 * again. Loading the form resets its filter storer, fills the grid and focuses it.
 */
using System.Windows.Forms;

namespace ObleNix
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class table_2 : Common.Forms.SimpleForm
    {
        System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds the whole data view of the form; it is null until InitializeComponent runs.
        /// </summary>
        private Common.MyDataGridComplex Fires_cmplx;
        
        public table_2()
        {
            InitializeComponent();
            Fires_cmplx.MainDataGrid.UpdateMechanism = Common.MyDataGridRefreshMechanism.MyDataGridRefreshMechanism_FullRedraw;
            Fires_cmplx.MainDataGrid.OnCustomAdd += new Common.DelegateOnAdd(MainDataGrid_OnCustomAdd);
            Fires_cmplx.MainDataGrid.OnCustomEdit += new Common.DelegateOnCopy(MainDataGrid_OnCustomEdit);
            // Lookup by item name: a name the grid's menu lacks yields null and makes the
            // assignment throw.
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;
        }

        /// <summary>
        /// Opens an empty editor in Add state; the grid is refilled after the dialog closes even if
        /// it was cancelled, and OK is returned in every case.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DialogResult MainDataGrid_OnCustomAdd(object sender, Common.MyValCollection e)
        {
            ObleNix.Forms.User.table_2_Add t = new ObleNix.Forms.User.table_2_Add(this, Interfaces.CommonEnums.RowEditorState.Add);
            t.ShowDialog(Sets.GlobSet.CMFC.TheForm);
            Fires_cmplx.MainDataGrid.ExecFillQuery(false);
            return DialogResult.OK;
        }

        /// <summary>
        /// Reads the id cell of CurrentRow and passes its text to LoadValsByID; a missing row or a
        /// null id value throws before the dialog opens.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void MainDataGrid_OnCustomEdit(object sender, Common.MyValCollection e)
        {
            ObleNix.Forms.User.table_2_Add t = new ObleNix.Forms.User.table_2_Add(this, Interfaces.CommonEnums.RowEditorState.Show);
            t.Icon = System.Drawing.Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon());
            t.FireEditor.RECI.EditAliase = "table_2";
            t.FireEditor.LoadValsByID(Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());
            t.FireEditor.RECI.EditState = Interfaces.CommonEnums.RowEditorState.Show;
            // The dialog takes this form's title, and its icon comes from a handle made from the
            // shared edit bitmap.
            t.Text = this.Text;
            t.ShowDialog(Sets.GlobSet.CMFC.TheForm);
            Fires_cmplx.MainDataGrid.ExecFillQuery(false);
        }

        private void table_2_Load(object sender, System.EventArgs e)
        {
            // Order matters here: the storer is replaced before ExecFillQuery runs, and focus
            // moves to the grid only after it is filled.
            FilterParametersStorer = new Common.Filter.FilterParameterStorer();
            Fires_cmplx.ExecFillQuery(false);
            Fires_cmplx.MainDataGrid.Focus();
        }

        private void table_2_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Help.ShowHelp(this, "Help.chm", "table_2.htm");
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
        /// Unlike table_10, this setup does not wrap Fires_cmplx in BeginInit and EndInit calls;
        /// layout is still suspended until the end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(table_2));
            this.Fires_cmplx = new Common.MyDataGridComplex();
            this.Fires_cmplx.SuspendLayout();
            this.SuspendLayout();
            // 
            // filterBarComp
            // 
            this.filterBarComp.Size = new System.Drawing.Size(633, 25);
            // 
            // Fires_cmplx
            // 
            this.Fires_cmplx.AliaseName = "table_2";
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
            // table_2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(633, 430);
            this.Controls.Add(this.Fires_cmplx);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "table_2";
            this.TabText = "Таблица 3: Сведения о работниках учреждения";
            this.Text = "Таблица 3: Сведения о работниках учреждения";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.table_2_HelpRequested);
            this.Load += new System.EventHandler(this.table_2_Load);
            this.Controls.SetChildIndex(this.Fires_cmplx, 0);
            this.Controls.SetChildIndex(this.filterBarComp, 0);
            this.Fires_cmplx.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }

}
