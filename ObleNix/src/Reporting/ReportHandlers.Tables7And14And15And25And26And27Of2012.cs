/*
 * Builds six yearly Excel reports, tables 7, 14, 15, 25, 26 and 27, from the SQLite database. Each
 * method opens its own .xlt template from GlobSet.TemplPath, fills a header and data rows on sheet
 * 1, and saves through Done. Every method finds the reporting territory the same way: it looks for
 * the Ter row for the requested year whose cod equals the cod of the row identified by
 * SystemSet.SubjectCode, and it uses only the first such row. Rows are written cell by cell with
 * Ins or as a whole result with InsData, after Expand has been called to make room. Any exception
 * except ThreadAbortException is shown in a message box posted to the main form, and the template
 * is closed in finally if it was never finished.
 */
using System;
using System.Linq;
using DataBaseSQLite;
using Common;
using System.Data;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using Sets;

namespace Reporting
{
	public partial class ReportHandlers
    {
        //------------------------------------------------------------------------------
        /// <summary>
        /// таблица 7. Сведения о работе авиационных патрульных групп по охране лесов от пожаров
        /// </summary>
        /// <param name="year"></param>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public void Reporttable_7_2012(int year)
        {
            // Declared outside the try so that finally can close the workbook when an exception
            // interrupts the report. The success path sets it back to null after Done, so finally
            // skips it then.
            EXL theExlClass = null;
            try
            {
                string syear = year.ToString();

                // Opens the table_7.xlt template. Every later Ins, Expand and Done call works on
                // this single instance.
                theExlClass = new Common.EXL(GlobSet.TemplPath + "table_7" + ".xlt", true);

                // Data rows come from table_7_2012 for every territory sharing the subject's cod,
                // not from one Ter id, joined to Marka for the aircraft type name. Only the
                // table's own Year is filtered, not the year of the Ter row. The aliases are read
                // back by name in the loop below.
                MyDataTable tableVsTotalCount = DataBaseSQLite.VDB.SQLExec(String.Format(
                    @"SELECT 
Marka.Name as vsName, 
VsTotalCount, 
VsOkayToAprilCount,
VsUsedCount,
HoursTotal,
HoursPatrol,
HoursFireFight,
HoursOther,
VsOkayToOctoberCount
					FROM  table_7_2012 
					INNER JOIN Marka ON table_7_2012.MarkaId = Marka.MarkaId
					INNER JOIN Ter ON TerId = Ter.id
			WHERE
					(Ter.cod = (SELECT cod FROM Ter WHERE id = '{0}' limit 1))	and table_7_2012.Year='{1}'		 
			ORDER BY table_7_2012.Year", SystemSet.SubjectCode, year));


                // Looks up the territory row for the report year whose cod matches that of the
                // SystemSet.SubjectCode row. Only row 0 is used. When nothing matches, no header
                // or data is written, but the template is still saved by Done.
                MyDataTable tableTer = DataBaseSQLite.VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + syear + "' and Ter. cod = (select cod from Ter WHERE id = '" + SystemSet.SubjectCode + "')");

                if (tableTer.Rows.Count != 0)
                {
                    String terid = tableTer.GC(0, "id").ToString();

                    // Used only as a gate: the territory must have a linked Alo record. Without
                    // one, the header and rows are skipped and the empty template is still saved.
                    MyDataTable tableAlo = DataBaseSQLite.VDB.SQLExec("select Ter.id_alo, Alo.sokr from Ter inner join Alo on Alo.id = Ter.id_alo where Ter.id = '" + terid + "'");

                    theExlClass.ActiveSheet = 1;

                    if (tableAlo.Rows.Count != 0)
                    {
                        // Running totals for the eight numeric columns B to I. The indices follow
                        // the same order in which the cells are written.
                        int[] sums = new int[8];
                        // A1 gets the territory name, A3 the organisation name from GetOrgName for
                        // this territory id, and A6 the title with the year.
                        theExlClass.Ins("A1", tableTer.GC(0, "name").ToString());
                        theExlClass.Ins("A3", GetOrgName(terid));
                        theExlClass.Ins("A6", @"Работа ведомственной авиации за " + syear + " год");
                        // The column captions in C9 and I8 take the report year as their year
                        // part.
                        theExlClass.Ins("C9", String.Format("исправных на 01.04.{0}", year));
                        theExlClass.Ins("I8", String.Format("Количество ВС исправных на 01.11.{0}", year));

                        // Requests room from row 13 for one row per aircraft type before anything
                        // is written, so the totals row written after the loop falls just below
                        // the data.
                        theExlClass.Expand(13, tableVsTotalCount.Rows.Count);

                        // Starts at the first data row and ends pointing at the totals row. With
                        // two aircraft types, the data goes to rows 13 and 14 and the totals to
                        // row 15.
                        int sum_row = 13;
                        
                        for (int tr = 0; tr < tableVsTotalCount.Rows.Count; tr++)
                        {
                            theExlClass.Ins("A" + sum_row.ToString(), tableVsTotalCount.GC(tr, "vsName").ToString());

                            // Each value is converted to int once, so the same number is both
                            // written to the cell and added to its total.
                            int intVsTotalCount = Convert.ToInt32(tableVsTotalCount.GC(tr, "VsTotalCount"));
                            theExlClass.Ins("B" + sum_row.ToString(), intVsTotalCount);

                            int intVsOkayToAprilCount = Convert.ToInt32(tableVsTotalCount.GC(tr, "VsOkayToAprilCount"));
                            theExlClass.Ins("C" + sum_row.ToString(), intVsOkayToAprilCount);

                            int intVsUsedCount = Convert.ToInt32(tableVsTotalCount.GC(tr, "VsUsedCount"));
                            theExlClass.Ins("D" + sum_row.ToString(), intVsUsedCount);

                            int intHoursTotal = Convert.ToInt32(tableVsTotalCount.GC(tr, "HoursTotal"));
                            theExlClass.Ins("E" + sum_row.ToString(), intHoursTotal);

                            int intHoursPatrol = Convert.ToInt32(tableVsTotalCount.GC(tr, "HoursPatrol"));
                            theExlClass.Ins("F" + sum_row.ToString(), intHoursPatrol);

                            int intHoursFireFight = Convert.ToInt32(tableVsTotalCount.GC(tr, "HoursFireFight"));
                            theExlClass.Ins("G" + sum_row.ToString(), intHoursFireFight);

                            int intHoursOther = Convert.ToInt32(tableVsTotalCount.GC(tr, "HoursOther"));
                            theExlClass.Ins("H" + sum_row.ToString(), intHoursOther);

                            int intVsOkayToOctoberCount = Convert.ToInt32(tableVsTotalCount.GC(tr, "VsOkayToOctoberCount"));
                            theExlClass.Ins("I" + sum_row.ToString(), intVsOkayToOctoberCount);


                            // Adds this row to the totals in column order B to I. Each index must
                            // stay paired with the column it totals.
                            sums[0] += intVsTotalCount;
                            sums[1] += intVsOkayToAprilCount;
                            sums[2] += intVsUsedCount;
                            sums[3] += intHoursTotal;
                            sums[4] += intHoursPatrol;
                            sums[5] += intHoursFireFight;
                            sums[6] += intHoursOther;
                            sums[7] += intVsOkayToOctoberCount;



                            // Moves to the next sheet row. After the last pass this is the totals
                            // row.
                            sum_row++;
                        }
                        // The totals row gets values only in B to I. Column A is left as the
                        // template has it.
                        theExlClass.Ins("B" + sum_row.ToString(), sums[0]);
                        theExlClass.Ins("C" + sum_row.ToString(), sums[1]);
                        theExlClass.Ins("D" + sum_row.ToString(), sums[2]);
                        theExlClass.Ins("E" + sum_row.ToString(), sums[3]);
                        theExlClass.Ins("F" + sum_row.ToString(), sums[4]);
                        theExlClass.Ins("G" + sum_row.ToString(), sums[5]);
                        theExlClass.Ins("H" + sum_row.ToString(), sums[6]);
                        theExlClass.Ins("I" + sum_row.ToString(), sums[7]);
                    }
                }

                // Done finishes the workbook. The instance is then disposed and nulled so that
                // finally does not close it a second time.
                theExlClass.Done();
                theExlClass.Dispose();
                theExlClass = null;
            }
            catch (Exception exc)
            {
                // A ThreadAbortException is recognised by its type name and is not reported. Any
                // other error is posted with BeginInvoke, so the message box is shown on the main
                // form's thread and this method returns without waiting for it.
                if (exc.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, Form, String, IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show), new Object[] { GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + exc.Message, IMsgBox.MsgBoxType.btAcceptErr });
            }
            finally
            {
                // Non-null here only when an exception stopped the success path before Done. The
                // workbook is then closed with CloseIt instead of being finished.
                if (theExlClass != null)
                {
                    theExlClass.CloseIt();
                    theExlClass.Dispose();
                }
            }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// таблица 14. Информация о взаимопомощи организаций
        /// </summary>
        /// <param name="year"></param>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public void Reporttable_14_2012(int year)
        {
            // Kept outside the try for the same cleanup pattern as table 7: set to null after a
            // successful Done, closed in finally otherwise.
            EXL theExlClass = null;
            try
            {
                string syear = year.ToString();

                theExlClass = new Common.EXL(GlobSet.TemplPath + "table_14" + ".xlt", true);

                // Uses the same territory lookup as the other reports. The whole body is written
                // only when a matching Ter row exists.
                MyDataTable tableTer = DataBaseSQLite.VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + syear + "' and Ter. cod = (select cod from Ter WHERE id = '" + SystemSet.SubjectCode + "')");

                if (tableTer.Rows.Count != 0)
                {
                    String terid = tableTer.GC(0, "id").ToString();

                    // InsData places these columns by position, so their order must match the
                    // template columns from A onward. Each CASE column shows the outer territory
                    // name followed by OrgName only when its count, Pdps or LpsWorkerCount, is
                    // non-zero. When the left join finds no outer territory, a fixed organisation
                    // label is shown instead, and when the count is zero the value is NULL. The
                    // date range is rebuilt from characters 9–10, 6–7 and 1–4 of each stored date
                    // into day.month.year form. Rows are limited to this territory id and year and
                    // sorted by outer territory name.
                    MyDataTable table14_data = DataBaseSQLite.VDB.SQLExec(String.Format(
                        @"SELECT (case when Pdps <> 0 then (case when OuterTerTable.name IS NULL then 'ФБУ ""Ixroria""' else OuterTerTable.name || ' / ' || OrgName end) end) as outerTer_display, (case when LpsWorkerCount <> 0 then (case when OuterTerTable.name IS NULL then 'ФБУ ""Ixroria""' else OuterTerTable.name || ' / ' || OrgName end) end) as outerTer_display, Pdps, LpsWorkerCount,  (substr(StartMissionDate, 9, 2)||'.'|| substr(StartMissionDate, 6, 2)||'.'||substr(StartMissionDate, 1, 4)||' - '||substr(FinishMissionDate, 9, 2)||'.'|| substr(FinishMissionDate, 6, 2)||'.'||substr(FinishMissionDate, 1, 4)), MissionTime, DestroyedFire, DestroyedFiresLps, Jump, Descent, FirefightingTime, AvailabilityCommentAppraisal.Name as  AvailabilityComment_display, WorkCommentAppraisal.Name as WorkComment_display
FROM table_14_2012 INNER JOIN Ter ON table_14_2012.Ter = Ter.id
left outer join (select Ter.id, Ter.name from Ter) as OuterTerTable on OuterTerTable.id = table_14_2012.OuterTer
left outer join (select id, Name from Appraisal) as AvailabilityCommentAppraisal on AvailabilityCommentAppraisal.id = AvailabilityComment
left outer join (select id, Name from Appraisal) as WorkCommentAppraisal on WorkCommentAppraisal.id = WorkComment
WHERE (table_14_2012.Ter = '{0}') and (table_14_2012.Year = '{1}')
ORDER BY OuterTerTable.name", terid, syear));

                    theExlClass.ActiveSheet = 1;

                    // The header cells A1, A3 and A6 follow the same layout as in the other
                    // tables.
                    theExlClass.Ins("A1", tableTer.GC(0, "name").ToString());
                    theExlClass.Ins("A3", GetOrgName(terid));
                    theExlClass.Ins("A6", "Межрегиональное маневрирование в " + syear + " году");

                    // Requests one row per result row starting at row 15, the same row where
                    // InsData begins writing.
                    theExlClass.Expand(15, table14_data.Rows.Count);

                    // Writes the whole result set from A15, one sheet row per record and one
                    // column per selected field in query order.
                    theExlClass.InsData("A15", table14_data);
                }

                theExlClass.Done();
                theExlClass.Dispose();
                theExlClass = null;
            }
            catch (Exception exc)
            {
                // Errors are reported exactly as in the other tables. The template is then closed
                // by the finally block.
                if (exc.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, Form, String, IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show), new Object[] { GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + exc.Message, IMsgBox.MsgBoxType.btAcceptErr });
            }
            finally
            {
                if (theExlClass != null)
                {
                    theExlClass.CloseIt();
                    theExlClass.Dispose();
                }
            }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// таблица 15 Информация о пожарах вызванных маневрированием сил и средств ведомственной авиации органов управления лесным хозяйством в пределах одного субъекта Российской Федерации
        /// </summary>
        /// <param name="year"></param>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public void Reporttable_15_2012(int year)
        {
            EXL theExlClass = null;
            try
            {
                string syear = year.ToString();

                theExlClass = new Common.EXL(GlobSet.TemplPath + "table_15" + ".xlt", true);

                // Tracks the current sheet row. Row 15 holds the first outer Alo caption, and each
                // group moves the row past the rows it uses.
                int row = 15;
                MyDataTable tableTer = DataBaseSQLite.VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + syear + "' and Ter. cod = (select cod from Ter WHERE id = '" + SystemSet.SubjectCode + "')");
                // Nothing is written when the territory is not found for the year, but the
                // template is still saved.
                if (tableTer.Rows.Count != 0)
                {
                    String terid = tableTer.GC(0, "id").ToString();

                    theExlClass.ActiveSheet = 1;

                    theExlClass.Ins("A1", tableTer.GC(0, "name").ToString());
                    theExlClass.Ins("A3", GetOrgName(terid));
                    theExlClass.Ins("A6", "Маневрирование внутри субъекта в " + syear + " году");

                    // Finds the distinct outer Alo entries, with their id and short name exposed
                    // as name, that have table_15_2012 records for this territory and year, sorted
                    // by name. Each entry becomes one captioned group in the sheet.
                    MyDataTable tableOuterAlo = DataBaseSQLite.VDB.SQLExec(String.Format(
                        @"select distinct OuterAloTable.id, OuterAloTable.name
		 FROM table_15_2012
			INNER JOIN ALO ON table_15_2012.Alo = ALO.id
						INNER JOIN Ter ON ALO.id_ter = Ter.id
					INNER join (select ALO.id, ALO.sokr name from ALO) as OuterAloTable on OuterAloTable.id = table_15_2012.OuterAlo
	      where
 					(Ter.id = '{0}') and (table_15_2012.Year = '{1}')			
			ORDER BY OuterAloTable.name",
terid, syear));

                    if (tableOuterAlo.Rows.Count > 0)
                    {
                        if (tableOuterAlo.Rows.Count > 1)
                        {
                            // With a single group, the template block is used as it stands. With n
                            // groups, Expand receives the current row, 4 and n - 1, the number of
                            // additional groups.
                            theExlClass.Expand(row, 4, tableOuterAlo.Rows.Count - 1);
                        }
                        // For each group, the query below selects the records whose OuterAlo is
                        // this group's id, whose own Alo belongs to this territory and whose Year
                        // is the report year. It sorts them by short name. Its columns go to the
                        // sheet by position, and the two CASE columns show ALO.sokr only when Pdps
                        // or LpsWorkerCount is non-zero.
                        for (int oi = 0; oi < tableOuterAlo.Rows.Count; oi++)
                        {

                            // The group caption goes in column A of the current row, before it is
                            // known whether the group has any data.
                            theExlClass.Ins("A" + row.ToString(), tableOuterAlo.GC(oi, "name").ToString());

                            //Получаем данные по таблице
                            MyDataTable table15_data = DataBaseSQLite.VDB.SQLExec(
                                @"SELECT (substr(StartMissionDate, 9, 2)||'.'|| substr(StartMissionDate, 6, 2)||'.'||substr(StartMissionDate, 1, 4)||' - '||substr(FinishMissionDate, 9, 2)||'.'|| substr(FinishMissionDate, 6, 2)||'.'||substr(FinishMissionDate, 1, 4)), MissionTime, Pdps , LpsWorkerCount, (case when Pdps <> 0 then ALO.sokr end), (case when LpsWorkerCount <> 0 then ALO.sokr end), DestroyedFire, DestroyedFiresLps, Jump, Descent, FirefightingTime FROM table_15_2012 INNER JOIN ALO ON table_15_2012.Alo = ALO.id " +
    String.Format("where (table_15_2012.OuterAlo = '{0}') and (ALO.id_ter = '{1}') and (table_15_2012.Year = '{2}') ORDER BY Alo.sokr", tableOuterAlo.GC(oi, "id"), terid, syear));

                            //если есть данные начинаем строить таблицу
                            if (table15_data.Rows.Count > 0)
                            {
                                // Data starts one row below the caption. Trace: caption at 15,
                                // three records fill 16 to 18, then row becomes 16 + 3 + 1 = 20.
                                // Row 19 stays between this group and the next caption.
                                row++;
                                // Requests room for this group's records at the first data row
                                // before InsData writes them there.
                                theExlClass.Expand(row, table15_data.Rows.Count);

                                theExlClass.InsData("A" + row.ToString(), table15_data);

                                row += table15_data.Rows.Count + 1;
                            }
                            else
                            {
                                // A group with no records removes two rows starting at its caption
                                // row. Row is not advanced, so the next group's caption goes to
                                // the same row number.
                                theExlClass.DeleteRows(row, 2);
                            }

                        }
                    }
                }

                theExlClass.Done();
                theExlClass.Dispose();
                theExlClass = null;
            }
            catch (Exception exc)
            {
                if (exc.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, Form, String, IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show), new Object[] { GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + exc.Message, IMsgBox.MsgBoxType.btAcceptErr });
            }
            finally
            {
                if (theExlClass != null)
                {
                    theExlClass.CloseIt();
                    theExlClass.Dispose();
                }
            }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// таблица 25. Сведения о погибших и пострадавших при тушении лесных пожаров
        /// </summary>
        /// <param name="year"></param>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public void Reporttable_25_2012(int year)
        {
            // Follows the same lifetime pattern as the other reports: nulled after a successful
            // Done, closed in finally otherwise.
            EXL theExlClass = null;
            try
            {
                DataBaseSQLite.MyDataTable table;
                DataBaseSQLite.MyDataTable tableTer;
                DataBaseSQLite.MyDataTable tableCircumstancesId;

                string syear = year.ToString();

                theExlClass = new Common.EXL(GlobSet.TemplPath + "table_25" + ".xlt", true);

                // Same territory lookup. The year filter applies to the Ter row, and the cod comes
                // from the SystemSet.SubjectCode row.
                tableTer = DataBaseSQLite.VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + syear + "' and Ter. cod = (select cod from Ter WHERE id = '" + SystemSet.SubjectCode + "')");

                if (tableTer.Rows.Count != 0)
                {
                    String terid = tableTer.GC(0, "id").ToString();
                    theExlClass.ActiveSheet = 1;

                    theExlClass.Ins("A1", tableTer.GC(0, "name").ToString());
                    theExlClass.Ins("A3", GetOrgName(terid));
                    // The title in A6 carries the report year. A1 and A3 follow the same pattern
                    // as the other tables.
                    theExlClass.Ins("A6", @"Сведения о погибших и пострадавших при тушении лесных пожаров за " + syear + " год");

                    // Finds the distinct circumstance ids, with their names, that occur in this
                    // territory's records for the year, ordered by Circumstances.Code. Each one
                    // becomes a bold heading row.
                    tableCircumstancesId = DataBaseSQLite.VDB.SQLExec(@"select distinct CircumstancesId, Circumstances.Name as CircumstancesName from table_25_2012 join Circumstances on Circumstances.id = table_25_2012.CircumstancesId " +
                    String.Format("where table_25_2012.TerId ='{0}' and table_25_2012.Year='{1}' order by Circumstances.Code;", terid, year));

                    // Counts all of the territory's records for the year before anything is
                    // written, so the expansion below can be sized in one call.
                    table = DataBaseSQLite.VDB.SQLExec(String.Format(@"select count(*) RowCount from table_25_2012 where TerId ='{0}' and Year='{1}';", terid, year));
                    int table25_rowcount = table.GCInt(0, "RowCount", 0);

                    // Расширяем место для данных
                    // Добавляем строчек CircumstancesId штук + data_rowcount штук
                    theExlClass.Expand(11, tableCircumstancesId.Rows.Count+table25_rowcount+1);


                    // The expansion from row 11 asks for one heading row per circumstance, plus
                    // one row per record, plus one. For example, 2 circumstances and 5 records ask
                    // for 8 rows. RowIndex then walks down through the sheet: a heading row, then
                    // that circumstance's records.
                    int RowIndex = 11;
                    for (int i = 0; i < tableCircumstancesId.Rows.Count; i++)
                    {
                        //рисуем CircumstancesName
                        theExlClass.Merge("A" + RowIndex.ToString() + ":I" + RowIndex.ToString());
                        theExlClass.Ins("A" + RowIndex.ToString(), tableCircumstancesId.GC(i, "CircumstancesName").ToString());
                        theExlClass.FontBold("A" + RowIndex.ToString(), true);

                        // The id of this circumstance is taken as text and placed into the
                        // per-group query's filter.
                        String table25_CircumstancesId = tableCircumstancesId.GC(i, "CircumstancesId").ToString();
                        RowIndex += 1;

                        // Selects this circumstance's person rows, sorted by FIO. Dolg and
                        // Circumstances are left-joined, so a missing position gives a null
                        // dolg_display instead of dropping the row. InsData writes the columns by
                        // position.
                        table = DataBaseSQLite.VDB.SQLExec(@"select table_25_2012.FIO,table_25_2012.BirthdayYear,Dolg.cName as dolg_display,table_25_2012.WorkDuration,table_25_2012.WorkDurationThisCompany,table_25_2012.ChildrenInfo,table_25_2012.WorkHourTiming,table_25_2012.AccidentLocation,table_25_2012.AccidentResult from table_25_2012 INNER JOIN Ter ON table_25_2012.TerId = Ter.id left join Dolg on Dolg.id = table_25_2012.DolgId left join Circumstances on Circumstances.id = table_25_2012.CircumstancesId " +
                        String.Format("where table_25_2012.TerId ='{0}' and table_25_2012.Year='{1}' and table_25_2012.CircumstancesId='{2}'", terid, year, table25_CircumstancesId)+ "order by table_25_2012.FIO");

                        theExlClass.InsData("A" + RowIndex.ToString(), table);
                        // Moves past exactly the rows just written, so the next heading follows
                        // directly with no spacer row.
                        RowIndex += table.Rows.Count;
                    }
                }


                theExlClass.Done();
                theExlClass.Dispose();
                theExlClass = null;

            }
            catch (Exception exc)
            {
                if (exc.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, Form, String, IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show), new Object[] { GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + exc.Message, IMsgBox.MsgBoxType.btAcceptErr });
            }
            finally
            {
                if (theExlClass != null)
                {
                    theExlClass.CloseIt();
                    theExlClass.Dispose();
                }
            }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// таблица 26 Сведения о парашютных (десантных) происшествиях и инцидентах
        /// </summary>
        /// <param name="year"></param>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public void Reporttable_26_2012(int year)
        {
            // Cleared after Done on success and closed in finally after a failure, as in the other
            // reports.
            EXL theExlClass = null;
            try
            {
                DataBaseSQLite.MyDataTable table;
                DataBaseSQLite.MyDataTable tableTer;

                string syear = year.ToString();

                theExlClass = new Common.EXL(GlobSet.TemplPath + "table_26" + ".xlt", true);

                // Records are fetched first, for every territory sharing the subject's cod and for
                // the year. Marka is inner-joined, so only records with a matching MarkaId are
                // returned; Dolg is left-joined.
                table = DataBaseSQLite.VDB.SQLExec(String.Format(
	                           @"select 
table_26_2012.OrgName,
table_26_2012.Location,
table_26_2012.WorkHourTiming,
table_26_2012.WorkDuration,
table_26_2012.WorkDurationThisCompany,
table_26_2012.DamageDescription,
table_26_2012.ChildrenInfo,
table_26_2012.DescenderType,
table_26_2012.MeteoConditions,
table_26_2012.TrooperFIO,
table_26_2012.Birthday,
table_26_2012.DescendingCounts,
table_26_2012.DescendingPurpose,
table_26_2012.VsSpeedAndHeight,
table_26_2012.Circumstances,
table_26_2012.Finding,
table_26_2012.Guilties,
table_26_2012.Defects,
table_26_2012.FightMeasures,
table_26_2012.Remedies,
table_26_2012.Notes,
Dolg.cName as dolg_display,
Marka.Name as marka_display
		from table_26_2012   
			INNER JOIN Ter ON table_26_2012.TerId = Ter.id
			INNER JOIN Marka ON table_26_2012.MarkaId = Marka.MarkaId
			left join Dolg on Dolg.id = table_26_2012.DolgId
			where
					 (Ter.cod = 
		  (SELECT cod FROM Ter WHERE id = '{0}' limit 1))			
		AND table_26_2012.Year='{1}'  
			order by table_26_2012.Year", SystemSet.SubjectCode, year));

                // With no records, nothing is written, not even the header, and the empty template
                // is saved.
                if ((table != null) && (table.Rows.Count > 0))
                {
                    tableTer = DataBaseSQLite.VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + syear + "' and Ter. cod = (select cod from Ter WHERE id = '" + SystemSet.SubjectCode + "')");

                    if (tableTer.Rows.Count != 0)
                    {
                        String terid = tableTer.GC(0, "id").ToString();

                        // Used only as a gate: the header and record blocks are written only when
                        // the territory has a linked Alo record.
                        MyDataTable tableAlo = DataBaseSQLite.VDB.SQLExec("select Ter.id_alo, Alo.sokr from Ter inner join Alo on Alo.id = Ter.id_alo where Ter.id = '" + terid + "'");
                        theExlClass.ActiveSheet = 1;

                        if (tableAlo.Rows.Count != 0)
                        {

                            theExlClass.Ins("A1", tableTer.GC(0, "name").ToString());
                            theExlClass.Ins("A3", GetOrgName(terid));
                            theExlClass.Ins("A6", @"Сведения о парашютных (десантных) происшествиях и инцидентах за " + syear + " год");

                            // The first sheet row of the record blocks, which is also where the
                            // template's label column starts.
                            int Row = 11;


                            // Reads the 13 label cells A11 to A23 before they are overwritten. The
                            // array is read with 1-based indices below, at ar + 1 and column 1.
                            // Its first dimension, 13, drives the inner loop and must equal the
                            // number of values built for each record.
                            object[,] oArr= theExlClass.GetData("A11", "A23");
                            // Each record becomes 13 values in label-row order. The first four
                            // join several fields with line breaks. The dd.MM.yyyy format applies
                            // to Birthday only when the value is a date; String.Format writes
                            // other values as plain text.
                            var rowsAsArr = from DataRow x in table.Rows
                                select new[]
                                {
                                    // 1 Организация, место, время
                                    String.Format("{0}\n{1}\n{2}", x["OrgName"], x["Location"], x["WorkHourTiming"]),
                                    // 2 Характеристика ВС, условия полёта и погодные условия
                                    String.Format("{0}\n{1}\n{2}", x["marka_display"], x["DescenderType"], x["MeteoConditions"]),
                                    // 3 Сведения о парашютисте
                                    String.Format("{0}\n{1:dd.MM.yyyy}\n{2}\n{3} лет, в т.ч. в данной организации {4} лет\n{5}", x["TrooperFIO"], x["Birthday"], x["dolg_display"], x["WorkDuration"], x["WorkDurationThisCompany"], x["DescendingCounts"]),
                                    // 4
                                    String.Format("{0}\n{1}", x["DescendingPurpose"], x["VsSpeedAndHeight"]),
                                    // 5 Обстоятельства происшествия/инцидента
                                    x["Circumstances"],
                                    // 6 Описание повреждения
                                    x["DamageDescription"],
                                    // 7 Причины происшествия/инцидента
                                    x["Finding"],
                                    // 8 Виновные в происшествии/инциденте  
                                    x["Guilties"],
                                    // 9 Недостатки работы низовых звеньев
                                    x["Defects"],
                                    // 10 Мероприятия по устранению недостатков
                                    x["FightMeasures"],
                                    // 11 Выводы и рекомендации
                                    x["Remedies"],
                                    // 12   
                                    x["ChildrenInfo"],
                                    // 13   
                                    x["Notes"]

                                };

                            // Each record uses 14 rows: 13 label/value rows plus one blank merged
                            // separator. Expand receives the start row, 14 and the number of extra
                            // records, n - 1.
                            theExlClass.Expand(Row, 14, ((table.Rows.Count - 1)));
                            foreach (var arRow in rowsAsArr)
                            {
                                // For every label row, copies the template label into A and the
                                // record's value into B. The Row++ inside the B address moves to
                                // the next row only after that cell has been addressed.
                                for (int ar = 0; ar < oArr.GetLength(0); ar++)
                                {
                                    theExlClass.Ins("A" + Row.ToString(), oArr[ar + 1, 1] );
                                    theExlClass.Ins("B" + Row++.ToString(), arRow[ar]);
                                }
                                // Writes the blank separator row: both cells are cleared and A:B
                                // is merged. Trace for two records: fields in rows 11–23,
                                // separator 24, second record 25–37, separator 38.
                                theExlClass.Ins("A" + Row.ToString(), null);
                                theExlClass.Ins("B" + Row.ToString(), null);
                                theExlClass.Merge("A" + Row.ToString() + ":B" + Row.ToString());
                                Row++;
                            }
                        }
                    }
                }

                theExlClass.Done();
                theExlClass.Dispose();
                theExlClass = null;
            }
            catch (Exception exc)
            {
                if (exc.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, Form, String, IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show), new Object[] { GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + exc.Message, IMsgBox.MsgBoxType.btAcceptErr });
            }
            finally
            {
                if (theExlClass != null)
                {
                    theExlClass.CloseIt();
                    theExlClass.Dispose();
                }
            }
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// таблица 27. Сведения о воздушно-десантировании в работы на лесных пожарах
        /// </summary>
        /// <param name="year"></param>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public void Reporttable_27_2012(int year)
        {
            // Same lifetime pattern as the other reports for the workbook instance.
            EXL theExlClass = null;
            try
            {
                DataBaseSQLite.MyDataTable table;
                DataBaseSQLite.MyDataTable tableTer;

                string syear = year.ToString();

                theExlClass = new Common.EXL(GlobSet.TemplPath + "table_27" + ".xlt", true);

                // Fetches the records for every territory with the subject's cod and the report
                // year, ordered by AccidentTime. Only Dolg is joined, as a left join, so every
                // matching record is kept.
                table = DataBaseSQLite.VDB.SQLExec(
                    String.Format(@"select 
table_27_2012.OrgName,
table_27_2012.Location,
table_27_2012.AccidentTime,
table_27_2012.WorkHourTiming,
table_27_2012.FIO,
table_27_2012.Birthday,
table_27_2012.WorkDuration,
table_27_2012.InjuryInfo,
table_27_2012.Circumstances,
table_27_2012.Finding,
table_27_2012.Guilties,
table_27_2012.Defects,
table_27_2012.FightMeasures,
table_27_2012.Remedies,
table_27_2012.ChildrenInfo,
table_27_2012.Notes,
Dolg.cName as dolg_display
		from table_27_2012   
			INNER JOIN Ter ON table_27_2012.TerId = Ter.id
			left join Dolg on Dolg.id = table_27_2012.DolgId
			where
					 (Ter.cod = 
		  (SELECT cod FROM Ter WHERE id = '{0}' limit 1))			
		AND table_27_2012.Year='{1}'  
			order by table_27_2012.Year, table_27_2012.AccidentTime", SystemSet.SubjectCode, year));


                // As in table 26, an empty result leaves the template without its header and saves
                // it unchanged.
                if ((table != null) && (table.Rows.Count > 0))
                {
                    tableTer = DataBaseSQLite.VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + syear + "' and Ter. cod = (select cod from Ter WHERE id = '" + SystemSet.SubjectCode + "')");

                    if (tableTer.Rows.Count != 0)
                    {
                        String terid = tableTer.GC(0, "id").ToString();

                        // Only the presence of an Alo link for the territory is checked; none of
                        // its columns are used.
                        MyDataTable tableAlo = DataBaseSQLite.VDB.SQLExec("select Ter.id_alo, Alo.sokr from Ter inner join Alo on Alo.id = Ter.id_alo where Ter.id = '" + terid + "'");
                        theExlClass.ActiveSheet = 1;

                        if (tableAlo.Rows.Count != 0)
                        {
                            theExlClass.Ins("A1", tableTer.GC(0, "name").ToString());
                            theExlClass.Ins("A3", GetOrgName(terid));
                            theExlClass.Ins("A6", @"Информация о произошедших в организации несчастных случаях при выполнении работ на лесных пожарах за " + syear + " год");

                            // Record blocks start at row 11, the first template label row.
                            int Row = 11;

                            // Reads the 11 template labels A11 to A21, one for each value in the
                            // arrays built next.
                            object[,] oArr = theExlClass.GetData("A11", "A21");
                            // Each record becomes 11 values. AccidentTime gets a day.month.year
                            // hour:minute format when it is a date. The lookup x["Fio"] finds the
                            // FIO column because DataRow column names are matched without regard
                            // to case. The last two values come in Notes, then ChildrenInfo order.
                            var rowsAsArr = from DataRow x in table.Rows
                                select new[]
                                {
                                    // 1 Организация, место, время
                                    String.Format("{0}\n{1}\n{2:dd.MM.yyyy HH:mm}\n{3}", x["OrgName"], x["Location"], x["AccidentTime"], x["WorkHourTiming"]),
                                    // 2 Сведения о пострадавшем
                                    String.Format("{0}\n{1:dd.MM.yyyy}\n{2}\n{3}", x["Fio"], x["Birthday"], x["dolg_display"], x["WorkDuration"]),
                                    // 3 Характер полученной травмы
                                    x["InjuryInfo"],
                                    // 4 Обстоятельства несчастного случая
                                    x["Circumstances"],
                                    // 5 Причины несчастного случая
                                    x["Finding"],
                                    // 6 Лица, допустившие нарушение правил техники безопасности  
                                    x["Guilties"],
                                    // 7 Недостатки работы низовых звеньев
                                    x["Defects"],
                                    // 8 Проведенные мероприятия по устранению недостатков, выявленных службой охраны труда
                                    x["FightMeasures"],
                                    // 9 Выводы и рекомендации
                                    x["Remedies"],
                                    // 10   
                                    x["Notes"],
                                    // 11   
                                    x["ChildrenInfo"]

                                };

                            // Each record uses 12 rows: 11 value rows plus a separator. Expand(11,
                            // …) receives (n - 1) * 12 + 2, so 3 records give 26.
                            theExlClass.Expand(11, ((table.Rows.Count - 1)*12+2));
                            foreach (var arRow in rowsAsArr)
                            {
                                // Writes label and value pairs row by row. Row advances once per
                                // field through the post-increment in the B address.
                                for (int ar = 0; ar < oArr.GetLength(0); ar++)
                                {
                                    theExlClass.Ins("A" + Row.ToString(), oArr[ar + 1, 1]);
                                    theExlClass.Ins("B" + Row++.ToString(), arRow[ar]);
                                }
                                // Writes the separator row: cleared and merged across A:B. Trace
                                // for two records: rows 11–21, separator 22, then 23–33, separator
                                // 34.
                                theExlClass.Ins("A" + Row.ToString(), null);
                                theExlClass.Ins("B" + Row.ToString(), null);
                                theExlClass.Merge("A" + Row.ToString() + ":B" + Row.ToString());
                                Row++;
                            }
                        }
                    }
                }

                theExlClass.Done();
                theExlClass.Dispose();
                theExlClass = null;
            }
            catch (Exception exc)
            {
                // ThreadAbortException is skipped; any other error is posted to the main form's
                // message box without waiting for it to close.
                if (exc.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, Form, String, IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show), new Object[] { GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + exc.Message, IMsgBox.MsgBoxType.btAcceptErr });
            }
            finally
            {
                // Reached with a live instance only after a failure. CloseIt then releases the
                // workbook instead of Done.
                if (theExlClass != null)
                {
                    theExlClass.CloseIt();
                    theExlClass.Dispose();
                }
            }
        }
        
    }
}
