/*
 * Lets Distinct and Union take their equality test as lambdas by wrapping them in a LambdaComparer
 * that is passed to the standard LINQ operators.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torsalin.Common.Extensions
{
    public static class LinqExtenstions
    {
        public static IEnumerable<TSource> Distinct<TSource>(this IEnumerable<TSource> enumerable, Func<TSource, TSource, bool> comparer)
        {
            // Only the equality lambda is given here, so hashing is left to LambdaComparer's
            // single-argument constructor.
            return enumerable.Distinct(new LambdaComparer<TSource>(comparer));
        }

        /// <summary>
        /// The hasher must return equal values for items that the comparer calls equal, because
        /// hash-based set operators compare only items whose hashes match.
        /// </summary>
        public static IEnumerable<TSource> Distinct<TSource>(
            this IEnumerable<TSource> enumerable, 
            Func<TSource, TSource, bool> comparer,
            Func<TSource, int> hasher)
        {
            return enumerable.Distinct(new LambdaComparer<TSource>(comparer, hasher));
        }


        /// <summary>
        /// Like standard Union, this also removes duplicates within each sequence, judged by the
        /// given comparer and hasher.
        /// </summary>
        public static IEnumerable<TSource> Union<TSource>(
            this IEnumerable<TSource> enumerable,
            IEnumerable<TSource> second,
            Func<TSource, TSource, bool> comparer,
            Func<TSource, int> hasher)
        {
            return enumerable.Union(second, new LambdaComparer<TSource>(comparer, hasher));
        }
    }
}
