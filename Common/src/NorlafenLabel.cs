/*
 * Label that, after normal painting, draws a one-pixel control-dark line down its right edge.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
    public class NorlafenLabel : Label
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawLine(SystemPens.ControlDark, new Point(Width - 1, 0), new Point(Width - 1, Height));
        }
    }
}
