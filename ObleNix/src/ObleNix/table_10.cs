/*
 * Shows one data table in a composite grid and sends its add and view actions to a modal
 * table_10_Add editor instead of the grid's built-in editing. The constructor builds the controls,
 * configures the grid and subscribes both custom handlers. Each handler opens the editor over the
 * main application form and runs the grid's fill query again after the dialog closes, so the list
 * shows any saved change. On load, the form replaces its filter storer before the first fill.
 */
using System.Windows.Forms;

namespace ObleNix
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class table_10 : Common.Forms.SimpleForm
    {
        System.ComponentModel.IContainer components;
        /// <summary>
        /// Created in InitializeComponent, so every use must come after that call; its AliaseName
        /// binds it to "table_10".
        /// </summary>
        private Common.MyDataGridComplex Fires_cmplx;
        
        public table_10()
        {
            // Must run first, because it creates Fires_cmplx, which each following line
            // dereferences.
            InitializeComponent();
            Fires_cmplx.MainDataGrid.UpdateMechanism = Common.MyDataGridRefreshMechanism.MyDataGridRefreshMechanism_FullRedraw;
            Fires_cmplx.MainDataGrid.OnCustomAdd += new Common.DelegateOnAdd(MainDataGrid_OnCustomAdd);
            Fires_cmplx.MainDataGrid.OnCustomEdit += new Common.DelegateOnCopy(MainDataGrid_OnCustomEdit);
            // Items are looked up by name, so if the grid's menu renames Copy, Paste or
            // toolStripSeparator4, the indexer returns null and the Visible assignment throws.
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;
        }

        /// <summary>
        /// Ignores the dialog's own result: it always returns OK after refreshing the grid with
        /// ExecFillQuery(false).
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DialogResult MainDataGrid_OnCustomAdd(object sender, Common.MyValCollection e)
        {
            ObleNix.Forms.User.table_10_Add t = new ObleNix.Forms.User.table_10_Add(this, Interfaces.CommonEnums.RowEditorState.Add);
            t.ShowDialog(Sets.GlobSet.CMFC.TheForm);
            Fires_cmplx.MainDataGrid.ExecFillQuery(false);
            return DialogResult.OK;
        }

        /// <summary>
        /// Expects a current row whose id cell holds a value, since ToString is called on it
        /// directly; that id is what LoadValsByID loads into the editor.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void MainDataGrid_OnCustomEdit(object sender, Common.MyValCollection e)
        {
            ObleNix.Forms.User.table_10_Add t = new ObleNix.Forms.User.table_10_Add(this, Interfaces.CommonEnums.RowEditorState.Show);
            t.Icon = System.Drawing.Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon());
            t.FireEditor.RECI.EditAliase = "table_10";
            t.FireEditor.LoadValsByID(Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());
            // EditState is set to Show again after LoadValsByID, so the editor is in Show state
            // when the dialog opens.
            t.FireEditor.RECI.EditState = Interfaces.CommonEnums.RowEditorState.Show;
            t.Text = this.Text;
            t.ShowDialog(Sets.GlobSet.CMFC.TheForm);
            Fires_cmplx.MainDataGrid.ExecFillQuery(false);
        }

        private void table_10_Load(object sender, System.EventArgs e)
        {
            // A fresh storer is assigned before the first fill query, and the grid then takes
            // focus so keyboard input goes to it at once.
            FilterParametersStorer = new Common.Filter.FilterParameterStorer();
            Fires_cmplx.ExecFillQuery(false);
            Fires_cmplx.MainDataGrid.Focus();
        }

        private void table_10_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Help.ShowHelp(this, "Help.chm", "table_10.htm");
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
        /// The later SetChildIndex call wins, leaving filterBarComp at index 0 and Fires_cmplx
        /// right behind it.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(table_10));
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
            this.Fires_cmplx.AliaseName = "table_10";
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
            // table_10
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(633, 430);
            this.Controls.Add(this.Fires_cmplx);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "table_10";
            this.TabText = "Таблица 24: Тушение лесных пожаров с воздуха самолетами-танкерами, вертолетами с В" +
    "СУ-5А";
            this.Text = "Таблица 24: Тушение лесных пожаров с воздуха самолетами-танкерами, вертолетами с В" +
    "СУ-5А";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.table_10_HelpRequested);
            this.Load += new System.EventHandler(this.table_10_Load);
            this.Controls.SetChildIndex(this.Fires_cmplx, 0);
            this.Controls.SetChildIndex(this.filterBarComp, 0);
            ((System.ComponentModel.ISupportInitialize)(this.Fires_cmplx)).EndInit();
            this.Fires_cmplx.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }

}
