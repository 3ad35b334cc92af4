/*
 * Opens an existing .xlsx workbook with the Open XML SDK and edits one active worksheet at a time.
 * Callers can read and write typed cell values and formulas, copy or clear regions, insert rows
 * and fill template rows from a DataTable or an object list, replace {{mark}} placeholders, add
 * styles and set column, row, merge, page-break and frozen-pane settings. Most setters save the
 * worksheet part as soon as they change it. Close saves the worksheet and the stylesheet, drops
 * the calculation chain and releases the file, and Save reopens the same file on the same sheet.
 * The large-table inserts close the writer and stream-copy the sheet into a new part, so Save must
 * be called before any further worksheet call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Torsalin.Exceptions;

namespace Torsalin.Common.Reporting
{
    /// <summary>
    /// All state lives in the fields below. After Close, stream, doc, activeWorksheet and
    /// stylesheet are null until Save or the constructor opens the file again.
    /// </summary>
    public class ExcelWriter : IExcelWriter
    {
        /// <summary>
        /// Set by the first Dispose call, so a second Dispose does not run Close again.
        /// </summary>
        private bool _disposed;
        private SpreadsheetDocument doc;
        private Worksheet activeWorksheet;
        /// <summary>
        /// One-based position of the active sheet among the workbook's Sheets, not its name. It is
        /// kept so that Save and InsertData can find the same sheet after the document is reopened.
        /// </summary>
        private int activeWorksheetIndex;
        private Stylesheet stylesheet;
        /// <summary>
        /// Used as the "document is open" flag: CheckState and Close both test it for null.
        /// </summary>
        private Stream stream;
        private string fileName;

        // Максимальное количество столбцов в таблице Excel 2007.
        private const uint MaxColumnCount = 16383u;

        /// <summary>
        /// The file must already exist, because FileMode.Open throws otherwise. It stays open for
        /// reading and writing until Close, Dispose or a large-table insert. Sheet 1 becomes
        /// active, and any failure while opening is wrapped in an ExcelException.
        /// </summary>
        public ExcelWriter(string fileName)
        {
            this.fileName = fileName;

            try
            {
                // The stream must be assigned before SetActiveSheet runs. While stream is null,
                // SetActiveSheet only records the index and loads no worksheet.
                this.stream = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite);
                this.doc = SpreadsheetDocument.Open(this.stream, true);
                this.SetActiveSheet(1);

                var wsp = this.doc.WorkbookPart.WorkbookStylesPart;
                if (wsp != null)
                    this.stylesheet = wsp.Stylesheet;

                // Sign only changes package properties in memory. They reach the file when Close
                // disposes the document.
                Sign(this.doc);
            }
            catch (Exception ex)
            {
                throw new ExcelException("Ошибка при открытии файла", ex);
            }
        }

        public void Dispose()
        {
            // Close runs only on this path, because disposing is true here.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag is set whether or not disposing is true, so Close is attempted at most once
            // through Dispose.
            if (!this._disposed)
            {
                if (disposing)
                    this.Close();
                this._disposed = true;
            }
        }

        // Saves document and releases all used resources.
        private void Close()
        {
            // With no open stream the whole body is skipped. This makes Close a no-op after
            // Dispose, after InsertData, or on a second call.
            if (this.stream != null)
            {
                try
                {
                    if (this.activeWorksheet != null)
                    {
                        // The DOM changes to the worksheet and the stylesheet must be written into
                        // their parts before the document is disposed, otherwise they are lost.
                        // Each reference is then cleared so that a later SetActiveSheet does not
                        // save a stale worksheet.
                        this.activeWorksheet.Save();
                        this.activeWorksheet = null;
                    }
                    if (this.stylesheet != null)
                    {
                        this.stylesheet.Save();
                        this.stylesheet = null;
                    }
                    if (this.doc != null)
                    {
                        // issue fix on some systems Excel 2007 cannot open a file edited using Open XML SDK v2.0
                        // see http://social.msdn.microsoft.com/Forums/en-IN/openxmldeveloper/thread/55e356bd-56ba-4e39-a163-c2ff1d2e98b7 for details
                        var wbPart = this.doc.WorkbookPart;
                        // The calculation chain lists formula cells by address, so after rows are
                        // shifted, inserted or removed it can name the wrong cells. The part is
                        // optional in a package and is deleted here when present.
                        var calcPart = wbPart.CalculationChainPart;
                        if (calcPart != null)
                            wbPart.DeletePart(calcPart);

                        // Disposing the document writes the package into the stream. Only after
                        // that is the stream flushed and closed.
                        this.doc.Dispose();
                        this.doc = null;
                    }
                    if (this.stream != null)
                    {
                        this.stream.Flush();
                        this.stream.Close();
                        this.stream = null;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure during saving is rethrown as ExcelException. Fields cleared
                    // before the failure stay cleared.
                    throw new ExcelException("Ошибка при сохранении документа", ex);
                }
            }
        }

        public string FileName { get { return this.fileName; } }

        // Gets formatted value of cell at specified address.
        public string GetCellValue(string column, int row)
        {
            // Both a loaded worksheet and an open stream are required; otherwise an ExcelException
            // is thrown.
            this.CheckState();

            // CheckColumnName accepts either case, but the cell lookup below compares the
            // reference text exactly. A lowercase "b" therefore finds nothing in a sheet whose
            // references are written as "B5".
            CheckColumnName(column);

            if (row < 1)
                throw new ArgumentOutOfRangeException("row");

            // The query is deferred, so Count and First each enumerate SheetData again. It matches
            // the Row element by its RowIndex attribute.
            var rows = from r in this.activeWorksheet.GetFirstChild<SheetData>().Elements<Row>()
                       where r.RowIndex == row
                       select r;
            if (rows.Count() != 0)
            {
                //  get the correct cell in the row
                var cells = from r in rows.First().Elements<Cell>()
                            where r.CellReference.Value == column + row
                            select r;

                // Only cells with a type attribute return text. A cell without DataType, the usual
                // form for plain numbers, yields null. A shared string is resolved through its
                // table index, an inline string is returned as its text, and any other type
                // returns the raw CellValue text.
                if (cells.Count() > 0 && cells.First().DataType != null)
                {
                    // return its inner text value
                    if (cells.First().DataType == CellValues.SharedString)
                        return this.GetSharedString(cells.First().CellValue.InnerXml);
                    else if (cells.First().DataType == CellValues.InlineString)
                        return cells.First().InlineString.InnerText;
                    else if (cells.First().CellValue != null)
                        return cells.First().CellValue.Text;
                }
            }

            // Null stands for a missing row, a missing cell, an untyped cell or a typed cell
            // without a value.
            return null;
        }

        // Copies a specified region to a specified target column and row of the active worksheet.
        // The region includes character at the start and end points.
        public void CopyRegion(string column, int row, int columnCount, int rowCount, string targetColumn, int targetRow)
        {
            // Works in two passes. First the source block is cloned into detached rows, renumbered
            // as if it started at A1. Then each clone is placed at targetColumn/targetRow plus its
            // offset. Example: B3 with 2 columns and 2 rows copied to E10 clones B3 as A1 and
            // writes it to E10, and C4 becomes B2 and then F11.
            this.CheckState();

            CheckColumnName(column);
            CheckColumnName(targetColumn);

            if (row < 1)
                throw new ArgumentOutOfRangeException("row");
            if (targetRow < 1)
                throw new ArgumentOutOfRangeException("targetRow");
            if (columnCount < 1)
                throw new ArgumentOutOfRangeException("columnCount");
            if (rowCount < 1)
                throw new ArgumentOutOfRangeException("rowCount");

            // Rows from row to row+rowCount-1 that exist in SheetData. Missing rows are simply
            // absent from the result and copy nothing.
            var rows = from r in this.activeWorksheet.GetFirstChild<SheetData>().Elements<Row>()
                       where r.RowIndex >= row && r.RowIndex < row + rowCount
                       select r;

            // An empty source range leaves the sheet untouched.
            if (rows == null || rows.Count() == 0)
                return;

            int startColumnIndex = this.ColumnNameToIndex(column);
            // Holds the one-based index of targetColumn, the left edge of the destination.
            int endColumnIndex = this.ColumnNameToIndex(targetColumn);
            var copyRows = new List<Row>();

            foreach (var copyRow in rows)
            {
                // The detached row number is relative to the region, so the first source row
                // becomes 1. Height, custom-height and hidden flags travel with the copy.
                var newRow = new Row()
                {
                    RowIndex = (uint)(copyRow.RowIndex - row + 1),
                    Height = copyRow.Height,
                    CustomHeight = copyRow.CustomHeight,
                    Hidden = copyRow.Hidden
                };
                newRow.RemoveNamespaceDeclaration("x");
                foreach (var copyCell in copyRow.Elements<Cell>())
                {
                    var columnIndex = this.ColumnNameToIndex(this.GetCellColumnName(copyCell));
                    // Cells left of the region are skipped. The break on the right edge assumes
                    // that cells inside a row are stored in column order, as GetCellAt keeps them.
                    if (columnIndex >= startColumnIndex)
                    {
                        if (columnIndex >= startColumnIndex + columnCount)
                            break;
                        
                        // Cloning through OuterXml copies style, value, type and formula
                        // unchanged. Formula references inside the copied cell are not rewritten.
                        var targetCell = new Cell(copyCell.OuterXml);
                        targetCell.RemoveNamespaceDeclaration("x");
                        var cellRef = this.ColumnIndexToName((columnIndex - startColumnIndex + 1));
                        targetCell.CellReference.Value = cellRef + newRow.RowIndex.ToString();
                        newRow.Append(targetCell);
                    }
                }
                copyRows.Add(newRow);
            }

            // Вставка строки
            var sheetData = this.activeWorksheet.GetFirstChild<SheetData>();

            // All source cells were cloned into copyRows before this loop writes anything, so a
            // target that overlaps the source still receives the original contents.
            foreach (var copyRow in copyRows)
            {
                // Relative row 1 lands on targetRow, so the absolute row is relative + targetRow -
                // 1.
                var newRowIndex = (int)(copyRow.RowIndex + targetRow - 1);

                // An existing target row keeps its own height and flags. Only a row that GetRow
                // creates, in sorted position, takes them from the source row.
                var row2 = sheetData.Elements<Row>().Where(r => r.RowIndex == newRowIndex).FirstOrDefault();
                if (row2 == null)
                {
                    row2 = this.GetRow(newRowIndex);
                    row2.Height = copyRow.Height;
                    row2.CustomHeight = copyRow.CustomHeight;
                    row2.Hidden = copyRow.Hidden;
                }

                foreach (var cell in copyRow.Elements<Cell>())
                {
                    int sourceIndex = this.ColumnNameToIndex(this.GetCellColumnName(cell));
                    // Relative column 1 maps to the target column. With target E (5), relative 2
                    // becomes 6, which is F.
                    int destinationIndex = sourceIndex + endColumnIndex - 1;
                    var destinationColumn = this.ColumnIndexToName(destinationIndex);
                    var destinationRef = destinationColumn + row2.RowIndex.ToString();

                    var existCell = row2.Elements<Cell>().Where(c => c.CellReference.Value == destinationRef).FirstOrDefault();

                    // A cell already at the destination address is replaced outright, including
                    // its style.
                    if (existCell != null)
                        row2.RemoveChild(existCell);

                    Cell followingCell = null;

                    // Finds the first cell to the right of the destination so that the new cell
                    // keeps the row in column order. When there is none, InsertBefore with null
                    // appends the cell at the end of the row.
                    foreach (Cell followingCellCandidate in row2.Elements<Cell>())
                    {
                        if (this.ColumnNameToIndex(GetCellColumnName(followingCellCandidate)) > destinationIndex)
                        {
                            followingCell = followingCellCandidate;
                            break;
                        }
                    }

                    var newCell = new Cell(cell.OuterXml) { CellReference = destinationRef };
                    newCell.RemoveNamespaceDeclaration("x");
                    row2.InsertBefore(newCell, followingCell);
                }
            }
        }

        // Removes the cells in a specified region of the active worksheet.
        // The region includes character at the start and end points.
        public void ClearRegion(string column, int row, int columnCount, int rowCount)
        {
            // Cells are removed as whole elements, so value, formula and style all disappear. Rows
            // stay in place even if they end up empty, and nothing is shifted.
            this.CheckState();

            CheckColumnName(column);

            if (row < 1)
                throw new ArgumentOutOfRangeException("row");
            if (columnCount < 1)
                throw new ArgumentOutOfRangeException("columnCount");
            if (rowCount < 1)
                throw new ArgumentOutOfRangeException("rowCount");

            // Only rows that exist within [row, row+rowCount) are visited.
            var rows = from r in this.activeWorksheet.GetFirstChild<SheetData>().Elements<Row>()
                       where r.RowIndex >= row && r.RowIndex < row + rowCount
                       select r;

            if (rows == null || rows.Count() == 0)
                return;

            int startColumnIndex = this.ColumnNameToIndex(column);

            foreach (var currentRow in rows)
            {
                // Removal is collected first and done after the scan, because removing children
                // while enumerating Elements<Cell> would disturb that enumeration.
                var cellsToRemove = new List<Cell>();

                foreach (var cell in currentRow.Elements<Cell>())
                {
                    var columnIndex = this.ColumnNameToIndex(this.GetCellColumnName(cell));
                    if (columnIndex >= startColumnIndex)
                    {
                        // As in CopyRegion, this break depends on cells being ordered by column.
                        if (columnIndex >= startColumnIndex + columnCount)
                            break;
                        cellsToRemove.Add(cell);
                    }
                }

                foreach (var cell in cellsToRemove)
                {
                    currentRow.RemoveChild(cell);
                }
            }
        }

        // Inserts a specified number of new rows into a worksheet, beginning at a specified row index.
        public void InsertRows(int row, int count)
        {
            // Rows below row move down by count. If row itself exists, it is cloned count times
            // right under it as a template, and every formula in the sheet is rewritten. Example:
            // row 5 with count 2 moves rows 6 and later to 8 and later, and fills 6 and 7 with
            // copies of row 5.
            this.CheckState();

            if (row < 1)
                throw new ArgumentOutOfRangeException("row");

            if (count < 0)
                throw new ArgumentOutOfRangeException("count");

            // A count of zero leaves the sheet and its formulas untouched.
            if (count == 0)
                return;

            // No cells are created in the template row here, and the worksheet is saved at the end
            // of InternalInsertRows.
            InternalInsertRows(row, count);
        }

        // Inserts a table of data into the worksheet. Destination specified by upper-left corner.
        // The operation includes copying of the formatting of neighboring cells.
        public void InsertSmallTable(string column, int row, DataTable table)
        {
            // Row is the template row. Its style is repeated for each data row, and it holds the
            // first data row itself. Each table column fills one cell, starting at column.
            this.CheckState();

            CheckColumnName(column);

            if (row < 1)
                throw new ArgumentOutOfRangeException("row");

            if (table == null)
                throw new ArgumentNullException("table");

            if (table.Rows.Count < 1)
                return;

            // The template row plus Rows.Count-1 clones give one row per data row. GetCellAt
            // inside InternalInsertRows creates the template row when missing and gives it a cell
            // for every target column, so each row has cells to fill. Saving is deferred to the
            // end of this method.
            var rows = this.InternalInsertRows(row, table.Rows.Count - 1, column, table.Columns.Count, false);

            // One filler per DataColumn, chosen by the column's DataType. The list index matches
            // the column index.
            List<DataTableCellFiller> fillers = CreateCellFillers(table);

            int rowIndex = 0;

            foreach (DataRow srcRow in table.Rows)
            {
                // The enumerator walks the row's child elements, which are expected to be cells in
                // column order.
                var dstRowElement = rows[rowIndex].GetEnumerator();

                dstRowElement.MoveNext();
                // Skips cells left of the start column. The cell for column itself was created by
                // GetCellAt earlier, so the loop stops there.
                while (this.GetCellColumnName(((Cell)dstRowElement.Current).CellReference) != column) // Ищем нулевую ячейку строки шаблона
                    dstRowElement.MoveNext();

                for (int columnIndex = 0; columnIndex < table.Columns.Count; columnIndex++)
                {
                    // Consecutive child cells receive consecutive table columns. The fillers turn
                    // DBNull into an empty value.
                    fillers[columnIndex].Do.Invoke((Cell)dstRowElement.Current, srcRow[columnIndex]);
                    dstRowElement.MoveNext();
                }

                rowIndex++;
            }

            // One save of the worksheet covers all the cell edits made above.
            this.activeWorksheet.Save();
        }

        // Inserts a collection of objects into the worksheet. Destination specified by upper-left corner.
        // The operation includes copying of the formatting of neighboring cells.
        public void InsertSmallTable(string column, int row, IList objects, IList fields)
        {
            // Same layout as the DataTable overload, but each row is one object and each column is
            // the property named by the matching entry in fields.
            this.CheckState();

            CheckColumnName(column);

            if (row < 1)
                throw new ArgumentOutOfRangeException("row");

            if (objects == null)
                throw new ArgumentNullException("objects");

            if (fields == null)
                throw new ArgumentNullException("fields");

            if (objects.Count <= 0)
                return;

            // The template row and its clones are created and the sheet is saved. The rows are
            // then found again by walking SheetData below.
            this.InternalInsertRows(row, objects.Count - 1, column, fields.Count);

            // Rows in SheetData are in RowIndex order, so after the template row the clones follow
            // directly, one per object.
            var rowEnum = this.activeWorksheet.GetFirstChild<SheetData>().GetEnumerator();
            
            rowEnum.MoveNext();
            // Moves to the template row. GetCellAt created it, so the loop does stop.
            while (((Row)rowEnum.Current).RowIndex != row)
                rowEnum.MoveNext();

            // Property lookups use the runtime type of objects[0]. Every item must expose those
            // properties, because each value is read by GetValue on that type's PropertyInfo.
            List<ObjectListCellFiller> fillers = CreateCellFillers(objects, fields);

            foreach (var obj in objects)
            {
                // Same skip-to-start-column walk as in the DataTable overload.
                var columnEnum = rowEnum.Current.GetEnumerator();

                columnEnum.MoveNext();
                while (this.GetCellColumnName(((Cell)columnEnum.Current).CellReference) != column) // Ищем нулевую ячейку строки шаблона
                    columnEnum.MoveNext();

                for (int i = 0; i < fields.Count; i++)
                {
                    // The PropertyInfo belongs to the first object's type, but the value is read
                    // from the current object.
                    var val = fillers[i].PropInfo.GetValue(obj, null);
                    var curCell = (Cell)columnEnum.Current;
                    fillers[i].Do.Invoke(curCell, val);

                    columnEnum.MoveNext();
                }

                // Moves to the next sibling row, which InternalInsertRows made the next clone.
                rowEnum.MoveNext();
            }

            this.activeWorksheet.Save();
        }

        // Inserts a collection of objects into the worksheet. Destination specified by upper-left corner.
        public void InsertLargeTable(string column, int row, DataTable table)
        {
            // No CheckState here: InsertData works on the file itself. It closes this writer
            // first, so after return stream is null and worksheet calls fail until Save reopens
            // the file.
            CheckColumnName(column);

            if (row < 1)
                throw new ArgumentOutOfRangeException("row");

            if (table == null)
                throw new ArgumentNullException("table");

            if (table.Rows.Count < 1)
                return;

            // DataContainer lets one streaming path serve both tables and object lists.
            this.InsertData(column, row, new DataContainer(table));
        }

        // Inserts a collection of objects into the worksheet. Destination specified by upper-left corner.
        public void InsertLargeTable(string column, int row, IList objects, IList fields)
        {
            // Same contract as the DataTable overload: the writer is left closed and Save must be
            // called before further edits.
            CheckColumnName(column);

            if (row < 1)
                throw new ArgumentOutOfRangeException("row");

            if (objects == null)
                throw new ArgumentNullException("objects");

            if (fields == null)
                throw new ArgumentNullException("fields");

            if (objects.Count <= 0)
                return;

            // The fields list selects and orders the properties that become columns.
            this.InsertData(column, row, new DataContainer(objects, fields));
        }

        /// <summary>
        /// Выполняет замену отволиов в стиле C#-форматирования вида {{course.name}} по объекту implemetor.
        /// При пустом префиксе (для prefix = null) будут отрабатываться все метки вида {{course}}.
        /// Если префикс указан, то будут обрабатыватся только метки вида {{префикс.имя}}
        /// </summary>
        /// <param name="implemetor">Объект для реализации ссылки в выражении</param>
        /// <param name="prefix">Префикс ссылки в выражении</param>
        public void ReplaceMarks(object implemetor, string prefix = null)
        {
            // Each cell's displayed text is scanned for marks. A mark is replaced by the value of
            // the property of the same name on implemetor, using the part after the dot when a
            // prefix is given.
            this.CheckState();

            if (implemetor == null)
                throw new ArgumentNullException("implemetor");

            // Формирование регулярного выражения
            string mark;

            // The prefix is inserted into the pattern as written, so any regex metacharacters in
            // it act as regex syntax.
            if (string.IsNullOrEmpty(prefix))
                mark = @"{{[A-Za-z0-9_]+?}}";
            else
                mark = @"{{" + prefix + @"\.[A-Za-z0-9_]+?}}";

            // In .NET a brace that does not form a quantifier is taken literally, so "{{" and "}}"
            // match the literal braces around the name.
            Regex regex = new Regex(mark);

            var rows = this.activeWorksheet.GetFirstChild<SheetData>().Elements<Row>();

            // Поиск меток в строках таблицы
            foreach (var row in rows)
            {
                // Поиск в ячейках
                var cells = row.Elements<Cell>();

                foreach (var cell in cells)
                {
                    var column = this.GetCellColumnName(cell.CellReference.Value);
                    int rowIndex = this.GetCellRowIndex(cell.CellReference.Value);

                    // Reading through GetCellValue means untyped cells yield null and are never
                    // scanned.
                    var val = this.GetCellValue(column, rowIndex);

                    // Если строка найдена
                    if (val != null)
                    {
                        // Only the first mark is found here. The loop below finds later ones by
                        // restarting at an offset.
                        var match = regex.Match(val);

                        // пока найдено вхождение в ячейке
                        int endIndex = 0;

                        while (match.Success)
                        {
                            // endIndex counts the characters after the mark, so val.Length -
                            // endIndex still points just past the replaced text after val changes.
                            // Example: "A {{x}} B {{y}}" has length 15; {{x}} ends at 7, so
                            // endIndex is 8. After replacing it with "10" the text has length 12
                            // and the search resumes at 4, which finds {{y}}.
                            var capture = match.Groups[0].Value;
                            // Индекс окончания найденной метки в строке
                            endIndex = val.Length - (match.Groups[0].Index + capture.Length);

                            // Strips the two opening and two closing braces, so "{{course.name}}"
                            // gives "course.name".
                            var str = match.Groups[0].Value.Substring(2, capture.Length - 4);

                            // A name whose dotted form does not fit the prefix mode is skipped by
                            // searching again from the end of the mark.
                            if ((string.IsNullOrEmpty(prefix) && str.Contains('.'))
                                || (!string.IsNullOrEmpty(prefix) && !str.Contains('.')))
                            {
                                // With nothing replaced, val.Length - endIndex is exactly the end
                                // of the current match.
                                match = regex.Match(val, val.Length - endIndex);
                                continue;
                            }

                            // Only the part after the first dot names the property, so
                            // {{course.name}} reads Name... the property "name" as written.
                            if (str.Contains('.'))
                                str = str.Split('.')[1];

                            try
                            {
                                // GetProperty is case-sensitive and returns null for an unknown
                                // name. The resulting exception is wrapped below together with the
                                // mark text.
                                var propertyValue = implemetor.GetType().GetProperty(str).GetValue(implemetor, null);

                                // A null property value replaces the whole cell with empty text,
                                // including any other text around the mark, and stops processing
                                // that cell.
                                if (propertyValue == null)
                                {
                                    this.SetCellValue(column, rowIndex, "");
                                    break;
                                }

                                // Если значение - единственная метка в ячейке
                                if (capture == val)
                                {
                                    // Обработка значения в соответствии с его типом
                                    if (propertyValue.GetType() == typeof(string))
                                        this.SetCellValue(column, rowIndex, (string)propertyValue);
                                    else if (propertyValue.GetType() == typeof(int))
                                        this.SetCellValue(column, rowIndex, (int)propertyValue);
                                    else if (propertyValue.GetType() == typeof(double))
                                        this.SetCellValue(column, rowIndex, (double)propertyValue);
                                    else if (propertyValue.GetType() == typeof(DateTime))
                                        this.SetCellValue(column, rowIndex, (DateTime)propertyValue);
                                    // A cell holding only the mark gets a typed value for string,
                                    // int, double or DateTime. For any other type nothing is
                                    // written. Either way this cell is finished.
                                    break; // Переход к следующей ячейке
                                }

                                string copyStr;

                                // A date embedded in surrounding text is written as
                                // day.month.two-digit-year. Other values use ToString in the
                                // current culture.
                                if (propertyValue.GetType() == typeof(DateTime))
                                    copyStr = ((DateTime)propertyValue).ToString("dd.MM.yy");
                                else
                                    copyStr = propertyValue.ToString();

                                // string.Replace changes every occurrence of this exact mark in
                                // the cell at once.
                                val = val.Replace(capture, copyStr);

                                // The cell is rewritten as an inline string even if it was a
                                // shared string, and the worksheet is saved on every replacement.
                                this.SetCellValue(column, rowIndex, val);

                                // Поиск следующей метки в ячейке
                                match = regex.Match(val, val.Length - endIndex);
                            }
                            catch (Exception ex)
                            {
                                // Any failure during the lookup or the write is reported with the
                                // mark text.
                                throw new ExcelException("Невозможно обработать метку: " + match.Groups[0].Value, ex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Выполняет замену текста в ячейках
        /// </summary>
        /// <param name="oldText">Старый текст</param>
        /// <param name="newText">Новый текст</param>
        public void ReplaceText(string oldText, string newText)
        {
            // Searches the displayed text of every typed cell and writes the result back as an
            // inline string.
            this.CheckState();

            if (oldText == null)
                throw new ArgumentNullException("oldText");

            if (newText == null)
                throw new ArgumentNullException("newText");

            // An empty oldText matches every non-null value, and string.Replace then throws
            // ArgumentException for the empty search string.
            var rows = this.activeWorksheet.GetFirstChild<SheetData>().Elements<Row>();

            // Поиск шаблонов в строках таблицы
            foreach (var row in rows)
            {
                // Поиск в ячейках
                var cells = row.Elements<Cell>();

                foreach (var cell in cells)
                {
                    var column = this.GetCellColumnName(cell.CellReference.Value);
                    int rowIndex = this.GetCellRowIndex(cell.CellReference.Value);

                    var val = this.GetCellValue(column, rowIndex);

                    // Если подходящая строка найдена
                    if (val != null && val.Contains(oldText))
                    {
                        val = val.Replace(oldText, newText);
                        // The result is always written as text, even when the cell was numeric
                        // before.
                        this.SetCellValue(column, rowIndex, val);
                    }
                }
            }
        }

        /// <summary>
        /// Выполняет замену отволиов в стиле C#-форматирования вида {{префикс.имя}} по указанным объектам
        /// </summary>
        /// <param name="items">Объекты и префиксы ссылок в выражениях</param>
        public void ReplaceMarks(IDictionary<string, object> items)
        {
            // Each key is used as a prefix and its value as the object that resolves {{key.name}}
            // marks. A null value throws ArgumentNullException from the single-object overload.
            if (items == null)
                throw new ArgumentNullException("items");

            foreach (var item in items)
            {
                this.ReplaceMarks(item.Value, item.Key);
            }
        }

        // Сохранение документа и парное открытие документа
        public void Save()
        {
            // Close writes everything and releases the file. The same file is then reopened,
            // because the object stays usable after a save. This is also how work resumes after
            // InsertLargeTable.
            this.Close();
            this.stream = new FileStream(this.fileName, FileMode.Open, FileAccess.ReadWrite);
            this.doc = SpreadsheetDocument.Open(this.stream, true);
            // Close cleared activeWorksheet, so SetActiveSheet does not save a stale part and
            // simply loads the sheet at the remembered index.
            this.SetActiveSheet(this.activeWorksheetIndex);
            var wsp = this.doc.WorkbookPart.WorkbookStylesPart;
            if (wsp != null)
                this.stylesheet = wsp.Stylesheet;
        }

        // Sets a specified worksheet as the active worksheet of the current workbook.
        public void SetActiveSheet(int number)
        {
            // Sheets are counted from 1 in workbook order.
            if (number < 1)
                throw new ArgumentOutOfRangeException("number", number, "Невозможно установить активный лист");

            // While the document is closed only the index is stored. The next Save opens that
            // sheet.
            if (this.stream == null)
            {
                this.activeWorksheetIndex = number;
                return;
            }

            // Unsaved DOM changes on the outgoing sheet are written before switching, since its
            // object is dropped.
            if (this.activeWorksheet != null)
                this.activeWorksheet.Save();

            // ElementAt throws ArgumentOutOfRangeException when number exceeds the sheet count.
            var sid = ((Sheet)this.doc.WorkbookPart.Workbook.Sheets.ElementAt(number - 1)).Id.Value;
            
            var part = (WorksheetPart)this.doc.WorkbookPart.GetPartById(sid.ToString());

            if (part != null)
            {
                this.activeWorksheet = part.Worksheet;
                this.activeWorksheetIndex = number;
                return;
            }

            throw new ArgumentOutOfRangeException("number", number, "Невозможно установить активный лист");
        }

        // Sets string value of specified cell on active sheet.
        public void SetCellValue(string column, int row, string value)
        {
            // Writes value as inline text and marks the cell InlineString. Any formula is removed,
            // so the text is what Excel shows.
            this.CheckState();

            // GetCellAt creates the row and the cell in sorted position when they do not exist.
            var cell = this.GetCellAt(column, row);

            cell.InlineString = new InlineString();
            cell.InlineString.Text = new Text(value);

            cell.DataType = new EnumValue<CellValues>(CellValues.InlineString);
            if (cell.CellFormula != null)
                cell.CellFormula.Remove();

            // Every setter saves the worksheet part, so a long series of single-cell writes
            // serializes the part many times.
            this.activeWorksheet.Save();
        }

        // Sets numeric value of specified cell on active sheet.
        public void SetCellValue(string column, int row, double value)
        {
            this.CheckState();

            var cell = this.GetCellAt(column, row);

            // ToString uses the current culture, so 1.5 can come out as "1,5". Replacing the comma
            // gives the dot that XML numbers need.
            cell.CellValue = new CellValue(value.ToString().Replace(",", "."));
            cell.DataType = new EnumValue<CellValues>(CellValues.Number);
            if (cell.CellFormula != null)
                cell.CellFormula.Remove();

            this.activeWorksheet.Save();
        }

        // Sets numeric value of specified cell on active sheet.
        public void SetCellValue(string column, int row, int value)
        {
            this.CheckState();

            var cell = this.GetCellAt(column, row);

            // Integer text has no decimal separator, so no replacement is needed.
            cell.CellValue = new CellValue(value.ToString());
            cell.DataType = new EnumValue<CellValues>(CellValues.Number);
            if (cell.CellFormula != null)
                cell.CellFormula.Remove();

            this.activeWorksheet.Save();
        }

        // Sets DateTime value of specified cell on active sheet.
        public void SetCellValue(string column, int row, DateTime value)
        {
            this.CheckState();

            var cell = this.GetCellAt(column, row);

            // The date becomes an Excel serial day number with no time part. It only shows as a
            // date if the cell's style has a date number format.
            cell.CellValue = new CellValue(GetDaysFrom1900(value).ToString());
            cell.DataType = new EnumValue<CellValues>(CellValues.Number);
            if (cell.CellFormula != null)
                cell.CellFormula.Remove();

            this.activeWorksheet.Save();
        }

        // Sets value of specified cell with specified type on active sheet.
        public void SetCellValue(string column, int row, object value, ValueType valueType)
        {
            // The value is written with plain ToString in the current culture. Null and DBNull
            // give an empty CellValue.
            this.CheckState();

            var cell = this.GetCellAt(column, row);
            CellValues type;

            // valueType is cast straight to CellValues, so its value must match the wanted
            // CellValues member.
            type = (CellValues)valueType;


            if (value != null && value != DBNull.Value)
                cell.CellValue = new CellValue(value.ToString());
            else
                cell.CellValue = new CellValue();

            cell.DataType = new EnumValue<CellValues>(type);
            if (cell.CellFormula != null)
                cell.CellFormula.Remove();

            this.activeWorksheet.Save();
        }

        // Sets formula value of specified cell on active sheet.
        public void SetCellFormula(string column, int row, string formula)
        {
            // Stores a formula without a cached result. GetCellValue returns null for such a cell
            // unless it keeps a non-shared-string type.
            this.CheckState();

            var cell = this.GetCellAt(column, row);

            cell.CellFormula = new CellFormula(formula);

            // An old cached value would otherwise be shown as the formula's result.
            if (cell.CellValue != null)
                cell.CellValue.Remove();

            // With a shared-string type, a later cached result would be read as a shared-string
            // index, so that type is cleared. Other types are kept.
            if (cell.DataType != null && cell.DataType == CellValues.SharedString)
                cell.DataType = null;

            this.activeWorksheet.Save();
        }

        // Converts a one-based column index to the Excel column ID. 
        public string ColumnIndexToName(int index)
        {
            // Bijective base-26 with digits A to Z and no zero.
            if (index < 1 || index > MaxColumnCount)
                throw new ArgumentOutOfRangeException("index");

            string result = string.Empty;

            for (; index > 0; index /= 26)
            {
                // A remainder of 0 means the digit is Z, worth 26, so 26 is taken off before
                // dividing. Example: 52 gives remainder 0, so "Z" and index 26, which divides to
                // 1, giving "A", so the result is "AZ". Likewise 28 gives "AB".
                int reminder = index % 26;
                if (reminder == 0)
                {
                    // Character code 90 is 'Z'.
                    result = Convert.ToChar(90).ToString() + result; // output 'Z';
                    index -= 26;
                }
                else
                    result = Convert.ToChar(reminder + 64).ToString() + result;
            }

            return result;
        }

        // Converts an Excel column ID to a one-based column index.
        public int ColumnNameToIndex(string column)
        {
            // Letters are valid in either case. An empty name passes the letter check but yields 0
            // and is rejected below.
            CheckColumnName(column);

            int index = 0;
            var columnName = column.ToUpperInvariant();

            for (int i = 0; i < columnName.Length; i++)
            {
                int value = (int)columnName[i];
                // 'A' is 65, so each letter adds 1 to 26. Example: "AB" gives 1*26 + 2 = 28.
                index = index * 26 + (value - 64);
            }

            // Names longer than MaxColumnCount allows, such as "ZZZZ", end up here.
            if (index < 1 || index > MaxColumnCount)
                throw new ArgumentOutOfRangeException("column");

            return index;
        }

        // Gets the row index of the cell reference (i.e. it could extract the 3 part of the A3 reference).
        public int GetCellRowIndex(string cellRef)
        {
            // Expects letters followed by digits, as in "AB12", which gives 12.
            if (string.IsNullOrWhiteSpace(cellRef))
                throw new ArgumentNullException("cellRef");

            // A reference starting with a digit has no column part.
            if (char.IsDigit(cellRef[0]))
                throw new ArgumentException("CellReference is invalid.", "cellRef");

            try
            {
                // Everything from the first digit onward must parse as an integer. "A1B" fails in
                // int.Parse and is rethrown as ArgumentException.
                for (int i = 1; i < cellRef.Length; i++)
                {
                    if (char.IsDigit(cellRef[i]))
                    {
                        // Row 0, as in "A0", is rejected.
                        int rowIndex = int.Parse(cellRef.Substring(i));
                        if (rowIndex < 1)
                            throw new ArgumentException("CellReference is invalid.", "cellRef");
                        return rowIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception thrown for row 0 just above is also caught here and wrapped again.
                throw new ArgumentException("CellReference is invalid.", "cellRef", ex);
            }

            throw new ArgumentException("CellReference is invalid.", "cellRef");
        }

        // Gets the column name of the cell reference (i.e. it could extract the 'A' from the 'A3' reference).
        public string GetCellColumnName(string cellRef)
        {
            // Returns the letters before the first digit, so "AB12" gives "AB". A "$" marker fails
            // the letter check, which is why FixCellFormula strips markers first.
            if (string.IsNullOrWhiteSpace(cellRef))
                throw new ArgumentNullException("cellRef");

            if (char.IsDigit(cellRef[0]))
                throw new ArgumentException("CellReference is invalid.", "cellRef");

            for (int i = 1; i < cellRef.Length; i++)
            {
                if (char.IsDigit(cellRef[i]))
                {
                    // Only letters A to Z may come before the digits.
                    var columnName = cellRef.Substring(0, i);
                    CheckColumnName(columnName);
                    return columnName;
                }
            }

            throw new ArgumentException("CellReference is invalid.", "cellRef");
        }

        // Creates new border style. Returns the index of created style.
        public uint CreateBorderStyle(BorderStyle top = BorderStyle.None, BorderStyle bottom = BorderStyle.None, BorderStyle left = BorderStyle.None, BorderStyle right = BorderStyle.None)
        {
            // The returned index is what CreateStyle expects as borderStyleIndex.
            this.CheckStyleSheetState();

            Border border = new Border();
            LeftBorder lBorder = new LeftBorder() { Style = (BorderStyleValues)left };
            RightBorder rBorder = new RightBorder() { Style = (BorderStyleValues)right };
            TopBorder tBorder = new TopBorder() { Style = (BorderStyleValues)top };
            BottomBorder bBorder = new BottomBorder() { Style = (BorderStyleValues)bottom };
            DiagonalBorder dBorder = new DiagonalBorder();

            // Child order left, right, top, bottom, diagonal is the order the border element's
            // schema requires.
            border.Append(lBorder);
            border.Append(rBorder);
            border.Append(tBorder);
            border.Append(bBorder);
            border.Append(dBorder);

            // The new border is last, so its zero-based index equals the old Count. That holds
            // only while Count matches the number of borders.
            this.stylesheet.Borders.Append(border);

            // Count is read before being raised by one for the appended border.
            var result = this.stylesheet.Borders.Count;
            this.stylesheet.Borders.Count++;

            return result;
        }

        // Creates new fill style. Returns the index of created style.
        public uint CreateFillStyle(System.Drawing.Color color)
        {
            // The returned index is what CreateStyle expects as fillStyleIndex. It is indexed the
            // same way as in CreateBorderStyle.
            this.CheckStyleSheetState();

            // Rebuilding the color from its components gives an unnamed color, for which
            // ColorTranslator.ToHtml writes "#RRGGBB". With "#" removed, red gives "FF0000". Alpha
            // is not part of that text. A solid pattern shows its foreground color.
            Fill fill = new Fill(new PatternFill(new ForegroundColor() { Rgb = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B)).Replace("#", "") }) { PatternType = PatternValues.Solid });
            this.stylesheet.Fills.Append(fill);

            var result = this.stylesheet.Fills.Count;
            this.stylesheet.Fills.Count++;

            return result;
        }

        // Creates new font style. Returns the index of created style.
        public uint CreateFontStyle(string fontName = null, double? fontSize = null, bool isBold = false, bool isItalic = false, bool isUnderline = false, System.Drawing.Color? color = null)
        {
            // Only the given attributes are added, so a call with defaults adds a font element
            // with no children.
            this.CheckStyleSheetState();

            Font font = new Font();

            if (!string.IsNullOrEmpty(fontName))
            {
                FontName name = new FontName() { Val = fontName };
                font.Append(name);
            }

            if (fontSize.HasValue)
            {
                FontSize size = new FontSize() { Val = fontSize.Value };
                font.Append(size);
            }

            if (isBold)
            {
                Bold bold = new Bold();
                font.Append(bold);
            }

            if (isItalic)
            {
                Italic italic = new Italic();
                font.Append(italic);
            }

            if (isUnderline)
            {
                Underline underline = new Underline();
                font.Append(underline);
            }

            if (color.HasValue)
            {
                Color fColor = new Color() { Rgb = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(color.Value.A, color.Value.R, color.Value.G, color.Value.B)).Replace("#", "") };
                font.Append(fColor);
            }

            // The returned index is what CreateStyle expects as fontStyleIndex. It is indexed the
            // same way as in CreateBorderStyle.
            this.stylesheet.Fonts.Append(font);

            var result = this.stylesheet.Fonts.Count;
            this.stylesheet.Fonts.Count++;

            return result;
        }

        // Creates new cell format style. Returns the index of created style.
        // To create format entirely, method requires to specify created font, fill and/or border style indexes as parameters.
        public uint CreateStyle(uint? fontStyleIndex = null, uint? fillStyleIndex = null, uint? borderStyleIndex = null, uint? numberFormatId = null, HorizontalAlignment? horizontalAlignment = null, VerticalAlignment? verticalAlignment = null)
        {
            // Combines indexes from CreateFontStyle, CreateFillStyle and CreateBorderStyle, or
            // existing ones, into a cell format. Its index is what SetCellStyle takes.
            this.CheckStyleSheetState();

            CellFormat cellFormat = new CellFormat();
            //number format
            if (numberFormatId.HasValue)
            {
                // Each Apply flag tells Excel to use the matching id from this format. Ids that
                // are not given are left unset.
                cellFormat.NumberFormatId = numberFormatId;
                cellFormat.ApplyNumberFormat = BooleanValue.FromBoolean(true);
            }

            if (fontStyleIndex.HasValue)
            {
                cellFormat.FontId = fontStyleIndex;
                cellFormat.ApplyFont = BooleanValue.FromBoolean(true);
            }
            if (fillStyleIndex.HasValue)
            {
                cellFormat.FillId = fillStyleIndex;
                cellFormat.ApplyFill = BooleanValue.FromBoolean(true);
            }
            if (borderStyleIndex.HasValue)
            {
                cellFormat.BorderId = borderStyleIndex;
                cellFormat.ApplyBorder = BooleanValue.FromBoolean(true);
            }
            if (horizontalAlignment.HasValue || verticalAlignment.HasValue)
            {
                var alignment = new Alignment();
                if (horizontalAlignment.HasValue)
                    alignment.Horizontal = (HorizontalAlignmentValues)horizontalAlignment.Value;
                if (verticalAlignment.HasValue)
                    alignment.Vertical = (VerticalAlignmentValues)verticalAlignment.Value;

                cellFormat.ApplyAlignment = true;
                cellFormat.Append(alignment);
            }

            // The index is the old CellFormats Count, as with the other style collections.
            this.stylesheet.CellFormats.Append(cellFormat);

            var result = this.stylesheet.CellFormats.Count;
            this.stylesheet.CellFormats.Count++;

            return result;
        }

        // Sets the style of specified cell on active sheet.
        public void SetCellStyle(string column, int row, uint styleIndex)
        {
            // Only the stylesheet is checked, not the worksheet.
            this.CheckStyleSheetState();

            // The worksheet is not saved here unless GetCellAt had to create the cell. The style
            // reaches the file with the next worksheet save or with Close.
            this.GetCellAt(column, row).StyleIndex = styleIndex;
        }

        // Sets characteristics of the specified column.
        // If width <= 0 will be used hiding of column.
        // There is no way to cancel hiding of column.
        public void SetColumnWidth(string column, double width)
        {
            // A zero or negative width hides the column instead of setting a width.
            this.SetColumnWidth(ColumnNameToIndex(column), width);
        }

        // Sets height of specified row.
        public void SetRowHeight(int row, double height)
        {
            // The row is created if missing. Nothing is saved here, so the change is written by a
            // later worksheet save or by Close.
            var r = this.GetRow(row);

            // A zero or negative height hides the row and leaves its height unchanged.
            if (height > 0)
            {
                r.Height = height;
                r.CustomHeight = true;
            }
            else
                r.Hidden = true;
        }

        // Hides the specified column
        public void HideColumn(string column)
        {
            // Creates the column entry if needed and saves the worksheet.
            this.HideColumn(ColumnNameToIndex(column));
        }

        // Hides the specified row
        public void HideRow(int row)
        {
            // Creates the row if needed. It is written by a later worksheet save or by Close.
            this.GetRow(row).Hidden = true;
        }

        // Inserts a row page break.
        public void InsertPageBreak(int row)
        {
            // Adds a manual row break once per row number. Repeated calls for the same row change
            // nothing.
            if (row < 1)
                throw new ArgumentOutOfRangeException("row");

            // Declare and instantiate the rowBreaks collection.
            // Append a Break object to indicate the row location for the page break and the maximum column
            var pageBreaks = this.activeWorksheet.Descendants<RowBreaks>().FirstOrDefault();
            // A new RowBreaks element starts with zero counts. The counters below are raised with
            // each break added.
            if (pageBreaks == null)
            {
                pageBreaks = new RowBreaks();
                pageBreaks.Count = 0;
                pageBreaks.ManualBreakCount = 0;
                var sheetData = this.activeWorksheet.Descendants<SheetData>().FirstOrDefault();
                // AddChild puts the breaks where the worksheet schema wants them: after the
                // header and footer, before a drawing, table parts and other later elements.
                this.activeWorksheet.AddChild(pageBreaks);
            }

            // Existing breaks are matched by row number only.
            var breakValues = pageBreaks.Descendants<Break>().FirstOrDefault(b => (int)b.Id.Value == row);
            if (breakValues == null)
            {
                breakValues = new Break();
                breakValues.Id = (uint)row;
                // Max set to MaxColumnCount makes the break span every column.
                breakValues.Max = MaxColumnCount;
                breakValues.ManualPageBreak = true;
                pageBreaks.Append(breakValues);

                // Count and ManualBreakCount stay equal to the number of Break children, because
                // every added break is manual.
                pageBreaks.Count++;
                pageBreaks.ManualBreakCount++;

                this.activeWorksheet.Save();
            }
        }

        // Merges a specified region of active worksheet.
        public void MergeCells(string column, int row, int columnCount, int rowCount)
        {
            // The merged block starts at column/row and spans columnCount by rowCount cells.
            CheckColumnName(column);

            if (row < 1)
                throw new ArgumentOutOfRangeException("row");
            if (columnCount < 1)
                throw new ArgumentOutOfRangeException("columnCount");
            if (rowCount < 1)
                throw new ArgumentOutOfRangeException("rowCount");

            // A single cell is not a merge, so nothing is written.
            if (columnCount == 1 && rowCount == 1)
                return;

            // The first MergeCells element of the sheet is reused, or a new one is added.
            var mergeCells = this.activeWorksheet.Descendants<MergeCells>().FirstOrDefault();
            if (mergeCells == null)
            {
                mergeCells = new MergeCells();
                // MergeCells is placed where the worksheet schema wants it: after SheetData and a
                // sheet protection or auto filter, before the page setup.
                this.activeWorksheet.AddChild(mergeCells);
            }

            var r1 = column + row;
            // The bottom-right corner comes from the column offset and the row offset. Example:
            // "B", 3, 2 columns, 2 rows gives "B3:C4".
            var r2 = this.ColumnIndexToName(this.ColumnNameToIndex(column) + columnCount - 1) + (row + rowCount - 1).ToString();
            var mergeRef = r1 + ":" + r2;

            // Only an identical reference text counts as already merged.
            var mergeCell = mergeCells.Descendants<MergeCell>().FirstOrDefault(c => (string)c.Reference == mergeRef);
            if (mergeCell == null)
            {
                mergeCell = new MergeCell() { Reference = mergeRef };
                mergeCells.Append(mergeCell);

                this.activeWorksheet.Save();
            }
        }

        // Freezes panes: fixes rows with indices < row and columns with indices < column
        public void Freeze(string column, int row)
        {
            // Rows above row and columns left of column stay fixed. Example: Freeze("B", 2) gives
            // one frozen row, one frozen column and B2 as the top-left scrolling cell.
            this.CheckState();

            if (row < 1)
                throw new ArgumentOutOfRangeException("row");
            // Split counts are zero-based: row 2 means one frozen row.
            int iRowSplit = checked(row - 1);
            int iColumnSplit = checked(this.ColumnNameToIndex(column) - 1);

            if (iRowSplit < 0)
                throw new ArgumentOutOfRangeException("row");
            if (iColumnSplit < 0)
                throw new ArgumentOutOfRangeException("column");

            //  this is the row index (zero based) where the split should take place
            SheetViews views = new SheetViews();
            SheetView sv = new SheetView() { WorkbookViewId = 0u };
            // The pane holds the split sizes in rows and columns, and Frozen makes them fixed
            // rather than draggable.
            Pane pn = new Pane()
            {
                HorizontalSplit = (double)iColumnSplit,
                VerticalSplit = (double)iRowSplit,
                TopLeftCell = column + row.ToString(),
                ActivePane = PaneValues.BottomRight,
                State = PaneStateValues.Frozen
            };
            sv.Append(pn);
            views.Append(sv);

            // The whole SheetViews element is replaced, so any earlier view settings of this sheet
            // are dropped.
            this.activeWorksheet.SheetViews = views;
            this.activeWorksheet.Save();
        }

        // Adds an information to the document that is was created with this library.
        private static void Sign(SpreadsheetDocument doc)
        {
            // GetEntryAssembly can be null, for example when the code is hosted by unmanaged code.
            // The executing assembly is used then.
            var entryAssembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            var libName = entryAssembly.GetName();
            var info = String.Format("{0}, version={1}", libName.Name, libName.Version.ToString());

            doc.PackageProperties.Creator = info;
            // Local time, not UTC.
            doc.PackageProperties.Created = DateTime.Now;
        }

        // Проверка открытости документа
        private void CheckState()
        {
            // A worksheet method needs both an open file and a loaded sheet.
            if (this.stream == null || this.activeWorksheet == null)
                throw new ExcelException("Запрещено работать с листом.");
        }

        // Checks the state of stylesheet.
        private void CheckStyleSheetState()
        {
            // Throws InvalidOperationException, unlike CheckState's ExcelException. It fires when
            // the file is closed or the workbook has no styles part.
            if (this.stream == null || this.stylesheet == null)
                throw new InvalidOperationException("Для данной книги форматирование не возможно.");
        }

        // Return column with specified number.
        // If it doesn't exist add new to corresponding collection.
        private Column GetColumn(int column)
        {
            // Returns the Column entry whose Min equals column, or appends a new single-column
            // entry.
            if (column < 1 || column > MaxColumnCount)
                throw new ArgumentOutOfRangeException("column");

            // this is the collection of columns on the worksheet
            var columns = this.activeWorksheet.Descendants<Columns>().FirstOrDefault();
            // if the collection does not exist yet, create it
            if (columns == null)
            {
                // The cols element must come before sheetData in a worksheet, hence InsertBefore
                // instead of Append.
                columns = new Columns();
                var sheetData = this.activeWorksheet.Descendants<SheetData>().FirstOrDefault();
                this.activeWorksheet.InsertBefore(columns, sheetData);
            }

            // An existing entry that covers this column as part of a wider range, with a different
            // Min, is not matched, and a separate entry is added.
            var result = columns.Descendants<Column>().FirstOrDefault(c => (int)c.Min.Value == column);
            if (result == null)
            {
                result = new Column()
                {
                    Min = (uint)column,
                    Max = (uint)column
                };
                // New entries go after the existing ones, not in column order.
                columns.Append(result);

                this.activeWorksheet.Save();
            }

            return result;
        }

        // Sets characteristics of the specified column.
        // If width <= 0 will be used hiding of column.
        // There is no way to cancel hiding of column.
        private void SetColumnWidth(int column, double width)
        {
            if (column < 1 || column > MaxColumnCount)
                throw new ArgumentOutOfRangeException("column");

            var c = this.GetColumn(column);
            if (width > 0)
            {
                c.Width = width;
                c.CustomWidth = true;
            }
            else
            {
                c.Hidden = true;
            }

            this.activeWorksheet.Save();
        }

        // Hides the specified column
        // There is no way to cancel hiding of column.
        private void HideColumn(int column)
        {
            if (column < 1 || column > MaxColumnCount)
                throw new ArgumentOutOfRangeException("column");

            var col = this.GetColumn(column);
            col.Hidden = true;

            this.activeWorksheet.Save();
        }

        // Gets the row with the specified index on the active sheet.
        private Row GetRow(int rowIndex)
        {
            // Returns the existing row or creates it in RowIndex order. Nothing is saved here.
            if (rowIndex < 1)
                throw new ArgumentOutOfRangeException("rowIndex");

            SheetData data = this.activeWorksheet.GetFirstChild<SheetData>();

            // The Where query runs twice, once to test and once to fetch the row.
            if (data.Elements<Row>().Where(r => r.RowIndex == rowIndex).Count() > 0)
                return data.Elements<Row>().Where(r => r.RowIndex == rowIndex).First();

            // A new row starts empty, with only its index.
            var row = new Row() { RowIndex = (uint)rowIndex };
            row.RemoveNamespaceDeclaration("x");

            Row searched = null;

            // Finds the first row with a higher index so that SheetData stays sorted. With none
            // found, the new row is appended at the end.
            foreach (var r in data.Elements<Row>())
            {
                if (r.RowIndex > rowIndex)
                {
                    searched = r;
                    break;
                }
            }

            if (searched != null)
                data.InsertBefore(row, searched);
            else
                data.Append(row);

            return row;
        }

        // Searches a cell with a specified address or creates new cell object. 
        // Saves the worksheet when a new cell is created.
        // Indexation begins with 1.
        private Cell GetCellAt(string columnName, int rowIndex)
        {
            #region Проверка валидности
            // Row 0 passes this check but is rejected by GetRow.
            if (rowIndex < 0)
                throw new ArgumentOutOfRangeException("rowIndex");

            int columnIndex = this.ColumnNameToIndex(columnName);

            if (columnIndex < 1 || columnIndex > MaxColumnCount)
                throw new ArgumentOutOfRangeException("columnName");
            #endregion

            // The lookup uses columnName exactly as passed, so its case must match the stored
            // references.
            var cellReference = columnName + rowIndex.ToString();

            var row = this.GetRow(rowIndex);
            // Cells are matched by full reference text, so "B5" and "b5" are different cells.
            if (row.Elements<Cell>().Where(c => c.CellReference.Value == (columnName + rowIndex.ToString())).Count() > 0)
                return row.Elements<Cell>().Where(c => c.CellReference.Value == cellReference).First();

            Cell previousCell = null;

            foreach (Cell c in row.Elements<Cell>())
            {
                // Removing the row number text from the reference leaves the column letters: "B12"
                // with row 12 gives "B".
                var columnRef = c.CellReference.Value.Replace(row.RowIndex.ToString(), "");
                // A new cell goes before the first cell whose column comes after it, so B goes
                // before AA. When none is found, InsertBefore with null appends it at the end of
                // the row.
                if (this.ColumnNameToIndex(columnRef) > columnIndex)
                {
                    previousCell = c;
                    break;
                }
            }

            var newCell = new Cell() { CellReference = cellReference };
            newCell.RemoveNamespaceDeclaration("x");
            row.InsertBefore(newCell, previousCell);

            this.activeWorksheet.Save();

            return newCell;
        }

        // Converts a date into days count since 1900/01/01 (+2 as Excel internal agreement).
        private static long GetDaysFrom1900(DateTime date)
        {
            // Counts days through whole years, then whole months, then the day itself. Example:
            // 2000-01-01 sums 36524 days for 1900 to 1999, adds no months and adds 1 + 1, giving
            // 36526.
            var calendar = new GregorianCalendar();
            long days = 0;

            for (int i = 1900; i < date.Year; i++)
                days += calendar.GetDaysInYear(i);
            for (int i = 1; i < date.Month; i++)
                days += calendar.GetDaysInMonth(date.Year, i);
            // The extra 1 on top of the day number gives Excel's serial numbering.
            days += date.Day + 1;

            return days;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private string GetSharedString(string id)
        {
            // The cell's value text is an index into the shared string table.
            int result = -1;
            if (!int.TryParse(id, out result))
                throw new ArgumentException("id");

            if (result < 0)
                throw new ArgumentOutOfRangeException("id");

            try
            {
                // ElementAt walks the table from the start on every call.
                return this.doc.WorkbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ElementAt(result).InnerText;
            }
            catch (Exception)
            {
                // A missing table or an index past the end yields null, the same as an empty cell
                // for callers.
                return null;
            }
        }

        // Проверяет формулу ячейки и изменяет в ней индексы строк
        // Если ячейка лежит после вставленной области, то ее строковый индекс увеличивается на число вставленных строк.
        // Если ячейка лежит до вставленной области, то ее строковый индекс не меняется.
        // Если ячейка лежит внутри вставленной области, то ее строковый индекс не меняется, если кол-во вставленных строк <= 1.
        // Иначе строковый индекс устанавливается как индекс последней вставленной области,
        // если кол-во вставленных строк отрицательное, в само выражение вписывается новое значение.
        private void FixCellFormula(Cell cell, int startRowIndex, int rowsInserted)
        {
            // Rewrites both the formula text and, for shared or array formulas, the range in its
            // Reference attribute.
            if (cell.CellFormula != null)
            {
                // The reference flag chooses which of the two texts is rewritten.
                cell.CellFormula.Text = this.FixCellFormula(cell, startRowIndex, rowsInserted, false);
                if (cell.CellFormula.Reference != null)
                {
                    cell.CellFormula.Reference = this.FixCellFormula(cell, startRowIndex, rowsInserted, true);
                }

                // Removing the cached value avoids showing a result computed for the old
                // references.
                if (cell.CellValue != null)
                    cell.CellValue.Remove();
            }
        }

        // Проверяет формулу ячейки и изменяет в ней индексы строк
        // Если ячейка лежит после вставленной области, то ее строковый индекс увеличивается на число вставленных строк.
        // Если ячейка лежит до вставленной области, то ее строковый индекс не меняется.
        // Если ячейка лежит внутри вставленной области, то ее строковый индекс не меняется, если кол-во вставленных строк <= 1.
        // Иначе строковый индекс устанавливается как индекс последней вставленной области,
        // если кол-во вставленных строк отрицательное, в само выражение вписывается новое значение.
        private string FixCellFormula(Cell cell, int startRowIndex, int rowsInserted, bool reference)
        {

            // Returns null when there is nothing to rewrite. The caller only uses the result when
            // a formula, and a reference if requested, exist.
            if (cell.CellFormula == null)
                return null;

            if (cell.CellFormula.Text == null)
                return null;

            if (reference && cell.CellFormula.Reference == null)
                return null;

            // Works on either the formula text or its range text, for example "A5:A9".
            string template = reference ? cell.CellFormula.Reference.Value : cell.CellFormula.Text;
            string result = string.Empty;

            // Padding with spaces puts a delimiter before a reference at the very start and after
            // one at the very end. The padding is removed at the end.
            string formula = " " + template + " ";

            // A reference is recognized only between delimiter characters such as operators,
            // commas, colons, parentheses or spaces. It has one to three column letters, optional $
            // markers, and a row that does not start with 0. Letters and digits are no delimiters,
            // and no reference is followed by "(", so a function name such as LOG10 or ATAN2 is
            // left as it is.
            string pattern = @"[,:<>= \(\)\*\+\-/\\](\${0,1}[a-zA-Z]{1,3}\${0,1}[1-9][0-9]*)[,:<>= \)\+\*\-/\\]";

            // Each match covers a leading delimiter, the reference and a trailing delimiter. A
            // reference after "!" has no delimiter before it, so references into another sheet are
            // left as they are.
            var m = Regex.Match(formula, pattern);
            while (m.Success)
            {
                // Copies everything before the reference, including its leading delimiter.
                result += formula.Substring(0, m.Groups[1].Index);

                // "$" markers are removed only for parsing. The text written back keeps them.
                var cr = m.Groups[1].Value.Replace("$", "");
                var colName = this.GetCellColumnName(cr);
                var rowIndex = this.GetCellRowIndex(cr);

                // References below the insertion point move down by the inserted count and keep
                // their $ markers. With start row 5 and 3 inserted rows, =SUM(B6) becomes
                // =SUM(B9) and =$B$6 becomes =$B$9. A negative count also moves a reference that
                // sits on the start row itself.
                if (rowIndex > startRowIndex || (rowIndex >= startRowIndex && rowsInserted < 0))
                {
                    rowIndex = rowIndex + rowsInserted;

                    // Trimming only trailing digits keeps the column and any "$" markers, so
                    // "$B$6" becomes "$B$" followed by the new row.
                    var value = m.Groups[1].Value.TrimEnd("0123456789".ToCharArray()) + rowIndex.ToString();

                    result += value;

                }
                else if (rowIndex == startRowIndex
                    && (this.GetCellRowIndex((string)cell.CellReference) < (startRowIndex + rowsInserted + 2))
                    && (!m.Groups[1].Value.Contains("$")))
                {
                    // A relative reference to the start row is moved to the row of the cell that
                    // holds the formula, as long as that cell lies within the inserted block or
                    // just past it. Example: with start 5 and 2 inserted rows, =A5*2 in a cell on
                    // row 7 becomes =A7*2 (7 < 5+2+2).
                    rowIndex = GetCellRowIndex((string)cell.CellReference);
                    var value = colName + rowIndex.ToString();
                    result += value;
                }
                else
                    result += m.Groups[1].Value;

                // Searching restarts at the trailing delimiter, which can then act as the leading
                // delimiter of the next reference, as in "A1:B2".
                formula = formula.Substring(m.Groups[1].Index + m.Groups[1].Length);
                m = Regex.Match(formula, pattern);
            }

            // The text after the last reference is kept unchanged.
            result += formula;

            // Drops the two padding spaces added at the start.
            return result.Substring(1, result.Length - 2);
        }

        // Повышает индекс столбца на 1.
        private string IncColumn(string column)
        {
            // Returns the next column name: "A" gives "B", "AZ" gives "BA", "ZZ" gives "AAA".
            // There is no upper limit.
            var last = column[column.Length - 1];
            if (last != 'Z')
            {
                // Adds 1 to the last letter's code.
                column = column.Substring(0, column.Length - 1) + char.ConvertFromUtf32(char.ConvertToUtf32(last.ToString(), 0) + 1);
            } else
            {
                // A trailing Z rolls over: the prefix is incremented, or becomes "A" when there is
                // none, and "A" is appended.
                column = (column.Substring(0, column.Length - 1).Length == 0 ? "A" : IncColumn(column.Substring(0, column.Length - 1))) + "A";
            }

            return column;
        }

        // Gets the column name of the cell reference (i.e. it could extract the 'A' from the 'A3' reference).
        private string GetCellColumnName(Cell cell)
        {
            // Throws when the CellReference attribute has no value, because the column can only be
            // read from it.
            if (!cell.CellReference.HasValue)
            {
                throw new ArgumentException("Field CellReference is empty.", "cell");
            }

            return this.GetCellColumnName(cell.CellReference);
        }

        // Gets the row index of the cell reference (i.e. it could extract the 3 part of the A3 reference).
        private int GetCellRowIndex(Cell cell)
        {
            // Same check as above, for the row part of the reference.
            if (!cell.CellReference.HasValue)
            {
                throw new ArgumentException("Field CellReference is empty.", "cell");
            }

            return this.GetCellRowIndex(cell.CellReference);
        }

        // Checks the column name indexes.
        private static void CheckColumnName(string column)
        {
            // Accepts A to Z in either case and nothing else. An empty string passes. A null
            // column throws NullReferenceException from ToUpperInvariant.
            var columnName = column.ToUpperInvariant();

            for (int i = 0; i < columnName.Length; i++)
            {
                int value = (int)columnName[i];
                // Codes 65 to 90 are 'A' to 'Z'.
                if (value < 65 || value > 90)
                    throw new ArgumentException("column");
            }
        }

        /// <summary>
        /// Shared by InsertRows and both small-table inserts. It optionally fills the template row
        /// with cells, shifts later rows down, clones the template below itself and rewrites
        /// formulas. It returns the template row plus its clones, or an empty list when row does
        /// not exist.
        /// </summary>
        private IList<Row> InternalInsertRows(int row, int count, string columnBegin = null, int? columnCount = null, bool save = true)
        {
            this.CheckState();

            //Создание необходимых ячеек в строке стиля
            if (columnBegin != null && columnCount > 0)
            {
                var cell = columnBegin;
                // The loop runs columnCount+1 times, from columnBegin onward, so the template has
                // a cell for every target column and clones repeat them.
                for (int i = 0; i <= columnCount; i++)
                {
                    // Called only to create missing cells. Each created cell saves the worksheet.
                    this.GetCellAt(cell, row);
                    cell = IncColumn(cell);
                }
            }

            //Сдвиг индексов ячеек
            foreach (Row wsRow in this.activeWorksheet.GetFirstChild<SheetData>().Elements<Row>())
            {
                // Only rows strictly below the template move. Shifting before cloning keeps the
                // clone indices free.
                if (wsRow.RowIndex > row)
                {
                    foreach (var c in wsRow.Elements<Cell>())
                        c.CellReference.Value = c.CellReference.Value.Substring(0, c.CellReference.Value.Length - wsRow.RowIndex.ToString().Length) + (wsRow.RowIndex + (uint)count);

                    // The row index moves by the same count as its cell references.
                    wsRow.RowIndex = wsRow.RowIndex + (uint)count;
                }
            }

            var rows = new List<Row>();

            // Insert new row
            Row matchedRow = this.activeWorksheet.GetFirstChild<SheetData>().Elements<Row>().FirstOrDefault(r => r.RowIndex == row);
            // Without an existing template row no clones are made, though later rows have already
            // moved.
            if (matchedRow != null) // If exist
            {
                var data = this.activeWorksheet.GetFirstChild<SheetData>();
                var prevRow = matchedRow;
                rows.Add(matchedRow);
                // The template's XML is captured once, so every clone starts from the same
                // template content.
                var xElement = matchedRow.OuterXml;

                for (int i = row + 1; i <= row + count; i++)
                {
                    // Each clone takes the template's cells, styles and formulas, with the row
                    // number set below.
                    var newRow = new Row(xElement);
                    newRow.RemoveNamespaceDeclaration("x");
                    newRow.RowIndex = (uint)i;

                    // Clone cell references are renumbered to the clone's row so that
                    // FixCellFormula sees each cell's real position.
                    foreach (Cell cell in newRow.ChildElements)
                        cell.CellReference.Value = this.GetCellColumnName(cell.CellReference.Value) + i;

                    // Inserting after the previous clone keeps the clones in ascending order.
                    data.InsertAfter(newRow, prevRow);
                    rows.Add(newRow);
                    prevRow = newRow;
                }
            }

            // Formulas are rewritten in every row after all positions are final. References below
            // row move by count, and clones' references to the template row follow their own row.
            foreach (var row2 in this.activeWorksheet.GetFirstChild<SheetData>().Elements<Row>())
            {
                foreach (Cell cell in row2.Elements<Cell>())
                    this.FixCellFormula(cell, row, count);
            }

            // The small-table inserts pass false and save once after filling.
            if (save)
                activeWorksheet.Save();

            return rows;
        }

        // Copies all data of Excel document, inserting rows into specified position.
        private void InsertData(string column, int row, DataContainer data)
        {
            // The writer is closed so pending edits are saved and the file is free to be opened
            // again below. It stays closed after this method.
            this.Close();

            // Opens the file by path as a separate document. It is saved when the using block
            // disposes it.
            using (var document = SpreadsheetDocument.Open(this.fileName, true))
            {
                var wbPart = document.WorkbookPart;

                // Grab the active sheet.
                var sheet = wbPart.Workbook.Descendants<Sheet>().ElementAt(activeWorksheetIndex - 1);

                // The sheet is found by the same one-based position as SetActiveSheet.
                if (sheet == null)
                    throw new InvalidOperationException(string.Format("Sheet '{0}' not exists", this.activeWorksheetIndex));

                var previousWsPart = wbPart.GetPartById(sheet.Id) as WorksheetPart;

                // Create a new worksheet part that replaces the previous one.
                var wsPart = wbPart.AddNewPart<WorksheetPart>();
                // The new part's relationship id later replaces the sheet's id in the workbook.
                var relationshipId = wbPart.GetIdOfPart(wsPart);
                // The new part takes over the old part's relationships under their ids, so the
                // copied drawing, page setup and hyperlink elements still find their parts.
                foreach (var p in previousWsPart.Parts)
                    wsPart.AddPart(p.OpenXmlPart, p.RelationshipId);
                foreach (var r in previousWsPart.HyperlinkRelationships)
                    wsPart.AddHyperlinkRelationship(r.Uri, r.IsExternal, r.Id);
                foreach (var r in previousWsPart.ExternalRelationships)
                    wsPart.AddExternalRelationship(r.RelationshipType, r.Uri, r.Id);

                // Dispose reader and writer at one time
                using (var reader = OpenXmlReader.Create(previousWsPart))
                {
                    // Streams the old part into the new one element by element, so the sheet is
                    // never loaded as a whole DOM.
                    using (OpenXmlWriter writer = OpenXmlWriter.Create(wsPart))
                    {
                        while (reader.Read())
                        {
                            // Inside SheetData the rows are rewritten with the data inserted;
                            // everything outside it is copied.
                            if (reader.ElementType == typeof(SheetData))
                            {
                                writer.WriteStartElement(new SheetData());

                                try
                                {
                                    // Consumes the reader up to the SheetData end tag. That tag is
                                    // therefore never seen by this loop, and the finally block
                                    // writes the closing tag instead.
                                    this.InsertDataIntoSheetData(data, row, column, reader, writer);
                                }
                                finally
                                {
                                    writer.WriteEndElement();
                                }
                            }
                            else
                            {
                                // Outside SheetData, elements are copied as start and end tags
                                // with their attributes and text.
                                if (reader.IsStartElement)
                                {
                                    // Copies the element's name and attributes, but not its
                                    // children, which the loop copies as it reads them.
                                    writer.WriteStartElement(reader);
                                    // A text element, such as a header or footer, keeps its text.
                                    var text = reader.GetText();
                                    if (text.Length > 0)
                                        writer.WriteString(text);
                                }
                                else if (reader.IsEndElement)
                                {
                                    writer.WriteEndElement();
                                }
                            }
                        }
                    }
                }

                // The workbook's sheet entry now points at the new part. Deleting the old part
                // afterwards removes it from the package.
                sheet.Id.Value = relationshipId;

                wbPart.DeletePart(previousWsPart);
            }
        }

        // Copies SheetData of previous Excel WorkSheetPart, inserting rows into the specified position.
        private void InsertDataIntoSheetData(DataContainer data, int startRowIndex, string startColumnName, OpenXmlReader reader, OpenXmlWriter writer)
        {
            // The template row is replaced by the first data row, so later rows move down by one
            // less than the number of data rows. Example: 3 rows inserted at row 5 turn the old
            // row 6 into row 8.
            int rowsInserted = data.RowCount - 1;

            int startColumnIndex = this.ColumnNameToIndex(startColumnName);

            // Stays true until the data block has been written exactly once.
            bool dataInserting = true;  // If data is still to be inserted into worksheet.

            // Reads the children of SheetData until its end tag.
            while (reader.Read())
            {
                if (reader.ElementType == typeof(SheetData))
                {
                    if (reader.IsEndElement)
                    {
                        // If no row at or after the start was found, the data goes at the end with
                        // an empty template.
                        if (dataInserting)
                        {
                            if (data.UseDataTable)
                                this.InsertDataTable(data.DataTable, new Row(), startRowIndex, startColumnIndex, writer);
                            else
                                this.InsertObjects(data.DataList, data.DataFields, new Row(), startRowIndex, startColumnIndex, writer);
                        }

                        return;
                    }
                }

                // LoadCurrentElement loads the whole row with its cells and moves the reader past
                // it.
                OpenXmlElement matchedChild = reader.LoadCurrentElement();
                if (matchedChild is Row)
                {
                    var row = (Row)matchedChild;
                    // Rows above the start keep their index. AppendRow still rewrites their
                    // formulas, so references below the start move.
                    if (row.RowIndex < startRowIndex)
                        this.AppendRow(row, startRowIndex, rowsInserted, writer);
                    else
                    {
                        if (dataInserting)
                        {
                            // The existing start row serves as the template and is replaced by the
                            // data rows rather than copied.
                            if (row.RowIndex == startRowIndex)
                            {
                                dataInserting = false;
                                if (data.UseDataTable)
                                    this.InsertDataTable(data.DataTable, row, startRowIndex, startColumnIndex, writer);
                                else
                                    this.InsertObjects(data.DataList, data.DataFields, row, startRowIndex, startColumnIndex, writer);
                            }
                            else if (row.RowIndex > startRowIndex)
                            {
                                // When no row exists at the start index, the data uses an empty
                                // template and the first later row follows it, shifted.
                                dataInserting = false;
                                if (data.UseDataTable)
                                    this.InsertDataTable(data.DataTable, new Row(), startRowIndex, startColumnIndex, writer);
                                else
                                    this.InsertObjects(data.DataList, data.DataFields, new Row(), startRowIndex, startColumnIndex, writer);

                                // The row that triggered the insert is written after the data, at
                                // its shifted index.
                                this.AppendRow(row, startRowIndex, rowsInserted, writer);
                            }
                        }
                        else
                            this.AppendRow(row, startRowIndex, rowsInserted, writer);
                    }
                }
                else
                    writer.WriteElement(matchedChild);
            }
        }

        // Inserts row objects into specified position.
        private void InsertObjects(IList objects, IList fields, Row rowTemplate, int startRowIndex, int startColumnIndex, OpenXmlWriter writer)
        {
            // Each object becomes one output row, starting at startRowIndex. Template cells supply
            // styles and formulas, and the data columns get values from the fillers.
            List<ObjectListCellFiller> fillers = CreateCellFillers(objects, fields);

            int columnCount = fields.Count;

            #region Запись стилей и параметров колонок вплоть до первой объектов
            // Template cells by one-based column index.
            var cells = new Dictionary<int, Cell>();
            // Ends up as the highest column index among the template cells, the last column
            // written for each row.
            int endTemplateColumnIndex = 0; // Кол-во ячеек в строке-шаблоне

            foreach (var cell in rowTemplate.Elements<Cell>())
            {
                var colName = this.GetCellColumnName(cell);
                var colIndex = this.ColumnNameToIndex(colName);
                // Dictionary.Add throws if the template holds two cells for the same column.
                cells.Add(colIndex, cell);
                if (endTemplateColumnIndex < colIndex)
                    endTemplateColumnIndex = colIndex;
            }
            #endregion

            int rowIndex = 0;

            foreach (var obj in objects)
            {
                // Every generated row takes the template's height and hidden flag.
                var row = new Row() { Height = rowTemplate.Height, CustomHeight = rowTemplate.CustomHeight, Hidden = rowTemplate.Hidden };
                row.RemoveNamespaceDeclaration("x");
                // The first object goes to the template's own row index.
                row.RowIndex = (uint)(startRowIndex + rowIndex);
                writer.WriteStartElement(row);// row = new Row();open new row

                #region Запись стилей и параметров колонок до первой колонки с объектом
                // Columns left of the data are cloned from the template, or written empty, so each
                // row repeats the template's layout.
                for (int i = 1; i < startColumnIndex; i++)
                {
                    Cell cell;

                    if (cells.ContainsKey(i))
                        cell = new Cell(cells[i].OuterXml);
                    else
                        cell = new Cell();

                    cell.RemoveNamespaceDeclaration("x");
                    cell.CellReference = this.ColumnIndexToName(i) + row.RowIndex.ToString();

                    // The offset from the first data row is passed as the inserted count. A
                    // formula referring to the template row follows the current row: =A5*2 in the
                    // row with offset 2 becomes =A7*2.
                    this.FixCellFormula(cell, startRowIndex, rowIndex);

                    writer.WriteElement(cell);
                }
                #endregion

                //Запись значений ячеек со свойствами выбранного объекта
                for (int i = 0; i < columnCount; i++)
                {
                    // Data column i lands at startColumnIndex + i.
                    var columnIndex = i + startColumnIndex;

                    Cell cell;

                    if (cells.ContainsKey(columnIndex))
                        cell = new Cell(cells[columnIndex].OuterXml);
                    else
                        cell = new Cell();

                    cell.RemoveNamespaceDeclaration("x");
                    cell.CellReference = this.ColumnIndexToName(columnIndex) + row.RowIndex.ToString();

                    // Values are read through the first object's PropertyInfo, as in the
                    // small-table insert.
                    var obj2 = fillers[i].PropInfo.GetValue(obj, null);
                    fillers[i].Do.Invoke(cell, obj2);

                    writer.WriteElement(cell);
                }

                #region Запись стилей и параметров колонок после колонки объекта и до последней колонки строки-шаблона
                // Template columns right of the data are cloned up to the last template column.
                for (int i = columnCount + startColumnIndex; i <= endTemplateColumnIndex; i++)
                {
                    Cell cell;

                    if (cells.ContainsKey(i))
                        cell = new Cell(cells[i].OuterXml);
                    else
                        cell = new Cell();

                    cell.RemoveNamespaceDeclaration("x");
                    cell.CellReference = this.ColumnIndexToName(i) + row.RowIndex.ToString();

                    this.FixCellFormula(cell, startRowIndex, rowIndex);

                    writer.WriteElement(cell);
                }
                #endregion

                // Closes the row element opened by WriteStartElement.
                writer.WriteEndElement(); //close row
                rowIndex++;
            }
        }

        // Inserts rows from DataTable into specified position.
        private void InsertDataTable(DataTable table, Row rowTemplate, int startRowIndex, int startColumnIndex, OpenXmlWriter writer)
        {
            // Same layout as InsertObjects. Values come from each DataRow by column position
            // instead of from properties.
            List<DataTableCellFiller> fillers = CreateCellFillers(table);

            int columnCount = table.Columns.Count;

            #region Запись стилей и параметров колонок вплоть до первой объектов
            var cells = new Dictionary<int, Cell>();
            int endTemplateColumnIndex = 0; // Кол-во ячеек в строке-шаблоне

            // Template cells by one-based column, with the highest index kept as in InsertObjects.
            foreach (var cell in rowTemplate.Elements<Cell>())
            {
                var colName = this.GetCellColumnName(cell);
                var colIndex = this.ColumnNameToIndex(colName);
                cells.Add(colIndex, cell);
                if (endTemplateColumnIndex < colIndex)
                    endTemplateColumnIndex = colIndex;
            }
            #endregion

            int rowIndex = 0;

            // One output row per DataRow, starting at startRowIndex.
            foreach (DataRow dataRow in table.Rows)
            {
                var row = new Row() { Height = rowTemplate.Height, CustomHeight = rowTemplate.CustomHeight, Hidden = rowTemplate.Hidden };
                row.RemoveNamespaceDeclaration("x");
                row.RowIndex = (uint)(startRowIndex + rowIndex);
                writer.WriteStartElement(row);// row = new Row();open new row

                #region Запись стилей и параметров колонок до первой колонки с объектом
                // Cells left of the data are cloned from the template, with formulas moved by the
                // row offset.
                for (int i = 1; i < startColumnIndex; i++)
                {
                    Cell cell;

                    if (cells.ContainsKey(i))
                        cell = new Cell(cells[i].OuterXml);
                    else
                        cell = new Cell();

                    cell.RemoveNamespaceDeclaration("x");
                    cell.CellReference = this.ColumnIndexToName(i) + row.RowIndex.ToString();

                    // The row offset is passed as the inserted count, as in InsertObjects.
                    this.FixCellFormula(cell, startRowIndex, rowIndex);

                    writer.WriteElement(cell);
                }
                #endregion

                //Запись значений ячеек со свойствами выбранного объекта
                for (int i = 0; i < columnCount; i++)
                {
                    var columnIndex = i + startColumnIndex;

                    Cell cell;

                    if (cells.ContainsKey(columnIndex))
                        cell = new Cell(cells[columnIndex].OuterXml);
                    else
                        cell = new Cell();

                    cell.RemoveNamespaceDeclaration("x");
                    cell.CellReference = this.ColumnIndexToName(columnIndex) + row.RowIndex.ToString();

                    // The filler for column i handles DBNull and null by writing an empty value.
                    fillers[i].Do.Invoke(cell, dataRow[i]);

                    writer.WriteElement(cell);
                }

                #region Запись стилей и параметров колонок после колонки объекта и до последней колонки строки-шаблона
                // Template cells right of the data are cloned up to the last template column.
                for (int i = columnCount + startColumnIndex; i <= endTemplateColumnIndex; i++)
                {
                    Cell cell;

                    if (cells.ContainsKey(i))
                        cell = new Cell(cells[i].OuterXml);
                    else
                        cell = new Cell();

                    cell.RemoveNamespaceDeclaration("x");
                    cell.CellReference = ColumnIndexToName(i) + row.RowIndex.ToString();

                    this.FixCellFormula(cell, startRowIndex, rowIndex);

                    writer.WriteElement(cell);
                }
                #endregion

                writer.WriteEndElement(); //close row
                rowIndex++;
            }
        }

        // Создание обработчиков для объектов
        private static List<ObjectListCellFiller> CreateCellFillers(IList objects, IList fields)
        {
            // Builds one filler per field name, in the order of fields. Each filler writes a value
            // of that property into a cell.
            List<ObjectListCellFiller> fillers = new List<ObjectListCellFiller>();

            // The first item decides the type, so objects must not be empty. The callers return
            // early in that case.
            var objectType = objects[0].GetType();
            foreach (var fieldName in fields)
            {
                // Properties are looked up by exact, case-sensitive name.
                var propInfo = objectType.GetProperty(fieldName.ToString());

                if (propInfo == null)
                    throw new ArgumentException(String.Format("Object doesn't contain property '{0}'.", fieldName.ToString()));
                
                // Only these exact types count as numeric. Nullable numbers such as int? fall
                // through to the text filler.
                if (propInfo.PropertyType == typeof(byte) ||
                    propInfo.PropertyType == typeof(char) ||
                    propInfo.PropertyType == typeof(decimal) ||
                    propInfo.PropertyType == typeof(double) ||
                    propInfo.PropertyType == typeof(short) ||
                    propInfo.PropertyType == typeof(int) ||
                    propInfo.PropertyType == typeof(long) ||
                    propInfo.PropertyType == typeof(sbyte) ||
                    propInfo.PropertyType == typeof(float) ||
                    propInfo.PropertyType == typeof(ushort) ||
                    propInfo.PropertyType == typeof(uint) ||
                    propInfo.PropertyType == typeof(ulong))
                {
                    fillers.Add(new ObjectListCellFiller(propInfo, delegate(Cell curCell, object fieledValue)
                    {
                        // The current culture may write a decimal comma, so 2,75 becomes 2.75 for
                        // the XML number.
                        curCell.CellValue = new CellValue(fieledValue.ToString().Replace(",", "."));
                        curCell.DataType = new EnumValue<CellValues>(CellValues.Number);
                    }));
                }
                else if (propInfo.PropertyType == typeof(DateTime))
                {
                    fillers.Add(new ObjectListCellFiller(propInfo, delegate(Cell curCell, object fieledValue)
                    {
                        // Dates become serial day numbers with no time, as in the DateTime
                        // SetCellValue.
                        curCell.CellValue = new CellValue(GetDaysFrom1900((DateTime)fieledValue).ToString());
                        curCell.DataType = new EnumValue<CellValues>(CellValues.Number);
                    }));
                }
                else
                {
                    // Any other type, including nullable numbers and enums, is written as inline
                    // text from Convert.ToString.
                    fillers.Add(new ObjectListCellFiller(propInfo, delegate(Cell curCell, object fieledValue)
                    {
                        curCell.InlineString = new InlineString();
                        // A null property value gives empty text, as in the DataTable fillers.
                        curCell.InlineString.Text = new Text(Convert.ToString(fieledValue));
                        curCell.DataType = new EnumValue<CellValues>(CellValues.InlineString);
                    }));
                }
            }

            return fillers;
        }

        // Создание обработчиков для DataTable
        private static List<DataTableCellFiller> CreateCellFillers(DataTable table)
        {
            // One filler per DataColumn, in column order, chosen by the column's DataType.
            List<DataTableCellFiller> fillers = new List<DataTableCellFiller>();

            foreach (DataColumn column in table.Columns)
            {
                var dataType = column.DataType;

                // Numeric column types are written as numbers. Any other type except DateTime is
                // written as text.
                if (dataType == typeof(byte) ||
                    dataType == typeof(char) ||
                    dataType == typeof(decimal) ||
                    dataType == typeof(double) ||
                    dataType == typeof(float) ||
                    dataType == typeof(short) ||
                    dataType == typeof(int) ||
                    dataType == typeof(long) ||
                    dataType == typeof(sbyte) ||
                    dataType == typeof(float) ||
                    dataType == typeof(ushort) ||
                    dataType == typeof(uint) ||
                    dataType == typeof(ulong))
                {
                    fillers.Add(new DataTableCellFiller(delegate(Cell curCell, object fieldValue)
                    {
                        curCell.DataType = new EnumValue<CellValues>(CellValues.Number);
                        // DBNull and null give an empty number cell.
                        if (fieldValue != null && fieldValue != DBNull.Value)
                            curCell.CellValue = new CellValue(fieldValue.ToString().Replace(",", "."));
                        else
                            curCell.CellValue = new CellValue(string.Empty);
                    }));
                }
                else if (dataType == typeof(DateTime))
                {
                    fillers.Add(new DataTableCellFiller(delegate(Cell curCell, object fieldValue)
                    {
                        curCell.DataType = new EnumValue<CellValues>(CellValues.Number);
                        // DBNull and null give an empty cell. Any other value is converted to a
                        // serial day number.
                        if (fieldValue != null && fieldValue != DBNull.Value)
                            curCell.CellValue = new CellValue(GetDaysFrom1900((DateTime)fieldValue).ToString());
                        else
                            curCell.CellValue = new CellValue(string.Empty);
                    }));
                }
                else
                {
                    fillers.Add(new DataTableCellFiller(delegate(Cell curCell, object fieldValue)
                    {
                        // DBNull and null become an empty inline string, so the cell stays text
                        // typed.
                        if (fieldValue != null && fieldValue != DBNull.Value)
                        {
                            curCell.InlineString = new InlineString();
                            curCell.InlineString.Text = new Text(fieldValue.ToString());
                            curCell.DataType = new EnumValue<CellValues>(CellValues.InlineString);
                        }
                        else
                        {
                            curCell.InlineString = new InlineString();
                            curCell.InlineString.Text = new Text();
                            curCell.DataType = new EnumValue<CellValues>(CellValues.InlineString);
                        }
                    }));
                }
            }

            return fillers;
        }

        // Appends row into output Excel document. Affects formulas of appended rows.
        private void AppendRow(Row row, int startRowIndex, int rowsInserted, OpenXmlWriter writer)
        {
            // Copies one source row into the output stream, shifted down by rowsInserted when it
            // lies at or after the start.
            Row nRow = new Row() { Height = row.Height, CustomHeight = row.CustomHeight, Hidden = row.Hidden };
            nRow.RemoveNamespaceDeclaration("x");
            // Example: with start 5 and rowsInserted 2, row 4 stays 4 and row 9 becomes 11.
            nRow.RowIndex = row.RowIndex < startRowIndex ? row.RowIndex.Value : row.RowIndex + (uint)rowsInserted;
            writer.WriteStartElement(nRow);

            foreach (Cell c in row.Elements<Cell>())
            {
                Cell nCell = new Cell(c.OuterXml);
                nCell.RemoveNamespaceDeclaration("x");
                // The cell reference is rebuilt for the new row number, keeping the column.
                nCell.CellReference = this.GetCellColumnName(c) + nRow.RowIndex;
                // All formulas move by the full inserted count: =B9 becomes =B11 while =B3 stays.
                this.FixCellFormula(nCell, startRowIndex, rowsInserted);
                writer.WriteElement(nCell);
            }

            writer.WriteEndElement();
        }

        // Encapsulates all type of data container.
        private class DataContainer
        {
            /// <summary>
            /// Holds either a table or an object list with field names. useDataTable says which is
            /// set.
            /// </summary>
            private DataTable dataTable;
            private IList dataList;
            private IList dataFields;

            /// <summary>
            /// Fixed by the constructor used. Asking for the other kind of data throws
            /// InvalidOperationException.
            /// </summary>
            private bool useDataTable;

            /// <summary>
            /// Table mode. DataList and DataFields are unavailable.
            /// </summary>
            public DataContainer(DataTable dataTable)
            {
                if (dataTable == null)
                    throw new ArgumentNullException("dataTable");

                this.useDataTable = true;
                this.dataTable = dataTable;
            }

            /// <summary>
            /// List mode. Items are read through the properties named in dataFields.
            /// </summary>
            public DataContainer(IList dataList, IList dataFields)
            {
                if (dataList == null)
                    throw new ArgumentNullException("dataList");

                if (dataFields == null)
                    throw new ArgumentNullException("dataFields");

                this.useDataTable = false;
                this.dataList = dataList;
                this.dataFields = dataFields;
            }

            public DataTable DataTable
            {
                get
                {
                    // Only valid in table mode.
                    if (!this.useDataTable)
                        throw new InvalidOperationException();
                    return this.dataTable;
                }
            }

            public IList DataList
            {
                get
                {
                    if (this.useDataTable)
                        throw new InvalidOperationException();
                    return this.dataList;
                }
            }

            public IList DataFields
            {
                get
                {
                    if (this.useDataTable)
                        throw new InvalidOperationException();
                    return this.dataFields;
                }
            }

            /// <summary>
            /// The number of output rows in either mode.
            /// </summary>
            public int RowCount
            {
                get
                {
                    if (this.useDataTable)
                        return this.dataTable.Rows.Count;
                    return this.dataList.Count;
                }
            }

            public bool UseDataTable
            {
                get
                {
                    return this.useDataTable;
                }
            }
        }

        // Делегат обработки объекта списка
        private class ObjectListCellFiller
        {
            /// <summary>
            /// The property whose value this filler writes, read from each object with GetValue.
            /// </summary>
            public PropertyInfo PropInfo;
            /// <summary>
            /// Writes a value into a cell, setting its value and its DataType.
            /// </summary>
            public Action<Cell, object> Do;

            public ObjectListCellFiller(PropertyInfo propInfo, Action<Cell, object> method)
            {
                this.PropInfo = propInfo;
                this.Do = method;
            }
        }

        // Делегат обработки ячекйи DataTable
        private class DataTableCellFiller
        {
            /// <summary>
            /// Called with the cell and the DataRow value. The filler's position in the list
            /// matches the table column.
            /// </summary>
            public Action<Cell, object> Do;

            public DataTableCellFiller(Action<Cell, object> method)
            {
                this.Do = method;
            }
        }
    }
}
