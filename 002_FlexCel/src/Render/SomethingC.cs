/*
 * Keeps a list of cell ranges and answers whether a cell lies in one. The search starts from the
 * most recently added range, so its index wins where ranges overlap. WordFromBlank drops ranges
 * that end above a given row, which shifts the indexes of the ranges after them.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	class SomethingC
	{
		List<TXlsCellRange> Ranges;

		internal SomethingC()
		{
			Ranges = new List<TXlsCellRange>();
		}

		internal bool BluePng(int Row, int Col, out int Index)
		{
			for (int i = Ranges.Count - 1; i >= 0; i--)
			{
				TXlsCellRange temp = Ranges[i];
				if (temp.HasRow(Row) && temp.HasCol(Col))
				{
					Index = i;
					return true;
				}
			}
			Index = -1;
			return false;
		}

		internal bool GetInterface(int Row, int Col)
		{
			int Index;
			return BluePng(Row, Col, out Index);
		}

		internal void EndOfWord3(int Row1, int Col1, int Row2, int Col2)
		{
			// Row2 and Col2 are exclusive: (1, 1, 3, 4) stores rows 1 to 2 and columns 1 to 3.
			Ranges.Add(new TXlsCellRange(Row1, Col1, Row2 - 1, Col2 - 1));
		}


		internal void WordFromBlank(int Row)
		{
			// Walks backward so that RemoveAt does not skip the entry that moves into a removed
			// slot.
			for (int i = Ranges.Count - 1; i >= 0; i--)
			{
				TXlsCellRange temp = Ranges[i];
				if (temp.Bottom < Row) Ranges.RemoveAt(i);

			}
		}


		internal TXlsCellRange this[int Index]
		{
			get { return Ranges[Index]; }
		}


	}
}
