/*
 * Parses the settings of a global autofit tag once, when the tag value is built, and hands them to
 * the result on each evaluation. The constructor checks five text arguments: on/off mode, keep
 * flag, percent adjustment, fixed adjustment and merged-cell mode. Any value it does not recognise
 * raises a FlexCel error that names the accepted keywords. TryParseMergedMode turns a "first" or
 * "last" keyword, with an optional signed offset, into one of the TAutofitMerged values. Described
 * runs the base evaluation first, then copies the five parsed fields into Result.NullLiteral when
 * that object exists.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class TAutofitSettingsValue : TFormatDictionaries
	{
		private FakeModule AutofitMode;
		private bool KeepAutofit;
		private TAutofitMerged AutofitMerged;
		private double Adjustment;
		private int AdjustmentFixed;

		internal TAutofitSettingsValue(string Value, TOneCellValue Data, string Mode, string Keep, string AdjustmentStr, string AdjustmentFixedStr, string MergedMode): base(Value, TValueType.AutofitSettings, -1)
		{
			// When Mode is the off keyword, AutofitMode is left at its default value. Any text
			// other than on or off throws.
			if( String.Equals(Mode, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase)) this.AutofitMode = FakeModule.OutputPolicy;
			else if(!String.Equals(Mode, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
				      FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, Mode, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);

			// Keep has no default: null or empty text matches neither keyword and throws.
			if( String.Equals(Keep, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase)) this.KeepAutofit = true;
			else if(String.Equals(Keep, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase)) this.KeepAutofit = false;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, Keep, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);

			// Adjustment is stored as a fraction of 100, so "110" becomes 1.1. Empty text gives 1,
			// which leaves sizes unscaled.
			if (AdjustmentStr == null || AdjustmentStr.Length == 0) this.Adjustment = 1;
			else
			{
				double d = 0;
				if (StringMapper.SignatureTest(AdjustmentStr, CultureInfo.InvariantCulture, out d))
					this.Adjustment = d / 100;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, AdjustmentStr);
			}

			// Convert.ToInt32 rounds half to even, so "2.5" gives 2 and "3.5" gives 4.
			if (AdjustmentFixedStr == null || AdjustmentFixedStr.Length == 0) this.AdjustmentFixed = 0;
			else
			{
				double d = 0;
				if (StringMapper.SignatureTest(AdjustmentFixedStr, CultureInfo.InvariantCulture, out d))
					this.AdjustmentFixed = Convert.ToInt32(d);
				else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, AdjustmentFixedStr);
			}

			// With no merged mode given, autofit is applied on the last cell of a merged range.
			if (MergedMode == null || MergedMode.Length == 0) this.AutofitMerged = TAutofitMerged.OnLastCell;
			else 
			{
				// The "first" form is tried before the "last" form. TryParseMergedMode returns
				// false only when the prefix does not match; malformed text after a matching
				// prefix throws inside it.
				if (String.Equals(MergedMode, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase)) this.AutofitMerged = TAutofitMerged.None;
				else if (String.Equals(MergedMode, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase)) this.AutofitMerged = TAutofitMerged.Balanced;
				else 
					if (!TryParseMergedMode(MergedMode, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell))
					if (!TryParseMergedMode(MergedMode, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
						FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, MergedMode, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			}
		}

        /// <summary>
        /// Maps text such as "last-2" to Values[2], which is OnLastCellMinusTwo, and a bare prefix
        /// to Values[0]. The index must lie within Values, so with five values "first+5" throws.
        /// The prefix is matched case-insensitively and the result is written straight into
        /// AutofitMerged.
        /// </summary>
        private bool TryParseMergedMode(string Mode, string Prefix, string Sign, params TAutofitMerged[] Values)
        {
            if (!Mode.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase)) return false;
            string s = Mode.Substring(Prefix.Length).Trim();
            if (s.Length == 0)
            {
                this.AutofitMerged = Values[0];
                return true;
            }
            // The sign must fit the prefix, "+" after first and "-" after last. So "first-1" is
            // rejected.
            if (!s.StartsWith(Sign, StringComparison.Ordinal)) FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, Mode, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            s = s.Substring(1);
            double d = 0;
            if (StringMapper.SignatureTest(s, CultureInfo.InvariantCulture, out d))
            {
                // The offset is rounded, so "+1.4" selects index 1.
                int pos = Convert.ToInt32(d);
                if (pos < 0 || pos >= Values.Length) FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, Mode, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
                this.AutofitMerged = Values[pos];
                return true;
            }
            FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, Mode, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            return false;
        }

        /// <summary>
        /// Result.NullLiteral is optional; when it is null the parsed settings are simply not
        /// passed on.
        /// </summary>
        protected override void Described(int Row, int Col, int RowOffset, int ColOffset, SingletonCache Result)
        {
			base.Described(Row, Col, RowOffset, ColOffset, Result);
			if (Result.NullLiteral != null)
			{
				Result.NullLiteral.ElementEnd = this.AutofitMode;
				Result.NullLiteral.Layouts = this.Adjustment;
				Result.NullLiteral.HttpOnlyToken = this.AdjustmentFixed;
				Result.NullLiteral.TheArguments = this.KeepAutofit;
				Result.NullLiteral.JustADecimal = this.AutofitMerged;
			}
        }
	}

}
