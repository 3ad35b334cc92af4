/*
 * A date-field row editor wraps an ExtDataTimeBox picker and uses the _IsClear flag to record
 * whether the field holds a value. SetValue(object[]) turns a stored value into picker state: an
 * empty value clears the field, and a plain date is shown as given. In View state it also accepts
 * "-0D"/"-1D" tokens; in other states it accepts space-separated offsets counted from now.
 * GetValue reverses this, giving null, a token or a date without its time part. Picker events
 * raise OnValueChanged and call DoReDependCombos, which reloads the combo boxes that depend on
 * this field. ReadOnly swaps the picker for a borderless read-only TextBox.
 */
namespace Common
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DataBaseSQLite;
    using Interfaces;
    using static Interfaces.CommonEnums;

    public class RowEditDateBox : RowEdit
    {
        /// <summary>
        /// Raised when the time edit reports a new date, when the picker loses focus and when its
        /// popup closes; on the time-edit path the event args are null.
        /// </summary>
        public override event EventHandler OnValueChanged;

        public RowEditDateBox(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {
            // Must run before the lines below, which reach DTPicker and its nested time edit that
            // InitializeComponent creates; the field then starts cleared even though the picker is
            // given a date.
            InitializeComponent();
            this.isClearedField = true;
            _IsClear = true;
            DTPicker.timeEditBox.timeEdit1.ContextMenu = this.getPoupUp();
            FieldCaption.ContextMenu = this.getPoupUp();
            DTPicker.timeEditBox.ContextMenu = this.getPoupUp();

            DTPicker.OnPoupup += new EventHandler(DTPicker_OnPoupup);
            DTPicker.OnDePoupup += new EventHandler(DTPicker_OnDePoupup);
            DTPicker.timeEditBox.timeEdit1.OnTheDateTimeChanged += new DateChangedDelegate(timeEdit1_OnTheDateTimeChanged);
            DTPicker.timeEditBox.timeEdit1.OnClearStatusChanged += new EventArgFlagDelegate(timeEditBox_OnClearStatusChanged);
            DTPicker.timeEditBox.timeEdit1.KeyUp += new KeyEventHandler(timeEdit1_KeyUp);
            // Assigned before DateValueChanged is subscribed, so this initial date does not run
            // DTPicker_DateValueChanged.
            DTPicker.DateValue = DateTime.Now;
            DTPicker.DateValueChanged += new EventHandler(DTPicker_DateValueChanged);
            // The relative-date items are added only in View state. There SetValue and GetValue
            // also exchange the "-0D"/"-1D" tokens.
            if (RECIe.EditState == RowEditorState.View)
            {
                MenuItem mnuCurrentDate = new MenuItem("Всегда использовать текущую дату");
                // The Tag carries the enum that mnuSetCurrentDate_Click reads back by casting the
                // sender.
                mnuCurrentDate.Tag = SpecialStringDateEnum.Today;
                this.SysPoupUp.MenuItems.Add(mnuCurrentDate);
                mnuCurrentDate.Click += new System.EventHandler(mnuSetCurrentDate_Click);
                mnuCurrentDate = new MenuItem("Всегда использовать предыдущий день");
                mnuCurrentDate.Tag = SpecialStringDateEnum.DayBefore;
                this.SysPoupUp.MenuItems.Add(mnuCurrentDate);
                mnuCurrentDate.Click += new System.EventHandler(mnuSetCurrentDate_Click);
            }
        }

        void timeEdit1_OnTheDateTimeChanged(object Sender, DateTime newDate)
        {
            // Listeners are notified before HasChanged is set, so they still see its previous
            // value.
            if (OnValueChanged != null)
                OnValueChanged(this, null);
            this.HasChanged = true;
        }

        public override bool ReadOnly 
        {
            // Read-only state is derived only from whether the picker is visible.
            get { return !DTPicker.Visible; }
            set
            {
                if (value)
                {
                    TextBox tb = new TextBox();
                    // The replacement TextBox is kept in DTPicker.Tag so the false branch can find
                    // and dispose it.
                    DTPicker.Tag = tb;
                    Point p = new Point(DTPicker.Location.X, DTPicker.Location.Y);
                    // Shifts the box right by its own left margin and down by the height
                    // difference; with the designer sizes 24 and 22 it sits 2 pixels below the
                    // picker.
                    p.Offset(tb.Margin.Left, this.Height - DTPicker.Height);
                    tb.Location = p;
                    tb.Size = DTPicker.Size;
                    tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    DTPicker.Visible = false;
                    tb.ReadOnly = true;
                    // Only the date part of the picker's value is shown; the time is dropped.
                    tb.Text = (DTPicker as ExtDataTimeBox).DateValue.ToString("dd.MM.yyyy");
                    tb.Parent = DTPicker.Parent;
                    this.MainPanel.BackColor = Common.Properties.Settings.Default.ColorDisabledRowEdit;
                    tb.BorderStyle = BorderStyle.None;
                    this.WhitePnl.BackColor = tb.BackColor = this.MainPanel.BackColor;
                }
                else
                {
                    TextBox t = DTPicker.Tag as TextBox;
                    // With no stored TextBox the picker is left as it is.
                    if (t != null)
                    {
                        t.Hide();
                        t.Dispose();
                        DTPicker.Visible = true;
                    }
                }
            }
        }

        void mnuSetCurrentDate_Click(object sender, EventArgs e)
        {
            // Showing the time edit and clearing _IsClear mark the field as holding a value; the
            // special date comes from the clicked item's Tag.
            DTPicker.timeEditBox.timeEdit1.Visible = true;
            DTPicker.timeEditBox.timeEdit1.SpecialStringDate = (SpecialStringDateEnum)((MenuItem)sender).Tag;
            _IsClear = false;
        }

        void timeEdit1_KeyUp(object sender, KeyEventArgs e)
        {
            // Delete - очистка поля
            if (e.KeyCode == Keys.Delete)
            {
                ClearWithDialog();
            }
        }

        void timeEditBox_OnClearStatusChanged(bool WithPopup)
        {
            // A visible time edit means the field has just become non-empty, so it is seeded with
            // the current date and optionally opens the popup; otherwise the field counts as
            // cleared.
            if (DTPicker.timeEditBox.timeEdit1.Visible)
            {
                _IsClear = false;
                DateTime d = DateTime.Now;
                DTPicker.DateValue = d;
                if (WithPopup) DTPicker.DoPoupUp();
            }
            else
                _IsClear = true;
        }
        void DTPicker_OnPoupup(object sender, EventArgs e)
        {
            // Opening the popup on a cleared field starts it at the current date; an existing date
            // is kept.
            if (_IsClear)
            {
                DateTime dd = DateTime.Now;
                DTPicker.DateValue = dd;
            }
            HasChanged = true;
            _IsClear = false;
            DTPicker.timeEditBox.timeEdit1.Visible = true;
        }
        public override void SetTabIndex(int NewTabIndex)
        {
            base.SetTabIndex(NewTabIndex);
            DTPicker.TabIndex = NewTabIndex;
        }
        public override void ClearRecord()
        {
            base.ClearRecord();
            // With _IsClear set, GetValue returns null until a new value is set.
            _IsClear = true;
            DTPicker.timeEditBox.timeEdit1.Visible = false;
        }

        public override void SetValue(object[] vVal)
        {

            // Convert.ToString returns an empty string for null, so a null value is caught by the
            // first test as well.
            if ((Convert.ToString(vVal[0]) == "") || (vVal[0] == null))
            {
                this.ClearRecord();
                // Loading an empty value does not count as an edit.
                this.HasChanged = false;
                return;
            }

            // Relative offsets below are added to this starting point, so the time of day from now
            // is kept until GetValue strips it.
            DateTime Val = DateTime.Now;


            // In View state only the tokens "-0D" and "-1D" are recognised. Any other value goes to
            // SetValue(object), which takes a DateTime.
            if (RECIe.EditState == RowEditorState.View)
            {
                switch (vVal[0].ToString())
                {
                    case "-0D":
                        DTPicker.GeneralValue = SpecialStringDateEnum.Today;
                        _IsClear = false;
                        break;
                    case "-1D":
                        DTPicker.GeneralValue = SpecialStringDateEnum.DayBefore;
                        _IsClear = false;
                        break;
                    default:
                        this.SetValue(vVal[0]);
                        break;
                }
            }
            else
            {
                // A value without any d, m or y letter, in either case, is treated as a plain
                // date; Convert.ToDateTime throws if it cannot be parsed.
                if ((vVal[0].ToString().ToLower().IndexOf('d') == -1) &&
                    (vVal[0].ToString().ToLower().IndexOf('m') == -1) &&
                    (vVal[0].ToString().ToLower().IndexOf('y') == -1))
                {
                    // Режим повседневный
                    _IsClear = false;
                    DTPicker.timeEditBox.timeEdit1.Visible = true;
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
                            }
                        }
                    }
                }
                // Both branches end here; in New state the picker is highlighted yellow to show
                // the value was filled in without user input.
                _IsClear = false;
                DTPicker.DateValue = Val;
                if (RECIe.EditState == RowEditorState.New)
                    this.MarkAutoSet();
            }

            // Resetting HasChanged means a loaded value is not treated as a user edit.
            this.HasChanged = false;
        }

        public override bool SetValue(object obj)
        {
            // Any non-DateTime returns false and changes nothing; in View state this is where
            // unrecognised strings end up.
            if (obj is DateTime)
            {
                DTPicker.DateValue = (DateTime)obj;
                this.HasChanged = false;
                _IsClear = false;
                DTPicker.timeEditBox.timeEdit1.Visible = true;
                // Dependent combo boxes are refreshed because their queries may use this date.
                RowEditDateBox.DoReDependCombos(RECIe, this.Name);
                return true;
            }
            return false;
        }
        public override object GetValue()
        {
            // Order matters: a cleared field wins over a special date, which wins over the plain
            // date.
            if (_IsClear)
                return null;
            if (DTPicker.GeneralValue is SpecialStringDateEnum)
            {
                switch ((SpecialStringDateEnum)DTPicker.GeneralValue)
                {
                    case SpecialStringDateEnum.Today: return "-0D";
                    case SpecialStringDateEnum.DayBefore: return "-1D";
                }
            }
            object dd= DTPicker.GeneralValue;
            if (dd is DateTime) 
            {
                DateTime dt = (DateTime)dd;
                // Subtracting TimeOfDay gives midnight of the same day, e.g. 14:30 becomes 00:00;
                // any other type of value is returned unchanged.
                return dt.Subtract(dt.TimeOfDay);
            }
            else
                return dd;
        }

        private void RowEditDateBox_Load(object sender, EventArgs e)
        {

        }

        private void DTPicker_CloseUp(object sender, EventArgs e) 
        {
        }

        private void DTPicker_Leave(object sender, EventArgs e)
        {
            // Leaving the picker notifies listeners, reloads dependent combos and raises the
            // property-changed notification.
            if (OnValueChanged != null)
                OnValueChanged(this, e);
            RowEditDateBox.DoReDependCombos(RECIe, this.Name);
            RaiseProperyChanged();
        }

        private void DTPicker_OnDePoupup(object sender, EventArgs e)
        {
            if (OnValueChanged != null)
                OnValueChanged(this, e);
            RowEditDateBox.DoReDependCombos(RECIe, this.Name);
            RaiseProperyChanged();
            // Resetting to white removes the yellow auto-set highlight.
            DTPicker.BackColor = Color.White;
        }

        private void DTPicker_DateValueChanged(object sender, EventArgs e)
        {
            // Any date change drops the auto-set highlight.
            DTPicker.BackColor = Color.White;
        }

        public override void MarkAutoSet(Color color, string toolTipText)
        {
            // Unlike the overload below, this takes the colour from the caller and also sets a
            // tooltip.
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

        /// <summary>
        /// Зависимость элементов управления выбора значения справочника друг от друга
        /// </summary>
        internal static void DoReDependCombos(RowEditorCommonInfo RECIe,string Name)
        {
            // A combo box depends on this field when any of its DependNames entries, split on
            // VCB.sSeparator and trimmed, equals Name; the first match ends both loops.
            foreach (RowEdit ret in RECIe.ControlCollect)
            {
                if (ret is RowEditComboBox)
                {
                    RowEditComboBox rec = ret as RowEditComboBox;
                    bool r = false;
                    if (rec.DependNames != null)
                        foreach (string s in rec.DependNames)
                        {
                            foreach (string ss in s.Split(VCB.sSeparator))
                            {
                                if (ss.Trim() == Name)
                                {
                                    r = true;
                                    break;
                                }
                            }
                            if (r)
                                break;
                        }

                    if (r)
                    {
                        // DoReDepend may rewrite the query through ref; the current selection is
                        // saved first because replacing DataSource loses it.
                        string q = rec.MyQueryStrign;
                        object sel = rec.MyComboBox.SelectedValue;
                        if (rec.DoReDepend(ref q, rec.DependNames))
                        {
                            MyDataTable ds = null;
                            rec.MyComboBox.DataSource = ds = VDB.SQLExec(q);
                            rec.MyComboBox.DisplayMember = rec.DiplayColumnName;
                            rec.MyComboBox.ValueMember = rec.MeanColumnName;
                            // A single result row is selected automatically, and in New state
                            // highlighted; otherwise the old selection is restored if there was
                            // one, or the selection is cleared.
                            if ((ds != null) && (ds.Rows.Count == 1))
                            {
                                rec.MyComboBox.SelectedIndex = 0;
                                if (RECIe.EditState == RowEditorState.New)
                                    rec.MarkAutoSet();
                            }
                            else if (sel != null)
                                rec.MyComboBox.SelectedValue = sel;
                            else
                                rec.MyComboBox.SelectedIndex = -1;
                        }
                        else
                        {
                            // When DoReDepend returns false the combo gets an empty table instead
                            // of query results.
                            rec.MyComboBox.DataSource = new MyDataTable();
                            rec.MyComboBox.DisplayMember = rec.DiplayColumnName;
                            rec.MyComboBox.ValueMember = rec.MeanColumnName;
                        }
                        // Runs for every matching combo, whichever branch filled it.
                        rec.DoUpdate(rec);
                    }
                }
            }
        }

        #region ===============  VISUAL COMPONENT DESIGN ====================

        /// <summary>
        /// True while the field has no value; GetValue then returns null.
        /// </summary>
        private bool _IsClear;        
        private IContainer components;
        private Panel WhitePnl;
        private ExtDataTimeBox DTPicker;

        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the base class handles the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// WhitePnl fills MainPanel beside the caption and holds DTPicker docked to fill it; the
        /// date set here is replaced in the constructor.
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
            this.DTPicker.TimeType = Common.TimeEditType.Date;
            this.DTPicker.Leave += new System.EventHandler(this.DTPicker_Leave);
            // 
            // RowEditDateBox
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.isClearedField = true;
            this.Name = "RowEditDateBox";
            this.Size = new System.Drawing.Size(362, 24);
            this.Load += new System.EventHandler(this.RowEditDateBox_Load);
            this.MainPanel.ResumeLayout(false);
            this.WhitePnl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        
        #endregion
    }
}
