/*
 * Builds two yearly Excel reports from templates, filled with the results of SQLite queries.
 * Report15_avia finds the territory that matches the configured subject code and year, and loads
 * that territory's avia_15 records. It then writes one numbered row per alo under the template
 * header, adds a totals row and removes the template rows. ReportKeyYearIndicators fills a heading
 * from the same territory lookup and copies two column sets from KeyYearIndicators into fixed
 * cells. Both escape the subject code and territory id with EscapeSql before placing them in
 * quoted SQL literals, and both show errors in a message box posted to the main form instead of
 * rethrowing them.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Common;
using Common.MsgBox;
using DataBaseSQLite;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using Sets;

namespace Reporting
{
    //обработчики событий для различных отчетов
    public partial class ReportHandlers
    {
        //обработчик события отчета 15 АВИАР
        //Сведения о работе В ЗОНЕ КОНТРОЛЯ
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public void Report15_avia(int year, int tip)
        {
            // Declared outside the try so the finally block can close and dispose the workbook
            // when an exception interrupts the fill.
            EXL m_data_exl = null;


            try
            {
                m_data_exl = new EXL(GlobSet.TemplPath + "15_avia.xlt", true);
                // Both stay empty when no territory row matches, so the header gets a blank name
                // and later queries look for ter = '' and find nothing unless such rows exist.
                string AVSname = "";
                string subj_id = "";
                // Selects the territories of the given year whose cod equals the cod of the
                // configured subject id, so a subject whose id changes from year to year still
                // resolves to that year's row.
                MyDataTable mcDataTableAVS =
                    VDB.SQLExec(string.Format(@" SELECT id, name, cod 
                                      FROM Ter 
                                      WHERE Ter.year = {0} AND
                                            Ter.cod = (select cod from Ter WHERE id = '{1}')", year,
                        EscapeSql(SystemSet.SubjectCode)));
                if (mcDataTableAVS.Count() > 0)
                {
                    // Only the first matching row is used when several territories share the cod
                    // in that year.
                    AVSname = mcDataTableAVS.GCstring(0, "name");
                    subj_id = mcDataTableAVS.GCstring(0, "id");
                    mcDataTableAVS.GCstring(0, "cod");
                }
                string OrgName = GetOrgName(subj_id);
                //Заполнить шапку 
                m_data_exl.Ins("A7", string.Format("РАБОТА В ЗОНЕ КОНТРОЛЯ В {0} ГОДУ", year));
                m_data_exl.Ins("B2", AVSname);
                m_data_exl.Ins("B4", OrgName);


                // Because the WHERE clause tests z.cod, rows with no matching zone are dropped, so
                // the LEFT JOIN to Zona works like an inner join here.
                mcDataTableAVS = VDB.SQLExec(string.Format(@" SELECT 	z.name AS zonaName, z.cod AS zonaCod,
				                                a.name AS aloName, a.id AS aloId,
				                                a15.nIsdmKol, a15.nIsdmPl, a15.nIsdmPokr,
				                                a15.nAbKol, a15.nAbPl, a15.nAbPokr,
				                                a15.nPotushKol, a15.nPotushPl, a15.nPotushPokr,
				                                a15.nPotushKolPdps, a15.nPotushPlPdps, a15.nPotushPokrPdps,
				                                a15.nPr, a15.nSp, a15.cVs, 
				                                a15.nNal
	                                FROM	avia_15 a15
				                                LEFT JOIN Zona z ON z.id = a15.zona
				                                LEFT JOIN Alo a ON a.id = a15.alo
	                                WHERE	a15.nYear = {0} AND 
				                                a15.ter = '{1}' AND 
				                                z.cod in (8)", year, EscapeSql(subj_id)));
                //добавляем пустую запись в список, чтобы задать тип его элементов
                var oTerr = new[]
                {
                    new
                    {
                        // The sample element fixes the anonymous type. Every later Add must repeat
                        // these property names, their order and their types (int from 0, decimal
                        // from decimal.Zero) exactly, or it creates a different type and the code
                        // does not compile.
                        zonaName = "", zonaCod = "", aloName = "", aloId = "", nIsdmKol = 0,
                        nIsdmPl = decimal.Zero, nIsdmPokr = decimal.Zero, nAbKol = 0,
                        nAbPl = decimal.Zero, nAbPokr = decimal.Zero, nPotushKol = 0,
                        nPotushPl = decimal.Zero, nPotushPokr = decimal.Zero, nPotushKolPdps = 0,
                        nPotushPlPdps = decimal.Zero, nPotushPokrPdps = decimal.Zero, nPr = 0, nSp = 0,
                        cVs = "", nNal = 0
                    }
                }.ToList();
                // Removes the sample so that only query rows are listed and summed.
                oTerr.Clear();
                for (int i = 0; i < mcDataTableAVS.Count(); i++)
                {
                    oTerr.Add(new
                    {
                        zonaName = mcDataTableAVS.GCstring(i, "zonaName"),
                        zonaCod = mcDataTableAVS.GCstring(i, "zonaCod"),
                        aloName = mcDataTableAVS.GCstring(i, "aloName"),
                        aloId = mcDataTableAVS.GCstring(i, "aloId"),
                        nIsdmKol = mcDataTableAVS.GCInt(i, "nIsdmKol"),
                        nIsdmPl = mcDataTableAVS.GCDecimal(i, "nIsdmPl"),
                        nIsdmPokr = mcDataTableAVS.GCDecimal(i, "nIsdmPokr"),
                        nAbKol = mcDataTableAVS.GCInt(i, "nAbKol"),
                        nAbPl = mcDataTableAVS.GCDecimal(i, "nAbPl"),
                        nAbPokr = mcDataTableAVS.GCDecimal(i, "nAbPokr"),
                        nPotushKol = mcDataTableAVS.GCInt(i, "nPotushKol"),
                        nPotushPl = mcDataTableAVS.GCDecimal(i, "nPotushPl"),
                        nPotushPokr = mcDataTableAVS.GCDecimal(i, "nPotushPokr"),
                        nPotushKolPdps = mcDataTableAVS.GCInt(i, "nPotushKolPdps"),
                        nPotushPlPdps = mcDataTableAVS.GCDecimal(i, "nPotushPlPdps"),
                        nPotushPokrPdps = mcDataTableAVS.GCDecimal(i, "nPotushPokrPdps"),
                        nPr = mcDataTableAVS.GCInt(i, "nPr"),
                        nSp = mcDataTableAVS.GCInt(i, "nSp"),
                        cVs = mcDataTableAVS.GCstring(i, "cVs"),
                        nNal = mcDataTableAVS.GCInt(i, "nNal")
                    });
                }

                // Data rows start at row 20. The template rows 17 to 19 above it serve as
                // formatting sources and are deleted at the end.
                int indexRow = 20;

                //Заполнение таблицы
                var temp = oTerr.ToList();
                // Same sample-then-Clear pattern, giving a list of alo name and id pairs that both
                // branches below can fill.
                var transf = new[] { new { aloName = "", aloId = "" } }.ToList();
                transf.Clear();
                // When tip is 0, only alos that have avia_15 data get a row. Any other value lists
                // every alo of the territory for that year, and alos with no data keep blank value
                // cells.
                if (tip == 0)
                {
                    transf = temp.AsEnumerable().Select(s => new
                    {
                        aloName = s.aloName,
                        aloId = s.aloId
                    }).ToList();
                }
                else
                {
                    mcDataTableAVS =
                        VDB.SQLExec(string.Format(@" SELECT 	a.id as aloId, a.name as aloName
	                                    FROM 	alo a
	                                    WHERE a.id_ter = '{0}' AND 
				                                    a.year = {1}", EscapeSql(subj_id), year));
                    for (int i = 0; i < mcDataTableAVS.Count(); i++)
                    {
                        transf.Add(new
                        {
                            aloName = mcDataTableAVS.GCstring(i, "aloName"),
                            aloId = mcDataTableAVS.GCstring(i, "aloId")
                        });
                    }
                }
                // Rows are ordered by alo name. OrderBy is stable, so equal names keep their
                // source order.
                var oALArr = System.Linq.Enumerable.OrderBy(transf, ob => ob.aloName);
                int sCounter = 1;
                foreach (var alo in oALArr)
                {
                    // Prepares the current row, then copies the template row A18:S18 into it so
                    // that each data row takes that row's formatting before values are written.
                    m_data_exl.Expand(indexRow, 1, 1);
                    m_data_exl.CopyCell("A" + 18 + ":S" + 18, "A" + indexRow);
                    // The running number starts at 1 and grows only per written row, so a report
                    // with three alos numbers them 1, 2 and 3 in rows 20 to 22.
                    m_data_exl.Ins("A" + indexRow, sCounter++);
                    m_data_exl.Ins("B" + indexRow, alo.aloName);
                    // Data is matched by alo name, not by id. Several avia_15 rows with the same
                    // name all write to the same sheet row, and the last one in query order stays.
                    if (temp.Count(fm => fm.aloName == alo.aloName) != 0)
                    {
                        foreach (var row in temp.Where(fl => fl.aloName == alo.aloName))
                        {
                            m_data_exl.Ins("D" + indexRow, row.nIsdmKol);
                            m_data_exl.Ins("E" + indexRow, row.nIsdmPl);
                            m_data_exl.Ins("F" + indexRow, row.nIsdmPokr);
                            m_data_exl.Ins("G" + indexRow, row.nAbKol);
                            m_data_exl.Ins("H" + indexRow, row.nAbPl);
                            m_data_exl.Ins("I" + indexRow, row.nAbPokr);
                            m_data_exl.Ins("J" + indexRow, row.nPotushKol);
                            m_data_exl.Ins("K" + indexRow, row.nPotushPl);
                            m_data_exl.Ins("L" + indexRow, row.nPotushPokr);
                            m_data_exl.Ins("M" + indexRow, row.nPotushKolPdps);
                            m_data_exl.Ins("N" + indexRow, row.nPotushPlPdps);
                            m_data_exl.Ins("O" + indexRow, row.nPotushPokrPdps);
                            m_data_exl.Ins("P" + indexRow, row.nPr);
                            m_data_exl.Ins("Q" + indexRow, row.nSp);
                            // Column C is never written, and R holds the cVs text as it comes from
                            // the query.
                            m_data_exl.Ins("R" + indexRow, row.cVs);
                            m_data_exl.Ins("S" + indexRow, row.nNal);
                        }
                    }
                    indexRow++;
                }

                //Вывод итогов
                m_data_exl.Expand(indexRow, 1, 1);
                // The totals row takes its formatting from template row 19, placed just below the
                // last data row. With three alos that is row 23.
                m_data_exl.CopyCell("A" + 19 + ":S" + 19, "A" + indexRow);
                // Totals cover every loaded avia_15 row, whatever tip is, so they can include data
                // whose alo is absent from the listed rows when tip is not 0.
                var finalData = temp.ToList();
                m_data_exl.Ins("D" + indexRow, finalData.Sum(s => s.nIsdmKol));
                m_data_exl.Ins("E" + indexRow, finalData.Sum(s => s.nIsdmPl));
                m_data_exl.Ins("F" + indexRow, finalData.Sum(s => s.nIsdmPokr));
                m_data_exl.Ins("G" + indexRow, finalData.Sum(s => s.nAbKol));
                m_data_exl.Ins("H" + indexRow, finalData.Sum(s => s.nAbPl));
                m_data_exl.Ins("I" + indexRow, finalData.Sum(s => s.nAbPokr));
                m_data_exl.Ins("J" + indexRow, finalData.Sum(s => s.nPotushKol));
                m_data_exl.Ins("K" + indexRow, finalData.Sum(s => s.nPotushPl));
                m_data_exl.Ins("L" + indexRow, finalData.Sum(s => s.nPotushPokr));
                m_data_exl.Ins("M" + indexRow, finalData.Sum(s => s.nPotushKolPdps));
                m_data_exl.Ins("N" + indexRow, finalData.Sum(s => s.nPotushPlPdps));
                m_data_exl.Ins("O" + indexRow, finalData.Sum(s => s.nPotushPokrPdps));
                m_data_exl.Ins("P" + indexRow, finalData.Sum(s => s.nPr));
                m_data_exl.Ins("Q" + indexRow, finalData.Sum(s => s.nSp));
                // Column R is skipped because cVs is text and has no sum.
                m_data_exl.Ins("S" + indexRow, finalData.Sum(s => s.nNal));
                indexRow = indexRow + 1;

                // Deletes from the bottom up so that removing one template row does not shift the
                // numbers of the others still to be deleted.
                m_data_exl.DeleteRow(19);
                m_data_exl.DeleteRow(18);
                m_data_exl.DeleteRow(17);

                // Done is called before Dispose, and the reference is then cleared so the finally
                // block does not close and dispose the workbook a second time.
                m_data_exl.Done();
                m_data_exl.Dispose();
                m_data_exl = null;
            }
            catch (Exception e)
            {
                // Checks the type by name, so a thread abort ends the report without a message.
                // Other errors are shown through BeginInvoke on the main form, which puts the
                // message box on the form's thread and does not wait for it.
                if (e.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, Form, string, IMsgBox.MsgBoxType>(MsgBox.Show), GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + e.Message, IMsgBox.MsgBoxType.MmbOk);
            }
            finally
            {
                // Reached with a non-null workbook only when the try block did not reach its
                // cleanup. The workbook is closed with CloseIt instead of being finished with
                // Done.
                if (m_data_exl != null)
                {
                    m_data_exl.CloseIt();
                    m_data_exl.Dispose();
                }
            }
        }

        /// <summary>
        /// Fills the key yearly indicators template for the configured subject. The workbook is
        /// disposed by the using block, and the last query result by the finally block.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public void ReportKeyYearIndicators(int year)
        {

            // Stays empty if the territory lookup finds nothing. The A2 line is then left
            // unfilled, and the indicator queries search for TerId ''.
            string subject_id = "";
            string yearStr = year.ToString();
            MyDataTable mcDataTableReport = null;
            using (EXL p_data_exl = new EXL(GlobSet.TemplPath + "KeyYearIndicators.xlt", false))
            {
                try
                {
                    p_data_exl.ActiveSheet = 1;

                    // Same territory resolution as the avia report, but the year is passed as a
                    // quoted string.
                    mcDataTableReport = VDB.SQLExec(@"select id, name, cod from Ter where Ter.year = '" + yearStr + @"' and 
					                                    Ter. cod = (select cod from Ter WHERE id = '" + EscapeSql(SystemSet.SubjectCode) + "')");
                    p_data_exl.Ins("A1", "Основные показатели по авиационной охране лесов за " + yearStr + " год *");
                    p_data_exl.Ins("E10", "Численность на 01.06." + yearStr);
                    if (mcDataTableReport.Rows.Count != 0)
                    {
                        subject_id = mcDataTableReport.Rows[0].ItemArray[0].ToString();
                        // Turns the territory name into the form used after "по". For example,
                        // "Московская область" becomes "Московской области".
                        string subject_name = GetDativeRegionName(mcDataTableReport.Rows[0].ItemArray[1].ToString()); ;
                        p_data_exl.Ins("A2", "по " + subject_name);
                    }

                    // Shared tail for both indicator queries, so they read the same territory and
                    // year. It is appended after each column list and already ends the statement.
                    string clause = " FROM KeyYearIndicators where TerId='" + EscapeSql(subject_id) + @"' and ""Year""=" + yearStr + ";";

                    mcDataTableReport = VDB.SQLExec(@"SELECT nObslPl, nVoznKol, nVoznKolAss, nVoznPl, nVoznPokr, TotalFiresAreaByOneMillionHectare, 
						nObnKol, nObnPercent, nObn5GaKol, nObn5GaPercent, nLikvKol, nLikvPercent, nLikvWithPdpsKol, nLikvWithPdpsPercent, nLikvSelfPdpsKol, nLikvSelfPdpsPercent,
						FlightHourTotal, FlightHourMonitoring, FlightHourFireFighting, JumpCount, JumpForFightingCount,
						DescentCount, DescentForFightingCount, nRasKr, nFactKr" + clause);
                    // The second column set is read and written only when the first query found a
                    // record. Without one, only the heading cells are filled.
                    if (mcDataTableReport.Rows.Count != 0)
                    {
                        // Writes the whole result table starting at A8. The second set starts at
                        // A14, so the template's layout must leave room for it between those
                        // cells.
                        p_data_exl.InsData("A8", mcDataTableReport);
                        mcDataTableReport = VDB.SQLExec(@"SELECT likvSameDayFiresCount, likvSameDayFiresPercent, likvNextDayFiresCount, likvNextDayFiresPercent, 
						PpsFactCount, PdpsFactCount, PdpsStandardCount, PdpsCountFactByStandardPercent, FiresCountBeforePatrolStart,
						UsingAircraftGroup1, UsingAircraftGroup2, UsingAircraftGroup3, UsingAircraftGroup4, UsingAircraftGroup5, UsingAircraftGroup6, UsingAircraftGroup7, UsingAircraftGroup8,
						FlightHourCostAircraftGroup1, FlightHourCostAircraftGroup2, FlightHourCostAircraftGroup3, FlightHourCostAircraftGroup4, FlightHourCostAircraftGroup5, 
						FlightHourCostAircraftGroup6, FlightHourCostAircraftGroup7, FlightHourCostAircraftGroup8 " + clause);
                        p_data_exl.InsData("A14", mcDataTableReport);
                    }
                    // Called only when every step before it succeeded. After an error the using
                    // block still disposes the workbook.
                    p_data_exl.Done();
                }
                catch (Exception e)
                {
                    if (e.GetType().Name != "ThreadAbortException")
                        GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, Form, string, IMsgBox.MsgBoxType>(MsgBox.Show), GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + e.Message, IMsgBox.MsgBoxType.MmbOk);
                }
                finally
                {
                    // Releases whichever result table the variable holds when the block exits,
                    // whether or not an error occurred.
                    if (mcDataTableReport != null)
                    {
                        mcDataTableReport.Dispose();
                        mcDataTableReport = null;
                    }
                }
            }
        }


        /// <summary>
        /// Changes the case endings of a Russian region name with plain substring replacements. A
        /// null name throws at the first Contains.
        /// </summary>
        private static string GetDativeRegionName(string terName)
        {
            // Only the last "ий" is changed. For example, "Краснодарский край" becomes
            // "Краснодарскому край", and the край rule below then gives "Краснодарскому краю".
            // Марий Эл is skipped because its "ий" is not an ending.
            if (terName.Contains("ий") && !terName.Contains("Марий Эл"))
            {
                string FirstSubString = terName.Substring(0, terName.LastIndexOf("ий"));
                string SecondSubString = terName.Substring(terName.LastIndexOf("ий") + 2);
                terName = FirstSubString + "ому" + SecondSubString;
            }
            terName = terName.Replace("край", "краю");
            terName = terName.Replace("автономный округ", "автономному округу");
            terName = terName.Replace("область", "области");
            terName = terName.Replace("Город", "городу");
            // These replacements change every occurrence, not just word endings. "Республика
            // Мордовия" becomes "Республика Мордовии" here, and then "Республике Мордовии" on the
            // next line.
            terName = terName.Replace("ая", "ой");
            terName = terName.Replace("ия", "ии");
            terName = terName.Replace("Республика", "Республике");

            return terName;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside one quoted SQL literal. Null is
        /// returned as null, and string.Format writes null as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
