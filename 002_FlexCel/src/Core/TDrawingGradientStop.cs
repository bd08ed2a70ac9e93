namespace FlexCel.Core
{
	/// <summary>
	/// A color of a gradient of a drawing and where it is, from 0 (start) to 1 (end).
	/// </summary>
	public struct TDrawingGradientStop
	{
		/// <summary>
		/// Creates a stop.
		/// </summary>
		public TDrawingGradientStop(double position, TDrawingColor color)
		{
			Position = position;
			Color = color;
		}

		/// <summary>Where the color is, from 0 to 1.</summary>
		public double Position { get; }

		/// <summary>The color.</summary>
		public TDrawingColor Color { get; }
	}
}
