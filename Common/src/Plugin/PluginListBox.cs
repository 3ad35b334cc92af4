/*
 * Owner-draws each plugin in the list as a 44-pixel tile showing its picture, name, version and a
 * state icon with text, and opens a context menu when the list is right-clicked. Every item is
 * cast to PluginBase when drawn, so only plugin objects can be added. Each tile is drawn into an
 * off-screen bitmap at local coordinates and then copied onto the list's surface.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Common.Properties;

namespace Common.Plugin
{
    public class PluginListBox : ListBox
    {
        ContextMenuStrip _mnuContext;

        private PluginBase _ActivePlugin;
        private PluginBase _LastActivePlugin;

		public PluginListBox()
        {
            // OwnerDrawFixed makes the list call OnDrawItem for every visible item, and every item
            // is the fixed ItemHeight of 44 set below; IntegralHeight false keeps the control's
            // height from snapping to a multiple of 44.
            DrawMode = DrawMode.OwnerDrawFixed;
            this.IntegralHeight = false;
            this.ItemHeight = 44;
            // The menu is built once here and reused by OnMouseUp for every right-click.
            _mnuContext = new ContextMenuStrip();
            ToolStripMenuItem tsmiStart = new ToolStripMenuItem();
            tsmiStart.Click += tsmiStart_Click;
            ToolStripMenuItem tsmiPause = new ToolStripMenuItem();
            tsmiPause.Click += tsmiPause_Click;
            ToolStripMenuItem tsmiStop = new ToolStripMenuItem();
            tsmiStop.Click += tsmiStop_Click;

            _mnuContext.Items.Add(tsmiStart);
            _mnuContext.Items.Add(tsmiPause);
            _mnuContext.Items.Add(tsmiStop);
        }

        void tsmiStart_Click(object sender, EventArgs e)
        {
        }

        void tsmiPause_Click(object sender, EventArgs e)
        {
        }

        void tsmiStop_Click(object sender, EventArgs e)
        {
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);

            // The index check guards against Index being -1, which the list passes when it has no
            // items to draw.
            if (e.Index < Items.Count && e.Index >= 0)
            {
                // A non-PluginBase item makes this cast throw an InvalidCastException.
                PluginBase pl = (PluginBase)Items[e.Index];
                if (pl != null)
                {
                    var plInfo = pl.GetPluginInfo();
                    int y = e.Bounds.Top;

                    // The bitmap matches the item's bounds, so everything below is drawn relative
                    // to (0,0) rather than to e.Bounds.
                    Image imgItem = new Bitmap(e.Bounds.Width, e.Bounds.Height, e.Graphics);
                    Graphics g = Graphics.FromImage(imgItem);

                    Rectangle rcItem = new Rectangle(0, 0, e.Bounds.Width, e.Bounds.Height);

                    Brush backGround = null;
                    Brush textColor = null;
                    Image imageByPlugin = null;

                    // Selected and unselected tiles differ only in background and text brush; both
                    // use the plugin's own picture.
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    {
                        backGround = Brushes.SkyBlue;
                        textColor = Brushes.Navy;
                        imageByPlugin = plInfo.Picture;
                    }
                    else
                    {
                        backGround = Brushes.Silver;
                        textColor = new SolidBrush(ControlPaint.Light(Color.Black));
                        imageByPlugin = plInfo.Picture;
                    }
                    
                    g.FillRectangle(backGround, rcItem);
                    // The background resource is drawn at its own size over the fill, so it covers
                    // only part of the tile if it is smaller than the item.
                    g.DrawImage(Resources.ItemBackGround, 0, 0, Resources.ItemBackGround.Width, Resources.ItemBackGround.Height);
                    
                    // The layout is a picture at (6,6) and a text column at x 43, with the name at
                    // y 2, the version at y 16 and the state line at about y 30.
                    if (imageByPlugin != null)
                        g.DrawImage(imageByPlugin, 6, 6, plInfo.Picture.Width, plInfo.Picture.Height);

                    if (!string.IsNullOrEmpty(plInfo.Name))
                        g.DrawString(plInfo.Name, this.Font, textColor, 43, 2);

                    if (plInfo.ModuleVersion != null)
                        g.DrawString(plInfo.ModuleVersion.ToString(), this.Font, textColor, 43, 16);

                    Image pluginState = null;
                    string pStateString = string.Empty;

                    // Any state not listed here leaves the text empty and draws no icon; Loading
                    // reuses the green play icon of Enabled.
                    switch (pl.CurrentState)
                    {
                        case PluginState.Paused:
                            pStateString = "Пауза";
                            pluginState = Resources._12x_media_pause;
                            break;
                        case PluginState.Enabled:
                            pStateString = "Работает";
                            pluginState = Resources._12x_media_play_green;
                            break;
                        case PluginState.Loading:
                            pStateString = "Загружается";
                            pluginState = Resources._12x_media_play_green;
                            break;
                        case PluginState.Disabled:
                            pStateString = "Остановлен";
                            pluginState = Resources._12x_media_stop_red;
                            break;
                    }

                    if (pluginState != null)
                        g.DrawImage(pluginState, 43, 30, 12, 12);

                    g.DrawString(pStateString, this.Font, textColor, 43 + 11, 29);

                    // Unselected tiles get a light-grey wash with alpha 100 of 255, which dims
                    // them compared with the selected one.
                    if ((e.State & DrawItemState.Selected) != DrawItemState.Selected)
                        g.FillRectangle(new SolidBrush(Color.FromArgb(100, 220, 220, 220)), new Rectangle(2, 2, Width - 4, Height - 4));

                    // The bitmap is drawn at x 0 rather than at e.Bounds.Left, and is disposed
                    // after drawing.
                    e.Graphics.DrawImage(imgItem, 0, y);
                    g.Dispose();
                    imgItem.Dispose();
                }
            }
		}
		
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // The menu opens at the cursor for any right-click inside the control, whether or not
            // an item lies under it.
            if (e.Button == MouseButtons.Right)
            {
                _mnuContext.Show(this, e.X, e.Y);
            }
        }
    }
}
