/*
 * Builds a two-sheet Excel report from the avia_7 table for one year and one territory, starting
 * from the 7_avia.xlt template. It finds the territory row, then lists the Prinad groups that have
 * avia_7 rows there, and for each group lists its Alo units. For each unit it writes one data row,
 * and for groups whose cod is 1 a second row of the Ass columns. Sheet 1 gets the nKol1–nKol9
 * counts and sheet 2 gets the count/Pl pairs. The row cursor codAlo is shared by both sheets, so
 * every Expand, Ins and DeleteRow is repeated on sheet 1 and sheet 2 to keep their layouts in
 * step. Failures end in an error message box, and the finally block closes the workbook if it is
 * still open.
 */
using Common.MsgBox;
using DataBaseSQLite;
using Torsalin.Common;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using Sets;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using MyDataTable = DataBaseSQLite.MyDataTable;

namespace Reporting
{
    public partial class ReportHandlers
    {
        /// <summary>
        /// Fills the report for the given year; tip chooses the unit list, with 0 taking only units
        /// that have avia_7 rows for the group and any other value taking every active Alo unit of
        /// the territory for that year.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public void Report7_avia(int year, int tip)
        {
            // Stays empty unless the territory lookup returns a row, and is doubled-quote escaped
            // in every query that uses it.
            string ter = "";
            string sub;
            string kprp;
            string alo;
            string nYear;
            string text = "";
            string q;
            string nameAlo;

            // Row cursor into the template, starting at row 15; each written, skipped or deleted
            // row moves it, and both sheets use it.
            int codAlo = 15;
            // Running number written in column B for units inside one group, reset to 1 after each
            // group.
            int numb = 1;
            // Holds the current group's cod; only the value 1 keeps a second row of Ass figures
            // per unit, any other value removes that row.
            int nFlagArt = 0;

            nYear = year.ToString();

            Common.EXL exl = null;

            try
            {
                // Assigned inside the try so that the finally block can close the workbook even
                // when a later query or cell write throws.
                exl = new Common.EXL(GlobSet.TemplPath + "7_avia.xlt", true);
                // Picks the Ter row for the year whose cod matches the cod of the Ter row with id
                // SystemSet.SubjectCode; a null code becomes an empty string, and nYear comes from
                // an int so it needs no escaping.
                MyDataTable EditOrg = VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + nYear + "' and Ter. cod = " +
                                                  "(select cod from Ter WHERE id = '" + (SystemSet.SubjectCode ?? "").Replace("'", "''") + "')");
                // With no territory row nothing is written, but the workbook is still finished and
                // disposed below.
                if (EditOrg.Rows.Count != 0)
                {
                    // Column 0 is the Ter id used to filter avia_7 and Alo, and column 1 is the
                    // name written into C2 on both sheets.
                    ter = EditOrg.Rows[0].ItemArray[0].ToString();
                    sub = EditOrg.Rows[0].ItemArray[1].ToString();
                    text = GetOrgName(ter);

                    // Distinct groups having avia_7 rows for this territory and year, limited to
                    // Prinad.act = 1 and ordered by Prinad.cod, which also drives nFlagArt.
                    q = "select distinct avia_7.pri_kpri, Prinad.name_god as name, Prinad.cod from avia_7 inner join Prinad on avia_7.pri_kpri = Prinad.id " +
                        "where avia_7.nYear='" + nYear + "'  and Prinad.act=1  and avia_7.ter = '" + ter.Replace("'", "''") + "' order by Prinad.cod";

                    MyDataTable OrgTable = VDB.SQLExec(q);

                    // The template holds room for one group, so only extra groups need expansion;
                    // for example, 3 groups give Expand(15, 6, 2) on each sheet.
                    if (OrgTable.Rows.Count > 1)
                    {
                        exl.ActiveSheet = 1;
                        exl.Expand(codAlo, 6, OrgTable.Rows.Count - 1);
                        exl.ActiveSheet = 2;
                        exl.Expand(codAlo, 6, OrgTable.Rows.Count - 1);
                    }

                    if (OrgTable.Rows.Count != 0)
                    {
                        for (int i = 0; i < OrgTable.Rows.Count; i++)
                        {
                            kprp = OrgTable.GC(i, "pri_kpri").ToString();
                            nameAlo = OrgTable.GC(i, "name").ToString();
                            // Convert.ToInt32 throws on a null or non-numeric cod, which ends the
                            // report through the catch block.
                            nFlagArt = System.Convert.ToInt32(OrgTable.GC(i, "cod"));

                            exl.ActiveSheet = 1;
                            // The group name heads the group block in column B on both sheets, and
                            // the cursor then moves to the first unit row.
                            exl.Ins("B" + codAlo, nameAlo);
                            exl.ActiveSheet = 2;
                            exl.Ins("B" + codAlo, nameAlo);

                            codAlo = codAlo + 1;

                            // With tip other than 0, units come from Alo itself, whose cod must
                            // not have "00" in characters 5–6; such units may have no avia_7 row
                            // and are handled by the empty branch below.
                            if (tip == 0)
                            {
                                q = "select distinct avia_7.alo, ALO.sokr from avia_7 inner join ALO on avia_7.alo = ALO.id " +
                                    "where avia_7.pri_kpri = '" + kprp.Replace("'", "''") + "' and avia_7.ter = '" + ter.Replace("'", "''") + "' and avia_7.nYear = '" + nYear + "' order by ALO.sokr";
                            }
                            else
                            {
                                q = "select Alo.id as alo, Alo.sokr, Alo.cod from Alo where ALO.id_ter='" + ter.Replace("'", "''") + "' and (not (substring(Alo.cod,5,2) = '00'))  and (ALO.act=1) " +
                                    "and (ALO.year='" + nYear + "') order by ALO.sokr";
                            }

                            MyDataTable AloTable = VDB.SQLExec(q);

                            // Same expansion as for groups, applied at the first unit row with 2
                            // and the count of extra units; a single unit uses the template rows
                            // as they are.
                            if (AloTable.Rows.Count > 1)
                            {
                                exl.ActiveSheet = 1;
                                exl.Expand(codAlo, 2, AloTable.Rows.Count - 1);
                                exl.ActiveSheet = 2;
                                exl.Expand(codAlo, 2, AloTable.Rows.Count - 1);
                            }

                            for (int j = 0; j < AloTable.Rows.Count; j++)
                            {
                                alo = AloTable.GC(j, "alo").ToString();
                                nameAlo = AloTable.GC(j, "sokr").ToString();
                                // Every column is wrapped in IFNULL(…, 0), so the Convert calls
                                // below never see a database null; only the first returned row is
                                // read.
                                q = " select IFNULL(avia_7.nKolTill1,0) as nKol1, IFNULL(avia_7.nKolTill1Ass,0) as nKol1Ass, IFNULL(avia_7.nKolFrom1,0) as nKol2, " +
                                    "IFNULL(avia_7.nKolFrom1Ass,0) as nKol2Ass, IFNULL(avia_7.nKolFrom5,0) as nKol3, IFNULL(avia_7.nKolFrom5Ass,0) as nKol3Ass, " +
                                    "IFNULL(avia_7.nKolFrom10,0) as nKol4, IFNULL(avia_7.nKolFrom10Ass,0) as nKol4Ass, IFNULL(avia_7.nKolFrom25,0) as nKol5, " +
                                    "IFNULL(avia_7.nKolFrom25Ass,0) as nKol5Ass, IFNULL(avia_7.nKolFrom50,0) as nKol6, IFNULL(avia_7.nKolFrom50Ass,0) as nKol6Ass, " +
                                    "IFNULL(avia_7.nKolFrom200,0) as nKol7, IFNULL(avia_7.nKolFrom200Ass,0) as nKol7Ass, IFNULL(avia_7.nKolFrom1000,0) as nKol8, " +
                                    "IFNULL(avia_7.nKolFrom1000Ass,0) as nKol8Ass, IFNULL(avia_7.nKolOver10000,0) as nKol9, IFNULL(avia_7.nKolOver10000Ass,0) as nKol9Ass, " +
                                    "IFNULL(avia_7.nKolThis,0) as nKolThis,  IFNULL(avia_7.nKolThisAss,0) as nKolThisAss, IFNULL(avia_7.nPlThis,0) as nPlThis, " +
                                    "IFNULL(avia_7.nPlThisAss,0) as nPlThisAss, IFNULL(avia_7.nKolNext,0) as nKolNext, IFNULL(avia_7.nKolNextAss,0) as nKolNextAss, " +
                                    "IFNULL(avia_7.nPlNext,0) as nPlNext, IFNULL(avia_7.nPlNextAss,0) as nPlNextAss, IFNULL(avia_7.nKolAfter2,0) as nKolAfter2, " +
                                    "IFNULL(avia_7.nKolAfter2Ass,0) as nKolAfter2Ass, IFNULL(avia_7.nPlAfter2,0) as nPlAfter2, IFNULL(avia_7.nPlAfter2Ass,0) as nPlAfter2Ass, " +
                                    "IFNULL(avia_7.nKolAfter3,0) as nKolAfter3, IFNULL(avia_7.nKolAfter3Ass,0) as nKolAfter3Ass, IFNULL(avia_7.nPlAfter3,0) as nPlAfter3, " +
                                    "IFNULL(avia_7.nPlAfter3Ass,0) as nPlAfter3Ass, IFNULL(avia_7.nKolAfter6,0) as nKolAfter6, IFNULL(avia_7.nKolAfter6Ass,0) as nKolAfter6Ass, IFNULL(avia_7.nPlAfter6,0) as nPlAfter6, IFNULL(avia_7.nPlAfter6Ass,0) as nPlAfter6Ass, " +
                                    "IFNULL(avia_7.nKolOver10,0) as nKolOver10, IFNULL(avia_7.nKolOver10Ass,0) as nKolOver10Ass, IFNULL(avia_7.nPlOver10,0) as nPlOver10, " +
                                    "IFNULL(avia_7.nPlOver10Ass,0) as nPlOver10Ass from avia_7 inner join ALO on avia_7.alo = ALO.id  where avia_7.pri_kpri = '" + kprp.Replace("'", "''") + "'  " +
                                    "and avia_7.ter = '" + ter.Replace("'", "''") + "'  and avia_7.alo = '" + alo.Replace("'", "''") + "'  and avia_7.nYear = '" + nYear + "' ";

                                MyDataTable PlTable = VDB.SQLExec(q);

                                // A unit with data gets its values written; a unit without data
                                // still gets its number and name so numbering has no gaps.
                                if (PlTable.Rows.Count != 0)
                                {
                                    // Sheet 1 row: running number in B, unit name in C, and the
                                    // nine nKol counts in D through L.
                                    exl.ActiveSheet = 1;
                                    exl.Ins("B" + codAlo, numb);
                                    exl.Ins("C" + codAlo, nameAlo);
                                    exl.Ins("D" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol1")));
                                    exl.Ins("E" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol2")));
                                    exl.Ins("F" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol3")));
                                    exl.Ins("G" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol4")));
                                    exl.Ins("H" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol5")));
                                    exl.Ins("I" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol6")));
                                    exl.Ins("J" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol7")));
                                    exl.Ins("K" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol8")));
                                    exl.Ins("L" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol9")));

                                    // Sheet 2 row: number and name again, then six count/Pl pairs
                                    // in D through O, counts as integers and Pl values as doubles.
                                    exl.ActiveSheet = 2;
                                    exl.Ins("B" + codAlo, numb);
                                    exl.Ins("C" + codAlo, nameAlo);
                                    exl.Ins("D" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKolThis")));
                                    exl.Ins("E" + codAlo, System.Convert.ToDouble(PlTable.GC(0, "nPlThis")));
                                    exl.Ins("F" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKolNext")));
                                    exl.Ins("G" + codAlo, System.Convert.ToDouble(PlTable.GC(0, "nPlNext")));
                                    exl.Ins("H" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKolAfter2")));
                                    exl.Ins("I" + codAlo, System.Convert.ToDouble(PlTable.GC(0, "nPlAfter2")));
                                    exl.Ins("J" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKolAfter3")));
                                    exl.Ins("K" + codAlo, System.Convert.ToDouble(PlTable.GC(0, "nPlAfter3")));
                                    exl.Ins("L" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKolAfter6")));
                                    exl.Ins("M" + codAlo, System.Convert.ToDouble(PlTable.GC(0, "nPlAfter6")));
                                    exl.Ins("N" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKolOver10")));
                                    exl.Ins("O" + codAlo, System.Convert.ToDouble(PlTable.GC(0, "nPlOver10")));

                                    codAlo = codAlo + 1;

                                    // For group cod 1 the following row gets the Ass values in the
                                    // same columns and the cursor passes it; otherwise that row is
                                    // deleted on both sheets, so the next unit's row moves up to
                                    // the unchanged cursor.
                                    if (nFlagArt == 1)
                                    {
                                        exl.ActiveSheet = 1;
                                        exl.Ins("D" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol1Ass")));
                                        exl.Ins("E" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol2Ass")));
                                        exl.Ins("F" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol3Ass")));
                                        exl.Ins("G" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol4Ass")));
                                        exl.Ins("H" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol5Ass")));
                                        exl.Ins("I" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol6Ass")));
                                        exl.Ins("J" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol7Ass")));
                                        exl.Ins("K" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol8Ass")));
                                        exl.Ins("L" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKol9Ass")));

                                        exl.ActiveSheet = 2;
                                        exl.Ins("D" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKolThisAss")));
                                        exl.Ins("E" + codAlo, System.Convert.ToDouble(PlTable.GC(0, "nPlThisAss")));
                                        exl.Ins("F" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKolNextAss")));
                                        exl.Ins("G" + codAlo, System.Convert.ToDouble(PlTable.GC(0, "nPlNextAss")));
                                        exl.Ins("H" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKolAfter2Ass")));
                                        exl.Ins("I" + codAlo, System.Convert.ToDouble(PlTable.GC(0, "nPlAfter2Ass")));
                                        exl.Ins("J" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKolAfter3Ass")));
                                        exl.Ins("K" + codAlo, System.Convert.ToDouble(PlTable.GC(0, "nPlAfter3Ass")));
                                        exl.Ins("L" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKolAfter6Ass")));
                                        exl.Ins("M" + codAlo, System.Convert.ToDouble(PlTable.GC(0, "nPlAfter6Ass")));
                                        exl.Ins("N" + codAlo, System.Convert.ToInt32(PlTable.GC(0, "nKolOver10Ass")));
                                        exl.Ins("O" + codAlo, System.Convert.ToDouble(PlTable.GC(0, "nPlOver10Ass")));

                                        codAlo = codAlo + 1;

                                    }
                                    else
                                    {
                                        exl.ActiveSheet = 1;
                                        exl.DeleteRow(codAlo);
                                        exl.ActiveSheet = 2;
                                        exl.DeleteRow(codAlo);
                                    }

                                    numb = numb + 1;
                                }
                                else
                                {
                                    // Only B and C are filled here; the numeric cells of the row
                                    // keep whatever the template holds.
                                    exl.ActiveSheet = 1;
                                    exl.Ins("B" + codAlo, numb);
                                    exl.Ins("C" + codAlo, nameAlo);

                                    exl.ActiveSheet = 2;
                                    exl.Ins("B" + codAlo, numb);
                                    exl.Ins("C" + codAlo, nameAlo);

                                    numb = numb + 1;

                                    // Mirrors the data branch: cod 1 passes both rows, and any
                                    // other cod passes one row and deletes the second, so each
                                    // unit uses the same number of rows with or without data.
                                    if (nFlagArt == 1)
                                    {
                                        codAlo = codAlo + 2;
                                    }
                                    else
                                    {
                                        codAlo = codAlo + 1;

                                        exl.ActiveSheet = 1;
                                        exl.DeleteRow(codAlo);
                                        exl.ActiveSheet = 2;
                                        exl.DeleteRow(codAlo);
                                    }
                                }
                            }

                            // After the units, a cod 1 group passes three more rows, while any
                            // other group passes two and deletes the next one, keeping the block
                            // one row shorter to match its missing Ass rows.
                            if (nFlagArt == 1)
                            {
                                codAlo = codAlo + 3;
                            }
                            else
                            {
                                codAlo = codAlo + 2;

                                exl.ActiveSheet = 1;
                                exl.DeleteRow(codAlo);
                                exl.ActiveSheet = 2;
                                exl.DeleteRow(codAlo);
                            }

                            // Numbering restarts at 1 for the next group.
                            numb = 1;
                        }
                        codAlo = codAlo + 4;
                    }

                    // The territory name, organisation name and the caption "за <year> год" go
                    // into fixed cells on sheet 2.
                    exl.ActiveSheet = 2;
                    exl.Ins("C2", sub);
                    exl.Ins("C4", text);
                    exl.Ins("B8", "за " + nYear + " год");

                    exl.ActiveSheet = 1;
                    exl.Ins("C2", sub);
                    exl.Ins("C4", text);
                    // Sheet 1 keeps its year caption inside the template text of B9; the "____"
                    // placeholder is replaced by the year with a space on each side, for example
                    // "____" becomes " 2023 ".
                    q = exl.GetValue("B9");
                    q = q.Replace("____", " " + nYear + " ");
                    exl.Ins("B9", q);
                }
                // Setting exl to null after Dispose keeps the finally block from calling CloseIt
                // and Dispose a second time on the success path.
                exl.Done();
                exl.Dispose();
                exl = null;
            }
            catch (System.Exception e)
            {
                // A ThreadAbortException is recognised by type name and gets no message box; any
                // other error is posted with BeginInvoke to the main form's thread, which shows
                // the text without this method waiting for it.
                if (e.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, IMsgBox.MsgBoxType>(
                        MsgBox.Show), GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + e.Message, IMsgBox.MsgBoxType.ErrorOk);
            }
            finally
            {
                // exl is non-null here only when an exception occurred after the template was
                // opened, so the workbook is closed and released without being finished.
                if (exl != null)
                {
                    exl.CloseIt();
                    exl.Dispose();
                }
            }
        }
    }
}
