/*
 * Writes every accepted log message to a single text file per hour under the JournalName directory
 * and passes it on to registered listeners. Log checks the level threshold, gets the current
 * writer from GetFile under lockObject, and builds a line with time, level, event id and message.
 * It writes and flushes that line under the same lock. GetFile keeps one StreamWriter and its file
 * name, and replaces the writer whenever GetNewFileName produces a different hour-stamped name;
 * GetNewFileName also makes sure the directory exists. Dispose closes the writer, and failures
 * during logging go to the console rather than to the caller.
 */
namespace Torsalin.Common.Logging
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;
    
    /// <summary>
    /// Приемник логов, файловый ресивер
    /// </summary>
    public class FileLogReceiver : ILogResiver, IDisposable
    {        
        private bool disposed;
        #region private static readonly string defaultJournalName
        /// <summary>
        /// Имя директории для лога по умолчанию
        /// </summary>
        private const string defaultJournalName = "Logs";
        #endregion private static readonly string
        #region private static readonly string defaultJournalPrefix
        /// <summary>
        /// Префикс журнала по умолчанию
        /// </summary>
        private const string defaultJournalPrefix = "";
        #endregion private static readonly string defaultJournalPrefix

        /// <summary>
        /// Хранилище слушателей логов
        /// </summary>
        System.Collections.Hashtable listeners;
        /// <summary>
        /// Hourly stamp: all messages logged within the same hour append to one file named like
        /// "Logs/&lt;yyyy-MM-dd_HH&gt;.txt".
        /// </summary>
        private const string fileFormat = "yyyy-MM-dd_HH";
        private const string fileExtention = ".txt";
        /// <summary>
        /// Name the open writer was created for; GetFile compares it with a newly built name to
        /// detect an hour change.
        /// </summary>
        private string currentFileName;
        private System.IO.StreamWriter currentFile;

        /// <summary>
        /// Guards both getting the writer and writing to it, so lines from concurrent Log calls are
        /// not interleaved and the writer is not replaced during a write.
        /// </summary>
        private object lockObject = new object();

        /// <summary>
        /// Создает экземпляр FileLogReceiver
        /// </summary>
        public FileLogReceiver()
        {
            this.listeners = new System.Collections.Hashtable();
            this.JournalName = defaultJournalName;
            this.JournalPrefix = defaultJournalPrefix;
            this.LoggingLevel = Logging.LoggingLevel.Info;
        }

        #region IDisposable Members
        /// <summary>
        /// Деструктор
        /// </summary>
        ~FileLogReceiver()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Реализация очистки ресурсов в соответствии с шаблоном очистки.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }



        /// <summary>
        /// Очищает ресурсы.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // The writer is closed whether this runs from Dispose or the finalizer, and a
                // Close failure is ignored. Log does not check disposed, so a later Log call opens
                // a new writer through GetFile.
                if (currentFile != null)
                {
                    try
                    {
                        currentFile.Close();   
                    }
                    catch { }
                    currentFile = null;
                }

                this.disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Имя приемника
        /// </summary>
        public string Name { get; set; }
        
        public LoggingLevel LoggingLevel { get; set; }
        
        /// <summary>
        /// Описание
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Имя журнала
        /// </summary>
        public string JournalName { get; set; }

        /// <summary>
        /// Префикс устанавливает тип лога.
        ///  "Debug", "DebugLog", "Trace", "TraceLog", "Log", "Info", "Error", "Warn", "Fatal" : Debug, DebugLog, Trace, TraceLog, Log, Info, Error, Warn, Fatal
        /// </summary>
        public string JournalPrefix { get; set; }

        /// <summary>
        /// Добавляет писателя логов
        /// </summary>
        /// <param name="writer">писатель</param>
        public void AddWriter(ILogWriter writer)
        {
        }

        /// <summary>
        /// Удаляет писателя логов
        /// </summary>
        /// <param name="writer">писатель</param>
        public void RemoveWriter(ILogWriter writer)
        {
        }

        /// <summary>
        /// Добавляет слушаетля логов
        /// </summary>
        /// <param name="listener">слушаетль</param>
        public void AddListener(ILogListener listener)
        {
            // Duplicate names are ignored; the first listener registered under a name stays.
            if (!this.listeners.ContainsKey(listener.Name))
            {
                this.listeners.Add(listener.Name, listener);
            }
        }

        /// <summary>
        /// Удаляет слушаетля логов
        /// </summary>
        /// <param name="listener">слушаетль</param>
        public void RemoveListener(ILogListener listener)
        {
            // Removal is by name only.
            this.listeners.Remove(listener.Name);
        }

        /// <summary>
        /// Собтие поступления нового сообщения
        /// </summary>
        /// <param name="writer">писатель</param>
        /// <param name="message">новое сообщение</param>
        /// <param name="loggingLevel">уровень</param>
        /// <param name="eventID">ид</param>
        public void Log(ILogWriter writer, object message, LoggingLevel loggingLevel, int eventID)
        {
            // Levels below the LoggingLevel threshold are dropped before any file work.
            if (this.LoggingLevel > loggingLevel)
                return;

            try
            {
                System.IO.StreamWriter file;
                lock (lockObject)
                {
                    // Opens or rotates the writer before the line is built; any failure here is
                    // caught below and the message is skipped.
                    file = this.GetFile();
                }
                if (file != null)
                {
                    string logDateTime = string.Format("{0}", DateTime.Now.ToString("HH:mm:ss.ff"));
                    // The format reorders the arguments: level Error, message "disk full" and
                    // eventID 7 give "Error:7:disk full", so the full line reads "10:15:02.37 |
                    // Error:7:disk full".
                    string logtTrace = string.Format("{0}:{2}:{1}", loggingLevel.ToString(), message.ToString(), eventID);

                    lock (lockObject)
                    {
                        #region запись в файл
                        // Fetched again inside the writing lock so the line goes to the writer
                        // that is current at that moment, even if another call rotated the file
                        // between the two locks.
                        file = this.GetFile();
                        file.Write(logDateTime);
                        file.Write(" | ");
                        file.Write(logtTrace);
                        file.WriteLine();
                        file.Flush();
                        #endregion

                    }
                    // Listeners are notified only when a writer is given, because they receive its
                    // Name; with a null writer the line is still written to the file.
                    if (writer != null)
                    {
                        #region слушателям в эвент

                        foreach (ILogListener listener in this.listeners.Values)
                        {
                            listener.NewMessage(writer.Name, loggingLevel, message);
                        }

                        #endregion
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                // Any other failure is printed to the console and swallowed, so callers are not
                // affected by logging errors.
                Console.WriteLine(ex.Message);
            }
        }



        private System.IO.StreamWriter GetFile()
        {
            bool createNewFile = false;
            // Built, and its directory checked or created, on every call, even when the file stays
            // the same.
            string futureFileName = GetNewFileName();

            // A change is detected only when both names are known; on the first call
            // currentFileName is empty, and the null writer alone triggers opening.
            if (!string.IsNullOrEmpty(currentFileName) && !string.IsNullOrEmpty(futureFileName) && !currentFileName.Equals(futureFileName))
            {
                createNewFile = true;
            }

            // Opens a writer when none is open or the hour-stamped name has changed, closing the
            // previous writer first.
            if (currentFile == null | createNewFile)
            {
                if (currentFile != null)
                {
                    currentFile.Close();
                    currentFile = null;
                }

                // Append mode with a 512-byte buffer: a restart within the same hour continues the
                // existing file, and Log flushes after each line.
                currentFile = new System.IO.StreamWriter(futureFileName, true, Encoding.Default, 512);
                currentFileName = futureFileName;
            }

            return currentFile;
        }

        private string GetNewFileName()
        {
            string fname = DateTime.Now.ToString(fileFormat) + fileExtention;
            string filename = Path.Combine(this.JournalName, fname);

            #region создание пути
            // For "Logs/<stamp>.txt" the directory is "Logs"; it is created if absent, so opening
            // the StreamWriter does not fail on a missing folder.
            DirectoryInfo dir_info = new DirectoryInfo(Path.GetDirectoryName(filename));
            if(!dir_info.Exists)
                dir_info.Create();
            #endregion

            return filename;
        }
    }
}
