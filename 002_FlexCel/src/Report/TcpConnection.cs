/*
 * Applies a regular expression to a text value, returning either the first match or the text with
 * every match replaced. HasExtension reads an ignore-case flag, a pattern, the input expression
 * and an optional replacement expression. The pattern is evaluated once while parsing and compiled
 * into a Regex in the constructor. IsNullOrZero evaluates the input, and the replacement when
 * present, for each cell and stores the resulting string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
    internal class TcpConnection : SearchPanel
    {
        /// <summary>
        /// Built once from the parsed pattern text, so the pattern does not change from cell to
        /// cell. new Regex throws ArgumentException for an invalid pattern, so a bad pattern fails
        /// when the tag is parsed.
        /// </summary>
        internal Regex ScriptContent;
        /// <summary>
        /// Input expression, taken from the third argument.
        /// </summary>
        internal TOneCellValue Startsym;
        /// <summary>
        /// Replacement expression from the optional fourth argument; when it is null, IsNullOrZero
        /// returns the match instead of replacing.
        /// </summary>
        internal TOneCellValue WriteCount;

        internal TcpConnection(string objectsLoaded, TOneCellValue currentTokens, string purgingStore, RegexOptions closeCount, TOneCellValue underlyingType, TOneCellValue sourceFilePath)
            : base(objectsLoaded, TValueType.Regex, -1)
        {
            ScriptContent = new Regex(purgingStore, closeCount);
            Startsym = underlyingType;
            WriteCount = sourceFilePath;
        }

        internal static TcpConnection HasExtension(ExcelFile xls, MainStrings mainFolder, int recordNum, MasterWithList lineEnding, FlexCelReport readWindow, TOneCellValue readMode, TRichString datePlaced, TRichString allAfter)
        {
            List<TRichString> args = new List<TRichString>();
            ActionLog.ObjectFromYaml(datePlaced, allAfter, args);

            // Three or four arguments are allowed: flag, pattern, input and an optional
            // replacement.
            if (args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, datePlaced.ToString());
            if (args.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, datePlaced.ToString());

            string rgx = SearchPane.AddScope(ActionLog.Listen(xls, args[1], ref recordNum));

            var ro = RegexOptions.None;
            int ap = -1;
            TOneCellValue repl = ActionLog.DisableAsync(ActionLog.Listen(xls, args[2], ref ap), xls, mainFolder, ap, lineEnding, readWindow);
            TOneCellValue n = null;
            ap = -1;
            if (args.Count > 3) n = ActionLog.DisableAsync(ActionLog.Listen(xls, args[3], ref ap), xls, mainFolder, ap, lineEnding, readWindow);

            // The flag must be exactly 0 or 1 after trimming. 1 adds IgnoreCase, and any other
            // text, such as true, raises ErrInvalidValue.
            string ignoreCase = args[0].ToString((CultureInfo.CurrentCulture)).Trim();
            if (ignoreCase == "1")
            {
                ro |= RegexOptions.IgnoreCase;
            }
            else if (ignoreCase != "0")
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), ignoreCase, 0, 1);
            }


            return new TcpConnection(datePlaced.ToString(), readMode, rgx, ro, repl, n);
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
					if (Startsym != null) Startsym.Dispose();
					if (WriteCount != null) WriteCount.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion

		protected override void IsNullOrZero(int value2v, int value3, int value4, int value5, DynamicDrop valToReturn2)
        {
            string ret = null;
            var ddoName = new DynamicDrop(valToReturn2.SpanStack);
            Startsym.Test2x1x0(value2v, value3, value4, value5, ddoName);

            if (WriteCount != null)
            {
                var ddoRep = new DynamicDrop(valToReturn2.SpanStack);
                WriteCount.Test2x1x0(value2v, value3, value4, value5, ddoRep);

                // Regex.Replace replaces every match, and the replacement text may use group
                // references such as $1.
                ret = ScriptContent.Replace(SearchPane.AddScope(ddoName.NextRoleIndex), SearchPane.AddScope(ddoRep.NextRoleIndex));
            }
            else
            {
                // Match.ToString gives the matched text, or an empty string when nothing matches.
                ret = ScriptContent.Match(SearchPane.AddScope(ddoName.NextRoleIndex)).ToString();
            }
            valToReturn2.NextRoleIndex = ret;
            valToReturn2.GetOnly = FOrdinal;
        }
    }
}
