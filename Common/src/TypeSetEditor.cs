/*
 * Edits a set of named settings. Prepare finds the table entry for an alias in the "Tables" XML
 * and runs its parent entry's fill query to list parameter names and value types. It then builds
 * one RowEdit per parameter holding the stored value. Each row goes into RECI.ControlCollect with
 * ReqKey as the parameter name and SelfKey as the set_id of its stored record, and Apl writes
 * every row back to _Settings by that pair. UpdateParameters reloads one row from its newest dated
 * record, and FillSettingTable separately loads setting names and values into a Hashtable.
 */
namespace Common {
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Globalization;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml;
	using Common;
	using Common.CustomControls;
	using DataBaseSQLite;
	using Common.MyXML;
	using Common.Forms;
	using Common.MsgBox;
	using Sets;
	using Interfaces;

	using IMsgBox = Interfaces.IMsgBox;
	public class TypeSetEditor : EditorBase {
		#region Private variables
		/// <summary>
		/// Alias from the last Prepare call that had a non-empty argument.
		/// </summary>
		private string CurrentAliase;

		/// <summary>
		/// Set by Prepare from the matched XML entry; UpdateParameters queries this table, so it
		/// needs Prepare to have run first.
		/// </summary>
		private string TableName = null;
		private string ParentAliaseName = null;
		private string ParentTableName = null;
		private string ParentFillQuery = null;
		private IContainer components;

		private ABevel aBevel1;
		#endregion

