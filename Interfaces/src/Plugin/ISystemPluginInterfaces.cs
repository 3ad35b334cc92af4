using System;
using System.Drawing;
using System.Windows.Forms;

namespace Interfaces.Plugin
{
    #region Делегаты для IPlugin


    /// <summary>
    /// Делегат вызываемый при добавлении в лог записей от модуля
    /// </summary>
    /// <param name="p_record">Записываемая строка</param>
    /// <param name="p_senderType">Тип класса-отправителя (если нет, указать null)</param>
    /// <param name="p_dateTime">Дата записи (если нет, указать null)</param>
    /// <param name="p_recordType">Тип записи</param>
    /// <param name="p_infoRecord">Дополнительная инфомация (если нет, указать null)</param>
    public delegate void AddLogRecoedDelegate(string p_record, Type p_senderType, DateTime p_dateTime, LogRecordType p_recordType, string p_infoRecord);

    #endregion // Делегаты для IPlugin

    #region Типы

    /// <summary>
    /// Тип записи в log-е
    /// </summary>
    [Flags]
    public enum LogRecordType : int
    {
        /// <summary>
        /// Запись об ошибке
        /// </summary>
        Error = 1

        ,
        /// <summary>
        /// Flag values are powers of two so that they can be combined; a record marked Error or
        /// Info can be filtered with a bitwise test.
        /// </summary>
        Success = 2,
        Fail = 4,
        Info = 8,
        Warning = 16,
        Service = 32,
        System = 64,
        // Те же типы под другими именами
        OK = Success,
        NotOk = Fail,
        Exception = Fail,
        Common = Info

    } // enum LogRecordType

    /// <summary>
    /// Правила поведения плагина
    /// </summary>
    [Flags]
    public enum PluginUserManageMode
    {
        /// <summary>
        /// Данный плагин может быть запущен администратором
        /// </summary>
        CanBeStarted = 0x1,
        /// <summary>
        /// Данный плагин может быть приостановлен администратором
        /// </summary>
        CanBePaused = 0x2,
        /// <summary>
        /// Данного плагина может быть остановлен администратором
        /// </summary>
        CanBeStoped = 0x4,
        /// <summary>
        /// Данный плагин не управляемый (контроль работы плагина осуществляется системой)
        /// </summary>
        NotManaged = 0x8
    } // PluginUserManageMode


    /// <summary>
    /// Правила поведения плагина
    /// </summary>
    public enum PluginExecutingSchemes
    {
        /// <summary>
        /// Загружать не требуется
        /// </summary>
        DONOTLOAD = 0,
        /// <summary>
        /// Загружать плагин всегда при нужном контексте
        /// </summary>
        LOADALLWAYS = 1,
        /// <summary>
        /// Under this scheme whether the plugin loads depends on the type of user.
        /// </summary>
        USERTYPELOAD = 2
    } // PluginExecutingSchemes

    /// <summary>
    /// Контекст в котором выполняется плагин
    /// </summary>
    public enum PluginContext
    {
        /// <summary>
        /// Клиентский режим
        /// </summary>
        ClientContext = 0,
        /// <summary>
        /// Серверный режим
        /// </summary>
        ServerContext = 1,
        Client = ClientContext,
        Server = ServerContext

    } // .... Plugin context
    #endregion // Типы

    #region plugin BINDABLE interface

    /// <summary>
    /// Интерфейс для работы с привязыванием объектов плагинов друг к друг-у
    /// </summary>
    public interface IPluginBindable
    {
        /// <summary>
        /// Добавление плагина(ссылки) с которым связанны функции данного Плагина
        /// </summary>
        /// <param name="Plugin">объект или ссылка</param>
        void AttachPlugin(object Plugin);
        /// <summary>
        /// Снятие плагина(ссылки) с которым связанны функции данного Плагина
        /// </summary>
        /// <param name="Plugin">объект или ссылка</param>
        void DetachPlugin(object Plugin);
    }
    #endregion

    #region baseinterfaces

        /// <summary>
        /// Интерфейс модуля плагина
        /// </summary>
        public interface IPluginBase
        {
            #region Свойства
            /// <summary>
            /// Контекст в котором выполняется плагин
            /// </summary>
            PluginContext Context { get; }
            /// <summary>
            /// Информация о Плагине
            /// </summary>
            IPluginBaseInfo PluginInformation { get; }
            #endregion

            #region Методы
            /// <summary>
            /// Метод определяемый при инициализации модуля
            /// </summary>
            /// <param name="p_context">Контекст в котором выполняется модуль</param>
            void InitializePlugin(PluginContext p_context);

            #endregion

        }

        /// <summary>
        /// Интерфейс вывода сообщений в журнал событий (лог)
        /// </summary>
        public interface IAdvLogSystemControl
        {
            #region Методы
            /// <summary>
            /// Добавление записи в лог
            /// </summary>
            /// <param name="p_record">Записываемая строка</param>
            /// <param name="p_senderType">Тип класса-отправителя (если нет, указать null)</param>
            /// <param name="p_dateTime">Дата записи (если нет, указать null)</param>
            /// <param name="p_recordType">Тип записи</param>
            /// <param name="p_infoRecord">Дополнительная инфомация (если нет, указать null)</param>
            void AddLogRecord(string p_record, Type p_senderType, DateTime p_dateTime, LogRecordType p_recordType, string p_infoRecord);
            /// <summary>
            /// Добавление записи в лог
            /// </summary>
            /// <param name="p_record">Записываемая строка</param>
            /// <param name="p_senderType">Тип класса-отправителя (если нет, указать null)</param>
            /// <param name="p_recordType">Тип записи</param>
            void AddLogRecord(string p_record, Type p_senderType, LogRecordType p_recordType);

            #endregion // Методы

        } // IPLuginSystemControl

        /// <summary>
        /// Интерфейс информации о плагине
        /// </summary>
        public interface IPluginBaseInfo
        {
            #region Свойства

            /// <summary>
            /// Возращает название задачи модуля
            /// </summary>
            string Name { get; }
            /// <summary>
            /// Это только в будующем своего рода А-ID но для PC, строковое ас как у всех
            /// это либо в plugin_type_storage( или другой базе) либо прямо здесь
            /// т.е. его предлагается генерировать теоретически здесь хотя для использования
            /// его значения не требуется создание объектов рефлексией
            /// </summary>
            string GUID { get; }
            /// <summary>
            /// Возращает имя создателя
            /// </summary>
            string Manufacturer { get; }
            /// <summary>
            /// Версия плагина (возможно не используется)
            /// </summary>
            Version ModuleVersion { get; }
            /// <summary>
            /// Информация о данном плагине
            /// </summary>
            string Information { get; }
            /// <summary>
            /// Картинка для дерева выбора
            /// </summary>
            Image Picture { get; }

            /// <summary>
            /// Режим с которым ведет работу данного модуля пользовательский интерфейс
            /// </summary>
            PluginUserManageMode UserManageMode { get; }

            /// <summary>
            /// Тип класса основного плагина (оболочки загрузки так сказать)
            /// 
            /// </summary>
            Type PluginType { get; } 

            #endregion // Свойства


        } // Plugin Base Information interface


    #endregion // interfaces
} // namespce
