/*
 * Fills spreadsheet templates for two aviation-security reports from database queries, plus shared
 * helpers for SQL quoting, building comma-separated lists, formatting minutes and reading typed
 * table fields. Each report resolves the subject's territory row for the chosen year, lists the
 * objects to print, runs one query per object and writes its values into consecutive template rows
 * through an EXL workbook. It then removes the trailing row, writes the heading cells on sheet 1
 * and calls Done. Errors other than thread aborts are shown through the main form, and the finally
 * block closes the workbook only when Done was not reached.
 */
using Common;
using Common.MsgBox;
using DataBaseSQLite;
using Microsoft.Win32;
using Sets;
using System;
using System.Collections;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Forms;
#pragma warning disable 1591

namespace Reporting
{
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]

    public partial class ReportHandlers
    {
        #region Common functions

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s; null yields an empty string, so the literal becomes ''.
        /// </summary>
        private static string QuoteSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        //##################################################################
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public string Aggregate_string(string sColName, string sTabName, int year, string ter)
        {
            string pSQLExec = "";
            // Builds one T-SQL batch that concatenates the distinct non-null values of sColName
            // for the given year and territory. Only ter goes through QuoteSql; sColName and
            // sTabName are inserted as they are, so they must be plain column and table names.
            pSQLExec = pSQLExec + "declare @v varchar(max), @result varchar(max) ";
            pSQLExec = pSQLExec + "set @v='' ";
            pSQLExec = pSQLExec + "set @result='' ";
            pSQLExec = pSQLExec + "select  @v=@v+', '+ ISNULL(" + sColName + ",'') from ";
            // @v collects ", value" for each distinct value in sorted order. substring(@v,2,...)
            // drops the first comma, the inner replace removes every space, including spaces
            // inside values, and the final replace puts ", " back after each comma. For values A
            // and B C: ", A, B C" becomes "A,BC" and then "A, BC".
            pSQLExec = pSQLExec + "(select distinct " + sColName + " from " + sTabName + " where " + sColName +
                       " is not null" + " and nYear = '" + year + "' and ter = '" + QuoteSql(ter) + "') as tab order by " +
                       sColName + " " + "select @result =@result + replace((substring(@v,2,len(@v))), ' ', '') ";
            pSQLExec = pSQLExec + "select replace(@result, ',', ', ') ";
            // The batch returns a single cell, so only row 0, column 0 of the result is read.
            return VDB.SQLExec(pSQLExec).GC(0, 0).ToString();
        }

        /// <summary>
        /// Splits a minute count into hours and a two-digit minute part, e.g. 125 gives hour 2 and
        /// mm 5, so the result is "2:05". Integer division truncates toward zero, so -5 gives
        /// "0:-5", and the padding loop does not change it.
        /// </summary>
        public string ConvertToHMM(int min)
        {
            int hour = min/60;
            int mm = min - hour*60;
            string tempstring = hour.ToString();
            string retstring = mm.ToString();
            // Pads the minutes with leading zeros until they are two characters long. The hour
            // part is never padded.
            while (retstring.Length < 2)
            {
                retstring = "0" + retstring;
            }
            return tempstring + ":" + retstring;
        }
        /// <summary>
        /// Returns a field of one row as text, or "" when the table is null, the index is past the
        /// end or the field cannot be read. Both failures ask whether to continue; answering No
        /// calls Application.Exit, but the method still returns "" to its caller.
        /// </summary>
        private string GetTableFieldStr(MyDataTable dtTbl, int iInd, string sField)
            {
                if (dtTbl == null) {return "";}
                // Only indexes past the end are checked here. A negative index reaches the try
                // block, and the exception is reported with the unknown-field message.
                if (iInd >= dtTbl.Rows.Count) {
                    // The index is shown one-based (iInd+1) next to the row count, and the two
                    // char 10 values are line breaks before the question.
                    if (MessageBox.Show("Ошибка: при определении значения поля '" + sField +
                                "' произошло обращение к записи с номером " + Convert.ToString((int)(iInd+1)) + ", в то время как количество записей равно " +
                                Convert.ToString(dtTbl.Rows.Count) + Convert.ToChar((short)(10)) + Convert.ToChar((short)(10)) + "Продолжать?",
                                "Ошибка доступа к данным", MessageBoxButtons.YesNo) == DialogResult.No)
                        {System.Windows.Forms.Application.Exit();}
                    return ""; }
                string Rez = "";
                try {
                    Rez = dtTbl.Rows[iInd][sField].ToString(); }
                catch (Exception ee) {
                    if (MessageBox.Show("Ошибка: неизвестное поле '" + sField + "'" + Convert.ToChar((short)(10)) +
                                Convert.ToChar((short)(10)) + "Продолжать?", "Ошибка доступа к данным",
                                MessageBoxButtons.YesNo) == DialogResult.No)
                        {System.Windows.Forms.Application.Exit();}}
                return Rez; }

        private double GetTableFieldDouble(MyDataTable dtTbl, int iInd, string sField)
            {
                double Rez = 0;
                string s = GetTableFieldStr(dtTbl,iInd,sField);
                if (s.Length > 0) {
                    try {
                        Rez = Convert.ToDouble(s); }
                    catch (Exception ee) {}}
                return Rez; }

        /// <summary>
        /// Same as GetTableFieldDouble, but with Convert.ToInt32, so "3.5" or an out-of-range
        /// number also gives 0.
        /// </summary>
        private int GetTableFieldInt(MyDataTable dtTbl, int iInd, string sField)
            {
                int Rez = 0;
                string s = GetTableFieldStr(dtTbl,iInd,sField);
                if (s.Length > 0) {
                    try {
                        Rez = Convert.ToInt32(s); }
                    catch (Exception ee) {}}
                return Rez; }
        /// <summary>
        /// A missing key makes the Hashtable indexer return null, and an entry of any other type
        /// fails the as-cast. In both cases the result is null instead of a RowEdit value.
        /// </summary>
        public static object CheckIsRowEditAndGetValue(Hashtable hashtable, string name)
            {
                RowEdit retEditor = hashtable[name] as RowEdit;
                return (retEditor != null) ? retEditor.GetValue() : null; }

        /// <summary>
        /// Возвращает массив ключей, элементы которого упорядочены в алфавитном порядке
        /// </summary>
        public string[] SortedHashKeys(Hashtable hHash)
            {
                // Copies the keys into an array. The foreach casts each key to string, so a
                // non-string key throws InvalidCastException.
                string[] sKkeys= new string[hHash.Keys.Count];
                int i = 0;
                foreach(string key in hHash.Keys)
                {
                    sKkeys[i] = key;
                    i++;
                }
                // Exchange sort in O(n²) using culture-aware string.Compare, e.g. {b, a, c}
                // becomes {a, b, c}. Zero or one key leaves the loops idle and returns the array
                // as copied.
                for(i = 0;i < sKkeys.Length-1; i++) {
                    for(int j = i+1;j < sKkeys.Length;j++) {
                        if (string.Compare(sKkeys[i],sKkeys[j]) > 0) {
                            string temp = sKkeys[i];
                            sKkeys[i] = sKkeys[j];
                            sKkeys[j] = temp;}}}
                return sKkeys; }

        /// <summary>
        /// Supplies the organisation name that both reports write to B4 on sheet 1. It is taken
        /// from SystemSet.ControlDepartment.
        /// </summary>
        private string GetOrgName(string terid)
            {
                return SystemSet.ControlDepartment; }
        #endregion

        #region Aviacionnaya bezopasnost'
        //##################################################################
        // 1_avia
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public void Report1_avia(int god, int tip) {
            // Declared outside the try so that the finally block can close a workbook left open by
            // an exception.
            EXL exl = null;
            try
            {
                // tip=0   - только по объектам, по которым есть данные
                // tip=1   - по всем объектам субъекта
                string where = "";
                string sTer = "";
                string sSub = "";
                string sAlo = "";
                string sName = "";
                string sCod = "";
                // The first object row of the 1_avia template. row advances once per object and no
                // is the running number printed in column A.
                int row = 19;
                int no = 1;
                exl = new EXL(GlobSet.TemplPath + @"1_avia.xlt", true);
                string sYear = god.ToString();
                exl.Ins("A9", "за " + sYear + " год");
                MyDataTable dt;
                // Looks up the territory row for the selected year that has the same cod as the
                // row whose id is SystemSet.SubjectCode. If several rows match, only the first is
                // used.
                MyDataTable dtTer =
                VDB.SQLExec(
                    "select id, name, cod " +
                    "from Ter " +
                    "where Ter.year = '" + sYear + "' and Ter. cod =" +
                    "(select cod " +
                    "from Ter WHERE id = '" + QuoteSql(SystemSet.SubjectCode) + "')");
                // With no territory row, nothing is queried and an unfilled copy of the template
                // is still finished with Done.
                if (dtTer.Rows.Count != 0)
                {
                    sTer = dtTer.Rows[0].ItemArray[0].ToString();
                    sSub = dtTer.Rows[0].ItemArray[1].ToString();
                    string sOrg = GetOrgName(sTer);
                    // Both queries name the object key id (tip 0 aliases avia_1.alo), so the loop
                    // reads it with GC(i, "id") either way. Objects whose code has '00' at
                    // characters 5 and 6 are left out of the tip 1 list.
                    if (tip == 0)
                    {
                        where =
                        "select distinct avia_1.alo as id, ALO.sokr, ALO.cod " +
                        "from avia_1 " +
                        "inner join ALO on avia_1.alo = ALO.id and avia_1.ter = '" + sTer + "' and avia_1.nYear = '" + sYear + "' " +
                        "order by ALO.sokr";
                    } else
                    {
                        where =
                            "select Alo.id, Alo.sokr, Alo.cod from Alo " +
                            "where ALO.id_ter='" + sTer + "' and (not (substring(Alo.cod,5,2) = '00'))  and (ALO.act=1) " +
                                " and (ALO.year='" + sYear + "') " +
                      "order by ALO.sokr ";
                    }
                    dt = VDB.SQLExec(where);
                    // Expand is called only for two or more objects, with the count minus one; for
                    // 3 objects that is Expand(19, 1, 2).
                    if (dt.Rows.Count > 1)
                    {
                        exl.Expand(row, 1, dt.Rows.Count - 1);
                    }
                    for  (int i = 0; i < dt.Rows.Count; i++)
                    {
                        sAlo = dt.GC(i, "id").ToString();
                        sName = dt.GC(i, "sokr").ToString();
                        sCod = dt.GC(i, "cod").ToString();

                        // Number, name and code are written for every listed object, so with tip 1
                        // objects without avia_1 data appear with columns D to O left as in the
                        // template.
                        exl.Ins("A" + row, no);
                        exl.Ins("B" + row, sName);
                        exl.Ins("C" + row, sCod);
                        
                        where =
                            "select " +
                            "IFNULL(avia_1.nOsmPl,0) as nOsmPl, " +
                            "IFNULL(avia_1.nAll_RF,0) as nAll_RF, " +
                            "IFNULL(avia_1.nlDogAll_RF,0) as nlDogAll_RF, " +
                            "IFNULL(avia_1.nlDogAvia_RF,0) as nlDogAvia_RF, " +
                            "IFNULL(avia_1.nlDogASS_RF,0) as nlDogASS_RF, " +
                            "IFNULL(avia_1.nlDogCosm_RF,0) as nlDogCosm_RF, " +
                            "IFNULL(avia_1.nlDogCosmZk_RF,0) as nlDogCosmZk_RF, " +
                            "IFNULL(avia_1.nAll_FSN,0) as nAll_FSN, " +
                            "IFNULL(avia_1.nDog_FSN,0) as nDog_FSN, " +
                            "IFNULL(avia_1.nAll_MSH,0) as nAll_MSH, " +
                            "IFNULL(avia_1.nAll_MO,0) as nAll_MO, " +
                            "IFNULL(avia_1.nAll_pr,0) as nAll_pr " +
                            "from avia_1 LEFT OUTER JOIN Ter AS Ter_1 ON avia_1.ter = Ter_1.id left outer join Alo on ALO.id = avia_1.alo " +
                            "where avia_1.ter='" + sTer + "' and avia_1.alo = '" + sAlo + "' and avia_1.nYear = '" + god +
                            "'  order by avia_1.nYear";
                        MyDataTable dtData = VDB.SQLExec(where);
                        if (dtData.Rows.Count != 0)
                        {
                            exl.Ins("D" + row, Convert.ToDouble(dtData.GC(0, "nOsmPl")));
                            exl.Ins("E" + row, Convert.ToDouble(dtData.GC(0, "nAll_RF")));
                            exl.Ins("F" + row, Convert.ToDouble(dtData.GC(0, "nlDogAll_RF")));
                            exl.Ins("G" + row, Convert.ToDouble(dtData.GC(0, "nlDogAvia_RF")));
                            exl.Ins("H" + row, Convert.ToDouble(dtData.GC(0, "nlDogASS_RF")));
                            exl.Ins("I" + row, Convert.ToDouble(dtData.GC(0, "nlDogCosm_RF")));
                            exl.Ins("J" + row, Convert.ToDouble(dtData.GC(0, "nlDogCosmZk_RF")));
                            exl.Ins("K" + row, Convert.ToDouble(dtData.GC(0, "nAll_FSN")));
                            exl.Ins("L" + row, Convert.ToDouble(dtData.GC(0, "nDog_FSN")));
                            exl.Ins("M" + row, Convert.ToDouble(dtData.GC(0, "nAll_MSH")));
                            exl.Ins("N" + row, Convert.ToDouble(dtData.GC(0, "nAll_MO")));
                            exl.Ins("O" + row, Convert.ToDouble(dtData.GC(0, "nAll_pr")));
                        }
                        row ++;
                        no ++;
                    }
                    // row now points just past the last object, e.g. 21 after 2 objects starting
                    // at 19, and that row is deleted.
                    exl.DeleteRow(row);
                    // The header cells B2 and B4 belong to sheet 1, so the active sheet is
                    // switched before they are written.
                    exl.ActiveSheet = 1;
                    exl.Ins("B2", sSub);
                    exl.Ins("B4", sOrg);
                }
                // Setting exl to null after Done and Dispose keeps the finally block from calling
                // CloseIt on a finished workbook.
                exl.Done();
                exl.Dispose();
                exl = null;
            }
            catch (Exception err)
            {
                // Thread aborts are recognised by type name and pass without a message. Any other
                // error is shown.
                if (err.GetType().Name != "ThreadAbortException")
                {
                    // BeginInvoke runs MsgBox.Show on the main form's thread and does not wait for
                    // it, so the report method can end before the message appears.
                    GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, Form, string, Interfaces.IMsgBox.MsgBoxType>(MsgBox.Show), GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + err.Message, Interfaces.IMsgBox.MsgBoxType.Error);
                }
            }
            finally
            {
                // Reached with a non-null exl only when an exception came before exl = null, so
                // the unfinished workbook is closed.
                if (exl != null)
                {
                    exl.CloseIt();
                    exl.Dispose();
                }
            }
        }

        //##################################################################
        // 2_1_avia
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public void Report_2_1_avia(int god, int tip)
        {
            // tip = 0     - только по объектам, по которым есть данные
            // tip = 1     - по всем  объектам субъекта
            // действие:выводятся сведения  по проводимым мероприятиям  по обеспечению транспортной безопасности в разрезе ведомственной принадлежности объектов

            string where = "";
            string sName = "";
            string sTer = "";
            string sSub = "";
            string sOrg = "";
            string sAlo = "";
            string sCod = "";
            string sYear = "";
            string sPri_kpri = "";
            // First row of the 2_1 template. Each ownership group takes a heading row, one row per
            // object and a subtotal row.
            int row = 14;
            int no = 1;
            
            sYear = god.ToString();
            MyDataTable dt;
            // The territory and group queries run before the try block, so their exceptions go to
            // the caller instead of the message box. With no territory the method returns without
            // opening a template.
            MyDataTable dtTer =
                VDB.SQLExec(
                    "select id, name, cod " +
                    "from Ter " +
                    "where Ter.year = '" + sYear + "' and Ter. cod =" +
                    "(select cod " +
                    "from Ter WHERE id = '" + QuoteSql(SystemSet.SubjectCode) + "')");
            if (dtTer.Rows.Count == 0) { return; }
            sTer = dtTer.Rows[0].ItemArray[0].ToString();
            sSub = dtTer.Rows[0].ItemArray[1].ToString();
            sOrg = GetOrgName(sTer);
            where =
                "select distinct avia_2_1.pri_kpri, Prinad.name_god as name , Prinad.cod from avia_2_1 inner join Prinad on avia_2_1.pri_kpri = Prinad.id " +
                "where avia_2_1.nYear='" + sYear + "'  and Prinad.act=1  and avia_2_1.ter = '" + sTer + "' order by Prinad.cod";
            // Groups are the Prinad entries with act=1 that have avia_2_1 rows for this territory
            // and year, ordered by Prinad.cod.
            MyDataTable dta = VDB.SQLExec(where);
            EXL exl = null;
            // nSum holds the subtotals of columns K to N for the current group, and nTotSum holds
            // the same four sums over all groups.
            int[] nSum = new int[4];
            int[] nTotSum = new int[4];
            try
            {
                exl = new EXL(GlobSet.TemplPath + @"2_1_avia.xlt", true);
                // Group rows are expanded in blocks of 4 rows, with the group count minus one.
                if (dta.Rows.Count > 1)
                {
                    exl.Expand(row, 4, dta.Rows.Count - 1);
                }
                for (int ii = 0; ii < dta.Rows.Count; ii++)
                {
                    // The group heading is written to column A of its own row, and row then moves
                    // to the first object row.
                    sPri_kpri = dta.GC(ii, "pri_kpri").ToString(); ;
                    sName = dta.GC(ii, "name").ToString();
                    exl.Ins("A" + row, sName);
                    row++;
                    if (tip == 0)
                    {
                        where =
                            "select distinct avia_2_1.alo, ALO.sokr, ALO.cod from avia_2_1 inner join ALO on avia_2_1.alo = ALO.id " +
                            "where avia_2_1.pri_kpri = '" + sPri_kpri + "' and avia_2_1.ter = '" + sTer +
                            "' and avia_2_1.nYear = '" + sYear + "' order by ALO.sokr";
                    } else
                    {
                        where =
                            "select Alo.id as alo, Alo.sokr, Alo.cod from Alo " +
                            "where ALO.id_ter='" + sTer + "' and (not (substring(Alo.cod,5,2) = '00')) " +
                            " and (ALO.act=1) and (ALO.year='" + sYear + "') " +
                      "order by ALO.sokr ";
                    }
                    // Both queries name the object key alo, since tip 1 aliases Alo.id as alo.
                    // With tip 1 the list does not depend on the group, so each group prints the
                    // same objects.
                    MyDataTable dt1 = VDB.SQLExec(where);
                    if (dt1.Rows.Count > 1)
                    {
                       exl.Expand(row, 1, dt1.Rows.Count - 1);
                    }
                    for (int jj = 0; jj < dt1.Rows.Count; jj++)
                    {
                        sAlo = dt1.GC(jj, "alo").ToString();
                        sName = dt1.GC(jj, "sokr").ToString();
                        sCod = dt1.GC(jj, "cod").ToString();
                        where =
                            " select IFNULL(avia_2_1.nVsego,0) as nVsego, IFNULL(avia_2_1.nObn,0) as nObn, IFNULL(avia_2_1.nOsm,0) as nOsm, IFNULL(avia_2_1.nOtsAvia,0) as nOtsAvia, IFNULL(avia_2_1.nOtsPog,0) as nOtsPog, IFNULL(avia_2_1.nOtsProch,0) as nOtsProch, IFNULL(avia_2_1.nOtsNeobh,0) as nOtsNeobh, IFNULL(avia_2_1.nOther,0) as nOther, IFNULL(avia_2_1.nOpozd,0) as nOpozd, IFNULL(avia_2_1.nOhrVsego,0) as nOhrVsego, IFNULL(avia_2_1.nOhrBorba,0) as nOhrBorba, IFNULL(avia_2_1.nProchVsego,0) as nProchVsego, IFNULL(avia_2_1.nProchTrain,0) as nProchTrain, ALO.cod from avia_2_1 inner join ALO on avia_2_1.alo = ALO.id " +
                            " where avia_2_1.pri_kpri =  '" + sPri_kpri + "' and avia_2_1.ter = '" + sTer + "' and avia_2_1.alo = '" + sAlo + "'  and avia_2_1.nYear = '" + sYear + "' ";


                        MyDataTable dt2 = VDB.SQLExec(where);
                        // no is not reset between groups, so numbering continues across the whole
                        // sheet.
                        exl.Ins("A" + row, no);
                        exl.Ins("B" + row, sName);
                        exl.Ins("C" + row, sCod);
                        // Objects without avia_2_1 rows for this group keep only number, name and
                        // code, and they add nothing to the sums.
                        if (dt2.Rows.Count != 0)
                        {
                            nSum[0] += Convert.ToInt32(dt2.GC(0, "nOhrVsego"));
                            nSum[1] += Convert.ToInt32(dt2.GC(0, "nOhrBorba"));
                            nSum[2] += Convert.ToInt32(dt2.GC(0, "nProchVsego"));
                            nSum[3] += Convert.ToInt32(dt2.GC(0, "nProchTrain"));
                            nTotSum[0] += Convert.ToInt32(dt2.GC(0, "nOhrVsego"));
                            nTotSum[1] += Convert.ToInt32(dt2.GC(0, "nOhrBorba"));
                            nTotSum[2] += Convert.ToInt32(dt2.GC(0, "nProchVsego"));
                            nTotSum[3] += Convert.ToInt32(dt2.GC(0, "nProchTrain"));

                            // D to J are written as strings, while K to N are written as integers
                            // and also added to both sum arrays.
                            exl.Ins("D" + row, dt2.GC(0, "nVsego").ToString());
                            exl.Ins("E" + row, dt2.GC(0, "nObn").ToString());
                            exl.Ins("F" + row, dt2.GC(0, "nOsm").ToString());
                            exl.Ins("G" + row, dt2.GC(0, "nOtsAvia").ToString());
                            exl.Ins("H" + row, dt2.GC(0, "nOtsPog").ToString());
                            exl.Ins("I" + row, dt2.GC(0, "nOtsProch").ToString());
                            exl.Ins("J" + row, dt2.GC(0, "nOtsNeobh").ToString());
                            exl.Ins("K" + row, Convert.ToInt32(dt2.GC(0, "nOhrVsego")));
                            exl.Ins("L" + row, Convert.ToInt32(dt2.GC(0, "nOhrBorba")));
                            exl.Ins("M" + row, Convert.ToInt32(dt2.GC(0, "nProchVsego")));
                            exl.Ins("N" + row, Convert.ToInt32(dt2.GC(0, "nProchTrain")));
                        }
                        row++;
                        no++;
                    }

                    // After the rows are deleted, the same row index is reused for the group
                    // subtotals. For example, a group heading at 14 with objects at 15 and 16 puts
                    // the subtotals at 17, and the next group starts at 18.
                    exl.DeleteRow(row);

                    exl.Ins("K" + row, nSum[0]);
                    exl.Ins("L" + row, nSum[1]);
                    exl.Ins("M" + row, nSum[2]);
                    exl.Ins("N" + row, nSum[3]);
                    // The subtotals are cleared so that the next group starts its K to N sums from
                    // zero.
                    for (int k = 0; k < nSum.Length; k++)
                    {
                        nSum[k] = 0;
                    }
                    row++;
                }
                // One extra row is skipped after the last group's subtotal row, and the grand
                // totals go on the row after that.
                row++;
                exl.Ins("K" + row, nTotSum[0]);
                exl.Ins("L" + row, nTotSum[1]);
                exl.Ins("M" + row, nTotSum[2]);
                exl.Ins("N" + row, nTotSum[3]);
                exl.ActiveSheet = 1;
                exl.Ins("B2", sSub);
                exl.Ins("B4", sOrg);
                // The four underscores in A7 are replaced by the year with a space on each side.
                string s = exl.GetValue("A7");
                s = s.Replace("____", " " + sYear + " ");
                exl.Ins("A7", s);
                exl.Done();
                exl.Dispose();
                exl = null;
            }
            catch (Exception err)
            {
                // The same error handling as Report1_avia, covering only the work done after the
                // group query.
                if (err.GetType().Name != "ThreadAbortException")
                {
                    GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, Form, string, Interfaces.IMsgBox.MsgBoxType>(MsgBox.Show), GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + err.Message, Interfaces.IMsgBox.MsgBoxType.Error);
                }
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
    }
}
