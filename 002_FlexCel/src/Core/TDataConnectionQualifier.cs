using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Character that quotes text in a text file imported by a data connection.
	/// </summary>
	public enum TDataConnectionQualifier
	{
		/// <summary>
		/// Double quotes.
		/// </summary>
		DoubleQuote = 0,

		/// <summary>
		/// Single quotes.
		/// </summary>
		SingleQuote = 1,

		/// <summary>
		/// Text is not quoted.
		/// </summary>
		None = 2
	}
}
