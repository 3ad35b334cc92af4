/*
 * A label control that paints its Text with a chosen horizontal alignment and can size itself to
 * the text. When AutoSizeByText is on, each text change measures the string and resizes the
 * control to fit. Alignment and location changes trigger a repaint.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Common.CustomControls
{
    public class TranspLabel : System.Windows.Forms.Control
    {
        System.Drawing.StringFormat _DrawFormat;
        
        public TranspLabel()
            : base()
        {
            _DrawFormat = new StringFormat();
            _DrawFormat.Alignment = StringAlignment.Near;
        }

        /// <summary>
        /// Adds a small margin to the measured text: 5 px to the width and 2 px to the height,
        /// truncated to ints. For example, 63.7 x 13.2 gives 68 x 15.
        /// </summary>
        protected void MakeSize()
        {

            Graphics g = this.CreateGraphics();
            SizeF s = g.MeasureString(Text, Font);

            this.Size = new Size(this.Width = (int)s.Width + 5, (int)s.Height + 2);
            g.Dispose();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                return base.CreateParams;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (_AutoSize)
                MakeSize();
            Refresh();
        }
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
        }

        private bool _AutoSize;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Text is laid out in the whole client rectangle, so it wraps at the control's width
            // and the alignment places it horizontally.
            e.Graphics.DrawString(Text, Font, new SolidBrush(ForeColor), ClientRectangle,_DrawFormat);
        }
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            Refresh();

        }
        [Browsable(true)]
        public  StringAlignment TextAlign
        {
            get { return _DrawFormat.Alignment; }
            // Repaints only when the alignment actually changes.
            set { if (_DrawFormat.Alignment != value) { _DrawFormat.Alignment = value; Refresh(); } }
        }
 
        [Browsable(true)]
        public bool AutoSizeByText
        { get { return _AutoSize; } set { if (_AutoSize!=value) { _AutoSize = value; MakeSize(); } } }
    }
}
