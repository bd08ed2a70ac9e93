using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// The style of a table: the name of its table style and which parts of the table the style highlights.
/// </summary>
public class TTableStyle
{
	/// <summary>
	/// Creates a table style.
	/// </summary>
	/// <param name="aName">Name of the table style, as "TableStyleMedium9".</param>
	/// <param name="aShowColumnStripes">Alternate columns have a different format.</param>
	/// <param name="aShowFirstColumn">The first column has a different format.</param>
	/// <param name="aShowLastColumn">The last column has a different format.</param>
	/// <param name="aShowRowStripes">Alternate rows have a different format.</param>
	public TTableStyle(string aName, bool aShowColumnStripes, bool aShowFirstColumn, bool aShowLastColumn, bool aShowRowStripes)
	{
		Name = aName;
		ShowColumnStripes = aShowColumnStripes;
		ShowFirstColumn = aShowFirstColumn;
		ShowLastColumn = aShowLastColumn;
		ShowRowStripes = aShowRowStripes;
	}

	/// <summary>
	/// Name of the table style.
	/// </summary>
	public string Name { get; set; }

	/// <summary>
	/// Alternate columns have a different format.
	/// </summary>
	public bool ShowColumnStripes { get; set; }

	/// <summary>
	/// The first column has a different format.
	/// </summary>
	public bool ShowFirstColumn { get; set; }

	/// <summary>
	/// The last column has a different format.
	/// </summary>
	public bool ShowLastColumn { get; set; }

	/// <summary>
	/// Alternate rows have a different format.
	/// </summary>
	public bool ShowRowStripes { get; set; }
}
