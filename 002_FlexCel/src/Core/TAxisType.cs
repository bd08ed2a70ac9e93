namespace FlexCel.Core
{
	/// <summary>
	/// Kinds of chart axis.
	/// </summary>
	public enum TAxisType
	{
		/// <summary>
		/// An axis of values.
		/// </summary>
		Value,

		/// <summary>
		/// An axis of categories.
		/// </summary>
		Category
	}
}
