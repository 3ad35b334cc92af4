/*
 * Returns the result of an asynchronous query together with the caller's Key. On failure IsSuccess
 * is false and Reader stays null; the exception is not kept.
 */
using System;
using System.Data.SQLite;
namespace DataBaseSQLite
{
    public class VDBAsyncResult
    {
        public SQLiteDataReader Reader;
        public object Key;
        public bool IsSuccess = true;

        public VDBAsyncResult(SQLiteDataReader _Reader, object Key)
        {
            Reader = _Reader;
            this.Key = Key;
        }

        public VDBAsyncResult(Exception ex, object Key)
        {
            IsSuccess = false;            
            this.Key = Key;
        }
    }
}
