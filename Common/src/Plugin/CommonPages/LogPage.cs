/*
 * Displays log records in an owner-drawn list capped at a user-set count, and shows the selected
 * record's details in a read-only text box. Records arrive through AddLogRecord, which runs the
 * list update on the UI thread through Invoke and stores each record as an object array that the
 * selection handler later reads back by position. The cap is held in nudMaxCol, which
 * SetMessageCountLimit sets and DoApply writes to an ini file. Static helpers map a record level
 * or a sender plugin type to an icon, and InitLogFilter attaches the filter popup to the filter
 * button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Interfaces;
using Interfaces.Plugin;
using Common.CustomControls.IC_ctrl;
using Common.Properties;
using Sets;
using Common.Settings;

namespace Common.Plugin.CommonPages
{
	public class LogPage : SetsBase, IAdvLogSystemControl
	{
		#region Структури и константы
		/// <summary>
		/// Key under section "app", group "Options" that DoApply writes the displayed-record limit
		/// to.
		/// </summary>
		private static string _sLogDispRecordsLimit = "LogDispRecordsLimit";
		#endregion

		#region Делегаты
		/// <summary>
		/// Matches the signature of the five-argument AddLogRecord.
		/// </summary>
		public delegate void AddLogRecoredCallBack(string p_logRecord, System.Type p_senderType, DateTime p_dateTime, LogRecordType p_logRecordType, string p_infoRecord);
		#endregion

		#region Обявления
		private LogPageFilter _logFilter;
		#endregion

		#region Элементы управления
		private IContainer components;
		private LogListBox lstLog;
		private SplitContainer spltMain;
		private Label lblDopInfo;
		private Panel pnlTop;
		private Label lblTop;
		private ICButton btnFilter;
		private Panel pnlButtom;
		private RichTextBox rtbInfo;
		private NumericUpDown nudMaxCol;
		private ICButton icArkLogViewer;
		#endregion

		#region Fileds

		/// <summary>
		/// Holds the last value passed to SetMessageCountLimit; trimming and saving read
		/// nudMaxCol.Value rather than this field.
		/// </summary>
		private decimal _messageLimit = 1000;

		#endregion

		/// <summary>
		/// Конструктор без WCF
		/// </summary>
		public LogPage()
		{
			InitializeComponent();
			// Gives the bordered panel the same colour as the borderless text box, so they look
			// like one field.
			pnlButtom.BackColor = rtbInfo.BackColor;
		}
		/// <summary>
		/// Конструктор c WCF
		/// </summary>
		/// <param name="p_serverForm"></param>
		public LogPage(ISyncServerMainForm p_serverForm)
			: base(p_serverForm)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Trimming removes only one record per new record. For example, with 1000 items shown and
		/// the limit set to 500, each later record adds one and drops one, so the list stays at
		/// 1000 rather than shrinking.
		/// </summary>
		public void SetMessageCountLimit(Int32 p_limit)
		{
			_messageLimit = p_limit;
			// The value must lie within the control's 100–9999 range.
			nudMaxCol.Value = p_limit;
		}

		#region IAdvLogSystemControl Members
		/// <summary>
		/// Builds the update as a closure so the same code runs on the UI thread whichever thread
		/// logs.
		/// </summary>
		public void AddLogRecord(string p_record, Type p_senderType, DateTime p_dateTime, LogRecordType p_logRecordType, string p_infoRecord)
		{
			GenericDelegate gdLogRecoredCB = delegate
			{
				try
				{
					// Suspends repainting while the list changes; the finally block ends the
					// update even when adding fails.
					lstLog.BeginUpdate();
					// Item layout is [type, sender, time, text, details]. The selection handler
					// reads details at index 4 as a string, so keep this order.
					lstLog.Items.Add(new object[] { p_logRecordType, p_senderType, p_dateTime, p_record, p_infoRecord });
					// Удаление лишних частей
					if (lstLog.Items.Count > nudMaxCol.Value)
					{
						// Removes the oldest record.
						lstLog.Items.RemoveAt(0);
						// Keeps the same record selected after the items shift up by one.
						if (lstLog.SelectedIndex > 0)
							lstLog.SelectedIndex--;
					}
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					lstLog.EndUpdate();
				}
			};
			// Records that arrive before the handle exists or after disposal are dropped. Invoke
			// runs the update on the UI thread and waits for it.
			if (!this.IsDisposed && this.IsHandleCreated)
				Invoke(gdLogRecoredCB);
		}

		/// <summary>
		/// Shorter form for callers without a timestamp or details; it goes through the same thread
		/// and trimming path.
		/// </summary>
		public void AddLogRecord(string p_record, System.Type p_senderType, LogRecordType p_recordType)
		{
			// Stamps the record with local time and gives it no details.
			AddLogRecord(p_record, p_senderType, DateTime.Now, p_recordType, null);
		}
		#endregion

		#region ISetsInit Memebers
		public override void DoApply()
		{
			base.DoApply();
			// The base settings are applied before the limit is saved.
			XMLIniFile iniFile = new XMLIniFile("ini");
			// Saves the control value, which is also what trimming uses.
			iniFile.writeInteger("app", "Options", _sLogDispRecordsLimit, (int)nudMaxCol.Value);
		}
		#endregion

		#region Статичные методы

		/// <summary>
		/// Определить изображение в логе по уровню записи
		/// </summary>
		/// <param name="p_logRecordType">Уровень записи</param>
		/// <returns>Изображение</returns>
		public static Image DefineLogImage(LogRecordType p_logRecordType)
		{
			// Warning and unknown levels get no image (null).
			Image image = null;
			// Error and Exception use different icons, so the two levels can be told apart in the
			// list.
			switch (p_logRecordType)
			{
				case LogRecordType.Error:
					image = Resources.log_error_16;
					break;
				case LogRecordType.Exception:
					image = Resources.log_fail_16;
					break;
				case LogRecordType.Info:
					image = Resources.log_info_16;
					break;
				case LogRecordType.Success:
					image = Resources.log_success_16;
					break;
				case LogRecordType.Warning:
					break;
				default:
					break;
			}
			return image;
		}

		/// <summary>
		/// Определить изображение отправителя записи по его типу
		/// </summary>
		/// <param name="p_pluginType">Тип плагина отправителя записи</param>
		/// <returns></returns>
		public static Image DefineSenderImage(Type p_pluginType)
		{
			// Only an exact runtime type match counts; a subclass of p_pluginType does not match.
			// The first match wins.
			foreach (PluginBase item in PluginManager.PluginArrayList)
			{
				// Plugins with no information or no picture are skipped, and the search goes on to
				// later entries.
				if (item.GetType() == p_pluginType && item != null && item.PluginInformation != null && item.PluginInformation.Picture != null)
					return item.PluginInformation.Picture;
			}
			return null;
		}
		#endregion

		#region Методы
		/// <summary>
		/// Инициализация фильтра
		/// </summary>
		public void InitLogFilter()
		{
			// A new filter is created on each call and replaces the button's popup.
			_logFilter = new LogPageFilter();
			btnFilter.PopUpUserControl = _logFilter;
			_logFilter.InitLogPageFiler();
		} 
		#endregion

		#region Обработчики событий
		private void lstLog_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Null when nothing is selected; otherwise it is the array built in AddLogRecord.
			object[] objRecord = (object[])lstLog.SelectedItem;
			// Null or empty details clear the text box instead of leaving the previous record's
			// text.
			if (objRecord != null && objRecord != null && !String.IsNullOrEmpty((string)objRecord[4]))
			{
				string strInfoRecord = (string)objRecord[4];
				// Only "\n" splits lines. For example, "a\nb" becomes two lines.
				rtbInfo.Lines = strInfoRecord.Split(new string[] { "\n" }, StringSplitOptions.None);
			}
			else
				rtbInfo.Text = null;
		}

		private void btnFilter_Click(object sender, EventArgs e)
		{
			// Shows whatever control InitLogFilter last attached; the button starts hidden.
			btnFilter.DoPopUp();
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// The horizontal splitter fixes the details panel, so resizing the page grows or shrinks
		/// only the list. The limit control's range is 100–9999, with 1000 as the default.
		/// </summary>
		private void InitializeComponent()
		{
			this.lstLog = new LogListBox();
			this.spltMain = new SplitContainer();
			this.pnlTop = new Panel();
			this.icArkLogViewer = new ICButton();
			this.nudMaxCol = new NumericUpDown();
			this.lblTop = new Label();
			this.btnFilter = new ICButton();
			this.pnlButtom = new Panel();
			this.rtbInfo = new RichTextBox();
			this.lblDopInfo = new Label();
			this.spltMain.Panel1.SuspendLayout();
			this.spltMain.Panel2.SuspendLayout();
			this.spltMain.SuspendLayout();
			this.pnlTop.SuspendLayout();
			((ISupportInitialize)(this.nudMaxCol)).BeginInit();
			this.pnlButtom.SuspendLayout();
			this.SuspendLayout();
			// 
			// lstLog
			// 
			this.lstLog.BorderStyle = BorderStyle.FixedSingle;
			this.lstLog.Dock = DockStyle.Fill;
			this.lstLog.DrawMode = DrawMode.OwnerDrawFixed;
			this.lstLog.FormattingEnabled = true;
			this.lstLog.IntegralHeight = false;
			this.lstLog.ItemHeight = 20;
			this.lstLog.Location = new Point(0, 29);
			this.lstLog.Name = "lstLog";
			this.lstLog.Size = new Size(479, 167);
			this.lstLog.TabIndex = 2;
			this.lstLog.SelectedIndexChanged += new EventHandler(this.lstLog_SelectedIndexChanged);
			// 
			// spltMain
			// 
			this.spltMain.Dock = DockStyle.Fill;
			this.spltMain.FixedPanel = FixedPanel.Panel2;
			this.spltMain.Location = new Point(4, 4);
			this.spltMain.Name = "spltMain";
			this.spltMain.Orientation = Orientation.Horizontal;
			this.spltMain.Panel1.Controls.Add(this.lstLog);
			this.spltMain.Panel1.Controls.Add(this.pnlTop);
			this.spltMain.Panel2.Controls.Add(this.pnlButtom);
			this.spltMain.Panel2.Controls.Add(this.lblDopInfo);
			this.spltMain.Size = new Size(479, 307);
			this.spltMain.SplitterDistance = 196;
			this.spltMain.TabIndex = 3;
			// 
			// pnlTop
			// 
			this.pnlTop.Controls.Add(this.icArkLogViewer);
			this.pnlTop.Controls.Add(this.nudMaxCol);
			this.pnlTop.Controls.Add(this.lblTop);
			this.pnlTop.Controls.Add(this.btnFilter);
			this.pnlTop.Dock = DockStyle.Top;
			this.pnlTop.Location = new Point(0, 0);
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.Size = new Size(479, 29);
			this.pnlTop.TabIndex = 4;
			// 
			// icArkLogViewer
			// 
			this.icArkLogViewer.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.icArkLogViewer.ArrowColor = Color.FromArgb(64, 64, 64);
			this.icArkLogViewer.ArrowLocation = ArrowLocations.None;
			this.icArkLogViewer.ArrowOrientation = ArrowOrientations.Side;
			this.icArkLogViewer.BtnState = ButtonStates.Normal;
			this.icArkLogViewer.DialogResult = DialogResult.None;
			this.icArkLogViewer.Enabled = false;
			this.icArkLogViewer.Location = new Point(398, 3);
			this.icArkLogViewer.Name = "icArkLogViewer";
			this.icArkLogViewer.Picture = Resources.chest;
			this.icArkLogViewer.PopUpUserControl = null;
			this.icArkLogViewer.Size = new Size(36, 23);
			this.icArkLogViewer.TabIndex = 7;
			this.icArkLogViewer.UserSataeProcessing = false;
			this.icArkLogViewer.Visible = false;
			// 
			// nudMaxCol
			// 
			this.nudMaxCol.Location = new Point(143, 6);
			this.nudMaxCol.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
			this.nudMaxCol.Minimum = new decimal(new int[] { 100, 0, 0, 0 });
			this.nudMaxCol.Name = "nudMaxCol";
			this.nudMaxCol.Size = new Size(73, 20);
			this.nudMaxCol.TabIndex = 6;
			this.nudMaxCol.Value = new decimal(new int[] { 1000, 0, 0, 0 });
			// 
			// lblTop
			// 
			this.lblTop.AutoSize = true;
			this.lblTop.Location = new Point(6, 8);
			this.lblTop.Name = "lblTop";
			this.lblTop.Size = new Size(131, 13);
			this.lblTop.TabIndex = 4;
			this.lblTop.Text = "Лимит сообщений в ОП:";
			// 
			// btnFilter
			// 
			this.btnFilter.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnFilter.ArrowColor = Color.FromArgb(64, 64, 64);
			this.btnFilter.ArrowLocation = ArrowLocations.Right;
			this.btnFilter.ArrowOrientation = ArrowOrientations.Side;
			this.btnFilter.BtnState = ButtonStates.Normal;
			this.btnFilter.DialogResult = DialogResult.None;
			this.btnFilter.Location = new Point(440, 3);
			this.btnFilter.Name = "btnFilter";
			this.btnFilter.Picture = Resources.funnel16;
			this.btnFilter.PopUpUserControl = null;
			this.btnFilter.Size = new Size(36, 23);
			this.btnFilter.TabIndex = 3;
			this.btnFilter.UserSataeProcessing = false;
			this.btnFilter.Visible = false;
			this.btnFilter.Click += new EventHandler(this.btnFilter_Click);
			// 
			// pnlButtom
			// 
			this.pnlButtom.BorderStyle = BorderStyle.FixedSingle;
			this.pnlButtom.Controls.Add(this.rtbInfo);
			this.pnlButtom.Dock = DockStyle.Fill;
			this.pnlButtom.Location = new Point(0, 15);
			this.pnlButtom.Name = "pnlButtom";
			this.pnlButtom.Size = new Size(479, 92);
			this.pnlButtom.TabIndex = 3;
			// 
			// rtbInfo
			// 
			this.rtbInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.rtbInfo.BackColor = Color.White;
			this.rtbInfo.BorderStyle = BorderStyle.None;
			this.rtbInfo.Location = new Point(5, 2);
			this.rtbInfo.Name = "rtbInfo";
			this.rtbInfo.ReadOnly = true;
			this.rtbInfo.Size = new Size(470, 86);
			this.rtbInfo.TabIndex = 2;
			this.rtbInfo.Text = "";
			// 
			// lblDopInfo
			// 
			this.lblDopInfo.Dock = DockStyle.Top;
			this.lblDopInfo.Location = new Point(0, 0);
			this.lblDopInfo.Name = "lblDopInfo";
			this.lblDopInfo.Size = new Size(479, 15);
			this.lblDopInfo.TabIndex = 1;
			this.lblDopInfo.Text = " Дополнительная информация:";
			// 
			// LogPage
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.Controls.Add(this.spltMain);
			this.Name = "LogPage";
			this.Padding = new Padding(4);
			this.Size = new Size(487, 315);
			this.spltMain.Panel1.ResumeLayout(false);
			this.spltMain.Panel2.ResumeLayout(false);
			this.spltMain.ResumeLayout(false);
			this.pnlTop.ResumeLayout(false);
			this.pnlTop.PerformLayout();
			((ISupportInitialize)(this.nudMaxCol)).EndInit();
			this.pnlButtom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
