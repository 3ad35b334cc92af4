/*
 * Covers three logging paths. RC hands out ILog instances by type and optional name. Nlogger
 * forwards to an NLog logger named "nlog". Logger gets its receivers and level filters from XML
 * assigned to LogManager.Configuration. Each test replaces global state: registrations, the NLog
 * configuration or the receiver set. The last two tests reset or dispose that state in finally
 * blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using NLog.Config;
using NLog.Targets;
using Torsalin.Common.Logging;
using Torsalin.Interfaces.Logging;
using Torsalin.Logging.Nlog;
using Torsalin.ReferenceCollector;
using Xunit;

namespace ObleNix.Tests.Torsalin
{
    public class LoggingTests
    {
        public interface IGreeter { string Hello(); }
        public class Greeter : IGreeter { public string Hello() { return "hi"; } }

        [Fact]
        public void RcRegistersByTypeAndNameAndGivesTheRegisteredLog()
        {
            var log = new Nlogger();
            // Registering an instance makes Get return that same object. The type-to-type
            // registration below yields a new Greeter on each call, as the NotSame assertion
            // shows.
            RC.Register<ILog>(log);
            var named = new Nlogger();
            RC.Register<ILog>(named, "second");
            RC.Register<IGreeter, Greeter>();

            Assert.Same(log, RC.Get<ILog>());
            Assert.Same(named, RC.Get<ILog>("second"));
            Assert.NotSame(RC.Get<IGreeter>(), RC.Get<IGreeter>());
            Assert.Equal("hi", RC.Get<IGreeter>().Hello());
            Assert.True(RC.IsRegistered<ILog>("second"));

            // After the named entry is removed, Get with that name returns null rather than
            // throwing, and the unnamed registration stays in place.
            RC.Unregister<ILog>("second");
            Assert.Null(RC.Get<ILog>("second"));
            Assert.Same(log, RC.Get<ILog>());
        }

        [Fact]
        public void NloggerWritesThroughNLogLoggerNamedNlog()
        {
            var target = new MemoryTarget { Layout = "${level}|${message}" };
            var config = new LoggingConfiguration();
            // The rule matches only loggers named "nlog", so any captured line proves that Nlogger
            // writes under that name. The Debug-to-Fatal range covers both the Info and the Error
            // calls.
            config.AddRule(NLog.LogLevel.Debug, NLog.LogLevel.Fatal, target, "nlog");
            NLog.LogManager.Configuration = config;
            try
            {
                ILog log = new Nlogger();
                // The format arguments are applied before output, so "{0}" with 3 becomes
                // "загружено 3 строк".
                log.Info("загружено {0} строк", 3);
                log.Error("сбой", new InvalidOperationException("x"));

                Assert.Equal("Info|загружено 3 строк", target.Logs[0]);
                // The expected shape is the message, a newline, then the exception's ToString.
                // Only that opening part is fixed, hence StartsWith.
                Assert.StartsWith("Error|сбой\nSystem.InvalidOperationException: x", target.Logs[1]);
            }
            finally
            {
                // Setting null clears the global NLog configuration, so the memory target does not
                // keep catching output from other tests.
                NLog.LogManager.Configuration = null;
            }
        }

        [Fact]
        public void LoggerWritesToFileReceiversConfiguredByXml()
        {
            string dir = Path.Combine(Path.GetTempPath(), "torsalin-log-" + Guid.NewGuid().ToString("N"));
            var doc = new XmlDocument();
            // "file" is the default receiver and "ext" is not. The "jobs" writer at level info
            // refers to both, so its Debug call is filtered out while Info and Error reach both
            // journals.
            doc.LoadXml(string.Format(@"<data>
  <logging-resiver name='file' description='file' assembly='Torsalin' class='Torsalin.Common.Logging.FileLogReceiver' default='true' level='debug'>
    <parameter name='Journal' value='{0}'/>
  </logging-resiver>
  <logging-resiver name='ext' description='ext' assembly='Torsalin' class='Torsalin.Common.Logging.FileLogExtReceiver' default='false' level='debug'>
    <parameter name='Journal' value='{1}'/>
    <parameter name='Prefix' value='Error'/>
  </logging-resiver>
  <logging-writer name='jobs' level='info'>
    <logging-resiver-ref name='file'/>
    <logging-resiver-ref name='ext'/>
  </logging-writer>
</data>", Path.Combine(dir, "plain"), Path.Combine(dir, "ext")));
            // The assertion at the end shows that the assigned element is read back as XML, with
            // the level normalised to "Info".
            LogManager.Configuration = doc.DocumentElement;
            try
            {
                var logger = new Logger("jobs");
                // The plain receiver writes level, code and message separated by colons. Info with
                // 7 gives "Info:7:started", and Error without a code gives 0.
                logger.Info("started", 7);
                logger.Debug("hidden");
                logger.Error("failed");
                // источник, которого нет в конфигурации, пишет в получатель по умолчанию
                new Logger("unconfigured").Warning("по умолчанию");

                string plain = ReadAll(Path.Combine(dir, "plain"), "*.txt");
                Assert.Contains("Info:7:started", plain);
                Assert.Contains("Error:0:failed", plain);
                Assert.DoesNotContain("hidden", plain);
                Assert.Contains("Warning:0:по умолчанию", plain);
                // With Prefix set, the ext receiver sends error output to files ending "
                // Error.txt" and other levels to " Log.txt", where lines take the "level |
                // message" form.
                Assert.Contains("failed", ReadAll(Path.Combine(dir, "ext"), "* Error.txt"));
                Assert.Contains("Info | started", ReadAll(Path.Combine(dir, "ext"), "* Log.txt"));
                Assert.Contains("logging-writer name=\"jobs\" level=\"Info\"", LogManager.Configuration.OuterXml);
            }
            finally
            {
                // Receivers that implement IDisposable are disposed so their journal files are
                // released.
                foreach (var receiver in LogManager.LogResivers.OfType<IDisposable>())
                    receiver.Dispose();
            }
        }

        /// <summary>
        /// Concatenates every file in dir that matches the pattern. FileShare.ReadWrite lets the
        /// read succeed while a receiver still has the file open for writing.
        /// </summary>
        private static string ReadAll(string dir, string pattern)
        {
            return string.Concat(Directory.GetFiles(dir, pattern).Select(f =>
            {
                using (var stream = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    return new StreamReader(stream).ReadToEnd();
            }));
        }
    }
}
