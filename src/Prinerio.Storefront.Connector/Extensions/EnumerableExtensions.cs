/*
 * Two LINQ helpers: OrEmpty turns a null sequence into an empty one, and Distinct lazily keeps the
 * first item per key under the given comparer, in source order, so with OrdinalIgnoreCase "A.png"
 * then "a.png" yields only "A.png".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prinerio.Storefront.Connector.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> OrEmpty<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            var keys = new HashSet<TKey>(comparer);
            foreach (var item in source)
            {
                if (keys.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }
    }
}
