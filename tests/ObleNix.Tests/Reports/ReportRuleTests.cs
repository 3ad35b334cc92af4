/*
 * Checks three report rules. The parachute refusal count and its reason share one cell, and an
 * observer's birth date is printed as a date. A report set runs each report in turn and reports
 * every state it passes through. Data goes in through the ReportEnvironment helpers, and the
 * sheets are read back with Cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Common.Filter.FilterElements;
using Common.Reporting;
using Reporting;
using Xunit;
using static ObleNix.Tests.Reports.ReportEnvironment;

namespace ObleNix.Tests.Reports
{
    /// <summary>Faults found in the rules the reports rest on, and report sets.</summary>
    public class ReportRuleTests
    {
        [Fact]
        public void ParachuteRefusalsShowTheCountAndItsReasonAsText()
        {
            Open();
            Insert("ALO", "id", SubjectAirBase, "sokr", "Авиабаза");
            Insert("ParachuteProp", "ParachutePropId", "PP1", "Name", "Д-6", "Code", "1");
            Insert("Marka", "MarkaId", "M1", "Name", "Ан-2");
            Insert("table_11_12_2012", "id", "R1", "Year", Year, "TerId", Subject, "ParachutePropId", "PP1",
                "PrimaryRefusalCount", 1, "SecondaryUseCount", 4, "SecondaryRefusalCount", 2, "SecondaryRefusalInfo", "перехлест строп");
            Insert("table_11_12_2012_Other", "id", "O1", "Table11Id", "R1", "MarkaId", "M1", "JumpCount", 40, "WorkingJumpCount", 38);

            new ReportHandlers().Reporttable_11_2012(Year);

            Assert.Equal("Д-6", Cell("A14"));
            Assert.Equal("Ан-2", Cell("B10"));
            Assert.Equal(40L, Convert.ToInt64(Cell("B14")));
            // The refusal count 2 and the SecondaryRefusalInfo text share one cell, separated by a
            // line break.
            Assert.Equal("2\r\nперехлест строп", Cell("G14"));
        }

        [Fact]
        public void ObserversBirthDateIsADate()
        {
            Open();
            Insert("avia_14", "id", "R1", "nYear", Year, "ter", Subject, "FIO", "Иванов И. И.", "nDrYear", "1985-03-12 00:00:00", "nNalAll", 120, "nNalOhr", 80);

            new ReportHandlers().Report_14_avia(Year);

            Assert.Equal("Иванов И. И.", Cell("B17"));
            // The datetime string stored in nDrYear is shown as day.month.year without the time.
            Assert.Equal("12.03.1985", Cell("C17"));
            Assert.Equal(120, Cell("L17"));
        }

        [Fact]
        public void AReportSetRunsEachReportWithTheSetsOrTheReportsOwnValues()
        {
            Open();
            Insert("table_9", "id", "R1", "nYear", Year, "ter", Subject, "cKpoPr", "1С");
            var states = new List<ReportInformation>();
            // Every state change of every report is added to states, giving the Work, Done and
            // Error sequence checked below.
            ReportsFrm.DoUpdateReportFilterElement = states.Add;
            var set = new XmlDocument();
            set.LoadXml(@"<ReportSetNode Type=""ReportSet"" Name=""Годовой"">
  <ReportInReportSet ID=""1"" Container=""Таблицы годового отчета"" ReportName=""Таблица 22: Использование информационных технологий"">
    <ReportParameter Name=""year"" Value=""2023"" />
  </ReportInReportSet>
  <ReportInReportSet ID=""2"" Container=""Авиационные формы"" ReportName=""Форма 1-авиа"" />
  <ReportInReportSet ID=""3"" Container=""Авиационные формы"" ReportName=""Форма 99-авиа"" />
</ReportSetNode>");

            new ReportHandlers().ReportSetExecuter(set.DocumentElement.SelectNodes("ReportInReportSet"), false);

            // Reports 1 and 2 end Done and only report 3 ends in Error, which is why exactly two
            // reports count as shown.
            Assert.Equal(new[] { "1 Work", "1 Done", "2 Work", "2 Done", "3 Work", "3 Error" }, states.Select(s => s.Id + " " + s.State));
            Assert.All(states, s => Assert.False(s.IsOpenReportAfterBuilding));
            Assert.NotEmpty(states[5].ErrorMessage);
            Assert.Equal(2, Shown);
            // The current year, not the 2023 set for report 1, is expected here, since report 2
            // has no ReportParameter in the set and runs with its own values.
            Assert.Equal("за " + DateTime.Now.Year + " год", Cell("A9"));
        }
    }
}
