using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Kind of value a cell holds.
/// </summary>
public enum TCellType
{
	/// <summary>
	/// The kind is not known.
	/// </summary>
	Unknown = 0,

	/// <summary>
	/// The cell is empty.
	/// </summary>
	Empty = 1,

	/// <summary>
	/// A number.
	/// </summary>
	Number = 2,

	/// <summary>
	/// A date or time.
	/// </summary>
	DateTime = 3,

	/// <summary>
	/// A string or rich string.
	/// </summary>
	String = 4,

	/// <summary>
	/// A formula.
	/// </summary>
	Formula = 5,

	/// <summary>
	/// An error value.
	/// </summary>
	Error = 6,

	/// <summary>
	/// A boolean.
	/// </summary>
	Bool = 7,

	#region Other names
	/// <summary>
	/// Same as Empty.
	/// </summary>
	Blank = Empty,

	/// <summary>
	/// Same as Number.
	/// </summary>
	Double = Number,

	/// <summary>
	/// Same as Number.
	/// </summary>
	Numeric = Number,

	/// <summary>
	/// Same as Number.
	/// </summary>
	Value = Number,

	/// <summary>
	/// Same as DateTime.
	/// </summary>
	Date = DateTime,
	#endregion
}
