/*
 * Shows a three-step progress dialog while the current SQLite database is detached, its file is
 * overwritten with a chosen file, and the database is reconnected. SetData must supply the source
 * path before the form is shown, because Load starts the background worker at once. DoWork reports
 * each step as a code whose tens digit names the step and whose units digit is 0 for success or 1
 * for failure. ProgressChanged, raised on the UI thread, turns that code into an icon on the
 * matching label and stores any exception in Error.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Common.Forms.DBTOOLS
{
    public partial class AttachProgressForm : Form
    {
        private String PathToDB;
        /// <summary>
        /// Holds the exception passed with a failure code. It stays null when all three steps
        /// report success.
        /// </summary>
        public Exception Error;

        private IContainer components;
        private Label label1;
        private Label label2;
        private Label label3;

        BackgroundWorker Worker = new BackgroundWorker();

        public AttachProgressForm()
        {
            InitializeComponent();
        }

        public void SetData(String PathToDB)
        {
            this.PathToDB = PathToDB;
        }

        private void AttachProgressForm_Load(object sender, EventArgs e)
        {
            Worker.ProgressChanged += Worker_ProgressChanged;
            Worker.DoWork += Worker_DoWork;
            Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            // Progress reporting must be enabled before RunWorkerAsync, or the ReportProgress
            // calls in DoWork throw.
            Worker.WorkerReportsProgress = true;

            Worker.RunWorkerAsync();
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null)
            {
                Error = e.UserState as Exception;
            }
            // For example, 21 means step two failed, so label2 gets the failure icon. Codes
            // outside these six leave the labels unchanged.
            switch (e.ProgressPercentage)
            {
                case 10: label1.Image = Properties.Resources.log_success_16; break;
                case 11: label1.Image = Properties.Resources.log_fail_16; break;
                case 20: label2.Image = Properties.Resources.log_success_16; break;
                case 21: label2.Image = Properties.Resources.log_fail_16; break;
                case 30: label3.Image = Properties.Resources.log_success_16; break;
                case 31: label3.Image = Properties.Resources.log_fail_16; break;
            }
        }

        /// <summary>
        /// Отключает базу данных, заменяет ее файл файлом PathToDB и подключает снова; после ошибки
        /// шага следующие шаги не выполняются
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The connection string is read before ClearInstance, so the same string can reconnect
            // in step three and supply the file path.
            string conStr = DataBaseSQLite.VDB.ConnectionString;
            string dbPath = null;
            try
            {
                // The file path comes from the connection string's Data Source, and the copy in
                // step two overwrites that file.
                dbPath = new System.Data.SQLite.SQLiteConnectionStringBuilder(conStr).DataSource;
                DataBaseSQLite.VDB.ClearInstance();
                Worker.ReportProgress(10);
            }
            catch (Exception ex)
            {
                Worker.ReportProgress(11, ex);
                // Each step returns on failure, so at most one failure code is reported and the
                // later labels get no icon.
                return;
            }
            try
            {
                // Overwrite is allowed, so the existing database file is replaced in place while
                // the database is disconnected.
                System.IO.File.Copy(PathToDB, dbPath, true);
                Worker.ReportProgress(20);
            }
            catch (Exception ex)
            {
                Worker.ReportProgress(21, ex);
                return;
            }
            try
            {
                // A false result is turned into an exception, using the instance's last error when
                // there is one, so it reaches Error through code 31 like any other failure.
                if (!DataBaseSQLite.VDB.InitInstance(conStr))
                    throw DataBaseSQLite.VDB.getLastError() ?? new Exception("Не удалось подключиться к базе данных");
                Worker.ReportProgress(30);
            }
            catch (Exception ex)
            {
                Worker.ReportProgress(31, ex);
            }
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
                return;
            }
            // OK is set even after a failed step, because DoWork catches every step's exception.
            // The caller tells failure apart by checking Error.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
        }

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
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.ImageAlign = ContentAlignment.MiddleLeft;
            this.label1.Location = new Point(14, 12);
            this.label1.Name = "label1";
            this.label1.Size = new Size(227, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Отключение старой базы данных";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.ImageAlign = ContentAlignment.MiddleLeft;
            this.label2.Location = new Point(14, 35);
            this.label2.Name = "label2";
            this.label2.Size = new Size(205, 23);
            this.label2.TabIndex = 0;
            this.label2.Text = "Замена файлов базы данных";
            this.label2.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.ImageAlign = ContentAlignment.MiddleLeft;
            this.label3.Location = new Point(14, 58);
            this.label3.Name = "label3";
            this.label3.Size = new Size(187, 23);
            this.label3.TabIndex = 0;
            this.label3.Text = "Подключение новой базы";
            this.label3.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // AttachProgressForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(266, 94);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "AttachProgressForm";
            this.Text = "Восстановление базы данных";
            this.Load += new EventHandler(this.AttachProgressForm_Load);
            this.ResumeLayout(false);
        }
    }
}
