namespace FlexCel.Core
{
	/// <summary>
	/// What happens to text that does not fit vertically in its shape.
	/// </summary>
	public enum TTextVertOverflow
	{
		/// <summary>
		/// The text goes past the shape.
		/// </summary>
		Overflow = 0,

		/// <summary>
		/// The text is cut, and an ellipsis shows that there is more.
		/// </summary>
		Ellipsis = 1,

		/// <summary>
		/// The text is cut at the shape.
		/// </summary>
		Clip = 2
	}
}
