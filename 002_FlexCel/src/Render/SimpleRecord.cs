/*
 * Keeps a list of cell ranges and answers which range, if any, contains a given cell.
 * DeleteTemplate adds ranges and TypesMatching drops those whose Bottom is above a given row, so
 * the list can be pruned as rows advance.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class SimpleRecord
	{
		private readonly List<TXlsCellRange> Walkthrough;

		internal SimpleRecord()
		{
			Walkthrough = new List<TXlsCellRange>();
		}

		internal bool StartTotal(int aRow, int aCol, out int LastPosition)
		{
			// The search runs from newest to oldest, so when ranges overlap, the most recently
			// added one is reported.
			for (int i = Walkthrough.Count - 1; i >= 0; i--)
			{
				TXlsCellRange r = Walkthrough[i];
				if (r.HasRow(aRow) && r.HasCol(aCol))
				{
					LastPosition = i;
					return true;
				}
			}

			LastPosition = -1;
			return false;
		}

		internal bool TestMaxValue(int aRow, int aCol)
		{
			int Dummy;
			return StartTotal(aRow, aCol, out Dummy);
		}

		internal void DeleteTemplate(int aLeft, int aRight, int aTop, int aBottom)
		{
			// The arguments are passed in the same order, with aTop and aBottom each reduced by
			// one. For example, DeleteTemplate(1, 3, 5, 7) passes 1, 3, 4, 6.
			Walkthrough.Add(new TXlsCellRange(aLeft, aRight, aTop - 1, aBottom - 1));
		}

		internal void TypesMatching(int aRow)
		{
			for (int i = Walkthrough.Count - 1; i >= 0; i--)
			{
				TXlsCellRange r = Walkthrough[i];
				// Iterating backwards keeps the remaining indices valid while items are removed.
				if (r.Bottom < aRow) Walkthrough.RemoveAt(i);
			}
		}

		internal TXlsCellRange this[int Index]
		{
			get { return Walkthrough[Index]; }
		}
	}
}
