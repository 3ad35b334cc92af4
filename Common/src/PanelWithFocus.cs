/*
 * Hosts a dependent control in a focusable panel and passes focus to it while it is visible. When
 * that control is hidden and the panel has focus, OnPaint draws a focus frame with a filled inner
 * rectangle in its place. Arrow keys, digit keys or a left click reveal a hidden TimeEdit
 * dependent and call its ChangeClearStatus, asking for the popup only on a mouse click. OnResize
 * keeps the frame rectangle that OnPaint uses 3 pixels inside the panel edges.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Common
{
  public class PanelWithFocus : Panel
  {
    private Control _dependControl;
    [Browsable(false)]
    public Control DependControl
    {
      set
      {
        _dependControl = value;
      }
      get
      {
        return _dependControl;
      }
    }
    private Rectangle FocusRect;

    public PanelWithFocus() : base()
    {
      // Selectable lets the panel itself take focus; double buffering keeps the repaint from
      // flickering.
      this.SetStyle(ControlStyles.AllPaintingInWmPaint | 
          ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
      this.UpdateStyles();
      FocusRect = new Rectangle();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      //перерисовуем подконтрольный контрол
      if (_dependControl!=null)
      {
        
        // The dependent control is repainted on every paint of the panel.
        _dependControl.Refresh();
        if (!_dependControl.Visible && this.Focused)
        {
          ControlPaint.DrawFocusRectangle(e.Graphics, FocusRect);
          // The fill is inset one more pixel so the dotted frame stays visible; a 100x30 panel
          // gives frame (3,3,94,24) and fill (4,4,92,22).
          e.Graphics.FillRectangle(SystemBrushes.ActiveCaption, new Rectangle(FocusRect.X + 1, FocusRect.Y + 1, FocusRect.Width - 2, FocusRect.Height - 2));
        }
      }
    }

    protected override void OnResize(EventArgs eventargs)
    {
      base.OnResize(eventargs);
      FocusRect.X = 3;
      FocusRect.Y = 3;
      FocusRect.Width = this.Width - 6;
      FocusRect.Height = this.Height - 6;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
    }

    private void UnClear(bool WithPopup)
    {
      if (_dependControl != null)
      {
        // Only a hidden TimeEdit is revealed; a visible control or any other type is left as it
        // is.
        if (!_dependControl.Visible && _dependControl is TimeEdit)
        {
          _dependControl.Visible = true;
          _dependControl.Focus();
          (_dependControl as TimeEdit).ChangeClearStatus(WithPopup);
          return;
        }
      }
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // keyData carries modifier bits, so Shift or Ctrl with a digit or arrow falls outside these
      // ranges and does not reveal the control.
      if (
        (keyData >= Keys.Left && keyData <= Keys.Down) ||
        (keyData >= Keys.D0 && keyData <= Keys.D9) || 
        (keyData >= Keys.NumPad0 && keyData <= Keys.NumPad9)
          )
        UnClear(false);
      
      // The base call still runs, so the key goes on to normal processing after the reveal.
      return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      if (e.Button == MouseButtons.Left)
      {        
        UnClear(true);
      }
    }
    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      //переводим фокус на подконтрольный ком-нт, если он виден
      if (DependControl != null)
      {
        if (DependControl.Visible)
        {
          DependControl.Focus();
        }
        else    //перерисовываем "пустой" TimeEdit, чтобы был виден вокруг него "фокус"
        {
          // The repaint lets OnPaint draw the focus frame now that Focused is true.
          Refresh();
        }
      }      
    }

    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      if (DependControl != null)
      {
          if (!DependControl.Visible)
          {
            // Repainting after focus is lost removes the frame, because OnPaint draws it only
            // while Focused is true.
            Refresh();
          }
      }

    }

  }
}
