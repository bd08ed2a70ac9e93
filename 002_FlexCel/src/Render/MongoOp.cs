/*
 * Keeps a list of rectangles already used by labels and answers geometric questions about it:
 * whether a new rectangle overlaps any of them, how far to shift a rectangle so it clears the most
 * recently added one, and whether a line segment crosses the one added before that. Callers add
 * rectangles with AddLabel, then query; GetTranslation reads the last entry, so it needs at least
 * one added rectangle. Index 0 is kept when the list is trimmed or cleared.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Controls the way labels overlap each other.
	/// </summary>
	internal class MongoOp
	{
		private List<TUIRectangle> Registry;

		internal MongoOp()
		{
			Registry = new List<TUIRectangle>();
		}

		internal void AddLabel(TUIRectangle an)
		{
			Registry.Add(an);
			// Once the count passes 30, the entry at index 1 is dropped rather than index 0, so
			// the first rectangle survives and the list stays at 30.
			if (Registry.Count > 30) Registry.RemoveAt(1);

		}

		internal bool HasLabels()
		{
			return Registry.Count > 0;
		}

		/// <summary>
		/// Scans every stored rectangle and stops at the first overlap.
		/// </summary>
		internal bool OverlapLabel(TUIRectangle r)
		{
			for (int i = 0; i < Registry.Count; i++)
			{
				if (RecordElementIn(Registry[i], r)) return true;
			}

			return false;
		}

		/// <summary>
		/// Comparisons are strict, so rectangles that only share an edge count as overlapping.
		/// </summary>
		private bool RecordElementIn(TUIRectangle r1, TUIRectangle r2)
		{
			if (r1.Left > r2.Right) return false;
			if (r2.Left > r1.Right) return false;
			if (r1.Top > r2.Bottom) return false;
			if (r2.Top > r1.Bottom) return false;
			return true;
		}

		/// <summary>
		/// Uses the centre of the last added rectangle; throws if none was added. Exactly one of
		/// the two outputs becomes nonzero, always with a 2-unit gap. Example: upr X=100, Width=20
		/// gives centre 110; with clientWidth 100 and centre Y 50 under height 80, 10 &lt; 30, so
		/// the diagonal branch shifts right to 2 past upr.Right.
		/// </summary>
		internal void GetTranslation(double clientWidth, double ciClientHeight, TUIRectangle rectangle, out double translateX, out double translateY, bool diagTranslate)
		{
			translateX = 0;
			translateY = 0;
			TUIRectangle upr = Registry[Registry.Count - 1];
			double upc = upr.X + upr.Width / 2;
			double upcy = upr.Y + upr.Height / 2;


			if (diagTranslate && upc >= clientWidth)
			{
				if (upcy < ciClientHeight)
				{
					if (upc - clientWidth < (ciClientHeight - upcy))
						translateX = upr.Right - rectangle.Left + 2;
					else
						translateY = upr.Bottom - rectangle.Top + 2;
				}
				else
				{
					if (upc - clientWidth < (upcy - ciClientHeight))
						translateX = upr.Left - rectangle.Width - 2 - rectangle.Left;
					else
						translateY = upr.Bottom - rectangle.Top + 2;
				}
			}
			else
			{
				if (upcy < ciClientHeight)
				{
					if (upc - clientWidth < (ciClientHeight - upcy))
						translateX = upr.Left - rectangle.Width - 2 - rectangle.Left;
					else
						translateY = upr.Top - rectangle.Height - 2 - rectangle.Top;
				}
				else
				{
					if (upc - clientWidth < (upcy - ciClientHeight))
						translateX = upr.Left - rectangle.Width - 2 - rectangle.Left;
					else
						translateY = upr.Top - rectangle.Height - 2 - rectangle.Top;
				}
			}
		}

		/// <summary>
		/// Tests the segment against the second-to-last rectangle, returning 1 on a crossing and 0
		/// otherwise, including when fewer than two exist.
		/// </summary>
		internal int DisplaceLabel(TPointF A1, TPointF A2)
		{

			if (Registry.Count < 2) return 0;
			if (Intersects(Registry[Registry.Count - 2], A1, A2)) return 1;
			return 0;
		}

		private bool Intersects(TUIRectangle r, TPointF A1, TPointF A2)
		{
			//Fail faster in case the segment is completely outside the rectangle.
			double Xmax = Math.Max(A1.X, A2.X);
			double Xmin = Math.Min(A1.X, A2.X);
			double Ymax = Math.Max(A1.Y, A2.Y);
			double Ymin = Math.Min(A1.Y, A2.Y);

			if (r.Left > Xmax) return false;
			if (r.Right < Xmin) return false;
			if (r.Top > Ymax) return false;
			if (r.Bottom < Ymin) return false;

			if (A1.X == A2.X) return true; //vertical lines are always intersected if they reached this point.
			// Example: A1=(0,0), A2=(10,10), rectangle left 2, right 4, top 5: YL=2 and YR=4 are
			// both above top, so no crossing.
			double m = (A2.Y - A1.Y) / (A2.X - A1.X);
			double YL = m * (r.Left - A1.X) + A1.Y;
			double YR = m * (r.Right - A1.X) + A1.Y;

			if (YL < r.Top && YR < r.Top) return false;
			if (YL > r.Bottom && YR > r.Bottom) return false;
			return true;
		}

		internal void ClearAllButFirst()
		{
			if (HasLabels())
			{
				TUIRectangle f = Registry[0];
				Registry.Clear();
				Registry.Add(f);
			}
		}

	}
}
