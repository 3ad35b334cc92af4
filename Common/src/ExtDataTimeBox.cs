/*
 * A WinForms user control that puts a TimeEditBox for typing a date or time next to a small button
 * that opens a DataTimePoupup calendar. Most properties forward to the inner timeEditBox.
 * DateValue and GeneralValue raise DateValueChanged only when the date really differs. Popup
 * events flow back in: a picked date replaces the date part and keeps the current time of day, and
 * closing the popup restores the earlier edit type if a special string was shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Sets;

namespace Common
{
    public class ExtDataTimeBox : UserControl
    {
        private const string CONST_BROWSABLE_CATEGORY = "ExtDataTimeBox";
        bool _popupBtnVisble = false;
        /// <summary>
        /// Set once by the constructor and passed to every DoPoupup call.
        /// </summary>
        bool _isToBox = false;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel BtnConteiner;
        private Button PoupupBtn;
        private Common.CustomControls.DataTimePoupup dataTimePoupup;
        public TimeEditBox timeEditBox;

        public event EventHandler OnPoupup, OnDePoupup;
        public event EventHandler DateValueChanged;
        public event EventHandler WeShowUserhange;
        
        [Category(CONST_BROWSABLE_CATEGORY), Browsable(true)]
        public int MaxHoursValue
        {
            get
            {
                return timeEditBox.MaxHourValue;
            }
            set
            {
                timeEditBox.MaxHourValue = value;
            }
        }

        [Category(CONST_BROWSABLE_CATEGORY), Browsable(true)]
        public TimeEditType TimeType
        {
            get
            {
                return timeEditBox.TimeType;
            }
            // Exactly one button area is shown: in Time mode the calendar button is hidden and the
            // inner box shows its own container, and any other type does the reverse. A later
            // PopupBtnVisible assignment can override this.
            set
            {
                timeEditBox.TimeType = value;
                if (timeEditBox.TimeType == TimeEditType.Time)
                {
                    BtnConteiner.Visible = false;
                    timeEditBox.BtnConteiner.Visible = true;
                }
                else
                {
                    BtnConteiner.Visible = true;
                    timeEditBox.BtnConteiner.Visible = false;
                }
            }
        }
        
        [Category(CONST_BROWSABLE_CATEGORY), Browsable(true)]
        public TimeStruct TimeValue
        {
            get
            {
                return timeEditBox.TimeValue;
            }
            set
            {
                timeEditBox.TimeValue = value;
            }
        }
        [Category(CONST_BROWSABLE_CATEGORY), Browsable(true)]
        public TimeSpan TimeValueSpan
        {
            get 
            {
                // Seconds are always zero here. For example, Hours 14 and Mins 5 give 14:05:00.
                return new TimeSpan(timeEditBox.TimeValue.Hours.Value, timeEditBox.TimeValue.Mins.Value, 0);
            }
            set 
            {
                // The days part of the span is lost, because TimeSpan.Hours is only the 0–23
                // component. A span of 1.02:30 stores 2 hours and 30 minutes.
                TimeStruct timeValue = new TimeStruct();
                timeValue.Hours = new TimeElement(23);
                timeValue.Mins = new TimeElement(59);
                timeValue.Hours.Value = value.Hours;
                timeValue.Mins.Value = value.Minutes;

                timeEditBox.TimeValue = timeValue;
            }
        }
        
        [Category(CONST_BROWSABLE_CATEGORY), Browsable(true)]
        public DateTime DateValue
        {
            get
            {
                return timeEditBox.DateValue;
            }
            set
            {
                // Comparing first means that assigning the current date raises no
                // DateValueChanged. The event is raised with null args.
                if (timeEditBox.DateValue != value)
                {
                    timeEditBox.DateValue = value;
                    if (this.DateValueChanged != null) DateValueChanged(this, null);
                }
            }
        }

        public override ContextMenu ContextMenu 
        { 
            // Forwarded so that the menu attaches to the inner editor, which covers most of the
            // control's surface.
            get
            {
                return timeEditBox.ContextMenu;
            }
            set
            {
                timeEditBox.ContextMenu = value;
            }
        }

        [Category(CONST_BROWSABLE_CATEGORY), Browsable(true)]
        public object GeneralValue
        {
            get
            {
                // Callers must test the returned type: it is a SpecialStringDateEnum in
                // special-string mode and a DateTime otherwise.
                if (timeEditBox.timeEdit1.TimeType == TimeEditType.SpecialString)
                    return timeEditBox.timeEdit1.SpecialStringDate;
                // The time value is added onto whatever DateValue holds. A midnight date with
                // TimeValue 8:30 gives 08:30 on that date.
                DateTime gvalue = timeEditBox.timeEdit1.DateValue;
                gvalue = gvalue.AddHours(Convert.ToDouble(timeEditBox.timeEdit1.TimeValue.Hours.Value));
                return gvalue.AddMinutes(Convert.ToDouble(timeEditBox.timeEdit1.TimeValue.Mins.Value));
            }
            set
            {
                // Only DateTime and SpecialStringDateEnum are handled. Any other type, including
                // null, is ignored. The special-string branch raises no DateValueChanged.
                if (value is DateTime)
                {
                    if (timeEditBox.DateValue != (DateTime)value)
                    {
                        timeEditBox.DateValue = (DateTime)value;
                        if (this.DateValueChanged != null) DateValueChanged(this, null);
                    }
                }
                else if (value is SpecialStringDateEnum)
                { 
                    timeEditBox.timeEdit1.TimeType = TimeEditType.SpecialString;
                    timeEditBox.timeEdit1.SpecialStringDate = (SpecialStringDateEnum)value;
                }
            }
        }

        [Category(CONST_BROWSABLE_CATEGORY), Browsable(true)]
        public bool PopupBtnVisible
        {
            get
            {
                // Reads the real visibility, so the getter also reflects changes made through
                // TimeType.
                return BtnConteiner.Visible;
            }
            set
            {
                _popupBtnVisble = value;
                BtnConteiner.Visible = _popupBtnVisble;
            }
        }

        public bool IsPopupShowed
        {
            get
            {
                return dataTimePoupup.IsShowed;
            }
        }
        /// <summary>
        /// if True - form's Logick close popup.
        /// </summary>
        public ExtDataTimeBox(bool isToBox = false)
        {
            // The child controls must exist before their events can be subscribed below.
            InitializeComponent();
            _isToBox = isToBox;

            dataTimePoupup.AfterDataSet += new CustomControls.DataTimeDelegate(dataTimePoupup_AfterDataSet);
            dataTimePoupup.OnDayClick += new DateChangedDelegate(dataTimePoupup_OnDayClick); 
            dataTimePoupup.OnDePoupup += new EventHandler(dataTimePoupup_OnDePoupup);
            // This runs before the OnValueChanged subscription further down. Any change
            // notification from this initial value is therefore not relayed as DateValueChanged.
            DateValue = DateTime.Now;
            dataTimePoupup.WeShowUserChange+=new EventHandler(dataTimePoupup_WeShowUserChange);

            this.timeEditBox.OnValueChanged += new EventHandler(timeEditBox_OnValueChanged);
        }

        void timeEditBox_OnValueChanged(object sender, EventArgs e)
        {
            // Passes on the inner box's own EventArgs, while the DateValue setter passes null.
            if (DateValueChanged != null) DateValueChanged(this, e);
        }

        void dataTimePoupup_OnDePoupup(object sender, EventArgs e)
        {
            // If a special string was shown, the saved earlier type is restored. The popup's
            // current date is then joined with the present time of day: CurrentDate 12 Mar with a
            // DateValue of 14:30 yields 12 Mar 14:30. OnDePoupup is raised in every case.
            if (timeEditBox.timeEdit1.TimeType == TimeEditType.SpecialString)
            {
                timeEditBox.timeEdit1.TimeType = timeEditBox.timeEdit1._TimeEditTypeBefore;
                DateTime newDate = dataTimePoupup.CurrentDate.Add(DateValue.TimeOfDay);
                DateValue = newDate;
            }

            if (OnDePoupup != null) OnDePoupup(this, e);
        }

        void dataTimePoupup_WeShowUserChange(object sender, EventArgs e)
        {
            if(WeShowUserhange!=null)WeShowUserhange(this, null);
        }
        void dataTimePoupup_OnDayClick(object Sender, DateTime newDate)
        {
        }

        void dataTimePoupup_AfterDataSet(object sender, DateTime e)
        {
            // In Time mode the picked date is ignored. Add also keeps any time already in e. For
            // example, e = 5 Apr 00:00 with a current time of 09:15 yields 5 Apr 09:15.
            if (TimeType == TimeEditType.Date || TimeType == TimeEditType.DateTime)
                DateValue = e.Add(DateValue.TimeOfDay);
        }
        
        public void DoPoupUp()
        {
            // The popup is anchored 7 px to the right of the point from GlobSet.FindPosEx and one
            // control height below it. With p = (100, 40) and Height 18 it opens at (107, 58).
            Point p = GlobSet.FindPosEx(this);
            dataTimePoupup.DoPoupup(this, new Point(p.X+7, p.Y+Height), DateValue, _isToBox);
            if (OnPoupup != null) OnPoupup(this, null);
        }
        private void PoupupBtn_MouseDown(object sender, MouseEventArgs e)
        {
            DoPoupUp();
        }

        private void ExtDataTimeBox_EnabledChanged(object sender, EventArgs e)
        {
            // Greys the editor when disabled and restores the window colour when enabled again.
            // This also overwrites any colour set through BackColor.
            if (!Enabled)
            {
                timeEditBox.timeEdit1.BackColor = System.Drawing.SystemColors.Control;
                timeEditBox.BackColor = System.Drawing.SystemColors.Control;
            }
            else
            {
                timeEditBox.timeEdit1.BackColor = System.Drawing.SystemColors.Window;
                timeEditBox.BackColor = System.Drawing.SystemColors.Window;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }

        public override Color BackColor
        {
            // The colour lives on the inner editor, not on this control. The button area keeps its
            // own white background.
            get
            {
                return this.timeEditBox.BackColor;
            }

            set
            {
                this.timeEditBox.BackColor = value;
            }
        }


      
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. The child controls are released by
            // base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.BtnConteiner = new System.Windows.Forms.Panel();
            this.PoupupBtn = new System.Windows.Forms.Button();
            this.timeEditBox = new Common.TimeEditBox();
            this.dataTimePoupup = new Common.CustomControls.DataTimePoupup();
            this.BtnConteiner.SuspendLayout();
            this.SuspendLayout();
            // 
            // BtnConteiner
            // 
            this.BtnConteiner.BackColor = System.Drawing.Color.White;
            this.BtnConteiner.Controls.Add(this.PoupupBtn);
            this.BtnConteiner.Dock = System.Windows.Forms.DockStyle.Right;
            this.BtnConteiner.Location = new System.Drawing.Point(173, 0);
            this.BtnConteiner.Name = "BtnConteiner";
            this.BtnConteiner.Padding = new System.Windows.Forms.Padding(1);
            this.BtnConteiner.Size = new System.Drawing.Size(18, 18);
            this.BtnConteiner.TabIndex = 0;
            // 
            // PoupupBtn
            // 
            this.PoupupBtn.BackColor = System.Drawing.SystemColors.Control;
            this.PoupupBtn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PoupupBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.PoupupBtn.FlatAppearance.BorderSize = 0;
            this.PoupupBtn.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
            this.PoupupBtn.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.PoupupBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.PoupupBtn.Image = global::Common.MediaResource.MediaResource.DownArr;
            this.PoupupBtn.Location = new System.Drawing.Point(1, 1);
            this.PoupupBtn.Name = "PoupupBtn";
            this.PoupupBtn.Size = new System.Drawing.Size(16, 16);
            this.PoupupBtn.TabIndex = 0;
            this.PoupupBtn.TabStop = false;
            this.PoupupBtn.UseVisualStyleBackColor = false;
            this.PoupupBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PoupupBtn_MouseDown);
            // 
            // timeEditBox
            // 
            this.timeEditBox.BackColor = System.Drawing.Color.White;
            this.timeEditBox.DateValue = new System.DateTime(2007, 3, 10, 0, 0, 0, 0);
            this.timeEditBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.timeEditBox.Location = new System.Drawing.Point(0, 0);
            this.timeEditBox.MaxHourValue = 23;
            this.timeEditBox.Name = "timeEditBox";
            this.timeEditBox.ShowUpDown = false;
            this.timeEditBox.Size = new System.Drawing.Size(173, 18);
            this.timeEditBox.TabIndex = 1;
            this.timeEditBox.TimeType = Common.TimeEditType.Time;
            this.dataTimePoupup.CurrentDate = new System.DateTime(2007, 3, 10, 0, 0, 0, 0);
            this.dataTimePoupup.PPSize = new System.Drawing.Size(170, 170);
            // 
            // ExtDataTimeBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.timeEditBox);
            this.Controls.Add(this.BtnConteiner);
            this.Name = "ExtDataTimeBox";
            this.Size = new System.Drawing.Size(191, 18);
            this.EnabledChanged += new System.EventHandler(this.ExtDataTimeBox_EnabledChanged);
            this.BtnConteiner.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
