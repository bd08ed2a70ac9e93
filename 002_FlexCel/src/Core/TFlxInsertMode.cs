using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// How cells move when a range is inserted or deleted.
/// </summary>
public enum TFlxInsertMode
{
	/// <summary>
	/// Rows are not moved, only the range is cleared (vertical).
	/// </summary>
	NoneDown = 0,

	/// <summary>
	/// Whole rows move down (or up when deleting).
	/// </summary>
	ShiftRowDown = 1,

	/// <summary>
	/// Only the cells of the range move down (or up).
	/// </summary>
	ShiftRangeDown = 2,

	/// <summary>
	/// Columns are not moved, only the range is cleared (horizontal).
	/// </summary>
	NoneRight = 3,

	/// <summary>
	/// Whole columns move right (or left when deleting).
	/// </summary>
	ShiftColRight = 4,

	/// <summary>
	/// Only the cells of the range move right (or left).
	/// </summary>
	ShiftRangeRight = 5,
}
