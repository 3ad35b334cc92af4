/*
 * Builds five yearly Excel reports (tables 11, 12, 21, 22 and 24) by loading an .xlt template
 * through EXL and filling it with rows queried through VDB. Each method runs the same pipeline: it
 * selects the data rows for every Ter whose cod matches the current subject, looks up the Ter row
 * for the requested year, writes its name, the result of GetOrgName and a title into A1, A3 and A6
 * on sheet 1, and then writes the data. Tables 11 and 12 also build one pair of columns per
 * distinct Marka name at run time and reshape the template to match. In every method, a successful
 * run calls Done and Dispose; any other exit closes the workbook in finally. Errors are reported
 * to the user asynchronously on the main form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DataBaseSQLite;
using Common.MsgBox;
using Sets;
using Common;

namespace Reporting
{
    public partial class ReportHandlers
    {
        /// <summary>
        /// Fills table_11.xlt with the table_11_12_2012 rows whose ParachuteProp code is 1–4. Each
        /// row also gets a JumpCount/WorkingJumpCount pair for every Marka found in
        /// table_11_12_2012_other. Nothing is returned, and failures end in a message box rather
        /// than an exception.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void Reporttable_11_2012(int year)
        {
            // Declared outside the try so that finally can close and dispose the workbook if any
            // step throws.
            EXL Excel = null;
            try
            {

                string t_year = year.ToString();
                // A null SubjectCode becomes an empty string, and single quotes are doubled
                // because the value is spliced into SQL string literals below.
                string subjectCode = (SystemSet.SubjectCode ?? string.Empty).Replace("'", "''");


                Excel = new EXL(GlobSet.TemplPath + "table_11.xlt", true);
                // The fifth column joins SecondaryRefusalCount and SecondaryRefusalInfo with CR
                // LF, so the two values share one cell. The id and TerId columns are kept only to
                // match the other rows and are removed before output.
                var dt = VDB.SQLExec(string.Format(@"
select 
ParachuteProp.Name as ParachuteProp_display,
table_11_12_2012.PrimaryRefusalCount,
table_11_12_2012.PrimaryRefusalInfo,
table_11_12_2012.SecondaryUseCount,
cast(SecondaryRefusalCount as varchar) || char(13) || char(10) || cast(SecondaryRefusalInfo as varchar),
table_11_12_2012.id,
table_11_12_2012.TerId
from table_11_12_2012
INNER JOIN Ter ON table_11_12_2012.TerId = Ter.id
INNER JOIN ParachuteProp on ParachuteProp.ParachutePropId = table_11_12_2012.ParachutePropId
	where
		(Ter.cod = (SELECT cod FROM Ter WHERE id = '{0}' limit 1))	and table_11_12_2012.Year='{1}'
		and ParachuteProp.code in (1,2,3,4)
		order by table_11_12_2012.Year
", subjectCode, year));


                // With no data rows this block is skipped entirely, and the template is still
                // finalised by Done with only its static content.
                if (dt != null && dt.Rows.Count > 0)
                {


                    // Builds a quoted, comma-separated id list for the IN clause, for example 'a',
                    // 'b'.
                    var ids = string.Join(", ", dt.Rows.Cast<DataRow>().Select(x => "'" + x["id"].ToString().Replace("'", "''") + "'"));
                    var dtO = VDB.SQLExec(@"select 
Marka.Name as marka_display,
table11id,
JumpCount,
WorkingJumpCount
from table_11_12_2012_other
INNER JOIN Marka ON table_11_12_2012_Other.MarkaId = Marka.MarkaId
where Table11Id in (" + ids + ") order by marka_display desc");

                    // Because the query orders by marka_display descending and Distinct keeps
                    // first occurrences, catalogs starts in descending order, for example [C, B,
                    // A].
                    var catalogs = dtO.Rows.Cast<DataRow>().Select(x => x["marka_display"].ToString()).Distinct().ToList();

                    // Each name adds NAME_1 (jump count) and NAME_2 (working jump count), both
                    // moved to ordinal 1 in that order. Columns added later push earlier ones
                    // right, so with [C, B, A] the result is name, A_1, A_2, B_1, B_2, C_1, C_2.
                    // Every cell starts at 0, so any pair without a child row prints 0.
                    foreach (var table11Id in catalogs)
                    {
                        var column = dt.Columns.Add(table11Id + "_1", typeof(object));
                        var columnWorking = dt.Columns.Add(table11Id + "_2", typeof(object));
                        columnWorking.SetOrdinal(1);
                        column.SetOrdinal(1);

                        foreach (DataRow row in dt.Rows)
                        {
                            row[column] = 0;
                            row[columnWorking] = 0;
                        }
                    }

                    // After reversing, catalogs is ascending [A, B, C], which matches the
                    // left-to-right order of the dt columns built above.
                    catalogs.Reverse();
                    // The template layout is adapted to the number of names. With 0 names, column
                    // 4 is deleted twice, B9:B10 is merged, and placeholder marka_1/marka_2 zero
                    // columns are added so that dt keeps a pair after the name column. Exactly 2
                    // names need no change.
                    if (catalogs.Count == 0)
                    {
                        Excel.DeleteColum(4);
                        Excel.DeleteColum(4);
                        Excel.Merge("B9:B10");

                        var column = dt.Columns.Add("marka_1", typeof(object));
                        var columnWorking = dt.Columns.Add("marka_2", typeof(object));
                        columnWorking.SetOrdinal(1);
                        column.SetOrdinal(1);

                        foreach (DataRow row in dt.Rows)
                        {
                            row[column] = 0;
                            row[columnWorking] = 0;
                        }

                    }
                    else if (catalogs.Count == 1)
                    {
                        // With one name, column 4 is deleted twice.
                        Excel.DeleteColum(4);
                        Excel.DeleteColum(4);
                    }
                    else if (catalogs.Count > 2)
                    {
                        // With more than two names, ExpandColumns receives the surplus count, for
                        // example 5 names gives 3.
                        Excel.ExpandColumns(2, 2, catalogs.Count - 2);
                    }

                    // Name i goes to point (2 + i*2, 10), and the numbers 2 + i*2 and 3 + i*2 go
                    // to points on row 12. For i = 1 that writes the name at 4 and the numbers "4"
                    // and "5".
                    for (int i = 0; i < catalogs.Count; i++)
                    {
                        var cell = Excel.PointToRange(new System.Drawing.Point(2 + i * 2, 10));
                        Excel.Ins(cell, catalogs[i]);


                        cell = Excel.PointToRange(new System.Drawing.Point(2 + i * 2, 12));
                        Excel.Ins(cell, (2 + i * 2).ToString());

                        cell = Excel.PointToRange(new System.Drawing.Point(2 + i * 2 + 1, 12));
                        Excel.Ins(cell, (2 + i * 2 + 1).ToString());

                    }

                    // Numbers the four trailing data columns that follow the Marka pairs. With 3
                    // names they are 8 to 11.
                    for (int i = 0; i < 4; i++)
                    {
                        var cell = Excel.PointToRange(new System.Drawing.Point(2 + catalogs.Count * 2 + i, 12));
                        Excel.Ins(cell, (2 + i + catalogs.Count * 2).ToString());
                    }




                    // Each child row writes its counts into every dt row with a matching id. If
                    // several child rows have the same id and name, the last one written wins.
                    foreach (DataRow childRow in dtO.Rows)
                    {
                        foreach (var row in dt.Select("id = '" + childRow["table11id"].ToString().Replace("'", "''") + "'"))
                        {
                            row[childRow["marka_display"]?.ToString() + "_1"] = childRow["JumpCount"];
                            row[childRow["marka_display"]?.ToString() + "_2"] = childRow["WorkingJumpCount"];
                        }
                    }

                    // id and TerId are removed only after the matching step, which still needs id.
                    // Removing them leaves exactly the columns InsData writes.
                    dt.Columns.Remove("id");
                    dt.Columns.Remove("TerId");



                    // Only the first matching Ter row is used. dtAlo serves only as an existence
                    // check: without a joined Alo row no header or data is written.
                    var dtTerr = VDB.SQLExec(@"select id, name, cod from Ter where Ter.year = '" +
                        t_year + "' and Ter. cod = (select cod from Ter WHERE id = '" + subjectCode +
                        "')");
                    if (dtTerr.Rows.Count != 0)
                    {
                        string t_id_ter = dtTerr.GC(0, "id").ToString();
                        var dtAlo =
                            VDB.SQLExec(@"select Ter.id_alo, Alo.sokr from Ter inner join Alo on Alo.id = Ter.id_alo where Ter.id = '" +
                                        t_id_ter.Replace("'", "''") + "'");
                        Excel.ActiveSheet = 1;
                        if (dtAlo.Rows.Count != 0)
                        {
                            Excel.Ins("A1", dtTerr.GC(0, "name").ToString());
                            Excel.Ins("A3", GetOrgName(t_id_ter));
                            Excel.Ins("A6", "Статистические данные по применению в организации парашютных систем за " + t_year + " год");

                            // Expand runs before InsData with the row count, so the template has
                            // room for every dt row starting at row 14.
                            Excel.Expand(14, dt.Rows.Count);
                            Excel.InsData("A14", dt);
                        }
                    }
                } 


                // On success the workbook is finalised and disposed here. Setting Excel to null
                // stops finally from calling CloseIt on an instance that is already disposed.
                Excel.Done();
                Excel.Dispose();
                Excel = null;
            }
            catch (Exception e)
            {
                // The type is compared by name so that thread aborts stay silent. Other errors are
                // queued to the main form with BeginInvoke, so this method does not wait for the
                // message box.
                if (e.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, Interfaces.IMsgBox.MsgBoxType>(MsgBox.Show),
                        GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + e.Message, Interfaces.IMsgBox.MsgBoxType.MsgBoxOk);
            }
            finally
            {
                // Reached with a non-null Excel only when an exception occurred after the template
                // was opened.
                if (Excel != null)
                {
                    Excel.CloseIt();
                    Excel.Dispose();
                }
            }
        }


        /// <summary>
        /// Same pipeline as Reporttable_11_2012, using table_12.xlt and ParachuteProp codes 7 and
        /// 10. Only the two PrimaryRefusal columns follow the Marka pairs.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void Reporttable_12_2012(int year)
        {
            EXL Excel = null;
            try
            {

                string t_year = year.ToString();
                string subjectCode = (SystemSet.SubjectCode ?? string.Empty).Replace("'", "''");

                Excel = new EXL(GlobSet.TemplPath + "table_12.xlt", true);
                // Has no secondary columns, so after id and TerId are removed, dt holds the name,
                // two columns per Marka and two data columns.
                var dt = VDB.SQLExec(string.Format(@"
select 
ParachuteProp.Name as ParachuteProp_display,
table_11_12_2012.PrimaryRefusalCount,
table_11_12_2012.PrimaryRefusalInfo,
table_11_12_2012.id,
table_11_12_2012.TerId
from table_11_12_2012
INNER JOIN Ter ON table_11_12_2012.TerId = Ter.id
INNER JOIN ParachuteProp on ParachuteProp.ParachutePropId = table_11_12_2012.ParachutePropId
	where
		(Ter.cod = (SELECT cod FROM Ter WHERE id = '{0}' limit 1))	and table_11_12_2012.Year='{1}'
		and ParachuteProp.code in (7, 10)
		order by table_11_12_2012.Year
", subjectCode, year));


                if (dt != null && dt.Rows.Count > 0)
                {


                    var ids = string.Join(", ", dt.Rows.Cast<DataRow>().Select(x => "'" + x["id"].ToString().Replace("'", "''") + "'"));
                    var dtO = VDB.SQLExec(@"select 
Marka.Name as marka_display,
table11id,
JumpCount,
WorkingJumpCount
from table_11_12_2012_other
INNER JOIN Marka ON table_11_12_2012_Other.MarkaId = Marka.MarkaId
where Table11Id in (" + ids + ") order by marka_display desc");

                    var catalogs = dtO.Rows.Cast<DataRow>().Select(x => x["marka_display"].ToString()).Distinct().ToList();

                    foreach (var table11Id in catalogs)
                    {
                        var column = dt.Columns.Add(table11Id + "_1", typeof(object));
                        var columnWorking = dt.Columns.Add(table11Id + "_2", typeof(object));
                        columnWorking.SetOrdinal(1);
                        column.SetOrdinal(1);

                        foreach (DataRow row in dt.Rows)
                        {
                            row[column] = 0;
                            row[columnWorking] = 0;
                        }
                    }

                    // As in table 11, the reversal restores the ascending order in which the
                    // column pairs were inserted.
                    catalogs.Reverse();
                    if (catalogs.Count == 0)
                    {
                        Excel.DeleteColum(4);
                        Excel.DeleteColum(4);
                        Excel.Merge("B9:B10");

                        var column = dt.Columns.Add("marka_1", typeof(object));
                        var columnWorking = dt.Columns.Add("marka_2", typeof(object));
                        columnWorking.SetOrdinal(1);
                        column.SetOrdinal(1);

                        foreach (DataRow row in dt.Rows)
                        {
                            row[column] = 0;
                            row[columnWorking] = 0;
                        }

                    }
                    else if (catalogs.Count == 1)
                    {
                        Excel.DeleteColum(4);
                        Excel.DeleteColum(4);
                    }
                    else if (catalogs.Count > 2)
                    {
                        Excel.ExpandColumns(2, 2, catalogs.Count - 2);
                    }

                    for (int i = 0; i < catalogs.Count; i++)
                    {
                        var cell = Excel.PointToRange(new System.Drawing.Point(2 + i * 2, 10));
                        Excel.Ins(cell, catalogs[i]);


                        cell = Excel.PointToRange(new System.Drawing.Point(2 + i * 2, 12));
                        Excel.Ins(cell, (2 + i * 2).ToString());

                        cell = Excel.PointToRange(new System.Drawing.Point(2 + i * 2 + 1, 12));
                        Excel.Ins(cell, (2 + i * 2 + 1).ToString());

                    }

                    // Only two trailing data columns are numbered here. With 2 names they get 6
                    // and 7.
                    for (int i = 0; i < 2; i++)
                    {
                        var cell = Excel.PointToRange(new System.Drawing.Point(2 + catalogs.Count * 2 + i, 12));
                        Excel.Ins(cell, (2 + i + catalogs.Count * 2).ToString());
                    }




                    // Any Marka pair with no child row keeps the 0 set when its column was
                    // created.
                    foreach (DataRow childRow in dtO.Rows)
                    {
                        foreach (var row in dt.Select("id = '" + childRow["table11id"].ToString().Replace("'", "''") + "'"))
                        {
                            row[childRow["marka_display"]?.ToString() + "_1"] = childRow["JumpCount"];
                            row[childRow["marka_display"]?.ToString() + "_2"] = childRow["WorkingJumpCount"];
                        }
                    }

                    dt.Columns.Remove("id");
                    dt.Columns.Remove("TerId");



                    var dtTerr = VDB.SQLExec(@"select id, name, cod from Ter where Ter.year = '" +
                        t_year + "' and Ter. cod = (select cod from Ter WHERE id = '" + subjectCode +
                        "')");
                    if (dtTerr.Rows.Count != 0)
                    {
                        string t_id_ter = dtTerr.GC(0, "id").ToString();
                        var dtAlo =
                            VDB.SQLExec(@"select Ter.id_alo, Alo.sokr from Ter inner join Alo on Alo.id = Ter.id_alo where Ter.id = '" +
                                        t_id_ter.Replace("'", "''") + "'");
                        Excel.ActiveSheet = 1;
                        if (dtAlo.Rows.Count != 0)
                        {
                            Excel.Ins("A1", dtTerr.GC(0, "name").ToString());
                            Excel.Ins("A3", GetOrgName(t_id_ter));
                            // The title differs from table 11. The layout and data steps are the
                            // same.
                            Excel.Ins("A6", "Статистические данные по применению в организации спусковых устройств за " + t_year + " год");

                            Excel.Expand(14, dt.Rows.Count);
                            Excel.InsData("A14", dt);
                        }
                    }
                }

                Excel.Done();
                Excel.Dispose();
                Excel = null;
            }
            catch (Exception e)
            {
                if (e.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, Interfaces.IMsgBox.MsgBoxType>(MsgBox.Show),
                        GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + e.Message, Interfaces.IMsgBox.MsgBoxType.MsgBoxOk);
            }
            finally
            {
                if (Excel != null)
                {
                    Excel.CloseIt();
                    Excel.Dispose();
                }
            }
        }

        /// <summary>
        /// Fills table_24.xlt with the fixed twelve-column table_24_2012 rows for the subject's cod
        /// and the given year. No columns are built at run time.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void Reporttable_24_2012(int year)
        {
            EXL Excel = null;
            try
            {
                string t_year = year.ToString();
                string subjectCode = (SystemSet.SubjectCode ?? string.Empty).Replace("'", "''");
                Excel = new EXL(GlobSet.TemplPath + "table_24.xlt", true);

                // The column order here is the order in which the template receives the values,
                // starting at A13.
                var dt = VDB.SQLExec(string.Format(@"
select 
table_24_2012.TotalPhsCount,
table_24_2012.Phs1Count,
table_24_2012.Phs1TechnicsCount,
table_24_2012.Phs2Count,
table_24_2012.Phs2TechnicsCount,
table_24_2012.Phs3Count,
table_24_2012.Phs3TechnicsCount,
table_24_2012.PhsOthCount,
table_24_2012.PhsOthTechnicsCount,
table_24_2012.Phs1TechnicsLoss,
table_24_2012.Phs2TechnicsLoss,
table_24_2012.Phs3TechnicsLoss
		from table_24_2012   
			INNER JOIN Ter ON table_24_2012.TerId = Ter.id
			where
					 (Ter.cod = 
		  (SELECT cod FROM Ter WHERE id = '{0}' limit 1))	and table_24_2012.Year='{1}'
			order by table_24_2012.Year
", subjectCode, year));










                // The data query runs even when no Ter row exists for the year, in which case
                // nothing is written.
                var dtTerr = VDB.SQLExec(@"select id, name, cod from Ter where Ter.year = '" + t_year + "' and Ter. cod = (select cod from Ter WHERE id = '" +
                                    subjectCode + "')");
                if (dtTerr.Rows.Count != 0)
                {
                    string t_id_ter = dtTerr.GC(0, "id").ToString();
                    var dtAlo = VDB.SQLExec(@"select Ter.id_alo, Alo.sokr from Ter inner join Alo on Alo.id = Ter.id_alo where Ter.id = '" +
                                        t_id_ter.Replace("'", "''") + "'");
                    Excel.ActiveSheet = 1;
                    if (dtAlo.Rows.Count != 0)
                    {
                        Excel.Ins("A1", dtTerr.GC(0, "name").ToString());
                        Excel.Ins("A3", GetOrgName(t_id_ter));
                        Excel.Ins("A6", "Сведения о структурном составе наземных лесопожарных подразделений учреждения в " + t_year + " году");

                        // No Expand call precedes this, unlike tables 11 and 12, so rows go
                        // straight into the template from row 13.
                        Excel.InsData("A13", dt);
                    }
                }


                Excel.Done();
                Excel.Dispose();
                Excel = null;
            }
            catch (Exception e)
            {
                if (e.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, Interfaces.IMsgBox.MsgBoxType>(MsgBox.Show),
                        GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + e.Message, Interfaces.IMsgBox.MsgBoxType.MsgBoxOk);
            }
            finally
            {
                if (Excel != null)
                {
                    Excel.CloseIt();
                    Excel.Dispose();
                }
            }

        }

        /// <summary>
        /// Fills table_22.xlt cell by cell: each table_22_2012 row becomes one template column,
        /// chosen by its Range value, with sixteen counts in rows 12 to 27.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void Reporttable_22_2012(int year)
        {
            EXL Excel = null;
            try
            {
                string t_year = year.ToString();
                string subjectCode = (SystemSet.SubjectCode ?? string.Empty).Replace("'", "''");
                Excel = new EXL(GlobSet.TemplPath + "table_22.xlt", true);

                // select * also returns the joined Ter columns. Only Range and the sixteen Count
                // fields are read below.
                var dt =
                    VDB.SQLExec(string.Format(@"select * from table_22_2012 INNER JOIN Ter ON table_22_2012.TerId = Ter.id
			where (Ter.cod = (SELECT cod FROM Ter WHERE id = '{0}' limit 1))	and table_22_2012.Year='{1}' order by table_22_2012.Year, table_22_2012.Range",
                            subjectCode, year));

                var dtTerr = VDB.SQLExec(@"select id, name, cod from Ter where Ter.year = '" + t_year + "' and Ter. cod = (select cod from Ter WHERE id = '" +
                                    subjectCode + "')");
                if (dtTerr.Rows.Count != 0)
                {
                    string t_id_ter = dtTerr.GC(0, "id").ToString();
                    var dtAlo = VDB.SQLExec(@"select Ter.id_alo, Alo.sokr from Ter inner join Alo on Alo.id = Ter.id_alo where Ter.id = '" +
                                        t_id_ter.Replace("'", "''") + "'");
                    Excel.ActiveSheet = 1;
                    if (dtAlo.Rows.Count != 0)
                    {
                        Excel.Ins("A1", dtTerr.GC(0, "name").ToString());
                        Excel.Ins("A3", GetOrgName(t_id_ter));
                        Excel.Ins("A6", "Сведения о действующих каналах радиосвязи в " + t_year + " году");

                        // Rows are ordered by Year and Range. Two rows with the same Range write
                        // the same column, and the later row overwrites the earlier one.
                        foreach (DataRow dr in dt.Rows)
                        {
                            // 67 is the character code of 'C', so Range 0 maps to column C and
                            // Range 2 to column E. A single letter is produced only for Range 0 to
                            // 23, which reaches 'Z'.
                            string Col = ((char)(67 + Convert.ToInt32(dr["Range"]))).ToString();
                            Excel.Ins(Col + "12", dr["CountTeleAotoRds"]);
                            Excel.Ins(Col + "13", dr["CountMobAotoRds"]);
                            Excel.Ins(Col + "14", dr["CountRadioAotoRds"]);
                            Excel.Ins(Col + "15", dr["CountRadioAotoVs"]);
                            Excel.Ins(Col + "16", dr["CountRadioFireToAo"]);
                            Excel.Ins(Col + "17", dr["CountSatFireToAo"]);
                            Excel.Ins(Col + "18", dr["CountRadioFireToVs"]);
                            Excel.Ins(Col + "19", dr["CountRadioMobToAo"]);
                            Excel.Ins(Col + "20", dr["CountTeleLvoToRds"]);
                            Excel.Ins(Col + "21", dr["CountMobLvoToRds"]);
                            Excel.Ins(Col + "22", dr["CountRadioLvoToRds"]);
                            Excel.Ins(Col + "23", dr["CountRadioLvoToVs"]);
                            Excel.Ins(Col + "24", dr["CountRadioFireToLvo"]);
                            Excel.Ins(Col + "25", dr["CountSatFireToRdsLvo"]);
                            Excel.Ins(Col + "26", dr["CountMobFireToRdsLvo"]);
                            Excel.Ins(Col + "27", dr["CountLeaseholderWithRadio"]);
                        }
                    }
                }

                Excel.Done();
                Excel.Dispose();
                Excel = null;
            }
            catch (Exception e)
            {
                if (e.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, Interfaces.IMsgBox.MsgBoxType>(MsgBox.Show),
                        GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + e.Message, Interfaces.IMsgBox.MsgBoxType.MsgBoxOk);
            }
            finally
            {
                if (Excel != null)
                {
                    Excel.CloseIt();
                    Excel.Dispose();
                }
            }
        }




        /// <summary>
        /// Fills table_21.xlt with one row per SupportType and removes unused template rows, up to
        /// the template's three prepared rows.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void Reporttable_21_2012(int year)
        {
            EXL Excel = null;
            try
            {
                string t_year = year.ToString();
                string subjectCode = (SystemSet.SubjectCode ?? string.Empty).Replace("'", "''");
                Excel = new EXL(GlobSet.TemplPath + "table_21.xlt", true);

                // SupportType 0 and 1 map to their own labels, and any other value gets the third
                // label. Ordering by SupportType keeps the rows in that sequence. Only the …2
                // count columns are selected.
                var dt = VDB.SQLExec(string.Format(@"
select 
case when SupportType = 0 then 'Технический осмотр' when SupportType = 1 then 'Технические проверки' else 'Ремонт' end as SupportType_display,
--table_21_2012.PortableCount1,
table_21_2012.Portablecount2,
--table_21_2012.MoveableCount1,
table_21_2012.MoveableCount2,
--table_21_2012.StationaryCount1,
table_21_2012.StationaryCount2
		from table_21_2012   
			INNER JOIN Ter ON table_21_2012.TerId = Ter.id
			where
					 (Ter.cod = 
		  (SELECT cod FROM Ter WHERE id = '{0}' limit 1))	and table_21_2012.Year='{1}'
			order by table_21_2012.Year, table_21_2012.SupportType
", subjectCode, year));

                var dtTerr = VDB.SQLExec(@"select id, name, cod from Ter where Ter.year = '" + t_year + "' and Ter. cod = (select cod from Ter WHERE id = '" +
                                    subjectCode + "')");
                if (dtTerr.Rows.Count != 0)
                {
                    string t_id_ter = dtTerr.GC(0, "id").ToString();
                    var dtAlo = VDB.SQLExec(@"select Ter.id_alo, Alo.sokr from Ter inner join Alo on Alo.id = Ter.id_alo where Ter.id = '" +
                                        t_id_ter.Replace("'", "''") + "'");
                    Excel.ActiveSheet = 1;
                    if (dtAlo.Rows.Count != 0)
                    {
                        Excel.Ins("A1", dtTerr.GC(0, "name").ToString());
                        Excel.Ins("A3", GetOrgName(t_id_ter));
                        Excel.Ins("A6", "Техническое обслуживание радиосвязи в " + t_year + " году");
                        Excel.InsData("B13", dt);
                        // The template has three data rows starting at row 13, and any rows left
                        // empty are deleted. For example, 1 row deletes 2 rows from row 14, and 0
                        // rows deletes 3 rows from row 13. More than three rows deletes nothing.
                        if (dt.Rows.Count < 3)
                        {
                            Excel.DeleteRows(13 + dt.Rows.Count, 3 - dt.Rows.Count);
                        }
                    }
                }

                // As in the other reports, a successful run disposes the workbook here and clears
                // Excel so that finally skips CloseIt.
                Excel.Done();
                Excel.Dispose();
                Excel = null;
            }
            catch (Exception e)
            {
                if (e.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, Interfaces.IMsgBox.MsgBoxType>(MsgBox.Show),
                        GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + e.Message, Interfaces.IMsgBox.MsgBoxType.MsgBoxOk);
            }
            finally
            {
                if (Excel != null)
                {
                    Excel.CloseIt();
                    Excel.Dispose();
                }
            }
        }
    }
}
