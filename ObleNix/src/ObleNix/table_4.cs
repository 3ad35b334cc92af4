/*
 * Shows one record table in a MyDataGridComplex whose add and edit actions open modal table_4_Add
 * editors, with copy and paste hidden from the context menu. A Load handler, subscribed in
 * InitializeComponent, replaces the inherited filter parameters with a new FilterParameterStorer,
 * fills the grid and focuses it. The edit path loads the current row by its "id" and sets no extra
 * fields. Both dialog paths refill the grid after the editor closes, and F1 opens this table's own
 * help page.
 */
using System;
using TorsalinLoader = Torsalin.Common;
using Common;
using Common.Forms;
using Common.Filter;
using static Interfaces.CommonEnums;
using ObleNix.Forms.User;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Sets;

namespace ObleNix
{
    //Таблица 4: Показатели пожароопасного сезона
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class table_4 : SimpleForm
    {
        private IContainer components;
        /// <summary>
        /// Grid complex whose AliaseName "table_4" matches the alias the edit path assigns to the
        /// editor.
        /// </summary>
        private MyDataGridComplex Fires_cmplx;

        public table_4()
        {
            // Creates Fires_cmplx, which every following line dereferences.
            this.InitializeComponent();
            // Refresh after add, edit, copy or paste; both handlers below also refill explicitly
            // once their dialog closes.
            this.Fires_cmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.OnAddEditCopyPaste;

            // Both handlers take over add and edit from the grid's built-in handling.
            this.Fires_cmplx.MainDataGrid.OnCustomAdd += MainDataGrid_OnCustomAdd;
            this.Fires_cmplx.MainDataGrid.OnCustomEdit += this.MainDataGrid_OnCustomEdit;
            // The copy, paste and preceding separator menu items are hidden together so no orphan
            // divider remains.
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
            this.Fires_cmplx.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;

        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DialogResult MainDataGrid_OnCustomAdd(object sender, MyValCollection e)
        {
            // Modal call: the grid refill runs only after the editor closes, even on cancel, and
            // OK is always reported.
            new table_4_Add(this, RowEditorState.Add).ShowDialog(GlobSet.CMFC.TheForm);
            // Reloads the grid so rows saved in the dialog appear.
            this.Fires_cmplx.MainDataGrid.ExecFillQuery(false);
            return DialogResult.OK;
        }
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void MainDataGrid_OnCustomEdit(object sender, MyValCollection e)
        {
            // Unlike table_1, no "cur" or "prev" fields are touched, so every value comes from the
            // loaded row.
            table_4_Add F = new table_4_Add(this, RowEditorState.Edit);
            F.Icon = Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon());
            // Uses the same alias as the grid, and is set before the row's values are loaded.
            F.FireEditor.RECI.EditAliase = "table_4";
            // The current row must exist and carry an "id" cell, otherwise this throws before the
            // editor opens.
            F.FireEditor.LoadValsByID(this.Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());
            // Edit state is reapplied after LoadValsByID so the editor opens in Edit mode.
            F.FireEditor.RECI.EditState = RowEditorState.Edit;

            // The dialog reuses the form's title.
            F.Text = this.Text;
            F.ShowDialog(GlobSet.CMFC.TheForm);
            // Refill after the modal editor returns, whatever the user chose.
            this.Fires_cmplx.MainDataGrid.ExecFillQuery(false);
        }
        
        /// <summary>
        /// A fresh FilterParameterStorer is created before the first fill so the query starts with
        /// new filter parameters. No subscription to this handler appears in InitializeComponent.
        /// </summary>
        private void table_1_Load(object sender, EventArgs e)
        {
            // Runs from the form's Load event, wired in InitializeComponent, so fresh filter
            // parameters exist before the first fill. The fill here is called on the complex
            // itself, not on MainDataGrid.
            FilterParametersStorer = new FilterParameterStorer();
            Fires_cmplx.ExecFillQuery(false);
            // Gives the grid keyboard focus once it has data.
            Fires_cmplx.MainDataGrid.Focus();
        }

        private void table_4_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Opens the table_4.htm topic instead of the shared menu_data.htm page.
            Help.ShowHelp(this, "Help.chm", "table_4.htm");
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
        /// BeginInit and EndInit around the property setup let the complex defer its initialization
        /// until all values are assigned. SplitterDistance 426 plus the 1-pixel splitter, out of
        /// 430, leaves 3 pixels for Panel2.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(table_4));
            this.Fires_cmplx = new Common.MyDataGridComplex();
            this.Fires_cmplx.BeginInit();
            this.Fires_cmplx.SuspendLayout();
            this.SuspendLayout();
            // 
            // filterBarComp
            // 
            this.filterBarComp.Size = new System.Drawing.Size(633, 25);
            // 
            // Fires_cmplx
            // 
            this.Fires_cmplx.AliaseName = "table_4";
            this.Fires_cmplx.CloseOnDoubleClick = false;
            this.Fires_cmplx.CustomExecFillQury = false;
            this.Fires_cmplx.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Fires_cmplx.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.Fires_cmplx.InfoPlaceOrientation = Common.MyDataGridComplex.InfoPlaceOrientationEnum.AsTitle;
            this.Fires_cmplx.IsClosedByDoubleClick = false;
            this.Fires_cmplx.IsSplitterFixed = true;
            this.Fires_cmplx.Location = new System.Drawing.Point(0, 0);
            this.Fires_cmplx.Name = "Fires_cmplx";
            this.Fires_cmplx.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.Fires_cmplx.Panel2MinSize = 0;
            this.Fires_cmplx.ReadOnly = false;
            this.Fires_cmplx.ReqKey = null;
            this.Fires_cmplx.ReqType = Common.MyColumnTypes.StringU;
            this.Fires_cmplx.ShowCaption = true;
            this.Fires_cmplx.ShowColumnsSelector = true;
            this.Fires_cmplx.Size = new System.Drawing.Size(633, 430);
            this.Fires_cmplx.SplitterDistance = 426;
            this.Fires_cmplx.SplitterWidth = 1;
            this.Fires_cmplx.TabIndex = 0;
            // 
            // table_4
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(633, 430);
            this.Controls.Add(this.Fires_cmplx);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "table_4";
            this.TabText = "Таблица 4: Показатели пожароопасного сезона";
            this.Text = "Таблица 4: Показатели пожароопасного сезона";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.table_4_HelpRequested);
            this.Load += new System.EventHandler(this.table_1_Load);
            this.Controls.SetChildIndex(this.Fires_cmplx, 0);
            this.Controls.SetChildIndex(this.filterBarComp, 0);
            this.Fires_cmplx.EndInit();
            this.Fires_cmplx.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
