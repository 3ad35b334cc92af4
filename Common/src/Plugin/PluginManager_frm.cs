/*
 * Lists every plugin from PluginManager.PluginArrayList in an owner-drawn list, shows the selected
 * one in pluginMainControl and routes log output into a log tab. The form subscribes to each
 * plugin's state-change event and registers its log page with AdvLogSystem. DetachShared undoes
 * both on close, and AttachShared redoes them when the form becomes visible again; _sharedAttached
 * guards both so nothing is added or removed twice. OK saves and applies the settings of all
 * plugins before closing, while Cancel only closes.
 */
using System.Windows.Forms;
using System;


using Common.Properties;
using Common.Net;
using Common.Plugin.CommonPages;
using Common.Plugin;
using Common.Forms;
using System.Windows.Forms.VisualStyles;
using Interfaces.Plugin;


namespace Common.Plugin
{
	public partial class PluginManager_frm : BaseForm
	{
		public string TipText { get { return lblInfoText.Text; } set { lblInfoText.Text = value; } }
        /// <summary>
        /// Static, so each ShowNetCoreSettingsPopup call replaces the settings control and callback
        /// left by the previous call.
        /// </summary>
        private static Common.Net.NetCoreConnectionSettingsChanged _okClickedDelegate;
        private static NetCoreSettings _pbsf;

        LogPage _lpLogPage = null; // закладка с журналом событий
        /// <summary>
        /// Starts true because the constructor already subscribes, so the first AttachShared from
        /// OnVisibleChanged returns without adding handlers a second time.
        /// </summary>
        private bool _sharedAttached = true;

		public PluginManager_frm()
		{
            InitializeComponent();

		    ShowInTaskbar = false;

            _lpLogPage = new LogPage();
            // The log page is registered for log output (the log system starts if it has not yet).
            AdvLogSystem.AddLogControl(_lpLogPage);
            tpLogView.Controls.Add(_lpLogPage);
            _lpLogPage.Dock = DockStyle.Fill;

            lsPlugins.DrawMode = DrawMode.OwnerDrawFixed;
			// The plugin objects themselves are the list items; OnPluginStateChanged finds a row
			// by reference equality.
			foreach (PluginBase plugin in PluginManager.PluginArrayList)
			{
				lsPlugins.Items.Add(plugin);
				plugin.OnPluginStateChanged += OnPluginStateChanged;
			}
		}
        /// <summary>
        /// Releases only the log page and nulls the field, so a second call does nothing.
        /// </summary>
        protected void Dispose()
        {
            if (_lpLogPage != null)
            {
                _lpLogPage.Dispose();
                _lpLogPage = null;
            }
        }
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Unhooks the static log list and the plugin events so they no longer reach a closed
            // form.
            DetachShared();
            base.OnFormClosed(e);
        }
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
                AttachShared();
            base.OnVisibleChanged(e);
        }
        private void AttachShared()
        {
            if (_sharedAttached)
                return;
            _sharedAttached = true;
            if (_lpLogPage != null)
                AdvLogSystem.AddLogControl(_lpLogPage);
            foreach (PluginBase plugin in PluginManager.PluginArrayList)
                plugin.OnPluginStateChanged += OnPluginStateChanged;
        }
        private void DetachShared()
        {
            if (!_sharedAttached)
                return;
            _sharedAttached = false;
            // Takes AdvLogSystem's own lock before editing its shared control list; if the list is
            // null, nothing is removed.
            lock (AdvLogSystem._syncRoot)
                if (AdvLogSystem._logControls != null && _lpLogPage != null)
                    AdvLogSystem._logControls.Remove(_lpLogPage);
            foreach (PluginBase plugin in PluginManager.PluginArrayList)
                plugin.OnPluginStateChanged -= OnPluginStateChanged;
        }
        public void UpdatePluginList()
        {
            lsPlugins.Refresh();
        }
        /// <summary>
        /// Вывести в виде попап контрола настройку подключения к серверу сопряжения
        /// </summary>
        public static void ShowNetCoreSettingsPopup(Control p_parentControl, NetCoreConnectionSettingsChanged p_OkClickedDelegate)
        {
            // Creates a new control on every call; the OK handler is wired only when a delegate is
            // given.
            _pbsf = new NetCoreSettings();
            _okClickedDelegate = p_OkClickedDelegate;
            if (p_OkClickedDelegate != null)
                _pbsf.OkButtonClicked += pbsf_OkButtonClicked;
            Common.CustomControls.PopupControl.Popup p = new Common.CustomControls.PopupControl.Popup(_pbsf) { RightToLeft = System.Windows.Forms.RightToLeft.No };
            p.Show(p_parentControl);
        }
        private static void pbsf_OkButtonClicked(object sender, EventArgs e)
        {
            // Reports the host and port from the most recently created settings control.
            if (_okClickedDelegate != null)
                _okClickedDelegate(_pbsf.RemoteHost, _pbsf.RemotePort);
        }
        #region процедуры пользовательских событий
        private void btnOk_Click(object sender, EventArgs e)
        {
            // For each plugin, the settings table is refreshed before it is written to XML, and
            // only then applied; an exception stops the loop and leaves the form open.
            foreach (PluginBase plugin in PluginManager.PluginArrayList)
            {
                plugin.UpdateSettingsHashTable();
                PluginManager.SavePluginToXml(plugin);
                plugin.DoApplySettings();
            }

            Close();
        }

        private void OnPluginStateChanged(PluginBase p_plugin)
        {
            for (int i = 0; i < lsPlugins.Items.Count; ++i)
            {
                // Only the first matching row is repainted, using its item rectangle rather than
                // the whole list.
                if (lsPlugins.Items[i] != null && lsPlugins.Items[i] == (object)p_plugin)
                {
                    lsPlugins.Invalidate(lsPlugins.GetItemRectangle(i));
                    break;
                }
            }
        }

		public void lsPlugins_SelectedIndexChanged(object sender, EventArgs e)
		{
		    // With no selection, SelectedItem is null, and the cast passes null to
		    // SetActivePlugin.
		    pluginMainControl.SetActivePlugin((PluginBase)lsPlugins.SelectedItem);
        }

		private void CancelBtn_Click(object sender, EventArgs e)
		{
            Close();
		}

        private void pluginMainControl_OnRefreshNeeded(object sender, EventArgs e)
        {
            lsPlugins.Refresh();
        }

        private void btnNetCoreSettings_Click(object sender, EventArgs e)
        {
            // Passing no delegate means the popup edits the settings but reports no result back to
            // this form.
            ShowNetCoreSettingsPopup(this.lblSyncServerConnection, null);
        }
        #endregion
    }
}
