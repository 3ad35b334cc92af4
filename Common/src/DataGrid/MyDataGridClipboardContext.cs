/*
 * Copies and pastes grid rows inside the application by remembering only the key values of the
 * selected rows and re-reading those rows from the database at paste time. OnCopy must run first:
 * it records the grid's XML path and alias, the names of its key columns and, for each selected
 * row, the key values in the same order. OnPaste resolves the table through XMLTableParser and
 * asks Dumper2 whether the buffered table is linked to its parent table by foreign keys. It then
 * inserts a copy of every buffered row with a new id inside one transaction, rolling all of them
 * back if any one fails. Because there is one shared instance, rows copied in one grid can be
 * pasted through another.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Collections.ObjectModel;
using DataBaseSQLite;
using System.Windows.Forms;

namespace Common.DataGrid
{
    /// <summary>
    /// Cинглтон для контекста буфера таблицы
    /// </summary>
    public class MyDataGridClipBoardContext
    {
        /// <summary>
        /// One inner collection per copied row, holding that row's key values in ClipBoardKeys
        /// order.
        /// </summary>
        private Collection<Collection<object>> ClipBoardIDS = null;
        /// <summary>
        /// Created once when the type is initialised; every caller shares this buffer through
        /// Instance.
        /// </summary>
        private static MyDataGridClipBoardContext m_Instance = new MyDataGridClipBoardContext();
        /// <summary>
        /// Holds XMLName, a backslash, then AliaseName; OnPaste splits it at the last backslash.
        /// </summary>
        protected string ClipBoardXmlTableAliase;
        protected Collection<string> ClipBoardKeys;

        /// <summary>
        /// Получить экземпляр объекта, являющегося синглтоном
        /// </summary>
        public static MyDataGridClipBoardContext Instance
        {
            get
            {
                return m_Instance;
            }
        }

        /// <summary>
        /// Проверяет возможность доступа к буферу и производит вставку в случае необходимости
        /// </summary>
        public void OnPaste(MyDataGrid grid)
        {
            // Re-parenting follows the foreign keys that the dumper reads from the database
            // (main_frm starts it with Dumper2.InitDumpAsync). Until it has read them there is
            // nothing to follow; asking IsReady starts the reading if nothing has.
            if (!Dumper.Dumper2.IsReady)
            {
                Common.MsgBox.MsgBox.Show(Sets.GlobSet.CMFC.TheForm, "Структура базы данных еще загружается. Повторите вставку немного позже.",
                    Interfaces.IMsgBox.MsgBoxType.Information);
                return;
            }

            // Example: Docs\Items gives path Docs and alias Items; with no backslash the alias is
            // looked up under Tables.
            string TableName = ClipBoardXmlTableAliase;
            string path = "Tables";
            if (TableName.Contains("\\"))
            {
                path = TableName.Substring(0, TableName.LastIndexOf('\\'));
                TableName = TableName.Substring(TableName.LastIndexOf('\\') + 1);
            }

            Common.MyXML.XMLTableParser xml = Common.MyXML.XMLTableParser.GetInstance(path);
            //путь к таблице из буфера
            string BuffTableName = xml.GetTableName(TableName);
            //алиас parrent таблицы
            string ParentAlisaseName = xml.GetParentAliaseName(TableName);
            //имя parrent таблицы
            string ParentTableName = xml.GetTableName(ParentAlisaseName);
            System.Windows.Forms.DataGridView ParentGrid = null;
            MyDataGrid MyParentGrid=null;
            // ParentGrid stays null unless the XML names a parent alias and isWindowsOpenByGrid
            // hands back a grid; a grid that is not a MyDataGrid also leaves MyParentGrid null.
            if (ParentAlisaseName != null)
            {
                Sets.GlobSet.CMFC.isWindowsOpenByGrid(ParentAlisaseName, out ParentGrid);
                MyParentGrid = ParentGrid as MyDataGrid;
            }
            Collection<StringCollection> outForeignHTable, inForeignHTable;
            // GetForeignTables returns the related table names, and the two out collections hold,
            // at the same index, the column lists on each side of that link; the parent table's
            // index picks the pair used below.
            int OnBaseForeignIndex = Array.IndexOf(Dumper.Dumper2.GetForeignTables(BuffTableName, out outForeignHTable, out inForeignHTable), ParentTableName);

            //если таблицы друг-другу прямо или косвенно присутствуют в зависимостях
            if (OnBaseForeignIndex >= 0)
            {

                StringCollection outForeign = outForeignHTable[OnBaseForeignIndex];
                StringCollection inForeign = inForeignHTable[OnBaseForeignIndex];

                // Without an open parent grid there is no current parent row to attach the copies
                // to, so the paste ends here, before any transaction is started.
                if (MyParentGrid == null)
                    return;
                // Values of the parent's inForeign columns taken from its current row, later
                // written into the outForeign columns of each copy by matching index, so the two
                // lists are expected to have the same length.
                object[] parrentRow = new object[outForeign.Count];
                for (int i = 0; i < inForeign.Count; i++)
                {
                    parrentRow[i] = MyParentGrid.CurrentRow.Cells[inForeign[i]].Value;//foreign val
                }

                bool error = false;
                string execData = xml.getTableAction(ClipBoardXmlTableAliase, "onAfterInsert");

                    //блокируем вставку директив типа use cache
                VDB.begin();
                // Builds a template such as "a = {0} and b = {1}" for two key columns;
                // Substring(5) drops the leading " and ", so at least one key column is needed.
                string whereSQL = null;
                for (int i = 0; i < ClipBoardKeys.Count; i++)
                {
                    whereSQL += " and " + ClipBoardKeys[i].ToString() + " = {" + i.ToString() + "}";
                }
                whereSQL = whereSQL.Substring(5);
                // Each placeholder is replaced by the quoted key value with single quotes doubled,
                // for example O'Neil becomes 'O''Neil'.
                for (int i = 0; i < ClipBoardIDS.Count; i++)
                {
                    string sql = whereSQL;
                    for (int j = 0; j < ClipBoardIDS[i].Count; j++)
                        sql = sql.Replace("{" + j.ToString() + "}", "'" + ClipBoardIDS[i][j].ToString().Replace("'", "''") + "'");

                    MyDataTable table = VDB.SQLExec("select * from " + BuffTableName + " where " + sql);

                    // A copy is made only when the keys still match exactly one row; zero or
                    // several rows end the loop with error set, which rolls back everything.
                    if (table.Rows.Count == 1)
                    {

                        for (int j = 0; j < outForeign.Count; j++)
                            table.Rows[0][outForeign[j]] = parrentRow[j];

                        // The copy gets a fresh id so it does not collide with the source row.
                        table.Rows[0]["id"] = cGuid.Guid();

                        Hashtable hst = new Hashtable();

                        // Only columns that the schema lists and does not mark IsExpression go
                        // into the insert.
                        System.Data.DataTable schema = VDB.GetSchemaTable(BuffTableName);
                        for (int j = 0; j < table.Columns.Count; j++)
                        {
                            DataRow[] rows = schema.Select("ColumnName='" + table.Columns[j].ColumnName + "'");
                            if (rows.Length > 0 && !((bool)rows[0]["IsExpression"] == true))
                                hst.Add(table.Columns[j].ColumnName, table.Rows[0][j]);
                        }

                        VDB.ClearAdditionalFields();
                        error = !VDB.InsertInto(BuffTableName, ref hst);

                        if (error)
                        {
                            string dbError = null;
                            string orig = VDB.getLastError().Message;
                            // Replaces the database message with a friendlier text: a "duplicate"
                            // message gets a fixed text, and a CHECK failure is looked up by
                            // constraint name. For a message containing "CK_Price". the name
                            // CK_Price is cut out between the quotes and passed to
                            // getErrorMessage.
                            if (orig.IndexOf("duplicate") != -1)
                                dbError = "Нельзя добавлять повторяющиеся записи";

                            if (orig.IndexOf("CHECK") != -1)
                            {
                                int startCKName = orig.IndexOf("\"CK_");
                                int endCKName = orig.IndexOf("\".", startCKName + 1);

                                dbError = VDB.getErrorMessage(orig.Substring(startCKName + 1, endCKName - startCKName - 1));
                            }

                            MessageBox.Show(dbError ?? orig);
                            // break leaves the loop with error set, so the rollback below also
                            // undoes rows inserted before this one.
                            break;

                        }
                    }
                    else
                    {
                        error = true;
                        break;
                    }
                    table.Dispose();
                }
                // All copied rows are committed or rolled back together.
                if (!error)
                    VDB.commit();
                else VDB.rollback();

            }
            //а иначе - отсутствует, попробуем вытащить всё из буфера как есть
            else
            {
                bool error = false;
                string execData = xml.getTableAction(ClipBoardXmlTableAliase, "onAfterInsert");

                //блокируем вставку директив типа use cache
                VDB.begin();
                string whereSQL = null;
                for (int i = 0; i < ClipBoardKeys.Count; i++)
                {
                    whereSQL += " and " + ClipBoardKeys[i].ToString() + " = {" + i.ToString() + "}";
                }
                whereSQL = whereSQL.Substring(5);
                string strNewPrimaryKey = null;
                for (int i = 0; i < ClipBoardIDS.Count; i++)
                {
                    string sql = whereSQL;
                    for (int j = 0; j < ClipBoardIDS[i].Count; j++)
                        sql = sql.Replace("{" + j.ToString() + "}", "'" + ClipBoardIDS[i][j].ToString().Replace("'", "''") + "'");

                    MyDataTable table = VDB.SQLExec("select * from " + BuffTableName + " where " + sql);
                    
                    if (table.Rows.Count == 1)
                    {

                        // The last new id is kept so the grid can position on it after refilling.
                        table.Rows[0]["id"] = strNewPrimaryKey = cGuid.Guid();

                        Hashtable hst = new Hashtable();

                        System.Data.DataTable schema = VDB.GetSchemaTable(BuffTableName);
                        int k;
                        for (k = 0; k < table.Columns.Count; k++)
                        {
                            DataRow[] rows = schema.Select("ColumnName='" + table.Columns[k].ColumnName + "'");
                            if (rows.Length > 0 && !((bool)rows[0]["IsExpression"] == true))
                                hst.Add(table.Columns[k].ColumnName, table.Rows[0][k]);
                        }

                        VDB.ClearAdditionalFields();
                        error = !VDB.InsertInto(BuffTableName, ref hst);

                        if (error)
                        {
                            string dbError = null;
                            string orig = VDB.getLastError().Message;
                            if (orig.IndexOf("duplicate") != -1)
                                dbError = "Нельзя добавлять повторяющиеся записи";

                            if (orig.IndexOf("CHECK") != -1)
                            {
                                int startCKName = orig.IndexOf("\"CK_");
                                int endCKName = orig.IndexOf("\".", startCKName + 1);

                                dbError = VDB.getErrorMessage(orig.Substring(startCKName + 1, endCKName - startCKName - 1));
                            }

                            MessageBox.Show(dbError ?? orig);
                            break;

                        }
                    }
                    else
                    {
                        error = true;
                        break;
                    }
                    table.Dispose();
                }
                if (!error)
                {
                    VDB.commit();
                    // After the commit the grid is refilled with LastKeyVal set to the last
                    // inserted id.
                    grid.LastKeyVal = strNewPrimaryKey;
                    grid.ExecFillQuery(true);
                    
                }
                else VDB.rollback();
            }
        }
        
        /// <summary>
        /// Помещает в буфер обмена данные выбранные в таблице
        /// </summary>
        public void OnCopy(MyDataGrid grid)
        {
            // The old buffer is cleared and replaced, so each copy starts from nothing.
            if (this.ClipBoardIDS != null)
                this.ClipBoardIDS.Clear();
            this.ClipBoardIDS = new Collection<Collection<object>>();
            this.ClipBoardXmlTableAliase = grid.XMLName + "\\" + grid.AliaseName;
            if (ClipBoardKeys != null)
                ClipBoardKeys.Clear();
            else ClipBoardKeys = new Collection<string>();
            MyValCollection vals = grid.ValCollect;
            // Key columns are those marked Key in the grid's column descriptions; their order
            // fixes the order of values in every row list and of the placeholders in OnPaste.
            for (int i = 0; i < vals.Count; i++)
                if (vals.ByIndex(i).Key)
                    ClipBoardKeys.Add(vals.ByIndex(i).Name);

            // Only whole selected rows are copied; selected cells without a selected row add
            // nothing.
            foreach (DataGridViewRow row in grid.SelectedRows)
            {
                Collection<object> arrVal = new Collection<object>();
                foreach (string s in ClipBoardKeys)
                {
                    arrVal.Add(row.Cells[s].Value);
                }
                this.ClipBoardIDS.Add(arrVal);
            }
        }
    }
}
