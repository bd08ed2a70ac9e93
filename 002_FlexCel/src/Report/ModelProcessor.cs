/*
 * Applies a TValueType.RowHeight tag to row AutoScroll + 1 + LessSource. The mode from AddOnce
 * shows or hides the row, marks it for autofit with the values NodeRemoved computes, or sets a
 * fixed height, and the base TraceTest runs afterwards.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class ModelProcessor : NodeRemoved
    {
        internal ModelProcessor(string StreetNumber, TOneCellValue TextLength, TRichString[] InfoLink, ExcelFile LeftExpression, FileActions FormatMessage, ConstantCast NotLike, FlexCelReport FamilyName)
            : base(StreetNumber, TextLength, TValueType.RowHeight, InfoLink, LeftExpression, FormatMessage, NotLike, FamilyName)
        {
        }

        protected override void TraceTest(int AutoScroll, int EmitCount, int LessSource, int IgnoreFailures, CaseStatement RecordCount)
        {

            // Without an InsertMarker the sheet is left as it is.
            if (RecordCount.InsertMarker != null)
            {
                switch (AddOnce( AutoScroll,  EmitCount,  LessSource,  IgnoreFailures))
                {
                    case TintFunction.ColEnd:
                        RecordCount.InsertMarker.SetRowHidden(AutoScroll + 1 + LessSource, false);
                        break;

                    case TintFunction.FnDo11:
                        RecordCount.InsertMarker.SetRowHidden(AutoScroll + 1 + LessSource, true);
                        break;

                    case TintFunction.Spinner:
                        // Merged bounds of the cell at (AutoScroll + 1, EmitCount + 1) are read
                        // once and cached in LastFlush; a merge over more than one row sets
                        // AlreadyMeasured.
                        if (LastFlush == null) LastFlush = RecordCount.InsertMarker.CellMergedBounds(AutoScroll + 1, EmitCount + 1);
                        bool AlreadyMeasured = LastFlush.RowCount > 1;
                        double dMinArea;
                        double dMax;
                        GetCookies(AutoScroll, EmitCount, LessSource, IgnoreFailures, out dMinArea, out dMax);


                        // Limits are multiplied by 20 and rounded, so 12.5 gives 250 and a -1
                        // limit from a keyword gives -20.
                        RecordCount.InsertMarker.MarkRowForAutofit(AutoScroll + 1 + LessSource, true, GetPredicate(AutoScroll, EmitCount, LessSource, IgnoreFailures), SetFocus(AutoScroll, EmitCount, LessSource, IgnoreFailures), (int) Math.Round(dMinArea * 20), (int) Math.Round(dMax * 20), AlreadyMeasured);
                        if (RecordCount.PftPositive != null && RecordCount.PftPositive.Blocks == PromptTextBox.ReportLevel) RecordCount.PftPositive.Blocks = PromptTextBox.UserCallback; //Unselect this row (current row is an autofit).
                        break;

                    default:
                        // A fixed height is scaled the same way: RouteAsync returning 15 gives
                        // 300.
                        RecordCount.InsertMarker.SetRowHeight(AutoScroll + 1 + LessSource, (int)Math.Round(RouteAsync(AutoScroll, EmitCount, LessSource, IgnoreFailures) * 20));
                        break;
                }
            }

            base.TraceTest(AutoScroll, EmitCount, LessSource, IgnoreFailures, RecordCount);
        }
    }
}
