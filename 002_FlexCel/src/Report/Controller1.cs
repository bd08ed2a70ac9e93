/*
 * Parses up to four image-position tag parameters into a vertical alignment, a horizontal
 * alignment and two further expressions. When the value is written, these are stored as a
 * FormPrompt in the execution state.
 */
namespace FlexCel.Report
{
	using System;
	using FlexCel.Core;

	internal class Controller1 : ResolveOptions
	{
		internal FormPrompt UsernameTarget;

		private Controller1(string name, TOneCellValue hAlign, ColorEnum vertical, NullableEnums horizontal, TOneCellValue first, TOneCellValue second)
			: base(name, TValueType.ImgPos, -1)
		{
			UsernameTarget = new FormPrompt(vertical, horizontal, first, second);
		}

		internal static Controller1 NoRulesTest(ExcelFile xls, CInt32Id sf, Sprite t, FlexCelReport flexCelReport, TOneCellValue cell, TRichString leftParam, TRichString rtcs)
		{
			ColorEnum l = ColorEnum.VanityUri;
			NullableEnums k = NullableEnums.BuffLength;
			TOneCellValue a = null;
			TOneCellValue b = null;


			// Parameters missing from the split stay null and keep the defaults set above.
			TRichString[] rtcsValues = new TRichString[4];
			TextboxHelper.GetForeignKey(leftParam, rtcs, rtcsValues, true);

			// The first two parameters are alignment keywords. The last two are expressions
			// compiled into cell values, each passing its own -1 variable by reference to
			// GetMaster.
			if (rtcsValues[0] != null) l = TryProcess(rtcsValues[0].ToString());
			if (rtcsValues[1] != null) k = EnumAppDomains(rtcsValues[1].ToString());

			int walk = -1;
			int search = -1;
			if (rtcsValues[2] != null) a = TextboxHelper.AtomHat1(TextboxHelper.GetMaster(xls, rtcsValues[2], ref walk), xls, sf, walk, t, flexCelReport);
			if (rtcsValues[3] != null) b = TextboxHelper.AtomHat1(TextboxHelper.GetMaster(xls, rtcsValues[3], ref search), xls, sf, search, t, flexCelReport);

			return new Controller1(leftParam.ToString(), cell, l, k, a, b);
		}

		/// <summary>
		/// Maps blank text to the default, and top, center or bottom, compared case-insensitively,
		/// to their vertical alignments. Other text is reported as an invalid image-position
		/// parameter listing the three words; the final return covers the path after that call.
		/// </summary>
		static ColorEnum TryProcess(string value)
		{
			if (value == null || value.Trim().Length == 0) return ColorEnum.VanityUri;
			if (string.Equals(value, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return ColorEnum.Endfinally;
			if (string.Equals(value, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return ColorEnum.SpecOpts;
			if (string.Equals(value, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return ColorEnum.SbWhere;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, value, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
			return ColorEnum.VanityUri;
		}

		/// <summary>
		/// Uses the same scheme for the horizontal keywords left, center and right.
		/// </summary>
		static NullableEnums EnumAppDomains(string value)
		{
			if (value == null || value.Trim().Length == 0) return NullableEnums.BuffLength;
			if (string.Equals(value, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return NullableEnums.FHasLongJmp;
			if (string.Equals(value, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return NullableEnums.NameLabel;
			if (string.Equals(value, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return NullableEnums.IntKey;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, value, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
			return NullableEnums.BuffLength;
		}

		protected override void DumpOptions(int left, int top, int right, int bottom, ExecutionState ExecutionState)
		{
			// Runs before the base call, which then clears the current value and sets the ImgPos
			// type.
			ExecutionState.TheSettings = UsernameTarget;
			base.DumpOptions(left, top, right, bottom, ExecutionState);
		}
	}
}
