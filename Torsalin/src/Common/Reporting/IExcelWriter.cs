/*
 * Defines a disposable spreadsheet writer whose cells are addressed by column letter and row
 * number. It reads and sets cell values and formulas, copies, clears and inserts regions and rows,
 * fills tables from a DataTable or from object lists, replaces marked text, and formats cells.
 * Styles are built in steps: CreateBorderStyle, CreateFillStyle and CreateFontStyle each return an
 * index, CreateStyle combines such indexes into one style index, and SetCellStyle applies that
 * index to a cell. Save writes the changes to FileName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;

namespace Torsalin.Common.Reporting
{
    public interface IExcelWriter : IDisposable
    {
        string FileName { get; }

        string GetCellValue(string column, int row);
        
        void CopyRegion(string column, int row, int columnCount, int rowCount, string targetColumn, int targetRow);
        void ClearRegion(string column, int row, int columnCount, int rowCount);
        void InsertRows(int row, int count);
        
        void InsertSmallTable(string column, int row, DataTable table);
        void InsertSmallTable(string column, int row, IList objects, IList fields);
        void InsertLargeTable(string column, int row, DataTable table);
        void InsertLargeTable(string column, int row, IList objects, IList fields);
        void ReplaceMarks(object implemetor, string prefix=null);
        void ReplaceText(string oldText, string newText);
        void ReplaceMarks(IDictionary<string, object> items);

        void Save();

        void SetActiveSheet(int number);
        void SetCellValue(string column, int row, string value);
        void SetCellValue(string column, int row, double value);
        void SetCellValue(string column, int row, int value);
        void SetCellValue(string column, int row, DateTime value);
        /// <summary>
        /// Inside this namespace, ValueType means the Reporting enum of cell kinds, because it
        /// takes precedence over System.ValueType from the using directive.
        /// </summary>
        void SetCellValue(string column, int row, Object value, ValueType valueType);
        void SetCellFormula(string column, int row, String formula);

        /// <summary>
        /// ColumnIndexToName and ColumnNameToIndex convert between the letter form and the number
        /// form of a column, which the column-letter parameters elsewhere use.
        /// </summary>
        string ColumnIndexToName(int index);
        int ColumnNameToIndex(string column);

        /// <summary>
        /// These two split a cell reference such as "B7" into its row and its column letters.
        /// </summary>
        int GetCellRowIndex(string cellRef);
        string GetCellColumnName(string cellRef);

        uint CreateBorderStyle(
            BorderStyle top=BorderStyle.None,
            BorderStyle bottom=BorderStyle.None,
            BorderStyle left=BorderStyle.None,
            BorderStyle right=BorderStyle.None);
        uint CreateFillStyle(Color color);
        uint CreateFontStyle(
            String fontName=null,
            double? fontSize=null,
            bool isBold=false,
            bool isItalic=false,
            bool isUnderline=false,
            Color? color=null);
        /// <summary>
        /// Every argument is optional, so a style can use only a font index, for example, and each
        /// index comes from the matching Create method above.
        /// </summary>
        uint CreateStyle(
            uint? fontStyleIndex=null,
            uint? fillStyleIndex=null,
            uint? borderStyleIndex=null,
            uint? numberFormatId=null,
            HorizontalAlignment? horizontalAlignment=null,
            VerticalAlignment? verticalAlignment=null);
        void SetCellStyle(String column, int row, uint styleIndex);

        void SetColumnWidth(String column, double width);
        void SetRowHeight(int row, double height);

        void HideColumn(String column);
        void HideRow(int row);

        void InsertPageBreak(int row);

        void MergeCells(String column, int row, int columnCount, int rowCount);

        void Freeze(String column, int row);
    }
}
