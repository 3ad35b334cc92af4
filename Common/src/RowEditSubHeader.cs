/*
 * A non-editable row used as a section header in a row editor: it holds no value, passes focus on
 * to the next control, and can lay out extra header labels across the control area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
    public class RowEditSubHeader : RowEdit
    {
        private bool _ReadOnlyField;
        public bool ReadOnlyField
        {
            get { return _ReadOnlyField; }
            set
            {
                if (_ReadOnlyField != value)
                {
                    _ReadOnlyField = value;
                }
            }
        }

        #region Constructors

        public RowEditSubHeader(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {
            InitializeComponent();
            // TabStop is off so tabbing skips the header.
            TabStop = false;
        }

        #endregion

        #region Методы_ввода

        public override void SetTabIndex(int NewTabIndex)
        {
            base.SetTabIndex(NewTabIndex);
        }
        /// <summary>
        /// Values are ignored; the single-object overload forwards here, so setting a header value
        /// never fails.
        /// </summary>
        public override void SetValue(object[] vVal)
        {
        }
        public override bool SetValue(object obj)
        {
            SetValue(new object[] { obj });
            return true;
        }
        public override object GetValue()
        {
            return null;
        }
        protected override void OnGotFocus(EventArgs e)
        {
            // Focus that still arrives is passed forward to the next control in tab order, so the
            // header is not left focused.
            this.SelectNextControl(this, true, false, false, false);
        }

        /// <summary>
        /// Метод устанавливает заголовки
        /// </summary>
        /// <param name="Headers">Массив заголовков</param>
        public void SetHeaders(string[] Headers)
        {
            FieldCaption.Dock = DockStyle.None;
            FieldCaption.Width = RECIe.RowEditor.LabelWidth;
            Label[] Hs = new Label[Headers.Length];
            // The control area is split evenly by integer division: with ControlWidth 210 and
            // three headers each label is 70 wide, placed 0, 70 and 140 pixels after the caption.
            // An empty array divides by zero and throws.
            int localControlWidth = RECIe.RowEditor.ControlWidth / Hs.Length;
            for (int i = 0; i < Hs.Length; i++)
            {
                Hs[i] = new Label();
                Hs[i].BackColor = FieldCaption.BackColor;
                Hs[i].Location = new Point(FieldCaption.Location.X + FieldCaption.Width + localControlWidth * (i), 3);
                Hs[i].ForeColor = FieldCaption.ForeColor;
                Hs[i].Height = FieldCaption.Height;
                Hs[i].Width = localControlWidth;
                Hs[i].AutoSize = false;
                Hs[i].TextAlign = ContentAlignment.TopCenter;
                Hs[i].Text = Headers[i];
                MainPanel.Controls.Add(Hs[i]);
            }
        }
        #endregion

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The caption fills a silver panel in ControlDark, drawing the header as a full-width band
        /// until SetHeaders undocks it.
        /// </summary>
        private void InitializeComponent()
        {
            MainPanel.SuspendLayout();
            SuspendLayout();
            // 
            // MainPanel
            // 
            MainPanel.BackColor = System.Drawing.Color.Silver;
            MainPanel.Size = new System.Drawing.Size(362, 24);
            // 
            // FieldCaption
            // 
            FieldCaption.BackColor = System.Drawing.SystemColors.ControlDark;
            FieldCaption.Dock = System.Windows.Forms.DockStyle.Fill;
            FieldCaption.ForeColor = System.Drawing.SystemColors.ControlText;
            FieldCaption.Size = new System.Drawing.Size(357, 22);
            // 
            // bBottomBorder
            // 
            bBottomBorder.Location = new System.Drawing.Point(3, 22);
            bBottomBorder.Size = new System.Drawing.Size(357, 2);
            // 
            // RowEditSubHeader
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            Name = "RowEditSubHeader";
            ShowLeftBorder = true;
            ShowRightBorder = true;
            Size = new System.Drawing.Size(362, 24);
            MainPanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
