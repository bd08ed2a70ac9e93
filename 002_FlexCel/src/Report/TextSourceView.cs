using FlexCel.Core;
using System.Globalization;


namespace FlexCel.Report
{
	/// <summary>
	/// Represents a table with a fixed number of rows and no columns.
	/// </summary>
	internal class TextSourceView : VirtualDataTable
	{
        internal int Expander;

        /// <summary>
        /// Creates a new table with a fixed number of rows.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="dataTable1">Parent table.</param>
        /// <param name="rowCount">Number of rows to include.</param>
        public TextSourceView(string tableName, VirtualDataTable dataTable1, int rowCount)
			:base(tableName, dataTable1)
		{
			this.Expander = rowCount;
		}

		/// <include file='FlexCel.xml' path='doc/prop[@name="TableNT_VirtualDataTableProps.Locale"]/*' />
		public override CultureInfo Locale { get { return CultureInfo.CurrentCulture; } }

		public override VirtualDataTableState CreateState(string extraVariables, TMasterDetailLink[] defaultOrExportFilter, TSplitLink captionWidnowsNames)
		{
			// Only the row count reaches the state; filters and variables are ignored.
			return new Accent(this, Expander);
		}

		/// <value>Always 0 (there are no stored columns).</value>
		/// <include file='FlexCel.xml' path='doc/prop[@name="TableNT_VirtualDataTableProps.ColumnCount"]/*' />
		public override int ColumnCount
		{
			get
			{
				// With no columns, every lookup below by name or index raises ErrInvalidColumn.
				return 0;
			}
		}

		/// <include file='FlexCel.xml' path='doc/method[@name="DataTable_VirtualDataTableMethods.GetColumn"]/*' />
		public override int GetColumn(string columnName)
		{
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnName);
			return 0;
		}


		/// <include file='FlexCel.xml' path='doc/method[@name="DataTable_VirtualDataTableMethods.GetColumnName"]/*' />
		public override string GetColumnName(int column)
		{
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
			return string.Empty; //so the compiler doesn't complain!
		}

		/// <include file='FlexCel.xml' path='doc/method[@name="DataTable_VirtualDataTableMethods.GetColumnCaption"]/*' />
		public override string GetColumnCaption(int index)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, index);
			return string.Empty; //so the compiler doesn't complain!
		}

	}	
}
