/*
 * Builds a WinForms row editor. A caller sets AliaseForEdit to create the shared
 * RowEditorCommonInfo (RECI), turns each MyVal descriptor into a RowEdit control with RowPrepare,
 * and places rows on RowPage columns added by AddPage. RowPrepare picks a control class from the
 * column type and registers the control in RECI.MyControls under the descriptor name. It then
 * fills a positional parameter array with the value, defaults and settings, and sizes the control
 * from the label and control widths. PrepForView formats a value as read-only text, and
 * getDefValue resolves default markers such as the current year or a parent-grid cell. FinalizeIt
 * runs after rows are placed: it gives every page the tallest page height and fixes the editor
 * size, while OnParentChanged hands the hosting form to RECI once the control reaches a Form.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Sets;
using Common.Forms;
using Interfaces;
using static Interfaces.CommonEnums;
using DataBaseSQLite;

namespace Common
{
	/// <summary>
	/// Base user control for editors; the two widths below size both new rows and page columns, and
	/// RECI is shared with every row it creates.
	/// </summary>
	public class EditorBase :UserControl
	{
		#region Выделение памяти под переменные класса

		/// <summary>
		/// Default widths in pixels: a row is _LabelWidth + _ControlWidth wide, 420 with these
		/// values, and each page column adds a 2-pixel gap.
		/// </summary>
		protected int _ControlWidth = 220;
		protected int _LabelWidth = 200;

        /// <summary>
        /// Width computed by AddPage to cover the page columns; AddPage also writes it to Width.
        /// </summary>
        public int NeedWidth;
        public int NeedHeight;
        /// <summary>
        /// Maps a page index (boxed int) to its RowPage; filled by AddPage and read by GetPage,
        /// GetPageCount and FinalizeIt.
        /// </summary>
        protected Hashtable Pages;

        /// <summary>
        /// Shared editor descriptor passed to every RowEdit; it is created by AliaseForEdit and
        /// must exist before RowPrepare or OnParentChanged run, since both dereference it. The
        /// editor disposes it in Dispose.
        /// </summary>
        public RowEditorCommonInfo RECI;

        #endregion // Выделение памяти под переменные класса

        #region Конструктор

        public EditorBase()
		{
            InitializeComponent();
            Pages = new Hashtable();
        }
        #endregion // Конструктор

        #region Components

        private Button _Btn_SaveUpdate;
        /// <summary>
        /// Кнопка для сохранения изменений в редакторе
        /// </summary>
        [Browsable(true)]
        public Button Btn_SaveUpdate
        {
            get { return _Btn_SaveUpdate; }
            set 
            {
                // Null is ignored, so once a button is set it cannot be cleared through this
                // property.
                if (value != null)
                {
                    _Btn_SaveUpdate = value;
                }
            }
        }
        #endregion


        /// <summary>
        /// Ширина контролов с вводом данных в RowEdit-ы
        /// </summary>
        [Browsable(false)]
        public int ControlWidth 
        {
            get { return _ControlWidth; }
            set 
            {
                // Negative or unchanged values are ignored. Only rows already in
                // RECI.ControlCollect are resized here; rows created later get the current widths
                // from RowPrepare, which registers them in MyControls.
                if (_ControlWidth != value && value >= 0)
                {
                    _ControlWidth = value;
                    if (RECI != null && RECI.ControlCollect != null)
                    {
                        // Each row keeps its caption at the label width and grows to the sum, e.g.
                        // 200 + 250 = 450 after setting 250.
                        foreach (RowEdit item in RECI.ControlCollect)
                        {
                            item.FieldCaption.Width = _LabelWidth;
                            item.Width = _ControlWidth + _LabelWidth;
                        }
                    }
                }    
            }
        }

        /// <summary>
        /// Ширина контролов с заголовков в RowEdit-ах
        /// </summary>
        [Browsable(false)]
        public int LabelWidth
        {
            get { return _LabelWidth; }
            set 
            {
                // Same rules as ControlWidth: negative or unchanged values are ignored, and
                // existing rows in ControlCollect are resized to label plus control width.
                if (_LabelWidth != value && value >= 0)
                {
                    _LabelWidth = value;
                    if (RECI != null && RECI.ControlCollect != null)
                    {
                        foreach (RowEdit item in RECI.ControlCollect)
                        {
                            item.FieldCaption.Width = _LabelWidth;
                            item.Width = _ControlWidth + _LabelWidth;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Алиас таблицы для редактирования данных. 
        /// При присвоении значения создается общий описатель редактора, если его еще нет, и в него записывается алиас
        /// </summary>
        public string AliaseForEdit
        {
            // Write-only: the first assignment creates RECI with empty control collections; later
            // assignments only replace the alias and keep the registered controls.
            set
            {
                if (RECI == null)
                {
                    RECI = new RowEditorCommonInfo();
                    RECI.MyControls = new Hashtable();
                    RECI.ControlCollect = new Collection<RowEdit>();
                }
                RECI.EditAliase = value;
            }
        }

        /// <summary>
        /// Turns a descriptor value into display text for read-only rows. A null Value returns
        /// null, and column types without a case below fall through to plain Convert.ToString.
        /// </summary>
        public static string PrepForView(MyVal Val)
        {
            if (Val.Value != null)
            {
                object tmp = Val.Value;
                switch (Val.ColumnType)
                {
                    case MyColumnTypes.ctComboBox:
                        {
                            // For fixed item lists, the stored value is matched as text against
                            // MeanColumn and replaced by the first column of the first matching
                            // row; if no row matches, the raw value is shown.
                            if (Val.ComboType == RowEditComboBoxType.ComboItems)
                            {
                                DataTable Tbl = Val.ItemsTable;
                                int RC = Tbl.Rows.Count;
                                string MeanColumn = Val.MeanColumn;
                                for (int Crow = 0; Crow < RC; Crow++)
                                {
                                    if (Convert.ToString(Tbl.Rows[Crow][MeanColumn]) == Convert.ToString(tmp))
                                    {
                                        tmp = Tbl.Rows[Crow][0].ToString();
                                        break;
                                    }
                                }                                
                            }
                        } break;
                    case MyColumnTypes.ctCheckBox:
                        {
                            // "true" in any letter case or "1" shows as Да; every other value,
                            // including "0" and empty text, shows as Нет.
                            if (tmp.ToString().ToLower() == "true" || tmp.ToString() == "1")
                            {
                                tmp = "Да";
                            }
                            else
                            {
                                tmp = "Нет";
                            }
                        } break;
                    case MyColumnTypes.ctDateBox:
                        {
                            // Values flagged as string data, or empty ones, are left as they are;
                            // anything else must convert to DateTime or Convert.ToDateTime throws.
                            if (!Val.IsStringData && tmp != null && tmp.ToString() != String.Empty)
                            {
                                tmp = Convert.ToDateTime(tmp).ToString("dd.MM.yyyy");
                            }
                        } break;
                    case MyColumnTypes.ctTimeBox:
                    case MyColumnTypes.ctUnsizeTimeBox:
                        {
                            // A DateTime is shown as hours and minutes; any other value is taken
                            // as a count of minutes. For example, 125 gives h = 2 and m = "5",
                            // padded to "05", so "2:05". Hours are neither wrapped nor padded, so
                            // 1500 gives "25:00".
                            if (tmp is DateTime)
                            {
                                tmp = Convert.ToDateTime(tmp).ToString("HH:mm");
                            }
                            else
                            {
                                int min = Convert.ToInt32(tmp);
                                int h = min / 60;
                                string m = Convert.ToString(min % 60);
                                if (m.Length == 1)
                                {
                                    m = "0" + m;
                                }
                                tmp = Convert.ToString(h) + ":" + m;
                            }                            
                        } break;
                    case MyColumnTypes.ctDateTimeBox:
                        {
                            // No empty check here: the value must convert to DateTime.
                            tmp = Convert.ToDateTime(tmp).ToString("dd.MM.yyyy HH:mm");
                        } break;
                    case MyColumnTypes.ctPriceBox:
                        {
                            string Tmp = Convert.ToString(tmp);
                            // Only a comma-separated fraction is trimmed, to at most two digits:
                            // "12,3456" becomes "12,34" and "12,5" stays. Text without a comma is
                            // left whole.
                            if (Tmp.IndexOf(",") != -1)
                            {
                                string[] TmpStr = Tmp.Split(new Char[] { ',' });
                                tmp = TmpStr[0] + "," + (TmpStr[1].Length > 2 ? TmpStr[1].Substring(0, 2) : TmpStr[1]);
                            }
                        } break;

                }
                return Convert.ToString(tmp);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Подготавливает указанный контрол RowEdit для дальнейшего использования
        /// </summary>
        /// <param name="Val">Описатель показателя, который будет показан в созданном контроле</param>
        /// <returns></returns>
        public RowEdit RowPrepare(MyVal Val)
        {
            // Uses the column type stored in the descriptor.
            return RowPrepare(Val, null);
        }

        /// <summary>
        /// Подготавливает указанный контрол RowEdit для дальнейшего использования
        /// </summary>
        /// <param name="Val">Описатель показателя, который будет показан в созданном контроле</param>
        /// <param name="_CurrentType">Переопределяет использование типа редактора из описателя
        /// Так сделано из-за того, что на независимом выполнении редактора и в составе 
        /// мастер-дока имеются разные реализации стандартных методов RowEdit-ов</param>
        /// <returns></returns>
        public RowEdit RowPrepare(MyVal Val, object _CurrentType)
        {
            // Creates the RowEdit for one descriptor. Precondition: RECI and its MyControls map
            // exist (set AliaseForEdit first), and the effective type is one handled below, since
            // the code after the switch reads CurrentRowEdit without a null check.
            RowEdit CurrentRowEdit = null;
            object[] Params;
            MyColumnTypes CurrentType = Val.ColumnType;

            //Если типа контрола указан переопределенным
            if (_CurrentType != null)
            {
                // The override must unbox to MyColumnTypes; it replaces the descriptor's type for
                // this call only and does not change Val.
                CurrentType = (MyColumnTypes)_CurrentType;
            }

            if (CurrentType == MyColumnTypes.ctSystemView)
            {
                // System views are registered through the indexer, so a repeated name replaces the
                // earlier entry. The editable cases use Hashtable.Add, which throws
                // ArgumentException on a duplicate name.
                CurrentRowEdit = new RowView(RECI);
                RECI.MyControls[Val.Name] = CurrentRowEdit;
                (CurrentRowEdit as RowView).SrcVal = Val;

                // Any group name, including one starting with "Auto:", draws side borders on a
                // view row; editable rows skip "Auto:" groups after the switch.
                if (!String.IsNullOrEmpty(Val.GroupName))
                {
                    CurrentRowEdit.ShowLeftBorder = true;
                    CurrentRowEdit.ShowRightBorder = true;
                }

                // The view row receives PrepForView's formatted text, not the raw value.
                Params = new object[] 
                {                        
                        PrepForView(Val)
                };
                (CurrentRowEdit as RowView).SetValue(Params);
            }
            else
            {
                // Most editable cases follow one pattern: when RECI.EditState is New, the
                // descriptor's Value is loaded; otherwise its default (defVal or systemValue,
                // depending on the type) is loaded. Each control reads Params by position, so the
                // array size and slot order in each case must match what that control's SetValue
                // expects.
                switch (CurrentType)
                {
                    case MyColumnTypes.ctNumBoxEx:
                        {
                            CurrentRowEdit = new RowEditNumBoxEx(RECI);
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                            Params = new object[1];
                            if (RECI.EditState == RowEditorState.New)
                            {
                                Params[0] = Val.Value;
                            }
                            else
                            {
                                Params[0] = Val.defVal;
                            }
                            (CurrentRowEdit as RowEditNumBoxEx).SetValue(Params);
                        } break;
                    case MyColumnTypes.ctTextBox:
                        {
                            CurrentRowEdit = new RowEditTextBox(RECI);
                            CurrentRowEdit.MaxChar(Val.MaxChar);
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                            Params = new object[3];
                            if (RECI.EditState == RowEditorState.New)
                            {
                                Params[0] = Val.Value;
                            }
                            else
                            {
                                Params[0] = Val.defVal;
                            }
                            Params[1] = Val.IsMultiLine;
                            // Params holds value, multi-line flag and height; a descriptor height
                            // of 1 keeps the control's own default height.
                            Params[2] = (Val.Height == 1) ? CurrentRowEdit.Height : Val.Height;
                            CurrentRowEdit.SetValue(Params);
                        } break;
                    case MyColumnTypes.ctPhoneBox:
                        {
                            CurrentRowEdit = new RowEditPhoneBox(RECI);
                            CurrentRowEdit.MaxChar(Val.MaxChar);
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                            Params = new object[1];
                            if (RECI.EditState == RowEditorState.New)
                            {
                                Params[0] = Val.Value;
                            }
                            else
                            {
                                Params[0] = Val.defVal;
                            }
                            CurrentRowEdit.SetValue(Params);
                        } break;
                    case MyColumnTypes.ctMaskedTextBox:
                        {
                            CurrentRowEdit = new RowEditMaskedTextBox(RECI);
                            CurrentRowEdit.MaxChar(Val.MaxChar);
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                            Params = new object[2];
                            if (RECI.EditState == RowEditorState.New)
                            {
                                Params[0] = Val.Value;
                            }
                            else
                            {
                                // Outside the New state, a systemValue containing "GetSetting" is
                                // resolved through GlobSet.ParseGetSetting; otherwise its text is
                                // used as the start value.
                                if (Convert.ToString(Val.systemValue) != null && Convert.ToString(Val.systemValue).Contains("GetSetting"))
                                {
                                    Params[0] = GlobSet.ParseGetSetting(Convert.ToString(Val.systemValue), RECI.EditState);
                                }
                                else
                                {
                                    Params[0] = Convert.ToString(Val.systemValue);
                                }
                            }
                            Params[1] = Val.TextMask;
                            CurrentRowEdit.SetValue(Params);
                        } break;
                    case MyColumnTypes.ctNumBox:
                        {
                            CurrentRowEdit = new RowEditNumBox(RECI);                            
                            CurrentRowEdit.MaxChar(Val.MaxChar);
                            (CurrentRowEdit as RowEditNumBox).CanNegative = Val.CanNegative;
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                            Params = new object[1];
                            if (RECI.EditState == RowEditorState.New)
                            {
                                Params[0] = Val.Value;
                            }
                            else
                            {
                                if (Convert.ToString(Val.systemValue) != null && Convert.ToString(Val.systemValue).Contains("GetSetting"))
                                {
                                    Params[0] = GlobSet.ParseGetSetting(Convert.ToString(Val.systemValue), RECI.EditState);
                                }
                                else
                                {
                                    // A defVal passes through getDefValue, so "nYear" loads the
                                    // current year; with no defVal, Params[0] stays null.
                                    if (Val.defVal != null)
                                    {
                                        Params[0] = getDefValue(Val.defVal.ToString());
                                    }
                                }
                            }
                            // MinMax has the form "min;max", e.g. "0;100" sets limits 0 and 100.
                            // Both parts must parse as Int32 and the separator must be present, or
                            // Convert or the array index throws.
                            if (Val.MinMax != null)
                            {
                                string[] TmpMinMax = Val.MinMax.Split(new Char[] { ';' });
                                (CurrentRowEdit as RowEditNumBox).setMin(Convert.ToInt32(TmpMinMax[0]));
                                (CurrentRowEdit as RowEditNumBox).setMax(Convert.ToInt32(TmpMinMax[1]));
                            }
                            CurrentRowEdit.SetValue(Params);
                        } break;
                    case MyColumnTypes.ctTimeBox:
                        {
                            CurrentRowEdit = new RowEditTimeBox(RECI);
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                            Params = new object[2];
                            if (RECI.EditState == RowEditorState.New)
                            {
                                Params[0] = Val.Value;
                            }
                            else
                            {
                                Params[0] = Val.defVal;
                            }
                            Params[1] = Val.TextMask;
                            CurrentRowEdit.SetValue(Params);
                        } break;
                    case MyColumnTypes.ctComboBox: 
                        {
                            CurrentRowEdit = new RowEditComboBox(RECI);
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                            // Combo slots: 0 combo type, 1 display column, 2 query or mean column
                            // name, 3 start value, 4 mean column, 5 field name, 6 item table, 7
                            // resolved systemValue, 8 pre-search, 9 nullable flag.
                            Params = new object[10];
                            Params[0] = Val.ComboType;
                            if (Val.ComboType == RowEditComboBoxType.ItemsQuery)
                            {
                                // Each GetSetting[Name] in the query is replaced by that setting's
                                // value in single quotes; 11 is the length of "GetSetting[". The
                                // result is written back to Val.ComboQuery, so the descriptor
                                // keeps the substituted text. Every marker needs a closing ']', or
                                // Substring receives a negative length and throws.
                                while (Convert.ToString(Val.ComboQuery).IndexOf(@"GetSetting[") != -1)
                                {
                                    string Current = Convert.ToString(Val.ComboQuery);
                                    int GStart = Current.IndexOf(@"GetSetting[");
                                    int GEnd = Current.IndexOf("]", GStart);
                                    string SetName = Current.Substring(GStart + 11, GEnd - GStart - 11);
                                    Current = Current.Remove(GStart, GEnd - GStart + 1);
                                    object SetValue = GlobSet.ParseGetSetting(@"GetSetting[" + SetName + @"]", RECI.EditState);
                                    Current = Current.Insert(GStart, "'" + Convert.ToString(SetValue) + "'");
                                    Val.ComboQuery = Current;
                                }

                                // GetParent markers are resolved into a local copy only, so
                                // Val.ComboQuery keeps them and each RowPrepare call reads the
                                // parent grid's current row again.
                                string Modif = Val.ComboQuery;
                                while (Modif.IndexOf(@"GetParent[") != -1)
                                {
                                    string Current = Convert.ToString(Modif);
                                    int GStart = Current.IndexOf(@"GetParent[");
                                    int GEnd = Current.IndexOf("]", GStart);
                                    // 10 is the length of "GetParent["; the marker and its
                                    // brackets are cut out, and the cell text is inserted at the
                                    // same position without quotes.
                                    string ColName = Current.Substring(GStart + 10, GEnd - GStart - 10);
                                    string Resting = Current.Remove(GStart, GEnd - GStart + 1);
                                    string Getter = String.Empty;
                                    // The parent grid is found through SimpleParent.AllMyDataGrids
                                    // under ParentAliaseName. If any link is missing, the grid has
                                    // no current row or it lacks the column, the marker becomes an
                                    // empty string.
                                    if (RECI.ParentGrid != null && RECI.ParentGrid.SimpleParent != null && RECI.ParentGrid.SimpleParent.AllMyDataGrids != null &&
                                        RECI.ParentGrid.SimpleParent.AllMyDataGrids.ContainsKey(RECI.ParentGrid.ParentAliaseName))
                                    {
                                        MyDataGrid MyDG = (RECI.ParentGrid.SimpleParent.AllMyDataGrids[RECI.ParentGrid.ParentAliaseName] as MyDataGrid);
                                        if (MyDG.CurrentRow != null && MyDG.Columns.Contains(ColName))
                                        {
                                            Getter = VDB.GetString(MyDG.CurrentRow.Cells[ColName].Value);
                                        }
                                    }
                                    Modif = Resting.Insert(GStart, Getter);
                                }

                                Params[1] = Val.DisplayColumn;
                                Params[2] = Modif;
                            }
                            else
                            {
                                // Item-list combos use the fixed column names "Display" and "Mean"
                                // and receive the item table in slot 6; query combos leave slot 6
                                // null.
                                Params[1] = "Display";
                                Params[2] = "Mean";
                                Params[6] = Val.ItemsTable;
                            }

                            if (RECI.EditState == RowEditorState.New)
                            {
                                Params[3] = Val.Value;
                            }
                            else
                            {
                                if (Val.defVal != null)
                                {
                                    Params[3] = getDefValue(Val.defVal.ToString());
                                }
                            }

                            Params[4] = Val.MeanColumn;
                            Params[5] = Val.Name;

                            // systemValue passes through getDefValue, so markers such as "nMonth"
                            // or GetParent[...] arrive here as values.
                            Params[7] = getDefValue(Val.systemValue);
                            Params[8] = Val.PreSearch;
                            Params[9] = Val.IsNullable;
                            CurrentRowEdit.SetValue(Params);
                        } break;
                    case MyColumnTypes.ctCheckBox: 
                        {
                            CurrentRowEdit = new RowEditCheckBox(RECI);
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                            Params = new object[1];
                            if (RECI.EditState == RowEditorState.New)
                            {
                                Params[0] = Val.Value;
                            }
                            else
                            {
                                Params[0] = Val.defVal;
                            }
                            CurrentRowEdit.SetValue(Params);
                        } break;
                    case MyColumnTypes.ctDateBox:
                        {
                            CurrentRowEdit = new RowEditDateBox(RECI);
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                            Params = new object[2];
                            // Slot 1 is the nullable flag; outside the New state the start value
                            // is systemValue rather than defVal.
                            Params[1] = Val.IsNullable; 
                            if (RECI.EditState == RowEditorState.New)
                            {
                                Params[0] = Val.Value;
                            }
                            else
                            {
                                Params[0] = Val.systemValue;
                            }

                            // A string value that splits into three dot-separated parts has its
                            // first two parts swapped, e.g. "A.B.C" becomes "B.A.C". Params[0]
                            // already references the old string, so only Val.Value, as read
                            // afterwards, carries the swapped form.
                            if (Val.Value is string)
                            {
                                string TmpCh = String.Empty;
                                if (Val.Value != null)
                                {
                                    string[] TmpSplit = Val.Value.ToString().Split(new Char[] { '.' });
                                    if (TmpSplit.Length == 3)
                                    {
                                        TmpCh = TmpSplit[0];
                                        TmpSplit[0] = TmpSplit[1];
                                        TmpSplit[1] = TmpCh;
                                        Val.Value = TmpSplit[0] + "." + TmpSplit[1] + "." + TmpSplit[2];
                                    }
                                }
                            }

                            CurrentRowEdit.SetValue(Params);
                        } break;
                    case MyColumnTypes.ctDateTimeBox:
                        {
                            CurrentRowEdit = new RowEditDateTimeBox(RECI);
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                            Params = new object[1];
                            if (RECI.EditState == RowEditorState.New)
                            {
                                Params[0] = Val.Value;
                            }
                            else
                            {
                                Params[0] = Val.defVal;
                            }
                            CurrentRowEdit.SetValue(Params);
                        } break;
                    case MyColumnTypes.ctPriceBox:
                        {
                            CurrentRowEdit = new RowEditPriceBox(RECI);
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                            Params = new object[1];
                            if (RECI.EditState == RowEditorState.New)
                            {
                                Params[0] = Val.Value;
                            }
                            else
                            {
                                Params[0] = Val.defVal;
                            }
                            CurrentRowEdit.SetValue(Params);
                        } break;
                    case MyColumnTypes.ctSelectionBox:
                        {
                           CurrentRowEdit = new RowEditSelectionBox(RECI);
                           RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                           // Selection slots: 0 alias, 1 mean column, 2 display column, 3 start
                           // value (Value when New, else systemValue), 4 function, 5 filter, 6
                           // display value.
                           Params = new object[7];
                           Params[0] = Val.SelectionAliase;
                           Params[1] = Val.MeanColumn;
                           Params[2] = Val.DisplayColumn;
                           Params[4] = Val.function;
                           Params[5] = Val.SelectionFilter;
                           Params[6] = Val.DisplayColumnValue;
                           if (RECI.EditState == RowEditorState.New)
                           {
                               Params[3] = Val.Value;
                           }
                           else
                           {
                               Params[3] = Val.systemValue;
                           }
                           CurrentRowEdit.SetValue(Params);
                        } break;
                    case MyColumnTypes.ctSystemSubHead:
                        {
                            CurrentRowEdit = new RowEditSubHeader(RECI);
                            // Sub-headers are 21 pixels high with no borders and get no SetValue
                            // call; column headers are set only when the array is non-empty.
                            CurrentRowEdit.Height = 21;
                            CurrentRowEdit.ShowBottomBorder = false;
                            CurrentRowEdit.ShowLeftBorder = false;
                            CurrentRowEdit.ShowRightBorder = false;

                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                            if (Val.ColumnHeaders != null && Val.ColumnHeaders.Length > 0)
                            {
                                (CurrentRowEdit as RowEditSubHeader).SetHeaders(Val.ColumnHeaders);
                            }

                        } break;
                    case MyColumnTypes.ctSystemSubBottom:
                        {
                            CurrentRowEdit = new RowEditSubHeader(RECI);
                            // The bottom row is a 3-pixel spacer without borders.
                            CurrentRowEdit.Height = 3;
                            CurrentRowEdit.ShowBottomBorder = false;
                            CurrentRowEdit.ShowRightBorder = false;
                            CurrentRowEdit.ShowLeftBorder = false;
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                        } break;
                    case MyColumnTypes.ctIconBox:
                        {
                            CurrentRowEdit = new RowEditIcon(RECI);
                            Params = new object[2];
                            // Slot 0 gives the control the value kind. In this case the control is
                            // filled before it is registered under its name.
                            Params[0] = typeof(Icon);
                            Params[1] = Val.Value;
                            CurrentRowEdit.SetValue(Params);
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                        } break;
                    case MyColumnTypes.ctFile:
                        {
                            CurrentRowEdit = new RowEditFile(RECI);
                            Params = new object[2];
                            // File rows get a null kind in slot 0 and the raw Value in slot 1.
                            Params[0] = null;
                            Params[1] = Val.Value;
                            CurrentRowEdit.SetValue(Params);
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                        } break;
                    case MyColumnTypes.ctCoordinates:
                        {
                            CurrentRowEdit = new RowEditCoordinateBox(RECI);
                            RECI.MyControls.Add(Val.Name, CurrentRowEdit);
                            Params = new object[3];
                            // Only the New state loads a start value; otherwise slot 0 stays null.
                            // The format comes from the global main-form component, which must be
                            // a CommonMainFormComponent for this cast to yield an object.
                            if (RECI.EditState == RowEditorState.New)
                            {
                                Params[0] = Val.Value;
                            }
                            Params[1] = (GlobSet.CMFC as CommonMainFormComponent).CoordinatesFormat;
                            Params[2] = Val.TextMask;
                            CurrentRowEdit.SetValue(Params);
                        } break;
                }
            }

            // Groups whose name starts with "Auto:" get no side borders on editable rows.
            if (!String.IsNullOrEmpty(Val.GroupName) && !Val.GroupName.StartsWith("Auto:"))
            {
                CurrentRowEdit.ShowRightBorder = true;
                CurrentRowEdit.ShowLeftBorder = true;
            }
            // Without a union name the row spans label plus control width, 420 by default; with
            // one, it spans label plus the descriptor's own Width, e.g. 200 + 80 = 280.
            if (String.IsNullOrEmpty(CurrentRowEdit.UnionName))
            {
                CurrentRowEdit.FieldCaption.Width = _LabelWidth;
                CurrentRowEdit.Width = _ControlWidth + _LabelWidth;
            }
            else
            {
                CurrentRowEdit.FieldCaption.Width = _LabelWidth;
                CurrentRowEdit.Width = _LabelWidth + Val.Width;
            }
            return CurrentRowEdit;
        }

        /// <summary>
        /// Определяет, требуется ли стандартное вычисление текущего значения
        /// </summary>
        /// <param name="valName">Название синначения</param>
        /// <returns>Значение для присваивания</returns>
        protected object getDefValue(object valName)
        {
            // Resolves default markers: "nYear" and "nMonth" give the current year or month as an
            // int, and GetParent[Col] gives the text of that column in the parent grid's value
            // set. Anything else returns the input unchanged.
            string strValName = Convert.ToString(valName);
            switch (strValName)
            {
                case "nYear":
                    return DateTime.Now.Year;

                case "nMonth":
                    return DateTime.Now.Month;

                default:
                    if (strValName.Contains("GetParent["))
                    {
                        // Takes everything after the prefix and drops the last character, so
                        // "GetParent[Price]" gives "Price"; this assumes the marker opens the
                        // string and ']' ends it.
                        string ColName = strValName.Substring("GetParent[".Length);
                        ColName = ColName.Substring(0, ColName.Length-1);
                        if (RECI.ParentGrid != null)
                        {
                            // Any exception during the lookup, such as a missing grid or column,
                            // returns the marker itself; with no parent grid, the marker is also
                            // returned.
                            try
                            {
                                return Convert.ToString((RECI.ParentGrid.AllMyDataGrids[RECI.ParentGrid.ParentAliaseName] as MyDataGrid).ValCollect.ByName(ColName).Value);
                            }
                            catch
                            {
                                return valName;
                            }
                        }
                    }
                    break;
            }
            return valName;
        }

        public MyColumnTypes ConvertToColumnType(string ColumnTypeName)
        {
            // Matches the enum member names case-insensitively, e.g. "CTDATEBOX" gives ctDateBox;
            // unknown names fall back to ctTextBox. A null name throws at ToLower.
            string TypeName = ColumnTypeName.ToLower();
            MyColumnTypes CurrentType = MyColumnTypes.ctTextBox;
            foreach (MyColumnTypes item in Enum.GetValues(typeof(MyColumnTypes)))
            {
                if (item.ToString().ToLower() == TypeName)
                {
                    CurrentType = item;
                    break;
                }
            }
            return CurrentType;
        }

        #region Методы работы с коллекцией страниц

        public void AddPage(int PageIndex, RowPage RP)
        {
            // Hashtable.Add throws on an index already used. Pages sit side by side: with widths
            // 220 and 200, each column takes 422 pixels, so page 0 starts at 1 and page 1 at 423.
            Pages.Add(PageIndex, RP);
            RP.Parent = this;
            RP.Top = 1;
            RP.Left = 1 + (ControlWidth + LabelWidth + 2) * PageIndex;
            RP.Width = ControlWidth + LabelWidth;
            // Width needed for pages 0 to PageIndex, e.g. 844 for index 1. It follows the last
            // added index, so pages must be added in ascending order for the editor to cover all
            // of them.
            NeedWidth = ControlWidth + LabelWidth + 2 + (ControlWidth + LabelWidth + 2) * PageIndex;
            RP.BackColor = SystemColors.Control;
            this.Width = NeedWidth;
        }

        public RowPage GetPage(int PageIndex)
        {
            // Boxed int keys compare by value in the Hashtable, so any int equal to a stored index
            // finds its page; an unknown index throws.
            if (Pages.Contains((object)PageIndex))
            {
                return (RowPage)Pages[(object)PageIndex];
            }
            else
            {
                throw new Exception("Попытка обращения по несуществующему индексу");
            }
        }

        public int GetPageCount()
        {
            return Pages.Count;
        }
        #endregion // Методы работы с коллекцией страниц

        public void FinalizeIt()
        {
            // The first pass sums the heights of each page's undisposed child controls into that
            // page's NeedHeight. The second pass finds the tallest, and the third applies it to
            // every page so all columns line up.
            int NeedHeight = 0;
            foreach (DictionaryEntry Val in Pages)
            {
                (Val.Value as RowPage).NeedHeight = 0;
                foreach (Control object_child in (Val.Value as RowPage).Controls)
                {
                    if (!object_child.IsDisposed)
                    {
                        (Val.Value as RowPage).NeedHeight += object_child.Height;
                    }
                }
            }

            foreach (DictionaryEntry Val in Pages)
            {
                if (NeedHeight < (Val.Value as RowPage).NeedHeight)
                {
                    NeedHeight = (Val.Value as RowPage).NeedHeight;
                }
            }
            foreach (DictionaryEntry Val in Pages)
            {
                (Val.Value as RowPage).Height = NeedHeight;
            }
            // The extra 2 pixels cover the 1-pixel padding above and below; equal minimum and
            // maximum sizes fix the editor at this size.
            this.MinimumSize = new Size(this.Width, NeedHeight + 2);
            this.MaximumSize = this.MinimumSize;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Outside the designer, walks up the parent chain to the hosting Form and stores it in
            // RECI.ParentForm, so RECI must exist by then.
            if (!this.DesignMode)
            {
                Control tmpControl = this as Control;
                if (tmpControl.Parent != null)
                {
                    while (!(tmpControl is Form))
                    {
                        // If the chain ends at a control that is not a Form, the editor listens to
                        // that top control's ParentChanged and returns. When that control is later
                        // attached, the walk runs again from the start.
                        if (tmpControl.Parent != null)
                        {
                            tmpControl = tmpControl.Parent;
                        }
                        else
                        {
                            tmpControl.ParentChanged += new EventHandler(this.CurrentCtrl_ParentChanged);
                            return;
                        }
                    }
                }
                // When the editor itself has no parent, tmpControl is still the editor, so
                // ParentForm is set to null.
                RECI.ParentForm = tmpControl as Form;
            }
        }

        private void CurrentCtrl_ParentChanged(object sender, EventArgs e)
        {
            // Re-runs the form lookup after an ancestor gets a new parent.
            this.OnParentChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The editor owns RECI and disposes it together with itself.
            if (RECI != null)
            {
                RECI.Dispose();
            }

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        #region  Код, автоматически генерируемый конструктором компонентов

        /// <summary>
        /// Designer setup: the control auto-sizes to grow and shrink with its content, and the
        /// 1-pixel padding is the border that FinalizeIt allows for.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // EditorBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.MinimumSize = new System.Drawing.Size(10, 10);
            this.Name = "EditorBase";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(10, 10);
            this.ResumeLayout(false);

        }
        #endregion

	}
}
