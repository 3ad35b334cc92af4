/*
 * Shows a calendar in a borderless form placed at a given point and reports the picked date
 * through events. DoPoupup toggles the popup: when closed it records the current date and shows
 * the form, and when open it hides it. TerminatePoupup closes it after Escape, a day click or a
 * focus loss. After a focus loss a 250 ms timer keeps Showing true a little longer, so a DoPoupup
 * call in that window takes the hide branch instead of reopening. WeShowUserChange fires on close
 * only when the date differs from the one recorded at opening.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;


namespace Common.CustomControls
{
    public class DataTimePoupup : Component
    {

        //main control, going to be poupupped)
        private MyCalendar _Calendar;
        /// <summary>
        /// Form that hosts the calendar; the calendar is docked to fill it, so resizing the form
        /// resizes the calendar.
        /// </summary>
        private PoupupForm _PoupupConeiner;
        /// <summary>
        /// Date at the moment the popup opened, compared with the current date in TerminatePoupup.
        /// </summary>
        private DateTime _LastDataTime;
        /// <summary>
        /// Popup state that DoPoupup toggles on; it can stay true for up to one timer interval
        /// after the form is hidden.
        /// </summary>
        private bool Showing = false;
        private System.Windows.Forms.Timer timer;

        private Size _PPSize = new Size(150, 150);

        /// <summary>
        /// Raised when the popup closes with a date different from the one it opened with.
        /// </summary>
        public event EventHandler WeShowUserChange;
        /// <summary>
        /// Raised each time the host form becomes invisible, whichever path hid it.
        /// </summary>
        public event EventHandler OnDePoupup;


        public DataTimePoupup()
            : base()
        {
            _Calendar = new MyCalendar();
            _PoupupConeiner = new PoupupForm();
            _PoupupConeiner.HostControl(_Calendar);

            _Calendar.Location = new Point(0, 0);

            _PoupupConeiner.AutoSize = true;
            _PoupupConeiner.VisibleChanged += new EventHandler(_PoupupConeiner_VisibleChanged);

            #region EventRiddling
            _Calendar.On_KeyDown += new System.Windows.Forms.KeyEventHandler(_Calendar_On_KeyDown);
            _Calendar.TitleForeColor = Color.Black;
            _Calendar.TitleButtonsColor = SystemColors.ButtonFace;
            _Calendar.TitleForeColor = SystemColors.ActiveCaptionText;
            _Calendar.TitleBackColor = SystemColors.ActiveCaption;
            _Calendar.ForeColor = Color.Black;
            _Calendar.BackColor = Color.White;
            _Calendar.LostFocus += new EventHandler(_Calendar_LostFocus);
            _Calendar.DateChanged += new DateChangedDelegate(_Calendar_DateChanged);
            _Calendar.OnDayClick += new DateChangedDelegate(_Calendar_OnDayClick);
            #endregion

            // Used only by TerminatePoupup(true); the first tick clears Showing and stops the
            // timer, so each start fires once.
            timer = new System.Windows.Forms.Timer();
            timer.Interval = 250;
            timer.Tick += new EventHandler(timer_Tick);

        }

        private void _PoupupConeiner_VisibleChanged(object sender, EventArgs e)
        {
            if (!_PoupupConeiner.Visible && OnDePoupup != null)
                OnDePoupup(this, null);

        }
        #region events bonding
        private void timer_Tick(object sender, EventArgs e)
        {
            Showing = false;
            timer.Stop();
        }
        private void _Calendar_On_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                TerminatePoupup(false);

        }
        /// <summary>
        /// Forwards the calendar's CurrentDate rather than the newDate argument, then closes at
        /// once without the timer delay.
        /// </summary>
        private void _Calendar_OnDayClick(object Sender, DateTime newDate)
        {
            if (OnDayClick != null)
                OnDayClick(this, _Calendar.CurrentDate);
            TerminatePoupup(false);

        }
        /// <summary>
        /// AfterDataSet fires on every calendar date change, not only when the popup closes.
        /// </summary>
        private void _Calendar_DateChanged(object Sender, DateTime newDate)
        {
            if (AfterDataSet != null)
                AfterDataSet(this, _Calendar.CurrentDate);
        }
        /// <summary>
        /// Acts only while the form is visible, so a focus loss after a hide does nothing.
        /// AfterDataSet fires before the delayed close.
        /// </summary>
        private void _Calendar_LostFocus(object sender, EventArgs e)
        {
            if (_PoupupConeiner.Visible)
            {
                if (AfterDataSet != null)
                    AfterDataSet(this, _Calendar.CurrentDate);
                TerminatePoupup(true);
            }
        }
        #endregion
        #region properties and delegates
        /// <summary>
        /// general size
        /// </summary>
        public Size PPSize
        {
            get { return _PPSize; }
            // Only the calendar is resized here; the form and hosted control take the new size on
            // the next DoPoupup.
            set
            {
                _PPSize = value;
                _Calendar.Size = new Size(_PPSize.Width, _PPSize.Height);
            }
        }
        /// <summary>
        /// current date in combo
        /// </summary>
        public DateTime CurrentDate
        {
            get { return _Calendar.CurrentDate; }
            set { _Calendar.CurrentDate = value; }
        }
        /// <summary>
        /// Shows of combo is shown yet
        /// </summary>
        public bool IsShowed
        {
            get { return Showing; }
        }

        /// <summary>
        /// happens when date in box is setled
        /// </summary>
        public event DataTimeDelegate AfterDataSet;
        public event DateChangedDelegate OnDayClick;
        #endregion
        #region The poupup control ITSELF
        /// <summary>
        /// PP is shown by this method by start
        /// </summary>
        public void DoPoupup(Control WhereParent, Point WherePoint, DateTime DateVal, bool isToBox)
        {
            // The date is set before the overload runs, so _LastDataTime records DateVal as the
            // opening date.
            _Calendar.CurrentDate = DateVal;

            DoPoupup(WhereParent, WherePoint, isToBox);

        }
        /// <summary>
        /// PP is shown by this method by current position
        /// </summary>
        public void DoPoupup(Control WhereParent, Point WherePoint, bool isToBox)
        {
            // When already showing, or still inside the timer window after a focus loss, the call
            // hides the form instead.
            if (!Showing)
            {
                if (timer != null)
                    timer.Stop();

                _LastDataTime = _Calendar.CurrentDate;
                _PoupupConeiner.ShowInTaskbar = false;
                _PoupupConeiner.TheControl.Size = _PPSize;
                _PoupupConeiner.Size = _PPSize;
                // isToBox centres the popup horizontally on the point. For example, X=300 with
                // width 150 gives a left edge of 225. WherePoint is a struct parameter, so the
                // caller's point is not changed.
                if (isToBox)
                    WherePoint.X -= PPSize.Width / 2;
                _PoupupConeiner.Location = WherePoint;
                // Manual start position makes the form honour the Location set above.
                _PoupupConeiner.StartPosition = FormStartPosition.Manual;
                _PoupupConeiner.Show(WhereParent);
                Showing = true;
            }
            else
            {
                _PoupupConeiner.Hide();
                Showing = false;
            }
        }
        /// <summary>
        /// call thar's to finish Poupupping
        /// </summary>
        public void TerminatePoupup(bool Wait)
        {
            // With Wait, Showing stays true until the timer ticks; without it, Showing clears
            // immediately.
            _PoupupConeiner.Hide();
            if (Wait)
                timer.Start();
            else Showing = false;

            // Compared against the opening date, so even an Escape close raises the event if the
            // date changed meanwhile.
            if (_Calendar.CurrentDate != _LastDataTime && WeShowUserChange != null)
                WeShowUserChange(this, null);
        }
        #endregion
    }
    #region small supporting control
    /// <summary>
    /// Borderless form that holds one control filled across its client area.
    /// </summary>
    class PoupupForm : Form
    {
        private Control _TheControl;
        public PoupupForm()
        {
            FormBorderStyle = FormBorderStyle.None;
        }
        public Control TheControl
        {
            get { return _TheControl; }
        }

        [Browsable(true)]
        public bool IsShowed
        {
            get { return this.Visible; }
        }
        public void HostControl(Control TheControl)
        {
            _TheControl = TheControl;
            _TheControl.Parent = this;
            _TheControl.Dock = DockStyle.Fill;
        }

    }
    #endregion

}
