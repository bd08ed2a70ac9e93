using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Vertical alignment of a cell. Values are the codes stored in the file.
/// </summary>
public enum TVFlxAlignment
{
	/// <summary>
	/// Top.
	/// </summary>
	top = 0,

	/// <summary>
	/// Center.
	/// </summary>
	center = 1,

	/// <summary>
	/// Bottom.
	/// </summary>
	bottom = 2,

	/// <summary>
	/// Justified.
	/// </summary>
	justify = 3,

	/// <summary>
	/// Distributed.
	/// </summary>
	distributed = 4,
}
