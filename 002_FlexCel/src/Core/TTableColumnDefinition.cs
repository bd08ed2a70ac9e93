using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Definition of one column of a table.
/// </summary>
public class TTableColumnDefinition
{
	/// <summary>
	/// Creates a column with an id and a name, and no formulas or styles.
	/// </summary>
	public TTableColumnDefinition(int aId, string aName)
		: this(aId, aName, null, null, String.Empty, String.Empty, String.Empty, TTotalsRowFunction.None, String.Empty)
	{
	}

	/// <summary>
	/// Creates a column with all its parts.
	/// </summary>
	public TTableColumnDefinition(int aId, string aName, TTableFormula? aCalculatedColumnFormula, TTableFormula? aTotalsRowFormula,
		string aDataCellStyle, string aHeaderRowCellStyle, string aTotalsRowCellStyle, TTotalsRowFunction aTotalsRowFunction, string aTotalsRowLabel)
	{
		Id = aId;
		Name = aName;
		CalculatedColumnFormula = aCalculatedColumnFormula;
		TotalsRowFormula = aTotalsRowFormula;
		DataCellStyle = aDataCellStyle;
		HeaderRowCellStyle = aHeaderRowCellStyle;
		TotalsRowCellStyle = aTotalsRowCellStyle;
		TotalsRowFunction = aTotalsRowFunction;
		TotalsRowLabel = aTotalsRowLabel;
	}

	/// <summary>
	/// Id of the column in the table. -1 lets the table choose it.
	/// </summary>
	public int Id { get; set; }

	/// <summary>
	/// Name of the column, as shown in the header row.
	/// </summary>
	public string Name { get; set; }

	/// <summary>
	/// Formula that fills every cell of the column, or null when the column holds values.
	/// </summary>
	public TTableFormula? CalculatedColumnFormula { get; set; }

	/// <summary>
	/// Formula of the totals row when <see cref="TotalsRowFunction"/> is Custom, else null.
	/// </summary>
	public TTableFormula? TotalsRowFormula { get; set; }

	/// <summary>
	/// Name of the cell style of the data cells.
	/// </summary>
	public string DataCellStyle { get; set; }

	/// <summary>
	/// Name of the cell style of the header cell.
	/// </summary>
	public string HeaderRowCellStyle { get; set; }

	/// <summary>
	/// Name of the cell style of the totals cell.
	/// </summary>
	public string TotalsRowCellStyle { get; set; }

	/// <summary>
	/// Function of the totals row.
	/// </summary>
	public TTotalsRowFunction TotalsRowFunction { get; set; }

	/// <summary>
	/// Text of the totals row when it has no function.
	/// </summary>
	public string TotalsRowLabel { get; set; }
}
