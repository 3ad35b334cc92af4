/*
 * An owner-drawn list box that shows DataTable rows as a log. Each row has time, author and info
 * text columns, plus a fourth column that lists parameter changes decoded from an XML string in
 * the row. Assigning LogSource copies every DataRow into Items. MeasureItem sizes each item to its
 * tallest wrapped text, and OnDrawItem paints the cells at x offsets summed from ColumnsWidth. An
 * optional external control, HeaderSurface, gets a painted header whose fourth column is split
 * into parameter, old-value and new-value sub-captions sized by ParamWidth, OldvalWidth and
 * NewvalWidth. LogManager holds change records as a name-to-[old, new] Hashtable and converts them
 * to and from XML.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Xml;


namespace Common.CustomControls
{
    public class LogViewControl : ListBox
    {
        #region underlying
        private int _SpaceVerical = 2;
        /// <summary>
        /// Vertical gap added to every item height in MeasureItem; DrawSimpleItem puts half of it
        /// above the text columns (3 px with the default 6).
        /// </summary>
        private int _SpaceBetweenItems = 2 * 3;
        /// <summary>
        /// Added after each parameter line, both when measuring and when drawing, so the two stack
        /// to the same height.
        /// </summary>
        private int _SpaceBetweenStrings = 2;

        /// <summary>
        /// Header text positions, computed once in OnDrawItem and used only by DrawHeader.
        /// </summary>
        private int _HeaderMidTextOffsetY;
        private int _HeaderTopTextOffsetY;
        private int _HeaderBotTextOffsetY;
        private int _HeaderTextHeight;

        /// <summary>
        /// Width in pixels of each column, one entry per ColumnIndex name; a column's x offset is
        /// the sum of the widths before it.
        /// </summary>
        ArrayList ColumnsWidth;
        /// <summary>
        /// Holds one entry per row, added alongside Items when LogSource is assigned or when
        /// MeasureItem sees a larger index.
        /// </summary>
        ArrayList RowsHeight;
        #endregion

        #region members!

        #region Content
        private DataTable _LogSource;
        /// <summary>
        /// лог-источник
        /// </summary>
        [Browsable(true), Category("Functional")]
        public DataTable LogSource
        {
            get { return _LogSource; }
            set
            {
                // Assigning the same table again does nothing; a different one rebuilds the list
                // from scratch. Rows are added in table order, so item index equals row index,
                // which MeasureItem relies on when it reads LogSource.Rows[e.Index].
                if (_LogSource != value)
                {
                    Items.Clear();
                    RowsHeight.Clear();
                    _LogSource = value;
                    if (_LogSource != null)
                        foreach (DataRow DR in _LogSource.Rows)
                        {
                            Items.Add(DR);
                            RowsHeight.Add(0);
                        }
                    if (OnLogSourceChanged != null)
                        OnLogSourceChanged(this, null);
                }
            }
        }
        //тут вбиваем колонку, которая и есть источник для базовой строки
        private string _mbrTime;
        /// <summary>
        /// имя колонки для базовой информации о создании записи
        /// </summary>
        [Browsable(true), Category("Functional")]
        public string TimeMember { get { return _mbrTime; } set { _mbrTime = value; } }

        /// <summary>
        /// Like TimeMember, these name columns of the source table that are read on every measure
        /// and draw, so they must match columns in the rows being shown.
        /// </summary>
        private string _mbrAuthor;
        [Browsable(true), Category("Functional")]
        public string AuthorMember { get { return _mbrAuthor; } set { _mbrAuthor = value; } }

        private string _mbrInfo;
        [Browsable(true), Category("Functional")]
        public string InfoMember { get { return _mbrInfo; } set { _mbrInfo = value; } }

        private string _mbrXML;
        [Browsable(true), Category("Functional")]
        public string XMLMember { get { return _mbrXML; } set { _mbrXML = value; } }

        /// <summary>
        /// Сообщает о изменении лог-источника
        /// </summary>
        public event EventHandler OnLogSourceChanged;
        #endregion
        #region size
        /// <summary>
        /// These properties index ColumnsWidth directly and read 0 until set. The column addressed
        /// by ColumnIndex.IndXML is recomputed from the control width on every resize.
        /// </summary>
        [Browsable(true), Category("Size")]
        public int TimeWidth { get { return (int)ColumnsWidth[0]; } set { if (value != (int)ColumnsWidth[0]) { ColumnsWidth[0] = value; RefreshIt(); } } }
        [Browsable(true), Category("Size")]
        public int WidthAuthor { get { return (int)ColumnsWidth[1]; } set { if (value != (int)ColumnsWidth[1]) { ColumnsWidth[1] = value; RefreshIt(); } } }
        [Browsable(true), Category("Size")]
        public int InfoWidth { get { return (int)ColumnsWidth[2]; } set { if (value != (int)ColumnsWidth[2]) { ColumnsWidth[2] = value; RefreshIt(); } } }
        [Browsable(true), Category("Size")]
        public int XMLWidth { get { return (int)ColumnsWidth[3]; } set { if (value != (int)ColumnsWidth[3]) { ColumnsWidth[3] = value; RefreshIt(); } } }

        /// <summary>
        /// ParamWidth comes from the user; OnResize recomputes OldvalWidth and NewvalWidth from
        /// whatever the fourth column has left.
        /// </summary>
        private int _ParamWidth;
        [Browsable(true), Category("SubWidth")]
        public int ParamWidth { get { return _ParamWidth; } set { _ParamWidth = value; } }
        private int _OldvalWidth;
        [Browsable(true), Category("SubWidth")]
        public int OldvalWidth { get { return _OldvalWidth; } set { _OldvalWidth = value; } }
        private int _NewvalWidth;
        [Browsable(true), Category("SubWidth")]
        public int NewvalWidth { get { return _NewvalWidth; } set { _NewvalWidth = value; } }
        #endregion

        #region header

        /// <summary>
        /// True until the first OnDrawItem that runs with a HeaderSurface set.
        /// </summary>
        bool FirstDaraw = true;

        #region surface
        private Control _HeaderSurface;
        [Browsable(true), Category("System settings")]
        public Control HeaderSurface
        {
            get { return _HeaderSurface; }
            // The header is drawn by this class each time the given control paints.
            set
            {
                _HeaderSurface = value;
                if (_HeaderSurface != null)
                    _HeaderSurface.Paint += new PaintEventHandler(_HeaderSurface_Paint);
            }
        }
        #endregion
        #region Columns captions
        /// <summary>
        /// Default captions for the four main columns, used by DrawHeader; the three sub-captions
        /// are fixed strings in DrawHeader.
        /// </summary>
        private string _CapTime = "Время";
        public string TimeCaption { get { return _CapTime; } set { _CapTime = value; } }
        private string _CapAthor = "Пользователь";
        public string AthorCaption { get{return _CapAthor;} set{_CapAthor = value;} }
        private string _CapInfo = "Тип изменения";
        public string InfoCaption { get { return _CapInfo; } set { _CapInfo = value; } }
        private string _CapXML = "Детальная информация";
        public string XMLCaption { get { return _CapXML; } set { _CapXML = value; } }
        #endregion
        #endregion

        #endregion
        public LogViewControl()
            : base()
        {
            //тут воткнем смещение колонок в ПИКСЕЛЯХ, по ним же считаем и их видимую ширину!
            ColumnsWidth = new ArrayList();
            RowsHeight = new ArrayList();
            // Starts one zero width per ColumnIndex name, so every column index used later already
            // has an entry.
            for (int i = 0, c = Enum.GetNames(typeof(ColumnIndex)).Length; i < c; i++)
                ColumnsWidth.Add(0);

            // OwnerDrawVariable makes the list box ask MeasureItem for each item's height and call
            // OnDrawItem to paint it.
            this.DrawMode = DrawMode.OwnerDrawVariable;
            this.MeasureItem += new MeasureItemEventHandler(LogViewControl_MeasureItem);
        }
        /// <summary>
        /// Item height is the largest wrapped height among the three text columns and the stacked
        /// parameter lines, plus _SpaceBetweenItems. For example, with text heights 13, 26 and 13
        /// and two parameter lines of 13 and 26, sum_param is 15 + 28 = 43, which beats 26, so the
        /// height is 43 + 6 = 49.
        /// </summary>
        private void LogViewControl_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            // An index past the table or an empty list leaves the default height untouched.
            if (LogSource != null
                && e.Index < LogSource.Rows.Count
                && Items.Count > 0)
            {
                if (e.Index >= RowsHeight.Count)
                    RowsHeight.Add(0);

                DataRow DR = LogSource.Rows[e.Index];

                int max = 0;
                int w;
                //даем первичные расчеты высоты
                w = (int)e.Graphics.MeasureString(DR[_mbrTime].ToString(), Font, (int)ColumnsWidth[(int)ColumnIndex.IndTime]).Height;
                if (w > max) max = w;

                w = (int)e.Graphics.MeasureString(DR[_mbrInfo].ToString(), Font, (int)ColumnsWidth[(int)ColumnIndex.IndInfo]).Height;
                if (w > max) max = w;

                w = (int)e.Graphics.MeasureString(DR[_mbrAuthor].ToString(), Font, (int)ColumnsWidth[(int)ColumnIndex.IndAuthor]).Height;
                if (w > max) max = w;

                int sum_param = 0;
                int sum_oldv = 0;
                int sum_newv = 0;
                // A fresh LogManager parses the row's XML on each measure. A DBNull cell converts
                // to an empty string, which SetXML ignores, so the row gets no parameter lines.
                LogManager LM = new LogManager();
                if (DR[_mbrXML] != null)
                {
                    LM.SetXML(DR[_mbrXML].ToString());

                    Hashtable inner_ht = LM.GetBaseStore();
                    if (inner_ht != null)
                    {
                        foreach (DictionaryEntry DE in inner_ht)
                        {
                            if (DE.Key != null)
                            {
                                int hParam = (int)e.Graphics.MeasureString(DE.Key.ToString(), Font, _ParamWidth).Height;
                                // Each stored value is a two-element string array of old and new
                                // value, as AddChangeRecord writes it.
                                int hOldval = (int)e.Graphics.MeasureString(((string[])DE.Value)[0].ToString(), Font, _OldvalWidth).Height;
                                int hNewval = (int)e.Graphics.MeasureString(((string[])DE.Value)[1].ToString(), Font, _NewvalWidth).Height;
                                sum_param += Math.Max(hParam, Math.Max(hOldval, hNewval)) + _SpaceBetweenStrings;
                            }
                        }
                    }
                    // Each parameter line counts its tallest sub-column cell, matching the drawing
                    // code's per-line maximum.
                    int subSum = sum_param;
                    if (subSum < sum_oldv) subSum = sum_oldv;
                    if (subSum < sum_newv) subSum = sum_newv;
                    if (subSum > max) max = subSum;

                }

                e.ItemHeight = max;
                e.ItemHeight += _SpaceBetweenItems;
            }
        }
        #region support
        /// <summary>
        /// The XML column takes all the width to the right of the other columns, and old and new
        /// values split what remains after ParamWidth. For example, a width of 800 with 400 used by
        /// earlier columns gives 400; with ParamWidth 100, old and new get 150 each. An odd
        /// remainder loses one pixel to integer division.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Very small sizes are skipped, so the column widths keep their last values.
            if (this.Height > 2 && this.Width > 2)
            {
                ColumnsWidth[(int)ColumnIndex.IndXML] = (this.Width - this.GetColumnXOffset((int)ColumnIndex.IndXML));
                _OldvalWidth = ((int)ColumnsWidth[(int)ColumnIndex.IndXML] - _ParamWidth) / 2;
                _NewvalWidth = _OldvalWidth;

                this.Refresh();
            }
        }
        /// <summary>
        /// Sums the widths before index ind; index 0 gives 0.
        /// </summary>
        private int GetColumnXOffset(int ind)
        {
            int tmp = 0;
            for (int i = 0; i < ind; i++)
                tmp += (int)ColumnsWidth[i];
            return tmp;
        }
        /// <summary>
        /// Same summing over RowsHeight: the total height of the rows before ind.
        /// </summary>
        private int GetRowsYOffset(int ind)
        {
            int tmp = 0;
            for (int i = 0; i < ind; i++)
                tmp += (int)RowsHeight[i];
            return tmp;
        }
        #endregion
        #region draw

        /// <summary>
        /// Header text offsets are measured once, on the first item draw with a HeaderSurface set
        /// (only the header uses them), and later font or header size changes are not picked up.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (FirstDaraw && _HeaderSurface != null)
            {
                // Line height comes from measuring one letter. With a 40 px header and 14 px text,
                // the middle offset is 13, the top-half offset (20 - 14) / 2 = 3 and the bottom
                // offset 30 + 7 = 37.
                _HeaderTextHeight = (int)e.Graphics.MeasureString("A", Font).Height;
                _HeaderMidTextOffsetY = (_HeaderSurface.Height - _HeaderTextHeight) / 2;
                _HeaderTopTextOffsetY = (int)(_HeaderSurface.Height * 0.5 - _HeaderTextHeight) / 2;
                _HeaderBotTextOffsetY = (int)(_HeaderSurface.Height * 0.75 + _HeaderTextHeight / 2);
                FirstDaraw = false;
            }

            base.OnDrawItem(e);
            // An index of -1 carries no item to draw, so only the base drawing runs.
            if (LogSource != null && e.Index != -1)
                DrawSimpleItem(e.Graphics, (DataRow)Items[e.Index], e.Index, e.Bounds, (e.State & DrawItemState.Selected) == DrawItemState.Selected);

        }
        /// <summary>
        /// Fills the background with the highlight or back colour and draws the three text columns
        /// near the top. It then stacks the parameter lines in the fourth column with light grey
        /// dividers between them and draws grey lines along the item's top and bottom edges.
        /// </summary>
        private void DrawSimpleItem(Graphics graph, DataRow DR, int ind, Rectangle irect, bool selected)
        {
            string Time = DR[_mbrTime].ToString().Trim();
            string Autor = DR[_mbrAuthor].ToString().Trim();
            string Info = DR[_mbrInfo].ToString().Trim();

            Brush brs_str = new SolidBrush(SystemColors.WindowText);

            if (selected)
            {
                graph.FillRectangle(SystemBrushes.Highlight, irect);
                brs_str = SystemBrushes.HighlightText;
            }
            else
            {
                graph.FillRectangle(new SolidBrush(BackColor), irect);
                brs_str = new SolidBrush(ForeColor);
            }

            LogManager LM = new LogManager();
            // The row's XML is parsed again on every draw, independently of MeasureItem.
            LM.SetXML(DR[_mbrXML].ToString());



            int cur_top = irect.Y + _SpaceBetweenItems / 2;
            //1
            DrawText(graph, Time, GetColumnXOffset((int)ColumnIndex.IndTime), cur_top, (int)ColumnsWidth[(int)ColumnIndex.IndTime], Font, brs_str);
            //2
            DrawText(graph, Autor, GetColumnXOffset((int)ColumnIndex.IndAuthor), cur_top, (int)ColumnsWidth[(int)ColumnIndex.IndAuthor], Font, brs_str);
            //3
            DrawText(graph, Info, GetColumnXOffset((int)ColumnIndex.IndInfo), cur_top, (int)ColumnsWidth[(int)ColumnIndex.IndInfo], Font, brs_str);


            Hashtable inner = LM.GetBaseStore();
            if (inner != null)
            {
                int paramX = GetColumnXOffset((int)ColumnIndex.IndXML);
                // Parameter lines start at the item's top edge, without the half-gap inset the
                // text columns use.
                int curY = irect.Top;
                int ic = 0;
                foreach (DictionaryEntry DE in inner)
                {
                    if (DE.Key != null)
                    {
                        DrawText(graph, DE.Key.ToString().Trim(), paramX, curY, _ParamWidth, Font, brs_str);
                        string[] ovnv = DE.Value as string[];
                        DrawText(graph, ovnv[0].ToString().Trim(), paramX + _ParamWidth, curY, _OldvalWidth, Font, brs_str);
                        DrawText(graph, ovnv[1].ToString().Trim(), paramX + _ParamWidth + _OldvalWidth, curY, _NewvalWidth, Font, brs_str);

                        int hParam = (int)graph.MeasureString(DE.Key.ToString(), Font, _ParamWidth).Height;
                        int hOldval = (int)graph.MeasureString(ovnv[0].ToString(), Font, _OldvalWidth).Height;
                        int hNewval = (int)graph.MeasureString(ovnv[1].ToString(), Font, _NewvalWidth).Height;

                        // Takes the tallest of the three cells, the same per-line maximum as
                        // MeasureItem, so the lines fill the measured height.
                        if (hParam < hOldval) hParam = hOldval;
                        if (hParam < hNewval) hParam = hNewval;

                        curY += hParam + _SpaceBetweenStrings;
                    }

                    // ic counts every entry, null keys included; a divider is drawn after each
                    // entry but the last, one pixel above the next line's start.
                    ic++;
                    if (ic != inner.Count)
                        graph.DrawLine(Pens.LightGray, GetColumnXOffset((int)ColumnIndex.IndXML), curY - 1, GetColumnXOffset((int)ColumnIndex.IndXML) + (int)ColumnsWidth[(int)ColumnIndex.IndXML], curY - 1);
                }

            }
            //разделитель

            graph.DrawLine(new Pen(Color.LightGray), 0, irect.Bottom, this.Width, irect.Bottom);
            graph.DrawLine(new Pen(Color.LightGray), 0, irect.Y, this.Width, irect.Y);
        }
        /// <summary>
        /// Draws into a rectangle of the column width and the measured height, so text wraps inside
        /// the column.
        /// </summary>
        private void DrawText(Graphics graph, string text, int X, int Y, int sWidth, Font fnt, Brush brs)
        {
            int sHeight = (int)graph.MeasureString(text, fnt, sWidth).Height;
            RectangleF rf = new RectangleF(X, Y, sWidth, sHeight);
            graph.DrawString(text, fnt, brs, rf);
        }
        /// <summary>
        /// Paints the header onto HeaderSurface's graphics: a filled background with a raised
        /// border, then an etched separator and caption for each column. The fourth column's
        /// caption sits in the top half, with a horizontal separator at mid-height and three
        /// sub-captions below it.
        /// </summary>
        private void DrawHeader(Graphics graph)
        {
            if (graph != null)
            {

                Pen pnNormal = new Pen(Color.DimGray);
                Pen pnLight = new Pen(Color.White);
                Brush EmptyFilling = new SolidBrush(SystemColors.ButtonFace);
                Brush brs_str = new SolidBrush(SystemColors.WindowText);

                int subOffset = 3;
                int vertOffset = 2;
                int Pofs = 3;

                // Height of the column separators: the surface height minus the top offset, bottom
                // margin and one pixel.
                int Hight_con = _HeaderSurface.Height - vertOffset - subOffset - 1;

                graph.FillRectangle(EmptyFilling, new Rectangle(0, 0, _HeaderSurface.Width, _HeaderSurface.Height));
                graph.DrawRectangle(pnLight, new Rectangle(1, 1, _HeaderSurface.Width - 1, _HeaderSurface.Height - 1));
                graph.DrawRectangle(pnNormal, new Rectangle(0, 0, _HeaderSurface.Width - 1, _HeaderSurface.Height - 1));

                for (int i = 0; i < ColumnsWidth.Count; i++)
                {

                    //current column offset
                    int cco = GetColumnXOffset(i);
                    DrawHeaderVertSeparator(graph, pnNormal, pnLight, cco, subOffset, Hight_con);

                    string HeaderText = string.Empty;
                    switch ((ColumnIndex)i)
                    {
                        case ColumnIndex.IndTime:
                            {
                                HeaderText = _CapTime;
                                break;
                            }
                        case ColumnIndex.IndAuthor:
                            {
                                HeaderText = _CapAthor;
                                break;
                            }
                        case ColumnIndex.IndInfo:
                            {
                                HeaderText = _CapInfo;
                                break;
                            }
                        case ColumnIndex.IndXML:
                            {
                                HeaderText = _CapXML;
                                break;
                            }

                    }
                    // The first three captions are placed at the middle offset; the fourth uses
                    // the top-half offset.
                    if ((ColumnIndex)i != ColumnIndex.IndXML)
                        graph.DrawString(HeaderText, Font, brs_str, new RectangleF((float)Convert.ToDouble(cco) + Pofs, (float)Convert.ToDouble(_HeaderMidTextOffsetY), (float)Convert.ToDouble((int)ColumnsWidth[i] - Pofs), (float)Convert.ToDouble(Hight_con)));
                    else
                    {
                        graph.DrawString(HeaderText, Font, brs_str, new RectangleF((float)Convert.ToDouble(cco) + Pofs, (float)Convert.ToDouble(_HeaderTopTextOffsetY), (float)Convert.ToDouble((int)ColumnsWidth[i] - Pofs), (float)Convert.ToDouble(Hight_con / 2)));
                        DrawHeaderHorSeparator(graph, pnNormal, pnLight, cco + Pofs, _HeaderSurface.Height / 2, ((int)ColumnsWidth[i] - Pofs));

                        // subOffset_X is used as a y coordinate, 2 px below the middle line, where
                        // the sub-caption row starts.
                        int subOffset_X = _HeaderSurface.Height / 2 + 2;
                        int subLength_Y = _HeaderSurface.Height / 2 - 5;
                        DrawHeaderVertSeparator(graph, pnNormal, pnLight, cco + _ParamWidth, subOffset_X, subLength_Y);
                        DrawHeaderVertSeparator(graph, pnNormal, pnLight, cco + _ParamWidth + _OldvalWidth, subOffset_X, subLength_Y);
                        DrawText(graph, "Параметр", cco + Pofs, subOffset_X + Pofs, _ParamWidth - Pofs, Font, brs_str);
                        DrawText(graph, "Старое", cco + _ParamWidth + Pofs, subOffset_X + Pofs, _OldvalWidth -Pofs , Font, brs_str);
                        DrawText(graph, "Новое", cco + _ParamWidth + _OldvalWidth + Pofs, subOffset_X + Pofs, _NewvalWidth - Pofs, Font, brs_str);
                    }
                }

            }
        }
        /// <summary>
        /// A dark line with a light line one pixel to its right gives the etched look; the
        /// horizontal version puts the light line one pixel below.
        /// </summary>
        private void DrawHeaderVertSeparator(Graphics graph, Pen pnNormal, Pen pnLight, int X, int Y, int sHeight)
        {
            graph.DrawLine(pnNormal, X, Y, X, Y + sHeight);
            graph.DrawLine(pnLight, X + 1, Y, X + 1, Y + sHeight);
        }
        private void DrawHeaderHorSeparator(Graphics graph, Pen pnNormal, Pen pnLight, int X, int Y, int sLength)
        {
            graph.DrawLine(pnNormal, X, Y, X + sLength, Y);
            graph.DrawLine(pnLight, X, Y + 1, X + sLength, Y + 1);
        }

        #endregion

        /// <summary>
        /// Redraws the header only when the surface control paints itself.
        /// </summary>
        private void _HeaderSurface_Paint(object sender, PaintEventArgs e)
        {
            DrawHeader(e.Graphics);
        }


        public void RefreshIt()
        {
            
        }
    }
    /// <summary>
    /// Keeps parameter changes as a Hashtable from name to a string array of old and new value. The
    /// first record for a name is kept and later ones are ignored.
    /// </summary>
    public class LogManager
    {
        #region

        /// <summary>
        /// Element and attribute names of the XML form: GetXML writes a root element chng with prm
        /// children carrying name, ov and nv attributes, and SetXML reads the same shape back.
        /// </summary>
        private static string s_prm = "prm";
        private static string s_ov = "ov";
        private static string s_nv = "nv";

        
        #region внутренние св-ва

        /// <summary>
        /// Null old or new values are stored as this text, so after storage they look the same as a
        /// literal value of that text.
        /// </summary>
        private static string s_null = "NULL";
        private static string s_name = "name";
        
        #endregion

        private Hashtable BaseStore;
        #endregion

        public LogManager()
        {
            BaseStore = new Hashtable();
        }

        #region помощники
        /// <summary>
        /// A null or empty name is ignored, and an existing name keeps its first record.
        /// </summary>
        public void AddChangeRecord(string ChangeName, string OldVal, string NewVal)
        {
            if (!string.IsNullOrEmpty(ChangeName))
            {
                if (OldVal == null) OldVal = s_null;
                if (NewVal == null) NewVal = s_null;
                if (!BaseStore.Contains(ChangeName))
                    BaseStore.Add(ChangeName, new string[] { OldVal, NewVal });
            }
        }
        /// <summary>
        /// Records each key of ht_NEW whose string form differs from ht_OLD's. A key missing from
        /// ht_OLD, or holding null there, gets an old value of null, stored as NULL text. For
        /// example, old {a:1} and new {a:2, b:3} give a:[1, 2] and b:[NULL, 3]. Keys present only
        /// in ht_OLD are not recorded.
        /// </summary>
        public void AnalyzeOldNew(Hashtable ht_OLD, Hashtable ht_NEW)
        {
            if (ht_OLD != null && ht_NEW != null)
            {
                foreach (DictionaryEntry DE in ht_NEW)
                    if (DE.Key != null)
                    {
                        string cOLD = ht_OLD[DE.Key] != null ? ht_OLD[DE.Key].ToString() : null;
                        if (DE.Value.ToString() != cOLD)
                            AddChangeRecord(DE.Key.ToString(), cOLD, DE.Value.ToString());
                    }
            }
        }
        /// <summary>
        /// Returns true at the first new key or changed value, and also when either table is null.
        /// Keys present only in ht_OLD don't count, so old {a:1, b:2} against new {a:1} gives
        /// false.
        /// </summary>
        public bool AnalyzeChanges(Hashtable ht_OLD, Hashtable ht_NEW)
        {
            if (ht_OLD != null && ht_NEW != null)
            {
                foreach (DictionaryEntry DE in ht_NEW)
                {
                    if (DE.Key != null)
                    {
                        if (ht_OLD.Contains(DE.Key))
                        {
                            string cOLD = ht_OLD[DE.Key].ToString();
                            if (DE.Value.ToString() != cOLD)
                                return true;
                        }
                        else return true;
                    }
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns null when the store is empty, otherwise the XML string. Element order follows
        /// Hashtable enumeration, so it is not the order the records were added.
        /// </summary>
        public string GetXML()
        {
            XmlDocument XMLgen = new XmlDocument();

            XmlNode XMLmain = XMLgen.CreateNode(XmlNodeType.Element, "chng", null);
            foreach (DictionaryEntry DE in BaseStore)
            {
                XmlNode BaseNode = XMLgen.CreateNode(XmlNodeType.Element, s_prm, null);

                XmlAttribute name = BaseNode.OwnerDocument.CreateAttribute(s_name);
                name.Value = DE.Key.ToString();

                XmlAttribute ov = BaseNode.OwnerDocument.CreateAttribute(s_ov);
                ov.Value = ((string[])DE.Value)[0].ToString();
                XmlAttribute nv = BaseNode.OwnerDocument.CreateAttribute(s_nv);
                nv.Value = ((string[])DE.Value)[1].ToString();

                BaseNode.Attributes.Append(name);
                BaseNode.Attributes.Append(ov);
                BaseNode.Attributes.Append(nv);
                XMLmain.AppendChild(BaseNode);
            }
            XMLgen.AppendChild(XMLmain);
            if (XMLmain.ChildNodes.Count == 0) return null;
            return XMLgen.InnerXml;
        }
        /// <summary>
        /// Null or empty text leaves the store as it was. Otherwise the store is cleared and
        /// refilled from the prm children of the document's first node, which must be the root
        /// element, as GetXML writes it.
        /// </summary>
        public void SetXML(string XMLText)
        {
            if (!string.IsNullOrEmpty(XMLText))
            {
                BaseStore.Clear();

                XmlDocument XDoc = new XmlDocument();
                // No external resources such as DTDs are resolved while the text loads.
                XDoc.XmlResolver = null;
                XDoc.LoadXml(XMLText);
                foreach (XmlNode XN in XDoc.ChildNodes[0].ChildNodes)
                {
                    if (XN.Name == s_prm)
                    {
                        string cName = XN.Attributes[s_name].Value.ToString();
                        string cOV = XN.Attributes[s_ov].Value.ToString();
                        string cNV = XN.Attributes[s_nv].Value.ToString();
                        if (!BaseStore.Contains(cName))
                            AddChangeRecord(cName, cOV, cNV);
                    }
                }
            }
        }
        /// <summary>
        /// One line per record in the form name  |  'old'  |  'new', in Hashtable enumeration
        /// order.
        /// </summary>
        public string[] GetHumanText()
        {

            string[] res = new string[BaseStore.Count];
            int i = 0;
            foreach (DictionaryEntry DE in BaseStore)
            {
                res[i] = string.Format("{0}  |  '{1}'  |  '{2}'", DE.Key.ToString(),
                    ((string[])DE.Value)[0].ToString(),
                    ((string[])DE.Value)[1].ToString());
                i++;
            }

            return res;
        }
        /// <summary>
        /// Returns the live table itself, so changes made by the caller change this manager's
        /// records.
        /// </summary>
        public Hashtable GetBaseStore()
        {
            return BaseStore;
        }
        #endregion
    }
}
