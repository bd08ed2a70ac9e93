/*
 * A string dictionary whose indexer yields null for missing keys instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class OopsAdapter : Dictionary<string, string>
    {
        /// <summary>
        /// IsUndecided true makes keys case-insensitive.
        /// </summary>
        internal OopsAdapter(bool IsUndecided)
            : base(IsUndecided ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
        {
        }

        /// <summary>
        /// The new indexer hides the base one only through an OopsAdapter reference; through a
        /// Dictionary reference, a missing key still throws KeyNotFoundException.
        /// </summary>
        internal new string this[string PathExample]
        {
            get
            {
                string a;
                if (TryGetValue(PathExample, out a))
                    return a;

                return null;
            }
            set
            {
                base[PathExample] = value;
            }
        }
    }
}
