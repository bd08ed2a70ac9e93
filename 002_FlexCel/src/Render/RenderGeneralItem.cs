/*
 * Helper types for rendering: an inclusive row/column range whose end can be clamped to a sheet's
 * size, a comparer that orders cell ranges by top then left (or left first), and a pairing of a
 * cell range with its rectangle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class TRowColRange
    {
        internal int FirstRow;
        internal int LastRow;
        internal int FirstCol;

        internal int LastCol;

        internal TRowColRange(int aFirstRow, int aLastRow, int aFirstCol, int aLastCol)
        {
            FirstRow = aFirstRow;
            LastRow = aLastRow;
            FirstCol = aFirstCol;
            LastCol = aLastCol;
        }

        /// <summary>
        /// Indices are zero-based, so rowCount - 1 is the last valid row; LastRow 50 with rowCount
        /// 10 gives 9.
        /// </summary>
        internal int ClampedLastRow(int rowCount)
        {
            return Math.Min(LastRow, rowCount - 1);
        }

        internal int ClampedLastCol(int colCount)
        {
            return Math.Min(LastCol, colCount - 1);
        }

        /// <summary>
        /// Inclusive count after clamping: FirstRow 3, LastRow 50, rowCount 10 gives 9 - 3 + 1 = 7;
        /// a range starting past the clamp gives 0.
        /// </summary>
        internal int RowCount(int rowCount)
        {
            int rc = ClampedLastRow(rowCount);
            if (rc >= FirstRow) return rc - FirstRow + 1;
            return 0;
        }

        internal int ColCount(int colCount)
        {
            int rc = ClampedLastCol(colCount);
            if (rc >= FirstCol) return rc - FirstCol + 1;
            return 0;
        }
    }

    internal class TCellRangeComparer : IComparer<TXlsCellRange>
    {
        private readonly bool ColumnsFirst;
        public TCellRangeComparer(bool aColumnsFirst)
        {
            ColumnsFirst = aColumnsFirst;
        }

        #region IComparer<TXlsCellRange> Members

        /// <summary>
        /// ColumnsFirst sorts by Left then Top; otherwise by Top then Left. Size is ignored, so
        /// ranges sharing Top and Left compare equal.
        /// </summary>
        public int Compare(TXlsCellRange x, TXlsCellRange y)
        {
            int rc;
            if (this.ColumnsFirst)
            {
                rc = x.Left.CompareTo(y.Left);
                if (rc != 0) return rc;
            }

            rc = x.Top.CompareTo(y.Top);
            if (rc != 0) return rc;

            return x.Left.CompareTo(y.Left);
        }

        #endregion
    }




    internal class TRangeRect
    {
        internal TUIRectangle Rect;
        internal TXlsCellRange Range;

        public TRangeRect(TXlsCellRange aRange, TUIRectangle aRect)
        {
            Rect = aRect;
            Range = aRange;
        }
    }
}
