/*
 * Stacks the rows of several report tables one after another into a single table.
 * TAppendedDataTable collects every distinct column name, ignoring case, in the order first met,
 * and takes the caption from the first table that has it. TAppendedDataTableState creates one
 * child state per table and treats their rows as one sequence. For the table being read, it keeps
 * a map from each appended column to that table's own column, or -1 when the table lacks it, which
 * then reads as null. Row counts add up across the children.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region TAppendedDataTable
    /// <summary>
    /// A DataTable that appends the rows of several tables, matching their columns by name.
    /// </summary>
	internal class TAppendedDataTable: VirtualDataTable
	{
		internal List<VirtualDataTable> Tables;
		/// <summary>
		/// Appended columns in index order; each Name is also a key in ColumnIndex mapped to the
		/// same position.
		/// </summary>
		private TAppendedColumn[] Columns;
		private Dictionary<string, int> ColumnIndex;

		public TAppendedDataTable(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable[] aTables) : base(aTableName, aCreatedBy) 
		{
			Tables = new List<VirtualDataTable>(aTables.Length);
			Tables.AddRange(aTables);			
			BuildColumns();
		}

		/// <summary>
		/// The dictionary count at insertion gives consecutive indices that match the order of the
		/// names list. A name repeated in a later table, even with other casing, keeps its first
		/// index and caption. With tables (Id, Name) and (id, Price), the columns are Id, Name,
		/// Price.
		/// </summary>
		private void BuildColumns()
		{
			ColumnIndex = new Dictionary<string, int> (StringComparer.OrdinalIgnoreCase); 
			List<TAppendedColumn> names = new List<TAppendedColumn>();
			for (int i = 0; i < Tables.Count; i++)
			{
				int cols = Tables[i].ColumnCount;
				for (int j = 0; j < cols; j++)
				{
					string col = Tables[i].GetColumnName(j);
					if (!ColumnIndex.ContainsKey(col)) 
					{
						ColumnIndex.Add(col, ColumnIndex.Count);
						names.Add(new TAppendedColumn(col, Tables[i].GetColumnCaption(j)));
					}
				}
			}

			Columns = names.ToArray();
		}

		/// <summary>
		/// The first table's locale is used, so the list must not be empty.
		/// </summary>
		public override CultureInfo Locale
		{
			get
			{
				return Tables[0].Locale;
			}
		}

		public override VirtualDataTableState CreateState(string Sort, TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
		{
			return new TAppendedDataTableState(this, Columns, Tables, Sort, MasterDetailLinks, SplitLink);
		}

		public override int ColumnCount
		{
			get
			{
				return Columns.Length;
			}					
		}

		/// <summary>
		/// Lookups ignore case because of the dictionary's comparer; unknown names give -1.
		/// </summary>
		public override int GetColumn(string ColumnName)
		{
			int ret;
			if (ColumnIndex.TryGetValue(ColumnName, out ret)) return ret;
			return -1;
		}

		public override string GetColumnName(int ColumnIndexValue)
		{
			if (ColumnIndexValue >= 0 && ColumnIndexValue < Columns.Length) return Columns[ColumnIndexValue].Name;
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndexValue);
			return string.Empty;
		}

		public override string GetColumnCaption(int ColumnIndexValue)
		{
			if (ColumnIndexValue >= 0 && ColumnIndexValue < Columns.Length) return Columns[ColumnIndexValue].Caption;
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndexValue);
			return string.Empty;
		}
	}
	#endregion //TAppendedDataTable

	#region TAppendedColumn
	internal struct TAppendedColumn
	{
		public string Name;
		public string Caption;

		public TAppendedColumn(string aName, string aCaption)
		{
			Caption = aCaption;
			Name = aName;
		}
	}
	#endregion //TAppendedColumn

	#region TAppendedDataTableState
	internal class TAppendedDataTableState: VirtualDataTableState 
	{
		private readonly List<VirtualDataTableState> States;
		private readonly TAppendedColumn[] Columns;

		/// <summary>
		/// Sum of the child row counts, recalculated after MoveMasterRecord.
		/// </summary>
		private int TotalRowCount;
		/// <summary>
		/// Index of the child state used for sequential reads.
		/// </summary>
		private int CurrentTable;

		/// <summary>
		/// For the current child, entry i is that table's column index for appended column i, or
		/// negative when the column is missing.
		/// </summary>
		private int[] CurrentColumnMap;

		public TAppendedDataTableState(VirtualDataTable aTableData, TAppendedColumn[] aColumns, List<VirtualDataTable> aTables, string Sort, TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink) : base(aTableData) 
		{
			States = new List<VirtualDataTableState>(aTables.Count);
			Columns = aColumns;
			for(int i = 0; i < aTables.Count; i++)
			{
				States.Add(aTables[i].CreateState(Sort, MasterDetailLinks, SplitLink));
			}
			CalcRowCount();
		}

		public override int RowCount
		{
			get
			{
				return TotalRowCount;
			}
		}

		/// <summary>
		/// Sequential read from the current child through the current column map.
		/// </summary>
		public override object GetValue(int Column)
		{
			VirtualDataTableState aState = States[CurrentTable];
			if (aState == null) return null;
			if (aState.Eof()) return null;

			if (CurrentColumnMap[Column] < 0) return null;
			return aState.GetValue(CurrentColumnMap[Column]);
		}

		/// <summary>
		/// Random access: finds the child that holds Row, builds a column map for it on each call,
		/// then reads that child's local row.
		/// </summary>
		public override object GetValue(int Row, int Column)
		{
			int pos;
			int[] cols;
			VirtualDataTableState aState = GetStateForRow(Row, out pos, out cols);
			if (aState == null) return null;
			if (aState.Eof()) return null;

			if (cols[Column] < 0) return null;
			return aState.GetValue(Row - pos, cols[Column]);
		}

		/// <summary>
		/// Walks the child row counts as running totals. With children of 4 and 3 rows, row 5 lands
		/// in the second child with offset 4, local row 1. A row past the total leaves Result null.
		/// </summary>
		private VirtualDataTableState GetStateForRow(int Row, out int RowOffset, out int[] ColumnMap)
		{
			VirtualDataTableState Result = null;
			RowOffset = 0; 
			for(int i = 0; i < States.Count; i++)
			{
				int count = States[i].RowCount;
				if (Row - RowOffset < count) 
				{
					Result = States[i];
					break;
				}
				RowOffset += count;

			}
			ColumnMap = GetColumnMap(Result);

			return Result;
		}

		/// <summary>
		/// Starts at the first child and skips empty ones, stopping at the last child even when it
		/// is empty; CheckChecksum runs on each child visited.
		/// </summary>
		public override void MoveFirst()
		{
			CurrentTable = 0;
			States[0].CheckChecksum();
			while (States[CurrentTable].RowCount == 0 && CurrentTable < States.Count - 1)
			{
				CurrentTable++;
				States[CurrentTable].CheckChecksum();
			}
			UpdateColumnMap();

		}

		/// <summary>
		/// Advances within the current child while rows remain. After its last row, it moves to the
		/// next non-empty child, refreshing the column map and calling CheckChecksum on each child
		/// passed. At the last child nothing more changes.
		/// </summary>
		public override void MoveNext()
		{
			if (States[CurrentTable].Position < States[CurrentTable].RowCount - 1) 
			{
				States[CurrentTable].ChannelGetter();
				return;
			}

			while (CurrentTable < States.Count - 1)
			{
				CurrentTable++;
				UpdateColumnMap();
				States[CurrentTable].CheckChecksum();
				if (States[CurrentTable].RowCount > 0) break;
			}
		}

		private void UpdateColumnMap()
		{
			CurrentColumnMap = GetColumnMap(States[CurrentTable]);
		}

		/// <summary>
		/// Matches by name, so columns of different tables line up even when their order differs.
		/// </summary>
		private int[] GetColumnMap(VirtualDataTableState aState)
		{
			if (aState == null) return ArraySeq.AddDeclarator<int>();

			int[] retVal = new int[Columns.Length];

			for (int i = 0; i < retVal.Length; i++)
			{
				retVal[i] = aState.TableData.GetColumn(Columns[i].Name);
			}
			return retVal;
		}

		public override void MoveMasterRecord(TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
		{
			for(int i = 0; i < States.Count; i++)
			{
				States[i].MoveMasterRecord(MasterDetailLinks, SplitLink);
			}
			CalcRowCount();
		}

		private void CalcRowCount()
		{
			TotalRowCount = 0;
			for(int i = 0; i < States.Count; i++)
			{
				TotalRowCount += States[i].RowCount;
			}			
		}

		/// <summary>
		/// Sums the children's filtered counts, matching RowCount.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] MasterDetailLinks)
		{
			int ans = 0;
			for(int i = 0; i < States.Count; i++)
			{
				ans += States[i].FilteredRowCount(MasterDetailLinks);
			}
			return ans;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				foreach (VirtualDataTableState aState in States)
				{
					if (aState != null) aState.Dispose();
				}
			}
		}
	}
	#endregion //TAppendedDataTableState
}
