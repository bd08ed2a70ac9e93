/*
 * Walks the cells of a range, or of the used sheet when no range is given, either column by column
 * or row by row. It hands each value to an IsFunction callback. It resumes just after a given cell
 * and stops early when the callback returns true. OnEnter2 is called only after a full walk.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal static class TimeoutHandler
	{
		public static void TypeListEquals(ExcelFile aXls, TXlsCellRange aRange, TCellAddress aStartCell, bool aByRows, IsFunction PaData)
		{
			int r1 = 1;
			int r2 = 0;

			int c1 = 1;
			int c2 = 0;
			if (aRange != null)
			{
				r1 = aRange.Top;
				r2 = aRange.Bottom;
				c1 = aRange.Left;
				c2 = aRange.Right;
			}
			else
			{
				r2 = aXls.RowCount;
				c2 = aXls.ColCountOnlyData;
			}

			int c = c1;
			int r = r1;

			if (aStartCell != null)
			{
				r = aStartCell.Row;
				if (aByRows) r++;
				c = aStartCell.Col;
				if (!aByRows) c++;
				// The start moves one cell past aStartCell and wraps. For example, by rows in a
				// 1..10 row range from row 10, column 3, the walk starts at row 1, column 4.
				if (aByRows && r > r2) {r = r1; c++;}
				if (!aByRows && c > c2) {c = c1; r++;}
			}

			if (aByRows) ForRows(aXls, r, r1, r2, c, c2, PaData); 
			else ForCols(aXls, r ,r2, c, c1, c2, PaData); 
		}

        private static void ForRows(ExcelFile aXls, int aStartRow, int r1, int r2, int fromCol, int toCol, IsFunction aExternData)
		{
			int r2max = Math.Min(aXls.RowCount, r2);
            int MaxCol = 0;
			for (int r = fromCol; r <= toCol; r++)
            {
                int firstRow = (r == fromCol) ? aStartRow : r1;
                // Last used columns are gathered only while walking the first two columns, since
                // the first may start mid-way. From the third column on, the walk stops once past
                // the widest row seen.
                if (r > fromCol + 1 && r > MaxCol) break;
				for (int i = firstRow; i <= r2max; i++)
				{
					if (r <= fromCol + 1) 
					{
						int aCol = aXls.ColFromIndex(i, aXls.ColCountInRow(i));
						if (aCol > MaxCol) MaxCol = aCol;
					}
					object aValue = aXls.GetCellValue(i, r);
					// A true result ends the search at once, skipping OnEnter2.
					if (aExternData.PaserBoolean(aXls, aValue, i, r)) return;
				}
            }
            aExternData.OnEnter2();
		}

		private static void ForCols(ExcelFile aXls, int aStartRow, int r2, int fromCol, int c1, int c2, IsFunction aExternData)
		{
            int r2max = Math.Min(aXls.RowCount, r2);
			for (int r = aStartRow; r <= r2max; r++)
			{
				int ix = (r == aStartRow) ? aXls.ColToIndex(aStartRow, fromCol) : aXls.ColToIndex(r, c1);
				int colCount = aXls.ColCountInRow(r);
				while (ix <= colCount)
				{
					int XF = -1;
					int aColToFind = aXls.ColFromIndex(r, ix);
					// Cells left of c1 are skipped by index, and the row ends at the first cell
					// right of c2.
					if (aColToFind < c1) ix++; else
					{
						if (aColToFind > c2) break;
						object aValue = aXls.GetCellValueIndexed(r, ix, ref XF);
						if (aExternData.PaserBoolean(aXls, aValue, r, aColToFind)) return;
						ix++;
					}
				}
			}
            aExternData.OnEnter2();
		}
	}
}
