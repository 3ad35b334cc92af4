/*
 * Wraps a CoordinateTextBox in a white, padded panel so that it serves as one row of the record
 * editor, holding a single latitude or longitude in fractional degrees. Values come in through
 * SetValue, optionally with a display format and a column mask, and go out through GetValue. The
 * _IsEmpty flag lets an untouched or cleared field report null instead of the number the box still
 * shows. Any typing marks the row as changed and forwards OnValueChanged to listeners.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common.Editor.Controls;
using Interfaces;

namespace Common
{
    /// <summary>
    /// Поле координаты (широта или долгота) на основе CoordinateTextBox. Хранит значение в долях градуса.
    /// </summary>
    public class RowEditCoordinateBox : RowEdit
    {
        private IContainer components;
        private Panel WhitePnl;
        public CoordinateTextBox CoordBox;
        /// <summary>
        /// True while the field holds no value. GetValue then returns null even though CoordBox
        /// keeps a number, for example 0 after ClearRecord. The TextChanged handler sets it to
        /// false on any text change.
        /// </summary>
        private bool _IsEmpty = true;

        public override event EventHandler OnValueChanged;

        public RowEditCoordinateBox(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {
            InitializeComponent();
            ShowLeftBorder = false;
            ShowRightBorder = false;
            isClearedField = true;
            // The box and the caption both take their context menu from getPoupUp, so
            // right-clicking either one opens the row's popup.
            CoordBox.ContextMenu = getPoupUp();
            FieldCaption.ContextMenu = getPoupUp();
        }

        public static string DecToGMS_W_Ap_3(double Dec, CoordinateType CoordType)
        {
            return CoordinateTextBox.DecToGMS_W_Ap_3(Dec, CoordType);
        }

        public override bool ReadOnly
        {
            get { return CoordBox.ReadOnly; }
            set
            {
                CoordBox.ReadOnly = value;
                // Read-only paints the box and its surrounding panel with the configured disabled
                // colour, so the whole cell looks inactive. Making it editable restores white on
                // both.
                CoordBox.BackColor = WhitePnl.BackColor = value ? Properties.Settings.Default.ColorDisabledRowEdit : Color.White;
            }
        }

        public override void SetTabIndex(int NewTabIndex)
        {
            base.SetTabIndex(NewTabIndex);
            CoordBox.TabIndex = NewTabIndex;
        }

        /// <summary>
        /// vVal[0] - значение в долях градуса, vVal[1] - формат вывода (CoordinatesFormatEnum),
        /// vVal[2] - маска колонки ("X.." - долгота, "Y.." - широта)
        /// </summary>
        public override void SetValue(object[] vVal)
        {
            // Format and mask are applied before the value is assigned. A missing element, an
            // element of the wrong type or an empty mask string leaves the previous setting in
            // place.
            if (vVal.Length > 1 && vVal[1] is CoordinatesFormatEnum)
                CoordBox.Format = (CoordinatesFormatEnum)vVal[1];
            if (vVal.Length > 2 && !string.IsNullOrEmpty(Convert.ToString(vVal[2])))
                CoordBox.CoordinateMask = Convert.ToString(vVal[2]);
            SetValue(vVal[0]);
            // Loading is not a user edit. If assigning the value raised TextChanged, the handler
            // has already set HasChanged, so it is cleared here and a freshly loaded row counts as
            // unchanged.
            HasChanged = false;
        }

        public override bool SetValue(object obj)
        {
            float val;
            // Anything whose string form parses as a float under the current culture is accepted,
            // for example the double 41.5 or the string "41.5" where the dot is the decimal
            // separator.
            if (obj != null && obj != DBNull.Value && float.TryParse(Convert.ToString(obj), out val))
            {
                CoordBox.Value = val;
                _IsEmpty = false;
                return true;
            }
            _IsEmpty = true;
            // Null and DBNull are valid empty values and return true. Other unparsable input
            // returns false and leaves the field empty, while CoordBox keeps its previous number.
            return obj == null || obj == DBNull.Value;
        }

        public override object GetValue()
        {
            if (_IsEmpty)
                return null;
            return CoordBox.Value;
        }

        /// <summary>
        /// Zeroes the box first and then marks the field empty. Setting Value may fire TextChanged,
        /// whose handler sets _IsEmpty to false, so the reverse order would leave the field looking
        /// filled.
        /// </summary>
        public override void ClearRecord()
        {
            base.ClearRecord();
            CoordBox.Value = 0;
            _IsEmpty = true;
        }

        private void CoordBox_TextChanged(object sender, EventArgs e)
        {
            // Any text change, including one caused by assigning Value in code, counts as a value
            // being present.
            _IsEmpty = false;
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
            this.CoordBox = new Common.Editor.Controls.CoordinateTextBox();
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
            this.WhitePnl.Controls.Add(this.CoordBox);
            this.WhitePnl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WhitePnl.Name = "WhitePnl";
            this.WhitePnl.Padding = new System.Windows.Forms.Padding(5, 5, 5, 2);
            this.WhitePnl.TabIndex = 5;
            // 
            // CoordBox
            // 
            this.CoordBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.CoordBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CoordBox.Name = "CoordBox";
            this.CoordBox.TabIndex = 0;
            this.CoordBox.TextChanged += new System.EventHandler(this.CoordBox_TextChanged);
            // 
            // RowEditCoordinateBox
            // 
            this.Name = "RowEditCoordinateBox";
            this.MainPanel.ResumeLayout(false);
            this.WhitePnl.ResumeLayout(false);
            this.WhitePnl.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
