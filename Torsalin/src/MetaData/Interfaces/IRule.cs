/*
 * Checks a value under a given CultureInfo and returns nothing; Clone gives a copy.
 */
using System.Globalization;

namespace Torsalin.MetaData.Interfaces
{
    public interface IRule
    {
        void Validate(object value, CultureInfo cultureInfo);

        IRule Clone();
    }
}
