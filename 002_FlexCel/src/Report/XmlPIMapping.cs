/*
 * Column version of ModelProcessor for TValueType.ColumnWidth tags. The mode from AddOnce shows or
 * hides the column, marks it for autofit, or sets the width of column AssertUser + 1 +
 * IsPublicAPI, and the base TraceTest runs afterwards.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class XmlPIMapping : NodeRemoved
    {
        internal XmlPIMapping(string CanceledText, TOneCellValue EllipseOffset, TRichString[] ReadOutEvents, ExcelFile Durable, FileActions OtherSub, ConstantCast IsIndexer, FlexCelReport OutlineWidth)
            : base(CanceledText, EllipseOffset, TValueType.ColumnWidth, ReadOutEvents, Durable, OtherSub, IsIndexer, OutlineWidth)
        {
        }

        protected override void TraceTest(int Formatters, int AssertUser, int SortFly, int IsPublicAPI, CaseStatement TopBlock)
        {
            // Columns take the second and fourth arguments where rows take the first and third;
            // without an InsertMarker nothing changes.
            if (TopBlock.InsertMarker != null)
            {
                switch (AddOnce(Formatters, AssertUser, SortFly, IsPublicAPI))
                {
                    case TintFunction.ColEnd:
                        TopBlock.InsertMarker.SetColHidden(AssertUser + 1 + IsPublicAPI, false);
                        break;

                    case TintFunction.FnDo11:
                        TopBlock.InsertMarker.SetColHidden(AssertUser + 1 + IsPublicAPI, true);
                        break;

                    case TintFunction.Spinner:
                        // Bounds are cached once as in the row version, but AlreadyMeasured tests
                        // ColCount.
                        if (LastFlush == null) LastFlush = TopBlock.InsertMarker.CellMergedBounds(Formatters + 1, AssertUser + 1);
                        bool AlreadyMeasured = LastFlush.ColCount > 1;
                        double dMinArea;
                        double dMax;
                        GetCookies(Formatters, AssertUser, SortFly, IsPublicAPI, out dMinArea, out dMax) ;

                        // Limits are multiplied by 256 and rounded, so 8.5 gives 2176 and a -1
                        // keyword limit gives -256.
                        TopBlock.InsertMarker.MarkColForAutofit(AssertUser + 1 + IsPublicAPI, true, GetPredicate(Formatters, AssertUser, SortFly, IsPublicAPI), SetFocus(Formatters, AssertUser, SortFly, IsPublicAPI), (int) Math.Round(dMinArea * 256), (int) Math.Round(dMax * 256),AlreadyMeasured);
                        if (TopBlock.PftPositive != null && TopBlock.PftPositive.Blocks == PromptTextBox.ReportLevel) TopBlock.PftPositive.Blocks = PromptTextBox.UserCallback; //Unselect this col (current col is an autofit).
                        break;

                    default:
                        // A fixed width is scaled the same way: RouteAsync returning 10 gives
                        // 2560.
                        TopBlock.InsertMarker.SetColWidth(AssertUser + 1 + IsPublicAPI, (int)Math.Round(RouteAsync(Formatters, AssertUser, SortFly, IsPublicAPI) * 256));
                        break;
                }
            }

            base.TraceTest(Formatters, AssertUser, SortFly, IsPublicAPI, TopBlock);
        }
    }
}
