/*
 * Parses the options of a global autofit tag and copies them into the evaluation result's
 * DefaultHeight settings. The constructor checks five text arguments in order: autofit on or off,
 * keep or don't keep, a percentage adjustment, a fixed integer adjustment, and a merged-cell mode.
 * An invalid value in any of them raises its own error. CastFromString handles the merged-cell
 * modes that name a first or last cell with an optional offset. ConvertTypeAs runs the base
 * evaluation and then writes all five settings when DefaultHeight is not null.
 */
using System;
 using System.Globalization; 
 using FlexCel.Core;
 
 namespace FlexCel.Report
{
	internal class RevisionClass: EraserTool
	{
		HoganSettings CntUsage;
		bool MockDbCommand;
		double MinorVersion;
		int LogFile;
		TAutofitMerged Attempt1;

		internal RevisionClass(string ParentNode, TOneCellValue PressAnyKey, string TryBlock, string States, string IsInUpdate, string FileFound, string DefaultMode)
			: base(ParentNode, TValueType.AutofitSettings, -1)
		{
			// CntUsage is only set for the on keyword. For off, it keeps its default value.
			if (string.Equals(TryBlock, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))
			{
				CntUsage = HoganSettings.SourceLevel;
			}
			else if (string.Equals(TryBlock, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
			{
			}
			else 
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, TryBlock, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);
			}

			if (string.Equals(States, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))
			{
				MockDbCommand = true;
			}
			else if (string.Equals(States, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))
			{
				MockDbCommand = false;
			}
			else 
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, States, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);
			}

			// The adjustment is given as a percentage: empty means 1.0, and "110" is stored as
			// 1.1.
			if (IsInUpdate == null || IsInUpdate.Length == 0)
				MinorVersion = 1.0;
			else
			{
				double r;
				if (ExitProcessor.GetFieldSetter(IsInUpdate, CultureInfo.InvariantCulture, out r))
				{
					MinorVersion = r / 100.0;
				}
				else 
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, IsInUpdate);
				}
			}

			if (FileFound == null || FileFound.Length == 0)
				LogFile = 0;
			else
			{
				double r;
				if (ExitProcessor.GetFieldSetter(FileFound, CultureInfo.InvariantCulture, out r))
				{
					// Convert.ToInt32 rounds to the nearest integer, sending halves to the even
					// number, so "2.5" gives 2 and "3.7" gives 4.
					LogFile = Convert.ToInt32(r);
				}
					
				else 
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, FileFound);
				}
			}

			// An empty mode means the last cell, and None and Balanced are exact keywords.
			// Otherwise the first-cell form with "+" offsets is tried, then the last-cell form
			// with "-" offsets.
			if (DefaultMode == null || DefaultMode.Length == 0)
				Attempt1 = TAutofitMerged.OnLastCell;
			else if (string.Equals(DefaultMode, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))
				Attempt1 = TAutofitMerged.None;
			else if (string.Equals(DefaultMode, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))
				Attempt1 = TAutofitMerged.Balanced;
			else if (!CastFromString(DefaultMode, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell)
				&& !CastFromString(DefaultMode, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, DefaultMode, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			}
		}

		/// <summary>
		/// Accepts the keyword alone (offset 0) or the keyword followed by the sign and a number.
		/// For example, the first-cell keyword with " +2" is trimmed to "+2" and selects
		/// LineCount[2], OnThirdCell. The offset is rounded and must be from 0 to LineCount.Length
		/// - 1, which is 0 to 4 here. A false result only means the text does not start with the
		/// keyword.
		/// </summary>
		private bool CastFromString(string Nonces, string HasDynamic, string MapPathsToWeb, params TAutofitMerged[] LineCount)
		{
			if (!Nonces.StartsWith(HasDynamic, StringComparison.OrdinalIgnoreCase)) return false;

			string p = Nonces.Substring(HasDynamic.Length).Trim();
			if (p.Length == 0)
			{
				Attempt1 = LineCount[0];
				return true;
			}

			if (!p.StartsWith(MapPathsToWeb, StringComparison.Ordinal))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, Nonces, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			}
			p = p.Substring(1);
			double r;
			if (ExitProcessor.GetFieldSetter(p, CultureInfo.InvariantCulture, out r))
			{
				int i = Convert.ToInt32(r);
				if (i < 0 || i >= LineCount.Length)
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, Nonces, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
				}
				Attempt1 = LineCount[i];
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, Nonces, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			return false;
		}

		protected override void ConvertTypeAs(int IsZeroInteger, int SigningHost, int IsShadowing, int LocalInfo, BsonString AuthorSummary)
		{
			base.ConvertTypeAs(IsZeroInteger, SigningHost, IsShadowing, LocalInfo, AuthorSummary);

			if (AuthorSummary.DefaultHeight != null)
			{
				AuthorSummary.DefaultHeight.NewSizeRequest = CntUsage;
				AuthorSummary.DefaultHeight.Instance = MinorVersion;
				AuthorSummary.DefaultHeight.ConstantsVar = LogFile;
				AuthorSummary.DefaultHeight.Implicit = MockDbCommand;
				AuthorSummary.DefaultHeight.RunOnce = Attempt1;
			}
		}

	}
}
