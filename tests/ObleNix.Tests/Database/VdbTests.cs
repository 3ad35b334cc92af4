/*
 * Exercises the static VDB database layer against SQLite files that SampleDatabase.Open deletes,
 * recreates and connects on the test thread. The tests cover row inserts and updates,
 * transactions, per-thread connections and their cleanup, the connection limit, decimal parsing
 * across cultures and the query cache. Each database test passes its own file name, so VDB's
 * shared static connection points at an empty file before any statement runs. Only the culture
 * test opens no file. Results are read back through SQLExec, whose MyDataTable cells carry typed
 * values.
 */
using System;
using System.Collections;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Threading;
using DataBaseSQLite;
using Xunit;

namespace ObleNix.Tests.Database
{
    public class VdbTests
    {
        /// <summary>
        /// id is the text key that getLastId is compared with and UpdateItem is given. dDate and
        /// nHours let the row test check that a datetime and a numeric(10,2) column read back as
        /// DateTime and decimal values.
        /// </summary>
        private const string FlightsTable = "create table Flights (id varchar(10) primary key, cName varchar(50), dDate datetime, nHours numeric(10,2))";

        [Fact]
        public void InitInstanceOpensTheFileItsBasedirPathNames()
        {
            // The name "vdb_init" gives vdb_init.db beside the VDB assembly. The "${basedir}/"
            // prefix in the connection string has to resolve to that same folder for this file to
            // exist.
            string file = SampleDatabase.Open("vdb_init");

            Assert.True(File.Exists(file));
            Assert.True(VDB.IsConnectionOK);
        }

        [Fact]
        public void InsertedAndUpdatedRowsReadBackWithTheirTypes()
        {
            SampleDatabase.Open("vdb_rows", FlightsTable);
            // The time has no fractional seconds and is compared for exact equality after the
            // round trip.
            DateTime date = new DateTime(2013, 5, 17, 14, 30, 5);
            string id = cGuid.Guid();

            Hashtable row = new Hashtable { { "id", id }, { "cName", "Ан-2" }, { "dDate", date }, { "nHours", 12.5m } };
            Assert.True(VDB.InsertInto("Flights", ref row));
            // getLastId returns the id of the row just inserted, which here is the value supplied
            // in the Hashtable.
            Assert.Equal(id, VDB.getLastId());
            Hashtable change = new Hashtable { { "nHours", 14.25m } };
            // Only nHours is in the change set, so the other columns keep their inserted values,
            // as the later read of dDate shows.
            Assert.True(VDB.UpdateItem("Flights", ref change, id));
            Hashtable missing = new Hashtable { { "id", cGuid.Guid() }, { "cName", "Ми-8" }, { "dDate", date.AddDays(1) } };
            // No row has this cName, yet the call returns true and the table ends with 2 rows. A
            // where clause that matches nothing therefore adds the values as a new row, with
            // nHours left empty.
            Assert.True(VDB.UpdateItemWhere("Flights", ref missing, "cName = 'Ми-8'"));

            // Ordering by dDate puts the first row at index 0 and the added row, a day later, at
            // index 1.
            MyDataTable dt = VDB.SQLExec("select * from Flights order by dDate");
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(date, dt.Rows[0]["dDate"]);
            // This equals 14.25m only if the numeric column reads back as a decimal, not a double.
            Assert.Equal(14.25m, dt.Rows[0]["nHours"]);
            Assert.Equal("Ми-8", dt.GCstring(1, "cName"));
            Assert.Equal(date.AddDays(1), dt.Rows[1]["dDate"]);
        }

        [Fact]
        public void RollbackDropsAndCommitKeepsTheTransactionsRows()
        {
            SampleDatabase.Open("vdb_tran", FlightsTable);

            VDB.begin();
            Assert.True(VDB.IsInTransaction);
            VDB.SQLDMLExec("insert into Flights (id, cName) values ('1', 'Ан-2')");
            // The rollback discards row '1'. A second begin opens a new transaction whose row '2'
            // the commit keeps, so exactly one row with id "2" remains.
            VDB.rollback();
            VDB.begin();
            VDB.SQLDMLExec("insert into Flights (id, cName) values ('2', 'Ми-8')");
            VDB.commit();

            MyDataTable dt = VDB.SQLExec("select id from Flights");
            Assert.False(VDB.IsInTransaction);
            Assert.Equal(1, dt.Rows.Count);
            Assert.Equal("2", dt.GCstring(0, "id"));
        }

