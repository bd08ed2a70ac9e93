/*
 * Parses the arguments of the sheet-wide autofit tag once, in the constructor, and rejects unknown
 * text with a FlexCel error. On each write it copies the five resulting settings onto
 * writerData.Mutator after the base processor has run.
 */
using System;
using System.Runtime.CompilerServices;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// Sets the global autofit settings of the sheet.
	/// </summary>
	internal class StepDefinition : IntegralSet
	{
        /// <summary>
        /// EnabledToRun for the on keyword; for the off keyword it keeps the enum's default value.
        /// </summary>
        private readonly TextAnchorTree globalAutofit;
        private readonly bool KeepParentAutofit;
        private readonly double adjustment;
        private readonly int adjustmentFixed;

		/// <summary>
		/// Not readonly because TrySetMergeMode assigns it as a side effect while being called from
		/// the constructor's condition chain.
		/// </summary>
		private TAutofitMerged autofitMergeMode;

		internal StepDefinition(string tag, TOneCellValue parentProcessor, string arg0, string keepAutofit, string adjust, string colSpan, string autofitMerges)
			: base(tag, TValueType.AutofitSettings, -1)
		{
			// Both keywords are compared case-insensitively; any other first argument raises
			// ErrInvalidGlobalAutofit.
			if (string.Equals(arg0, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase)) globalAutofit = TextAnchorTree.EnabledToRun;
			else if (!string.Equals(arg0, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase)) FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, arg0, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);

			if (string.Equals(keepAutofit, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase)) KeepParentAutofit = true;
			else if (string.Equals(keepAutofit, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase)) KeepParentAutofit = false;
			else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, keepAutofit, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);

			// Empty means a factor of 1; otherwise the percentage is divided by 100, so 120 gives
			// 1.2.
			if (adjust == null || adjust.Length == 0) adjustment = 1;
			else
			{
				double start;
				if (FlexCel.Core.OAuthStrings.Optionals(adjust, CultureInfo.InvariantCulture, out start))
				{
					adjustment = start/100.0;
				}
				else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, adjust);
			}

			// Empty means 0; otherwise the number is rounded to the nearest integer by
			// Convert.ToInt32.
			if (colSpan == null || colSpan.Length == 0) adjustmentFixed = 0;
			else
			{
				double start;
				if (FlexCel.Core.OAuthStrings.Optionals(colSpan, CultureInfo.InvariantCulture, out start))
				{
					adjustmentFixed = Convert.ToInt32(start);
				}
				else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, colSpan);
			}

			// Empty means OnLastCell. The first-cell and last-cell forms are tried through
			// TrySetMergeMode, and its empty-statement branches end the chain once a mode has been
			// set.
			if (autofitMerges == null || autofitMerges.Length == 0)
			{
				autofitMergeMode = TAutofitMerged.OnLastCell;
			}
			else if (string.Equals(autofitMerges, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase)) autofitMergeMode = TAutofitMerged.None;
			else if (string.Equals(autofitMerges, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase)) autofitMergeMode = TAutofitMerged.Balanced;
			else if (TrySetMergeMode(autofitMerges, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell));
			else if (TrySetMergeMode(autofitMerges, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour));
			else FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, autofitMerges, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
		}

		/// <summary>
		/// Accepts the prefix alone, giving mergeModes[0], or the prefix followed by operatorChar
		/// and an index from 0 to 4. With the first-cell prefix, +2 selects OnThirdCell; with the
		/// last-cell prefix, -1 selects OnLastCellMinusOne. Returns false only when the prefix does
		/// not match; any other malformed text raises ErrInvalidAutoFitMerged.
		/// </summary>
		private bool TrySetMergeMode(string mode, string prefix, string operatorChar, params TAutofitMerged[] mergeModes)
		{
			if (!mode.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return false;
			string res = mode.Substring(prefix.Length).Trim();
			if (res.Length == 0) 
			{
				autofitMergeMode = mergeModes[0];
				return true;
			}
			// The operator must come first after trimming, so the other form's sign is rejected: a
			// minus after the first-cell prefix fails here.
			if (!res.StartsWith(operatorChar, StringComparison.Ordinal)) FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, mode, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			res = res.Substring(1);
			double tmp;
			if (FlexCel.Core.OAuthStrings.Optionals(res, CultureInfo.InvariantCulture, out tmp))
			{
				// Convert.ToInt32 rounds, so 1.4 selects index 1, and anything outside 0 to 4 is
				// rejected.
				int i = Convert.ToInt32(tmp);
				if (i < 0 || i >= mergeModes.Length) FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, mode, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
				autofitMergeMode = mergeModes[i];
				return true;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, mode, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			return false;
		}

        #region Overrides
        /// <summary>
        /// Settings are applied only when a Mutator is present, and nothing is read back first.
        /// Each write therefore replaces whatever an earlier tag set, including the autofit switch
        /// that column autofit may have turned on.
        /// </summary>
        protected override void HttpGetAsync(int value, int parentSchema, int row, int col, GoogleConsumer writerData)
        {
            base.HttpGetAsync(value, parentSchema, row, col, writerData);
            if (writerData.Mutator != null)
			{
				writerData.Mutator.Breakpoints = globalAutofit;
				writerData.Mutator.Midpoints = adjustment;
				writerData.Mutator.Localhost = adjustmentFixed;
				writerData.Mutator.QueueStats = KeepParentAutofit;
				writerData.Mutator.ReadNoLocation = autofitMergeMode; 
			}
        }
        #endregion
	}
}
