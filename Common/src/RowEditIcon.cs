namespace Common
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;

    /// <summary>
    /// Row editor field that keeps an icon both as a displayed bitmap and as raw bytes for the
    /// database.
    /// </summary>
    public class RowEditIcon : RowEdit
    {
        private byte[] imgBytes;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox picBox;
        private System.Drawing.IconConverter converter = new System.Drawing.IconConverter();
        
        public RowEditIcon(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {
            //component initialization
            InitializeComponent();

            //this form doesnt show border
            ShowLeftBorder = false;
            // InitializeComponent sets both borders to true; these assignments must stay after
            // that call or the borders would show again.
            ShowRightBorder = false;

            // подключаем событие клика по пикбоксу
            picBox.Click += new EventHandler(picBox_Click);

        }
   

        // при клике на пикбоксе - производим выбор иконки.
        private void picBox_Click(object sender, EventArgs e) 
        {
            // открываем диалог выбора иконки
            OpenFileDialog OpenDlg = new OpenFileDialog();
            OpenDlg.Filter = @"Иконки|*.ico";
            if (OpenDlg.ShowDialog() == DialogResult.OK)
            {
                // создаем иконку, выводим в конткол
                System.Drawing.Icon ic = new System.Drawing.Icon(OpenDlg.FileName);
                picBox.Image = ic.ToBitmap();
                // конвертируем иконку в массив байт для последующей записи в базу
                imgBytes = (byte[]) converter.ConvertTo(ic, typeof(byte[]));
                
            }

        }

        public override void SetTabIndex(int NewTabIndex)
        {
           
            base.SetTabIndex(NewTabIndex);                       
        }

        public override void SetValue(object[] vVal)
        {
            // The cached bytes are replaced even when the value is null, so GetValue then returns
            // null and the stored icon is cleared on save.
            imgBytes = (byte[]) vVal[1];
            if (vVal[1] != null)
            {
                // конвертируем байт, прочитанный из базы в иконку
                MemoryStream MStr = new System.IO.MemoryStream((byte[])vVal[1]);
                // The stream must stay open until the icon is drawn into a bitmap, so it is closed
                // only after ToBitmap.
                Icon ic = new System.Drawing.Icon(MStr);

                picBox.Image = ic.ToBitmap();
                MStr.Close();
                // The row grows to the image height plus 4 pixels, e.g. a 32-pixel icon gives a
                // 36-pixel row; with no icon it falls back to 20.
                this.Height =picBox.Image.Height+4;
            }
            else this.Height = 20;

        }

        public override Object GetValue() 
        {
            return imgBytes;
        }

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.picBox = new System.Windows.Forms.PictureBox();
            this.MainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBox)).BeginInit();
            this.SuspendLayout();
            this.MainPanel.Controls.Add(this.picBox);
            this.MainPanel.Controls.SetChildIndex(this.bBottomBorder, 0);
            this.MainPanel.Controls.SetChildIndex(this.FieldCaption, 0);
            this.MainPanel.Controls.SetChildIndex(this.picBox, 0);
            // picBox
            this.picBox.Dock = DockStyle.Fill;
            this.picBox.Location = new System.Drawing.Point(203, 0);
            this.picBox.Name = "picBox";
            this.picBox.Size = new System.Drawing.Size(215, 20);
            this.picBox.TabIndex = 5;
            this.picBox.TabStop = false;
            // RowEditIcon
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "RowEditIcon";

            this.ShowLeftBorder = true;
            ShowRightBorder = true;

            this.MainPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picBox)).EndInit();
            this.ResumeLayout(false);
        }
 
        #endregion
    }
}
