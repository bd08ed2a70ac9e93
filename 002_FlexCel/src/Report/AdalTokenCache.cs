/*
 * Merges a cell range on the output sheet when a report tag is evaluated. The range is either a
 * named range found once in the constructor, looked up on the active sheet before the global
 * names, or an expression evaluated on every call. That expression's text is tried as a name and
 * otherwise read as one or two cell addresses. The bounds live in four mutable fields that each
 * evaluation may overwrite, and the merge is shifted by the row and column offsets before the base
 * evaluation runs.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Report
{
    internal class AdalTokenCache: TTagValue
    {
        private int FirstRow;
        private int FirstCol;
        private int LastRow;
        private int LastCol;
        private readonly TOneCellValue RangeExpression;

        internal AdalTokenCache(ExcelFile xls, TLevelExpressions usemPath, TBand directiveImage, FlexCelReport dcb, string headerText, TOneCellValue footerText, string mergeRange):
            base(headerText, TValueType.MergeRange, -1)
        {
           // When the name resolves, RangeExpression stays null, so DoEvaluate reuses these fixed
           // bounds instead of evaluating anything.
           if (TryReadNamedRange(xls, mergeRange)) return;

           int currentLevel = -1;
           this.RangeExpression = TTagParser.SetFieldValue(mergeRange, xls, usemPath, currentLevel, directiveImage, dcb);
        }

        private bool TryReadNamedRange(ExcelFile xls, string mergeRange)
        {
            TXlsNamedRange r = xls.GetNamedRange(mergeRange, -1, xls.ActiveSheet); //check local first
            if (r == null) r = xls.GetNamedRange(mergeRange, -1, 0);

            if (r != null)
            {
                FirstRow = r.Top;
                FirstCol = r.Left;
                LastRow = r.Bottom;
                LastCol = r.Right;
                return true;
            }

            return false;
        }

        protected override void DoEvaluate(int row, int col, int rowOffset, int colOffset, TReportValue values)
        {
            if (RangeExpression != null)
            {
                TReportValue gs = new TReportValue();
                RangeExpression.Evaluate(row, col, 0, 0, gs);
                string s = FlexCel.Core.ReactiveList.ValueToText(gs.Value);
                if (values.Xls != null && !TryReadNamedRange(values.Xls, s))
                {
                    string[] sa = s.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
                    // Only one or two parts are accepted: a range such as "A1:C3" gives two and
                    // "B2" gives one; any other count throws.
                    if (sa == null || sa.Length != 2 && sa.Length != 1) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, s);
                    TCellAddress a = new TCellAddress(sa[0]);
                    FirstRow = a.Row;
                    FirstCol = a.Col;

                    // With a single address, a still holds it, so the last corner equals the first
                    // and a one-cell range is merged.
                    if (sa.Length > 1) a = new TCellAddress(sa[1]);
                    LastRow = a.Row;
                    LastCol = a.Col;
                }
            }

            if (values.Xls != null)
            checked
            {
                // Bounds of rows 1 to 2 with rowOffset 3 merge rows 4 to 5; checked makes an
                // overflowing sum throw instead of wrapping.
                values.Xls.MergeCells(FirstRow + rowOffset, FirstCol + colOffset, LastRow + rowOffset, LastCol + colOffset);
            }
            base.DoEvaluate(row, col, rowOffset, colOffset, values);
        }
    }
}
