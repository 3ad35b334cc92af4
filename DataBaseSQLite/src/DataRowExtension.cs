/*
 * Extension methods read a DataRow column as text, giving an empty string for null or DBNull, and
 * as a bool that falls back to false when that text does not parse.
 */
using System;
using System.Data;

namespace DataBaseSQLite
{
    public static class DataRowExtension
    {
        public static string GC (this DataRow row, string ColName)
        {
            var obj = row[ColName];
            if ( obj == null || obj == DBNull.Value )
                return "";
            else
                return obj.ToString();
        }
        public static bool GCBool (this DataRow row, string ColName)
        {
            var str = GC( row, ColName );
            bool result = false;
            if ( !bool.TryParse( str, out result ) )
            {
                return false;
            }
            return result;
        }

    }
}
