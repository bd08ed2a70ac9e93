/*
 * Keeps a list of cell ranges and reports whether a cell lies in any of them. The search runs
 * newest-first, so the most recently added matching range decides the returned index. Ranges can
 * be dropped once processing moves below their bottom row.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class CV_cookietype
	{
        readonly List<TXlsCellRange> Ranges;
		
        internal CV_cookietype()
		{
			Ranges = new List<TXlsCellRange>();
		}
		
        internal bool ErrorFormat(int Row, int Col, out int Index)
		{
			// Scanning backwards means a later range wins when ranges overlap.
			for (int i = Ranges.Count - 1; i >= 0; i--)
			{
				TXlsCellRange ff = Ranges[i];

				if (ff.HasRow(Row) && ff.HasCol(Col))
				{
					Index = i;
					return true;
				}
			}

			Index = -1;
			return false;
		}

        internal bool GetTabArea(int Row, int Col)
		{
			int dummy;
			return ErrorFormat(Row, Col, out dummy);
		}

        internal void OpenText(int Row1, int Col1, int Row2, int Col2)
		{
			// Row2 and Col2 are exclusive. For example, (1,1,3,3) stores rows 1-2 and columns 1-2.
			Ranges.Add(new TXlsCellRange(Row1, Col1, Row2 - 1, Col2 - 1));
		}

        internal void ErrorMessage3(int Row)
		{
			// Iterating backwards keeps the remaining indexes valid after RemoveAt.
			for (int i = Ranges.Count - 1; i >= 0; i--)
			{
				if (Ranges[i].Bottom < Row) Ranges.RemoveAt(i);
			}
		}
		
        internal TXlsCellRange this[int Index] { get { return Ranges[Index]; } }
	}
}
