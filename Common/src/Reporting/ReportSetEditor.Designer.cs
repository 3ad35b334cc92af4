namespace Common.Reporting
{
    partial class ReportSetEditor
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportSetEditor));
            this.reportSetTree = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.удалитьToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.переименоватьToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.создатьНовуюПапкуToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialogImport = new System.Windows.Forms.OpenFileDialog();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.reportSetsLabel = new System.Windows.Forms.Label();
            this.AddReportSetBtn = new System.Windows.Forms.Button();
            this.removeReportSetBtn = new System.Windows.Forms.Button();
            this.addReportInReportSetBtn = new System.Windows.Forms.Button();
            this.reportsInReportSetTree = new System.Windows.Forms.TreeView();
            this.reportsInReportSetLabel = new System.Windows.Forms.Label();
            this.reportParametersPanel = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.IsOpenReportAfterBuildingCheckBox = new System.Windows.Forms.CheckBox();
            this.contextMenuStrip1.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // reportSetTree
            // 
            this.reportSetTree.ImageIndex = 0;
            this.reportSetTree.ImageList = this.imageList1;
            this.reportSetTree.Location = new System.Drawing.Point(5, 20);
            this.reportSetTree.Name = "reportSetTree";
            this.reportSetTree.SelectedImageIndex = 0;
            this.reportSetTree.Size = new System.Drawing.Size(300, 400);
            this.reportSetTree.TabIndex = 0;
            this.reportSetTree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.ReportSetTree_AfterLabelEdit);
            this.reportSetTree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.reportSetTree_ItemDrag);
            this.reportSetTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.ReportSetTree_AfterSelect);
            this.reportSetTree.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ReportSetTree_KeyUp);
            this.reportSetTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.reportSetTree_MouseDown);
            this.reportSetTree.MouseMove += new System.Windows.Forms.MouseEventHandler(this.reportSetTree_MouseMove);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "text.ico");
            this.imageList1.Images.SetKeyName(1, "folder.ico");
            this.imageList1.Images.SetKeyName(2, "ReportSet.png");
            this.imageList1.Images.SetKeyName(3, "report.ico");
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.удалитьToolStripMenuItem,
            this.переименоватьToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(181, 48);
            // 
            // удалитьToolStripMenuItem
            // 
            this.удалитьToolStripMenuItem.Name = "удалитьToolStripMenuItem";
            this.удалитьToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.удалитьToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.удалитьToolStripMenuItem.Text = "Удалить";
            this.удалитьToolStripMenuItem.Click += new System.EventHandler(this.RemoveClick);
            // 
            // переименоватьToolStripMenuItem
            // 
            this.переименоватьToolStripMenuItem.Name = "переименоватьToolStripMenuItem";
            this.переименоватьToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F2;
            this.переименоватьToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.переименоватьToolStripMenuItem.Text = "Переименовать";
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.создатьНовуюПапкуToolStripMenuItem});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.Size = new System.Drawing.Size(214, 26);
            // 
            // создатьНовуюПапкуToolStripMenuItem
            // 
            this.создатьНовуюПапкуToolStripMenuItem.Name = "создатьНовуюПапкуToolStripMenuItem";
            this.создатьНовуюПапкуToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Insert;
            this.создатьНовуюПапкуToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.создатьНовуюПапкуToolStripMenuItem.Text = "Создать новую папку";
            this.создатьНовуюПапкуToolStripMenuItem.Click += new System.EventHandler(this.создатьНовуюПапкуToolStripMenuItem_Click);
            // 
            // openFileDialogImport
            // 
            this.openFileDialogImport.AddExtension = false;
            this.openFileDialogImport.DefaultExt = "*.xml";
            this.openFileDialogImport.FileName = "Reports.xml";
            this.openFileDialogImport.Filter = "Reports.xml|*.xml";
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "navigate_left2.png");
            this.imageList2.Images.SetKeyName(1, "navigate_right2.png");
            this.imageList2.Images.SetKeyName(2, "navigate_right.png");
            this.imageList2.Images.SetKeyName(3, "navigate_up.png");
            this.imageList2.Images.SetKeyName(4, "navigate_down.png");
            this.imageList2.Images.SetKeyName(5, "delete2.png");
            // 
            // reportSetsLabel
            // 
            this.reportSetsLabel.AutoSize = true;
            this.reportSetsLabel.Location = new System.Drawing.Point(0, 5);
            this.reportSetsLabel.Name = "reportSetsLabel";
            this.reportSetsLabel.Size = new System.Drawing.Size(89, 13);
            this.reportSetsLabel.TabIndex = 6;
            this.reportSetsLabel.Text = "Наборы отчётов";
            // 
            // AddReportSetBtn
            // 
            this.AddReportSetBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.AddReportSetBtn.Image = global::Common.Properties.Resources.add;
            this.AddReportSetBtn.Location = new System.Drawing.Point(39, 426);
            this.AddReportSetBtn.Name = "AddReportSetBtn";
            this.AddReportSetBtn.Size = new System.Drawing.Size(130, 40);
            this.AddReportSetBtn.TabIndex = 3;
            this.AddReportSetBtn.Text = "Добавить набор отчётов";
            this.AddReportSetBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.AddReportSetBtn.UseVisualStyleBackColor = true;
            this.AddReportSetBtn.Click += new System.EventHandler(this.AddReportSetBtn_Click);
            // 
            // removeReportSetBtn
            // 
            this.removeReportSetBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.removeReportSetBtn.Image = global::Common.Properties.Resources.delete;
            this.removeReportSetBtn.Location = new System.Drawing.Point(175, 426);
            this.removeReportSetBtn.Name = "removeReportSetBtn";
            this.removeReportSetBtn.Size = new System.Drawing.Size(130, 40);
            this.removeReportSetBtn.TabIndex = 4;
            this.removeReportSetBtn.Text = "Удалить набор отчётов";
            this.removeReportSetBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.removeReportSetBtn.UseVisualStyleBackColor = true;
            this.removeReportSetBtn.Click += new System.EventHandler(this.RemoveReportSetBtn_Click);
            // 
            // addReportInReportSetBtn
            // 
            this.addReportInReportSetBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.addReportInReportSetBtn.Image = global::Common.Properties.Resources.add;
            this.addReportInReportSetBtn.Location = new System.Drawing.Point(344, 426);
            this.addReportInReportSetBtn.Name = "addReportInReportSetBtn";
            this.addReportInReportSetBtn.Size = new System.Drawing.Size(130, 40);
            this.addReportInReportSetBtn.TabIndex = 5;
            this.addReportInReportSetBtn.Text = "Добавить отчёт в набор отчётов";
            this.addReportInReportSetBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.addReportInReportSetBtn.UseVisualStyleBackColor = true;
            this.addReportInReportSetBtn.Click += new System.EventHandler(this.AddReportInReportSetBtn_Click);
            // 
            // reportsInReportSetTree
            // 
            this.reportsInReportSetTree.ImageIndex = 0;
            this.reportsInReportSetTree.ImageList = this.imageList1;
            this.reportsInReportSetTree.Location = new System.Drawing.Point(311, 20);
            this.reportsInReportSetTree.Name = "reportsInReportSetTree";
            this.reportsInReportSetTree.SelectedImageIndex = 0;
            this.reportsInReportSetTree.Size = new System.Drawing.Size(300, 400);
            this.reportsInReportSetTree.TabIndex = 7;
            this.reportsInReportSetTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.ReportsInReportSetTree_AfterSelect);
            // 
            // reportsInReportSetLabel
            // 
            this.reportsInReportSetLabel.AutoSize = true;
            this.reportsInReportSetLabel.Location = new System.Drawing.Point(308, 4);
            this.reportsInReportSetLabel.Name = "reportsInReportSetLabel";
            this.reportsInReportSetLabel.Size = new System.Drawing.Size(92, 13);
            this.reportsInReportSetLabel.TabIndex = 8;
            this.reportsInReportSetLabel.Text = "Отчёты в наборе";
            // 
            // reportParametersPanel
            // 
            this.reportParametersPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.reportParametersPanel.Location = new System.Drawing.Point(617, 20);
            this.reportParametersPanel.Name = "reportParametersPanel";
            this.reportParametersPanel.Size = new System.Drawing.Size(330, 400);
            this.reportParametersPanel.TabIndex = 9;
            // 
            // button1
            // 
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Image = global::Common.Properties.Resources.delete;
            this.button1.Location = new System.Drawing.Point(480, 426);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(130, 40);
            this.button1.TabIndex = 10;
            this.button1.Text = "Удалить отчёт из набора отчётов";
            this.button1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.RemoveClick);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSave.Image = ((System.Drawing.Image)(resources.GetObject("btnSave.Image")));
            this.btnSave.Location = new System.Drawing.Point(681, 426);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(130, 40);
            this.btnSave.TabIndex = 13;
            this.btnSave.Text = "Сохранить";
            this.btnSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Image = ((System.Drawing.Image)(resources.GetObject("btnCancel.Image")));
            this.btnCancel.Location = new System.Drawing.Point(817, 426);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(130, 40);
            this.btnCancel.TabIndex = 14;
            this.btnCancel.Text = "Закрыть";
            this.btnCancel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // IsOpenReportAfterBuildingCheckBox
            // 
            this.IsOpenReportAfterBuildingCheckBox.AutoSize = true;
            this.IsOpenReportAfterBuildingCheckBox.Location = new System.Drawing.Point(648, 5);
            this.IsOpenReportAfterBuildingCheckBox.Name = "IsOpenReportAfterBuildingCheckBox";
            this.IsOpenReportAfterBuildingCheckBox.Size = new System.Drawing.Size(299, 17);
            this.IsOpenReportAfterBuildingCheckBox.TabIndex = 15;
            this.IsOpenReportAfterBuildingCheckBox.Text = "Открывать отчёты при построение из набора отчётов";
            this.IsOpenReportAfterBuildingCheckBox.UseVisualStyleBackColor = true;
            // 
            // ReportSetEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(949, 472);
            this.Controls.Add(this.IsOpenReportAfterBuildingCheckBox);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.reportParametersPanel);
            this.Controls.Add(this.reportsInReportSetLabel);
            this.Controls.Add(this.reportsInReportSetTree);
            this.Controls.Add(this.addReportInReportSetBtn);
            this.Controls.Add(this.removeReportSetBtn);
            this.Controls.Add(this.AddReportSetBtn);
            this.Controls.Add(this.reportSetsLabel);
            this.Controls.Add(this.reportSetTree);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReportSetEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройка наборов отчётов";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ReportSetEditor_HelpRequested);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ReportSetEditor_KeyDown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ReportSetEditor_KeyPress);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ReportSetEditor_KeyUp);
            this.contextMenuStrip1.ResumeLayout(false);
            this.contextMenuStrip2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TreeView reportSetTree;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem удалитьToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
        private System.Windows.Forms.ToolStripMenuItem создатьНовуюПапкуToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem переименоватьToolStripMenuItem;
        private System.Windows.Forms.OpenFileDialog openFileDialogImport;
        private System.Windows.Forms.ImageList imageList2;
        private System.Windows.Forms.Label reportSetsLabel;
        private System.Windows.Forms.Button AddReportSetBtn;
        private System.Windows.Forms.Button removeReportSetBtn;
        private System.Windows.Forms.Button addReportInReportSetBtn;
        private System.Windows.Forms.TreeView reportsInReportSetTree;
        private System.Windows.Forms.Label reportsInReportSetLabel;
        private System.Windows.Forms.Panel reportParametersPanel;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox IsOpenReportAfterBuildingCheckBox;
    }
}
