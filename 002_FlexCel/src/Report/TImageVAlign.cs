namespace FlexCel.Report
{
	/// <summary>
	/// Vertical alignment of an image inside its row, as the image position tag sets it.
	/// </summary>
	internal enum TImageVAlign
	{
		/// <summary>
		/// No alignment given: the image stays where the template placed it.
		/// </summary>
		None,

		/// <summary>
		/// At the top of the row (<see cref="ReportTag.StrAlignTop"/>).
		/// </summary>
		Top,

		/// <summary>
		/// Centred in the row (<see cref="ReportTag.StrAlignCenter"/>).
		/// </summary>
		Center,

		/// <summary>
		/// At the bottom of the row (<see cref="ReportTag.StrAlignBottom"/>).
		/// </summary>
		Bottom
	}
}
