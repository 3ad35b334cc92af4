namespace ObleNix.Forms.User
{
    partial class Avia_13_tech_Add
    {
        private System.ComponentModel.IContainer components = null;
        
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox Errors;
        public System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.Button SaveBtn;
        private System.Windows.Forms.Panel RowEditorContainer;
        public Common.RowEditor FireEditor;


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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Avia_13_tech_Add));
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.Errors = new System.Windows.Forms.ListBox();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.SaveBtn = new System.Windows.Forms.Button();
            this.RowEditorContainer = new System.Windows.Forms.Panel();
            this.FireEditor = new Common.RowEditor();
            this.panel1.SuspendLayout();
            this.RowEditorContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(7, 231);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(355, 23);
            this.panel1.TabIndex = 15;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(3, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(128, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Логический контроль";
            // 
            // Errors
            // 
            this.Errors.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Errors.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Errors.FormattingEnabled = true;
            this.Errors.ItemHeight = 14;
            this.Errors.Location = new System.Drawing.Point(7, 253);
            this.Errors.Name = "Errors";
            this.Errors.Size = new System.Drawing.Size(355, 172);
            this.Errors.TabIndex = 14;
            this.Errors.TabStop = false;
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CancelBtn.Image = ((System.Drawing.Image)(resources.GetObject("CancelBtn.Image")));
            this.CancelBtn.Location = new System.Drawing.Point(262, 431);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(100, 27);
            this.CancelBtn.TabIndex = 13;
            this.CancelBtn.Tag = "           ";
            this.CancelBtn.Text = "Отмена";
            this.CancelBtn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.CancelBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // SaveBtn
            // 
            this.SaveBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.SaveBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SaveBtn.Image = ((System.Drawing.Image)(resources.GetObject("SaveBtn.Image")));
            this.SaveBtn.Location = new System.Drawing.Point(156, 431);
            this.SaveBtn.Name = "SaveBtn";
            this.SaveBtn.Size = new System.Drawing.Size(100, 27);
            this.SaveBtn.TabIndex = 12;
            this.SaveBtn.Tag = "           ";
            this.SaveBtn.Text = "Добавить";
            this.SaveBtn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.SaveBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.SaveBtn.UseVisualStyleBackColor = true;
            this.SaveBtn.Click += new System.EventHandler(this.SaveBtn_Click);
            // 
            // RowEditorContainer
            // 
            this.RowEditorContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RowEditorContainer.Controls.Add(this.FireEditor);
            this.RowEditorContainer.Location = new System.Drawing.Point(7, 6);
            this.RowEditorContainer.Name = "RowEditorContainer";
            this.RowEditorContainer.Size = new System.Drawing.Size(355, 219);
            this.RowEditorContainer.TabIndex = 11;
            // 
            // FireEditor
            // 
            this.FireEditor.AutoSize = true;
            this.FireEditor.BackColor = System.Drawing.SystemColors.Control;
            this.FireEditor.Btn_SaveUpdate = null;
            this.FireEditor.ControlWidth = 200;
            this.FireEditor.HasChanges = false;
            this.FireEditor.LabelWidth = 240;
            this.FireEditor.Location = new System.Drawing.Point(0, 0);
            this.FireEditor.Name = "FireEditor";
            this.FireEditor.Padding = new System.Windows.Forms.Padding(1);
            this.FireEditor.Size = new System.Drawing.Size(152, 268);
            this.FireEditor.TabIndex = 9;
            // 
            // Avia_13_tech_Add
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(368, 463);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.Errors);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.SaveBtn);
            this.Controls.Add(this.RowEditorContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Avia_13_tech_Add";
            this.ShowInTaskbar = false;
            this.TabText = "Привлекаемые ВС, машины, механизмы";
            this.Text = "Привлекаемые ВС, машины, механизмы";
            this.Load += new System.EventHandler(this.FireEditor_OnEditorEndLoad);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Avia_13_tech_Add_FormClosing);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Avia_13_tech_Add_HelpRequested);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.RowEditorContainer.ResumeLayout(false);
            this.RowEditorContainer.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
