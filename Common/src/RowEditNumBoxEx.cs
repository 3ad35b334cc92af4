/*
 * Shows a NumericUpDown inside a padded panel as a row editor field, with the panel's colour
 * marking the field active or inactive. Loading writes text into the spinner, forces it to parse,
 * then clears the change flag that the spinner's ValueChanged handler sets. Panel clicks pass
 * focus to the spinner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Interfaces;

namespace Common
{
    /// <summary>
    /// Spinner row field with two decimals. GetValue always returns null and MaxChar does nothing,
    /// so only loading and change tracking take effect.
    /// </summary>
    public class RowEditNumBoxEx : RowEdit
    {
        private System.ComponentModel.IContainer components;
        private Panel WhitePnl;
        private NumericUpDown numUD;

        public override bool ReadOnly
        {
            get
            {
                return numUD.ReadOnly;
            }
            set
            {
                // Only the spinner is switched; the panel colour stays as it is.
                numUD.ReadOnly = value;
            }
        }

        public RowEditNumBoxEx(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {            
            InitializeComponent();
        }

        #region Common properties
        public override void ClearRecord()
        {
            base.ClearRecord();
            // Setting Value raises ValueChanged when it differs from the current value, so
            // clearing a non-zero spinner leaves HasChanged true.
            numUD.Value = 0;
        }

        public override void ActivateIt()
        {
            base.ActivateIt();
            WhitePnl.BackColor = System.Drawing.Color.White;
        }
        public override void DeactivateIt()
        {
            base.DeactivateIt();
            // Only the panel is recoloured here; the spinner keeps its own background.
            WhitePnl.BackColor = Color.FromKnownColor(KnownColor.ButtonFace);
        }

        /// <summary>
        /// The inner spinner gets the same index so tabbing reaches it.
        /// </summary>
        public override void SetTabIndex(int NewTabIndex)
        {
            base.SetTabIndex(NewTabIndex);
            this.numUD.TabIndex = NewTabIndex;
        }

        public override void SetValue(object[] vVal)
        {
            // Only the first element is read, and Convert.ToString turns a null entry into an
            // empty string.
            string get = Convert.ToString(vVal[0]).Trim();            
            numUD.Text = get;                        
            // Reading Value parses the text now rather than on a later validation.
            decimal parsed = numUD.Value;
            // Reset after the assignment because ValueChanged has just set it.
            HasChanged = false;
        }

        private void RowEditTextBox_Load(object sender, EventArgs e)
        {
            // The panel takes the spinner's cursor, so the padding around the spinner looks like
            // part of the field.
            WhitePnl.Cursor = numUD.Cursor;
        }

        private void WhitePnl_Click(object sender, EventArgs e)
        {
            numUD.Focus();
        }

        public override object GetValue()
        {            
            return null;
        }

        public override void MaxChar(string cMaxC)
        {            
        }
        #endregion
        /// <summary>
        /// Any value change, including one made by code, marks the field changed. Loaders clear it
        /// afterwards.
        /// </summary>
        private void numUD_ValueChanged(object sender, EventArgs e)
        {
            // This handler is the field's only source of HasChanged = true.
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
            this.numUD = new System.Windows.Forms.NumericUpDown();
            this.MainPanel.SuspendLayout();
            this.WhitePnl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUD)).BeginInit();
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
            this.FieldCaption.Location = new System.Drawing.Point(0, 0);
            this.FieldCaption.Size = new System.Drawing.Size(148, 22);
            // 
            // bBottomBorder
            // 
            this.bBottomBorder.Location = new System.Drawing.Point(0, 22);
            this.bBottomBorder.Size = new System.Drawing.Size(362, 2);
            // 
            // WhitePnl
            // 
            this.WhitePnl.BackColor = System.Drawing.Color.White;
            this.WhitePnl.Controls.Add(this.numUD);
            this.WhitePnl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WhitePnl.Location = new System.Drawing.Point(148, 0);
            this.WhitePnl.Margin = new System.Windows.Forms.Padding(10, 11, 10, 11);
            this.WhitePnl.Name = "WhitePnl";
            this.WhitePnl.Padding = new System.Windows.Forms.Padding(5);
            this.WhitePnl.Size = new System.Drawing.Size(214, 22);
            this.WhitePnl.TabIndex = 5;
            this.WhitePnl.Click += new System.EventHandler(this.WhitePnl_Click);
            // 
            // numUD
            // 
            this.numUD.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.numUD.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.numUD.DecimalPlaces = 2;
            this.numUD.Location = new System.Drawing.Point(4, 3);
            this.numUD.Margin = new System.Windows.Forms.Padding(0);
            this.numUD.Maximum = new decimal(new int[] {
            1569325055,
            23283064,
            0,
            0});
            this.numUD.Name = "numUD";
            this.numUD.Size = new System.Drawing.Size(208, 16);
            this.numUD.TabIndex = 0;
            this.numUD.ValueChanged += new System.EventHandler(this.numUD_ValueChanged);
            // 
            // RowEditNumBoxEx
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.Name = "RowEditNumBoxEx";
            this.Size = new System.Drawing.Size(362, 24);
            this.Load += new System.EventHandler(this.RowEditTextBox_Load);
            this.MainPanel.ResumeLayout(false);
            this.WhitePnl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numUD)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
