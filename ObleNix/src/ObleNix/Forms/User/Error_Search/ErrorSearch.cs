/*
 * Shows a data-check control under a filter bar. The constructor names the filter, loads the
 * control from it, and afterwards reloads the control whenever the filter changes while the
 * control is visible. Preview requests from the control are passed on through the form's
 * OnPreviewItem event. That event's built-in handler opens a view-only row editor for the item.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Common;
using Common.Filter;
using Common.Forms;
using Interfaces;

namespace ObleNix.Forms.User.Error_Search
{
    /// <summary>
    /// Класс формы проверки на ошибки
    /// </summary>
    public class ErrorSearch : SimpleForm
    {
        private IContainer components;

        private ControlData controlData1;

        /// <summary>
        /// Событие просмотра
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly")]
        public event SimpleTemplateTripple<string, string, string> OnPreviewItem;

        public ErrorSearch()
        {
            DoLoadSL = false;
            // Subscribed first, so the default viewer runs before any handler that callers add
            // later.
            OnPreviewItem += ErrorSearch_OnPreviewItem;
            // Must run before the next lines, because it creates controlData1.
            InitializeComponent();

            filterBarComp.FilterName = "error1";
            filterBarComp.BFC.FilterChanged += BfcFilterChanged;

            controlData1.OnPreviewItem += ControlData1OnPreviewItem;

            // The first load happens regardless of visibility.
            controlData1.LoadData(filterBarComp.BFC);
        }

        private void ControlData1OnPreviewItem(string p1, string p2, string p3)
        {
            if (OnPreviewItem != null)
                OnPreviewItem(p1, p2, p3);
        }

        private void BfcFilterChanged(object sender, FilterChangeSourceEnum filterChangeSource, string whereClause)
        {
            // A hidden control keeps its previous data until it is visible for a later filter
            // change.
            if (controlData1.Visible)
                controlData1.LoadData(filterBarComp.BFC);
        }
        /// <summary>
        /// Проверить - были ли найдены ошибки
        /// </summary>
        /// <returns></returns>
        public bool CheckErrors()
        {
            // Reflects the control's most recent load.
            return controlData1.ErrorsCheck;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        static private void ErrorSearch_OnPreviewItem(string p1, string p2, string p3)
        {
            // The first argument selects View mode, so nothing is edited.
            RowEditForm frm = new RowEditForm(CommonEnums.RowEditorState.View, null);
            // The alias has to be set before values are loaded by the ID in p2, and these values
            // are then bound. p3 becomes the window caption.
            frm.MainEditor.RECI.EditAliase = p1;
            frm.MainEditor.LoadValsByID(p2);
            frm.MainEditor.Associate(frm.MainEditor.RECI.MyVals);
            frm.Text = p3;
            frm.SizeToEditor();
            // Modal, so this handler blocks until the viewer closes.
            frm.ShowDialog();
        }

        private void controlData1_Load(object sender, EventArgs e)
        {

        }

        private void filterBarComp_Load(object sender, EventArgs e)
        {

        }

        private void ErrorSearch_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Help.ShowHelp(this, "Help.chm", @"errorsearch.htm");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorSearch));
            this.controlData1 = new ObleNix.Forms.User.Error_Search.ControlData();
            this.SuspendLayout();
            // 
            // filterBarComp
            // 
            this.filterBarComp.Size = new System.Drawing.Size(855, 25);
            this.filterBarComp.Load += new System.EventHandler(this.filterBarComp_Load);
            // 
            // controlData1
            // 
            this.controlData1.BackColor = System.Drawing.SystemColors.Control;
            this.controlData1.Location = new System.Drawing.Point(7, 37);
            this.controlData1.Name = "controlData1";
            this.controlData1.Size = new System.Drawing.Size(834, 310);
            this.controlData1.TabIndex = 2;
            this.controlData1.Load += new System.EventHandler(this.controlData1_Load);
            // 
            // ErrorSearch
            // 
            this.AllowEndUserDocking = false;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(855, 361);
            this.Controls.Add(this.controlData1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ErrorSearch";
            this.TabText = "ErrorSearch";
            this.Text = "Проверка данных на несоответствие";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ErrorSearch_HelpRequested);
            this.Controls.SetChildIndex(this.controlData1, 0);
            this.Controls.SetChildIndex(this.filterBarComp, 0);
            this.ResumeLayout(false);

        }
    }
}
