/*
 * Builds the program's main MDI window and drives its lifetime. The constructor sets global paths,
 * creates the shared CommonMainFormComponent and hands it every menu, toolbar and status control,
 * then opens the ini, database and plugins. OnShown logs the user in, asks for the workstation
 * affiliation if none is stored, and checks for updates; OnFormClosed unloads plugins and the
 * database in reverse order. Form menu items go through CallFormByName, which calls back into
 * CreateFormByAlias via FormCreatingFromCode; other items open dialogs or database tools directly.
 * The form also acts as the IBaseSystemEvents source whose lifecycle events plugins subscribe to.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Common;
using Common.Forms;
using Common.MyXML;
using Common.Plugin;
using Common.Reporting;
using Common.Settings;
using DataBaseSQLite;
using Interfaces.Events;
using Interfaces.Plugin;
using ObleNix.Controls.Settings;
using ObleNix.Download;
using ObleNix.Forms.User;
using ObleNix.Forms.User.Error_Search;
using Sets;

namespace ObleNix
{
    /// <summary>
    /// Главное окно программы: MDI-контейнер для форм, меню всех экранов, панель инструментов и
    /// строка состояния, связанные с общей частью через CommonMainFormComponent.
    /// </summary>
    public partial class main_frm : Form, IBaseSystemEvents
    {
        /// <summary>
        /// Общая часть главного окна (пользователь, права, панель инструментов, состояние базы).
        /// </summary>
        private CommonMainFormComponent cmfc;

        /// <summary>
        /// Проверка обновлений идет асинхронно, поэтому объект живет вместе с окном.
        /// </summary>
        private readonly Updater updater = new Updater();

        public main_frm(string startupPath)
        {
            // AppPath включает ISRUNTIME, поэтому задается до создания общей части.
            GlobSet.AppPath = startupPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? startupPath : startupPath + Path.DirectorySeparatorChar;
            // The separator added above lets later code append names directly, as in AppPath +
            // "Plugins"; a start path of C:\App becomes C:\App\, while C:\App\ is kept as is.
            GlobSet.SystemID = "ObleNix";
            // Registers this form as the system event source before any of its events is raised.
            GlobSet.SetSystemEvents = this;
            // Raised before the controls exist; the matching Created event is raised only at the
            // end, after plugins are initialised.
            WorkOut_OnBaseFormCreating(this);
            // The same component is published to GlobSet, VDB and both grid-form types before any
            // of them is initialised.
            cmfc = new CommonMainFormComponent();
            GlobSet.CMFC = cmfc;
            VDB.CMFC = cmfc;
            SimpleGridForm.InitInstance(cmfc);
            DoubleGridForm.InitInstance(cmfc);

            // Creates the controls, so every cmfc assignment below must follow this call.
            InitializeComponent();
            IsMdiContainer = true;
            cmfc.TheForm = this;
            cmfc.TheMainMenu = mainMenu;
            cmfc.TheToolBox = dToolBox;
            // Both toolbox slots receive the same dToolBox instance; extendedToolBox goes into its
            // own slot.
            cmfc.TheDToolBox = dToolBox;
            cmfc.TheFormController = formsControllerBar;
            cmfc.TheExtToolBox = extendedToolBox;
            cmfc.TheStatusStrip = statusStrip;
            cmfc.TheStatusLabel = statusLabel;
            cmfc.TheProgressBar = progressBar;
            cmfc.TheImgLable = imgLabel;
            cmfc.TheStateLabel = stateLabel;
            serverLabel.Tag = 0;
            cmfc.TheServerLabel = serverLabel;
            cmfc.TheUserLabel = userLabel;
            cmfc.TheRowCounterLabel = rowCounterLabel;
            cmfc.TheClockLabel = clockLabel;
            cmfc.FormHeadTitle = Text;
            // Subscribed before any form can be requested, so CallFormByName can always reach
            // CreateFormByAlias.
            cmfc.FormCreatingFromCode += CreateFormByAlias;
            // Walks the whole menu tree built in InitializeComponent, including the Tag strings
            // that carry rights, so it has to run after the menu is complete.
            cmfc.ParseMenuItemsDown(mainMenu.Items);

            // Order matters: the ini must be loaded before ConnectionString reads it and VDB opens
            // the database.
            MyIni.InitInstance();
            XMLTableParser.GetInstance();
            VDB.InitInstance(ConnectionString());
            // Подключаемые модули - из папки Plugins рядом с программой, их настройки - в ini.xml.
            PluginManager.InitPluginManager(GlobSet.AppPath + "Plugins", XMLService.GetXML("ini"), PluginContext.Client);
            // Raised once plugins are initialised, so their handlers can see the finished window.
            WorkOut_OnBaseFormCreated(this);
        }

        /// <summary>
        /// Строка подключения из ini.xml (app/ConStr); путь к базе может начинаться с ${basedir}.
        /// Потоки программы (заполнение гридов, импорт) работают с базой каждый своим
        /// подключением, поэтому занятую другим подключением базу ждут TimeOut секунд.
        /// </summary>
        private static string ConnectionString()
        {
            // Missing keys fall back to TimeOut 5 and uselp 1.
            var ini = new XMLIniFile("ini");
            int timeOut = ini.readInteger("app", "ConStr", "TimeOut", 5);
            // The same timeout is given in seconds to GetConnString and in milliseconds to
            // BusyTimeout; with the default 5, the string ends in ;BusyTimeout=5000.
            return VDB.GetConnString(
                VDB.ResolveSpecialfolderPath(ini.readString("app", "ConStr", "DataSource")),
                ini.readString("app", "ConStr", "InitialCatalog"),
                ini.readString("app", "ConStr", "FailoverPartner"),
                timeOut,
                ini.readString("app", "ConStr", "login"),
                ini.readString("app", "ConStr", "pass"),
                ini.readInteger("app", "ConStr", "uselp", 1))
                + ";BusyTimeout=" + timeOut * 1000;
        }

        /// <summary>
        /// После показа окна: вход пользователя, при первом запуске - выбор принадлежности АРМа,
        /// затем проверка обновлений.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // A failed or cancelled login closes the window at once; none of the steps below run.
            if (!cmfc._login())
            {
                Close();
                return;
            }
            // Дампер читает связи таблиц базы (копирование и вставка строк грида, выгрузка).
            Common.Dumper.Dumper2.InitDumpAsync(this);
            // При первом запуске (в ini нет настроек модулей) менеджер модулей показывает свое окно.
            WorkOut_BeforeOnSystemLoaded();
            // Automatic plugins start only after BeforeOnSystemLoaded has been raised.
            PluginManager.StartAutomaticPlugins();
            // A null or empty stored affiliation opens the chooser before OnSystemLoaded is
            // raised.
            SystemSet.Prinad = AviaIni.Prinad;
            if (string.IsNullOrEmpty(SystemSet.Prinad))
                ChooseAffiliation();
            // Настройки (текущий год, субъект) читаются при первом обращении.
            var settings = SystemSet.SettingsDataSource;
            // Raised last, once login, plugins, affiliation and settings are all in place.
            WorkOut_OnSystemLoaded();
            // The startup check omits the second argument that the menu command passes as true.
            updater.CheckUpdate(this);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Plugins receive OnSystemUnloaded before they are destroyed and the manager is
            // deinitialised.
            WorkOut_OnSystemUnloaded();
            PluginManager.DestroyAllPlugins();
            PluginManager.DeinitPluginManager();
            // Подключения к базе закрываются, пока окно есть: финализатор незакрытого подключения
            // сообщил бы об отключении уже уничтоженному окну.
            VDB.ClearInstance();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Окно принадлежности АРМа; выбор сохраняется в ini (AviaIni.Prinad).
        /// </summary>
        private void ChooseAffiliation()
        {
            // Cancelling the dialog leaves the stored affiliation unchanged.
            using (var frm = new InitA_frm())
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                    AviaIni.Prinad = frm.RezultPrinad;
            }
        }

        /// <summary>
        /// Создает форму программы по псевдониму таблицы (CMFC.CallFormByName); null - общий грид.
        /// </summary>
        private Form CreateFormByAlias(string aliase, string c10id)
        {
            // Each alias maps to a dedicated form class or to the generic SellaBex_GridForm, which
            // receives the alias itself.
            switch (aliase)
            {
                case "avia_1": return new Avia_1();
                case "avia_2_1": return new Avia_2_1();
                case "avia_2_2": return new Avia_2_2();
                case "avia_3": return new Avia_3();
                case "avia_4": return new Avia_4();
                case "avia_5_2016": return new SellaBex_GridForm<avia_5_2016>(aliase);
                case "avia_6": return new Avia_6();
                case "avia_7": return new Avia_7();
                case "avia_8": return new Avia_8();
                case "avia_13": return new Avia13Form();
                case "avia_14": return new Avia_14();
                case "avia_15": return new Avia_15();
                case "table_1": return new table_1();
                case "table_2": return new table_2();
                case "table_3": return new table_3();
                case "table_4": return new table_4();
                case "table_5": return new table_5();
                case "table_6": return new table_6();
                case "table_7": return new table_7();
                case "table_8": return new table_8();
                case "table_9": return new table_9();
                case "table_10": return new table_10();
                case "table_7_2012": return new SellaBex_GridForm<table_7_2012_Add>(aliase);
                case "table_9_2013": return new SellaBex_GridForm<table_9_2013_Add>(aliase);
                case "table_9_2018": return new SellaBex_GridForm<table_9_2018_Add>(aliase);
                case "table_11_12_2012": return new SellaBex_GridForm<table_11_2012_Add>(aliase);
                case "table_11_2013": return new SellaBex_GridForm<table_11_2013_Add>(aliase);
                case "table_13_2012": return new SellaBex_GridForm<table_13_2012_Add>(aliase);
                case "table_14_2012": return new SellaBex_GridForm<table_14_2012_Add>(aliase);
                case "table_15_2012": return new SellaBex_GridForm<table_15_2012_Add>(aliase);
                case "table_21_2012": return new SellaBex_GridForm<table_21_2012_Add>(aliase);
                case "table_21_2013": return new SellaBex_GridForm<table_21_2013_Add>(aliase);
                case "table_22_2012": return new SellaBex_GridForm<table_22_2012_Add>(aliase);
                case "table_23_2013": return new SellaBex_GridForm<table_23_2013_Add>(aliase);
                case "table_26_2012": return new SellaBex_GridForm<table_26_2012_Add>(aliase);
                case "table_28_1": return new table_28_1();
                case "KeyYearIndicators": return new KeyYearIndicators();
                case "AviationWork": return new SellaBex_GridForm<AviationWork>(aliase);
                case "CharterFlight": return new SellaBex_GridForm<CharterFlight>(aliase);
                case "ErrorSearch": return new ErrorSearch();
            }
            // An alias not listed above gives null, which tells the caller to show the common
            // grid.
            return null;
        }

        /// <summary>
        /// Пункт меню с псевдонимом в Tag открывает форму этого псевдонима.
        /// </summary>
        private void OpenForm_Click(object sender, EventArgs e)
        {
            // The item's Name is the alias: the item named avia_3 calls CreateFormByAlias with
            // "avia_3" and gets an Avia_3. The second argument is null.
            var item = (ToolStripMenuItem)sender;
            cmfc.CallFormByName(item.Name, null);
        }

        private void Import_Click(object sender, EventArgs e)
        {
            // Opened as a non-modal MDI child, so several import windows can be open at the same
            // time.
            new Import_SellaBex { MdiParent = this }.Show();
        }

        private void Reports_Click(object sender, EventArgs e)
        {
            // DoConstract must run before DoLoad.
            var frm = new ReportsFrm();
            frm.DoConstract();
            frm.DoLoad(true);
        }

        private void Settings_Click(object sender, EventArgs e)
        {
            using (var frm = new SettingsForm(SystemSet.SettingsDataSource))
            {
                // The common-settings tab has to be added before the dialog is shown.
                frm.Settings.AddTab("Общие настройки", new MACommonSets());
                frm.ShowDialog(this);
            }
        }

        private void Affiliation_Click(object sender, EventArgs e)
        {
            ChooseAffiliation();
        }

        private void Users_Click(object sender, EventArgs e)
        {
            using (var frm = new users_frm())
                frm.ShowDialog(this);
        }

        private void Journal_Click(object sender, EventArgs e)
        {
            var frm = new Common.Logging.RecDiffLog.RecDiffForm();
            frm.DoLoad(true);
        }

        private void Update_Click(object sender, EventArgs e)
        {
            // Passing true marks this as the check started from the menu.
            updater.CheckUpdate(this, true);
        }

        private void Exit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Logout_Click(object sender, EventArgs e)
        {
            // Closes the current session rather than the window; the application keeps running.
            cmfc.CloseCurrentSession(true);
        }

        private void ReportEditor_Click(object sender, EventArgs e)
        {
            using (var frm = new ReportEditor())
                frm.ShowDialog(this);
        }

        private void ReportSetEditor_Click(object sender, EventArgs e)
        {
            using (var frm = new ReportSetEditor())
                frm.ShowDialog(this);
        }

        private void Plugins_Click(object sender, EventArgs e)
        {
            PluginManager.ShowPluginManagerForm(this, "");
        }

        private void Backup_Click(object sender, EventArgs e)
        {
            // These database tools are called directly, with no confirmation prompt here.
            DB_Tools.BackUpDB();
        }

        private void Restore_Click(object sender, EventArgs e)
        {
            DB_Tools.RestoreDB();
        }

        private void Clean_Click(object sender, EventArgs e)
        {
            DB_Tools.CleanDB();
        }

        private void CopyDb_Click(object sender, EventArgs e)
        {
            DB_Tools.CopyDB();
        }

        private void UpdateMaker_Click(object sender, EventArgs e)
        {
            using (var frm = new Common.Versions.UpdateMakerForm())
                frm.ShowDialog(this);
        }

        private void Cascade_Click(object sender, EventArgs e)
        {
            LayoutMdi(MdiLayout.Cascade);
        }

        private void TileHorizontal_Click(object sender, EventArgs e)
        {
            LayoutMdi(MdiLayout.TileHorizontal);
        }

        private void TileVertical_Click(object sender, EventArgs e)
        {
            LayoutMdi(MdiLayout.TileVertical);
        }

        private void CloseAll_Click(object sender, EventArgs e)
        {
            // MdiChildren returns an array, so closing forms inside the loop does not change what
            // is being iterated.
            foreach (Form frm in MdiChildren)
                frm.Close();
        }

        #region IBaseSystemEvents: события программы для подключаемых модулей (GlobSet.SetSystemEvents)

        public event SystemEventDelegate OnSystemLoaded;
        public event SystemEventDelegate BeforeOnSystemLoaded;
        public event SimpleBaseFormDelegate OnBaseFormCreating;
        public event SimpleBaseFormDelegate OnBaseFormCreated;
        public event SystemEventDelegate OnSystemUnloaded;

        /// <summary>
        /// Each WorkOut method raises its event only when at least one handler is attached.
        /// </summary>
        public void WorkOut_OnSystemLoaded()
        {
            if (OnSystemLoaded != null)
                OnSystemLoaded();
        }

        public void WorkOut_BeforeOnSystemLoaded()
        {
            if (BeforeOnSystemLoaded != null)
                BeforeOnSystemLoaded();
        }

        public void WorkOut_OnBaseFormCreating(Form argFrm)
        {
            if (OnBaseFormCreating != null)
                OnBaseFormCreating(argFrm);
        }

        public void WorkOut_OnBaseFormCreated(Form argFrm)
        {
            if (OnBaseFormCreated != null)
                OnBaseFormCreated(argFrm);
        }

        public void WorkOut_OnSystemUnloaded()
        {
            if (OnSystemUnloaded != null)
                OnSystemUnloaded();
        }

        #endregion
    }
}
