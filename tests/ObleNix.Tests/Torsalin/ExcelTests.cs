/*
 * Checks ExcelManager and ExcelWriter by writing .xlsx files into fresh temp folders and reading
 * them back with the Open XML SDK, independently of the writer. The first test builds a template,
 * then reopens it through OpenTemplate to fill a small table and replace {{r.Name}}-style marks in
 * an output copy. The second checks how InsertRows rewrites formula references. The third adds
 * protection, a footer and a drawing to a file with the SDK before ExcelWriter edits it, then
 * validates the result.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Spreadsheet;
using Torsalin.Common.Reporting;
using Xunit;
using HorizontalAlignment = Torsalin.Common.Reporting.HorizontalAlignment;
using BorderStyle = Torsalin.Common.Reporting.BorderStyle;

namespace ObleNix.Tests.Torsalin
{
    public class ExcelTests
    {
        /// <summary>
        /// The source object for ReplaceMarks and InsertLargeTable. Its property names are what the
        /// r marks and the column list refer to.
        /// </summary>
        public class Report { public string Name { get; set; } public int Year { get; set; } }

        [Fact]
        public void ExcelWriterWritesWorkbookThatOpenXmlReadsBack()
        {
            string dir = TestDatabase.TempFolder();
            var manager = new ExcelManager();
            string template = Path.Combine(dir, "template.xlsx");
            using (var writer = manager.CreateNew(template))
            {
                // The r marks stay literal text in the template and are only replaced by
                // ReplaceMarks on the second pass.
                writer.SetCellValue("A", 1, "Отчёт {{r.Name}} за {{r.Year}}");
                writer.SetCellValue("B", 2, "{{r.Year}}");
                // Numbers are stored as numbers, so 2.5 reads back as the CellValue "2.5" with a
                // dot.
                writer.SetCellValue("A", 3, 2.5);
                writer.SetCellValue("B", 3, 4);
                writer.SetCellFormula("C", 3, "A3+B3");
                // AA3 is written before D3. The check below expects the row in the order A, B, C,
                // D, AA, which shows cells are placed by column rather than in call order.
                writer.SetCellValue("AA", 3, "итог");
                writer.SetCellValue("D", 3, "после C");
                writer.SetCellValue("A", 5, "шаблон");
                // Font, border and alignment are registered separately, and CreateStyle combines
                // them into one format index that is then applied to A1.
                uint font = writer.CreateFontStyle("Arial", 12, isBold: true);
                uint border = writer.CreateBorderStyle(BorderStyle.Thin, BorderStyle.Double);
                uint style = writer.CreateStyle(font, null, border, null, HorizontalAlignment.Center);
                writer.SetCellStyle("A", 1, style);
                // These arguments yield the merged range A1:C1.
                writer.MergeCells("A", 1, 3, 1);
                writer.Save();
            }

            string report;
            // OpenTemplate writes into the out subfolder under the template's file name, as the
            // path check below shows.
            using (var writer = manager.OpenTemplate(template, Path.Combine(dir, "out")))
            {
                report = writer.FileName;
                // The template's own text at A5 is readable before the table is written over it.
                Assert.Equal("шаблон", writer.GetCellValue("A", 5));
                var table = new DataTable();
                table.Columns.Add("Код", typeof(int));
                table.Columns.Add("Имя", typeof(string));
                table.Rows.Add(1, "один");
                table.Rows.Add(2, "два");
                // The rows are written from A5 with no caption row: A5:B6 holds 1, один, 2, два,
                // replacing the template text.
                writer.InsertSmallTable("A", 5, table);
                // Each {{r.Property}} mark becomes that property's value, including marks inside
                // longer text such as A1.
                writer.ReplaceMarks(new Report { Name = "МЧС", Year = 2024 }, "r");
                writer.Save();
            }
            Assert.Equal(Path.Combine(dir, "out", "template.xlsx"), report);

            using (var doc = SpreadsheetDocument.Open(report, false))
            {
                var sheet = doc.WorkbookPart.WorksheetParts.First().Worksheet;
                // Finds the single cell with a given reference, and fails if the writer left none
                // or a duplicate.
                Func<string, Cell> cell = r => sheet.Descendants<Cell>().Single(c => c.CellReference == r);
                // A1 mixes text and marks, so it stays text with both values substituted, while B2
                // held only a mark and its CellValue reads "2024".
                Assert.Equal("Отчёт МЧС за 2024", cell("A1").InnerText);
                Assert.Equal("2024", cell("B2").CellValue.Text);
                Assert.Equal("A3+B3", cell("C3").CellFormula.Text);
                Assert.Equal("2.5", cell("A3").CellValue.Text);
                Assert.Equal(new[] { "A3", "B3", "C3", "D3", "AA3" },
                    sheet.Descendants<Row>().Single(r => r.RowIndex == 3).Elements<Cell>().Select(c => c.CellReference.Value));
                Assert.Equal(new[] { "1", "один", "2", "два" },
                    new[] { cell("A5").CellValue.Text, cell("B5").InnerText, cell("A6").CellValue.Text, cell("B6").InnerText });
                // Exactly one merge exists, so OpenTemplate and the later edits kept A1:C1 and
                // added none.
                Assert.Equal("A1:C1", sheet.Descendants<MergeCell>().Single().Reference.Value);

                var styles = doc.WorkbookPart.WorkbookStylesPart.Stylesheet;
                // The StyleIndex of A1 points into CellFormats, whose FontId and BorderId in turn
                // index Fonts and Borders, and each lookup follows that chain.
                var format = (CellFormat)styles.CellFormats.ElementAt((int)cell("A1").StyleIndex.Value);
                Assert.Equal(HorizontalAlignmentValues.Center, format.Alignment.Horizontal.Value);
                var f = (Font)styles.Fonts.ElementAt((int)format.FontId.Value);
                Assert.NotNull(f.Bold);
                var b = (Border)styles.Borders.ElementAt((int)format.BorderId.Value);
                // The first style given to CreateBorderStyle lands on the top edge and the second
                // on the bottom.
                Assert.Equal(BorderStyleValues.Thin, b.TopBorder.Style.Value);
                Assert.Equal(BorderStyleValues.Double, b.BottomBorder.Style.Value);
            }
        }

        /// <summary>
        /// Rows inserted above a formula move its references, three-letter columns and absolute
        /// ones too (with their $ markers), and a function name that ends in digits (LOG10, ATAN2)
        /// is no reference: it stays as it is.
        /// </summary>
        [Fact]
        public void InsertedRowsMoveAFormulasReferencesButNotItsFunctionNames()
        {
            string dir = TestDatabase.TempFolder();
            string file = Path.Combine(dir, "rows.xlsx");
            using (var writer = new ExcelManager().CreateNew(file))
            {
                writer.SetCellValue("A", 1, "строка");
                writer.SetCellValue("A", 12, 100);
                writer.SetCellValue("B", 12, 4);
                writer.SetCellFormula("C", 12, "LOG10(A12)/B12+ATAN2(A12,B12)+SUM(AAA12:ABC12)+$A$12*A$12");
                // Two rows are inserted at the top, so row 12 becomes 14 and C12 is found as C14.
                // Every reference, absolute rows included, gains 2.
                writer.InsertRows(1, 2);
                writer.Save();
            }

            using (var doc = SpreadsheetDocument.Open(file, false))
            {
                var sheet = doc.WorkbookPart.WorksheetParts.First().Worksheet;
                Cell c = sheet.Descendants<Cell>().Single(x => x.CellReference == "C14");
                // The expected text differs from the input only in row numbers, 12 becoming 14.
                Assert.Equal("LOG10(A14)/B14+ATAN2(A14,B14)+SUM(AAA14:ABC14)+$A$14*A$14", c.CellFormula.Text);
            }
        }

        /// <summary>
        /// A template whose sheet is protected and has a footer and a drawing takes a merge, a page
        /// break and a large table of objects, one with a null text: the file stays valid, the
        /// footer keeps its text and the null text gives an empty cell.
        /// </summary>
        [Fact]
        public void AMergeAPageBreakAndALargeTableKeepATemplatesProtectionFooterAndDrawing()
        {
            string dir = TestDatabase.TempFolder();
            string file = Path.Combine(dir, "large.xlsx");
            // A minimal file with text in A1, so the SDK pass below has a valid sheet to extend.
            using (var writer = new ExcelManager().CreateNew(file))
            {
                writer.SetCellValue("A", 1, "Отчёт");
                writer.Save();
            }
            // Opened for editing with the SDK; disposing it saves the added part and elements.
            using (var doc = SpreadsheetDocument.Open(file, true))
            {
                var part = doc.WorkbookPart.WorksheetParts.First();
                // The Drawing element refers to this part by the relationship id from GetIdOfPart.
                var drawing = part.AddNewPart<DrawingsPart>();
                drawing.WorksheetDrawing = new DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing();
                // In the sheet schema, the merge and page-break elements belong between these
                // appended ones, so the validation below shows whether the writer puts them in the
                // right place.
                part.Worksheet.Append(new SheetProtection { Sheet = true }, new HeaderFooter(new OddFooter("Лист &P")),
                    new Drawing { Id = part.GetIdOfPart(drawing) });
            }

            // ExcelWriter is opened straight on the file with no Save call, so the checks below
            // depend on disposal writing the changes.
            using (var writer = new ExcelWriter(file))
            {
                writer.MergeCells("A", 1, 2, 1);
                writer.InsertPageBreak(3);
                // The table starts at A2 with one row per object and the columns in the listed
                // order. The second object's null Name gives an empty A3, and 2025 lands in B3.
                writer.InsertLargeTable("A", 2, new[] { new Report { Name = "МЧС", Year = 2024 }, new Report { Year = 2025 } }, new[] { "Name", "Year" });
            }

            using (var doc = SpreadsheetDocument.Open(file, false))
            {
                // Collects the validator's error descriptions so that a failure shows each
                // message.
                Assert.Empty(new OpenXmlValidator().Validate(doc).Select(e => e.Description));
                var sheet = doc.WorkbookPart.WorksheetParts.First().Worksheet;
                Assert.Equal("Лист &P", sheet.Descendants<OddFooter>().Single().Text);
                // Cells in document order: A1, then A2:B2 and A3:B3 with no caption row, and no
                // cell was added for the merged B1.
                Assert.Equal(new[] { "Отчёт", "МЧС", "2024", "", "2025" }, sheet.Descendants<Cell>().Select(c => c.InnerText));
            }
        }
    }
}
