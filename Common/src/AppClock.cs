using System;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Часы программы: идут раз в секунду от местного времени со сдвигом, заданным SetDateTime
    /// (время сервера базы данных), и сообщают о каждом тике в OnTimeChanged (в потоке интерфейса).
    /// </summary>
    public class AppClock : IDisposable
    {
        private Timer _timer;
        private TimeSpan _offset = TimeSpan.Zero;

        public event EventHandler OnTimeChanged;

        public AppClock()
        {
            _timer = new Timer();
            _timer.Interval = 1000;
            _timer.Tick += new EventHandler(_timer_Tick);
        }

        public bool Enabled
        {
            get { return _timer.Enabled; }
            set { _timer.Enabled = value; }
        }

        /// <summary> текущее время программы </summary>
        public DateTime NowDateTime
        {
            get { return DateTime.Now + _offset; }
        }

        /// <summary> переводит часы на заданное время </summary>
        public void SetDateTime(DateTime now)
        {
            _offset = now - DateTime.Now;
            RaiseTimeChanged();
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            RaiseTimeChanged();
        }

        private void RaiseTimeChanged()
        {
            if (OnTimeChanged != null)
                OnTimeChanged(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
