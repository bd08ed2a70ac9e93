/*
 * Implements a regular-expression tag. It takes an ignore-case flag, a pattern, an input
 * expression and an optional replacement expression. The pattern is fixed when the tag is parsed
 * and compiled once in the constructor, while the input and replacement are evaluated each time
 * the node runs. With a replacement, every match in the input is replaced; without one, the text
 * of the first match is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal sealed class IntervalUnit: NodeList
	{
		private readonly Regex value;
		private readonly TOneCellValue condition;
		private readonly TOneCellValue replacement;

		internal IntervalUnit(string value, TOneCellValue condition, string pattern, RegexOptions options, TOneCellValue column, TOneCellValue replacement)
			: base(value, TValueType.Regex, -1)
		{
			this.value = new Regex(pattern, options);
			// The column argument is the input expression built in Parse; the condition argument
			// is not stored.
			this.condition = column;
			this.replacement = replacement;
		}

		internal static IntervalUnit Parse(ExcelFile xls, RegExNode exNode, int level, CorpubPublish format, FlexCelReport report, TOneCellValue column, TRichString value, TRichString modifiers)
		{
			List<TRichString> o= new List<TRichString>();
			MvxAppStart.MakeLevelsAuto(value, modifiers, o);

			// Three or four arguments are accepted: flag, pattern, input and optional replacement.
			if (o.Count < 3)
			{
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, value.ToString());
			}
			else if (o.Count > 4)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, value.ToString());
			}

			// The pattern is evaluated once here, so a pattern that depends on the data row does
			// not change per row. An invalid pattern makes the Regex constructor throw during
			// parsing.
			string pattern = Anchor.LoadLayout(MvxAppStart.UpdateOne(xls, o[1], ref level));
			RegexOptions options = RegexOptions.None;

		    int darLevel = -1;
			TOneCellValue str = MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(xls, o[2], ref darLevel), xls, exNode, darLevel, format, report);

			TOneCellValue repl = null;
			darLevel = -1;
			if (o.Count > 3)
			{
				repl = MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(xls, o[3], ref darLevel), xls, exNode, darLevel, format, report);
			}

			string optionString = o[0].ToString(CultureInfo.CurrentCulture).Trim();
			// Only "0" or "1" after trimming is accepted; "1" adds IgnoreCase.
			if (optionString == "1")
				options |= RegexOptions.IgnoreCase;
			else if (optionString != "0")
				FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), optionString, 0, 1);

			return new IntervalUnit(value.ToString(), column, pattern, options, str, repl);

		}

		#region IDisposable
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (condition != null) condition.Dispose();
					if (replacement != null) replacement.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		protected override void MarkAsChanged(int parent, int column, int level, int resultType2, IndexedNode runnersChilden)
		{
			string value = null;
			IndexedNode n = new IndexedNode(runnersChilden.SchemeField);
			// The input is evaluated into its own node, which shares the caller's SchemeField.
			condition.ToProper(parent, column, level, resultType2, n);

			if (replacement != null)
			{
				IndexedNode repl = new IndexedNode(runnersChilden.SchemeField);
				replacement.ToProper(parent, column, level, resultType2, repl);
				// With pattern \d+ and input ab12cd34, a replacement of # gives ab#cd#.
				value = this.value.Replace(Anchor.LoadLayout(n.HTTOPRIGHT), Anchor.LoadLayout(repl.HTTOPRIGHT));
			}
			else
				value = this.value.Match(Anchor.LoadLayout(n.HTTOPRIGHT)).ToString();

			runnersChilden.HTTOPRIGHT = value;
            // Records the result type on the caller's node after the value is stored.
            runnersChilden.FindDuration = MultiPolygon;
		}
	}
}
