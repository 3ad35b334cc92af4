/*
 * Checks the helpers in GlobSet and cGuid. It covers ten-character unique ids, and the replacement
 * of GetSetting[...] macros in query text according to the row editor state. It also covers a
 * now-time value the database accepts and the string produced by encode.
 */
using System;
using System.Collections;
using System.Linq;
using DataBaseSQLite;
using Sets;
using Xunit;
using static Interfaces.CommonEnums;

namespace ObleNix.Tests.Database
{
    public class GlobSetTests
    {
        [Fact]
        public void GuidsAreTenCharactersAndUnique()
        {
            // Three hundred ids made in one run check that consecutive calls do not repeat.
            string[] ids = Enumerable.Range(0, 300).Select(i => cGuid.Guid()).ToArray();

            Assert.All(ids, id => Assert.Equal(10, id.Length));
            Assert.Equal(ids.Length, ids.Distinct().Count());
        }

        [Fact]
        public void GetSettingMacrosAreReplacedByTheirValues()
        {
            string query = (string)GlobSet.ParseGetSetting("where id = 'GetSetting[guid]'", RowEditorState.Insert);

            Assert.Matches("^where id = '.{10}'$", query);
            // Only EditDel turns delflag to True; plain editing and edit-copy both give False.
            Assert.Equal("False", GlobSet.ParseGetSetting("GetSetting[delflag]", RowEditorState.Edit));
            Assert.Equal("False", GlobSet.ParseGetSetting("GetSetting[delflag]", RowEditorState.EditCopy));
            Assert.Equal("True", GlobSet.ParseGetSetting("GetSetting[delflag]", RowEditorState.EditDel));
        }

        [Fact]
        public void NowtimeIsADateTheDatabaseReadsBack()
        {
            SampleDatabase.Open("globset_nowtime", "create table Events (id varchar(10) primary key, dDate datetime)");
            Hashtable row = new Hashtable { { "id", "1" }, { "dDate", GlobSet.ParseGetSetting("GetSetting[nowtime]", RowEditorState.Insert) } };

            Assert.True(VDB.InsertInto("Events", ref row));

            // The value went in through InsertInto and must come back as a DateTime within a
            // minute of now.
            object read = VDB.SQLExec("select dDate from Events").Rows[0]["dDate"];
            Assert.True(Math.Abs(((DateTime)read - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void EncodeGivesTheMd5BytesInDecimal()
        {
            Assert.Equal("33354741122871651676713774147412831195", GlobSet.encode("admin"));
        }
    }
}
