using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Names of parameters that error messages mention.
/// </summary>
public enum FlxParam
{
	/// <summary>
	/// Parameter "IgnoreCase".
	/// </summary>
	IgnoreCase,

	/// <summary>
	/// Parameter "SeriesIndex".
	/// </summary>
	SeriesIndex,

	/// <summary>
	/// Parameter "ObjectIndex".
	/// </summary>
	ObjectIndex,

	/// <summary>
	/// Parameter "ImageIndex".
	/// </summary>
	ImageIndex,

	/// <summary>
	/// Parameter "SheetCount".
	/// </summary>
	SheetCount,

	/// <summary>
	/// Parameter "Window".
	/// </summary>
	Window,

	/// <summary>
	/// Parameter "SheetFrom".
	/// </summary>
	SheetFrom,

	/// <summary>
	/// Parameter "SheetDest".
	/// </summary>
	SheetDest,

	/// <summary>
	/// Parameter "ActiveSheet".
	/// </summary>
	ActiveSheet,

	/// <summary>
	/// Parameter "SubchartPos".
	/// </summary>
	SubchartPos,

	/// <summary>
	/// Parameter "PercentOfUsedSheet".
	/// </summary>
	PercentOfUsedSheet,

	/// <summary>
	/// Parameter "Level".
	/// </summary>
	Level,

	/// <summary>
	/// Parameter "AxisIndex".
	/// </summary>
	AxisIndex,

	/// <summary>
	/// Parameter "SheetIndex".
	/// </summary>
	SheetIndex,

	/// <summary>
	/// Parameter "PageScale".
	/// </summary>
	PageScale,

	/// <summary>
	/// Parameter "FirstSheetVisible".
	/// </summary>
	FirstSheetVisible,
}
