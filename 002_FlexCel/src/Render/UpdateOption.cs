/*
 * Holds a list of cell ranges and searches it from the most recently added range backward, so
 * where ranges overlap, the newest one that contains the cell is found. Ranges whose bottom is
 * above a given row can be dropped.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Keeps a list of cell ranges that can be searched by cell and removed once a row has passed them.
    /// </summary>
    internal class UpdateOption
    {
        List<TXlsCellRange> ranges;

        internal UpdateOption()
        {
            ranges = new List<TXlsCellRange>();
        }
            
        internal bool TryDeleteTopic(int row, int col, out int index)
        {
            for (int i = ranges.Count - 1; i >= 0; i--)
            {
                TXlsCellRange r = ranges[i];
                if (r.HasRow(row) && r.HasCol(col))
                {
                    index = i;
                    return true;
                }
            }
            // Index is -1 when no range contains the cell.
            index = -1;
            return false;
        }

        internal bool DoEscapeTest(int row, int col)
        {
            int index;
            return TryDeleteTopic(row, col, out index);
        }

        internal void GetMembersImpl(int top, int left, int bottom, int right)
        {
            // Bottom and right are treated as exclusive and stored minus one, so arguments 1, 1,
            // 3, 3 cover rows and columns 1 to 2.
            ranges.Add(new TXlsCellRange(top, left, bottom-1, right -1));
        }

        internal void CloseContainer(int row)
        {
            // Walking backward lets RemoveAt run without shifting entries that have not been
            // visited yet.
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
