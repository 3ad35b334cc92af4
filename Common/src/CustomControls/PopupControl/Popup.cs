using System;
using System.Drawing;
using System.Windows.Forms;

namespace Common.CustomControls.PopupControl
{
    /// <summary>
    /// Всплывающая панель с произвольным контролом (выпадает под контролом-владельцем, закрывается
    /// при щелчке вне нее). Resizable - размер панели можно менять мышью за правый нижний угол.
    /// </summary>
    public class Popup : ToolStripDropDown
    {
        private const int WM_NCHITTEST = 0x0084;
        private const int HTBOTTOMRIGHT = 17;
        private const int GripSize = 10;

        private Control _content;
        private ToolStripControlHost _host;

        public bool Resizable { get; set; }

        public Control Content
        {
            get { return _content; }
        }

        public Popup(Control content)
        {
            if (content == null)
                throw new ArgumentNullException("content");
            _content = content;
            AutoSize = false;
            DoubleBuffered = true;
            Padding = Margin = Padding.Empty;
            _host = new ToolStripControlHost(content);
            _host.Padding = _host.Margin = Padding.Empty;
            _host.AutoSize = false;
            Size = _host.Size = content.Size;
            Items.Add(_host);
            content.Disposed += delegate { _content = null; Dispose(true); };
        }

        /// <summary>
        /// Показывает панель под контролом control
        /// </summary>
        public void Show(Control control)
        {
            if (control == null)
                throw new ArgumentNullException("control");
            Show(control, new Point(0, control.Height));
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (_host != null)
                _host.Size = Size;
        }

        /// <summary>
        /// Обработка изменения размера панели мышью: в правом нижнем углу сообщает Windows
        /// "угол рамки". true - сообщение обработано.
        /// </summary>
        public bool ProcessResizing(ref Message m)
        {
            if (!Resizable || m.Msg != WM_NCHITTEST || _content == null)
                return false;
            int lParam = m.LParam.ToInt32();
            Point pt = _content.PointToClient(new Point((short)(lParam & 0xffff), (short)(lParam >> 16)));
            if (pt.X >= _content.ClientSize.Width - GripSize && pt.Y >= _content.ClientSize.Height - GripSize)
            {
                m.Result = (IntPtr)HTBOTTOMRIGHT;
                return true;
            }
            return false;
        }

        protected override void WndProc(ref Message m)
        {
            if (ProcessResizing(ref m))
                return;
            base.WndProc(ref m);
        }
    }
}
