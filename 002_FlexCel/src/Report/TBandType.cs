using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// The kind of a band: how a named range of the template grows when it is filled with the records of its data source.
	/// The six kinds that insert (or don't insert) cells have the values of the <see cref="TFlxInsertMode"/> that
	/// fills them, as the report casts one to the other when it copies a band.
	/// </summary>
	internal enum TBandType
	{
		/// <summary>
		/// A row band whose records overwrite the rows below it, without inserting (a row range or full-row name ending in <see cref="ReportTag.StrDontInsertRanges"/>). Same value as <see cref="TFlxInsertMode.NoneDown"/>.
		/// </summary>
		RowsNoInsert = TFlxInsertMode.NoneDown,

		/// <summary>
		/// A band of full rows (<see cref="ReportTag.RowFull1"/>Name<see cref="ReportTag.RowFull2"/>): each record inserts whole rows. Same value as <see cref="TFlxInsertMode.ShiftRowDown"/>.
		/// </summary>
		FullRows = TFlxInsertMode.ShiftRowDown,

		/// <summary>
		/// A row band of only the cells of the range (<see cref="ReportTag.RowRange1"/>Name<see cref="ReportTag.RowRange2"/>): each record inserts cells and shifts the range down. Same value as <see cref="TFlxInsertMode.ShiftRangeDown"/>.
		/// </summary>
		RowRange = TFlxInsertMode.ShiftRangeDown,

		/// <summary>
		/// A column band whose records overwrite the columns at its right, without inserting (a column name ending in <see cref="ReportTag.StrDontInsertRanges"/>). Same value as <see cref="TFlxInsertMode.NoneRight"/>.
		/// </summary>
		ColumnsNoInsert = TFlxInsertMode.NoneRight,

		/// <summary>
		/// A band of full columns (<see cref="ReportTag.ColFull1"/>Name<see cref="ReportTag.ColFull2"/>): each record inserts whole columns. Same value as <see cref="TFlxInsertMode.ShiftColRight"/>.
		/// </summary>
		FullColumns = TFlxInsertMode.ShiftColRight,

		/// <summary>
		/// A column band of only the cells of the range (<see cref="ReportTag.ColRange1"/>Name<see cref="ReportTag.ColRange2"/>): each record inserts cells and shifts the range right. Same value as <see cref="TFlxInsertMode.ShiftRangeRight"/>.
		/// </summary>
		ColumnRange = TFlxInsertMode.ShiftRangeRight,

		/// <summary>
		/// Not a repeating band: the root of a sheet, or a range whose name holds no band tag.
		/// </summary>
		UNSUPPORTED,

		/// <summary>
		/// A band that only holds a data source (a master that has no range in the sheet): it is never scanned for tags and never copied.
		/// </summary>
		DataOnly
	}
}
