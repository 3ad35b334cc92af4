/*
 * Builds two yearly Excel reports from SQLite tables. Each method opens a template, queries rows
 * for the current subject's territory in the chosen year, and writes them into fixed cells of
 * sheet 1. Both methods run the data query and the territory lookup, fill header cells A1, A3 and
 * A6 only when the territory is found, then call Done and Dispose. Table 4 reads one row of
 * reported and average values into columns C and D, and adds a column E value from Percent when
 * both are nonzero. Table 5 copies a whole result set into a block starting at row 12 and numbers
 * its rows. Errors are shown through the main form, and the finally block closes any workbook left
 * open.
 */
#pragma warning disable 0108, 0109
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using Common;
using Common.MsgBox;
using DataBaseSQLite;
using Sets;

namespace Reporting
{
	public partial class ReportHandlers 
	{
		#region Таблица 4. Показатели пожароопасного сезона

		/// <summary>
		/// Writes table 4 for the given year. Rows 11–14 and 22–29 are independent pairs of a
		/// reported value in C and an average in D. Rows 16–21 are detection shares that also feed
		/// the totals in row 15. Exceptions are caught and not rethrown, so a caller gets no sign
		/// of failure other than the message box.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		public void Reporttable_4(int year)
		{
			EXL exl = null;
			try
			{
				// The same text goes into every query and into the A6 title. One subquery compares
				// it to Ter.year unquoted, while the other comparisons quote it.
				string selectYear = year.ToString();

				exl = new EXL(GlobSet.TemplPath + "table_6.xlt", true);
				// Data rows belong to the territory of the chosen year whose cod matches the
				// subject, filtered by the chosen year in nYear. Only the first returned row is
				// read. The IFNULL calls turn missing large-fire values into 0, so C28, D28, C29
				// and D29 are always written, but their percentages are skipped.
				MyDataTable dtDat = VDB.SQLExec("SELECT id, ter, nYear, nProdOtch, nProdSr, nNaprOtch, nNaprSr, nPlOtch, nPlSr, nPokrOtch, nPokrSr, " +
					"PercDetectByLar, PercDetectByLarAvg5Year, PercDetectByGroundPatrool, PercDetectByGroundPatroolAvg5Year," +
					"PercDetectBySpace, PercDetectBySpaceAvg5Year, PercDetectByVideo, PercDetectByVideoAvg5Year, PercDetectByObservPoint, PercDetectByObservPointAvg5Year, PercDetectByOther, " +
					"PercDetectByOtherAvg5Year, nKolOtchVs, nKolSrVs, nPlOtchVs, nPlSrVs, nVerhOtch, nVerhSr, nVerhPlOtch, nVerhPlSr, nTorfOtch, " +
					"nTorfSr, nTorfPlOtch, nTorfPlSr, IFNULL(nBigOtch, 0) as nBigOtch, IFNULL(nBigSr, 0) as nBigSr, IFNULL(nBigPlOtch, 0) as nBigPlOtch, " +
					"IFNULL(nBigPlSr, 0) as nBigPlSr " +
					"FROM table_4 WHERE (ter = (SELECT id FROM Ter WHERE (year = " + selectYear +
					") AND (cod = (select cod from Ter WHERE id = '" + SystemSet.SubjectCode +
					"')) limit 1)) and (nYear ='" + selectYear + "')");

				// The organisation is looked up by the chosen year too. If none
				// is found, the template is still finished with no data filled in.
				MyDataTable dtOrg = VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + selectYear +
					"' and Ter. cod = (select cod from Ter WHERE id = '" + SystemSet.SubjectCode + "')");
				// When several Ter rows share the cod for this year, only the first supplies the
				// name and id written to the header.
				if (dtOrg.Rows.Count != 0)
				{
					string orgId = dtOrg.GC(0, "id").ToString();

					exl.ActiveSheet = 1;
					exl.Ins("A1", dtOrg.GC(0, "name").ToString());
					exl.Ins("A3", GetOrgName(orgId));
					exl.Ins("A6", "Показатели пожароопасного сезона за " + selectYear + " год");

					// xOtch holds the reported value and xSr the average for the current row. Both
					// are reset to 0 before every row, so a missing value cannot let the previous
					// row's number pass the nonzero test for column E.
					double xOtch = 0;
					double xSr = 0;

					if (dtDat.Rows.Count != 0)
					{
						// Empty text marks a missing field: the cell keeps its template content
						// and the variable stays 0, which also suppresses E11. Example: nProdOtch
						// 12 with nProdSr empty writes only C11 = 12.
						if (!string.IsNullOrEmpty(dtDat.GC(0, "nProdOtch").ToString()))
						{
							xOtch = Convert.ToInt32(dtDat.GC(0, "nProdOtch"));
							exl.Ins("C11", xOtch);
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "nProdSr").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "nProdSr"));
							exl.Ins("D11", xSr);
						}

