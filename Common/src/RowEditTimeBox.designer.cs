using System.Drawing;

namespace Common
{
    public partial class RowEditTimeBox
    {
        private System.ComponentModel.IContainer components = null;

        

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.WhitePnl = new System.Windows.Forms.Panel();
            this.timeEditBox1 = new Common.TimeEditBox();
            this.MainPanel.SuspendLayout();
            this.WhitePnl.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.BackColor = System.Drawing.Color.Silver;
            this.MainPanel.Controls.Add(this.WhitePnl);
            this.MainPanel.Size = new System.Drawing.Size(362, 24);
            // 
            // FieldCaption
            // 

            this.MainPanel.Controls.SetChildIndex(this.FieldCaption, 0);
            this.MainPanel.Controls.SetChildIndex(this.WhitePnl, 0);
            // 
            // WhitePnl
            // 
            this.WhitePnl.BackColor = System.Drawing.Color.White;
            this.WhitePnl.Controls.Add(this.timeEditBox1);
            this.WhitePnl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WhitePnl.Location = new System.Drawing.Point(148, 0);
            this.WhitePnl.Name = "WhitePnl";
            this.WhitePnl.Padding = new System.Windows.Forms.Padding(1);
            this.WhitePnl.Size = new System.Drawing.Size(214, 22);
            this.WhitePnl.TabIndex = 5;
            this.WhitePnl.Click += new System.EventHandler(this.WhitePnl_Click);
            // 
            // timeEditBox1
            // 
            this.timeEditBox1.BackColor = System.Drawing.Color.White;
            this.timeEditBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.timeEditBox1.Location = new System.Drawing.Point(1, 1);
            this.timeEditBox1.Name = "timeEditBox1";
            this.timeEditBox1.Size = new System.Drawing.Size(212, 20);
            this.timeEditBox1.TabIndex = 0;
            // 
            // RowEditTimeBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);

            this.Name = "RowEditTimeBox";
            this.Size = new System.Drawing.Size(362, 24);
            this.Load += new System.EventHandler(this.RowEditTextBox_Load);
            this.MainPanel.ResumeLayout(false);
            this.WhitePnl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel WhitePnl;
        private TimeEditBox timeEditBox1;
    }
}
