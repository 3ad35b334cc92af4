/*
 * Builds two Excel reports for the current subject territory from SQLite data: fires broken down
 * by cause, land category and district, and a list of charter flights. Each report opens an .xlt
 * template from GlobSet.TemplPath, writes the header cells and then fills in the data. When the
 * report finishes, it calls Done and Dispose and sets the variable to null, so the finally block
 * only closes and disposes a workbook left open by an exception. Errors other than a thread abort
 * are shown in a message box posted to the main form through BeginInvoke. getTerDate supplies the
 * territory name for the fire report header and always returns both of its keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using Common.MsgBox;
using DataBaseSQLite;
using Sets;

namespace Reporting
{
    public partial class ReportHandlers
    {
        /// <summary>
        /// Fills the fire report with one pair of columns (count, area) per active cause of the
        /// year, plus a total pair. Each land category gets a heading row, district rows, a total
        /// row and two percentage rows, and a subject-wide block follows. Template row 14 is the
        /// pattern for heading and district rows and row 15 for total and percentage rows. When tip
        /// is 1 every district of the subject is listed; otherwise only districts with records in
        /// the category are listed.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void Report5_avia_2016(int year, int tip)
        {
            Dictionary<string, string> terDate = getTerDate(SystemSet.SubjectCode);
            string TLiCName = GetOrgName(SystemSet.SubjectCode);

            //Получаем список классов пожара
            MyDataTable tab = VDB.SQLExec(String.Format("SELECT * FROM Prich pp WHERE pp.year = {0} AND pp.act !=0 ORDER BY pp.cod ",
                                      year));
            // The single dummy element only fixes the anonymous type {cod, name}, and Clear
            // removes it. The list then holds only the causes read below, in cod order, and that
            // order sets the column order of the whole report.
            var prichLand = new[] { new { cod = 0, name = "" } }.ToList();
            prichLand.Clear();
            for (int i = 0; i < tab.Count(); i++)
            {
                prichLand.Add(new { cod = tab.GCInt(i, "cod"), name = tab.GCstring(i, "name") });
            }

            Common.EXL excel = null;
            try
            {
                    excel = new Common.EXL(GlobSet.TemplPath + "5_avia_2016.xlt", true);
                    excel.ActiveSheet = 1; 
                    excel.Ins("B2", terDate["name"]);     //Заполняем ТЕРРИТОРИЮ покрытия
                    excel.Ins("B4", TLiCName);     //Заполняем ТЕРРИТОРИЮ ответственного учреждения
                    excel.Ins("A8", String.Format("за {0} год", year));     //Заполняем период

                    // C always runs two column indices ahead of the pair being labeled, so the
                    // pair for a cause is C-2 and C-1.
                    int C = 5; //начальное значение колонки

                    // Each pass first copies the template block C10:D15 to column index C, so a
                    // formatted block is always ready for the next cause or for the total pair. It
                    // then writes the cause name and the running column numbers. With three causes
                    // C goes 5, 7, 9, 11: the causes take indices 3, 5 and 7 and are numbered 1–2,
                    // 3–4 and 5–6.
                    foreach (var classLand in prichLand)
                    {
                        //Ширина СПЕЦэлемента столбца
                        excel.CopyCell("C10:D15", Common.EXL.IntToLetter(C) + "10", 1);
                        excel.Ins(Common.EXL.IntToLetter(C - 2) + "11", classLand.name); //ПРИЧИНА
                        excel.Ins(Common.EXL.IntToLetter(C - 2) + "13", C - 4); //КОЛОНКА
                        excel.Ins(Common.EXL.IntToLetter(C - 2 + 1) + "13", C - 3); // КОЛОНКА
                        C = C + 2;
                    }

                    //Ширина СПЕЦэлемента столбца для итогов
                    excel.Ins(Common.EXL.IntToLetter(C - 2) + "11", "Итого возникло пожаров"); //ПРИЧИНА
                    excel.Ins(Common.EXL.IntToLetter(C - 2) + "13", C - 4); //КОЛОНКА
                    excel.Ins(Common.EXL.IntToLetter(C - 2 + 1) + "13", C - 3); // КОЛОНКА

                    // The caption is merged from column C to index C-1, so it spans every cause
                    // pair and the total pair.
                    excel.Merge("C10:" + Common.EXL.IntToLetter(C - 2 + 1) + 10); //Ширина элемента столбца
                    excel.Ins("C10", "Распределение пожаров по причинам возникновения"); //Заполняем ШТУКУ
                    excel.SetColumnWidth("C:" + Common.EXL.IntToLetter(C - 2 + 1), (10));



                    // Reads every fire record of the year for the current subject. The left joins
                    // keep records whose category, district or cause is missing, and the district
                    // label falls back from name to sokr to loc.
                    MyDataTable tab2 = VDB.SQLExec(String.Format(@"SELECT	Ter.name AS terName
                                                , Ter.cod AS terCod
                                                , Prinad.sokr AS prinadName
                                                , COALESCE(ALO.name, ALO.sokr, ALO.loc) AS aloName
                                                , ALO.cod AS aloCod
                                                , Prich.name AS prichName
                                                , Prich.cod AS prichCod
                                                , avia_5_2016.quantity
                                                , avia_5_2016.square
	                                FROM	avia_5_2016
				                                left join Ter 		ON Ter.id = avia_5_2016.terId
				                                left join Prinad	ON Prinad.id = avia_5_2016.prinadId
				                                left join ALO 		ON ALO.id = avia_5_2016.aloId 
				                                LEFT join Prich 	ON Prich.id = avia_5_2016.prichId
	                                WHERE	avia_5_2016.nYear = {0} AND Ter.id = '{1}' ", year, SqlText(SystemSet.SubjectCode)));

                    // Uses the same dummy-element pattern as prichLand to fix the anonymous type
                    // of the records before loading them.
                    var data = new[] { new { kategoryLand = "", aloName = "", aloCod = "", prichCod = 0, quantity = 0, square = 0.0M } }.ToList();
                    data.Clear();
                    for (int i = 0; i < tab2.Count(); i++)
                    {
                        data.Add(new
                        {
                            kategoryLand = tab2.GCstring(i, "prinadName"),
                            aloName = tab2.GCstring(i, "aloName"),
                            aloCod = tab2.GCstring(i, "aloCod"),
                            prichCod = tab2.GCInt(i, "prichCod"),
                            quantity = tab2.GCInt(i, "quantity"),
                            square = tab2.GCDecimal(i, "square")
                        }
                        );
                    }

                    // Row 14 is the formatted district row and row 15 the formatted total row.
                    // Writing starts at row 16, below both, so the patterns stay intact until they
                    // are deleted at the end.
                    int firstDataRow = 14; //Вытаскиванием из отчёта
                    int itogRow = firstDataRow + 1; // начинаем тоже с погранзначений с плавающей шапкой
                    int firstRow = itogRow + 1; //начало
                    
                    // Categories appear in the order they first occur in the query result, since
                    // Distinct keeps first-seen order and nothing sorts them.
                    foreach (var kategoryLand in data.Select(s => s.kategoryLand).Distinct().ToList())
                    {
                        // Every row written below follows the same steps: Expand at the target
                        // row, copy a pattern row onto it, then write values.
                        excel.Expand(firstRow); //Расширение области при плавающей шапке

                        excel.CopyCell(string.Format("A{0}:{1}{0}", firstDataRow, Common.EXL.IntToLetter(C - 2 + 1)), string.Format("A{0}:{1}{0}", firstRow, Common.EXL.IntToLetter(C - 2 + 1)), 1); //Копируем сроку

                        // The heading row is merged across the full table width so the category
                        // name spans every column.
                        excel.Merge(String.Format("A{0}:{1}{0}", firstRow, Common.EXL.IntToLetter(C - 2 + 1))); //Ширина элемента столбца
                        excel.Ins("A" + firstRow, kategoryLand);   // Запись наименования групп земель

                        firstRow = firstRow + 1; //Увеличиваем строку на единицу (типа для пропуска)

                        //На случай если не субъектовый режим
                        var aloList = new[]{new
                                                {
                                                    aloName = "", 
                                                    aloCod ="",}
                                           }.ToList();
                        aloList.Clear();

                        // When tip is not 1, districts come from this category's records,
                        // deduplicated on name and code together and sorted by name. When tip is
                        // 1, all districts of the subject are read from ALO ordered by sokr, so
                        // districts without fires still get a row of zeros; this list is re-read
                        // for every category.
                        if (tip != 1)
                        {
                            //Уникальный список через форич
                            aloList = data.Where(d => d.kategoryLand == kategoryLand).Select(s => new
                            {
                                aloName = s.aloName,
                                aloCod = s.aloCod
                            }).Distinct().OrderBy(ob => ob.aloName).ToList();
                        }
                        else
                        {
                            //Уникальный список всех районов по субъекту.
                            MyDataTable aloListAll = DataBaseSQLite.VDB.SQLExec("SELECT ALO.sokr AS aloName"
                                + ",	ALO.cod AS aloCod"
                                + " FROM ALO"
                                + " WHERE alo.id_ter = '" + SqlText(SystemSet.SubjectCode)
                            + "' ORDER BY ALO.sokr ");
                            for (int i = 0; i < aloListAll.Count(); i++)
                            {
                                aloList.Add(new
                                {
                                    aloName = aloListAll.GCstring(i, "aloName"),
                                    aloCod = aloListAll.GCstring(i, "aloCod")
                                }
                                );
                            }
                        }

                        // Numbering restarts at 1 in each category.
                        int number = 1; //Порядковый номер

                        foreach (var alo in aloList)
                        {
                            excel.Expand(firstRow); //Расширение области при плавающей шапке

                            excel.CopyCell(string.Format("A{0}:{1}{0}", firstDataRow, Common.EXL.IntToLetter(C - 2 + 1)), string.Format("A{0}:{1}{0}", firstRow, Common.EXL.IntToLetter(C - 2 + 1)), 1); //Копируем сроку

                            excel.Ins("A" + firstRow, number);   // Запись нумерации райнов
                            excel.Ins("B" + firstRow, alo.aloName);   // Запись названия районов

                            // p is declared outside the loop, so after the loop it equals the
                            // number of causes and 3 + p*2 points at the total pair. For example,
                            // two causes fill indices 3–4 and 5–6, and the district total goes to
                            // 7–8.
                            int p = 0;
                            for (; p < prichLand.Count; p++)
                            {
                                // The count goes to index 3 + p*2 and the area to the next column.
                                // Both sum the records matching category, district code and cause,
                                // so a cause with no records gets 0.
                                excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + p*2), firstRow), data.Where(s => s.kategoryLand == kategoryLand && s.aloCod == alo.aloCod && s.prichCod == prichLand[p].cod).Sum(s => s.quantity));   // Запись количества
                                excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + p * 2 + 1), firstRow), data.Where(s => s.kategoryLand == kategoryLand && s.aloCod == alo.aloCod && s.prichCod == prichLand[p].cod).Sum(s => s.square));   // Запись суммы
                            }

                            // District totals sum every record of the district in the category,
                            // whatever its cause. A record whose cause is not among the year's
                            // active causes is therefore counted here but in no cause column.
                            excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + p * 2), firstRow), data.Where(s => s.kategoryLand == kategoryLand && s.aloCod == alo.aloCod).Sum(s => s.quantity));   // Запись количества
                            excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + p * 2 + 1), firstRow), data.Where(s => s.kategoryLand == kategoryLand && s.aloCod == alo.aloCod).Sum(s => s.square));   // Запись суммы

                            number++; //Увеличиваем НОМЕР
                            firstRow++; //Увеличиваем строку на единицу (типа для пропуска)
                        }

                                excel.Expand(firstRow); //Расширение области при плавающей шапке

                                // Total and percentage rows take their formatting from the row 15
                                // pattern, not from the district pattern.
                                excel.CopyCell(string.Format("A{0}:{1}{0}", itogRow, Common.EXL.IntToLetter(C - 2 + 1)), string.Format("A{0}:{1}{0}", firstRow, Common.EXL.IntToLetter(C - 2 + 1)), 1); //Копируем сроку
                                excel.Ins("B" + firstRow, "Итого");   // Запись суммы

                                //КOЛИЧЕСТВО ИТОГО
                                int pk = 0;
                                for (; pk < prichLand.Count; pk++)
                                {
                                    excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pk * 2), firstRow), data.Where(s => s.kategoryLand == kategoryLand && s.prichCod == prichLand[pk].cod).Sum(s => s.quantity));   // Запись количества
                                    excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pk * 2 + 1), firstRow), data.Where(s => s.kategoryLand == kategoryLand && s.prichCod == prichLand[pk].cod).Sum(s => s.square));   // Запись суммы
                                }

                                // numberItogQ and numberItogS are kept because the two percentage
                                // rows below divide by them.
                                int numberItogQ = data.Where(s => s.kategoryLand == kategoryLand).Sum(s => s.quantity);
                                excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pk * 2), firstRow), numberItogQ);   // Запись количества

                                //КВАДРАТУРА
                                decimal numberItogS = data.Where(s => s.kategoryLand == kategoryLand).Sum(s => s.square);
                                excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pk * 2 + 1), firstRow), numberItogS);   // Запись суммы
                                firstRow ++; //Увеличиваем строку на единицу (типа для ПРОПУСКА)

                                //ПРОЦЕНТЫ
                                excel.Expand(firstRow);
                                excel.CopyCell(string.Format("A{0}:{1}{0}", itogRow, Common.EXL.IntToLetter(C - 2 + 1)), string.Format("A{0}:{1}{0}", firstRow, Common.EXL.IntToLetter(C - 2 + 1)), 1); //Копируем сроку
                                // The whole row gets a one-decimal number format before the shares
                                // are written.
                                excel.SetCellFormat(string.Format("A{0}:{1}{0}", firstRow, Common.EXL.IntToLetter(C - 2 + 1)), @"#,#0.0");
                                excel.Ins("B" + firstRow, "в % к числу возникших пожаров");   // Запись количества
                                //КOЛИЧЕСТВО ИТОГО пожаров
                                for (pk = 0; pk < prichLand.Count; pk++)
                                {
                                    // A category with zero fires would divide by zero, so every
                                    // cause gets "-" instead.
                                    if (numberItogQ != 0)
                                    {
                                        // This is the cause's share of the category's fires,
                                        // rounded to one decimal with halves away from zero. For
                                        // example, 3 of 12 fires gives 25.0, 1 of 8 gives 12.5 and
                                        // 1 of 3 gives 33.3.
                                        double finalQuantity = Math.Round((Convert.ToDouble(data.Where(s => s.kategoryLand == kategoryLand && s.prichCod == prichLand[pk].cod).Sum(s => s.quantity))) * 100 / numberItogQ, 1, MidpointRounding.AwayFromZero);
                                        excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pk * 2), firstRow), finalQuantity);   // Запись количества пожаров
                                    }
                                    else
                                    {
                                        excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pk * 2), firstRow), "-");   // Запись количества пожаров
                                    }
                                }
                                //КВАДРАТУРА
                                firstRow++;
                                excel.Expand(firstRow);
                                excel.CopyCell(string.Format("A{0}:{1}{0}", itogRow, Common.EXL.IntToLetter(C - 2 + 1)), string.Format("A{0}:{1}{0}", firstRow, Common.EXL.IntToLetter(C - 2 + 1)), 1); //Копируем сроку
                                excel.SetCellFormat(string.Format("A{0}:{1}{0}", firstRow, Common.EXL.IntToLetter(C - 2 + 1)), @"#,#0.0");
                                excel.Ins("B" + firstRow, "в % к покрытой лесом площади");   // Запись количества
                                for (pk = 0; pk < prichLand.Count; pk++)
                                {
                                    // The area row follows the same rule: a zero total area puts
                                    // "-" in every area column.
                                    if (numberItogS != 0)
                                    {
                                        // For example, 2.5 of 40 gives 6.25, which rounds away
                                        // from zero to 6.3.
                                        double finalSquare = Math.Round((Convert.ToDouble(data.Where(s => s.kategoryLand == kategoryLand && s.prichCod == prichLand[pk].cod).Sum(s => s.square))) * 100 / Convert.ToDouble(numberItogS), 1, MidpointRounding.AwayFromZero);
                                        excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pk * 2 + 1), firstRow), finalSquare);   // Запись количества пожаров
                                    }
                                    else
                                    {
                                        excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pk * 2 + 1), firstRow), "-");   // Запись количества пожаров
                                    }
                                }
                                // The first increment moves past the area-percentage row.
                                // Expand(firstRow++) then works at the next row and steps past it
                                // without writing, leaving a gap before the next category or the
                                // subject block.
                                firstRow++;
                                excel.Expand(firstRow++); //Увеличиваем строку на единицу (типа для ПРОПУСКА)
                    }

                    //ВСЕГО ПО СУБЪЕКТУ РФ
                    excel.Expand(firstRow);
                    excel.CopyCell(string.Format("A{0}:{1}{0}", itogRow, Common.EXL.IntToLetter(C - 2 + 1)), string.Format("A{0}:{1}{0}", firstRow, Common.EXL.IntToLetter(C - 2 + 1)), 1); //Копируем сроку
                    excel.Ins("B" + firstRow, "Всего по субъекту РФ");   // Запись суммы

                    //КOЛИЧЕСТВО ИТОГО по пожарам
                    int pt = 0;
                    for (; pt < prichLand.Count; pt++)
                    {
                        excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pt * 2), firstRow), data.Where(s => s.prichCod == prichLand[pt].cod).Sum(s => s.quantity));   // Запись количества
                        excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pt * 2 + 1), firstRow), data.Where(s => s.prichCod == prichLand[pt].cod).Sum(s => s.square));   // Запись суммы
                    }

                    int ItogQ = data.Sum(s => s.quantity);
                    excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pt * 2), firstRow), ItogQ);   // Запись количества

                    //КВАДРАТУРА
                    decimal ItogS = data.Sum(s => s.square);
                    excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pt * 2 + 1), firstRow), ItogS);   // Запись суммы
                    firstRow++; //Увеличиваем строку на единицу (типа для ПРОПУСКА)

                    //ВСЕГО ПРОЦЕНТЫ
                    excel.Expand(firstRow);
                    excel.CopyCell(string.Format("A{0}:{1}{0}", itogRow, Common.EXL.IntToLetter(C - 2 + 1)), string.Format("A{0}:{1}{0}", firstRow, Common.EXL.IntToLetter(C - 2 + 1)), 1); //Копируем сроку
                    excel.SetCellFormat(string.Format("A{0}:{1}{0}", firstRow, Common.EXL.IntToLetter(C - 2 + 1)), @"#,#0.0");
                    excel.Ins("B" + firstRow, "в % к числу возникших пожаров");   // Запись суммы
                    //КOЛИЧЕСТВО ИТОГО пожаров
                    for (pt = 0; pt < prichLand.Count; pt++)
                    {
                        // With no records at all, ItogQ is 0 and every count column shows "-".
                        if (ItogQ != 0)
                        {
                            double finalQuantity = Math.Round((Convert.ToDouble(data.Where(s => s.prichCod == prichLand[pt].cod).Sum(s => s.quantity))) * 100 / ItogQ, 1, MidpointRounding.AwayFromZero);
                            excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pt * 2), firstRow), finalQuantity);   // Запись количества пожаров
                        }
                        else
                        {
                            excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pt * 2), firstRow), "-");   // Запись количества пожаров
                        }
                    }
                    //КВАДРАТУРА
                    firstRow++;
                    excel.Expand(firstRow);
                    excel.CopyCell(string.Format("A{0}:{1}{0}", itogRow, Common.EXL.IntToLetter(C - 2 + 1)), string.Format("A{0}:{1}{0}", firstRow, Common.EXL.IntToLetter(C - 2 + 1)), 1); //Копируем сроку
                    excel.SetCellFormat(string.Format("A{0}:{1}{0}", firstRow, Common.EXL.IntToLetter(C - 2 + 1)), @"#,#0.0");
                    excel.Ins("B" + firstRow, "в % к покрытой лесом площади");   // Запись количества
                    for (pt = 0; pt < prichLand.Count; pt++)
                    {
                        // With zero total area over all records, every area column shows "-".
                        if (ItogS != 0)
                        {
                            double finalSquare = Math.Round((Convert.ToDouble(data.Where(s => s.prichCod == prichLand[pt].cod).Sum(s => s.square))) * 100 / Convert.ToDouble(ItogS), 1, MidpointRounding.AwayFromZero);
                            excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pt * 2 + 1), firstRow), finalSquare);   // Запись количества пожаров
                        }
                        else
                        {
                            excel.Ins(String.Format("{0}{1}", Common.EXL.IntToLetter(3 + pt * 2 + 1), firstRow), "-");   // Запись количества пожаров
                        }
                    }

                    // Row 15 is deleted before row 14. Deleting 14 first would shift the total
                    // pattern up to 14, and the second call would remove a different row.
                    // Afterwards all written rows move up by two.
                    excel.DeleteRow(itogRow); //Удаляем пограничное значение
                    excel.DeleteRow(firstDataRow); //Пограничное

                // Done runs only after every row is written. Setting the variable to null
                // afterwards stops the finally block from closing and disposing it again.
                excel.Done();
                excel.Dispose();
                excel = null;
            }
            catch (Exception ex)
            {
                // The message box is posted through BeginInvoke on the main form, so it runs on
                // that form's thread rather than the report's thread. A thread abort is not
                // reported.
                if (ex.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult,
                        Form, string, Interfaces.IMsgBox.MsgBoxType>(MsgBox.Show), GlobSet.CMFC.TheForm,
                        "Ошибка при выполнении...\n" + ex.Message, Interfaces.IMsgBox.MsgBoxType.syserror);
            }
            finally
            {
                // The variable is non-null here only when an exception interrupted the report, so
                // the workbook is closed before it is disposed.
                if (excel != null)
                {
                    excel.CloseIt();
                    excel.Dispose();
                }
            }
        }


        /// <summary>
        /// Looks up the territory by id and returns its cod and name. If no row matches, both are
        /// set to "Нет данных", so callers can index "name" and "cod" without checking.
        /// </summary>
        private Dictionary<string, string> getTerDate(string ids)
        {
            Dictionary<string, string> dname = new Dictionary<string, string>();
            // limit 1 takes a single row even if several share the id.
            MyDataTable tab = VDB.SQLExec("SELECT name, cod FROM  Ter WHERE Ter.id ='" + SqlText(ids) + "' limit 1");
            if (tab.Count() > 0)
            {
                dname["cod"] = tab.GCstring(0, "cod");
                dname["name"] = tab.GCstring(0, "name");
            }
            else
            {
                dname["cod"] = "Нет данных";
                dname["name"] = "Нет данных";
            }
            return dname;
        }


        /// <summary>
        /// Fills the charter flight template with the subject's flights for the year. The territory
        /// name, organization name and a title go into A1, A3 and A5, and the query result goes
        /// into the block starting at A10.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void CharterFlightReport(int year)
        {
            // Row numbers count by id descending. The flight date is rebuilt from characters 1–4,
            // 6–7 and 9–10 into the order 9–10, 6–7, 1–4, joined by dots. The aircraft column is
            // the first Marka row for the flight's markaId, written as code, period, space, name.
            string query = String.Format("SELECT ROW_NUMBER() OVER(ORDER BY cf.id DESC) AS Row, (substr(cf.FlightDate, 9, 2)||'.'|| substr(cf.FlightDate, 6, 2)||'.'||substr(cf.FlightDate, 1, 4)),cf.Route, cf.TeamInfo, cf.ChartererName, cf.CompanyName,(SELECT (m.MarkaCode || '. ' || m.name) FROM Marka m WHERE m.MarkaId = cf.markaId limit 1), cf.FlightTimeHours, cf.Cost "
                                          + "FROM  CharterFlight cf WHERE cf.Year = {0} AND cf.terId ='{1}'",
                                          year,
                                          SqlText(SystemSet.SubjectCode)
                                          );

            Common.EXL excel = null;
            try
            {
                excel = new Common.EXL(GlobSet.TemplPath + "CharterFlight.xlt", false);
                MyDataTable tab = VDB.SQLExec(query);
                // The territory is looked up by year as well as by id, unlike getTerDate, which
                // matches on id only.
                MyDataTable terRow = VDB.SQLExec(String.Format("SELECT name FROM Ter WHERE Ter.year = '{0}' AND  id = '{1}'",
                                              year,
                                              SqlText(SystemSet.SubjectCode)));
                // If no territory matches for the year, nothing is written, but the template still
                // goes through Done and the result is an unfilled report.
                if (terRow.Rows.Count != 0)
                {
                    excel.ActiveSheet = 1;
                    excel.Ins("A1", terRow.GC(0, "name").ToString());
                    excel.Ins("A3", GetOrgName(SystemSet.SubjectCode));
                    excel.Ins("A5", "Чартерные воздушные перевозки за " + year.ToString() + " год");
                    excel.InsData("A10", tab);                  
                }

                excel.Done();
                excel.Dispose();
                excel = null;
            }
            catch (Exception ex)
            {
                // Errors are handled the same way as in the fire report: everything except a
                // thread abort is shown on the main form's thread.
                if (ex.GetType().Name != "ThreadAbortException")
                    GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult,
                        Form, string, Interfaces.IMsgBox.MsgBoxType>(MsgBox.Show), GlobSet.CMFC.TheForm,
                        "Ошибка при выполнении...\n" + ex.Message, Interfaces.IMsgBox.MsgBoxType.syserror);
            }
            finally
            {
                if (excel != null)
                {
                    excel.CloseIt();
                    excel.Dispose();
                }
            }
        }

    }
}
