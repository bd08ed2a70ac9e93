namespace FlexCel.Report
{
	/// <summary>
	/// Whether a value that a tag writes into a cell is read as HTML (set by the html tag of the expression).
	/// </summary>
	internal enum THtmlMode
	{
		/// <summary>
		/// The expression holds no html tag: the value is read as HTML when the report's HtmlMode is on.
		/// </summary>
		Default,

		/// <summary>
		/// The html tag asks for HTML: the value is read as HTML whatever the report's HtmlMode.
		/// </summary>
		Html,

		/// <summary>
		/// The html tag asks for plain text: the value is never read as HTML.
		/// </summary>
		Text
	}
}
