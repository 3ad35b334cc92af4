/*
 * Fills two Excel templates with data for one year read from the SQLite database: 13_avia is
 * grouped, with merged cells and subtotals, and 14_avia is a flat list with one row per person.
 * Both methods first find the Ter row of the current subject for that year. They then query the
 * records of that territory, write them row by row through EXL, and put the territory and
 * organisation names into the header cells. Values read from tables pass through EscapeSqlValue
 * before they are concatenated into SQL. Errors are caught and shown in a message box on the main
 * form, and finally closes the workbook only when the normal Done path was not reached.
 */
using Common;
using DataBaseSQLite;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using Sets;
using System;
using System.Data;

namespace Reporting
{

public partial class ReportHandlers
{
    /// <summary>
    /// Builds the 13_avia report. For each Prinad group of the territory it writes a name row,
    /// detail rows and three subtotal rows, then three grand-total rows after all groups. Example:
    /// one group with two detail rows, starting at row 19, puts the name on row 19, the details on
    /// rows 20 and 21 and the subtotals on rows 22 to 24. Row 25 stays empty and the grand totals
    /// go on rows 26 to 28.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public void Report_13_avia(int god, int tip)
    {
        // Declared outside the try so finally can close the workbook if anything throws before
        // Done.
        EXL ex = null;

        try
        {
        
        string buffy = "";
        // Starts as "0" so the first ALO row of a group always opens a new block; it is reset to
        // "0" after each group.
        string old_alo = "0";

        // First data row of the template; it is advanced for every row written, so it always
        // points at the next free row.
        int str_mp = 19;
        // Top row of the current E–G block, used as the start of the merge range for rows that
        // share one avia_13 id.
        int str_mp_dop = 19;

        int str_org = 1;

        string old_id = "";

        // Each array holds sums of nNalAllTech, nNalBorbaTech and nNalProchTech, written to K, L
        // and M. nalall, nalall_ob and nalall_ispol are cleared after each group, while
        // nalall_4er, nalall_borba and nalall_aerobat are never cleared and so sum over all
        // groups.
        int[] nalall = new int[3];
        int[] nalall_ob = new int[3];
        int[] nalall_borba = new int[3];
        int[] nalall_ispol = new int[3];
        int[] nalall_4er = new int[3];
        int[] nalall_aerobat = new int[3];		

        int str_alo = 19;

        string sgod = god.ToString();
        ex = new EXL(GlobSet.TemplPath + "13_avia.xlt", true);



        // Takes the Ter row of the given year whose cod equals the cod of the row with id
        // SubjectCode; only the first match is used. When no row matches, nothing is filled, but
        // the template is still finished through Done.
        DataTable dt_org = VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + sgod + "' and Ter. cod = (select cod from Ter WHERE id = '" + EscapeSqlValue(SystemSet.SubjectCode) + "')");
        if (dt_org.Rows.Count != 0)
        {
            string pole_id_ter = dt_org.Rows[0].ItemArray[0].ToString();
            string subj_org_mp = dt_org.Rows[0].ItemArray[1].ToString();
            buffy = GetOrgName(pole_id_ter);

            // Distinct active Prinad groups that have avia_13 records of this year on this
            // territory, ordered by Prinad.cod.
            string query = "select distinct avia_13.pri_kpri, Prinad.name_god as name, Prinad.cod from avia_13 " +
                "inner join Prinad on avia_13.pri_kpri = Prinad.id where avia_13.nYear='" + sgod + "' " +
                " and Prinad.act=1 " +
                " and avia_13.ter = '" + EscapeSqlValue(pole_id_ter) + "' order by Prinad.cod";
            MyDataTable dt = VDB.SQLExec(query);

            // Expand is called only when there are two or more groups, and it is passed the number
            // of groups beyond the first.
            if (dt.Rows.Count > 1)
                ex.Expand(str_mp, 6, dt.Rows.Count - 1);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string pole_id_prinad = dt.GC(i, "pri_kpri").ToString();
                string pole_name_prinad = dt.GC(i, "name").ToString();

            	ex.Ins("A" + str_mp, pole_name_prinad);
        		str_mp++;

                // With tip 0 the inner join on ALO lists only existing avia_13 records. The left
                // join yields one row per avia_13_tech row, or a single row with null tech columns
                // when there is none.
                if (tip == 0)
                {
                query = "select avia_13.id, avia_13.pri_kpri, avia_13.ter, avia_13.alo, avia_13.nYear, IFNULL(avia_13.nNalAll,0) as nNalAll, IFNULL(avia_13.nNalBorba,0) as nNalBorba, IFNULL(avia_13.nNalProch,0) as nNalProch, IFNULL(avia_13.nZatr,0) as nZatr, avia_13.cPrim, ALO.sokr, ALO.cod, avia_13.nTipPodr, avia_13.cPodr, avia_13.dtBegRab, avia_13.dtEndRab, IFNULL(avia_13.nKolPodr,0) as nKolPodr, IFNULL(avia_13.nOb,0) as nOb, " +
                    "avia_13_tech.cTipVs, avia_13_tech.dtBegTech, avia_13_tech.dtEndTech, IFNULL(avia_13_tech.nKolTech,0) as nKolTech, IFNULL(avia_13_tech.nNalAllTech,0) as nNalAllTech, IFNULL(avia_13_tech.nNalBorbaTech,0) as nNalBorbaTech, IFNULL(avia_13_tech.nNalProchTech,0) as nNalProchTech, IFNULL(avia_13_tech.nObTech,0) as nObTech " +
                    "from avia_13 " +
                    "inner join ALO on ALO.id = avia_13.alo " +
                    "left outer join avia_13_tech on " +
                    " avia_13_tech.id_main = avia_13.id " +
                    " where avia_13.pri_kpri = '" + EscapeSqlValue(pole_id_prinad) + "' " +
                    " and avia_13.ter = '" + EscapeSqlValue(pole_id_ter) + "' " +
                    " and avia_13.nYear = '" + sgod + "' " +
                    "order by ALO.sokr, cPodr, cTipVs";
                    }
                else
                {
                // With any other tip, part1 lists the active ALO rows of the year and territory
                // whose cod characters 5–6 are not '00'. The left join keeps ALOs with no avia_13
                // record of this group, giving them an empty id and numeric columns set to 0 by
                // IFNULL.
                query = "select part2.id,  part1.sokr, part1.cod, part2.pri_kpri, part2.ter, part2.alo, part2.nYear, IFNULL(part2.nNalAll,0) as nNalAll, IFNULL(part2.nNalBorba,0) as nNalBorba, IFNULL(part2.nNalProch,0) as nNalProch, IFNULL(part2.nZatr,0) as nZatr, part2.cPrim, part2.nTipPodr, part2.cPodr, part2.dtBegRab, part2.dtEndRab, IFNULL(part2.nKolPodr,0) as nKolPodr, IFNULL(part2.nOb,0) as nOb, " +
                        "part2.cTipVs, part2.dtBegTech, part2.dtEndTech, IFNULL(part2.nKolTech,0) as nKolTech, IFNULL(part2.nObTech,0) as nObTech, IFNULL(part2.nNalAllTech,0) as nNalAllTech, IFNULL(part2.nNalBorbaTech,0) as nNalBorbaTech, IFNULL(part2.nNalProchTech,0) as nNalProchTech " +
                        "from " +
                        "(select Alo.id as alo, Alo.sokr, ALO.cod from Alo where (not (substring(Alo.cod,5,2) = '00')) and (ALO.act=1) and (ALO.year='" + sgod + "') and (ALO.id_ter='" + EscapeSqlValue(pole_id_ter) + "') " +
                        ") as part1 left outer join "+
                        "(select avia_13.id, avia_13.pri_kpri, avia_13.ter, avia_13.alo, avia_13.nYear, avia_13.nNalAll, avia_13.nNalBorba, avia_13.nNalProch, avia_13.nZatr, avia_13.cPrim, avia_13.nTipPodr, avia_13.cPodr, avia_13.dtBegRab, avia_13.dtEndRab, avia_13.nKolPodr, avia_13.nOb, " +
                    "avia_13_tech.cTipVs, avia_13_tech.dtBegTech, avia_13_tech.dtEndTech, avia_13_tech.nKolTech, avia_13_tech.nObTech, avia_13_tech.nNalAllTech, avia_13_tech.nNalBorbaTech, avia_13_tech.nNalProchTech " +
                    "from avia_13 " +
                    "left outer join avia_13_tech on " +
                    " avia_13_tech.id_main = avia_13.id " +
                    " where avia_13.pri_kpri = '" + EscapeSqlValue(pole_id_prinad) + "' " +
                    " and avia_13.ter = '" + EscapeSqlValue(pole_id_ter) + "' " +
                    " and avia_13.nYear = '" + sgod + "' " +
                    ") as part2 on part1.alo = part2.alo " +
                    "order by part1.sokr, cPodr, cTipVs ";
                    }

                MyDataTable dt2 = VDB.SQLExec(query);
                // Inserts one row per result row at the current position, before the detail rows
                // are written.
                ex.Expand(str_mp, dt2.Rows.Count);


                for (int j = 0; j < dt2.Rows.Count; j++)
                {
                    string pole_alo = dt2.GC(j, "sokr").ToString();
                    string pole_cod_alo = dt2.GC(j, "cod").ToString();
                    // Rows are ordered by sokr, so rows of the same ALO are adjacent. A new sokr
                    // writes the running number, name and code and remembers str_alo, and a repeat
                    // merges A–C from str_alo down to the current row.
                    if (pole_alo != old_alo)
                    {
                        str_alo = str_mp;
                        ex.Ins("A" + str_mp, str_org);
                        ex.Ins("B" + str_mp, pole_alo);
                        ex.Ins("C" + str_mp, pole_cod_alo);
                        str_org++;
                    }
                    else
                    {
                        ex.Merge("A" + str_alo + ":A" + str_mp);
                        ex.Merge("B" + str_alo + ":B" + str_mp);
                        ex.Merge("C" + str_alo + ":C" + str_mp);
                    }

                    old_alo = pole_alo;

                    ex.Ins("D" + str_mp, dt2.GC(j, "nTipPodr").ToString());
                   
                    // One avia_13 id repeats once per tech row. Its first row writes E, and later
                    // rows merge E–G down to str_mp_dop. An empty id (an ALO without data) always
                    // starts a new block, so such rows are never merged together.
                    if (dt2.GC(j, "id").ToString() != old_id || string.IsNullOrEmpty(dt2.GC(j, "id").ToString()))
                    {
                        query = dt2.GC(j, "cPodr").ToString();
                        // Both dates must be non-empty, and the first 10 characters of each are
                        // appended as "begin - end". A date string shorter than 10 characters
                        // makes Substring throw, which ends the report through the catch.
                        if (!string.IsNullOrEmpty(dt2.GC(j, "dtBegRab").ToString()) & !string.IsNullOrEmpty(dt2.GC(j, "dtEndRab").ToString())) 
                        {
                            query = query + ", " + dt2.GC(j, "dtBegRab").ToString().Substring(0, 10) + " - " + dt2.GC(j, "dtEndRab").ToString().Substring(0, 10);
                        }	
                        ex.Ins("E" + str_mp, query);
                        str_mp_dop = str_mp;
                    }
                    else
                    {
                        ex.Merge("E" + str_mp_dop + ":E" + str_mp);
                        ex.Merge("F" + str_mp_dop + ":F" + str_mp);
                        ex.Merge("G" + str_mp_dop + ":G" + str_mp);
                    }
                    
                    old_id = dt2.GC(j, "id").ToString();

                    ex.Ins("F" + str_mp, Convert.ToInt32(dt2.GC(j, "nKolPodr"))); 
					ex.Ins("G" + str_mp, Convert.ToInt32(dt2.GC(j, "nOb")));
					ex.Ins("K" + str_mp, Convert.ToInt32(dt2.GC(j, "nNalAllTech")));
					ex.Ins("L" + str_mp, Convert.ToInt32(dt2.GC(j, "nNalBorbaTech")));
					ex.Ins("M" + str_mp, Convert.ToInt32(dt2.GC(j, "nNalProchTech"))); 
					ex.Ins("N" + str_mp, Convert.ToDouble(dt2.GC(j, "nZatr"))); 
					ex.Ins("O" + str_mp, dt2.GC(j, "cPrim").ToString());
                    
                    // nTipPodr "1" adds to nalall_ob and nalall_borba, and any other value,
                    // including empty, adds to nalall_ispol and nalall_aerobat. Every row adds to
                    // nalall and nalall_4er, so per group nalall equals nalall_ob plus
                    // nalall_ispol.
                    if (dt2.GC(j, "nTipPodr").ToString() == "1")
                        {
                            nalall_ob[0] = nalall_ob[0] + Convert.ToInt32(dt2.GC(j, "nNalAllTech")); nalall_ob[1] = nalall_ob[1] + Convert.ToInt32(dt2.GC(j, "nNalBorbaTech")); nalall_ob[2] = nalall_ob[2] + Convert.ToInt32(dt2.GC(j, "nNalProchTech"));  
                            nalall_borba[0] = nalall_borba[0] + Convert.ToInt32(dt2.GC(j, "nNalAllTech")); nalall_borba[1] = nalall_borba[1] + Convert.ToInt32(dt2.GC(j, "nNalBorbaTech")); nalall_borba[2] = nalall_borba[2] + Convert.ToInt32(dt2.GC(j, "nNalProchTech"));  

                        }
                        else
                        {
                            nalall_ispol[0] = nalall_ispol[0] + Convert.ToInt32(dt2.GC(j, "nNalAllTech")); nalall_ispol[1] = nalall_ispol[1] + Convert.ToInt32(dt2.GC(j, "nNalBorbaTech")); nalall_ispol[2] = nalall_ispol[2] + Convert.ToInt32(dt2.GC(j, "nNalProchTech")); 
                            nalall_aerobat[0] = nalall_aerobat[0] + Convert.ToInt32(dt2.GC(j, "nNalAllTech")); nalall_aerobat[1] = nalall_aerobat[1] + Convert.ToInt32(dt2.GC(j, "nNalBorbaTech")); nalall_aerobat[2] = nalall_aerobat[2] + Convert.ToInt32(dt2.GC(j, "nNalProchTech"));  

                        }


                        nalall[0] = nalall[0] + Convert.ToInt32(dt2.GC(j, "nNalAllTech")); nalall[1] = nalall[1] + Convert.ToInt32(dt2.GC(j, "nNalBorbaTech")); nalall[2] = nalall[2] + Convert.ToInt32(dt2.GC(j, "nNalProchTech"));
                        nalall_4er[0] = nalall_4er[0] + Convert.ToInt32(dt2.GC(j, "nNalAllTech")); nalall_4er[1] = nalall_4er[1] + Convert.ToInt32(dt2.GC(j, "nNalBorbaTech")); nalall_4er[2] = nalall_4er[2] + Convert.ToInt32(dt2.GC(j, "nNalProchTech")); 
                    // H–J are filled only when the row carries a tech record; an empty cTipVs
                    // leaves them blank.
                    if (!string.IsNullOrEmpty(dt2.GC(j, "cTipVs").ToString()))
                    {
                        query = dt2.GC(j, "cTipVs").ToString();
                        if (!string.IsNullOrEmpty(dt2.GC(j, "dtBegTech").ToString()) & !string.IsNullOrEmpty(dt2.GC(j, "dtEndTech").ToString())) 
                        {
                            query = query + ", " + dt2.GC(j, "dtBegTech").ToString().Substring(0, 10) + " - " + dt2.GC(j, "dtEndTech").ToString().Substring(0, 10);
                        }
						ex.Ins("H" + str_mp, query); 
						ex.Ins("I" + str_mp, Convert.ToInt32(dt2.GC(j, "nKolTech")));  
						ex.Ins("J" + str_mp, Convert.ToInt32(dt2.GC(j, "nObTech")));
						
                    }
                    str_mp++;
                }

                // The three subtotal rows of the group follow the last detail row: all rows, type
                // "1", then all other types.
                ex.Ins("K" + str_mp, nalall[0]); 
				ex.Ins("L" + str_mp, nalall[1]); 
				ex.Ins("M" + str_mp, nalall[2]);


                str_mp++;
				ex.Ins("K" + str_mp, nalall_ob[0]); 
				ex.Ins("L" + str_mp, nalall_ob[1]); 
				ex.Ins("M" + str_mp, nalall_ob[2]);

                str_mp++;
				ex.Ins("K" + str_mp, nalall_ispol[0]); 
				ex.Ins("L" + str_mp, nalall_ispol[1]); 
				ex.Ins("M" + str_mp, nalall_ispol[2]);

            	// Moves past the last subtotal row so the next group's name row follows directly.
            	// Clears the per-group sums and old_alo; old_id is not reset.
            	str_mp++;
            	System.Array.Clear(nalall, 0, 3);
                System.Array.Clear(nalall_ob, 0, 3);
                System.Array.Clear(nalall_ispol, 0, 3);
                old_alo = "0";
            }

            // Leaves one row empty between the last group's subtotals and the grand totals.
            str_mp++;

            ex.Ins("K" + str_mp, nalall_4er[0]); 
			ex.Ins("L" + str_mp, nalall_4er[1]); 
			ex.Ins("M" + str_mp, nalall_4er[2]);

            str_mp++;

            ex.Ins("K" + str_mp, nalall_borba[0]); 
			ex.Ins("L" + str_mp, nalall_borba[1]); 
			ex.Ins("M" + str_mp, nalall_borba[2]);

            str_mp++;

            ex.Ins("K" + str_mp, nalall_aerobat[0]); 
			ex.Ins("L" + str_mp, nalall_aerobat[1]); 
			ex.Ins("M" + str_mp, nalall_aerobat[2]);

        	ex.Ins("B2", subj_org_mp); 
			ex.Ins("B4", buffy); 
			ex.Ins("H10", "за " + sgod + " год");


          }  



