namespace Common.Plugin.CommonPages
{
	partial class LogPageFilter
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblCaption;
		private System.Windows.Forms.ImageList ilImages;
		private System.Windows.Forms.CheckBox cbUsePeriod;
		private System.Windows.Forms.DateTimePicker dtpFrom;
		private System.Windows.Forms.TableLayoutPanel tlpPeriod;
		private System.Windows.Forms.Label lblForm;
		private System.Windows.Forms.Label lblTo;
		private System.Windows.Forms.DateTimePicker dtpTo;
		private System.Windows.Forms.SplitContainer spltMain;
		private Common.CustomControls.ABevel abevTop;
		private System.Windows.Forms.Label lblTypes;
		private Common.CustomControls.ABevel abevBottom;
		private System.Windows.Forms.Label lblSenders;
		private Common.CustomControls.IC_ctrl.ICCheckedListBox iccblMsgTypes;
		private Common.CustomControls.IC_ctrl.ICCheckedListBox iccblSender;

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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogPageFilter));
			this.lblCaption = new System.Windows.Forms.Label();
			this.ilImages = new System.Windows.Forms.ImageList(this.components);
			this.cbUsePeriod = new System.Windows.Forms.CheckBox();
			this.dtpFrom = new System.Windows.Forms.DateTimePicker();
			this.tlpPeriod = new System.Windows.Forms.TableLayoutPanel();
			this.lblForm = new System.Windows.Forms.Label();
			this.lblTo = new System.Windows.Forms.Label();
			this.dtpTo = new System.Windows.Forms.DateTimePicker();
			this.spltMain = new System.Windows.Forms.SplitContainer();
			this.iccblMsgTypes = new Common.CustomControls.IC_ctrl.ICCheckedListBox();
			this.lblTypes = new System.Windows.Forms.Label();
			this.iccblSender = new Common.CustomControls.IC_ctrl.ICCheckedListBox();
			this.lblSenders = new System.Windows.Forms.Label();
			this.abevBottom = new Common.CustomControls.ABevel();
			this.abevTop = new Common.CustomControls.ABevel();
			this.tlpPeriod.SuspendLayout();
			this.spltMain.Panel1.SuspendLayout();
			this.spltMain.Panel2.SuspendLayout();
			this.spltMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblCaption
			// 
			this.lblCaption.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.lblCaption.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblCaption.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.lblCaption.Location = new System.Drawing.Point(0, 0);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(248, 18);
			this.lblCaption.TabIndex = 1;
			this.lblCaption.Text = "Фильтр журнала";
			this.lblCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ilImages
			// 
			this.ilImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilImages.ImageStream")));
			this.ilImages.TransparentColor = System.Drawing.Color.Transparent;
			this.ilImages.Images.SetKeyName(0, "briefcase_view.png");
			// 
			// cbUsePeriod
			// 
			this.cbUsePeriod.Checked = true;
			this.cbUsePeriod.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbUsePeriod.Location = new System.Drawing.Point(3, 3);
			this.cbUsePeriod.Name = "cbUsePeriod";
			this.cbUsePeriod.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbUsePeriod.Size = new System.Drawing.Size(17, 19);
			this.cbUsePeriod.TabIndex = 3;
			this.cbUsePeriod.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbUsePeriod.UseVisualStyleBackColor = true;
			this.cbUsePeriod.CheckedChanged += new System.EventHandler(this.cbUsePeriod_CheckedChanged);
			// 
			// dtpFrom
			// 
			this.dtpFrom.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpFrom.Location = new System.Drawing.Point(61, 3);
			this.dtpFrom.MinimumSize = new System.Drawing.Size(100, 4);
			this.dtpFrom.Name = "dtpFrom";
			this.dtpFrom.Size = new System.Drawing.Size(184, 20);
			this.dtpFrom.TabIndex = 4;
			// 
			// tlpPeriod
			// 
			this.tlpPeriod.ColumnCount = 3;
			this.tlpPeriod.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
			this.tlpPeriod.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
			this.tlpPeriod.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpPeriod.Controls.Add(this.lblForm, 1, 0);
			this.tlpPeriod.Controls.Add(this.dtpFrom, 2, 0);
			this.tlpPeriod.Controls.Add(this.cbUsePeriod, 0, 0);
			this.tlpPeriod.Controls.Add(this.lblTo, 1, 1);
			this.tlpPeriod.Controls.Add(this.dtpTo, 2, 1);
			this.tlpPeriod.Dock = System.Windows.Forms.DockStyle.Top;
			this.tlpPeriod.Location = new System.Drawing.Point(0, 18);
			this.tlpPeriod.Name = "tlpPeriod";
			this.tlpPeriod.RowCount = 2;
			this.tlpPeriod.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tlpPeriod.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tlpPeriod.Size = new System.Drawing.Size(248, 51);
			this.tlpPeriod.TabIndex = 5;
			// 
			// lblForm
			// 
			this.lblForm.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblForm.Location = new System.Drawing.Point(26, 0);
			this.lblForm.Name = "lblForm";
			this.lblForm.Size = new System.Drawing.Size(29, 25);
			this.lblForm.TabIndex = 5;
			this.lblForm.Text = "От:";
			this.lblForm.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTo
			// 
			this.lblTo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblTo.Location = new System.Drawing.Point(26, 25);
			this.lblTo.Name = "lblTo";
			this.lblTo.Size = new System.Drawing.Size(29, 26);
			this.lblTo.TabIndex = 6;
			this.lblTo.Text = "До:";
			this.lblTo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// dtpTo
			// 
			this.dtpTo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpTo.Location = new System.Drawing.Point(61, 28);
			this.dtpTo.Name = "dtpTo";
			this.dtpTo.Size = new System.Drawing.Size(184, 20);
			this.dtpTo.TabIndex = 7;
			// 
			// spltMain
			// 
			this.spltMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.spltMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.spltMain.Location = new System.Drawing.Point(-1, 73);
			this.spltMain.Name = "spltMain";
			this.spltMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// spltMain.Panel1
			// 
			this.spltMain.Panel1.Controls.Add(this.iccblMsgTypes);
			this.spltMain.Panel1.Controls.Add(this.lblTypes);
			// 
			// spltMain.Panel2
			// 
			this.spltMain.Panel2.Controls.Add(this.iccblSender);
			this.spltMain.Panel2.Controls.Add(this.lblSenders);
			this.spltMain.Size = new System.Drawing.Size(249, 244);
			this.spltMain.SplitterDistance = 120;
			this.spltMain.TabIndex = 6;
			// 
			// iccblMsgTypes
			// 
			this.iccblMsgTypes.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.iccblMsgTypes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.iccblMsgTypes.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.iccblMsgTypes.FormattingEnabled = true;
			this.iccblMsgTypes.IntegralHeight = false;
			this.iccblMsgTypes.ItemHeight = 20;
			this.iccblMsgTypes.Location = new System.Drawing.Point(0, 18);
			this.iccblMsgTypes.Name = "iccblMsgTypes";
			this.iccblMsgTypes.Size = new System.Drawing.Size(249, 102);
			this.iccblMsgTypes.TabIndex = 2;
			// 
			// lblTypes
			// 
			this.lblTypes.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.lblTypes.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblTypes.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.lblTypes.Location = new System.Drawing.Point(0, 0);
			this.lblTypes.Name = "lblTypes";
			this.lblTypes.Size = new System.Drawing.Size(249, 18);
			this.lblTypes.TabIndex = 3;
			this.lblTypes.Text = "Типы сообщений:";
			this.lblTypes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// iccblSender
			// 
			this.iccblSender.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.iccblSender.Dock = System.Windows.Forms.DockStyle.Fill;
			this.iccblSender.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.iccblSender.FormattingEnabled = true;
			this.iccblSender.IntegralHeight = false;
			this.iccblSender.ItemHeight = 20;
			this.iccblSender.Location = new System.Drawing.Point(0, 18);
			this.iccblSender.Name = "iccblSender";
			this.iccblSender.Size = new System.Drawing.Size(249, 102);
			this.iccblSender.TabIndex = 3;
			// 
			// lblSenders
			// 
			this.lblSenders.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.lblSenders.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblSenders.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.lblSenders.Location = new System.Drawing.Point(0, 0);
			this.lblSenders.Name = "lblSenders";
			this.lblSenders.Size = new System.Drawing.Size(249, 18);
			this.lblSenders.TabIndex = 4;
			this.lblSenders.Text = "Источники:";
			this.lblSenders.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// abevBottom
			// 
			this.abevBottom.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.abevBottom.Location = new System.Drawing.Point(-1, 319);
			this.abevBottom.Name = "abevBottom";
			this.abevBottom.Orient = Common.CustomControls.BevelOrient.TopHorizontal;
			this.abevBottom.Size = new System.Drawing.Size(250, 2);
			this.abevBottom.TabIndex = 8;
			// 
			// abevTop
			// 
			this.abevTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.abevTop.Location = new System.Drawing.Point(0, 69);
			this.abevTop.Name = "abevTop";
			this.abevTop.Orient = Common.CustomControls.BevelOrient.TopHorizontal;
			this.abevTop.Size = new System.Drawing.Size(248, 4);
			this.abevTop.TabIndex = 7;
			// 
			// LogPageFilter
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Controls.Add(this.abevBottom);
			this.Controls.Add(this.abevTop);
			this.Controls.Add(this.spltMain);
			this.Controls.Add(this.tlpPeriod);
			this.Controls.Add(this.lblCaption);
			this.MinimumSize = new System.Drawing.Size(250, 340);
			this.Name = "LogPageFilter";
			this.Size = new System.Drawing.Size(248, 338);
			this.tlpPeriod.ResumeLayout(false);
			this.spltMain.Panel1.ResumeLayout(false);
			this.spltMain.Panel2.ResumeLayout(false);
			this.spltMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
