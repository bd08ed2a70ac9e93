using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render
{
    internal partial class TRenderEngine: IObjectPositionProvider

    {
        private double MirrorX(double position, double totalWidth)
        {
            // Mirrors an x position across the total width when rightToLeft is set. Example:
            // position 10 in a width of 100 becomes 90.
            if (!rightToLeft)
            {
                return position;
            }
            return totalWidth - position;
        }

        private void FromOrdinal(ExcelFile workbook, TFlxFormat format,  TDrawingConditionalFormat condFormat, TFlxFont font, TUIRectangle cellRect, double cellValue, out double iconSpace, out bool hideValues)
        {
            iconSpace = 0;
            hideValues = false;
            if (condFormat == null) return;

            if (condFormat.DataBar.HasDataBar)
            {
                if (!hideValues) hideValues = condFormat.DataBar.HideValues;
                ErrorInImport2(condFormat, cellRect);
            }
            if (condFormat.IconSet.HasIcon && format.Rotation == 0)
            {
                if (!hideValues) hideValues = condFormat.IconSet.HideValues;
                TextBoxLoaded(format, condFormat, font, cellRect, out iconSpace);
            }
        }

        private void ErrorInImport2(TDrawingConditionalFormat condFormat, TUIRectangle cellRect)
        {
            new ClientStrings(canvas, zoomFactor).FlushTests(xls.CellMarginFactor, blackAndWhite, cellRect, condFormat.DataBar);
        }


        private void TextBoxLoaded(TFlxFormat format, TDrawingConditionalFormat condFormat, TFlxFont font, TUIRectangle cellRect, out double iconSpace)
        {
            TUIFont uiFont = fontCache.OpenIfClosed(font, zoomFactor);
            double marginLeft = xls.CellMarginFactor * zoomFactor * 1.5;
            TUISize sz = canvas.MeasureString(TTextAndUnicodeInfo.Mg, uiFont, null);

            double iconHeight = sz.Height - 2 * marginLeft;
            double iconWidth = sz.Width - 2 * marginLeft;

            double top = cellRect.Top + marginLeft;
            double left = cellRect.Left + marginLeft;
            switch (format.VAlignment)
            {
                case TVFlxAlignment.center:
                    top = (cellRect.Top + cellRect.Bottom - iconHeight) / 2;
                    break;
                case TVFlxAlignment.bottom:
                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    top = cellRect.Bottom - iconHeight - marginLeft;
                    break;
            }

            if (condFormat.IconSet.HideValues)
            {
                switch (format.HAlignment)
                {
                    case THFlxAlignment.center:
                    case THFlxAlignment.center_across_selection:
                        left = (cellRect.Left + cellRect.Right - iconWidth) / 2;
                        break;
                    case THFlxAlignment.right:
                        left = cellRect.Right - iconWidth - marginLeft;
                        break;
                }
            }

            canvas.SetClipReplace(cellRect);
            new ClientStrings(canvas, zoomFactor).ShowViewModel(new TUIRectangle(left, top, iconHeight, iconHeight), condFormat.IconSet.Icon.IconSet, condFormat.IconSet.Icon.IconNumber);

            iconSpace = iconHeight + 2 * marginLeft;
        }


        /// <summary>
        /// Widens cellRect (and relies on textRect being fixed) so overflowing text can spill into
        /// neighbouring empty, unspanned columns. It runs two passes, first toward the
        /// reading-direction end and then toward the start, and each pass is gated by the alignment
        /// and the CanOverflowRight/CanOverflowLeft checks.
        /// </summary>
        public void ExtendOverEmptyCells(int col, int row, TSpannedCells spannedCells,
                                  TAlignSide alignment, ref TUIRectangle cellRect, 
                                    ref TUIRectangle textRect)
        {
            // The first pass starts at the column just after col and moves outward one column at a
            // time.
            int num = col + 1;
            // Text is not spilled rightward (in the current direction) when the alignment anchors
            // it to the start edge. With rightToLeft set, the roles of EndPoints and
            // FastSerializer swap, mirroring the layout.
            TAlignSide stopAlignment = rightToLeft ? TAlignSide.EndPoints : TAlignSide.FastSerializer;
            if (alignment != stopAlignment && CanOverflowRight(row, col))
            {
                // The cell widens one column at a time while the text still sticks out, the column
                // index stays inside the loaded range and the sheet limit, and IsEmptyCell(row, num)
                // holds. It stops at the first column where IsSpanned(row, num) is true.
                while (CreateRuns(ref textRect, ref cellRect, rightToLeft) && num < cachedColWidths.Length + firstCachedCol && num >= firstCachedCol && num <= FlxConsts.Max_Columns + 1 && IsEmptyCell(row, num))
                {
                    // IsSpanned(row, num) is tested inside the body rather than in the loop
                    // condition, so it is only checked for columns that already passed the
                    // emptiness and range tests.
                    if (IsSpanned(row, num)) break;
                    double colWidth = GetColWidthInPoints(num);
                    cellRect.Width += colWidth;
                    // In right-to-left layout this pass grows toward lower x, so X moves left by
                    // the same width that was added; otherwise only the width grows.
                    if (rightToLeft) cellRect.X -= colWidth;
                    // The entry cleared is for the column before num, so the first iteration
                    // clears the entry keyed on col itself.
                    if (spannedCells != null) spannedCells[IdMap0.SetSnapshot(row, num - 1)] = null;

                    num++;
                }
            }

            // The second pass restarts from the column just before col and walks toward column
            // firstCachedCol.
            num = col - 1;
            TAlignSide stopAlignment2 = rightToLeft ? TAlignSide.FastSerializer : TAlignSide.EndPoints;
            if (alignment != stopAlignment2 && CanOverflowLeft(row, col))
            {
                // CreateRuns gets !rightToLeft here, so in left-to-right layout the test is
                // whether the text sticks out past the left edge.
                while (CreateRuns(ref textRect, ref cellRect, !rightToLeft) && num < cachedColWidths.Length + firstCachedCol && num >= firstCachedCol && num <= FlxConsts.Max_Columns + 1 && IsEmptyCell(row, num))
                {
                    if (IsSpanned(row, num)) break;
                    double colWidth2 = GetColWidthInPoints(num);
                    cellRect.Width += colWidth2;
                    // In left-to-right layout growing leftward needs X shifted back; in
                    // right-to-left layout the rectangle already grows that way through the width.
                    if (!rightToLeft) cellRect.X -= colWidth2;
                    // Unlike the first pass, this clears the entry for the absorbed column num
                    // itself.
                    if (spannedCells != null) spannedCells[IdMap0.SetSnapshot(row, num)] = null;
                    num--;
                }
            }
        }

        /// <summary>
        /// Uses strict comparisons, so text that ends exactly on the cell edge counts as fitting
        /// and stops the widening loop.
        /// </summary>
        private bool CreateRuns(ref TUIRectangle textRect, ref TUIRectangle cellRect, bool toLeft)
        {
            if (toLeft)
            {
                return textRect.Left < cellRect.Left;
            }
            return textRect.Right > cellRect.Right;
        }

        /// <summary>
        /// Computes both new ends in one call using percent 100. The result counts from the two
        /// helpers are discarded, and the same variable is reused for both.
        /// </summary>
        protected void OnBufferClosed(int first, int last, out int newFirst, out int newLast, TXlsCellRange range, TUIRectangle bounds, TPrintTitles sizes)
        {
            SetAlignment(first, out newFirst, range, bounds, sizes, 100, out var unused);
            AddInstance(last, out newLast, range, bounds, sizes, 100, out unused);
        }

        /// <summary>
        /// Adjusts only the first index, with percent 100.
        /// </summary>
        private void SendHelpPage(int first, out int newFirst, TXlsCellRange range, TUIRectangle bounds, TPrintTitles sizes)
        {
            SetAlignment(first, out newFirst, range, bounds, sizes, 100, out var _);
        }

        /// <summary>
        /// Adjusts only the last index, with percent 100.
        /// </summary>
        private void TestEmptyArray(int last, out int newLast, TXlsCellRange range, TUIRectangle bounds, TPrintTitles sizes)
        {
            AddInstance(last, out newLast, range, bounds, sizes, 100, out var _);
        }

        /// <summary>
        /// Passes the vertical extents on to Tokenise: range top and bottom (bottom twice), bounds
        /// top, height and bottom, and the print-title first row with LastRowBefore(first).
        /// </summary>
        private void SetAlignment(int first, out int newFirst, TXlsCellRange range, TUIRectangle bounds, TPrintTitles sizes, int percent, out int resultCount)
        {
            Tokenise(first, out newFirst, range.Top, range.Bottom, range.Bottom, bounds.Top, bounds.Height, bounds.Bottom, sizes.FirstRow, sizes.LastRowBefore(first), percent, out resultCount, true);
        }

    }


}
