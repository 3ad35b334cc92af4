/*
 * Defines message box settings: the window type, the buttons shown as combinable bit flags, and
 * the single result of the pressed button. Many names are aliases of the same numbers.
 */
using System;
using System.Windows.Forms;

namespace Interfaces.IMsgBox
{
    #region Типы

    /// <summary>
    ///  Тип окна сообщений
    /// </summary>
    public enum MsgBoxType
    {
        Подтверждение = 0,
        Уведомление = 1,
        Ошибка = 2,
        Предупреждение = 3,
        // Те же типы под другими именами
        Question = Подтверждение,
        /// <summary>
        /// Aliases share their base value, so Question, Confirmation and Подтверждение are all 0
        /// and compare equal; ToString on such a value returns just one of the names, not
        /// necessarily the one written in code.
        /// </summary>
        Confirmation = Подтверждение,
        YesNo = Подтверждение,
        YesNoCancel = Подтверждение,
        Info = Уведомление,
        Information = Уведомление,
        INFORMATION = Уведомление,
        Default = Уведомление,
        Ok = Уведомление,
        OK = Уведомление,
        OkOnly = Уведомление,
        OKOnly = Уведомление,
        MsgBoxOk = Уведомление,
        MmbOk = Уведомление,
        Error = Ошибка,
        ERROR = Ошибка,
        ErrorOk = Ошибка,
        mbError = Ошибка,
        MbError = Ошибка,
        mbtError = Ошибка,
        msgbtnErr = Ошибка,
        btAcceptErr = Ошибка,
        syserror = Ошибка,
        Critical = Ошибка,
        Stop = Ошибка,
        GrayCross = Ошибка,
        Warning = Предупреждение,
        Exclamation = Предупреждение
    }

    /// <summary>
    ///  Кнопки управления в окне сообщения
    /// </summary>
    [Flags]
    public enum MsgBoxBtns
    {
        /// <summary>
        /// mbNone is zero, so HasFlag(mbNone) is true for every value and cannot test for an empty
        /// set.
        /// </summary>
        mbNone = 0,
        mbOk = 0x0001,
        mbYes = 0x0002,
        mbNo = 0x0004,
        mbCancel = 0x0008,
        mbAbort = 0x0010,
        mbRetry = 0x0020,
        mbIgnore = 0x0040,
        mbContinue = 0x0080,
        mbExitApp = 0x0100,
        // Те же кнопки и их наборы под другими именами
        OK = mbOk,
        Ok = mbOk,
        No = mbNo,
        Cancel = mbCancel,
        /// <summary>
        /// Each button is one bit, so a set is a union: YesNoCancel is 0x2 | 0x4 | 0x8 = 0x0E.
        /// </summary>
        YesNo = mbYes | mbNo,
        YesNoCancel = mbYes | mbNo | mbCancel,
        OKCancel = mbOk | mbCancel,
        Ok_Cancel = mbOk | mbCancel
    }

    /// <summary>
    ///  Возвращаемый результат, нажатой кнопки
    /// </summary>
    public enum MsgBoxResult
    {
        /// <summary>
        /// Results are sequential numbers rather than bits, since a single button is reported;
        /// mbrNull is the default of an unset value.
        /// </summary>
        mbrNull = 0,
        mbrOk = 1,
        mbrYes = 2,
        mbrNo = 3,
        mbrCancel = 4,
        mbrAbort = 5,
        mbrRetry = 6,
        mbrIgnore = 7,
        mbrContinue = 8,
        mbrExitApp = 9,
        // Те же результаты под другими именами
        OK = mbrOk,
        Yes = mbrYes,
        No = mbrNo,
        Cancel = mbrCancel
    }

    #endregion // Типы
}
