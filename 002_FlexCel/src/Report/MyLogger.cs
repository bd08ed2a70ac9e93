/*
 * Sets the visibility of the output sheet. The first tag parameter is evaluated to text, trimmed,
 * and matched case-insensitively against the show, hide and very-hide tags when the node is built,
 * so a bad value fails at construction rather than when applied. MarkAsChanged then copies the
 * parsed value to the sheet.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class MyLogger : NodeList
    {
        private TXlsSheetVisible SheetVisibility;

        internal MyLogger(string name, TOneCellValue valueList, TRichString[] parameters, ExcelFile xls, RegExNode value, CorpubPublish band, FlexCelReport reportObj)
            : base(name, TValueType.SheetVisible, -1)
        {
            // Only parameters[0] is read; any further parameters are ignored here.
            string sVisible = Anchor.LoadLayout(parameters[0]).Trim();
            this.SheetVisibility = ParseVisibility(sVisible);
        }

        private static TXlsSheetVisible ParseVisibility(string visibility)
        {
            if (string.Equals(visibility, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase))
                return TXlsSheetVisible.Visible;

            if (string.Equals(visibility, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase))
                return TXlsSheetVisible.Hidden;

            if (string.Equals(visibility, ReportTag.StrVeryHide, StringComparison.OrdinalIgnoreCase))
                return TXlsSheetVisible.VeryHidden;

            FlxMessages.ThrowException(FlxErr.ErrInvalidSheetVisibleParameters, visibility, ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrVeryHide);
            // The compiler needs a return after the error call; Visible is just the value given.
            return TXlsSheetVisible.Visible;
        }

        protected override void  MarkAsChanged(int row, int col, int rowOffset, int colOffset, IndexedNode result)
        {
 	        if (result.AllUpper != null)
                result.AllUpper.SheetVisible = SheetVisibility;
 
            base.MarkAsChanged(row, col, rowOffset, colOffset, result);
        }
    }
}
