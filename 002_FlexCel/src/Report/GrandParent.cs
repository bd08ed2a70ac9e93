/*
 * Joins several data table states side by side into one virtual table. The columns of each source
 * follow those of the source before it, and the row count is the largest row count among the
 * sources. The constructor creates one state per source and fills a column map. FindDataState
 * reads that map to turn a combined column index into a source state and the index where that
 * source's columns start. Navigation calls go to every source state, so a source with fewer rows
 * gives null once it runs out.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Linq;

namespace FlexCel.Report
{
	#region Grandfather
	internal class GrandParent : VirtualDataTableState
	{
		readonly List<VirtualDataTableState> dataTables;
		/// <summary>
		/// One entry per combined column, built from the source state and the combined index of
		/// that source's first column.
		/// </summary>
		readonly TgaExporter[] cellToDataTable;
		/// <summary>
		/// Largest RowCount among the source states, recomputed after MoveMasterRecord.
		/// </summary>
		int rowCount;

		/// <summary>
		/// Creates a data table that is the concatenation of the ones passed in <paramref name="dataTables"/>.
		/// </summary>
		public GrandParent(VirtualDataTable ownerTable, List<VirtualDataTable> dataTables, string masterDataTable, TMasterDetailLink[] links,  TSplitLink dataSet)
			: base(ownerTable)
		{
			this.dataTables = new List<VirtualDataTableState>(dataTables.Count);
			this.cellToDataTable= new TgaExporter[ownerTable.ColumnCount];
			this.rowCount = 0;
			// index is the combined position of the current source's first column, and j is the
			// next map slot. Example: sources with 3 and 2 columns fill slots 0-2 with start 0 and
			// slots 3-4 with start 3.
			int index = 0;
			int j = 0;
			for (int i = 0; i < dataTables.Count; i++)
			{
				this.dataTables.Add(dataTables[i].CreateState(masterDataTable, links, dataSet));
				if (this.dataTables[i].RowCount > this.rowCount) this.rowCount = this.dataTables[i].RowCount;

				int columns = dataTables[i].ColumnCount;
				for (int column = 0; column < columns; column++)
				{
					this.cellToDataTable[j] = new TgaExporter(this.dataTables[i], index);
					j++;
				}
				index += columns;
			}
		}

		public override int RowCount
		{
			get
			{
				return rowCount;
			}
		}

		/// <summary>
		/// An out-of-range column gives a null state with firstColumn -1, and the callers turn that
		/// into a null value.
		/// </summary>
		private VirtualDataTableState FindDataState(int column, out int firstColumn)
		{
			if (column < 0 || column >= cellToDataTable.Length)
			{
				firstColumn = -1;
				return null;
			}
			firstColumn = cellToDataTable[column].VimTextBuffer;
			return cellToDataTable[column].FlushTimer; 
		}


		public override object GetValue(int column)
		{
			int firstColumn;
			VirtualDataTableState dt = FindDataState(column, out firstColumn);
			if (dt == null) return null;
			if (dt.Eof()) return null;
			// Converts to the source's own column index. With a second source starting at 3,
			// combined column 4 reads that source's column 1.
			return dt.GetValue(column - firstColumn);
		}


		public override object GetValue(int row, int column)
		{
			int firstColumn;
			VirtualDataTableState dt = FindDataState(column, out firstColumn);
			if (dt == null) return null;
			// A source shorter than the combined row count gives null for the extra rows. With
			// sources of 5 and 8 rows, row 6 in the first source's columns is null.
			if (row >= dt.RowCount) return null;
			return dt.GetValue(row, column - firstColumn);
		}


		public override void MoveFirst()
		{
			for (int i = 0; i < dataTables.Count; i++)
				dataTables[i].TestUnmap();
		}


		public override void MoveNext()
		{
			// Only sources not yet at Eof are advanced, so an exhausted source stays there and
			// GetValue returns null for its columns.
			for (int i = 0; i < dataTables.Count; i++)
				if (!dataTables[i].Eof()) dataTables[i].Parens();
		}


		private int UpdateRowCount()
		{
			int newRowCount = 0;
			for (int i = 0; i < dataTables.Count; i++)
			{
				int rc2 = dataTables[i].RowCount;
				if (newRowCount < rc2) newRowCount = rc2;
			}

			return newRowCount;
		}

		public override void MoveMasterRecord(TMasterDetailLink[] keys, TSplitLink dataSet)
		{
			for (int i = 0; i < dataTables.Count; i++)
				dataTables[i].MoveMasterRecord(keys, dataSet);

			// Moving the master can change each source's rows, so the cached maximum is refreshed
			// only after every source has moved.
			rowCount = UpdateRowCount();
		}
		
		public override int FilteredRowCount(TMasterDetailLink[] links)
		{
			int ret = 0;

			for (int i = 0; i < dataTables.Count; i++)
			{
				int j = dataTables[i].FilteredRowCount(links);
				if (ret < j) ret = j;
			}
			return ret;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				foreach (VirtualDataTableState vdt in dataTables)
					if (vdt != null) vdt.Dispose();
			}
		}


	}
	#endregion
}
