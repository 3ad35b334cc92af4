/*
 * Imports an XML export file into the local SQLite-backed database, one dialog form driving the
 * whole job. Browse loads the picked file once to show its region ("Ter") and year, and enables
 * Start only when a year is found. Start hands the work to a BackgroundWorker whose DoWork reloads
 * the file, converts it to the importer's version and writes every row of every "table" element
 * through VDB.UpdateItem inside a single transaction. Log lines reach the ListBox through Invoke,
 * progress goes through ReportProgress, and RunWorkerCompleted restores the buttons and writes the
 * final status. A separate, initially hidden button clears year-based tables for the current
 * system year, and the log can be saved to a text file.
 */
using Data.SellaBex.Importer;
using DataBaseSQLite;
using Torsalin.Interfaces.Logging;
using Torsalin.ReferenceCollector;
using Interfaces;
using Sets;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace ObleNix.Forms.User {
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class Import_SellaBex : Form {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox tbPath;
        private System.Windows.Forms.Button bBrowse;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.ListBox lbLog;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button bStart;
        private System.Windows.Forms.Button bStop;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lSub;
        private System.Windows.Forms.Label lYear;
        private System.Windows.Forms.Label lSub_value;
        private System.Windows.Forms.Label lYear_value;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button bSave;
        private Common.Forms.Controls.ProgressBarWithTimer progressBarWithTimer1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Button bDeleteGodTables;

        /// <summary>
        /// The one worker behind every import. Its IsBusy flag is what OnFormClosing checks, and
        /// its three handlers are attached once in the constructor.
        /// </summary>
        private BackgroundWorker bgw = new BackgroundWorker();

        /// <summary>
        /// Текущий субъект(если есть в файле импорта)
        /// </summary>
        private string                                                                              sSub = "";

        /// <summary>
        /// глобальная переменная импортируемого года
        /// </summary>
        private string                                                                              sYear_glob = "";

        /// <summary>
        /// The table parser is created only for what its constructor does; the instance is not
        /// kept.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Common.MyXML.XMLTableParser")]
        public Import_SellaBex() {
            // Controls must exist before anything below touches them, because the worker handlers
            // read and change them.
            InitializeComponent();

            //читаем параметры из конфигурации
            new Common.MyXML.XMLTableParser("tables");

            // Настраиваем фоновый процесс 
            // поддержка прогресса для фонового процесса 
            bgw.WorkerReportsProgress = true;
            // поддержка остановки для фонового процесса 
            bgw.WorkerSupportsCancellation = true;
            // DoWork runs on a thread-pool thread. ProgressChanged and RunWorkerCompleted are
            // raised back on the UI thread because RunWorkerAsync is called from a button click.
            bgw.DoWork += bgw_DoWork;
            bgw.RunWorkerCompleted += bgw_RunWorkerCompleted;
            bgw.ProgressChanged += backgroundWorker1_ProgressChanged;
        }

        /// <summary>
        /// Reads only the region and year from the chosen file; the rows themselves are read again
        /// by DoWork when the import starts.
        /// </summary>
        private void bBrowse_Click(object sender, EventArgs e) {
            try {
                if (openFileDialog1.ShowDialog() == DialogResult.OK) {
                    // Year and region are reset before the file is read, so a file that fails to
                    // load leaves Start disabled.
                    this.sYear_glob = this.sSub = "";
                    this.lSub_value.Text = this.lYear_value.Text = "";


                    // Start stays disabled from here until a year has been read, so an import can
                    // never run on a half-recognised file.
                    this.bStart.Enabled = false;
                    this.tbPath.Text = this.openFileDialog1.FileName;

                    // попробуем открыть, год сразу определить
                    var document = new XmlDocument();
                    try {
                        // Any load failure is wrapped in TorsalinException so that the first catch
                        // below shows this readable message instead of the generic one.
                        document.Load(this.tbPath.Text);
                    } catch (Exception exc) {
                        throw new Torsalin.Exceptions.TorsalinException("Не удалось прочитать файл. Убедитесь, что xml файл имеет правильную структуру и кодировку (UTF-8)", exc);
                    }
                    var root = document.DocumentElement;
                    // The region and year come from the "Ter" and "year" children of the root.
                    // Either may be missing and gives null.
                    var el = root?.SelectSingleNode("Ter");
                    this.sSub = el?.InnerText;
                    el = root?.SelectSingleNode("year");
                    this.sYear_glob = el?.InnerText;

                    lSub_value.Text = this.sSub;
                    lYear_value.Text = this.sYear_glob;

                    // The labels are shown even when the region or year is empty, so the user can
                    // see what was (not) found.
                    lSub_value.Visible = lYear_value.Visible = true;
                    // Only a year is required to enable Start. The region may be empty.
                    if (!string.IsNullOrEmpty(this.sYear_glob)) {
                        lbLog.Items.Clear();
                        this.bStart.Enabled = true;
                    } else {
                        lbLog.Items.Clear();
                        lbLog.Items.Add("Файл " + openFileDialog1.FileName + " имеет неправильную структуру.");
                    }
                }
            } catch (Torsalin.Exceptions.TorsalinException ex) {
                // A TorsalinException carries a message meant for the user and is shown as is; any
                // other exception is logged and replaced by a generic message.
                Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(ex);
                Common.MsgBox.MsgBox.Show(this, ex.Message, Interfaces.IMsgBox.MsgBoxType.Error);
            } catch (Exception ex) {
                Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(ex);
                Common.MsgBox.MsgBox.Show(this, "Непредвиденная ошибка при попытке распознать файл. Подробности в логе", Interfaces.IMsgBox.MsgBoxType.Error);
            }
        }



        /// <summary>
        /// The path box can be edited after browsing, so the file is checked again here before the
        /// worker starts.
        /// </summary>
        private void bImport_Click(object sender, EventArgs e) {
            if (File.Exists(tbPath.Text)) {
                // Puts the main window's shared progress bar into marquee mode; RunWorkerCompleted
                // turns it off again.
                GlobSet.CMFC.setProgressBar(true, "Импорт", ProgressBarStyle.Marquee);
                // Start, Save and Delete stay disabled while the worker runs, so it cannot be
                // started twice or interleaved with a delete. RunWorkerCompleted re-enables them.
                this.bStart.Enabled = false;
                this.bStop.Enabled = true;
                this.bSave.Enabled = false;
                this.bDeleteGodTables.Enabled = false;

                lbLog.Items.Clear();
                lbLog.Items.Add("Операция импорта начата. " + System.DateTime.Now.ToString());
                lbLog.Items.Add("");

                progressBarWithTimer1.Clear();
                progressBarWithTimer1.Start();
                // RunWorkerAsync throws if the worker is already busy; the disabled Start button
                // is what prevents that.
                bgw.RunWorkerAsync();
            } else {
                lbLog.Items.Clear();
                lbLog.Items.Add("Указанного файла не существует.");
            }
        }

        /// <summary>
        /// Reloads the file, upgrades it to the importer's format and upserts every row, table by
        /// table, within one transaction. Cancellation is checked before each table and before each
        /// row. Any exception is logged and rethrown so it reaches RunWorkerCompleted as e.Error.
        /// </summary>
        private void bgw_DoWork(object sender, DoWorkEventArgs e) {
            decimal                                                                                 general_percentage = 0;
            decimal                                                                                 table_percentage = 0;
            int                                                                                     nProgress = 0;

            XmlDocument xdoc = new XmlDocument();
            bool inTransaction = false;
            try {
                xdoc.Load(tbPath.Text);

                // The importer assembly's file version decides the target format. A missing or
                // unparseable FileVersion throws here, before any transaction is opened.
                var fileVersionInfo = FileVersionInfo.GetVersionInfo(GlobSet.AppPath + "Data.SellaBex.Importer.dll");
                var version = new Version(fileVersionInfo.FileVersion);

                xdoc = XmlConverter.ConvertXmlToActualVersion(xdoc, new Version(version.Major, version.Minor, 0, 0));

                // Only "table" elements directly under the root are imported.
                var tables = xdoc.DocumentElement.SelectNodes("table");
                // Each table is worth an equal share of the bar. With 3 tables each share is
                // 33.33, so the reports are 33, 66 and 99, and the completed handler sets 100.
                table_percentage = 100 / (decimal)tables.Count;

                // All tables are written in one transaction. A cancel rolls it back, so a stopped
                // import leaves none of its rows.
                VDB.begin();
                // Set immediately after begin so the catch block rolls back exactly when a
                // transaction is open.
                inTransaction = true;
                foreach (XmlNode table in tables) {
                    if (!bgw.CancellationPending) {
                        string tableName = "";
                        // A table element without a "name" attribute throws here, which rolls back
                        // everything written so far.
                        tableName = table.Attributes["name"].Value;
                        var rows = table.SelectNodes("row");
                        // A table with no rows gets no log line and adds nothing to the progress.
                        if (rows.Count != 0) {
                            int rowsCount = 0;

                            foreach (XmlNode row in rows) {
                                if (!bgw.CancellationPending) {
                                    Hashtable htRow = new Hashtable();
                                    // If two attributes differ only in letter case, the later one
                                    // overwrites the earlier one in htRow.
                                    for (int i = 0; i < row.Attributes.Count; i++) {
                                        // Attribute names are lowercased, so keys in htRow are
                                        // lowercase whatever case the file uses. Every row needs
                                        // an "id" attribute, because its value is the key passed
                                        // to UpdateItem.
                                        htRow[row.Attributes[i].Name.ToLower()] =
                                            row.Attributes[i].Value.Replace("&gt;", ">").Replace("&lt;", "<");

                                        // Numbers are tried before dates, so a numeric string is
                                        // never rewritten as a date. A value that parses in the
                                        // current culture, or parses once its dots become commas,
                                        // is stored with dots, so "12,5" is stored as "12.5".
                                        // Other values that parse as dates are stored as
                                        // "yyyy-MM-dd HH:mm:ss". Anything else is kept as read.
                                        decimal d;
                                        // decimal.TryParse uses the current culture. Under a
                                        // comma-decimal culture "12.5" fails the first test,
                                        // "12,5" passes the second, and both end up stored as
                                        // "12.5".
                                        if (decimal.TryParse(htRow[row.Attributes[i].Name.ToLower()].ToString(), out d)) {
                                            htRow[row.Attributes[i].Name.ToLower()] = htRow[row.Attributes[i].Name.ToLower()].ToString().Replace(',', '.');
                                        } else if (decimal.TryParse(htRow[row.Attributes[i].Name.ToLower()].ToString().Replace('.', ','), out d)) {
                                            htRow[row.Attributes[i].Name.ToLower()] = htRow[row.Attributes[i].Name.ToLower()].ToString().Replace(',', '.');
                                        } else {
                                            DateTime dt;
                                            // DateTime.TryParse also uses the current culture; the
                                            // stored form keeps whole seconds only and no
                                            // time-zone offset.
                                            if (DateTime.TryParse(htRow[row.Attributes[i].Name.ToLower()].ToString(), out dt)) {
                                                htRow[row.Attributes[i].Name.ToLower()] = dt.ToString("yyyy-MM-dd HH:mm:ss");
                                            }
                                        }
                                    }

                                    // A row that UpdateItem rejects is logged and skipped, and the
                                    // import goes on. rowsCount counts only accepted rows.
                                    if (!VDB.UpdateItem(tableName, ref htRow, htRow["id"].ToString())) {
                                        // DoWork runs off the UI thread, so the ListBox is only
                                        // changed through Invoke.
                                        this.Invoke(new DelegateAddItem(lbLog.Items.Add), new object[] {
                                            "Не удалось вставить запись в таблицу " + tableName
                                            + ". Вероятно запись с аналогичными параметрами (а/о, лесничество, и т.д.) уже имеется."
                                        });
                                    } else {
                                        rowsCount++;
                                    }
                                } else {
                                    // Setting e.Cancel makes the completed handler report the
                                    // import as interrupted rather than finished.
                                    VDB.rollback();
                                    // Setting e.Cancel makes RunWorkerCompleted see Cancelled as
                                    // true.
                                    e.Cancel = true;

                                    // Returning here skips the commit; the transaction has already
                                    // been rolled back on the line above.
                                    return;
                                }

                            }
                            // The share is added for each table with rows, even if some of its
                            // rows were rejected. Empty tables add nothing: with 4 tables of which
                            // one is empty, the reports are 25, 50 and 75, and the completed
                            // handler then sets 100.
                            general_percentage += table_percentage;
                            // The cast truncates, so 33.33, 66.66 and 99.99 are reported as 33, 66
                            // and 99.
                            nProgress = (int)general_percentage;

                            if (rowsCount > 0) {
                                this.Invoke(new DelegateAddItem(lbLog.Items.Add),
                                    new object[] { "Добавлено(обновлено): таблица " + tableName + ", " + rowsCount.ToString() + " записи(-ей)." });
                            }
                            
                            // A blank line separates the entries of consecutive tables in the log.
                            this.Invoke(new DelegateAddItem(lbLog.Items.Add), new object[] { "" });
                            bgw.ReportProgress(nProgress);
                        }
                    } else {
                        // Cancellation noticed between tables is handled the same way as
                        // cancellation between rows.
                        VDB.rollback();
                        e.Cancel = true;
                        return;
                    }
                }

                // Nothing becomes visible in the database until every table has been processed.
                VDB.commit();
            } catch (Exception ex) {
                // Failures before begin (loading the file, reading the version, the table count)
                // have no transaction to roll back.
                if (inTransaction) {
                    VDB.rollback();
                }
                RC.Get<ILog>().Error(ex);
                // Rethrowing lets BackgroundWorker store the exception in e.Error, which
                // RunWorkerCompleted checks first.
                throw;
            }
        }

        /// <summary>
        /// Runs after success, cancellation and error alike. The buttons are re-enabled in every
        /// case, but the bar is set to 100 only on success.
        /// </summary>
        private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            GlobSet.CMFC.setProgressBar(false, "", ProgressBarStyle.Marquee);
            bStart.Enabled = true;
            bStop.Enabled = false;
            bSave.Enabled = true;
            bDeleteGodTables.Enabled = true;
            progressBarWithTimer1.Stop();
            lbLog.Items.Add("");
            if (e.Error != null) {
                lbLog.Items.Add("Операция импорта прервана из-за ошибки. Подробности в логе. " + System.DateTime.Now.ToString());
            } else if (!e.Cancelled) {
                lbLog.Items.Add("Операция импорта завершена. " + System.DateTime.Now.ToString());
                progressBarWithTimer1.SetProgressBar(100);
            } else {
                lbLog.Items.Add("Операция импорта прервана. " + System.DateTime.Now.ToString());
            }
            // Scrolls the ListBox so the last line added is visible.
            lbLog.TopIndex = lbLog.Items.Count - 1;
        }

        /// <summary>
        /// Runs on the UI thread for each ReportProgress call from DoWork.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Values above 100 are ignored rather than passed to the bar.
            if (e.ProgressPercentage <= 100) {
                progressBarWithTimer1.SetProgressBar(e.ProgressPercentage);
            }
            lbLog.TopIndex = lbLog.Items.Count - 1;
        }

        protected override void OnFormClosing(FormClosingEventArgs e) {
            // Closing is refused while the worker is busy.
            base.OnFormClosing(e);

            // Пока фоновый процесс занят, запрещаем закрывать форму
            if (bgw.IsBusy) {
                // The user has to press Stop and wait for the worker to finish before the form can
                // close.
                e.Cancel = true;
            }
        }

        private void bStop_Click(object sender, EventArgs e) {
            // CancelAsync only sets CancellationPending. DoWork notices it at the next table or
            // row, and a call to UpdateItem that is already running is not interrupted.
            bgw.CancelAsync();
        }

        /// <summary>
        /// Raised after the user confirms a file name. A write error is reported, but e.Cancel is
        /// left unset, so the dialog still closes.
        /// </summary>
        private void saveFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e) {
            StreamWriter sw = null;
            try {
                // The log is written in Windows-1251 and overwrites any existing file.
                try {
                    sw = new StreamWriter(this.saveFileDialog1.FileName, false, Encoding.GetEncoding(1251));
                    // Each ListBox item is written through its ToString, one item per line.
                    for (int i = 0; i < lbLog.Items.Count; i++) {
                        sw.WriteLine(lbLog.Items[i]);
                    }
                } catch (Exception ex) {
                    MessageBox.Show(this, "Не удается создать файл!", "Ошибка:\n" + ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            } finally {
                // The writer is closed even when a write fails partway through, so the file handle
                // is released.
                if (sw != null)
                    sw.Close();
            }
        }


        private void bSave_Click(object sender, EventArgs e) {
            this.saveFileDialog1.ShowDialog();
        }



        /// <summary>
        /// Runs synchronously on the UI thread. DeleteDataByYear's Invoke calls therefore execute
        /// immediately, and the form is blocked until every table has been handled.
        /// </summary>
        private void bDeleteGodTables_Click(object sender, EventArgs e)
        {
            // Every table listed in HTNamesWithCaption is cleared for the current system year, not
            // for the year read from the file.
            Hashtable ht = GlobSet.CMFC.HTNamesWithCaption;
            var year = SystemSet.CurrentYear;
            if (Common.MsgBox.MsgBox.Show(this, string.Format("Внимание!\nВы действительно хотите удалить все данные из всех таблиц и форм годовых отчетов за {0} год?", year),
                Interfaces.IMsgBox.MsgBoxType.Question, Interfaces.IMsgBox.MsgBoxBtns.OKCancel) == Interfaces.IMsgBox.MsgBoxResult.OK)
            {
                // Hashtable key order is unspecified, so tables are cleared in no particular
                // order.
                foreach (string nameTable in ht.Keys)
                {
                    // No territory is passed, so rows of every territory for that year are
                    // deleted.
                    DeleteDataByYear(nameTable, year.ToString());
                }
                Common.MsgBox.MsgBox.Show(this, "Данные из таблиц годовых отчетов удалены.", Interfaces.IMsgBox.MsgBoxType.Information);
            }
        }

        /// <summary>
        /// Doubles single quotes for use inside an SQL string literal. O'Neil becomes O''Neil.
        /// </summary>
        private static string SqlText(string value) {
            // A null value stays null.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Quotes an identifier and doubles any inner double quotes. a"b becomes "a""b".
        /// </summary>
        private static string SqlName(string value) {
            // A null value stays null; any other value, including an empty one, is returned
            // wrapped in double quotes.
            return value == null ? null : "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        //удаляет данные указанного лесничества с указанным годом в указанной таблице
        //если терид не указан, удалит всех терид с указанным годом
        private void DeleteDataByYear(string tableName, string year, string terId = "")
        {
            // _Journal is never cleared.
            if (tableName == "_Journal") {
                return;
            }

            // Chooses one of two ways to select rows. Tables that have their own year column
            // filter on it directly. The four listed child tables filter through a subquery on
            // their parent table's year and territory.
            string report = "";
            string where = "";
            // The year column is looked up case-insensitively. If a table has both, nYear is used.
            var columns = VDB.SQLExec($"SELECT * FROM PRAGMA_TABLE_INFO('{SqlText(tableName)}') where NAME='nYear' COLLATE NOCASE;");
            var columns2 = VDB.SQLExec($"SELECT * FROM PRAGMA_TABLE_INFO('{SqlText(tableName)}') where NAME='Year' COLLATE NOCASE;");

            // Either column name is enough for a table to count as year-based.
            if (columns.Count() + columns2.Count() > 0) {
                var columns3 = VDB.SQLExec($"SELECT * FROM PRAGMA_TABLE_INFO('{SqlText(tableName)}') where NAME='terid' COLLATE NOCASE;");

                // A table whose column is spelled NYEAR still matches the case-insensitive lookup
                // and is filtered as nYear; SQLite accepts identifiers in any case.
                var y = (columns.Count() > 0 ? "nYear" : "Year");
                // The territory column is TerId when the table has a column by that name (any
                // case), otherwise Ter.
                var ter = (columns3.Count() > 0 ? "TerId" : "Ter");
                where = $"{y} = '{SqlText(year)}'";

                if (!string.IsNullOrEmpty(terId)) {
                    where = $"{where} and {ter} = '{SqlText(terId)}';";
                }

                // Rows are counted before deleteWhere runs, so the report gives the number that
                // will be deleted.
                var dTabel = VDB.SQLExec($"Select count(id) as countRows from {SqlName(tableName)} where {where}");

                // Only year-based tables produce a report line. Child tables are deleted without
                // one.
                report = $"Отчет {GlobSet.CMFC.HTNamesWithCaption[tableName]}. Удалено записей: {dTabel.GC(0, "countRows")}";
            } else if (tableName == "table_11_12_2012_Other") {
                where = $"table11id in (select id from table_11_12_2012 where Year='{SqlText(year)}";
                // With year "2020" and no territory, the clause is "table11id in (select id from
                // table_11_12_2012 where Year='2020');". With territory "5" it becomes
                // "...Year='2020' AND TerId = '5');". The closing quote is supplied either by the
                // territory part or by the suffix added below.
                if (!string.IsNullOrEmpty(terId)) {
                    where = $"{where}' AND TerId = '{SqlText(terId)}";
                }

                where += "');";
            } else if (tableName == "MarkaAdmission") {
                where = $"Avia14Id in (select id from avia_14 where nyear='{SqlText(year)}";
                if (!string.IsNullOrEmpty(terId)) {
                    where = $"{where}' AND ter = '{SqlText(terId)}";
                }

                where += "');";
            } else if (tableName == "avia_13_tech") {
                where = $"id_main in (select id from avia_13 where nyear='{SqlText(year)}";
                if (!string.IsNullOrEmpty(terId)) {
                    where = $"{where}' AND ter = '{SqlText(terId)}";
                }

                where += "');";
            } else if (tableName == "avia_5_2016") {
                where = $"id in (select id from avia_5_2016 where nYear='{SqlText(year)}";
                if (!string.IsNullOrEmpty(terId)) {
                    where = $"{where}' AND terId = '{SqlText(terId)}";
                }

                where += "');";
            }

            // A table with no year column that is not one of the listed child tables gets an empty
            // where, so nothing is deleted and nothing is reported.
            if (!string.IsNullOrEmpty(where)) {
                // The table name and the where text are both handed to deleteWhere.
                VDB.deleteWhere(tableName, where);
            }

            if (!string.IsNullOrEmpty(report)) {
                // Goes through Invoke like DoWork does; when called from the UI thread, Invoke
                // runs the add directly.
                this.Invoke(new DelegateAddItem(lbLog.Items.Add), new object[] { report });
            }
        }

        /// <summary>
        /// Counts the rows of a table for a year and an optional territory, choosing the year and
        /// territory columns by the same case-insensitive lookup that DeleteDataByYear uses.
        /// </summary>
        private int IsDataExist(string tableName, string year, string terId = "")
        {
            // Child tables have no year column of their own, so they are counted as empty.
            if (new List<string> { "table_11_12_2012_Other", "MarkaAdmission", "avia_13_tech", "avia_5_2016" }.Contains(tableName)) {
                return 0;
            }

            int countRows = 0;

            var columns = VDB.SQLExec($"SELECT * FROM PRAGMA_TABLE_INFO('{SqlText(tableName)}') where NAME='nYear' COLLATE NOCASE;");
            var columns2 = VDB.SQLExec($"SELECT * FROM PRAGMA_TABLE_INFO('{SqlText(tableName)}') where NAME='TerId' COLLATE NOCASE;");

            // Year is assumed whenever the table has no nYear column; here, unlike in
            // DeleteDataByYear, the table is not checked for a Year column first.
            var y = (columns.Count() > 0 ? "nYear" : "Year");
            var ter = (columns2.Count() > 0 ? "TerId" : "Ter");
            var where = $" where {y} = '{SqlText(year)}'";
            if (!string.IsNullOrEmpty(terId)) {
                where = $"{where} and {ter} = '{SqlText(terId)}';";
            }

            // The count is read from the first column of the first result row.
            var countTable = VDB.SQLExec($"Select count(*) from {SqlName(tableName)}{where}");
            // Returns 0 when the query gives no result or the count does not parse.
            if ((countTable != null) && (int.TryParse(countTable.GC(0, 0).ToString(), out countRows))) {
                return countRows;
            }

            return 0;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void Import_SellaBex_Load(object sender, EventArgs e) {
            // The tooltip for the delete button is attached once, when the form loads.
            var tooltip1 = new ToolTip();
            tooltip1.SetToolTip(this.bDeleteGodTables, "Очистка таблиц годового отчета");
            
        }

        private void ImportMFO_aviaForm_HelpRequested(object sender, HelpEventArgs hlpevent) {
        }

        /// <summary>
        /// Disposes the designer container and then lets the base Form dispose its own controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls and wires every event handler. Start, Stop and Save
        /// begin disabled, the delete button begins hidden, and the open dialog lists only .xml
        /// files.
        /// </summary>
        private void InitializeComponent() {
            this.tbPath = new System.Windows.Forms.TextBox();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.lbLog = new System.Windows.Forms.ListBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.bDeleteGodTables = new System.Windows.Forms.Button();
            this.lSub_value = new System.Windows.Forms.Label();
            this.lYear_value = new System.Windows.Forms.Label();
            this.lSub = new System.Windows.Forms.Label();
            this.lYear = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.bBrowse = new System.Windows.Forms.Button();
            this.bStart = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.bSave = new System.Windows.Forms.Button();
            this.bStop = new System.Windows.Forms.Button();
            this.progressBarWithTimer1 = new Common.Forms.Controls.ProgressBarWithTimer();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbPath
            // 
            this.tbPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbPath.Location = new System.Drawing.Point(6, 41);
            this.tbPath.Name = "tbPath";
            this.tbPath.Size = new System.Drawing.Size(544, 20);
            this.tbPath.TabIndex = 0;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "Файлы импорта|*.xml";
            // 
            // lbLog
            // 
            this.lbLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbLog.FormattingEnabled = true;
            this.lbLog.HorizontalScrollbar = true;
            this.lbLog.Location = new System.Drawing.Point(12, 153);
            this.lbLog.Name = "lbLog";
            this.lbLog.ScrollAlwaysVisible = true;
            this.lbLog.Size = new System.Drawing.Size(550, 329);
            this.lbLog.TabIndex = 2;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.bDeleteGodTables);
            this.groupBox1.Controls.Add(this.lSub_value);
            this.groupBox1.Controls.Add(this.lYear_value);
            this.groupBox1.Controls.Add(this.lSub);
            this.groupBox1.Controls.Add(this.lYear);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.tbPath);
            this.groupBox1.Controls.Add(this.bBrowse);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(653, 116);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Импорт из МФО \"Авиа\"";
            // 
            // bDeleteGodTables
            // 
            this.bDeleteGodTables.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bDeleteGodTables.Location = new System.Drawing.Point(501, 74);
            this.bDeleteGodTables.Name = "bDeleteGodTables";
            this.bDeleteGodTables.Size = new System.Drawing.Size(145, 36);
            this.bDeleteGodTables.TabIndex = 7;
            this.bDeleteGodTables.Text = "Удалить существующие данные";
            this.bDeleteGodTables.UseVisualStyleBackColor = true;
            this.bDeleteGodTables.Visible = false;
            this.bDeleteGodTables.Click += new System.EventHandler(this.bDeleteGodTables_Click);
            // 
            // lSub_value
            // 
            this.lSub_value.AutoSize = true;
            this.lSub_value.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lSub_value.Location = new System.Drawing.Point(86, 90);
            this.lSub_value.Name = "lSub_value";
            this.lSub_value.Size = new System.Drawing.Size(55, 13);
            this.lSub_value.TabIndex = 6;
            this.lSub_value.Text = "субъект";
            this.lSub_value.Visible = false;
            // 
            // lYear_value
            // 
            this.lYear_value.AutoSize = true;
            this.lYear_value.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lYear_value.Location = new System.Drawing.Point(86, 77);
            this.lYear_value.Name = "lYear_value";
            this.lYear_value.Size = new System.Drawing.Size(27, 13);
            this.lYear_value.TabIndex = 5;
            this.lYear_value.Text = "год";
            this.lYear_value.Visible = false;
            // 
            // lSub
            // 
            this.lSub.AutoSize = true;
            this.lSub.Location = new System.Drawing.Point(6, 90);
            this.lSub.Name = "lSub";
            this.lSub.Size = new System.Drawing.Size(52, 13);
            this.lSub.TabIndex = 4;
            this.lSub.Text = "Субъект:";
            // 
            // lYear
            // 
            this.lYear.AutoSize = true;
            this.lYear.Location = new System.Drawing.Point(6, 77);
            this.lYear.Name = "lYear";
            this.lYear.Size = new System.Drawing.Size(74, 13);
            this.lYear.TabIndex = 3;
            this.lYear.Text = "Год импорта:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(204, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Путь к файлу импорта из МФО \"Авиа\"";
            // 
            // bBrowse
            // 
            this.bBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bBrowse.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bBrowse.Location = new System.Drawing.Point(556, 39);
            this.bBrowse.Name = "bBrowse";
            this.bBrowse.Size = new System.Drawing.Size(90, 23);
            this.bBrowse.TabIndex = 1;
            this.bBrowse.Text = "Обзор";
            this.bBrowse.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.bBrowse.UseVisualStyleBackColor = true;
            this.bBrowse.Click += new System.EventHandler(this.bBrowse_Click);
            // 
            // bStart
            // 
            this.bStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bStart.Enabled = false;
            this.bStart.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bStart.Location = new System.Drawing.Point(568, 153);
            this.bStart.Name = "bStart";
            this.bStart.Size = new System.Drawing.Size(97, 37);
            this.bStart.TabIndex = 4;
            this.bStart.Text = "Импорт";
            this.bStart.UseVisualStyleBackColor = true;
            this.bStart.Click += new System.EventHandler(this.bImport_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 137);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(154, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Информация о ходе импорта";
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.FileName = "SellaBex_log";
            this.saveFileDialog1.Filter = "Text files (*.txt)|*.txt| All files| *.*";
            this.saveFileDialog1.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFileDialog1_FileOk);
            // 
            // bSave
            // 
            this.bSave.Enabled = false;
            this.bSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bSave.Location = new System.Drawing.Point(568, 445);
            this.bSave.Name = "bSave";
            this.bSave.Size = new System.Drawing.Size(97, 37);
            this.bSave.TabIndex = 8;
            this.bSave.Text = "Сохранить лог в файл";
            this.bSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.bSave.UseVisualStyleBackColor = true;
            this.bSave.Click += new System.EventHandler(this.bSave_Click);
            // 
            // bStop
            // 
            this.bStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bStop.Enabled = false;
            this.bStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bStop.Location = new System.Drawing.Point(568, 196);
            this.bStop.Name = "bStop";
            this.bStop.Size = new System.Drawing.Size(97, 37);
            this.bStop.TabIndex = 5;
            this.bStop.Text = "Остановить импорт";
            this.bStop.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.bStop.UseVisualStyleBackColor = true;
            this.bStop.Click += new System.EventHandler(this.bStop_Click);
            // 
            // progressBarWithTimer1
            // 
            this.progressBarWithTimer1.Location = new System.Drawing.Point(12, 493);
            this.progressBarWithTimer1.MinimumSize = new System.Drawing.Size(276, 38);
            this.progressBarWithTimer1.Name = "progressBarWithTimer1";
            this.progressBarWithTimer1.Size = new System.Drawing.Size(550, 38);
            this.progressBarWithTimer1.TabIndex = 9;
            // 
            // Import_SellaBex
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(677, 543);
            this.Controls.Add(this.progressBarWithTimer1);
            this.Controls.Add(this.bSave);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.bStop);
            this.Controls.Add(this.bStart);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lbLog);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Import_SellaBex";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Импорт из МФО \"Авиа\"";
            this.Load += new System.EventHandler(this.Import_SellaBex_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ImportMFO_aviaForm_HelpRequested);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        /// <summary>
        /// Matches ListBox.ObjectCollection.Add, which returns the new item's index, so log lines
        /// can be added through Invoke.
        /// </summary>
        private delegate int DelegateAddItem(Object Param);
    }
}
