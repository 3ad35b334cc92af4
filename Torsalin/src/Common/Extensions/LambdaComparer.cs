using System;
using System.Collections.Generic;

namespace Torsalin.Common.Extensions
{
    /// <summary>
    /// Сравнитель на делегатах. Без hasher все элементы получают один хеш-код, и равенство
    /// решает только comparer.
    /// </summary>
    public class LambdaComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> comparer;
        private readonly Func<T, int> hasher;

        public LambdaComparer(Func<T, T, bool> comparer) : this(comparer, o => 0)
        {
        }

        public LambdaComparer(Func<T, T, bool> comparer, Func<T, int> hasher)
        {
            this.comparer = comparer;
            this.hasher = hasher;
        }

        public bool Equals(T x, T y)
        {
            return comparer(x, y);
        }

        public int GetHashCode(T obj)
        {
            return hasher(obj);
        }
    }
}
