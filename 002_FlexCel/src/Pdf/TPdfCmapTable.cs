/*
 * CorDebug holds five uint values and sorts by ByReference alone, so ScanMode, a list of them, can
 * be sorted by that value.
 */
using System;
using System.Collections.Generic;
#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal class CorDebug : IComparable
    {
        internal uint DirectCall;
        internal uint ByReference;
        internal uint Prepared;
        internal uint BaseMockUri;
        internal uint Results;

        internal CorDebug(uint codePoint, uint glyph, uint gent, uint charCount, uint gid)
        {
            DirectCall = codePoint;
            ByReference = glyph;
            Prepared = gent;
            BaseMockUri = charCount;
            Results = gid;
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            CorDebug r2 = obj as CorDebug;
            // Anything that is not a CorDebug sorts first, and entries with equal ByReference
            // compare as equal whatever their other fields hold.
            if (r2 == null) return -1;

            int res;
            res = ByReference.CompareTo(r2.ByReference);
            return res;
        }

        #endregion
    }

    internal sealed class ScanMode : List<CorDebug>
    {
        public ScanMode()
        {
        }
    }
}
