/*
 * Exposes the columns of another table as rows with two columns, the column position and the
 * column name. The first constructor takes a snapshot of dataTable1's column list, and the second
 * takes an array that is already built. CreateState hands that array to a BindingContext.
 * FilterData either keeps the same array or parses the where condition into a query, runs it over
 * the array and builds a new table from the rows that match.
 */
using System.Linq;
using FlexCel.Core;
using System;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// Represents a table listing the position and name of each column in another table.
	/// </summary>
	internal class SpecialMessage: VirtualDataTable
	{
        internal TPositionAndName[] JtMiter;

		#region Constructors for derived classes

        public SpecialMessage(string tableName, VirtualDataTable finalDb, VirtualDataTable dataTable1)
            : base(tableName, finalDb)
		{
            // The snapshot is taken once, at construction. Columns added to dataTable1 later do
            // not appear here.
            JtMiter = new TPositionAndName[dataTable1.ColumnCount];
            
            for (int i = 0; i < JtMiter.Length; i++)
                JtMiter[i] = new TPositionAndName(i, dataTable1.GetColumnName(i));


		}

        public SpecialMessage(string tableName, VirtualDataTable finalDb, TPositionAndName[] extraInfo)
            : base(tableName, finalDb)
		{
            JtMiter = extraInfo;
		}

		#endregion

		#region Virtual Methods

		/// <include file='FlexCel.xml' path='doc/prop[@name="TableNT_VirtualDataTableProps.Locale"]/*' />
		public override CultureInfo Locale { get { return CultureInfo.CurrentCulture; } }

		public override VirtualDataTableState CreateState(string extraVariables, TMasterDetailLink[] defaultOrExportFilter, TSplitLink captionWidnowsNames)
		{
			// Every state created by this table reads the same array.
			return new BindingContext(this, JtMiter);
		}

		/// <include file='FlexCel.xml' path='doc/prop[@name="TableNT_VirtualDataTableProps.ColumnCount"]/*' />
		public override int ColumnCount
		{
			get
			{
				// The two fixed columns are Position at index 0 and Name at index 1.
				return 2;
			}
		}

		/// <include file='FlexCel.xml' path='doc/method[@name="DataTabl_VirtualDataTableMethods.GetColumn"]/*' />
		public override int GetColumn(string columnName)
		{
			// Matching ignores case, so "NAME" and "name" both give 1. Any other name is passed to
			// FlxMessages.ThrowException.
			switch (columnName.ToLowerInvariant())
			{
				case "position":
					return 0;
				case "name":
					return 1;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnName);
					return 0; //This never happens
			}
		}


		/// <include file='FlexCel.xml' path='doc/method[@name="DataTable_VirtualDataTableMethods.GetColumnName"]/*' />
		public override string GetColumnName(int I1)
		{
			// Column names and captions are the same two strings.
			switch (I1)
			{
				case 0:
					return "Position";
				case 1:
					return "Name";
				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, I1);
					return string.Empty;  //This never happens
			}
		}

		/// <include file='FlexCel.xml' path='doc/method[@name="DataTable_VirtualDataTableMethods.GetColumnCaption"]/*' />
		public override string GetColumnCaption(int Index)
		{
			switch (Index)
			{
				case 0:
					return "Position";
				case 1:
					return "Name";
				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Index);
					return string.Empty;  //This never happens
			}
		}


        public override VirtualDataTable FilterData(string tableName, string whereCondition)
		{
            // With no condition, the new table shares this table's array instead of copying it.
            if (whereCondition == null) return new SpecialMessage(tableName, this, JtMiter);
            TLinqFieldDefinitions<TPositionAndName> linq = new TLinqFieldDefinitions<TPositionAndName>();
            // The condition is parsed against this table's own name, not the new tableName, and is
            // read as a query over TPositionAndName fields.
            RunningSearch<TPositionAndName> wc = new RunningSearch<TPositionAndName>(whereCondition, linq, TableName);
            var parser = wc.TestNull();
            
            // The query is run at once with ToArray, so the filtered table holds a fixed array of
            // matching entries that keep their original positions.
            return new SpecialMessage(tableName, this, parser(JtMiter.AsQueryable()).ToArray());             
        }

		#endregion
	}
}
