/*
 * Builds the Excel report for one year from a template: it runs five queries (one main table,
 * three sub-tables and a territory lookup), writes the header text, pastes each table into its
 * region of the sheet and writes a total row under each section, then a grand total row. Columns
 * 0–10 are summed, while columns 11 and 12 are averaged only over cells greater than zero. Errors
 * other than a thread abort are posted to the main form as a message box, and the finally block
 * closes a workbook that was not finished. Percent turns the ratio of two numbers into a text
 * describing the change.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Forms;
using Common.MsgBox;
using DataBaseSQLite;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using ObleNix.CustomReports.View.ReportFilterSettings;
using Sets;

namespace Reporting
{
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
    public partial class ReportHandlers
    {
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public void Report_table_2(int year)
        {
            // Starts as null and is set back to null once the workbook is finished, so the finally
            // block can tell a finished workbook from one abandoned by an exception.
            Common.EXL vEXL = null;
            try
            {
                string vSQLT0X1;          //  таблица 0.0.1
                string vSQLT0X2;          //  таблица 0.0.2
                string vSQLT0X3;          //  таблица 0.0.3
                MyDataTable vTableT0;
                MyDataTable vTableT0X1;
                MyDataTable vTableT0X2;
                MyDataTable vTableT0X3;
                MyDataTable vTableXX;
                string sYear = Convert.ToString(year);
                vEXL = new Common.EXL(GlobSet.TemplPath + "table_2.xlt", true);
                // The year and the subject code fill the format placeholders of each sub-table
                // query text.
                vSQLT0X1 = string.Format(ReportFilterSqlCollection.GetValue().Report_table_2_SQLQueryTable0X1(), year, SystemSet.SubjectCode);

                vSQLT0X2 = string.Format(ReportFilterSqlCollection.GetValue().Report_table_2_SQLQueryTable0X2(), year, SystemSet.SubjectCode);
                vSQLT0X3 = string.Format(ReportFilterSqlCollection.GetValue().Report_table_2_SQLQueryTable0X3(), year, SystemSet.SubjectCode);
                // Unlike the three sub-table queries, the main table query receives the year and
                // subject code as method arguments instead of through string.Format.
                var vSQL0 = ReportFilterSqlCollection.GetValue().Report_table_2_SQLQueryTable0(year, SystemSet.SubjectCode);
                vTableT0 = VDB.SQLExec(vSQL0);
                vTableT0X1 = VDB.SQLExec(vSQLT0X1);
                vTableT0X2 = VDB.SQLExec(vSQLT0X2);
                vTableT0X3 = VDB.SQLExec(vSQLT0X3);
                // Finds the territory rows for this year whose cod equals the cod of the territory
                // with id equal to the subject code; only row 0 of the result is used below.
                string vSQLXX = "select id, name, cod from Ter where Ter.year = '" + sYear + "' and Ter. cod = (select cod from Ter WHERE id = '" + SystemSet.SubjectCode + "')";
                vTableXX = VDB.SQLExec(vSQLXX);
                // With no matching territory the whole sheet body is skipped, but the workbook is
                // still finished by Done below.
                if (vTableXX.Rows.Count != 0)
                {
                    string vTer = vTableXX.GC(0, "id").ToString();
                    vEXL.ActiveSheet = 1;
                    vEXL.Ins("A1", vTableXX.GC(0, "name").ToString());
                    vEXL.Ins("A3", GetOrgName(vTer));
                    vEXL.Ins("A6", "Сведения о работниках учреждения по состоянию на 01.06." + sYear + " г.");
                    // The template cells N8 and O8 hold the marker "хххх"; N8 gets the previous
                    // year and O8 the report year.
                    var temp = vEXL.GetValue("N8");
                    temp = temp.Replace("хххх", Convert.ToString(year - 1));
                    vEXL.Ins("N8", temp);

                    temp = vEXL.GetValue("O8");
                    temp = temp.Replace("хххх", sYear);
                    vEXL.Ins("O8", temp);
                    // One row per section (0 = main table, 1–3 = sub-tables 0.0.1–0.0.3) and one
                    // slot per column; a table with more than 13 columns would throw
                    // IndexOutOfRangeException.
                    var vAllData = new decimal[4, 13];
                    //  а. Таблица 0.0
                    vEXL.InsData("C14", vTableT0);
                    // vK and vQ count the positive cells in columns 11 and 12 within one section;
                    // vKK and vQQ add those counts across all sections for the grand average.
                    int vQ = 0;
                    int vK = 0;
                    int vQQ = 0;
                    int vKK = 0;
                    decimal vAverageZarp;
                    vAverageZarp = 0;
                    decimal vAverageZarpLastYear;
                    vAverageZarpLastYear = 0;
                    decimal vCell;
                    for (var vRow = 0; vRow < vTableT0.Rows.Count; vRow++)
                    {
                        for (var vCol = 0; vCol < vTableT0.Columns.Count; vCol++)
                        {
                            vCell = Convert.ToDecimal(vTableT0.GC(vRow, vCol));
                            vAllData[0, vCol] += vCell;
                            if (vCol == 11 && vCell > 0)
                                vK++;
                            if (vCol == 12 && vCell > 0)
                                vQ++;
                        }
                    }

                    vEXL.Ins("C17", vAllData[0, 0]);
                    vEXL.Ins("D17", vAllData[0, 1]);
                    vEXL.Ins("E17", vAllData[0, 2]);
                    vEXL.Ins("F17", vAllData[0, 3]);
                    vEXL.Ins("G17", vAllData[0, 4]);
                    vEXL.Ins("H17", vAllData[0, 5]);
                    vEXL.Ins("I17", vAllData[0, 6]);
                    vEXL.Ins("J17", vAllData[0, 7]);
                    vEXL.Ins("K17", vAllData[0, 8]);
                    vEXL.Ins("L17", vAllData[0, 9]);
                    vEXL.Ins("M17", vAllData[0, 10]);
                    // The raw column sum is added to the grand accumulator before it is
                    // overwritten with the section average; reversing this order would make the
                    // grand total sum averages instead.
                    vAverageZarp += vAllData[0, 11];
                    vKK += vK;
                    // Zero and negative cells are left out of the divisor: values 100, 0, 200 give
                    // vK = 2 and 300 / 2 = 150. With no positive cell, the plain sum is written.
                    vAllData[0, 11] = vK > 0 ? vAllData[0, 11] / vK : vAllData[0, 11];
                    vEXL.Ins("N17", vAllData[0, 11]);
                    vAverageZarpLastYear += vAllData[0, 12];
                    vQQ += vQ;
                    vAllData[0, 12] = vQ > 0 ? vAllData[0, 12] / vQ : vAllData[0, 12];
                    vEXL.Ins("O17", vAllData[0, 12]);
                    // Row 19 is where sub-table 0.0.1 starts; the loop below moves vRowInd down
                    // once per summed row, so it ends on the row for this section's totals.
                    var vRowInd = 19;
                    //  б. Таблица 0.0.1
                    vQ = 0;
                    vK = 0;

                    for (var vRow = 0; vRow < vTableT0X1.Rows.Count; vRow++)
                    {
                        // Rows 7 and 9 are neither summed nor counted in the row offset: 12 rows
                        // give 10 counted rows and a total row at 29.
                        switch (vRow)
                        {
                            case 7:
                            case 9:
                                continue;
                        }
                        for (var vCol = 0; vCol < vTableT0X1.Columns.Count; vCol++)
                        {
                            vCell = Convert.ToDecimal(vTableT0X1.GC(vRow, vCol));
                            vAllData[1, vCol] += vCell;
                            if (vCol == 11 && vCell > 0)
                                vK++;
                            if (vCol == 12 && vCell > 0)
                                vQ++;
                        }
                        // This runs only for rows that were not skipped, which is why the skipped
                        // rows do not shift the total row.
                        vRowInd++;
                    }

                    vEXL.InsData("C19", vTableT0X1);
                    vEXL.Ins("C" + vRowInd, vAllData[1, 0]);
                    vEXL.Ins("D" + vRowInd, vAllData[1, 1]);
                    vEXL.Ins("E" + vRowInd, vAllData[1, 2]);
                    vEXL.Ins("F" + vRowInd, vAllData[1, 3]);
                    vEXL.Ins("G" + vRowInd, vAllData[1, 4]);
                    vEXL.Ins("H" + vRowInd, vAllData[1, 5]);
                    vEXL.Ins("I" + vRowInd, vAllData[1, 6]);
                    vEXL.Ins("J" + vRowInd, vAllData[1, 7]);
                    vEXL.Ins("K" + vRowInd, vAllData[1, 8]);
                    vEXL.Ins("L" + vRowInd, vAllData[1, 9]);
                    vEXL.Ins("M" + vRowInd, vAllData[1, 10]);
                    vAverageZarp += vAllData[1, 11];
                    vKK += vK;
                    vAllData[1, 11] = vK > 0 ? vAllData[1, 11] / vK : vAllData[1, 11];
                    vEXL.Ins("N" + vRowInd, vAllData[1, 11]);
                    vAverageZarpLastYear += vAllData[1, 12];
                    vQQ += vQ;
                    vAllData[1, 12] = vQ > 0 ? vAllData[1, 12] / vQ : vAllData[1, 12];
                    vEXL.Ins("O" + vRowInd, vAllData[1, 12]);
                    vRowInd += 2;
                    //  в. Таблица 0.0.2
                    vRowInd = 25;
                    vQ = 0;
                    vK = 0;
                    // Years before 2012 use the older layout: row 26 is deleted, cells A26–A30 are
                    // renumbered 2 to 6 and A32 gets 7 (vN runs 2→7), the total row is 25 + 9 =
                    // 34, and rows 6 and 8 are skipped.
                    if (year < 2012) // для года 2011 заполняем старую таблицу
                    {
                        vEXL.DeleteRow(vRowInd + 1);
                        int vN = 2;
                        for (int i = vRowInd + 1; i < vRowInd + 6; i++)
                        {
                            vEXL.Ins("A" + i, vN);
                            vN++;
                        }
                        vEXL.Ins("A" + (vRowInd + 7), vN);
                        vRowInd += 9;
                        for (var vRow = 0; vRow < vTableT0X2.Rows.Count; vRow++)
                        {
                            switch (vRow)
                            {
                                case 6:
                                case 8:
                                    continue;
                            }

                            for (var vCol = 0; vCol < vTableT0X2.Columns.Count; vCol++)
                            {
                                vCell = Convert.ToDecimal(vTableT0X2.GC(vRow, vCol));
                                vAllData[2, vCol] += vCell;
                                if (vCol == 11 && vCell > 0)
                                    vK++;
                                if (vCol == 12 && vCell > 0)
                                    vQ++;
                            }
                        }
                    }
                    else
                    {
                        // In the newer layout rows 7 and 9 are skipped, as in section 0.0.1.
                        for (var vRow = 0; vRow < vTableT0X2.Rows.Count; vRow++)
                        {
                            switch (vRow)
                            {
                                case 7:
                                case 9:
                                    continue;
                            }

                            for (var vCol = 0; vCol < vTableT0X2.Columns.Count; vCol++)
                            {
                                vCell = Convert.ToDecimal(vTableT0X2.GC(vRow, vCol));
                                vAllData[2, vCol] += vCell;
                                if (vCol == 11 && vCell > 0)
                                    vK++;
                                if (vCol == 12 && vCell > 0)
                                    vQ++;
                            }
                        }

                        // The newer layout puts the 0.0.2 total row at 25 + 10 = 35.
                        vRowInd += 10;
                    }
                    // The data is pasted at C25 after any row deletion, so in both layouts it
                    // lands below the section heading row.
                    vEXL.InsData("C25", vTableT0X2);
                    vEXL.Ins("C" + vRowInd, vAllData[2, 0]);
                    vEXL.Ins("D" + vRowInd, vAllData[2, 1]);
                    vEXL.Ins("E" + vRowInd, vAllData[2, 2]);
                    vEXL.Ins("F" + vRowInd, vAllData[2, 3]);
                    vEXL.Ins("G" + vRowInd, vAllData[2, 4]);
                    vEXL.Ins("H" + vRowInd, vAllData[2, 5]);
                    vEXL.Ins("I" + vRowInd, vAllData[2, 6]);
                    vEXL.Ins("J" + vRowInd, vAllData[2, 7]);
                    vEXL.Ins("K" + vRowInd, vAllData[2, 8]);
                    vEXL.Ins("L" + vRowInd, vAllData[2, 9]);
                    vEXL.Ins("M" + vRowInd, vAllData[2, 10]);
                    vAverageZarp += vAllData[2, 11];
                    vKK += vK;
                    vAllData[2, 11] = vK > 0 ? vAllData[2, 11] / vK : vAllData[2, 11];
                    vEXL.Ins("N" + vRowInd, vAllData[2, 11]);
                    vAverageZarpLastYear += vAllData[2, 12];
                    vQQ += vQ;
                    vAllData[2, 12] = vQ > 0 ? vAllData[2, 12] / vQ : vAllData[2, 12];
                    vEXL.Ins("O" + vRowInd, vAllData[2, 12]);
                    // Section 0.0.3 starts two rows below the 0.0.2 total row: row 36 in the older
                    // layout, 37 in the newer one.
                    vRowInd += 2;
                    //  г. Таблица 0.0.3
                    vEXL.InsData("C" + vRowInd, vTableT0X3);
                    vK = 0;
                    vQ = 0;
                    // Only row 0 of this table is read, so the section total equals that row, and
                    // vK and vQ can be at most 1, which makes each average equal to the cell
                    // itself.
                    for (var vCol = 0; vCol < vTableT0X3.Columns.Count; vCol++)
                    {
                        vCell = Convert.ToDecimal(vTableT0X3.GC(0, vCol));
                        vAllData[3, vCol] += vCell;
                        if (vCol == 11 && vCell > 0)
                            vK++;
                        if (vCol == 12 && vCell > 0)
                            vQ++;
                    }
                    // The 0.0.3 total row is three rows below where the data was pasted, and the
                    // grand total row follows right after it.
                    vRowInd += 3;
                    vEXL.Ins("C" + vRowInd, vAllData[3, 0]);
                    vEXL.Ins("D" + vRowInd, vAllData[3, 1]);
                    vEXL.Ins("E" + vRowInd, vAllData[3, 2]);
                    vEXL.Ins("F" + vRowInd, vAllData[3, 3]);
                    vEXL.Ins("G" + vRowInd, vAllData[3, 4]);
                    vEXL.Ins("H" + vRowInd, vAllData[3, 5]);
                    vEXL.Ins("I" + vRowInd, vAllData[3, 6]);
                    vEXL.Ins("J" + vRowInd, vAllData[3, 7]);
                    vEXL.Ins("K" + vRowInd, vAllData[3, 8]);
                    vEXL.Ins("L" + vRowInd, vAllData[3, 9]);
                    vEXL.Ins("M" + vRowInd, vAllData[3, 10]);
                    vAverageZarp += vAllData[3, 11];
                    vKK += vK;
                    vAllData[3, 11] = vK > 0 ? vAllData[3, 11] / vK : vAllData[3, 11];
                    vEXL.Ins("N" + vRowInd, vAllData[3, 11]);
                    vAverageZarpLastYear += vAllData[3, 12];
                    vQQ += vQ;
                    vAllData[3, 12] = vQ > 0 ? vAllData[3, 12] / vQ : vAllData[3, 12];
                    vEXL.Ins("O" + vRowInd, vAllData[3, 12]);
                    vRowInd++;
                    // Columns C–M of the grand total add the four section sums kept in vAllData;
                    // columns 11 and 12 are not added here because vAllData now holds averages in
                    // those slots.
                    vEXL.Ins("C" + vRowInd, vAllData[0, 0] + vAllData[1, 0] + vAllData[2, 0] + vAllData[3, 0]);
                    vEXL.Ins("D" + vRowInd, vAllData[0, 1] + vAllData[1, 1] + vAllData[2, 1] + vAllData[3, 1]);
                    vEXL.Ins("E" + vRowInd, vAllData[0, 2] + vAllData[1, 2] + vAllData[2, 2] + vAllData[3, 2]);
                    vEXL.Ins("F" + vRowInd, vAllData[0, 3] + vAllData[1, 3] + vAllData[2, 3] + vAllData[3, 3]);
                    vEXL.Ins("G" + vRowInd, vAllData[0, 4] + vAllData[1, 4] + vAllData[2, 4] + vAllData[3, 4]);
                    vEXL.Ins("H" + vRowInd, vAllData[0, 5] + vAllData[1, 5] + vAllData[2, 5] + vAllData[3, 5]);
                    vEXL.Ins("I" + vRowInd, vAllData[0, 6] + vAllData[1, 6] + vAllData[2, 6] + vAllData[3, 6]);
                    vEXL.Ins("J" + vRowInd, vAllData[0, 7] + vAllData[1, 7] + vAllData[2, 7] + vAllData[3, 7]);
                    vEXL.Ins("K" + vRowInd, vAllData[0, 8] + vAllData[1, 8] + vAllData[2, 8] + vAllData[3, 8]);
                    vEXL.Ins("L" + vRowInd, vAllData[0, 9] + vAllData[1, 9] + vAllData[2, 9] + vAllData[3, 9]);
                    vEXL.Ins("M" + vRowInd, vAllData[0, 10] + vAllData[1, 10] + vAllData[2, 10] + vAllData[3, 10]);
                    // The grand average divides all raw sums by all positive-cell counts, not the
                    // mean of the section averages: 300 over 2 cells and 100 over 1 cell give 400
                    // / 3 ≈ 133.3, not 125.
                    vEXL.Ins("N" + vRowInd, vKK > 0 ? vAverageZarp / vKK : vAverageZarp);
                    vEXL.Ins("O" + vRowInd, vQQ > 0 ? vAverageZarpLastYear / vQQ : vAverageZarpLastYear);
                }
                // After a normal run the workbook is finished and released here; setting it to
                // null keeps the finally block from closing it a second time.
                vEXL.Done();
                vEXL.Dispose();
                vEXL = null;
            }
            catch (Exception e)
            {
                // The exception is matched by its type name; a thread abort ends the report with
                // no message.
                if (e.GetType().Name != "ThreadAbortException")
                {
                    // BeginInvoke shows the message box on the form's UI thread without waiting
                    // for it, so this works when the report runs on a background thread.
                    GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, Form, string, IMsgBox.MsgBoxType>(MsgBox.Show), GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + e.Message, IMsgBox.MsgBoxType.YesNoCancel);
                }
            }
            finally
            {
                // Reached only when an exception came before the workbook was finished; it is
                // closed without calling Done.
                if (vEXL != null)
                {
                    vEXL.CloseIt();
                    vEXL.Dispose();
                }
            }
        }
        /// <summary>
        /// Returns the ratio of tempOtch to tempSr as text: below one half it gives the inverted
        /// factor as a decrease, above 2 the factor as an increase, and otherwise a percentage.
        /// </summary>
        public string Percent(double tempOtch, double tempSr)
        {
            // Double division does not throw: a zero tempSr with a positive tempOtch gives
            // infinity, which takes the increase branch, and 0 / 0 gives NaN, which fails both
            // comparisons.
            double percent = tempOtch / tempSr;
            if (percent < 0.5)
            {
                // For 10 against 40 the ratio 0.25 is inverted to 4.0, so the text names a
                // 4.0-fold decrease.
                percent = tempSr / tempOtch;
                return ("Уменьшилось в " + percent.ToString("0.0") + " раз");
            }
            else if (percent > 2)
            {
                // For 90 against 30 the ratio is 3.0, reported as a 3.0-fold increase.
                return ("Увеличилось в " + percent.ToString("0.0") + " раз");
            }
            // Ratios from 0.5 to 2 are shown as a percentage: 45 against 50 gives "90.0 %".
            percent *= 100;
            return (percent.ToString("0.0") + " %");
        }
    }
}
