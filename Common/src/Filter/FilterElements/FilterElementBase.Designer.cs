namespace Common.Filter.FilterElements
{
    partial class FilterElementBase
    {
        private System.ComponentModel.IContainer components = null;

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
            this.pnlCtrls = new System.Windows.Forms.Panel();
            this.pnlSep = new System.Windows.Forms.Panel();
            this.cbx_UseIt = new System.Windows.Forms.CheckBox();
            this.lblCaption = new Common.CustomControls.TranspLabel();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // pnlCtrls
            // 
            this.pnlCtrls.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlCtrls.Location = new System.Drawing.Point(137, 0);
            this.pnlCtrls.Name = "pnlCtrls";
            this.pnlCtrls.Size = new System.Drawing.Size(195, 21);
            this.pnlCtrls.TabIndex = 1;
            // 
            // pnlSep
            // 
            this.pnlSep.BackgroundImage = Common.Properties.Resources._SepImg;
            this.pnlSep.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pnlSep.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlSep.Location = new System.Drawing.Point(332, 0);
            this.pnlSep.Name = "pnlSep";
            this.pnlSep.Size = new System.Drawing.Size(10, 21);
            this.pnlSep.TabIndex = 2;
            this.pnlSep.Visible = false;
            // 
            // cbx_UseIt
            // 
            this.cbx_UseIt.AutoSize = true;
            this.cbx_UseIt.Checked = true;
            this.cbx_UseIt.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbx_UseIt.Dock = System.Windows.Forms.DockStyle.Left;
            this.cbx_UseIt.Location = new System.Drawing.Point(3, 0);
            this.cbx_UseIt.Name = "cbx_UseIt";
            this.cbx_UseIt.Size = new System.Drawing.Size(15, 21);
            this.cbx_UseIt.TabIndex = 3;
            this.cbx_UseIt.UseVisualStyleBackColor = true;
            this.cbx_UseIt.CheckedChanged += new System.EventHandler(this.cbx_UseIt_CheckedChanged);
            // 
            // lblCaption
            // 
            this.lblCaption.AutoSizeByText = true;
            this.lblCaption.Location = new System.Drawing.Point(3, 3);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(39, 15);
            this.lblCaption.TabIndex = 0;
            this.lblCaption.Text = "label1";
            this.lblCaption.TextAlign = System.Drawing.StringAlignment.Near;
            // 
            // linkLabel
            // 
            this.linkLabel.AutoSize = true;
            this.linkLabel.Location = new System.Drawing.Point(3, 3);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(39, 15);
            this.linkLabel.TabIndex = 0;
            this.linkLabel.Text = "linkLabel1";
            this.linkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FilterElementBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbx_UseIt);
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.linkLabel);
            this.Controls.Add(this.pnlCtrls);
            this.Controls.Add(this.pnlSep);
            this.Name = "FilterElementBase";
            this.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.Size = new System.Drawing.Size(342, 21);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public Common.CustomControls.TranspLabel lblCaption;
        public System.Windows.Forms.LinkLabel linkLabel;
        public System.Windows.Forms.Panel pnlCtrls;
        public System.Windows.Forms.Panel pnlSep;
        private System.Windows.Forms.CheckBox cbx_UseIt;
    }
}
