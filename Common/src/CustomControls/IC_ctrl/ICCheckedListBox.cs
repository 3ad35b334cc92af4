/*
 * Draws a ListBox whose ICCheckedLisBoxItem entries each show a check box, an optional 16x16
 * picture and text. A double-click anywhere, or a single click within 20 pixels of the left edge,
 * flips Checked on the selected item. It then repaints just that row through DoItemRefresh. The
 * item raises its own events when its text, picture or check state changes, and a handler can be
 * attached in its constructor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Common.CustomControls.IC_ctrl
{
    public class ICCheckedListBox : ListBox
    {
        public ICCheckedListBox()
    	{
            // The handlers are attached before DrawMode is set, and owner drawing is what makes
            // DrawItem fire.
            DrawItem += new DrawItemEventHandler(ICCheckedListBox_DrawItem);
            DoubleClick += new EventHandler(ICCheckedListBox_DoubleClick);
            Click += new EventHandler(ICCheckedListBox_Click);
            DrawMode = DrawMode.OwnerDrawFixed;
	    }

        /// <summary>
        /// Hidden from the designer's property grid, so the owner-draw mode set in the constructor
        /// is not switched off there.
        /// </summary>
        [Browsable(false)]
        public override DrawMode DrawMode
        {
            get
            {
                return base.DrawMode;
            }
            set
            {
                base.DrawMode = value;
            }
        }

        private void ICCheckedListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            Brush _textBrush = null;
            Brush _plateBrush = null;

            ICCheckedLisBoxItem _item = null;

            int _iconX = 0;
            // Each row is laid out from its bounds: check box at Left+2, then picture, then text,
            // all two pixels below Top. For example, a row at (0,18) puts the check box at (2,20),
            // the picture at (20,21) and the text at x=38, or at x=20 when there is no picture.
            int _iconY = 2 + e.Bounds.Top;
            int _indent = 2;

            if (e.Index >= 0 && e.Index < Items.Count)
            {
                // Null entries and entries of other types are skipped, so nothing is painted for
                // them, not even the background.
                if (Items[e.Index] != null && Items[e.Index] is ICCheckedLisBoxItem)
                {
                    _item = (ICCheckedLisBoxItem)Items[e.Index];

                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    {
                        _textBrush = SystemBrushes.ActiveCaptionText;
                        _plateBrush = SystemBrushes.ActiveCaption;
                    }
                    else
                    {
                        _textBrush = SystemBrushes.WindowText;
                        _plateBrush = SystemBrushes.Window;
                    }

                    // The whole row is filled first, which clears the previous drawing when the
                    // selection changes.
                    e.Graphics.FillRectangle(_plateBrush, e.Bounds);
                    _iconX += e.Bounds.Left + _indent;

                    if (_item.Checked)
                    {
                        ControlPaint.DrawCheckBox(e.Graphics, _iconX, _iconY, 16, 16, ButtonState.Checked);
                    }
                    else
                    {
                        ControlPaint.DrawCheckBox(e.Graphics, _iconX, _iconY, 16, 16, ButtonState.Normal);
                    }

                    _iconX += 16 + _indent;

                    if (_item.Picture != null)
                    {
                        e.Graphics.DrawImage(_item.Picture, new Rectangle(_iconX, _iconY + 1, 16, 16));
                        _iconX += 16 + _indent;
                    }

                    e.Graphics.DrawString(_item.Text, this.Font, _textBrush, _iconX, _iconY);

                }
                
            }
		}

        /// <summary>
        /// Flips the item that is selected when the double-click fires and repaints only its row.
        /// </summary>
        private void ICCheckedListBox_DoubleClick(object sender, EventArgs e)
        {
            if (this.SelectedItem != null && this.SelectedItem is ICCheckedLisBoxItem)
            {
                ICCheckedLisBoxItem _lbItem = this.SelectedItem as ICCheckedLisBoxItem;
                _lbItem.Checked = !_lbItem.Checked;
                DoItemRefresh(this.SelectedIndex);
            }
        }

        private void ICCheckedListBox_Click(object sender, EventArgs e)
        {
            if (this.SelectedItem != null && this.SelectedItem is ICCheckedLisBoxItem)
            {
                Rectangle _lBoxScrCoords = this.RectangleToScreen(this.DisplayRectangle);
                Point _mousePos = MousePosition;
                // Only the left 20 pixels of the visible area, in screen coordinates, count as the
                // check box. They cover the box drawn from x=2 to x=18.
                if (_mousePos.X > _lBoxScrCoords.Left && _mousePos.X < _lBoxScrCoords.Left + 20)
                {
                    ICCheckedLisBoxItem _lbItem = this.SelectedItem as ICCheckedLisBoxItem;
                    _lbItem.Checked = !_lbItem.Checked;
                    DoItemRefresh(this.SelectedIndex);
                }
            }
        }

        /// <summary>
        /// Repaints only the given row. The index must be valid for GetItemRectangle; both callers
        /// pass SelectedIndex after checking that an item is selected.
        /// </summary>
        public void DoItemRefresh(int p_itemIndex)
        {
            this.Invalidate(new Region(this.GetItemRectangle(p_itemIndex)), true);
        }
    }

    /// <summary>
    /// Data for one row. Each setter acts only when the value actually changes. Text is compared by
    /// value and Picture by reference.
    /// </summary>
    public class ICCheckedLisBoxItem
    {
        private bool _checked;
        private Image _picture;
        private string _text;
        private object _value;

        public event EventHandler ItemRedrawNeeded;
        public event EventHandler ItemCheckChenged;

        public ICCheckedLisBoxItem(Image p_picture, string p_text, object p_value, EventHandler p_onCheckedChanged)
        {
            _picture = p_picture;
            _text = p_text;
            _value = p_value;
            // Attaches the given handler to the check-changed event; a null handler attaches
            // nothing.
            this.ItemCheckChenged += p_onCheckedChanged;
        }

        public Image Picture
        {
            get
            {
                return _picture;
            }
            set
            {
                if (value != _picture)
                {
                    _picture = value;
                    if (ItemRedrawNeeded != null)
                    {
                        ItemRedrawNeeded(this, null);
                    }
                }
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (value != _text)
                {
                    _text = value;
                    if (ItemRedrawNeeded != null)
                    {
                        ItemRedrawNeeded(this, null);
                    }
                }
            }
        }

        public bool Checked
        {
            get
            {
                return _checked;
            }
            set
            {
                // The check event is raised before the redraw event, so a check handler runs
                // before any repaint.
                if (value != _checked)
                {
                    _checked = value;
                    if (ItemCheckChenged != null)
                    {
                        ItemCheckChenged(this, null);
                    }
                    if (ItemRedrawNeeded != null)
                    {
                        ItemRedrawNeeded(this, null);
                    }
                }
            }
        }

    }
}
