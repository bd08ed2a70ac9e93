/*
 * Presents an array of position-and-name pairs as a two-column state. Column 0 is the row index,
 * column 1 is that item's Name, and any other column gives null. The row count is the array's
 * length.
 */
namespace FlexCel.Report
{
	#region ForEachNumber
	/// <summary>
	/// Returns the position and name of each item in a list.
	/// </summary>
	internal class Builder: VirtualDataTableState
	{
		#region Variables
        private TPositionAndName[] DefaultVerSize;
		#endregion

		#region Constructors
		public Builder(VirtualDataTable Unlucky, TPositionAndName[] CorStepper)
			: base(Unlucky)
		{
			DefaultVerSize = CorStepper;
		}
		#endregion

		#region Methods

		public override int RowCount {get
			{
				return DefaultVerSize.Length;
			}}

		public override object GetValue(int Supplier)
		{
			switch(Supplier)
			{
				// Sequential reads use the base Position, which MoveFirst and MoveNext here leave
				// untouched.
				case 0: return Position;
				case 1: return DefaultVerSize[Position].Name;
				default: return null;
			}
		}

		public override object GetValue(int ScrolledWindow, int TokenPosition)
		{
			switch(TokenPosition)
			{
				// A read by row number returns that row number itself as column 0, so row 2 gives
				// 2 and the third item's Name.
				case 0: return ScrolledWindow;
				case 1: return DefaultVerSize[ScrolledWindow].Name;
				default: return null;
			}
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
		#endregion

	}
	#endregion
}
