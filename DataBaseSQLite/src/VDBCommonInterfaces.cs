using System;
using System.Collections;
using System.Data;
using System.Threading;
using System.Data.SQLite;

namespace DataBaseSQLite
{
    /// <summary>
    /// Handler signature for DataHostChanged: receives the component that raised it together with
    /// its new host name and database name, so one handler can serve several instances.
    /// </summary>
    public delegate void DataBaseHostChangedDelegate(IVDB sender, string hostName, string dbName);

    /// <summary>
    /// Connection states reported through VDBState. The numeric values are set explicitly, so they
    /// keep their meaning when stored or compared as integers; renumbering them changes that
    /// meaning.
    /// </summary>
    public enum VDBElementState
    {
        Closed = 0,
        Initing = 1,
        Opened = 2,
        Busy = 3,
        Error = 4
    }

    /// <summary>
    /// Contract for the embedded-database access component. It extends IDisposable, so whoever
    /// creates an instance owns it and must dispose it to release the underlying connection.
    /// </summary>
    public interface IVDB : IDisposable
    {
        String DataBaseHost { get; }
        String DataBase { get; }
        String SQLInstance { get; }
        /// <summary>
        /// Reports whether the connection is currently usable; callers can test it before issuing
        /// queries.
        /// </summary>
        bool IsConnectionOK { get; }
        bool IsInTransaction { get; }
        /// <summary>
        /// Exposes the live connection and transaction objects. Code that runs its own commands on
        /// them shares the component's transaction state.
        /// </summary>
        SQLiteConnection SystemSQLConnection { get; }
        SQLiteTransaction SystemSQLTransaction { get; }

        /// <summary>
        /// Settable so callers can record access time; as a tick count it can be compared against
        /// DateTime.Now.Ticks to measure idle time.
        /// </summary>
        long LastAccessTicks { get; set; }
        VDBElementState VDBState { get; }
        /// <summary>
        /// Timeout for commands, in seconds as SQLiteCommand.CommandTimeout counts them.
        /// </summary>
        Int32 SQLCommandTimeout { get; set; }
        String UserPass { get; }
        /// <summary>
        /// Holds the most recently issued statement, which is useful alongside the error reporting
        /// members when diagnosing a failure.
        /// </summary>
        String LastQuery { get; }
        Boolean IsLogged { get; set; }
        


        /// <summary>
        /// Connection lifecycle notifications, raised in the order begin, connected, and later
        /// disconnected. They use plain EventHandler, so subscribers get no connection details
        /// beyond the sender.
        /// </summary>
        event EventHandler    BeginConnectToServer;
        event EventHandler    ConnectedToServer;
        event EventHandler    DisconnectedFromServer;
        /// <summary>
        /// Raised with the host and database names so subscribers can follow a change of target
        /// without querying the component.
        /// </summary>
        event DataBaseHostChangedDelegate DataHostChanged;

        /// <summary> /// <see cref="VDB.GetServerDateTime()"/>/// </summary>
        object GetServerDateTime();

        /// <summary>
        /// Opens a transaction at the requested isolation level; commit and rollback end it, and
        /// IsInTransaction reports whether one is open.
        /// </summary>
        void begin(IsolationLevel IsoLevel);

        /// <summary>/// <see cref="VDB.BeginReadData(String,WaitCallback,Object)"/>/// </summary>
        IAsyncResult BeginReadData(String SqlExpression, WaitCallback CallBack, Object Key);

        /// <summary>/// <see cref="VDB.BuildWhereStatement(ref Hashtable)"/>/// </summary>
        string BuildWhereStatement(ref Hashtable array);

        /// <summary>/// <see cref="VDB.CheckTableExist(String)"/>/// </summary>
        bool CheckTableExist(String TableName);

        /// <summary>/// <see cref="VDB.ClearAdditionalFields()"/>/// </summary>
        bool ClearAdditionalFields();

        /// <summary>/// <see cref="VDB.commit()"/>/// </summary>
        void commit();

        /// <summary>/// <see cref="VDB.Connect(String)"/>/// </summary>
        bool Connect(String ConStr);

        /// <summary>/// <see cref="VDB.DecodeException(Boolean)"/>/// </summary>
        String DecodeException(bool bFullText);

        /// <summary>/// <see cref="VDB.DecodeException(String,Boolean)"/>/// </summary>
        String DecodeException(String text, bool bFullText);

        /// <summary>/// <see cref="VDB.deleteWhere(String,String)"/>/// </summary>
        bool deleteWhere(String tbl_name, String where);
        /// <summary>/// <see cref="VDB.getAffectedRows()"/>/// </summary>
        int getAffectedRows();

        /// <summary>/// <see cref="VDB.getErrorMessage(String)"/>/// </summary>
        String getErrorMessage(String msg_id);

        /// <summary>/// <see cref="VDB.getLastError()"/>/// </summary>
        Exception getLastError();

        /// <summary>/// <see cref="VDB.getLastId()"/>/// </summary>
        String getLastId();

        /// <summary>/// <see cref="VDB.GetSystemValue(String,String)"/>/// </summary>
        String GetSystemValue(String cName, String cDefault);

        /// <summary>/// <see cref="VDB.getSysValue(String)"/>/// </summary>
        String getSysValue(String cName);

        /// <summary>/// <see cref="VDB.getTblSize(String,String)"/>/// </summary>
        int getTblSize(String tbl_name, String where);

        /// <summary>/// <see cref="VDB.getValueByWhere(String,String,String)"/>/// </summary>
        String getValueByWhere(String value, String where, String tbl_name);

