namespace FlexCel.Report
{
	/// <summary>
	///  Indicates the type of a value. See TXlsVar.
	/// </summary>
	public enum TValueType
	{
		/// <summary>
		/// A constant value.
		/// </summary>
		Const,
		
		/// <summary>
		/// A value that can change over time like a column in a dataset.
		/// </summary>
		DataSet,

		/// <summary>
		/// A value that represents the parent entry in the database, or a custom (non database) property that has been given a value with a Value Tag.
		/// </summary>
		Property,

		/// <summary>
		/// All variables of a detail record will be returned. The command will cause the range to grow in the direction indicated.
		/// </summary>
		FullDataSet,

		/// <summary>
		/// All variables of a detail record will be returned. Additionally, the command will be replaced by a caption used to indicate the description of the datasets.
		/// </summary>
		FullDataSetCaptions,

		/// <summary>
		/// The command is an IF statement. Normally this value is not used by the callers, since it indicates processing should not take place.
		/// </summary>
		IF,

		/// <summary>
		/// The command is an IFS statement. Normally this value is not used by the callers, since it indicates processing should not take place.
		/// </summary>
		IFS,

		/// <summary>
		/// The command is a SWITCH statement. Normally this value is not used by the callers, since it indicates processing should not take place.
		/// </summary>
		SWITCH,

		/// <summary>
		/// A template will be included in the workbook.
		/// </summary>
		Include,

		/// <summary>
		/// The command is an EQUAL expression.
		/// </summary>
		Equal,

		/// <summary>
		/// Deletes a sheet.
		/// </summary>
		DeleteSheet,

		/// <summary>
		/// Hides or shows a sheet.
		/// </summary>
		SheetVisible,

		/// <summary>
		/// Mail merge configuration for the sheet where the tag is stored.
		/// </summary>
		ConfigSheet,

		/// <summary>
		/// Deletes and shifts a range of cells.
		/// </summary>
		DeleteRange,

		/// <summary>
		/// Deletes and shifts a row.
		/// </summary>
		DeleteRow,

		/// <summary>
		/// Deletes and shifts a column.
		/// </summary>
		DeleteCol,

		/// <summary>
		/// Assigns a cell format to a cell.
		/// </summary>
		FormatCell,

		/// <summary>
		/// Assigns a row format to a row.
		/// </summary>
		FormatRow,

		/// <summary>
		/// Assigns a column format to a column.
		/// </summary>
		FormatCol,

		/// <summary>
		/// Assigns a cell format to a range.
		/// </summary>
		FormatRange,

		/// <summary>
		/// Inserts a page break after a row.
		/// </summary>
		HPageBreak,

		/// <summary>
		/// Inserts a page break after a column.
		/// </summary>
		VPageBreak,

		/// <summary>
		/// Comment to describe the template.
		/// </summary>
		Comment,

		/// <summary>
		/// Writes an evaluated Excel formula in the cell.
		/// </summary>
		Evaluate,

		/// <summary>
		/// Size of an image.
		/// </summary>
		ImgSize,

		/// <summary>
		/// Image position in the sheet.
		/// </summary>
		ImgPos,

		/// <summary>
		/// Type of resize for an image when it doesn't fit in it assigned position.
		/// </summary>
		ImgFit,

		/// <summary>
		/// Deletes an image from the sheet when there is no data in a detail band.
		/// </summary>
		ImgDelete,

		/// <summary>
		/// Writes an Excel formula for a vlookup in the cell.
		/// </summary>
		Lookup,

		/// <summary>
		/// An array.
		/// </summary>
		Array,

		/// <summary>
		/// Regex Search and replace.
		/// </summary>
		Regex,

		/// <summary>
		/// Merges or splits a range.
		/// </summary>
		MergeRange,


		/// <summary>
		/// An Excel Formula.
		/// </summary>
		Formula,

		/// <summary>
		/// Sets a column width.
		/// </summary>
		ColumnWidth,

		/// <summary>
		/// Sets a row height.
		/// </summary>
		RowHeight,

		/// <summary>
		/// Inserts a block of html.
		/// </summary>
		Html,

		/// <summary>
		/// Makes a reference to a cell.
		/// </summary>
		Ref,

		/// <summary>
		/// Configures autofit for a row or a column.
		/// </summary>
		AutofitSettings,

		/// <summary>
		/// Defines a custom variable.
		/// </summary>
		Defined,

		/// <summary>
		/// Defines a custom variable format.
		/// </summary>
		DefinedFormat,

		/// <summary>
		/// Preprocess formulas for charts.
		/// </summary>
		Preprocess,

		/// <summary>
		/// Enable or disable automatic page pagination for a sheet.
		/// </summary>
		AutoPageBreaks,

		/// <summary>
		/// Adds values from a bottom detail band to the top.
		/// </summary>
		Aggregate,

		/// <summary>
		/// Writes a list of values to a range of cells.
		/// </summary>
		List,

		/// <summary>
		/// Gets a value directly from a database.
		/// </summary>
		DbValue,

		/// <summary>
		/// Makes a Hyperlink.
		/// </summary>
		Hyperlink,

		/// <summary>
		/// Swaps chart series.
		/// </summary>
		SwapChartSeries,
	}
}
