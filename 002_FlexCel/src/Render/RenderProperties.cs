/*
 * Orders cell ranges by their top-left corner, either row by row or column by column, and pairs a
 * cell range with a UI rectangle.
 */
using FlexCel.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Pdf;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
    internal class TCellRangeComparer : IComparer<TXlsCellRange>
    {
        readonly bool ColumnsFirst;

        public TCellRangeComparer(bool aColumnsFirst)
        {
            ColumnsFirst = aColumnsFirst;
        }

        /// <summary>
        /// With ColumnsFirst, a range at Top 2, Left 3 sorts before one at Top 1, Left 5. Without
        /// it, Top decides first and Left only breaks ties.
        /// </summary>
        public int Compare(TXlsCellRange x, TXlsCellRange y)
        {
            int res;
            if (ColumnsFirst)
            {
                res = x.Left.CompareTo(y.Left);
                if (res != 0) return res;
            }
            res = x.Top.CompareTo(y.Top);
            if (res != 0) return res;
            return x.Left.CompareTo(y.Left);
        }
    }

    internal class TRangeRectangle
    {
        internal TUIRectangle Rect;
        internal TXlsCellRange Range;

        public TRangeRectangle(TXlsCellRange aRange, TUIRectangle aRect)
        {
            Rect = aRect;
            Range = aRange;
        }

    }
}
