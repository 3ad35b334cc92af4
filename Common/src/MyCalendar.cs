/*
 * Draws a month calendar by hand on a UserControl: a title band holds the month and year between
 * two month buttons, with a row of abbreviated day names and a day grid ordered by the current
 * culture's first day of the week below it. OnResize splits the control into rectangles sized as
 * fractions of its height and width. OnPaint draws into those rectangles and recomputes the title
 * and year-editor rectangles, which the mouse handlers then hit-test, so hit areas follow the last
 * paint. Date changes from keys, clicks, menus and the month buttons go through the CurrentDate
 * setter, which removes the time, raises DateChanged and invalidates the control. A year-edit
 * mode, entered by pressing on the year or by Tab, shows a small up/down strip and sends Up/Down
 * keys and presses on that strip to ApplyYear instead of moving the selected day.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

namespace Common
{
    public class MyCalendar : UserControl
    {
        /// <summary>
        /// True while the year editor is shown. Tab or a press on the year part of the title sets
        /// it. A press elsewhere, Return or Escape in this mode, a second Tab or OnLostFocus clears
        /// it. It decides what the arrow keys do in ProcessCmdKey and what presses do in
        /// OnMouseDown.
        /// </summary>
        bool _IsOnYearEditState = false;
        /// <summary>
        /// Fixed pixel width of the up/down strip to the right of the year text; unlike the rest of
        /// the layout it does not scale with the control.
        /// </summary>
        const int UpDownYearBtnsWidth = 10;
        /// <summary>
        /// Up/down strip of the year editor, rebuilt by MakeYearEditorMesures; a press on its upper
        /// half raises the year and one on its lower half lowers it.
        /// </summary>
        RectangleF UpDownYearBtns = new RectangleF();
        /// <summary>
        /// Integer outline around the year box plus the up/down strip, used both to draw the editor
        /// frame and to invalidate only the editor area.
        /// </summary>
        Rectangle YearEditorComplex = new Rectangle();

        Color m_TitleBackColor;
        Color m_TitleForeColor;
        Color m_TitleButtonsColor;

        /// <summary>
        /// Dates drawn in bold; OnPaint matches them to each grid day by exact DateTime equality,
        /// so an entry carrying a time of day never matches.
        /// </summary>
        DateTime[] m_BoldedDates;

        #region Цвета dysplay

        [System.ComponentModel.Description("Bolded dates")]
        [System.ComponentModel.Category("MyCalendar")]
        [System.ComponentModel.Browsable(true)]
        public DateTime[] BoldedDates
        {
            get { return m_BoldedDates; }
            set
            {
                // Stores the reference as given and does not repaint; a null is replaced by an
                // empty array on the next paint.
                m_BoldedDates = value;
            }
        }

        /// <summary>
        /// Цвет фона title
        /// </summary>
        [System.ComponentModel.Description("Title back color")]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Browsable(true)]
        public Color TitleBackColor
        {
            get { return m_TitleBackColor; }
            set
            {
                // Takes effect on the next paint. The same color also fills the selected day cell
                // and draws the day-name header.
                m_TitleBackColor = value;
            }
        }

        /// <summary>
        /// Цвет шрифта title
        /// </summary>
        [System.ComponentModel.Description("Title fore color")]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Browsable(true)]
        public Color TitleForeColor
        {
            get { return m_TitleForeColor; }
            set
            {
                // Also colors the number of the selected day, which sits on a TitleBackColor fill.
                m_TitleForeColor = value;
            }
        }

        /// <summary>
        /// Цвет кнопок
        /// </summary>
        [System.ComponentModel.Description("Title buttons color")]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Browsable(true)]
        public Color TitleButtonsColor
        {
            get { return m_TitleButtonsColor; }
            set
            {
                m_TitleButtonsColor = value;
            }
        }

        #endregion
        #region Публичные

        //Обечные картинки для задатчика года
        Bitmap bmUp = new Bitmap(Common.MediaResource.MediaResource.IncImg);
        Bitmap bmDown = new Bitmap(Common.MediaResource.MediaResource.DecImg);

        /// <summary>
        /// Arrow images for the two month buttons and the corner image drawn at the bottom-right,
        /// each built once per control from the shared resources.
        /// </summary>
        Bitmap bmConner = new Bitmap(Common.MediaResource.MediaResource.BottomConner);
        Bitmap bmLeft = new Bitmap(Common.MediaResource.MediaResource.LeftArr);
        Bitmap bmRight = new Bitmap(Common.MediaResource.MediaResource.RightArr);

        /// <summary>
        /// Текущая дата
        /// </summary>
        [System.ComponentModel.Description("Текущая дата")]
        [System.ComponentModel.Category("MyCalendar")]
        [System.ComponentModel.Browsable(true)]
        public DateTime CurrentDate
        {
            get { return m_CurrentDate; }
            set
            {
                // Drops the time of day so the == comparisons in OnPaint, against dates built from
                // the 1st with AddDays, can match; 5 Mar 14:30 is stored as 5 Mar 00:00.
                // DateChanged handlers still receive value as passed, time included.
                m_CurrentDate = new DateTime(value.Year, value.Month, value.Day);
                if (DateChanged != null)
                    DateChanged(this, value);
                // Invalidates the whole control, so every path that assigns CurrentDate also
                // repaints.
                Invalidate();
            }
        }

        /// <summary>
        /// Добавить жирную дату
        /// </summary>
        /// <param name="date">Дата для жирного шрифта</param>
        public void AddBoldedDate(DateTime date)
        {
            // Grows the array by one and appends; duplicates are kept and no repaint is requested.
            // It needs a non-null array, which the constructor and OnPaint supply.
            Array.Resize<DateTime>(ref m_BoldedDates, m_BoldedDates.Length + 1);
            m_BoldedDates[m_BoldedDates.Length - 1] = date;
        }

        /// <summary>
        /// Очистить массив жирных дат
        /// </summary>
        public void RemoveAllBoldedDates()
        {
            // Only swaps in an empty array; the change shows on the next repaint.
            m_BoldedDates = new DateTime[] { };
        }

        #endregion
        #region Приватные

        DateTime m_CurrentDate = DateTime.Now;

        bool IsPtInRect(MouseEventArgs e, Rectangle rect)
        {
            // Strict comparisons, so a point on any edge counts as outside: with Left = 0, a press
            // at X = 0 misses.
            if ((rect.Left < e.X) && (rect.Right > e.X) && (rect.Top < e.Y) && (rect.Bottom > e.Y)) return true;
            return false;
        }

        bool IsPtInRect(MouseEventArgs e, RectangleF rect)
        {
            // Same strict edge test for the float rectangles that OnResize, OnPaint and
            // MakeYearEditorMesures build.
            if ((rect.Left < e.X) && (rect.Right > e.X) && (rect.Top < e.Y) && (rect.Bottom > e.Y)) return true;
            return false;
        }

        #endregion

        public MyCalendar()
        {
            InitializeComponent();
            // Goes through the setter so the stored date has no time part; DateChanged has no
            // subscribers this early.
            CurrentDate = DateTime.Now;
            DrawFormat.Alignment = StringAlignment.Center;
            
            // MonthNames has 13 entries, and the check skips empty ones, so for a 12-month
            // calendar menu item Index n stands for month n + 1, which monthSelectedi_Click relies
            // on.
            for (int i = 0; i < CultureInfo.CurrentCulture.DateTimeFormat.MonthNames.Length; i++)
            {
                if(!String.IsNullOrEmpty(CultureInfo.CurrentCulture.DateTimeFormat.MonthNames[i]))
                    MonthMenu.MenuItems.Add(CultureInfo.CurrentCulture.DateTimeFormat.MonthNames[i]); // all months names
            }
            MonthMenu.Name = "Месяцы";
            foreach (MenuItem item in MonthMenu.MenuItems)
            {
                item.Click += new EventHandler(monthSelectedi_Click);
            }
            // Cleared here and built on the first paint from the font current at that time.
            BoldedFont = null;
            BodyMenu.MenuItems.Add("К сегодняшней дате");
            // The body menu's single item returns the selection to today.
            BodyMenu.MenuItems[0].Click += new EventHandler(GoTodayClick);
            BoldedDates = new DateTime[] { };
            // ResizeRedraw makes every resize a full repaint, and double buffering with
            // AllPaintingInWmPaint keeps OnPaint's full redraws from flickering.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);                      
            UpdateStyles();
        }
        /// <summary>
        /// Centered alignment shared by the title, the day names and the day numbers.
        /// </summary>
        StringFormat DrawFormat = new StringFormat();

        /// <summary>
        /// Month names, opened by a right-click on the month part of the title in OnMouseDown.
        /// </summary>
        ContextMenu MonthMenu = new ContextMenu();
        /// <summary>
        /// Opened by a right-button release inside the day grid in OnMouseUp.
        /// </summary>
        ContextMenu BodyMenu = new ContextMenu();

        private void GoTodayClick(object sender, EventArgs e)
        {
            // The setter removes the time part of DateTime.Now.
            CurrentDate = DateTime.Now;
            this.Invalidate();
        }

        private void monthSelectedi_Click(object sender, EventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem item = sender as MenuItem;
                // Index + 1 is the month because items were added in calendar order; choosing the
                // shown month does nothing. The day is clamped to the target month: 31 Jan 2023
                // moved to February gives 28 Feb 2023.
                if (m_CurrentDate.Month != item.Index + 1)
                {
                    CurrentDate = new DateTime(m_CurrentDate.Year, item.Index + 1, Math.Min(m_CurrentDate.Day, DateTime.DaysInMonth(m_CurrentDate.Year, item.Index + 1)));
                }
            }
        }

        #region Части продумать заранее

        /// <summary>
        /// Правая кнопка
        /// </summary>
        Rectangle ButtonRight;
        /// <summary>
        /// Левая кнопка
        /// </summary>
        Rectangle ButtonLeft;
        /// <summary>
        /// Квадрат титла
        /// </summary>
        RectangleF TitleRect;
        /// <summary>
        /// Квадрат тела
        /// </summary>
        RectangleF BodyRect;
        /// <summary>
        /// Квадрат строки
        /// </summary>
        RectangleF TitleString;
        /// <summary>
        /// Квадрат области с днями
        /// </summary>
        RectangleF DaysRect;
        /// <summary>
        /// Формат клетки
        /// </summary>
        Rectangle CellFormat;
        /// <summary>
        ///Задание года
        /// </summary>
        RectangleF YearRect;

        #endregion

        /// <summary>
        /// Set to Pushed by OnMouseDown over a month button and reset by OnMouseUp, which then
        /// steps the month; OnPaint draws each button with its state.
        /// </summary>
        ButtonState m_ButtonLeftState = ButtonState.Normal;
        ButtonState m_ButtonRightState = ButtonState.Normal;
        DateTime m_LastDate = new DateTime();

        #region Мероприятия

        #region Потока событий
        /// <summary>
        /// Событие при смене даты
        /// </summary>
        public event DateChangedDelegate DateChanged;
        #endregion

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Layout as fractions of the height: title 0 to 0.2H, day names 0.2H to 0.3H, day grid
            // 0.3H to 0.9H in six rows of 0.1H. At the default 214×220 the grid starts at Y 66
            // with 22-pixel rows.
            TitleRect = new RectangleF(0, 0, Width, Height * 0.2f);
            BodyRect = new RectangleF(0, Height * 0.2f, Width, Height * 0.8f);
            // Month buttons are placed and sized from the height alone; OnPaint later replaces
            // their height with the title text height.
            ButtonLeft = new Rectangle((int)(Height * 0.06) - 1, (int)(Height * 0.06), (int)(Height * 0.12), (int)(Height * 0.06));
            ButtonRight = new Rectangle((int)(Width - Height * 0.18) + 1, (int)(Height * 0.06), (int)(Height * 0.12), (int)(Height * 0.06));
            // Full-width placeholder; OnPaint narrows it and centers it on the measured title
            // text.
            TitleString = new RectangleF(0, Height * 0.05f, Width, Height * 0.2f);
            DaysRect = new RectangleF(0, Height * 0.3f, Width, Height * 0.6f);
            // Passes no Graphics, so the year size from the last paint is reused (empty before the
            // first paint) and only the editor rectangles move.
            MakeYearEditorMesures(null, this.Font);
            // Width is an int, so the division truncates before conversion: 214 / 7 gives 30, not
            // 30.57.
            RectWidth = Width / 7;
            RectHeight = Height * 0.1f;
            CellFormat = new Rectangle(0, 0, (int)RectWidth, (int)RectHeight);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // A left click inside the grid selects a day.
            if (IsPtInRect(e, DaysRect) && e.Button == MouseButtons.Left)
            {
                m_LastDate = m_CurrentDate;
                // Column and row from the click, using truncated cell sizes like the painted grid.
                // At 214×220, a click at (95, 100) gives column 95 / 30 = 3 and row (100 - 66) /
                // 22 = 1.
                int x = (e.X - (int)DaysRect.X) / (int)(DaysRect.Width / 7);
                int y = (e.Y - (int)DaysRect.Y) / (int)(DaysRect.Height / 6);
                // First day of the shown month.
                DateTime toIterate = m_CurrentDate.AddDays((-m_CurrentDate.Day + 1));
                int toIncrement = y * 7 + x;
                // Cell index minus the blank cells before the 1st. In the example above, with
                // Monday first and a month starting on Wednesday, 10 - (3 - 1 + 7) % 7 = 8, so the
                // 1st plus 8 days is the 9th, a Thursday. A leading blank cell gives a day of the
                // previous month, and one after the last day gives a day of the next.
                CurrentDate = toIterate.AddDays(toIncrement - (((int)toIterate.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7));
                // Raised after the CurrentDate setter has already raised DateChanged.
                if (OnDayClick != null)
                    OnDayClick(this, CurrentDate);
            }
        }

        void RefreshYearEditor()
        {
            // One pixel wider and taller so the right and bottom edges of the frame drawn around
            // YearEditorComplex are repainted too.
            this.Invalidate(new Rectangle(YearEditorComplex.Left, YearEditorComplex.Top, YearEditorComplex.Width +1, YearEditorComplex.Height +1));
        }

        void ApplyYear(int year)
        {
            // Keeps the month and clamps the day: 29 Feb 2024 moved to 2023 becomes 28 Feb 2023. A
            // year outside 1 to 9999 makes the DateTime constructor throw
            // ArgumentOutOfRangeException.
            CurrentDate = new DateTime(year, m_CurrentDate.Month, Math.Min(m_CurrentDate.Day, DateTime.DaysInMonth(year, m_CurrentDate.Month)));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (_IsOnYearEditState == true)
            {
                // In year-edit mode a left press on the up/down strip steps the year by one; any
                // other press leaves the mode, and the checks below still run.
                int year = CurrentDate.Year;
                if (IsPtInRect(e, UpDownYearBtns) && e.Button == MouseButtons.Left)
                {
                    // The lower half lowers the year and the upper half raises it. The state set
                    // here tells OnPaint which arrow to draw shifted as pressed, and OnMouseUp
                    // clears it.
                    if (e.Y > (UpDownYearBtns.Top + UpDownYearBtns.Height / 2))
                    {
                        year--;
                        UpDownState = UpDownBtnsState.UpClicked;
                    }
                    else
                    {
                        year++;
                        UpDownState = UpDownBtnsState.DownClicked;
                    }
                    ApplyYear(year);

                }
                else
                {
                    _IsOnYearEditState = false;
                }
                RefreshYearEditor();
            }
            // A month button only changes state here; the month moves on release in OnMouseUp.
            // Invalidating just the button lets OnPaint take its button-only branch.
            if (IsPtInRect(e, ButtonLeft))
            {
                m_ButtonLeftState = ButtonState.Pushed;
                this.Invalidate(ButtonLeft);
            }
            else if (IsPtInRect(e, ButtonRight))
            {
                m_ButtonRightState = ButtonState.Pushed;
                this.Invalidate(ButtonRight);
            }
            else if (IsPtInRect(e, TitleString))
            {
                // TitleString is the rectangle centered on the text at the last paint, so this
                // area follows the drawn title.
                if (e.Button == MouseButtons.Right)
                {
                    // A right-click on the month part opens the month menu at the cursor.
                    if (e.X < TitleString.Right - YearPartSize.Width)
                        MonthMenu.Show(this, new Point(e.X, e.Y));
                }
                // A press with any button on the year part enters year-edit mode, and Refresh
                // repaints at once. A press on the year text while editing first leaves the mode
                // above and then re-enters it here, so the editor stays open.
                if (e.X > TitleString.Right - YearPartSize.Width)
                {
                    _IsOnYearEditState = true;
                    this.Refresh();
                }
            }
        }
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // Leaves year-edit mode without repainting, so the editor stays drawn until the next
            // repaint.
            _IsOnYearEditState = false;
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A pushed month button (a state other than Normal, which is 0) turns a release
            // anywhere outside the grid into a month step. AddMonths clamps the day, so 31 Mar
            // minus one month gives 28 or 29 Feb. The return skips the checks below.
            if (!IsPtInRect(e, DaysRect))
            {
                if (m_ButtonLeftState != 0)
                {
                    m_ButtonLeftState = ButtonState.Normal;
                    CurrentDate = m_CurrentDate.AddMonths(-1);
                    return;
                }
                else if (m_ButtonRightState != 0)
                {
                    m_ButtonRightState = ButtonState.Normal;
                    CurrentDate = m_CurrentDate.AddMonths(1);
                    return;
                }
            }
            // A right-button release inside the grid opens the go-to-today menu.
            if (IsPtInRect(e, DaysRect)&&e.Button==MouseButtons.Right)
            {
                BodyMenu.Show(this, new Point(e.X, e.Y));
            }
            if (_IsOnYearEditState == true)
            {
                // A release over the up/down strip draws both arrows unpressed again.
                if (IsPtInRect(e, UpDownYearBtns))
                {
                    UpDownState = UpDownBtnsState.NoneClicked;
                    RefreshYearEditor();
                }
            }
        }

        private void DrawCell(Graphics graph, DateTime dt)
        {
            int i = (int)(dt.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)dt.DayOfWeek);
            i = i - 1;
            int j = (dt.Day + i) / 7;
            if (dt == m_CurrentDate)
                graph.FillRectangle(new SolidBrush(Color.Blue), new RectangleF(i * RectWidth, DaysRect.Y + j * RectHeight, RectWidth, RectHeight));
            graph.DrawString(dt.Day.ToString(), Font, new SolidBrush(ForeColor), new RectangleF(i * RectWidth, DaysRect.Y + j * RectHeight, RectWidth, RectHeight), DrawFormat);


        }
        /// <summary>
        /// Cell size for the day-name row and the grid, set in OnResize and used by OnPaint.
        /// </summary>
        float RectWidth = 0;
        float RectHeight = 0;
        /// <summary>
        /// Size of the year text at the last paint; MakeYearEditorMesures and OnMouseDown both use
        /// it to find the year part of the title.
        /// </summary>
        SizeF YearPartSize;
        /// <summary>
        /// Замерить элемент годового календаря
        /// </summary>
        /// <param name="g"></param>
        /// <param name="myFont"></param>
        void MakeYearEditorMesures(Graphics g, Font myFont)
        {
            // Remeasures only when OnPaint passes a Graphics; otherwise the previous size stays.
            if (g != null)
            {
                YearPartSize = g.MeasureString(CurrentDate.Year.ToString(), myFont);
            }
            // The title is month, space, year, so the year text ends at TitleString.Right. The box
            // starts one year width left of that and is 10% wider, and the strip follows it.
            // Example: right 140, year width 30 gives a box from 110 to 143 and a strip from 143
            // to 153.
            YearRect = new RectangleF((int)TitleString.Right - (int)YearPartSize.Width, TitleString.Top, (int)(YearPartSize.Width * 1.1), YearPartSize.Height);
            UpDownYearBtns = new RectangleF(YearRect.Right, YearRect.Top, UpDownYearBtnsWidth, YearRect.Height);
            YearEditorComplex = new Rectangle((int)YearRect.Left, (int)YearRect.Top, (int)(YearRect.Width + UpDownYearBtnsWidth), (int)(YearRect.Height + 1));
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Tab toggles year-edit mode and repaints only the editor area.
            if (keyData == Keys.Tab)
            {
                if (_IsOnYearEditState == false)
                {
                    _IsOnYearEditState = true;
                    RefreshYearEditor();
                }
                else
                {
                    _IsOnYearEditState = false;
                    RefreshYearEditor();
                }

            }
            // Outside year-edit mode the arrow keys move the selection by a day or a week, across
            // month bounds; each change repaints through the setter.
            if (_IsOnYearEditState == false)
            {
                switch (keyData)
                {
                    case Keys.Return:
                        OnLostFocus(null);
                        break;
                    case Keys.Up:
                        CurrentDate = CurrentDate.AddDays(-7);
                        break;
                    case Keys.Down:
                        CurrentDate = CurrentDate.AddDays(+7);
                        break;
                    case Keys.Left:
                        CurrentDate = CurrentDate.AddDays(-1);
                        break;
                    case Keys.Right:
                        CurrentDate = CurrentDate.AddDays(1);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                int year = CurrentDate.Year;
                switch (keyData)
                {
                    // Return and Escape both keep the year stepped so far and close the editor;
                    // ApplyYear with the same year reassigns the same date.
                    case Keys.Return:
                    case Keys.Escape:
                        ApplyYear(year);
                        _IsOnYearEditState = false;
                        break;
                    // Up raises and Down lowers the year, setting the same pressed-arrow state as
                    // the matching half of the strip; OnKeyUp clears it.
                    case Keys.Up:
                        UpDownState = UpDownBtnsState.DownClicked;
                        ApplyYear(year = year + 1);
                        break;
                    case Keys.Down:
                        UpDownState = UpDownBtnsState.UpClicked;
                        ApplyYear(year = year - 1);
                        break;
                    default:
                        break;
                }
                RefreshYearEditor();
            }
            // Returns the base result, so this method does not mark any key as handled.
            return base.ProcessCmdKey(ref msg, keyData);
        }
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (_IsOnYearEditState == true)
            {
                // On key release in year-edit mode both arrows are drawn unpressed again.
                if (UpDownState != UpDownBtnsState.NoneClicked)
                {
                    UpDownState = UpDownBtnsState.NoneClicked;
                }
                RefreshYearEditor();
            }
            // On_KeyDown is raised on key release, after the control's own handling.
            if (On_KeyDown != null)
                On_KeyDown(this, e);
        }
        /// <summary>
        /// Событие при выборе дня (соответствует клику на дне)
        /// </summary>
        public event DateChangedDelegate OnDayClick;
        /// <summary>
        /// Событие при отпускании клавиши
        /// </summary>
        public event KeyEventHandler On_KeyDown;
        #endregion

        /// <summary>
        /// Bold copy of Font made on the first paint; later Font changes don't rebuild it.
        /// </summary>
        Font BoldedFont = null;
        /// <summary>
        /// Состояние кнопок задатчика года
        /// </summary>
        UpDownBtnsState UpDownState = UpDownBtnsState.NoneClicked;
        protected override void OnPaint(PaintEventArgs e)
        {
            // Either redraws one pushed month button and stops, or repaints everything: title,
            // month buttons, day names, corner image, the year editor when active, then the day
            // grid.
            base.OnPaint(e);

            Font myFont = this.Font;


            SolidBrush myBrush = new SolidBrush(Color.Black);
            if (BoldedFont == null)
                BoldedFont = new Font(this.Font, FontStyle.Bold);
            Pen myPen;
            Brush myTitleBrush;
            Brush myDaysBrush;
            Brush myReverseTitleBrush;
            Rectangle clipRect = e.ClipRectangle;
            SizeF strSize;
            string[] DayNames;
            DateTime dt;
            int rows;
            float bodyTop;
            #region behavior

            // When the area to paint is exactly a month button, as after OnMouseDown invalidates
            // it alone, only that button is drawn with its state, its arrow shifted one pixel, and
            // painting stops.
            if (clipRect.Equals(ButtonLeft))
            {
                ControlPaint.DrawButton(e.Graphics, ButtonLeft, m_ButtonLeftState);
                e.Graphics.DrawImage(bmLeft, new Point(ButtonLeft.Right - (ButtonLeft.Width + bmLeft.Width) / 2 + 1,
                    ButtonLeft.Top + (ButtonLeft.Height - bmLeft.Height) / 2 + 1));
                this.Validate();
                return;
            }
            else if (clipRect.Equals(ButtonRight))
            {
                ControlPaint.DrawButton(e.Graphics, ButtonRight, m_ButtonRightState);
                e.Graphics.DrawImage(bmRight, new Point(ButtonRight.Right - (ButtonRight.Width + bmRight.Width) / 2 + 1,
                    ButtonRight.Top + (ButtonRight.Height - bmRight.Height) / 2 + 1));
                this.Validate();
                return;
            }

            #endregion
            Pen titlePen = new Pen(Color.Blue);
            e.Graphics.FillRectangle(new SolidBrush(TitleBackColor), TitleRect);
            e.Graphics.FillRectangle(new SolidBrush(BackColor), BodyRect);
            myPen = new Pen(Color.Black);
            myTitleBrush = new SolidBrush(TitleForeColor);
            if (!Enabled) myTitleBrush = SystemBrushes.InactiveCaptionText;
            myDaysBrush = new SolidBrush(ForeColor);
            if (!Enabled) myDaysBrush = SystemBrushes.InactiveCaptionText;
            myReverseTitleBrush = new SolidBrush(TitleBackColor);
            // MonthNames is indexed from 0, so month m uses index m - 1.
            strSize = e.Graphics.MeasureString(CultureInfo.CurrentCulture.DateTimeFormat.MonthNames[CurrentDate.Month - 1] + " " + CurrentDate.Year.ToString(), myFont);
            // Narrows and centers TitleString on the text. OnMouseDown hit-tests this rectangle,
            // and MakeYearEditorMesures below places the editor at its right end, so it has to run
            // first.
            TitleString = new RectangleF((Width - strSize.Width) / 2, TitleString.Y, strSize.Width, strSize.Height);

            e.Graphics.DrawString(CultureInfo.CurrentCulture.DateTimeFormat.MonthNames[CurrentDate.Month - 1]
                + " " + CurrentDate.Year.ToString(), myFont, myTitleBrush,
                TitleString, DrawFormat);

            #region Кнопки мес

            // Month buttons take the title text height, replacing the height set in OnResize.
            ButtonRight.Height = ButtonLeft.Height = (int)strSize.Height;

            MakeYearEditorMesures(e.Graphics, myFont);

            // In a full repaint Flat is combined with each button's state.
            ControlPaint.DrawButton(e.Graphics, ButtonLeft, m_ButtonLeftState | ButtonState.Flat);
            e.Graphics.DrawImage(bmLeft, new Point(ButtonLeft.Left + (ButtonLeft.Width - bmLeft.Width) / 2,
                ButtonLeft.Top + (ButtonLeft.Height - bmLeft.Height) / 2));

            ControlPaint.DrawButton(e.Graphics, ButtonRight, m_ButtonRightState | ButtonState.Flat);
            e.Graphics.DrawImage(bmRight, new Point(ButtonRight.Right - (ButtonRight.Width + bmRight.Width) / 2,
                ButtonRight.Top + (ButtonRight.Height - bmRight.Height) / 2));
            #endregion

            DayNames = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames;

            // Rotates the names so column 0 is the culture's first day. With Monday first, i runs
            // 1 to 7 and i % 7 picks Monday to Saturday, then Sunday (index 0) for column 6.
            for (int i = (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek; i < DayNames.Length + (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek; i++)
            {
                int j = i - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                j = j < 0 ? j + DayNames.Length : j;

                // Day names use TitleBackColor on the body background.
                e.Graphics.DrawString(DayNames[i % DayNames.Length], myFont, myReverseTitleBrush, new RectangleF(j * RectWidth, Height * 0.2f, RectWidth, RectHeight), DrawFormat);
            }
            e.Graphics.DrawLine(myPen, 0, Height * 0.3f, Width, Height * 0.3f);

            e.Graphics.DrawImage(bmConner, new Point(Width - bmConner.Width, Height - bmConner.Height));

            // The grid walk starts on the 1st of the shown month.
            dt = m_CurrentDate.AddDays(-1 * m_CurrentDate.Day + 1);
            rows = 0;

            bodyTop = Height * 0.3f;

            // A null BoldedDates becomes empty so Array.IndexOf below has an array to search.
            if (m_BoldedDates == null)
            {
                m_BoldedDates = new DateTime[] { };

            }

            #region Задатчик года



            if (_IsOnYearEditState == true)
            {

                // Year editor: the year on a wheat box, then a button-face strip with the up arrow
                // centered in its top half and the down arrow in its bottom half, a dividing line
                // and a frame.
                e.Graphics.FillRectangle(Brushes.Wheat, YearRect);
                e.Graphics.DrawString(CurrentDate.Year.ToString(), myFont, Brushes.DarkBlue, YearRect);
                e.Graphics.FillRectangle(SystemBrushes.ButtonFace, UpDownYearBtns);

                int XRect = (int)Math.Round((UpDownYearBtns.Left + (UpDownYearBtns.Width - bmUp.Width) / 2F));
                int DUP = 0;
                int DDn = 0;
                // The pressed arrow moves one pixel right and down; DownClicked, set by the upper
                // half, moves the up arrow.
                if (UpDownState == UpDownBtnsState.DownClicked)
                {
                    DUP = 1;
                }
                if (UpDownState == 0)
                {
                    DDn = 1;
                }
                // Example with a strip 13 high and 4-pixel arrows: the up arrow sits at Top + (6.5
                // - 4) / 2 = Top + 1.25, and the down arrow at Bottom - (6.5 + 4) / 2 = Bottom -
                // 5.25, each rounded.
                var YUp = new Point(XRect + DUP, (int)Math.Round((UpDownYearBtns.Top + (UpDownYearBtns.Height / 2F - bmUp.Height) / 2F)) + DUP);
                var YDn = new Point(XRect + DDn, (int)Math.Round((UpDownYearBtns.Bottom - (UpDownYearBtns.Height / 2F + bmUp.Height) / 2F)) + DDn);

                e.Graphics.DrawImage(bmUp, YUp);
                e.Graphics.DrawImage(bmDown, YDn);

                e.Graphics.DrawLine(Pens.Black, YearRect.Right - 1, YearRect.Top, YearRect.Right - 1, YearRect.Bottom);
                Pen p = new Pen(SystemBrushes.ControlDark);
                e.Graphics.DrawLine(p, UpDownYearBtns.Left, UpDownYearBtns.Top + UpDownYearBtns.Height / 2, UpDownYearBtns.Right - 1, UpDownYearBtns.Top + UpDownYearBtns.Height / 2);


                e.Graphics.DrawRectangle(Pens.Black, YearEditorComplex);
            }



            #endregion

            for (int i = 0; i < DateTime.DaysInMonth(CurrentDate.Year, CurrentDate.Month); i++)
            {
                // Grid columns follow the culture's FirstDayOfWeek, as the day-name header does:
                // the first day of the week is 0 and the last is 6.
                int j = ((int)dt.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
                // The selected day is drawn reversed: a TitleBackColor fill with text in
                // TitleForeColor.
                if (dt == m_CurrentDate)
                {
                    e.Graphics.FillRectangle(myReverseTitleBrush, new RectangleF(j * RectWidth, bodyTop + rows * RectHeight, RectWidth, RectHeight));
                    // Bold is chosen by an exact match in BoldedDates.
                    if (Array.IndexOf(m_BoldedDates, dt) < 0)
                    {
                        e.Graphics.DrawString(dt.Day.ToString(), myFont, myTitleBrush, new RectangleF(j * RectWidth, bodyTop + rows * RectHeight, RectWidth, RectHeight), DrawFormat);

                    }
                    else
                    {
                        e.Graphics.DrawString(dt.Day.ToString(), BoldedFont, myTitleBrush, new RectangleF(j * RectWidth, bodyTop + rows * RectHeight, RectWidth, RectHeight), DrawFormat);
                    }
                }
                else
                {
                    if (Array.IndexOf(m_BoldedDates, dt) < 0)
                    {
                        e.Graphics.DrawString(dt.Day.ToString(), myFont, myDaysBrush, new RectangleF(j * RectWidth, bodyTop + rows * RectHeight, RectWidth, RectHeight), DrawFormat);
                    }
                    else
                    {
                        e.Graphics.DrawString(dt.Day.ToString(), BoldedFont, myDaysBrush, new RectangleF(j * RectWidth, bodyTop + rows * RectHeight, RectWidth, RectHeight), DrawFormat);
                    }
                }
                dt = dt.AddDays(1);
                // The row advances when the next day is the culture's first day of the week.
                // Example: with Monday first, a 31-day month starting
                // on a Sunday puts the 1st alone on row 0 and the 31st on row 5, so six rows (0.3H
                // to 0.9H) are the most it needs.
                if (dt.DayOfWeek == CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)
                    rows++;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Sets the default 214×220 size, which gives 30-pixel columns and 22-pixel rows, plus a
        /// button-face background and a fixed single border.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MyCalendar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Name = "MyCalendar";
            this.Size = new System.Drawing.Size(214, 220);
            this.ResumeLayout(false);

        }
    }
}
