/*
 * Builds three Excel reports for one year: information technology use from table_9, aerial
 * firefighting by aircraft type from table_10 with a totals row, and aviation contracts from
 * AviationWork with summed hours. Each method opens a template through EXL, reads rows through
 * VDB.SQLExec, writes the territory name, the organisation name and a title into the header cells,
 * and then fills the data cells. On success each method calls Done and Dispose and clears the
 * variable, so the finally block does nothing. On failure the finally block calls CloseIt and
 * Dispose. Text from Sets.SystemSet.SubjectCode always passes through QuoteSqlText before it is
 * spliced into a quoted SQL literal.
 */
namespace Reporting
{
    using Common;
    using DataBaseSQLite;
    using Interfaces;
    using System;
    using System.Windows.Forms;
    using MessageBoxHelper = Common.MsgBox.MsgBox;

    /// <summary>
    /// Содержит методы обработчиков отчетов ОТЧЕТЫ (0)
    /// </summary>
    public partial class ReportHandlers
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public void Reporttable_19(int year)
        {
            // Declared outside the try so the catch and finally blocks can see whether the
            // template was opened.
            EXL _ex = null;
            try
            {
                // The same text is used for both year filters and for the sheet title.
                string par = year.ToString();
                // Создаем объект
                _ex = new EXL(Sets.GlobSet.TemplPath + "table_19.xlt", true);

                // The inner subquery takes the cod of the Ter row whose id is SubjectCode. It then
                // picks a Ter row of the requested year with that same cod, and limit 1 keeps it
                // to at most one id. A territory can therefore be found for the year even when
                // SubjectCode is the id of another year's row. Columns are read by name later, so
                // their order here does not matter.
                string query = "SELECT cKpoPr, cKpoRazr, cKpoPrim, cOperPr, cOperRazr, cOperPrim, " +
                         "cArhPr, cArhRazr, cArhPrim, cProizvPr, cProizvRazr, cProizvPrim, cNalPr, " +
                         "cNalRazr, cNalPrim, cLNalPr, cLNalRazr, cLNalPrim, cGisPr, cGisRazr, " +
                         "cGisPrim, cTushPr, cTushRazr, cTushPrim, cBuhgPr, cBuhgRazr, cBuhgPrim, " +
                         "cProchNazn, cProchPr, cProchPrim, cProchRazr, VideoconferencingPr, " +
                         "VideoconferencingRazr, VideoconferencingPrim, DocFlowPr, DocFlowRazr, " +
                         "DocFlowPrim, ProtectionCommunicationChannelsPr, " +
                         "ProtectionCommunicationChannelsRazr, ProtectionCommunicationChannelsPrim " +
                         "FROM table_9 WHERE (ter = (SELECT id FROM Ter WHERE (year = '" +year.ToString()+ "') AND" +
                         " (cod = (select cod from Ter WHERE id = '" + QuoteSqlText(Sets.SystemSet.SubjectCode) + "')) limit 1)) and (nYear ='" + par + "')";
                // Runs before the territory check, but its rows are only used when that check
                // passes; only row 0 is ever read.
                MyDataTable dtTable_9 = VDB.SQLExec(query);

                
                // Uses the same cod mapping as the subquery above. Several rows may match, and
                // only the first is used for the header.
                query = "select id, name, cod from Ter where Ter.year = '" + par + "' and Ter. cod = (select cod from Ter WHERE id = '" + QuoteSqlText(Sets.SystemSet.SubjectCode) + "')";
                MyDataTable TerTerritory = VDB.SQLExec(query);
                // When no territory matches, the sheet gets neither header nor data but still
                // reaches Done.
                if (TerTerritory.Rows.Count != 0)
                {
                    string idTer = TerTerritory.GC(0, "id").ToString();

                    // Selects the first sheet before any cell is written.
                    _ex.ActiveSheet = 1;
                    _ex.Ins("A1", TerTerritory.GC(0, "name").ToString());
                    _ex.Ins("A3", GetOrgName(idTer));
                    _ex.Ins("A6", "Использование информационных технологий за " + par + " год");

                    // An empty table_9 result leaves only the header filled.
                    if (dtTable_9.Rows.Count != 0)
                    {
                        // Each field is written only when its text is non-empty, so a blank value
                        // keeps whatever the template holds in that cell. Every topic takes one
                        // row, with Pr in C, Razr in D and Prim in E; for example cKpoPr goes to
                        // C11 and cKpoPrim to E11.
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cKpoPr").ToString())) { _ex.Ins("C11", dtTable_9.GC(0, "cKpoPr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cKpoRazr").ToString())) { _ex.Ins("D11", dtTable_9.GC(0, "cKpoRazr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cKpoPrim").ToString())) { _ex.Ins("E11", dtTable_9.GC(0, "cKpoPrim").ToString()); }

                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cOperPr").ToString())) { _ex.Ins("C12", dtTable_9.GC(0, "cOperPr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cOperRazr").ToString())) { _ex.Ins("D12", dtTable_9.GC(0, "cOperRazr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cOperPrim").ToString())) { _ex.Ins("E12", dtTable_9.GC(0, "cOperPrim").ToString()); }

                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cArhPr").ToString())) { _ex.Ins("C13", dtTable_9.GC(0, "cArhPr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cArhRazr").ToString())) { _ex.Ins("D13", dtTable_9.GC(0, "cArhRazr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cArhPrim").ToString())) { _ex.Ins("E13", dtTable_9.GC(0, "cArhPrim").ToString()); }

                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cProizvPr").ToString())) { _ex.Ins("C14", dtTable_9.GC(0, "cProizvPr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cProizvRazr").ToString())) { _ex.Ins("D14", dtTable_9.GC(0, "cProizvRazr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cProizvPrim").ToString())) { _ex.Ins("E14", dtTable_9.GC(0, "cProizvPrim").ToString()); }

                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cNalPr").ToString())) { _ex.Ins("C15", dtTable_9.GC(0, "cNalPr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cNalRazr").ToString())) { _ex.Ins("D15", dtTable_9.GC(0, "cNalRazr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cNalPrim").ToString())) { _ex.Ins("E15", dtTable_9.GC(0, "cNalPrim").ToString()); }

                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cLNalPr").ToString())) { _ex.Ins("C16", dtTable_9.GC(0, "cLNalPr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cLNalRazr").ToString())) { _ex.Ins("D16", dtTable_9.GC(0, "cLNalRazr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cLNalPrim").ToString())) { _ex.Ins("E16", dtTable_9.GC(0, "cLNalPrim").ToString()); }

                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cGisPr").ToString())) { _ex.Ins("C17", dtTable_9.GC(0, "cGisPr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cGisRazr").ToString())) { _ex.Ins("D17", dtTable_9.GC(0, "cGisRazr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cGisPrim").ToString())) { _ex.Ins("E17", dtTable_9.GC(0, "cGisPrim").ToString()); }

                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cTushPr").ToString())) { _ex.Ins("C18", dtTable_9.GC(0, "cTushPr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cTushRazr").ToString())) { _ex.Ins("D18", dtTable_9.GC(0, "cTushRazr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cTushPrim").ToString())) { _ex.Ins("E18", dtTable_9.GC(0, "cTushPrim").ToString()); }

                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cBuhgPr").ToString())) { _ex.Ins("C19", dtTable_9.GC(0, "cBuhgPr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cBuhgRazr").ToString())) { _ex.Ins("D19", dtTable_9.GC(0, "cBuhgRazr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cBuhgPrim").ToString())) { _ex.Ins("E19", dtTable_9.GC(0, "cBuhgPrim").ToString()); }

                        // Rows 20 to 22 keep the same C/D/E pattern for the videoconferencing,
                        // document-flow and channel-protection fields.
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "VideoconferencingPr").ToString())) { _ex.Ins("C20", dtTable_9.GC(0, "VideoconferencingPr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "VideoconferencingRazr").ToString())) { _ex.Ins("D20", dtTable_9.GC(0, "VideoconferencingRazr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "VideoconferencingPrim").ToString())) { _ex.Ins("E20", dtTable_9.GC(0, "VideoconferencingPrim").ToString()); }

                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "DocFlowPr").ToString())) { _ex.Ins("C21", dtTable_9.GC(0, "DocFlowPr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "DocFlowRazr").ToString())) { _ex.Ins("D21", dtTable_9.GC(0, "DocFlowRazr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "DocFlowPrim").ToString())) { _ex.Ins("E21", dtTable_9.GC(0, "DocFlowPrim").ToString()); }

                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "ProtectionCommunicationChannelsPr").ToString())) { _ex.Ins("C22", dtTable_9.GC(0, "ProtectionCommunicationChannelsPr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "ProtectionCommunicationChannelsRazr").ToString())) { _ex.Ins("D22", dtTable_9.GC(0, "ProtectionCommunicationChannelsRazr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "ProtectionCommunicationChannelsPrim").ToString())) { _ex.Ins("E22", dtTable_9.GC(0, "ProtectionCommunicationChannelsPrim").ToString()); }

                        // Row 23 is the only row that also writes column B, with the free-text
                        // cProchNazn value.
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cProchNazn").ToString())) { _ex.Ins("B23", dtTable_9.GC(0, "cProchNazn").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cProchPr").ToString())) { _ex.Ins("C23", dtTable_9.GC(0, "cProchPr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cProchRazr").ToString())) { _ex.Ins("D23", dtTable_9.GC(0, "cProchRazr").ToString()); }
                        if (!string.IsNullOrEmpty(dtTable_9.GC(0, "cProchPrim").ToString())) { _ex.Ins("E23", dtTable_9.GC(0, "cProchPrim").ToString()); }
                    }
                }
                // Clearing _ex after Dispose keeps the finally block from calling CloseIt on a
                // finished workbook.
                _ex.Done();
                _ex.Dispose();
                _ex = null;
            }
            catch (Exception ex)
            {
                // The exception type is matched by name. An aborted report thread shows no
                // message. BeginInvoke shows the box on the main form's thread without waiting for
                // it.
                if (ex.GetType().Name != "ThreadAbortException")
                    Sets.GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, Form, string, Interfaces.IMsgBox.MsgBoxType>(
                        MessageBoxHelper.Show), Sets.GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, Interfaces.IMsgBox.MsgBoxType.Error);
            }
            finally
            {
                // _ex is non-null here only when an exception was thrown after the template
                // opened.
                if (_ex != null)
                {
                    _ex.CloseIt();
                    _ex.Dispose();
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public void Reporttable_20(int year)
        {
            EXL _ex = null;
            try
            {
                // Kept as an int. It goes unquoted into "year =" and quoted into "nYear =", in
                // both queries below.
                int par = year;

                _ex = new EXL(Sets.GlobSet.TemplPath + "table_20.xlt", true);

                // The territory row here is picked for the requested year, like the records and
                // the header territory below. The inner join drops table_10 rows with no TipVs
                // match. Ordering by nOrder and then id gives the sheet rows a fixed order.
                string query = "SELECT TipVs.cName, TipVs.ReportName, TipVs.nOrder, IFNULL(table_10.nNalet,0) as nNalet, IFNULL(table_10.nObslKol,0) as nObslKol, IFNULL(table_10.nObslPl,0) as nObslPl, IFNULL(table_10.nSliv,0) as nSliv, IFNULL(table_10.nVoda,0)  as nVoda, IFNULL(table_10.nRastv,0) as nRastv, IFNULL(table_10.nKrom,0) as nKrom, IFNULL(table_10.nOpor,0)  as nOpor " +
                                "FROM table_10 INNER JOIN TipVs ON table_10.nVs = TipVs.id " +
                                "WHERE (ter = (SELECT id FROM Ter WHERE (year = " + par +
                                ") AND (cod = (select cod from Ter WHERE id = '" + QuoteSqlText(Sets.SystemSet.SubjectCode) +
                                "')) limit 1)) and (nYear ='" + par + "') ORDER BY TipVs.nOrder, TipVs.id";
                // IFNULL turns each missing numeric column into 0, so the conversions in the loop
                // receive a number.
                MyDataTable dtTable_10 = VDB.SQLExec(query);
                // Sets the layout: data rows run from 15 to 14 + numRow and the totals row is 15 +
                // numRow. With 3 records, data fills rows 15 to 17 and the totals go to row 18.
                int numRow = dtTable_10.Rows.Count;

                // Same cod-based territory lookup as in Reporttable_19.
                query = "select id, name, cod from Ter where Ter.year = '" + par + "' and Ter. cod = (select cod from Ter WHERE id = '" + QuoteSqlText(Sets.SystemSet.SubjectCode) + "')";
                MyDataTable TerTerritory = VDB.SQLExec(query);
                if (TerTerritory.Rows.Count != 0)
                {
                    string idTer = TerTerritory.GC(0, "id").ToString();

                    _ex.ActiveSheet = 1;
                    _ex.Ins("A1", TerTerritory.GC(0, "name").ToString());
                    _ex.Ins("A3", GetOrgName(idTer));
                    _ex.Ins("A6", "Тушение лесных пожаров с воздуха самолетами-танкерами, вертолетами с ВСУ-5А за " + par + " год");
                    // Called with start row 15 and numRow + 1, which counts the data rows plus the
                    // totals row. It comes before any row is written.
                    _ex.Expand(15, numRow + 1);

                    for (int i = 0; i < numRow; i++)
                    {
                        // The null check is needed before ToString. ReportName is preferred and
                        // cName is used when ReportName is null, empty or whitespace.
                        string MakName = dtTable_10.GC(i, "ReportName") != null ? dtTable_10.GC(i, "ReportName").ToString() : null;
                        string MarkName = string.IsNullOrWhiteSpace(MakName) ? dtTable_10.GC(i, "cName").ToString() : MakName;
                        // Column A holds a running number starting at 1, not nOrder.
                        _ex.Ins("A" + (15 + i).ToString(), (i + 1).ToString());
                        _ex.Ins("B" + (15 + i).ToString(), MarkName);
                        // Column C is written as text while the other columns get numbers. If a
                        // value arrives as a floating-point number, Convert.ToInt32 rounds it to
                        // the nearest integer with ties to even, so 2.5 becomes 2.
                        _ex.Ins("C" + (15 + i).ToString(), Convert.ToInt32(dtTable_10.GC(i, "nNalet")).ToString());
                        _ex.Ins("D" + (15 + i).ToString(), Convert.ToInt32(dtTable_10.GC(i, "nObslKol")));
                        _ex.Ins("E" + (15 + i).ToString(), Convert.ToDouble(dtTable_10.GC(i, "nObslPl")));
                        _ex.Ins("F" + (15 + i).ToString(), Convert.ToInt32(dtTable_10.GC(i, "nSliv")));
                        _ex.Ins("G" + (15 + i).ToString(), Convert.ToDouble(dtTable_10.GC(i, "nVoda")));
                        _ex.Ins("H" + (15 + i).ToString(), Convert.ToDouble(dtTable_10.GC(i, "nRastv")));
                        _ex.Ins("I" + (15 + i).ToString(), Convert.ToInt32(dtTable_10.GC(i, "nKrom")));
                        _ex.Ins("J" + (15 + i).ToString(), Convert.ToInt32(dtTable_10.GC(i, "nOpor")));
                    }


                    // Totals come from a second query over table_10 without the TipVs join. Rows
                    // whose nVs has no TipVs match are therefore added in but not listed above.
                    // Voda and nRastv are summed with AggregateDecimalSum instead of SUM.
                    query = "SELECT SUM(IFNULL(nNalet, 0)) AS Nalet, SUM(IFNULL(nObslKol, 0)) AS ObslKol, SUM(IFNULL(nObslPl, 0)) AS ObslPl, SUM(IFNULL(nSliv, 0)) AS Sliv, AggregateDecimalSum(IFNULL(nVoda, 0)) AS Voda, AggregateDecimalSum(IFNULL(nRastv, 0)) AS nRastv, SUM(IFNULL(nKrom, 0)) AS Krom, SUM(IFNULL(nOpor, 0)) AS Opor " +
                        "FROM table_10 WHERE (ter = (SELECT id FROM Ter WHERE (year = " + par +
                        ") AND (cod = (select cod from Ter WHERE id = '" + QuoteSqlText(Sets.SystemSet.SubjectCode) +
                        "')) limit 1)) and (nYear ='" + par + "')";
                    MyDataTable dtTable_10_2 = VDB.SQLExec(query);

                    // An aggregate with no GROUP BY returns one row even when nothing matches, and
                    // SQL SUM over no rows yields NULL. That is why each value below is checked
                    // for empty text.
                    if (dtTable_10_2.Rows.Count != 0)
                    {
                        // Empty text falls back to 0. Nalet passes its string to Convert.ToInt32,
                        // which parses it; the other columns pass the value itself.
                        _ex.Ins("C" + (15 + numRow).ToString(), Convert.ToInt32(!string.IsNullOrEmpty(dtTable_10_2.GC(0, "Nalet").ToString()) ? dtTable_10_2.GC(0, "Nalet").ToString() : "0"));
                        _ex.Ins("D" + (15 + numRow).ToString(), Convert.ToInt32(!string.IsNullOrEmpty(dtTable_10_2.GC(0, "ObslKol").ToString()) ? dtTable_10_2.GC(0, "ObslKol") : 0));
                        _ex.Ins("E" + (15 + numRow).ToString(), Convert.ToDouble(!string.IsNullOrEmpty(dtTable_10_2.GC(0, "ObslPl").ToString()) ? dtTable_10_2.GC(0, "ObslPl") : 0));
                        _ex.Ins("F" + (15 + numRow).ToString(), Convert.ToInt32(!string.IsNullOrEmpty(dtTable_10_2.GC(0, "Sliv").ToString()) ? dtTable_10_2.GC(0, "Sliv") : 0));
                        _ex.Ins("G" + (15 + numRow).ToString(), Convert.ToDouble(!string.IsNullOrEmpty(dtTable_10_2.GC(0, "Voda").ToString()) ? dtTable_10_2.GC(0, "Voda") : 0));
                        _ex.Ins("H" + (15 + numRow).ToString(), Convert.ToDouble(!string.IsNullOrEmpty(dtTable_10_2.GC(0, "nRastv").ToString()) ? dtTable_10_2.GC(0, "nRastv") : 0));
                        _ex.Ins("I" + (15 + numRow).ToString(), Convert.ToInt32(!string.IsNullOrEmpty(dtTable_10_2.GC(0, "Krom").ToString()) ? dtTable_10_2.GC(0, "Krom") : 0));
                        _ex.Ins("J" + (15 + numRow).ToString(), Convert.ToInt32(!string.IsNullOrEmpty(dtTable_10_2.GC(0, "Opor").ToString()) ? dtTable_10_2.GC(0, "Opor") : 0));
                    }

                    // The totals row is merged and labelled even when numRow is 0, in which case
                    // it lands on row 15.
                    _ex.Merge("A" + (15 + numRow).ToString() + ":B" + (15 + numRow).ToString());
                    _ex.Ins("A" + (15 + numRow).ToString(), "ИТОГО");
                }

                _ex.Done();
                _ex.Dispose();
                _ex = null;
            }
            catch (Exception ex)
            {
                if (ex.GetType().Name != "ThreadAbortException")
                    Sets.GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, Form, string, Interfaces.IMsgBox.MsgBoxType>(
                        MessageBoxHelper.Show), Sets.GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, Interfaces.IMsgBox.MsgBoxType.Error);
            }
            finally
            {
                if (_ex != null)
                {
                    _ex.CloseIt();
                    _ex.Dispose();
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void AviationWork(int year)
        {
            // Built before the try, so only building the string can fail outside it. Unlike the
            // two tables above, aw.terId is compared with SubjectCode directly, without the cod
            // mapping. The Row column from ROW_NUMBER is never read, because the sheet numbers
            // rows with i + 1. The outer query has no ORDER BY, so the SQL does not fix the row
            // order.
            string sqlQuery = "SELECT ROW_NUMBER() OVER(ORDER BY aw.id DESC) AS Row, aw.airlinesName, " +
                    "(SELECT (m.MarkaCode || '. ' || m.name) FROM Marka m WHERE m.MarkaId = aw.markaId limit 1) AS VsName," +
                    " aw.numberOfAircraft, flightHourCost, numberFlightHoursInContract, numberFlightHoursFact, " +
                    "amountPaymentForActualFlights " +
                    $"FROM  AviationWork aw WHERE aw.year = {year} AND aw.terId ='{QuoteSqlText(Sets.SystemSet.SubjectCode)}'";

            // Declared outside the try for the same reason as in the other reports.
            EXL _ex = null;
            try
            {
                string yearS = year.ToString();

                _ex = new EXL( Sets.GlobSet.TemplPath + "AviationWork.xlt", true);

                // Runs inside the try, so a query failure reaches the error message.
                MyDataTable dtTableBaseInit = VDB.SQLExec(sqlQuery);

                // Requires a Ter row whose id is SubjectCode itself for this year. When
                // SubjectCode belongs to a different year, nothing below is written.
                MyDataTable TerTerritory = VDB.SQLExec("SELECT id, name, cod FROM Ter WHERE Ter.year = '" + yearS + "' AND  id = '" + QuoteSqlText(Sets.SystemSet.SubjectCode) + "'");
                if (TerTerritory.Rows.Count != 0)
                {
                    string idTer = TerTerritory.GC(0, "id").ToString();
                    // The LEFT JOIN returns the Ter row even without a matching Alo row. The
                    // result is used only for its row count, and none of its columns are read.
                    MyDataTable AloTer = VDB.SQLExec("SELECT  Ter.id_alo, Alo.sokr FROM  Ter LEFT JOIN Alo ON Alo.id = Ter.id_alo WHERE Ter.id = '" + QuoteSqlText(idTer) + "'");

                        // Selects the first sheet before any cell is written.
                        _ex.ActiveSheet = 1;
                        if (AloTer.Rows.Count != 0)
                        {
                            _ex.Ins("A1", TerTerritory.GC(0, "name").ToString());
                            _ex.Ins("A3", GetOrgName(idTer));
                            _ex.Ins("A5", "Работа авиации за " + yearS + " год");

                            // Unlike table_20, no extra row is reserved. The sums are written at 9
                            // + count, right after the last data row.
                            _ex.Expand(9, dtTableBaseInit.Rows.Count);
                            // Only the contract hours (F) and actual hours (G) are totalled, as
                            // int.
                            int sumF = 0;
                            int sumG = 0;
                            for (int i = 0; i < dtTableBaseInit.Rows.Count; i++)
                            {
                                _ex.Ins("A" + (9 + i).ToString(), (i + 1).ToString());
                                _ex.Ins("B" + (9 + i).ToString(), dtTableBaseInit.GC(i, "airlinesName").ToString());
                                _ex.Ins("C" + (9 + i).ToString(), dtTableBaseInit.GC(i, "VsName").ToString());
                                // The flight-hour cost in E is rounded to int, while the payment
                                // in H keeps fractions as double.
                                _ex.Ins("D" + (9 + i).ToString(), Convert.ToInt32(dtTableBaseInit.GC(i, "numberOfAircraft")));
                                _ex.Ins("E" + (9 + i).ToString(), Convert.ToInt32(dtTableBaseInit.GC(i, "flightHourCost")));
                                _ex.Ins("F" + (9 + i).ToString(), Convert.ToInt32(dtTableBaseInit.GC(i, "numberFlightHoursInContract")));
                                _ex.Ins("G" + (9 + i).ToString(), Convert.ToInt32(dtTableBaseInit.GC(i, "numberFlightHoursFact")));
                                _ex.Ins("H" + (9 + i).ToString(), Convert.ToDouble(dtTableBaseInit.GC(i, "amountPaymentForActualFlights")));
                                // These are converted again rather than taken from the cells just
                                // written. Two rows with 100 and 40 contract hours give sumF =
                                // 140, written to F11.
                                sumF += Convert.ToInt32(dtTableBaseInit.GC(i, "numberFlightHoursInContract"));
                                sumG += Convert.ToInt32(dtTableBaseInit.GC(i, "numberFlightHoursFact"));
                            }
                            // The sums are written as text. With no rows, both sums are 0 and go
                            // to row 9.
                            _ex.Ins("F" + (9 + dtTableBaseInit.Rows.Count).ToString(), sumF.ToString());
                            _ex.Ins("G" + (9 + dtTableBaseInit.Rows.Count).ToString(), sumG.ToString());
                        }
                    
                }
                _ex.Done();
                _ex.Dispose();
                _ex = null;
            }
            catch (Exception ex)
            {
                if (ex.GetType().Name != "ThreadAbortException")
                    Sets.GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, Form, string, Interfaces.IMsgBox.MsgBoxType>(
                        MessageBoxHelper.Show), Sets.GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, Interfaces.IMsgBox.MsgBoxType.Error);
            }
            finally
            {
                if (_ex != null)
                {
                    _ex.CloseIt();
                    _ex.Dispose();
                }
            }
        }

        /// <summary>
        /// Doubles every single quote so the value stays inside a '...' SQL literal; for example
        /// a'b becomes a''b. A null input returns null, which C# string concatenation treats as
        /// empty text.
        /// </summary>
        private static string QuoteSqlText(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
