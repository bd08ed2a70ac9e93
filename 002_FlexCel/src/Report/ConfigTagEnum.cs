namespace FlexCel.Report
{
	/// <summary>
	/// Keywords of the config sheet: the calls that build a table in the table column, the
	/// relationship rows, the DISTINCT filter and the marker of a parameter inside direct SQL.
	/// <see cref="ReportTag.ConfigTag"/> gives the text of each one.
	/// </summary>
	internal enum ConfigTagEnum
	{
		/// <summary>
		/// SQL(connection; select...): a table read with direct SQL.
		/// </summary>
		SQL,

		/// <summary>
		/// Marks a parameter name inside direct SQL, as in "where id = #Id".
		/// </summary>
		SQLParam,

		/// <summary>
		/// SPLIT(table; count): the table split in blocks of count records.
		/// </summary>
		Split,

		/// <summary>
		/// TOP(table; count): the first count records of the table.
		/// </summary>
		Top,

		/// <summary>
		/// ATLEAST(table; count[; value[; multiple]]): the table padded to at least count records.
		/// </summary>
		AtLeast,

		/// <summary>
		/// USER TABLE(parameters): a table that the UserTable event provides.
		/// </summary>
		UserTable,

		/// <summary>
		/// ROW(count): a table with count records and no columns.
		/// </summary>
		NRows,

		/// <summary>
		/// COLUMN(table): a table with one record for each column of the table.
		/// </summary>
		Columns,

		/// <summary>
		/// JOIN(table1; table2...): the columns of several tables side by side.
		/// </summary>
		Join,

		/// <summary>
		/// UNION(table1; table2...): the records of several tables one after the other.
		/// </summary>
		Union,

		/// <summary>
		/// A row that relates two tables by their fields.
		/// </summary>
		Relationship,

		/// <summary>
		/// DISTINCT(column1; column2...) as a filter: the table without repeated values on those columns.
		/// </summary>
		Distinct,
	}
}
