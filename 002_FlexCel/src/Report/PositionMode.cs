/*
 * Parses autofit settings from tag text and copies them into the visit context. The constructor
 * validates five inputs and throws on any it does not recognise: the on/off switch, the keep flag,
 * a percentage adjustment, a fixed adjustment and the merged-cell mode. VisitBinary runs the base
 * visit first and then writes the stored settings onto cc.Oauth2ScopeBox when that object exists.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class PositionMode: Migration
	{
        private readonly AMB_ModeConsts autofitType;
        private readonly bool keepAutofit;
        private readonly double adjustment;
        private readonly int fixedAdjustment;
        /// <summary>
        /// This field is not readonly because TryParseMergedMode assigns it.
        /// </summary>
        private TAutofitMerged mergedAutofit;


        internal PositionMode(string dataField, TOneCellValue formulaCell, string autofit, string keepAutofitText, string adjustmentText, string fixedAdjustmentText, string mergedModeText)
            :base(dataField, TValueType.AutofitSettings, -1)
		{
			// The off value leaves autofitType at the enum's default value, and only on sets
			// EnabledToRun.
			if (string.Equals(autofit, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))
                autofitType = AMB_ModeConsts.EnabledToRun;
            else if (!string.Equals(autofit, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
				FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, autofit, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);


            if (string.Equals(keepAutofitText, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))
                keepAutofit = true;
            else if (string.Equals(keepAutofitText, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))
                keepAutofit = false;
            else
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, keepAutofitText, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);


			// The percentage is parsed with the invariant culture and stored as a factor, so "80"
			// becomes 0.8. When it is empty, the factor is 1.0.
			if (adjustmentText == null || adjustmentText.Length == 0)
                adjustment = 1.0;
			else
			{
				double v = 0;
				if (MainForm.ResolveTypeRef(adjustmentText, CultureInfo.InvariantCulture, out v))
                    adjustment = v / 100.0;
				else
					FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, adjustmentText);
			}

            // Convert.ToInt32 rounds to the nearest integer, with halves going to even, so 2.5
            // becomes 2.
            if (fixedAdjustmentText == null || fixedAdjustmentText.Length == 0)
                fixedAdjustment = 0;
            else
            {
                double v = 0;
                if (MainForm.ResolveTypeRef(fixedAdjustmentText, CultureInfo.InvariantCulture, out v))
                    fixedAdjustment = Convert.ToInt32(v);
                else
                    FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, fixedAdjustmentText);
            }

			// An empty mode means OnLastCell. Otherwise the first-cell prefix is tried, then the
			// last-cell prefix, and any text matching neither throws.
			if (mergedModeText == null || mergedModeText.Length == 0)
                mergedAutofit = TAutofitMerged.OnLastCell;
			else if (string.Equals(mergedModeText, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))
                mergedAutofit = TAutofitMerged.None;
			else if (string.Equals(mergedModeText, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))
                mergedAutofit = TAutofitMerged.Balanced;
            else if (!TryParseMergedMode(mergedModeText, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell) && 
                !TryParseMergedMode(mergedModeText, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
                    FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, mergedModeText, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
        }

        /// <summary>
        /// Returns false only when the prefix does not match. The prefix alone selects modes[0].
        /// The prefix followed by the sign and a number n selects modes[n]. For example, the
        /// last-cell prefix with "-2" gives OnLastCellMinusTwo, and the first-cell prefix with "+1"
        /// gives OnSecondCell.
        /// </summary>
        private bool TryParseMergedMode(string value, string prefix, string sign, params TAutofitMerged[] modes)
        {
            if (!value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                return false;

            string valueList = value.Substring(prefix.Length).Trim();
            if (valueList.Length == 0)
            { mergedAutofit = modes[0]; return true; }

            // After a matching prefix, the only accepted forms are nothing or the sign followed by
            // a number. Anything else throws instead of falling through to the other prefix.
            if (!valueList.StartsWith(sign, StringComparison.Ordinal))
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, value, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

            // This drops the one-character sign.
            valueList = valueList.Substring(1);
            double v;

            if (MainForm.ResolveTypeRef(valueList, CultureInfo.InvariantCulture, out v))
            {
                int i = Convert.ToInt32(v);
                // With five modes, the number must be from 0 to 4.
                if (i < 0 || i >= modes.Length)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, value, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

                mergedAutofit = modes[i];
                return true;
            }
            FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, value, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            return false;
        }

        protected override void VisitBinary(int row, int col, int rowOffset, int colOffset, CaseLabel cc)
		{
			base.VisitBinary(row, col, rowOffset, colOffset, cc);
			// Nothing is written when the context has no autofit settings object.
			if (cc.Oauth2ScopeBox != null)
			{
                cc.Oauth2ScopeBox.Timestamp = autofitType;
                cc.Oauth2ScopeBox.AllSpec = adjustment;
                cc.Oauth2ScopeBox.NoneTask = fixedAdjustment;
                cc.Oauth2ScopeBox.GroupSelection = keepAutofit;
                cc.Oauth2ScopeBox.SearchRaw = mergedAutofit;
			}
		}
	}
}
