/*
 * Provides a date-and-time field for a row editor. Values come in through SetValue as a concrete
 * date, as a relative expression such as "-1D H", or in View state as a stored token. They go out
 * through GetValue as null, a token or the full DateTime. The private _IsClear flag decides
 * whether the field has a value at all: ClearRecord, Delete and hiding the time editor set it,
 * while opening the picker, a menu item, showing the time editor or a successful SetValue clear
 * it. Leaving the field or closing the picker passes the field name to
 * RowEditDateBox.DoReDependCombos, which re-queries the combos that depend on it.
 */
namespace Common
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Common;
    using DataBaseSQLite;
    using Interfaces;
    using static Interfaces.CommonEnums;

    /// <summary>
    /// Date-and-time row editor. It follows the same clear and relative-value rules as the
    /// date-only editor, plus the "H" term and the "…Begin" tokens, and it keeps the time of day.
    /// </summary>
    public class RowEditDateTimeBox : RowEdit
    {
        public override event EventHandler OnValueChanged;
        /// <summary>
        /// Passes on the inner time editor's LostFocus with this control as the sender, so
        /// subscribers see the row editor and not its child.
        /// </summary>
        public override event EventHandler LostFocus;


        /// <summary>
        /// Exposes the cleared flag to callers; while it is true, GetValue returns null whatever
        /// the picker shows.
        /// </summary>
        public bool IsClear
        {
            get { return _IsClear; }
        }
        
        public RowEditDateTimeBox(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {
            InitializeComponent();
            this.isClearedField = true;
            _IsClear = true;
            // One shared popup menu goes on the time editor, the caption and the white panel, so a
            // right-click there offers the clear and relative-date items.
            DTPicker.timeEditBox.timeEdit1.ContextMenu = this.getPoupUp();
            FieldCaption.ContextMenu = this.getPoupUp();
            
            DTPicker.OnPoupup += new EventHandler(DTPicker_OnPoupup);
            WhitePnl.ContextMenu = this.getPoupUp();
            DTPicker.timeEditBox.timeEdit1.OnClearStatusChanged += new EventArgFlagDelegate(timeEditBox_OnClearStatusChanged);
            DTPicker.timeEditBox.timeEdit1.KeyUp +=new KeyEventHandler(timeEdit1_KeyUp);
            DTPicker.OnDePoupup += new EventHandler(DTPicker_OnDePoupup);
            // Leave is wired here and not in InitializeComponent, so DTPicker_Leave runs once per
            // exit from the picker.
            DTPicker.Leave += new EventHandler(DTPicker_Leave);
            // Starts from the current moment, so opening the picker on a cleared field lands on
            // now and not on the fixed designer date.
            DTPicker.DateValue = DateTime.Now;
            DTPicker.DateValueChanged += new EventHandler(DTPicker_DateValueChanged);
            // Feeds the LostFocus event declared above.
            DTPicker.timeEditBox.timeEdit1.LostFocus += new EventHandler(timeEdit1_LostFocus);
            // The relative-date items exist only in View state, the only state where SetValue and
            // GetValue exchange the tokens.
            if (RECIe.EditState == RowEditorState.View)
            {
                MenuItem mnuCurrentDate = new MenuItem("Всегда использовать текущую дату и время");
                mnuCurrentDate.Tag = SpecialStringDateEnum.Today;
                this.SysPoupUp.MenuItems.Add(mnuCurrentDate);
                mnuCurrentDate.Click += new System.EventHandler(mnuSetCurrentDate_Click);
                mnuCurrentDate = new MenuItem("Всегда использовать предыдущую дату и время");
                mnuCurrentDate.Tag = SpecialStringDateEnum.DayBefore;
                this.SysPoupUp.MenuItems.Add(mnuCurrentDate);
                mnuCurrentDate.Click += new System.EventHandler(mnuSetCurrentDate_Click);
            }
        }

        /// <summary>
        /// Read-only is shown by hiding the picker and laying a borderless read-only TextBox over
        /// it; the TextBox is kept in DTPicker.Tag so the false branch can find and dispose it.
        /// </summary>
        public override bool ReadOnly
        {
            get { return !DTPicker.Visible; }
            set
            {
                if (value)
                {
                    TextBox tb = new TextBox();
                    DTPicker.Tag = tb;
                    Point p = new Point(DTPicker.Location.X, DTPicker.Location.Y);
                    p.Offset(tb.Margin.Left, this.Height - DTPicker.Height);
                    tb.Location = p;
                    tb.Size = DTPicker.Size;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    DTPicker.Visible = false;
                    tb.ReadOnly = true;
                    // Copies the picker's displayed text, so the time portion stays visible in
                    // read-only mode.
                    tb.Text = DTPicker.Text;
                    tb.Parent = DTPicker.Parent;
                    // Only the TextBox and MainPanel take the disabled color; WhitePnl keeps its
                    // own background.
                    tb.BackColor = this.MainPanel.BackColor = Common.Properties.Settings.Default.ColorDisabledRowEdit;
                    tb.BorderStyle = BorderStyle.None;
                }
                else
                {
                    // If Tag holds no TextBox, setting false leaves the picker's visibility as it
                    // is.
                    TextBox t = DTPicker.Tag as TextBox;
                    if (t != null)
                    {
                        t.Hide();
                        t.Dispose();
                        DTPicker.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Each menu item's Tag holds its SpecialStringDateEnum, so one handler serves both items;
        /// HasChanged is not touched here.
        /// </summary>
        void mnuSetCurrentDate_Click(object sender, EventArgs e)
        {
            DTPicker.timeEditBox.timeEdit1.Visible = true;
            DTPicker.timeEditBox.timeEdit1.SpecialStringDate = (SpecialStringDateEnum)((MenuItem)sender).Tag;
            _IsClear = false;
        }

        void timeEdit1_LostFocus(object sender, EventArgs e)
        {
            if (LostFocus != null)
                LostFocus(this, e);
        }

        void timeEdit1_KeyUp(object sender, KeyEventArgs e)
        {
            // Delete - очистка поля
            if (e.KeyCode == Keys.Delete)
            {
                ClearWithDialog();
            }
            // Any key released in the time editor marks the field as changed, including navigation
            // keys.
            this.HasChanged = true;
        }

        /// <summary>
        /// Raised when the time editor is shown or hidden. Showing it fills the field with now and,
        /// if WithPopup is set, opens the calendar; hiding it marks the field cleared.
        /// </summary>
        void timeEditBox_OnClearStatusChanged(bool WithPopup)
        {
            if (DTPicker.timeEditBox.timeEdit1.Visible)
            {
                _IsClear = false;
                DateTime d = DateTime.Now;
                DTPicker.DateValue = d;
                // The date setter alone does not carry the time in this editor, so hours and
                // minutes are pushed separately. This pattern repeats wherever a value is
                // assigned.
                DTPicker.TimeValue.Hours.Value = d.Hour;
                DTPicker.TimeValue.Mins.Value = d.Minute;
                if (WithPopup) DTPicker.DoPoupUp();
            }
            else
                _IsClear = true;
        }
        void DTPicker_OnPoupup(object sender, EventArgs e)
        {
            if (_IsClear)
            {
                DateTime dd = DateTime.Now;
                DTPicker.DateValue = dd;
                DTPicker.TimeValue.Hours.Value = dd.Hour;
                DTPicker.TimeValue.Mins.Value = dd.Minute;
            }
            HasChanged = true;
            _IsClear = false;
            DTPicker.timeEditBox.timeEdit1.Visible = true;
            // Unlike the date-only editor, opening the picker here raises OnValueChanged.
            if (OnValueChanged != null)
                OnValueChanged(this, null);
        }
        /// <summary>
        /// Raises OnValueChanged before the combos are re-queried, so subscribers act before
        /// dependent lists change.
        /// </summary>
        private void DTPicker_Leave(object sender, EventArgs e)
        {
            if (OnValueChanged != null)
                OnValueChanged(this, null);
            RowEditDateBox.DoReDependCombos(RECIe, this.Name);
        }
        public override void SetTabIndex(int NewTabIndex)
        {
            base.SetTabIndex(NewTabIndex);
            DTPicker.TabIndex = NewTabIndex;
        }
        /// <summary>
        /// Hiding the time editor together with setting _IsClear keeps the display and GetValue in
        /// step: both show an empty field.
        /// </summary>
        public override void ClearRecord()
        {
            base.ClearRecord();
            _IsClear = true;
            DTPicker.timeEditBox.timeEdit1.Visible = false;
        }
        /// <summary>
        /// Only vVal[0] is read. An empty string or null clears the field, and the clear is not
        /// counted as a change.
        /// </summary>
        public override void SetValue(object[] vVal)
        {


            if ((Convert.ToString(vVal[0]) == "") || (vVal[0] == null))
            {
                this.ClearRecord();
                this.HasChanged = false;
                return;
            }

            // Relative terms are counted from the moment of the call, so the same expression gives
            // different results at different times.
            DateTime Val = DateTime.Now;


            // In View state four tokens are recognised. The " H" suffix selects the start-of-day
            // variants.
            if (RECIe.EditState == RowEditorState.View)
            {
                switch (vVal[0].ToString())
                {
                    case "-0D":
                        DTPicker.GeneralValue = SpecialStringDateEnum.Today;
                        _IsClear = false;
                        break;
                    case "-0D H":
                        DTPicker.GeneralValue = SpecialStringDateEnum.TodayBegin;
                        _IsClear = false;
                        break;
                    case "-1D":
                        DTPicker.GeneralValue = SpecialStringDateEnum.DayBefore;
                        _IsClear = false;
                        break;
                    case "-1D H":
                        DTPicker.GeneralValue = SpecialStringDateEnum.DayBeforeBegin;
                        _IsClear = false;
                        break;
                    default:
                        // Any other text in View state goes to SetValue(object), which takes a
                        // DateTime or text that DateTime.TryParse accepts; if both fail, the field
                        // keeps its previous state.
                        this.SetValue(vVal[0]);
                        break;
                }
            }
            else
            {

                // 'h' is also checked here, so a bare "H" or "3h" goes through relative mode and
                // not through Convert.ToDateTime.
                if ((vVal[0].ToString().ToLower().IndexOf('h') == -1) &&
                    (vVal[0].ToString().ToLower().IndexOf('d') == -1) &&
                    (vVal[0].ToString().ToLower().IndexOf('m') == -1) &&
                    (vVal[0].ToString().ToLower().IndexOf('y') == -1))
                {
                    // Режим повседневный
                    _IsClear = false;
                    DTPicker.timeEditBox.timeEdit1.Visible = true;
                    // Text here has no h, d, m or y letter, so it must be a plain date or time
                    // that Convert.ToDateTime can read; otherwise it throws.
                    DateTime nDt = Convert.ToDateTime(vVal[0]);
                    DTPicker.DateValue = nDt;
                    Val = nDt;
                }
                else
                {
                    // Режим особый
                    string[] dates = vVal[0].ToString().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (dates.Length != 0)
                    {
                        for (int i = 0; i < dates.Length; i++)
                        {
                            string value = dates[i];
                            // The last character picks the unit, and everything before it is
                            // parsed as a signed integer. For example, at 15.05 10:30, "-1M 2D"
                            // gives 15.04 10:30 and then 17.04 10:30. Tokens ending in any other
                            // character are skipped.
                            switch (value[value.Length - 1])
                            {
                                case 'Y':
                                case 'y':
                                    Val = Val.AddYears(int.Parse(value.Substring(0, value.Length - 1)));
                                    break;
                                case 'M':
                                case 'm':
                                    Val = Val.AddMonths(int.Parse(value.Substring(0, value.Length - 1)));
                                    break;
                                case 'D':
                                case 'd':
                                    Val = Val.AddDays(int.Parse(value.Substring(0, value.Length - 1)));
                                    break;
                                case 'H':
                                case 'h':
                                    // A lone "H" truncates to midnight at that point in the
                                    // sequence. For example, "-1D H" gives yesterday at 00:00,
                                    // while "H -1D" gives midnight then subtracts a day, which is
                                    // the same date. "5H" adds five hours.
                                    if (value.Length == 1)
                                        Val = Convert.ToDateTime(Val.ToString("dd.MM.yyyy") + " 00:00:00");
                                    else
                                        Val = Val.AddHours(int.Parse(value.Substring(0, value.Length - 1)));
                                    break;
                            }
                        }
                    }
                }

                // Both the plain-date and relative branches end here, so in either case the picker
                // gets the date, the hour and the minute of Val; seconds are not pushed.
                _IsClear = false;
                DTPicker.DateValue = Val;
                DTPicker.TimeValue.Hours.Value = Val.Hour;
                DTPicker.TimeValue.Mins.Value = Val.Minute;
                // In a new record, a value filled from a default is highlighted yellow as auto-set
                // until DTPicker_DateValueChanged resets it.
                if (RECIe.EditState == RowEditorState.New)
                    this.MarkAutoSet();
            }

            // Reached after View tokens as well, so any value loaded through SetValue counts as
            // unchanged.
            this.HasChanged = false;
        }
        public override object GetValue()
        {
            if (_IsClear)
                return null;
            // A SpecialStringDateEnum value other than the four handled falls through to the plain
            // DateValue.
            if (DTPicker.GeneralValue is SpecialStringDateEnum)
            {
                switch ((SpecialStringDateEnum)DTPicker.GeneralValue)
                {
                    case SpecialStringDateEnum.Today: return "-0D";
                    case SpecialStringDateEnum.TodayBegin: return "-0D H";
                    case SpecialStringDateEnum.DayBefore: return "-1D";
                    case SpecialStringDateEnum.DayBeforeBegin: return "-1D H";
                }
            }

            // Unlike the date-only editor, the full DateTime is returned, time included.
            return DTPicker.DateValue;
        }
        /// <summary>
        /// A DateTime goes in with its hour and minute pushed separately. Only this branch
        /// refreshes the dependent combos.
        /// </summary>
        public override bool SetValue(object obj)
        {
            if (obj is DateTime)
            {
                DTPicker.DateValue = (DateTime)obj;
                DTPicker.TimeValue.Hours.Value = ((DateTime)obj).Hour;
                DTPicker.TimeValue.Mins.Value = ((DateTime)obj).Minute;
                this.HasChanged = false;
                _IsClear = false;
                DTPicker.timeEditBox.timeEdit1.Visible = true;
                RowEditDateBox.DoReDependCombos(RECIe, this.Name);
                return true;
            }
            DateTime d;
            // Falls back to parsing the object's text. Unlike the DateTime branch, this path does
            // not refresh the dependent combos.
            if ((obj!=null) && (DateTime.TryParse(obj.ToString(),out d)))
            {
                DTPicker.DateValue = d;
                DTPicker.TimeValue.Hours.Value = d.Hour;
                DTPicker.TimeValue.Mins.Value = d.Minute;
                this.HasChanged = false;
                _IsClear = false;
                DTPicker.timeEditBox.timeEdit1.Visible = true;
                return true;
            }
            // On false nothing is changed, including _IsClear and HasChanged.
            return false;
        }

        private void DTPicker_DateValueChanged(object sender, EventArgs e)
        {
            // Any change of value removes the yellow auto-fill highlight.
            DTPicker.BackColor = Color.White;
            if (OnValueChanged != null)
                OnValueChanged(this, null);
        }

        /// <summary>
        /// Closing the picker resets the highlight and re-queries the dependent combos.
        /// OnValueChanged is left to DTPicker_DateValueChanged and DTPicker_Leave.
        /// </summary>
        private void DTPicker_OnDePoupup(object sender, EventArgs e)
        {
            DTPicker.BackColor = Color.White;
            RowEditDateBox.DoReDependCombos(RECIe, this.Name);
        }

        /// <summary>
        /// Colors the picker and sets its tooltip, so a caller can mark an auto-filled value in its
        /// own way.
        /// </summary>
        public override void MarkAutoSet(Color color, string toolTipText)
        {
            DTPicker.BackColor = color;
            this.toolTip.SetToolTip(DTPicker, toolTipText);
        }
        public override void MarkAutoSet()
        {
            DTPicker.BackColor = Color.Yellow;
        }
        public override void UnMarkAutoSet()
        {
            DTPicker.BackColor = Color.White;
        }

        #region ===============  VISUAL COMPONENT DESIGN ====================

        /// <summary>
        /// True means the field holds no value. Set in the constructor and by ClearRecord or hiding
        /// the time editor; reset by every path that stores a value.
        /// </summary>
        private bool _IsClear;
        private IContainer components;
        private Panel WhitePnl;
        private ExtDataTimeBox DTPicker;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the caption at the left and the white panel with the picker filling the rest.
        /// TimeType DateTime makes the picker edit hours and minutes as well as the date.
        /// </summary>
        private void InitializeComponent()
        {
            this.WhitePnl = new System.Windows.Forms.Panel();
            this.DTPicker = new Common.ExtDataTimeBox(false);
            this.MainPanel.SuspendLayout();
            this.WhitePnl.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.Controls.Add(this.WhitePnl);
            this.MainPanel.Size = new System.Drawing.Size(362, 24);
            this.MainPanel.Controls.SetChildIndex(this.bBottomBorder, 0);
            this.MainPanel.Controls.SetChildIndex(this.FieldCaption, 0);
            this.MainPanel.Controls.SetChildIndex(this.WhitePnl, 0);
            // 
            // FieldCaption
            // 
            this.FieldCaption.Location = new System.Drawing.Point(0, 0);
            this.FieldCaption.Size = new System.Drawing.Size(148, 22);
            // 
            // bBottomBorder
            // 
            this.bBottomBorder.Location = new System.Drawing.Point(0, 22);
            this.bBottomBorder.Size = new System.Drawing.Size(362, 2);
            // 
            // WhitePnl
            // 
            this.WhitePnl.BackColor = System.Drawing.Color.White;
            this.WhitePnl.Controls.Add(this.DTPicker);
            this.WhitePnl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WhitePnl.Location = new System.Drawing.Point(148, 0);
            this.WhitePnl.Name = "WhitePnl";
            this.WhitePnl.Size = new System.Drawing.Size(214, 22);
            this.WhitePnl.TabIndex = 6;
            this.WhitePnl.TabStop = true;
            // 
            // DTPicker
            // 
            this.DTPicker.DateValue = new System.DateTime(2007, 3, 10, 0, 0, 0, 0);
            this.DTPicker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DTPicker.Location = new System.Drawing.Point(0, 0);
            this.DTPicker.MaxHoursValue = 23;
            this.DTPicker.Name = "DTPicker";
            this.DTPicker.Size = new System.Drawing.Size(214, 22);
            this.DTPicker.TabIndex = 0;
            this.DTPicker.TimeType = Common.TimeEditType.DateTime;
            // 
            // RowEditDateTimeBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.isClearedField = true;
            this.Name = "RowEditDateTimeBox";
            this.Size = new System.Drawing.Size(362, 24);
            this.MainPanel.ResumeLayout(false);
            this.WhitePnl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
