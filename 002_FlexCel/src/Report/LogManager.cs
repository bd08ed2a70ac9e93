/*
 * Sets the visibility of the sheet being written. The first argument is read once at construction,
 * case-insensitively, as show, hide or very hide, and any other text raises an error naming the
 * three choices. PercentEncode assigns the stored value to SheetVisible when a workbook is
 * present, and it calls the base handling in every case.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class LogManager: OAuthStrings
	{
		private TXlsSheetVisible Visibility;

		internal LogManager(string TagText, TOneCellValue CellValue, TRichString[] Args, ExcelFile Workbook, MouseHover Hover, PanoramaTile Tile, FlexCelReport FlxReport):
			base(TagText, TValueType.SheetVisible, -1)
		{
			string SVisible = FileInfoHelper.TestOneTwo(Args[0]).Trim();
			Visibility = ConvertVisibility(SVisible);
		}

		private static TXlsSheetVisible ConvertVisibility(string SVisible)
		{
			if (string.Equals(SVisible, ReportTag.StrShow, System.StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.Visible;
			if (string.Equals(SVisible, ReportTag.StrHide, System.StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.Hidden;
			if (string.Equals(SVisible, ReportTag.StrVeryHide, System.StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.VeryHidden;

			FlxMessages.ThrowException(FlxErr.ErrInvalidSheetVisibleParameters, SVisible, ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrVeryHide);
			return TXlsSheetVisible.Visible;
		}

		protected override void PercentEncode(int Row, int Col, int RowOffset, int ColOffset, MvxStoreSetup Payload)
		{
			if (Payload.Chunks != null)
				Payload.Chunks.SheetVisible = Visibility;

			base.PercentEncode(Row, Col, RowOffset, ColOffset, Payload);
		}

	}
}
