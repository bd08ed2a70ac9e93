namespace FlexCel.Core
{
	/// <summary>
	/// Clips lines to a rectangle before they are drawn, so that lines that reach far outside the drawing area
	/// (a comment pointer to a cell off the page, for example) are drawn only where they can be seen.
	/// </summary>
	internal static class PointOutside
	{
		/// <summary>
		/// Clips the line from (x1, y1) to (x2, y2) to <paramref name="rect"/>, moving its ends to where it enters and leaves it.
		/// Returns true, leaving the ends as they were, when no part of the line is inside the rectangle.
		/// </summary>
		internal static bool CheckLine(TUIRectangle rect, ref double x1, ref double y1, ref double x2, ref double y2)
		{
			// Liang-Barsky: the line is x1 + t * dx, y1 + t * dy for t in [0, 1]; each side of the rectangle
			// narrows the range of t that is inside.
			double dx = x2 - x1;
			double dy = y2 - y1;
			double t0 = 0;
			double t1 = 1;
			if (!ClipSide(-dx, x1 - rect.Left, ref t0, ref t1)) return true;
			if (!ClipSide(dx, rect.Right - x1, ref t0, ref t1)) return true;
			if (!ClipSide(-dy, y1 - rect.Top, ref t0, ref t1)) return true;
			if (!ClipSide(dy, rect.Bottom - y1, ref t0, ref t1)) return true;

			double sx = x1;
			double sy = y1;
			if (t1 < 1)
			{
				x2 = sx + t1 * dx;
				y2 = sy + t1 * dy;
			}
			if (t0 > 0)
			{
				x1 = sx + t0 * dx;
				y1 = sy + t0 * dy;
			}
			return false;
		}

		private static bool ClipSide(double p, double q, ref double t0, ref double t1)
		{
			if (p == 0) return q >= 0; // parallel to this side: inside only if on the inner side of it.
			double r = q / p;
			if (p < 0)
			{
				if (r > t1) return false;
				if (r > t0) t0 = r;
			}
			else
			{
				if (r < t0) return false;
				if (r < t1) t1 = r;
			}
			return true;
		}
	}
}
