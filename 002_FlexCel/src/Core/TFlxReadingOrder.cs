using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Reading order of the text in a cell.
/// </summary>
public enum TFlxReadingOrder
{
	/// <summary>
	/// Depends on the text.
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
