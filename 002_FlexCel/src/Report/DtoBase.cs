/*
 * Pairs a source table with one column index. Column names, captions, the column count and the
 * locale all come from Level3. CreateState creates Level3's state with the caller's filter and
 * split arguments and passes it to an ATransientSet along with Label4. FilterData and GetDistinct
 * run on Level3 and wrap the result in a new DtoBase that keeps the same column index and has this
 * table as its parent.
 */
using FlexCel.Core;
using System;
using System.Globalization;


namespace FlexCel.Report
{
	/// <summary>
	/// Represents a Column Masked Data Table.
	/// </summary>
	internal class DtoBase : VirtualDataTable
	{
		/// <summary>
		/// Table that supplies the data and column metadata. The base class keeps dataTable1 as the
		/// parent instead.
		/// </summary>
		internal VirtualDataTable Level3;
		/// <summary>
		/// Column index given to each ATransientSet. It is copied unchanged into every filtered or
		/// distinct copy.
		/// </summary>
		internal int Label4;

		#region streams

		/// <summary>
		/// Creates a new masked data table.
		/// </summary>
		/// <param name="tableName">Name of the table.</param>
		/// <param name="dataTable1">Parent table.</param>
		/// <param name="dataTable2">Source of the masked data.</param>
		/// <param name="column2">Masked data column.</param>
		public DtoBase(string tableName, VirtualDataTable dataTable1, VirtualDataTable dataTable2, int column2)
			:base(tableName, dataTable1)
		{
            Level3 = dataTable2;
            Label4 = column2;
		}

		#endregion

		#region Properties

		/// <include file='FlexCel.xml' path='doc/prop[@name="TableNT_VirtualDataTableProps.Locale"]/*' />
		public override CultureInfo Locale { get { return Level3.Locale; } }

		#endregion

		#region Abstract Methods
		public override VirtualDataTableState CreateState(string extraVariables, TMasterDetailLink[] defaultOrExportFilter, TSplitLink captionWidnowsNames)
		{

			// The inner state is created first, so Level3 applies the filters before ATransientSet
			// sees the rows.
			return new ATransientSet(this, Label4, Level3.CreateState(extraVariables, defaultOrExportFilter, captionWidnowsNames));
		}

		/// <include file='FlexCel.xml' path='doc/prop[@name="TableNT_VirtualDataTableProps.ColumnCount"]/*' />
		public override int ColumnCount
		{
			get
			{
				return Level3.ColumnCount;
			}
		}

		/// <include file='FlexCel.xml' path='doc/method[@name="DataTabl_VirtualDataTableMethods.GetColumn"]/*' />
		public override int GetColumn(string columnName)
		{
			return Level3.GetColumn(columnName);
		}


		/// <include file='FlexCel.xml' path='doc/method[@name="DataTable_VirtualDataTableMethods.GetColumnName"]/*' />
		public override string GetColumnName(int I1)
		{
			return Level3.GetColumnName(I1);
		}

		/// <include file='FlexCel.xml' path='doc/method[@name="DataTable_VirtualDataTableMethods.GetColumnCaption"]/*' />
		public override string GetColumnCaption(int Index)
		{
			return Level3.GetColumnCaption(Index);
		}
		#endregion

		#region ICloneable

		public override VirtualDataTable FilterData(string tableName, string whereCondition)
		{
			// Only the wrapped source is filtered. Label4 still refers to a column of Level3's
			// layout, which filtering leaves unchanged.
			return new DtoBase(tableName, this, Level3.FilterData(tableName, whereCondition), Label4);
        }

		public override VirtualDataTable GetDistinct(string tableName, int[] columns)
		{
			return new DtoBase(tableName, this, Level3.GetDistinct(tableName, columns), Label4);
		}

        /// <summary>
        /// Relations go straight to the source table.
        /// </summary>
        public override TRelation GetRelationWith(VirtualDataTable dataTable2)
        {
            return Level3.GetRelationWith(dataTable2);
        }


		#endregion
	}
}
