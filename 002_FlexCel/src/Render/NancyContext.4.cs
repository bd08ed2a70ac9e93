/*
 * Draws the borders and grid lines of a cell range onto ZeroPosition in two passes. SetRole goes
 * row by row and draws top edges, and Resume goes column by column and draws left edges. Both
 * passes join adjacent cells that share colour and style into one run, which HashAttribute draws
 * when the run ends. Advance, Benefits, CreateSocket and Invariants lengthen or shorten each run's
 * ends where it meets double borders or double diagonals. GetPrimaryKeys and TestFindNulls decide
 * where a run must split; they read AwaitStatement arrays that carry the previous row's or
 * column's Left and Top styles. GetMapping calls SetRole and then Resume with one pen and returns
 * the extent reached.
 */
using System;

using FlexCel.Core;
using FlexCel.Report;
using FlexCel.XlsAdapter;
using System.Drawing;

namespace FlexCel.Render

{
	/// <summary>
	/// This class is GDI+ independent.
	/// </summary>
	internal partial class NancyContext : ServiceRemoved
	{
        #region Misc Functions
        /// <summary>
        /// Measures how far a run's end extends or retracts at a corner. It reads the cell at
        /// (row1, col1) and, when inside the sheet bounds, the cell shifted by the deltas row2 and
        /// col2, then takes the width each one reports for side through IsProtocolUrl. total is the
        /// larger of the two widths. With translateCoords all three values are negated and
        /// shortened further, so the end retracts. Otherwise the values shrink by two gaps when
        /// double borders meet.
        /// </summary>
        private void Advance(int row1, int col1, int row2, int col2, TXlsCellRange range, PortsHelper side, PortsHelper thisSide, TFlxBorderStyle lineStyle, bool translateCoords, out TFlxBorders border1, out double border1Width, out TFlxBorders border2, out double border2Width, out double total)
        {
            border1 = ReadStartArray(row1, col1, range);
            border1Width = IsProtocolUrl(border1, side);

            border2 = null;
            // Here row2 and col2 are deltas, not coordinates: HashAttribute passes offset -1 as
            // one of them, so the second cell is the neighbour above or to the left. When that
            // cell falls outside 1..Max+1, border2 stays null.
            if (row1 + row2 >= 1 && row1 + row2 <= FlxConsts.Max_Rows + 1 && col1 + col2 >= 1 && col1 + col2 <= FlxConsts.Max_Columns + 1)
                 border2 = ReadStartArray(row1 + row2, col1 + col2, range);

            // With no neighbour, border2Width falls back to border1Width, so total equals
            // border1Width.
            border2Width = border1Width; 
            if (border2 != null)
                border2Width = IsProtocolUrl(border2, side);

            total = Math.Max(border2Width, border1Width);

            if (translateCoords)
            {
                // Example: with pen width 1 and total 2, total becomes -2.36, which pulls the end
                // back past the corner instead of reaching it.
                total = -total - 0.36 * TrialsCount;
                border2Width = -border2Width - 0.36 * TrialsCount;
                border1Width = -border1Width - 0.36 * TrialsCount;
            }
            else
            {
                bool b1dbl = KeyDown4(border1, side).Style == TFlxBorderStyle.Double;
                bool b2dbl = border2 != null && KeyDown4(border2, side).Style == TFlxBorderStyle.Double;

                //When only one of the borders is double, check the neighbouring cell.
                bool b2dbl2 = false;
                // The cell across the corner is checked through Benefits only when exactly one of
                // the two meeting borders is double and the run itself is not double.
                if (lineStyle != TFlxBorderStyle.Double && (b2dbl ^ b1dbl))
                    b2dbl2 = Benefits(row1, col1, range, side, thisSide);

                // Any two doubles among this cell, its neighbour and the cell across the corner
                // shrink every extension by 2*ProxyType.
                if (b1dbl && b2dbl || b1dbl && b2dbl2 || b2dbl && b2dbl2)
                {
                    double offset = 2 * ProxyType;
                    total -= offset;
                    border2Width -= offset;
                    border1Width -= offset;
                }
            }
        }
        /// <summary>
        /// Looks one cell away in the direction named by side and reports whether that cell's
        /// thisSide border is double. CharRight looks left, ReaderType right, Results up and
        /// PollRate down. A neighbour outside the sheet bounds returns false. Any other side value
        /// leaves both deltas at zero, so the cell itself is checked.
        /// </summary>
        private bool Benefits(int row, int col, TXlsCellRange range, PortsHelper side, PortsHelper thisSide)
        {
            int dRow = 0;
            int dCol = 0;

            switch (side)
            {
                case PortsHelper.CharRight: dCol = -1; break;
                case PortsHelper.ReaderType: dCol = +1; break;
                case PortsHelper.Results: dRow = -1; break;
                case PortsHelper.PollRate: dRow = +1;  break;
            }
            
            if (row + dRow >= 1 && row + dRow <= FlxConsts.Max_Rows + 1 && col + dCol >= 1 && col + dCol <= FlxConsts.Max_Columns + 1)
            {
                TFlxBorders nextBorders = ReadStartArray(row + dRow, col + dCol, range);
                return KeyDown4(nextBorders, thisSide).Style == TFlxBorderStyle.Double;
            }

            return false;
        }

