/*
 * Shows a foreign-key field of a record editor as a WinForms ComboBox bound to a DataTable. The
 * list comes from an SQL query (Combo) or from a supplied item table (ComboItems).
 * SetValue(object[]) reads the stored field parameters, loads the list and chooses the first
 * selection from the edit state, and GetValue reads the key column of the selected row. A query
 * may hold GetCurrent[...] placeholders: FindDependNames collects them, DoReDepend swaps in the
 * current values of other fields, and DoUpdate re-queries every combo that depends on a changed
 * one, passing the change down the chain. All fields of one record share RECIe, whose controls,
 * stored values and edit state drive these lookups.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DataBaseSQLite;
using Interfaces;
using Common.Filter.FilterElements;
using Common.Filter;
using Sets;
using Common.Properties;
using System.Collections;
using Torsalin.ReferenceCollector;

using Torsalin.Interfaces.Logging;
using static System.String;
using RowEditorState = Interfaces.CommonEnums.RowEditorState;

namespace Common
{
    /// <summary>
    /// Класс, представляющий визуальный компонент для вывода внешнего ключа.
    /// </summary>
    public class RowEditComboBox : RowEdit
    {

        #region Var Definition&Retardation
        /// <summary>
        /// Имя выбираемого внешнего ключа.
        /// </summary>
        public string MyName;
        /// <summary>
        /// Запрос для производства выборки.
        /// </summary>
        public string MyQueryStrign;
        /// <summary>
        /// Имя колонки со значением, которое хранится в базе данных.
        /// </summary>
        public string MeanColumnName;
        /// <summary>
        /// Имя колонки с отображаемым текстом.
        /// </summary>
        public string DiplayColumnName;
        /// <summary>
        /// Набор элементов для <see cref="ComboBox"/>.
        /// </summary>
        public DataTable MainSource;
        /// <summary>
        /// Значение, которое должно быть в <see cref="ComboBox"/>, после его выпадения, по умолчанию.
        /// </summary>
        public bool PreSearch;
        /// <summary>
        /// Тип <see cref="ComboBox"/>: фиксированный, выпадающий, с сопоставлением.
        /// </summary>
        public RowEditComboBoxType ComboType;
        /// <summary>
        /// Если входной запрос зависит от других RowEdit, то там будет указатель на них.
        /// </summary>
        public string[] DependNames;
        /// <summary>
        /// Контейнер компонентов.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Контрол, представляющий собой выпадающий список.
        /// </summary>
        internal ComboBox MyComboBox;
        /// <summary>
        /// Ограничение числа выводимых элементов извне.
        /// </summary>
        int DefMaxItems = 25;
        /// <summary>
        /// Индекс выбранного элемента.
        /// </summary>
        int _index = -1;
        #endregion

        #region Constructors
        /// <summary>
        /// Создает поле выбора внешнего ключа.
        /// </summary>
        /// <param name="RECIe"><see cref="RowEditorCommonInfo"/></param>
        public RowEditComboBox(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {
            // Builds the inner ComboBox, places it in MainPanel and wires its event handlers.
            // SetValue must still run before the field has a list or a key column to work with.
            this.InitializeComponent();
        }
        #endregion

        #region 4 Props

        /// <summary>
        /// Raised from SelectedIndexChanged with the original event args, and from ClearRecord with
        /// null args, so handlers must accept a null EventArgs.
        /// </summary>
        public override event EventHandler OnValueChanged;



        /// <summary>
        /// Переопределяем свойство, чтобы <see cref="ComboBox"/> был то виден, то нет для <see cref="RowEditComboBox.ReadOnly"/>.
        /// </summary>
        public override bool ReadOnly
        {
            // Read-only is shown by hiding the combo, so the state is read back from the combo's
            // visibility rather than from a stored flag.
            get
            {
                // Visible here reflects the combo's own flag as set by the setter below.
                return !MyComboBox.Visible;
            }
            set
            {
                // The combo is handled as a plain Control so that its position, size, parent and
                // visibility can be copied onto the overlay text box.
                var fromControl = MyComboBox as Control;
                // Read-only mode swaps the combo for a read-only TextBox that shows the same text.
                // The combo stays alive so that GetValue still works.
                if (value)
                {

                    // The overlay is kept in the combo's Tag. That is the only reference the
                    // setter uses later to find it and remove it.
                    var strBox = new TextBox();
                    MyComboBox.Tag = strBox;
                    var point = new System.Drawing.Point(fromControl.Location.X, fromControl.Location.Y);
                    // The overlay starts at the combo's location, moved right by the text box
                    // margin and down by the gap between this control's height and the combo's
                    // height, so it lines up with the bottom of the row.
                    point.Offset(strBox.Margin.Left, this.Height - fromControl.Height);
                    strBox.Location = point;
                    strBox.Size = fromControl.Size;
                    strBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    // The combo is hidden before the overlay is parented, so only one of the two
                    // shows in the panel at a time.
                    fromControl.Visible = false;
                    strBox.ReadOnly = true;
                    strBox.Text = MyComboBox.Text;
                    strBox.Parent = fromControl.Parent;
                    // The overlay and the whole panel both take the configured disabled colour, so
                    // the row looks inactive and not only the field.
                    strBox.BackColor = MainPanel.BackColor = Properties.Settings.Default.ColorDisabledRowEdit;
                    strBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
                }
                else
                {
                    // Turning read-only off only has an effect if an overlay was created earlier.
                    // Otherwise the combo is left as it is.
                    TextBox strBox = MyComboBox.Tag as TextBox;
                    if (strBox != null)
                    {
                        // The overlay is hidden and disposed, and then the combo is shown again in
                        // its place.
                        strBox.Hide();
                        strBox.Dispose();
                        fromControl.Visible = true;
                    }
                }
            }
        }


        #endregion

        #region 5 EventHandling
        /// <summary>
        /// Blocks typed characters when the combo uses the Simple style, so its edit box cannot
        /// take free text.
        /// </summary>
        private void MyComboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (MyComboBox.DropDownStyle == ComboBoxStyle.Simple)
            {
                e.Handled = true;
            }
        }
        #endregion 5 EventHandling

        #region 6 Methods
        /// <summary> функция активация контрола </summary>
        public override void ActivateIt()
        {
            // Adds nothing to the base activation. It stays overridden only to keep the override
            // chain.
            base.ActivateIt();
        }
        /// <summary> функция деактивация контрола </summary>
        public virtual void DeactivateIt()
        {
            // Passes straight to the base deactivation. The unact handling in SelectedIndexChanged
            // calls DeactivateIt through the RowEdit type.
            base.DeactivateIt();
        }
        /// <summary>
        /// Установка tab-индекса..
        /// </summary>
        /// <param name="NewTabIndex"></param>
        public override void SetTabIndex(int NewTabIndex)
        {
            // The inner combo gets the same index as the row, so tabbing lands on the editable
            // control.
            base.SetTabIndex(NewTabIndex);
            MyComboBox.TabIndex = NewTabIndex;
        }
        
        
        /// <summary> Установка для <see cref="ComboBox"/> выбранного на старте элемента.</summary>
        public void SetActiveIndex(int ActiveInd)
        {
            // Indexes at or past the item count are ignored. Any smaller value, including -1 (no
            // selection), is passed to the combo.
            if (ActiveInd < MyComboBox.Items.Count)
                MyComboBox.SelectedIndex = ActiveInd;
        }
        /// <summary> Устанавливает все необходимые свойства для поля</summary>
        /// <param name="vVal">
        /// Входное значение: параметры, хранимые в базе данных.
        /// <para/> 0 - <see cref="ComboType"/>,
        /// <para/> 1 - <see cref="RowEditComboBox.DiplayColumnName"/>,
        /// <para/> 2 - <see cref="RowEditComboBox.MyQueryStrign"/>,
        /// <para/> 3 - текущее значение, 7 - значение по умолчанию,
        /// <para/> 4 - <see cref="RowEditComboBox.MeanColumnName"/>,
        /// <para/> 5 - <see cref="RowEditComboBox.MyName"/>,
        /// <para/> 6 - набор элементов, если тип не <see cref="RowEditComboBoxType.Combo"/>,
        /// <para/> 8 - <see cref="ComboBox.AutoCompleteSource"/> = <see cref="AutoCompleteSource.ListItems"/>, 
        /// <see cref="ComboBox.DropDownStyle"/> = <see cref="ComboBoxStyle.DropDown"/>, 
        /// <see cref="ComboBox.AutoCompleteMode"/> = <see cref="AutoCompleteMode.SuggestAppend"/>, обработка 
        /// <see cref="ComboBox.TextChanged"/>
        /// </param>
        /// <remarks> 
        /// <para/> В процессе выполнения устанавливаются свойства 
        /// <see cref="ComboBox.ContextMenu"/>,
        /// <see cref="ComboBox.DataSource"/>, 
        /// <see cref="ComboBox.SelectedIndex"/>,
        /// <see cref="ComboBox.MaxDropDownItems"/>,
        /// <see cref="ComboBox.DropDownStyle"/>,
        /// <see cref="ComboBox.AutoCompleteMode"/>,
        /// <see cref="ComboBox.DropDownWidth"/>
        /// </remarks>
        /// 
        public override void SetValue(object[] vVal)
        {
            // vVal is a positional record: 0 type, 1 display column, 2 query, 3 current value, 4
            // key column, 5 own name, 6 item table, 7 default, 8 auto-complete flag. It is indexed
            // up to 8, so it needs at least nine entries, and index 8 must hold a bool.
            ComboType = (RowEditComboBoxType)vVal[0];
            MyQueryStrign = Convert.ToString(vVal[2]);
            MyComboBox.DisplayMember = Convert.ToString(vVal[1]);
            MyComboBox.ValueMember = Convert.ToString(vVal[4]);
            MeanColumnName = Convert.ToString(vVal[4]);
            DiplayColumnName = Convert.ToString(vVal[1]);
            MyName = Convert.ToString(vVal[5]);
            // Dependencies are read from the raw query before any filtering. DoReDepend later
            // fills placeholders in the same order, and DoUpdate matches names against these
            // entries.
            DependNames = FindDependNames(MyQueryStrign);
            // The context menu is assigned several times in this method. The last assignment,
            // further down, is the one that stays.
            MyComboBox.ContextMenu = getPoupUp();
            if (ComboType == RowEditComboBoxType.Combo)
            {
                // Only Combo fields run a query. The text is filtered first, and then its
                // GetCurrent placeholders are resolved against the record's other fields.
                string sReqDep = MyQueryStrign;
                // A parent grid is optional. When there is one, MyDataGrid.DoFilter runs on the
                // query text with the grid's filter component before any placeholder is replaced.
                if (RECIe.ParentGrid != null)
                    sReqDep = MyDataGrid.DoFilter(sReqDep, RECIe.ParentGrid.FilterComponent);
                // If some dependency has no value and no fallback, the query is not run and
                // MainSource keeps whatever it held before (null on the first call), so the list
                // shows empty.
                if (DoReDepend(ref sReqDep, DependNames))
                    MainSource = VDB.SQLExec(sReqDep);
            }
            else
            {
                // For non-query types the caller's item table, passed at index 6, becomes the list
                // directly and is taken to be a DataTable.
                MainSource = (DataTable)vVal[6];
                MyComboBox.DataSource = vVal[6];
            }
            // A Combo field starts with no selection unless the record is new and has a default or
            // current value. Binding a DataTable would otherwise auto-select the first row.
            if (ComboType == RowEditComboBoxType.Combo) // если заполняем комбо
            {
                MyComboBox.DataSource = MainSource;
                if (RECIe.EditState != RowEditorState.New
                    || (vVal[7] == null && vVal[3] == null)) // не новый или неопределенный
                {
                    MyComboBox.SelectedIndex = -1;
                }
            }
            else
            {

                // For ComboItems the selection is found by comparing each row's key with the
                // current value as strings. Example: keys "A","B" with value "B" select index 1.
                if (ComboType == RowEditComboBoxType.ComboItems)
                {
                    MyComboBox.DataSource = MainSource;
                    var dataTable = MyComboBox.DataSource as DataTable;
                    // When the current value is null, the first row that does not match clears the
                    // selection and ends the scan.
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                        if (Convert.ToString(dataTable.Rows[i][MeanColumnName]) == Convert.ToString(vVal[3]))
                        {
                            MyComboBox.SelectedIndex = i;
                        }
                        else
                            if (vVal[3] == null)
                        {
                            SetActiveIndex(-1);
                            break;
                        }
                    // Programmatic selection above fires SelectedIndexChanged, which sets
                    // HasChanged. Resetting it here keeps loading from counting as a user edit.
                    HasChanged = false;
                }
            }
            // A default that is null, or the text "null" in any letter case, counts as no default
            // for a new record, so the list is only bound and not preselected.
            if ((vVal[7] == null || Convert.ToString(vVal[7]).ToLower() == "null")
                && RECIe.EditState == RowEditorState.New)
            {
                MyComboBox.ContextMenu = getPoupUp();
                FieldCaption.ContextMenu = getPoupUp();
                MyComboBox.DataSource = MainSource;
            }
            else
            {
                MyComboBox.DataSource = MainSource;
                if (RECIe.EditState == RowEditorState.New)
                {
                    try
                    {
                        // On a new record the default is applied as the key value. A value the
                        // list cannot take is caught and leaves no selection.
                        MyComboBox.SelectedValue = vVal[7];
                        // A non-empty default that was applied is painted yellow to show that the
                        // field was filled in automatically.
                        if (vVal[7] != null && Convert.ToString(vVal[7]) != "") 
                            MarkAutoSet();
                    }
                    catch (Exception)
                    {
                        // Any failure while applying the default leaves the field empty rather
                        // than stopping the load.
                        MyComboBox.SelectedIndex = -1;
                    }
                }
            }
            // In View state a non-empty current value from index 3 decides the selection,
            // replacing any earlier choice, but only when a list was loaded.
            if (RECIe.EditState == RowEditorState.View && vVal[3] != null
                && !IsNullOrEmpty(vVal[3].ToString()))
            {
                var mValue = vVal[3].ToString();
                if (MainSource != null)
                    MyComboBox.SelectedValue = mValue;
            }
            else
            {
                // In View state an empty or missing current value always ends with no selection.
                if (RECIe.EditState == RowEditorState.View)
                {
                    if (vVal[3] == null || IsNullOrEmpty(vVal[3].ToString()))
                    {
                        MyComboBox.SelectedIndex = -1;
                    }
                }
            }
            if (MainSource != null)
            {
                // Only lists shorter than DefMaxItems (25) get a shorter drop-down. Longer lists
                // keep the control's setting, 20 at start.
                if (MainSource.Rows.Count < DefMaxItems)
                {
                    // The drop-down height follows the row count, with 5 when the table is empty.
                    // Example: 3 rows give 3.
                    MyComboBox.MaxDropDownItems =
                        MainSource.Rows.Count > 0
                            ? MainSource.Rows.Count
                            : 5;
                    // Only ComboItems keeps the shorter height and is rebound with its display
                    // column. Other types are set back to 25 visible items.
                    if (ComboType == RowEditComboBoxType.ComboItems)
                    {
                        MyComboBox.DataSource = MainSource;
                        MyComboBox.DisplayMember = DiplayColumnName;
                    }
                    else
                        MyComboBox.MaxDropDownItems = DefMaxItems;
                }
                // A new record whose list has exactly one row gets that row chosen and marked as
                // set automatically.
                if (MainSource.Rows.Count == 1 && RECIe.EditState == RowEditorState.New)
                {
                    MyComboBox.SelectedIndex = 0;
                    MarkAutoSet();
                }
            }
            // The flag is set after all the programmatic selections above.
            isClearedField = true;
            MyComboBox.ContextMenu = getPoupUp();
            // When the flag at index 8 is set, typing is allowed and completes against the list
            // items, which replaces the DropDownList style set at creation.
            if ((bool)vVal[8])
            {
                MyComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
                MyComboBox.DropDownStyle = ComboBoxStyle.DropDown;
                MyComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                MyComboBox.TextChanged += MyComboBox_TextChanged;
            }
            // The drop-down is widened to the widest display text. It is never made narrower than
            // its current width. Example: current 213 and widest 260 give 260, while widest 180
            // leaves 213.
            if (MyComboBox.DataSource != null)
            {
                using (var g = CreateGraphics())
                {

                    // 50 is the smallest width the measured text is compared against. Only text
                    // wider than that can raise the width.
                    int maxWidth = 50;
                    int oldWidth = MyComboBox.DropDownWidth;
                    var data = MyComboBox.DataSource as DataTable;
                    if (data != null)
                    {
                        foreach (DataRow item in data.Rows)
                        {
                            string itemname = item[MyComboBox.DisplayMember].ToString();
                            float stringWidth = g.MeasureString(itemname, MyComboBox.Font).Width;

                            if (stringWidth > maxWidth)
                                maxWidth = (int)stringWidth;

                            // oldWidth only grows, so the final width is the larger of the
                            // starting width and the widest measured item.
                            if (maxWidth > oldWidth) oldWidth = maxWidth;
                        }
                    }

                    MyComboBox.DropDownWidth = oldWidth;
                }
            }
            // Queued on the main form's message loop, so the caret moves to the start with no text
            // selected only after the current binding work is done.
            GlobSet.CMFC.TheForm.BeginInvoke(new SimpleTemplateDouble<int, int>(MyComboBox.Select), 0, 0);
        }

        /// <summary>
        /// Only attached when auto-complete is on in SetValue. It does nothing, and Dispose
        /// detaches it.
        /// </summary>
        private void MyComboBox_TextChanged(object sender, EventArgs e)
        {
        }
        /// <summary> Функция устанавливает значение для выпадающего списка.</summary>
        /// <param name="obj">Значение, которое нужно отобразить в поле выбора</param>
        /// <remarks>
        /// Изменяем свойство <see cref="ComboBox.SelectedValue"/>.
        /// </remarks>
        /// <returns><c>True</c> если установили, <c>False</c>, если нет.</returns>
        public override bool SetValue(object obj)
        {
            // Works only when the list is bound to a table that has the key column. Otherwise
            // nothing changes and false is returned.
            if (MyComboBox.DataSource != null && (MyComboBox.DataSource as DataTable).Columns.Contains(MeanColumnName))
            {
                // The key column is set as the value member if binding has left it empty, so
                // SelectedValue compares against keys.
                if (IsNullOrEmpty(MyComboBox.ValueMember))
                    MyComboBox.ValueMember = MeanColumnName;
 
                var currentValue = MyComboBox.SelectedValue;
                // Values are compared as strings, so 5 and "5" count as equal. That case returns
                // true without touching the selection or the dependent fields.
                if (Convert.ToString(obj) == Convert.ToString(currentValue))
                    return true;
                MyComboBox.SelectedValue = obj;
                // Old and new SelectedValue are compared as object references.
                bool ReturnValue = currentValue != MyComboBox.SelectedValue;
                // A changed selection re-queries every combo whose query depends on this field.
                if (ReturnValue)
                    DoUpdate(this);
                return ReturnValue;
            }
            return false;
        }
        /// <summary> Бесшумная установка значения</summary>
        public void SetValueSilent(object obj)
        {
            // Sets the key value without DoUpdate, so dependent combos are not re-queried, and
            // without the equality check of SetValue.
            if (MyComboBox.DataSource != null && (MyComboBox.DataSource as DataTable).Columns.Contains(MeanColumnName))
            {
                MyComboBox.SelectedValue = obj;
            }
        }
        /// <summary>
        /// Функция-делегат <see cref="RowEditComboBox.SetTextCallback"/>.
        /// </summary>
        public void setSelectedIndex()
        {
            // InvokeRequired требуется, поскольку элемент управления ComboBox создается в главном потоке
            if (MyComboBox.InvokeRequired)
            {
                // Calls from a worker thread are sent to the control's thread with a blocking
                // Invoke, so _index is set before GetValue reads it.
                SetTextCallback d = setSelectedIndex;
                Invoke(d);
            }
            else
            {
                // The index is cached in a field because a value cannot be returned through the
                // parameterless callback.
                _index = MyComboBox.SelectedIndex;
            }
        }
        /// <summary>
        /// Получаем выбранное значение.
        /// </summary>
        /// <returns>
        /// Значение из базы данных, которое соответствует текущей выбранной записи в <see cref="ComboBox"/>.
        /// </returns>
        public override object GetValue()
        {
            // The selected index is refreshed first, so GetValue can be called from any thread.
            setSelectedIndex();
            if (_index > -1)
            {
                if (MyComboBox.Items.Count == 0)
                {
                    return null;
                }
                else
                {
                    // For a bound table the key is read from Rows[_index], so the list order is
                    // taken to match the table's row order. Other sources return the selected item
                    // itself.
                    if (MyComboBox.DataSource is DataTable)
                        return ((DataTable)MyComboBox.DataSource).Rows[_index][MeanColumnName];
                    else
                        return MyComboBox.SelectedItem;
                }
            }
            return null;
        }
        /// <summary>
        /// Получаем выбранное значение.
        /// </summary>
        /// <returns>
        /// Значение из базы данных, которое соответствует текущей выбранной записи в <see cref="ComboBox"/>.
        /// </returns>
        public object GetDisplayedValue()
        {
            setSelectedIndex();
            if (_index > -1)
            {
                if (MyComboBox.Items.Count == 0)
                    return null;
                // Same lookup as GetValue but on the display column. It casts the data source to
                // DataTable with no check, so it needs a table-bound list.
                return ((DataTable)MyComboBox.DataSource).Rows[_index][DiplayColumnName];
            }
            return null;
        }
        /// <summary>
        /// Анализ зависимостей и вычленение параметров из запроса.
        /// </summary>
        /// <param name="MyComboQuery">Запрос из базы данных.</param>
        /// <param name="valDependNames">Имена полей, от которых зависит запрос.</param>
        /// <remarks>
        ///<para/> Значения, разделенные <see cref="VCB.sSeparator"/>, являются параметрами RowEdit, от которых
        ///<para/> зависит данный „комбо“ RowEdit.
        /// </remarks>
        internal bool DoReDepend(ref string MyComboQuery, string[] valDependNames)
        {
            // Each GetCurrent[...] placeholder is cut out and the value of the field it names is
            // written in at the same position, until none is left.
            int i1, i2;
            string sStart = "GetCurrent[";
            string sFinish = "]";
            bool ReturnValue = true;
            int iCountParams = 0;
            // Query text with no placeholders returns true unchanged, so a query without
            // dependencies always runs.
            while ((i1 = MyComboQuery.IndexOf(sStart)) != -1)
            {
                // The closing bracket is searched from the placeholder start, and the whole
                // "GetCurrent[...]" text is removed.
                i2 = MyComboQuery.IndexOf(sFinish, i1, MyComboQuery.Length - i1);
                MyComboQuery =
                    MyComboQuery.Remove(i1, i2 - i1 + 1);

                // Placeholders are matched to valDependNames by position. An entry holds a field
                // name, optionally followed by the separator and a fallback text.
                string[] DependName = valDependNames[iCountParams].Split(VCB.sSeparator);
                // The field name is looked up among the record's live controls. The fallback, if
                // any, is used when that field has no value.
                var rowEdit = (RowEdit)RECIe.MyControls[DependName[0].Trim()];
                if (rowEdit != null)
                {
                    // A live control's current key goes into the query through VDB.GetString.
                    var value = rowEdit.GetValue();
                    if (value != null)
                    {
                        MyComboQuery = MyComboQuery.Insert(i1, VDB.GetString(value));
                        ReturnValue = true;
                    }
                    else
                        if ((DependName.Length > 1))
                    {
                        // With no value in the control, the fallback text is inserted as it
                        // stands. Without a fallback the method gives up and returns false.
                        ReturnValue = true;
                        MyComboQuery = MyComboQuery.Insert(i1, DependName[1]);
                    }
                    else
                    {
                        ReturnValue = false;
                        return ReturnValue;
                    }
                }
                else
                    if (RECIe.EditState == RowEditorState.New)
                {
                    // A new record with no such control can only use the fallback text, since no
                    // stored values exist yet.
                    if (DependName.Length > 1)
                    {
                        ReturnValue = true;
                        MyComboQuery = MyComboQuery.Insert(i1, DependName[1]);
                    }
                    else
                    {
                        ReturnValue = false;
                        return ReturnValue;
                    }
                }
                else
                {
                    // For an existing record with no such control, the value stored under that
                    // field name in the record's values is used.
                    var val = RECIe.MyVals.ByName(DependName[0]);
                    if (val != null && val.Value != null)
                    {
                        MyComboQuery = MyComboQuery.Insert(i1, VDB.GetString(val.Value));
                        ReturnValue = true;
                    }
                    else
                    {
                        // The ref query may already be partly filled when false is returned, so
                        // callers must not run it.
                        return false;
                    }
                }
                // The counter moves on only after a placeholder is replaced, keeping it in step
                // with the order of the names.
                iCountParams++;
            }
            // A successful loop always leaves ReturnValue true, so this returns true only when
            // every placeholder got a value.
            return ReturnValue;
        }
        /// <summary>
        /// Анализ, что входной параметр - зависимый, и вычленение имени внешнего ключа.
        /// </summary>
        /// <param name="MyComboQuery">Текст запроса.</param>
        /// <returns><c>string</c> - имя внешнего ключа, от которого зависит <c>this</c>.</returns>
        protected string[] FindDependNames(string MyComboQuery)
        {
            int i1, i2;
            string sStart = "GetCurrent[";
            string sFinish = "]";
            string MyQueryStr = MyComboQuery;
            
            string sTestedRemove = MyComboQuery;
            int iCountParams = 0;
            // First pass: count placeholders by removing each "GetCurrent[" prefix once, which
            // sizes the result array.
            while (sTestedRemove.IndexOf(sStart) != -1)
            {
                sTestedRemove = sTestedRemove.Remove(sTestedRemove.IndexOf(sStart), sStart.Length);
                iCountParams++;
            }
            // A query with no placeholders gives null, which DoUpdate and DoReDepend treat as no
            // dependencies.
            if (iCountParams == 0)
                return null;
            DependNames = new string[iCountParams];
            iCountParams = 0;
            // The array is also kept in the DependNames field and returned, and SetValue assigns
            // the same array back.
            while (iCountParams < DependNames.Length && (i1 = MyQueryStr.IndexOf(sStart)) != -1)
            {
                i2 = MyQueryStr.IndexOf(sFinish, i1, MyQueryStr.Length - i1);
                // 11 is the length of "GetCurrent[". The text up to the closing bracket is kept.
                // Example: "GetCurrent[Country]" gives "Country".
                DependNames[iCountParams] =
                    MyQueryStr.Substring(i1 + 11, i2 - i1 - 11);
                iCountParams++;

                // Removing the placeholder just read makes the next IndexOf find the following
                // one.
                MyQueryStr =
                    MyQueryStr.Remove(i1, i2 - i1 + 1);
            }
            return DependNames;
        }

        /// <summary>
        /// Возвращает строковое значение комбо-бокса по данным из MyVal
        /// </summary>
        /// <param name="val">Описание поля.</param>
        /// <param name="OtherValues">Значения полей записи по именам.</param>
        /// <returns>Отображаемый текст выбранного значения.</returns>
        public static string GetDisplayValueFromMyValCombo(MyVal val, Hashtable OtherValues)
        {
            // A field that is not a combo returns its own value as text, with no lookup.
            if (val.ColumnType != MyColumnTypes.ctComboBox)
                return val.Value.ToString();
            string retValue = null;
            if (val.ComboType == RowEditComboBoxType.Combo)
            {
                // The stored query is parsed into a format string and its relations, so each
                // GetCurrent relation becomes a positional argument for string.Format.
                ParsedRelationString parsed =
                    FilterElementBase.ParseString(val.ComboQuery);
                if (parsed.Relations.Count > 0)
                {
                    object[] parameters = new object[parsed.Relations.Count];
                    int iCounter = 0;
                    // Only GetCurrent relations fill arguments. The name before '|' in the
                    // relation source is looked up in OtherValues, and a missing name gives null.
                    foreach (SimpleRel rel in parsed.Relations)
                    {
                        if (rel.Function == RelationFunction.GetCurrent)
                        {
                            // Text after '|' is ignored here, so no fallback is used, unlike
                            // DoReDepend.
                            string[] Value_Dependence = rel.Source.Split('|');
                            if (OtherValues[Value_Dependence[0]] != null)
                                parameters[iCounter++] = OtherValues[Value_Dependence[0]];
                            else
                                parameters[iCounter++] = null;
                        }
                    }
                    // Every argument, including unfilled nulls, is turned into query text by
                    // VDB.GetString before formatting.
                    for (int ik = 0; ik < parameters.Length; ik++)
                        parameters[ik] = VDB.GetString(parameters[ik]);
                    // Runs the query and looks up the row whose key column equals the field's
                    // value.
                    MyDataTable check = VDB.SQLExec(
                        string.Format(parsed.ParsedString, parameters));
                    if (check != null && check.Rows.Count > 0)
                    {
                        // The value in OtherValues takes priority over the field's own stored
                        // value when that name is present.
                        object valToFind = val.Value;
                        if (OtherValues.Contains(val.Name))
                            valToFind = OtherValues[val.Name];
                        // Single quotes in the value are doubled for the DataTable.Select
                        // expression. Example: O'Neil becomes 'O''Neil'.
                        DataRow[] rows =
                            check.Select(val.MeanColumn + "= '" +
                                         Convert.ToString(valToFind).Replace("'", "''") + "'");
                        // A result with rows but no matching key leaves null. An empty or failed
                        // result gives an empty string.
                        if (rows.Length > 0)
                            retValue = rows[0][val.DisplayColumn].ToString();
                    }
                    else
                        retValue = string.Empty;
                }
                else
                {
                    // A query without relations is run as it stands, and it is matched only
                    // against the value in OtherValues.
                    MyDataTable chk = VDB.SQLExec(val.ComboQuery);
                    if (chk != null && chk.Rows.Count > 0)
                    {
                        DataRow[] rows =
                            chk.Select(val.MeanColumn + "= '" +
                                       Convert.ToString(OtherValues[val.Name]).Replace("'", "''") +
                                       "'");
                        if (rows.Length > 0)
                            retValue = rows[0][val.DisplayColumn].ToString();
                    }
                    else
                        retValue = string.Empty;
                }
            }
            else
            {
                // Item-list fields look up their own table, which must have columns named Mean and
                // Display. No match gives null.
                DataRow[] row =
                    val.ItemsTable.Select("Mean='" +
                                          Convert.ToString(OtherValues[val.Name]).Replace("'", "''") +
                                          "'");
                if (row.Length > 0)
                    retValue = Convert.ToString(row[0]["Display"]);
            }
            return retValue;
        }

        /// <summary>
        /// Шаг по зависимым полям,  ищем зависимости и обновляем. Обновляет все что можно.
        /// </summary>
        /// <param name="MyCmbx">
        /// Входное значение, по которому проводится обновление.</param>
        internal void DoUpdate(RowEditComboBox MyCmbx)
        {
            // Every combo of the record is checked for a dependency on MyCmbx by name.
            foreach (RowEdit item in RECIe.ControlCollect)
            {
                if (item is RowEditComboBox)
                {
                    RowEditComboBox qItem = item as RowEditComboBox;
                    bool bHasDependency = false;
                    // Each dependency entry is split on the separator, and every trimmed part, the
                    // fallback included, is compared with the changed field's name.
                    if (qItem.DependNames != null)
                    {
                        foreach (string dependName in qItem.DependNames)
                        {
                            foreach (string s in dependName.Split(VCB.sSeparator))
                            {
                                if (s.Trim() == MyCmbx.MyName)
                                {
                                    bHasDependency = true;
                                    break;
                                }
                            }
                            if (bHasDependency)
                                break;
                        }
                    }
                    if (bHasDependency)
                    {
                        // The dependent combo rebuilds its query from its original text each time,
                        // so earlier substitutions do not build up.
                        string sReq = qItem.MyQueryStrign;
                        // The old key is kept so that it can be selected again if it still exists
                        // in the new list.
                        object OldValue = qItem.MyComboBox.SelectedValue;
                        // If all dependencies can be resolved, the combo is re-queried and rebound
                        // with its own display and key columns.
                        if (qItem.DoReDepend(ref sReq, qItem.DependNames))
                        {
                            DataBaseSQLite.MyDataTable myData = null;

                            // The new result replaces the binding directly. The dependent's
                            // MainSource is not changed.
                            qItem.MyComboBox.DataSource = myData = VDB.SQLExec(sReq);

                            qItem.MyComboBox.DisplayMember = qItem.DiplayColumnName;
                            qItem.MyComboBox.ValueMember = qItem.MeanColumnName;
                            // A single-row result is chosen automatically and, on a new record,
                            // marked yellow. Otherwise the previous key is tried again, or the
                            // selection is cleared.
                            if (myData != null
                                && (myData.Rows.Count == 1))
                            {
                                qItem.MyComboBox.SelectedIndex = 0;
                                if (RECIe.EditState == RowEditorState.New)
                                    qItem.MarkAutoSet();
                            }
                            else if (OldValue != null)
                            {
                                // An old key that is missing from the new list does not get
                                // selected.
                                qItem.MyComboBox.SelectedValue = OldValue;
                            }
                            else
                            {
                                qItem.MyComboBox.SelectedIndex = -1;
                            }
                        }
                        else
                        {

                            // Dependencies that cannot be resolved leave the dependent bound to an
                            // empty table with the same column settings.
                            qItem.MyComboBox.DataSource = new MyDataTable();
                            qItem.MyComboBox.DisplayMember = qItem.DiplayColumnName;
                            qItem.MyComboBox.ValueMember = qItem.MeanColumnName;
                        }
                        // Clears the changed field's own list when it has no items.
                        if (MyComboBox.Items.Count == 0)
                        {
                            if (MyComboBox.DataSource == null)
                            {
                                if (qItem.MyComboBox.Items.Count > 0)
                                    qItem.MyComboBox.Items.Clear();
                            }
                            else
                            {
                                MyComboBox.DataSource = null;
                            }


                        }
                        // Recursion spreads the change down the chain, so a field depending on
                        // this dependent is refreshed as well.
                        DoUpdate(qItem);
                    }
                }
            }
        }
        /// <summary>
        /// Очищаем RowEditComboBox: устанавливаем SelectedIndex в -1.
        /// </summary>
        public override void ClearRecord()
        {
            // The selection and the visible text are both cleared, because an editable combo can
            // keep typed text with no selection.
            base.ClearRecord();
            MyComboBox.SelectedIndex = -1;
            MyComboBox.Text = "";
            // Dependent combos are re-queried with this field now empty. They may fall back or end
            // up with empty lists.
            DoUpdate(this);
            // Listeners are told with null EventArgs.
            if (OnValueChanged != null) OnValueChanged(this, null);
        }
        #endregion

        #region 7 Event Handlers

        #region События нажатия клавиш
        private void MyComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (MyComboBox.DropDownStyle == ComboBoxStyle.Simple)
            {
                e.Handled = true;
            }
            else
            {
                // Keys only act in the drop-down styles. The Simple style swallows them above.
                switch (e.KeyCode)
                {
                    // Enter while the list is open commits the selection, so dependent fields are
                    // updated right away.
                    case Keys.Return:
                        if (MyComboBox.DroppedDown)
                        {
                            MyComboBox_SelectionChangeCommitted(MyComboBox, null);
                        }
                        break;
                    // Delete clears the field only if the list has items. The clearing goes
                    // through the base class confirmation.
                    case Keys.Delete:
                        if (MyComboBox.Items.Count > 0)
                            ClearWithDialog();
                        break;
                    // Other keys restore the display column and the list binding if something
                    // cleared them, so typing always has items to match.
                    default:
                        if (ComboType == RowEditComboBoxType.ComboItems)
                        {
                            MyComboBox.DisplayMember = DiplayColumnName;
                        }
                        if (MyComboBox.DataSource == null)
                        {
                            MyComboBox.DataSource = MainSource;
                        }
                        break;
                }
            }
        }
        #endregion 

        /// <summary>
        /// On opening, the list is sized to its widest display text. This can also make it
        /// narrower, unlike the sizing in SetValue.
        /// </summary>
        private void MyComboBox_DropDown(object sender, EventArgs e)
        {
            try
            {
                ComboBox cb = (ComboBox)sender;
                // An empty list keeps its current width.
                if (cb.Items.Count != 0)
                {
                    // The display column is found by name. If the bound table has no such column,
                    // sizing is skipped.
                    string displayMember = cb.DisplayMember;
                    if (cb.DataSource is DataTable)
                    {
                        var dataTable = (DataTable)cb.DataSource;
                        int i;
                        for (i = 0; i < dataTable.Columns.Count; i++)
                        {
                            if (dataTable.Columns[i].ColumnName == displayMember)
                            {
                                break;
                            }
                        }
                        // Reaching the end of the loop means no column matched the display member.
                        if (i == dataTable.Columns.Count)
                            return;
                        int width = 0;
                        var g = cb.CreateGraphics();
                        var fnt = cb.Font;
                        // Scrollbar width is added only when there are more items than fit.
                        // Example: 30 items with 25 visible add the system scrollbar width.
                        int vertScrollBarWidth =
                            (cb.Items.Count > cb.MaxDropDownItems)
                                ? SystemInformation.VerticalScrollBarWidth
                                : 0;
                        for (int ii = 0; ii < cb.Items.Count; ii++)
                        {
                            int itemWidth;
                            // Items are taken to be DataRowView rows, and text is read from the
                            // display column's index in the row's values.
                            string itemString = ((cb.Items[ii] as DataRowView)).Row.ItemArray[i].ToString();
                            itemWidth = (int)g.MeasureString(itemString, fnt).Width + vertScrollBarWidth;
                            if (width < itemWidth)
                            {
                                width = itemWidth;
                            }
                        }
                        // A width of 0 means nothing was measured, so the current width stays.
                        if (width != 0)
                            cb.DropDownWidth = width;
                        g.Dispose();
                    }
                }
            }
            catch (Exception m)
            {
                // Sizing errors are logged through the service registry, so a bad list cannot
                // break opening the drop-down.
                RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(m);
            }

        }
        private void MyComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any index change, programmatic ones included, marks the field as edited. SetValue
            // resets this after loading.
            HasChanged = true;
            // A white background removes the yellow mark for automatic values once the selection
            // changes.
            MyComboBox.BackColor = System.Drawing.Color.White;

            #region Unact processing
            // ComboItems rows may carry an unact column holding an ArrayList of field names in
            // lower case. Choosing such a row switches those fields off.
            if (ComboType == RowEditComboBoxType.ComboItems && MyComboBox.SelectedItem != null
                && MyComboBox.DataSource is DataTable && (MyComboBox.DataSource as DataTable).Columns.Contains("unact"))
            {
                // A row whose unact value is not an ArrayList leaves every field's state as it
                // was.
                var rCols = (MyComboBox.SelectedItem as DataRowView)["unact"] as ArrayList;
                if (rCols != null)
                    foreach (RowEdit item in RECIe.ControlCollect)
                    {
                        // Names are compared in lower case. Fields on the list are deactivated,
                        // and every other field of the record, this one included, is activated.
                        if (rCols.Contains(item.Name.ToLower()))
                        {
                            item.DeactivateIt();
                        }
                        else
                            item.ActivateIt();
                    }
            }
            #endregion

            // Listeners hear about the change after the unact fields have been updated.
            if (OnValueChanged != null) OnValueChanged(this, e);
        }
        private void MyComboBox_MouseDown(object sender, MouseEventArgs e)
        {
            // A left click restores the display column and the binding, so the list opens with
            // items even if they were cleared.
            if (e.Button == MouseButtons.Left)
            {
                if (ComboType == RowEditComboBoxType.ComboItems)
                {
                    MyComboBox.DisplayMember = DiplayColumnName;
                }
                if (MyComboBox.DataSource == null)
                {
                    MyComboBox.DataSource = MainSource;
                }
            }
        }
        private void MyComboBox_Resize(object sender, EventArgs e)
        {
            // The drop-down follows the control width on resize. A zero width, for example while
            // minimised, is ignored.
            if (MyComboBox.Width > 0)
            {
                MyComboBox.DropDownWidth =
                    MyComboBox.Width;
            }
        }
        /// <summary>
        /// Only a user commit re-queries dependents. Programmatic selections do so through
        /// SetValue(object) or DoUpdate directly.
        /// </summary>
        private void MyComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            DoUpdate(this);
        }
        #endregion 7 Event Handlers

        #region 8 Colorings
        /// <summary>
        /// Окрашиваем <see cref="ComboBox.BackColor"/> в заданный цвет.
        /// </summary>
        /// <param name="color">Входное значение.</param>
        /// <param name="toolTipText">Текст всплывающей подсказки.</param>
        public override void MarkAutoSet(System.Drawing.Color color, string toolTipText)
        {
            // Paints the field in the given colour and sets its tooltip, so the reason for the
            // colour can be shown.
            MyComboBox.BackColor = color;
            toolTip.SetToolTip(this.MyComboBox, toolTipText);
        }
        /// <summary>
        /// Окрашиваем <see cref="ComboBox.BackColor"/> в желтый цвет.
        /// </summary>
        public override void MarkAutoSet()
        {
            // Yellow marks a value that the code chose itself, such as a default or the only row
            // in the list.
            MyComboBox.BackColor = System.Drawing.Color.Yellow;
        }
        /// <summary>
        /// Окрашиваем <see cref="ComboBox.BackColor"/> в белый цвет.
        /// </summary>
        public override void UnMarkAutoSet()
        {
            // White is the normal background, the same one the selection handler sets.
            MyComboBox.BackColor = System.Drawing.Color.White;
        }
        #endregion 8 Colorings

        #region 9 Disposing
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Each -= removes the handler attached with the same target and method. Removing one
            // that was never attached, such as TextChanged, does nothing.
            this.MyComboBox.Resize -= new System.EventHandler(this.MyComboBox_Resize);
            this.MyComboBox.SelectionChangeCommitted -= new System.EventHandler(this.MyComboBox_SelectionChangeCommitted);
            this.MyComboBox.SelectedIndexChanged -= new System.EventHandler(this.MyComboBox_SelectedIndexChanged);
            this.MyComboBox.MouseDown -= new MouseEventHandler(this.MyComboBox_MouseDown);
            this.MyComboBox.KeyDown -= new KeyEventHandler(this.MyComboBox_KeyDown);
            this.MyComboBox.DropDown -= new System.EventHandler(this.MyComboBox_DropDown);
            this.MyComboBox.TextChanged -= new System.EventHandler(this.MyComboBox_TextChanged);
            // Container components are released only on an explicit Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The combo's binding is dropped before base disposal, so the table no longer feeds
            // the control.
            DataSource = null;
            base.Dispose(disposing);
        }
        #endregion 9 Disposing

        #region 10 Properties
        /// <summary>
        /// Источник данных, заполняющих <see cref="RowEditComboBox.ComboBox"/>.
        /// </summary>
        public object DataSource
        {
            get
            {
                // Passes through to the inner combo with no copy or caching.
                return MyComboBox.DataSource;
            }
            set
            {
                MyComboBox.DataSource = value;
            }
        }
        /// <summary>
        /// Ссылка на внутренний контрол RowEditComboBox - комбо-бокс.
        /// </summary>
        public ComboBox ComboBox
        {
            get
            {
                // Lets callers work on the inner combo directly. Bindings set this way skip the
                // column setup done in SetValue.
                return MyComboBox;
            }
        }
        #endregion

        #region 11.Local Delegates
        /// <summary>
        /// Установка значения в SelectedIndex
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private delegate void SetTextCallback();
        #endregion 11. Local Delegates

        #region CLEAN UP
        /// <summary>
        /// Lays out the combo to fill the row panel with the DropDownList style and 20 visible
        /// items, and wires every handler that Dispose later removes.
        /// </summary>
        private void InitializeComponent()
        {
            this.MyComboBox = new System.Windows.Forms.ComboBox();
            this.MainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.BackColor = System.Drawing.Color.Gainsboro;
            this.MainPanel.Controls.Add(this.MyComboBox);
            this.MainPanel.Size = new System.Drawing.Size(362, 24);
            this.MainPanel.Controls.SetChildIndex(this.bBottomBorder, 0);
            this.MainPanel.Controls.SetChildIndex(this.FieldCaption, 0);
            this.MainPanel.Controls.SetChildIndex(this.MyComboBox, 0);
            // 
            // FieldCaption
            // 
            this.FieldCaption.Location = new System.Drawing.Point(0, 0);
            this.FieldCaption.Size = new System.Drawing.Size(148, 22);
            // 
            // bBottomBorder
            // 
            this.bBottomBorder.Location = new System.Drawing.Point(0, 22);
            this.bBottomBorder.Size = new System.Drawing.Size(362, 2);
            // 
            // MyComboBox
            // 
            this.MyComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MyComboBox.DropDownWidth = 213;
            this.MyComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.MyComboBox.FormattingEnabled = true;
            this.MyComboBox.Location = new System.Drawing.Point(148, 0);
            this.MyComboBox.MaxDropDownItems = 20;
            this.MyComboBox.Name = "MyComboBox";
            this.MyComboBox.Size = new System.Drawing.Size(214, 22);
            this.MyComboBox.TabIndex = 5;
            this.MyComboBox.Resize += new System.EventHandler(this.MyComboBox_Resize);
            this.MyComboBox.SelectionChangeCommitted += new System.EventHandler(this.MyComboBox_SelectionChangeCommitted);
            this.MyComboBox.SelectedIndexChanged += new System.EventHandler(this.MyComboBox_SelectedIndexChanged);
            this.MyComboBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MyComboBox_MouseDown);
            this.MyComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MyComboBox_KeyDown);
            this.MyComboBox.DropDown += new System.EventHandler(this.MyComboBox_DropDown);
            // 
            // RowEditComboBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.Name = "RowEditComboBox";
            this.Size = new System.Drawing.Size(362, 24);
            this.MainPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion//CLEAN UP


    }
}
