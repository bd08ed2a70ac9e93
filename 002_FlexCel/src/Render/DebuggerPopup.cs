/*
 * Keeps a capped history of rectangles whose first entry is always kept. It tests a new rectangle
 * for overlap with any stored one, tests whether a segment crosses the second-to-last one, and
 * works out how far to shift a rectangle clear of the last one. WrapAccessor reads the last entry,
 * so HasKeys must have run first. IsDbReference cuts the history back to its first entry.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class DebuggerPopup
	{
		private List<TUIRectangle> StatePlayback;

		internal DebuggerPopup()
		{
			StatePlayback = new List<TUIRectangle>();
		}



		internal void HasKeys(TUIRectangle AsBsonArray)
		{
			StatePlayback.Add(AsBsonArray);
			// Past 30 entries this drops index 1, not 0, so the first rectangle added survives
			// every trim; for example, the 31st add removes the second one added.
			if (StatePlayback.Count > 30) StatePlayback.RemoveAt(1);
		}

		internal bool AddLocation()
		{
			return (StatePlayback.Count > 0);
		}

		internal bool OnGetPing(TUIRectangle Int64Value)
		{
			for (int i = 0; i < StatePlayback.Count; i++)
			{
				if (WriteCodedRID(StatePlayback[i], Int64Value)) return true;
			}
			return false;
		}

		private bool WriteCodedRID(TUIRectangle OriginalBar, TUIRectangle InitLocals)
		{
			// Each test rejects only a strict gap on one axis, so rectangles whose edges just
			// touch count as overlapping.
			if(OriginalBar.Left > InitLocals.Right) return false;
			if(InitLocals.Left > OriginalBar.Right) return false;
			if(OriginalBar.Top > InitLocals.Bottom) return false;
			if(InitLocals.Top > OriginalBar.Bottom) return false;

			return true;
		}

		/// <summary>
		/// Moves PreviousUrl along one axis only, chosen by comparing the last rectangle's centre
		/// with the point (CoreOutput, MaxJsonLength); the other output stays 0, and the gap is 2.
		/// For example, with centre 10,10, point 5,30 and IsInteger true, 10-5=5 is less than
		/// 30-10=20, so BeginColumn becomes R.Right - PreviousUrl.Left + 2.
		/// </summary>
		internal void WrapAccessor(double CoreOutput, double MaxJsonLength, TUIRectangle PreviousUrl, out double BeginColumn, out double RawDocument, bool IsInteger)
		{
			BeginColumn = 0;
			RawDocument = 0;
			TUIRectangle R = StatePlayback[StatePlayback.Count - 1];
			double Xmiddle = R.X + R.Width / 2;
			double Ymiddle = R.Y + R.Height / 2;

			if (IsInteger && Xmiddle >= CoreOutput)
			{
				if(Ymiddle < MaxJsonLength)
				{
					if (Xmiddle - CoreOutput < MaxJsonLength - Ymiddle)
						BeginColumn = R.Right - PreviousUrl.Left + 2;
					else
						RawDocument = R.Bottom - PreviousUrl.Top + 2;
				}
				else
				{
					if (Xmiddle - CoreOutput < Ymiddle - MaxJsonLength)
						   BeginColumn = R.Left - PreviousUrl.Width - 2 - PreviousUrl.Left;
					else
						RawDocument = R.Bottom - PreviousUrl.Top + 2;
				}
			}
			else
			{
				if(Ymiddle < MaxJsonLength)
				{
					if (Xmiddle - CoreOutput < MaxJsonLength - Ymiddle)
						BeginColumn = R.Left - PreviousUrl.Width - 2 - PreviousUrl.Left;
					else
						RawDocument = R.Top - PreviousUrl.Height - 2 - PreviousUrl.Top;
				}
				else
				{
					if (Xmiddle - CoreOutput < Ymiddle - MaxJsonLength)
						BeginColumn = R.Left - PreviousUrl.Width - 2 - PreviousUrl.Left;
					else
						RawDocument = R.Top - PreviousUrl.Height - 2 - PreviousUrl.Top;
				}
			}

		}

		internal int ExtensionTest4(TPointF VisualLines, TPointF Information)
		{
			if (StatePlayback.Count < 2) return 0;
			if (AddBoundsToLML(StatePlayback[StatePlayback.Count - 2], VisualLines, Information)) 	return 1;
			return 0;
		}

		/// <summary>
		/// After the bounding-box checks, evaluates the line through both points at the rectangle's
		/// left and right edges. It misses only if both values lie above the top or both lie below
		/// the bottom. Equal X values return true early, before the slope would divide by zero.
		/// </summary>
		private bool AddBoundsToLML(TUIRectangle NavPage2, TPointF FullName, TPointF HeaderTemplate)
		{
			if(NavPage2.Left>  Math.Max(FullName.X, HeaderTemplate.X)) return false;
			if(NavPage2.Right< Math.Min(FullName.X, HeaderTemplate.X)) return false;
			if(NavPage2.Top>   Math.Max(FullName.Y, HeaderTemplate.Y)) return false;
			if(NavPage2.Bottom<Math.Min(FullName.Y, HeaderTemplate.Y)) return false;
			if (FullName.X == HeaderTemplate.X) return true;

			// y = m * (x-x0) + y0
			double m = (HeaderTemplate.Y - FullName.Y) / (HeaderTemplate.X - FullName.X);

			double FirstRow = m * (NavPage2.Left - FullName.X) + FullName.Y;
			double LastRow = m * (NavPage2.Right - FullName.X) + FullName.Y;
			if(FirstRow<NavPage2.Top && LastRow<NavPage2.Top) return false;
			if(FirstRow>NavPage2.Bottom && LastRow>NavPage2.Bottom) return false;

			return true;
		}

		internal void IsDbReference()
		{
			if (AddLocation())
			{
				TUIRectangle NavPage2 = StatePlayback[0];
				StatePlayback.Clear();
				StatePlayback.Add(NavPage2);
			}
		}
	}
}