        /// <summary>
        /// Used only for double runs. When exactly one of the two meeting borders is double, the
        /// line on the other side takes that border's full width, and the line on the double side
        /// is shortened by 2*ProxyType. Example: widths 3 and 1 with only border1 double become
        /// border1Width 3 - 2*ProxyType and border2Width 3. When both or neither are double, the
        /// widths stay as Advance computed them.
        /// </summary>
        private void CreateSocket(TFlxBorders border1, TFlxBorders border2, PortsHelper side, ref double border1Width, ref double border2Width)
        {
            bool b1dbl = KeyDown4(border1, side).Style == TFlxBorderStyle.Double;
            bool b2dbl = border2 != null && KeyDown4(border2, side).Style == TFlxBorderStyle.Double;

            if (b1dbl && !b2dbl)
            {
                double offset = 2 * ProxyType;
                border2Width = border1Width;
                border1Width -= offset;
            }
            else if (b2dbl && !b1dbl)
            {
                double offset = 2 * ProxyType;
                border1Width = border2Width;
                border2Width -= offset;
            }
        }
        
        //Moves the border inwards when the cell has a double diagonal that starts at this corner.
        private void Invariants(int row, int col, TFlxBorders thisBorder, TFlxDiagonalBorder diagonal, PortsHelper verticalSide, PortsHelper horizontalSide, ref double borderWidth)
        {
            // Nothing changes unless this cell has a diagonal in the requested direction, drawn in
            // double style; Both counts for either direction.
            if (thisBorder == null) return;
            if (thisBorder.DiagonalStyle != TFlxDiagonalBorder.Both && thisBorder.DiagonalStyle != diagonal) return;
            if (thisBorder.Diagonal.Style != TFlxBorderStyle.Double) return;

            TXlsCellRange mergeRange = null;
            bool isVisibleInMergeRange = false;
            if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1)
                mergeRange = RebuildTree(row, col, out isVisibleInMergeRange);

            // Inside a visible merged block, only the cell at the matching corner retracts, and
            // every other cell returns early. Outside a merged block, the retraction always
            // applies.
            if (mergeRange != null && isVisibleInMergeRange)
            {
                switch (horizontalSide)
                {
                    case PortsHelper.CharRight:
                        if (col != mergeRange.Left) return;
                        break;
                    case PortsHelper.ReaderType:
                        if (col != mergeRange.Right) return;
                        break;
                    default:
                        // horizontalSide must be CharRight or ReaderType, and verticalSide must be
                        // Results or PollRate; any other value raises an internal error.
                        FlxMessages.ThrowException(FlxErr.ErrInternal);
                        break;
                }

                switch (verticalSide)
                {
                    case PortsHelper.Results:
                        if (row != mergeRange.Top) return;
                        break;
                    case PortsHelper.PollRate:
                        if (row != mergeRange.Bottom) return;
                        break;
                    default:
                        FlxMessages.ThrowException(FlxErr.ErrInternal);
                        break;
                }
            }

            // Shortens the end by ProcessId, the same gap NameContains leaves between the two
            // parallel diagonal lines.
            borderWidth -= ProcessId;
        }

