// Stands in for the part of Common.Extensions of the maker's outside contracts that 001 uses, which can't be had.
using System.Collections.Generic;

namespace Common.Extensions
{
    public static class KeyValuePairExtensions
    {
        /// <summary>
        /// Takes a pair apart, as in <c>foreach (var (key, value) in dictionary)</c>, which net48 lacks.
        /// </summary>
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }
    }
}
