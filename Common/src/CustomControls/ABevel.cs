/*
 * Draws a two-pixel etched line along one edge of a panel: a dark line on the edge and a
 * window-coloured line one pixel inside it. Orient picks the edge, and each paint redraws the
 * pair.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Common.CustomControls
{
    public class ABevel : Panel
    {
        private BevelOrient sysOrient;

        /// <summary>
        /// Setting Orient refreshes at once, so the line moves to the new edge without waiting for
        /// another paint.
        /// </summary>
        public BevelOrient Orient { get { return sysOrient; } set { sysOrient = value; this.Refresh(); } }

        public ABevel()
            : base()
        {

        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The pen colour is replaced in every case before drawing. An orientation that matches
            // none of the cases draws nothing and leaves only the base panel painting.
            Pen pn = new Pen(SystemColors.ButtonShadow);


            switch (sysOrient)
            {
                case BevelOrient.TopHorizontal:
                    {
                        pn.Color = SystemColors.ControlDark;
                        e.Graphics.DrawLine(pn, 0, 0, this.Width, 0);
                        pn.Color = SystemColors.Window;
                        e.Graphics.DrawLine(pn, 0, 1, this.Width, 1);
                        break;
                    }
                case BevelOrient.LeftVertical:
                    {
                        pn.Color = SystemColors.ControlDark;
                        e.Graphics.DrawLine(pn, 0, 0, 0, this.Height);
                        pn.Color = SystemColors.Window;
                        e.Graphics.DrawLine(pn, 1, 0, 1, this.Height);
                        break;
                    }
                case BevelOrient.DownHorizontal:
                    {
                        pn.Color = SystemColors.ControlDark;
                        // The bottom and right edges use Height-1 and Width-1 because the last
                        // visible pixel is one less than the size. For example, Height 10 puts the
                        // dark line at y=9 and the light line at y=8.
                        e.Graphics.DrawLine(pn, 0, this.Height-1, this.Width, this.Height - 1);
                        pn.Color = SystemColors.Window;
                        e.Graphics.DrawLine(pn, 0, this.Height-2, this.Width, this.Height - 2);
                        break;
                    }
                case BevelOrient.RightVertical:
                    {
                        pn.Color = SystemColors.ControlDark;
                        e.Graphics.DrawLine(pn, this.Width-1, 0, this.Width-1, this.Height);
                        pn.Color = SystemColors.Window;
                        e.Graphics.DrawLine(pn,this.Width-2, 0, this.Width-2, this.Height);
                        break;
                    }
            }
            pn.Dispose();
        }
    }
}
