namespace FlexCel.Core
{
	/// <summary>
	/// One color of a gradient and the place where it goes, between 0 (start) and 1 (end).
	/// </summary>
	public struct TUIGradientStop
	{
		/// <summary>
		/// Place of the color, between 0 and 1.
		/// </summary>
		public double Position;

		/// <summary>
		/// Color at this place.
		/// </summary>
		public TUIColor Color;

		/// <summary>
		/// Creates a stop.
		/// </summary>
		public TUIGradientStop(double aPosition, TUIColor aColor)
		{
			Position = aPosition;
			Color = aColor;
		}
	}
}
