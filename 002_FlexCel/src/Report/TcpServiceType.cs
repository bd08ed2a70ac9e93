/*
 * Handles the global autofit settings tag. The constructor validates five texts once: an on or off
 * switch, a keep or don't-keep choice, a percent adjustment, a fixed adjustment and a merged-cell
 * mode. Invalid text raises an error naming the accepted keywords. Each evaluation, after the base
 * one, copies all five results into Values.RuleSets and overwrites what was there, whereas the row
 * and column autofit tags only set the switch while it is still 0.
 */
using System;

namespace FlexCel.Report
{
	 internal class TcpServiceType: SystemTime
	{
        /// <summary>
        /// Left at the enum's default value when the switch is the off keyword; only the on keyword
        /// sets TCount.
        /// </summary>
        private readonly TheConstructor GlobalAutofit;
        private readonly bool KeepAutofit;
        private readonly double Adjustment;
        private readonly int AdjustmentFixed;
        /// <summary>
        /// Not readonly, because TryParseMergedMode assigns it from inside a method called by the
        /// constructor.
        /// </summary>
        private FlexCel.Core.TAutofitMerged MergedMode;

		internal TcpServiceType(string  TagText, TOneCellValue Value, string AutofitText, string KeepText, string AdjustmentText, string AdjustmentFixedText, string MergedText):
			base(TagText, TValueType.AutofitSettings, -1)
		{
            // Null or unknown text for the switch or the keep setting fails both comparisons and
            // raises ErrInvalidGlobalAutofit.
            if (string.Equals(AutofitText, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase)) GlobalAutofit = TheConstructor.TCount;
            else if (!string.Equals(AutofitText, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidGlobalAutofit, AutofitText, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);

			if (string.Equals(KeepText, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase)) KeepAutofit = true;
			else if (string.Equals(KeepText, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase)) KeepAutofit = false;
			else FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidGlobalAutofit, KeepText, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);

			// An empty adjustment means 1, that is 100 percent; otherwise "90" becomes 0.9.
			if (AdjustmentText == null || AdjustmentText.Length == 0) Adjustment = 1;
			else
			{
				double d;
				if (FlexCel.Core.DoubleClass.TestYearChange(AdjustmentText, System.Globalization.CultureInfo.InvariantCulture, out d))
				{
					Adjustment = d/100;
				}
				else
				{
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidGlobalAdjustment, AdjustmentText);
				}
			}

			if (AdjustmentFixedText == null || AdjustmentFixedText.Length == 0) AdjustmentFixed = 0;
			else
			{
				double d;
				if (FlexCel.Core.DoubleClass.TestYearChange(AdjustmentFixedText, System.Globalization.CultureInfo.InvariantCulture, out d))
				{
					AdjustmentFixed = Convert.ToInt32(d);
				}
				else
				{
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidGlobalAdjustmentFixed, AdjustmentFixedText);
				}
			}

            // Empty text selects OnLastCell. Otherwise StrAutofitModeNone and
            // StrAutofitModeBalanced are checked first, then the first-cell form and then the
            // last-cell form. Text matching neither prefix raises ErrInvalidAutoFitMerged.
            if (MergedText == null || MergedText.Length == 0) MergedMode = FlexCel.Core.TAutofitMerged.OnLastCell;
            else if (string.Equals(MergedText, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase)) MergedMode = FlexCel.Core.TAutofitMerged.None;
            else if (string.Equals(MergedText, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase)) MergedMode = FlexCel.Core.TAutofitMerged.Balanced;
            else if (!TryParseMergedMode(MergedText, ReportTag.StrAutofitModeFirst, "+", FlexCel.Core.TAutofitMerged.OnFirstCell, FlexCel.Core.TAutofitMerged.OnSecondCell, FlexCel.Core.TAutofitMerged.OnThirdCell, FlexCel.Core.TAutofitMerged.OnFourthCell, FlexCel.Core.TAutofitMerged.OnFifthCell) &&
				     !TryParseMergedMode(MergedText, ReportTag.StrAutofitModeLast, "-", FlexCel.Core.TAutofitMerged.OnLastCell, FlexCel.Core.TAutofitMerged.OnLastCellMinusOne, FlexCel.Core.TAutofitMerged.OnLastCellMinusTwo, FlexCel.Core.TAutofitMerged.OnLastCellMinusThree, FlexCel.Core.TAutofitMerged.OnLastCellMinusFour))
			{					
                FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidAutoFitMerged, MergedText, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			}
		}

		/// <summary>
		/// Returns false only when Text does not start with Prefix (case ignored). Nothing after
		/// the prefix selects Modes[0]. Otherwise Sign and a number from 0 to Modes.Length - 1 must
		/// follow, so "+2" after the first-cell prefix selects OnThirdCell and "-1" after the
		/// last-cell prefix selects OnLastCellMinusOne. A missing sign, a non-number or an
		/// out-of-range offset raises ErrInvalidAutoFitMerged.
		/// </summary>
		private bool TryParseMergedMode(string Text, string Prefix, string Sign, params FlexCel.Core.TAutofitMerged[] Modes)
		{
            if (!Text.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase)) return false;
			string s = Text.Substring(Prefix.Length).Trim();
            if (s.Length == 0) { MergedMode = Modes[0]; return true; }
            if (!s.StartsWith(Sign, StringComparison.Ordinal)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidAutoFitMerged, Text, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			s = s.Substring(1);
			double d;

			if (FlexCel.Core.DoubleClass.TestYearChange(s, System.Globalization.CultureInfo.InvariantCulture, out d))
			{
				// Convert.ToInt32 rounds rather than truncates, so "+1.6" picks offset 2.
				int off = Convert.ToInt32(d);
				if (off < 0 || off >= Modes.Length) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidAutoFitMerged, Text, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
				MergedMode = Modes[off];
				return true;
			}

			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidAutoFitMerged, Text, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			return false;
		}


        protected override void Dictionary1(int Row, int Col, int RowOffset, int ColOffset, DataApi Values)
		{
			base.Dictionary1(Row, Col, RowOffset, ColOffset, Values);

			if (Values.RuleSets != null)
			{
                Values.RuleSets.NoAction = GlobalAutofit;
                Values.RuleSets.MinusAssign = Adjustment;
                Values.RuleSets.ClipFillType = AdjustmentFixed;
                Values.RuleSets.AnyCPU = KeepAutofit;
                Values.RuleSets.LogFinal = MergedMode;
			}
		}
	}
}
