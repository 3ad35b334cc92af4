using System;
using System.Windows.Forms;
using Sets;
using System.Collections;
using Torsalin.Interfaces.Logging;
using ReferenceCollector = Torsalin.ReferenceCollector.RC;
using static Interfaces.CommonEnums;
using Torsalin.Common.Reporting;
using DataBaseSQLite;
using Data.Gis.Model.BaseObject;
using System.Data;
using System.Collections.Generic;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using Common.MsgBox;

namespace Common.Forms
{
	/// <summary>
	/// Описывает вывод содержимого таблицы DataGrid на печать
	/// </summary>
	public class PrintGrid
	{
		/// <summary>
		/// Таблица для печати
		/// </summary>
		private MyDataGrid dg;
		/// <summary>
		/// Ключи таблицы для печати
		/// </summary>
		private string[] arsKeys;
		/// <summary>
		/// Количество ключей таблицы
		/// </summary>
		private int iNumKeys;
		/// <summary>
		/// Общее количество колонок (по всей иерархии).
		/// </summary>
		private int iTotalNumColumns;
		/// <summary>
		/// Длина заголовка <see cref="dg.Caption"/>
		/// </summary>
		private int iTitleLen;
		/// <summary>
		/// Количество ключей, отображаемых в одной строке
		/// </summary>
		private int keysNum;
		/// <summary>
		/// Таблица для вывода на печать
		/// </summary>
		private MyDataTable Tbl;
		/// <summary>
		/// Выделенные строки таблицы для печати
		/// </summary>
		private Hashtable hSelected;
		/// <summary>
		/// Ключи выделенных строк таблицы
		/// </summary>
		private List<string> sKeys = new List<string>();
		/// <summary>
		/// Ключ выделенной строки таблицы
		/// </summary>
		private string sKey = "";
		private string sSort = "";
		/// <summary>
		/// Ссылка на таблицу, к которой описываемая таблица привязана как дочерняя
		/// </summary>
		private PrintGrid pgParent;
		/// <summary>
		/// Количество дочерних таблиц
		/// </summary>
		private int iNumChilds;
		/// <summary>
		/// Ссылки на дочерние таблицы
		/// </summary>
		private PrintGrid[] arpgChilds = new PrintGrid[20];
		/// <summary>
		/// Ссылка на обертку для Excel
		/// </summary>
		private EXL EX;
		/// <summary>
		/// Запрос для заполнения таблицы, подлежащей печати даными из БД
		/// </summary>
		private string sSQL = "";
		/// <summary>
		/// Печатать всю таблицу (даже невыделенные строки)
		/// </summary>
		public bool bPrintAll;
		/// <summary>
		/// Количество столбцов, выводимых на печать
		/// </summary>
		public int GetNumKeys { get { return iNumKeys; } }
		/// <summary>
		/// Длина заголовка таблицы
		/// </summary>
		public int GetTitleLen { get { return iTitleLen; } }
		/// <summary>
		/// Текущая обрабатываемая строка
		/// </summary>
		private int iCurRow;
		/// <summary>
		/// Форматы
		/// </summary>
		public byte[][] arbFormat;
		/// <summary>
		/// Стили шрифтов
		/// </summary>
		public uint[] fontStyles;
		/// <summary>
		/// Стили границ
		/// </summary>
		public uint[] borderStyles;
		/// <summary>
		/// Стили заливок
		/// </summary>
		public uint[] fillStyles;
		/// <summary>
		/// Стили
		/// </summary>
		public uint[] styles;
		/// <summary>
		/// Интерфейс для работы с Excel
		/// </summary>
		private IExcelWriter iew;

		/// <summary>
		/// Задает общее количество колонок при выводе данных по всем таблицам, находящимся в иерархии
		/// </summary>
		/// <param name="iNumCol">Общее количество колонок</param>
		public void SetTotalNumColumns(int iNumCol)
		{
			iTotalNumColumns = iNumCol;
			for (int a = 0; a < iNumChilds; a++)
				arpgChilds[a].SetTotalNumColumns(iNumCol);
		}

