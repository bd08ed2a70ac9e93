namespace FlexCel.Report
{
	/// <summary>
	/// What a row height or column width tag does with its rows or columns.
	/// </summary>
	internal enum TRowColSizeAction
	{
		/// <summary>
		/// Sets a size: a number, or an expression evaluated for each row or column.
		/// </summary>
		Size,

		/// <summary>
		/// Shows the row or column (<see cref="ReportTag.StrShow"/>).
		/// </summary>
		Show,

		/// <summary>
		/// Hides the row or column (<see cref="ReportTag.StrHide"/>).
		/// </summary>
		Hide,

		/// <summary>
		/// Autofits the row or column (<see cref="ReportTag.StrAutofit"/>), with an optional adjustment, fixed
		/// adjustment, minimum and maximum.
		/// </summary>
		Autofit
	}
}
