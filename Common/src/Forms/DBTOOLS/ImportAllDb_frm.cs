using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Common.Dumper;

namespace Common
{
    /// <summary>
    /// Восстановление базы данных из резервной копии (*.bak), сделанной DB_Tools.BackUpDB.
    /// </summary>
    public class ImportAllDb_frm : Form
    {
        private TextBox txtFile;
        private Button btnBrowse;
        private Label lblHeader;
        private ProgressBar pbImport;
        private Button btnRestore;
        private Button btnClose;
        private BackgroundWorker bgImport = new BackgroundWorker();

        public ImportAllDb_frm()
        {
            Text = "Восстановление базы данных";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(460, 150);
            Controls.Add(new Label { Text = "Файл резервной копии:", Location = new Point(10, 12), AutoSize = true });
            txtFile = new TextBox { Name = "txtFile", Location = new Point(10, 32), Width = 400 };
            txtFile.TextChanged += txtFile_TextChanged;
            btnBrowse = new Button { Text = "...", Location = new Point(416, 30), Width = 34 };
            btnBrowse.Click += btnBrowse_Click;
            lblHeader = new Label { Location = new Point(10, 60), Size = new Size(440, 20) };
            pbImport = new ProgressBar { Location = new Point(10, 84), Width = 440 };
            btnRestore = new Button { Name = "btnRestore", Text = "Восстановить", Location = new Point(270, 116), Width = 95, Enabled = false };
            btnRestore.Click += btnRestore_Click;
            btnClose = new Button { Text = "Закрыть", Location = new Point(375, 116), Width = 75, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { txtFile, btnBrowse, lblHeader, pbImport, btnRestore, btnClose });
            CancelButton = btnClose;

            bgImport.DoWork += bgImport_DoWork;
            bgImport.RunWorkerCompleted += bgImport_RunWorkerCompleted;
        }

        /// <summary>
        /// Итог последнего восстановления для пользователя
        /// </summary>
        public string ResultText { get; private set; }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog { Filter = "Файл резервной копии|*.bak", Title = "Выберите файл резервной копии.." })
            {
                if (ofd.ShowDialog(this) == DialogResult.OK)
                    txtFile.Text = ofd.FileName;
            }
        }

        /// <summary>
        /// Заголовок дампа показывает, чья это копия и за какой период.
        /// </summary>
        private void txtFile_TextChanged(object sender, EventArgs e)
        {
            btnRestore.Enabled = false;
            lblHeader.Text = string.Empty;
            if (!File.Exists(txtFile.Text))
                return;
            Dumper2.DumpHeader dh = Dumper2.GetHeader(txtFile.Text);
            if (!string.IsNullOrEmpty(dh.Prinad))
            {
                lblHeader.Text = string.Format("Копия {0} от {1:dd.MM.yyyy}", dh.Prinad, dh.dTo);
                btnRestore.Enabled = true;
            }
        }

        private void btnRestore_Click(object sender, EventArgs e)
        {
            if (bgImport.IsBusy)
                return;
            btnRestore.Enabled = btnBrowse.Enabled = btnClose.Enabled = false;
            bgImport.RunWorkerAsync(txtFile.Text);
        }

        private void bgImport_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = Dumper2.importPartShot((string)e.Argument, ImportCallBack, null);
        }

        /// <summary>
        /// Dumper2 передаёт {всего, выполнено}.
        /// </summary>
        private void ImportCallBack(object obj)
        {
            int[] handle = obj as int[];
            if (handle == null || IsDisposed)
                return;
            BeginInvoke(new MethodInvoker(() =>
            {
                pbImport.Maximum = Math.Max(1, handle[0]);
                pbImport.Value = Math.Min(pbImport.Maximum, handle[1]);
            }));
        }

        private void bgImport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btnBrowse.Enabled = btnClose.Enabled = btnRestore.Enabled = true;
            if (e.Error != null)
                ResultText = "Не удалось восстановить базу данных:\n" + e.Error.Message;
            else if (!(bool)e.Result)
                ResultText = "Не удалось прочитать файл резервной копии";
            else
            {
                int inserted = 0, updated = 0;
                foreach (var stat in Dumper2.LastDumpStatistics)
                {
                    inserted += stat.Inserted;
                    updated += stat.Updated;
                }
                ResultText = string.Format("Восстановление выполнено\nДобавлено записей: {0}\nОбновлено записей: {1}", inserted, updated);
            }
            lblHeader.Text = ResultText.Replace('\n', ' ');
        }
    }
}
