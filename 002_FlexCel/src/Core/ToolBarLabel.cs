namespace FlexCel.Core
{
	internal class ToolBarLabel: IssueMarker
	{
		/// <summary>
		/// Never matches, so a criteria row holding this rejects every row.
		/// </summary>
		internal override bool HasColumn(ExcelFile xls, WithContainer thisWorkbook, ToDoSkill replaceWorkbookInUdfs, int sheetIndex, int fromRow)
		{
			return false;
		}

    }
}
