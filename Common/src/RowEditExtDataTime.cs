/*
 * Row editor that puts an ExtDataTimeBox, set to date-and-time mode with hours up to 23, into the
 * inherited MainPanel. The editor exposes that box's time and date values.
 */
using System;
using Common;
using System.Windows.Forms;

namespace Common
{
    public class RowEditExtDataTime : RowEdit
    {
        private System.ComponentModel.IContainer components;
        private ExtDataTimeBox extDataTimeBox;

        /// <summary>
        /// Passes straight through to the embedded box, so the value is held only by that control.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public TimeStruct TimeVale
        {
            set { extDataTimeBox.TimeValue = value; }
            get { return extDataTimeBox.TimeValue; }
        }

        [System.ComponentModel.Browsable(true)]
        public DateTime DateValue
        {
            set { extDataTimeBox.DateValue = value; }
            get { return extDataTimeBox.DateValue; }
        }
        public RowEditExtDataTime()
        {
            // Required to support the Windows Forms Designer
            InitializeComponent();

        }

        public override void ClearRecord()
        {
            base.ClearRecord();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when it was created; the embedded box is released
            // through the base class's control disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.extDataTimeBox = new Common.ExtDataTimeBox(false);
            this.MainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.Controls.Add(this.extDataTimeBox);
            this.MainPanel.Controls.SetChildIndex(this.bBottomBorder, 0);
            this.MainPanel.Controls.SetChildIndex(this.FieldCaption, 0);
            this.MainPanel.Controls.SetChildIndex(this.extDataTimeBox, 0);
            // 
            // FieldCaption
            // 
            this.FieldCaption.Location = new System.Drawing.Point(0, 0);
            // 
            // bBottomBorder
            // 
            this.bBottomBorder.Location = new System.Drawing.Point(0, 20);
            this.bBottomBorder.Size = new System.Drawing.Size(420, 2);
            // 
            // extDataTimeBox
            // 
            this.extDataTimeBox.DateValue = new System.DateTime(2008, 4, 23, 0, 0, 0, 0);
            this.extDataTimeBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.extDataTimeBox.Location = new System.Drawing.Point(200, 0);
            this.extDataTimeBox.MaxHoursValue = 23;
            this.extDataTimeBox.Name = "extDataTimeBox";
            this.extDataTimeBox.Size = new System.Drawing.Size(220, 20);
            this.extDataTimeBox.TabIndex = 6;
            this.extDataTimeBox.TimeType = Common.TimeEditType.DateTime;
            //
            //RowEditExtDataTime
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.Name = "RowEditExtDataTime";
            this.MainPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
