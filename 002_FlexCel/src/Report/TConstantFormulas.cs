/*
 * Builds and evaluates four kinds of report tag values, three of them created by static factories
 * that parse tag arguments through TTagParser, and all of them filled in per cell through
 * DoEvaluate. ZeroIdChecker follows a cell reference, optionally on another sheet, and wraps the
 * parsed content of that cell. Utility resolves an include through the report's OnGetInclude event
 * and queues a deferred TIncludeRange. HostInstaller applies a regular expression match or replace
 * to an evaluated value, and Invocation flags its result as a formula. Reference nesting shares
 * the workbook's active sheet and the TLevelExpressions level, which is checked against
 * ExpressionRecursionLimit to stop circular references.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ZeroIdChecker : TTagValue
    {
        /// <summary>
        /// The value parsed from the referenced cell's content; DoEvaluate and FindAllValues both
        /// defer to it, and this object disposes it.
        /// </summary>
        private readonly TOneCellValue ConfigsDescr;

        /// <summary>
        /// Only enabledCommands is stored, and the tag's ValueType is Equal.
        /// </summary>
        internal ZeroIdChecker(string name, TOneCellValue aliases, TOneCellValue enabledCommands, int formulaParameter)
            : base(name, TValueType.Equal, formulaParameter)
        {
            ConfigsDescr = enabledCommands;
        }

        /// <summary>
        /// Resolves rpt as a cell reference and parses whatever that cell holds as a new tag
        /// expression. If the text contains the external-reference token, the part before it names
        /// the sheet and the part after it is the cell; otherwise the current active sheet is used.
        /// </summary>
        internal static ZeroIdChecker RemoveEffect(ExcelFile xls, TLevelExpressions defaultDate, int col, TBand assignValues, FlexCelReport FlexCelReport, string expression, TOneCellValue firstArg, TRichString rpt, int formulaParameter)
        {
            string formulaString = rpt.ToString();

            // The active sheet is changed to read the referenced cell, so it is saved here and
            // restored in the finally block even when the sheet name or address is invalid.
            int prevSheet = xls.ActiveSheet;
            try
            {
                string refSep = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
                int pos = formulaString.IndexOf(refSep, StringComparison.Ordinal);
                if (pos >= 0)
                {
                    xls.ActiveSheetByName = formulaString.Substring(0, pos);	//this will throw an error if SheetName is invalid.
                    formulaString = formulaString.Substring(pos + 1);
                }
                TCellAddress addr = new TCellAddress(formulaString);

                // Each nested reference raises the shared level, so a cell whose content refers
                // back to itself keeps nesting until the level passes ExpressionRecursionLimit;
                // the error then reports the uppercased sheet name and the cell reference.
                defaultDate.Level++;
                if (defaultDate.Level > FlexCelReport.ExpressionRecursionLimit)
                {
                    string circRef = xls.SheetName.ToUpperInvariant() + refSep + addr.CellRef;
                    FlxMessages.ThrowException(FlxErr.ErrCircularReference, circRef);
                }

                // The level stays raised while the referenced cell's content is parsed, so any
                // nested reference parsed inside it sees the deeper level; it is lowered only
                // after parsing returns.
                ZeroIdChecker checker = new ZeroIdChecker(expression, firstArg, TTagParser.SetFieldValue(xls.GetCellValue(addr.Row, addr.Col), xls, defaultDate, col, assignValues, FlexCelReport), formulaParameter);
                defaultDate.Level--;
                return checker;
            }
            finally
            {
                xls.ActiveSheet = prevSheet;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (ConfigsDescr != null) ConfigsDescr.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Tags the result as Equal before the wrapped value fills it in.
        /// </summary>
        protected override void DoEvaluate(int row, int col, int absRow, int absCol, TReportValue result)
        {
            result.ValueType = ValueType;
            ConfigsDescr.Evaluate(row, col, absRow, absCol, result);
        }

        /// <summary>
        /// Returns the wrapped value regardless of the arguments.
        /// </summary>
        internal override TOneCellValue FindAllValues(int sheet, int row, int applicationIds, int minExpirationDateUtc, NewTypeContext result, int unfoldError)
        {
            return ConfigsDescr;
        }

    }
	
	
    /// <summary>
    /// Receives an include value and creates a MimeTypeList out of it.
    /// </summary>
    internal class Utility: TTagValue
    {
        /// <summary>
        /// Passed to each deferred TIncludeRange and disposed with this tag, then set to null.
        /// </summary>
        internal MimeTypeList PostLiteral;
		/// <summary>
		/// True when the range option asks for rows, either alone or combined with columns.
		/// </summary>
		private readonly bool ConditionTrue;
        /// <summary>
        /// True when the range option asks for columns, either alone or combined with rows.
        /// </summary>
        private readonly bool MeasureTime;

        internal Utility(string name, TOneCellValue firstArg, MimeTypeList postLiteral, bool conditionTrue, bool measureTime)
            : base(name, TValueType.Include, -1)
        {
            PostLiteral = postLiteral;
            ConditionTrue = conditionTrue;
            MeasureTime = measureTime;
        }

        [RequiresUnreferencedCode("Part of FlexCelReport")]
        [RequiresDynamicCode("Part of FlexCelReport")]
        internal static Utility GetFirst(ExcelFile xls, TLevelExpressions defaultDate, TBand assignValues, FlexCelReport FlexCelReport, TOneCellValue firstArg, TRichString includeName, TRichString rules)
        {
            TRichString[] args = new TRichString[5];
            TTagParser.GetActiveFrame(includeName, rules, args, true);
            for (int i = 0; i < 3; i++) //the first three arguments can be formulas. We evaluate them here into literals.
            {
                if (args[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");

                // Each expression is evaluated once at position 0,0 and its value converted to
                // text with the current culture; when SetFieldValue returns null the original text
                // is kept.
                TOneCellValue vl = TTagParser.SetFieldValue(args[i].ToString(), xls, defaultDate, -1, assignValues, FlexCelReport);
                if (vl != null)
                {
                    TReportValue res = new TReportValue();
                    vl.Evaluate(0, 0, 0, 0, res);
                    if (res != null)
                    {
                        args[i] = new TRichString(Convert.ToString(res.Value, CultureInfo.CurrentCulture));
                    }
                }
            }

            // The report's OnGetInclude handler gets the first chance to supply the data; when it
            // leaves IncludeData null, TruncateDb produces it from the event, otherwise FileName
            // is reset to empty before it is passed to the MimeTypeList.
            GetIncludeEventArgs evnt = new GetIncludeEventArgs(xls, args[0].ToString(), null);
            FlexCelReport.OnGetInclude(evnt);
            if (evnt.IncludeData == null) 
            {
                evnt.IncludeData = MimeTypeList.TruncateDb(evnt, xls);
            }
            else
            {
                evnt.FileName = string.Empty;
            }

            // An empty option counts as dynamic, and matching ignores case, so only an
            // unrecognized non-empty value throws.
            string staticVal = args[3] == null ? string.Empty : args[3].ToString(CultureInfo.InvariantCulture);
            bool isStatic = string.Equals(staticVal, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
            bool isDynamic = staticVal.Length == 0 || string.Equals(staticVal, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
            if (!isStatic && !isDynamic)
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, staticVal, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);
            }

            // An empty range option leaves both flags false; the combined option sets both.
            string rangeOpt = args[4] == null ? string.Empty : args[4].ToString(CultureInfo.InvariantCulture);
            bool rangeRows = string.Equals(rangeOpt, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
            bool rangeCols = string.Equals(rangeOpt, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
            bool rangeBoth = string.Equals(rangeOpt, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
            if (rangeOpt.Length > 0 && !rangeRows && !rangeCols && !rangeBoth)
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, rangeOpt, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);
            }

            // The nested MimeTypeList gets the next nesting level, the evaluated second argument,
            // and comments gathered from the evaluated third.
            return new Utility(includeName.ToString(), firstArg,
                new MimeTypeList(evnt.IncludeData, args[1].ToString(), TTagParser.GatherComments(args[2].ToString(), includeName.ToString()), assignValues, rules.ToString(), FlexCelReport.NestingLevel + 1, FlexCelReport.IsAssetFile(), evnt.FileName, isStatic, FlexCelReport), rangeRows || rangeBoth, rangeCols || rangeBoth);
        }
        
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (PostLiteral != null) PostLiteral.Dispose();
                    PostLiteral = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        protected override void DoEvaluate(int row, int col, int absRow, int absCol, TReportValue result)
        {
            // The include is only queued when the result carries a DeferredActions list, and the
            // range is placed one row and one column after the given row and col.
            base.DoEvaluate(row, col, absRow, absCol, result);
            if (result.DeferredActions != null)
            {
                result.DeferredActions.Add(new TIncludeRange(PostLiteral, row + 1, col + 1, ConditionTrue, MeasureTime));
            }
        }
    }

	/// <summary>
	/// Matches or replaces text with a regular expression.
	/// </summary>
	internal class HostInstaller : TTagValue
	{
        /// <summary>
        /// Built once from the pattern when the tag is created, so an invalid pattern throws from
        /// the Regex constructor then rather than during evaluation.
        /// </summary>
        private readonly Regex BaseMockUri;
        /// <summary>
        /// Expression that yields the text to search.
        /// </summary>
        private readonly TOneCellValue Blendmode;
        /// <summary>
        /// Optional replacement expression; when null the tag returns the first match instead of
        /// replacing.
        /// </summary>
        private readonly TOneCellValue LogStream;

        internal HostInstaller(string name, TOneCellValue firstArg, string pattern, RegexOptions options, TOneCellValue blend, TOneCellValue log)
            : base(name, TValueType.Regex, -1)
        {
            BaseMockUri = new Regex(pattern, options);
            Blendmode = blend;
            LogStream = log;
        }

        /// <summary>
        /// Expects three or four arguments: an ignore-case flag that must be "0" or "1", the
        /// pattern, the text expression and an optional replacement expression. For example three
        /// arguments give a match-only tag, and a flag of "2" throws ErrInvalidValue.
        /// </summary>
        internal static HostInstaller TestMoveLeft(ExcelFile xls, TLevelExpressions defaultDate, int col, TBand assignValues, FlexCelReport FlexCelReport, TOneCellValue firstArg, TRichString expression, TRichString rules)
		{
			List<TRichString> args = new List<TRichString>();
            TTagParser.RuleTypeFor(expression, rules, args);
            if (args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, expression.ToString());
            if (args.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, expression.ToString());

            // The pattern is taken as text rather than parsed as an expression, and AsSingleLine
            // may update col through its ref parameter.
            string pattern = FlexCel.Core.ReactiveList.ValueToText(TTagParser.AsSingleLine(xls, args[1], ref col));
            RegexOptions options = RegexOptions.None;
            // The match and replacement expressions each start this value at -1, instead of
            // using the caller's column; only the pattern uses col.
            int priority = -1;

            TOneCellValue matchValue = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, args[2], ref priority), xls, defaultDate, priority, assignValues, FlexCelReport);

            TOneCellValue replaceValue = null;
            priority = -1;
            if (args.Count > 3)
            {
                replaceValue = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, args[3], ref priority), xls, defaultDate, priority, assignValues, FlexCelReport);
            }

            // The flag is checked only after both expressions have been parsed, with surrounding
            // spaces trimmed first.
            string ignoreCase = args[0].ToString(CultureInfo.CurrentCulture).Trim();
            if (ignoreCase == "1") options |= RegexOptions.IgnoreCase;
            else if (ignoreCase != "0") FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), ignoreCase, 0, 1);

            return new HostInstaller(expression.ToString(), firstArg, pattern, options, matchValue, replaceValue);
		}
		
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (Blendmode != null) Blendmode.Dispose();
					if (LogStream != null) LogStream.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void DoEvaluate(int row, int col, int absRow, int absCol, TReportValue result)
		{
            // Each sub-expression gets its own TReportValue that shares the caller's formula
            // context.
            string server = null;
            TReportValue resultMatch = new TReportValue(result.FormulaContext);
            Blendmode.Evaluate(row, col, absRow, absCol, resultMatch);

            if (LogStream != null)
            {
                TReportValue resultReplace = new TReportValue(result.FormulaContext);
                LogStream.Evaluate(row, col, absRow, absCol, resultReplace);
                // Replace affects every match: with pattern \d+, text a12b34 and replacement # the
                // result is a#b#.
                server = BaseMockUri.Replace(FlexCel.Core.ReactiveList.ValueToText(resultMatch.Value), FlexCel.Core.ReactiveList.ValueToText(resultReplace.Value));
            }
            else
            {
                // Only the first match is returned; with the same pattern and text this gives 12,
                // and an empty string when nothing matches.
                server = BaseMockUri.Match(FlexCel.Core.ReactiveList.ValueToText(resultMatch.Value)).ToString();
            }
			// The result is always a string, whatever type the searched value had.
			result.Value = server;
            result.ValueType = ValueType;
		}
	}

    /// <summary>
    /// A node that acts like a formula.
    /// </summary>
    internal class Invocation : TTagValue
    {
        internal Invocation(string name, TOneCellValue firstArg)
            : base(name, TValueType.Formula, -1)
        {
        }

        protected override void DoEvaluate(int row, int col, int absRow, int absCol, TReportValue result)
        {
            // Set before the base evaluation so the result is flagged as a formula on top of
            // whatever the base fills in.
            result.IsFormula = true;
            base.DoEvaluate(row, col, absRow, absCol, result);
        }
   }
}
