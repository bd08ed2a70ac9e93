/*
 * Equality rule for object keys: two strings are equal when they match under ordinal
 * case-insensitive comparison, and any other pair uses default object equality.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Compares strings ignoring case, and any other object with the default comparer.
    /// </summary>
    internal class DefaultRules : EqualityComparer<object>
    {
        public override bool Equals(object x, object y)
        {
            string s1 = x as string;
            if (s1 != null)
            {
                string s2 = y as string;
                // A string is only ever equal to another string.
                if (s2 == null) return false;
                return string.Equals(s1, s2, StringComparison.OrdinalIgnoreCase);
            }
            return EqualityComparer<object>.Default.Equals(x, y);
        }

        public override int GetHashCode(object obj)
        {
            string s = obj as string;
            // The hash ignores case too, so strings that Equals treats as equal land in the same
            // bucket.
            if (s != null) return StringComparer.OrdinalIgnoreCase.GetHashCode(s);
            return EqualityComparer<object>.Default.GetHashCode(obj);
        }
    }
}
