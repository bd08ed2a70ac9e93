using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Time period of a date conditional format. Values are the codes stored in the file.
/// </summary>
public enum TTimePeriod
{
	/// <summary>
	/// Today.
	/// </summary>
	Today = 0,

	/// <summary>
	/// Yesterday.
	/// </summary>
	Yesterday = 1,

	/// <summary>
	/// The last 7 days.
	/// </summary>
	Last7Days = 2,

	/// <summary>
	/// This week.
	/// </summary>
	ThisWeek = 3,

	/// <summary>
	/// Last week.
	/// </summary>
	LastWeek = 4,

	/// <summary>
	/// Last month.
	/// </summary>
	LastMonth = 5,

	/// <summary>
	/// Tomorrow.
	/// </summary>
	Tomorrow = 6,

	/// <summary>
	/// Next week.
	/// </summary>
	NextWeek = 7,

	/// <summary>
	/// Next month.
	/// </summary>
	NextMonth = 8,

	/// <summary>
	/// This month.
	/// </summary>
	ThisMonth = 9,

	/// <summary>
	/// A period that is not one of the above, as read from a file that names an unknown one.
	/// </summary>
	Undefined = -1,
}
