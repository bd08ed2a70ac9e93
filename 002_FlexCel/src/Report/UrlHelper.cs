/*
 * An ImgFit report value: SetRange reads up to four arguments, two fit keywords and two
 * expressions. It packs them into a FixedField that each output places in DiagObject before the
 * base output runs. Missing arguments keep AutoHideDelay for the keywords and null for the
 * expressions.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class UrlHelper: CustomLanguage
	{
		private UrlHelper(string OuterTable, TOneCellValue SendWarnings, ReaderChoice colType, ReaderChoice Footers, TOneCellValue ImgWidth, TOneCellValue VerifyHttps): base(OuterTable, TValueType.ImgFit)
		{
			ColumnStrProp3 = new FlexCel.Core.FixedField(colType, Footers, ImgWidth, VerifyHttps);
		}

		internal static UrlHelper SetRange(ExcelFile TypeFreeze, TextEventArgs TopRightCellRef, DataBag ReportColored, FlexCelReport ReportEngine, TOneCellValue fixedColsCount, TRichString HorzAlign, TRichString Values)
		{
			ReaderChoice rowFit = ReaderChoice.AutoHideDelay;
			ReaderChoice db = ReaderChoice.AutoHideDelay;
			TOneCellValue Offsets = null;
			TOneCellValue Paddings = null;

			TRichString[] NewID = new TRichString[4];
			// Slots for absent arguments stay null, and the checks below rely on that.
			ToUnixTime.GetFileStream(HorzAlign, Values, NewID, true);

			if (NewID[0] != null)  rowFit = ParseRowFit(NewID[0].ToString());
			if (NewID[1] != null)  db = GetContent(NewID[1].ToString());
			// Each expression gets its own format index starting at -1, which AddWidget may set by
			// reference before WithConversion reads it.
			int offsetsFormat = -1;
			if (NewID[2] != null)  Offsets = ToUnixTime.WithConversion(ToUnixTime.AddWidget(TypeFreeze, NewID[2], ref offsetsFormat), TypeFreeze, TopRightCellRef, offsetsFormat, ReportColored, ReportEngine);
			int cultureDateFormatPattern = -1;
			if (NewID[3] != null) Paddings = ToUnixTime.WithConversion(ToUnixTime.AddWidget(TypeFreeze, NewID[3], ref cultureDateFormatPattern), TypeFreeze, TopRightCellRef, cultureDateFormatPattern, ReportColored, ReportEngine);
			return new UrlHelper(HorzAlign.ToString(), fixedColsCount, rowFit, db, Offsets, Paddings);
		}

		/// <summary>
		/// Maps the row keyword, compared ordinally and ignoring case: empty or blank gives
		/// AutoHideDelay, StrInRow gives CustomerID, StrDontGrow gives RequestPathKey and
		/// StrDontShrink gives Disposable. Anything else is reported as ErrInvalidImgFitParameter
		/// with StrInRow passed to the error. The final return is reached only if that report
		/// returns.
		/// </summary>
		private static ReaderChoice ParseRowFit(string AddingSnapshot)
		{
			if (AddingSnapshot == null || AddingSnapshot.Trim().Length == 0) return ReaderChoice.AutoHideDelay;
			else if (string.Equals(AddingSnapshot, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) return ReaderChoice.CustomerID;
			else if (string.Equals(AddingSnapshot, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return ReaderChoice.RequestPathKey;
			else if (string.Equals(AddingSnapshot, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return ReaderChoice.Disposable;
			else FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, AddingSnapshot, ReportTag.StrInRow);

			return ReaderChoice.AutoHideDelay;
		}

		/// <summary>
		/// Same mapping as ParseRowFit but for the column keyword, with StrInCol in place of
		/// StrInRow for both the match and the error.
		/// </summary>
		private static ReaderChoice GetContent(string PropertiesInFolders)
		{
			if (PropertiesInFolders == null || PropertiesInFolders.Trim().Length == 0) return ReaderChoice.AutoHideDelay;
			else if (string.Equals(PropertiesInFolders, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) return ReaderChoice.CustomerID;
			else if (string.Equals(PropertiesInFolders, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return ReaderChoice.RequestPathKey;
			else if (string.Equals(PropertiesInFolders, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return ReaderChoice.Disposable;
			else FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, PropertiesInFolders, ReportTag.StrInCol);

			return ReaderChoice.AutoHideDelay;
		}

		protected override void OutputToJson(int ScreenWidth, int DateUTC, int GoodConnection, int StringType, IsExpression IsOptional)
		{
			IsOptional.DiagObject = ColumnStrProp3;
			base.OutputToJson(ScreenWidth, DateUTC, GoodConnection, StringType, IsOptional);
		}
		
		internal FlexCel.Core.FixedField ColumnStrProp3;

	}
}