        /// <summary>
        /// Draws one run from (x1,y1) to (x2,y2) after setting the pen to color and style. The
        /// start corner is judged from cell (row1,col1) and the end corner from (row2,col2). offset
        /// is the delta to the neighbouring row, for horizontal runs, or column, for vertical runs,
        /// that shares the edge; both callers pass -1. translateStart and translateEnd switch each
        /// end to Advance's retracting mode. Every x coordinate goes through KeyFrameBlock together
        /// with mirrorWidth.
        /// </summary>
        private void HashAttribute(int row1, int col1, int row2, int col2, int offset, TXlsCellRange range, PortsHelper thisSide, TUIPen pen, TUIColor color, TFlxBorderStyle style, double x1, double y1, double x2, double y2, bool horizontal, bool translateStart, bool translateEnd, double mirrorWidth)
        {
            IsRedirectable(pen, color, style);

            TFlxBorders endBorder1;
            double endWidth1;
            TFlxBorders endBorder2;
            double endWidth2;
            double endTotal;
            TFlxBorders startBorder1;
            double startWidth1;
            TFlxBorders startBorder2;
            double startWidth2;
            double startTotal;

            if (horizontal)
            {
                Advance(row2, col2, offset, 0, range, PortsHelper.ReaderType, thisSide, style, translateEnd, out endBorder1, out endWidth1, out endBorder2, out endWidth2, out endTotal);
                Advance(row1, col1, offset, 0, range, PortsHelper.CharRight, thisSide, style, translateStart, out startBorder1, out startWidth1, out startBorder2, out startWidth2, out startTotal);

                // A double border is drawn as two parallel lines on either side of y1. With offset
                // -1, the line at y1 - ProxyType uses the widths of border2, the row above, and
                // the line at y1 + ProxyType uses border1's widths.
                if (style == TFlxBorderStyle.Double)
                {
                    CreateSocket(startBorder1, startBorder2, PortsHelper.CharRight, ref startWidth1, ref startWidth2);
                    CreateSocket(endBorder1, endBorder2, PortsHelper.ReaderType, ref endWidth1, ref endWidth2);

                    // Each end is then retracted when the cell whose corner it touches has a
                    // double diagonal starting there; row2 - 1 addresses the row above, for the
                    // upper line.
                    Invariants(row2, col1, startBorder1, TFlxDiagonalBorder.DiagDown, PortsHelper.Results, PortsHelper.CharRight, ref startWidth1);
                    Invariants(row2, col2, endBorder1, TFlxDiagonalBorder.DiagUp, PortsHelper.Results, PortsHelper.ReaderType, ref endWidth1);
                    Invariants(row2 - 1, col1, startBorder2, TFlxDiagonalBorder.DiagUp, PortsHelper.PollRate, PortsHelper.CharRight, ref startWidth2);
                    Invariants(row2 - 1, col2, endBorder2, TFlxDiagonalBorder.DiagDown, PortsHelper.PollRate, PortsHelper.ReaderType, ref endWidth2);

                    ZeroPosition.IsEnabled(pen, KeyFrameBlock(x1 - startWidth2, mirrorWidth), y1 + offset * ProxyType, KeyFrameBlock(x2 + endWidth2, mirrorWidth), y2 + offset * ProxyType);
                    ZeroPosition.IsEnabled(pen, KeyFrameBlock(x1 - startWidth1, mirrorWidth), y1 - offset * ProxyType, KeyFrameBlock(x2 + endWidth1, mirrorWidth), y2 - offset * ProxyType);
                    return;
                }

                // A single line extends at each end by the larger of the two meeting widths.
                ZeroPosition.IsEnabled(pen, KeyFrameBlock(x1 - startTotal, mirrorWidth), y1, KeyFrameBlock(x2 + endTotal, mirrorWidth), y2);
                return;
            }

            // Vertical runs follow the same steps with rows and columns swapped: the column delta
            // carries offset, and the ends use Results and PollRate.
            Advance(row2, col2, 0, offset, range, PortsHelper.PollRate, thisSide, style, translateEnd, out endBorder1, out endWidth1, out endBorder2, out endWidth2, out endTotal);
            Advance(row1, col1, 0, offset, range, PortsHelper.Results, thisSide, style, translateStart, out startBorder1, out startWidth1, out startBorder2, out startWidth2, out startTotal);

            if (style == TFlxBorderStyle.Double)
            {
                CreateSocket(startBorder1, startBorder2, PortsHelper.Results, ref startWidth1, ref startWidth2);
                CreateSocket(endBorder1, endBorder2, PortsHelper.PollRate, ref endWidth1, ref endWidth2);

                Invariants(row1, col2, startBorder1, TFlxDiagonalBorder.DiagDown, PortsHelper.Results, PortsHelper.CharRight, ref startWidth1);
                Invariants(row2, col2, endBorder1, TFlxDiagonalBorder.DiagUp, PortsHelper.PollRate, PortsHelper.CharRight, ref endWidth1);
                Invariants(row1, col2 - 1, startBorder2, TFlxDiagonalBorder.DiagUp, PortsHelper.Results, PortsHelper.ReaderType, ref startWidth2);
                Invariants(row2, col2 - 1, endBorder2, TFlxDiagonalBorder.DiagDown, PortsHelper.PollRate, PortsHelper.ReaderType, ref endWidth2);

                // With offset -1, the left line at x1 - ProxyType uses the widths of border2 from
                // the column to the left, and the right line uses border1's widths.
                ZeroPosition.IsEnabled(pen, KeyFrameBlock(x1 - offset * ProxyType, mirrorWidth), y1 - startWidth1, KeyFrameBlock(x2 - offset * ProxyType, mirrorWidth), y2 + endWidth1);
                ZeroPosition.IsEnabled(pen, KeyFrameBlock(x1 + offset * ProxyType, mirrorWidth), y1 - startWidth2, KeyFrameBlock(x2 + offset * ProxyType, mirrorWidth), y2 + endWidth2);
                return;
            }

            ZeroPosition.IsEnabled(pen, KeyFrameBlock(x1, mirrorWidth), y1 - startTotal, KeyFrameBlock(x2, mirrorWidth), y2 + endTotal);
        }

        #endregion
        
