using System;

namespace Torsalin.MetaData.Helpers
{
    /// <summary>
    /// Класс призван облегчить использование generic-типов.
    /// </summary>
    static class GenericHelper
    {
        /// <summary>
        /// Метод является оберткой для <see cref="Type.MakeGenericType"/>.
        /// </summary>
        /// <param name="GenericType">
        /// Обобщенный тип.
        /// </param>
        /// <param name="types">
        /// Типы.
        /// </param>
        /// <returns></returns>
        internal static Type GetGenericType(Type GenericType, params Type[] types)
        {
            // Throws if GenericType is not a generic type definition or if the number of types
            // does not match its parameters.
            return GenericType.MakeGenericType(types);
        }
    }
}
