/*
 * Checks the two log views: AdvLogSystem writes a tab-separated record to its log file and hands
 * it to a registered LogPage, whose LogListBox lists it, and LogViewControl draws rows bound to a
 * DataTable without raising errors on the UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common.CustomControls;
using Common.Plugin;
using Common.Plugin.CommonPages;
using Interfaces.Plugin;
using Xunit;

namespace ObleNix.Tests.CommonServices
{
    public class LogTests
    {
        [Fact]
        public void AdvLogSystemWritesItsLogFileAndLogPageShowsTheRecords()
        {
            // With no files given, Create makes a fresh temp AppPath whose XMLS folder is empty.
            ServicesEnvironment.Create();
            using (Form form = new Form())
            {
                LogPage page = new LogPage { Dock = DockStyle.Fill };
                form.Controls.Add(page);
                form.Show();
                AdvLogSystem.AddLogControl(page);

                // The Guid keeps this record apart from any other in the same log file and list.
                string text = "Проверка журнала " + Guid.NewGuid().ToString("N");
                AdvLogSystem.AddLogRecord(text, typeof(LogTests), DateTime.Now, LogRecordType.Warning, "подробности");

                // _logFileName is private; its backslashes become slashes so the path opens on a
                // Unix file system.
                string logFile = (string)typeof(AdvLogSystem).GetField("_logFileName", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Assert.Contains("Warning\t", File.ReadAllText(logFile.Replace('\\', '/')));
                Assert.Contains(text + "\tподробности", File.ReadAllText(logFile.Replace('\\', '/')));

                LogListBox list = PluginTests.Find<LogListBox>(page).Single();
                // Rows are object arrays: index 0 holds the record type, 3 the text and 4 the
                // details.
                Assert.True(NetCoreTests.Pump(() => list.Items.Cast<object[]>().Any(r => (string)r[3] == text)));
                object[] record = list.Items.Cast<object[]>().First(r => (string)r[3] == text);
                Assert.Equal(LogRecordType.Warning, record[0]);
                Assert.Equal("подробности", record[4]);
            }
        }

        /// <summary>
        /// The list of logged changes (LogViewControl), given rows and no header surface of its
        /// own (the surface is optional), draws its rows.
        /// </summary>
        [Fact]
        public void LogViewControlDrawsItsRowsWithoutAHeaderSurface()
        {
            // Errors collects each exception that reaches Application.ThreadException while the
            // control draws; the list must stay empty.
            Assert.Empty(ObleNix.Tests.CommonUI.UiHost.Errors(() =>
            {
                System.Data.DataTable log = new System.Data.DataTable();
                foreach (string column in new[] { "dDate", "cUserID", "cMsg", "cXml" })
                    log.Columns.Add(column);
                LogManager changes = new LogManager();
                changes.AddChangeRecord("nThis", "1", "2");
                // The cXml column holds the LogManager's XML for a change of nThis from 1 to 2.
                log.Rows.Add("17.12.2026 10:00", "admin", "Изменение", changes.GetXML());
                using (Form form = new Form { Width = 600, Height = 300 })
                {
                    // Each member names a column of log, and the widths size the drawn columns.
                    LogViewControl list = new LogViewControl { Dock = DockStyle.Fill, TimeMember = "dDate", AuthorMember = "cUserID", InfoMember = "cMsg", XMLMember = "cXml", TimeWidth = 120, WidthAuthor = 80, InfoWidth = 100, ParamWidth = 100 };
                    form.Controls.Add(list);
                    list.LogSource = log;
                    form.Show();
                    list.Refresh();
                    ObleNix.Tests.CommonUI.UiHost.Pump(500);
                    Assert.Equal(1, list.Items.Count);
                }
            }));
        }
    }
}
