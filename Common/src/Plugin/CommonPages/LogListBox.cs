/*
 * Owner-draws each object[] item as a row of optional green marker, record-type icon, sender icon,
 * timestamp and message. Slots are read by position: 0 a LogRecordType, 1 the sender Type, 2 a
 * DateTime, 3 the message string, 4 a string whose non-empty value adds the marker. Other items
 * get only a background, and LogPage chooses the icons, with Resources.gear as the sender
 * fallback.
 */
using Common.Properties;
using Interfaces.Plugin;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Common.Plugin.CommonPages
{
    public class LogListBox : ListBox
    {
        public LogListBox()
            : base()
        {
            // Double buffering stops the per-row painting from flickering; UpdateStyles applies
            // the changed style.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            int XWidthGap = 2;
            int YWidthGap = 3;
            int curXPos = 0;
            Brush curBrush = SystemBrushes.WindowText;
            // Windows can request drawing with index -1, such as for an empty list, so only real
            // items are painted.
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    e.Graphics.FillRectangle(SystemBrushes.ActiveCaption, e.Bounds);
                    curBrush = SystemBrushes.ActiveCaptionText;
                }
                else
                {
                    e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                    curBrush = SystemBrushes.WindowText;
                }

                if (Items[e.Index] is object[])
                {
                    object[] curDataRow = (object[])Items[e.Index];
                    if (curDataRow != null)
                    {
                        // Slot 4 is cast to string, so it must hold a string or null; the marker
                        // is a square Height-1 wide at the left edge, drawn first so icons paint
                        // over it.
                        if (!String.IsNullOrEmpty((string)curDataRow[4]))
                        {
                            e.Graphics.FillRectangle(Brushes.Green, new Rectangle(e.Bounds.Left, e.Bounds.Y, e.Bounds.Height - 1, e.Bounds.Height));
                        }

                        Image imgType = null;
                        if (curDataRow[0] is LogRecordType)
                        {
                            imgType = LogPage.DefineLogImage((LogRecordType)curDataRow[0]);
                            curXPos += e.Bounds.X + XWidthGap;
                            // With YWidthGap 3, icons sit at Y+2, one pixel above the text. A warning
                            // has no type icon.
                            if (imgType != null)
                                e.Graphics.DrawImage(imgType, new Rectangle(curXPos, e.Bounds.Y + YWidthGap - 1, 16, 16));
                        }

                        Image imgSender = Resources.gear;
                        if (curDataRow[1] is System.Type)
                        {
                            if (curDataRow[1] != null)
                            {
                                imgSender = LogPage.DefineSenderImage(curDataRow[1] as System.Type);
                            }
                        }
                        // The sender icon always sits 18 pixels past curXPos: with Bounds.X of 0
                        // and a type icon, the type icon is at 2 and the sender at 20.
                        curXPos += 16 + XWidthGap;
                        if (imgSender == null)
                        {
                            imgSender = Resources.gear;
                        }

                        e.Graphics.DrawImage(imgSender, new Rectangle(curXPos, e.Bounds.Y + YWidthGap - 1, 16, 16));

                        // The timestamp then moves on by the type image's own width, so a 16-pixel
                        // type image in that example puts it at 36.
                        if (imgType != null)
                        {
                            curXPos += imgType.Width;
                        }

                        string TimeText = Common.UserHelper.TimeHelper.TimeTo_dd_MM_yy_HH_mm_ss_ffff((DateTime)curDataRow[2]);
                        e.Graphics.DrawString(TimeText, this.Font, curBrush, curXPos, e.Bounds.Y + YWidthGap);

                        // The message follows the measured timestamp width plus the 2-pixel gap.
                        curXPos += (int)e.Graphics.MeasureString(TimeText, this.Font).Width + XWidthGap;

                        e.Graphics.DrawString((string)curDataRow[3], this.Font, curBrush, curXPos, e.Bounds.Y + YWidthGap);
                    }
                }
            }
        }
    }
}
