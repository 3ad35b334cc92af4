/*
 * Wraps an AdvMaskedTextBox in a white, padded panel so that it serves as one record-editor row
 * whose input follows a mask taken from the column. Because TextMaskFormat excludes prompt and
 * literal characters, the stored value is only the characters the user typed. SetValue loads the
 * mask and the text, GetValue returns the trimmed text or null, and text changes set HasChanged
 * and raise OnValueChanged. Auto-set values are highlighted in yellow until UnMarkAutoSet restores
 * white.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common.Editor.RCtrls.EditSubControls;

namespace Common
{
    /// <summary>
    /// Поле ввода по маске (атрибут Mask колонки). Возвращает введенный текст без литералов маски.
    /// </summary>
    public class RowEditMaskedTextBox : RowEdit
    {
        private IContainer components;
        private Panel WhitePnl;
        public AdvMaskedTextBox MaskedBox;

        public override event EventHandler OnValueChanged;

        public RowEditMaskedTextBox(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {
            InitializeComponent();
            ShowLeftBorder = false;
            ShowRightBorder = false;
        }

        public override bool ReadOnly
        {
            get { return MaskedBox.ReadOnly; }
            set
            {
                MaskedBox.ReadOnly = value;
                MaskedBox.BackColor = WhitePnl.BackColor = value ? Properties.Settings.Default.ColorDisabledRowEdit : Color.White;
            }
        }

        public override void SetTabIndex(int NewTabIndex)
        {
            base.SetTabIndex(NewTabIndex);
            MaskedBox.TabIndex = NewTabIndex;
        }

        /// <summary>
        /// vVal[0] - значение, vVal[1] - маска (пустая маска - ввод без ограничений)
        /// </summary>
        public override void SetValue(object[] vVal)
        {
            // The mask is set before the text. An empty mask string removes the input restriction,
            // and a one-element array keeps the current mask.
            if (vVal.Length > 1)
                MaskedBox.Mask = Convert.ToString(vVal[1]);
            string val = Convert.ToString(vVal[0]);
            // A value whose text is "null" in any letter case loads as an empty field. Null and
            // DBNull already convert to an empty string through Convert.ToString.
            MaskedBox.Text = val.ToLower() == "null" ? string.Empty : val;
            HasChanged = false;
        }

        /// <summary>
        /// Unlike the array overload, this one neither filters the text "null" nor resets
        /// HasChanged, and it always reports success.
        /// </summary>
        public override bool SetValue(object obj)
        {
            MaskedBox.Text = Convert.ToString(obj);
            return true;
        }

        /// <summary> пустое поле - null </summary>
        public override object GetValue()
        {
            // Text excludes prompt and literal characters, so the mask 000-00 filled as 123-45
            // yields "12345". A field that is empty or holds only spaces yields null.
            string val = MaskedBox.Text.Trim();
            return string.IsNullOrEmpty(val) ? null : val;
        }

        public override void ClearRecord()
        {
            base.ClearRecord();
            MaskedBox.Text = string.Empty;
        }

        public override void MaxChar(string nMaxC)
        {
            int nMax;
            // A limit that is not a number, is zero or is negative is ignored, and the previous
            // MaxLength stays.
            if (int.TryParse(nMaxC, out nMax) && nMax > 0)
                MaskedBox.MaxLength = nMax;
        }

        public override void MarkAutoSet()
        {
            base.MarkAutoSet();
            // Yellow shows that the value was filled in automatically, not typed.
            WhitePnl.BackColor = MaskedBox.BackColor = Color.Yellow;
        }

        public override void UnMarkAutoSet()
        {
            base.UnMarkAutoSet();
            // Restores the plain white background on both the panel and the box.
            WhitePnl.BackColor = MaskedBox.BackColor = Color.White;
        }

        private void MaskedBox_TextChanged(object sender, EventArgs e)
        {
            HasChanged = true;
            if (OnValueChanged != null)
                OnValueChanged(this, e);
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
            this.MaskedBox = new Common.Editor.RCtrls.EditSubControls.AdvMaskedTextBox();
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
            this.WhitePnl.Controls.Add(this.MaskedBox);
            this.WhitePnl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WhitePnl.Name = "WhitePnl";
            this.WhitePnl.Padding = new System.Windows.Forms.Padding(5, 5, 5, 2);
            this.WhitePnl.TabIndex = 5;
            // 
            // MaskedBox
            // 
            this.MaskedBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.MaskedBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MaskedBox.Name = "MaskedBox";
            this.MaskedBox.TabIndex = 0;
            this.MaskedBox.TextMaskFormat = System.Windows.Forms.MaskFormat.ExcludePromptAndLiterals;
            this.MaskedBox.TextChanged += new System.EventHandler(this.MaskedBox_TextChanged);
            // 
            // RowEditMaskedTextBox
            // 
            this.Name = "RowEditMaskedTextBox";
            this.MainPanel.ResumeLayout(false);
            this.WhitePnl.ResumeLayout(false);
            this.WhitePnl.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
