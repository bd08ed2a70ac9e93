/*
 * Draws a sheet page's header and footer text and its cell background fills, and registers
 * clickable hyperlink and comment areas on the canvas. DrawCellBackgrounds walks the visible cell
 * range row by row. FindFillBlock and ExtendFillRun merge neighbouring cells with the same fill
 * into one rectangle. A PosMap records each block so later rows skip cells that are already
 * painted. Header and footer sections are split into left, center and right parts and drawn at
 * margin-based anchors. Hyperlink and comment areas are cut to the visible range and placed in
 * points from savedMetrics.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Renders an ExcelFile to a generic IFlxGraphics.
    /// </summary>
    internal partial class TRenderEngine: IObjectPositionProvider
    {
        #region Header and Footer

        /// <summary>
        /// Draws one header or footer line. r is the slot for the left part, and r+1 and r+2 are
        /// the slots for the center and right parts. Each part gets two ScrollCanvas calls. The
        /// first passes false and zero coordinates. The second passes true and an anchor, and its y
        /// adds HighlightUpTo(w0, alignRight), where w0 is the array the first call received by
        /// ref. The pair must keep this order.
        /// </summary>
        protected void GetPointInLine(THeaderAndFooterKind customHeaderOrFooter, int r, TUIRectangle Bounds, double xAdjust,
            string section, int firstCol, int lastCol, double lineOffset, bool alignRight, double scaleFactor, double marginOffset)
        {

            string sLeft = string.Empty;
            string sCenter = string.Empty;
            string sRight = string.Empty;
            xls.FillPageHeaderOrFooter(section, ref sLeft, ref sCenter, ref sRight);

            double actualWidth = Bounds.Left + marginOffset - xAdjust;

            double[] s0 = null;
            double[] w0 = null;
            double[] h0 = null;
            
            ScrollCanvas(customHeaderOrFooter, (THeaderAndFooterPos)r, firstCol, lastCol, sLeft, false, 0,0, ref s0, ref w0, ref h0, THFlxAlignment.left, scaleFactor);
            ScrollCanvas(customHeaderOrFooter, (THeaderAndFooterPos)r, firstCol, lastCol, sLeft, true, actualWidth, lineOffset + HighlightUpTo(w0, alignRight), ref s0, ref w0, ref h0, THFlxAlignment.left, scaleFactor);
            ScrollCanvas(customHeaderOrFooter, (THeaderAndFooterPos)(r + 1), firstCol, lastCol, sCenter, false, 0, 0, ref s0, ref w0, ref h0, THFlxAlignment.center, scaleFactor);
            ScrollCanvas(customHeaderOrFooter, (THeaderAndFooterPos)(r + 1),firstCol, lastCol, sCenter, true, (Bounds.Right + Bounds.Left) / 2 - xAdjust, lineOffset + HighlightUpTo(w0, alignRight), ref s0, ref w0, ref h0, THFlxAlignment.center, scaleFactor);
            ScrollCanvas(customHeaderOrFooter, (THeaderAndFooterPos)(r + 2), firstCol, lastCol, sRight, false, 0, 0, ref s0, ref w0, ref h0, THFlxAlignment.right, scaleFactor);
            ScrollCanvas(customHeaderOrFooter, (THeaderAndFooterPos)(r + 2), firstCol, lastCol, sRight, true, Bounds.Right - marginOffset - xAdjust, lineOffset + HighlightUpTo(w0, alignRight), ref s0, ref w0, ref h0, THFlxAlignment.right, scaleFactor);
        }
        #endregion

        /// <summary>
        /// Finds the header and footer for firstRow and draws them with the clip set to
        /// savedMetrics. The finally block puts savedClipBounds back even on the early return below
        /// or when an exception is thrown.
        /// </summary>
        private void SetAclImpl(TUIRectangle bounds, int firstRow, int lastRow, TUIRectangle savedClipBounds, TUIRectangle savedMetrics)
        {
            try
            {
                THeaderAndFooter hf = xls.GetPageHeaderAndFooter();

                string topLine = hf.GetHeader(firstRow);
                string footerLine = hf.GetFooter(firstRow);

                THeaderAndFooterKind customHeaderOrFooter = hf.GetHeaderAndFooterKind(firstRow);

                // When both strings are empty, nothing is drawn and the clip is not changed before
                // finally restores it.
                if (footerLine.Length == 0 && topLine.Length == 0) return; // no need to evaluate anything here

                // The header and footer lie outside the cell area, so drawing uses the wider
                // savedMetrics clip.
                canvas.SetClipReplace(savedMetrics);

                // pageVisibleBounds is treated as a percentage of PrintDpi. Only positive values
                // shift the page.
                double xAdjust = pageVisibleBounds.Left > 0 ? pageVisibleBounds.Left / 100 * PrintDpi : 0;
                double yAdjust = pageVisibleBounds.Top > 0 ? pageVisibleBounds.Top / 100 * PrintDpi : 0;

                // With AlignMargins, only the horizontal extent is taken from savedClipBounds; the
                // vertical extent stays that of bounds. marginOffset then drops from 54 to 0.
                TUIRectangle printBounds = bounds;
                if (hf.AlignMargins)
                {
                    printBounds.X = savedClipBounds.X;
                    printBounds.Width = savedClipBounds.Width;
                }
                // The text is scaled by zoomFactor only when the header or footer is set to scale
                // with the document.
                double scaleFactor = hf.ScaleWithDoc ? zoomFactor : 1;
                double marginOffset = hf.AlignMargins ? 0 : 54;

                if ((showObjects & THidePrintObjects.Headers) == 0)
                {
                    canvas.TagContentBegin(AdHocHandler.ComboMap, null);
                    // The header uses slots 0 to 2. Its y is the header margin below the top of
                    // bounds; for example, Header 0.3 at PrintDpi 96 gives bounds.Top + 28.8 -
                    // yAdjust.
                    GetPointInLine(customHeaderOrFooter, 0, printBounds,
                        xAdjust, topLine, firstRow, lastRow, bounds.Top + printMargins.Header * PrintDpi - yAdjust, false, scaleFactor, marginOffset);
                    canvas.TagContentEnd();
                }

                if ((showObjects & THidePrintObjects.Footers) == 0)
                {
                    canvas.TagContentBegin(AdHocHandler.FnRest, null);
                    // The footer uses slots 3 to 5. Its y is measured up from the bottom of bounds
                    // by the footer margin, and alignRight is true.
                    GetPointInLine(customHeaderOrFooter, 3, printBounds,
                        xAdjust, footerLine, firstRow, lastRow, bounds.Top + bounds.Height - printMargins.Footer * PrintDpi - yAdjust, true, scaleFactor, marginOffset);
                    canvas.TagContentEnd();
                }

            }
            finally
            {
                canvas.SetClipReplace(savedClipBounds);
            }
        }

        /// <summary>
        /// Decides whether two cells can be painted as one fill. Solid and pattern fills need equal
        /// pattern, background and foreground colours. A gradient needs a table at the previous
        /// cell whose range contains (row, col), and a gradient equal to the next cell's, so a
        /// gradient only spreads within one table.
        /// </summary>
        private bool CanShareFill(int prevRow, int prevCol, int row, int col, TFlxFormat prevFormat, TFlxFormat nextFormat)
        {
            if (prevFormat.FillPattern.Pattern == TFlxPatternStyle.Gradient)
            {
                TTableDefinition t = xls.GetTableAtCell(xls.ActiveSheet, prevRow, prevCol);
                return t != null && t.Range.Contains(row, col) && 
                    prevFormat.FillPattern.Pattern == nextFormat.FillPattern.Pattern &&
                    prevFormat.FillPattern.Gradient.Equals(nextFormat.FillPattern.Gradient);
            }

            return prevFormat.FillPattern.Pattern == nextFormat.FillPattern.Pattern &&
                prevFormat.FillPattern.BgColor == nextFormat.FillPattern.BgColor &&
                prevFormat.FillPattern.FgColor == nextFormat.FillPattern.FgColor;
        }

        /// <summary>
        /// Starts at (row, col) and moves right across cell spans while each span can share the
        /// first span's fill. It stops at toCol, at a cell PrintTokenList reports, at a merged
        /// gradient, or at a differing fill. On return, col is one past the run, lastCr holds the
        /// first span and prevCr the last span read.
        /// </summary>
        private void ExtendFillRun(PosMap p, int toCol, int row, ref int col, out TFlxFormat prevFormat, out TXlsCellRange prevCr, out TXlsCellRange lastCr)
        {
            bool param;
            prevCr = GetSpan(row, col, out param);
            lastCr = prevCr;
            prevFormat = GetCellFormat(prevCr.Top, prevCr.Left, param);

            // A merged cell with a gradient is always a block of its own, so the loop is skipped
            // from the start.
            bool printFloat = IsMergedGradient(prevFormat, prevCr);
            col = prevCr.Right + 1;

            // Despite its name, stop is true while the run may continue.
            bool stop = !printFloat;
            while (col <= toCol && stop)
            {
                // Cells that PrintTokenList reports end the run before their format is read.
                if (p.PrintTokenList(row, col)) break;

                prevCr = GetSpan(row, col, out param);
                var nextFormat = GetCellFormat(prevCr.Top, prevCr.Left, param);

                // Each candidate is compared with the first span (lastCr), not with its left
                // neighbour.
                if (IsMergedGradient(nextFormat, prevCr))
                    stop = false;
                else if (CanShareFill(lastCr.Top, lastCr.Left, prevCr.Top, prevCr.Left, prevFormat, nextFormat))
                    col = prevCr.Right + 1;
                else
                    stop = false;
            }

            // A merged span can reach past toCol, so col is clamped to one past the limit.
            if (col > toCol + 1) col = toCol + 1;
        }

        private static bool IsMergedGradient(TFlxFormat nextFormat, TXlsCellRange nextCr)
        {
            return (nextCr.ColCount > 1 || nextCr.RowCount > 1) && nextFormat.FillPattern.Pattern == TFlxPatternStyle.Gradient;
        }

        /// <summary>
        /// Grows a rectangle of equal fill from (row, stringCol), first to the right and then
        /// downward. It records the rectangle in monthMap and returns the format, the size in
        /// points and the column count. textWidth adds up row heights and textHeight column widths,
        /// and they are passed to TUISize in that order.
        /// </summary>
        private void FindFillBlock(PosMap monthMap, TUIRectangle bounds, TXlsCellRange clipCr, int row, int stringCol,
            out TFlxFormat prevFormat, out TUISize textSize, out int totalCols)
        {
            double textWidth = GetRowHeightInPoints(row);

            int nextCol = stringCol;

            TXlsCellRange lastCr;
            TXlsCellRange prevCr;
            // The out arguments are crossed here: local prevCr receives the first span and local
            // lastCr the last span read.
            ExtendFillRun(monthMap, clipCr.Right, row, ref nextCol, out prevFormat, out lastCr, out prevCr);
            
            int nextRow;
            // A merged gradient block covers exactly its merged range, both across and down.
            if (IsMergedGradient(prevFormat, prevCr))
            {
                nextCol = prevCr.Right + 1;
                nextRow = prevCr.Bottom + 1;
                textWidth = GetRowOffsetInPoints(row, nextRow) ;
            }
            else
            {
                // A following row joins only if its run, limited to nextCol - 1, ends exactly at
                // nextCol and its first span shares the first row's fill. For example, cols 2 to 4
                // solid over rows 5 to 7 gives nextRow 8, nextCol 5 and totalCols 3.
                nextRow = row + 1;
                while (nextRow <= clipCr.Bottom)
                {
                    int myNextCol = stringCol;
                    TFlxFormat nextFormat;

                    TXlsCellRange nextCr;

                    ExtendFillRun(monthMap, nextCol - 1, nextRow, ref myNextCol, out nextFormat, out nextCr, out lastCr);

                    if (!CanShareFill(prevCr.Top, prevCr.Left, lastCr.Top, lastCr.Left, prevFormat, nextFormat) || myNextCol != nextCol)
                        break;

                    nextRow++;
                    // Growing stops once the height exceeds the visible height. That check runs
                    // before the accepted row's height is added.
                    if (textWidth > bounds.Height) break;

                    textWidth += GetRowHeightInPoints(nextRow - 1);
                }
            }

            double textHeight = SumColWidths(stringCol, nextCol);
            // nextRow and nextCol are one past the block, so the block spans rows row..nextRow-1
            // and columns stringCol..nextCol-1.
            monthMap.ReadAppendLock(row, stringCol, nextRow, nextCol);
            totalCols = nextCol - stringCol;
            textSize = new TUISize(textHeight, textWidth);
        }

        /// <summary>
        /// Paints the fills of clipCr. curWidth is an offset from bounds.Left, while curHeight is
        /// an absolute y starting at bounds.Top. Both are checked before they are increased, so one
        /// column or row beyond the visible edge is still processed. The table rectangle cached in
        /// table carries over from one block to the next.
        /// </summary>
        private void DrawCellBackgrounds(TXlsCellRange clipCr, TUIRectangle bounds)
        {
            int row = clipCr.Top;
            double curHeight = bounds.Top;

            PosMap map = new PosMap();
            ProdTypeB table = null;

            while (row <= clipCr.Bottom)
            {
                int col = clipCr.Left;
                double curWidth = 0;
                while (col <= clipCr.Right)
                {
                    int posIndex;
                    // A cell inside a block from an earlier row is skipped up to that block's
                    // right edge, and its width is still counted.
                    if (map.PushInstance(row, col, out posIndex))
                    {
                        TXlsCellRange posRec = map[posIndex];
                        if (curWidth > bounds.Width) break;

                        curWidth += SumColWidths(col, posRec.Right + 1);
                        col = posRec.Right + 1;
                        continue;
                    }
                    
                    TFlxFormat prevFormat;
                    TUISize textMetrics;
                    int totalCols;

                    FindFillBlock(map, bounds, clipCr, row, col, out prevFormat, out textMetrics, out totalCols);
                    // Cells with no fill still form a block, so their columns are skipped without
                    // drawing.
                    if (prevFormat.FillPattern.Pattern != TFlxPatternStyle.None)
                    {
                        TExcelColor bgColor = prevFormat.FillPattern.BgColor;
                        TExcelColor fgColor = prevFormat.FillPattern.FgColor;
                        TUIColor defaultFg = Colors.Black;

                        // For solid fills, the default foreground is white rather than black.
                        if (prevFormat.FillPattern.Pattern == TFlxPatternStyle.Solid) defaultFg = Colors.White; //inverted
                        // When blackAndWhite is set, the cell colours are ignored and the defaults
                        // are used.
                        TUIColor fgC = blackAndWhite ? defaultFg : fgColor.ToColor(xls, defaultFg);
                        TUIColor bgC = blackAndWhite ? Colors.White : bgColor.ToColor(xls, Colors.White);

                        // The block is placed from the running offsets and mirrored when the sheet
                        // is right-to-left.
                        TUIRectangle r = TestAndNull(ref bounds, curHeight, curWidth, ref textMetrics);
                        TUIRectangle gradientBounds = r;

                        if (prevFormat.FillPattern.Pattern == TFlxPatternStyle.Gradient)
                        {
                            // The gradient is stretched over the whole table when the cell is in
                            // one. The painted rectangle r stays the block itself.
                            GetBuffer(row, col, totalCols, ref gradientBounds, ref table);
                        }

                        using (TUIBrush fb = ConnegMessage.DocumentBody(prevFormat.FillPattern.Pattern,
                            fgC, bgC, prevFormat.FillPattern.Gradient, gradientBounds, xls, xls.PrintBlackAndWhite))
                        {
                            canvas.FillRectangle(fb, r);
                        }
                    }

                    col += (totalCols);
                    if (curWidth > bounds.Width) break;
                    curWidth += textMetrics.Width;
                }

                if (curHeight > bounds.Bottom) break;
                curHeight += GetRowHeightInPoints(row);

                row++;
                // The map is told the new row index after the increment.
                map.OnPreVisiting(row);
            }
        }

        /// <summary>
        /// Replaces gradientBounds with the rectangle of the table holding (row, col), so one
        /// gradient runs across the whole table. The last table's range and rectangle are reused
        /// through the cache. When there is no table, gradientBounds is left as the block
        /// rectangle.
        /// </summary>
        private void GetBuffer(int row, int col, int totalCols, ref TUIRectangle gradientBounds, ref ProdTypeB table)
        {
            if (table != null && table.LineComment.Contains(row, col))
            {
                gradientBounds = table.AddKeywordRole;
                return;
            }

            TTableDefinition t = xls.GetTableAtCell(xls.ActiveSheet, row, col);
            if (t != null)
            {
                // The block's x is shifted by the column widths between the block and the table's
                // edge. Left-to-right uses the table's left edge; right-to-left uses its right
                // edge and the block's end, matching the mirrored layout.
                double xOffset = rightToLeft ? gradientBounds.Left +
                    SumColWidths(t.Range.Right + 1, col + totalCols)
                    : gradientBounds.Left +
                    SumColWidths(col, t.Range.Left);

                gradientBounds =
                    new TUIRectangle(xOffset, gradientBounds.Top + GetRowOffsetInPoints(row, t.Range.Top),
                        SumColWidths(t.Range.Left, t.Range.Right + 1), GetRowOffsetInPoints(t.Range.Top, t.Range.Bottom + 1));

                table = new ProdTypeB(t.Range, gradientBounds);
            }
        }

        /// <summary>
        /// Builds a block rectangle from a y position (row) and an x offset from bounds.Left (col).
        /// For right-to-left, x is mirrored from bounds.Right; for example, Right 500, offset 100
        /// and width 50 give x 350.
        /// </summary>
        private TUIRectangle TestAndNull(ref TUIRectangle bounds, double row, double col, ref TUISize textMetrics)
        {
            if (rightToLeft)
            {
                return new TUIRectangle(
                    bounds.Right - col - textMetrics.Width,
                    row,
                    textMetrics.Width,
                    textMetrics.Height);
            }
            return new TUIRectangle(
                bounds.Left + col,
                row,
                textMetrics.Width,
                textMetrics.Height);
        }

        /// <summary>
        /// Registers a link area for each hyperlink that overlaps clipCr. Offsets are measured from
        /// the top-left cell of clipCr and added to savedMetrics.
        /// </summary>
        private void AddHyperlinks(TXlsCellRange clipCr, TUIRectangle savedMetrics)
        {
            if ((showObjects & (THidePrintObjects.Hyperlynks)) != 0) return;

            xls.LoopHyperLinks(clipCr, false, delegate (THyperLink hyp, TXlsCellRange hypCr)
            {
                int left = System.Math.Max(hypCr.Left, clipCr.Left);
                int right = System.Math.Min(hypCr.Right, clipCr.Right);
                int top = System.Math.Max(hypCr.Top, clipCr.Top);
                int bottom = System.Math.Min(hypCr.Bottom, clipCr.Bottom); //only add the hyperlink for the visible part of the range.

                // A hyperlink with no visible overlap is skipped.
                if (left > right || top > bottom) return;

                // Links of type CurrentWorkbook get no area; other links are registered with
                // backslashes in FullUrl changed to forward slashes.
                if (hyp.LinkType != THyperLinkType.CurrentWorkbook)
                {
                    canvas.AddHyperlink(savedMetrics.Left + SumColWidths(clipCr.Left, left), savedMetrics.Top + GetRowOffsetInPoints(clipCr.Top, top), SumColWidths(left, right + 1), GetRowOffsetInPoints(top, bottom + 1),
                        hyp.FullUrl.Replace('\\', '/'), hyp.Hint);
                }
            });
        }

        /// <summary>
        /// Registers each comment whose column is in clipCr, placed over the visible part of its
        /// cell's merged range. Rows past CommentRowCount are not scanned, and comment indexes
        /// within a row run from 1 to CommentCountRow.
        /// </summary>
        private void AddComments(TXlsCellRange clipCr, TUIRectangle savedMetrics)
        {
            if ((showObjects & THidePrintObjects.Comments) != 0) return;
            int lastRow = System.Math.Min(clipCr.Bottom, xls.CommentRowCount());
            for (int r = clipCr.Top; r <= lastRow; r++)
            {
                int nc = xls.CommentCountRow(r);
                for (int i = 1; i <= nc; i++)
                {
                    TRichString rs = xls.GetCommentRow(r, i);
                    int col = xls.GetCommentRowCol(r, i);
                    if (col >= clipCr.Left && col <= clipCr.Right)
                    {
                        // A comment on a merged cell covers the whole merged range, not just its
                        // anchor cell.
                        TXlsCellRange range = xls.CellMergedBounds(r, col);
                        int left = System.Math.Max(range.Left, clipCr.Left);
                        int right = System.Math.Min(range.Right, clipCr.Right);
                        int top = System.Math.Max(range.Top, clipCr.Top);
                        int bottom = System.Math.Min(range.Bottom, clipCr.Bottom); //only add the comment for the visible part of the range.

                        if (left > right || top > bottom) continue;

                        // Position and size are computed as for hyperlinks, and the text is
                        // converted to a string with the current culture.
                        canvas.AddComment(
                            savedMetrics.Left + SumColWidths(clipCr.Left, left), savedMetrics.Top + GetRowOffsetInPoints(clipCr.Top, top),
                            SumColWidths(left, right + 1), GetRowOffsetInPoints(top, bottom + 1),
                            rs.ToString(CultureInfo.CurrentCulture));
                    }
                }
            }
        }
    }
}