        /// <summary>/// <see cref="VDB.GetValuesByIDArray(String,String[])"/>/// </summary>
        MyDataTable GetValuesByIDArray(String TableName, String[] IDS);

        /// <summary>/// <see cref="VDB.InsertInto(String)"/>/// </summary>
        bool InsertInto(String query);

        /// <summary>/// <see cref="VDB.InsertInto(String,String[],String[])"/>/// </summary>
        bool InsertInto(String tbl_name, String[] keys, String[] vals);

        /// <summary>/// <see cref="VDB.InsertInto(String,DataRow)"/>/// </summary>
        bool InsertInto(String cTable, DataRow row);

        /// <summary>/// <see cref="VDB.InsertInto(String,Hashtable)"/>/// </summary>
        bool InsertInto(String tbl_name, ref Hashtable array);

        /// <summary>/// <see cref="VDB.InsertInto(String,Hashtable,bool)"/>/// </summary>
        bool InsertInto(String tbl_name, ref Hashtable array, bool WithAdditionalFields);

        /// <summary>/// <see cref="VDB.isError()"/>/// </summary>
        bool isError();

        /// <summary>/// <see cref="VDB.isExistsWhere(String,String)"/>/// </summary>
        bool isExistsWhere(String tbl_name, String where);

        /// <summary>/// <see cref="VDB.RemoveChar(char,String)"/>/// </summary>
        string RemoveChar(char what, string where);

        /// <summary>/// <see cref="VDB.rollback()"/>/// </summary>
        void rollback();

        /// <summary>/// <see cref="VDB.SetAdditionalFields(ref Hashtable)"/>/// </summary>
        bool SetAdditionalFields(ref Hashtable array);

        /// <summary>/// <see cref="VDB.SetAdditionalFields(ref Hashtable,Boolean)"/>/// </summary>
        bool SetAdditionalFields(ref Hashtable array, Boolean AutoClear);

        /// <summary>/// <see cref="VDB.SetLastException(Exception)"/>/// </summary>
        void SetLastException(Exception ex);

        /// <summary>/// <see cref="VDB.SetSystemValue(String,String)"/>/// </summary>
        void SetSystemValue(String cName, String cValue);

        /// <summary>/// <see cref="VDB.setSysValue(String,String)"/>/// </summary>
        void setSysValue(String cName, String cValue);

        /// <summary>/// <see cref="VDB.SQLDMLExec(String)"/>/// </summary>
        bool SQLDMLExec(String QStr);

        /// <summary>/// <see cref="VDB.SQLExec(String)"/>/// </summary>
        MyDataTable SQLExec(String QStr);

        /// <summary>/// <see cref="VDB.SQLExec(String,String[],Object[])"/>/// </summary>
        MyDataTable SQLExec(String Table, String[] Fields, Object[] Values);

        /// <summary>/// <see cref="VDB.SQLExec(String,MyDataTable)"/>/// </summary>
        bool SQLExec(String QStr, MyDataTable DTbl);

        /// <summary>/// <see cref="VDB.SQLExec(String,DataTable)"/>/// </summary>
        bool SQLExec(String QStr, DataTable DTbl);

        /// <summary>/// <see cref="VDB.trancate(String)"/>/// </summary>
        bool trancate(String tbl_name);

        /// <summary>/// <see cref="VDB.UnUseMyTransaction()"/>/// </summary>
        void UnUseMyTransaction();

        /// <summary>/// <see cref="VDB.UpdateItem(String,Hashtable,String)"/>/// </summary>
        bool UpdateItem(String tbl_name, ref Hashtable array, String id);

        /// <summary>/// <see cref="VDB.UpdateItemWhere(String,Hashtable,String,Int32)"/>/// </summary>
        bool UpdateItemWhere(String tbl_name, ref Hashtable array, String where, Int32 flags);

        /// <summary>/// <see cref="VDB.UpdateItemWhere(String,String[],String[],String)"/>/// </summary>
        bool UpdateItemWhere(String tbl_name, String[] keys, String[] vals, String where);

        /// <summary>/// <see cref="VDB.UpdateItemWhere(String,Hashtable,String)"/>/// </summary>
        bool UpdateItemWhere(String tbl_name, ref Hashtable array, String where);

        /// <summary>/// <see cref="VDB.UpdateItemWhere(String,Hashtable,String,Boolean)"/>/// </summary>
        bool UpdateItemWhere(String tbl_name, ref Hashtable array, String where, Boolean? forceIsExistsWhere);

        /// <summary>/// <see cref="VDB.UpdateItemWhereById(String,Hashtable,String)"/>/// </summary>
        bool UpdateItemWhereById(String tbl_name, ref Hashtable array, String where);

        /// <summary>/// <see cref="VDB.UpdateItemWhereById(String,Hashtable,String,Boolean)"/>/// </summary>
        bool UpdateItemWhereById(String tbl_name, ref Hashtable array, String where, Boolean DoInsertIfNotExist);

        /// <summary>/// <see cref="VDB.UpdateItemWhereById(String,Hashtable,String,Int32)"/>/// </summary>
        bool UpdateItemWhereById(String tbl_name, ref Hashtable array, String where, Int32 flags);

        /// <summary>/// <see cref="VDB.UseMyTransaction(SQLiteTransaction,SQLiteConnection)"/>/// </summary>
        void UseMyTransaction(SQLiteTransaction MyTrans, SQLiteConnection MyConn);

        /// <summary>/// <see cref="VDB.GetSqlConnection()"/>/// </summary>
        SQLiteConnection GetSqlConnection();

        /// <summary>/// <see cref="VDB.UpdateItems(MyDataTable,String)"/>/// </summary>
        bool UpdateItems(MyDataTable Data, String selectSQL);



    }
}
