/*
 * A user control that lets the user filter an event log by time period, by message type and by
 * sender. The constructor fills two checked lists. Each list starts with an "all" item whose
 * handler copies its checked state to every other item in that list. Message types are tagged with
 * a LogRecordType. Senders are tagged with a plugin's runtime type, or with null for system-wide
 * messages. InitLogPageFiler checks both "all" items and switches the period off, after which
 * Period returns null. WndProc gives a hosting Popup the first chance to handle resizing.
 */
using System;
using System.Windows.Forms;
using Common.CustomControls;
using Common.CustomControls.IC_ctrl;
using Common.CustomControls.PopupControl;

using Interfaces.Plugin;

namespace Common.Plugin.CommonPages
{
	/// <summary>
	/// Представляет из себя компонент фильтра журнала событий
	/// </summary>
	public partial class LogPageFilter : UserControl
	{
		public event LogFilterChangedDelegate LogFilterChanged;

		#region Constructors

		/// <summary>
		/// Представляет из себя компонент фильтра журнала событий
		/// </summary>
		public LogPageFilter()
		{
			InitializeComponent();

			DoubleBuffered = true;
			ResizeRedraw = true;
			// Both pickers share one custom format, so the from and to values display alike, down
			// to seconds.
			dtpFrom.CustomFormat = "dd.MM.yy HH:mm:ss";
			dtpTo.CustomFormat = dtpFrom.CustomFormat;

			// Item 0 must stay the "all" item: both all-handlers start their loop at index 1, and
			// InitLogPageFiler checks index 0.
			iccblMsgTypes.Items.Add(new ICCheckedLisBoxItem(null, "Все", null, MessageTypesAllCheckedChanged));
			iccblMsgTypes.Items.Add(new ICCheckedLisBoxItem(LogPage.DefineLogImage(LogRecordType.Common),
				"Информационные сообщения", LogRecordType.Common, null));
			iccblMsgTypes.Items.Add(new ICCheckedLisBoxItem(LogPage.DefineLogImage(LogRecordType.OK),
				"Успешно выполненные операции", LogRecordType.OK, null));
			iccblMsgTypes.Items.Add(new ICCheckedLisBoxItem(LogPage.DefineLogImage(LogRecordType.NotOk),
				"Операции, завершившиеся неудачей", LogRecordType.NotOk, null));
			iccblMsgTypes.Items.Add(new ICCheckedLisBoxItem(LogPage.DefineLogImage(LogRecordType.Error),
				"Серьезные ошибки", LogRecordType.Error, null));

			iccblSender.Items.Add(new ICCheckedLisBoxItem(null, "Все", null, SenderAllCheckedChanged));
			iccblSender.Items.Add(new ICCheckedLisBoxItem(Properties.Resources.gear, "Общесистемные", null, null));
			// One sender entry is added per plugin in PluginManager.PluginArrayList, after the
			// fixed "all" and system-wide entries.
			foreach (PluginBase plugin in PluginManager.PluginArrayList)
			{
				iccblSender.Items.Add(new ICCheckedLisBoxItem(plugin.PluginInformation.Picture,
					plugin.PluginInformation.Name, plugin.GetType(), null));
			}
		}

		#endregion

		public void InitLogPageFiler()
		{
			if (iccblSender.Items.Count > 0 && iccblSender.Items[0] is ICCheckedLisBoxItem)
			{
				(iccblSender.Items[0] as ICCheckedLisBoxItem).Checked = true;
			}
			if (iccblMsgTypes.Items.Count > 0 && iccblMsgTypes.Items[0] is ICCheckedLisBoxItem)
			{
				(iccblMsgTypes.Items[0] as ICCheckedLisBoxItem).Checked = true;
			}
			// The designer starts the box checked, so setting false here raises CheckedChanged,
			// which disables both pickers.
			cbUsePeriod.Checked = false;
		}

		/// <summary>
		/// Текущий период
		/// </summary>
		public object[] Period
		{
			get
			{
				// Returns the two-element array {from, to} only while the period box is checked,
				// otherwise null.
				return cbUsePeriod.Checked ? new object[] {dtpFrom.Value, dtpTo.Value} : null;
			}
		}

		private void cbUsePeriod_CheckedChanged(object sender, EventArgs e)
		{
			dtpFrom.Enabled = cbUsePeriod.Checked;
			dtpTo.Enabled = cbUsePeriod.Checked;
		}

		private void MessageTypesAllCheckedChanged(object sender, EventArgs e)
		{
			if (sender != null && sender is ICCheckedLisBoxItem)
			{
				iccblMsgTypes.BeginUpdate();
				// Starts at 1 to skip the "all" item itself, so with five items, items 1 to 4 take
				// its state; BeginUpdate and EndUpdate hold off repainting during the loop.
				for (int i = 1; i < iccblMsgTypes.Items.Count; i++)
				{
					if (iccblMsgTypes.Items[i] is ICCheckedLisBoxItem)
					{
						(iccblMsgTypes.Items[i] as ICCheckedLisBoxItem).Checked = (sender as ICCheckedLisBoxItem).Checked;
					}
				}
				iccblMsgTypes.EndUpdate();
			}
		}

		private void SenderAllCheckedChanged(object sender, EventArgs e)
		{
			if (sender != null && sender is ICCheckedLisBoxItem)
			{
				iccblSender.BeginUpdate();
				for (int i = 1; i < iccblSender.Items.Count; i++)
				{
					if (iccblSender.Items[i] is ICCheckedLisBoxItem)
					{
						(iccblSender.Items[i] as ICCheckedLisBoxItem).Checked = (sender as ICCheckedLisBoxItem).Checked;
					}
				}
				iccblSender.EndUpdate();
			}
		}

		protected override void WndProc(ref Message m)
		{
			var parent = Parent as Popup;
			// When the parent Popup's ProcessResizing returns true, the message is consumed and
			// the base control never sees it.
			if (parent != null && parent.ProcessResizing(ref m))
			{
				return;
			}
			base.WndProc(ref m);
		}
	}
}
