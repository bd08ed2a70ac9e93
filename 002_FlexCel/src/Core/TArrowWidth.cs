namespace FlexCel.Core
{
	/// <summary>
	/// Width of the arrow at the end of a line, in proportion to the line width. The values are those
	/// Excel stores.
	/// </summary>
	public enum TArrowWidth
	{
		/// <summary>
		/// Narrow arrow.
		/// </summary>
		Small = 0,

		/// <summary>
		/// Medium arrow.
		/// </summary>
		Medium = 1,

		/// <summary>
		/// Wide arrow.
		/// </summary>
		Large = 2
	}
}
