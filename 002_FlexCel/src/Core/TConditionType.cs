using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Comparison of a "cell is" conditional format. Values are the codes stored in the file.
/// </summary>
public enum TConditionType
{
	/// <summary>
	/// No comparison.
	/// </summary>
	NoComparison = 0,

	/// <summary>
	/// Between two values.
	/// </summary>
	Between = 1,

	/// <summary>
	/// Not between two values.
	/// </summary>
	NotBetween = 2,

	/// <summary>
	/// Equal.
	/// </summary>
	Equal = 3,

	/// <summary>
	/// Not equal.
	/// </summary>
	NotEqual = 4,

	/// <summary>
	/// Greater than.
	/// </summary>
	GreaterThan = 5,

	/// <summary>
	/// Less than.
	/// </summary>
	LessThan = 6,

	/// <summary>
	/// Greater or equal.
	/// </summary>
	GreaterOrEqual = 7,

	/// <summary>
	/// Less or equal.
	/// </summary>
	LessOrEqual = 8,
}