        [Fact]
        public void EachThreadGetsItsOwnConnectionClosedWhenTheThreadEnds()
        {
            SampleDatabase.Open("vdb_threads", FlightsTable);
            // The connection of the thread that called Open, compared later with the one the
            // worker thread gets.
            SQLiteConnection main = VDB.SystemSQLConnection;
            SQLiteConnection other = null;
            // The -1 stays only if the worker never ran its query.
            int rows = -1;
            var connected = new ManualResetEvent(false);

            // The worker queries, which gives it a connection, records that connection and
            // signals. It then sleeps forever, so it stays alive until aborted.
            Thread thread = new Thread(() =>
            {
                rows = VDB.SQLExec("select * from Flights").Rows.Count;
                other = VDB.SystemSQLConnection;
                connected.Set();
                Thread.Sleep(Timeout.Infinite);
            });
            // a background thread the pool aborts (ThreadPool.Cancel): its state carries more flags than Stopped
            thread.IsBackground = true;
            thread.Start();
            // Waits up to 10 seconds for the worker to record its connection before other is read.
            Assert.True(connected.WaitOne(10000));
            var disposed = new ManualResetEvent(false);
            // Subscribing before the abort ensures a disposal that happens after it is not missed.
            other.Disposed += delegate { disposed.Set(); };
            thread.Abort();
            thread.Join();

            // The table is empty, and the worker's connection is a different object from the main
            // thread's.
            Assert.Equal(0, rows);
            Assert.NotSame(main, other);
            // stopped threads' connections are collected once a second
            Assert.True(disposed.WaitOne(3 * VDB.CONST_PROCESSENDED_CHECKINTERVAL));
        }

        [Fact]
        public void MainThreadsTransactionOutlivesAThreadPastTheConnectionLimit()
        {
            SampleDatabase.Open("vdb_limit", FlightsTable);
            var release = new ManualResetEvent(false);
            // the main thread holds the first of the connections; the others fill the limit
            var connected = new CountdownEvent(VDB.CONST_MAX_DATABASECONNECTIONS_COUNT - 1);
            var holders = new System.Collections.Generic.List<Thread>();
            // The loop starts at 1, so a limit of N starts N-1 holders; for example, 5 gives 4
            // holders plus the main thread's connection.
            for (int i = 1; i < VDB.CONST_MAX_DATABASECONNECTIONS_COUNT; i++)
            {
                var holder = new Thread(() => { VDB.SQLExec("select * from Flights"); connected.Signal(); release.WaitOne(); });
                holder.Start();
                holders.Add(holder);
            }
            try
            {
                // Every holder must have queried, with a 30-second limit, before the main thread's
                // transaction begins.
                Assert.True(connected.Wait(30000));
                VDB.begin();
                Assert.True(VDB.SQLDMLExec("insert into Flights (id, cName) values ('1', 'Ан-2')"));
                int rows = -1;
                // This thread is one past the limit. It still gets a result, and that result
                // includes the uncommitted row.
                Thread extra = new Thread(() => rows = VDB.SQLExec("select * from Flights").Rows.Count);
                extra.Start();
                extra.Join();
                Assert.Equal(1, rows);
                // stopped threads' connections are collected once a second
                Thread.Sleep(3 * VDB.CONST_PROCESSENDED_CHECKINTERVAL);
                // The commit still succeeds after the extra thread's connection has had time to be
                // collected, and the row stays.
                VDB.commit();

                Assert.False(VDB.IsInTransaction);
                Assert.Equal(1, VDB.SQLExec("select * from Flights").Rows.Count);
            }
            finally
            {
                // Releases and joins the holders even when an assertion fails, so no thread is
                // left waiting.
                release.Set();
                holders.ForEach(h => h.Join());
            }
        }

        [Fact]
        public void DecimalTextReadsBackWithItsValueInAnEnglishCulture()
        {
            // The culture is saved and restored in finally because the thread outlives this test.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            try
            {
                // GetString writes a decimal with a dot; a Russian ToString gives a comma
                Assert.Equal(1.5m, VDB.GetObject(VDB.GetString(1.5m).Trim('\''), typeof(decimal)));
                // Under en-US a plain decimal.Parse reads a comma as a group separator, yet
                // GetObject still returns 1.5 here.
                Assert.Equal(1.5m, VDB.GetObject("1,5", typeof(decimal)));
                // The type argument picks the result type: decimal above, double here.
                Assert.Equal(0.25, VDB.GetObject("0.25", typeof(double)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SqlCacheExecAnswersFromTheCacheUntilTheTableIsMarkedUnactual()
        {
            SampleDatabase.Open("vdb_cache", FlightsTable);
            const string sql = "select * from Flights where cName = 'cached'";

            // The first call runs the query and caches its empty result.
            Assert.Equal(0, VDB.SQLCacheExec(sql).Rows.Count);
            VDB.SQLDMLExec("insert into Flights (id, cName) values ('1', 'cached')");
            // An insert through SQLDMLExec leaves the cached answer in place, so the same query
            // still returns 0 rows.
            Assert.Equal(0, VDB.SQLCacheExec(sql).Rows.Count);
            // Marking Flights unactual makes the next SQLCacheExec run the query again and see the
            // inserted row.
            VDB.CacheContext.SetTableUnactual("Flights");
            Assert.Equal(1, VDB.SQLCacheExec(sql).Rows.Count);
        }
    }
}
