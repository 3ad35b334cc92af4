/*
 * Checks that ErrorSearch.CheckErrors returns false while every table_1 row points at existing
 * reference rows, and true once a row points at the subject 'T999999999', which Ter lacks. Each
 * check creates a new form through CMFC.CallFormByName, so the second check sees the row inserted
 * after the first one ran.
 */
using System;
using DataBaseSQLite;
using ObleNix.Forms.User.Error_Search;
using Sets;
using Xunit;

namespace ObleNix.Tests.App
{
    public class ErrorSearchTests
    {
        [Fact]
        public void RecordsPointingAtMissingReferenceRowsAreErrors()
        {
            using (AppEnvironment.Start())
            {
                // Every row here uses DateTime.Now.Year, so the subject, the category and the data
                // rows all share one year.
                int year = DateTime.Now.Year;
                VDB.SQLExec("insert into Ter (id, year, name) values ('T000000001', " + year + ", 'Субъект')");
                VDB.SQLExec("insert into KatDolgTable1 (id, name, Year) values ('K000000001', 'Руководители', " + year + ")");
                VDB.SQLExec("insert into table_1 (id, nYear, ter, nKat) values ('R000000001', " + year + ", 'T000000001', 'K000000001')");
                var clean = (ErrorSearch)GlobSet.CMFC.CallFormByName("ErrorSearch", null);
                Assert.False(clean.CheckErrors());
                VDB.SQLExec("insert into table_1 (id, nYear, ter, nKat) values ('R000000002', " + year + ", 'T999999999', 'K000000001')");
                var found = (ErrorSearch)GlobSet.CMFC.CallFormByName("ErrorSearch", null);
                Assert.True(found.CheckErrors());
            }
        }
    }
}
