/*
 * Sets sheet visibility for a TValueType.SheetVisible tag. The constructor maps the first argument
 * once to Visible, Hidden or VeryHidden, and each TraceTest assigns that value to
 * InsertMarker.SheetVisible when there is one, before calling the base.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class ModuleForNancy : MarshalInfo
    {
        private TXlsSheetVisible DiskName;
        internal ModuleForNancy(string DrawFrame, TOneCellValue OAuthConsumer, TRichString[] MasterTable, ExcelFile SpaRoom15, FileActions TryBlock, ConstantCast IsPreserveSig, FlexCelReport AllFoldings)
            : base(DrawFrame, TValueType.SheetVisible, -1)
        {
            // Only the first argument is read, trimmed, and its text is fixed at construction, so
            // every evaluation applies the same visibility.
            string Value = JsonException.IdentityTest1(MasterTable[0]).Trim();
            DiskName = SendPut(Value);
        }

        private static TXlsSheetVisible SendPut(string ColumnNumber)
        {
            // Matching ignores case; any other text passes ErrInvalidSheetVisibleParameters to
            // ThrowException together with the three accepted words.
            if (string.Equals(ColumnNumber, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.Visible;
            else if (string.Equals(ColumnNumber, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.Hidden;
            else if (string.Equals(ColumnNumber, ReportTag.StrVeryHide, StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.VeryHidden;

            FlxMessages.ThrowException(FlxErr.ErrInvalidSheetVisibleParameters, ColumnNumber, ReportTag.StrShow, ReportTag.StrHide, @ReportTag.StrVeryHide);
            return TXlsSheetVisible.Visible;
        }


        protected override void TraceTest(int CorProcess, int NameCache, int MemoSaveFail, int RegexValidator, CaseStatement Referrer)
        {
            if (Referrer.InsertMarker != null)
            {
                Referrer.InsertMarker.SheetVisible = DiskName;
            }

            base.TraceTest(CorProcess, NameCache, MemoSaveFail, RegexValidator, Referrer);
        }
    }
}
