/*
 * Parses the arguments of a global autofit tag once, in the constructor, and raises a FlexCel
 * error for any text it does not accept. Each AppendLabel call copies the five resulting settings
 * onto the scanner's LanguageRow. GetModuleList reads the merged-cell forms, a prefix word plus an
 * optional signed index, and writes Order directly, which is why that field is not readonly.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Handles an AutofitSettings tag.
    /// </summary>
    internal class HttpParameter: EnumSerializer
    {
        /// <summary>
        /// Becomes Expected only for StrAutofitOn; StrAutofitOff leaves the default value.
        /// </summary>
        private readonly UpdateSettings StartNode;
        /// <summary>
        /// True for StrKeepAutofit and false for StrDontKeepAutofit; any other text raises
        /// ErrInvalidGlobalAutofit.
        /// </summary>
        private readonly bool Adaptor;
        /// <summary>
        /// Adjustment factor: blank text gives 1, and otherwise the number is divided by 100, so
        /// "110" becomes 1.1.
        /// </summary>
        private readonly double TypeDef;
        /// <summary>
        /// Fixed adjustment, rounded with Convert.ToInt32; blank text gives 0.
        /// </summary>
        private readonly int Prepare0;
        private TAutofitMerged Order;

        internal HttpParameter(string IntRange, TOneCellValue Answers, string AutoReload, string BaseUrl,
            string MaximumItems, string OptionKeyword, string OperationType)
            : base(IntRange, TValueType.AutofitSettings, -1)
        {
            if (string.Equals(AutoReload, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase)) StartNode = UpdateSettings.Expected;
            else if (!string.Equals(AutoReload, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, new object[] { AutoReload, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff });

            if (string.Equals(BaseUrl, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase)) Adaptor = true;
            else if (string.Equals(BaseUrl, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase)) Adaptor = false;
            else
                FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, new object[] { BaseUrl, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit });

            if (MaximumItems == null || MaximumItems.Length == 0)
                TypeDef = 1;
            else
            {
                if (QSimReset.PointToPalette(MaximumItems, System.Globalization.CultureInfo.InvariantCulture, out double Val))
                    TypeDef = Val /100;
                else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, new object[] { MaximumItems });
            }

            if (OptionKeyword == null || OptionKeyword.Length == 0)
                Prepare0 = 0;
            else
            {
                if (QSimReset.PointToPalette(OptionKeyword, System.Globalization.CultureInfo.InvariantCulture, out double Val))
                    Prepare0 = Convert.ToInt32(Val);
                else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, new object[] { OptionKeyword });
            }

            // Blank text gives OnLastCell, and StrAutofitModeNone and StrAutofitModeBalanced match
            // directly. Otherwise the first-cell form with "+" is tried, then the last-cell form
            // with "-". The error is raised only when neither prefix matches.
            if (OperationType == null || OperationType.Length == 0) Order = TAutofitMerged.OnLastCell;
            else if (string.Equals(OperationType, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase)) Order = TAutofitMerged.None;
            else if (string.Equals(OperationType, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase)) Order = TAutofitMerged.Balanced;
            else if (!GetModuleList(OperationType, ReportTag.StrAutofitModeFirst, "+", TAutofitMerged.OnFirstCell,
                TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell,
                            TAutofitMerged.OnFifthCell)
                && !GetModuleList(OperationType, ReportTag.StrAutofitModeLast, "-", TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne,
                TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour))
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, new object[] 
                { OperationType, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced });
        }

        /// <summary>
        /// Returns false only when the prefix is absent, so the caller can try the other form. The
        /// prefix alone picks the first entry, and a sign with a number picks that index. For
        /// example, StrAutofitModeFirst followed by "+2" gives OnThirdCell. A missing sign, a
        /// non-number or an index outside 0 to 4 raises ErrInvalidAutoFitMerged.
        /// </summary>
        private bool GetModuleList(string PreComments, string FontWeight, string PrivateBinPath, params TAutofitMerged[] DebugMessages)
        {
            if (!PreComments.StartsWith(FontWeight, StringComparison.OrdinalIgnoreCase)) return false;
            // Trimming here lets spaces sit between the prefix and the sign.
            string Rest = PreComments.Substring(FontWeight.Length).Trim();
            if (Rest.Length == 0)
            {
                Order = DebugMessages[0];
                return true;
            }
            
            if (!Rest.StartsWith(PrivateBinPath, StringComparison.Ordinal))
                FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, new object[] 
                { PreComments, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced });
            
            Rest = Rest.Substring(1);

            if (QSimReset.PointToPalette(Rest, System.Globalization.CultureInfo.InvariantCulture, out double Val))
            {
                // Convert.ToInt32 rounds, so "+1.6" selects index 2.
                int I = Convert.ToInt32(Val);
                if (I < 0 || I >= DebugMessages.Length)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, new object[] 
                    {  PreComments, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced });
                Order = DebugMessages[I];
                return true;
            }
            else FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, new object[] 
            {  PreComments, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced });

            return false;
        }

        /// <summary>
        /// The base runs first, and the settings are copied afterwards, only when LanguageRow is
        /// not null.
        /// </summary>
        protected override void AppendLabel(int DefaultAnswer, int AboutMe, int SpaRoom13, int SupportedTypes,
            JsonScanner ValueIndexes)
        {
            base.AppendLabel(DefaultAnswer, AboutMe, SpaRoom13, SupportedTypes, ValueIndexes);
            if (ValueIndexes.LanguageRow != null)
            {
                ValueIndexes.LanguageRow.TagSets = StartNode;
                ValueIndexes.LanguageRow.SimpleTypeName = TypeDef;
                ValueIndexes.LanguageRow.Accepted = Prepare0;
                ValueIndexes.LanguageRow.PrimitiveList = Adaptor;
                ValueIndexes.LanguageRow.Locator = Order;
            }
        }

    }
}
