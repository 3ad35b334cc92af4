/*
 * Builds two Excel reports from SQLite tables for the territory that shares a cod with
 * SystemSet.SubjectCode in the requested year. Report4_avia writes one block per Prinad group with
 * one or two rows per area from avia_4. Report6_avia writes a 12-month grid of days/fires pairs
 * per area from avia_6, then a monthly total for all areas and a grand total row. Both open an
 * .xlt template through EXL, widen it with Expand, fill cells with Ins/InsData and finish with
 * Done. ClearTable resets the 12-row month grid that Report6_avia reuses for every area.
 */
using System;
using Sets;
using Interfaces.IMsgBox;
using System.Diagnostics.CodeAnalysis;
using System.Data;
using Common;
using DataBaseSQLite;
using System.Threading;
using Data.GalnoLin.Model;
using System.Linq;

namespace Reporting
{
	public partial class ReportHandlers
	{
		/// <summary>
		/// tip 0 lists only areas that have avia_4 rows for the group. Any other tip lists every
		/// active area of the territory for the year whose cod has characters five and six other
		/// than '00'; areas without data still get a numbered label row.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		public void Report4_avia(int year, int tip)
		{
			string id_ter = "";
			string terr = "";
			string prin = "";
			string query = "";
			string nYear = "";
			string nYear1 = "";
			string s = "";
			string alo = "";
			string alo1 = "";
			string cod1 = "";
			// Sheet row cursor; 18 is the first row written, and it moves down as group and area
			// rows are filled or deleted.
			int n = 18;
			// nData numbers area rows consecutively across all groups and is not restarted per
			// group. nStroka holds the group's Prinad.cod, which decides whether each area keeps a
			// second row.
			int nData = 1; int nStroka = 0;
			MyDataTable dt_ter, dt_area, dt_prin, dt_avia;
			EXL exl = null;
			nYear = year.ToString();
			try
			{
				exl = new EXL(Sets.GlobSet.TemplPath + "4_avia.xlt", true);
				exl.ActiveSheet = 1;
				// The inner select takes the cod of the Ter row whose id is SubjectCode, and the
				// outer select finds that year's Ter row with the same cod. So the territory id
				// used below is the one for the report year, and only the first match is read.
				dt_ter = VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + nYear + "' and Ter. cod = (select cod from Ter WHERE id = '" + SystemSet.SubjectCode + "')");
				// With no territory row for the year, nothing is filled, but the template is still
				// finished by Done.
				if (dt_ter.Rows.Count != 0)
				{
					id_ter = dt_ter.Rows[0].ItemArray[0].ToString();
					terr = dt_ter.Rows[0].ItemArray[1].ToString();
					s = GetOrgName(id_ter);
					query = "select distinct avia_4.pri_kpri, Prinad.name_god as name, Prinad.cod from avia_4 inner join Prinad on avia_4.pri_kpri = Prinad.id where avia_4.nYear='" + nYear + "'  and Prinad.act=1  " + " and avia_4.ter = '" + id_ter + "' order by Prinad.cod";
					dt_prin = VDB.SQLExec(query);
					// The count passed is one less than the number of groups, so three groups give
					// Expand(18, 6, 2).
					if (dt_prin.Rows.Count > 1) exl.Expand(n, 6, dt_prin.Rows.Count - 1);
					for (int j = 0; j < dt_prin.Rows.Count; j++)
					{
						prin = dt_prin.GC(j, "pri_kpri").ToString();
						// A cod that Convert.ToInt32 cannot parse throws, and the exception ends
						// in the catch below.
						nStroka = Convert.ToInt32(dt_prin.GC(j, "cod"));
						nYear1 = dt_prin.GC(j, "name").ToString();
						// The group name goes on its header row, and the n++ after the area query
						// moves to the first area row.
						exl.Ins("A" + n, nYear1);
						if (tip == 0)
						{
							query = "select distinct avia_4.alo, ALO.sokr, Alo.cod from avia_4 inner join ALO on avia_4.alo = ALO.id where avia_4.pri_kpri = '" + prin + "' and avia_4.ter = '" + id_ter + "' and avia_4.nYear = '" + nYear + "' order by ALO.sokr";
						}
						else
						{
							query = "select Alo.id as alo, Alo.sokr, Alo.cod from Alo where ALO.id_ter='" + id_ter + "' and (not (substring(Alo.cod,5,2) = '00'))  and (ALO.act=1) and (ALO.year='" + nYear + "') order by ALO.sokr";
						}
						dt_area = VDB.SQLExec(query);
						n++;
						// As with groups, one fewer than the area count is passed, so a single
						// area needs no expansion.
						if (dt_area.Rows.Count > 1) exl.Expand(n, 2, dt_area.Rows.Count - 1);
						for (int k = 0; k < dt_area.Rows.Count; k++)
						{
							alo = dt_area.GC(k, "alo").ToString();
							alo1 = dt_area.GC(k, "sokr").ToString();
							cod1 = dt_area.GC(k, "cod").ToString();
							// IFNULL turns missing values into 0, so the Convert calls below never
							// receive DBNull. If several rows match, only row 0 is written.
							query = " select IFNULL(avia_4.nVoznKol,0) as nVoznKol, IFNULL(avia_4.nVoznKolAss,0) as nVoznKolAss, " +
										" IFNULL(avia_4.nVoznPl,0) as nVoznPl, " +
										" IFNULL(avia_4.nVoznPlAss,0) as nVoznPlAss, " +
										" IFNULL(avia_4.nVoznPokr,0) as nVoznPokr, " +
										" IFNULL(avia_4.nVoznPokrAss,0) as nVoznPokrAss, " +
										" IFNULL(avia_4.nObnAv,0) as nObnAv, " +
										" IFNULL(avia_4.nObnAvAss,0) as nObnAvAss, " +
										" IFNULL(avia_4.nPotushKol,0) as nPotushKol, " +
										" IFNULL(avia_4.nPotushKolAss,0) as nPotushKolAss, " +
										" IFNULL(avia_4.nPotushPl,0) as nPotushPl, " +
										" IFNULL(avia_4.nPotushPlAss,0) as nPotushPlAss, " +
										" IFNULL(avia_4.nPotushPokr,0) as nPotushPokr, " +
										" IFNULL(avia_4.nPotushPokrAss,0) as nPotushPokrAss, " +
										" IFNULL(avia_4.nPdpsKol,0) as nPdpsKol, " +
										" IFNULL(avia_4.nPdpsKolAss,0) as nPdpsKolAss, " +
										" IFNULL(avia_4.nPdpsPl,0) as nPdpsPl, " +
										" IFNULL(avia_4.nPdpsPlAss,0) as nPdpsPlAss, " +
										" IFNULL(avia_4.nPoluch,0) as nPoluch, " +
										" IFNULL(avia_4.nPoluchAss,0) as nPoluchAss, " +
										" IFNULL(avia_4.nZatr,0) as nZatr, " +
										" IFNULL(avia_4.nZatrAss,0) as nZatrAss, " +
										" ALO.cod from avia_4 inner join ALO on avia_4.alo = ALO.id " +
										" where avia_4.pri_kpri = '" + prin + "' " +
										" and avia_4.ter = '" + id_ter + "' " +
										" and avia_4.alo = '" + alo + "' " +
										" and avia_4.nYear = '" + nYear + "'";
							dt_avia = VDB.SQLExec(query);
							if (dt_avia.Rows.Count != 0)
							{
								// Row n receives the plain columns; the matching Ass columns go to
								// row n + 1 when it is kept.
								exl.Ins("A" + n, nData);
								exl.Ins("B" + n, alo1);
								exl.Ins("C" + n, dt_avia.GC(0, "cod").ToString());
								exl.Ins("D" + n, Convert.ToInt32(dt_avia.GC(0, "nVoznKol")));
								exl.Ins("E" + n, Convert.ToDouble(dt_avia.GC(0, "nVoznPl")));
								exl.Ins("F" + n, Convert.ToDouble(dt_avia.GC(0, "nVoznPokr")));
								exl.Ins("G" + n, Convert.ToInt32(dt_avia.GC(0, "nObnAv")));
								exl.Ins("H" + n, Convert.ToInt32(dt_avia.GC(0, "nPotushKol")));
								exl.Ins("I" + n, Convert.ToDouble(dt_avia.GC(0, "nPotushPl")));
								exl.Ins("J" + n, Convert.ToDouble(dt_avia.GC(0, "nPotushPokr")));
								exl.Ins("K" + n, Convert.ToInt32(dt_avia.GC(0, "nPdpsKol")));
								exl.Ins("L" + n, Convert.ToDouble(dt_avia.GC(0, "nPdpsPl")));
								exl.Ins("M" + n, Convert.ToDouble(dt_avia.GC(0, "nPoluch")));
								exl.Ins("N" + n, Convert.ToDouble(dt_avia.GC(0, "nZatr")));
								n++;
								// Each area has two rows. When the group cod is 1, the Ass values
								// fill the second row. Otherwise the second row is deleted and n
								// stays, because the next row moves up into position n.
								if (nStroka == 1)
								{
									exl.Ins("D" + n, Convert.ToInt32(dt_avia.GC(0, "nVoznKolAss")));
									exl.Ins("E" + n, Convert.ToDouble(dt_avia.GC(0, "nVoznPlAss")));
									exl.Ins("F" + n, Convert.ToDouble(dt_avia.GC(0, "nVoznPokrAss")));
									exl.Ins("G" + n, Convert.ToInt32(dt_avia.GC(0, "nObnAvAss")));
									exl.Ins("H" + n, Convert.ToInt32(dt_avia.GC(0, "nPotushKolAss")));
									exl.Ins("I" + n, Convert.ToDouble(dt_avia.GC(0, "nPotushPlAss")));
									exl.Ins("J" + n, Convert.ToDouble(dt_avia.GC(0, "nPotushPokrAss")));
									exl.Ins("K" + n, Convert.ToInt32(dt_avia.GC(0, "nPdpsKolAss")));
									exl.Ins("L" + n, Convert.ToDouble(dt_avia.GC(0, "nPdpsPlAss")));
									exl.Ins("M" + n, Convert.ToDouble(dt_avia.GC(0, "nPoluchAss")));
									exl.Ins("N" + n, Convert.ToDouble(dt_avia.GC(0, "nZatrAss")));
									n++;
								}
								else
								{
									exl.DeleteRow(n);
								}
								nData++;
							}
							else
							{
								// Without avia_4 data, only number, short name and cod are
								// written, and both rows are skipped without deleting either one.
								exl.Ins("A" + n, nData);
								exl.Ins("B" + n, alo1);
								exl.Ins("C" + n, cod1);
								n += 2;
								nData++;
							}
						}
						// After the areas, three rows are skipped for cod 1. Otherwise two rows
						// are skipped and the row then at n is removed.
						if (nStroka == 1)
						{
							n += 3;
						}
						else
						{
							n += 2;
							exl.DeleteRow(n);
						}
					}
					// Headings are written only after all group rows, so they do not depend on how
					// many rows were expanded or deleted.
					exl.Ins("B2", terr);
					exl.Ins("B4", s);
					exl.Ins("A10", "за " + year + " год");
				}
				// exl is set to null after a normal finish so the finally block does not close and
				// dispose it a second time. After an exception, finally calls CloseIt and Dispose
				// instead.
				exl.Done();
				exl.Dispose();
				exl = null;
			}
			catch (Exception e)
			{
				// The type is compared by name, so an aborted report thread ends silently.
				// BeginInvoke queues the message box onto the thread that owns TheForm and does
				// not wait for it.
				if (e.GetType().Name != "ThreadAbortException")
				{
					GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<MsgBoxResult, System.Windows.Forms.Form, string, MsgBoxType>(Common.MsgBox.MsgBox.Show), new object[] { GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + e.Message, MsgBoxType.Information });
				}
			}
			finally
			{
				if (exl != null)
				{
					exl.CloseIt(); exl.Dispose();
				}
			}
		}

		/// <summary>
		/// tip has the same meaning as in Report4_avia, except that tip 0 takes areas from avia_6.
		/// Each area gets a name row, 12 month rows and a total row. After all areas come a "Итого
		/// по авиабазе" block of 12 monthly totals and a grand total row.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		public void Report6_avia(int god, int tip)
		{
			EXL exl = null;
			try
			{
				string query = "";
				string terr = "";
				string id_ter = "";
				string kpo1 = "";
				string alo = "";
				string s = "";
				string s1 = "";
				string t = "";
				// First sheet row written; every area block takes 14 rows: name, 12 months and a
				// total.
				int n = 17;
				int kol = 0;
				MyDataTable dt_ter, dt_area, dt_avia;
				// sum_do is indexed by month 1..12 (row 0 stays unused) and by column. Columns
				// 0..9 hold days/fires pairs for Kpo1..Kpo5, 10 and 11 hold the day and fire
				// totals, and 12 holds nObnAvia. It sums across all areas.
				int[,] sum_do = new Int32[13, 13];
				// Row 0 holds days and column 6 of row 0 holds nObnAvia; row 1 holds fires.
				// sum_do1 is reset after each area, while sum_do11 is never reset and ends as the
				// grand total.
				int[,] sum_do1 = new Int32[2, 7];
				int[,] sum_do11 = new Int32[2, 7];
				int day_kol = 0, num_kol = 0;
				s = god.ToString();
				exl = new EXL(Sets.GlobSet.TemplPath + "6_avia.xlt", true);
				MyDataTable table = null;
				// One row per month with seven text columns. ClearTable below fills them with "0 /
				// 0" and a final "0" before any area is read.
				table = new MyDataTable();
				table.Columns.Add(new DataColumn("kpo1", typeof(object)));
				table.Columns.Add(new DataColumn("kpo2", typeof(object)));
				table.Columns.Add(new DataColumn("kpo3", typeof(object)));
				table.Columns.Add(new DataColumn("kpo4", typeof(object)));
				table.Columns.Add(new DataColumn("kpo5", typeof(object)));
				table.Columns.Add(new DataColumn("kpo_it", typeof(object)));
				table.Columns.Add(new DataColumn("obn", typeof(object)));
				for (int l = 0; l < 12; ++l)
				{
					DataRow dr = table.NewRow();
					table.Rows.Add(dr);
				}
				ClearTable(table);
				dt_ter = VDB.SQLExec("select id, name, cod from Ter where Ter.year = '" + s + "' and Ter. cod = (select cod from Ter WHERE id = '" + SystemSet.SubjectCode + "')");
				if (dt_ter.Rows.Count != 0)
				{
					id_ter = dt_ter.Rows[0].ItemArray[0].ToString();
					terr = dt_ter.Rows[0].ItemArray[1].ToString();
					t = GetOrgName(id_ter);
					if (tip == 0)
					{
						query =
							"select distinct avia_6.alo, ALO.sokr " +
							" from avia_6 inner join ALO on ALO.id = avia_6.alo " +
							" where avia_6.ter = '" + id_ter + "' and avia_6.nYear = '" + god + "'" +
							" order by ALO.sokr";
					}
					else
					{
						query = "select Alo.id as alo, Alo.sokr, Alo.cod from Alo where ALO.id_ter='" + id_ter + "' and (not (substring(Alo.cod,5,2) = '00'))  and (ALO.act=1) and (ALO.year='" + s + "') order by ALO.sokr";
					}
					dt_area = VDB.SQLExec(query);
					if (dt_area.Rows.Count != 0)
					{
						// Both branches pass the area count, because the count is at least one
						// here; three areas give Expand(17, 14, 3).
						if (dt_area.Rows.Count > 1)
							exl.Expand(n, 14, dt_area.Rows.Count);
						else
							exl.Expand(n, 14, 1);
						for (int k = 0; k < dt_area.Rows.Count; k++)
						{
							alo = dt_area.GC(k, "alo").ToString();
							kpo1 = dt_area.GC(k, "sokr").ToString();
							query =
							" select avia_6.id, avia_6.nMes, avia_6.nYear, " +
							" IFNULL(avia_6.NDaysKpo1,0) as NDaysKpo1, " +
							" IFNULL(avia_6.nFiresKpo1,0) as nFiresKpo1, " +
							" IFNULL(avia_6.NDaysKpo2,0) as NDaysKpo2, " +
							" IFNULL(avia_6.nFiresKpo2,0) as nFiresKpo2, " +
							" IFNULL(avia_6.NDaysKpo3,0) as NDaysKpo3, " +
							" IFNULL(avia_6.nFiresKpo3,0) as nFiresKpo3, " +
							" IFNULL(avia_6.NDaysKpo4,0) as NDaysKpo4, " +
							" IFNULL(avia_6.nFiresKpo4,0) as nFiresKpo4, " +
							" IFNULL(avia_6.NDaysKpo5,0) as NDaysKpo5, " +
							" IFNULL(avia_6.nFiresKpo5,0) as nFiresKpo5, " +
							" IFNULL(avia_6.nObnAvia,0) as  nObnAvia " +
							" from avia_6 where avia_6.ter='" + id_ter + "' and avia_6.alo = '" + alo + "' and avia_6.nYear = '" + god + "' order by avia_6.nMes";
							dt_avia = VDB.SQLExec(query);
							if (dt_avia.Rows.Count != 0)
							{
								for (int j = 0; j < dt_avia.Rows.Count; j++)
								{
									// day_kol and num_kol are the month's totals over the five Kpo
									// columns. For example, days 3, 0, 1, 0, 0 give day_kol 4.
									day_kol = Convert.ToInt32(dt_avia.GC(j, "NDaysKpo1")) + Convert.ToInt32(dt_avia.GC(j, "NDaysKpo2")) +
										Convert.ToInt32(dt_avia.GC(j, "NDaysKpo3")) + Convert.ToInt32(dt_avia.GC(j, "NDaysKpo4")) + Convert.ToInt32(dt_avia.GC(j, "NDaysKpo5"));
									num_kol = Convert.ToInt32(dt_avia.GC(j, "NFiresKpo1")) + Convert.ToInt32(dt_avia.GC(j, "NFiresKpo2")) +
										Convert.ToInt32(dt_avia.GC(j, "NFiresKpo3")) + Convert.ToInt32(dt_avia.GC(j, "NFiresKpo4")) + Convert.ToInt32(dt_avia.GC(j, "NFiresKpo5"));
									// Month 1..12 maps to grid row 0..11. A month outside that
									// range makes table.Rows[kol] throw, and the exception ends in
									// the catch.
									kol = Convert.ToInt32(dt_avia.GC(j, "nMes")) - 1;
									// Cells show "days / fires", so 3 days and 2 fires become "3 /
									// 2". If two rows share a month, the later one overwrites the
									// cells, but the sums below add both.
									table.Rows[kol]["kpo1"] = dt_avia.GC(j, "NDaysKpo1").ToString() + " / " + dt_avia.GC(j, "NFiresKpo1").ToString();
									table.Rows[kol]["kpo2"] = dt_avia.GC(j, "NDaysKpo2").ToString() + " / " + dt_avia.GC(j, "NFiresKpo2").ToString();
									table.Rows[kol]["kpo3"] = dt_avia.GC(j, "NDaysKpo3").ToString() + " / " + dt_avia.GC(j, "NFiresKpo3").ToString();
									table.Rows[kol]["kpo4"] = dt_avia.GC(j, "NDaysKpo4").ToString() + " / " + dt_avia.GC(j, "NFiresKpo4").ToString();
									table.Rows[kol]["kpo5"] = dt_avia.GC(j, "NDaysKpo5").ToString() + " / " + dt_avia.GC(j, "NFiresKpo5").ToString();
									table.Rows[kol]["kpo_it"] = day_kol.ToString() + " / " + num_kol.ToString();
									table.Rows[kol]["obn"] = dt_avia.GC(j, "nObnAvia").ToString();
									sum_do[kol + 1, 0] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo1")); sum_do[kol + 1, 1] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo1"));
									sum_do[kol + 1, 2] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo2")); sum_do[kol + 1, 3] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo2"));
									sum_do[kol + 1, 4] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo3")); sum_do[kol + 1, 5] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo3"));
									sum_do[kol + 1, 6] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo4")); sum_do[kol + 1, 7] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo4"));
									sum_do[kol + 1, 8] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo5")); sum_do[kol + 1, 9] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo5"));
									sum_do[kol + 1, 10] += day_kol; sum_do[kol + 1, 11] += num_kol;
									sum_do[kol + 1, 12] += Convert.ToInt32(dt_avia.GC(j, "nObnAvia"));
									sum_do1[0, 0] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo1")); sum_do1[1, 0] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo1"));
									sum_do1[0, 1] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo2")); sum_do1[1, 1] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo2"));
									sum_do1[0, 2] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo3")); sum_do1[1, 2] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo3"));
									sum_do1[0, 3] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo4")); sum_do1[1, 3] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo4"));
									sum_do1[0, 4] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo5")); sum_do1[1, 4] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo5"));
									sum_do1[0, 5] += day_kol; sum_do1[1, 5] += num_kol; sum_do1[0, 6] += Convert.ToInt32(dt_avia.GC(j, "nObnAvia"));
									sum_do11[0, 0] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo1")); sum_do11[1, 0] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo1"));
									sum_do11[0, 1] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo2")); sum_do11[1, 1] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo2"));
									sum_do11[0, 2] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo3")); sum_do11[1, 2] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo3"));
									sum_do11[0, 3] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo4")); sum_do11[1, 3] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo4"));
									sum_do11[0, 4] += Convert.ToInt32(dt_avia.GC(j, "NDaysKpo5")); sum_do11[1, 4] += Convert.ToInt32(dt_avia.GC(j, "NFiresKpo5"));
									sum_do11[0, 5] += day_kol; sum_do11[1, 5] += num_kol; sum_do11[0, 6] += Convert.ToInt32(dt_avia.GC(j, "nObnAvia"));
								}
							}
							// The area name goes in column A, its 12 month rows start one row
							// lower at column C, and n += 12 lands on the area total row.
							exl.Ins("A" + n, kpo1);
							n += 1;
							exl.InsData("C" + n, table);
							n += 12;
							exl.Ins("C" + n, Convert.ToString(sum_do1[0, 0]) + " / " + sum_do1[1, 0]);
							exl.Ins("D" + n, Convert.ToString(sum_do1[0, 1]) + " / " + sum_do1[1, 1]);
							exl.Ins("E" + n, Convert.ToString(sum_do1[0, 2]) + " / " + sum_do1[1, 2]);
							exl.Ins("F" + n, Convert.ToString(sum_do1[0, 3]) + " / " + sum_do1[1, 3]);
							exl.Ins("G" + n, Convert.ToString(sum_do1[0, 4]) + " / " + sum_do1[1, 4]);
							exl.Ins("H" + n, Convert.ToString(sum_do1[0, 5]) + " / " + sum_do1[1, 5]);
							exl.Ins("I" + n, Convert.ToString(sum_do1[0, 6]));
							n += 1;
							// The grid and sum_do1 are cleared so the next area starts from zeros,
							// while sum_do and sum_do11 keep accumulating.
							ClearTable(table);
							for (int h = 0; h < 2; ++h)
							{
								for (int l = 0; l < 7; ++l)
								{
									sum_do1[h, l] = 0;
								}
							}
						}
						// The same grid is refilled with the monthly totals over all areas taken
						// from sum_do.
						for (int l = 0; l < 12; ++l)
						{
							table.Rows[l]["kpo1"] = Convert.ToString(sum_do[l + 1, 0]) + " / " + Convert.ToString(sum_do[l + 1, 1]);
							table.Rows[l]["kpo2"] = Convert.ToString(sum_do[l + 1, 2]) + " / " + Convert.ToString(sum_do[l + 1, 3]);
							table.Rows[l]["kpo3"] = Convert.ToString(sum_do[l + 1, 4]) + " / " + Convert.ToString(sum_do[l + 1, 5]);
							table.Rows[l]["kpo4"] = Convert.ToString(sum_do[l + 1, 6]) + " / " + Convert.ToString(sum_do[l + 1, 7]);
							table.Rows[l]["kpo5"] = Convert.ToString(sum_do[l + 1, 8]) + " / " + Convert.ToString(sum_do[l + 1, 9]);
							table.Rows[l]["kpo_it"] = Convert.ToString(sum_do[l + 1, 10]) + " / " + Convert.ToString(sum_do[l + 1, 11]);
							table.Rows[l]["obn"] = Convert.ToString(sum_do[l + 1, 12]);
						}
						exl.Ins("A" + n, "Итого по авиабазе");
						exl.InsData("C" + (n + 1), table);
						// n += 13 passes the label row and 12 month rows. DeleteRow removes the
						// row at n, and the grand total is then written into the row that takes
						// its place.
						n += 13;
						exl.DeleteRow(n);
						exl.Ins("C" + n, Convert.ToString(sum_do11[0, 0]) + " / " + sum_do11[1, 0]);
						exl.Ins("D" + n, Convert.ToString(sum_do11[0, 1]) + " / " + sum_do11[1, 1]);
						exl.Ins("E" + n, Convert.ToString(sum_do11[0, 2]) + " / " + sum_do11[1, 2]);
						exl.Ins("F" + n, Convert.ToString(sum_do11[0, 3]) + " / " + sum_do11[1, 3]);
						exl.Ins("G" + n, Convert.ToString(sum_do11[0, 4]) + " / " + sum_do11[1, 4]);
						exl.Ins("H" + n, Convert.ToString(sum_do11[0, 5]) + " / " + sum_do11[1, 5]);
						exl.Ins("I" + n, Convert.ToString(sum_do11[0, 6]));
					}
					// Headings go to sheet 1. The "____" mark in A10 is replaced by the year with
					// a space on each side.
					exl.ActiveSheet = 1;
					exl.Ins("A2", terr);
					exl.Ins("A4", t);
					s1 = exl.GetValue("A10");
					s1 = s1.Replace("____", " " + s + " ");
					exl.Ins("A10", s1);
				}
				exl.Done();
				exl.Dispose();
				exl = null;
				// exl is already null here, so the finally block skips the second close.
				return;
			}
			catch (Exception ex)
			{
				if (ex.GetType().Name != "ThreadAbortException")
				{
					GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<MsgBoxResult, System.Windows.Forms.Form, string, MsgBoxType>(Common.MsgBox.MsgBox.Show), new object[] { GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, MsgBoxType.Information });
				}
			}
			finally
			{
				if (exl != null)
				{
					exl.CloseIt(); exl.Dispose();
				}
			}
		}

		/// <summary>
		/// Every column except the last gets "0 / 0" and the last gets "0", matching the six pair
		/// columns and the obn column of Report6_avia's grid. A table with no rows is left
		/// unchanged.
		/// </summary>
		public void ClearTable(MyDataTable table)
		{
			for (int i = 0; i < table.Rows.Count; i++)
			{
				for (int j = 0; j < table.Columns.Count - 1; j++)
					table.Rows[i][j] = "0 / 0";
				table.Rows[i][table.Columns.Count - 1] = "0";
			}
		}
	}
}
