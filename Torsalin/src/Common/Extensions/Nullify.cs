using System;

namespace Torsalin.Common.Extensions
{
    /// <summary>
    /// Walks a chain of member accesses and stops with the default value at the first null link.
    /// </summary>
    public static class Nullify
    {
        /// <summary>
        /// Проверка объектов на null.
        /// И выполнение метода в случае если объект валиден
        /// </summary>
        /// <typeparam name="TFirst">Тип проверяемого объекта</typeparam>
        /// <typeparam name="TRet">Возвращаемое значение метода</typeparam>
        /// <param name="ft">Проверяемый объект</param>
        /// <param name="func">Метод, который будет выполнен в случае если объект ft валиден</param>
        public static TRet Get<TFirst, TRet>(TFirst ft, Func<TFirst, TRet> func) where TFirst : class
        {
            // For a value-type TRet, a null link yields 0 or false, which cannot be told apart
            // from a real result.
            if (ft == null)
                return default(TRet);

            return func(ft);
        }

        public static TRet Get<T1, T2, TRet>(T1 p1, Func<T1, T2> p2, Func<T2, TRet> p3)
            where T1 : class
            where T2 : class
        {
            // Each inner Get returns null on a null link, so the outer one short-circuits.
            // Example: Get(a, x => x.B, b => b.C) gives null if a or a.B is null.
            return Get(Get(p1, p2), p3);
        }

        public static TRet Get<T1, T2, T3, TRet>(T1 p1, Func<T1, T2> p2, Func<T2, T3> p3, Func<T3, TRet> p4)
            where T1 : class
            where T2 : class
            where T3 : class
        {
            return Get(Get(Get(p1, p2), p3), p4);
        }
    }
}