		/// <summary>
		/// Добавляет дочернюю таблицу
		/// </summary>
		/// <param name="v">Выводимая на печать таблица</param>
		public void AddChild(PrintGrid v)
		{
			// The check uses Length - 1, so at most 19 children are kept. Further calls are
			// ignored without notice, and the child then gets no parent.
			if (iNumChilds >= arpgChilds.Length - 1)
				return;

			arpgChilds[iNumChilds] = v;
			v.SetParent(this);
			iNumChilds++;
		}
		/// <summary>
		/// Назначает родительскую таблицу
		/// </summary>
		/// <param name="v"></param>
		public void SetParent(PrintGrid v)
		{
			pgParent = v;
		}

		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="v1">Выводимая на печать таблица</param>
		/// <param name="v2">обертка для Excel</param>
		public PrintGrid(MyDataGrid v1, EXL v2)
		{
			dg = v1;
			EX = v2;
			arsKeys = new string[dg.ValCollect.Count];
			for (int a = 0; a < dg.ValCollect.Count; a++)
			{
				MyVal v = dg.ValCollect.ByIndex(a);
				if (v != null)
				{
					if (v.Show != null && (bool)v.Show)
					{
						arsKeys[iNumKeys] = v.Name;
						iNumKeys++;
					}
					if (v.Key)
					{
						sKey = v.Name;
						sKeys.Add(sKey);
						keysNum++;
					}
				}
			}

			// Selection sort of the visible column names by their on-screen DisplayIndex, so the
			// sheet columns follow the order the user sees, not the order of ValCollect.
			for (int i = 0; i < iNumKeys - 1; i++)
				for (int j = i + 1; j < iNumKeys; j++)
					if (dg.Columns[arsKeys[i]].DisplayIndex > dg.Columns[arsKeys[j]].DisplayIndex)
					{
						s = arsKeys[i];
						arsKeys[i] = arsKeys[j];
						arsKeys[j] = s;
					}

			sSQL = dg.MyFillQurey;
			InsertSettingsAndFilter(ref sSQL);

			if (dg.SortedColumn != null)
			{
				sSort = dg.SortedColumn.Name;
				if (dg.SortOrder == SortOrder.Descending)
					sSort += " DESC ";
				if (sSort.Length > 0)
				{
					// The grid's current sort replaces the query's ordering only when the query
					// already has an ORDER BY. Everything from that point to the end of the query
					// is cut off before the new clause is appended. A query without ORDER BY keeps
					// its own order.
					int iSort = sSQL.ToLower().IndexOf("order by");
					if (iSort > -1)
					{
						sSQL = sSQL.Remove(iSort);
						sSQL += " ORDER BY " + sSort;
					}
				}
			}

			hSelected = new Hashtable();
			if (sKey.Length > 0)
			{
				object keyValue = null;
				for (int i = 0; i < dg.SelectedRows.Count; i++)
				{
					// With a single key, each selected row adds its key value once. Duplicates and
					// null cells are skipped.
					if (sKeys.Count == 1)
					{
						keyValue = dg.SelectedRows[i].Cells[sKey].Value;
						if ((keyValue != null) && (!hSelected.ContainsKey(keyValue.ToString())))
							hSelected.Add(keyValue.ToString(), 1);

					}
					else if (sKeys.Count > 1)
					{
						// With several keys, the key values of each selected row are joined into
						// one entry. Selection is later tested per combination.
						string sCombo = "";
						sKeys.ForEach(o => {
							keyValue = dg.SelectedRows[i].Cells[o].Value;
							sCombo += (keyValue != null ? keyValue.ToString() : "") + "\u0001";
						});
						if (!hSelected.ContainsKey(sCombo))
							hSelected.Add(sCombo, 1);
					}

				}
			}
		}

		/// <summary>
		/// Shared scratch field, also used by the constructor's sort and by Execute. GetCellValue
		/// overwrites it on every call.
		/// </summary>
		string s = "";

		/// <summary>
		/// Получает содержимое ячейки <paramref name="ColName"/> текущей строки <see cref="iCurRow"/>
		/// </summary>
		/// <param name="ColName">Имя ячейки</param>
		/// <returns>Содержимое ячейки <paramref name="ColName"/> в текущей строке</returns>
		public string GetCellValue(string ColName)
		{
			s = "";
			// Past the last row this returns an empty string rather than failing, so a child query
			// gets an empty value.
			if (iCurRow < Tbl.Rows.Count)
				s = Tbl.GC(iCurRow, ColName).ToString();

			return s;
		}

