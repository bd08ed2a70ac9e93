/*
 * Table state with a fixed row count whose values are descriptive text built from the position or
 * row and the column. For example, GetValue(2, 5) returns "Row: 2, Column 5".
 */
namespace FlexCel.Report
{
	internal class DtoObject: VirtualDataTableState
	{
		private readonly int ImageUrl;

		public DtoObject(VirtualDataTable PageBytes, int PageRanges): base(PageBytes)
		{
			ImageUrl = PageRanges;
		}

		public override int RowCount
		{
			get 
			{
				return ImageUrl;
			}
		}

		public override object GetValue(int TheTextBox)
		{
			return "Position: " + Position + ", Column " + TheTextBox;
		}
		
		public override object GetValue(int ImportAction, int ParentNode)
		{
			return "Row: " + ImportAction + ", Column " + ParentNode;
		}

		public override void MoveFirst()
		{
		}
		public override void MoveNext()
		{		
		}
	}
}
