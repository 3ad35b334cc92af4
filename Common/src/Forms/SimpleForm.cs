/*
 * Base Windows Forms window that ties a set of alias-keyed data grids to a filter bar, the main
 * form's toolbox and a per-form log session. Navigation, add, edit, delete and view commands go to
 * whichever registered grid has focus, while refresh, ID filtering and switching the async-fill
 * button go through HeadGrid. The filter lives either in the form's own bar or, after
 * FilterFormStyle is switched, in the shared global filter form, which gets this form's filter on
 * activation and a null filter on dispose. Excel export runs on a BackgroundWorker: PrintForm
 * starts it, and PrintFormBGW links PrintGrid objects along the grids' parent-alias chain and then
 * sizes the sheet's columns.
 */
namespace Common.Forms
   {
   using System;
   using System.Collections;
   using System.Linq;
   using System.Windows.Forms;
   using Common.Filter;
   using Common.Filter.filterBarComp;
   using DataBaseSQLite;
   using Torsalin.ReferenceCollector;
   using Interfaces;
   using IMsgBox = Interfaces.IMsgBox;
   using Torsalin.Interfaces.Logging;
   using Sets;

   public class SimpleForm : BaseForm
      {
      /// <summary>
      /// Alias-keyed table of the form's grids, filled by InitMyDataGrids and handed to each grid.
      /// It is not created in this class, so it must be assigned before InitMyDataGrids meets a
      /// grid with an alias. The export also prunes entries from it.
      /// </summary>
      public DataGridHashTable AllMyDataGrids;
      /// <summary>
      /// Grid used for refresh, ID filtering and async-fill tracking; DoLoad subscribes to its
      /// state event and OnFormClosed unsubscribes and clears it.
      /// </summary>
      public MyDataGrid HeadGrid;
      /// <summary>
      /// Created in InitializeComponent, so it exists from the constructor on; FilterControl is
      /// just a second name for the same instance.
      /// </summary>
      public Common.Filter.filterBarComp.filterBarComponent filterBarComp;

      public Common.Filter.filterBarComp.filterBarComponent FilterControl
         {
         get
            {
            return filterBarComp;
            }

         set
            {
            filterBarComp = value;
            }
         }

      /// <summary>
      /// Its saved filter conditions are put back into the bar's BFC in OnShown, before the base
      /// Shown handling runs.
      /// </summary>
      public FilterParameterStorer FilterParametersStorer = new FilterParameterStorer();

      public bool _hideMinmized = false;
      /// <summary>
      /// Created once, on the first switch to the global filter form; it shares the bar's BFC and
      /// is what OnActivated passes to the global form.
      /// </summary>
      private FilterControl _StdFilterControl = null;


      /// <summary>
      /// Режим отображения фильтра. В TableFilter используется локальный в форме компонент, в FilterForm - глобальная форма фильтра
      /// </summary>
      private FilterFormStyleEnum _FilterFormStyle;
      /// <summary>
      /// Режим отображения фильтра. В TableFilter используется локальный в форме компонент, в FilterForm - глобальная форма фильтра
      /// </summary>
      public FilterFormStyleEnum FilterFormStyle
         {
         get
            {
            return _FilterFormStyle;
            }

         // Only the change from TableFilter to FilterForm does work; every other assignment just
         // stores the value. On that change the bar is always hidden and detached, but the control
         // is built, the filter reloaded and the global form shown only the first time, while
         // _StdFilterControl is still null.
         set
            {
            if ((_FilterFormStyle == FilterFormStyleEnum.TableFilter) && (value == FilterFormStyleEnum.FilterForm))
               {
               filterBarComp.Visible = false;
               filterBarComp.DetachFromBFC();
               if (this._StdFilterControl == null)
                  {
                  this._StdFilterControl = new FilterControl();
                  // The new control takes over the bar's BFC before the bar is cleared, so the
                  // filter elements stay reachable through _StdFilterControl.
                  this._StdFilterControl.BFC = filterBarComp.BFC;
                  this._StdFilterControl.BFC.LoadFilter(_StdFilterControl.BFC.FilterName);
                  filterBarComp.ClearControls();
                  (GlobSet.CMFC as CommonMainFormComponent).FilterForm.Show();
                  }
               }

            _FilterFormStyle = value;
            }
         }

      private bool _isOperatewithSession = false;
      protected RecordLogSession _CurrentLogSession = null;
      public RecordLogSession CurrentLogSession
         {
         // The session is created lazily, so OnFormClosed closes it only if something actually
         // read this property.
         get
            {
            // Сессия работы с данными формы (одна на форму) открывается при первом обращении
            if (_CurrentLogSession == null)
               _CurrentLogSession = LogSystem.NewLogSection("Data.Session.Start");
            return _CurrentLogSession;
            }

         set
            {
            _CurrentLogSession = value;
            }
         }



      public bool IsOperateWithSession
         {
         get
            {
            return _isOperatewithSession;
            }

         set
            {
            _isOperatewithSession = value;
            }
         }


      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
         {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleForm));
            this.filterBarComp = new Common.Filter.filterBarComp.filterBarComponent();
            this.SuspendLayout();
            // 
            // filterBarComp
            // 
            resources.ApplyResources(this.filterBarComp, "filterBarComp");
            this.filterBarComp.FilterName = null;
            this.filterBarComp.Name = "filterBarComp";
            // 
            // SimpleForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.filterBarComp);
            this.Name = "SimpleForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

         }
      #endregion

      #region Constructors

      public SimpleForm() : base()
         {
         // InitializeComponent must run first so filterBarComp exists for the property setters and
         // overrides. The bgw field initializer has already run, so the handlers can be attached
         // here, once per form.
         InitializeComponent();

         bgw.DoWork += new System.ComponentModel.DoWorkEventHandler(bgwDoWork);
         bgw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgwRunWorkerCompleted);         
         }

      #endregion

      #region Methods

      /// <summary>
      /// Обход контролов на форме для инициализации всех грид-контролов
      /// </summary>
      /// <param name="CContr"></param>
      public void InitMyDataGrids(Control CContr)
         {
         // Walks the control tree depth-first. The recursion stops at a grid, so grids nested
         // inside another grid's controls are not visited.
         foreach (Control c in CContr.Controls)
            {
            if (c is MyDataGrid)
               {
               (c as MyDataGrid).SimpleParent = this;
               // Grids with an empty alias still get SimpleParent but are not registered. A
               // duplicate alias overwrites the earlier entry through the indexer instead of
               // throwing.
               if (!string.IsNullOrEmpty((c as MyDataGrid).AliaseName))
                  {
                  AllMyDataGrids[(c as MyDataGrid).AliaseName] = c; //на всякий случай
                  (c as MyDataGrid).AllMyDataGrids = this.AllMyDataGrids;
                  }
               }
            else
               {
               InitMyDataGrids(c);
               }
            }
         }
      /// <summary>
      /// На первую запись
      /// </summary>
      /// <returns></returns>
      public int GFirstRec()
         {
         // Each navigation method returns the focused grid's result, or -1 when no registered grid
         // has focus.
         MyDataGrid curGrid = GetCurrentGrid();
         if (curGrid != null)
            return curGrid.goFirst();

         return -1;
         }
      /// <summary>
      /// На последнюю запись
      /// </summary>
      /// <returns></returns>
      public int GLastRec()
         {
         MyDataGrid curGrid = GetCurrentGrid();
         if (curGrid != null)
            return curGrid.goLast();

         return -1;
         }
      /// <summary>
      /// На след. запись
      /// </summary>
      /// <returns></returns>
      public int GNexRec()
         {
         MyDataGrid curGrid = GetCurrentGrid();
         if (curGrid != null)
            return curGrid.goNext();

         return -1;
         }
      /// <summary>
      /// На пред. запись
      /// </summary>
      /// <returns></returns>
      public int GPrevRec()
         {
         MyDataGrid curGrid = GetCurrentGrid();
         if (curGrid != null)
            return curGrid.goPrev();

         return -1;
         }
      /// <summary>
      /// Добавить запись
      /// </summary>
      public virtual void GAddRec()
         {
         MyDataGrid curGrid = GetCurrentGrid();
         if (curGrid != null)
            {
            //блокировка тулбара
            if (!GlobSet.CMFC.TheToolBox[DToolBoxButton.Add])
               return;

            curGrid.AddRec(); //если только справочник или тулбар не заблокирован
            }
         }
      /// <summary>
      /// Удалить запись
      /// </summary>
      public virtual void GDelRec()
         {
         MyDataGrid curGrid = GetCurrentGrid();
         // Any exception from DelRec is caught and dropped here, so callers of GDelRec never see a
         // delete failure.
         if (curGrid != null)
            try
               {
               curGrid.DelRec();
               }
            catch (Exception)
               {
               }
         }
      /// <summary>
      /// Редактировать запись
      /// </summary>
      public virtual void GEditRec()
         {
         MyDataGrid curGrid = GetCurrentGrid();
         if (curGrid != null)
            curGrid.EditRec();
         }
      /// <summary>
      /// Обновить данные в грид
      /// </summary>
      public void GRefreshRec()
         {
         // Refresh always targets HeadGrid, not the focused grid; ExecFillQuery(true) reruns its
         // fill query.
         if (HeadGrid != null)
            HeadGrid.ExecFillQuery(true);
         else MessageBox.Show(this, "Не удалось обновить!"); //добавлено для проверки, когда HeadGrid не установлен, что вызывает ошибку
         }
      /// <summary>
      /// Вывести на просмотр свойства записи
      /// </summary>
      public void GViewRec()
         {
         MyDataGrid curGrid = GetCurrentGrid();
         if (curGrid != null)
            curGrid.ViewRec();
         }
      /// <summary>
      /// Текущий грид
      /// </summary>
      /// <returns></returns>
      public MyDataGrid GetCurrentGrid()
         {
         // Returns the first grid in Hashtable enumeration order whose Focused is true. The order
         // is not fixed, and the result is null when the table is unset or nothing has focus.
         if (AllMyDataGrids != null)
            {
            foreach (System.Collections.DictionaryEntry GridProp in AllMyDataGrids)
               {
               if ((GridProp.Value as MyDataGrid).Focused)
                  return GridProp.Value as MyDataGrid;
               }
            }

         return null;
         }
      /// <summary>
      /// Показ IDшек, как результат фильтрации от прогресса
      /// </summary>
      public virtual void RestoreShowingIds()
         {
         // Undoes SetShowingIds: it loads the filter form configured for the head grid's alias
         // only when it differs from the current one, then re-enables the bar that SetShowingIds
         // disabled.
         if (HeadGrid != null)
            {
            string sFName =
                global::Common.MyXML.XMLTableParser.GetInstance().GetFilterFormName(
                    this.HeadGrid.AliaseName);
            if (sFName != null && sFName != this.filterBarComp.BFC.FilterName)
               this.filterBarComp.BFC.LoadFilter(sFName);//первый фильтр
            this.filterBarComp.Enabled = true;
            }

         }
      public virtual void SetShowingIds(string[] Ids)
         {
         // A null or empty Ids array leaves the filter untouched. Otherwise the array is
         // non-empty, so the trailing comma trimmed below always exists.
         if (Ids != null && Ids.Length > 0)
            {
            // A running async fill is asked to break, then messages are pumped until the grid
            // reports FillingOrFinished or 1000 iterations pass. After that the method goes on
            // regardless of the state.
            if (HeadGrid.IsAsync && HeadGrid.AsyncFillingState != AsyncFillingStateEnum.FillingOrFinished)
               {
               HeadGrid.AsyncFillingState = AsyncFillingStateEnum.Breaking;

               int howLong = 0;
               while (HeadGrid.AsyncFillingState != AsyncFillingStateEnum.FillingOrFinished)
                  {
                  Application.DoEvents();
                  howLong++;
                  if (howLong > 1000)
                     break;
                  }
               }

            // The bar is switched to the FilteringID filter and disabled, so the user cannot edit
            // the ID condition that is injected below.
            this.filterBarComp.BFC.Clear();
            this.filterBarComp.BFC.LoadFilter("FilteringID");
            this.filterBarComp.Enabled = false;
            this.filterBarComp.MakeSize();
            //формируем запрос в фильтр на показ IDшек
            string CondCl = " " + HeadGrid.TableName + ".id in (";
            // Each id is quoted with single quotes doubled and a null id becomes an empty string.
            // For example, table parts with ids 5 and o'k gives " parts.id in ('5','o''k',", then
            // the trim and ") " give " parts.id in ('5','o''k') ".
            foreach (string id in Ids)
               {
               CondCl += "'" + (id ?? string.Empty).Replace("'", "''") + "',";
               }
            CondCl = CondCl.Substring(0, CondCl.Length - 1);
            CondCl += ") ";
            MyDataTable VsTbl = new MyDataTable();
            // The condition is handed over as a one-row data source for the first filter element:
            // the display column shows the fixed text and the return column carries the IN clause.
            // ParentChanged(null, null) makes the element take up the new source.
            if (FilterControl.BFC.FilterElementCollection.Count > 0)
               {
               Common.Filter.FilterElements.FilterElementCombo el = this.FilterControl[0] as Common.Filter.FilterElements.FilterElementCombo;
               VsTbl.Columns.Add(el.ColumnToDisplay, typeof(string));
               VsTbl.Columns.Add(el.ColumnToReturn, typeof(string));
               VsTbl.Rows.Add(new object[] { "Фильтр недоступен!", CondCl });
               el.ComboDataSource = VsTbl;
               el.ParentChanged(null, null);
               }
            }
         }
      #endregion

      public override void DoLoad(bool ToShow)
         {
         // The subscription is made only if HeadGrid is already set when DoLoad runs; a HeadGrid
         // assigned later is not tracked.
         base.DoLoad(ToShow);
         if (HeadGrid != null)
            {
            /// Подписываемся на изменение состояния асинхронного наполнения в MyDataGrid 
            HeadGrid.OnAsyncFillingStateChanged += new EventHandler(HeadGrid_OnAsyncFillingStateChanged);
            }
         }

      /// <summary>
      /// Банан-хаммок: меняет кнопку Обновить на Стоп при начале процесса асинхронного наполнения таблицы
      /// и меняет обратно, когда такой процесс закончен
      /// </summary>
      private void HeadGrid_OnAsyncFillingStateChanged(object sender, EventArgs e)
         {
         if (filterBarComp != null)
            {
            AsyncFillingStateEnum state = ((MyDataGrid)sender).AsyncFillingState;
            // Filling and Breaking both show Stop, so a break request stays visible until the grid
            // reaches another state; every other state restores Refresh.
            switch (state)
               {
               case AsyncFillingStateEnum.Filling:
               case AsyncFillingStateEnum.Breaking:
                  filterBarComp.SwitchFilterBarButton(FilterBarButtonEnum.Stop);
                  break;

               default:
                  filterBarComp.SwitchFilterBarButton(FilterBarButtonEnum.Refresh);
                  break;
               }
            }
         }

      protected override void OnShown(EventArgs e)
         {
         // Saved filter state is restored before base.OnShown, so handlers of the Shown event
         // already see the restored conditions.
         if (GlobSet.ISRUNTIME)
            {
            ///Установка сохраненных условий фильтра
            if (FilterParametersStorer != null)
               FilterParametersStorer.RestoreFilterState(filterBarComp.BFC, true);

            base.OnShown(e);
            // A filter with no elements hides the bar. Otherwise SendToBack puts it last in the
            // z-order and MakeSize fits it before it is shown, and the last element's separator
            // panel is hidden.
            if (filterBarComp.BFC.FilterElementCollection.Count == 0)
               {
               filterBarComp.Visible = false;
               }
            else
               {
               filterBarComp.SendToBack();
               filterBarComp.MakeSize();
               filterBarComp.Visible = true;
               if (filterBarComp.LastElement != null)
                  filterBarComp.LastElement.pnlSep.Visible = false;

               filterBarComp.Refresh();
               }
            }
         }

      protected override void Dispose(bool disposing)
         {
         base.Dispose(disposing);
         if (GlobSet.ISRUNTIME)
            {
            // While the global filter form is in use, it is given a null filter when this form is
            // disposed, so it stops pointing at this form's filter.
            if (this.FilterFormStyle == FilterFormStyleEnum.FilterForm)
               {
               (GlobSet.CMFC as CommonMainFormComponent).FilterForm.AplFilter(null);
               }
            }
         }

      protected override void OnActivated(EventArgs e)
         {
         base.OnActivated(e);
         if (GlobSet.ISRUNTIME)
            {
            if (GlobSet._CMFC != null)
               {
               if (GlobSet._CMFC.UpdateGridsWhenFormActivated)
                  {
                  // With the global update flag on, the head grid is refilled on every activation
                  // unless it is an async grid whose fill has not yet reached FillingOrFinished.
                  if (HeadGrid != null && !(HeadGrid.IsAsync && HeadGrid.AsyncFillingState != AsyncFillingStateEnum.FillingOrFinished))
                     HeadGrid.ExecFillQuery(true); //был нужен для "глобальной" переактивации каких-то форм, например при смене подразделения. Теперь вообще не нужен - лишняя нагрузка в решреше. Пока оставил, если понадобится активировать форму явно 
                  }
               // DoEnter on the focused grid runs that grid's own entry handling each time the
               // form becomes active.
               MyDataGrid curGrid = GetCurrentGrid();
               if (curGrid != null)
                  curGrid.DoEnter();
               if (this.FilterFormStyle == FilterFormStyleEnum.FilterForm)
                  {
                  ///Смена фильтра при смене формы
                  (GlobSet.CMFC as CommonMainFormComponent).FilterForm.AplFilter(this._StdFilterControl);
                  }
               }
            }
         }

      protected override void OnFormClosed(FormClosedEventArgs e)
         {
         base.OnFormClosed(e);
         // The session exists only if CurrentLogSession was read, so a form that never logged
         // opens and closes nothing.
         if (_CurrentLogSession != null)
            LogSystem.CloseLogSession(_CurrentLogSession);

         if (HeadGrid != null)
            HeadGrid.OnAsyncFillingStateChanged -= new EventHandler(HeadGrid_OnAsyncFillingStateChanged);

         HeadGrid = null;
         if (AllMyDataGrids != null)
            {
            AllMyDataGrids.Clear();
            }
         }

      protected override void OnDeactivate(EventArgs e)
         {
         base.OnDeactivate(e);
         if (GlobSet.ISRUNTIME)
            {
            if (GlobSet.CMFC != null)
               {
               //Сброс  неактивности
               if (GlobSet.CMFC.TheToolBox != null)
                  {
                  // Deactivation turns off all toolbox buttons and navigation on the shared
                  // toolbox.
                  GlobSet.CMFC.TheToolBox.SetAllToolBtns(false);
                  GlobSet.CMFC.TheToolBox.SetAllNavigate(false);
                  }
               }
            }
         }

      protected override void OnSizeChanged(EventArgs e)
         {
         base.OnSizeChanged(e);
         // The filter bar is re-fitted on every size change at runtime.
         if (GlobSet.ISRUNTIME)
            if (filterBarComp != null)
               filterBarComp.MakeSize();
         }

      protected override void OnCreateControl()
         {
         base.OnCreateControl();
         }
      public virtual void PrintForm()
         {
         // The parameterless overload exports without bPrintAll; PrintFormAll passes true.
         PrintForm(false);
         }
      public void PrintFormAll()
         {
         PrintForm(true);
         }

      System.ComponentModel.BackgroundWorker bgw = new System.ComponentModel.BackgroundWorker();
      bool boolPrintAll;
      /// <summary>
      /// The flag is kept in a field because DoWork takes it from there. Nothing starts while
      /// an export is still running.
      /// </summary>
      public void PrintForm(bool bPrintAll)
         {
         if (bgw.IsBusy)
            return;
         boolPrintAll = bPrintAll;
         // RunWorkerAsync returns at once. bgwDoWork then runs the export on a worker thread, and
         // bgwRunWorkerCompleted turns the progress bar off.
         bgw.RunWorkerAsync();
         }


      public void PrintFormBGW(bool bPrintAll)
         {
         ///создаем родительский, дочерний и временные гриды, в которых будут выбранные поля из 
         ///грида пользователя
         try
            {
            // Format rows given to PrintGrid: entry 0 is used when only the head is exported,
            // entries 1 and 2 for a head with children, and entries 3, 4 and 5 once a grandchild
            // level exists.
            byte[][][] arbFormat =
                   { new byte[][]{
                                                 new byte[]{13,1,0,0,0},         //извещение
                                                 new byte[]{8,1,0,0,1},
                                                 new byte[]{8,0,0,0,1}},
                     new byte[][]{
                                                 new byte[]{13,1,0,0,0},         //ведомость комплектов
                                                 new byte[]{8,1,0,0,1},
                                                 new byte[]{8,0,0,0,1}},
                     new byte[][]{
                                                 new byte[]{11,1,0,0,0},       //Заявка
                                                 new byte[]{8,1,0,0,1},
                                                 new byte[]{8,0,0,0,1}},
                     new byte[][]{
                                                 new byte[]{13,1,0,0,0},         //Наряд-заказ
                                                 new byte[]{8,1,0,0,1},
                                                 new byte[]{8,0,0,0,1}},
                     new byte[][]{
                                                 new byte[]{11,1,0,0,0},       //Бланк наряда-заказа
                                                 new byte[]{8,1,0,0,1},
                                                 new byte[]{8,0,0,0,1}},
                     new byte[][]{
                                                 new byte[]{11,1,0,0,0},
                                                 new byte[]{8,1,0,0,1},       //Бланк заявки
                                                 new byte[]{8,0,0,0,1}}};

            // This local hides the HeadGrid field for the rest of the method; the export picks its
            // own head from AllMyDataGrids.
            MyDataGrid HeadGrid = null;
            MyDataGrid HeadSubGrid = null;
            MyDataGrid HeadSubGrid2 = null;
            PrintGrid PrGrid1 = null;
            PrintGrid PrGrid2 = null;
            PrintGrid PrGrid2_1 = null;
            PrintGrid PrGrid3 = null;

            EXL exlog = null;
            string Letter = "";
            double MinSiz = 32;
            double CurSiz = 0;

            ICollection ic = AllMyDataGrids.Keys;
            // If any key contains _temp, every key without _temp is removed. ToList takes a copy
            // of the keys first, because removing from a Hashtable while enumerating its keys
            // would throw.
            if (ic.Cast<string>().Any(k => k.Contains("_temp"))) //если сохраняли Excel, то удаляем все, кроме _temp
               {
               foreach (string f in ic.Cast<string>().Where(k => !k.Contains("_temp")).ToList())
                  AllMyDataGrids.Remove(f);
               }

            if (AllMyDataGrids.Count > 0)
               {
               #region Делаем все временные гриды
               try
                  {
                  int numKeys = 0;
                  try
                     {
                     exlog = new EXL();                    //открыть Excel
                     }
                  catch (System.Runtime.InteropServices.COMException COMExc)
                     {
                     // Only this COM error gets a message, marshalled to the main form through
                     // BeginInvoke, and a quiet return. Any other COM error is rethrown, and the
                     // outer catch logs it.
                     if (COMExc.ErrorCode == -2147418111) //('HRESULT: 0x80010001 (RPC_E_CALL_REJECTED)')=-2147418111
                        {
                        GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show), GlobSet.CMFC.TheForm, "Внимание, Excel занят выполнением другой операцией" + "\n" + "Пожалуйста, выйдите из режима редактирования в Excel, иначе экспорт невозможен!", IMsgBox.MsgBoxType.OKOnly); //msgbox в только форме работают корректно (с выдачей блокированием)
                        return;
                        }
                     throw COMExc;
                     }

                  exlog.SetProperty("A:AA", "HorizontalAlignment", EXL.ALIGN_LEFT); //и ставим все в выравнивание влево в целом от листа. Пологаю, на первом листе только Head
                  //поля под грид
                  exlog.SetPageSetupProperty("Orientation", "2"); //ориентация страницы: книжная/альбомная: 1=книжная, 2=альбомная
                  exlog.SetPageSetupProperty("LeftMargin", "43"); //настройки границ 
                  exlog.SetPageSetupProperty("RightMargin", "43");
                  exlog.SetPageSetupProperty("TopMargin", "43");
                  exlog.SetPageSetupProperty("BottomMargin", "43");
                  exlog.SetPageSetupProperty("HeaderMargin", "0");
                  exlog.SetPageSetupProperty("FooterMargin", "0");
                  //Обход переданных датагридов. Выбор активного (ParentAliaseName="" - ведущий датагрид)
                  int parentEntryIDX = 0; //разделение на актуальный грид  (id=1) и его родительский (id=0)                  
                  // The first grid is taken if it has no parent alias. After the first entry,
                  // parentEntryIDX is above zero, so the next grid entry of any kind is taken.
                  // Enumeration order is not fixed.
                  foreach (DictionaryEntry Grid in AllMyDataGrids) //нашли активный грид и родительский грид
                     {
                     if (Grid.Value is MyDataGrid)
                        {
                        if (string.IsNullOrEmpty((Grid.Value as MyDataGrid).ParentAliaseName) || parentEntryIDX > 0)
                           {
                           HeadGrid = Grid.Value as MyDataGrid; //обязан быть только 1 корневой грид
                           //========================================================
                           PrGrid1 = new PrintGrid(HeadGrid, exlog);
                           PrGrid1.bPrintAll = bPrintAll;
                           PrGrid1.arbFormat = arbFormat[0];                      //приняли текущее
                           numKeys = PrGrid1.GetNumKeys;                          //добавили данные полями
                           // If the chosen head has a parent, the parent's PrintGrid gets the head
                           // as a child and flattens it in with PrepareTbl. A grandparent, if
                           // present, does the same with the parent first.
                           if (HeadGrid.ParentAliaseName != "")
                              {
                              foreach (DictionaryEntry HeadSubGr in AllMyDataGrids)
                                 {
                                 if (HeadSubGr.Value is MyDataGrid
                                        && (HeadSubGr.Value as MyDataGrid).AliaseName == HeadGrid.ParentAliaseName)
                                    {
                                    HeadSubGrid = HeadSubGr.Value as MyDataGrid;
                                    PrGrid2 = new PrintGrid(HeadSubGrid, exlog);
                                    if (HeadSubGrid.ParentAliaseName != "")
                                       { //четырехзвенник
                                       foreach (DictionaryEntry HeadSubGr2 in AllMyDataGrids)
                                          {
                                          if (HeadSubGr2.Value is MyDataGrid
                                                 && (HeadSubGr2.Value as MyDataGrid).AliaseName == HeadSubGrid.ParentAliaseName)
                                             {
                                             PrintGrid PrGrid2a = new PrintGrid(HeadSubGr2.Value as MyDataGrid, exlog);
                                             PrGrid2a.AddChild(PrGrid2);
                                             PrGrid2a.PrepareTbl();
                                             break;
                                             }
                                          }
                                       }
                                    PrGrid2.AddChild(PrGrid1);
                                    PrGrid2.PrepareTbl(); //сплющили (всех потомков) в нас
                                    break;
                                    }
                                 }
                              }
                           break;
                           }
                        }
                     parentEntryIDX++;
                     }

                  // Grids that list the head as their parent, and any other grid without a parent,
                  // become children of the head. Grids whose parent is such a child become
                  // grandchildren. The format rows are reassigned at each depth.
                  if (AllMyDataGrids.Count > 1 && HeadGrid != null) // опознать и подготовить все дочерние таблицы
                     {
                     foreach (DictionaryEntry HeadSub in AllMyDataGrids)
                        {
                        if (HeadSub.Value is MyDataGrid && (HeadSub.Value as MyDataGrid) != HeadGrid) //родич + 3азвенник
                           {
                           if ((HeadSub.Value as MyDataGrid).ParentAliaseName == HeadGrid.AliaseName
                                  || (HeadSub.Value as MyDataGrid).ParentAliaseName == "")
                              {
                              HeadSubGrid2 = HeadSub.Value as MyDataGrid;
                              PrGrid2_1 = new PrintGrid(HeadSubGrid2, exlog);
                              PrGrid2_1.bPrintAll = true;                //всегда печатаем все из головных
                              PrGrid1.AddChild(PrGrid2_1);
                              PrGrid1.arbFormat = arbFormat[1];
                              PrGrid2_1.arbFormat = arbFormat[2];
                              // Each level down takes one extra column, so the total is the
                              // largest of head keys, child keys plus 1 and grandchild keys plus
                              // 2. For example, 4, 6 and 3 give max(4, 7, 5) = 7.
                              if (PrGrid2_1.GetNumKeys + 1 > numKeys) numKeys = PrGrid2_1.GetNumKeys + 1;
                              //четырехзвенник

                              if (AllMyDataGrids.Count > 2 && HeadSubGrid2 != null)
                                 {
                                 foreach (DictionaryEntry HeadSubSub in AllMyDataGrids)
                                    {
                                    if (HeadSubSub.Value is MyDataGrid && (HeadSubSub.Value as MyDataGrid).ParentAliaseName == HeadSubGrid2.AliaseName)
                                       {
                                       PrGrid3 = new PrintGrid(HeadSubSub.Value as MyDataGrid, exlog);
                                       PrGrid3.bPrintAll = true;
                                       PrGrid2_1.AddChild(PrGrid3);
                                       PrGrid1.arbFormat = arbFormat[3];
                                       PrGrid2_1.arbFormat = arbFormat[4];
                                       PrGrid3.arbFormat = arbFormat[5];
                                       if (PrGrid3.GetNumKeys + 2 > numKeys) numKeys = PrGrid3.GetNumKeys + 2;
                                       }
                                    }
                                 }
                              }
                           }
                        }
                     }
                  #endregion

                  if (HeadGrid != null) //выбран головной грид
                     {
                     if (PrGrid1 != null)
                        PrGrid1.SetTotalNumColumns(numKeys);                                 //сколько столбцов необходимо создать всего

                     int ic1 = 1;
                     int ic2 = 1;
                     // Execute starts at 1, 1; ic2 is passed by ref so Execute can move it on as
                     // it fills.
                     PrGrid1.Execute(ic1, ref ic2, null);                                 //заполнить  столбец (=основной грид)

                     // && binds tighter than ||, so each null check guards only its own title
                     // length. Any title longer than 50 characters raises the minimum total width
                     // from 32 to 72.
                     if (PrGrid1 != null && PrGrid1.GetTitleLen > 50
                        || PrGrid2_1 != null && PrGrid2_1.GetTitleLen > 50
                        || PrGrid3 != null && PrGrid3.GetTitleLen > 50) MinSiz = 72;//если заголовки больше 50 знаков, то делаем ширину страницы 72

                     Letter = EXL.IntToLetter(numKeys);
                     // AutoFit covers the range from column A to the column for numKeys.
                     exlog.AutoFit("A:" + Letter);

                     for (int i = 1; i <= numKeys; i++)
                        {
                        Letter = EXL.IntToLetter(i);
                        // Each width gets 0.2 added and is rounded, then capped at 255. For
                        // example, 10.7 becomes 11 and 300 becomes 255. The total is summed from
                        // the widths read back after setting.
                        int v = (int)Math.Round(exlog.GetColumnWidth(Letter + ":" + Letter) + 0.2);
                        if (v > 255) { v = 255; }
                        exlog.SetColumnWidth(Letter + ":" + Letter, v);
                        CurSiz += exlog.GetColumnWidth(Letter + ":" + Letter);    //считаем общую длину
                        }

                     // When the columns together are narrower than the minimum, the last column
                     // takes the whole gap. For example, a total of 20 with a minimum of 32 widens
                     // the last column by 12.
                     if (CurSiz < MinSiz)
                        {
                        Letter = EXL.IntToLetter(numKeys);
                        exlog.SetColumnWidth(Letter + ":" + Letter, exlog.GetColumnWidth(Letter + ":" + Letter) + MinSiz - CurSiz); //если столбцы меньше минимума, то расширяем последний столбец
                        }                    //эта секция работает для маленького количества ДСЕ

                     exlog.Done();
                     exlog.Dispose();
                     // Setting exlog to null after Done and Dispose keeps the finally block from
                     // closing a workbook that was already finished; on failure, finally closes
                     // and disposes it.
                     exlog = null;
                     }
                  }
               catch (Exception ex)
                  {
                  // The error text is shown through BeginInvoke on the main form, because this
                  // code runs on the worker thread, and is also logged through RC.
                  GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show), GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, IMsgBox.MsgBoxType.OKOnly); //msgbox в только форме работают корректно (с выдачей блокированием)
                  RC.Get<ILog>().Error(ex);
                  }
               finally
                  {
                  if (exlog != null)
                     {
                     exlog.CloseIt();
                     exlog.Dispose();
                     }
                  }
               }
            }
         catch(Exception ex)
            {
            // Errors from outside the Excel block, such as a missing AllMyDataGrids, are only
            // logged, with no message to the user.
            RC.Get<ILog>().Error(ex);
            }
         }

      private void bgwDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
         {
         // Runs on the worker thread. The marquee bar stays on until bgwRunWorkerCompleted turns
         // it off, whether the export succeeded or failed.
         GlobSet.CMFC.setProgressBar(true, "Экспорт в Excel", System.Windows.Forms.ProgressBarStyle.Marquee);
         // The flag comes from the field set in PrintForm, because DoWork here receives no
         // argument.
         PrintFormBGW(boolPrintAll);
         }

      private void bgwRunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
         {
         // Raised after PrintFormBGW returns; since PrintFormBGW catches its own exceptions, this
         // handler runs in both outcomes.
         GlobSet.CMFC.setProgressBar(false, "Экспорт в Excel", System.Windows.Forms.ProgressBarStyle.Marquee);
         }
      }
   }
