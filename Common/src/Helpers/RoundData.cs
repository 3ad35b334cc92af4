/*
 * Rounding helpers for five decimal places and for whole numbers with halves away from zero.
 */
using System;

namespace Common.Helpers
{
    public class RoundData
    {
        public static object RoundToFive(object value)
        {
            if (!string.IsNullOrEmpty(value.ToString()))
                return Decimal.Round(Convert.ToDecimal(value), 5);
            return value;
        }
        
        /// <summary>
        /// Example: 2.5 gives 3, 2.49 gives 2, -2.5 gives -3; values outside int range throw
        /// OverflowException.
        /// </summary>
        public static int MathOurCorrectRound(Decimal value)
        {
            if (value >= 0)
            {
                if (value - Math.Truncate(value) < (decimal) 0.5) return (int) Math.Truncate(value);
                return (int) Math.Truncate(value) + 1;
            }
            return (int) Math.Round(value, MidpointRounding.AwayFromZero);
        }
    }
}
