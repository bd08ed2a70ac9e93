using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Kind of rule of a conditional format.
/// </summary>
public enum TConditionalFormatKind
{
	/// <summary>
	/// True when a formula is true.
	/// </summary>
	Expression = 0,

	/// <summary>
	/// Compares the cell value with one or two values.
	/// </summary>
	CellIs = 1,

	/// <summary>
	/// A color scale.
	/// </summary>
	ColorScale = 2,

	/// <summary>
	/// A data bar.
	/// </summary>
	DataBar = 3,

	/// <summary>
	/// An icon set.
	/// </summary>
	IconSet = 4,

	/// <summary>
	/// The top or bottom values.
	/// </summary>
	TopN = 5,

	/// <summary>
	/// Values that appear once.
	/// </summary>
	UniqueValues = 6,

	/// <summary>
	/// Values that appear more than once.
	/// </summary>
	DuplicateValues = 7,

	/// <summary>
	/// The cell contains a text.
	/// </summary>
	ContainsText = 8,

	/// <summary>
	/// The cell does not contain a text.
	/// </summary>
	NotContainsText = 9,

	/// <summary>
	/// The cell begins with a text.
	/// </summary>
	BeginsWith = 10,

	/// <summary>
	/// The cell ends with a text.
	/// </summary>
	EndsWith = 11,

	/// <summary>
	/// The cell is blank.
	/// </summary>
	ContainsBlanks = 12,

	/// <summary>
	/// The cell is not blank.
	/// </summary>
	NotContainsBlanks = 13,

	/// <summary>
	/// The cell holds an error.
	/// </summary>
	ContainsErrors = 14,

	/// <summary>
	/// The cell holds no error.
	/// </summary>
	NotContainsErrors = 15,

	/// <summary>
	/// The date is in a time period.
	/// </summary>
	TimePeriod = 16,

	/// <summary>
	/// Values above or below the average.
	/// </summary>
	AboveAverage = 17,

	/// <summary>
	/// A rule whose type is missing or none of the above: the xlsx reader gives it for such a rule.
	/// </summary>
	Automatic = 18,
}
