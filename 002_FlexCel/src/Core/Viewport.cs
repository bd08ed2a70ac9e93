/*
 * Pairs a string with an int. Ordering, equality and hash use only the string, compared ordinally
 * and ignoring case, so the int plays no part in them.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal struct Viewport : IComparable<Viewport>
    {
        public string ResetSubCount;
        public int SampleDataPath;

        public Viewport(string CurrentPalette, int NuSpec)
        {
            ResetSubCount = CurrentPalette;
            SampleDataPath = NuSpec;
        }

        #region IComparable<TNameValue> Members

        public int CompareTo(Viewport Logger)
        {
            return String.Compare(ResetSubCount, Logger.ResetSubCount, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        public override bool Equals(object MessageBuilder)
        {
            if (!(MessageBuilder is Viewport)) return false;
            return String.Equals(((Viewport)MessageBuilder).ResetSubCount, ResetSubCount, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // StringComparer.GetHashCode throws on null. Two null strings compare equal, so both
            // hash to 0.
            if (ResetSubCount == null) return 0;
            return StringComparer.OrdinalIgnoreCase.GetHashCode(ResetSubCount);
        }
    }
}
