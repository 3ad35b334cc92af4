/*
 * Turns an input value into a result object under a given CultureInfo.
 */
using System.Globalization;

namespace Torsalin.MetaData.Interfaces
{
    public interface IMethod
    {
        object Process(object value, CultureInfo cultureInfo);
    }
}
