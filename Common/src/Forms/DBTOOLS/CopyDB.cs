using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Data.SQLite;
using DataBaseSQLite;

namespace Common.Forms
{
    /// <summary>
    /// Копирование базы данных в другой файл.
    /// </summary>
    public class CopyDB : Form
    {
        private TextBox txtFile;
        private Button btnBrowse;
        private Button btnCopy;
        private Button btnClose;

        public CopyDB()
        {
            Text = "Копирование базы данных";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(460, 100);
            Controls.Add(new Label { Text = "Копировать базу данных в файл:", Location = new Point(10, 12), AutoSize = true });
            txtFile = new TextBox { Name = "txtFile", Location = new Point(10, 32), Width = 400 };
            btnBrowse = new Button { Text = "...", Location = new Point(416, 30), Width = 34 };
            btnBrowse.Click += btnBrowse_Click;
            btnCopy = new Button { Name = "btnCopy", Text = "Копировать", Location = new Point(270, 66), Width = 95 };
            btnCopy.Click += btnCopy_Click;
            btnClose = new Button { Text = "Закрыть", Location = new Point(375, 66), Width = 75, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { txtFile, btnBrowse, btnCopy, btnClose });
            CancelButton = btnClose;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog { Filter = "База данных|*.db", Title = "Копия базы данных" })
            {
                if (sfd.ShowDialog(this) == DialogResult.OK)
                    txtFile.Text = sfd.FileName;
            }
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            string fileName = txtFile.Text;
            if (string.IsNullOrEmpty(fileName))
                return;
            try
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);
                // Целостная копия открытой базы средствами SQLite.
                using (SQLiteConnection conn = new SQLiteConnection(VDB.ConnectionString))
                using (SQLiteCommand cmd = new SQLiteCommand("VACUUM INTO @file", conn))
                {
                    conn.Open();
                    cmd.Parameters.AddWithValue("@file", fileName);
                    cmd.ExecuteNonQuery();
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MsgBox.MsgBox.Show(this, "Не удалось скопировать базу данных:\n" + ex.Message, Interfaces.IMsgBox.MsgBoxType.Error);
            }
        }
    }
}
