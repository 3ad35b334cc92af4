namespace Common.Logging.RecDiffLog {
    partial class RecDiffView {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.panel1 = new System.Windows.Forms.Panel();
            this.pnlLoad = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.imgLoading = new System.Windows.Forms.PictureBox();
            this.tblFlow = new Common.Logging.RecDiffLog.MyTablePanel();
            this.scrollBar = new System.Windows.Forms.VScrollBar();
            this.filterBarComponent1 = new Common.Filter.filterBarComp.filterBarComponent();
            this.panel1.SuspendLayout();
            this.pnlLoad.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLoading)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.pnlLoad);
            this.panel1.Controls.Add(this.tblFlow);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(632, 581);
            this.panel1.TabIndex = 2;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // pnlLoad
            // 
            this.pnlLoad.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.pnlLoad.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlLoad.Controls.Add(this.label1);
            this.pnlLoad.Controls.Add(this.imgLoading);
            this.pnlLoad.Location = new System.Drawing.Point(287, 455);
            this.pnlLoad.Name = "pnlLoad";
            this.pnlLoad.Size = new System.Drawing.Size(83, 78);
            this.pnlLoad.TabIndex = 2;
            this.pnlLoad.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 58);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Загрузка...";
            // 
            // imgLoading
            // 
            this.imgLoading.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.imgLoading.Image = global::Common.Properties.Resources.table_refresh;
            this.imgLoading.Location = new System.Drawing.Point(16, 3);
            this.imgLoading.Name = "imgLoading";
            this.imgLoading.Size = new System.Drawing.Size(50, 52);
            this.imgLoading.TabIndex = 1;
            this.imgLoading.TabStop = false;
            // 
            // tblFlow
            // 
            this.tblFlow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tblFlow.Location = new System.Drawing.Point(0, 0);
            this.tblFlow.Name = "tblFlow";
            this.tblFlow.Size = new System.Drawing.Size(629, 439);
            this.tblFlow.TabIndex = 0;
            // 
            // scrollBar
            // 
            this.scrollBar.Dock = System.Windows.Forms.DockStyle.Right;
            this.scrollBar.Location = new System.Drawing.Point(632, 25);
            this.scrollBar.Name = "scrollBar";
            this.scrollBar.Size = new System.Drawing.Size(20, 581);
            this.scrollBar.TabIndex = 4;
            this.scrollBar.Visible = false;
            this.scrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.scrollBar_Scroll);
            // 
            // filterBarComponent1
            // 
            this.filterBarComponent1.BackColor = System.Drawing.Color.Transparent;
            this.filterBarComponent1.Dock = System.Windows.Forms.DockStyle.Top;
            this.filterBarComponent1.FilterName = null;
            this.filterBarComponent1.Location = new System.Drawing.Point(0, 0);
            this.filterBarComponent1.Name = "filterBarComponent1";
            this.filterBarComponent1.Size = new System.Drawing.Size(652, 25);
            this.filterBarComponent1.TabIndex = 1;
            // 
            // RecDiffView
            // 
            this.AutoScroll = true;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.scrollBar);
            this.Controls.Add(this.filterBarComponent1);
            this.Name = "RecDiffView";
            this.Size = new System.Drawing.Size(652, 606);
            this.panel1.ResumeLayout(false);
            this.pnlLoad.ResumeLayout(false);
            this.pnlLoad.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgLoading)).EndInit();
            this.ResumeLayout(false);

        }
        private MyTablePanel tblFlow;
        private Filter.filterBarComp.filterBarComponent filterBarComponent1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.VScrollBar scrollBar;
        private System.Windows.Forms.Panel pnlLoad;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox imgLoading;

        #endregion
    }
}
