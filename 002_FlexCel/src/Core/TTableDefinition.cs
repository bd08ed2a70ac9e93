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
	/// The column with a name, compared ignoring case as Excel does. A name that no column has throws a
	/// <see cref="FlexCelException"/> that names the column and the table. The workbook and sheet are where the
	/// table is; the columns of the definition are the ones searched.
	/// </summary>
	public TTableColumnDefinition ColumnFromName(string name, ExcelFile xls, int sheet)
	{
		foreach (TTableColumnDefinition c in FColumns)
		{
			if (String.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)) return c;
		}
		FlxMessages.ThrowException(FlxErr.ErrColumNotFound, name, Name);
		return null;
	}

	/// <summary>
	/// The column with an id. An id that no column has (a deleted column) gives a column with id -1 and no name, which
	/// the structured references that kept the id write as #REF!.
	/// </summary>
	public TTableColumnDefinition ColumnFromId(int id, ExcelFile xls, int sheet)
	{
		foreach (TTableColumnDefinition c in FColumns)
		{
			if (c.Id == id) return c;
		}
		return new TTableColumnDefinition(-1, null);
	}

	/// <summary>
	/// The sheet column of the column with an id: <see cref="Range"/>.Left plus its position in the table. -1 when no
	/// column has the id.
	/// </summary>
	public int ColumnInGridFromId(int id)
	{
		for (int i = 0; i < FColumns.Count; i++)
		{
			if (FColumns[i].Id == id) return Range.Left + i;
		}
		return -1;
	}

	/// <summary>
	/// Removes every column.
	/// </summary>
	public void ClearColumns()
	{
		FColumns.Clear();
	}
}
