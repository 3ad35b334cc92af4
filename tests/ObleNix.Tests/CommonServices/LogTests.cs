/*
 * AdvLogSystem writes each record to a log file and to every registered LogPage. The test
 * registers a page, adds a warning with unique text, and reads the file whose name sits in a
 * private static field. It then polls the page's list. Fields in the file are tab-separated. Each
 * list item is an object array with the record type at index 0, the text at 3 and the details at
 * 4.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
            ServicesEnvironment.Create();
            using (Form form = new Form())
            {
                LogPage page = new LogPage { Dock = DockStyle.Fill };
                form.Controls.Add(page);
                form.Show();
                // The page is registered before the record is added so that it receives the
                // record.
                AdvLogSystem.AddLogControl(page);

                string text = "Проверка журнала " + Guid.NewGuid().ToString("N");
                AdvLogSystem.AddLogRecord(text, typeof(LogTests), DateTime.Now, LogRecordType.Warning, "подробности");

                string logFile = (string)typeof(AdvLogSystem).GetField("_logFileName", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                // Backslashes are turned into '/' so the path also opens on a runtime whose
                // separator is '/'.
                Assert.Contains("Warning\t", File.ReadAllText(logFile.Replace('\\', '/')));
                Assert.Contains(text + "\tподробности", File.ReadAllText(logFile.Replace('\\', '/')));

                LogListBox list = PluginTests.Find<LogListBox>(page).Single();
                // The list is filled through the message loop, so Pump waits until the record
                // shows up.
                Assert.True(NetCoreTests.Pump(() => list.Items.Cast<object[]>().Any(r => (string)r[3] == text)));
                object[] record = list.Items.Cast<object[]>().First(r => (string)r[3] == text);
                Assert.Equal(LogRecordType.Warning, record[0]);
                Assert.Equal("подробности", record[4]);
            }
        }
    }
}
