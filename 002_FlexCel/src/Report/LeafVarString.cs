using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Implements a data source by the concatenation of a list of dataTableState's, with the columns matched by name. 
	/// </summary>
	/// <remarks>You probably don't need to create instances of this class directly, as TFlexCelReport will do it for you.</remarks>
	internal class LeafVarString : VirtualDataTableState
	{
        private readonly List<VirtualDataTableState> FInfo;
        private readonly Flags64[] FFlags4;
		private int FErrorDesign;
		private int FMaximumCount;
		private int[] FRemainingColumns;

		#region Constructors
        /// <summary>
        /// Creates a VirtualDataTableState from a list of <see cref="VirtualDataTable"/>'s. The columns of every virtualDataTable
        /// are matched by name with the columns of the union.
        /// </summary>
        /// <param name="aAllLanguages">Virtual data table that defines this data.</param>
        /// <param name="aFlags64">Columns of the union.</param>
        /// <param name="aVirtualDataTable">List with the original virtual data tables.</param>
        /// <param name="anOrder">Sort order.</param>
        /// <param name="masterFields">Master-detail links.</param>
        /// <param name="detailFields">Detail fields for the master-detail relationship.</param>
		public LeafVarString(VirtualDataTable aAllLanguages, Flags64[] aFlags64, List<VirtualDataTable> aVirtualDataTable, string anOrder, TMasterDetailLink[] masterFields, TSplitLink detailFields)
			:base(aAllLanguages)
		{
            FInfo = new List<VirtualDataTableState>(aVirtualDataTable.Count);
			FFlags4 = aFlags64;
		
			for (int i = 0; i < aVirtualDataTable.Count; i++)
			{
				FInfo.Add(aVirtualDataTable[i].CreateState(anOrder, masterFields, detailFields));
			}
			HandleRequest();
		}
		#endregion
		
		public override int RowCount
		{
			get
			{
				return FMaximumCount;
			}
		}

		public override object GetValue(int columnIndex)
		{
            // FErrorDesign is the index of the table now being read. FRemainingColumns is only set
            // by MoveFirst or a table change, so call MoveFirst before this.
            var dataTableState = FInfo[FErrorDesign];
			if (dataTableState == null) return null;
			if (dataTableState.Eof()) return null;
			// -1 means this table has no column of that name, so the cell is empty.
			if (FRemainingColumns[columnIndex] < 0) return null;
			return dataTableState.GetValue(FRemainingColumns[columnIndex]);
		}

		public override object GetValue(int row, int column)
		{
			int lastRow;
			int[] anotherVisibleCols;

            // Row counts 3, 0 and 2 send row 4 to table 2 at local row 1. Tables with no rows are
            // skipped, and rows past the total give null.
            VirtualDataTableState dataTableState = GetDataTableStateByRowNumber(row, out lastRow, out anotherVisibleCols);
			if (dataTableState == null) return null;
			if (dataTableState.Eof()) return null;
			if (anotherVisibleCols[column] < 0) return null;
			// The column map is rebuilt on every call, so each cell read repeats the name lookups.
			return dataTableState.GetValue(row - lastRow, anotherVisibleCols[column]);
		}

		private VirtualDataTableState GetDataTableStateByRowNumber(int rowNumber, out int lastRow, out int[] anotherVisibleCols)
		{
			lastRow = 0;
            int vState = 0;
            for (; vState < FInfo.Count; vState++)
			{
                int count = FInfo[vState].RowCount;
				if (rowNumber - lastRow < count)
					break;
				lastRow += count;
			}
            anotherVisibleCols = GetSearchColumns(vState);
            if (vState < FInfo.Count)
                return FInfo[vState];

            return null;
		}

		public override void MoveFirst()
		{
			FErrorDesign = 0;
			// An empty table list throws ArgumentOutOfRangeException here.
			FInfo[0].FillFrom();
			while (FInfo[FErrorDesign].RowCount == 0 && FErrorDesign < FInfo.Count - 1)
			{
				FErrorDesign++;
				FInfo[FErrorDesign].FillFrom();
			}
			ReindexAfterMoving();
		}
		public override void MoveNext()
		{
			// Stay in the current table while it has rows left. Only after its last row is the
			// next table opened. At the end of the last table nothing moves.
			if (FInfo[FErrorDesign].Position < FInfo[FErrorDesign].RowCount - 1)
			{
				FInfo[FErrorDesign].SetSingle();
				return;
			}

			while (FErrorDesign < FInfo.Count - 1)
			{
				FErrorDesign++;
				ReindexAfterMoving();
				FInfo[FErrorDesign].FillFrom();
				if (FInfo[FErrorDesign].RowCount > 0) break;
			}

		}
        private void ReindexAfterMoving()
        {
            if (FInfo.Count > 0) 
            {
                FRemainingColumns =  GetSearchColumns(FErrorDesign);
            }
        }

	    private int[] GetSearchColumns(int vState)
	    {
            if (vState >= FInfo.Count)
            {
                return new int[0]; 
            }            

            // Maps each union column to the table's own column by name. The table's GetColumn must
            // return a negative number for a missing name. A GetColumn that throws makes this
            // fail.
            var ret = new int[FFlags4.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = FInfo[vState].TableData.GetColumn(FFlags4[i].CenterBefore);
            }
            return ret;
	    }

	    public override void MoveMasterRecord(TMasterDetailLink[] mds, TSplitLink detailFields)
		{
            for (int i = 0; i < FInfo.Count; i++)
			{
                FInfo[i].MoveMasterRecord(mds, detailFields);
			}
			// Master-detail moves change the inner row counts, so the total is summed again.
			HandleRequest();
		}
		private void HandleRequest()
		{
			FMaximumCount = 0;
			for (int i = 0; i < FInfo.Count; i++)
			{
				// The total row count is the sum of all tables, for example 3 + 0 + 2 = 5.
				FMaximumCount += FInfo[i].RowCount;
			}
		}

		public override int FilteredRowCount(TMasterDetailLink[] rowFilter)
		{
			int ret = 0;
            for (int i = 0; i < FInfo.Count; i++)
			{
                ret += FInfo[i].FilteredRowCount(rowFilter);
			}
			return ret;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
                // The inner states were created in the constructor and are owned here.
                foreach (var dataTableState in FInfo)
				{
                    if (dataTableState != null) dataTableState.Dispose(); 
				}
			}
		}

	}
}
