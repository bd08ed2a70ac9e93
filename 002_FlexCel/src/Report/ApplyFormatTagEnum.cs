namespace FlexCel.Report
{
	/// <summary>
	/// Parts of a cell format that can be applied by a format tag.
	/// </summary>
	public enum ApplyFormatTagEnum
	{
		/// <summary>
		/// The whole format.
		/// </summary>
		All = 0,

		/// <summary>
		/// All borders.
		/// </summary>
		Border = 1,

		/// <summary>
		/// Left border.
		/// </summary>
		BorderLeft = 2,

		/// <summary>
		/// Right border.
		/// </summary>
		BorderRight = 3,

		/// <summary>
		/// Top border.
		/// </summary>
		BorderTop = 4,

		/// <summary>
		/// Bottom border.
		/// </summary>
		BorderBottom = 5,

		/// <summary>
		/// Exterior borders.
		/// </summary>
		BorderExterior = 6,

		/// <summary>
		/// The whole font.
		/// </summary>
		Font = 7,

		/// <summary>
		/// Font family.
		/// </summary>
		FontFamily = 8,

		/// <summary>
		/// Font size.
		/// </summary>
		FontSize = 9,

		/// <summary>
		/// Font color.
		/// </summary>
		FontColor = 10,

		/// <summary>
		/// Font style.
		/// </summary>
		FontStyle = 11,

		/// <summary>
		/// Font underline.
		/// </summary>
		FontUnderline = 12,

		/// <summary>
		/// Numeric format.
		/// </summary>
		NumericFormat = 13,

		/// <summary>
		/// The whole background.
		/// </summary>
		Background = 14,

		/// <summary>
		/// Background pattern.
		/// </summary>
		BackgroundPattern = 15,

		/// <summary>
		/// Background color.
		/// </summary>
		BackgroundColor = 16,

		/// <summary>
		/// Text alignment.
		/// </summary>
		TextAlign = 17,

		/// <summary>
		/// Horizontal text alignment.
		/// </summary>
		TextAlignHoriz = 18,

		/// <summary>
		/// Vertical text alignment.
		/// </summary>
		TextAlignVert = 19,

		/// <summary>
		/// Locked property.
		/// </summary>
		Locked = 20,

		/// <summary>
		/// Hidden property.
		/// </summary>
		Hidden = 21,

		/// <summary>
		/// Text wrapping.
		/// </summary>
		TextWrap = 22,

		/// <summary>
		/// Shrink to fit.
		/// </summary>
		ShrinkToFit = 23,

		/// <summary>
		/// Text rotation.
		/// </summary>
		Rotation = 24,

		/// <summary>
		/// Text indent.
		/// </summary>
		TextIndent = 25,
	}
}
