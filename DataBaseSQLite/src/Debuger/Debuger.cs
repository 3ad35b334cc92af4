/*
 * Writes diagnostics to the console: an exception becomes a sectioned block with a sound and a
 * beep and is then passed to ILog.Error, while plain messages and SQL text get a short-time
 * header. Both Output overloads hold one shared lock so their blocks do not interleave, but the
 * OutputSQL overloads write without it. The two obsolete methods append entries to bugs.txt in the
 * application's startup folder.
 */
using System;
using System.IO;

namespace Debuger {
    public static class Debuger {
        /// <summary>
        /// Only the Output overloads take this lock, so SQL lines can appear inside a locked block.
        /// </summary>
        private static readonly object LockObject = new object();
        /// <summary>
        /// A null exception is ignored. The sound plays only when the file exists, and Play does
        /// not wait for it to finish, so the console output follows at once.
        /// </summary>
        public static void Output(Exception e) {
            if (e!=null) {
                lock (LockObject) {
                    if (File.Exists("C:/WINDOWS/Media/Windows XP - критическая ошибка.wav")) {
                        new System.Media.SoundPlayer { SoundLocation = "C:/WINDOWS/Media/Windows XP - критическая ошибка.wav"}.Play();
                    }
                    Console.WriteLine();
                    Console.WriteLine();
                    Console.WriteLine("---------------- Exception --------------");
                    Console.WriteLine("Source: " + e.Source);
                    Console.WriteLine("Data/Time: " + DateTime.Now.ToString());
                    Console.WriteLine("---------------- Message ----------------");
                    Console.WriteLine(e.Message);
                    Console.WriteLine("---------------- InnerException----------");
                    Console.WriteLine(e.InnerException);
                    Console.WriteLine("---------------- HelpLink ---------------");
                    Console.WriteLine(e.HelpLink);
                    Console.WriteLine("---------------- TargetSite -------------");
                    Console.WriteLine(e.TargetSite);
                    Console.WriteLine("---------------- StackTrace -------------");
                    Console.WriteLine(e.StackTrace);
                    Console.WriteLine("---------------- Exception --------------");
                    Console.WriteLine();
                    Console.Beep();
                    Console.WriteLine();

                    // Logging happens inside the lock and after the console block, so a slow
                    // logger holds up other Output callers.
                    Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(e);
                }
            }

        }
        public static void Output(string s) {
            lock (LockObject) {
                Console.WriteLine("--==VDB==-- {0}", DateTime.Now.ToString("t"));
                // Splits on \n only, so text with \r\n line ends keeps a trailing \r on each
                // printed line.
                foreach (var r in s.Split(new[] { "\n" }, StringSplitOptions.None)) {
                    Console.WriteLine(r);
                }
                Console.WriteLine();
            }
        }
        /// <summary>
        /// Blank or whitespace SQL prints nothing. SQL longer than 4096 characters is cut to its
        /// first 4096 with a marker appended.
        /// </summary>
        public static void OutputSQL(string sql, string transactionName) {
            if (!String.IsNullOrWhiteSpace(sql)) {
                Console.WriteLine("--==VDB==-- {0} {1}", DateTime.Now.ToString("t"), transactionName);
                Console.WriteLine(sql.Length > 4096 ? sql.Substring(0, 4096) + " ... CUT OUT more than 4096" : sql);
            }
        }
        /// <summary>
        /// Ticks are shown as decimal milliseconds: 25000 ticks over 10000 per millisecond prints
        /// 2.5. Unlike the two-argument overload, this one has no blank check.
        /// </summary>
        public static void OutputSQL(string sql, string transactionName, int ticks, string res) {
            Console.WriteLine("--==VDB==-- {0} {1} Duration: {2} ms Result: '{3}'", DateTime.Now.ToString("t"), transactionName, (decimal)ticks/TimeSpan.TicksPerMillisecond, res);
            Console.WriteLine(sql.Length>4096?sql.Substring(0,4096) + " ... CUT OUT more than 4096": sql);
        }

        ///написать в txt файл
        [Obsolete("use RC.Get<ILog>()")]
        public static void writeToLogFile(string buff)
        {
            // AppendText creates bugs.txt beside the executable when it is missing and appends
            // otherwise. Each entry is a timestamp, the text and a dashed separator.
            StreamWriter file = File.AppendText(System.Windows.Forms.Application.StartupPath + "/bugs.txt");
            file.WriteLine("\r\nДата / Время:");
            file.WriteLine(DateTime.Now);
            file.WriteLine(buff);
            file.WriteLine("\r\n----------------------------------------");
            file.Close();
        }
        [Obsolete("use RC.Get<ILog>()")]
        public static void writeToLogFile(Exception ex)
        {
            StreamWriter file = File.AppendText(System.Windows.Forms.Application.StartupPath + "/bugs.txt");
            file.WriteLine("\r\nДата / Время:");
            file.WriteLine(DateTime.Now);
            file.WriteLine(ex.Message);
            file.WriteLine("\r\n----------------------------------------");
            file.WriteLine(ex.StackTrace);
            file.WriteLine("\r\n----------------------------------------");

            // Only the first inner exception's message and stack trace are written; deeper inner
            // exceptions are not.
            if (ex.InnerException != null)
            {
                file.WriteLine(ex.InnerException.Message);
                file.WriteLine("\r\n----------------------------------------");
                file.WriteLine(ex.InnerException.StackTrace);
                file.WriteLine("\r\n----------------------------------------");
            }
            file.Close();
        }
    }
}
