namespace FlexCel.Core
{
	/// <summary>
	/// Capitalization of the text of a drawing.
	/// </summary>
	public enum TDrawingTextCapitalization
	{
		/// <summary>
		/// The text is shown as written.
		/// </summary>
		None = 0,

		/// <summary>
		/// Lowercase letters are shown as small capitals.
		/// </summary>
		Small = 1,

		/// <summary>
		/// All letters are shown as capitals.
		/// </summary>
		All = 2
	}
}
