/*
 * Tracks placed rectangles, such as labels, to detect and resolve overlaps. BlogCodeSample appends
 * rectangles, OpenExisting tests a new one against all stored ones, TestHashed computes a shift
 * away from the most recent one, and Compensate checks a segment against the one before it. The
 * first rectangle survives trimming.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class TimeZoneUtil
	{
		private readonly List<TUIRectangle> Rects;

		internal TimeZoneUtil()
		{
			Rects = new List<TUIRectangle>();
		}
		internal void BlogCodeSample(TUIRectangle rect)
		{
			Rects.Add(rect);
			// Past 30 entries the second one is dropped, so the first stays and the list holds at
			// most 30.
			if (Rects.Count > 30) Rects.RemoveAt(1);
		}

		internal bool CreateMargin()
		{
			return Rects.Count > 0;
		}

		internal bool OpenExisting(TUIRectangle rect)
		{
			for (int i = 0; i < Rects.Count; i++)
			{
				if (Intersects(Rects[i], rect)) return true;
			}
			return false;
		}

		private static bool Intersects(TUIRectangle r1, TUIRectangle r2)
		{
			// Edges that only touch still count as intersecting, since only strict gaps return
			// false.
			if (r1.Left > r2.Right) return false;
			if (r2.Left > r1.Right) return false;
			if (r1.Top > r2.Bottom) return false;
			if (r2.Top > r1.Bottom) return false;

			return true;
		}

		/// <summary>
		/// Needs at least one stored rectangle. It compares the last rectangle's center with the
		/// given center and shifts horizontally or vertically, whichever separates the centers by
		/// the smaller distance, to clear it with a 2-unit gap.
		/// </summary>
		internal void TestHashed(double centerX, double centerY, TUIRectangle rect, out double dx, out double dy, bool allowRight)
		{
			dx = 0;
			dy = 0;

			//only check for collisions with the last label (conflicts with old labels should have been fixed before) as it
			//is usually a lot faster than checking the rest, and in many cases will avoid conflicts.

			TUIRectangle p = Rects[Rects.Count - 1];
			double pcx = p.X + p.Width / 2;
			double pcy = p.Y + p.Height / 2;

			if (allowRight && pcx >= centerX)
			{
				if (pcy < centerY)
				{
					if (pcx - centerX < centerY - pcy)
						dx = p.Right - rect.Left + 2;
					else
						dy = p.Bottom - rect.Top + 2;
				}
				else
				{
					if (pcx - centerX < pcy - centerY)
						dx = p.Left - rect.Width - 2 - rect.Left;
					else
						dy = p.Bottom - rect.Top + 2;
				}
			}
			else
			{
				if (pcy < centerY)
				{
					if (pcx - centerX < centerY - pcy)
						dx = p.Left - rect.Width - 2 - rect.Left;
					else
						dy = p.Top - rect.Height - 2 - rect.Top;
				}
				else
				{
					if (pcx - centerX < pcy - centerY)
						dx = p.Left - rect.Width - 2 - rect.Left;
					else
						dy = p.Top - rect.Height - 2 - rect.Top;
				}
			}
		}

		internal int Compensate(TPointF p1, TPointF p2)
		{
			if (Rects.Count < 2) return 0;

			if (IntersectsLine(Rects[Rects.Count - 2], p1, p2))
				return 1;
			return 0;
		}

		private static bool IntersectsLine(TUIRectangle rect, TPointF p1, TPointF p2)
		{
			double lmax = Math.Max(p1.X, p2.X);
			double lmin = Math.Min(p1.X, p2.X);

			double tmax = Math.Max(p1.Y, p2.Y);
			double tmin = Math.Min(p1.Y, p2.Y);


			if (rect.Left > lmax) return false;
			if (rect.Right < lmin) return false;
			if (rect.Top > tmax) return false;
			if (rect.Bottom < tmin) return false;

			// Once the bounding boxes overlap, a vertical segment must cross the rectangle.
			if (p1.X == p2.X) return true;

			double m = (p2.Y - p1.Y) / (p2.X - p1.X);

			// If the line lies above or below the rectangle at both its left and right edges, it
			// misses. Example: (0,0) to (10,10) against Left 4, Right 6, Top 0, Bottom 2 gives 4
			// and 6, both below Bottom, so the result is false.
			double tAtl = m * (rect.Left - p1.X) + p1.Y;
			double tAtr = m * (rect.Right - p1.X) + p1.Y;

			if (tAtl < rect.Top && tAtr < rect.Top)
				return false;

			if (tAtl > rect.Bottom && tAtr > rect.Bottom)
				return false;

			return true;
		}

		/// <summary>
		/// Keeps only the first rectangle; an empty list stays empty.
		/// </summary>
		internal void AddPropertyKey()
		{
			if (CreateMargin())
			{
				TUIRectangle first = Rects[0];
				Rects.Clear();
				Rects.Add(first);
			}
		}
	}
}
