/*
 * Iterates several tables side by side, keeping one state per table and moving them together. The
 * joined row count is the largest of the tables' row counts, and a shorter table reads as null
 * once it runs out. ClientBase maps each joined column to its owning state and that table's first
 * joined column, and GetValue subtracts this offset. MoveMasterRecord forwards to every state and
 * recomputes the maximum. Disposing disposes each owned state.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal struct ClientBase
	{
		public VirtualDataTableState State; //No need to dispose ITables.
		/// <summary>
		/// Joined index of the owning table's first column; subtracting it gives the column index
		/// inside State.
		/// </summary>
		public int FirstColumn;

		public ClientBase(VirtualDataTableState aState, int aFirstColumn)
		{
			State = aState;
			FirstColumn = aFirstColumn;
		}
	}

	internal class TJoinedTableState : VirtualDataTableState
	{
		private readonly List<VirtualDataTableState> States;
		private readonly ClientBase[] ColumnStates;
		/// <summary>
		/// Largest RowCount among States, set in the constructor and refreshed by MoveMasterRecord.
		/// </summary>
		private int MaxRowCount;

		public TJoinedTableState(VirtualDataTable aTableData, List<VirtualDataTable> aTables, string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink) :base(aTableData)
		{
			States = new List<VirtualDataTableState>(aTables.Count);
			// Holds one entry per joined column. It is filled in the same table order as the
			// offsets in TJoinedTable.
			ColumnStates = new ClientBase[aTableData.ColumnCount];

			MaxRowCount = 0;
			int column = 0;
			int count = 0;
			for (int i = 0; i < aTables.Count; i++)
			{			
				States.Add(aTables[i].CreateState(aSort, aMasterDetailLinks, aSplitLink));
				if (States[i].RowCount > MaxRowCount)
					MaxRowCount = States[i].RowCount;

				int ColCount = aTables[i].ColumnCount;
				for (int j = 0; j < ColCount; j++)
				{
					// Every column of a table stores the same state and the same starting offset;
					// with tables of 2 and 3 columns, entries 2 to 4 all store offset 2.
					ColumnStates[count] = new ClientBase(States[i],  column);

					count++;
				}

				column += ColCount;
			}
		}

		public override int RowCount
		{
			get
			{
				return MaxRowCount;
			}
		}

		private VirtualDataTableState GetColumnState(int aColumn, out int aFirstColumn)
		{
			// Out-of-range columns yield a null state, which both GetValue forms turn into a null
			// value instead of an error.
			if (aColumn < 0  || aColumn >= ColumnStates.Length)
			{
				aFirstColumn = -1;
				return null; 
			}

			aFirstColumn = ColumnStates[aColumn].FirstColumn;
			return ColumnStates[aColumn].State;
		}

		public override object GetValue(int aColumn)
		{
			int IniStart;
			VirtualDataTableState Vt = GetColumnState(aColumn, out IniStart);
			if (Vt == null)
				return null;

			// A shorter table already at its end reads as null while longer tables still have
			// rows.
			if (Vt.Eof())
				return null;

			return Vt.GetValue(aColumn - IniStart);
		}

		public override object GetValue(int aRow, int aColumn)
		{
			int IniStart;
			VirtualDataTableState Vt = GetColumnState(aColumn, out IniStart);
			if (Vt == null)
				return null;

			// Rows beyond this table's own count read as null, matching the side-by-side layout.
			if (aRow >= Vt.RowCount)
				return null;

			return Vt.GetValue(aRow, aColumn - IniStart);
		}

		public override void MoveFirst()
		{
			for (int i = 0; i < States.Count; i++)
				States[i].EscapeTest();
		}

		public override void MoveNext()
		{
			// HexToBinary is called only on states not at Eof, so shorter tables stay at their end
			// while longer ones keep moving.
			for (int i = 0; i < States.Count; i++)
				if (!States[i].Eof())
					States[i].HexToBinary();
		}

		private int CalcMaxRowCount()
		{
			int Max = 0;
			for (int t = 0; t < States.Count; t++)
			{
				int TableRows = States[t].RowCount;
				if (Max < TableRows)
					Max = TableRows;
			}
			return Max;
		}

		public override void MoveMasterRecord(TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
		{
			for (int t = 0; t < States.Count; t++)
				States[t].MoveMasterRecord(aMasterDetailLinks, aSplitLink);

			MaxRowCount = CalcMaxRowCount();
		}

		/// <summary>
		/// Takes the largest filtered count among the tables, the same rule RowCount uses.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] aMasterDetailLinks)
		{
			int Max = 0;
			for (int t = 0; t < States.Count; t++)
			{
				int TableRows = States[t].FilteredRowCount(aMasterDetailLinks);
				if (Max < TableRows)
					Max = TableRows;
			}
			return Max;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// Only the per-table states are disposed; ColumnStates holds references to these same
			// states.
			if (disposing)
			{
				foreach (VirtualDataTableState Vt in States)
				    if (Vt != null) Vt.Dispose();
			}
		}
	}
}
