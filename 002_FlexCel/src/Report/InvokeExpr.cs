using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// A <see cref="VirtualDataTableState"/> with one column for the position (index) and one column for the name of each item.
	/// </summary>
	internal class InvokeExpr : VirtualDataTableState
	{
		private readonly TPositionAndName[] Items;

		public InvokeExpr(VirtualDataTable Table, TPositionAndName[] Values)
			: base(Table)
		{
			// The array is kept as given, and RowCount follows its length.
			Items = Values;
		}

		public override int RowCount
		{
			get
			{
				return Items.Length;
			}
		}

		/// <summary>
		/// Column 0 is the zero-based row position itself, column 1 is the item name, and any other
		/// column is null. Position must be inside Items.
		/// </summary>
		public override object GetValue(int Column)
		{
			switch (Column)
			{
				case 0:
					return Position;

				case 1:
					return Items[Position].Name;

				default:
					return null;
			}
		}

		public override object GetValue(int Row, int Column)
		{
			switch (Column)
			{
				case 0:
					return Row;

				case 1:
					return Items[Row].Name;

				default:
					return null;
			}
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}
}
