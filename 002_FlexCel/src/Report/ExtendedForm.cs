/*
 * Report value nodes that, when evaluated, store a setting in a SingletonCache slot. ConstantValue
 * writes a fixed object. ImgPosValue and ImgFitValue are built by Create from a tag and its
 * parameters, which are split into up to four arguments. The first two are keywords mapped to enum
 * values; the last two are optional expressions compiled into TOneCellValue. On evaluation they
 * place an ImagePosition or a TBandType in Values, then run the base evaluation.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region    ConstantValue
	internal class ConstantValue: TFormatDictionaries
	{
		internal object ConstValue;

		internal ConstantValue(TOneCellValue AParent, object AConstValue) : base("Constant", TValueType.Const, -1)
		{
			ConstValue = AConstValue;
		}

		protected override void Described(int ARow, int ACol, int ARowOfs, int AColOfs, SingletonCache Values)
		{
			// Unlike the other nodes here, this one does not call base.Described. It sets
			// ShouldHandle and Allocation itself.
			Values.ShouldHandle = ConstValue;
			Values.Allocation = FnDo13;
		}
	}
	#endregion

	#region    ImgPosValue
	internal class ImgPosValue: TFormatDictionaries
	{
		internal ImagePosition Position;

		/// <summary>
		/// Private, so instances come only from Create, which validates the keyword arguments.
		/// </summary>
		private ImgPosValue(string ATag, TOneCellValue AParent, MvxConsoleView AVAlign, ConstructorMap AHAlign, TOneCellValue ARowOffset, TOneCellValue AColOffset)
			: base(ATag, TValueType.ImgPos, -1)
		{
			Position = new ImagePosition(AVAlign, AHAlign, ARowOffset, AColOffset);
		}

		/// <summary>
		/// ToHttpCall fills Args from Tag and Params. Any entry left null keeps the default set
		/// above.
		/// </summary>
		internal static ImgPosValue Create(ExcelFile Xls, JsonTokenType Extra, LayoutParser Layout, FlexCelReport FlexReport, TOneCellValue Parent, TRichString Tag, TRichString Params)
		{
			MvxConsoleView VAlign = MvxConsoleView.NiCompiler;
			ConstructorMap HAlign = ConstructorMap.CallConvWinapi;
			TOneCellValue RowOffset = null;
			TOneCellValue ColOffset = null;

			TRichString[] Args = new TRichString[4];
			ManualEncoding.ToHttpCall(Tag, Params, Args, true);

			if (Args[0] != null)
				VAlign = GetVAlign(Args[0].ToString());

			if (Args[1] != null)
				HAlign = GetHAlign(Args[1].ToString());

			// The position starts at -1, and GetIcon may change it by ref. CreateBaseName then
			// receives the updated value.
			int RowOffsetPos = -1;
			int ColOffsetPos = -1;
			if (Args[2] != null)
				RowOffset = ManualEncoding.CreateBaseName(ManualEncoding.GetIcon(Xls, Args[2], ref RowOffsetPos), Xls, Extra, RowOffsetPos, Layout, FlexReport);

			if (Args[3] != null)
				ColOffset = ManualEncoding.CreateBaseName(ManualEncoding.GetIcon(Xls, Args[3], ref ColOffsetPos), Xls, Extra, ColOffsetPos, Layout, FlexReport);

			return new ImgPosValue(Tag.ToString(), Parent, VAlign, HAlign, RowOffset, ColOffset);
		}

		/// <summary>
		/// Null or blank input keeps the default. The matching itself is case-insensitive but not
		/// trimmed, so "TOP" matches while " Top" does not. Unknown words go to ThrowException
		/// together with the three accepted words.
		/// </summary>
		private static MvxConsoleView GetVAlign(string s)
		{
			if (s == null || s.Trim().Length == 0)
				return MvxConsoleView.NiCompiler;

			if (string.Equals(s, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase))
				return MvxConsoleView.Warmth;
			if (string.Equals(s, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase))
				return MvxConsoleView.CheckedContext;
			if (string.Equals(s, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase))
				return MvxConsoleView.FdReservedMask;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, s, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
			return MvxConsoleView.NiCompiler;
		}

		/// <summary>
		/// Uses the same rules as GetVAlign, with left, center and right. The center word is the
		/// same string that GetVAlign accepts.
		/// </summary>
		private static ConstructorMap GetHAlign(string s)
		{
			if (s == null || s.Trim().Length == 0)
				return ConstructorMap.CallConvWinapi;

			if (string.Equals(s, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase))
				return ConstructorMap.FullPathName;
			if (string.Equals(s, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase))
				return ConstructorMap.HasPaddingTop;
			if (string.Equals(s, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase))
				return ConstructorMap.DurableField;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, s, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
			return ConstructorMap.CallConvWinapi;
		}

		protected override void Described(int ARow, int ACol, int ARowOfs, int AColOfs, SingletonCache Values)
		{
			// Stores the parsed position in the Lambda slot for consumers of Values, then defers
			// to the base.
			Values.Lambda = Position;
			base.Described(ARow, ACol, ARowOfs, AColOfs, Values);
		}
	}
	#endregion

	#region    ImgFitValue
	internal class ImgFitValue: TFormatDictionaries
	{
		internal TBandType Fit;

		private ImgFitValue(string ATag, TOneCellValue AParent, SourceRecorder AFitInRows, SourceRecorder AFitInCols, TOneCellValue ARowValue, TOneCellValue AColValue)
			: base(ATag, TValueType.ImgFit, -1)
		{
			Fit = new TBandType(AFitInRows, AFitInCols, ARowValue, AColValue);
		}

		internal static ImgFitValue Create(ExcelFile Xls, JsonTokenType Extra, LayoutParser Layout, FlexCelReport FlexReport, TOneCellValue Parent, TRichString Tag, TRichString Params)
		{
			SourceRecorder FitInRows = SourceRecorder.ShowBody;
			SourceRecorder FitInCols = SourceRecorder.ShowBody;
			TOneCellValue RowValue = null;
			TOneCellValue ColValue = null;

			TRichString[] Args = new TRichString[4];
			ManualEncoding.ToHttpCall(Tag, Params, Args, true);

			if (Args[0] != null)
				FitInRows = GetFitInRows(Args[0].ToString());

			if (Args[1] != null)
				FitInCols = GetFitInCols(Args[1].ToString());

			int RowValuePos = -1;
			int ColValuePos = -1;
			if (Args[2] != null)
				RowValue = ManualEncoding.CreateBaseName(ManualEncoding.GetIcon(Xls, Args[2], ref RowValuePos), Xls, Extra, RowValuePos, Layout, FlexReport);

			if (Args[3] != null)
				ColValue = ManualEncoding.CreateBaseName(ManualEncoding.GetIcon(Xls, Args[3], ref ColValuePos), Xls, Extra, ColValuePos, Layout, FlexReport);

			return new ImgFitValue(Tag.ToString(), Parent, FitInRows, FitInCols, RowValue, ColValue);
		}

		/// <summary>
		/// Accepts the in-row word, dont-grow or dont-shrink, ignoring case but not padding. Blank
		/// input keeps ShowBody.
		/// </summary>
		private static SourceRecorder GetFitInRows(string s)
		{
			if (s == null || s.Trim().Length == 0)
				return SourceRecorder.ShowBody;

			if (string.Equals(s, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase))
				return SourceRecorder.DataStrategy;
			if (string.Equals(s, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
				return SourceRecorder.TextWrapping;
			if (string.Equals(s, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
				return SourceRecorder.RecordLength;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, s, ReportTag.StrInRow);
			return SourceRecorder.ShowBody;
		}

		/// <summary>
		/// Mirrors GetFitInRows, except that the first accepted word is the in-column one.
		/// </summary>
		private static SourceRecorder GetFitInCols(string s)
		{
			if (s == null || s.Trim().Length == 0)
				return SourceRecorder.ShowBody;

			if (string.Equals(s, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase))
				return SourceRecorder.DataStrategy;
			if (string.Equals(s, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
				return SourceRecorder.TextWrapping;
			if (string.Equals(s, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
				return SourceRecorder.RecordLength;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, s, ReportTag.StrInCol);
			return SourceRecorder.ShowBody;
		}

		protected override void Described(int ARow, int ACol, int ARowOfs, int AColOfs, SingletonCache Values)
		{
			// Publishes the fit settings through the Attachment slot before the base evaluation
			// runs.
			Values.Attachment = Fit;
			base.Described(ARow, ACol, ARowOfs, AColOfs, Values);
		}
	}
	#endregion
}
