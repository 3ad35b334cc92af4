/*
 * Turns a table-description XML document into grid settings and a MyValCollection of column
 * descriptors, and writes user changes to values, column order, widths, visibility and form size
 * back into the same in-memory document. Instances are cached per document name in a static
 * Hashtable, and each must finish construct with ready set before its fill, save and alias lookups
 * do anything. FillMyValCollection finds the Table element for an alias and copies its attributes
 * onto the MyDataGrid. It then walks the element's children through ParseNode, which handles Group
 * and Union containers (unions via ParseUnion) and hands leaves to ParseElement; they share
 * OrderNumCounter and a page number passed by reference. After parsing, SQLite schema data refines
 * nullability and length limits, while getValbyName and its wrappers read single attributes of the
 * first Table whose alias matches.
 */
using System;
using Torsalin.ReferenceCollector;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Data;
using System.Drawing;
using Sets;
using Torsalin.Interfaces.Logging;
using Common.DataGrid;

namespace Common.MyXML
{
    /// <summary>
    /// Holds one loaded document plus a ready flag; the fill, save and alias lookup methods check
    /// that flag first and fall back to null, an empty array, a 200 by 200 size or doing nothing
    /// when loading failed.
    /// </summary>
    public class XMLTableParser
    {
        /// <summary>
        /// Поиск аттрибута и проверка для возврата булиана
        /// </summary>
        /// <param name="strval">Совйство искомого аттрибута</param>
        /// <param name="vdef">Возвращаемое по умолчанию</param>
        private bool GetMyBool(string strval, object vdef)
        {
            // Only the words true or false in any letter case convert; anything else, such as
            // "yes" or "1", throws inside Convert and the catch falls back to vdef.
            try
            {
                if (string.IsNullOrEmpty(strval))
                {
                    // A null vdef converts to false, so GetMyBool with an empty string and a null
                    // default yields false.
                    return Convert.ToBoolean(vdef);
                }
                else
                {
                    return Convert.ToBoolean(strval);
                }
            }
            catch (Exception)
            {
                return Convert.ToBoolean(vdef);
            }
        }
        /// <summary>
        /// Поиск аттрибута и проверка для возврата массива строк
        /// </summary>
        /// <param name="strval">Совйство искомого аттрибута</param>
        /// <param name="vdef">Возвращаемое по умолчанию</param>
        private ArrayList GetMyArrayLest(string strval, ArrayList vdef)
        {
            try
            {
                if (string.IsNullOrEmpty(strval))
                {
                    // Empty or null input returns vdef itself, which is null at the only call in
                    // this class, so callers must accept a null list.
                    return vdef;
                }
                else
                {
                    ArrayList list = new ArrayList();
                    // Each comma-separated part is trimmed and lower-cased, e.g. " Code, NAME "
                    // gives ["code", "name"]; empty parts such as the middle of "a,,b" stay as
                    // empty strings.
                    string[] _tmp_arr = strval.Split(',');
                    for (int i = 0; i < _tmp_arr.Length; i++)
                    {
                        list.Add(_tmp_arr[i].Trim().ToLower());
                    }
                    return list;
                }
            }
            catch (Exception)
            {
                return vdef;
            }
        }

        /// <summary>
        /// Поиск аттрибута и проверка для возврата целого
        /// </summary>
        /// <param name="strval">Совйство искомого аттрибута</param>
        /// <param name="vdef">Возвращаемое по умолчанию</param>
        private int GetMyInt(string strval, object vdef)
        {
            try
            {
                if (string.IsNullOrEmpty(strval))
                {
                    return Convert.ToInt32(vdef);
                }
                else
                {
                    // Convert.ToInt32 on a string accepts only a plain integer, so "120" gives 120
                    // while "120px" or "12.5" throws and the catch returns the default, e.g. 50
                    // for widths.
                    return Convert.ToInt32(strval);
                }
            }
            catch (Exception)
            {
                return Convert.ToInt32(vdef);
            }
        }
        /// <summary>
        /// Поиск аттрибута и проверка для возврата строки
        /// </summary>
        /// <param name="strval">Совйство искомого аттрибута</param>
        /// <param name="vdef">Возвращаемое по умолчанию</param>
        private string GetMyString(string strval, object vdef)
        {
            try
            {
                // Only the exact empty string selects the default; a null strval is not equal to
                // "" and is returned unchanged, so GetMyString(null, 255) gives null rather than
                // "255".
                if (strval == "")
                {
                    return Convert.ToString(vdef);
                }
                else
                {
                    return strval;
                }
            }
            catch (Exception)
            {
                return Convert.ToString(vdef);
            }
        }

        #region XMLTableParser
        /// <summary>
        /// GetInstance creates instances through this constructor once per document name and caches
        /// them.
        /// </summary>
        public XMLTableParser(string XmlName)
        {
            construct(XmlName);
        }
        /// <summary>
        /// Default instance for the document named "Tables", the name that also fills the global
        /// alias tables.
        /// </summary>
        public XMLTableParser()
        {
            construct("Tables");
        }
        /// <summary>
        /// Loads dXML only while it is still null, so calling construct again on a loaded instance
        /// just sets ready to true.
        /// </summary>
        public void construct(string XmlName)
        {
            try
            {
                if (this.dXML == null)
                {
                    this.dXML = XMLService.GetXML(XmlName);
                    // The name is compared lower-cased, so "TABLES" qualifies too; the global
                    // alias and caption tables are built here only while either of them is still
                    // null.
                    if (XmlName.ToLower() == "tables")
                    {
                        if (GlobSet.CMFC.HTAliases == null || GlobSet.CMFC.HTNamesWithCaption == null)
                        {
                            GlobSet.CMFC.HTAliases = GetHTAliases();
                            GlobSet.CMFC.HTNamesWithCaption = GetHTAliasWithCaption();
                        }
                    }

                }
                this.ready = true;
            }
            catch (Exception)
            {
                // A failure during loading or alias building leaves the instance unusable: ready
                // goes false and dXML is dropped, so a later construct call starts the load again.
                this.ready = false;
                if (this.dXML != null)
                {
                    this.dXML = null;
                }
            }
        }

