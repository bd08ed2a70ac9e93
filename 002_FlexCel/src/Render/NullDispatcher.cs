/*
 * Tracks cell ranges added during rendering and tells whether a cell lies in one; GetVisualLine
 * drops ranges ending above a row.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class NullDispatcher
	{
		private readonly List<TXlsCellRange> ranges;

		internal NullDispatcher()
		{
			ranges = new List<TXlsCellRange>();
		}

		internal bool CreateTagger(int row, int col, out int ix)
		{
			// Newest first, so with overlapping ranges the latest index wins.
			for (int i = ranges.Count - 1; i >= 0; i--)
			{
				TXlsCellRange range = ranges[i];
				if (range.HasRow(row) && range.HasCol(col))
				{
					ix = i;
					return true;
				}
			}
			ix = -1;
			return false;
		}

        internal bool WriteTableHeap(int row, int col)
		{
			int test;
			return CreateTagger(row, col, out test);
		}

		internal void MakeDelete(int row, int col, int endRow, int endCol)
		{
			// endRow and endCol are one past the range and are stored minus one.
			ranges.Add(new TXlsCellRange(row, col, endRow - 1, endCol - 1));
		}

		internal void GetVisualLine(int row)
		{
			// Walks backwards so RemoveAt skips nothing; indexes from CreateTagger may shift
			// afterwards.
			for (int i = ranges.Count - 1; i >= 0; i--)
			{
				if (ranges[i].Bottom < row) ranges.RemoveAt(i);
			}
		}

		internal TXlsCellRange this[int index]
		{
			get
			{
				return ranges[index];
			}
		}
	}
}
