/*
 * Equality comparer for dictionary keys that treats strings as equal under ordinal rules ignoring
 * case, and leaves every other key to object.Equals.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Compares keys, ignoring the case of strings.
    /// </summary>
    [Alias("Object", "TFormulaValue")]
    internal class BsonBinaryData : IEqualityComparer<object>
    {
        public bool Equals(object x, object y)
        {
            string sx = x as string;
            if (sx != null)
            {
                string sy = y as string;
                if (sy == null) return false;
                // A string never equals a non-string here, so "1" and 1.0 stay separate keys.
                return string.Equals(sx, sy, StringComparison.OrdinalIgnoreCase);
            }
            return object.Equals(x, y);
        }

        public int GetHashCode(object obj)
        {
            string s = obj as string;
            // Uses the same ordinal case-insensitive rule as Equals, so "Sum" and "SUM" hash
            // alike.
            if (s != null) return StringComparer.OrdinalIgnoreCase.GetHashCode(s);
            return obj.GetHashCode();
        }
    }
}
