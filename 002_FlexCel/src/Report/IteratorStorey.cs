/*
 * Provides a one-column table whose only column, named by ReportTag.StrRowPosColumn, holds 1-based
 * row numbers. When NameColumn is null, the row count is the fixed PathPredicates value. Otherwise
 * it is the number of pages: the total from IsComAttribute() divided by Encrypted.SplitCount,
 * rounded up. PaintBrushTool caches that page count per Position. MoveMasterRecord clears the
 * cache so the count is worked out again.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class IteratorStorey : VirtualDataTable
	{
		internal string StartCol;
		[Borrower]
		internal FakeContext NameColumn;
		internal int UserOnly;
		public int PathPredicates;

		public IteratorStorey(string tableName, VirtualDataTable createdBy, string dataName, int dataValue)
			: base(tableName, createdBy)
		{
			StartCol = dataName;
			UserOnly = dataValue;
		}
	
		public override CultureInfo Locale
		{
			get { return NameColumn.ImageFormats; }
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			return new PaintBrushTool(this);
		}

		public override int ColumnCount
		{
			get { return 1; }
		}

		public override int GetColumn(string columnName)
		{
			// Only this one name, compared case-insensitively, maps to column 0. Any other name
			// gives -1.
			if (string.Equals(columnName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return 0;
			return -1;
		}

		public override string GetColumnName(int columnIndex)
		{
			// Every index gives the same name, since the table has a single column.
			return ReportTag.StrRowPosColumn;
		}

		public override string GetColumnCaption(int columnIndex)
		{
			return ReportTag.StrRowPosColumn;
		}
		
	}

	internal class PaintBrushTool : VirtualDataTableState
	{
		private int CachedPosition;
		private int CachedRowCount;

		public PaintBrushTool(VirtualDataTable tableData)
			: base(tableData)
		{
			CachedPosition = -1;
		}

		public override int RowCount
		{
			get
			{
				if (WrappedMap == null) return ((IteratorStorey) TableData).PathPredicates;
				// The cached count is reused only while Position has not changed since it was last
				// computed.
				if (CachedPosition != Position)
				{
					int totalRows = WrappedMap.IsComAttribute();
					int pageSize = WrappedMap.Encrypted.SplitCount;
					// A non-positive total or page size gives zero pages, which also keeps GetPath
					// from dividing by zero.
					if (totalRows <= 0 || pageSize <= 0) CachedRowCount = 0; 
					else CachedRowCount = GetPath(totalRows, pageSize);
							
					CachedPosition = Position;
				}
				return CachedRowCount;
			}
		}

		internal static int GetPath(int totalRows, int pageSize)
		{
			// Rounds up: 10 rows with page size 4 gives (9 / 4) + 1 = 3 pages.
			return checked((totalRows-1)/pageSize +1);
		}

		public override object GetValue(int column)
		{
			// The value is the 1-based number of the current row, whatever column is asked for.
			return checked(Position + 1);
		}

		public override object GetValue(int row, int column)
		{
			return checked(row + 1);
		}

		public override void MoveFirst()
		{}

		public override void MoveNext()
		{}

		public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			// Setting -1, which never equals a Position, forces RowCount to recompute on its next
			// read.
			CachedPosition = -1;
		}

		public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
		{
			return RowCount;
		}

		internal FakeContext WrappedMap{get{return ((IteratorStorey)TableData).NameColumn;}}
		internal string Member6{get{return ((IteratorStorey)TableData).StartCol;}}
		internal int ControlName{get{return ((IteratorStorey)TableData).UserOnly;}}
	}
}
