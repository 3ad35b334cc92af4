/*
 * Runs one report of each family against the program's database and templates and reads back the
 * resulting cells. The first form is launched through the reports window as a user would launch
 * it. The others are a form listing all objects, ownership groups with subtotals, a subject table,
 * year figures against five-year averages, and a query table written row by row. Data goes in
 * through Insert as pairs of column name and value.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common.Filter;
using Common.Reporting;
using ObleNix.Tests.CommonServices;
using Reporting;
using Xunit;
using static ObleNix.Tests.Reports.ReportEnvironment;

namespace ObleNix.Tests.Reports
{
    /// <summary>One report of each family, run against the program's database and templates.</summary>
    public class ReportTests
    {
        /// <summary>Objects of the subject (active, year's, code not ending the air base's "00").</summary>
        private static void AddObjects()
        {
            Insert("ALO", "id", "A1", "cod", "770101", "sokr", "Авиаотделение 1", "id_ter", Subject, "year", Year, "act", 1);
            Insert("ALO", "id", "A2", "cod", "770102", "sokr", "Авиаотделение 2", "id_ter", Subject, "year", Year, "act", 1);
            // A3's code ends in 00 and A4 has act 0, so the forms below are expected to leave both
            // out.
            Insert("ALO", "id", "A3", "cod", "770100", "sokr", "Авиабаза", "id_ter", Subject, "year", Year, "act", 1);
            Insert("ALO", "id", "A4", "cod", "770103", "sokr", "Закрытое отделение", "id_ter", Subject, "year", Year, "act", 0);
        }

        /// <summary>
        /// As the user runs it: the reports window (administrator: XMLS/reporting.xml), the report's
        /// filter with the year set, the filter's button; ReportsFrm calls the handler by reflection on
        /// its worker thread. The catalogue names the program's file, here the tests' copy of it.
        /// </summary>
        [Fact]
        public void AviaFormListsTheObjectsWithDataAndTheirFigures()
        {
            string bin = TestDatabase.Bin;
            string reporting = File.ReadAllText(Path.Combine(bin, "XMLS", "reporting.xml"))
                .Replace("ObleNix.exe", Path.GetFileName(typeof(ReportHandlers).Assembly.Location));
            using (Form host = ServicesEnvironment.Program("reporting", reporting))
            {
                Prepare();
                AddObjects();
                Insert("avia_1", "id", "R1", "nYear", Year, "ter", Subject, "alo", "A2", "nOsmPl", 1500.5, "nAll_RF", 12, "nAll_pr", 3);
                // DoConstract builds the window's contents before Show; the tree and filter found
                // below come from it.
                var reports = new ReportsFrm { MdiParent = host };
                reports.DoConstract();
                reports.Show();
                TreeView tree = PluginTests.Find<TreeView>(reports).Single();
                // The first child of the first tree node is expected to be Форма 1-авиа.
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                Assert.Equal("1. Форма 1-авиа", tree.SelectedNode.Text);
                FilterControl filter = PluginTests.Find<FilterControl>(reports).Single();
                // The filter's year element gets the test year, the value the handler is then
                // called with.
                filter.BFC.FilterElementCollection["year"].TrySetObjects(new object[] { Year });

                filter.BFC.UpdateFilterManual();

                // The report is built on a worker thread, so the test pumps messages until one
                // report has been shown and the filter button has left its Cancel state.
                Assert.True(NetCoreTests.Pump(() => Shown == 1 && filter.ButtonType != FilterButtonType.Cancel));
                Assert.Equal("за 2023 год", Cell("A9"));
                Assert.Equal(SubjectName, Cell("B2"));
                Assert.Equal(Department, Cell("B4"));
                // Row 19 is the first data row. Only A2 has an avia_1 row, so the form lists that
                // one object and row 20 stays empty.
                Assert.Equal(1, Convert.ToInt32(Cell("A19")));
                Assert.Equal("Авиаотделение 2", Cell("B19"));
                Assert.Equal("770102", Cell("C19"));
                Assert.Equal(1500.5, Cell("D19"));
                Assert.Equal(12.0, Cell("E19"));
                // F19 is 0.0 although the insert set no value for that figure.
                Assert.Equal(0.0, Cell("F19"));
                Assert.Equal(3.0, Cell("O19"));
                Assert.Null(Cell("B20"));
            }
        }

        [Fact]
        public void AviaFormForAllObjectsListsEveryActiveObjectOfTheSubject()
        {
            Open();
            AddObjects();
            Insert("avia_1", "id", "R1", "nYear", Year, "ter", Subject, "alo", "A2", "nOsmPl", 7);

            // The second argument 1 lists every active object, so A1 appears with an empty D19
            // even though it has no data row.
            new ReportHandlers().Report1_avia(Year, 1);

            Assert.Equal("Авиаотделение 1", Cell("B19"));
            Assert.Null(Cell("D19"));
            Assert.Equal(2, Convert.ToInt32(Cell("A20")));
            Assert.Equal("Авиаотделение 2", Cell("B20"));
            Assert.Equal(7.0, Cell("D20"));
            // Row 21 is empty because the air base A3 and the inactive A4 are not listed.
            Assert.Null(Cell("B21"));
        }

        [Fact]
        public void OwnershipGroupsGetSubtotalsAndTheFormAGrandTotal()
        {
            Open();
            AddObjects();
            Insert("Prinad", "id", "P1", "name_god", "Федеральные", "cod", "1", "act", 1);
            Insert("Prinad", "id", "P2", "name_god", "Муниципальные", "cod", "2", "act", 1);
            Insert("avia_2_1", "id", "R1", "nYear", Year, "ter", Subject, "pri_kpri", "P1", "alo", "A1", "nVsego", 4, "nOhrVsego", 10, "nProchTrain", 1);
            Insert("avia_2_1", "id", "R2", "nYear", Year, "ter", Subject, "pri_kpri", "P1", "alo", "A2", "nOhrVsego", 5, "nProchTrain", 2);
            Insert("avia_2_1", "id", "R3", "nYear", Year, "ter", Subject, "pri_kpri", "P2", "alo", "A1", "nOhrVsego", 7);

            new ReportHandlers().Report_2_1_avia(Year, 0);

            Assert.Equal("Федеральные", Cell("A14"));
            Assert.Equal("Авиаотделение 1", Cell("B15"));
            Assert.Equal("4", Cell("D15"));
            Assert.Equal("Авиаотделение 2", Cell("B16"));
            // The Федеральные subtotal adds both of its rows: K17 = 10 + 5 = 15 and N17 = 1 + 2 =
            // 3.
            Assert.Equal(15, Cell("K17"));
            Assert.Equal(3, Cell("N17"));
            Assert.Equal("Муниципальные", Cell("A18"));
            // Row numbering runs on across groups, so the first Муниципальные row is number 3.
            Assert.Equal(3, Convert.ToInt32(Cell("A19")));
            Assert.Equal(7, Cell("K20"));
            // N20 is 0, not empty, for a group whose only row set no nProchTrain.
            Assert.Equal(0, Cell("N20"));
            // The grand total adds the subtotals: K22 = 15 + 7 = 22 and N22 = 3 + 0 = 3.
            Assert.Equal(22, Cell("K22"));
            Assert.Equal(3, Cell("N22"));
        }

        [Fact]
        public void SubjectTableWritesTheSubjectsRowIntoItsPlaces()
        {
            Open();
            Insert("table_9", "id", "R1", "nYear", Year, "ter", Subject, "cKpoPr", "1С", "cKpoRazr", "Свой отдел", "cProchNazn", "Учет пожаров");

            new ReportHandlers().Reporttable_19(Year);

            Assert.Equal(SubjectName, Cell("A1"));
            Assert.Equal(Department, Cell("A3"));
            Assert.Equal("Использование информационных технологий за 2023 год", Cell("A6"));
            Assert.Equal("1С", Cell("C11"));
            Assert.Equal("Свой отдел", Cell("D11"));
            // No value was inserted for this place, so E11 stays empty.
            Assert.Null(Cell("E11"));
            Assert.Equal("Учет пожаров", Cell("B23"));
        }

        [Fact]
        public void YearFiguresStandBesideTheFiveYearAverageAndTheirRatio()
        {
            Open();
            Insert("table_28_1", "id", "R1", "Year", Year, "terId", Subject,
                "AllFireCount", 30, "AllFireCountAvg5Year", 100,
                "AllFireAreaAvg", 12.5, "AllFireAreaAvgAvg5Year", 0,
                "CrownFireCount", 250, "CrownFireCountAvg5Year", 100,
                "UndergroundFireCount", 120, "UndergroundFireCountAvg5Year", 100,
                "BigFireCount", 5);

            new ReportHandlers().Reporttable_28_1_2022(Year);

            Assert.Equal(SubjectName, Cell("A1"));
            Assert.Equal(30.0, Cell("C9"));
            Assert.Equal(100.0, Cell("D9"));
            // The year is below the average, so the ratio is taken the other way round: 100 / 30 =
            // 3.33, written with one decimal and a comma as 3,3.
            Assert.Equal("Уменьшилось в 3,3 раз", Cell("E9"));
            Assert.Equal(12.5, Cell("C10"));
            // With a five-year average of 0, no comparison is written.
            Assert.Null(Cell("E10"));
            // 250 / 100 = 2.5 is shown as an increase.
            Assert.Equal("Увеличилось в 2,5 раз", Cell("E11"));
            // 120 against 100 is written as a percentage, 120,0 %, rather than as a multiple.
            Assert.Equal("120,0 %", Cell("E13"));
            Assert.Equal(5.0, Cell("C15"));
            Assert.Null(Cell("D15"));
            // No average was inserted for BigFireCount, so both the average and the comparison
            // cells stay empty.
            Assert.Null(Cell("E15"));
        }

        [Fact]
        public void QueryTableGoesIntoTheSheetRowByRow()
        {
            Open();
            Insert("Marka", "MarkaId", "M1", "MarkaCode", "12", "Name", "Ми-8");
            Insert("CharterFlight", "id", "C1", "Year", Year, "TerId", Subject, "FlightDate", "2023-07-14 10:30:00", "Route", "Тура - Ванавара",
                "TeamInfo", "Группа 5", "ChartererName", "Авиабаза", "CompanyName", "Авиакомпания", "MarkaId", "M1", "FlightTimeHours", 3.5, "Cost", 420000);
            Insert("CharterFlight", "id", "C2", "Year", Year, "TerId", Subject, "FlightDate", "2023-08-01 09:00:00", "Route", "Тура - Байкит", "MarkaId", "M1");
            Insert("CharterFlight", "id", "C3", "Year", Year - 1, "TerId", Subject, "FlightDate", "2022-08-01 09:00:00", "Route", "Прошлый год");

            new ReportHandlers().CharterFlightReport(Year);

            Assert.Equal(SubjectName, Cell("A1"));
            Assert.Equal("Чартерные воздушные перевозки за 2023 год", Cell("A5"));
            // The expected order puts C2 on row 10 before C1 on row 11. C3 is from the previous
            // year and is not listed, so row 12 stays empty.
            Assert.Equal(1, Convert.ToInt32(Cell("A10")));
            Assert.Equal("01.08.2023", Cell("B10"));
            Assert.Equal("Тура - Байкит", Cell("C10"));
            Assert.Equal(2, Convert.ToInt32(Cell("A11")));
            Assert.Equal("14.07.2023", Cell("B11"));
            Assert.Equal("Тура - Ванавара", Cell("C11"));
            Assert.Equal("Группа 5", Cell("D11"));
            Assert.Equal("Авиакомпания", Cell("F11"));
            // The aircraft column joins the Marka code and name as code, dot, name.
            Assert.Equal("12. Ми-8", Cell("G11"));
            Assert.Equal(3.5, Convert.ToDouble(Cell("H11")));
            Assert.Equal(420000.0, Convert.ToDouble(Cell("I11")));
            Assert.Null(Cell("A12"));
        }
    }
}
