/*
 * Sets the visibility of the generated sheet. The constructor reads the first argument once as the
 * show, hide or very-hide keyword, and each evaluation with a target sheet assigns that visibility
 * before the base evaluation.
 */
using System;

namespace FlexCel.Report
{
	 internal class SQLiteCommand: SystemTime
	{
        private FlexCel.Core.TXlsSheetVisible Visibility;
		
		internal SQLiteCommand(string TagText, TOneCellValue Value,  FlexCel.Core.TRichString[] Args, FlexCel.Core.ExcelFile Xls, NonceDataTable DataSources, BsonBinaryType Context, FlexCelReport Owner)
			:base(TagText, TValueType.SheetVisible, -1)
		{
            // Only Args[0] is read; any further arguments are ignored.
            string s = FlexCel.Core.CustomLanguage.GetSecondaries(Args[0]).Trim();
            Visibility = ParseVisibility(s);
		}

        /// <summary>
        /// Keywords are compared ignoring case. Any other text raises
        /// ErrInvalidSheetVisibleParameters, listing the three accepted keywords.
        /// </summary>
        static private FlexCel.Core.TXlsSheetVisible ParseVisibility(string Text)
        {
            if (string.Equals(Text, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) return FlexCel.Core.TXlsSheetVisible.Visible;
            else if (string.Equals(Text, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) return FlexCel.Core.TXlsSheetVisible.Hidden;
            else if (string.Equals(Text, ReportTag.StrVeryHide, StringComparison.OrdinalIgnoreCase)) return FlexCel.Core.TXlsSheetVisible.VeryHidden;
            FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidSheetVisibleParameters, Text, ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrVeryHide);
            return FlexCel.Core.TXlsSheetVisible.Visible; //not really used.
        }

        protected override void Dictionary1(int Row, int Col, int RowOffset, int ColOffset, DataApi Values)
		{
			if (Values.AttachToByte != null)
			{
                Values.AttachToByte.SheetVisible = Visibility;
			}

			base.Dictionary1(Row, Col, RowOffset, ColOffset, Values);
		}
	}
}
