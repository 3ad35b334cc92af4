namespace Common.Forms.Master
{
    partial class BaseMasterForm
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Panel
        /// </summary>
        private System.Windows.Forms.Panel pnlMainBox;
        private System.Windows.Forms.Panel pnlTitle;
        private CustomControls.Master.ButtonController btnController;


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlMainBox = new System.Windows.Forms.Panel();
            this.pnlTitle = new System.Windows.Forms.Panel();
            this.btnController = new Common.CustomControls.Master.ButtonController();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // filterBarComp
            // 
            this.filterBarComp.Size = new System.Drawing.Size(936, 25);
            this.filterBarComp.Visible = false;
            // 
            // pnlMainBox
            // 
            this.pnlMainBox.BackColor = System.Drawing.SystemColors.Control;
            this.pnlMainBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMainBox.Location = new System.Drawing.Point(0, 35);
            this.pnlMainBox.Margin = new System.Windows.Forms.Padding(0);
            this.pnlMainBox.Name = "pnlMainBox";
            this.pnlMainBox.Size = new System.Drawing.Size(936, 516);
            this.pnlMainBox.TabIndex = 5;
            // 
            // pnlTitle
            // 
            this.pnlTitle.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.pnlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTitle.Location = new System.Drawing.Point(0, 0);
            this.pnlTitle.Name = "pnlTitle";
            this.pnlTitle.Size = new System.Drawing.Size(936, 35);
            this.pnlTitle.TabIndex = 6;
            // 
            // btnController
            // 
            this.btnController.btnCancelEnabled = true;
            this.btnController.btnFinishEnabled = true;
            this.btnController.btnNextEnabled = true;
            this.btnController.btnNextText = "";
            this.btnController.btnPrevEnabled = true;
            this.btnController.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnController.Location = new System.Drawing.Point(0, 551);
            this.btnController.Margin = new System.Windows.Forms.Padding(0);
            this.btnController.Name = "btnController";
            this.btnController.Size = new System.Drawing.Size(936, 28);
            this.btnController.TabIndex = 7;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1Collapsed = true;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pnlMainBox);
            this.splitContainer1.Panel2.Controls.Add(this.btnController);
            this.splitContainer1.Panel2.Controls.Add(this.pnlTitle);
            this.splitContainer1.Size = new System.Drawing.Size(936, 579);
            this.splitContainer1.SplitterDistance = 240;
            this.splitContainer1.TabIndex = 9;
            // 
            // BaseMasterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(936, 579);
            this.Controls.Add(this.splitContainer1);
            this.MinimumSize = new System.Drawing.Size(0, 0);
            this.Name = "BaseMasterForm";
            TabText = "Мастер построения проектов";
            this.Text = "Мастер построения проектов";
            this.Controls.SetChildIndex(this.splitContainer1, 0);
            this.Controls.SetChildIndex(this.filterBarComp, 0);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.SplitContainer splitContainer1;
        #endregion
    }
}
