/*
 * Applies a regular expression to a value evaluated per cell: with a replacement value every match
 * is replaced, and without one the first match is returned. AbsoluteUrls parses the tag arguments
 * (ignore-case flag, pattern, search value, optional replacement), compiles the Regex once and
 * builds the nested values. ExecuteResult evaluates those values for the current cell and writes
 * the string result. Dispose releases the nested values.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;
using System.Text.RegularExpressions;

#pragma warning disable 1591

namespace FlexCel.Report
{
	///<summary>
	/// Replaces every match of a regular expression in a value, or returns the first match when there is nothing to replace with.
	///</summary>
	internal class InstanceCache: SkipException
	{
        private readonly Regex Matcher;
		private readonly TOneCellValue SearchValue;
        private readonly TOneCellValue ReplaceValue;

        #region IDisposable Members
        /// <summary>
        /// Releases the unmanaged resources, disposes the nested call and the nested parameter arguments and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
					if (SearchValue != null) SearchValue.Dispose();
					if (ReplaceValue != null) ReplaceValue.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion


		internal InstanceCache(string TagText, TOneCellValue DefaultValue, string Pattern, RegexOptions Options, TOneCellValue aSearchValue, TOneCellValue aReplaceValue):
			base(TagText, TValueType.Regex)
		{
            // Built once per tag; an invalid pattern throws here, while the tag is read, not
            // during execution.
            Matcher = new Regex(Pattern, Options);
			SearchValue = aSearchValue;
			ReplaceValue = aReplaceValue;
		}

		internal static InstanceCache AbsoluteUrls(ExcelFile Xls, FuncUtil Funcs, int StartPos, PowerSetting Config, FlexCelReport Owner, TOneCellValue DefaultValue, TRichString TagText, TRichString TagParams)
		{
			List<TRichString> Args = new List<TRichString>();
			MockBuilder.TestOfTypeB(TagText, TagParams, Args);

			// Three or four arguments: ignore-case flag, pattern, value to search, optional
			// replacement.
			if (Args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TagText.ToString());
			if (Args.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, TagText.ToString());

			// The pattern is read once as fixed text; the search and replace arguments become
			// values evaluated per cell.
			string Pattern = LogWriter.RemoveHandlers(MockBuilder.ShowMenu(Xls, Args[1], ref StartPos));
			RegexOptions Options = RegexOptions.None;

			int tc = -1;
			TOneCellValue searchVal = MockBuilder.ReadGuid(MockBuilder.ShowMenu(Xls, Args[2], ref tc), Xls, Funcs, tc, Config, Owner);
            TOneCellValue replaceVal = null;
            if (Args.Count > 3)
            {
				replaceVal = MockBuilder.ReadGuid(MockBuilder.ShowMenu(Xls, Args[3], ref tc), Xls, Funcs, tc, Config, Owner);
		    }

			// Only "1" or "0" after trimming is accepted; "1" adds IgnoreCase and anything else
			// throws.
			string ignoreCase = Args[0].ToString(CultureInfo.CurrentCulture).Trim();
			if (ignoreCase == "1") Options |= RegexOptions.IgnoreCase;
			else if (ignoreCase != "0") FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), ignoreCase, 0, 1);

			return new InstanceCache(TagText.ToString(), DefaultValue, Pattern, Options, searchVal, replaceVal);
		}

		protected override void ExecuteResult(int RowBase, int ColBase, int RowOffset, int ColOffset, TimerMessage Result)
		{
			string resString = null;

			// Each nested value writes into its own temporary message built from the current
			// TimesTriggered, so Result only gets the final string.
			TimerMessage tmpValue = new TimerMessage(Result.TimesTriggered);
			SearchValue.OpenSCManager(RowBase, ColBase, RowOffset, ColOffset, tmpValue);
			if (ReplaceValue != null)
			{
				TimerMessage tmpReplaceWith = new TimerMessage(Result.TimesTriggered);
				ReplaceValue.OpenSCManager(RowBase, ColBase, RowOffset, ColOffset, tmpReplaceWith);
				// Regex.Replace substitutes every match, e.g. pattern "a" with "x" turns "banana"
				// into "bxnxnx".
				resString = Matcher.Replace(LogWriter.RemoveHandlers(tmpValue.Committed2), LogWriter.RemoveHandlers(tmpReplaceWith.Committed2));
		    }
			else
            {
				// Without a replacement only the first match is kept; no match yields an empty
				// string.
				resString = Matcher.Match(LogWriter.RemoveHandlers(tmpValue.Committed2)).ToString();
			}
			Result.Committed2 = resString;
			Result.ConvertVisitor = AdtTokenHeader;
		}

	}
}
