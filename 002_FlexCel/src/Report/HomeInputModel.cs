/*
 * Exposes several data tables to the report engine as one table, in two ways. HomeInputModel with
 * JoinedDataTableState places the sources side by side, so the columns of each source follow those
 * of the previous one and all sources advance together row by row. ObjectUtils with
 * UnionDataTableState stacks the sources, so its rows are the rows of each source in turn under a
 * shared set of column names. Each table object creates its state object, and that state builds
 * one child state per source and forwards navigation, master-detail moves and disposal to all of
 * them.
 */
using System;

using FlexCel.Core;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// Represents a join of several VirtualDataTables.
	/// </summary>
	internal class HomeInputModel: VirtualDataTable
	{
		/// <summary>
		/// Source tables in join order, and this order sets the column layout: the columns of
		/// source i start after the summed ColumnCount of every earlier source.
		/// </summary>
		internal List<VirtualDataTable> RelocCrc;

		/// <summary>
		/// Creates a new VirtualDataTable that is the result of a join between several VirtualDataTables.
		/// </summary>
		/// <param name="name">Name of the joined table.</param>
		/// <param name="parentFields">Parent fields used for master detail filtering.</param>
		/// <param name="dataTables">VirtualDataTables to join.</param>
		public HomeInputModel(string name, VirtualDataTable parentFields, VirtualDataTable[] dataTables): base(name, parentFields)
		{
			RelocCrc = new List<VirtualDataTable>(dataTables.Length);
			RelocCrc.AddRange(dataTables);
		}

		/// <summary>
		/// Taken from the first source, so an empty source list makes this throw.
		/// </summary>
		public override System.Globalization.CultureInfo Locale
		{
			get
			{
				return RelocCrc[0].Locale;
			}
		}

		public override VirtualDataTableState CreateState(string propertyPath, TMasterDetailLink[] masterDetailLinks, TSplitLink modelLink)
		{
			return new JoinedDataTableState(this, RelocCrc, propertyPath, masterDetailLinks, modelLink);
		}

		/// <summary>
		/// Sum of all source column counts, for example 3 + 2 = 5 for two sources.
		/// </summary>
		public override int ColumnCount
		{
			get 
			{
				int colCount = 0;
				for (int i = 0; i < RelocCrc.Count; i++)
				{
					colCount += RelocCrc[i].ColumnCount;
				}
				return colCount;
			}
		}

		/// <summary>
		/// A name such as "B.X" is first resolved inside the source whose TableName is "B",
		/// ignoring case. With sources A (3 columns) and B (2 columns), where X is column 1 of B,
		/// the result is 3 + 1 = 4.
		/// </summary>
		public override int GetColumn(string columnName)
		{
			int dot = columnName.IndexOf(".", StringComparison.Ordinal);
			// A dot at position 0 is not read as a table prefix, so such names only go through the
			// plain search below.
			if (dot > 0)
			{
				string tableName = columnName.Substring(0, dot);
				int stc = 0;
				for (int i = 0; i < RelocCrc.Count; i++)
				{
					if (string.Equals(RelocCrc[i].TableName, tableName, StringComparison.OrdinalIgnoreCase))
					{
						int c = RelocCrc[i].GetColumn(columnName.Substring(dot + 1));
						if (c >= 0) return c + stc;
						// Once the prefix names a source, a missing column returns -1 here without
						// trying the plain search.
						return -1;
					}
					stc += RelocCrc[i].ColumnCount;
				}
			}

			// Plain search: the first source that knows the name wins, and its local index is
			// shifted by the widths of the earlier sources.
			int index = 0;
			for (int i = 0; i < RelocCrc.Count; i++)
			{
				int c = RelocCrc[i].GetColumn(columnName);
				if (c >= 0) return c + index;
				index += RelocCrc[i].ColumnCount;
			}
			return -1;
		}

		/// <summary>
		/// Walks the sources and subtracts their widths. With widths 3 and 2, index 4 skips A (4
		/// &lt; 3 fails) and becomes column 1 of B.
		/// </summary>
		public override string GetColumnName(int index)
		{
			int colCount = 0;
			for (int i = 0; i < RelocCrc.Count; i++)
			{
				if (index - colCount < RelocCrc[i].ColumnCount) 
					return RelocCrc[i].GetColumnName(index - colCount);
				colCount += RelocCrc[i].ColumnCount;
			}
			// Reached when the index is at or past the total column count.
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, index);
			return string.Empty;
		}

		public override string GetColumnCaption(int index)
		{
			int colCount = 0;
			for (int i = 0; i < RelocCrc.Count; i++)
			{
				if (index - colCount < RelocCrc[i].ColumnCount) 
					return RelocCrc[i].GetColumnCaption(index - colCount);
				colCount += RelocCrc[i].ColumnCount;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, index);
			return string.Empty;
		}

		/// <summary>
		/// For a valid source index, the result is the column offset where that source starts plus
		/// the local column. Other indexes defer to the base class.
		/// </summary>
		public override int GetFullDataSetColumn(int column, int tableIndex)
		{
			if (tableIndex < 0 || tableIndex >= RelocCrc.Count) return base.GetFullDataSetColumn(column, tableIndex);

			int colCount = 0;
			for (int i = 0; i < tableIndex; i++)
			{
				colCount += RelocCrc[i].ColumnCount;
			}				
			return colCount + column;
		}

		public override int FullDataSetColumnCount(int tableIndex)
		{
			if (tableIndex < 0 || tableIndex >= RelocCrc.Count) return base.FullDataSetColumnCount(tableIndex);

			return RelocCrc[tableIndex].ColumnCount;
		}

		/// <summary>
		/// The map id is the position of the source whose TableName matches, ignoring case. Null or
		/// empty gives -1, and a name matching no source raises an internal error.
		/// </summary>
		public override int GetFullDataSetMapId(string profileName)
		{
			if (string.IsNullOrEmpty(profileName)) return -1;

			for (int i = 0; i < RelocCrc.Count; i++)
			{
				if (string.Equals(RelocCrc[i].TableName, profileName, StringComparison.OrdinalIgnoreCase)) return i;
			}	

			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1;
		}
	}

	/// <summary>
	/// Tells, for one joined column, which child state holds it and at what joined index that
	/// child's columns begin.
	/// </summary>
	internal struct ColumnSource
	{
		public VirtualDataTableState Table;
		public int ColumnOffset;

		public ColumnSource(VirtualDataTableState table, int columnOffset)
		{
			Table = table;
			ColumnOffset = columnOffset;
		}
	}

	/// <summary>
	/// Walks all child states in step, so joined row n holds row n of every source.
	/// </summary>
	internal class JoinedDataTableState: VirtualDataTableState
	{
		private readonly List<VirtualDataTableState> tableStates;
		private readonly ColumnSource[] columnSources;
		/// <summary>
		/// Row count of the longest source. Shorter sources give null once they run out of rows.
		/// </summary>
		private int maxRowCount = 0;

		/// <summary>
		/// Builds a flat lookup with one entry per joined column, so a column index reaches its
		/// source without scanning.
		/// </summary>
		public JoinedDataTableState(VirtualDataTable dataTable, List<VirtualDataTable> originalDataTables, string fieldDataPath, TMasterDetailLink[] parentTableLinks, TSplitLink dataTableModelLink)
			: base(dataTable)
		{
			tableStates = new List<VirtualDataTableState>(originalDataTables.Count);
			columnSources = new ColumnSource[dataTable.ColumnCount];

			int sumCols = 0;
			int sumRows = 0;
			for (int i = 0; i < originalDataTables.Count; i++)
			{
				tableStates.Add(originalDataTables[i].CreateState(fieldDataPath, parentTableLinks, dataTableModelLink));
				if (tableStates[i].RowCount > maxRowCount) maxRowCount = tableStates[i].RowCount;
				int cc = originalDataTables[i].ColumnCount;
				for (int j = 0; j < cc; j++)
				{
					// With widths 3 and 2, entries 0-2 get offset 0 for the first state and
					// entries 3-4 get offset 3 for the second.
					columnSources[sumRows] = new ColumnSource(tableStates[i], sumCols);
					sumRows++;
				}
				sumCols += cc;
			}

		}

		public override int RowCount
		{
			get
			{
				
				// This value is computed when the state is built and recomputed after a master
				// record move.
				return maxRowCount;
			}
		}

		/// <summary>
		/// Out-of-range columns return null with a correction of -1, and callers then return null.
		/// </summary>
		private VirtualDataTableState FindTable(int index, out int columnCorrection)
		{
			if (index < 0 || index >= columnSources.Length) {columnCorrection = -1; return null;}


			columnCorrection = columnSources[index].ColumnOffset;
			return columnSources[index].Table; 
		}

		public override object GetValue(int column)
		{
			int newColIndex;

			VirtualDataTableState table = FindTable(column, out newColIndex);
			if (table == null) return null;
			if (table.Eof()) return null;
			// Subtracting the start offset turns the joined column into the source's own column.
			return table.GetValue(column - newColIndex);
		}

		public override object GetValue(int row, int column)
		{
			int newColIndex;

			VirtualDataTableState table = FindTable(column, out newColIndex);
			if (table == null) return null;
			// Rows past this source's own count read as null, because RowCount is the maximum over
			// all sources.
			if (row >= table.RowCount) return null;
			
			return table.GetValue(row, column - newColIndex);
		}

		public override void MoveFirst()
		{
			for (int i = 0; i < tableStates.Count; i++)
			{
				tableStates[i].MoveFirst();
			}
		}

		/// <summary>
		/// Every source that has not reached Eof calls ApplyModifiers, while exhausted ones stay
		/// put, and later reads from them give null.
		/// </summary>
		public override void MoveNext()
		{
			for (int i = 0; i < tableStates.Count; i++)
			{
				if (!tableStates[i].Eof()) tableStates[i].ApplyModifiers();
			}
		}

		private int GetMaxRowCount()
		{
			int chosenCount = 0;
			for (int i = 0; i < tableStates.Count; i++)
			{
				int rc = tableStates[i].RowCount;
				if (chosenCount < rc ) chosenCount = rc;
			}
			return chosenCount;
		}

		/// <summary>
		/// A master move can change every child's row count, so the maximum is recomputed
		/// afterwards.
		/// </summary>
		public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink remoteTableLink)
		{
			for (int i = 0; i < tableStates.Count; i++)
			{
				tableStates[i].MoveMasterRecord(masterDetailLinks, remoteTableLink);
			}
			maxRowCount = GetMaxRowCount();
		}

		/// <summary>
		/// Uses the largest filtered count, as RowCount does, not the sum.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
		{
			int chosenCount = 0;
			for (int i = 0; i < tableStates.Count; i++)
			{
				int rc = tableStates[i].FilteredRowCount(masterDetailLinks);				
				if (chosenCount < rc) chosenCount = rc;
			}
			return chosenCount;
		}

		/// <summary>
		/// Child states were created by this state, so it disposes them here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				foreach (VirtualDataTableState table in tableStates)
				{
					if (table != null)
						table.Dispose();
				}
			}			
		}
	}

	/// <summary>
	/// Name and caption of one column in the union.
	/// </summary>
	internal struct ColumnInfo
	{
		public string Name;
		public string Caption;

		public ColumnInfo(string columnName, string columnCaption)
		{
			Caption = columnCaption;
			Name = columnName;
		}
	}

	/// <summary>
	/// Represents a join of several VirtualDataTables. The join does not follow a master detail relation.
	/// </summary>
	internal class ObjectUtils: VirtualDataTable
	{
		/// <summary>
		/// Source tables in the order their rows are stacked.
		/// </summary>
		internal List<VirtualDataTable> Mention;

		/// <summary>
		/// Union columns in order of first appearance across the sources.
		/// </summary>
		private ColumnInfo[] columns;
		/// <summary>
		/// Maps a column name, ignoring case, to its position in columns.
		/// </summary>
		private Dictionary<string, int> columnIndexes;
		/// <summary>
		/// Creates a new VirtualDataTable that is the result of a join between several VirtualDataTables.
		/// </summary>
		/// <param name="name">Name of the joined table.</param>
		/// <param name="preFilterFields">Fields used for prefiltering.</param>
		/// <param name="dataTables">VirtualDataTables to join.</param>
		public ObjectUtils(string name, VirtualDataTable preFilterFields, VirtualDataTable[] dataTables): base(name, preFilterFields)
		{
			Mention = new List<VirtualDataTable>(dataTables.Length);
			Mention.AddRange(dataTables);
			BuildColumns();

		}

		/// <summary>
		/// Merges column names across sources, keeping the first caption seen. Sources (Id, Name)
		/// and (id, Price) give Id=0, Name=1, Price=2, because "id" matches "Id".
		/// </summary>
		private void BuildColumns()
		{
			columnIndexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			List<ColumnInfo> newCols = new List<ColumnInfo>();
			for (int i = 0; i < Mention.Count; i++)
			{
				int cc = Mention[i].ColumnCount;
				for (int j = 0; j < cc; j++)
				{
					string columnName = Mention[i].GetColumnName(j);
					if (!columnIndexes.ContainsKey(columnName))
					{
						columnIndexes.Add(columnName, columnIndexes.Count);
						newCols.Add(new ColumnInfo(columnName, Mention[i].GetColumnCaption(j)));
					}
				}
			}
			columns = newCols.ToArray();
		}

		public override System.Globalization.CultureInfo Locale
		{
			get
			{
				return Mention[0].Locale;
			}
		}

		public override VirtualDataTableState CreateState(string profilePath, TMasterDetailLink[] masterDetailLinks, TSplitLink preFilterLink)
		{
			return new UnionDataTableState(this, columns, Mention, profilePath, masterDetailLinks, preFilterLink);
		}

		public override int ColumnCount
		{
			get
			{
				return columns.Length;
			}
		}

		public override int GetColumn(string name)
		{
			int ret;
			if (columnIndexes.TryGetValue(name, out ret)) return ret;
			return -1;
		}

		public override string GetColumnName(int index)
		{
			if (index >= 0 && index < columns.Length) return columns[index].Name;
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, index);
			return string.Empty;
		}

		public override string GetColumnCaption(int index)
		{
			if (index >= 0 && index < columns.Length) return columns[index].Caption;
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, index);
			return string.Empty;
		}
	}

	/// <summary>
	/// Reads the sources one after another. Each union column is mapped by name into the current
	/// source's columns.
	/// </summary>
	internal class UnionDataTableState: VirtualDataTableState
	{
		private readonly List<VirtualDataTableState> tableStates;
		private readonly ColumnInfo[] columns;
		/// <summary>
		/// Sum of the child row counts, kept current by CountRows.
		/// </summary>
		private int totalRowCount = 0;
		/// <summary>
		/// Index of the source that the cursor is reading.
		/// </summary>
		private int currentTable = 0;
		/// <summary>
		/// For each union column, the matching column of the current source, or -1 when that source
		/// lacks it.
		/// </summary>
		private int[] currentColumnMap;

		public UnionDataTableState(VirtualDataTable dataTable, ColumnInfo[] currentCols, List<VirtualDataTable> originalDataTables, string fieldDataPath, TMasterDetailLink[] parentTableLinks, TSplitLink prefilterLinks)
			: base(dataTable)
		{
			tableStates = new List<VirtualDataTableState>(originalDataTables.Count);
			columns = currentCols;
			for (int i = 0; i < originalDataTables.Count; i++)
			{
				tableStates.Add(originalDataTables[i].CreateState(fieldDataPath, parentTableLinks, prefilterLinks));
			}
			// Called after the states are added, and recounted again by MoveMasterRecord.
			CountRows();
		}

		public override int RowCount
		{
			get
			{
				return totalRowCount;
			}
		}

		public override object GetValue(int column)
		{
			
			VirtualDataTableState dataTable = tableStates[currentTable];
			if (dataTable == null) return null;
			if (dataTable.Eof()) return null;
			// A union column that this source lacks reads as null.
			if (currentColumnMap[column] < 0) return null;
			return dataTable.GetValue(currentColumnMap[column]);
		}

		public override object GetValue(int row, int column)
		{
			int newRowIndex;
			int[] cols;

			VirtualDataTableState dataTable = FindTable(row, out newRowIndex, out cols);
			if (dataTable == null) return null;
			if (dataTable.Eof()) return null;

			if (cols[column] < 0) return null;			
			return dataTable.GetValue(row - newRowIndex, cols[column]);
		}

		/// <summary>
		/// Turns a union row into a source and that source's start row. With row counts 2 and 3,
		/// row 3 skips the first source (3 &lt; 2 fails, correction 2) and is local row 1 of the
		/// second.
		/// </summary>
		private VirtualDataTableState FindTable(int index, out int correctionIndex, out int[] correctionColumn)
		{
			VirtualDataTableState ret = null;
			correctionIndex = 0;
			for (int i = 0; i < tableStates.Count; i++)
			{
				int rc = tableStates[i].RowCount;
				if (index - correctionIndex < rc)
				{
					ret = tableStates[i];
                    break;
				}
				correctionIndex += rc;
			}
			correctionColumn = GetColumnMap(ret);
			return ret;
		}

		/// <summary>
		/// Skips leading sources that have no rows, but stops at the last source even if it is
		/// empty.
		/// </summary>
		public override void MoveFirst()
		{
			currentTable = 0;
			tableStates[0].MoveFirst();
			while (tableStates[currentTable].RowCount == 0 && currentTable < tableStates.Count - 1)
			{
				currentTable++;
				tableStates[currentTable].MoveFirst();
			}
			UpdateColumnMap();
		}

		public override void MoveNext()
		{
			// Advances inside the current source until its last row, then moves to the next
			// source with rows. On the last row of the last source nothing changes.
			if (tableStates[currentTable].Position < tableStates[currentTable].RowCount -1)
			{
				tableStates[currentTable].ApplyModifiers();
				return;
			}
			// Moves on to the next source, refreshes the column map and rewinds that source,
			// stopping at the first one with rows.
			while (currentTable < tableStates.Count - 1)
			{
				currentTable++;
				UpdateColumnMap();
				tableStates[currentTable].MoveFirst();
				if (tableStates[currentTable].RowCount > 0) break;
			}
		}

		private void UpdateColumnMap()
		{
			currentColumnMap = GetColumnMap(tableStates[currentTable]);
		}

		/// <summary>
		/// Resolves each union column name against the table's own data by name, which gives -1
		/// when absent.
		/// </summary>
		private int[] GetColumnMap(VirtualDataTableState table)
		{
			if (table == null) return FlexCel.Core.ValidateResult.GetStringIndex<int>();
			int[] ret = new int[columns.Length];

			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = table.TableData.GetColumn(columns[i].Name);
			}				
				 
			return ret;
		}

		/// <summary>
		/// Row counts can change after a master move, so the total is recounted.
		/// </summary>
		public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink remoteTableLink)
		{
			for (int i = 0; i < tableStates.Count; i++)
			{
				tableStates[i].MoveMasterRecord(masterDetailLinks, remoteTableLink);
			}
			CountRows();
		}

		private void CountRows()
		{
			totalRowCount = 0;
			for (int i = 0; i < tableStates.Count; i++)
			{
				totalRowCount += tableStates[i].RowCount;
			}
		}

		/// <summary>
		/// Sums the filtered counts, to match the stacked layout.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] prefilterLinks)
		{
			int r = 0;
			for (int i = 0; i < tableStates.Count; i++)
			{
				r += tableStates[i].FilteredRowCount(prefilterLinks);
			}
			return r;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				foreach (VirtualDataTableState table in tableStates)
				{
					if (table != null)
						table.Dispose();
				}
			}			
		}

	}	
}
