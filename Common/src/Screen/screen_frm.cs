/*
 * Provides the splash form shown while the application loads, together with the delegate types the
 * loader uses for its work and its result. When shown, the form starts a one-shot timer and raises
 * OnTimeOut if loading lasts longer than CONST_TIMEOUT seconds. SetError stops the timer and
 * switches the form to a final state in which it can only be closed. When DoNetCoreInitialization
 * is set, a link shows the NetCore host and port. Clicking it pauses the timer and raises
 * OnInitializationPaused, and when the popup reports new values the form restarts the timer and
 * raises OnInitializationResumed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Interfaces;

namespace Common.Screen
{
    /// <summary>
    /// Обработчик загрузки приложения, выполняется в фоновом потоке ScreenInit.
    /// </summary>
    public delegate void DoInitialization(ref bool result, object param);
    public delegate void CompletedInitialization(object result);
    public delegate void TimeOut();

    /// <summary>
    /// Заставка, которую показывает ScreenInit на время загрузки приложения.
    /// </summary>
    public class screen_frm : Form
    {
        /// <summary>
        /// Время ожидания загрузки, секунд
        /// </summary>
        public const int CONST_TIMEOUT = 60;

        /// <summary>
        /// Raised at most once per timer run, because the tick handler stops the timer before
        /// raising it.
        /// </summary>
        public event TimeOut OnTimeOut;
        /// <summary>
        /// Paused and Resumed come in pairs only when the settings popup calls back. Otherwise only
        /// Paused is raised.
        /// </summary>
        public event GenericDelegate OnInitializationPaused;
        public event GenericDelegate OnInitializationResumed;

        public Label labelProduct;
        public Label labelCopyright;
        private Label labelBody;
        private LinkLabel linkNetCore;
        private Button btnClose;
        private Timer tmrTimeOut;

        /// <summary>
        /// Загрузка завершилась ошибкой: закрытие заставки не возвращает главное окно.
        /// </summary>
        public bool final;

        /// <summary>
        /// Read only by UpdateNetCoreLink. Set it before the form is shown, because OnShown is
        /// where the link's visibility is first applied.
        /// </summary>
        public bool DoNetCoreInitialization;
        /// <summary>
        /// Host and port start from the NetCore defaults and are replaced through NetCoreHostString
        /// and NetCorePortInt.
        /// </summary>
        private string _netCoreHost = Net.NetCore.CONST_DEFVALUE_HOST;
        private int _netCorePort = Net.NetCore.CONST_DEFVALUE_PORT;

        public screen_frm()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 200);
            Text = "Загрузка";

            labelProduct = new Label { Location = new Point(12, 12), Size = new Size(396, 30), Font = new Font(Font.FontFamily, 14f, FontStyle.Bold) };
            labelBody = new Label { Location = new Point(12, 50), Size = new Size(396, 80), Text = "Загрузка приложения..." };
            linkNetCore = new LinkLabel { Location = new Point(12, 134), Size = new Size(396, 18), Visible = false };
            linkNetCore.LinkClicked += linkNetCore_LinkClicked;
            labelCopyright = new Label { Location = new Point(12, 172), Size = new Size(300, 18) };
            btnClose = new Button { Text = "Закрыть", Location = new Point(333, 167), Visible = false };
            // With the title-bar controls hidden, this button is the user's only way to close the
            // form, and SetError is what makes it visible.
            btnClose.Click += (s, e) => Close();
            Controls.AddRange(new Control[] { labelProduct, labelBody, linkNetCore, labelCopyright, btnClose });

            // 60 seconds × 1000 = 60000 ms. The timer is created stopped and is started in
            // OnShown, so time spent before the form appears does not count.
            tmrTimeOut = new Timer { Interval = CONST_TIMEOUT * 1000 };
            tmrTimeOut.Tick += tmrTimeOut_Tick;
        }

        public string BodyText
        {
            get { return labelBody.Text; }
            set { labelBody.Text = value; }
        }

        public string NetCoreHostString
        {
            get { return _netCoreHost; }
            // Changing the host or the port refreshes the link text at once.
            set { _netCoreHost = value; UpdateNetCoreLink(); }
        }

        public int NetCorePortInt
        {
            get { return _netCorePort; }
            set { _netCorePort = value; UpdateNetCoreLink(); }
        }

        /// <summary>
        /// Показывает ошибку загрузки; дальше заставку можно только закрыть.
        /// </summary>
        public void SetError(string p_message)
        {
            // Stopping the timer first keeps a late timeout from firing over the error message.
            // final tells the caller that closing the form must not lead to the main window.
            tmrTimeOut.Stop();
            final = true;
            labelBody.ForeColor = Color.DarkRed;
            labelBody.Text = p_message;
            btnClose.Visible = true;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            UpdateNetCoreLink();
            // The link text is refreshed before the countdown starts, so the link reflects
            // DoNetCoreInitialization as it stands when the form appears.
            tmrTimeOut.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Stops the timer so it cannot tick after the form has closed.
            tmrTimeOut.Stop();
            base.OnFormClosed(e);
        }

        private void UpdateNetCoreLink()
        {
            linkNetCore.Visible = DoNetCoreInitialization;
            linkNetCore.Text = string.Format("Сервер сопряжения: {0}:{1} (изменить)", _netCoreHost, _netCorePort);
        }

        private void tmrTimeOut_Tick(object sender, EventArgs e)
        {
            // One-shot behaviour: the timer is stopped before handlers run, so a slow handler
            // cannot receive a second tick.
            tmrTimeOut.Stop();
            if (OnTimeOut != null)
                OnTimeOut();
        }

        /// <summary>
        /// Загрузка приостанавливается, пока пользователь меняет адрес сервера сопряжения.
        /// </summary>
        private void linkNetCore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Stopping the timer keeps the time spent in the popup from counting toward the
            // timeout.
            tmrTimeOut.Stop();
            if (OnInitializationPaused != null)
                OnInitializationPaused();
            // The callback runs only when the popup delivers a host and a port. If it never does,
            // the timer stays stopped and loading stays paused.
            Plugin.PluginManager_frm.ShowNetCoreSettingsPopup(linkNetCore, (host, port) =>
            {
                NetCoreHostString = host;
                NetCorePortInt = port;
                tmrTimeOut.Start();
                if (OnInitializationResumed != null)
                    OnInitializationResumed();
            });
        }
    }
}
