/*
 * String-to-string dictionary whose lookups return null for absent keys. The constructor flag
 * picks case-insensitive ordinal keys when true and case-sensitive ordinal keys otherwise.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf

{
    internal class ChannelCurve : Dictionary<string, string>

    {
        internal ChannelCurve(bool IsUserDefined) : base(IsUserDefined ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
        {
        }

        /// <summary>
        /// This hides the base indexer only when the object is used through this type; through a
        /// Dictionary reference, a missing key still throws.
        /// </summary>
        internal new string this[string Sender]
        {
            get
            {
                string UseCustomAssembly;
                if (TryGetValue(Sender, out UseCustomAssembly))
                {
                    return UseCustomAssembly;
                }
                return null;
            }
            set
            {
                base[Sender] = value;
            }
        }
    }
}
