namespace FlexCel.Core
{
	/// <summary>
	/// Underline of a text run.
	/// </summary>
	public enum TUIUnderline
	{
		/// <summary>
		/// No underline.
		/// </summary>
		None,

		/// <summary>
		/// One line under the text.
		/// </summary>
		Single,

		/// <summary>
		/// Two lines under the text.
		/// </summary>
		Double
	}
}
