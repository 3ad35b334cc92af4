/*
 * Fills a two-sheet Excel workbook, opened from the 8_avia template, with one year's avia_8
 * figures for one territory. QuoteSqlAvia8 escapes the id values that are pasted into the SQL
 * text. Report8_avia first finds the territory from SystemSet.SubjectCode. It then works through
 * nested groups: each Prinad entry that has avia_8 rows gets a header row, and each ALO under it
 * gets a two-row block on both sheets, plain values first and the Ass values below. Sheet 1 also
 * gets per-group and grand totals, built up in arrays shared by the loops. Errors go to the main
 * form as a message box, and the finally block closes the workbook if Done was never reached.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using DataBaseSQLite;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using Common.MsgBox;

using System.Xml.Serialization;
using Torsalin.Common;
using Common;
using Microsoft.VisualBasic;
using Sets;

namespace Reporting
{
    public partial class ReportHandlers
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. a'b
        /// becomes a''b. Convert.ToString turns null into an empty string, so a null id gives the
        /// literal ''.
        /// </summary>
        private static string QuoteSqlAvia8(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// tip 0 lists only ALO that have avia_8 rows for the group; any other value lists every
        /// active, non-"00" ALO of the territory, with blank rows where data is missing. year
        /// filters every query and also replaces the placeholder in the A9 title.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public void Report8_avia(int year, int tip)
        {
            string pri_kpri = "";
            string DOC_ID = "";
            string pName = "";
            string pCod = "";
            string nYear = "";
            string code = "";
            string alo = "";
            string Aloname = "";
            string tername = "";
            // row is the next sheet row to write and starts at 16, where the template's data area
            // begins. nn is the running number in column A and is never reset between groups, so
            // numbering continues through the whole report.
            int row = 16, nn = 1;
            // Per-group sums, cleared after each group's totals are written. int9 and int9Ass hold
            // 12 counters each, used in pairs that share one cell: 0/1 go to column I, 2/3 to J,
            // 4/5 to K, 6/7 to M, 8/9 to N, 10/11 to O. dbl9 holds the Gruz values for column L:
            // 0/1 plain, 2/3 Ass.
            int[] int9 = new int[12];
            int[] int9Ass = new int[12];
            double[] dbl9 = new double[4];
            double[] dbl9Full = new double[4];
            // Grand totals over all groups, never reset. Slots 0-11 mirror int9 and 12-23 mirror
            // int9Ass, in the same pair layout. dbl9Full mirrors dbl9.
            int[] int9Full = new int[24];
            DataBaseSQLite.MyDataTable dt0, dt1, dt2, dt4;
            Common.EXL objEXL = null;

            nYear = year.ToString();
            try
            {
                // The workbook is opened before any query runs, so a failing query still reaches
                // the finally block with a live objEXL.
                objEXL = new Common.EXL(GlobSet.TemplPath + "8_avia.xlt", true);
                objEXL.ActiveSheet = 1;
                // Selects the Ter rows for this year whose cod equals the cod of the Ter row with
                // id SubjectCode, and only the first match is used. With no match, the body is
                // skipped and the untouched template only goes through Done.
                dt0 = VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + nYear + "' " + "and Ter. cod = " + "(select cod from Ter WHERE id = '" + QuoteSqlAvia8(SystemSet.SubjectCode) + "')");
                if (dt0.Rows.Count != 0)
                {
                    // DOC_ID is this year's id for the territory and filters all later queries.
                    // code takes ItemArray[1], which is the name column of this query, and is
                    // written to B2 at the end.
                    DOC_ID = dt0.Rows[0].ItemArray[0].ToString();
                    code = dt0.Rows[0].ItemArray[1].ToString();
                    tername = this.GetOrgName(DOC_ID);
                    // The groups: distinct Prinad entries with act=1 that have avia_8 rows for
                    // this territory and year, captioned by name_god and ordered by Prinad.cod.
                    pCod = "select distinct avia_8.pri_kpri, Prinad.name_god as name, Prinad.cod " + "from avia_8 inner join Prinad on avia_8.pri_kpri = Prinad.id where avia_8.nYear='"
                     + nYear + "' " + " and Prinad.act=1 " + " and avia_8.ter = '" + QuoteSqlAvia8(DOC_ID) + "' " + "order by Prinad.cod";
                    dt1 = VDB.SQLExec(pCod);
                    // A group with one ALO takes 6 rows: header, a 2-row data block, a spacer and
                    // 2 total rows. That matches the 6 passed to Expand. The template is grown by
                    // count−1 group blocks on both sheets before any writing, so with 3 groups
                    // Expand adds 2 blocks.
                    if (dt1.Rows.Count > 1)
                    {
                        objEXL.ActiveSheet = 1;
                        objEXL.Expand(row, 6, dt1.Rows.Count - 1);
                        objEXL.ActiveSheet = 2;
                        objEXL.Expand(row, 6, dt1.Rows.Count - 1);
                    }
                    for (int i = 0; i < dt1.Rows.Count; i++)
                    {
                        // GC reads a cell of dt1 by row index and column name.
                        pri_kpri = dt1.GC(i, "pri_kpri").ToString();
                        pName = dt1.GC(i, "name").ToString();
                        objEXL.ActiveSheet = 1;
                        // The group caption goes to column A of the same row on both sheets,
                        // keeping the sheets row-aligned. row then advances once, past the header.
                        objEXL.Ins("A" + row.ToString(), pName);
                        objEXL.ActiveSheet = 2;
                        objEXL.Ins("A" + row.ToString(), pName);
                        row++;
                        // ALO that actually have avia_8 rows for this group, territory and year.
                        if (tip == 0)
                        {
                            pCod = "select distinct avia_8.alo, ALO.sokr " +
                                                 "from avia_8 inner join ALO on avia_8.alo = ALO.id " +
                                                 "where avia_8.pri_kpri = '" + QuoteSqlAvia8(pri_kpri) + "' " +
                                                 "and avia_8.ter = '" + QuoteSqlAvia8(DOC_ID) + "' " +
                                                 "and avia_8.nYear = '" + nYear + "' " +
                                                 "order by ALO.sokr";
                        }
                        else
                        {
                            // Every active ALO of the territory for the year, except codes whose
                            // characters 5-6 are '00' (SQL substring is 1-based). ALO without
                            // avia_8 data take the else branch below and get numbered but empty
                            // rows.
                            pCod = "select Alo.id as alo, Alo.sokr, Alo.cod from Alo " +
                                                              "where ALO.id_ter='" + QuoteSqlAvia8(DOC_ID) + "' " +
                                                              "and (not (substring(Alo.cod,5,2) = \'00\')) " +
                                                              " and (ALO.act=1) and (ALO.year='" + nYear + "') " +
                                                              "order by ALO.sokr";
                        }
                        dt2 = VDB.SQLExec(pCod);
                        // Each ALO takes a 2-row block, so the group is grown by m−1 blocks of 2
                        // rows. With 4 ALO that adds 3 blocks, 6 rows.
                        if (dt2.Rows.Count > 1)
                        {
                            objEXL.ActiveSheet = 1;
                            objEXL.Expand(row, 2, dt2.Rows.Count - 1);
                            objEXL.ActiveSheet = 2;
                            objEXL.Expand(row, 2, dt2.Rows.Count - 1);
                        }
                        // The ALO loop leaves row just past the last block, ready for the spacer
                        // and total rows.
                        for (int j = 0; j < dt2.Rows.Count; j++)
                        {
                            alo = dt2.GC(j, "alo").ToString();
                            Aloname = dt2.GC(j, "sokr").ToString();
                            // One row is expected per (pri_kpri, ter, alo, year), and only row 0
                            // of the result is read. IFNULL turns NULLs into 0, so the Convert
                            // calls below get numbers rather than DBNull, which Convert.ToInt32
                            // would reject.
                            pCod = " select avia_8.alo "
                             + ",  IFNULL(avia_8.nPps,0) as nPps "
                             + ", IFNULL(avia_8.nDps,0) as nDps "
                             + ", IFNULL(avia_8.nPrAll,0) as nPrAll "
                             + ", IFNULL(avia_8.nPrAllAss,0) as nPrAllAss "
                             + ", IFNULL(avia_8.nPrProizv,0) as nPrProizv "
                             + ", IFNULL(avia_8.nPrProizvAss,0) as nPrProizvAss "
                             + ", IFNULL(avia_8.nSpAll,0) as nSpAll "
                             + ", IFNULL(avia_8.nSpAllAss,0) as nSpAllAss "
                             + ", IFNULL(avia_8.nSpProizv,0) as nSpProizv "
                             + ", IFNULL(avia_8.nSpProizvAss,0) as nSpProizvAss "
                             + ", IFNULL(avia_8.nPpkVs,0) as nPpkVs "
                             + ", IFNULL(avia_8.nPpkVsAss,0) as nPpkVsAss "
                             + ", IFNULL(avia_8.nPpkTr,0) as nPpkTr "
                             + ", IFNULL(avia_8.nPpkTrAss,0) as nPpkTrAss "
                             + ", IFNULL(avia_8.nOhrVs,0) as nOhrVs "
                             + ", IFNULL(avia_8.nOhrVsAss,0) as nOhrVsAss "
                             + ", IFNULL(avia_8.nOhrTr,0) as nOhrTr "
                             + ", IFNULL(avia_8.nOhrTrAss,0) as nOhrTrAss "
                             + ", IFNULL(avia_8.nPrivlTr,0) as nPrivlTr "
                             + ", IFNULL(avia_8.nPrivlTrAss,0) as nPrivlTrAss "
                             + ", IFNULL(avia_8.nPrivlVs,0) as nPrivlVs "
                             + ", IFNULL(avia_8.nPrivlVsAss,0) as nPrivlVsAss "
                             + ", IFNULL(avia_8.nGruzVs,0) as nGruzVs "
                             + ", IFNULL(avia_8.nGruzVsAss,0) as nGruzVsAss "
                             + ", IFNULL(avia_8.nGruzTr,0) as nGruzTr "
                             + ", IFNULL(avia_8.nGruzTrAss,0) as nGruzTrAss "
                             + ", IFNULL(avia_8.nMvysTo1,0) as nMvysTo1 "
                             + ", IFNULL(avia_8.nMvysTo1Ass,0) as nMvysTo1Ass "
                             + ", IFNULL(avia_8.nNaspTo1,0) as nNaspTo1 "
                             + ", IFNULL(avia_8.nNaspTo1Ass,0) as nNaspTo1Ass "
                             + ", IFNULL(avia_8.nMvysFrom1,0) as nMvysFrom1 "
                             + ", IFNULL(avia_8.nMvysFrom1Ass,0) as nMvysFrom1Ass "
                             + ", IFNULL(avia_8.nNaspFrom1,0) as nNaspFrom1 "
                             + ", IFNULL(avia_8.nNaspFrom1Ass,0) as nNaspFrom1Ass "
                             + ", IFNULL(avia_8.nMvysFrom5,0) as nMvysFrom5 "
                             + ", IFNULL(avia_8.nMvysFrom5Ass,0) as nMvysFrom5Ass "
                             + ", IFNULL(avia_8.nNaspFrom5,0) as nNaspFrom5 "
                             + ", IFNULL(avia_8.nNaspFrom5Ass,0) as nNaspFrom5Ass "
                             + ", IFNULL(avia_8.nKolThis,0) as nKolThis "
                             + ", IFNULL(avia_8.nKolThisAss,0) as nKolThisAss "
                             + ", IFNULL(avia_8.nPlThis,0) as nPlThis "
                             + ", IFNULL(avia_8.nPlThisAss,0) as nPlThisAss "
                             + ", IFNULL(avia_8.nKolNext,0) as nKolNext "
                             + ", IFNULL(avia_8.nKolNextAss,0) as nKolNextAss "
                             + ", IFNULL(avia_8.nPlNext,0) as nPlNext "
                             + ", IFNULL(avia_8.nPlNextAss,0) as nPlNextAss "
                             + ", IFNULL(avia_8.nKolThird,0) as nKolThird "
                             + ", IFNULL(avia_8.nKolThirdAss,0) as nKolThirdAss "
                             + ", IFNULL(avia_8.nPlThird,0) as nPlThird "
                             + ", IFNULL(avia_8.nPlThirdAss,0) as nPlThirdAss "
                             + ", IFNULL(avia_8.nRab1,0) as nRab1 "
                             + ", IFNULL(avia_8.nRab1Ass,0) as nRab1Ass "
                             + ", IFNULL(avia_8.nRab3,0) as nRab3 "
                             + ", IFNULL(avia_8.nRab3Ass,0) as nRab3Ass "
                             + ", IFNULL(avia_8.nRab7,0) as nRab7 "
                             + ", IFNULL(avia_8.nRab7Ass,0) as nRab7Ass "
                             + ", IFNULL(avia_8.nRab12,0) as nRab12 "
                             + ", IFNULL(avia_8.nRab12Ass,0) as nRab12Ass "
                             + ", IFNULL(avia_8.nRab30,0) as nRab30 "
                             + ", IFNULL(avia_8.nRab30Ass,0) as nRab30Ass "
                             + "from avia_8 " +
                             " where avia_8.pri_kpri = '" + QuoteSqlAvia8(pri_kpri) + "' " +
                             " and avia_8.ter = '" + QuoteSqlAvia8(DOC_ID) + "' " +
                             " and avia_8.alo = '" + QuoteSqlAvia8(alo) + "' " +
                             " and avia_8.nYear = '" + nYear + "'";
                            // An empty result means this ALO has no figures for the group and
                            // leads to the blank-block branch.
                            dt4 = VDB.SQLExec(pCod);
                            if (dt4.Rows.Count != 0)
                            {
                                // Each counter is added to both the group sum and the grand sum
                                // before the cells are written, using the pair layout described at
                                // the array declarations.
                                int9[0] += Convert.ToInt32(dt4.GC(0, "nPpkVs"));
                                int9[1] += Convert.ToInt32(dt4.GC(0, "nPpkTr"));
                                int9[2] += Convert.ToInt32(dt4.GC(0, "nOhrVs"));
                                int9[3] += Convert.ToInt32(dt4.GC(0, "nOhrTr"));
                                int9[4] += Convert.ToInt32(dt4.GC(0, "nPrivlVs"));
                                int9[5] += Convert.ToInt32(dt4.GC(0, "nPrivlTr"));
                                int9[6] += Convert.ToInt32(dt4.GC(0, "nMvysTo1"));
                                int9[7] += Convert.ToInt32(dt4.GC(0, "nNaspTo1"));
                                int9[8] += Convert.ToInt32(dt4.GC(0, "nMvysFrom1"));
                                int9[9] += Convert.ToInt32(dt4.GC(0, "nNaspFrom1"));
                                int9[10] += Convert.ToInt32(dt4.GC(0, "nMvysFrom5"));
                                int9[11] += Convert.ToInt32(dt4.GC(0, "nNaspFrom5"));
                                int9Ass[0] += Convert.ToInt32(dt4.GC(0, "nPpkVsAss"));
                                int9Ass[1] += Convert.ToInt32(dt4.GC(0, "nPpkTrAss"));
                                int9Ass[2] += Convert.ToInt32(dt4.GC(0, "nOhrVsAss"));
                                int9Ass[3] += Convert.ToInt32(dt4.GC(0, "nOhrTrAss"));
                                int9Ass[4] += Convert.ToInt32(dt4.GC(0, "nPrivlVsAss"));
                                int9Ass[5] += Convert.ToInt32(dt4.GC(0, "nPrivlTrAss"));
                                int9Ass[6] += Convert.ToInt32(dt4.GC(0, "nMvysTo1Ass"));
                                int9Ass[7] += Convert.ToInt32(dt4.GC(0, "nNaspTo1Ass"));
                                int9Ass[8] += Convert.ToInt32(dt4.GC(0, "nMvysFrom1Ass"));
                                int9Ass[9] += Convert.ToInt32(dt4.GC(0, "nNaspFrom1Ass"));
                                int9Ass[10] += Convert.ToInt32(dt4.GC(0, "nMvysFrom5Ass"));
                                int9Ass[11] += Convert.ToInt32(dt4.GC(0, "nNaspFrom5Ass"));
                                // The same values again, into the grand-total array. Ass values
                                // start at offset 12, e.g. nPpkVsAss goes to slot 12 where nPpkVs
                                // went to slot 0.
                                int9Full[0] += Convert.ToInt32(dt4.GC(0, "nPpkVs"));
                                int9Full[1] += Convert.ToInt32(dt4.GC(0, "nPpkTr"));
                                int9Full[2] += Convert.ToInt32(dt4.GC(0, "nOhrVs"));
                                int9Full[3] += Convert.ToInt32(dt4.GC(0, "nOhrTr"));
                                int9Full[4] += Convert.ToInt32(dt4.GC(0, "nPrivlVs"));
                                int9Full[5] += Convert.ToInt32(dt4.GC(0, "nPrivlTr"));
                                int9Full[6] += Convert.ToInt32(dt4.GC(0, "nMvysTo1"));
                                int9Full[7] += Convert.ToInt32(dt4.GC(0, "nNaspTo1"));
                                int9Full[8] += Convert.ToInt32(dt4.GC(0, "nMvysFrom1"));
                                int9Full[9] += Convert.ToInt32(dt4.GC(0, "nNaspFrom1"));
                                int9Full[10] += Convert.ToInt32(dt4.GC(0, "nMvysFrom5"));
                                int9Full[11] += Convert.ToInt32(dt4.GC(0, "nNaspFrom5"));
                                int9Full[12] += Convert.ToInt32(dt4.GC(0, "nPpkVsAss"));
                                int9Full[13] += Convert.ToInt32(dt4.GC(0, "nPpkTrAss"));
                                int9Full[14] += Convert.ToInt32(dt4.GC(0, "nOhrVsAss"));
                                int9Full[15] += Convert.ToInt32(dt4.GC(0, "nOhrTrAss"));
                                int9Full[16] += Convert.ToInt32(dt4.GC(0, "nPrivlVsAss"));
                                int9Full[17] += Convert.ToInt32(dt4.GC(0, "nPrivlTrAss"));
                                int9Full[18] += Convert.ToInt32(dt4.GC(0, "nMvysTo1Ass"));
                                int9Full[19] += Convert.ToInt32(dt4.GC(0, "nNaspTo1Ass"));
                                int9Full[20] += Convert.ToInt32(dt4.GC(0, "nMvysFrom1Ass"));
                                int9Full[21] += Convert.ToInt32(dt4.GC(0, "nNaspFrom1Ass"));
                                int9Full[22] += Convert.ToInt32(dt4.GC(0, "nMvysFrom5Ass"));
                                int9Full[23] += Convert.ToInt32(dt4.GC(0, "nNaspFrom5Ass"));
                                // The Gruz values are doubles and are summed apart from the
                                // integer counters. They are rounded only when printed.
                                dbl9[0] += Convert.ToDouble(dt4.GC(0, "nGruzVs"));
                                dbl9[1] += Convert.ToDouble(dt4.GC(0, "nGruzTr"));
                                dbl9[2] += Convert.ToDouble(dt4.GC(0, "nGruzVsAss"));
                                dbl9[3] += Convert.ToDouble(dt4.GC(0, "nGruzTrAss"));
                                dbl9Full[0] += Convert.ToDouble(dt4.GC(0, "nGruzVs"));
                                dbl9Full[1] += Convert.ToDouble(dt4.GC(0, "nGruzTr"));
                                dbl9Full[2] += Convert.ToDouble(dt4.GC(0, "nGruzVsAss"));
                                dbl9Full[3] += Convert.ToDouble(dt4.GC(0, "nGruzTrAss"));

                                // The first line of the block, on sheet 1: number and ALO name in
                                // A/B, single counts in C-H, and "a / b" pairs in I-O.
                                objEXL.ActiveSheet = 1;
                                objEXL.Ins("A" + row.ToString(), nn);
                                objEXL.Ins("B" + row.ToString(), Aloname);
                                objEXL.Ins("C" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nPps")));
                                objEXL.Ins("D" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nDps")));
                                objEXL.Ins("E" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nPrAll")));
                                objEXL.Ins("F" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nPrProizv")));
                                objEXL.Ins("G" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nSpAll")));
                                objEXL.Ins("H" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nSpProizv")));
                                // Pair cells are text built from the raw values, e.g. 5 and 3 give
                                // "5 / 3", so Excel treats them as text, not numbers.
                                objEXL.Ins("I" + row.ToString(), dt4.GC(0, "nPpkVs").ToString() + " / " +
                                dt4.GC(0, "nPpkTr").ToString());
                                objEXL.Ins("J" + row.ToString(), dt4.GC(0, "nOhrVs").ToString() + " / " +
                                dt4.GC(0, "nOhrTr").ToString());
                                objEXL.Ins("K" + row.ToString(), dt4.GC(0, "nPrivlVs").ToString() + " / " +
                                dt4.GC(0, "nPrivlTr").ToString());
                                // Rounded to one decimal with Math.Round's default to-even
                                // midpoint rule, e.g. 12.34 gives 12.3. ToString uses the current
                                // culture, so the decimal separator may be a comma.
                                objEXL.Ins("L" + row.ToString(), Math.Round(Convert.ToDouble(dt4.GC(0, "nGruzVs")), 1).ToString()
                                + " / " + Math.Round(Convert.ToDouble(dt4.GC(0, "nGruzTr")), 1).ToString());
                                objEXL.Ins("M" + row.ToString(), dt4.GC(0, "nMvysTo1").ToString() + " / " +
                                dt4.GC(0, "nNaspTo1").ToString());
                                objEXL.Ins("N" + row.ToString(), dt4.GC(0, "nMvysFrom1").ToString() + " / " +
                                dt4.GC(0, "nNaspFrom1").ToString());
                                objEXL.Ins("O" + row.ToString(), dt4.GC(0, "nMvysFrom5").ToString() + " / " +
                                dt4.GC(0, "nNaspFrom5").ToString());
                                // Sheet 2 uses the same row: counts in C, E and G, D/F/H written
                                // as doubles, then the Rab values in I-M.
                                objEXL.ActiveSheet = 2;
                                objEXL.Ins("A" + row.ToString(), nn);
                                objEXL.Ins("B" + row.ToString(), Aloname);
                                objEXL.Ins("C" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nKolThis")));
                                objEXL.Ins("D" + row.ToString(), Convert.ToDouble(dt4.GC(0, "nPlThis")));
                                objEXL.Ins("E" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nKolNext")));
                                objEXL.Ins("F" + row.ToString(), Convert.ToDouble(dt4.GC(0, "nPlNext")));
                                objEXL.Ins("G" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nKolThird")));
                                objEXL.Ins("H" + row.ToString(), Convert.ToDouble(dt4.GC(0, "nPlThird")));
                                objEXL.Ins("I" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nRab1")));
                                objEXL.Ins("J" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nRab3")));
                                objEXL.Ins("K" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nRab7")));
                                objEXL.Ins("L" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nRab12")));
                                objEXL.Ins("M" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nRab30")));

                                // The second line of the block holds the Ass counterparts in the
                                // same columns. A and B stay empty, so the number and name above
                                // cover both lines. nPps and nDps have no Ass pair, so C and D on
                                // sheet 1 stay blank here.
                                row++;
                                objEXL.ActiveSheet = 1;
                                objEXL.Ins("E" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nPrAllAss")));
                                objEXL.Ins("F" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nPrProizvAss")));
                                objEXL.Ins("G" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nSpAllAss")));
                                objEXL.Ins("H" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nSpProizvAss")));
                                objEXL.Ins("I" + row.ToString(), dt4.GC(0, "nPpkVsAss").ToString()
                                + " / " + dt4.GC(0, "nPpkTrAss").ToString());
                                objEXL.Ins("J" + row.ToString(), dt4.GC(0, "nOhrVsAss").ToString()
                                + " / " + dt4.GC(0, "nOhrTrAss").ToString());
                                objEXL.Ins("K" + row.ToString(), dt4.GC(0, "nPrivlVsAss").ToString()
                                + " / " + dt4.GC(0, "nPrivlTrAss").ToString());
                                objEXL.Ins("L" + row.ToString(), Math.Round(Convert.ToDouble(dt4.GC(0, "nGruzVsAss")), 1).ToString()
                                + " / " + Math.Round(Convert.ToDouble(dt4.GC(0, "nGruzTrAss")), 1).ToString());
                                objEXL.Ins("M" + row.ToString(), dt4.GC(0, "nMvysTo1Ass").ToString()
                                + " / " + dt4.GC(0, "nNaspTo1Ass").ToString());
                                objEXL.Ins("N" + row.ToString(), dt4.GC(0, "nMvysFrom1Ass").ToString()
                                + " / " + dt4.GC(0, "nNaspFrom1Ass").ToString());
                                objEXL.Ins("O" + row.ToString(), dt4.GC(0, "nMvysFrom5Ass").ToString()
                                + " / " + dt4.GC(0, "nNaspFrom5Ass").ToString());
                                objEXL.ActiveSheet = 2;
                                objEXL.Ins("C" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nKolThisAss")));
                                objEXL.Ins("D" + row.ToString(), Convert.ToDouble(dt4.GC(0, "nPlThisAss")));
                                objEXL.Ins("E" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nKolNextAss")));
                                objEXL.Ins("F" + row.ToString(), Convert.ToDouble(dt4.GC(0, "nPlNextAss")));
                                objEXL.Ins("G" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nKolThirdAss")));
                                objEXL.Ins("H" + row.ToString(), Convert.ToDouble(dt4.GC(0, "nPlThirdAss")));
                                objEXL.Ins("I" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nRab1Ass")));
                                objEXL.Ins("J" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nRab3Ass")));
                                objEXL.Ins("K" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nRab7Ass")));
                                objEXL.Ins("L" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nRab12Ass")));
                                objEXL.Ins("M" + row.ToString(), Convert.ToInt32(dt4.GC(0, "nRab30Ass")));

                                // Both lines of the block are written, so row has moved 2 in total
                                // and the next ALO starts at a fresh block.
                                row++;
                                nn++;
                            }
                            else
                            {
                                // No avia_8 row for this ALO: only its number and name are written
                                // on both sheets. row += 2 keeps the 2-row block shape that Expand
                                // reserved, so later ALO stay aligned, and the sums stay
                                // unchanged.
                                objEXL.ActiveSheet = 1;
                                objEXL.Ins("A" + row.ToString(), nn);
                                objEXL.Ins("B" + row.ToString(), Aloname);
                                objEXL.ActiveSheet = 2;
                                objEXL.Ins("A" + row.ToString(), nn);
                                objEXL.Ins("B" + row.ToString(), Aloname);
                                row += 2;
                                nn++;
                            }
                        }
                        // Group totals go on sheet 1 only, after skipping one spacer row: plain
                        // sums first, then Ass sums on the next row. Example: header at 16, one
                        // ALO at 17-18, spacer 19, totals at 20 and 21, next group header at 22.
                        objEXL.ActiveSheet = 1;
                        row++;
                        objEXL.Ins("I" + row.ToString(), int9[0].ToString() + " / " + int9[1].ToString());
                        objEXL.Ins("J" + row.ToString(), int9[2].ToString() + " / " + int9[3].ToString());
                        objEXL.Ins("K" + row.ToString(), int9[4].ToString() + " / " + int9[5].ToString());
                        objEXL.Ins("L" + row.ToString(), Math.Round(dbl9[0], 1).ToString() + " / " +
                                    Math.Round(dbl9[1], 1).ToString());
                        objEXL.Ins("M" + row.ToString(), int9[6].ToString() + " / " + int9[7].ToString());
                        objEXL.Ins("N" + row.ToString(), int9[8].ToString() + " / " + int9[9].ToString());
                        objEXL.Ins("O" + row.ToString(), int9[10].ToString() + " / " + int9[11].ToString());
                        row++;
                        objEXL.Ins("I" + row.ToString(), int9Ass[0].ToString() + " / " + int9Ass[1].ToString());
                        objEXL.Ins("J" + row.ToString(), int9Ass[2].ToString() + " / " + int9Ass[3].ToString());
                        objEXL.Ins("K" + row.ToString(), int9Ass[4].ToString() + " / " + int9Ass[5].ToString());
                        objEXL.Ins("L" + row.ToString(), Math.Round(dbl9[2], 1).ToString() +
                                    " / " + Math.Round(dbl9[3], 1).ToString());
                        objEXL.Ins("M" + row.ToString(), int9Ass[6].ToString() + " / " + int9Ass[7].ToString());
                        objEXL.Ins("N" + row.ToString(), int9Ass[8].ToString() + " / " + int9Ass[9].ToString());
                        objEXL.Ins("O" + row.ToString(), int9Ass[10].ToString() + " / " + int9Ass[11].ToString());
                        row++;
                        // The group sums are zeroed so the next group starts clean. int9 and
                        // int9Ass have the same length, so one loop clears both. The Full arrays
                        // keep accumulating.
                        for (int k = 0; k < int9.Length; k++)
                        {
                            int9[k] = 0;
                            int9Ass[k] = 0;
                        }
                        for (int k = 0; k < dbl9.Length; k++)
                        {
                            dbl9[k] = 0;
                        }
                    }

                    // Grand totals skip one more row and fill two rows on sheet 1. After the
                    // one-group example above, row 22 stays empty and the totals land on 23 and
                    // 24. With no groups at all, row 16 is skipped and zeros land on 17 and 18.
                    row++; objEXL.ActiveSheet = 1;
                    objEXL.Ins("I" + row.ToString(), int9Full[0].ToString() + " / " + int9Full[1].ToString());
                    objEXL.Ins("J" + row.ToString(), int9Full[2].ToString() + " / " + int9Full[3].ToString());
                    objEXL.Ins("K" + row.ToString(), int9Full[4].ToString() + " / " + int9Full[5].ToString());
                    objEXL.Ins("L" + row.ToString(), Math.Round(dbl9Full[0], 1).ToString() + " / " +
                                    Math.Round(dbl9Full[1], 1).ToString());
                    objEXL.Ins("M" + row.ToString(), int9Full[6].ToString() + " / " + int9Full[7].ToString());
                    objEXL.Ins("N" + row.ToString(), int9Full[8].ToString() + " / " + int9Full[9].ToString());
                    objEXL.Ins("O" + row.ToString(), int9Full[10].ToString() + " / " + int9Full[11].ToString());

                    row++;
                    // The Ass half of the grand totals, slots 12-23 and dbl9Full 2/3, in the same
                    // column order as the row above.
                    objEXL.Ins("I" + row.ToString(), int9Full[12].ToString() + " / " + int9Full[13].ToString());
                    objEXL.Ins("J" + row.ToString(), int9Full[14].ToString() + " / " + int9Full[15].ToString());
                    objEXL.Ins("K" + row.ToString(), int9Full[16].ToString() + " / " + int9Full[17].ToString());
                    objEXL.Ins("L" + row.ToString(), Math.Round(dbl9Full[2], 1).ToString() + " / " +
                                    Math.Round(dbl9Full[3], 1).ToString());
                    objEXL.Ins("M" + row.ToString(), int9Full[18].ToString() + " / " + int9Full[19].ToString());
                    objEXL.Ins("N" + row.ToString(), int9Full[20].ToString() + " / " + int9Full[21].ToString());
                    objEXL.Ins("O" + row.ToString(), int9Full[22].ToString() + " / " + int9Full[23].ToString());
                    // Header cells are filled on both sheets after the body. B2 gets code, B4 gets
                    // the name from GetOrgName.
                    objEXL.Ins("B2", code);
                    objEXL.Ins("B4", tername);
                    // The template's A9 title is read back and its "____" placeholder is replaced
                    // by nYear with a space on each side. A title without the placeholder is
                    // written back unchanged.
                    pName = objEXL.GetValue("A9");
                    pName = pName.Replace("____", " " + nYear + " ");
                    objEXL.Ins("A9", pName);
                    objEXL.ActiveSheet = 2;
                    objEXL.Ins("B2", code);
                    objEXL.Ins("B4", tername);
                    pName = objEXL.GetValue("A9");
                    pName = pName.Replace("____", " " + nYear + " ");
                    objEXL.Ins("A9", pName);
                }
                // Normal end: Done finishes the workbook, then Dispose. Setting objEXL to null
                // stops the finally block from closing it a second time.
                objEXL.Done();
                objEXL.Dispose();
                objEXL = null;
            }
            catch (Exception e)
            {
                // ThreadAbortException is detected by type name, so an aborted report thread ends
                // silently. Other errors are posted to the main form through BeginInvoke, so this
                // thread does not wait for the user to close the message box.
                if (e.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, Form, String, IMsgBox.MsgBoxType>(MsgBox.Show),
 new object[] { GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + e.Message, IMsgBox.MsgBoxType.OKOnly });
            }
            finally
            {
                // objEXL is non-null here only when an exception came after the workbook was
                // opened. CloseIt is used instead of Done, so the partly filled workbook is closed
                // rather than finished.
                if (objEXL != null)
                {
                    objEXL.CloseIt();
                    objEXL.Dispose();
                }
            }
        }
    }
}
