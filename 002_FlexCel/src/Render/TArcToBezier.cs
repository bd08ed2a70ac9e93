using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Elliptic arcs as Bézier curves, for the canvases that draw ellipses and pies through DrawAndFillBeziers.
	/// </summary>
	internal static class TArcToBezier
	{
		/// <summary>
		/// Returns the points of the Bézier curves that follow an arc of the ellipse: the start point, then three points
		/// for each piece of at most a quarter turn. Angles are in radians, seen from the center, and go from the x axis towards the y axis,
		/// so with y growing downwards the arc turns clockwise from startAngle to endAngle (an endAngle below startAngle
		/// is reached a turn later), as its callers give them. An endAngle equal to startAngle gives the start point alone.
		/// </summary>
		/// <param name="cx">Horizontal center of the ellipse.</param>
		/// <param name="cy">Vertical center of the ellipse.</param>
		/// <param name="rx">Horizontal radius.</param>
		/// <param name="ry">Vertical radius.</param>
		/// <param name="rotation">Angle the ellipse is turned by around its center.</param>
		/// <param name="startAngle">Angle where the arc starts.</param>
		/// <param name="endAngle">Angle where the arc ends.</param>
		internal static TPointF[] ReplaceAll(double cx, double cy, double rx, double ry, double rotation, double startAngle, double endAngle)
		{
			double sweepAngle = endAngle - startAngle;
			if (sweepAngle < 0) sweepAngle += 2 * Math.PI;
			// The angles are seen from the center (the point at startAngle lies on that ray); the ellipse's own angle differs when rx != ry.
			sweepAngle = OnEllipse(rx, ry, startAngle + sweepAngle) - OnEllipse(rx, ry, startAngle);
			startAngle = OnEllipse(rx, ry, startAngle);
			int pieces = sweepAngle == 0 ? 0 : (int)Math.Ceiling(Math.Abs(sweepAngle) / (Math.PI / 2) - 1e-9);
			TPointF[] Result = new TPointF[1 + 3 * pieces];
			double cosR = Math.Cos(rotation);
			double sinR = Math.Sin(rotation);

			double a1 = startAngle;
			Result[0] = Place(cx, cy, cosR, sinR, rx * Math.Cos(a1), ry * Math.Sin(a1));
			if (pieces == 0) return Result;

			double delta = sweepAngle / pieces;
			double k = 4.0 / 3.0 * Math.Tan(delta / 4);
			for (int i = 0; i < pieces; i++)
			{
				double a2 = a1 + delta;
				double x1 = rx * Math.Cos(a1), y1 = ry * Math.Sin(a1);
				double x2 = rx * Math.Cos(a2), y2 = ry * Math.Sin(a2);
				Result[1 + 3 * i] = Place(cx, cy, cosR, sinR, x1 - k * rx * Math.Sin(a1), y1 + k * ry * Math.Cos(a1));
				Result[2 + 3 * i] = Place(cx, cy, cosR, sinR, x2 + k * rx * Math.Sin(a2), y2 - k * ry * Math.Cos(a2));
				Result[3 + 3 * i] = Place(cx, cy, cosR, sinR, x2, y2);
				a1 = a2;
			}
			return Result;
		}

		private static double OnEllipse(double rx, double ry, double angle)
		{
			return angle + Math.IEEERemainder(Math.Atan2(rx * Math.Sin(angle), ry * Math.Cos(angle)) - angle, 2 * Math.PI);
		}

		private static TPointF Place(double cx, double cy, double cosR, double sinR, double x, double y)
		{
			return new TPointF(cx + x * cosR - y * sinR, cy + x * sinR + y * cosR);
		}
	}
}
