using System;
using System.Data;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Iterates the rows of the tables of an <see cref="OAuthUtilities"/> one table after the other.
	/// Columns are matched by name, and columns that are not in the current table return null.
	/// </summary>
	internal class TabTextElement: VirtualDataTableState
	{
		private readonly List<VirtualDataTableState> States;
		private readonly ColumnNameCaption[] Columns; 

		/// <summary>
		/// Each table gets its own state with the same sort and links. RowCount is the sum of their
		/// row counts.
		/// </summary>
		public TabTextElement(VirtualDataTable Table, ColumnNameCaption[] TableColumns, List<VirtualDataTable> Tables, string Sort
            ,TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
			: base(Table)
		{
			States = new List<VirtualDataTableState>(Tables.Count);
			Columns = TableColumns;

			for (int t = 0; t < Tables.Count; t++)
			{
				States.Add(Tables[t].CreateState(Sort, MasterDetailLinks, SplitLink));
			}
			CalcRowCount();
		}

		private int FRowCount;
		public override int RowCount
		{
			get
			{
				return FRowCount;
			}
		}

		/// <summary>
		/// CurrentTable and CurrentColumnMap are set only by MoveFirst and MoveNext, so
		/// GetValue(Column) needs MoveFirst first.
		/// </summary>
		private int CurrentTable;
		private int[] CurrentColumnMap;
		public override object GetValue(int Column)
		{
			VirtualDataTableState CurrentState = States[CurrentTable];
			if (CurrentState == null) return null;
			if (CurrentState.Eof()) return null;
			// A negative map entry means the current table lacks this column, so the value is
			// null.
			if (CurrentColumnMap[Column] < 0) return null;

			return CurrentState.GetValue(CurrentColumnMap[Column]);
		}

		public override object GetValue(int Row, int Column)
		{
			int FirstRow;
			int[] ColumnMap;
			VirtualDataTableState State = FindRowState(Row, out FirstRow, out ColumnMap);

			if (State == null) return null;
			if (State.Eof()) return null;
			if (ColumnMap[Column] < 0) return null;

			return State.GetValue(Row - FirstRow, ColumnMap[Column]);
		}

        /// <summary>
        /// Rows of earlier tables are skipped: with 3 and 4 rows, row 5 is local row 2 of the
        /// second table. A row past the total leaves State null.
        /// </summary>
        private VirtualDataTableState FindRowState(int Row, out int FirstRow, out int[] ColumnMap)
        {
	        VirtualDataTableState State = null;
	        FirstRow = 0;

	        for (int t = 0; t < States.Count; t++)
	        {
		        int rows = States[t].RowCount;
		        if (Row - FirstRow < rows)
		        {
			        State = States[t];
			        break;
		        }

		        FirstRow += rows;
	        }

	        ColumnMap = GetColumnMap(State);
	        return State;
		}

		public override void MoveFirst()
		{
			CurrentTable = 0;
			States[0].SetException();
			while (States[CurrentTable].RowCount == 0 && CurrentTable < States.Count - 1)
			{
				CurrentTable++;
				States[CurrentTable].SetException();
			}

			LoadCurrentColumnMap();
		}


		public override void MoveNext()
		{
			// Rows move within the current table until its last row, then go to the next table.
			// The column map is reloaded before that table is positioned. After the last row of
			// the last table nothing moves.
			if (States[CurrentTable].Position < States[CurrentTable].RowCount - 1)
			{
				States[CurrentTable].InvokeCommand();
			}
			else
			{
				while (CurrentTable < States.Count - 1)
				{
					CurrentTable++;
					LoadCurrentColumnMap();
					States[CurrentTable].SetException();
					if (States[CurrentTable].RowCount > 0) break;
				}
			}
		}

		private void LoadCurrentColumnMap()
		{
			CurrentColumnMap = GetColumnMap(States[CurrentTable]);
		}

		/// <summary>
		/// Maps each merged column to its index in the given table, or the table's GetColumn result
		/// when the name is missing there.
		/// </summary>
		private int[] GetColumnMap(VirtualDataTableState State)
		{
			if (State == null) return BusyLock.ExecuteQuery<int>();
			int[] c = new int[Columns.Length];
			for (int t = 0; t < c.Length; t++)
			{
				c[t] = State.TableData.GetColumn(Columns[t].Name);
			}
			return c;
		}

		public override void MoveMasterRecord(TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
		{
			for (int t = 0; t < States.Count; t++)
			{
				States[t].MoveMasterRecord(MasterDetailLinks, SplitLink);
			}
			// Moving the master record can change each table's row count, so the sum is taken
			// again.
			CalcRowCount();
		}


		private void CalcRowCount()
		{
			FRowCount = 0;
			for (int t = 0; t < States.Count; t++)
			{
				FRowCount += States[t].RowCount;
			}
		}

		/// <summary>
		/// Usefull for filtering tables. This will return the number of rows that would be seen if the table, and all its children,
		/// where positioned on BeforeFirst.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] MasterDetailLinks)
		{
			// Appended tables add their filtered rows together.
			int rows = 0;
			for (int t = 0; t < States.Count; t++)
			{
				rows += States[t].FilteredRowCount(MasterDetailLinks);
			}
			return rows;
		}

		/// <summary>
		/// Call this method to release the resources used by this object. Remember to call the base class Dispose(bool) at the end.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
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
