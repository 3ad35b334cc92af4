/*
 * Checks a remote source for a newer build of the running program and offers it to the user.
 * CheckUpdate reads the source address from the ini settings, downloads a version string and
 * compares it with the file version of the executing assembly. When the server is newer, it opens
 * UpdateForm and closes the main form if the dialog returns OK. The one WebClient is shared with
 * UpdateForm and released by Dispose, so the Updater must outlive the dialog.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Common.MsgBox;
using ObleNix.Forms.User;
using Interfaces;
using Sets;
using IMsgBox = Interfaces.IMsgBox;

namespace ObleNix.Download
{
    public class Updater : IDisposable
    {
        bool disposed;
        WebClient wc = new WebClient();

        public async void CheckUpdate(Form mf, bool isManualCheck = false)
        {
            try
            {
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

                var currentVersion = new Version(fvi.FileVersion);

                var xml = new XMLIniFile("ini");

                var url = xml.readString("app", "UpdateSource", "Uri");

                var serverVersionString = (await wc.DownloadStringTaskAsync(new Uri(url))).Trim();

                Version serverVers;
                if (Version.TryParse(serverVersionString, out serverVers) && currentVersion < serverVers)
                {
                    // The download request reuses the version URL, adding a function query
                    // parameter read from the same ini section.
                    url += "?function=" + xml.readString("app", "UpdateSource", "downloadMethod");
                    using (var ufm = new UpdateForm(new Uri(url), wc, currentVersion.ToString(), serverVers.ToString()))
                    {
                        ufm.TopLevel = true;
                        ufm.TopMost = false;
                        if (ufm.ShowDialog(mf) == DialogResult.OK)
                            mf.Close();
                    }
                }
                else
                    if (isManualCheck)
                        MsgBox.Show(mf, "Обновление не требуется", IMsgBox.MsgBoxType.Information);
            }
            catch (Exception)
            {

            }
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (wc != null)
                        wc.Dispose();
                }

                disposed = true;
            }
        }

        #endregion
    }
}
