/*
 * Takes the database through one backup, clean and restore round trip, then a copy. A marker row
 * is inserted, and BackUpDB writes a dump to the path the DialogDriver supplies. Clean_frm wipes
 * the data, and ImportAllDb_frm restores the dump. CopyDB then writes the database to a new file,
 * which is read through a separate SQLite connection. The order matters: the marker count must go
 * from 1 to 0 after cleaning and back to 1 after the restore.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common;
using Common.Dumper;
using Common.Forms;
using DataBaseSQLite;
using Xunit;

namespace ObleNix.Tests.CommonServices
{
    public class DbToolsTests
    {
        /// <summary>
        /// Counts rows with the marker id in avia_13. The result is 0 or 1, since only one such row
        /// is inserted.
        /// </summary>
        static int Marker()
        {
            return VDB.SQLExec("select * from avia_13 where id = '0000000009'").Rows.Count;
        }

        [Fact]
        public void BackupWritesADumpThatRestoresAfterCleaningAndTheDatabaseCopies()
        {
            using (Form host = ServicesEnvironment.Program())
            {
                VDB.SQLExec("insert into avia_13 (id, nYear, cPodr) values ('0000000009', 2025, 'Начальное')");
                string backup = Path.Combine(Path.GetTempPath(), "ObleNix-" + Guid.NewGuid().ToString("N") + ".bak");
                using (var driver = new DialogDriver(backup))
                {
                    DB_Tools.BackUpDB();
                    // Waits for the completion message, so the dump is written before its header
                    // is read.
                    Assert.True(NetCoreTests.Pump(() => driver.Messages.Any()));
                    Assert.StartsWith("Создание резервной копии выполнено\n Размер файла", driver.Messages[0]);
                }
                // Reading the header's Prinad value as non-empty shows the file was written with a
                // readable dump header.
                Assert.False(string.IsNullOrEmpty(Dumper2.GetHeader(backup).Prinad));

                using (Clean_frm clean = new Clean_frm())
                {
                    clean.Show();
                    PluginTests.Find<Button>(clean).Single(b => b.Name == "btnClean").PerformClick();
                    // Cleaning finishes in the background; Cleaned turns true when it is done, and
                    // Pump waits up to 10 s for it.
                    Assert.True(NetCoreTests.Pump(() => clean.Cleaned));
                }
                Assert.Equal(0, Marker());

                using (ImportAllDb_frm restore = new ImportAllDb_frm())
                {
                    restore.Show();
                    // The file name goes straight into the text box, so no file dialog is opened.
                    PluginTests.Find<TextBox>(restore).Single(t => t.Name == "txtFile").Text = backup;
                    PluginTests.Find<Button>(restore).Single(b => b.Name == "btnRestore").PerformClick();
                    Assert.True(NetCoreTests.Pump(() => restore.ResultText != null));
                    Assert.StartsWith("Восстановление выполнено", restore.ResultText);
                }
                Assert.Equal(1, Marker());

                string copy = Path.Combine(Path.GetTempPath(), "ObleNix-" + Guid.NewGuid().ToString("N") + ".db");
                using (CopyDB copyForm = new CopyDB())
                {
                    copyForm.Show();
                    PluginTests.Find<TextBox>(copyForm).Single(t => t.Name == "txtFile").Text = copy;
                    PluginTests.Find<Button>(copyForm).Single(b => b.Name == "btnCopy").PerformClick();
                    // DialogResult is already OK right after the click, so the copy runs
                    // synchronously.
                    Assert.Equal(DialogResult.OK, copyForm.DialogResult);
                }
                // A fresh connection reads the copy without VDB. This proves the restored marker
                // row is in the copied file itself.
                using (var conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + copy))
                {
                    conn.Open();
                    var cmd = new System.Data.SQLite.SQLiteCommand("select cPodr from avia_13 where id = '0000000009'", conn);
                    Assert.Equal("Начальное", cmd.ExecuteScalar());
                }
            }
        }
    }
}
