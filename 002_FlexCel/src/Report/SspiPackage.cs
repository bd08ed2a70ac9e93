/*
 * Reads five autofit settings from the tag's arguments in the constructor and checks each against
 * accepted keywords or a number. Every invalid value throws an error that lists the accepted
 * choices. ToLineRange runs the base logic first. It then copies all five values into the global
 * autofit record when that record exists. The settings are: an on/off switch, a keep or don't-keep
 * flag, a percentage adjustment, a fixed adjustment, and the handling of merged cells.
 */
using System;
using System.Globalization;
using FlexCel.Core;

#pragma warning disable 1591 // this is internal

namespace FlexCel.Report
{
    internal class SspiPackage : ProcSym32
    {
        /// <summary>
        /// Assigned only for the "on" keyword. For "off" it keeps the enum's default value, which
        /// InsertedBlock treats as not yet set.
        /// </summary>
        private readonly RecordedOutput MergeFile;
        private readonly bool Isvolatile;
        private readonly double MidpointsDepth;
        private readonly int NamePrompt;
        private TAutofitMerged ScreenBlendOp;

        internal SspiPackage(string Install, TOneCellValue NodeValue, string ResolvedLinkTo, string IndentCaseBody, string DownloadPath, string CharacterClass, string LinkedId)
            : base(Install, TValueType.AutofitSettings, -1)
        {
            // The match ignores case. Text that is neither keyword, including null or empty text,
            // throws.
            if (string.Equals(ResolvedLinkTo, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase)) MergeFile = RecordedOutput.LoadQueue;
            else if (!string.Equals(ResolvedLinkTo, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase)) FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, ResolvedLinkTo, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);

            // There is no default for this flag: empty or null text matches neither keyword and
            // throws.
            if (string.Equals(IndentCaseBody, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase)) Isvolatile = true;
            else if (string.Equals(IndentCaseBody, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase)) Isvolatile = false;
            else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, IndentCaseBody, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);

            // An empty value means a factor of 1. Otherwise the percentage is divided by 100, so
            // "110" gives 1.1.
            if (DownloadPath == null || DownloadPath.Length == 0) MidpointsDepth = 1;
            else
            {
                double DummyJmp = 0;
                if (FlexCel.Core.ActionCallBase.ConvertToArray(DownloadPath, CultureInfo.InvariantCulture, out DummyJmp))
                {
                    MidpointsDepth = DummyJmp / 100d;
                }
                else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, DownloadPath);
            }

            // An empty value gives 0. Convert.ToInt32 rounds to the nearest even number, so "2.5"
            // gives 2 and "3.5" gives 4.
            if (CharacterClass == null || CharacterClass.Length == 0) NamePrompt = 0;
            else
            {
                double DummyJmp = 0;
                if (FlexCel.Core.ActionCallBase.ConvertToArray(CharacterClass, CultureInfo.InvariantCulture, out DummyJmp))
                {
                    NamePrompt = Convert.ToInt32(DummyJmp);
                }
                else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, CharacterClass);
            }

            // An empty value gives OnLastCell. The two fixed keywords are then tested, followed by
            // the "first" and "last" forms, which may carry an offset. The helper sets
            // ScreenBlendOp itself, so the matching branches have empty bodies.
            if (LinkedId == null || LinkedId.Length == 0) ScreenBlendOp = TAutofitMerged.OnLastCell;
            else if (string.Equals(LinkedId, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase)) ScreenBlendOp = TAutofitMerged.None;
            else if (string.Equals(LinkedId, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase)) ScreenBlendOp = TAutofitMerged.Balanced;
            else if (OnInvertCase(LinkedId, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell)) { }
            else if (OnInvertCase(LinkedId, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour)) { }
            else FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, LinkedId, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
        }

        /// <summary>
        /// Returns false only when the text does not start with the keyword (ignoring case). The
        /// trimmed remainder chooses the entry: empty text picks Existing[0]. Otherwise the
        /// remainder must begin with the given sign, and the rounded number after it indexes
        /// Existing. For example, the last keyword followed by "-1" gives OnLastCellMinusOne. Five
        /// entries are passed, so only offsets 0 to 4 are valid.
        /// </summary>
        private bool OnInvertCase(string ParentSpaceId, string LoadedSchemas, string RotateZoom, params TAutofitMerged[] Existing)
        {
            if (!ParentSpaceId.StartsWith(LoadedSchemas, StringComparison.OrdinalIgnoreCase)) return false;
            string Tomorrow = ParentSpaceId.Substring(LoadedSchemas.Length).Trim();
            if (Tomorrow.Length == 0)
            {
                ScreenBlendOp = Existing[0];
                return true;
            }
            // A sign other than the expected one, such as "+" after the last keyword, throws.
            if (!Tomorrow.StartsWith(RotateZoom, StringComparison.Ordinal)) FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, ParentSpaceId, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
            Tomorrow = Tomorrow.Substring(1);
            double DummyJmp = 0;
            if (FlexCel.Core.ActionCallBase.ConvertToArray(Tomorrow, CultureInfo.InvariantCulture, out DummyJmp))
            {
                int DelegateId = Convert.ToInt32(DummyJmp);
                // An offset outside the passed list, such as "+7", throws instead of indexing past
                // the array.
                if (DelegateId < 0 || DelegateId >= Existing.Length) FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, ParentSpaceId, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
                ScreenBlendOp = Existing[DelegateId];
                return true;
            }
            else FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, ParentSpaceId, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);

            return false;
        }

        protected override void ToLineRange(int ArrayItemCount, int IsEmptyTag, int ExcludedDates, int IsBoolean, RootModule LinesRenderer)
        {
            base.ToLineRange(ArrayItemCount, IsEmptyTag, ExcludedDates, IsBoolean, LinesRenderer);
            // Nothing is copied when there is no global autofit record.
            if (LinesRenderer.GoodXri != null)
            {
                LinesRenderer.GoodXri.Identifiers = MergeFile;
                LinesRenderer.GoodXri.Improvements = MidpointsDepth;
                LinesRenderer.GoodXri.Indigo = NamePrompt;
                LinesRenderer.GoodXri.VarType = Isvolatile;
                LinesRenderer.GoodXri.Velocity = ScreenBlendOp;
            }
        }
    }
}
