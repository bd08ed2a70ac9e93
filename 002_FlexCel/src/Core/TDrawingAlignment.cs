namespace FlexCel.Core
{
	/// <summary>
	/// Horizontal alignment of the lines of a paragraph in a drawing.
	/// </summary>
	public enum TDrawingAlignment
	{
		/// <summary>
		/// Aligned to the left.
		/// </summary>
		Left = 0,

		/// <summary>
		/// Centered.
		/// </summary>
		Center = 1,

		/// <summary>
		/// Aligned to the right.
		/// </summary>
		Right = 2,

		/// <summary>
		/// Justified: the words are spread so the lines fill the width, except the last one.
		/// </summary>
		Justified = 3,

		/// <summary>
		/// Justified with the smallest spacing (Kashida justification).
		/// </summary>
		JustLow = 4,

		/// <summary>
		/// Distributed: the characters are spread so every line fills the width.
		/// </summary>
		Distributed = 5,

		/// <summary>
		/// Distributed for Thai text.
		/// </summary>
		ThaiDistributed = 6
	}
}
