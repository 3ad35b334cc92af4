namespace Common.Plugin
{
	partial class PluginManager_frm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnOk;
		public System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Panel pnlMain;
		private System.Windows.Forms.Label lblInfoText;
		private PluginListBox lsPlugins;
		private PluginMainControl pluginMainControl;
		private System.Windows.Forms.Panel pnlLeft;
		private System.Windows.Forms.Panel pnlLbl;
		private System.Windows.Forms.PictureBox pbContextServer;
		private System.Windows.Forms.LinkLabel lblSyncServerConnection;
		private Common.CustomControls.ABevel abevPnlLbl;
		private System.Windows.Forms.ToolTip toolTips;
		private System.Windows.Forms.TabControl tabsMain;
		private System.Windows.Forms.TabPage tpPlugins;
		private System.Windows.Forms.TabPage tpLogView;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PluginManager_frm));
			this.pnlMain = new System.Windows.Forms.Panel();
			this.pluginMainControl = new PluginMainControl();
			this.btnOk = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.lblInfoText = new System.Windows.Forms.Label();
			this.pnlLeft = new System.Windows.Forms.Panel();
			this.lsPlugins = new PluginListBox();
			this.pnlLbl = new System.Windows.Forms.Panel();
			this.abevPnlLbl = new Common.CustomControls.ABevel();
			this.pbContextServer = new System.Windows.Forms.PictureBox();
			this.lblSyncServerConnection = new System.Windows.Forms.LinkLabel();
			this.toolTips = new System.Windows.Forms.ToolTip(this.components);
			this.tabsMain = new System.Windows.Forms.TabControl();
			this.tpPlugins = new System.Windows.Forms.TabPage();
			this.tpLogView = new System.Windows.Forms.TabPage();
			this.pnlMain.SuspendLayout();
			this.pnlLeft.SuspendLayout();
			this.pnlLbl.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbContextServer)).BeginInit();
			this.tabsMain.SuspendLayout();
			this.tpPlugins.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlMain
			// 
			this.pnlMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlMain.Controls.Add(this.pluginMainControl);
			this.pnlMain.Location = new System.Drawing.Point(207, 0);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Padding = new System.Windows.Forms.Padding(1);
			this.pnlMain.Size = new System.Drawing.Size(575, 404);
			this.pnlMain.TabIndex = 4;
			// 
			// pluginMainControl
			// 
			this.pluginMainControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.pluginMainControl.Location = new System.Drawing.Point(4, 2);
			this.pluginMainControl.Name = "pluginMainControl";
			this.pluginMainControl.Size = new System.Drawing.Size(570, 401);
			this.pluginMainControl.TabIndex = 0;
			this.pluginMainControl.OnRefreshNeeded += new System.EventHandler(this.pluginMainControl_OnRefreshNeeded);
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnOk.Image = Common.MediaResource.MediaResource.yes16x16_24_bit;
			this.btnOk.Location = new System.Drawing.Point(513, 436);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(120, 27);
			this.btnOk.TabIndex = 3;
			this.btnOk.Tag = "           ";
			this.btnOk.Text = "ОК";
			this.btnOk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnOk.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.CancelBtn.Image = Common.MediaResource.MediaResource.cancel;
			this.CancelBtn.Location = new System.Drawing.Point(639, 436);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(120, 27);
			this.CancelBtn.TabIndex = 2;
			this.CancelBtn.Tag = "           ";
			this.CancelBtn.Text = "Отмена";
			this.CancelBtn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.CancelBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// lblInfoText
			// 
			this.lblInfoText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.lblInfoText.BackColor = System.Drawing.SystemColors.Control;
			this.lblInfoText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblInfoText.ForeColor = System.Drawing.Color.DarkRed;
			this.lblInfoText.Location = new System.Drawing.Point(3, 434);
			this.lblInfoText.Name = "lblInfoText";
			this.lblInfoText.Size = new System.Drawing.Size(504, 31);
			this.lblInfoText.TabIndex = 5;
			this.lblInfoText.Text = "ДОПОЛНИТЕЛЬНАЯ СИСТЕМНАЯ ИНФОРМАЦМЯ";
			this.lblInfoText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pnlLeft
			// 
			this.pnlLeft.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)));
			this.pnlLeft.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlLeft.Controls.Add(this.lsPlugins);
			this.pnlLeft.Controls.Add(this.pnlLbl);
			this.pnlLeft.Location = new System.Drawing.Point(1, 2);
			this.pnlLeft.Name = "pnlLeft";
			this.pnlLeft.Size = new System.Drawing.Size(206, 401);
			this.pnlLeft.TabIndex = 7;
			// 
			// lsPlugins
			// 
			this.lsPlugins.BackColor = System.Drawing.SystemColors.Control;
			this.lsPlugins.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lsPlugins.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lsPlugins.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.lsPlugins.FormattingEnabled = true;
			this.lsPlugins.IntegralHeight = false;
			this.lsPlugins.ItemHeight = 45;
			this.lsPlugins.Location = new System.Drawing.Point(0, 21);
			this.lsPlugins.Name = "lsPlugins";
			this.lsPlugins.Size = new System.Drawing.Size(204, 378);
			this.lsPlugins.TabIndex = 6;
			this.lsPlugins.SelectedIndexChanged += new System.EventHandler(this.lsPlugins_SelectedIndexChanged);
			// 
			// pnlLbl
			// 
			this.pnlLbl.BackColor = System.Drawing.SystemColors.Control;
			this.pnlLbl.Controls.Add(this.abevPnlLbl);
			this.pnlLbl.Controls.Add(this.pbContextServer);
			this.pnlLbl.Controls.Add(this.lblSyncServerConnection);
			this.pnlLbl.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlLbl.Location = new System.Drawing.Point(0, 0);
			this.pnlLbl.Name = "pnlLbl";
			this.pnlLbl.Size = new System.Drawing.Size(204, 21);
			this.pnlLbl.TabIndex = 7;
			// 
			// abevPnlLbl
			// 
			this.abevPnlLbl.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.abevPnlLbl.Location = new System.Drawing.Point(0, 19);
			this.abevPnlLbl.Name = "abevPnlLbl";
			this.abevPnlLbl.Orient = Common.CustomControls.BevelOrient.TopHorizontal;
			this.abevPnlLbl.Size = new System.Drawing.Size(204, 2);
			this.abevPnlLbl.TabIndex = 2;
			// 
			// pbContextServer
			// 
			this.pbContextServer.Image = Common.Properties.Resources.plug;
			this.pbContextServer.Location = new System.Drawing.Point(4, 2);
			this.pbContextServer.Name = "pbContextServer";
			this.pbContextServer.Size = new System.Drawing.Size(16, 16);
			this.pbContextServer.TabIndex = 1;
			this.pbContextServer.TabStop = false;
			// 
			// lblSyncServerConnection
			// 
			this.lblSyncServerConnection.AutoSize = true;
			this.lblSyncServerConnection.Location = new System.Drawing.Point(23, 3);
			this.lblSyncServerConnection.Name = "lblSyncServerConnection";
			this.lblSyncServerConnection.Size = new System.Drawing.Size(109, 13);
			this.lblSyncServerConnection.TabIndex = 0;
			this.lblSyncServerConnection.TabStop = true;
			this.lblSyncServerConnection.Tag = "е";
			this.lblSyncServerConnection.Text = "Сервер сопряжения";
			this.toolTips.SetToolTip(this.lblSyncServerConnection, "Параметры подключения к серверу сопряжения...");
			this.lblSyncServerConnection.Click += new System.EventHandler(this.btnNetCoreSettings_Click);
			// 
			// tabsMain
			// 
			this.tabsMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tabsMain.Controls.Add(this.tpPlugins);
			this.tabsMain.Controls.Add(this.tpLogView);
			this.tabsMain.Location = new System.Drawing.Point(0, 0);
			this.tabsMain.Name = "tabsMain";
			this.tabsMain.SelectedIndex = 0;
			this.tabsMain.Size = new System.Drawing.Size(790, 430);
			this.tabsMain.TabIndex = 8;
			// 
			// tpPlugins
			// 
			this.tpPlugins.Controls.Add(this.pnlMain);
			this.tpPlugins.Controls.Add(this.pnlLeft);
			this.tpPlugins.Location = new System.Drawing.Point(4, 22);
			this.tpPlugins.Name = "tpPlugins";
			this.tpPlugins.Size = new System.Drawing.Size(782, 404);
			this.tpPlugins.TabIndex = 0;
			this.tpPlugins.Text = "Подключаемые модули";
			this.tpPlugins.UseVisualStyleBackColor = true;
			// 
			// tpLogView
			// 
			this.tpLogView.Location = new System.Drawing.Point(4, 22);
			this.tpLogView.Margin = new System.Windows.Forms.Padding(0);
			this.tpLogView.Name = "tpLogView";
			this.tpLogView.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
			this.tpLogView.Size = new System.Drawing.Size(782, 404);
			this.tpLogView.TabIndex = 1;
			this.tpLogView.Text = "Журнал событий";
			this.tpLogView.UseVisualStyleBackColor = true;
			// 
			// PluginManager_frm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(790, 467);
			this.Controls.Add(this.tabsMain);
			this.Controls.Add(this.lblInfoText);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.CancelBtn);
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(565, 314);
			this.Name = "PluginManager_frm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.TabText = "Настройки и администрирование";
			this.Text = "Настройки и администрирование";
			this.pnlMain.ResumeLayout(false);
			this.pnlLeft.ResumeLayout(false);
			this.pnlLbl.ResumeLayout(false);
			this.pnlLbl.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbContextServer)).EndInit();
			this.tabsMain.ResumeLayout(false);
			this.tpPlugins.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