		/// <summary>
		/// Заменяет первое вхождение строки <paramref name="WithS"/> апострофом
		/// </summary>
		/// <param name="Src">Исходная строка</param>
		/// <param name="WithS">Строка, с которой произойдет замена</param>
		/// <returns>Строка, в которой первое вхождение <paramref name="WithS"/> заменено апострофом</returns>
		private string ReplaceFirstWithComma(string Src, string WithS)
		{
			int indx;
			string s1 = null;
			indx = Src.IndexOf(WithS);
			// Only the first occurrence of WithS is turned into an apostrophe; the rest of Src is
			// kept as is.
			if (indx != -1) s1 = Src.Substring(0, indx + WithS.Length).Replace(WithS, "'");
			return s1 + Src.Substring(indx + WithS.Length);
		}

		/// <summary>
		/// Парсинг ячейки (форматирует определенные ячейки)
		/// </summary>
		/// <param name="sCellName">Имя ячейки</param>
		/// <param name="sCellValue">Значение ячейки</param>
		/// <returns>Результат форматирования ячейки <paramref name="sCellValue"/></returns>
		private string ParseCellValue(string sCellName, string sCellValue)
		{
			string res = sCellValue.Trim();
			switch (dg.ValCollect.ByName(sCellName).ColumnType)
			{
				case MyColumnTypes.ctDateBox:
					int i1 = res.IndexOf(" ");
					if (i1 > -1)
						res = res.Remove(i1);
					break;

				case MyColumnTypes.ctPriceBox:
					// Prices keep at most two fractional digits, and an all-zero price prints
					// blank. With the separator split, "12,345" becomes "12" + system separator +
					// "34", and "0.00" becomes "". A value with no separator passes through
					// unchanged.
					string[] s2 = System.Convert.ToString(res).Split(GlobSet.NumberSeparators);
					if (s2 != null && s2.GetLength(0) >= 2)
					{
						if (s2[1].Length > 2)
							s2[1] = s2[1].Substring(0, 2);
						res = s2[0] + GlobSet.SystemNumberSeparator + s2[1];
						if (System.Convert.ToInt32(s2[0]) == 0 && System.Convert.ToInt32(s2[1]) == 0)
							res = "";
					}
					break;

				case MyColumnTypes.ctCheckBox:
					// Both boolean text and 0/1 map to Да/Нет, and an empty value counts as Нет.
					if (res == "True" || res == "1")
						res = "Да";
					if (res == "False" || res == "0" || res == "")
						res = "Нет";
					break;

				case MyColumnTypes.ctTimeBox:
				case MyColumnTypes.ctUnsizeTimeBox:
					if (!string.IsNullOrEmpty(res))
					{
						// The cell holds minutes. Zero prints blank, and 125 prints as "2:05" via
						// ConvertToHMM. Non-numeric text throws here, and the caller logs it and
						// leaves the cell empty.
						int iNum = System.Convert.ToInt32(res);
						if (iNum == 0) res = "";
						else res = ConvertToHMM(iNum);
					}
					else
						res = "";
					break;

				case MyColumnTypes.ctComboBox:
					MyVal mv = dg.ValCollect.ByName(sCellName);
					// Only fixed item lists are translated. The stored value is compared as an
					// integer with MeanColumn, and the last matching row's DisplayColumn wins. The
					// values "", "%" and "руб" are left as they are.
					if (mv.ComboType == RowEditComboBoxType.ComboItems)
					{
						int iCount = mv.ItemsTable.Rows.Count;
						for (int i = 0; i < iCount; i++)
							if (res != "" && res != "%" && res != "руб" &&
								System.Convert.ToInt32(sCellValue) == System.Convert.ToInt32(mv.ItemsTable.Rows[i][mv.MeanColumn]))
								res = mv.ItemsTable.Rows[i][mv.DisplayColumn].ToString();
					}
					break;
				case MyColumnTypes.ctNumBox:
					// A number whose integer and fractional parts are both zero, e.g. "0,00",
					// prints blank. With more than one separator only the integer part is tested.
					if (res.IndexOfAny(GlobSet.NumberSeparators) != -1)
					{
						string[] asTemp = res.Split(GlobSet.NumberSeparators);
						if (asTemp.Length == 2)
						{
							if (System.Convert.ToInt32(asTemp[0]) == 0 && System.Convert.ToInt32(asTemp[1]) == 0)
								res = "";
						}
						else if (System.Convert.ToInt32(asTemp[0]) == 0)
							res = "";
					}
					break;
			}
			return res;
		}

