/*
 * Drives Import_SellaBex through reflection: it sets the private path box, calls the private click
 * handlers and reads the private log list, then checks the database. One test imports an XML file
 * that updates one table_1 row and adds another. The other clears the working year's annual tables
 * and checks that only that year's rows, and the avia_13_tech row under the avia_13 unit, are
 * gone. The log is gathered to explain a failed check.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DataBaseSQLite;
using ObleNix.Forms.User;
using Xunit;

namespace ObleNix.Tests.App
{
    public class ImportTests
    {
        private static void Run(Import_SellaBex form, string file)
        {
            // The path box, the worker and the handler are private, so they are reached by name;
            // after a rename GetField or GetMethod returns null and the test fails on that line.
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            ((TextBox)typeof(Import_SellaBex).GetField("tbPath", flags).GetValue(form)).Text = file;
            var worker = (BackgroundWorker)typeof(Import_SellaBex).GetField("bgw", flags).GetValue(form);
            // Calls the Import button's handler as a click would, with a null sender and empty
            // arguments.
            typeof(Import_SellaBex).GetMethod("bImport_Click", flags).Invoke(form, new object[] { null, EventArgs.Empty });
            var sw = Stopwatch.StartNew();
            // Pumps messages while the background import runs, for at most 20000 ms; one more
            // DoEvents then delivers what the worker posted when it finished.
            while (worker.IsBusy && sw.ElapsedMilliseconds < 20000)
                Application.DoEvents();
            Application.DoEvents();
        }

        [Fact]
        public void ImportAddsAndUpdatesTheRowsOfTheFile()
        {
            using (AppEnvironment.Start())
            {
                // The existing row has nThis 1; the file sets it to 7 and adds R000000002.
                VDB.SQLExec("insert into table_1 (id, nYear, ter, nThis) values ('R000000001', 2024, 'T000000001', 1)");
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
                // The second row's nThis is written '2,5', with a comma as the decimal mark, and
                // the test expects it stored as 2.5.
                File.WriteAllText(file, @"<?xml version=""1.0"" encoding=""utf-8""?>
<root><Ter>T000000001</Ter><year>2024</year>
<table name=""table_1""><row id=""R000000001"" nYear=""2024"" ter=""T000000001"" nThis=""7"" /><row id=""R000000002"" nYear=""2024"" ter=""T000000001"" nThis=""2,5"" /></table>
</root>");
                string log;
                using (var form = new Import_SellaBex())
                {
                    form.Show();
                    Run(form, file);
                    log = string.Join("\n", ((ListBox)typeof(Import_SellaBex).GetField("lbLog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Items.Cast<object>());
                }
                var rows = VDB.SQLExec("select id, nThis from table_1 order by id");
                // The log is passed as the failure message, so an import error shows in the test
                // output.
                Assert.True(2 == rows.Rows.Count, log);
                Assert.Equal(7m, Convert.ToDecimal(rows.GC(0, "nThis")));
                Assert.Equal(2.5m, Convert.ToDecimal(rows.GC(1, "nThis")));
            }
        }

        [Fact]
        public void ClearingTheYearDeletesItsRowsAndTheirChildRowsOnly()
        {
            using (AppEnvironment.Start())
            {
                int year = Sets.SystemSet.CurrentYear;
                // One row in the working year and one in the year before: only the first must be
                // deleted.
                VDB.SQLExec("insert into table_1 (id, nYear, ter, nThis) values ('R000000001', " + year + ", 'T000000001', 1), ('R000000002', " + (year - 1) + ", 'T000000001', 2)");
                VDB.SQLExec("insert into avia_13 (id, nYear, cPodr) values ('U000000001', " + year + ", 'Отряд')");
                // This row hangs under the avia_13 unit through id_main, so clearing the year must
                // remove it as well.
                VDB.SQLExec("insert into avia_13_tech (id, id_main, nKolTech) values ('V000000001', 'U000000001', 2)");
                string log;
                using (var form = new Import_SellaBex())
                using (var driver = new CommonServices.DialogDriver())
                {
                    form.Show();
                    typeof(Import_SellaBex).GetMethod("bDeleteGodTables_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                    // DialogDriver records the message the handler shows when it is done; it must
                    // be the last message recorded.
                    Assert.Equal("Данные из таблиц годовых отчетов удалены.", driver.Messages.Last());
                    log = string.Join("\n", ((ListBox)typeof(Import_SellaBex).GetField("lbLog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Items.Cast<object>());
                }
                Assert.Equal(new[] { "R000000002" }, VDB.SQLExec("select id from table_1").Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()).ToArray());
                Assert.Equal(0, VDB.SQLExec("select * from avia_13_tech").Rows.Count);
                Assert.Contains("Удалено записей: 1", log);
            }
        }
    }
}
