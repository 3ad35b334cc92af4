/*
 * Fills Excel report templates for one chosen year from the SQLite database, one public method per
 * table. Each method finds the territory for the year among Ter rows whose cod matches that of the
 * Ter row with id SubjectCode, then queries the table's rows for those territories and that year.
 * It writes the territory name to A1, the organisation name to A3 and a title line, then pastes
 * the rows at fixed template rows. Done, Dispose and nulling the workbook happen only on success,
 * so the finally block closes and disposes it only after a failure. Errors other than
 * ThreadAbortException are shown in a message box on the main form.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Reporting
{
	public partial class ReportHandlers
	{
		/// <summary>
		/// Builds table_28_1.xlt from a single data row: each metric goes to column C, its
		/// five-year average to D and their percentage to E through PasteString.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		public void Reporttable_28_1_2022(int year)
		{
			// Starts null so the finally block can tell whether the workbook is still open:
			// success disposes and clears it, while an exception leaves it set for CloseIt and
			// Dispose.
			Common.EXL exc = null;

			try
			{
				// Matches every territory sharing the subject's cod, not just the subject's own
				// id, with year compared as quoted text; PasteString reads only the first returned
				// row.
				var DT_tbl = DataBaseSQLite.VDB.SQLExec(String.Concat(
					"select * from table_28_1 INNER JOIN Ter ON table_28_1.terId = Ter.id where(Ter.cod = (SELECT cod FROM Ter WHERE id = '",
					Sets.SystemSet.SubjectCode, "' limit 1)) and table_28_1.Year='", year, "'"));

				// The Ter row for this cod and year supplies the territory id and name for the
				// header; only its first row is used.
				var DT_year = DataBaseSQLite.VDB.SQLExec(string.Concat(
					"select id, name, cod from Ter where Ter.year = '", year, "' and Ter. cod = (select cod from Ter WHERE id = '", Sets.SystemSet.SubjectCode, "')"));

				// The template name is appended straight to TemplPath, so that setting must
				// already end with a path separator.
				exc = new Common.EXL(Sets.GlobSet.TemplPath + "table_28_1.xlt", true);

				// Written before ActiveSheet is set to 1, so the title goes to whichever sheet is
				// active when the template opens.
				exc.Ins("A6", "Работа ПДПС и ЛПС в наземной зоне за " + year + " год");

				// With no Ter row for the year, A1 and A3 keep their template text while the data
				// below is still filled.
				if (DT_year.Rows.Count != 0)
				{
					var TerCode = DT_year.GC(0, "id").ToString();

					exc.ActiveSheet = 1;
					exc.Ins("A1", DT_year.GC(0, "name").ToString());
					exc.Ins("A3", this.GetOrgName(TerCode));
				}
				
				// Target rows are fixed template rows 9 to 41; rows 19, 26, 29, 32 and 35 are
				// never written.
				if(DT_tbl.Rows.Count != 0)
				{

					// Each key also needs a matching key plus "Avg5Year" column in the query
					// result, because PasteString reads both names.
					PasteString(DT_tbl, exc, "AllFireCount", 9);
					PasteString(DT_tbl, exc, "AllFireAreaAvg", 10, "double");

					PasteString(DT_tbl, exc, "CrownFireCount", 11);
					PasteString(DT_tbl, exc, "CrownFireAreaAvg", 12, "double");

					PasteString(DT_tbl, exc, "UndergroundFireCount", 13);
					PasteString(DT_tbl, exc, "UndergroundFireAreaAvg", 14, "double");

					PasteString(DT_tbl, exc, "BigFireCount", 15);
					PasteString(DT_tbl, exc, "BigFireAreaAvg", 16, "double");

					PasteString(DT_tbl, exc, "OneFireAreaAvg", 17, "double");
					PasteString(DT_tbl, exc, "OneFireAreaCoverAvg", 18, "double");

					PasteString(DT_tbl, exc, "PercDetectByLar", 20, "double");
					PasteString(DT_tbl, exc, "PercDetectByGroundPatrool", 21, "double");
					PasteString(DT_tbl, exc, "PercDetectBySpace", 22, "double");
					PasteString(DT_tbl, exc, "PercDetectByVideo", 23, "double");
					PasteString(DT_tbl, exc, "PercDetectByObservPoint", 24, "double");
					PasteString(DT_tbl, exc, "PercDetectByOtherMethods", 25, "double");

					PasteString(DT_tbl, exc, "LiquidatedWithPdps", 27);
					PasteString(DT_tbl, exc, "LiquidatedWithPdpsArea", 28, "double");

					PasteString(DT_tbl, exc, "LiquidatedWithLps", 30);
					PasteString(DT_tbl, exc, "LiquidatedWithLpsArea", 31, "double");

					PasteString(DT_tbl, exc, "LiquidatedSelfPdps", 33);
					PasteString(DT_tbl, exc, "LiquidatedSelfPdpsArea", 34, "double");

					PasteString(DT_tbl, exc, "LiquidatedSelfLps", 36);
					PasteString(DT_tbl, exc, "LiquidatedSelfLpsArea", 37, "double");

					// Calls without a type argument use the default "int", so these counts go
					// through Convert.ToInt32.
					PasteString(DT_tbl, exc, "WorkedPdps", 38);
					PasteString(DT_tbl, exc, "WorkedLps", 39);

					PasteString(DT_tbl, exc, "FiresForEachPdps", 40);
					PasteString(DT_tbl, exc, "FiresForEachLps", 41);

				}

				// Clearing exc after disposal stops the finally block from calling CloseIt on a
				// workbook that has already been disposed.
				exc.Done();
				exc.Dispose();
				exc = null;

			}
			catch (Exception ex)
			{
				// Matching on the type name lets an aborted report thread end silently;
				// BeginInvoke marshals the message box to the UI thread without waiting for it.
				if(ex.GetType().Name != "ThreadAbortException")
					Sets.GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, Interfaces.IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show),
					new object[] { Sets.GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, Interfaces.IMsgBox.MsgBoxType.Ok });
			}
			finally
			{
				if (exc != null)
				{
					exc.CloseIt();
					exc.Dispose();
				}
			}
		}

		/// <summary>
		/// Writes one metric row from row 0 of Tbl: fact to C, five-year average to D, and Percent
		/// of the two to E only when both are non-zero. For key "AllFireCount" at row 9, a value of
		/// 12 goes to C9, AllFireCountAvg5Year of 8.5 goes to D9, and E9 receives Percent(12, 8.5).
		/// A keyType other than "int" or "double" writes no fact, so E is left empty as well.
		/// </summary>
		private void PasteString(DataBaseSQLite.MyDataTable Tbl, Common.EXL exl, string key, int row, string keyType = "int")
		{
			// Both start at zero, so a blank fact or average keeps the E cell empty; a real zero
			// value has the same effect.
			double tmpFact = 0, tmpAverage = 0;

            if (keyType == "int" && !string.IsNullOrEmpty(Tbl.GC(0, key).ToString()))
			{
				// Stored in a double so that integer facts and double facts reach Percent the same
				// way.
				tmpFact = Convert.ToInt32(Tbl.GC(0, key));
				exl.Ins("C" + row.ToString(), tmpFact);
			}

			if (keyType == "double" && !string.IsNullOrEmpty(Tbl.GC(0, key).ToString()))
			{
				tmpFact = Convert.ToDouble(Tbl.GC(0, key));
				exl.Ins("C" + row.ToString(), tmpFact);
			}

			// The average is always read as a double, whatever keyType says.
			if(!string.IsNullOrEmpty(Tbl.GC(0, key + "Avg5Year").ToString()))
			{
				tmpAverage = Convert.ToDouble(Tbl.GC(0, key + "Avg5Year"));
				exl.Ins("D" + row.ToString(), tmpAverage);
			}

			// Requiring both values to be non-zero means E is filled only when C and D were both
			// written with non-zero numbers.
			if (tmpFact != 0 && tmpAverage != 0)
			{
				exl.Ins("E" + row.ToString(), this.Percent(tmpFact, tmpAverage));
			}


		}
				
		/// <summary>
		/// таблица 23 2013
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public void Reporttable_23_2013(int year)
		{
			// The text form feeds the Concat query, while the Format query below formats the int
			// itself; both give the same digits.
			var year_s = year.ToString();
			
			Common.EXL exc = null;

			try
			{
				
				// RANK() numbers rows by ExtinguishTool for the first output column; equal tools
				// share a number and the next distinct tool skips ahead, so numbering can have
				// gaps.
				var DT = DataBaseSQLite.VDB.SQLExec(string.Format(@"
			select RANK() OVER (Order by ExtinguishTool)
			,ExtinguishTool
			,SuggestDate
			,DevelopDate
			,IntroduceDate
			,ThrustDate
			,BeginUseDate
			from table_23_2013   
			INNER JOIN Ter ON table_23_2013.TerId = Ter.id
			where
					 (Ter.cod = 
		  (SELECT cod FROM Ter WHERE id = '{0}' limit 1))	and table_23_2013.Year='{1}'
			order by table_23_2013.Year, table_23_2013.ExtinguishTool
", Sets.SystemSet.SubjectCode, year));


				// Same territory lookup as the other reports; its first row gives the id used for
				// the organisation name.
				var DT_year = DataBaseSQLite.VDB.SQLExec(string.Concat(
					"select id, name, cod from Ter where Ter.year = '", year_s, "' and Ter. cod = (select cod from Ter WHERE id = '", Sets.SystemSet.SubjectCode, "')"));

				exc = new Common.EXL(Sets.GlobSet.TemplPath + "table_23_2013.xlt", true);


				// Header and data are written only when a Ter row exists for the year; otherwise
				// the template is finished unchanged.
				if (DT_year.Rows.Count != 0)
				{
					var TerCode = DT_year.GC(0, "id").ToString();

					// Only the row count of this result is used: the header and data are written
					// only if the territory joins to an Alo row.
					var DT2 = DataBaseSQLite.VDB.SQLExec("select Ter.id_alo, Alo.sokr from Ter inner join Alo on Alo.id = Ter.id_alo where Ter.id = '" + TerCode + "'");

					exc.ActiveSheet = 1;

					if (DT2.Rows.Count != 0)
					{
						exc.Ins("A1", DT_year.GC(0, "name").ToString());
						exc.Ins("A3", this.GetOrgName(TerCode));
						exc.Ins("A6", "Испытание и внедрение новых средств тушения за " + year + " год");


						// Makes room at row 14 for as many rows as the query returned; InsData
						// then fills them from A14 with columns in select order, rank first.
						exc.Expand(14, DT.Rows.Count);
						exc.InsData("A14", DT);

					}
				}


				exc.Done();
				exc.Dispose();
				exc = null;

			}
			catch (Exception ex)
			{
				if(ex.GetType().Name != "ThreadAbortException")
					Sets.GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, Interfaces.IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show),
					new object[] { Sets.GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, Interfaces.IMsgBox.MsgBoxType.Ok });
			}
			finally
			{
				if (exc != null)
				{
					exc.CloseIt();
					exc.Dispose();
				}
			}
		}

		/// <summary>
		/// таблица 21 2013
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		public void Reporttable_21_2013(int year)
		{
			// Text form of the year, used only in the territory query.
			var year_s = year.ToString();

			Common.EXL exc = null;

			try
			{
				// Same layout as table 23: rank by SolutionType, then the type, its UseCount and
				// its RestCount, matching the template columns from A14.
				var DT = DataBaseSQLite.VDB.SQLExec(string.Format(@"
			select RANK() OVER (Order by SolutionType),
			SolutionType
			,UseCount
			,RestCount
			from table_21_2013   
			INNER JOIN Ter ON table_21_2013.TerId = Ter.id
			where
					 (Ter.cod = 
		  (SELECT cod FROM Ter WHERE id = '{0}' limit 1))	and table_21_2013.Year='{1}'
			order by table_21_2013.Year, table_21_2013.SolutionType
", Sets.SystemSet.SubjectCode, year));


				var DT_year = DataBaseSQLite.VDB.SQLExec(string.Concat(
					"select id, name, cod from Ter where Ter.year = '", year_s, "' and Ter. cod = (select cod from Ter WHERE id = '", Sets.SystemSet.SubjectCode, "')"));

				// Opens this report's own template; the rest of the flow matches table 23.
				exc = new Common.EXL(Sets.GlobSet.TemplPath + "table_21_2013.xlt", true);


				// With no territory row for the year, nothing beyond the template is written.
				if (DT_year.Rows.Count != 0)
				{
					var TerCode = DT_year.GC(0, "id").ToString();

					// As in table 23, data is written only when the territory has a linked Alo
					// row.
					var DT2 = DataBaseSQLite.VDB.SQLExec("select Ter.id_alo, Alo.sokr from Ter inner join Alo on Alo.id = Ter.id_alo where Ter.id = '" + TerCode + "'");

					exc.ActiveSheet = 1;

					if (DT2.Rows.Count != 0)
					{
						exc.Ins("A1", DT_year.GC(0, "name").ToString());
						exc.Ins("A3", this.GetOrgName(TerCode));
						// The title combines fixed text with the year.
						exc.Ins("A6", "Объем применяемых огнетушащих растворов на тушении лесных пожаров за " + year + " год");


						// Rows inserted at 14 must equal the result count so InsData does not
						// overwrite template rows below the table.
						exc.Expand(14, DT.Rows.Count);
						exc.InsData("A14", DT);

					}
				}


				exc.Done();
				exc.Dispose();
				exc = null;

			}
			catch (Exception ex)
			{
				if(ex.GetType().Name != "ThreadAbortException")
					Sets.GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, Interfaces.IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show),
					new object[] { Sets.GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, Interfaces.IMsgBox.MsgBoxType.Ok });
			}
			finally
			{
				if (exc != null)
				{
					exc.CloseIt();
					exc.Dispose();
				}
			}
		}

		/// <summary>
		/// таблица 11 2013
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public void Reporttable_11_2013(int year)
		{
			// Used only in the territory query; the data query formats the int directly.
			var year_s = year.ToString();

			Common.EXL exc = null;

			try
			{
				// Two columns are commented out, so the thirteen selected columns must line up
				// with the template starting at column A; rows are grouped by OrgName, then
				// BploName.
				var DT = DataBaseSQLite.VDB.SQLExec(string.Format(@"
			select 
				BploName,
				BploCount,
				OrgName,
				ExploitationYear,
				TotalFlightTime, 
				DetectionFlightTime,
				--InspectionFlightTime,
				--ResistanceFlightTime,
				CumulativeFlightTime,
				DetectedFiresCount,
				ObservedFiresCount,
				FailureCount,
				EmergencyCount,
				ReadyBploCount,
				NonReadyBploCount
			from table_11_2013   
			INNER JOIN Ter ON table_11_2013.TerId = Ter.id
			where (Ter.cod = 
		  (SELECT cod FROM Ter WHERE id = '{0}' limit 1))	and table_11_2013.Year='{1}'
			order by table_11_2013.Year, table_11_2013.OrgName, table_11_2013.BploName", Sets.SystemSet.SubjectCode, year));


				// Gives the territory id used for the organisation header.
				var DT_year = DataBaseSQLite.VDB.SQLExec(string.Concat(
					"select id, name, cod from Ter where Ter.year = '", year_s, "' and Ter. cod = (select cod from Ter WHERE id = '", Sets.SystemSet.SubjectCode, "')"));


				//Получение экселя и темплейта
				exc = new Common.EXL(Sets.GlobSet.TemplPath + "table_11_2013.xlt", true);


				// Nothing but the template is saved when the year has no territory row.
				if (DT_year.Rows.Count != 0)
				{
					var TerCode = DT_year.GC(0, "id").ToString();

					//Получение списка АЛО в соотвествии с выбранным
					var DT2 = DataBaseSQLite.VDB.SQLExec("select Ter.id_alo, Alo.sokr from Ter inner join Alo on Alo.id = Ter.id_alo where Ter.id = '" + TerCode + "'");


					//Работа с экзелем - включение в первый его лист
					exc.ActiveSheet = 1;

					//Если список АЛО не равен 0
					if (DT2.Rows.Count != 0)
					{

						// The Alo check just above gates both the header and the data rows.
						exc.Ins("A1", DT_year.GC(0, "name").ToString()); //Вставляем в модель под номером А1 то что нашли в тере 
						exc.Ins("A3", this.GetOrgName(TerCode));
						exc.Ins("A6", "Применение беспилотных летательных аппаратов (БПЛА) для охраны лесов в субъекте Российской Федерации за " + year + " год");

						// Expansion and insertion both start at row 14, one template row per
						// result row.
						exc.Expand(14, DT.Rows.Count);
						exc.InsData("A14", DT);

					}
				}


				//Завершение
				exc.Done();
				// Disposing here and clearing exc keeps the finally block from closing the
				// workbook a second time.
				exc.Dispose();
				exc = null;

			}
			catch (Exception ex)
			{
				// Same error path as the other reports: any failure ends the report with a message
				// box and no rethrow.
				if(ex.GetType().Name != "ThreadAbortException")
					Sets.GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, Interfaces.IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show),
					new object[] { Sets.GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, Interfaces.IMsgBox.MsgBoxType.Ok });
			}
			finally
			{
				if (exc != null)
				{
					exc.CloseIt();
					exc.Dispose();
				}
			}
		}

		/// <summary>
		/// таблица 9.2013
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public void Reporttable_9_2013(int year)
		{
            // Text year for the territory query only.
            var year_s = year.ToString();



            // Null until the template opens, so a failing data query leaves nothing to close.
            Common.EXL exc = null;

            try
			{
                // The LEFT OUTER JOIN keeps rows without a matching AloId, giving a null sokr in
                // the first column instead of dropping the row.
                var DT = DataBaseSQLite.VDB.SQLExec(string.Format(@"
		SELECT 
       ALO.sokr
      ,DateBeginPatrol
      ,CountFiresBeforePatrol
      ,CountFiresMoreFiveGectare
      ,SquareMoreFiveGectare
      ,CountBigFires
      ,SquareBigFires
  FROM table_9_2013
	INNER JOIN Ter ON table_9_2013.TerId = Ter.id
    LEFT OUTER JOIN ALO ON table_9_2013.AloId = ALO.id
	WHERE (Ter.cod = (SELECT cod FROM Ter WHERE id = '{0}' limit 1)) AND table_9_2013.Year = '{1}'
  ORDER BY table_9_2013.Year
", Sets.SystemSet.SubjectCode, year));

                // Supplies the territory id and name for the header cells.
                var DT_year = DataBaseSQLite.VDB.SQLExec(string.Concat(
                    "select id, name, cod from Ter where Ter.year = '", year_s, "' and Ter. cod = (select cod from Ter WHERE id = '", Sets.SystemSet.SubjectCode, "')"));


				//Получение экселя и темплейта
				exc = new Common.EXL(Sets.GlobSet.TemplPath + "table_9_2013.xlt", true);


				// Unlike tables 11, 21 and 23, there is no Alo check here; a territory row alone
				// is enough to write header and data.
				if (DT_year.Rows.Count != 0)
				{

					var TerCode = DT_year.GC(0, "id").ToString();

					exc.ActiveSheet = 1;

					exc.Ins("A1", DT_year.GC(0, "name").ToString()); //Вставляем в модель под номером А1 то что нашли в тере 
					exc.Ins("A3", this.GetOrgName(TerCode));
					exc.Ins("A6", "Основные показатели авиапатрулирования за " + year + " год");

					// No Expand here: rows are written straight into the template from A13
					// downward, over whatever template rows are there.
					exc.InsData("A13", DT);

				}


				exc.Done();
				exc.Dispose();
				exc = null;
                
			}
			catch (Exception ex)
			{
				if(ex.GetType().Name != "ThreadAbortException")
					Sets.GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, Interfaces.IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show),
					new object[] { Sets.GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, Interfaces.IMsgBox.MsgBoxType.Ok });
			}
			finally
			{
				if (exc != null)
				{
					exc.CloseIt();
					exc.Dispose();
				}
			}
		}

		/// <summary>
		/// таблица 9.2018
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public void Reporttable_9_2018(int year)
		{
			// Here the territory lookup happens inside the try, and ActiveSheet is never set, so
			// all cells go to the sheet that is active when the template opens.
			Common.EXL exc = null;
			try
			{
				var year_s = year.ToString();
				var DT_year = DataBaseSQLite.VDB.SQLExec(string.Concat(
					"select id, name, cod from Ter where Ter.year = '", year_s, "' and Ter. cod = (select cod from Ter WHERE id = '", Sets.SystemSet.SubjectCode, "')"));

				//Получение экселя и темплейта
				exc = new Common.EXL(Sets.GlobSet.TemplPath + "table_9_2018.xlt", true);
				// Both sections and the header depend on a Ter row existing for the year.
				if (DT_year.Rows.Count != 0)
				{
					var TerCode = DT_year.GC(0, "id").ToString();

					exc.Ins("A1", DT_year.GC(0, "name").ToString());
					exc.Ins("A3", this.GetOrgName(TerCode));
					exc.Ins("A7", "в ведении учреждения авиационной охраны лесов от пожаров за " + year + " год");

					// The first section is rows with TypePlate 0, numbered by descending id; a row
					// with a null TypePlate matches neither this query nor the later one.
					DataBaseSQLite.MyDataTable DT = DataBaseSQLite.VDB.SQLExec(string.Concat("SELECT ROW_NUMBER() OVER(ORDER BY table_9_2018.id DESC) AS Row, table_9_2018.Name, table_9_2018.TypeVs, table_9_2018.Planed FROM table_9_2018 INNER JOIN Ter ON table_9_2018.TerId = Ter.id WHERE (Ter.cod = (SELECT cod FROM Ter WHERE id = '",
						Sets.SystemSet.SubjectCode, "' limit 1)) ", string.Format("AND table_9_2018.Year = '{0}' and table_9_2018.TypePlate = 0 ", year), "ORDER BY table_9_2018.Year"));

					// Running insertion row. With 3 rows here and 2 later: headings at B15 and
					// B19, data at A16 to A18 and at A20 to A21.
					int row = 15;
					if (DT.Rows.Count > 0)
					{
						// One extra row is inserted for the bold section heading above the data.
						exc.Expand(row, 1, DT.Rows.Count + 1);

						exc.Ins("B" + row, "Аэродромы (аэропорты)");
						exc.FontBold("B" + row, true);
						row++;

						exc.InsData("A" + row, DT);
						// Moves row past this section so the second section starts right after it,
						// or at 15 if this section was empty.
						row += DT.Rows.Count;
					}

					// The second section takes every non-zero TypePlate, reusing the DT variable.
					DT = DataBaseSQLite.VDB.SQLExec(string.Concat("SELECT ROW_NUMBER() OVER(ORDER BY table_9_2018.id DESC) AS Row, table_9_2018.Name, table_9_2018.TypeVs, table_9_2018.Planed FROM table_9_2018 INNER JOIN Ter ON table_9_2018.TerId = Ter.id WHERE (Ter.cod = (SELECT cod FROM Ter WHERE id = '",
						Sets.SystemSet.SubjectCode, "' limit 1)) ", string.Format("AND table_9_2018.Year = '{0}' and table_9_2018.TypePlate <> 0 ", year), "ORDER BY table_9_2018.Year"));

					// An empty section adds neither a heading nor rows.
					if (DT.Rows.Count > 0)
					{
						exc.Expand(row, 1, DT.Rows.Count + 1);

						exc.Ins("B" + row, "Посадочные площадки");
						exc.FontBold("B" + row, true);
						row++;

						exc.InsData("A" + row, DT);
					}
				}
				exc.Done();
				exc.Dispose();
				exc = null;
			}
			catch (Exception ex)
			{
				if(ex.GetType().Name != "ThreadAbortException")
					Sets.GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, Interfaces.IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show),
					new object[] { Sets.GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, Interfaces.IMsgBox.MsgBoxType.Ok });
			}
			finally
			{
				if (exc != null)
				{
					exc.CloseIt();
					exc.Dispose();
				}
			}
		}

		/// <summary>
		/// таблица 13
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public void Reporttable_13_2012(int year)
		{
			// Text year used by the territory query.
			var year_s = year.ToString();
			
			Common.EXL exc = null;

			try
			{
				// Unlike the other reports, the template is opened before any query, so a failing
				// query still goes through CloseIt in finally.
				exc = new Common.EXL(Sets.GlobSet.TemplPath + "table_13.xlt", true);

				// The 21 year columns are fixed as Count1994 to Count2014 whatever year is chosen,
				// and IFNULL turns each missing count into 0.
				var DT = DataBaseSQLite.VDB.SQLExec(string.Format(@"
        select 
            ParachuteProp.Name as ParachuteProp_display,
            IFNULL(Count1994,0),
            IFNULL(Count1995,0),
            IFNULL(Count1996,0),
            IFNULL(Count1997,0),
            IFNULL(Count1998,0),
            IFNULL(Count1999,0),
            IFNULL(Count2000,0),
            IFNULL(Count2001,0),
            IFNULL(Count2002,0),
            IFNULL(Count2003,0),
            IFNULL(Count2004,0),
            IFNULL(Count2005,0),
            IFNULL(Count2006,0),
            IFNULL(Count2007,0),
            IFNULL(Count2008,0),
            IFNULL(Count2009,0),
            IFNULL(Count2010,0),
            IFNULL(Count2011,0),
            IFNULL(Count2012,0),
            IFNULL(Count2013,0),
            IFNULL(Count2014,0)
		from table_13_2012   
			INNER JOIN Ter ON table_13_2012.TerId = Ter.id
			INNER JOIN ParachuteProp on ParachuteProp.ParachutePropId = table_13_2012.ParachutePropId
			where
			(Ter.cod = (SELECT cod FROM Ter WHERE id = '{0}' limit 1)) and table_13_2012.Year='{1}'
			order by table_13_2012.Year, ParachuteProp.Code	
", Sets.SystemSet.SubjectCode, year));

				// With no territory row, only the empty template is saved.
				if (DT != null)
				{
					var DT_year = DataBaseSQLite.VDB.SQLExec(string.Concat(
						"select id, name, cod from Ter where Ter.year = '", year_s, "' and Ter. cod = (select cod from Ter WHERE id = '", Sets.SystemSet.SubjectCode, "')"));


					if (DT_year.Rows.Count != 0)
					{
						var TerCode = DT_year.GC(0, "id").ToString();

						exc.ActiveSheet = 1;

						exc.Ins("A1", DT_year.GC(0, "name").ToString());
						exc.Ins("A3", this.GetOrgName(TerCode));

						exc.Ins("A6", "Наличие в организации парашютно-десантного имущества за " + year + " год");

						// Writes header years into row 9 from column number 22 down to 2; for year
						// 2014, column 22 gets 2014 and column 2 gets 1994.
						for (int i = 0; i < 21; i++)
						{
							exc.Ins(Common.EXL.IntToLetter(22 - i) + "9", year - i);
						}

						// Inserts one row per result row at row 11, then fills them from A11.
						exc.Expand(11, DT.Rows.Count);
				
						exc.InsData("A11", DT);

						//Refurbishment notes
                        var CMD = "select ParachuteProp.Name, table_13_2012.RefurbishmentInfo from table_13_2012" +
                         " INNER JOIN Ter ON table_13_2012.TerId = Ter.id" +
                         " INNER JOIN ParachuteProp on ParachuteProp.ParachutePropId = table_13_2012.ParachutePropId" +
						 " where (Ter.cod = (SELECT cod FROM Ter WHERE id = '" + Sets.SystemSet.SubjectCode + "' limit 1)) " +
                         String.Format("and table_13_2012.Year='{0}' ", year) +
                         "and table_13_2012.RefurbishmentInfo is not null";

                        // Data fills rows 11 to 10 plus the count, so notes start after one blank
                        // row; with 5 rows, data is in 11 to 15 and notes begin at 17.
                        int row = 12 + DT.Rows.Count;

                        // DT is reused for the notes query; the property table is not needed after
                        // InsData.
                        DT = DataBaseSQLite.VDB.SQLExec(CMD);
                        for (int i = 0; i < DT.Rows.Count; i++)
                        {
                            // Columns are read by index: 0 is the property name, 1 the note text.
                            var v = DT.GC(i, 1).ToString();
                            // The query already drops null notes; this also skips empty strings,
                            // and row advances only when a note is written.
                            if (!String.IsNullOrEmpty(v))
                            {
                                exc.Ins("A" + row.ToString(), DT.GC(i, 0).ToString() + ": " + v);
                                row++;
                            }
                        }
					}
				}
				// Reached also when DT is null, saving whatever was written so far.
				exc.Done();
				exc.Dispose();
				exc = null;

			}
			catch (Exception ex)
			{
				if(ex.GetType().Name != "ThreadAbortException")
					Sets.GlobSet.CMFC.TheForm.BeginInvoke(new Interfaces.SimpleRetTemplate4<Interfaces.IMsgBox.MsgBoxResult, System.Windows.Forms.Form, string, Interfaces.IMsgBox.MsgBoxType>(Common.MsgBox.MsgBox.Show),
					new object[] { Sets.GlobSet.CMFC.TheForm, "Ошибка при выполнении...\n" + ex.Message, Interfaces.IMsgBox.MsgBoxType.Ok });
			}
			finally
			{
				if (exc != null)
				{
					exc.CloseIt();
					exc.Dispose();
				}
			}
		}
	}
}
