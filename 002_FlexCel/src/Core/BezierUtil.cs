using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Builds outlines as cubic Bezier point lists: a start point followed by groups of three points
	/// (two control points and an end point) a segment. Straight lines are Bezier segments with their
	/// control points at a third and two thirds of the way.
	/// <para>Corners are quarter ellipses turning clockwise on the page (y grows downward). Corner 1
	/// turns from heading right to heading down (the top right corner of a shape), corner 2 from down
	/// to left (bottom right), corner 3 from left to up (bottom left) and corner 0 from up to right
	/// (top left).</para>
	/// </summary>
	internal static class BezierUtil
	{
		#region Constants
		/// <summary>
		/// Distance of the control points of a quarter circle of radius 1 from its end points.
		/// </summary>
		private const double Kappa = 0.5522847498307936;

		private static readonly int[] HeadingX = { 0, 1, 0, -1 };
		private static readonly int[] HeadingY = { -1, 0, 1, 0 };
		#endregion

		#region Corners
		/// <summary>
		/// Direction a path heads to when it enters corner (0 up, 1 right, 2 down, 3 left).
		/// </summary>
		private static void Heading(int corner, out int dx, out int dy)
		{
			int c = ((corner % 4) + 4) % 4;
			dx = HeadingX[c];
			dy = HeadingY[c];
		}

		/// <summary>
		/// The three points of a quarter ellipse that starts at p0 and turns through corner.
		/// </summary>
		private static void Corner(TPointF p0, double rx, double ry, int corner, out TPointF c1, out TPointF c2, out TPointF p3)
		{
			int d0x, d0y, d1x, d1y;
			Heading(corner, out d0x, out d0y);
			Heading(corner + 1, out d1x, out d1y);
			p3 = new TPointF(p0.X + rx * (d0x + d1x), p0.Y + ry * (d0y + d1y));
			c1 = new TPointF(p0.X + Kappa * rx * d0x, p0.Y + Kappa * ry * d0y);
			c2 = new TPointF(p3.X - Kappa * rx * d1x, p3.Y - Kappa * ry * d1y);
		}

		/// <summary>
		/// Writes at points[index..index+2] a quarter ellipse of radii rx and ry that starts at
		/// points[index - 1] and turns through corner.
		/// </summary>
		internal static void AddCorner(TPointF[] points, int index, double rx, double ry, int corner)
		{
			TPointF c1, c2, p3;
			Corner(points[index - 1], rx, ry, corner, out c1, out c2, out p3);
			points[index] = c1;
			points[index + 1] = c2;
			points[index + 2] = p3;
		}
		#endregion

		#region Lines
		/// <summary>
		/// Writes at points[index..index+2] a straight segment from points[index - 1] moved by (dx, dy).
		/// </summary>
		private static void Line(TPointF[] points, int index, double dx, double dy)
		{
			TPointF p0 = points[index - 1];
			points[index] = new TPointF(p0.X + dx / 3, p0.Y + dy / 3);
			points[index + 1] = new TPointF(p0.X + dx * 2 / 3, p0.Y + dy * 2 / 3);
			points[index + 2] = new TPointF(p0.X + dx, p0.Y + dy);
		}

		/// <summary>
		/// Writes at points[index..index+5] a straight segment from points[index - 1] moved by
		/// (dx, dy), then a quarter circle of radius that turns through corner.
		/// </summary>
		internal static void AddLineAndCorner(TPointF[] points, int index, double radius, int corner, double dx, double dy)
		{
			AddLineAndCorner(points, index, radius, radius, corner, dx, dy);
		}

		/// <summary>
		/// Writes at points[index..index+5] a straight segment from points[index - 1] moved by
		/// (dx, dy), then a quarter ellipse of radii rx and ry that turns through corner.
		/// </summary>
		internal static void AddLineAndCorner(TPointF[] points, int index, double rx, double ry, int corner, double dx, double dy)
		{
			Line(points, index, dx, dy);
			AddCorner(points, index + 3, rx, ry, corner);
		}

		/// <summary>
		/// Adds a straight segment from the last point of points to (x, y).
		/// </summary>
		internal static void AddLine(List<TPointF> points, double x, double y)
		{
			TPointF p0 = points[points.Count - 1];
			double dx = x - p0.X;
			double dy = y - p0.Y;
			points.Add(new TPointF(p0.X + dx / 3, p0.Y + dy / 3));
			points.Add(new TPointF(p0.X + dx * 2 / 3, p0.Y + dy * 2 / 3));
			points.Add(new TPointF(x, y));
		}

		/// <summary>
		/// Rounds the corner at (cornerX, cornerY): adds a straight segment from the last point of
		/// points to where a quarter circle of radius starts before the corner, then the quarter
		/// circle, which ends radius past the corner in the new direction.
		/// </summary>
		internal static void AddLineAndCorner(List<TPointF> points, double cornerX, double cornerY, double radius, int corner)
		{
			int d0x, d0y;
			Heading(corner, out d0x, out d0y);
			TPointF Start = new TPointF(cornerX - radius * d0x, cornerY - radius * d0y);
			AddLine(points, Start.X, Start.Y);

			TPointF c1, c2, p3;
			Corner(Start, radius, radius, corner, out c1, out c2, out p3);
			points.Add(c1);
			points.Add(c2);
			points.Add(p3);
		}
		#endregion

		#region Shapes
		/// <summary>
		/// The closed outline (13 points) of the ellipse of radii rx and ry inside the box whose top
		/// left corner is (left, top). It starts at the middle of the top side.
		/// </summary>
		internal static TPointF[] GetOval(double left, double top, double rx, double ry)
		{
			TPointF[] Result = new TPointF[13];
			Result[0] = new TPointF(left + rx, top);
			AddCorner(Result, 1, rx, ry, 1);
			AddCorner(Result, 4, rx, ry, 2);
			AddCorner(Result, 7, rx, ry, 3);
			AddCorner(Result, 10, rx, ry, 0);
			return Result;
		}

		/// <summary>
		/// Checks a Bezier point list before it is drawn. Returns null when it can't be drawn (null,
		/// fewer than 4 points, or a coordinate that is not a finite number). A list with a last
		/// segment of fewer than three points loses that segment, in points too.
		/// </summary>
		internal static TPointF[] CalcPoints(ref TPointF[] points)
		{
			if (points == null || points.Length < 4) return null;
			for (int i = 0; i < points.Length; i++)
			{
				if (double.IsNaN(points[i].X) || double.IsInfinity(points[i].X) || double.IsNaN(points[i].Y) || double.IsInfinity(points[i].Y)) return null;
			}

			int Whole = 1 + (points.Length - 1) / 3 * 3;
			if (Whole != points.Length) Array.Resize(ref points, Whole);
			return points;
		}
		#endregion
	}
}
