namespace FlexCel.Core
{
	/// <summary>
	/// Length of the arrow at the end of a line, in proportion to the line width. The values are those
	/// Excel stores.
	/// </summary>
	public enum TArrowLen
	{
		/// <summary>
		/// Short arrow.
		/// </summary>
		Small = 0,

		/// <summary>
		/// Medium arrow.
		/// </summary>
		Medium = 1,

		/// <summary>
		/// Long arrow.
		/// </summary>
		Large = 2
	}
}
