/*
 * Table state with a fixed row count whose values are text built from the indexes. For example,
 * row 2 and column 5 give "Row: 2, Column 5".
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class EntityDTO: VirtualDataTableState
	{
		private readonly int count;
		public EntityDTO(VirtualDataTable confirmed, int rowCount): base(confirmed)
		{
			count = rowCount;
		}

		public override int RowCount	
		{ 
			get {return count;}
		}

		public override object GetValue(int colIndex)
		{
			return "Position: " + Position.ToString() + ", Column " + colIndex.ToString();
		}
		
		public override object GetValue(int rowIndex, int colIndex)
		{
			return "Row: " + rowIndex.ToString() + ", Column " + colIndex.ToString();
		}


		/// <summary>
		/// Moving does nothing, so the positional GetValue reports whatever Position the base state
		/// holds.
		/// </summary>
		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

	}
}
