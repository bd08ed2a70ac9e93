/*
 * Merges a cell range in the output sheet for each evaluated cell. If the range text is a named
 * range when the node is built, its bounds are stored once. Otherwise the text is kept as an
 * expression and evaluated on every MarkAsChanged call. The result is tried first as a named range
 * and then parsed as a one- or two-cell reference. Because the bounds live in mutable fields, each
 * call overwrites them before the row and column offsets are added for the merge.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class JobStoreCMT: NodeList
    {
        private int Top;
        private int Left;
        private int Bottom;
        private int Right;
        private readonly TOneCellValue RangeExpression;

        internal JobStoreCMT(ExcelFile xls, RegExNode value, CorpubPublish band, FlexCelReport reportObj, string name, TOneCellValue valueList, string rangeText)
            : base(name, TValueType.MergeRange, -1)
        {
            // On success RangeExpression stays null, so MarkAsChanged keeps using the bounds
            // loaded here.
            if (TryLoadNamedRange(xls, rangeText))
                return;
            int startIndex = -1;
            RangeExpression = MvxAppStart.GetStartOffset(rangeText, xls, value, startIndex, band, reportObj);
        }

        private bool TryLoadNamedRange(ExcelFile xls, string rangeName)
        {
            // A name scoped to the active sheet wins over a workbook-level one with the same text.
            TXlsNamedRange NPos = xls.GetNamedRange(rangeName, -1, xls.ActiveSheet);
            if (NPos == null)
                NPos = xls.GetNamedRange(rangeName, -1, 0); //default workbook

            if (NPos != null)
            {
                Top = NPos.Top;
                Left = NPos.Left;
                Bottom = NPos.Bottom;
                Right = NPos.Right;
                return true;
            }
            return false;
        }

        protected override void MarkAsChanged(int row, int col, int rowOffset, int colOffset, IndexedNode result)
        {
            // The bounds are evaluated per cell here, so they can differ between calls.
            if (RangeExpression != null)
            {
                IndexedNode refpos = new IndexedNode();
                RangeExpression.ToProper(row, col, 0, 0, refpos);
                string sRefPos = Anchor.LoadLayout(refpos.HTTOPRIGHT);
                if (result.AllUpper != null && !TryLoadNamedRange(result.AllUpper, sRefPos))
                {
                    // A two-part reference fills Top/Left from the first part and Bottom/Right
                    // from the second. A single-cell reference reuses adr, giving a one-cell
                    // range.
                    string[] rng = sRefPos.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
                    if (rng == null || (rng.Length != 2 && rng.Length != 1))
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRef, sRefPos);

                    TCellAddress adr = new TCellAddress(rng[0]);
                    Top = adr.Row;
                    Left = adr.Col;
                    if (rng.Length > 1)
                        adr = new TCellAddress(rng[1]);

                    Bottom = adr.Row;
                    Right = adr.Col;
                }
            }

            // The stored bounds are template positions, so both corners are shifted by the same
            // offsets.
            if (result.AllUpper != null)
                result.AllUpper.MergeCells(checked(Top + rowOffset), checked(Left + colOffset), checked(Bottom + rowOffset), checked(Right + colOffset));
         
            base.MarkAsChanged(row, col, rowOffset, colOffset, result);
        }
    }
}
