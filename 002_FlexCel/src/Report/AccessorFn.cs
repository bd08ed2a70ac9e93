/*
 * Applies a regular expression to a value computed for each cell, either returning the first match
 * or replacing every match. SetLabel parses the tag's arguments: an ignore-case flag, the pattern,
 * the input expression and an optional replacement expression. The pattern is turned into a Regex
 * once, in the constructor. On each evaluation, HttpGetAsync computes the input and, if one was
 * given, the replacement, then runs Regex.Replace or Regex.Match. Dispose releases the two
 * sub-values that this object owns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class AccessorFn: IntegralSet
    {
        /// <summary>
        /// Built once from the pattern and options and reused for every cell, so the pattern cannot
        /// vary by row.
        /// </summary>
        internal Regex Field3;
        internal TOneCellValue KnownOpCodes;
        internal TOneCellValue XWPFNamespace;

        internal AccessorFn(string Localisable, TOneCellValue NoLongerNeeded, string IsSequenceEqualToEnd, RegexOptions IsXmlField, TOneCellValue GetItemRes, TOneCellValue PointerColumns)
            : base(Localisable, TValueType.Regex, -1)
        {
            Field3 = new Regex(IsSequenceEqualToEnd, IsXmlField);
            KnownOpCodes = GetItemRes;
            XWPFNamespace = PointerColumns;
        }

        internal static AccessorFn SetLabel(ExcelFile InDate, DoublePoint RowNumber, int LineTerm, Subscribe C34, FlexCelReport FilterSet, TOneCellValue Max3, TRichString TypeMd3, TRichString State4)
        {
            var list = new List<TRichString>();

            SeatCreated.LogsForBottle(TypeMd3, State4, list);
            // Three or four arguments are accepted; two arguments throw a missing-arguments error,
            // and five throw a too-many-arguments error.
            if (list.Count < 3)
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TypeMd3.ToString());
            if (list.Count > 4)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, TypeMd3.ToString());

            string pattern = InPlaceControl.TestPlugins(SeatCreated.ReadCallSite(InDate, list[1], ref LineTerm));

            RegexOptions options = RegexOptions.None;
            int row = -1;

            var input = SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(InDate, list[2], ref row), InDate, RowNumber, row, C34, FilterSet);
            TOneCellValue replacement = null;
            // ReadCallSite takes row by ref and may change it, so it is reset to -1 so that the
            // replacement is read from the same starting state as the input.
            row = -1;
            if (list.Count > 3)
                replacement = SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(InDate, list[3], ref row), InDate, RowNumber, row, C34, FilterSet);

            // After trimming, only "1" (ignore case) and "0" (case-sensitive) are accepted; any
            // other text, such as "true", throws.
            string ignoreCase = list[0].ToString(CultureInfo.CurrentCulture).Trim();
            if (ignoreCase == "1")
                options |= RegexOptions.IgnoreCase;
            else if (ignoreCase != "0") FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), ignoreCase, 0, 1);

            return new AccessorFn(TypeMd3.ToString(), Max3, pattern, options, input, replacement);
        }
        /// <summary>
        /// Sub-values are disposed only on explicit disposal; the finally block makes sure base
        /// disposal runs even if one of them throws.
        /// </summary>
        protected override void Dispose(bool First)
        {
            try
            {
                if (First)
                {
                    if (KnownOpCodes != null) KnownOpCodes.Dispose();
                    if (XWPFNamespace != null) XWPFNamespace.Dispose();
                }
            }
            finally
            {
                base.Dispose(First);
            }
        }

        protected override void HttpGetAsync(int RegistrationResults, int UserPromptedEventArgs, int CallBackDataUI, int PrevTimerStop, GoogleConsumer UniformIime)
        {
            string result = null;
            // A separate consumer holds the input's value so the caller's result object is not
            // overwritten mid-computation.
            var par = new GoogleConsumer(UniformIime.Postfix);
            KnownOpCodes.Exactly(RegistrationResults, UserPromptedEventArgs, CallBackDataUI, PrevTimerStop, par);

            if (XWPFNamespace != null)
            {
                var repl = new GoogleConsumer(UniformIime.Postfix);
                XWPFNamespace.Exactly(RegistrationResults, UserPromptedEventArgs, CallBackDataUI, PrevTimerStop, repl);
                // Every match is replaced: for example, pattern "a" on "banana" with replacement
                // "o" gives "bonono".
                result = Field3.Replace(InPlaceControl.TestPlugins(par.CalendarCache), InPlaceControl.TestPlugins(repl.CalendarCache));
            }
            else
                result = Field3.Match(InPlaceControl.TestPlugins(par.CalendarCache)).ToString();
            UniformIime.CalendarCache = result;
            UniformIime.SwitchType = WriteName;
        }
    }
}
