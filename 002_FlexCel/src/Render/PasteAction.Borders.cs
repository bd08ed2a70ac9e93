/*
 * Draws the cell borders and diagonal lines of a cell range onto the Checkpointer canvas.
 * HandleKeyPress creates one pen and runs GetRequestId, which walks every row boundary of the
 * range and joins neighbouring cells that share a top border colour and style into one horizontal
 * segment; it then calls IsSame for a second pass. Each finished segment goes to DocumentBody,
 * which uses CastToInt, Test1x0 and BitwiseNot to lengthen or shorten its ends so that double
 * lines meet the crossing borders. RunTest draws diagonals, handing double ones to AfterMap and
 * TranslateWhere. SetFocus changes the shared pen before each line, so the pen's colour, dash and
 * width always belong to the line drawn last.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class PasteAction
        {
        /// <summary>This function will draw the cell borders for the range.</summary>
        internal void HandleKeyPress(TXlsCellRange symDocuments, TUIRectangle bindingCreator, TcpStats pictureUrl, out double bookingPlace, out double groupKeyword, bool isAtLineBegin)
        {
            // One pen is shared by both passes, and SetFocus changes it in place before each line;
            // the using block disposes it only after both passes have run.
            using (TUIPen pen = TUIPen.Create(Colors.Black, ActionType))
            {
                // GetRequestId must run before IsSame, which reports the top and left values that
                // become the two out parameters.
                GetRequestId(symDocuments, bindingCreator,  pen, isAtLineBegin);

                double top, left;
                IsSame(symDocuments, bindingCreator, bindingCreator.Right, pen, pictureUrl, isAtLineBegin,  out top, out left);
                // The outputs are offsets from the rectangle, not absolute positions: a returned
                // top of 150 with bindingCreator.Top at 100 gives bookingPlace 50.
                bookingPlace = top - bindingCreator.Top;
                groupKeyword = left - bindingCreator.Left;
            }
        }

        /// <summary>
        /// Walks the boundaries row by row and, within a row, cell by cell from left to right,
        /// keeping one open horizontal segment. The segment is drawn only when the next cell ends
        /// it, either because that cell paints no top border or because its colour or style
        /// differs. For example, if columns 3 to 5 share a thin black top border and column 6 has
        /// none, a single line is drawn from the left edge of column 3 to the left edge of column
        /// 6.
        /// </summary>
        private void GetRequestId(TXlsCellRange displayRange, TUIRectangle areaRect, TUIPen pen, bool requestTransform)
        {
            int r = displayRange.Top;
            int c = 0;

            double top = areaRect.Top;
            double left = areaRect.Left;
            
            // lastRowWasDouble is indexed by c - displayRange.Left. leftBorders is indexed by c -
            // displayRange.Left + 1, so slot 0 stands for the column before the range and keeps
            // its default value.
            bool[] lastRowWasDouble = new bool[displayRange.ColCount + 1];
            OAuthToken[] leftBorders = new OAuthToken[displayRange.ColCount + 1];

            // The loop goes one row past Bottom, because the bottom border of the last row is
            // drawn as the top boundary of the row after it.
            while (r <= displayRange.Bottom + 1)
            {                
                c = displayRange.Left;
                left = areaRect.Left;
                
                //Horizontal borders:								
                //We will keep track of the last row and the last column to avoid drawing two borders on the same place (that would produce a thicker border than the original)
                double horzTop = top;
                double horzLeft = left;
                // Despite its name, this holds a column index: the first column of the open
                // segment.
                int horzLeftRow = c;
                bool lastColWasDouble = false;					

                // The starting colour and style are what the first cell is compared against when
                // changeStyle is worked out.
                TUIColor lastBottomColor = Colors.White;
                TFlxBorderStyle lastBottomStyle = TFlxBorderStyle.None;
                bool firstCell = false;

                // lastCol is capped at Max_Columns + 1, and the inner loop runs one column further
                // still.
                int lastCol = Math.Min(displayRange.Right, FlxConsts.Max_Columns + 1);
                
                bool mustFillRightBorder = false;                

                // The extra column past lastCol never paints (ctor stays false), so any segment
                // still open at the end of the row gets drawn there.
                while (c <= lastCol + 1)
                {                
                    TXlsCellRange mainMergedCell = null;
                    bool inMergedCell = false;

                    // Merge information is looked up only for positions inside the sheet limits;
                    // outside them mainMergedCell stays null.
                    if (r <= FlxConsts.Max_Rows + 1 && c <= FlxConsts.Max_Columns + 1)
                    {
                        mainMergedCell = Test2x2x0(r, c, out inMergedCell);
                    }
                    
                    // These defaults apply only to the column past lastCol, where no borders are
                    // read.
                    TUIColor topColor = CopyFailed;
                    TFlxBorderStyle topStyle = TFlxBorderStyle.Hair;

                    bool ctor = false;
                    bool overrideLastCol = false;
                    bool mustFillRightBorder_local = false;
                    TFlxBorders borders = null;
                    OAuthToken leftCellInfoOld = default(OAuthToken);
                    if (c <= lastCol)
                    {
                        bool pictureUrl_local;
                        TFlxBorders tempBorders = CommuteRoot(r, c, true, displayRange, out pictureUrl_local);
                        borders = tempBorders;

                        // Before this cell overwrites the slot, it still holds what the same
                        // column stored during the previous row, which is the data of the cell
                        // above. leftCellInfoOld keeps that older data for GetPrimaryKey.
                        OAuthToken leftCellInfo = leftBorders[c - displayRange.Left + 1];
                        leftCellInfoOld = leftCellInfo;
                        leftBorders[c - displayRange.Left + 1].DownFilename = tempBorders.Left.Style;							//save in the array leftBorders the info needed for the left border of the next cell,
                        leftBorders[c - displayRange.Left + 1].FauxPassword = tempBorders.Top.Style;
                        
                        // Diagonals are drawn while the cells are visited. RunTest draws one only
                        // when this cell is the top-left cell of mainMergedCell.
                        RunTest(pen, tempBorders, left, top, r, c, displayRange, mainMergedCell);                        

                        // Passes the data of the cell above and the slot of the cell to the left
                        // in this row. A true result forces the open segment to be broken at this
                        // cell. mustFillRightBorder carries, from one cell to the next, whether
                        // the previous cell had a double diagonal.
                        overrideLastCol = GetPrimaryKey(tempBorders, ref leftCellInfoOld, ref leftBorders[c - displayRange.Left + 1 - 1], true,  ref mustFillRightBorder, out mustFillRightBorder_local);
                           
                        bool paintTop = OnNext && !SdkVersion.AddForwarder(Surname, r - 1, c);
                        // A cell is not painted when its own pictureUrl_local flag is set, or when
                        // the flag was set for the same column in the row above; the flag is saved
                        // next for the row below.
                        if (pictureUrl_local || lastRowWasDouble[c - displayRange.Left]) paintTop = false;
                       
                        lastRowWasDouble[c - displayRange.Left] = pictureUrl_local;

                        // With requestTransform set, the row after Bottom may also paint a top
                        // edge, which is the bottom line of the range.
                        int bottom = requestTransform ? displayRange.Bottom + 1: displayRange.Bottom;
                        // Without a border style, an edge is painted only on inner rows. Any top
                        // style other than None still turns painting on below, even on the first
                        // row.
                        ctor = paintTop && r > displayRange.Top && r <= bottom;			                        
                        topStyle = tempBorders.Top.Style;
                        if (topStyle != TFlxBorderStyle.None)
                        {
                            topColor = AddAfter(tempBorders.Top.Color);
                            ctor = true;
                        }
                    }
                    else ctor = false;
                    
                    // Inside a merged area, only its first row paints a top line, so no lines are
                    // drawn across the merged area.
                    if (mainMergedCell != null && mainMergedCell.Top < r) ctor = false;
                                    
                
                    // The single | evaluates both sides. A forced break from GetPrimaryKey counts
                    // as a style change, so the segment is split even when colour and style match.
                    bool changeStyle = (topColor != lastBottomColor || topStyle != lastBottomStyle) | overrideLastCol;
                    // In C#, && binds more loosely than |, so this reads firstCell && (!ctor |
                    // changeStyle). The open segment runs from horzLeft to the left edge of the
                    // current cell, across columns horzLeftRow to c - 1. It is drawn as a
                    // horizontal line with rowOffset -1, so the neighbour looked up is the row
                    // above.
                    if (firstCell && !ctor | changeStyle) DocumentBody(r, horzLeftRow, r, c - 1 , -1, displayRange, CtorReader.Model, pen, lastBottomColor, lastBottomStyle, horzLeft, horzTop, left, horzTop, true, lastColWasDouble, mustFillRightBorder_local, areaRect.Left + areaRect.Right);

                    // Reads ctor && (!firstCell | changeStyle): a segment starts here when none
                    // was open or when the previous one has just ended because of a change.
                    if (ctor && !firstCell | changeStyle)
                    {
                        //Start the horizontal line that begins here
                        horzLeft = left;
                        horzLeftRow = c;
                        bool tempOverride = false;
                        // This call runs only to get lastColWasDouble, which later becomes the cut
                        // flag for the segment's left end. tempOverride takes the carried state,
                        // so mustFillRightBorder is left as it was.
                        if (borders != null) GetPrimaryKey(borders, ref leftCellInfoOld, ref leftBorders[c - displayRange.Left + 1 - 1], false, ref tempOverride, out lastColWasDouble);
                    }

                    firstCell = ctor;
                    lastBottomColor = topColor;
                    lastBottomStyle = topStyle;

                    // The check comes before the width is added, so the first column whose left
                    // edge is past the area is still visited, and that visit draws any open
                    // segment.
                    if (left > areaRect.Right) break;
                    // Columns past Right add no width, so the extra column has the same x as the
                    // range's right edge.
                    if (c <= displayRange.Right)
                        left += Capitalize(c);

                    c++;
                }
                
                if (top > areaRect.Bottom) break;
                // As with columns, the row past Bottom adds no height, so its boundary lies on the
                // range's bottom edge.
                if (r <= displayRange.Bottom)
                    top += TryAction(r);
                r++;
            }
        }

        /// <summary>
        /// Set the pen to use for drawing a border for the supplied TFlxBorderStyle value.
        /// </summary>
        /// <param name="pen">Pen to use for drawing</param>
        /// <param name="color">Color of the border</param>
        /// <param name="b">TFlxBorderStyle to use</param>
        private void SetFocus(TUIPen pen, TUIColor color, TFlxBorderStyle b)
        {            
            // The colour is only assigned when Automatic is false; otherwise the pen keeps the
            // colour it already has.
            if (!this.Automatic && pen.Color != color)
            {
                pen.Color = color;
            }
            
            TUIDashStyle cellCol = UnaryOperator(b);

            if (pen.DashStyle != cellCol)
            {
                pen.DashStyle = cellCol;
            }

            double penWidth = GetBindings(b);
            
            // The width for the style is scaled by TheEncoding as a percentage: a base width of 2
            // with TheEncoding at 150 gives a pen width of 3.
            pen.Width = penWidth * TheEncoding / 100;						
        }

        /// <summary>
        /// Works out how far one end of a segment reaches past the cell edge. It reads the borders
        /// at (r, c) and at the neighbour shifted by rowOffset and colOffset, and gets the
        /// half-width of the given side for each. maxPenHalfWidth is the larger of the two.
        /// </summary>
        private void CastToInt(int r, int c, int rowOffset, int colOffset, TXlsCellRange view, CtorReader side, CtorReader current, TFlxBorderStyle lineStyle,
            bool cutLine, out TFlxBorders borders, out double penHalfWidth, out TFlxBorders nextBorders, out double nextPenHalfWidth, out double maxPenHalfWidth)
        {
            borders = SetTables(r, c, view);
            penHalfWidth = SplitScopes(borders, side);

            nextBorders = null;
            // The neighbour is read only if it lies between 1 and the sheet limit + 1 in both
            // directions. Otherwise nextBorders stays null, and the cell's own half-width is used
            // in its place.
            if (r + rowOffset >= 1 && r + rowOffset <= FlxConsts.Max_Rows + 1 && c + colOffset >= 1 && c + colOffset <= FlxConsts.Max_Columns + 1)
            {
                nextBorders = SetTables(r + rowOffset, c + colOffset, view);
            }

            nextPenHalfWidth = penHalfWidth;
            if (nextBorders != null) nextPenHalfWidth = SplitScopes(nextBorders, side);

            maxPenHalfWidth = Math.Max(nextPenHalfWidth, penHalfWidth);

            if (cutLine)
            {
                // On a cut end, the values become negative and shrink by a further 0.36 *
                // ActionType, so the line stops short of the edge instead of reaching past it.
                // With a half-width of 1 and ActionType 1, the result is -1.36.
                maxPenHalfWidth = -maxPenHalfWidth - 0.36 * ActionType;
                nextPenHalfWidth = -nextPenHalfWidth - 0.36 * ActionType;
                penHalfWidth = -penHalfWidth - 0.36 * ActionType;
                return;
            }

            bool isDouble = OnChanging(borders, side).Style == TFlxBorderStyle.Double;
            bool nextIsDouble = nextBorders != null && OnChanging(nextBorders, side).Style == TFlxBorderStyle.Double;
            bool neighbourIsDouble = false;
            // The crossing neighbour is looked up only when exactly one of the two cells has a
            // double border on this side and the segment itself is not double.
            if (lineStyle != TFlxBorderStyle.Double && isDouble ^ nextIsDouble)
            {
                neighbourIsDouble = TestConcat(r, c, view, side, current);
            }

            // If any two of the cell, the next cell and the crossing neighbour are double, all
            // three values shrink by 2 * MoveLayerDown so that the end stops between the two
            // strokes of the double line.
            if (isDouble & nextIsDouble || isDouble & neighbourIsDouble || nextIsDouble & neighbourIsDouble)
            {
                double reduce = 2 * MoveLayerDown;
                maxPenHalfWidth = maxPenHalfWidth - reduce;
                nextPenHalfWidth = nextPenHalfWidth - reduce;
                penHalfWidth = penHalfWidth - reduce;
            }
        }

        /// <summary>
        /// Turns the side in state into a neighbour offset: BuiltInOrdinal is one column left,
        /// NoFocusMessage one column right, Model one row up and JobsByKey one row down. It then
        /// tells whether that neighbour's side named by current is double. Any other state leaves
        /// both offsets at 0, so the cell itself is tested.
        /// </summary>
        private bool TestConcat(int r, int c, TXlsCellRange mergedRange, CtorReader state, CtorReader current)
        {
            int ra = 0;
            int rb = 0;
            switch (state)
            {
                case CtorReader.BuiltInOrdinal:
                    rb = -1;
                    break;
                case CtorReader.NoFocusMessage:
                    rb = +1;
                    break;
                case CtorReader.Model:
                    ra = -1;
                    break;
                case CtorReader.JobsByKey:
                    ra = +1;
                    break;
            }

            if (r + ra >= 1 && r + ra <= FlxConsts.Max_Rows + 1 && c + rb >= 1 && c + rb <= FlxConsts.Max_Columns + 1)
            {
                TFlxBorders tempBorders = SetTables(r + ra, c + rb, mergedRange);
                return OnChanging(tempBorders, current).Style == TFlxBorderStyle.Double;
            }
            else return false;
        }

        /// <summary>
        /// Used for the two strokes of a double line when exactly one of the two cells has a double
        /// border on this side. If the current cell is double, the second stroke takes the first
        /// stroke's half-width, and the first is cut back by 2 * MoveLayerDown. In the opposite
        /// case the roles swap. For example, with values 1 and 0.5 and MoveLayerDown 0.5, a double
        /// current cell gives 0 and 1.
        /// </summary>
        private void Test1x0(TFlxBorders currentBorders, TFlxBorders checkBorders, CtorReader source, ref double penHalfWidth, ref double penHalfWidth2)
        {                        
            bool actualDouble = OnChanging( currentBorders, source).Style == TFlxBorderStyle.Double;
            bool tempDouble = checkBorders != null && OnChanging(checkBorders, source).Style == TFlxBorderStyle.Double;

            if (actualDouble && !tempDouble)
            {
                double expandHalfPixel = 2 * MoveLayerDown;
                penHalfWidth2 = penHalfWidth;
                penHalfWidth = penHalfWidth - expandHalfPixel;
            }
            else if (tempDouble && !actualDouble)
            {
                double reduceHalfPixel = 2 * MoveLayerDown;
                penHalfWidth = penHalfWidth2;
                penHalfWidth2 = penHalfWidth2 - reduceHalfPixel;
            }
        }

        /// <summary>
        /// Shortens a stroke end by SequencePoint when the cell has a double diagonal that runs
        /// toward this corner, meaning Both or the direction passed in diagLeft. Null borders leave
        /// the value as it is.
        /// </summary>
        private void BitwiseNot(int r, int c, TFlxBorders actualBorders,				
            TFlxDiagonalBorder diagLeft, CtorReader state, CtorReader current, ref double penHalfWidth)
        {
            if (actualBorders == null) return;

            if (actualBorders.DiagonalStyle == TFlxDiagonalBorder.Both || actualBorders.DiagonalStyle == diagLeft)
            {
                if (actualBorders.Diagonal.Style == TFlxBorderStyle.Double)
                {
                    //Inside merged cells, only the cells at the corners of the range are adjusted.
                    TXlsCellRange diagMergedCell = null;
                    bool inDiagMergedCell = false;

                    if (r <= FlxConsts.Max_Rows + 1 && c <= FlxConsts.Max_Columns + 1)
                    {
                        diagMergedCell = Test2x2x0(r, c, out inDiagMergedCell);
                    }
                    
                    // In a merged area, the end is adjusted only when (r, c) is the matching
                    // corner: the left or right column for current, and the top or bottom row for
                    // state. Any other side value throws ErrInternal.
                    if (diagMergedCell != null && inDiagMergedCell)
                    {
                        switch (current)
                        {
                            case CtorReader.BuiltInOrdinal:
                                if (c != diagMergedCell.Left) return;
                                break;
                            case CtorReader.NoFocusMessage:
                                if (c != diagMergedCell.Right) return;
                                break;
                            default:
                                FlxMessages.ThrowException(FlxErr.ErrInternal);
                                break;
                        }

                        switch (state)
                        {
                            case CtorReader.Model:
                                if (r != diagMergedCell.Top) return;
                                break;
                            case CtorReader.JobsByKey:
                                if (r != diagMergedCell.Bottom) return;
                                break;
                            default:
                                FlxMessages.ThrowException(FlxErr.ErrInternal);
                                break;
                        }
                    }

                    penHalfWidth = penHalfWidth - SequencePoint;
                }
            }
        }

        /// <summary>
        /// Draws one finished segment with the pen set to its style. A horizontal segment
        /// (horzTopLine) runs from x to x2 at y1; its right end is taken from (lastRowToVisit,
        /// lastColToVisit) and its left end from (firstRowToVisit, firstColToVisit). In the
        /// vertical branch, rowOffset is passed as the column offset and the two ends are the
        /// bottom and the top. A double style draws two lines, MoveLayerDown on either side of the
        /// boundary, and fits each end to the borders it meets.
        /// </summary>
        private void DocumentBody(int firstRowToVisit, int firstColToVisit, int lastRowToVisit, int lastColToVisit, int rowOffset, TXlsCellRange view, CtorReader usePaintedRange,
            TUIPen pen, TUIColor firstBottomColor, TFlxBorderStyle firstBottomStyle, double x, double y1, double x2, double y2, 
            bool horzTopLine, bool drawTopLeftCut, bool paintMergedCells, double extraSpace)
        {
            SetFocus(pen, firstBottomColor, firstBottomStyle);                        
            if (horzTopLine)
            {                                   
                TFlxBorders t11Borders;
                double temp1x;
                TFlxBorders t11Borders_1;
                double temp1x_1;
                double temp1x2;										
                // The right end reads the NoFocusMessage side and uses paintMergedCells as its cut
                // flag. The left end reads the BuiltInOrdinal side and uses drawTopLeftCut.
                CastToInt(lastRowToVisit, lastColToVisit, rowOffset, 0, view, CtorReader.NoFocusMessage, usePaintedRange, firstBottomStyle,
                  paintMergedCells, out t11Borders, out temp1x, out t11Borders_1, out temp1x_1, out temp1x2);

                TFlxBorders tempBorders;
                double penHalfWidth;
                TFlxBorders tempBorders_1;
                double penHalfWidth_1, penHalfWidth2;
                CastToInt(firstRowToVisit, firstColToVisit, rowOffset, 0, view, CtorReader.BuiltInOrdinal, usePaintedRange, firstBottomStyle,
                  drawTopLeftCut, out tempBorders, out penHalfWidth, out tempBorders_1, out penHalfWidth_1, out penHalfWidth2);
                
                if (firstBottomStyle == TFlxBorderStyle.Double)
                {                    
                    Test1x0(tempBorders, tempBorders_1, CtorReader.BuiltInOrdinal, ref penHalfWidth, ref penHalfWidth_1);
                    Test1x0( t11Borders, t11Borders_1, CtorReader.NoFocusMessage, ref temp1x, ref temp1x_1);

                    // The _1 values belong to the neighbour row, so the row-above checks use
                    // lastRowToVisit - 1. The diagonal directions are chosen so that each corner
                    // is checked against the diagonal that reaches it.
                    BitwiseNot(lastRowToVisit, firstColToVisit, tempBorders, TFlxDiagonalBorder.DiagDown, CtorReader.Model, CtorReader.BuiltInOrdinal, ref penHalfWidth);
                    BitwiseNot(lastRowToVisit, lastColToVisit, t11Borders, TFlxDiagonalBorder.DiagUp,    CtorReader.Model, CtorReader.NoFocusMessage, ref temp1x);
                    BitwiseNot(lastRowToVisit - 1 , firstColToVisit, tempBorders_1, TFlxDiagonalBorder.DiagUp,    CtorReader.JobsByKey, CtorReader.BuiltInOrdinal, ref penHalfWidth_1);
                    BitwiseNot(lastRowToVisit - 1 , lastColToVisit, t11Borders_1, TFlxDiagonalBorder.DiagDown,   CtorReader.JobsByKey, CtorReader.NoFocusMessage, ref temp1x_1);

                    // With rowOffset -1, this stroke lies MoveLayerDown above the boundary and
                    // uses the row-above widths; the next stroke lies below it and uses the cell's
                    // own widths.
                    Checkpointer.DrawLine(pen, ProcessScript(x - penHalfWidth_1, extraSpace),    y1 + rowOffset * MoveLayerDown, ProcessScript(x2 + temp1x_1, extraSpace),     y2 + rowOffset * MoveLayerDown);
                    Checkpointer.DrawLine(pen, ProcessScript(x - penHalfWidth, extraSpace),      y1 - rowOffset * MoveLayerDown, ProcessScript(x2 + temp1x, extraSpace),       y2 - rowOffset * MoveLayerDown);
                }
                else
                {		            
                    // A single line reaches out by the larger half-width found at each end, so it
                    // covers the thicker of the two crossing borders.
                    Checkpointer.DrawLine(pen, ProcessScript(x - penHalfWidth2, extraSpace),    y1, ProcessScript(x2 + temp1x2, extraSpace),      y2);
                }								
            }                                
            else
            {	                			
                TFlxBorders tempBorders;
                double penHalfWidth;
                TFlxBorders tempBorders_1;
                double penHalfWidth_1;
                double penHalfWidth2;				
                CastToInt(lastRowToVisit, lastColToVisit, 0, rowOffset, view, CtorReader.JobsByKey, usePaintedRange, firstBottomStyle,
                    paintMergedCells, out tempBorders, out penHalfWidth, out tempBorders_1, out penHalfWidth_1, out penHalfWidth2);				

                TFlxBorders t11Borders1;
                double temp11x1;
                TFlxBorders t11Borders_2; double temp1x1_1;
                double temp1x_2;
                CastToInt(firstRowToVisit, firstColToVisit, 0, rowOffset, view, CtorReader.Model, usePaintedRange, firstBottomStyle,
                    drawTopLeftCut, out t11Borders1, out temp11x1, out t11Borders_2, out temp1x1_1, out temp1x_2);

                if (firstBottomStyle == TFlxBorderStyle.Double)
                {                    
                    Test1x0(t11Borders1, t11Borders_2, CtorReader.Model, ref temp11x1, ref temp1x1_1);
                    Test1x0(tempBorders, tempBorders_1, CtorReader.JobsByKey, ref penHalfWidth, ref penHalfWidth_1);

                    BitwiseNot(firstRowToVisit, lastColToVisit, t11Borders1, TFlxDiagonalBorder.DiagDown, CtorReader.Model, CtorReader.BuiltInOrdinal, ref temp11x1);
                    BitwiseNot(lastRowToVisit, lastColToVisit, tempBorders, TFlxDiagonalBorder.DiagUp,    CtorReader.JobsByKey, CtorReader.BuiltInOrdinal, ref penHalfWidth);
                    BitwiseNot(firstRowToVisit, lastColToVisit - 1, t11Borders_2, TFlxDiagonalBorder.DiagUp,    CtorReader.Model, CtorReader.NoFocusMessage, ref temp1x1_1);
                    BitwiseNot(lastRowToVisit, lastColToVisit - 1, tempBorders_1, TFlxDiagonalBorder.DiagDown,   CtorReader.JobsByKey, CtorReader.NoFocusMessage, ref penHalfWidth_1);

                    Checkpointer.DrawLine(pen, ProcessScript(x - rowOffset * MoveLayerDown, extraSpace), y1 - temp11x1,       ProcessScript(x2 - rowOffset * MoveLayerDown, extraSpace), y2 + penHalfWidth);
                    Checkpointer.DrawLine(pen, ProcessScript(x + rowOffset * MoveLayerDown, extraSpace), y1 - temp1x1_1,      ProcessScript(x2 + rowOffset * MoveLayerDown, extraSpace), y2 + penHalfWidth_1);
                }
                else
                {    			                    
                    // A vertical single line goes from the top end, moved up, to the bottom end,
                    // moved down.
                    Checkpointer.DrawLine(pen, ProcessScript(x, extraSpace), y1 - temp1x_2,      ProcessScript(x2,  extraSpace), y2 + penHalfWidth2);
                }                
            }
        }

        /// <summary>
        /// Returns the insets, each either 0 or MoveLayerDown, for the two end cells of a double
        /// diagonal. l and r2 come from the start cell: its Left side, and its Bottom when isTop is
        /// set or its Top otherwise. t and b2 come from the end cell: its Right side, and its Top
        /// when isTop is set or its Bottom otherwise. A null border lookup leaves its values at 0.
        /// </summary>
        private void TranslateWhere(TXlsCellRange cutRange, int r, int c, int lastRow, int lastColumn, bool isTop, out double l, out double t, out double r2, out double b2)
        {
            TFlxBorders borders =  SetTables(r, c, cutRange);
            TFlxBorders tempBorders = SetTables(lastRow, lastColumn, cutRange);

            l = 0;
            t = 0;
            r2 = 0;
            b2 = 0;
            if (borders != null)
            {
                if (isTop)
                {
                    if (borders.Bottom.Style == TFlxBorderStyle.Double) r2 = MoveLayerDown;
                }
                else
                {
                    if (borders.Top.Style == TFlxBorderStyle.Double) r2 = MoveLayerDown;
                }
                if (borders.Left.Style  == TFlxBorderStyle.Double) l = MoveLayerDown;
            }

            if (tempBorders != null)
            {
                if (isTop)
                {
                    if (tempBorders.Top.Style == TFlxBorderStyle.Double) b2 = MoveLayerDown;
                }
                else
                {
                    if (tempBorders.Bottom.Style == TFlxBorderStyle.Double) b2 = MoveLayerDown;
                }
                if (tempBorders.Right.Style == TFlxBorderStyle.Double) t = MoveLayerDown;
            }
        }        

        /// <summary>
        /// Draws a double diagonal as two parallel strokes, SequencePoint apart, between the
        /// corners (left, top1) and (hv1, a). Each end is pulled inward by the TranslateWhere
        /// insets, so the strokes start inside double cell borders.
        /// </summary>
        private void AfterMap(TUIPen pen, TFlxBorders t16Borders, double left, double top1, double hv1, double a, TXlsCellRange cutRange, TXlsCellRange r)
        {
            double l;
            double t;
            double r2;
            double b;
				
            TFlxDiagonalBorder diagStyle = t16Borders.DiagonalStyle;
            switch (diagStyle)
            {
                case TFlxDiagonalBorder.None:
                    {
                        return;
                    }
                
                case TFlxDiagonalBorder.DiagDown:
                    TranslateWhere(cutRange, r.Top, r.Left, r.Bottom, r.Right, false, out l, out t, out r2, out b);
                    Checkpointer.DrawLine(pen, left + SequencePoint + l, top1 + r2, hv1 - t, a - SequencePoint - b);
                    Checkpointer.DrawLine(pen, left + l, top1 + SequencePoint + r2, hv1 - SequencePoint - t, a - b);		
                    return;
                
                case TFlxDiagonalBorder.Both:
                    TranslateWhere(cutRange, r.Top, r.Left, r.Bottom, r.Right, false, out l, out t, out r2, out b);
                    TPointF p1 = new TPointF(left + SequencePoint + l, top1 + r2);
                    TPointF p2 = new TPointF(hv1 - t, a - SequencePoint - b);		
                    TPointF p3 = new TPointF(left + l, top1 + SequencePoint + r2);
                    TPointF p4 = new TPointF(hv1 - SequencePoint - t, a - b);
                                                        
                    // For the up diagonal, the start cell is the bottom-left one and isTop is
                    // true, so the insets come from that cell's Bottom and the top-right cell's
                    // Top.
                    TranslateWhere(cutRange, r.Bottom, r.Left, r.Top, r.Right, true, out l, out t, out r2, out b);
                    TPointF p5 = new TPointF(left + SequencePoint + l, a - r2);		
                    TPointF p6 = new TPointF(hv1 - t, top1 + SequencePoint + b);							
                    TPointF p7 = new TPointF(left + l, a - SequencePoint - r2);		
                    TPointF p8 = new TPointF(hv1 - SequencePoint - t, top1 + b);


                    TPointF center = new TPointF((left + hv1) / 2, (top1 + a) / 2);
                    double xoffset = 0;
                    double yoffset = 0;
                    double slope = 0;                    
                    // The slope is taken only for a positive width. With a zero-width cell the
                    // slope stays 0 and no offsets are added.
                    if (hv1 - left > 0) slope = (a - top1 ) / (hv1 - left);

                    if (slope != 0) 
                    {
                        // For a square cell the slope is 1, so both offsets equal SequencePoint.
                        // Each polyline bends at the centre, shifted by this amount, so the two
                        // double diagonals meet there without the strokes crossing over each
                        // other.
                        xoffset = SequencePoint * (1 + 1 / slope) / 2;
                        yoffset = SequencePoint * (1 + slope) / 2;
                    }
                    // Each polyline joins one stroke of the down diagonal to one stroke of the up
                    // diagonal at the shifted centre, giving the four outer sides of the crossing.
                    Checkpointer.DrawLines(pen, new TPointF[] { p1, new TPointF(center.X, center.Y - yoffset), p8});
                    Checkpointer.DrawLines(pen, new TPointF[] { p3, new TPointF(center.X - xoffset, center.Y), p7});		
                    Checkpointer.DrawLines(pen, new TPointF[] { p5, new TPointF(center.X, center.Y + yoffset), p4});
                    Checkpointer.DrawLines(pen, new TPointF[] { p2, new TPointF(center.X + xoffset, center.Y), p6});

                    break;

                case TFlxDiagonalBorder.DiagUp:
                    TranslateWhere(cutRange, r.Bottom, r.Left, r.Top, r.Right, true, out l, out t, out r2, out b);
                    Checkpointer.DrawLine(pen, left + SequencePoint + l, a - r2, hv1 - t, top1 + SequencePoint + b);                
                    Checkpointer.DrawLine(pen, left + l, a - SequencePoint - r2, hv1 - SequencePoint - t, top1 + b);						
                    return;
            }	
        }

        private void RunTest(TUIPen pen, TFlxBorders t16Borders, double left, double top1, int specialR, int specialC, TXlsCellRange cutRange, TXlsCellRange r)		
        {
            // Nothing is drawn when the borders are missing, when there is no diagonal, or when
            // the diagonal style is None.
            if (t16Borders == null  || t16Borders.DiagonalStyle == TFlxDiagonalBorder.None || t16Borders.Diagonal.Style == TFlxBorderStyle.None) return;

            // Only the top-left cell of the range r draws, so a merged area gets one diagonal
            // across its whole area rather than one per cell.
            if (specialR != r.Top || specialC != r.Left) return;

            // hv1 and a are the right and bottom edges of the whole range, found by adding the
            // column widths and row heights to the cell's left and top.
            double hv1 = left + Intern(r.Left, r.Right + 1);
            double a = top1 + EndpointForNew(r.Top, r.Bottom + 1);			
            SetFocus(pen, AddAfter(t16Borders.Diagonal.Color), t16Borders.Diagonal.Style);
            // Styles that are not double draw straight from corner to corner; a double diagonal
            // goes to AfterMap instead.
            if (t16Borders.Diagonal.Style != TFlxBorderStyle.Double)
            {
                switch (t16Borders.DiagonalStyle)
                {
                    case TFlxDiagonalBorder.None:
                        {
                            return;
                        }
                
                    case TFlxDiagonalBorder.DiagDown:
                        Checkpointer.DrawLine(pen, left, top1, hv1, a);
                        return;
                
                    case TFlxDiagonalBorder.Both:
                        Checkpointer.DrawLine(pen, left, top1, hv1, a);
                        Checkpointer.DrawLine(pen, left, a, hv1, top1);
                        return;
                
                    case TFlxDiagonalBorder.DiagUp:
                        Checkpointer.DrawLine(pen, left, a, hv1, top1);		
                        return;
                }			
            }
            else AfterMap(pen, t16Borders, left, top1, hv1, a, cutRange, r);
        }

        /// <summary>
        /// Decides whether the horizontal segment must break at this cell. pasi carries state
        /// between cells: on return it records whether this cell has a double diagonal reaching up
        /// (DiagUp or Both), while the function acts on the value left by the previous cell. A
        /// break is also forced by a double Left border, by a double Left saved in leftinfo, or by
        /// a double DiagDown or Both diagonal. Otherwise the weights from TestHsl are compared.
        /// </summary>
        private static bool GetPrimaryKey(TFlxBorders source, ref OAuthToken leftinfo, ref OAuthToken topinfo, bool paintTop, ref bool pasi, out bool firstCell)
        {
            firstCell = false;
            bool i = pasi;                                                
            pasi = source.DiagonalStyle != TFlxDiagonalBorder.None && source.DiagonalStyle != TFlxDiagonalBorder.DiagDown && source.Diagonal.Style == TFlxBorderStyle.Double; 
            if (i) return true;

            if (source.Left.Style == TFlxBorderStyle.Double) return true;            
            if (leftinfo.DownFilename == TFlxBorderStyle.Double) return true;
            if (source.DiagonalStyle != TFlxDiagonalBorder.None && source.DiagonalStyle != TFlxDiagonalBorder.DiagUp && source.Diagonal.Style == TFlxBorderStyle.Double) return true;
                        
            // With paintTop set, the weight compared against is the top style saved in topinfo;
            // otherwise it is the cell's own Top.
            int top = paintTop ? TestHsl(topinfo.FauxPassword) : TestHsl(source.Top.Style);
            // The segment breaks when the Left border of this cell, or the one saved in leftinfo,
            // weighs more than that top weight. firstCell reports only this weight test, not the
            // early returns.
            firstCell = TestHsl(source.Left.Style) > top || TestHsl(leftinfo.DownFilename) > top;
            return firstCell;
        }
        
        /// <summary>
        /// Works like GetPrimaryKey with rows and columns swapped. It forces a break on a double
        /// Top border, a double top style saved in leftinfo, or a double diagonal. Otherwise it
        /// compares the weight of the Top borders against requestCallback's saved left style when
        /// justMenuItems is set, or against the cell's own Left style when it is not.
        /// </summary>
        private static bool AddPlugin(TFlxBorders top, ref OAuthToken requestCallback, ref OAuthToken leftinfo, bool justMenuItems, ref bool b, out bool c)
        {
            c = false;
            bool hq = b;                        
            b = top.DiagonalStyle != TFlxDiagonalBorder.None && top.DiagonalStyle != TFlxDiagonalBorder.DiagDown && top.Diagonal.Style == TFlxBorderStyle.Double; 
            if (hq) return true;                                    
            if (top.Top.Style == TFlxBorderStyle.Double) return true;
            if (leftinfo.FauxPassword == TFlxBorderStyle.Double) return true;
            if (top.DiagonalStyle != TFlxDiagonalBorder.None && top.DiagonalStyle != TFlxDiagonalBorder.DiagUp && top.Diagonal.Style == TFlxBorderStyle.Double) return true;

            int tmp = justMenuItems ? TestHsl(requestCallback.DownFilename) : TestHsl(top.Left.Style);
            c = TestHsl(top.Top.Style) > tmp || TestHsl(leftinfo.FauxPassword) > tmp;
            return c;
        }
    }
}