						// Percent is called only when both values are nonzero, so column E stays
						// as in the template whenever either side is missing or zero.
						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E11", Percent(xOtch, xSr));
						}

						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "nNaprOtch").ToString()))
						{
							xOtch = Convert.ToDouble(dtDat.GC(0, "nNaprOtch"));
							exl.Ins("C12", xOtch);
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "nNaprSr").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "nNaprSr"));
							exl.Ins("D12", xSr);
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E12", Percent(xOtch, xSr));
						}

						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "nPlOtch").ToString()))
						{
							xOtch = Convert.ToDouble(dtDat.GC(0, "nPlOtch"));
							exl.Ins("C13", xOtch);
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "nPlSr").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "nPlSr"));
							exl.Ins("D13", xSr);
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E13", Percent(xOtch, xSr));
						}

						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "nPokrOtch").ToString()))
						{
							xOtch = Convert.ToDouble(dtDat.GC(0, "nPokrOtch"));
							exl.Ins("C14", xOtch);
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "nPokrSr").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "nPokrSr"));
							exl.Ins("D14", xSr);
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E14", Percent(xOtch, xSr));
						}

						//4.1
						xOtch = 0;
						xSr = 0;
						// These totals accumulate only the detection shares present in rows 16–21;
						// a missing share adds nothing.
						double xTotalOtch = 0;
						double xTotalSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "PercDetectByLar").ToString()))
						{
							xOtch = Convert.ToDouble(dtDat.GC(0, "PercDetectByLar"));
							exl.Ins("C16", xOtch);
							xTotalOtch = xTotalOtch + xOtch;
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "PercDetectByLarAvg5Year").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "PercDetectByLarAvg5Year"));
							exl.Ins("D16", xSr);
							xTotalSr = xTotalSr + xSr;
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E16", Percent(xOtch, xSr));
						}

						//4.2
						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "PercDetectByGroundPatrool").ToString()))
						{
							xOtch = Convert.ToDouble(dtDat.GC(0, "PercDetectByGroundPatrool"));
							exl.Ins("C17", xOtch);
							xTotalOtch = xTotalOtch + xOtch;
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "PercDetectByGroundPatroolAvg5Year").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "PercDetectByGroundPatroolAvg5Year"));
							exl.Ins("D17", xSr);
							xTotalSr = xTotalSr + xSr;
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E17", Percent(xOtch, xSr));
						}

						//4.3
						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "PercDetectBySpace").ToString()))
						{
							xOtch = Convert.ToDouble(dtDat.GC(0, "PercDetectBySpace"));
							exl.Ins("C18", xOtch);
							xTotalOtch = xTotalOtch + xOtch;
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "PercDetectBySpaceAvg5Year").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "PercDetectBySpaceAvg5Year"));
							exl.Ins("D18", xSr);
							xTotalSr = xTotalSr + xSr;
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E18", Percent(xOtch, xSr));
						}

						//4.4
						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "PercDetectByVideo").ToString()))
						{
							xOtch = Convert.ToDouble(dtDat.GC(0, "PercDetectByVideo"));
							exl.Ins("C19", xOtch);
							xTotalOtch = xTotalOtch + xOtch;
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "PercDetectByVideoAvg5Year").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "PercDetectByVideoAvg5Year"));
							exl.Ins("D19", xSr);
							xTotalSr = xTotalSr + xSr;
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E19", Percent(xOtch, xSr));
						}

						//4.5
						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "PercDetectByObservPoint").ToString()))
						{
							xOtch = Convert.ToDouble(dtDat.GC(0, "PercDetectByObservPoint"));
							exl.Ins("C20", xOtch);
							xTotalOtch = xTotalOtch + xOtch;
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "PercDetectByObservPointAvg5Year").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "PercDetectByObservPointAvg5Year"));
							exl.Ins("D20", xSr);
							xTotalSr = xTotalSr + xSr;
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E20", Percent(xOtch, xSr));
						}

						//4.6
						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "PercDetectByOther").ToString()))
						{
							xOtch = Convert.ToDouble(dtDat.GC(0, "PercDetectByOther"));
							exl.Ins("C21", xOtch);
							xTotalOtch = xTotalOtch + xOtch;
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "PercDetectByOtherAvg5Year").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "PercDetectByOtherAvg5Year"));
							exl.Ins("D21", xSr);
							xTotalSr = xTotalSr + xSr;
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E21", Percent(xOtch, xSr));
						}

						// Row 15 is written only after rows 16–21 because it needs their sums.
						// Unlike every other row, its E cell is filled even when a total is 0.
						// Example: shares 50, 30 and 20 in C16–C18 with the rest empty give C15 =
						// 100.
						exl.Ins("C15", xTotalOtch);
						exl.Ins("D15", xTotalSr);
						exl.Ins("E15", Percent(xTotalOtch, xTotalSr));

						// The reset matters again here: an empty nKolOtchVs must not reuse the
						// last detection share when E22 is decided.
						xOtch = 0;
						xSr = 0;
						//Количество вспыхнувших пожаров
						if (!string.IsNullOrEmpty(dtDat.GC(0, "nKolOtchVs").ToString()))
						{
							xOtch = Convert.ToInt32(dtDat.GC(0, "nKolOtchVs"));
							exl.Ins("C22", xOtch);
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "nKolSrVs").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "nKolSrVs"));
							exl.Ins("D22", xSr);
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E22", Percent(xOtch, xSr));
						}

						//Площадь лесопокрытой земли на вспыхнувших пожарах
						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "nPlOtchVs").ToString()))
						{
							xOtch = Convert.ToDouble(dtDat.GC(0, "nPlOtchVs"));
							exl.Ins("C23", xOtch);
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "nPlSrVs").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "nPlSrVs"));
							exl.Ins("D23", xSr);
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E23", Percent(xOtch, xSr));
						}

						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "nVerhOtch").ToString()))
						{
							xOtch = Convert.ToInt32(dtDat.GC(0, "nVerhOtch"));
							exl.Ins("C24", xOtch);
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "nVerhSr").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "nVerhSr"));
							exl.Ins("D24", xSr);
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E24", Percent(xOtch, xSr));
						}

						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "nVerhPlOtch").ToString()))
						{
							xOtch = Convert.ToDouble(dtDat.GC(0, "nVerhPlOtch"));
							exl.Ins("C25", xOtch);
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "nVerhPlSr").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "nVerhPlSr"));
							exl.Ins("D25", xSr);
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E25", Percent(xOtch, xSr));
						}

						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "nTorfOtch").ToString()))
						{
							xOtch = Convert.ToInt32(dtDat.GC(0, "nTorfOtch"));
							exl.Ins("C26", xOtch);
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "nTorfSr").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "nTorfSr"));
							exl.Ins("D26", xSr);
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E26", Percent(xOtch, xSr));
						}

						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "nTorfPlOtch").ToString()))
						{
							xOtch = Convert.ToDouble(dtDat.GC(0, "nTorfPlOtch"));
							exl.Ins("C27", xOtch);
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "nTorfPlSr").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "nTorfPlSr"));
							exl.Ins("D27", xSr);
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E27", Percent(xOtch, xSr));
						}

						//Количество крупных лесных пожаров
						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "nBigOtch").ToString()))
						{
							xOtch = Convert.ToInt32(dtDat.GC(0, "nBigOtch"));
							exl.Ins("C28", xOtch);
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "nBigSr").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "nBigSr"));
							exl.Ins("D28", xSr);
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E28", Percent(xOtch, xSr));
						}

						//Площадь лесопокрытой земли, пройденной крупными лесными пожарами
						xOtch = 0;
						xSr = 0;
						if (!string.IsNullOrEmpty(dtDat.GC(0, "nBigPlOtch").ToString()))
						{
							xOtch = Convert.ToDouble(dtDat.GC(0, "nBigPlOtch"));
							exl.Ins("C29", xOtch);
						}

						if (!string.IsNullOrEmpty(dtDat.GC(0, "nBigPlSr").ToString()))
						{
							xSr = Convert.ToDouble(dtDat.GC(0, "nBigPlSr"));
							exl.Ins("D29", xSr);
						}

						if (xOtch != 0 && xSr != 0)
						{
							exl.Ins("E29", Percent(xOtch, xSr));
						}
					}
				}

				// On success Done and Dispose run here and exl is set to null, so the finally
				// block does not close or dispose it a second time. An exception before this point
				// leaves exl set, and the finally block calls CloseIt and Dispose instead.
				exl.Done();
				exl.Dispose();
				exl = null;
			}
			catch (Exception ex)
			{
				// The exception type is compared by name: a thread abort ends the report without a
				// message, and any other error is shown with its text.
				if (ex.GetType().Name != "ThreadAbortException")
				{
				    // BeginInvoke queues MsgBox.Show onto the main form's thread and returns at
				    // once, so this method does not wait for the user to close the box.
				    GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, Form, string, IMsgBox.MsgBoxType>(MsgBox.Show), GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, IMsgBox.MsgBoxType.MbError);
				}
			}
			finally
			{
				if (exl != null)
				{
					// CloseIt runs only on the failure path, and always before Dispose.
					exl.CloseIt();
					exl.Dispose();
				}
			}
		}

		#endregion
	
		#region Таблица 5. Выполнение периодичности (кратностей) авиапатрулирования

		/// <summary>
		/// Writes table 5 for the given year: one spreadsheet row per table_5 record of the
		/// subject's territory, with column A numbered and the query columns written from column B.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public void Reporttable_5(int year)
		{
			EXL exl = null;
			
			try
			{
				string selectYear = year.ToString();

				exl = new EXL(GlobSet.TemplPath + "table_9.xlt", true);
				// The LEFT OUTER JOIN keeps table_5 rows whose alo has no ALO match, giving them a
				// null sokr. SQLite sorts nulls first in ascending order, so such rows come at the
				// top. The columns sokr, nOsmPl, nRasKr, nNaznKr and nFactKr are passed to InsData
				// in this order.
				MyDataTable dt = VDB.SQLExec("SELECT ALO.sokr, table_5.nOsmPl, table_5.nRasKr, table_5.nNaznKr, table_5.nFactKr FROM table_5 LEFT OUTER JOIN " +
													 "ALO ON table_5.alo = ALO.id WHERE (ter = (SELECT id FROM Ter WHERE (year = " + selectYear +
													 ") AND (cod = (select cod from Ter WHERE id = '" + SystemSet.SubjectCode + "')) limit 1)) and (nYear ='" +
													 selectYear + "') order by ALO.sokr");
				// The count is taken before the territory lookup and drives both Expand and the
				// numbering loop. With zero records the loop writes nothing.
				int rows = dt.Rows.Count;

				MyDataTable dtOrg = VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + selectYear +
				                                "' and Ter. cod = (select cod from Ter WHERE id = '" + SystemSet.SubjectCode + "')");
				if (dtOrg.Rows.Count != 0)
				{
					string orgId = dtOrg.GC(0, "id").ToString();

					exl.ActiveSheet = 1;
					exl.Ins("A1", dtOrg.GC(0, "name").ToString());
					exl.Ins("A3", GetOrgName(orgId));
					exl.Ins("A6", "Выполнение периодичности (кратностей) авиапатрулирования за " + selectYear + " год");

					// Expand gets start row 12 and the record count before InsData writes the
					// records at B12. The loop then numbers the same rows.
					exl.Expand(12, rows);
					exl.InsData("B12", dt);

					for (int i = 0; i < rows; i++)
					{
						// Numbers are 1-based and written as invariant-culture text. Example:
						// three records give A12 = "1", A13 = "2", A14 = "3".
						exl.Ins("A" + (12 + i), (i + 1).ToString(CultureInfo.InvariantCulture));
					}

				}

				exl.Done();
				exl.Dispose();
				exl = null;
			}
			catch (Exception ex)
			{
				// Same handling as table 4: a thread abort is passed over, and any other error is
				// queued to the main form as an error box.
				if (ex.GetType().Name != "ThreadAbortException")
				{
                    GlobSet.CMFC.TheForm.BeginInvoke(new SimpleRetTemplate4<IMsgBox.MsgBoxResult, Form, string, IMsgBox.MsgBoxType>(MsgBox.Show), GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, IMsgBox.MsgBoxType.MbError);
				}
			}
			finally
			{
				// exl is non-null here only when an exception came before the success path cleared
				// it. CloseIt then runs before Dispose.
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
