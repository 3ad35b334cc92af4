/*
 * Declares disconnect reasons and callback delegates, plus two contracts. The client contract
 * covers connecting, disconnecting, server host and port, an error event and a form used for
 * invoking. The user contract exposes read-only user fields filled by Initialize, with state
 * changes signalled through UserStateChanged.
 */
using System;
using System.Windows.Forms;

namespace Interfaces
{
    #region Перечисления и описания делегатов
    public enum DisconnectReason
    {
        DisconnectByUser,
        LoginFailed,
        Error
    }
    public delegate void DisconnectDelegate(DisconnectReason reason, String ErrorMessage);
    public delegate void GUIDDelegate(String p_guid);
    #endregion
    #region Интерфейсы для соединения

    #region Интерфейс - клиент тех. системы
    public interface IISClient
    {
        void Connect();
        void Disconnect();
        event ErrorOccursDelegate OnError;
        String ServerHost {get; set;}
        Int32  ServerPort {get; set;}
        String UniqueLoginNumber2 { get; set; }
        /// <summary>
        /// Показывает активен ли объект в данный момент
        /// </summary>
        Boolean Active { get; }

        Form InvokeForm { get; set; }
    }
    #endregion
    #endregion
    #region Интерфейс - информационный класс, предназначенный для передачи данных о пользователе
    public interface IObleNixUser
    {
        String         FIO      { get;}
        String         GUID     { get;}
        ObleNixUserType UserState { get; set; }
        String         Login    { get;}
        String         OptID    { get;}
        String         OptName  { get;}

        event EventHandler UserStateChanged;
        /// <summary>
        /// The properties have no setters, so Initialize is the only way the interface offers to
        /// fill them.
        /// </summary>
        void Initialize(String p_FIO, String p_GUID, String p_login, String p_optID, String p_optName);
    }
    #endregion

}
