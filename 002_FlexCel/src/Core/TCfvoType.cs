using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Kind of a threshold value of a conditional format.
/// </summary>
public enum TCfvoType
{
	/// <summary>
	/// A number.
	/// </summary>
	Num = 1,

	/// <summary>
	/// The lowest value of the range.
	/// </summary>
	Min = 2,

	/// <summary>
	/// The highest value of the range.
	/// </summary>
	Max = 3,

	/// <summary>
	/// A percent of the range.
	/// </summary>
	Percent = 4,

	/// <summary>
	/// A percentile of the range.
	/// </summary>
	Percentile = 5,

	/// <summary>
	/// The result of a formula.
	/// </summary>
	Formula = 7,

	/// <summary>
	/// Automatic minimum (data bars).
	/// </summary>
	AutoMin = 8,

	/// <summary>
	/// Automatic maximum (data bars).
	/// </summary>
	AutoMax = 9,
}
