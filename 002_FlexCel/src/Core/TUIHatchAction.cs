namespace FlexCel.Core
{
	/// <summary>
	/// Kind of shape in a hatch pattern tile.
	/// </summary>
	public enum TUIHatchAction
	{
		/// <summary>
		/// A filled rectangle given by x, y, width and height.
		/// </summary>
		Rectangle,

		/// <summary>
		/// A line of a given width from (x1, y1) to (x2, y2).
		/// </summary>
		Line
	}
}
