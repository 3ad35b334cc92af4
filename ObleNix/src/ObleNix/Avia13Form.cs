/*
 * Edits form 13-avia in two linked grids split horizontally: the upper lists avia_13 rows, the
 * lower avia_13_tech rows, and moving the upper current row refills the lower. Adding or editing
 * in either grid opens a modal editor owned by GlobSet.CMFC.TheForm and refills that grid once it
 * closes. Tech editors always receive the id of the upper grid's current row as their parent.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Common;
using Common.Forms;
using Interfaces;
using ObleNix.Forms.User;
using Sets;

namespace ObleNix
{
    /// <summary>
    /// Форма 13-авиа: подразделения (avia_13, редактор Avia_13_Add) и техника выбранного
    /// подразделения (avia_13_tech, редактор Avia_13_tech_Add).
    /// </summary>
    public class Avia13Form : SimpleForm
    {
        private IContainer components;
        private SplitContainer splitContainer;
        /// <summary>
        /// Upper grid of avia_13 rows; its current row is the parent for every operation on
        /// Tech_cmplx.
        /// </summary>
        private MyDataGridComplex Fires_cmplx;
        private MyDataGridComplex Tech_cmplx;

        public Avia13Form()
        {
            InitializeComponent();
            Fires_cmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.RefreshData;
            Fires_cmplx.MainDataGrid.OnCustomAdd += MainDataGrid_OnCustomAdd;
            Fires_cmplx.MainDataGrid.OnCustomEdit += MainDataGrid_OnCustomEdit;
            // Техника - выбранного подразделения (GetParent[id]), как нижний грид DoubleGridForm.
            Fires_cmplx.ActRowIndexChanged += (sender, e) => Tech_cmplx.ExecFillQuery(true);
            Tech_cmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.RefreshData;
            Tech_cmplx.MainDataGrid.OnCustomAdd += TechDataGrid_OnCustomAdd;
            Tech_cmplx.MainDataGrid.OnCustomEdit += TechDataGrid_OnCustomEdit;
            // Copy, Paste and their separator are hidden in both grids. Each key must exist, since
            // the string indexer returns null for an unknown name and the Visible assignment would
            // then throw.
            foreach (var grid in new[] { Fires_cmplx, Tech_cmplx })
            {
                grid.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
                grid.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
                grid.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;
            }
        }

        /// <summary>
        /// Opens the insert editor modally over GlobSet.CMFC.TheForm, then refills the upper grid
        /// and reports OK whatever the editor's outcome.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DialogResult MainDataGrid_OnCustomAdd(object sender, MyValCollection e)
        {
            new Avia_13_Add(this, CommonEnums.RowEditorState.Insert).ShowDialog(GlobSet.CMFC.TheForm);
            Fires_cmplx.MainDataGrid.ExecFillQuery(false);
            return DialogResult.OK;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void MainDataGrid_OnCustomEdit(object sender, MyValCollection e)
        {
            var editor = new Avia_13_Add(this, CommonEnums.RowEditorState.Edit);
            editor.Icon = Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon());
            // The alias is set before the row is loaded by the current id, and the edit state is
            // set after the load.
            editor.FireEditor.RECI.EditAliase = "avia_13";
            editor.FireEditor.LoadValsByID(Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());
            editor.FireEditor.RECI.EditState = CommonEnums.RowEditorState.Edit;
            editor.Text = Text;
            editor.ShowDialog(GlobSet.CMFC.TheForm);
            Fires_cmplx.MainDataGrid.ExecFillQuery(false);
        }

        /// <summary>
        /// Техника добавляется к подразделению, выбранному в верхнем гриде.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DialogResult TechDataGrid_OnCustomAdd(object sender, MyValCollection e)
        {
            // With no parent row selected there is nothing to attach tech to, so no editor opens
            // and Cancel is returned.
            if (Fires_cmplx.MainDataGrid.CurrentRow == null)
                return DialogResult.Cancel;
            new Avia_13_tech_Add(Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString(), CommonEnums.RowEditorState.Insert).ShowDialog(GlobSet.CMFC.TheForm);
            Tech_cmplx.MainDataGrid.ExecFillQuery(false);
            return DialogResult.OK;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void TechDataGrid_OnCustomEdit(object sender, MyValCollection e)
        {
            // The editor takes the parent id from the upper grid and loads the row chosen in the
            // lower grid.
            var editor = new Avia_13_tech_Add(Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString(), CommonEnums.RowEditorState.Edit);
            editor.FireEditor.LoadValsByID(Tech_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());
            editor.FireEditor.RECI.EditState = CommonEnums.RowEditorState.Edit;
            editor.ShowDialog(GlobSet.CMFC.TheForm);
            Tech_cmplx.MainDataGrid.ExecFillQuery(false);
        }

        private void Avia13Form_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Wired to HelpRequested in InitializeComponent, so F1 on the form opens this topic.
            Help.ShowHelp(this, "Help.chm", "avia_13.htm");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// filterBarComp is inherited from SimpleForm. The two SetChildIndex calls put it first and
        /// the split container second in z-order, which decides how docked controls share the form.
        /// </summary>
        private void InitializeComponent()
        {
            splitContainer = new SplitContainer();
            Fires_cmplx = new MyDataGridComplex();
            Tech_cmplx = new MyDataGridComplex();
            ((ISupportInitialize)splitContainer).BeginInit();
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            SuspendLayout();
            filterBarComp.Size = new Size(768, 25);
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.Orientation = Orientation.Horizontal;
            splitContainer.Name = "splitContainer";
            splitContainer.Size = new Size(768, 500);
            splitContainer.SplitterDistance = 300;
            splitContainer.Panel1.Controls.Add(Fires_cmplx);
            splitContainer.Panel2.Controls.Add(Tech_cmplx);
            Fires_cmplx.AliaseName = "avia_13";
            Fires_cmplx.Dock = DockStyle.Fill;
            Fires_cmplx.Name = "Fires_cmplx";
            Fires_cmplx.ReadOnly = false;
            Fires_cmplx.ShowCaption = true;
            Tech_cmplx.AliaseName = "avia_13_tech";
            Tech_cmplx.Dock = DockStyle.Fill;
            Tech_cmplx.Name = "Tech_cmplx";
            Tech_cmplx.ReadOnly = false;
            Tech_cmplx.ShowCaption = true;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(768, 500);
            Controls.Add(splitContainer);
            Name = "Avia13Form";
            TabText = "Форма 13-авиа: Сведения о работе подразделений";
            Text = "Форма 13-авиа: Сведения о работе подразделений";
            HelpRequested += Avia13Form_HelpRequested;
            Controls.SetChildIndex(splitContainer, 0);
            Controls.SetChildIndex(filterBarComp, 0);
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer).EndInit();
            splitContainer.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
