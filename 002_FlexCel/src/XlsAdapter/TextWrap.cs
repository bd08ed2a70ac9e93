namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// How text wraps in a shape, as the shape option WrapText keeps it.
	/// </summary>
	internal enum TextWrap
	{
		/// <summary>Text wraps at the edges of the box.</summary>
		Square = 0,

		/// <summary>Text wraps around the outline of the shape.</summary>
		ByPoints = 1,

		/// <summary>Text doesn't wrap.</summary>
		None = 2,

		/// <summary>Text wraps above and below the shape only.</summary>
		TopBottom = 3,

		/// <summary>Text wraps through the shape.</summary>
		Through = 4
	}
}
