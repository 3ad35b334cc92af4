/*
 * Opens the test database and checks what its creation script leaves: CommonDBVersion at 2.9, an
 * admin login with status 0, and a system report catalogue that holds ReportHandlers.
 */
using DataBaseSQLite;
using Xunit;

namespace ObleNix.Tests.App
{
    public class DatabaseTests
    {
        [Fact]
        public void ScriptMakesTheSystemTablesAtTheLadderTop()
        {
            TestDatabase.Open();
            Assert.Equal("2.9", VDB.GetSystemValue("CommonDBVersion", "1.0"));
            Assert.Equal("admin", VDB.SQLExec("select login from _users where status = 0").GC(0, 0).ToString());
            Assert.Contains("ReportHandlers", VDB.SQLExec("select xml from _XML_Reports where id_user = 'system'").GC(0, 0).ToString());
        }
    }
}
