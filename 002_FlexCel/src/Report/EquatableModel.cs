/*
 * Presents several table states as one cursor whose rows are the rows of each child in list order,
 * one table after another. The constructor builds a state for every source table and caches the
 * summed row count, which MoveMasterRecord refreshes after moving every child. Each child keeps
 * its own column numbering, so a per-table map turns a column index into that child's index by
 * column name; a negative entry means the child lacks the column and reads give null.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class EquatableModel: VirtualDataTableState
	{
		/// <summary>
		/// One state per source table, in the order the tables were passed; row offsets follow this
		/// order.
		/// </summary>
		private readonly List<VirtualDataTableState> TableStates;
		private readonly CommandHelper[] Columns;
		private int TotalRowCount;
		/// <summary>
		/// Index into TableStates of the child the sequential cursor is on; GetValue(column) reads
		/// through CurrentColumnMap, which is rebuilt when this changes.
		/// </summary>
		private int CurrentTable;
		private int[] CurrentColumnMap;

		public EquatableModel(VirtualDataTable aTableData, CommandHelper[] aColumns, List<VirtualDataTable> aTables, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink) : base(aTableData)
		{
			TableStates = new List<VirtualDataTableState>(aTables.Count);
			Columns = aColumns;

			for (int i = 0; i < aTables.Count; i++)
			{
				TableStates.Add(aTables[i].CreateState(sort, masterDetailLinks, splitLink));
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

		public override object GetValue(int column)
		{
			VirtualDataTableState VDT = TableStates[CurrentTable];
			if (VDT == null) return null;

			if (VDT.Eof()) return null;

			if (CurrentColumnMap[column] < 0) return null;

			return VDT.GetValue(CurrentColumnMap[column]);
		}


		public override object GetValue(int row, int column)
		{
			int FirstRow;
			int[] ColumnMap;
			VirtualDataTableState VDT = FindTableForRow(row, out FirstRow, out ColumnMap);
			if (VDT == null) return null;
			if (VDT.Eof()) return null;

			if (ColumnMap[column] < 0) return null;

			return VDT.GetValue(row - FirstRow, ColumnMap[column]);
		}

		/// <summary>
		/// Walks the children, subtracting row counts. With children of 3 and 5 rows, row 4 skips
		/// the first (4 &lt; 3 fails, FirstRow becomes 3) and lands in the second at local row 1. A
		/// row past the total leaves the state null and the map empty.
		/// </summary>
		private VirtualDataTableState FindTableForRow(int row, out int FirstRow, out int[] ColumnMap)
		{
			VirtualDataTableState VDT = null;
			FirstRow = 0;

			for (int i = 0; i < TableStates.Count; i++)
			{
				int RowCount = TableStates[i].RowCount;

				if (row - FirstRow < RowCount)
				{
					VDT = TableStates[i];
					break;
				}
				FirstRow += RowCount;
			}
			ColumnMap = GetColumnMap(VDT);
			return VDT;
		}

		public override void MoveFirst()
		{
			CurrentTable = 0;
			TableStates[0].TryReadPrev();
			// Skips empty children but stops at the last one even when it is empty.
			while (TableStates[CurrentTable].RowCount == 0 && CurrentTable < TableStates.Count - 1)
			{
				CurrentTable++;
				TableStates[CurrentTable].TryReadPrev();
			}
			UpdateColumnMap();
		}

		public override void MoveNext()
		{
			// Stays inside the current child until its last row; only then moves on to the next
			// child that has rows.
			if (TableStates[CurrentTable].Position < TableStates[CurrentTable].RowCount - 1)
			{
				TableStates[CurrentTable].GetHotkey();
			}
			else
			{
				while (CurrentTable < TableStates.Count - 1)
				{
					CurrentTable++;
					UpdateColumnMap();
					TableStates[CurrentTable].TryReadPrev();
					if (TableStates[CurrentTable].RowCount > 0) break;
				}
			}
		}

		private void UpdateColumnMap()
		{           
			CurrentColumnMap = GetColumnMap(TableStates[CurrentTable]);
		}

		private int[] GetColumnMap(VirtualDataTableState state)
		{
			// Only reached with null from FindTableForRow, whose caller returns null before
			// indexing this empty map.
			if (state == null) return new int[0];
			int[] Ret = new int[Columns.Length];
			for (int i = 0; i < Ret.Length; i++)
			{
				Ret[i] = state.TableData.GetColumn(Columns[i].TagNoWrap);
			}
			return Ret;
		}

		public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			for (int i = 0; i < TableStates.Count; i++)
			{
				TableStates[i].MoveMasterRecord(masterDetailLinks, splitLink);
			}
			CalcRowCount();
		}

		private void CalcRowCount()
		{
			TotalRowCount = 0;
			for (int i = 0; i < TableStates.Count; i++)
			{
				TotalRowCount += TableStates[i].RowCount;
			}
		}
	
		public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
		{
			int FilteredRowCount = 0;
			for (int i = 0; i < TableStates.Count; i++)
			{
				FilteredRowCount += TableStates[i].FilteredRowCount(masterDetailLinks);
			}
			return FilteredRowCount;
		}

		#region IDisposable Members
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				foreach (VirtualDataTableState vdt in TableStates)
				{
					if (vdt != null) vdt.Dispose();
				}
			}
		}
		#endregion

	}
}
