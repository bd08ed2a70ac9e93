/*
 * Keeps a list of cell ranges and reports whether a cell lies in any of them, along with the index
 * of the latest such range. Ranges whose bottom row is above a given row can be dropped.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class UnionEnitity
    {
        #region Fields & Properties

        private readonly List<TXlsCellRange> ranges;
        #endregion

        internal UnionEnitity()
        {
            ranges = new List<TXlsCellRange>();
        }

        internal bool IsNullOrBlank(int row, int col, out int index)
        {
            // Scanning from the end makes the most recently added range win when ranges overlap.
            for (int i = ranges.Count - 1; i >= 0; i--)
            {
                TXlsCellRange range = ranges[i];
                if (range.HasRow(row) && range.HasCol(col))
                {
                    index = i;
                    return true;
                }

            }
            // index is -1 when no range contains the cell.
            index = -1;
            return false;
        }

        internal bool UrlEscape(int row, int col)
        {
            int dummy;
            return IsNullOrBlank(row, col, out dummy);
        }

        internal void ForModel(int top, int left, int bottom, int right)
        {
            // bottom and right are exclusive and are stored as inclusive bounds: ForModel(1, 1, 3,
            // 3) stores rows 1 to 2 and columns 1 to 2.
            ranges.Add(new TXlsCellRange(top, left, bottom - 1, right - 1));
        }

        internal void Unless(int activeRow)
        {
            // The loop runs backward so that RemoveAt does not shift items that have not been
            // checked yet.
            for (int i = ranges.Count - 1; i >= 0; i--)
            {
                if (ranges[i].Bottom < activeRow)
                    ranges.RemoveAt(i);
            }
        }

        /// <summary>
        /// Intended for the index returned by IsNullOrBlank; a value of -1 or any other index out
        /// of range throws.
        /// </summary>
        internal TXlsCellRange this[int index]
        {
            get { return ranges[index]; }
        }
    }
}
