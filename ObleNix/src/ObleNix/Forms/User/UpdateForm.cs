/*
 * Offers to update the program, showing the installed and server versions. The caller supplies the
 * package URI and a WebClient, and the progress bar follows that WebClient's progress event.
 * Update downloads the package to a fixed file in the temp folder, starts it, and closes the
 * dialog with OK. A WebException puts its message on the label and re-enables the button for
 * another try. Cancel or Esc closes the dialog with Cancel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace ObleNix.Forms.User
{
    /// <summary>
    /// Предложение обновить программу (Download/Updater): версии текущая и на сервере; «Обновить»
    /// скачивает пакет обновления по адресу из ini (app/UpdateSource) во временную папку,
    /// запускает его и закрывает программу.
    /// </summary>
    public class UpdateForm : Form
    {
        private readonly Uri packageUri;
        /// <summary>
        /// The WebClient belongs to the caller. This form only attaches and detaches its progress
        /// handler and does not dispose it.
        /// </summary>
        private readonly WebClient webClient;
        private readonly Label infoLabel = new Label();
        private readonly ProgressBar progressBar = new ProgressBar();
        private readonly Button updateButton = new Button();
        private readonly Button cancelButton = new Button();

        public UpdateForm(Uri packageUri, WebClient webClient, string currentVersion, string serverVersion)
        {
            this.packageUri = packageUri;
            this.webClient = webClient;
            Text = "Обновление программы";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(380, 120);
            infoLabel.SetBounds(12, 12, 356, 40);
            // Argument {1} is the server version and {0} the installed one, so the new version is
            // named first.
            infoLabel.Text = string.Format("Доступна новая версия программы: {1}.\nУстановлена версия {0}.", currentVersion, serverVersion);
            progressBar.SetBounds(12, 56, 356, 16);
            updateButton.SetBounds(182, 84, 90, 26);
            updateButton.Text = "Обновить";
            updateButton.Click += UpdateButton_Click;
            cancelButton.SetBounds(278, 84, 90, 26);
            cancelButton.Text = "Отмена";
            cancelButton.DialogResult = DialogResult.Cancel;
            // Setting CancelButton makes Esc close the dialog with DialogResult.Cancel.
            CancelButton = cancelButton;
            Controls.AddRange(new Control[] { infoLabel, progressBar, updateButton, cancelButton });
            webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
        }

        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100, which matches the ProgressBar's default
            // range.
            progressBar.Value = e.ProgressPercentage;
        }

        private async void UpdateButton_Click(object sender, EventArgs e)
        {
            // The button is disabled during the download because one WebClient cannot run two
            // operations at once.
            updateButton.Enabled = false;
            // The file name is fixed, so every download overwrites the previous package.
            string package = Path.Combine(Path.GetTempPath(), "ObleNix.Update.exe");
            try
            {
                await webClient.DownloadFileTaskAsync(packageUri, package);
            }
            catch (WebException ex)
            {
                infoLabel.Text = "Не удалось загрузить обновление: " + ex.Message;
                updateButton.Enabled = true;
                return;
            }
            Process.Start(package);
            // Setting DialogResult closes the modal dialog and returns OK to the caller.
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            // The handler is removed so the caller's WebClient no longer holds a reference to this
            // form.
            if (disposing)
                webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
            base.Dispose(disposing);
        }
    }
}
