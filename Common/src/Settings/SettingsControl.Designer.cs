namespace Common.Settings
{
    partial class SettingsControl
    {
        /// <summary> 
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Общие", 2, 2);
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("База Данных", 4, 4);
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Сеть");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Пользователи");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Контекст-сервер", 0, 0, new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4});
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Подключаемые модули", 3, 3);
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.tvMain = new System.Windows.Forms.TreeView();
            this.pnlSetsConteiner = new System.Windows.Forms.Panel();
            this.SaveBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.abevBottom = new Common.CustomControls.ABevel();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.SaveBtn);
            this.pnlBottom.Controls.Add(this.CancelBtn);
            this.pnlBottom.Controls.Add(this.abevBottom);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 486);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(882, 35);
            this.pnlBottom.TabIndex = 2;
            // 
            // tvMain
            // 
            this.tvMain.BackColor = System.Drawing.Color.LightGray;
            this.tvMain.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvMain.Dock = System.Windows.Forms.DockStyle.Left;
            this.tvMain.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
            this.tvMain.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tvMain.ForeColor = System.Drawing.Color.Black;
            this.tvMain.ItemHeight = 32;
            this.tvMain.LineColor = System.Drawing.Color.GhostWhite;
            this.tvMain.Location = new System.Drawing.Point(0, 0);
            this.tvMain.Name = "tvMain";
            treeNode1.ImageIndex = 2;
            treeNode1.Name = "Common";
            treeNode1.SelectedImageIndex = 2;
            treeNode1.Tag = "";
            treeNode1.Text = "Общие";
            treeNode2.ImageIndex = 4;
            treeNode2.Name = "DataBase";
            treeNode2.SelectedImageIndex = 4;
            treeNode2.Tag = "";
            treeNode2.Text = "База Данных";
            treeNode3.ImageIndex = 1;
            treeNode3.Name = "Net";
            treeNode3.SelectedImageKey = "client_network.png";
            treeNode3.Tag = "";
            treeNode3.Text = "Сеть";
            treeNode4.Name = "Clients";
            treeNode4.Text = "Пользоваетли";
            treeNode5.ImageIndex = 0;
            treeNode5.Name = "ContextServer";
            treeNode5.SelectedImageIndex = 0;
            treeNode5.Tag = "";
            treeNode5.Text = "Контекст-сервер";
            treeNode6.ImageIndex = 3;
            treeNode6.Name = "Plugins";
            treeNode6.SelectedImageIndex = 3;
            treeNode6.Text = "Подключаемые модули";
            this.tvMain.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode5,
            treeNode6});
            this.tvMain.Size = new System.Drawing.Size(200, 486);
            this.tvMain.TabIndex = 3;
            this.tvMain.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.tvMain_DrawNode);
            // 
            // pnlSetsConteiner
            // 
            this.pnlSetsConteiner.BackColor = System.Drawing.Color.White;
            this.pnlSetsConteiner.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSetsConteiner.Location = new System.Drawing.Point(200, 0);
            this.pnlSetsConteiner.Name = "pnlSetsConteiner";
            this.pnlSetsConteiner.Size = new System.Drawing.Size(682, 486);
            this.pnlSetsConteiner.TabIndex = 4;
            // 
            // SaveBtn
            // 
            this.SaveBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.SaveBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SaveBtn.Image = global::Common.MediaResource.MediaResource.yes16x16_24_bit;
            this.SaveBtn.Location = new System.Drawing.Point(673, 4);
            this.SaveBtn.Name = "SaveBtn";
            this.SaveBtn.Size = new System.Drawing.Size(100, 28);
            this.SaveBtn.TabIndex = 1004;
            this.SaveBtn.Tag = "           ";
            this.SaveBtn.Text = "Сохранить";
            this.SaveBtn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.SaveBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.SaveBtn.UseVisualStyleBackColor = true;
            this.SaveBtn.Click += new System.EventHandler(this.SaveBtn_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CancelBtn.Image = global::Common.MediaResource.MediaResource.cancel;
            this.CancelBtn.Location = new System.Drawing.Point(779, 4);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(100, 28);
            this.CancelBtn.TabIndex = 1005;
            this.CancelBtn.Tag = "           ";
            this.CancelBtn.Text = "Закрыть";
            this.CancelBtn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.CancelBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // abevBottom
            // 
            this.abevBottom.Dock = System.Windows.Forms.DockStyle.Top;
            this.abevBottom.Location = new System.Drawing.Point(0, 0);
            this.abevBottom.Name = "abevBottom";
            this.abevBottom.Orient = Common.CustomControls.BevelOrient.TopHorizontal;
            this.abevBottom.Size = new System.Drawing.Size(882, 2);
            this.abevBottom.TabIndex = 3;
            // 
            // SettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlSetsConteiner);
            this.Controls.Add(this.tvMain);
            this.Controls.Add(this.pnlBottom);
            this.Name = "SettingsControl";
            this.Size = new System.Drawing.Size(882, 521);
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel pnlBottom;
        private Common.CustomControls.ABevel abevBottom;
        private System.Windows.Forms.TreeView tvMain;
        private System.Windows.Forms.Panel pnlSetsConteiner;
        private System.Windows.Forms.Button SaveBtn;
        public System.Windows.Forms.Button CancelBtn;
    }
}
