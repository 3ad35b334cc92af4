/*
 * Builds and runs an edit card for one row of a data set described by a MyValCollection. Associate
 * walks the values in order, makes one RowEdit control per visible field (read-only views in View
 * state, RowPrepare editors otherwise), spreads them over numbered pages and merges union groups
 * of two or three fields into one line with MakeUnion. LoadValsByID fills the values and controls
 * by running the alias query restricted to one id. Apl turns controls and MyVal settings into an
 * insert or update statement, runs it and writes a journal record, or in Custom state saves the
 * values to XML. When the database rejects a statement, ParseException colours the captions of the
 * fields named in the error, and one shared handler clears these marks on the next edit. All state
 * lives in RECI (controls, values, edit state, parent grid) and s_last_id, so Associate must run
 * before Apl, LoadValsByID or getListParams.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using DataBaseSQLite;
using System.Collections;

using Common.CustomControls;
using Common.Editor;
using Common.MyXML;
using Torsalin.ReferenceCollector;
using Interfaces;
using System.Collections.Generic;
using System.Xml.Serialization;
using Sets;
using System.Text;
using Common.Properties;
using System.Data;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Common.Parser.SQL;
using Torsalin.Exceptions;
using static DataBaseSQLite.VDB;
using Torsalin.Interfaces.Logging;

namespace Common
{
    /// <summary>
    /// Карточка редактирования строки входного набора данных
    /// </summary>
    public class RowEditor : EditorBase
    {
        #region overrides
        #region Button TextDefInit

        /// <summary>
        /// Caption of Btn_SaveUpdate for each edit state. Associate picks one from RECI.EditState,
        /// and an update in Apl sets BtnText_Update again.
        /// </summary>
        protected const string BtnText_Insert = "Добавить";
        protected const string BtnText_Update = "Сохранить";
        protected const string BtnText_View = "ОК";

        /// <summary>
        /// Logged together with the statement and thrown as a UIException when a built insert or
        /// update still contains an unresolved GetSetting[ or GetFilterElement[ macro.
        /// </summary>
        protected const string updateQueryError = "После парсинга запрос к базе данных содержит системные строки, дальнейшая работа невозможна.";
        #endregion
        #region SQLParsers

        /// <summary>
        /// Static, so every editor in the process shares it. It is keyed by alias. LoadValsByID
        /// takes a parser from here when the alias is present; otherwise it parses the fill query
        /// again on each call.
        /// </summary>
        static Dictionary<string, SqlParser> SQLParsers = new Dictionary<string, SqlParser>();
        #endregion

        #endregion

        /// <summary>
        /// Raised once, as the very last step of Associate(MyDataGrid, MyValCollection), after
        /// pages, unions, focus and the change flags are all set up.
        /// </summary>
        public event EventHandler OnEditorEndLoad;

        #region Constructors

        /// <summary>
        /// Key of the current record. The key field sets it during an insert in Apl. A failed
        /// insert clears it. LoadValsByID and setLastID also set it. JournalSave passes it as the
        /// record id.
        /// </summary>
        private string s_last_id;
        /// <summary>
        /// Конструктор редактора строки
        /// </summary>
        public RowEditor()
        {
            // Outside runtime, for example in the designer, the constructor builds nothing and
            // registers nothing in RECI.
            if (GlobSet.ISRUNTIME)
            {
                // Stays null until an Associate overload records the alias of the grid or of the
                // XML description.
                AliaseForEdit = null;

                InitializeComponent();

                // A 2-pixel bevel docked at the top separates the card from whatever sits above
                // it.
                ABevel aBevel = new ABevel();
                aBevel.Orient = BevelOrient.TopHorizontal;
                aBevel.Height = 2;
                aBevel.Dock = DockStyle.Top;
                aBevel.Parent = this;
                // Marks this editor as a row editor in RECI. Apl reads CurrentEditNature when it
                // resolves the reqkey setting during an insert.
                RECI.CurrentEditNature = EditNature.RowNature;
                RECI.RowEditor = this;
            }
        }
        #endregion

        #region Associates & Innerfaces

        /// <summary>
        /// SET list of the update statement. The Update branch of Apl rebuilds it from null on each
        /// call.
        /// </summary>
        private string UpdTable;
        /// <summary>
        /// WHERE condition of the update statement, built from the key fields in the same loop as
        /// UpdTable.
        /// </summary>
        private string ParamStr;
        private string UpdKey;
        /// <summary>
        /// Forced value for the column named "id" (any letter case) in the next insert.
        /// SetIDForNewRecord sets it, and nothing here resets it, so it also applies to later
        /// inserts.
        /// </summary>
        private string idForInsert = null;

        /// <summary>
        /// Id returned by JournalSave for the last successful insert or update. It is null when
        /// writing the journal failed.
        /// </summary>
        public string LogActionID;
        #region Associates
        /// <summary>
        /// Инициализация редактора по словарю входного набора данных
        /// </summary>
        /// <param name="MyGrid">объект с входным набором данных</param>
        public void Associate(MyDataGrid MyGrid)
        {
            // Uses the grid's own ValCollect, so the grid's alias and its value collection always
            // come from the same source.
            this.Associate(MyGrid, MyGrid.ValCollect);
        }
        /// <summary>
        /// Инициализация редактора по коллекции словарей входного набора данных
        /// </summary>
        /// <param name="ValCol">коллекция словарей входного набора данных</param>
        public void Associate(MyValCollection ValCol)
        {
            // Drops the controls, the name map and the pages of any earlier association, so
            // calling Associate again does not add rows twice. Passing a null grid also clears
            // RECI.ParentGrid.
            RECI.MyControls.Clear();
            RECI.ControlCollect.Clear();
            Pages.Clear();
            this.Associate((MyDataGrid)null, ValCol);
        }
        /// <summary>
        /// Инициализация редактора по имени альяса, таблицы и запроса в выборку данных.
        /// </summary>
        /// <param name="AliaseName">имя альяса</param>
        public void Associate(string AliaseName)
        {
            // Fills ValCol from the XML description of the alias. The grid is passed by reference
            // because FillMyValCollection takes it that way.
            MyValCollection ValCol = new MyValCollection();

            MyXML.XMLTableParser xtp = MyXML.XMLTableParser.GetInstance();
            MyDataGrid MyGrid = null;
            xtp.FillMyValCollection(AliaseName, ValCol, ref MyGrid);
            // Set before Associate(ValCol) so the alias is already known while the controls are
            // built.
            AliaseForEdit = AliaseName;
            Associate(ValCol);
        }

        /// <summary>
        /// Инициализация редактора по словарю входного набора данных
        /// </summary>
        /// <param name="MyGrid">объект с входным набором данных</param>
        public void Associate(MyDataGrid MyGrid, MyValCollection ValCol)
        {
            // A supplied grid becomes the parent, and its alias becomes the alias being edited.
            if (MyGrid != null)
            {
                RECI.ParentGrid = MyGrid;
                AliaseForEdit = MyGrid.AliaseName;
            }

            // RECI.EditState must be set before Associate, because the button caption is chosen
            // here. An unknown state leaves the caption as it was.
            if (Btn_SaveUpdate != null)
            {
                switch (RECI.EditState)
                {
                    case CommonEnums.RowEditorState.Insert:
                        Btn_SaveUpdate.Text = BtnText_Insert;
                        break;
                    case CommonEnums.RowEditorState.Update:
                        Btn_SaveUpdate.Text = BtnText_Update;
                        break;
                    case CommonEnums.RowEditorState.View:
                        Btn_SaveUpdate.Text = BtnText_View;
                        break;
                }
            }

            // Counts only the rows actually added, so after each Add, ControlCollect[i] is the row
            // just created, even when some MyVals are skipped.
            int i = 0; // счетчик активных полей карточки
            RowEdit NewRow = null;
            int MaxPageNumber = 0;
            // Assigned whatever MyGrid is, so a null grid clears the parent set by an earlier
            // association.
            RECI.ParentGrid = MyGrid;
            RECI.MyVals = ValCol;
            int MyValsCount = RECI.MyVals.Count;
            bool useRow;
            // Goes through the values in collection order. That order decides the row order, the
            // first TabIndex and which member of a union comes first.
            for (int n = 0; n < MyValsCount; n++)
            {
                useRow = false;
                MyVal mVal = RECI.MyVals.ByIndex(n);
                // View state: every row is a display-only control, and the text is prepared by
                // PrepForView instead of being edited.
                if (RECI.EditState == CommonEnums.RowEditorState.View)
                {
                    string s = mVal.Caption;
                    bool CreateRow = true;
                    // A subheader becomes a 21-pixel header line and a sub-bottom a 3-pixel
                    // closing line. Neither draws side or bottom borders.
                    if (mVal.ColumnType == MyColumnTypes.ctSystemSubHead)
                    {
                        NewRow = new RowEditSubHeader(RECI);
                        NewRow.Height = 21;
                        NewRow.ShowBottomBorder = false;
                        NewRow.ShowLeftBorder = false;
                        NewRow.ShowRightBorder = false;
                    }
                    else if (mVal.ColumnType == MyColumnTypes.ctSystemSubBottom)
                    {
                        NewRow = new RowEditSubHeader(RECI);
                        NewRow.Height = 3;
                        NewRow.ShowBottomBorder = false;
                        NewRow.ShowRightBorder = false;
                        NewRow.ShowLeftBorder = false;
                    }
                    else if (mVal.ColumnType == MyColumnTypes.ctSelectionBox)
                    {
                        // Selection boxes never appear on a view card.
                        CreateRow = false;
                    }
                    else
                    {
                        // A field with Show null is hidden, and so is a temporary field whose Show
                        // is false. A non-temporary field with Show false still passes this test.
                        if (mVal.Show == null)
                        {
                            CreateRow = false;
                        }
                        else if (mVal.Temp && !(bool)mVal.Show) CreateRow = false;

                        // Only the parent of a union gets its own row in view mode. The other
                        // members are shown through the combined text built below.
                        if (!string.IsNullOrEmpty(mVal.UnionName) && !mVal.IsUnionParent) CreateRow = false;
                        // A caption that is null, blank or exactly "cAll" also hides the field.
                        if (s == null || s == "cAll" || s.Trim() == "") CreateRow = false;
                    }
                    if (CreateRow)
                    {
                        // Only non-empty values go through PrepForView. Null or empty values are
                        // shown as they are.
                        object viewVal = mVal.Value;
                        if (viewVal != null && viewVal.ToString() != "") viewVal = PrepForView(mVal);

                        switch (mVal.ColumnType)
                        {
                            case MyColumnTypes.ctTextBox:
                                // Multi-line text gets a text box with the field's height. Any
                                // other text box becomes a plain RowView.
                                if (mVal.IsMultiLine)
                                {
                                    NewRow = new RowEditTextBox(RECI);
                                    NewRow.SetValue(new object[] { viewVal, true, mVal.Height });
                                }
                                else
                                {
                                    NewRow = new RowView(RECI);
                                    (NewRow as RowView).SetValue(new object[] { viewVal });
                                }
                                break;
                            // Subhead and sub-bottom rows were already made before the switch, so
                            // nothing is added for them here.
                            case MyColumnTypes.ctSystemSubHead:
                            case MyColumnTypes.ctSystemSubBottom:
                                break;
                            case MyColumnTypes.ctCoordinates:
                                NewRow = new RowView(RECI);
                                // In the GMS coordinate format, the stored number is turned into
                                // degrees, minutes and seconds. A TextMask starting with X or x
                                // marks the Dolgota axis. Any other mask, or no mask, uses
                                // Shirota.
                                if (GlobSet.CMFC.CoordinatesFormat == CoordinatesFormatEnum.Dolg_Shir_GMS)
                                {
                                    double value = 0;
                                    // If the value does not parse as a double, the RowView stays
                                    // without a value.
                                    if (!double.TryParse(Convert.ToString(viewVal), out value))
                                        break;
                                    if (string.IsNullOrEmpty(mVal.TextMask))
                                    {
                                        (NewRow as RowView).SetValue(new object[] { RowEditCoordinateBox.DecToGMS_W_Ap_3(value, Editor.Controls.CoordinateType.Shirota) });
                                        break;
                                    }
                                    switch (mVal.TextMask[0])
                                    {
                                        case 'X':
                                        case 'x':
                                            (NewRow as RowView).SetValue(new object[] { RowEditCoordinateBox.DecToGMS_W_Ap_3(value, Editor.Controls.CoordinateType.Dolgota) });
                                            break;
                                        default:
                                            (NewRow as RowView).SetValue(new object[] { RowEditCoordinateBox.DecToGMS_W_Ap_3(value, Editor.Controls.CoordinateType.Shirota) });
                                            break;
                                    }
                                }
                                else
                                {
                                    (NewRow as RowView).SetValue(new object[] { viewVal });
                                }
                                break;
                            default:
                                NewRow = new RowView(RECI);
                                (NewRow as RowView).SetValue(new object[] { viewVal });
                                break;
                        }
                        // A union parent shows its members joined by " / ". For example, members
                        // 12 and 5 give "12 / 5". If any member is null, the text is null. Groups
                        // that are neither two nor three members long keep the value prepared
                        // above.
                        if (mVal.UnionName != null)
                        {
                            NewRow.UnionName = mVal.UnionName;
                            ArrayList ar = RECI.MyVals.htUnions[mVal.UnionName] as ArrayList;
                            if (ar.Count == 2)
                            {
                                if ((ar[0] as MyVal).Value != null && (ar[1] as MyVal).Value != null)
                                {
                                    string firstStr = PrepForView(ar[0] as MyVal);
                                    string secondStr = PrepForView(ar[1] as MyVal);
                                    viewVal = firstStr + " / " + secondStr;
                                }
                                else
                                {
                                    viewVal = null;
                                }
                            }
                            else if (ar.Count == 3)
                            {
                                if ((ar[0] as MyVal).Value != null && (ar[1] as MyVal).Value != null && (ar[2] as MyVal).Value != null)
                                {
                                    string firstStr = PrepForView(ar[0] as MyVal);
                                    string secondStr = PrepForView(ar[1] as MyVal);
                                    string thirdStr = PrepForView(ar[2] as MyVal);
                                    viewVal = firstStr + " / " + secondStr + " / " + thirdStr;
                                }
                                else
                                {
                                    viewVal = null;
                                }

                            }
                            (NewRow as RowView).SetValue(new object[] { viewVal });
                        }
                        // A named group outside the automatic "Auto:" groups gets left and right
                        // borders, so its rows look like one framed block.
                        if (!string.IsNullOrEmpty(mVal.GroupName) && !mVal.GroupName.Contains("Auto:"))
                        {
                            NewRow.ShowRightBorder = true;
                            NewRow.ShowLeftBorder = true;
                        }
                        // A plain row is as wide as the label plus the standard control. A union
                        // parent is as wide as the label plus the field's own Width.
                        if (string.IsNullOrEmpty(NewRow.UnionName))
                        {
                            NewRow.FieldCaption.Width = _LabelWidth;
                            NewRow.Width = _ControlWidth + _LabelWidth;
                        }
                        else
                        {
                            NewRow.FieldCaption.Width = _LabelWidth;
                            NewRow.Width = _LabelWidth + +mVal.Width;
                        }

                        // ControlCollect keeps the row order used for pages, unions and tab order.
                        // MyControls finds a row by field name for value reads and error marks.
                        RECI.ControlCollect.Add(NewRow);
                        RECI.MyControls.Add(mVal.Name, NewRow);
                        useRow = true;
                    }
                }
                else
                {
                    // Insert, Update and Custom states: rows are real editors made by RowPrepare.
                    NewRow = null;

                    // A field gets a row if it is shown on the edit card, or is editable and not
                    // temporary, or is a system subhead or sub-bottom. A field shown on the card
                    // but not editable is made read-only.
                    if ((mVal.ShowInEditCard) || (!mVal.Temp && mVal.Edit) || (mVal.ColumnType == MyColumnTypes.ctSystemSubHead || mVal.ColumnType == MyColumnTypes.ctSystemSubBottom))
                    {
                        NewRow = RowPrepare(mVal);
                        NewRow.UnionName = mVal.UnionName;
                        RECI.ControlCollect.Add(NewRow);
                        useRow = true;
                        // This TabIndex is the index in MyVals. MakeUnion later renumbers all rows
                        // by their position in ControlCollect.
                        NewRow.TabIndex = n;
                        if (mVal.ShowInEditCard && !mVal.Edit) NewRow.ReadOnly = true;
                    }
                    else if (!mVal.Edit && mVal.Show != null && !mVal.Temp &&
                                Convert.ToBoolean(mVal.Show) &&
                                RECI.EditState == CommonEnums.RowEditorState.Update)
                    {
                        // In Update state, a visible, non-temporary field that cannot be edited is
                        // still shown, read-only, so the user sees the whole record.
                        NewRow = RowPrepare(mVal);
                        NewRow.UnionName = mVal.UnionName;
                        RECI.ControlCollect.Add(NewRow);
                        useRow = true;
                        NewRow.TabIndex = n;
                        NewRow.ReadOnly = true;
                    }
                }

                // These settings apply to ControlCollect[i], which is the row just added, because
                // i moves only when a row was created.
                if (useRow)
                {
                    if (mVal.ColumnType == MyColumnTypes.ctSystemSubBottom)
                        RECI.ControlCollect[i].ShowCaption = false;
                    RECI.ControlCollect[i].Caption = mVal.Caption;
                    RECI.ControlCollect[i].myHint = mVal.Hint;
                    RECI.ControlCollect[i].PageID = mVal.PageId;
                    RECI.ControlCollect[i].IsUnionParent = mVal.IsUnionParent;
                    RECI.ControlCollect[i].SrcVal = mVal;
                    RECI.ControlCollect[i].Name = mVal.Name;

                    // The largest PageId decides how many pages are created after the loop.
                    if (mVal.PageId > MaxPageNumber) MaxPageNumber = mVal.PageId;

                    if (mVal.ColumnType == MyColumnTypes.ctSystemSubHead)
                        RECI.ControlCollect[i].FieldCaption.ForeColor = Color.Black;
                    else
                    {
                        // A non-nullable field in Insert or Update disallows nulls and gets a blue
                        // caption as a required-field hint. In View and Custom it stays black.
                        if (!mVal.IsNullable &&
                            (RECI.EditState == CommonEnums.RowEditorState.Insert || RECI.EditState == CommonEnums.RowEditorState.Update))
                        {
                            RECI.ControlCollect[i].AllowNulls = false;
                            RECI.ControlCollect[i].FieldCaption.ForeColor = Color.FromArgb(0, 0, 255);
                        }
                        else
                            RECI.ControlCollect[i].FieldCaption.ForeColor = Color.Black;
                    }

                    // IsRequiredColor, compared without letter case, overrides the colour: "true"
                    // forces blue and "false" forces black. Any other text leaves the colour
                    // chosen above.
                    if (mVal.IsRequiredColor != null)
                    {
                        switch (mVal.IsRequiredColor.ToLower())
                        {
                            case "true":
                                RECI.ControlCollect[i].FieldCaption.ForeColor = Color.FromArgb(0, 0, 255);
                                break;
                            case "false":
                                RECI.ControlCollect[i].FieldCaption.ForeColor = Color.Black;
                                break;
                        }
                    }

                    // In Custom state the controls start from the system values that Apl's Custom
                    // branch saved earlier.
                    if ((RECI.EditState == CommonEnums.RowEditorState.Custom) && (mVal.systemValue != null))
                    { // надо заполнить контроли значениями системных переменных
                        RECI.ControlCollect[i].SetValue(mVal.systemValue);
                    }
                    i++;
                }

            }

            ArrayList UntionKeysWithCounts = new ArrayList();
            Hashtable Unions = new Hashtable();
            // Pages are numbered from zero to the largest PageId. For example, a largest PageId of
            // 2 gives pages 0, 1 and 2, including any page that gets no rows.
            MaxPageNumber++;
            for (int PageNum = 0; PageNum < MaxPageNumber; PageNum++)
            {
                AddPage(PageNum, new RowPage());
            }

            // Layout is suspended while the rows are added to their pages, so the control does not
            // re-layout after each one.
            this.SuspendLayout();
            foreach (RowEdit TemplVar in RECI.ControlCollect)
            {
                GetPage(TemplVar.PageID).AddRow(TemplVar);
            }
            this.ResumeLayout();

            // Groups the rows by union name in the order each name first appears.
            // UntionKeysWithCounts keeps that order.
            foreach (RowEdit TemplVar in RECI.ControlCollect)
            {
                if (!string.IsNullOrEmpty(TemplVar.UnionName))
                {
                    if (Unions.Contains(TemplVar.UnionName))
                        (Unions[TemplVar.UnionName] as ArrayList).Add(TemplVar);
                    else
                    {
                        ArrayList SubUnion = new ArrayList();
                        Unions.Add(TemplVar.UnionName, SubUnion);
                        UntionKeysWithCounts.Add(TemplVar.UnionName);
                        (Unions[TemplVar.UnionName] as ArrayList).Add(TemplVar);
                    }
                }
            }

            // Unions are merged from the last one to the first. Only groups of two or three rows
            // are merged; other sizes stay as separate lines. The first member's index in
            // ControlCollect is passed as the main row position.
            for (int i2 = UntionKeysWithCounts.Count - 1; i2 >= 0; i2--)
            {
                string UnionName = UntionKeysWithCounts[i2].ToString();
                if (((Unions[UnionName] as ArrayList).Count == 2) || ((Unions[UnionName] as ArrayList).Count == 3))
                {
                    if ((Unions[UnionName] as ArrayList).Count == 2)
                        MakeUnion(((Unions[UnionName] as ArrayList)[0] as RowEdit), ((Unions[UnionName] as ArrayList)[1] as RowEdit), null, RECI.ControlCollect.IndexOf((Unions[UnionName] as ArrayList)[0] as RowEdit));
                    else if ((Unions[UnionName] as ArrayList).Count == 3)
                        MakeUnion(((Unions[UnionName] as ArrayList)[0] as RowEdit), ((Unions[UnionName] as ArrayList)[1] as RowEdit), ((Unions[UnionName] as ArrayList)[2] as RowEdit), RECI.ControlCollect.IndexOf((Unions[UnionName] as ArrayList)[0] as RowEdit));

                    // On insert, when the second member of a union is a combo of fixed items, its
                    // first item is preselected.
                    if ((RECI.EditState == CommonEnums.RowEditorState.Insert) && ((Unions[UnionName] as ArrayList)[1] as RowEdit is RowEditComboBox))
                    {
                        RowEditComboBox rdc = (RowEditComboBox)((Unions[UnionName] as ArrayList)[1] as RowEdit);
                        if (rdc.ComboType == RowEditComboBoxType.ComboItems)
                            rdc.SetActiveIndex(0);
                    }
                }
            }

            // After focusing the first row, all change flags are cleared, so values set during
            // construction do not count as user edits.
            FinalizeIt();
            if (RECI.ControlCollect.Count > 0)
                RECI.ControlCollect[0].Focus();
            HasChanges = false;

            if (OnEditorEndLoad != null)
                OnEditorEndLoad(this, new EventArgs());
        }
        /// <summary>
        /// Caption colour for a field named in a database error. FireAddNew_OnValueChanged compares
        /// caption colours with these two fields to find the marks to clear.
        /// </summary>
        public Color FieldMissingErrorColor = Color.LightPink;
        /// <summary>
        /// Caption colour for fields in a failed CHECK constraint. It is the same pink as the
        /// missing-field colour by default.
        /// </summary>
        public Color FieldCheckConstraintErrorColor = Color.LightPink;


        /// <summary>
        /// Puts two or three rows on one line. An outer panel docked at the top of the main row's
        /// old parent holds an inner panel, in which the rows and 1-pixel dividers are docked left,
        /// and the last member fills the rest. Only the main row keeps its caption.
        /// </summary>
        void MakeUnion(RowEdit MainRow, RowEdit AdditionalRow1, RowEdit AdditionalRow2, int MainRowIndex)
        {
            MainRow.SuspendLayout();
            int UnionCount = 2;
            if (AdditionalRow2 != null) UnionCount = 3;

            // The divider between the main row and the first extra row. A second divider is made
            // only for three members.
            Panel RightDivider = new Panel() { Width = 1, BackColor = SystemColors.ControlDark };
            Panel LeftDivider = null;

            // Inner borders are turned off where members meet, and the dividers take their place.
            // In a three-row union only the last row keeps a right border.
            MainRow.ShowRightBorder = false;
            AdditionalRow1.ShowLeftBorder = false;
            if (UnionCount == 3)
            {
                LeftDivider = new Panel();
                LeftDivider.Width = 1;
                LeftDivider.BackColor = SystemColors.ControlDark;
                AdditionalRow2.ShowLeftBorder = false;

                AdditionalRow1.ShowRightBorder = false;
                AdditionalRow2.ShowRightBorder = true;
            }


            // OutsidePanel takes MainRow's place in its old parent. InsidePanel, one row high,
            // holds the members.
            Panel InsidePanel = new Panel();
            Panel OutsidePanel = new Panel();
            OutsidePanel.Padding = new Padding(0);
            InsidePanel.Parent = OutsidePanel;
            OutsidePanel.Parent = MainRow.Parent;
            InsidePanel.Height = MainRow.Height;
            InsidePanel.Width = MainRow.Width;

            OutsidePanel.Height = InsidePanel.Height;

            MainRow.Top = 0;
            AdditionalRow1.Top = 0;
            MainRow.Left = 0;
            AdditionalRow1.Left = 0;
            MainRow.Padding = new Padding(0);
            AdditionalRow1.Padding = new Padding(0);
            MainRow.MainPanel.BorderStyle = BorderStyle.None;
            AdditionalRow1.MainPanel.BorderStyle = BorderStyle.None;
            InsidePanel.BorderStyle = BorderStyle.None;

            // The main row gets the label plus an equal share of the control width. With
            // LabelWidth 240 and ControlWidth 200, that is 340 for two members and 240+66=306 for
            // three, because the division is an integer division.
            MainRow.Width = LabelWidth + ControlWidth / UnionCount;
            MainRow.Parent = InsidePanel;
            AdditionalRow1.FieldCaption.Visible = false;
            AdditionalRow1.Parent = InsidePanel;

            // WinForms docks controls starting from the back of the z-order. The SendToBack calls
            // below therefore put the main row at the far left, then the divider, then the extra
            // rows.
            MainRow.Dock = DockStyle.Left;

            RightDivider.Parent = InsidePanel;
            RightDivider.Dock = DockStyle.Left;
            // The divider is kept 2 pixels shorter than the line, so it does not touch the borders
            // above and below.
            RightDivider.MaximumSize = new System.Drawing.Size(1, OutsidePanel.Height - 2);

            if (UnionCount == 2)
            {
                AdditionalRow1.Dock = DockStyle.Fill;
            }
            else if (UnionCount == 3)
            {
                LeftDivider.Parent = InsidePanel;
                LeftDivider.Dock = DockStyle.Left;
                LeftDivider.MaximumSize = new System.Drawing.Size(1, OutsidePanel.Height - 2);
                LeftDivider.BringToFront();

                AdditionalRow2.Padding = new Padding(0);
                AdditionalRow2.MainPanel.BorderStyle = BorderStyle.None;

                AdditionalRow2.Parent = InsidePanel;
                // With three members the middle row gets a fixed third of the control width, and
                // the last row fills what is left.
                AdditionalRow1.Width = ControlWidth / UnionCount;

                AdditionalRow1.FieldCaption.Visible = false;
                AdditionalRow2.Dock = DockStyle.Fill;
                AdditionalRow2.FieldCaption.Visible = false;

                AdditionalRow1.Dock = DockStyle.Left;
                AdditionalRow2.BringToFront();
            }

            // The order of these calls matters. The control sent to the back last is docked first,
            // which gives the left-to-right order MainRow, RightDivider, AdditionalRow1,
            // LeftDivider, AdditionalRow2.
            if (UnionCount == 3)
            {
                AdditionalRow2.SendToBack();
                LeftDivider.SendToBack();
            }
            AdditionalRow1.SendToBack();

            RightDivider.SendToBack();

            MainRow.SendToBack();


            // The inner panel fills the outer one, and the outer panel is docked to the top of the
            // page like an ordinary row.
            InsidePanel.Dock = DockStyle.Fill;
            OutsidePanel.Dock = DockStyle.Top;

            MainRow.ResumeLayout();
            // The merged line takes the main row's index in the tab order.
            OutsidePanel.TabIndex = MainRowIndex;
            // Sends the rows from the merged one back to index 0 to the back of their parents, in
            // descending order, so row 0 is the last sent back and docks first.
            for (int i = MainRowIndex; i >= 0; i--)
            {
                RECI.ControlCollect[i].SendToBack();
            }
            // Every row gets its position in ControlCollect as TabIndex. This replaces the MyVals
            // index set in Associate.
            for (int i = RECI.ControlCollect.Count - 1; i >= 0; i--)
            {
                RECI.ControlCollect[i].TabIndex = i;
            }
        }

        /// <summary>
        /// Возвращает наименование таблицы
        /// </summary>
        /// <returns>наименование таблицы</returns>
        public string getTblName()
        {
            // The table used in the insert and update statements that Apl builds.
            return RECI.EditTable;
        }
        /// <summary>
        /// Выборка набора значений полей на форме
        /// </summary>
        /// <param name="param_list">набор имен полей</param>
        /// <returns>массив значений полей на форме</returns>
        public object[] getListParams(string param_list, bool is_before)
        {
            // The list "true", in any letter case, means there are no parameters, and null is
            // returned.
            if (param_list.ToLower() == "true")
                return null;

            int cnt = RECI.MyVals.Count;
            int task_cnt = 0;
            string[] ret = param_list.Split(new char[] { ',' });
            int ret_count = ret.Length;
            RowEdit re = null;
            MyVal mv;
            for (int i = 0; i < cnt; i++)
            {
                if (task_cnt >= ret_count)
                    break;
                mv = RECI.MyVals.ByIndex(i);
                for (int j = 0; j < ret_count; j++)
                {
                    if (mv.Name == ret[j])
                    {

                        // is_before reads the stored MyVal values, except that combo boxes take
                        // their control's current value. A null value becomes a null slot.
                        if (is_before)
                        {
                            if (mv.Value != null)
                            {
                                if (mv.ColumnType == MyColumnTypes.ctComboBox)
                                {
                                    re = RECI.MyControls[mv.Name] as RowEdit;
                                    if ((re as RowEditComboBox).GetValue() != null)
                                    {
                                        ret[j] = (re as RowEditComboBox).GetValue().ToString();
                                    }
                                }
                                else { ret[j] = mv.Value.ToString(); }
                            }
                            else
                            {
                                ret[j] = null;
                            }
                        }
                        else
                        {
                            // Otherwise a field with a control gives the control's current value,
                            // converted with Convert.ToString, so null becomes an empty string. A
                            // field without a control falls back to its MyVal value.
                            re = RECI.MyControls[mv.Name] as RowEdit;
                            if (RECI.MyControls[mv.Name] == null)
                            {
                                if (mv.Value != null)
                                {
                                    if (mv.ColumnType == MyColumnTypes.ctComboBox)
                                    {
                                        ret[j] = mv.Value.ToString();
                                    }
                                    else { ret[j] = mv.Value.ToString(); }
                                }
                                else
                                {
                                    ret[j] = null;
                                }
                            }
                            else
                            {
                                ret[j] = Convert.ToString((re as RowEdit).GetValue());
                            }
                        }
                        // Each field fills only the first slot with its name, so a name repeated
                        // in the list is filled once.
                        task_cnt++;
                        break;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Stores the id to force into the column named "id" on the next insert.
        /// </summary>
        public void SetIDForNewRecord(string id)
        {
            idForInsert = id;
        }
        #endregion
        #region Innerfaces

        /// <summary>
        /// Добавление новой записи в выборку данных по значениям на форме
        /// </summary>
        /// <returns>результат добавления</returns>
        public bool Apl()
        {
            string vals = null;
            string cols = null;
            Hashtable ht = new Hashtable();
            switch (RECI.EditState)
            {
                case CommonEnums.RowEditorState.Insert:

                    // Stays true until the first column is written, so the lists start without a
                    // comma.
                    bool tmp_flag = true;
                    s_last_id = null;
                    RowEdit re = null;
                    string tableName = RECI.MyVals.TableName;

                    for (int i = 0; i < RECI.MyVals.Count; i++)
                    {
                        MyVal mv = RECI.MyVals.ByIndex(i);

                        // Определенное значение для Ключевого поля
                        if (idForInsert != null && (mv.Name.ToLower() == "id"))
                            mv.Value = idForInsert;
                        // Установка значения из systemsetting в вычисляемых полях
                        else if (mv.systemValue != null)
                        {
                            #region parse systemValue
                            // Resolves the field's system value in a fixed order: first
                            // GetSetting[ macros, then GetFilterElement[ through the parent grid's
                            // filter control, then reqkey keeps the current value, then GetParent[
                            // through getDefValue. Any other text is a constant that fills an
                            // empty value.
                            object oldValue = mv.Value;
                            string constSetting = mv.systemValue.ToString();
                            if (constSetting.IndexOf("GetSetting[") != -1)
                            {
                                mv.Value = GlobSet.ParseGetSetting((string)mv.systemValue, RECI.EditState);
                            }
                            else if (constSetting.IndexOf("GetFilterElement[") != -1)
                            {
                                mv.Value = MyDataGrid.DoFilter((string)mv.systemValue, RECI.ParentGrid.SimpleParent.FilterControl.BFC);
                            }
                            else if (RECI.CurrentEditNature == EditNature.RowNature && constSetting.ToLower() == "getsetting[reqkey]")
                                mv.Value = oldValue;
                            else if (constSetting.IndexOf("GetParent[") != -1)
                            {
                                mv.Value = getDefValue(constSetting);
                            }
                            else
                            {
                                // A constant system value replaces only a null or empty value. A
                                // value the user entered is kept.
                                if (mv.Value == null)
                                    mv.Value = (mv.systemValue);

                                if (mv.Value.ToString() == "" || mv.Value.ToString() == null)
                                    mv.Value = (mv.systemValue);
                            }
                            #endregion
                        }

                        // Temporary fields are never written to the table and never go into the
                        // journal data.
                        if (!mv.Temp)
                        {
                            object cs = null;
                            // Editable fields take the control's current value. Non-editable
                            // fields take the MyVal value resolved above.
                            if (mv.Edit)
                            {
                                if (mv.ColumnType == MyColumnTypes.ctComboBox)
                                {
                                    re = RECI.MyControls[mv.Name] as RowEditComboBox;
                                    cs = (re as RowEditComboBox).GetValue();
                                }
                                else if (mv.ColumnType == MyColumnTypes.ctDateBox)
                                {
                                    re = RECI.MyControls[mv.Name] as RowEditDateBox;
                                    cs = (re as RowEditDateBox).GetValue();
                                }
                                else
                                {
                                    re = RECI.MyControls[mv.Name] as RowEdit;
                                    cs = (re as RowEdit).GetValue();
                                }
                            }
                            else
                                cs = mv.Value;

                            // GetString's result is placed into VALUES unchanged. Date and
                            // date-time values are then turned into SQLite's "yyyy-MM-dd HH:mm:ss"
                            // form.
                            string value = GetString(cs);
                            if (mv.ColumnType == MyColumnTypes.ctDateBox || mv.ColumnType == MyColumnTypes.ctDateTimeBox)
                            {
                                value = SetSqliteDateFormat(value, tableName);
                            }
                            if (tmp_flag)
                            {
                                tmp_flag = false;
                                cols += mv.Name;
                                vals += value;
                            }
                            else
                            {
                                cols = cols + "," + mv.Name;
                                vals = vals + "," + value;
                            }
                            // ht keeps the raw value per column for the journal entry. JournalSave
                            // reduces it to the key fields.
                            ht[mv.Name] = cs;
                            // A key field with a value becomes the last inserted id. With several
                            // key fields, the last one in MyVals order wins.
                            if (mv.Key && cs != null)
                            {
                                s_last_id = Convert.ToString(cs);
                            }
                        }
                    }
                    // The parent grid is told about the new record and its key before the
                    // statement runs, so it is set even when the insert fails.
                    if (RECI.ParentGrid != null)
                    {
                        RECI.ParentGrid.HavingNewRecord = true;
                        RECI.ParentGrid.LastKeyVal = s_last_id;
                    }

                    string SQL = "insert into " + RECI.EditTable + " (" + cols + ") values (" + vals + ")";
                    // Any macro left in the text means a system value was not resolved. The
                    // statement is logged and a UIException is thrown, so it never reaches the
                    // database.
                    if ((SQL.IndexOf("GetSetting[") != -1) || (SQL.IndexOf("GetFilterElement[") != -1) || (SQL.ToLower().IndexOf("getsetting[reqkey]") != -1))
                    {
                        RC.Get<ILog>().Error($"{updateQueryError}{Environment.NewLine}{SQL}");
                        throw new UIException(updateQueryError);
                    }
                    RC.Get<ILog>().Debug("MainEditor.Apl prepare query: " + SQL);
                    bool retVal = SQLDMLExec(SQL);
                    RC.Get<ILog>().Debug("MainEditor.Apl query result: " + retVal.ToString());
                    // On failure the database error goes to the log and to ParseException, which
                    // marks the offending fields. The last id is cleared.
                    if (!retVal)
                    {
                        Exception ex = VDB.getLastError();
                        RC.Get<ILog>().Error(ex);
                        ParseException(this, ex);
                        s_last_id = null;
                    }
                    else
                    {
                        // After success the change flags are cleared and the insert is journalled.
                        HasChanges = false;
                        // Запись о добавлении в журнал (_Journal); ht сводится к ключевым полям записи
                        LogActionID = JournalSave(LogAboutEditing.AddedRecord, ht);
                    }
                    return retVal;
                case CommonEnums.RowEditorState.Update:
                    // Update keeps each key field's value loaded into MyVal for the WHERE
                    // condition, and takes the SET values from the controls. A changed key is
                    // therefore written while the old key still finds the row.
                    if (Btn_SaveUpdate != null) Btn_SaveUpdate.Text = BtnText_Update;
                    bool FirstKeyField = true;
                    bool tmp_flag1 = true;
                    ParamStr = null;
                    UpdTable = null;

                    for (int i = 0; i < RECI.MyVals.Count; i++)
                    {
                        MyVal mv = RECI.MyVals.ByIndex(i);

                        if (!mv.Temp)
                        {
                            // An editable key's system value goes through both GetSetting and the
                            // parent grid's filter. In WHERE it is escaped and quoted, or written
                            // as IS NULL for DBNull. In SET the control's new value is used. For
                            // example, a loaded id 7 edited to 9 gives "id = 9 ... where id='7'".
                            if (mv.Key && mv.Edit)
                            {
                                #region // key and editable
                                if (mv.systemValue != null)
                                {
                                    mv.Value = GlobSet.ParseGetSetting((string)mv.systemValue, RECI.EditState);
                                    mv.Value = MyDataGrid.DoFilter((string)mv.Value, RECI.ParentGrid.SimpleParent.FilterControl.BFC);
                                }

                                if (FirstKeyField)
                                {
                                    ParamStr = ParamStr + mv.Name + ((mv.Value is System.DBNull) ? " IS NULL" : "='" + Escape(mv.Value.ToString()) + "'");
                                    FirstKeyField = false;
                                }
                                else
                                    ParamStr = ParamStr + " and " + mv.Name + ((mv.Value is System.DBNull) ? " IS NULL" : "='" + Escape(mv.Value.ToString()) + "'");


                                string value1 = GetString((RECI.MyControls[mv.Name] as RowEdit).GetValue());
                                if (mv.ColumnType == MyColumnTypes.ctDateBox || mv.ColumnType == MyColumnTypes.ctDateTimeBox)
                                {
                                    value1 = SetSqliteDateFormat(value1, RECI.EditTable);
                                }
                                if (tmp_flag1)
                                {
                                    UpdTable = UpdTable + mv.Name + " = " + value1; tmp_flag1 = false;
                                }
                                else
                                {
                                    UpdTable = UpdTable + "," + mv.Name + " = " + value1;
                                }
                                #endregion
                            }
                            else if (!mv.Key && !mv.Edit)
                            {
                                #region // notKey and not editable
                                // A read-only, non-key field takes its system value when it is a
                                // GetSetting[ macro, or as a default when the value is null and
                                // the text has no GetParent[.
                                if (mv.systemValue != null)
                                {
                                    if (mv.systemValue.ToString().IndexOf("GetSetting[") != -1)
                                    { mv.Value = GlobSet.ParseGetSetting((string)mv.systemValue, RECI.EditState); }
                                    else if (mv.systemValue.ToString().IndexOf("GetParent[") == -1)
                                    {
                                        if (mv.Value == null)
                                            mv.Value = (mv.systemValue);
                                    }
                                    else if (mv.systemValue.ToString().IndexOf("GetFilterElement[") != -1)
                                    {
                                        mv.Value = MyDataGrid.DoFilter((string)mv.systemValue, RECI.ParentGrid.SimpleParent.FilterControl.BFC);
                                    }
                                }

                                string value = GetString(mv.Value);
                                if (mv.ColumnType == MyColumnTypes.ctDateBox || mv.ColumnType == MyColumnTypes.ctDateTimeBox)
                                {
                                    value = SetSqliteDateFormat(value, RECI.EditTable);
                                }

                                // Read-only fields with a null value are left out of SET.
                                // tmp_flag1 stays true until a column is actually written, so the
                                // comma logic still holds.
                                if (tmp_flag1)
                                {
                                    if (mv.Value != null)
                                    {
                                        UpdTable = UpdTable + mv.Name + "=" + value; tmp_flag1 = false;
                                    }
                                }
                                else
                                {
                                    if (mv.Value != null)
                                    {
                                        tmp_flag1 = false;
                                        UpdTable = UpdTable + "," + mv.Name + "=" + value;
                                    }
                                }
                                #endregion
                            }
                            else if (!mv.Key && mv.Edit)
                            {
                                #region // editable and not key

                                // For an editable non-key field, a null control value becomes the
                                // literal NULL and skips date formatting. Any other value is
                                // placed as GetString returns it.
                                object oValue = (RECI.MyControls[mv.Name] as RowEdit).GetValue();
                                string value = (oValue != null) ? GetString(oValue) : "NULL";
                                if (value != "NULL")
                                {
                                    if (mv.ColumnType == MyColumnTypes.ctDateBox || mv.ColumnType == MyColumnTypes.ctDateTimeBox)
                                    {
                                        value = SetSqliteDateFormat(value, RECI.EditTable);
                                    }
                                }
                                if (tmp_flag1)
                                {
                                    UpdTable = UpdTable + mv.Name + "=" + value; tmp_flag1 = false;
                                }
                                else
                                {
                                    UpdTable = UpdTable + "," + mv.Name + "=" + value;
                                }
                                #endregion
                            }
                            else
                            {
                                #region // not editable and key
                                // A read-only key adds a condition made from GetString's output,
                                // without the quoting and escaping used for editable keys.
                                if (FirstKeyField)
                                {
                                    ParamStr = ParamStr + mv.Name + "=" + GetString(mv.Value);
                                    FirstKeyField = false;
                                }
                                else
                                    ParamStr = ParamStr + " and " + mv.Name + "=" + GetString(mv.Value);
                                #endregion
                            }
                        }
                        else
                        {
                            // Temporary key fields are never updated, but they still restrict the
                            // WHERE condition.
                            if (mv.Key)
                            {
                                if (FirstKeyField)
                                {
                                    ParamStr = ParamStr + mv.Name + "=" + GetString(mv.Value);
                                    FirstKeyField = false;
                                }
                                else
                                    ParamStr = ParamStr + " and " + mv.Name + "=" + GetString(mv.Value);
                            }
                        }

                        // Unlike the insert, ht here gets every field's value, including temporary
                        // ones, for the journal.
                        ht[mv.Name] = mv.Value;
                    }

                    string SQL2 = "update " + RECI.EditTable + " set " + UpdTable + " where " + ParamStr;
                    // Same guard as for the insert: unresolved macros are logged and thrown as a
                    // UIException before the database is called.
                    if ((SQL2.IndexOf("GetSetting[") != -1) || (SQL2.IndexOf("GetFilterElement[") != -1) || (SQL2.ToLower().IndexOf("getsetting[reqkey]") != -1))
                    {
                        RC.Get<ILog>().Error($"{updateQueryError}{Environment.NewLine}{SQL2}");
                        throw new UIException(updateQueryError);
                    }
                    // A failed update returns before the change flags are cleared and before the
                    // journal, so the card still shows unsaved changes.
                    bool retVal2 = SQLDMLExec(SQL2);
                    if (!retVal2)
                    {

                        ParseException(this, VDB.getLastError());

                        return retVal2;
                    }

                    HasChanges = false;
                    // Запись об изменении в журнал; изменения полей пишет LogSystem.LogAction по LogActionID
                    LogActionID = JournalSave(LogAboutEditing.EditedRecord, ht);
                    return retVal2;
                // Custom state writes nothing to the database. Each control's value becomes both
                // the default and the system value of its field, and the whole collection is saved
                // into the alias's XML.
                case CommonEnums.RowEditorState.Custom:
                    XMLService.GetXML(RECI.ParentGrid.XMLName);
                    XMLTableParser parser = new XMLTableParser(RECI.ParentGrid.XMLName);
                    #region parse XMLSchema

                    tableName = RECI.MyVals.TableName;

                    for (int i = 0; i < RECI.MyVals.Count; i++)
                    {
                        MyVal mv = RECI.MyVals.ByIndex(i);
                        if (RECI.MyControls[mv.Name] != null)
                        {
                            object oValue = (RECI.MyControls[mv.Name] as RowEdit).GetValue();
                            mv.defVal = mv.systemValue = oValue;
                        }
                    }
                    parser.SaveMyValsToXml(RECI.EditAliase, RECI.MyVals);

                    #endregion parse XMLSchema
                    return true;
            }
            // View and any other state save nothing and return false.
            return false;
        }
        /// <summary>
        /// Expects a value starting with yyyyMMdd, with or without quotes, and returns it quoted as
        /// 'yyyy-MM-dd HH:mm:ss'. If the string is too short, Substring throws. Both that and a
        /// failed parse are logged, and the input is returned unchanged, so "NULL" passes through
        /// as it is.
        /// </summary>
        private string SetSqliteDateFormat(string val, string tableName)
        {
            try
            {
                DateTime dt;
                string dateStr = val.Trim('\'');
                dateStr = dateStr.Substring(0, 4) + "-" + dateStr.Substring(4, 2) + "-" + dateStr.Substring(6);
                if (DateTime.TryParse(dateStr, out dt))
                {
                    // The sortable "s" pattern puts a T between date and time. Replacing it with a
                    // space gives the form used here.
                    return "'" + dt.ToString("s").Replace('T', ' ') + "'";
                }
                else RC.Get<ILog>().Error($"Ошибка при попытке обработать значение {val} как дату в таблице {tableName}");
            }
            catch
            {
                RC.Get<ILog>().Error($"Ошибка при попытке обработать значение {val} как дату в таблице {tableName}");
            }
            return val;
        }

        /// <summary>
        /// Признак внесения любых изменений на форму
        /// </summary>
        public bool HasChanges
        {
            // Returns true as soon as any row reports a change, and false when RECI or its
            // controls are missing.
            get
            {
                if (RECI != null && RECI.ControlCollect != null)
                {
                    foreach (RowEdit TemplVar in RECI.ControlCollect)
                    {
                        if (TemplVar.HasChanged)
                            return true;
                    }
                }
                return false;
            }
            // Sets every row's flag to the same value. Associate and Apl use it to mark the card
            // as unchanged.
            set
            {
                if (RECI != null && RECI.ControlCollect != null)
                {
                    foreach (RowEdit TemplVar in RECI.ControlCollect)
                        TemplVar.HasChanged = value;
                }
            }
        }

        /// <summary>
        /// Загрузка исходных значений полей записи с ключевым полем по значению полей на форме
        /// </summary>
        /// <param name="id">значение ключевого поля</param>
        public void LoadValsByID(string id)
        {
            string Query = null;
            string TableName = null;
            MyValCollection mvc = new MyValCollection();
            if (RECI.ParentGrid == null)
            {
                MyXML.XMLTableParser XTP = MyXML.XMLTableParser.GetInstance();
                Query = XTP.GetQurey(RECI.EditAliase);
                TableName = XTP.GetTableName(RECI.EditAliase);
                if (RECI.MyVals == null)
                    RECI.MyVals = mvc;
                XTP.FillMyValCollection(RECI.EditAliase, RECI.MyVals, ref RECI.ParentGrid);
                mvc = RECI.MyVals;
            }
            else
            {
                Query = RECI.ParentGrid.MyFillQurey;
                TableName = RECI.EditTable;
                mvc = RECI.ParentGrid.ValCollect;
            }

            if (Query != null)
            {
                SqlParser parser = null;
                // A parser cached for the alias is reused. Otherwise the query is parsed again;
                // the new parser is not stored.
                if (SQLParsers.ContainsKey(RECI.EditAliase))
                {
                    parser = SQLParsers[RECI.EditAliase];
                }
                else
                {
                    parser = new SqlParser();
                    parser.Parse(Query);
                }

                // The WHERE clause is replaced by a condition on the table's id column. The id is
                // escaped, and a null id becomes an empty string.
                parser.WhereClause = $"{TableName}.id = '{Escape(id ?? "")}' ";

                // The leftover filter macro "GetFilter [ ]" becomes the always-true 1=1, and all
                // square brackets are then stripped from the text.
                MyDataTable Mdt = SQLExec(parser.ToText().Replace("GetFilter [ ]", "1=1").Replace("[", "").Replace("]", ""));


                StringBuilder sb = new StringBuilder();

                if (Mdt != null && Mdt.Rows.Count > 0)
                {
                    Collection<MyVal> RemoveErrorVals = new Collection<MyVal>();

                    // DataTable.Select needs single quotes doubled inside the id literal. The
                    // first matching row supplies all values.
                    DataRow[] dr = Mdt.Select("id = '" + (id ?? "").Replace("'", "''") + "'");

                    for (int i = 0; i < RECI.MyVals.Count; i++)
                    {

                        MyVal mv = RECI.MyVals.ByIndex(i);

                        // Subheads and sub-bottoms hold no data and are skipped.
                        if (mv.ColumnType != MyColumnTypes.ctSystemSubBottom && mv.ColumnType != MyColumnTypes.ctSystemSubHead)
                        {
                            string c319;
                            string cp;
                            // Fields whose system value refers to GetParent[ are not read from the
                            // result and keep their value. The 10 skipped characters are the
                            // length of "GetParent[". For example, "GetParent[code]" gives "code".
                            if (Convert.ToString(mv.systemValue).IndexOf("GetParent[") != -1)
                            {
                                c319 = Convert.ToString(mv.systemValue);

                                int xx1, xx2;
                                xx1 = c319.IndexOf("GetParent[");
                                xx2 = c319.IndexOf("]");
                                cp = c319.Substring(xx1 + 10, xx2 - xx1 - 10);
                            }
                            else if (Mdt.Columns.Contains(mv.Name))
                            {
                                mv.Value = dr[0][mv.Name];
                                // A null check-box value becomes false. For other non-key fields a
                                // null value falls back to the system value.
                                if (mv.ColumnType == MyColumnTypes.ctCheckBox)
                                {
                                    object Val1 = dr[0][mv.Name];
                                    if (Val1 == null)
                                        mv.Value = false;
                                    else
                                        mv.Value = Val1;
                                }
                                else if (!mv.Key)
                                {
                                    if (mv.Value == null)
                                        mv.Value = mv.systemValue;
                                }
                            }
                            // A union parent with no value of its own shows the following
                            // consecutive fields of its union, formatted by PrepForView and joined
                            // by " / ", such as "A / B". Removing 3 characters cuts the trailing
                            // separator.
                            if (mv.Value == null && !string.IsNullOrEmpty(mv.UnionName) && mv.UnionName == mv.Name)
                            {
                                sb.Length = 0;
                                for (int j = i + 1; j < RECI.MyVals.Count; j++)
                                {
                                    MyVal mv2 = RECI.MyVals.ByIndex(j);

                                    if (mv2.UnionName != mv.Name) break;

                                    mv2.Value = dr[0][mv2.Name];
                                    mv2.Value = PrepForView(mv2);

                                    sb.Append(mv2.Value);
                                    sb.Append(" / ");
                                }
                                if (sb.Length > 3)
                                {
                                    sb.Length -= 3;
                                    mv.Value = sb.ToString();
                                }
                            }

                            // Controls that refuse a value are collected and get a second SetValue
                            // after all other fields are filled.
                            if (RECI.MyControls[mv.Name] != null)
                            {
                                if (!(RECI.MyControls[mv.Name] as RowEdit).SetValue(mv.Value))
                                {
                                    RemoveErrorVals.Add(mv);
                                }
                            }
                            // Marks the collection as holding data once at least one data field
                            // was handled.
                            mvc.NotEmpty = true;
                        }
                    }
                    foreach (MyVal mv in RemoveErrorVals)
                    {
                        if (RECI.MyControls[mv.Name] != null)
                        {
                            (RECI.MyControls[mv.Name] as RowEdit).SetValue(mv.Value);
                        }
                    }
                    // The loaded id becomes the current record id, which JournalSave uses for the
                    // update journal entry.
                    s_last_id = id;
                }
            }
        }

        #endregion
        #endregion

        #region Catching

        /// <summary>
        /// Maps a database error message onto the card. A name in the first pair of single quotes
        /// marks that field. Otherwise a CHECK error marks every field in the constraint's
        /// definition. Each marked field gets the shared handler that clears the marks.
        /// </summary>
        public void ParseException(RowEditor editor, Exception ex)
        {
            if (FieldChangeHandler == null)
                FieldChangeHandler = new EventHandler(FireAddNew_OnValueChanged);
            string excMsg = ex.Message;
            // For a message like "... 'Name' ...", the text between the first two single quotes is
            // taken as the field name. The method then returns whether or not such a control
            // exists.
            int first_quote_pos = excMsg.IndexOf('\'');
            int second_quote_pos = excMsg.IndexOf('\'', first_quote_pos + 1);
            if ((first_quote_pos > -1) && (second_quote_pos > -1))
            {
                string bad_field = excMsg.Substring(first_quote_pos + 1, second_quote_pos - first_quote_pos - 1);
                if (editor.RECI.MyControls[bad_field] != null)
                {
                    (editor.RECI.MyControls[bad_field] as RowEdit).FieldCaption.BackColor = FieldMissingErrorColor;
                    (editor.RECI.MyControls[bad_field] as RowEdit).OnValueChanged += FieldChangeHandler;
                }
                return;
            }
            // The constraint name runs from the quote before CK_ up to the quote before a dot, so
            // a message containing "CK_Age". yields CK_Age. If either marker is missing, only the
            // exception is stored.
            if (excMsg.IndexOf("CHECK") != -1)
            {
                int first_quote_pos1 = excMsg.IndexOf("\"CK_");
                int second_quote_pos1 = excMsg.IndexOf("\".", first_quote_pos1 + 1);
                if (first_quote_pos1 == -1 || second_quote_pos1 == -1)
                {
                    VDB.SetLastException(ex);
                    return;
                }
                string consttraint_name = excMsg.Substring(first_quote_pos1 + 1, second_quote_pos1 - first_quote_pos1 - 1);
                // The constraint definition is read from the sys.check_constraints catalog. The
                // original exception is stored for later retrieval either way.
                MyDataTable mdt = SQLExec("select definition from sys.check_constraints where name='" + Escape(consttraint_name) + "'");
                VDB.SetLastException(ex);
                if (mdt != null && mdt.Rows.Count > 0)
                {
                    string constrint_definition = ((mdt.GC(0, 0))).ToString();
                    StringCollection names_of_parameters_in_constraint = new StringCollection();
                    int right_bracket_pos = 0;
                    // Collects every bracketed name and removes each one from the text, so the
                    // next search finds the next name. For example, "([a]>(0) AND [b]<[a])" gives
                    // a, b, a.
                    int left_bracket_pos = constrint_definition.IndexOf("[");
                    while (left_bracket_pos != -1)
                    {
                        right_bracket_pos = constrint_definition.IndexOf("]", left_bracket_pos);
                        string bad_field_in_constraint_name = constrint_definition.Substring(left_bracket_pos + 1, right_bracket_pos - left_bracket_pos - 1);
                        constrint_definition = constrint_definition.Remove(left_bracket_pos, right_bracket_pos - left_bracket_pos + 1);
                        left_bracket_pos = constrint_definition.IndexOf("[");
                        names_of_parameters_in_constraint.Add(bad_field_in_constraint_name);
                    }
                    if (names_of_parameters_in_constraint.Count > 0)
                    {
                        foreach (string field_in_constraint in names_of_parameters_in_constraint)
                        {
                            if (editor.RECI.MyControls[field_in_constraint] != null)
                            {
                                RowEdit re = editor.RECI.MyControls[field_in_constraint] as RowEdit;
                                // A field inside a union marks every row of that union, because
                                // the members share one line.
                                if (string.IsNullOrEmpty(re.SrcVal.UnionName))
                                {
                                    re.FieldCaption.BackColor = FieldCheckConstraintErrorColor;
                                    re.OnValueChanged += FieldChangeHandler;
                                }
                                else
                                {
                                    foreach (RowEdit row in editor.RECI.ControlCollect)
                                    {
                                        if(row.SrcVal.UnionName==re.SrcVal.UnionName)
                                        {
                                            row.FieldCaption.BackColor = FieldCheckConstraintErrorColor;
                                            row.OnValueChanged += FieldChangeHandler;
                                        }
                                    }
                                }
                                   
                                
                            }

                        }
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Created once, on first use, so every += and -= in this class refers to the same delegate
        /// instance.
        /// </summary>
        private EventHandler FieldChangeHandler;

        /// <summary>
        /// Marks a field's caption from any thread, because calls from other threads are marshalled
        /// to the UI thread with Invoke. Names without a control are ignored.
        /// </summary>
        public void MarkFieldBadValue(string FieldName, Color color)
        {
            if (FieldChangeHandler == null)
                FieldChangeHandler = new EventHandler(FireAddNew_OnValueChanged);
            if (this.InvokeRequired)
            {
                this.Invoke(new SimpleTemplateDouble<string, Color>(this.MarkFieldBadValue), new object[] { FieldName, color });
                return;
            }
            if (RECI.MyControls[FieldName] != null)
            {
                (RECI.MyControls[FieldName] as RowEdit).MarkBadValue(color);
                (RECI.MyControls[FieldName] as RowEdit).OnValueChanged += FieldChangeHandler;
            }
        }

        /// <summary>
        /// Runs on the first change of a marked field. It detaches only from the sender, then
        /// clears every caption that still has one of the two error colours.
        /// </summary>
        private void FireAddNew_OnValueChanged(object sender, EventArgs e)
        {
            (sender as RowEdit).OnValueChanged -= FieldChangeHandler;
            foreach (RowEdit re in RECI.ControlCollect)
            {
                if (re.FieldCaption.BackColor == FieldCheckConstraintErrorColor || re.FieldCaption.BackColor == FieldMissingErrorColor)
                    re.UnMarkBadValue();

            }
        }
        #endregion
        #region Public Members

        /// <summary>
        /// Запись о сохранении в журнал (_Journal) с ключевыми полями записи. Как в LogSystem.AddRec,
        /// ошибка журнала (уже записанная в лог) не отменяет сохранения.
        /// </summary>
        private string JournalSave(LogAboutEditing editType, Hashtable ht)
        {
            // Exceptions of the caught type give a null journal id, so the save is not reported as
            // failed. Any other exception propagates to Apl's caller.
            try
            {
                // The record id is s_last_id, which holds the key from the insert or the id last
                // loaded by LoadValsByID.
                return LogSystem.AddRec(editType, RECI.EditAliase, s_last_id, RECI.CurrentSessionID, LogSystem.EncodeKeyValuesForLogStore(RECI.EditAliase, ht));
            }
            catch (Torsalin.Exceptions.TorsalinException)
            {
                return null;
            }
        }

        /// <summary>
        /// Получить ID последней добавленной записи
        /// </summary>
        /// <returns>значение последнего добавленного ключевого поля</returns>
        public string getLastInsertId()
        {
            // Null until an insert with a key value, a load or setLastID. A failed insert resets
            // it to null.
            return s_last_id;
        }

        /// <summary>
        /// Lets the caller set the current record id directly, for example after loading it
        /// elsewhere.
        /// </summary>
        public void setLastID(string id)
        {
            s_last_id = id;
        }

        /// <summary>
        /// Очищает коллекцию параметров, используемых "под капотом" редактора
        /// </summary>
        public void Clear()
        {
            // Empties only the value collection. The controls, the name map and the pages stay as
            // they are.
            RECI.MyVals.Clear();
        }
        public void ClearAutoSetMarks()
        {
            // Clears the auto-set mark on every row in the card.
            foreach (RowEdit TemplVar in RECI.ControlCollect)
                TemplVar.UnMarkAutoSet();
        }
        #endregion
        #region DisposeBlock
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose, not from the
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // the field controls are disposed with the editor, not from its finalizer's thread
            if (disposing && RECI != null && RECI.ControlCollect != null)
                foreach (RowEdit TemplVar in RECI.ControlCollect)
                    TemplVar.Dispose();

            // The base class releases its own resources after the field controls.
            base.Dispose(disposing);
        }
        #endregion
        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RowEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSizeMode = AutoSizeMode.GrowOnly;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.MinimumSize = new Size(0, 0);
            this.Name = "RowEditor";
            this.Size = new System.Drawing.Size(0, 1);
            this.ResumeLayout(false);

            this.LabelWidth = 240;
            this.ControlWidth = 200;
        }

        #endregion
    }
}
