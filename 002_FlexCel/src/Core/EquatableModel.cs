/*
 * Draws arrowheads at the ends of lines and polylines for a pen with head or tail arrows, and
 * computes where the line itself should stop so it ends under the arrow. SetLastCommand and
 * GetColumn pick the end segments and pass them to CollapseLines, which sizes each arrow and hands
 * it to DrawArrow; DrawArrow turns the segment into a unit direction with CalcAngle and builds a
 * polygon or oval. OnPostHalt and TryGetByFirst take the same end segments and move the end points
 * inward with AdjustLineEnd. FindLineEnds, shared by both paths, skips repeated points at either
 * end so no direction comes from a zero-length segment.
 */
using System;
namespace FlexCel.Core
{
	internal static class EquatableModel
	{
		/// <summary>
		/// Arrow sizes are multiples of a unit: small 2, large 5, and anything else, medium
		/// included, 3. GetArrowWidth uses the same scale.
		/// </summary>
		private static double GetArrowLen(TArrowLen Len)
		{
			switch (Len)
			{
				case TArrowLen.Small:
					return 2;
				case TArrowLen.Large:
					return 5;
				default:
					return 3;

			}
		}

		private static double GetArrowWidth(TArrowWidth Width)
		{
			switch (Width)
			{
				case TArrowWidth.Small:
					return 2;
				case TArrowWidth.Large:
					return 5;
				default:
					return 3;
				
			}
		}

		/// <summary>
		/// For a single segment the tail arrow tips at (x2,y2) pointing along x1→x2, and the head
		/// arrow tips at (x1,y1) pointing the other way.
		/// </summary>
		internal static void SetLastCommand(IFlxGraphics Canvas, TUIPen Pen, double x1, double y1, double x2, double y2, TClippingStyle Clipping)
		{
            CollapseLines(Canvas, Pen, x1, y1, x2, y2, x2, y2, x1, y1, Clipping);
        }

		internal static void GetColumn(IFlxGraphics Canvas, TUIPen Pen, TPointF[] Points, TClippingStyle Clipping)
		{
			int endArrow;
			int endArrowStart;
			int startArrowEnd;

			if (!FindLineEnds(Points, out endArrow, out endArrowStart, out startArrowEnd)) return;

			// The tail arrow points from the last distinct inner point to the last point; the head
			// arrow points from the first distinct inner point to Points[0].
			EquatableModel.CollapseLines(Canvas, Pen, Points[startArrowEnd].X, Points[startArrowEnd].Y, Points[endArrow - 1].X, Points[endArrow - 1].Y, Points[endArrowStart].X, Points[endArrowStart].Y, Points[0].X, Points[0].Y, Clipping);
		}

	/// <summary>
	/// Returns the point count, the first index whose point differs from Points[0], and the last
	/// index whose point differs from the final point. For A,A,B,C,C this gives 5, 2 and 2; fewer
	/// than two points returns false with all outputs 0.
	/// </summary>
	private static bool FindLineEnds(TPointF[] Points, out int PointCount, out int FirstDifferent, out int LastDifferent)
	{
			PointCount = Points.Length;
			if (PointCount < 2)
			{
				PointCount = 0;
				FirstDifferent = 0;
				LastDifferent = 0;
				return false;
			}

			FirstDifferent = 1;
			while (FirstDifferent < PointCount - 1)
			{
				if (Points[FirstDifferent] != Points[0])
				{
					break;
				}
				FirstDifferent++;
			}
			LastDifferent = PointCount - 1;
			while (LastDifferent > 0)
			{
				if (Points[LastDifferent] != Points[PointCount - 1])
				{
					break;
				}
				LastDifferent--;
			}

			return true;
		}

        internal static void CollapseLines(IFlxGraphics Canvas, TUIPen Pen, double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4, TClippingStyle Clipping)
		{
			if (Pen == null) return;

			// Arrow units scale with the larger of the zoom and half the pen width: width 4 at
			// zoom 1 gives s = 2, so a medium arrow is 6 long and 6 wide.
			double s = Math.Max(Pen.Zoom100, Pen.Width / 2);
			TArrowStyle style = Pen.HeadArrow.Style;
			if (style != TArrowStyle.None)
			{
				// The head arrow is drawn on the x3→x4 segment and the tail arrow on x1→x2, each
				// with its tip at the segment's second point.
				double ArLen = GetArrowLen(Pen.HeadArrow.Len) * s;
				double ArWidth = GetArrowWidth(Pen.HeadArrow.Width) * s;
				DrawArrow(Canvas, Pen, x3, y3, x4, y4, style, ArLen, ArWidth, Clipping);
			}

			style = Pen.TailArrow.Style;
			if (style != TArrowStyle.None)
			{
				double ArLen = GetArrowLen(Pen.TailArrow.Len) * s;
				double ArWidth = GetArrowWidth(Pen.TailArrow.Width) * s;
				DrawArrow(Canvas, Pen, x1, y1, x2, y2, style, ArLen, ArWidth, Clipping);
			}
		}

