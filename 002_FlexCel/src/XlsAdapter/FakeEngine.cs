/*
 * Moves the edges of a cell range, either by whole multiples of a source range's size or by the
 * distance between two ranges, and checks the result against the sheet's row and column limits.
 * CloseBrace handles rows first and then columns. On each axis it uses CreateRange for the first
 * edge and CreateBound for the last edge. GetModifiers moves all four edges by one fixed distance
 * through AddKeyAndValue.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Contains static methods that are used by the different cell list adapters.
	/// </summary>
	internal static class FakeEngine
	{
        internal static void CloseBrace(TXlsCellRange Cr, TXlsCellRange SrgType, int ArgProcess, int AuthProvider, int LastProcess)
        {
            // Rows are saved before the row pass changes them, so the column pass below tests the
            // range's original rows against SrgType.
            int Top = Cr.Top;
            int Bottom = Cr.Bottom;

            CreateRange(ref Cr.Top, SrgType.Top, FlxConsts.Max_Rows, SrgType.RowCount, ArgProcess, XlsErr.ErrTooManyRows, SrgType.Left, SrgType.Right, Cr.Left, Cr.Right);
            // Bottom may not end above the new Top plus LastProcess: if Top was just moved to 17
            // and LastProcess is 0, Bottom stays at 17 or more.
            CreateBound(ref Cr.Bottom, SrgType.Top, Cr.Top + LastProcess, FlxConsts.Max_Rows, SrgType.RowCount, ArgProcess, SrgType.Left, SrgType.Right, Cr.Left, Cr.Right);

            CreateRange(ref Cr.Left, SrgType.Left, FlxConsts.Max_Columns, SrgType.ColCount, AuthProvider, XlsErr.ErrTooManyColumns, SrgType.Top, SrgType.Bottom, Top, Bottom);
            CreateBound(ref Cr.Right, SrgType.Left, Cr.Left, FlxConsts.Max_Columns, SrgType.ColCount, AuthProvider, SrgType.Top, SrgType.Bottom, Top, Bottom);
        }

		private static void CreateRange(ref int Pos, int FloatAMode, int LockAMode, int GetInput, int CId, XlsErr NextRule, int UFloat, int WLock, int NoUp, int Right)
		{
			// Pos moves only when the range's extent on the other axis, NoUp to Right, lies fully
			// inside UFloat to WLock, and Pos is at or past FloatAMode. Example: FloatAMode 5,
			// GetInput 5 and CId 2 turn Pos 7 into 17; with CId -2 it becomes -3 and is raised to
			// 5.
			if (NoUp < UFloat || Right > WLock) return;

			if (Pos >= FloatAMode)
			{
				Pos += (GetInput*CId);
				// The error receives the moved value and the limit, each plus one.
				if (Pos > LockAMode) XlsMessages.ThrowException(NextRule, Pos + 1, LockAMode + 1);

				if (Pos < FloatAMode) Pos = FloatAMode;
				if (Pos < 0) Pos = 0;
			}
		}

		private static void CreateBound(ref int Pos, int FloatAMode, int MinPos, int LockAMode, int GetInput, int CId, int UFloat, int WLock, int NoUp, int Right)
		{
			if (NoUp < UFloat || Right > WLock) return;

			if (Pos >= FloatAMode)
			{
				// Unlike the first edge, overflow is clamped to LockAMode instead of raising an
				// error. An edge already at LockAMode stays there when CId is negative, so a range
				// that reaches the last row or column keeps reaching it.
				if (Pos < LockAMode || CId >= 0) Pos += (GetInput*CId);
				if (Pos > LockAMode) Pos = LockAMode;

				if (Pos < MinPos) Pos = MinPos;
			}
		}

		internal static void GetModifiers(TXlsCellRange CCellRange, TXlsCellRange cCellRangeNC, int amTop, int amLeft)
		{
			// Nothing moves unless the whole range lies inside cCellRangeNC. Then every edge moves
			// by the distance from that range's top-left corner to amTop, amLeft.
			if (CCellRange.Top < cCellRangeNC.Top || CCellRange.Bottom > cCellRangeNC.Bottom || CCellRange.Left < cCellRangeNC.Left || CCellRange.Right > cCellRangeNC.Right) return;

			int xlTop = amTop - cCellRangeNC.Top;
			int xlLeft = amLeft - cCellRangeNC.Left;

			AddKeyAndValue(ref CCellRange.Top, xlTop, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
			AddKeyAndValue(ref CCellRange.Bottom, xlTop, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);

			AddKeyAndValue(ref CCellRange.Left, xlLeft, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			AddKeyAndValue(ref CCellRange.Right, xlLeft, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
		}

		private static void AddKeyAndValue(ref int Value, int Offset, int Max, XlsErr Error) 
		{
			Value += Offset;
			if (Value > Max) XlsMessages.ThrowException(Error, Value + 1, Max + 1);
		}
	}
}
