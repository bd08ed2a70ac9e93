/*
 * Draws conditional-format visuals onto an IFlxGraphics target: data bars through FlushTests and
 * icon-set icons through ShowViewModel. ShowViewModel picks a per-set method, which builds a pen
 * and brush from the value index, disposes them through using blocks, and passes them to a shape
 * routine. Shapes come from integer coordinate tables scaled into the destination rectangle, from
 * a down-arrow outline rotated about the centre, or from arcs turned into Bezier points. The
 * graphics target and the pen-width factor are fixed at construction and shared by every draw
 * call.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class ClientStrings
	{
		/// <summary>
		/// Every shape is drawn here; it also supplies the shared BrushesBlack and BrushesWhite
		/// brushes used by some icons.
		/// </summary>
		private readonly IFlxGraphics res;
		/// <summary>
		/// Multiplies icon pen widths through CreateScaledPen; when it is below 1 it also shrinks
		/// the data-bar margin.
		/// </summary>
		private readonly double thicknessFactor;
		/// <summary>
		/// Base pen width. Data-bar borders and the axis line use it as is, while icon pens
		/// multiply it by thicknessFactor.
		/// </summary>
		private const double thickness = 0.5;


		public ClientStrings(IFlxGraphics aRes, double aThicknessFactor)
		{
			res = aRes;
			thicknessFactor = aThicknessFactor;
		}

		/// <summary>
		/// Places cf.Rectangle, given as fractions, inside the cell minus a margin on every side.
		/// Example: cell width 100, warningSize 2 and factor 0.5 give a margin of 1 and an inner
		/// width of 98, so Left 0.25 and Width 0.5 give a bar starting at cell Left + 1 + 24.5 that
		/// is 49 wide.
		/// </summary>
		public void FlushTests(double warningSize, bool darkMode, TUIRectangle destinationRect, TDrawingConditionalFormatDataBar cf)
		{
			// A factor of 1 or more keeps warningSize; only smaller factors shrink the margin.
			double adjustedWarningSize = thicknessFactor > 1 ? warningSize : warningSize * thicknessFactor;
			TUIRectangle barpctRec = cf.Rectangle;

			// Negative when the margins are wider than the cell. Nothing is drawn then, not even
			// the axis.
			double barWidthPct = (destinationRect.Width - adjustedWarningSize * 2) * barpctRec.Width;
			if (barWidthPct < 0)
				return;
			// A zero-width bar still goes on when an axis colour exists, so the axis line alone
			// gets drawn.
			if (cf.AxisColor.IsEmpty && barWidthPct == 0)
				return;

			double barHeight = (destinationRect.Height - adjustedWarningSize * 2) * barpctRec.Height;
			// Checked before the clip is touched, so a bar with no height leaves the graphics
			// state unchanged.
			if (barHeight <= 0)
				return;

			// Left and top use the same margin-plus-fraction mapping as the width and height.
			TUIRectangle barRect = new TUIRectangle(destinationRect.Left + adjustedWarningSize + (destinationRect.Width - adjustedWarningSize * 2) * barpctRec.Left,
				destinationRect.Top + adjustedWarningSize + (destinationRect.Height - adjustedWarningSize * 2) * barpctRec.Top,
				barWidthPct, barHeight);

			// The clip becomes the whole cell rather than the inner area, and this method leaves
			// it set. It lets the full-height axis line through while keeping drawing inside the
			// cell.
			res.SetClipReplace(destinationRect);
			if (barWidthPct > 0)
			{
				// darkMode is passed as noBorder, so dark mode drops the border. Either pen or
				// brush can be null for an empty colour.
				using (TUIPen penBar = CreatePen(cf.BorderColor, darkMode))
				using (TUIBrush brushBar = CreateBrush(barRect, cf.FillColor, cf.IsGradient, cf.IsRightToLeft))
				{
					res.DrawAndFillRectangle(penBar, brushBar, barRect.Left, barRect.Top, barRect.Width, barRect.Height);
				}
			}

			if (!cf.AxisColor.IsEmpty)
			{
				using (TUIPen axisPen = TUIPen.Create(cf.AxisColor, thickness))
				{
					// DashStyle is set only when a pen was actually created.
					if (axisPen != null) axisPen.DashStyle = TUIDashStyle.Dot;
					// The axis sits at the edge where the bar starts: the right edge of
					// cf.Rectangle in right-to-left mode, the left edge otherwise. Example: a
					// fraction of 0.4 with inner width 98 and margin 1 gives x = cell Left + 1 +
					// 39.2.
					double left = cf.IsRightToLeft ? cf.Rectangle.Right : cf.Rectangle.Left;
					double x = destinationRect.Left + adjustedWarningSize + (destinationRect.Width - 2 * adjustedWarningSize) * left;
					// Unlike the bar, the axis ignores the margin and runs the full cell height.
					res.DrawLine(axisPen, x, destinationRect.Top, x, destinationRect.Bottom);
				}
			}
		}

		/// <summary>
		/// Returns null for an empty colour or when noBorder is set. Otherwise the width is the
		/// unscaled 0.5.
		/// </summary>
		private TUIPen CreatePen(TUIColor borderColor, bool noBorder)
		{
			if (borderColor.IsEmpty || noBorder)
				return null;

			return TUIPen.Create(borderColor, thickness);
		}

		/// <summary>
		/// Returns null for an empty fill. A gradient blends the fill colour with white, and
		/// right-to-left swaps the two ends to mirror the fade.
		/// </summary>
		private TUIBrush CreateBrush(TUIRectangle barRect, TUIColor fillColor, bool isGradient, bool isRightToLeft)
		{
			if (fillColor.IsEmpty)
				return null;

			if (isGradient)
			{
				if (isRightToLeft)
					return TUILinearGradientBrush.Create(barRect, TUIColor.FromArgb(255, 255, 255), fillColor, 0, false);

				return TUILinearGradientBrush.Create(barRect, fillColor, TUIColor.FromArgb(255, 255, 255), 0, false);
			}

			return TUISolidBrush.Create(fillColor);
		}

		/// <summary>
		/// iconValueIndex counts from 0 at the low end, where the helpers give red or a down arrow.
		/// An icon set with no case here draws nothing. An index a shape switch doesn't list also
		/// draws nothing, though most colour helpers send such indices to green.
		/// </summary>
		public void ShowViewModel(TUIRectangle bounds, TCondFmtIconSet iconType, int iconValueIndex)
		{
			switch (iconType)
			{
				case TCondFmtIconSet.Set3Arrows:
					Draw3Arrows(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set3ArrowsGray:
					Draw3ArrowsGray(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set3Flags:
					Draw3Flags(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set3TrafficLights1:
					Draw3TrafficLights1(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set3TrafficLights2:
					Draw3TrafficLights2(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set3Signs:
					Draw3Signs(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set3Symbols:
					Draw3Symbols(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set3Symbols2:
					Draw3Symbols2(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set4Arrows:
					Draw4Arrows(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set4ArrowsGray:
					Draw4ArrowsGray(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set4RedToBlack:
					Draw4RedToBlack(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set4Rating:
					Draw4Rating(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set4TrafficLights:
					Draw4TrafficLights(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set5Arrows:
					Draw5Arrows(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set5ArrowsGray:
					Draw5ArrowsGray(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set5Rating:
					Draw5Rating(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set5Quarters:
					Draw5Quarters(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set3Triangles:
					Draw3Triangles(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set3Stars:
					Draw3Stars(bounds, iconValueIndex);
					break;
				case TCondFmtIconSet.Set5Boxes:
					Draw5Boxes(bounds, iconValueIndex);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Every per-set method follows this pattern: a colour chosen by index, a shape chosen by
		/// index, and disposal of the pen and brush after the shape is drawn.
		/// </summary>
		private void Draw3Arrows(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = TrafficBrush3(boundRect, i))
			using (TUIPen pen = TrafficPen3(i))
				Draw3ArrowShape(i, pen, brush, boundRect);
		}

		/// <summary>
		/// The gray variants use one brush and pen for every index, so only the arrow direction
		/// tells the values apart.
		/// </summary>
		private void Draw3ArrowsGray(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = GrayArrowBrush(boundRect))
			using (TUIPen pen = GrayArrowPen())
				Draw3ArrowShape(i, pen, brush, boundRect);
		}

		/// <summary>
		/// The flag shape is the same for every index; only its colour changes.
		/// </summary>
		private void Draw3Flags(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = TrafficBrush3(boundRect, i))
			using (TUIPen pen = TrafficPen3(i))
				DrawFlag(pen, brush, boundRect);
		}

		private void Draw3TrafficLights1(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = TrafficBrush3(boundRect, i))
			using (TUIPen pen = TrafficPen3(i))
				DrawEllipse(pen, brush, boundRect);
		}

		/// <summary>
		/// A black backing shape goes first, then the coloured light inset by an eighth on each
		/// side. Example: a 16-wide rectangle gives a light 12 wide. The backing pen width is
		/// thicknessFactor itself, twice a scaled pen.
		/// </summary>
		private void Draw3TrafficLights2(TUIRectangle boundRect, int i)
		{
			using (TUIPen blackPen = TUIPen.Create(Colors.Black, thicknessFactor))
				DrawLightBackground(blackPen, res.BrushesBlack, boundRect);

			using (TUIBrush brush = TrafficBrush3(boundRect, i))
			using (TUIPen pen = TrafficPen3(i))
				DrawEllipse(pen, brush, TUIRectangle.Inflate(boundRect, -boundRect.Width / 8, -boundRect.Height / 8));
		}

		private void Draw3Signs(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = TrafficBrush3(boundRect, i))
			using (TUIPen pen = TrafficPen3(i))
				DrawSign(i, pen, brush, boundRect);
		}

		private void Draw3Symbols(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = TrafficBrush3(boundRect, i))
			using (TUIPen pen = TrafficPen3(i))
				DrawCircledSymbol(i, pen, brush, boundRect);
		}

		private void Draw3Symbols2(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = TrafficBrush3(boundRect, i))
			using (TUIPen pen = TrafficPen3(i))
				DrawSymbol(i, pen, brush, boundRect);
		}

		private void Draw4Arrows(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = TrafficBrush4(boundRect, i))
			using (TUIPen pen = TrafficPen4(i))
				Draw4ArrowShape(i, pen, brush, boundRect);
		}

		private void Draw4ArrowsGray(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = GrayArrowBrush(boundRect))
			using (TUIPen pen = GrayArrowPen())
				Draw4ArrowShape(i, pen, brush, boundRect);
		}

		private void Draw4RedToBlack(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = RedToBlackBrush(i))
			using (TUIPen pen = RedToBlackPen(i))
				DrawEllipse(pen, brush, boundRect);
		}

		/// <summary>
		/// Passes i + 1, so index 0 already lights one of the four bars and index 3 lights all of
		/// them.
		/// </summary>
		private void Draw4Rating(TUIRectangle boundRect, int i)
		{
			using (TUIPen sp1 = BluePen())
			using (TUIPen sp2 = LightGrayPen())
			using (TUIBrush b1 = BlueBrush(boundRect))
			using (TUIBrush b2 = LightGrayBrush())
				DrawRatingBars(boundRect, i + 1, sp1, sp2, b1, b2);
		}

		private void Draw4TrafficLights(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = TrafficBrushBlack4(boundRect, i))
			using (TUIPen pen = TrafficPenBlack4(i))
				DrawEllipse(pen, brush, boundRect);
		}

		private void Draw5Arrows(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = TrafficBrush5(boundRect, i))
			using (TUIPen pen = TrafficPen5(i))
				Draw5ArrowShape(i, pen, brush, boundRect);
		}

		private void Draw5ArrowsGray(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = GrayArrowBrush(boundRect))
			using (TUIPen pen = GrayArrowPen())
				Draw5ArrowShape(i, pen, brush, boundRect);
		}

		/// <summary>
		/// Passes i unchanged, so index 0 lights no bar and index 4 lights all four.
		/// </summary>
		private void Draw5Rating(TUIRectangle boundRect, int i)
		{
			using (TUIPen sp1 = BluePen())
			using (TUIPen sp2 = LightGrayPen())
			using (TUIBrush b1 = BlueBrush(boundRect))
			using (TUIBrush b2 = LightGrayBrush())
				DrawRatingBars(boundRect, i, sp1, sp2, b1, b2);
		}

		/// <summary>
		/// Each step draws a white circle with a border and then overlays a dark pie. Index 4 fills
		/// the circle with the dark brush instead.
		/// </summary>
		private void Draw5Quarters(TUIRectangle boundRect, int i)
		{
			// The same gray is used for the border pen and for the pie fill.
			TUIColor borderColor = TUIColor.FromArgb(80, 80, 80);
			using (TUISolidBrush borderBrush = TUISolidBrush.Create(borderColor))
			using (TUIPen borderPen = CreateScaledPen(borderColor))
			{
				switch (i)
				{
					case 0:
						DrawEllipse(borderPen, res.BrushesWhite, boundRect);
						break;
					case 1:
						DrawEllipse(borderPen, res.BrushesWhite, boundRect);
						// Angles are in radians, from -PI/2 (the top) clockwise to the angle
						// given: 0 fills one quarter, PI/2 half, PI three quarters; index 4
						// fills the whole circle instead.
						DrawPie(null, borderBrush, boundRect, -Math.PI / 2, 0);
						break;
					case 2:
						DrawEllipse(borderPen, res.BrushesWhite, boundRect);
						DrawPie(null, borderBrush, boundRect, -Math.PI / 2, Math.PI / 2);
						break;
					case 3:
						DrawEllipse(borderPen, res.BrushesWhite, boundRect);
						DrawPie(null, borderBrush, boundRect, -Math.PI / 2, Math.PI);
						break;
					case 4:
						DrawEllipse(borderPen, borderBrush, boundRect);
						break;
					default:
						break;
				}
			}
		}

		private void Draw3Triangles(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = TrafficBrush3(boundRect, i))
			using (TUIPen pen = TrafficPen3(i))
				DrawTriangleShape(i, pen, brush, boundRect);
		}

		/// <summary>
		/// The light-gray pen outlines the empty parts of a star; the yellow pen outlines the
		/// filled parts.
		/// </summary>
		private void Draw3Stars(TUIRectangle boundRect, int i)
		{
			using (TUIBrush brush = YellowBrush(boundRect))
			using (TUIPen yellowPen = YellowPen())
			using (TUIPen blackPen = LightGrayPen())
				DrawStar(i, blackPen, yellowPen, brush, boundRect);
		}

		/// <summary>
		/// Index i lights i of the four boxes, so 0 lights none and 4 lights all.
		/// </summary>
		private void Draw5Boxes(TUIRectangle boundRect, int i)
		{
			using (TUIPen sp1 = BluePen())
			using (TUIPen sp2 = LightGrayPen())
			using (TUIBrush b1 = BlueBrush(boundRect))
			using (TUIBrush b2 = LightGrayBrush())
				DrawBoxes(boundRect, i, sp1, sp2, b1, b2);
		}

		/// <summary>
		/// The gradient brushes here and below each blend two close shades, usually 10 apart per
		/// channel, at -45 degrees over the icon rectangle.
		/// </summary>
		private TUIBrush BlackBrush(TUIRectangle ir)
		{
			return TUILinearGradientBrush.Create(ir,
				TUIColor.FromArgb(85, 85, 85),
				TUIColor.FromArgb(0, 0, 0), -45, true);
		}

		private TUIPen BlackPen()
		{
			return CreateScaledPen(TUIColor.FromArgb(0, 0, 0));
		}

		private TUIBrush BlueBrush(TUIRectangle ir)
		{
			return TUILinearGradientBrush.Create(ir,
					TUIColor.FromArgb(77, 130, 184),
					TUIColor.FromArgb(87, 140, 194), -45, true);
		}

		private TUIPen BluePen()
		{
			return CreateScaledPen(TUIColor.FromArgb(57, 110, 164));
		}

		private TUIPen GrayArrowPen()
		{
			return CreateScaledPen(TUIColor.FromArgb(64, 64, 64));
		}

		private TUIBrush GrayArrowBrush(TUIRectangle ir)
		{
			return TUILinearGradientBrush.Create(ir,
				TUIColor.FromArgb(190, 190, 190),
				TUIColor.FromArgb(150, 150, 150), -45, true);
		}

		private TUIPen LightGrayPen()
		{
			return CreateScaledPen(TUIColor.FromArgb(162, 162, 162));
		}

		private TUIBrush LightGrayBrush()
		{
			return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
		}

		private TUIPen RedPen()
		{
			return CreateScaledPen(TUIColor.FromArgb(144, 39, 27));
		}

		/// <summary>
		/// Example: a factor of 2 gives a width of 0.5 × 2 = 1.
		/// </summary>
		private TUIPen CreateScaledPen(TUIColor c)
		{
			return TUIPen.Create(c, thickness * thicknessFactor);
		}

		/// <summary>
		/// Ignores thicknessFactor; DrawFlag uses it so the pole width follows the icon size.
		/// </summary>
		private TUIPen CreateFixedPen(TUIColor c, double w)
		{
			return TUIPen.Create(c, w);
		}

		private TUIBrush RedBrush(TUIRectangle ir)
		{
			return TUILinearGradientBrush.Create(ir,
				TUIColor.FromArgb(216, 99, 68),
				TUIColor.FromArgb(226, 109, 78), -45, true);
		}

		private TUIPen GreenPen()
		{
			return CreateScaledPen(TUIColor.FromArgb(35, 95, 30));
		}

		private TUIBrush GreenBrush(TUIRectangle ir)
		{
			return TUILinearGradientBrush.Create(ir,
				TUIColor.FromArgb(118, 167, 151),
				TUIColor.FromArgb(128, 177, 161), -45, true);
		}

		private TUIPen YellowPen()
		{
			return CreateScaledPen(TUIColor.FromArgb(200, 175, 80));
		}

		private TUIBrush YellowBrush(TUIRectangle ir)
		{
			return TUILinearGradientBrush.Create(ir,
				TUIColor.FromArgb(234, 194, 130),
				TUIColor.FromArgb(244, 204, 140), -45, true);
		}

		/// <summary>
		/// 0 gives red and 1 gives yellow. Any other value, negative ones included, gives green.
		/// </summary>
		private TUIPen TrafficPen3(int i)
		{
			if (i == 0)
				return this.RedPen();
			if (i == 1)
				return this.YellowPen();

			return this.GreenPen();
		}

		private TUIBrush TrafficBrush3(TUIRectangle ir, int i)
		{
			if (i == 0)
				return this.RedBrush(ir);
			if (i == 1)
				return this.YellowBrush(ir);

			return this.GreenBrush(ir);
		}

		/// <summary>
		/// For four values, 0 gives red, 1 and 2 give yellow, and everything else gives green.
		/// </summary>
		private TUIPen TrafficPen4(int i)
		{
			if (i == 0)
				return this.RedPen();
			if (i == 1 || i == 2)
				return this.YellowPen();

			return this.GreenPen();
		}

		private TUIBrush TrafficBrush4(TUIRectangle ir, int i)
		{
			if (i == 0)
				return this.RedBrush(ir);
			if (i == 1 || i == 2)
				return this.YellowBrush(ir);

			return this.GreenBrush(ir);
		}

		/// <summary>
		/// 0 gives black, 1 red, 2 yellow, and anything else green.
		/// </summary>
		private TUIPen TrafficPenBlack4(int i)
		{
			if (i == 0)
				return this.BlackPen();
			if (i == 1)
				return this.RedPen();
			if (i == 2)
				return this.YellowPen();

			return this.GreenPen();
		}

		private TUIBrush TrafficBrushBlack4(TUIRectangle ir, int i)
		{
			if (i == 0)
				return this.BlackBrush(ir);
			if (i == 1)
				return this.RedBrush(ir);
			if (i == 2)
				return this.YellowBrush(ir);

			return this.GreenBrush(ir);
		}

		/// <summary>
		/// For five values, 0 gives red, 1 to 3 give yellow, and everything else gives green.
		/// </summary>
		private TUIPen TrafficPen5(int i)
		{
			if (i == 0)
				return this.RedPen();
			if (i == 1 || i == 2 || i == 3)
				return this.YellowPen();

			return this.GreenPen();
		}

		private TUIBrush TrafficBrush5(TUIRectangle ir, int i)
		{
			if (i == 0)
				return this.RedBrush(ir);
			if (i == 1 || i == 2 || i == 3)
				return this.YellowBrush(ir);

			return this.GreenBrush(ir);
		}

		/// <summary>
		/// 0 gives dark gray, 1 light gray and 2 pale red. Any other index gives full red.
		/// </summary>
		private TUIBrush RedToBlackBrush(int i)
		{
			switch (i)
			{
				case 0:
					return TUISolidBrush.Create(TUIColor.FromArgb(80, 80, 80));
				case 1:
					return TUISolidBrush.Create(TUIColor.FromArgb(177, 177, 177));
				case 2:
					return TUISolidBrush.Create(TUIColor.FromArgb(237, 185, 171));
				default:
					return TUISolidBrush.Create(TUIColor.FromArgb(216, 99, 68));
			}
		}

		private TUIPen RedToBlackPen(int i)
		{
			// The outline is each fill colour darkened by 20 per channel, for example 80 becomes
			// 60. The smallest channel, 68, stays positive at 48.
			int decreaseRGB = 20;
			switch (i)
			{
				case 0:
					return CreateScaledPen(TUIColor.FromArgb(80 - decreaseRGB, 80 - decreaseRGB, 80 - decreaseRGB));
				case 1:
					return CreateScaledPen(TUIColor.FromArgb(177 - decreaseRGB, 177 - decreaseRGB, 177 - decreaseRGB));
				case 2:
					return CreateScaledPen(TUIColor.FromArgb(237 - decreaseRGB, 185 - decreaseRGB, 171 - decreaseRGB));
				default:
					return CreateScaledPen(TUIColor.FromArgb(216 - decreaseRGB, 99 - decreaseRGB, 68 - decreaseRGB));
			}
		}
		#region 64x Points

		/// <summary>
		/// Reads coords as x,y pairs on a 0..baseCoord grid and maps them linearly into the
		/// rectangle. Example: base 64 and width 16 turn x = 32 into Left + 8. An odd trailing
		/// value is ignored.
		/// </summary>
		private static TPointF[] ScalePoints(TUIRectangle destinationRect, int[] p64x, double baseCoord)
		{
			TPointF[] ret = new TPointF[p64x.Length / 2];
			for (int i = 0; i < ret.Length; i++)
			{
				double aff = destinationRect.Left + (double)p64x[i * 2] * destinationRect.Width / baseCoord;
				ret[i] = new TPointF(aff,
					destinationRect.Top + ((double)p64x[i * 2 + 1]) * destinationRect.Height / baseCoord);
			}
			return ret;
		}


		/// <summary>
		/// Builds one half of a star, mirrored from the right edge when rightToLeft is set. Two
		/// points are appended: a return to the first point, then a point on that x at mid-height.
		/// The outline's first and last points sit at x = 16 of 32, the centre line, so both halves
		/// meet there and stay closed along it.
		/// </summary>
		private static TPointF[] HalfStarPoints(TUIRectangle destinationRect, int[] coords, double baseCoord, bool rightToLeft)
		{
			TPointF[] ret = new TPointF[coords.Length / 2 + 2];
			for (int i = 0; i < ret.Length - 2; i++)
			{
				double aff =
					rightToLeft
					? destinationRect.Right - (double)coords[i * 2] * destinationRect.Width / baseCoord
					: destinationRect.Left + (double)coords[i * 2] * destinationRect.Width / baseCoord;

				ret[i] = new TPointF(aff,
					destinationRect.Top + ((double)coords[i * 2 + 1]) * destinationRect.Height / baseCoord);
			}
			ret[ret.Length - 2] = ret[0];
			ret[ret.Length - 1] = new TPointF(ret[0].X, destinationRect.Top + destinationRect.Height / 2);
			return ret;
		}


		/// <summary>
		/// Yields n + (n − 2) points for n coordinate pairs. The n half-outline points come first,
		/// then the interior points mirrored from the right edge in reverse order. The end points
		/// lie on the centre line and are not doubled. Example: StarCoords has 6 pairs and gives 10
		/// points.
		/// </summary>
		private static TPointF[] MirroredPoints(TUIRectangle destinationRect, int[] coords, double baseCoord)
		{
			TPointF[] ret = new TPointF[coords.Length - 2];
			for (int i = 0; i < coords.Length / 2; i++)
			{
				double aff = destinationRect.Left + (double)coords[i * 2] * destinationRect.Width / baseCoord;
				ret[i] = new TPointF(aff,
					destinationRect.Top + ((double)coords[i * 2 + 1]) * destinationRect.Height / baseCoord);
			}
			for (int i = 1; i < coords.Length / 2 - 1; i++)
			{
				double affi = destinationRect.Right - (double)coords[i * 2] * destinationRect.Width / baseCoord;
				ret[ret.Length - i] = new TPointF(affi,
					destinationRect.Top + ((double)coords[i * 2 + 1]) * destinationRect.Height / baseCoord);
			}
			return ret;
		}

		/// <summary>
		/// A down-pointing arrow on a 64 grid, with its tip at (32, 64). The other directions
		/// rotate this outline.
		/// </summary>
		private static readonly int[] ArrowCoords = { 25, 0, 39, 0, 39, 40, 58, 20, 58, 40, 32, 64, 6, 40, 6, 20, 25, 40 };

		private void DrawArrowDown(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			res.DrawAndFillPolygon(pen, brush, ArrowPoints(destinationRect));
		}

		private static TPointF[] ArrowPoints(TUIRectangle destinationRect)
		{
			return ScalePoints(destinationRect, ArrowCoords, 64);
		}

		private void DrawArrowUp(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			DrawRotatedArrow(pen, brush, destinationRect, 180);
		}

		private void DrawArrowSide(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			DrawRotatedArrow(pen, brush, destinationRect, -90);
		}

		/// <summary>
		/// Rotates each point about the rectangle centre. With y growing downward, a positive angle
		/// turns clockwise. Example: -90 has cos 0 and sin -1, so the down offset (0, 1) becomes
		/// (1, 0) and the arrow points right. -45 points down-right, -135 up-right, and 180 up.
		/// </summary>
		private void DrawRotatedArrow(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect, double angleDegrees)
		{
			TPointF[] points = ArrowPoints(destinationRect);

			double cos = Math.Cos(angleDegrees * Math.PI / 180);
			double sin = Math.Sin(angleDegrees * Math.PI / 180);
			double xcenter = destinationRect.Left + destinationRect.Width / 2d;
			double ycenter = destinationRect.Top + destinationRect.Height / 2d;
			TPointF[] rotated = new TPointF[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				double x = points[i].X;
				double y = points[i].Y;

				double ax = x - xcenter;
				double ay = y - ycenter;

				rotated[i] = new TPointF(xcenter + ax * cos - ay * sin, ycenter + ax * sin + ay * cos);

			}
			res.DrawAndFillPolygon(pen, brush, rotated);
		}

		/// <summary>
		/// 0 points down, 1 right and 2 up. Other indices draw nothing.
		/// </summary>
		private void Draw3ArrowShape(int i, TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			switch (i)
			{
				case 0:
					DrawArrowDown(pen, brush, destinationRect);
					break;
				case 1:
					DrawArrowSide(pen, brush, destinationRect);
					break;
				case 2:
					DrawArrowUp(pen, brush, destinationRect);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 0 points down, 1 down-right, 2 up-right and 3 up.
		/// </summary>
		private void Draw4ArrowShape(int i, TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			switch (i)
			{
				case 0:
					DrawArrowDown(pen, brush, destinationRect);
					break;
				case 1:
					DrawRotatedArrow(pen, brush, destinationRect, -45);
					break;
				case 2:
					DrawRotatedArrow(pen, brush, destinationRect, -135);
					break;
				case 3:
					DrawArrowUp(pen, brush, destinationRect);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Like the four-arrow set, with a horizontal arrow added as the middle value.
		/// </summary>
		private void Draw5ArrowShape(int i, TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			switch (i)
			{
				case 0:
					DrawArrowDown(pen, brush, destinationRect);
					break;
				case 1:
					DrawRotatedArrow(pen, brush, destinationRect, -45);
					break;
				case 2:
					DrawArrowSide(pen, brush, destinationRect);
					break;
				case 3:
					DrawRotatedArrow(pen, brush, destinationRect, -135);
					break;
				case 4:
					DrawArrowUp(pen, brush, destinationRect);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// The pole sits one eighth in from the left and is half an eighth wide. The triangular
		/// pennant starts just past the pole and reaches 4.5/8 of the height. Example: a 16-wide
		/// rectangle has a pole width of 1 and a delta of 1.25, so the pennant spans Left + 3.25 to
		/// Right − 3.25.
		/// </summary>
		private void DrawFlag(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			double cellSize = destinationRect.Width / 8;
			double cellHSize = destinationRect.Height / 8;
			double flagLineWidth = cellSize / 2;

			using (TUIPen flagPen = CreateFixedPen(TUIColor.FromArgb(80, 80, 80), flagLineWidth))
			{
				res.DrawLine(flagPen, destinationRect.Left + cellSize, destinationRect.Top, destinationRect.Left + cellSize, destinationRect.Bottom);
			}

			double delta = flagLineWidth + 0.25;
			res.DrawAndFillPolygon(pen, brush,
				new TPointF[]{new TPointF(destinationRect.Left + cellSize + delta, destinationRect.Top + 0.5 * thicknessFactor),
					new TPointF(destinationRect.Right - (cellSize + delta), destinationRect.Top + 2 * cellHSize),
					new TPointF(destinationRect.Left + cellSize + delta, destinationRect.Top + 4.5 * cellHSize)});
		}

		/// <summary>
		/// A full 2π arc about the centre is converted to points and drawn closed. The local named
		/// res shadows the field, so the field is reached through this.res.
		/// </summary>
		private void DrawEllipse(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			double halfw = destinationRect.Width / 2;
			double halfh = destinationRect.Height / 2;

			TPointF[] res = TArcToBezier.ReplaceAll(destinationRect.Left + halfw, destinationRect.Top + halfh,
				halfw, halfh,
				0, 0, Math.PI * 2);

			this.res.DrawAndFillBeziers(pen, brush, res, true);
		}

		/// <summary>
		/// Appends one extra three-point segment: the arc end, the centre and the centre again. Its
		/// control points lie on the line to the centre, so it draws a straight edge there, and
		/// closing adds the other radius.
		/// </summary>
		private void DrawPie(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect,
			double startAngle, double sweepAngle)
		{
			double halfw = destinationRect.Width / 2;
			double halfh = destinationRect.Height / 2;

			TPointF[] bz = TArcToBezier.ReplaceAll(destinationRect.Left + halfw, destinationRect.Top + halfh,
				halfw, halfh,
				0, startAngle, sweepAngle);

			Array.Resize(ref bz, bz.Length + 3);
			bz[bz.Length - 3] = bz[bz.Length - 4];
			bz[bz.Length - 2] = new TPointF(destinationRect.Left + halfw, destinationRect.Top + halfh);
			bz[bz.Length - 1] = bz[bz.Length - 2];

			res.DrawAndFillBeziers(pen, brush, bz, true);
		}

		private void DrawLightBackground(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			TShapeRenderer.LongFromYaml(res, destinationRect, TClippingStyle.None, 0.2, brush, pen);
		}

		/// <summary>
		/// Builds an equilateral triangle from the width and centres it vertically. Example: a 16
		/// by 16 rectangle gives a height of about 13.86 and an offset of about 1.07 at the top and
		/// bottom.
		/// </summary>
		private void DrawTriangle(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			double height = destinationRect.Width * Math.Sqrt(3) / 2;
			double deltaVert = (destinationRect.Height - height) / 2;

			res.DrawAndFillPolygon(pen, brush,
				new TPointF[]{new TPointF(destinationRect.Left + destinationRect.Width / 2, destinationRect.Top + deltaVert),
					new TPointF(destinationRect.Left, destinationRect.Bottom - deltaVert),
					new TPointF(destinationRect.Right, destinationRect.Bottom - deltaVert)});
		}

		/// <summary>
		/// The base is half the width tall, but the offset divides by 2.5. Example: 16 by 16 gives
		/// an offset of 3.2 and a triangle 9.6 tall.
		/// </summary>
		private void DrawTriangleUp(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			double height = destinationRect.Width / 2;
			double deltaVert = (destinationRect.Height - height) / 2.5;

			res.DrawAndFillPolygon(pen, brush,
				new TPointF[]{new TPointF(destinationRect.Left + destinationRect.Width / 2, destinationRect.Top + deltaVert),
					new TPointF(destinationRect.Left, destinationRect.Bottom - deltaVert),
					new TPointF(destinationRect.Right, destinationRect.Bottom - deltaVert)});
		}

		/// <summary>
		/// Vertical mirror of DrawTriangleUp, with the apex at the bottom.
		/// </summary>
		private void DrawTriangleDown(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			double height = destinationRect.Width / 2;
			double deltaVert = (destinationRect.Height - height) / 2.5;

			res.DrawAndFillPolygon(pen, brush,
				new TPointF[]{new TPointF(destinationRect.Left + destinationRect.Width / 2, destinationRect.Bottom - deltaVert),
					new TPointF(destinationRect.Left, destinationRect.Top + deltaVert),
					new TPointF(destinationRect.Right, destinationRect.Top+ deltaVert)});
		}

		/// <summary>
		/// Each vertex touches the middle of one side of the rectangle.
		/// </summary>
		private void DrawDiamond(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			res.DrawAndFillPolygon(pen, brush,
				new TPointF[]{new TPointF(destinationRect.Left + destinationRect.Width / 2, destinationRect.Top),
					new TPointF(destinationRect.Left, destinationRect.Top + destinationRect.Height / 2),
					new TPointF(destinationRect.Left + destinationRect.Width / 2, destinationRect.Bottom),
					new TPointF(destinationRect.Right, destinationRect.Top + destinationRect.Height / 2)});
		}

		#endregion 

		#region 32x Points
		/// <summary>
		/// A check mark outline on a 32 grid.
		/// </summary>
		private static readonly int[] CheckCoords =new int[]{
			0, 16, 5, 11, 13, 20, 27, 2, 32, 8, 13, 31
		};

		private void DrawCheck(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			res.DrawAndFillPolygon(pen, brush, ScalePoints(destinationRect, CheckCoords, 32));
		}

		private static readonly int[] ExclamationCoords = new int[]
		{
			13, 0, 14, 22, 19, 22, 20, 0
		};
		/// <summary>
		/// The bar is scaled on a base of 33. The dot is a fifth of the size, centred horizontally,
		/// with its top at three quarters of the height. Example: width 20 gives a 4 by 4 dot
		/// starting at centre − 2.
		/// </summary>
		private void DrawExclamation(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			res.DrawAndFillPolygon(pen, brush, ScalePoints(destinationRect, ExclamationCoords, 33));
			DrawEllipse(pen, brush, new TUIRectangle(destinationRect.Left + destinationRect.Width / 2 - destinationRect.Width / 10,
				destinationRect.Bottom - destinationRect.Height / 4, destinationRect.Width / 5, destinationRect.Height / 5));
		}
		#endregion

		#region 16x Points
		/// <summary>
		/// A twelve-point X outline on a 16 grid.
		/// </summary>
		private static readonly int[] CrossCoords = new int[]{
		0,3,
		3,0,
		8, 5,
		13, 0,
		16, 3,
		11, 8,
		16, 13,
		13, 16,
		8, 11,
		3, 16,
		0, 13,
		5, 8,};


		private void DrawCross(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			res.DrawAndFillPolygon(pen, brush, ScalePoints(destinationRect, CrossCoords, 16));
		}
		#endregion

		/// <summary>
		/// 0 draws a diamond, 1 a triangle and 2 a circle.
		/// </summary>
		private void DrawSign(int i, TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			switch (i)
			{
				case 0:
					DrawDiamond(pen, brush, destinationRect);
					break;
				case 1:
					DrawTriangle(pen, brush, destinationRect);
					break;
				case 2:
					DrawEllipse(pen, brush, destinationRect);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Left half of a five-point star on a 32 grid, from the top tip to the inner bottom notch.
		/// Both end points lie on x = 16, which MirroredPoints and HalfStarPoints rely on.
		/// </summary>
		static readonly int[] StarCoords = new int[]{
		16, 2,
		12, 13,  
		1, 13,
		10, 20,
		6,31,
		16,24,
		};

		/// <summary>
		/// Draws the coloured circle, then a white symbol inside it, inset by a sixth for the cross
		/// and an eighth for the others. The symbol outline keeps the circle pen's colour at a
		/// quarter of its width, or has no pen when pen is null.
		/// </summary>
		private void DrawCircledSymbol(int i, TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			DrawEllipse(pen, brush, destinationRect);
			using (TUIBrush whiteBrush = TUISolidBrush.Create(Colors.White))
			using (TUIPen whitePen = pen == null ? null : TUIPen.Create(pen.Color, pen.Width / 4))
			{
				switch (i)
				{
					case 0:
						DrawCross(whitePen, whiteBrush, TUIRectangle.Inflate(destinationRect, -destinationRect.Width / 6, -destinationRect.Height / 6));
						break;
					case 1:
						DrawExclamation(whitePen, whiteBrush, TUIRectangle.Inflate(destinationRect, -destinationRect.Width / 8, -destinationRect.Height / 8));
						break;
					case 2:
						DrawCheck(whitePen, whiteBrush, TUIRectangle.Inflate(destinationRect, -destinationRect.Width / 8, -destinationRect.Height / 8));
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Draws the symbol itself in the index colour, with no circle, inset a sixteenth on each
		/// side.
		/// </summary>
		private void DrawSymbol(int i, TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			switch (i)
			{
				case 0:
					DrawCross(pen, brush, TUIRectangle.Inflate(destinationRect, -destinationRect.Width / 16, -destinationRect.Height / 16));
					break;
				case 1:
					DrawExclamation(pen, brush, TUIRectangle.Inflate(destinationRect, -destinationRect.Width / 16, -destinationRect.Height / 16));
					break;
				case 2:
					DrawCheck(pen, brush, TUIRectangle.Inflate(destinationRect, -destinationRect.Width / 16, -destinationRect.Height / 16));
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Four bars a quarter wide each, bottom-aligned, where bar i is (i + 1)/4 tall. Bars with
		/// i below iconValueIndex use the lit pen and brush. Example: index 2 lights the two
		/// shortest bars.
		/// </summary>
		private void DrawRatingBars(TUIRectangle destinationRect, int iconValueIndex,
			TUIPen withTouchpointPen, TUIPen withoutTouchpointPen,
			TUIBrush withTouchpointBrush, TUIBrush withoutTouchpointBrush)
		{
			double w = destinationRect.Width / 4;
			int space = 0;
			double h = destinationRect.Height / 4;

			for (int i = 3; i >= 0; i--)
			{
				TUIBrush brush = i < iconValueIndex ? withTouchpointBrush : withoutTouchpointBrush;
				TUIPen pen = i < iconValueIndex ? withTouchpointPen : withoutTouchpointPen;

				res.DrawAndFillRectangle(pen, brush, destinationRect.Left + w * i + space, destinationRect.Top + (3 - i) * h, w - 2 * space, (i + 1) * h);
			}
		}

		/// <summary>
		/// Lays out a 2 by 2 grid, where i % 2 picks the column and i / 2 the row from the bottom.
		/// Box 0 is bottom-left, 1 bottom-right, 2 top-left and 3 top-right. Boxes with i below
		/// iconValueIndex are lit.
		/// </summary>
		private void DrawBoxes(TUIRectangle destinationRect, int iconValueIndex, TUIPen withTouchpointPen, TUIPen withoutTouchpointPen, TUIBrush withTouchpointBrush, TUIBrush withoutTouchpointBrush)
		{
			double w = destinationRect.Width / 2;
			int space = 0;
			double h = destinationRect.Height / 2;
			int sep = 0;

			for (int i = 3; i >= 0; i--)
			{
				TUIBrush brush = i < iconValueIndex ? withTouchpointBrush : withoutTouchpointBrush;
				TUIPen pen = i < iconValueIndex ? withTouchpointPen : withoutTouchpointPen;


				res.DrawAndFillRectangle(pen, brush,
					destinationRect.Left + w * (i % 2) + space,
					destinationRect.Top + (1 - (i / 2)) * h + sep,
					w - 2 * space, h - 2 * sep);
			}
		}


		/// <summary>
		/// 0 draws a down triangle and 2 an up triangle. 1 draws a flat bar from 2.75/8 to 5.25/8
		/// of the height.
		/// </summary>
		private void DrawTriangleShape(int i, TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			switch (i)
			{
				case 0:
					DrawTriangleDown(pen, brush, destinationRect);
					break;
				case 1:
					res.DrawAndFillRectangle(pen, brush, destinationRect.Left, destinationRect.Top + destinationRect.Height * 2.75 / 8,
						destinationRect.Width, destinationRect.Height * 2.5 / 8);
					break;
				case 2:
					DrawTriangleUp(pen, brush, destinationRect);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 0 draws an empty white star and any index above 1 a full yellow star. Index 1 paints the
		/// right half white by mirroring from the right edge, then the left half yellow.
		/// </summary>
		private void DrawStar(int i, TUIPen blackPen, TUIPen yellowPen, TUIBrush brush, TUIRectangle destinationRect)
		{
			switch (i)
			{
				case 0:
					DrawFullStar(blackPen, res.BrushesWhite, destinationRect);
					break;
				case 1:
					DrawHalfStar(blackPen, res.BrushesWhite, destinationRect, true);
					DrawHalfStar(yellowPen, brush, destinationRect, false);
					break;
				default:
					DrawFullStar(yellowPen, brush, destinationRect);
					break;
			}
		}

		private void DrawHalfStar(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect, bool rightToLeft)
		{
			res.DrawAndFillPolygon(pen, brush, HalfStarPoints(destinationRect, StarCoords, 32, rightToLeft));
		}

		private void DrawFullStar(TUIPen pen, TUIBrush brush, TUIRectangle destinationRect)
		{
			res.DrawAndFillPolygon(pen, brush, MirroredPoints(destinationRect, StarCoords, 32));
		}
	}

}
