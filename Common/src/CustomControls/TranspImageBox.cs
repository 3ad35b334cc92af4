/*
 * Draws an image stretched over a panel without painting a background, so whatever lies beneath
 * shows through the image's transparent pixels. Changing an edge color repaints at once, and
 * releasing the mouse makes the parent redraw the area under the control.
 */
namespace Common.CustomControls
{
    using System.Windows.Forms;
    using System.Drawing;
    using System.ComponentModel;
    using System.Drawing.Imaging;
    public class TranspImageBox : Panel
    {
        private Color _UpColorEdge;
        private Color _DownColorEdge;
        public Image Image;
        public TranspImageBox()
        {
            // Opaque skips background erasing, leaving what lies underneath for OnPaint to draw
            // over.
            SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint, true);
            UpdateStyles();
        }
        [Browsable(true)]
        public Color UpColorEdge
        {
            get { return _UpColorEdge; }
            set
            {
                // Equal values skip Refresh, avoiding a needless synchronous repaint.
                if (_UpColorEdge != value)
                {
                    _UpColorEdge = value;
                    this.Refresh();
                }
            }
        }

        [Browsable(true)]
        public Color DownColorEdge
        {
            get { return _DownColorEdge; }
            set
            {
                if (_DownColorEdge != value)
                {
                    _DownColorEdge = value;
                    this.Refresh();
                }
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // 0x20 is the Win32 WS_EX_TRANSPARENT extended style, so sibling windows beneath
                // paint first.
                cp.ExStyle |= 0x20;
                return cp;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (Parent != null)
            {
                // Passing true also repaints the parent's child controls inside that rectangle.
                Parent.Invalidate(Bounds, true);
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            pe.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(0, Color.White)),
                0,
                0,
                this.Width,
                this.Height);
            if (Image != null)
            {

                ImageAttributes imageAttributes = new ImageAttributes();
                Rectangle destRect = new Rectangle(0, 0, this.Bounds.Width, this.Bounds.Height);
                // The full image is scaled to the control's size without keeping aspect ratio, so
                // a 100x50 image in a 200x200 box becomes 200x200.
                pe.Graphics.DrawImage(Image, destRect, 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel);
            }
        }
    }
}
