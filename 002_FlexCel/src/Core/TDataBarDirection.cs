using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Direction of a data bar.
/// </summary>
public enum TDataBarDirection
{
	/// <summary>
	/// Depends on the sheet.
	/// </summary>
	Context = 0,

	/// <summary>
	/// Left to right.
	/// </summary>
	LeftToRight = 1,

	/// <summary>
	/// Right to left.
	/// </summary>
	RightToLeft = 2,
}
