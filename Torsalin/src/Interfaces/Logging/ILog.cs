/*
 * Declares the application log's levels: each takes a plain message, Info, Debug and Warn also
 * take a format string with arguments, and Error takes an exception alone, after a prefix or with
 * LogOptions.
 */
using System;

namespace Torsalin.Interfaces.Logging
{
    /// <summary>
    /// Журнал приложения; реализация регистрируется в RC и берётся через RC.Get&lt;ILog&gt;().
    /// </summary>
    public interface ILog
    {
        void Error(string message);

        void Error(Exception exception);

        void Error(string prefix, Exception exception);

        void Error(Exception exception, LogOptions logOptions);

        void Info(string message);

        void Info(string message, params object[] args);

        void Debug(string message);

        void Debug(string message, params object[] args);

        void Warn(string message);

        void Warn(string message, params object[] args);
    }
}
