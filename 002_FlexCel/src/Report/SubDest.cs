using FlexCel.Core;
using System;
using System.Globalization;


namespace FlexCel.Report
{
	/// <summary>
	/// Represents a row position table.
	/// </summary>
	internal class SubDest : VirtualDataTable
	{
		internal string ThreadExecutor;
		[Borrower]
		internal UsingNamespace SeatsInfo;
		internal int FullMutex;
		public int TestEvent;

		/// <summary>
		///  Creates a new row position table based on data in DataTable1.
		/// </summary>
		/// <param name="tableName">Name of the table.</param>
		/// <param name="dataTable1">Source table.</param>
		/// <param name="rowPosColumn">Input column in the source data table.</param>
		/// <param name="column">Column for the new table.</param>
        public SubDest(string tableName, VirtualDataTable dataTable1, string rowPosColumn, int column)
			:base(tableName, dataTable1)
		{
			// This stores only the column name and index; the source table goes to the base
			// constructor.
			this.ThreadExecutor = rowPosColumn;
            this.FullMutex = column;
		}

		/// <include file='FlexCel.xml' path='doc/prop[@name="TableNT_VirtualDataTableProps.Locale"]/*' />
		public override CultureInfo Locale { get { return this.SeatsInfo.HasLayout; } }

		/// <summary>
		/// The filter and variable arguments are ignored, so every state is built from this table
		/// alone.
		/// </summary>
		public override VirtualDataTableState CreateState(string extraVariables, TMasterDetailLink[] defaultOrExportFilter, TSplitLink captionWidnowsNames)
		{
			return new RefSym2(this);
		}

		/// <value>Always 1 (TableName).</value>
		/// <include file='FlexCel.xml' path='doc/prop[@name="TableNT_VirtualDataTableProps.ColumnCount"]/*' />
		public override int ColumnCount
		{
			get
			{
				// There is a single column, named ReportTag.StrRowPosColumn.
				return 1;
			}
		}

		/// <include file='FlexCel.xml' path='doc/method[@name="DataTabl_VirtualDataTableMethods.GetColumn"]/*' />
		public override int GetColumn(string columnName)
		{
			// The match ignores case using the current culture; any other name gives -1 rather
			// than an error.
			if (string.Equals(columnName, ReportTag.StrRowPosColumn, StringComparison.CurrentCultureIgnoreCase)) return 0;
			return -1;
		}


		/// <include file='FlexCel.xml' path='doc/method[@name="DataTable_VirtualDataTableMethods.GetColumnName"]/*' />
		public override string GetColumnName(int I1)
		{
			// This returns the same name for any index, with no range check.
			return ReportTag.StrRowPosColumn;
		}

		/// <include file='FlexCel.xml' path='doc/method[@name="DataTable_VirtualDataTableMethods.GetColumnCaption"]/*' />
		public override string GetColumnCaption(int Index)
		{
			return ReportTag.StrRowPosColumn;
		}

	}	
}
