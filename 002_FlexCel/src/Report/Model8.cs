/*
 * Regular-expression tag. WriteToAsync parses its three or four arguments into a compiled pattern
 * plus an input cell value and an optional replacement cell value, and GetArgCount evaluates those
 * values for each cell and applies the pattern. The pattern is fixed at creation, while the input
 * and replacement are re-evaluated for every cell. Dispose releases both child values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

using FlexCel.Core;

namespace FlexCel.Report
{
	internal class Model8: TextSourceView
	{
		internal Regex PackageLength;
		internal TOneCellValue LeftShift;
		internal TOneCellValue InnerFactory;

		internal Model8(string script, TOneCellValue isLiteral, string pattern, RegexOptions options, TOneCellValue input, TOneCellValue replacement): 
			base(script, TValueType.Regex, -1)
		{
			PackageLength = new Regex(pattern, options);
			LeftShift = input;
			InnerFactory = replacement;
		}

		#region Creation
		internal static Model8 WriteToAsync(ExcelFile xls, MixinsFixture context, int index, THtmlMode paging, FlexCelReport currentObject, TOneCellValue isLiteral, TRichString tag, TRichString format)
		{
			List<TRichString> args = new List<TRichString>();
			OutputCache.RunFindTest(tag, format, args);
			// The arguments are, in order, the ignore-case flag, the pattern, the input and an
			// optional replacement.
			if (args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag);
			if (args.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag);

			string pattern = IntParser.WriteIntPtr(OutputCache.GenerateInc(xls, args[1], ref index));
			RegexOptions options = RegexOptions.None;

			// The input and the replacement are each parsed from a fresh -1 index, independent of
			// the index the pattern advanced.
			int subIndex = -1;
			TOneCellValue input = OutputCache.ProcessEvent(OutputCache.GenerateInc(xls, args[2], ref subIndex), xls, context, subIndex, paging, currentObject);
			TOneCellValue replacement = null;
			if (args.Count > 3)
			{
				subIndex = -1;
				replacement = OutputCache.ProcessEvent(OutputCache.GenerateInc(xls, args[3], ref subIndex), xls, context, subIndex, paging, currentObject);
			}

			// Only the trimmed text 0 or 1 is accepted; anything else throws.
			string ignoreCase = args[0].ToString(CultureInfo.CurrentCulture).Trim();
			if (ignoreCase == "1") options = RegexOptions.IgnoreCase;
			else if (ignoreCase != "0") FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), ignoreCase, 0, 1);

			return new Model8(tag.ToString(), isLiteral, pattern, options, input, replacement);
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (LeftShift != null) LeftShift.Dispose();
					if (InnerFactory != null) InnerFactory.Dispose();
				}
			}
			finally
			{
				// Runs in finally so the base is disposed even if a child Dispose throws.
				base.Dispose(disposing);
			}
		}
		#endregion

		#region Abstract Implementation
		protected override void GetArgCount(int x, int y, int pageIndex, int childCount, DotClass fill)
		{
			string result;
			DotClass inputValue = new DotClass(fill.TextBlock);
			LeftShift.PutRecord(x, y, pageIndex, childCount, inputValue);

			// With a replacement, every match is replaced. Without one, the text of the first
			// match is returned, or an empty string when nothing matches. For example, pattern a+
			// with ignore case on bAAc gives AA.
			if (InnerFactory != null)
			{
				DotClass replacementValue = new DotClass(fill.TextBlock);
				InnerFactory.PutRecord(x, y, pageIndex, childCount, replacementValue);
				result = PackageLength.Replace(IntParser.WriteIntPtr(inputValue.Rolling), IntParser.WriteIntPtr(replacementValue.Rolling));
			}
			else
			{
				result = PackageLength.Match(IntParser.WriteIntPtr(inputValue.Rolling)).ToString();
			}

			fill.Rolling = result;
			fill.AllocSize = ImportCss;
		}
		#endregion
	}
}
