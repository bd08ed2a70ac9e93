/*
 * Shifts a cell range's bounds when blocks of rows or columns are added at another range, and
 * moves a range along with a copied source area. Each axis is shifted only when the range lies, on
 * the other axis, fully inside the affected span; rows are shifted first, and their original
 * values are kept for the column test.
 */
#region Using directives


using FlexCel.Core;

#endregion

namespace FlexCel.XlsAdapter
{
	static class WarningMessage
	{
		internal static void IsStaticClass(TXlsCellRange range, TXlsCellRange insertedRange, int rowCount, int colCount, int bottomOffset)
		{
			#region Rows
			// Saved before shifting, since the column pass must test the range's original rows.
			int startRow = range.Top;
			int endRow = range.Bottom;
			ShiftFirst(ref range.Top, insertedRange.Top, FlxConsts.Max_Rows, insertedRange.RowCount, rowCount, XlsErr.ErrTooManyRows,
				insertedRange.Left, insertedRange.Right, range.Left, range.Right);
			// The new Top plus bottomOffset is the lowest Bottom allowed.
			ShiftLast(ref range.Bottom, insertedRange.Top, checked(range.Top + bottomOffset), FlxConsts.Max_Rows, insertedRange.RowCount, rowCount, insertedRange.Left, insertedRange.Right, range.Left, range.Right);
			#endregion

			#region Cols
			ShiftFirst(ref range.Left, insertedRange.Left, FlxConsts.Max_Columns, insertedRange.ColCount, colCount, XlsErr.ErrTooManyColumns,
				insertedRange.Top, insertedRange.Bottom, startRow, endRow);
			ShiftLast(ref range.Right, insertedRange.Left, range.Left, FlxConsts.Max_Columns, insertedRange.ColCount, colCount, insertedRange.Top, insertedRange.Bottom, startRow, endRow);
			#endregion
		}

		private static void ShiftFirst(ref int first, int insertStart, int maxValue, int blockSize, int count, XlsErr error,
			int otherStart, int otherEnd, int rangeOtherStart, int rangeOtherEnd)
		{
			if (rangeOtherStart < otherStart || rangeOtherEnd > otherEnd) return;
			if (first < insertStart) return;

			// Example: first 5, insert at 3, block 2, count 1 gives 7; count -1 gives 3.
			first = checked(first + blockSize * count);

			if (first > maxValue)
				XlsMessages.ThrowException(error, checked(first + 1), checked(maxValue + 1));
			
			// A negative count can pull first above the insert point, where it is held; e.g. 4
			// with block 2 and count -1 gives 2, clamped to 3.
			if(first < insertStart)
				first = insertStart;
			
			if (first < 0) 
				first = 0;
		}

		private static void ShiftLast(ref int last, int insertStart, int minValue, int maxValue, int blockSize, int count, int otherStart, int otherEnd, int rangeOtherStart, int rangeOtherEnd)
		{
			if (rangeOtherStart < otherStart || rangeOtherEnd > otherEnd) return;
			if (last < insertStart) return;

			// A bound already at the sheet maximum stays there when count is negative.
			if (last < maxValue || count >= 0)
				last = checked(last + blockSize * count);
			if (last > maxValue) last = maxValue;
			if (last < minValue) last = minValue;
		}

		internal static void BuildScript(TXlsCellRange range, TXlsCellRange sourceRange, int destRow, int destCol)
		{
			// Only ranges wholly inside the source area move.
			if (range.Top < sourceRange.Top || range.Bottom > sourceRange.Bottom || range.Left < sourceRange.Left || range.Right > sourceRange.Right) 
				return;

			// The offset is destination minus source; e.g. source Top 2 and destRow 10 move every
			// row by 8.
			int row = checked(destRow - sourceRange.Top);
			int col = checked(destCol - sourceRange.Left);

			OffsetValue(ref range.Top, row, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
			OffsetValue(ref range.Bottom, row, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);

			OffsetValue(ref range.Left, col, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			OffsetValue(ref range.Right, col, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
		}
		
		private static void OffsetValue(ref int value, int offset, int maxValue, XlsErr error)
		{
			value = checked(value + offset);
			// Going past the sheet limit throws the given error instead of clamping.
			if (value > maxValue)
				XlsMessages.ThrowException(error, checked(value + 1), checked(maxValue + 1));
		}
	}
}
