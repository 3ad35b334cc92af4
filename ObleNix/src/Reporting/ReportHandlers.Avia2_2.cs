/*
 * Fills a spreadsheet template with one year's avia_2_2 figures for the territory that matches the
 * configured subject code. For each active group found for that year and territory, it writes a
 * header row, one row per record, and a subtotal row. A grand total row follows, and the territory
 * name, id and year go into the header cells. One row cursor, BeginPol, moves forward as template
 * rows are expanded, filled and deleted, so the order of Expand, Ins and DeleteRow calls sets
 * where every value lands. Group sums are cleared after each subtotal, while the category totals
 * and nonzero-quantity counts build up across all groups.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Common;
using DataBaseSQLite;
using Sets;

namespace Reporting
{
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
    public partial class ReportHandlers
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal; for
        /// example a'b becomes a''b. Null is returned as null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// god is the report year. It goes into every query as a quoted string and into the title
        /// cell A7.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public void Report_2_2_avia(int god)
        {
            string Strok;

            string org_name = "" ;
            // BeginPol is the sheet row being written, starting at row 17. Nomer numbers the data
            // rows within a group and restarts at 1 for each group.
            int BeginPol = 17; int Nomer = 1; 
            // The grand total written to AA is recomputed from sum_nal_final after the group loop,
            // so the running additions made to this value inside the loop are replaced before they
            // reach the sheet.
            int whole_sum = 0;
            int current_col_nal = 5;

            // Eight slots, one per category, in sheet order D, G, J, M, P, S, V, Y. This order
            // does not follow the column suffixes: the slots hold nNal, nNal7, nNal2, nNal3,
            // nNal8, nNal4, nNal5, nNal6.
            int[] sum_nal_interm = new int[8];
            // Uses the same slot order as sum_nal_interm, but is never cleared, so it holds the
            // totals over all groups for the final row.
            int[] sum_nal_final = new int[8];
            // Per slot, counts the rows across all groups whose quantity is nonzero. A category's
            // grand total cell is written only when its count is above zero.
            int[] prov1 = new int[8];
            double[] sum_tarif_final = new double[8];

            EXL Exl = null;

            try
            {
                // Kept in Exl before anything else can throw, so that the finally block can close
                // the workbook after a failure.
                Exl = new EXL(GlobSet.TemplPath + "2_2_avia.xlt", true);

                string set_god = god.ToString();

                // Finds the Ter record for the requested year that has the same cod as the Ter row
                // whose id is the subject code. Only the first match is used. If nothing matches,
                // no cells are filled and the template goes to Done unchanged.
                MyDataTable MyDataTable = VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + set_god + "' and Ter. cod = (select cod from Ter WHERE id = '" + SqlText(SystemSet.SubjectCode) + "')");
                if (MyDataTable.Rows.Count != 0)
                {
                    // Columns are read by position in select order: item 0 is the territory id
                    // used in later queries, and item 1 is the name written to B2.
                    string set_ter = MyDataTable.Rows[0].ItemArray[0].ToString();
                    string org_index = MyDataTable.Rows[0].ItemArray[1].ToString();

                    org_name = GetOrgName(set_ter);

                    // Lists each distinct group that has avia_2_2 rows for this year and
                    // territory, keeping only groups active in Prinad and ordering them by
                    // Prinad.cod. Prinad.name_god is aliased as name.
                    Strok = "select distinct avia_2_2.pri_kpri, Prinad.name_god as name, Prinad.cod from avia_2_2 inner join Prinad on avia_2_2.pri_kpri = Prinad.id where avia_2_2.nYear='"
                        + set_god + "'  and Prinad.act=1  and avia_2_2.ter = '" + SqlText(set_ter) + "' order by Prinad.cod";

                    MyDataTable PrinadTable = VDB.SQLExec(Strok);

                    // Expand runs only for two or more groups, asking for count minus one extra
                    // copies. The 4 matches the rows one group uses below before its data grows: a
                    // header, one data row, the row removed by DeleteRow, and the subtotal.
                    if (PrinadTable.Rows.Count > 1)
                    {
                        Exl.Expand(BeginPol, 4, PrinadTable.Rows.Count - 1);
                    }
                    
                    for (int iterator_1 = 0; iterator_1 < PrinadTable.Rows.Count; iterator_1++)
                    {
                        string pri_kpri = PrinadTable.GC(iterator_1, "pri_kpri").ToString();
                        string prina = PrinadTable.GC(iterator_1, "name").ToString();
                        // Column A of the header row gets the group name, and the cursor then
                        // moves to the first data row.
                        Exl.Ins("A" + BeginPol, prina);
                        BeginPol++;

                        // Fetches the eight quantity, amount and tariff triplets plus nZatr for
                        // this group, territory and year, ordered by cPred.
                        Strok = "select avia_2_2.cPred, nKol, nNal, nTarif, nKol2, nNal2, nTarif2, nKol3, nNal3, nTarif3, nKol4, nNal4, nTarif4, "
                            + "nKol5, nNal5, nTarif5, nKol6, nNal6, nTarif6, nKol7, nNal7, nTarif7, nKol8, nNal8, nTarif8, nZatr from avia_2_2 where "
                            + "avia_2_2.pri_kpri = '" + SqlText(pri_kpri) + "' and avia_2_2.ter = '" + SqlText(set_ter) + "' and avia_2_2.nYear = '" + set_god + "' order by avia_2_2.cPred";

                        // Reuses the variable that held the Ter result; set_ter and org_index were
                        // already copied out of it.
                        MyDataTable = VDB.SQLExec(Strok);

                        // Only one data row is available per group, so a group with n records is
                        // expanded by n - 1 single rows.
                        if (MyDataTable.Rows.Count > 1)
                        {
                            Exl.Expand(BeginPol, 1, MyDataTable.Rows.Count - 1);
                        }

                        for (int iterator_2 = 0; iterator_2 < MyDataTable.Rows.Count; iterator_2++)
                        {
                            Exl.Ins("A" + BeginPol, Nomer);
                            Exl.Ins("B" + BeginPol, MyDataTable.GC(iterator_2, "cPred"));

                            #region +++++++++++++++++++++++++++++Textil

                            Exl.Ins("C" + BeginPol, MyDataTable.GC(iterator_2, "nKol").ToString());

                            Exl.Ins("D" + BeginPol, Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal")));
                            Exl.Ins("E" + BeginPol, Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif")));


                            sum_nal_interm[0] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal"));
                            // A row adds to the nonzero-quantity count only if its quantity
                            // converts to a nonzero int.
                            if(Convert.ToInt32(MyDataTable.GC(iterator_2, "nKol")) != 0)
                            {
                                ++prov1[0];
                            }
                          
                            sum_tarif_final[0] += Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif"));

                            #endregion

                            #region +++++++++++++++++++++++++++++Kozh

                            // The second triplet on the sheet, F to H, reads the suffix-7 columns,
                            // not suffix 2.
                            Exl.Ins("F" + BeginPol, MyDataTable.GC(iterator_2, "nKol7").ToString());
                            Exl.Ins("G" + BeginPol, Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal7")));
                            Exl.Ins("H" + BeginPol, Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif7")));


                            sum_nal_interm[1] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal7"));
                            if (Convert.ToInt32(MyDataTable.GC(iterator_2, "nKol7")) != 0)
                            {
                                ++prov1[1];
                            }
                            
                            sum_tarif_final[1] += Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif7"));

                            #endregion

                            #region +++++++++++++++++++++++++++++Obuv

                            Exl.Ins("I" + BeginPol, MyDataTable.GC(iterator_2, "nKol2").ToString());
                            Exl.Ins("J" + BeginPol, Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal2")));
                            Exl.Ins("K" + BeginPol, Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif2")));


                            sum_nal_interm[2] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal2"));
                            if (Convert.ToInt32(MyDataTable.GC(iterator_2, "nKol2")) != 0)
                            {
                                ++prov1[2];
                            }
                          
                            sum_tarif_final[2] += Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif2"));

                            #endregion

                            #region +++++++++++++++++++++++++++++Elektro

                            Exl.Ins("L" + BeginPol, MyDataTable.GC(iterator_2, "nKol3").ToString());
                            Exl.Ins("M" + BeginPol, Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal3")));
                            Exl.Ins("N" + BeginPol, Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif3")));


                            sum_nal_interm[3] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal3"));
                            if (Convert.ToInt32(MyDataTable.GC(iterator_2, "nKol3")) != 0)
                            {
                                ++prov1[3];
                            }
                            
                            sum_tarif_final[3] += Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif3"));

                            #endregion
                      
                            #region +++++++++++++++++++++++++++++Meb

                            // Columns O to Q read suffix 8 and R to T read suffix 4, following the
                            // slot mapping described on sum_nal_interm.
                            Exl.Ins("O" + BeginPol, MyDataTable.GC(iterator_2, "nKol8").ToString());
                            Exl.Ins("P" + BeginPol, Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal8")));
                            Exl.Ins("Q" + BeginPol, Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif8")));


                            sum_nal_interm[4] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal8"));
                            if (Convert.ToInt32(MyDataTable.GC(iterator_2, "nKol8")) != 0)
                            {
                                ++prov1[4];
                            }
                          
                            sum_tarif_final[4] += Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif8"));

                            #endregion

                            #region +++++++++++++++++++++++++++++Mebel

                            Exl.Ins("R" + BeginPol, MyDataTable.GC(iterator_2, "nKol4").ToString());
                            Exl.Ins("S" + BeginPol, Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal4")));
                            Exl.Ins("T" + BeginPol, Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif4")));


                            sum_nal_interm[5] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal4"));
                            if (Convert.ToInt32(MyDataTable.GC(iterator_2, "nKol4")) != 0)
                            {
                                ++prov1[5];
                            }
                           
                            sum_tarif_final[5] += Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif4"));

                            #endregion

                            #region +++++++++++++++++++++++++++++Nastel

                            Exl.Ins("U" + BeginPol, MyDataTable.GC(iterator_2, "nKol5").ToString());
                            Exl.Ins("V" + BeginPol, Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal5")));
                            Exl.Ins("W" + BeginPol, Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif5")));


                            sum_nal_interm[6] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal5"));
                            if (Convert.ToInt32(MyDataTable.GC(iterator_2, "nKol5")) != 0)
                            {
                                ++prov1[6];
                            }
                           
                            sum_tarif_final[6] += Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif5"));

                            #endregion

                            #region +++++++++++++++++++++++++++++Posuda

                            Exl.Ins("X" + BeginPol, MyDataTable.GC(iterator_2, "nKol6").ToString());
                            Exl.Ins("Y" + BeginPol, Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal6")));
                            Exl.Ins("Z" + BeginPol, Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif6")));


                            sum_nal_interm[7] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal6"));
                            if (Convert.ToInt32(MyDataTable.GC(iterator_2, "nKol6")) != 0)
                            {
                                ++prov1[7];
                            }
                          
                            sum_tarif_final[7] += Convert.ToDouble(MyDataTable.GC(iterator_2, "nTarif6"));

                            #endregion

                            // Adds the row's eight amounts for column AA. For example, amounts of
                            // 10, 0, 5 and five zeros give 15. nZatr is copied unchanged into AB.
                            int itogo_nal = Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal")) + Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal2")) +
                                Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal3")) + Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal4")) +
                                Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal5")) + Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal6")) +
                                Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal7")) + Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal8"));

                            Exl.Ins("AA" + BeginPol, itogo_nal);
                            Exl.Ins("AB" + BeginPol, Convert.ToDouble(MyDataTable.GC(iterator_2, "nZatr")));

                            // These are the same amounts added to sum_nal_interm, in the same slot
                            // order, but they carry over between groups.
                            sum_nal_final[0] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal"));
                            sum_nal_final[1] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal7"));
                            sum_nal_final[2] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal2"));
                            sum_nal_final[3] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal3"));
                            sum_nal_final[4] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal8"));
                            sum_nal_final[5] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal4"));
                            sum_nal_final[6] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal5"));
                            sum_nal_final[7] += Convert.ToInt32(MyDataTable.GC(iterator_2, "nNal6"));

                            // Moves to the next data row, or past the last one once the loop ends.
                            BeginPol++;
                            Nomer++;
                        }

                        //удалим строку в последком ряду для сум

                        Exl.DeleteRow(BeginPol);

                        // DeleteRow has removed the row after the last data row, so BeginPol now
                        // points at the subtotal row. The group total is the sum of the eight slot
                        // sums; for example, slots of 15, 5 and six zeros write 20 to AA.
                        int itogo_nal_final = sum_nal_interm[0] + sum_nal_interm[1] + sum_nal_interm[2] + sum_nal_interm[3] +
                            sum_nal_interm[4] + sum_nal_interm[5] + sum_nal_interm[6] + sum_nal_interm[7];

                        //сумма каждого ряда и итого строки  
                        Exl.Ins("D" + BeginPol, sum_nal_interm[0]);
                        Exl.Ins("G" + BeginPol, sum_nal_interm[1]);
                        Exl.Ins("J" + BeginPol, sum_nal_interm[2]);
                        Exl.Ins("M" + BeginPol, sum_nal_interm[3]);
                        Exl.Ins("P" + BeginPol, sum_nal_interm[4]);
                        Exl.Ins("S" + BeginPol, sum_nal_interm[5]);
                        Exl.Ins("V" + BeginPol, sum_nal_interm[6]);
                        Exl.Ins("Y" + BeginPol, sum_nal_interm[7]);
                        Exl.Ins("AA" + BeginPol, itogo_nal_final);      
                             
                                           
                        

                        // Adds the group total to the running sum. Clearing the group slots then
                        // lets the next group's subtotal start from zero, while sum_nal_final and
                        // prov1 are kept.
                        whole_sum = whole_sum + itogo_nal_final;
                        Array.Clear(sum_nal_interm, 0, sum_nal_interm.Length);

                        // Moves to the next group's header row, and restarts the row numbering at
                        // 1.
                        BeginPol++;
                        Nomer = 1;
                    }

                    // Skips one row, so the grand total lands two rows after the last subtotal.
                    // With no groups, it lands on row 18.
                    BeginPol++;
                    // A category whose quantities are all zero leaves its total cell blank, even
                    // if its amounts add up to something nonzero.
                    if (prov1[0] != 0)
                    {
                        Exl.Ins("D" + BeginPol, sum_nal_final[0]);
                    }
                    
                    if (prov1[1] != 0)
                    {
                        Exl.Ins("G" + BeginPol, sum_nal_final[1]);
                    }

                    if (prov1[2] != 0)
                    {
                        Exl.Ins("J" + BeginPol, sum_nal_final[2]);
                    }

                    if (prov1[3] != 0)
                    {
                        Exl.Ins("M" + BeginPol, sum_nal_final[3]);
                    }

                    if (prov1[4] != 0)
                    {
                        Exl.Ins("P" + BeginPol, sum_nal_final[4]);
                    }
                    
                    if (prov1[5] != 0)
                    {
                        Exl.Ins("S" + BeginPol, sum_nal_final[5]);
                    }

                    if (prov1[6] != 0)
                    {
                        Exl.Ins("V" + BeginPol, sum_nal_final[6]);
                    }

                    if (prov1[7] != 0)
                    {
                        Exl.Ins("Y" + BeginPol, sum_nal_final[7]);
                    }

                    // Sums all eight slots regardless of prov1, so AA can include amounts whose
                    // category cell was left blank above.
                    whole_sum = sum_nal_final[0] + sum_nal_final[1] + sum_nal_final[2] + sum_nal_final[3] + 
                        sum_nal_final[4] + sum_nal_final[5] + sum_nal_final[6] + sum_nal_final[7];                
                    Exl.Ins("AA" + BeginPol, whole_sum);

                    // Switches to the sheet that holds the header cells: B2 gets the territory
                    // name from Ter and B4 gets the name returned by GetOrgName.
                    Exl.ActiveSheet = 1;
                    Exl.Ins("B2", org_index);
                    Exl.Ins("B4", org_name);

                    // Replaces the four-underscore placeholder in the A7 title with " за ", the
                    // year and " год". If A7 has no placeholder, its text is written back
                    // unchanged.
                    string set_text = Exl.GetValue("A7");
                    set_text=set_text.Replace("____", " за " + set_god + " год");
                    Exl.Ins("A7", set_text);
                }

                // Exl is set to null after Dispose so that the finally block does not close or
                // dispose the workbook a second time.
                Exl.Done();


                Exl.Dispose();
                Exl = null;
            }
            catch (Exception ex)
            {
                // Matches the exception by type name, so an aborted report thread ends without a
                // message. Any other error is shown through BeginInvoke on the main form, which
                // returns without waiting for the user.
                if (ex.GetType().Name != "ThreadAbortException")
                { 
                    GlobSet.CMFC.TheForm.BeginInvoke((Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, Interfaces.IMsgBox.MsgBoxType>)Common.MsgBox.MsgBox.Show, GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, Interfaces.IMsgBox.MsgBoxType.msgbtnErr); 
                }
            }
            finally
            {	
                // Exl is still set only when something threw after the template opened and before
                // the normal cleanup ran; the workbook is then closed and disposed here.
                if (Exl != null)
                {
                    Exl.CloseIt();
                    Exl.Dispose();
                }

            }
        }
      
        
    }
}
