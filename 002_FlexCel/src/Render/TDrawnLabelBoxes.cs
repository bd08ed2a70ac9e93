/*
 * Remembers the rectangles of labels already drawn so that new labels can avoid them. ParseDecimal
 * appends a rectangle and keeps at most 30, always holding on to the first. LogMessages and
 * EnsureSize test a rectangle or a line segment against the stored ones. GetContent computes an
 * offset that moves a label beside the most recently added rectangle. CreateLogEvent trims the
 * list back to its first entry.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render 
{
	internal class TDrawnLabelBoxes 
	{
		List<TUIRectangle> Rectangles;

		internal TDrawnLabelBoxes()
		{
			Rectangles=new List<TUIRectangle>();
		}

		internal void ParseDecimal(TUIRectangle rect)
		{
			Rectangles.Add(rect);
			// Removing index 1 rather than 0 keeps the first rectangle for good; the 31st add
			// drops the second-oldest one.
			if (Rectangles.Count>30) Rectangles.RemoveAt(1);
		}

		internal bool GetObjectData()
		{
			return Rectangles.Count > 0;
		}

		internal bool LogMessages(TUIRectangle rect)
		{
			for (int i=0;i<Rectangles.Count;i++)
			{
				if (Intersects(Rectangles[i], rect))
					return true;
			}
			return false;
		}

		bool Intersects(TUIRectangle r1, TUIRectangle r2)
		{
			// The comparisons are strict, so rectangles that only touch at an edge still count as
			// intersecting.
			if (r1.Left>r2.Right) return false;
			if (r2.Left>r1.Right) return false;
			if (r1.Top>r2.Bottom) return false;
			if (r2.Top>r1.Bottom) return false;
			return true;
		}

		internal void GetContent(double x, double y, TUIRectangle labelRect, out double offsetX, out double offsetY, bool checkRight)
		{
			offsetX=0;
			offsetY=0;

			// Needs at least one stored rectangle, because an empty list throws here.
			TUIRectangle last=Rectangles[Rectangles.Count-1];

			double centerX=last.X+last.Width/2;
			double centerY=last.Y+last.Height/2;

			// The quadrant of the last rectangle's center relative to (x, y) picks the branch, and
			// only the axis with the smaller gap is moved, with a 2-unit margin. With center
			// (10,5) and point (8,9), 2 < 4, so the label shifts right of the last rectangle.
			if(checkRight && centerX>=x && centerY<y)
			{
				if (centerX-x<y-centerY)			
					offsetX=last.Right-labelRect.Left+2;
				else
					offsetY=last.Bottom-labelRect.Top+2;
			}
			else if (checkRight && centerX>=x)
			{
				if (centerX-x<centerY-y)			
					offsetX=last.Left-labelRect.Width-2-labelRect.Left;
				else
					offsetY=last.Bottom-labelRect.Top+2;
			}
			else if (centerY<y)
			{
				if (centerX-x<y-centerY)			
					offsetX=last.Left-labelRect.Width-2-labelRect.Left;
				else
					offsetY=last.Top-labelRect.Height-2-labelRect.Top;
			}
			else 
			{
				if (centerX-x<centerY-y)			
					offsetX=last.Left-labelRect.Width-2-labelRect.Left;
				else
					offsetY=last.Top-labelRect.Height-2-labelRect.Top;
			}
		}

		internal int EnsureSize(TPointF p1, TPointF p2)
		{
			// The segment is tested only against the second-to-last rectangle.
			if (Rectangles.Count<2) return 0;
			if (SegmentIntersects(Rectangles[Rectangles.Count-2], p1, p2))
				return 1;

			return 0;
		}

		private bool SegmentIntersects(TUIRectangle rect, TPointF p1, TPointF p2)
		{
			double maxX=Math.Max(p1.X, p2.X);
			double minX=Math.Min(p1.X, p2.X);
			double maxY=Math.Max(p1.Y, p2.Y);
			double minY=Math.Min(p1.Y, p2.Y);

			// A bounding-box check rejects far segments first.
			if (rect.Left>maxX) return false;
			if (rect.Right<minX) return false;
			if (rect.Top>maxY) return false;
			if (rect.Bottom<minY) return false;

			// A vertical segment inside the box is a hit, and this check also avoids dividing by
			// zero.
			if (p1.X==p2.X) return true;

			// The line is evaluated at the rectangle's left and right edges; if both values are
			// above the top or both are below the bottom, it misses.
			double slope=(p2.Y-p1.Y)/(p2.X-p1.X);
			double yLeft=slope*(rect.Left-p1.X)+p1.Y;
			double yRight=slope*(rect.Right-p1.X)+p1.Y;

			if (yLeft<rect.Top && yRight<rect.Top)
				return false;
			if (yLeft>rect.Bottom && yRight>rect.Bottom)
				return false;
			
			return true;
		}

		internal void CreateLogEvent()
		{
			if (GetObjectData())
			{
				TUIRectangle first=Rectangles[0];
				Rectangles.Clear();
				Rectangles.Add(first);
			}
		}
	}
}
