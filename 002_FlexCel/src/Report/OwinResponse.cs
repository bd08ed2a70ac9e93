/*
 * Parses the arguments of an autofit settings tag once, in the constructor, into fields, and
 * copies them into the report value's autofit settings on each evaluation. Invalid text in any
 * argument throws when the tag is built, not when it runs. The merged-cell mode is chosen by
 * keyword, with the first and last keywords accepting a signed offset handled by
 * TryParseMergedMode, which writes MergedMode directly.
 */
using System;

using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    internal class OwinResponse: TTagValue
    {
        private readonly bool KeepAutofit;
        private readonly int AdjustmentFixed;
        private readonly double Adjustment;
        private readonly TAutofitType GlobalAutofit;
        private TAutofitMerged MergedMode;

        internal OwinResponse(string headerText, TOneCellValue footerText, string autofit, string keepAutofit, string adjustment, string adjustmentFixed, string autofitMerged):
            base(headerText, TValueType.AutofitSettings, -1)
        {
            // Matching ignores case; the off keyword leaves GlobalAutofit at its default enum
            // value, and any other text, null included, throws because string.Equals with null is
            // false.
            if (string.Equals(autofit, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))
                GlobalAutofit = TAutofitType.Sheet;
            else if (!string.Equals(autofit, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, autofit, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);

            // Unlike the other arguments this one has no default: null or empty text fails both
            // comparisons and throws.
            if (string.Equals(keepAutofit, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))
                KeepAutofit = true;
            else if (string.Equals(keepAutofit, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))
                KeepAutofit = false;
            else
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, keepAutofit, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);

            // The argument is a percentage: "110" gives a factor of 1.1, and an empty argument
            // gives 1.
            if (adjustment == null || adjustment.Length == 0)
                Adjustment = 1;
            else
            {
                double d = 0;
                if (BaseType.TryParseNumber(adjustment, CultureInfo.InvariantCulture, out d))
                     Adjustment = d / 100.0;
                else
                    FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, adjustment);
            }

            // Convert.ToInt32 rounds to the nearest integer with ties to even, so "2.5" gives 2
            // and "3.7" gives 4; empty gives 0.
            if (adjustmentFixed == null || adjustmentFixed.Length == 0)
                AdjustmentFixed = 0;
            else
            {
                double d = 0;
                if (BaseType.TryParseNumber(adjustmentFixed, CultureInfo.InvariantCulture, out d))
                    AdjustmentFixed = Convert.ToInt32(d);
                else
                    FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, adjustmentFixed);
            }

            // An empty argument picks the same mode as the last keyword with no offset.
            if (autofitMerged == null || autofitMerged.Length == 0)
            {
                MergedMode = TAutofitMerged.OnLastCell;
            }
            else if (string.Equals(autofitMerged, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))
            {
                MergedMode = TAutofitMerged.None;
            }
            else if (string.Equals(autofitMerged, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))
            {
                MergedMode = TAutofitMerged.Balanced;
            }
            else if (!TryParseMergedMode(autofitMerged, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell)
                && !TryParseMergedMode(autofitMerged, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
            {
                // Reached only when the text matches neither fixed keyword and starts with neither
                // the first nor the last keyword.
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, autofitMerged, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            }
        }

        /// <summary>
        /// Returns false only when the text does not start with the keyword; after it, an empty
        /// rest picks modes[0] and a sign followed by n picks modes[n]. For example, the first
        /// keyword plus "+2" gives OnThirdCell and the last keyword plus "-1" gives
        /// OnLastCellMinusOne; five modes are passed, so n runs 0 to 4.
        /// </summary>
        private bool TryParseMergedMode(string autofitMerged, string parameter, string posNegSign, params TAutofitMerged[] modes)
        {
            if (!autofitMerged.StartsWith(parameter, StringComparison.OrdinalIgnoreCase)) return false;
            string rest = autofitMerged.Substring(parameter.Length).Trim();
            if (rest.Length == 0)
            {
                MergedMode = modes[0];
                return true;
            }

            // A wrong sign, such as "-1" after the first keyword, throws rather than falling
            // through to the other keyword.
            if (!rest.StartsWith(posNegSign, StringComparison.Ordinal))
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, autofitMerged, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

            rest = rest.Substring(1);
            double d = 0;
            if (BaseType.TryParseNumber(rest, CultureInfo.InvariantCulture, out d))
            {
                // Rounding applies here too, so "+1.6" selects index 2; the range check keeps the
                // index inside modes.
                int i = Convert.ToInt32(d);
                if (i < 0 || i >= modes.Length)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, autofitMerged, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

                MergedMode = modes[i];
                return true;
            }
            // Non-numeric text after the sign throws.
            FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, autofitMerged, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

            return false; //never really gets here.
        }


        /// <summary>
        /// The base handler runs before the settings are copied, and nothing is written when
        /// Autofit is null.
        /// </summary>
        protected override void DoEvaluate(int row, int col, int rowOffset, int colOffset, TReportValue values)
        {
            base.DoEvaluate(row, col, rowOffset, colOffset, values);
            if (values.Autofit != null)
            {
                values.Autofit.AutofitType = GlobalAutofit;
                values.Autofit.Adjustment = Adjustment;
                values.Autofit.AdjustmentFixed = AdjustmentFixed;
                values.Autofit.KeepSizes = KeepAutofit;
                values.Autofit.MergedMode = MergedMode;
            }
        }




    }
}
