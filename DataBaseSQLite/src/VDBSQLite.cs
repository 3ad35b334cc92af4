/*
 * Wraps one SQLite connection and one reused command behind IVDB, and builds SQL text by string
 * concatenation for reads, inserts, upserts and deletes. The query methods call Connect first.
 * Connect opens the connection lazily, probes it and raises connect or disconnect events only when
 * its health flag changes. Most query paths lock the connection object while they set the shared
 * command's text, and begin binds that command to a transaction so later statements run inside it
 * until commit or rollback closes the connection. Errors are kept per calling thread and read back
 * through isError and getLastError, and "additional fields" set beforehand are merged into the
 * next Hashtable-based insert or update. BeginReadData instead opens its own connection and hands
 * a data reader to a callback on the thread pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Debuger;
using Torsalin;
using Torsalin.Common;
using Torsalin.Exceptions;
using Torsalin.Interfaces.Environment;
using Torsalin.Interfaces.Logging;
using Torsalin.ReferenceCollector;
using Interfaces;
using static System.Enum;

namespace DataBaseSQLite
{
    /// <summary>
    /// Класс, реализующий интерфейс IVDB для работы с SQLite
    /// </summary>
    internal class VDBSQLite : IVDB, IDisposable
    {
        #region Fields
        /// <summary>
        /// The single connection for synchronous work, and also the lock object that SQLExec,
        /// unbufQuery, begin and commit take around the shared command. It stays assigned after a
        /// failed first Open, so the next Connect goes through its reopen branch instead of
        /// creating a new object.
        /// </summary>
        private SQLiteConnection _SQLCon;
        /// <summary>
        /// Parsed from the constructor's string and read only by UserPass; Connect(string) with a
        /// different string does not update it.
        /// </summary>
        private SQLiteConnectionStringBuilder sb;
        private BindingSource _bindSource;
        private DataSet _dataSet;
        private string _connectionString;

        private ICommonMainFormComponent _CMFC;

        /// <summary>
        /// Set by the insert methods to a fresh cGuid value or to the row's own "id", and by the
        /// update methods to the matched id when an "id" additional field is present; getLastId
        /// returns it.
        /// </summary>
        private string _lastId;

        /// <summary>
        /// True between begin (or UseMyTransaction) and commit, rollback or UnUseMyTransaction;
        /// begin does nothing while it is set.
        /// </summary>
        private bool _isInTracsation;

        /// <summary>
        /// One command reused by every SQLExec and unbufQuery call. Each call sets CommandText just
        /// before running, which is why those calls hold a lock while they do so. begin and
        /// UseMyTransaction attach a transaction to it.
        /// </summary>
        private SQLiteCommand _SQLCmd;

        /// <summary>
        /// Row count from the last unbufQuery that executed; it is not reset on failure, so
        /// getAffectedRows can return an earlier statement's count after an error.
        /// </summary>
        private int _affectedRows;

        private SQLiteTransaction _transaction;

        private string _transactionName;

        /// <summary>
        /// Health flag, set only after a successful open or probe and cleared on failure. Connect
        /// compares against it so that ConnectedToServer and DisconnectedFromServer fire only on
        /// transitions.
        /// </summary>
        private bool _IsConnectionOK;

        /// <summary>
        /// Extra column/value pairs merged into the next InsertInto(table, ref Hashtable) and the
        /// Hashtable-based updates. Filled by SetAdditionalFields and emptied by
        /// ClearAdditionalFields, by any unbufQuery error, and by commit and rollback.
        /// </summary>
        private Hashtable _additionalFieldsHash = new Hashtable();

        /// <summary>
        /// When true, the insert and update methods clear the additional fields right after merging
        /// them, so the fields apply to one statement only.
        /// </summary>
        private bool _autoClear;

        private long _lastAccessTicks;

        /// <summary>
        /// Last exception per calling thread, so one thread's failure does not show up in another
        /// thread's isError; read and written only through lastError and IsError.
        /// </summary>
        private readonly Dictionary<Thread, Exception> lastErrorDictionary = new Dictionary<Thread, Exception>();

        private bool initilized = false;

        /// <summary>
        /// Таймаут на выполнение запросов в секундах
        /// </summary>
        private const int CommandTimeout = 600;

        #region lastdataSource
        /// <summary>
        /// Data source last reported through DataHostChanged; MonitorDataSourceChanged compares
        /// against it so the event fires only when the value changes.
        /// </summary>
        private string _lastDataSource;
        #endregion
        #endregion

        #region Properties
        #region IVDB implementation
        /// <summary>
        /// Признак того, что необходимо логировать запросы к БД
        /// </summary>
        public bool IsLogged { get; set; }

        /// <summary>
        /// Пароль для подключения к БД
        /// </summary>
        public string UserPass {
            // Comes from the string given to the constructor, not from the live connection.
            get { return sb.Password; }
        }

        /// <summary>
        /// Таймаут запроса на выполнение в секундах
        /// </summary>
        public int SQLCommandTimeout
        {
            get
            {
                // Before the first successful Connect there is no command, so 30 is reported; once
                // the command is created it carries CommandTimeout, 600 seconds.
                return _SQLCmd == null
                           ? 30
                           : _SQLCmd.CommandTimeout;
            }
            set
            {
                // Needs _SQLCmd, which exists only after Connect has succeeded once. The value
                // lasts until the command is recreated, for example by UnUseMyTransaction followed
                // by Connect, which puts back 600.
                _SQLCmd.CommandTimeout = value;
            }
        }

        /// <summary>
        /// Текст последнего запроса к БД
        /// </summary>
        public string LastQuery { get; private set; }

        /// <summary>
        /// Признак ошибки запроса
        /// </summary>
        private bool IsError
        {
            get
            {
                // A thread with no entry, or with a null entry left by a cleared error, has no
                // error.
                if (lastErrorDictionary.TryGetValue(Thread.CurrentThread, out Exception e))
                {
                    if(null == e) return false;
                    return true;
                }
                return false;
            }
            set
            {
                // Setting false also wipes this thread's stored exception.
                if(!value)
                {
                    lastError = null;
                    return;
                }
                // Setting true keeps an exception that is already stored. The catch blocks
                // therefore assign lastError first and IsError second without losing the real
                // exception; with nothing stored, a bare Exception marks the error.
                if (!IsError)
                {
                    lastError = new Exception();
                }
            }
        }

        private Exception lastError
        {
            get
            {
                if(lastErrorDictionary.TryGetValue(Thread.CurrentThread, out Exception e))
                {
                    return e;
                }
                return null;
            }
            set
            {
                // Each thread gets its own key. Entries are overwritten and never removed, so a
                // null value stands for a cleared error.
                if(lastErrorDictionary.ContainsKey(Thread.CurrentThread))
                {
                    lastErrorDictionary[Thread.CurrentThread] = value;
                }
                else
                {
                    lastErrorDictionary.Add(Thread.CurrentThread, value);
                }
            }
        }


        public VDBElementState VDBState
        {
            get
            {
                if (_SQLCon == null) return VDBElementState.Closed;
                // The reported state follows the connection: no connection, or any state not
                // listed, gives Closed; Connecting gives Initing; Executing and Fetching give
                // Busy.
                switch (_SQLCon.State)
                {
                    case ConnectionState.Open:
                        if(initilized)
                        {
                            return VDBElementState.Initing;
                        }
                        return VDBElementState.Opened;
                    case ConnectionState.Connecting:
                        return VDBElementState.Initing;
                    case ConnectionState.Executing:
                    case ConnectionState.Fetching:
                        return VDBElementState.Busy;
                    default : 
                        return VDBElementState.Closed;
                }
            }
            
        }

        /// <summary>
        /// Словарь дополнительны полей
        /// </summary>
        public Hashtable AdditionalFields
        {
            get { return _additionalFieldsHash; }
        }

        /// <summary>
        /// Строка подключения к БД
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return _connectionString;
            }
            set { _connectionString = value; }
        }



        /// <summary>
        /// Состояние подключения к БД
        /// </summary>
        public bool IsConnectionOK
        {
            get { return _IsConnectionOK; }
        }

        /// <summary>
        /// Транзакция
        /// </summary>
        public SQLiteTransaction SystemSQLTransaction
        {
            get { return _transaction; }
        }

        /// <summary>
        /// Объект соединения
        /// </summary>
        public SQLiteConnection SystemSQLConnection
        {
            get { return _SQLCon; }
        }

        /// <summary>
        /// Получить или установить главный компонент представления 
        /// </summary>
        public ICommonMainFormComponent CMFC
        {
            get { return _CMFC; }
            set { _CMFC = value; }
        }

        /// <summary>
        /// Признак выполнения в транзакции
        /// </summary>
        public bool IsInTransaction
        {
            get { return _isInTracsation; }
        }

        /// <summary>
        /// Хост SQL сервера
        /// </summary>
        public string DataBaseHost
        {
            get
            {
                if (_SQLCon != null)
                {
                    // Keeps the part before the first backslash, so "host\inst" gives "host";
                    // without a backslash the whole DataSource is returned.
                    string source = _SQLCon.DataSource;
                    if (source.Contains("\\"))
                    {
                        source = source.Substring(0, source.IndexOf('\\'));
                    }
                    return source;
                }
                return null;
            }
        }

        /// <summary>
        /// Экземпляр SQL сервера
        /// </summary>
        public string SQLInstance
        {
            get
            {
                if (_SQLCon != null)
                {
                    return _SQLCon.DataSource;
                }
                return null;
            }
        }

        /// <summary>
        /// База данных
        /// </summary>
        public string DataBase
        {
            get { return _SQLCon != null ? _SQLCon.Database : null; }
        }

        /// <summary>
        /// Время последнего обращения к экземпляру
        /// </summary>
        public long LastAccessTicks
        {
            get { return _lastAccessTicks; }
            set { _lastAccessTicks = value; }
        }
        #endregion
        #endregion

        #region Events
        /// <summary>
        /// Событие, возникающее при разрыве соединения
        /// </summary>
        public event EventHandler DisconnectedFromServer;

        /// <summary>
        /// Событие, возникающее при подключении
        /// </summary>
        public event EventHandler ConnectedToServer;

        /// <summary>
        /// Событие, возникающее при начале соединения
        /// </summary>
        public event EventHandler BeginConnectToServer;
        public event DataBaseHostChangedDelegate DataHostChanged;
        #endregion

        #region Constructors
        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="_conString">Строка подключения к БД</param>
        public VDBSQLite(string _conString)
        {
            // The builder parses the string only to serve UserPass.
            sb = new SQLiteConnectionStringBuilder(_conString);
            // Stored even when empty; in that case the early return leaves _bindSource and
            // _dataSet null.
            _connectionString = _conString;
            if (string.IsNullOrEmpty(_conString))
            {
                return;
            }
            _bindSource = new BindingSource();
            _dataSet = new DataSet();
            _SQLCmd = null;
        }

        /// <summary>
        /// Деструктор
        /// </summary>
        public void Dispose()
        {
            // Each resource is disposed and its field set to null, so a later call, for example
            // from the finalizer, skips whatever is already released.
            if (_dataSet != null)
            {
                _dataSet.Dispose();
                _dataSet = null;
            }

            if (_bindSource != null)
            {
                _bindSource.Dispose();
                _bindSource = null;
            }

            if (_SQLCmd != null)
            {
                _SQLCmd.Dispose();
                _SQLCmd = null;
            }

            if (_SQLCon != null)
            {
                // Closes the connection before disposing it; Disconnect swallows any error, so
                // disposal carries on.
                Disconnect();
                _SQLCon.Dispose();
                _SQLCon = null;                
            }

            //Отправляем событие, сигнализирующее о закрытии соединения с сервером
            if (DisconnectedFromServer != null)
                DisconnectedFromServer(null, null);

            // Detaching the handlers after raising the event keeps a second Dispose from raising
            // it again.
            DisconnectedFromServer = null;
        }

        /// <summary>
        /// Финализатор
        /// </summary>
        ~VDBSQLite()
        {
            // Runs the same teardown as Dispose, including raising DisconnectedFromServer if
            // handlers are still attached.
            Dispose();
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Получить строку подключения
        /// </summary>
        /// <param name="p_dataSource">сервер</param>
        /// <param name="p_initialCatalog">БД</param>
        /// <param name="p_failoverPartner">зеркально</param>
        /// <param name="p_timeOut">таймаут</param>
        /// <param name="p_login">пользователь</param>
        /// <param name="p_pass">пароль</param>
        /// <param name="p_uselp"></param>
        /// <returns></returns>
        public static string GetConnString(string p_dataSource, 
            string p_initialCatalog, 
            string p_failoverPartner, 
            int p_timeOut, 
            string p_login, 
            string p_pass,
            int p_uselp)
        {
            // the program's connections take no part in an ambient transaction: Mono's WCF client leaves one
            // on its pool threads, and a connection enlisted in it would hold the write lock for good
            return "Data Source=" + p_dataSource + ";Enlist=false";
        }
        #endregion


        #region IVDB implementation
        /// <summary>
        /// Получение соединения
        /// </summary>
        /// <returns></returns>
        public SQLiteConnection GetSqlConnection()
        {
            return _SQLCon;
        }

        /// <summary>
        /// Проверяет, что таблица существует в БД
        /// </summary>
        /// <param name="TableName">Имя проверяемой таблицы</param>
        /// <returns>true - если таблица существует, иначе - false</returns>
        public bool CheckTableExist(string TableName)
        {
            if (VDB.SQLExec(String.Format("select name from pragma_table_info('"+VDB.Escape(TableName)+"')")).Rows.Count != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Возвращает серверную дату\время
        /// </summary>
        /// <returns></returns>
        public object GetServerDateTime()
        {
            // Queries only when the last Connect succeeded, and returns null otherwise or when the
            // query gives no table. The first cell of the first row is converted to DateTime.
            if (_IsConnectionOK)
            {
                MyDataTable dt = VDB.SQLExec("select getdate()");
                if (dt != null)
                {
                    return Convert.ToDateTime(dt.Rows[0][0]);
                }
            }
            return null;
        }

        /// <summary>
        /// Получить значение из системной таблицы
        /// </summary>
        /// <param name="cName">Имя системного параметра</param>
        /// <returns>Значение параметра (VARCHAR(50))</returns>
        public string getSysValue(string cName)
        {
            // Reads the first matching row of _Settings; returns null when nothing matches or the
            // query fails.
            MyDataTable dt = SQLExec("select cValue from _Settings where cName='" + VDB.Escape(cName) + "'");

            if (dt != null && dt.Count() > 0)
            {
                return dt.Rows[0]["cValue"].ToString();
            }
            return null;
        }

        /// <summary>
        /// Получить системный параметр
        /// </summary>
        /// <param name="cName">Имя параметра</param>
        /// <param name="cDefault"></param>
        /// <returns></returns>
        public string GetSystemValue(string cName, string cDefault)
        {
            //Проверяем, что запись с указанным именем существует
            MyDataTable dt = SQLExec("Select Value from _SystemValues where Name='" + VDB.Escape(cName) + "'");
            // On a failed select the default is returned without inserting, so a broken connection
            // writes nothing. When no row matches, the default is stored and returned: name "X"
            // with default "1" inserts ("X","1") and returns "1".
            if (!isError())
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.GC(0, 0).ToString();
                }
                VDB.SQLExec("insert into _SystemValues (Name,Value) Values ('" + VDB.Escape(cName) + "','" + VDB.Escape(cDefault) + "')");
                return cDefault;
            }
            return cDefault;
        }

        /// <summary>
        /// Raises DataHostChanged when the connection's data source differs from the one last
        /// reported. A connection that is not broken updates _lastDataSource on a change. A broken
        /// one clears it and reports null, and only once, because a second call finds the value
        /// already empty.
        /// </summary>
        void MonitorDataSourceChanged(SQLiteConnection sqlConnection)
        {
            if (sqlConnection != null)
            {
                if (sqlConnection.State != ConnectionState.Broken || sqlConnection.State == ConnectionState.Closed)
                {
                    if (_lastDataSource != sqlConnection.DataSource)
                    {
                        _lastDataSource = sqlConnection.DataSource;
                        if (DataHostChanged != null)
                            DataHostChanged(this, _lastDataSource, sqlConnection.Database);
                    }
                    return;
                }
            }
            if (!string.IsNullOrEmpty(_lastDataSource))
            {
                _lastDataSource = null;
                if (DataHostChanged != null)
                    DataHostChanged(this, _lastDataSource, sqlConnection.Database);
            }
        }

        /// <summary>
        /// Подключается к серверу с переданной строкой подключения и если строка не передана,
        /// то с установленной.
        /// </summary>
        /// <param name="ConStr">Строка подключения</param>
        /// <returns>да/нет</returns>
        public bool Connect(string ConStr)
        {
            // если строка подключения не установлена, то задаем ошибку
            if (ConStr == null)
            {
                // Returns without touching the connection; the message goes into this thread's
                // error slot.
                lastError = new Exception("Строка подключения к базе данных не установлена!");
                return false;
            }
            //нет ошибки
            lastError = null;
            // Clearing at the start means isError after this call describes only this attempt;
            // SQLDMLExec relies on that.
            IsError = false;
            bool NoError = false; // типа ошибки тоже нет

            //Если соединение к SQL-серверу не создано, создаем его
            // но только если мы не пытаемся подключится к уже подключенной БД
            if (_SQLCon == null)
            {
                // First stage: the connection object is created and opened once. It stays assigned
                // even if Open fails, so the next call takes the reopen branch below.
                _SQLCon = new SQLiteConnection(ConStr);
                try
                {
                    //Отправляем событие, сигнализирующее о начале соединения с сервером
                    if (BeginConnectToServer != null)
                        BeginConnectToServer(null, null);
                    _SQLCon.Open();
                    NoError = true;
                }
                catch (Exception ex)
                {
                    lastError = ex;
                    IsError = true;
                    lastError = ex;
                    _IsConnectionOK = false;
                    var exception = ex as SQLiteException;
                    // One specific error code is logged as a warning that names the data source;
                    // every other failure is logged as an error.
                    if (exception != null && exception.ErrorCode == -2147467260)
                    {
                        RC.Get<ILog>().Warn(
                            string.Format("Не удалось подключится к SQL серверу {0}", _SQLCon.DataSource));
                    }
                    else
                    {
                        RC.Get<ILog>().Error(ex);
                    }
                    MonitorDataSourceChanged(_SQLCon);
                    return false;
                }
                // The shared command is created only after a successful open, and it gets the
                // 600-second timeout.
                _SQLCmd = _SQLCon.CreateCommand();
                _SQLCmd.CommandTimeout = CommandTimeout;
            }

            //Проверяем соединено лм текущее SQL-соединение, если нет, то соединяем
            if (_SQLCon.State == ConnectionState.Connecting)
            {
                // Polls every 100 ms until the connection leaves the Connecting state.
                while (_SQLCon.State == ConnectionState.Connecting)
                {
                    Thread.Sleep(100);
                }
            }
            // Second stage: reopens a connection object that exists but is not open, for example
            // after commit or rollback closed it or after the first Open failed.
            if (_SQLCon.State != ConnectionState.Open)
            {
                //Если строка подключения не пустая, то подключаемся
                try
                {
                    //Отправляем событие, сигнализирующее о начале соединения с сервером
                    if (!_IsConnectionOK)
                    {
                        if (BeginConnectToServer != null)
                            BeginConnectToServer(null, null);
                    }

                    _SQLCon.Open();

                    //Проверяем доступ к БД
                    using (SQLiteCommand cmd = _SQLCon.CreateCommand())
                    {
                        // A trivial query confirms that the database answers, not just that Open
                        // returned.
                        cmd.CommandText = "select Date()";
                        cmd.ExecuteNonQuery();
                    }
                    NoError = true;
                }
                catch (Exception ex)
                {
                    var exception = ex as SQLiteException;
                    if (exception != null && exception.ErrorCode == -2146232060)
                    {
                        RC.Get<ILog>().Warn(
                            string.Format("Не удалось подключится к SQL серверу {0}", _SQLCon.DataSource));
                    }
                    else
                    {
                        RC.Get<ILog>().Error(ex);
                    }
                    lastError = ex;
                    IsError = true;
                    lastError = ex;
                    // DisconnectedFromServer fires only when the connection was healthy before
                    // this failure, so repeated failures raise it once.
                    if (DisconnectedFromServer != null)
                        if (_IsConnectionOK)
                        {
                            _IsConnectionOK = false;
                            DisconnectedFromServer(null, null);
                        }
                    _IsConnectionOK = false;
                    MonitorDataSourceChanged(_SQLCon);
                    return false;
                }
            }
            else
            {
                // An already open connection still needs the shared command before any query can
                // set CommandText on it.
                if (_SQLCmd == null)
                {
                    _SQLCmd = _SQLCon.CreateCommand();
                    _SQLCmd.CommandTimeout = CommandTimeout;
                }
            }

            //Т.к. подключение проходит в 2 этапа, соединение ставится только после того,
            //как оно непосредственно проходит
            if (NoError && !_IsConnectionOK)
            {
                // NoError is set only when this call actually opened the connection, so an already
                // open connection never raises ConnectedToServer here. The event fires once per
                // change from unhealthy to healthy.
                _IsConnectionOK = true;
                if (ConnectedToServer != null)
                    ConnectedToServer(null, null);
                MonitorDataSourceChanged(_SQLCon);
            }
            return true;
        }
     

        /// <summary>
        /// Разрыв соединения
        /// </summary>
        private void Disconnect()
        {
            try
            {
                if (_SQLCon != null)
                {
                    // The state is tested as a flag, so any state that includes Open gets closed;
                    // errors from Close are ignored.
                    if ((_SQLCon.State & ConnectionState.Open) == ConnectionState.Open)
                    {
                        _SQLCon.Close();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Возвращает IsError
        /// </summary>
        /// <returns></returns>
        public bool isError()
        {
            return IsError;
        }
        
        /// <summary>
        /// Произвести выборку из БД
        /// </summary>
        /// <param name="QStr">Текст запроса</param>
        /// <returns>таблица результатов выборки</returns>
        public MyDataTable SQLExec(string QStr)
        {
            try
            {
                if (Connect(_connectionString))
                {
                    MyDataTable MyDTbl = new MyDataTable();
                    // The lock covers both setting CommandText and filling the table, because
                    // every query path writes to the same shared command.
                    lock (_SQLCon)
                    {
                        _SQLCmd.CommandText = QStr;
                        using (SQLiteDataAdapter da = new SQLiteDataAdapter(_SQLCmd))
                        {
                            da.Fill(MyDTbl);
                        }
                    }

                    return MyDTbl;
                }
                return null;
            }
            catch (ThreadAbortException E)
            {
                // An aborted thread gets null, and no error is recorded.
                return null;
            }
            catch (Exception ex)
            {
                lastError = ex;
                IsError = true;
                // Logs the query, the exception and the current stack trace together.
                RC.Get<ILog>().Error(QStr + Environment.NewLine + ex.ToString() + Environment.NewLine + new StackTrace().ToString());

                // Walks the exception and its inner exceptions. If any of them is an
                // ExternalException with one specific error code, a TorsalinException with a
                // timeout message is thrown instead of returning null. SQLiteException derives
                // from ExternalException through DbException, so it is covered.
                do
                {
                    var exception = ex as ExternalException;
                    if (exception != null && exception.ErrorCode == -2147467259)
                    {
                        throw new TorsalinException( "Не удалось получить ответ от базы данных за отведённое время. Повторите попытку позже.");
                    }
                    ex = ex.InnerException;
                } while (ex != null);
                // Any other failure returns null and keeps the error for this thread.
                return null;
            }
        }

        private int GetTicksFrom(int t)
        {
            int tNow = Environment.TickCount;
            if (t <= tNow)
            {
                return (tNow - t);
            }
            return int.MaxValue - t + tNow;
        }

        /// <summary>
        /// Произвести выборку из БД
        /// </summary>
        /// <param name="QStr">Текст запроса</param>
        /// <param name="DTbl">Таблица результатов выборки</param>
        /// <returns>да/нет</returns>
        public bool SQLExec(string QStr, DataTable DTbl)
        {
            try
            {
                if (Connect(_connectionString))
                {
                    // Locks the same object as the other overloads that lock _SQLCon.
                    // Monitor.Enter with the ref flag lets the finally block release only a lock
                    // that was actually taken.
                    object loker = _SQLCon;
                    bool acquireLock = false;
                    try
                    {
                        Monitor.Enter(loker, ref acquireLock);
                        _SQLCmd.CommandText = QStr;
                        SQLiteDataAdapter da = new SQLiteDataAdapter(_SQLCmd);
                        da.Fill(DTbl);
                        da.Dispose();
                    }
                    finally
                    {
                        if (acquireLock)
                            Monitor.Exit(loker);
                    }
                    return true;
                }
                // A failed Connect has already stored its exception; this keeps it and only marks
                // the error.
                IsError = true;
                return false;
            }
            catch (ThreadAbortException E)
            {
                // Logged as a warning; returns false without setting the thread's error.
                RC.Get<ILog>().Warn("Выполнение запроса было прервано");
                return false;
            }
            catch (Exception ex)
            {
                lastError = ex;
                IsError = true;
                return false;
            }
        }

        /// <summary>
        /// Установка дополнительных полей
        /// </summary>
        /// <param name="array">Хэш дополнительных полей</param>
        /// <returns></returns>
        public bool SetAdditionalFields(ref Hashtable array)
        {
            // Entries are copied over existing keys, so a key set twice keeps its last value. The
            // caller's table is then emptied, which is why it is passed by ref.
            if (array == null) return false;
            foreach (DictionaryEntry de in array)
            {
                AdditionalFields[de.Key] = de.Value;
            }
            array.Clear();
            return true;
        }

        /// <summary>
        /// Установка дополнительных полей
        /// </summary>
        /// <param name="array">Хэш дополнительных полей</param>
        /// <param name="AutoClear"></param>
        /// <returns></returns>
        public bool SetAdditionalFields(ref Hashtable array, bool AutoClear)
        {
            if (SetAdditionalFields(ref array))
            {
                // The auto-clear flag changes only when the copy succeeded, that is, when the
                // table was not null.
                _autoClear = AutoClear;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Очистка списка дополнительных полей
        /// </summary>
        /// <returns></returns>
        public bool ClearAdditionalFields()
        {
            // Returns whether anything was removed. _autoClear is reset only when the table was
            // already empty; a clear that removes entries leaves the flag as it was.
            if (AdditionalFields.Count > 0)
            {
                AdditionalFields.Clear();
                return true;
            }
            _autoClear = false;
            return false;
        }

        /// <summary>
        /// Добавление записи в таблицу
        /// </summary>
        /// <param name="query">Запрос на добавление записи</param>
        /// <returns>да/нет</returns>
        public bool InsertInto(string query)
        {
            // The query text runs as given; success means at least one affected row.
            LastQuery = query;
            if (IsLogged) logActions();
            return (unbufQuery(LastQuery) > 0);
        }

        /// <summary>
        /// Добавление записи в таблицу
        /// </summary>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <param name="keys">массив полей</param>
        /// <param name="vals">массив даанных</param>
        /// <returns>да/нет</returns>
        public bool InsertInto(string tbl_name, string[] keys, string[] vals)
        {
            // Keys and vals are read pairwise by index, so vals needs at least as many entries as
            // keys.
            if (keys == null || vals == null) return false;
            int max = keys.Length;
            // _lastId gets a fresh cGuid value, although that value is not among the inserted
            // columns.
            _lastId = cGuid.Guid();
            string newNames = null;
            string newData = null;

            // Both lists are built with a leading comma that is cut off below: keys {"a","b"} give
            // ",a,b", which becomes "a,b".
            for (int i = 0; i < max; i++)
            {
                newNames = newNames + "," + keys[i];
                newData = newData + "," + VDB.GetString(vals[i]);
            }
            if (newData.Length > 0) newData = newData.Substring(1);
            if (newNames.Length > 0) newNames = newNames.Substring(1);

            LastQuery = "insert into " + tbl_name + "(" + newNames + ") values(" + newData + ")";
            if (IsLogged) logActions();
            return (unbufQuery(LastQuery) > 0);
        }

        /// <summary>
        /// Вставка строки из DataRow в БД
        /// </summary>
        /// <param name="cTable"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool InsertInto(string cTable, DataRow row)
        {
            // Copies every column of the row, null and DBNull values included, into a Hashtable
            // and inserts it with the additional fields merged in.
            Hashtable filter = new Hashtable();
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                filter[row.Table.Columns[i].ColumnName] = row.ItemArray[i];
            }
            return InsertInto(cTable, ref filter);
        }
        /// <summary>
        /// Добавление записи в таблицу
        /// </summary>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <param name="array">Хэш-массив полей и записей</param>
        /// <param name="WithAdditionalFields">Учитывать дополнительные поля (false только для внутреннего использования)</param>
        /// <returns>Да/нет</returns>
        public bool InsertInto(string tbl_name, ref Hashtable array, bool WithAdditionalFields)
        {
            if (array == null) return false;
            string newNames = null;
            string newData = null;

            bool FirstItem = true;

            _lastId = cGuid.Guid();
            // Additional fields come first in the column list, and fields with null or empty
            // values are left out.
            if (WithAdditionalFields && AdditionalFields != null && AdditionalFields.Count > 0)
            {
                foreach (DictionaryEntry myDE in AdditionalFields)
                {
                    var strValue = myDE.Value == null ? String.Empty : myDE.Value.ToString();
                    //Если добавляем поля в таблицу _Object_Fields,то поле "id" заменяем на _lastId
                    if (myDE.Key.ToString()=="id") strValue = _lastId;
                    if (strValue != String.Empty)
                    {
                        // FirstItem is shared with the loop over array, so the comma logic spans
                        // both sources.
                        if (FirstItem)
                        {
                            FirstItem = false;
                            newNames += myDE.Key;
                            newData += "'" + VDB.Escape(strValue) + "'";
                        }
                        else
                        {
                            newNames = newNames + "," + myDE.Key;
                            newData = newData + ",'" + VDB.Escape(strValue) + "'";
                        }
                    }
                }
                // Cleared after merging only when auto-clear is on; without it, the same fields go
                // into every later insert and update.
                if (_autoClear)
                    ClearAdditionalFields();
            }

            foreach (DictionaryEntry myDE in array)
            {
                // Null values are kept and become NULL through GetString, but values whose text is
                // empty are dropped. Names and values are appended in the same pass, so they stay
                // aligned whatever order the Hashtable yields.
                if (myDE.Value == null || myDE.Value.ToString() != "")
                {
                    if (FirstItem)
                    {
                        FirstItem = false;
                        newNames = newNames + myDE.Key;
                        newData = newData + GetString(myDE.Value);
                    }
                    else
                    {
                        newNames = newNames + "," + myDE.Key;
                        newData = newData + "," + GetString(myDE.Value);
                    }
                }
            }
            // An explicit "id" in the data replaces the generated _lastId, so getLastId reports
            // the id that was actually inserted.
            if (array.Contains("id"))
                _lastId = Convert.ToString(array["id"]);
            // Empties the caller's table before the statement runs, whether or not the statement
            // succeeds.
            array.Clear();

            LastQuery = "insert into " + tbl_name + "(" + newNames + ") values(" + newData + ")";
            if (IsLogged) logActions();
            return (unbufQuery(LastQuery) > 0);
        }

        /// <summary>
        /// Добавление записи в таблицу
        /// </summary>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <param name="array">Хэш-массив полей и записей</param>
        /// <returns>Да/нет</returns>
        public bool InsertInto(string tbl_name, ref Hashtable array)
        {
            return InsertInto(tbl_name, ref array, true);
        }


        /// <summary>
        /// Удалить запись из таблицы
        /// </summary>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <param name="where">Условие отбора записей</param>
        /// <returns>да/нет</returns>
        public bool deleteWhere(string tbl_name, string where)
        {
            // Any row count, zero included, counts as success; callers who need to know whether
            // the statement failed check isError().
            LastQuery = "delete from " + tbl_name + " where " + where;
            if (IsLogged) logActions();
            return (unbufQuery(LastQuery) >= 0);
        }

        /// <summary>
        /// Очистка таблицы
        /// </summary>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <returns>да/нет</returns>
        public bool trancate(string tbl_name)
        {
            // Same success rule as deleteWhere: zero affected rows still returns true.
            LastQuery = "TRUNCATE TABLE " + tbl_name;
            if (IsLogged) logActions();
            return (unbufQuery(LastQuery) >= 0);
        }

        /// <summary>
        /// Преобразование объекта в строку
        /// </summary>
        /// <param name="obj">объект</param>
        /// <returns>строка</returns>
        public string GetString(object obj)
        {
            // Null and DBNull become the unquoted literal NULL; every other value is returned
            // quoted.
            if (obj == null || obj is DBNull) return "NULL";
            // Decimal and float get their commas replaced by dots, so 1,5 formatted under a
            // comma-decimal culture becomes '1.5'. Strings, further down, lose trailing whitespace
            // and any leading or trailing single quotes before escaping: "'ab'  " becomes 'ab'.
            if (obj.GetType() == typeof(Decimal) || obj.GetType() == typeof(float))
                return "'" + VDB.Escape(obj.ToString().Replace(',', '.')) + "'";
            else if (obj.GetType() == typeof(double))
            {
                // NaN has no SQL literal, so it is written as NULL.
                if (double.IsNaN((double)obj))
                    return "NULL";
                else
                    return "'" + VDB.Escape(obj.ToString().Replace(',', '.')) + "'";
            }
            else if (obj.GetType() == typeof(string))
                return "'" + VDB.Escape(obj.ToString().TrimEnd(null).Trim(new char[] { '\'' })) + "'";
            else if (obj.GetType() == typeof(DateTime))
                return "'" + ((DateTime)obj).ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture) + "'";
            else if (obj.GetType() == typeof(byte[]))
            {
                // Byte arrays become a SQLite hex blob literal with two uppercase digits per byte,
                // so {0x0A, 0xFF} gives X'0AFF'. DateTime, just above, is written with the
                // invariant yyyy-MM-dd HH:mm:ss.fff pattern.
                StringBuilder sb = new StringBuilder("X'");
                foreach (byte b in (byte[])obj)
                {
                    sb.Append(b.ToString("X2"));
                }
                return sb.Append('\'').ToString();
            }
            // Other types, such as int or bool, are written from ToString() and quoted, so 5
            // becomes '5'.
            return "'" + VDB.Escape(obj.ToString()) + "'";

        }
        /// <summary>
        /// Преобразовывает строку в объект
        /// </summary>
        /// <param name="str"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public object GetObject(string str, Type t)
        {
            // Dates are parsed with VDB.enUSDateTimeFormat, and enums by name or number through
            // Enum.Parse.
            if (t == typeof(DateTime))
            {
                return DateTime.Parse(str, VDB.enUSDateTimeFormat);
            }
            else if (t.IsEnum)
                    return Parse(t, str);
            // Only decimal and float get the comma-to-dot replacement with the invariant culture,
            // so "1,5" becomes 1.5m; other types convert with the current culture.
            if (t == typeof(Decimal) || t == typeof(float))
                return Convert.ChangeType(str.Replace(',', '.'), t, System.Globalization.CultureInfo.InvariantCulture);
            return Convert.ChangeType(str, t);
        }

        /// <summary>
        /// Получение ID последней добавленной записи
        /// </summary>
        /// <returns>строка</returns>
        public string getLastId()
        {
            return _lastId;
        }

        /// <summary>
        /// Возвращает размер записей в таблице, соответсвующих условию выбора
        /// </summary>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <param name="where">Условие отбора записей</param>
        /// <returns>Кол-во</returns>
        public int getTblSize(string tbl_name, string where)
        {
            // Returns the first cell as the count, or 0 when the query fails or returns nothing,
            // so a failed query looks the same as an empty match.
            string strQuery = "select count(*) from " + tbl_name + " where " + where;
            MyDataTable dt = SQLExec(strQuery);
            if (dt != null && dt.Count() > 0)
            {
                return Convert.ToInt32(dt.Rows[0][0]);
            }
            return 0;
        }

        /// <summary>
        /// Очистить строку от знаков
        /// </summary>
        /// <param name="what">Очищаемый знак</param>
        /// <param name="where">Входная строка</param>
        /// <returns>Очищенная строка</returns>
        public string RemoveChar(char what, string where)
        {
            if (!string.IsNullOrEmpty(where))
            {
                string strBuffer = where;
                // Removes every occurrence: ('-', "a-b-c") returns "abc". Null or empty input is
                // returned unchanged.
                int iPos = strBuffer.IndexOf(what);
                while (iPos != -1)
                {
                    strBuffer = strBuffer.Remove(iPos, 1);
                    iPos = strBuffer.IndexOf(what);
                }
                return strBuffer;
            }
            return where;

        }

        /// <summary>
        /// Проверка существования записи в таблице
        /// </summary>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <param name="where">Условие отбора записей</param>
        /// <returns>да/нет</returns>
        public bool isExistsWhere(string tbl_name, string where)
        {
            // True only when at least one row matches. A failed count reads as absent, which sends
            // the upsert methods to their insert branch.
            if (getTblSize(tbl_name, where) == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Обновить значение поля, если оно есть, иначе добавить
        /// </summary>
        /// <param name="tableName">Имя таблицы</param>
        /// <param name="keys">Массив имён полей</param>
        /// <param name="vals">Массив значений полей</param>
        /// <param name="where">Условие отбора записей</param>
        /// <returns>да/нет</returns>
        public bool UpdateItemWhere(string tableName, string[] keys, string[] vals, string where)
        {
            // The first pair is written without a comma and the rest with one, so keys must have
            // at least one entry and vals at least as many entries as keys.
            if (keys == null || vals == null || string.IsNullOrEmpty(where)) return false;
            if (isExistsWhere(tableName, where))
            {
                int max = keys.Length;
                string setStatement = "";
                // Each value is quoted as text after VDB.Escape, and null gives NULL: keys
                // {"a","b"} with vals {"1",null} give a='1',b=NULL.
                if (vals[0] != null)
                    setStatement += keys[0] + "='" + VDB.Escape(vals[0]) + "'";
                else
                    setStatement += keys[0] + "=NULL";
                for (int i = 1; i < max; i++)
                {
                    if (vals[i] != null)
                        setStatement = setStatement + "," + keys[i] + "='" + VDB.Escape(vals[i]) + "'";
                    else
                        setStatement = setStatement + "," + keys[i] + "=NULL";
                }

                LastQuery = "update " + tableName + " set " + setStatement + " where " + where;
                if (IsLogged) logActions();
                // Success needs at least one updated row.
                return (unbufQuery(LastQuery) > 0);
            }
            else
            {
                // No matching row: the same pairs are inserted, and the where clause is not added
                // to the new row.
                return InsertInto(tableName, keys, vals);
            }

        }

        /// <summary>
        /// Обновить значение поля, если оно есть, иначе добавить
        /// </summary>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <param name="array">Хэш-массив полей и новых записей</param>
        /// <param name="where">Условие отбора записей</param>
        /// <returns>да/нет</returns>
        public bool UpdateItemWhereById(string tbl_name, ref Hashtable array, string where)
        {
            if (array == null || string.IsNullOrEmpty(where) || array.Count < 1) return false;
            // Only the first matching row's id is read, because " limit 1" is appended to the
            // condition; if no row is found, the data goes to InsertInto with the additional
            // fields.
            object tempID = VDB.getValueByWhere("id", where + " limit 1", tbl_name); ;
            if (tempID != null)
            {
                string setStatement = "";

                bool FirstItem = true;

                if (AdditionalFields != null && AdditionalFields.Count > 0)
                {
                    foreach (DictionaryEntry myDE in AdditionalFields)
                    {

                        // An "id" additional field is not written into the SET list; it only
                        // points _lastId at the matched row.
                        if (myDE.Key.ToString() == "id")
                        {
                            _lastId = tempID.ToString();
                        }
                        else
                        {
                            var strValue = myDE.Value == null ? String.Empty : myDE.Value.ToString();
                            if (strValue != String.Empty)
                            {
                                if (FirstItem)
                                {
                                    setStatement = setStatement + myDE.Key + "='" + VDB.Escape(strValue) + "'";
                                    FirstItem = false;
                                }
                                else
                                {
                                    setStatement = setStatement + "," + myDE.Key + "='" + VDB.Escape(strValue) + "'";
                                }
                            }
                        }
                    }

                    if (_autoClear)
                        ClearAdditionalFields();
                }

                foreach (DictionaryEntry myDE in array)
                {
                    // Unlike the bool? overload, null and empty values are skipped here, so this
                    // method cannot set a column to NULL.
                    if (myDE.Value != null && myDE.Value.ToString() != "")
                    {
                        if (FirstItem)
                        {
                            FirstItem = false;
                            setStatement = setStatement + myDE.Key + " = ";
                        }
                        else
                        {
                            setStatement = setStatement + "," + myDE.Key + " = ";
                        }
                        setStatement = setStatement + GetString(myDE.Value);
                    }
                }
                array.Clear();
                LastQuery = "update " + tbl_name + " set " + setStatement + " where " + where;
                if (IsLogged) logActions();
                return (unbufQuery(LastQuery) > 0);
            }
            else
            {
                return InsertInto(tbl_name, ref array);
            }
        }

        /// <summary>
        /// Обновить значение поля, если оно есть, иначе добавить
        /// </summary>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <param name="array">Хэш-массив полей и новых записей</param>
        /// <param name="where">Условие отбора записей</param>
        public bool UpdateItemWhere(string tbl_name, ref Hashtable array, string where)
        {
            // Passing null means: update when a row matches, otherwise insert.
            return UpdateItemWhere(tbl_name, ref array, where, (bool?)null);
        }

        /// <summary>
        /// Обновить значение поля, если оно есть, иначе добавить
        /// </summary>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <param name="array">Хэш-массив полей и новых записей</param>
        /// <param name="where">Условие отбора записей</param>
        /// <param name="forceIsExistsWhere">Не проверять наличие записей с переданным условием, выполнить insert, если записей нет</param>
        /// <returns>Да/нет</returns>
        public bool UpdateItemWhere(string tbl_name, ref Hashtable array, string where, bool? forceIsExistsWhere)
        {
            if (array == null || string.IsNullOrEmpty(where) || array.Count < 1) return false;
            bool exists = isExistsWhere(tbl_name, where);
            // Only an explicit false suppresses the insert when nothing matches; null and true
            // both insert.
            if (!exists && forceIsExistsWhere != null && forceIsExistsWhere.Value == false)
            {
                return false;
            }
            if (exists)
            {
                string setStatement = "";

                bool FirstItem = true;

                if (AdditionalFields != null && AdditionalFields.Count > 0)
                {
                    foreach (DictionaryEntry myDE in AdditionalFields)
                    {

                        if (myDE.Key.ToString() == "id")
                        {
                            // With an "id" additional field, _lastId is read from the matching row
                            // through VDB.getValueByWhere instead of being written.
                            _lastId = VDB.getValueByWhere("id", where, tbl_name);
                        }
                        else
                        {
                            var strValue = myDE.Value == null ? String.Empty : myDE.Value.ToString();
                            if (strValue != String.Empty)
                            {
                                if (FirstItem)
                                {
                                    setStatement = setStatement + myDE.Key + "='" + VDB.Escape(strValue) + "'";
                                    FirstItem = false;
                                }
                                else
                                {
                                    setStatement = setStatement + "," + myDE.Key + "='" + VDB.Escape(strValue) + "'";
                                }
                            }
                        }
                    }

                    if (_autoClear)
                        ClearAdditionalFields();
                }

                // Every entry is written, including null as NULL and empty strings as '', unlike
                // the ById variants, which skip them.
                foreach (DictionaryEntry myDE in array)
                {
                    if (FirstItem)
                    {
                        FirstItem = false;
                        setStatement = setStatement + myDE.Key + " = ";
                    }
                    else
                    {
                        setStatement = setStatement + "," + myDE.Key + " = ";
                    }
                    setStatement = setStatement + GetString(myDE.Value);
                }
                array.Clear();
                LastQuery = "update " + tbl_name + " set " + setStatement + " where " + where;
                if (IsLogged) logActions();
                return (unbufQuery(LastQuery) > 0);
            }
            else
            {
                return InsertInto(tbl_name, ref array);
            }
        }

        /// <summary>
        /// Обновить значение поля, если оно есть, иначе добавить
        /// </summary>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <param name="array">Хэш-массив полей и новых записей</param>
        /// <param name="where">Условие отбора записей</param>
        /// <param name="DoInsertIfNotExist">Производить insert в таблицу, если она не существует</param>
        public bool UpdateItemWhereById(string tbl_name, ref Hashtable array, string where, bool DoInsertIfNotExist)
        {
            if (array == null || string.IsNullOrEmpty(where) || array.Count < 1) return false;
            // Works like the limit-1 overload, except that the condition is used as given and an
            // insert happens only when DoInsertIfNotExist is true. Otherwise a missing row returns
            // false and leaves the array intact.
            object tempID = VDB.getValueByWhere("id", where, tbl_name); ;
            if (tempID != null)
            {
                string setStatement = "";

                bool FirstItem = true;

                if (AdditionalFields != null && AdditionalFields.Count > 0)
                {
                    foreach (DictionaryEntry myDE in AdditionalFields)
                    {

                        if (myDE.Key.ToString() == "id")
                        {
                            _lastId = tempID.ToString();
                        }
                        else
                        {
                            var strValue = myDE.Value == null ? String.Empty : myDE.Value.ToString();
                            if (strValue != String.Empty)
                            {
                                if (FirstItem)
                                {
                                    setStatement = setStatement + myDE.Key + "='" + VDB.Escape(strValue) + "'";
                                    FirstItem = false;
                                }
                                else
                                {
                                    setStatement = setStatement + "," + myDE.Key + "='" + VDB.Escape(strValue) + "'";
                                }
                            }
                        }
                    }

                    if (_autoClear)
                        ClearAdditionalFields();
                }

                foreach (DictionaryEntry myDE in array)
                {
                    if (myDE.Value != null && myDE.Value.ToString() != "")
                    {
                        if (FirstItem)
                        {
                            FirstItem = false;
                            setStatement = setStatement + myDE.Key + " = ";
                        }
                        else
                        {
                            setStatement = setStatement + "," + myDE.Key + " = ";
                        }
                        setStatement = setStatement + GetString(myDE.Value);
                    }
                }
                array.Clear();
                LastQuery = "update " + tbl_name + " set " + setStatement + " where " + where;
                if (IsLogged) logActions();
                return (unbufQuery(LastQuery) > 0);
            }
            else if (DoInsertIfNotExist)
            {
                return InsertInto(tbl_name, ref array);
            }
            return false;
        }

        /// <summary>
        /// Обновить значение поля, если оно есть, в противном случае автоматически сгенерировать "id"
        /// </summary>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <param name="array">Хэш-массив полей и новых записей</param>
        /// <param name="where">Условие отбора записей</param>
        /// <param name="flags">Флаг обновления, см. struct UpdateFlags</param>
        public bool UpdateItemWhereById(string tbl_name, ref Hashtable array, string where, int flags)
        {
            if (array == null || string.IsNullOrEmpty(where) || array.Count < 1) return false;
            // Uses this class's getValueByWhere, which returns the value text without querying
            // when the condition is written exactly as "id=<value>".
            string tempID = getValueByWhere("id", where, tbl_name);
            if (!string.IsNullOrEmpty(tempID))
            {
                // Bit 1 leaves an existing row untouched: the array is cleared and true returned.
                // Otherwise the update goes through the null-forced UpdateItemWhere, which checks
                // for the row again.
                if ((flags & 1) > 0)
                {
                    array.Clear();
                    return true;
                }
                return UpdateItemWhere(tbl_name, ref array, where);
            }
            // Bit 2 stops a missing row from being inserted: the array is cleared and false
            // returned. With flags 3, nothing is ever written.
            if ((flags & 2) > 0)
            {
                array.Clear();
                return false;
            }
            return InsertInto(tbl_name, ref array);
        }

        /// <summary>
        /// Обновляет запись в таблице, если не существует, то добавляет новую запись, используя значение id в качестве уникального идентификатора
        /// </summary>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <param name="array">Хэш-массив полей и новых записей</param>
        /// <param name="where">Условие отбора записей</param>
        /// <param name="flags">Флаг обновления, см. struct UpdateFlags</param>
        public bool UpdateItemWhere(string tbl_name, ref Hashtable array, string where, int flags)
        {
            if (array == null || string.IsNullOrEmpty(where) || array.Count < 1) return false;
            bool exists = isExistsWhere(tbl_name, where);
            if (exists)
            {
                if ((flags & 1) > 0)
                {
                    array.Clear();
                    return true;
                }
                return UpdateItemWhere(tbl_name, ref array, where);
            }
            if ((flags & 2) > 0)
            {
                array.Clear();
                return false;
            }
            // Before inserting, an "id" is generated with cGuid unless the caller supplied one, so
            // the new row gets an id even when none was given.
            if (!array.ContainsKey("id")) array["id"] = cGuid.Guid();
            return InsertInto(tbl_name, ref array);
        }

        /// <summary>
        /// Обновление записи
        /// </summary>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <param name="array">Хэш-массив полей и новых записей</param>
        /// <param name="id">Идентификатор редактируемой записи</param>
        /// <returns>да/нет</returns>
        public bool UpdateItem(string tbl_name, ref Hashtable array, string id)
        {
            if (array == null || array.Count < 1) return false;
            // A null id means a new row. Otherwise the update-or-insert matches on id = '<id>'.
            if (id != null)
            {
                return UpdateItemWhere(tbl_name, ref array, "id = '" + VDB.Escape(id) + "'");
            }
            return InsertInto(tbl_name, ref array);
        }

        /// <summary>
        /// Обновление записей
        /// </summary>
        /// <param name="Data">Таблица с данными,которые необходимо вставить/изменить</param>
        /// <param name="selectSQL">Запрос, который выполнится перед вставкой/изменением данных</param>
        /// <returns>да/нет</returns>
        public bool UpdateItems(MyDataTable Data, string selectSQL)
        {
            // The command builder derives the update and insert statements from the select.
            SQLiteDataAdapter adapter = new SQLiteDataAdapter(selectSQL, _SQLCon);
            SQLiteCommandBuilder builder = new SQLiteCommandBuilder(adapter);

            try
            {
                if (Connect(this.ConnectionString))
                {
                    // Set the DataAdapter property of the CommandBuilder.
                    builder.DataAdapter = adapter;

                    // Set the SelectCommand.Transaction property to 
                    // the new transaction.
                    adapter.SelectCommand.Transaction = _transaction;

                    // Ensure the UpdateCommand and InsertCommand objects are defined.
                    adapter.UpdateCommand = builder.GetUpdateCommand();
                    adapter.InsertCommand = builder.GetInsertCommand();

                    using (adapter)
                    {
                        // The path depends on whether the lowercase word "where" appears after the
                        // first character of the select. If it does, a single statement is built
                        // from the select's where clause, the generated UPDATE text up to its
                        // WHERE, and the generated INSERT text, with parameters @p1, @p2 and so on
                        // bound from the first row of Data in column order. If it does not, the
                        // adapter applies every changed row of Data.
                        bool isExists = selectSQL.IndexOf("where") > 0;
                        if (isExists)
                        {
                            string selectWhere = selectSQL.Substring(selectSQL.IndexOf("where"));
                            string updateSQL = adapter.UpdateCommand.CommandText.Substring(0, adapter.UpdateCommand.CommandText.IndexOf("WHERE")) + selectWhere;

                            string tstSQL = "if exists(" + selectSQL + ")\n" + updateSQL + "\nelse\n" + adapter.InsertCommand.CommandText;

                            SQLiteCommand cmd = _SQLCon.CreateCommand();
                            cmd.Transaction = _transaction;
                            cmd.CommandText = tstSQL;
                            int count = 1;
                            foreach (DataColumn column in Data.Columns)
                            {
                                cmd.Parameters.Add(new SQLiteParameter("@p" + count++, Data.Rows[0][column]));
                            }
                            cmd.ExecuteNonQuery();
                            builder.Dispose();
                        }
                        else
                        {
                            adapter.Update(Data);
                        }
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // Errors are written to the debug output and kept as this thread's last error.
                Debuger.Debuger.Output(ex);
                SetLastException(ex);
                return false;
            }
        }

        /// <summary>
        /// Произвести выборку из БД
        /// </summary>
        /// <param name="QStr">Текст запроса</param>
        /// <param name="DTbl">Таблица результатов выборки</param>
        /// <returns>да/нет</returns>
        public bool SQLExec(string QStr, MyDataTable DTbl)
        {
            try
            {
                if (Connect(_connectionString))
                {
                    object loker = "locker";

                    bool acquireLock = false;
                    try
                    {
                        Monitor.Enter(loker, ref acquireLock);
                        _SQLCmd.CommandText = QStr;
                        SQLiteDataAdapter da = new SQLiteDataAdapter(_SQLCmd);
                        da.Fill(DTbl);
                        da.Dispose();
                    }
                    finally
                    {
                        if (acquireLock)
                           Monitor.Exit(loker);
                    }
                    return true;
                }
                // As in the DataTable overload, the error stored by the failed Connect is kept.
                IsError = true;
                return false;
            }
            catch (Exception ex)
            {
                lastError = ex;
                IsError = true;
                return false;
            }
        }

        /// <summary>
        /// Формирование условия выборки "where" по переданному списку
        /// </summary>
        /// <param name="array">Список условий</param>
        /// <returns>Условие выборки</returns>
        public string BuildWhereStatement(ref Hashtable array)
        {
            // Null or empty tables give null. Entries with null or empty values are skipped, so
            // {a:1, b:""} gives a='1', and a table holding only empty values gives an empty
            // string.
            if (array == null || array.Count < 1) return null;
            bool FirstItem = true;
            string where = "";
            foreach (DictionaryEntry myDE in array)
            {
                if (myDE.Value != null && myDE.Value.ToString() != "")
                {
                    if (FirstItem)
                    {
                        where = where + myDE.Key + "=" + GetString(myDE.Value);
                        FirstItem = false;
                    }
                    else
                    {
                        where = where + " and " + myDE.Key + "=" + GetString(myDE.Value);
                    }
                }
            }
            return where;
        }

        /// <summary>
        /// Выполнить SQL - запрос
        /// </summary>
        /// <param name="QStr">Запрос</param>
        /// <returns>да, если нет ошибки</returns>
        public bool SQLDMLExec(string QStr)
        {
            // unbufQuery calls Connect again, and Connect clears this thread's error first, so
            // !IsError reports on this statement only.
            if (Connect(_connectionString))
            {
                LastQuery = QStr;
                if (IsLogged) logActions();
                unbufQuery(QStr);
                return !IsError;
            }
            IsError = true;
            return false;
        }

        /// <summary>
        /// Произвести неПсевдонимную выборку из БД
        /// </summary>
        /// <param name="sql_query">Текст запроса</param>
        /// <returns>количество записей в таблице результатов</returns>
        private int unbufQuery(string sql_query)
        {
            // Up to two attempts, used only when a SQLiteException escapes from Connect or from
            // the locked block. An error from ExecuteNonQuery itself is caught inside and returns
            // 0 at once, without a retry.
            int retries=2;
            while (retries>0)
            {
                try
                {
                    if (Connect(_connectionString))
                    {
                        lock (_SQLCon)
                        {
                            _SQLCmd.CommandText = sql_query;
                            try
                            {
                                _affectedRows = _SQLCmd.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                lastError = ex;
                                IsError = true;
                                // Any failure drops the pending additional fields so they do not
                                // carry over into the next statement.
                                ClearAdditionalFields();
                                RC.Get<ILog>().Error(sql_query + Environment.NewLine + ex + Environment.NewLine + new StackTrace());
                                return 0;
                            }
                            return _affectedRows;
                        }
                    }
                    // Connect failed: 0 rows, and Connect's error is kept.
                    return 0;
                }
                catch (SQLiteException ex)
                {
                    retries--;
                    RC.Get<ILog>().Error(ex);
                    ClearAdditionalFields();
                    lastError = ex;
                    IsError = true;
                }
                catch (Exception ex)
                {
                    ClearAdditionalFields();
                    lastError = ex;
                    IsError = true;
                    return 0;
                }
            }
            // Reached when both attempts failed with a SQLiteException.
            return 0;
        }

        /// <summary>
        /// Получить колв-о записей затронутых запросом
        /// </summary>
        /// <returns></returns>
        public int getAffectedRows()
        {
            return _affectedRows;
        }

        /// <summary>
        /// Получение значения поля из таблицы, удовлетворяющей условию
        /// </summary>
        /// <param name="value">Имя поля</param>
        /// <param name="where">Условие отбора записей</param>
        /// <param name="tbl_name">Имя таблицы</param>
        /// <returns>Значение</returns>
        public string getValueByWhere(string value, string where, string tbl_name)
        {
            // Shortcut: when the condition is exactly "<field>=<text>" with no spaces around the
            // name, the right-hand text is returned as is, without a query. ("id", "id='7'")
            // returns "'7'", quotes included, while "id = '7'" runs a select because its left part
            // is "id ".
            string[] exp = where.Split('=');
            if (exp.Length == 2 && exp[0] == value)
            {
                return exp[1];
            }
            else
            {
                MyDataTable dt = SQLExec("select " + value + " from " + tbl_name + " where " + where);
                if (dt != null && dt.Count() > 0)
                {
                    // The first row's first column as text; null when nothing matches or the query
                    // fails.
                    return dt.Rows[0][0].ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Выбор записей из таблицы по массиву условий с ключём i двумерного массива 'IDS'
        /// </summary>
        /// <param name="IDS">массив (в том числе и одномерный) идентификаторов записей из таблицы</param>
        /// <returns>таблица результатов выборки</returns>
        public MyDataTable GetValuesByIDArray(string TableName, string[] IDS)
        {
            string s = "";
            // Each id is quoted by GetString and prefixed with ", ", and the leading comma is cut
            // below, so {"a","b"} gives 'a', 'b' inside in (...). An empty array selects the whole
            // table.
            foreach (string t in IDS)
            {
                s = s + ", " + GetString(t);
            }
            if (s.Length > 0)
            {
                s = s.Substring(1);
                return SQLExec("select * from " + TableName + " where id in (" + s + ")");
            }
            return SQLExec("select * from " + TableName);
        }

        /// <summary>
        /// Выбор записей из таблицы с учётом указанных полей и значений
        /// </summary>
        /// <param name="Table">имя таблицы</param>
        /// <param name="Fields">массив полей</param>
        /// <param name="Values">массив соответствующих им значений</param>
        /// <returns></returns>
        public MyDataTable SQLExec(string Table, string[] Fields, object[] Values)
        {
            string s = "";
            // Builds field = value pairs, each followed by " and ". Cutting the last four
            // characters removes the trailing "and " and leaves a space: {"a","b"} with {1,"x"}
            // gives a = '1' and b = 'x' . Fields.Length drives the loop, so Values needs at least
            // as many entries.
            for (int i = 0; i < Fields.Length; i++)
            {
                s = s + Fields[i] + " = " + GetString(Values[i]) + " and ";
            }
            if (s.Length > 0)
            {
                s = s.Substring(0, s.Length - 4);
                return SQLExec("select * from " + Table + " where " + s);
            }
            return SQLExec("select * from " + Table);
        }

        /// <summary>
        /// Получить сообщение об ошибке
        /// </summary>
        /// <returns>сообщение</returns>
        public Exception getLastError()
        {
            return lastError;
        }

        /// <summary>
        /// Установить последнюю ошибку
        /// </summary>
        /// <param name="ex">Exception</param>
        public void SetLastException(Exception ex)
        {
            // Stores the exception first, so that setting IsError keeps it instead of a blank
            // placeholder.
            lastError = ex;
            IsError = true;
        }

        /// <summary>
        /// Получить сообщение об ошибке
        /// </summary>
        /// <param name="msg_id">Код ошибки</param>
        /// <returns>Сообщение</returns>
        public string getErrorMessage(string msg_id)
        {
            // Looks up the message text stored in _Constraints under the given name; returns null
            // when it is not found.
            MyDataTable dt = SQLExec("select value from _Constraints where name='" + VDB.Escape(msg_id) + "'");
            if (dt != null && dt.Count() > 0)
            {
                return dt.Rows[0]["value"].ToString();
            }
            return null;
        }

        /// <summary>
        /// Декодирование выбрасываемое запросом исключения
        /// </summary>
        /// <param name="text">Текст ошибки</param>
        /// <param name="bFullText">true - выводить полный текст сообщения, иначе только декодированную часть</param>
        /// <returns>Сообщение</returns>
        public string DecodeException(string text, bool bFullText)
        {
            string ErrorMessage = text;
            string tStr = ErrorMessage;
            // The checks run in order and the first match wins, so a message that mentions both
            // FOREIGN and NULL maps to the list-selection text. When nothing matches, the original
            // text is returned.
            if (ErrorMessage.IndexOf("FOREIGN") != -1)
            {
                tStr = "Необходимо выбрать значение из списков";
            }
            else
                if (ErrorMessage.IndexOf("NULL") != -1)
                {
                    tStr = "Не заполнены обязательные поля";
                }
                else
                    if (ErrorMessage.IndexOf("converting") != -1)
                    {
                        tStr = "Не верно указаны значения";
                    }
                    else 
                        if (ErrorMessage.IndexOf("onstraint failed") != -1 || ErrorMessage.IndexOf("duplicate") != -1 || ErrorMessage.IndexOf("уникальн") != -1 || ErrorMessage.IndexOf("повторяющийся") > 0)
                        {
                            tStr = "Нельзя добавлять повторяющиеся записи";
                        }
                        else
                            if (ErrorMessage.IndexOf("CHECK") != -1 || ErrorMessage.IndexOf("UNIQUE KEY") != -1)
                            {
                                // Takes the name between the quote before "CK_ and the next quote:
                                // a message containing "CK_Qty" yields CK_Qty, which is then
                                // looked up as a stored message.
                                int i = ErrorMessage.IndexOf("\"CK_");
                                int j = ErrorMessage.IndexOf("\"", i + 1);
                                tStr = VDB.getErrorMessage(ErrorMessage.Substring(i + 1, j - i - 1));
                            }
                            else
                                if (ErrorMessage.Contains("out-of-range datetime"))
                                {
                                    tStr = "Введено слишком большое или слишком маленькое значение для даты";
                                }
                                else
                                    if (ErrorMessage.Contains("The batch has been aborted"))
                                    {
                                        // Keeps only the first line of the message.
                                        tStr = ErrorMessage.Substring(0, ErrorMessage.IndexOf("\r\n"));
                                    }
                                    else
                                        if (tStr == null)
                                        {
                                            tStr = ErrorMessage;
                                        }
            // bFullText wraps the decoded text in a fixed prefix, with the text in double quotes.
            if (bFullText)
            {
                tStr = "При добавлении\\изменении информации возникла ошибка:\n\"" + tStr + "\"";
            }
            return tStr;
        }

        /// <summary>
        /// Декодирование выбрасываемое запросом исключения
        /// </summary>
        /// <param name="bFullText">true - выводить полный текст сообщения, иначе только декодированную часть</param>
        /// <returns>Сообщение</returns>
        public string DecodeException(bool bFullText)
        {
            Exception Err = getLastError();
            // Needs an error stored for the calling thread, because Err.Message is read directly.
            return DecodeException(Err.Message, bFullText);
        }

        /// <summary>
        /// Обновить значение параметра в системной таблице
        /// </summary>
        /// <param name="cName">Имя параметра</param>
        /// <param name="cValue">Значение параметра (VARCHAR(50))</param>
        public void setSysValue(string cName, string cValue)
        {
            // The value goes through GetString, so null stores NULL. A missing name changes
            // nothing, unlike SetSystemValue, which inserts.
            SQLExec("update _Settings set cValue=" + GetString(cValue) + " where cName='" + VDB.Escape(cName) + "'");
        }

        /// <summary>
        /// Добавление системного параметра
        /// </summary>
        /// <param name="cName">Имя параметра</param>
        /// <param name="cValue">Значение параметра</param>
        public void SetSystemValue(string cName, string cValue)
        {
            Hashtable value = new Hashtable();
            value["Name"] = cName;
            value["Value"] = cValue;
            // Passes the name and value to VDB.UpdateItemWhere with a condition on Name.
            VDB.UpdateItemWhere("_SystemValues", ref value, "Name='" + VDB.Escape(cName) + "'");
        }
        /// <summary>
        /// Создать транзакцию
        /// </summary>
        public void begin(IsolationLevel IsoLevel)
        {
            // Only one transaction at a time: a call made while one is active, including one
            // attached by UseMyTransaction, does nothing.
            if (!_isInTracsation)
            {
                if (Connect(ConnectionString))
                {
                    _transactionName = "tR" + DateTime.Now.Ticks;
                    lock (_SQLCon)
                    {
                        // Binding the shared command to the transaction makes every later SQLExec
                        // and unbufQuery run inside it until commit or rollback.
                        _transaction = _SQLCon.BeginTransaction();
                        _SQLCmd.Connection = _SQLCon;
                        _SQLCmd.Transaction = _transaction;
                        _isInTracsation = true;
                    }
                }
            }
        }

        /// <summary>
        /// Создать транзакцию с уровнем по умолчанию
        /// </summary>
        public void begin()
        {
            begin(IsolationLevel.Unspecified);
        }

        /// <summary>
        /// Закрыть транзакцию с подтверждением
        /// </summary>
        public void commit()
        {
            // Pending additional fields are dropped whether or not a transaction is active.
            ClearAdditionalFields();
            if (_isInTracsation)
            {
                try
                {
                    lock (_SQLCon)
                    {
                        _transaction.Commit();
                        _isInTracsation = false;
                        _transactionName = "";
                        // The connection is closed after the commit. The next Connect reopens it
                        // through its second stage without raising ConnectedToServer.
                        _SQLCon.Close();
                    }
                }
                catch (Exception ex) // если не выполняется в транзакции
                {
                    lastError = ex;
                    IsError = true;
                    RC.Get<ILog>().Error(ex);
                    // A failed commit is logged and rolled back, and the commit's exception stays
                    // as this thread's error.
                    rollback();
                }
            }
        }

        /// <summary>
        /// Закрытие транзакции с откатом
        /// </summary>
        public void rollback()
        {
            ClearAdditionalFields();
            if (_isInTracsation)
            {
                try
                {
                    lock ("locker")
                    {
                        _transaction.Rollback();
                        _isInTracsation = false;
                        _transactionName = "";
                        _SQLCon.Close();
                    }
                }
                catch (Exception ex)
                {
                    // A failed rollback is only logged; it is not stored as the thread's error.
                    RC.Get<ILog>().Error(ex);
                }
            }
        }

        /// <summary>
        /// Выполнять запросы только в рамках переданных транзакции и соединения
        /// </summary>
        /// <param name="MyTrans">Транзакция</param>
        /// <param name="MyConn">Соединение</param>
        public void UseMyTransaction(SQLiteTransaction MyTrans, SQLiteConnection MyConn)
        {
            // Attaches an outside connection and transaction to the shared command. _SQLCon is
            // left as it is, and begin does nothing while this is in effect.
            _isInTracsation = true;
            _SQLCmd.Connection = MyConn;
            _SQLCmd.Transaction = MyTrans;
        }

        /// <summary>
        /// Не использовать переданную транзакцию
        /// </summary>
        public void UnUseMyTransaction()
        {
            // Tears everything down as Dispose does and raises DisconnectedFromServer, but keeps
            // the handlers and recreates the binding source and data set, so the next Connect
            // builds a fresh connection and command.
            if (_dataSet != null)
            {
                _dataSet.Dispose();
                _dataSet = null;
            }

            if (_bindSource != null)
            {
                _bindSource.Dispose();
                _bindSource = null;
            }

            if (_SQLCmd != null)
            {
                _SQLCmd.Dispose();
                _SQLCmd = null;
            }

            if (_SQLCon != null)
            {
                Disconnect();
                _SQLCon.Dispose();
                _SQLCon = null;
            }

            //Отправляем событие, сигнализирующее о закрытии соединения с сервером
            if (DisconnectedFromServer != null)
                DisconnectedFromServer(null, null);

            _isInTracsation = false;
            _bindSource = new BindingSource();
            _dataSet = new DataSet();
            _SQLCon = null;
        }

        /// <summary>
        /// Асинхронный вызов метода ExecuteReader
        /// </summary>
        /// <param name="SqlExpression"></param>
        /// <param name="CallBack">Метод для обработки DataReader.</param>
        /// <param name="Key">Ключ, который будет передан в callback</param>   
        public IAsyncResult BeginReadData(string SqlExpression, WaitCallback CallBack, object Key)
        {
            IAsyncResult asr = null;
            if (Connect(_connectionString))
            {
                try
                {
                    // An empty statement is reported through the callback on the calling thread,
                    // and the method returns null.
                    if (String.IsNullOrEmpty(SqlExpression))
                    {
                        CallBack(new VDBAsyncResult(new Exception(), Key));
                        return null;
                    }

                    // The read runs on its own connection rather than _SQLCon, so it does not hold
                    // the shared command. The connection string gets an extra option appended
                    // unless it is already present.
                    string dss = _connectionString;
                    if (!dss.Contains("Asynchronous Processing=true"))
                        dss = dss + "; Asynchronous Processing=true";

                    SQLiteConnection LCon = null;
                    // Two attempts to open; the second failure is rethrown to the outer catch.
                    for (int i = 0; i < 2; i++)
                    {
                        try
                        {
                            LCon = new SQLiteConnection(dss);
                            LCon.Open();
                            break;
                        }
                        catch (Exception ex)
                        {
                            if (i == 1)
                                throw ex;
                        }
                    }

                    SQLiteCommand cmd = new SQLiteCommand(SqlExpression, LCon);
                    SQLiteDataReader HDR;
                    try
                    {
                        // CloseConnection ties the private connection's lifetime to the reader, so
                        // closing the reader closes LCon.
                        HDR = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    }
                    catch
                    {
                        cmd.Dispose();
                        LCon.Dispose();
                        throw;
                    }
                    // Disposing the command leaves the open reader usable. The callback receives
                    // the reader on a thread pool thread and is responsible for closing it.
                    cmd.Dispose();
                    ThreadPool.QueueUserWorkItem(CallBack.Invoke, new VDBAsyncResult(HDR, Key));
                }
                catch (Exception ex)
                {
                    // Messages containing these fragments mark the connection unhealthy, raise
                    // DisconnectedFromServer on the transition and close _SQLCon. In every error
                    // case the callback runs on the calling thread with the exception.
                    if (ex.Message.Contains("error: 40") || ex.Message.Contains("TCP, error: 0"))
                    {
                        if (DisconnectedFromServer != null)
                            if (_IsConnectionOK)
                            {
                                DisconnectedFromServer(null, null);
                            }
                        _IsConnectionOK = false;
                        
                    _SQLCon.Close();
                    }
                    lastError = ex;
                    IsError = true;
                    CallBack(new VDBAsyncResult(ex, Key));
                }
            }
            else
            {
                // Connect failed: the callback gets this thread's stored error synchronously.
                CallBack(new VDBAsyncResult(getLastError(), Key));
            }
            // asr is never assigned, so the return value is null; results arrive only through
            // CallBack.
            return asr;
        }

        private static void BeginOpenReader(IAsyncResult result)
        {
            result.AsyncWaitHandle.WaitOne();
            object[] arrParams = (object[])result.AsyncState;
            try
            {
                SQLiteDataReader DR = ((SQLiteCommand)arrParams[0]).ExecuteReader();
                (arrParams[1] as WaitCallback).Invoke(new VDBAsyncResult(DR, arrParams[2]));
                if (!DR.IsClosed)
                    (DR).Close();
            }
            catch (SQLiteException ex)
            {
                var command = arrParams[0] as SQLiteCommand;
                RC.Get<ILog>().Error(command == null ? "SqlCommand is not recognized." : command.CommandText, ex);
                (arrParams[1] as WaitCallback).Invoke(new VDBAsyncResult(ex, arrParams[2]));
            }
            catch
            {
                throw;
            }
            ((SQLiteCommand)arrParams[0]).Dispose();
        }

        /// <summary>
        /// Логирование запросов
        /// </summary>
        private void logActions()
        {
            // When an IUser is available, its login, description and id are logged with the query,
            // followed by a stack trace.
            var user = RC.Get<IUser>();
            string sUser = user != null ? user.Login + " " + user.Description + " " + user.Id : "";
            RC.Get<ILog>().Info(LastQuery+Environment.NewLine+sUser + Environment.NewLine + new StackTrace().ToString());
        }
        #endregion
    }
}
