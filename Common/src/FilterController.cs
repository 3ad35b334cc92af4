/*
 * Builds a panel that holds one filter control under a 16-pixel header and slides it open or shut
 * by changing its width on a timer. AplFilter sizes the panel around the given control and puts it
 * in the inner container. MakeSize and DoShow then place the panel below the parent's top-docked
 * controls and start the opening run. A System.Timers.Timer calls OnMTimedEvent every 30 ms; each
 * tick moves the shared TempWidth by MyAdd and passes the width to the UI thread through SetWidth
 * and SetEnable. The timer field is also the busy flag: it exists only while a run is under way,
 * and it is disposed and cleared when the width passes either end.
 */
using System;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Windows.Forms;


namespace Common
{
    // Контейнер для отображения заголовка панели с используемыми фильтрами
    class FilterCntrHeader : Panel
    {
        public FilterCntrHeader()
        {
            Height = 16;
        }

    }


    //Контейнер для отображения панели фильтра
    class FilterControlConteiner : Panel
    {
       

        public FilterControlConteiner()
        {
        }
    }

    
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class FilterConteiner : Panel
    {
        FilterCntrHeader FilterHeader;
        FilterControlConteiner MainConteiner;


        /// <summary>
        /// Fully open width, set by AplFilter; a show run stops at it and a hide run starts from
        /// it.
        /// </summary>
        int InitialWidth;
        double SpeedInterval = 30,  TempWidth;

        /// <summary>
        /// Step added to TempWidth on each tick: +40 while opening and -40 while closing.
        /// </summary>
        int MyAdd;

        int MyTop, MyHeight;

       System.Timers.Timer MyTm;

        public FilterConteiner()
            : base()
        {


            this.Visible = false;


            FilterHeader = new FilterCntrHeader();

            FilterHeader.Parent = this;

            MainConteiner = new FilterControlConteiner();

            MainConteiner.Parent = this;

          

            

            // The panel starts hidden and zero wide, so the first DoShow opens it from the
            // collapsed state.
            this.Width = 0;
            this.BorderStyle = BorderStyle.FixedSingle;

            this.DoubleBuffered = true;


        }

        public void AplFilter(Control ctrl)
        {
            this.Visible = false;

            if (ctrl != null)
            {


                FilterHeader.Left = 2;
                FilterHeader.Top = 2;

                // Worked sizes for a 200 by 100 control: content top is 2+16+2=20, the panel is
                // 206 wide and 100+20+4=124 high, the header is 200 wide and InitialWidth is 206.
                MainConteiner.Top = FilterHeader.Top + FilterHeader.Height + 2;
                MainConteiner.Left = 2;
                MainConteiner.Width = ctrl.Width;
                MainConteiner.Height = ctrl.Height;


              this.Width = MainConteiner.Width + 6;
              this.Height = MainConteiner.Height + MainConteiner.Top + 4;
              InitialWidth = this.Width;
              FilterHeader.Width = this.Width - 6;
                
               
            }

            // A different control already in the container is removed, along with everything else,
            // before the new one is added. With a null argument any hosted control is cleared and
            // the sizes stay as they were, so IsEmpty becomes true.
            if (MainConteiner.Controls.Count > 0)
            {
                if (MainConteiner.Controls[0] != ctrl)
                {
                    MainConteiner.Controls.Clear();
                }
            }

            if (ctrl != null)
            {
                
                    MainConteiner.Controls.Add(ctrl);
               
            }


           
        }

        public bool IsEmpty
        {
            get
            {
                if (MainConteiner.Controls.Count == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

     



                
        protected 
            override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);

            // Header and content stay pinned to the right edge, so they slide in from the left as
            // the width grows. With a 200-wide header, a width of 40 puts them at 40-200-4=-164,
            // and the full width of 206 puts them back at 2.
            FilterHeader.Left = this.Width - FilterHeader.Width - 4;
            MainConteiner.Left = FilterHeader.Left;
        }

        /// <summary>
        /// MyAdd is set before the busy check, so calling DoShow during a hide run reverses the
        /// running animation from its current TempWidth instead of starting a new one.
        /// </summary>
        public void DoShow()
        {

            MyAdd = 40;
            if (MyTm == null)
            {
                // A new run starts at width 0, at the top of the free area and at left -1. Parent
                // must be set for this.
                TempWidth = 0;
                this.BringToFront();
                MakeSize();
                this.Top = this.Parent.ClientRectangle.Top + MyTop;
                this.Left = -1;

                MyTm = new System.Timers.Timer();
                MyTm.Interval = SpeedInterval;
                MyTm.Elapsed += new System.Timers.ElapsedEventHandler(OnMTimedEvent);
                MyTm.Enabled = true;

                this.Visible = true;

            }
        }

        public void DoHide()
        {
            // A hide run starts from the full width and keeps the panel's position. The timer ends
            // it at width 0 with the panel disabled.
            MyAdd = -40;
            if (MyTm == null)
            {

                TempWidth = InitialWidth;
                MyTm = new System.Timers.Timer();
                MyTm.Interval = SpeedInterval;
                MyTm.Elapsed += new System.Timers.ElapsedEventHandler(OnMTimedEvent);
                MyTm.Enabled = true;


            }
        }


        private delegate void SetMyWidthCB(int MyWidth);
        private delegate void SetMyEnableState(bool EnableState);

        /// <summary>
        /// Elapsed is raised on a thread-pool thread, so the value is passed back to the control's
        /// thread with Invoke before it is applied.
        /// </summary>
        void SetWidth(int MyWidth)
        {

            if (this.InvokeRequired)
            {
                SetMyWidthCB MySetter = new SetMyWidthCB(SetWidth);
                object[] par = { MyWidth };
                this.Invoke(MySetter, par);
            }
            else
            {
                if (this.Width > 0 || this.Width < InitialWidth)
                {
                    this.Width = MyWidth;
                }
            }
        }

        void SetEnable(bool EnableState)
        {

            if (this.InvokeRequired)
            {
                SetMyEnableState MySetter = new SetMyEnableState(SetEnable);
                object[] par = { EnableState };
                this.Invoke(MySetter, par);
            }
            else
            {
                this.Enabled = EnableState;
            }
        }


        /// <summary>
        /// Worked run with InitialWidth 106. Showing applies 0, 40 and 80; then TempWidth 120
        /// exceeds 106, so width 106 is set, the panel is enabled and the timer is dropped. Hiding
        /// applies 106, 66 and 26; then -14 sets width 0 and disables the panel.
        /// </summary>
        void OnMTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {

            if (TempWidth > InitialWidth)
            {
                SetWidth(InitialWidth);
                SetEnable(true);
                if (MyTm != null)
                {
                    MyTm.Dispose();
                    MyTm = null;
                }
            }
            else
                if (TempWidth < 0)
                {
                    SetWidth(0);
                    SetEnable(false);
                    if (MyTm != null)
                    {
                        MyTm.Dispose();
                        MyTm = null;
                    }
                }

                else
                {
                    SetWidth(Convert.ToInt32(TempWidth));
                    TempWidth = TempWidth + MyAdd;

                }


        }

        public bool IsBuzy
        {
            get
            {
                if (MyTm == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }


            }
        }


        /// <summary>
        /// Needs a parent. Each Top-docked control in Parent.Controls, this panel included, adds
        /// its height to the offset. Top- and Bottom-docked ones also shrink the free height.
        /// </summary>
        public void MakeSize()
        {
            MyTop = 0;
            MyHeight = this.Parent.ClientRectangle.Height;


            foreach (Control c in this.Parent.Controls)
            {
                if (c.Dock == DockStyle.Top)
                {
                    MyTop = MyTop + c.Height;
                    MyHeight = MyHeight - c.Height;
                }

                if (c.Dock == DockStyle.Bottom)
                {
                  
                    MyHeight = MyHeight - c.Height;
                }


            }



        }


    }
}
