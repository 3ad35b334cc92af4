/*
 * Tests the Torsalin libraries without a database. MemoryAccess serves and records rows in lists
 * so the Downloader can run end to end, and the Replace visitor lets stored query expressions run
 * over plain lists. Other tests cover serialising queries, building predicates from filter
 * descriptors, and entity change notifications. The rest cover the statistic collector, the
 * cryptography classes, and small collection and extension helpers. Tests that swap the registered
 * ILog register the earlier one again in finally, so later tests log as before.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml.Linq;
using Torsalin.Common.Collections;
using Torsalin.Common.Extensions;
using Torsalin.Common.IO;
using Torsalin.Common.Notification;
using Torsalin.Common.Persistence;
using Torsalin.Common.Querying;
using Torsalin.Common.Querying.Filters;
using Torsalin.Download;
using Torsalin.Exceptions;
using Torsalin.Interfaces.Logging;
using Torsalin.ReferenceCollector;
using Torsalin.Security;
using Torsalin.Security.Cryptography;
using Torsalin.Statistic;
using Xunit;

namespace ObleNix.Tests.Torsalin
{
    public class DataTests
    {
        /// <summary>
        /// Remote is the source row type. Local is what gets saved, carrying its own Id and the
        /// tracking state the Downloader sets.
        /// </summary>
        public class Remote { public int Code { get; set; } public string Name { get; set; } public DateTime Date { get; set; } }

        public class Local : ITrackable
        {
            public int Id { get; set; }
            public int Code { get; set; }
            public string Name { get; set; }
            public TrackingState TrackingState { get; set; }
        }

        // Источник и приёмник в памяти: запрос к удалённому источнику применяется к списку.
        private class MemoryAccess : IDataAccess
        {
            /// <summary>
            /// Rows feeds both Get overloads, and Saved records each list passed to Save, one entry
            /// per chunk.
            /// </summary>
            public IList<object> Rows = new List<object>();
            public readonly List<List<object>> Saved = new List<List<object>>();
            public bool Initialized;

            public void Initialize() { Initialized = true; }

            public IList<T> Get<T>(Expression<Func<ObjectQuery<T>, IQueryable<T>>> query) where T : class
            {
                // The query expects an ObjectQuery parameter. Swapping that parameter for a
                // constant IQueryable over Rows lets the same lambda body run as LINQ to Objects.
                var body = new Replace { From = query.Parameters[0], To = Expression.Constant(Rows.Cast<T>().AsQueryable()) }.Visit(query.Body);
                return Expression.Lambda<Func<IQueryable<T>>>(body).Compile()().ToList();
            }

            public IList<T> Get<T>(Func<T, bool> query) where T : class { return Rows.Cast<T>().Where(query).ToList(); }

            public void Save<T>(List<T> entities) where T : class
            {
                // A chunk of exactly five rows throws, which makes the last, partial chunk of the
                // download fail: 45 rows in chunks of 20 give 20, 20 and 5.
                if (entities.Count == 5)
                    throw new InvalidOperationException("chunk");
                Saved.Add(entities.Cast<object>().ToList());
            }

            public void Dispose() { }
        }

        private class Replace : ExpressionVisitor
        {
            public ParameterExpression From;
            public Expression To;
            /// <summary>
            /// Matching is by reference, so only the lambda's own parameter is replaced and any
            /// nested lambdas keep theirs.
            /// </summary>
            protected override Expression VisitParameter(ParameterExpression node) { return node == From ? To : node; }
        }

        [Fact]
        public void DownloaderConvertsRemoteRowsAndSavesThemInChunksOfTwenty()
        {
            var remote = new MemoryAccess();
            for (int i = 1; i <= 46; i++)
                remote.Rows.Add(new Remote { Code = i, Name = "r" + i });
            var local = new MemoryAccess();
            local.Rows.Add(new Local { Id = 100, Code = 3 });
            local.Rows.Add(new Local { Id = 200, Code = 999 });
            var progress = new List<int?>();
            using (var downloader = new Downloader((p, name) => progress.Add(p)) { RemoteDataProvider = remote, LocalDataProvider = local })
            {
                // skip is captured by the remote query, so the query must also work with a closure
                // value, not just with constants.
                int skip = 1;
                downloader.Register<Remote, Local>(q => q.Where(r => r.Code > skip), l => l.Code < 500,
                    r => new Local { Code = r.Code, Name = r.Name }, (l, c) => l.Code == c.Code, (c, l) => c.Id = l.Id, "Справочник");
                var error = Assert.Throws<TorsalinException>(() => downloader.Download());
                // Codes 2 to 46 make 45 rows. The third chunk of 5 throws, so 40 rows are saved
                // and the error names the type by its display name.
                Assert.Equal("Для типа Справочник было сохранено 40 из 45", error.Message);
            }

            Assert.True(remote.Initialized && local.Initialized);
            Assert.Equal(new[] { 20, 20 }, local.Saved.Select(c => c.Count).ToArray());
            var rows = local.Saved.SelectMany(c => c).Cast<Local>().ToList();
            // The first saved row has Code 2, because Code 1 was filtered out by skip.
            Assert.Equal(2, rows[0].Code);
            var matched = rows.Single(r => r.Code == 3);
            // Code 3 matched the local row with Id 100: that Id is copied over and the row is
            // marked Modified, while unmatched rows such as Code 4 are Added. The local row with
            // Code 999 falls outside the l.Code < 500 filter.
            Assert.Equal(100, matched.Id);
            Assert.Equal(TrackingState.Modified, matched.TrackingState);
            Assert.Equal(TrackingState.Added, rows.Single(r => r.Code == 4).TrackingState);
            // Progress reports may be null, and those with a value never pass 100.
            Assert.True(progress.Where(p => p.HasValue).Max() <= 100);
        }

        [Fact]
        public void SerializeManagerRoundTripsQueries()
        {
            var ids = new List<Guid> { Guid.NewGuid() };
            var since = new DateTime(2024, 5, 1);
            Expression<Func<ObjectQuery<Remote>, IQueryable<Remote>>> query =
                q => q.Where(r => (r.Name.StartsWith("а") || ids.Contains(Guid.Empty)) && r.Date >= since && r.Code != 7)
                      .OrderBy(r => r.Name).Select(r => new Remote { Code = r.Code * 2, Name = r.Name });
            // Ensure is expected to turn the captured ids and since into constants, so no value(
            // closure reference remains in the expression text.
            var ensured = ExpressionUtility.Ensure(query);
            Assert.DoesNotContain("value(", ensured.ToString());

            var rows = new List<Remote>
            {
                new Remote { Code = 1, Name = "б", Date = since },
                new Remote { Code = 2, Name = "а", Date = since },
                new Remote { Code = 7, Name = "а", Date = since },
                new Remote { Code = 3, Name = "а", Date = since.AddDays(-1) },
            };
            Func<Expression, int[]> run = e =>
            {
                var lambda = (LambdaExpression)e;
                var body = new Replace { From = lambda.Parameters[0], To = Expression.Constant(rows.AsQueryable()) }.Visit(lambda.Body);
                return Expression.Lambda<Func<IQueryable<Remote>>>(body).Compile()().Select(r => r.Code).ToArray();
            };
            // Only Code 2 passes: Code 1's name starts with б, Code 7 is excluded by != 7, and
            // Code 3 is dated a day before since. ids.Contains(Guid.Empty) is false, and the
            // Select doubles the surviving code to 4.
            Assert.Equal(new[] { 4 }, run(ensured));
            // The XML round trip is compared by expression text, while the two JSON formats are
            // checked by running the deserialised query.
            Assert.Equal(ensured.ToString(), SerializeManager.DeserializeFromXml(SerializeManager.SerializeToXml(ensured)).ToString());
            Assert.Equal(new[] { 4 }, run(SerializeManager.DeserializeFromJson(SerializeManager.SerializeToJsonOld(ensured))));
            Assert.Equal(new[] { 4 }, run(SerializeManager.DeserializeFromJson(SerializeManager.SerializeToJsonDotNet(ensured))));
            Assert.Equal("abc", SerializeManager.Base64ToObject(SerializeManager.ObjectToBase64("abc")));
            // XML that is not a serialised expression raises TorsalinException.
            Assert.Throws<TorsalinException>(() => SerializeManager.DeserializeFromXml(Encoding.UTF8.GetBytes("<bad/>")));
        }

        [Fact]
        public void FilterToQueryableConverterBuildsPredicates()
        {
            var rows = new[]
            {
                new Remote { Code = 1, Name = "Омск" }, new Remote { Code = 5, Name = "Орёл" }, new Remote { Code = 9, Name = "Тула" }
            }.AsQueryable();
            var filters = new List<FilterDescriptor>
            {
                new FilterDescriptor("Code", FilterCondition.InRange, 1, 5),
                new FilterDescriptor("Name", FilterCondition.StartsWith, "О"),
                new FilterDescriptor("Code", FilterCondition.NotEqual, 1),
                new FilterDescriptor("Code", FilterCondition.Equal, new object[] { null }),
            };
            var predicates = FilterToQueryableConverter.ConvertToExpressions<Remote>(filters);
            // Four descriptors give three predicates, because the Equal with a single null value
            // produces none.
            Assert.Equal(3, predicates.Count);
            // Applied one after another: InRange 1..5 keeps 1 and 5, StartsWith О keeps both, and
            // NotEqual 1 leaves 5.
            Assert.Equal(new[] { 5 }, predicates.Aggregate(rows, (q, p) => q.Where(p)).Select(r => r.Code).ToArray());
            // In takes several values and keeps rows whose Name is any of them, here codes 1 and
            // 9.
            Assert.Equal(new[] { 1, 9 }, rows.Where(FilterToQueryableConverter.ConvertToExpressions<Remote>(
                new List<FilterDescriptor> { new FilterDescriptor("Name", FilterCondition.In, "Омск", "Тула") })[0]).Select(r => r.Code).ToArray());
        }

        private class Subscriber : IEntityMonitorSubscriber<Remote>
        {
            public readonly List<string> Calls = new List<string>();
            public void Notify(EntityMonitorEvent monitorEvent, ICollection<Remote> entities) { Calls.Add(monitorEvent + ":" + entities.Count); }
        }

        private class Failing : IEntityMonitorSubscriber<Remote>
        {
            public void Notify(EntityMonitorEvent monitorEvent, ICollection<Remote> entities) { throw new InvalidOperationException("subscriber"); }
        }

        [Fact]
        public void EntityMonitorNotifiesSubscribersOfTheType()
        {
            var log = new MetadataTests.CapturingLog();
            var oldLog = RC.Get<ILog>();
            RC.Register<ILog>(log);
            try
            {
                var monitor = new EntityMonitor();
                var subscriber = new Subscriber();
                var failing = new Failing();
                monitor.Subscribe(subscriber);
                // Subscribing the same object a second time does not add a second delivery; only
                // one Added:1 call is recorded.
                monitor.Subscribe(subscriber);
                monitor.Subscribe(failing);
                monitor.Notify(EntityMonitorEvent.Added, new Remote());
                // Notify<Local> reaches no subscriber of Remote.
                monitor.Notify<Local>();
                monitor.Unsubscribe(subscriber);
                // After Unsubscribe, only the failing subscriber is left for Remote.
                monitor.Notify<Remote>();
                Assert.Equal(new[] { "Added:1" }, subscriber.Calls.ToArray());
                // Each exception from Failing is logged instead of thrown, one for each of the two
                // Remote notifications.
                Assert.Equal(2, log.Errors.Count);
                // Keeps the failing subscriber reachable up to this point, so the error count does
                // not depend on when garbage collection runs.
                GC.KeepAlive(failing);
            }
            finally
            {
                RC.Register<ILog>(oldLog);
            }
        }

        [Fact]
        public void StatisticCollectorKeepsLastEventPerSource()
        {
            var oldLog = RC.Get<ILog>();
            RC.Register<ILog>(new MetadataTests.CapturingLog());
            try
            {
                var statistic = new StatisticCollector();
                statistic.RegisterEvent("Car", "229072", "Moved", "first");
                // A second event for the same source and ID replaces the first rather than adding
                // to it.
                statistic.RegisterEvent("Car", "229072", "Moved", "second");
                statistic.RegisterEvent("Car", "7", "Stopped", new byte[] { 1, 20 });
                statistic.RegisterEvent("Order", "34252", "Created", "x");

                // Each source appears once, however many events it has.
                Assert.Equal(new[] { "Car", "Order" }, statistic.GetRegisterSource().ToArray());
                var cars = statistic.GetEvents("Car").Root.Elements("Car").ToList();
                Assert.Equal(2, cars.Count);
                Assert.Equal("second", cars.Single(c => (string)c.Attribute("ID") == "229072").Element("Event").Attribute("Body").Value);
                // A byte array body is stored with each byte followed by a dash.
                Assert.Equal("1-20-", cars.Single(c => (string)c.Attribute("ID") == "7").Element("Event").Attribute("Body").Value);
            }
            finally
            {
                RC.Register<ILog>(oldLog);
            }
        }

        [Fact]
        public void CryptographyEncodesAndDecodes()
        {
            Assert.Equal("14418015260210791762141506312540225127114", MD5Cryptography.Encode("abc"));
            using (var rijndael = new RijndaelCryptography())
            {
                rijndael.KeyLength = 256;
                rijndael.Key = Encoding.UTF8.GetBytes("короткий ключ");
                // KeyLength is in bits, and the key is fitted to 256 / 8 = 32 bytes although its
                // UTF-8 text takes 25.
                Assert.Equal(32, rijndael.Key.Length);
                var plain = Encoding.UTF8.GetBytes("данные для шифрования");
                var cipher = rijndael.Encode(plain);
                Assert.NotEqual(plain, cipher);
                // Decode may return more bytes than were encoded, so only the first plain.Length
                // bytes are compared.
                Assert.Equal(plain, rijndael.Decode(cipher).Take(plain.Length).ToArray());

                var stream = new MemoryStream();
                using (var writer = rijndael.GetCryptoStream(stream, System.Security.Cryptography.CryptoStreamMode.Write, true))
                    writer.Write(plain, 0, plain.Length);
                // Reading must still succeed after the IV is regenerated between writing and
                // reading the stream.
                rijndael.ReGenerateIV();
                var read = new MemoryStream(stream.ToArray());
                using (var reader = new StreamReader(rijndael.GetCryptoStream(read, System.Security.Cryptography.CryptoStreamMode.Read, true), Encoding.UTF8))
                    Assert.Equal("данные для шифрования", reader.ReadToEnd());
            }
        }

        [Fact]
        public void CollectionsAndExtensionsWork()
        {
            var queue = new FastSyncQueue(2);
            Assert.True(queue.Add("a") && queue.Add("b"));
            // The queue holds at most two items, so the third Add is refused and returns false.
            Assert.False(queue.Add("c"));
            Assert.Equal("b", queue.RemoveWithCondition(o => (string)o == "b"));
            Assert.Equal("a", queue.Extract());
            // Extract gives the oldest remaining item, and null once the queue is empty.
            Assert.Null(queue.Extract());

            var cache = new SimpleCache(2);
            cache.Add(1); cache.Add(2); cache.Add(3);
            // With room for two, adding 3 pushes out the oldest item, 1.
            Assert.Null(cache.Find(o => (int)o == 1));
            Assert.Equal(3, cache.Find(o => (int)o > 2));

            var fifo = new FastFifoStream();
            fifo.Write(new byte[] { 1, 2, 3 }, 0, 3);
            var buffer = new byte[2];
            Assert.Equal(2, fifo.Read(buffer, 0, 2));
            // Read returns how many bytes it copied: 2, then the 1 byte left, which lands at
            // buffer[0].
            Assert.Equal(1, fifo.Read(buffer, 0, 2));
            Assert.Equal(3, buffer[0]);

            Assert.Equal("a-1", "{0}-{1}".f("a", 1));
            var element = XElement.Parse("<x n='5' b='true'/>");
            Assert.Equal(5, element.Attribute("n").SafeValue<int>());
            Assert.True(element.Attribute("b").SafeValue<bool>(false));
            Assert.Equal(7, element.Attribute("missing").SafeValue<int>(7));
            Assert.Equal("d", element.Attribute("missing").SafeValue("d"));
            Assert.Null(Nullify.Get((Remote)null, r => r.Name));
            // Items equal under the comparer keep the first one seen: 1 for odd numbers, 2 for
            // even.
            Assert.Equal(new[] { 1, 2 }, new[] { 1, 2, 3, 4 }.Distinct((x, y) => x % 2 == y % 2).ToArray());
            // 12 equals 2 by its last digit and is dropped, while 13 is new and kept.
            Assert.Equal(new[] { 1, 2, 13 }, new[] { 1, 2 }.Union(new[] { 12, 13 }, (x, y) => x % 10 == y % 10, x => x % 10).ToArray());
            Assert.True(typeof(int?).IsNullable());
            Assert.Equal(typeof(int), typeof(int?).GetOriginalFromNullable());
            // The messages of the exception and its inner exceptions are joined with
            // Environment.NewLine.
            Assert.Equal("a" + Environment.NewLine + "b", new Exception("a", new Exception("b")).ExtractInnerMessage());
        }
    }
}
