/*
 * Sorts a block of cells by rows or by columns. Each line of the range gets an ImageActions key
 * holding its position and its key cell values, and the list of keys is passed to
 * MvxSetup.AlertAll. ApplyOrder then reads each entry's Hscale as the original position of the
 * line that must end up in that slot. Lines already in place are skipped, and the rest are moved
 * in cycles through one temporary empty line inserted just past the range and deleted afterwards.
 */
using System;

namespace FlexCel.Core
{
	internal static class NancyHandler
	{
		private const int MaxSortKeys = 8;

		internal static void TcpProxyTest(ExcelFile xls, TXlsCellRange range, bool horizontal, int[] fields, TSortOrder[] directions, System.Collections.IComparer comparer, bool AllowOverlap)
		{
			xls.Recalc(false);
            BazView res = new BazView();

			// When horizontal is true, rows are reordered and keyed by cells in the same row;
			// otherwise columns are reordered.
			if (horizontal) LoadRowKeys(res, xls, range, fields, directions, comparer);
			else LoadColumnKeys(res, xls, range, fields, directions, comparer);

			MvxSetup.AlertAll<ImageActions>(res);

            ApplyOrder(res, xls, range, horizontal, AllowOverlap);
		}

		private static void LoadRowKeys(BazView res, ExcelFile xls, TXlsCellRange range, int[] fields, TSortOrder[] directions, System.Collections.IComparer comparer)
		{
			// Entries in fields are absolute sheet positions passed straight to GetCellValue,
			// while default keys are counted from range.Left.
			for (int row =range.Top; row <= range.Bottom; row++)
			{
                object[] os;
				if (fields == null) 
				{
					int nc = range.ColCount;
					if (nc > MaxSortKeys) nc = MaxSortKeys;
					os = new object[nc];
					for (int col = 0; col < os.Length; col++)
					{
						os[col] = xls.GetCellValue(row, range.Left + col);
					}
				}
				else
				{
					os = new object[fields.Length];
					for (int col = 0; col < fields.Length; col++)
					{
						os[col] = xls.GetCellValue(row, fields[col]);
					}
				}
				res.Add(new ImageActions(row, os, directions, comparer, xls.OptionsDates1904));
			}
		}

		private static void LoadColumnKeys(BazView res, ExcelFile xls, TXlsCellRange range, int[] fields, TSortOrder[] directions, System.Collections.IComparer comparer)
		{
			for (int col = range.Left; col <= range.Right; col++)
			{
				object[] os;
				if (fields == null) 
				{
					int nr = range.RowCount;
					if (nr > MaxSortKeys) nr = MaxSortKeys;
					os = new object[nr];
					for (int row = 0; row < os.Length; row++)
					{
						os[row] = xls.GetCellValue(range.Top + row, col);
					}
				}
				else
				{
					os = new object[fields.Length];
					for (int row = 0; row < fields.Length; row++)
					{
						os[row] = xls.GetCellValue(fields[row], col);
					}
				}
				res.Add(new ImageActions(col, os, directions, comparer, xls.OptionsDates1904));
			}		
		}

		private static void ApplyOrder(BazView list, ExcelFile xls, TXlsCellRange range, bool horizontal, bool AllowOverlap)
		{
			// After transposing, Top..Bottom span the lines being reordered and Left..Right their
			// cells in either direction, so the code below serves both cases.
			if (!horizontal) range = range.Transpose();

			int cel = range.Top;
			cel = SkipInPlace(list, range, cel);

			if (cel <= range.Bottom)
			{
				// The extra empty line gives each cycle a free place to park the first line it
				// displaces.
				int shadowPos = range.Bottom + 1;

				if (horizontal) xls.InsertAndCopyRange(new TXlsCellRange(shadowPos, range.Left, shadowPos, range.Right), shadowPos, range.Left, 1, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.None);
                else xls.InsertAndCopyRange(new TXlsCellRange(range.Left, shadowPos, range.Right, shadowPos), range.Left, shadowPos, 1, TFlxInsertMode.ShiftRangeRight, TRangeCopyMode.None);

				do
				{
                    MoveCycle(list, xls, range, horizontal, cel, shadowPos, AllowOverlap);
                    int oldCel = cel;
					cel = SkipInPlace(list, range, cel);
					// A cycle that leaves the first out-of-place slot unchanged would make this
					// loop endless, so that case raises an internal error.
					if (oldCel == cel) FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
                while (cel < range.Bottom);

				if (horizontal) xls.DeleteRange(new TXlsCellRange(shadowPos, range.Left, shadowPos, range.Right), TFlxInsertMode.ShiftRangeDown);
                else xls.DeleteRange(new TXlsCellRange(range.Left, shadowPos, range.Right, shadowPos), TFlxInsertMode.ShiftRangeRight);
			}
		}

		/// <summary>
		/// Returns the first slot from i whose entry's Hscale differs from the slot itself, or
		/// range.Bottom + 1 when every remaining line is in place.
		/// </summary>
		private static int SkipInPlace(BazView list, TXlsCellRange range, int i)
		{
			for (; i <= range.Bottom; i++)
			{
				if (list[i - range.Top].Hscale != i) break;
			}
			return i;
		}

        private static void MoveCycle(BazView list, ExcelFile xls, TXlsCellRange range, bool horizontal, int pos, int shadowPos, bool AllowOverlap)
        {
            int obji = pos - range.Top;
            int previ = -1;

            int toInsert = shadowPos;
            int lastPos = pos;

            do
            {
                if (lastPos == toInsert) FlxMessages.ThrowException(FlxErr.ErrInternal); //avoid infinite loop.

                MoveLine(xls, range, horizontal, lastPos, toInsert, AllowOverlap);

                if (previ >= 0) list[previ].Hscale = toInsert;

                int oldlast = lastPos;
                // Once the shadow line has been moved back, obji is the shadow's offset, which
                // equals list.Count, so the cycle ends.
                if (obji == list.Count) break;
                lastPos = list[obji].Hscale;
                if (lastPos == pos) lastPos = shadowPos;
                previ = obji;
                obji = lastPos - range.Top;
                toInsert = oldlast;
            }
            while (true);
        }

		private static void MoveLine(ExcelFile xls, TXlsCellRange range, bool horizontal, int from, int to, bool AllowOverlap)
		{
			if (horizontal) xls.MoveRange(new TXlsCellRange(from, range.Left, from, range.Right), to, range.Left, TFlxInsertMode.NoneDown, AllowOverlap);
			else 	xls.MoveRange(new TXlsCellRange(range.Left, from, range.Right, from), range.Left, to, TFlxInsertMode.NoneDown, AllowOverlap);
		}
	}


	internal class BazView: System.Collections.Generic.List<ImageActions>
	{
	}
}
