/*
 * Supplies a state with a fixed row count whose values are text naming the requested place instead
 * of data, so a cell reads, for example, "Row: 2, Column 3".
 */
using System.Data.Common;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region TDescriptiveDataTableState
    /// <summary>
    /// A state that returns a text describing the cell for every value.
    /// </summary>
	internal class TDescriptiveDataTableState: VirtualDataTableState
	{
        private readonly int FRowCount;
        public TDescriptiveDataTableState(VirtualDataTable aTableData, int aRowCount) : base(aTableData)
		{
			FRowCount = aRowCount;
		}

		public override int RowCount
		{
			get
			{
				return FRowCount;
			}
		}

		/// <summary>
		/// Uses the base class Position as the row, giving "Position: 0, Column 1" on the first
		/// record.
		/// </summary>
		public override object GetValue(int Column)
		{
			return "Position: " + Position + ", Column " + Column.ToString();
		}

		public override object GetValue(int Row, int Column)
		{
			return "Row: " + Row.ToString() + ", Column " + Column.ToString();
		}

		/// <summary>
		/// There is nothing to load, so moves do nothing.
		/// </summary>
		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}
	#endregion //TDescriptiveDataTableState
}
