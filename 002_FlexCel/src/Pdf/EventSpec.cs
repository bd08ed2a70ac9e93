/*
 * String dictionary that compares keys case-insensitively or ordinally, as chosen at construction,
 * and whose indexer returns null for a missing key. This works only through an EventSpec
 * reference.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class EventSpec : Dictionary<string, string>
    {
        internal EventSpec(bool CurrentManager)
            : base(CurrentManager ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
        {
        }

        internal new string this[string PackageName]
        {
            get { string s; if (TryGetValue(PackageName, out s)) return s; return null; }
            set { base[PackageName] = value; }
        }
    }
}
