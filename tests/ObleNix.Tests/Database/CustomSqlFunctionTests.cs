/*
 * Runs the program's own SQL functions inside a real query on a small sample database, and checks
 * that the server date comes back as a DateTime within a minute of the local clock.
 */
using System;
using DataBaseSQLite;
using Xunit;

namespace ObleNix.Tests.Database
{
    public class CustomSqlFunctionTests
    {
        [Fact]
        public void TheProgramsFunctionsRunInAQuery()
        {
            SampleDatabase.Open("vdb_functions",
                "create table Hours (nValue numeric(10,4))",
                "insert into Hours values (1.25)",
                "insert into Hours values (2.50006)");

            MyDataTable dt = VDB.SQLExec("select AggregateDecimalSum(nValue) as nSum, GetDaysInMonth(2, 2012) as nDays, " +
                                         "ISNULLEN('', 'нет') as cEmpty, IfnullCustom(NULL, 'да') as cNull from Hours");

            Assert.NotNull(dt);
            // The exact sum 1.25 + 2.50006 = 3.75006 is expected back as 3.7501, rounded to four
            // decimal places.
            Assert.Equal(3.7501m, Convert.ToDecimal(dt.Rows[0]["nSum"]));
            // February of a leap year gives 29.
            Assert.Equal(29, Convert.ToInt32(dt.Rows[0]["nDays"]));
            Assert.Equal("нет", dt.GCstring(0, "cEmpty"));
            Assert.Equal("да", dt.GCstring(0, "cNull"));
        }

        [Fact]
        public void ServerDateTimeComesFromGetdate()
        {
            SampleDatabase.Open("vdb_getdate");

            object now = VDB.GetServerDateTime();

            Assert.IsType<DateTime>(now);
            Assert.True(Math.Abs(((DateTime)now - DateTime.Now).TotalMinutes) < 1);
        }
    }
}
