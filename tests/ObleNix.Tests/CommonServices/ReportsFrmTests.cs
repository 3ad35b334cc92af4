/*
 * A report catalogue names a handler assembly that is compiled in the test. Selecting the report
 * node and applying its filter calls Handlers.Run by reflection, using the year parameter's
 * default of 2020. The handler writes a result file, and the run must be audited in _AuditReport.
 * A stored report set is added so the tree shows both catalogue reports and report sets.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common.Filter;
using Common.Reporting;
using DataBaseSQLite;
using Xunit;

namespace ObleNix.Tests.CommonServices
{
    public class ReportsFrmTests
    {
        /// <summary>
        /// The result path replaces {0} inside a verbatim literal of the compiled code, so its
        /// backslashes need no escaping.
        /// </summary>
        const string Handler = @"
namespace TestReports
{
    public class Handlers
    {
        public void Run(int year)
        {
            System.IO.File.WriteAllText(@""{0}"", ""Отчет за "" + year);
        }
    }
}";

        /// <summary>
        /// {0} becomes the compiled DLL's path. The execution's year parameter is matched by name
        /// to Run's argument, and the node's Value gives the default 2020.
        /// </summary>
        const string Reporting = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Reporting>
  <ReportNode Name=""Тестовые"" Type=""Container"">
    <ReportNode Name=""Отчет за год"" Type=""Report"">
      <Parameters>
        <Parameter Name=""year"" Caption=""Год"" InputType=""Single"" Type=""Int32"" Value=""2020"" />
      </Parameters>
      <Execution Type=""Assembly"" AssemblyPath=""{0}"" ReportingClass=""TestReports.Handlers"" ReportingMethod=""Run"">
        <Parameters><Parameter Name=""year"" /></Parameters>
      </Execution>
    </ReportNode>
  </ReportNode>
</Reporting>";

        [Fact]
        public void AReportNodeRunsItsHandlerByReflectionAndTheRunIsAudited()
        {
            string result = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N") + ".txt");
            // Replace is used instead of string.Format because the handler source contains braces,
            // which string.Format would reject.
            string dll = ServicesEnvironment.Compile(Handler.Replace("{0}", result), Path.Combine(Path.GetTempPath(), "TestReports-" + Guid.NewGuid().ToString("N") + ".dll"));
            using (Form host = ServicesEnvironment.Program("reporting", Reporting.Replace("{0}", dll)))
            {
                // the report sets that ReportSetEditor stored come after the catalogue's reports
                VDB.SQLExec("insert into _XML_ReportSet (userId, xml) values ('system', '<ReportSetNode Name=\"Наборы\" Type=\"Container\"><ReportSetNode Name=\"Годовой\" Type=\"ReportSet\" /></ReportSetNode>')");
                ReportsFrm frm = new ReportsFrm { MdiParent = host };
                // DoConstract builds the tree before the form is shown.
                frm.DoConstract();
                frm.Show();
                TreeView tree = PluginTests.Find<TreeView>(frm).Single();
                // Nodes[0] holds the catalogue's reports and Nodes[1] the stored report sets; node
                // texts get a "1. " numbering prefix.
                Assert.Equal("1. Годовой", tree.Nodes[1].Nodes[0].Text);
                TreeNode report = tree.Nodes[0].Nodes[0];
                Assert.Equal("1. Отчет за год", report.Text);
                // Selecting the report loads its parameters into the filter control.
                tree.SelectedNode = report;
                FilterControl filter = PluginTests.Find<FilterControl>(frm).Single();

                // Applying the filter starts the report with the current parameter values.
                filter.BFC.UpdateFilterManual();

                Assert.True(NetCoreTests.Pump(() => File.Exists(result)));
                Assert.Equal("Отчет за 2020", File.ReadAllText(result));
                MyDataTable audit = null;
                // The query is assigned inside the lambda so the last polled table is kept. The
                // wait ends only when a single successful audit row exists.
                Assert.True(NetCoreTests.Pump(() => (audit = VDB.SQLExec("select * from _AuditReport")).Rows.Count == 1 && Convert.ToBoolean(audit.GC(0, "lsuccess"))));
                Assert.Equal("Отчет за год", audit.GC(0, "cReportName").ToString());
                Assert.Equal("0000000001", audit.GC(0, "cUserID").ToString());
                // The stored parameters record both the caption and the value as displayed.
                Assert.Contains("Name=\"Год\"", audit.GC(0, "xmlparameters").ToString());
                Assert.Contains("DisplayedAs=\"2020\"", audit.GC(0, "xmlparameters").ToString());
            }
        }
    }
}
