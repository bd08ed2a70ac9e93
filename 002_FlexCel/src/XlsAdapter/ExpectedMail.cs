/*
 * Drives a cell search over a range of an ExcelFile, handing each visited cell to a TCellSearcher.
 * EqualityEnum works out the bounds and the cell after StartCell, then scans column by column when
 * Forward is true and row by row otherwise. A scan ends as soon as the searcher's ClearOrderBy
 * returns true; if the end is reached instead, ReadEntry is called on the searcher.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal static class ExpectedMail
	{
		public static void EqualityEnum(ExcelFile xls, TXlsCellRange Range, TCellAddress StartCell, bool Forward, TCellSearcher Searcher)
		{
			int StartRow = 1;
			int EndRow = 0;
			int StartCol = 1;
			int EndCol = 0;
			// Without a range the whole sheet is searched: rows 1 to RowCount and columns 1 to
			// ColCountOnlyData.
			if (Range != null)
			{
				StartRow = Range.Top;
				EndRow = Range.Bottom;
				StartCol = Range.Left;
				EndCol = Range.Right;
			}
			else
			{
				EndRow = xls.RowCount;
				EndCol = xls.ColCountOnlyData;
			}

			int WrappedStartCol = StartCol;
			int WrappedStartRow = StartRow;
			// The scan resumes one cell past StartCell in the scan direction, wrapping to the next
			// column or row at the end. Example: Forward, StartCell at row 5 col 3 and EndRow 5
			// gives row 6 > 5, so the scan starts at StartRow in column 4.
			if (StartCell != null)
			{
				WrappedStartRow = StartCell.Row;
				if (Forward) WrappedStartRow++;

				WrappedStartCol = StartCell.Col;
				if (!Forward) WrappedStartCol++;

				if (Forward && WrappedStartRow > EndRow) 
				{
					WrappedStartRow = StartRow;
					WrappedStartCol++;
				}

				if (!Forward && WrappedStartCol > EndCol) 
				{
					WrappedStartCol = StartCol;
					WrappedStartRow++;
				}
			}

			if (Forward)
				SearchByColumns(xls, WrappedStartRow, StartRow, EndRow, WrappedStartCol, EndCol, Searcher);
			else
				SearchByRows(xls, WrappedStartRow, EndRow, WrappedStartCol, StartCol, EndCol, Searcher);

		}

		private static void SearchByColumns(ExcelFile xls, int WrappedStartRow, int StartRow, int EndRow, int StartCol, int EndCol, TCellSearcher Searcher)
		{
			// Rows past the sheet's RowCount are not read, even if the range goes further.
			int endRow = Math.Min(xls.RowCount, EndRow);
			int MaxCol = 0;
			for (int c = StartCol; c <= EndCol; c++)
			{
				int StartR;
				if (c == StartCol) StartR = WrappedStartRow;
				else StartR = StartRow;

				// MaxCol is the rightmost used column seen in the rows of the first two columns
				// scanned; once a later column passes it no row holds data there, so the scan
				// stops.
				if (c > StartCol + 1 && c > MaxCol) break; //Nothing to the right.
				for (int r = StartR; r <= endRow; r++)
				{
					if (c <= StartCol + 1)
					{
						int col = xls.ColFromIndex(r, xls.ColCountInRow(r));
						if (col > MaxCol) MaxCol = col;
					}

					object cellValue = xls.GetCellValue(r, c);
					if (Searcher.ClearOrderBy(xls, cellValue, r, c)) return;
				}
			}
			Searcher.ReadEntry();
		}

		private static void SearchByRows(ExcelFile xls, int WrappedStartRow, int EndRow, int WrappedStartCol, int StartCol, int EndCol, TCellSearcher Searcher)
		{
			
			int EndRowVal = Math.Min(xls.RowCount, EndRow);

			// Walks only the cells each row stores, by index, instead of every column; cells left
			// of StartCol are skipped and the row ends past EndCol.
			for (int r = WrappedStartRow; r <= EndRowVal; r++)
			{
				int StartIndex;
				// On the first row the scan begins at the wrapped column, so the cells up to
				// StartCell are not visited again.
				if (r == WrappedStartRow)
					StartIndex = xls.ColToIndex(WrappedStartRow, WrappedStartCol);
				else
					StartIndex = xls.ColToIndex(r, StartCol);

				int cols = xls.ColCountInRow(r);
				while (StartIndex <= cols)
				{
					int idx = -1;
					int col = xls.ColFromIndex(r, StartIndex);
					if (col < StartCol)
					{
						StartIndex++;
						continue; 
					}
					if (col > EndCol) break;

					// The searcher is given the real column from ColFromIndex, not the storage
					// index.
					object cellValue = xls.GetCellValueIndexed(r, StartIndex, ref idx);
					if (Searcher.ClearOrderBy(xls, cellValue, r, col)) return;
					StartIndex++;
				}
			}
			Searcher.ReadEntry();
		}
	}
}
