/*
 * Shows one data table in a grid filling the form below a filter bar, and routes adding and
 * viewing rows to a modal table_6 editor dialog. The constructor builds the layout and then
 * rewires the grid's hooks and context menu. Each dialog handler shows the editor over the main
 * form and then refills the grid, while the Load handler resets filters, runs the first fill and
 * focuses the grid. F1 opens the form's help page.
 */
using System.Windows.Forms;

namespace ObleNix
{
    /// <summary>
    /// The type name must match the alias "table_6" and the help topic "table_6.htm".
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class table_6 : Common.Forms.SimpleForm
    {
        /// <summary>
        /// InitializeComponent never assigns this, so the null check in Dispose skips it.
        /// </summary>
        System.ComponentModel.IContainer components;
        private Common.MyDataGridComplex Fires_cmplx;
        
        public table_6()
        {
            InitializeComponent();
            // This runs after InitializeComponent, because the grid only exists once the designer
            // code has created it.
            Fires_cmplx.MainDataGrid.UpdateMechanism = Common.MyDataGridRefreshMechanism.MyDataGridRefreshMechanism_FullRedraw;
            // Adding and editing go through the table_6 editor dialog, not through in-grid
            // editing.
            Fires_cmplx.MainDataGrid.OnCustomAdd += new Common.DelegateOnAdd(MainDataGrid_OnCustomAdd);
            Fires_cmplx.MainDataGrid.OnCustomEdit += new Common.DelegateOnCopy(MainDataGrid_OnCustomEdit);
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
            // The separator goes with Copy and Paste so no orphan divider remains.
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DialogResult MainDataGrid_OnCustomAdd(object sender, Common.MyValCollection e)
        {
            ObleNix.Forms.User.table_6_Add t = new ObleNix.Forms.User.table_6_Add(this, Interfaces.CommonEnums.RowEditorState.Add);
            t.ShowDialog(Sets.GlobSet.CMFC.TheForm);
            // The grid refills unconditionally after the modal dialog closes, so any saved row
            // shows up.
            Fires_cmplx.MainDataGrid.ExecFillQuery(false);
            // OK is returned even when the dialog was cancelled.
            return DialogResult.OK;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void MainDataGrid_OnCustomEdit(object sender, Common.MyValCollection e)
        {
            // The editor is created in Show state. Its icon, caption and record are filled in here
            // before the dialog opens.
            ObleNix.Forms.User.table_6_Add t = new ObleNix.Forms.User.table_6_Add(this, Interfaces.CommonEnums.RowEditorState.Show);
            t.Icon = System.Drawing.Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon());
            // The alias precedes LoadValsByID so the record is fetched from the table_6 source.
            t.FireEditor.RECI.EditAliase = "table_6";
            // This depends on a current row whose "id" cell is passed to the editor as text.
            t.FireEditor.LoadValsByID(Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());
            // Show state is set again after the load so the editor opens in view mode.
            t.FireEditor.RECI.EditState = Interfaces.CommonEnums.RowEditorState.Show;
            t.Text = this.Text;
            // The dialog is modal, so the refill below waits until the user closes it and then
            // shows any changes saved from the editor.
            t.ShowDialog(Sets.GlobSet.CMFC.TheForm);
            Fires_cmplx.MainDataGrid.ExecFillQuery(false);
        }

        private void table_6_Load(object sender, System.EventArgs e)
        {
            // A fresh filter store is created before the first fill so filtering starts empty.
            FilterParametersStorer = new Common.Filter.FilterParameterStorer();
            // Load runs once, before the form is first shown, so the grid holds data when it
            // appears. Focus then gives keyboard input to the grid.
            Fires_cmplx.ExecFillQuery(false);
            Fires_cmplx.MainDataGrid.Focus();
        }

        private void table_6_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // The help topic name matches the type name and the grid alias, as the class comment
            // requires.
            Help.ShowHelp(this, "Help.chm", "table_6.htm");
        }

        protected override void Dispose(bool disposing)
        {
            // When disposing is false, only the base class cleanup runs and the designer container
            // is left alone.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The grid has a 430-pixel height with the splitter at 426 and 1 pixel wide. That leaves
        /// the fixed bottom panel 3 pixels, so nearly all space goes to the grid.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(table_6));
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
            this.Fires_cmplx.AliaseName = "table_6";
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
            // table_6
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(633, 430);
            this.Controls.Add(this.Fires_cmplx);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "table_6";
            this.TabText = "Таблица 11: Работа ПДПС и ЛПС в зоне лесоавиационных работ (без зоны контроля)";
            this.Text = "Таблица 11: Работа ПДПС и ЛПС в зоне лесоавиационных работ (без зоны контроля)";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.table_6_HelpRequested);
            this.Load += new System.EventHandler(this.table_6_Load);
            this.Controls.SetChildIndex(this.Fires_cmplx, 0);
            this.Controls.SetChildIndex(this.filterBarComp, 0);
            ((System.ComponentModel.ISupportInitialize)(this.Fires_cmplx)).EndInit();
            this.Fires_cmplx.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
