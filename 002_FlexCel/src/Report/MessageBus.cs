/*
 * Row counterpart of the column-size tag. Each evaluation unhides, hides, marks for autofit or
 * sets a fixed height on row Row + 1 + RowOffset, as chosen by SimpleSegment.GetAction, and then
 * calls the base evaluation.
 */
using System;

namespace FlexCel.Report
{
	 internal class MessageBus: SimpleSegment
	{		
		internal MessageBus(string TagText, TOneCellValue Value,  FlexCel.Core.TRichString[] Args, FlexCel.Core.ExcelFile Xls, NonceDataTable DataSources, BsonBinaryType Context, FlexCelReport Owner):
            base(TagText, Value, TValueType.RowHeight, Args, Xls, DataSources, Context, Owner)
		{}

        protected override void Dictionary1(int Row, int Col, int RowOffset, int ColOffset, DataApi Values)
		{
			if (Values.AttachToByte != null)
			{
				switch(GetAction(Row, Col, RowOffset, ColOffset))
				{
					case Service1.ImageFileName:
                        Values.AttachToByte.SetRowHidden(Row + 1 + RowOffset, false);
						break;
                    case Service1.CancelDenied:
                        Values.AttachToByte.SetRowHidden(Row + 1 + RowOffset, true);
						break;
					case Service1.OneCryptoKey:
                        if (MergedRange == null) MergedRange = Values.AttachToByte.CellMergedBounds(Row + 1, Col + 1);
                        bool IsMerged = MergedRange.RowCount > 1;
                        double MinHeight;
                        double MaxHeight;
                        GetSizeLimits(Row, Col, RowOffset, ColOffset, out MinHeight, out MaxHeight);
                        // Heights are multiplied by 20 before rounding, so a limit of 15 becomes
                        // 300. A merge spanning more than one row is flagged to autofit.
                        Values.AttachToByte.MarkRowForAutofit(Row + 1 + RowOffset, true, GetAdjustment(Row, Col, RowOffset, ColOffset), GetAdjustmentFixed(Row, Col, RowOffset, ColOffset), (int)Math.Round(MinHeight * 20), (int)Math.Round(MaxHeight * 20), IsMerged);
                        // The report-wide NoAction value is only set to TheConstructor.Century
                        // while it is still 0, so a nonzero value stored there earlier is kept.
                        if (Values.RuleSets != null && Values.RuleSets.NoAction == 0) Values.RuleSets.NoAction = TheConstructor.Century;
						break;
					default:
						Values.AttachToByte.SetRowHeight(Row + 1 + RowOffset, (int)Math.Round(GetFixedSize(Row, Col, RowOffset, ColOffset) * 20));
						break;
				}
			}

			base.Dictionary1(Row, Col, RowOffset, ColOffset, Values);
		}
	}
}
