/*
 * Serves a list of names as rows, one per entry, with an Id column giving the row index and a Name
 * column giving the name; any other column returns null.
 */
using System.Data.Common;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region TNameListDataTableState
    /// <summary>
    /// The state for a table that lists names with their positions.
    /// </summary>
	internal class TNameListDataTableState: VirtualDataTableState
	{
        private readonly TPositionAndName[] Names;
        public TNameListDataTableState(VirtualDataTable aTableData, TPositionAndName[] aNames) : base(aTableData)
		{
			Names = aNames;
		}

		public override int RowCount
		{
			get
			{
				return Names.Length;
			}
		}

		/// <summary>
		/// The Name case indexes Names by Position, so the current position must be inside the
		/// array.
		/// </summary>
		public override object GetValue(int Column)
		{
			switch (Column)
			{
				case (int)TReportColumns.Id: return Position;
				case (int)TReportColumns.Name: return Names[Position].Name;
			}
			return null;
		}

		public override object GetValue(int Row, int Column)
		{
			switch (Column)
			{
				case (int)TReportColumns.Id: return Row;
				case (int)TReportColumns.Name: return Names[Row].Name;
			}
			return null;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}
	#endregion //TNameListDataTableState
}
