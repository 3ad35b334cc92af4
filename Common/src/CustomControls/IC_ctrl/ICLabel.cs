/*
 * Draws a Label that can blink by flipping its Visible flag every _blinkInterval milliseconds (500
 * by default). Each BackgroundWorker run sleeps on a worker thread and returns the opposite of the
 * current visibility. The completion handler applies that value and starts the next run, which
 * keeps the loop going. Turning Blink off detaches both handlers and hides the label, so the next
 * completion does not arrive and the loop stops.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Common.CustomControls.IC_ctrl
{
    [ToolboxBitmap(typeof(Label))]
    public class ICLabel : Label
    {
        public delegate void SetVisibleDelegate(bool p_visible);

        private bool _blink = false;
        private bool _isVisvible;
        private int _blinkInterval = 500;
        private System.Threading.Timer _timer;
        private BackgroundWorker bgw_blink; 
        private bool ShowText;

        #region - - -  Properties  - - -
        [Browsable(true)]
        [Category("Main")]
        public bool Blink
        {
            get
            {
                return _blink;
            }
            set
            {
                if (value != _blink)
                {
                    _blink = value;
                    if (_blink)
                    {
                        // The label is made visible first, so blinking always starts from a shown
                        // state.
                        this.Visible = true;
                        #region
                            // Outside run time no handlers are attached, so the label is only
                            // shown and never flips.
                            if (Sets.GlobSet.ISRUNTIME)
                            {
                                bgw_blink.DoWork += new DoWorkEventHandler(bgw_blink_DoWork);
                                bgw_blink.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_blink_RunWorkerCompleted);
                                // A run still in progress is not restarted. Its completion, now
                                // handled again, carries the loop on.
                                if (!bgw_blink.IsBusy)
                                { bgw_blink.RunWorkerAsync(); }
                            }

                            #endregion
                    }
                    else
                    {
                        if (Sets.GlobSet.ISRUNTIME)
                        {
                            bgw_blink.DoWork -= bgw_blink_DoWork;
                            bgw_blink.RunWorkerCompleted -= bgw_blink_RunWorkerCompleted;
                        }
                        // Turning blinking off leaves the label hidden, not shown.
                        this.Visible = false;
                        _blink = false;
                    }
                }
            }
        }
        #endregion
        public ICLabel()
        {
            bgw_blink = new BackgroundWorker();

        }

        protected override void Dispose(Boolean disposing)
        {
            // stop animation
            Blink = false;
            // With the handlers detached, a run still sleeping finishes without changing Visible
            // or starting another run.
            base.Dispose(disposing);
        }
        
        private void bgw_blink_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(_blinkInterval);
            // Returns the next visibility, and the completion handler applies it.
            e.Result = !this.Visible;
        }

        private void bgw_blink_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The result is read back through its text form ("True" or "False"). If parsing fails,
            // the label is hidden.
            bool.TryParse(e.Result.ToString(), out _isVisvible);
            this.Visible = _isVisvible;  
            if (!bgw_blink.IsBusy)
                bgw_blink.RunWorkerAsync();
        }
    }
}
