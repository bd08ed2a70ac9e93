namespace FlexCel.Report
{
	/// <summary>
	/// Horizontal alignment of an image inside its column, as the image position tag sets it.
	/// (Not to be confused with the generic LINQ table state <see cref="SetChannel{T}"/>.)
	/// </summary>
	internal enum TImageHAlign
	{
		/// <summary>
		/// No alignment given: the image stays where the template placed it.
		/// </summary>
		None,

		/// <summary>
		/// At the left of the column (<see cref="ReportTag.StrAlignLeft"/>).
		/// </summary>
		Left,

		/// <summary>
		/// Centred in the column (<see cref="ReportTag.StrAlignCenter"/>).
		/// </summary>
		Center,

		/// <summary>
		/// At the right of the column (<see cref="ReportTag.StrAlignRight"/>).
		/// </summary>
		Right
	}
}