		/// <summary>
		/// Подготовка таблицы для вывода
		/// </summary>
		public void PrepareTbl()
		{
			string sCurSQL = sSQL;
			if (pgParent != null)
			{
				int ind = sCurSQL.IndexOf("GetParent[", 0);
				while (ind != -1)
				{
					int ind2 = sCurSQL.IndexOf("]", ind);
					// 10 is the length of "GetParent[". For the query text "id = GetParent[ID]"
					// with a parent cell value of 5, the loop first strips the column name,
					// leaving "GetParent[]". The token is then turned into an apostrophe, the
					// escaped value is inserted after it, and the next "]" becomes the closing
					// apostrophe, giving "id = '5'". The search always restarts from the start
					// because the string length changes.
					string sCol = sCurSQL.Substring(ind + 10, ind2 - ind - 10);
					sCurSQL = sCurSQL.Remove(ind + 10, ind2 - ind - 10);
					sCurSQL = ReplaceFirstWithComma(sCurSQL, "GetParent[");
					sCurSQL = sCurSQL.Insert(ind + 1, pgParent.GetCellValue(sCol).Replace("'", "''"));
					// This replaces the first "]" anywhere in the query, so no "]" may appear
					// before the placeholder.
					sCurSQL = ReplaceFirstWithComma(sCurSQL, "]");
					ind = sCurSQL.IndexOf("GetParent[", 0);
				}
			}
			try
			{
				Tbl = VDB.SQLExec(sCurSQL);
			}
			catch (Exception)
			{
				MessageBox.Show("Ошибка SQL-запроса '" + sCurSQL + "': " + VDB.getLastError());
				return;
			}
			if (Tbl == null)
			{
				MessageBox.Show("Ошибка SQL-запроса '" + sCurSQL + "': " + VDB.getLastError());
				return;
			}
		}

		public static string FormatCoordiates(object Value, string LatorLon)
		{
			double val = Convert.ToDouble(Value);
			// When no coordinate format is chosen, the raw degrees print with two decimals.
			// Otherwise short DMS is used, with the unused axis passed as 0.
			if (GlobSet.CMFC.CoordinatesFormat == CoordinatesFormatEnum.Unknown)
				return val.ToString("0.00");
			else if (LatorLon.ToLower() == "lat")
				return GPSPoint.GetFormatString("DMSSHORT", val, 0.0, "lat");
			else
				return GPSPoint.GetFormatString("DMSSHORT", 0.0, val, "lon");
		}

