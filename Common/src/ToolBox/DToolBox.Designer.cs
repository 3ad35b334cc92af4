namespace Common.ToolBox
{
    partial class DToolBox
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.MainTools = new System.Windows.Forms.ToolStrip();
            this.FirstRecBtn = new System.Windows.Forms.ToolStripButton();
            this.PrevRecBtn = new System.Windows.Forms.ToolStripButton();
            this.NextRecBtn = new System.Windows.Forms.ToolStripButton();
            this.LastRectBtn = new System.Windows.Forms.ToolStripButton();
            this.AddRecBtn = new System.Windows.Forms.ToolStripButton();
            this.EditRecBtn = new System.Windows.Forms.ToolStripButton();
            this.DelRecBtn = new System.Windows.Forms.ToolStripButton();
            this.ReadOnlyBtn = new System.Windows.Forms.ToolStripButton();
            this.RefreshRecBtn = new System.Windows.Forms.ToolStripButton();
            this.FilterBtn = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.PrintBtn = new System.Windows.Forms.ToolStripButton();
            this.MainTools.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 31);
            // 
            // MainTools
            // 
            this.MainTools.GripMargin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.MainTools.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.MainTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FirstRecBtn,
            this.PrevRecBtn,
            this.NextRecBtn,
            this.LastRectBtn,
            this.toolStripSeparator1,
            this.AddRecBtn,
            this.EditRecBtn,
            this.DelRecBtn,
            this.toolStripSeparator2,
            this.ReadOnlyBtn,
            this.toolStripSeparator3,
            this.RefreshRecBtn,
            this.FilterBtn,
            this.toolStripSeparator4,
            this.PrintBtn});
            this.MainTools.Location = new System.Drawing.Point(3, 0);
            this.MainTools.Name = "MainTools";
            this.MainTools.Size = new System.Drawing.Size(279, 31);
            this.MainTools.TabIndex = 4;
            // 
            // FirstRecBtn
            // 
            this.FirstRecBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.FirstRecBtn.Image = global::Common.MediaResource.MediaResource.navigate_left2;
            this.FirstRecBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.FirstRecBtn.Name = "FirstRecBtn";
            this.FirstRecBtn.Size = new System.Drawing.Size(28, 28);
            this.FirstRecBtn.Text = "Первая запись";
            this.FirstRecBtn.Click += new System.EventHandler(this.FirstRecBtn_Click);
            // 
            // PrevRecBtn
            // 
            this.PrevRecBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.PrevRecBtn.Image = global::Common.MediaResource.MediaResource.navigate_left;
            this.PrevRecBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.PrevRecBtn.Name = "PrevRecBtn";
            this.PrevRecBtn.Size = new System.Drawing.Size(28, 28);
            this.PrevRecBtn.Text = "Предыдущая запись";
            this.PrevRecBtn.Click += new System.EventHandler(this.PrevRecBtn_Click);
            // 
            // NextRecBtn
            // 
            this.NextRecBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.NextRecBtn.Image = global::Common.MediaResource.MediaResource.navigate_right;
            this.NextRecBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.NextRecBtn.Name = "NextRecBtn";
            this.NextRecBtn.Size = new System.Drawing.Size(28, 28);
            this.NextRecBtn.Text = "Следующая запись";
            this.NextRecBtn.Click += new System.EventHandler(this.NextRecBtn_Click);
            // 
            // LastRectBtn
            // 
            this.LastRectBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.LastRectBtn.Image = global::Common.MediaResource.MediaResource.navigate_right2;
            this.LastRectBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.LastRectBtn.Name = "LastRectBtn";
            this.LastRectBtn.Size = new System.Drawing.Size(28, 28);
            this.LastRectBtn.Text = "Последняя запись";
            this.LastRectBtn.Click += new System.EventHandler(this.LastRecBtn_Click);
            // 
            // AddRecBtn
            // 
            this.AddRecBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.AddRecBtn.Enabled = false;
            this.AddRecBtn.Image = global::Common.MediaResource.MediaResource.add2;
            this.AddRecBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.AddRecBtn.Name = "AddRecBtn";
            this.AddRecBtn.Size = new System.Drawing.Size(28, 28);
            this.AddRecBtn.Text = "Добавить запись (INS)";
            this.AddRecBtn.Click += new System.EventHandler(this.AddRecBtn_Click);
            // 
            // EditRecBtn
            // 
            this.EditRecBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.EditRecBtn.Enabled = false;
            this.EditRecBtn.Image = global::Common.MediaResource.MediaResource.edit;
            this.EditRecBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.EditRecBtn.Name = "EditRecBtn";
            this.EditRecBtn.Size = new System.Drawing.Size(28, 28);
            this.EditRecBtn.Text = "Редактировать запись (F2)";
            this.EditRecBtn.Click += new System.EventHandler(this.EditRecBtn_Click);
            // 
            // DelRecBtn
            // 
            this.DelRecBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.DelRecBtn.Enabled = false;
            this.DelRecBtn.Image = global::Common.MediaResource.MediaResource.delete2;
            this.DelRecBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.DelRecBtn.Name = "DelRecBtn";
            this.DelRecBtn.Size = new System.Drawing.Size(28, 28);
            this.DelRecBtn.Text = "Удалить запись (DEL)";
            this.DelRecBtn.Click += new System.EventHandler(this.DelRectBtn_Click);
            // 
            // ReadOnlyBtn
            // 
            this.ReadOnlyBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ReadOnlyBtn.Image = global::Common.MediaResource.MediaResource.notebook;
            this.ReadOnlyBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ReadOnlyBtn.Name = "ReadOnlyBtn";
            this.ReadOnlyBtn.Size = new System.Drawing.Size(28, 28);
            this.ReadOnlyBtn.Text = "Просмотреть запись";
            this.ReadOnlyBtn.ToolTipText = "Просмотреть запись";
            this.ReadOnlyBtn.Click += new System.EventHandler(this.ReadOnlyBtn_Click);
            // 
            // RefreshRecBtn
            // 
            this.RefreshRecBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.RefreshRecBtn.Image = global::Common.MediaResource.MediaResource.refresh24;
            this.RefreshRecBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.RefreshRecBtn.Name = "RefreshRecBtn";
            this.RefreshRecBtn.Size = new System.Drawing.Size(28, 28);
            this.RefreshRecBtn.Text = "Обновить данные (F5)";
            this.RefreshRecBtn.Click += new System.EventHandler(this.RefreshRecBtn_Click);
            // 
            // FilterBtn
            // 
            this.FilterBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.FilterBtn.Enabled = false;
            this.FilterBtn.Image = global::Common.Properties.Resources.funnel;
            this.FilterBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.FilterBtn.Name = "FilterBtn";
            this.FilterBtn.Size = new System.Drawing.Size(28, 28);
            this.FilterBtn.ToolTipText = "Фильтр";
            this.FilterBtn.Visible = false;
            this.FilterBtn.Click += new System.EventHandler(this.FilterBtn_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 31);
            // 
            // PrintBtn
            // 
            this.PrintBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.PrintBtn.Image = global::Common.MediaResource.MediaResource.Excel256x256;
            this.PrintBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.PrintBtn.Name = "PrintBtn";
            this.PrintBtn.Size = new System.Drawing.Size(28, 28);
            this.PrintBtn.ToolTipText = "Экспорт в Excel";
            this.PrintBtn.Click += new System.EventHandler(this.PrintBtn_Click);
            // 
            // DToolBox
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Controls.Add(this.MainTools);
            this.Location = new System.Drawing.Point(3, 0);
            this.Size = new System.Drawing.Size(282, 31);
            this.MainTools.ResumeLayout(false);
            this.MainTools.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStripButton FirstRecBtn;
        private System.Windows.Forms.ToolStripButton PrevRecBtn;
        private System.Windows.Forms.ToolStripButton NextRecBtn;
        private System.Windows.Forms.ToolStripButton LastRectBtn;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton AddRecBtn;
        private System.Windows.Forms.ToolStripButton EditRecBtn;
        private System.Windows.Forms.ToolStripButton DelRecBtn;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton ReadOnlyBtn;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton RefreshRecBtn;
        private System.Windows.Forms.ToolStrip MainTools;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton PrintBtn;
        private System.Windows.Forms.ToolStripButton FilterBtn;
    }
}
