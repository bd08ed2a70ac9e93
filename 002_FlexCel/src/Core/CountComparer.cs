/*
 * Serves as a dictionary key that stands for one item (a row or column) of a NoRetry and compares
 * items by their cell values rather than by position. Equals walks the item's positions with
 * ForEach. GetHashCode combines per-position hashes, and strings are hashed ignoring case to match
 * the comparison.
 */
#region Using directives

using System;
using System.Drawing.Imaging;
using System.Drawing.Printing;


#endregion


namespace FlexCel.Core
{
    internal sealed class CountComparer
    {
        public readonly NoRetry MasterBus;
        /// <summary>
        /// JsonMetadata2 is the item index and feeds the hash, so it must not change while this
        /// instance is stored in a dictionary.
        /// </summary>
        public int JsonMetadata2;

        public CountComparer(NoRetry range, int index)
        {
            MasterBus = range;
            JsonMetadata2 = index;
        }

        public override bool Equals(object obj)
        {
            if (this == obj) return true;
            CountComparer x2 = obj as CountComparer;
            if (x2 == null)
            {
                return false;
            }

            // Keys over different NoRetry instances are never equal, even when their values are
            // identical.
            if (MasterBus != x2.MasterBus) return false; //test first only reference and not order to speed up dictionary.ContainsKey.
            if (x2.JsonMetadata2 == JsonMetadata2) return true;
            // Items are compared position by position over the item length, and the first mismatch
            // ends the test.
            int itemLength = MasterBus.IgnoreFile(1);
            for (int i = 0; i < itemLength; i++)
            {
                object arg = MasterBus.AddBeforeSelf(JsonMetadata2, i);
                object arg2 = x2.MasterBus.AddBeforeSelf(x2.JsonMetadata2, i);
                if (!ForEach(arg, arg2)) return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            int cumHash = 0;
            int itemLength = MasterBus.IgnoreFile(1);
            for (int i = 0; i < itemLength; i++)
            {
                object arg = MasterBus.AddBeforeSelf(JsonMetadata2, i);
                int hash = ValueHashCode(arg);
                // Each position's hash is folded into the running total through
                // QSimCNOT.SessionParam, which also receives the position.
                cumHash = QSimCNOT.SessionParam(cumHash, hash, i);
            }

            return cumHash;
        }

        private int ValueHashCode(object value)
        {
            if (value == null) return 0;
            if (value is string)
            {
                // The current culture's ignore-case hash matches the ignore-case comparison in
                // ForEach, so "abc" and "ABC" land in the same bucket and compare equal.
                return StringComparer.CurrentCultureIgnoreCase.GetHashCode((string)value);
            }

            return value.GetHashCode();
        }

        /// <summary>
        /// Errors equal only the same error and null equals only null; 1.0 and "1" differ because
        /// the types must agree, while "abc" and "ABC" match.
        /// </summary>
        internal static bool ForEach(object value1, object value2)
        {
            if (value1 is TFlxFormulaErrorValue)
            {
                if (!(value2 is TFlxFormulaErrorValue))
                {
                    return false;
                }

                return (TFlxFormulaErrorValue)value1 == (TFlxFormulaErrorValue)value2;
            }

            if (value2 is TFlxFormulaErrorValue)
            {
                return false;
            }

            if (value1 == null)
            {
                return value2 == null;
            }

            if (value2 == null) return false;

            if (value1 is double)
            {
                return value2 is double && (double)value1 == (double)value2; //comparing double is not good, but we want == as in excel.
            }

            if (value1 is string)
            {
                return value2 is string && string.Compare((string)value1, (string)value2, StringComparison.CurrentCultureIgnoreCase) == 0;
            }

            if (value1 is bool)
            {
                return value2 is bool && (bool)value1 == (bool)value2;
            }

            // A first value of any other type matches any second value that is not null or an error.
            return true;
        }
    }
}
