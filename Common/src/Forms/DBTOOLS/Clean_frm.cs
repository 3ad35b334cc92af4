using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common.Dumper;

namespace Common.Forms
{
    /// <summary>
    /// Очистка базы данных: удаление записей таблиц выбранных типов.
    /// </summary>
    public class Clean_frm : Form
    {
        private CheckBox cbGlobal;
        private CheckBox cbLocal;
        private CheckBox cbData;
        private ProgressBar pbClean;
        private Button btnClean;
        private Button btnClose;
        private BackgroundWorker bgClean = new BackgroundWorker();

        public Clean_frm()
        {
            Text = "Очистка базы данных";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(330, 160);
            Controls.Add(new Label { Text = "Удалить записи таблиц:", Location = new Point(10, 10), AutoSize = true });
            cbGlobal = new CheckBox { Text = "Справочники (глобальные)", Location = new Point(20, 32), AutoSize = true };
            cbLocal = new CheckBox { Text = "Справочники (локальные)", Location = new Point(20, 54), AutoSize = true };
            cbData = new CheckBox { Name = "cbData", Text = "Данные", Location = new Point(20, 76), AutoSize = true, Checked = true };
            pbClean = new ProgressBar { Location = new Point(10, 100), Width = 310 };
            btnClean = new Button { Name = "btnClean", Text = "Очистить", Location = new Point(160, 128), Width = 75 };
            btnClean.Click += btnClean_Click;
            btnClose = new Button { Text = "Закрыть", Location = new Point(245, 128), Width = 75, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { cbGlobal, cbLocal, cbData, pbClean, btnClean, btnClose });
            CancelButton = btnClose;

            bgClean.DoWork += bgClean_DoWork;
            bgClean.RunWorkerCompleted += bgClean_RunWorkerCompleted;
        }

        /// <summary>
        /// Очистка завершена (без ошибки)
        /// </summary>
        public bool Cleaned { get; private set; }

        private void btnClean_Click(object sender, EventArgs e)
        {
            Dumper2.TypeOfTables tables = 0;
            if (cbGlobal.Checked) tables |= Dumper2.TypeOfTables.Global;
            if (cbLocal.Checked) tables |= Dumper2.TypeOfTables.Local;
            if (cbData.Checked) tables |= Dumper2.TypeOfTables.Data;
            if (tables == 0 || bgClean.IsBusy)
                return;
            btnClean.Enabled = btnClose.Enabled = false;
            Cleaned = false;
            bgClean.RunWorkerAsync(tables);
        }

        private void bgClean_DoWork(object sender, DoWorkEventArgs e)
        {
            Dumper2.CleanDataBase(CleanCallBack, (Dumper2.TypeOfTables)e.Argument);
        }

        /// <summary>
        /// Dumper2 передаёт {всего таблиц, очищено}.
        /// </summary>
        private void CleanCallBack(object obj)
        {
            int[] handle = obj as int[];
            if (handle == null || IsDisposed)
                return;
            BeginInvoke(new MethodInvoker(() =>
            {
                pbClean.Maximum = Math.Max(1, handle[0]);
                pbClean.Value = Math.Min(pbClean.Maximum, handle[1]);
            }));
        }

        private void bgClean_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btnClean.Enabled = btnClose.Enabled = true;
            Cleaned = e.Error == null;
            if (e.Error != null)
                MsgBox.MsgBox.Show(this, "Не удалось очистить базу данных:\n" + e.Error.Message, Interfaces.IMsgBox.MsgBoxType.Error);
        }
    }
}
