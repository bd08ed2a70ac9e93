using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Diagonal lines of a cell.
/// </summary>
public enum TFlxDiagonalBorder
{
	/// <summary>
	/// No diagonal.
	/// </summary>
	None = 0,

	/// <summary>
	/// From top left to bottom right.
	/// </summary>
	DiagDown = 1,

	/// <summary>
	/// From bottom left to top right.
	/// </summary>
	DiagUp = 2,

	/// <summary>
	/// Both diagonals.
	/// </summary>
	Both = 3,
}
