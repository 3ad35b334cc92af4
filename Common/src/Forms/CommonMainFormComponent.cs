/*
 * Binds the main MDI window to its status-bar labels, progress bar, toolbox, clock and login
 * state, and gives the rest of the program one place to open and find child forms. At runtime the
 * constructor creates the user manager, the tag parser and a server-animation timer, and it
 * subscribes to the VDB connection events. Those handlers move onto TheForm's thread and recolour
 * the state label. _login shows logon_frm, builds CurrentUser, maps the chosen state to a role
 * callback and user-manager rights, then syncs the clock with the server. CallFormByName,
 * CallFromByType, isWindowsOpenByGrid and IsFormByTypeOpened create or locate MDI children. Many
 * members dereference TheForm without a null check, so it must be assigned before they run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Collections;


using System.Media;
using System.ComponentModel;
using System.Drawing;
using System.ServiceModel;
using Common.Filter;

using Common.Dumper;




using DataBaseSQLite;
using System.Reflection;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using Common.AccessManage;

using WeifenLuo.WinFormsUI;

using Common.Parser;

using Sets;

using WeifenLuo.WinFormsUI.Docking;
using System.Collections.Generic;
using System.Linq;


namespace Common.Forms
{
    public class CommonMainFormComponent : Component, ICommonMainFormComponent
    {        

        /// <summary>
        /// Status texts used by the VDB connection handlers: the connecting text goes into the
        /// state label's Text, and the other two go into its ToolTipText.
        /// </summary>
        internal static class Vacab
        {
            public static string DBconnecting = "Подключение к базе данных...";
            public static string connectedToDB = "База данных подключена...";
            public static string disconnectedFromDB = "Отсутствует подключение к серверу базы данных...";
        }

        // Назначение: сообщения о старте, или остановке хоста, для передачи ID
        // от 2GIS плагина, к главной моглу.
        public enum TwoGISMessage
        {
            TwoGisWCFHostStartMessage,
            TwoGisWCFHostStopMessage,
            TwoGisWCFHostErrorStart
        }


        // Назначение: сообщения о старте, или остановке хоста, для передачи ID
        // от 2GIS плагина, к главной моглу.
        public struct TwoGISReceivedMessage
        {
            public uint MessageID;
            public TwoGISMessage MessageType;

            public TwoGISReceivedMessage(uint MessageID, TwoGISMessage MessageType)
            {
                this.MessageID = MessageID;
                this.MessageType = MessageType;
            }
        }

        /// <summary>
        /// _login shows the logon dialog only if this handler returns true; a false result logs the
        /// session out. With no handler attached, the dialog is always allowed.
        /// </summary>
        public event SimpleRetTemplate0<bool> OnBeforeUserLogin;
        public event EventHandler OnUserLogined;
        public event EventHandler OnUserLogouted;
        public event EventHandler OnAdminLogining;
        public event EventHandler OnGuestLogining;
        public event EventHandler OnOperatorLogining;
        public event EventHandler OnUserNotLogined;
        /// <summary>
        /// Raised by ExecDBSettingsForm with a null sender and null arguments.
        /// </summary>
        public event EventHandler OnExecDBSettingsForm;
        /// <summary>
        /// CallFormByName asks this handler first. A null result makes it fall back to the built-in
        /// grid forms.
        /// </summary>
        public event FormCreatingFromCodeDelegate FormCreatingFromCode;
        /// <summary>
        /// Raised on every CoordinatesFormat assignment, with the new enum value boxed as the
        /// sender.
        /// </summary>
        public event EventHandler OnCoordinateTypeChanged;

        /// <summary>
        /// Raised only through SendEventThatGetTwoGISMessage.
        /// </summary>
        public event SimpleTemplateDelegate<TwoGISMessage> OnGetTwoGISMessage;

        /// <summary>
        /// Set to -1 by _onLogout, otherwise holds the number returned by the logon dialog. A value
        /// of 2 is passed as true to setReadOnly on every form opened through CallFormByName or
        /// CallFromByType.
        /// </summary>
        public int _state = -1;
        private bool _useMirrorDB;

        private const string _propCategoty = "MainBind";


        public bool UseMirrorDB
        {
            get { return _useMirrorDB; }
            set { _useMirrorDB = value; }
        }

        private Common.Filter.FilterForm _FilterFrm;
        /// <summary>
        /// Created lazily and recreated after disposal, then kept TopMost. The -=/+= pair keeps
        /// exactly one SizeChanged subscription on TheForm across repeated recreations. TheForm
        /// must already be set when this is first read.
        /// </summary>
        public Common.Filter.FilterForm FilterForm
        {
            get
            {
                if (_FilterFrm == null || _FilterFrm.IsDisposed)
                {
                    _FilterFrm = new FilterForm();

                    _FilterFrm.TopMost = true;

                    TheForm.SizeChanged -= new EventHandler(TheForm_SizeChanged);
                    TheForm.SizeChanged += new EventHandler(TheForm_SizeChanged);
                    return _FilterFrm;
                }
                else
                {
                    return _FilterFrm;
                }
            }
        }

        /// <summary>
        /// Hides the filter window while the main form is minimized. Any other size change sets it
        /// visible, so a filter form the user had hidden reappears on the next resize of the main
        /// window.
        /// </summary>
        private void TheForm_SizeChanged(object sender, EventArgs e)
        {
            Form s = sender as Form;

            if (_FilterFrm == null || _FilterFrm.IsDisposed)
                return;

            if (s.WindowState == FormWindowState.Minimized)
            {
                _FilterFrm.Visible = false;
            }
            else
            {
                _FilterFrm.Visible = true;
            }
        }

        /// <summary>
        /// Created only when GlobSet.ISRUNTIME is true, so it is null in a designer-time instance
        /// and every login method would fail there.
        /// </summary>
        public Common.AccessManage.UserManage _userManage;

        private bool _UpdateGridsWhenFormActivated;

        /// <summary>
        /// Toggled between 0 and 1 by MainTimer_Tick to alternate the two activity images.
        /// </summary>
        private int isDataDisk = 0;
        /// <summary>
        /// Copied from the logon dialog after a successful login; logout leaves it unchanged.
        /// </summary>
        public string uid;

        /// <summary>
        /// Set true by _onLogin and false by _onLogout. _logout does nothing but return true while
        /// it is false.
        /// </summary>
        public bool _is_logon = false;

        /// <summary>
        /// The window caption is always FormHeadTitle followed by this suffix.
        /// </summary>
        private string _formHeadPostTitle;
        private string _formHeadTitle;

        private IObleNixUser _currentUser = null;
        private Interfaces.ObleNixUserType _CurrentUserState;

        private string GUID;

        private bool _LoginWithOpt;

        private global::System.Windows.Forms.Form _TheForm = null;
        private IFormsControllerBar _TheFormControler;
        private global::System.Windows.Forms.ToolStripProgressBar _TheProgressBar;
        private global::System.Windows.Forms.ToolStripStatusLabel _TheStatusLabel;
        private global::System.Windows.Forms.ToolStripStatusLabel _TheStateLabel;
        private global::System.Windows.Forms.ToolStripStatusLabel _theNetStateLabel;
        private global::System.Windows.Forms.ToolStripStatusLabel _theServerLabel;
        private global::System.Windows.Forms.StatusStrip _theStatusStrip;
        private global::System.Windows.Forms.SplitContainer _theBottomSplitContainer;
        private global::System.Windows.Forms.MenuStrip _theMainMenu;
        private global::System.Windows.Forms.ToolStripStatusLabel _theImgLabel;
        private Interfaces.IDToolBoxInterface _theDToolBox = null;
        private Interfaces.IExtendedToolBox _theExtToolBox = null;

        private global::System.Windows.Forms.ToolStripPanel _theToolStripPanel;

        private global::System.Windows.Forms.ToolStripStatusLabel _theRowCounterLabel;
        private global::System.Windows.Forms.ToolStripStatusLabel _theClockLabel;
        private global::System.Windows.Forms.ToolStripStatusLabel _theUserLabel;

        /// <summary>
        /// Replaced by a fresh instance on every runtime assignment of TheClockLabel.
        /// </summary>
        private AppClock _appClock;


        /// <summary>
        /// Runtime-only 300 ms timer whose ticks cycle the server label through three images.
        /// </summary>
        private System.Windows.Forms.Timer _ISSerAnimationTimer;

        /// <summary>
        /// Reads permission and visibility values out of menu item Tag strings in both
        /// ParseMenuItemsDown overloads.
        /// </summary>
        public global::Common.Parser.TagParser TagPars;

        private global::System.Windows.Forms.MenuStrip CommonBaseMenu;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_Operations;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_Reports;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_Servis;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_Window;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_Help;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_Linking;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_SubSystem;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_Spravka;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_Sep1;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_About;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_AbonentGroup;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_Abonents;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_RecivedMgs;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_MsgStack;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_SendMsg;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_MsgSettings;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_Horizontal;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_Vretikal;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_Cascad;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_Sep2;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_CloseWnd;
        /// <summary>
        /// One-second timer that blinks _theImgLabel. setProgressBar enables it while progress is
        /// shown and disables it afterwards.
        /// </summary>
        private global::System.Windows.Forms.Timer MainTimer;
        private global::System.ComponentModel.IContainer components;
        private global::System.Windows.Forms.ToolStripMenuItem Itm_CloseAllWnd;


        /// <summary>
        /// InitializeComponent always runs. The database, user-manager and animation-timer parts
        /// run only at runtime, so at design time _userManage, TagPars and _ISSerAnimationTimer
        /// stay null.
        /// </summary>
        public CommonMainFormComponent()
        {
            InitializeComponent();

            if (GlobSet.ISRUNTIME)
            {
                _userManage = new UserManage();
                TagPars = new global::Common.Parser.TagParser();

                _ISSerAnimationTimer = new System.Windows.Forms.Timer(this.components);

                _ISSerAnimationTimer.Tick += new System.EventHandler(this.time_for_Server_Tick);

                _ISSerAnimationTimer.Interval = 300;

                // These handlers read TheForm.InvokeRequired without a null check, so a VDB event
                // raised before TheForm is assigned throws.
                VDB.ConnectedToServer += new EventHandler(VDB_ConnectedToServer);
                VDB.DisconnectedFromServer += new EventHandler(VDB_DisconnectedFromServer);
                VDB.BeginConnectToServer += new EventHandler(VDB_BeginConnectToServer);
            }

            
        }

        /// <summary>
        /// Builds the base menu tree and MainTimer. Only MainTimer receives an event handler here;
        /// the menu items get text and size but no Click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            this.CommonBaseMenu = new global::System.Windows.Forms.MenuStrip();
            this.Itm_Operations = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_Reports = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_Servis = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_Window = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_Horizontal = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_Vretikal = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_Cascad = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_Sep2 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_CloseWnd = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_CloseAllWnd = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_Help = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_Spravka = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_Sep1 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_About = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_Linking = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_AbonentGroup = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_Abonents = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_RecivedMgs = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_MsgStack = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_SendMsg = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_MsgSettings = new global::System.Windows.Forms.ToolStripMenuItem();
            this.Itm_SubSystem = new global::System.Windows.Forms.ToolStripMenuItem();
            this.MainTimer = new global::System.Windows.Forms.Timer(this.components);
            this.CommonBaseMenu.SuspendLayout();
            // 
            // CommonBaseMenu
            // 
            this.CommonBaseMenu.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.Itm_Operations,
            this.Itm_Reports,
            this.Itm_Servis,
            this.Itm_Window,
            this.Itm_Help,
            this.Itm_Linking,
            this.Itm_SubSystem});
            this.CommonBaseMenu.Location = new global::System.Drawing.Point(0, 0);
            this.CommonBaseMenu.Name = "CommonBaseMenu";
            this.CommonBaseMenu.Size = new global::System.Drawing.Size(200, 24);
            this.CommonBaseMenu.TabIndex = 0;
            this.CommonBaseMenu.Text = "menuStrip1";
            // 
            // Itm_Operations
            // 
            this.Itm_Operations.Name = "Itm_Operations";
            this.Itm_Operations.Size = new global::System.Drawing.Size(69, 20);
            this.Itm_Operations.Text = "Операции";
            // 
            // Itm_Reports
            // 
            this.Itm_Reports.Name = "Itm_Reports";
            this.Itm_Reports.Size = new global::System.Drawing.Size(115, 20);
            this.Itm_Reports.Text = "ToolStripMenuItem3";
            // 
            // Itm_Servis
            // 
            this.Itm_Servis.Name = "Itm_Servis";
            this.Itm_Servis.Size = new global::System.Drawing.Size(55, 20);
            this.Itm_Servis.Text = "Сервис";
            // 
            // Itm_Window
            // 
            this.Itm_Window.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.Itm_Horizontal,
            this.Itm_Vretikal,
            this.Itm_Cascad,
            this.Itm_Sep2,
            this.Itm_CloseWnd,
            this.Itm_CloseAllWnd});
            this.Itm_Window.Name = "Itm_Window";
            this.Itm_Window.Size = new global::System.Drawing.Size(45, 20);
            this.Itm_Window.Text = "Окно";
            // 
            // Itm_Horizontal
            // 
            this.Itm_Horizontal.Name = "Itm_Horizontal";
            this.Itm_Horizontal.Size = new global::System.Drawing.Size(162, 22);
            this.Itm_Horizontal.Text = "Горизонтально";
            // 
            // Itm_Vretikal
            // 
            this.Itm_Vretikal.Name = "Itm_Vretikal";
            this.Itm_Vretikal.Size = new global::System.Drawing.Size(162, 22);
            this.Itm_Vretikal.Text = "Вертикально";
            // 
            // Itm_Cascad
            // 
            this.Itm_Cascad.Name = "Itm_Cascad";
            this.Itm_Cascad.Size = new global::System.Drawing.Size(162, 22);
            this.Itm_Cascad.Text = "Каскадом";
            // 
            // Itm_Sep2
            // 
            this.Itm_Sep2.Name = "Itm_Sep2";
            this.Itm_Sep2.Size = new global::System.Drawing.Size(162, 22);
            this.Itm_Sep2.Text = "-";
            // 
            // Itm_CloseWnd
            // 
            this.Itm_CloseWnd.Name = "Itm_CloseWnd";
            this.Itm_CloseWnd.Size = new global::System.Drawing.Size(162, 22);
            this.Itm_CloseWnd.Text = "Закрыть";
            // 
            // Itm_CloseAllWnd
            // 
            this.Itm_CloseAllWnd.Name = "Itm_CloseAllWnd";
            this.Itm_CloseAllWnd.Size = new global::System.Drawing.Size(162, 22);
            this.Itm_CloseAllWnd.Text = "Закрыть все";
            // 
            // Itm_Help
            // 
            this.Itm_Help.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.Itm_Spravka,
            this.Itm_Sep1,
            this.Itm_About});
            this.Itm_Help.Name = "Itm_Help";
            this.Itm_Help.Size = new global::System.Drawing.Size(59, 20);
            this.Itm_Help.Text = "Помощь";
            // 
            // Itm_Spravka
            // 
            this.Itm_Spravka.Name = "Itm_Spravka";
            this.Itm_Spravka.Size = new global::System.Drawing.Size(149, 22);
            this.Itm_Spravka.Text = "Справка";
            // 
            // Itm_Sep1
            // 
            this.Itm_Sep1.Name = "Itm_Sep1";
            this.Itm_Sep1.Size = new global::System.Drawing.Size(149, 22);
            this.Itm_Sep1.Text = "-";
            // 
            // Itm_About
            // 
            this.Itm_About.Name = "Itm_About";
            this.Itm_About.Size = new global::System.Drawing.Size(149, 22);
            this.Itm_About.Text = "О программе";
            // 
            // Itm_Linking
            // 
            this.Itm_Linking.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.Itm_AbonentGroup,
            this.Itm_Abonents,
            this.Itm_RecivedMgs,
            this.Itm_MsgStack,
            this.Itm_SendMsg,
            this.Itm_MsgSettings});
            this.Itm_Linking.Name = "Itm_Linking";
            this.Itm_Linking.Size = new global::System.Drawing.Size(49, 20);
            this.Itm_Linking.Text = "Связь";
            // 
            // Itm_AbonentGroup
            // 
            this.Itm_AbonentGroup.Name = "Itm_AbonentGroup";
            this.Itm_AbonentGroup.Size = new global::System.Drawing.Size(208, 22);
            this.Itm_AbonentGroup.Text = "Группы абонентов...";
            // 
            // Itm_Abonents
            // 
            this.Itm_Abonents.Name = "Itm_Abonents";
            this.Itm_Abonents.Size = new global::System.Drawing.Size(208, 22);
            this.Itm_Abonents.Text = "Абоненты...";
            // 
            // Itm_RecivedMgs
            // 
            this.Itm_RecivedMgs.Name = "Itm_RecivedMgs";
            this.Itm_RecivedMgs.Size = new global::System.Drawing.Size(208, 22);
            this.Itm_RecivedMgs.Text = "Принятые сообщения...";
            // 
            // Itm_MsgStack
            // 
            this.Itm_MsgStack.Name = "Itm_MsgStack";
            this.Itm_MsgStack.Size = new global::System.Drawing.Size(208, 22);
            this.Itm_MsgStack.Text = "Очередь сообщений...";
            // 
            // Itm_SendMsg
            // 
            this.Itm_SendMsg.Name = "Itm_SendMsg";
            this.Itm_SendMsg.Size = new global::System.Drawing.Size(208, 22);
            this.Itm_SendMsg.Text = "Послать сообщение...";
            // 
            // Itm_MsgSettings
            // 
            this.Itm_MsgSettings.Name = "Itm_MsgSettings";
            this.Itm_MsgSettings.Size = new global::System.Drawing.Size(208, 22);
            this.Itm_MsgSettings.Text = "Настройки абонентов...";
            // 
            // Itm_SubSystem
            // 
            this.Itm_SubSystem.Name = "Itm_SubSystem";
            this.Itm_SubSystem.Size = new global::System.Drawing.Size(168, 20);
            this.Itm_SubSystem.Text = "Подсисттема сопровождения";
            // 
            // MainTimer
            // 
            this.MainTimer.Interval = 1000;
            this.MainTimer.Tick += new global::System.EventHandler(this.MainTimer_Tick);
            this.CommonBaseMenu.ResumeLayout(false);
            this.CommonBaseMenu.PerformLayout();
        }

        [Browsable(true)]
        [Category("MainBind")]
        public bool LoginWithOpt
        {
            get { return _LoginWithOpt; }
            set { _LoginWithOpt = value; }
        }

        /// <summary>
        /// Null until IsUseAdvancedDocking is set to true.
        /// </summary>
        public DockPanel TheDockPanel
        {
            get { return _WeiDock; }
        }

        private bool _IsUseAdvancedDocking;
        private DockPanel _WeiDock;

        /// <summary>
        /// Turning this on creates a single DockPanel, fills TheForm with it and brings it to the
        /// front; setting true again reuses the existing panel. Turning it off disposes the panel
        /// and clears the field. TheForm must be set before enabling.
        /// </summary>
        public bool IsUseAdvancedDocking
        {
            get { return _IsUseAdvancedDocking; }
            set 
            {
                _IsUseAdvancedDocking = value;

                if (value)
                {
                    if (_WeiDock == null)
                    {
                        _WeiDock = new DockPanel();

                        TheForm.Controls.Add(_WeiDock);

                        _WeiDock.Dock = DockStyle.Fill;
                        _WeiDock.BringToFront();
                    }
                }
                else
                {
                    if (_WeiDock != null)
                    {
                        _WeiDock.Dispose();
                        _WeiDock = null;
                    }
                }
            }
        }

        /// <summary>
        /// CallFormByName's fallback enumerates this table without a null check. A value matching
        /// the requested name (case-insensitive) replaces the name with the entry's key and selects
        /// the two-grid form.
        /// </summary>
        private Hashtable _HTAliases;
        [Browsable(false)]
        public Hashtable HTAliases
        {
            get { return _HTAliases; }
            set { _HTAliases = value; }
        }

        private Hashtable _HTNamesWithCaption;
        [Browsable(false)]
        public Hashtable HTNamesWithCaption
        {
            get { return _HTNamesWithCaption; }
            set { _HTNamesWithCaption = value; }
        }

        /// <summary>
        /// Returns null until TheClockLabel has been assigned at runtime.
        /// </summary>
        [Browsable(true)]
        public object TheAppClock { get { return _appClock; } }


        private CoordinatesFormatEnum _CoordinateFormat = CoordinatesFormatEnum.Degrees;

        /// <summary>
        /// Выбранный системой формат координат
        /// </summary>
        [Browsable(true)]
        [Category("MainBind")]
        public CoordinatesFormatEnum CoordinatesFormat
        {
            get { return _CoordinateFormat; }
            // Raises OnCoordinateTypeChanged even when the same value is assigned again.
            set
            {
                _CoordinateFormat = value;

                if (OnCoordinateTypeChanged != null)
                    OnCoordinateTypeChanged(value, new EventArgs());
            }
        }

        [Browsable(true)]
        [Category("MainBind")]
        public bool UpdateGridsWhenFormActivated
        {
            get { return _UpdateGridsWhenFormActivated; }
            set { _UpdateGridsWhenFormActivated = value; }
        }

        /// <summary>
        /// Same object as _userManage, exposed through the interface; null at design time.
        /// </summary>
        public IUserManage TheUserManage { get { return _userManage; } }

        private bool _RememberUserOption = true;

        [Browsable(true)]
        [Category("MainBind")]
        public bool RememberUserOption
        {
            get { return _RememberUserOption; }
            set { _RememberUserOption = value; }
        }


        [Browsable(true)]
        [Category("MainBind")]
        public Form TheForm
        {
            get { return _TheForm; }
            // On the first assignment, null to a form while the database is already connected, the
            // field is set early so VDB_ConnectedToServer can use TheForm. That call paints the
            // state label, restores the last user's rights and checks the DB version. Replacing
            // one form with another does not replay this, and assigning the same form is ignored.
            set
            {
                if (value != _TheForm)
                {
                    if (_TheForm == null && value != null)
                    {
                        if (VDB.IsConnectionOK)
                        {
                            _TheForm = value;
                            VDB_ConnectedToServer(this, null);
                        }
                    }

                    _TheForm = value;
                }
            }
        }

        [Browsable(true)]
        public MenuStrip TheMainMenu { get { return _theMainMenu; } set { _theMainMenu = value; } }

        [Browsable(true)]
        [Category("MainBind")]
        public IFormsControllerBar TheFormController
        {
            get { return _TheFormControler; }
            set
            {
                // Each assignment adds both handlers without removing earlier ones. A controller
                // assigned twice therefore runs each handler twice, and a replaced controller
                // keeps its subscriptions.
                _TheFormControler = value;

                if (value != null)
                {
                    _TheFormControler.FormAdded += new SimpleTemplateDelegate<Form>(_TheFormControler_FormAdded);
                    _TheFormControler.FormRemoved += new SimpleTemplateDelegate<Form>(_TheFormControler_FormRemoved);
                }



            }
        }

        /// <summary>
        /// Counts the MDI children other than the removed one that are SimpleForms with at least
        /// one grid. For example, if one other grid form remains, unit is 1 and the MainTools strip
        /// stays visible. If none remain, the strip is hidden, and if the panel collapses to zero
        /// height its MinimumSize is pinned to the old height so the layout keeps its space. The
        /// work runs through Invoke on GlobSet.CMFC's form and is skipped if that form has no
        /// handle yet.
        /// </summary>
        private void _TheFormControler_FormRemoved(Form param)
        {
            GenericDelegate mthr = () =>
            {
                int unit = 0;
                foreach (Form f in TheForm.MdiChildren)
                {
                    if (f != param && f is SimpleForm
                        && (f as SimpleForm).AllMyDataGrids != null
                        &&
                           (f as SimpleForm).AllMyDataGrids.Count > 0
                        )
                        unit++;
                }

                if (unit == 0 && TheToolBox.PanelControl.Controls["MainTools"] != null)
                {
                    int height = TheToolBox.PanelControl.Height;
                    TheToolBox.PanelControl.Controls["MainTools"].Visible = false;
                    if (TheToolBox.PanelControl.Height == 0)
                        TheToolBox.PanelControl.MinimumSize = new Size(0, height);
                }

            };


            if (GlobSet.CMFC.TheForm != null && GlobSet.CMFC.TheForm.IsHandleCreated)
                GlobSet.CMFC.TheForm.Invoke(mthr);
        }



        /// <summary>
        /// Shows the MainTools strip when a SimpleForm with at least one grid is added. Unlike the
        /// removal handler, this one is not marshalled to the form's thread.
        /// </summary>
        private void _TheFormControler_FormAdded(Form param)
        {
            if (param is SimpleForm)
            {
                SimpleForm s = param as SimpleForm;
                if (
                     s.AllMyDataGrids != null 
                     && s.AllMyDataGrids.Count > 0
                     && TheToolBox.PanelControl.Controls["MainTools"] != null
                    )
                {
                    TheToolBox.PanelControl.Controls["MainTools"].Visible = true;
                }
            }
        }

        [Browsable(true)]
        [Category("MainBind")]
        public string FormHeadTitle
        {
            // The caption is rewritten only when the value changes and a form exists. For example,
            // "App" plus " - admin" gives "App - admin"; a null part concatenates as empty.
            get { return _formHeadTitle; }
            set
            {
                if (_formHeadTitle != value)
                {
                    _formHeadTitle = value;
                    if (_TheForm != null)
                        _TheForm.Text = _formHeadTitle + _formHeadPostTitle;
                }
            }
        }

        [Browsable(true)]
        [Category("MainBind")]
        public string FormHeadPostTitle
        {
            get { return _formHeadPostTitle; }
            set
            {
                if (_formHeadPostTitle != value)
                {
                    _formHeadPostTitle = value;
                    if (_TheForm != null)
                        _TheForm.Text = _formHeadTitle + _formHeadPostTitle;
                }
            }
        }

        [Browsable(true)]
        [Category("MainBind")]
        public ToolStripProgressBar TheProgressBar
        {
            get { return _TheProgressBar; }
            set { if (_TheProgressBar != value) _TheProgressBar = value; }
        }

        [Browsable(true)]
        [Category("MainBind")]
        public ToolStripStatusLabel TheStatusLabel
        {
            get { return _TheStatusLabel; }
            set { if (_TheStatusLabel != value) _TheStatusLabel = value; }
        }

        [Browsable(true)]
        [Category("MainBind")]
        public ToolStripStatusLabel TheStateLabel
        {
            get { return _TheStateLabel; }
            set { if (_TheStateLabel != value) _TheStateLabel = value; }
        }

        [Browsable(true)]
        [Category("MainBind")]
        public ToolStripStatusLabel TheNetStateLabel
        {
            get { return _theNetStateLabel; }
            set { if (_theNetStateLabel != value) _theNetStateLabel = value; }
        }

        [Browsable(true)]
        [Category("MainBind")]
        public ToolStripStatusLabel TheServerLabel
        {
            get { return _theServerLabel; }
            set { if (_theServerLabel != value) _theServerLabel = value; }
        }

        [Browsable(true)]
        [Category("MainBind")]
        public ToolStripStatusLabel TheImgLable
        {
            get { return _theImgLabel; }
            set { if (_theImgLabel != value) _theImgLabel = value; }
        }


        [Browsable(true)]
        [Category("MainBind")]
        public IDToolBoxInterface TheDToolBox
        {
            get { return _theDToolBox; }
            set { if (_theDToolBox != value) _theDToolBox = value; }
        }

        [Browsable(true)]
        [Category("MainBind")]
        public IExtendedToolBox TheExtToolBox
        {
            get { return _theExtToolBox; }
            set { if (_theExtToolBox != value) _theExtToolBox = value; }
        }

        [Browsable(true)]
        [Category("MainBind")]
        public ToolStripStatusLabel TheUserLabel
        {
            get { return _theUserLabel; }
            set { if (value != _theUserLabel) _theUserLabel = value; }
        }

        [Browsable(true)]
        [Category("MainBind")]
        public ToolStripPanel TheToolStripPanel
        {
            get { return _theToolStripPanel; }
            set { if (_theToolStripPanel != value) _theToolStripPanel = value; }
        }


        [Browsable(true)]
        [Category("MainBind")]
        public ToolStripStatusLabel TheRowCounterLabel
        {
            get { return _theRowCounterLabel; }
            set { if (_theRowCounterLabel != value) _theRowCounterLabel = value; }
        }

        [Browsable(true)]
        [Category("MainBind")]
        public StatusStrip TheStatusStrip
        {
            get { return _theStatusStrip; }
            set { if (_theStatusStrip != value) _theStatusStrip = value; }
        }

        [Browsable(true)]
        [Category("MainBind")]
        public SplitContainer TheBottomSplitContainer
        {
            get { return _theBottomSplitContainer; }
            set { if (_theBottomSplitContainer != value) _theBottomSplitContainer = value; }
        }


        /// <summary>
        /// Null when no main form is set or no MDI child is active.
        /// </summary>
        public Form MActiveMdiChild { get { return _TheForm != null ? _TheForm.ActiveMdiChild : null; } }


        [Browsable(false)]
        public IObleNixUser CurrentUser
        {
            get { return _currentUser; }
            // Runs only when the user object changes and subscribes to the new user's
            // UserStateChanged; the old user's subscription is not removed. The edit buttons are
            // shown only for a non-null user whose state is neither notLogined nor Guest.
            // Assigning null leaves the buttons as they were, because the toolbox update requires
            // a non-null value.
            set
            {
                if (value != _currentUser)
                {
                    _currentUser = value;
                    bool s = true;
                    if (value == null)
                    {
                        s = false;
                    }
                    else
                    {
                        _currentUser.UserStateChanged += new EventHandler(_CurrentUser_UserStateChanged);
                        if (_currentUser.UserState == ObleNixUserType.notLogined)
                        {
                            s = false;
                        }
                        else
                        {
                            if (_currentUser.UserState != ObleNixUserType.Guest)
                                s = true;
                            else
                                s = false;

                        }


                    }

                    if (value != null && _theDToolBox != null)
                    {
                        _theDToolBox.setVisibleSate("AddRecBtn", s);
                        _theDToolBox.setVisibleSate("EditRecBtn", s);
                        _theDToolBox.setVisibleSate("DelRecBtn", s);
                        _theDToolBox.setVisibleSate("toolStripSeparator2", s);
                    }


                }
            }
        }

        /// <summary>
        /// Recomputes the same visibility rule when the user's state changes. Unlike the setter, a
        /// null current user here hides the add, edit and delete buttons.
        /// </summary>
        private void _CurrentUser_UserStateChanged(object sender, EventArgs e)
        {
            bool s = false;
            if (_currentUser != null)
            {
                if (_currentUser == null)
                {
                    s = false;
                }
                else
                {
                    if (_currentUser.UserState == ObleNixUserType.notLogined)
                    {
                        s = false;
                    }
                    else
                    {
                        if (_currentUser.UserState != ObleNixUserType.Guest)
                            s = true;
                        else
                            s = false;

                    }
                }
            }

            if (_theDToolBox != null)
            {
                _theDToolBox.setVisibleSate("AddRecBtn", s);
                _theDToolBox.setVisibleSate("EditRecBtn", s);
                _theDToolBox.setVisibleSate("DelRecBtn", s);
                _theDToolBox.setVisibleSate("toolStripSeparator2", s);
            }
        }


        [Browsable(true)]
        [Category("MainBindable")]
        public ToolStripStatusLabel TheClockLabel
        {
            get { return _theClockLabel; }
            set
            {
                // Each runtime assignment creates and subscribes a new AppClock and leaves any
                // previous clock as it was. The clock ticks only when a label is supplied.
                _theClockLabel = value;

                if (GlobSet.ISRUNTIME)
                {
                    _appClock = new AppClock();
                    _appClock.OnTimeChanged += new EventHandler(_AppClock_OnTimeChanged);

                    if (value == null)
                    {
                        _appClock.Enabled = false;
                    }
                    else
                    {
                        _appClock.Enabled = true;
                    }
                }

            }
        }

        public void AppExit()
        {
            Application.Exit();
        }

        /// <summary>
        /// Sender and arguments are both null.
        /// </summary>
        public void ExecDBSettingsForm()
        {
            if (OnExecDBSettingsForm != null)
                OnExecDBSettingsForm(null, null);
        }

        /// <summary>
        /// An ordinary public method that must be called explicitly; it re-applies access rights
        /// through the user manager.
        /// </summary>
        public void Finalize()
        {
            _userManage.RefreshAccess();
        }

        /// <summary>
        /// CurentNum is zero-based and shown one-based, so (4, 10) displays "Запись 5 из 10". A
        /// total of 0 clears the label instead of showing "1 of 0".
        /// </summary>
        public void SetRowsCounterBar(Int32 CurentNum, Int32 WholeNum)
        {
            if (_theRowCounterLabel != null)
            {
                if (WholeNum != 0)
                    _theRowCounterLabel.Text = String.Format("Запись {0} из {1}", CurentNum + 1, WholeNum);
                else
                    _theRowCounterLabel.Text = String.Empty;
            }
        }


        /// <summary>
        /// Defaults to bringing the found window to the front.
        /// </summary>
        public bool isWindowsOpenByGrid(string s_caption, out DataGridView grid)
        {
            return isWindowsOpenByGrid(s_caption, out grid, true);
        }
        /// <summary>
        /// Walks the MDI children in order and stops at the first SimpleForm whose AllMyDataGrids
        /// contains s_caption mapped to a DataGridView. A form flagged VirtualMinimized is
        /// unflagged and shown again whether or not focusing is requested. Requires _TheForm to be
        /// set.
        /// </summary>
        public bool isWindowsOpenByGrid(string s_caption, out DataGridView grid, bool FocusIfOpened)
        {
            for (int MdiCountForms = _TheForm.MdiChildren.Length, i = 0; i < MdiCountForms; i++)
            {
                if (_TheForm.MdiChildren[i] is SimpleForm && (_TheForm.MdiChildren[i] as SimpleForm).AllMyDataGrids != null &&
                      (_TheForm.MdiChildren[i] as SimpleForm).AllMyDataGrids.Contains( s_caption))
                {
                    DataGridView LocGrid  = (_TheForm.MdiChildren[i] as SimpleForm).AllMyDataGrids[s_caption] as DataGridView;
                    if (LocGrid != null)
                    {
                        if ((_TheForm.MdiChildren[i] as SimpleForm).VirtualMinimized)
                        {
                            (_TheForm.MdiChildren[i] as SimpleForm).VirtualMinimized = false;
                            (_TheForm.MdiChildren[i] as SimpleForm).Show();
                        }

                        if (FocusIfOpened)
                        {
                            _TheForm.MdiChildren[i].WindowState = FormWindowState.Normal;
                            _TheForm.MdiChildren[i].BringToFront();
                        }
                        
                        grid = LocGrid;
                        return true;
                    }
                }
            }
            grid = null;
            return false;

        }
        /// <summary>
        /// Lookup-only convenience overload; it still focuses the window when one is found.
        /// </summary>
        public bool isWindowsOpenByGrid(string s_caption)
        {
            DataGridView grid;
            return isWindowsOpenByGrid(s_caption, out grid);
        }




        /// <summary>
        /// Alias of TheDToolBox that reads and writes the same field.
        /// </summary>
        public IDToolBoxInterface TheToolBox
        {
            get
            {
                return _theDToolBox;
            }
            set
            {
                if (value != _theDToolBox)
                {
                    _theDToolBox = value;
                }
            }
        }

        /// <summary>
        /// Alternates between two images on each one-second tick, giving a two-frame blink while
        /// progress is shown.
        /// </summary>
        private void MainTimer_Tick(object sender, EventArgs e)
        {
            if (_theImgLabel != null)
            {
                if (isDataDisk == 1)
                {
                    isDataDisk = 0;
                    _theImgLabel.Image = MediaResource.MediaResource.data;
                }
                else
                {
                    isDataDisk = 1;
                    _theImgLabel.Image = MediaResource.MediaResource.data_disk;
                }
            }

        }

        /// <summary>
        /// Cycles the image through Tag 0 to 1, 1 to 2, then 2 back to 0. Tag is compared as a
        /// string, so both the integer 0 and the text "0" match. The label's Tag must be preset to
        /// one of these values: a null Tag throws, and any other value leaves the image unchanged.
        /// </summary>
        private void time_for_Server_Tick(object sender, EventArgs e)
        {
            if (_theServerLabel != null)
            {
                _theServerLabel.Text = "Подключение к службе IAS";
                if (_theServerLabel.Tag.ToString() == "0")
                {
                    _theServerLabel.Image = MediaResource.MediaResource.client_network1;

                    _theServerLabel.Tag = 1;

                }
                else
                    if (_theServerLabel.Tag.ToString() == "1")
                    {
                        _theServerLabel.Image = MediaResource.MediaResource.client_network2;
                        _theServerLabel.Tag = 2;

                    }
                    else
                        if (_theServerLabel.Tag.ToString() == "2")
                        {
                            _theServerLabel.Image = MediaResource.MediaResource.client_network;
                            _theServerLabel.Tag = 0;

                        }
            }
        }

        /// <summary>
        /// The returned form is loaded but not shown, so showing it is the caller's job. The
        /// FormCreatingFromCode handler gets the first chance. If it returns null, the name is
        /// resolved through HTAliases; if no handler is attached at all, a single-grid form is
        /// built directly.
        /// </summary>
        public Form CallFormByName(string name, string c10id)
        {
            if (FormCreatingFromCode != null)
            {
                Form frm = FormCreatingFromCode(name, c10id);
                if (frm != null)
                {
                    // setReadOnly is looked up by name through reflection, so forms without such a
                    // public method simply skip it. It receives true only when _state is 2.
                    MethodInfo m = frm.GetType().GetMethod("setReadOnly");
                    if (m != null)
                    {
                        m.Invoke(frm, new object[] { _state == 2 });
                    }
                    
                    if(frm is SimpleForm)
                    {
                        (frm as SimpleForm).DoLoad(true);
                    }
                    
                  return frm;
                }
                else
                {
                    bool is2Grid = false;

                    // Lowercasing applies only to this fallback. For example, with HTAliases
                    // {"Orders": "OrdersView"} and name "ORDERSVIEW", the name becomes "Orders"
                    // and a DoubleGridForm is built. A name with no alias goes to SimpleGridForm
                    // in lowercase.
                    name = name.ToLower();

                    foreach (DictionaryEntry d in HTAliases)
                    {
                        if (d.Value != null && d.Value.ToString().ToLower() == name)
                        {
                            name = d.Key.ToString();
                            is2Grid = true;
                            break;
                        }
                    }

                    SimpleForm OutFrm = null;

                    if (!is2Grid)
                    {
                        OutFrm = new SimpleGridForm(name);
                    }
                    else
                    {
                        OutFrm = new DoubleGridForm(name);
                    }

                    OutFrm.DoLoad(true);

                    return OutFrm;

                }
            }
            else
            {
                // Without a handler, aliases and setReadOnly are both skipped and the name is used
                // exactly as given.
                SimpleGridForm frm = new SimpleGridForm(name);
                frm.DoLoad(true);
                return frm;
            }
        }

        /// <summary>
        /// Requires a public parameterless constructor, a public setReadOnly method and a
        /// SimpleForm instance. A missing constructor, a missing method or any other type leads to
        /// a null dereference. All failures, including exceptions from the form's own code, are
        /// replaced by one Exception naming the type, and the inner exception is not kept.
        /// </summary>
        public Form CallFromByType(Type __FormType)
        {
            try
            {
                object frm = null;

                ConstructorInfo cridn = __FormType.GetConstructor(Type.EmptyTypes);
                frm = cridn.Invoke(new object[] { });

                MethodInfo m = __FormType.GetMethod("setReadOnly");

                m.Invoke(frm, new object[] { _state == 2 });
                (frm as SimpleForm).DoLoad(true);
                return frm as Form;
            }
            catch
            {
                throw new Exception("Ошибка создания формы типа \"" + __FormType.FullName + "\"");
            }

        }


        /// <summary>
        /// Searches every content of the dock panel that hosts DockContent and returns the first
        /// with exactly the requested type; subclasses do not match.
        /// </summary>
        private Form IsFormByTypeOpenedDock(Type p_fromType, IDockContent DockContent)
        {
            if (DockContent != null && DockContent.DockHandler.DockPanel != null)
            {
                foreach (IDockContent IDC in DockContent.DockHandler.DockPanel.Contents)
                {
                    if (IDC.GetType() == p_fromType)
                    {
                        return IDC.DockHandler.Form;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// With advanced docking, each MDI child that is an IDockContent has its whole dock panel
        /// searched, so one shared panel may be scanned once per child. Without docking, child
        /// types are compared exactly. Returns the first match or null, and needs _TheForm to be
        /// set.
        /// </summary>
        public Form IsFormByTypeOpened(Type p_fromType)
        {
            if (IsUseAdvancedDocking)
            {
                foreach (Form f in _TheForm.MdiChildren)
                {
                    if (f != null)
                    {
                        Form frmOut = IsFormByTypeOpenedDock(p_fromType, f as IDockContent);

                        if (frmOut != null) return frmOut;
                    }
                }
            }
            else
            {
                foreach (Form f in _TheForm.MdiChildren)
                {
                    if (f != null && f.GetType() == p_fromType)
                        return f;
                }

            }
            

            return null;
        }



        /// <summary>
        /// Throws when no main form has been assigned; used before operations that need a window
        /// owner.
        /// </summary>
        private void CheckTheForm()
        {
            if (_TheForm == null)
                throw new WhenFieldIsEmptyException("FormHeadTitle");
        }

        public void showHelp(string text, Point point)
        {
            CheckTheForm();

            // Offsets the popup from the given point, so (100, 200) becomes (140, 220). Point is a
            // struct, so the caller's value is not changed.
            point.X += 40;
            point.Y += 20;

            global::System.Windows.Forms.Help.ShowPopup(this._TheForm, text, point);
        }

        /// <summary>
        /// Установка значений полосы прогресса
        /// </summary>
        /// <param name="state">состояние</param>
        /// <param name="label">метка</param>
        public void setProgressBar(bool state, string label, ProgressBarStyle style)
        {
            // Off the UI thread, the method re-queues itself with BeginInvoke and returns before
            // anything changes. Every update depends on _TheStatusLabel being set; without it the
            // progress bar and timer are left untouched. The style is applied only when showing.
            if (!TheForm.IsDisposed)
            {
                if (TheForm.InvokeRequired)
                {
                    TheForm.BeginInvoke(new SimpleTemplateTripple<bool, string, ProgressBarStyle>(setProgressBar), state, label, style);
                }
                else
                {
                    if (_TheStatusLabel != null)
                    {
                        _TheStatusLabel.Visible = state;
                        _TheStatusLabel.Text = label;

                        if (_theImgLabel != null)
                            _theImgLabel.Visible = state;

                        MainTimer.Enabled = state;

                        if (_TheProgressBar != null)
                        {
                            _TheProgressBar.Enabled = state;
                            _TheProgressBar.Visible = state;
                        }
                        if (state)
                        {
                            if (_TheProgressBar != null)
                                _TheProgressBar.Style = style;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Установка состояния полосы прогресса
        /// </summary>
        /// <param name="position">позиция</param>
        public void setProgressBarPos(int position)
        {
            // Not marshalled, so it must be called on the UI thread. Through the standard progress
            // bar rules, a position outside Minimum to Maximum throws.
            if (_TheProgressBar != null)
                _TheProgressBar.Value = position;
        }

        /// <summary>
        /// Установка диапазона полосы прогресса
        /// </summary>
        /// <param name="min">минимальное значение</param>
        /// <param name="max">максимальное значение</param>
        public void setProgressBarRange(int min, int max)
        {
            // Call this before setProgressBarPos so the positions fall inside the new range.
            if (_TheProgressBar != null)
            {
                _TheProgressBar.Minimum = min;
                _TheProgressBar.Maximum = max;
            }
        }

        /// <summary>
        /// Returns true only after a successful login. Without a database connection, only the user
        /// manager is reset to notLogined; _state, _is_logon and the logout event are left alone.
        /// </summary>
        public bool _login()
        {
            if (VDB.IsConnectionOK)
            {


                bool b_CanShowWindow = true;
                if (OnBeforeUserLogin != null)
                {
                    b_CanShowWindow = OnBeforeUserLogin();
                }

                if (b_CanShowWindow)
                {
                    bool _yes = true;
                    logon_frm _frm = new logon_frm();



                    // When the dialog reports that remembered credentials must be used, it is not
                    // shown and the login counts as accepted.
                    if (_frm.forceRememberMe())
                    {
                        _yes = true;
                    }
                    else
                    {
                        _frm.TopLevel = true;
                        _frm.TopMost = false;
                        _frm.ShowDialog(TheForm);
                        _yes = _frm.DialogResult == DialogResult.OK;
                    }

                    if (_yes)
                    {
                        // Runs before the new user exists, so it re-applies the rights of whatever
                        // user GlobSet.CMFC still holds from an earlier session.
                        _onLogin();
                        // Assigned through the property, so the toolbox buttons are updated and
                        // UserStateChanged is subscribed before UserState is set on the following
                        // lines.
                        CurrentUser = new ObleNixUser();
                        // The state number from the dialog maps to rights: 0 is Administrator, 1
                        // is Operator, and any other value falls through to Guest. The number is
                        // also cast straight to ObleNixUserType, so the enum order has to match
                        // this mapping.
                        _state = _frm.getState();
                        _currentUser.UserState = (ObleNixUserType)_state;

                        _currentUser.Initialize(_frm.getFIO(), _frm.getUid(), _frm.getLogin(), _frm.getOptId(), _frm.getOptName());
                        // Each role method also writes its own role into CurrentUser.UserState,
                        // because CurrentUser is non-null here. A dialog state of 5 is therefore
                        // first cast to UserState and then overwritten with Guest by
                        // _onLoginGuest.
                        switch (_state)
                        {
                            case 0:
                                _onLoginAdministator();
                                _userManage.ActualizeCurrentUserState(ObleNixUserType.Administrator);
                                break;
                            case 1:
                                _onLoginOperator();
                                _userManage.ActualizeCurrentUserState(ObleNixUserType.Operator);
                                break;
                            default:
                                _onLoginGuest();
                                _userManage.ActualizeCurrentUserState(ObleNixUserType.Guest);
                                break;
                        }

                  
                   
                        if (_theUserLabel != null)
                        {
                            _theUserLabel.Text = Convert.ToString(CurrentUser);
                        }

                        uid = _frm.getUid();

                        // Applied again with the user's final state, after the role method may
                        // have rewritten it.
                        _userManage.ActualizeCurrentUserState(_currentUser.UserState);

                        if (OnUserLogined != null)
                            OnUserLogined(this, null);



                        // The clock is synced only when both a clock and its label exist. A null
                        // server time shows an error, but the login still succeeds.
                        if (_appClock != null && _theClockLabel != null)
                        {
                            object frmres = VDB.GetServerDateTime();

                            if (frmres != null)
                            {
                                _appClock.SetDateTime((DateTime) frmres);
                            }
                            else
                            {
                                MsgBox.MsgBox.Show(GlobSet.CMFC.TheForm, "Не удалось синхронизовать программное время с системным временем сервера базы данных!", IMsgBox.MsgBoxType.Error);
                            }
                        }

                        return true;
                    }
                    else
                    {
                        // A cancelled dialog or a veto from OnBeforeUserLogin both end in a full
                        // logout and return false.
                        _onLogout();

                        return false;
                    }
                }
                else
                {
                    _onLogout();
                    return false;
                }
            }
            else
            {
                _userManage.ActualizeCurrentUserState(ObleNixUserType.notLogined);

                return false;
            }
        }

        /// <summary>
        /// Resets _state, rights, the status text and _is_logon, then raises OnUserLogouted with a
        /// null sender. CurrentUser and uid are kept.
        /// </summary>
        public void _onLogout()
        {
            _state = -1;

            _userManage.ActualizeCurrentUserState(ObleNixUserType.notLogined);

            if (_TheStatusLabel != null)
            {
                _TheStatusLabel.Text = "";
            }

            _is_logon = false;

            if (OnUserLogouted != null)
                OnUserLogouted(null, null);
        }

        /// <summary>
        /// The role event is raised before CurrentUser is created or updated, so handlers see the
        /// previous user object. The operator and administrator methods below follow the same
        /// order.
        /// </summary>
        private void _onLoginGuest()
        {
            if (OnGuestLogining != null)
                OnGuestLogining(this, null);

            if (CurrentUser == null)
                CurrentUser = new ObleNixUser();
            else
                CurrentUser.UserState = ObleNixUserType.Guest;
        }

        private void _onLoginOperator()
        {
            if (OnOperatorLogining != null)
                OnOperatorLogining(this, null);

            if (CurrentUser == null)
                CurrentUser = new ObleNixUser();
            else
                CurrentUser.UserState = ObleNixUserType.Operator;
        }

        private void _onLoginAdministator()
        {
            if (OnAdminLogining != null)
                OnAdminLogining(this, null);

            if (CurrentUser == null)
                CurrentUser = new ObleNixUser();
            else
                CurrentUser.UserState = ObleNixUserType.Administrator;
        }

        /// <summary>
        /// Sets the logged-in flag and re-applies the rights of GlobSet.CMFC's current user, if
        /// there is one.
        /// </summary>
        private void _onLogin()
        {
            _is_logon = true;

            if(GlobSet.CMFC.CurrentUser != null)
            {
                _userManage.ActualizeCurrentUserState(GlobSet.CMFC.CurrentUser.UserState);
            }
       }

        /// <summary>
        /// Rights drop to notLogined before the confirmation is shown. If the user answers No,
        /// _onLogin restores the rights from CurrentUser and false is returned. Returns true
        /// straight away when nobody is logged in.
        /// </summary>
        public bool _logout(bool show_msg)
        {
            if (_is_logon)
            {
                _userManage.ActualizeCurrentUserState(ObleNixUserType.notLogined);

                if (show_msg)
                {
                    if (MsgBox.MsgBox.Show(_TheForm,"Вы действительно хотите завершить текущий сеанс?", IMsgBox.MsgBoxType.Warning, IMsgBox.MsgBoxBtns.YesNo) == IMsgBox.MsgBoxResult.Yes)
                    {
                        _userManage.ActualizeCurrentUserState(ObleNixUserType.notLogined);

                        _onLogout();
                        return true;
                    }
                    else
                    {
                        _onLogin();
                        return false;
                    }
                }
                else
                {
                    _userManage.ActualizeCurrentUserState(ObleNixUserType.notLogined);
                    _onLogout();
                    return true;
                }
            }
            else
                return true;
        }

        /// <summary>
        /// MdiChildren yields an array, so closing children during the loop is allowed; a child may
        /// still cancel its own Close. The stored remember-me choice is cleared before _login runs
        /// synchronously on the form's thread, and its result is returned.
        /// </summary>
        public bool CloseCurrentSession(bool showMessage)
        {
            if (_logout(showMessage))
            {
                foreach (Form fm in TheForm.MdiChildren)
                    fm.Close();

                logon_frm.saveRememberMe(false, false);

                return (bool)TheForm.Invoke(new SimpleDelegateBoolRet(_login));
            }

            return false;
        }



        /// <summary>
        /// Switches the toolbox on only when both the main form and the toolbox are set.
        /// </summary>
        public void upDateToolBar()
        {
            if (_TheForm != null && _theDToolBox != null)
            {
                _theDToolBox.SwitchState(true);
            }
        }

        /// <summary>
        /// Hides every item first. Only menu items and separators are then registered with the user
        /// manager, using rights parsed from the Tag under key "V", and the walk recurses into
        /// their drop-downs. Other item types stay hidden and unregistered. A null Tag is treated
        /// as an empty string.
        /// </summary>
        public void ParseMenuItemsDown(ToolStripItemCollection sic)
        {
            int l = sic.Count;
            int i = 0;
            while (i < l)
            {
                ToolStripItem m = sic[i];
                i++;

                m.Visible = false;

                if (m is ToolStripMenuItem || m is ToolStripSeparator)
                {
                    if (m.Tag == null)
                        m.Tag = string.Empty;

                    _userManage.AddItemForControl(m, (UserRightStruct)TagPars.Parse("V", m.Tag.ToString()));

                    if (m != null && m is ToolStripMenuItem && (m as ToolStripMenuItem).DropDownItems != null)
                        ParseMenuItemsDown((m as ToolStripMenuItem).DropDownItems);
                }
            }
        }

        /// <summary>
        /// Returns without touching anything if the parser cannot handle TagName. Visibility
        /// changes only when the parsed result is a bool; any other result leaves the item as it
        /// was. Nothing is registered with the user manager.
        /// </summary>
        public void ParseMenuItemsDown(ToolStripItemCollection sic, string TagName)
        {
            if (!TagPars.CanParse(TagName))
                return;

            int l = sic.Count;
            int i = 0;
            while (i < l)
            {
                ToolStripItem m = sic[i];
                i++;

                

                if (m is ToolStripMenuItem || m is ToolStripSeparator)
                {
                    if (m.Tag == null)
                        m.Tag = string.Empty;

                    object obj = TagPars.Parse(TagName, m.Tag.ToString());

                    if (obj != null && obj is bool)
                        m.Visible = (bool)obj;

                    if (m != null && m is ToolStripMenuItem && (m as ToolStripMenuItem).DropDownItems != null)
                        ParseMenuItemsDown((m as ToolStripMenuItem).DropDownItems, TagName);
                }
            }
       }

        public void SendEventThatGetTwoGISMessage(TwoGISMessage MessageType)
        {
            if (OnGetTwoGISMessage != null)
            {
                OnGetTwoGISMessage(MessageType);
            }
        }

        #region Tik-Tak - Время, и новый день

        /// <summary>
        /// Shows the clock's time in 24-hour format, then the date with a two-digit year.
        /// </summary>
        void _AppClock_OnTimeChanged(object sender, EventArgs e)
        {
            if (_theClockLabel != null)
            {
                _theClockLabel.Text = _appClock.NowDateTime.ToString("HH:mm:ss dd.MM.yy");
            }
        }


        #endregion

        /// <summary>
        /// Off the UI thread, it re-posts itself with two null arguments, then shows the connecting
        /// text with a yellow icon.
        /// </summary>
        public void VDB_BeginConnectToServer(object sender, EventArgs e)
        {
            if (TheForm.InvokeRequired)
            {
                TheForm.BeginInvoke(new EventHandler(VDB_BeginConnectToServer), new object[2]);
            }
            else
            {
                if (_TheStateLabel != null)
                {
                    _TheStateLabel.Text = Vacab.DBconnecting;
                    _TheStateLabel.Image = MediaResource.MediaResource.state_yellow;
                }
            }
        }

        /// <summary>
        /// Clears the text, moves the disconnected message into the tooltip and shows a red icon.
        /// </summary>
        public void VDB_DisconnectedFromServer(object sender, EventArgs e)
        {
            if (TheForm.InvokeRequired)
            {
                TheForm.BeginInvoke(new EventHandler(VDB_DisconnectedFromServer), new object[2]);
            }
            else
            {
                if (_TheStateLabel != null)
                {
                    _TheStateLabel.Text = string.Empty;
                    _TheStateLabel.ToolTipText = Vacab.disconnectedFromDB;
                    _TheStateLabel.Image = MediaResource.MediaResource.state_red;
                }
            }
        }

        /// <summary>
        /// Shows a green icon, restores the rights of the last logged-in user, and runs the DB
        /// version check. This happens on every connect, including reconnects and the first TheForm
        /// assignment.
        /// </summary>
        public void VDB_ConnectedToServer(object sender, EventArgs e)
        {
            if (TheForm.InvokeRequired)
            {
                TheForm.BeginInvoke(new EventHandler(VDB_ConnectedToServer), new object[2]);
            }
            else
            {
                if (_TheStateLabel != null)
                {
                    _TheStateLabel.ToolTipText = Vacab.connectedToDB;
                    _TheStateLabel.Text = string.Empty;
                    _TheStateLabel.Image = MediaResource.MediaResource.state_green;
                }

                if (TheUserManage != null && TheUserManage.LastUser != ObleNixUserType.notLogined)
                {
                    TheUserManage.ActualizeCurrentUserState(TheUserManage.LastUser);
                }

                UpdateSystemTables.CheckDBVersion();
            }
        }

    }
}
