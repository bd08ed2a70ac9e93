/*
 * Draws the borders of rendered cells. A straight border segment is drawn either as one stroke or,
 * for Double styles, as two parallel strokes set CellMarginInPoints times an offset away from the
 * nominal line. Diagonal borders of a merged range are drawn once, at its top-left cell, and
 * double diagonals are pulled in where they meet double cell edges. Two static helpers compare
 * edge styles at a corner, carrying a pendingDouble flag from one call to the next. All drawing
 * goes through the shared canvas, with a pen that SetupBorderPen prepares just before the strokes
 * that use it.
 */
using System;
using System.IO;

namespace FlexCel.Render {
	internal partial class TRenderEngine : IObjectPositionProvider {

		/// <summary>
		/// Draws one border segment between (row1,col1) and (row2,col2). ReadSections runs for the
		/// second cell and then the first, and each call returns values that lengthen the segment
		/// past x1/x2 (horizontal) or y1/y2 (vertical). A single stroke uses only the extents.
		/// Double styles refine start and end through GetImage and GetCredentials and then draw two
		/// strokes. Every x coordinate passes through MirrorX with clipValue.
		/// </summary>
		private void OnGetCompleted(int row1, int col1, int row2, int col2, int offset, FlexCel.Core.TXlsCellRange cellRange, TCellSide side, FlexCel.Core.TUIPen pen, FlexCel.Core.TUIColor color, FlexCel.Core.TFlxBorderStyle style, double x1, double y1, double x2, double y2, bool horizontal, bool cellFlag1, bool cellFlag2, double clipValue) {
			// The pen is set up before any DrawLine, so every stroke in this call shares its color
			// and style.
			SetupBorderPen(pen, color, style);
			if (horizontal) {
				ReadSections(row2, col2, offset, 0, cellRange, TCellSide.ActionType, side, style, cellFlag2, out FlexCel.Core.TFlxBorders bordersB, out double startB, out FlexCel.Core.TFlxBorders prevBordersB, out double endB, out double extentB);
				ReadSections(row1, col1, offset, 0, cellRange, TCellSide.LastPrimitive, side, style, cellFlag1, out FlexCel.Core.TFlxBorders bordersA, out double startA, out FlexCel.Core.TFlxBorders prevBordersA, out double endA, out double extentA);
				if (style == FlexCel.Core.TFlxBorderStyle.Double) {
					GetImage(bordersA, prevBordersA, TCellSide.LastPrimitive, ref startA, ref endA);
					GetImage(bordersB, prevBordersB, TCellSide.ActionType, ref startB, ref endB);
					// The cell at row2 adjusts the start values and the cell at row2-1 adjusts the
					// end values. The checked subtraction throws OverflowException rather than
					// wrapping.
					GetCredentials(row2, col1, bordersA, FlexCel.Core.TFlxDiagonalBorder.DiagDown, TCellSide.AfterStart, TCellSide.LastPrimitive, ref startA);
					GetCredentials(row2, col2, bordersB, FlexCel.Core.TFlxDiagonalBorder.DiagUp, TCellSide.AfterStart, TCellSide.ActionType, ref startB);
					GetCredentials(checked(row2 - 1), col1, prevBordersA, FlexCel.Core.TFlxDiagonalBorder.DiagUp, TCellSide.Shadows, TCellSide.LastPrimitive, ref endA);
					GetCredentials(checked(row2 - 1), col2, prevBordersB, FlexCel.Core.TFlxDiagonalBorder.DiagDown, TCellSide.Shadows, TCellSide.ActionType, ref endB);
					// The stroke at larger y is stretched by the end values and the other by the
					// start values. Example: offset 1 and a margin of 1.5 with y1 = 50 put the
					// strokes at y 51.5 and 48.5.
					canvas.DrawLine(pen, MirrorX(x1 - endA, clipValue), y1 + offset * CellMarginInPoints, MirrorX(x2 + endB, clipValue), y2 + offset * CellMarginInPoints);
					canvas.DrawLine(pen, MirrorX(x1 - startA, clipValue), y1 - offset * CellMarginInPoints, MirrorX(x2 + startB, clipValue), y2 - offset * CellMarginInPoints);
				}
				else {
					// Non-double styles give one stroke, lengthened by extentA on the x1 side and
					// extentB on the x2 side.
					canvas.DrawLine(pen, MirrorX(x1 - extentA, clipValue), y1, MirrorX(x2 + extentB, clipValue), y2);
				}
			}
			else {
				// For vertical segments the offset is passed as the column argument instead of the
				// row, and different side selectors are used.
				ReadSections(row2, col2, 0, offset, cellRange, TCellSide.Shadows, side, style, cellFlag2, out FlexCel.Core.TFlxBorders bordersB, out double startB, out FlexCel.Core.TFlxBorders prevBordersB, out double endB, out double extentB);
				ReadSections(row1, col1, 0, offset, cellRange, TCellSide.AfterStart, side, style, cellFlag1, out FlexCel.Core.TFlxBorders bordersA, out double startA, out FlexCel.Core.TFlxBorders prevBordersA, out double endA, out double extentA);
				if (style == FlexCel.Core.TFlxBorderStyle.Double) {
					GetImage(bordersA, prevBordersA, TCellSide.AfterStart, ref startA, ref endA);
					GetImage(bordersB, prevBordersB, TCellSide.Shadows, ref startB, ref endB);
					GetCredentials(row1, col2, bordersA, FlexCel.Core.TFlxDiagonalBorder.DiagDown, TCellSide.AfterStart, TCellSide.LastPrimitive, ref startA);
					GetCredentials(row2, col2, bordersB, FlexCel.Core.TFlxDiagonalBorder.DiagUp, TCellSide.Shadows, TCellSide.LastPrimitive, ref startB);
					// Here the end values come from column col2-1, again with checked subtraction.
					GetCredentials(row1, checked(col2 - 1), prevBordersA, FlexCel.Core.TFlxDiagonalBorder.DiagUp, TCellSide.AfterStart, TCellSide.ActionType, ref endA);
					GetCredentials(row2, checked(col2 - 1), prevBordersB, FlexCel.Core.TFlxDiagonalBorder.DiagDown, TCellSide.Shadows, TCellSide.ActionType, ref endB);
					// The two strokes sit at x minus and plus offset*CellMarginInPoints. The first
					// is stretched by the start values and the second by the end values, A
					// lengthening toward y1 and B toward y2.
					canvas.DrawLine(pen, MirrorX(x1 - offset * CellMarginInPoints, clipValue), y1 - startA, MirrorX(x2 - offset * CellMarginInPoints, clipValue), y2 + startB);
					canvas.DrawLine(pen, MirrorX(x1 + offset * CellMarginInPoints, clipValue), y1 - endA, MirrorX(x2 + offset * CellMarginInPoints, clipValue), y2 + endB);
				}
				else {
					canvas.DrawLine(pen, MirrorX(x1, clipValue), y1 - extentA, MirrorX(x2, clipValue), y2 + extentB);
				}
			}
		}
		/// <summary>
		/// Returns an inset for each end of a diagonal, each either 0 or CellMarginInPoints. The
		/// first cell gives left and top, the second gives right and bottom, and an inset is set
		/// only when the matching edge is Double. With reversed (the up diagonal, whose first cell
		/// is bottom-left) the first cell's Bottom and the second's Top are tested instead. A null
		/// from GetStartLine leaves that cell's insets at zero.
		/// </summary>
		private void GetDiagonalInsets(FlexCel.Core.TXlsCellRange range, int row1, int col1, int row2, int col2, bool reversed, out double leftOffset, out double rightOffset, out double topOffset, out double bottomOffset) {
			FlexCel.Core.TFlxBorders firstBorders = GetStartLine(row1, col1, range);
			FlexCel.Core.TFlxBorders secondBorders = GetStartLine(row2, col2, range);
			// All four outputs start at zero, so a cell without borders or without Double edges
			// adds no inset.
			leftOffset = 0;
			rightOffset = 0;
			topOffset = 0;
			bottomOffset = 0;
			if (firstBorders != null) {
				if (reversed) {
					if (firstBorders.Bottom.Style == FlexCel.Core.TFlxBorderStyle.Double) {
						topOffset = CellMarginInPoints;
					}
				}
				else {
					if (firstBorders.Top.Style == FlexCel.Core.TFlxBorderStyle.Double) {
						topOffset = CellMarginInPoints;
					}
				}
				if (firstBorders.Left.Style == FlexCel.Core.TFlxBorderStyle.Double) {
					leftOffset = CellMarginInPoints;
				}
			}
			if (secondBorders != null) {
				if (reversed) {
					if (secondBorders.Top.Style == FlexCel.Core.TFlxBorderStyle.Double) {
						bottomOffset = CellMarginInPoints;
					}
				}
				else {
					if (secondBorders.Bottom.Style == FlexCel.Core.TFlxBorderStyle.Double) {
						bottomOffset = CellMarginInPoints;
					}
				}
				if (secondBorders.Right.Style == FlexCel.Core.TFlxBorderStyle.Double) {
					rightOffset = CellMarginInPoints;
				}
			}
		}
		/// <summary>
		/// Draws double diagonals as two parallel strokes one spacing constant apart. Each end is
		/// pulled inward by GetDiagonalInsets's insets so the stroke does not run into a double cell border.
		/// </summary>
		private void DrawDoubleDiagonal(FlexCel.Core.TUIPen pen, FlexCel.Core.TFlxBorders borders, double left, double top, double right, double bottom, FlexCel.Core.TXlsCellRange range, FlexCel.Core.TXlsCellRange cellRange) {
			// Each stroke pair lies on both sides of the corner-to-corner line. One stroke's start
			// is shifted by DoubleCellMarginInPoints along x and its end along y, and the other
			// stroke is shifted the opposite way.
			FlexCel.Core.TFlxDiagonalBorder diagonalStyle = borders.DiagonalStyle;
			switch (diagonalStyle) {
				case FlexCel.Core.TFlxDiagonalBorder.DiagDown:
					// DiagDown runs from top-left to bottom-right, so (Top, Left) is the first
					// cell and (Bottom, Right) the second, not reversed.
					GetDiagonalInsets(range, cellRange.Top, cellRange.Left, cellRange.Bottom, cellRange.Right, false, out double downLeft, out double downRight, out double downTop, out double downBottom);
					canvas.DrawLine(pen, left + DoubleCellMarginInPoints + downLeft, top + downTop, right - downRight, bottom - DoubleCellMarginInPoints - downBottom);
					canvas.DrawLine(pen, left + downLeft, top + DoubleCellMarginInPoints + downTop, right - DoubleCellMarginInPoints - downRight, bottom - downBottom);
					break;
				case FlexCel.Core.TFlxDiagonalBorder.Both: {
						GetDiagonalInsets(range, cellRange.Top, cellRange.Left, cellRange.Bottom, cellRange.Right, false, out double leftA, out double rightA, out double topA, out double bottomA);
						FlexCel.Core.TPointF downStart1 = new FlexCel.Core.TPointF(left + DoubleCellMarginInPoints + leftA, top + topA);
						FlexCel.Core.TPointF downEnd1 = new FlexCel.Core.TPointF(right - rightA, bottom - DoubleCellMarginInPoints - bottomA);
						FlexCel.Core.TPointF downStart2 = new FlexCel.Core.TPointF(left + leftA, top + DoubleCellMarginInPoints + topA);
						FlexCel.Core.TPointF downEnd2 = new FlexCel.Core.TPointF(right - DoubleCellMarginInPoints - rightA, bottom - bottomA);
						GetDiagonalInsets(range, cellRange.Bottom, cellRange.Left, cellRange.Top, cellRange.Right, true, out double leftB, out double rightB, out double topB, out double bottomB);
						FlexCel.Core.TPointF upStart1 = new FlexCel.Core.TPointF(left + DoubleCellMarginInPoints + leftB, bottom - topB);
						FlexCel.Core.TPointF upEnd1 = new FlexCel.Core.TPointF(right - rightB, top + DoubleCellMarginInPoints + bottomB);
						FlexCel.Core.TPointF upStart2 = new FlexCel.Core.TPointF(left + leftB, bottom - DoubleCellMarginInPoints - topB);
						FlexCel.Core.TPointF upEnd2 = new FlexCel.Core.TPointF(right - DoubleCellMarginInPoints - rightB, top + bottomB);
						// Both diagonals are not drawn as two crossing doubles. Four polylines are
						// drawn instead, each bending near the center, so every one outlines one
						// of the four triangles the diagonals cut the cell into, and no strokes
						// cross inside.
						FlexCel.Core.TPointF center = new FlexCel.Core.TPointF((left + right) / 2, (top + bottom) / 2);
						double dx = 0;
						double dy = 0;
						double slope = 0;
						// A zero or negative width, or a zero height, leaves slope at 0. Then dx
						// and dy stay 0, all four bends meet at the center, and 1/slope is never
						// evaluated.
						if (right - left > 0) {
							slope = (bottom - top) / (right - left);
						}
						if (slope != 0) {
							// Example: 100 wide and 50 high gives slope 0.5, so dx = D*(1+2)/2 =
							// 1.5D and dy = D*1.5/2 = 0.75D, where D is DoubleCellMarginInPoints.
							// A square cell gives dx = dy = D.
							dx = DoubleCellMarginInPoints * (1 + 1 / slope) / 2;
							dy = DoubleCellMarginInPoints * (1 + slope) / 2;
						}
						// In order, these outline the top, left, bottom and right triangles,
						// bending dy above, dx left of, dy below and dx right of the center.
						canvas.DrawLines(pen, new FlexCel.Core.TPointF[] { downStart1, new FlexCel.Core.TPointF(center.X, center.Y - dy), upEnd2 });
						canvas.DrawLines(pen, new FlexCel.Core.TPointF[] { downStart2, new FlexCel.Core.TPointF(center.X - dx, center.Y), upStart2 });
						canvas.DrawLines(pen, new FlexCel.Core.TPointF[] { upStart1, new FlexCel.Core.TPointF(center.X, center.Y + dy), downEnd2 });
						canvas.DrawLines(pen, new FlexCel.Core.TPointF[] { downEnd1, new FlexCel.Core.TPointF(center.X + dx, center.Y), upEnd1 });
					}
					break;
				case FlexCel.Core.TFlxDiagonalBorder.DiagUp:
					// Same as DiagDown, mirrored: the insets come from the bottom-left and
					// top-right cells with reversed set. The top inset raises the bottom end and
					// the bottom inset lowers the top end.
					GetDiagonalInsets(range, cellRange.Bottom, cellRange.Left, cellRange.Top, cellRange.Right, true, out double upLeft, out double upRight, out double upTop, out double upBottom);
					canvas.DrawLine(pen, left + DoubleCellMarginInPoints + upLeft, bottom - upTop, right - upRight, top + DoubleCellMarginInPoints + upBottom);
					canvas.DrawLine(pen, left + upLeft, bottom - DoubleCellMarginInPoints - upTop, right - DoubleCellMarginInPoints - upRight, top + upBottom);
					break;
			}
		}
		/// <summary>
		/// Draws a range's diagonals only when called for its top-left cell. Null borders, a None
		/// diagonal type or a None style also return without drawing. Right and bottom span the
		/// whole range with exclusive end indexes, hence the +1: columns 2..4 sum the widths of 2,
		/// 3 and 4.
		/// </summary>
		private void DrawDiagonals(FlexCel.Core.TUIPen pen, FlexCel.Core.TFlxBorders borders, double x, double y, int row, int col, FlexCel.Core.TXlsCellRange range, FlexCel.Core.TXlsCellRange cellRange) {
			if (borders == null || borders.DiagonalStyle == FlexCel.Core.TFlxDiagonalBorder.None || borders.Diagonal.Style == FlexCel.Core.TFlxBorderStyle.None
				|| row != cellRange.Top || col != cellRange.Left) {
				return;
			}
			double right = x + SumColWidths(cellRange.Left, checked(cellRange.Right + 1));
			double bottom = y + GetRowOffsetInPoints(cellRange.Top, checked(cellRange.Bottom + 1));
			// The pen takes the diagonal's own color and style before either branch uses it.
			SetupBorderPen(pen, ToUIColor(borders.Diagonal.Color), borders.Diagonal.Style);
			if (borders.Diagonal.Style != FlexCel.Core.TFlxBorderStyle.Double) {
				switch (borders.DiagonalStyle) {
					case FlexCel.Core.TFlxDiagonalBorder.DiagDown:
						canvas.DrawLine(pen, x, y, right, bottom);
						break;
					case FlexCel.Core.TFlxDiagonalBorder.Both:
						canvas.DrawLine(pen, x, y, right, bottom);
						canvas.DrawLine(pen, x, bottom, right, y);
						break;
					case FlexCel.Core.TFlxDiagonalBorder.DiagUp:
						canvas.DrawLine(pen, x, bottom, right, y);
						break;
				}
			}
			else {
				DrawDoubleDiagonal(pen, borders, x, y, right, bottom, range, cellRange);
			}
		}
		/// <summary>
		/// Returns true at once when the previous call left pendingDouble set, when the left edge
		/// or cellA.ErrorHandlers is Double, or when this cell has a Double DiagDown or Both
		/// diagonal. In those cases result stays false. Otherwise the return value and result both
		/// report whether left or ErrorHandlers outranks the base under BorderStyleRank.
		/// </summary>
		private static bool DefineValue(FlexCel.Core.TFlxBorders borders, ref Launchpad cellA, ref Launchpad cellB, bool useOther, ref bool pendingDouble, out bool result) {
			result = false;
			var wasDouble = pendingDouble;
			// pendingDouble is replaced before any return. The old value decides this call, and
			// the new one (a Double DiagUp or Both diagonal) reaches the next call that shares the
			// variable.
			pendingDouble = borders.DiagonalStyle != FlexCel.Core.TFlxDiagonalBorder.None && borders.DiagonalStyle != FlexCel.Core.TFlxDiagonalBorder.DiagDown && borders.Diagonal.Style == FlexCel.Core.TFlxBorderStyle.Double;
			if (wasDouble) {
				return true;
			}
			if (borders.Left.Style == FlexCel.Core.TFlxBorderStyle.Double) {
				return true;
			}
			if (cellA.ErrorHandlers == FlexCel.Core.TFlxBorderStyle.Double) {
				return true;
			}
			if (borders.DiagonalStyle != FlexCel.Core.TFlxDiagonalBorder.None && borders.DiagonalStyle != FlexCel.Core.TFlxDiagonalBorder.DiagUp && borders.Diagonal.Style == FlexCel.Core.TFlxBorderStyle.Double) {
				return true;
			}
			// The base is cellB.OrderList when useOther is set, else this cell's top edge. The
			// comparison is strict, so equal ranks give false.
			int baseWidth = useOther ? BorderStyleRank(cellB.OrderList) : BorderStyleRank(borders.Top.Style);
			result = BorderStyleRank(borders.Left.Style) > baseWidth || BorderStyleRank(cellA.ErrorHandlers) > baseWidth;
			return result;
		}
		/// <summary>
		/// Same rules as DefineValue with the edges swapped: top and cellB.OrderList take the
		/// place of left and cellA.ErrorHandlers.
		/// </summary>
		private static bool Substitute14(FlexCel.Core.TFlxBorders borders, ref Launchpad cellA, ref Launchpad cellB, bool useOther, ref bool pendingDouble, out bool result) {
			result = false;
			var wasDouble = pendingDouble;
			pendingDouble = borders.DiagonalStyle != FlexCel.Core.TFlxDiagonalBorder.None && borders.DiagonalStyle != FlexCel.Core.TFlxDiagonalBorder.DiagDown && borders.Diagonal.Style == FlexCel.Core.TFlxBorderStyle.Double;
			if (wasDouble) {
				return true;
			}
			if (borders.Top.Style == FlexCel.Core.TFlxBorderStyle.Double) {
				return true;
			}
			if (cellB.OrderList == FlexCel.Core.TFlxBorderStyle.Double) {
				return true;
			}
			if (borders.DiagonalStyle != FlexCel.Core.TFlxDiagonalBorder.None && borders.DiagonalStyle != FlexCel.Core.TFlxDiagonalBorder.DiagUp && borders.Diagonal.Style == FlexCel.Core.TFlxBorderStyle.Double) {
				return true;
			}
			int baseWidth = useOther ? BorderStyleRank(cellA.ErrorHandlers) : BorderStyleRank(borders.Left.Style);
			// Example: if the top edge and OrderList rank 1 and the base ranks 1, neither exceeds
			// it and result is false.
			result = BorderStyleRank(borders.Top.Style) > baseWidth || BorderStyleRank(cellB.OrderList) > baseWidth;
			return result;
		}
		/// <summary>
		/// Calls IndexOf and then TestBitwiseNot with one black pen scaled by zoomFactor, which is
		/// disposed after both return. The size reported runs from the top-left of bounds to the
		/// bottom and right that TestBitwiseNot returns. Example: bounds.Top 20 and bottom 140 give
		/// a height of 120.
		/// </summary>
		internal void MakeSingular(FlexCel.Core.TXlsCellRange range, FlexCel.Core.TUIRectangle bounds, TSpannedCells specs, out double height, out double width, bool flag) {
			using (FlexCel.Core.TUIPen pen = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, zoomFactor)) {
				IndexOf(range, bounds, pen, flag);
				TestBitwiseNot(range, bounds, bounds.Right, pen, specs, flag, out double bottom, out double right);
				height = bottom - bounds.Top;
				width = right - bounds.Left;
			}
		}
	}
}
