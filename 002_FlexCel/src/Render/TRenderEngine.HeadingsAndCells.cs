/*
 * Lays out and draws one printed or previewed block of a worksheet: its column headings, cell
 * contents, merged ranges, objects, comments and hyperlinks, mirrored when the sheet reads right
 * to left. Separator1 is the entry point; a cell pass walks each row from paintRect.Top, handling
 * the left edge column, the stored cells inside the range and the right edge column, and hands
 * every cell or merged block to ToPhysicalPath. The other pass draws headings and then objects
 * over a rectangle that depends on whether headings or gridlines print. Horizontal positions go
 * through MirrorX, and TranslateAny puts mirrored edges back in left-to-right order.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class TRenderEngine : IObjectPositionProvider
    {
        /// <summary>
        /// Draws the heading for one column: a vertical separator at colLeft, then, if the column
        /// is wide enough, its centered label, clipped to the column. The label is the column
        /// number in R1C1 mode and otherwise the form returned by EncodeColumn.
        /// </summary>
        private void ExecuteHooks(TUIRectangle bounds, double originX, double headerTop,
           double colLeft, double colRight, TUIPen pen, int col, TUIFont font, TUITextDecoration decoration)
        {
            double lineX = MirrorX(colLeft, originX);
            // The clip is widened by CellMargin on both sides so the full pen width of the separator
            // line at colLeft is not cut off.
            canvas.SetClipReplace(TranslateAny(MirrorX(colLeft - CellMargin, originX),
                bounds.Top + headerTop, MirrorX(colRight + CellMargin, originX), bounds.Top + headerTop + GetHeadingRowHeight() + CellMargin));
            canvas.DrawLine(pen, lineX, bounds.Top + headerTop, lineX,
               bounds.Top + headerTop + GetHeadingRowHeight() + CellMargin);

            // Columns no wider than this threshold get only the separator line and no label.
            if (colRight - colLeft > 0.07200000000000001)
            {
                // The second clip starts at the separator and ends at colRight, so a label wider
                // than the column is cut at its edges.
                canvas.SetClipReplace(TranslateAny(lineX, bounds.Top + headerTop, MirrorX(colRight, originX),
                    bounds.Top + headerTop + GetHeadingRowHeight() + CellMargin));
                TTextAndUnicodeInfo text = new TTextAndUnicodeInfo((TRichString)(xls.OptionsR1C1 ? col.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(col)), TFlxReadingOrder.Context);
                double textWidth = canvas.MeasureString(text, font,
                    new TPointF(0, 0), null).Width;
                // In right-to-left layout the width is negated so the centering formula below
                // still yields the start of the text once mirrored by MirrorX.
                double signedWidth = rightToLeft ? -textWidth : textWidth;
                // Worked example in left-to-right layout: colLeft 100, colRight 160, text width 20
                // gives (260 - 20) / 2 = 120, so the text spans 120 to 140. In right-to-left
                // layout it is (260 + 20) / 2 = 140 before mirroring.
                double textX = MirrorX((colLeft + colRight - signedWidth) / 2, originX);
                canvas.DrawString(text, font, decoration, canvas.BrushesBlack, ref textX,
                    bounds.Top + headerTop + GetHeadingRowHeight(), false, textWidth, null);
            }
        }

        /// <summary>
        /// Builds the content rectangle inside bounds after the left and top margins and the
        /// indents. Its width is right - bounds.Left - leftMargin - indentX. In right-to-left
        /// layout the mirrored start point is the right edge, so shift moves the left edge back by
        /// the rectangle's width: with width 100 and indentX 10 the rectangle is 90 wide and ends
        /// at the mirrored point.
        /// </summary>
        private TUIRectangle TestBsonMaxKey(TUIRectangle bounds, double originX, double leftMargin,
            double topMargin, double right, double bottom,
             double indentX, double indentY)
        {
            double width = right - bounds.Left - leftMargin;
            double shift = rightToLeft ? width - indentX : 0;
            return new TUIRectangle(MirrorX(bounds.Left + leftMargin + indentX, originX) - shift,
                    bounds.Top + topMargin + indentY, width - indentX,
                    bottom - bounds.Top - topMargin - indentY);
        }

        /// <summary>
        /// MirrorX can swap the order of two x values, so the smaller one is always used as the
        /// left edge before FromLTRB is called.
        /// </summary>
        private TUIRectangle TranslateAny(double x1, double top, double x2, double bottom)
        {
            if (x1 > x2)
                return TUIRectangle.FromLTRB(x2, top, x1, bottom);
            return TUIRectangle.FromLTRB(x1, top, x2, bottom);
        }
        /// <summary>
        /// Paints one range in one of two passes. With drawCells it paints backgrounds and cell
        /// content; otherwise it draws headings, then objects, comments and hyperlinks. paintRect
        /// is the target area and range the cells it shows.
        /// </summary>
        protected void Separator1(bool renderCells, TUIRectangle paintRect, TXlsCellRange range, bool drawCells, TSpannedCells pageInfo,
            TSheetObjectRenderer objectRenderer, bool headingFlag, TPageBlock tagMode)
        {
            // The clip extends past the paint area on every side by zoomFactor * PrintDpi /
            // 100.0, so content straddling the edge is still drawn.
            TUIRectangle clipRect = TUIRectangle.FromLTRB(paintRect.Left - zoomFactor * PrintDpi / 100.0, paintRect.Top - zoomFactor * PrintDpi / 100.0,
               paintRect.Right + zoomFactor * PrintDpi / 100.0, paintRect.Bottom + zoomFactor * PrintDpi / 100.0);
            TUIRectangle cellsRect;
            if (rightToLeft)
            {
                // In right-to-left layout the cells area is anchored to the clip's right edge. Its
                // width is capped by the clip and by the range's total column width, its height by
                // the clip and the range's row offset. checked makes Right + 1 or Bottom + 1 throw
                // on overflow.
                double width = Math.Min(clipRect.Width, SumColWidths(range.Left, checked(range.Right + 1)));
                cellsRect = new TUIRectangle(clipRect.Right - width, clipRect.Top, width, Math.Min(clipRect.Height, GetRowOffsetInPoints(range.Top, checked(range.Bottom + 1))));
            }
            else cellsRect = checked(new TUIRectangle(clipRect.Left, clipRect.Top, Math.Min(clipRect.Width, SumColWidths(range.Left, range.Right + 1)), Math.Min(clipRect.Height, GetRowOffsetInPoints(range.Top, range.Bottom + 1)))); bool skipDraw = !renderCells || (range.RowCount <= 1 && range.ColCount <= 1 && IsSheetEmpty());

            // skipDraw, set just above, is true when cells are not rendered, or when the range is
            // a single cell on a sheet IsSheetEmpty reports as empty. Objects are still drawn in
            // the non-cell pass even then.
            canvas.SetClipReplace(clipRect); TUIRectangle objectsRect = paintRect;
            if (!skipDraw)
            {
                if (drawCells)
                {
                    // Backgrounds are painted before any header tag opens. tagged records whether
                    // BeginHeaderTag opened one, so only an opened tag is closed afterwards.
                    DrawCellBackgrounds(range, paintRect); bool tagged = BeginHeaderTag(tagMode);
                    CloseClick(ref paintRect, range, pageInfo, ref cellsRect, tagMode);
                    if (tagged) canvas.TagContentEnd();
                }

                else
                {
                    // The heading clip is inflated by DoubleCellMargin so heading borders on the
                    // clip edge stay visible.
                    double headingHeight = 0; double headingWidth = 0; canvas.SetClipReplace(TUIRectangle.Inflate(clipRect, DoubleCellMargin, DoubleCellMargin));
                    // MakeSingular draws the headings and reports their total height and width
                    // through the out parameters.
                    MakeSingular(range, paintRect, pageInfo, out headingHeight, out headingWidth,
                       headingFlag);
                    // When gridlines or headings print, objects are limited to the heading extent,
                    // anchored on the right edge in right-to-left layout, and the clip is narrowed
                    // to match.
                    if (printGridLines || xls.PrintHeadings)
                    {
                        if (rightToLeft) objectsRect = new TUIRectangle(paintRect.Right - headingWidth, paintRect.Top, headingWidth, headingHeight);
                        else objectsRect = new TUIRectangle(paintRect.Left, paintRect.Top, headingWidth, headingHeight); canvas.SetClipReplace(objectsRect);
                    }
                }
            }

            // Objects and comments are drawn only in the non-cell pass. The first DrawRangeObjects call
            // draws objects and the second draws comments, so comments land on top.
            if (!drawCells)
            {
                DrawRangeObjects(range, objectsRect, objectRenderer, false);
                DrawRangeObjects(range, objectsRect, objectRenderer, true);
                // Hyperlink areas and comment annotations are registered against the same
                // rectangle the objects used.
                AddHyperlinks(range, objectsRect); AddComments(range, objectsRect);
            }
        }

        /// <summary>
        /// True only when no row holds any cell and the format of row 1 fails HasFillOrBorders.
        /// </summary>
        private bool IsSheetEmpty()
        {
            // Returns as soon as any row has at least one stored cell, so only fully empty sheets
            // reach the row-1 format check.
            for (int rowCount = xls.RowCount, row = 1; row <= rowCount; row = checked(row + 1))
            {
                if (xls.ColCountInRow(row) > 0)
                    return false;
            }

            return !HasFillOrBorders(xls.GetFormat(xls.GetRowFormat(1)));
        }

        /// <summary>
        /// Opens a tagged-content section for the three header modes shown and returns true; any
        /// other mode opens nothing and returns false. A caller that gets true must end the section
        /// with TagContentEnd.
        /// </summary>
        private bool BeginHeaderTag(TPageBlock tagMode)
        {
            switch (tagMode)
            {
                case TPageBlock.OverrideOnly:
                    canvas.TagContentBegin(AdHocHandler.Newval, "Header rows"); return true;
                case TPageBlock.ViaWiFiNetwork:
                    canvas.TagContentBegin(AdHocHandler.CallGetter, "Header columns"); return true;
                case TPageBlock.CbProlog:
                    canvas.TagContentBegin(AdHocHandler.IndexRebuild, "Header rows and columns"); return true;
                default:
                    return false;
            }
        }

        private void DrawRangeObjects(TXlsCellRange range, TUIRectangle rect, TSheetObjectRenderer objectRenderer,
                                    bool comments)
        {
            // In the comments pass nothing is drawn unless comments print as displayed.
            if (comments && xls.PrintComments != TPrintComments.AsDisplayed) return;
            // The condition holds only when ObjectCount is at least 1. Because of checked, an
            // ObjectCount of int.MaxValue throws instead of wrapping.
            if ((checked(xls.ObjectCount + 1)) > 1)
            {
                TShapeList objects = null;
                // When cellBlocks is present, only objects overlapping the range are fetched;
                // otherwise every object is collected, with its 1-based index stored in
                // ObjectIndex.
                if (cellBlocks != null) objects = cellBlocks[spanIndex].GetObjects(range.Top, range.Left,
                   range.Bottom, range.Right);
                else

                {
                    objects = new TShapeList();

                    for (int i = 1; i <= xls.ObjectCount; i = checked(i + 1))
                    {
                        TShapeProperties props = xls.GetObjectProperties(i, true);
                        props.ObjectIndex = i;
                        objects.AddShape(props);
                    }
                }
                // The same rectangle is passed twice to DrawObjects, and comments chooses between
                // drawing objects and drawing comments.
                objectRenderer.DrawObjects(xls, objects, range, rect, rect, false, comments);
            }
        }

        /// <summary>
        /// Delegates straight to EndpointFor, which draws the cells row by row.
        /// </summary>
        private void CloseClick(ref TUIRectangle paintRect, TXlsCellRange range, TSpannedCells pageInfo,
                                ref TUIRectangle cellsRect, TPageBlock tagMode)
        {
            EndpointFor(ref paintRect, range, pageInfo, ref cellsRect, tagMode);
        }

        /// <summary>
        /// Called for stored cells in the range's top row, and only when that row is below row 1.
        /// If the cell belongs to a merged block that starts above the row, the block is drawn from
        /// its own top-left corner, so the visible part of a merge cut by a page break still
        /// appears.
        /// </summary>
        private void GetLineSpan(ref TUIRectangle paintRect, ref TXlsCellRange range, TSpannedCells pageInfo,
                                  ref TUIRectangle cellsRect, int row, int col,
                                   double rowOffset, double colOffset, ref int lastCol, TPageBlock tagMode)
        {
            bool mergedFlag;
            TXlsCellRange merged = GetSpan(row, col, out mergedFlag);
            if (merged != null && merged.Top < row)
            {
                // Blocks that start left of the range are skipped here, because ProcessItems draws
                // those at the left edge.
                if (merged.Left >= range.Left)
                {
                    double height = merged.Top == row ? rowOffset : GetRowOffsetInPoints(range.Top, merged.Top);
                    double width = merged.Left == col ? colOffset : SumColWidths(range.Left, merged.Left);
                    TUIRectangle mergedRect = AttachDragDrop(merged.Top, merged.Left, height, width, ref paintRect, ref range);
                    ToPhysicalPath(merged.Left, merged.Top, col, row, mergedRect, cellsRect, pageInfo, true, false, AEventAccessor.HasRepeat,
                       tagMode);
                }
                // Columns up to the merge's right edge are marked as handled, so later cells in
                // the same block do not draw it again.
                lastCol = merged.Right;
            }
        }

        /// <summary>
        /// Handles the range's left edge column for one row. A merged block that starts left of or
        /// above this cell is drawn from its origin. The condition also requires the block to start
        /// inside the range vertically or to start left of the range.
        /// </summary>
        private void ProcessItems(ref TUIRectangle paintRect, ref TXlsCellRange range, TSpannedCells pageInfo,
                                    ref TUIRectangle cellsRect, int row, int col, double rowOffset,
                                      double colOffset, ref int lastRow, TPageBlock tagMode)
        {
            bool mergedFlag;
            TXlsCellRange merged = GetSpan(row, col, out mergedFlag);

            if (merged != null && (merged.Top != merged.Bottom || merged.Left != merged.Right) && (merged.Left < col || merged.Top < row) &&
              (merged.Top >= range.Top || merged.Left < range.Left))
            {
                double height = merged.Top == row ? rowOffset : GetRowOffsetInPoints(range.Top, merged.Top);
                double width = merged.Left == col ? colOffset : SumColWidths(range.Left, merged.Left);
                TUIRectangle mergedRect = AttachDragDrop(merged.Top, merged.Left, height, width, ref paintRect, ref range);
                ToPhysicalPath(merged.Left, merged.Top, col, row, mergedRect, cellsRect, pageInfo, true, false, AEventAccessor.Inaccessible, tagMode);
            }

            // Rows up to the bottom of a multi-cell merge are recorded in lastRow, so EndpointFor
            // skips this edge for those rows.
            if (merged != null && (merged.Top != merged.Bottom || merged.Left != merged.Right))
            {
                lastRow = merged.Bottom;
            }
            else
            {
                // An edge cell outside any multi-cell merge is passed to ToPhysicalPath only when
                // IsEmptyCell is true, and with different flags from the interior pass, which
                // draws only non-empty cells.
                if (IsEmptyCell(row, col))
                {
                    TUIRectangle cellRect = AttachDragDrop(row, col, rowOffset, colOffset, ref paintRect, ref range);
                    ToPhysicalPath(col, row, col, row, cellRect, cellsRect, pageInfo, true, true, AEventAccessor.Inaccessible, tagMode);
                }
            }
        }

        /// <summary>
        /// Handles the range's right edge column for one row in the same way as the left edge, but
        /// without drawing merged blocks. A multi-cell merge only moves lastRow to its bottom row.
        /// </summary>
        private void DoTiming(ref TUIRectangle paintRect, ref TXlsCellRange range, TSpannedCells pageInfo,
                               ref TUIRectangle cellsRect, int row, int col,
                                double rowOffset, double colOffset, ref int lastRow, TPageBlock tagMode)
        {
            bool mergedFlag;
            TXlsCellRange merged = GetSpan(row, col, out mergedFlag);
            if (merged != null && (merged.Top != merged.Bottom || merged.Left != merged.Right))
            {
                lastRow = merged.Bottom;
            }
            else
            {
                if (IsEmptyCell(row, col))
                {
                    TUIRectangle cellRect = AttachDragDrop(row, col, rowOffset, colOffset, ref paintRect, ref range);
                    ToPhysicalPath(col, row, col, row, cellRect, cellsRect, pageInfo, true, true, AEventAccessor.SendingSpeed, tagMode);
                }
            }
        }

        /// <summary>
        /// Walks the range's rows top to bottom. For each row it handles the left edge, then the
        /// stored cells, then the right edge, so edge cells and merges outside the range are
        /// handled once per row.
        /// </summary>
        private void EndpointFor(ref TUIRectangle paintRect, TXlsCellRange range,
            TSpannedCells pageInfo, ref TUIRectangle cellsRect, TPageBlock tagMode)
        {
            // The last-row markers start at -1, so both edges are processed on the first row.
            double y = paintRect.Top; int row = range.Top, lastLeftRow = -1, lastRightRow = -1;
            // SumColWidths excludes its end column, since Separator1 passes Right + 1 for the full
            // width. This is therefore the offset of the right edge column: columns 2 to 4 at
            // widths 10, 20 and 30 give 30.
            double rangeWidth = SumColWidths(range.Left, range.Right);
            for (; row <= range.Bottom; row = checked(row + 1))
            {
                double x = 0; int tagId = canvas.CurrentTagId;
                // The left edge is only checked when columns before the range exist and the row is
                // not inside a merge already handled there.
                if (range.Left > 1 && row > lastLeftRow)
                {
                    ProcessItems(ref paintRect, ref range, pageInfo, ref cellsRect,
                        row, range.Left, y - paintRect.Top, 0, ref lastLeftRow, tagMode);
                }
                GetObjectType(ref paintRect, range, pageInfo, ref cellsRect, row, y, ref x, tagMode);
                if (row > lastRightRow) { DoTiming(ref paintRect, ref range, pageInfo, ref cellsRect, row, range.Right, y - paintRect.Top, rangeWidth, ref lastRightRow, tagMode); }
                // In STRUCT mode each row is tagged with its index within the range and the tag id
                // captured before it was drawn. The bottom test comes before the height is added,
                // so the row that starts past paintRect.Bottom is still processed and then the
                // loop stops.
                if (tagMode == TPageBlock.STRUCT) canvas.TagRow(checked(row - range.Top), tagId); if (y > paintRect.Bottom) break;
                y = y + GetRowHeightInPoints(row);
            }
        }

        /// <summary>
        /// Draws the stored non-empty cells of one row that fall inside the range. x holds the
        /// offset of the current column from the range's left edge, grown by the widths of the
        /// columns passed over.
        /// </summary>
        private void GetObjectType(ref TUIRectangle paintRect, TXlsCellRange range,
                                 TSpannedCells pageInfo, ref TUIRectangle cellsRect, int row,
                                  double y, ref double x, TPageBlock tagMode)
        {
            // The stored-cell index range can include cells just outside the range, so each column
            // is checked again below.
            int firstIndex = xls.ColToIndex(row, range.Left), lastIndex = xls.ColToIndex(row, range.Right);
            int nextCol = range.Left, lastMergedCol = -1;
            for (int index = firstIndex; index <= lastIndex; index = checked(index + 1))
            {
                int col = xls.ColFromIndex(row, index);
                if (col <= range.Right && col >= range.Left)
                {
                    // Adds the widths from the previous stored column up to this one. Example:
                    // range.Left 2, stored cells in columns 2 and 5, every width 10: column 2 gets
                    // x 0, column 5 gets x 30.
                    for (int skippedCol = nextCol; skippedCol < col; skippedCol = checked(skippedCol + 1)) x = x + GetColWidthInPoints(skippedCol);
                    // Merged blocks reaching down into the top row of the range are looked up only
                    // on that row, and at most once per block.
                    if (row > 1 && row == range.Top && col > lastMergedCol)
                    {
                        GetLineSpan(ref paintRect, ref range, pageInfo,
                           ref cellsRect, row, col, y - paintRect.Top, x, ref lastMergedCol, tagMode);
                    }
                    nextCol = col;
                    if (col >= range.Left && col <= range.Right && !IsEmptyCell(row, col))
                    {
                        TUIRectangle cellRect;
                        // In right-to-left layout x is measured from paintRect.Right leftwards, so
                        // the cell's right edge is paintRect.Right - x.
                        if (rightToLeft)
                            cellRect = TUIRectangle.FromLTRB(paintRect.Right - (x + GetColWidthInPoints(col)), y,
                                           paintRect.Right - x, y + GetRowHeightInPoints(row));
                        else
                            cellRect = TUIRectangle.FromLTRB(paintRect.Left + x, y,
                                           paintRect.Left + (x + GetColWidthInPoints(col)), y + GetRowHeightInPoints(row));

                        ToPhysicalPath(col, row, col, row, cellRect, cellsRect,
                           pageInfo, true, false, AEventAccessor.HasRepeat, tagMode);
                    }
                }
            }
            // After the last stored cell, x grows by the remaining columns, ending as the full
            // width of the range.
            for (int remainingCol = nextCol; remainingCol <= range.Right; remainingCol = checked(remainingCol + 1)) x = x + GetColWidthInPoints(remainingCol);
        }
        /// <summary>
        /// Maps each dashed, dotted or dash-dot border style to the nearest pen dash pattern. Every
        /// style not listed here draws as a solid line.
        /// </summary>
        private static TUIDashStyle GetBorderDashStyle(TFlxBorderStyle borderStyle)
        {
            switch (borderStyle)
            {
                case TFlxBorderStyle.Dash_dot:
                case TFlxBorderStyle.Medium_dash_dot:
                case TFlxBorderStyle.Slanted_dash_dot:
                    return TUIDashStyle.DashDot;

                case TFlxBorderStyle.Dash_dot_dot:
                case TFlxBorderStyle.Medium_dash_dot_dot:
                    return TUIDashStyle.LongDashDotDot;

                case TFlxBorderStyle.Dashed:
                case TFlxBorderStyle.Medium_dashed:
                    return TUIDashStyle.Dash;

                case TFlxBorderStyle.Dotted:
                    return TUIDashStyle.Dot;

                default:
                    return TUIDashStyle.Solid;
            }
        }
    }
}
