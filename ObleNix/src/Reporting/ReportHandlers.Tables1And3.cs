/*
 * Fills two yearly spreadsheet reports from `.xlt` templates using SQLite data. Each report finds
 * the territory row for the year whose `cod` matches that of the configured subject, and writes
 * that territory's name and organisation into the header. It then fills data rows and finishes the
 * workbook with `Done` and `Dispose`. On failure it shows a message box on the main form, and the
 * `finally` block closes a workbook that was not finished. The two methods share no state, so they
 * can be called in any order.
 */
#pragma warning disable 1591
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Common;
using Common.MsgBox;
using DataBaseSQLite;
using Interfaces;
using Interfaces.IMsgBox;
using Sets;

namespace Reporting
{
    public partial class ReportHandlers
    {
        #region Отчет11

        /// <summary>
        /// Builds table 1 for the given year: one sheet row per category of that year, with
        /// last-year and this-year plan and actual figures for the subject's territory.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void Report_table_1(int year)
        {
            // Starts as null so the `finally` block can tell whether a workbook is still open.
            EXL exl = null;
            try
            {
                exl = new EXL(GlobSet.TemplPath + "table_1.xlt", true);
                // Category rows start at sheet row 12; this value also maps category index `j` to
                // sheet row `12 + j` further down.
                int line = 12;
                var kats = VDB.SQLExec($"select id, name from KatDolgTable1 where Year='{year}' order by cod ");
                if (kats != null)
                {
                    // The template holds 9 category rows, so the sheet is resized to the real
                    // count. For example, 11 categories call `Expand(12, 1, 2)`, and 7 categories
                    // delete row 12 twice.
                    if (kats.Rows.Count != 9)
                    {
                        if (kats.Rows.Count > 9)
                        {
                            exl.Expand(12, 1, kats.Rows.Count - 9);
                        }
                        else
                        {
                            for (var i = 0; i < 9 - kats.Rows.Count; i++)
                            {
                                exl.DeleteRow(12);
                            }
                        }
                    }
                    // Column A gets a 1-based ordinal and column B the category name, in `cod`
                    // order.
                    for (var i = 0; i < kats.Rows.Count; i++)
                    {
                        var _line = line + i;
                        exl.Ins($"A{_line}", (i + 1).ToString());
                        exl.Ins($"B{_line}", kats.Rows[i]["name"].ToString());
                    }
                }

                // Doubles single quotes so the code can sit inside the SQL string literals below.
                var subjectCode = SystemSet.SubjectCode?.Replace("'", "''");
                // Selects the territories of this year whose `cod` equals the `cod` of the row
                // with id equal to the subject code; only the first match is used.
                var table = VDB.SQLExec(
                    $"select id, name, cod from Ter where Ter.year = '{year}' and Ter.cod = (select cod from Ter WHERE id = '{subjectCode}')");
                if (table.Rows.Count != 0)
                {
                    var name = table.GC(0, "id").ToString();
                    exl.Ins("A1", table.GC(0, "name").ToString());
                    exl.Ins("A3", GetOrgName(name));
                    exl.Ins("A6", $"Структура личного состава за {year} год");
                    // For year 2020, C9 gets "01.06.2019 г." and E9 gets "01.06.2020 г.".
                    exl.Ins("E9", $"01.06.{year} г.");
                    var l = Convert.ToString(year - 1);
                    exl.Ins("C9", $"01.06.{l} г.");
                    var t = VDB.SQLExec(
                        $"select * from table_1 where ter = '{name.Replace("'", "''")}' and nYear = {year} ");
                    if (t != null && t.Rows.Count > 0)
                    {
                        // Each `table_1` row is matched to a category by comparing `nKat` with the
                        // category id. The match at index `j` goes to sheet row `12 + j`, and rows
                        // with no matching category are skipped.
                        for (var i = 0; i < t.Rows.Count; i++)
                        {
                            var f = false;
                            var ln = 0;
                            for (var j = 0; j < kats.Rows.Count; j++)
                            {
                                if (kats.GC(j, "id").ToString() == t.GC(i, "nKat").ToString())
                                {
                                    ln = line + j;
                                    f = true;
                                    break;
                                }
                            }
                            if (f)
                            {
                                // Figures are written as integers. `Convert.ToInt32` throws on a
                                // `DBNull` or non-numeric value, which ends the report through the
                                // `catch` block.
                                exl.Ins($"E{ln}", Convert.ToInt32(t.GC(i, "nThisPlan")));
                                exl.Ins($"F{ln}", Convert.ToInt32(t.GC(i, "nThis")));
                                exl.Ins($"C{ln}", Convert.ToInt32(t.GC(i, "nLastPlan")));
                                exl.Ins($"D{ln}", Convert.ToInt32(t.GC(i, "nLast")));
                            }
                        }

                    }
                }

                // After `Done`, `exl` is nulled so the `finally` block does not close and dispose
                // it a second time.
                exl.Done();
                exl.Dispose();
                exl = null;
            }
            catch (Exception e)
            {
                // A thread abort is not reported. Other errors are shown through `BeginInvoke` so
                // the message box runs on the form's UI thread.
                if (e.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<MsgBoxResult, Form, string, MsgBoxType>(MsgBox.Show),
                    GlobSet.CMFC.TheForm, $"Ошибка при выполнении...\n{e.Message}", MsgBoxType.OK);
            }
            finally
            {
                if (exl != null)
                {
                    exl.CloseIt();
                    exl.Dispose();
                }
            }
        }
        #endregion
        #region Отчет 12

        /// <summary>
        /// Builds table 3 for the given year: three sections (training, qualification improvement,
        /// additional specialities), each listing positions with non-zero plan, actual or need
        /// figures for the subject's territory.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void Report_table_3(int year)
        {
            EXL exl = null;
            try
            {
                // The year as text, used in every query below.
                var y = year.ToString();
                var c1 = 0;
                var c2 = 0;
                var subjectCode = SystemSet.SubjectCode?.Replace("'", "''");
                exl = new EXL(GlobSet.TemplPath + "table_3.xlt", true);
                //Подготовка кадров
                var KadrTable = VDB.SQLExec(
                    $"SELECT Dolg.cName, table_3.nKadrPlan, table_3.nKadrFact, table_3.nKadrPotr FROM table_3 INNER JOIN Dolg ON table_3.nDolgSpec = Dolg.id WHERE ((table_3.nKadrPlan <> 0) OR (table_3.nKadrFact <> 0) OR (table_3.nKadrPotr <> 0)) AND (ter = (SELECT id FROM Ter WHERE (year = '{y}') AND (cod = (select cod from Ter WHERE id = '{subjectCode}')) limit 1)) and (nYear ='{y}')");
                // `c1` and `c2` count the rows of the first two sections, with a minimum of 1,
                // because an empty section still takes one row of zeros.
                if (KadrTable.Rows.Count != 0) c1 = KadrTable.Rows.Count;
                else c1 = 1;
                //Повышение квалификации
                var KvalTable = VDB.SQLExec(
                    $"SELECT Dolg.cName, table_3.nKvalPlan, table_3.nKvalFact, table_3.nKvalPotr FROM table_3 INNER JOIN Dolg ON table_3.nDolgSpec = Dolg.id WHERE ((table_3.nKvalPlan <> 0) OR (table_3.nKvalFact <> 0) OR (table_3.nKvalPotr <> 0)) AND (ter = (SELECT id FROM Ter WHERE (year = '{y}') AND (cod = (select cod from Ter WHERE id = '{subjectCode}')) limit 1)) and (nYear ='{y}')");
                if (KvalTable.Rows.Count != 0) c2 = KvalTable.Rows.Count;
                else c2 = 1;
                //По дополнительным специальностям
                var SpecTable = VDB.SQLExec(
                    $"SELECT Dolg.cName, table_3.nDopPlan, table_3.nDopFact, table_3.nDopPotr FROM table_3 INNER JOIN Dolg ON table_3.nDolgSpec = Dolg.id WHERE ((table_3.nDopPlan <> 0) OR (table_3.nDopFact <> 0) OR (table_3.nDopPotr <> 0)) AND (ter = (SELECT id FROM Ter WHERE (year = '{y}') AND (cod = (select cod from Ter WHERE id = '{subjectCode}')) limit 1)) and (nYear ='{y}')");
                // Same territory lookup as in table 1.
                var table = VDB.SQLExec($"select id, name, cod from Ter where Ter.year = '{y}' and Ter. cod = (select cod from Ter WHERE id = '{subjectCode}')");
                if (table.Rows.Count != 0)
                {
                    var name = table.GC(0, "id").ToString();
                    exl.ActiveSheet = 1;
                    exl.Ins("A1", table.GC(0, "name").ToString());
                    exl.Ins("A3", GetOrgName(name));
                    exl.Ins("A6", $"Подготовка и повышение квалификации кадров за {y} год");
                    //Подготовка кадров
                    var line = 11;
                    // Reserves room from row 11 for three section headings plus each section's
                    // rows, at least one each. For example, 4 training rows, 0 qualification rows
                    // and 2 speciality rows give 3 + 4 + 1 + 2 = 10.
                    exl.Expand(line, 3 + c1 + c2 + Math.Max(SpecTable.Rows.Count, 1));
                    // Each section heading spans columns A–E, is bold and centred.
                    exl.Merge($"A{line}:E{line}");
                    exl.Ins($"A{line}", "Подготовка кадров");
                    exl.FontBold($"A{line}", true);
                    exl.SetProperty($"A{line}", "HorizontalAlignment", EXL.ALIGN_CENTER);
                    if (KadrTable.Rows.Count != 0)
                    {
                        // Writes the query's columns (position name and three figures) starting at
                        // column B of the row under the heading. Column A then gets ordinals 1..n.
                        exl.InsData($"B{line + 1}", KadrTable);
                        for (var i = 1; i < KadrTable.Rows.Count + 1; i++)
                        {
                            exl.Ins($"A{line + i}", i);
                        }
                        // Moves past the heading and data rows. For example, starting at 11 with 4
                        // rows, the next heading goes on row 16.
                        line += KadrTable.Rows.Count + 1;
                    }
                    else
                    {
                        // An empty section gets one row of zeros in C–E under its heading, and
                        // `line` moves down two rows.
                        line++;
                        exl.Ins($"C{line}", 0);
                        exl.Ins($"D{line}", 0);
                        exl.Ins($"E{line}", 0);
                        line++;
                    }
                    //Повышение квалификации
                    exl.Merge($"A{line}:E{line}");
                    exl.Ins($"A{line}", "Повышение квалификации");
                    exl.FontBold($"A{line}", true);
                    exl.SetProperty($"A{line}", "HorizontalAlignment", EXL.ALIGN_CENTER);
                    if (KvalTable.Rows.Count != 0)
                    {
                        exl.InsData($"B{line + 1}", KvalTable);
                        for (var i = 1; i < KvalTable.Rows.Count + 1; i++)
                        {
                            exl.Ins($"A{line + i}", i);
                        }
                        line += KvalTable.Rows.Count + 1;
                    }
                    else
                    {
                        line++;
                        exl.Ins($"C{line}", 0);
                        exl.Ins($"D{line}", 0);
                        exl.Ins($"E{line}", 0);
                        line++;
                    }
                    //По дополнительным специальностям
                    exl.Merge($"A{line}:E{line}");
                    exl.Ins($"A{line}", "Подготовка по дополнительным специальностям");
                    exl.FontBold($"A{line}", true);
                    exl.SetProperty($"A{line}", "HorizontalAlignment", EXL.ALIGN_CENTER);
                    // The last section does not advance `line` after its data, because nothing is
                    // written below it.
                    if (SpecTable.Rows.Count != 0)
                    {
                        exl.InsData($"B{line + 1}", SpecTable);
                        for (var i = 1; i < SpecTable.Rows.Count + 1; i++)
                        {
                            exl.Ins($"A{line + i}", i);
                        }
                    }
                    else
                    {
                        line++;
                        exl.Ins($"C{line}", 0);
                        exl.Ins($"D{line}", 0);
                        exl.Ins($"E{line}", 0);
                        line++;
                    }
                }

                // Same finishing sequence as in table 1: `Done`, `Dispose`, then null so the
                // `finally` block skips the workbook.
                exl.Done();
                exl.Dispose();
                exl = null;
            }
            catch (Exception e)
            {
                // Same error reporting as in table 1: thread aborts are ignored, and other errors
                // are shown on the form's UI thread.
                if (e.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<MsgBoxResult, Form, string, MsgBoxType>(MsgBox.Show),
                    GlobSet.CMFC.TheForm, $"Ошибка при выполнении...\n{e.Message}", MsgBoxType.OK);
            }
            finally
            {
                // Closes and disposes the workbook only when an exception left it open.
                if (exl != null)
                {
                    exl.CloseIt();
                    exl.Dispose();
                }
            }
        }
        #endregion
    }
}
