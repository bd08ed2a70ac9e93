namespace FlexCel.Report;

/// <summary>
/// Type of aggregation to apply over a range of values.
/// </summary>
public enum TAggregateType
{
	/// <summary>
	/// The sum of all the values.
	/// </summary>
	Sum = 0x00,

	/// <summary>
	/// The average of all the values.
	/// </summary>
	Average = 0x01,

	/// <summary>
	/// The maximum of all the values.
	/// </summary>
	Max = 0x02,

	/// <summary>
	/// The minimum of all the values.
	/// </summary>
	Min = 0x03,

	/// <summary>
	/// The count of all the values.
	/// </summary>
	Count = 0x04,
}