		/// <summary>
		/// Выполнение печати
		/// </summary>
		/// <param name="iXStart">Номер первой колонки для вывода данных</param>
		/// <param name="iYStart">Номер первой строки для вывода данных</param>
		/// <param name="ParentRow">Строка родительской таблицы</param>
		public void Execute(int iXStart, ref int iYStart, DataRow ParentRow)
		{
			bool b = false;
			string sCurSQL = sSQL;
			int Xs, Ys;
			Xs = iXStart;
			Ys = iYStart;
			int ind = 0;
			try
			{
				#region Вставка таблиц и значений
				if (pgParent != null)
				{
					ind = sCurSQL.IndexOf("GetParent[", 0);
					while (ind != -1)
					{
						int ind2 = sCurSQL.IndexOf("]", ind);
						string sCol = sCurSQL.Substring(ind + 10, ind2 - ind - 10);
						sCurSQL = sCurSQL.Remove(ind + 10, ind2 - ind - 10);

						sCurSQL = ReplaceFirstWithComma(sCurSQL, "GetParent[");
						sCurSQL = sCurSQL.Insert(ind + 1, pgParent.GetCellValue(sCol).Replace("'", "''"));
						sCurSQL = ReplaceFirstWithComma(sCurSQL, "]");
						ind = sCurSQL.IndexOf("GetParent[", 0);
					}
				}

				// 11 is the length of "GetSetting[". The substitution follows the same pattern as
				// the parent values but uses the INSERT editor state, while the constructor
				// resolves GetSetting with SERCH.
				ind = sCurSQL.IndexOf("GetSetting[", 0);
				while (ind != -1)
				{
					int ind2 = sCurSQL.IndexOf("]", ind);
					string sCol = sCurSQL.Substring(ind + 11, ind2 - ind - 11);
					sCurSQL = sCurSQL.Remove(ind + 11, ind2 - ind - 11);

					sCurSQL = ReplaceFirstWithComma(sCurSQL, "GetSetting[");
					sCurSQL = sCurSQL.Insert(ind + 1, Convert.ToString(GlobSet.ParseGetSetting(sCol, RowEditorState.INSERT)).Replace("'", "''"));
					sCurSQL = ReplaceFirstWithComma(sCurSQL, "]");
					ind = sCurSQL.IndexOf("GetSetting[", 0);
				}
				#endregion

				try
				{
					Tbl = dg.GetGridForPrinting(sCurSQL, ParentRow);
				}
				catch (Exception e)
				{
					MsgBox.MsgBox.Show(GlobSet.CMFC.TheForm, "Ошибка SQL-запроса '" + sCurSQL + "': " + VDB.getLastError());
					ReferenceCollector.Get<ILog>().Error("Ошибка SQL-запроса:\n" + sCurSQL + "': " + VDB.getLastError() + "\n" + e.Message);
					return;
				}
			}
			catch (Exception ex)
			{
				MsgBox.MsgBox.Show(GlobSet.CMFC.TheForm, "Ошибка получения параметров таблицы. Подробности в лог-файле");
				ReferenceCollector.Get<ILog>().Error("Ошибка получения параметров таблицы:\n" + ex);
			}

			if (Tbl == null)
			{
				string sExpMsg = "";
				if (!VDB.IsConnectionOK) sExpMsg = "подключение к базе данных не установлено";
				else sExpMsg = "не удалось выполнить запрос";
				MsgBox.MsgBox.Show(GlobSet.CMFC.TheForm, "При экспорте данных возникла ошибка: " + sExpMsg, Interfaces.IMsgBox.MsgBoxType.GrayCross, Interfaces.IMsgBox.MsgBoxBtns.Ok);
				return;
			}

			MyDataTable tblTemp = new MyDataTable();
			#region Создание пустой строки для копирования данных
			// One-row scratch table of string columns named "0".."n-1". It holds first the header
			// captions and then each row's parsed text.
			for (int a = 0; a < iNumKeys; a++)
			{
				DataColumn dc = new DataColumn(a.ToString(), typeof(string));
				tblTemp.Columns.Add(dc);
			}

			DataRow newRow = tblTemp.NewRow();
			tblTemp.Rows.Add(newRow);

			MyDataTable tblDataSimpl = new MyDataTable();
			#endregion

			iCurRow = 0;

			while (iCurRow < Tbl.Rows.Count)
			{
				try
				{
					#region Вывод строки из Tbl
					bool multipleKeys = sKeys.Count > 1;
					if (multipleKeys)
					{
						string sCombo = "";
						sKeys.ForEach(o => {
							sCombo += Tbl.GC(iCurRow, o).ToString() + "\u0001";
						});
						multipleKeys = hSelected.ContainsKey(sCombo);
					}
					
					// A row is printed when everything is requested, or when its single key was
					// selected, or, with several keys, when its combination of key values was
					// selected.
					if (bPrintAll || ((hSelected.ContainsKey(Tbl.GC(iCurRow, sKey).ToString())) && sKeys.Count == 1) || multipleKeys)
					{
						// The title and header are written only on the first printed row, so a
						// table with no matching rows writes nothing, not even its caption.
						if (!b)
						{
							EX.Ins(EXL.IntToLetter(iXStart) + (iYStart).ToString(), dg.Caption);
							if (dg.Caption != null) iTitleLen = dg.Caption.ToString().Length;
							if (arbFormat != null && arbFormat.Length >= 3 && arbFormat[0].Length >= 5)
							{
								if (arbFormat[0][0] > 0) EX.FontSize(EXL.IntToLetter(iXStart) + (iYStart).ToString(), arbFormat[0][0].ToString());
								if (arbFormat[0][1] == 1) EX.FontBold(EXL.IntToLetter(iXStart) + (iYStart).ToString(), true);
								if (arbFormat[0][2] != 0) EX.FontColor(EXL.IntToLetter(iXStart) + (iYStart).ToString(), arbFormat[0][2].ToString());
								if (arbFormat[0][3] != 0) EX.BGColor(EXL.IntToLetter(iXStart) + (iYStart).ToString(), arbFormat[0][3].ToString());
								if (arbFormat[0][4] == 1) EX.SetOuterBorders(EXL.IntToLetter(iXStart) + (iYStart).ToString());
							}

							// The title is merged across to the last column of the whole
							// hierarchy, which is set through SetTotalNumColumns.
							if (iTotalNumColumns > iXStart)
								EX.Merge(EXL.IntToLetter(iXStart) + (iYStart).ToString() + ":" + EXL.IntToLetter(iTotalNumColumns) + (iYStart).ToString());
							// The title row is at iYStart and the header row at iYStart + 1. Xs/Ys
							// then mark the first body row for the formatting done after the loop.
							iYStart = iYStart + 1;

							for (int j = 0; j < iNumKeys; j++)
								newRow[j] = dg.ValCollect.ByName(arsKeys[j]).Caption;

							if (arbFormat != null && arbFormat.Length >= 3 && arbFormat[0].Length >= 5)
							{
								// Header styling spans iNumKeys columns starting at iXStart. For
								// example, with iXStart 2 and 4 keys it covers columns 2..5.
								if (arbFormat[1][0] > 0) EX.FontSize(EXL.IntToLetter(iXStart) + (iYStart).ToString() + ":" + EXL.IntToLetter(iNumKeys - 1 + iXStart) + (iYStart).ToString(), arbFormat[1][0].ToString());
								if (arbFormat[1][1] == 1) EX.FontBold(EXL.IntToLetter(iXStart) + (iYStart).ToString() + ":" + EXL.IntToLetter(iNumKeys - 1 + iXStart) + (iYStart).ToString(), true);
								if (arbFormat[1][2] != 0) EX.FontColor(EXL.IntToLetter(iXStart) + (iYStart).ToString() + ":" + EXL.IntToLetter(iNumKeys - 1 + iXStart) + (iYStart).ToString(), arbFormat[1][2].ToString());
								if (arbFormat[1][3] != 0) EX.BGColor(EXL.IntToLetter(iXStart) + (iYStart).ToString() + ":" + EXL.IntToLetter(iNumKeys - 1 + iXStart) + (iYStart).ToString(), arbFormat[1][3].ToString());
								if (arbFormat[1][4] == 1) EX.SetOuterBorders(EXL.IntToLetter(iXStart) + (iYStart).ToString() + ":" + EXL.IntToLetter(iNumKeys - 1 + iXStart) + (iYStart).ToString());
							}

							EX.InsData(EXL.IntToLetter(iXStart) + (iYStart).ToString(), tblTemp);
							iYStart = iYStart + 1;
							b = true;
							Xs = iXStart;
							Ys = iYStart;
						}

						for (int j = 0; j < iNumKeys; j++)
						{
							s = "";
							if (!dg.ValCollect.htUnions.ContainsKey(arsKeys[j]))
							{
								try
								{
									s = ParseCellValue(arsKeys[j], Tbl.GC(iCurRow, arsKeys[j]).ToString());
								}
								catch (Exception ex)
								{
									ReferenceCollector.Get<ILog>().Error("Ошибка преобразования ячейки:\n" + ex);
								}
							}
							else
							{
								// A union column shows several fields joined by " / ", with empty
								// parts shown as "0", e.g. "5 / 0 / 3".
								ArrayList aTemp = dg.ValCollect.htUnions[arsKeys[j]] as ArrayList;
								s = "";
								string sTemp = "";
								for (int k = 0; k < aTemp.Count; k++)
								{
									if (s.Length > 0)
										s = s + " / ";
									try
									{
										sTemp = ParseCellValue((aTemp[k] as MyVal).Name, Tbl.GC(iCurRow, (aTemp[k] as MyVal).Name).ToString());
										if (sTemp == "") sTemp = "0";
										s = s + sTemp;
									}
									catch (Exception ex)
									{
										ReferenceCollector.Get<ILog>().Error("Ошибка вывода данных:\n" + ex);
									}
								}
							}
							newRow[j] = s;
						}

						//создание чистой таблицы
						MyDataTable tblData = new MyDataTable();
						for (int j = 0; j < iNumKeys; j++)
						{
							DataColumn dc;
							// Numeric columns take the database value's own type so Excel receives
							// numbers. A null first value falls back to text.
							if (dg.ValCollect.ByName(arsKeys[j]).ColumnType == MyColumnTypes.ctNumBox || dg.ValCollect.ByName(arsKeys[j]).ColumnType == MyColumnTypes.ctNumBoxEx)
							{
								if (Tbl.Rows[iCurRow][arsKeys[j]].GetType() != typeof(DBNull))
									dc = new DataColumn(j.ToString(), Tbl.Rows[iCurRow][arsKeys[j]].GetType());
								else
									dc = new DataColumn(j.ToString(), typeof(string));
							}
							else
                                dc = new DataColumn(j.ToString(), typeof(string));
                            tblData.Columns.Add(dc);
                            dc?.Dispose();
						}

						DataRow newDataRow = tblData.NewRow();
						tblData.Rows.Add(newDataRow);
						// The buffer's column types are fixed by the first printed row only.
						if (tblDataSimpl.Columns == null || tblDataSimpl.Columns.Count == 0)
						{
							DataColumn dc = new DataColumn();
							for (int j = 0; j < iNumKeys; j++)
							{
								if (dg.ValCollect.ByName(arsKeys[j]).ColumnType == MyColumnTypes.ctNumBox || dg.ValCollect.ByName(arsKeys[j]).ColumnType == MyColumnTypes.ctNumBoxEx)
								{
									if (Tbl.Rows[iCurRow][arsKeys[j]].GetType() != typeof(System.DBNull))
										dc = new DataColumn(j.ToString(), Tbl.Rows[iCurRow][arsKeys[j]].GetType());
									else
										dc = new DataColumn(j.ToString(), typeof(string));
								}
								else
									dc = new DataColumn(j.ToString(), typeof(string));
								tblDataSimpl.Columns.Add(dc);
							}
							dc?.Dispose();
						}

						for (int i = 0; i < tblTemp.Columns.Count; i++)
						{
							if (!string.IsNullOrEmpty(tblTemp.Rows[0][i].ToString()))
							{
								// Coordinate columns whose name contains "shirota" are formatted
								// as latitude; all others are formatted as longitude.
								if (dg.ValCollect.ByName(arsKeys[i]).ColumnType == MyColumnTypes.ctCoordinates)
								{
									if (dg.ValCollect.ByName(arsKeys[i]).Name.ToLower().Contains("shirota"))
									{
										tblData.Rows[0][i] = FormatCoordiates(tblTemp.Rows[0][i], "lat");
									}
									else
									{
										tblData.Rows[0][i] = FormatCoordiates(tblTemp.Rows[0][i], "lon");
									}
								}
								else
								{
									tblData.Rows[0][i] = tblTemp.Rows[0][i];
								}
							}
						}

						//Выставление формата ячейки в @ (текст), если запись будет числом, то будет воспринято как текст
						if (iNumChilds > 0)
							for (int i = 0; i < tblData.Columns.Count; i++)
								if (tblData.Columns[i].DataType == typeof(string))
									EX.SetCellFormat(EXL.IntToLetter(iXStart + i) + (iYStart).ToString(), "@");

						// Every printed row is also buffered in tblDataSimpl. Without children the
						// rows are written in one block after the loop.
						DataRow newStrSimple = tblDataSimpl.NewRow();
						tblDataSimpl.Rows.Add(newStrSimple);
						for (int i = 0; i < tblTemp.Columns.Count; i++)
							if (!string.IsNullOrEmpty(tblTemp.Rows[0][i].ToString()))
								tblDataSimpl.Rows[tblDataSimpl.Rows.Count - 1][i] = tblData.Rows[0][i];

						// With children, each parent row goes out at once, so its child rows can
						// follow directly beneath it.
						if (iNumChilds > 0)
							EX.InsData(EXL.IntToLetter(iXStart) + (iYStart).ToString(), tblData);

						tblData?.Dispose();

						iYStart = iYStart + 1;
						for (int i = 0; i < iNumChilds; i++)
						{
							// Children are indented one column and advance the shared row counter.
							// While they run, iCurRow still points at this parent row, which
							// GetCellValue reads.
							arpgChilds[i].Execute(iXStart + 1, ref iYStart, Tbl.Rows[iCurRow]);
						}
					}
					#endregion
				}
				catch (Exception ex)
				{
					// Any failure stops this table after the rows already written, and the caller
					// continues.
					MsgBox.MsgBox.Show(GlobSet.CMFC.TheForm, "Ошибка вывода данных в Excel. Подробности в лог-файле");
					ReferenceCollector.Get<ILog>().Error("Ошибка вывода данных в Excel:\n" + ex);
					return;
				}
				iCurRow++;
			}

			// Body styling covers the first body row through the last row written, including the
			// rows of any nested children.
			if (arbFormat != null && arbFormat.Length >= 3 && arbFormat[0].Length >= 5 && iYStart > 1)
			{
				if (arbFormat[2][0] > 0) EX.FontSize(EXL.IntToLetter(Xs) + (Ys).ToString() + ":" + EXL.IntToLetter(iNumKeys - 1 + iXStart) + (iYStart - 1).ToString(), arbFormat[2][0].ToString());
				if (arbFormat[2][1] == 1) EX.FontBold(EXL.IntToLetter(Xs) + (Ys).ToString() + ":" + EXL.IntToLetter(iNumKeys - 1 + iXStart) + (iYStart - 1).ToString(), true);
				if (arbFormat[2][2] != 0) EX.FontColor(EXL.IntToLetter(Xs) + (Ys).ToString() + ":" + EXL.IntToLetter(iNumKeys - 1 + iXStart) + (iYStart - 1).ToString(), arbFormat[2][2].ToString());
				if (arbFormat[2][3] != 0) EX.BGColor(EXL.IntToLetter(Xs) + (Ys).ToString() + ":" + EXL.IntToLetter(iNumKeys - 1 + iXStart) + (iYStart - 1).ToString(), arbFormat[2][3].ToString());
				if (arbFormat[2][4] == 1) EX.SetOuterInnerBorders(EXL.IntToLetter(Xs) + (Ys).ToString() + ":" + EXL.IntToLetter(iNumKeys - 1 + iXStart) + (iYStart - 1).ToString());
			}

			// The "@" format is applied to the body range of each text column, before
			// the block insert.
			if (iNumChilds == 0 && tblDataSimpl != null && tblDataSimpl.Count() > 0)
			{
				//Выставление формата ячейки в @ (текст), если запись будет числом, то будет воспринято как текст
				for (int i = 0; i < tblDataSimpl.Columns.Count; i++)
					if (tblDataSimpl.Columns[i].DataType == typeof(string))
						EX.SetCellFormat(EXL.IntToLetter(Xs + i) + (Ys).ToString() + ":" + EXL.IntToLetter(Xs + i) + (iYStart - 1).ToString(), "@");
				EX.InsData(EXL.IntToLetter(Xs) + (Ys).ToString(), tblDataSimpl);
			}

			if (tblDataSimpl != null)
			{
				tblDataSimpl.Clear();
				tblDataSimpl.Dispose();
			}

			if (Tbl != null)
				Tbl.Dispose();

			// Clearing the selection of the top table means a later Execute on it prints nothing unless
			// bPrintAll is set. Child tables keep their selection for every parent row.
			if (hSelected != null && pgParent == null)
				hSelected.Clear();
		}