		/// <summary>
		/// Doubles single quotes so the value can sit inside a quoted SQL literal, for example it's
		/// becomes it''s; null stays null.
		/// </summary>
		private static string EscapeSql(string value) {
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Empties HT and refills it with one entry per name returned by the _Settings entry's fill
		/// query. Each value is cValue from the first _Settings row with that name, in any set, or
		/// null when there is none. Hashtable.Add throws if the query returns a name twice, and a
		/// missing _Settings entry throws before anything is read.
		/// </summary>
		public static void FillSettingTable(ref Hashtable HT) {
			HT.Clear();
			string needAliase = "_Settings";

			XmlNodeList _TablesXML = XMLService.GetXML("Tables").GetElementsByTagName(VCB.sTable);

			XmlAttributeCollection _Table = null;
			for (int i = 0; i < _TablesXML.Count; i++) {
				MyAttbs ma = new MyAttbs(_TablesXML[i].Attributes);
				if (_TablesXML[i].Attributes[VCB.sTableAliase].Value == needAliase) {
					_Table = _TablesXML[i].Attributes;
					break;
				}
			}
			if (_Table == null) {
				throw new Exception("Таблицы с псевдонимом '_Settings' не существует.");
			}

			MyAttbs mat = new MyAttbs(_Table);

			string _TableName = mat.GV(VCB.sName);
			mat.GV(VCB.sParentAliaseName);
			string _FillQuery = string.Empty;
			string TempFQ = string.Empty;

			//Достаём FillQuery нашей таблицы
			for (int i = 0; i < _TablesXML.Count; i++) {
				MyAttbs ma = new MyAttbs(_TablesXML[i].Attributes);
				if (_TablesXML[i].Attributes[VCB.sTableAliase].Value == needAliase) {
					// TempFQ is read from mat, the entry found by the first loop, once the same
					// alias is matched again.
					TempFQ = mat.GV(VCB.sFillQuery);
					break;
				}
			}
			// An empty fill query or a null result leaves HT empty.
			if (!string.IsNullOrEmpty(TempFQ)) {
				//Достаём (АйДи) id_parameters и его значения из таблицы _Settings - без учёта set_id(т.е. из "не текущего" набора TypeSets)
				MyDataTable RawFillData = VDB.SQLExec(TempFQ);
				if (RawFillData != null) {
					if (RawFillData.Count() != 0) {
						for (int i = 0; i < RawFillData.Count(); i++) {
							string id_parameters = RawFillData.Rows[i]["cName"].ToString();

							MyDataTable cValue = VDB.SQLExec("select * from _Settings where cName = '" + EscapeSql(id_parameters) + "' ");
							string SettingValue = null;
							if (cValue.Count() > 0)
								SettingValue = cValue.Rows[0]["cValue"].ToString();
							HT.Add(id_parameters, SettingValue);
						}
					}
				}
			}
		}

		/// <summary>
		/// For each row, updates the _Settings record that matches its ReqKey and SelfKey, or
		/// inserts one when no such record exists, as for rows that got a new guid in Prepare. Any
		/// exception skips the remaining rows, calls VDB.rollback and shows a message instead of
		/// rethrowing.
		/// </summary>
		public void Apl() {
			try {
				foreach (RowEdit re in RECI.ControlCollect) {
					//Нужно перебрать ВСЕ СВОИ строки, и для каждой: 
					//делаем(как бы сказать..)"ИНЪЕКЦИЮ" в таблицу Settings (сО старыми данными)
					string DML = string.Empty;

					DML = "update _Settings set cValue =" + VDB.GetString(re.GetValue()) + " where cName ='" + EscapeSql(re.ReqKey) + "' and set_id ='" + EscapeSql(re.SelfKey) + "'";
					if (VDB.SQLExec("select * from _Settings where cName ='" + EscapeSql(re.ReqKey) + "' and set_id ='" + EscapeSql(re.SelfKey) + "'").Count() == 0) {
						DML = "insert into _Settings (cName, cValue, set_id) values ('" + EscapeSql(re.ReqKey) + "', " + VDB.GetString(re.GetValue()) + ", '" + EscapeSql(re.SelfKey) + "')";
					}
					if (!string.IsNullOrEmpty(DML)) {
						VDB.SQLDMLExec(DML);
					}
				}
			} catch (Exception) {
				VDB.rollback();
				MsgBox.MsgBox.Show(GlobSet.CMFC.TheForm, "Возникла ошибка... Настройки не сохранены!");
			}
		}

		#region Parse additional info
		/// <summary>
		/// Fills MV's extra properties from an attribute string in the format GetParam reads,
		/// according to the column type; other column types leave MV unchanged.
		/// </summary>
		private void ParseAddInfo(string _AddInfo, ref MyVal MV) {
			switch (MV.ColumnType) {
				case MyColumnTypes.ctNumBox:
					MV.MinMax = GetParam(VCB.sMinMax, _AddInfo);
					MV.MaxChar = GetParam(VCB.sMaxChar, _AddInfo);
					break;
				case MyColumnTypes.ctTextBox:
					MV.MaxChar = GetParam(VCB.sMaxChar, _AddInfo);
					break;
				case MyColumnTypes.ctComboBox:
					string sType = GetParam(VCB.sComboType, _AddInfo);

					// Parsing ignores case; a missing or unknown combo type makes Enum.Parse
					// throw.
					MV.ComboType = (RowEditComboBoxType)Enum.Parse(typeof(RowEditComboBoxType), sType, true);
					//мы парсим только в случае если это ИтемТайп, но это не точно, т.к. добавилась ещё возможность CustomQuery
					if (MV.ComboType == RowEditComboBoxType.ComboItems) {
						MV.DisplayColumn = "Display";
						MV.MeanColumn = "Mean";
						MV.ItemsTable = new DataTable("ItemsTable");

						DataColumn dc = new DataColumn(MV.DisplayColumn, typeof(string));
						DataColumn dc1 = new DataColumn(MV.MeanColumn, typeof(int));
						MV.ItemsTable.Columns.Add(dc);
						MV.ItemsTable.Columns.Add(dc1);

						// Items is a semicolon list of value=text pairs, so 1=Yes;2=No gives the
						// rows Display Yes, Mean 1 and Display No, Mean 2; an entry without '='
						// makes ss[1] throw.
						string _Items = GetParam("Items", _AddInfo);
						string[] Splited = _Items.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
						foreach (string s in Splited) {
							string[] ss = s.Split(new[] { '=' });
							MV.ItemsTable.Rows.Add(ss[1].Trim(), ss[0].Trim());
						}
					}
					break;
				case MyColumnTypes.ctDateBox:
				case MyColumnTypes.ctDateTimeBox:
					DateTime TheDateTime = DateTime.Now;

					// If the stored value does not parse with the en-US format, Value keeps its
					// original object.
					if (DateTime.TryParse(Convert.ToString(MV.Value), VDB.enUSDateTimeFormat, DateTimeStyles.None, out TheDateTime)) {
						MV.Value = TheDateTime;
					}
					break;
			}
		}

		//Returns Value from the SourceInfo by it's ParamName
		private string GetParam(string _ParamName, string SourceInfo) {
			if (!string.IsNullOrEmpty(_ParamName) && !string.IsNullOrEmpty(SourceInfo)) {
				int i, j;

				i = SourceInfo.IndexOf(_ParamName);
				j = -1;
				if (i != -1) {
					j = SourceInfo.IndexOf("=\"", i);
					if (j != -1) {
						// For SourceInfo MaxChar="10"; and name MaxChar, i points at the name and
						// j at the following =", and the text up to the next "; comes back
						// trimmed, here 10. A value with no closing "; makes Substring throw.
						return SourceInfo.Substring(j + 2, SourceInfo.IndexOf("\";", j) - j - 2).Trim();
					} else {
						return null;
					};
				} else {
					return null;
				}
			} else {
				return null;
			}
		}
		#endregion

		// ======================================================= MAIN Prepare Method =======================================================
		public void Prepare(string NeedAliase) {
			// An empty alias does nothing, and an alias with no XML entry throws. If the parent
			// alias has no entry or no fill query, no rows are built and FinalizeIt is not called.
			if (!string.IsNullOrEmpty(NeedAliase)) {
				CurrentAliase = NeedAliase;

				XmlAttributeCollection _Table = null;
				XmlNodeList _TablesXML = XMLService.GetXML("Tables").GetElementsByTagName(VCB.sTable);
				for (int i = 0; i < _TablesXML.Count; i++) {
					MyAttbs ma = new MyAttbs(_TablesXML[i].Attributes);
					if (_TablesXML[i].Attributes[VCB.sTableAliase].Value == NeedAliase) {
						_Table = _TablesXML[i].Attributes;
						break;
					}
				}

				if (_Table != null) {
					MyAttbs mat = new MyAttbs(_Table);

					TableName = mat.GV(VCB.sName);
					ParentAliaseName = mat.GV(VCB.sParentAliaseName);
					// Reset here so that a failed parent lookup leaves empty strings instead of
					// values from an earlier Prepare call.
					ParentTableName = string.Empty;
					ParentFillQuery = string.Empty;

					for (int i = 0; i < _TablesXML.Count; i++) {
						MyAttbs ma = new MyAttbs(_TablesXML[i].Attributes);
						if (_TablesXML[i].Attributes[VCB.sTableAliase].Value == ParentAliaseName) {
							ParentTableName = ma.GV(VCB.sName);
							ParentFillQuery = ma.GV(VCB.sFillQuery);
							break;
						}
					}

					//Достаём (АйДи) id_parameters и его значения из таблицы _Settings - без учёта set_id(т.е. из "не текущего" набора TypeSets)
					if (!string.IsNullOrEmpty(ParentFillQuery)) {
						// Each result row must have cName and cValueType columns; page 0 is added
						// only when there is at least one row, but FinalizeIt runs for any
						// non-null result.
						MyDataTable RawFillData = VDB.SQLExec(ParentFillQuery);
						if (RawFillData != null) {
							if (RawFillData.Count() != 0) {
								AddPage(0, new RowPage());
								for (int i = 0; i < RawFillData.Count(); i++) {
									string id_parameters = RawFillData.Rows[i]["cName"].ToString();
									MyColumnTypes cValueType = ConvertToColumnType(RawFillData.Rows[i]["cValueType"].ToString().Trim());

									// Only the first stored record with this name is used,
									// whatever its set_id, and that set_id becomes the row's
									// SelfKey below.
									MyDataTable cValue = VDB.SQLExec("select * from " + mat.GV(VCB.sName).ToString().Trim() + " where cName = '" + EscapeSql(id_parameters) + "' ");
									MyVal value = new MyVal();
									value.Name = id_parameters;
									int FillQueryElements = 0;
									value.Caption = RawFillData.Rows[i]["cName"].ToString();
									value.ColumnType = cValueType;

									if (cValue.Count() > 0) {
										value.Value = cValue.Rows[0]["cValue"];
									} else {
										value.Value = null;
									}
									// RowPrepare shows Value only to a new record and defVal
									// otherwise: the stored value is both.
									value.defVal = value.Value;

									RowEdit TBre = null;

									if (FillQueryElements == 0) {
										TBre = RowPrepare(value, null);
									} else {
										TBre = RowPrepare(value, MyColumnTypes.ctSystemView);
									}

									TBre.Caption = value.Caption;
									TBre.PageID = 0;
									// Tab order follows the row order of the fill query.
									TBre.TabIndex = i;

									TBre.ReqKey = value.Name;

									TBre.FieldCaption.ForeColor = Color.Black;

									if (cValue.Count() > 0) {
										// Keeping the stored set_id makes Apl update that record,
										// while a new guid makes Apl insert one.
										TBre.SelfKey = cValue.Rows[0]["set_id"].ToString();
									} else {
										//Получаем новый SelfKey, что бы сохранить новую строчку
										TBre.SelfKey = DataBaseSQLite.cGuid.Guid();
									}

									if (FillQueryElements != 0) {
										Panel panel = new Panel();
										panel.Parent = TBre.MainPanel;
										panel.Dock = DockStyle.Right;
										panel.Width = 25;
										panel.Padding = new Padding(0, 0, 0, 1);
										Button HistoryBtn = new Button() { BackColor = SystemColors.Control, FlatStyle = FlatStyle.Popup, Text = "...", Parent = panel };
										ArrayList A = new ArrayList();
										A.Add(value.Name);
										A.Add(value.ColumnType);
										A.Add(TBre.Caption);
										HistoryBtn.Tag = A;
										HistoryBtn.Dock = DockStyle.Fill;
										HistoryBtn.Click += new EventHandler(HistoryBtn_Click);
									}

									GetPage(0).AddRow(TBre);
									// Being in RECI.ControlCollect is what lets Apl and
									// UpdateParameters find this row.
									RECI.ControlCollect.Add(TBre);
								}
							}
							FinalizeIt();
						}
					}
				} else {
					throw new Exception("Таблицы или ТипСета с таким псевдонимом - не существует.");
				}
			}
		}
		// ======= end of "Prepare" =====

		private void HistoryBtn_Click(object sender, EventArgs e) {
			ArrayList A = (ArrayList)(sender as Button).Tag;

			string IDP = A[0].ToString();
			MyColumnTypes Cct = (MyColumnTypes)A[1];
			string cap = A[2].ToString();
			TypeSetHistoryEditForm tmp = new TypeSetHistoryEditForm("_Settings", IDP, Cct, cap);
			tmp.FormClosed += tmp_OnSimpleGridFormClosed;
			tmp.ShowDialog();
		}

		private void tmp_OnSimpleGridFormClosed(object sender, EventArgs e) {
			if (sender is SimpleGridForm) {
				UpdateParameters((sender as SimpleGridForm).myDataGridComplex1.ReqKey);
			}
		}

		/// <summary>
		/// Takes the last row whose ReqKey equals ParamId and reloads it from the TableName record
		/// with that name and the latest dDate. For a RowView, a date box value is parsed with the
		/// en-US format and shown through PrepForView, and a date that fails to parse clears the
		/// row. No record also clears the row, and no matching row shows an error and changes
		/// nothing.
		/// </summary>
		public void UpdateParameters(string ParamId) {
			RowEdit red = null;
			foreach (RowEdit re in RECI.ControlCollect) {
				if (re.ReqKey == ParamId) {
					red = re;
				}
			}
			if (red == null) {
				MsgBox.MsgBox.Show(GlobSet.CMFC.TheForm, "Ошибка в процессе обновления! \n Данные не сохранены!", IMsgBox.MsgBoxType.mbtError);
				return;
			}
			MyDataTable tmpData = VDB.SQLExec("select * from " + TableName + " where cName = '" + EscapeSql(red.ReqKey) + "' ORDER BY dDate DESC limit 1");
			if (tmpData.Rows.Count > 0) {
				if (red is RowView) {
					if (red.SrcVal.ColumnType == MyColumnTypes.ctDateBox) {
						DateTime _dt = DateTime.Now;
						if (DateTime.TryParse(tmpData.Rows[0]["cValue"].ToString(), VDB.enUSDateTimeFormat, DateTimeStyles.None, out _dt)) {
							red.SrcVal.Value = _dt;
						} else {
							red.SetValue(null);
							return;
						}
					} else {
						red.SrcVal.Value = tmpData.Rows[0]["cValue"];
					}

					red.SetValue(new object[] { PrepForView(red.SrcVal) });
				} else {
					red.SetValue(new object[] { tmpData.Rows[0]["cValue"] });
				}
			} else {
				red.SetValue(null);
			}
		}

		// ============================================================ Конструктор формы =============================================================
		public TypeSetEditor() {
			InitializeComponent();
			this.AliaseForEdit = null;
			// Runs after InitializeComponent, so WhiteSmoke replaces the Info background set
			// there.
			this.BackColor = Color.WhiteSmoke;
			// Marks the shared edit state as a type set editor before any Prepare call.
			RECI.CurrentEditNature = EditNature.TypeSetNature;
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.aBevel1 = new Common.CustomControls.ABevel();
			this.SuspendLayout();
			// 
			// aBevel1
			// 
			this.aBevel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.aBevel1.Location = new System.Drawing.Point(2, 2);
			this.aBevel1.Name = "aBevel1";
			this.aBevel1.Orient = Common.CustomControls.BevelOrient.TopHorizontal;
			this.aBevel1.Size = new System.Drawing.Size(6, 2);
			this.aBevel1.TabIndex = 0;
			// 
			// TypeSetEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Info;
			this.Controls.Add(this.aBevel1);
			this.Name = "TypeSetEditor";
			this.Padding = new System.Windows.Forms.Padding(2, 2, 2, 0);
			this.ResumeLayout(false);

		}
	}
}
