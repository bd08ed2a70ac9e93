/*
 * Presents several tables as one wide table, with their columns side by side in list order. The
 * constructor opens one state per table and records, for every combined column, which state owns
 * it and where that state's columns start. Reads subtract that start to get the table's own column
 * index. The row count is the largest among the tables, and shorter tables give null past their
 * end.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Defines a data source that places the columns of several tables side by side.
	/// </summary>
	/// <remarks>You probably don't need to create instances of this class directly, as TFlexCelReport will do it for you.</remarks>
	internal class Counter: VirtualDataTableState
	{
        /// <summary>
        /// One state per source table, in the order the tables were passed; each one is disposed
        /// with this state.
        /// </summary>
        private readonly List<VirtualDataTableState> FDataChain;
        /// <summary>
        /// One slot per combined column, holding the owning state and the combined index of that
        /// state's first column.
        /// </summary>
        private readonly AttrSlotSym[] FActiveEvent;
		/// <summary>
		/// Largest row count among the inner states; it is recomputed after each master-record
		/// move.
		/// </summary>
		private int FInflectionPoint;

		#region Contructors
		public Counter(VirtualDataTable aSource, List<VirtualDataTable> aVirtualDataTable, string anOrder, 
			TMasterDetailLink[] masterFields, TSplitLink detailFields)
			:base(aSource)
		{
            FDataChain = new List<VirtualDataTableState>(aVirtualDataTable.Count);
            // aSource.ColumnCount must be at least the sum of the tables' column counts, because
            // the loop below fills one slot per column.
            FActiveEvent = new AttrSlotSym[aSource.ColumnCount];
            FInflectionPoint = 0;
            int columnCount = 0;
            int virtualDataTable = 0;
            for (int i = 0; i < aVirtualDataTable.Count; i++)
			{
                FDataChain.Add(aVirtualDataTable[i].CreateState(anOrder, masterFields, detailFields));
				if (FDataChain[i].RowCount > FInflectionPoint)
					FInflectionPoint = FDataChain[i].RowCount;

                var colCount = aVirtualDataTable[i].ColumnCount;
				for (int j = 0; j < colCount; j++)
				{
                    // columnCount is this table's starting offset. Tables with 3 and 2 columns
                    // give combined columns 0 to 4, and column 3 maps to the second state with
                    // offset 3, so it reads that state's column 0.
                    FActiveEvent[virtualDataTable] = new AttrSlotSym(FDataChain[i], columnCount);
					virtualDataTable++;
				}
                columnCount += colCount;
			}
		}
		#endregion

		public override int RowCount
		{
			get
			{
				return FInflectionPoint;
			}
		}

		private VirtualDataTableState GetDataTableStateByColumnNumber(int columnNumber, out int lastColumn)
		{
            // An out-of-range column gives a null state, which both GetValue overloads return as
            // null.
            if (columnNumber < 0 || columnNumber >= FActiveEvent.Length)
            {
                lastColumn = -1; 
                return null;
            }
            lastColumn = FActiveEvent[columnNumber].Plain404;
            return FActiveEvent[columnNumber].NestingLevel;
		}

		public override object GetValue(int columnIndex)
		{
            int lastColumn;
            VirtualDataTableState dataTableState = GetDataTableStateByColumnNumber(columnIndex, out lastColumn);
			if (dataTableState == null) return null;
			// A table that has run out of rows returns null for its columns while longer tables
			// continue.
			if (dataTableState.Eof()) return null;
			return dataTableState.GetValue(columnIndex - lastColumn);
		}

		/// <summary>
		/// ColumnIndex is used as the row here, and ixOperation as the combined column.
		/// </summary>
		public override object GetValue(int ColumnIndex, int ixOperation)
		{
            int lastColumn;
            VirtualDataTableState dataTableState = GetDataTableStateByColumnNumber(ixOperation, out lastColumn);
			if (dataTableState == null) return null;
			// A row past this table's own RowCount returns null, which pads shorter tables up to
			// the longest one.
			if (ColumnIndex >= dataTableState.RowCount) return null;
			return dataTableState.GetValue(ColumnIndex, ixOperation - lastColumn);
		}

		public override void MoveFirst()
		{
            foreach(var dataTableState in FDataChain)
			{
                dataTableState.FillFrom();
			}
		}
		public override void MoveNext()
		{
            foreach (var dataTableState in FDataChain)
			{
                // States already at Eof are left in place, so only tables that still have rows
                // advance.
                if (!dataTableState.Eof())
                    dataTableState.SetSingle();
			}
		}

	    private int GetMaxRowCount()
	    {
			int ret = 0;
            for (int i = 0; i < FDataChain.Count; i++)
			{
                int count = FDataChain[i].RowCount;
				if (ret < count)
					ret = count;
			}
			return ret;
	    }

		public override void MoveMasterRecord(TMasterDetailLink[] masterFields, TSplitLink detailFields)
		{
            for (int i = 0; i < FDataChain.Count; i++)
			{
                FDataChain[i].MoveMasterRecord(masterFields, detailFields);
			}
			// Inner row counts can change with the master record, so the maximum is taken again.
			FInflectionPoint = GetMaxRowCount();
		}

		/// <summary>
		/// As with RowCount, the filtered count is the largest among the tables, not their sum.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] rowFilter)
		{
			int ret = 0;
            for (int i = 0; i < FDataChain.Count; i++)
			{
                int count = FDataChain[i].FilteredRowCount(rowFilter);
				if (ret < count)
					ret = count;
			}
			return ret;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
                foreach (var dataTableState in FDataChain)
				{
                    if (dataTableState != null) dataTableState.Dispose(); 
				}
			}
		}
	}
}
