/*
 * Detects Nullable<T> types and unwraps them to their underlying type.
 */
using System;

namespace Torsalin.Common.Extensions
{
    public static class TypeExtension
    {
        public static bool IsNullable(this Type targetType)
        {
            return targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        public static Type GetOriginalFromNullable(this Type targetType)
        {
            // typeof(int?) gives typeof(int), and any type that is not a Nullable<T>, such as
            // typeof(string), comes back unchanged.
            if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return targetType.GetGenericArguments()[0];
            }
            return targetType;
        }
    }
}
