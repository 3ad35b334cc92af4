/*
 * Draws a taskbar-like strip with one button per registered form and lets the user switch to or
 * close those forms. FormCollection holds the forms plus a Hashtable that maps each form to the
 * rectangle where it was last painted. OnPaint fills that map, and hover and click handlers look
 * forms up by point through it, so hit-testing always reflects the most recent paint. Add and
 * Remove keep the collection, the optional window-list menu items, the TextChanged subscriptions
 * and the FormAdded/FormRemoved events in step, under a shared static lock.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Interfaces;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using Common.Forms;

namespace Common.CustomControls
{
    public class FormCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Key is the form and value is the Rectangle it occupied in the last paint. Entries are
        /// only created while painting, so a form that was added but not yet painted cannot be hit.
        /// </summary>
        private Hashtable FrmsTaskRects;

        public FormCollection()
        {
            FrmsTaskRects = new Hashtable();
        }
        public int Add(Form value)
        {
           return List.Add(value);
        }

        public int IndexOf(Form value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, Form value)
        {
            List.Insert(index, value);
        }

        public void Remove(Form value)
        {
            List.Remove(value);
        }

        public bool Contains(Form value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Linear scan with half-open bounds: a rectangle with X=1 and width 150 has Right=151, so
        /// X=150 hits and X=151 does not. Only forms that are visible or VirtualMinimized count,
        /// the same filter OnPaint uses, so stale rectangles of forms hidden since the last paint
        /// are skipped.
        /// </summary>
        public Form GetFormByXYBar(Int32 _X, Int32 _Y)
        {


            foreach (DictionaryEntry _rect in this.FrmsTaskRects)
            {
                Rectangle rectToTest = (Rectangle)_rect.Value;

                if (((_rect.Key as Form).Visible == true) || ((_rect.Key as BaseForm).VirtualMinimized == true))
                {
                    if (((_X >= rectToTest.X) && (_X < rectToTest.Right))
                        &&
                       ((_Y >= rectToTest.Y) && (_Y < rectToTest.Bottom)))
                    {
                        // нашли, больше ничего не нужно делать - возвращаем наружу
                        return _rect.Key as Form;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Creates the entry on first use and overwrites it on later paints, so each form keeps
        /// exactly one rectangle.
        /// </summary>
        public void AssociateFormBounds(Form _frm, Rectangle _rect)
        {
            if (this.FrmsTaskRects.Contains(_frm) == false)
                this.FrmsTaskRects.Add(_frm, null);

            this.FrmsTaskRects[_frm] = _rect;
        }

        /// <summary>
        /// Called from Remove so that a removed form can no longer be found by point.
        /// </summary>
        public void DeAssociateFormBounds(Form _frm)
        {
            if (this.FrmsTaskRects.Contains(_frm) == true)
                this.FrmsTaskRects.Remove(_frm);

        }

        /// <summary>
        /// The getter yields null for an element that is not a Form; the setter rejects null with
        /// an exception.
        /// </summary>
        public System.Windows.Forms.Form this[int index]
        {
            get { return List[index] as Form; }
            set
            {
                if (value != null)
                    List[index] = value;
                else
                    throw new Exception("FormCollection - может содержать только экземпляры классов Form (либо унаследованные от оного)...");
            }
        }
    }


    public class FormsControllerBar : ScrollableControl, System.ComponentModel.IComponent, System.IDisposable, Interfaces.IFormsControllerBar
    {
        private FormCollection _forms;
        private LinearGradientBrush _mainBackGroundBrush;
        private LinearGradientBrush _mainActiveItemBkg;

        private System.Windows.Forms.ToolTip tTip;

        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem mnuCloseAll;
        private System.Windows.Forms.ToolStripMenuItem mnuCloseIt;
        private System.Windows.Forms.ToolStripMenuItem mnuCloseAllButThis;

        /// <summary>
        /// Static, so every bar instance shares this one lock; it guards Add, Contains and Remove
        /// but not painting or the menu handlers.
        /// </summary>
        static object locker = new object();

        private ToolStripMenuItem _MdiWindowList;

        public event SimpleTemplateDelegate<System.Windows.Forms.Form> FormAdded;
        public event SimpleTemplateDelegate<System.Windows.Forms.Form> FormRemoved;

        [Browsable(true)]
        [Category(@"Props")]
        public ToolStripMenuItem MdiWindowList
        {
            get { return _MdiWindowList; }
            // Each non-null assignment appends a separator, so window items added later appear
            // after it; assigning the same item twice adds two separators.
            set
            {
                _MdiWindowList = value;

                if (value != null)
                    value.DropDownItems.Add(new ToolStripSeparator());
            }
        }


        [Browsable(true)]
        [Category(@"Props")]
        public Int32 BarHeight
        {
            get { return Height; }
            // Negative heights are ignored; Refresh repaints at once, and the resulting size
            // change rebuilds the gradient brushes in OnSizeChanged.
            set
            {
                if (value >= 0)
                {
                    Size = new Size(Width, value);
                    Refresh();
                }
            }
        }

        private Int32 _maxItemWidth = 150;
        private Int32 _minItemWisth = 50;

        /// <summary>
        /// Compared with the current height in OnSizeChanged; because it starts at -1, the first
        /// size change always builds the brushes.
        /// </summary>
        private Int32 _prevMainHeight = -1;

        public System.Collections.CollectionBase Forms { get { return _forms; } }

        /// <summary>
        /// The brushes are not created here, so a size change must reach OnSizeChanged before
        /// OnPaint fills the background at runtime.
        /// </summary>
        public FormsControllerBar()
            : base()
        {

            InitializeComponent();

            _forms = new FormCollection();
            tTip = new System.Windows.Forms.ToolTip();
            tTip.UseFading = true;
            tTip.UseAnimation = true;
            tTip.ShowAlways = false;

            // User painting with double buffering means OnPaint draws the whole bar, and
            // ResizeRedraw repaints it on every resize.
            SetStyle(ControlStyles.UserPaint |
    ControlStyles.ResizeRedraw |
    ControlStyles.AllPaintingInWmPaint |
    ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
        }



        /// <summary>
        /// Queues a repaint through Invalidate instead of painting immediately; after disposal it
        /// does nothing, so late TextChanged events are harmless.
        /// </summary>
        public void Update()
        {
            if (IsDisposed == false)
                this.Invalidate();

        }



        /// <summary>
        /// A form that is already present is ignored. The handler is removed before it is added so
        /// that it is attached only once, and FormAdded is raised while the lock is still held.
        /// </summary>
        public void Add(Form frm)
        {
            lock (locker)
            {
                if (_forms.Contains(frm) == false)
                {
                    _forms.Add(frm);


                    frm.TextChanged -= new EventHandler(frm_TextChanged);
                    frm.TextChanged += new EventHandler(frm_TextChanged);

                    Update();

                    if (MdiWindowList != null)
                    {
                        System.Windows.Forms.ToolStripMenuItem _wlItem = new ToolStripMenuItem();

                        // Takes the menu image from frm.Icon; the Tag set below lets
                        // WindowListItem_Click find the form.
                        _wlItem.Image = frm.Icon.ToBitmap();


                        _wlItem.Text = frm.Text;
                        _wlItem.Click += new EventHandler(WindowListItem_Click);
                        _wlItem.Tag = frm;
                        // Remove finds this menu item through its Tag, which holds the form.
                        _wlItem.Name = "__WLI_" + frm.Name;

                        _MdiWindowList.DropDownItems.Add(_wlItem);
                    }

                    if (FormAdded != null)
                        FormAdded(frm);
                }
            }
        }

        public bool Contains(Form frm)
        {
            lock (locker)
            {
                return _forms.Contains(frm);
            }
        }

        /// <summary>
        /// Mirrors the left-click path in OnMouseClick: clears VirtualMinimized, brings the form to
        /// front, shows it if hidden, then repaints. The cast means window-list forms are expected
        /// to be BaseForm.
        /// </summary>
        private void WindowListItem_Click(object sender, EventArgs e)
        {
            Form _f = (sender as ToolStripMenuItem).Tag as Form;
            if (_f != null)
            {
                BaseForm _bf = (BaseForm)_f;

                _bf.VirtualMinimized = false;

                _bf.BringToFront();
                if (_bf.Visible == false)
                {
                    _bf.Visible = true;
                }

                Update();
            }

        }

        /// <summary>
        /// Removing the form from both the list and the bounds map before Update makes its button
        /// vanish and stops hit-testing on it. Forms that are not present are ignored.
        /// </summary>
        public void Remove(Form frm)
        {
            lock (locker)
            {
                if (_forms.Contains(frm) == true)
                {
                    _forms.Remove(frm);
                    _forms.DeAssociateFormBounds(frm);
                    Update();

                    if (_MdiWindowList != null)
                    {
                        // Walks the menu from the end and deletes the first item whose Tag is this
                        // exact form instance.
                        for (Int32 i = _MdiWindowList.DropDownItems.Count - 1; i >= 0; --i)
                        {
                            if (object.ReferenceEquals(_MdiWindowList.DropDownItems[i].Tag, frm))
                            {
                                _MdiWindowList.DropDownItems.RemoveAt(i);
                                break;
                            }
                        }
                    }

                    frm.TextChanged -= new EventHandler(frm_TextChanged);

                    if (FormRemoved != null)
                        FormRemoved(frm);

                }
            }
        }

        /// <summary>
        /// A button whose form equals MActiveMdiChild gets the active gradient. The icon sits 8 px
        /// in from the left and is centred vertically, so for a height of 29 its top is (29-16)/2 =
        /// 6. The text then starts at x+26 with an icon or at x+2 without one.
        /// </summary>
        private void DrawFormItem(Form frm, Graphics _graph, Int32 _x, Int32 _y, Int32 _Width, Int32 _Height)
        {
            Int32 _shiftLeft = 2;
            Int32 _iconSize = 16;

            Rectangle _rect = new Rectangle(_x, _y, _Width, _Height);

            if (frm != null)
            {
                if (Sets.GlobSet._CMFC.MActiveMdiChild == frm)
                {
                    _graph.FillRectangle(_mainActiveItemBkg, _rect);
                }
                Int32 _nextIndent = 0;

                String _text = frm.Text;
                Icon _frmIcon = null;
                if (frm.Icon != null)
                {
                    // The icon is copied at 16×16 and disposed right after drawing.
                    _frmIcon = new Icon(frm.Icon, new Size(_iconSize, _iconSize));
                }
                Int32 _iconDrawTop = 0;
                if ((frm.ShowIcon == true) && (_frmIcon != null))
                {
                    _iconDrawTop = (_rect.Height - _iconSize) / 2;
                    _graph.DrawIcon(_frmIcon, new Rectangle(_x + _iconSize / 2, _y + _iconDrawTop, _iconSize, _iconSize));

                }
                if (_frmIcon != null)
                    _frmIcon.Dispose();

                if (string.IsNullOrEmpty(_text) == false)
                {
                    SizeF _tsz = _graph.MeasureString(_text, Font);

                    Int32 _txtDrawTop = (Int32)(_y + (_rect.Height - _tsz.Height) / 2);

                    if (frm.ShowIcon == true)
                        _nextIndent = _x + _shiftLeft + _iconSize / 2 + _iconSize;
                    else
                        _nextIndent = _x + _shiftLeft;


                    string _tToE = "...";
                    Int32 _toEWidth = (int)_graph.MeasureString(_tToE, Font).Width;


                    // test if text is wider than button
                    if ((_tsz.Width) + _nextIndent - _x > _rect.Width - _toEWidth)
                    {
                        string _s = _text;


                        while (((int)_graph.MeasureString(_s + _tToE, Font).Width + _iconSize + 5 + _shiftLeft) > _rect.Width && _s != "")
                        {
                            _s = _s.Substring(0, _s.Length - 1);

                        }

                        _graph.DrawString(_s + _tToE, Font, new SolidBrush(ForeColor), new RectangleF(_nextIndent, _txtDrawTop,
                      (_rect.Left + _rect.Width) - _nextIndent, _tsz.Height));
                    }
                    else
                    {

                        _graph.DrawString(_text, Font, new SolidBrush(ForeColor), new RectangleF(_nextIndent, _txtDrawTop,
                     (_rect.Left + _rect.Width) - _nextIndent, _tsz.Height));
                    }
                }


                // The border is drawn last so it sits over the fill, icon and text.
                ControlPaint.DrawBorder3D(_graph, _rect);


            }
        }

        /// <summary>
        /// Both gradients span the current Height from bottom to top, which is why they are rebuilt
        /// whenever the height changes.
        /// </summary>
        private void MakeGardientBrushes()
        {
            _mainBackGroundBrush = new LinearGradientBrush(new Point(0, this.Height), new Point(0, 0), this.BackColor, ControlPaint.LightLight(this.BackColor));
            _mainActiveItemBkg = new LinearGradientBrush(new Point(0, this.Height), new Point(0, 0), this.BackColor, SystemColors.AppWorkspace);
        }

        private void frm_TextChanged(object sender, EventArgs e)
        {
            this.Update();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Outside the runtime flag, nothing is painted beyond the base control.
            if (Sets.GlobSet.ISRUNTIME)
            {
                e.Graphics.FillRectangle(_mainBackGroundBrush, e.ClipRectangle);

                // Buttons start at y=2 and are Height-3 tall, leaving one pixel below them.
                Int32 _height = Height - 3;

                System.Int32 _width = _maxItemWidth;

                // The count includes hidden forms. With Width 400 and 3 forms, 1+450 > 400, so
                // each button is 400/3 = 133 px; with 2 forms, 301 ≤ 400 keeps them at 150 px.
                if ((_forms.Count >= 1) && ((1 + _forms.Count * _maxItemWidth) > Width))
                    _width = Width / _forms.Count;


                Int32 j = 0;

                // Each element is cast to BaseForm. j advances only for drawn forms, so hidden
                // ones leave no gap, and the rectangles stored here are what GetFormByXYBar tests.
                foreach (BaseForm frm in _forms)
                {
                    if ((frm.Visible == true) || (frm.VirtualMinimized == true))
                    {
                        var _rect = new Rectangle(1 + j * _width, 2, _width, _height);
                        DrawFormItem(frm, e.Graphics, _rect.X, _rect.Y, _rect.Width, _rect.Height);
                        ++j;
                        _forms.AssociateFormBounds(frm, _rect);
                    }
                }
            }
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);

            // MousePosition is in screen coordinates, so it is converted to client coordinates to
            // match the stored rectangles.
            var _p = this.PointToClient(MousePosition);

            Form _homeForm = _forms.GetFormByXYBar(_p.X, _p.Y);
            if (_homeForm != null)
            {
                tTip.SetToolTip(this, _homeForm.Text);

            }

        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Only a change in height alters the vertical gradients, so a width-only change has no
            // need to rebuild them.
            if (_prevMainHeight != Size.Height)
                MakeGardientBrushes();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // Invoke runs this delegate synchronously on the control's thread.
            GenericDelegate grd = delegate ()
            {
                object _form = _forms.GetFormByXYBar(e.X, e.Y);
                if (_form != null)
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        BaseForm _baseForm = (BaseForm)_form;
                        _baseForm.VirtualMinimized = false;

                        _baseForm.BringToFront();
                        if (_baseForm.Visible == false)
                        {
                            _baseForm.Visible = true;
                        }
                        Update();
                    }
                    else
                    {
                        // Right-click stores the form in the menu's Tag for the close handlers and
                        // disables "all but this" when only one form is listed.
                        mnuCloseAllButThis.Enabled = (_forms.Count > 1);
                        contextMenuStrip1.Tag = _form;
                        contextMenuStrip1.Show(this.PointToScreen(e.Location));
                    }
                }
            };
            base.Invoke(grd);

        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuCloseIt = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCloseAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCloseAllButThis = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuCloseIt,
            this.mnuCloseAll,
            this.mnuCloseAllButThis});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(216, 70);
            // 
            // mnuCloseIt
            // 
            this.mnuCloseIt.Name = "mnuCloseIt";
            this.mnuCloseIt.Size = new System.Drawing.Size(215, 22);
            this.mnuCloseIt.Text = "Закрыть";
            this.mnuCloseIt.Click += new System.EventHandler(this.mnuCloseIt_Click);
            // 
            // mnuCloseAll
            // 
            this.mnuCloseAll.Name = "mnuCloseAll";
            this.mnuCloseAll.Size = new System.Drawing.Size(215, 22);
            this.mnuCloseAll.Text = "Закрыть все";
            this.mnuCloseAll.Click += new System.EventHandler(this.mnuCloseAll_Click);
            // 
            // mnuCloseAllButThis
            // 
            this.mnuCloseAllButThis.Name = "mnuCloseAllButThis";
            this.mnuCloseAllButThis.Size = new System.Drawing.Size(215, 22);
            this.mnuCloseAllButThis.Text = "Закрыть все, кроме этого";
            this.mnuCloseAllButThis.Click += new System.EventHandler(this.mnuCloseAllButThis_Click);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Walks from the end so the indices stay valid if closing a form removes it from the
        /// collection during the loop.
        /// </summary>
        void mnuCloseAll_Click(object sender, EventArgs e)
        {
            for (Int32 i = _forms.Count - 1; i >= 0; --i)
            {
                _forms[i].Close();
            }
        }

        void mnuCloseAllButThis_Click(object sender, EventArgs e)
        {
            for (Int32 i = _forms.Count - 1; i >= 0; --i)
            {
                // Skips the form that was right-clicked, which OnMouseClick stored in the menu's
                // Tag.
                if (object.Equals(contextMenuStrip1.Tag, _forms[i]) == false)
                    _forms[i].Close();
            }
        }

        void mnuCloseIt_Click(object sender, EventArgs e)
        {
            // Closes the form only if the Tag holds a Form.
            if (contextMenuStrip1.Tag is Form)
            {
                (contextMenuStrip1.Tag as Form).Close();
            }
        }
    }
}
