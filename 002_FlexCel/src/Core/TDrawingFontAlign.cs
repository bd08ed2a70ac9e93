namespace FlexCel.Core
{
	/// <summary>
	/// Vertical alignment of the characters of a line of text in a drawing.
	/// </summary>
	public enum TDrawingFontAlign
	{
		/// <summary>
		/// Chosen from the text.
		/// </summary>
		Automatic = 0,

		/// <summary>
		/// Aligned to the top of the line.
		/// </summary>
		Top = 1,

		/// <summary>
		/// Centered in the line.
		/// </summary>
		Center = 2,

		/// <summary>
		/// Aligned to the base line.
		/// </summary>
		BaseLine = 3,

		/// <summary>
		/// Aligned to the bottom of the line.
		/// </summary>
		Bottom = 4
	}
}
