/*
 * Builds a display tree of logged data changes from rows of the _Journal table. LoadByID finds one
 * journal row, resolves the table's XML parser and decodes the record's key values. It then
 * attaches the item either to a parent found through OnFindItemRequested or under a chain of
 * placeholder items built by LoadFake, and recursively adds child entries of linked tables. For
 * Data.Edit rows it also turns _JournalRecDiff rows into paired old/new MyVal fields. One AllIDs
 * collection is shared by the whole pass, and every load removes its id; the static AliaseList and
 * RecordDifferences caches serve that pass and are released once only one pending id remains.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using System.Text;
using System.IO;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using Common.Dumper;
using Common.AccessManage;

using DataBaseSQLite;
using Sets;
using Common.Filter.FilterElements;
using Interfaces;
using Common.MyXML;
using Common.Logging;

using System.Runtime.Serialization.Formatters.Binary;

namespace Common.Logging.RecDiffLog
{
    public class RecItemData
    {
        public int CounterID=-1;
        /// <summary>
        /// LogID receives the journal row id and cID the changed record's id at the end of a load.
        /// TableName is the resolved table alias. A null cID marks an item whose load failed or
        /// that only forwarded its entry to another item.
        /// </summary>
        public string LogID, cID, TableName;

        /// <summary>
        /// Derived from cJournalTemplate: Data.Edit gives Modify, Data.Add gives Insert and
        /// Data.Del gives Delete; placeholder items are always Modify. FindItem matches on this
        /// value together with cID.
        /// </summary>
        public CommonEnums.RowEditorState EditType;
        /// <summary>
        /// MinValue means "no date yet"; the AddChild overloads rely on it to take the first
        /// child's date for placeholder items.
        /// </summary>
        private DateTime _ChangesDate = DateTime.MinValue;

        public string UserChangerFIO;

        public RecItemDisplayStatus DisplayStatus=new RecItemDisplayStatus();
        /// <summary>
        /// Child items appended by the AddChild overloads; FindItem walks this collection depth
        /// first.
        /// </summary>
        public Collection<RecItemData> Childs = new Collection<RecItemData>();

        /// <summary>
        /// Distinct lower-cased aliases of every journal row in AllIDs, queried once per load pass
        /// and used to drop child tables that have no logged entries.
        /// </summary>
        static MyDataTable AliaseList = null;
        static MyDataTable RecordDifferences = null;
        /// <summary>
        /// Maps a table alias to its XMLTableParser. Backslash-qualified aliases are stored under
        /// their short part. Nothing in this class clears the map.
        /// </summary>
        private static Hashtable AliaseToParser = new Hashtable();
        /// <summary>
        /// Cache keyed by "Parent_Child" holding the two link-column collections returned by
        /// GetLikningFileds; tables that are not linked are not cached.
        /// </summary>
        private static HashTableTypedDouble<string, StringCollection[]> TableLinkings = 
            new HashTableTypedDouble<string, StringCollection[]>();
        /// <summary>
        /// Per-table list of the MyVal fields that GetDescription prints, computed on the first
        /// request for each table.
        /// </summary>
        private static HashTableTypedDouble<string, Collection<MyVal>> 
            HashTableKeyMyVals = new HashTableTypedDouble<string, Collection<MyVal>>();

        private RecordLogSession LogSession;
        /// <summary>
        /// isFake becomes true only in LoadFake. _isDeleteAllowed turns false when the record no
        /// longer exists in its table, or when a placeholder's keys had to be taken from the
        /// journal.
        /// </summary>
        private bool isFake, _isDeleteAllowed = true;

        //это хеш таблица значений ключей записи
        private Hashtable KeyValuesHash;
        /// <summary>
        /// Key values decoded from the journal message (or rebuilt by LoadFake); GetDescription and
        /// PrepareComboSql read them.
        /// </summary>
        public Hashtable KeysHash { get { return KeyValuesHash; } }

        //диплей свойства
        public string TableCaption, Description, Operator;

        public bool IsDeleteAllowed { get { return _isDeleteAllowed; } }

        public DateTime ChangesDate { get { return _ChangesDate; } set{ _ChangesDate = value;} }

        /// <summary>
        /// таблица изменений которые мы показываем;
        /// </summary>
        public MyValCollection ChangeVals;


        /// <summary>
        /// Receives the table name and key hash and returns the display text. A null result or an
        /// exception makes GetDescription fall back to its built-in format.
        /// </summary>
        public event SimpleRetTemplate2<string, string, Hashtable> OnFormatDescription;
        /// <summary>
        /// Receives a record id, a table and a state and returns a matching item already in the
        /// tree, or null. Every child and placeholder created here is subscribed to the same
        /// handlers.
        /// </summary>
        public event SimpleRetTemplate3<RecItemData, string, string, CommonEnums.RowEditorState> OnFindItemRequested;

        /// <summary>
        /// Builds this item from the journal row with the given id in ActionRows. If the row has a
        /// parent table but no parent item, the item either joins a logged parent or builds a chain
        /// of placeholder parents, and this instance becomes the top of that chain. Any exception
        /// ends loading: the entry is taken out of AllIDs, cID is left null and the error is logged.
        /// </summary>
        public void LoadByID(string id, StringCollection AllIDs, RecItemData RecParent, DataRow[] ActionRows)
        {
            // Every failure inside this block, including a missing row, ends in the catch below.
            try
            {
                DataRow CurRow = null;
                // Linear search by id text. When nothing matches, CurRow stays null, the body is
                // skipped, and reading cID at the end throws, so the catch path removes the id.
                foreach (DataRow drow in ActionRows)
                {
                    if (drow["id"].ToString() == id) { CurRow = drow; break; }
                }

                if (CurRow != null)
                {
                    string ChildEditedTable = null;
                    // With a message type, the table name comes from _MessageType.cTable through
                    // the cached query; otherwise the alias itself is the table name. A null query
                    // result leaves ChildEditedTable null.
                    if (!string.IsNullOrEmpty(CurRow["nMessageType"].ToString()))
                    {
                        DataBaseSQLite.MyDataTable messageTytable = VDB.SQLCacheExec("select cTable from _MessageType where id='" +
                            EscapeSqlString(CurRow["nMessageType"].ToString()) + "'");
                        if (messageTytable != null)
                            ChildEditedTable = messageTytable.GC(0, 0).ToString();
                    }
                    else
                        ChildEditedTable = CurRow["cTableAliase"].ToString();

                    XMLTableParser LocInstance = null;
                    // An alias such as "Folder\Orders" picks the parser named by the part before
                    // the last backslash. The part after it ("Orders") is cached as the key.
                    if (CurRow["cTableAliase"].ToString().Contains(@"\"))
                    {
                        string sAlias = CurRow["cTableAliase"].ToString();
                        LocInstance = XMLTableParser.GetInstance(sAlias.Substring(0, sAlias.LastIndexOf('\\')));

                        sAlias = sAlias.Substring(sAlias.LastIndexOf('\\') + 1);

                        AliaseToParser[sAlias] = LocInstance;
                    }
                    else
                        if (AliaseToParser[CurRow["cTableAliase"]] == null)
                        {
                            string[] AliasCollection = XMLTableParser.GetXMLNamesWithAliase(Convert.ToString(CurRow["cTableAliase"]));
                            if (AliasCollection.Length > 0)
                                LocInstance = XMLTableParser.GetInstance(AliasCollection[0]);
                            else
                                LocInstance = XMLTableParser.GetInstance();

                            AliaseToParser[CurRow["cTableAliase"]] = LocInstance;
                        }
                        else
                            LocInstance = AliaseToParser[CurRow["cTableAliase"]] as XMLTableParser;

                    //опредеялем родительский алиас
                    string ParentTable = LocInstance.GetParentAliaseName(ChildEditedTable);
                    // Key values of the changed record, decoded from cMsg with ChildEditedTable's
                    // layout; the parent reference column is looked up in this hash below.
                    Hashtable ht = LogSystem.DecodeKeyValuesFromLogString(ChildEditedTable, CurRow["cMsg"].ToString());

                    // EditType is set here, ahead of the parent search, because FindParent below
                    // chooses the state to search by from it; it is assigned again after the
                    // differences are loaded.
                    if (CurRow["cJournalTemplate"].ToString() == "Data.Edit")
                        this.EditType = CommonEnums.RowEditorState.Modify;
                    else
                        if (CurRow["cJournalTemplate"].ToString() == "Data.Add")
                            this.EditType = CommonEnums.RowEditorState.Insert;
                        else
                            if (CurRow["cJournalTemplate"].ToString() == "Data.Del")
                                this.EditType = CommonEnums.RowEditorState.Delete;

                    //если не нашли в массиве - значит есть связи в таблице родительской- надо создать эту таблицу принудительно
                    if (RecParent == null && !string.IsNullOrEmpty(ParentTable))
                    {
                        Collection<StringCollection> arrays, arrays2;
                        // arrays and arrays2 follow strc's order. For child i, arrays[i][0] is the
                        // parent's link column and arrays2[i][0] is the child's referencing
                        // column, which is the key read from ht.
                        StringCollection strc = Dumper2.GetChildTables(ParentTable, out arrays, out arrays2);
                        int indexOfParent = -1;
                        for (int i = 0; i < strc.Count; i++)
                            if (strc[i].ToLower() == ChildEditedTable.ToLower())
                            {
                                indexOfParent = i;
                                break;
                            }

                        // Parent handling applies only when ParentTable lists this table as a
                        // child and the decoded keys carry a value for its referencing column.
                        if (indexOfParent >= 0 && ht[arrays2[indexOfParent][0]] != null)
                        {//если нашли родительскую ссылку - пробуем найти запись родительскую в лог-таблице
                            // Looks for journal entries of the parent record with the same
                            // template, for example a Data.Add of the parent for a Data.Add of the
                            // child.
                            MyDataTable parentReqTable = VDB.SQLExec(
                                "select J.id, J.cID from _Journal J where J.cID = '" + EscapeSqlString(ht[arrays2[indexOfParent][0]].ToString()) +
                                "' and cJournalTemplate = '" + EscapeSqlString(CurRow["cJournalTemplate"].ToString()) + "'");
                            if (parentReqTable != null && parentReqTable.Rows.Count > 0)
                            {
                                // When the parent's entry is still pending, this instance loads
                                // the parent instead, and the parent's child search below can then
                                // pick up the current entry. The current id stays in AllIDs here.
                                if (AllIDs.IndexOf(parentReqTable.GC(0, "id").ToString()) >= 0)
                                {//если нашли - добавляем к родительской записи
                                    LoadByID(parentReqTable.GC(0, "id").ToString(), AllIDs, null, ActionRows);
                                    return;
                                }

                                RecItemData parentItem = null;
                                // An inserted child is looked up under an inserted parent; edited
                                // and deleted children are both looked up under an edited parent.
                                if (this.EditType == CommonEnums.RowEditorState.Insert)
                                {
                                    parentItem = FindParent(parentReqTable.GC(0, "cID").ToString(), ParentTable,
                                        CommonEnums.RowEditorState.Insert);
                                }
                                else
                                    if (this.EditType == CommonEnums.RowEditorState.Modify)
                                        parentItem = FindParent(parentReqTable.GC(0, "cID").ToString(), ParentTable,
                                        CommonEnums.RowEditorState.Modify);
                                    else
                                        if (this.EditType == CommonEnums.RowEditorState.Delete)
                                            parentItem = FindParent(parentReqTable.GC(0, "cID").ToString(), ParentTable,
                                                CommonEnums.RowEditorState.Modify);

                                // A parent already in the tree receives the entry as a new child,
                                // and this instance is left without cID.
                                if (parentItem != null)
                                {//добавляем в родительский
                                    parentItem.AddChild(id, AllIDs, ActionRows);
                                    return;
                                }
                                else
                                {//если не нашли в родительском - добавляем в последний созданный, а если ничего не нашли - то в себя

                                    //строим цепочку поиска последнего не найденного по записи
                                    string parName = ParentTable;
                                    StringCollection stCol = new StringCollection();
                                    Collection<RecItemData> lastRec = new Collection<RecItemData>();

                                    stCol.Add(ParentTable);
                                    do
                                    {
                                        parName = LocInstance.GetParentAliaseName(parName);
                                        stCol.Add(parName);
                                    } while (!string.IsNullOrEmpty(parName));

                                    stCol.Insert(0, ChildEditedTable);
                                    stCol.RemoveAt(stCol.Count - 1);


                                    // Starts from the parent record id found in the journal; each
                                    // step of the loop below moves NextId one level up through
                                    // FindParent.
                                    string NextId = parentReqTable.GC(0, "cID").ToString();

                                    RecItemData fakeAdd = null;
                                    // Creates placeholders for the middle tables only (P in the
                                    // example); the top table is loaded into this instance after
                                    // the loop, and the real entry is loaded next.
                                    for (int i = 1; i < stCol.Count - 1; i++)
                                    {
                                        fakeAdd = new RecItemData();
                                        fakeAdd.OnFormatDescription += OnFormatDescription;
                                        fakeAdd.OnFindItemRequested += OnFindItemRequested;
                                        fakeAdd.LoadFake(stCol[i], NextId, CurRow["cUserID"].ToString());
                                        NextId = FindParent(NextId, stCol[i], stCol[i + 1]);
                                        lastRec.Add(fakeAdd);
                                    }

                                    fakeAdd = new RecItemData();
                                    fakeAdd.OnFormatDescription += OnFormatDescription;
                                    fakeAdd.OnFindItemRequested += OnFindItemRequested;
                                    // The real entry gets the nearest placeholder as its parent,
                                    // or this instance when there is no middle level. In the
                                    // example, [C, P] has no middle and uses this.
                                    if (lastRec.Count > 0)
                                        fakeAdd.LoadByID(id, AllIDs, lastRec[0], ActionRows);
                                    else
                                        fakeAdd.LoadByID(id, AllIDs, this, ActionRows);

                                    lastRec.Insert(0, fakeAdd);

                                    // This instance becomes the top placeholder (G in the
                                    // example), using the id that the loop walked up to.
                                    LoadFake(stCol[stCol.Count - 1], NextId, CurRow["cUserID"].ToString());

                                    fakeAdd = this;
                                    // Links are made from the top down: this→P, then P→C, giving
                                    // the order G→P→C. With [C, P] only this→C is linked.
                                    for (int i = stCol.Count - 2; i >= 0; i--)
                                    {
                                        fakeAdd.AddChild(lastRec[i]);
                                        fakeAdd = lastRec[i];
                                    }

                                    return;
                                }
                            }
                            else
                                //создаем фейковую запись
                                if (parentReqTable != null)
                                {
                                    // This branch takes the reference column matched for this table.
                                    RecItemData parentItem = FindParent(ht[arrays2[indexOfParent][0]].ToString(), ParentTable, this.EditType);

                                    if (parentItem != null)
                                    {
                                        parentItem.AddChild(id, AllIDs, ActionRows);
                                    }
                                    else
                                    {//если не нашли в родительском - добавляем в последний созданный, а если ничего не нашли - то в себя

                                        //строим цепочку поиска последнего не найденного по записи
                                        string parName = ParentTable;
                                        StringCollection stCol = new StringCollection();
                                        Collection<RecItemData> lastRec = new Collection<RecItemData>();

                                        stCol.Add(ParentTable);
                                        do
                                        {
                                            parName = LocInstance.GetParentAliaseName(parName);
                                            stCol.Add(parName);
                                        } while (!string.IsNullOrEmpty(parName));

                                        stCol.Insert(0, ChildEditedTable);
                                        stCol.RemoveAt(stCol.Count - 1);


                                        // Unlike the first branch, the starting parent id is read
                                        // through the live child row or its journal entry, not
                                        // taken from a parent journal row.
                                        string NextId = FindParent(CurRow["cID"].ToString(), ChildEditedTable, ParentTable);

                                        RecItemData fakeAdd = null;
                                        for (int i = 1; i < stCol.Count - 1; i++)
                                        {
                                            fakeAdd = new RecItemData();
                                            fakeAdd.OnFormatDescription += OnFormatDescription;
                                            fakeAdd.OnFindItemRequested += OnFindItemRequested;
                                            fakeAdd.LoadFake(stCol[i], NextId, CurRow["cUserID"].ToString());
                                            NextId = FindParent(NextId, stCol[i], stCol[i + 1]);
                                            lastRec.Add(fakeAdd);
                                        }

                                        fakeAdd = new RecItemData();
                                        fakeAdd.OnFormatDescription += OnFormatDescription;
                                        fakeAdd.OnFindItemRequested += OnFindItemRequested;
                                        if (lastRec.Count > 0)
                                            fakeAdd.LoadByID(id, AllIDs, lastRec[0], ActionRows);
                                        else
                                            fakeAdd.LoadByID(id, AllIDs, this, ActionRows);

                                        lastRec.Insert(0, fakeAdd);

                                        LoadFake(stCol[stCol.Count - 1], NextId, CurRow["cUserID"].ToString());

                                        fakeAdd = this;
                                        for (int i = stCol.Count - 2; i >= 0; i--)
                                        {
                                            fakeAdd.AddChild(lastRec[i]);
                                            fakeAdd = lastRec[i];
                                        }
                                    }

                                    // Whether attached to a found parent or wrapped in
                                    // placeholders, the entry is never loaded into this instance
                                    // on this path.
                                    return;

                                }
                        }
                    }

                    //Если по записи были сообщения в ObleNixLog - ищем дочерние изменения
                    if (CurRow["cJournalTemplate"].ToString() == "Data.Edit" || CurRow["cJournalTemplate"].ToString() == "Data.Add")
                    {
                        // Every child table of the edited table; the list is narrowed below to
                        // tables that appear in this pass.
                        StringCollection strc = Dumper2.GetChildTables(ChildEditedTable);

                        //сначла будем выбирать список использованных алиасов
                        if (AliaseList==null)
                            AliaseList = VDB.SQLExec(
                                "select distinct lower(cTableAliase) as cTableAliase from _Journal where id in (" +
                                VDB.GetCommaSeparated(AllIDs) + ")");

                        if (AliaseList != null)
                        {
                            string[] AliasesName = AliaseList.GetColumnStringValues("cTableAliase");

                            // Runs backwards so that RemoveAt does not shift unvisited entries;
                            // the comparison is in lower case because the query lower-cases
                            // aliases.
                            for (int i = strc.Count - 1; i >= 0; i--)
                            {
                                if (Array.IndexOf(AliasesName, strc[i].ToLower() ) == -1)
                                    strc.RemoveAt(i);
                            }
                        }

                        //ищем дочерние
                        if (strc.Count > 0)
                        {
                            for (int i = 0; i < strc.Count; i++)
                            {
                                // links[1][0] is the child's column that refers to this record.
                                StringCollection[] links = GetLikningFileds(ChildEditedTable, strc[i]);
                                string CurID = CurRow["cID"].ToString();
                                // Only entries still pending are returned, so entries already
                                // loaded earlier in the pass are not added twice.
                                MyDataTable childTable = VDB.SQLExec(
                                    "select * from _Journal where cJournalTemplate = '" + EscapeSqlString(CurRow["cJournalTemplate"].ToString()) +
                                    "' and cTableAliase = '" + EscapeSqlString(strc[i]) +
                                    "' and id in (" + VDB.GetCommaSeparated(AllIDs) + ")");

                                if (childTable != null)
                                {
                                    for (int j = 0; j < childTable.Rows.Count; j++)
                                    {
                                        // A child entry belongs to this record when its decoded
                                        // referencing column equals this record's cID. AddChild
                                        // loads it recursively, and that load removes its id from
                                        // AllIDs.
                                        if (Convert.ToString( LogSystem.DecodeKeyValuesFromLogString(strc[i],
                                            childTable.GC(j, "cMsg").ToString())[links[1][0]])
                                            == CurID)
                                        {
                                            AddChild(childTable.GC(j, "id").ToString(), AllIDs, ActionRows);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    this.TableCaption = LocInstance.GetTableCaption(ChildEditedTable);
                    // Deletion is offered only while the record still exists in its table; a
                    // failed query also gives false.
                    MyDataTable delTable = VDB.SQLExec("select id from " + ChildEditedTable + " where id = '" + EscapeSqlString(CurRow["cID"].ToString()) + "'");
                    _isDeleteAllowed = (delTable != null && delTable.Rows.Count > 0);
                    this.KeyValuesHash = ht;
                    this.ChangesDate = Convert.ToDateTime(CurRow["dDate"]);
                    this.UserChangerFIO = ObleNixUser.GetUserFIOByID(CurRow["cUserID"].ToString());
                    this.Operator = ObleNixUser.GetUserFIOByID(CurRow["cUserID"].ToString());

                    // Uses the OnFormatDescription handler when one is attached and returns text,
                    // otherwise the built-in key list.
                    string cDescription = GetDescription(ChildEditedTable, ht);
                    Description = cDescription;

                    this.TableName = ChildEditedTable;
                    this.cID = CurRow["cID"].ToString();

                    //загружаем дифференциалы записи, там где они есть
                    if (CurRow["cJournalTemplate"].ToString() == "Data.Edit")
                    {
                        // Loaded once per pass for all pending ids; each edit entry then selects
                        // its own rows by id_journal.
                        if (RecordDifferences == null)
                            RecordDifferences = VDB.SQLExec(
                             @"select _JournalRecDiff.*, C.name as ColumnName from _JournalRecDiff 
left join pragma_table_info((select cTableAliase from _Journal where id = id_journal)) C on nFieldID = C.cid + 1
where _JournalRecDiff.id_journal in (" + VDB.GetCommaSeparated(AllIDs) + ")");

                        DataRow[] Dffs = RecordDifferences.Select("id_journal = '" + id + "'");

                        if (Dffs != null && Dffs.Length > 0)
                        {
                            MyValCollection mvc_filldData = new MyValCollection(),
                                mvc_main = new MyValCollection();
                            MyDataGrid MainGrid = null;

                            // Fills the field descriptions for the full alias, including any
                            // backslash prefix, so names can be matched with ColumnName.
                            LocInstance.FillMyValCollection(CurRow["cTableAliase"].ToString(), mvc_filldData, ref MainGrid);

                            // The formatter makes two independent copies of each field: the field
                            // is serialized once and deserialized twice from the same stream
                            // position.
                            BinaryFormatter formatter = new BinaryFormatter();
                            MemoryStream ms = new MemoryStream();



                            for (int k = 0; k < Dffs.Length; k++)
                            {
                                string ColName = Dffs[k]["ColumnName"].ToString();

                                // Difference rows whose field number matched no column get no name
                                // and are skipped.
                                if(string.IsNullOrEmpty(ColName))
                                    continue;

                                MyVal mcm = mvc_filldData.ByName(ColName);
                                if (mcm != null)
                                {
                                    // Set on the source field before copying, so both copies start
                                    // on page 0.
                                    mcm.PageId = 0;
                                    long CurPosition = ms.Position;
                                    // The lookup table is detached before serializing, so it is
                                    // not written to the stream; both copies get the same table
                                    // back afterwards.
                                    DataTable mdt2 = mcm.ItemsTable;

                                    if (mcm.ItemsTable != null)
                                        mcm.ItemsTable = null;

                                    formatter.Serialize(ms, mcm);
                                    ms.Seek(CurPosition, SeekOrigin.Begin);
                                    MyVal mcm_Old = formatter.Deserialize(ms) as MyVal;

                                    ms.Seek(CurPosition, SeekOrigin.Begin);
                                    mcm = formatter.Deserialize(ms) as MyVal;

                                    mcm.ItemsTable = mcm_Old.ItemsTable = mdt2;

                                    // For a field inside a union, a caption suffix comes from the
                                    // union parent's Hint. The text after ':' is split on '/' and
                                    // '\', and each member takes Length/3 pieces. With six pieces
                                    // and the field as the second member, pieces 2 and 3 are
                                    // appended. Any error leaves the caption unchanged.
                                    if (!string.IsNullOrEmpty(mcm.UnionName))
                                    {
                                        try
                                        {
                                            ArrayList ar2 = new ArrayList();
                                            int Index = -1;
                                            for (int idx = 0; idx < mvc_filldData.Count; idx++)
                                            {
                                                MyVal mytemp = mvc_filldData.ByIndex(idx);
                                                if (mytemp.UnionName == mcm.UnionName && !mytemp.IsUnionParent)
                                                {
                                                    ar2.Add(mytemp);

                                                    if (mytemp.Name == mcm.Name)
                                                        Index = ar2.Count - 1;

                                                }
                                            }

                                            string[] arMask = mvc_filldData.ByName(mcm.UnionName).Hint.Substring(
                                                mvc_filldData.ByName(mcm.UnionName).Hint.IndexOf(':') + 1).Split('/', '\\');

                                            int count = arMask.Length / 3;
                                            string tmpStr = null;

                                            for (int idx = 0; idx < ar2.Count; idx++)
                                            {
                                                for (int l = 0; l < count; l++)
                                                    tmpStr += arMask[idx * count + l];

                                                if (Index == idx)
                                                {
                                                    mcm.Caption += tmpStr;
                                                    mcm_Old.Caption += tmpStr;
                                                    break;
                                                }
                                                else
                                                    tmpStr = null;
                                            }
                                            
                                        }
                                        catch
                                        { }
                                    }

                                    // The second copy is renamed so both fit in one collection,
                                    // and the pair forms a new union. A column "Price" yields
                                    // "Price_NewVal" and the union "Price_UNION".
                                    mcm_Old.Name += "_NewVal";
                                    ArrayList uArr = new ArrayList();
                                    uArr.Add(mcm);
                                    uArr.Add(mcm_Old);
                                    mcm.UnionName = mcm_Old.UnionName = mcm.Name + "_UNION";

                                    mvc_main.htUnions[mcm.UnionName] = uArr;

                                    string type1 = Dffs[k]["cOldValueType"].ToString();
                                    string type2 = Dffs[k]["cNewValueType"].ToString();

                                    // The first copy takes cOldValue and the renamed copy takes
                                    // cNewValue. An empty or DBNull type name leaves the value
                                    // that was copied from the field description.
                                    if(!string.IsNullOrEmpty(type1) && type1 != typeof(System.DBNull).ToString())
                                        mcm.Value = VDB.GetObject(Dffs[k]["cOldValue"].ToString(), System.Type.GetType(type1));

                                    if (!string.IsNullOrEmpty(type2) && type2 != typeof(System.DBNull).ToString())
                                        mcm_Old.Value = VDB.GetObject(Dffs[k]["cNewValue"].ToString(), System.Type.GetType(type2));

                                    mvc_main.AddMyVal(mcm);
                                    mvc_main.AddMyVal(mcm_Old);

                                    // Query-based combo boxes get their GetSetting and GetCurrent
                                    // placeholders filled from this record's keys, so the display
                                    // text of both values can be looked up.
                                    if (mcm.ColumnType == MyColumnTypes.ctComboBox && mcm.ComboType == RowEditComboBoxType.ComboQuery)
                                    {
                                        mcm.ComboQuery = PrepareComboSql(mcm.ComboQuery, ht);
                                        mcm_Old.ComboQuery = PrepareComboSql(mcm_Old.ComboQuery, ht);
                                    }
                                }
                            }

                            ms.Close();

                            this.ChangeVals = mvc_main;
                        }

                        this.EditType = CommonEnums.RowEditorState.Modify;

                        // On the last pending id the difference cache is dropped at once, so the
                        // next pass queries it again.
                        if (AllIDs.Count == 1 && RecordDifferences != null)
                        {
                            RecordDifferences.Dispose();
                            RecordDifferences = null;
                        }
                    }
                    else
                        if (CurRow["cJournalTemplate"].ToString() == "Data.Add")
                        {
                            this.EditType = CommonEnums.RowEditorState.Insert;
                        }
                        else
                            if (CurRow["cJournalTemplate"].ToString() == "Data.Del")
                            {
                                this.EditType = CommonEnums.RowEditorState.Delete;
                            }

                    // When this is the last ID still pending, the static caches are released (after
                    // its differences are read), so the next load queries fresh data.
                    if (AllIDs.Count == 1 && AliaseList != null)
                    {
                        if (RecordDifferences != null)
                        {
                            RecordDifferences.Dispose();
                            RecordDifferences = null;
                        }

                        if (AliaseList != null)
                        {
                            AliaseList.Dispose();
                            AliaseList = null;
                        }
                    }
                }

                // Both chain paths and the forwarding paths return before this point; in those
                // cases the id is removed by the nested load.
                AllIDs.Remove(id);

                LogID = id;
                this.cID = CurRow["cID"].ToString();
            }
            catch (Exception ex)
            {
                // An entry that fails to load is taken out of the set, so the list goes on to the
                // next one, and is left without cID, so it is not shown; the error is logged.
                AllIDs.Remove(id);
                cID = null;
                Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(ex);
            }
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal; "it's" becomes "it''s". Null
        /// stays null.
        /// </summary>
        private static string EscapeSqlString(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Fills placeholders in a combo query. Every GetSetting[...] is replaced by its quoted
        /// setting value, and GetSetting[ReqKey] becomes ''. Then every GetCurrent[...] is replaced
        /// by a key value from HashKeys.
        /// </summary>
        private string PrepareComboSql(string Query, Hashtable HashKeys)
        {
            string TempQuery = Query;
            int count = 0;
            int BegIndex = TempQuery.IndexOf("GetSetting[", StringComparison.CurrentCultureIgnoreCase);

            while (BegIndex != -1)
            {
                // count holds the index of the closing bracket, so the substring spans the whole
                // placeholder.
                count = TempQuery.IndexOf("]", BegIndex);
                string prRep = TempQuery.Substring(BegIndex, count - BegIndex + 1);
                string value = string.Empty;
                if (prRep == "GetSetting[ReqKey]")
                {
                    value = null;
                }
                else
                {
                    value = GlobSet.ParseGetSetting(prRep, CommonEnums.RowEditorState.View).ToString();
                }
                TempQuery = TempQuery.Remove(BegIndex, count - BegIndex + 1);
                // A null value concatenates as nothing, so GetSetting[ReqKey] becomes an empty
                // quoted literal.
                TempQuery = TempQuery.Insert(BegIndex, "'" + value + "'");
                BegIndex = TempQuery.IndexOf("GetSetting[");
            }
            int i, j;
            string GS = "GetCurrent[", GSEnd = "]";
            string GetQuery = TempQuery;
            string tempquery2 = TempQuery;
            int KeyCount = 0;
            // Counts markers by removing them from a copy one at a time; the count bounds the
            // replacement loop below.
            while (tempquery2.IndexOf(GS) != -1)
            {
                tempquery2 = tempquery2.Remove(tempquery2.IndexOf(GS), GS.Length);
                KeyCount++;
            }
            string[] strs = new string[KeyCount];
            int curN = 0;
            while (curN < KeyCount)
            {
                i = GetQuery.IndexOf(GS);
                if (i > 0)
                {
                    j = GetQuery.IndexOf(GSEnd, i, GetQuery.Length - i);
                    // 11 is the length of GS, so the substring is the text between the brackets.
                    strs[curN] = GetQuery.Substring(i + 11, j - i - 11);
                    GetQuery = GetQuery.Remove(i, j - i + 1);

                    string[] KeyValue = strs[curN].Split('|');

                    // "Key|Default" inserts the key's value, or the raw default when the key is
                    // missing. For example, GetCurrent[cOrg|0] with no cOrg becomes 0.
                    if (KeyValue.Length > 1)
                    {
                        if (HashKeys[KeyValue[0]] == null)
                        {
                            GetQuery = GetQuery.Insert(i, KeyValue[1]);
                        }
                        else
                        {
                            GetQuery = GetQuery.Insert(i, VDB.GetString(HashKeys[KeyValue[0]]));
                        }
                    }
                    else
                    {
                        // Without a default the key is matched ignoring case. When no key matches,
                        // the placeholder is removed and nothing is inserted.
                        if (HashKeys.Count > 0)
                            foreach (DictionaryEntry de1 in HashKeys)
                                if (de1.Key.ToString().ToLower() == KeyValue[0].ToLower())
                                {
                                    GetQuery = GetQuery.Insert(i, VDB.GetString( de1.Value));
                                    break;
                                }
                    }

                    curN++;
                }
            }
            return GetQuery;
        }

        /// <summary>
        /// Loads a child entry from the journal with this item as its parent and the same handlers.
        /// The child is appended even when its load failed and left cID null.
        /// </summary>
        public void AddChild(string id, StringCollection AllIDs, DataRow[] ActionRows)
        {
            RecItemData RecFound =new RecItemData(); 
            RecFound.OnFormatDescription += OnFormatDescription;
            RecFound.OnFindItemRequested += OnFindItemRequested;
            RecFound.LoadByID(id, AllIDs, this, ActionRows);

            Childs.Add(RecFound);

            //делаем выравнивание по времени родительских фейков
            if (isFake)
            {
                if (this.ChangesDate == DateTime.MinValue)
                {
                    this.ChangesDate = RecFound.ChangesDate;
                }
                else 
                    if (this.ChangesDate > RecFound.ChangesDate)
                    {
                        this.ChangesDate = RecFound.ChangesDate;
                    }
            }
        }

        /// <summary>
        /// Attaches an already loaded item. Only OnFormatDescription is subscribed here; the chain
        /// builders subscribe the find handler when they create the items.
        /// </summary>
        public void AddChild(RecItemData recChild)
        {
            recChild.OnFormatDescription += OnFormatDescription;
            Childs.Add(recChild);

            //делаем выравнивание по времени родительских фейков
            if (isFake)
            {
                if (this.ChangesDate == DateTime.MinValue)
                {
                    this.ChangesDate = recChild.ChangesDate;
                }
                else
                    if (this.ChangesDate > recChild.ChangesDate)
                    {
                        this.ChangesDate = recChild.ChangesDate;
                    }
            }
        }

        /// <summary>
        /// это фейковая запись -создаем её на основании записей таблицы и id
        /// </summary>
        /// <param name="cTableName"> таблица</param>
        /// <param name="id"> id записи</param>
        /// <param name="GUID">id пользователя</param>
        public void LoadFake(string cTableName, string id, string GUID)
        {
            // Placeholders always use the default parser instance, not the cached per-alias
            // parser.
            XMLTableParser Instance = XMLTableParser.GetInstance();

            TableCaption = Instance.GetTableCaption(cTableName);
            UserChangerFIO = Operator = ObleNixUser.GetUserFIOByID(GUID);

            DataTable dt = new DataTable();
            dt.Columns.Add("cTableAliase", typeof(string));
            dt.Columns.Add("cID", typeof(string));
            dt.Rows.Add(cTableName, id);

            //заполняем значения ключей
            Hashtable ht = null;
            // Keys are rebuilt by encoding the id for cTableName and decoding it again; an empty
            // hash means no keys could be derived that way.
            ht = LogSystem.DecodeKeyValuesFromLogString(cTableName, LogSystem.EncodeKeyValuesForLogStore(cTableName, id));
            if (ht.Count == 0)
            {//если не нашли - выбираем самую свежую запись из журнала
                // Falls back to the newest journal entry for this record id and decodes its
                // message instead.
                MyDataTable mdt = VDB.SQLExec(
                @"select top 1 * from _Journal where cID = '" + EscapeSqlString(id) +
                "' order by dDate desc"
                );

                if (mdt != null && mdt.Rows.Count > 0)
                {
                    ht = LogSystem.DecodeKeyValuesFromLogString(cTableName, mdt.GC(0, "cMsg").ToString());
                }
                _isDeleteAllowed = false;
            }

            // Without any keys, the table name itself is shown as the description.
            if(ht.Count > 0)
            {
                Description = GetDescription(cTableName, ht);
            }
            else
            {
                Description = cTableName;
            }

            cID = id;
            TableName = cTableName;
            this.KeyValuesHash = ht;
            // ChangesDate is not set here; it stays MinValue until AddChild copies a child's date.
            this.isFake = true;
            this.EditType = CommonEnums.RowEditorState.Modify;
        }

        
        /// <summary>
        /// Builds a record's display text. The description handler is tried first, and its
        /// exceptions are swallowed. Otherwise the values of the table's key-like fields present in
        /// the hash are joined with ", ".
        /// </summary>
        private string GetDescription(string cTableName, Hashtable hash)
        {
            string sret = null;
            string cTableName2 = cTableName; Hashtable hash2 = hash;
            if (OnFormatDescription != null)
            {
                try { sret = OnFormatDescription(cTableName, hash); }
                catch { }
            }

            if (sret == null)
            {
                Collection<MyVal> HashTableKeys = null;
                // The field list is built once per table and shared by later calls; the Value of
                // these shared MyVal objects is overwritten on every call.
                if (HashTableKeyMyVals[cTableName2] == null)
                {//это если набора ключей еще нет
                    HashTableKeys = new Collection<MyVal>();

                    //список первичных и гуручих ключей
                    XMLTableParser Instance = XMLTableParser.GetInstance();
                    MyValCollection MyVColl = new MyValCollection();
                    MyDataGrid MainDG = null;
                    Instance.FillMyValCollection(cTableName2, MyVColl, ref MainDG);

                    //храним индексы
                    Collection<string[]> arr = Dumper2.GetTableIndexes(cTableName2);

                    //первый проход - ищем единичные уникальные индексы поля -- это то что есть в таблице с индексами
                    for (int i = 0; i < MyVColl.Count; i++)
                    {
                        MyVal mv = MyVColl.ByIndex(i);
                        if (mv.Name != "id")
                        {
                            //ищем в индексах
                            foreach (string[] arr2 in arr)
                            {
                                if (Array.IndexOf(arr2, mv.Name) >= 0 && mv.Show != null)
                                {
                                    HashTableKeys.Add(mv); break;
                                }
                            }
                        }
                    }

                    //ищем уникальные поля
                    //второй проход - ищем несинтыезированные нул не_нул поля - ники, фио, полное надзвание и т.д.
                    for (int i = 0; i < MyVColl.Count; i++)
                    {
                        MyVal mv = MyVColl.ByIndex(i);
                        if (!mv.IsNullable && mv.Show != null && !mv.Temp)
                        {
                            if (!HashTableKeys.Contains(mv))
                                HashTableKeys.Add(mv);
                        }
                        else
                            if (mv.ColumnType == MyColumnTypes.ctComboBox && mv.Show == null)
                                if (!HashTableKeys.Contains(mv))
                                    HashTableKeys.Add(mv);
                    }
                    HashTableKeyMyVals[cTableName2] = HashTableKeys;
                }
                else
                    HashTableKeys = HashTableKeyMyVals[cTableName2];


                //формируем описание
                StringBuilder sb = new StringBuilder();
                foreach (MyVal mdc in HashTableKeys)
                {
                    if (hash2.ContainsKey(mdc.Name))
                    {
                        if (mdc.ColumnType == MyColumnTypes.ctComboBox)
                        {
                            string str = null;
                            // A query-based combo is resolved by running its query. GetCurrent
                            // relations take the hash value named before '|', and GetSetting
                            // relations take the setting.
                            if (mdc.ComboType == RowEditComboBoxType.ComboQuery)
                            {
                                string query = mdc.ComboQuery;
                                Common.Filter.FilterElements.ParsedRelationString PR = FilterElementBase.ParseString(mdc.ComboQuery);
                                if (PR.Relations.Count > 0)
                                {
                                    object[] obj = new object[PR.Relations.Count];
                                    int n = 0;
                                    foreach (SimpleRel Rel in PR.Relations)
                                    {
                                        if (Rel.Function == Common.Filter.RelationFunction.GetCurrent)
                                        {
                                            string[] KeyValues = Rel.Source.Split('|');
                                            if (hash2[KeyValues[0]] != null)
                                            {
                                                obj[n++] = hash2[KeyValues[0]];
                                            }
                                            else
                                            {
                                                obj[n++] = null;
                                            }
                                        }
                                        else
                                            if (Rel.Function == Common.Filter.RelationFunction.GetSetting)
                                            {
                                                obj[n++] = GlobSet.ParseGetSetting(Rel.Source, CommonEnums.RowEditorState.Modify);
                                            }
                                    }
                                    for (int i = 0; i < obj.Length; i++)
                                    {
                                        obj[i] = VDB.GetString( obj[i]);
                                    }
                                    // Single quotes are tripled before String.Format and restored
                                    // afterwards, so only the {n} slots change.
                                    query = String.Format(PR.ParsedString.Replace("'", "'''"), obj).Replace("'''", "'");
                                }

                                MyDataTable retMdt = VDB.SQLExec(query);
                                if (retMdt != null && retMdt.Rows.Count > 0)
                                {
                                    // Selects the row whose MeanColumn equals the stored value and
                                    // shows its DisplayColumn. No matching row leaves str null,
                                    // and an empty query result gives an empty string.
                                    DataRow[] drr = retMdt.Select(mdc.MeanColumn + "= '" + hash2[mdc.Name].ToString() + "'");

                                    if (drr.Length > 0)
                                    {
                                        str = drr[0][mdc.DisplayColumn].ToString();
                                    }

                                }
                                else
                                {
                                    str = string.Empty;
                                }
                            }
                            else
                            {////если комбобокс - представляем значение
                                // Static combos map the stored value through the field's
                                // ItemsTable, using the Mean and Display columns.
                                DataRow[] ar = mdc.ItemsTable.Select("Mean='" + Convert.ToString(hash2[mdc.Name]) + "'");
                                if (ar.Length > 0)
                                    str = Convert.ToString(ar[0]["Display"]);
                            }

                            mdc.Value = str;
                        }
                        else
                        {
                            mdc.Value = hash2[mdc.Name];
                            if (mdc.Value is DateTime)
                            {
                                // Dates are printed as day.month.year, without the time.
                                mdc.Value = ((DateTime)mdc.Value).ToString("dd.MM.yyyy");
                            }
                        }

                        sb.Append(Convert.ToString(mdc.Value));
                        sb.Append(", ");
                    }
                }
                // Drops the trailing ", ": values "Main" and 42 give "Main, 42". With no matching
                // fields the result is an empty string.
                if (sb.Length > 1) sb.Length -= 2;
                sret = sb.ToString();
            }
            return sret;
        }


        /// <summary>
        /// Returns [parent link columns, child referencing columns] for a parent/child table pair,
        /// or null when ChildTable is not a child of ParentTable. Found pairs are cached.
        /// </summary>
        public StringCollection[] GetLikningFileds(string ParentTable, string ChildTable)
        {
            if (TableLinkings.Contains(ParentTable + "_" + ChildTable))
            {
                return TableLinkings[ParentTable + "_" + ChildTable];
            }

            Collection<StringCollection> arrays, arrays2;
            StringCollection strc = Dumper2.GetChildTables(ParentTable, out arrays, out arrays2);
            int indexOfParent = -1;

            for (int i = 0; i < strc.Count; i++)
                if (strc[i].ToLower() == ChildTable.ToLower())
                {
                    indexOfParent = i; 
                    break;
                }

            if (indexOfParent >= 0 )
            {
                StringCollection[] lnk = new StringCollection[2];
                lnk[0] = arrays[indexOfParent];
                lnk[1] = arrays2[indexOfParent];
                TableLinkings[ParentTable + "_" + ChildTable] = lnk;

                return lnk;
            }

            return null;
        }

        /// <summary>
        /// Depth-first search for the first item with the given cID and EditType, starting with
        /// this item.
        /// </summary>
        public RecItemData FindItem(string id, string cTable, CommonEnums.RowEditorState State)
        {
            if (cID == id && this.EditType == State)
                return this;

            RecItemData RetVal = null;

            if (Childs != null)
            {
                foreach (RecItemData e in Childs)
                {
                    RetVal = e.FindItem(id, cTable, State);
                    if (RetVal != null)
                        return RetVal;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the id of cTable's parent record, in two steps. First it looks for a live parent
        /// row whose link column equals the child's referencing column. Failing that, it looks for
        /// a parent-table journal entry whose message id equals the referencing value in the
        /// child's journal message. It returns null when neither step finds a row.
        /// </summary>
        public string FindParent(string cID, string cTable, string cParentTable)
        {
            StringCollection[] links = GetLikningFileds(cParentTable, cTable);

            if (links != null)
            {
                //1 - пробуем ищем в открытой таблице
                MyDataTable mdtParentTable = VDB.SQLExec(
                    "select * from " + cParentTable + " where " + links[0][0] +
                    " = ( select " + links[1][0] + " from " + cTable + " where id = '" + EscapeSqlString(cID) + "' )"
                ); //если есть запись - возвращаем её
                if (mdtParentTable != null && mdtParentTable.Rows.Count > 0)
                {
                    return mdtParentTable.GC(0, "id").ToString();
                }

                mdtParentTable = VDB.SQLExec(
                    //2 - ищем в журнале
                    "select top 1 cID from _Journal J where nMessageType = (select id from _MessageType where cTable = '" + EscapeSqlString(cParentTable) + "' ) " +
                    " and cast(cMsg as xml).value('(/id)[1]','varchar(30)') =  ( select top 1 cast(cMsg as xml).value('(/" + links[1][0] + ")[1]','varchar(30)') from _Journal where cID = '" + EscapeSqlString(cID) + "' )");

                if (mdtParentTable != null && mdtParentTable.Rows.Count > 0)
                {
                    return mdtParentTable.GC(0, 0).ToString();
                }

                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Delegates to the OnFindItemRequested handler; without a handler no parent is ever found,
        /// and LoadByID builds placeholders instead.
        /// </summary>
        public RecItemData FindParent(string id, string cTable, CommonEnums.RowEditorState State)
        {
            if (OnFindItemRequested != null)
            {
                return OnFindItemRequested(id, cTable, State);
            }
            return null;
        }
    }
}