        private static void DrawArrow(IFlxGraphics Canvas, TUIPen Pen, double x1, double y1, double x2, double y2, TArrowStyle style, double ArLen, double ArWidth, TClippingStyle Clipping)
        {
            if (style == TArrowStyle.None || Pen == null) return;

            double AngleCos;
            double AngleSin;
            // AngleSin and AngleCos are the x and y parts of the unit vector from (x1,y1) to
            // (x2,y2); (AngleCos, -AngleSin) is the perpendicular used for the arrow's width.
            CalcAngle(x1, y1, x2, y2, out AngleSin, out AngleCos);


            // An oval is centred on the tip with radii ArLen and ArWidth and needs no direction.
            if (style == TArrowStyle.Oval)
            {
                DrawOval(Canvas, Pen, x2, y2, ArLen, ArWidth);
                return;
            }

            int pointCount = 3;
            if (style == TArrowStyle.Stealth || style == TArrowStyle.Diamond)
            {
                pointCount = 4;
            }

            TPointF[] points = new TPointF[pointCount];

            // A diamond has its corners ArWidth to either side of the tip and ArLen ahead of and
            // behind it.
            if (style == TArrowStyle.Diamond)
            {
                points[0] = new TPointF(x2 + ArWidth * AngleCos, y2 - ArWidth * AngleSin);
                points[1] = new TPointF(x2 + ArLen * AngleSin, y2 + ArLen * AngleCos);
                points[2] = new TPointF(x2 - ArWidth * AngleCos, y2 + ArWidth * AngleSin);
                points[3] = new TPointF(x2 - ArLen * AngleSin, y2 - ArLen * AngleCos);
            }
            else
            {
                // The triangle's tip is the line end and its base lies 2·ArLen back along the
                // line, ±ArWidth to the sides. From (0,0) to (10,0) with ArLen 6 and ArWidth 6 the
                // corners are (-2,-6), (10,0) and (-2,6).
                points[0] = new TPointF(x2 - 2 * ArLen * AngleSin + ArWidth * AngleCos, y2 - 2 * ArLen * AngleCos - ArWidth * AngleSin);
                points[1] = new TPointF(x2, y2);
                points[2] = new TPointF(x2 - 2 * ArLen * AngleSin - ArWidth * AngleCos, y2 - 2 * ArLen * AngleCos + ArWidth * AngleSin);
            }

            if (style == TArrowStyle.Stealth)
            {
                // The fourth Stealth point lies on the axis 4/3·ArLen back from the tip, two
                // thirds of the base distance, giving the notched back; it follows points[2] so
                // the polygon runs corner, tip, corner, notch.
                points[3] = new TPointF(x2 - ArLen * 2.0 * 2.0 / 3.0 * AngleSin, y2 - ArLen * 2.0 * 2.0 / 3.0 * AngleCos);
            }

            if (style == TArrowStyle.Open)
            {
                // An open arrow is only its two sides, drawn as a round-capped polyline in the
                // pen's colour and width; with any clipping style other than None nothing is
                // drawn.
                if (Clipping == TClippingStyle.None)
                {
                    using (TUIPen p = TUIPen.Create(Pen.Color, Pen.Width))
                    {
                        if (p != null)
                        {
                            p.LineCap = TLineCap.Round;
                            Canvas.DrawLinesWithoutArrows(p, points);
                        }
                    }
                }
                return;
            }

            using (TUIBrush brush = TUISolidBrush.Create(Pen.Color))
            {
                // Filled styles pass a null pen, so only the brush in the pen's colour paints the
                // shape.
                Canvas.DrawAndFillPolygon(null, brush, points);
            }
        }

        private static double CalcAngle(double x1, double y1, double x2, double y2, out double AngleSin, out double AngleCos)
        {
            // Each component stays 0 when that coordinate doesn't change, so two equal points give
            // (0,0) instead of dividing 0 by 0. From (0,0) to (3,4): ln = 5, AngleSin 0.6,
            // AngleCos 0.8.
            double ln = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
            
            AngleSin = 0;
            if (x2 != x1)
            {
                AngleSin = (x2 - x1) / ln;
            }
            AngleCos = 0;
            if (y2 != y1)
            {
                AngleCos = (y2 - y1) / ln;
            }
            return ln;
        }

