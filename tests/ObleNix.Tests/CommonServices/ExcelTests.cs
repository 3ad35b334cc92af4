/*
 * Fills cells through EXL, makes one cell bold, inserts a 2 x 2 block, expands a row and saves the
 * workbook. The file is then reopened with the Open XML SDK, so despite the .xls extension it is
 * written as an Open XML spreadsheet package. Cells are read into a dictionary keyed by cell
 * reference.
 */
using System;
using System.IO;
using System.Linq;
using Common;
using DocumentFormat.OpenXml.Packaging;
using S = DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace ObleNix.Tests.CommonServices
{
    public class ExcelTests
    {
        [Fact]
        public void ExlFillsTheExcelStandInAndSavesAWorkbook()
        {
            ServicesEnvironment.Create();
            string file = Path.Combine(Path.GetTempPath(), "ObleNix-" + Guid.NewGuid().ToString("N") + ".xls");
            using (EXL excel = new EXL())
            {
                excel.Ins("A1", "Отчет");
                excel.FontBold("A1", true);
                // The array is rows by columns: the first pair goes to A2 and B2, the second to A3
                // and B3.
                excel.InsData("A2", new object[,] { { "Самолеты", 3 }, { "Вертолеты", 2 } });
                // Row 2 is copied into a new row 3, and "Вертолеты" moves down to row 4.
                excel.Expand(2);
                Assert.Equal("Самолеты", excel.GetValue("A3"));
                Assert.Equal("Вертолеты", excel.GetValue("A4"));
                excel.SaveIt(file);
            }

            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(file, false))
            {
                WorkbookPart wb = doc.WorkbookPart;
                S.Sheet sheet = wb.Workbook.Sheets.Elements<S.Sheet>().First();
                // The assertions compare InnerText with the text itself. That holds only if
                // strings are stored in the cells rather than as shared-string indices.
                // ToDictionary throws if a cell reference appears twice.
                var cells = ((WorksheetPart)wb.GetPartById(sheet.Id)).Worksheet.Descendants<S.Cell>().ToDictionary(c => c.CellReference.Value, c => c.InnerText);
                Assert.Equal("Отчет", cells["A1"]);
                Assert.Equal("Самолеты", cells["A2"]);
                Assert.Equal("3", cells["B2"]);
                // The row moved down by Expand keeps its text at A4 in the saved file.
                Assert.Equal("Вертолеты", cells["A4"]);
            }
        }
    }
}
