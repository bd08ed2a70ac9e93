/*
 * Reads the text settings of a report autofit tag, checks each one, and converts it into typed
 * values when the tag is built. Evaluation then copies those values onto the result's LicenseFile
 * object, if there is one. Unrecognised text makes construction fail through
 * FlxMessages.ThrowException rather than falling back to a default. The exceptions are blank
 * adjustment, fixed-adjustment and merged-mode strings, which get defaults of 1.0, 0 and
 * OnLastCell.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{

	internal class ArrayWrapper: SearchPanel
	{
			private readonly TextAlignment Autofit;
			private readonly bool KeepAutofit;
			private readonly double Adjustment;
			private readonly int AdjustmentFixed;
			private FlexCel.Core.TAutofitMerged MergedMode;

			#region Constructor
			/// <summary>
			/// The settings are checked in a fixed order: autofit, keep, percentage adjustment,
			/// fixed adjustment, merged mode. The early returns in the merged-mode part are safe
			/// only because that check comes last. Text matching ignores case, and numbers are
			/// parsed with the invariant culture, so "90.5" means the same in every locale.
			/// </summary>
			internal ArrayWrapper(string Content, TOneCellValue FieldScopes, string AutofitStr, string KeepAutofitStr, string AdjustmentStr, string AdjustmentFixedStr, string MergedStr)
				: base(Content, TValueType.AutofitSettings, -1)
			{
				// Only the "off" text leaves Autofit at its default value; any text other than
				// "on" or "off" throws.
				if (string.Equals(AutofitStr, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))
					Autofit = TextAlignment.HashEquivKey;
				else if (!string.Equals(AutofitStr, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, AutofitStr, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);
				}

				if (string.Equals(KeepAutofitStr, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))
					KeepAutofit = true;
				else if (string.Equals(KeepAutofitStr, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))
					KeepAutofit = false;
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, KeepAutofitStr, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);
				}

				// The percentage is stored as a factor: "90" becomes 0.9, and a blank value means
				// 1.0 (no change).
				if (AdjustmentStr == null || AdjustmentStr.Length == 0) Adjustment = 1.0;
				else
				{
					double d;
					if (AsyncSemaphore.AddChange(AdjustmentStr, System.Globalization.CultureInfo.InvariantCulture, out d))
					{
						Adjustment = d / 100.0;
					}
					else
						FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, AdjustmentStr);
				}

				if (AdjustmentFixedStr == null || AdjustmentFixedStr.Length == 0) AdjustmentFixed = 0;
				else
				{
					double d;
					if (AsyncSemaphore.AddChange(AdjustmentFixedStr, System.Globalization.CultureInfo.InvariantCulture, out d))
					{
						// Convert.ToInt32 rounds to the nearest integer, and halves go to the even
						// neighbour: "2.5" gives 2 and "3.7" gives 4.
						AdjustmentFixed = Convert.ToInt32(d);
					}
					else
						FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, AdjustmentFixedStr);
				}

				if (MergedStr == null || MergedStr.Length == 0)
				{
					MergedMode = TAutofitMerged.OnLastCell;
					return;
				}

				if (string.Equals(MergedStr, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))
				{
					MergedMode = TAutofitMerged.None;
					return;
				}
				else if (string.Equals(MergedStr, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))
				{
					MergedMode = TAutofitMerged.Balanced;
					return;
				}
				else if (TrySetMergedMode (MergedStr, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell) || TrySetMergedMode(MergedStr, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
				{
				}
				else FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, MergedStr, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			}

			/// <summary>
			/// Returns false only when MergedStr does not begin with Prefix, so the caller can try
			/// the next prefix. Once the prefix matches, any bad suffix throws instead of returning
			/// false. A bare prefix picks Modes[0]. Otherwise the trimmed rest must be Sign
			/// followed by a number from 0 to Modes.Length - 1, which is 0 to 4 for the five modes
			/// passed in.
			/// </summary>
			private bool TrySetMergedMode(string MergedStr, string Prefix, string Sign, params TAutofitMerged[] Modes)
			{
				if (!MergedStr.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase)) return false;

				string Rest = MergedStr.Substring(Prefix.Length).Trim();
				if (Rest.Length == 0)
				{
					MergedMode = Modes[0];
					return true;
				}

				if (!Rest.StartsWith(Sign, StringComparison.Ordinal))
					FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, MergedStr, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
				
 
				Rest = Rest.Substring(1);

				double dValue;
				if (AsyncSemaphore.AddChange(Rest, System.Globalization.CultureInfo.InvariantCulture, out dValue))
				{
					int Value = Convert.ToInt32(dValue);
					// With five modes, "First+5" or a negative number fails here.
					if (Value < 0 || Value >= Modes.Length)
						FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, MergedStr, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

					MergedMode = Modes[Value];
					return true;
				}
				else
					FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, MergedStr, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);


				return false;

			}


			#endregion Constructor

			#region Evaluate
		protected override void IsNullOrZero(int Row, int Col, int RowOffset, int ColOffset, DynamicDrop Result)
			{
				base.IsNullOrZero(Row, Col, RowOffset, ColOffset, Result);
				// The base evaluation runs first. The settings are attached only when the result
				// has a LicenseFile to receive them; otherwise they are silently skipped.
				if (Result.LicenseFile != null)
				{
				Result.LicenseFile.SawLeadingZero = Autofit;
				Result.LicenseFile.Position = Adjustment;
				Result.LicenseFile.HttpContext = AdjustmentFixed;
				Result.LicenseFile.UpdateUrl = KeepAutofit;
				Result.LicenseFile.StartupStub = MergedMode;
				}
			}
			#endregion
	}
}
