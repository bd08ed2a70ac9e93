using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A cell range with zero-based bounds, the base of the ranges that the range index
	/// (<see cref="StartReader{T}"/>) holds: merged cells, the ranges of conditional formats and of
	/// data validations. Its xls form is the one of <see cref="TCellRangeRecord"/>: first row, last row,
	/// first column and last column, 16 bits each.
	/// </summary>
	internal class TIndexedRange
	{
		#region Fields
		/// <summary>First row.</summary>
		internal int SegmentMatch;
		/// <summary>Last row.</summary>
		internal int Track;
		/// <summary>First column.</summary>
		internal int Locked;
		/// <summary>Last column.</summary>
		internal int LeasedValue;
		#endregion

		#region Constructors
		internal TIndexedRange()
		{
		}

		internal TIndexedRange(int firstRow, int firstCol, int lastRow, int lastCol)
		{
			SegmentMatch = firstRow;
			Locked = firstCol;
			Track = lastRow;
			LeasedValue = lastCol;
		}
		#endregion

		#region Copy
		/// <summary>
		/// A copy of the range, of the same class as this one.
		/// </summary>
		internal virtual object RedirectTo()
		{
			return MemberwiseClone();
		}
		#endregion

		#region Queries
		/// <summary>
		/// With inside set, true when the range lies wholly inside the area from (firstRow, firstCol) to
		/// (lastRow, lastCol); else true when the two share at least one cell.
		/// </summary>
		internal bool GetInt16(int firstRow, int firstCol, int lastRow, int lastCol, bool inside)
		{
			if (inside) return SegmentMatch >= firstRow && Track <= lastRow && Locked >= firstCol && LeasedValue <= lastCol;
			return SegmentMatch <= lastRow && Track >= firstRow && Locked <= lastCol && LeasedValue >= firstCol;
		}
		#endregion

		#region Xls record
		/// <summary>
		/// Size in bytes of the range in an xls record.
		/// </summary>
		internal static int IsDisplayClass => TCellRangeRecord.RecordSize;

		/// <summary>
		/// The range as an xls record writes it; with clampToLimits, bounds past the last row or column of
		/// an xls file are cut to it.
		/// </summary>
		internal byte[] FromJson(bool clampToLimits)
		{
			return new TCellRangeRecord(SegmentMatch, Locked, Track, LeasedValue).TestPullTwice(clampToLimits);
		}
		#endregion
	}
}
