/*
 * Shows a progress bar with an elapsed-time label under it. Start records the moment and starts a
 * one-second timer. Each tick and Stop rewrite the label as now minus that moment, and Clear
 * empties both. Only SetProgressBar moves the bar, so timing and progress run independently and
 * the caller drives each.
 */
using System;
using System.Windows.Forms;

namespace Common.Forms.Controls
{
    /// <summary>
    /// Полоса хода длительной операции с прошедшим временем (чч:мм:сс) под ней.
    /// </summary>
    public class ProgressBarWithTimer : UserControl
    {
        private readonly ProgressBar progressBar = new ProgressBar();
        private readonly Label timeLabel = new Label();
        private readonly Timer timer = new Timer();
        private DateTime started;

        public ProgressBarWithTimer()
        {
            progressBar.Dock = DockStyle.Top;
            timeLabel.Dock = DockStyle.Bottom;
            timeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            Controls.Add(timeLabel);
            Controls.Add(progressBar);
            // One tick a second matches the label's whole-second precision.
            timer.Interval = 1000;
            timer.Tick += (s, e) => ShowElapsed();
            Clear();
        }

        /// <summary>Пустая полоса и нулевое время.</summary>
        public void Clear()
        {
            progressBar.Value = 0;
            timeLabel.Text = TimeSpan.Zero.ToString();
        }

        /// <summary>Отсчет времени с текущего момента.</summary>
        public void Start()
        {
            // A restart moves the origin, but the label keeps its old text until the first tick a
            // second later.
            started = DateTime.Now;
            timer.Start();
        }

        /// <summary>Останавливает отсчет; на подписи остается итоговое время.</summary>
        public void Stop()
        {
            timer.Stop();
            // A last refresh after stopping leaves the exact final time rather than a value up to
            // a second old.
            ShowElapsed();
        }

        /// <summary>Положение полосы, в процентах (0-100).</summary>
        public void SetProgressBar(int percent)
        {
            // The bar keeps its default 0 to 100 range, so a value outside it makes ProgressBar
            // throw ArgumentOutOfRangeException.
            progressBar.Value = percent;
        }

        private void ShowElapsed()
        {
            var elapsed = DateTime.Now - started;
            // Days and fractions are dropped: 1 day 2:03:04.7 elapsed shows as 02:03:04.
            timeLabel.Text = new TimeSpan(elapsed.Hours, elapsed.Minutes, elapsed.Seconds).ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
