/*
 * Shows the KeyYearIndicators records in a MyDataGridComplex that fills the form beneath the
 * inherited filter bar. Adding and editing open KeyYearIndicators_Add modally over
 * GlobSet.CMFC.TheForm. In edit mode the dialog is first loaded with the current row's id. The
 * grid is filled again after every dialog, whatever its result. Copy, Paste and their separator
 * are removed from the grid's context menu.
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
    /// Грид основных показателей года, редактор KeyYearIndicators_Add.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class KeyYearIndicators : SimpleForm
    {
        private IContainer components;
        private MyDataGridComplex Fires_cmplx;

        public KeyYearIndicators()
        {
            InitializeComponent();
            // Fires_cmplx only exists after InitializeComponent, so these settings must follow it.
            Fires_cmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.RefreshData;
            Fires_cmplx.MainDataGrid.OnCustomAdd += MainDataGrid_OnCustomAdd;
            Fires_cmplx.MainDataGrid.OnCustomEdit += MainDataGrid_OnCustomEdit;
            // The menu items are found by name. A missing name yields null, and setting Visible
            // then throws.
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DialogResult MainDataGrid_OnCustomAdd(object sender, MyValCollection e)
        {
            // The dialog's result is ignored: the grid reloads and OK is returned even after a
            // cancel.
            new KeyYearIndicators_Add(this, CommonEnums.RowEditorState.Insert).ShowDialog(GlobSet.CMFC.TheForm);
            Fires_cmplx.MainDataGrid.ExecFillQuery(false);
            return DialogResult.OK;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void MainDataGrid_OnCustomEdit(object sender, MyValCollection e)
        {
            // The editor needs a current grid row with a non-null "id" cell, otherwise loading by
            // id throws.
            KeyYearIndicators_Add editor = new KeyYearIndicators_Add(this, CommonEnums.RowEditorState.Edit);
            editor.Icon = Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon());
            // The alias is set to "KeyYearIndicators" before the values are loaded, matching the
            // grid's AliaseName.
            editor.FireEditor.RECI.EditAliase = "KeyYearIndicators";
            editor.FireEditor.LoadValsByID(Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());
            editor.FireEditor.RECI.EditState = CommonEnums.RowEditorState.Edit;
            editor.Text = Text;
            editor.ShowDialog(GlobSet.CMFC.TheForm);
            // The grid is reloaded after the dialog closes so that saved edits show.
            Fires_cmplx.MainDataGrid.ExecFillQuery(false);
        }

        private void KeyYearIndicators_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // This form's help opens the menu_data.htm topic in Help.chm.
            Help.ShowHelp(this, "Help.chm", "menu_data.htm");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Panel2 is fixed, and with SplitterDistance 426 of 430 and a 1-pixel splitter it keeps 3
        /// pixels, giving the grid almost the whole form. The final SetChildIndex calls leave
        /// filterBarComp at index 0 in Controls.
        /// </summary>
        private void InitializeComponent()
        {
            Fires_cmplx = new MyDataGridComplex();
            Fires_cmplx.SuspendLayout();
            SuspendLayout();
            filterBarComp.Size = new Size(768, 25);
            Fires_cmplx.AliaseName = "KeyYearIndicators";
            Fires_cmplx.CloseOnDoubleClick = false;
            Fires_cmplx.CustomExecFillQury = false;
            Fires_cmplx.Dock = DockStyle.Fill;
            Fires_cmplx.FixedPanel = FixedPanel.Panel2;
            Fires_cmplx.IsClosedByDoubleClick = false;
            Fires_cmplx.IsSplitterFixed = true;
            Fires_cmplx.Name = "Fires_cmplx";
            Fires_cmplx.Orientation = Orientation.Horizontal;
            Fires_cmplx.Panel2MinSize = 0;
            Fires_cmplx.ReadOnly = false;
            Fires_cmplx.ShowCaption = true;
            Fires_cmplx.ShowColumnsSelector = true;
            Fires_cmplx.Size = new Size(768, 430);
            Fires_cmplx.SplitterDistance = 426;
            Fires_cmplx.SplitterWidth = 1;
            Fires_cmplx.TabIndex = 0;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(768, 430);
            Controls.Add(Fires_cmplx);
            Name = "KeyYearIndicators";
            TabText = "Основные показатели года";
            Text = "Основные показатели года";
            HelpRequested += KeyYearIndicators_HelpRequested;
            Controls.SetChildIndex(Fires_cmplx, 0);
            Controls.SetChildIndex(filterBarComp, 0);
            Fires_cmplx.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
