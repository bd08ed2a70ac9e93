namespace FlexCel.Core
{
	/// <summary>
	/// Character held by a <see cref="TTokenWhitespace"/>.
	/// </summary>
	public enum TTokenWhitespaceCharacter
	{
		/// <summary>Spaces.</summary>
		Space,

		/// <summary>Line feeds.</summary>
		LineFeed
	}
}
