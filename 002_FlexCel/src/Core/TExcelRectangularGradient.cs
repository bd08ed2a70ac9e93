namespace FlexCel.Core
{
	/// <summary>
	/// A gradient whose colors change from an inner rectangle to the sides of the cell. The sides of the
	/// rectangle are fractions of the cell (0 to 1).
	/// </summary>
	public class TExcelRectangularGradient : TExcelGradient
	{
		/// <summary>
		/// Creates a gradient from the top left corner, with no stops.
		/// </summary>
		public TExcelRectangularGradient()
			: this(null, 0, 0, 0, 0)
		{
		}

		/// <summary>
		/// Creates a gradient from the rectangle given by its sides.
		/// </summary>
		public TExcelRectangularGradient(TGradientStop[] stops, double top, double left, double bottom, double right)
			: base(stops)
		{
			Top = top;
			Left = left;
			Bottom = bottom;
			Right = right;
		}

		/// <summary>Top of the inner rectangle.</summary>
		public double Top { get; set; }

		/// <summary>Left of the inner rectangle.</summary>
		public double Left { get; set; }

		/// <summary>Bottom of the inner rectangle.</summary>
		public double Bottom { get; set; }

		/// <summary>Right of the inner rectangle.</summary>
		public double Right { get; set; }

		/// <inheritdoc />
		public override TGradientType GradientType
		{
			get { return TGradientType.Rectangular; }
		}
	}
}
