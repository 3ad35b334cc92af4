using System.Windows.Forms;
using Common.Forms;
using DataBaseSQLite;
using ObleNix.Tests.CommonServices;
using ObleNix.Tests.CommonUI;
using Xunit;

namespace ObleNix.Tests.App
{
    public class DatabaseCleanTests
    {
        /// <summary>
        /// Сервис → База данных → Очистка with only "Данные" ticked: the data tables are emptied,
        /// the reference tables (from the IAS server and local ones) and the system tables keep
        /// their rows.
        /// </summary>
        [Fact]
        public void CleaningTheDataKeepsTheReferenceAndSystemTables()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                VDB.SQLExec("insert into avia_13 (id, nYear, cPodr) values ('U000000001', 2025, 'Отряд')");
                bool cleaned = false;
                UiHost.When<Clean_frm>(f =>
                {
                    f.Find<Button>("btnClean").PerformClick();
                    cleaned = NetCoreTests.Pump(() => f.Cleaned);
                    f.Close();
                });
                UserInput.Menu(frm, "cleanMenu");
                Assert.True(cleaned);
                Assert.Equal(0, UiHost.Count("select count(*) from avia_13"));
                Assert.Equal(1, UiHost.Count("select count(*) from Ter"));
                Assert.Equal(3, UiHost.Count("select count(*) from education"));
                Assert.Equal(2, UiHost.Count("select count(*) from TipVs"));
                Assert.Equal(1, UiHost.Count("select count(*) from _users"));
            }
        }
    }
}
