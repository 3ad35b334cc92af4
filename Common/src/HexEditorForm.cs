/*
 * Shows a byte array in a form with a hex edit box docked on the left and a linked box filling the
 * rest, split by a one-pixel splitter. The constructor links the two boxes, and LoadData hands the
 * bytes to the hex box.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
    public class HexEditorForm : Common.Forms.BaseForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Splitter splitter1;
        private LinkedBox m_edtASCII;
        private HexEditBox m_edtHex;

        public HexEditorForm()
        {
            InitializeComponent();
            // The link is set after InitializeComponent because both boxes are only created there.
            m_edtHex.LinkDisplay(m_edtASCII);
        }
        /// <summary>
        /// Passes the bytes straight to the hex box. The linked box is updated only through the
        /// link set in the constructor.
        /// </summary>
        public void LoadData(byte[] Data)
        {
            m_edtHex.LoadData(Data);
        }
        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.m_edtASCII = new LinkedBox();
            this.m_edtHex = new HexEditBox();
            this.SuspendLayout();
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(168, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(1, 314);
            this.splitter1.TabIndex = 5;
            this.splitter1.TabStop = false;
            // 
            // m_edtASCII
            // 
            this.m_edtASCII.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_edtASCII.Location = new System.Drawing.Point(168, 0);
            this.m_edtASCII.Name = "m_edtASCII";
            this.m_edtASCII.Size = new System.Drawing.Size(373, 314);
            this.m_edtASCII.TabIndex = 4;
            this.m_edtASCII.Text = "foo";
            // 
            // m_edtHex
            // 
            this.m_edtHex.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_edtHex.Location = new System.Drawing.Point(0, 0);
            this.m_edtHex.Name = "m_edtHex";
            this.m_edtHex.Size = new System.Drawing.Size(168, 314);
            this.m_edtHex.TabIndex = 3;
            this.m_edtHex.Text = "richTextBox1";
            // 
            // HexEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(541, 314);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.m_edtASCII);
            this.Controls.Add(this.m_edtHex);
            this.Name = "HexEditorForm";
            this.TabText = "Бинарный редактор данных";
            this.Text = "Бинарный редактор данных";
            this.ResumeLayout(false);
        }

        #endregion

    }
}
