/*
 * Tracks the rectangles already taken by data labels, so later labels can test for overlap and be
 * pushed clear. The list keeps the first area plus up to 29 of the most recent ones. GetOffset
 * works from the newest area and GridLineOverlap from the one before it, so their results depend
 * on the order of Add calls.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class DataLabelAreaTracker
	{
		private readonly List<TUIRectangle> Areas;

		internal DataLabelAreaTracker()
		{
			Areas = new List<TUIRectangle>();
		}

		/// <summary>
		/// Past 30 entries the second one is dropped, which keeps the first area and leaves the
		/// newest at the end.
		/// </summary>
		internal void Add(TUIRectangle r)
		{
			Areas.Add(r); 
			if (Areas.Count > 30) Areas.RemoveAt(1);
		}

		internal bool HasAreas()
		{
			return Areas.Count > 0;
		}

		internal bool Overlaps(TUIRectangle r)
		{
			for (int i = 0; i < Areas.Count; i++) if (Intersects(Areas[i], r)) return true;
			return false;
		}

		/// <summary>
		/// Uses strict comparisons, so rectangles that only share an edge count as intersecting.
		/// </summary>
		bool Intersects(TUIRectangle p, TUIRectangle r)
		{
			if (p.Left > r.Right) return false;
			if (r.Left > p.Right) return false;
			if (p.Top > r.Bottom) return false;
			if (r.Top > p.Bottom) return false;

			return true; 
		}

		/// <summary>
		/// Needs at least one area. Moves boundingBox 2 units clear of the newest area,
		/// horizontally or vertically, depending on which offset of that area's centre from
		/// (minLeft, minTop) is smaller. Example: centre (50, 10), minLeft 40, minTop 30 and
		/// leftToRight true give 10 &lt; 20, so dx puts the box's left edge 2 past the area's right
		/// edge.
		/// </summary>
		internal void GetOffset(double minLeft, double minTop, TUIRectangle boundingBox, out double dx, out double dy, bool leftToRight)
		{
			dx = 0;
			dy = 0;

			TUIRectangle dlArea = Areas[Areas.Count-1];

			double x = dlArea.X + dlArea.Width / 2;
			double y = dlArea.Y + dlArea.Height / 2;

			if (leftToRight && x >= minLeft)
			{
				if (y < minTop)
				{
					if (x - minLeft < minTop - y)
						dx = dlArea.Right - boundingBox.Left + 2; //to the right
					else
						dy = dlArea.Bottom - boundingBox.Top + 2; //below
				}
				else
				{
					if (x - minLeft < y - minTop)
						dx = dlArea.Left - boundingBox.Width - 2 - boundingBox.Left; // to the left
					else
						dy = dlArea.Bottom - boundingBox.Top + 2; //below
				}
			}
			else
			{
				if (y < minTop)
				{
					if (x - minLeft < minTop - y)
						dx = dlArea.Left - boundingBox.Width - 2 - boundingBox.Left; // to the left
					else
						dy = dlArea.Top - boundingBox.Height - 2 - boundingBox.Top; // to the top
				}
				else
				{
					if (x - minLeft < y - minTop)
						dx = dlArea.Left - boundingBox.Width - 2 - boundingBox.Left; // to the left
					else
						dy = dlArea.Top - boundingBox.Height - 2 - boundingBox.Top; // to the top
				}
			}
		}

		internal int GridLineOverlap(TPointF gridStart, TPointF gridEnd)
		{
			if (Areas.Count < 2) return 0;
			if (LineCrossesArea(Areas[Areas.Count - 2], gridStart, gridEnd)) return 1; 
			return 0;
		}

		/// <summary>
		/// Rejects first by bounding box and accepts vertical lines before the slope would divide
		/// by zero. It then tests the line's y at the area's left and right edges. Example: (0,0)
		/// to (10,10) against Left 4, Right 6, Bottom 2 gives y values 4 and 6, both below Bottom,
		/// so the result is false.
		/// </summary>
		private bool LineCrossesArea(TUIRectangle dataPointArea, TPointF p1, TPointF p2)
		{
			double maxX = Math.Max(p1.X, p2.X);
			double minX = Math.Min(p1.X, p2.X);
			double maxY = Math.Max(p1.Y, p2.Y);
			double minY = Math.Min(p1.Y, p2.Y);

			if (dataPointArea.Left > maxX) return false;
			if (dataPointArea.Right < minX) return false;
			if (dataPointArea.Top > maxY) return false;
			if (dataPointArea.Bottom < minY) return false;

			if (p1.X == p2.X) return true;

			double m = (p2.Y - p1.Y) / (p2.X - p1.X); 

			double yLeft = m * (dataPointArea.Left - p1.X) + p1.Y;
			double yRight = m * (dataPointArea.Right - p1.X) + p1.Y;

			if (yLeft < dataPointArea.Top && yRight < dataPointArea.Top) return false;
			if (yLeft > dataPointArea.Bottom && yRight > dataPointArea.Bottom) return false;

			return true;
		}

		/// <summary>
		/// Does nothing when no area is stored.
		/// </summary>
		internal void KeepFirst()
		{
			if (HasAreas())
			{
				TUIRectangle r = Areas[0];
				Areas.Clear();
				Areas.Add(r);
			}
		}
	}
}
