/*
 * Holds two ints and orders instances by Mkrefany alone, so sorting never looks at Counters.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class FileMatch : IComparable
    {
        internal int Mkrefany;
        internal int Counters;

        internal FileMatch(int IsCharSetAuto, int LabelWidth)
        {
            this.Mkrefany = IsCharSetAuto;
            this.Counters = LabelWidth;
        }

        #region IComparable Members

        public int CompareTo(object AsBsonDateTime)
        {
            FileMatch Add1 = AsBsonDateTime as FileMatch;
            // A null argument or one that is not a FileMatch compares as -1, which places this
            // instance before it.
            if (Add1 == null) return -1;

            return Mkrefany.CompareTo(Add1.Mkrefany);
        }

        #endregion
    }
}
