/*
 * Keeps a list of cell ranges that can be added, searched by cell so that the most recently added
 * match wins, and dropped once their last row lies before a given row.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class FakePolicy2
	{
		private readonly List<TXlsCellRange> FontStore;

		internal FakePolicy2()
		{
			FontStore=new List<TXlsCellRange>();
		}

		internal bool Find(int row, int col, out int ret)
		{
			// Scanning from the end returns the index of the last-added range that covers the
			// cell, and ret is -1 when no range does.
			for (int i = FontStore.Count - 1; i >= 0; i--)
			{
				TXlsCellRange range = FontStore[i];
				if (range.HasRow(row) && range.HasCol(col))
				{
					ret = i;
					return true;
				}

			}
			ret = -1;
			return false;
		}

		internal bool Contains(int row, int col)
		{
			int i;
			return Find(row, col, out i);
		}

		internal void Add(int top, int left, int bottom, int right)
		{
			// Bottom and right are taken as exclusive, so Add(1, 1, 3, 3) stores rows 1-2 and
			// columns 1-2.
			FontStore.Add(new TXlsCellRange(top, left, bottom - 1, right - 1));
		}

	    internal void RemoveAbove(int row)
		{
			for (int i = FontStore.Count - 1; i >= 0; i--)
			{
				if (FontStore[i].Bottom < row)
					FontStore.RemoveAt(i);
			}

		}

	    internal TXlsCellRange this[int i]
		{
			get
			{
				return FontStore[i];
			}
		}
	}
}
