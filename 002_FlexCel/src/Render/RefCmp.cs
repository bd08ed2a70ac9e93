/*
 * Caps a range's last row or column just below a limit, then counts the range's rows or columns up
 * to that cap.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    // Counts rows and columns of a range that lie before a given position.
    internal class RefCmp
    {
        internal int FirstRow;
        internal int LastRow;
        internal int FirstCol;
        internal int LastCol;

        internal RefCmp(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            this.FirstRow = firstRow;
            this.LastRow = lastRow;
            this.FirstCol = firstCol;
            this.LastCol = lastCol;
        }

        /// <summary>
        /// The limit is exclusive, so maxPrint - 1 is the highest index kept.
        /// </summary>
        internal int MaxIndex(int maxPrint)
        {
            return Math.Min(LastRow, maxPrint - 1);
        }

        internal int MaxCol(int maxPrintCol)
        {
            return Math.Min(LastCol, maxPrintCol - 1);
        }

        internal int RefDistance(int Ref)
        {
            // With FirstRow 3, LastRow 10 and Ref 6 the cap is 5, giving 3; with Ref 3 the cap 2
            // falls before FirstRow, giving 0.
            int nextIndex = MaxIndex(Ref);
            if (nextIndex >= FirstRow) return nextIndex - FirstRow + 1;
            return 0;
        }

        internal int ColDistance(int col)
        {
            int c = MaxCol(col);
            if (c >= FirstCol) return c - FirstCol + 1;
            return 0;
        }
    }
}
