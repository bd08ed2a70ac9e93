namespace FlexCel.Core
{
	/// <summary>
	/// Kinds of chart axis, numbered as the type of an xls AXIS record.
	/// </summary>
	public enum TAxisType
	{
		/// <summary>
		/// An axis of categories.
		/// </summary>
		Category,

		/// <summary>
		/// An axis of values.
		/// </summary>
		Value
	}
}
