/*
 * A state with a fixed row count and no data: both GetValue forms return null for any row or
 * column, and MoveFirst and MoveNext do nothing.
 */
namespace FlexCel.Report
{
	internal class BasePaintBrush : VirtualDataTableState
	{
		private readonly int FRowCount;

		public BasePaintBrush(VirtualDataTable aTableData, int aRowCount) :base(aTableData)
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

		public override object GetValue(int aColumn)
		{
			return null;
		}

		public override object GetValue(int aRow, int aColumn)
		{
			return null;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}
}
