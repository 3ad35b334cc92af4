/*
 * A context menu with a clear item and a refresh item whose clicks are passed on as parameterless
 * events, plus a clear event that also carries the menu as sender. Each item can be hidden through
 * a bool property.
 */
using System;

namespace Common
{
  using System;
  using System.Windows.Forms;

  public class PoupUpMn : ContextMenu
  {
    public delegate void DeligateClick();
    public delegate void DeligateClickEx(object sender);

    System.Windows.Forms.MenuItem MItem;
    System.Windows.Forms.MenuItem FItem;

    public PoupUpMn()
    {
      MItem = new System.Windows.Forms.MenuItem();
      MItem.Name = "Clear";
      MItem.Text = "Очистить поле";

      FItem = new System.Windows.Forms.MenuItem();
      FItem.Name = "Refresh";
      FItem.Text = "Обновить";

      this.MenuItems.Add(MItem);
      this.MenuItems.Add(FItem);

      MItem.Click += new System.EventHandler(Clear_Click);
      FItem.Click += new System.EventHandler(PoupUpMn_Click);
    }

    public bool IsClearExist
    {
      get
      {
        return MItem.Visible;
      }
      set
      {
        // A hidden item stays in the menu and keeps its handler.
        MItem.Visible = value;
      }
    }

    public bool IsRefreshExist
    {
      get
      {
        return FItem.Visible;
      }
      set
      {
        FItem.Visible = value;
      }
    }

    public event DeligateClick OnClear;
    public event DeligateClickEx OnClearEx;
    public event DeligateClick OnRefresh;

    private void Clear_Click(object sender, EventArgs e)
    {
      // OnClear is raised before OnClearEx; each is skipped when it has no subscribers.
      if (OnClear != null)
        OnClear();

      if (OnClearEx != null)
        OnClearEx(this);
    }

    private void PoupUpMn_Click(object sender, EventArgs e)
    {
      // Nothing happens on a refresh click if no handler is attached.
      if (OnRefresh != null)
        OnRefresh();
    }
  }
}
