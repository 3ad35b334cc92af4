/*
 * Gives format strings a short extension method that passes straight through to String.Format.
 */
using System;

namespace Torsalin.Common.Extensions
{
    public static class StringExtension
    {
        public static string f(this string source, params object[] args)
        {
            return String.Format(source, args);
        }
    }
}
