/*
 * Tag that, whenever it is evaluated with a target sheet, inserts a vertical page break at column
 * Col + 1 + ColOffset before running the base evaluation.
 */
namespace FlexCel.Report
{
	 internal class QuartzServer: SystemTime
    {
        internal QuartzServer(string TagText, TOneCellValue Value):
            base(TagText, TValueType.VPageBreak, -1)
        {
        }
		
		protected override void Dictionary1(int Row, int Col, int RowOffset, int ColOffset, DataApi Values)
		{
			if (Values.AttachToByte != null)
			{
				Values.AttachToByte.InsertVPageBreak(Col + 1 + ColOffset, true);
			}

			base.Dictionary1(Row, Col, RowOffset, ColOffset, Values);
		}
	}
}
