/*
 * Writes log messages to hourly text files under a journal directory, keeping one open
 * StreamWriter per file prefix so that chosen levels get their own files while every other level
 * shares a "Log" file. Log filters by LoggingLevel and asks getFile for a writer. getFile picks
 * the prefix through getPrefixByLevel and reopens the writer when the hour-stamped name changes.
 * Log then writes one timestamped line under lockObject and forwards the message to the registered
 * listeners. The files dictionary holds the per-prefix writers until Dispose closes them, and
 * write errors are printed to the console instead of being thrown.
 */
namespace Torsalin.Common.Logging
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public class FileLogExtReceiver : ILogResiver, IDisposable
    {
        private bool disposed;

        /// <summary>
        /// Hour-resolution stamp in file names, so a new file starts each hour and messages within
        /// the same hour append to one file.
        /// </summary>
        private const string _FILEFORMAT = "yyyy-MM-dd_HH";
        private const string _FILEEXTENTION = ".txt";
        private const string _DEFAULTJOURNALNAME = "Logs";

        private const string defaultJournalPrefix = "";

        /// <summary>
        /// Listeners keyed by their Name; see AddListener for how duplicate names are handled.
        /// </summary>
        System.Collections.Hashtable listeners;
        /// <summary>
        /// Per-prefix state: the writer currently open and the full path it was opened for, which
        /// getFile compares against a freshly built path on each call.
        /// </summary>
        private class FL { public StreamWriter sw; public string fileName;}

        /// <summary>
        /// Создает экземпляр FileLogReceiver
        /// </summary>
        public FileLogExtReceiver()
        {
            this.listeners = new System.Collections.Hashtable();
            this.JournalName = _DEFAULTJOURNALNAME;
            this.JournalPrefix = defaultJournalPrefix;
            this.LoggingLevel = Logging.LoggingLevel.Info;
        }

        /// <summary>
        /// Имя приемника
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Описание
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Имя журнала
        /// </summary>
        public string JournalName { get; set; }

        /// <summary>
        /// Префикс устанавливает, для каких уровней ведутся отдельные файлы.
        /// </summary>
        public string JournalPrefix { get; set; }

        /// <summary>
        /// Добавляет писателя логов
        /// </summary>
        /// <param name="writer">писатель</param>
        public void AddWriter(ILogWriter writer)
        {
        }

        #region IDisposable Members
        /// <summary>
        /// Деструктор
        /// </summary>
        ~FileLogExtReceiver()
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
                // Closes every per-prefix writer whether called from Dispose or the finalizer; a
                // Close failure is ignored and the writer is dropped anyway.
                foreach(FL fl in files.Values)
                {
                    if (fl.sw != null)
                    {
                        try
                        {
                            fl.sw.Close();
                        }
                        catch { }
                        fl.sw = null;
                    }
                }
                
                

                // Makes later Dispose calls do nothing.
                this.disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Удаляет писателя логов
        /// </summary>
        /// <param name="writer">писатель</param>
        public void RemoveWriter(ILogWriter writer)
        {}

        /// <summary>
        /// Добавляет слушаетля логов
        /// </summary>
        /// <param name="listener">слушаетль</param>
        public void AddListener(ILogListener listener)
        {
            // A listener whose Name is already registered is ignored, so the first one under a
            // name stays.
            if(!this.listeners.ContainsKey(listener.Name))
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
            // Removal is by name, so it drops whichever listener was registered under that name,
            // not necessarily this instance.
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
            // Messages whose level is below the receiver's LoggingLevel threshold are dropped
            // before any file is touched.
            if (this.LoggingLevel > loggingLevel) 
                return;

            try 
            {
                // Null when getFile failed; the message is then neither written nor passed to
                // listeners.
                System.IO.StreamWriter file = (System.IO.StreamWriter)this.getFile(loggingLevel);
                if (file == null) 
                    return;

                string journalPrefix = getPrefixByLevel(loggingLevel);

                lock(lockObject)
                {
                    #region запись в файл
                    file.Write(DateTime.Now.ToString("HH:mm:ss.ff"));
                    file.Write(" | ");

                    // The level column is written only when the line goes to the shared file,
                    // because a level-specific file name already states the level. Example: with
                    // JournalPrefix "Error", an Error line reads "10:15:02.37 | disk full", while
                    // an Info line in the Log file reads "10:15:02.37 | Info | disk full".
                    if (!loggingLevel.ToString().Equals(journalPrefix))
                    {
                        file.Write(loggingLevel.ToString());
                        file.Write(" | ");
                    }

                    file.Write(message.ToString());

                    file.WriteLine();
                    // Flushing after every line keeps the file current despite the 512-byte buffer
                    // set in getFile.
                    file.Flush();
                    #endregion
                }

                // Listeners are notified after the line is written and outside the lock, and they
                // receive the writer's name.
                foreach (ILogListener listener in this.listeners.Values)
                {
                    listener.NewMessage(writer.Name, loggingLevel, message);
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                // Any other failure, including one thrown by a listener, is printed to the console
                // and swallowed, so logging does not throw to the caller.
                Console.WriteLine(ex.Message);                
            }
        }

        object lockObject = new object();
        Dictionary<string, FL> files = new Dictionary<string, FL>();

        private StreamWriter getFile(LoggingLevel loggingLevel)
        {
            try
            {
                FL fl;
                string prefixFile = getPrefixByLevel(loggingLevel);

                // One FL entry is created for each distinct prefix and kept for the life of the
                // receiver.
                if (files.ContainsKey(prefixFile))
                {
                    fl = files[prefixFile];
                }
                else
                {
                    lock (lockObject)
                    {
                        // The placeholder name can never equal a built path, which always ends in
                        // .txt, so the first call for a prefix always opens a writer below.
                        fl = new FL() { fileName = "hbz" };
                        files.Add(prefixFile, fl);
                    }
                }

                // Example: JournalName "Logs" and prefix "Error" give "Logs/<yyyy-MM-dd_HH>
                // Error.txt" with the current hour stamp.
                string newFileName = Path.Combine(this.JournalName, DateTime.Now.ToString(_FILEFORMAT) + " " + prefixFile + _FILEEXTENTION);
                // The name differs when the hour rolls over or when JournalName or JournalPrefix
                // has changed; the old writer is closed before the new file is opened.
                if (!fl.fileName.Equals(newFileName))
                {
                    if (fl.sw != null)
                    {
                        fl.sw.Close();
                        fl.sw = null;
                    }

                    fl.fileName = newFileName;

                    #region создание пути
                    // The journal directory is created on demand, but only when the file name
                    // changes.
                    DirectoryInfo dir_info = new DirectoryInfo(Path.GetDirectoryName(fl.fileName));
                    if(!dir_info.Exists)
                        dir_info.Create();
                    #endregion

                    // Opens in append mode, so a restart within the same hour continues the
                    // existing file.
                    fl.sw = new StreamWriter(newFileName, true, Encoding.Default, 512);
                }

                return fl.sw;
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                // Failures such as an unwritable path yield null, which makes Log skip the
                // message.
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        private string getPrefixByLevel(LoggingLevel loggingLevel)
        {

            // Without a JournalPrefix every level goes to the shared "Log" file.
            if(string.IsNullOrWhiteSpace(this.JournalPrefix))
                return "Log";

            // Substring match on the level name: with JournalPrefix "Error,Fatal", Error messages
            // go to the "Error" file and Info messages go to "Log".
            if(this.JournalPrefix.Contains(loggingLevel.ToString()))
                return loggingLevel.ToString();

            return "Log";
        }


        /// <summary>
        /// Minimum level that gets written; the constructor sets it to Info.
        /// </summary>
        public LoggingLevel LoggingLevel { get; set; }
    }
}
