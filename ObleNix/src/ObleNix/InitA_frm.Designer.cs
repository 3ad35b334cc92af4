namespace ObleNix
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    partial class InitA_frm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InitA_frm));
            this.aBevel1 = new Common.CustomControls.ABevel();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.OKBtn = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.KBlb = new System.Windows.Forms.Label();
            this.OtdelCheck = new System.Windows.Forms.CheckBox();
            this.KZComboBox = new System.Windows.Forms.ComboBox();
            this.KBComboBox = new System.Windows.Forms.ComboBox();
            this.ImgBox = new System.Windows.Forms.PictureBox();
            this.TextED = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImgBox)).BeginInit();
            this.SuspendLayout();
            // 
            // aBevel1
            // 
            this.aBevel1.Location = new System.Drawing.Point(25, 86);
            this.aBevel1.Name = "aBevel1";
            this.aBevel1.Orient = Common.CustomControls.BevelOrient.Horizontal;
            this.aBevel1.Size = new System.Drawing.Size(280, 8);
            this.aBevel1.TabIndex = 0;
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBtn.AutoEllipsis = true;
            this.CancelBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CancelBtn.Image = ((System.Drawing.Image)(resources.GetObject("CancelBtn.Image")));
            this.CancelBtn.Location = new System.Drawing.Point(232, 374);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(100, 28);
            this.CancelBtn.TabIndex = 0;
            this.CancelBtn.Text = "Отмена";
            this.CancelBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.CancelBtn.UseVisualStyleBackColor = true;
            // 
            // OKBtn
            // 
            this.OKBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OKBtn.AutoEllipsis = true;
            this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.OKBtn.Image = ((System.Drawing.Image)(resources.GetObject("OKBtn.Image")));
            this.OKBtn.Location = new System.Drawing.Point(126, 374);
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.Size = new System.Drawing.Size(100, 28);
            this.OKBtn.TabIndex = 4;
            this.OKBtn.Text = "OK";
            this.OKBtn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.OKBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.OKBtn.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.KBlb);
            this.groupBox1.Controls.Add(this.OtdelCheck);
            this.groupBox1.Controls.Add(this.KZComboBox);
            this.groupBox1.Controls.Add(this.KBComboBox);
            this.groupBox1.Controls.Add(this.ImgBox);
            this.groupBox1.Controls.Add(this.TextED);
            this.groupBox1.Controls.Add(this.aBevel1);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(320, 356);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Параметры:";
            // 
            // KBlb
            // 
            this.KBlb.AutoSize = true;
            this.KBlb.Location = new System.Drawing.Point(24, 107);
            this.KBlb.Name = "KBlb";
            this.KBlb.Size = new System.Drawing.Size(59, 13);
            this.KBlb.TabIndex = 19;
            this.KBlb.Text = "Авиабаза:";
            // 
            // OtdelCheck
            // 
            this.OtdelCheck.AutoSize = true;
            this.OtdelCheck.Location = new System.Drawing.Point(26, 169);
            this.OtdelCheck.Name = "OtdelCheck";
            this.OtdelCheck.Size = new System.Drawing.Size(185, 17);
            this.OtdelCheck.TabIndex = 17;
            this.OtdelCheck.Text = "Авиаотделение или авиазвено:";
            this.OtdelCheck.UseVisualStyleBackColor = true;
            this.OtdelCheck.CheckedChanged += new System.EventHandler(this.OtdelCheck_CheckedChanged);
            // 
            // KZComboBox
            // 
            this.KZComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.KZComboBox.Enabled = false;
            this.KZComboBox.FormattingEnabled = true;
            this.KZComboBox.Location = new System.Drawing.Point(26, 194);
            this.KZComboBox.Name = "KZComboBox";
            this.KZComboBox.Size = new System.Drawing.Size(276, 21);
            this.KZComboBox.TabIndex = 18;
            this.KZComboBox.Enter += new System.EventHandler(this.KZComboBox_Enter);
            this.KZComboBox.Leave += new System.EventHandler(this.KZComboBox_Leave);
            // 
            // KBComboBox
            // 
            this.KBComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.KBComboBox.FormattingEnabled = true;
            this.KBComboBox.Location = new System.Drawing.Point(26, 130);
            this.KBComboBox.Name = "KBComboBox";
            this.KBComboBox.Size = new System.Drawing.Size(276, 21);
            this.KBComboBox.TabIndex = 16;
            this.KBComboBox.SelectedIndexChanged += new System.EventHandler(this.KBComboBox_SelectedIndexChanged);
            // 
            // ImgBox
            // 
            this.ImgBox.Image = ((System.Drawing.Image)(resources.GetObject("ImgBox.Image")));
            this.ImgBox.Location = new System.Drawing.Point(26, 24);
            this.ImgBox.Name = "ImgBox";
            this.ImgBox.Size = new System.Drawing.Size(50, 50);
            this.ImgBox.TabIndex = 15;
            this.ImgBox.TabStop = false;
            // 
            // TextED
            // 
            this.TextED.BackColor = System.Drawing.SystemColors.Control;
            this.TextED.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TextED.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.TextED.ForeColor = System.Drawing.Color.Brown;
            this.TextED.Location = new System.Drawing.Point(102, 24);
            this.TextED.Multiline = true;
            this.TextED.Name = "TextED";
            this.TextED.ReadOnly = true;
            this.TextED.Size = new System.Drawing.Size(200, 55);
            this.TextED.TabIndex = 14;
            this.TextED.TabStop = false;
            this.TextED.Text = "user text";
            // 
            // InitA_frm
            // 
            this.AcceptButton = this.OKBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(344, 414);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OKBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InitA_frm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Принадлежность";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InitA_frm_FormClosing);
            this.Load += new System.EventHandler(this.InitA_frm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImgBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button OKBtn;
        private System.Windows.Forms.Button CancelBtn;
        private Common.CustomControls.ABevel aBevel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.PictureBox ImgBox;
        private System.Windows.Forms.TextBox TextED;
        private System.Windows.Forms.Label KBlb;
        private System.Windows.Forms.CheckBox OtdelCheck;
        private System.Windows.Forms.ComboBox KZComboBox;
        private System.Windows.Forms.ComboBox KBComboBox;
    }
}
