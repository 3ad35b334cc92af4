/*
 * Provides a price field for a row editor: a NumEditBox limited to 2 decimals. SetValue turns dots
 * into commas and cuts the fraction to two digits, and GetValue parses the text after the same
 * dot-to-comma mapping. It has no bounds, and MaxChar does nothing. Both text changes and
 * keystrokes set HasChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Interfaces;


namespace Common
{
    public class RowEditPriceBox : RowEdit
    {
        RowEditor MainEditor;
        private System.ComponentModel.IContainer components;
        private Panel WhitePnl;
        private Common.NumEdit.NumEditBox PriceEd;

        public override bool ReadOnly
        {
            get
            {
                return PriceEd.ReadOnly;
            }
            set
            {
                // Setting editable only turns the box white; the panel keeps its current colour.
                PriceEd.ReadOnly = value;
                if (value == false)
                {
                    PriceEd.BackColor = System.Drawing.Color.White;
                }
                else
                {
                    PriceEd.BackColor = WhitePnl.BackColor = Common.Properties.Settings.Default.ColorDisabledRowEdit;
                }
            }
        }

        public RowEditPriceBox(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {
            InitializeComponent();
            // These lines replace the designer's BeforePoint of 11 with 10.
            PriceEd.AfterPoint = 2;
            PriceEd.BeforePoint = 10;
            ShowRightBorder = false;
            ShowLeftBorder = false;
            PriceEd.KeyPress += PriceEd_KeyPress;
        }

        public override void ClearRecord()
        {
            base.ClearRecord();
            PriceEd.Text = string.Empty;
        }

        public override void SetTabIndex(int NewTabIndex)
        {
            base.SetTabIndex(NewTabIndex);
            this.PriceEd.TabIndex = NewTabIndex;
        }

        /// <summary>
        /// The fraction is cut off, not rounded. For example, "12.3456" becomes "12,3456" and then
        /// "12,34". In "1.2.3", everything after the second separator is dropped, which gives
        /// "1,2".
        /// </summary>
        public override void SetValue(object[] vVal)
        {
            string price = Convert.ToString(vVal[0]).Trim(' ');
            price = price.Replace('.', ',');

            if (price.IndexOf(",") != -1)
            {
                string[] pr = price.Split(',');
                price = pr[0] + "," + pr[1].Substring(0, Math.Min(2, pr[1].Length));
            }

            PriceEd.Text = price;
            // This is cleared after the write because PriceEd_TextChanged also sets HasChanged
            // when SetValue writes the text.
            HasChanged = false;
        }

        public override bool SetValue(object obj)
        {
            this.SetValue(new object[] { obj });
            return true;
        }

        private void WhitePnl_Click(object sender, EventArgs e)
        {
            PriceEd.Focus();
        }

        public override object GetValue()
        {
            decimal d = 0;
            // The text is parsed in the current culture with commas, after dots are mapped to
            // commas. The fallback below returns a boxed int 0, not a decimal.
            if (decimal.TryParse(PriceEd.Text.Replace('.', ','), out d))
            {
                return d;
            }
            return 0;
        }

        /// <summary>
        /// Precision is fixed by the constructor and is not changed here.
        /// </summary>
        public override void MaxChar(string nMaxC)
        {
        }

        private void RowEditPriceBox_Load(object sender, EventArgs e)
        {
            WhitePnl.Cursor = PriceEd.Cursor;
        }

        private void PriceEd_TextChanged(object sender, EventArgs e)
        {
            HasChanged = true;
        }

        private void PriceEd_KeyPress(object sender, KeyPressEventArgs e)
        {
            HasChanged = true;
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
            this.PriceEd = new Common.NumEdit.NumEditBox();
            this.MainPanel.SuspendLayout();
            this.WhitePnl.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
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
            this.WhitePnl.Controls.Add(this.PriceEd);
            this.WhitePnl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WhitePnl.Location = new System.Drawing.Point(151, 0);
            this.WhitePnl.Name = "WhitePnl";
            this.WhitePnl.Padding = new System.Windows.Forms.Padding(5);
            this.WhitePnl.Size = new System.Drawing.Size(209, 22);
            this.WhitePnl.TabIndex = 6;
            // 
            // PriceEd
            // 
            this.PriceEd.AfterPoint = 2;
            this.PriceEd.BeforePoint = 11;
            this.PriceEd.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.PriceEd.CanNagetive = false;
            this.PriceEd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PriceEd.Location = new System.Drawing.Point(5, 5);
            this.PriceEd.Name = "PriceEd";
            this.PriceEd.Size = new System.Drawing.Size(199, 13);
            this.PriceEd.TabIndex = 0;
            this.PriceEd.TextChanged += new System.EventHandler(this.PriceEd_TextChanged);
            // 
            // RowEditPriceBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.Name = "RowEditPriceBox";
            this.ShowLeftBorder = true;
            this.ShowRightBorder = true;
            this.Size = new System.Drawing.Size(362, 24);
            this.Load += new System.EventHandler(this.RowEditPriceBox_Load);
            this.MainPanel.ResumeLayout(false);
            this.WhitePnl.ResumeLayout(false);
            this.WhitePnl.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