        /// <summary>
        /// The parsed document; every read and write in this class acts on this in-memory copy, and
        /// nothing here saves it to a file.
        /// </summary>
        public XmlDocument dXML;
        /// <summary>
        /// Set by construct; guards the fill, save and lookup methods against an unloaded document.
        /// </summary>
        private bool ready = false;
        /// <summary>
        /// Running order number shared by ParseNode and its helpers during one FillMyValCollection
        /// pass; reset to zero for each matching table, and incremented before use, so the first
        /// numbered node gets 1.
        /// </summary>
        private int OrderNumCounter;
        /// <summary>
        /// Получить Hashtable имен Alieses - ParentNames
        /// </summary>
        /// <returns></returns>
        public Hashtable GetHTAliases()
        {
            Hashtable table = new Hashtable();
            string name, pname = null;
            // Scans every Table element at any depth; each must carry the name attribute, and the
            // first Table with a given name decides its parent alias, later duplicates being
            // skipped.
            XmlNodeList nlist = dXML.GetElementsByTagName(VCB.sTable);
            for (int i = 0; i < nlist.Count; i++)
            {
                name = nlist[i].Attributes[VCB.sName].Value;
                if (!string.IsNullOrEmpty(name))
                {
                    if (!table.ContainsKey(name))
                    {
                        MyAttbs MyA = new MyAttbs(nlist[i].Attributes);
                        // Whatever GV gives for the parent-alias attribute is stored, a null value
                        // included, so a key can map to null.
                        pname = MyA.GV(VCB.sParentAliaseName);
                        table.Add(name, pname);
                    }
                }
            }
            return table;
        }
        /// <summary>
        /// Получить Hashtable TableName-Caption
        /// </summary>
        /// <returns></returns>
        public Hashtable GetHTAliasWithCaption()
        {
            // Same walk as GetHTAliases, but maps table name to caption and leaves out the table
            // named "_Journal".
            Hashtable table = new Hashtable();
            string name, caption;
            XmlNodeList nlist = dXML.GetElementsByTagName(VCB.sTable);
            for (int i = 0; i < nlist.Count; i++)
            {
                name = nlist[i].Attributes[VCB.sName].Value;
                if (!string.IsNullOrEmpty(name))
                {
                    if (!table.ContainsKey(name))
                    {
                        if (name != "_Journal")
                        {
                            MyAttbs MyA = new MyAttbs(nlist[i].Attributes);
                            caption = MyA.GV(VCB.sTableCaption);
                            table.Add(name, caption);
                        }
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// Static cache keyed by the exact document name, so "Tables" and "tables" produce separate
        /// instances and separate loads.
        /// </summary>
        protected static Hashtable m_Instances = new Hashtable();
        public static XMLTableParser GetInstance(string XmlName)
        {
            // An instance whose load failed is cached as well and stays not ready; GetInstance
            // never calls construct again for it.
            if (m_Instances.ContainsKey(XmlName))
            {
                return m_Instances[XmlName] as XMLTableParser;
            }
            XMLTableParser newItem = new XMLTableParser(XmlName);
            m_Instances[XmlName] = newItem;
            return newItem;
        }
        public static XMLTableParser GetInstance()
        {
            return GetInstance("Tables");
        }
        /// <summary>
        /// Заполнить ValCollection из XML документа
        /// </summary>
        /// <param name="NeedAliaseName">Имя Aliase ресурса к коорому нужно подключиться (секция в XML)</param>
        public void FillMyValCollection(string NeedAliaseName, MyValCollection VC, ref MyDataGrid Target)
        {
            if (!this.ready) return;

            // The XPath lower-cases the Aliase attribute with translate over A–Z only, which makes
            // the match case-insensitive for Latin letters; the loop repeats the comparison with
            // ToLower on the alias attribute.
            XmlNodeList ParentList = this.dXML.SelectNodes("/Tables/Table[translate(@Aliase, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')='"
                + NeedAliaseName.ToLower() + "']");
            for (int i = 0; i < ParentList.Count; i++)
            {
                if (ParentList[i].Attributes[VCB.sTableAliase].Value.ToLower() == NeedAliaseName.ToLower())
                {
                    // Order numbers restart for every matching table, so columns are numbered from
                    // 1 in the order ParseNode meets them.
                    OrderNumCounter = 0;
                    MyAttbs TableAtb = new MyAttbs(ParentList[i].Attributes);
                    // A table whose type-set attribute is non-empty skips grid setup and column
                    // parsing but still runs the schema pass further down.
                    if (string.IsNullOrEmpty(TableAtb.GV(VCB.sTypeSet)))
                    {
                        // Target is optional; when it is null only VC is filled.
                        if (Target != null)
                        {
                            Target.MyFillQurey = TableAtb.GV(VCB.sFillQuery);
                            Target.ParentAliaseName = TableAtb.GV(VCB.sParentAliaseName);
                            Target.FilterFormName = TableAtb.GV(VCB.sFilterFormName);
                            Target.TableName = TableAtb.GV(VCB.sName);
                            string validatorName = TableAtb.GV(VCB.CustomActionExecutor);
                            if (!String.IsNullOrWhiteSpace(validatorName))
                            {
                                try
                                {
                                    // The executor type is resolved by name with Type.GetType,
                                    // which needs an assembly-qualified name for types outside the
                                    // calling assembly and mscorlib; an unknown name gives null,
                                    // CreateInstance then throws, and the error is logged and
                                    // shown instead of stopping the fill.
                                    var validator = (IFormExecutor)Activator.CreateInstance(Type.GetType(validatorName));
                                    Target.SetActionExecutor(validator);
                                }
                                catch (Exception ex) {
                                    RC.Get<ILog>().Error("Ошибка создания валидатора", ex);
                                    MessageBox.Show(GlobSet.CMFC.TheForm, "Ошибка при попытки создания функции-логического контроля... ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                            else
                            {
                                Target.SetActionExecutor(null);
                            }
                            // DontCloseAfterAdding defaults to false; DontClearAfterAdding stays
                            // null when the attribute is empty, otherwise it holds trimmed,
                            // lower-cased field names.
                            Target.DontCloseAfterAdding = GetMyBool(TableAtb.GV(VCB.sDontCloseAfterAdding), false);
                            Target.DontClearAfterAdding = GetMyArrayLest(TableAtb.GV(VCB.sDontClearAfterAdding), null);
                            Target.DescriptionFieldName = TableAtb.GV(VCB.sDescrFileldName);
                            VC.TableName = Target.TableName;
                            string _tmpToolButtons = TableAtb.GV(VCB.sToolButtons);
                            if (_tmpToolButtons != null)
                            {
                                // When the tool-buttons attribute is present, Cancel and OK are
                                // always on and the rest are added by case-sensitive substring
                                // tests, e.g. "Add,Print" enables Cancel, OK, Add and Print; when
                                // it is absent, EnabledToolBoxButtons is left as it was.
                                Target.EnabledToolBoxButtons = Interfaces.DToolBoxButton.Cancel | Interfaces.DToolBoxButton.OK; ;
                                if (_tmpToolButtons.Contains("Add"))
                                    Target.EnabledToolBoxButtons |= Interfaces.DToolBoxButton.Add;
                                if (_tmpToolButtons.Contains("Edit"))
                                    Target.EnabledToolBoxButtons |= Interfaces.DToolBoxButton.Edit;
                                if (_tmpToolButtons.Contains("Remove"))
                                    Target.EnabledToolBoxButtons |= Interfaces.DToolBoxButton.Del;
                                if (_tmpToolButtons.Contains("Print"))
                                    Target.EnabledToolBoxButtons |= Interfaces.DToolBoxButton.Print;
                                if (_tmpToolButtons.Contains("Preview"))
                                    Target.EnabledToolBoxButtons |= Interfaces.DToolBoxButton.Preview;
                            }
                        }
                        try
                        {
                            // The main size is stored as "width;height", e.g. "800;600" gives 800
                            // by 600; a malformed value such as "800" throws on the missing second
                            // part, the catch ignores it, and MainSize keeps whatever was assigned
                            // before the failure.
                            if (ParentList[i].Attributes[VCB.sMainSize] != null)
                            {
                                string _tmp = ParentList[i].Attributes[VCB.sMainSize].Value;
                                if (!string.IsNullOrEmpty(_tmp))
                                {
                                    string[] arr_Tmp = _tmp.Split(';');
                                    VC.MainSize = new Size();
                                    VC.MainSize.Width = Convert.ToInt32(arr_Tmp[0]);
                                    VC.MainSize.Height = Convert.ToInt32(arr_Tmp[1]);
                                }
                            }
                        }
                        catch (Exception) { }

                        // Page number and group name start fresh per table; PageID is passed by
                        // reference, so a NewPage element advances it for everything parsed after
                        // it.
                        string GroupName = string.Empty;
                        int PageID = 0;
                        //Рекурентно проходимся по всем ниже расположенным узлам
                        foreach (XmlNode _node in ParentList[i])
                        {
                            ParseNode(_node, ref VC, ref PageID, ref GroupName);
                        }
                    }
                    DataTable DT_ColInfo = null;
                    string _t = TableAtb.GV(VCB.sName);
                    if (!string.IsNullOrEmpty(_t))
                        DT_ColInfo = DataBaseSQLite.VDB.SQLExec("select name, [notnull], type from pragma_table_info('" + _t.Replace("'", "''") + "')");
                    if (DT_ColInfo != null)
                    {
                        foreach (DataRow dr in DT_ColInfo.Rows)
                        {
                            MyVal _val = VC.ByName(dr["name"].ToString());
                            if (_val != null)
                            {
                                if (dr["notnull"].ToString() == "1")
                                    _val.IsNullable = false;
                                else
                                    _val.IsNullable = true;
                                string _temp = string.Empty;
                                string _typeStr = dr["type"].ToString().ToLower();
                                int _bracket = _typeStr.IndexOf('(');
                                // Several year-like columns and missiontime get fixed lengths
                                // whatever their declared type; names are compared lower-cased.
                                if (_val.Name.ToLower() == "year" || _val.Name.ToLower() == "nyear" || _val.Name.ToLower() == "letnabyear"
                                    || _val.Name.ToLower() == "yearvlek"  || _val.Name.ToLower() == "yearkpk")
                                    _val.MaxChar = "4,0";
                                else if (_val.Name.ToLower() == "missiontime")
                                    _val.MaxChar = "3,0";
                                else if (_val.ColumnType == MyColumnTypes.ctTextBox || _val.ColumnType == MyColumnTypes.ctNumBox || _val.ColumnType == MyColumnTypes.ctNumBoxEx)
                                {
                                    if (_bracket != -1)
                                    {
                                        // The declared length is taken from inside the
                                        // parentheses: "varchar(50)" has the bracket at index 7,
                                        // giving Substring(8, 11 - 7 - 2) = "50", and
                                        // "numeric(12,2)" gives "12,2"; this expects the type to
                                        // end with the closing bracket.
                                        _temp = _typeStr.Substring(_bracket + 1, _typeStr.Length - _bracket - 2);
                                        if (!string.IsNullOrEmpty(_temp))
                                            _val.MaxChar = _temp;
                                    }
                                    else
                                    {
                                        // Without a length, any type containing "int" (integer,
                                        // bigint) gets "10,0" and any containing "numeric" gets
                                        // "10,2"; other types such as "text" keep MaxChar as read
                                        // from the XML.
                                        if (_typeStr.ToLower().Contains("int"))
                                            _val.MaxChar = "10,0";
                                        if (_typeStr.ToLower().Contains("numeric"))
                                            _val.MaxChar = "10,2";
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Сохранить значения ValCollection в XML 
        /// </summary>
        /// <param name="NeedAliaseName">Имя Aliase ресурса к коорому нужно подключиться (секция в XML)</param>
        public void SaveMyValsToXml(string NeedAliaseName, MyValCollection VC)
        {
            if (!this.ready) return;

            // Tables are matched by iterating and comparing lower-cased aliases, and every
            // matching table with an empty type-set attribute is processed.
            XmlNodeList ParentList = this.dXML.GetElementsByTagName(VCB.sTable);
            for (int i = 0; i < ParentList.Count; i++)
            {
                if (ParentList[i].Attributes[VCB.sTableAliase].Value.ToLower() == NeedAliaseName.ToLower())
                {
                    MyAttbs TableAtb = new MyAttbs(ParentList[i].Attributes);
                    if (string.IsNullOrEmpty(TableAtb.GV(VCB.sTypeSet)))
                    {
                        Collection<XmlNode> FindedNodes = new Collection<XmlNode>();
                        // Column elements are collected at any depth, including inside Group,
                        // Union or Page containers.
                        ScanForNode(ParentList[i], "Column", FindedNodes);
                        foreach (XmlNode _node in FindedNodes)
                        {
                            if (_node.NodeType != XmlNodeType.Comment)
                            {
                                MyVal _val = VC.ByName(_node.Attributes[VCB.sName].Value);
                                if (_val != null)
                                {
                                    object getValue = _val.systemValue;
                                    // Only editable values are written back: a non-null
                                    // systemValue is stored as its string form in the value
                                    // attribute, which is created on demand, and a null value
                                    // removes the attribute so the next fill sees no value.
                                    if (_val.Edit == true)
                                    {
                                        if (_node.Attributes[VCB.sValue] == null && getValue != null)
                                        {
                                            XmlAttribute T = dXML.CreateAttribute(VCB.sValue);
                                            _node.Attributes.Append(T);
                                        }
                                        if (getValue == null)
                                        {
                                            //Удаляем значение.
                                            if (_node.Attributes[VCB.sValue] != null)
                                                _node.Attributes.RemoveNamedItem(VCB.sValue);
                                        }
                                        else _node.Attributes[VCB.sValue].Value = getValue.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk that records a node before its descendants and keeps searching below
        /// matches, so nested matches are all added; comment nodes are named "#comment" and never
        /// match.
        /// </summary>
        private void ScanForNode(XmlNode node, string FindName, Collection<XmlNode> Nodes)
        {
            foreach (XmlNode _childNode in node)
            {
                if (_childNode.Name == FindName) Nodes.Add(_childNode);
                ScanForNode(_childNode, FindName, Nodes);
            }
        }
        /// <summary>
        /// Парсинг XML, просмотр
        /// </summary>
        /// <param name="XN">Узел XML</param>
        /// <param name="PageID">Номер страницы</param>
        /// <param name="GroupName">Имя группы</param>
        private void ParseNode(XmlNode XN, ref MyValCollection VC, ref int PageID, ref string GroupName)
        {
            // Group and Union elements are treated as containers here; any other node is numbered
            // and handed to ParseElement.
            string UnionName = null;
            // The group name is copied, so a Group renames only its own subtree; the caller's
            // GroupName is never reassigned by this method.
            string _tmpGroupName = GroupName;
            bool _tmpShow = false;
            //--- is Union
            if (XN.Name == VCB.sGroup || XN.Name == VCB.sUnion)
            {
                MyAttbs MyA = new MyAttbs(XN.Attributes);
                if (XN.Name == VCB.sGroup)
                {
                    // bool.TryParse succeeds for both "true" and "false", so any valid Show value,
                    // even false, makes the group emit a header row now and a footer row after its
                    // children; a missing or invalid Show only sets the group name.
                    if (bool.TryParse(MyA.GV(VCB.sShow), out _tmpShow))
                    {
                        MyVal _groupVal_Begin = new MyVal();
                        _tmpGroupName = MyA.GV(VCB.sName);
                        _groupVal_Begin.Temp = true; // Временное поле
                        _groupVal_Begin.Show = null;
                        _groupVal_Begin.Edit = false;
                        // The header is a temporary, non-editable row named after the group with a
                        // "_BeginGroup" suffix, carrying the Header1, Header2 and Header3 captions
                        // in that order when they are given.
                        _groupVal_Begin.Name = MyA.GV(VCB.sName) + "_BeginGroup";
                        _groupVal_Begin.Caption = MyA.GV(VCB.sCaption);
                        _groupVal_Begin.IsNullable = true;
                        _groupVal_Begin.ColumnType = MyColumnTypes.ctSystemSubHead;
                        _groupVal_Begin.Visual = true;
                        _groupVal_Begin.PageId = PageID;

                        ArrayList ColumnHeaders = new ArrayList();
                        if (MyA.GV("Header1") != null) ColumnHeaders.Add(MyA.GV("Header1"));
                        if (MyA.GV("Header2") != null) ColumnHeaders.Add(MyA.GV("Header2"));
                        if (MyA.GV("Header3") != null) ColumnHeaders.Add(MyA.GV("Header3"));
                        _groupVal_Begin.ColumnHeaders = (string[])ColumnHeaders.ToArray(typeof(string));

                        bool _tmn1 = false;
                        if (string.IsNullOrEmpty(_groupVal_Begin.Name)) _tmn1 = true;
                        else if (string.IsNullOrEmpty(_groupVal_Begin.Caption)) _tmn1 = true;

                        // A group header without a caption throws, and FillMyValCollection does
                        // not catch it, so the exception leaves the fill.
                        if (_tmn1) throw (new Exception("Нет необходимых значений атриббутов!" + "\n Tag: <Group>..."));
                        VC.AddMyVal(_groupVal_Begin);
                    }
                    else
                    {
                        //Перехват значения Name
                        _tmpGroupName = MyA.GV(VCB.sName);
                        if (string.IsNullOrEmpty(_tmpGroupName))
                        {
                            // A nameless group gets a generated name starting with "Auto:", so its
                            // children still share one group name.
                            _tmpGroupName = "Auto:" + DataBaseSQLite.cGuid.Guid();
                        }
                    }
                }
                if (XN.Name == VCB.sUnion)
                {
                    // A union takes one order number for itself and registers its parent entry
                    // before its children are parsed, which lets ParseElement copy the parent's
                    // caption and hint.
                    OrderNumCounter++;
                    UnionName = Convert.ToString(XN.Attributes["Name"].Value);
                    ParseUnion(XN, ref VC, PageID, OrderNumCounter, _tmpGroupName);
                }
                if (XN.HasChildNodes)
                {
                    // Children that have children of their own recurse; leaves go straight to
                    // ParseElement with the counter not incremented, so leaves directly under one
                    // container share its current number unless they carry their own order
                    // attribute. An element whose only child is text or a comment counts as having
                    // children and goes through ParseNode instead.
                    foreach (XmlNode node in XN.ChildNodes)
                    {
                        if (node.HasChildNodes)
                            ParseNode(node, ref VC, ref PageID, ref _tmpGroupName); // То проходим по нему
                        else
                            ParseElement(node, ref VC, UnionName, ref PageID, _tmpGroupName, OrderNumCounter); // Если больше нет - запускаем обработчик Elements
                    }
                }
                // The "_EndGroup" footer is added after all children, using the page number as it
                // stands then, which differs from the header's when a NewPage appeared inside the
                // group.
                if (XN.Name == VCB.sGroup && bool.TryParse(MyA.GV(VCB.sShow), out _tmpShow))
                {
                    MyVal _groupVal_Begin = new MyVal();
                    _groupVal_Begin.Temp = true; // Временное поле
                    _groupVal_Begin.Show = null;
                    _groupVal_Begin.Edit = false;
                    _groupVal_Begin.Name = MyA.GV(VCB.sName) + "_EndGroup";
                    _groupVal_Begin.Caption = MyA.GV(VCB.sCaption);
                    _groupVal_Begin.ColumnType = MyColumnTypes.ctSystemSubBottom;
                    _groupVal_Begin.Visual = true;
                    _groupVal_Begin.IsNullable = true;
                    _groupVal_Begin.PageId = PageID;
                    VC.AddMyVal(_groupVal_Begin);
                }
            }
            else
            {
                // A non-container node takes the next order number before it is turned into an
                // entry.
                OrderNumCounter++;
                ParseElement(XN, ref VC, UnionName, ref PageID, _tmpGroupName, OrderNumCounter); // Если больше нет - запускаем обработчик Elements
            }
        }
        /// <summary>
        /// Creates one temporary, read-only parent entry per union name; a second Union with the
        /// same name adds nothing, and nothing is added when GV gives null for the name.
        /// </summary>
        private void ParseUnion(XmlNode ChildNode, ref MyValCollection VC, int PageId, int OrederNum, string GroupName)
        {
            MyAttbs MyA = new MyAttbs(ChildNode.Attributes);
            string UnionName = MyA.GV(VCB.sName);
            if (UnionName != null)
            {
                if (!VC.ContainsUnion(UnionName))
                {
                    MyVal UnionParent = new MyVal();

                    UnionParent.PageId = PageId;
                    UnionParent.ColumnType = MyColumnTypes.ctTextBox;
                    UnionParent.Edit = false;
                    UnionParent.Show = true;
                    UnionParent.Name = UnionName;
                    UnionParent.OrderNum = OrederNum;
                    UnionParent.GroupName = GroupName;
                    UnionParent.Temp = true; // Временное поле
                    UnionParent.Caption = MyA.GV(VCB.sCaption);
                    UnionParent.Hint = MyA.GV(VCB.sHint);
                    // Width defaults to 50 when missing or not an integer; Show falls back to true
                    // when unparsable and becomes null when the attribute is absent.
                    UnionParent.Width = GetMyInt(MyA.GV(VCB.sWidth), 50);
                    object Show = MyA.GV(VCB.sShow);
                    if (Show != null) UnionParent.Show = GetMyBool(Show.ToString(), true);
                    else UnionParent.Show = null;
                    UnionParent.IsUnionParent = true;
                    UnionParent.UnionName = UnionName;

                    VC.AddMyVal(UnionParent);
                }
            }
        }
        private void ParseElement(XmlNode ChildNode, ref MyValCollection VC, string UnionName, ref int PageId, string GroupName, int OrderNum)
        {
            // A NewPage element moves PageId forward for itself and every later element through
            // the ref parameter, and is still added to VC as an entry of its own.
            if (ChildNode.Name == VCB.sNewPage)
                PageId = PageId + 1;
            // Переходим к обработке непосредственнно колонки(ей)
            MyVal tmpMyVal = new MyVal();
            MyAttbs MyA = new MyAttbs(ChildNode.Attributes);
            object tmpObj = null;
            tmpMyVal.Name = MyA.GV(VCB.sName);
            // An explicit order attribute overrides the running counter; it must be an integer,
            // since this Convert.ToInt32 is not inside a try.
            object tmpOrederNum = MyA.GV(VCB.sOrederNum);
            if (tmpOrederNum != null)
                tmpMyVal.OrderNum = Convert.ToInt32(tmpOrederNum);
            else
                tmpMyVal.OrderNum = OrderNum;
            tmpMyVal.UnionName = UnionName;
            tmpMyVal.GroupName = GroupName;
            tmpMyVal.PageId = PageId;
            tmpMyVal.MaxChar = MyA.GV(VCB.sMaxChar);
            tmpMyVal.HotEdit = GetMyBool(MyA.GV(VCB.sHotEdit), false);
            // One hot-edit element is enough to mark the whole collection as having hot edit.
            if (tmpMyVal.HotEdit) VC.HasHotEdit = true;
            if (string.IsNullOrEmpty(GroupName)) tmpMyVal.GroupName = GroupName;

            // Unknown or missing type names leave ColumnType at its default and add no
            // type-specific settings.
            switch (MyA.GV(VCB.sType))
            {
                case "ctCheckBox": tmpMyVal.ColumnType = MyColumnTypes.ctCheckBox;
                    tmpMyVal.IsThreeStateCheckBox = GetMyBool(MyA.GV(VCB.sThreeState), false);
                    break;
                case "ctTextBox": tmpMyVal.ColumnType = MyColumnTypes.ctTextBox;
                    tmpMyVal.IsMultiLine = GetMyBool(MyA.GV(VCB.sMultiLineText), false);
                    tmpMyVal.Height = GetMyInt(MyA.GV(VCB.sHeight), 1);
                    break;
                case "ctPhoneBox": tmpMyVal.ColumnType = MyColumnTypes.ctPhoneBox;
                    break;
                case "ctMaskedTextBox": tmpMyVal.ColumnType = MyColumnTypes.ctMaskedTextBox; tmpMyVal.TextMask = GetMyString(MyA.GV(VCB.sTextMask), "");
                    break;
                case "ctNumBox": tmpMyVal.ColumnType = MyColumnTypes.ctNumBox;
                    tmpMyVal.MinMax = GetMyString(MyA.GV(VCB.sMinMax), null);
                    tmpMyVal.CanNegative = GetMyBool(MyA.GV(VCB.sNegative), false);
                    tmpMyVal.CanZero = GetMyBool(MyA.GV(VCB.sZero), true);
                    break;
                case "ctNumBoxEx": tmpMyVal.ColumnType = MyColumnTypes.ctNumBoxEx;
                    break;
                case "ctComboBox": tmpMyVal.ColumnType = MyColumnTypes.ctComboBox;
                    try
                    {
                        string ComboType = MyA.GV(VCB.sComboType);
                        switch (ComboType)
                        {
                            // Items are "mean=display" pairs separated by ';', e.g. "1=Yes;2=No"
                            // gives rows (Yes, 1) and (No, 2); the Display column gets the text
                            // after '=' and the Mean column the text before it.
                            case "ComboItems":
                                tmpMyVal.ComboType = RowEditComboBoxType.ComboItems;
                                tmpMyVal.DisplayColumn = "Display";
                                tmpMyVal.MeanColumn = "Mean";
                                tmpMyVal.ItemsTable = new DataTable("ItemsTable");
                                DataColumn _dc1 = new DataColumn(tmpMyVal.DisplayColumn, typeof(string));
                                DataColumn _dc2 = new DataColumn(tmpMyVal.MeanColumn, typeof(string));
                                DataColumn _dc3 = new DataColumn("unact", typeof(object));
                                tmpMyVal.ItemsTable.Columns.Add(_dc1);
                                tmpMyVal.ItemsTable.Columns.Add(_dc2);
                                tmpMyVal.ItemsTable.Columns.Add(_dc3);
                                string[] _Items = MyA.GV(VCB.sItems).Split(';');
                                for (int i = 0; i < _Items.Length; i++)
                                {
                                    ArrayList _unact = new ArrayList();
                                    string _SearchString = "unactivate[";
                                    string _work = _Items[i].ToLower();
                                    // An item may embed "unactivate[a,b]" in any letter case; the
                                    // lower-cased list goes into the row's third column and the
                                    // bracketed part is cut out, e.g. "2=No unactivate[x,y]"
                                    // yields display "No", mean "2" and list ["x", "y"]. Positions
                                    // are found in the lower-cased copy and removed from the
                                    // original at the same indices.
                                    if (_work.Contains(_SearchString))
                                    {
                                        int _unact_Start = _work.IndexOf(_SearchString);
                                        int _unact_endIndex = _work.IndexOf("]", _unact_Start);
                                        if (_unact_endIndex < 0) throw new Exception("Ошибка! Неверынй синтаксис выражения UnActivate!");
                                        string[] Unact = _work.Substring(_unact_Start + _SearchString.Length, (_unact_endIndex - _unact_Start - _SearchString.Length)).Split(',');
                                        foreach (string s in Unact)
                                        {
                                            _unact.Add(s.ToLower());
                                        }
                                        _Items[i] = _Items[i].Remove(_unact_Start, _unact_endIndex - _unact_Start + 1);
                                    }
                                    string[] _MeanItem = _Items[i].Split('=');
                                    // An item without '=' throws on the second part; like the
                                    // missing bracket, it is caught below, a message box is shown
                                    // and the element is still added with the rows built so far.
                                    tmpMyVal.ItemsTable.Rows.Add(new object[] { _MeanItem[1].Trim(), _MeanItem[0].Trim(), _unact });
                                }
                                break;
                            // ComboQuery and ComboDelayed read the same four attributes and differ
                            // only in the ComboType recorded.
                            case "ComboQuery":
                                tmpMyVal.ComboType = RowEditComboBoxType.ComboQuery;
                                tmpMyVal.ComboQuery = MyA.GV(VCB.sComboQuery);
                                tmpMyVal.DisplayColumn = MyA.GV(VCB.sDisplayColumn);
                                tmpMyVal.MeanColumn = MyA.GV(VCB.sMeanColumn);
                                tmpMyVal.PreSearch = GetMyBool(MyA.GV(VCB.sPreSearch), false);
                                break;
                            case "ComboDelayed":
                                //Источник данных к комбобоксу
                                tmpMyVal.ComboType = RowEditComboBoxType.ComboDelayed;
                                tmpMyVal.ComboQuery = MyA.GV(VCB.sComboQuery);
                                tmpMyVal.DisplayColumn = MyA.GV(VCB.sDisplayColumn);
                                tmpMyVal.MeanColumn = MyA.GV(VCB.sMeanColumn);
                                tmpMyVal.PreSearch = GetMyBool(MyA.GV(VCB.sPreSearch), false);
                                break;
                            // Any other combo-type value leaves the combo source unset.
                            default:
                                break;
                        }
                    }
                    catch (Exception) { MessageBox.Show(GlobSet.CMFC.TheForm, "Ошибка обработки XML файла... ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                    break;
                case "ctDateBox": tmpMyVal.ColumnType = MyColumnTypes.ctDateBox;
                    break;
                case "ctDateTimeBox": tmpMyVal.ColumnType = MyColumnTypes.ctDateTimeBox; tmpMyVal.TextMask = GetMyString(MyA.GV(VCB.sTextMask), "");
                    break;
                case "ctTimeBox": tmpMyVal.ColumnType = MyColumnTypes.ctTimeBox; tmpMyVal.TextMask = GetMyString(MyA.GV(VCB.sTextMask), "");
                    break;
                case "ctUnsizeTimeBox": tmpMyVal.ColumnType = MyColumnTypes.ctUnsizeTimeBox;
                    break;
                case "ctPriceBox": tmpMyVal.ColumnType = MyColumnTypes.ctPriceBox;
                    break;
                case "ctCoordinates": tmpMyVal.ColumnType = MyColumnTypes.ctCoordinates; tmpMyVal.TextMask = GetMyString(MyA.GV(VCB.sTextMask), "");
                    break;
                case "ctSelectionBox": tmpMyVal.ColumnType = MyColumnTypes.ctSelectionBox;
                    tmpMyVal.SelectionAliase = MyA.GV(VCB.sSelectionAliase);
                    tmpMyVal.MeanColumn = MyA.GV(VCB.sMeanColumn);
                    tmpMyVal.DisplayColumn = MyA.GV(VCB.sDisplayColumn);
                    //Внешний WHERE.
                    tmpMyVal.SelectionFilter = MyA.GV(VCB.sSelectionFilter);
                    tmpMyVal.function = MyA.GV(VCB.sfunction);
                    break;
                case "ctIconBox": tmpMyVal.ColumnType = MyColumnTypes.ctIconBox;
                    break;
                case "ctFileBox": tmpMyVal.ColumnType = MyColumnTypes.ctFile;
                    break;
                case "ReqType": tmpMyVal.ColumnType = MyColumnTypes.ctUndef;
                    // The default of 255 applies only when GV gives an empty string; a null result
                    // passes through GetMyString as null.
                    tmpMyVal.MaxChar = GetMyString(MyA.GV(VCB.sMaxChar), 255);
                    break;
                default: break;
            }
            // systemValue keeps the value attribute verbatim, including expressions that contain
            // GetSetting or GetParent.
            tmpMyVal.systemValue = MyA.GV(VCB.sValue);//Запись значения из XML без дополнительных функций.
            if ((tmpMyVal.systemValue != null) && (tmpMyVal.systemValue.ToString().IndexOf("GetSetting") == -1
                && tmpMyVal.systemValue.ToString().IndexOf("GetParent") == -1))
            {
                tmpMyVal.defVal = tmpMyVal.systemValue;
            }
            tmpMyVal.Temp = GetMyBool(MyA.GV(VCB.sTemp), false);
            // Union members take caption and hint from the union parent that ParseUnion has
            // already added; their Show and Edit are reassigned below by the Edit attribute and
            // the union check.
            if (!string.IsNullOrEmpty(UnionName))
            {
                tmpMyVal.Show = false;
                tmpMyVal.Edit = true;
                tmpMyVal.Caption = VC.ByName(UnionName).Caption; tmpMyVal.Hint = VC.ByName(UnionName).Hint;
            }
            else
            {
                tmpMyVal.Caption = MyA.GV(VCB.sCaption); tmpMyVal.Hint = MyA.GV(VCB.sHint);
                tmpObj = MyA.GV(VCB.sShow);
                if (tmpObj != null) tmpMyVal.Show = GetMyBool(tmpObj.ToString(), true); else tmpMyVal.Show = null;
            }
            tmpMyVal.Width = GetMyInt(MyA.GV(VCB.sWidth), 50);
            // Edit, ShowInEditCard and Key all default to false when absent or unparsable.
            tmpMyVal.Edit = GetMyBool(MyA.GV(VCB.sEdit), false);
            tmpMyVal.ShowInEditCard = GetMyBool(MyA.GV(VCB.sShowInEditCard), false);
            tmpMyVal.Key = GetMyBool(MyA.GV(VCB.sKey), false);
            tmpObj = MyA.GV(VCB.sdefVal);//Значение по умолчанию.
            // defVal ends as the string form of systemValue, or null when there is no value
            // attribute.
            tmpObj = tmpMyVal.systemValue;
            if (tmpObj != null)
                tmpMyVal.defVal = tmpObj.ToString();
            else
                tmpMyVal.defVal = null;
            // Any element parsed inside a union ends with Show null.
            if (UnionName != null) tmpMyVal.Show = null;
            // Only "true" or "false" in any letter case are stored, normalized to lower case;
            // other values leave IsRequiredColor unset here.
            if(MyA.GV(VCB.IsRequiredColor)!= null)
            {
                switch (MyA.GV(VCB.IsRequiredColor).ToLower())
                {
                    case "true":
                        tmpMyVal.IsRequiredColor = "true";
                        break;
                    case "false":
                        tmpMyVal.IsRequiredColor = "false";
                        break;
                    default:
                        break;
                }
            }
            // Entries made here are never union parents; those come only from ParseUnion.
            tmpMyVal.IsUnionParent = false;
            VC.AddMyVal(tmpMyVal);

        }
        /// <summary>
        /// Сохранить ширину полей
        /// </summary>
        /// <param name="NeedAliaseName">Имя таблицы (просто информация)</param>
        /// <param name="vCollection">Коллекция значений из кторых берем инфу для записи</param>
        /// <param name="Columns">Коллекция колонок гриды из кторых берем инфу для записи</param>
        /// <param name="iHeight">Высота грида</param>
        public void SaveValCollectionWidths(string NeedAliaseName, MyValCollection vCollection, DataGridViewColumnCollection Columns, int iHeight)
        {
            // Only the first table with the matching alias is updated, because the loop breaks
            // after it.
            if (!this.ready || NeedAliaseName == null) return;

            if (dXML != null)
            {
                XmlNodeList ParentList = dXML.GetElementsByTagName(VCB.sTable);
                int count = ParentList.Count;
                for (int i = 0; i < count; i++)
                {
                    if (ParentList[i].Attributes[VCB.sTableAliase].Value.ToLower() == NeedAliaseName.ToLower())
                    {
                        foreach (DataGridViewColumn col in Columns)
                        {
                            // Grid display positions become OrderNum, matched by upper-cased
                            // DataPropertyName, so a column dragged to display index 0 is saved
                            // with order 0; columns the collection does not know are skipped.
                            if (vCollection.ContainsElement(col.DataPropertyName.ToUpper()))
                                vCollection.ByName(col.DataPropertyName.ToUpper()).OrderNum = col.DisplayIndex;
                        }
                        //Запись XML размера формы
                        try
                        {
                            // The main size is rewritten as "width;height" only when the attribute
                            // already exists, while the grid height is always written and its
                            // attribute created if needed; errors in either are ignored.
                            if (ParentList[i].Attributes[VCB.sMainSize] != null)
                            {
                                ParentList[i].Attributes[VCB.sMainSize].Value = Convert.ToString(vCollection.MainSize.Width) + ";" + Convert.ToString(vCollection.MainSize.Height);
                            }
                            setAttribut(ParentList[i], VCB.sHeight, iHeight);
                        }
                        catch (Exception) { }
                        // Only direct children of the table are walked; members of Group and Page
                        // containers one level down are handled in their cases, and deeper nesting
                        // is not reached.
                        foreach (XmlNode atrCol in ParentList[i].ChildNodes)
                        {
                            switch (atrCol.Name)
                            {
                                case "Union":
                                    // Работа с ветвью Union: порядок колонки и параметры вложенных элементов
                                    if (vCollection.htUnions.ContainsKey(atrCol.Attributes[VCB.sName]))
                                    {
                                        object getValue = vCollection.htUnions[atrCol.Attributes[VCB.sOrederNum].Value];
                                        setAttribut(atrCol, VCB.sOrederNum, getValue);
                                        foreach (XmlNode HiddenElement in atrCol)
                                        {
                                            PrepElement(HiddenElement, vCollection);
                                        }
                                    }
                                    break;
                                case "Group": // Перехват, когда группа пошла
                                    try
                                    {
                                        // Group members need a name attribute and a known entry;
                                        // any exception inside is swallowed, so the remaining
                                        // top-level nodes are still saved.
                                        foreach (XmlNode atrColGroup in atrCol)
                                        {
                                            if (atrColGroup.Attributes != null && atrColGroup.Attributes[VCB.sName] != null && atrColGroup.Attributes[VCB.sName].Value != null)
                                            {
                                                if (vCollection.ByName(atrColGroup.Attributes[VCB.sName].Value) != null)
                                                {
                                                    setAttribut(atrColGroup, VCB.sOrederNum,
                                                        vCollection.ByName(atrColGroup.Attributes[VCB.sName].Value).OrderNum);
                                                    PrepElement(atrColGroup, vCollection);
                                                }
                                            }
                                        }
                                    }
                                    catch { }
                                    break;
                                case "Page": // Перехват, когда страница пошла
                                    // Page members are read without null checks, so each must have
                                    // a name attribute whose entry exists in the collection.
                                    foreach (XmlNode atrColGroup in atrCol)
                                    {
                                        //атрибуты Page есть всегда
                                        setAttribut(atrColGroup, VCB.sOrederNum,
                                            vCollection.ByName(atrColGroup.Attributes[VCB.sName].Value).OrderNum);
                                        PrepElement(atrColGroup, vCollection);
                                    }
                                    break;
                                // NewPage markers and comments carry nothing to save.
                                case "NewPage":
                                    break;
                                case "#comment":
                                    break;
                                default:
                                    // Plain columns at table level get their order, width and show
                                    // written back when their name is in the collection.
                                    if (atrCol.Attributes != null && vCollection.ByName(atrCol.Attributes[VCB.sName].Value) != null)
                                    {
                                        setAttribut(atrCol, VCB.sOrederNum, vCollection.ByName(atrCol.Attributes[VCB.sName].Value).OrderNum);
                                        PrepElement(atrCol, vCollection);
                                    }
                                    break;
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Подготовка данных
        /// </summary>
        /// <param name="CNode">Нода XML</param>
        /// <param name="CCollection">Коллекция значений поля</param>
        private void PrepElement(XmlNode CNode, MyValCollection CCollection)
        {
            // Group nodes are skipped; for other nodes width is always written and Show only when
            // it is not null, so a null Show leaves an existing show attribute untouched. Booleans
            // are written as "True" or "False", which GetMyBool reads back.
            if (CNode.Name != VCB.sGroup)
            {
                if (CNode != null && CNode.Attributes != null && VCB.sName != null && CNode.Attributes[VCB.sName] != null)
                {
                    string _s = CNode.Attributes[VCB.sName].Value;
                    if (_s != null && CCollection.ByName(_s) != null)
                    {
                        object tmpShow = CCollection.ByName(_s).Show;
                        setAttribut(CNode, VCB.sWidth, CCollection.ByName(_s).Width);
                        if (tmpShow != null)
                        {
                            setAttribut(CNode, VCB.sShow, (bool)tmpShow);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Creates the attribute when missing, then writes Convert.ToString of the value, which
        /// turns null into an empty string; the node must be an element, since Attributes is null
        /// for other node types.
        /// </summary>
        private void setAttribut(XmlNode childer, string valName, object value)
        {
            if (childer.Attributes[valName] == null)
            {
                XmlAttribute T = dXML.CreateAttribute(valName);
                childer.Attributes.Append(T);
            }
            childer.Attributes[valName].Value = Convert.ToString(value);
        }

        /// <summary>
        /// Получить строку подключения  к Базе
        /// </summary>
        /// <param name="NeedAliaseName">Имя Aliase ресурса к коорому нужно подключиться (секция в XML)</param>
        public string GetQurey(string NeedAliaseName)
        {
            // Returns the fill-query attribute of the matching table, or null when the alias is
            // unknown or the attribute is missing.
            return getValbyName(NeedAliaseName, VCB.sFillQuery);
        }
        /// <summary>
        /// Получить главный размер формы
        /// </summary>
        /// <param name="NeedAliaseName">Имя Aliase ресурса к коорому нужно подключиться (секция в XML)</param>
        public Size GetMainSize(string NeedAliaseName)
        {
            // The alias is compared case-sensitively here, unlike the other lookups; "640;480"
            // gives 640 by 480, while "640" throws, is ignored and falls through to the next
            // matching table or the 200 by 200 default.
            if (!this.ready) return new Size(200, 200);

            XmlNodeList ParentList = this.dXML.GetElementsByTagName(VCB.sTable);

            for (int i = 0; i < ParentList.Count; i++)
            {
                if (ParentList[i].Attributes[VCB.sTableAliase].Value == NeedAliaseName)
                {
                    try
                    {
                        if (ParentList[i].Attributes[VCB.sMainSize] != null)
                        {
                            string[] SS = ParentList[i].Attributes[VCB.sMainSize].Value.Split(';');
                            return new Size(Convert.ToInt32(SS[0]), Convert.ToInt32(SS[1]));
                        }
                    }
                    catch (Exception)
                    { }
                }
            }
            return new Size(200, 200);
        }

        /// <summary>
        /// Thin wrappers over getValbyName, each returning one raw attribute string of the first
        /// matching table; GetTableHeight returns the height text that SaveValCollectionWidths
        /// writes, unparsed.
        /// </summary>
        public string GetParentAliaseName(string NeedAliaseName)
        {
            return getValbyName(NeedAliaseName, VCB.sParentAliaseName);
        }
        public string GetFilterFormName(string NeedAliaseName)
        {
            return getValbyName(NeedAliaseName, VCB.sFilterFormName);
        }
        public string GetTableHeight(string NeedAliaseName)
        {
            return getValbyName(NeedAliaseName, VCB.sHeight);
        }
        /// <summary>
        /// Получить заголовок таблицы
        /// </summary>
        /// <param name="NeedAliaseName">Имя Aliase ресурса к коорому нужно подключиться (секция в XML)</param>
        public string GetTableCaption(string NeedAliaseName)
        {
            return getValbyName(NeedAliaseName, VCB.sTableCaption);
        }

        /// <summary>
        /// Получить функцию 
        /// </summary>
        /// <param name="NeedAliaseName">Имя Aliase ресурса к коорому нужно подключиться (секция в XML)</param>
        /// <param name="func_name">Название функции</param>
        public string getTableAction(string NeedAliaseName, string func_name)
        {
            // func_name is used directly as the attribute name on the Table element.
            return getValbyName(NeedAliaseName, func_name);
        }

        /// <summary>
        /// Получить колонку TableName из XML документа
        /// </summary>
        /// <param name="NeedAliaseName">Имя Aliase ресурса к коорому нужно подключиться (секция в XML)</param>
        public string GetTableName(string NeedAliaseName)
        {
            return getValbyName(NeedAliaseName, VCB.sName);
        }
        /// <summary>
        /// Получить значения аттрибута Aliase TableTag в xml файле
        /// </summary>
        /// <param name="Aliase">Имя  ресурса</param>
        /// <param name="Name">Аттрибут тега Table</param>
        /// <returns></returns>
        public string GetTableParameter(string Aliase, string Name)
        {
            return getValbyName(Aliase, Name);
        }
        private string getValbyName(string NeedAliaseName, string Name)
        {
            // Returns the named attribute of the first Table whose alias equals NeedAliaseName
            // ignoring case; later tables with the same alias are never consulted, and a missing
            // attribute gives null.
            if (!this.ready || NeedAliaseName == null) return null;

            XmlNodeList ParentList = this.dXML.GetElementsByTagName(VCB.sTable);
            int count = ParentList.Count;//Защита от слишком глубокого использования получения колличество элементов.
            for (int i = 0; i < count; i++)
            {
                if (ParentList[i].Attributes[VCB.sTableAliase].Value.ToLower() == NeedAliaseName.ToLower())
                {
                    try
                    {
                        if (ParentList[i].Attributes[Name] != null)
                        {
                            return ParentList[i].Attributes[Name].Value;
                        }
                        return null;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Получает узел
        /// </summary>
        /// <param name="NeedAliaseName"></param>
        /// <returns></returns>
        public XmlNode GetAliaseNode(string NeedAliaseName)
        {
            // Returns the live node from dXML, so edits made through it change the document this
            // instance later reads and saves.
            if (!this.ready || NeedAliaseName == null) return null;

            XmlNodeList ParentList = this.dXML.GetElementsByTagName(VCB.sTable);
            int count = ParentList.Count;//Защита от слишком глубокого использования получения колличество элементов.
            for (int i = 0; i < count; i++)
            {
                if (ParentList[i].Attributes[VCB.sTableAliase].Value.ToLower() == NeedAliaseName.ToLower())
                {
                    return ParentList[i];
                }
            }
            return null;
        }

        public string[] GetAlisasesForTableName(string cTableName)
        {
            // Collects the alias of every Table whose name matches ignoring case, in document
            // order; tables without a name attribute are skipped.
            if (!this.ready || cTableName == null) return new string[0];
            ArrayList retVal = new ArrayList();
            string _t = cTableName.ToLower();
            XmlNodeList ParentList = this.dXML.GetElementsByTagName(VCB.sTable);
            int count = ParentList.Count;//Защита от слишком глубокого использования получения колличество элементов.
            for (int i = 0; i < count; i++)
            {
                if (ParentList[i].Attributes[VCB.sName] != null && ParentList[i].Attributes[VCB.sName].Value.ToLower() == _t)
                {
                    retVal.Add(ParentList[i].Attributes[VCB.sTableAliase].Value);
                }
            }
            return (string[])retVal.ToArray(typeof(string));
        }

        public static string[] GetXMLNamesWithAliase(string Aliase)
        {
            // Scans the XMLS folder under the application's startup path and returns an empty
            // array when it does not exist.
            if (Directory.Exists(Application.StartupPath + "\\XMLS"))
            {
                DirectoryInfo Info = new DirectoryInfo(Application.StartupPath + "\\XMLS");
                FileInfo[] Files = Info.GetFiles("*Tables*.xml");
                ArrayList retVal = new ArrayList();
                foreach (FileInfo file in Files)
                {
                    // The file pattern is usually matched without regard to case on Windows, but
                    // this check is case-sensitive, so a file such as "mytables.xml" is found yet
                    // skipped.
                    if (file.Name.Contains("Tables"))
                    {
                        // Each file is loaded through GetInstance and stays cached; its base name
                        // is returned when that document defines a table name for Aliase.
                        if (!string.IsNullOrEmpty(XMLTableParser.GetInstance(Path.GetFileNameWithoutExtension(file.Name)).GetTableName(Aliase)))
                        {
                            retVal.Add(Path.GetFileNameWithoutExtension(file.Name));
                        }
                    }
                }
                return (string[])retVal.ToArray(typeof(string));
            }
            return new string[0];
        }

        public string[] GetChildsForAlias(string cAliase)
        {
            // Returns the aliases of tables whose parent alias equals cAliase ignoring case, in
            // document order; tables missing either attribute are skipped.
            if (!this.ready || cAliase == null) return new string[0];
            ArrayList retVal = new ArrayList();
            cAliase = cAliase.ToLower();
            XmlNodeList ParentList = this.dXML.GetElementsByTagName(VCB.sTable);
            int count = ParentList.Count;//Защита от слишком глубокого использования получения колличество элементов.
            for (int i = 0; i < count; i++)
            {
                if (ParentList[i].Attributes[VCB.sTableAliase] != null && ParentList[i].Attributes[VCB.sParentAliaseName] != null && ParentList[i].Attributes[VCB.sParentAliaseName].Value.ToLower() == cAliase)
                {
                    retVal.Add(ParentList[i].Attributes[VCB.sTableAliase].Value);
                }
            }
            return (string[])retVal.ToArray(typeof(string));
        }
        #endregion
    }
}
