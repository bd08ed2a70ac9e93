/*
 * Exposes an array of TPositionAndName items as rows with two columns: column 0 is the row index
 * and column 1 the item's Name. Other columns give null, and MoveFirst and MoveNext do nothing.
 */
namespace FlexCel.Report
{
	internal class UnfocusData : VirtualDataTableState
	{
		private readonly TPositionAndName[] Items;

		public UnfocusData(VirtualDataTable aTableData, TPositionAndName[] aItems) :base(aTableData)
		{
			Items = aItems;
		}

		public override int RowCount
		{
			get
			{
				return Items.Length;
			}
		}

		public override object GetValue(int aColumn)
		{
			switch (aColumn)
			{
				case 0:
					return Position;

				case 1:
					return Items[Position].Name;
			}
			return null;
		}

		public override object GetValue(int aRow, int aColumn)
		{
			switch (aColumn)
			{
				case 0:
					return aRow;

				case 1:
					return Items[aRow].Name;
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
}
