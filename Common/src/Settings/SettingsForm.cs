/*
 * Dialog wrapping one SettingsControl bound to the data source passed to its constructor. It
 * closes when the control reports Save or Close, and it selects the first tree node once shown. On
 * closing it resets the toolbox navigation and tool buttons, then disposes the control. F1 help
 * opens a topic chosen by the selected node's text.
 */
using System;
using System.Windows.Forms;
using Common;
using Common.Settings;
using Sets;
namespace Common.Settings
{
	public partial class SettingsForm : System.Windows.Forms.Form
	{
		private SettingsDataSource _SetsDS;
		private Common.Settings.SettingsControl settingsControl1;

		public SettingsControl Settings
		{
			get
			{
				return this.settingsControl1;
			}
		}
        public SettingsForm(SettingsDataSource SetsDataSource)
		{
		
			_SetsDS = SetsDataSource;
			InitializeComponent();
			// The control gets the data source right after it is created, before any tabs can be
			// added through Settings.
			this.settingsControl1.DataSource = _SetsDS;
			this.settingsControl1.OnOkClicked += new EventHandler(this.settingsControl1_OnOkClicked);
			this.settingsControl1.OnCancelClicked += new EventHandler(this.settingsControl1_OnCancelClicked);
		}

		private void settingsControl1_OnCancelClicked(object sender, System.EventArgs e)
		{
				Close();
		}

		private void settingsControl1_OnOkClicked(object sender, System.EventArgs e)
		{
			Close();
			settingsControl1.Dispose();
		}


		protected override void OnShown(EventArgs e)
		{
		
			base.OnShown (e);
			// Selecting the first node loads its page into the control's panel.
			this.settingsControl1.SelectFirst();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing (e);
            GlobSet.CMFC.TheToolBox.SetAllNavigate(false);
            GlobSet.CMFC.TheToolBox.SetAllToolBtns(false);
			settingsControl1.Dispose();
		
		}
		private void SettingsForm_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// Only the node text "Отчетность" leads to the reports topic; every other selection
			// opens the general settings topic.
			if (this.Settings.TvMain.SelectedNode.Text == "Отчетность")
			{
				System.Windows.Forms.Help.ShowHelp(this, "Help.chm", "SettingReports.htm");
			}
			else
			{
				System.Windows.Forms.Help.ShowHelp(this, "Help.chm", "MainSettings.htm");
			}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

	}
}
