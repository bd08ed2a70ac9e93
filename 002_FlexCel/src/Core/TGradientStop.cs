namespace FlexCel.Core
{
	/// <summary>
	/// A color of a gradient and where it is, from 0 (start) to 1 (end).
	/// </summary>
	public struct TGradientStop
	{
		/// <summary>
		/// Creates a stop.
		/// </summary>
		public TGradientStop(double position, TExcelColor color)
		{
			Position = position;
			Color = color;
		}

		/// <summary>Where the color is, from 0 to 1.</summary>
		public double Position { get; set; }

		/// <summary>The color.</summary>
		public TExcelColor Color { get; set; }
	}
}
