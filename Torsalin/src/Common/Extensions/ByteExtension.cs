/*
 * Renders a byte array as text made of its decimal values, each one followed by a hyphen.
 */
using System.Linq;
using System.Text;

namespace Torsalin.Common.Extensions
{
    public static class ByteExtension
    {
        public static string ToDecimalString(this byte[] source)
        {
            StringBuilder buf = new StringBuilder();
            for (int i = 0; i < source.Length; i++)
            {
                buf.Append(source[i].ToString());
                // Every byte gets a hyphen, the last one included: { 1, 20 } gives "1-20-", and an
                // empty array gives an empty string.
                buf.Append("-");
            }
            return buf.ToString();
        }
    }
}
