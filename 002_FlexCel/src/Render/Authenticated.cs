/*
 * Keeps a list of cell ranges and reports whether a row and column fall inside one of them, giving
 * the index of the most recently added match. Ranges are stored with inclusive bounds. OpenRead
 * drops ranges that end above a given row, so a caller moving down the rows can discard ranges it
 * has finished with.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class Authenticated
	{
        private List<TXlsCellRange> Ranges;
        internal Authenticated()
        {
            Ranges = new List<TXlsCellRange>(); 
        }
        internal bool GetDocumentId(int row, int col, out int index)
		{
            // Scans from the end, so when ranges overlap the one added last is the one reported.
            for (int i = Ranges.Count - 1; i >= 0; i--)
			{
                TXlsCellRange r = Ranges[i];
				if (r.HasRow(row) && r.HasCol(col))
				{
                    index = i;
					return true;
				}
			}

            index = -1;
			return false;
		}


        internal bool KeywordCompare(int row, int col)
		{
			int index;
            return GetDocumentId(row, col, out index);
		}

		internal void AddEdgeToSEL(int r1, int c1, int r2, int c2)
		{
            // r2 and c2 are exclusive ends turned into inclusive ones, e.g. (1, 1, 3, 3) stores
            // rows 1–2 and columns 1–2.
            Ranges.Add(new TXlsCellRange(r1, c1, r2 - 1, c2 - 1));
		}

        internal void OpenRead(int row)
        {
            // Walks backward so that RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i = Ranges.Count - 1; i >= 0; i--)
            {
                TXlsCellRange r = Ranges[i];
                if (r.Bottom < row) Ranges.RemoveAt(i); 
            }
        }

        internal TXlsCellRange this[int i]
        {
            get
            {
                return Ranges[i];
            }
        }

	}
}
