namespace FlexCel.Core
{
	/// <summary>
	/// What the formula parser (TFormulaParser) does with a formula it can't read: raise the error, or write a #REF!
	/// error token in its place and go on.
	/// </summary>
	internal enum TParseErrorMode
	{
		/// <summary>
		/// Raise the error unless the workbook is in recovery mode (a formula read from a file, with a workbook given).
		/// </summary>
		RaiseUnlessRecovering,

		/// <summary>
		/// Always raise the error.
		/// </summary>
		AlwaysRaise,

		/// <summary>
		/// Never raise it: the formula becomes #REF!.
		/// </summary>
		NeverRaise
	}
}
