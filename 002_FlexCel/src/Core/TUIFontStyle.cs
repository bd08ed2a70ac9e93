namespace FlexCel.Core
{
	/// <summary>
	/// Style of a font. The values are those of System.Drawing.FontStyle.
	/// </summary>
	[System.Flags]
	public enum TUIFontStyle
	{
		/// <summary>
		/// Normal text.
		/// </summary>
		Regular = 0,

		/// <summary>
		/// Bold text.
		/// </summary>
		Bold = 1,

		/// <summary>
		/// Italic text.
		/// </summary>
		Italic = 2,

		/// <summary>
		/// Underlined text.
		/// </summary>
		Underline = 4,

		/// <summary>
		/// Text with a line through the middle.
		/// </summary>
		Strikeout = 8
	}
}
