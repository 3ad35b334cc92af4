/*
 * Provides a text field for a row editor over TheMyTextBox. SetValue treats the text "null" as
 * empty and can switch the box to multiline, with scroll bars and a given row height. GetValue
 * returns the text trimmed of spaces, or null when nothing is left. Each text change sets
 * HasChanged, resets the colour through UnMarkAutoSet and raises OnValueChanged. AlwaysDeactiveted
 * makes ButtonFace, instead of white, the unmarked colour.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Interfaces;

namespace Common
{
    public class RowEditTextBox : RowEdit
    {
        bool _ReadOnlyField = false;
        private System.ComponentModel.IContainer components;
        private Panel WhitePnl;
        private TheMyTextBox MyTextBox;

        public override event EventHandler OnValueChanged;

        public override bool ReadOnly
        {
            get
            {
                return MyTextBox.ReadOnly;
            }
            set
            {
                MyTextBox.ReadOnly = value;
                if (value == false)
                {
                    MyTextBox.BackColor = System.Drawing.Color.White;
                }
                else
                {
                    // Read-only colours both the box and the panel, while editable only resets the
                    // box to white.
                    MyTextBox.BackColor = WhitePnl.BackColor = Common.Properties.Settings.Default.ColorDisabledRowEdit;
                }
            }
        }

        public bool AlwaysDeactiveted { get; set; }

        public RowEditTextBox(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {
            InitializeComponent();
            ShowLeftBorder = false;
            ShowRightBorder = false;
            MyTextBox.AcceptsReturn = false;
            MyTextBox.AcceptsTab = false;
        }

        #region Common properties
        public override void ActivateIt()
        {
            base.ActivateIt();
            WhitePnl.BackColor = System.Drawing.Color.White;
        }
        public override void DeactivateIt()
        {
            base.DeactivateIt();
            // Only the panel changes colour; ActivateIt sets it back to white.
            WhitePnl.BackColor = Color.FromKnownColor(KnownColor.ButtonFace);
        }

        public override void SetTabIndex(int NewTabIndex)
        {
            base.SetTabIndex(NewTabIndex);
            MyTextBox.TabIndex = NewTabIndex;
        }

        public override void ClearRecord()
        {
            base.ClearRecord();
            MyTextBox.Text = string.Empty;
        }

        public override void SetValue(object[] vVal)
        {
            // "null" is matched without regard to case, so "NULL" also clears the box.
            string get = Convert.ToString(vVal[0]).Trim();
            if (get.ToLower() == "null")
            {
                MyTextBox.Text = "";
            }
            else
            {
                MyTextBox.Text = get;
            }
            // vVal[1] must be a boxed bool and vVal[2] a boxed int, because both are hard casts.
            // With one element, Multiline keeps its earlier setting.
            if (vVal.Length > 1)
            {
                MyTextBox.Multiline = (bool)vVal[1];
            }
            if (MyTextBox.Multiline)
            {
                if (vVal.Length > 2)
                {
                    // The height goes to the control three parents above the box, not to the box
                    // itself.
                    MyTextBox.Parent.Parent.Parent.Height = (int)vVal[2];
                }
                MyTextBox.ScrollBars = ScrollBars.Both;
                WhitePnl.Padding = new Padding(5, 0, 0, 0);
                // Line endings are normalised to CRLF: "a\r\nb\rc" becomes "a\rb\rc" and then
                // "a\r\nb\r\nc".
                MyTextBox.Text = MyTextBox.Text.Replace("\r\n", "\r").Replace("\r", "\r\n");
            }
            else
            {
                WhitePnl.Padding = new Padding(5, 5, 5, 2);
            }

            // This is cleared after the write because MyTextBox_TextChanged set HasChanged on it.
            HasChanged = false;
        }

        public override bool SetValue(object obj)
        {
            SetValue(new object[] { obj });
            return true;
        }

        private void RowEditTextBox_Load(object sender, EventArgs e)
        {
            WhitePnl.Cursor = MyTextBox.Cursor;
        }

        private void WhitePnl_Click(object sender, EventArgs e)
        {
            MyTextBox.Focus();
        }

        public override object GetValue()
        {
            string val = MyTextBox.Text;
            // Only spaces are trimmed. Tabs and line breaks remain, so "\t" is returned as it
            // stands, not as null.
            val = val.TrimStart(' ');
            val = val.TrimEnd(' ');
            if (string.IsNullOrEmpty(val))
            {
                return null;
            }
            else
            {
                return val;
            }
        }

        /// <summary>
        /// A positive number sets the limit. Zero or a negative number leaves the current limit,
        /// and text that is not a number removes the limit.
        /// </summary>
        public override void MaxChar(string nMaxC)
        {
            int nMax = 0;
            if (Int32.TryParse(nMaxC, out nMax))
            {
                if (nMax > 0)
                {
                    MyTextBox.MaxLength = nMax;
                }
            }
            else
            {
                MyTextBox.MaxLength = Int32.MaxValue;
            }
        }
        #endregion
        private void MyTextBox_TextChanged(object sender, EventArgs e)
        {
            HasChanged = true;
            // This runs on every change, including the writes from SetValue, so a yellow auto-set
            // marking must be applied after the value is loaded.
            UnMarkAutoSet();
            if (OnValueChanged != null)
            {
                this.OnValueChanged(this, e);
            }
        }

        #region MarkAutoSet/UnMarkAutoSet
        public override void MarkAutoSet(Color color, string toolTipText)
        {
            WhitePnl.BackColor = MyTextBox.BackColor = color;
            toolTip.SetToolTip(MyTextBox, toolTipText);
        }
        public override void MarkAutoSet()
        {
            WhitePnl.BackColor = MyTextBox.BackColor = System.Drawing.Color.Yellow;
        }
        public override void UnMarkAutoSet()
        {
            // Fields that are always deactivated fall back to ButtonFace, so unmarking does not
            // make them look editable.
            Color colBackCol = this.AlwaysDeactiveted ? SystemColors.ButtonFace : Color.White;
            WhitePnl.BackColor = MyTextBox.BackColor = colBackCol;
        }
        #endregion

        public override void SetBackColor(Color colSet)
        {
            WhitePnl.BackColor = MyTextBox.BackColor = colSet;
        }

        #region Designer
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
            this.MyTextBox = new TheMyTextBox();
            this.MainPanel.SuspendLayout();
            this.WhitePnl.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.BackColor = System.Drawing.Color.Silver;
            this.MainPanel.Controls.Add(this.WhitePnl);
            this.MainPanel.Size = new System.Drawing.Size(362, 24);
            this.MainPanel.Controls.SetChildIndex(this.bBottomBorder, 0);
            this.MainPanel.Controls.SetChildIndex(this.FieldCaption, 0);
            this.MainPanel.Controls.SetChildIndex(this.WhitePnl, 0);
            // 
            // FieldCaption
            // 
            this.FieldCaption.Size = new System.Drawing.Size(148, 22);
            // 
            // bBottomBorder
            // 
            this.bBottomBorder.Location = new System.Drawing.Point(3, 22);
            this.bBottomBorder.Size = new System.Drawing.Size(357, 2);
            // 
            // WhitePnl
            // 
            this.WhitePnl.BackColor = System.Drawing.Color.White;
            this.WhitePnl.Controls.Add(this.MyTextBox);
            this.WhitePnl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WhitePnl.Location = new System.Drawing.Point(151, 0);
            this.WhitePnl.Name = "WhitePnl";
            this.WhitePnl.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.WhitePnl.Size = new System.Drawing.Size(209, 22);
            this.WhitePnl.TabIndex = 5;
            this.WhitePnl.Click += new System.EventHandler(this.WhitePnl_Click);
            // 
            // MyTextBox
            // 
            this.MyTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.MyTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MyTextBox.Location = new System.Drawing.Point(5, 0);
            this.MyTextBox.Name = "MyTextBox";
            this.MyTextBox.Size = new System.Drawing.Size(204, 13);
            this.MyTextBox.TabIndex = 0;
            this.MyTextBox.TextChanged += new System.EventHandler(this.MyTextBox_TextChanged);
            // 
            // RowEditTextBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.Name = "RowEditTextBox";
            this.ShowLeftBorder = true;
            this.ShowRightBorder = true;
            this.Size = new System.Drawing.Size(362, 24);
            this.Load += new System.EventHandler(this.RowEditTextBox_Load);
            this.MainPanel.ResumeLayout(false);
            this.WhitePnl.ResumeLayout(false);
            this.WhitePnl.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
