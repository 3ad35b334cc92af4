/*
 * Writes audit records into the _Journal table through VDB, and for edited rows also writes one
 * _JournalRecDiff row per changed column. Every AddRec overload fills a Hashtable with column
 * values and inserts it, and each one returns at once while the static Active flag is false. An
 * edit form is tracked by taking a snapshot of its control values in AttachToEditForm. LogAction
 * later compares that snapshot with the current values, and the editor is detached either by
 * LogAction or when its form closes. EncodeKeyValuesForLogStore reduces a row's values to index
 * and required fields and turns them into an XML fragment, and DecodeKeyValuesFromLogString turns
 * such a fragment back into typed values.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Collections.Specialized;
using System.Windows.Forms;
using Torsalin.ReferenceCollector;
using DataBaseSQLite;
using System.Xml;
using Torsalin.Interfaces.Logging;
using Torsalin.Exceptions;
using Common.Dumper;
using Common.Filter.FilterElements;
using Common.Filter;
using Common.MyXML;
using Interfaces;
using static Interfaces.CommonEnums;
namespace Common
{
    /// <summary>
    /// Логирование системных событий, администрирования и изменения данных в таблицах.
    /// </summary>
    public class LogSystem
    {
        /// <summary>
        /// Обработчик события декодирования параметров "Таблица, ключ, значение" перед записью в Store.
        /// </summary>
        public static event FormatKeyValuesForLogStoreDelegate FormatKeyValuesForLogStore;
        /// <summary>
        /// Обработчик события декодирования параметров "Таблица, ключ, значение" из  Store.
        /// </summary>
        public static event DecodeLogStoreForKeyValuesDelegate DecodeLogStoreForKeyValues;


        /// <summary>
        /// Master switch for journaling: while it is false every AddRec overload returns without
        /// writing, and the overloads that return an id return null. NewLogSection,
        /// CloseLogSession, LogEditAction and LogAction do not read this flag.
        /// </summary>
        public static bool Active = true;

        /// <summary>
        /// Read only by LogAction: while it is false LogAction returns before it takes the snapshot
        /// or detaches the editor, so the editor stays registered until its form closes.
        /// </summary>
        public static bool ActiveRecDiff = true;

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' literal in the concatenated SQL
        /// below, e.g. O'Neil becomes O''Neil; null stays null, and concatenating null yields an
        /// empty literal ''.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Добавляет запись в журнал, используя параметры.
        /// </summary>
        /// <param name="cAbonent">Телефон абонента.</param>
        /// <param name="RecCategory"> Категория записи.</param>
        public static void AddRec(string cAbonent, string cChannel, string cServerLogin, int Operation, string nQuality, string cMsg, RecordCategoriesEnum RecCategory, string cMessageType, string cTableAliase, string cID, string[] PossibleTemplates)
        {
            if (!Active)
            {
                return;
            }
            string useTemplate = null;
            MyDataTable ri_dt;
            // Templates are checked from the last element to the first, and the first id found in
            // _JournalTemplate wins, so later entries take priority: with {"A","B"} and both
            // present, "B" is used. If none exists nothing is written. PossibleTemplates must not
            // be null.
            for (int i = PossibleTemplates.Length - 1; i >= 0; i--)
            {
                ri_dt = VDB.SQLExec("select * from _JournalTemplate where id='" + SqlText(PossibleTemplates[i]) + "'");
                if (ri_dt != null && ri_dt.Rows.Count > 0)
                {
                    useTemplate = PossibleTemplates[i];
                    break;
                }
            }
            if (useTemplate != null)
            {
                var _tmp = new Hashtable();
                _tmp["id"] = cGuid.Guid();
                if (!String.IsNullOrEmpty(cAbonent))
                {
                    // The abonent is matched by casting cVip to an integer in SQL and comparing it
                    // with the given text; when no row matches, idAbonent is simply left out of
                    // the insert.
                    ri_dt = VDB.SQLExec("select id from _Abonent where cast(cVip as int)='" + SqlText(cAbonent) + "'");
                    if (ri_dt != null && ri_dt.Rows.Count > 0)
                    {
                        _tmp["idAbonent"] = ri_dt.GC(0, 0).ToString();
                    }
                }
                _tmp["nChannelID"] = cChannel;
                _tmp["cServerLoginID"] = cServerLogin;
                _tmp["nQuality"] = nQuality;
                _tmp["cMsg"] = cMsg;
                // Operation codes from this overload are shifted by 100, so Operation 3 is stored
                // as "103"; the other overloads use +50 (GIS), 10 (notification), 20 (audit
                // export), 4 and 5 (session start and stop), which keeps their ranges apart.
                _tmp["nOperationType"] = (Operation + 100).ToString();
                _tmp["nRecordGroup"] = ((int)RecCategory).ToString();
                _tmp["nMessageType"] = cMessageType;
                _tmp["cTableAliase"] = cTableAliase;
                _tmp["cID"] = cID;
                _tmp["cJournalTemplate"] = useTemplate;

                // This overload reads Sets.GlobSet.CMFC.CurrentUser directly, so a current user
                // must be set before it is called.
                _tmp["cUserID"] = Sets.GlobSet.CMFC.CurrentUser.GUID;
                VDB.InsertInto("_Journal", ref _tmp);
            }
        }

        /// <summary>
        /// Journals an add, edit or delete of a record without comparing values. Any exception is
        /// logged and not rethrown, and the id assigned at the start of the try is returned even if
        /// the insert fails afterwards.
        /// </summary>
        public static string AddRec(LogAboutEditing EditType, string Aliase, string GUID, string cSessionID, string RecordDescriptor)
        {
            if (!Active)
            {
                return null;
            }
            string ID = null;
            try
            {
                // A GUID that is null or longer than 10 characters is replaced by an empty string
                // before it is stored in cID, e.g. a 36-character string becomes "".
                if (GUID == null || GUID.Length > 10)
                {
                    GUID = "";    //GUIDs must be 10 chars long
                }
                var jc_HT = new Hashtable();
                jc_HT["id"] = ID = cGuid.Guid();
                // The full alias, including any service prefix, is kept for cTableAliase; only the
                // local variable Aliase is shortened below.
                string TableAliase = Aliase;
                string TableName;
                XMLTableParser XTP;
                // An alias with a backslash selects a service-specific parser: for
                // "Svc\\Sub\\Orders" the instance is "Svc\\Sub" and the alias looked up is
                // "Orders"; without a backslash the default instance is used.
                if (!Aliase.Contains("\\"))
                {
					XTP = XMLTableParser.GetInstance();
				}
                else
                {
                    XTP = XMLTableParser.GetInstance(Aliase.Substring(0, Aliase.LastIndexOf('\\')));
                    Aliase = Aliase.Substring(Aliase.LastIndexOf('\\') + 1);
                }
                TableName = XTP.GetTableName(Aliase);
                // The message type is found by physical table name; when no _MessageType row
                // matches, nMessageType stays unset.
                MyDataTable di_Start = VDB.SQLExec("select id from _MessageType where cTable='" + SqlText(TableName) + "'");
                if (di_Start != null && di_Start.Rows.Count > 0)
                {
                    jc_HT["nMessageType"] = di_Start.GC(0, 0).ToString();
                }
                jc_HT["nOperationType"] = ((int)EditType).ToString();
                jc_HT["nRecordGroup"] = ((int)RecordCategoriesEnum.System).ToString();  //system
                jc_HT["cTableAliase"] = TableAliase;
                jc_HT["cID"] = GUID;
                jc_HT["cMsg"] = RecordDescriptor;
                jc_HT["cUserID"] = Sets.GlobSet.CMFC.CurrentUser.GUID;
                jc_HT["cSessionID"] = cSessionID;
                // Only the three edit kinds get a template; any other LogAboutEditing value is
                // inserted without cJournalTemplate.
                switch (EditType)
                {
                    case LogAboutEditing.AddedRecord:
                        jc_HT["cJournalTemplate"] = "Data.Add";
                        break;
                    case LogAboutEditing.EditedRecord:
                        jc_HT["cJournalTemplate"] = "Data.Edit";
                        break;
                    case LogAboutEditing.RemovedRecord:
                        jc_HT["cJournalTemplate"] = "Data.Del";
                        break;
                }

                var dr = VDB.InsertInto("_Journal", ref jc_HT, false);
                // A false result from InsertInto is reported through the logger with VDB's last
                // error text instead of throwing.
                if (!dr)
                {
                    RC.Get<ILog>().Error(VDB.getLastError());
                }
            }
            catch (Exception ex)
            {
                RC.Get<ILog>().Error(ex);
            }
            return ID;
        }

        /// <summary>
        /// Добавляет запись в журнал если value1:value2:etc отличаются.
        /// </summary>
        public static string AddRec(LogAboutEditing EditType, string Aliase, string GUID, string cSessionID, string RecordDescriptor, MyDataTable oldValues, Hashtable newValues)
        {
            if (!Active)
            {
                return null;
            }
            if (GUID == null || GUID.Length > 10)
            {
                GUID = "";    //GUIDs must be 10 chars long
            }
            var jc_HT = new Hashtable();
            string ID = null;
            jc_HT["id"] = ID = cGuid.Guid();
            string TableAliase = Aliase;
            string TableName;
            XMLTableParser XTP;
            if (!Aliase.Contains("\\"))
            {
				XTP = XMLTableParser.GetInstance();
			}
            else
            {
                XTP = XMLTableParser.GetInstance(Aliase.Substring(0, Aliase.LastIndexOf('\\')));
                Aliase = Aliase.Substring(Aliase.LastIndexOf('\\') + 1);
            }
            TableName = XTP.GetTableName(Aliase);
            MyDataTable di_Start = VDB.SQLExec("select id from _MessageType where cTable='" + SqlText(TableName) + "'");
            if (di_Start != null && di_Start.Rows.Count > 0)
            {
                jc_HT["nMessageType"] = di_Start.GC(0, 0).ToString();
            }
            jc_HT["nOperationType"] = ((int)EditType).ToString();
            jc_HT["nRecordGroup"] = ((int)RecordCategoriesEnum.System).ToString();  //system
            jc_HT["cTableAliase"] = TableAliase;
            jc_HT["cID"] = GUID;
            jc_HT["cMsg"] = RecordDescriptor;
            jc_HT["cUserID"] = Sets.GlobSet.CMFC.CurrentUser.GUID;
            jc_HT["cSessionID"] = cSessionID;
            switch (EditType)
            {
                case LogAboutEditing.AddedRecord:
                    jc_HT["cJournalTemplate"] = "Data.Add";
                    break;
                case LogAboutEditing.EditedRecord:
                    jc_HT["cJournalTemplate"] = "Data.Edit";
                    break;
                case LogAboutEditing.RemovedRecord:
                    jc_HT["cJournalTemplate"] = "Data.Del";
                    break;
            }
            // The journal id is kept so that the diff rows written by LogEditAction point back to
            // this journal row through id_journal.
            string ocJournal = jc_HT["id"].ToString();

            // Adds and deletes are always journaled. An edit is journaled, together with its
            // per-column diffs, only when ValuesIsEqual finds a difference, and the journal row is
            // inserted before the diffs that reference it.
            if (EditType == LogAboutEditing.EditedRecord)
            {
                if (!ValuesIsEqual(oldValues, newValues))
                {
                    VDB.InsertInto("_Journal", ref jc_HT, false);
                    LogEditAction(Aliase, oldValues, newValues, ocJournal);
                }
            }
            else
            {
                VDB.InsertInto("_Journal", ref jc_HT, false);
            }
            return ID;
        }

        /// <summary>
        /// Compares only the first row of oldValues, which therefore needs at least one row, with
        /// newValues. It skips id, dedit and cedit without regard to case, and skips columns whose
        /// exact name is not a key in newValues. Object.Equals compares boxed types too, so an old
        /// Int64 5 and a new Int32 5 count as different and return false.
        /// </summary>
        public static bool ValuesIsEqual(MyDataTable oldValues, Hashtable newValues)
        {
            foreach(DataColumn dc in oldValues.Columns)
            {
                if(dc.ColumnName.ToLower() == "id") continue;
                if (dc.ColumnName.ToLower() == "dedit") continue;
                if (dc.ColumnName.ToLower() == "cedit") continue;
                if (!newValues.ContainsKey(dc.ColumnName)) continue;
                object newValue = newValues[dc.ColumnName];
                object oldValue = oldValues.Rows[0][dc.ColumnName];
                if(!Object.Equals(newValue, oldValue))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Добавляет запись в журнал, используя параметры.
        /// </summary>
        /// <param name="RecCategory"> Категория записи.</param>
        public static void AddRec(string cAbonentVip, RecordCategoriesEnum RecCategory, GISOperationEnum GisOperation, string cMessage, string idForData, string TableName)
        {
            if (!Active)
            {
                return;
            }
            var jc_HT = new Hashtable();
            MyDataTable di_Start = null;
            jc_HT["id"] = cGuid.Guid();
            // As in the first overload, the abonent id is added only when the cast cVip lookup
            // finds a row.
            if (!String.IsNullOrEmpty(cAbonentVip))
            {
                di_Start = VDB.SQLExec("select id from _Abonent where cast(cVip as int)='" + SqlText(cAbonentVip) + "'");
                if (di_Start != null && di_Start.Rows.Count > 0)
                {
                    jc_HT["idAbonent"] = di_Start.GC(0, 0).ToString();
                }
            }
            jc_HT["nRecordGroup"] = ((int)RecCategory).ToString();
            jc_HT["nOperationType"] = ((int)GisOperation + 50).ToString();
            jc_HT["cMsg"] = cMessage;
            jc_HT["cTableAliase"] = TableName;
            jc_HT["cID"] = idForData;
            jc_HT["cUserID"] = Sets.GlobSet.CMFC.CurrentUser.GUID;
            jc_HT["cJournalTemplate"] = "GIS";
            VDB.InsertInto("_Journal", ref jc_HT);

        }

        /// <summary>
        /// System notification with fixed operation code 10 and template "System.Notification".
        /// </summary>
        public static void AddRec(RecordCategoriesEnum RecCategory, string cMessage)
        {
            if (!Active)
            {
                return;
            }
            var jc_HT = new Hashtable();
            jc_HT["id"] = cGuid.Guid();
            jc_HT["nRecordGroup"] = ((int)RecCategory).ToString();
            jc_HT["nOperationType"] = 10;
            jc_HT["cMsg"] = cMessage;
            // The user id is written only when both CMFC and CurrentUser exist, so this overload
            // still works when no user is available.
            if(Sets.GlobSet.CMFC != null && Sets.GlobSet.CMFC.CurrentUser != null) {
            jc_HT["cUserID"] = Sets.GlobSet.CMFC.CurrentUser.GUID;
            }
            jc_HT["cJournalTemplate"] = "System.Notification";
            VDB.InsertInto("_Journal", ref jc_HT);

        }

        /// <summary>
        /// Writes a notification journal row and then an _AuditExport row whose id_journal holds
        /// that row's id; the journal row is inserted first because the export row refers to it.
        /// </summary>
        public static void AddRec(DateTime dtDate, string cMessage, string sReports, bool bCopyDay, bool bCopyMonth)
        {
            if (!Active)
            {
                return;
            }
            var jc_HT = new Hashtable();
            string cIDJournal = cGuid.Guid();
            jc_HT["id"] = cIDJournal;
            jc_HT["nRecordGroup"] = ((int)RecordCategoriesEnum.System).ToString();
            jc_HT["nOperationType"] = 20;
            jc_HT["cMsg"] = cMessage;
            // Same guard as the notification overload: cUserID is omitted when there is no current
            // user.
            if(Sets.GlobSet.CMFC != null && Sets.GlobSet.CMFC.CurrentUser != null) {
            jc_HT["cUserID"] = Sets.GlobSet.CMFC.CurrentUser.GUID;
            }
            jc_HT["cJournalTemplate"] = "System.Notification";
            VDB.InsertInto("_Journal", ref jc_HT);

            jc_HT.Clear();
            // A fresh Hashtable is used for the second insert so that no journal column carries
            // over into the _AuditExport row.
            jc_HT = new Hashtable();
            jc_HT["id"] = cGuid.Guid();
            jc_HT["id_journal"] = cIDJournal;
            jc_HT["dDateReports"] = dtDate;
            jc_HT["cReport"] = sReports;
            jc_HT["bCopyDay"] = bCopyDay;
            jc_HT["bCopyMonth"] = bCopyMonth;
            VDB.InsertInto("_AuditExport", ref jc_HT);

        }



        #region " Денормализованое редактирование форм "
        /// <summary>
        /// Editors currently attached for change tracking; it is a plain Collection, so duplicates
        /// are allowed.
        /// </summary>
        static System.Collections.ObjectModel.Collection<RowEditor> Editors = new System.Collections.ObjectModel.Collection<RowEditor>();
        /// <summary>
        /// Snapshot of each attached editor's control values keyed by RowEditor; the code treats a
        /// null lookup as "no snapshot".
        /// </summary>
        static HashTableTypedDouble<RowEditor, Hashtable> EditorValues = new HashTableTypedDouble<RowEditor, Hashtable>();
        /// <summary>
        /// Registers the editor, hooks its form's FormClosed, and stores every RowEdit value by
        /// control name. Calling it again for the same editor adds a second entry to Editors and a
        /// second handler, and overwrites the stored values with the current ones. FindForm must
        /// return a form.
        /// </summary>
        public static void AttachToEditForm(RowEditor Editor)
        {
            Editors.Add(Editor);
            Editor.FindForm().FormClosed += EditForm_FormClosed;
            Hashtable destHT = EditorValues[Editor];
            if (destHT == null)
            {
                destHT = new Hashtable();
            }
            foreach (RowEdit re in Editor.RECI.ControlCollect)
            {
                destHT[re.Name] = re.GetValue();
            }
            EditorValues[Editor] = destHT;
        }

        /// <summary>
        /// Detaches every editor whose form is the closing one, first from the snapshot keys and
        /// then from Editors, which also catches editors without a snapshot. ToList copies the
        /// matches before DetachEditForm changes the collections, since changing a collection while
        /// it is being enumerated would throw.
        /// </summary>
        static void EditForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            lock ((EditorValues as ICollection).SyncRoot)
            {
                EditorValues.Keys.Cast<RowEditor>().Where(x => x.FindForm() == sender).ToList().ForEach(x => DetachEditForm(x));
            }
            lock ((Editors as ICollection).SyncRoot)
            {
                Editors.Cast<RowEditor>().Where(x => x.FindForm() == sender).ToList().ForEach(x => DetachEditForm(x));
            }
            (sender as Form).FormClosed -= EditForm_FormClosed;
        }

        /// <summary>
        /// Removes one occurrence of the editor from Editors and its snapshot from EditorValues; an
        /// editor that is not registered is ignored.
        /// </summary>
        public static void DetachEditForm(RowEditor editor)
        {
            if (Editors.Contains(editor))
            {
                Editors.Remove(editor);
            }
            if (EditorValues.Contains(editor))
            {
                EditorValues.Remove(editor);
            }
        }

        /// <summary>
        /// Writes a session-start journal row (operation 4, group 1) with the given template and
        /// makes the session's SessionID equal to that row's id, replacing the id set by the
        /// RecordLogSession constructor. ActionID is not set here, and a current user is required.
        /// </summary>
        public static RecordLogSession NewLogSection(string cTemplate)
        {
            var myret = new RecordLogSession();
            var nowLog = new Hashtable();
            string cGUID = cGuid.Guid();
            nowLog["id"] = cGUID;
            myret.SessionID = cGUID;

            nowLog["nOperationType"] = 4;
            nowLog["nRecordGroup"] = 1;
            nowLog["cUserID"] = Sets.GlobSet.CMFC.CurrentUser.GUID;
            nowLog["cJournalTemplate"] = cTemplate;
            VDB.InsertInto("_Journal", ref nowLog, false);

            return myret;
        }
        /// <summary>
        /// Writes a session-stop journal row (operation 5, group 1, template "Data.Session.Stop")
        /// under a new id; a current user is required.
        /// </summary>
        public static void CloseLogSession(RecordLogSession Session)
        {
            var endLog = new Hashtable();
            string cGUID = cGuid.Guid();
            endLog["id"] = cGUID;

            endLog["nOperationType"] = 5;
            endLog["nRecordGroup"] = 1;
            endLog["cUserID"] = Sets.GlobSet.CMFC.CurrentUser.GUID;
            endLog["cJournalTemplate"] = "Data.Session.Stop";
            VDB.InsertInto("_Journal", ref endLog, false);
        }

        /// <summary>
        /// Takes the editor's snapshot and detaches the editor before anything else, so it can be
        /// logged only once per attach. PerformedActions is counted only when a snapshot existed.
        /// Diff rows are written only in Edit state and only when the session has an ActionID; any
        /// other state returns without writing.
        /// </summary>
        public static void LogAction(RowEditor editor, RecordLogSession logSection)
        {
            if (!ActiveRecDiff)
            {
                return;
            }
            Hashtable oldHT = EditorValues[editor];
            DetachEditForm(editor);
            if (oldHT != null)
            {
                Hashtable ActHT;
                logSection.PerformedActions++;
                switch (editor.RECI.EditState)
                {
                    case RowEditorState.Edit:
                        ActHT = new Hashtable();
                        if (logSection.ActionID != null)
                        {
                            foreach (RowEdit re in editor.RECI.ControlCollect)
                            {
                                // Each control's current value is compared with the value stored
                                // under its name; a control added after attach has no old value,
                                // so it compares against null.
                                var newVal = re.GetValue();
                                var oldVal = oldHT[re.Name];
                                if (!Object.Equals(newVal, oldVal))
                                {
                                    //всегда получим значения, так как новый метод получения колонок
                                    ActHT["id_journal"] = logSection.ActionID;
                                    // The field id is the column's position (from 1) in the table,
                                    // looked up by column and table name.
                                    MyDataTable fieldIDs = VDB.SQLExec(string.Format("select cid + 1 as column_id from pragma_table_info('{1}') where name = '{0}'",
                                        SqlText(re.Name), SqlText(editor.RECI.EditTable)));
                                    // A control whose name matches no column of EditTable yields
                                    // no rows and is skipped without a diff row.
                                    if (fieldIDs != null && fieldIDs.Rows.Count > 0)
                                    {
                                        ActHT["nFieldID"] = fieldIDs.GC(0, 0);
                                        ActHT["cOldValue"] = oldVal;
                                        ActHT["cNewValue"] = newVal;
                                        if (oldVal != null)
                                        {
                                            ActHT["cOldValueType"] = oldVal.GetType().ToString();
                                        }
                                        if (newVal != null)
                                        {
                                            ActHT["cNewValueType"] = newVal.GetType().ToString();
                                        }
                                        VDB.InsertInto("_JournalRecDiff", ref ActHT);
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Журналирует только изменившиеся данные
        /// </summary>
        /// <param name="tableAliase">Alias таблицы</param>
        /// <param name="oldValues">Таблица со старыми значениями</param>
        /// <param name="newValues">Hashtable с новыми значениями</param>
        /// <param name="idJournal">id записи из журнала, к которой привязываются данные</param>
        public static void LogEditAction(string tableAliase, MyDataTable oldValues, System.Collections.Hashtable newValues, string idJournal)
        {
            if (String.IsNullOrEmpty(tableAliase)) return;
            if (newValues == null) return;
            if (String.IsNullOrEmpty(idJournal)) return;
            System.Collections.Hashtable ActHT;
            ActHT = new Hashtable();
            foreach (DataColumn dc in oldValues.Columns)
            {
                if (dc.ColumnName.ToLower() == "id") continue;
                if (dc.ColumnName.ToLower() == "dedit") continue;
                if (dc.ColumnName.ToLower() == "cedit") continue;
                if (!newValues.ContainsKey(dc.ColumnName)) continue;

                object newValue = newValues[dc.ColumnName];
                object oldValue = oldValues.Rows[0][dc.ColumnName];
                if (!Object.Equals(newValue, oldValue))
                {
                    //всегда получим значения, так как новый метод получения колонок
                    ActHT["id_journal"] = idJournal;
                    // Example: if column cName changed from "A" to "B" and sits at cid 2 in the
                    // table, the row gets nFieldID 3 with the old and new values and their .NET
                    // type names.
                    MyDataTable fieldIDs = VDB.SQLExec(string.Format("select cid + 1 as column_id from pragma_table_info('{1}') where name = '{0}'",
                                        SqlText(dc.ColumnName), SqlText(tableAliase)));
                    if (fieldIDs != null && fieldIDs.Rows.Count > 0)
                    {
                        ActHT["nFieldID"] = fieldIDs.GC(0, 0);
                        ActHT["cOldValue"] = oldValue;
                        ActHT["cNewValue"] = newValue;
                        if (oldValue != null)
                        {
                            ActHT["cOldValueType"] = oldValue.GetType().ToString();
                        }
                        if (newValue != null)
                        {
                            ActHT["cNewValueType"] = newValue.GetType().ToString();
                        }
                        VDB.InsertInto("_JournalRecDiff", ref ActHT);
                    }
                }
            }
        }
        #endregion

        ///<summary>
        ///Переводит значения параметров "Таблица,ключ,значение" в строку для записи в Store.
        /// </summary>
        /// <remarks>Реализован перехват обработчика события FormatKeyValuesForLogStore для попытки 
        /// записи вида Таблица, ключ, значение на сторону сервера.
        ///В случае ошибки выбрасывает исключение с логированием. Без перехвата события общая схема работы следующая:
        ///1.Из первого параметра определяется алиас сервиса, которому принадлежит таблица.
        ///2.Второй параметр отождествляется с полным именем таблицы.
        ///3.По имени таблицы вызывается Dumper.GetTableIndex, который возвращает индексы.
        ///4.Выполняется проверка значений уникальности.
        ///Если уникальность отсутствует:
        ///а)Выполняется анализ полей, в которых должны быть введены значения.
        ///б)Если такое поле одно, то оно добавляется к параметрам значений для логирования.
        ///в)Для этого поля выполняется анализ параметров и добавление к параметрам значений для логирования полей,
        ///которые связаны с некоторыми функциями поля. Например, при заполнении по текущему значению.
        ///5Результирующая строка параметров формируется в формате xml.
        ///6.Возвращает строку, соответстующую параметрам значений для логирования.</remarks>
        /// <param name="cAliase">Алиас таблицы.</param>
        /// <param name="Vals">Параметры "Таблица,ключ,значение" в виде строки.</param>
        /// <returns></returns>
        public static string EncodeKeyValuesForLogStore(string cAliase, Hashtable Vals)
        {
            // Alias-only form: the table name is resolved from the alias.
            return EncodeKeyValuesForLogStore(null, cAliase, Vals);
        }
        public static string EncodeKeyValuesForLogStore(string cTable, string cAliase, Hashtable Vals)
        {
            try
            {
                XMLTableParser XTP = null;
                // Without an alias the default parser is used and the table name also serves as
                // the alias.
                if (cAliase == null)
                {
                    XTP = XMLTableParser.GetInstance(); //Если на клиенте выполняется, то локальный сервис.
                    cAliase = cTable;
                }
                else
                {
                    if (cAliase.Contains("\\"))
                    {
                        XTP = XMLTableParser.GetInstance(cAliase.Substring(0, cAliase.LastIndexOf('\\')));
                        cAliase = cAliase.Substring(cAliase.LastIndexOf('\\') + 1);
                    }
                    else
                    {
                        XTP = XMLTableParser.GetInstance();
                    }
                    // An explicitly given table name is kept; otherwise it is taken from the
                    // parser by alias.
                    if (cTable == null)
                    {
                        cTable = XTP.GetTableName(cAliase);
                    }
                }
                // When a FormatKeyValuesForLogStore handler returns non-null, all of the field
                // filtering below is skipped and Vals is written to XML unchanged.
                bool IsClientPerform = false;
                if (FormatKeyValuesForLogStore != null)
                {
                    //Если обработчик вернул результат, значения уже подготовлены для логирования.
                    if (FormatKeyValuesForLogStore(cTable, Vals) != null)
                    {
                        IsClientPerform = true;
                    }
                }
                if (!IsClientPerform)
                {
                    //Для выполнения попытки записи в Store.
                    try
                    {
                        // If the dumper is not ready, pending window messages are processed once
                        // and the code then continues regardless; an exception here is wrapped and
                        // ends the call.
                        if (!Dumper2.IsReady)
                        {
                            Application.DoEvents();
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new TorsalinException(@"Dumper2.IsReady throw exception.",ex);
                    }
                    // Every field of every index of the table becomes an audit field; a field in
                    // several indexes is added more than once.
                    Collection<string[]> TI = Dumper2.GetTableIndexes(cTable);
                    //Формирование списка полей для аудита.
                    StringCollection AuditFields = new StringCollection();
                    foreach (string[] s in TI)
                    {
                        foreach (string s1 in s)
                        {
                            AuditFields.Add(s1);
                        }
                    }
                    //Выполняется анализ колонок, что бы найти колонки для занесения значений.
                    MyValCollection MyVal_Col = new MyValCollection();
                    MyDataGrid grdtmp = null;
                    XTP.FillMyValCollection(cAliase, MyVal_Col, ref grdtmp);
                    // With fewer than two index fields, e.g. only id, every non-nullable column
                    // whose Show is true is added so the logged values can still identify the row.
                    if (AuditFields.Count < 2)
                    {
                        for (int i = 0; i < MyVal_Col.Count; i++)
                        {
                            MyVal cMyVal = MyVal_Col.ByIndex(i);
                            if (!cMyVal.IsNullable)
                            {
                                if (cMyVal.Show != null)
                                {
                                    if ((bool)cMyVal.Show)
                                    {
                                        AuditFields.Add(cMyVal.Name);
                                    }
                                }
                            }
                        }
                    }
                    //Выполняется добавление имен полей, которые могут передавать значения значению данного поля.
                    ArrayList TempListRelWithCurOwnerFields = new ArrayList();
                    foreach (string s in AuditFields)
                    {
                        //Для полей-списков ищутся связи с функцией GetCurrent.
                        MyVal thisField = MyVal_Col.ByName(s);
                        // For combo-box fields, each filter relation that uses GetCurrent
                        // contributes the part of its Source before the first '|', e.g.
                        // "idOwner|x" adds idOwner.
                        if (thisField != null && thisField.ColumnType == MyColumnTypes.ctComboBox)
                        {
                            var fltr = FilterElementBase.ParseString(thisField.ComboQuery);
                            foreach (SimpleRel r in fltr.Relations)
                            {
                                if (r.Function == RelationFunction.GetCurrent)
                                {
                                    TempListRelWithCurOwnerFields.Add(r.Source.Split('|')[0]);
                                }
                            }
                        }
                    }
                    //Добавление в AuditFields полей, связанных через GetCurrent.
                    foreach (string s in TempListRelWithCurOwnerFields)
                    {
                        AuditFields.Add(s);
                    }
                    //Из параметров "Таблица, ключ, значение удаляются те ключи, которые не присутствуют в индексе значений для логирования"
                    ArrayList FieldsForDelFromHT = new ArrayList();
                    // Keys are gathered into a list first and removed afterwards, because removing
                    // from a Hashtable while enumerating its keys throws. The caller's Vals is
                    // changed in place.
                    foreach (object cHT_Field in Vals.Keys)
                    {
                        if (!AuditFields.Contains(cHT_Field.ToString()))
                        {
                            FieldsForDelFromHT.Add(cHT_Field);
                        }
                    }
                    foreach (object oDelField in FieldsForDelFromHT)
                    {
                        Vals.Remove(oDelField);
                    }
                }
                //Формирование строки для записи в Store.
                XmlDocument xdoc = new XmlDocument();
                // The element names come straight from the Hashtable keys, so a key that is not a
                // valid XML name makes CreateElement throw, and the call ends in the
                // TorsalinException below.
                xdoc.AppendChild(xdoc.CreateElement("root"));
                // Null values are skipped. DBNull gets no DataType attribute and empty text, and
                // other values get their short type name, e.g. Int32. Only the inner XML is
                // returned, without the root element, which is why the decoder wraps it again.
                foreach (DictionaryEntry de in Vals)
                {
                    if (de.Value != null)
                    {
                        XmlElement e = xdoc.CreateElement(de.Key.ToString());
                        if ((de.Value is DBNull) == false)
                        {
                            XmlAttribute a = xdoc.CreateAttribute("DataType");
                            a.Value = de.Value.GetType().Name;
                            e.Attributes.Append(a);
                        }
                        e.InnerText = de.Value.ToString();
                        xdoc.DocumentElement.AppendChild(e);
                    }
                }
                return xdoc.DocumentElement.InnerXml;
            }
            catch (Exception ex)
            {
                // Any failure, including one from the handler or the dumper, is logged and then
                // rethrown as TorsalinException.
                RC.Get<ILog>().Error(ex);
                throw new TorsalinException(@"EncodeKeyValuesForLogStore throw exception.",ex);
            }
        }
        /// <summary>
        /// Copies every column of the row, DBNull included, into a Hashtable keyed by column name
        /// before encoding.
        /// </summary>
        public static string EncodeKeyValuesForLogStore(string cTable, string cAliase, DataRow row)
        {
            Hashtable cht_row = new Hashtable();
            foreach (DataColumn dc in row.Table.Columns)
            {
                cht_row[dc.ColumnName] = row[dc];
            }
            return EncodeKeyValuesForLogStore(cTable, cAliase, cht_row);
        }
        /// <summary>
        /// Passes a null alias, so the default parser is used and the table name doubles as the
        /// alias.
        /// </summary>
        public static string EncodeKeyValuesForLogStore(string cTable, DataRow row)
        {
            return EncodeKeyValuesForLogStore(cTable, null, row);
        }
        /// <summary>
        /// Для получения линии логирования для экземпляра МО.
        /// </summary>
        /// <param name="cTable">Имя таблицы в sql.</param>
        /// <param name="id">guid записи в sql.</param>
        /// <returns></returns>
        public static string EncodeKeyValuesForLogStore(string cTable, string id)
        {
            // Loads the record by id; with no matching row the method returns null. Otherwise all
            // columns of the first row are encoded with cTable passed as both table and alias.
            MyDataTable di_Resp = VDB.SQLExec(@"select * from " + cTable + " where id= '" + SqlText(id) + "'");
            if (di_Resp != null && di_Resp.Rows.Count > 0)
            {
                Hashtable hsh = new Hashtable();
                for (int i = 0; i < di_Resp.Columns.Count; i++)
                {
                    hsh[di_Resp.Columns[i].ColumnName] = di_Resp.GC(0, i);
                }
                return LogSystem.EncodeKeyValuesForLogStore(cTable, cTable, hsh);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Wraps the fragment in a root element again and rebuilds a Hashtable of typed values;
        /// XmlResolver is null, so no external resources are resolved while loading.
        /// </summary>
        public static Hashtable DecodeKeyValuesFromLogString(string cTable, string cString)
        {
            string XMLToDecode = "<root>" + cString + "</root>";
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.LoadXml(XMLToDecode);
            Hashtable myret = new Hashtable();
            foreach (XmlNode node in xDoc.DocumentElement)
            {
                if (node.Attributes["DataType"] != null)
                {
                    // The stored short name gets "System." added in front, e.g. Int32 becomes
                    // System.Int32. A name not found there makes Type.GetType return null, and
                    // ChangeType then throws, so the raw text is kept.
                    Type tp = Type.GetType("System." + node.Attributes["DataType"].Value);
                    if (tp != typeof(DBNull))
                    {
                        try
                        {
                            // A value that fails conversion is stored as its raw text.
                            myret[node.Name] = Convert.ChangeType(node.InnerText, tp);
                        }
                        catch
                        {
                            myret[node.Name] = node.InnerText;
                        }
                    }
                    else
                    {
                        myret[node.Name] = node.InnerText;
                    }
                }
                else
                {
                    // Without DataType, text containing two or more dots, such as a day.month.year
                    // value, is tried as a DateTime using the current culture. Text with one dot
                    // or none, e.g. "3.5" or an empty string from an encoded DBNull, stays a
                    // string.
                    if (node.InnerText.IndexOf('.') != node.InnerText.LastIndexOf('.'))
                    {
                        DateTime dt = DateTime.Now;
                        if (DateTime.TryParse(node.InnerText, out dt))
                        {
                            myret[node.Name] = dt;
                        }
                        else
                        {
                            myret[node.Name] = node.InnerText;
                        }
                    }
                    else
                    {
                        myret[node.Name] = node.InnerText;
                    }
                }
            }
            return myret;
        }
    }
    /// <summary>
    /// Информация о сессии записи журнала.
    /// </summary>
    public class RecordLogSession
    {
        public string SessionID;
        private string _ActionID;

        /// <summary>
        /// LogAction writes this value into id_journal of each diff row; while it is null no diff
        /// rows are written for the session.
        /// </summary>
        public string ActionID
        {
            get { return _ActionID; }
            set
            {
                _ActionID = value;
            }
        }
        /// <summary>
        /// Incremented by LogAction once for each editor that had a snapshot, whether or not any
        /// diff row was written.
        /// </summary>
        public int PerformedActions;
        /// <summary>
        /// Gives every session a fresh id; NewLogSection replaces it with the id of its start
        /// journal row.
        /// </summary>
        public RecordLogSession()
        {
            SessionID = cGuid.Guid();
        }
    }
}
