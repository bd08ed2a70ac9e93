using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// A list of fonts, such as the fonts of a workbook, that formatting runs point to by index.
/// </summary>
public interface IFlexCelFontList
{
	/// <summary>
	/// Number of fonts in the list.
	/// </summary>
	int FontCount { get; }

	/// <summary>
	/// Returns the font at an index.
	/// </summary>
	TFlxFont GetFont(int fontIndex);

	/// <summary>
	/// Returns the index of the font in the list, adding it when it is not there.
	/// </summary>
	int AddFont(TFlxFont font);
}