		/// <summary>
		/// Преобразовать минуты в строку часов
		/// </summary>
		/// <param name="min">Минуты</param>
		/// <returns>Строка часов</returns>
		public string ConvertToHMM(int min)
		{
			// For example, 125 minutes gives h = 2 and m = 5, which prints as "2:05". The hours
			// are not limited to 24.
			int h = min / 60;
			int m = min - 60 * h;
			string sH = h.ToString();
			string sM = m.ToString();
			while (sM.Length < 2) sM = "0" + sM;
			return sH + ":" + sM;
		}

		/// <summary>
		/// Делегат для <see cref="dg.FilterComponent.GetFilter"/>
		/// </summary>
		private delegate string DelegateGetFilter();
		/// <summary>
		/// Вставляет в запрос настройки и фильтрацию
		/// </summary>
		public void InsertSettingsAndFilter(ref string str)
		{
			int ind = 0;
			for (int start = str.IndexOf("GetSetting["); start != -1; start = str.IndexOf("GetSetting["))
			{
				ind = str.IndexOf("]", start);
				// Here the whole token including its brackets is passed to ParseGetSetting, and
				// the result is inserted as a quoted literal with apostrophes doubled.
				string sNewValue = GlobSet.ParseGetSetting(str.Substring(start, ind - start + 1), RowEditorState.SERCH).ToString();
				str = str.Remove(start, ind - start + 1);
				str = str.Insert(start, "'" + sNewValue.Replace("'", "''") + "'");
			}
			if (str.IndexOf("GetFilter[]") >= 0)
				if (dg.FilterComponent != null)
					str = str.Replace("GetFilter[]", ((string)dg.Invoke(new DelegateGetFilter(dg.FilterComponent.GetFilter))));
				else if (dg.SimpleParent.FilterControl != null)
					str = str.Replace("GetFilter[]", dg.SimpleParent.FilterControl.BFC.GetFilter());
				else
					str = str.Replace("GetFilter[]", " 1=1 ");
		}
	}
}
