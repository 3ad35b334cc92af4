using System;
using System.Windows.Forms;
using Torsalin.Common;
using System.Collections;
using System.Drawing;

namespace Interfaces
{
    /// <summary>
    /// Severity levels run from information (0) to fatal (5); a higher value means more severe.
    /// </summary>
    public enum ErrorCode
    {
        Information = 0,
        Notice      = 1,
        Warning     = 2,
        UserCode    = 3,
        SystemError = 4,
        FatalError  = 5
    }

    /// <summary>
    /// Signature of IAsynchronousMethod.OnErrorOccurs, which is raised on the parent control's
    /// thread.
    /// </summary>
    public delegate void ErrorOccurs(CBaseError ErrorObject);
    public delegate void ErrorOccursDelegate(Exception ex);
    public delegate Form FormCreatingFromCodeDelegate(String AliaseName, String c10ID);

    #region Описания событий связанных с callback'ами событий передачи
    public delegate void GenericDelegate();
    #endregion

    /// <summary>
    /// Contract of the terminal's main window. Modules use it to reach the toolbars, status strip,
    /// current user, menu aliases and connection events.
    /// </summary>
    public interface ICommonMainFormComponent
    {
        #region Информационные методы и свойства
            /// <summary>
            /// Основная форма окна терминала
            /// </summary>
            Form TheForm { get; set; }
            /// <summary>
            /// Текст заголовка окна
            /// </summary>
            string FormHeadTitle { get; set; }
            /// <summary>
            /// Текст заголовка окна после '-'
            /// </summary>
            string FormHeadPostTitle { get; set; }
            /// <summary>
            /// Ложка с кнопками для переключения окон
            /// </summary>
            IFormsControllerBar TheFormController { get; set; }
            /// <summary>
            /// Интерфейс ToolBox'а, т.е. набора кнопок
            /// </summary>
            IDToolBoxInterface TheToolBox { get; set; }
            /// <summary>
            /// Интерфейс пользовательского ToolBox'а, т.е. набора кнопок
            /// </summary>
            IExtendedToolBox TheExtToolBox { get; set; }
            /// <summary>
            /// Ссылка на панель ToolStripPanel
            /// </summary>
            ToolStripPanel TheToolStripPanel { get; set; }
            /// <summary>
            /// Ссылка на объект StatusStrip
            /// </summary>
            StatusStrip TheStatusStrip { get; set; }
            /// <summary>
            /// Ссылка на SplitContainer
            /// </summary>
            SplitContainer TheBottomSplitContainer { get; set; }
            /// <summary>
            /// Ссылка на переменную, хранящую строку состояния
            /// </summary>
            ToolStripStatusLabel TheStateLabel { get; set; }
            /// <summary>
            /// Ссылка на переменную, хранящую строку состояния сервера
            /// </summary>
            ToolStripStatusLabel TheServerLabel { get; set; }
            /// <summary>
            /// Главное меню
            /// </summary>
            MenuStrip TheMainMenu { get; }
            /// <summary>
            /// Текущий пользователь
            /// </summary>
            IObleNixUser CurrentUser { get; set; }
            /// <summary>
            /// Флаг показывает по какому пароль пользователь аудентифицировался: полный или упрощенный (только для Клиента аудентификации)
            /// </summary>
            bool RememberUserOption { get; set; }
            bool LoginWithOpt { get; set; }
            /// <summary>
            /// Возвращает текущую активную дочернюю форму
            /// </summary>
            Form MActiveMdiChild { get; }
            /// <summary>
            /// Таблица псевдонимов меню
            /// </summary>
            Hashtable HTAliases { get; set; }
            /// <summary>
            /// Таблица имен псевдонимов с заголовками окон
            /// </summary>
            Hashtable HTNamesWithCaption { get; set; }
            /// <summary>
            /// Ссылка на объект синхронизации внутри терминала
            /// </summary>
            Object TheAppClock { get; }
            /// <summary>
            /// Интерфейс управления пользователем, т.е. его контролем в системе
            /// </summary>
            IUserManage TheUserManage { get; }
            bool UseMirrorDB { get; set; }

