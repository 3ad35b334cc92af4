/*
 * Shows one MyDataGridComplex for a grid alias, either for viewing, for editing, for choosing a
 * row, or inside a construction dialog. The constructors set the alias, comment field, icon and
 * caption; the static ShowForm and ShowFormForEdit first ask the shared CMFC whether a window for
 * that alias is already open and, if so, return the SimpleGridForm that contains its grid, or
 * otherwise create one and run BaseForm.DoLoad. InitInstance has to be called before those static
 * methods, which dereference CMFC. At runtime the grid is filled on Load unless a filter form is
 * named, focused on Shown, and its size state is saved on FormClosed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Interfaces;
using Sets;
using WeifenLuo.WinFormsUI.Docking;
namespace Common.Forms
{
    public class SimpleGridForm : SimpleForm
    {
        private static Form MainParent;
        /// <summary>
        /// When true, OnShown turns off close-on-double-click after the form appears.
        /// </summary>
        public bool IsSelection = false;
        /// <summary>
        /// Static and shared by every instance; set only through InitInstance and separate from the
        /// GlobSet.CMFC that BaseForm reads.
        /// </summary>
        protected static CommonMainFormComponent CMFC = null;
        private IContainer components;
        /// <summary>
        /// грид
        /// </summary>
        public MyDataGridComplex myDataGridComplex1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// закрывать окно при двойном щелчке
        /// </summary>
        public bool IsClosedByDoubleClick
        {
            set 
            {
                myDataGridComplex1.IsClosedByDoubleClick = value;
            }
            get
            {
                return myDataGridComplex1.IsClosedByDoubleClick;
            }
        }

        /// <summary>
        /// для показа в режиме выделения "старый" вариант
        /// </summary>
        /// <param name="AliaseName"></param>
        public SimpleGridForm(string AliaseName)
        {
            InitializeComponent();
            // The title is taken from MainDataGrid only after the alias is assigned.
            this.myDataGridComplex1.AliaseName = AliaseName;
            this.myDataGridComplex1.CreateCommentField(MyDataGridComplex.InfoPlaceOrientationEnum.Bottom, 40);
            Icon = System.Drawing.Icon.FromHandle(MediaResource.MediaResource.ball_green.GetHicon()); 
            this.Text = myDataGridComplex1.MainDataGrid.Caption;
            
        }

        /// <summary>
        /// для показа в режиме выделения "новый" вариант
        /// </summary>
        /// <param name="AliaseName"></param>
        public SimpleGridForm(string AliaseName, bool ForSelection)
        {
            InitializeComponent();
            this.myDataGridComplex1.AliaseName = AliaseName;
            this.myDataGridComplex1.CreateCommentField(MyDataGridComplex.InfoPlaceOrientationEnum.Bottom, 40);
            Icon = System.Drawing.Icon.FromHandle(MediaResource.MediaResource.ball_green.GetHicon());
            // Selection mode closes the form on double click and appends " (выбор)" to the
            // caption, e.g. "Clients" becomes "Clients (выбор)".
            if (ForSelection)
            {
                myDataGridComplex1.CloseOnDoubleClick = true;
                this.Text = myDataGridComplex1.MainDataGrid.Caption + " (выбор)";
            }
            else
            {
                this.Text = myDataGridComplex1.MainDataGrid.Caption;
            }
        }

        /// <summary>
        /// для создания интерфейса в диалоге конструирования
        /// </summary>
        /// <param name="AliaseName"></param>
        /// <param name="ReqKey"></param>
        /// <param name="ReqType"></param>
        public SimpleGridForm(string AliaseName, string ReqKey, MyColumnTypes ReqType)
        {
            InitializeComponent();
            Icon = System.Drawing.Icon.FromHandle(MediaResource.MediaResource.ball_green.GetHicon());
            // ReqKey and ReqType are set before the alias. This constructor fills the grid
            // immediately, unlike the others, and the Load handler may fill it again when no
            // filter form is named.
            this.myDataGridComplex1.ReqKey = ReqKey;
            this.myDataGridComplex1.ReqType = ReqType;

            this.myDataGridComplex1.AliaseName = AliaseName;
            myDataGridComplex1.MainDataGrid.ValCollect.ByName("cValue").IsStringData = true; // признак строковых данных для этого параметра
            this.myDataGridComplex1.ExecFillQuery(true);
            this.Text = myDataGridComplex1.MainDataGrid.Caption;
            myDataGridComplex1.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.AutoRefresh;
        }

        /// <summary>
        /// для создания интерфейса на лету
        /// </summary>
        public SimpleGridForm()
        {
            // Leaves the grid without an alias, so the caller has to configure it before the form
            // loads.
            InitializeComponent();
            Icon = System.Drawing.Icon.FromHandle(MediaResource.MediaResource.ball_green.GetHicon()); 

        }

        public static void InitInstance(CommonMainFormComponent _CMFC)
        {
            CMFC = _CMFC;
        }
        /// <summary>
        ///  метод для показа форм в режиме REANTIME в режиме ReadOnly
        /// </summary>
        /// <param name="AliaseName">возвращает форму</param>
        /// <returns></returns>
        public static SimpleGridForm ShowForm(string AliaseName)
        {
            return ShowForm(AliaseName, null);
        }

        /// <summary>
        /// метод для показа форм в режиме REANTIME в режиме ReadOnly  с конструированием запроса из sql
        /// </summary>
        /// <param name="AliaseName">что показываем</param>
        /// <param name="sql">с какими данными</param>
        /// <returns></returns>
        public static SimpleGridForm ShowForm(string AliaseName, string sql)
        {
            DataGridView dgv = null;
            SimpleGridForm sgf = null;
            // An open window for the alias is returned as it is, so sql is not applied to it.
            if (!CMFC.isWindowsOpenByGrid(AliaseName, out dgv))
            {
                sgf = new SimpleGridForm(AliaseName);
                sgf.myDataGridComplex1.ReadOnly = true;
                sgf.Icon = System.Drawing.Icon.FromHandle(MediaResource.MediaResource.ball_yellow.GetHicon());
                sgf.ShowIcon = true;
                // A null, empty or whitespace-only sql keeps the grid's own fill query.
                if (sql != null && sql.Trim() != "")
                {
                    sgf.myDataGridComplex1.MainDataGrid.MyFillQurey = sql;
                }
                sgf.myDataGridComplex1.MainDataGrid.AllowSetDefaults = false;
                sgf.DoLoad(true);
                return sgf;
            }
            else
            {
                Control ctrl = dgv.Parent;
                // Walks up from the found grid to its SimpleGridForm; if the grid lives in any
                // other kind of window, the walk reaches null and the method returns null.
                while (!(ctrl is SimpleGridForm))
                {
                    ctrl = ctrl.Parent;
                    if (ctrl == null)
                        return null;
                }
                return ctrl as SimpleGridForm;
            }
        }


        protected override void OnShown(EventArgs e)
        {
            // base.OnShown raises Shown, so SimpleGridForm_Shown docks and focuses the grid before
            // DoEnter runs.
            base.OnShown(e);
            myDataGridComplex1.MainDataGrid.DoEnter();
            if (IsSelection)
                myDataGridComplex1.IsClosedByDoubleClick = false;
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// и при показе в режиме выделения и при конструировании суммарного запроса
        /// </summary>
        /// <returns></returns>
        public MyValCollection GetValCollection()
        {
            return myDataGridComplex1.GetValCollection();
        }


        #region методы показа форм, описываемые в SimpleTreeForm и SimpleGridForm, которых там нет

        /// <summary>
        ///  метод для показа форм в режиме REANTIME 
        /// </summary>
        /// <param name="AliaseName">возвращает форму</param>
        /// <returns></returns>
        public static SimpleGridForm ShowFormForEdit(string AliaseName)
        {
            return ShowFormForEdit(AliaseName, false);
        }

        /// <summary>
        ///  метод для показа форм в режиме REANTIME 
        /// </summary>
        /// <param name="AliaseName"></param>
        /// <param name="asModal"></param>
        /// <returns></returns>
        public static SimpleGridForm ShowFormForEdit(string AliaseName, bool asModal)
        {
            DataGridView dgv = null;
            // Same reuse rule as ShowForm, but a new form is editable and keeps the green icon set
            // by the constructor.
            if (!CMFC.isWindowsOpenByGrid(AliaseName, out dgv))
            {
                SimpleGridForm sgf = new SimpleGridForm(AliaseName);
                sgf.myDataGridComplex1.ReadOnly = false;
                sgf.ShowIcon = true;
                if (asModal)
                {
                    // DoLoad runs without showing so the hidden ShowDialog can show it; that call
                    // blocks, so the form returned in modal mode is already closed.
                    sgf.DoLoad(false);
                    sgf.ShowDialog();
                }
                else
                {
                    sgf.DoLoad(true);
                }
                return sgf;
            }
            else
            {
                Control ctrl = dgv.Parent;
                while (!(ctrl is SimpleGridForm))
                {
                    ctrl = ctrl.Parent;
                    if (ctrl == null)
                        return null;
                }
                return ctrl as SimpleGridForm;
            }
        }
        #endregion


        private void SimpleGridForm_Shown(object sender, EventArgs e)
        {
            this.myDataGridComplex1.Dock = DockStyle.Fill;
            myDataGridComplex1.MainDataGrid.Focus();
        }

        private void SimpleGridForm_AutoSizeChanged(object sender, EventArgs e)
        {
            Update();
        }

        private void SimpleGridForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            myDataGridComplex1.SaveSizeState();
        }

        private void SimpleGridForm_Load(object sender, EventArgs e)
        {
 
            // When a filter form is named, the fill is left to the filter bar wiring in
            // BaseForm.DoLoad.
            if (String.IsNullOrEmpty(myDataGridComplex1.MainDataGrid.FilterFormName))
            {
                myDataGridComplex1.ExecFillQuery(true);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.myDataGridComplex1 = new Common.MyDataGridComplex();
            this.myDataGridComplex1.SuspendLayout();
            this.SuspendLayout();
            // 
            // myDataGridComplex1
            // 
            this.myDataGridComplex1.AliaseName = null;
            this.myDataGridComplex1.CloseOnDoubleClick = false;
            this.myDataGridComplex1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myDataGridComplex1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.myDataGridComplex1.InfoPlaceOrientation = Common.MyDataGridComplex.InfoPlaceOrientationEnum.NoneInfo;
            this.myDataGridComplex1.IsClosedByDoubleClick = false;
            this.myDataGridComplex1.IsSplitterFixed = true;
            this.myDataGridComplex1.Location = new System.Drawing.Point(0, 0);
            this.myDataGridComplex1.Margin = new System.Windows.Forms.Padding(0);
            this.myDataGridComplex1.Name = "myDataGridComplex1";
            this.myDataGridComplex1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.myDataGridComplex1.Panel1.Cursor = System.Windows.Forms.Cursors.Default;
            this.myDataGridComplex1.Panel2MinSize = 0;
            this.myDataGridComplex1.ReadOnly = false;
            this.myDataGridComplex1.ReqKey = null;
            this.myDataGridComplex1.ReqType = Common.MyColumnTypes.ctCheckBox;
            this.myDataGridComplex1.ShowCaption = true;
            this.myDataGridComplex1.Size = new System.Drawing.Size(448, 246);
            this.myDataGridComplex1.SplitterDistance = 245;
            this.myDataGridComplex1.SplitterWidth = 1;
            this.myDataGridComplex1.TabIndex = 0;
            // 
            // SimpleGridForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(448, 246);
            this.Controls.Add(this.myDataGridComplex1);
            this.MaximizeBox = false;
            this.Name = "SimpleGridForm";
            this.Text = "SimpleGridForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SimpleGridForm_FormClosed);
            this.Shown += new System.EventHandler(this.SimpleGridForm_Shown);
            this.Load += new System.EventHandler(this.SimpleGridForm_Load);
            this.Controls.SetChildIndex(this.myDataGridComplex1, 0);
            this.myDataGridComplex1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
