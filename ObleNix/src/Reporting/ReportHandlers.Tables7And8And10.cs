/*
 * Fills three Excel report templates for one year from the SQLite database, one method per report.
 * Each method opens a template through Common.EXL and takes the cod of the Ter row whose id is
 * Sets.SystemSet.SubjectCode. It then finds that year's Ter row with the same cod and reads that
 * territory's data for the year from table_6, table_7 or table_8. The header cells A1, A3 and A6
 * and all data cells are written only when the territory lookup returns a row. The data comes from
 * the first data row, or from the whole result for Reporttable_7. On success each method calls
 * Done and Dispose; on failure it posts the error text to the main form and leaves cleanup to its
 * finally block.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Data.SQLite;


using System.Diagnostics.CodeAnalysis; // SuppressMessageAttribute


namespace Reporting
{
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "<Pending>")]
    public partial class ReportHandlers
    {
        /// <summary>
        /// Builds the report from table_6 in the table_10.xlt template. For each measure it writes
        /// one value in column C, a second value in column D and, when both are nonzero, Percent of
        /// the two in column E. Exceptions are not rethrown, so the caller learns of a failure only
        /// through the message box posted to the main form.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores", Justification = "<Pending>")]
        public void Reporttable_10(int year)
        {
            // Declared outside the try so the finally block can reach it. It stays null if the
            // template constructor throws, and it is set back to null after a successful Done so
            // that finally does no second cleanup.
            Common.EXL exl = null;

            try
            {
                string templfile;
                // dt receives the data row for the year; dtm, below, receives the territory rows
                // used for the header.
                DataBaseSQLite.MyDataTable dt = null;
                DataBaseSQLite.MyDataTable dtm = null;

                // Comes from an int, so for a positive year it holds only digits and is spliced
                // into both queries without quoting checks; year 2023 gives "2023".
                string iNum = year.ToString();
                // Single quotes are doubled because the code is spliced into quoted SQL literals:
                // O'K becomes O''K. The data query first takes the cod of the Ter row with this
                // id, with no year filter. It then takes the id of a Ter row for the given year
                // with that cod, where limit 1 keeps one, and reads the table_6 row for that
                // territory whose nYear equals the year.
                string subjectCode = (Sets.SystemSet.SubjectCode ?? string.Empty).Replace("'", "''");


                /// load patterns file
                templfile = Sets.GlobSet.TemplPath + "table_10.xlt";
                // The template path is built by plain concatenation, so TemplPath must already end
                // with a path separator for the file name to resolve.
                exl = new Common.EXL(templfile, true);

                /// sql
                dt = DataBaseSQLite.VDB.SQLExec("SELECT nKolTek, nKolSr, " +
                                                 "       nPrTek,     nPrSr, " +
                                                 "       nSpTek,     nSpSr, " +
                                                 "       nOtrTek,   nOtrSr, " +
                                                 "       nFTek,   nFSr, " +
                                                 "       nPlTek,   nPlSr, " +

                                                 "       nFTekSam,   nFSrSam, " +
                                                 "       nPlTekSam,   nPlSrSam, " +

                                                 "       nFTekOne,   nFSrOne, " +

                                                 "       nFTekNaz,   nFSrNaz, " +

                                                 "       nDostTek, nDostSr, " +

                                                 "       FirePHSTek, FirePHSSr, " +

                                                 "       PlPHSTek, PlPHSSr, " +

                                                 "       LpsWorker, LpsWorkerAvg, " +

                                                 "       nFTekLps, nFSrLps, " +
                                                 "       nPlTekLps, nPlSrLps, " +
                                                 "       nOtrTekLps, nOtrSrLps, " +
                                                 "       nFTekOneLps, nFSrOneLps " +

                                                " FROM table_6 WHERE " +
                                                     "(ter = (SELECT id FROM Ter WHERE" +
                                                           " (year = " + iNum + ")" +
                                                           " AND " +
                                                           " (cod = (select cod from Ter WHERE id = '" + subjectCode + "')) limit 1)) and " +
                                                           "(nYear ='" + iNum +
                                                 "')");


                #region dtm
                /// sql2
                dtm = DataBaseSQLite.VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + iNum + "' and " +
                                                                   " Ter. cod = (select cod from Ter WHERE id = '" +
                                                                               subjectCode + "')");

                // The header query returns every Ter row for the year that has the same cod, and
                // only row 0 is used. If it finds none, no cell is written, not even the data, and
                // the untouched template still goes through Done below.
                if (dtm.Rows.Count != 0)
                {
                    // This year's territory id, handed to GetOrgName to produce the text for A3.
                    string cUid = dtm.GC(0, "id").ToString();

                    // Sheet index 1 is selected before any Ins call, so every cell written below
                    // lands on that sheet.
                    exl.ActiveSheet = 1;

                    exl.Ins("A1", dtm.GC(0, "name").ToString());  /// название субьекта
                    exl.Ins("A3", GetOrgName(cUid));  /// название арендатора может быть их несколько
                    // The title line carries the year passed in, as does the territory for the data
                    // rows.
                    exl.Ins("A6", "Работа ПДПС и ЛПС в зоне лесоавиационных работ (без зоны контроля) за " + iNum + " год");

                    // These two variables are shared by every row pair below. Each pair resets
                    // both to 0 first, so a value left over from the previous pair can never
                    // satisfy the nonzero test for column E.
                    double dTek = 0, dSr = 0;
                    // Only the first row of dt is read. With no table_6 row for the year, the
                    // sheet keeps just the three header cells.
                    if (dt.Rows.Count != 0)
                    {
                        /// численность ПДПС 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nKolTek").ToString()))
                        {
                            // This rule holds for every pair below: a value whose text form is
                            // empty, as DBNull.Value gives, is skipped. The template cell is then
                            // left as it is and the variable stays 0.
                            dTek = Convert.ToInt32(dt.GC(0, "nKolTek"));
                            exl.Ins("C10", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nKolSr").ToString()))
                        {
                            dSr = Convert.ToInt32(dt.GC(0, "nKolSr"));
                            exl.Ins("D10", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            // Percent is called only when both sides are nonzero. For example,
                            // nKolTek 12 and nKolSr 10 write C10 = 12, D10 = 10 and E10 =
                            // Percent(12, 10). Values 12 and 0 write C10 and D10 only, and an
                            // empty nKolSr writes C10 alone.
                            exl.Ins("E10", Percent(dTek, dSr));
                        }

                        // Row 11 takes LpsWorker and LpsWorkerAvg. Each cell is tied to a column
                        // by name, so the order of the SELECT list does not decide where a value
                        // lands.
                        dTek = 0; dSr = 0;
                        /// численность правоспособных за счет работников служб ОЗ ГПС ЛПС 
                        if (!string.IsNullOrEmpty(dt.GC(0, "LpsWorker").ToString()))
                        {
                            dTek = Convert.ToInt32(dt.GC(0, "LpsWorker"));
                            exl.Ins("C11", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "LpsWorkerAvg").ToString()))
                        {
                            dSr = Convert.ToInt32(dt.GC(0, "LpsWorkerAvg"));
                            exl.Ins("D11", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E11", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// количество ПДПС 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nPrTek").ToString()))
                        {
                            // Rows 12 and 13 follow the same three-cell pattern with the nPr and
                            // nSp pairs. No cell in rows 14, 17, 20 or 23 is written by this
                            // method.
                            dTek = Convert.ToInt32(dt.GC(0, "nPrTek"));
                            exl.Ins("C12", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nPrSr").ToString()))
                        {
                            dSr = Convert.ToInt32(dt.GC(0, "nPrSr"));
                            exl.Ins("D12", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E12", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// количество ПДПС имеющих спортивный разряд 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nSpTek").ToString()))
                        {
                            dTek = Convert.ToInt32(dt.GC(0, "nSpTek"));
                            exl.Ins("C13", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nSpSr").ToString()))
                        {
                            dSr = Convert.ToInt32(dt.GC(0, "nSpSr"));
                            exl.Ins("D13", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E13", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// количество случаев отправки ПДПС 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nFTek").ToString()))
                        {
                            dTek = Convert.ToInt32(dt.GC(0, "nFTek"));
                            exl.Ins("C15", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nFSr").ToString()))
                        {
                            dSr = Convert.ToInt32(dt.GC(0, "nFSr"));
                            exl.Ins("D15", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E15", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// количество ПДПС привлекавшихся к работе
                        if (!string.IsNullOrEmpty(dt.GC(0, "nPlTek").ToString()))
                        {
                            dTek = Convert.ToDouble(dt.GC(0, "nPlTek"));
                            exl.Ins("C16", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nPlSr").ToString()))
                        {
                            dSr = Convert.ToDouble(dt.GC(0, "nPlSr"));
                            exl.Ins("D16", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E16", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// количество случаев отправки работников службы ОЗГПС ЛПС
                        if (!string.IsNullOrEmpty(dt.GC(0, "nFTekLps").ToString()))
                        {
                            // Rows 18 and 19 read the Lps-suffixed counterparts of the nF and nPl
                            // columns used in rows 15 and 16, with the same nonzero rule for
                            // column E.
                            dTek = Convert.ToInt32(dt.GC(0, "nFTekLps"));
                            exl.Ins("C18", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nFSrLps").ToString()))
                        {
                            dSr = Convert.ToInt32(dt.GC(0, "nFSrLps"));
                            exl.Ins("D18", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E18", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// количество работников службы ОЗГПС ЛПС, привлекавшихся к работе
                        if (!string.IsNullOrEmpty(dt.GC(0, "nPlTekLps").ToString()))
                        {
                            dTek = Convert.ToDouble(dt.GC(0, "nPlTekLps"));
                            exl.Ins("C19", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nPlSrLps").ToString()))
                        {
                            dSr = Convert.ToDouble(dt.GC(0, "nPlSrLps"));
                            exl.Ins("D19", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E19", Percent(dTek, dSr));
                        }
                        #endregion

                        // This pair and the ones after it lie outside the dtm region markers but
                        // inside the same two if blocks. Region directives have no effect on
                        // control flow.
                        dTek = 0; dSr = 0;
                        /// случаи отправки ПДПС совместно с работниками служб ОЗГПС
                        if (!string.IsNullOrEmpty(dt.GC(0, "nFTekSam").ToString()))
                        {
                            dTek = Convert.ToInt32(dt.GC(0, "nFTekSam"));
                            exl.Ins("C21", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nFSrSam").ToString()))
                        {
                            dSr = Convert.ToInt32(dt.GC(0, "nFSrSam"));
                            exl.Ins("D21", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E21", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// количество ПДПС, привлекавшихся совместно с работниками служб ОЗГПС
                        if (!string.IsNullOrEmpty(dt.GC(0, "nPlTekSam").ToString()))
                        {
                            // Row 22 reads nPlTekSam and nPlSrSam as doubles, so fractional values
                            // keep their fraction in C22, D22 and the Percent call.
                            dTek = Convert.ToDouble(dt.GC(0, "nPlTekSam"));
                            exl.Ins("C22", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nPlSrSam").ToString()))
                        {
                            dSr = Convert.ToDouble(dt.GC(0, "nPlSrSam"));
                            exl.Ins("D22", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E22", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// Пожары  
                        if (!string.IsNullOrEmpty(dt.GC(0, "FirePHSTek").ToString()))
                        {
                            // Rows 24 and 25 read the FirePHS and PlPHS pairs, both as doubles.
                            dTek = Convert.ToDouble(dt.GC(0, "FirePHSTek"));
                            exl.Ins("C24", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "FirePHSSr").ToString()))
                        {
                            dSr = Convert.ToDouble(dt.GC(0, "FirePHSSr"));
                            exl.Ins("D24", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E24", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// количество  ПДПС 
                        if (!string.IsNullOrEmpty(dt.GC(0, "PlPHSTek").ToString()))
                        {
                            dTek = Convert.ToDouble(dt.GC(0, "PlPHSTek"));
                            exl.Ins("C25", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "PlPHSSr").ToString()))
                        {
                            dSr = Convert.ToDouble(dt.GC(0, "PlPHSSr"));
                            exl.Ins("D25", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E25", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// количество случаев отправки других сил и средств 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nOtrTek").ToString()))
                        {
                            // Row 26 reads nOtrTek and nOtrSr; row 27 reads the Lps-suffixed pair
                            // of the same columns.
                            dTek = Convert.ToInt32(dt.GC(0, "nOtrTek"));
                            exl.Ins("C26", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nOtrSr").ToString()))
                        {
                            dSr = Convert.ToInt32(dt.GC(0, "nOtrSr"));
                            exl.Ins("D26", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E26", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// количество других сил и средств 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nOtrTekLps").ToString()))
                        {
                            dTek = Convert.ToInt32(dt.GC(0, "nOtrTekLps"));
                            exl.Ins("C27", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nOtrSrLps").ToString()))
                        {
                            dSr = Convert.ToInt32(dt.GC(0, "nOtrSrLps"));
                            exl.Ins("D27", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E27", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// количество  ПДПС/работников служб,выезжавших к месту пожаров 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nFTekOne").ToString()))
                        {
                            // Rows 28 and 29 carry the same label above them but read different
                            // columns: nFTekOne and nFSrOne here, and nFTekOneLps and nFSrOneLps
                            // below.
                            dTek = Convert.ToDouble(dt.GC(0, "nFTekOne"));
                            exl.Ins("C28", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nFSrOne").ToString()))
                        {
                            dSr = Convert.ToDouble(dt.GC(0, "nFSrOne"));
                            exl.Ins("D28", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E28", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// количество  ПДПС/работников служб,выезжавших к месту пожаров 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nFTekOneLps").ToString()))
                        {
                            dTek = Convert.ToDouble(dt.GC(0, "nFTekOneLps"));
                            exl.Ins("C29", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nFSrOneLps").ToString()))
                        {
                            dSr = Convert.ToDouble(dt.GC(0, "nFSrOneLps"));
                            exl.Ins("D29", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E29", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// количество пожаров предварительно зафиксированные диспетчером 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nFTekNaz").ToString()))
                        {
                            // Rows 30 and 31 end the sheet with the Naz and Dost pairs. Adding a
                            // measure needs both a column in the SELECT above and its own reset,
                            // two guarded reads and one Percent step here.
                            dTek = Convert.ToInt32(dt.GC(0, "nFTekNaz"));
                            exl.Ins("C30", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nFSrNaz").ToString()))
                        {
                            dSr = Convert.ToInt32(dt.GC(0, "nFSrNaz"));
                            exl.Ins("D30", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E30", Percent(dTek, dSr));
                        }

                        dTek = 0; dSr = 0;
                        /// количество пожаров, зафиксированных авиапатрулями
                        if (!string.IsNullOrEmpty(dt.GC(0, "nDostTek").ToString()))
                        {
                            dTek = Convert.ToInt32(dt.GC(0, "nDostTek"));
                            exl.Ins("C31", dTek);
                        }

                        if (!string.IsNullOrEmpty(dt.GC(0, "nDostSr").ToString()))
                        {
                            dSr = Convert.ToInt32(dt.GC(0, "nDostSr"));
                            exl.Ins("D31", dSr);
                        }

                        if (dTek != 0 && dSr != 0)
                        {
                            exl.Ins("E31", Percent(dTek, dSr));
                        }
                    }  /// если выборка
                }
                // Done runs whether or not any data was written.
                exl.Done();
                exl.Dispose();
                // Nulling exl right after Dispose makes the finally block skip CloseIt on the
                // success path.
                exl = null;
                // The return still passes through finally, which does nothing now that exl is
                // null.
                return;
            }
            catch (Exception e)
            {
                // The exception type is compared by name, so an aborted thread shows no message.
                // Any other error is posted with BeginInvoke, so the message box runs on the main
                // form's thread and this method does not wait for it.
                if (e.GetType().Name != "ThreadAbortException")
                    Sets.GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, Form, string, Interfaces.IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show),
                                               new object[] { Sets.GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + e.Message, Interfaces.IMsgBox.MsgBoxType.mbError });
            }
            finally
            {
                // exl is still set here only when something threw after the template opened,
                // including inside Done. On this path CloseIt and Dispose run, and Done does not.
                if (exl != null)
                {
                    exl.CloseIt();
                    exl.Dispose();
                }
            }
        }



        /// <summary>
        /// Writes every table_7 row for the territory and year (cVed, nPl, nZatr, nPoluch) as one
        /// block starting at A11 in the table_16.xlt template. Header, error and cleanup handling
        /// match Reporttable_10.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores", Justification = "<Pending>")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "<Pending>")]
        public void Reporttable_7(int year)
        {
            Common.EXL exl = null;

            try
            {
                string templfile;
                DataBaseSQLite.MyDataTable dt = null;
                DataBaseSQLite.MyDataTable dtm = null;

                string iNum = year.ToString();
                // Uses the same quote doubling and the same territory lookup as Reporttable_10;
                // only the data table and its columns differ.
                string subjectCode = (Sets.SystemSet.SubjectCode ?? string.Empty).Replace("'", "''");


                /// load patterns file
                templfile = Sets.GlobSet.TemplPath + "table_16.xlt";
                // As in the other two methods, the template path is a plain concatenation of
                // TemplPath and the file name.
                exl = new Common.EXL(templfile, true);

                /// sql
                dt = DataBaseSQLite.VDB.SQLExec("SELECT cVed, nPl, nZatr, nPoluch FROM table_7 WHERE " +
                                                     "(ter = (SELECT id FROM Ter WHERE" +
                                                           " (year = " + iNum + ")" +
                                                           " AND " +
                                                           " (cod = (select cod from Ter WHERE id = '" + subjectCode + "')) limit 1)) and " +
                                                           "(nYear ='" + iNum +
                                                 "')");

                #region dtm
                /// sql2
                dtm = DataBaseSQLite.VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + iNum + "' and " +
                                                                   " Ter. cod = (select cod from Ter WHERE id = '" +
                                                                               subjectCode + "')");
                // Unlike the other two reports, dt has no row-count check here, so an empty result
                // reaches Expand and InsData with zero rows.
                if (dtm.Rows.Count != 0)
                {
                    string cUid = dtm.GC(0, "id").ToString();

                    exl.ActiveSheet = 1;

                    exl.Ins("A1", dtm.GC(0, "name").ToString());  /// название субьекта
                    exl.Ins("A3", GetOrgName(cUid));  /// название арендатора может быть их несколько
                    // The title cell embeds the same year string that filters the data.
                    exl.Ins("A6", "Договоры на охрану лесов других ведомств, оленьих пастбищ за " + iNum + " год");

                    // Expand gets the same start row 11 as the A11 anchor used by InsData, plus
                    // the number of fetched rows; three rows give Expand(11, 3). Moving the block
                    // means changing both calls together.
                    exl.Expand(11, dt.Rows.Count);

                    // InsData receives dt as the query returned it, so the SELECT list above
                    // decides which columns it gets.
                    exl.InsData("A11", dt);
                }
                #endregion

                // As in Reporttable_10, Done runs even when the header lookup found no territory,
                // leaving the template unfilled.
                exl.Done();
                exl.Dispose();
                exl = null;
                return;
            }
            catch (Exception e)
            {
                // Same error path as Reporttable_10: the exception is not rethrown, and a thread
                // abort shows no message.
                if (e.GetType().Name != "ThreadAbortException")
                    Sets.GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, Form, string, Interfaces.IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show),
                                               new object[] { Sets.GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + e.Message, Interfaces.IMsgBox.MsgBoxType.mbError });
            }
            finally
            {
                // Reached with a live exl only after an exception; CloseIt runs before Dispose.
                if (exl != null)
                {
                    exl.CloseIt();
                    exl.Dispose();
                }
            }
        }



        /// <summary>
        /// Writes single counts from the first table_8 row into column C, rows 11 to 22, of the
        /// table_18.xlt template. There is no second value and no Percent column in this report.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores", Justification = "<Pending>")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "<Pending>")]
        public void Reporttable_8(int year)
        {
            Common.EXL exl = null;

            try
            {
                string templfile;
                DataBaseSQLite.MyDataTable dt = null;
                DataBaseSQLite.MyDataTable dtm = null;

                string iNum = year.ToString();
                string subjectCode = (Sets.SystemSet.SubjectCode ?? string.Empty).Replace("'", "''");


                /// load patterns file
                templfile = Sets.GlobSet.TemplPath + "table_18.xlt";
                exl = new Common.EXL(templfile, true);

                /// sql
                dt = DataBaseSQLite.VDB.SQLExec("SELECT nMot, nMEmk, nVodosliv, nTr, nBuld, nPm, nSostav, nVhod, nVduv, nSam, nOsadki, nApp, nMotor, nOther FROM table_8 WHERE " +
                                                     "(ter = (SELECT id FROM Ter WHERE" +
                                                           " (year = " + iNum + ")" +
                                                           " AND " +
                                                           " (cod = (select cod from Ter WHERE id = '" + subjectCode + "')) limit 1)) and " +
                                                           "(nYear ='" + iNum +
                                                 "')");


                /// запрос для шапки
                #region dtm
                /// sql2
                dtm = DataBaseSQLite.VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + iNum + "' and " +
                                                                   " Ter. cod = (select cod from Ter WHERE id = '" +
                                                                               subjectCode + "')");

                // Only row 0 of the header lookup is used; an empty result skips every cell and
                // goes straight to Done.
                if (dtm.Rows.Count != 0)
                {
                    string cUid = dtm.GC(0, "id").ToString();

                    exl.ActiveSheet = 1;

                    exl.Ins("A1", dtm.GC(0, "name").ToString());  /// название субьекта
                    exl.Ins("A3", GetOrgName(cUid));  /// название арендатора может быть их несколько
                    exl.Ins("A6", "Количественные показатели применения пожарно-технических средств за " + iNum + " год");

                    // Each count below is written only if its text form is non-empty, so a missing
                    // value leaves the template cell untouched. Every count passes through
                    // Convert.ToInt32 and lands as a whole number.
                    if (dt.Rows.Count != 0)
                    {
                        /// количество мотопомп 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nMot").ToString()))
                        {
                            exl.Ins("C11", Convert.ToInt32(dt.GC(0, "nMot")));
                        }

                        /// Количество мотопомп с дополнительным элементом 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nMEmk").ToString()))
                        {
                            exl.Ins("C12", Convert.ToInt32(dt.GC(0, "nMEmk")));
                        }

                        /// Количество автоцистерн
                        if (!string.IsNullOrEmpty(dt.GC(0, "nVodosliv").ToString()))
                        {
                            exl.Ins("C13", Convert.ToInt32(dt.GC(0, "nVodosliv")));
                        }

                        /// Количество тракторных плугов 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nTr").ToString()))
                        {
                            exl.Ins("C14", Convert.ToInt32(dt.GC(0, "nTr")));
                        }

                        /// Количество бульдозеров 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nBuld").ToString()))
                        {
                            exl.Ins("C15", Convert.ToInt32(dt.GC(0, "nBuld")));
                        }

                        /// Количество воздушно-пенных стволов к ПМ
                        if (!string.IsNullOrEmpty(dt.GC(0, "nPm").ToString()))
                        {
                            exl.Ins("C16", Convert.ToInt32(dt.GC(0, "nPm")));
                        }

                        /// Количество воздуходувок в составе ПМ 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nSostav").ToString()))
                        {
                            exl.Ins("C17", Convert.ToInt32(dt.GC(0, "nSostav")));
                        }


                        /// Количество выхлопных труб воздуходувок
                        if (!string.IsNullOrEmpty(dt.GC(0, "nVhod").ToString()))
                        {
                            exl.Ins("C18", Convert.ToInt32(dt.GC(0, "nVhod")));
                        }

                        /// Количество воздуходувок в мотопомпах выполняющих роль воздуходувок
                        if (!string.IsNullOrEmpty(dt.GC(0, "nVduv").ToString()))
                        {
                            exl.Ins("C19", Convert.ToInt32(dt.GC(0, "nVduv")));
                        }

                        /// Количество прочих мотопомп 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nMotor").ToString()))
                        {
                            // Cells are tied to columns by name, not by SELECT position: C20 reads
                            // nMotor and C21 reads nApp, although the SELECT lists nApp before
                            // nMotor.
                            exl.Ins("C20", Convert.ToInt32(dt.GC(0, "nMotor")));
                        }

                        /// Количество авиапатрулей Ан-2типа 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nApp").ToString()))
                        {
                            exl.Ins("C21", Convert.ToInt32(dt.GC(0, "nApp")));
                        }

                        /// Количество пожарные автомобили и приспособленные для целей пожаротушения к ним 
                        if (!string.IsNullOrEmpty(dt.GC(0, "nOther").ToString()))
                        {
                            // C22 is the last cell filled; adding a count needs its column in the
                            // SELECT above and a guarded Ins here.
                            exl.Ins("C22", Convert.ToInt32(dt.GC(0, "nOther")));
                        }
                    }  /// если выборка
                #endregion
                }  /// if (dtm.Rows.Count != 0)

                // Done, Dispose and nulling exl follow the same order as in the other two methods,
                // so finally skips CloseIt on success.
                exl.Done();
                exl.Dispose();
                exl = null;
                return;
            }
            catch (Exception e)
            {
                // Errors other than a thread abort go to the main form asynchronously, and the
                // method returns normally to its caller.
                if (e.GetType().Name != "ThreadAbortException")
                    Sets.GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, Form, string, Interfaces.IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show),
                                               new object[] { Sets.GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + e.Message, Interfaces.IMsgBox.MsgBoxType.mbError });
            }
            finally
            {
                // CloseIt and Dispose run here only if an exception came after the template
                // opened.
                if (exl != null)
                {
                    exl.CloseIt();
                    exl.Dispose();
                }
            }
        }
    }
}