        private static void DrawOval(IFlxGraphics Canvas, TUIPen Pen, double x, double y, double RadiusX, double RadiusY)
        {
            TPointF[] points = BezierUtil.GetOval(x - RadiusX, y - RadiusY, RadiusX, RadiusY);
            if (Pen != null)
            {
                using (TUIBrush brush = TUISolidBrush.Create(Pen.Color))
                {
                    Canvas.DrawAndFillBeziersWithoutArrows(null, brush, new TPointF[][] { points }, new bool[] { true }, TClippingStyle.None);
                }
            }
        }

        internal static TPointF[] OnPostHalt(TUIPen Pen, TPointF[] Points)
		{
			// Without a pen or any arrow, and for fewer than two points, the input array itself is
			// returned.
			if (Pen == null || (Pen.HeadArrow.Style == TArrowStyle.None && Pen.TailArrow.Style == TArrowStyle.None)) return Points;

			int endIndex;
			int beginSecondPoint;
			int endFirstPoint;
			if (!FindLineEnds(Points, out endIndex, out beginSecondPoint, out endFirstPoint)) return Points;

			TPointF ip;
			TPointF fp;
			EquatableModel.TryGetByFirst(Pen, Points[0].X, Points[0].Y, Points[beginSecondPoint].X, Points[beginSecondPoint].Y, Points[endFirstPoint].X, Points[endFirstPoint].Y, Points[endIndex - 1].X, Points[endIndex - 1].Y, out ip, out fp);


			// Every point before the first distinct one becomes the moved start, and every point
			// after the last distinct one becomes the moved end. For A,A,B,C,C the result is
			// ip,ip,B,fp,fp.
			TPointF[] res = new TPointF[Points.Length];
			for (int i = 0; i <beginSecondPoint; i++)
			{
				res[i] = ip;
			}

			for (int i = beginSecondPoint; i <= endFirstPoint; i++)
			{
				res[i] = Points[i];
			}

			for (int i = endFirstPoint + 1; i < res.Length; i++)
			{
				res[i] = fp;
			}

			return res;
		}

		public static void TryGetByFirst(TUIPen Pen, double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4, out TPointF StartPoint, out TPointF EndPoint)
		{

			if (Pen == null || (Pen.HeadArrow.Style == TArrowStyle.None && Pen.TailArrow.Style == TArrowStyle.None))
			{
				StartPoint = new TPointF(x1, y1);
				EndPoint = new TPointF(x4, y4);
				return;
			}

			// Unlike CollapseLines, the shift uses the raw pen width times unscaled arrow units,
			// with no zoom factor.
			double w = Pen.Width;

			double startWidth = GetArrowWidth(Pen.HeadArrow.Width);
			double startLen = GetArrowLen(Pen.HeadArrow.Len);

			double sx = x1;
			double sy = y1;
			double startAngleCos;
			double startAngleSin;
			CalcAngle(x1, y1, x2, y2, out startAngleSin, out startAngleCos);
			AdjustLineEnd(Pen.HeadArrow.Style, ref sx, ref sy, startLen, w, startWidth, startAngleSin, startAngleCos);

			double endWidth = GetArrowWidth(Pen.TailArrow.Width);
			double endLen = GetArrowLen(Pen.TailArrow.Len);

			double ex = x4;
			double ey = y4;
			double endAngleCos;
			double endAngleSin;
			CalcAngle(x3, y3, x4, y4, out endAngleSin, out endAngleCos);
			// The end direction is negated so the end point moves back from x4,y4 toward the
			// inside of the line, while the start moves from x1,y1 toward x2,y2.
			AdjustLineEnd(Pen.TailArrow.Style, ref ex, ref ey, endLen, w, endWidth, -endAngleSin, -endAngleCos);

			StartPoint = new TPointF(sx, sy);
			EndPoint = new TPointF(ex, ey);
		}

		/// <summary>
		/// Only Normal and Stealth arrows move the end point; every other style leaves it where it
		/// is.
		/// </summary>
		private static void AdjustLineEnd(TArrowStyle Style, ref double x, ref double y, double ArrowLen, double PenWidth, double ArrowWidth, double AngleSin, double AngleCos)
		{
			switch (Style)
			{
				case TArrowStyle.Normal:
					// With medium length 3, medium width 3 and pen width 2, Ap = 3·2·4/6 = 4 and
					// the Stealth case gives Aq = 3·2·9/18 = 3.
					double Ap = ArrowLen * PenWidth * (1 + ArrowWidth) / (2 * ArrowWidth);
					x += Ap * AngleSin;
					y += Ap * AngleCos;
					return;
				case TArrowStyle.Stealth:
					double Aq = ArrowLen * PenWidth * (2 * ArrowWidth + 3) / (6 * ArrowWidth);
					x += Aq * AngleSin;
					y += Aq * AngleCos;
					return;
			}
		}
	}
}
