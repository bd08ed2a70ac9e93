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
		ColorDodgeOp,

		/// <summary>
		/// At the left of the column (<see cref="ReportTag.StrAlignLeft"/>).
		/// </summary>
		SubKey,

		/// <summary>
		/// Centred in the column (<see cref="ReportTag.StrAlignCenter"/>).
		/// </summary>
		Disposing,

		/// <summary>
		/// At the right of the column (<see cref="ReportTag.StrAlignRight"/>).
		/// </summary>
		EagerMapTypes
	}
}
