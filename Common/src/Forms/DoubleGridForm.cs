/*
 * Shows two linked grids: a top grid and a main grid, whose data is refilled each time the active
 * row of the top grid changes. Each static Show method first asks the shared CMFC whether a window
 * for the alias is already open, and if so returns that window's form. Otherwise it builds a new
 * form, sets each grid's read-only state and the icon for its mode, and calls DoLoad. InitInstance
 * has to run before any Show method, because all of them read CMFC. On load the top grid is filled
 * unless it has a filter form name, and on close both grids save their size state.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Interfaces;

namespace Common.Forms
{
  public partial class DoubleGridForm : SimpleForm
  {
    #region Конструкторы

    public DoubleGridForm()
    {
      InitializeComponent();
    }
    //---------------------------------------------
    public DoubleGridForm(string AliaseName)
      : this()
    {
      // The main grid's alias must be set first, because the top grid's alias is taken from
      // MainGridCmplx.ParentAliaseName and XMLName, and the window title is built from both grids'
      // captions.
      MainGridCmplx.AliaseName = AliaseName;

      //Для гридов лежащих в определенном макете
      if (AliaseName.Contains("\\"))
      {
        // An alias containing a backslash keeps the main grid's XMLName as a prefix in front of
        // the parent alias, so the top grid is looked up in that same layout.
        TopGridCmplx.AliaseName = MainGridCmplx.MainDataGrid.XMLName + "\\" + MainGridCmplx.ParentAliaseName;
      }
      else
      {
        TopGridCmplx.AliaseName = MainGridCmplx.ParentAliaseName;
      }

      this.Text = TopGridCmplx.MainDataGrid.Caption + " и " + MainGridCmplx.MainDataGrid.Caption;
      // The top grid uses the automatic refresh mechanism.
      TopGridCmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.AutoRefresh;
    }
    #endregion
    //--------------------------------------------
    #region Инициализация

    /// <summary>
    /// Инициализация компоненты окна (требуется вызывать в начале программы)
    /// </summary>
    public static void InitInstance(CommonMainFormComponent _CMFC)
    {
      // Until this runs, CMFC is null and every Show method throws a NullReferenceException on its
      // first call to isWindowsOpenByGrid.
      CMFC = _CMFC;
    }
    //---------------------------------------------
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      TopGridCmplx.MainDataGrid.DoEnter();
    }
    #endregion
    //---------------------------------------------
    #region Стартовые процедуры показа окна

    public static DoubleGridForm ShowForm(string AliaseName)
    {
      // Receives the grid of a window that is already open; the existing form is then reached
      // through that grid's SimpleParent.
      DataGridView ret;

      //Определим открыто ли такое окно
      if (!CMFC.isWindowsOpenByGrid(AliaseName, out ret))
      {
        //Окно еще не отркыто - отркываем новое
        DoubleGridForm DGF = new DoubleGridForm(AliaseName);
          DGF.TopGridCmplx.ReadOnly = true;
          DGF.MainGridCmplx.ReadOnly = true;
          // A yellow icon marks this fully read-only mode; both editing modes use a green icon.
          DGF.Icon = System.Drawing.Icon.FromHandle(global::Common.MediaResource.MediaResource.ball_yellow.GetHicon());
          DGF.ShowIcon = true;
          DGF.DoLoad(true);
          return DGF;
      }
      else
      {
        return (ret as MyDataGrid).SimpleParent as DoubleGridForm;
      }
    }
    //---------------------------------------------
    public static DoubleGridForm ShowFormForEditAll(string AliaseName)
    {
      return ShowFormForEditAll(AliaseName, false);
    }
    public static DoubleGridForm ShowFormForEditAll(string AliaseName, bool asModal)
    {
      DataGridView ret;
      if (!CMFC.isWindowsOpenByGrid(AliaseName, out ret))
      {
        //Окно еще не отркыто - отркываем новое
        DoubleGridForm DGF = new DoubleGridForm(AliaseName);
          DGF.TopGridCmplx.ReadOnly = false;
          DGF.MainGridCmplx.ReadOnly = false;
          DGF.TopGridCmplx.ReadOnly = false;
          DGF.MainGridCmplx.ReadOnly = false;
          DGF.Icon = System.Drawing.Icon.FromHandle(Common.MediaResource.MediaResource.ball_green.GetHicon());
          DGF.ShowIcon = true;
          if (asModal)
          {
            // ShowDialog blocks until the window is closed, so in modal mode the form that is
            // returned has already been closed.
            DGF.DoLoad(false);
            DGF.ShowDialog();
          }
          else
          {
            DGF.DoLoad(true);
          }
          return DGF;
      }
      else
      {
        return (ret as MyDataGrid).SimpleParent as DoubleGridForm;
      }
    }
    //---------------------------------------------
    public static DoubleGridForm ShowFormForEdit(string AliaseName)
    {
      DataGridView ret;

      //Определим открыто ли такое окно
      if (!CMFC.isWindowsOpenByGrid(AliaseName, out ret))
      {
        //Окно еще не отркыто - отркываем новое
        DoubleGridForm DGF = new DoubleGridForm(AliaseName);
          DGF.TopGridCmplx.ReadOnly = true;
          // In this mode the top grid is only for choosing rows: it is read-only, and its toolbar
          // is limited to refresh, expand and print, while the main grid stays editable.
          DGF.TopGridCmplx.MainDataGrid.EnabledToolBoxButtons = DToolBoxButton.btRefresh | DToolBoxButton.btExpand | DToolBoxButton.btPrint;
          DGF.MainGridCmplx.ReadOnly = false;
          DGF.Icon = System.Drawing.Icon.FromHandle(Common.MediaResource.MediaResource.ball_green.GetHicon());
          DGF.ShowIcon = true;
          DGF.DoLoad(true);
          return DGF;
      }
      else
      {
        return (ret as MyDataGrid).SimpleParent as DoubleGridForm;
      }
    }
    #endregion
    //---------------------------------------------
    #region Обработка событий

    private void TopGridCmplx_ActRowIndexChanged(object sender, MyValCollection e)
    {
      // Each change of the active row in the top grid reruns the main grid's fill query, so the
      // main grid always follows the selected top row.
      MainGridCmplx.ExecFillQuery(true);
    }
    //---------------------------------------------
    private void DoubleGridForm_Load(object sender, EventArgs e)
    {
      // When a filter form name is set, the first fill is not started here.
      if (string.IsNullOrEmpty(TopGridCmplx.MainDataGrid.FilterFormName))
      {

        TopGridCmplx.ExecFillQuery(true);
      }
      TopGridCmplx.Focus();
    }
    //---------------------------------------------
    protected override void OnClosed(EventArgs e)
    {
      // The layout of both grids is saved before the base close handling runs.
      MainGridCmplx.SaveSizeState();
      TopGridCmplx.SaveSizeState();
      base.OnClosed(e);
    }
    #endregion
    //---------------------------------------------
    //---------------------------------------------

    private static CommonMainFormComponent CMFC;
    

  }
  

}
