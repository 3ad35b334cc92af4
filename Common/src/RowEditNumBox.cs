/*
 * Provides a numeric field for a row editor: a NumEditBox inside a padded panel, whose text
 * GetValue always reads back as a decimal, with commas and dots both mapped to the system
 * separator. The bounds _min and _max start at the full int range. setMin and setMax narrow them
 * and pull the current value back into range through SetValue. Each text change checks the bounds
 * and raises OnValueChanged, while leaving the box clamps the typed number. The panel and the box
 * are recoloured together for the read-only, active, auto-set and keystroke states.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Interfaces;
using Sets;
using System.ComponentModel;


namespace Common
{
    public class RowEditNumBox : RowEdit
    {
        /// <summary>
        /// Inclusive int bounds. They are compared with a decimal in MyTextBox_TextChanged and with
        /// a double in MyTextBox_Leave.
        /// </summary>
        private int _min;
        private int _max;
        private IContainer components;
        private Panel WhitePnl;
        private Common.NumEdit.NumEditBox MyTextBox;

        /// <summary>
        /// Raised at the end of MyTextBox_TextChanged, so handlers run after the field has already
        /// been marked or unmarked as out of range.
        /// </summary>
        public override event EventHandler OnValueChanged;
        public override void ClearRecord()
        {
            base.ClearRecord();
            // GetValue reads empty text as 0m, so a cleared field reports zero rather than null.
            MyTextBox.Text = string.Empty;
        }
                

        /// <summary>
        /// Forwards to the box's CanNagetive flag, which the designer sets to false.
        /// </summary>
        public bool CanNegative
        {
            get
            {
                return MyTextBox.CanNagetive;
            }
            set
            {
                MyTextBox.CanNagetive = value;
            }
        }

        /// <summary>
        /// The box copies the panel's new colour, so read-only shows the configured disabled colour
        /// on both, and editable shows white on both.
        /// </summary>
        public override bool ReadOnly
        {
            get
            {
                return MyTextBox.ReadOnly;
            }
            set
            {
                MyTextBox.ReadOnly = value;
                if (value)
                {
                    WhitePnl.BackColor = Common.Properties.Settings.Default.ColorDisabledRowEdit;
                }
                else
                {
                    WhitePnl.BackColor = System.Drawing.Color.White;
                }
                MyTextBox.BackColor = WhitePnl.BackColor;
            }
        }

        /// <summary>
        /// Because the bounds start at Int32.MinValue and Int32.MaxValue, nothing is marked out of
        /// range until setMin or setMax is called.
        /// </summary>
        public RowEditNumBox(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {
            InitializeComponent();
            _min = Int32.MinValue;
            _max = Int32.MaxValue;
            ShowLeftBorder = false;
            ShowRightBorder = false;
            MyTextBox.TextChanged += MyTextBox_TextChanged;
        }

        protected override RowEditDisplayState DisplayState
        {
            get { return base.DisplayState; }
            set
            {
                base.DisplayState = value;
            }
        }

        public override void ActivateIt()
        {
            base.ActivateIt();
            WhitePnl.BackColor = System.Drawing.Color.White;
        }
        public override void DeactivateIt()
        {
            base.DeactivateIt();
            // Only the panel turns ButtonFace here, and ActivateIt restores it to white.
            WhitePnl.BackColor = Color.FromKnownColor(KnownColor.ButtonFace);
        }


        public override void SetValue(object[] vVal)
        {            
            // Only vVal[0] is used, so an empty array throws IndexOutOfRangeException.
            SetValue(vVal[0]);
            // In New state a loaded non-zero value is coloured yellow as auto-set. Commas and dots
            // are both mapped to the system separator, so "1,5" and "1.5" count alike. Empty, zero
            // or non-number values keep the normal colour.
            decimal d;
            if (RECIe.EditState == CommonEnums.RowEditorState.New && !string.IsNullOrEmpty(Convert.ToString(vVal[0])) && decimal.TryParse(vVal[0].ToString().Replace(',', GlobSet.SystemNumberSeparator).Replace('.', GlobSet.SystemNumberSeparator), out d) && d != 0)
            {                
                MarkAutoSet();
            }
        }

        public override bool SetValue(object obj)
        {
            if (RECIe.EditState == CommonEnums.RowEditorState.New || RECIe.EditState == CommonEnums.RowEditorState.Clone)
            {
                decimal d = 0;
                if (decimal.TryParse(Convert.ToString(obj), out d))
                {
                    if (d != 0)
                    {
                        MyTextBox.Text = Convert.ToString(obj).Trim();
                        MyTextBox_Leave(null, null);
                        // HasChanged is cleared after the write so that a loaded value does not
                        // count as a user edit; only MyTextBox_KeyPress sets it back to true.
                        HasChanged = false;
                        RowEditDateBox.DoReDependCombos(RECIe, Name);
                        return true;
                    }
                    else
                    {
                        MyTextBox.Text = Convert.ToString(obj).Trim();                        
                        HasChanged = false;
                        RowEditDateBox.DoReDependCombos(RECIe, Name);
                        return true;
                    }
                }
                else
                {                    
                    // Unparseable input is dropped silently: the previous text stays in place.
                    return true;
                }
            }
            else
            {
                string get = Convert.ToString(obj).Trim();
                MyTextBox.Text = get;
                MyTextBox_Leave(null, null);
                HasChanged = false;
                RowEditDateBox.DoReDependCombos(RECIe, Name);
                return true;
            }
        }

        /// <summary>
        /// The panel takes the box's cursor, so its padding looks like part of the input, and the
        /// selection collapses to the start.
        /// </summary>
        private void RowEditTextBox_Load(object sender, EventArgs e)
        {
            WhitePnl.Cursor = MyTextBox.Cursor;
            MyTextBox.SelectionStart = 0;
            MyTextBox.SelectionLength = 0;
        }

        /// <summary>
        /// A click on the panel's 5-pixel padding passes focus to the box.
        /// </summary>
        private void WhitePnl_Click(object sender, EventArgs e)
        {
            MyTextBox.Focus();
        }

        /// <summary>
        /// Always returns a boxed decimal, which the (Decimal) casts in setMax, setMin and
        /// MyTextBox_TextChanged rely on. Empty or unparseable text gives 0m.
        /// </summary>
        public override object GetValue()
        {
                string val = MyTextBox.Text;
                if (MyTextBox.Text.Length == 0)
                {
                    return 0m;
                }
                else
                {
                decimal d = 0;
                // NumEditBox writes ',' as its decimal point (it pads "5" to "5,00"): both marks
                // are read as the system's separator, as MyTextBox_Leave reads them.
                if (decimal.TryParse(MyTextBox.Text.Replace(',', GlobSet.SystemNumberSeparator).Replace('.', GlobSet.SystemNumberSeparator), out d))
                {
                    return d;
                }
                else
                {
                    return 0m;
                }
                }
        }

        public override void MaxChar(string cMaxC)
        {
            // The pattern check fails only for null, so a null argument changes nothing.
            if (cMaxC is string)
            {
                // "p,s" means p digits in total with s of them after the point. For example,
                // "10,2" gives BeforePoint 8 and AfterPoint 2, and "5" gives 5 and 0. If a part
                // does not parse, the current settings are kept.
                string[] cBrTacki = cMaxC.Split(',');
                if (cBrTacki.Length > 1)
                {
                    int pre = 0, post = 0;
                    if (int.TryParse(cBrTacki[0], out pre)
                        && int.TryParse(cBrTacki[1], out post))
                    {
                        MyTextBox.BeforePoint = pre - post;
                        MyTextBox.AfterPoint = post;
                    }
                }
                else
                {
                    int pre = 0;
                    if (int.TryParse(cBrTacki[0], out pre))
                    {
                        MyTextBox.BeforePoint = pre;
                        MyTextBox.AfterPoint = 0;
                    }
                }
            }
        }

        /// <summary>
        /// For example, if the value is 150 and setMax(100) is called, SetValue(100) rewrites the
        /// text as "100". A value already in range is left untouched.
        /// </summary>
        public void setMax(int value)
        {
            _max = value;
            if ((Decimal)this.GetValue() > (Decimal)_max)
            {
                this.SetValue(_max);
            }
        }

        /// <summary>
        /// Mirrors setMax: a value below the new minimum is replaced through SetValue with the
        /// bound itself.
        /// </summary>
        public void setMin(int value)
        {
            _min = value;
            if ((Decimal)this.GetValue() < (Decimal)_min)
            {
                this.SetValue(_min);
            }
        }


        private void MyTextBox_Leave(object sender, EventArgs e)
        {
            if (MyTextBox.Text.Trim() == "-")
            {
                MyTextBox.Text = string.Empty;
            }
            if (!string.IsNullOrEmpty(MyTextBox.Text))
            {
                double val = Convert.ToDouble(MyTextBox.Text.Replace(',', GlobSet.SystemNumberSeparator).Replace('.', GlobSet.SystemNumberSeparator));
                bool changed = false;
                if (val > _max)
                {
                    val = _max;
                    changed = true;
                }
                if (val < _min)
                {
                    val = _min;
                    changed = true;
                }
                if (changed)
                {
                    MyTextBox.Text = Convert.ToString(val);
                }
            }
        }

        /// <summary>
        /// Out-of-range text is only marked coral while it is being typed; it is corrected later in
        /// MyTextBox_Leave or by setMin and setMax.
        /// </summary>
        private void MyTextBox_TextChanged(object sender, EventArgs e)
        {            
            Decimal val = (Decimal)this.GetValue();
            if (val > _max)
            {
                MarkBadValue(Color.Coral);
            }
            else if (val < _min)
            {
                MarkBadValue(Color.Coral);
            }
            else
            {
                UnMarkBadValue();                
            }
            if (OnValueChanged != null)
            {
                this.OnValueChanged(this, e);
            }
        }

        /// <summary>
        /// Any keystroke in an editable box resets both colours to white, which removes yellow
        /// auto-set or other marking, and flags the field as edited.
        /// </summary>
        private void MyTextBox_KeyPress(Object sender, KeyPressEventArgs e)
        {
            if (this.ReadOnly == false)
            {
                WhitePnl.BackColor = MyTextBox.BackColor = System.Drawing.Color.White;
                HasChanged = true;
            }
        }

        /// <summary>
        /// Sets the same colour on the panel and the box so the field reads as one block, and
        /// attaches the tooltip text to the box.
        /// </summary>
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
            WhitePnl.BackColor = MyTextBox.BackColor = System.Drawing.Color.White;
        }

        public override void SetBackColor(Color colSet)
        {
            MyTextBox.BackColor = WhitePnl.BackColor = colSet;
        }

        /// <summary>
        /// Forwards the digit limits to the box, as MaxChar does when it parses its "p,s" form.
        /// </summary>
        public int AfterPoint
        {
            get
            {
                return MyTextBox.AfterPoint;
            }
            set
            {
                MyTextBox.AfterPoint = value;
            }
        }

        public int BeforePoint
        {
            get
            {
                return MyTextBox.BeforePoint;
            }
            set
            {
                MyTextBox.BeforePoint = value;
            }
        }

        public int DecimalLength
        {
            get
            {
                return MyTextBox.DecimalLength;
            }
            set
            {
                MyTextBox.DecimalLength = value;
            }
        }

        #region Designer
        /// <summary>
        /// Disposes the components container when one exists, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer sets 4 digits before and 3 after the point, with the initial text "0,000".
        /// The constructor later turns off the borders that are switched on here.
        /// </summary>
        private void InitializeComponent()
        {
            this.WhitePnl = new System.Windows.Forms.Panel();
            this.MyTextBox = new Common.NumEdit.NumEditBox();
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
            this.WhitePnl.Margin = new System.Windows.Forms.Padding(10, 11, 10, 11);
            this.WhitePnl.Name = "WhitePnl";
            this.WhitePnl.Padding = new System.Windows.Forms.Padding(5);
            this.WhitePnl.Size = new System.Drawing.Size(209, 22);
            this.WhitePnl.TabIndex = 5;
            this.WhitePnl.Click += new System.EventHandler(this.WhitePnl_Click);
            // 
            // MyTextBox
            // 
            this.MyTextBox.AfterPoint = 3;
            this.MyTextBox.AllowNegative = false;
            this.MyTextBox.BeforePoint = 4;
            this.MyTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.MyTextBox.CanNagetive = false;
            this.MyTextBox.DecimalLength = 3;
            this.MyTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MyTextBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.MyTextBox.Location = new System.Drawing.Point(5, 5);
            this.MyTextBox.Name = "MyTextBox";
            this.MyTextBox.Size = new System.Drawing.Size(199, 13);
            this.MyTextBox.TabIndex = 0;
            this.MyTextBox.Text = "0,000";
            this.MyTextBox.TextChanged += new System.EventHandler(this.MyTextBox_TextChanged);
            this.MyTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MyTextBox_KeyPress);
            this.MyTextBox.Leave += new System.EventHandler(this.MyTextBox_Leave);
            // 
            // RowEditNumBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.Name = "RowEditNumBox";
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
