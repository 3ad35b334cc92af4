/*
 * Shows a splash form while a BackgroundWorker runs the OnInitialization handlers, then hands the
 * outcome back to the main form. setMainForm hides the main form and shows the splash, and Init
 * starts the worker with a caller argument. When the worker finishes without being cancelled, its
 * Result either puts an error on the splash or closes it. Closing restores the main form and
 * raises OnInitializationCompleted on that form's thread. The splash's timeout, pause and resume
 * events cancel, discard or recreate the worker, and a replaced worker's late result is dropped as
 * cancelled.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using Sets;
using Interfaces.Plugin;
using Torsalin.Exceptions;

namespace Common.Screen
{
    /// <summary>
    /// Outcome handed from the worker thread to the completion handler: m_Error decides between
    /// showing m_Message and closing the splash, and m_Result is what OnInitializationCompleted
    /// receives.
    /// </summary>
    internal class Result
    {
        public string m_Message;
        public bool m_Error;
        public object m_Result;
    }

    public class ScreenInit : Component
    {
        /// <summary>
        /// Main form hidden during loading. FormClosing and FormClosed dereference it, so
        /// setMainForm must have been called with a non-null form before the splash closes.
        /// </summary>
        Form m_Parent = null;
        /// <summary>
        /// Window state the main form had before setMainForm minimized it; it is put back when the
        /// splash closes without its final flag set.
        /// </summary>
        FormWindowState m_OldWs;
        private BackgroundWorker m_Worker = null;

        public screen_frm m_screen;
        private Result m_Res;
        /// <summary>
        /// Passed by ref to the handlers, which may change it. It starts true and is reset only in
        /// MakeScreenInit, so a resumed run sees whatever the previous run left.
        /// </summary>
        private bool m_result = true;

        public string NetCoreHost
        {
            get { return m_screen.NetCoreHostString; }
            set { m_screen.NetCoreHostString = value; }
        }

        public int NetCorePort
        {
            get { return m_screen.NetCorePortInt; }
            set { m_screen.NetCorePortInt = value; }
        }

        /// <summary>
        /// Событие возникает при начале загрузки приложения
        /// </summary>
        [System.ComponentModel.Description("Событие возникает при начале загрузки приложения")]
        [System.ComponentModel.Category("Events")]
        public event DoInitialization OnInitialization;

        /// <summary>
        /// Событие возникает при завершении загрупзки приложения
        /// </summary>
        [System.ComponentModel.Description("Событие возникает при завершении загрупзки приложения")]
        [System.ComponentModel.Category("Events")]
        public event CompletedInitialization OnInitializationCompleted;

        public ScreenInit(bool p_doNetCoreInitialization)
        {
            MakeScreenInit(p_doNetCoreInitialization);
        }

        public void MakeScreenInit(bool p_doNetCoreInitialization)
        {
            m_screen = new screen_frm();
            m_screen.DoNetCoreInitialization = p_doNetCoreInitialization;
            m_Worker = new BackgroundWorker();
            m_Worker.WorkerSupportsCancellation = true;
            m_Worker.DoWork += InitializeInstance;
            m_Worker.RunWorkerCompleted += InitializeCompleted;
            m_Worker.WorkerSupportsCancellation = true;
            m_result = true;

            m_screen.OnTimeOut += new TimeOut(m_screen_OnTimeOut);
            m_screen.OnInitializationPaused += new Interfaces.GenericDelegate(m_screen_OnInitializationPaused);
            m_screen.OnInitializationResumed += new Interfaces.GenericDelegate(m_screen_OnInitializationResumed);
            m_screen.FormClosing += new FormClosingEventHandler(m_screen_FormClosing);
            m_screen.FormClosed += new FormClosedEventHandler(m_screen_FormClosed);

            XMLIniFile XIni = new XMLIniFile("ini");
            m_screen.labelProduct.Text = XIni.ReadValue("All", "Versions", "ProductName", IniXmlRecordType.InnerText);
            m_screen.labelCopyright.Text = XIni.ReadValue("All", "Versions", "Copyright", IniXmlRecordType.InnerText);
        }

        /// <summary>
        /// A new worker is built because a pause disposed the old one. It starts with no argument,
        /// so e.Argument is null in the handlers for this run.
        /// </summary>
        private void m_screen_OnInitializationResumed()
        {
            m_Worker = new BackgroundWorker();
            m_Worker.WorkerSupportsCancellation = true;
            m_Worker.DoWork += InitializeInstance;
            m_Worker.RunWorkerCompleted += InitializeCompleted;
            m_Worker.WorkerSupportsCancellation = true;
            m_Worker.RunWorkerAsync();
        }

        /// <summary>
        /// Once the reference is dropped, a still-running old worker fails the m_Worker != sender
        /// test in InitializeInstance, and its result is discarded as cancelled.
        /// </summary>
        private void m_screen_OnInitializationPaused()
        {
            if (m_Worker != null)
            {
                m_Worker.Dispose();
                m_Worker = null;
            }
        }

        ~ScreenInit()
        {
            if (m_screen != null)
            {
                m_screen.Dispose();
                m_screen = null;
            }
            if (m_Worker != null)
            {
                m_Worker.Dispose();
                m_Worker = null;
            }
        }

        /// <summary>
        /// Returns false instead of throwing when the worker cannot start, for example when it is
        /// already running (RunWorkerAsync throws InvalidOperationException) or has been discarded
        /// by a pause.
        /// </summary>
        public bool Init(object param)
        {
            try
            {
                m_Worker.RunWorkerAsync(param);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        void m_screen_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (OnInitializationCompleted == null)
                return;
            if (m_Res != null)
            {
                    // BeginInvoke queues the handler on the main form's UI thread and returns at
                    // once. The payload is the handler result, or null when no uncancelled run has
                    // completed.
                    m_Parent.BeginInvoke(OnInitializationCompleted, new object[] { m_Res.m_Result });
            }
            else
            {
                m_Parent.BeginInvoke(OnInitializationCompleted, new object[] { null });
            }
        }

        void m_screen_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a splash not marked final restores the main form's window state, taskbar entry
            // and icon; in every case the main form is brought to front.
            if (sender is screen_frm && (!(sender as screen_frm).final))
            {
                m_Parent.WindowState = m_OldWs;
                m_Parent.ShowInTaskbar = true;
                m_Parent.ShowIcon = true;
                m_Parent.Show();
                m_Parent.Activate();
            }
            m_Parent.BringToFront();
        }

        void m_screen_OnTimeOut()
        {
            // Acts only while the worker is still running. CancelAsync only sets
            // CancellationPending, which InitializeInstance checks after its handlers return, so
            // the message reflects database and network-core status at the moment of the timeout.
            if (m_Worker.IsBusy)
            {
                m_Worker.CancelAsync();
                StringBuilder strB = new StringBuilder("Дальнейшая загрузка приложения не возможна,\nтак как истекло время ожидания.\n");
                if (!DataBaseSQLite.VDB.IsConnectionOK)
                {
                    strB.Append("Не удалось подключиться к базе данных.\n");
                    strB.Append("\n");
                }

                if (!Plugin.PluginManager.IsNetCoreActive)
                {
                    strB.Append("Ошибка при инициализации/подключении приложения.\n");
                    if (Plugin.PluginManager.NetCore != null)
                    {
                        strB.Append("Адрес: ");
                        strB.Append(string.IsNullOrEmpty(Plugin.PluginManager.NetCore.RemoteHost) ? "N/A" : Plugin.PluginManager.NetCore.RemoteHost);
                        strB.Append("\nПорт: ");
                        strB.Append(Plugin.PluginManager.NetCore.RemotePort);
                    }
                }

                strB.Append("\nПопробуйте перезагрузить приложение.");
                m_screen.SetError(strB.ToString());
            }
        }

        void InitializeCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run, whether timed out or superseded, leaves the splash open and the
            // loaded flag unset.
            if (!e.Cancelled)
            {
                // Without a main form the result is not stored and the splash neither closes nor
                // shows an error, yet the application is still marked loaded.
                if (m_Parent != null)
                {
                    m_Res = (Result)e.Result;
                    if (m_Res.m_Error)
                        m_screen.SetError(m_Res.m_Message);
                    else
                        m_screen.Close();
                }
                GlobSet.IsApplicationLoaded = true;
            }
        }

        public void setTitle(string value)
        {
            m_screen.labelProduct.Text = value;
        }

        public void setCaption(string value)
        {
            m_screen.Text = value;
        }

        public void setUserBodyText(string p_userBodyText)
        {
            m_screen.BodyText = p_userBodyText;
        }

        public void setMainForm(Form WaitFrm)
        {
            if (WaitFrm != null)
            {
                m_Parent = WaitFrm;
                m_OldWs = WaitFrm.WindowState;
                WaitFrm.WindowState = FormWindowState.Minimized;
                WaitFrm.ShowIcon = false;
                WaitFrm.ShowInTaskbar = false;
                WaitFrm.Hide();

                m_screen.ShowIcon = false;
                m_screen.ShowInTaskbar = true;
                m_screen.Show();
                m_screen.Update();
            }
        }

        /// <summary>
        /// Runs on the worker thread. With no OnInitialization subscribers the result has no error
        /// and a null payload, so the splash simply closes.
        /// </summary>
        private void InitializeInstance(object sender, DoWorkEventArgs e)
        {
            Result res = new Result();
            if (OnInitialization != null)
            {
                try
                {
                    OnInitialization(ref m_result, e.Argument);
                    res.m_Error = false;
                    res.m_Result = m_result;
                }
                catch (UIException exc)
                {
                    res.m_Message = string.Format("Ошибка при загрузке приложения\n\"{0}...\"", exc.UIMessage);
                    res.m_Error = true;
                }
                catch (System.Data.Entity.Migrations.Infrastructure.AutomaticMigrationsDisabledException) { }
                catch (Exception exc)
                {
                    Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(exc);
                    if (exc.GetType() == typeof(PluginError))
                        res.m_Message = (exc as PluginError).ErrMessage;
                    else
                        res.m_Message = string.Format("Ошибка при загрузке приложения\n\"{0}...\"", exc.Message);
                    res.m_Error = true;
                }
            }
            // An AutomaticMigrationsDisabledException is caught above without setting anything,
            // leaving m_Error false and m_Result null, so it counts as a successful load.
            e.Result = res;
            // The one-second pause comes before the cancellation check, so a timeout or pause that
            // arrives during it still makes the run report as cancelled.
            Thread.Sleep(1000);
            // Cancellation overrides the stored Result: BackgroundWorker then reports e.Cancelled,
            // and InitializeCompleted ignores the result.
            if ((m_Worker != sender) || ((BackgroundWorker)sender).CancellationPending)
            {
                e.Cancel = true;
                return;
            }
        }
    }
}
