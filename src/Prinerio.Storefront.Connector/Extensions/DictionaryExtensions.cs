/*
 * Lookup helpers for IDictionary that return a fallback instead of throwing when a key is missing.
 */
using System;
using System.Collections.Generic;

namespace Prinerio.Storefront.Connector.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The factory runs only on a miss and receives the missing key.
        /// </summary>
        public static TValue GetValueOr<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : valueFactory(key);
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            // default(TValue) is null for reference types and zero for numbers, so a miss looks
            // the same as a stored default value.
            return dictionary.GetValueOr(key, x => default(TValue));
        }
    }
}
