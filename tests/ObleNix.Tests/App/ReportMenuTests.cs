/*
 * Runs the first catalogue report, Форма 1-авиа, from the Reports window and checks three results:
 * one shown report, a written .xlsx in the temporary folder that holds the year heading, and a
 * successful row in _AuditReport. The run starts when the window's filter is updated by hand. It
 * is awaited through the window's private background worker and the count of shown reports.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common.Filter;
using Common.Reporting;
using DataBaseSQLite;
using DocumentFormat.OpenXml.Packaging;
using ObleNix.Tests.CommonServices;
using Xunit;

namespace ObleNix.Tests.App
{
    public class ReportMenuTests
    {
        /// <summary>
        /// A report of the shipped catalogue (reporting.xml) runs from the Reports window: its
        /// handler is found in ObleNix.exe, fills its template in Excel and the run is audited. The
        /// workbook shown in Excel is written to the user's temporary folder (README).
        /// </summary>
        [Fact]
        public void ACatalogueReportRunsFromTheReportsWindow()
        {
            using (main_frm frm = AppEnvironment.Start())
            using (var driver = new DialogDriver())
            {
                // Clears the shared list of shown workbooks under its lock, so entries from
                // earlier tests do not count.
                lock (Office.ExcelObject.Shown)
                    Office.ExcelObject.Shown.Clear();
                ((ToolStripMenuItem)frm.MainMenuStrip.Items["reportsMenu"]).DropDownItems["reportsFrmMenu"].PerformClick();
                ReportsFrm reports = frm.MdiChildren.OfType<ReportsFrm>().Single();
                TreeView tree = PluginTests.Find<TreeView>(reports).Single();
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                Assert.Equal("1. Форма 1-авиа", tree.SelectedNode.Text);
                var worker = (BackgroundWorker)typeof(ReportsFrm).GetField("bgWorker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(reports);
                // Taken one second back, so a file written within the same second still passes the
                // later >= check on LastWriteTime.
                System.DateTime started = System.DateTime.Now.AddSeconds(-1);
                PluginTests.Find<FilterControl>(reports).Single().BFC.UpdateFilterManual();
                Assert.True(NetCoreTests.Pump(() => !worker.IsBusy && Reports.ReportEnvironment.Shown == 1));
                Assert.Empty(driver.Messages);
                // Takes the newest 1_avia*.xlsx, because earlier runs may have left others in the
                // temporary folder.
                FileInfo written = new DirectoryInfo(Path.GetTempPath()).GetFiles("1_avia*.xlsx").OrderBy(f => f.LastWriteTime).Last();
                Assert.True(written.LastWriteTime >= started);
                using (SpreadsheetDocument book = SpreadsheetDocument.Open(written.FullName, false))
                    Assert.Contains(book.WorkbookPart.WorksheetParts.SelectMany(p => p.Worksheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>()), c => c.InnerText == "за " + Sets.SystemSet.CurrentYear + " год");
                MyDataTable audit = VDB.SQLExec("select cReportName, lsuccess from _AuditReport");
                Assert.Equal("Форма 1-авиа", audit.GC(0, "cReportName").ToString());
                Assert.True(System.Convert.ToBoolean(audit.GC(0, "lsuccess")));
            }
        }
    }
}
