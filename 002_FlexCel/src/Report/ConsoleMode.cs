/*
 * Describes a table with a fixed number of rows and no columns. Every state it creates is an
 * MvxTrace that carries rowCount and returns null for each value. Looking up a column by name or
 * by index raises ErrInvalidColumn, so templates can only iterate over its rows.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.Report
{
	internal class ConsoleMode: VirtualDataTable

	{
		internal readonly int rowCount;

		public ConsoleMode(string tableName, VirtualDataTable childDataTable, int rows):
			base(tableName, childDataTable)
		{ 
			rowCount = rows;
		}

		#region Abstract methods
		public override System.Globalization.CultureInfo Locale
		{
			// The locale is the culture of the current thread when the property is read, so it is
			// not fixed for the table.
			get { return System.Globalization.CultureInfo.CurrentCulture; }
		}

		public override VirtualDataTableState  CreateState(string controlName, TMasterDetailLink[] masterDetailProperties, TSplitLink joinedTableName)
		{
			return new MvxTrace(this, rowCount);
		}

		public override int ColumnCount {get {return 0;} }
	
		public override int GetColumn(string columnName)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnName);
			return 0;
		}

		public override string GetColumnName(int columnIndex)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}

		public override string GetColumnCaption(int columnIndex)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}
		#endregion
	}
}
