using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Define how many data do we have on a range.
	/// </summary>
	internal enum RouterDialog
	{
        /// <summary>
        /// All the range is spanned by the list, so there is no more free space.
        /// </summary>
        NoStream=1,
        /// <summary>
        /// The range couldn't be totally filled in no matter what.
        /// </summary>
        OverlayPrivate = 2, 
        /// <summary>
        /// Range hasn't overflown. not really needed.
        /// </summary>
		InChar=4, 
        /// <summary>
        /// The range is totally filled by the list, but there are values that didn't fit.
        /// </summary>
        Diagnostic = 5, 
        /// <summary>
        /// In the range there are both values enclosed by the list, and values not enclosed by the list.
        /// The user should beware that the space will be unused.
        /// </summary>
		NamesBuilder=7,
	}

	internal static class CSharp779
	{
		/// <summary>
		/// Intersects 2 ranges, and provides information about how are those ranges intersecting.
		/// </summary>
		internal static RouterDialog OnShutdown(TXlsCellRange matchReport1, TXlsCellRange matchReport2)
		{
			// Identical bounds are checked first, so equal ranges report NoStream and never
			// Diagnostic or InChar.
			if (matchReport1.Left==matchReport2.Left && matchReport1.Top==matchReport2.Top && matchReport1.Right==matchReport2.Right && matchReport1.Bottom==matchReport2.Bottom) return RouterDialog.NoStream;

			// Ranges that share no cell at all. Example: columns 1..3 against 5..8 gives
			// OverlayPrivate.
			if (matchReport1.Right<matchReport2.Left || matchReport1.Left>matchReport2.Right || matchReport1.Bottom<matchReport2.Top || matchReport1.Top>matchReport2.Bottom)
				return RouterDialog.OverlayPrivate;
			// The first range encloses the second. Example: 1..10 rows against 2..5 gives InChar.
			if (matchReport1.Left<=matchReport2.Left  && matchReport1.Top<=matchReport2.Top && matchReport1.Right>=matchReport2.Right && matchReport1.Bottom>=matchReport2.Bottom)
				return RouterDialog.InChar;
			// The second range encloses the first, meaning the first overflows nothing but cannot
			// hold everything.
			if (matchReport2.Left<=matchReport1.Left  && matchReport2.Top<=matchReport1.Top && matchReport2.Right>=matchReport1.Right && matchReport2.Bottom>=matchReport1.Bottom)
				return RouterDialog.Diagnostic;
			// Reached only by a partial overlap, where each range has cells outside the other.
			return RouterDialog.NamesBuilder;
		}
	}
}
