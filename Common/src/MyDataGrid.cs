/*
 * Drives a DataGridView from an XML table description. Setting AliaseName loads the column
 * descriptions into ValCollect, along with the caption and grid settings. ExecFillQuery expands
 * the placeholders in MyFillQurey and runs the query, either synchronously or on a
 * BackgroundWorker. BindData then binds the result, configures the columns and restores the
 * current row by key. RowIndexChange copies the current row into ValCollect, which is what the
 * add, edit, view, delete and paste actions, the RowEditForm card and the form's handlers read.
 * Every action is checked against EnabledToolBoxButtons, ReadOnlyGrid and an optional
 * IFormExecutor, and is followed by a refresh chosen by UpdateMechanism.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using Common.DataGrid;
using Common.Filter;
using Common.Forms;
using Common.MyXML;
using DataBaseSQLite;
using Interfaces;
using Interfaces.IMsgBox;
using Sets;

namespace Common
{
    /// <summary>
    /// Логический контроль действий грида (атрибут CustomActionExecutor таблицы в XML)
    /// </summary>
    public interface IFormExecutor
    {
        /// <summary>
        /// Вызывается перед добавлением (Add), правкой (Edit) и удалением (Remove) записи;
        /// false - действие не выполняется
        /// </summary>
        bool BeforeAction(MyDataGrid Grid, DToolBoxButton Action, MyValCollection Row);
    }

    public delegate void DelegateBeforeEditFormShowed(RowEditForm editForm);

    /// <summary>
    /// Грид, заполняемый по описанию таблицы (алиасу) из XML: запрос FillQuery с подстановкой
    /// GetSetting[], GetFilter[], GetFilterElement[] и GetParent[], добавление, правка, просмотр и удаление
    /// записей через карточку RowEditForm или обработчики OnCustom* формы, копирование/вставка записей,
    /// асинхронное наполнение.
    /// </summary>
    public class MyDataGrid : DataGridView
    {
        #region Поля

        private string _AliaseName;
        private string _XMLName;
        private MyValCollection _ValCollect = new MyValCollection();
        private bool _ReadOnlyGrid;
        private bool _IsActive;
        private IFormExecutor _ActionExecutor;
        /// <summary>
        /// Filling while the worker runs; Breaking when a forced refresh arrives during a fill;
        /// FillingOrFinished before the first fill and after each one ends.
        /// </summary>
        private AsyncFillingStateEnum _AsyncFillingState = AsyncFillingStateEnum.FillingOrFinished;
        private BackgroundWorker _FillWorker;
        /// <summary>
        /// The query to start once the busy worker finishes. It is set only together with the
        /// Breaking state, and a newer forced refresh replaces it.
        /// </summary>
        private string _PendingFillSQL;
        /// <summary>
        /// -2 means no RowIndexChange has run since the last binding started. While it is -2,
        /// OnCurrentCellChanged ignores cell moves, so swapping DataSource in BindData does not
        /// report intermediate rows.
        /// </summary>
        private int _LastRowIndex = -2;
        /// <summary>
        /// Static, so a copy made in any grid enables Paste in every grid. The shown code only ever
        /// sets it to true.
        /// </summary>
        private static bool _ClipBoardFilled = false;

        public string Caption;
        public string ParentAliaseName;
        public string FilterFormName;
        public string TableName;
        public string DescriptionFieldName;
        /// <summary> запрос наполнения грида </summary>
        public string MyFillQurey;
        /// <summary> наполнение грида выполняет форма: ExecFillQuery ничего не делает </summary>
        public bool CustomExecFillQury;
        /// <summary> наполнять грид в фоновом потоке </summary>
        public bool IsAsync = true;
        /// <summary>
        /// Read by RefreshAfterChange to decide how the data is reloaded after an add, edit, delete
        /// or paste.
        /// </summary>
        public MyDataGridRefreshMechanism UpdateMechanism = MyDataGridRefreshMechanism.AutoRefresh;
        public DToolBoxButton EnabledToolBoxButtons = DToolBoxButton.Add | DToolBoxButton.Edit | DToolBoxButton.Remove |
            DToolBoxButton.Refresh | DToolBoxButton.Preview | DToolBoxButton.Print | DToolBoxButton.Filter;

        public Common.Filter.BaseFilterComponent FilterComponent;
        public SimpleForm SimpleParent;
        /// <summary>
        /// Grids of the same form, looked up by alias. PrepareFillQuery and SetNewRecordValues find
        /// the parent grid here through ParentAliaseName.
        /// </summary>
        public DataGridHashTable AllMyDataGrids;

        public string ReqKey;
        public MyColumnTypes ReqType;
        public EditNature TheEditNature = EditNature.RowNature;

        /// <summary> ключ последней добавленной (вставленной) записи </summary>
        public string LastKeyVal;
        /// <summary>
        /// Set after a successful add when LastKeyVal is known. The next BindData then selects the
        /// row with LastKeyVal instead of the previous current row, and clears the flag.
        /// </summary>
        public bool HavingNewRecord;
        /// <summary> строка, которую надо сделать текущей при следующем RowIndexChange (-1 - текущая) </summary>
        public int NeedSelect = -1;
        public bool AllowSetDefaults = true;
        public bool ForbidContextMenu;
        public bool UnselectWhenUnfocused = true;
        /// <summary> карточка добавления не закрывается после сохранения </summary>
        public bool DontCloseAfterAdding;
        /// <summary> поля (в нижнем регистре), которые не очищаются после добавления </summary>
        public ArrayList DontClearAfterAdding;

        public ContextMenuStrip contextMenugrid;
        /// <summary> меню выбора показываемых колонок </summary>
        public ContextMenuStrip _popup_menu;

        #endregion

        #region События

        public event DeligateRowIndexChange ActRowIndexChanged;
        public event EventHandler OnAsyncFillingStateChanged;
        public event DelegateOnAdd OnCustomAdd;
        public event DelegateOnCopy OnCustomEdit;
        public event DelegateOnCopy OnCustomDelete;
        public event DelegateBeforeEditFormShowed OnBeforeEditFormShowed;
        public event OnCellFormattingC OnCustomCellFormatting;
        public event DelegateMouseCustomDoubleClick MouseCustomDoubleClick;

        #endregion

        #region Конструктор

        public MyDataGrid()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            // Cells are never edited in place; data changes only through the record card, the
            // custom handlers or pasting.
            ReadOnly = true;
            MultiSelect = true;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            RowHeadersWidth = 20;
            BackgroundColor = SystemColors.Window;
            AutoGenerateColumns = true;

            // Menu items are named so contextMenugrid_Opening can reach them by key. Their
            // shortcut text is only displayed, and the keys themselves are handled in
            // ProcessDialogKey.
            contextMenugrid = new ContextMenuStrip();
            AddMenuItem("Add", "Добавить", Keys.Insert, delegate { AddRec(); });
            AddMenuItem("Edit", "Изменить", Keys.F2, delegate { EditRec(); });
            AddMenuItem("Delete", "Удалить", Keys.Delete, delegate { DelRec(); });
            AddMenuItem("View", "Просмотр", Keys.None, delegate { ViewRec(); });
            contextMenugrid.Items.Add(new ToolStripSeparator() { Name = "toolStripSeparator1" });
            AddMenuItem("Refresh", "Обновить", Keys.F5, delegate { ExecFillQuery(true); });
            AddMenuItem("SetDefaults", "Значения по умолчанию...", Keys.None, delegate { SetDefaults(); });
            contextMenugrid.Items.Add(new ToolStripSeparator() { Name = "toolStripSeparator4" });
            AddMenuItem("Copy", "Копировать записи", Keys.None, delegate { CopyRecs(); });
            AddMenuItem("Paste", "Вставить записи", Keys.None, delegate { PasteRecs(); });
            contextMenugrid.Opening += contextMenugrid_Opening;

            // The column chooser is rebuilt from ValCollect every time it opens.
            _popup_menu = new ContextMenuStrip();
            _popup_menu.Opening += _popup_menu_Opening;
        }

        private void AddMenuItem(string name, string text, Keys keys, EventHandler onClick)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            item.Name = name;
            item.ShortcutKeyDisplayString = keys == Keys.None ? null : keys.ToString();
            item.Click += onClick;
            contextMenugrid.Items.Add(item);
        }

        #endregion

        #region Описание таблицы

        /// <summary>
        /// Имя XML-описания таблиц (null - "Tables")
        /// </summary>
        public string XMLName
        {
            get { return _XMLName ?? "Tables"; }
            set { _XMLName = value; }
        }

        /// <summary>
        /// Алиас таблицы. Во время работы программы по нему из XML загружаются колонки, запрос и параметры грида.
        /// </summary>
        [Description("Имя таблицы...")]
        [Category("MY")]
        public string AliaseName
        {
            get { return _AliaseName; }
            set
            {
                _AliaseName = value;
                // At design time, or for an empty name, only the name is stored. XMLName must be
                // set before AliaseName, because the parser is chosen here.
                if (GlobSet.ISRUNTIME && !string.IsNullOrEmpty(value))
                {
                    XMLTableParser parser = string.IsNullOrEmpty(_XMLName) ? XMLTableParser.GetInstance() : XMLTableParser.GetInstance(_XMLName);
                    // A new collection is created each time, so descriptions and values from a
                    // previous alias do not carry over.
                    _ValCollect = new MyValCollection();
                    // FillMyValCollection takes the grid by ref, and this cannot be passed by ref
                    // in a class, so a local copy is passed.
                    MyDataGrid target = this;
                    parser.FillMyValCollection(value, _ValCollect, ref target);
                    Caption = parser.GetTableCaption(value);
                    MyDataGridColumnCalculator.AttachToGrid(this);
                }
            }
        }

        public MyValCollection ValCollect
        {
            get { return _ValCollect; }
        }

        public void SetActionExecutor(IFormExecutor executor)
        {
            _ActionExecutor = executor;
        }

        /// <summary> грид только для просмотра: добавление, правка и удаление запрещены </summary>
        public bool ReadOnlyGrid
        {
            get { return _ReadOnlyGrid; }
            set
            {
                _ReadOnlyGrid = value;
                // The shared toolbar follows the focused grid only, so an unfocused grid just
                // stores the flag. OnEnter applies it when focus arrives.
                if (Focused)
                    SetToolBoxState();
            }
        }

        /// <summary> грид активен (в фокусе) </summary>
        public bool IsActive
        {
            get { return _IsActive; }
            set { _IsActive = value; }
        }

        public int CurrentRowIdex
        {
            get { return CurrentRow == null ? -1 : CurrentRow.Index; }
        }

        public AsyncFillingStateEnum AsyncFillingState
        {
            get { return _AsyncFillingState; }
            set
            {
                // The event fires only on a real change, so setting the same state twice notifies
                // once.
                if (_AsyncFillingState != value)
                {
                    _AsyncFillingState = value;
                    if (OnAsyncFillingStateChanged != null)
                        OnAsyncFillingStateChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary> имя ключевой колонки таблицы </summary>
        private string KeyColumnName
        {
            get
            {
                // A column named "id" takes priority; otherwise the first key column of the
                // description is used. The result is null when neither exists, which makes DelRec
                // do nothing and stops BindData and SelectLastID from finding rows by key.
                if (Columns.Contains("id"))
                    return "id";
                MyVal[] keys = _ValCollect.KeyVals;
                return keys.Length > 0 ? keys[0].Name : null;
            }
        }

        #endregion

        #region Наполнение

        /// <summary>
        /// Подставляет в строку GetFilter[] (условие фильтра) и GetFilterElement[имя] или
        /// GetFilterElement[имя,параметр] (значение элемента фильтра)
        /// </summary>
        public static string DoFilter(string str, Common.Filter.BaseFilterComponent bfc)
        {
            if (str == null)
                return null;
            // Without a filter component, GetFilter[] becomes the always-true condition " 1=1 ",
            // and GetFilterElement[] placeholders are left in the string.
            if (str.IndexOf("GetFilter[]") >= 0)
                str = str.Replace("GetFilter[]", bfc != null ? bfc.GetFilter() : " 1=1 ");
            // The search restarts from the beginning after each replacement, so all occurrences
            // are replaced. 17 is the length of "GetFilterElement[". For example,
            // "GetFilterElement[dt,from]" calls GetFilterElement("dt", "from"), and
            // "GetFilterElement[dt]" passes null as the parameter. The value is inserted without
            // quotes.
            for (int start = str.IndexOf("GetFilterElement["); start != -1 && bfc != null; start = str.IndexOf("GetFilterElement["))
            {
                int end = str.IndexOf("]", start);
                string[] args = str.Substring(start + 17, end - start - 17).Split(',');
                string val = bfc.GetFilterElement(args[0], args.Length > 1 ? args[1] : null);
                str = str.Remove(start, end - start + 1).Insert(start, val);
            }
            return str;
        }

        /// <summary>
        /// Готовит запрос наполнения: GetSetting[имя] - значение настройки, GetFilter[] и
        /// GetFilterElement[] - фильтр формы, GetParent[колонка] - значение колонки текущей
        /// строки родительского грида (пустая строка, если строки нет)
        /// </summary>
        private string PrepareFillQuery(string sql)
        {
            // Replacements run in a fixed order: settings, then the filter, then parent values.
            // Each whole "GetSetting[...]" token is resolved in View state and inserted as a
            // quoted SQL literal with single quotes doubled. For example, O'Neil becomes
            // 'O''Neil', and a null value becomes ''.
            for (int start = sql.IndexOf("GetSetting["); start != -1; start = sql.IndexOf("GetSetting["))
            {
                int end = sql.IndexOf("]", start);
                object val = GlobSet.ParseGetSetting(sql.Substring(start, end - start + 1), CommonEnums.RowEditorState.View);
                sql = sql.Remove(start, end - start + 1).Insert(start, "'" + Convert.ToString(val).Replace("'", "''") + "'");
            }

            // The grid's own FilterComponent takes priority; otherwise the filter control of the
            // owning SimpleForm is used.
            Common.Filter.BaseFilterComponent bfc = FilterComponent;
            if (bfc == null && SimpleParent != null && SimpleParent.FilterControl != null)
                bfc = SimpleParent.FilterControl.BFC;
            sql = DoFilter(sql, bfc);

            MyDataGrid parent = null;
            if (!string.IsNullOrEmpty(ParentAliaseName) && AllMyDataGrids != null)
                parent = AllMyDataGrids[ParentAliaseName] as MyDataGrid;
            // 10 is the length of "GetParent[". For GetParent[id] with a parent current row whose
            // id is 42, the query gets '42'. A missing parent grid, no current row or an unknown
            // column all give ''.
            for (int start = sql.IndexOf("GetParent["); start != -1; start = sql.IndexOf("GetParent["))
            {
                int end = sql.IndexOf("]", start);
                string col = sql.Substring(start + 10, end - start - 10);
                string val = string.Empty;
                if (parent != null && parent.CurrentRow != null && parent.Columns.Contains(col))
                    val = Convert.ToString(parent.CurrentRow.Cells[col].Value);
                sql = sql.Remove(start, end - start + 1).Insert(start, "'" + val.Replace("'", "''") + "'");
            }
            return sql;
        }

        /// <summary>
        /// Перечитывает данные грида. При асинхронном наполнении, если наполнение уже идет,
        /// bForceUpdate прерывает его и запускает заново, иначе вызов пропускается.
        /// </summary>
        public void ExecFillQuery(bool bForceUpdate = false)
        {
            // Does nothing when the form fills the grid itself, when no query is described, or at
            // design time.
            if (CustomExecFillQury || string.IsNullOrEmpty(MyFillQurey) || !GlobSet.ISRUNTIME)
                return;

            // Placeholders are expanded here, on the calling thread, so the background worker only
            // runs SQL and never reads controls.
            string sql = PrepareFillQuery(MyFillQurey);

            // Without a created window handle, or with IsAsync off, the query runs synchronously
            // and binds immediately.
            if (IsAsync && IsHandleCreated)
            {
                if (_FillWorker == null)
                {
                    _FillWorker = new BackgroundWorker();
                    _FillWorker.DoWork += FillWorker_DoWork;
                    _FillWorker.RunWorkerCompleted += FillWorker_RunWorkerCompleted;
                }
                // A running query is never cancelled. A forced call queues the newest SQL and
                // marks Breaking, so the running result is discarded when it arrives. A non-forced
                // call during a fill is simply dropped.
                if (_FillWorker.IsBusy)
                {
                    if (bForceUpdate)
                    {
                        _PendingFillSQL = sql;
                        AsyncFillingState = AsyncFillingStateEnum.Breaking;
                    }
                    return;
                }
                AsyncFillingState = AsyncFillingStateEnum.Filling;
                _FillWorker.RunWorkerAsync(sql);
            }
            else
            {
                BindData(VDB.SQLExec(sql));
            }
        }

        private void FillWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. A failing query ends the work with e.Error set instead of
            // a result.
            e.Result = VDB.SQLExec((string)e.Argument);
        }

        private void FillWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The grid may have been disposed while the query ran, so its result is dropped.
            if (IsDisposed)
                return;
            // The finished result is discarded and the queued query starts. For example, pressing
            // F5 twice during a fill drops the first result, runs the latest SQL and binds only
            // that.
            if (AsyncFillingState == AsyncFillingStateEnum.Breaking)
            {
                string sql = _PendingFillSQL;
                _PendingFillSQL = null;
                if (sql != null)
                {
                    AsyncFillingState = AsyncFillingStateEnum.Filling;
                    _FillWorker.RunWorkerAsync(sql);
                    return;
                }
            }
            else if (e.Error == null)
            {
                BindData(e.Result as DataTable);
            }
            AsyncFillingState = AsyncFillingStateEnum.FillingOrFinished;
        }

        /// <summary>
        /// Привязывает данные к гриду, настраивает колонки по описанию и восстанавливает текущую
        /// строку (новую запись, если она была добавлена)
        /// </summary>
        private void BindData(DataTable table)
        {
            if (table == null)
                return;

            // The key to restore is captured before rebinding. After an add it is the new record's
            // key; otherwise it is the current row's key.
            string key = KeyColumnName;
            string keyVal = null;
            if (HavingNewRecord && LastKeyVal != null)
                keyVal = LastKeyVal;
            else if (key != null && CurrentRow != null && Columns.Contains(key))
                keyVal = Convert.ToString(CurrentRow.Cells[key].Value);
            int oldIndex = CurrentRowIdex;

            // Binding events are muted through -2 until the final RowIndexChange records the real
            // index.
            _LastRowIndex = -2;
            DataSource = table;
            SetupColumns();

            int index = -1;
            // Read again because the new table's columns decide whether an "id" column exists.
            key = KeyColumnName;
            if (keyVal != null && key != null)
                for (int i = 0; i < Rows.Count; i++)
                    if (Convert.ToString(Rows[i].Cells[key].Value) == keyVal)
                    {
                        index = i;
                        break;
                    }
            // The fallback is the old position clamped to the last row; for example, row 7 in a
            // refilled table of 5 rows becomes row 4. After an add whose key is not found, no row
            // is chosen, and SelectRow ignores -1.
            if (index == -1 && !HavingNewRecord && oldIndex >= 0)
                index = Math.Min(oldIndex, Rows.Count - 1);
            HavingNewRecord = false;
            // NeedSelect is cleared after selecting, so the following RowIndexChange does not move
            // the selection again.
            SelectRow(index);
            NeedSelect = -1;
            RowIndexChange();
        }

        /// <summary>
        /// Колонки, описанные в XML, получают заголовок, ширину и порядок, и видны, если Show=true;
        /// остальные колонки запроса скрыты
        /// </summary>
        private void SetupColumns()
        {
            foreach (DataGridViewColumn col in Columns)
            {
                MyVal mv = _ValCollect.ByName(col.DataPropertyName);
                // Show holds an object value; null or false hides the column. Query columns
                // without a description are always hidden.
                if (mv == null || mv.Show == null || !Convert.ToBoolean(mv.Show))
                {
                    col.Visible = false;
                    continue;
                }
                col.Visible = true;
                col.HeaderText = mv.Caption;
                col.ToolTipText = mv.Hint;
                // A width of zero or less keeps the grid's current width.
                if (mv.Width > 0)
                    col.Width = mv.Width;
            }
            ArrayList ordered = new ArrayList();
            // Only visible columns are sorted, because only they are sure to have a description
            // for the comparer.
            foreach (DataGridViewColumn col in Columns)
                if (col.Visible)
                    ordered.Add(col);
            ordered.Sort(new ColumnOrderComparer(_ValCollect));
            for (int i = 0; i < ordered.Count; i++)
                (ordered[i] as DataGridViewColumn).DisplayIndex = i;
        }

        private class ColumnOrderComparer : IComparer
        {
            private MyValCollection vc;
            public ColumnOrderComparer(MyValCollection vc) { this.vc = vc; }
            public int Compare(object x, object y)
            {
                // Compares the OrderNum of the two columns' descriptions. ArrayList.Sort is not
                // stable, so columns with equal OrderNum may appear in either order.
                return vc.ByName((x as DataGridViewColumn).DataPropertyName).OrderNum
                    .CompareTo(vc.ByName((y as DataGridViewColumn).DataPropertyName).OrderNum);
            }
        }

        /// <summary>
        /// Данные для экспорта: выполняет запрос родительского уровня / самого грида
        /// </summary>
        public MyDataTable GetGridForPrinting(string sql, DataRow ParentRow)
        {
            return VDB.SQLExec(sql);
        }

        #endregion

        #region Текущая строка и навигация

        private void SelectRow(int index)
        {
            // Out-of-range indexes, including -1, leave the selection unchanged.
            if (index < 0 || index >= Rows.Count)
                return;
            // DataGridView rejects an invisible current cell, so the first visible cell, in
            // column-index order, becomes current.
            foreach (DataGridViewCell cell in Rows[index].Cells)
                if (cell.Visible)
                {
                    CurrentCell = cell;
                    break;
                }
            // Clearing first leaves exactly this row selected, even though MultiSelect is on.
            ClearSelection();
            Rows[index].Selected = true;
        }

        /// <summary>
        /// Переносит значения текущей строки в ValCollect и сообщает о смене строки
        /// </summary>
        public void RowIndexChange()
        {
            // NeedSelect is cleared before SelectRow, because moving the current cell re-enters
            // RowIndexChange through OnCurrentCellChanged and must not select the row again.
            if (NeedSelect >= 0)
            {
                int need = NeedSelect;
                NeedSelect = -1;
                SelectRow(need);
            }
            if (CurrentRow != null)
            {
                foreach (DataGridViewCell cell in CurrentRow.Cells)
                {
                    MyVal mv = _ValCollect.ByName(cell.OwningColumn.DataPropertyName);
                    if (mv != null)
                        mv.Value = cell.Value == DBNull.Value ? null : cell.Value;
                }
            }
            // Recording the index keeps OnCurrentCellChanged from reporting the same row again,
            // and ends the -2 muting started by BindData.
            _LastRowIndex = CurrentRowIdex;
            // Only the focused grid updates the shared row counter.
            if (Focused && GlobSet.CMFC != null)
                GlobSet.CMFC.SetRowsCounterBar(CurrentRowIdex, RowCount);
            if (ActRowIndexChanged != null)
                ActRowIndexChanged(this, _ValCollect);
        }

        protected override void OnCurrentCellChanged(EventArgs e)
        {
            base.OnCurrentCellChanged(e);
            // Moving between cells of the same row does not fire; neither does any move during
            // rebinding.
            if (CurrentRowIdex != _LastRowIndex && _LastRowIndex != -2)
                RowIndexChange();
        }

        /// <summary>
        /// Делает текущей запись с ключом LastKeyVal
        /// </summary>
        public void SelectLastID()
        {
            string key = KeyColumnName;
            if (key == null || LastKeyVal == null || !Columns.Contains(key))
                return;
            for (int i = 0; i < Rows.Count; i++)
                if (Convert.ToString(Rows[i].Cells[key].Value) == LastKeyVal)
                {
                    SelectRow(i);
                    RowIndexChange();
                    return;
                }
        }

        private int GoTo(int index)
        {
            if (Rows.Count == 0)
                return -1;
            // The index is clamped, so goNext on the last row stays there and goPrev on the first
            // row stays there. An empty grid returns -1. The row change itself is reported through
            // OnCurrentCellChanged.
            SelectRow(Math.Max(0, Math.Min(index, Rows.Count - 1)));
            return CurrentRowIdex;
        }

        public int goFirst() { return GoTo(0); }
        public int goLast() { return GoTo(Rows.Count - 1); }
        public int goNext() { return GoTo(CurrentRowIdex + 1); }
        public int goPrev() { return GoTo(CurrentRowIdex - 1); }

        /// <summary>
        /// Активирует грид: фокус, состояние панели инструментов
        /// </summary>
        public void DoEnter()
        {
            Focus();
            IsActive = true;
            SetToolBoxState();
            // Entering a grid without a current row selects the first row.
            if (CurrentRow == null && Rows.Count > 0)
                SelectRow(0);
        }

        /// <summary>
        /// Кнопки панели инструментов - по EnabledToolBoxButtons и ReadOnlyGrid
        /// </summary>
        private void SetToolBoxState()
        {
            if (GlobSet.CMFC == null || GlobSet.CMFC.TheToolBox == null)
                return;
            IDToolBoxInterface tb = GlobSet.CMFC.TheToolBox;
            // Add, Edit and Remove need both their flag and a writable grid. Refresh, Print and
            // Filter need only their flag, so they stay available on read-only grids.
            tb[DToolBoxButton.Add] = Allowed(DToolBoxButton.Add);
            tb[DToolBoxButton.Edit] = Allowed(DToolBoxButton.Edit);
            tb[DToolBoxButton.Remove] = Allowed(DToolBoxButton.Remove);
            tb[DToolBoxButton.Refresh] = (EnabledToolBoxButtons & DToolBoxButton.Refresh) != 0;
            tb[DToolBoxButton.Print] = (EnabledToolBoxButtons & DToolBoxButton.Print) != 0;
            tb[DToolBoxButton.Filter] = (EnabledToolBoxButtons & DToolBoxButton.Filter) != 0;
            tb.SetAllNavigate(true);
        }

        private bool Allowed(DToolBoxButton action)
        {
            // All bits of the action must be enabled. For example, EnabledToolBoxButtons without
            // Remove turns off the Delete key, the menu item and the toolbar button alike.
            return !_ReadOnlyGrid && (EnabledToolBoxButtons & action) == action;
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            IsActive = true;
            DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            SetToolBoxState();
            if (GlobSet.CMFC != null)
                GlobSet.CMFC.SetRowsCounterBar(CurrentRowIdex, RowCount);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            IsActive = false;
            // The selection is dimmed, not removed, while another control has focus. OnEnter
            // restores the highlight colors.
            if (UnselectWhenUnfocused)
            {
                DefaultCellStyle.SelectionBackColor = SystemColors.ControlLight;
                DefaultCellStyle.SelectionForeColor = SystemColors.ControlText;
            }
        }

        #endregion

        #region Действия с записями

        private bool CanDo(DToolBoxButton action)
        {
            if (!Allowed(action))
                return false;
            // The executor can veto the action. For Add it sees the current row's values, because
            // CanDo runs before SetNewRecordValues fills in the defaults.
            return _ActionExecutor == null || _ActionExecutor.BeforeAction(this, action, _ValCollect);
        }

        /// <summary>
        /// После изменения данных грид перечитывается по UpdateMechanism
        /// </summary>
        private void RefreshAfterChange(DToolBoxButton action)
        {
            switch (UpdateMechanism)
            {
                // ExecFireEvent leaves the grid data untouched after the action.
                case MyDataGridRefreshMechanism.ExecFireEvent:
                    return;
                case MyDataGridRefreshMechanism.OnAddEditCopyPaste:
                    if (action == DToolBoxButton.Remove)
                    {
                        // Deleted rows are removed from the bound DataTable locally instead of
                        // being queried again. The selection is copied first because removing rows
                        // changes SelectedRows. If no row is selected, the current row is removed.
                        foreach (DataGridViewRow row in new ArrayList(SelectedRows.Count > 0 ? (ICollection)SelectedRows : new[] { CurrentRow }))
                            ((DataTable)DataSource).Rows.Remove(((DataRowView)row.DataBoundItem).Row);
                        // A Reset binding-complete notice is raised for listeners, then
                        // RowIndexChange loads the new current row into ValCollect.
                        OnDataBindingComplete(new DataGridViewBindingCompleteEventArgs(ListChangedType.Reset));
                        RowIndexChange();
                        return;
                    }
                    break;
            }
            // The refresh is forced, so a fill already running is restarted with data that
            // includes the change.
            ExecFillQuery(true);
            if (UpdateMechanism == MyDataGridRefreshMechanism.MyDataGridRefreshMechanism_FullRedraw ||
                UpdateMechanism == MyDataGridRefreshMechanism.ForceRefreshDataGridView)
                Refresh();
        }

        /// <summary>
        /// Значения новой записи - значения по умолчанию колонок (атрибут Value): GetSetting[] -
        /// значение настройки, GetParent[колонка] - значение текущей строки родительского грида
        /// </summary>
        private void SetNewRecordValues()
        {
            MyDataGrid parent = null;
            if (!string.IsNullOrEmpty(ParentAliaseName) && AllMyDataGrids != null)
                parent = AllMyDataGrids[ParentAliaseName] as MyDataGrid;
            for (int i = 0; i < _ValCollect.Count; i++)
            {
                MyVal mv = _ValCollect.ByIndex(i);
                object val = mv.defVal;
                string s = val as string;
                // Each description's default is resolved. A string containing GetSetting[ is
                // resolved in Insert state. A string starting with GetParent[col] takes the raw
                // cell value of the parent's current row, or null if none is available. Any other
                // value is copied as is.
                if (s != null && s.Contains("GetSetting["))
                    val = GlobSet.ParseGetSetting(s, CommonEnums.RowEditorState.Insert);
                else if (s != null && s.StartsWith("GetParent["))
                {
                    string col = s.Substring(10, s.IndexOf(']') - 10);
                    val = parent != null && parent.CurrentRow != null && parent.Columns.Contains(col) ? parent.CurrentRow.Cells[col].Value : null;
                }
                mv.Value = val;
            }
        }

        private RowEditForm CreateEditForm(CommonEnums.RowEditorState state)
        {
            RowEditForm form = new RowEditForm(state, GlobSet.ClassEd);
            form.CallerForm = FindForm();
            // SetVals hands the grid itself to the card, which takes its values from there.
            form.SetVals(this);
            return form;
        }

        private DialogResult ShowEditForm(RowEditForm form)
        {
            if (OnBeforeEditFormShowed != null)
                OnBeforeEditFormShowed(form);
            Form owner = FindForm();
            // The grid's form is the owner only while it is visible; otherwise the card opens
            // without an owner.
            return owner != null && owner.Visible ? form.ShowDialog(owner) : form.ShowDialog();
        }

        /// <summary>
        /// Добавление записи: обработчик OnCustomAdd формы или карточка RowEditForm
        /// </summary>
        public void AddRec()
        {
            if (!CanDo(DToolBoxButton.Add))
                return;
            // A custom add handler replaces the card entirely. The grid refreshes only when the
            // handler returns OK.
            if (OnCustomAdd != null)
            {
                if (OnCustomAdd(this, _ValCollect) == DialogResult.OK)
                    RefreshAfterChange(DToolBoxButton.Add);
                return;
            }
            // Defaults are written into ValCollect before CreateEditForm passes the grid to the
            // card.
            SetNewRecordValues();
            using (RowEditForm form = CreateEditForm(CommonEnums.RowEditorState.Insert))
            {
                if (ShowEditForm(form) == DialogResult.OK)
                {
                    // The new row can be reselected after the refresh only when LastKeyVal holds
                    // its key.
                    HavingNewRecord = LastKeyVal != null;
                    RefreshAfterChange(DToolBoxButton.Add);
                }
            }
        }

        /// <summary>
        /// Правка текущей записи: обработчик OnCustomEdit формы или карточка RowEditForm;
        /// в гриде только для чтения - просмотр
        /// </summary>
        public void EditRec()
        {
            if (CurrentRow == null)
                return;
            // On a read-only grid, editing falls back to viewing, with no permission check.
            if (_ReadOnlyGrid)
            {
                ViewRec();
                return;
            }
            if (!CanDo(DToolBoxButton.Edit))
                return;
            // ValCollect is reloaded from the current row before the handler or the card reads it.
            RowIndexChange();
            if (OnCustomEdit != null)
            {
                // A custom edit handler's result is ignored, and the grid is not refreshed
                // automatically.
                OnCustomEdit(this, _ValCollect);
                return;
            }
            using (RowEditForm form = CreateEditForm(CommonEnums.RowEditorState.Update))
            {
                // The card loads the record by the current row's key value.
                form.MainEditor.LoadValsByID(Convert.ToString(CurrentRow.Cells[KeyColumnName].Value));
                if (ShowEditForm(form) == DialogResult.OK)
                    RefreshAfterChange(DToolBoxButton.Edit);
            }
        }

        /// <summary>
        /// Просмотр текущей записи
        /// </summary>
        public void ViewRec()
        {
            if (CurrentRow == null)
                return;
            RowIndexChange();
            using (RowEditForm form = CreateEditForm(CommonEnums.RowEditorState.View))
                ShowEditForm(form);
        }

        /// <summary>
        /// Удаление выделенных записей (с подтверждением) или обработчик OnCustomDelete формы
        /// </summary>
        public void DelRec()
        {
            // Permissions and the executor are checked before anything else, including a custom
            // delete handler.
            if (CurrentRow == null || !CanDo(DToolBoxButton.Remove))
                return;
            RowIndexChange();
            if (OnCustomDelete != null)
            {
                OnCustomDelete(this, _ValCollect);
                return;
            }
            string key = KeyColumnName;
            // Without a key column or a table name, deletion does nothing.
            if (key == null || string.IsNullOrEmpty(TableName))
                return;
            int count = SelectedRows.Count > 0 ? SelectedRows.Count : 1;
            string question = count > 1 ? "Удалить выделенные записи (" + count + ")?" : "Удалить текущую запись?";
            // Any answer other than Yes cancels, including closing the box, which reports the No
            // button.
            if (Common.MsgBox.MsgBox.Show(FindForm(), question, MsgBoxType.Подтверждение,
                    MsgBoxBtns.mbYes | MsgBoxBtns.mbNo) != MsgBoxResult.mbrYes)
                return;

            // Key values come from all selected rows, or from the current row when none is
            // selected.
            ArrayList ids = new ArrayList();
            if (SelectedRows.Count > 0)
                foreach (DataGridViewRow row in SelectedRows)
                    ids.Add(row.Cells[key].Value);
            else
                ids.Add(CurrentRow.Cells[key].Value);

            // Удаление из формы журналируется в сессии работы с данными формы, как правка
            SimpleForm caller = FindForm() as SimpleForm;
            string error = null;
            // All deletions run in one transaction. Any failure rolls back the whole batch, shows
            // the error message and skips the refresh.
            VDB.begin();
            try
            {
                SQLiteTransaction tr = VDB.SystemSQLTransaction;
                foreach (object id in ids)
                    using (SQLiteCommand cmd = new SQLiteCommand("delete from " + TableName + " where " + key + " = @id", tr.Connection, tr))
                    {
                        // Запись об удалении в журнал; ключевые поля читаются из записи до удаления
                        LogSystem.AddRec(LogAboutEditing.RemovedRecord, AliaseName, Convert.ToString(id), caller == null ? null : caller.CurrentLogSession.SessionID,
                            LogSystem.EncodeKeyValuesForLogStore(TableName, Convert.ToString(id)));
                        // The key value is passed as the @id parameter.
                        cmd.Parameters.Add(new SQLiteParameter("@id", id));
                        cmd.ExecuteNonQuery();
                    }
                VDB.commit();
            }
            catch (Exception ex)
            {
                VDB.rollback();
                error = ex.Message;
            }
            if (error != null)
            {
                Common.MsgBox.MsgBox.Show(FindForm(), "При удалении записи возникла ошибка:\n\"" + error + "\"", MsgBoxType.Ошибка);
                return;
            }
            RefreshAfterChange(DToolBoxButton.Remove);
        }

        /// <summary>
        /// Правка значений по умолчанию (атрибут Value колонок XML-описания)
        /// </summary>
        private void SetDefaults()
        {
            // Custom state makes the card edit the described default values instead of a record.
            using (RowEditForm form = CreateEditForm(CommonEnums.RowEditorState.Custom))
                ShowEditForm(form);
        }

        private void CopyRecs()
        {
            // Copying needs at least one selected row. The clipboard context reads the rows from
            // this grid.
            if (SelectedRows.Count == 0)
                return;
            MyDataGridClipBoardContext.Instance.OnCopy(this);
            _ClipBoardFilled = true;
        }

        private void PasteRecs()
        {
            // Pasting needs a prior copy in any grid and Add permission, including the executor's
            // approval. The data is then requeried as after an add.
            if (!_ClipBoardFilled || !CanDo(DToolBoxButton.Add))
                return;
            MyDataGridClipBoardContext.Instance.OnPaste(this);
            RefreshAfterChange(DToolBoxButton.Add);
        }

        #endregion

        #region Меню, клавиши, мышь

        private void contextMenugrid_Opening(object sender, CancelEventArgs e)
        {
            if (ForbidContextMenu)
            {
                e.Cancel = true;
                return;
            }
            // The menu items mirror the checks the actions make. Refresh is always enabled, and
            // View needs only a current row.
            bool hasRow = CurrentRow != null;
            contextMenugrid.Items["Add"].Enabled = Allowed(DToolBoxButton.Add);
            contextMenugrid.Items["Edit"].Enabled = hasRow && Allowed(DToolBoxButton.Edit);
            contextMenugrid.Items["Delete"].Enabled = hasRow && Allowed(DToolBoxButton.Remove);
            contextMenugrid.Items["View"].Enabled = hasRow;
            contextMenugrid.Items["SetDefaults"].Visible = AllowSetDefaults && !_ReadOnlyGrid;
            contextMenugrid.Items["Copy"].Enabled = hasRow;
            contextMenugrid.Items["Paste"].Enabled = _ClipBoardFilled && Allowed(DToolBoxButton.Add);
        }

        /// <summary>
        /// Меню колонок: отметка - колонка показывается
        /// </summary>
        private void _popup_menu_Opening(object sender, CancelEventArgs e)
        {
            _popup_menu.Items.Clear();
            for (int i = 0; i < _ValCollect.Count; i++)
            {
                MyVal mv = _ValCollect.ByIndex(i);
                // Only columns that have a description, a non-null Show, a caption and a column in
                // the grid are listed.
                if (mv.Show == null || string.IsNullOrEmpty(mv.Caption) || !Columns.Contains(mv.Name))
                    continue;
                ToolStripMenuItem item = new ToolStripMenuItem(mv.Caption);
                item.Checked = Convert.ToBoolean(mv.Show);
                item.Tag = mv;
                item.Click += delegate (object s, EventArgs ea)
                {
                    MyVal val = (s as ToolStripMenuItem).Tag as MyVal;
                    // Toggling flips the description's Show flag and reapplies the column layout
                    // immediately.
                    val.Show = !Convert.ToBoolean(val.Show);
                    SetupColumns();
                };
                _popup_menu.Items.Add(item);
            }
            // An empty list cancels the opening, so no empty menu appears.
            e.Cancel = _popup_menu.Items.Count == 0;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Right && !ForbidContextMenu)
            {
                HitTestInfo hit = HitTest(e.X, e.Y);
                // Right-clicking a row that is not selected selects only that row. Right-clicking
                // a row inside a multi-selection keeps the selection, so Copy and Delete apply to
                // all of it.
                if (hit.RowIndex >= 0 && !Rows[hit.RowIndex].Selected)
                    SelectRow(hit.RowIndex);
                // The menu is shown manually at the mouse position, and nothing shows it when
                // ForbidContextMenu is set.
                contextMenugrid.Show(this, e.Location);
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // These keys are consumed. Enter opens the view or edit card instead of moving to the
            // next row.
            switch (keyData)
            {
                case Keys.Insert: AddRec(); return true;
                case Keys.F2: EditRec(); return true;
                case Keys.Delete: DelRec(); return true;
                case Keys.F5: ExecFillQuery(true); return true;
                case Keys.Enter:
                    if (_ReadOnlyGrid) ViewRec(); else EditRec();
                    return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            // DataGridView handles keys such as Enter, F2 and Delete inside
            // ProcessDataGridViewKey, so they are redirected here before the base class processes
            // them.
            if (e.KeyData == Keys.Insert || e.KeyData == Keys.F2 || e.KeyData == Keys.Delete || e.KeyData == Keys.F5 || e.KeyData == Keys.Enter)
                return ProcessDialogKey(e.KeyData);
            return base.ProcessDataGridViewKey(e);
        }

        protected override void OnCellMouseDoubleClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseDoubleClick(e);
            // Double clicks on column headers are ignored.
            if (e.RowIndex < 0)
                return;
            RowIndexChange();
            bool doDefault = true;
            if (MouseCustomDoubleClick != null)
                MouseCustomDoubleClick(this, e, _ValCollect, e.ColumnIndex, e.RowIndex, out doDefault);
            if (doDefault)
            {
                if (_ReadOnlyGrid) ViewRec(); else EditRec();
            }
        }

        /// <summary>
        /// Вывод значений по типу колонки (справочные значения списков, даты, время, признаки)
        /// </summary>
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            MyVal mv = _ValCollect.ByName(Columns[e.ColumnIndex].DataPropertyName);
            // Only list, check box, date and time columns with a non-null value are converted.
            if (mv != null && e.Value != null && e.Value != DBNull.Value &&
                (mv.ColumnType == MyColumnTypes.ctComboBox || mv.ColumnType == MyColumnTypes.ctCheckBox ||
                 mv.ColumnType == MyColumnTypes.ctDateBox || mv.ColumnType == MyColumnTypes.ctDateTimeBox ||
                 mv.ColumnType == MyColumnTypes.ctTimeBox || mv.ColumnType == MyColumnTypes.ctUnsizeTimeBox))
            {
                // A temporary MyVal carries the cell value and the column's lookup settings, so
                // PrepForView can build the displayed text, such as a list value for a stored
                // code.
                MyVal view = new MyVal(mv.ColumnType, mv.Name, mv.Caption, e.Value);
                view.ComboType = mv.ComboType;
                view.ItemsTable = mv.ItemsTable;
                view.MeanColumn = mv.MeanColumn;
                view.IsStringData = mv.IsStringData;
                try
                {
                    e.Value = EditorBase.PrepForView(view);
                    e.FormattingApplied = true;
                }
                catch (FormatException)
                {
                }
            }
            // The custom handler runs after the built-in formatting and can override it.
            if (OnCustomCellFormatting != null)
                OnCustomCellFormatting(this, e, Rows[e.RowIndex].Cells, Columns[e.ColumnIndex].Name);
        }

        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            // Binding and format errors are swallowed. There is no dialog and no exception,
            // because the base handler is not called.
            e.ThrowException = false;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The worker exists only if an asynchronous fill has run. Both menus are created
                // by the constructor and are disposed here.
                if (_FillWorker != null)
                    _FillWorker.Dispose();
                contextMenugrid.Dispose();
                _popup_menu.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
