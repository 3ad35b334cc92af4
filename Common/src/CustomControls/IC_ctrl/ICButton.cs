/*
 * Draws a custom-painted push button with three looks (normal, hovered and pushed), an optional
 * centred picture, an optional triangular arrow and an optional popup. Each size change rebuilds
 * the gradient brushes, the body outline and the arrow triangle, because all of them depend on
 * Width and Height. OnPaint then draws these layers in a fixed order. The mouse handlers move the
 * state between Normal, Hovered and Pushed unless UserSataeProcessing hands that job to the owner.
 * Assigning Pushed through BtnState makes the mouse handlers ignore input until the state is
 * changed through the property again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using Common.CustomControls.PopupControl;

namespace Common.CustomControls.IC_ctrl
{
    public class ICButton : Control
    {
        private bool _userStateProcessing = false; //обработка состояия кнопки самостоятельно
        /// <summary>
        /// Vertical gradient fills for the three states. MakeBrushes rebuilds them on each size
        /// change because their end point is derived from Height.
        /// </summary>
        private LinearGradientBrush _brushNormalButton;
        private LinearGradientBrush _brushPushedButton;
        private LinearGradientBrush _brushHoveredButton;
        /// <summary>
        /// Eight corners of the button face, with each corner cut off diagonally by two pixels.
        /// MakeBrushes fills this in and it is used both as the fill shape and as the gray border.
        /// </summary>
        private Point[] _pntsBody;
        /// <summary>
        /// Six points of a one-pixel inner line along the lower-left corner, the bottom edge and
        /// the right edge. It is drawn only in the Normal and Hovered looks, so the Pushed look has
        /// no such line.
        /// </summary>
        private Point[] _pntsObvod;
        private ButtonStates _btnState;
        /// <summary>
        /// Set only when Pushed is assigned through BtnState. While it is true, every mouse handler
        /// below does nothing, including the call to its base event.
        /// </summary>
        private bool _mouseIgnore;
        private DialogResult _dialogResult;
        private Image _picture;
        /// <summary>
        /// Translucent gray (alpha 100 of 255) painted over the body last when the control is
        /// disabled.
        /// </summary>
        private Brush _brAlphaDisabled;
        private Brush _brArrow;
        private Color _clArrow;
        private ArrowLocations _arrowLocation;
        private ArrowOrientations _arrowOrientation;
        /// <summary>
        /// Reference arrow triangle: the tip is at (0,5) and the base is the vertical line x=5 from
        /// y=0 to y=10, so the arrow points left and spans 6 by 11 pixels. It is only ever copied,
        /// never moved itself.
        /// </summary>
        private Point[] _arrowPolyEtalon = new Point[] { new Point(0, 5), new Point(5, 0), new Point(5, 10) };
        /// <summary>
        /// Rotated and positioned copy of the reference triangle, recomputed by
        /// ApplyArrowParameters.
        /// </summary>
        private Point[] _arrowPoly;

        /// <summary>
        /// Created only by the PopUpUserControl setter, and shown by DoPopUp.
        /// </summary>
        private Popup _popUp;
        private UserControl _popUpUserControl;

        /// <summary>
        /// Raised only by the BtnState setter, with null event args. State changes written straight
        /// to the field by the mouse handlers do not raise it.
        /// </summary>
        public event EventHandler BtnStateChanged;
        
        public UserControl PopUpUserControl 
        {
            get { return _popUpUserControl; }
            set
            {
                // At design time, or when the same control is assigned again, the assignment is
                // dropped and no popup is created. Each new control creates a new resizable Popup.
                if (value != _popUpUserControl && Sets.GlobSet.ISRUNTIME)
                {
                    _popUpUserControl = value;
                    _popUp = new Popup(_popUpUserControl);
                    _popUp.Resizable = true;
                }
            }
        }

        public ButtonStates BtnState
        {
            get
            {
                return _btnState;
            }
            set
            {
                // Equal values return early, so no event is raised and no repaint happens.
                if (value != _btnState)
                {
                    _btnState = value;
                    if (_btnState == ButtonStates.Pushed)
                    { _mouseIgnore = true; }
                    else
                    { _mouseIgnore = false; }
                    
                    // Raised before the repaint, so a handler can read the new state and still see
                    // it drawn afterwards.
                    if (BtnStateChanged != null) { BtnStateChanged(this, null); }
                    
                    // Refresh paints at once rather than queueing a paint like Invalidate does.
                    Refresh(); 
                }
            }
        }
        [Browsable(true)]
        public ArrowLocations ArrowLocation
        {
            get { return _arrowLocation; }
            set
            {
                if (value != _arrowLocation)
                {
                    _arrowLocation = value;
                    // The triangle depends on both the location and the orientation, so it is
                    // rebuilt from the current pair whichever one changed.
                    ApplyArrowParameters(_arrowLocation, _arrowOrientation);
                    Invalidate(); 
                }
            }
        }
        [Browsable(true)]
        public ArrowOrientations ArrowOrientation
        {
            get { return _arrowOrientation; }
            set
            {
                if (value != _arrowOrientation)
                {
                    _arrowOrientation = value;
                    ApplyArrowParameters(_arrowLocation, _arrowOrientation);
                    Invalidate();
                }
            }
        }
        [Browsable(true)]
        public Color ArrowColor
        {
            get { return _clArrow; }
            set 
            { 
                if (value != _clArrow)
                {
                    _clArrow = value;
                    // A new brush is created on every colour change; until a colour is set
                    // _brArrow is null, so no arrow is painted until ArrowColor is assigned.
                    _brArrow = new SolidBrush(_clArrow);
                    if (_arrowLocation != ArrowLocations.None)
                    {
                        Invalidate(); 
                    }
                } 
            }
        }

        /// <summary>
        /// When true, the mouse handlers still repaint and raise their base events but leave the
        /// state alone, so the owner must set BtnState itself.
        /// </summary>
        public bool UserSataeProcessing { get { return _userStateProcessing; } set { _userStateProcessing = value; } }

        public DialogResult DialogResult
        {
            get { return _dialogResult; }
            set { _dialogResult = value; }
        }

        public Image Picture
        {
            get { return _picture; }
            set
            {
                if (value != _picture)
                {
                    _picture = value;
                    Invalidate();
                }
            }
        }

        public ICButton()
        {
            // With UserPaint and AllPaintingInWmPaint, all drawing happens in OnPaint with no
            // separate background erase. DoubleBuffer draws off-screen, which avoids flicker.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.UpdateStyles();
        }

        ~ICButton()
        {
            // The finalizer calls the brush-disposing method, which skips brushes that were never
            // made because the size never changed.
            Dispose();
        }

        /// <summary>
        /// Releases the three state gradients. The null checks cover a control whose size never
        /// changed.
        /// </summary>
        public void Dispose()
        {
            if (_brushHoveredButton != null) { _brushHoveredButton.Dispose(); }
            if (_brushNormalButton != null) { _brushNormalButton.Dispose(); }
            if (_brushPushedButton != null) { _brushPushedButton.Dispose(); }
        }

        /// <summary>
        /// Does nothing until a popup control has been assigned at run time.
        /// </summary>
        public void DoPopUp()
        {
            if (_popUp != null)
            {
                _popUp.Show(this);
            }
        }

        /// <summary>
        /// Rebuilds everything that depends on the size. It is called from OnSizeChanged before
        /// ApplyArrowParameters and before the repaint.
        /// </summary>
        private void MakeBrushes()
        {
            _brAlphaDisabled = new SolidBrush(Color.FromArgb(100, 150, 150, 150));

            // Gradients run vertically from y=-3 (y=-10 for pushed) to Height - Height/5. For
            // example, Height 23 gives an end at 23 - 4 = 19, so the light colour starts just
            // above the top edge.
            _brushNormalButton = new LinearGradientBrush(new Point(0, 0 - 3), new Point(0, Height - Height / 5), ControlPaint.LightLight(SystemColors.Control), ControlPaint.Light(ControlPaint.LightLight(SystemColors.GrayText)));
            _brushHoveredButton = new LinearGradientBrush(new Point(0, 0 - 3), new Point(0, Height - Height / 5), ControlPaint.LightLight(SystemColors.Control), ControlPaint.Light(ControlPaint.LightLight(Color.Orange)));
            _brushPushedButton = new LinearGradientBrush(new Point(0, 0 - 10), new Point(0, Height - Height / 5), ControlPaint.LightLight(Color.MediumSeaGreen), Color.MediumSeaGreen);

            int _ofs = 2;
            // Example with Width 75 and Height 23: (2,0), (0,2), (0,20), (2,22), (72,22), (74,20),
            // (74,2), (72,0). The last pixel row and column are Width-1 and Height-1, so the
            // border stays inside the client area.
            _pntsBody = new Point[8]{new Point             (_ofs        , 0)
                                   , new Point             (0           ,_ofs)
                                   , new Point             (0           , Height - _ofs - 1)
                                   , new Point             (_ofs        , Height - 1)
                                   , new Point             (Width - 1 - _ofs, Height - 1)
                                   , new Point             (Width - 1   , Height - _ofs - 1)
                                   , new Point             (Width - 1   , _ofs)
                                   , new Point             (Width - _ofs - 1, 0)
                                  };
            // Each point is pulled one pixel inward from the matching body corner. With the sizes
            // above this gives (1,20), (2,21), (72,21), (73,20), (73,2), (72,1).
            _pntsObvod = new Point[6]{new Point(_pntsBody[2].X + 1      , _pntsBody[2].Y)
                                   , new Point(_pntsBody[3].X    ,       _pntsBody[3].Y - 1)
                                   , new Point(_pntsBody[4].X    ,       _pntsBody[4].Y - 1)
                                   , new Point(_pntsBody[5].X - 1, _pntsBody[5].Y)
                                   , new Point(_pntsBody[6].X - 1, _pntsBody[6].Y)
                                   , new Point(_pntsBody[7].X    ,       _pntsBody[7].Y + 1)
                                    };
        }

        /// <summary>
        /// Rotates a copy of the reference triangle about (3,5) and then moves it to the left or
        /// right edge, centred vertically. The rotation uses the parameters, while the placement
        /// reads the _arrowLocation field; every caller here passes the fields themselves.
        /// </summary>
        private void ApplyArrowParameters(ArrowLocations p_arrowLocation, ArrowOrientations p_arrowOrientation)
        {
            int _vertIndent = 2;
            Point _rotateCenter = new Point(3, 5);
            Matrix _m = new Matrix();
            
            // Orientation Left with location Right rotates by 180. Orientation Left with location
            // Left or None, and any other orientation except Top and Bottom, keep the reference
            // left-pointing shape. Top rotates by 90, and Bottom rotates by 270.
            if (p_arrowOrientation == ArrowOrientations.Left)
                {
                    if (p_arrowLocation == ArrowLocations.Left)
                    {
                       
                    }
                    else
                    {
                        if (p_arrowLocation == ArrowLocations.Right)
                        {
                            // The reference points (0,5), (5,0) and (5,10) become (6,5), (1,10)
                            // and (1,0), so the tip now points right.
                            _m.RotateAt(180.0F, _rotateCenter);
                        }
                    }
                }
            else 
            {
                if (p_arrowOrientation == ArrowOrientations.Top)
                {
                    // The tip (0,5) maps to (3,2) and the base ends map to (8,7) and (-2,7), so
                    // the tip points up.
                    _m.RotateAt(90.0F, _rotateCenter);
                }
                else 
                {
                    if (p_arrowOrientation == ArrowOrientations.Bottom)
                    {
                       _m.RotateAt(270.0F, _rotateCenter);
                    }
                }
            }

            _arrowPoly = new Point[3];
            // Copying first keeps the reference triangle unchanged, so repeated calls never add
            // rotations or offsets on top of each other.
            _arrowPolyEtalon.CopyTo(_arrowPoly, 0);
            _m.TransformPoints(_arrowPoly);

            // With Width 75 and Height 23, Left shifts by (2, 11-5=6) and Right shifts by
            // (75-2-6=67, 6). The right arrow then spans x 68 to 73, inside the last column 74.
            // With location None the triangle is left unplaced and is never drawn.
            if (_arrowLocation == ArrowLocations.Left)
            {
                ShiftPoly(_arrowPoly, _vertIndent, Height / 2 - _rotateCenter.Y);
            }
            else
            {
                if (_arrowLocation == ArrowLocations.Right)
                {
                    ShiftPoly(_arrowPoly, Width - _vertIndent - _rotateCenter.X * 2, Height / 2 - _rotateCenter.Y);
                }
            }

        }

        /// <summary>
        /// Fills the body for the current state and then draws the gray border. It needs
        /// MakeBrushes to have run, because the brushes and points come from there.
        /// </summary>
        public void DrawBody(Graphics _graph)
        {
            if (_graph == null)
            {
                return;
            }

            _graph.SmoothingMode = SmoothingMode.HighQuality;

            // Any state other than Normal or Pushed is drawn with the hovered look.
            if (_btnState == ButtonStates.Normal)
            {
                _graph.FillPolygon(_brushNormalButton, _pntsBody);
                _graph.DrawLines(new Pen(new SolidBrush(SystemColors.ButtonFace), 1), _pntsObvod);
            }
            else
            {
                if (_btnState == ButtonStates.Pushed)
                {
                    _graph.FillPolygon(_brushPushedButton, _pntsBody);
                }
                else
                {
                    _graph.FillPolygon(_brushHoveredButton, _pntsBody);
                    _graph.DrawLines(new Pen(new SolidBrush(SystemColors.ButtonFace), 1), _pntsObvod);
                }                
            }

            // The border is drawn after the fill so the gradient cannot cover it.
            _graph.DrawPolygon(Pens.Gray, _pntsBody);

            // Smoothing is reset so the text and images drawn later in OnPaint use the default
            // mode.
            _graph.SmoothingMode = SmoothingMode.Default;
        }

        public void DrawText(Graphics _graph)
        {
            if (_graph == null)
            {
                return;
            }

            // The measured size is truncated before centring. For example, on a 75x23 button a
            // 40.6x15.2 string becomes 40x15 and is drawn at (37-20, 11-7) = (17,4).
            SizeF _txtSize = _graph.MeasureString(Text, Font);
            Size _txtIntSize = new Size((int)_txtSize.Width, (int)_txtSize.Height);
            Point _pnt = new Point(Width / 2 - _txtIntSize.Width / 2, Height / 2 - _txtIntSize.Height / 2);

            // A one-pixel shift down and to the right when pushed gives a pressed look.
            if (_btnState == ButtonStates.Pushed)
            {
                _pnt.X += 1;
                _pnt.Y += 1;
            }

            _graph.DrawString(this.Text, this.Font, SystemBrushes.ControlText, _pnt);
        }

        public void DrawArrow(Graphics _graph)
        {
            if (_graph == null)
            {
                return;
            }

            // Without a colour there is no brush, so the arrow is skipped even when a location is
            // set.
            if (_arrowLocation == ArrowLocations.None || _brArrow == null)
            {
                return;
            }

            _graph.FillPolygon(_brArrow, _arrowPoly);
        }

        /// <summary>
        /// Moves the points in place, so the caller's array itself changes.
        /// </summary>
        private void ShiftPoly(Point[] p_poly, int p_xOff, int p_yOff)
        {
            if (p_poly != null)
            {
                for (int _i = 0; _i < p_poly.Length; _i++)
                {
                    p_poly[_i].X += p_xOff;
                    p_poly[_i].Y += p_yOff;
                }
            }
        }

        public void NotifyDefault(bool p_defFlag)
        {}

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter and Space raise Click as a mouse click would. The base handler still runs
            // afterwards.
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space)
            {              
                this.OnClick(new EventArgs());
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// The disabled overlay is drawn in OnPaint, so a change of the enabled state needs a
        /// repaint.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        /// <summary>
        /// The focus rectangle depends on Focused, so gaining or losing focus repaints.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        #region Overrides

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams _cp = base.CreateParams;
                // The flag is OR-ed onto the base value, so the extended style bits the base class
                // already sets are kept.
                _cp.ExStyle |= 32;
                return _cp;
            }
        }

        /// <summary>
        /// The shapes must be rebuilt before the arrow is placed, and both before the repaint, or
        /// the old size would be painted.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            MakeBrushes();
            ApplyArrowParameters(_arrowLocation, _arrowOrientation);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (e.Graphics == null)
            {
                return;
            }
            
            // On a full 75x23 repaint the focus rectangle is (3, 3, 75-6, 23-6), which is (3, 3,
            // 69, 17). Its size comes from the clip rectangle of this paint.
            int _focusRectIndent = 3;

            // Layer order: body, focus rectangle, picture, arrow, text, and last the disabled
            // overlay, which greys everything beneath it.
            DrawBody(e.Graphics);

            if (Focused)
            {
                ControlPaint.DrawFocusRectangle(e.Graphics, new Rectangle(e.ClipRectangle.X + _focusRectIndent,
                                                                          e.ClipRectangle.Y + _focusRectIndent,
                                                                          e.ClipRectangle.Right - _focusRectIndent * 2,
                                                                          e.ClipRectangle.Bottom - _focusRectIndent * 2));
            }

            if (_picture != null)
            {
                // The picture is centred by integer division. A 16x16 image on 75x23 is drawn at
                // (29,3) at its own size, and larger images spill past the edges.
                e.Graphics.DrawImage(_picture, new RectangleF((Width - _picture.Width) / 2, (Height - _picture.Height) / 2, _picture.Width, _picture.Height));
            }

            if (_arrowLocation != ArrowLocations.None)
            {
                DrawArrow(e.Graphics);
            }

            DrawText(e.Graphics);

            if (!this.Enabled)
            {
                e.Graphics.FillPolygon(_brAlphaDisabled, _pntsBody);
            }
        }
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            Invalidate();
        }

        /// <summary>
        /// Only the left button pushes the button. Other buttons, and all presses while the mouse
        /// is ignored, skip the base call, so MouseDown subscribers do not see them.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!_mouseIgnore)
            {
                if (e.Button == MouseButtons.Left)
                {
                    this.Focus();
                    if (!_userStateProcessing)
                    {
                        // The field is written directly, so BtnStateChanged is not raised and the
                        // mouse is not ignored, unlike assigning Pushed through the property.
                        _btnState = ButtonStates.Pushed;
                    }
                    Invalidate();
                    base.OnMouseDown(e);
                    
                }
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            if (!_mouseIgnore)
            {
                if (!_userStateProcessing)
                {
                    // Written to the field directly, so leaving the button does not raise
                    // BtnStateChanged.
                    _btnState = ButtonStates.Normal;
                }
                Invalidate();
                base.OnMouseLeave(e);
                
            }
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            if (!_mouseIgnore)
            {
                if (!_userStateProcessing)
                {
                    // Goes through the property, so entering raises BtnStateChanged and repaints
                    // at once when the state changes.
                    BtnState = ButtonStates.Hovered;
                }
                Invalidate();
                base.OnMouseEnter(e);
                
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (!_mouseIgnore)
            {
                if (!IsDisposed)
                {
                    if (!_userStateProcessing)
                    {
                        // The cursor in client coordinates counts as inside when 0 < X <= Width
                        // and 0 < Y <= Height. For example, (10,5) on 75x23 becomes Hovered, while
                        // (-3,5) becomes Normal.
                        Point _scrPoint = this.PointToClient(MousePosition);
                        if (_scrPoint.X <= Width && _scrPoint.Y <= Height && _scrPoint.X > 0 && _scrPoint.Y > 0)
                        {
                            // After a press the field holds Pushed, so this assignment differs
                            // from it and raises BtnStateChanged.
                            BtnState = ButtonStates.Hovered;
                        }
                        else
                        {
                            _btnState = ButtonStates.Normal;
                        }

                    }
                    Invalidate();
                    base.OnMouseUp(e);
                   
                }
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Refresh repaints at once so the new text is centred and drawn immediately.
            this.Refresh();
        }
        #endregion

    }
}
