/*
 * Estimates the width a cell's rich text needs for autofit. The constructor caches one font per
 * format entry. GatherComments then lays the text out with that font and an angle taken from the
 * cell's format. It projects the laid-out lines onto the horizontal and adds margins and any
 * fixed-length padding. For cells merged across several columns, the result is queued in a list
 * instead of being returned. Dispose releases the ErrorLogger used for measuring.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    internal class CodeIssue : IDisposable
    {
        /// <summary>
        /// One font per entry of RequireSuccess.HasConstraints, at the same index, filled only once
        /// by SignOutAll at construction; GatherComments reads it by HistoryValue.
        /// </summary>
        private TFlxFont[] AllDone;
        private readonly IsNotPartial RequireSuccess;
        private readonly ErrorLogger Uncountables;

        internal CodeIssue(IsNotPartial EncodedMacKey)
        {
            this.RequireSuccess = EncodedMacKey;

            Uncountables = new ErrorLogger();
            SignOutAll();
        }

        private void SignOutAll()
        {
            AllDone = new TFlxFont[RequireSuccess.HasConstraints.Changing];
            for (int i = 0; i < AllDone.Length; i++)
            {
                // Each format entry gives a font index into ExplicitThis, and that font entry's
                // PostOrder result is what gets cached.
                int fnt = RequireSuccess.HasConstraints[i].GetCaption(RequireSuccess.ExplicitThis);
                CommandBuilder xf = RequireSuccess.ExplicitThis[fnt];
                AllDone[i] = xf.PostOrder();
            }
        }

        internal int GatherComments(int aRow, int aCol, TRichString aCellText, int HistoryValue, ExcelFile aXls, double aFlicks, double aFHpresswidth, DynamicSchema aList)
        {
            if (aCellText == null || aCellText.Length == 0) return 0;

            EnumSpec xf = RequireSuccess.HasConstraints[HistoryValue];
            bool IsVertical;
            double autoAngle = PasteAction.DoFlush(xf.ThreadLocks, out IsVertical, aXls.SheetIsRightToLeft);

            TUIFont Fnt = Uncountables.OperationState.GetOrDefault(AllDone[HistoryValue], 1);
            TXlsCellRange merged = aXls.CellMergedBounds(aRow, aCol);
            TUISize sz;
            StringLiteral NewLines = new StringLiteral();
            TWriteProtRecord Cache = new TWriteProtRecord();
            // Cell margin in points: a CellMarginFactor of 5 gives 5 * 72 / 100 = 3.6.
            double LienOrder = aXls.CellMarginFactor * 72f / 100f;

            double MaxHeight = 0;
            if (!xf.Remote && aCellText.Value != null && FlexCel.Core.ServiceElement.Unmap2(aCellText.Value, '\n'))
            {
                aCellText.Value = aCellText.Value.Replace('\n', '\0');
            }

            // && binds tighter than ||, so the height is bounded only when the angle is exactly 90
            // or -90 and xf.Remote is set. The bound is the merged rows' summed height divided by
            // aFlicks, minus a margin at top and bottom.
            if (autoAngle != 90 && autoAngle != -90 || !xf.Remote) MaxHeight = 1000000;
            else
            {
                TUIRectangle aMergedBounds = new TUIRectangle();
                for (int ar = merged.Top; ar <= merged.Bottom; ar++) aMergedBounds.Height += aXls.GetRowHeight(ar, true)/aFlicks;
                MaxHeight = aMergedBounds.Height - 2 * LienOrder;
            }


            TTextAndUnicodeInfo t = new TTextAndUnicodeInfo(aCellText, (TFlxReadingOrder)xf.UserQuestion);
            MergeResult.TypedInvoke(Uncountables.ReleaseAccess, Uncountables.OperationState, 1.0, t,
                Fnt, MaxHeight, NewLines, out sz, IsVertical, Cache, null);
            // If the layout produced no lines there is nothing to fit, so the width is 0.
            if (NewLines.Count <= 0) return 0;

            double TotalTextWidth = 0;
            double FlatHeight = 0;

            for (int i = 0; i < NewLines.Count; i++)
            {
                TotalTextWidth += NewLines[i].StatePlayback;
                if (NewLines[i].ReadIndex > FlatHeight) FlatHeight = NewLines[i].ReadIndex;
            }

            if (autoAngle != 0)
            {
                double fy = Math.Sin(autoAngle * Math.PI / 180);
                double fx = Math.Cos(autoAngle * Math.PI / 180);

                // Projects rotated text onto the horizontal. At 90 degrees cos is about 0 and sin
                // is 1, so the width becomes the summed line widths. At 45 degrees both terms are
                // scaled by about 0.71.
                FlatHeight = FlatHeight * fx + TotalTextWidth * Math.Abs(fy);
            }

            double FixedLenght = 0;
            if (xf.FixedLength != 0) FixedLenght = xf.FixedLength *3 * ExcelMetrics.GetFont0SpaceWidth(aXls) * 0.743; //74.3% of normal for autofit.

            // Four margins are added and the result is rounded up, so a computed 10.2 becomes 11.
            int neededWidth = (int)Math.Ceiling(aFHpresswidth * (FlatHeight + 4 * LienOrder + FixedLenght));

            // Merged ranges wider than one column are not sized here; their need is handed to
            // aList, when given, and 0 is returned.
            if (merged.ColCount > 1)
            {
                if (aList != null) aList.Add(new TMergedRangeSize(merged, neededWidth));
                return 0;
            }

            if (neededWidth < 0) neededWidth = 0;
            return neededWidth;
        }

        public void Dispose()
        {
            Uncountables.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
