namespace FlexCel.Core
{
	/// <summary>
	/// Line through a text run.
	/// </summary>
	public enum TUIStrikeout
	{
		/// <summary>
		/// No line.
		/// </summary>
		None,

		/// <summary>
		/// One line through the middle of the text.
		/// </summary>
		Single
	}
}
