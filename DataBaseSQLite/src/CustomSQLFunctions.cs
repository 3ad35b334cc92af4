/*
 * Declares SQLite user functions that SQL text calls by the name in each SQLiteFunction attribute:
 * a variadic and an aggregate decimal sum, a days-in-month lookup, two fallbacks for missing
 * values and the current local time. Each class overrides only the callbacks its function type
 * uses: Invoke for scalars, and Step then Final for the aggregate.
 */
using System;
using System.Data.SQLite;
using System.Globalization;

namespace DataBaseSQLite
{   
    [SQLiteFunction(Name = "ScalarDecimalSum", FuncType = FunctionType.Scalar)]
    public class ScalarDecimalSum : SQLiteFunction
    {
        /// <summary>
        /// No Arguments count is set, so any number of values is accepted; each is parsed from its
        /// text using the current culture, and values that fail to parse are skipped, so ('1.5',
        /// 'x', 2) gives 3.5.
        /// </summary>
        public override object Invoke(object[] args)
        {
            decimal d = 0;
            decimal res = 0;

            foreach (var item in args)
            {
                if(decimal.TryParse(item.ToString(), out res))
                    d += res;
            }

            return d;
        }
    }
    
    [SQLiteFunction(Name = "AggregateDecimalSum", Arguments = 1, FuncType = FunctionType.Aggregate)]
    public class AggregateDecimalSum : SQLiteFunction
    {
        /// <summary>
        /// contextData carries the running decimal total between rows; NULL rows and values that
        /// cannot convert are ignored, and each value is rounded to four places before adding, so
        /// 1.23456 then 2 gives 3.2346.
        /// </summary>
        public override void Step(object[] args, int stepNumber, ref object contextData)
        {
            if (args.Length < 1 || args[0] == null || args[0] == DBNull.Value)
                return;
            try
            {
                decimal res = Math.Round(Convert.ToDecimal(args[0]), 4);

                if (contextData != null)
                    res += (decimal)contextData;

                contextData = res;
            }
            catch
            { }
        }

        /// <summary>
        /// If no row contributed, contextData was never set and SQL receives NULL.
        /// </summary>
        public override object Final(object contextData)
        {
            return contextData;
        }
    }   

    [SQLiteFunction(Name = "GetDaysInMonth", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class GetDaysInMonth : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            // Arguments come as (month, year), so GetDaysInMonth(2, 2024) returns 29.
            int year = Convert.ToInt32(args[1]);
            int month = Convert.ToInt32(args[0]);

            GregorianCalendar calendar = new GregorianCalendar();

            return calendar.GetDaysInMonth(year, month);
        }
    }

    [SQLiteFunction(Name = "ISNULLEN", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class ISNULLEN : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            // DBNull's text is empty, so both NULL and '' fall back to the second argument; the
            // result is always a string.
            if (!string.IsNullOrEmpty(args[0].ToString()))
                return Convert.ToString(args[0]);
            else
                return Convert.ToString(args[1]);
        }
    }

    [SQLiteFunction(Name = "getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
    public class GetDate : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return DateTime.Now;
        }
    }

    [SQLiteFunction(Name = "IfnullCustom", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class IFNULL : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            // Only a real NULL triggers the fallback; an empty string is returned unchanged,
            // unlike ISNULLEN.
            if (args[0] is DBNull)
            {
                return args[1];
            }
            return args[0];
        }
    }   
}
