/*
 * Compares objects so that strings match ordinally ignoring case, while any other value falls back
 * to default equality. Hashing follows the same split, so strings that compare equal also hash
 * alike.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class WordParser : System.Collections.Generic.EqualityComparer<object>
    {
        public override bool Equals(object x, object y) {
            if (x is string a) {
                // A string never equals a non-string, including null.
                if (y is not string b) {
                    return false;
                } else {
                    return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
                }
            } else {
                return EqualityComparer<object>.Default.Equals(x, y);
            }
        }

        public override int GetHashCode(object obj) {
            if (obj is string a) {
                // The case-insensitive hash puts "Sheet1" and "SHEET1" in the same bucket,
                // matching Equals.
                return StringComparer.OrdinalIgnoreCase.GetHashCode(a);
            } else {
                return EqualityComparer<object>.Default.GetHashCode(obj);
            }
        }
    }
}
