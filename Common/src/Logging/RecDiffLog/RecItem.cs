/*
 * Shows one entry of the `_Journal` table as a collapsible tree item: a painted header with the
 * operation icon, table caption, short record description, date and user, then an optional
 * read-only old/new value grid for edits, then a panel of nested child items. LoadByID reads the
 * entry and decodes its key values. It may then hand the entry to an item already shown, build a
 * chain of placeholder items (LoadFake) up to the top table, or load it in place and pull in child
 * entries through AddChild, which loads recursively. The AllIDs set is shared by the whole
 * recursive load; entries that finish loading here, or fail, are removed from it. Child events are
 * re-raised by their parent, so the host only listens to the top items. Searching for items
 * already shown (OnFindItemRequested) and previews are left to the host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using Common;
using Common.AccessManage;
using Common.Dumper;
using Common.Filter;
using Common.Filter.FilterElements;
using Common.MyXML;
using DataBaseSQLite;
using Interfaces;
using Sets;

namespace Common.Logging.RecDiffLog
{
    /// <summary>
    /// Набор полей лога редактирования записи (обертка на RowEditor)
    /// </summary>
    public class RecItem : UserControl
    {
        /// <summary>
        /// Background colors per operation type, applied by the Selected setter. They are static,
        /// so a change affects every RecItem, and they are resolved from system color names.
        /// </summary>
        public static Color ColorAddRecord = Color.FromName("Control");
        public static Color ColorRemoveRecord = Color.FromName("Control");
        public static Color ColorEditRecord = Color.FromName("Control");

        /// <summary>
        /// Colors used instead of the three above while an item is selected.
        /// </summary>
        public static Color ColorAddRecordSelected = Color.FromName("Highlight");
        public static Color ColorRemoveRecordSelected = Color.FromName("Highlight");
        public static Color ColorEditRecordSelected = Color.FromName("Highlight");

        private RecordLogSession LogSession;

        /// <summary>
        /// Ключевые поля записи
        /// </summary>
        private Hashtable KeyValuesHash;

        /// <summary>
        /// Тексты, выводимые в заголовке
        /// </summary>
        private string m_TableCaption;
        /// <summary>
        /// Header texts kept in fields because the header labels are disposed in the constructor
        /// and OnPaint draws these strings directly.
        /// </summary>
        private string m_Description;
        /// <summary>
        /// Date and user text of the header; the ChangesDate setter rewrites it, and LoadFake fills
        /// it with the user name alone.
        /// </summary>
        private string m_DateOper;

        private IContainer components;
        private Label lblTableName;
        private Panel pnlHead;
        private TableLayoutPanel tblHeader;
        private PictureBox imgOperation;
        private Label lblUser;
        private Label lblShortDescription;
        /// <summary>
        /// Read-only grid of old and new values; only Data.Edit entries keep it. Other loads
        /// dispose it and set it to null, which is why MakeSize and recChild_SizeChanged test it
        /// first.
        /// </summary>
        private RowEditor rowView;
        /// <summary>
        /// Panel of nested RecItem children, stacked top-down; a Data.Del entry disposes it and
        /// sets it to null, so HasChilds and FindItem check for null.
        /// </summary>
        private FlowLayoutPanel flowChilds;
        private PictureBox picCollapse;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem просмотрToolStripMenuItem;
        private ToolStripMenuItem удалитьToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem просмотрИсторииЭтойЗаписиToolStripMenuItem;

        /// <summary>
        /// Host formatter for the short description, given the table alias and key values.
        /// GetDescription falls back to key fields when it returns null or throws. The same handler
        /// is passed on to every child item.
        /// </summary>
        public event Interfaces.SimpleRetTemplate2<string, string, Hashtable> OnFormatDescription;

        public RecItem()
        {
            InitializeComponent();
            Margin = new Padding(0);
            flowChilds.Margin = new Padding(0);
            // The child panel starts with zero height, so MakeSize adds nothing for it until
            // children are attached.
            flowChilds.Height = 0;
            flowChilds.SizeChanged += new EventHandler(flowChilds_SizeChanged);
            // The designer header (panel, table and collapse picture) is detached and disposed;
            // the header is painted in OnPaint from m_TableCaption, m_Description and m_DateOper
            // instead.
            tblHeader.Parent = null;
            tblHeader.Dispose();
            picCollapse.Dispose();
            picCollapse = null;
            pnlHead.Dispose();
            pnlHead = null;
            // Makes the control selectable so that clicks can select it (see OnClick and
            // OnMouseDown).
            SetStyle(ControlStyles.Selectable, true);
            UpdateStyles();
            удалитьToolStripMenuItem.Image = Common.MediaResource.MediaResource.document_delete16;
        }

        /// <summary>
        /// Экранирование значения для подстановки в строковый литерал SQL
        /// </summary>
        static string SqlText(object value)
        {
            // Doubles single quotes for use inside a quoted SQL literal, e.g. O'Brien becomes
            // O''Brien; a null value becomes an empty string through Convert.ToString.
            return Convert.ToString(value).Replace("'", "''");
        }

        #region ВАЖНО
        // Таблица связей между таблицами, нужна чтобы лишний раз не шариться в конфиге
        static HashTableTypedDouble<string/*Таблица с ссылкой*/, StringCollection[]> TableLinkings = new HashTableTypedDouble<string, StringCollection[]>();
        /// <summary>
        /// Returns the linking columns between a parent and a child table alias: [0] holds the
        /// parent-side columns, [1] the child-side ones. Both are taken at the same index from the
        /// parallel collections that Dumper2.GetChildTables fills. Results are cached in the static
        /// TableLinkings under "Parent_Child", e.g. "rec_a_rec_b". Only found pairs are cached, so
        /// a missing pair is looked up again on every call and returns null.
        /// </summary>
        public StringCollection[] GetLikningFileds(string ParentTable, string ChildTable)
        {
            // Сначала смотрим кеш
            if (TableLinkings.Contains(ParentTable + "_" + ChildTable))
                return TableLinkings[ParentTable + "_" + ChildTable];

            // Two slots: parent fields, then child fields.
            StringCollection[] res = new StringCollection[] { null, null };
            Collection<StringCollection> Parent = null;
            Collection<StringCollection> Child = null;
            StringCollection resJoin = Dumper2.GetChildTables(ParentTable, out Parent, out Child);

            // Ищем нужный индекс таблицы в конфиге
            int index = -1;
            // Child aliases are compared case-insensitively with the requested child table.
            for (int i = 0; i < resJoin.Count; i++)
            {
                if (resJoin[i].ToLower() == ChildTable.ToLower())
                {
                    index = i;
                    break;
                }
            }

            // Если нашли. вытаскиваем из конфига нужные поля
            if (index >= 0)
            {
                res[0] = Parent[index];
                res[1] = Child[index];

                // The cache is static and shared by all items, so later lookups for this pair skip
                // the config entirely.
                TableLinkings[ParentTable + "_" + ChildTable] = res;

                return (res);
            }
            return null;
        }

        /// <summary>
        /// Заполнение элемента отчета по заданному ID в последнем журнале
        /// </summary>
        /// <param name="AllIDs">Все ID записей журнала которые не видны в логе, просто для проверки всех запись</param>
        public void LoadByID(string id, StringCollection AllIDs, RecItem RecParent)
        {
            // Any exception ends loading: the entry is taken out of AllIDs, cID is left null and
            // the error is logged (see the catch).
            try
            {
                // Нужно достать из лога
                MyDataTable DataSourse = VDB.SQLExec("select * from _Journal where id = '" + SqlText(id) + "' ");

                // A failed query returns null here, and a missing row gives an empty table; both
                // skip all display work.
                if (DataSourse != null)
                {
                    if (DataSourse.Rows.Count > 0)
                    {
                        // Single shared parser of the XML table configuration.
                        XMLTableParser parser = XMLTableParser.GetInstance();

                        // Проверка на детей
                        string ParentAliase = parser.GetParentAliaseName(DataSourse.GC(0, "cTableAliase").ToString());
                        // Key values of the logged record decoded from cMsg, keyed by column name.
                        // They feed the parent link below, the short description and the combo
                        // queries.
                        Hashtable HashVals = LogSystem.DecodeKeyValuesFromLogString(DataSourse.GC(0, "cTableAliase").ToString(), DataSourse.GC(0, "cMsg").ToString());

                        // Tooltip describing the operation, attached to the operation icon.
                        ToolTip mouseHoverToolTip = new ToolTip();

                        // Определение типа операции (добавление, редактирование, удаление)
                        if (DataSourse.GC(0, "cJournalTemplate").ToString() == "Data.Edit")
                        {
                            // EditType is set this early because the parent search below matches
                            // shown items by operation type; it is set again where the icon is
                            // chosen.
                            EditType = CommonEnums.RowEditorState.Edit;
                            mouseHoverToolTip.SetToolTip(imgOperation, "Обновление записи");
                        }
                        else if (DataSourse.GC(0, "cJournalTemplate").ToString() == "Data.Add")
                        {
                            EditType = CommonEnums.RowEditorState.Add;
                            mouseHoverToolTip.SetToolTip(imgOperation, "Добавление записи");
                        }
                        else if (DataSourse.GC(0, "cJournalTemplate").ToString() == "Data.Del")
                        {
                            EditType = CommonEnums.RowEditorState.Deleted;
                            mouseHoverToolTip.SetToolTip(imgOperation, "Удаление записи");
                        }

                        // A null RecParent means a top-level load, which must first look for a
                        // parent. A caller that passes a RecParent has already placed this item,
                        // so the search is skipped and chains are not built twice.
                        if (RecParent == null)
                        {
                            // Only tables that have a parent alias in the configuration can be
                            // nested under another record.
                            if (ParentAliase != null && ParentAliase != "")
                            {
                                Collection<StringCollection> ColParent = null;
                                Collection<StringCollection> ColChild = null;
                                // Link columns between the parent table and this entry's table,
                                // found by a case-insensitive match on the child alias as in
                                // GetLikningFileds.
                                StringCollection joins = Dumper2.GetChildTables(ParentAliase, out ColParent, out ColChild);
                                // Ищем нужный индекс таблицы в конфиге
                                int index = -1;
                                for (int i = 0; i < joins.Count; i++)
                                {
                                    if (joins[i].ToLower() == DataSourse.GC(0, "cTableAliase").ToString().ToLower())
                                    {
                                        index = i;
                                        break;
                                    }
                                }

                                // Есть ли у записи родитель?
                                if (index >= 0 && HashVals[ColChild[index][0]] != null)
                                {
                                    // это если запись не была удалена, если была удалена делаем другую выборку
                                    // если родитель есть, ищем его в базе
                                    MyDataTable DTParent =
                                        VDB.SQLExec("select J.id, J.cID from _Journal J where J.cID = '" + SqlText(HashVals[ColChild[index][0]]) + "' and cJournalTemplate = '" + SqlText(DataSourse.GC(0, "cJournalTemplate")) + "'");

                                    // DTParent lists journal entries whose cID is that parent id
                                    // and whose operation matches this entry's.
                                    if (DTParent != null)
                                    {
                                        if (DTParent.Rows.Count > 0)
                                        {
                                            // Определяем, есть ли родитель в наборе записей
                                            if (AllIDs.IndexOf(DTParent.GC(0, "id").ToString()) >= 0)
                                            {// Есть - надо показать всю ветку
                                                // The parent's own entry is still in the set, so the
                                                // parent is loaded into this item instead. Its
                                                // children pass then finds this entry and adds it as
                                                // a child.
                                                LoadByID(DTParent.GC(0, "id").ToString(), AllIDs, null);
                                                // The early return leaves this id in AllIDs; the
                                                // nested load that picks the entry up as a child
                                                // removes it.
                                                return;
                                            }
                                            else
                                            {
                                                // В этом блоке проверяется, относится ли запись к текущей или дочерней области
                                                RecItem ParentItem = null;

                                                // Add and Edit entries look for a shown parent item
                                                // with the same operation; a Deleted entry looks for
                                                // an Edit item of its parent. The lookup is answered
                                                // by the host through OnFindItemRequested.
                                                if (EditType == CommonEnums.RowEditorState.Add)
                                                {
                                                    ParentItem = FindParent(
                                                                    DTParent.GC(0, "cID").ToString(),
                                                                    ParentAliase,
                                                                    CommonEnums.RowEditorState.Add);
                                                }
                                                else if (EditType == CommonEnums.RowEditorState.Edit)
                                                {
                                                    ParentItem = FindParent(
                                                                    DTParent.GC(0, "cID").ToString(),
                                                                    ParentAliase,
                                                                    CommonEnums.RowEditorState.Edit);
                                                }
                                                else if (EditType == CommonEnums.RowEditorState.Deleted)
                                                {
                                                    ParentItem = FindParent(
                                                                    DTParent.GC(0, "cID").ToString(),
                                                                    ParentAliase,
                                                                    CommonEnums.RowEditorState.Edit);
                                                }


                                                // Нашли, добавляем запись в того кто похож на родителя
                                                // если этот этот элемент уже был отображен вначале
                                                if (ParentItem != null)
                                                {
                                                    // The entry is attached under an item already shown.
                                                    // This item itself keeps a null cID, which callers
                                                    // take as a load that produced nothing to show.
                                                    ParentItem.AddChild(id, AllIDs);
                                                    return;
                                                }

                                                // Скорее всего это очень хреновый код и можно было обойтись без этого
                                                // но работало 
                                                // Короче, если не нашли, то надо добавлять цепочку записей
                                                // (Если по другому не получается)
                                                string CurrTable = ParentAliase;
                                                // Builds the table chain from this table up to the
                                                // top. Example: table C with parent B, whose parent
                                                // is A, whose parent is empty. The list goes from
                                                // [B] to [B, A, ""], then to [C, B, A, ""] after the
                                                // insert, then to [C, B, A] after dropping the empty
                                                // terminator.
                                                StringCollection SCTablesChain = new StringCollection();
                                                Collection<RecItem> TableRecItem = new Collection<RecItem>();

                                                SCTablesChain.Add(ParentAliase);

                                                // Основа найдена, и входит в набор
                                                // Сейчас формируем ветку
                                                do
                                                {
                                                    // The loop adds the empty or null terminator before
                                                    // it stops, which is why the last element is removed
                                                    // afterwards.
                                                    CurrTable = parser.GetParentAliaseName(CurrTable);
                                                    SCTablesChain.Add(CurrTable);
                                                } while (CurrTable != null && CurrTable != "");

                                                SCTablesChain.Insert(0, DataSourse.GC(0, "cTableAliase").ToString());
                                                SCTablesChain.RemoveAt(SCTablesChain.Count - 1);

                                                // Walking up starts from the parent record's id
                                                // taken from its journal entry.
                                                string ParentID = DTParent.GC(0, "cID").ToString();

                                                // In the C, B, A example the loop runs only for i =
                                                // 1, making a placeholder for B. ParentID then moves
                                                // to A's record id via the string FindParent.
                                                RecItem recChild = null;

                                                // Сначала добавляем в коллекцию родителей
                                                for (int i = 1; i < SCTablesChain.Count - 1; i++)
                                                {
                                                    recChild = new RecItem();
                                                    recChild.OnFormatDescription += OnFormatDescription;
                                                    recChild.OnFindItemRequested += OnFindItemRequested;
                                                    recChild.OnItemSelectedChanged += OnItemSelectedChanged;
                                                    recChild.OnItemPreview += OnItemPreview;
                                                    recChild.OnItemKeysPreview += OnItemKeysPreview;
                                                    // A placeholder shows a table level that has no
                                                    // entry of its own in the set; it is labelled with
                                                    // this entry's user.
                                                    recChild.LoadFake(SCTablesChain[i], ParentID, DataSourse.GC(0, "cUserID").ToString());

                                                    // Находим родителя, для след итерации
                                                    ParentID = FindParent(ParentID, SCTablesChain[i], SCTablesChain[i + 1]);

                                                    TableRecItem.Add(recChild);
                                                }

                                                // The real entry is loaded into a new item, because
                                                // this item becomes the top placeholder of the
                                                // chain.
                                                recChild = new RecItem();
                                                recChild.OnFormatDescription += OnFormatDescription;
                                                recChild.OnFindItemRequested += OnFindItemRequested;
                                                recChild.OnItemSelectedChanged += OnItemSelectedChanged;
                                                recChild.OnItemPreview += OnItemPreview;
                                                recChild.OnItemKeysPreview += OnItemKeysPreview;

                                                // Если есть родители, ID присоединяется в конец, после перелинковки
                                                if (TableRecItem.Count > 0)
                                                {
                                                    // Присоединяем ID на последний элемент ветки
                                                    recChild.LoadByID(id, AllIDs, TableRecItem[0]);
                                                }
                                                else
                                                {
                                                    recChild.LoadByID(id, AllIDs, this);
                                                }
                                                // A record that failed to load leaves no branch to show.
                                                if (recChild.cID == null)
                                                    return;

                                                // Index 0 now holds the real entry, followed by the
                                                // placeholders in bottom-up order: [C, B] in the
                                                // example.
                                                TableRecItem.Insert(0, recChild);

                                                // Добавляем голову блока записей
                                                LoadFake(SCTablesChain[SCTablesChain.Count - 1], ParentID, DataSourse.GC(0, "cUserID").ToString());

                                                // пошла линковка
                                                recChild = this;

                                                // Links top-down: this (A) adopts TableRecItem[1]
                                                // (B), then B adopts TableRecItem[0] (C). Each level
                                                // is collapsed as it is linked.
                                                for (int i = SCTablesChain.Count - 2; i >= 0; i--)
                                                {
                                                    recChild.AddChild(TableRecItem[i]);
                                                    recChild.Collapsed = true;
                                                    recChild = TableRecItem[i];
                                                }

                                                MakeSize();
                                                Collapsed = true;

                                                return;
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the parent id has no journal entry with
                                            // this operation, for example a parent that is not
                                            // journaled; DTParent is known to be non-null here.
                                            if (DTParent != null)
                                            {
                                                // Может так оказаться что запись имеет родителя, который уже был удален из
                                                // основной таблицы. В этом случае будет проверяться существование записи, и 
                                                // если ее нет показывать ее в отчете без родителя
                                                RecItem recParentItem = FindParent(HashVals[ColChild[index][0]].ToString(), ParentAliase, EditType);
                                                if (recParentItem != null)
                                                {
                                                    recParentItem.AddChild(id, AllIDs);
                                                }
                                                else
                                                {
                                                    // Если нет то показываем
                                                    // Если нет подразумевается, что у записи есть незаписанный вышестоящий элемент, 
                                                    // который до этого не ийдентифицирован
                                                    // вытаскиваем все структуру верхних тегов
                                                    string CurrTable = ParentAliase;
                                                    StringCollection SCTablesChain = new StringCollection();
                                                    Collection<RecItem> TableRecItem = new Collection<RecItem>();

                                                    SCTablesChain.Add(ParentAliase);

                                                    // Основа найдена, и входит в набор
                                                    // Сейчас формируем ветку
                                                    do
                                                    {
                                                        CurrTable = parser.GetParentAliaseName(CurrTable);
                                                        SCTablesChain.Add(CurrTable);
                                                    } while (CurrTable != null && CurrTable != "");
                                                    SCTablesChain.Insert(0, DataSourse.GC(0, "cTableAliase").ToString());
                                                    SCTablesChain.RemoveAt(SCTablesChain.Count - 1);

                                                    // Unlike the branch above, the walk here starts from
                                                    // the parent found through this record's own id and
                                                    // link columns, not from a journal entry.
                                                    string ParentID = FindParent(DataSourse.GC(0, "cID").ToString(), 
                                                                                cTable: DataSourse.GC(0, "cTableAliase").ToString(), 
                                                                                cParentTable: (ParentAliase));

                                                    RecItem recChild = null;

                                                    // Сначала добавляем в коллекцию родителей
                                                    for (int i = 1; i < SCTablesChain.Count - 1; i++)
                                                    {
                                                        // Placeholders for the middle levels, built and
                                                        // chained exactly as in the branch above.
                                                        recChild = new RecItem();
                                                        recChild.OnFormatDescription += OnFormatDescription;
                                                        recChild.OnFindItemRequested += OnFindItemRequested;
                                                        recChild.OnItemSelectedChanged += OnItemSelectedChanged;
                                                        recChild.OnItemPreview += OnItemPreview;
                                                        recChild.OnItemKeysPreview += OnItemKeysPreview;
                                                        recChild.LoadFake(SCTablesChain[i], ParentID, DataSourse.GC(0, "cUserID").ToString());

                                                        // Находим родителя, для след итерации
                                                        ParentID = FindParent(ParentID, SCTablesChain[i], SCTablesChain[i + 1]);

                                                        TableRecItem.Add(recChild);
                                                    }

                                                    recChild = new RecItem();
                                                    recChild.OnFormatDescription += OnFormatDescription;
                                                    recChild.OnFindItemRequested += OnFindItemRequested;
                                                    recChild.OnItemSelectedChanged += OnItemSelectedChanged;
                                                    recChild.OnItemPreview += OnItemPreview;
                                                    recChild.OnItemKeysPreview += OnItemKeysPreview;

                                                    // Если есть родители, ID присоединяется в конец, после перелинковки
                                                    if (TableRecItem.Count > 0)
                                                    {
                                                        // Присоединяем ID на последний элемент ветки
                                                        recChild.LoadByID(id, AllIDs, TableRecItem[0]);
                                                    }
                                                    else
                                                    {
                                                        // With no middle levels, the real entry is loaded
                                                        // directly with this item as its parent.
                                                        recChild.LoadByID(id, AllIDs, this);
                                                    }
                                                    // A failed load leaves nothing to link, and the
                                                    // nested load has already taken the id out of
                                                    // AllIDs.
                                                    if (recChild.cID == null)
                                                        return;

                                                    TableRecItem.Insert(0, recChild);

                                                    // Добавляем голову блока записей
                                                    LoadFake(SCTablesChain[SCTablesChain.Count - 1], ParentID, DataSourse.GC(0, "cUserID").ToString());

                                                    // пошла линковка
                                                    recChild = this;

                                                    // Same top-down linking as above: each level adopts
                                                    // the next lower item and is collapsed.
                                                    for (int i = SCTablesChain.Count - 2; i >= 0; i--)
                                                    {
                                                        recChild.AddChild(TableRecItem[i]);
                                                        recChild.Collapsed = true;

                                                        recChild = TableRecItem[i];
                                                    }

                                                    MakeSize();
                                                    Collapsed = true;
                                                }

                                                // Если нет, то выводим запись с родителем без подзаписи
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        //////////////////////////////////////////////////
                        // Присоединение детей
                        //////////////////////////////////////////////////
                        // Восстанавливаем записи -дети из логов
                        // Для этого первая операция получить дочерние записи от текущей
                        // Операции заводятся только на Add, Edit
                        if (DataSourse.GC(0, "cJournalTemplate").ToString() == "Data.Edit" ||
                            DataSourse.GC(0, "cJournalTemplate").ToString() == "Data.Add")
                        {
                            // Child tables of this entry's table according to the configuration.
                            // Children are gathered only for Add and Edit entries, so a deletion
                            // never shows nested entries.
                            StringCollection SCChildTables = Dumper2.GetChildTables(DataSourse.GC(0, "cTableAliase").ToString());

                            // Избавление от таблиц которых нету в списке. 
                            // Для уменьшения количества дальнейших операций

                            MyDataTable DTSelectedJournalItems = VDB.SQLExec(
                                "select distinct lower(cTableAliase) as cTableAliase from _Journal where id in (" +
                                    VDB.GetCommaSeparated(AllIDs) + ")");

                            // Narrows the child tables to those that still appear among the
                            // remaining AllIDs. Aliases are lower-cased on both sides, so the
                            // match ignores case.
                            if (DTSelectedJournalItems != null)
                            {
                                string[] ArrayDTDistinctCTableAliase = DTSelectedJournalItems.GetColumnStringValues("cTableAliase");

                                // The loop walks backwards so that RemoveAt does not skip the
                                // element after a removed one.
                                for (int i = SCChildTables.Count - 1; i >= 0; i--)
                                {
                                    if (Array.IndexOf(ArrayDTDistinctCTableAliase, SCChildTables[i].ToLower()) == -1)
                                    {
                                        SCChildTables.RemoveAt(i);
                                    }
                                }
                            }

                            if (SCChildTables.Count > 0)
                            {
                                // Просим у системы вытянуть нам все дочерние таблицы которые связаны с текущей
                                for (int i = 0; i < SCChildTables.Count; i++)
                                {
                                    // Узнаем как связана таблица
                                    StringCollection[] LinkingField = GetLikningFileds(DataSourse.GC(0, "cTableAliase").ToString(), SCChildTables[i]);

                                    // Запись текущая
                                    string curId = DataSourse.GC(0, "cID").ToString();

                                    // Все записи которые связаны с текущей записью
                                    // здесь нужна оптимизация запросов к базе (когда записей много должно работать без задержек)
                                    string InSQL =
                                        "select * from _Journal where cJournalTemplate = '" +
                                        SqlText(DataSourse.GC(0, "cJournalTemplate")) + "' and cTableAliase = '" + SqlText(SCChildTables[i]) +
                                         "' and id in (" + VDB.GetCommaSeparated(AllIDs) + ")";

                                    // Journal entries of this child table with the same operation
                                    // that are still in AllIDs. AllIDs shrinks as children load,
                                    // so each child table's query sees only entries not yet taken.
                                    MyDataTable DTChildRecords = VDB.SQLExec(InSQL);

                                    if (DTChildRecords != null)
                                    {
                                        // Проверяем, у записей дочерней таблице записи текущей
                                        for (int j = 0; j < DTChildRecords.Rows.Count; j++)
                                        {
                                            //Если да то все, превращаем запись в дочернюю
                                            // LinkingField[1][0] - child name LinkingField[0][0] - Parent name
                                            if (Convert.ToString(LogSystem.DecodeKeyValuesFromLogString(
                                                                        SCChildTables[i],
                                                                        DTChildRecords.GC(j, "cMsg").ToString())[(string)LinkingField[1][0]]) == curId)
                                            {
                                                // The child entry's link column (LinkingField[1][0])
                                                // holds this record's cID, so it is loaded as a
                                                // child; that nested load removes its id from
                                                // AllIDs.
                                                AddChild(DTChildRecords.GC(j, "id").ToString(), AllIDs);
                                            }

                                        }
                                    }
                                }
                            }
                        }

                        // Определение таблицы, и его описания определяется в xml конфигурации
                        // /root/_Structures/Grid[@AliaseName='rec_00006_16']/Caption
                        m_TableCaption = lblTableName.Text = parser.GetTableCaption(DataSourse.GC(0, "cTableAliase").ToString());

                        //  Есть ли объект в основной таблице (когда проверяем его на удобство отображения мы не имеем права обращаться к основной таблице)
                        // Это лишняя операция, но когда отчет запускается не через Common.LogEntry, переход на основную таблицу не запрещен
                        MyDataTable dtMainTable = VDB.SQLExec("select id from " + DataSourse.GC(0, "cTableAliase").ToString() + " where id = '" + SqlText(DataSourse.GC(0, "cID")) + "'");

                        // Deleting and full preview are allowed only while the record still exists
                        // in its main table; otherwise the preview item shows key fields. The
                        // delete item is hidden by its designer setting, but its Enabled state
                        // still follows this check.
                        удалитьToolStripMenuItem.Enabled = _isDeleteAllowed = dtMainTable != null && dtMainTable.Rows.Count > 0;
                        if (!_isDeleteAllowed)
                        {
                            просмотрToolStripMenuItem.Enabled = true;
                            просмотрToolStripMenuItem.Text = "Просмотреть ключевые поля";
                        }
                        else
                        {
                            просмотрToolStripMenuItem.Enabled = true;
                        }

                        // Kept for the key-field preview raised when the record no longer exists.
                        KeyValuesHash = HashVals;
                        // The ChangesDate setter writes the header text with the current
                        // UserChangerFIO, which is not set yet at this point. The header is
                        // written again two lines below.
                        ChangesDate = Convert.ToDateTime(DataSourse.GC(0, "dDate"));
                        UserChangerFIO = ObleNixUser.GetUserFIOByID(DataSourse.GC(0, "cUserID").ToString());
                        m_DateOper = lblUser.Text = DataSourse.GC(0, "dDate").ToString() + " - " + ObleNixUser.GetUserFIOByID(DataSourse.GC(0, "cUserID").ToString());

                        #region Отображение полей записи с оличитьем от предыдущей
                        // Определение и отображения описания для текущей записи
                        m_Description =
                            lblShortDescription.Text = GetDescription(DataSourse.GC(0, "cTableAliase").ToString(), HashVals);
                        // TableName and cID identify the record for FindItem, deletion and
                        // preview.
                        TableName = DataSourse.GC(0, "cTableAliase").ToString();
                        cID = DataSourse.GC(0, "cID").ToString();

                        if (DataSourse.GC(0, "cJournalTemplate").ToString() == "Data.Edit")
                        {
                            // Field numbers are mapped to column names through the table info of
                            // the journal entry's table (nFieldID counts from 1). A field whose
                            // column is gone gets a null name and is skipped below.
                            MyDataTable DiffRows = VDB.SQLExec(@"select _JournalRecDiff.*, C.name as ColumnName from _JournalRecDiff 
left join pragma_table_info((select cTableAliase from _Journal where id = id_journal)) C on nFieldID = C.cid + 1
 where _JournalRecDiff.id_journal = '" + SqlText(id) + @"'");
                            if (DiffRows != null)
                            {
                                if (DiffRows.Rows.Count > 0)
                                {
                                    // Field definitions of the table from the XML configuration;
                                    // they are used as templates for the diff grid.
                                    MyValCollection Mmmm = new MyValCollection();
                                    MyDataGrid dg = null;

                                    // Получение всех объектов для описания xml
                                    parser.FillMyValCollection(DataSourse.GC(0, "cTableAliase").ToString(), Mmmm, ref dg);
                                    // Receives two fields, old and new, for each changed column
                                    // that still exists.
                                    MyValCollection AppendMmmm = new MyValCollection();

                                    // Each field template is copied twice through binary
                                    // serialization. The old and new fields therefore get their
                                    // own captions, names and values, while Mmmm only has PageId
                                    // changed.
                                    BinaryFormatter bfm = new BinaryFormatter();

                                    // Псевдо буфер для обмена между перемапинга элемента        
                                    MemoryStream BuffStream = new MemoryStream();
                                    for (int i = 0; i < DiffRows.Rows.Count; i++)
                                    {
                                        string cColumnName = DiffRows.GC(i, "ColumnName").ToString();
                                        // Отсекаем поля добавленные только в журнал (но не изменявшиеся)
                                        if (!String.IsNullOrEmpty(cColumnName))
                                        {
                                            // К существующему полю, заработанному в отчете дописываем еще одно, новое
                                            // Таким образом будет создано множество новых полей, которые также будут содержать объеденение
                                            MyVal OldValueMyVal = Mmmm.ByName(cColumnName);
                                            OldValueMyVal.PageId = 0; // Компонент позиционыхается по PageId - пофиг ему - но копируется

                                            // The buffer is never reset, so each template is
                                            // appended at the current position. Seeking back to
                                            // that offset reads the same bytes twice and yields
                                            // two separate copies.
                                            long curOffset = BuffStream.Position;

                                            bfm.Serialize(BuffStream, OldValueMyVal);                  // << Новое Значение             
                                            BuffStream.Seek(curOffset, SeekOrigin.Begin);
                                            MyVal NewValMyVal = bfm.Deserialize(BuffStream) as MyVal;  // <<

                                            BuffStream.Seek(curOffset, SeekOrigin.Begin);

                                            OldValueMyVal = bfm.Deserialize(BuffStream) as MyVal;      // <<

                                            // Type names of the stored old and new values;
                                            // VDB.GetObject uses them to convert the stored text.
                                            string OldValueType = DiffRows.GC(i, "cOldValueType").ToString();
                                            string NewValueType = DiffRows.GC(i, "cNewValueType").ToString();

                                            #region добавление префикса для левой и правой области
                                            // A field in a union shares one combined control with
                                            // other columns. Its caption gets the separator text
                                            // that belongs to its position in the union.
                                            if (!string.IsNullOrEmpty(OldValueMyVal.UnionName))
                                            {
                                                try
                                                {
                                                    ArrayList MyValInUnion = new ArrayList();

                                                    int posTmp = -1;

                                                    // Находим в коллекции полей поля которые перекрываются этим и соберем их в коллекцию
                                                    // Узнаем порядок
                                                    // Например (A, B) (C) (D, E) (G, G) 
                                                    // Для "G" например получим {(G, G)}, соответствующих порядок
                                                    for (int k7 = 0; k7 < Mmmm.Count; k7++)
                                                    {
                                                        // Collects the non-parent members of the union in
                                                        // collection order. posTmp records where this field
                                                        // sits among them.
                                                        MyVal res = Mmmm.ByIndex(k7);

                                                        if (res.UnionName == OldValueMyVal.UnionName && res.IsUnionParent == false)
                                                        {
                                                            MyValInUnion.Add(res);
                                                            if (res.Name == OldValueMyVal.Name)
                                                                posTmp = MyValInUnion.Count - 1;
                                                        }
                                                    }

                                                    // The union parent field's Hint holds the
                                                    // separators: the text after its first ':' (the
                                                    // whole Hint if there is none), split on '/' or '\'.
                                                    string cSeparator = Mmmm.ByName(OldValueMyVal.UnionName).Hint;


                                                    string[] sepParts = cSeparator.Substring(cSeparator.IndexOf(':') + 1).Split('/', '\\');

                                                    // Each member takes sepParts.Length / 3 consecutive
                                                    // parts. Example: a Hint of "x:a/b/c" gives one part
                                                    // each, so member 0 gets "a" and member 1 gets "b".
                                                    // With six parts, member k takes parts 2k and 2k+1.
                                                    // Any exception in this step, such as a missing
                                                    // part, leaves the captions unchanged.
                                                    int eachpart = sepParts.Length / 3;

                                                    string appendstring = null;

                                                    // Тюнгинг имени столбца
                                                    for (int k8 = 0; k8 < MyValInUnion.Count; k8++)
                                                    {
                                                        for (int k = 0; k < eachpart; k++)
                                                        {
                                                            appendstring += sepParts[k8 * eachpart + k];
                                                        }
                                                        if (posTmp == k8)
                                                        {
                                                            // The same suffix goes on both copies so the old and
                                                            // new values carry matching captions.
                                                            OldValueMyVal.Caption += appendstring;
                                                            NewValMyVal.Caption += appendstring;
                                                            break;
                                                        }
                                                        appendstring = null;
                                                    }
                                                }
                                                catch
                                                {                                                                                                 

                                                }
                                            }
                                            #endregion

                                            // Добавление постфикса для контролла справа (с новой окраской)
                                            NewValMyVal.Name += "_NewVal";

                                            // Реализация объеденения в коллекции
                                            ArrayList prArMyValNotes = new ArrayList();
                                            // The pair is registered as its own union under a new
                                            // name. For a column cName, both copies get UnionName
                                            // "cName_UNION" and the new copy is named
                                            // "cName_NewVal", so the grid shows them together.
                                            prArMyValNotes.Add(OldValueMyVal);
                                            prArMyValNotes.Add(NewValMyVal);                                            

                                            // они замапили есть локик но таким образом при редактировании объекст будет один без возможности перенаправления списка
                                            OldValueMyVal.UnionName = NewValMyVal.UnionName = OldValueMyVal.Name + "_UNION";

                                            // Маппинг
                                            // Во временном контейнере на имя замаппленого, записываем соответствующие элементы продукта маппинга
                                            AppendMmmm.htUnions[OldValueMyVal.UnionName] = prArMyValNotes;
                                            // Корректное значение для левого
                                            
                                            if (!string.IsNullOrEmpty(OldValueType))
                                            {
                                                // A DBNull type leaves the value the copy already
                                                // had from the configuration template. Type.GetType
                                                // resolves the stored type name before the text is
                                                // converted.
                                                if (OldValueType != typeof(System.DBNull).ToString())
                                                {
                                                    OldValueMyVal.Value = VDB.GetObject(DiffRows.GC(i, "cOldValue").ToString(), Type.GetType(OldValueType));
                                                }
                                            }
                                            // Корректное значение для правого
                                            if (!string.IsNullOrEmpty(NewValueType))
                                            {
                                                if (NewValueType != typeof(System.DBNull).ToString())
                                                {
                                                    NewValMyVal.Value = VDB.GetObject(DiffRows.GC(i, "cNewValue").ToString(), Type.GetType(NewValueType));
                                                }
                                            }

                                            // Добавление новых объектов в коллекцию (OldValueMyVal - в изначальный объект
                                            AppendMmmm.AddMyVal(OldValueMyVal);
                                            // The old field is added first so it precedes the new
                                            // one in the collection.
                                            AppendMmmm.AddMyVal(NewValMyVal);

                                            // Объект типа combobox есть логика при формировании sql
                                            if (OldValueMyVal.ColumnType == MyColumnTypes.ctComboBox)
                                            {
                                                // The placeholders in the combo queries are filled
                                                // from this record's key values, so the lookup shows
                                                // the display text for the logged values.
                                                OldValueMyVal.ComboQuery = PrepareComboSql(OldValueMyVal.ComboQuery, HashVals);
                                                // А это попервой
                                                NewValMyVal.ComboQuery = PrepareComboSql(NewValMyVal.ComboQuery, HashVals);
                                            }
                                        }
                                    }
                                    // The buffer is only needed for the copies and is closed once
                                    // every row has been processed.
                                    BuffStream.Close();

                                    // Every generated field editor is read-only and borderless;
                                    // the view only displays values. Associate leaves the fields at
                                    // their defaults, so each is given its old or new value.
                                    rowView.Associate(AppendMmmm);
                                    foreach (RowEdit re in rowView.RECI.ControlCollect)
                                    {
                                        re.SetValue(re.SrcVal.Value);
                                        re.ShowLeftBorder = re.ShowRightBorder = false;
                                        re.ReadOnly = true;
                                    }
                                    // Height is recalculated now that the grid holds the diff
                                    // rows.
                                    MakeSize();                                  
                                }
                            }
                            // The icon goes to both the picture box and m_OperationImage; only the
                            // latter is painted.
                            imgOperation.BackgroundImage = m_OperationImage = Common.MediaResource.MediaResource.edit;
                            tblHeader.BackColor = ColorEditRecord;
                            EditType = CommonEnums.RowEditorState.Edit;
                        }
                        else if (DataSourse.GC(0, "cJournalTemplate").ToString() == "Data.Add")
                        {
                            EditType = CommonEnums.RowEditorState.Add;
                            imgOperation.BackgroundImage = m_OperationImage = Common.MediaResource.MediaResource.add2;
                            tblHeader.BackColor = ColorAddRecord;
                            // An added record has no old values to compare, so no grid is kept.
                            rowView.Dispose();
                            rowView = null;
                        }
                        else if (DataSourse.GC(0, "cJournalTemplate").ToString() == "Data.Del")
                        {
                            EditType = CommonEnums.RowEditorState.Deleted;
                            imgOperation.BackgroundImage = m_OperationImage = ((System.Drawing.Bitmap)(Common.MediaResource.MediaResource.__msg_error_small));
                            tblHeader.BackColor = ColorRemoveRecord;
                            rowView.Dispose();
                            rowView = null;
                            // A deleted record never gathers children (see the children pass
                            // above), so the child panel is dropped as well.
                            flowChilds.Dispose();
                            flowChilds = null;
                        }
                        #endregion
                        // Recalculates height after the grid or panel may have been disposed.
                        MakeSize();
                    }
                }

                // Тока теперь, после разбора всех детей мы имеем право удалить запись, из набора записей для просмотра
                AllIDs.Remove(id);
                // LogID identifies the journal entry for the history request; cID is read again
                // from the loaded row.
                LogID = id;
                cID = DataSourse.GC(0, "cID").ToString();

                // Items start collapsed; the setter also hides direct children and picks the
                // plus/minus image.
                Collapsed = true;
            }
            catch (Exception ex)
            {
                // An entry that fails to load is taken out of the set, so the list goes on to the
                // next one, and is left without cID, so it is not shown; the error is logged.
                AllIDs.Remove(id);
                cID = null;
                // The error is written to the log service obtained from the reference collector.
                Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(ex);
            }
        }
        #endregion

        public void EndLoad()
        {
        }

        /// <summary>
        /// Метод формирует реальный селект из комбобокса учитывая данные характерные для комбобокса
        /// если в запросе указано GetCurrent[cTable|cField]
        /// </summary>
        /// <param name="Query">Запрос</param>
        /// <param name="HashKeys">Строка из таблицы _Journal</param>
        /// <returns></returns>
        private string PrepareComboSql(string Query, Hashtable HashKeys)
        {
            // Two passes. First, each GetSetting[...] marker is replaced with the setting value in
            // single quotes, and GetSetting[ReqKey] becomes ''. Example: "where a = GetSetting[X]"
            // becomes "where a = 'v'" when X yields v.
            string SQL_Query = Query;
            int index = 0;
            int a = SQL_Query.IndexOf("GetSetting[", StringComparison.CurrentCultureIgnoreCase);
            while (a != -1)
            {
                // The marker runs from "GetSetting[" to the next "]", both included.
                index = SQL_Query.IndexOf("]", a);
                string mm = SQL_Query.Substring(a, index - a + 1);
                string replaceString = String.Empty;

                //  Параметры запроса(в данный момент только GetSetting) обрабатываются тут, лучше положить обработку в обрабочик настроек
                // чтобы все обработки производились в одном месте 

                if (mm == "GetSetting[ReqKey]")
                    replaceString = null;
                else
                    replaceString = GlobSet.ParseGetSetting(mm, CommonEnums.RowEditorState.Default).ToString();

                SQL_Query = SQL_Query.Remove(a, index - a + 1);
                // Concatenating a null replaceString with the quotes gives '', an empty literal.
                SQL_Query = SQL_Query.Insert(a, "'" + replaceString + "'");
                a = SQL_Query.IndexOf("GetSetting[");
            }

            // Second pass: the GetCurrent[...] markers are counted first by deleting them one at a
            // time from a copy, then replaced in order of appearance.
            string delimiter1 = "GetCurrent[";
            string delimiter2 = "]";
            int count = 0;
            //Substring All
            string tmpQuery = SQL_Query;
            string s = SQL_Query;
            while (s.IndexOf(delimiter1) != -1)
            {
                s = s.Remove(s.IndexOf(delimiter1), delimiter1.Length);
                count++;
            }
            string[] result = new string[count];
            int n = 0;
            int ddd;
            while (n < count)
            {
                ddd = tmpQuery.IndexOf(delimiter1);
                if (ddd > 0)
                {
                    int OffIndex = tmpQuery.IndexOf(delimiter2, ddd, tmpQuery.Length - ddd);
                    // The offset 11 is the length of "GetCurrent[". The text between the brackets
                    // is taken, e.g. "nRecID" or "nRecID|5".
                    result[n] = tmpQuery.Substring(ddd + 11, OffIndex - ddd - 11);
                    tmpQuery = tmpQuery.Remove(ddd, OffIndex - ddd + 1);

                    string[] sss = result[n].Split('|');

                    // insert
                    if (sss.Length > 1)
                    {
                        // With a '|' the text after it is inserted literally; for "nRecID|5" the
                        // marker becomes 5.
                        tmpQuery = tmpQuery.Insert(ddd, sss[1]);
                    }
                    else
                    {
                        // Otherwise the key is matched case-insensitively against the record's key
                        // values and the escaped value is inserted. Example: "id =
                        // 'GetCurrent[nRecID]'" with nRecID = 42 becomes "id = '42'"; the quotes
                        // come from the query itself. A key with no match removes the marker and
                        // inserts nothing.
                        if (HashKeys.Count > 0)
                        {
                            foreach (DictionaryEntry de in HashKeys)
                            {
                                if (de.Key.ToString().ToLower() == sss[0].ToLower())
                                {
                                    tmpQuery = tmpQuery.Insert(ddd, SqlText(VDB.GetString(de.Value)));
                                    break;
                                }
                            }
                        }
                    }
                    n++;
                }
            }
            return (tmpQuery);
        }

        /// <summary>
        /// Получение ID родителя заданной записи
        /// </summary>
        /// <param name="cID">ID записи</param>
        /// <param name="cTable">Псевдоним записи cID</param>
        /// <param name="cParentTable">Псевдоним родительской таблицы в которой будет производиться поиск записи</param>
        /// <returns></returns>
        public string FindParent(string cID, string cTable, string cParentTable)
        {
            // Вытаскиваем поля linking
            StringCollection[] LinkingFields = GetLikningFileds(cParentTable, cTable);
            if (LinkingFields != null)
            {
                // Узнав какие поля соответствуют, мы узнаем соответствующие записи

                // Например:
                // У таблицы rec_00006_16 есть поле nRecID которое соответствует
                // rec_00006_16.nRecID == rec_00175_16.id

                // таким образом можно обьеденить запись rec_00175_16 с дочерней записью rec_00006_16 по полю nRecID

                // Так реализуется связь родитель-потомок для записей

                // Есть ли такой родитель в основной таблице?
                // !!!! каждый раз делать запрос к основной таблице очень плохо !!! //
                MyDataTable DTMain = VDB.SQLExec("select * from " + cParentTable +
                    " where " + LinkingFields[0][0] + " = ( select " + LinkingFields[1][0] + " from " + cTable + " where id = '" + SqlText(cID) + "' )");
                // !!!! каждый раз делать запрос к основной таблице очень плохо !!! //
                if (DTMain != null)
                {
                    if (DTMain.Rows.Count > 0)
                    {
                        // The parent row's id, taken from the main table while it still exists.
                        return (DTMain.GC(0, "id").ToString());
                    }
                }

                ////// ВАЖНО ///////
                DTMain = VDB.SQLExec("select top 1 cID from _Journal J where nMessageType = (select id from _MessageType where cTable = '" + SqlText(cParentTable) +
                    "' )  and cast(cMsg as xml).value('(/id)[1]','varchar(30)') =  " +
                    " ( select top 1 cast(cMsg as xml).value('(/" + LinkingFields[1][0] + ")[1]','varchar(30)') from _Journal where cID = '" + SqlText(cID) + "' )");

                if (DTMain != null)
                {
                    if (DTMain.Rows.Count > 0)
                        return (DTMain.GC(0, 0).ToString());
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Overload that asks the host for an already shown item by record id, table and operation;
        /// it returns null when no handler is attached.
        /// </summary>
        public RecItem FindParent(string id, string cTable, CommonEnums.RowEditorState State)
        {
            if (OnFindItemRequested != null)
                return OnFindItemRequested(id, cTable, State);
            return null;
        }

        /// <summary>
        /// Depth-first search of this item and its nested children for a matching cID and EditType.
        /// cTable is passed down but never compared, so a match depends on id and operation only.
        /// </summary>
        public RecItem FindItem(string id, string cTable, CommonEnums.RowEditorState State)
        {
            if (cID == id && EditType == State)
                return this;
            else
            {
                RecItem r = null;
                if (flowChilds != null)
                {

                    // The child panel only receives RecItems through the AddChild overloads, which
                    // makes the cast in the loop hold.
                    foreach (RecItem rec in flowChilds.Controls)
                    {
                        r = rec.FindItem(id, cTable, State);
                        if (r != null) return r;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Header strings are drawn on a single line and clipped to their rectangle.
        /// </summary>
        private StringFormat FormatStringsHeader = new StringFormat(StringFormatFlags.NoWrap);
        /// <summary>
        /// Turns this item into a placeholder for a record that has no journal entry in the set.
        /// The caption comes from the configuration and the header shows the user name in place of
        /// a date. The key values come from encoding the id and decoding it again. It shows as an
        /// Edit with no grid, and LogID stays unset. ChangesDate stays at DateTime.MinValue until
        /// AddChild copies a child's date into it.
        /// </summary>
        public void LoadFake(string cTableName, string id, string GUID)
        {
            XMLTableParser parser = XMLTableParser.GetInstance();
            m_TableCaption = lblTableName.Text = parser.GetTableCaption((cTableName));

            m_DateOper = UserChangerFIO = lblUser.Text = ObleNixUser.GetUserFIOByID(GUID);

            DataTable dtKey = new DataTable();
            dtKey.Columns.Add("cTableAliase", typeof(string));
            dtKey.Columns.Add("cID", typeof(string));
            dtKey.Rows.Add(cTableName, id);
            Hashtable HashKeys = null;
            HashKeys = LogSystem.DecodeKeyValuesFromLogString(cTableName,
                LogSystem.EncodeKeyValuesForLogStore(cTableName, id));

            // If the round trip yields no key values, the record's latest journal message is
            // decoded instead. Delete is then disabled, so the preview falls back to key fields.
            if (HashKeys.Count == 0)
            {
                // Попытка раскодировать
                MyDataTable dt = VDB.SQLExec("select top 1 * from _Journal where cID = '" + SqlText(id) + "' order by dDate desc");
                if (dt != null)
                    if (dt.Rows.Count > 0)
                    {
                        HashKeys = LogSystem.DecodeKeyValuesFromLogString(cTableName,
                            dt.GC(0, "cMsg").ToString());
                    }

                _isDeleteAllowed = false;
            }                    
            m_Description = GetDescription(cTableName, HashKeys);
            cID = id;
            TableName = cTableName;
            KeyValuesHash = HashKeys;
            // Placeholders never show a value grid.
            rowView.Dispose();
            rowView = null;

            imgOperation.BackgroundImage = m_OperationImage =
                Common.MediaResource.MediaResource.edit;
            tblHeader.BackColor = ColorEditRecord;
            EditType = CommonEnums.RowEditorState.Edit;
        }

        /// <summary>
        /// Формирование короткого описания записи (например Иванов И.И.)
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="HashVals"></param>
        /// <returns></returns>
        string GetDescription(string TableName, Hashtable HashVals)
        {
            // Сначала пробуем получить сформированую строку
            string currentString = null;

            string tabName = TableName;
            Hashtable hv = HashVals;
            if (OnFormatDescription != null)
                try
                {
                    currentString = OnFormatDescription(tabName, hv);
                }
                catch (Exception)
                {
                }       

            if (currentString == null)
            {
                // Составляем из полей определяущих ключ записи
                Collection<MyVal> myvals = null;

                // The key field list is built once per table and stored in the static
                // HashTableKeyMyVals. It takes fields that appear in any table index, other than
                // "id"; if there are none, it takes non-nullable fields marked as shown.
                if (HashTableKeyMyVals[TableName] == null)
                {
                    myvals = new Collection<MyVal>();

                    XMLTableParser parser = XMLTableParser.GetInstance();
                    MyValCollection myColControls = new MyValCollection();
                    MyDataGrid outValDataGrid = null;

                    //Запоняем массив контролами и управляющими командами xlm'a
                    parser.FillMyValCollection(TableName, myColControls, ref outValDataGrid);
                    Collection<string[]> Indxs = Dumper2.GetTableIndexes(TableName);

                    for (int i = 0; i < myColControls.Count; i++)
                    {
                        MyVal m = myColControls.ByIndex(i);
                        if (m.Name != "id")
                            foreach (string[] s in Indxs)
                            {
                                if (Array.IndexOf(s, m.Name) >= 0)
                                {
                                    myvals.Add(m);
                                    break;
                                }
                            }
                    }

                    if (myvals.Count == 0)
                        for (int i = 0; i < myColControls.Count; i++)
                        {
                            MyVal m = myColControls.ByIndex(i);
                            if (!m.IsNullable && m.Show != null && (bool)m.Show)
                                myvals.Add(m);
                        }
                    HashTableKeyMyVals[TableName] = myvals;
                }
                else
                    myvals = HashTableKeyMyVals[TableName];

                StringBuilder sb = new StringBuilder();

                // заменяем подставленные
                foreach (MyVal myval in myvals)
                {
                    // The cached MyVal objects are shared between items, and their Value is
                    // overwritten on every call. The values are read right away while the string
                    // is built.
                    if (HashVals.ContainsKey(myval.Name))
                    {
                        if (myval.ColumnType == MyColumnTypes.ctComboBox)
                        {
                            string s = null;
                            if (myval.ComboType == RowEditComboBoxType.ComboQuery)
                            {
                                string sql = null;

                                // The combo query is parsed into relations. Each GetCurrent
                                // relation takes the record's value of the column named before
                                // '|', in relation order, and the escaped values are formatted
                                // into the parsed query.
                                ParsedRelationString prs = FilterElementBase.ParseString(myval.ComboQuery);
                                if (prs.Relations.Count > 0)
                                {
                                    // The array has a slot for every relation, but only GetCurrent
                                    // relations fill slots. The rest stay null and become the
                                    // escaped text of a null value.
                                    object[] t_obj = new object[prs.Relations.Count];
                                    int i = 0;
                                    foreach (SimpleRel sr in prs.Relations)
                                    {
                                        if (sr.Function == RelationFunction.GetCurrent)
                                        {
                                            string[] ssource = sr.Source.Split('|');
                                            if (HashVals[ssource[0]] != null)
                                            {
                                                t_obj[i++] = HashVals[ssource[0]];
                                            }
                                            else
                                            {
                                                t_obj[i++] = null;
                                            }
                                        }
                                    }
                                    for (int hh = 0; hh < t_obj.Length; hh++)
                                    {
                                        t_obj[hh] = SqlText(VDB.GetString(t_obj[hh]));
                                    }
                                    // Doubled quotes in the parsed string are collapsed back to
                                    // single ones before string.Format fills the placeholders.
                                    sql = string.Format(prs.ParsedString.Replace("''", "'"), t_obj);
                                }
                                else
                                {
                                    sql = myval.ComboQuery;
                                }

                                MyDataTable dt = VDB.SQLExec(sql);
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    // The stored value is looked up in the mean column, and the
                                    // display column of the first match gives the text. An empty
                                    // result sets an empty string; rows with no match leave null,
                                    // which appends nothing.
                                    DataRow[] dr = dt.Select(myval.MeanColumn + "= '" +
                                        SqlText(HashVals[myval.Name].ToString()) + "'");
                                    if (dr.Length > 0)
                                    {
                                        s = dr[0][myval.DisplayColumn].ToString();
                                    }
                                }
                                else s = string.Empty;
                            }
                            else
                            {
                                // Fixed combo lists are searched in their Mean column and return
                                // the Display column.
                                DataRow[] dr = myval.ItemsTable.Select("Mean='" +
                                    SqlText(HashVals[myval.Name]) + "'");
                                if (dr.Length > 0)
                                    s = Convert.ToString(dr[0]["Display"]);
                            }
                            myval.Value = s;
                        }
                        else
                        {
                            myval.Value = HashVals[myval.Name];
                            if (myval.Value is DateTime)
                                myval.Value = ((DateTime)myval.Value).ToString("dd.MM.yyyy");
                        }
                        sb.Append(Convert.ToString(myval.Value));
                        sb.Append(", ");
                    }
                }
                // Removes the trailing ", "; an empty builder stays empty.
                if (sb.Length > 1)
                    sb.Length -= 2;

                currentString = sb.ToString();
            }
            return (currentString);
        }

        /// <summary>
        /// Creates and loads a child item from a journal id. The formatter and find request are
        /// shared with the child directly. Preview, key preview, deletion, selection and display
        /// events go through forwarding handlers that re-raise them on this item, so they reach the
        /// top item level by level.
        /// </summary>
        public void AddChild(string id, StringCollection AllIDs)
        {
            RecItem recChild = new RecItem();
            recChild.OnFormatDescription += OnFormatDescription;
            recChild.OnFindItemRequested += OnFindItemRequested;
            recChild.OnItemPreview += recChild_OnItemPreview;
            recChild.OnItemKeysPreview += recChild_OnItemKeysPreview;
            recChild.OnRealRecordDeleted += recChild_OnRealRecordDeleted;
            recChild.OnItemSelectedChanged += recChild_OnItemSelectedChanged;
            recChild.OnIsDisplayedChanged += recChild_OnIsDisplayedChanged;
            // The child is loaded before it is added to the panel, and one that failed to load is
            // not added. Its parent search is skipped because this item is passed as RecParent.
            recChild.LoadByID(id, AllIDs, this);
            // The child has already removed its id from AllIDs, even when its load failed.
            if (recChild.cID == null)
                return;
            flowChilds.Controls.Add(recChild);

            // The panel height is the sum of the children's heights, since they are stacked
            // top-down.
            int ch = 0;
            foreach (Control c in flowChilds.Controls)
            {
                ch += c.Height;
            }
            flowChilds.Height = ch;

            // Later size changes of the child recompute this panel and this item's height.
            recChild.SizeChanged += new EventHandler(recChild_SizeChanged);

            // A top item without a date is a placeholder from LoadFake. The first child attached
            // under it copies its date to this item and to every ancestor that still has
            // DateTime.MinValue, which also rewrites their header text.
            if (MainItem.ChangesDate == DateTime.MinValue)
            {
                for (RecItem Rt = this; Rt != null; Rt = Rt.ParentItem)
                {
                    if (Rt.ChangesDate == DateTime.MinValue)
                        Rt.ChangesDate = recChild.ChangesDate;
                }
            }
            MakeSize();
        }

        void recChild_OnIsDisplayedChanged(RecItem obj)
        {
            if (OnIsDisplayedChanged != null)
                OnIsDisplayedChanged(obj);
        }



        void recChild_OnItemSelectedChanged(RecItem obj)
        {
            if(OnItemSelectedChanged != null)
                OnItemSelectedChanged(obj);
        }

        void recChild_OnItemKeysPreview(RecItem p1, Hashtable p2)
        {
            if (OnItemKeysPreview != null)
                OnItemKeysPreview(p1, p2);
        }

        void recChild_OnRealRecordDeleted(string param)
        {
            if (OnRealRecordDeleted != null)
                OnRealRecordDeleted(param);
        }

        /// <summary>
        /// Attaches an item that has already been loaded. Only the formatter is wired here; the
        /// creator of the item has already connected its other events.
        /// </summary>
        public void AddChild(RecItem recChild)
        {
            recChild.OnFormatDescription += OnFormatDescription;
            flowChilds.Controls.Add(recChild);

            int ch = 0;
            foreach (Control c in flowChilds.Controls)
            {
                ch += c.Height;
            }
            flowChilds.Height = ch;

            recChild.SizeChanged += new EventHandler(recChild_SizeChanged);

            // Dates are copied up only when the attached item has one of its own, unlike the other
            // overload.
            if (MainItem.ChangesDate == DateTime.MinValue && recChild.ChangesDate != DateTime.MinValue)
            {
                for (RecItem Rt = this; Rt != null; Rt = Rt.ParentItem)
                {
                    if (Rt.ChangesDate == DateTime.MinValue)
                        Rt.ChangesDate = recChild.ChangesDate;
                }
            }
            MakeSize();
        }

        void recChild_SizeChanged(object sender, EventArgs e)
        {
            // When this item still has a grid, the sum starts from the grid's height and the
            // children's heights are added to it.
            int ch = 0;
            if (rowView != null && !rowView.IsDisposed)
                ch = rowView.Height;
            foreach (Control c in flowChilds.Controls)
            {
                ch += c.Height;
            }
            flowChilds.Height = ch;
            MakeSize();
        }

        /// <summary>
        /// Height is the header alone when collapsed or when the content sums to exactly 1;
        /// otherwise it is the header plus the grid and child panel. Example: grid 44 and children
        /// 60 give 20 + 104 = 124 when expanded, and 20 when collapsed.
        /// </summary>
        public void MakeSize()
        {
            int newHeight = 0;
            if (rowView != null)
                newHeight += rowView.Height;

            if (HasChilds)
                newHeight += flowChilds.Height;

            if (Collapsed || newHeight == 1)
                Height = HeaderHeight;
            else
                Height = HeaderHeight + newHeight;
        }

        private void imgPlusMinus_Click(object sender, EventArgs e)
        {
            Collapsed = !Collapsed;
        }

        /// <summary>
        /// Children follow the panel width minus twice their margin. Items are built with a zero
        /// margin, so each takes the full width.
        /// </summary>
        private void flowChilds_SizeChanged(object sender, EventArgs e)
        {
            foreach (Control c in flowChilds.Controls)
            {
                c.Width = flowChilds.Width - c.Margin.All * 2;
            }
        }

        /// <summary>
        /// Коллапсирование ветки
        /// </summary>
        private bool _Collapsed = false;
        /// <summary>
        /// Setting Collapsed first resizes the item, then marks the direct children displayed or
        /// not, then raises OnCollapsedChange. Deeper descendants keep their own flag. The
        /// plus/minus image is shown only for items with children or Edit entries, which have a
        /// grid to expand.
        /// </summary>
        public bool Collapsed
        {
            set
            {
                _Collapsed = value;
                MakeSize();
                if (flowChilds != null && flowChilds.Controls.Count > 0)
                {
                    foreach (Control c in flowChilds.Controls)
                    {
                        if (c is RecItem)
                            (c as RecItem).IsDisplayed = !value;
                    }
                }
                if (OnCollapsedChange != null)
                    OnCollapsedChange(this, null);
                #region Позиционирование изображения
                if (HasChilds || EditType == CommonEnums.RowEditorState.Edit)
                {
                    if (value)//Collapsed
                    {
                        m_PlusMinusImage = Common.MediaResource.MediaResource.box_plus;
                    }
                    else
                    {
                        m_PlusMinusImage = Common.MediaResource.MediaResource.box_minus;
                    }
                }
                else
                {
                    m_PlusMinusImage = null;
                }
                #endregion
            }
            get
            {
                return _Collapsed;
            }
        }

        public event EventHandler OnCollapsedChange;

        /// <summary>
        /// Walks up the control tree past the child panel to the nearest RecItem. Stops with null
        /// at a Form or at the top of the tree.
        /// </summary>
        public RecItem ParentItem
        {
            get
            {
                Control parent = Parent;
                while (!(parent is Form) && !(parent is RecItem) && parent != null)
                    parent = parent.Parent;

                if (parent != null)
                    if (parent is RecItem)
                        return parent as RecItem;

                return null;
            }
        }

        /// <summary>
        /// The top-most RecItem of this branch; it is the item itself when it has no RecItem
        /// ancestor.
        /// </summary>
        public RecItem MainItem
        {
            get
            {
                RecItem res = this;
                for (RecItem it = this; it != null; it = it.ParentItem)
                    res = it;

                return res;
            }
        }

        public bool HasChilds
        {
            get
            {
                // False after a Data.Del load disposes the panel, as well as when the panel is
                // empty.
                return flowChilds != null && flowChilds.Controls.Count > 0;
            }
        }

        /// <summary>
        /// Сгенерированные списки описаний записей, для отображения комментариев по записям
        /// </summary>
        private static HashTableTypedDouble<string, Collection<MyVal>> HashTableKeyMyVals = new HashTableTypedDouble<string, Collection<MyVal>>();

        /// <summary>
        /// Имя таблицы
        /// </summary>
        public string TableName;

        /// <summary>
        /// ID в запись в журнале
        /// </summary>
        public string LogID;
        /// <summary>
        /// ID записи из таблицы LogID
        /// </summary>
        public string cID;

        /// <summary>
        /// Высота заголвка
        /// </summary>
        public static int HeaderHeight = 20;

        /// <summary>
        /// Тип операции записи
        /// </summary>
        public CommonEnums.RowEditorState EditType;
		
        /// <summary>
        /// Пользователь производивший запись
        /// </summary>
        public string UserChangerFIO;

        /// <summary>
        /// Обьект выбран
        /// </summary>
        bool _Selected;
        /// <summary>
        /// Обьект выбран
        /// </summary>
        public bool Selected
        {
            // The background is recolored on every set, even when the value is unchanged; states
            // other than Add, Edit and Deleted keep their color. The event fires only when the
            // value actually changes.
            set
            {
                if (value) {
                    switch (EditType)
                    {
                        case CommonEnums.RowEditorState.Deleted:
                            BackColor = ColorRemoveRecordSelected;
                            break;
                        case CommonEnums.RowEditorState.Add:
                            BackColor = ColorAddRecordSelected;
                            break;
                        case CommonEnums.RowEditorState.Edit:
                            BackColor = ColorEditRecordSelected;
                            break;

                    }
                }
                else {
                    switch (EditType)
                    {
                        case CommonEnums.RowEditorState.Deleted:
                            BackColor = ColorRemoveRecord;
                            break;
                        case CommonEnums.RowEditorState.Add:
                            BackColor = ColorAddRecord;
                            break;
                        case CommonEnums.RowEditorState.Edit:
                            BackColor = ColorEditRecord;
                            break;
                            
                    }
                }
                if (value != _Selected) {
                    _Selected = value;
                    if (OnItemSelectedChanged != null)
                        OnItemSelectedChanged(this);
                }
            }
            get { return _Selected; }
        }

        /// <summary>
        /// Изображение операции, показываемое после (+/-)
        /// </summary>
        Image m_OperationImage;

        /// <summary>
        /// DateTime.MinValue means no date is known yet, which AddChild checks when copying dates
        /// upward.
        /// </summary>
        DateTime _ChangesDate = DateTime.MinValue;

        public DateTime ChangesDate
        {
            // The header text is rebuilt from the date and the current UserChangerFIO, so
            // UserChangerFIO must be set before this for the user to appear.
            set
            {
                _ChangesDate = value;
                m_DateOper = lblUser.Text = 
                    String.Format("{0} - {1}", value, UserChangerFIO);
            }
            get
            {
                return _ChangesDate;
            }
        }

        /// <summary>
        /// Объект показваемый в крайней левой части (+/-)
        /// </summary>
        Image m_PlusMinusImage;

        #region Перегрузки
        bool _IsDisplayed = true;

        public bool IsDisplayed
        {
            get
            {
                return (_IsDisplayed);
            }
            // The event fires only on an actual change; while hidden, OnPaint draws nothing.
            set
            {
                bool old = _IsDisplayed;
                _IsDisplayed = value;
                if (old != _IsDisplayed && OnIsDisplayedChanged != null)
                    OnIsDisplayedChanged(this);
            }
        }

        public event Action<RecItem> OnIsDisplayedChanged;

        /// <summary>
        /// Left 20 x 20 square for the plus/minus image.
        /// </summary>
        RectangleF m_PlusMinusRect = new RectangleF(0, 0, 20, 20);

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The header layout scales with the width, so a resize repaints the whole control.
            Refresh();
        }

        /// <summary>
        /// На перерисовку
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (IsDisplayed)
            {
                if (e.ClipRectangle.Width > 0)
                {
                    // After the 20-pixel plus/minus area, the icon takes an h x h square, then the
                    // caption 2w, the description 2w and the user w, with w = (Width - 20) / 5.
                    // Example: Width 520 and Height 20 give w = 100: icon 20..40, caption 40..240,
                    // description 240..440, user 440..540.
                    int h = Height;
                    int w = (Width - 20) / 5; // делим на 5 части                             

                    RectangleF rt_plusminus = new RectangleF(m_PlusMinusRect.Right, 0, h, h);
                    RectangleF rt_caption = new RectangleF(rt_plusminus.Right, rt_plusminus.Y, 2 * w, h);
                    RectangleF rt_description = new RectangleF(rt_caption.Right, rt_plusminus.Y, 2 * w, h);
                    RectangleF rt_user = new RectangleF(rt_description.Right, rt_plusminus.Y, w, h);                   
                    e.Graphics.FillRectangle(new SolidBrush(BackColor), e.ClipRectangle);
                    if (m_PlusMinusImage != null)
                        e.Graphics.DrawImage(m_PlusMinusImage, m_PlusMinusRect);
                    // The operation image is not null-checked; LoadFake and each of LoadByID's
                    // three operation branches assign it.
                    e.Graphics.DrawImage(m_OperationImage, rt_plusminus);                    
                    e.Graphics.DrawString(m_TableCaption, Font, Brushes.Black, rt_caption, FormatStringsHeader);
                    e.Graphics.DrawString(m_Description, Font, Brushes.Black, rt_description, FormatStringsHeader);
                    e.Graphics.DrawString(m_DateOper, Font, Brushes.Black, rt_user, FormatStringsHeader);
                }
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Requests the history of this entry by its journal id; placeholders pass a null LogID.
        /// </summary>
        private void просмотрИсторииЭтойЗаписиToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (OnItemHistoryRequested != null) OnItemHistoryRequested(this, LogID);
        }

        private void recChild_OnItemPreview(RecItem p1, string p2)
        {
            if (OnItemPreview != null)
                OnItemPreview(p1, p2);
        }

        /// <summary>
        /// While the record exists in its main table, the preview is requested by record id;
        /// otherwise the stored key values are offered instead.
        /// </summary>
        private void просмотрToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_isDeleteAllowed)
            {
                if (OnItemPreview != null)
                    OnItemPreview(this, cID);
            }
            else// Ищем хоть что-нибудь для просмотра
            {
                if (OnItemKeysPreview != null)
                    OnItemKeysPreview(this, KeyValuesHash);
            }
        }

        private void lblTableName_DoubleClick(object sender, EventArgs e)
        {
            if (_isDeleteAllowed)
            {
                if (OnItemPreview != null)
                    OnItemPreview(this, cID);
            }
            else// Ищем хоть что-нибудь для просмотра
            {
                if (OnItemKeysPreview != null)
                    OnItemKeysPreview(this, KeyValuesHash);
            }
        }

        /// <summary>
        /// Оператор обработки двойного клика должен получить 
        /// запись из логов по следующему ключу 
        /// 
        /// TableName, cID
        /// </summary>
        public event SimpleTemplateDouble<RecItem, string> OnItemHistoryRequested;
        public event SimpleTemplateDouble<RecItem, string> OnItemPreview;
        public event SimpleTemplateDouble<RecItem, Hashtable> OnItemKeysPreview;
        // Событие при удалении записи из таблицы
        public event SimpleTemplateDelegate<string> OnRealRecordDeleted;
        /// <summary>
        /// Deletes the record from its main table inside a transaction. On error the transaction is
        /// rolled back and the item is left unchanged. After a commit, the item switches to
        /// key-field preview and disables deletion.
        /// </summary>
        private void удалитьToolStripMenuItem_Click(object sender, EventArgs e)
        {
            VDB.begin();
            VDB.SQLExec("delete from " + TableName + " where id = '" + SqlText(cID) + "'");
            if (VDB.isError())
            {
                VDB.rollback();
                return;
            }
            VDB.commit();
            _isDeleteAllowed = false;
            удалитьToolStripMenuItem.Enabled = false;
            просмотрToolStripMenuItem.Text = "Просмотреть ключевые поля";
        }

        /// <summary>
        /// True while the record is known to exist in its main table; LoadByID and LoadFake can
        /// clear it.
        /// </summary>
        bool _isDeleteAllowed = true;
        /// <summary>
        /// Host search for a shown item, given record id, table alias and operation type; it
        /// returns null when nothing matches.
        /// </summary>
        public event SimpleRetTemplate3<RecItem, string, string, CommonEnums.RowEditorState> OnFindItemRequested;

        public event Action<RecItem> OnItemSelectedChanged;

        /// <summary>
        /// A click raises both OnMouseDown and OnClick, but the second Selected = true changes
        /// nothing and raises no event.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Selected = true;      
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Selected = true;            
        }
        #endregion

        /// <summary>
        /// Debug text giving the displayed flag and the vertical position.
        /// </summary>
        public override string ToString()
        {
            return _IsDisplayed.ToString() + " " + this.Top.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The constructor later disposes the header panel, header table and
        /// collapse picture created here, and LoadByID or LoadFake may dispose rowView and
        /// flowChilds depending on the operation.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblTableName = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.просмотрToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.удалитьToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.просмотрИсторииЭтойЗаписиToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flowChilds = new System.Windows.Forms.FlowLayoutPanel();
            this.pnlHead = new System.Windows.Forms.Panel();
            this.tblHeader = new System.Windows.Forms.TableLayoutPanel();
            this.imgOperation = new System.Windows.Forms.PictureBox();
            this.lblUser = new System.Windows.Forms.Label();
            this.lblShortDescription = new System.Windows.Forms.Label();
            this.picCollapse = new System.Windows.Forms.PictureBox();
            this.rowView = new RowEditor();
            this.contextMenuStrip1.SuspendLayout();
            this.pnlHead.SuspendLayout();
            this.tblHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgOperation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCollapse)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTableName
            // 
            this.lblTableName.AutoSize = true;
            this.lblTableName.ContextMenuStrip = this.contextMenuStrip1;
            this.lblTableName.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblTableName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTableName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblTableName.Location = new System.Drawing.Point(23, 0);
            this.lblTableName.Name = "lblTableName";
            this.lblTableName.Size = new System.Drawing.Size(274, 20);
            this.lblTableName.TabIndex = 0;
            this.lblTableName.Text = "Пожары";
            this.lblTableName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTableName.DoubleClick += new System.EventHandler(this.lblTableName_DoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.просмотрToolStripMenuItem,
            this.удалитьToolStripMenuItem,
            this.toolStripMenuItem1,
            this.просмотрИсторииЭтойЗаписиToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(313, 76);
            // 
            // просмотрToolStripMenuItem
            // 
            this.просмотрToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.просмотрToolStripMenuItem.Name = "просмотрToolStripMenuItem";
            this.просмотрToolStripMenuItem.Size = new System.Drawing.Size(312, 22);
            this.просмотрToolStripMenuItem.Text = "Просмотр";
            this.просмотрToolStripMenuItem.Click += new System.EventHandler(this.просмотрToolStripMenuItem_Click);
            // 
            // удалитьToolStripMenuItem
            // 
            this.удалитьToolStripMenuItem.Name = "удалитьToolStripMenuItem";
            this.удалитьToolStripMenuItem.Size = new System.Drawing.Size(312, 22);
            this.удалитьToolStripMenuItem.Text = "Удалить запись из основной таблицы";
            this.удалитьToolStripMenuItem.Visible = false;
            this.удалитьToolStripMenuItem.Click += new System.EventHandler(this.удалитьToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(309, 6);
            // 
            // просмотрИсторииЭтойЗаписиToolStripMenuItem
            // 
            this.просмотрИсторииЭтойЗаписиToolStripMenuItem.Name = "просмотрИсторииЭтойЗаписиToolStripMenuItem";
            this.просмотрИсторииЭтойЗаписиToolStripMenuItem.Size = new System.Drawing.Size(312, 22);
            this.просмотрИсторииЭтойЗаписиToolStripMenuItem.Text = "Просмотр истории только текущей записи";
            this.просмотрИсторииЭтойЗаписиToolStripMenuItem.Click += new System.EventHandler(this.просмотрИсторииЭтойЗаписиToolStripMenuItem_Click);
            // 
            // flowChilds
            // 
            this.flowChilds.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.flowChilds.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowChilds.Location = new System.Drawing.Point(30, 64);
            this.flowChilds.Margin = new System.Windows.Forms.Padding(0);
            this.flowChilds.Name = "flowChilds";
            this.flowChilds.Size = new System.Drawing.Size(707, 354);
            this.flowChilds.TabIndex = 1;
            // 
            // pnlHead
            // 
            this.pnlHead.ContextMenuStrip = this.contextMenuStrip1;
            this.pnlHead.Controls.Add(this.tblHeader);
            this.pnlHead.Controls.Add(this.picCollapse);
            this.pnlHead.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHead.Location = new System.Drawing.Point(0, 0);
            this.pnlHead.Name = "pnlHead";
            this.pnlHead.Size = new System.Drawing.Size(740, 20);
            this.pnlHead.TabIndex = 0;
            // 
            // tblHeader
            // 
            this.tblHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tblHeader.BackColor = System.Drawing.SystemColors.ControlDark;
            this.tblHeader.ColumnCount = 4;
            this.tblHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tblHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
            this.tblHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
            this.tblHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tblHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tblHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tblHeader.Controls.Add(this.imgOperation, 0, 0);
            this.tblHeader.Controls.Add(this.lblTableName, 1, 0);
            this.tblHeader.Controls.Add(this.lblUser, 3, 0);
            this.tblHeader.Controls.Add(this.lblShortDescription, 2, 0);
            this.tblHeader.Location = new System.Drawing.Point(18, 0);
            this.tblHeader.Margin = new System.Windows.Forms.Padding(0);
            this.tblHeader.Name = "tblHeader";
            this.tblHeader.RowCount = 1;
            this.tblHeader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblHeader.Size = new System.Drawing.Size(722, 20);
            this.tblHeader.TabIndex = 0;
            // 
            // imgOperation
            // 
            this.imgOperation.BackgroundImage = Common.Properties.Resources.nav_right_green;
            this.imgOperation.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.imgOperation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imgOperation.Location = new System.Drawing.Point(0, 0);
            this.imgOperation.Margin = new System.Windows.Forms.Padding(0);
            this.imgOperation.Name = "imgOperation";
            this.imgOperation.Size = new System.Drawing.Size(20, 20);
            this.imgOperation.TabIndex = 5;
            this.imgOperation.TabStop = false;
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.ContextMenuStrip = this.contextMenuStrip1;
            this.lblUser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblUser.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblUser.Location = new System.Drawing.Point(583, 0);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(136, 20);
            this.lblUser.TabIndex = 0;
            this.lblUser.Text = "Администратор";
            this.lblUser.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblUser.DoubleClick += new System.EventHandler(this.lblTableName_DoubleClick);
            // 
            // lblShortDescription
            // 
            this.lblShortDescription.AutoSize = true;
            this.lblShortDescription.ContextMenuStrip = this.contextMenuStrip1;
            this.lblShortDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblShortDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblShortDescription.Location = new System.Drawing.Point(303, 0);
            this.lblShortDescription.Name = "lblShortDescription";
            this.lblShortDescription.Size = new System.Drawing.Size(274, 20);
            this.lblShortDescription.TabIndex = 0;
            this.lblShortDescription.Text = "Номер сорок шесть";
            this.lblShortDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblShortDescription.DoubleClick += new System.EventHandler(this.lblTableName_DoubleClick);
            // 
            // picCollapse
            // 
            this.picCollapse.Image = Common.Properties.Resources.plug_32;
            this.picCollapse.Location = new System.Drawing.Point(0, 0);
            this.picCollapse.Margin = new System.Windows.Forms.Padding(0);
            this.picCollapse.Name = "picCollapse";
            this.picCollapse.Size = new System.Drawing.Size(15, 20);
            this.picCollapse.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picCollapse.TabIndex = 6;
            this.picCollapse.TabStop = false;
            this.picCollapse.Click += new System.EventHandler(this.imgPlusMinus_Click);
            // 
            // rowView
            // 
            this.rowView.AutoSize = true;
            this.rowView.BackColor = System.Drawing.SystemColors.Control;
            this.rowView.Btn_SaveUpdate = null;
            this.rowView.ControlWidth = 200;
            this.rowView.HasChanges = false;
            this.rowView.LabelWidth = 240;
            this.rowView.Location = new System.Drawing.Point(30, 20);
            this.rowView.Margin = new System.Windows.Forms.Padding(0);
            this.rowView.Name = "rowView";
            this.rowView.Padding = new System.Windows.Forms.Padding(1);
            this.rowView.Size = new System.Drawing.Size(97, 44);
            this.rowView.TabIndex = 0;
            // 
            // RecItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Controls.Add(this.rowView);
            this.Controls.Add(this.flowChilds);
            this.Controls.Add(this.pnlHead);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "RecItem";
            this.Size = new System.Drawing.Size(740, 418);
            this.contextMenuStrip1.ResumeLayout(false);
            this.pnlHead.ResumeLayout(false);
            this.tblHeader.ResumeLayout(false);
            this.tblHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgOperation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCollapse)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
