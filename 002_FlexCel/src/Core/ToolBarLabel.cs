/*
 * A criterion that fails for every row, so a criteria row holding it never matches.
 */
namespace FlexCel.Core
{
	internal class ToolBarLabel: EventField
	{
		internal override bool HasColumn(ExcelFile xls, TEvalState thisWorkbook, TEvaluationId replaceWorkbookInUdfs, int sheetIndex, int fromRow)
		{
			return false;
		}

    }
}
