namespace FlexCel.Report
{
	/// <summary>
	/// Which rows of a generated sheet are autofitted.
	/// </summary>
	internal enum TAutofitType
	{
		/// <summary>
		/// No autofit (the default).
		/// </summary>
		None,

		/// <summary>
		/// Every row of the sheet is autofitted (the global autofit of the config sheet is on).
		/// </summary>
		Sheet,

		/// <summary>
		/// Only the rows and columns that an autofit tag marks.
		/// </summary>
		OnlyMarked
	}
}
