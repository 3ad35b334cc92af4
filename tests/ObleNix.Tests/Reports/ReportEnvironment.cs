using System;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Office;
using Sets;

namespace ObleNix.Tests.Reports
{
    /// <summary>
    /// What a report reads, as the program sets it: a fresh database with the subject's territory,
    /// the program folder (its Templates), the subject, control department and working year (this
    /// year) of SystemSet, the Russian culture. Cell() reads the workbook the last report left
    /// shown in the Excel stand-in.
    /// </summary>
    public static class ReportEnvironment
    {
        public const int Year = 2023;
        public const string Subject = "0000000077";
        public const string SubjectName = "Субъект 77";
        /// <summary>The subject's air base (Ter.id_alo); a test adds its ALO row when a report needs it.</summary>
        public const string SubjectAirBase = "0000000770";
        public const string Department = "Отдел авиационной охраны лесов";

        public static void Open()
        {
            TestDatabase.Open();
            Prepare();
        }

        /// <summary>The rest, on an open database: the program folder is the tests' own (ObleNix, Templates).</summary>
        public static void Prepare()
        {
            GlobSet.AppPath = TestDatabase.Bin;
            SystemSet.SubjectCode = Subject;
            SystemSet.ControlDepartment = Department;
            SystemSet.CurrentYear = DateTime.Now.Year;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            lock (ExcelObject.Shown)
                ExcelObject.Shown.Clear();
            Insert("Ter", "id", Subject, "id_alo", SubjectAirBase, "year", Year, "cod", "77", "name", SubjectName, "act", 1);
        }

        /// <summary>Adds a row: Insert("Ter", "id", "1", "year", 2023, ...).</summary>
        public static void Insert(string table, params object[] namesAndValues)
        {
            using (var connection = new SQLiteConnection(DataBaseSQLite.VDB.ConnectionString))
            {
                connection.Open();
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    var names = Enumerable.Range(0, namesAndValues.Length / 2).Select(i => (string)namesAndValues[2 * i]).ToArray();
                    command.CommandText = "insert into " + table + " (" + string.Join(", ", names) + ") values (" +
                                          string.Join(", ", names.Select(n => "@" + n)) + ")";
                    for (int i = 0; i < names.Length; i++)
                        command.Parameters.Add(new SQLiteParameter("@" + names[i], namesAndValues[2 * i + 1]));
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>Number of workbooks reports have shown since Open.</summary>
        public static int Shown
        {
            get { lock (ExcelObject.Shown) return ExcelObject.Shown.Count; }
        }

        /// <summary>A cell of the workbook the last report showed, read as EXL reads it.</summary>
        public static object Cell(string address, int sheet = 1)
        {
            object excel;
            lock (ExcelObject.Shown)
                excel = ExcelObject.Shown.Last();
            object book = Get(Get(excel, "Workbooks"), "Item", 1);
            object worksheet = Get(Get(book, "Worksheets"), "Item", sheet);
            return Get(Get(worksheet, "Range", address), "Value");
        }

        private static object Get(object target, string name, params object[] args)
        {
            return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, args);
        }
    }
}
