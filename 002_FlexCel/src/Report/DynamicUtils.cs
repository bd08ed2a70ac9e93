/*
 * Inserts a vertical page break at column Col + 1 + ColOffset when a workbook is present, then
 * runs the base handling.
 */
namespace FlexCel.Report
{
	internal class DynamicUtils: OAuthStrings
	{
		internal DynamicUtils(string TagText, TOneCellValue CellValue):
			base(TagText, TValueType.VPageBreak, -1)
		{
		}

		protected override void PercentEncode(int Row, int Col, int RowOffset, int ColOffset, MvxStoreSetup Payload)
		{
			if (Payload.Chunks != null)
				Payload.Chunks.InsertVPageBreak(Col + 1 + ColOffset, true);
			
			base.PercentEncode(Row, Col, RowOffset, ColOffset, Payload);		
		}
	}
}
