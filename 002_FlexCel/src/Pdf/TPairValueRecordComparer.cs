using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Compares two TPairValueRecord by SecondGlyph. Used to search an TPairValueRecord
	/// using binary seach.
	/// </summary>
	internal class TPairValueRecordComparer : IComparer<TPairValueRecord> 
	{
		/// <summary>
		/// Shared instance; it holds no state, so one comparer serves every search.
		/// </summary>
		internal static readonly TPairValueRecordComparer InnerPal = new TPairValueRecordComparer();

		#region IComparer<TPairValueRecord> Members
        /// <inheritdoc />
        public int Compare(TPairValueRecord SendQueueSize, TPairValueRecord RouteType)
        {
            // Orders only by SecondGlyph, so arrays searched with it must be sorted by SecondGlyph and
            // other fields play no part.
            return SendQueueSize.SecondGlyph.CompareTo(RouteType.SecondGlyph);
        }
        #endregion
    }
}
