/*
 * Presents an array of TPositionAndName entries as a two-column table state. Column 0 returns the
 * row index rather than the entry's stored position, column 1 returns the entry's Name, and any
 * other column returns null.
 */
namespace FlexCel.Report
{
	internal class CShellLink: VirtualDataTableState
	{
		private readonly TPositionAndName[] vals;
		public CShellLink(VirtualDataTable t, TPositionAndName[] values): base(t)
		{
			vals = values;
		}

		public override int RowCount	{get {return vals.Length;}}

		public override object GetValue(int colIndex)
		{
			switch (colIndex)
			{
				case 0:
					return Position;
				case 1:
					return vals[Position].Name;
			}
			return null;
		}

		public override object GetValue(int rowIndex, int colIndex)
		{
			switch (colIndex)
			{
				case 0:
					return rowIndex;
				case 1:
					return vals[rowIndex].Name;
			}
			return null;
		}
	
		/// <summary>
		/// Moving does nothing, so GetValue(colIndex) reads vals at whatever Position the base
		/// state holds.
		/// </summary>
		public override void MoveFirst(){}
		public override void MoveNext(){}	
	}
}
