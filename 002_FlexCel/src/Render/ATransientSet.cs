/*
 * Holds a set of point outlines together with a DifferentItem2 value and a clipping style, and
 * defines equality and hashing so it can serve as a Dictionary key, as TryCatch does to give each
 * distinct set a single numbered name.
 */
using FlexCel.XlsAdapter;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct ATransientSet
    {
        public DifferentItem2 BracketRegex;
        public FlexCel.Core.TClippingStyle PageBlobSize;
		public TPointF[][] HmacSha1;


        public ATransientSet(DifferentItem2 InvalidUri, FlexCel.Core.TClippingStyle AsLocalTime, TPointF[][] Param2)
        {
            this.BracketRegex = InvalidUri;
            this.PageBlobSize = AsLocalTime;
            this.HmacSha1 = Param2;
        }

        /// <summary>
        /// Wraps a single outline in a one-element jagged array, so equality and hashing treat it
        /// as a set with one outline.
        /// </summary>
        public ATransientSet(DifferentItem2 IsVariadic, FlexCel.Core.TClippingStyle StorageSize, TPointF[] ShouldReset)
            : this(IsVariadic, StorageSize, new TPointF[][] { ShouldReset })
        {
        }

        public static bool operator == (ATransientSet MessageLength, ATransientSet Expired)
        {
            if (MessageLength.BracketRegex != Expired.BracketRegex) return false;

            if (MessageLength.HmacSha1.Length != Expired.HmacSha1.Length) return false;
            for (int i = 0; i < MessageLength.HmacSha1.Length; i++)
            {
                // Inner arrays are compared by reference, so two sets whose equal points sit in
                // separate arrays count as different.
                if (MessageLength.HmacSha1[i] != Expired.HmacSha1[i]) return false;
            }
            return true;
        }

        public static bool operator != (ATransientSet MessageLength, ATransientSet Expired)
        {
            return !(MessageLength == Expired);
        }

        public override bool Equals(object Numbers)
        {
            if (!(Numbers is ATransientSet)) return false;
            return (ATransientSet)Numbers == this;
        }

        public override int GetHashCode()
        {
            return IdMap3.SendNull(new int[] { IdMap3.AdjustUrlPath(HmacSha1), (int)BracketRegex} );
        }
    }
}
