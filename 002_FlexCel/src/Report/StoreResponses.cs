/*
 * Inserts a horizontal page break at row Row + 1 + RowOffset when a workbook is present, then runs
 * the base handling.
 */
namespace FlexCel.Report
{
	internal class StoreResponses: OAuthStrings
	{
		internal StoreResponses(string TagText, TOneCellValue CellValue):
			base(TagText, TValueType.HPageBreak, -1)
		{
		}

		protected override void PercentEncode(int Row, int Col, int RowOffset, int ColOffset, MvxStoreSetup Payload)
		{
			if (Payload.Chunks != null)
				Payload.Chunks.InsertHPageBreak(Row + 1 + RowOffset, true);

			base.PercentEncode(Row, Col, RowOffset, ColOffset, Payload);		
		}
	}
}
