/*
 * Provides a Windows Forms base form that can also act as dock content for the WeifenLuo docking
 * panel. It owns a DockContentHandler and forwards docking properties and Show/Hide/Activate to it
 * when the global main-form component has advanced docking turned on; otherwise it falls back to
 * ordinary Form and MDI behaviour. Saved bounds are read from MyIni, keyed by the form's Text, in
 * DoLoad and OnCreateControl, and written back in OnClosed. DoLoad prepares a SimpleForm's grids,
 * picks the head grid, wires the filter bar and optionally shows the form. The form adds itself to
 * the global form controller on load and when shown, and removes itself on close, on hide and on
 * dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Interfaces;
using Sets;
using WeifenLuo.WinFormsUI.Docking;
using Common.Filter;
using Common.Plugin;
namespace Common.Forms
{
    /// <summary>
    /// Every docking member goes through the dockHandler field, which is created in the constructor
    /// and nulled in Dispose, so docking calls are only valid between those two points.
    /// </summary>
    public class BaseForm : Form, IDockContent
    {
        /// <summary>
        /// Set by both ShowDialog overloads and never cleared, so it stays true after the dialog
        /// closes.
        /// </summary>
        private bool _ShowedAsDialog = false;
        /// <summary>
        /// While this is true, hiding the form keeps it registered in the form controller (see
        /// OnVisibleChanged); the flag is cleared the moment the form becomes visible again.
        /// </summary>
        private bool _virtualMinimized = false; //для реализации доп. функциональности эта форма скрывается.
        public FormWindowState StateBeforeHide;
        private IContainer components;

        public bool VirtualMinimized
        {
            get { return _virtualMinimized; }
            set { _virtualMinimized = value; }
        }

        /// <summary>
        /// In advanced docking mode the setter silently drops the assignment, because Show then
        /// places the form in the dock panel instead; the getter always returns the base value.
        /// </summary>
        public new Form MdiParent
        {
            set
            {
                if ((Sets.GlobSet.CMFC != null) && ((Sets.GlobSet.CMFC as CommonMainFormComponent).IsUseAdvancedDocking))
                {
                    return;
                }
                else
                {
                    base.MdiParent = value;
                }
            }
            get
            {
                return base.MdiParent;
            }

        }

        public bool ModalMode { get; set; }
        /// <summary>
        /// надо ли загружать сохраненные размеры формы
        /// </summary>
        public bool DoLoadSL
        {
            get { return _DoLoadSL; }
            set { _DoLoadSL = value; }
        }

        /// <summary>
        /// была ли форма показана как диалог
        /// </summary>
        public bool ShowedAsDialog
        {
            get { return _ShowedAsDialog; }
        }

        /// <summary>
        /// Defaults to true, so the form restores and saves its bounds under its Text unless a
        /// subclass or caller turns this off; OnCreateControl, DoLoad and OnClosed all check it.
        /// </summary>
        protected bool _DoLoadSL = true;

        public BaseForm()
        {
            // InitializeComponent sets Text before the handler exists, so OnTextChanged skips the
            // tab update then, and the handler's TabText is copied from Text right after it is
            // created.
            InitializeComponent();
            dockHandler = new DockContentHandler(this);
            dockHandler.TabText = this.Text;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            // Keeps the dock tab caption equal to Text; the null check covers text changes during
            // InitializeComponent and after Dispose has nulled the handler.
            if (dockHandler != null)
                dockHandler.TabText = Text;
        }

        #region IDisposable Members

        /// <summary>
        /// A form that is not visible when disposed has OnClosed run here with a null argument, so
        /// its bounds are saved and it leaves the controller even if it was never shown. After
        /// dockHandler is nulled below, members that go through DockHandler can no longer be used.
        /// A form left to the finalizer (disposing false) only gets the base call, as that thread
        /// must not run OnClosed or touch the controller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(disposing);
                return;
            }

            // Visible forms are assumed to have gone through the normal close path already, so
            // only hidden ones get OnClosed from here.
            if (!Visible)
                OnClosed(null);

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The form leaves its MDI parent in base.Dispose; setting MdiParent to null here would
            // make Mono recreate the closing form's window as a top-level one.

            if (dockHandler != null)
                dockHandler.Dispose();
            dockHandler = null;

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Re-applies saved bounds once the control is created, clipped to the MDI client area;
        /// without an MDI parent only StartPosition is changed here.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (_DoLoadSL)
            {
                FormSL fsl = MyIni.LoadLoacationSize(this.Text);
                if (fsl != null)
                {
                    this.StartPosition = FormStartPosition.Manual;
                    // Negative saved coordinates are clamped to zero, so a form saved partly off
                    // the top or left edge comes back at the edge.
                    if (fsl.fLocation.X < 0)
                        fsl.fLocation.X = 0;
                    if (fsl.fLocation.Y < 0)
                        fsl.fLocation.Y = 0;

                    Rectangle rec = new Rectangle(fsl.fLocation.X, fsl.fLocation.Y,fsl.fSize.Width,fsl.fSize.Height);
                    if (MdiParent != null)
                    {
                        MdiClient client = MdiParent.Controls.OfType<MdiClient>().FirstOrDefault();

                        if (client != null)
                        {
                            Rectangle size = client.ClientRectangle;
                            size.Width = size.Width - 10;
                            size.Height = size.Height - 10;

                            // The client rectangle is shrunk by 10 pixels in each dimension before
                            // clipping, e.g. a 800x600 client gives 790x590, and saved bounds
                            // (700,500,300,200) become (700,500,90,90); bounds that do not overlap
                            // it at all become an empty rectangle.
                            rec.Intersect(size);
                        }
                        // When no MdiClient control is found, the saved rectangle is applied
                        // without clipping.
                        Bounds = rec;
                    }
                }
            }
        }
        /// <summary>
        /// Runs from the normal close path and also from Dispose with a null argument for a hidden
        /// form, so the argument handed to base.OnClosed and its handlers may be null.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {

            // Set first so that visibility changes raised while the form is closing no longer add
            // it to or remove it from the controller in OnVisibleChanged.
            closed = true;
            this.Parent = null;
            SimpleForm sf = this as SimpleForm;
            if (sf != null)
                if (sf.filterBarComp != null)
                    sf.filterBarComp.BFC.FilterChanged -= new FilterChangedDelegate(MyFilter_FilterChanged);
            base.OnClosed(e);

            if (_DoLoadSL && !DesignMode)
            {
                // Bounds are stored only in the Normal window state and only if not below
                // MinimumSize, so a maximized or minimized layout never overwrites the saved
                // normal one.
                if (this.Size.Width >= this.MinimumSize.Width &&
                this.Size.Height >= this.MinimumSize.Height &&  WindowState == FormWindowState.Normal)
                   MyIni.SaveLoacationSize(this.Text, this.Bounds);
            }
            if (GlobSet.ISRUNTIME && (GlobSet.CMFC != null) && (GlobSet.CMFC.TheFormController != null))
            {
                // OnFormClosed also removes the form, so the controller can get Remove more than
                // once for the same form.
                GlobSet.CMFC.TheFormController.Remove(this);
            }


        }

        /// <summary>
        /// метод выполняется для каждой открываемой формы независимо от способа открытия, для инициализации внутренней начинки формы, чтобы потом уже делаь show или showDialog
        /// </summary>
        public virtual void DoLoad(bool toShow)
        {
            // Everything, including showing, happens only at runtime; in the designer DoLoad does
            // nothing even when toShow is true.
            if (GlobSet.ISRUNTIME)
            {
                SimpleForm sf = this as SimpleForm;
                if (sf != null)
                {
                    // A fresh collection is created before InitMyDataGrids is called on this form,
                    // and the loop below reads whatever entries it holds afterwards.
                    sf.AllMyDataGrids = new DataGridHashTable();
                    sf.InitMyDataGrids(this);
                }
                // Same restore as OnCreateControl but without MDI clipping; it sets Bounds before
                // the form is shown, and OnCreateControl may clip them again later.
                if (DoLoadSL)
                {
                    FormSL fsl = MyIni.LoadLoacationSize(this.Text);
                    if (fsl != null)
                    {
                        this.StartPosition = FormStartPosition.Manual;
                        if (fsl.fLocation.X < 0)
                            fsl.fLocation.X = 0;
                        if (fsl.fLocation.Y < 0)
                            fsl.fLocation.Y = 0;
                        this.Bounds = new Rectangle(fsl.fLocation.X, fsl.fLocation.Y, fsl.fSize.Width, fsl.fSize.Height);
                    }
                }

                this.MaximizeBox = true;

                // An icon whose height is not 16 is redrawn anti-aliased into a new 16x16 bitmap
                // and replaced by an icon built from that bitmap's handle.
                if (Icon != null)
                {
                    if (Icon.Size.Height != 16 || Icon.Size.Height != 16)
                    {
                        Bitmap Max = Icon.ToBitmap();
                        Bitmap Min = new Bitmap(16, 16);
                        Graphics g = Graphics.FromImage(Min);
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.DrawImage(Max, 0, 0, 16, 16);
                        Icon = System.Drawing.Icon.FromHandle(Min.GetHicon());
                    }
                }

                if (sf != null)
                    if (sf.AllMyDataGrids.Count > 0)
                    {
                        // Entries that are not MyDataGrid are skipped; when more than one grid has
                        // an empty ParentAliaseName, the last one enumerated becomes HeadGrid, so
                        // the collection's enumeration order decides.
                        foreach (System.Collections.DictionaryEntry de in sf.AllMyDataGrids)
                        {
                            if (de.Value is MyDataGrid)
                            {
                                if (GlobSet.CMFC != null)
                                {
                                    // Guest users get every grid of the form set read-only.
                                    if (GlobSet.CMFC.CurrentUser.UserState == ObleNixUserType.Guest)
                                        (de.Value as MyDataGrid).ReadOnlyGrid = true;
                                }
                                if (sf.filterBarComp != null)
                                    (de.Value as MyDataGrid).FilterComponent = sf.filterBarComp.BFC;  // так как оно создается заранее, замыкания не происходит, поэтому можно привязать сразу здесь 
                                if (String.IsNullOrEmpty((de.Value as MyDataGrid).ParentAliaseName))  // если мастер-таблица то веделяем, иначе скрываем Гриды подгрузки
                                    sf.HeadGrid = de.Value as MyDataGrid;
                                else
                                {
                                    (de.Value as MyDataGrid).EnabledToolBoxButtons &= ~DToolBoxButton.edt;
                                    (de.Value as MyDataGrid).IsAsync = false; // отключаем асинхронное заполнение вообще, т.к. в этом случае это значительно замедляет работу 
                                }
                            }
                        }
                        if (sf.HeadGrid != null)
                        {
                            // This branch uses sf.filterBarComp without a null check, so a head
                            // grid with a filter form name needs a form that has a filter bar.
                            if (!String.IsNullOrEmpty(sf.HeadGrid.FilterFormName)) // если был задан фильтр на главной таблице, добавим его  на эту форму и перерисуем текст гридов 
                            {
                                sf.filterBarComp.BFC.FilteredGrid = sf.HeadGrid;
                                sf.HeadGrid.FilterComponent = sf.filterBarComp.BFC;
                                // The subscription is paired with the removal in OnClosed, which
                                // checks only that filterBarComp is not null.
                                sf.filterBarComp.BFC.FilterChanged += new FilterChangedDelegate(MyFilter_FilterChanged);// описываем обработчик для выполнения при изменении фильтра
                                sf.filterBarComp.FilterName = sf.HeadGrid.FilterFormName;
                                sf.filterBarComp.Update();
                                sf.HeadGrid.FilterComponent = sf.filterBarComp.BFC;
                                // The initial fill is started here only when FilterControl or
                                // FilterParametersStorer is missing; otherwise no fill is started
                                // by DoLoad.
                                if (sf.FilterControl == null || sf.FilterParametersStorer == null)
                                    sf.HeadGrid.ExecFillQuery(true);
                            }
                        }
                    }
                // MdiParent goes through the property above, so in advanced docking mode it is
                // ignored, and Show is the hidden version that chooses between the dock panel and
                // base.Show.
                if (toShow)
                {
                    if ((GlobSet.CMFC != null) && (GlobSet.ISRUNTIME) && (GlobSet.CMFC.TheForm != null) && (GlobSet.CMFC.TheForm.IsMdiContainer))
                        MdiParent = GlobSet.CMFC.TheForm;
                    Show();
                }
            }
        }
        /// <summary>
        /// Both handlers are attached in OnLoad only when a controller exists, and they refresh it
        /// on every visibility or activation change.
        /// </summary>
        private void BaseForm_VisibleChanged(object sender, EventArgs e)
        {
            if (GlobSet.CMFC.TheFormController != null)
                GlobSet.CMFC.TheFormController.Update();
        }
        private void BaseForm_Activated(object sender, EventArgs e)
        {
            if (GlobSet.CMFC.TheFormController != null)
                GlobSet.CMFC.TheFormController.Update();
        }

        #region метод выполняется в любом случае при изменении фильтра, если надо в разных случаях по разному то в сабклассе переписать метод
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Only attached by DoLoad when this is a SimpleForm with a HeadGrid, which every branch
        /// relies on. With ManualUpdate on, only a button source refills; with it off, a button or
        /// AutoChangeOrLostFocus source refills, and any other source refills only if the head grid
        /// is not async or its async state is rdy; a sender that is not a BaseFilterComponent
        /// always refills. Each refill then focuses the head grid.
        /// </summary>
        void MyFilter_FilterChanged(object sender, FilterChangeSourceEnum Source, string WhereClause)
        {
            if (sender is BaseFilterComponent)
            {
                if ((Source == FilterChangeSourceEnum.btn) && (sender as BaseFilterComponent).ManualUpdate)
                {

                    (this as SimpleForm).HeadGrid.ExecFillQuery(true);
                    (this as SimpleForm).HeadGrid.Focus();
                }
                else if (!(sender as BaseFilterComponent).ManualUpdate &&
                         (Source == FilterChangeSourceEnum.btn ||
                          Source == FilterChangeSourceEnum.AutoChangeOrLostFocus))
                {
                    (this as SimpleForm).HeadGrid.ExecFillQuery(true);
                    (this as SimpleForm).HeadGrid.Focus();
                }
                else if (!(sender as BaseFilterComponent).ManualUpdate &&
                         (!(this as SimpleForm).HeadGrid.IsAsync ||
                          (this as SimpleForm).HeadGrid.AsyncFillingState == AsyncFillingStateEnum.rdy))
                {
                    (this as SimpleForm).HeadGrid.ExecFillQuery(true);
                    (this as SimpleForm).HeadGrid.Focus();
                }
            }
            else
            {
                (this as SimpleForm).HeadGrid.ExecFillQuery(true);
                (this as SimpleForm).HeadGrid.Focus();
            }
        }
        #endregion метод выполняется в любом случае при изменении фильтра, если надо в разных случаях по разному то в сабклассе переписать метод


        /// <summary>
        /// Set in OnClosed and never cleared; it stops OnVisibleChanged from touching the
        /// controller after close.
        /// </summary>
        private bool closed = false;


        #region переопределения ShowDialog
        /// <summary>
        /// переопределение (cкрытие) ShowDialog
        /// с целью установки свойств,необходимых для добавления
        /// позитивной функциональности
        /// </summary>
        public new DialogResult ShowDialog()
        {
            // This overload also centers the form on screen, which the owner overload does not.
            this.StartPosition = FormStartPosition.CenterScreen;
            this._ShowedAsDialog = true;
            this.MinimizeBox = false;
            return base.ShowDialog();
        }

        /// <summary>
        /// валидность родителя как условие для применения базового способа
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public new DialogResult ShowDialog(IWin32Window owner)
        {
            this._ShowedAsDialog = true;
            // Cleared so the modal form does not stay above every other window after it closes.
            this.TopMost = false;
            this.MinimizeBox = false;
            // Only a Form whose handle already exists is used as owner; any other IWin32Window, or
            // a form without a handle, is dropped and the dialog runs unowned, with no focus
            // restore afterwards.
            if ((owner != null) && (owner is Form) && ((owner as Form).IsHandleCreated))
            {
                DialogResult result = base.ShowDialog(owner);
                // Runs after the modal loop has ended, i.e. once the dialog is closed.
                FocusOwner(owner as Form);
                return result;
            }
            else
            {
                return base.ShowDialog();
            }
        }

        /// <summary>
        /// Mono with no window manager hands the focus back to no window when a modal window
        /// closes (Windows activates its owner), and a click then moves none: the owner's active
        /// control (in an MDI owner, its active child's) takes it again.
        /// </summary>
        internal static void FocusOwner(Form owner)
        {
            Control active = owner.ActiveMdiChild ?? owner;
            // Walks down through nested containers' active controls to the innermost one, e.g. MDI
            // owner, then active child, then a panel, then a text box; if the owner has no active
            // control, the owner itself gets the focus.
            while ((active is ContainerControl) && ((active as ContainerControl).ActiveControl != null))
                active = (active as ContainerControl).ActiveControl;
            active.Focus();
        }
        #endregion


        #region AttachToControlPanel & DetachFromControlPanel

        /// <summary>
        /// вызывается при загрузке формы (OnLoad). 
        /// При очень большом кол-ве открытых группах в левом текущем меню,
        /// вызывет медлительность в отображении.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Registration happens only at runtime with a controller present; OnFormClosed undoes
            // the plugin binding and the controller entry under the same condition.
            if (GlobSet.ISRUNTIME && (GlobSet.CMFC != null) && (GlobSet.CMFC.TheFormController != null))
            {
                this.VisibleChanged += new EventHandler(BaseForm_VisibleChanged);
                this.Activated += new EventHandler(BaseForm_Activated);
                PluginManager.DoPluginBindableForm(this, true);
                GlobSet.CMFC.TheFormController.Add(this);
            }
        }

        /// <summary>
        /// вызывается при закрытие формы(FormClosed).
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            if (GlobSet.ISRUNTIME && (GlobSet.CMFC != null) && (GlobSet.CMFC.TheFormController != null))
            {
                PluginManager.DoPluginBindableForm(this, false);
                GlobSet.CMFC.TheFormController.Remove(this);
            }
        }


        /// <summary>
        /// evet для управления формой, при показе и скрытии.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (GlobSet.ISRUNTIME)
            {
                // Cleared as soon as the form shows again, so the flag only guards the one hide
                // that set it.
                if (VirtualMinimized && Visible)
                    VirtualMinimized = false;

                if (!closed)
                {
                    // A shown form is added if missing; a hidden one is removed unless
                    // VirtualMinimized is set, e.g. a form hidden with VirtualMinimized true stays
                    // listed, while a plain Hide drops it.
                    if (Visible && (GlobSet.CMFC != null) && (GlobSet.CMFC.TheFormController != null))
                    {
                        if (!GlobSet.CMFC.TheFormController.Contains(this))
                            GlobSet.CMFC.TheFormController.Add(this);
                    }
                    else if ((!VirtualMinimized && !Visible && (GlobSet.CMFC != null) && (GlobSet.CMFC.TheFormController != null)))
                        GlobSet.CMFC.TheFormController.Remove(this);
                }
            }
        }
        #endregion  AttachToControlPanel & DetachFromControlPanel

        #region Advanced docking settings

        void IDockContent.OnActivated(EventArgs e)
        {
            // Explicit interface members let the docking library raise the form's protected
            // activation methods.
            this.OnActivated(e);
        }

        void IDockContent.OnDeactivate(EventArgs e)
        {
            this.OnDeactivate(e);
        }

        void IContextMenuStripHost.ApplyTheme()
        {
            // The theme is applied only when both a dock panel and a tab context menu strip exist.
            if (DockPanel != null && TabPageContextMenuStrip != null)
                DockPanel.Theme.ApplyTo(TabPageContextMenuStrip);
        }

        ///
        ///Не изменялся из <see cref="DockContent.DockHandler"/>
        /// 
        private DockContentHandler dockHandler;
        /// <summary>
        /// Смотрите <see cref="DockContent.DockHandler"/>
        /// </summary>
        [Browsable(false)]
        public DockContentHandler DockHandler { get { return dockHandler; } }

        /// <summary>
        /// Смотрите <see cref="DockContent.AllowEndUserDocking"/>
        /// </summary>
        [LocalizedCategory("Category_Docking")]
        [LocalizedDescription("DockContent_AllowEndUserDocking_Description")]
        [DefaultValue(true)]
        public bool AllowEndUserDocking
        {
            // Like most docking members below, this reads and writes the handler directly, so its
            // value lives in DockContentHandler rather than in this form.
            get { return DockHandler.AllowEndUserDocking; }
            set { DockHandler.AllowEndUserDocking = value; }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.DockAreas"/>
        /// </summary>
        [LocalizedCategory("Category_Docking")]
        [LocalizedDescription("DockContent_DockAreas_Description")]
        [DefaultValue(DockAreas.Float | DockAreas.DockLeft |
            DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom |
            DockAreas.Document)]
        public DockAreas DockAreas
        {
            get { return DockHandler.DockAreas; }
            set { DockHandler.DockAreas = value; }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.AutoHidePortion"/>
        /// </summary>
        [LocalizedCategory("Category_Docking")]
        [LocalizedDescription("DockContent_AutoHidePortion_Description")]
        [DefaultValue(0.25)]
        public double AutoHidePortion
        {
            get { return DockHandler.AutoHidePortion; }
            set { DockHandler.AutoHidePortion = value; }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.TabText"/>
        /// </summary>
        [Localizable(true)]
        [LocalizedCategory("Category_Docking")]
        [LocalizedDescription("DockContent_TabText_Description")]
        [DefaultValue(null)]
        public string TabText
        {
            // Reads Text rather than the handler, and the setter writes both, so TabText and Text
            // are always the same string.
            get { return Text; }
            set { Text = value; dockHandler.TabText = value; }
        }

        private bool ShouldSerializeTabText()
        {
            // The designer writes TabText only when the handler holds one, and the constructor
            // copies Text into it, so it is normally non-null.
            return (DockHandler.TabText != null);
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.CloseButton"/>
        /// </summary>
        [LocalizedCategory("Category_Docking")]
        [LocalizedDescription("DockContent_CloseButton_Description")]
        [DefaultValue(true)]
        public bool CloseButton
        {
            get { return DockHandler.CloseButton; }
            set { DockHandler.CloseButton = value; }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.DockPanel"/>
        /// </summary>
        [Browsable(false)]
        public DockPanel DockPanel
        {
            get
            {
                return DockHandler.DockPanel;
            }
            set
            {
                DockHandler.DockPanel = value;
            }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.DockState"/>
        /// </summary>
        [Browsable(false)]
        public DockState DockState
        {
            get
            {
                return DockHandler.DockState;
            }
            set
            {
                DockHandler.DockState = value;
            }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.Pane"/>
        /// </summary>
        [Browsable(false)]
        public DockPane Pane
        {
            get { return DockHandler.Pane; }
            set { DockHandler.Pane = value; }
        }


        /// <summary>
        /// Смотрите <see cref="DockContent.IsHidden"/>
        /// </summary>
        [Browsable(false)]
        public bool IsHidden
        {
            get { return DockHandler.IsHidden; }
            set { DockHandler.IsHidden = value; }
        }


        /// <summary>
        /// Смотрите <see cref="DockContent.VisibleState"/>
        /// </summary>
        [Browsable(false)]
        public DockState VisibleState
        {
            get { return DockHandler.VisibleState; }
            set { DockHandler.VisibleState = value; }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.IsFloat"/>
        /// </summary>
        [Browsable(false)]
        public bool IsFloat
        {
            get { return DockHandler.IsFloat; }
            set { DockHandler.IsFloat = value; }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.PanelPane"/>
        /// </summary>
        [Browsable(false)]
        public DockPane PanelPane
        {
            get { return DockHandler.PanelPane; }
            set { DockHandler.PanelPane = value; }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.FloatPane"/>
        /// </summary>
        [Browsable(false)]
        public DockPane FloatPane
        {
            get { return DockHandler.FloatPane; }
            set { DockHandler.FloatPane = value; }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.GetPersistString"/>
        /// </summary>
        protected virtual string GetPersistString()
        {
            // Returns the full type name, e.g. "Common.Forms.SimpleGridForm", so every instance of
            // one type gets the same key unless a subclass overrides this.
            return GetType().ToString();
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.HideOnClose"/>
        /// </summary>
        [LocalizedCategory("Category_Docking")]
        [LocalizedDescription("DockContent_HideOnClose_Description")]
        [DefaultValue(false)]
        public bool HideOnClose
        {
            get { return DockHandler.HideOnClose; }
            set { DockHandler.HideOnClose = value; }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.ShowHint"/>
        /// </summary>
        [LocalizedCategory("Category_Docking")]
        [LocalizedDescription("DockContent_ShowHint_Description")]
        [DefaultValue(DockState.Unknown)]
        public DockState ShowHint
        {
            get { return DockHandler.ShowHint; }
            set { DockHandler.ShowHint = value; }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.IsActivated"/>
        /// </summary>
        [Browsable(false)]
        public bool IsActivated
        {
            get { return DockHandler.IsActivated; }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.IsDockStateValid"/>
        /// </summary>
        public bool IsDockStateValid(DockState dockState)
        {
            return DockHandler.IsDockStateValid(dockState);
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.TabPageContextMenu"/>
        /// </summary>
        [LocalizedCategory("Category_Docking")]
        [LocalizedDescription("DockContent_TabPageContextMenu_Description")]
        [DefaultValue(null)]
        public ContextMenu TabPageContextMenu
        {
            get { return DockHandler.TabPageContextMenu; }
            set { DockHandler.TabPageContextMenu = value; }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.TabPageContextMenuStrip"/>
        /// </summary>
        [LocalizedCategory("Category_Docking")]
        [LocalizedDescription("DockContent_TabPageContextMenuStrip_Description")]
        [DefaultValue(null)]
        public ContextMenuStrip TabPageContextMenuStrip
        {
            get { return DockHandler.TabPageContextMenuStrip; }
            set { DockHandler.TabPageContextMenuStrip = value; }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.ToolTipText"/>
        /// </summary>
        [Localizable(true)]
        [Category("Appearance")]
        [LocalizedDescription("DockContent_ToolTipText_Description")]
        [DefaultValue(null)]
        public string ToolTipText
        {
            get { return DockHandler.ToolTipText; }
            set { DockHandler.ToolTipText = value; }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.Activate"/>
        /// </summary>
        public new void Activate()
        {
            CommonMainFormComponent CMFCC = GlobSet.CMFC as CommonMainFormComponent;
            // Chooses between the dock handler and base.Activate based on the docking mode.
            if (CMFCC.IsUseAdvancedDocking)
            {
                DockHandler.Activate();
            }
            else
            {
                base.Activate();
            }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.Hide"/>
        /// </summary>
        public new void Hide()
        {
            // Hides the dock content in advanced docking mode; otherwise hides the form itself.
            if ((GlobSet.CMFC != null) && (GlobSet.CMFC as CommonMainFormComponent).IsUseAdvancedDocking)
            {
                DockHandler.Hide();
            }
            else
            {
                base.Hide();
            }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.Show(DockPanel)"/>
        /// </summary>
        public new void Show()
        {
            CommonMainFormComponent CMFCC = GlobSet.CMFC as CommonMainFormComponent;
            // Without a main-form component, or with advanced docking off, this is plain
            // base.Show.
            if (CMFCC != null && CMFCC.IsUseAdvancedDocking)
            {
                this.DockHandler.Show(CMFCC.TheDockPanel);
                if (this.DockState == DockState.Float)
                {
                    // A floating form sits inside a float window, so that window is resized to
                    // this form's size to keep the restored size.
                    this.ParentForm.Size = this.Size;
                }
            }
            else
            {
                base.Show();
            }
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.Show(DockPanel)"/> 
        /// </summary>
        public void Show(DockPanel dockPanel)
        {
            // Unlike the parameterless Show, these overloads go straight to the handler whatever
            // the docking mode.
            DockHandler.Show(dockPanel);
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.Show(DockPanel, DockState)"/>
        /// </summary>
        public void Show(DockPanel dockPanel, DockState dockState)
        {
            DockHandler.Show(dockPanel, dockState);
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.Show(DockPanel,Rectangle)"/>
        /// </summary>
        public void Show(DockPanel dockPanel, Rectangle floatWindowBounds)
        {
            DockHandler.Show(dockPanel, floatWindowBounds);
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.Show(DockPane,IDockContent)"/>
        /// </summary>
        public void Show(DockPane pane, IDockContent beforeContent)
        {
            DockHandler.Show(pane, beforeContent);
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.Show(DockPane,DockAlignment,double)"/>
        /// </summary>
        public void Show(DockPane previousPane, DockAlignment alignment, double proportion)
        {
            DockHandler.Show(previousPane, alignment, proportion);
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.FloatAt"/>
        /// </summary>
        public void FloatAt(Rectangle floatWindowBounds)
        {
            DockHandler.FloatAt(floatWindowBounds);
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.DockTo(DockPane,DockStyle,int)"/>
        /// </summary>
        public void DockTo(DockPane paneTo, DockStyle dockStyle, int contentIndex)
        {
            DockHandler.DockTo(paneTo, dockStyle, contentIndex);
        }

        /// <summary>
        /// Смотрите <see cref="DockContent.DockTo(DockPanel,DockStyle)"/>
        /// </summary>
        public void DockTo(DockPanel panel, DockStyle dockStyle)
        {
            DockHandler.DockTo(panel, dockStyle);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();
            // 
            // BaseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(249, 145);
            this.MinimumSize = new System.Drawing.Size(150, 100);
            this.Name = "BaseForm";
            this.Text = "BaseForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
