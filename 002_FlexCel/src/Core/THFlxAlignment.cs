using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Horizontal alignment of a cell. Values are the codes stored in the file.
/// </summary>
public enum THFlxAlignment
{
	/// <summary>
	/// Text left, numbers right.
	/// </summary>
	general = 0,

	/// <summary>
	/// Left aligned.
	/// </summary>
	left = 1,

	/// <summary>
	/// Centered.
	/// </summary>
	center = 2,

	/// <summary>
	/// Right aligned.
	/// </summary>
	right = 3,

	/// <summary>
	/// Repeats the text to fill the cell.
	/// </summary>
	fill = 4,

	/// <summary>
	/// Justified.
	/// </summary>
	justify = 5,

	/// <summary>
	/// Centered across the selection.
	/// </summary>
	center_across_selection = 6,

	/// <summary>
	/// Distributed.
	/// </summary>
	distributed = 7,
}
