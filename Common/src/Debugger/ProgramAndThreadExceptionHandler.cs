/*
 * Installs process-wide handlers for unhandled exceptions in a Windows Forms program and decides
 * whether each one is ignored, reported, or ends the process. Attach wires one shared
 * CustomExceptionHandler to Application.ThreadException and AppDomain.UnhandledException, and
 * Exception lets callers send a caught exception down the same UI-thread path. Each exception is
 * first appended to bugs.txt in the startup folder. Certain known exceptions are then dropped
 * silently. Any other exception is shown to the user, and a Cancel result ends the application.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using Common.MsgBox;
using Sets;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using Interfaces.Plugin;


namespace Common.Debugger
{
    /// <summary>
    /// Событие для потока
    /// </summary>
   public class ProgramAndThreadExceptionHandler
    {
        /// <summary>
        /// A single shared instance serves both events.
        /// </summary>
        static CustomExceptionHandler eh = new CustomExceptionHandler();

        public static void Attach()
        {
            Application.ThreadException +=
                new ThreadExceptionEventHandler(eh.OnThreadException);

            AppDomain.CurrentDomain.UnhandledException += 
                new UnhandledExceptionEventHandler(eh.AppDomainUnhandledException);          
        }

        public static void Exception(Exception ex)
        {
            // The sender is null here. The exception goes through the same logging, filtering and
            // dialog, so this call can end the process if the result is Cancel.
            eh.OnThreadException(null, new ThreadExceptionEventArgs(ex));
        }
    }


    internal class CustomExceptionHandler
    {

        #region Method                  ---     OnThreadException
        /// <summary>
        /// Событие исключения
        /// </summary>
        public void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs t)
        {
            Exception _ex = t.Exception;

            writeToFile("\r\nMessage :\r\n\r\n" + _ex.Message + "\r\n\r\nStack Trace :\r\n\r\n" + _ex.StackTrace);

            // These checks come after the log write, so ignored exceptions still leave a trace in
            // bugs.txt. An access-denied error whose stack trace mentions Ports is dropped without
            // a dialog.
            if (_ex is UnauthorizedAccessException)
                if (_ex.StackTrace.Contains("Ports"))
                    return;

            if (_ex.Message.ToLower().Contains("safe handle") || _ex.Message.ToLower().Contains("safehandle"))
                return;

            // Protected-memory errors raised inside AxHost are ignored. The message is matched in
            // both the localized and the English wording.
            if (_ex.StackTrace.ToLower().Contains("axhost"))
                if (_ex.Message.Contains("защищенную память") || _ex.Message.Contains("write protected memory"))
                    return;

            // The result starts as OK, so the program keeps running unless the dialog returns
            // Cancel or fails to show.
            IMsgBox.MsgBoxResult _dr = IMsgBox.MsgBoxResult.OK;

            try
            {
                _dr = ShowThreadExceptionDialog(t.Exception);

            }
            catch
            {

                // This fallback runs when the custom dialog throws. It uses a plain MessageBox
                // owned by the main form.
                try
                {
                    if (!GlobSet.CMFC.TheForm.IsDisposed)
                        MessageBox.Show(GlobSet.CMFC.TheForm, "Программа выполнила недопустимую ошибку и будет закрыта.\n\n" +
                            "Если ошибка повторится вновь, обратитесь к разработчику.\n\n" +
                            "Более подробную информацию можно посмотреть в лог-файле.",
                                        "Критическая ошибка",
                                         MessageBoxButtons.OK,
                                         MessageBoxIcon.Stop);


                }
                finally
                {
                    // Setting the result in finally forces shutdown even if the fallback
                    // MessageBox itself throws.
                    _dr = IMsgBox.MsgBoxResult.Cancel;
                }
            }

            if (_dr == IMsgBox.MsgBoxResult.Cancel)
            {
                // Exit asks the open forms to close. The loop then pumps messages for 50 × 100 ms,
                // about 5 seconds, so closing handlers can run. After that, Kill ends the process
                // regardless of what is still running.
                Application.Exit();

                //Принудительное закрытие:
                for (int i = 0; i < 50; i++)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                }
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }
        #endregion

        #region Method                  ---     AppDomainUnhandledException
        /// <summary>
        /// Событие исключения
        /// </summary>
        public void AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {

            // A thrown object that is not an Exception is neither logged nor shown.
            if (e.ExceptionObject is Exception)
            {
                Exception _ex = e.ExceptionObject as Exception;

                writeToFile("\r\nMessage :\r\n\r\n" + _ex.Message + "\r\n\r\nStack Trace :\r\n\r\n" + _ex.StackTrace);

                if (_ex is UnauthorizedAccessException)
                    if (_ex.StackTrace.Contains("Ports"))
                        return;

                if (_ex.Message.ToLower().Contains("safehandle"))
                    return;

                // The user gets no choice on this path. Exit is called in finally whether or not
                // the message box can be shown.
                try
                {
                    if (!GlobSet.CMFC.TheForm.IsDisposed)
                        MessageBox.Show(GlobSet.CMFC.TheForm, "Программа выполнила недопустимую ошибку и будет закрыта.\n\n",
                                         "Критическая ошибка",
                                         MessageBoxButtons.OK,
                                         MessageBoxIcon.Stop);
                }
                finally
                {
                    Application.Exit();
                }
            }
        }
        #endregion


        #region Method                  ---     ShowThreadExceptionDialog

        /// <summary>
        /// Выводит окно с информацией об ошибке. Возвращает команду на дальнейшие действия
        /// </summary>
        private IMsgBox.MsgBoxResult ShowThreadExceptionDialog(Exception e)
        {

            string errorMsg = "Возникла ошибка. Обратитесь к разработчику:\n\n";

            // This is an exact type match, so subclasses of PluginError take the generic path. The
            // plugin's own message is shown. A Cancel button, and therefore the option to close
            // the program, is offered only when the plugin info has a Picture.
            if (e.GetType() == typeof(PluginError))
            {
                PluginError _plgE = (PluginError)e;

                if (_plgE.ErrPluginInfo.Picture == null)
                    return MsgBox.MsgBox.Show(GlobSet.CMFC.TheForm, _plgE.ErrMessage, IMsgBox.MsgBoxType.Error, IMsgBox.MsgBoxBtns.Ok);
                else
                    return MsgBox.MsgBox.Show(GlobSet.CMFC.TheForm, _plgE.ErrMessage, IMsgBox.MsgBoxType.Error, IMsgBox.MsgBoxBtns.Ok_Cancel, IMsgBox.MsgBoxBtns.Cancel, _plgE.ErrPluginInfo.Picture);
            }


            errorMsg += e.Message;

            // The generic path writes the exception to the log again before showing it.
            writeToFile("\r\nMessage :\r\n\r\n" + e.Message + "\r\n\r\nStack Trace :\r\n\r\n" + e.StackTrace);

            return MsgBox.MsgBox.Show(GlobSet.CMFC.TheForm, errorMsg + "\n\nБолее подробная информация находится в лог-файле.",
                                        IMsgBox.MsgBoxType.Error, IMsgBox.MsgBoxBtns.Ok);
        }

        #endregion



        #region Method                  ---     writeToFile
        /// <summary>
        /// Запись в файл для постмортального дебага
        /// </summary>
        private void writeToFile(string buff)
        {
            //Для постмортального дебага
            try
            {
                // AppendText creates the file if it is missing and adds to its end otherwise. Any
                // I/O error is swallowed, so logging never throws out of a handler.
                StreamWriter exw = System.IO.File.AppendText(Application.StartupPath + "/bugs.txt");

                exw.WriteLine("\r\nДата / Время:");
                exw.WriteLine(System.DateTime.Now);
                exw.WriteLine(buff);
                exw.WriteLine("\r\n----------------------------------------");

                exw.Close();
            }
            catch { }            
        }
        #endregion
    }
}
