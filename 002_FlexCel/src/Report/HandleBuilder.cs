/*
 * Builds virtual report tables and the row states they hand out. Each VirtualDataTable subclass
 * answers column metadata and, through CreateState, creates a matching VirtualDataTableState that
 * reports RowCount and values. Several tables wrap another table, forwarding column queries and
 * wrapping the inner state: SkillDialog with NullStatement caps the row count, and FileMatch with
 * InsertMarker pads it to a minimum and a multiple with a fill value. TimeReporter yields a fixed
 * number of column-less rows, SetContentType lists another table's column names as filterable
 * rows, and DockPosition lays several tables side by side under one concatenated column numbering.
 * CielFixture derives its row count from a master by ceiling division and caches it per position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region Public Enums
	#endregion Public Enums

	#region Public Delegates
	#endregion Public Delegates

	#region Public Exceptions
	#endregion Public Exceptions

	#region Public Structs
	#endregion Public Structs

	#region Public Interfaces
	#endregion Public Interfaces

	#region Public Attributes
	#endregion Public Attributes

	#region Public Classes

	#endregion Public Classes

	#region Friend Enums
	#endregion Friend Enums

	#region Friend Delegates
	#endregion Friend Delegates

	#region Friend Exceptions
	#endregion Friend Exceptions

	#region Friend Structs
	#endregion Friend Structs

	#region Friend Interfaces
	#endregion Friend Interfaces

	#region Friend Attributes
	#endregion Friend Attributes

	#region Friend Classes

	/// <summary>
	/// Row state whose values are 1-based row numbers. When a master is present, its count is the
	/// ceiling of the master's NewCommand result divided by the master's StateStack.SplitCount.
	/// </summary>
	internal class CielFixture: VirtualDataTableState
	{
		/// <summary>
		/// Holds the Position at which cachedRowCount was last computed. A value of -1 stands for
		/// no cached count, and MoveMasterRecord resets it to -1 to force a recompute.
		/// </summary>
		private int rowCount;
		private int cachedRowCount;

		public CielFixture(VirtualDataTable customDataTable): base(customDataTable)
		{
			this.rowCount = -1;
		}

		public override int RowCount
		{
			get 
			{
				// Without a master, the count comes straight from the underlying AsExpression
				// table's VboxOutputSpin.
				if (MasterHandlers == null) return ((AsExpression)TableData).VboxOutputSpin;

				// The count is recomputed only when Position differs from the one it was cached
				// for, so repeated reads at one position reuse cachedRowCount.
				if (rowCount != Position)
				{
					int my = MasterHandlers.NewCommand();
					int detail = MasterHandlers.StateStack.SplitCount;
					// A zero or negative count on either side gives 0 instead of dividing, which
					// also keeps SetupMessaging from dividing by zero.
					if (my <= 0 || detail <= 0) cachedRowCount = 0;
					else cachedRowCount = SetupMessaging(my, detail);
					rowCount = Position;
				}

				return cachedRowCount;
			}
		}

		/// <summary>
		/// Performs ceiling division for positive inputs: (10 - 1) / 3 + 1 = 4 and (9 - 1) / 3 + 1
		/// = 3. The caller must keep detailCount above zero.
		/// </summary>
		internal static int SetupMessaging(int myCount, int detailCount)
		{
			return ((myCount - 1) / detailCount + 1);
		}

		public override object GetValue(int columnIndex)
		{
			// The column is ignored, and the current row reports its 1-based number, so Position 0
			// yields 1.
			return Position + 1;
		}

		public override object GetValue(int recordIndex, int columnIndex)
		{
			// Uses the same 1-based numbering for random access, so record 4 yields 5.
			return recordIndex + 1;
		}


		/// <summary>
		/// Keeps no cursor of its own to reset or advance, because values depend only on Position.
		/// </summary>
		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

		public override void MoveMasterRecord(TMasterDetailLink[] fieldPairs, TSplitLink includeMaster)
		{
			this.rowCount = -1;
		}

        /// <summary>
        /// Exclusions are ignored, so the filtered count equals RowCount, including its caching.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] exclusions)
		{
			return RowCount;
		}

		/// <summary>
		/// These accessors cast TableData to AsExpression, so reading them over any other table
		/// type throws InvalidCastException.
		/// </summary>
		internal ClassWithArray MasterHandlers
		{
			get
			{
				return ((AsExpression)TableData).FlushCount;
			}
		}

		internal string Table
		{
			get
			{
				return ((AsExpression)TableData).AliasFormat;
			}
		}

		internal int FormatVersion
		{
			get
			{
				return ((AsExpression)TableData).SelectionMode;
			}
		}
	}

	/// <summary>
	/// Table that behaves like fromTable in its locale and every column query, but caps the rows
	/// its states report at unresolvedDepth.
	/// </summary>
	internal class SkillDialog: VirtualDataTable
	{
		internal VirtualDataTable fromTable;
		internal int unresolvedDepth;

		public SkillDialog(string tableName, VirtualDataTable uriTable, VirtualDataTable tab, int unresolvedDepth): base(tableName, uriTable)
		{
			this.fromTable = tab;
			this.unresolvedDepth = unresolvedDepth;
		}

        public override System.Globalization.CultureInfo Locale { get { return fromTable.Locale; } }

		/// <summary>
		/// The inner state is created with the same filter and links, then wrapped so that only its
		/// counts are capped.
		/// </summary>
		public override VirtualDataTableState CreateState(
			string sourceFilter,
			TMasterDetailLink[] fieldPairs,
			TSplitLink includeMaster)
		{
			return new NullStatement(this, unresolvedDepth, 
				fromTable.CreateState(sourceFilter, fieldPairs, includeMaster));
		}

		public override int ColumnCount
		{
			get { return fromTable.ColumnCount; }
		}

		public override int GetColumn(string columnName)
		{
			return fromTable.GetColumn(columnName);
		}

		public override string GetColumnName(int columnIndex)
		{
			return fromTable.GetColumnName(columnIndex);
		}

		public override string GetColumnCaption(int columnIndex)
		{
			return fromTable.GetColumnCaption(columnIndex);
		}

		/// <summary>
		/// Filtered and distinct results are wrapped again with the same cap, so the limit carries
		/// over to derived tables, and this table becomes their uriTable.
		/// </summary>
		public override VirtualDataTable FilterData(string newTableName, string filter)
		{
			return new SkillDialog(newTableName, this, fromTable.FilterData (newTableName, filter), unresolvedDepth);
		}		
	
		public override VirtualDataTable GetDistinct(string newTableName, int[] columns)
		{
			return new SkillDialog(newTableName, this, fromTable.GetDistinct(newTableName, columns), unresolvedDepth);
		}

		public override TRelation GetRelationWith(VirtualDataTable relatedTable)
		{
			return fromTable.GetRelationWith(relatedTable);
		}
	}

	/// <summary>
	/// Forwards every read and move to the wrapped state and changes only the counts, which become
	/// the smaller of the inner count and realCount. For example, 10 inner rows with realCount 3
	/// report 3, and 2 inner rows report 2.
	/// </summary>
	internal class NullStatement: VirtualDataTableState
	{
		private readonly VirtualDataTableState prev;

		private readonly int realCount;

		public NullStatement(VirtualDataTable customDataTable, int realCount, VirtualDataTableState prev): base(customDataTable)
		{
			this.prev = prev;
			this.realCount = realCount;
		}

		public override int RowCount
		{
			get 
			{
				if (prev.RowCount < realCount) return prev.RowCount;
				return realCount;
			}
		}

		public override object GetValue(int columnIndex)
		{
			return prev.GetValue(columnIndex);
		}

		public override object GetValue(int recordIndex, int columnIndex)
		{
			return prev.GetValue(recordIndex, columnIndex);
		}

		public override void MoveFirst()
		{
			// Moves go to the inner state's Copy4b and IsEquals, and Position is read back from
			// it, so both states use one cursor.
			prev.Copy4b();
		}

		public override void MoveNext()
		{
			prev.IsEquals();
		}

		public override int Position
		{
			get 
			{
				return prev.Position;
			}
		}

        public override void MoveMasterRecord(TMasterDetailLink[] fieldPairs, TSplitLink includeMaster)
		{
			prev.MoveMasterRecord(fieldPairs, includeMaster);
		}

        public override int FilteredRowCount(TMasterDetailLink[] exclusions)
		{
			// Applies the same cap to the filtered count.
			int count = prev.FilteredRowCount(exclusions);
			if (count < realCount) return count;
			return realCount;
		}
	}
	
	/// <summary>
	/// Table that forwards column queries to fromTable, while its states pad the row count up to a
	/// minimum and a multiple and fill the extra rows with nullValue.
	/// </summary>
	internal class FileMatch: VirtualDataTable
	{
		internal VirtualDataTable fromTable;
		internal int columnMultiple;
		internal int rowMultiple;
		internal object nullValue;

		public FileMatch(string tableName, VirtualDataTable uriTable, VirtualDataTable fromTable, int columnMultiple, int rowMultiple, object nullValue): base(tableName, uriTable)
		{
			this.fromTable = fromTable;
			this.columnMultiple = columnMultiple;
			this.rowMultiple = rowMultiple;
			this.nullValue = nullValue;
		}

        public override System.Globalization.CultureInfo Locale { get { return fromTable.Locale; } }

		public override VirtualDataTableState CreateState(
			string sourceFilter,
			TMasterDetailLink[] fieldPairs,
			TSplitLink includeMaster)
		{
			// By argument order, columnMultiple becomes InsertMarker's realRowCount (the minimum
			// count) and rowMultiple becomes its multiple.
			return new InsertMarker(
				this, columnMultiple, rowMultiple, nullValue,
				fromTable.CreateState(sourceFilter, fieldPairs, includeMaster));
		}

		public override int ColumnCount
		{
			get { return fromTable.ColumnCount; }
		}

		public override int GetColumn(string columnName)
		{
			return fromTable.GetColumn(columnName);
		}

		public override string GetColumnName(int columnIndex)
		{
			return fromTable.GetColumnName(columnIndex);
		}

		public override string GetColumnCaption(int columnIndex)
		{
			return fromTable.GetColumnCaption(columnIndex);
		}

		public override VirtualDataTable FilterData(string newTableName, string filter)
		{
			// Derived tables keep the same minimum, multiple and fill value.
			return new FileMatch(newTableName, this, fromTable.FilterData (newTableName, filter), columnMultiple, rowMultiple, nullValue);
		}		
	
		public override VirtualDataTable GetDistinct(string newTableName, int[] columns)
		{
			return new FileMatch(newTableName, this, fromTable.GetDistinct(newTableName, columns), columnMultiple, rowMultiple, nullValue);
		}

		public override TRelation GetRelationWith(VirtualDataTable relatedTable)
		{
			return fromTable.GetRelationWith(relatedTable);
		}
	}

	/// <summary>
	/// Pads the wrapped state: RowCount is the larger of the inner count and realRowCount, rounded
	/// up to a multiple of multiple. Rows beyond the inner data read as eofValue.
	/// </summary>
	internal class InsertMarker: VirtualDataTableState
	{
		private readonly VirtualDataTableState prev;

		private readonly int realRowCount;

		private readonly int multiple;

		private readonly object eofValue;

		public InsertMarker(VirtualDataTable customDataTable, int realRowCount, int multiple, object eofValue, VirtualDataTableState prev): base(customDataTable)
		{
			this.prev = prev;
			this.realRowCount = realRowCount;
			this.multiple = multiple;
			this.eofValue = eofValue;
		}

		public override int RowCount
		{
			get 
			{
				// For example, 7 inner rows with realRowCount 2 and multiple 5 give 10, while 0
				// inner rows with realRowCount 0 give 0.
				if (prev.RowCount > realRowCount) return RoundUpToMultiple(prev.RowCount);
				return RoundUpToMultiple(realRowCount);
			}
		}

		/// <summary>
		/// Rounds up to a multiple: with multiple 4, 5 becomes 8 and 8 stays 8. A multiple of 0 or
		/// 1 leaves the count unchanged, and 0 stays 0.
		/// </summary>
		private int RoundUpToMultiple(int count)
		{
			if (multiple <= 1) return count;
			if (count == 0) return 0;
			return ((count - 1)/ multiple + 1) * multiple;
		}

		public override object GetValue(int columnIndex)
		{
			// Padding rows past the inner data return the fill value for every column.
			if (Position >= prev.RowCount) return eofValue;
			return prev.GetValue(columnIndex);
		}

		public override object GetValue(int recordIndex, int columnIndex)
		{
			if (recordIndex >= prev.RowCount) return eofValue;
			return prev.GetValue(recordIndex, columnIndex);
		}

		public override void MoveFirst()
		{
			prev.Copy4b();
		}

		public override void MoveNext()
		{
			// The inner state is advanced only while it is not at Eof, so stepping through padding
			// rows never moves it past its end.
			if (!prev.Eof()) prev.IsEquals();
		}

        public override void MoveMasterRecord(TMasterDetailLink[] fieldPairs, TSplitLink includeMaster)
		{
			prev.MoveMasterRecord(fieldPairs, includeMaster);
		}

        public override int FilteredRowCount(TMasterDetailLink[] exclusions)
		{
			// Takes the larger of the filtered count and realRowCount and rounds it up, mirroring
			// RowCount.
			int count = prev.FilteredRowCount(exclusions);
			if (count < realRowCount) return RoundUpToMultiple(realRowCount);
			return RoundUpToMultiple(count);
		}
	}

	/// <summary>
	/// Table with no columns whose states report count rows, each reading null. Every column lookup
	/// by name or index raises ErrInvalidColumn.
	/// </summary>
	internal class TimeReporter: VirtualDataTable
	{
		internal int count;

		public TimeReporter(string tableName, VirtualDataTable uriTable, int count): base(tableName, uriTable)
		{
			this.count = count;
		}

		/// <summary>
		/// There is no source table to take a locale from, so the current culture is used.
		/// </summary>
		public override System.Globalization.CultureInfo Locale { get { return System.Globalization.CultureInfo.CurrentCulture; } }

		public override VirtualDataTableState CreateState(
			string sourceFilter,
			TMasterDetailLink[] fieldPairs,
			TSplitLink includeMaster)
		{
			return new CharConstant(this, count);
		}

		public override int ColumnCount
		{
			get
			{
				return 0;
			}
		}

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
	}

	/// <summary>
	/// Row state with a fixed count and no data: every value is null, and moves change nothing.
	/// </summary>
	internal class CharConstant: VirtualDataTableState
	{
		private readonly int count;

		public CharConstant(VirtualDataTable customDataTable, int count): base(customDataTable)
		{
			this.count = count;
		}

		public override int RowCount
		{
			get 
			{
				return count;
			}
		}

		public override object GetValue(int columnIndex)
		{
			return null;
		}

		public override object GetValue(int recordIndex, int columnIndex)
		{
			return null;
		}

		public override void MoveFirst(){}

		public override void MoveNext(){}
	}

	/// <summary>
	/// Table that exposes another table's column list as rows with two columns, Position and Name,
	/// which can then be filtered like data.
	/// </summary>
	internal class SetContentType: VirtualDataTable
	{
		internal TPositionAndName[] content;

		public SetContentType(string tableName, VirtualDataTable uriTable, VirtualDataTable tab): base(tableName, uriTable)
		{
			// Takes a snapshot at construction, where row i holds column index i and its name.
			// Later column changes in tab are not reflected.
			content = new TPositionAndName[tab.ColumnCount];
		
			for (int i = 0; i < content.Length; i++)
				content[i] = new TPositionAndName(i, tab.GetColumnName(i));
		}

		public SetContentType(string tableName, VirtualDataTable uriTable, TPositionAndName[] content): base(tableName, uriTable)
		{
			this.content = content;
		}


		public override System.Globalization.CultureInfo Locale { get { return System.Globalization.CultureInfo.CurrentCulture; } }

		public override VirtualDataTableState CreateState(
			string sourceFilter,
			TMasterDetailLink[] fieldPairs,
			TSplitLink includeMaster)
		{
			return new HtmlResponse(this, content);
		}

		public override int ColumnCount
		{
			get{return 2;}
		}

		public override int GetColumn(string columnName)
		{
			// Lowercasing makes the lookup case-insensitive, so "NAME" and "Name" both match.
			switch (columnName.ToLowerInvariant())
			{
				case "position":
					return (int)Columns.Position;
				case "name":
					return (int)Columns.Name;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnName);
					return 0;
			}
		}

		public override string GetColumnName(int columnIndex)
		{
			switch ((Columns)columnIndex)
			{
				case Columns.Position:
					return "Position";
				case Columns.Name:
					return "Name";
				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
					return string.Empty;
			}
		}

		public override string GetColumnCaption(int columnIndex)
		{
			switch ((Columns)columnIndex)
			{
				case Columns.Position:
					return "Position";
				case Columns.Name:
					return "Name";
				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
					return string.Empty;
			}
		}

		public override VirtualDataTable FilterData(string newTableName, string filter)
		{
			if (filter == null)
			{
				// With no filter, the new table shares the same content array rather than a copy.
				return new SetContentType(newTableName, this, content);
			}
			else
			{
				// The filter text is parsed into a function over IQueryable, applied to the rows
				// and materialized with ToArray, so the derived table holds only the matching
				// entries in a new array.
				TLinqFieldDefinitions<TPositionAndName> fieldDefinitions = new TLinqFieldDefinitions<TPositionAndName>();
				PoolFiber<TPositionAndName> sqlToLinqParser = new PoolFiber<TPositionAndName>(filter, fieldDefinitions, TableName);
				Func<IQueryable<TPositionAndName>, IQueryable<TPositionAndName>> lambdaExpression = sqlToLinqParser.HashSmall();

				return new SetContentType(newTableName, this,
					lambdaExpression(content.AsQueryable()).ToArray()
					);
			}
		}
	}

	/// <summary>
	/// Row state over the snapshot array. The Position column reports the row's index in this
	/// array, which after a filter can differ from the index the entry was built with.
	/// </summary>
	internal class HtmlResponse: VirtualDataTableState
	{
		private readonly TPositionAndName[] bindings;

		public HtmlResponse(VirtualDataTable customDataTable, TPositionAndName[] bindings): base(customDataTable)
		{
			this.bindings = bindings;
		}

		public override int RowCount
		{
			get { return bindings.Length;}
		}

		public override object GetValue(int columnIndex)
		{
			switch ((Columns)columnIndex)
			{
				case Columns.Position:
					return Position;
				case Columns.Name:
					return bindings[Position].Name;
			}

			// An unknown column index yields null rather than an error.
			return null;
		}

		public override object GetValue(int recordIndex, int columnIndex)
		{
			switch ((Columns)columnIndex)
			{
				case Columns.Position:
					return recordIndex;
				case Columns.Name:
					return bindings[recordIndex].Name;
			}

			return null;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}
	
	/// <summary>
	/// Table that places several tables side by side, with column numbers running through the first
	/// table and continuing through the next. With tables of 3 and 2 columns, the second table's
	/// column 0 is column 3.
	/// </summary>
	internal class DockPosition: VirtualDataTable
	{
		internal List<VirtualDataTable> topLevelUnion;

		public DockPosition(string tableName, VirtualDataTable tab, VirtualDataTable[] content): base(tableName, tab)
		{
			topLevelUnion = new List<VirtualDataTable>(content.Length);
			topLevelUnion.AddRange(content);
		}

        /// <summary>
        /// The locale is taken from the first table in the union.
        /// </summary>
        public override System.Globalization.CultureInfo Locale { get { return topLevelUnion[0].Locale; } }

		public override VirtualDataTableState CreateState(
			string sourceFilter,
			TMasterDetailLink[] fieldPairs,
			TSplitLink includeMaster)
		{
			return new InputModel2(this, topLevelUnion, sourceFilter, fieldPairs, includeMaster);
		}

		public override int ColumnCount
		{
			get
			{
				int count = 0;
				for (int i = 0; i < topLevelUnion.Count; i++)
				{
					count += topLevelUnion[i].ColumnCount;
				}
				return count;
			}
		}

		public override int GetColumn(string columnName)
		{
			// A dotted name such as "B.x" is first treated as table-qualified, but a leading dot
			// (dot at 0) skips this step.
			int dot = columnName.IndexOf(".", StringComparison.Ordinal);
			if (dot > 0)
			{
				string tableName = columnName.Substring(0, dot);
				int columnCount = 0;
				for (int i = 0; i < topLevelUnion.Count; i++)
				{
					if (string.Equals(topLevelUnion[i].TableName, tableName, StringComparison.OrdinalIgnoreCase))
					{
						int res = topLevelUnion[i].GetColumn(columnName.Substring(dot + 1));
						// A matching table settles the lookup, so a missing column then returns -1
						// without trying other tables. With a 3-column table A before B, "B.x" for
						// B's column 1 gives 4.
						if (res >= 0) return res + columnCount;
						return -1;
					}
					columnCount += topLevelUnion[i].ColumnCount;
				}
			}

			// When no table matched the prefix, or there was no dot, the whole name is searched in
			// every table in order, and the first hit wins.
			int colCount = 0;
			for (int i = 0; i < topLevelUnion.Count; i++)
			{
				int res = topLevelUnion[i].GetColumn(columnName);
				if (res >= 0) return res + colCount;
				colCount += topLevelUnion[i].ColumnCount;
			}

			return -1;
		}

		public override string GetColumnName(int columnIndex)
		{
			int colCount = 0;
			for (int i = 0; i < topLevelUnion.Count; i++)
			{
				// Walks cumulative offsets until columnIndex falls inside a table. An index at or
				// past the total column count raises ErrInvalidColumn.
				if ((columnIndex - colCount) < topLevelUnion[i].ColumnCount)
				{
					return topLevelUnion[i].GetColumnName(columnIndex - colCount);
				}
				colCount += topLevelUnion[i].ColumnCount;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}

		public override string GetColumnCaption(int columnIndex)
		{
			int colCount = 0;
			for (int i = 0; i < topLevelUnion.Count; i++)
			{
				if ((columnIndex - colCount) < topLevelUnion[i].ColumnCount)
				{
					return topLevelUnion[i].GetColumnCaption(columnIndex - colCount);
				}
				colCount += topLevelUnion[i].ColumnCount;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}

		public override int GetFullDataSetColumn(int columnIndex, int fromTableId)
		{
			// An id outside the list is left to the base behaviour. Otherwise the widths of
			// earlier tables are added, so column 0 of table 1 after a 3-column table 0 is 3.
			if (fromTableId < 0 || fromTableId >= topLevelUnion.Count) 
				return base.GetFullDataSetColumn(columnIndex, fromTableId);

			int colCount = 0;
			for (int i = 0; i < fromTableId; i++)
			{
				colCount += topLevelUnion[i].ColumnCount;
			}
			return colCount + columnIndex;
		} 

		public override int FullDataSetColumnCount(int fromTableId)
		{
			if (fromTableId < 0 || fromTableId >= topLevelUnion.Count) 
				return base.FullDataSetColumnCount(fromTableId);

			return topLevelUnion[fromTableId].ColumnCount;
		} 

		public override int GetFullDataSetMapId(string innerName)
		{
			// Maps a table name to its index in the union, ignoring case. A null or empty name
			// gives -1, while an unknown name raises ErrInternal.
			if (string.IsNullOrEmpty(innerName)) return -1;
			for (int i = 0; i < topLevelUnion.Count; i++)
			{
				if (string.Equals(topLevelUnion[i].TableName, innerName, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1;
		}
	}

	/// <summary>
	/// Pairs a row state with an int parentRow and only carries the two values.
	/// </summary>
	internal struct MetroBinder
	{
		public VirtualDataTableState dataState;
		public int parentRow;

		public MetroBinder(VirtualDataTableState dataState, int parentRow)
		{
			this.dataState = dataState;
			this.parentRow = parentRow;
		}
	}
	#endregion Friend Classes
}
