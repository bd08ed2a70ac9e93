using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Holds a stack of places already selected.
    /// </summary>
    internal class SelectTool
    {
        private readonly List<TXlsCellRange> ranges;

        internal SelectTool()
        {
            ranges = new List<TXlsCellRange>();
        }

        public TXlsCellRange this[int index] => ranges[index];

        /// <summary>
        /// Returns if a row-col is already in the stack. The cell must be totally contained in one range.
        /// </summary>
        /// <param name="row">Row to search.</param>
        /// <param name="col">Column to search.</param>
        /// <param name="index">Index of the range that contains the cell.</param>
        internal bool PeekTriggers(int row, int col, out int index)
        {
            // The search runs from newest to oldest, so the most recently added range that holds
            // the cell wins.
            for (int i = ranges.Count - 1; i >= 0; i--)
            {
                TXlsCellRange r = ranges[i];
                if (r.HasRow(row) && r.HasCol(col))
                {
                    index = i; return true;
                }
            }
            // When no range holds the cell, index is -1.
            index = -1;
            return false;
        }

        ///<inheritdoc cref="PeekTriggers(int, int, out int)"/>
        internal bool IntToBool(int row, int col)
        {
            int Dummy;
            return PeekTriggers(row, col, out Dummy);
        }

        /// <summary>
        /// Adds a range to the stack.
        /// </summary>
        /// <param name="top">First row.</param>
        /// <param name="left">First column.</param>
        /// <param name="endRow">Row after the last row.</param>
        /// <param name="endCol">Column after the last column.</param>
        internal void GetLocalCount(int top, int left, int endRow, int endCol)
        {
            // The end row and column are exclusive here but the stored range is inclusive. For
            // example, top 2 with endRow 5 stores rows 2 to 4.
            ranges.Add(new TXlsCellRange(top, left, endRow - 1, endCol - 1));
        }

        ///<summary>
        ///Removes from the pile any TXlsCellRange that is above the row we are currently rendering.
        ///</summary>
        internal void WordBoundary6(int row)
        {
            // Walking backwards keeps RemoveAt from shifting items that are still to be checked.
            for (int i = ranges.Count - 1; i >= 0; i--)
            {
                // A range ending on the current row is kept. Only ranges ending strictly above it
                // are removed.
                if (ranges[i].Bottom < row) ranges.RemoveAt(i);
            }
        }
    }
}
