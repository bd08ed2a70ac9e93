/*
 * Implements a regex tag that either extracts the first match from a computed text or replaces
 * every match in it. BuildList reads an ignore-case flag, a pattern resolved once at parse time, a
 * source expression and an optional replacement expression. It compiles the Regex immediately, so
 * the pattern is the same for every cell. TraceTest evaluates the source, and the replacement if
 * any, per cell, applies the regex and stores the resulting string in state.ToolbarTop.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region Regex

	internal class FeedReader: MarshalInfo
	{
		/// <summary>
		/// Built in the constructor, so an invalid pattern makes the Regex constructor throw while
		/// the tag is parsed.
		/// </summary>
		private readonly Regex regex;
		private readonly TOneCellValue source;
		private readonly TOneCellValue Replacement;

		internal FeedReader(string tokenstr, TOneCellValue formulaBarValue, string pattern, RegexOptions RegexOptions, TOneCellValue sourceValue, TOneCellValue replacement):
			base(tokenstr, TValueType.Regex, -1)
		{
			regex = new Regex(pattern, RegexOptions);
			this.source = sourceValue;
			this.Replacement = replacement;
		}

		internal static FeedReader BuildList(ExcelFile Workbook, FileActions CurPtr, int ptg, ConstantCast VariableCast, FlexCelReport report, TOneCellValue formulaBarValue, 
			TRichString tokenstr, TRichString regexStr)
		{
			List<TRichString> args = new List<TRichString>();
			Js1Exception.CreateComplete(tokenstr, regexStr, args);
			// Needs three or four arguments: ignore-case flag, pattern, source and an optional
			// replacement.
			if (args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tokenstr.ToString());
			if (args.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs,  tokenstr.ToString());

			// The pattern consumes ptg by reference, while source and replacement each start from
			// initptg = -1.
			string pattern = JsonException.IdentityTest1(Js1Exception.BalanceLeftDel(Workbook, args[1], ref ptg));
			RegexOptions opt = RegexOptions.None;
			int initptg = -1;
			TOneCellValue regex = Js1Exception.Schedule(Js1Exception.BalanceLeftDel(Workbook, args[2], ref initptg), Workbook, CurPtr, initptg, VariableCast, report);
			TOneCellValue replacement = null;
			initptg = -1;
			if (args.Count > 3) replacement = Js1Exception.Schedule(Js1Exception.BalanceLeftDel(Workbook, args[3], ref initptg), Workbook, CurPtr, initptg, VariableCast, report);

			// Only "0" or "1" after trimming is accepted; any other text throws, reporting 0 and 1
			// as the allowed range.
			string ic = args[0].ToString(CultureInfo.CurrentCulture).Trim();
			if (ic == "1")
				opt |= RegexOptions.IgnoreCase;
			else if (ic != "0")
				FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), ic, 0, 1);

			return new FeedReader(tokenstr.ToString(), formulaBarValue, pattern, opt, regex, replacement);
		}


		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (source != null) source.Dispose();
					if (Replacement != null) Replacement.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void TraceTest(int row, int col, int rowOffset, int colOffset, CaseStatement state)
		{
			string outSt = null;
			CaseStatement innerSt = new CaseStatement(state.ShowNextEvent);
			this.source.LoadModules(row, col, rowOffset, colOffset, innerSt);
			if (Replacement != null)
			{
				CaseStatement replaceSt = new CaseStatement(state.ShowNextEvent);
				Replacement.LoadModules(row, col, rowOffset, colOffset, replaceSt);

				// Replace substitutes every match: pattern a+, source caab and replacement x give
				// cxb.
				outSt = this.regex.Replace(JsonException.IdentityTest1(innerSt.ToolbarTop), JsonException.IdentityTest1(replaceSt.ToolbarTop));
			}
			else
			{
				// Without a replacement, the first match is kept, so the same inputs give aa; a
				// source with no match yields an empty string.
				outSt = this.regex.Match(JsonException.IdentityTest1(innerSt.ToolbarTop)).ToString();
			}

			state.ToolbarTop = outSt;
			state.TakeWhile = Event3;
		}

	}
	#endregion
}
