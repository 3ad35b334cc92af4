/*
 * Stores a whole file as a byte array in one record-editor row. The "..." button reads a file
 * chosen by the user into fileBytes. "Сохранить" writes the held bytes to a path the user picks. A
 * label shows the size. fileBytes is the only state, and every path that changes it calls
 * ShowInfo, so the label and the save button stay in step. Only a load by the user marks the row
 * changed and raises OnValueChanged.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Поле-файл: хранит содержимое файла (массив байт). Кнопка "..." загружает файл с диска,
    /// "Сохранить" выгружает сохраненный файл.
    /// </summary>
    public class RowEditFile : RowEdit
    {
        /// <summary>
        /// Null means there is no file. An empty array is a file of zero bytes and still enables
        /// saving.
        /// </summary>
        private byte[] fileBytes;
        private IContainer components;
        private Panel WhitePnl;
        private Label lblInfo;
        private Button btnLoad;
        private Button btnSave;

        public override event EventHandler OnValueChanged;

        public RowEditFile(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {
            InitializeComponent();
            ShowLeftBorder = false;
            ShowRightBorder = false;
            isClearedField = true;
            FieldCaption.ContextMenu = getPoupUp();
        }

        public override bool ReadOnly
        {
            // Read-only disables only loading. Saving a copy of the held file stays possible.
            get { return !btnLoad.Enabled; }
            set { btnLoad.Enabled = !value; }
        }

        /// <summary>
        /// vVal[1] - содержимое файла (byte[] или null)
        /// </summary>
        public override void SetValue(object[] vVal)
        {
            // With two or more elements the content is taken from vVal[1] and vVal[0] is ignored.
            // With one element it comes from vVal[0]. Anything that is not a byte[] becomes null,
            // which means no file.
            fileBytes = vVal.Length > 1 ? vVal[1] as byte[] : vVal[0] as byte[];
            ShowInfo();
            HasChanged = false;
        }

        public override bool SetValue(object obj)
        {
            // Always returns true. An argument that is not a byte[] simply clears the file, and
            // HasChanged is left as it was.
            fileBytes = obj as byte[];
            ShowInfo();
            return true;
        }

        public override object GetValue()
        {
            return fileBytes;
        }

        public override void ClearRecord()
        {
            base.ClearRecord();
            fileBytes = null;
            ShowInfo();
        }

        private void ShowInfo()
        {
            // For example, a 2048-byte file shows "2048 байт". The save button is enabled only
            // while some bytes are held.
            lblInfo.Text = fileBytes == null ? "(нет файла)" : String.Format("{0} байт", fileBytes.Length);
            btnSave.Enabled = fileBytes != null;
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    // The whole file is read into memory at once. A read error propagates out of
                    // the click handler, and in that case fileBytes and HasChanged stay as they
                    // were.
                    fileBytes = File.ReadAllBytes(dlg.FileName);
                    ShowInfo();
                    HasChanged = true;
                    if (OnValueChanged != null)
                        OnValueChanged(this, e);
                }
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                // The && short-circuits, so the dialog is never shown when there is nothing to
                // save.
                if (fileBytes != null && dlg.ShowDialog(FindForm()) == DialogResult.OK)
                    File.WriteAllBytes(dlg.FileName, fileBytes);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.WhitePnl = new System.Windows.Forms.Panel();
            this.lblInfo = new System.Windows.Forms.Label();
            this.btnLoad = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.MainPanel.SuspendLayout();
            this.WhitePnl.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.Controls.Add(this.WhitePnl);
            this.MainPanel.Controls.SetChildIndex(this.bBottomBorder, 0);
            this.MainPanel.Controls.SetChildIndex(this.FieldCaption, 0);
            this.MainPanel.Controls.SetChildIndex(this.WhitePnl, 0);
            // 
            // WhitePnl
            // 
            this.WhitePnl.BackColor = System.Drawing.Color.White;
            this.WhitePnl.Controls.Add(this.lblInfo);
            this.WhitePnl.Controls.Add(this.btnSave);
            this.WhitePnl.Controls.Add(this.btnLoad);
            this.WhitePnl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WhitePnl.Name = "WhitePnl";
            this.WhitePnl.TabIndex = 5;
            // 
            // lblInfo
            // 
            this.lblInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnLoad
            // 
            this.btnLoad.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Text = "...";
            this.btnLoad.Width = 24;
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // btnSave
            // 
            this.btnSave.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnSave.Name = "btnSave";
            this.btnSave.Text = "Сохранить";
            this.btnSave.Width = 70;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // RowEditFile
            // 
            this.Name = "RowEditFile";
            this.MainPanel.ResumeLayout(false);
            this.WhitePnl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
