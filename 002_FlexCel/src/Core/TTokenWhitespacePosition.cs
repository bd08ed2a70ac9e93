namespace FlexCel.Core
{
	/// <summary>
	/// Where the characters of a <see cref="TTokenWhitespace"/> go in the formula text.
	/// </summary>
	public enum TTokenWhitespacePosition
	{
		/// <summary>Before the next token.</summary>
		BeforeToken,

		/// <summary>Before the opening parenthesis of the next parenthesized expression.</summary>
		BeforeOpenParenthesis,

		/// <summary>Before the closing parenthesis of the next parenthesized expression.</summary>
		BeforeClosingParenthesis
	}
}
