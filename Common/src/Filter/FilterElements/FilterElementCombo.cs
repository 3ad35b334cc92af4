/*
 * A WinForms filter element that lets the user pick one row of a table in a drop-down list and
 * turns the pick into a query condition, a parameter value or display text. LoadFromXml reads the
 * element's XML: column names, whether an "(Все)" item leads the list, and either an SQL source or
 * a fixed list of items. ParentChanged compiles the stored source string against the owning filter
 * and reloads the table and the items. It then tries to restore the previous choice. Items and
 * table rows are kept in the same order, shifted by one when "(Все)" is shown. TryGetObjects,
 * ToString and Value all map the selected index back to a row through that shift.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Windows.Forms;
using DataBaseSQLite;
using System.Globalization;
using Common.Reporting;
using System.Drawing;
using Torsalin.Common.Querying.Filters;
using Torsalin.Interfaces.Logging;
using Torsalin.ReferenceCollector;
using Interfaces;

namespace Common.Filter.FilterElements
{
    /// <summary>
    /// Элемент фильтра для выбора одного из значений (комбобокс)
    /// </summary>
    public class FilterElementCombo : FilterElementBase
    {
        protected string m_ColumnToDisplay;     // поле для выводимого значения
        protected string m_ColumnToReturn;      // поле для возвращаемого значения
        private string m_ListType = "";         // тип списка
        protected string m_SQLQuery;			// запрос к БД (может быть строкой параметра с описанием источника значений)
        public bool Related = false;

        /// <summary>
        /// Table behind the list: row k is item k, or item k+1 when ShowAllOption puts "(Все)"
        /// first.
        /// </summary>
        private MyDataTable _ComboDataSource;
        public string InitialValue;
        /// <summary>
        /// Set by LoadFromXml when the items come from XML or from date lists. ParentChanged then
        /// keeps the table and only recompiles it, and ToString returns the "__Value_real" text as
        /// the condition.
        /// </summary>
        public bool IsQueryList;
        /// <summary>
        /// When true, item 0 is "(Все)", and selecting it means "no condition". Defaults to true
        /// when the XML attribute is missing; it is forced to false for item lists.
        /// </summary>
        public bool ShowAllOption;
        /// <summary>
        /// Holds objects[0] from TrySetObjects while the element is faulted. ParentChanged falls
        /// back to its text when no item is selected.
        /// </summary>
        private object initialValue;
        /// <summary>
        /// When set, it supplies the table instead of running the compiled SQL.
        /// </summary>
        private SimpleRetTemplate<MyDataTable, FilterElementBase> dataSourceDelegate;
        /// <summary>
        /// Suppresses ElementChanged and automatic filter updates while selection is changed from
        /// code.
        /// </summary>
        public bool BlockFireEvents;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox cmdList;

        public override event EventHandler ElementChanged;
        public override event EventHandler ElementGotFocus;
        /// <summary>
        /// Raised by ParentChanged after a non-list table has been reloaded, before the items are
        /// rebuilt.
        /// </summary>
        public event Action<FilterElementCombo> DataSourceChanged;

        /// <summary>
        /// Делегат, возвращающий источник данных
        /// </summary>
        public SimpleRetTemplate<MyDataTable, FilterElementBase> DataSourceDelegate
        {
            get
            {
                return dataSourceDelegate;
            }
            set
            {
                // Setting the delegate reloads the list at once, passing null as sender so no
                // sub-parameter is used for preselection.
                dataSourceDelegate = value;
                ParentChanged(null, null);
            }
        }

        /// <summary>
        /// источник данных
        /// </summary>
        public MyDataTable ComboDataSource
        {
            get
            {
                return _ComboDataSource;
            }
            set
            {
                // Query lists need the "__Value_real" column, typed as ReturnType, where
                // ParentChanged stores each row's compiled value. It is added when a table without
                // it is assigned.
                if (IsQueryList)
                {
                    _ComboDataSource = value;
                    if (_ComboDataSource != null && !_ComboDataSource.Columns.Contains("__Value_real"))
                        _ComboDataSource.Columns.Add("__Value_real", ReturnType);
                }
                else
                    _ComboDataSource = value;
            }
        }
        
        /// <summary>
        /// Конструктор
        /// </summary>
        public FilterElementCombo()
        {
            InitializeComponent();
            cmdList.MouseDown += new MouseEventHandler(combo_MouseDown);
            cmdList.SelectedIndexChanged += new EventHandler(combo_SelectedIndexChanged);
        }

        /// <summary>
        /// Запрос, строка или параметр с описанием
        /// </summary>
        public string SQLQuery
        {
            get { return m_SQLQuery; }
            set
            {
                m_SQLQuery = value;
                // ParsedRelObj is the source string joined with the list type by the system
                // separator. ParentChanged later compiles and splits it back into parts.
                this.ParsedRelObj = ParseString(SQLQuery + Common.VCB.sSeparatorSystem + this.ListType);
            }
        }
        /// <summary>
        /// Значение
        /// </summary>
        public override object Value
        {
            get
            {
                // Runs on the UI thread through Invoke, so it can be read from other threads. a is
                // 0 with "(Все)" and -1 without. For example, with "(Все)" and SelectedIndex 3,
                // the row is 3 - 1 = 2, and index 0 gives null.
                return this.Invoke(new SimpleRetTemplate<object, object>((o)=>
                {
                    int a = ShowAllOption ? 0 : -1;
                    if (cmdList.SelectedIndex <= a)
                        return null;
                    
                    return Convert.ChangeType(ComboDataSource.Rows[cmdList.SelectedIndex - (a + 1)].ItemArray[ComboDataSource.Columns[ColumnToReturn].Ordinal], ReturnType);
                }), new object[1]);
                
            }
        }
        /// <summary>
        /// Доступ к комбобоксу
        /// </summary>
        public ComboBox ComboElement
        {
            get { return this.cmdList; }
        }
        /// <summary>
        /// тип списка (может быть QueryList или пусто)
        /// </summary>
        public string ListType
        {
            get { return m_ListType; }
            set
            {
                m_ListType = value;
                // Same rebuild as in SQLQuery, so the order in which the two properties are set
                // does not matter.
                this.ParsedRelObj = ParseString(SQLQuery + Common.VCB.sSeparatorSystem + this.ListType);
            }
        }

        public string ColumnToDisplay
        {
            get
            {
                return this.m_ColumnToDisplay;
            }
            set
            {
                m_ColumnToDisplay = value;
            }
        }

        public string ColumnToReturn
        {
            get
            {
                return this.m_ColumnToReturn;
            }
            set
            {
                m_ColumnToReturn = value;
            }
        }

        /// <summary>
        /// Builds the element from its XML node: columns, the "(Все)" option, combo look, and the
        /// data source or its description in ParsedRelObj. The table itself is only filled here for
        /// fixed lists. SQL sources are loaded later by ParentChanged.
        /// </summary>
        public override void LoadFromXml(XmlNode node, FilterTypes fType, ReportStruct rs)
        {
            base.LoadFromXml(node, fType, default(ReportStruct));

            if (fType == FilterTypes.ReportSetFilter)
            {
                // Report-set filters must carry an InputType attribute. Single and Interval inputs
                // select a date from built-in lists, with display column "name" and return column
                // "id".
                if (node.Attributes["InputType"].Value == "Single" || node.Attributes["InputType"].Value == "Interval")
                {
                    ReturnType = typeof(String);

                    ColumnToDisplay = "name";
                    ColumnToReturn = "id";
                }
                else
                {
                    ColumnToDisplay = node.Attributes["ColumnToDisplay"].Value;
                    ColumnToReturn = node.Attributes["ColumnToReturn"].Value;
                    // ColumnToDisplay and ColumnToReturn attributes are required here;
                    // ShowAllOption is optional.
                    ShowAllOption = node.Attributes["ShowAllOption"] != null ? Convert.ToBoolean(node.Attributes["ShowAllOption"].Value) : true;
                }
            }
            else
            {
                ColumnToDisplay = node.Attributes["ColumnToDisplay"].Value;
                ColumnToReturn = node.Attributes["ColumnToReturn"].Value;
                ShowAllOption = node.Attributes["ShowAllOption"] != null ? Convert.ToBoolean(node.Attributes["ShowAllOption"].Value) : true;
            }

            ComboBox combo = this.cmdList;
            combo.Width = 195;
            combo.MaxDropDownItems = 20;
            // The drop-down shows up to 20 rows before it scrolls.
            combo.DropDownHeight = 20 * combo.ItemHeight;
            combo.KeyUp += new KeyEventHandler(combo_KeyUp);
            // The system menu is attached to the combo, so combo_MouseDown can rely on ContextMenu
            // being set.
            SysMenu.Tag = combo;
            combo.ContextMenu = SysMenu;

            XmlNode nSource = null;
            foreach (XmlNode nSource0 in node.ChildNodes)
            {
                if (nSource0.Name == "Source")
                    nSource = nSource0;
                break;
            }
            
            if (ShowAllOption)
            {
                // "(Все)" is added before any data, keeping it at index 0.
                combo.Items.Add("(Все)");
                combo.SelectedIndex = 0;
            }

            MyDataTable dContents = new MyDataTable();

            combo.DropDownStyle = ComboBoxStyle.DropDownList;

            if (nSource != null)
            {
                // A Source without a Type, or with Type "Query", holds SQL text in its inner text.
                if(nSource.Attributes["Type"] == null || nSource.Attributes["Type"].Value == "Query")
                {
                    ListType = "";
                    SQLQuery = nSource.InnerText;

                    if(fType == FilterTypes.ReportSetFilter)
                    {
                        // For report-set filters, the "name", "sokr" and "ShortName" columns in
                        // the select list are extended with the row's year; see SubstitutionSql.
                        SQLQuery = SubstitutionSql(SQLQuery, "name");
                        SQLQuery = SubstitutionSql(SQLQuery, "sokr");
                        SQLQuery = SubstitutionSql(SQLQuery, "ShortName");
                    }
                    // The parsed string has three parts: query, list type and default value.
                    // ParentChanged reads the default value as T[2].
                    ParsedRelObj = ParseString(SQLQuery + Common.VCB.sSeparatorSystem + ListType + Common.VCB.sSeparatorSystem + (node.Attributes["Value"] == null ? "" : node.Attributes["Value"].Value));
                }
                else if(nSource.Attributes["Type"].Value == "ItemsList" || nSource.Attributes["Type"].Value == "QueryList")
                {
                    ListType = "QueryList";
                    ShowAllOption = false;
                    // Here only two parts are joined, so the default value lands in T[1], which
                    // the query-list branch of ParentChanged compares against.
                    ParsedRelObj = ParseString(SQLQuery + Common.VCB.sSeparatorSystem + (node.Attributes["Value"] == null ? "" : node.Attributes["Value"].Value));
                    IsQueryList = true;
                    if (!string.IsNullOrEmpty(ColumnToReturn))
                    {
                        // A configured return column is renamed to the current tick count followed
                        // by ReturnColumn. The table columns below use that new name.
                        ColumnToReturn = DateTime.Now.Ticks + ReturnColumn;
                    }

                    // Column order (display, return, Color, __Value_real) must match the object
                    // arrays added as rows below.
                    dContents.Columns.Add(ColumnToDisplay, typeof(string));
                    dContents.Columns.Add(ColumnToReturn, ReturnType);
                    dContents.Columns.Add("Color", typeof(string));
                    dContents.Columns.Add("__Value_real", ReturnType);

                    foreach (XmlNode nVar in nSource)
                    {
                        // Color names are later passed to Color.FromName when an item is selected.
                        string strColor = "White";
                        if (nVar.Attributes["BackColor"] != null)
                        {
                            strColor = nVar.Attributes["BackColor"].Value;
                        }
                        // Each item's Value is converted to ReturnType and stored both as the
                        // return value and as the initial "__Value_real". A value that cannot be
                        // converted throws here.
                        var value = Convert.ChangeType(nVar.Attributes["Value"].Value, ReturnType);
                        dContents.Rows.Add(new object[] { nVar.Attributes["Name"].Value, value, strColor, value });
                    }
                }
                else
                    ParsedRelObj = ParseString(SQLQuery + Common.VCB.sSeparatorSystem + ListType + Common.VCB.sSeparatorSystem + (node.Attributes["Value"] == null ? "" : node.Attributes["Value"].Value));

                // The same table is kept in the combo's Tag as well as in ComboDataSource.
                combo.Tag = dContents;
				ComboDataSource = dContents;
            }
            else
            {
                if(fType == FilterTypes.ReportSetFilter)
                {
                    if(node.Attributes["InputType"].Value == "Single" || node.Attributes["InputType"].Value == "Interval")
                    {                        
                        ParsedRelObj = ParseString(SQLQuery + Common.VCB.sSeparatorSystem + (node.Attributes["Value"] == null ? "" : node.Attributes["Value"].Value));
                        IsQueryList = true;
                        dContents.Columns.Add(ColumnToDisplay, typeof(string));
                        dContents.Columns.Add(ColumnToReturn, ReturnType);
                        dContents.Columns.Add("Color", typeof(string));
                        dContents.Columns.Add("__Value_real", ReturnType);

                        // All date items share the default color.
                        string strColor = "White";

                        switch(node.Attributes["InputType"].Value)
                        {
                            case "Single":
                                // Single dates store their caption, name and short date string.
                                // Intervals store the interval value unchanged as the real value.
                                foreach (DateEnums.ReportSetDate sD in DateEnums.GetPossibleDates())
                                {
                                    dContents.Rows.Add(new object[] { sD.Caption, sD.Name, strColor, sD.Value.ToShortDateString() });
                                }
                                break;

                            case "Interval":
                                foreach (DateEnums.ReportSetIntervalDate iD in DateEnums.GetPossibleIntervalDates())
                                {
                                    dContents.Rows.Add(new object[] { iD.Caption, iD.Name, strColor, iD.Value });
                                }
                                break;
                        }


                        combo.Tag = dContents;
						// Assigned after IsQueryList is set, so the setter sees a query list.
						ComboDataSource = dContents;
                    }
                    else
                        ParsedRelObj = ParseString(SQLQuery + Common.VCB.sSeparatorSystem + ListType + Common.VCB.sSeparatorSystem + (node.Attributes["Value"] == null ? "" : node.Attributes["Value"].Value));
                }
                else
                    ParsedRelObj = ParseString(SQLQuery + Common.VCB.sSeparatorSystem + ListType + Common.VCB.sSeparatorSystem + (node.Attributes["Value"] == null ? "" : node.Attributes["Value"].Value));                
            }


            
            this.pnlCtrls.Controls.Add(combo);
            
        }

        /// <summary>
        /// Добавляет к запросу столбец года выбранного объекта
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="replaceableText">Заменяемый текст в запросе</param>
        private string SubstitutionSql(string query, string replaceableText)
        {
            // Blank input is returned unchanged. Otherwise the query must contain "select" and,
            // after it, "from", because both positions are used as substring bounds.
            if(string.IsNullOrWhiteSpace(query) || string.IsNullOrWhiteSpace(replaceableText))
                return query;
            
            var re = new System.Text.RegularExpressions.Regex(replaceableText);

            // Case-insensitive search, so "SELECT … FROM" is found too. Only the first occurrence
            // of each word is used at this level.
            int pos1 = query.IndexOf("select", StringComparison.OrdinalIgnoreCase);
            int pos2 = query.IndexOf("from", StringComparison.OrdinalIgnoreCase);

            string partBeforeSelect = query.Substring(0, pos1);
            // The query is split into the text before select, the text from select up to and
            // including from, and the rest. arealias is the first space-separated word after from.
            string partBeforeSelectAndFrom = query.Substring(pos1, (pos2 + 4) - pos1);
            string partAfterFrom = query.Substring(pos2 + 4);
            string[] parts = partAfterFrom.Trim().Split(' ');
            string arealias = parts[0];

            // Only the first match of replaceableText is replaced; it is used as a regex pattern.
            // Example: "select name from areas a" becomes "select name + '(' +
            // LTRIM(RTRIM(STR(areas.year))) + ')' as name  from areas a". The "as" alias is left
            // out when " as name" already exists.
            partBeforeSelectAndFrom = re.Replace(partBeforeSelectAndFrom,
                partBeforeSelectAndFrom.Contains(string.Format(" as {0}", replaceableText))
                    ? string.Format("{0} + '(' + LTRIM(RTRIM(STR({1}.year))) + ')' ", replaceableText, arealias)
                    : string.Format("{0} + '(' + LTRIM(RTRIM(STR({1}.year))) + ')' as {0} ", replaceableText, arealias), 1);

            // Nested selects after the first from, such as subqueries or unions, are processed the
            // same way by recursion.
            if (partAfterFrom.IndexOf("select", StringComparison.OrdinalIgnoreCase) > -1 && partAfterFrom.IndexOf("from", StringComparison.OrdinalIgnoreCase) > -1)
                partAfterFrom = SubstitutionSql(partAfterFrom, replaceableText);
            
            query = partBeforeSelect + partBeforeSelectAndFrom + partAfterFrom;
            
            return query;
        }

        private void combo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Non-list elements are colored by state. Coloring is skipped only when both hold: the
            // form is missing or titled "Настройка наборов отчётов", and the item text contains
            // the current year.
            if(this.UseColorStates && !IsQueryList)
            {
                var frm = (Form) ((Control) sender).TopLevelControl;
               
                if(frm != null && frm.Text != "Настройка наборов отчётов" || !((ComboBox)sender).Text.Contains(DateTime.Now.Year.ToString(CultureInfo.InvariantCulture)))
                {
                    if (!ShowAllOption)
                        this.cmdList.BackColor = FilterUseColor;
                    else
                        this.cmdList.BackColor = (this.cmdList.SelectedIndex == 0) ? Color.White : FilterUseColor;
                }
            }
            else if(this.UseColorStates && IsQueryList && this.ComboDataSource.Columns.Contains("Color"))
                this.cmdList.BackColor = Color.FromName(ComboDataSource.GC(cmdList.SelectedIndex, "Color").ToString());

            if (this.ElementChanged != null && !this.BlockFireEvents)
                this.ElementChanged(this, e);

            // The filter owner first re-checks dependent elements. It refreshes only when events
            // are not blocked and it reports itself ready.
            if (_bfk != null)
            {
                _bfk.CheckFilterDependenceWhenElementChanged(this);

                if (!BlockFireEvents && _bfk.IsReady)
                    _bfk.UpdateFilter(FilterChangeSourceEnum.AutoChangeOrLostFocus);
            }
        }

        
        /// <summary>
        /// Always returns true. Null objects mean "no condition", which happens when there is no
        /// return column, no UI handle yet, or "(Все)" or nothing is selected.
        /// </summary>
        public override bool TryGetObjects(bool bForStore, out object[] objects, out string[] paramnames, out string cmdstring)
        {
            if (ReturnColumn == "")
            {
                objects = null;
                paramnames = null;
                cmdstring = "";
                return true;
            }

            int first_is_all = ShowAllOption ? 0 : -1;
            int i = -1;
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                // SelectedIndex is read on the UI thread. Before the handle exists, i stays -1 and
                // no condition is produced.
                i = (int)this.Invoke(new SimpleRetTemplate0<int>(() =>
                {
                    return cmdList.SelectedIndex;
                }));
            }

            if (i <= first_is_all)
            {
                objects = null;
                paramnames = null;
                cmdstring = "";
                return true;
            }
            // The condition compares the column with the "@" parameter of the same name, through
            // which the value reaches the query.
            cmdstring = this.ReturnColumn + " = @" + this.ReturnColumn;
            if (this.CanBeNull)
                cmdstring = "((" + cmdstring + ") or " + this.ReturnColumn + " IS NULL)";

            try
            {
                if (this.ReturnType != null)
                {
                    var val = this.ComboDataSource.Rows[i - (first_is_all + 1)].ItemArray[this.ComboDataSource.Columns[this.ColumnToReturn].Ordinal];
                    // A Guid is turned into its string form first, because Guid does not implement
                    // IConvertible and Convert.ChangeType would reject it.
                    if (val is Guid)
                    {
                        objects = new object[] { Convert.ChangeType(((Guid)val).ToString(), this.ReturnType) };
                    }
                    else
                    {
                        objects = new object[] { Convert.ChangeType(val, this.ReturnType) };
                    }
                }
                else
                    objects = new object[] { this.ComboDataSource.Rows[i - (first_is_all + 1)].ItemArray[this.ComboDataSource.Columns[this.ColumnToReturn].Ordinal] };
            }
            catch (Exception ex)
            {
                RC.Get<ILog>().Error(ex);
                // On failure the error is logged, and the parameter still gets one null value so
                // the command keeps a matching parameter.
                objects = new object[1];
            }
            paramnames = new string[] { "@" + this.ReturnColumn };
            return true;
        }

        public override FilterDescriptor ToFilterDescriptor()
        {
            object[] objects;
            string[] param;
            string query;
            if (TryGetObjects(false, out objects, out param, out query))
            {
                if (objects != null)
                    return new FilterDescriptor(ReturnColumn, FilterCondition.EqualsTo) { Values = objects };
                return null;
            }
            return null;
        }

        public override bool TrySetObjects(object[] objects)
        {
            // In a working element, the first row whose return value has the same text as
            // objects[0] is selected. With no match, the selection stays as it was.
            if (!IsFaulted)
            {
                if (objects != null && this.ComboDataSource != null)
                {
                    for (int i = 0; i < this.ComboDataSource.Rows.Count; i++)
                    {
                        if (this.ComboDataSource.Rows[i][this.ColumnToReturn].ToString() == objects[0].ToString())
                        {
                            this.cmdList.SelectedIndex = i + (this.ShowAllOption ? 1 : 0);
                            break;
                        }
                    }
                    return true;
                }
                else
                {
                    // Null input, or no table, resets to "(Все)" when shown. Otherwise the
                    // selection is unchanged.
                    if (this.ShowAllOption)
                        this.cmdList.SelectedIndex = 0;
                    return true;
                }
            }
            else
            {
                // While faulted, the value is only remembered and applied on the next successful
                // ParentChanged.
                initialValue = objects[0];
                return true;
            }
        }

        public virtual void TrySetIndex(int Index)
        {
            // Converts a table row index into a combo index. For example, row 0 is item 1 when
            // "(Все)" is shown.
            this.cmdList.SelectedIndex = Index + (this.ShowAllOption ? 1 : 0);
        }
		
		public virtual int GetComboIndex()
        {
            // Inverse of TrySetIndex: "(Все)" gives -1 and nothing selected gives -1 or -2.
            return this.cmdList.SelectedIndex - (this.ShowAllOption ? 1 : 0);
        }

        public override string ToString(FilterToStringOptions opts, string SubParameters)
        {
            string RetVal = null;
            int first_is_all = this.ShowAllOption ? 0 : -1;
            switch (opts)
            {
                case FilterToStringOptions.ValueAndName:
                    if (this.ReturnColumn == "")
                        return null;
                    if (this.cmdList.SelectedIndex <= first_is_all)
                        return null;
                    
                    // Non-list values become a quoted literal with single quotes doubled, for
                    // example O'Neil becomes 'O''Neil'. List items return their compiled
                    // "__Value_real" text unchanged as the condition.
                    if(!IsQueryList)
                        RetVal = this.ReturnColumn + " = '" + Convert.ToString(ComboDataSource.Rows[cmdList.SelectedIndex - (first_is_all + 1)].ItemArray[ComboDataSource.Columns[ColumnToReturn].Ordinal]).Replace("'", "''") + "'";
                    else
                        RetVal = ComboDataSource.Rows[cmdList.SelectedIndex - (first_is_all + 1)].ItemArray[ComboDataSource.Columns["__Value_real"].Ordinal].ToString();
                    
                    if (CanBeNull)
                        RetVal = "((" + RetVal + ") or " + this.ReturnColumn + " IS NULL)";
                    return RetVal;

                case FilterToStringOptions.OnlyValue:
                    if (this.cmdList.SelectedIndex <= first_is_all)
                        return null;
                    // Concatenating with "" turns a null cell into an empty string.
                    RetVal = this.ComboDataSource.Rows[cmdList.SelectedIndex - (first_is_all + 1)].ItemArray[ComboDataSource.Columns[ColumnToReturn].Ordinal] + "";
                    return RetVal;

                case FilterToStringOptions.WhatUserSee:
                    // Returns the item text as displayed, including "(Все)".
                    RetVal = this.cmdList.Text;
                    return RetVal;
            }
            return null;
        }

        public override void ParentChanged(object sender, EventArgs e)
        {
            // A string sender carries a sub-parameter value. It is used to preselect the row whose
            // return value matches it.
            var frmSubParameters = sender is string ? (string)sender : "";

            if (this.FilterComponent == null)
            {
                // Without an owning filter component nothing can be compiled, so the element is
                // marked faulted and left as is.
                this.IsFaulted = true;
                return;
            }
            // Parts after splitting: T[0] is the query, and T[1] or T[2] is the default value,
            // depending on how LoadFromXml joined them.
            string[] T = this.FilterComponent.CompileString(this.ParsedRelObj).Split(Common.VCB.sSeparatorSystem);

            object value = null;
            // Items are added directly rather than through DataSource, so SelectedValue is null.
            // The selected row's return value is read before the table is replaced, so it can be
            // reselected below.
            if (this.cmdList.SelectedValue == null && this.ComboDataSource != null)
            {
                if (cmdList.SelectedIndex != 0 || !ShowAllOption)
                {
                    var index2 = cmdList.SelectedIndex - ((this.ShowAllOption) ? 1 : 0);
                    if (index2 > 0 && this.ShowAllOption || index2 >= 0 && !this.ShowAllOption)
                    {
                        value = this.ComboDataSource.Rows[cmdList.SelectedIndex - ((this.ShowAllOption) ? 1 : 0)].ItemArray[this.ComboDataSource.Columns[ColumnToReturn].Ordinal];
                    }
                }
            }

            if (this.IsQueryList)
            {
                // List elements keep their rows and only rebuild the items. Each row's return text
                // is parsed and compiled into "__Value_real", so it reflects current parent
                // values.
                cmdList.Items.Clear();
                if (this.ComboDataSource != null && this.ComboDataSource.Rows.Count > 0)
                {
                    for (int i = 0; i < this.ComboDataSource.Rows.Count; i++)
                    {
                        cmdList.Items.Add(ComboDataSource.GC(i, ColumnToDisplay));

                        var r = FilterElementBase.ParseString(ComboDataSource.Rows[i][this.ColumnToReturn].ToString());
                        ComboDataSource.Rows[i]["__Value_real"] = FilterComponent.CompileString(r);
                        if (frmSubParameters != string.Empty)
                        {
                            if (ComboDataSource.GC(i, ColumnToReturn).ToString() == frmSubParameters)
                            {
                                // Every matching row sets the selection, so the last match wins.
                                // If none matches, item 0 is chosen.
                                cmdList.SelectedIndex = i + (ShowAllOption ? 1 : 0);
                            }
                        }
                        else
                        {
                            if (ComboDataSource.GC(i, ColumnToReturn).ToString() == T[1])
                            {
                                cmdList.SelectedIndex = i + (ShowAllOption ? 1 : 0);
                            }
                        }
                    }

                    if(cmdList.SelectedIndex == -1)
                        cmdList.SelectedIndex = 0;
                }
            }
            else
            {
                MyDataTable oldRows = ComboDataSource;
                if (oldRows != null)
                {
                    // The old table is cleared and disposed before loading, so no caller should
                    // keep a reference to it.
                    oldRows.Clear();
                    oldRows.Dispose();
                }

                if (this.DataSourceDelegate == null)
                {
                    if (!string.IsNullOrEmpty(T[0]))
                    {
                        // The compiled query T[0] is run directly; an empty query leaves no data.
                        ComboDataSource = oldRows = VDB.SQLExec(T[0]);
                    }
                    else
                    {
                        oldRows = null;
                        ComboDataSource = null;
                    }
                }
                else
                {
                    try
                    {
                        ComboDataSource = oldRows = DataSourceDelegate(this);
                        // IsFaulted tracks whether the delegate succeeded. TrySetObjects only
                        // stores values while it is set.
                        this.IsFaulted = false;
                    }
                    catch (Exception e1)
                    {
                        this.IsFaulted = true;
                    }
                }

                if (DataSourceChanged != null)
                {
                    DataSourceChanged(this);
                }

                // The old selection is kept as its display text. With nothing selected, the text
                // of initialValue is used instead.
                object oldValue = cmdList.SelectedItem;
                object newValue = value;
                int newIndex = -1;

                if (oldValue == null)
                    oldValue = Convert.ToString(initialValue);

                cmdList.Items.Clear();

                if (this.ShowAllOption)
                    cmdList.Items.Add("(Все)");

                if (oldRows != null && oldRows.Rows.Count > 0)
                {
                    // Per row, the first match counts: the earlier return value, then the default
                    // T[2], then the sub-parameter. Later rows overwrite newIndex. For example,
                    // with "(Все)" and a match on row 1, newIndex is 2.
                    for (int i = 0; i < oldRows.Rows.Count; i++)
                    {
                        cmdList.Items.Add(oldRows.GC(i, ColumnToDisplay));
                        if (newValue != null && (this.ComboDataSource.GC(i, this.ColumnToReturn).ToString() == newValue.ToString()))
                        {
                            newIndex = i + (ShowAllOption ? 1 : 0);
                        }
                        else if ((T.Length > 2) && (this.ComboDataSource.GC(i, this.ColumnToReturn).ToString() == T[2]))
                        {
                            newIndex = i + (ShowAllOption ? 1 : 0);
                        }
                        else if (this.ComboDataSource.GC(i, this.ColumnToReturn).ToString() == frmSubParameters)
                        {
                            newIndex = i + (ShowAllOption ? 1 : 0);
                        }
                    }

                    // Without a match (or with one on item 0), the old display text is reselected
                    // unless it was "(Все)". If that text is gone, item 0 is used.
                    if (newIndex <= 0 && oldValue != null && (!ShowAllOption || Convert.ToString(oldValue) != "(Все)"))
                    {
                        cmdList.SelectedItem = oldValue;
                        if (cmdList.SelectedItem == null && cmdList.Items.Count > 0)
                            cmdList.SelectedIndex = 0;
                    }
                    else if(newIndex >= 0)
                    {
                        cmdList.SelectedIndex = newIndex;
                        if (cmdList.SelectedItem == null && cmdList.Items.Count > 0)
                            cmdList.SelectedIndex = 0;
                    }
                    else
                        cmdList.SelectedIndex = 0;
                }
                else if (oldRows != null && ShowAllOption)
                {
                    // An empty table with "(Все)" leaves only that item, selected.
                    cmdList.SelectedIndex = 0;
                }
            }
            if(this.DoDinamikAutosize)
            {
                Graphics gr = CreateGraphics();
                using(gr)
                {
                    // Width is measured per item, with a floor of 50. The panel is capped at 170
                    // pixels, else set to the widest item plus 20. The drop-down itself may stay
                    // wider.
                    int maxWidth = 50;
                    int MaxVal = 170;
                    foreach(var item in cmdList.Items)
                    {
                        string temp = item.ToString();
                        if((int)(gr.MeasureString(temp, cmdList.Font).Width) > maxWidth) maxWidth = (int)(gr.MeasureString(temp, cmdList.Font).Width);
                    }
                    if(maxWidth > MaxVal)
                    {
                        this.pnlCtrls.Width = MaxVal;
                    }
                    else
                    {
                        this.pnlCtrls.Width = maxWidth + 20;
                    }
                    cmdList.DropDownWidth = maxWidth;
                    MinimizeTheSize();
                }
            }
        }

        #region Элементы, связанные с полем выбора (хотя, пожалуй, их правильнее перенести в конструктор)

        private void combo_MouseDown(object sender, MouseEventArgs e)
        {
            // A click counts as focus for the filter owner, whatever the button.
            if (this.ElementGotFocus != null)
                this.ElementGotFocus(this, e);

            if (e.Button == MouseButtons.Right)
            {
                // On right-click, the first menu item is disabled while item 0 is selected, which
                // is "(Все)" when shown.
                if ((sender as ComboBox).SelectedIndex == 0)
                {
                    (sender as ComboBox).ContextMenu.MenuItems[0].Enabled = false;
                }
                else
                {
                    (sender as ComboBox).ContextMenu.MenuItems[0].Enabled = true;
                }
            }
        }

        private void combo_KeyUp(object sender, KeyEventArgs e)
        {
            // Delete resets to item 0, which is "(Все)" when shown, otherwise the first row.
            if (e.KeyCode == Keys.Delete && (sender as ComboBox).Items.Count > 0)
            {
                (sender as ComboBox).SelectedIndex = 0;
            }
        }

        private int _IndexAtDropDown;

        private void cmdList_DropDown(object sender, EventArgs e)
        {
            // The ready flag is cleared while the list is open. The index at opening lets the
            // close handler tell whether the choice changed.
            _IsReady = false;
            _IndexAtDropDown = cmdList.SelectedIndex;
        }

        private void cmdList_DropDownClosed(object sender, EventArgs e)
        {
            _IsReady = true;
            // A choice made while the list was open (under Mono, a mouse pick) refreshes the filter now.
            if (cmdList.SelectedIndex != _IndexAtDropDown && _bfk != null && !BlockFireEvents && _bfk.IsReady)
                _bfk.UpdateFilter(FilterChangeSourceEnum.AutoChangeOrLostFocus);
        }

        #endregion
        #region Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Going through the setter drops the table reference before the base control is
            // disposed.
            this.ComboDataSource = null;
            base.Dispose(disposing);
        }
        #endregion
        #region Code generated by the Windows Form Designer
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdList = new System.Windows.Forms.ComboBox();
            this.pnlCtrls.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.Location = new System.Drawing.Point(18, 3);
            // 
            // pnlCtrls
            // 
            this.pnlCtrls.Controls.Add(this.cmdList);
            this.pnlCtrls.Location = new System.Drawing.Point(137, 0);
            // 
            // cmdList
            // 
            this.cmdList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmdList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmdList.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdList.FormattingEnabled = true;
            this.cmdList.Location = new System.Drawing.Point(0, 0);
            this.cmdList.MaxDropDownItems = 12;
            this.cmdList.Name = "cmdList";
            this.cmdList.Size = new System.Drawing.Size(195, 21);
            this.cmdList.TabIndex = 0;
            this.cmdList.DropDownClosed += new System.EventHandler(this.cmdList_DropDownClosed);
            this.cmdList.DropDown += new System.EventHandler(this.cmdList_DropDown);
            // 
            // FilterElementCombo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FilterElementCombo";
            this.pnlCtrls.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