        // After Done and Dispose, ex is set to null so finally does not close the workbook a
        // second time.
        ex.Done();  
        ex.Dispose();
        ex = null;
        }
        catch(Exception ex2)
        {
            // Thread aborts are not reported. Other errors are shown through BeginInvoke, so the
            // box is raised on the form's thread and this method does not wait for it.
            if(ex2.GetType().Name != "ThreadAbortException")
                GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show), GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex2.Message, IMsgBox.MsgBoxType.OK);
        }
        finally
        {
            if (ex != null)
            {
                ex.CloseIt();
                ex.Dispose();
            }
        }
   }

   
   /// <summary>
   /// Builds 14_avia: one numbered row per avia_14 record of the territory and year, ordered by
   /// FIO, starting at row 17. Each row joins the set admission flags into one text, the linked
   /// Marka names into another and the education fields into a third.
   /// </summary>
   [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public void Report_14_avia(int god)
    {
        EXL ex = null;
        try
        {
            string query = "";
            string pole_id_ter = "";
            string subj_org_mp = "";
            string spec_org_mp = "";
            string spec_org = "";
            string sGodR = "";
            string smsg = "";

            int str_mp = 17;
            int n = 1;
            sGodR = god.ToString();

            ex = new EXL(GlobSet.TemplPath + "14_avia.xlt", true);

            DataTable dt_org = VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + sGodR + "' and Ter. cod = (select cod from Ter WHERE id = '" + EscapeSqlValue(SystemSet.SubjectCode) + "')");
            if (dt_org.Rows.Count != 0)
            {
                pole_id_ter = dt_org.Rows[0].ItemArray[0].ToString();
                subj_org_mp = dt_org.Rows[0].ItemArray[1].ToString();
                spec_org_mp = GetOrgName(pole_id_ter);
                // Each adm column holds its label when the flag is stored as 1 or 'True', and an
                // empty string otherwise, so the row loop keeps only non-empty values.
                query = "select " +
"avia_14.id, avia_14.FIO, " + 
"avia_14.nDrYear, " +
"avia_14.cDolg, " +
"avia_14.nClass, " +
"(case when (AviaPatrolAdmission=1 or AviaPatrolAdmission='True') then 'Авиапатрулирование' else '' end) as adm1," +
"(case when (PpsAdmission=1 or PpsAdmission='True') then 'Высадка парашютистов' else '' end) as adm2,"+
"(case when (DpsAdmission=1 or DpsAdmission='True') then 'Высадка десантников' else '' end) as adm3,"+
"(case when (VsuAdmission=1 or VsuAdmission='True') then 'Работа с ВСУ' else '' end) as adm4,"+
"(case when (OsadkiAdmission=1 or OsadkiAdmission='True') then 'Искусственное вызывание осадков' else '' end) as adm5,"+
"avia_14.nKatObraz, education.cName as kat_display, " +
"avia_14.cObraz, " +
"avia_14.LetnabYear," +
"avia_14.dVypusk, " +
"avia_14.nStag, " +
"avia_14.nStagLetnab, " +
"avia_14.nNalAll, " +
"avia_14.nNalOhr, " +
"avia_14.YearKpk,"+
"avia_14.NameKpk,"+
"avia_14.SeatKpk,"+
"avia_14.YearVlek,"+
"avia_14.NameVlek,"+
"avia_14.SeatVlek " +
"from avia_14 " +
"left outer join Ter on Ter.id = avia_14.ter " +
"left outer join education on education.id = avia_14.nKatObraz " +
"where avia_14.ter = '" + EscapeSqlValue(pole_id_ter) + "' " +
"and avia_14.nYear = '" + sGodR + "' " +
"order by FIO " ;
                MyDataTable dt = VDB.SQLExec(query);

                // Same rule as in Report_13_avia: Expand runs only for more than one record and is
                // passed the count beyond the first.
                if (dt.Rows.Count > 1)
                    ex.Expand(str_mp, 1, dt.Rows.Count - 1);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    smsg = "";
                    spec_org = "";
                    // Indexes 5 to 9 are adm1 to adm5 by their position in the select list, so
                    // reordering the select shifts them.
                    for (int q = 5; q < 10; q++)
                    {
                        if(!string.IsNullOrEmpty(dt.GC(i, q).ToString()))
                            smsg = smsg + " " + dt.GC(i, q).ToString() + ",";
                    }
                    // smsg is built as " a, b,". Trim drops the leading space, and Substring uses
                    // the untrimmed length minus 2, which removes the trailing comma. Example: "
                    // X," (length 3) trims to "X," and Substring(0, 1) gives "X".
                    if(!string.IsNullOrEmpty(smsg))
                        smsg = smsg.Trim().Substring(0, smsg.Length - 2);

                    query = "";
                    // query is reused to collect the Marka names linked to this record through
                    // MarkaAdmission, joined the same way as smsg.
                    MyDataTable dt2 = DataBaseSQLite.VDB.SQLExec("SELECT Marka.Name " +
"FROM MarkaAdmission\r\n" +
			"INNER JOIN avia_14 ON MarkaAdmission.Avia14Id = avia_14.id\r\n" +
			"INNER JOIN Marka ON MarkaAdmission.MarkaId = Marka.MarkaId\r\n" +
		"where Avia14Id = '" + EscapeSqlValue(dt.GC(i, "id").ToString()) + "' " +
"order by Marka.Name");
					if (dt2 != null)
					{
						for(int j2 = 0; j2 < dt2.Rows.Count; j2++)
						{
							if(!string.IsNullOrEmpty(dt2.GC(j2, 0).ToString()))
								query = query + " " + dt2.GC(j2, 0).ToString() + ",";
						}
					}
                    if(!string.IsNullOrEmpty(query))
                        query = query.Trim().Substring(0, query.Length - 2);

                	ex.Ins("A" + str_mp, n);

                    ex.Ins("B" + str_mp, dt.GC(i, "FIO").ToString());
                    
                     // Only the first 10 characters of nDrYear are written; a shorter non-empty
                     // value would throw and end the report through the catch.
                     if(!string.IsNullOrEmpty(dt.GC(i, "nDrYear").ToString()))
                        ex.Ins("C" + str_mp, dt.GC(i, "nDrYear").ToString().Substring(0, 10));
                    
                    // Joins kat_display, cObraz and the first 10 characters of dVypusk with ", ".
                    // When kat_display is empty the text starts with ", ".
                    if(!string.IsNullOrEmpty(dt.GC(i, "kat_display").ToString()))
                        spec_org = dt.GC(i, "kat_display").ToString();

                    if (!string.IsNullOrEmpty(dt.GC(i, "cObraz").ToString()))
						spec_org = spec_org + ", " + dt.GC(i, "cObraz").ToString();

					if (!string.IsNullOrEmpty(dt.GC(i, "dVypusk").ToString()))
						spec_org = spec_org + ", " + dt.GC(i, "dVypusk").ToString().Substring(0, 10);
                    ex.Ins("D" + str_mp, dt.GC(i, "cDolg").ToString());
                    ex.Ins("E" + str_mp, dt.GC(i, "nClass").ToString());

                	ex.Ins("F" + str_mp, query);  
                	ex.Ins("G" + str_mp, smsg);  
                	ex.Ins("H" + str_mp, spec_org);
                	ex.Ins("I" + str_mp, dt.GC(i, "LetnabYear").ToString());
                	ex.Ins("J" + str_mp, dt.GC(i, "nStag").ToString());
                	ex.Ins("K" + str_mp, dt.GC(i, "nStagLetnab").ToString()); 
                	ex.Ins("L" + str_mp, Convert.ToInt32(dt.GC(i, "nNalAll"))); 
                	ex.Ins("M" + str_mp, Convert.ToInt32(dt.GC(i, "nNalOhr"))); 
                    ex.Ins("N" + str_mp, dt.GC(i, "YearKpk").ToString());
                    ex.Ins("O" + str_mp, dt.GC(i, "NameKpk").ToString());
                    ex.Ins("P" + str_mp, dt.GC(i, "YearVlek").ToString());
                    ex.Ins("Q" + str_mp, dt.GC(i, "NameVlek").ToString());
                	n++;
                	str_mp++;

                }
                ex.Ins("B2", subj_org_mp);
                ex.Ins("B4", spec_org_mp);
                

                // Replaces the "____" placeholder in the A8 template text with the year.
                query = ex.GetValue("A8");
				query = query.Replace("____", sGodR);
				ex.Ins("A8", query);


            }


        ex.Done();  
        ex.Dispose();
        ex = null;
        }
        catch(Exception ex2)
        {
            if(ex2.GetType().Name != "ThreadAbortException")
                GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show), GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex2.Message, IMsgBox.MsgBoxType.OK);
        }
        finally
        {
            if (ex != null)
            {
                ex.CloseIt();
                ex.Dispose();
            }
        }
}

    /// <summary>
    /// Doubles every single quote so the value stays inside the quoted literal it is concatenated
    /// into. Null comes back as null, which string concatenation treats as empty.
    /// </summary>
    private static string EscapeSqlValue(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
}
