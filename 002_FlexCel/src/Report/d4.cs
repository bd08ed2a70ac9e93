/*
 * Provides report data tables built from other tables: one lists a source table's columns as rows,
 * one joins several tables side by side, one stacks several tables into a single union, and one
 * wraps a LINQ query. Each table class fixes its column layout when constructed and returns a
 * matching state object from CreateState. The state objects walk the rows and read values, handing
 * work to states created from the member tables. In the side-by-side table, global column numbers
 * are offsets into the members' concatenated columns. The stacked table maps each merged column
 * name to the column number of whichever member holds the row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region VirtualDataTables

	[System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("Part of FlexCelReport")]
	[System.Diagnostics.CodeAnalysis.RequiresDynamicCode("Part of FlexCelReport")]
	internal class GsaslContext : VirtualDataTable
	{
		/// <summary>
		/// One entry per column of the source table, holding that column's index and name; each
		/// entry becomes one row here, and FilterData can narrow it to a subset.
		/// </summary>
		internal TPositionAndName[] EventsRate;


		/// <summary>
		/// A source with 4 columns yields four items, numbered 0 to 3, each with its column name.
		/// </summary>
		public GsaslContext(string baseTableName, VirtualDataTable masterData, VirtualDataTable data)
			: base(baseTableName, masterData)
		{
			EventsRate = new TPositionAndName[data.ColumnCount];
			for (int i = 0; i < EventsRate.Length; i++)
			{
				EventsRate[i] = new TPositionAndName(i, data.GetColumnName(i));
			}
		}

		/// <summary>
		/// Uses the given array as is; FilterData builds its new tables through this constructor.
		/// </summary>
		public GsaslContext(string baseTableName, VirtualDataTable masterData, TPositionAndName[] items)
			: base(baseTableName, masterData)
		{
			EventsRate = items;
		}

		public override CultureInfo Locale
		{
			get { return CultureInfo.CurrentCulture; }
		}

		/// <summary>
		/// The state reads only from EventsRate; prefix, master links and split link are not passed
		/// on, so the rows do not depend on a master record.
		/// </summary>
		public override VirtualDataTableState CreateState(string prefix, TMasterDetailLink[] fields, TSplitLink totalPages)
		{
			return new ItemDto(this, EventsRate);
		}

		public override int ColumnCount
		{
			get { return 2; }
		}


		/// <summary>
		/// Matching ignores case, so "POSITION" and "position" both give 0; any other name goes to
		/// FlxMessages.ThrowException with ErrInvalidColumn.
		/// </summary>
		public override int GetColumn(string columnName)
		{
			switch (columnName.ToLowerInvariant())
			{
				case "position":
					return 0;

				case "name":
					return 1;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnName);
					return 0;
			}
		}

		public override string GetColumnName(int column)
		{
			switch (column)
			{
				case 0:
					return "Position";

				case 1:
					return "Name";

				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
					return string.Empty;
			}
		}

		public override string GetColumnCaption(int column)
		{
			switch (column)
			{
				case 0:
					return "Position";

				case 1:
					return "Name";

				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
					return string.Empty;
			}
		}

		/// <summary>
		/// A null filter gives a new table over the same items, with this table as master.
		/// Otherwise the filter text is parsed into a LINQ transform over TPositionAndName, applied
		/// to the items, and the result is copied into an array for the new table.
		/// </summary>
		public override VirtualDataTable FilterData(string baseTableName, string filter)
		{
			if (filter == null) return new GsaslContext(baseTableName, this, EventsRate);
			TLinqFilterParser<TPositionAndName> filterParser = new TLinqFilterParser<TPositionAndName>(filter, new TLinqFieldDefinitions<TPositionAndName>(), TableName);
			Func<IQueryable<TPositionAndName>, IQueryable<TPositionAndName>> nev = filterParser.Parse();
			return new GsaslContext(baseTableName, this, nev(EventsRate.AsQueryable()).ToArray());
		}

	}

	/// <summary>
	/// Row state over the item array: RowCount is the number of items and values are read by row
	/// index.
	/// </summary>
	internal class ItemDto : VirtualDataTableState
	{
		private readonly TPositionAndName[] Items;

		public ItemDto(VirtualDataTable table, TPositionAndName[] items)
			: base(table)
		{
			Items = items;
		}

		public override int RowCount
		{
			get { return Items.Length; }
		}

		/// <summary>
		/// Column 0 returns the current row index from Position rather than the index stored in the
		/// item, so rows of a filtered table are numbered from 0 again; column 1 returns the item's
		/// name and any other column returns null.
		/// </summary>
		public override object GetValue(int column)
		{
			switch (column)
			{
				case 0:
					return Position;

				case 1:
					return Items[Position].Name;

				default:
					return null;
			}
		}

		/// <summary>
		/// Same mapping as the overload above, with the row passed in instead of read from
		/// Position.
		/// </summary>
		public override object GetValue(int position, int column)
		{
			switch (column)
			{
				case 0:
					return position;
                case 1:
					return Items[position].Name;

				default:
					return null;
			}
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

	}
	#endregion

	#region MongoDbUtils

	/// <summary>
	/// Joins several tables side by side: its columns are the first member's columns, then the
	/// second's, and so on, while the row count follows the longest member.
	/// </summary>
	internal class MongoUtils : VirtualDataTable
	{
		/// <summary>
		/// Members in column order; this order fixes the global column offset of each member.
		/// </summary>
		internal List<VirtualDataTable> UuidStandard;


		public MongoUtils(string tableName, VirtualDataTable masterData, VirtualDataTable[] tables)
			: base(tableName, masterData)
		{
			UuidStandard = new List<VirtualDataTable>(tables.Length);
			UuidStandard.AddRange(tables);
		}

		public override CultureInfo Locale
		{
			get
			{
				// Uses the first member's locale, so the list must hold at least one table.
				return UuidStandard[0].Locale;
			}
		}

		public override VirtualDataTableState CreateState(string prefix, TMasterDetailLink[] fields, TSplitLink totalPages)
		{
			return new RgbaFunction(this, UuidStandard, prefix, fields, totalPages);
		}

		public override int ColumnCount
		{
			get
			{
				// Sum of the members' column counts, e.g. members of 3 and 2 columns give 5.
				int count = 0;
				for (int i = 0; i < UuidStandard.Count;i++)
					count += UuidStandard[i].ColumnCount;
				return count;
			}
		}

		/// <summary>
		/// Resolves a name to a global column. For members A (3 columns) and B (2 columns), "B.x"
		/// where x is column 1 of B gives 3 + 1 = 4.
		/// </summary>
		public override int GetColumn(string columnName)
		{
			int separatorPos = columnName.IndexOf(".", StringComparison.Ordinal);
			// A dot after the first character marks a table-qualified name; no dot, or a dot in
			// first place, skips this branch.
			if (separatorPos > 0)
			{
				string baseTable = columnName.Substring(0, separatorPos);

                int firstColumn = 0;
				for (int i = 0; i < UuidStandard.Count; i++)
				{
					if (string.Equals(UuidStandard[i].TableName, baseTable, StringComparison.OrdinalIgnoreCase))
					{
						int idx = UuidStandard[i].GetColumn(columnName.Substring(separatorPos + 1));
						// If a member matches the prefix but lacks the column, the result is -1
						// and the unqualified search below is not tried.
						if (idx >= 0) return idx + firstColumn;
						else return -1;
					}
					firstColumn += UuidStandard[i].ColumnCount;
				}
			}

			// Unqualified search, also reached when no member matches the prefix: the full name is
			// tried on each member in order, and the first hit wins, offset by the columns of the
			// members before it.
			int col = 0;
			for (int i = 0; i < UuidStandard.Count; i++)
			{
				int idx = UuidStandard[i].GetColumn(columnName);
				if (idx >= 0) return idx + col;
				col += UuidStandard[i].ColumnCount;
			}

			return -1;
		}

		/// <summary>
		/// Removes each member's column count in turn until the remainder falls inside a member;
		/// with members of 3 and 2 columns, column 4 becomes column 1 of the second.
		/// </summary>
		public override string GetColumnName(int column)
		{
			int col = 0;
			for (int i = 0; i < UuidStandard.Count; i++)
			{
				if (column - col < UuidStandard[i].ColumnCount)
				{
					return UuidStandard[i].GetColumnName(column - col);
				}
				col += UuidStandard[i].ColumnCount;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
			return string.Empty;
	    }

		public override string GetColumnCaption(int column)
		{
			int col = 0;
			for (int i = 0; i < UuidStandard.Count; i++)
			{
				if (column - col < UuidStandard[i].ColumnCount)
				{
					return UuidStandard[i].GetColumnCaption(column - col);
				}
				col += UuidStandard[i].ColumnCount;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
			return string.Empty;
		}

		/// <summary>
		/// Turns a column of member number table into a global column, e.g. column 1 of member 1
		/// after a 3-column member gives 4; table numbers outside the list go to the base
		/// implementation.
		/// </summary>
		public override int GetFullDataSetColumn(int originalColumn, int table)
		{
			if (table < 0 || table >= UuidStandard.Count)
				return base.GetFullDataSetColumn(originalColumn, table);

			int col = 0;
			for (int i = 0; i < table; i++)
			{
				col += UuidStandard[i].ColumnCount;
			}

			return col + originalColumn;
		}

		public override int FullDataSetColumnCount(int table)
		{
			if (table < 0 || table >= UuidStandard.Count)
				return base.FullDataSetColumnCount(table);

			return UuidStandard[table].ColumnCount;
		}

		/// <summary>
		/// Returns a member's index by case-insensitive table name; null or empty gives -1, and a
		/// name that matches no member raises ErrInternal.
		/// </summary>
		public override int GetFullDataSetMapId(string tableName)
		{
			if (String.IsNullOrEmpty(tableName)) return -1;
			for (int i = 0; i < UuidStandard.Count; i++)
			{
				if (string.Equals(UuidStandard[i].TableName, tableName, StringComparison.OrdinalIgnoreCase)) return i;
			}

			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1;
		}
	}

	/// <summary>
	/// Ties one global column to its member's state and to the global number of that member's first
	/// column, so the member's own column is the global one minus FirstColumn.
	/// </summary>
	internal struct StartOption
	{
		public VirtualDataTableState State;
		public int FirstColumn;

		public StartOption(VirtualDataTableState state, int firstColumn)
		{
			State = state;
			FirstColumn = firstColumn;
		}
	}

	/// <summary>
	/// Row state for the side-by-side table, with one state per member that the rows step through
	/// together.
	/// </summary>
	internal class RgbaFunction : VirtualDataTableState
	{
		private readonly List<VirtualDataTableState> States;
		private readonly StartOption[] ColumnStates;
		/// <summary>
		/// Row count of the longest member; shorter members read as null past their end.
		/// </summary>
		private int FRowCount;

		public RgbaFunction(VirtualDataTable table, List<VirtualDataTable> tables, string tableName, TMasterDetailLink[] fields, TSplitLink totalPages): base(table)
		{
			States = new List<VirtualDataTableState>(tables.Count);
			// Sized from the joined table's ColumnCount, which is the sum of the member counts
			// filled in below.
			ColumnStates = new StartOption[table.ColumnCount];
			FRowCount = 0;

			// column holds the first global column of the current member and column2 the next
			// global slot to fill.
			int column = 0;
			int column2 = 0;
			for (int i = 0; i < tables.Count; i++)
			{
				States.Add(tables[i].CreateState(tableName, fields, totalPages));
				if (States[i].RowCount > FRowCount) FRowCount = States[i].RowCount;

				int colCount = tables[i].ColumnCount;
				for (int j = 0; j < colCount; j++)
				{
					// With members of 3 and 2 columns, slots 0 to 2 point at state 0 with
					// FirstColumn 0, and slots 3 and 4 point at state 1 with FirstColumn 3.
					ColumnStates[column2] = new StartOption(States[i], column);
					column2++;
				}
				column += colCount;
			}

		}

		public override int RowCount
		{
			get { return FRowCount; }
		}


		/// <summary>
		/// Out-of-range columns give a null state and -1 instead of an exception.
		/// </summary>
		private VirtualDataTableState GetStateForColumn(int column, out int firstColumn)
		{
			if (column < 0 || column >= ColumnStates.Length)
			{
				firstColumn = -1;
				return null;
			}

			firstColumn = ColumnStates[column].FirstColumn;
			return ColumnStates[column].State;			
		}

		public override object GetValue(int column)
		{
			int firstColumn;
			VirtualDataTableState state = GetStateForColumn(column, out firstColumn);
			if (state == null) return null;
			// A member already past its last row fills its part of the joined row with null.
			if (state.Eof())
			{
				return null;
			}
			return state.GetValue(column - firstColumn);
		}

		public override object GetValue(int position, int column)
		{
			int firstColumn;
			VirtualDataTableState state = GetStateForColumn(column, out firstColumn);
			if (state == null) return null;
			// Rows beyond a shorter member's count read as null.
			if (position >= state.RowCount) return null;

			return state.GetValue(position, column - firstColumn);
		}

		/// <summary>
		/// Resets every member state through GetChangesTo so that all of them start together.
		/// </summary>
		public override void MoveFirst()
		{
			for (int i = 0; i < States.Count; i++)
			{
				States[i].GetChangesTo();
			}
		}

		public override void MoveNext()
		{
			for (int i = 0; i < States.Count; i++)
			{
				// Members already at Eof are not moved, so a shorter member stays past its end
				// while the longer ones keep going.
				if (!States[i].Eof()) States[i].AddGotoOrigin();
			}
		}

		private int MaxRowCount()
		{
			int maxCount = 0;

			for (int i = 0; i < States.Count; i++)
			{
				int rowCount = States[i].RowCount;
				if (maxCount < rowCount) maxCount = rowCount;
			}

			return maxCount;
		}

		public override void MoveMasterRecord(TMasterDetailLink[] masterFields, TSplitLink totalPages)
		{
			for (int i = 0; i < States.Count; i++)
			{
				States[i].MoveMasterRecord(masterFields,totalPages);
			}

			// The master move can change each member's rows, so the joined count is worked out
			// again as the largest.
			FRowCount = MaxRowCount();
		}

		/// <summary>
		/// Largest filtered count among the members, the same longest-member rule that RowCount
		/// uses.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] masterFields)
		{
			int cnt = 0;
			for (int i = 0; i < States.Count; i++)
			{
				int rc = States[i].FilteredRowCount(masterFields);
				if (cnt < rc) cnt = rc;
			}

			return cnt;
		}

		/// <summary>
		/// Disposes the member states that the constructor created.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				foreach (var data in States)
				{
					if (data != null) data.Dispose();
				}
			}
		}
	}

	/// <summary>
	/// Name and caption of one column of the stacked table.
	/// </summary>
	internal struct Grouping
	{
		public string FieldName;
		public string Caption;

		public Grouping(string fieldName, string caption)
		{
			Caption = caption;
			FieldName = fieldName;
		}
	}

	/// <summary>
	/// Stacks several tables one after another into one table whose columns are the distinct column
	/// names of all members.
	/// </summary>
	internal class AudienceScope : VirtualDataTable
	{
		/// <summary>
		/// Members in stacking order; the first member's rows come first.
		/// </summary>
		internal List<VirtualDataTable> FConstant;
		private Grouping[] Columns;
		private Dictionary<string, int> ColumnIndex;

		public AudienceScope(string tableName, VirtualDataTable masterData, VirtualDataTable[] tables)
			: base(tableName, masterData)
		{
			FConstant = new List<VirtualDataTable>(tables.Length);
			FConstant.AddRange(tables);
			BuildColumns();
	}

		/// <summary>
		/// Names are compared without case and numbered in the order first seen, and the caption
		/// comes from the first member that has the name. For members A (Id, Name) and B (name,
		/// Price), this gives Id 0, Name 1 and Price 2.
		/// </summary>
		private void BuildColumns()
		{
			ColumnIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			List<Grouping> columns = new List<Grouping>();
			for (int i = 0; i < FConstant.Count; i++)
			{
				for (int j = 0, m = FConstant[i].ColumnCount; j < m; j++)
				{
					string columnName = FConstant[i].GetColumnName(j);

					if (!ColumnIndex.ContainsKey(columnName))
					{
						ColumnIndex.Add(columnName, ColumnIndex.Count);
						columns.Add(new Grouping(columnName, FConstant[i].GetColumnCaption(j)));
					}
				}
			}
			Columns = columns.ToArray();
        }

		public override CultureInfo Locale
		{
			get
			{
				return FConstant[0].Locale;
			}
		}

		public override VirtualDataTableState CreateState(string prefix, TMasterDetailLink[] fields, TSplitLink totalPages)
		{
			return new CaseBlock(this, Columns, FConstant, prefix, fields, totalPages);
		}

		public override int ColumnCount
		{
			get
			{
				return Columns.Length;
			}
		}

		public override int GetColumn(string columnName)
		{
			int found;
			// An unknown name gives -1, not an exception.
			if (ColumnIndex.TryGetValue(columnName, out found)) return found;

			return -1;
		}

		public override string GetColumnName(int column)
		{
			if (column >= 0 && column <  Columns.Length)
			{
				return Columns[column].FieldName;
			}		
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
			return string.Empty;
		}

		public override string GetColumnCaption(int column)
		{
			if (column >= 0 && column < Columns.Length)
			{
				return Columns[column].Caption;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
			return string.Empty;
		}
	}

	/// <summary>
	/// Row state for the stacked table: rows run through the first member's rows, then the next
	/// member's, and each union column is mapped by name to a column of the current member.
	/// </summary>
	internal class CaseBlock : VirtualDataTableState
	{
		private readonly List<VirtualDataTableState> States;
		private readonly Grouping[] Columns;

		private int FRowCount;
		/// <summary>
		/// CurrentTable is the member being walked, and CurrentColumns maps union columns to that
		/// member's columns, with -1 where the member lacks the name; MoveFirst sets both.
		/// </summary>
		private int CurrentTable;
		private int[] CurrentColumns;

		public CaseBlock(VirtualDataTable table, Grouping[] columns, List<VirtualDataTable> tables, string prefix, TMasterDetailLink[] fields, TSplitLink totalPages) : base(table)
		{
			States = new List<VirtualDataTableState>(tables.Count);
			Columns = columns;

			for (int i = 0; i < tables.Count; i++)
			{
				States.Add(tables[i].CreateState(prefix, fields, totalPages));
			}
			// Total rows are the sum of the member rows, e.g. 3 + 4 = 7.
			RecalcCount();
		}

		public override int RowCount
		{
			get { return FRowCount; }
		}


		/// <summary>
		/// Reads from the current member, so MoveFirst must run first to set CurrentColumns; a
		/// union column that the member lacks gives null.
		/// </summary>
		public override object GetValue(int column)
		{
			VirtualDataTableState state = States[CurrentTable];
			if (state == null) return null;
			if (state.Eof())
			{
				return null;
			}
			if (CurrentColumns[column] < 0) return null;
			return state.GetValue(CurrentColumns[column]);
		}

		/// <summary>
		/// Finds the member that holds the absolute row and reads that member's local row; a column
		/// the member lacks gives null.
		/// </summary>
		public override object GetValue(int position, int column)
		{
			int startRow;
			int[] importColumn;
			VirtualDataTableState state = FindState(position, out startRow, out importColumn);
			if (state == null) return null;
			if (state.Eof())
			{
				return null;
			}

			if (importColumn[column] < 0) return null;
			return state.GetValue(position - startRow, importColumn[column]);
		}

		/// <summary>
		/// With members of 3 and 4 rows, position 5 fails 5 &lt; 3; with startRow 3 it then passes
		/// 2 &lt; 4, giving member 1, startRow 3 and local row 2. A position past all rows leaves
		/// state null with an empty map.
		/// </summary>
		private VirtualDataTableState FindState(int position, out int startRow, out int[] importColumn)
		{
			VirtualDataTableState state = null;
			startRow = 0;
			for (int i = 0; i < States.Count; i++)
			{
				int RowCount = States[i].RowCount;
				if (position - startRow < RowCount)
				{
					state = States[i];
					break;
				}
				startRow += RowCount;
			}

			importColumn = GetColumnMap(state);
			return state;
		}

		/// <summary>
		/// Starts at member 0 and passes over members with no rows, resetting each one it reaches;
		/// if every member is empty it stops on the last one. The column map is then built for the
		/// member it lands on.
		/// </summary>
		public override void MoveFirst()
		{
			CurrentTable = 0;
			States[0].GetChangesTo();
			while (States[CurrentTable].RowCount == 0 && CurrentTable < States.Count - 1)
			{
				CurrentTable++;
				States[CurrentTable].GetChangesTo();
			}
			UpdateCurrentColumns();
		}

		/// <summary>
		/// Moves within the current table until its last row. It then switches to the next table
		/// with rows, rebuilds the column map for it and moves that table to its first row. On the
		/// last row of the last table nothing changes.
		/// </summary>
		public override void MoveNext()
		{
			if (States[CurrentTable].Position < States[CurrentTable].RowCount - 1)
			{
				States[CurrentTable].AddGotoOrigin();
			}
			else
			{
				while (CurrentTable < States.Count - 1)
				{
					CurrentTable++;
					// The map is rebuilt before the member is reset; if every later member is
					// empty, the walk ends on the last member.
					UpdateCurrentColumns();
					States[CurrentTable].GetChangesTo();
					if (States[CurrentTable].RowCount > 0) break;
				}
			}
		}

		private void UpdateCurrentColumns()
		{
			CurrentColumns = GetColumnMap(States[CurrentTable]);
		}

		/// <summary>
		/// Looks up each union column name in the member's own table; a null state gives an empty
		/// map.
		/// </summary>
		private int[] GetColumnMap(VirtualDataTableState state)
		{
			if (state == null) return new int[0];
			int[] ret = new int[Columns.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = state.TableData.GetColumn(Columns[i].FieldName);
			}

			return ret;
		}

		/// <summary>
		/// Each member follows the new master record, then the total row count is summed again.
		/// </summary>
		public override void MoveMasterRecord(TMasterDetailLink[] masterFields, TSplitLink totalPages)
		{
			for (int i = 0; i < States.Count; i++)
			{
				States[i].MoveMasterRecord(masterFields, totalPages);
			}

			RecalcCount();
		}

		private void RecalcCount()
		{
			FRowCount = 0;
			for (int i = 0; i < States.Count; i++)
			{
				FRowCount += States[i].RowCount;
			}
		}

		/// <summary>
		/// Sum of the members' filtered counts, the same stacking rule that RowCount uses.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] masterFields)
		{
			int cnt = 0;
			for (int i = 0; i < States.Count; i++)
			{
				cnt += States[i].FilteredRowCount(masterFields);
			}
            return cnt;
		}

		/// <summary>
		/// Disposes the member states that the constructor created.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				foreach (var data in States)
				{
					if (data != null) data.Dispose();
				}
			}
		}
	}


	/// <summary>
	/// LINQ-backed table that keeps its own type for the tables it derives and returns VenueSearch
	/// states.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("Part of FlexCelReport")]
	[System.Diagnostics.CodeAnalysis.RequiresDynamicCode("Part of FlexCelReport")]
	internal class DesiredData<T> : TLinqDataTable<T>
	{
		public DesiredData(string baseTableName, VirtualDataTable masterData, IQueryable<T> query)
			: base(baseTableName, masterData, query)
		{
		}

		public DesiredData(string baseTableName, VirtualDataTable masterData, IQueryable<T> query, TLinqDataTable<T> data, string[] f) : base(baseTableName, masterData, query, data, f)
		{
		}

		/// <summary>
		/// Derived tables are built as DesiredData&lt;T&gt;, so they also return VenueSearch
		/// states.
		/// </summary>
		protected override VirtualDataTable CreateNewDataTable(string baseTableName, VirtualDataTable masterData,
			IQueryable<T> query, TLinqDataTable<T> data, string[] f)
		{
			return new DesiredData<T>(baseTableName, masterData, query, data, f);
		}

		/// <summary>
		/// Passes this table's query, field definitions and filters to the state, together with the
		/// master links and the split link.
		/// </summary>
		public override VirtualDataTableState CreateState(string prefix, TMasterDetailLink[] fields, TSplitLink totalPages)
		{
			return new VenueSearch<T>(this, Data, Fields, Filters, prefix, fields, totalPages);
		}
	}


	/// <summary>
	/// State that adds nothing to TLinqDataTableState&lt;T&gt;; all row walking comes from the base
	/// class.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("Part of FlexCelReport")]
	[System.Diagnostics.CodeAnalysis.RequiresDynamicCode("Part of FlexCelReport")]
	internal class VenueSearch<T> : TLinqDataTableState<T>
	{
		public VenueSearch(VirtualDataTable table, IQueryable<T> data, TLinqFieldDefinitions<T> fields, string[] filters, string filterPrefix, TMasterDetailLink[] masterFields, TSplitLink totalPages) : base(table, data, fields, filters, filterPrefix, masterFields, totalPages)
		{
		}
	}
	#endregion
}
