/*
 * Applies a regular expression to the text produced by another cell value. GetAllValues splits the
 * tag arguments and reads an ignore-case flag, the pattern, a source value and an optional
 * replacement value, then builds the instance. ProcessStream evaluates the source and either
 * replaces every match or returns the first match.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class MacNewLine : Model3
    {
		internal Regex LineCount;
		internal TOneCellValue Balanced;
		internal TOneCellValue ListName;

		internal MacNewLine (string GroupKeyword, TOneCellValue IsBsonArray,
			string DateEntered, RegexOptions ParentControls, TOneCellValue IsStaticCall, TOneCellValue InputProperty):
			base(GroupKeyword, TValueType.Regex)
		{
			// The Regex is built once here and reused on every evaluation; an invalid pattern
			// fails at this point rather than during output.
			LineCount = new Regex(DateEntered, ParentControls);
			Balanced = IsStaticCall;
			ListName = InputProperty;
		}

		internal static MacNewLine GetAllValues(ExcelFile xls, UnquoteReader CodeValue1, int Author, People SourceTypeID, FlexCelReport PoolCount, TOneCellValue RequestUrl, TRichString IsRemoveOn, TRichString Signum)
		{
			List<TRichString> Args = new List<TRichString>();
			AddFilesTo7Zip.PercentEncode(IsRemoveOn, Signum, Args);

			if (Args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, IsRemoveOn);
			if (Args.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IsRemoveOn);

			string regEx = MetaWrapper.LogInternal(AddFilesTo7Zip.SkipWhitespace(xls, Args[1], ref Author));

			RegexOptions options = RegexOptions.None;
			// Starts at -1 and is passed by ref to both SkipWhitespace calls for the third and
			// fourth arguments, so the second call sees whatever the first one left in it.
			int composed = -1;

			TOneCellValue regExReplacement = AddFilesTo7Zip.TestLengthTwo(AddFilesTo7Zip.SkipWhitespace(xls, Args[2], ref composed), xls, CodeValue1, composed, SourceTypeID, PoolCount);
			TOneCellValue caseSensitive = null;

			if (Args.Count > 3)
				caseSensitive = AddFilesTo7Zip.TestLengthTwo(AddFilesTo7Zip.SkipWhitespace(xls, Args[3], ref composed), xls, CodeValue1, composed, SourceTypeID, PoolCount);

			// After trimming, only the exact texts "1" and "0" are accepted; anything else throws.
			string s = Args[0].ToString(System.Globalization.CultureInfo.CurrentCulture).Trim();
			if (s == "1") options |= RegexOptions.IgnoreCase;
			else
				if (s != "0")
					FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), s, 0, 1);

			return new MacNewLine(IsRemoveOn.ToString(), RequestUrl, regEx, options, regExReplacement, caseSensitive);
		}

		protected override void Dispose(bool RenderThreads)
		{
			try
			{
				// Sub-values are released only on the disposing path, and the base cleanup still
				// runs if one of them throws.
				if (RenderThreads)
				{
					if (Balanced != null)
						Balanced.Dispose();
					if (ListName != null)
						ListName.Dispose();
				}
			}
			finally
			{
				base.Dispose(RenderThreads);
			}
		}

		protected override void ProcessStream(int CompleteCalled, int Classification, int IsGeneral, int VisualElement, FieldRVATable Humidity)
		{
			string res = null;

			FieldRVATable origString = new FieldRVATable(Humidity.DefaultGen);
			Balanced.SetProperties(CompleteCalled, Classification, IsGeneral, VisualElement, origString);
			if (ListName != null)
			{
				FieldRVATable sub = new FieldRVATable(Humidity.DefaultGen);
				ListName.SetProperties(CompleteCalled, Classification, IsGeneral, VisualElement, sub);

				// With a fourth argument, every match in the source text is replaced by the
				// evaluated replacement text.
				res = LineCount.Replace(MetaWrapper.LogInternal(origString.Initobj), MetaWrapper.LogInternal(sub.Initobj));
			}
			else
				res = LineCount.Match(MetaWrapper.LogInternal(origString.Initobj)).ToString();

			Humidity.Initobj = res;
			Humidity.ParentFactory = CacheEntries;
		}
	}
}
