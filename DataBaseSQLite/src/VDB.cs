/*
 * Gives the program one static entry point to SQLite in which each calling thread gets its own
 * IVDB object, stored in _threadCons under its Thread. The data-access members look up the
 * caller's object with GetCurrentThreadVDB and forward the call to it. That lookup creates and
 * connects an object on first use, hands out the main thread's object past the connection limit or
 * on failure, and waits while the object is busy. InitInstance must run after MainThread is set:
 * it connects the main thread's object, forwards that object's events to the static events, and
 * starts a timer that drops entries of stopped threads. Helpers render values as SQL literals and
 * parse them back, and a subscription list of table names decides whether the insert and update
 * calls set IsLogged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

using Torsalin.ReferenceCollector;
using Torsalin.Interfaces.Logging;
using Interfaces;

using System.Reflection;
using System.Data.SQLite;
using Torsalin.Common;
using System.IO;
using DataBaseSQLite.Properties;


namespace DataBaseSQLite
{
    public static class VDB
    {

        /// <summary>
        /// Created on first read, without a lock. Because it is static, results cached by
        /// SQLCacheExec are shared by every thread.
        /// </summary>
        public static SQLCacheContext CacheContext
        {
            get
            {
                if (cacheContext == null)
                {
                    cacheContext = new SQLCacheContext();
                }
                return cacheContext;
            }
        }

        /// <summary>
        /// Goes through GetCurrentThreadVDB, so the value belongs to the calling thread's object.
        /// That object may be the main thread's object, which other threads share.
        /// </summary>
        public static int SQLCommandTimeout
        {
            get { return GetCurrentThreadVDB().SQLCommandTimeout; }
            set { GetCurrentThreadVDB().SQLCommandTimeout = value; }
        }

        /// <summary>
        /// Set by InitInstance and used by GetObject to parse DateTime text. Until then it is null,
        /// and DateTime.Parse then uses the current culture.
        /// </summary>
        public static DateTimeFormatInfo enUSDateTimeFormat = null;

        /// <summary>
        /// Maps each thread to its connection object. Threads past the connection limit, or whose
        /// own object could not be constructed, are mapped to the main thread's object, so one IVDB
        /// can sit under several keys. Access is guarded by locking the dictionary's SyncRoot.
        /// </summary>
        private static Dictionary<Thread, IVDB> _threadCons;
        /// <summary>
        /// Given to each per-thread object that GetCurrentThreadVDB creates, and opened anew by
        /// GetSchemaTable.
        /// </summary>
        private static string _defaultConnectionString = null;
        private static ICommonMainFormComponent _CMFC = null;
        /// <summary>
        /// Must be set before InitInstance, which throws otherwise. Its entry is the fallback
        /// object in GetCurrentThreadVDB.
        /// </summary>
        private static Thread _mainThread = null;
        /// <summary>
        /// Started by InitInstance. It fires every CONST_PROCESSENDED_CHECKINTERVAL milliseconds on
        /// a thread-pool thread and runs KillZombieConnections.
        /// </summary>
        private static System.Threading.Timer _tmrZombieKiller = null;

        private static SQLCacheContext cacheContext = null;

        /// <summary>
        /// Compared with _threadCons.Count, which also counts entries that share the main thread's
        /// object. New threads get the main connection once the number of entries reaches the
        /// limit, not once that many distinct connections exist.
        /// </summary>
        public static int CONST_MAX_DATABASECONNECTIONS_COUNT = 50;
        public const int CONST_PROCESSENDED_CHECKINTERVAL = 1000; //millisec

        public const string CONST_INIXML_CONSTR = "ConStr";
        public const string CONST_INIXML_CONSTR_ADDITIONAL = "ConStrAdditional";

        public const string CONST_NODE_INITCATALOG = "InitialCatalog";
        public const string CONST_NODE_TIMEOUT = "TimeOut";
        public const string CONST_NODE_LOGIN = "Login";
        public const string CONST_NODE_PASS = "Pass";
        public const string CONST_NODE_USELP = "UseLP";
        public const string CONST_NODE_DATASOURCE = "DataSource";

        public const string CONST_NODE_USEMIRROR = "UseMirror";
        public const string CONSST_NODE_FAILOVERPARTNER = "FailoverPartner";

        public const int CONST_DEF_CONNECTIONTIMEOUT = 5;

        public static Thread MainThread
        {
            get { return _mainThread; }
            set { _mainThread = value; }
        }

        /// <summary>
        /// Calls GetCurrentThreadVDB first, which may create and connect an object for a thread
        /// that had none.
        /// </summary>
        public static bool IsConnectionOK
        {
            get { return (GetCurrentThreadVDB() == null) ? false : _threadCons[Thread.CurrentThread].IsConnectionOK; }
        }

        public static ICommonMainFormComponent CMFC
        {
            get { return _CMFC; }
            set { _CMFC = value; }
        }


        /// <summary>
        /// These are raised with a null sender and null arguments, and only for events of the main
        /// thread's object, because BindHandlers is called only from InitInstance.
        /// </summary>
        public static event EventHandler ConnectedToServer;
        public static event EventHandler DisconnectedFromServer;
        public static event EventHandler BeginConnectToServer;
        public static event DataBaseHostChangedDelegate DataHostChanged;
        public static string ConnectionString
        {
            get { return _defaultConnectionString; }
            set { _defaultConnectionString = value; }
        }

        /// <summary>
        /// Returns null instead of throwing when GetCurrentThreadVDB yields no object, unlike
        /// UserPass and the members after it.
        /// </summary>
        public static SQLiteTransaction SystemSQLTransaction
        {
            get
            {
                IVDB vdb = GetCurrentThreadVDB();
                if (vdb != null)
                {
                    return vdb.SystemSQLTransaction;
                }
                return null;
            }
        }

        public static SQLiteConnection SystemSQLConnection
        {
            get
            {
                IVDB vdb = GetCurrentThreadVDB();
                if (vdb != null)
                {
                    return vdb.SystemSQLConnection;
                }
                return null;
            }
        }

        public static string UserPass
        {
            get
            {
                IVDB vdb = GetCurrentThreadVDB();
                if (vdb != null)
                {
                    return vdb.UserPass;
                }
                // DoThreadVDBCallError throws, so the null return after it is not reached. The
                // same pattern runs through the forwarding members below.
                DoThreadVDBCallError();
                return null;
            }
        }

        public static string DataBaseHost
        {
            get
            {
                IVDB vdb = GetCurrentThreadVDB();
                if (vdb != null)
                {
                    return vdb.DataBaseHost;
                }
                DoThreadVDBCallError();
                return null;
            }
        }

        public static string SQLInstance
        {
            get
            {
                IVDB vdb = GetCurrentThreadVDB();
                if (vdb != null)
                {
                    return vdb.SQLInstance;
                }
                DoThreadVDBCallError();
                return null;
            }
        }

        public static string DataBase
        {
            get
            {
                IVDB vdb = GetCurrentThreadVDB();
                if (vdb != null)
                {
                    return vdb.DataBase;
                }
                DoThreadVDBCallError();
                return null;
            }
        }

        /// <summary>
        /// Replaces _threadCons with an empty dictionary, so entries from an earlier call are no
        /// longer tracked. It then connects the main thread's object and returns whether that
        /// connection succeeded.
        /// </summary>
        public static bool InitInstance(string p_defConString)
        {
            _defaultConnectionString = p_defConString;
            enUSDateTimeFormat = CultureInfo.GetCultureInfo("en-US").DateTimeFormat;
            _threadCons = new Dictionary<Thread, IVDB>();
            // Finds where "password" starts, or "pwd" if that is absent, ignoring case, and logs
            // only the text before it. Example: "Data Source=app.db;Password=x" is logged as "Data
            // Source=app.db;". If neither word appears, the whole string is logged.
            int i = p_defConString.ToLower().IndexOf("password");
            if (i == -1)
            {
                i = p_defConString.ToLower().IndexOf("pwd");
            }
            RC.Get<ILog>().Info("Database connecting: " + (i == -1 ? p_defConString : p_defConString.Substring(0, i)));
            IVDB mainThreadVDBSQL = new VDBSQLite(_defaultConnectionString);
            // A null MainThread throws with the resource message, after the dictionary has been
            // reset and the log line written.
            if (_mainThread != null)
            {
                _threadCons[_mainThread] = mainThreadVDBSQL;
            }
            else
            {
                throw new Exception(Resources.errNoMainThread);
            }
            // The handlers are bound before Connect, so any event the object raises while
            // connecting already reaches the static events.
            BindHandlers(mainThreadVDBSQL);
            // When a main-form component is set, it is told about the connect attempt and its
            // outcome directly, in addition to what the bound events deliver.
            if (CMFC != null)
            {
                CMFC.VDB_BeginConnectToServer(null, null);
                mainThreadVDBSQL.Connect(_defaultConnectionString);
                if (mainThreadVDBSQL.IsConnectionOK)
                {
                    CMFC.VDB_ConnectedToServer(null, null);
                }
                else
                {
                    CMFC.VDB_DisconnectedFromServer(null, null);
                }
            }
            else
            {
                mainThreadVDBSQL.Connect(_defaultConnectionString);
            }
            // The timer starts only after the first connect attempt, and its first tick comes one
            // interval later.
            _tmrZombieKiller = new System.Threading.Timer(_tmrZombieKillerTick, null, CONST_PROCESSENDED_CHECKINTERVAL, CONST_PROCESSENDED_CHECKINTERVAL);
            return mainThreadVDBSQL.IsConnectionOK;
        }

        private static void BindHandlers(IVDB p_mainThreadVDBSQL)
        {
            if (p_mainThreadVDBSQL == null) throw new ArgumentNullException();
            p_mainThreadVDBSQL.ConnectedToServer += new System.EventHandler(p_mainThreadVDBSQL_ConnectedToServer);
            p_mainThreadVDBSQL.BeginConnectToServer += new System.EventHandler(p_mainThreadVDBSQL_BeginConnectToServer);
            p_mainThreadVDBSQL.DisconnectedFromServer += new System.EventHandler(p_mainThreadVDBSQL_DisconnectedFromServer);
            p_mainThreadVDBSQL.DataHostChanged += p_mainThreadVDBSQL_DataHostChanged;
        }

        /// <summary>
        /// Disposes each stored object while holding the dictionary lock but leaves the entries in
        /// place, so later lookups still return the disposed objects. An object stored under
        /// several keys has Dispose called once per key.
        /// </summary>
        public static void ClearInstance()
        {
            lock (((ICollection)_threadCons).SyncRoot)
            {
                foreach (KeyValuePair<Thread, IVDB> p in _threadCons)
                {
                    p.Value.Dispose();
                }
            }
        }

        /// <summary>
        /// Timer callback. The state argument is not used.
        /// </summary>
        public static void _tmrZombieKillerTick(object p_obj)
        {
            KillZombieConnections();
        }

        static void p_mainThreadVDBSQL_DisconnectedFromServer(object sender, EventArgs e)
        {
            if (DisconnectedFromServer != null)
            {
                DisconnectedFromServer(null, null);
            }
        }

        static void p_mainThreadVDBSQL_BeginConnectToServer(object sender, EventArgs e)
        {
            if (BeginConnectToServer != null)
            {
                BeginConnectToServer(null, null);
            }
        }

        static void p_mainThreadVDBSQL_ConnectedToServer(object sender, EventArgs e)
        {
            if (ConnectedToServer != null)
            {
                ConnectedToServer(null, null);
            }
        }

        /// <summary>
        /// Passes on hostName and dbName, but the sender is the object of the thread running this
        /// handler, not the object that raised the event. Getting it may create an object for that
        /// thread.
        /// </summary>
        static void p_mainThreadVDBSQL_DataHostChanged(IVDB sender, string hostName, string dbName)
        {
            if (DataHostChanged != null)
            {
                DataHostChanged(GetCurrentThreadVDB(), hostName, dbName);
            }
        }

        /// <summary>
        /// Runs on the timer thread under the dictionary lock. Stopped entries are gathered first
        /// and removed in a second loop, because a Dictionary cannot be changed while it is being
        /// enumerated. An exception during the scan is swallowed, and the entries gathered before
        /// it are still removed.
        /// </summary>
        private static void KillZombieConnections()
        {
            lock (((ICollection)_threadCons).SyncRoot)
            {
                List<KeyValuePair<Thread, IVDB>> deleteThreadList = new List<KeyValuePair<Thread, IVDB>>();
                try
                {
                    foreach (KeyValuePair<Thread, IVDB> p in _threadCons)
                    {
                        // Threads whose state has the Stopped or Aborted flag are collected, also
                        // when it comes with others, such as Background or AbortRequested.
                        if ((p.Key.ThreadState & (System.Threading.ThreadState.Stopped | System.Threading.ThreadState.Aborted)) != 0)
                        {
                            deleteThreadList.Add(p);
                        }
                    }
                }
                catch { }
                // Dispose runs only for the main thread's own entry, when the main thread has no
                // entry, or when the object differs from the main thread's object.
                foreach (KeyValuePair<Thread, IVDB> p in deleteThreadList)
                {
                    // The entry is removed even if Dispose throws, so a failing connection cannot
                    // be retried on every tick. The exception still leaves the timer callback.
                    // A thread past the limit holds the main thread's connection, which stays open
                    // for the main thread and the other threads that share it.
                    try { if (p.Key == MainThread || !_threadCons.ContainsKey(MainThread) || p.Value != _threadCons[MainThread]) p.Value.Dispose(); }
                    finally { _threadCons.Remove(p.Key); }
                }
            }
        }

        /// <summary>
        /// Stores the exception on the calling thread's object, so getLastError on another thread
        /// does not see it unless the two threads share an object.
        /// </summary>
        public static void SetLastException(Exception ex)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                vdb.SetLastException(ex);
                return;
            }
            DoThreadVDBCallError();
        }

        public static System.Data.DataTable GetAllDBServers()
        {
            throw new NotImplementedException("GetAllDBServers()");
        }

        /// <summary>
        /// A leading "${basedir}", "${specialfolder=Name}" or "${tempdir}" in the data source is
        /// expanded first.
        /// </summary>
        public static string GetConnString(string p_dataSource, string p_initialCatalog, string p_failoverPartner,
            int p_timeOut,
            string p_login, string p_pass, int p_uselp)
        {
            // Only the data source is expanded. The other parts go unchanged to
            // VDBSQLite.GetConnString.
            p_dataSource = ResolveSpecialfolderPath(p_dataSource);
            return VDBSQLite.GetConnString(p_dataSource, p_initialCatalog, p_failoverPartner, p_timeOut, p_login, p_pass, p_uselp);
        }

        /// <summary>
        /// Expands one of three leading tokens and returns the rest of the text unchanged. A path
        /// without a leading token is returned as given, and an unknown special folder name yields
        /// an empty string.
        /// </summary>
        public static string ResolveSpecialfolderPath(string configPath)
        {
            string dsString = null;

            if (configPath.StartsWith("${basedir}"))
            {
                // Replace substitutes every occurrence of the token, not only the leading one.
                // GetDirectoryName gives no trailing separator, so "${basedir}\data.db" becomes
                // the assembly's folder followed by "\data.db".
                dsString = configPath.Replace("${basedir}", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            }
            else if (configPath.StartsWith("${specialfolder"))
            {
                // The folder name is the text between the first "=" and the first "}", trimmed and
                // parsed ignoring case. Example: "${specialfolder=ApplicationData}\app\data.db"
                // becomes the ApplicationData path followed by "\app\data.db".
                int bracketEnd = configPath.IndexOf("=");
                int closingTag = configPath.IndexOf("}");
                Environment.SpecialFolder sf;
                if (!Enum.TryParse(configPath.Substring(bracketEnd + 1, closingTag - bracketEnd - 1).Trim(),
                    true,
                    out sf)
                   )
                {
                    // A name that does not parse returns an empty string, not the original path.
                    return "";
                }
                dsString = Environment.GetFolderPath(sf) + configPath.Substring(closingTag + 1);
            }
            else if (configPath.StartsWith("${tempdir}"))
            {
                // Path.GetTempPath ends with a separator, so "${tempdir}data.db" needs no
                // separator of its own.
                dsString = configPath.Replace("${tempdir}", Path.GetTempPath());
            }
            else
            {
                dsString = configPath;
            }
            return dsString;
        }

        /// <summary>
        /// Returns the calling thread's object. While below CONST_MAX_DATABASECONNECTIONS_COUNT it
        /// creates, registers and connects one on first use; otherwise it hands out the main
        /// thread's object. It also stamps LastAccessTicks, clears IsLogged and waits while the
        /// object is Busy or Initing, so callers that need IsLogged must set it after this call.
        /// </summary>
        private static IVDB GetCurrentThreadVDB()
        {
            IVDB vdb = null;
            // Created here, outside the lock, if InitInstance has not run yet. InitInstance later
            // replaces it.
            if (_threadCons == null)
            {
                _threadCons = new Dictionary<Thread, IVDB>();
            }
            lock (((ICollection)_threadCons).SyncRoot)
            {
                try
                {
                    //Проверка существует ли у текущего потока объект VDBSQL
                    if (!_threadCons.ContainsKey(Thread.CurrentThread))
                    {
                        if (_threadCons.Count < CONST_MAX_DATABASECONNECTIONS_COUNT)
                        {
                            try
                            {
                                // The object is registered before Connect. If Connect throws, the
                                // catch picks the main thread's object, but the entry check below
                                // still finds this thread's own object and returns it. Only a
                                // throwing constructor leaves the thread without an own entry.
                                IVDB conn = new VDBSQLite(_defaultConnectionString);
                                //Связываить с тредом собственный объект VDBSQL
                                _threadCons[Thread.CurrentThread] = conn;
                                conn.Connect(_defaultConnectionString);
                            }
                            catch
                            {
                                vdb = _threadCons[MainThread];
                            }
                        }
                        else
                        {
                            // Past the limit the main thread's object is handed out, and it is
                            // stored under this thread's key below.
                            vdb = _threadCons[MainThread];
                        }
                    }
                    if (_threadCons.ContainsKey(Thread.CurrentThread))
                    {
                        // Refreshed on every lookup, in local-time ticks.
                        _threadCons[Thread.CurrentThread].LastAccessTicks = DateTime.Now.Ticks;
                    }
                    else
                    {
                        // This adds the main thread's connection under the current thread's key.
                        // Later lookups from this thread then skip creation and reuse the main
                        // connection. KillZombieConnections drops the entry once this thread
                        // stops, leaving the shared connection open.
                        _threadCons.Add(Thread.CurrentThread, vdb);
                    }
                    // Read back from the dictionary, so the thread's registered entry wins over
                    // any fallback chosen above.
                    vdb = _threadCons[Thread.CurrentThread];
                }
                catch (Exception)
                {
                    // Если вдруг, какая-то паника (ThreadAccessException - в .Net Compact будет со страшной силой
                    // вообще не описана в haelp - или чё то еще)
                    vdb = _threadCons[MainThread];
                }
            }


            // Locks the object itself. Threads sharing the main thread's object pass here one at a
            // time, including while one of them waits for a Busy state to end.
            lock (vdb)
            {

                // Cleared on every lookup, which is why the insert and update members set IsLogged
                // only after this method returns.
                vdb.IsLogged = false;

                switch (vdb.VDBState)
                {
                    // Closed breaks out and returns the object after the lock, while the other
                    // cases return from inside it. The caller gets the object either way.
                    case VDBElementState.Closed:
                        {
                            break;
                        }
                    case VDBElementState.Busy:
                    case VDBElementState.Initing:
                        {
                            // Polls every 50 ms, holding the object's lock, until the state is
                            // neither Busy nor Initing. The loop has no time limit.
                            while (vdb.VDBState == VDBElementState.Busy || vdb.VDBState == VDBElementState.Initing)
                            {
                                Thread.Sleep(50);
                            }
                            return vdb;
                        }
                    case VDBElementState.Error:
                    default:
                        {
                            return vdb;
                        }
                }
            }
            return vdb;
        }


        /// <summary>
        /// Holds date and time parts in unsigned 16-bit fields. FromDateTime fills them and
        /// ToDateTime builds a DateTime from them.
        /// </summary>
        public struct SYSTEMTIME
        {
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;

            public void FromDateTime(DateTime time)
            {
                wYear = (ushort)time.Year;
                wMonth = (ushort)time.Month;
                // DayOfWeek casts to 0 for Sunday through 6 for Saturday. ToDateTime ignores this
                // field, because DateTime derives the weekday from the date.
                wDayOfWeek = (ushort)time.DayOfWeek;
                wDay = (ushort)time.Day;
                wHour = (ushort)time.Hour;
                wMinute = (ushort)time.Minute;
                wSecond = (ushort)time.Second;
                wMilliseconds = (ushort)time.Millisecond;
            }
            /// <summary>
            /// The result has DateTimeKind.Unspecified. Out-of-range parts, such as a month of 0,
            /// make the DateTime constructor throw.
            /// </summary>
            public DateTime ToDateTime() { return new DateTime(wYear, wMonth, wDay, wHour, wMinute, wSecond, wMilliseconds); }
            public static DateTime ToDateTime(SYSTEMTIME time) { return time.ToDateTime(); }
        }



        /// <summary>
        /// Throws on every call, so each forwarding member that reaches it leaves by exception.
        /// </summary>
        private static void DoThreadVDBCallError()
        {
            throw new NotImplementedException();
        }


        #region ======== C O M M O N ========


        /// <summary>Формирует разделённую запятыми строку из значений, обрамлённых апострофами</summary>
        /// <param name="idColl">Значения для перечисления</param>
        /// <returns>Строка из идентификаторов</returns>
        public static string GetCommaSeparated(ICollection idColl)
        {
            // The foreach casts each element to string, so a non-string element throws
            // InvalidCastException. Example: {"a","b"} gives "'a', 'b'". The last ", " is cut off,
            // and an empty collection gives an empty string.
            StringBuilder builder = new StringBuilder();
            foreach (string element in idColl)
            {
                builder.Append('\'');
                builder.Append(element);
                builder.Append('\'');
                builder.Append(", ");
            }
            if (builder.Length > 0)
                builder.Length -= 2;
            return builder.ToString();
        } 	//getCommaSeparated


        /// <summary>Экранирует спец. символы для помещения текста внутрь sql статментов</summary>
        public static string Escape(string value)
        {
            // Doubling each apostrophe is how SQL writes one inside a quoted literal: it's becomes
            // it''s. Null is returned unchanged.
            if (value != null)
                value = value.Replace("'", "''");
            return value;
        } 	//Escape

        /// <summary>
        /// Escapes the ToString text. Null stays null.
        /// </summary>
        public static string Escape(object value)
        {
            if (value != null)
                return Escape(value.ToString());
            return null;
        }	//Escape


        /// <summary>
        /// Renders a value as an SQL literal. Null and DBNull become NULL, a NaN double becomes
        /// NULL, and byte arrays become X'..' blob literals.
        /// </summary>
        public static string GetString(object obj)
        {
            // Types are matched exactly with GetType, so each case applies only to that one type.
            // A type matched by no case falls through to the quoted ToString at the end; for
            // example, an int 5 becomes '5'.
            if (obj == null || obj is DBNull)
                return "NULL";
            // A comma decimal separator from the current culture is swapped for a point. For
            // example, 1.5m under a comma culture prints "1,5" and is written as '1.5'.
            if (obj.GetType() == typeof(decimal) || obj.GetType() == typeof(float))	// по идее для float не совсем и не всегда корректно..
                return "'" + Escape(obj.ToString().Replace(',', '.')) + "'";
            if (obj.GetType() == typeof(double))	// по идее для float не совсем и не всегда корректно..
            {
                // NaN has no SQL literal, so it is written as NULL.
                if (!Double.IsNaN((double)obj))
                    return "'" + Escape(obj.ToString().Replace(',', '.')) + "'";
                else
                    return "NULL";
            }
            // Trailing whitespace is removed first, then apostrophes at both ends are stripped,
            // then the rest is escaped. So "'abc'  " becomes 'abc', and "it's" becomes 'it''s'.
            if (obj.GetType() == typeof(System.String))
                return "'" + Escape(((String)obj).TrimEnd().Trim('\'')) + "'";
            // Written with the invariant culture as year-month-day and
            // hour:minute:second.milliseconds, so the text is the same under any culture.
            if (obj.GetType() == typeof(System.DateTime))
                return "'" + ((DateTime)obj).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            // Each byte becomes two uppercase hex digits, giving SQLite's blob literal form:
            // {0x0A, 0xFF} gives X'0AFF'.
            if (obj.GetType() == typeof(Byte[]))
            {
                StringBuilder temp = new StringBuilder("X'");
                foreach (byte b in ((Byte[])obj))
                    temp.Append(b.ToString("X2"));
                return temp.Append('\'').ToString();
            }
            return "'" + obj.ToString() + "'";
        } //getString

        /// <summary>
        /// Parses text into the requested type. DateTime uses enUSDateTimeFormat, which is set by
        /// InitInstance.
        /// </summary>
        public static object GetObject(string str, Type t)
        {
            if (t == typeof(DateTime))
            {
                return DateTime.Parse(str, enUSDateTimeFormat);
            }
            else if (t == typeof(Byte[]))
            {
                // An optional "0x" prefix is skipped, then each pair of hex digits becomes one
                // byte, so "0x0AFF" gives {0x0A, 0xFF}. An odd number of digits makes the last
                // pair read past the end of the string and throw.
                int start = 0;
                if (str.StartsWith("0x")) start = 2;
                Byte[] arr = new byte[(str.Length - start) / 2];
                int index = 0;
                for (int i = start; i < str.Length; i += 2)
                {
                    arr[index++] = Byte.Parse(str[i].ToString() + str[i + 1].ToString(),
                                              System.Globalization.NumberStyles.HexNumber);
                }
                return arr;
            }
            else if (t.IsEnum)
            {
                // Enum.Parse here is case-sensitive and accepts a member name or a numeric string.
                return Enum.Parse(t, str);
            }
            else if (t == typeof(decimal) || t == typeof(float) || t == typeof(double))
            {
                // Converts in the invariant culture after swapping "," for ".", so "1.5" (as
                // GetString writes it) and "1,5" both read as one and a half in any culture.
                return Convert.ChangeType(str.Replace(',', '.'), t, CultureInfo.InvariantCulture);
            }
            else
            {
                // Any other type is converted with the current culture.
                return Convert.ChangeType(str, t);
            }
        } //getObject
        #endregion ========== common code ========


        /// <summary>
        /// Forwards to the thread's object. The parameterless overload below also writes a debug
        /// log line and passes IsolationLevel.Unspecified.
        /// </summary>
        public static void begin(IsolationLevel p_isoLevel)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                vdb.begin(p_isoLevel);
            }
        }
        public static void begin()
        {
            RC.Get<ILog>().Debug("DataBase.VDB.beginTran");
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                vdb.begin(IsolationLevel.Unspecified);
            }
        }

        /// <summary>
        /// Reads the dictionary directly instead of calling GetCurrentThreadVDB. A thread with no
        /// entry reads false, and no connection is created for it.
        /// </summary>
        public static bool IsInTransaction
        {
            get
            {
                return _threadCons.ContainsKey(Thread.CurrentThread) && _threadCons[Thread.CurrentThread].IsInTransaction;
            }
        }

        public static void commit()
        {
            RC.Get<ILog>().Debug("DataBase.VDB.commit");
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                vdb.commit();
            }
        }

        public static void rollback()
        {
            RC.Get<ILog>().Debug("DataBase.VDB.rollback");
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                vdb.rollback();
            }
        }

        /// <summary>
        /// The callback and Key are passed unchanged to the calling thread's object.
        /// </summary>
        public static IAsyncResult BeginReadData(string p_sqlExpression, WaitCallback p_callBack, object Key)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.BeginReadData(p_sqlExpression, p_callBack, Key);
            }
            DoThreadVDBCallError();
            return null;
        }

        public static string BuildWhereStatement(ref Hashtable array)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.BuildWhereStatement(ref array);
            }
            DoThreadVDBCallError();
            return null;
        }

        public static bool CheckTableExist(string p_tableName)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.CheckTableExist(p_tableName);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool ClearAdditionalFields()
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.ClearAdditionalFields();
            }
            DoThreadVDBCallError();
            return false;
        }

        /// <summary>
        /// Connects the calling thread's object with the given string. Other threads see the change
        /// only if they share that object.
        /// </summary>
        public static bool Connect(string p_conStr)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.Connect(p_conStr);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static string DecodeException(bool p_fullText)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.DecodeException(p_fullText);
            }
            DoThreadVDBCallError();
            return null;
        }

        public static string DecodeException(string text, bool p_fullText)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.DecodeException(text, p_fullText);
            }
            DoThreadVDBCallError();
            return null;
        }

        public static bool deleteWhere(string p_tableName, string p_where)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.deleteWhere(p_tableName, p_where);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static int getAffectedRows()
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.getAffectedRows();
            }
            DoThreadVDBCallError();
            return -1;
        }

        public static string getErrorMessage(string p_msgId)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.getErrorMessage(p_msgId);
            }
            DoThreadVDBCallError();
            return null;
        }

        public static Exception getLastError()
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.getLastError();
            }
            DoThreadVDBCallError();
            return null;
        }

        public static string getLastId()
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.getLastId();
            }
            DoThreadVDBCallError();
            return null;
        }

        public static object GetServerDateTime()
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.GetServerDateTime();
            }
            DoThreadVDBCallError();
            return null;
        }

        public static string GetSystemValue(string cName, string cDefault)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.GetSystemValue(cName, cDefault);
            }
            DoThreadVDBCallError();
            return null;
        }

        public static string getSysValue(string cName)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.getSysValue(cName);
            }
            DoThreadVDBCallError();
            return null;
        }

        public static int getTblSize(string tbl_name, string where)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.getTblSize(tbl_name, where);
            }
            DoThreadVDBCallError();
            return -1;
        }

        /// <summary>
        /// Выполняет и некоторое вермя хранит SQL
        /// </summary>
        public static MyDataTable SQLCacheExec(string SQL)
        {
            // The exact SQL text is the cache key, so queries that differ only in spacing or case
            // are cached separately. A hit returns without touching the thread's connection
            // object.
            var res = CacheContext.GetCache(SQL);
            if (res == null)
            {
                IVDB vdb = GetCurrentThreadVDB();
                if (vdb != null)
                {
                    // Run on the calling thread's object and then stored, so later calls from any
                    // thread get this result while the cache holds it.
                    res = vdb.SQLExec(SQL);
                    CacheContext.SetCache(SQL, res);
                    return res;
                }
                else DoThreadVDBCallError();
                return null;
            }
            else return res;
        }

        public static string getValueByWhere(string value, string where, string tbl_name)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.getValueByWhere(value, where, tbl_name);
            }
            DoThreadVDBCallError();
            return null;
        }

        public static MyDataTable GetValuesByIDArray(string TableName, string[] IDS)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.GetValuesByIDArray(TableName, IDS);
            }
            DoThreadVDBCallError();
            return null;
        }

        public static bool InsertInto(string tbl_name, string query)
        {
            IVDB vdb = GetCurrentThreadVDB();
            // IsLogged is set after GetCurrentThreadVDB because that call clears it. It is true
            // only for a table that was passed to Subscribe. The other insert and update wrappers
            // follow the same order.
            vdb.IsLogged = isSubsribed(tbl_name);
            if (vdb != null)
            {
                return vdb.InsertInto(query);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool InsertInto(string tbl_name, string[] keys, string[] vals)
        {
            IVDB vdb = GetCurrentThreadVDB();
            vdb.IsLogged = isSubsribed(tbl_name);
            if (vdb != null)
            {
                return vdb.InsertInto(tbl_name, keys, vals);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool InsertInto(string cTable, DataRow row)
        {
            IVDB vdb = GetCurrentThreadVDB();
            vdb.IsLogged = isSubsribed(cTable);
            if (vdb != null)
            {
                return vdb.InsertInto(cTable, row);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool InsertInto(string tbl_name, ref Hashtable array)
        {
            IVDB vdb = GetCurrentThreadVDB();
            vdb.IsLogged = isSubsribed(tbl_name);
            if (vdb != null)
            {
                return vdb.InsertInto(tbl_name, ref array);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool InsertInto(string tbl_name, ref Hashtable array, bool WithAdditionalFields)
        {
            IVDB vdb = GetCurrentThreadVDB();
            vdb.IsLogged = isSubsribed(tbl_name);
            if (vdb != null)
            {
                return vdb.InsertInto(tbl_name, ref array, WithAdditionalFields);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool isError()
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.isError();
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool isExistsWhere(string tbl_name, string where)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.isExistsWhere(tbl_name, where);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static string RemoveChar(char what, string where)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.RemoveChar(what, where);
            }
            DoThreadVDBCallError();
            return null;
        }

        public static bool SetAdditionalFields(ref Hashtable array)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.SetAdditionalFields(ref array);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool SetAdditionalFields(ref Hashtable array, bool AutoClear)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.SetAdditionalFields(ref array, AutoClear);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static void SetSystemValue(string cName, string cValue)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                vdb.SetSystemValue(cName, cValue);
            }
            else DoThreadVDBCallError();
        }

        public static void setSysValue(string cName, string cValue)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                vdb.setSysValue(cName, cValue);
                return;
            }
            DoThreadVDBCallError();
        }

        public static bool SQLDMLExec(string QStr)
        {
            IVDB vdb = GetCurrentThreadVDB();
            // Line breaks are removed and case is ignored before the "insert into " test. Removing
            // them joins the words, so "insert into" followed by a line break and the table name
            // does not match.
            if (QStr.Replace("\r", "").Replace("\n", "").ToLower().StartsWith("insert into "))
            {
                // Substring(12) skips the 12 characters of "insert into ". A space and a "(" must
                // both be present, and the name ends at whichever comes first. Example: "INSERT
                // INTO [Orders] (a) VALUES (1)" leaves "[Orders] (a) VALUES (1)", the space is at
                // 8 and "(" at 9, and "[Orders]" is checked as "orders".
                string tblname = QStr.Replace("\r", "").Replace("\n", "").Substring(12);
                int i1 = tblname.IndexOf(' ');
                int i2 = tblname.IndexOf('(');
                if (i1 != -1 && i2 != -1)
                {
                    int min = Math.Min(i1 == -1 ? 999999 : i1, i2 == -1 ? 999999 : i2);
                    tblname = tblname.Substring(0, min);
                    vdb.IsLogged = isSubsribed(tblname);
                }
            }
            if (vdb != null)
            {
                return vdb.SQLDMLExec(QStr);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static MyDataTable SQLExec(string QStr)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.SQLExec(QStr);
            }
            DoThreadVDBCallError();
            return null;
        }

        public static MyDataTable SQLExec(string Table, string[] Fields, object[] Values)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.SQLExec(Table, Fields, Values);
            }
            DoThreadVDBCallError();
            return null;
        }

        public static bool SQLExec(string QStr, MyDataTable DTbl)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.SQLExec(QStr, DTbl);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool SQLExec(string QStr, DataTable DTbl)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.SQLExec(QStr, DTbl);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool trancate(string tbl_name)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.trancate(tbl_name);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static void UnUseMyTransaction()
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                vdb.UnUseMyTransaction();
                return;
            }
            DoThreadVDBCallError();
        }

        public static bool UpdateItem(string tbl_name, ref Hashtable array, string id)
        {
            IVDB vdb = GetCurrentThreadVDB();
            vdb.IsLogged = isSubsribed(tbl_name);
            if (vdb != null)
            {
                return vdb.UpdateItem(tbl_name, ref array, id);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool UpdateItemWhere(string tbl_name, ref Hashtable array, string where, int flags)
        {
            IVDB vdb = GetCurrentThreadVDB();
            vdb.IsLogged = isSubsribed(tbl_name);
            if (vdb != null)
            {
                return vdb.UpdateItemWhere(tbl_name, ref array, where, flags);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool UpdateItemWhere(string tbl_name, string[] keys, string[] vals, string where)
        {
            IVDB vdb = GetCurrentThreadVDB();
            vdb.IsLogged = isSubsribed(tbl_name);
            if (vdb != null)
            {
                return vdb.UpdateItemWhere(tbl_name, keys, vals, where);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool UpdateItems(MyDataTable Data, string selectSQL)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                return vdb.UpdateItems(Data, selectSQL);
            }
            DoThreadVDBCallError();
            return false;
        }

        /// <summary>
        /// The null literal binds to the bool? overload, because int cannot be null, so
        /// forceIsExistsWhere is passed as null.
        /// </summary>
        public static bool UpdateItemWhere(string tbl_name, ref Hashtable array, string where)
        {
            return UpdateItemWhere(tbl_name, ref array, where, null);
        }

        public static bool UpdateItemWhere(string tbl_name, ref Hashtable array, string where, bool? forceIsExistsWhere)
        {
            IVDB vdb = GetCurrentThreadVDB();
            vdb.IsLogged = isSubsribed(tbl_name);
            if (vdb != null)
            {
                return vdb.UpdateItemWhere(tbl_name, ref array, where, forceIsExistsWhere);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool UpdateItemWhereById(string tbl_name, ref Hashtable array, string where)
        {
            IVDB vdb = GetCurrentThreadVDB();
            vdb.IsLogged = isSubsribed(tbl_name);
            if (vdb != null)
            {
                return vdb.UpdateItemWhereById(tbl_name, ref array, where);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool UpdateItemWhereById(string tbl_name, ref Hashtable array, string where, bool DoInsertIfNotExist)
        {
            IVDB vdb = GetCurrentThreadVDB();
            vdb.IsLogged = isSubsribed(tbl_name);
            if (vdb != null)
            {
                return vdb.UpdateItemWhereById(tbl_name, ref array, where, DoInsertIfNotExist);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static bool UpdateItemWhereById(string tbl_name, ref Hashtable array, string where, int flags)
        {
            IVDB vdb = GetCurrentThreadVDB();
            vdb.IsLogged = isSubsribed(tbl_name);
            if (vdb != null)
            {
                return vdb.UpdateItemWhereById(tbl_name, ref array, where, flags);
            }
            DoThreadVDBCallError();
            return false;
        }

        public static void UseMyTransaction(SQLiteTransaction MyTrans, SQLiteConnection MyConn)
        {
            IVDB vdb = GetCurrentThreadVDB();
            if (vdb != null)
            {
                vdb.UseMyTransaction(MyTrans, MyConn);
                return;
            }
            DoThreadVDBCallError();
        }

        /// <summary>
        /// Opens its own connection from ConnectionString instead of using the thread's object, so
        /// it runs outside the caller's transaction. LIMIT 0 returns no rows, and KeyInfo adds key
        /// column details to the schema table. The table name goes into the SQL as given.
        /// </summary>
        public static DataTable GetSchemaTable(string sqlTableName)
        {
            using (var conn = new SQLiteConnection(ConnectionString))
            {
                using (var cmd = conn.CreateCommand())
                {
                    conn.Open();
                    cmd.CommandText = "Select * From " + sqlTableName + " Limit 0";
                    using (var reader = cmd.ExecuteReader(CommandBehavior.KeyInfo))
                    {
                        return reader.GetSchemaTable();
                    }
                }
            }
        }

        /// <summary>
        /// Names are stored without brackets and in lower case, and names checked against the list
        /// are normalized the same way. The list allows duplicates and is read and changed without
        /// a lock.
        /// </summary>
        static List<string> subcriptions = new List<string>();
        public static void Subscribe(string tableName)
        {
            subcriptions.Add(tableName.Replace("[", "").Replace("]", "").ToLower());
        }

        /// <summary>
        /// List.Remove removes only one copy, so a table subscribed twice stays subscribed until
        /// Unsubscribe has been called twice.
        /// </summary>
        public static void Unsubscribe(string tableName)
        {
            if (subcriptions.Contains(tableName.Replace("[", "").Replace("]", "").ToLower()))
            {
                subcriptions.Remove(tableName.Replace("[", "").Replace("]", "").ToLower());
            }
        }

        /// <summary>
        /// Normalizes the name the same way as Subscribe, so "[Orders]" and "orders" match.
        /// </summary>
        private static bool isSubsribed(string tableName)
        {
            tableName = tableName.Replace("[", "").Replace("]", "").ToLower();
            foreach (string s in subcriptions)
            {
                if (s == tableName) return true;
            }
            return false;
        }
    }
}
