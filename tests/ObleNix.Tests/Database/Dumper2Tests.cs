/*
 * Checks the Dumper2 dump tools on a two-table database where Flight rows reference Airport rows.
 * It writes the data tables to a file and loads them back after the rows are deleted or changed.
 * It also reads foreign keys, child tables, keys and indexes from the schema. Every test first
 * builds the database through OpenAirports, which waits for Dumper2 to report itself ready before
 * any dump call is made.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Dumper;
using DataBaseSQLite;
using Xunit;

namespace ObleNix.Tests.Database
{
    public class Dumper2Tests
    {
        /// <summary>
        /// Equals the dOpened value inserted for A1, so the round trip is checked to the second.
        /// </summary>
        private static readonly DateTime Opened = new DateTime(1998, 3, 12, 9, 15, 0);

        /// <summary>
        /// A database with a parent and a child table, and the Dumper initialised on it.
        /// </summary>
        private static string OpenAirports(string name)
        {
            string file = SampleDatabase.Open(name,
                "create table _MessageType (id integer primary key, cName varchar(100), cTable varchar(100))",
                "create table _ExtendedProperties (TableName varchar(128), Name varchar(128), Value varchar(500), primary key (TableName, Name))",
                "create table Airport (id varchar(10) primary key, cName varchar(50), dOpened datetime, nRunway numeric(10,2), bActive bit, bLogo blob)",
                "create table Flight (id varchar(10) primary key, Airport_id varchar(10) references Airport(id) on delete cascade, nHours numeric(10,2), nDelay integer, nGate smallint)",
                "create unique index IX_Airport_cName on Airport (cName)",
                "insert into Airport values ('A1', 'Шереметьево', '1998-03-12 09:15:00', 3700.5, 1, X'0102FF')",
                "insert into Airport (id, cName) values ('A2', 'Внуково')",
                "insert into Flight values ('F1', 'A1', 2.75, -1, -2)");
            TestDatabase.DumperIdle();
            // Clearing the flag first means the loop below ends only once readiness is reported
            // again for this new database, not on a value left by an earlier test. It gives up
            // after 30 seconds, and the assert then fails.
            Dumper2._IsReady = false;
            DateTime until = DateTime.Now.AddSeconds(30);
            while (!Dumper2.IsReady && DateTime.Now < until)
                Thread.Sleep(50);
            Assert.True(Dumper2.IsReady);
            TestDatabase.DumperIdle();
            return file;
        }

        [Fact]
        public void SaveAllDBDumpsTheDataTablesAndImportDataLoadsThemBack()
        {
            string file = OpenAirports("dump_roundtrip") + ".dmp";

            Dumper2.SaveAllDB(file, Dumper2.TypeOfTables.ALLNodel_Tables);
            // Both data tables are emptied, so every row checked below must come from the dump
            // file.
            VDB.SQLDMLExec("delete from Flight");
            VDB.SQLDMLExec("delete from Airport");
            VDB.SQLDMLExec("update _MessageType set cName = 'kept'");
            Assert.True(Dumper2.importPartShot(file, null, null));

            MyDataTable airports = VDB.SQLExec("select * from Airport order by id");
            Assert.Equal(2, airports.Rows.Count);
            Assert.Equal("Шереметьево", airports.GCstring(0, "cName"));
            Assert.Equal(Opened, airports.Rows[0]["dOpened"]);
            Assert.Equal(3700.5m, airports.Rows[0]["nRunway"]);
            Assert.Equal(true, airports.Rows[0]["bActive"]);
            Assert.Equal(new byte[] { 1, 2, 255 }, (byte[])airports.Rows[0]["bLogo"]);
            // A2 was inserted without dOpened, so its null must survive the dump as DBNull.
            Assert.Equal(DBNull.Value, airports.Rows[1]["dOpened"]);
            MyDataTable flights = VDB.SQLExec("select * from Flight");
            Assert.Equal("A1", flights.GCstring(0, "Airport_id"));
            Assert.Equal(2.75m, flights.Rows[0]["nHours"]);
            // The CLR types follow the declared column types: integer reads back as long and
            // smallint as short.
            Assert.Equal(-1L, flights.Rows[0]["nDelay"]);
            Assert.Equal((short)-2, flights.Rows[0]["nGate"]);
            // System tables (named with "_") stay out of the dump.
            Assert.Equal("kept", VDB.SQLExec("select cName from _MessageType where cTable = 'Airport'").GCstring(0, "cName"));
            File.Delete(file);
        }

        [Fact]
        public void ImportDataUpdatesRowsThatAreThere()
        {
            string file = OpenAirports("dump_update") + ".dmp";

            Dumper2.SaveAllDB(file, Dumper2.TypeOfTables.ALLNodel_Tables);
            VDB.SQLDMLExec("update Airport set nRunway = 1 where id = 'A1'");
            // The changed row is still present, so the import must overwrite it by key; the count
            // of two shows that no duplicate was added.
            Assert.True(Dumper2.importPartShot(file, null, null));

            MyDataTable airports = VDB.SQLExec("select * from Airport order by id");
            Assert.Equal(2, airports.Rows.Count);
            Assert.Equal(3700.5m, airports.Rows[0]["nRunway"]);
            File.Delete(file);
        }

        [Fact]
        public void ForeignAndChildTablesComeFromTheForeignKeys()
        {
            OpenAirports("dump_keys");

            string[] foreign = Dumper2.GetForeignTables("Flight", out Collection<StringCollection> myFields, out Collection<StringCollection> foreignFields);
            StringCollection children = Dumper2.GetChildTables("Airport", out Collection<StringCollection> parentFields, out Collection<StringCollection> childFields);

            Assert.Equal(new[] { "Airport" }, foreign);
            // Index 0 of each collection is the first foreign key, and the two collections pair
            // the referencing column with the referenced one.
            Assert.Equal("Airport_id", myFields[0][0]);
            Assert.Equal("id", foreignFields[0][0]);
            Assert.Equal(new[] { "Flight" }, children.Cast<string>());
            Assert.Equal("id", parentFields[0][0]);
            Assert.Equal("Airport_id", childFields[0][0]);
            Assert.Equal(new[] { "Flight" }, Dumper2.GetChildTables("Airport").Cast<string>());
            Assert.Equal(new[] { "id" }, Dumper2.GetTableKeys("Airport"));
            // Two indexes are expected: the unique index on cName and the one SQLite builds
            // automatically for a text primary key.
            Assert.Equal(2, Dumper2.GetTableIndexes("Airport").Count);
        }
    }
}
