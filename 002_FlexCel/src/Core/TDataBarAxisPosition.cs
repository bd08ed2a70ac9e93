using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Position of the axis of a data bar.
/// </summary>
public enum TDataBarAxisPosition
{
	/// <summary>
	/// Axis placed by the values.
	/// </summary>
	Automatic = 0,

	/// <summary>
	/// Axis at the middle of the cell.
	/// </summary>
	Middle = 1,

	/// <summary>
	/// No axis.
	/// </summary>
	None = 2,
}
