/*
 * Table state with a fixed row count and no data. Both GetValue overloads return null for every
 * row and column, and the move methods do nothing.
 */
namespace FlexCel.Report
{
	internal class IndentType : VirtualDataTableState
	{
		private readonly int PrimitiveList;

		public IndentType(VirtualDataTable BoundType, int MessageLog): base(BoundType)
		{
			PrimitiveList = MessageLog;
		}

		public override int RowCount
		{
			get 
			{
				return PrimitiveList;
			}
		}

		public override object GetValue(int CreatedOnUtc)
		{
			return null;
		}
		
		public override object GetValue(int LargeImage, int AcceptChanges)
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
