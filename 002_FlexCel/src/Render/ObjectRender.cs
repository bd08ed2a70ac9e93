/*
 * Groups small render helpers: an object whose bounds are fixed at construction with their size
 * scaled by zoom, a struct of three flags plus an optional jagged point array, and a pair tying a
 * pending event to an integer.
 */
namespace FlexCel.Render {
	using System.Reflection.Emit;

	using FlexCel.Core;

	internal class SubClass : HslaFunction
	{
    private TUIRectangle ObjectBounds;

    public SubClass(TUIRectangle bounds, double zoom)
    {
      // Only width and height scale, so the position is kept; a width of 100 at zoom 1.5 gives
      // 150.
      if ((zoom == 1d))
      {
        this.ObjectBounds = bounds;
      }
      else
      {
        this.ObjectBounds = new TUIRectangle(bounds.X, bounds.Y, (bounds.Width * zoom), (bounds.Height * zoom));
      }
    }

    /// <summary>
    /// Ignores all its arguments and returns the bounds fixed at construction.
    /// </summary>
    public TUIRectangle IdSelectors(TXlsCellRange cellRange, TUIRectangle rect, TClientAnchor anchor)
    {
      return this.ObjectBounds;
    }

    public void MiDarkRed(int row, int col, InputModel1 model, Friend owner, ref TUIRectangle imageRect, ref TUIRectangle clipRect)
    {
    }
	}

	internal struct DefExpr
	{
		internal bool Navigator;
		internal bool DefaultParser;
		internal bool IntOff;
		internal TPointF[][] UsingVariable;

		internal DefExpr(bool navigator, bool defaultParser, bool intOff)
		{
			Navigator = navigator;
			DefaultParser = defaultParser;
			IntOff = intOff;
			UsingVariable = null;
		}

		/// <summary>
		/// True only when at least one inner array exists and is non-empty; a null outer array, or
		/// only null or empty entries, yields false.
		/// </summary>
		internal bool GetCachePath()
		{
			if (UsingVariable == null) return false;
			for (int i = 0; i < UsingVariable.Length; ++i)
			{
				if (UsingVariable[i] != null && UsingVariable[i].Length > 0) return true;
			}
			return false;
		}
	}

	internal class GraphVizEdge
	{
		internal PendingEvent Remote;
		internal int FirstPrimitive;

		internal GraphVizEdge(PendingEvent pendingEvent, int firstPrimitive)
		{
			this.Remote = pendingEvent;
			this.FirstPrimitive = firstPrimitive;
		}
	}

}
