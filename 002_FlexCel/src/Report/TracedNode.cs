/*
 * Parses the arguments of an autofit-settings tag once, at construction, and copies the results
 * into result.LastWriteDate on each MarkAsChanged call. The global switch maps the on tag to
 * PascalCase and the off tag to the field's default. The keep flag must match one of two tags.
 * Font adjustment is a percent divided by 100, and the fixed-row adjustment is rounded to an
 * integer. The merged-cell mode is chosen from none, balanced, or a first or last tag with an
 * optional offset.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Globalization;

namespace FlexCel.Report
{
    internal class TracedNode: NodeList
    {
        private readonly FuncUtil GlobalAutofit;
        private readonly bool KeepAutofit;
        private readonly double FontAdjust;
        private readonly int FixedRowAdjust;
        private TAutofitMerged AutofitMerged;

        internal TracedNode(string name, TOneCellValue valueList, string globalAutofit, string keepAutofit, string fontSizeAdjust, string adjustFixedRow, string autofitMergedText)
            : base(name, TValueType.AutofitSettings, -1)
        {
            // Any text other than the on or off tag, including null, is rejected; the off tag
            // leaves GlobalAutofit at its default.
            if (string.Equals(globalAutofit, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))
                GlobalAutofit = FuncUtil.PascalCase;
            else if (!string.Equals(globalAutofit, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, globalAutofit, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);

            // No default exists here; keepAutofit must match one of the two tags.
            if (string.Equals(keepAutofit, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))
                KeepAutofit = true;
            else if (string.Equals(keepAutofit, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))
                KeepAutofit = false;
            else
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, keepAutofit, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);

            // Empty means no change (1.0); "80" gives 0.8.
            if (fontSizeAdjust == null || fontSizeAdjust.Length == 0)
                FontAdjust = 1.0;
            else
            {
                double DAdjust;
                if (TypeIcon.SimpleField(fontSizeAdjust, CultureInfo.InvariantCulture, out DAdjust))
                    FontAdjust = DAdjust/100.0;
                else
                    FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, fontSizeAdjust);
            }

            // Convert.ToInt32 rounds to nearest with ties to even, so "2.6" gives 3 and "2.5"
            // gives 2.
            if (adjustFixedRow == null || adjustFixedRow.Length == 0)
                FixedRowAdjust = 0;
            else
            {
                double DFixedRow;
                if (TypeIcon.SimpleField(adjustFixedRow, CultureInfo.InvariantCulture, out DFixedRow))
                    FixedRowAdjust = Convert.ToInt32(DFixedRow);
                else
                    FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, adjustFixedRow);
            }

            // Empty means OnLastCell; the none and balanced tags must match exactly, ignoring
            // case.
            if (autofitMergedText == null || autofitMergedText.Length == 0)
            {
                AutofitMerged = TAutofitMerged.OnLastCell;
                return;
            }

            if (string.Equals(autofitMergedText, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))
            {
                AutofitMerged = TAutofitMerged.None;
                return;
            }

            if (string.Equals(autofitMergedText, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))
            {
                AutofitMerged = TAutofitMerged.Balanced;
                return;
            }

            // The first tag plus "+2" gives OnThirdCell, and the last tag plus "-1" gives
            // OnLastCellMinusOne. The offset selects from five modes each.
            if (!TryParseMergedMode(autofitMergedText, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell) && 
                !TryParseMergedMode(autofitMergedText, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, autofitMergedText, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            }
        }

        /// <summary>
        /// Returns false only when the prefix does not match; after a match, a bad suffix is an
        /// error. The trimmed suffix may be empty, which picks modes[0]. Otherwise it must start
        /// with sign followed by a number from 0 to modes.Length - 1.
        /// </summary>
        private bool TryParseMergedMode(string text, string prefix, string sign, params TAutofitMerged[] modes)
        {
            if (!text.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                return false;

            string sCell = text.Substring(prefix.Length).Trim();

            if (sCell.Length == 0)
            {
                AutofitMerged = modes[0];
                return true;
            }
            if (!sCell.StartsWith(sign, StringComparison.Ordinal))
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, text, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

            // Drops the sign character before parsing the number.
            sCell = sCell.Substring(1);
            double dCellcount;
            if (!TypeIcon.SimpleField(sCell, CultureInfo.InvariantCulture, out dCellcount))
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, text, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

            // Rounds like the fixed-row value, so "+1.6" selects modes[2].
            int icellCount = Convert.ToInt32(dCellcount);
            if (icellCount < 0 || icellCount >= modes.Length)
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, text, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

            AutofitMerged = modes[icellCount];
            return true;
        }

        /// <summary>
        /// Base runs first; the settings are copied only when LastWriteDate is not null.
        /// </summary>
        protected override void MarkAsChanged(int row, int col, int rowOffset, int colOffset, IndexedNode result)
        {
            base.MarkAsChanged(row, col, rowOffset, colOffset, result);

            if (result.LastWriteDate != null)
            {
                result.LastWriteDate.ReplayedOtp = GlobalAutofit;
                result.LastWriteDate.IdleWatch = FontAdjust;
                result.LastWriteDate.PromptNow = FixedRowAdjust;
                result.LastWriteDate.TheValue = KeepAutofit;
                result.LastWriteDate.UserAction = AutofitMerged;
            }

        }
    }
}
