using System;
using System.Data;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// FirstColumn is the concatenated index of the table's column 0, so the table's own index is
	/// ColumnIndex - FirstColumn.
	/// </summary>
	internal struct TableColumnRef
	{
		public VirtualDataTableState State;
		public int FirstColumn;

		public TableColumnRef(VirtualDataTableState aState, int aFirstColumn)
		{
			State = aState;
			FirstColumn = aFirstColumn;
		}
	}

	/// <summary>
	/// Iterates the tables of a <see cref="NullSource"/> side by side, moving all of them at the same time.
	/// </summary>
	internal class OutlineEffect: VirtualDataTableState
	{
	    private readonly List<VirtualDataTableState> States;
		private readonly TableColumnRef[] ColumnMap;
	    
	    private int MaxRowCount;

		public OutlineEffect(VirtualDataTable Table, List<VirtualDataTable> Tables, string Sort, 
            TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
			: base(Table)
		{
			States = new List<VirtualDataTableState>(Tables.Count);
			// The map is sized from the column count at creation. Columns a table gains later fall
			// outside it and read as null.
			ColumnMap = new TableColumnRef[Table.ColumnCount];

			MaxRowCount = 0;

			int Column = 0;
			int iCol = 0;
			for (int t = 0; t < Tables.Count; t++)
			{
				States.Add(Tables[t].CreateState(Sort, MasterDetailLinks, SplitLink));
				// RowCount is that of the longest table. Shorter tables reach Eof first, and their
				// columns read null for the remaining rows.
				if (States[t].RowCount > MaxRowCount) MaxRowCount = States[t].RowCount;
				//Can't use raw table columns, because the table might be positioned at other record.
				int columns = Tables[t].ColumnCount;
				for (int c = 0; c < columns; c++)
				{
					ColumnMap[iCol] = new TableColumnRef(States[t], Column);
					iCol++;
				}


				Column += columns;
			}
		}

		public override int RowCount
		{
			get
			{
				return MaxRowCount;
			}
		}

		private VirtualDataTableState GetColumnState(int ColumnIndex, out int FirstColumn)
		{
			if (ColumnIndex < 0 || ColumnIndex >= ColumnMap.Length)
			{
				FirstColumn = -1;
				return null;
			}

			FirstColumn = ColumnMap[ColumnIndex].FirstColumn;
			return ColumnMap[ColumnIndex].State;
		}

		public override object GetValue(int ColumnIndex)
		{
			int FirstColumn;
			VirtualDataTableState State = GetColumnState(ColumnIndex, out FirstColumn);
			if (State == null) return null;
			if (State.Eof()) return null;
			
			return State.GetValue(ColumnIndex - FirstColumn) ;
		}
		public override object GetValue(int Row, int ColumnIndex)
		{
			int FirstColumn;
			VirtualDataTableState State = GetColumnState(ColumnIndex, out FirstColumn);
			if (State == null) return null;
			if (Row >= State.RowCount) return null;

			return State.GetValue(Row, ColumnIndex - FirstColumn);
		}

		public override void MoveFirst()
		{
			for (int t = 0; t < States.Count; t++)
			{
				States[t].SetException();					
			}
		}

		/// <summary>
		/// Only states not at Eof are advanced, so all tables move together until each runs out.
		/// </summary>
		public override void MoveNext()
		{
			for (int t = 0; t < States.Count; t++)
			{
				VirtualDataTableState Vdt = States[t];
				if (!Vdt.Eof())
				{
					Vdt.InvokeCommand();
				}
			}
		}

		private int GetMaxRowCount()
		{
			int MaxRecord = 0;
			for (int t = 0; t < States.Count; t++)
			{
				int rowCount = States[t].RowCount;
				if (MaxRecord < rowCount) MaxRecord = rowCount;
			}
			return MaxRecord;
		}

		/// <summary>
		/// Moving the master record can change every table's row count, so the maximum is taken
		/// again.
		/// </summary>
		public override void MoveMasterRecord(TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
		{
			for (int t = 0; t < States.Count; t++)
			{
				States[t].MoveMasterRecord(MasterDetailLinks, SplitLink);
			}
			MaxRowCount = GetMaxRowCount();
		}

		/// <summary>
		/// Usefull for filtering tables. This will return the number of rows that would be seen if the table, and all its children,
		/// where positioned on BeforeFirst.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] MasterDetailLinks)
		{
			// The filtered count is the largest of the tables, matching side-by-side rows.
			int maxRecords = 0;
			for (int t = 0; t < States.Count; t++)
			{
				int rc = States[t].FilteredRowCount(MasterDetailLinks);
				if (maxRecords < rc) maxRecords = rc;
			}
			return maxRecords;
		}

		/// <summary>
		/// Call this method to release the resources used by this object. Remember to call the base class Dispose(bool) at the end.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			// The states were created by this object, so it disposes them.
			base.Dispose(Disposing);
			if (Disposing)
			{
				foreach (VirtualDataTableState v in States)
				{
					if (v != null)
						v.Dispose();
				}
			}
		}
	}
}
