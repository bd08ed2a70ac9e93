/*
 * Applies a column-size tag to the generated sheet each time the report evaluates it. Using the
 * action from SimpleSegment.GetAction, it unhides, hides, marks for autofit or sets a fixed width
 * on column Col + 1 + ColOffset, then runs the base evaluation. The constructor only passes
 * TValueType.ColumnWidth to SimpleSegment, which does all the argument parsing.
 */
using System;

namespace FlexCel.Report
{
	 internal class AttributeRoute: SimpleSegment
	{		
		internal AttributeRoute(string TagText, TOneCellValue Value,  FlexCel.Core.TRichString[] Args, FlexCel.Core.ExcelFile Xls, NonceDataTable DataSources, BsonBinaryType Context, FlexCelReport Owner):
            base(TagText, Value, TValueType.ColumnWidth, Args, Xls, DataSources, Context, Owner)
        { }

        protected override void Dictionary1(int Row, int Col, int RowOffset, int ColOffset, DataApi Values)
		{
            if (Values.AttachToByte != null)
            {
                switch (GetAction(Row, Col, RowOffset, ColOffset))
                {
                    case Service1.ImageFileName:
                        Values.AttachToByte.SetColHidden(Col + 1 + ColOffset, false);
                        break;
                    case Service1.CancelDenied:
                        Values.AttachToByte.SetColHidden(Col + 1 + ColOffset, true);
                        break;
                    case Service1.OneCryptoKey:
                        // MergedRange is looked up once, at the template cell without offsets, and
                        // reused by every later evaluation. A merge wider than one column is
                        // passed to autofit as merged.
                        if (MergedRange == null) MergedRange = Values.AttachToByte.CellMergedBounds(Row + 1, Col + 1);
                        bool IsMerged = MergedRange.ColCount > 1;
                        double MinWidth;
                        double MaxWidth;
                        GetSizeLimits(Row, Col, RowOffset, ColOffset, out MinWidth, out MaxWidth);
                        // Limits are multiplied by 256 before rounding, so a minimum of 8.5
                        // becomes 2176 and a fixed width of 10 becomes 2560.
                        Values.AttachToByte.MarkColForAutofit(Col + 1 + ColOffset, true, GetAdjustment(Row, Col, RowOffset, ColOffset), GetAdjustmentFixed(Row, Col, RowOffset, ColOffset), (int)Math.Round(MinWidth * 256), (int)Math.Round(MaxWidth * 256), IsMerged);
                        if (Values.RuleSets != null && Values.RuleSets.NoAction == 0) Values.RuleSets.NoAction = TheConstructor.Century;
                        break;
                    default:
                        Values.AttachToByte.SetColWidth(Col + 1 + ColOffset, (int)Math.Round(GetFixedSize(Row, Col, RowOffset, ColOffset)*256));
                        break;
                }
            }

			base.Dictionary1(Row, Col, RowOffset, ColOffset, Values);
		}
	}
}
