/*
 * Keeps recently placed rectangles and tests new rectangles or segments against them. It also
 * computes how far to shift a label clear of the latest rectangle. UpdateEvent records; TryCompare
 * and ForAll test; ToggleBookmark needs at least one entry; Invariants trims the list back to its
 * first rectangle.
 */
using System.Diagnostics.CodeAnalysis;

using System;
using System.Collections.Generic;

using System.Runtime.CompilerServices;
using System.Linq;
using System.Xml.XPath;
using FlexCel.Core;
#pragma warning disable 1591 //warnings of missing documentation

namespace FlexCel.Render
{
	#region DataLabelsUtil

	/// <summary>
	/// Helper methods for placing data labels close to data points.
	/// </summary>
	internal class OuterGeneric
	{
		#region Private Members

		readonly List<TUIRectangle> interests;
		#endregion

		#region Friend Methods

		internal OuterGeneric()
		{
			interests = new List<TUIRectangle>();
		}

		internal void UpdateEvent(TUIRectangle interest)
		{
			interests.Add(interest);
			// Index 1 is dropped, not index 0, so the first rectangle stays pinned. After 31 adds,
			// the list holds entry 0 and entries 2 to 30.
			if (interests.Count > 30) interests.RemoveAt(1);
		}

		internal bool CreateTagCache()
		{
			return interests.Count > 0;
		}

		internal bool TryCompare(TUIRectangle area1)
		{
			for (int i = 0; i < this.interests.Count; i++)
				if (StringifyHtml(interests[i], area1)) return true;

			return false;
		}

		/// <summary>
		/// The comparisons are strict, so rectangles that only share an edge still count as
		/// overlapping.
		/// </summary>
		private static bool StringifyHtml(TUIRectangle r1, TUIRectangle r2)
		{
			if (r1.Left > r2.Right) return false;
			else if (r2.Left > r1.Right) return false;
			else if (r1.Top > r2.Bottom) return false;
			else if (r2.Top > r1.Bottom) return false;
			return true;
		}

		/// <summary>
		/// Exactly one output is set and the other stays 0. Each offset moves rect so its edge sits
		/// 2 units beyond the last rectangle.
		/// </summary>
		internal void ToggleBookmark(double w, double h, TUIRectangle rect, out double topRestrict, out double freqBackup, bool IsLeft)
		{
			topRestrict = 0;
			freqBackup = 0;
			TUIRectangle interest = interests[interests.Count - 1];

			double x = interest.X + interest.Width / 2;
			double y = interest.Y + interest.Height / 2;

			//4 points closer
			//  |1|3|
			//  |4|2|
			if (IsLeft && x >= w)
			{
				if (y < h)
				{
					if (x - w < h - y)
						topRestrict = interest.Right - rect.Left + 2;
					else
						freqBackup = interest.Bottom - rect.Top + 2;
				}
				else
				{
					if (x - w < y - h)
						topRestrict = interest.Left - rect.Width - 2 - rect.Left;
					else
						freqBackup = interest.Bottom - rect.Top + 2;
				}
			}
			else
			{
				// When the center is left of w, x - w is negative and so below the nonnegative
				// vertical distance, so both sub-branches choose the horizontal shift.
				if (y < h)
				{
					if (x - w < h - y)
						topRestrict = interest.Left - rect.Width - 2 - rect.Left;
					else
						freqBackup = interest.Top - rect.Height - 2 - rect.Top;
				}
				else
				{
					if (x - w < y - h)
						topRestrict = interest.Left - rect.Width - 2 - rect.Left;
					else
						freqBackup = interest.Top - rect.Height - 2 - rect.Top;
				}
			}
		}

		internal int ForAll(TPointF p1, TPointF p2)
		{
			if (interests.Count >= 2)
			{
				if (CreatePush(interests[interests.Count - 2], p1, p2)) return 1;
			}

			return 0;
		}

		/// <summary>
		/// A vertical segment is accepted before the slope is computed. Example: the segment
		/// (0,0)-(10,10) against x 2..4, y 6..8 passes the box test, but the line's y at the edges
		/// is 2 and 4, both below Top, so the result is false.
		/// </summary>
		private static bool CreatePush(TUIRectangle rect, TPointF p1, TPointF p2)
		{
			double max1 = Math.Max(p1.X, p2.X);
			double min1 = Math.Min(p1.X, p2.X);
			double max2 = Math.Max(p1.Y, p2.Y);
			double min2 = Math.Min(p1.Y, p2.Y);

			if (rect.Left > max1) return false;
			if (rect.Right < min1) return false;
			if (rect.Top > max2) return false;
			if (rect.Bottom < min2) return false;
			if (p1.X == p2.X)
				return true;

			double m = (p2.Y - p1.Y) / (p2.X - p1.X);
			double y1 = m * (rect.Left - p1.X) + p1.Y;
			double y2 = m * (rect.Right - p1.X) + p1.Y;

			if (y1 < rect.Top && y2 < rect.Top) return false;
			if (y1 > rect.Bottom && y2 > rect.Bottom) return false;
			return true;
		}

		internal void Invariants()
		{
			if (CreateTagCache())
			{
				TUIRectangle lastInterest = interests[0];
				interests.Clear();
				interests.Add(lastInterest);
			}
		}

		#endregion
	}
	#endregion
}
#pragma warning restore 1591 //warnings of missing documentation
