using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Compares two <see cref="TCoverageRange"/> glyph ranges, so a coverage table of ranges can be searched
	/// with a binary search.
	/// </summary>
	internal class TCoverageRangeComparer : IComparer<TCoverageRange>
	{
		/// <summary>
		/// Shared instance; it holds no state, so one comparer serves every search.
		/// </summary>
		internal static readonly TCoverageRangeComparer NextPos = new TCoverageRangeComparer();

		#region IComparer<TCoverageRange> Members
		/// <summary>
		/// Two ranges that overlap are equal, so a key whose start and end are the same glyph finds the range
		/// that holds it. The ranges searched must be sorted and must not overlap.
		/// </summary>
		public int Compare(TCoverageRange a, TCoverageRange b)
		{
			if (a.EndGlyph < b.StartGlyph) return -1;
			if (b.EndGlyph < a.StartGlyph) return 1;
			return 0;
		}
		#endregion
	}
}
