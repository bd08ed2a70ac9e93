/*
 * Sorts the rows or columns of a cell range in place. For each line it reads key values (the
 * listed key columns or rows, or up to the first eight cells) into AddressOne entries tagged with
 * the line's position. It then reorders that list with InsideBehavior.GetCurrentDate and takes the
 * resulting order as the target, so entry k names the line that must end at Top+k. Lines are moved
 * one permutation cycle at a time through a scratch line inserted just past the range and deleted
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal static class Nested
	{
        /// <summary>
        /// keys holds column numbers when byRows is true and row numbers otherwise; moveFlag is
        /// passed to every MoveRange call.
        /// </summary>
        internal static void XMLBody(ExcelFile xls, TXlsCellRange range, bool byRows, int[] keys, TSortOrder[] sortOrder, System.Collections.IComparer comparer, bool moveFlag)
		{
			xls.Recalc(false);
			VaryByAdded items = new VaryByAdded();
			if (byRows) FillRows(items, xls, range, keys, sortOrder, comparer);
			else FillColumns(items, xls, range, keys, sortOrder, comparer);
            InsideBehavior.GetCurrentDate<FlexCel.Core.AddressOne>(items);
			ApplyOrder(items, xls, range, byRows, moveFlag);
		}

		private static void FillRows(VaryByAdded items, ExcelFile xls, TXlsCellRange range, int[] keys, TSortOrder[] sortOrder, System.Collections.IComparer comparer)
		{
			for (int i = range.Top; i <= range.Bottom; i++)
			{
				object[] Row;

				if (keys == null)
				{
					// Without explicit keys, at most the first eight cells of each line serve as
					// keys.
					int Count = range.ColCount;
					if (Count > 8) Count = 8;
					Row = new object[Count];
					for (int c = 0; c < Row.Length; c++)
					{
						Row[c] = xls.GetCellValue(i, range.Left + c);
					}
				}
				else
				{
					Row = new object[keys.Length];
					for (int c = 0; c < Row.Length; c++)
					{
						Row[c] = xls.GetCellValue(i, keys[c]);
					}
				}

				items.Add(new FlexCel.Core.AddressOne(i, Row, sortOrder, comparer, xls.OptionsDates1904));
			}
		}

		private static void FillColumns(VaryByAdded items, ExcelFile xls, TXlsCellRange range, int[] keys, TSortOrder[] sortOrder, System.Collections.IComparer comparer)
		{
			for (int i = range.Left; i <= range.Right; i++)
			{
				object[] Col;

				if (keys == null)
				{
					int Count = range.RowCount;
					if (Count > 8) Count = 8;
					Col = new object[Count];
					for (int c = 0; c < Col.Length; c++)
					{
						Col[c] = xls.GetCellValue(range.Top + c, i);
					}
				}
				else
				{
					Col = new object[keys.Length];
					for (int c = 0; c < Col.Length; c++)
					{
						Col[c] = xls.GetCellValue(keys[c], i);
					}
				}

				items.Add(new FlexCel.Core.AddressOne(i, Col, sortOrder, comparer, xls.OptionsDates1904));
			}
		}

		private static void ApplyOrder(VaryByAdded items, ExcelFile xls, TXlsCellRange range, bool byRows, bool moveFlag)
		{
			//We work always doing Left -> Right because the way we relocate is not enough to sort a matrix in place.

			if (!byRows) range = range.Transpose();

			int curPos = range.Top;
			curPos = SkipSorted(items, range, curPos);

			// curPos past Bottom means every entry already names its own position.
			if (curPos > range.Bottom) return; //Already sorted.

			int endPos = range.Bottom;
			// The scratch line sits just after the range; inserting it shifts the following cells
			// away so they are not overwritten.
			int tmp = endPos + 1;

			if (byRows) xls.InsertAndCopyRange(new TXlsCellRange(tmp, range.Left, tmp, range.Right), tmp, range.Left, 1, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.None);
			else xls.InsertAndCopyRange(new TXlsCellRange(range.Left, tmp, range.Right, tmp), range.Left, tmp, 1, TFlxInsertMode.ShiftRangeRight, TRangeCopyMode.None);

			// The loop stops at Bottom because a single remaining line cannot be the only one out
			// of place.
			do
			{
				MoveCycle(items, xls, range, byRows, curPos, tmp, moveFlag);
				int oldPos = curPos;
				curPos = SkipSorted(items, range, curPos);
				// Each cycle places at least its start line, so failing to advance means the
				// entries are not a permutation of the range.
				if (oldPos == curPos) FlxMessages.ThrowException(FlxErr.ErrInternal);

			} while (curPos < range.Bottom);

			if (byRows) xls.DeleteRange(new TXlsCellRange(tmp, range.Left, tmp, range.Right), TFlxInsertMode.ShiftRangeDown);
			else xls.DeleteRange(new TXlsCellRange(range.Left, tmp, range.Right, tmp), TFlxInsertMode.ShiftRangeRight);
		}

		/// <summary>
		/// Returns the first position from pos whose entry names a different line, or Bottom+1 if
		/// all of them match.
		/// </summary>
		private static int SkipSorted(VaryByAdded items, TXlsCellRange range, int pos)
		{
			for (; pos <= range.Bottom; pos++)
			{
				if (items[pos - range.Top].PInvokeImpl != pos) break;
			}
			return pos;
		}

		/// <summary>
		/// Moves one cycle: the start line goes to the scratch line, each freed slot then receives
		/// the line its entry names, and finally the scratch line fills the last gap. With Top 1
		/// and entries naming 3, 1, 2, the moves are 1 to 4, 3 to 1, 2 to 3, 4 to 2.
		/// </summary>
		private static void MoveCycle(VaryByAdded items, ExcelFile xls, TXlsCellRange range, bool byRows, int startPos, int tmpPos, bool moveFlag)
		{
			int itOrg = startPos - range.Top;
			int itOgrOld = -1;

			int moveTo = tmpPos;
			int curPos = startPos;

			while (true)
			{
				if (curPos == moveTo) FlxMessages.ThrowException(FlxErr.ErrInternal);

				MoveLine(xls, range, byRows, curPos, moveTo, moveFlag);
				// The previous entry's line now sits at moveTo, so its PInvokeImpl is set there,
				// which SkipSorted later counts as sorted.
				if (itOgrOld >= 0) items[itOgrOld].PInvokeImpl = moveTo;

				int del = curPos;

				// itOrg equals Count only after the scratch line at Bottom+1 was the source, which
				// closes the cycle.
				if (itOrg == items.Count) return;
				curPos = items[itOrg].PInvokeImpl;
				// The start line already went to the scratch line, so it is fetched from there.
				if (curPos == startPos) curPos = tmpPos;

				itOgrOld = itOrg;
				itOrg = curPos - range.Top;
				moveTo = del;
			}
		}

		private static void MoveLine(ExcelFile xls, TXlsCellRange range, bool byRows, int fromPos, int toPos, bool moveFlag)
		{
			if (byRows) xls.MoveRange(new TXlsCellRange(fromPos, range.Left, fromPos, range.Right), toPos, range.Left, TFlxInsertMode.NoneDown, moveFlag);
			else xls.MoveRange(new TXlsCellRange(range.Left, fromPos, range.Right, fromPos), range.Left, toPos, TFlxInsertMode.NoneDown, moveFlag);
		}
	}
}
