/*
 * Draws one conditional-format icon into a rectangle, chosen by an icon-set kind and an index
 * within that set. IsEnumerable switches on the set kind. Each DrawX method then builds a pen and
 * brush from small color helpers keyed by the same index, and passes them to a shape helper. The
 * shape helper computes corner points scaled to the rectangle and hands them, with the pen and
 * brush, to the shared canvas. Pens and brushes made here live only for one icon and are disposed
 * when it is done. The canvas's own pens and brushes are used as they are and are not disposed.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class MathReference
	{
		/// <summary>
		/// The only state the class keeps. Every shape ends up as a call on this object, so one
		/// instance draws onto exactly the canvas it was built with.
		/// </summary>
		private readonly VectorParent canvas;

		public MathReference(VectorParent canvas)
		{
			this.canvas = canvas;
		}

		/// <summary>
		/// Entry point for one icon. The index is the icon's position inside the chosen set, for
		/// example 0 to 2 for the Set3 kinds and 0 to 4 for the Set5 kinds. A set kind not listed
		/// here falls through the switch and draws nothing.
		/// </summary>
		public void IsEnumerable(TUIRectangle rect, TCondFmtIconSet condFmt, int index)
		{
			switch (condFmt)
			{
				case TCondFmtIconSet.Set3Arrows:
					Draw3Arrows(rect, index);
					break;

				case TCondFmtIconSet.Set3ArrowsGray:
					Draw3ArrowsGray(rect, index);
					break;

				case TCondFmtIconSet.Set3Flags:
					Draw3Flags(rect, index);
					break;

				case TCondFmtIconSet.Set3TrafficLights1:
					Draw3TrafficLights1(rect, index);
					break;

				case TCondFmtIconSet.Set3TrafficLights2:
					Draw3TrafficLights2(rect, index);
					break;

				case TCondFmtIconSet.Set3Signs:
					Draw3Signs(rect, index);
					break;

				case TCondFmtIconSet.Set3Symbols:
					Draw3Symbols(rect, index);
					break;

				case TCondFmtIconSet.Set3Symbols2:
					Draw3Symbols2(rect, index);
					break;

				case TCondFmtIconSet.Set4Arrows:
					Draw4Arrows(rect, index);
					break;

				case TCondFmtIconSet.Set4ArrowsGray:
					Draw4ArrowsGray(rect, index);
					break;

				case TCondFmtIconSet.Set4RedToBlack:
					Draw4RedToBlack(rect, index);
					break;

				case TCondFmtIconSet.Set4Rating:
					Draw4Rating(rect, index);
					break;

				case TCondFmtIconSet.Set4TrafficLights:
					Draw4TrafficLights(rect, index);
					break;

				case TCondFmtIconSet.Set5Arrows:
					Draw5Arrows(rect, index);
					break;

				case TCondFmtIconSet.Set5ArrowsGray:
					Draw5ArrowsGray(rect, index);
					break;

				case TCondFmtIconSet.Set5Rating:
					Draw5Rating(rect, index);
					break;

				case TCondFmtIconSet.Set5Quarters:
					Draw5Quarters(rect, index);
					break;

				case TCondFmtIconSet.Set3Triangles:
					Draw3Triangles(rect, index);
					break;

				case TCondFmtIconSet.Set3Stars:
					Draw3Stars(rect, index);
					break;

				case TCondFmtIconSet.Set5Boxes:
					Draw5Boxes(rect, index);
					break;
			}
		}

		private void Draw3Arrows(TUIRectangle rect, int index)
		{
			// Pen and brush are created for this one icon and disposed when the using blocks end.
			// Index 0 maps to the Poor colors, 1 to Acceptable, and anything else to OK.
			using (TUIBrush brush = GetBrush3Color(rect, index))
			using (TUIPen pen = GetPen3Color(index))
			{
				DrawArrows3(index, pen, brush, rect);
			}
		}

		private void Draw3ArrowsGray(TUIRectangle rect, int index)
		{
			// Gray sets ignore the index for color and use one gray brush and dark pen, so only
			// the arrow direction changes with the index.
			using (TUIBrush brush = GetBrushGray(rect))
			using (TUIPen pen = GetEmptyPen())
			{
				DrawArrows3(index, pen, brush, rect);
			}
		}

		private void Draw3Flags(TUIRectangle rect, int index)
		{
			using (TUIBrush brush = GetBrush3Color(rect, index))
			using (TUIPen pen = GetPen3Color(index))
			{
				DrawFlag(pen, brush, rect);
			}
		}

		private void Draw3TrafficLights1(TUIRectangle rect, int index)
		{
			using (TUIBrush brush = GetBrush3Color(rect, index))
			using (TUIPen pen = GetPen3Color(index))
			{
				DrawCircle(pen, brush, rect);
			}
		}

		private void Draw3TrafficLights2(TUIRectangle rect, int index)
		{
			// The background is drawn with the canvas's own pen and brush before the colored
			// circle, and it is not disposed here. The circle is then placed in the rectangle
			// shrunk by one eighth of its width and height on each side. For a 16x16 rect that is
			// 2 units per side, leaving a 12x12 circle.
			DrawTrafficLightBackground(canvas.ExplainEndKey, canvas.People, rect);

			using (TUIBrush brush = GetBrush3Color(rect, index))
			using (TUIPen pen = GetPen3Color(index))
			{
				DrawCircle(pen, brush, TUIRectangle.Inflate(rect, -rect.Width / 8, -rect.Height / 8));
			}
		}

		private void Draw3Signs(TUIRectangle rect, int index)
		{
			using (TUIBrush brush = GetBrush3Color(rect, index))
			using (TUIPen pen = GetPen3Color(index))
			{
				DrawSigns(index, pen, brush, rect);
			}
		}

		private void Draw3Symbols(TUIRectangle rect, int index)
		{
			using (TUIBrush brush = GetBrush3Color(rect, index))
			using (TUIPen pen = GetPen3Color(index))
			{
				DrawCircledSymbols(index, pen, brush, rect);
			}
		}

		private void Draw3Symbols2(TUIRectangle rect, int index)
		{
			using (TUIBrush brush = GetBrush3Color(rect, index))
			using (TUIPen pen = GetPen3Color(index))
			{
				DrawSymbols(index, pen, brush, rect);
			}
		}

		private void Draw4Arrows(TUIRectangle rect, int index)
		{
			using (TUIBrush brush = GetBrush4Color(rect, index))
			using (TUIPen pen = GetPen4Color(index))
			{
				DrawArrows4(index, pen, brush, rect);
			}
		}

		private void Draw4ArrowsGray(TUIRectangle rect, int index)
		{
			using (TUIBrush brush = GetBrushGray(rect))
			using (TUIPen pen = GetEmptyPen())
			{
				DrawArrows4(index, pen, brush, rect);
			}
		}

		private void Draw4RedToBlack(TUIRectangle rect, int index)
		{
			// Unlike the other sets, these brushes are solid fills picked directly by index, with
			// no gradient and no rectangle.
			using (TUIBrush brush = GetBrush4Red2Black(index))
			using (TUIPen pen = GetPen4Red2Black(index))
			{
				DrawCircle(pen, brush, rect);
			}
		}

		private void Draw4Rating(TUIRectangle rect, int index)
		{
			// Four disposables are created here, and DrawBars picks the full or empty pair per
			// bar.
			using (TUIPen fullPen = GetPenFilled())
			using (TUIPen emptyPen = GetPenGray())
			using (TUIBrush fullBrush = GetBrushFilled(rect))
			using (TUIBrush emptyBrush = GetBrushEmpty())
			{
				// Passing index + 1 means index 0 already fills one bar, and index 3 fills all
				// four.
				DrawBars(rect, index + 1, fullPen, emptyPen, fullBrush, emptyBrush);
			}
		}

		private void Draw4TrafficLights(TUIRectangle rect, int index)
		{
			using (TUIBrush brush = GetBrush4Traffic(rect, index))
			using (TUIPen pen = GetPen4Traffic(index))
			{
				DrawCircle(pen, brush, rect);
			}
		}

		private void Draw5Arrows(TUIRectangle rect, int index)
		{
			using (TUIBrush brush = GetBrush5Color(rect, index))
			using (TUIPen pen = GetPen5Color(index))
			{
				DrawArrows5(index, pen, brush, rect);
			}
		}

		private void Draw5ArrowsGray(TUIRectangle rect, int index)
		{
			using (TUIBrush brush = GetBrushGray(rect))
			using (TUIPen pen = GetEmptyPen())
			{
				DrawArrows5(index, pen, brush, rect);
			}
		}

		private void Draw5Rating(TUIRectangle rect, int index)
		{
			using (TUIPen fullPen = GetPenFilled())
			using (TUIPen emptyPen = GetPenGray())
			using (TUIBrush fullBrush = GetBrushFilled(rect))
			using (TUIBrush emptyBrush = GetBrushEmpty())
			{
				// Here the index is passed as is, so index 0 leaves all four bars empty and index
				// 4 fills all four. That lets five positions map onto four bars.
				DrawBars(rect, index, fullPen, emptyPen, fullBrush, emptyBrush);
			}
		}

		private void Draw5Quarters(TUIRectangle rect, int index)
		{
			// Uses only canvas-owned pens and brushes, so nothing is created or disposed. Cases 1
			// to 3 first draw the base circle, then a pie starting at -π/2. The pie's end is 0,
			// π/2 or π, so its span is π/2, π or 3π/2: a quarter, a half or three quarters of the
			// full 2π turn.
			switch (index)
			{
				case 0:
					DrawCircle(canvas.ExplainEndKey, canvas.SelectColumns, rect);
					break;

				case 1:
					DrawCircle(canvas.ExplainEndKey, canvas.SelectColumns, rect);
					DrawPie(canvas.ExplainEndKey, canvas.People, rect, -Math.PI / 2, 0);
					break;

				case 2:
					DrawCircle(canvas.ExplainEndKey, canvas.SelectColumns, rect);
					DrawPie(canvas.ExplainEndKey, canvas.People, rect, -Math.PI / 2, Math.PI / 2);
					break;

				case 3:
					DrawCircle(canvas.ExplainEndKey, canvas.SelectColumns, rect);
					DrawPie(canvas.ExplainEndKey, canvas.People, rect, -Math.PI / 2, Math.PI);
					break;

				case 4:
					// The last position draws the whole circle with the People brush instead of
					// overlaying a pie.
					DrawCircle(canvas.ExplainEndKey, canvas.People, rect);
					break;
			}
		}

		private void Draw3Triangles(TUIRectangle rect, int index)
		{
			using (TUIBrush brush = GetBrush3Color(rect, index))
			using (TUIPen pen = GetPen3Color(index))
			{
				DrawTriangles(index, pen, brush, rect);
			}
		}

		private void Draw3Stars(TUIRectangle rect, int index)
		{
			// Stars use the Acceptable pen and brush for filled parts, and a gray pen for the
			// parts shown as empty.
			using (TUIBrush brush = GetAcceptableBrush(rect))
			using (TUIPen pen = GetAcceptablePen())
			using (TUIPen emptyPen = GetPenGray())
			{
				DrawStars(index, emptyPen, pen, brush, rect);
			}
		}

		private void Draw5Boxes(TUIRectangle rect, int index)
		{
			using (TUIPen fullPen = GetPenFilled())
			using (TUIPen emptyPen = GetPenGray())
			using (TUIBrush fullBrush = GetBrushFilled(rect))
			using (TUIBrush emptyBrush = GetBrushEmpty())
			{
				// The index is the number of filled boxes, so 0 leaves all four empty and 4 fills
				// all of them.
				DrawBoxes(rect, index, fullPen, emptyPen, fullBrush, emptyBrush);
			}
		}

		/// <summary>
		/// Gradient fill over the given rectangle. It is used only by the 4-traffic-light set at
		/// index 0.
		/// </summary>
		private TUIBrush GetBrushHalfFilled(TUIRectangle rect)
		{
			return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0),
				-45, false);
		}

		private TUIPen GetPenHalfFilled()
		{
			return TUIPen.Create(TUIColor.FromArgb(0, 0, 0));
		}

		private TUIBrush GetBrushFilled(TUIRectangle rect)
		{
			return TUILinearGradientBrush.Create(rect,
				TUIColor.FromArgb(122, 152, 183),
				TUIColor.FromArgb(48, 94, 142), -45, false);
		}

		private TUIPen GetPenFilled()
		{
			return TUIPen.Create(TUIColor.FromArgb(0, 46, 95));
		}

		private TUIPen GetEmptyPen()
		{
			return TUIPen.Create(TUIColor.FromArgb(64, 64, 64));
		}

		private TUIBrush GetBrushGray(TUIRectangle rect)
		{
			return TUILinearGradientBrush.Create(rect,
				TUIColor.FromArgb(190, 190, 190),
				TUIColor.FromArgb(150, 150, 150), -45, false);
		}

		private TUIPen GetPenGray()
		{
			return TUIPen.Create(TUIColor.FromArgb(162, 162, 162));
		}

		private TUIBrush GetBrushEmpty()
		{
			return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
		}

		private TUIPen GetPoorPen()
		{
			return TUIPen.Create(TUIColor.FromArgb(144, 39, 27));
		}

		private TUIBrush GetPoorBrush(TUIRectangle rect)
		{
			return TUILinearGradientBrush.Create(rect,
				TUIColor.FromArgb(250, 170, 170),
				TUIColor.FromArgb(240, 100, 100), -45, false);
		}

		private TUIPen GetOKPen()
		{
			return TUIPen.Create(TUIColor.FromArgb(35, 95, 30));
		}

		private TUIBrush GetOKBrush(TUIRectangle rect)
		{
			return TUILinearGradientBrush.Create(rect,
				TUIColor.FromArgb(120, 200, 140),
				TUIColor.FromArgb(70, 180, 100), -45, false);
		}

		private TUIPen GetAcceptablePen()
		{
			return TUIPen.Create(TUIColor.FromArgb(216, 115, 3));
		}

		private TUIBrush GetAcceptableBrush(TUIRectangle rect)
		{
			return TUILinearGradientBrush.Create(rect,
				TUIColor.FromArgb(255, 235, 180),
				TUIColor.FromArgb(255, 215, 75), -45, false);
		}

		/// <summary>
		/// The 3-color mapping: 0 is Poor, 1 is Acceptable, and any other value, including
		/// out-of-range ones, falls to OK.
		/// </summary>
		private TUIPen GetPen3Color(int idx)
		{
			switch (idx)
			{
				case 0:
					return GetPoorPen();

				case 1:
					return GetAcceptablePen();

				default:
					return GetOKPen();
			}
		}

		private TUIBrush GetBrush3Color(TUIRectangle rect, int idx)
		{
			switch (idx)
			{
				case 0:
					return GetPoorBrush(rect);

				case 1:
					return GetAcceptableBrush(rect);

				default:
					return GetOKBrush(rect);
			}
		}

		/// <summary>
		/// For four-step sets, the two middle positions 1 and 2 share the Acceptable colors.
		/// </summary>
		private TUIPen GetPen4Color(int idx)
		{
			switch (idx)
			{
				case 0:
					return GetPoorPen();

				case 1:
				case 2:
					return GetAcceptablePen();

				default:
					return GetOKPen();
			}
		}

		private TUIBrush GetBrush4Color(TUIRectangle rect, int idx)
		{
			switch (idx)
			{
				case 0:
					return GetPoorBrush(rect);

				case 1:
				case 2:
					return GetAcceptableBrush(rect);

				default:
					return GetOKBrush(rect);
			}
		}

		/// <summary>
		/// The 4-traffic-light mapping shifts the usual scale by one. Index 0 uses the half-filled
		/// colors, and Poor, Acceptable and OK follow at 1, 2 and 3 and above.
		/// </summary>
		private TUIPen GetPen4Traffic(int idx)
		{
			switch (idx)
			{
				case 0:
					return GetPenHalfFilled();

				case 1:
					return GetPoorPen();

				case 2:
					return GetAcceptablePen();

				default:
					return GetOKPen();
			}
		}

		private TUIBrush GetBrush4Traffic(TUIRectangle rect, int idx)
		{
			switch (idx)
			{
				case 0:
					return GetBrushHalfFilled(rect);

				case 1:
					return GetPoorBrush(rect);

				case 2:
					return GetAcceptableBrush(rect);

				default:
					return GetOKBrush(rect);
			}
		}

		/// <summary>
		/// For five-step sets, positions 1 to 3 all use Acceptable, so only the ends differ in
		/// color.
		/// </summary>
		private TUIPen GetPen5Color(int idx)
		{
			switch (idx)
			{
				case 0:
					return GetPoorPen();

				case 1:
				case 2:
				case 3:
					return GetAcceptablePen();

				default:
					return GetOKPen();
			}
		}

		private TUIBrush GetBrush5Color(TUIRectangle rect, int idx)
		{
			switch (idx)
			{
				case 0:
					return GetPoorBrush(rect);

				case 1:
				case 2:
				case 3:
					return GetAcceptableBrush(rect);

				default:
					return GetOKBrush(rect);
			}
		}

		private TUIBrush GetBrush4Red2Black(int idx)
		{
			switch (idx)
			{
				case 0:
					return TUISolidBrush.Create(Colors.Black);

				case 1:
					return TUISolidBrush.Create(TUIColor.FromArgb(191, 191, 191));

				case 2:
					return TUISolidBrush.Create(TUIColor.FromArgb(255, 141, 137));

				default:
					return TUISolidBrush.Create(TUIColor.FromArgb(255, 0, 0));
			}
		}

		private TUIPen GetPen4Red2Black(int idx)
		{
			return null;
		}

		/// <summary>
		/// Turns a flat list of x,y pairs on a 0..maxPoint grid into points inside rect. With
		/// maxPoint 8, the pair (5,0) becomes (Left + 5*Width/8, Top). An odd trailing value is
		/// ignored by the integer division.
		/// </summary>
		private static TPointF[] GetPoints(TUIRectangle rect, int[] points, double maxPoint)
		{
			TPointF[] ret = new TPointF[points.Length / 2];
			for (int j = 0; j < ret.Length; j++)
			{
				double xCoord = rect.Left + points[j * 2] * rect.Width / maxPoint;
				ret[j] = new TPointF(xCoord, rect.Top + points[j * 2 + 1] * rect.Height / maxPoint);
			}
			return ret;
		}

		/// <summary>
		/// Builds one half of a shape from the same pair list. When right is true, each x is
		/// measured from rect.Right instead of Left, which mirrors the half. Two extra points are
		/// then appended: a copy of the first point, and a point below it at the vertical middle of
		/// rect.
		/// </summary>
		private static TPointF[] GetPointsRectangle(TUIRectangle rect, int[] points, double maxPoint, bool right)
		{
			TPointF[] ret = new TPointF[points.Length / 2 + 2];
			for (int j = 0; j < ret.Length - 2; j++)
			{
				double xCoord = right ? rect.Right - points[j * 2] * rect.Width / maxPoint : rect.Left + points[j * 2] * rect.Width / maxPoint;
				ret[j] = new TPointF(xCoord, rect.Top + points[j * 2 + 1] * rect.Height / maxPoint);
			}
			ret[ret.Length - 2] = ret[0];
			ret[ret.Length - 1] = new TPointF(ret[0].X, rect.Top + rect.Height / 2);

			return ret;
		}

		/// <summary>
		/// Builds a shape symmetric about the grid's vertical middle from its left half. The first
		/// loop places all pairs from Left. The second loop mirrors only the inner pairs from
		/// Right, writing them backwards into the tail, so the outline goes down one side and back
		/// up the other. With StarPoints' 6 pairs the result has 10 points: indexes 0 to 5 from the
		/// first loop and 9 down to 6 from the second. For example, pair (12,13) is mirrored to
		/// Right - 12*Width/32 at index 9. The end pairs are not mirrored because their x sits on
		/// the axis.
		/// </summary>
		private static TPointF[] GetPointsDoubleArrow(TUIRectangle rect, int[] points, double maxPoint)
		{
			TPointF[] ret = new TPointF[points.Length - 2];
			for (int j = 0; j < points.Length / 2; j++)
			{
				double xCoord = rect.Left + points[j * 2] * rect.Width / maxPoint;
				ret[j] = new TPointF(xCoord, rect.Top + points[j * 2 + 1] * rect.Height / maxPoint);
			}
			for (int j = 1; j < points.Length / 2 - 1; j++)
			{
				double xCoord = rect.Right - points[j * 2] * rect.Width / maxPoint;
				ret[ret.Length - j] = new TPointF(xCoord, rect.Top + points[j * 2 + 1] * rect.Height / maxPoint);
			}
			return ret;
		}

		private void DrawArrowDown(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			canvas.JobWasExecuted(pen, brush, GetArrowDownPoints(rect));
		}

		/// <summary>
		/// Seven points: a stem one half the width wide across the top half, then a head that spans
		/// the full width from mid-height to the tip at Bottom. Shared by the down arrow and by the
		/// rotated arrows.
		/// </summary>
		private static TPointF[] GetArrowDownPoints(TUIRectangle rect)
		{
			return new[] { new TPointF(rect.Left + rect.Width / 4, rect.Top),
						 new TPointF(rect.Right - rect.Width / 4, rect.Top),
						 new TPointF(rect.Right - rect.Width / 4, rect.Top + rect.Height / 2),
						 new TPointF(rect.Right, rect.Top + rect.Height / 2),
						 new TPointF(rect.Left + rect.Width / 2, rect.Bottom),
						 new TPointF(rect.Left, rect.Top + rect.Height / 2),
						 new TPointF(rect.Left + rect.Width / 4, rect.Top + rect.Height / 2)};
		}

		private void DrawArrowUp(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			canvas.JobWasExecuted(pen, brush, new[] { new TPointF(rect.Left + rect.Width / 4, rect.Bottom),
						 new TPointF(rect.Right - rect.Width / 4, rect.Bottom),
						 new TPointF(rect.Right - rect.Width / 4, rect.Top + rect.Height / 2),
						 new TPointF(rect.Right, rect.Top + rect.Height / 2),
						 new TPointF(rect.Left + rect.Width / 2, rect.Top),
						 new TPointF(rect.Left, rect.Top + rect.Height / 2),
						 new TPointF(rect.Left + rect.Width / 4, rect.Top + rect.Height / 2)});
		}

		private void DrawArrowRight(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			canvas.JobWasExecuted(pen, brush, GetArrowRightPoints(rect));
		}

		/// <summary>
		/// The same seven-point outline turned sideways: the stem spans the middle half of the
		/// height on the left half, and the tip is at Right, mid-height.
		/// </summary>
		private static TPointF[] GetArrowRightPoints(TUIRectangle rect)
		{
			return new[] { 
						new TPointF(rect.Left, rect.Top + rect.Height / 4),
						 new TPointF(rect.Left, rect.Bottom - rect.Height / 4),
						 new TPointF(rect.Left + rect.Width / 2, rect.Bottom - rect.Height / 4),
						 new TPointF(rect.Left + rect.Width / 2, rect.Bottom),
						 new TPointF(rect.Right, rect.Top + rect.Height / 2),
						 new TPointF(rect.Left + rect.Width / 2, rect.Top),
						 new TPointF(rect.Left + rect.Width / 2, rect.Top + rect.Height / 4)};
		}

		/// <summary>
		/// Rotates the down-arrow points about the rect center by angle degrees, using the standard
		/// rotation x' = dx*cos - dy*sin and y' = dx*sin + dy*cos. For -45, the tip offset (0, H/2)
		/// becomes about (+0.71*H/2, +0.71*H/2), pointing toward Right and Bottom. For -135 it
		/// becomes (+0.71*H/2, -0.71*H/2), pointing toward Right and Top.
		/// </summary>
		private void DrawRotatedArrow(TUIPen pen, TUIBrush brush, TUIRectangle rect, double angle)
		{
			TPointF[] points = GetArrowDownPoints(rect);
			double cos = Math.Cos(angle * Math.PI / 180);
			double sin = Math.Sin(angle * Math.PI / 180);
			double centerX = rect.Left + rect.Width / 2;
			double centerY = rect.Top + rect.Height / 2;
			TPointF[] rotated = new TPointF[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				double dx = points[i].X - centerX;
				double dy = points[i].Y - centerY;
				rotated[i] = new TPointF(centerX + dx * cos - dy * sin, centerY + dx * sin + dy * cos);
			}
			canvas.JobWasExecuted(pen, brush, rotated);
		}

		/// <summary>
		/// Position 0 is the down arrow and 2 is the up arrow. Any index outside 0 to 2 draws
		/// nothing here, even though the color helpers still return a pen and brush.
		/// </summary>
		private void DrawArrows3(int index, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			switch (index)
			{
				case 0:
					DrawArrowDown(pen, brush, rect);
					break;

				case 1:
					DrawArrowRight(pen, brush, rect);
					break;

				case 2:
					DrawArrowUp(pen, brush, rect);
					break;
			}
		}

		/// <summary>
		/// The four-step set replaces the sideways arrow with the two diagonals produced by
		/// DrawRotatedArrow.
		/// </summary>
		private void DrawArrows4(int index, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			switch (index)
			{
				case 0:
					DrawArrowDown(pen, brush, rect);
					break;

				case 1:
					DrawRotatedArrow(pen, brush, rect, -45);
					break;

				case 2:
					DrawRotatedArrow(pen, brush, rect, -135);
					break;

				case 3:
					DrawArrowUp(pen, brush, rect);
					break;
			}
		}

		/// <summary>
		/// Five steps run from down, through the -45 diagonal, right, and the -135 diagonal, to up.
		/// </summary>
		private void DrawArrows5(int index, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			switch (index)
			{
				case 0:
					DrawArrowDown(pen, brush, rect);
					break;

				case 1:
					DrawRotatedArrow(pen, brush, rect, -45);
					break;

				case 2:
					DrawArrowRight(pen, brush, rect);
					break;

				case 3:
					DrawRotatedArrow(pen, brush, rect, -135);
					break;

				case 4:
					DrawArrowUp(pen, brush, rect);
					break;
			}
		}

		private void DrawFlag(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			// Eighths of the rect serve as the unit for both the pole and the flag outline.
			double w = rect.Width / 8;
			double h = rect.Height / 8;
			using (TUIPen thinPen = GetEmptyPen())
			{
				// A separate thin pen is passed to canvas.TestOneNull with the two end coordinates
				// (Left+w, Top+h) and (Left+2w, Bottom-h). That pen is disposed right after,
				// before the outline call.
				canvas.TestOneNull(thinPen, rect.Left + w, rect.Top + h, rect.Left + 2 * w, rect.Bottom - h);
			}
			canvas.ParseDateTime(pen, brush, new[] { new TPointF(rect.Left + w, rect.Top + h), new TPointF(rect.Left + 2 * w, rect.Top + h / 2),
				new TPointF(rect.Left + 5 * w, rect.Top + 3 * h / 2), new TPointF(rect.Right - 2 * w, rect.Top + 2 * h),
				new TPointF(rect.Left + 5 * w, rect.Top + 7 * h / 2), new TPointF(rect.Left + 2 * w, rect.Top + 5 * h / 2),
				new TPointF(rect.Left + 3 * w / 2, rect.Top + 9 * h / 2) });
		}

		private void DrawCircle(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			double r = rect.Width / 2;
			double h = rect.Height / 2;
			// Points come from StreamHelpers.ShowVars with center (Left+r, Top+h), radii r and h,
			// and the angle range 0 to 2π. A non-square rect therefore yields unequal horizontal
			// and vertical radii.
			TPointF[] pts = StreamHelpers.ShowVars(rect.Left + r, rect.Top + h, r, h, 0, 0, Math.PI * 2);

			canvas.ParseDateTime(pen, brush, pts);
		}

		private void DrawPie(TUIPen pen, TUIBrush brush, TUIRectangle rect, double startAngle, double endAngle)
		{
			double r = rect.Width / 2;
			double h = rect.Height / 2;
			TPointF[] pts = StreamHelpers.ShowVars(rect.Left + r, rect.Top + h, r, h, 0, startAngle, endAngle);
			// Three points are appended after the arc: a repeat of the arc's last point, then the
			// center twice. The outline therefore returns to the center, forming the pie wedge.
			Array.Resize(ref pts, pts.Length + 3);
			pts[pts.Length - 3] = pts[pts.Length - 4];
			pts[pts.Length - 2] = new TPointF(rect.Left + r, rect.Top + h);
			pts[pts.Length - 1] = new TPointF(rect.Left + r, rect.Top + h);

			canvas.ParseDateTime(pen, brush, pts);
		}

		private void DrawTrafficLightBackground(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			MongoGridFS.WriteIntPtr(canvas, rect, TClippingStyle.None, 0.2, brush, pen);
		}

		private void DrawTriangleSign(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			// The height is Width*√3/2, so the triangle keeps equal sides, and yOff centers it
			// vertically. If rect.Height is smaller than that height, yOff is negative and the
			// points fall outside rect.
			double h = rect.Width * Math.Sqrt(3) / 2;
			double yOff = (rect.Height - h) / 2;
			canvas.JobWasExecuted(pen, brush, new[] { new TPointF(rect.Left + rect.Width / 2, rect.Top + yOff), 
												new TPointF(rect.Left, rect.Bottom - yOff), 
												new TPointF(rect.Right, rect.Bottom - yOff) });
		}

		private void DrawTriangleUp(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			// This triangle is half the width tall and centered vertically. For a 16x16 rect it is
			// 8 tall with yOff 4, so it spans Top+4 to Bottom-4.
			double h = rect.Width / 2;
			double yOff = (rect.Height - h) / 2;
			canvas.JobWasExecuted(pen, brush, new[] { new TPointF(rect.Left + rect.Width / 2, rect.Top + yOff), 
												new TPointF(rect.Left, rect.Bottom - yOff), 
												new TPointF(rect.Right, rect.Bottom - yOff) });
		}

		private void DrawTriangleDown(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			// Mirror of DrawTriangleUp: the apex sits at Bottom - yOff and the base at Top + yOff.
			double h = rect.Width / 2;
			double yOff = (rect.Height - h) / 2;
			canvas.JobWasExecuted(pen, brush, new[] { new TPointF(rect.Left + rect.Width / 2, rect.Bottom - yOff), 
												new TPointF(rect.Left, rect.Top + yOff), 
												new TPointF(rect.Right, rect.Top + yOff) });
		}

		private void DrawDiamond(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			canvas.JobWasExecuted(pen, brush, new[] { new TPointF(rect.Left + rect.Width / 2, rect.Top),
						 new TPointF(rect.Left, rect.Top + rect.Height / 2),
						 new TPointF(rect.Left + rect.Width / 2, rect.Bottom),
						 new TPointF(rect.Right, rect.Top + rect.Height / 2)});
		}

		private void DrawCheckMark(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			canvas.JobWasExecuted(pen, brush, GetPoints(rect, CheckMarkPoints, 8));
		}

		private void DrawExclamation(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			// Two rectangles share the middle quarter of the width, starting at 3/8. The first
			// covers the top 4.5/8 of the height, the second covers 6/8 to 8/8, and a 1.5/8 gap is
			// left between them.
			canvas.CopyToEvents(pen, brush, rect.Left + rect.Width * 3 / 8, rect.Top, rect.Width * 2 / 8, rect.Height * 4.5 / 8);
			canvas.CopyToEvents(pen, brush, rect.Left + rect.Width * 3 / 8, rect.Top + rect.Height * 6 / 8, rect.Width * 2 / 8, rect.Height * 2 / 8);
		}

		private void DrawCross(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			// CrossPoints lies on a 0..16 grid, twice as fine as the check mark's 0..8 grid, so
			// the maxPoint passed must match its table.
			canvas.JobWasExecuted(pen, brush, GetPoints(rect, CrossPoints, 16));
		}

		private void DrawSigns(int index, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			switch (index)
			{
				case 0:
					DrawDiamond(pen, brush, rect);
					break;

				case 1:
					DrawTriangleSign(pen, brush, rect);
					break;

				case 2:
					DrawCircle(pen, brush, rect);
					break;
			}
		}

		private void DrawCircledSymbols(int index, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			DrawCircle(pen, brush, rect);

			// The inner symbol uses a white brush and a pen of the same color as the outer pen, at
			// a quarter of its width. Both are disposed after the symbol, while the caller still
			// owns the outer pen and brush.
			using (TUIBrush whiteBrush = TUISolidBrush.Create(Colors.White))
			using (TUIPen thinPen = TUIPen.Create(pen.Color, pen.Width / 4))
			{
				switch (index)
				{
					case 0:
						// The cross is inset by one sixth per side, while the other two symbols
						// are inset by one eighth.
						DrawCross(thinPen, whiteBrush, TUIRectangle.Inflate(rect, -rect.Width / 6, -rect.Height / 6));
						break;

					case 1:
						DrawExclamation(thinPen, whiteBrush, TUIRectangle.Inflate(rect, -rect.Width / 8, -rect.Height / 8));
						break;

					case 2:
						DrawCheckMark(thinPen, whiteBrush, TUIRectangle.Inflate(rect, -rect.Width / 8, -rect.Height / 8));
						break;
				}
			}
		}

		private void DrawSymbols(int index, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			switch (index)
			{
				case 0:
					// Without a surrounding circle, each symbol only gets a small one-sixteenth
					// inset and uses the caller's pen and brush directly.
					DrawCross(pen, brush, TUIRectangle.Inflate(rect, -rect.Width / 16, -rect.Height / 16));
					break;

				case 1:
					DrawExclamation(pen, brush, TUIRectangle.Inflate(rect, -rect.Width / 16, -rect.Height / 16));
					break;

				case 2:
					DrawCheckMark(pen, brush, TUIRectangle.Inflate(rect, -rect.Width / 16, -rect.Height / 16));
					break;
			}
		}

		private void DrawBars(TUIRectangle rect, int count, TUIPen fullPen, TUIPen emptyPen, TUIBrush fullBrush,
			TUIBrush emptyBrush)
		{
			// Each bar is a quarter of the width, minus a Width/20 gap on each side, so a bar is
			// 3*Width/20 wide. Bar i starts at Top + (3-i)*h and is (i+1)*h tall, so all bars end
			// at Top + Height and grow from left to right. Bars below count get the full pen and
			// brush; the rest get the empty ones.
			double w = rect.Width / 4;
			double wFixed = rect.Width / 20;
			double h = rect.Height / 4;
			for (int i = 0; i < 4; i++)
			{
				TUIBrush ib = (i < count) ? fullBrush : emptyBrush;
				TUIPen ip = (i < count) ? fullPen : emptyPen;
				canvas.CopyToEvents(ip, ib, rect.Left + w * i + wFixed, rect.Top + (3 - i) * h,
					w - 2 * wFixed, (i + 1) * h);
			}
		}

		private void DrawBoxes(TUIRectangle rect, int count, TUIPen fullPen, TUIPen emptyPen, TUIBrush fullBrush,
			TUIBrush emptyBrush)
		{
			// Lays out four boxes in a 2x2 grid, each cell inset by a twentieth of width and
			// height. i%2 picks the column and i/2 picks the row counted up from Bottom, so the
			// boxes fill bottom-left, bottom-right, top-left, then top-right.
			double w = rect.Width / 2;
			double wFixed = rect.Width / 20;
			double h = rect.Height / 2;
			double hFixed = rect.Height / 20;
			for (int i = 0; i < 4; i++)
			{
				TUIBrush ib = (i < count) ? fullBrush : emptyBrush;
				TUIPen ip = (i < count) ? fullPen : emptyPen;
				canvas.CopyToEvents(ip, ib, rect.Left + w * (i % 2) + wFixed, rect.Bottom - (i / 2 + 1) * h + hFixed,
					w - 2 * wFixed, h - 2 * hFixed);
			}
		}

		private void DrawTriangles(int index, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			switch (index)
			{
				case 0:
					DrawTriangleDown(pen, brush, rect);
					break;

				case 1:
					// The middle position is a full-width bar covering 3/8 to 5/8 of the height
					// rather than a triangle.
					canvas.CopyToEvents(pen, brush, rect.Left, rect.Top + rect.Height * 3 / 8, rect.Width, rect.Height * 2 / 8);
					break;

				case 2:
					DrawTriangleUp(pen, brush, rect);
					break;
			}
		}

		private void DrawStars(int index, TUIPen emptyPen, TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			switch (index)
			{
				case 0:
					// Position 0 draws the whole star with the gray pen and the canvas's
					// SelectColumns brush. Position 1 draws that same star's right half first,
					// then the left half on top with the Acceptable colors. Every index from 2 up
					// draws the full filled star.
					DrawStar(emptyPen, canvas.SelectColumns, rect);
					break;

				case 1:
					DrawHalfStar(emptyPen, canvas.SelectColumns, rect, true);
					DrawHalfStar(pen, brush, rect, false);
					break;

				default:
					DrawStar(pen, brush, rect);
					break;
			}
		}

		private void DrawHalfStar(TUIPen pen, TUIBrush brush, TUIRectangle rect, bool right)
		{
			// right selects which mirrored half GetPointsRectangle builds, so true gives the half
			// measured from rect.Right.
			canvas.JobWasExecuted(pen, brush, GetPointsRectangle(rect, StarPoints, 32, right));
		}

		private void DrawStar(TUIPen pen, TUIBrush brush, TUIRectangle rect)
		{
			canvas.JobWasExecuted(pen, brush, GetPointsDoubleArrow(rect, StarPoints, 32));
		}

		/// <summary>
		/// Flat x,y pair lists on fixed grids: 8 for the check mark, 16 for the cross, and 32 for
		/// the star. Each must be scaled with the matching maxPoint, and the star list holds only
		/// its left half for mirroring.
		/// </summary>
		private static readonly int[] CheckMarkPoints = new int[] { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
		private static readonly int[] CrossPoints = new int[] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
		private static readonly int[] StarPoints = new int[] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };
	}
}
