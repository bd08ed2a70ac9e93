/*
 * Lays out and draws a grid of multi-level category labels for a chart axis, held as cells[row,
 * column]. NotifyClosed fills the grid with text and color, and OnLogout places a cell at the
 * midpoint of its range along the axis. TryMoveTo turns each placed point into a span that reaches
 * the next placed cell and measures the cell's text, then ResolveBuilder gives each column one
 * common thickness and stacks the columns apart. MaybeDestroy, ShouldSwitch and MyMethod then read
 * the finished cells: ShouldSwitch draws divider lines and MyMethod draws the text. Every pass
 * after building and placing skips the grid's last column and any cell with empty text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
    internal partial class TChartRenderer : TBaseChartRenderer
    {
        /// <summary>
        /// Sizes each placed, non-empty label in every column but the last. Along the axis, a
        /// cell's span runs from its own placed coordinate to the cell that FormatCommas finds;
        /// across the axis, its extent comes from the measured text. Cells whose coordinate is
        /// still zero are skipped, so only cells given a position (as OnLogout does) get sized.
        /// </summary>
        private void TryMoveTo(FlexCel.Core.TUIRectangle chartArea, bool firstSide, bool wrapText, TAxisInfo axis, TAxisInfo otherAxis, TAxisCanvas canvas, TCategoryLabelCell[,] cells, FlexCel.Core.InputModel model, FlexCel.Core.TUIRectangle plotArea, FlexCel.Core.TUISize charSize, FlexCel.Core.TUIFont font)
        {
            for (int i = 0; i < cells.GetLength(0); i++)
            for (int f = 0; f < cells.GetLength(1) - 1; f++)
            {
                if (i < cells.GetLength(0) && !string.IsNullOrEmpty(cells[i, f].Text))
                {
                    if (axis.Horizontal)
                    {
                        if (cells[i, f].Rect.Left != 0)
                        {
                            // Example: a cell placed at Left 20 whose next placed cell starts at
                            // Left 50 gets Width 30; with no next cell the span runs to
                            // chartArea.Right.
                            cells[i, f].Rect.Width = FormatCommas(axis.Horizontal, chartArea, cells, i, f).Left - cells[i, f].Rect.Left;
                            FlexCel.Core.TTextAndUnicodeInfo textInfo;
                            // The text is laid out against the WholeDocument coordinate when it
                            // has a value, else against a chart edge: Bottom on the first side,
                            // Top on the other.
                            double position = axis.WholeDocument.IpEndPoint.HasValue ? axis.WholeDocument.IpEndPoint.Value : chartArea.Bottom;
                            if (!firstSide)
                            {
                                position = axis.WholeDocument.DayMap.HasValue ? axis.WholeDocument.DayMap.Value : chartArea.Top;
                            }
                            // RemoveRight measures the text at rotation 0 within the span width
                            // and fills the cell's TextSize, Lines and Descents; textInfo feeds
                            // the line alignment below.
                            FlexCel.Core.TUIRectangle textRect = RemoveRight(canvas, model, plotArea, chartArea, axis, otherAxis, position, font, charSize, cells[i, f].Rect.Left, wrapText, 1, 0, cells[i, f].Rect.Width, cells[i, f].Text, 0, false, 0, out textInfo, out cells[i, f].TextSize, out cells[i, f].Lines, out cells[i, f].Descents);
                            TAlignSide slot = TAlignSide.SrcPtrs;
                            FlexCel.Core.TUIRectangle textBounds;

                            // When the text box is empty or negative, TextRect and the offsets are
                            // not updated and Rect keeps the cross-axis extent it already had.
                            if (!(textRect.Width <= 0 || textRect.Height <= 0))
                            {
                                textBounds = TTextRenderer.AlignLines(out cells[i, f].XOffsets, out cells[i, f].YOffsets, textInfo, TVAlignSide.NegPattern, ref slot, 0, 0, textRect, 0, cells[i, f].TextSize, false, false, 0, 1, cells[i, f].Lines, Workbook.Linespacing, FlexCel.Core.TVFlxAlignment.top, false);
                                cells[i, f].TextRect = TestSeconds(axis, firstSide, charSize, textBounds, textBounds, ref cells[i, f].XOffsets, ref cells[i, f].YOffsets, 0);
                                cells[i, f].TextRect = UpdateRecord(canvas, axis, otherAxis, cells[i, f].TextRect, cells[i, f].Lines, 0, 1, ref cells[i, f].XOffsets, ref cells[i, f].YOffsets);
                                // Only the cross-axis part of Rect comes from the text; X and
                                // Width keep the span computed above.
                                cells[i, f].Rect.Y = cells[i, f].TextRect.Y;
                                cells[i, f].Rect.Height = cells[i, f].TextRect.Height;
                            }
                        }
                    }
                    else
                    {
                        if (cells[i, f].Rect.Bottom != 0)
                        {
                            // For a vertical axis the placed point is the cell's bottom, and the
                            // span grows toward the next placed cell. Example: Bottom 200 with the
                            // next cell's Bottom at 150 gives Height 50, and Y moves from 200 to
                            // 150, so the rectangle covers 150 to 200; with no next cell it
                            // reaches chartArea.Top.
                            cells[i, f].Rect.Height = -FormatCommas(axis.Horizontal, chartArea, cells, i, f).Bottom + cells[i, f].Rect.Bottom;
                            cells[i, f].Rect.Y -= cells[i, f].Rect.Height;
                            FlexCel.Core.TTextAndUnicodeInfo textInfo;
                            double position = axis.WholeDocument.SequentialScan.HasValue ? axis.WholeDocument.SequentialScan.Value : chartArea.Left;
                            if (!firstSide)
                            {
                                position = axis.WholeDocument.Project.HasValue ? axis.WholeDocument.Project.Value : chartArea.Right;
                            }
                            // The text is measured at rotation 90 within the span height, starting
                            // from the cell's new Top.
                            FlexCel.Core.TUIRectangle textRect = RemoveRight(canvas, model, plotArea, chartArea, axis, otherAxis, position, font, charSize, cells[i, f].Rect.Top, wrapText, 1, 0, cells[i, f].Rect.Height, cells[i, f].Text, 90, false, 0, out textInfo, out cells[i, f].TextSize, out cells[i, f].Lines, out cells[i, f].Descents);
                            TAlignSide slot = TAlignSide.EndPoints;
                            if (!(textRect.Width <= 0 || textRect.Height <= 0))
                            {
                                FlexCel.Core.TUIRectangle textBounds = TTextRenderer.AlignLines(out cells[i, f].XOffsets, out cells[i, f].YOffsets, textInfo, TVAlignSide.DeviceSubtype, ref slot, 0, 90, textRect, 0, cells[i, f].TextSize, false, false, 1, 0, cells[i, f].Lines, Workbook.Linespacing, FlexCel.Core.TVFlxAlignment.center, false);
                                cells[i, f].TextRect = TestSeconds(axis, firstSide, charSize, textBounds, textBounds, ref cells[i, f].XOffsets, ref cells[i, f].YOffsets, 0);
                                cells[i, f].TextRect = UpdateRecord(canvas, axis, otherAxis, cells[i, f].TextRect, cells[i, f].Lines, 1, 0, ref cells[i, f].XOffsets, ref cells[i, f].YOffsets);
                                // This mirrors the horizontal case: only X and Width come from the
                                // text, and Y and Height keep the span.
                                cells[i, f].Rect.X = cells[i, f].TextRect.Left;
                                cells[i, f].Rect.Width = cells[i, f].TextRect.Width;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Makes every label in one column equally thick across the axis and pushes each column out
        /// past the columns handled before it. Columns run from the second-to-last down to 0, so
        /// the second-to-last keeps the position TryMoveTo gave it and lower-index columns move
        /// furthest.
        /// </summary>
        private void ResolveBuilder(bool reversed, bool horizontal, TCategoryLabelCell[,] cells, FlexCel.Core.TUIFont font, FlexCel.Core.TUISize charSize)
        {
            double offset = 0;
            // gap is the part of charSize.Height beyond the font's line spacing and descent, and
            // it separates neighbouring columns. For example, a height of 16 with line spacing 12
            // and descent 3 gives a gap of 1.
            double gap = charSize.Height - Canvas.FontLinespacing(font) - Canvas.FontDescent(font);
            for (int i = cells.GetLength(1) - 2; i >= 0; i--)
            {
                // maxSize becomes the largest Height (horizontal axis) or Width (vertical axis)
                // among the column's non-empty cells.
                double maxSize = 0;
                for (int r = 0; r < cells.GetLength(0); r++)
                    if (r < cells.GetLength(0) && !string.IsNullOrEmpty(cells[r, i].Text))
                    {
                        if (horizontal)
                        {
                            if (cells[r, i].Rect.Height > maxSize) maxSize = cells[r, i].Rect.Height;
                        }
                        else if (cells[r, i].Rect.Width > maxSize) maxSize = cells[r, i].Rect.Width;
                    }

                for (int r = 0; r < cells.GetLength(0); r++)
                    if (r < cells.GetLength(0) && !string.IsNullOrEmpty(cells[r, i].Text))
                    {
                        if (horizontal)
                        {
                            // shift is the running offset, positive when reversed and negative
                            // otherwise. TextRect moves by it, and OffsetText receives Rect by
                            // reference together with the line offsets and the same shift.
                            double shift = reversed ? offset : -offset;
                            cells[r, i].TextRect.Height = maxSize;
                            cells[r, i].TextRect.Y += shift;
                            cells[r, i].Rect.Height = maxSize;
                            TTextRenderer.OffsetText(ref cells[r, i].Rect, cells[r, i].XOffsets, cells[r, i].YOffsets, 0, shift);
                        }
                        else
                        {
                            // For a vertical axis the sign is applied as -shift on X, so columns
                            // move in the opposite sense to the horizontal case.
                            double shift = reversed ? offset : -offset;
                            cells[r, i].TextRect.Width = maxSize;
                            cells[r, i].TextRect.X -= shift;
                            cells[r, i].Rect.Width = maxSize;
                            TTextRenderer.OffsetText(ref cells[r, i].Rect, cells[r, i].XOffsets, cells[r, i].YOffsets, -shift, 0);
                        }

                    }

                // A column with no text leaves offset unchanged, so empty levels take no room.
                // Example: if the second-to-last column has maxSize 12 and gap is 2, that column
                // gets shift 0 and the column before it gets a shift of magnitude 14.
                if (maxSize > 0)
                {
                    offset += maxSize + gap;
                }
            }
        }
        /// <summary>
        /// Passes the TextRect of each non-empty label, in every column but the last, to
        /// ContainsSingle together with the canvas, chart area, axis and brush. It walks the
        /// columns in the same order as ResolveBuilder.
        /// </summary>
        private static void MaybeDestroy(TAxisInfo axis, FlexCel.Core.TUIRectangle chartArea, TAxisCanvas canvas, TCategoryLabelCell[,] cells, FlexCel.Core.TUIBrush brush)
        {
            for (int j = cells.GetLength(1) - 2; j >= 0; j--)
            {
                for (int d = 0; d < cells.GetLength(0); d++)
                {
                    TCategoryLabelCell cell = cells[d, j];

                    if (d < cells.GetLength(0) && !string.IsNullOrEmpty(cell.Text))
                    {
                        ContainsSingle(canvas, chartArea, axis, brush, cells[d, j].TextRect);
                    }
                }
            }
        }
        /// <summary>
        /// Draws each non-empty label's text from the layout stored in its cell: TextSize, Lines,
        /// Descents and the X and Y offsets set by TryMoveTo and ResolveBuilder. Horizontal axes
        /// draw the text unrotated, centred and top-aligned; vertical axes draw it at 90 degrees,
        /// left-aligned and vertically centred.
        /// </summary>
        private void MyMethod(FlexCel.Core.TUIFont font, FlexCel.Core.TUITextDecoration decoration, FlexCel.Core.TUIRectangle clipArea, FlexCel.Core.InputModel model, TAxisCanvas canvas, TCategoryLabelCell[,] cells, bool horizontal)
        {
            for (int c = cells.GetLength(1) - 2; c >= 0; c--)
            {
                for (int r = 0; r < cells.GetLength(0); r++)
                {
                    TCategoryLabelCell cell = cells[r, c];

                    if (r < cells.GetLength(0) && !string.IsNullOrEmpty(cell.Text))
                    {
                        FlexCel.Core.TUIRectangle cellRect = cell.Rect;
                        double rotation = horizontal ? 0 : 90;
                        FlexCel.Core.THFlxAlignment hAlign = horizontal ? FlexCel.Core.THFlxAlignment.center : FlexCel.Core.THFlxAlignment.left;
                        FlexCel.Core.TVFlxAlignment vAlign = horizontal ? FlexCel.Core.TVFlxAlignment.top : FlexCel.Core.TVFlxAlignment.center;
                        // Saving and restoring the renderer's Canvas state in try/finally keeps
                        // any state change made during one draw from reaching the next label, even
                        // when DrawText throws.
                        Canvas.SaveState();
                        try
                        {
                            TTextRenderer.DrawText(Workbook, canvas.Canvas, model, Zoom, RETURN, cell.Rect, clipArea, cellRect, cell.Rect, 0, hAlign, vAlign, rotation, cell.Color, new TSubSuperscript(FlexCel.Core.TFlxFontStyles.None), cell.TextSize, cell.Lines, font, decoration, cell.Descents, cell.XOffsets, cell.YOffsets, 1);
                        }
                        finally
                        {
                            Canvas.RestoreState();
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Draws divider lines between category labels. Each line starts at the axis line for
        /// crossValue and ends at the near or far edge of a label, depending on reversed. A HashSet
        /// of coordinates draws each exact coordinate once; because column 0 is walked first,
        /// deeper columns skip any divider that falls on a coordinate already used.
        /// </summary>
        private void ShouldSwitch(FlexCel.Core.TUIRectangle chartArea, bool reversed, TAxisInfo axis, TAxisInfo otherAxis, TAxisCanvas canvas, TCategoryLabelCell[,] cells, double crossValue)
        {
            // axisPos is where every divider starts: crossValue mapped through MirrorCoordinate.
            double axisPos = canvas.MirrorCoordinate(axis, otherAxis, crossValue, !axis.Horizontal);
            System.Collections.Generic.HashSet<double> drawnLines = new System.Collections.Generic.HashSet<double>();
            // The pen is disposed when the using block ends, after every line has been drawn.
            using (FlexCel.Core.TUIPen pen = GetAxisLinePen(axis.UncachedChunk))
            {
                for (int c = 0; c < cells.GetLength(1) - 1; c++)
                {
                    for (int r = 0; r < cells.GetLength(0); r++)
                    {
                        if (r < cells.GetLength(0) && !string.IsNullOrEmpty(cells[r, c].Text))
                        {
                            if (axis.Horizontal)
                            {
                                // A horizontal axis gets a vertical divider at the label's
                                // mirrored left edge. It ends at the label's Bottom when reversed
                                // and at its Top otherwise.
                                double lineX = canvas.MirrorCoordinate(axis, otherAxis, cells[r, c].Rect.Left, true);
                                if (!drawnLines.Contains(lineX))
                                {
                                    drawnLines.Add(lineX);
                                    double lineStart = axisPos;
                                    double lineEnd = reversed ? cells[r, c].Rect.Bottom : cells[r, c].Rect.Top;
                                    canvas.Canvas.DrawLine(pen, lineX, lineStart, lineX, lineEnd);
                                }
                            }
                            else
                            {
                                // A vertical axis gets a horizontal divider at the label's
                                // mirrored bottom edge. It ends at the label's Left when reversed
                                // and at its Right otherwise.
                                double lineY = canvas.MirrorCoordinate(axis, otherAxis, cells[r, c].Rect.Bottom, false);
                                if (!drawnLines.Contains(lineY))
                                {
                                    drawnLines.Add(lineY);
                                    double lineStart = axisPos;
                                    double lineEnd = reversed ? cells[r, c].Rect.Left : cells[r, c].Rect.Right;
                                    canvas.Canvas.DrawLine(pen, lineStart, lineY, lineEnd, lineY);
                                }
                            }
                        }
                    }
                    // Once column 0 is done, both chart edges also get dividers. They end at the
                    // edge of the rectangle FormatCommas returns for cell [0, 0], which is either
                    // the first placed cell in a later row or a zero-size rectangle at a chart
                    // corner.
                    if (c == 0)
                    {
                        FlexCel.Core.TUIRectangle firstCell = FormatCommas(axis.Horizontal, chartArea, cells, 0, 0);
                        if (axis.Horizontal)
                        {
                            double edgeEnd = reversed ? firstCell.Bottom : firstCell.Top;
                            double lineStart = axisPos;
                            if (!drawnLines.Contains(chartArea.Left))
                            {
                                canvas.Canvas.DrawLine(pen, chartArea.Left, lineStart, chartArea.Left, edgeEnd);
                                drawnLines.Add(chartArea.Left);
                            }
                            if (!drawnLines.Contains(chartArea.Right))
                            {
                                canvas.Canvas.DrawLine(pen, chartArea.Right, lineStart, chartArea.Right, edgeEnd);
                                drawnLines.Add(chartArea.Right);
                            }
                        }
                        else
                        {
                            double edgeEnd = reversed ? firstCell.Left : firstCell.Right;
                            double lineStart = axisPos;
                            if (!drawnLines.Contains(chartArea.Top))
                            {
                                canvas.Canvas.DrawLine(pen, lineStart, chartArea.Top, edgeEnd, chartArea.Top);
                                drawnLines.Add(chartArea.Top);
                            }
                            if (!drawnLines.Contains(chartArea.Bottom))
                            {
                                canvas.Canvas.DrawLine(pen, lineStart, chartArea.Bottom, edgeEnd, chartArea.Bottom);
                                drawnLines.Add(chartArea.Bottom);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Finds the rectangle at which a label's span ends. It walks the rows after row, and
        /// within each row the columns from col down to 0, and returns the first cell that
        /// LeaseIdHeader does not reject. If no cell qualifies, it returns a zero-size rectangle at
        /// the chart's bottom-right corner when the flag is true, or at its top-left otherwise.
        /// Example: for row 2, col 1 it checks [3,1], [3,0], [4,1], [4,0] and so on.
        /// </summary>
        private static FlexCel.Core.TUIRectangle FormatCommas(bool vertical, FlexCel.Core.TUIRectangle chartArea, TCategoryLabelCell[,] cells, int row, int col)
        {
            for (int i = row + 1; i < cells.GetLength(0); i++)
            {
                for (int d = col; d >= 0; d--)
                {
                    if (!LeaseIdHeader(cells[i, d], vertical)) return cells[i, d].Rect;
                }
            }
            if (vertical)
            {
                return new FlexCel.Core.TUIRectangle(chartArea.Right, chartArea.Bottom, 0, 0);
            }
            return new FlexCel.Core.TUIRectangle(chartArea.Left, chartArea.Top, 0, 0);
        }
        /// <summary>
        /// Returns true for cells that cannot end a span: a cell with empty text, or a cell whose
        /// coordinate is still zero in the checked direction (Left when the flag is true, Top
        /// otherwise).
        /// </summary>
        private static bool LeaseIdHeader(TCategoryLabelCell cell, bool vertical)
        {
            if (string.IsNullOrEmpty(cell.Text)) return true;
            if (vertical && cell.Rect.Left == 0) return true;
            if (!vertical && cell.Rect.Top == 0) return true;
            return false;
        }
        /// <summary>
        /// Places the first count columns of one row as zero-size rectangles at the midpoint of
        /// start and end along the axis; empty cells and a row outside the grid are left alone.
        /// Example: start 10 and end 30 give 20, used as X on a horizontal axis or as Y on a
        /// vertical one. TryMoveTo and FormatCommas treat coordinate 0 as unplaced, so a midpoint
        /// of exactly 0 counts as unplaced.
        /// </summary>
        private static void OnLogout(TAxisInfo axis, int count, int row, TCategoryLabelCell[,] cells, double start, double end)
        {
            for (int i = 0; i < count; i++)
            {
                if (row < cells.GetLength(0) && !string.IsNullOrEmpty(cells[row, i].Text))
                {
                    if (axis.Horizontal)
                    {
                        cells[row, i].Rect = new FlexCel.Core.TUIRectangle((start + end) / 2, 0, 0, 0);
                    }
                    else
                    {
                        cells[row, i].Rect = new FlexCel.Core.TUIRectangle(0, (start + end) / 2, 0, 0);
                    }
                }
            }
        }
        /// <summary>
        /// Returns CreateSocket's answer for whether the axis has category labels. When it is true,
        /// cells gets the dimensions of axis.Cstyle; otherwise cells stays null.
        /// </summary>
        private bool NotifyClosed(TAxisInfo axis, double scale, double minValue, double spacing, FlexCel.Core.TUISize charSize, double limit, out TCategoryLabelCell[,] cells)
        {
            bool hasLabels = CreateSocket(axis);
            cells = null;
            if (hasLabels)
            {
                cells = new TCategoryLabelCell[axis.Cstyle.GetLength(0), axis.Cstyle.GetLength(1)];
                for (int c = 0; c < axis.Cstyle.GetLength(0); c++)
                {
                    for (int e = 0; e < axis.Cstyle.GetLength(1); e++)
                    {
                        int index;
                        // AddProperty's arguments do not include e, so for any row c either every
                        // column gets a new cell or none does. Cells that are not created keep the
                        // array's default value. Text and color come from Repeat2, which is passed
                        // "\n".
                        if (!AddProperty(axis, c, charSize, spacing, limit, out index))
                        {
                            FlexCel.Core.TUIColor color;
                            string text;
                            Repeat2(axis, c, e, "\n", scale, out color, out text);
                            cells[c, e] = new TCategoryLabelCell();
                            cells[c, e].Text = text;
                            cells[c, e].Color = color;
                        }
                    }
                }
            }
            return hasLabels;
        }
    }
}
