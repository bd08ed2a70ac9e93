using System;
using System.Collections.Generic;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Definition of a table of a sheet: its name, range, style, header and totals rows, and its columns.
/// </summary>
public class TTableDefinition
{
	private readonly List<TTableColumnDefinition> FColumns = new List<TTableColumnDefinition>();

	/// <summary>
	/// Name of the table.
	/// </summary>
	public string Name { get; set; }

	/// <summary>
	/// Range of the table, header and totals rows included, 1-based.
	/// </summary>
	public TXlsCellRange Range { get; set; }

	/// <summary>
	/// Comment of the table.
	/// </summary>
	public string Comment { get; set; }

	/// <summary>
	/// Style of the table, or null for none.
	/// </summary>
	public TTableStyle Style { get; set; }

	/// <summary>
	/// The first row of the range is a header row.
	/// </summary>
	public bool HasHeaderRow { get; set; } = true;

	/// <summary>
	/// The last row of the range is a totals row.
	/// </summary>
	public bool HasTotalsRow { get; set; }

	/// <summary>
	/// The header row has filter buttons.
	/// </summary>
	public bool HasAutofilter { get; set; }

	/// <summary>
	/// Adds a column after the existing ones.
	/// </summary>
	public void AddColumn(TTableColumnDefinition column)
	{
		FColumns.Add(column);
	}

	/// <summary>
	/// Number of columns defined.
	/// </summary>
	public int ColumnCount => FColumns.Count;

	/// <summary>
	/// The column at a position, 0-based from the left of the table.
	/// </summary>
	public TTableColumnDefinition ColumnFromPos(int pos)
	{
		return FColumns[pos];
	}

	/// <summary>
	/// Removes every column.
	/// </summary>
	public void ClearColumns()
	{
		FColumns.Clear();
	}
}