            bool UpdateGridsWhenFormActivated { get; set; }
            /// <summary>
            /// Format used when coordinates are displayed.
            /// </summary>
            CoordinatesFormatEnum CoordinatesFormat { get; set; }
        #endregion
        #region Методы обеспечивающие удобную работу с псевдонимами в зависимости от текущих правил безопасности в системе
            /// <summary>
            /// Событие вызывается при необходимости создания формы из кода, т.е. при закрытии формы по запросу на повторное создание.
            /// Функция может возвращать ссылку на созданную форму. Если пришло пустое имя формы, то автоматическое создание производится по алиаса
            /// Иначе создается форма с именем, определенным в c10ID. Возвращает имя алиаса в меню, по которому надо создавать форму.
            /// </summary>
            event FormCreatingFromCodeDelegate FormCreatingFromCode;
            /// <summary>
            /// Предназначен для оценки наличия открытых форм в программе функционирующих с одним гридом. В момент работы функции алиас может не
            /// существовать - тогда функция возвратит true, если текущая форма - СУЩЕСТВУЕТ И работает с данным гридом. В результате ее работы для 
            /// одной и той же формы может быть объявлено несколько псевдонимов, она запоминает последний полученный_непустой_грид
            /// Вторая версия функции возвращает также ссылку на объект, для которого найден алиас
            /// Третья версия функции возвращает также ссылку на объект, для которого найден алиас и фокусирует его, если он есть
            /// </summary>
            /// <param name="_AliaseName">
            /// Имя алиаса. Передается дополнительно для оптимизации: int num = RC.Get<IMainClass>().HTAliases.IndexOf(_AliaseName);
            /// </param>
            Boolean isWindowsOpenByGrid(String _AliaseName);
            /// <summary>
            /// Also returns, through gridView, the grid of the form that was found.
            /// </summary>
            Boolean isWindowsOpenByGrid(String _AliaseName, out DataGridView gridView);
            /// <summary>
            /// With FocusIfOpened set, the form that was found is also focused.
            /// </summary>
            Boolean isWindowsOpenByGrid(String _AliaseName, out DataGridView gridView, bool FocusIfOpened);
            /// <summary>
            /// Билдер форм терминала по имени алиаса в списке
            /// </summary>
            /// <param name="name">Имя алиаса формы</param>
            /// <param name="c10">GUID объекта для работы на форме: c_dialling_code или null</param>
            /// <returns>Ссылка на созданную форму</returns>
            Form CallFormByName(String name, String c10);

            /// <summary>
            /// Shows the current row number against the total in the status bar.
            /// </summary>
            void SetRowsCounterBar(int CurentNum, int WholeNum);
        #endregion
        #region Методы Событий
            /// <summary>
            /// Перевод соединения в состояние попевтороной попытки соединения
            /// </summary>
            void VDB_BeginConnectToServer(object sender, EventArgs e);
            /// <summary>
            /// Проверка состояния связи
            /// </summary>
            void VDB_DisconnectedFromServer(object sender, EventArgs e);
            /// <summary>
            /// Перевод соединения в рабочее состояние (соединено)
            /// </summary>
            void VDB_ConnectedToServer(object sender, EventArgs e);
        #endregion
        #region Методы - вспомогательные
            /// <summary>
            /// Активация цветовой схемы
            /// </summary>
            void ExecDBSettingsForm();
            /// <summary>
            /// Завершение работы приложения
            /// </summary>
            void AppExit();
            /// <summary>
            /// Обновление состояния кнопок на панели быстрого доступа
            /// </summary>
            void upDateToolBar();
            /// <summary>
            /// Вывод пояснительного текста в виде панельки
            /// </summary>
            /// <param name="text">Текст</param>
            /// <param name="point">Координаты</param>
            void showHelp(String text, Point point);
            /// <summary>
            /// Установка и показ диалога прогресса процесса в строке состояния
            /// </summary>
            /// <param name="state">Состояние компонента: показывать или нет</param>
            /// <param name="label">Текст</param>
            void setProgressBar(Boolean state, String label, ProgressBarStyle style);
            /// <summary>
            /// Изменить позицию прогрессбара
            /// </summary>
            void setProgressBarPos(Int32 position);
            /// <summary>
            /// Sets the bounds within which setProgressBarPos moves.
            /// </summary>
            void setProgressBarRange(Int32 min, Int32 max);
            /// <summary>
            ///  Выйти из системы. Закрывает текущую сессию. 
            /// </summary>
            /// <param name="AskMessage">
            /// Если true - до подтверждения законнектится вновь нельзя
            /// иначе зоздается новая сессиия 
            /// </param>
            /// <returns> 
            /// Если false - то пользователь не хочет вылогиниваться или 
            /// возникла ошибка во время закрытия сессии, определяется в ToolBar в функции buttonExit_Click 
            /// </returns>   
            Boolean CloseCurrentSession(Boolean AskMessage);
        #endregion
    }
}
