namespace FlexCel.Core
{
	/// <summary>
	/// Strike through of the text of a drawing.
	/// </summary>
	public enum TDrawingTextStrike
	{
		/// <summary>
		/// No strike through.
		/// </summary>
		NoStrike = 0,

		/// <summary>
		/// One line through the text.
		/// </summary>
		SingleStrike = 1,

		/// <summary>
		/// Two lines through the text.
		/// </summary>
		DoubleStrike = 2
	}
}
