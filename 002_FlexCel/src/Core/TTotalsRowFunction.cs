using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Function of the totals row of a table column.
/// </summary>
public enum TTotalsRowFunction
{
	/// <summary>
	/// No function.
	/// </summary>
	None = 0,

	/// <summary>
	/// Average.
	/// </summary>
	Average = 1,

	/// <summary>
	/// Count of non empty cells.
	/// </summary>
	Count = 2,

	/// <summary>
	/// Count of numbers.
	/// </summary>
	CountNums = 3,

	/// <summary>
	/// Maximum.
	/// </summary>
	Max = 4,

	/// <summary>
	/// Minimum.
	/// </summary>
	Min = 5,

	/// <summary>
	/// Sum.
	/// </summary>
	Sum = 6,

	/// <summary>
	/// Standard deviation.
	/// </summary>
	StdDev = 7,

	/// <summary>
	/// Variance.
	/// </summary>
	Variance = 8,

	/// <summary>
	/// A custom formula.
	/// </summary>
	Custom = 9,
}
