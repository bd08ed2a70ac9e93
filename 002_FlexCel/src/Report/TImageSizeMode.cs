namespace FlexCel.Report
{
	/// <summary>
	/// How the image fit tag resizes the row (or the column) of an image to the image's size.
	/// </summary>
	internal enum TImageSizeMode
	{
		/// <summary>
		/// No fit given: the row (column) keeps its size.
		/// </summary>
		None,

		/// <summary>
		/// The row (column) takes the image's size (<see cref="ReportTag.StrInRow"/>, <see cref="ReportTag.StrInCol"/>).
		/// </summary>
		Fit,

		/// <summary>
		/// The row (column) grows to the image's size but never shrinks (<see cref="ReportTag.StrDontShrink"/>).
		/// </summary>
		DontShrink,

		/// <summary>
		/// The row (column) shrinks to the image's size but never grows (<see cref="ReportTag.StrDontGrow"/>).
		/// </summary>
		DontGrow
	}
}
