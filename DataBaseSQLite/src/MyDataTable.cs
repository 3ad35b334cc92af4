/*
 * A DataTable subclass with typed getters addressed by row index and column name. Every typed
 * getter reads through GCstring, which turns the cell from GC into text, then parses it. When
 * parsing fails it returns a caller-supplied default, false, zero, MinValue or null, so a missing
 * row, a missing column or DBNull behaves like unparseable text. Cell errors are logged rather
 * than thrown, and helpers list column values and names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using System.Text;

namespace DataBaseSQLite
{
    [Serializable]
    public class MyDataTable : DataTable
    {
        public MyDataTable()
        {

        }
        /// <summary>
        /// bool.TryParse accepts only true or false text, in any case, so a stored 1 or "yes"
        /// yields defaulValue.
        /// </summary>
        public bool GCBool(int rowNum, string colName, bool defaulValue)
        {
            bool b = false;
            if (bool.TryParse(GCstring(rowNum, colName), out b))
            {
                return b;
            }
            return defaulValue;
        }
        public bool GCBool(int rowNum, string colName)
        {
            bool b = false;
            if (bool.TryParse(GCstring(rowNum, colName), out b))
            {
                return b;
            }
            return false;
        }
        public int GCInt(int rowNum, string colName, int defaultValue = 0)
        {
            int b = 0;
            if (int.TryParse(GCstring(rowNum, colName), out b))
            {
                return b;
            }
            return defaultValue;
        }
        /// <summary>
        /// Returns null rather than an empty Guid when the cell is missing, empty or not Guid text.
        /// </summary>
        public Guid? GCGuid(int rowNum, string colName)
        {
            Guid b = new Guid();
            if (Guid.TryParse(GCstring(rowNum, colName), out b))
            {
                return b;
            }
            return null;
        }
        /// <summary>
        /// Parsing uses the current culture's date formats, the same culture the cell's ToString
        /// used when it produced the text.
        /// </summary>
        public DateTime GCDateTime(int rowNum, string colName, DateTime defaulValue)
        {
            DateTime parseDT;
            if (DateTime.TryParse(GCstring(rowNum, colName), out parseDT))
            {
                return parseDT;
            }
            return defaulValue;
        }
        public DateTime GCDateTime(int rowNum, string colName)
        {
            DateTime parseDT;
            if (DateTime.TryParse(GCstring(rowNum, colName), out parseDT))
            {
                return parseDT;
            }
            return DateTime.MinValue;
        }
        public string GCstring(int rowNum, string colName)
        {
            return (GC(rowNum, colName) ?? "").ToString();
        }
        /// <summary>
        /// Returns the empty string, not null, for a row index past the end, an unknown column or
        /// DBNull. A negative rowNum passes the Count check and throws in the indexer; the error is
        /// logged without notification, and the result is again the empty string.
        /// </summary>
        public object GC(int rowNum, string colName)
        {
            try
            {
                if (Rows.Count > rowNum && Columns.Contains(colName) && !(Rows[rowNum][colName] is DBNull))
                {
                    return Rows[rowNum][colName];
                }
            }
            catch (Exception ex)
            {
                Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(ex, Torsalin.Interfaces.Logging.LogOptions.NoNotify);
            }
            return "";
        }

        public decimal GCDecimal(int rowNum, string colName, decimal defaultValue = 0)
        {
            decimal b = 0;
            if (decimal.TryParse(GCstring(rowNum, colName), out b))
            {
                return b;
            }
            return defaultValue;
        }
        public decimal? GCNullableDecimal(int rowNum, string colName)
        {
            decimal b = 0;
            if (decimal.TryParse(GCstring(rowNum, colName), out b))
            {
                return b;
            }
            return null;
        }
        public int? GCNullableInt(int rowNum, string colName, int? defaultValue = null)
        {
            int b = 0;
            if (int.TryParse(GCstring(rowNum, colName), out b))
            {
                return b;
            }
            return defaultValue;
        }
        public DateTime? GCNullableDateTime(int rowNum, string colName)
        {
            // DateTime.MaxValue marks a failed parse, so a cell that actually holds MaxValue also
            // comes back null.
            DateTime val = GCDateTime(rowNum, colName, DateTime.MaxValue);

            if (val == DateTime.MaxValue)
                return null;
            return val;
        }

        /// <summary>
        /// Unlike the name-based GC, out-of-range indexes return null and DBNull is returned as is.
        /// GCstring does not use this overload.
        /// </summary>
        public object GC(int rowNum,int colNum)
        {
            try
            {
                if (Rows.Count > rowNum && Columns.Count > colNum)
                {
                    return Rows[rowNum][colNum];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                Torsalin.ReferenceCollector.RC.Get<Torsalin.Interfaces.Logging.ILog>().Error(e);
                return null;
            }
        }

        /// <summary>
        /// Gives one entry per row, in row order. An unknown column gives an array of empty strings
        /// of the same length.
        /// </summary>
        public string[] GetColumnStringValues(string columnName)
        {
            string[] resultdatas = new string[this.Rows.Count];
            for (int i = 0; i < this.Rows.Count; i++)
            {
                resultdatas[i] = GCstring(i, columnName);
            }
            return resultdatas;
        }
        public List<string> GetColumnsNameList()
        {
            List<string> columnsNames = new List<string>();

            foreach (DataColumn column in this.Columns)
            {
                columnsNames.Add(column.ColumnName);
            }

            return columnsNames;
        }
        /// <summary>
        /// For columns A and B the result is the header line, then " | A | B | ".
        /// </summary>
        public string GetColumnsNamesString()
        {
            var comma = " | ";
            StringBuilder result = new StringBuilder();
            result.Append(string.Format("MyDatatTable column names:\n"));
            var ColumnsNames = this.GetColumnsNameList();
            result.Append(comma);

            foreach (var item in ColumnsNames)
            {
                result.Append(item);
                result.Append(comma);
            }
            return result.ToString();
        }

        /// <summary>
        /// Deserialization constructor that hands the stored data to DataTable so a serialized
        /// MyDataTable can be rebuilt.
        /// </summary>
        protected MyDataTable(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public int Count()
        {
            return Rows.Count;
        }
    }
}
