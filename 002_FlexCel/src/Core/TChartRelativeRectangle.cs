namespace FlexCel.Core
{
	/// <summary>
	/// A rectangle inside a chart, in fractions of the chart size, as in the manual layouts of xlsx files.
	/// How each coordinate is read depends on its <see cref="TChartLayoutMode"/>.
	/// </summary>
	public struct TChartRelativeRectangle
	{
		/// <summary>
		/// A rectangle where position and size are all automatic.
		/// </summary>
		public static readonly TChartRelativeRectangle Automatic = new TChartRelativeRectangle(TChartLayoutMode.Auto, TChartLayoutMode.Auto, TChartLayoutMode.Auto, TChartLayoutMode.Auto, 0, 0, 0, 0);

		/// <summary>How <see cref="X1"/> is read.</summary>
		public TChartLayoutMode XMode;

		/// <summary>How <see cref="Y1"/> is read.</summary>
		public TChartLayoutMode YMode;

		/// <summary>How <see cref="X2"/> is read: Factor for a width, Edge for the right side.</summary>
		public TChartLayoutMode WidthMode;

		/// <summary>How <see cref="Y2"/> is read: Factor for a height, Edge for the bottom side.</summary>
		public TChartLayoutMode HeightMode;

		/// <summary>Left side, in fractions of the chart width.</summary>
		public double X1;

		/// <summary>Top side, in fractions of the chart height.</summary>
		public double Y1;

		/// <summary>Width or right side, in fractions of the chart width.</summary>
		public double X2;

		/// <summary>Height or bottom side, in fractions of the chart height.</summary>
		public double Y2;

		/// <summary>
		/// Creates a relative rectangle.
		/// </summary>
		public TChartRelativeRectangle(TChartLayoutMode aXMode, TChartLayoutMode aYMode, TChartLayoutMode aWidthMode, TChartLayoutMode aHeightMode,
			double aX1, double aY1, double aX2, double aY2)
		{
			XMode = aXMode;
			YMode = aYMode;
			WidthMode = aWidthMode;
			HeightMode = aHeightMode;
			X1 = aX1;
			Y1 = aY1;
			X2 = aX2;
			Y2 = aY2;
		}

		/// <summary>
		/// Returns the rectangle in the units of <paramref name="area"/>.
		/// </summary>
		/// <param name="origin">Default position of the element, used for coordinates in Factor mode.</param>
		/// <param name="area">The chart area the fractions refer to.</param>
		public TUIRectangle CalcRect(TPointF origin, TUIRectangle area)
		{
			return CalcRect(origin, area, 1, 1);
		}

		/// <summary>
		/// Returns the rectangle in the units of <paramref name="area"/>.
		/// Edge coordinates are measured from the top left corner of the area; Factor coordinates are offsets from <paramref name="origin"/>.
		/// Sizes in Auto mode are 0: the caller keeps its own size.
		/// </summary>
		/// <param name="origin">Default position of the element, used for coordinates in Factor mode.</param>
		/// <param name="area">The chart area the fractions refer to.</param>
		/// <param name="xFactor">Scale applied to horizontal offsets and sizes in Factor mode.</param>
		/// <param name="yFactor">Scale applied to vertical offsets and sizes in Factor mode.</param>
		public TUIRectangle CalcRect(TPointF origin, TUIRectangle area, double xFactor, double yFactor)
		{
			double left = CalcPos(XMode, X1, origin.X, area.Left, area.Width, xFactor);
			double top = CalcPos(YMode, Y1, origin.Y, area.Top, area.Height, yFactor);
			double width = CalcSize(WidthMode, X2, left, area.Left, area.Width, xFactor);
			double height = CalcSize(HeightMode, Y2, top, area.Top, area.Height, yFactor);
			return new TUIRectangle(left, top, width, height);
		}

		private static double CalcPos(TChartLayoutMode mode, double value, double origin, double areaStart, double areaSize, double factor)
		{
			switch (mode)
			{
				case TChartLayoutMode.Edge: return areaStart + value * areaSize;
				case TChartLayoutMode.Factor: return origin + value * areaSize * factor;
				default: return origin;
			}
		}

		private static double CalcSize(TChartLayoutMode mode, double value, double start, double areaStart, double areaSize, double factor)
		{
			switch (mode)
			{
				case TChartLayoutMode.Edge: return areaStart + value * areaSize - start;
				case TChartLayoutMode.Factor: return value * areaSize * factor;
				default: return 0;
			}
		}
	}
}
