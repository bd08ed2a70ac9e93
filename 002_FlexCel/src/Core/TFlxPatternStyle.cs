using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Fill pattern of a cell. Each value is the code stored in the xls file plus one.
/// </summary>
public enum TFlxPatternStyle
{
	/// <summary>
	/// Pattern chosen by Excel.
	/// </summary>
	Automatic = 0,

	/// <summary>
	/// No fill.
	/// </summary>
	None = 1,

	/// <summary>
	/// Solid fill.
	/// </summary>
	Solid = 2,

	/// <summary>
	/// 50% gray.
	/// </summary>
	Gray50 = 3,

	/// <summary>
	/// 75% gray.
	/// </summary>
	Gray75 = 4,

	/// <summary>
	/// 25% gray.
	/// </summary>
	Gray25 = 5,

	/// <summary>
	/// Horizontal stripes.
	/// </summary>
	Horizontal = 6,

	/// <summary>
	/// Vertical stripes.
	/// </summary>
	Vertical = 7,

	/// <summary>
	/// Reverse diagonal stripes.
	/// </summary>
	Down = 8,

	/// <summary>
	/// Diagonal stripes.
	/// </summary>
	Up = 9,

	/// <summary>
	/// Diagonal crosshatch.
	/// </summary>
	Checker = 10,

	/// <summary>
	/// Thick diagonal crosshatch.
	/// </summary>
	SemiGray75 = 11,

	/// <summary>
	/// Thin horizontal stripes.
	/// </summary>
	LightHorizontal = 12,

	/// <summary>
	/// Thin vertical stripes.
	/// </summary>
	LightVertical = 13,

	/// <summary>
	/// Thin reverse diagonal stripes.
	/// </summary>
	LightDown = 14,

	/// <summary>
	/// Thin diagonal stripes.
	/// </summary>
	LightUp = 15,

	/// <summary>
	/// Thin horizontal crosshatch.
	/// </summary>
	Grid = 16,

	/// <summary>
	/// Thin diagonal crosshatch.
	/// </summary>
	CrissCross = 17,

	/// <summary>
	/// 12.5% gray.
	/// </summary>
	Gray16 = 18,

	/// <summary>
	/// 6.25% gray.
	/// </summary>
	Gray8 = 19,

	/// <summary>
	/// Gradient fill.
	/// </summary>
	Gradient = 20,

	/// <summary>
	/// Same as Automatic.
	/// </summary>
	Null = Automatic,
}
