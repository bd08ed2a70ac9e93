namespace FlexCel.Report
{
	/// <summary>
	/// Defines a data source that returns the position and name of each column of a table.
	/// </summary>
	/// <remarks>You probably don't need to create instances of this class directly, as TFlexCelReport will do it for you.</remarks>
	internal class VNodeState : VirtualDataTableState
	{
        private readonly TPositionAndName[] FRegionNames;

		public override int RowCount
		{
			get
			{
                return FRegionNames.Length;
			}
		}

		public override object GetValue(int ColumnIndex)
		{
			// Column 0 is the row number itself, not a stored position. Columns other than 0 and 1
			// yield null. A row outside the array throws IndexOutOfRangeException.
			switch (ColumnIndex)
			{
				case 0: return Position;
				case 1: return FRegionNames[Position].Name;
				default: return null;
			}
		}

		public override object GetValue(int row, int column)
		{
			switch (column)
			{
				case 0: return row;
				case 1: return FRegionNames[row].Name;
				default: return null;
			}
		}
		/// <summary>
		/// Nothing to move: values are read straight from the array at Position.
		/// </summary>
		public override void MoveFirst()
		{
		}
		public override void MoveNext()
		{
		}

        public VNodeState(VirtualDataTable aSource, TPositionAndName[] aRegionNames)
			:base (aSource)
		{
            FRegionNames = aRegionNames;
		}
	}
}
