/*
 * Builds report 3 (aviation) for one year by filling an Excel template with the avia_3 records of
 * the current subject's territory. Report3_avia first finds the territory in Ter. It then counts
 * the territory's avia_3 rows and grows or shrinks the template's five stacked blocks so that each
 * block holds one row per record. It walks the distinct lesn values in order and writes each base
 * record across all five blocks at the same row offset, while summing two hour columns and
 * fourteen plan/fact staff pairs. Totals go to the row after the last record in the first and
 * fifth blocks, header cells get the subject, department, organisation and year, and the workbook
 * is then finished and closed.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Data.SellaBex.Model;
using Data.GalnoLin.Model;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using Sets;
// ReSharper disable RedundantStringFormatCall
// ReSharper disable RedundantToStringCall
// ReSharper disable LoopCanBeConvertedToQuery
// ReSharper disable UnusedVariable
using Common;
using DataBaseSQLite;

namespace Reporting
{
    public partial class ReportHandlers
    {
        #region Отчет 3 авиация
        /// <summary>
        /// Takes the report year, which is used both in the queries and in the title cell, and
        /// returns nothing, because all output goes into the opened workbook. Exceptions are not
        /// rethrown: they are shown in a message box, and the finally block closes the workbook.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        // Выполнение отчета
        public void Report3_avia(int year)
        {
                string ter1 = "";
                string subj = "";
                string msg1 = "";
                string year1 = "";
                string ter2 = "";
                // row0 is the fixed first data row of the first block. row is the working cursor
                // moved between blocks. row1 counts the rows already written, so row0 + row1 is
                // always the next free row in the first block.
                int row0 = 19;
                int row1 = 0;
                int row = 19;
                // row2 is the running number written in column A. It starts at 1 and keeps
                // counting across all lesn values, so numbering runs on without a break through
                // the whole report.
                int row2 = 1;
            // Инициализируем массив для подсчета итогов
                var countAll = new int[14, 2];
                // countAll keeps plan in column 0 and fact in column 1 for each of the fourteen
                // staff categories, in the order of the fifth block's cells. countAll2 keeps the
                // two hour sums shown in the first block's totals row.
                var countAll2 = new int[2];
                MyDataTable dtt, data, dtData;


                // The year is compared as a quoted text literal with Ter.year and avia_3.nYear in
                // every query below.
                year1 = year.ToString();
                // dx is declared outside the try so that the finally block can close a workbook
                // that an exception left open. It is set back to null after a normal close.
                EXL dx = null;
                try {
                    // Opens the template from GlobSet.TemplPath; every later cell read and write
                    // goes through this one EXL object.
                    dx = new EXL(GlobSet.TemplPath + "3_avia.xlt", true); // открываем шаблон Exel
                    dx.ActiveSheet = 1; // Делаем активный первый лист
                    // Selects the Ter rows of this year whose cod equals the cod of the Ter row
                    // whose id is SubjectCode. Quotes in the subject code are doubled, and a null
                    // code becomes an empty string.
                    dtt = VDB.SQLExec("select id, name, cod from Ter where Ter.year = '"+ year1 +"' and Ter. cod = (select cod from Ter WHERE id = '"
                                        + (SystemSet.SubjectCode ?? "").Replace("'", "''") + "')");
                    // If no territory matches, nothing is written, but the workbook is still
                    // finished and closed below.
                    if(dtt.Rows.Count != 0)
                    {
                        // Only the first returned row is used. ItemArray positions 0 and 1 follow
                        // the select order, so ter1 gets the id and subj gets the name.
                        ter1 = (dtt.Rows[0].ItemArray[0]).ToString();
                        subj = (dtt.Rows[0].ItemArray[1]).ToString();
                        // This counts every avia_3 record of the territory and year, not the
                        // distinct lesn values, because each record gets its own row in every
                        // block.
                        data = VDB.SQLExec("select lesn from avia_3 where ter = '" + ter1.Replace("'", "''") + "' and nYear = '" + year1 + "'");
                        int i;

                        // Определяем начальное и конечное значение шага(количество строк для хозяйства + одна строка пустая)
                        int step = 10 + data.Rows.Count;
                        // The template has five blocks of two data rows whose starts are 12 rows
                        // apart, and step = 10 + N keeps the block starts right once each block
                        // holds N rows. Example: for N = 5, step is 15 and Expand runs at rows 19,
                        // 34, 49, 64 and 79. Adding 3 rows to a block pushes the next block from
                        // 12 to 15 rows further down, so the cursor lands exactly on it.
                        if(data.Rows.Count > 2)
                        {
                            dx.Expand(row, 1, data.Rows.Count - 2);
                            //Расширям для хозяйств их количество -2 т.к. в шаблоне уже есть две строки
                            for (i = 0; i < 4; i++)
                            {
                                row = row + step;
                                dx.Expand(row, 1, data.Rows.Count - 2);
                            }
                        }
                        else // Если количество хозяйств меньше или равно 2
                        {
                            // With two or fewer records the spare template rows are deleted
                            // instead. Example: N = 1 gives step 11 and removes one row at 19, 30,
                            // 41, 52 and 63. N = 0 removes both rows of each block and gives step
                            // 10. Each deletion pulls the later blocks up, which is why the cursor
                            // moves by the new step and not by 12.
                            dx.DeleteRows(row, 2 - data.Rows.Count); // удаляем лишние строки
                            for (i = 0; i < 4; i++) //для всех остальных разделов
                            {
                                row = row + step; //переходим на начало следующего блока
                                dx.DeleteRows(row, 2 - data.Rows.Count);//удаляем лишние строки
                            }
                        }

                        // The resizing loops left the cursor on the fifth block, so it is moved
                        // back to the first data row before filling.
                        row = 19; //получаем начальное значение для вывода
                        // The distinct lesn values, sorted by name, set the grouping order. The
                        // record count used above for sizing stays as it was.
                        data = VDB.SQLExec("select distinct lesn from avia_3 where ter = '" + ter1.Replace("'", "''") + "' and nYear = '" + year1 + "' order by lesn");
                        // Цикл заполнения по хозяйствам
                        for (i = 0; i < data.Rows.Count; i++)
                        {
                            // ter2 holds the current lesn name. It is a key in the next query and
                            // is also the text written to column B in every block.
                            ter2 = data.GC(i,"lesn").ToString();
                            // Fetches all records of one lesn for the territory and year, sorted
                            // by cTipPodr and then cBase. The aliases are the names that the GC
                            // lookups below use. Quotes in both text keys are doubled.
                            msg1 = "select avia_3.cBase, avia_3.cTipPodr, avia_3.nObslPl as nObslPl, " +
                            " avia_3.nNazemKol as nNazKol, avia_3.nNazemHour as nNazH, " +
                            " avia_3.nVodnKol as nVodKol, avia_3.nVodnHour as nVodH, " +
                            " avia_3.nDostRab as nDostRab, " +
                            " avia_3.nVoznKol as nVoznKol, avia_3.nVoznpl as nVoznpl, avia_3.nVoznPokr as nVoznPokr, " +
                            " avia_3.nObnKol as nObnKol, " +
                            " avia_3.nLikvKol as nLikvKol, avia_3.nLikvPl as nLikvPl, " +
                            " avia_3.nLikvSamKol as nLikvSamKol, avia_3.nLikvSamPl as nLikvSamPl, " +
                            " avia_3.nLikvVneKol as nLikvVneKol, avia_3.nLikvVnePl as nLikvVnePl, " +
                            " avia_3.nLect as nLect, avia_3.nAnsh as nAnsh, " +
                            " avia_3.nLayBy as nLayBy, " +
                            " avia_3.nPostrDor as nPostrDor, avia_3.nRemDor as nRemDor, " +
                            " avia_3.nMinUstr as nMinUstr, avia_3.nMinUhod as nMinUhod, " +
                            " avia_3.nVodoem as nVod, avia_3.nNarush as nNarPPB, " +
                            " avia_3.nVinovnik as nVin, " +
                            " avia_3.nKomPhs as nKomPhs, avia_3.nPeoplePhs as nPeoplePhs," +
                            " avia_3.nTrakt as nTrakt, avia_3.nAgregat as nAgregat, " +
                            " avia_3.nPM as nPM, avia_3.nVezdehod as nVezdehod, " +
                            " avia_3.nAvtobus as nAvtobus, avia_3.nLegkov as nLegkov, " +
                            " avia_3.nMotobike as nMotobike, avia_3.nBenzovoz as nBenzovoz, " +
                            " avia_3.nTrailer as nTrailer, avia_3.nKater as nKater, " +
                            " avia_3.nGruzov as nGruzov, avia_3.nMotopompy as nMotopompy, " +
                            " avia_3.nBenzopily as nBenzopily, avia_3.nZagApparat as nZagApparat, " +
                            " avia_3.nVozduhoduv as nVozduhoduv, avia_3.nRantzOgnetush as nRantzOgnetush, " +
                            " avia_3.nHimikat as nHimikat, avia_3.nRadiostation as nRadiostation, " +
                            " avia_3.nBossPlan as nBossPlan, avia_3.nBossFact as nBossFact, " +
                            " avia_3.nZamPlan as nZamPlan, avia_3.nZamFact as nZamFact, " +
                            " avia_3.nMehanicPlan as nMehanicPlan, avia_3.nMehanicFact as nMehanicFact, " +
                            " avia_3.nZavSkladPlan as nZavSkladPlan, avia_3.nZavSkladFact as nZavSkladFact, " +
                            " avia_3.nVoditelPlan as nVoditelPlan, avia_3.nVoditelFact as nVoditelFact, " +
                            " avia_3.nShoferPlan as nShoferPlan, avia_3.nShoferFact as nShoferFact, " +
                            " avia_3.nBrigadirPlan as nBrigadirPlan, avia_3.nBrigadirFact as nBrigadirFact, " +
                            " avia_3.nRabochiePlan as nRabochiePlan, avia_3.nRabochieFact as nRabochieFact, " +
                            " avia_3.nRadiomanPlan as nRadiomanPlan, avia_3.nRadiomanFact as nRadiomanFact, " +
                            " avia_3.nSlesarPlan as nSlesarPlan, avia_3.nSlesarFact as nSlesarFact, " +
                            " avia_3.nKapitanPlan as nKapitanPlan, avia_3.nKapitanFact as nKapitanFact, " +
                            " avia_3.nMatrosPlan as nMatrosPlan, avia_3.nMatrosFact as nMatrosFact, " +
                            " avia_3.nStorogPlan as nStorogPlan, avia_3.nStorogFact as nStorogFact, " +
                            " avia_3.nProchPlan as nProchPlan, avia_3.nProchFact as nProchFact " +
                            " from avia_3 " +
                            " where avia_3.ter = '" + ter1.Replace("'", "''") + "' " +
                            " and avia_3.lesn = '" + ter2.Replace("'", "''") + "' " +
                            " and avia_3.nYear = '" + year1 + "' " +
                            " order by avia_3.cTipPodr, avia_3.cBase";
                            dtData = VDB.SQLExec(msg1);

                            // Проверяем, если данные есть, то обрабатываем их
                            if(dtData.Rows.Count != 0)
                            {
                                //Цикл заполнения по базам хозяйства
                                for (int j = 0; j < dtData.Rows.Count; j++)
                                {
                                    // row0 - первая строка таблицы
                                    // row1 - одна пустая строка
                                    row = row0 + row1;

                                    // The first block gets one row per record: running number,
                                    // lesn name, base, unit type, area, and the ground and water
                                    // counts and hours. The same row offset is then reused in the
                                    // next four blocks by adding step. Example: with step 13 and
                                    // row1 = 1, the record goes to rows 20, 33, 46, 59 and 72.
                                    dx.Ins("A" + row, row2);
                                    dx.Ins("B" + row, ter2);
                                    dx.Ins("C" + row, (dtData.GC(j,"cBase").ToString()));
                                    dx.Ins("L" + row, (dtData.GC(j, "cTipPodr").ToString()));
                                    dx.Ins("S" + row, dtData.GCDecimal(j, "nObslPl"));
                                    dx.Ins("U" + row, Convert.ToInt32(dtData.GC(j, "nNazKol")));
                                    dx.Ins("V" + row, Convert.ToInt32(dtData.GC(j, "nNazH")));
                                    dx.Ins("W" + row, Convert.ToInt32(dtData.GC(j, "nVodKol")));
                                    dx.Ins("X" + row, Convert.ToInt32(dtData.GC(j, "nVodH")));
                                    dx.Ins("Y" + row, Convert.ToInt32(dtData.GC(j, "nDostRab")));
                                    // Заполняем строку итогов по полям: Наземная охр.лес,послед, Затраты времени
                                    {
                                        // Only the two hour columns are summed. The other values
                                        // in the first block have no entry in the totals row.
                                        countAll2[0] += Convert.ToInt32(dtData.GC(j, "nNazH"));
                                        countAll2[1] += Convert.ToInt32(dtData.GC(j, "nVodH"));
                                    }

                                    // The second block holds counts and areas in columns C to Y.
                                    // Area values are written as double and counts as int.
                                    row = row + step;
                                    dx.Ins("A" + row, row2);
                                    dx.Ins("B" + row, ter2);
                                    dx.Ins("C" + row, Convert.ToInt32(dtData.GC(j,"nVoznKol")));
                                    dx.Ins("G" + row, Convert.ToDouble(dtData.GC(j,"nVoznPl")));
                                    dx.Ins("J" + row, Convert.ToDouble(dtData.GC(j,"nVoznPokr")));
                                    dx.Ins("M" + row, Convert.ToInt32(dtData.GC(j,"nObnKol")));
                                    dx.Ins("O" + row, Convert.ToInt32(dtData.GC(j,"nLikvKol")));
                                    dx.Ins("Q" + row, Convert.ToDouble(dtData.GC(j,"nLikvPl")));
                                    dx.Ins("S" + row, Convert.ToInt32(dtData.GC(j,"nLikvSamKol")));
                                    dx.Ins("U" + row, Convert.ToDouble(dtData.GC(j,"nLikvSamPl")));
                                    dx.Ins("W" + row, Convert.ToInt32(dtData.GC(j,"nLikvVneKol")));
                                    dx.Ins("Y" + row, Convert.ToDouble(dtData.GC(j,"nLikvVnePl")));

                                    // The third block covers nLect through nPeoplePhs. The
                                    // nPostrDor, nRemDor, nMinUstr and nMinUhod values are written
                                    // as double and the rest as int.
                                    row = row + step;
                                    dx.Ins("A" + row, row2);
                                    dx.Ins("B" + row, ter2);
                                    dx.Ins("C" + row, Convert.ToInt32(dtData.GC(j,"nLect")));
                                    dx.Ins("E" + row, Convert.ToInt32(dtData.GC(j,"nAnsh")));
                                    dx.Ins("H" + row, Convert.ToInt32(dtData.GC(j,"nLayBy")));
                                    dx.Ins("J" + row, Convert.ToDouble(dtData.GC(j,"nPostrDor")));
                                    dx.Ins("L" + row, Convert.ToDouble(dtData.GC(j,"nRemDor")));
                                    dx.Ins("N" + row, Convert.ToDouble(dtData.GC(j,"nMinUstr")));
                                    dx.Ins("P" + row, Convert.ToDouble(dtData.GC(j,"nMinUhod")));
                                    dx.Ins("R" + row, Convert.ToInt32(dtData.GC(j,"nVod")));
                                    dx.Ins("T" + row, Convert.ToInt32(dtData.GC(j,"nNarPPB")));
                                    dx.Ins("V" + row, Convert.ToInt32(dtData.GC(j,"nVin")));
                                    dx.Ins("X" + row, Convert.ToInt32(dtData.GC(j,"nKomPhs")));
                                    dx.Ins("Y" + row, Convert.ToInt32(dtData.GC(j,"nPeoplePhs")));

                                    // The fourth block gets one integer per equipment column, from
                                    // C to Z. The closing totals loop writes nothing for this
                                    // block.
                                    row = row + step;
                                    dx.Ins("A" + row, row2);
                                    dx.Ins("B" + row, ter2);
                                    dx.Ins("C" + row, Convert.ToInt32(dtData.GC(j,"nTrakt")));
                                    dx.Ins("E" + row, Convert.ToInt32(dtData.GC(j,"nAgregat")));
                                    dx.Ins("G" + row, Convert.ToInt32(dtData.GC(j,"nPM")));
                                    dx.Ins("H" + row, Convert.ToInt32(dtData.GC(j,"nVezdehod")));
                                    dx.Ins("J" + row, Convert.ToInt32(dtData.GC(j,"nAvtobus")));
                                    dx.Ins("L" + row, Convert.ToInt32(dtData.GC(j,"nLegkov")));
                                    dx.Ins("N" + row, Convert.ToInt32(dtData.GC(j,"nMotobike")));
                                    dx.Ins("O" + row, Convert.ToInt32(dtData.GC(j,"nBenzovoz")));
                                    dx.Ins("P" + row, Convert.ToInt32(dtData.GC(j,"nTrailer")));
                                    dx.Ins("R" + row, Convert.ToInt32(dtData.GC(j,"nKater")));
                                    dx.Ins("S" + row, Convert.ToInt32(dtData.GC(j,"nGruzov")));
                                    dx.Ins("T" + row, Convert.ToInt32(dtData.GC(j,"nMotopompy")));
                                    dx.Ins("U" + row, Convert.ToInt32(dtData.GC(j,"nBenzopily")));
                                    dx.Ins("V" + row, Convert.ToInt32(dtData.GC(j,"nZagApparat")));
                                    dx.Ins("W" + row, Convert.ToInt32(dtData.GC(j,"nVozduhoduv")));
                                    dx.Ins("X" + row, Convert.ToInt32(dtData.GC(j,"nRantzOgnetush")));
                                    dx.Ins("Y" + row, Convert.ToInt32(dtData.GC(j,"nHimikat")));
                                    dx.Ins("Z" + row, Convert.ToInt32(dtData.GC(j,"nRadiostation")));

                                    // In the fifth block each staff cell is the text "plan / fact"
                                    // built by string concatenation. For plan 3 and fact 2 the
                                    // cell gets "3 / 2", not a number.
                                    row = row + step;
                                    dx.Ins("A" + row, row2);
                                    dx.Ins("B" + row, ter2);
                                    dx.Ins("C" + row,
                                        (dtData.GC(j,"nBossPlan")) + " / " + (dtData.GC(j,"nBossFact")));
                                    dx.Ins("E" + row,
                                        ((dtData.GC(j,"nZamPlan")).ToString() + " / " + (dtData.GC(j,"nZamFact"))));
                                    dx.Ins("G" + row,
                                        ((dtData.GC(j,"nMehanicPlan")).ToString() + " / " +
                                            (dtData.GC(j,"nMehanicFact"))));
                                    dx.Ins("I" + row,
                                        ((dtData.GC(j,"nZavSkladPlan")).ToString() + " / " + (dtData.GC(j,"nZavSkladFact"))));
                                    dx.Ins("K" + row,
                                        ((dtData.GC(j,"nVoditelPlan")).ToString() + " / " + (dtData.GC(j,"nVoditelFact"))));
                                    dx.Ins("M" + row,
                                        ((dtData.GC(j,"nShoferPlan")).ToString() + " / " + (dtData.GC(j,"nShoferFact"))));
                                    dx.Ins("O" + row,
                                        ((dtData.GC(j,"nBrigadirPlan")).ToString() + " / " + (dtData.GC(j,"nBrigadirFact"))));
                                    dx.Ins("Q" + row,
                                        ((dtData.GC(j,"nRabochiePlan")).ToString() + " / " + (dtData.GC(j,"nRabochieFact"))));
                                    dx.Ins("S" + row,
                                        ((dtData.GC(j,"nRadiomanPlan")).ToString() + " / " + (dtData.GC(j,"nRadiomanFact"))));
                                    dx.Ins("U" + row,
                                        ((dtData.GC(j,"nSlesarPlan")).ToString() + " / " + (dtData.GC(j,"nSlesarFact"))));
                                    dx.Ins("W" + row,
                                        ((dtData.GC(j,"nKapitanPlan")).ToString() + " / " + (dtData.GC(j,"nKapitanFact"))));
                                    dx.Ins("X" + row,
                                        ((dtData.GC(j,"nMatrosPlan")).ToString() + " / " + (dtData.GC(j,"nMatrosFact"))));
                                    dx.Ins("Y" + row,
                                        ((dtData.GC(j,"nStorogPlan")).ToString() + " / " + (dtData.GC(j,"nStorogFact"))));
                                    dx.Ins("Z" + row,
                                        ((dtData.GC(j,"nProchPlan")).ToString() + " / " + (dtData.GC(j,"nProchFact"))));

                                    {
                                        // Заполняем строку итогов по штатному составу: Босс, НОВС, Мех. и т.д.
                                        {
                                            // The same fourteen plan/fact pairs are summed in the
                                            // order of the cells above, so index k of countAll
                                            // matches the k-th staff cell of the fifth block.
                                            countAll[0,0] += Convert.ToInt32(dtData.GC(j,"nBossPlan"));
                                                countAll[0,1] += Convert.ToInt32(dtData.GC(j,"nBossFact"));
                                            countAll[1,0] += Convert.ToInt32(dtData.GC(j,"nZamPlan"));
                                                countAll[1,1] += Convert.ToInt32(dtData.GC(j,"nZamFact"));
                                            countAll[2,0] += Convert.ToInt32(dtData.GC(j,"nMehanicPlan"));
                                                countAll[2,1] += Convert.ToInt32(dtData.GC(j,"nMehanicFact"));
                                            countAll[3,0] += Convert.ToInt32(dtData.GC(j,"nZavSkladPlan"));
                                                countAll[3,1] += Convert.ToInt32(dtData.GC(j,"nZavSkladFact"));
                                            countAll[4,0] += Convert.ToInt32(dtData.GC(j,"nVoditelPlan"));
                                                countAll[4,1] += Convert.ToInt32(dtData.GC(j,"nVoditelFact"));
                                            countAll[5,0] += Convert.ToInt32(dtData.GC(j,"nShoferPlan"));
                                                countAll[5,1] += Convert.ToInt32(dtData.GC(j,"nShoferFact"));
                                            countAll[6,0] += Convert.ToInt32(dtData.GC(j,"nBrigadirPlan"));
                                                countAll[6,1] += Convert.ToInt32(dtData.GC(j,"nBrigadirFact"));
                                            countAll[7,0] += Convert.ToInt32(dtData.GC(j,"nRabochiePlan"));
                                                countAll[7,1] += Convert.ToInt32(dtData.GC(j,"nRabochieFact"));
                                            countAll[8,0] += Convert.ToInt32(dtData.GC(j,"nRadiomanPlan"));
                                                countAll[8,1] += Convert.ToInt32(dtData.GC(j,"nRadiomanFact"));
                                            countAll[9,0] += Convert.ToInt32(dtData.GC(j,"nSlesarPlan"));
                                                countAll[9,1] += Convert.ToInt32(dtData.GC(j,"nSlesarFact"));
                                            countAll[10,0] += Convert.ToInt32(dtData.GC(j,"nKapitanPlan"));
                                                countAll[10,1] += Convert.ToInt32(dtData.GC(j,"nKapitanFact"));
                                            countAll[11,0] += Convert.ToInt32(dtData.GC(j,"nMatrosPlan"));
                                                countAll[11,1] += Convert.ToInt32(dtData.GC(j,"nMatrosFact"));
                                            countAll[12,0] += Convert.ToInt32(dtData.GC(j,"nStorogPlan"));
                                                countAll[12,1] += Convert.ToInt32(dtData.GC(j,"nStorogFact"));
                                            countAll[13,0] += Convert.ToInt32(dtData.GC(j,"nProchPlan"));
                                                countAll[13,1] += Convert.ToInt32(dtData.GC(j,"nProchFact"));
                                        }
                                        // Both counters move on only after all five blocks are
                                        // written, which keeps this record's row at the same
                                        // offset in every block.
                                        row1++;
                                        row2++;
                                    }
                                }
                            }
                            // Есди данных по хозяйству нет, то оставляем соответствующие поля пустыми
                            else
                            {
                                // A lesn with no records still gets one row holding its number and
                                // name in all five blocks. Here the j loop counts blocks, not
                                // records.
                                row = row0 + row1;

                                dx.Ins("A" + row, row2);
                                dx.Ins("B" + row, ter2);

                                for (int j = 0; j < 4; j++)
                                {
                                    row = row + step;
                                    dx.Ins("A" + row, row2);
                                    dx.Ins("B" + row, ter2);
                                }

                                // This row counts like a record row, so the next lesn starts one
                                // row lower.
                                row1++;
                                row2++;
                            }
                        }

                        // Заполняем строку итогов вручную
                        row = row0 + row1;
                        // Totals go to the first row after the data in each block, which is
                        // reached by adding step each time. Only the first block (i2 = 0) and the
                        // fifth block (i2 = 4) get values. Example: with 3 rows written and step
                        // 13, the totals rows are 22, 35, 48, 61 and 74.
                        for (int i2 = 0; i2 < 5; i2++)
                        {
                            // Итоги для наземной и водной охраны леса
                            if (i2 == 0)
                            {
                                // Columns V and X are the same columns where each record's nNazH
                                // and nVodH were written in the first block.
                                dx.Ins("V" + row, Convert.ToInt32(countAll2[0]));
                                dx.Ins("X" + row, Convert.ToInt32(countAll2[1]));
                            }
                            // Итоги для работающих по кадрам
                            if (i2 == 4)
                            {
                                // Staff totals use the same "plan / fact" text and the same column
                                // layout as the record rows.
                                dx.Ins("C" + row, countAll[0,0] + " / " + countAll[0,1]);
                                dx.Ins("E" + row, countAll[1,0] + " / " + countAll[1,1]);
                                dx.Ins("G" + row, countAll[2,0] + " / " + countAll[2,1]);
                                dx.Ins("I" + row, countAll[3,0] + " / " + countAll[3,1]);
                                dx.Ins("K" + row, countAll[4,0] + " / " + countAll[4,1]);
                                dx.Ins("M" + row, countAll[5,0] + " / " + countAll[5,1]);
                                dx.Ins("O" + row, countAll[6,0] + " / " + countAll[6,1]);
                                dx.Ins("Q" + row, countAll[7,0] + " / " + countAll[7,1]);
                                dx.Ins("S" + row, countAll[8,0] + " / " + countAll[8,1]);
                                dx.Ins("U" + row, countAll[9,0] + " / " + countAll[9,1]);
                                dx.Ins("W" + row, countAll[10,0] + " / " + countAll[10,1]);
                                dx.Ins("X" + row, countAll[11,0] + " / " + countAll[11,1]);
                                dx.Ins("Y" + row, countAll[12,0] + " / " + countAll[12,1]);
                                dx.Ins("Z" + row, countAll[13,0] + " / " + countAll[13,1]);
                            }
                            row = row + step;
                        }
                        // The header is written after the data and goes to the first sheet again.
                        dx.ActiveSheet = 1;
                        // subj is the Ter name from the first query. ControlDepartment and the
                        // organisation name that GetOrgName returns for ter1 fill the next header
                        // cells.
                        dx.Ins("B2", subj);
                        dx.Ins("B4", SystemSet.ControlDepartment);
                        dx.Ins("B6", GetOrgName(ter1));
                        // The title in A9 is read from the template and its "____" placeholder is
                        // replaced with the year. The rest of the cell's text is kept, and the
                        // result is written back.
                        msg1 = dx.GetValue("A9").ToString();
                        msg1 = msg1.Replace("____", year1);
                        dx.Ins("A9", msg1);
                    }
                    // Done runs even when no territory was found, so the unfilled template is
                    // still finished.
                    dx.Done();
                    // Закрываем файл Excell
                    dx.Dispose();
                    // Clearing dx tells the finally block that the workbook is already disposed,
                    // so CloseIt and Dispose are not called a second time.
                    dx = null; 
            }
             catch (Exception exc)
                {
                    // The message box is raised through BeginInvoke on the main form, so it runs
                    // on that form's thread and the report does not wait for it. A
                    // ThreadAbortException is recognised by its type name and is not shown.
                    if(exc.GetType().Name != "ThreadAbortException") GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult,System.Windows.Forms.Form,string,IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show), GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + exc.Message, IMsgBox.MsgBoxType.Exclamation);
                }
            finally
            {
                    // dx is non-null here only when an exception left the workbook open; it is
                    // then closed and disposed.
                    if(dx != null){dx.CloseIt();dx.Dispose();}
            }
        }
        #endregion
    }
}
