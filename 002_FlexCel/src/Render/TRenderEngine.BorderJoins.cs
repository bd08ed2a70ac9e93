/*
 * Works out which border to draw on each side of a cell by combining the cell's own border with
 * the facing border of its neighbour and keeping the heavier one by a fixed style ranking.
 * GetStartLine and ExecuteUndo build a cell's sides through ResolveSharedBorder and copy its
 * diagonal. Deserialize then clears the sides that lie inside a merged span. BorderWeight and
 * BorderHalfWidth turn a style into widths and offsets scaled by zoomFactor, and SetupBorderPen
 * applies them to a pen. ReadSections, TestHexData, GetImage and GetCredentials shift line
 * offsets, ends and strength by multiples of CellMarginInPoints where Double borders meet.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class TRenderEngine : IObjectPositionProvider 
	{
		#region Helpers
		/// <summary>
		/// Maps TCellSide to a side of TFlxBorders: LastPrimitive is Left, AfterStart is Top,
		/// ActionType is Right and Shadows is Bottom. Any other value goes to
		/// FlxMessages.ThrowException with ErrInternal.
		/// </summary>
		private static TFlxOneBorder GetBorderSide(TFlxBorders borders, TCellSide side)
		{
			switch (side)
			{
				case TCellSide.LastPrimitive: return borders.Left;
				case TCellSide.AfterStart: return borders.Top;
				case TCellSide.ActionType: return borders.Right;
				case TCellSide.Shadows: return borders.Bottom;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal); return borders.Left;
			}
		}

		/// <summary>
		/// Orders styles so that the heavier of two shared borders wins. None ranks lowest at 0 and
		/// Double highest at 13, and unlisted styles rank as None.
		/// </summary>
		private static int BorderStyleRank(TFlxBorderStyle a)
		{
			switch (a)
			{
				case TFlxBorderStyle.None: return 0;
				case TFlxBorderStyle.Hair: return 1;
				case TFlxBorderStyle.Thin: return 2;
				case TFlxBorderStyle.Dotted: return 3;
				case TFlxBorderStyle.Dashed: return 4;
				case TFlxBorderStyle.Dash_dot: return 5;
				case TFlxBorderStyle.Dash_dot_dot: return 6;
				case TFlxBorderStyle.Medium: return 7;
				case TFlxBorderStyle.Medium_dashed: return 8;
				case TFlxBorderStyle.Medium_dash_dot: return 9;
				case TFlxBorderStyle.Medium_dash_dot_dot: return 10;
				case TFlxBorderStyle.Slanted_dash_dot: return 11;
				case TFlxBorderStyle.Thick: return 12;
				case TFlxBorderStyle.Double: return 13;
				default: return 0;
			}
		}

		/// <summary>
		/// With xf null (the cell lies outside auxRange), returns the neighbour's facing side if
		/// the neighbour is inside the range, else None. Otherwise it returns the neighbour's side
		/// only when that side ranks strictly higher than the cell's own side. Example: an own Top
		/// of Thin (rank 2) against the neighbour's Bottom of Medium (rank 7) gives Medium. Equal
		/// ranks keep the cell's own border.
		/// </summary>
		private TFlxOneBorder ResolveSharedBorder(TFlxFormat xf, int nr, int nc, TXlsCellRange auxRange, TCellSide sideOfThisCell, TCellSide sideOfPos)
		{
			if (xf == null)
			{
				// A neighbour outside auxRange contributes nothing, so a cell outside the range
				// only picks up borders drawn by cells inside it.
				if (nr < auxRange.Top || nr > auxRange.Bottom || nc < auxRange.Left || nc > auxRange.Right) return new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic); //setting the border from a different range.

				xf = GetCellFormat(nr, nc, false);

				return GetBorderSide(xf.Borders, sideOfPos);
			}

			TFlxOneBorder b = GetBorderSide(xf.Borders, sideOfThisCell);
			
			if (nr < auxRange.Top || nr > auxRange.Bottom || nc < auxRange.Left || nc > auxRange.Right) //setting the border from a different range.
			return b;

			TFlxOneBorder lb = GetBorderSide(GetCellFormat(nr, nc, false).Borders, sideOfPos);

			if (BorderStyleRank(lb.Style) > BorderStyleRank(b.Style))  return lb;
			return b;

		}

		/// <summary>
		/// Same as ExecuteUndo with isMerged false, so all four sides are resolved and the fill
		/// flag is discarded.
		/// </summary>
		private TFlxBorders GetStartLine(int r, int c, TXlsCellRange range)
		{
			bool noUse;
			return ExecuteUndo(r, c, false, range, out noUse);
		}

        /// <summary>
        /// When isMerged is true, only Top and Left are resolved, and Bottom and Right keep what a
        /// new TFlxBorders holds. Diagonal and fill come from the cell's own format only when the
        /// cell is inside range; otherwise hasFill is false. Deserialize runs last, so clearing
        /// sides for a merged span overrides the resolved sides.
        /// </summary>
        private TFlxBorders ExecuteUndo(int r, int c, bool isMerged, TXlsCellRange range, out bool hasFill)
		{
			TFlxBorders borders = new TFlxBorders();
			TFlxFormat xf = (!(r < range.Top || r > range.Bottom || c < range.Left || c > range.Right)) ? this.GetCellFormat(r, c, false) : null;

            // Top is paired with the bottom side of the row above, and Left with the right side of
            // the column to the left. The checked arithmetic makes r - 1 or c - 1 throw on
            // overflow instead of wrapping.
            borders.Top = ResolveSharedBorder(xf, checked(r - 1), c, range, TCellSide.AfterStart, TCellSide.Shadows);
			borders.Left = ResolveSharedBorder(xf, r, checked(c - 1), range, TCellSide.LastPrimitive, TCellSide.ActionType);

            if(!isMerged)
			{
				borders.Bottom = ResolveSharedBorder(xf, checked( r + 1), c, range, TCellSide.Shadows, TCellSide.AfterStart);
                borders.Right = ResolveSharedBorder(xf, r, checked( c + 1), range, TCellSide.ActionType, TCellSide.LastPrimitive);
			}

			if (xf != null)
			{
				borders.DiagonalStyle = xf.Borders.DiagonalStyle;
				borders.Diagonal = xf.Borders.Diagonal;
                // Any pattern above None counts as a fill.
                hasFill = xf.FillPattern.Pattern > TFlxPatternStyle.None;
			}
			else
			{
                hasFill = false;
			}

            Deserialize(r, c, borders);

            return borders;
        }

        /// <summary>
        /// These bounds are one past the FlxConsts maxima. Coordinates up to them are passed on to
        /// GetSpan and to the neighbour lookups.
        /// </summary>
        private static int Max_Rows { get { return checked(FlxConsts.Max_Rows + 1); } }
        private static int Max_Columns { get { return checked(FlxConsts.Max_Columns + 1); } }
        /// <summary>
        /// When GetSpan reports (r, c) as merged, each side that faces another cell of the same
        /// span becomes None, so only the span's outer edge keeps borders. Example: in a span over
        /// rows 2 to 4, a cell in row 3 loses both Top and Bottom, while a cell in row 2 keeps its
        /// Top.
        /// </summary>
        private void Deserialize(int r, int c, TFlxBorders b)
        {
			TXlsCellRange BordRange = null;
            bool isMerged = false;
            // Coordinates beyond Max_Rows or Max_Columns skip the span lookup and leave b
            // unchanged.
            if (checked(r <= Max_Rows && c <= Max_Columns))
            {
                BordRange = GetSpan(r, c, out isMerged);
            }

            if (BordRange != null && isMerged)
            {
                if (r > BordRange.Top) b.Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                if (r < BordRange.Bottom) b.Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);

                if (c > BordRange.Left) b.Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                if (c < BordRange.Right) b.Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
            }
        }

		/// <summary>
		/// Half-width offset of the line on one side, in the same units as zoomFactor. None gives
		/// 0. Double is measured as Thin plus an extra CellMarginInPoints, so there
		/// is room for the second stroke.
		/// </summary>
		private double BorderHalfWidth(TFlxBorders borders, TCellSide side)
		{
			TFlxOneBorder br = GetBorderSide(borders, side);
			if (br.Style == TFlxBorderStyle.None) return 0;
			if (br.Style == TFlxBorderStyle.Double)
				return BorderWeight(TFlxBorderStyle.Thin) * 0.36 - MinVisibleSize * zoomFactor + CellMarginInPoints;
			// Example at zoomFactor 1: Medium gives 2 * 0.36 minus MinVisibleSize.
			return BorderWeight(br.Style) * 0.36 - MinVisibleSize * zoomFactor;
		}

		/// <summary>
		/// Relative stroke weight scaled by zoomFactor. Hair is 1/6, medium-weight and slanted
		/// styles are 2, Thick is 3, and everything else including Double is 1.
		/// </summary>
		private double BorderWeight(TFlxBorderStyle a)
		{
			switch (a)
			{
				case TFlxBorderStyle.None:
				// None shares Hair's weight, so it gets a nonzero width rather than 0.
				case TFlxBorderStyle.Hair: return 0.16666666666666666 * zoomFactor;
				case TFlxBorderStyle.Medium:
				case TFlxBorderStyle.Medium_dashed:
				case TFlxBorderStyle.Medium_dash_dot:
				case TFlxBorderStyle.Medium_dash_dot_dot:
				case TFlxBorderStyle.Slanted_dash_dot:
					return 2.0 * zoomFactor;
				case TFlxBorderStyle.Thick:
					return 3 * zoomFactor;
				default: return 1.0 * zoomFactor;
			}
		}

		/// <summary>
		/// The color is left untouched when blackAndWhite is set. Color and dash are assigned only
		/// when they differ from the current values.
		/// </summary>
		private void SetupBorderPen(TUIPen pen, TUIColor color, TFlxBorderStyle a)
		{
            if (!blackAndWhite && pen.Color != color) pen.Color = color;

			TUIDashStyle style = GetBorderDashStyle(a);
            if (pen.DashStyle != style) pen.DashStyle = style;

			double width = BorderWeight(a);

            // Width is scaled by PrintDpi as a percentage, so 100 keeps the weight from
            // BorderWeight unchanged.
            pen.Width = width * TRenderEngine.PrintDpi / 100;
		}

        /// <summary>
        /// Reads the borders and half width on side for (nr, nc) and for the cell offset by
        /// rowOffset and colOffset. That neighbour is read only within 1 to Max_Rows and 1 to
        /// Max_Columns; otherwise otherBorders stays null and otherWidth copies width. maxWidth is
        /// the larger of the two widths before any adjustment.
        /// </summary>
        private void ReadSections(
            int nr, int nc,
            int rowOffset, int colOffset,
            TXlsCellRange Range,
            TCellSide side,
            TCellSide otherSide,
            TFlxBorderStyle lineStyle,
            bool reverse,
            out TFlxBorders borders,
            out double width,
            out TFlxBorders otherBorders,
            out double otherWidth,
            out double maxWidth)
        {
            borders = GetStartLine(nr, nc, Range);
            width = BorderHalfWidth(borders, side);

            otherBorders = null;
            if (checked(nr + rowOffset >= 1 && nr + rowOffset <= Max_Rows && nc + colOffset >= 1 && nc + colOffset <= Max_Columns))
            {
                otherBorders = checked(GetStartLine(nr + rowOffset, nc + colOffset, Range));
            }

            otherWidth = width;
            if (otherBorders != null) otherWidth = BorderHalfWidth(otherBorders, side);

            maxWidth = Math.Max(otherWidth, width);

            // Reversed lines mirror the offsets and shift them by one extra 0.36 * zoomFactor.
            if (reverse)
            {
                // Example at zoomFactor 1: a width of 0.5 becomes -0.5 - 0.36 = -0.86.
                maxWidth = -maxWidth - 0.36 * zoomFactor;
                otherWidth = -otherWidth - 0.36 * zoomFactor;
                width = -width - 0.36 * zoomFactor;
            }
            else
            {
                bool topDouble = GetBorderSide(borders, side).Style == TFlxBorderStyle.Double;
                bool bottomDouble = otherBorders != null && GetBorderSide(otherBorders, side).Style == TFlxBorderStyle.Double;
                bool neighborDouble = false;

                // No neighbour check is made when the line itself is Double. The check also runs
                // only when exactly one of the two cells has Double on this side.
                if (lineStyle != TFlxBorderStyle.Double)
                {
                    if (topDouble ^ bottomDouble)
                    {
                        neighborDouble = TestHexData(nr, nc, Range, side, otherSide);
                    }
                }

                // Any two of the three Double conditions pull all three offsets back by two
                // CellMarginInPoints, while a single Double leaves them unchanged.
                if ((topDouble && bottomDouble) || (topDouble && neighborDouble) || (bottomDouble && neighborDouble))
                {
                    double offset = 2 * CellMarginInPoints;
                    maxWidth -= offset;
                    otherWidth -= offset;
                    width -= offset;
                }
            }
        }

        /// <summary>
        /// Steps one cell across side, for example to row nr - 1 for AfterStart, and reports
        /// whether that cell's otherSide border is Double. A neighbour out of bounds gives false. A
        /// side other than the four listed leaves both deltas at zero and tests the cell itself.
        /// </summary>
        private bool TestHexData(int nr, int nc, TXlsCellRange Range, TCellSide side, TCellSide otherSide)
        {
            int rDelta = 0;
            int cDelta = 0;

            switch (side)
            {
                case TCellSide.LastPrimitive: cDelta = -1; break;
                case TCellSide.ActionType: cDelta = 1; break;
                case TCellSide.AfterStart: rDelta = -1; break;
                case TCellSide.Shadows: rDelta = 1; break;
            }

            if (checked(nr + rDelta >= 1 && nr + rDelta <= Max_Rows && nc + cDelta >= 1 && nc + cDelta <= Max_Columns))
            {
                TFlxBorders aux = checked(GetStartLine(nr + rDelta, nc + cDelta, Range));
                return GetBorderSide(aux, otherSide).Style == TFlxBorderStyle.Double;
            }

            return false;
        }

        /// <summary>
        /// When exactly one of the two cells is Double on side, the segment shrinks to a length of
        /// 2 * CellMarginInPoints. If the first cell is Double, the segment ends at the old lineTo;
        /// if the neighbour is Double, it ends at the old lineFrom. Example: lineFrom 0, lineTo 10,
        /// margin 1 and a Double first cell give lineFrom 10 and lineTo 8. When both or neither
        /// cell is Double, the values stay as they were.
        /// </summary>
        private void GetImage(TFlxBorders borders, TFlxBorders otherBorders, TCellSide side, ref double lineTo, ref double lineFrom)
        {
            bool topIsDouble = GetBorderSide(borders, side).Style == TFlxBorderStyle.Double;
            bool bottomIsDouble = otherBorders != null && GetBorderSide(otherBorders, side).Style == TFlxBorderStyle.Double;

            if (topIsDouble && !bottomIsDouble)
            {
                double offset = 2 * CellMarginInPoints;
                lineFrom = lineTo;
                lineTo = lineTo - offset;
            }
            else if (bottomIsDouble && !topIsDouble)
            {
                double offset = 2 * CellMarginInPoints;
                lineTo = lineFrom;
                lineFrom = lineFrom - offset;
            }
        }

        /// <summary>
        /// Lowers strength by DoubleCellMarginInPoints when cb has a Double diagonal in the
        /// direction def or in Both. For a cell in a merged span, the reduction applies only at the
        /// corner chosen by reverse (left or right column) and side (top or bottom row); other
        /// cells return unchanged. A null cb returns at once.
        /// </summary>
        private void GetCredentials(
            int r,
            int c,
            TFlxBorders cb,
            TFlxDiagonalBorder def,
            TCellSide side,
            TCellSide reverse,
            ref double strength)
        {
            if (cb == null) return;

            TXlsCellRange mergedBorders = null;
			bool merged = false;

            if (cb.DiagonalStyle == TFlxDiagonalBorder.Both || cb.DiagonalStyle == def)
            {
                if (cb.Diagonal.Style == TFlxBorderStyle.Double)
                {
                    // Coordinates out of bounds skip the span lookup and are treated as unmerged,
                    // so the reduction applies directly.
                    if (checked(r <= Max_Rows && c <= Max_Columns))
                    {
                        mergedBorders = GetSpan(r, c, out merged);
                    }

                    if (mergedBorders != null && merged)
                    {
                        switch (reverse)
                        {
                            case TCellSide.LastPrimitive:
                                if (c != mergedBorders.Left) return;
                                break;
                            case TCellSide.ActionType:
                                if (c != mergedBorders.Right) return;
                                break;
                            default:
                                FlxMessages.ThrowException(FlxErr.ErrInternal);
                                break;
                        }

                        switch (side)
                        {
                            case TCellSide.AfterStart:
                                if (r != mergedBorders.Top) return;
                                break;
                            case TCellSide.Shadows:
                                if (r != mergedBorders.Bottom) return;
                                break;
                            default:
                                FlxMessages.ThrowException(FlxErr.ErrInternal);
                                break;
                        }
                    }

                    strength -= DoubleCellMarginInPoints;
                }
            }
        }

#endregion

    }
}
