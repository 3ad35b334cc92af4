/*
 * Wraps a MyDataGrid in a SplitContainer: the data half holds a 20-pixel caption header above the
 * grid, and the other half can hold a description label. The InfoPlaceOrientation setter decides
 * which split panel is the data panel and which is the info panel, and carries existing children
 * across, so it must run before the header and grid are parented, as RealConstructor does. Grid
 * events for row changes, selection and added or removed rows repaint the header or fill the
 * description label. MasterResize lays out the header and grid after resizes, visibility changes,
 * caption toggles and alias changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common.Forms;
using Common.MediaResource;
using Common.MyXML;
using Sets;

namespace Common
{
    /// <summary>
    /// Splits the control into a data panel and an info panel; which of Panel1 or Panel2 plays each
    /// role changes with InfoPlaceOrientation.
    /// </summary>
    public class MyDataGridComplex : SplitContainer
    {
        #region Const
        //--------------------------
        private static Color CONST_ACTIVEHEADER_COLOR = Color.Gray;
        /// <summary>
        /// The header background switches between this and the active gray in OnEnter and OnLeave,
        /// so it follows focus entering or leaving the whole control.
        /// </summary>
        private static Color CONST_UNACTIVEHEADER_COLOR = SystemColors.ButtonFace;
        /// <summary>
        /// Text brushes are chosen in MainHeader_Paint from MainDataGrid.IsActive, not from the
        /// background colour, so text and background are driven by different states.
        /// </summary>
        private static Brush CONST_ACTIVEHEADERTEXT_BRUSH = Brushes.White;
        private static Brush CONST_UNACTIVEHEADERTEXT_BRUSH = Brushes.Black;

        /// <summary>
        /// Header height, reused as the column-selector button size, the grid's top offset and the
        /// description label's left offset.
        /// </summary>
        private const int CONST_TOPHEIGHT = 20;
        /// <summary>
        /// Horizontal offset of the caption text inside the header.
        /// </summary>
        private const int CONST_CAPTIONLEFT = 5;
        //--------------------------
        #endregion

        #region Events
        public enum InfoPlaceOrientationEnum
        {
            NoneInfo,
            Right,
            Left,
            Top,
            Bottom,
            AsTitle,
            Horizontal
        }

        /// <summary>
        /// Raised at the end of the InfoPlaceOrientation setter with the new value, after the
        /// panels have been rearranged.
        /// </summary>
        public delegate void InfoPlaceOrientationChangedDelegate(object sender, InfoPlaceOrientationEnum orientation);

        public event InfoPlaceOrientationChangedDelegate InfoPlaceOrientationChanged;
        
        /// <summary>
        /// Kept in a field so Dispose removes the same delegate instance that RealConstructor
        /// attached to SelectionChanged.
        /// </summary>
        private EventHandler ActRowChangeHandler;
        #endregion

        #region Private
        /// <summary>
        /// Public and set to null in Dispose; GetValCollection checks for that null, while most
        /// other members dereference it directly.
        /// </summary>
        public MyDataGrid MainDataGrid;

        private Panel MainHeader;
        private bool sysCloseOnDoubleClick;
        private PictureBox Btn;
        /// <summary>
        /// Set true once a double-click or Space key has picked a row and closed the host form, so
        /// the caller can tell that path from other closes.
        /// </summary>
        private bool _IsClosedByDoubleClick = false;
        private InfoPlaceOrientationEnum _InfoPlaceOrientation = InfoPlaceOrientationEnum.NoneInfo;
        #endregion

        /// <summary>
        /// Points at Panel1 for Top and Left, and at Panel2 for Bottom, Right and NoneInfo. It is
        /// reassigned whenever the orientation changes.
        /// </summary>
        public Panel InfoPanel;
        private Panel DataPanel;
        /// <summary>
        /// Appended after the row counter in the header text; null adds nothing.
        /// </summary>
        public string AdditionalMainHeaderText = null;
        private bool sysShowCaption = true;

        #region Конструкторы

        public MyDataGridComplex(InfoPlaceOrientationEnum _Orientation)
        {
            InitializeComponent();
            RealConstructor(_Orientation);
        }

        public MyDataGridComplex()
        {
            InitializeComponent();
            RealConstructor(InfoPlaceOrientationEnum.NoneInfo);
        }

        /// <summary>
        /// Order matters: InfoPlaceOrientation must be set first because it assigns DataPanel,
        /// which the header and grid then use as their parent.
        /// </summary>
        private void RealConstructor(InfoPlaceOrientationEnum _Orientation)
        {
            InfoPlaceOrientation = _Orientation;
            MainHeader = new Panel();
            MainHeader.BorderStyle = BorderStyle.FixedSingle;
            MainHeader.Parent = DataPanel;
            MainHeader.BackColor = CONST_UNACTIVEHEADER_COLOR;
            MainHeader.Click += MainHeader_Click;
            MainHeader.Paint += MainHeader_Paint;

            MainDataGrid = new MyDataGrid();
            MainDataGrid.Parent = DataPanel;

            // The same handler instance is used both to subscribe here and to unsubscribe in
            // Dispose.
            ActRowChangeHandler = MainDataGrid_SelectionChanged;

            MainDataGrid.DoubleClick += MainDataGrid_DoubleClick;
            MainDataGrid.ActRowIndexChanged += MainDataGrid_ActRowIndexChanged;
            MainDataGrid.SelectionChanged += ActRowChangeHandler;
            MainDataGrid.RowsAdded += MainDataGrid_RowsAdded;
            MainDataGrid.RowsRemoved += MainDataGrid_RowsRemoved;

            // Picture button docked at the right of the header that opens the grid's popup menu,
            // sized as a square of header height.
            Btn = new PictureBox();
            Btn.Size = new Size(CONST_TOPHEIGHT, CONST_TOPHEIGHT);
            Btn.Click += Btn_Click;
            Btn.Parent = MainHeader;
            Btn.Dock = DockStyle.Right;
            Btn.Image = Common.MediaResource.MediaResource.down;
        }
        #endregion

        /// <summary>
        /// Refreshing the header after rows are added or removed keeps the "( current / total )"
        /// counter current.
        /// </summary>
        private void MainDataGrid_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            MainHeader.Refresh();
        }

        private void MainDataGrid_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            MainHeader.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // MainDataGrid is set to null at the end of this block, so a second Dispose call skips
            // the detachment.
            if (disposing && MainDataGrid != null)
            {
#region Event's detachment
                MainHeader.Click -= MainHeader_Click;
                MainHeader.Paint -= MainHeader_Paint;

                Btn.Click -= Btn_Click;

                InfoPanel.Resize -= InfoPanel_Resize;

                MainDataGrid.DoubleClick -= MainDataGrid_DoubleClick;
                MainDataGrid.ActRowIndexChanged -= MainDataGrid_ActRowIndexChanged;
                MainDataGrid.SelectionChanged -= ActRowChangeHandler;
                MainDataGrid.RowsAdded -= MainDataGrid_RowsAdded;
                MainDataGrid.RowsRemoved -= MainDataGrid_RowsRemoved;

                MainDataGrid.MouseCustomDoubleClick -= MainDataGrid_MouseCustomDoubleClick_nullfunction;
#endregion

                MainDataGrid.Dispose();
                MainDataGrid = null;
            }
        }

        /// <summary>
        /// Runs the first layout once the handle exists, since the panel sizes are not final until
        /// then.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            MasterResize();
        }
        
        protected override void OnVisibleChanged(EventArgs e)
        {
            if(!DesignMode)
            {
                base.OnVisibleChanged(e);
                MasterResize();
            }
        }

        /// <summary>
        /// Only acts when CloseOnDoubleClick is set. It walks up the Parent chain to the nearest
        /// SimpleForm, and with no such ancestor nothing happens. The form is closed with
        /// DialogResult.OK even when the grid is empty; in that case IsClosedByDoubleClick is not
        /// set.
        /// </summary>
        private void MainDataGrid_DoubleClick(object sender, EventArgs e)
        {
            if (sysCloseOnDoubleClick)
            {
                Control CCImp = this;
                while (CCImp != null && !(CCImp is SimpleForm))
                    CCImp = CCImp.Parent;

                if (CCImp != null)
                {
                    if (MainDataGrid.Rows.Count > 0)
                    {
                        // NeedSelect = -1 followed by RowIndexChange lets the grid act on its
                        // current row before the form closes.
                        MainDataGrid.NeedSelect = -1;
                        MainDataGrid.RowIndexChange();
                        IsClosedByDoubleClick = true;
                    }
                    
                    (CCImp as SimpleForm).DialogResult = DialogResult.OK;
                    (CCImp as SimpleForm).Close();
                }
            }
        }

        private void MainDataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            IsClosedByDoubleClick = false;
            if (sysCloseOnDoubleClick && e.KeyCode == Keys.Space)
            {
                Control CCImp = this;
                while (CCImp != null && !(CCImp is SimpleForm))
                    CCImp = CCImp.Parent;

                if (CCImp != null)
                {
                    MainDataGrid.NeedSelect = -1;
                    MainDataGrid.RowIndexChange();
                    IsClosedByDoubleClick = true;

                    (CCImp as SimpleForm).Close();
                }
            }
        }

        /// <summary>
        /// Returns null once the control has been disposed.
        /// </summary>
        public MyValCollection GetValCollection()
        {
            if (MainDataGrid != null)
                return MainDataGrid.ValCollect;
                      
            return null;
        }

        private void MainHeader_Paint(object sender, PaintEventArgs e)
        {
            if (!DesignMode)
            {
                // When GlobSet.CMFC is null, each repaint overwrites the grid caption with the
                // alias name.
                if(GlobSet.CMFC == null)
                    MainDataGrid.Caption = "Aliase:  " + AliaseName;
                string addRowsCount = null;
                // With rows present, the counter is one-based: current index 2 of 10 rows gives "
                // ( 3 / 10 )". An empty grid shows no counter.
                if (MainDataGrid.RowCount == 0)
                    addRowsCount = "";
                else addRowsCount = String.Format(" ( {0} / {1} )", MainDataGrid.CurrentRowIdex + 1, MainDataGrid.RowCount);

                addRowsCount += AdditionalMainHeaderText;
                // The y position 10 - Font.Height/2 centres the text on the 20-pixel header. A
                // font 13 pixels high gives 10 - 6 = 4, using integer division.
                if (MainDataGrid.IsActive)
                    e.Graphics.DrawString(MainDataGrid.Caption + addRowsCount, this.Font, CONST_ACTIVEHEADERTEXT_BRUSH, CONST_CAPTIONLEFT, 10- this.Font.Height/2);
                else
                    e.Graphics.DrawString(MainDataGrid.Caption + addRowsCount, this.Font, CONST_UNACTIVEHEADERTEXT_BRUSH, CONST_CAPTIONLEFT, 10-this.Font.Height/2);
            }
        }

        /// <summary>
        /// Does nothing unless the grid has a DescriptionFieldName. It shows the info panel,
        /// applies the orientation and size, then adds a label. MainDataGrid_SelectionChanged and
        /// InfoPanel_Resize reach that label as Controls[0].
        /// </summary>
        public void CreateCommentField(InfoPlaceOrientationEnum Orientation, int Size)
        {                    
            if (MainDataGrid.DescriptionFieldName != null)
            {
                InfoPanel.Show();
                InfoPlaceOrientation = Orientation;
                SetCommentPanelSize(Size);
                
                // The label auto-sizes to its text and is capped by InfoPanel_Resize, so long
                // descriptions wrap and the panel scrolls.
                Label l1 = new Label();
                l1.TextAlign = ContentAlignment.TopLeft;
                l1.Parent = InfoPanel;

                InfoPanel.AutoScroll = true;
                l1.Location = new Point(CONST_TOPHEIGHT, 0);
                l1.AutoSize = true;
                InfoPanel.Resize += InfoPanel_Resize;
                l1.BackColor = MainDataGrid.BackgroundColor;
                InfoPanel.BackColor = MainDataGrid.BackgroundColor;
            }
        }

        /// <summary>
        /// Caps the first child at the panel width minus 40 and at 400 pixels high. A 300-pixel
        /// panel gives a label at most 260 wide, so AutoSize text wraps before the edge.
        /// </summary>
        private void InfoPanel_Resize(object sender, EventArgs e)
        {
            if (InfoPanel.Controls.Count  > 0)
                InfoPanel.Controls[0].MaximumSize = new Size(InfoPanel.Width - 40, 400);
        }

        /// <summary>
        /// Converts the desired info-panel size into a SplitterDistance. For Right, Width 500, size
        /// 150 and SplitterWidth 4 give 346, leaving Panel2 150 pixels wide. NoneInfo, AsTitle and
        /// Horizontal leave the splitter unchanged.
        /// </summary>
        public void SetCommentPanelSize(int size)
        {
            switch (_InfoPlaceOrientation)
            {
                case InfoPlaceOrientationEnum.Left:
                    SplitterDistance = size;
                    break;
                case InfoPlaceOrientationEnum.Right:
                    SplitterDistance = Width - size - SplitterWidth;
                    break;
                case InfoPlaceOrientationEnum.Top:
                    SplitterDistance = size;
                    break;
                case InfoPlaceOrientationEnum.Bottom:
                    SplitterDistance = Height - size - SplitterWidth;
                    break;
            }
        }

        private void MainHeader_Click(object sender, EventArgs e)
        {
            Focus();
        }

        /// <summary>
        /// Places the grid under the header when the header is visible, and fills the data panel
        /// with the grid when it is hidden. Sizes come from DataPanel, not from the whole control,
        /// so the info panel's share is excluded.
        /// </summary>
        private void MasterResize()
        {
            if (MainHeader.Visible)
            {
                MainHeader.Dock = DockStyle.Top;
                MainHeader.Top = 0;
                MainHeader.Height = 21;
                MainHeader.Width = Width;
                
                MainDataGrid.Top = CONST_TOPHEIGHT;
                MainDataGrid.Left = 0;
                MainDataGrid.Width = DataPanel.Width;
                // Example: data panel 299 px tall, header 20 gives a grid 279 px tall.
                MainDataGrid.Height = DataPanel.Height - CONST_TOPHEIGHT;
            }
            else
            {
                MainDataGrid.Top = 0;
                MainDataGrid.Left = 0;
                MainDataGrid.Width = DataPanel.Width;
                MainDataGrid.Height = DataPanel.Height;
            }
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            MasterResize();
        }

        /// <summary>
        /// Marks the header active and passes focus straight to the grid, so keyboard input lands
        /// there.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            MainHeader.BackColor = CONST_ACTIVEHEADER_COLOR;
            MainDataGrid.Focus();
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            MainHeader.BackColor = CONST_UNACTIVEHEADER_COLOR;
            base.OnLeave(e);
        }

        #region Props

        public bool CustomExecFillQury
        {
            get { return MainDataGrid.CustomExecFillQury; }
            set { MainDataGrid.CustomExecFillQury = value; }
        }


        /// <summary>
        /// The setter empties both panels, swaps which split panel is InfoPanel and which is
        /// DataPanel, then re-adds the saved children. As a result, the header and grid follow the
        /// data role to the other side. FixedPanel keeps the info side's size constant while the
        /// control resizes.
        /// </summary>
        public InfoPlaceOrientationEnum InfoPlaceOrientation
        {
            get { return _InfoPlaceOrientation; }
            set
            {
                var realOrientation = _InfoPlaceOrientation = value;
                IsSplitterFixed = true;

                // Empty arrays make the AddRange calls below harmless on the first call, when the
                // panels are not yet assigned.
                Control[] curCtrl_InfoPanel_Controls = new Control[0];
                Control[] curCtrl_DataPanel_Controls = new Control[0];
                if (InfoPanel != null && DataPanel != null)
                {   
                    //Чтобы не вылезла известная ошибка, где-то происходит неявный запрос на обновление.
                    curCtrl_InfoPanel_Controls = new Control[InfoPanel.Controls.Count];
                    curCtrl_DataPanel_Controls = new Control[DataPanel.Controls.Count];
                    InfoPanel.Controls.CopyTo(curCtrl_InfoPanel_Controls, 0);
                    DataPanel.Controls.CopyTo(curCtrl_DataPanel_Controls, 0);
                    InfoPanel.Controls.Clear();
                    DataPanel.Controls.Clear();
                }

                switch (realOrientation)
                {
                    case InfoPlaceOrientationEnum.Bottom:
                        Orientation = Orientation.Horizontal;
                        InfoPanel = Panel2;
                        DataPanel = Panel1;
                        FixedPanel = FixedPanel.Panel2;
                        break;
                    case InfoPlaceOrientationEnum.Top:
                        Orientation = Orientation.Horizontal;
                        InfoPanel = Panel1;
                        DataPanel = Panel2;
                        FixedPanel = FixedPanel.Panel1;
                        break;
                    case InfoPlaceOrientationEnum.Left:
                        Orientation = Orientation.Vertical;
                        InfoPanel = Panel1;
                        DataPanel = Panel2;
                        FixedPanel = FixedPanel.Panel1;
                        break;
                    case InfoPlaceOrientationEnum.Right:
                        Orientation = Orientation.Vertical;
                        InfoPanel = Panel2;
                        DataPanel = Panel1;
                        FixedPanel = FixedPanel.Panel2;
                        break;
                    case InfoPlaceOrientationEnum.NoneInfo:
                        Orientation = Orientation.Horizontal;
                        InfoPanel = Panel2;
                        DataPanel = Panel1;
                        // NoneInfo collapses the info side: Panel2 is hidden, its minimum is zero,
                        // and the splitter is pushed to the bottom and thinned to one pixel.
                        Panel2MinSize = 0;
                        // Mono's SplitContainer refuses a distance past the end instead of clamping it
                        SplitterDistance = Math.Max(Panel1MinSize, Height - Panel2MinSize - SplitterWidth);
                        SplitterWidth = 1;
                        FixedPanel = FixedPanel.Panel2;
                        Panel2.Hide();
                        break;
                }

                InfoPanel.Controls.AddRange(curCtrl_InfoPanel_Controls);
                DataPanel.Controls.AddRange(curCtrl_DataPanel_Controls);

                if (InfoPlaceOrientationChanged != null)
                    InfoPlaceOrientationChanged(this, value);
            }
        }

        /// <summary>
        /// Setting true subscribes a handler to MouseCustomDoubleClick that sets the grid's
        /// DefaultMouseDoubleClick flag to false. Setting false leaves any existing subscription
        /// attached.
        /// </summary>
        public bool IsClosedByDoubleClick
        {
            get { return _IsClosedByDoubleClick; }
            set
            {
                _IsClosedByDoubleClick = value;
                if (value)
                    MainDataGrid.MouseCustomDoubleClick += MainDataGrid_MouseCustomDoubleClick_nullfunction;
            }
        }

        /// <summary>
        /// Показывать картинку переключения колонок или нет.
        /// </summary>
        [Browsable(true)]
        public bool ShowColumnsSelector
        {
            get
            {return Btn.Visible; }
            set
            {
                Btn.Visible = value;
            }
        }
        /// <summary>
        /// Only assigns false to the out flag DefaultMouseDoubleClick; it does nothing else.
        /// </summary>
        private void MainDataGrid_MouseCustomDoubleClick_nullfunction(object sender, MouseEventArgs e, MyValCollection row, int ColIndex, int RowIndex, out bool DefaultMouseDoubleClick)
        {
            DefaultMouseDoubleClick = false;
        }                               
        public String ReqKey
        {
            get { return MainDataGrid.ReqKey; }
            set { MainDataGrid.ReqKey = value; }
        }

        public MyColumnTypes ReqType
        {
            get { return MainDataGrid.ReqType; }
            set { MainDataGrid.ReqType = value; }
        }

        public bool CloseOnDoubleClick
        {
            get 
            {
                return sysCloseOnDoubleClick;
            }
            set 
            { 
                sysCloseOnDoubleClick = value;
                
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ParentAliaseName
        {
            get
            {
                return MainDataGrid.ParentAliaseName;
            }
        }

        /// <summary>
        /// A value containing a backslash is split at the last one. For "a\b\Orders", XMLName
        /// becomes "a\b" and the alias becomes "Orders". Without a backslash, XMLName is left as it
        /// was.
        /// </summary>
        [Description("Имя таблицы...")]
        [Category("MY")]
        public string AliaseName
        {
            get { return MainDataGrid.AliaseName; }
            set
            {
                string xmlname = null;
                string aliasename = value;
                if (value != null && value.IndexOf('\\') >= 0)
                {
                    xmlname = value.Substring(0, value.LastIndexOf('\\'));
                    aliasename = value.Substring(value.LastIndexOf('\\') + 1);
                    MainDataGrid.XMLName = xmlname;
                }
                MainDataGrid.AliaseName = aliasename;

                // At run time the caption is read from the matching XML parser, and the control
                // takes the size stored by SaveSizeState, then lays itself out again.
                if (GlobSet.ISRUNTIME)
                {
                    XMLTableParser parser = null;
                    if (xmlname == null)
                        parser = XMLTableParser.GetInstance();
                    else parser = XMLTableParser.GetInstance(xmlname);

                    MainDataGrid.Caption = parser.GetTableCaption(aliasename);

                    // The size comes from the saved MainSize, which SaveSizeState stores. It
                    // already includes the header when the caption is shown.
                    if (ShowCaption)
                        Height = MainDataGrid.ValCollect.MainSize.Height;
                    else
                        Height = MainDataGrid.ValCollect.MainSize.Height;

                    Width = MainDataGrid.ValCollect.MainSize.Width;
                    MasterResize();
                    Update();
                }
            }
        }

        public virtual bool ReadOnly
        {
            set
            {
                MainDataGrid.ReadOnlyGrid = value;
            }
            get
            {
                return MainDataGrid.ReadOnlyGrid;
            }
        }
            
        [Description("Отображать заголовок?")]
        [Category("MY")]
        public virtual bool ShowCaption
        {
            get
            {
                return sysShowCaption;
            }
            set
            {
                if (GlobSet.ISRUNTIME)
                {
                    sysShowCaption = value;
                        MainHeader.Visible = value;
                    MasterResize();
                }
            }
        }


        [Description("При изменении индекса текущей записи...")]
        [Category("MY")]
        public event DeligateRowIndexChange ActRowIndexChanged;

        /// <summary>
        /// Copies the description cell of the current row into the label that CreateCommentField
        /// created. Convert.ToString turns a null value into an empty string.
        /// </summary>
        private void MainDataGrid_SelectionChanged(object sender, EventArgs e)
        {
            if (MainDataGrid.DescriptionFieldName != null && MainDataGrid.CurrentRow != null)
            {
                InfoPanel.Controls[0].Text =  Convert.ToString(MainDataGrid.CurrentRow.Cells[MainDataGrid.DescriptionFieldName].Value);
            }
        }

        /// <summary>
        /// Re-raises the grid's row change with this control as sender, then repaints the header so
        /// the counter moves.
        /// </summary>
        private void MainDataGrid_ActRowIndexChanged(object sender, MyValCollection e)
        {
            if (this.ActRowIndexChanged != null)
                this.ActRowIndexChanged(this, e);
            MainHeader.Refresh();
        }
        #endregion

        public void RefreshMainPanel()
        {
            MainHeader.Refresh();
        }

        public void ExecFillQuery(bool bForceUpdate = false)
        {
            MainDataGrid.ExecFillQuery(bForceUpdate);
        }

        /// <summary>
        /// Opens the grid's popup menu at the current screen mouse position.
        /// </summary>
        public void Btn_Click(object sender, EventArgs e)
        {
            MainDataGrid._popup_menu.Show(MousePosition.X, MousePosition.Y);
        }
        /// <summary>
        /// Сохранить этекущее состояние (размер окна).
        /// </summary>
        public void SaveSizeState()
        {
            MainDataGrid.ValCollect.MainSize = Size;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

    }
}