        /// <summary>
        /// Draws all borders and grid lines of range inside limits with one black pen of width
        /// TrialsCount. The horizontal pass runs first, then the vertical pass, which also reports
        /// where it stopped. newTop and newLeft give that stopping point relative to the top-left
        /// corner of limits. The pen is disposed after both passes.
        /// </summary>
        internal void GetMapping(TXlsCellRange range, TUIRectangle limits, NotMatcher mappingDictionary, out double newTop, out double newLeft, bool resizeMapping)
        {
            using (TUIPen pen = TUIPen.Create(Colors.Black, TrialsCount))
            {
                SetRole(range, limits, pen, resizeMapping);
                double lBottom;
                double lLeft;

                Resume(range, limits, limits.Right, pen, mappingDictionary, resizeMapping, out lBottom, out lLeft);

                newTop = lBottom - limits.Top;
                newLeft = lLeft - limits.Left;
            }
            return;
        }
        /// <summary>
        /// Horizontal pass. For each row from range.Top to range.Bottom + 1 it walks the columns
        /// and handles each cell's top edge, so the extra row yields the range's bottom edge. Each
        /// cell's diagonals are also drawn here through SetupInsert. The row loop stops once y
        /// passes limits.Bottom, and the column loop once left passes limits.Right.
        /// </summary>
        private void SetRole(TXlsCellRange range, TUIRectangle limits, TUIPen pen, bool resizeMapping)
        {
            int row = range.Top;
            int col = 0;
            double y = limits.Top;
            double left = limits.Left;

            // Remembers, for each column, whether the previous row reported a visible border, so
            // the grid line beside that border is skipped.
            bool[] lastVisible = new bool[range.ColCount + 1]; //Index: col - range.Left
            // Each slot holds the Left (Newest) and Top (MsftPersonData) styles of the last row
            // processed in that column. Slot 0 stands before the first column, so c - 1 is always
            // a valid index.
            AwaitStatement[] alreadyDrawn = new AwaitStatement[range.ColCount + 1]; //Index: col - range.Left + 1
            
            for (row = range.Top; row <= range.Bottom + 1; row++)
            {
                col = range.Left;
                left = limits.Left;

                double leftOfMergedBlock = left;
                int cOfMergedBlock = col;
                bool bottomOfMergedBlock = false;
                TUIColor borderColor = Colors.White;
                TFlxBorderStyle borderStyle = TFlxBorderStyle.None;
                bool lastWasDrawn = false;

                int rightEdge = Math.Min(range.Right, FlxConsts.Max_Columns + 1);
                bool lastDiagonal = false;

                // The loop runs one column past rightEdge. That column has no borders and
                // mustBeDrawn false, which closes any run still open at the end of the row.
                for (col = range.Left; col <= rightEdge + 1; col++)
                {
                    TXlsCellRange mergeRange = null;
                    bool isVisibleInMergeRange;
                    if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1)
                        mergeRange = RebuildTree(row, col, out isVisibleInMergeRange);

                    // The defaults describe a grid line: colour IsLocal and style Hair.
                    TUIColor clr = IsLocal;
                    TFlxBorderStyle style = TFlxBorderStyle.Hair;
                    
                    bool mustBeDrawn = false;
                    bool isDesigner = false;
                    bool useBorders = false;

                    TFlxBorders borders = null;
                    AwaitStatement prev = default(AwaitStatement);
                    if (col <= rightEdge)
                    {
                        bool isBorderVisible;

                        borders = InsertChild(row, col, true, range, out isBorderVisible);
                        int c = col - range.Left + 1;

                        // prev keeps the row above's styles before this row overwrites the slot.
                        // alreadyDrawn[c - 1] already holds this row's left neighbour.
                        prev = alreadyDrawn[c];
                        alreadyDrawn[c].Newest = borders.Left.Style;
                        alreadyDrawn[c].MsftPersonData = borders.Top.Style;

                        SetupInsert(pen, borders, left, y, row, col, range, mergeRange);
                        // A true result forces the current run to split at this cell even when
                        // colour and style match. isDesigner tells whether a run ending here must
                        // retract its end.
                        useBorders = GetPrimaryKeys(borders, ref prev, ref alreadyDrawn[c - 1], true, ref lastDiagonal, out isDesigner);
                        
                        bool drawBorderAsPrinted = this.Filesystem;
                        // The printed grid line is dropped where this cell, or the cell above it
                        // in the same column, reports a visible border.
                        if (isBorderVisible || lastVisible[col - range.Left]) drawBorderAsPrinted = false;
                        lastVisible[col - range.Left] = isBorderVisible;
                        int lastRow = resizeMapping ? range.Bottom + 1 : range.Bottom;

                        // Grid lines are never drawn on the range's top edge, and are drawn on its
                        // bottom edge only when resizeMapping is set.
                        mustBeDrawn = drawBorderAsPrinted &&
                            (row > range.Top && row <= lastRow);
                        
                        style = borders.Top.Style;

                        // An explicit top border is always drawn, in its own colour and style,
                        // whatever the grid-line settings.
                        if (style != TFlxBorderStyle.None) 
                        {
                            clr = FirstReadMore(borders.Top.Color);
                            mustBeDrawn = true;
                        }
                    }
                    else mustBeDrawn = false;

                    // Rows of a merged block below its top row get no top edge, so the block's
                    // interior stays clear.
                    if (mergeRange != null && mergeRange.Top < row)
                        mustBeDrawn = false;

                    //Here we will close the drawing if next cell has a different border, and open a new one if, after closing, the next one is different.
                    bool closeAndOpenBorder = clr != borderColor || style != borderStyle || useBorders;
                    
                    // Example: if columns 3 and 4 share a thin top border and column 5 has none, a
                    // run opens at 3 and closes at 5. It is drawn as one line from the left of
                    // column 3 to the left of column 5, with end cell col - 1 = 4.
                    if (lastWasDrawn && (!mustBeDrawn || closeAndOpenBorder))
                        HashAttribute(row, cOfMergedBlock, row, col - 1, -1, range, PortsHelper.Results, pen, borderColor, borderStyle, leftOfMergedBlock, y, left, y, true, bottomOfMergedBlock, isDesigner, limits.Left + limits.Right);

                    // Opening a run records its starting x and column. It then asks GetPrimaryKeys
                    // whether the start must retract, leaving lastDiagonal untouched; useSidePrev
                    // false compares against this cell's own top style.
                    if (mustBeDrawn && (!lastWasDrawn || closeAndOpenBorder))
                    {
                        leftOfMergedBlock = left;
                        cOfMergedBlock = col;

                        bool drawThis = false;
                        if (borders != null)
                            GetPrimaryKeys(borders, ref prev, ref alreadyDrawn[col - range.Left + 1 - 1], false, ref drawThis, out bottomOfMergedBlock);
                    }

                    lastWasDrawn = mustBeDrawn;
                    borderColor = clr;
                    borderStyle = style;

                    if (left > limits.Right) break;
                    
                    // Widths from ParsePaths are added only for columns inside the range, so the
                    // extra closing column adds nothing.
                    if (col <= range.Right)
                    {
                        left = left + ParsePaths(col);
                    }
                }
                if (y > limits.Bottom) break;
                if (row <= range.Bottom)
                {
                    y = y + TranslateTake(row);
                }
            }
        }
        /// <summary>
        /// Vertical pass, the transpose of SetRole. For each column from range.Left to range.Right
        /// + 1 it walks the rows and handles each cell's left edge. Runs are joined the same way,
        /// and TestFindNulls decides splits and retractions. A left edge is also skipped when
        /// mappingDictionary contains the key Topics.LoadFullName builds for the cell to its left.
        /// On return, x and y hold the position where the walk stopped.
        /// </summary>
        private void Resume(TXlsCellRange range, TUIRectangle rect, double rightLimit, TUIPen pen, NotMatcher mappingDictionary, bool resizeMapping, out double y, out double x)
        {
            int col = range.Left;
            int row = 0;
            
            x = rect.Left;
            y = rect.Top;

            bool[] lastVisible = new bool[range.RowCount + 1]; //Index: row - range.Top
            // Slot r holds the Left and Top styles of the previous column at that row; slot 0
            // stands before the first row.
            AwaitStatement[] alreadyDrawn = new AwaitStatement[range.RowCount + 1]; //Index: row - range.Top + 1
            for (col = range.Left; col <= range.Right + 1; col++)
            {
                row = range.Top;
                y = rect.Top;
                
                double topOfMergedBlock = y;
                int rOfMergedBlock = row;
                bool startReduced = false;
                TUIColor borderColor = Colors.White;
                TFlxBorderStyle borderStyle = TFlxBorderStyle.None;
                bool lastWasDrawn = false;

                int bottomEdge = Math.Min(range.Bottom, FlxConsts.Max_Rows + 1);

                bool lastDiagonal = false;
                for (row = range.Top; row <= bottomEdge + 1; row++)
                {
                    TXlsCellRange mergeRange = null;
                    bool isVisibleInMergeRange;
                    if (col <= FlxConsts.Max_Columns + 1 && row <= FlxConsts.Max_Rows + 1)
                        mergeRange = RebuildTree(row, col, out isVisibleInMergeRange);

                    TUIColor clr = IsLocal;
                    TFlxBorderStyle style = TFlxBorderStyle.Hair;
                    
                    bool drawThis = false;
                    bool useBorders = false;
                    bool endReduced = false;
                    
                    TFlxBorders borders = null;
                    AwaitStatement prev = default(AwaitStatement);
                    if (row <= bottomEdge)
                    {
                        bool isBorderVisible;

                        borders = InsertChild(row, col, true, range, out isBorderVisible);
                        int r = row - range.Top + 1;

                        prev = alreadyDrawn[r];
                        alreadyDrawn[r].Newest = borders.Left.Style;
                        alreadyDrawn[r].MsftPersonData = borders.Top.Style;

                        // sidePrev is the cell above in this column, already updated in this pass;
                        // prev is the same row in the previous column. endReduced tells whether a
                        // run closing here retracts its end.
                        useBorders = TestFindNulls(borders, ref alreadyDrawn[r - 1], ref prev, true, ref lastDiagonal, out endReduced);
                        
                        bool drawBorderAsPrinted = this.Filesystem;
                        if (isBorderVisible || lastVisible[row - range.Top]) drawBorderAsPrinted = false;
                        lastVisible[row - range.Top] = isBorderVisible;
                        int lastCol = resizeMapping ? range.Right + 1 : range.Right;

                        // Grid lines skip the range's left edge and include its right edge only
                        // when resizeMapping is set.
                        drawThis = drawBorderAsPrinted &&
                            (col > range.Left && col <= lastCol);

                        style = borders.Left.Style;

                        if (style != TFlxBorderStyle.None)
                        {
                            clr = FirstReadMore(borders.Left.Color);
                            drawThis = true;
                        }

                        // The check col > 1 keeps the looked-up cell inside the sheet.
                        if (col > 1 && drawThis && mappingDictionary.ContainsKey(Topics.LoadFullName(row, col - 1)))
                            drawThis = false;
                    }
                    else
                        drawThis = false;

                    // Columns of a merged block to the right of its left column draw no left edge.
                    if (mergeRange != null && mergeRange.Left < col)
                        drawThis = false;

                    bool closeAndOpenBorder = clr != borderColor || style != borderStyle || useBorders;

                    // Offset -1 makes Advance compare against the column to the left. x stays
                    // fixed, and the run spans from topOfMergedBlock to the current y.
                    if (lastWasDrawn && (!drawThis || closeAndOpenBorder))
                        HashAttribute(rOfMergedBlock, col, row - 1, col, -1, range, PortsHelper.CharRight, pen, borderColor, borderStyle, x, topOfMergedBlock, x, y, false, startReduced, endReduced, rect.Left + rect.Right);

                    if (drawThis && (!lastWasDrawn || closeAndOpenBorder))
                    {
                        topOfMergedBlock = y;
                        rOfMergedBlock = row;
                        bool ignoredDiagonal = false;
                        if (borders != null)
                            TestFindNulls(borders, ref alreadyDrawn[row - range.Top + 1 - 1], ref prev, false, ref ignoredDiagonal, out startReduced);
                    }

                    lastWasDrawn = drawThis;
                    borderColor = clr;
                    borderStyle = style;

                    if (y > rect.Bottom) break;

                    if (row <= range.Bottom)
                        y = y + TranslateTake(row);
                }
                if (x > rect.Right) break;
                if (col <= range.Right)
                    x = x + ParsePaths(col);
            }
        }
     
        #region Number functions
        /// <summary>
        /// Decides, for the horizontal pass, whether a run must split at this cell. It returns true
        /// at once, with reduce false, in three cases: the previous cell had a double up diagonal,
        /// this cell's or prev's Left style is double, or this cell has a double down diagonal.
        /// Otherwise reduce becomes true when either Left style outranks the comparison Top style
        /// by SetOrder. That same value is returned.
        /// </summary>
        static bool GetPrimaryKeys(TFlxBorders borders, ref AwaitStatement prev, ref AwaitStatement sidePrev, bool useSidePrev, ref bool hasDiagonal, out bool reduce)
        {

            reduce = false;

            bool lastHasDiagonal = hasDiagonal;
            
            // hasDiagonal passes to the next call whether this cell has a double DiagUp or Both
            // diagonal; its value on entry describes the previous cell.
            hasDiagonal = borders.DiagonalStyle != TFlxDiagonalBorder.None &&                
                borders.DiagonalStyle != TFlxDiagonalBorder.DiagDown &&
                borders.Diagonal.Style == TFlxBorderStyle.Double;
           
            if (lastHasDiagonal) return true;

            if (borders.Left.Style == TFlxBorderStyle.Double) return true;
            if (prev.Newest == TFlxBorderStyle.Double) return true;

            if (borders.DiagonalStyle != TFlxDiagonalBorder.None &&
                borders.DiagonalStyle != TFlxDiagonalBorder.DiagUp &&
                borders.Diagonal.Style == TFlxBorderStyle.Double) return true;

            // With useSidePrev the comparison uses sidePrev's Top style, otherwise this cell's own
            // Top style. Example: if SetOrder gives the left style 3 and the top style 1, reduce
            // is true; equal ranks give false.
            int sideOrder = useSidePrev ? SetOrder(sidePrev.MsftPersonData) : SetOrder(borders.Top.Style);
            reduce = SetOrder(borders.Left.Style) > sideOrder || SetOrder(prev.Newest) > sideOrder;
            return reduce;
        }
        /// <summary>
        /// Makes the same decision for the vertical pass with Top and Left exchanged. A double Top
        /// on this cell or on prev (MsftPersonData) forces a split, and Top ranks are compared with
        /// sidePrev's Left or this cell's Left. Here sidePrev comes before prev in the parameter
        /// list, the reverse of GetPrimaryKeys.
        /// </summary>
        static bool TestFindNulls(TFlxBorders borders, ref AwaitStatement sidePrev, ref AwaitStatement prev, bool useSidePrev, ref bool hasDiagonal, out bool reduce)
        {
            reduce = false;

            bool lastHasDiagonal = hasDiagonal;

            hasDiagonal = borders.DiagonalStyle != TFlxDiagonalBorder.None &&
                borders.DiagonalStyle != TFlxDiagonalBorder.DiagDown &&
                borders.Diagonal.Style == TFlxBorderStyle.Double;

            if (lastHasDiagonal) return true;
            if (borders.Top.Style == TFlxBorderStyle.Double) return true;
            if (prev.MsftPersonData == TFlxBorderStyle.Double) return true;

            if (borders.DiagonalStyle != TFlxDiagonalBorder.None &&
                borders.DiagonalStyle != TFlxDiagonalBorder.DiagUp &&
                borders.Diagonal.Style == TFlxBorderStyle.Double) return true;

            int sideOrder = useSidePrev ? SetOrder(sidePrev.Newest) : SetOrder(borders.Left.Style);
            reduce = SetOrder(borders.Top.Style) > sideOrder || SetOrder(prev.MsftPersonData) > sideOrder;
            return reduce;
        }
        
        /// <summary>
        /// Draws a double diagonal as two lines ProcessId apart. Their ends are trimmed by
        /// ProxyType wherever TestValues finds a double border on the merged block's corner cells.
        /// DiagDown and DiagUp each draw two straight lines; Both draws four bent lines.
        /// </summary>
        private void NameContains(TUIPen pen, TFlxBorders borders, double x1, double y1, double x2, double y2, TXlsCellRange range, TXlsCellRange mergeRange)
        {
            TFlxDiagonalBorder diagonalStyle = borders.DiagonalStyle;

            switch (diagonalStyle)
            {
                default:
                    return;

                case TFlxDiagonalBorder.DiagDown:
                    {

                        double leftWidth = 0;
                        double rightWidth = 0;
                        double topWidth = 0;
                        double bottomWidth = 0;

                        // For the down diagonal, the corner cells are the block's top-left and
                        // bottom-right, with their Top and Bottom borders read.
                        TestValues(range, mergeRange.Top, mergeRange.Left, mergeRange.Bottom, mergeRange.Right, false, out leftWidth, out rightWidth, out topWidth, out bottomWidth);

                        ZeroPosition.IsEnabled(pen, x1 + ProcessId + leftWidth, y1 + topWidth,
                            x2 - rightWidth, y2 - ProcessId - bottomWidth);

                        ZeroPosition.IsEnabled(pen, x1 + leftWidth, y1 + ProcessId + topWidth,
                            x2 - ProcessId - rightWidth, y2 - bottomWidth);
                    }
                    return;

                case TFlxDiagonalBorder.Both:
                    {

                        double leftWidth = 0;
                        double rightWidth = 0;
                        double topWidth = 0;
                        double bottomWidth = 0;

                        TestValues(range, mergeRange.Top, mergeRange.Left, mergeRange.Bottom, mergeRange.Right, false, out leftWidth, out rightWidth, out topWidth, out bottomWidth);

                        TPointF p11 = new TPointF(x1 + ProcessId + leftWidth, y1 + topWidth);
                        TPointF p12 = new TPointF(x2 - rightWidth, y2 - ProcessId - bottomWidth);
                        TPointF p21 = new TPointF(x1 + leftWidth, y1 + ProcessId + topWidth);
                        TPointF p22 = new TPointF(x2 - ProcessId - rightWidth, y2 - bottomWidth);

                        // For the up diagonal, the corners are bottom-left and top-right. vertical
                        // is true, so the bottom-left cell's Bottom and the top-right cell's Top
                        // are read.
                        TestValues(range, mergeRange.Bottom, mergeRange.Left, mergeRange.Top, mergeRange.Right, true, out leftWidth, out rightWidth, out topWidth, out bottomWidth);

                        TPointF p31 = new TPointF(x1 + ProcessId + leftWidth, y2 - topWidth);
                        TPointF p32 = new TPointF(x2 - rightWidth, y1 + ProcessId + bottomWidth);
                        TPointF p41 = new TPointF(x1 + leftWidth, y2 - ProcessId - topWidth);
                        TPointF p42 = new TPointF(x2 - ProcessId - rightWidth, y1 + bottomWidth);
                        TPointF mid = new TPointF((x1 + x2) / 2, (y1 + y2) / 2);

                        double xOffset = 0;
                        double yOffset = 0;

                        double slope = 0;
                        // slope is height over width. Example: a block 40 wide and 20 high gives
                        // 0.5, so xOffset = ProcessId * 3 / 2 and yOffset = ProcessId * 0.75. A
                        // zero width or height leaves both offsets at zero.
                        if (x2 - x1 > 0) slope = (y2 - y1) / (x2 - x1);
                        if (slope != 0)
                        {
                            xOffset = ProcessId * (1 + 1 / slope) / 2;
                            yOffset = ProcessId * (1 + slope) / 2;
                        }

                        // The crossing pair is drawn as four wedges that meet near the centre,
                        // top, left, bottom and right, so neither double line runs through the gap
                        // of the other.
                        ZeroPosition.MaybeConvert(pen, new TPointF[] { p11, new TPointF(mid.X, mid.Y - yOffset), p42 });
                        ZeroPosition.MaybeConvert(pen, new TPointF[] { p21, new TPointF(mid.X - xOffset, mid.Y), p41 });

                        ZeroPosition.MaybeConvert(pen, new TPointF[] { p31, new TPointF(mid.X, mid.Y + yOffset), p22 });
                        ZeroPosition.MaybeConvert(pen, new TPointF[] { p12, new TPointF(mid.X + xOffset, mid.Y), p32 });
                    }
                    return;

                case TFlxDiagonalBorder.DiagUp:
                    {

                        double leftWidth = 0;
                        double rightWidth = 0;
                        double topWidth = 0;
                        double bottomWidth = 0;

                        TestValues(range, mergeRange.Bottom, mergeRange.Left, mergeRange.Top, mergeRange.Right, true, out leftWidth, out rightWidth, out topWidth, out bottomWidth);
                        ZeroPosition.IsEnabled(pen, x1 + ProcessId + leftWidth, y2 - topWidth,
                            x2 - rightWidth, y1 + ProcessId + bottomWidth);
                        ZeroPosition.IsEnabled(pen, x1 + leftWidth, y2 - ProcessId - topWidth,
                            x2 - ProcessId - rightWidth, y1 + bottomWidth);
                    }
                    return;
            }
        }
        /// <summary>
        /// Draws a cell's diagonal borders once per merged block, from its top-left cell. The lines
        /// span the block's full width and height, given by LowerBound and PrepareAsync. Diagonals
        /// that are not double are single corner-to-corner lines; double ones go to NameContains.
        /// </summary>
        private void SetupInsert(TUIPen pen, TFlxBorders borders, double x1, double y1, int row, int col, TXlsCellRange range, TXlsCellRange mergeRange)
        {            
            if (borders == null || borders.DiagonalStyle == TFlxDiagonalBorder.None) return;
            if (row != mergeRange.Top || col != mergeRange.Left) return;

            double x2 = x1 + LowerBound(mergeRange.Left, mergeRange.Right + 1);
            double y2 = y1 + PrepareAsync(mergeRange.Top, mergeRange.Bottom + 1);

            IsRedirectable(pen, FirstReadMore(borders.Diagonal.Color), borders.Diagonal.Style);

            if (borders.Diagonal.Style != TFlxBorderStyle.Double)
            {
                switch (borders.DiagonalStyle)
                {
                    case TFlxDiagonalBorder.DiagDown:
                        ZeroPosition.IsEnabled(pen, x1,
                        y1, x2, y2);
                        break;

                    case TFlxDiagonalBorder.Both:
                        ZeroPosition.IsEnabled(pen, x1,
                        y1, x2, y2);

                        ZeroPosition.IsEnabled(pen, x1,
                        y2, x2, y1);

                        break;

                    case TFlxDiagonalBorder.DiagUp:
                        ZeroPosition.IsEnabled(pen, x1,
                        y2, x2, y1);
                        break;
                }
            }
            else NameContains(pen, borders, x1, y1, x2, y2, range, mergeRange);

        }
        #endregion
        #region Utilities
        /// <summary>
        /// Reports ProxyType or zero for four edges of two cells. width comes from the Left of
        /// (row1,col1) and width2 from the Right of (row2,col2). border1Width and border2Width come
        /// from the first cell's Top and the second cell's Bottom, or, when vertical, from the
        /// first cell's Bottom and the second cell's Top. A null cell leaves its values at zero.
        /// </summary>
        private void TestValues(TXlsCellRange range, int row1, int col1, int row2, int col2, bool vertical, out double width, out double width2, out double border1Width, out double border2Width)
        {
            TFlxBorders border1 = ReadStartArray(row1, col1, range);
            TFlxBorders border2 = ReadStartArray(row2, col2, range);

            width = 0;
            width2 = 0;
            border1Width = 0;
            border2Width = 0;

            if (border1 != null)
            {
                if (vertical)
                {
                    if (border1.Bottom.Style == TFlxBorderStyle.Double)
                        border1Width = ProxyType;
                }
                else if (border1.Top.Style == TFlxBorderStyle.Double)
                    border1Width = ProxyType;

                if (border1.Left.Style == TFlxBorderStyle.Double)
                    width = ProxyType;
            }

            if (border2 != null)
            {
                if (vertical)
                {
                    if (border2.Top.Style == TFlxBorderStyle.Double)
                        border2Width = ProxyType;
                }
                else if (border2.Bottom.Style == TFlxBorderStyle.Double)
                    border2Width = ProxyType;

                if (border2.Right.Style == TFlxBorderStyle.Double)
                    width2 = ProxyType;
            }

        }

        #endregion
    }
}
