/*
 * Builds a coarse grid of buckets over a cell range and files each printable, visible shape under
 * every bucket its anchor touches, so that the shapes overlapping a rectangle can be found without
 * scanning them all. The constructor sizes the grid, IsValueType must run next to fill it from the
 * workbook, and TestPoint2D then answers each query. IsValueType stamps each shape's properties
 * with its object index in TextArea, and the shared comparer uses that value to order the results.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class DtoBase
    {
        #region Private Fields
        private readonly int rowBlock;
        private readonly int colBlock;

        private readonly int firstRow;
        private readonly int firstCol;
        private readonly NullSimpleType[,] cells;
        #endregion

        internal DtoBase(int rowHeight, int colWidth, TXlsCellRange range)
        {
            // Block sizes of zero or less are clamped to 1, so every later division is safe.
            rowBlock = rowHeight > 1 ? rowHeight : 1;
            colBlock = colWidth > 1 ? colWidth : 1;
            // The bucket count per axis is the range size divided by the block size, rounded up;
            // for 25 rows with a row block of 10, (25-1)/10+1 gives 3 buckets.
            cells = new NullSimpleType[(range.RowCount - 1) / rowBlock + 1, (range.ColCount - 1) / colBlock + 1];
            firstRow = range.Top;
            firstCol = range.Left;
        }

        internal void IsValueType(ExcelFile xls)
        {
            int oc = xls.ObjectCount;
            // Object indices are 1-based, so the loop runs from ObjectCount down to 1.
            for (int i = oc; i >= 1 ; i--)
            {
                TShapeProperties sp = xls.GetObjectProperties(i, true);

                if (!sp.Print || !sp.Visible) continue;
                // Comments are indexed only when the workbook prints them as displayed.
                if (sp.ObjectType == TObjectType.Comment && xls.PrintComments != TPrintComments.AsDisplayed) continue;

                TClientAnchor anchor = sp.NestedAnchor;
                if (anchor == null) continue;

                // Anchors that reach beyond the range are clamped to the grid edges; an anchor
                // lying wholly above or below the range ends with sr greater than er, so the loops
                // below run zero times.
                var sr = (anchor.Row1 - firstRow) / rowBlock;
                if (sr < 0) sr = 0;
                var er = (anchor.Row2 - firstRow) / rowBlock;
                if (er >= cells.GetLength(0)) er = cells.GetLength(0) - 1;
                var sc = (anchor.Col1 - firstCol) / colBlock;
                if (sc < 0) sc = 0;
                var ec = (anchor.Col2 - firstCol) / colBlock;
                if (ec >= cells.GetLength(1)) ec = cells.GetLength(1) - 1;

                for (int r = sr; r <= er; r++)
                    for (int c = sc; c <= ec; c++)
                    {
                        // TextArea carries the object index i so that the comparer can order
                        // shapes in the query result.
                        sp.TextArea = i;
                        if (cells[r, c] == null) cells[r, c] = new NullSimpleType();

                        cells[r, c].GetOrCreate(sp);
                    }
            }
        }

        internal NullSimpleType TestPoint2D(int top, int left, int bottom, int right)
        {
            int sr = (top - firstRow) / rowBlock;
            if (sr < 0) sr = 0;
            int er = (bottom - firstRow) / rowBlock;
            if (er >= cells.GetLength(0)) er = cells.GetLength(0) - 1;
            int sc = (left - firstCol) / colBlock;
            if (sc < 0) sc = 0;
            int ec = (right - firstCol) / colBlock;
            if (ec >= cells.GetLength(1)) ec = cells.GetLength(1) - 1;

            NullSimpleType ret = new NullSimpleType();
            for (int r = sr; r <= er; r++)
                for (int c = sc; c <= ec; c++)
                {
                    var cro = cells[r, c];
                    if (cro != null)
                    {
                        // SomeList is used here as the number of shapes stored in the bucket.
                        for (int i = cro.SomeList - 1; i >= 0; i--)
                        {
                            TClientAnchor anchor = cro[i].NestedAnchor;
                            // Buckets are coarse, so a shape can share a bucket with the query
                            // without its anchor overlapping it; this exact test drops those
                            // shapes.
                            if (anchor.Row1 > bottom || anchor.Row2 < top || anchor.Col1 > right || anchor.Col2 < left) continue;
                            int pos = ret.GetViewType(cro[i], comparer);
                            if (pos < 0)
                            {
                                // A negative pos follows the binary-search convention, and ~pos
                                // gives the insertion index; a shape already in ret, reached
                                // through another bucket, is not added again.
                                pos = ~pos;
                                ret.GetAdapter(pos, cro[i]);
                            }
                        }
                    }
                }
            return ret;
        }

        private static readonly NullHttp comparer = new NullHttp();
    }
}
