namespace FlexCel.Core
{
	/// <summary>
	/// Position of an image or a tile inside a rectangle.
	/// </summary>
	public enum TDrawingRectAlign
	{
		/// <summary>
		/// Top left corner.
		/// </summary>
		TopLeft = 0,

		/// <summary>
		/// Top, centered horizontally.
		/// </summary>
		Top = 1,

		/// <summary>
		/// Top right corner.
		/// </summary>
		TopRight = 2,

		/// <summary>
		/// Left, centered vertically.
		/// </summary>
		Left = 3,

		/// <summary>
		/// Center.
		/// </summary>
		Center = 4,

		/// <summary>
		/// Right, centered vertically.
		/// </summary>
		Right = 5,

		/// <summary>
		/// Bottom left corner.
		/// </summary>
		BottomLeft = 6,

		/// <summary>
		/// Bottom, centered horizontally.
		/// </summary>
		Bottom = 7,

		/// <summary>
		/// Bottom right corner.
		/// </summary>
		BottomRight = 8
	}
}
