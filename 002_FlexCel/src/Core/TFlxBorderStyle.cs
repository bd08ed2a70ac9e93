using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Line style of a cell border. Values are the codes stored in the file.
/// </summary>
public enum TFlxBorderStyle
{
	/// <summary>
	/// No border.
	/// </summary>
	None = 0,

	/// <summary>
	/// Thin line.
	/// </summary>
	Thin = 1,

	/// <summary>
	/// Medium line.
	/// </summary>
	Medium = 2,

	/// <summary>
	/// Dashed line.
	/// </summary>
	Dashed = 3,

	/// <summary>
	/// Dotted line.
	/// </summary>
	Dotted = 4,

	/// <summary>
	/// Thick line.
	/// </summary>
	Thick = 5,

	/// <summary>
	/// Double line.
	/// </summary>
	Double = 6,

	/// <summary>
	/// Hair line.
	/// </summary>
	Hair = 7,

	/// <summary>
	/// Medium dashed line.
	/// </summary>
	Medium_dashed = 8,

	/// <summary>
	/// Dash dot line.
	/// </summary>
	Dash_dot = 9,

	/// <summary>
	/// Medium dash dot line.
	/// </summary>
	Medium_dash_dot = 10,

	/// <summary>
	/// Dash dot dot line.
	/// </summary>
	Dash_dot_dot = 11,

	/// <summary>
	/// Medium dash dot dot line.
	/// </summary>
	Medium_dash_dot_dot = 12,

	/// <summary>
	/// Slanted dash dot line.
	/// </summary>
	Slanted_dash_dot = 13,
}
