namespace FlexCel.Core
{
	/// <summary>
	/// Character that encloses text values in a text import.
	/// </summary>
	public enum TDataConnectionQualifier
	{
		/// <summary>
		/// Double quotes. This is the default.
		/// </summary>
		DoubleQuote = 0,

		/// <summary>
		/// Single quotes.
		/// </summary>
		SingleQuote = 1,

		/// <summary>
		/// No qualifier.
		/// </summary>
		None = 2
	}
}
