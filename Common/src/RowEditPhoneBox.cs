/*
 * Edits a phone number in a form row, using a masked text box inside a white panel that is added
 * to the base row's MainPanel. Values set through SetValue, values read through GetValue, and text
 * left behind when focus leaves the box all pass through MakeRightPhone. That method trims the
 * string, removes spaces and left-pads results shorter than ten characters with spaces. GetValue
 * trims the normalized text, so the padding is not part of the returned value. ReadOnly is passed
 * on to the inner box, which also switches its background color.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Common
{
    public class RowEditPhoneBox : RowEdit
    {
        private IContainer components;
        private Panel WhitePanel;
        public MaskedTextBox PhoneBox;

        /// <summary>
        /// Режим Только для чтения у дочернего элемента
        /// </summary>
        public override bool ReadOnly
        {
            get
            {
                return PhoneBox.ReadOnly;
            }
            set
            {
                PhoneBox.ReadOnly = value;
                // Editable boxes are painted white and read-only ones take their color from
                // application settings, so the look follows the flag on every set.
                if (!value) PhoneBox.BackColor = System.Drawing.Color.White;
                else PhoneBox.BackColor = Properties.Settings.Default.ColorDisabledRowEdit;
            }
        }

        /// <summary>
        /// Конструктор со входными параметрами
        /// </summary>
        /// <param name="RECIe"></param>
        public RowEditPhoneBox(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {
            // InitializeComponent must run after the base constructor, because it adds to
            // MainPanel and positions FieldCaption and bBottomBorder, which come from the base
            // class.
            InitializeComponent();
        }
        public RowEditPhoneBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Очистить запись
        /// </summary>
        public override void ClearRecord()
        {
            base.ClearRecord();
            PhoneBox.Text = String.Empty;
        }
        /// <summary>
        /// Исправить строку номера на правильную для записи
        /// </summary>
        /// <param name="p_phone"></param>
        /// <returns></returns>
        public static string MakeRightPhone(string p_phone)
        {
            String paramReturn = p_phone;
            paramReturn = paramReturn.Trim();

            // Splitting on single spaces and joining the parts drops every inner space, so "999
            // 123 45 67" becomes "9991234567"; empty parts from runs of spaces add nothing.
            String[] ss = paramReturn.Split(new char[] { ' ' });
            if (ss.Length > 1)
            {
                paramReturn = String.Empty;
                foreach (String s in ss)
                {
                    paramReturn += s;
                }
            }

            // Short results get iLenghtNew + 1 leading spaces, since the loop bound is inclusive.
            // For "12345" that is 9 - 5 + 1 = 5 spaces, giving 10 characters. A 9-character
            // number gets one space, and an empty one gets 13.
            if (paramReturn.Length < 10)
            {
                int iLenghtNew = paramReturn.Length;
                // A 2- or 3-character number gets a larger pad, so "123" gets 8 + 1 = 9 spaces and
                // becomes 12 characters; ten or more characters are left unpadded.
                if (iLenghtNew < 2) iLenghtNew = 12 - iLenghtNew;
                else if (iLenghtNew < 4) iLenghtNew = 11 - iLenghtNew;
                else if (iLenghtNew <= 7) iLenghtNew = 9 - iLenghtNew;
                else iLenghtNew = 9 - iLenghtNew;

                for (int i = 0; i <= iLenghtNew; i++)
				{
                    paramReturn = ' ' + paramReturn;
				}
                
            }

            return paramReturn;
        }

        /// <summary>
        /// Метод для установки значения в строку
        /// </summary>
        /// <param name="vVal"></param>
        public override void SetValue(object[] vVal)
        {
            String strNum = String.Empty;
            // A null first element is treated as an empty number rather than calling ToString on
            // null.
            if (vVal[0] != null)
            {
                strNum = vVal[0].ToString();
            }
            PhoneBox.Text = MakeRightPhone(strNum);
        }

        /// <summary>
        /// Метод для получения значения строки
        /// </summary>
        /// <returns></returns>
        public override object GetValue()
        {
            // The box text is normalized in place before it is read, and Trim then strips the
            // padding from the returned value.
            PhoneBox.Text = MakeRightPhone(PhoneBox.Text);
            return PhoneBox.Text.Trim();
        }

        /// <summary>
        /// Normalizes the text as soon as focus leaves the box, in the same way GetValue does.
        /// </summary>
        private void PhoneBox_Leave(object sender, EventArgs e)
        {
            PhoneBox.Text = MakeRightPhone(PhoneBox.Text);            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// PhoneBox sits borderless in WhitePanel, which fills MainPanel; its mask takes ten
        /// digits, and both Text and clipboard copies exclude prompts and the mask's literal
        /// spaces.
        /// </summary>
        private void InitializeComponent()
        {
            this.WhitePanel = new System.Windows.Forms.Panel();
            this.PhoneBox = new System.Windows.Forms.MaskedTextBox();
            this.MainPanel.SuspendLayout();
            this.WhitePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.Controls.Add(this.WhitePanel);
            this.MainPanel.Controls.SetChildIndex(this.bBottomBorder, 0);
            this.MainPanel.Controls.SetChildIndex(this.FieldCaption, 0);
            this.MainPanel.Controls.SetChildIndex(this.WhitePanel, 0);
            // 
            // FieldCaption
            // 
            this.FieldCaption.Location = new System.Drawing.Point(0, 0);
            // 
            // bBottomBorder
            // 
            this.bBottomBorder.Location = new System.Drawing.Point(0, 20);
            this.bBottomBorder.Size = new System.Drawing.Size(420, 2);
            // 
            // WhitePanel
            // 
            this.WhitePanel.BackColor = System.Drawing.Color.White;
            this.WhitePanel.Controls.Add(this.PhoneBox);
            this.WhitePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WhitePanel.Location = new System.Drawing.Point(200, 0);
            this.WhitePanel.Name = "WhitePanel";
            this.WhitePanel.Size = new System.Drawing.Size(220, 20);
            this.WhitePanel.TabIndex = 6;
            // 
            // PhoneBox
            // 
            this.PhoneBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.PhoneBox.CutCopyMaskFormat = System.Windows.Forms.MaskFormat.ExcludePromptAndLiterals;
            this.PhoneBox.Location = new System.Drawing.Point(6, 4);
            this.PhoneBox.Mask = "999 999 99 99";
            this.PhoneBox.Name = "PhoneBox";
            this.PhoneBox.Size = new System.Drawing.Size(199, 13);
            this.PhoneBox.TabIndex = 7;
            this.PhoneBox.TextMaskFormat = System.Windows.Forms.MaskFormat.ExcludePromptAndLiterals;
            this.PhoneBox.Leave += new System.EventHandler(this.PhoneBox_Leave);
            // 
            // RowEditPhoneBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.Name = "RowEditPhoneBox";
            this.MainPanel.ResumeLayout(false);
            this.WhitePanel.ResumeLayout(false);
            this.WhitePanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
