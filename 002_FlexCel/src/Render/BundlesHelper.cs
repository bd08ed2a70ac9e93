/*
 * Records rectangles already taken on a chart and answers geometric questions against them while
 * labels are placed. SetError appends rectangles. HandleKey reports whether a candidate overlaps
 * any of them. AssertName computes a shift that moves a rectangle clear of the newest entry, and
 * NoLevelsTest checks whether a segment between two points crosses the entry before it. The first
 * entry survives both the size cap and CheckModifier, while later entries are trimmed or cleared.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Render
{
	/// <summary>
	/// This class "remembers" good positions for objects, and allow us not to put 
	/// labels over this positions.
	/// </summary>
	internal class BundlesHelper
	{
		/// <summary>
		/// Kept oldest to newest: AssertName reads the last entry and NoLevelsTest the second to
		/// last, so insertion order matters.
		/// </summary>
		private readonly List<TUIRectangle> CursorNotFound;

#pragma warning disable 628  
		internal BundlesHelper()
		{
			CursorNotFound = new List<TUIRectangle>();
		}
#pragma warning restore 628  

		internal void SetError(TUIRectangle Friction)
		{
			CursorNotFound.Add(Friction);
			// Removing index 1 rather than 0 keeps the first rectangle for good; when a 31st entry
			// arrives, the oldest entry after it is dropped, holding the list at 30.
			if (CursorNotFound.Count > 30) CursorNotFound.RemoveAt(1);
		}

		internal bool ExtractDockBar()
		{
			return (CursorNotFound.Count > 0);
		}


		/// <summary>
		/// Tests if NewToken collides with any previously added rectangle.
		/// </summary>
		internal bool HandleKey(TUIRectangle NewToken)
		{
			for (int i = 0; i < CursorNotFound.Count; i++)
			{
				if (CreateOptional(CursorNotFound[i], NewToken)) return true;
			}
			return false;
		}

		/// <summary>
		/// Edges compare with strict greater-than, so rectangles that only touch count as
		/// colliding: a Left of 10 against a Right of 10 passes every test and returns true.
		/// </summary>
		private static bool CreateOptional(TUIRectangle AreSame, TUIRectangle Stateless)
		{
			if (AreSame.Left > Stateless.Right) return false;
			if (Stateless.Left > AreSame.Right) return false;

			if (AreSame.Top > Stateless.Bottom) return false;
			if (Stateless.Top > AreSame.Bottom) return false;
			return true;
		}

		/// <summary>
		/// Reads the last stored rectangle, so at least one must have been added. At most one
		/// output becomes nonzero. The rectangle's center is compared with the point (CacheHits,
		/// IndexCounters), and the axis with the smaller distance decides the shift. Example: a
		/// last rectangle at X 10, Y 0, 20 wide and 10 high has center (20, 5). With the point (15,
		/// 20) and MaxLines true, 5 is less than 15, so TargetIdentity = 30 - Following.Left + 2.
		/// </summary>
		internal void AssertName(double CacheHits, double IndexCounters, TUIRectangle Following, out double TargetIdentity, out double JoinVariable, bool MaxLines)
		{
			TargetIdentity = 0; JoinVariable = 0;
			TUIRectangle s = CursorNotFound[CursorNotFound.Count - 1];

			double cx = s.X+ s.Width/2;
			double cy = s.Y + s.Height/2;

			if (MaxLines && cx >= CacheHits)
			{
				if (cy < IndexCounters) //Left top
				{
					// Moves Following so its left edge lands 2 units past the stored right edge;
					// the vertical choice puts its top 2 units past the stored bottom.
					if (cx-CacheHits < IndexCounters - cy) TargetIdentity = s.Right - Following.Left + 2;
					else JoinVariable = s.Bottom - Following.Top + 2;
				}
				else //Left bottom
				{
					// Moves Following so its right edge ends 2 units before the stored rectangle's
					// left edge.
					if (cx-CacheHits < cy - IndexCounters) TargetIdentity = s.Left - Following.Width - 2 - Following.Left;
					else JoinVariable = s.Bottom - Following.Top + 2;
				} 
			}
			else
			{
				if (cy < IndexCounters) //Right top
				{
					if (cx-CacheHits < IndexCounters - cy) TargetIdentity = s.Left - Following.Width - 2 - Following.Left;
					else JoinVariable = s.Top - Following.Height - 2 - Following.Top;
				}
				else //Right bottom
				{
					if (cx-CacheHits < cy - IndexCounters) TargetIdentity = s.Left - Following.Width - 2 - Following.Left;
					else JoinVariable = s.Top - Following.Height - 2 - Following.Top;
				}
			}
		}

		/// <summary>
		/// Tests if there are no levels between ParentTreeView and BackContent
		/// </summary>
		internal int NoLevelsTest(TPointF GameObject, TPointF CopyState)
		{
			// With fewer than two rectangles there is no second-to-last entry, so the answer is 0.
			if (CursorNotFound.Count < 2) return 0;
			if (IsSafeFilePath(CursorNotFound[CursorNotFound.Count - 2], GameObject, CopyState)) return 1;
			return 0;
		}

		private static bool IsSafeFilePath(TUIRectangle SpacePaths, TPointF ParentTreeView, TPointF BackContent)
		{
			double MaxX = Math.Max(ParentTreeView.X, BackContent.X);
			double MinX = Math.Min(ParentTreeView.X, BackContent.X);
			double MaxY = Math.Max(ParentTreeView.Y, BackContent.Y);
			double MinY = Math.Min(ParentTreeView.Y, BackContent.Y);

			if (SpacePaths.Left > MaxX) return false;
			if (SpacePaths.Right < MinX) return false;

			if (SpacePaths.Top > MaxY) return false;
			if (SpacePaths.Bottom < MinY) return false;

			// After the bounding-box checks, a vertical segment already lies within the
			// rectangle's horizontal span, so it counts as crossing.
			if (ParentTreeView.X == BackContent.X) return true; //Vertical Line.
			double Slope = (BackContent.Y - ParentTreeView.Y) / (BackContent.X - ParentTreeView.X);
			// The line's Y at the rectangle's left and right edges. Points (0,0) and (10,10)
			// against Left 4, Right 6, Top 0, Bottom 2 give 4 and 6, both greater than Bottom, so
			// the result is false.
			double LeftY = Slope * (SpacePaths.Left - ParentTreeView.X) + ParentTreeView.Y;
			double RightY = Slope * (SpacePaths.Right - ParentTreeView.X) + ParentTreeView.Y;

			if (LeftY < SpacePaths.Top && RightY < SpacePaths.Top) return false;
			if (LeftY > SpacePaths.Bottom && RightY > SpacePaths.Bottom) return false;
			return true;
		}

		internal void CheckModifier()
		{
			if (ExtractDockBar())
			{
				// Keeps only the first rectangle, the same one the cap in SetError never removes.
				TUIRectangle s = CursorNotFound[0];
				CursorNotFound.Clear();
				CursorNotFound.Add(s);
			}

		}
	}
}
