/*
 * Process-wide logger kept in static state: each record is appended to a log file at once and
 * queued for display controls. The first record or the first control registration creates the
 * queue, the control list and the Logs folder. It also starts a background thread that delivers
 * queued records on each control's UI thread. That thread takes nothing from the queue until a
 * control is registered, so earlier records wait and arrive oldest first. Application exit
 * disposes the singleton, which stops the thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using Interfaces.Plugin;



namespace Common.Plugin
{
    public class AdvLogSystem : IDisposable
    {
        /// <summary>
        /// Guards both _messageList and _logControls; the worker thread dequeues and copies the
        /// control list under this same lock.
        /// </summary>
        public static readonly object _syncRoot = new object();
        public static readonly AdvLogSystem _advLogSys = new AdvLogSystem();
        public static List<IAdvLogSystemControl> _logControls = null;
        /// <summary>
        /// Pending records, each an object[] of record text, sender type, time, record type and
        /// info text in that order; ThreadProc casts the slots back by position.
        /// </summary>
        private static ArrayList _messageList;
        private static Thread _m_Thread;
        static bool _m_ThreadFinished = false;
        private static string _logFileName = null;
        /// <summary>
        /// Set by AddLogRecordInternal on any Fail or Error record and never cleared.
        /// </summary>
        private static bool _hasFailsOrErrors = false;

        public bool HasFailsOrErrors
        {
            get { return _hasFailsOrErrors; }
        }

        private static void InitLogSystem()
        {
            _logControls = new List<IAdvLogSystemControl>();
            _messageList = new ArrayList();
            // Holds the folder path with a trailing backslash until the first record is written;
            // AddLogRecordInternal then turns it into a full file name.
            _logFileName = Sets.GlobSet.AppPath + @"Logs\";
            DirectoryInfo di = new DirectoryInfo(_logFileName);
            if (!di.Exists)
                di.Create();
            // Ensures Dispose runs when the WinForms application exits, so the worker loop ends.
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);

            _m_Thread = new System.Threading.Thread(ThreadProc);
            _m_Thread.Start(); // Запуск потока
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            if (_advLogSys != null)
                _advLogSys.Dispose();
        }
        
        public void Dispose()
        {
            try
            {
                _m_ThreadFinished = true;
                if (_m_Thread != null)
                    _m_Thread.Abort();
            }
            finally
            {
                _m_Thread = null;
                GC.SuppressFinalize(this);
            }
        }

        ~AdvLogSystem()
        {
            Dispose();
        }

        private static void AddLogRecordInternal(string p_record, Type p_senderType,
            DateTime p_dateTime, LogRecordType p_logRecordType, string p_infoRecord)
        {
            // Lazy start: the first record creates the queue, log folder and worker thread.
            if (_messageList == null)
                InitLogSystem();

            lock (_syncRoot)
            {
                // Queued under the lock so the worker never reads the list mid-update; the slot
                // order must match the casts in ThreadProc.
                _messageList.Add(new object[] { 
                                              p_record, 
                                              p_senderType, 
                                              p_dateTime, 
                                              p_logRecordType, 
                                              p_infoRecord
                });
            }

            if (p_logRecordType == LogRecordType.Fail || p_logRecordType == LogRecordType.Error)
                _hasFailsOrErrors = true;

            // Line layout: record type, time as dd.MM.yy HH:mm:ss:ffff, sender type name, record
            // and info, tab-separated and newline-terminated; a null sender leaves two adjacent
            // tabs.
            string resStr = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\n", 
                p_logRecordType,
                p_dateTime.ToString("dd.MM.yy HH:mm:ss:ffff"),
                (p_senderType != null) ? p_senderType.ToString() : string.Empty,
                p_record,
                p_infoRecord);
            // Only the first call sees the trailing backslash, so the file name is fixed from the
            // time of the first record and reused afterwards.
            if (_logFileName != null && _logFileName.EndsWith("\\"))
                _logFileName = _logFileName + DateTime.Now.ToString("dd_MM_yy_HH_mm_ss_ffff") + ".log";
            try
            {
                File.AppendAllText(_logFileName, resStr);
            }
            catch (IOException ex)
            {
                // The line is retried once after 100 ms; a second IOException propagates to the
                // caller.
                Debuger.Debuger.Output(ex);
                System.Threading.Thread.Sleep(100);
                File.AppendAllText(_logFileName, resStr);
            }
        }

        /// <summary>
        /// Polls every 10 ms; when both a control and a message exist it removes one message and
        /// copies the control list under the lock, then calls each control through Invoke outside
        /// the lock. One message is delivered per iteration.
        /// </summary>
        public static void ThreadProc()
        {
            while (!_m_ThreadFinished)
            {
                if (_logControls != null && _logControls.Count != 0
                    && _messageList != null && _messageList.Count != 0)
                {
                    object nextMessage;
                    IAdvLogSystemControl[] logControls;
                    lock (_syncRoot)
                    {
                        nextMessage = _messageList[0];
                        _messageList.RemoveAt(0);
                        logControls = _logControls.ToArray();
                    }
                    if (nextMessage is object[] || nextMessage == null)
                    {
                        {
                            object nextMessageToRemove = nextMessage;
                            object[] msgObj = nextMessageToRemove as object[];
                            if (msgObj != null)
                                foreach (IAdvLogSystemControl logCtrl in logControls)
                                {
                                    // An ObjectDisposedException from a control closed between the
                                    // check and Invoke is swallowed, so the remaining controls
                                    // still get the message.
                                    try
                                    {
                                        // Registered objects that are not Controls cast to null
                                        // here and receive nothing.
                                        Control control = logCtrl as Control;
                                        // Disposed controls, or controls without a handle, miss
                                        // this message. It was already removed from the queue.
                                        if (control != null && !control.IsDisposed && control.IsHandleCreated)
                                            control.Invoke(new Interfaces.GenericDelegate(() =>
                                            {
                                                logCtrl.AddLogRecord((string)msgObj[0], (Type)msgObj[1],
                                                    (DateTime)msgObj[2], (LogRecordType)msgObj[3], (string)msgObj[4]);
                                            }));
                                    }
                                    catch (ObjectDisposedException)
                                    {

                                    }
                                }

                        }
                    }
                }
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Registering a control also starts the logging system if needed; a null control throws
        /// ArgumentNullException.
        /// </summary>
        public static void AddLogControl(IAdvLogSystemControl p_logControl)
        {
            if (_logControls == null)
                InitLogSystem();

            CheckAdvLogSysIFNULL();

            if (p_logControl == null)
                throw new ArgumentNullException(
                    "AddLofControl(IAdvLogSystemControl p_logControl)",
                    new Exception("p_logControl is null"));
            // ThreadProc copies _logControls under the same lock.
            lock (_syncRoot)
            {
                _logControls.Add(p_logControl);
            }
        }

        public static void AddLogRecord(string p_record, Type p_senderType, DateTime p_dateTime,
            LogRecordType p_recordType, string p_infoRecord)
        {
            CheckAdvLogSysIFNULL();
            AddLogRecordInternal(p_record, p_senderType, p_dateTime, p_recordType, p_infoRecord);
        }

        [Obsolete("Use RC.Get<ILog>().Info()")]
        public static void AddLogRecord(string p_record, Type p_senderType, LogRecordType p_recordType)
        {
            CheckAdvLogSysIFNULL();
            AddLogRecordInternal(p_record, p_senderType, DateTime.Now, p_recordType, string.Empty);
        }

        [Obsolete("Use RC.Get<ILog>().Error()")]
        public static void AddLogRecord(string p_record, Type p_senderType, LogRecordType p_recordType,
            string p_exMessage, string p_exSource, string p_exStackTrace)
        {
            CheckAdvLogSysIFNULL();
            // The info text is three tab-indented lines, Message, Source and StackTrace, each
            // starting with a newline.
            string infoRecord = String.Format(
                "\n\tMessage:\t{0}\n\tSource:\t{1}\n\tStackTrace: {2}",
                p_exMessage, p_exSource, p_exStackTrace);
            AddLogRecordInternal(p_record, p_senderType, DateTime.Now, p_recordType, infoRecord);
        }

        /// <summary>
        /// Unlike the other overloads, this one does not write the file, queue the record or set
        /// HasFailsOrErrors. It calls each registered control directly on the caller's thread while
        /// holding _syncRoot, and does nothing if no control list exists yet.
        /// </summary>
        public static void AddLogRecord(string p_record, Type p_senderType,
            LogRecordType p_recordType, Exception p_exception)
        {
            CheckAdvLogSysIFNULL();

            if (p_exception == null)
            {
                // The new exception is never thrown, so its Source and StackTrace are null and
                // appear empty in the info text.
                p_exception = new Exception(
                    "Не определена обрабатываемая исключительная ситуация" +
                    "...");
            }
            
            string infoRecord = String.Format(
                "Message:\t{0}\n Source:\t{1}\n StackTrace: {2}",
                p_exception.Message, p_exception.Source, p_exception.StackTrace);

            lock (_syncRoot)
            {
                if (_logControls != null)
                    foreach (IAdvLogSystemControl logCtrl in _logControls)
                    {
                        logCtrl.AddLogRecord(p_record, p_senderType, DateTime.Now, p_recordType,
                            infoRecord);
                    }

            }
        }

        /// <summary>
        /// Throws a plain Exception when the singleton field is null; AddLogControl and every
        /// AddLogRecord overload call it first.
        /// </summary>
        private static void CheckAdvLogSysIFNULL()
        {
            if (_advLogSys == null)
                throw new Exception("advLogSys is null");
        }


    }
}
