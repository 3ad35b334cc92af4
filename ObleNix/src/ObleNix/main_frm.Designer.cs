namespace ObleNix
{
    partial class main_frm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MenuStrip mainMenu;
        private System.Windows.Forms.ToolStripMenuItem fileMenu;
        private System.Windows.Forms.ToolStripMenuItem dataMenu;
        private System.Windows.Forms.ToolStripMenuItem aviaMenu;
        private System.Windows.Forms.ToolStripMenuItem tablesMenu;
        private System.Windows.Forms.ToolStripMenuItem otherMenu;
        private System.Windows.Forms.ToolStripMenuItem reportsMenu;
        private System.Windows.Forms.ToolStripMenuItem serviceMenu;
        private System.Windows.Forms.ToolStripMenuItem windowMenu;
        private Common.ToolBox.DToolBox dToolBox;
        private Common.ToolBox.ExtendedToolBox extendedToolBox;
        private Common.CustomControls.FormsControllerBar formsControllerBar;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.ToolStripProgressBar progressBar;
        private System.Windows.Forms.ToolStripStatusLabel imgLabel;
        private System.Windows.Forms.ToolStripStatusLabel stateLabel;
        private System.Windows.Forms.ToolStripStatusLabel serverLabel;
        private System.Windows.Forms.ToolStripStatusLabel userLabel;
        private System.Windows.Forms.ToolStripStatusLabel rowCounterLabel;
        private System.Windows.Forms.ToolStripStatusLabel clockLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                updater.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Пункт меню; Tag задает права ({V(a;o;g)}: администратор, оператор, гость), Name - псевдоним формы.
        /// </summary>
        private static System.Windows.Forms.ToolStripMenuItem Item(string text, string name, string tag, System.EventHandler click)
        {
            var item = new System.Windows.Forms.ToolStripMenuItem(text) { Name = name, Tag = tag };
            if (click != null)
                item.Click += click;
            return item;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(main_frm));
            this.components = new System.ComponentModel.Container();
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.fileMenu = Item("Файл", "fileMenu", "{V(a;o;g;n)}", null);
            this.dataMenu = Item("Данные", "dataMenu", "{V(a;o;g)}", null);
            this.aviaMenu = Item("Авиационные формы", "aviaMenu", "{V(a;o;g)}", null);
            this.tablesMenu = Item("Таблицы годового отчета", "tablesMenu", "{V(a;o;g)}", null);
            this.otherMenu = Item("Прочие сведения", "otherMenu", "{V(a;o;g)}", null);
            this.reportsMenu = Item("Отчеты", "reportsMenu", "{V(a;o;g)}", null);
            this.serviceMenu = Item("Сервис", "serviceMenu", "{V(a;o;g;n)}", null);
            this.windowMenu = Item("Окно", "windowMenu", "{V(a;o;g)}", null);
            this.dToolBox = new Common.ToolBox.DToolBox();
            this.extendedToolBox = new Common.ToolBox.ExtendedToolBox();
            this.formsControllerBar = new Common.CustomControls.FormsControllerBar();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.progressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.imgLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.stateLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.serverLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.userLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.rowCounterLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.clockLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.mainMenu.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.fileMenu.DropDownItems.Add(Item("Импорт из МФО \"Авиа\"", "importMenu", "{V(a;o)}", this.Import_Click));
            this.fileMenu.DropDownItems.Add(Item("Сменить пользователя", "logoutMenu", "{V(a;o;g;n)}", this.Logout_Click));
            this.fileMenu.DropDownItems.Add(new System.Windows.Forms.ToolStripSeparator() { Tag = "{V(a;o)}" });
            this.fileMenu.DropDownItems.Add(Item("Выход", "exitMenu", "{V(a;o;g;n)}", this.Exit_Click));
            this.dataMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.aviaMenu, this.tablesMenu, this.otherMenu });
            aviaMenu.DropDownItems.Add(Item("Форма 1-авиа", "avia_1", "{V(a;o;g)}", OpenForm_Click));
            aviaMenu.DropDownItems.Add(Item("Форма 2-1-авиа", "avia_2_1", "{V(a;o;g)}", OpenForm_Click));
            aviaMenu.DropDownItems.Add(Item("Форма 2-2-авиа", "avia_2_2", "{V(a;o;g)}", OpenForm_Click));
            aviaMenu.DropDownItems.Add(Item("Форма 3-авиа", "avia_3", "{V(a;o;g)}", OpenForm_Click));
            aviaMenu.DropDownItems.Add(Item("Форма 4-авиа", "avia_4", "{V(a;o;g)}", OpenForm_Click));
            aviaMenu.DropDownItems.Add(Item("Форма 5-авиа", "avia_5_2016", "{V(a;o;g)}", OpenForm_Click));
            aviaMenu.DropDownItems.Add(Item("Форма 6-авиа", "avia_6", "{V(a;o;g)}", OpenForm_Click));
            aviaMenu.DropDownItems.Add(Item("Форма 7-авиа", "avia_7", "{V(a;o;g)}", OpenForm_Click));
            aviaMenu.DropDownItems.Add(Item("Форма 8-авиа", "avia_8", "{V(a;o;g)}", OpenForm_Click));
            aviaMenu.DropDownItems.Add(Item("Форма 13-авиа", "avia_13", "{V(a;o;g)}", OpenForm_Click));
            aviaMenu.DropDownItems.Add(Item("Форма 14-авиа", "avia_14", "{V(a;o;g)}", OpenForm_Click));
            aviaMenu.DropDownItems.Add(Item("Форма 15-авиа", "avia_15", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 1: Структура личного состава", "table_1", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 2: Подготовка и повышение квалификации кадров", "table_3", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 3: Сведения о работниках учреждения", "table_2", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 4: Показатели пожароопасного сезона", "table_4", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 7: Работа авиационных патрульных групп", "table_7_2012", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 9: Выполнение кратностей авиапатрулирования", "table_5", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 9 (2013): Начало авиапатрулирования", "table_9_2013", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 9 (2018): Планируемые ВС", "table_9_2018", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 11: Работа ПДПС и ЛПС", "table_6", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 11 (2012): Отказы парашютов", "table_11_12_2012", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 11 (2013): Беспилотные летательные аппараты", "table_11_2013", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 13: Сведения о парашютах", "table_13_2012", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 14: Взаимопомощь организаций", "table_14_2012", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 15: Маневрирование силами и средствами", "table_15_2012", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 19: Договоры на охрану лесов других ведомств", "table_7", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 20: Применение пожарно-технических средств", "table_8", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 21: Обслуживание средств связи", "table_21_2012", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 21 (2013): Программные решения", "table_21_2013", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 22: Использование информационных технологий", "table_9", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 22 (2012): Средства связи", "table_22_2012", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 23 (2013): Новые средства тушения", "table_23_2013", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 24: Тушение пожаров с воздуха", "table_10", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 26: Парашютные (десантные) происшествия", "table_26_2012", "{V(a;o;g)}", OpenForm_Click));
            tablesMenu.DropDownItems.Add(Item("Таблица 28.1: Работа ПДПС и ЛПС в наземной зоне", "table_28_1", "{V(a;o;g)}", OpenForm_Click));
            otherMenu.DropDownItems.Add(Item("Основные показатели года", "KeyYearIndicators", "{V(a;o;g)}", OpenForm_Click));
            otherMenu.DropDownItems.Add(Item("Авиационные работы", "AviationWork", "{V(a;o;g)}", OpenForm_Click));
            otherMenu.DropDownItems.Add(Item("Чартерные рейсы", "CharterFlight", "{V(a;o;g)}", OpenForm_Click));
            this.reportsMenu.DropDownItems.Add(Item("Отчеты", "reportsFrmMenu", "{V(a;o;g)}", this.Reports_Click));
            this.reportsMenu.DropDownItems.Add(Item("Проверка данных на несоответствие", "ErrorSearch", "{V(a;o;g)}", this.OpenForm_Click));
            this.reportsMenu.DropDownItems.Add(Item("Редактор отчетов", "reportEditorMenu", "{V(a)}", this.ReportEditor_Click));
            this.reportsMenu.DropDownItems.Add(Item("Наборы отчетов", "reportSetEditorMenu", "{V(a)}", this.ReportSetEditor_Click));
            this.serviceMenu.DropDownItems.Add(Item("Настройки", "settingsMenu", "{V(a)}", this.Settings_Click));
            this.serviceMenu.DropDownItems.Add(Item("Принадлежность АРМа", "affiliationMenu", "{V(a)}", this.Affiliation_Click));
            this.serviceMenu.DropDownItems.Add(Item("Пользователи", "usersMenu", "{V(a)}", this.Users_Click));
            this.serviceMenu.DropDownItems.Add(Item("Журнал изменений", "journalMenu", "{V(a)}", this.Journal_Click));
            this.serviceMenu.DropDownItems.Add(Item("Подключаемые модули", "pluginsMenu", "{V(a)}", this.Plugins_Click));
            var dbMenu = Item("База данных", "dbMenu", "{V(a)}", null);
            dbMenu.DropDownItems.Add(Item("Резервная копия", "backupMenu", "{V(a)}", this.Backup_Click));
            dbMenu.DropDownItems.Add(Item("Восстановление из резервной копии", "restoreMenu", "{V(a)}", this.Restore_Click));
            dbMenu.DropDownItems.Add(Item("Очистка", "cleanMenu", "{V(a)}", this.Clean_Click));
            dbMenu.DropDownItems.Add(Item("Копия базы данных", "copyDbMenu", "{V(a)}", this.CopyDb_Click));
            this.serviceMenu.DropDownItems.Add(dbMenu);
            this.serviceMenu.DropDownItems.Add(Item("Сборка пакета обновления", "updateMakerMenu", "{V(a)}", this.UpdateMaker_Click));
            this.serviceMenu.DropDownItems.Add(Item("Проверить обновления", "updateMenu", "{V(a;o;g;n)}", this.Update_Click));
            this.windowMenu.DropDownItems.Add(Item("Каскадом", "cascadeMenu", "{V(a;o;g)}", this.Cascade_Click));
            this.windowMenu.DropDownItems.Add(Item("Горизонтально", "horizontalMenu", "{V(a;o;g)}", this.TileHorizontal_Click));
            this.windowMenu.DropDownItems.Add(Item("Вертикально", "verticalMenu", "{V(a;o;g)}", this.TileVertical_Click));
            this.windowMenu.DropDownItems.Add(Item("Закрыть все окна", "closeAllMenu", "{V(a;o;g)}", this.CloseAll_Click));
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.fileMenu, this.dataMenu, this.reportsMenu, this.serviceMenu, this.windowMenu });
            this.mainMenu.MdiWindowListItem = this.windowMenu;
            this.mainMenu.Name = "mainMenu";
            // 
            // dToolBox
            // 
            this.dToolBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.dToolBox.Name = "dToolBox";
            // 
            // extendedToolBox
            // 
            this.extendedToolBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.extendedToolBox.Name = "extendedToolBox";
            // 
            // formsControllerBar
            // 
            this.formsControllerBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.formsControllerBar.Name = "formsControllerBar";
            this.formsControllerBar.Size = new System.Drawing.Size(1024, 26);
            // 
            // statusStrip
            // 
            this.statusLabel.Spring = true;
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.statusLabel, this.progressBar, this.imgLabel, this.stateLabel, this.serverLabel,
                this.userLabel, this.rowCounterLabel, this.clockLabel });
            this.statusStrip.Name = "statusStrip";
            // 
            // main_frm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1024, 700);
            this.Controls.Add(this.formsControllerBar);
            this.Controls.Add(this.extendedToolBox);
            this.Controls.Add(this.dToolBox);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.mainMenu);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.mainMenu;
            this.Name = "main_frm";
            this.Text = "ObleNix";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
