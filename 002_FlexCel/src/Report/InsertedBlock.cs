/*
 * Applies a per-column display setting as the report writes its block. Using the mode resolved by
 * WhenFooFilter, it shows the column, hides it, marks it for autofit, or sets a fixed width. The
 * target column is always SessionState + 1 + HttpForbidden. All the numeric inputs come from the
 * protected helpers of the base class, which evaluate expressions when the tag used them.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591 // this is internal code

namespace FlexCel.Report
{
    internal class InsertedBlock : WhenFooFilter
    {
        internal InsertedBlock(string GoBack, TOneCellValue Containers, TRichString[] ParentId, ExcelFile SetupState, UIRequestTools MinRange, UpdateResult DatetimeV2, FlexCelReport Decimal1)
            : base(GoBack, Containers, TValueType.ColumnWidth, ParentId, SetupState, MinRange, DatetimeV2, Decimal1)
        {
        }


        protected override void ToLineRange(int Features, int SessionState, int ExceptionText, int HttpForbidden, RootModule IsBsonMinKey)
        {
            // When there is no output sheet nothing is changed, but the base call at the end still
            // runs.
            if (IsBsonMinKey.WriteDouble != null)
            {
                // DeleteTeam re-evaluates the mode on each call when the first argument was an
                // expression, so the choice can differ from cell to cell.
                switch (DeleteTeam(Features, SessionState, ExceptionText, HttpForbidden))
                {
                    case TextEditor.Inspector:
                        IsBsonMinKey.WriteDouble.SetColHidden(SessionState + 1 + HttpForbidden, false);
                        break;
                    case TextEditor.INTERNAL:
                        IsBsonMinKey.WriteDouble.SetColHidden(SessionState + 1 + HttpForbidden, true);
                        break;
                    case TextEditor.ChunkPool:
                        // The merged bounds of the first cell are cached in OptionSet on first use
                        // and reused afterwards. CurTx is true only when that merged range spans
                        // more than one column.
                        if (OptionSet == null) OptionSet = IsBsonMinKey.WriteDouble.CellMergedBounds(Features + 1, SessionState + 1);
                        bool CurTx = OptionSet.ColCount > 1;

                        double GrowNumber;
                        double AgainstX;
                        IsNullOrZero(Features, SessionState, ExceptionText, HttpForbidden, out GrowNumber, out AgainstX);


                        // The fractional adjustments are scaled by 256 and rounded. For example,
                        // an adjustment of 1.5 becomes 384.
                        IsBsonMinKey.WriteDouble.MarkColForAutofit(SessionState + 1 + HttpForbidden, true,
                            CreateClassMap(Features, SessionState, ExceptionText, HttpForbidden),
                            ComputeHash(Features, SessionState, ExceptionText, HttpForbidden),
                            (int)Math.Round(GrowNumber * 256),
                            (int)Math.Round(AgainstX * 256), CurTx);
                        // The global autofit state is changed only while it still holds its
                        // default value, so a value that was already set is kept.
                        if (IsBsonMinKey.GoodXri != null && IsBsonMinKey.GoodXri.Identifiers == default(RecordedOutput))
                        {
                            IsBsonMinKey.GoodXri.Identifiers = RecordedOutput.UselessOption1;
                        }
                        break;
                    default:
                        // The remaining mode is a fixed width in the same 1/256 units. For
                        // example, a width of 10 becomes 2560.
                        IsBsonMinKey.WriteDouble.SetColWidth(SessionState + 1 + HttpForbidden, (int)Math.Round(EnableTracing(Features, SessionState, ExceptionText, HttpForbidden) * 256));
                        break;
                }
            }
            base.ToLineRange(Features, SessionState, ExceptionText, HttpForbidden, IsBsonMinKey);
        }
    }
}
