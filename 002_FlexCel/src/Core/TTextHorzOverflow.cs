namespace FlexCel.Core
{
	/// <summary>
	/// What happens to text that does not fit horizontally in its shape.
	/// </summary>
	public enum TTextHorzOverflow
	{
		/// <summary>
		/// The text goes past the shape.
		/// </summary>
		Overflow = 0,

		/// <summary>
		/// The text is cut at the shape.
		/// </summary>
		Clip = 1
	}
}
