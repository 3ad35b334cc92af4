/*
 * Turns an XML filter definition into a set of filter elements and builds a condition string from
 * their values for a data grid. LoadFilter finds a FilterForm node by table name in a static,
 * per-path cache of XmlDocuments. LoadFromNode creates one element per Parameter node and attaches
 * it with AddElement, then BuildRelationHandlerCalls calls ParentChanged on every element once all
 * of them exist. GetFilter and GetVisibleFilter join the elements' texts with " and ", append
 * BaseQuery, and keep the result for use while any element is not ready. CompileString fills
 * numbered placeholders from element values, global settings or a caller form's grid. Clear raises
 * FilterCleaning, may write current values back into the cached XML, and empties the collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using System.Windows.Forms;
using System.Data.SQLite;
using Sets;
using Common.Filter.FilterElements;
 

namespace Common.Filter
{
    /// <summary>
    /// Raised by UpdateFilter and UpdateFilterManual; newFilter is the string GetFilter returned at
    /// that moment.
    /// </summary>
    public delegate void FilterChangedDelegate(object Sender, FilterChangeSourceEnum Source, string newFilter);
    /// <summary>
    /// Raised by Clear before values are saved and elements removed; the second argument is always
    /// null here.
    /// </summary>
    public delegate void FilterCleaningDelegate(object Sender, object EventArgs);

    /// <summary>
    /// Handlers get each element from AddElement, and LoadFromNode raises it again after the
    /// element has loaded its XML, so one element can arrive twice.
    /// </summary>
    public delegate void FilterElementAddedDelegate(object Sender, FilterElementBase e);

    public class BaseFilterComponent : IDisposable
    {
        #region Данные
        // Private Members
        private XmlNodeList list;
        /// <summary>
        /// FilterForm node the elements came from; SaveFilterValuesToXML writes into it, and
        /// because its document stays in FilterXmlHash, saved values are seen by later loads of the
        /// same path in this process.
        /// </summary>
        private XmlNode FilterXmlNode;
        private FilterTypes _TheFilterType;
        private bool _IsReady;
        /// <summary>
        /// True only while UpdateFilterManual raises FilterChanged, so handlers can tell a button
        /// or F5 refresh from other sources.
        /// </summary>
        public bool ManualUpdate;
        public int YOffset;
        public string FilterName;
        public string BaseQuery;
        /// <summary>
        /// Becomes true once LoadFilter finds a filter node, or when LoadFromNode runs with
        /// DialogFilter; SaveFilterValuesToXML does nothing while it is false.
        /// </summary>
        private bool m_bCanSaveValues = false;
        /// <summary>
        /// When true, Clear saves element values back to the XML node before removing the elements.
        /// </summary>
        bool m_bUseAutosave=true;
        public FilterElementsCollection m_elementcollection = new FilterElementsCollection();
        private Hashtable ExcludeParams;
        public MyDataGrid FilteredGrid;
        /// <summary>
        /// Last string built by GetFilter or GetVisibleFilter, returned instead of rebuilding while
        /// any element is not ready.
        /// </summary>
        string LastGetFilterString=string.Empty;
        private bool _UseFilterColors = true;
        /// <summary>
        /// Shared by all instances: each XML path is read through XMLService once and the same
        /// XmlDocument object is reused afterwards.
        /// </summary>
        private static Hashtable FilterXmlHash=new Hashtable();
        // Events

        public event FilterChangedDelegate FilterChanged;
        public event FilterCleaningDelegate FilterCleaning;

        public event FilterElementAddedDelegate OnElementAdded;

        #endregion
        /// <summary>
        /// Lowered during LoadFilter and CheckFilterDependenceWhenElementChanged so code that reads
        /// it can ignore changes made by the program.
        /// </summary>
        public bool IsReady
        {
            get { return _IsReady; }
            set{_IsReady = value;}
        }

        public Control ParentControl;
        /// <summary>
        /// Replaces any handler with the given one and loads nothing; LoadFilter or LoadFromNode
        /// must be called before elements exist.
        /// </summary>
        public BaseFilterComponent(FilterElementAddedDelegate OnElementAdded)
        {
            this.OnElementAdded = OnElementAdded;
        }

        /// <summary>
        /// The handler is subscribed before loading so every element created by LoadFilter is
        /// reported to it.
        /// </summary>
        public BaseFilterComponent(string m_FilterName, FilterElementAddedDelegate OnElementAdded, FilterTypes fType)
        {
            this.OnElementAdded += OnElementAdded;
            LoadFilter(m_FilterName,fType);
        }

        /// <summary>
        /// Clear raises FilterCleaning and may autosave values before the elements are dropped.
        /// </summary>
        public void Dispose()
        {
            this.Clear();
            FilteredGrid = null;
        }

        // Проверяем не изменился ли какой то стринговый (!) элемент фильтра в зависимости от изменения  
        // текущий фильтр
        public void CheckFilterDependenceWhenElementChanged(FilterElementBase ChElem)
        {
            // The previous state is restored afterwards, so a call made while not ready leaves
            // IsReady false.
            bool wasReady = IsReady;
            IsReady = false;//чтобы исключить лишние срабатывания этого метода при программном обновлении значений
            // For every element that has a GetCurrent relation whose source is the changed
            // element, ParentChanged is called with the changed element as sender. Example: if "B"
            // has a relation reading the current value of "A", changing "A" makes "B" reload.
            foreach (FilterElementBase fel in m_elementcollection)
            if (fel.ParsedRelObj != null)
            foreach (SimpleRel sr in fel.ParsedRelObj.Relations)
            if (sr.Function==RelationFunction.GetCurrent && sr.Source == ChElem.Name)
            {
                fel.ParentChanged(ChElem, null);
            }
            IsReady = wasReady;

        }

        /// <summary>
        /// Only combo elements are refreshed. When TryGetObjects(false, ...) reports a current
        /// selection, the combo is reloaded with events blocked and the selection is put back with
        /// TrySetObjects, so the refresh itself fires no change events.
        /// </summary>
        public void RefreshElementsWithDataBaseQueries()
        {
            foreach (FilterElementBase Felem in FilterElementCollection)
            {
                if (Felem is FilterElementCombo)
                {
                    object[] values;
                    string[] aliaseList;
                    string cbStrValue;
                    if ((Felem as FilterElementCombo).TryGetObjects(false, out values, out aliaseList, out cbStrValue))
                    {
                        (Felem as FilterElementCombo).BlockFireEvents = true;
                        Felem.ParentChanged(this, null);
                        Felem.TrySetObjects(values);
                        (Felem as FilterElementCombo).BlockFireEvents = false;
                    }
                    else
                    {
                        // Nothing to restore, so the combo is reloaded with its events active.
                        Felem.ParentChanged(this, null);
                        }
                }
            }
        }



        /// <summary>
        /// With the default ReportStruct, Parameters is null, so every element receives an empty
        /// string.
        /// </summary>
        public void BuildRelationHandlerCalls(Common.Reporting.ReportStruct rs = default(Common.Reporting.ReportStruct))
        {
            foreach (FilterElementBase Felem in m_elementcollection)//5. Вызываем обработчик уведомления об изменении всех фильтров/ обработчики сами решат нужно реагировать или нет
                {
                    string DataBaseValue = string.Empty;
                    // Looks for the first ReportParameter node with the element's Name that also
                    // has a Value attribute; that value is passed to ParentChanged as the sender.
                    if (Felem.BaseNode.Attributes != null && Felem.BaseNode.Attributes["Name"] != null && rs.Parameters != null)
                        foreach (XmlNode xNode in rs.Parameters)
                        {
                            if (xNode.Name =="ReportParameter" && xNode.Attributes != null && Felem.BaseNode.Attributes["Name"] != null && xNode.Attributes["Name"].Value == Felem.BaseNode.Attributes["Name"].Value)
                            {
                                if (xNode.Attributes["Value"] != null)
                                {
                                    DataBaseValue = xNode.Attributes["Value"].Value;
                                    break;
                                }
                            }

                        }

                // Every element is called exactly once, with an empty string when no matching
                // parameter value was found.
                Felem.ParentChanged(DataBaseValue, null); 
                }
        }



        /// <summary>
        /// Генерит строку, вставлением в шаблон шаблонной строки из реляций выполняет всю магию
        /// </summary>
        /// <param name="ParsedStr">Объект хранящий шаблонную строку и информацию по каждой реляции</param>
        /// <returns>Скомпилированная строка</returns>
        public string CompileString(ParsedRelationString ParsedStr)
        {
            // Placeholder {i} stands for Relations[i]. Example: template "Id = {0} and D >=
            // '{1}'", relation 0 reads element value "5" and relation 1 reads an empty element,
            // giving "Id = 5 and D >= NULL".
            string outString = ParsedStr.ParsedString;
            for (int i = 0; i < ParsedStr.Relations.Count; i++)
            {
                 SimpleRel sr = ParsedStr.Relations[i];
                 // When an element with the relation's source name exists, only GetCurrent is
                 // handled and other functions leave the placeholder as it is; GetSetting and
                 // GetParent are tried only when no such element exists.
                 if (m_elementcollection[sr.Source] != null)
                 {
                     if (sr.Function == RelationFunction.GetCurrent)
                     {
                        // Takes only the element's value, narrowed by the relation's sub-parameter
                        // string.
                        string ElementValue=m_elementcollection[sr.Source].ToString(FilterToStringOptions.OnlyValue, sr.SubParameterString);

                        if (!string.IsNullOrEmpty(ElementValue))
                        {
                            // An ArgumentException while resolving a named date or period leaves
                            // ElementValue as read; any other exception is rethrown wrapped with a
                            // report-parameter message.
                            try
                            {
                                switch (sr.Source)
                                {
                                    // For the element named "Дата", a value that resolves to one
                                    // of the known named dates is replaced by that date in
                                    // yyyy-MM-dd form; other values pass through unchanged.
                                    case "Дата":
                                        {
                                            DateEnums.ReportSetDate rsd = DateEnums.GetPossibleDateByName(ElementValue);
                                            if (DateEnums.GetPossibleDates().Contains(rsd))
                                            {
                                                ElementValue = rsd.Value.ToString("yyyy-MM-dd");
                                            }
                                        }
                                        break;
                                    case "Период":
                                        {
                                            // For the element named "Период", a known named
                                            // interval is replaced by the last part of its
                                            // ParsedString split on VCB.sSeparator.
                                            DateEnums.ReportSetIntervalDate rsid = DateEnums.GetPossibleIntervalDateByName(ElementValue);
                                            if (DateEnums.GetPossibleIntervalDates().Contains(rsid))
                                            {
                                                ElementValue = rsid.Value.ParsedString;
                                                ElementValue = ElementValue.Split(VCB.sSeparator).Last() ?? ElementValue;
                                            }
                                        }
                                        break;
                                }
                            }
                            catch (ArgumentException ex)
                            { }
                            catch (Exception ex)
                            {
                                throw new Exception("Ошибка получения параметров отчёта", ex);
                            }
                            // Replace acts on every occurrence, so a placeholder used twice in the
                            // template gets the value in both places.
                            outString = outString.Replace("{" + i + "}", ElementValue);
                        }
                        else
                        {
                            // The quoted form is replaced first so '{i}' becomes a bare NULL
                            // instead of the string 'NULL'.
                            outString = outString.Replace("'{" + i + "}'", "NULL").Replace("{" + i + "}", "NULL");
                        }
                     }
                 }else
                 if (sr.Function == RelationFunction.GetSetting)
                 {
                        // The placeholder gets the global setting named by the relation's source.
                        outString = outString.Replace("{" + i + "}", ParseFromGlobSet(sr.Source));
                 }
                 else
                    if (sr.Function == RelationFunction.GetParent)
                    {
                        // The placeholder gets a cell value from the grid of the form that opened
                        // a row editor; see ParseParents.
                        outString = outString.Replace("{" + i + "}", ParseParents(sr.Source));
                    }

            }

            return outString;
        }



        /// <summary>
        /// Генерит строку, вставлением в шаблон шаблонной строки из реляций выполняет всю магию
        /// </summary>
        /// <param name="ParsedStr">Объект хранящий шаблонную строку и информацию по каждой реляции</param>
        /// <returns>Скомпилированная строка</returns>
        public static string CompileString(ParsedRelationString ParsedStr, object Reserved)
        {
            // Fills only GetSetting placeholders and needs no instance or elements; GetCurrent and
            // GetParent placeholders stay in the returned string.
            string outString = ParsedStr.ParsedString;
            for (int i = 0; i < ParsedStr.Relations.Count; i++)
            {
                SimpleRel sr = ParsedStr.Relations[i];
                if (sr.Function != RelationFunction.GetCurrent)
                {
                    if (sr.Function == RelationFunction.GetSetting)
                    {
                        outString = outString.Replace("{" + i + "}", ParseFromGlobSet(sr.Source));
                    }
                }
            }
            return outString;
        }

        protected static string ParseFromGlobSet(string name)
        {
            // Reads the setting in SERCH editor state; Convert.ToString turns a null result into
            // an empty string.
            return Convert.ToString(Sets.GlobSet.ParseGetSetting(name, Interfaces.CommonEnums.RowEditorState.SERCH));
        }

        protected string ParseParents(string name)
        {
            // Scans the main form's owned forms for a RowEditForm with a caller form and uses that
            // caller's grids.
            foreach (Form ow in GlobSet.CMFC.TheForm.OwnedForms)//Обход главнуго окна для нахождения родительской формы
            {
                if (ow is RowEditForm && (ow as RowEditForm).CallerForm != null)
                {
                    foreach (DictionaryEntry dise in (Hashtable)((ow as RowEditForm).CallerForm as Forms.SimpleForm).AllMyDataGrids)
                    {
                        // Only a grid with no ParentAliaseName, a top-level grid, is used;
                        // Hashtable enumeration order is unspecified, so with several such grids
                        // any one of them may be picked.
                        if (string.IsNullOrEmpty((dise.Value as MyDataGrid).ParentAliaseName))
                        {
                            string NeededValue = null;
                            try
                            {
                                // DateTime cells are formatted month first with milliseconds;
                                // other values use ToString. Any failure, such as no current row,
                                // a missing column or a null value, leaves NeededValue null.
                                if (!((dise.Value as MyDataGrid).CurrentRow.Cells[name].Value is DateTime))
                                {
                                    NeededValue = ((dise.Value as MyDataGrid).CurrentRow.Cells[name].Value.ToString());
                                }
                                else
                                {
                                    NeededValue = ((DateTime)(dise.Value as MyDataGrid).CurrentRow.Cells[name].Value).ToString("MM.dd.yyyy HH:mm:ss.fff");
                                }
                            }
                            catch { }
                            // Returns from the first qualifying grid even when the value is null,
                            // without checking other forms.
                            return NeededValue;
                        }
                    }
                }
            }
            // Returned when no row editor with a caller form and top-level grid is open.
            return "???";
        }


        /// <summary>
        /// Update filter manualy
        /// </summary>
        public void UpdateFilter(FilterChangeSourceEnum Source)
        {
            // GetFilter runs only when something is subscribed.
            if (FilterChanged != null)
            {
                FilterChanged(this, Source, GetFilter());
            }
        }

        public void UpdateFilterManual()
        {
            // The flag is raised only for the duration of the handlers' run.
            ManualUpdate = true;
            if (FilterChanged != null)
            {
                FilterChanged(this, FilterChangeSourceEnum.ButtonOrF5, GetFilter());
            }
            ManualUpdate = false;
        }

        /// <summary>
        /// Order matters: listeners are told first, values are saved while the elements still
        /// exist, then combo data sources are disposed and the collection is emptied.
        /// </summary>
        public void Clear()
        {
            // Send event ...
            if (FilterCleaning != null)
            {
                FilterCleaning(this, null);
            }

            // Skipped on an empty collection, so clearing before the first load writes nothing.
            if (m_bCanSaveValues && m_bUseAutosave && FilterElementCollection.Count>0)
            {
                SaveFilterValuesToXML();
            }

            foreach (FilterElementBase f in this.FilterElementCollection)
                if (f is FilterElementCombo)
                    if (((FilterElementCombo)f).ComboDataSource != null)
                        ((FilterElementCombo)f).ComboDataSource.Dispose();

            this.FilterElementCollection.Clear();
        }

        /// <summary>
        /// Load filter from majorXML with given name
        /// </summary>
        /// <param name="p_filerXML">Path to majorXML</param>
        /// <param name="m_FilterName">Filter name</param>
        public void LoadFilter(string p_filerXML, string m_FilterName, FilterTypes fType)
        {
            // A null name returns at once and leaves the current elements and state untouched.
            if (m_FilterName == null)
                return;
            _TheFilterType = fType;
            if (ExcludeParams == null)
                ExcludeParams = new Hashtable();
            // Stays false until loading ends; it is set true at the end even when no filter node
            // is found.
            IsReady = false;
            this.FilterName = m_FilterName;

            // Drops the previous filter's elements and may autosave their values into the
            // previously loaded node.
            this.Clear();

            // A name of the form "A\B" loads XML "A" and looks up table "B"; without a backslash
            // the given path and the whole name are used, and with more backslashes only the first
            // two parts count.
            string[] ArrTbale = m_FilterName.Split('\\');
            
            string newPathToXml=p_filerXML;
            if (ArrTbale.Length>1)
            {
              newPathToXml = ArrTbale[0];
              m_FilterName = ArrTbale[1];
            }


            XmlDocument filterList = null;
            // The document is read once per path and kept in the static cache for all instances.
            if (!FilterXmlHash.Contains(newPathToXml))
            {
                filterList=XMLService.GetXML(newPathToXml);
                FilterXmlHash.Add(newPathToXml, filterList);
            }
            else
            {
                filterList = FilterXmlHash[newPathToXml] as XmlDocument;
            }

            XmlNode defaultNode = null;
            XmlNode filter = null;

            // The first FilterForm whose table matches wins and stops the scan; a "*" node seen
            // before it is the fallback, and if several "*" nodes appear the last one seen is
            // used.
            foreach (XmlNode x in filterList.SelectNodes("Filter/FilterForm"))
            {
                if (x.Attributes["table"].Value == m_FilterName)
                {
                    filter = x;
                    break;
                }
                if (x.Attributes["table"].Value == "*")
                {
                    defaultNode = x;
                }
            }

            if (filter == null)
            {
                filter = defaultNode;
            }
            
            if (filter != null)
            {
                LoadFromNode(filter, fType);
                m_bCanSaveValues = true;
                FilterXmlNode = filter;
            }
            else 
            {
                // With neither a match nor a "*" node, a message is shown and the filter stays
                // empty but ready.
                MessageBox.Show(GlobSet.CMFC.TheForm, "Фильтр " + m_FilterName + " не найден!");
            }
            IsReady = true;
        }

        /// <summary>
        /// Загружает фильтр таблицы с именем p_filterName из Filters
        /// </summary>
        public void LoadFilter(string p_filterName)
        {
            // Loads a table filter from the default "Filters" XML.
            LoadFilter(p_filterName, FilterTypes.TableFilter);
        }

        public void LoadFilter(string p_filterName, FilterTypes p_filterType)
        {
            // "Filters" is the XML path used unless the name itself holds a path before a
            // backslash.
            LoadFilter("Filters", p_filterName, p_filterType);
        }

        /// <summary>
        /// Adds elements to the existing collection without clearing it. When the node has
        /// ExcludeParam children it expects ExcludeParams to exist, which LoadFilter provides.
        /// </summary>
        public void LoadFromNode(XmlNode filter, FilterTypes fType)
        {
            _TheFilterType = fType;
            if (fType == FilterTypes.DialogFilter)
                m_bCanSaveValues = true;
            
          
            if (filter.Attributes["baseQuery"] != null)
                BaseQuery = filter.Attributes["baseQuery"].Value;
            list = filter.SelectNodes("Parameter");
            // A node with no Parameter children instead yields one text element per
            // ReportInReportSet child, filled from that node's report names.
            if (list != null && list.Count == 0)
            {
                XmlNodeList nl = filter.SelectNodes("ReportInReportSet");
                if (nl != null)
                    foreach (XmlNode nd in nl)
                    {
                        FilterElementBase elem = new FilterElementText();
                        elem.UseColorStates = _UseFilterColors;
                        AddElement(elem);
                        elem.LoadFromXmlReportNames(nd, fType, new Reporting.ReportStruct());
                        if (OnElementAdded != null)
                            OnElementAdded(this, elem);
                    }
            }
            
            // Elements are created in the order their Parameter nodes appear, which is also the
            // order their texts are joined in GetFilter.
            foreach (XmlNode node in list)
            {
                #region Load elements

                FilterElementBase elem = null;
                // InputType chooses the element class: MultiSelect gives a combo and ReportName a
                // text element.
                string strElType = node.Attributes["InputType"].Value;
                switch (strElType)
                {
                    case "Single":
                        {
                            elem = new FilterElementSimple();
                            break;
                        }
                    case "Interval":
                        {
                            elem = new FilterElementInterval();
                            break;
                        }
                    case "MultiSelect":
                        {
                            elem = new FilterElementCombo();
                            break;
                        }
                    case "Hidden":
                        {
                            elem = new FilterElementHidden();
                            break;
                        }
                    case "FileBrowse":
                        {
                            elem = new FilterElementFileBrowse();
                            break;
                        }
                    case "CheckBox":
                        {
                            elem = new FilterElementCheckBox();
                            break;
                        }
                    case "ReportName":
                        {
                            elem = new FilterElementText();
                            break;
                        }
                }
                elem.UseColorStates = _UseFilterColors; 
                // Attached before LoadFromXml so the element already points back to this component
                // while it loads.
                AddElement(elem);
                elem.LoadFromXml(node, fType, new Reporting.ReportStruct());




                #endregion

                #region Кешируем элементы, которые нужно исключить из фильтра

                    // The ExcludeParam nodes are scanned again for every parameter; the
                    // ContainsKey check keeps a single entry per name.
                    foreach (XmlNode xcl in filter.SelectNodes("ExcludeParam"))
                    {
                        string what = xcl.Attributes["What"].Value;
                        if (!string.IsNullOrEmpty(what) && !ExcludeParams.ContainsKey(what))
                        {
                            ExcludeParams.Add(what,new object[] {xcl.Attributes["When"].Value,xcl.Attributes["WhenValue"].Value});
                        }
                    }
                #endregion

                #region onElementAdded event

                if (OnElementAdded != null)
                    OnElementAdded(this, elem);

                #endregion
            }

            // Relation handlers run only after all elements exist, so each element can resolve
            // sources declared after it.
            this.FilterXmlNode = filter;
            BuildRelationHandlerCalls();
        }



     


        /// <summary>
        /// Same as the other overload, but a ReportSetFilter turns Single DateTime and Interval
        /// parameters into combos, and rs is passed to each element and to
        /// BuildRelationHandlerCalls so saved report values reach the elements. There is no
        /// ReportInReportSet fallback here.
        /// </summary>
        public void LoadFromNode(XmlNode filter, FilterTypes fType,Common.Reporting.ReportStruct rs)
        {

            _TheFilterType = fType;
            if (fType == FilterTypes.DialogFilter)
                m_bCanSaveValues = true;
            
            if (filter.Attributes["baseQuery"] != null)
                BaseQuery = filter.Attributes["baseQuery"].Value;
            list = filter.SelectNodes("Parameter");
            foreach (XmlNode node in list)
            {
                #region Load elements

                FilterElementBase elem = null;
                string strElType = node.Attributes["InputType"].Value;
                switch (strElType)
                {
                    case "Single":
                        {
                            // For a ReportSetFilter, a Single parameter must carry a Type
                            // attribute, because it is read before the element is chosen.
                            if (fType == FilterTypes.ReportSetFilter && node.Attributes["Type"].Value == "DateTime")
                            {
                                elem = new FilterElementCombo();
                            }
                            else
                            {
                                elem = new FilterElementSimple();
                            }
                            break;
                        }
                    case "Interval":
                        {
                            if (fType == FilterTypes.ReportSetFilter)
                                elem = new FilterElementCombo();
                            else
                                elem = new FilterElementInterval();
                            break;
                        }
                    case "MultiSelect":
                        {
                            elem = new FilterElementCombo();
                            break;
                        }
                    case "Hidden":
                        {
                            elem = new FilterElementHidden();
                            break;
                        }
                    case "FileBrowse":
                        {
                            elem = new FilterElementFileBrowse();
                            break;
                        }
                    case "CheckBox":
                        {
                            elem = new FilterElementCheckBox();
                            break;
                        }
                    case "ReportName":
                        {
                            elem = new FilterElementText();
                            break;
                        }
                }
                elem.UseColorStates = _UseFilterColors; 
                AddElement(elem);
                elem.LoadFromXml(node, fType, rs);

                #endregion
                
                #region Кешируем элементы, которые нужно исключить из фильтра
              
                foreach (XmlNode xcl in filter.SelectNodes("ExcludeParam"))
                    {
                        string what = xcl.Attributes["What"].Value;
                        if (!string.IsNullOrEmpty(what) && !ExcludeParams.ContainsKey(what))
                        {
                            ExcludeParams.Add(what, new object[] { xcl.Attributes["When"].Value, xcl.Attributes["WhenValue"].Value });
                        }
                    }
                #endregion

                #region onElementAdded event

                if (OnElementAdded != null)
                    OnElementAdded(this, elem);

                #endregion
            }

            FilterXmlNode = filter;
            BuildRelationHandlerCalls(rs);
        }

        /// <summary>
        /// Sets the element's _bfk back reference to this component and raises OnElementAdded.
        /// </summary>
        public void AddElement(FilterElementBase Element)
        {
            m_elementcollection.Add(Element);
            Element._bfk = this;
            if (OnElementAdded != null)
                OnElementAdded(this, Element);
        }


        /// <summary>
        /// Return assembled filter for datasource
        /// </summary>
        /// <returns>Actual Filter String</returns>
        public string GetFilter()
        {

            // Example: texts "X = 1", "" and a custom-switch text "Y in (2)" with BaseQuery "Z >
            // 0" give "X = 1 and Y in (2) and Z > 0". When BaseQuery is empty, the trailing " and
            // " is cut; when nothing is left, "1 = 1" is returned.
            string filter = null;
            string fiter = string.Empty;
            bool isFiltersReady = true;
            // Every element must be ready before a new string is built.
            foreach (object o in m_elementcollection)
                if (!((FilterElementBase)o).IsReady)
                {
                    isFiltersReady = false;
                    break;
                }
            if (isFiltersReady)
            {
                for (int i = 0; i < m_elementcollection.Count; i++)
                {
                    bool proceed = true;

                    #region Проверяем не стоит ли исключить текущий параметр из вывода

                    // vsl[0] names the controlling element and vsl[1] is the text it must show for
                    // this element to be left out.
                    if (ExcludeParams != null && ExcludeParams.ContainsKey(m_elementcollection[i].Name))
                    {
                        object[] vsl = ExcludeParams[m_elementcollection[i].Name] as object[];
                        if (m_elementcollection[vsl[0].ToString()].ToString(FilterToStringOptions.WhatUserSee, null) == vsl[1].ToString())//Удовлетворяет условию
                        {
                            proceed = false;
                        }

                    }

                    #endregion


                    if (proceed)
                    {
                        // With SwitchUseState the element writes its own name-and-value text;
                        // otherwise a non-null SwitchUseKey gets its text from
                        // GlobSet.ClassEd.onCustomSwitchFormat; with neither the element adds
                        // nothing.
                        if (m_elementcollection[i].SwitchUseState)
                        {
                            fiter = m_elementcollection[i].ToString(FilterToStringOptions.ValueAndName, null);

                            filter = filter + fiter;
                            if (!string.IsNullOrEmpty(fiter))
                                filter += " and ";
                        }
                        else if (m_elementcollection[i].SwitchUseKey != null)
                        {
                            fiter = GlobSet.ClassEd.onCustomSwitchFormat(m_elementcollection[i].SwitchUseKey, m_elementcollection[i].ReturnColumn, null);
                            filter = filter + fiter;
                            if (!string.IsNullOrEmpty(fiter))
                                filter += " and ";
                        }

                    }

                }

                filter = filter + BaseQuery;
                // Only a trailing " and " is removed, which happens when BaseQuery is null or
                // empty.
                if (filter.EndsWith(" and "))
                    filter = filter.Remove(filter.LastIndexOf(" and "));
                if (string.IsNullOrEmpty(filter))
                    filter = "1 = 1";

                // Kept as the fallback for calls made while an element is not ready.
                LastGetFilterString = filter;
                return filter;
            }
            else
            {
                // Before any string has been built, "1 = 1" is returned, which matches every row.
                if (!string.IsNullOrEmpty(LastGetFilterString))
                    return LastGetFilterString;
                return "1 = 1";
            }
        }


        /// <summary>
        /// Same as GetFilter, but elements whose Visible is false are skipped. It shares
        /// LastGetFilterString with GetFilter, so the not-ready fallback may come from either
        /// method.
        /// </summary>
        public string GetVisibleFilter()
        {

            string filter = null;
            string fiter = string.Empty;
            bool isFiltersReady = true;
            foreach (object o in m_elementcollection)
                if (!((FilterElementBase)o).IsReady)
                {
                    isFiltersReady = false;
                    break;
                }
            if (isFiltersReady)
            {
                for (int i = 0; i < m_elementcollection.Count; i++)
                {
                    // Starts from the element's visibility; the exclusion rule below can only turn
                    // it off further.
                    bool proceed = true;
                    // v 2. Проверяем не исключен ли из объекта.
                    proceed = m_elementcollection[i].Visible;
                    #region Проверяем не стоит ли исключить текущий параметр из вывода

                    if (ExcludeParams != null && ExcludeParams.ContainsKey(m_elementcollection[i].Name))
                    {

                        object[] vsl = ExcludeParams[m_elementcollection[i].Name] as object[];
                        if (m_elementcollection[vsl[0].ToString()].ToString(FilterToStringOptions.WhatUserSee, null) == vsl[1].ToString())//Удовлетворяет условию
                        {
                            proceed = false;
                        }


                    }

                    #endregion


                    if (proceed)
                    {
                        if (m_elementcollection[i].SwitchUseState)
                        {
                            fiter = m_elementcollection[i].ToString(FilterToStringOptions.ValueAndName,null);
                            filter = filter + fiter;
                            if (!string.IsNullOrEmpty(fiter))
                                filter += " and ";
                        }
                        else if (m_elementcollection[i].SwitchUseKey != null)
                        {
                            fiter = GlobSet.ClassEd.onCustomSwitchFormat(m_elementcollection[i].SwitchUseKey, m_elementcollection[i].ReturnColumn, null);
                            filter = filter + fiter;
                            if (!string.IsNullOrEmpty(fiter))
                                filter += " and ";
                        }

                    }

                }

                filter = filter + BaseQuery;
                if(filter.EndsWith(" and "))
                    filter = filter.Remove(filter.LastIndexOf(" and "));
                if (string.IsNullOrEmpty(filter))
                    filter = "1 = 1";

                LastGetFilterString = filter;
                return filter;
            }
            else
            {
                if (!string.IsNullOrEmpty(LastGetFilterString))
                    return LastGetFilterString;
                return "1 = 1";
            }
        }

        /// <summary>
        /// Возвращает текущее состояние определенного элемента фильтра
        /// </summary>
        /// <param name="FilterElementName">Имя отображаемое на контроле в фильтре</param>
        /// <returns>Текущее состояние фильтра. Обычно в формате 20062013,AND,Тестовый Отчет и тд (зависит от реализации)</returns>
        public string GetFilterElement(string FilterElementName,string sSubParameter)
        {
            // The match ignores case, trims the requested name only, and returns the first match;
            // an empty name or one with no match throws.
            if (!string.IsNullOrEmpty(FilterElementName))
            {
                string tmpFiterElementName = FilterElementName.ToLower().Trim();
                foreach (FilterElementBase mn in m_elementcollection)
                {
                    if (mn.Name.ToLower() == tmpFiterElementName)
                    {
                        return mn.ToString(FilterToStringOptions.OnlyValue,sSubParameter);
                    }
                }
            }
            throw new Exception("Filter data access error...");
        }

        /// <summary>
        /// Writes each element's current value into the attributes of its Parameter node, matched
        /// by Name, changing only the in-memory XmlDocument held in FilterXmlHash.
        /// </summary>
        public void SaveFilterValuesToXML()
        {
            if (m_bCanSaveValues)
            {
                list = FilterXmlNode.SelectNodes("Parameter");
                if (list.Count > 0)
                {
                    int i;
                    FilterElementBase fe;
                    object[] fromTo = null;
                    XmlAttribute attr;
                    for (i = 0; i < list.Count; i++)
                        if (list[i].Attributes["Name"] != null)
                        {
                            fe = FilterElementCollection[list[i].Attributes["Name"].Value];
                            string[] ates;string ato;
                            // TryGetObjects(true, ...) fills fromTo with the current values; null
                            // means there is nothing to store.
                            fe.TryGetObjects(true, out fromTo,out ates,out ato);
                                if (fromTo!=null)
                                {
                                    switch (fe.Type)
                                    {
                                        // A combo stores its value text in Value.
                                        case FilterType.Combo:
                                            if (list[i].Attributes["Value"] == null)
                                            {
                                                attr = this.FilterXmlNode.OwnerDocument.CreateAttribute("Value");
                                                list[i].Attributes.Append(attr);
                                            }
                                            list[i].Attributes["Value"].Value = fe.ToString(FilterToStringOptions.OnlyValue,null);
                                            break;
                                        // An interval stores fromTo[0] in ValueFrom, and fromTo[1]
                                        // in ValueTo only when the return type is not DateTime.
                                        case FilterType.Interval:
                                            if (list[i].Attributes["ValueFrom"] == null)
                                            {
                                                attr = this.FilterXmlNode.OwnerDocument.CreateAttribute("ValueFrom");
                                                list[i].Attributes.Append(attr);
                                            }


                                            if (fe.ReturnType != typeof (DateTime))
                                            {

                                                if (list[i].Attributes["ValueTo"] == null)
                                                {
                                                    attr = this.FilterXmlNode.OwnerDocument.CreateAttribute("ValueTo");
                                                    list[i].Attributes.Append(attr);
                                                }

                                                list[i].Attributes["ValueTo"].Value = fromTo[1].ToString();
                                            }

                                            list[i].Attributes["ValueFrom"].Value = fromTo[0].ToString();

                                            break;
                                        default:
                                            if (list[i].Attributes["Value"] == null)
                                            {
                                                attr = this.FilterXmlNode.OwnerDocument.CreateAttribute("Value");
                                                list[i].Attributes.Append(attr);
                                            }
                                            // A Value that refers to GetSetting is kept, so a
                                            // setting-bound default is not overwritten; this
                                            // continue, like the one after the switch, moves on to
                                            // the next parameter.
                                            if (list[i].Attributes["Value"].Value.Contains("GetSetting"))
                                                continue;
                                            
                                            list[i].Attributes["Value"].Value = fromTo[0].ToString();
                                            break;
                                    }
                                    continue;
                                }

                          
                    
                            // A combo with no values and ShowAllOption has its stored Value,
                            // ValueFrom and ValueTo removed, so no earlier selection remains in
                            // the node.
                            if (fe is FilterElementCombo && (fe as FilterElementCombo).ShowAllOption)
                            {
                                try
                                {
                                    list[i].Attributes.RemoveNamedItem("Value");
                                    list[i].Attributes.RemoveNamedItem("ValueTo");
                                    list[i].Attributes.RemoveNamedItem("ValueFrom");

                                }
                                catch { }
                            }
                        }
                }
                else
                    foreach (Object Xfilter in this.FilterXmlNode)
                    {
                        XmlNode tests = (XmlNode)Xfilter;
                    }
            }
        }


        /// <summary>
        /// True once a filter node was loaded; see m_bCanSaveValues.
        /// </summary>
        public bool CanSaveValues
        {
            get { return m_bCanSaveValues; }
        }

        #region Свойства

        public FilterElementsCollection FilterElementCollection
        {
            get
            {
                return this.m_elementcollection;
            }
        }

        /// <summary>
        /// Shown in the property grid; it controls only the save that Clear performs, not explicit
        /// calls to SaveFilterValuesToXML.
        /// </summary>
        [Description("Автосохранение значений фильтра в XML")]
        [Category("Filter control")]
        [Browsable(true)]
        public bool AutoSaveValues
        {
            get
            {
                return this.m_bUseAutosave;
            }

            set
            {
                this.m_bUseAutosave = value;
            }
        }

        /// <summary>
        /// Setting it updates every current element; elements loaded later take the value in
        /// LoadFromNode.
        /// </summary>
        public bool UseFilterColoring
        {
            get
            {
              return _UseFilterColors;
            }
            set
            {
                _UseFilterColors = value;
                foreach(FilterElementBase felemb in FilterElementCollection)
                    felemb.UseColorStates = value;
            }
        }

        /// <summary>
        /// Set by LoadFilter and LoadFromNode; the setter changes the stored type without reloading
        /// any elements.
        /// </summary>
        public FilterTypes TheFilterType
        {
            get { return _TheFilterType; }
            set { _TheFilterType = value; }
        }

        #endregion
    }
}
