/*
 * Parses one template cell's content into a TOneCellValue tree. Literal stretches become text
 * nodes, and each tag is cut out and split into an upper-cased name and its bracketed argument
 * text. The tag then becomes a child node, chosen either by its tag type or, for other names, by
 * looking it up among user values, definitions, report members and data fields. ClearValues drives
 * the scan, AddResources finds where a tag or argument ends while honoring quotes, brackets and
 * nested tags, and WrapException or GoToState split argument lists at ParamDelim. Arguments that
 * hold cell text are parsed again through PerformUp, so nested tags become nested values.
 * Definitions are tracked in settings.AspectCheckbox while they expand, which is how circular
 * definitions are caught.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

// ReSharper disable CheckNamespace
namespace FlexCel.Report
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Has no fields; all shared state, such as the settings and the TOneCellValue being built,
    /// travels through parameters.
    /// </summary>
    internal static class TableCommand
    {
        /// <summary>
        /// Returns the smaller of two positions, treating negatives as not found: (5, 9) gives 5,
        /// (5, -1) gives 5, (-1, 9) gives 9 and (-1, -1) gives -1. ClearValues passes -1 as the
        /// second position, so the result is just the next tag start or -1.
        /// </summary>
        internal static int DeleteFile(int OpenCount, int IsWarnEnabled) => OpenCount >= 0? IsWarnEnabled >= 0 ? Math.Min(OpenCount, IsWarnEnabled): OpenCount: IsWarnEnabled >= 0? IsWarnEnabled: -1;

        /// <summary>
        /// Emits the text from counterHelp up to defaultLocator (exclusive) as a literal NoiseData
        /// child of itemChanged, then moves counterHelp to defaultLocator so the caller's scan
        /// resumes there. Example: counterHelp 0 and defaultLocator 4 emit characters 0 to 3 and
        /// leave counterHelp at 4.
        /// </summary>
        private static void SetWeights(object maxTimeToLive, string accept, int defaultLocator, ref int counterHelp, TOneCellValue itemChanged)
        {
            object h = accept.Substring(counterHelp, defaultLocator - counterHelp);
            TRichString r = maxTimeToLive as TRichString;
            // When the source was rich text, the piece is rebuilt from it with counterHelp as the
            // offset, so font runs inside literal text are kept.
            if (r != null)
                h = new TRichString((string)h, r, counterHelp);

            itemChanged.MakeTreeNode(new NoiseData(itemChanged, h));
            counterHelp = defaultLocator;
        }

        /// <summary>
        /// Advances stepExpression to the end of one expression, skipping quoted text and anything
        /// between StrOpenParen and StrCloseParen. StrOpen/StrClose tags are tracked only at
        /// bracket depth zero. The scan stops on a ParamDelim at depth zero outside any string or
        /// tag. With tileHeight it also stops on the StrClose that brings tag nesting back to zero,
        /// leaving stepExpression on that index; otherwise it ends at the text length. Unbalanced
        /// quotes, brackets or tags throw afterward.
        /// </summary>
        internal static void AddResources(string sourceVersion, ref int stepExpression, bool tileHeight)
        {
            int nested = 0;
            int parens = 0;
            bool inString = false;
            while (stepExpression < sourceVersion.Length)
            {
                // A doubled quote inside a string is an escaped quote: the extra increment skips
                // the second one so it does not end the string.
                if (sourceVersion[stepExpression] == ReportTag.StrQuote)
                {
                    if (!inString) inString = true;
                    else if (stepExpression + 1 < sourceVersion.Length && sourceVersion[stepExpression + 1] == ReportTag.StrQuote) { stepExpression++; }
                    else inString = false;
                }
                else if (!inString)
                {
                    // Brackets are counted only outside strings, so brackets in quoted text never
                    // affect the depth.
                    if (sourceVersion[stepExpression] == ReportTag.StrOpenParen) parens++;
                    else if (sourceVersion[stepExpression] == ReportTag.StrCloseParen)
                    {
                        parens--;
                        // A closing bracket with no opener throws at once, reporting the character
                        // and its position.
                        if (parens < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, sourceVersion[stepExpression], stepExpression, sourceVersion);
                    }
                    else if (parens == 0)
                    {

                        // IndexOf returning the current index means the marker starts exactly
                        // here. Tag markers inside brackets are ignored, so a tag within a
                        // function argument cannot close the outer tag.
                        if (sourceVersion.IndexOf(ReportTag.StrOpen, stepExpression, StringComparison.Ordinal) == stepExpression) nested++;
                        else if (sourceVersion.IndexOf(ReportTag.StrClose, stepExpression, StringComparison.Ordinal) == stepExpression && nested > 0)
                        {
                            nested--;
                            // Only this break depends on tileHeight; argument splitting passes
                            // false and stops solely on delimiters.
                            if (nested == 0 & tileHeight) break;
                            if (nested < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, stepExpression, sourceVersion);
                        }
                        else if (nested == 0 && sourceVersion[stepExpression] == ReportTag.ParamDelim) break;
                    }
                }

                stepExpression++;
            }

            // These checks can only fire when the scan ran to the end of the text, because both
            // early stops happen with no open string, bracket or tag.
            if (inString) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, sourceVersion);
            if (parens > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, sourceVersion);
            if (nested > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, sourceVersion);
        }

        /// <summary>
        /// Removes one pair of surrounding quotes, so a string of exactly two quotes gives the empty
        /// text. Doubled quotes inside are not collapsed here.
        /// </summary>
        internal static TRichString InferredType2D(TRichString protocol)
        {
            if (protocol == null) return protocol;
            if (protocol.Length >= 2 && protocol[0] == ReportTag.StrQuote && protocol[protocol.Length - 1] == ReportTag.StrQuote) return protocol.Substring(1, protocol.Length - 2);
            return protocol;
        }

        /// <summary>
        /// Prepares one argument for parsing. Null stays null, and text wrapped in a pair of
        /// StrQuote is returned without them as literal TRichString; a quoted argument of length 5
        /// yields its middle 3 characters. Anything else goes to xls.ConvertString, which takes
        /// accepts by reference and can therefore change the caller's counter.
        /// </summary>
        internal static object InsertAsRight(ExcelFile xls, TRichString source, ref int accepts)
        {
            if (source == null) return null;
            if (source.Length >= 2 && source[0] == ReportTag.StrQuote && source[source.Length - 1] == ReportTag.StrQuote) return source.Substring(1, source.Length - 2);

            return xls.ConvertString(source, ref accepts);
        }

        /// <summary>
        /// Builds the named argument bag for a definition found in the report's CanBeReused table.
        /// The argument text is split at top-level delimiters. When type.Alternate lists parameter
        /// names, the count must match exactly, and each value goes through InsertAsRight and
        /// PerformUp and is keyed by its trimmed name. A definition without parameters returns null
        /// and rejects any non-blank argument text.
        /// </summary>
        private static OAuthTools InvalidateAll(KeyType type, TRichString option1, TRichString expression, ExcelFile xls, AnnualCalendar settings, ExpandoAddress masterXf, FlexCelReport fastReport)
        {
            List<TRichString> columns = new List<TRichString>();
            // opCount is shared by every argument, so a value ConvertString writes for one
            // argument is the starting value for the next.
            int opCount = -1;
            WrapException(option1, expression, columns);
            OAuthTools rh = null;
            if (type.Alternate != null && type.Alternate.Length > 0)
            {
                rh = new OAuthTools();
                // WrapException yields one empty piece for empty text, so a one-parameter
                // definition used with no arguments gets an empty value rather than
                // ErrMissingArgs.
                if (columns.Count < type.Alternate.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, option1.ToString());
                if (columns.Count > type.Alternate.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, option1.ToString());

                for (int i = 0; i < type.Alternate.Length; i++)
                    rh.Add(type.Alternate[i].Trim(), PerformUp(InsertAsRight(xls, columns[i], ref opCount), xls, settings, opCount, masterXf, fastReport));
            }
            else if (expression.Trim().Length > 0) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, option1);
            return rh;
        }

        /// <summary>
        /// Parses nested text with the defaults used for every nested value: removeOnCompleted
        /// false and both cx values zero.
        /// </summary>
        internal static TOneCellValue PerformUp(object userFormula, ExcelFile xls, AnnualCalendar settings, int valueS, ExpandoAddress masterXf, FlexCelReport fastReport)
        {
            return ClearValues(userFormula, xls, settings, valueS, masterXf, fastReport, false, 0, 0);
        }
        /// <summary>
        /// Builds one TOneCellValue from cell content. Values that are neither string nor
        /// TRichString become a single literal node. Text is scanned left to right: literal
        /// stretches go through SetWeights, and each tag is cut out with AddResources, split by
        /// ParseBuffer and turned into a child node. removeOnCompleted is passed on only to
        /// data-field nodes. cx1 and cx2 are passed on only to FormatCell, FormatRange and
        /// DeleteRange nodes.
        /// </summary>
        internal static  TOneCellValue ClearValues(object data, ExcelFile xls, AnnualCalendar settings, int valueAx, ExpandoAddress masterXf, FlexCelReport fastReport, bool removeOnCompleted, int cx1, int cx2)
        {
            
                // These lookup tables come from the report; without a report they stay null, and
                // the matching name lookups below are skipped.
                ColorPair lp = null;
                if (fastReport != null) lp = fastReport.Waiting;

                AttributesBag fi = null;
                if (fastReport != null) fi = fastReport.CanBeReused;
                
                PlaceGeoJson mp = null;
                if (fastReport != null) mp = fastReport.Writable;
            

            // Row and column format state starts empty, so a cell without FormatRow or FormatCol
            // tags carries blank entries; those two cases fill these fields.
            TOneCellValue c = new TOneCellValue(xls);
            c.HeaderLength = valueAx;
            c.AllowMutiple = new MethodEntry(null, null);
            c.CausedBy = new MethodEntry(null, null);
            c.Transactional = null;
            c.IsParameter = null;
            c.ThreadPattern = null;
            c.FalseBlock = null;
            if (!(data is string) && !(data is TRichString))
            {
                c.MakeTreeNode(new NoiseData(c, data));
                return c;
            }
            // The plain string drives every index search, while userData keeps the font runs for
            // the substrings cut from it; both use the same character positions.
            string userDataStr = data.ToString();
            TRichString userData = data as TRichString;
            if (userData == null) userData = new TRichString(userDataStr);
        
            int i = 0;
            // A do-while, so an empty string still runs once: no tag is found, the end becomes 0,
            // and one empty text node is added.
            do
            {
                int startTag = userDataStr.IndexOf(ReportTag.StrOpen, i, StringComparison.Ordinal);
                int plaEndTag = -1;
                int endTag = DeleteFile(startTag, plaEndTag); 
                // A tag starting at i is parsed now; otherwise the literal text before it is
                // emitted first. Example: with a tag at index 2 and i at 0, characters 0 and 1 are
                // emitted, i becomes 2, and the next pass parses the tag.
                if (endTag == i)
                {
                    int endResources = endTag;
                    int nestedLength = 0;
                    int endEnd = 0;
                    if (endTag == startTag)
                    {
                        // Finds the StrClose that matches this tag, honoring nested tags, quotes
                        // and brackets; a missing close throws rather than returning.
                        AddResources(userDataStr, ref endResources, true);
                        endEnd = 1;
                        nestedLength = ReportTag.StrOpen.Length;
                        // A '#' right after the opening marker is also skipped, so it is not part
                        // of the tag text.
                        if (endTag + ReportTag.StrOpen.Length < userDataStr.Length && userDataStr[endTag + ReportTag.StrOpen.Length] == '#') nestedLength++;
                    }
                    else
                    {
                        endResources = userDataStr.Length - 1;
                        nestedLength = 2;
                    }

                    // A negative end emits the rest of the text as a literal.
                    if (endResources < 0) SetWeights(data, userDataStr, userDataStr.Length, ref i, c);
                    else
                    {
                        // Takes the text between the opening marker and the closing marker; with
                        // endEnd 1 the length works out to endResources - i - nestedLength.
                        // Example: i 0, nestedLength 2 and endResources 9 give 7 characters
                        // starting at index 2.
                        TRichString resources = userData.Substring(i + nestedLength, endResources - (i + nestedLength) - endEnd + 1);
                        TRichString expression = null;
                        string tag = string.Empty;
                        TValueType tagType = TValueType.Comment;
                        // A recognized tag name is dispatched by its TValueType. Any other name is
                        // handled in the else branch as a value, definition, member or data field.
                        if (ParseBuffer(resources, out tag, out expression, ref tagType))
                        {
                            switch (tagType)
                            {
                                // Comment tags add no node, so they vanish from the output.
                                case TValueType.Comment:
                                    break;

                                case TValueType.IF:
                                    // IF, IFS and SWITCH are built by their own helpers, which
                                    // receive the tag text, its argument text and this cell as
                                    // parent.
                                    c.MakeTreeNode(ScriptResult.IsAccessor(xls, settings, valueAx, masterXf, fastReport, c, resources, expression));
                                    break;
                                case TValueType.IFS:
                                    c.MakeTreeNode(ToolBoxWidget.ProcessItems(xls, settings, valueAx, masterXf, fastReport, c, resources, expression));
                                    break;
                                case TValueType.SWITCH:
                                    c.MakeTreeNode(ManProcSymMips.TestBeginArray(xls, settings, valueAx, masterXf, fastReport, c, resources, expression));
                                    break;

                                case TValueType.Evaluate:
                                    // Evaluate hands its whole argument text to ImageReader
                                    // without splitting it into arguments.
                                    c.MakeTreeNode(new BooksService(resources.ToString(), c, new ImageReader(expression.ToString(), xls, masterXf, fastReport, settings)));
                                    break;

                                case TValueType.Equal:
                                    // Equal passes -1 as the font index, unlike the named-value
                                    // path below, which passes the tag's leading run font.
                                    c.MakeTreeNode(FontManager.Mixins(xls, settings, valueAx, masterXf, fastReport, resources.ToString(), c, expression, -1));
                                    break;

                                case TValueType.Preprocess:
                                    // Preprocess only flags the cell and adds no node.
                                    c.Intersection = true;
                                    break;

                                case TValueType.Defined:
                                    c.MakeTreeNode(new Birthdate(c, resources, expression, settings, fastReport, masterXf));
                                    break;
                                case TValueType.DefinedFormat:
                                    // This and the other Format cases need the report's
                                    // ResourceXslt and RelatedFinder, so without a report they add
                                    // nothing.
                                    if (fastReport == null) break;
                                    {
                                        int expCount = -1;
                                        // The format argument is parsed as cell text, so it may
                                        // itself contain tags.
                                        TOneCellValue cf = PerformUp(expression.ToString(), xls, settings, expCount, masterXf, fastReport);
                                        MethodEntry me = new MethodEntry(fastReport.ResourceXslt, fastReport.RelatedFinder);
                                        c.MakeTreeNode(NullableEnums.UndoLast(resources.ToString(), c, cf, me));
                                    }
                                    break;
                                case TValueType.FormatCell:
                                    if (fastReport == null) break;
                                    {
                                        List<TRichString> columns = new List<TRichString>();
                                        WrapException(resources, expression, columns);
                                        // The first argument is the format, parsed as raw text;
                                        // any further ones go through InsertAsRight in ReadEntity,
                                        // starting at index 1.
                                        if (columns.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, resources.ToString());
                                        int opCount = -1;
                                        TOneCellValue cf = PerformUp(columns[0].ToString(), xls, settings, opCount, masterXf, fastReport);

                                        TOneCellValue[] rest = ReadEntity(xls, settings, masterXf, fastReport, columns, 1);
                                        MethodEntry me = new MethodEntry(fastReport.ResourceXslt, fastReport.RelatedFinder);
                                        c.MakeTreeNode(TimedLock.NodeEnd(resources.ToString(), c, new LessServices(me, null, cf, rest, cx1, cx2)));
                                    }
                                    break;
                                case TValueType.Html:
                                    TRichString[] htmlArgs = new TRichString[1];
                                    // Exactly one argument is required. It must match the formula
                                    // true or false token, ignoring case, or the tag throws
                                    // ErrInvalidHtmlParam.
                                    TestMoveRight(resources, expression, htmlArgs);
                                    bool htmlValue = false;
                                    if (string.Equals(htmlArgs[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
                                        htmlValue = true;
                                    else if (!string.Equals(htmlArgs[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                                        FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, htmlArgs[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));
                                    c.MakeTreeNode(new Magazine(resources.ToString(), c, htmlValue));
                                    break;

                                case TValueType.FormatRange:
                                    if (fastReport == null) break;
                                    {
                                        List<TRichString> columns = new List<TRichString>();
                                        WrapException(resources, expression, columns);
                                        // Two leading arguments are required for LessServices; any
                                        // extra ones are converted by ReadEntity from index 2.
                                        if (columns.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, resources.ToString());

                                        int opCount = -1;
                                        TOneCellValue first = PerformUp(columns[0].ToString(), xls, settings, opCount, masterXf, fastReport);
                                        TOneCellValue second = PerformUp(columns[1].ToString(), xls, settings, opCount, masterXf, fastReport);
                                        TOneCellValue[] rest = ReadEntity(xls, settings, masterXf, fastReport, columns, 2);

                                        MethodEntry me = new MethodEntry(fastReport.ResourceXslt, fastReport.RelatedFinder);
                                        c.MakeTreeNode(new FlexCel.Core.CSDemo(resources.ToString(), c, new LessServices(me, first, second, rest, cx1, cx2)));
                                    }
                                    break;
                                case TValueType.FormatRow:
                                    if (fastReport == null) break;
                                    {
                                        List<TRichString> columns = new List<TRichString>();
                                        WrapException(resources, expression, columns);
                                        if (columns.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, resources.ToString());
                                        int opCount = -1;
                                        TOneCellValue rowFormat = PerformUp(columns[0].ToString(), xls, settings, opCount, masterXf, fastReport);
                                        // FormatRow stores its format, extra arguments and report
                                        // entry on the cell itself, not in the node that follows.
                                        c.Transactional = rowFormat;

                                        c.ThreadPattern = ReadEntity(xls, settings, masterXf, fastReport, columns, 1);
                                        MethodEntry me = new MethodEntry(fastReport.ResourceXslt, fastReport.RelatedFinder);
                                        c.AllowMutiple = me;
                                        c.MakeTreeNode(new ContinueKind(resources.ToString(), tagType, -1));
                                    }
                                    break;
                                case TValueType.FormatCol:
                                    if (fastReport == null) break;
                                    {
                                        List<TRichString> columns = new List<TRichString>();
                                        WrapException(resources, expression, columns);
                                        if (columns.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, resources.ToString());
                                        int opCount = -1;
                                        TOneCellValue colFormat = PerformUp(columns[0].ToString(), xls, settings, opCount, masterXf, fastReport);
                                        // Same as FormatRow but for columns, filling IsParameter,
                                        // FalseBlock and CausedBy.
                                        c.IsParameter = colFormat;

                                        c.FalseBlock = ReadEntity(xls, settings, masterXf, fastReport, columns, 1);
                                        MethodEntry me = new MethodEntry(fastReport.ResourceXslt, fastReport.RelatedFinder);
                                        c.CausedBy = me;
                                        c.MakeTreeNode(new ContinueKind(resources.ToString(), tagType, -1));
                                    }
                                    break;

                                case TValueType.RowHeight:
                                    {
                                        TRichString[] rowHeightArgs = new TRichString[5];
                                        // RowHeight, ColumnWidth and AutofitSettings take up to
                                        // five arguments. GoToState runs leniently here, so
                                        // missing trailing arguments leave null entries instead of
                                        // throwing, while extra ones still throw.
                                        GoToState(resources, expression, rowHeightArgs, true);
                                        c.MakeTreeNode(new FlexCel.Core.AccessorFn(resources.ToString(), c, rowHeightArgs, xls, settings, masterXf, fastReport));
                                    }
                                    break;
                                case TValueType.ColumnWidth:
                                    {
                                        TRichString[] colWidthArgs = new TRichString[5];
                                        GoToState(resources, expression, colWidthArgs, true);
                                        c.MakeTreeNode(new FlexCel.Core.ZoomBlurData(resources.ToString(), c, colWidthArgs, xls, settings, masterXf, fastReport));
                                    }
                                    break;
                                case TValueType.AutofitSettings:
                                    TRichString[] autofitargs = new TRichString[5];
                                    GoToState(resources, expression, autofitargs, true);
                                    // The first argument is trimmed as is; the other four pass
                                    // through GotoRemoval.WriteFlyweight before trimming.
                                    c.MakeTreeNode(new Associative(resources.ToString(), c, autofitargs[0].ToString().Trim(), GotoRemoval.WriteFlyweight(autofitargs[1]).Trim(), GotoRemoval.WriteFlyweight(autofitargs[2]).Trim(), GotoRemoval.WriteFlyweight(autofitargs[3]).Trim(), GotoRemoval.WriteFlyweight(autofitargs[4]).Trim()));
                                    break;
                                case TValueType.DeleteRange:
                                    int traversal = -1;
                                    TRichString[] deleteRangeArgs = new TRichString[2];
                                    // DeleteRange needs exactly two arguments: a cell value that
                                    // is parsed, and a range kind that MergeTo maps or rejects.
                                    TestMoveRight(resources, expression, deleteRangeArgs);
                                    c.MakeTreeNode(new UriIdentifier(resources.ToString(), c, new CV_EXPROCFLAGS(PerformUp(deleteRangeArgs[0].ToString(), xls, settings, traversal, masterXf, fastReport), MergeTo(deleteRangeArgs[1].ToString(), resources.ToString()), cx1, cx2)));
                                    break;

                                case TValueType.DeleteRow:
                                    // When CheckFindArgs is true the span covers 1 to
                                    // FlxConsts.Max_Columns + 1; when it is false the span is
                                    // limited to the Left and Right of masterXf.OptionValues.
                                    if (CheckFindArgs(resources, expression))
                                        c.MakeTreeNode(new Property(resources.ToString(), c, new Qtz205Job(0, 1, FlxConsts.Max_Columns + 1, 0)));
                                    else
                                        c.MakeTreeNode(new Property(resources.ToString(), c, new Qtz205Job(0, masterXf.OptionValues.Left, masterXf.OptionValues.Right, 0)));
                                    break;

                                case TValueType.DeleteCol:
                                    // Same choice for columns: rows 1 to FlxConsts.Max_Rows + 1,
                                    // or the Top and Bottom of masterXf.OptionValues.
                                    if (CheckFindArgs(resources, expression))
                                        c.MakeTreeNode(new TargetEndpoint(resources.ToString(), c, new FlexCel.Core.MvcApplication(0, 1, FlxConsts.Max_Rows + 1, 0)));
                                    else
                                        c.MakeTreeNode(new TargetEndpoint(resources.ToString(), c, new FlexCel.Core.MvcApplication(0, masterXf.OptionValues.Top, masterXf.OptionValues.Bottom, 0)));
                                    break;

                                case TValueType.MergeRange:
                                    TRichString[] mergeRangeArgs = new TRichString[1];
                                    // MergeRange requires exactly one argument, passed as plain
                                    // text.
                                    TestMoveRight(resources, expression, mergeRangeArgs);
                                    c.MakeTreeNode(new FlexCel.Core.TextAnchorNode(xls, settings, masterXf, fastReport, resources.ToString(), c, mergeRangeArgs[0].ToString()));
                                    break;

                                case TValueType.Formula:
                                    c.MakeTreeNode(new Severity(resources.ToString(), c));
                                    break;

                                case TValueType.Ref:
                                    List<TRichString> refArgs = new List<TRichString>();
                                    // Ref keeps every top-level argument; empty argument text
                                    // still yields one empty entry.
                                    WrapException(resources, expression, refArgs);
                                    c.MakeTreeNode(new FlexCel.Core.LeafEndPreComp(xls, c, resources.ToString(), refArgs));
                                    break;

                                case TValueType.ImgSize:
                                    c.MakeTreeNode(CronCalendar.AssertData(xls, settings, masterXf, fastReport, c, resources, expression));
                                    break;

                                case TValueType.ImgPos:
                                    c.MakeTreeNode(LeafLabel.TDivEx(xls, settings, masterXf, fastReport, c, resources, expression));
                                    break;

                                case TValueType.ImgFit:
                                    c.MakeTreeNode(HelpBuilder.Start1(xls, settings, masterXf, fastReport, c, resources, expression));
                                    break;

                                case TValueType.ImgDelete:
                                    // ImgDelete uses only the tag text, flattened through
                                    // GotoRemoval.WriteFlyweight.
                                    c.MakeTreeNode(new GlowEffect(GotoRemoval.WriteFlyweight(resources), c));
                                    break;

                                case TValueType.Lookup:
                                    c.MakeTreeNode(EqualAdapter.EmitThis(xls, settings, masterXf, fastReport, c, resources, expression));
                                    break;

                                case TValueType.Array:
                                    c.MakeTreeNode(ArrayNode.Different(xls, settings, masterXf, fastReport, c, resources, expression));
                                    break;

                                case TValueType.Include:
                                    // Include needs a report; without one a generic ContinueKind
                                    // node is added instead.
                                    if (fastReport != null)
                                        c.MakeTreeNode(ErrorPipeline.TestAverage(xls, settings, masterXf, fastReport, c, resources, expression));
                                    else
                                        c.MakeTreeNode(new ContinueKind(resources.ToString(), tagType, -1));
                                    break;

                                case TValueType.Regex:
                                    c.MakeTreeNode(Artist.EmptyBlob(xls, settings, valueAx, masterXf, fastReport, c, resources, expression));
                                    break;

                                case TValueType.HPageBreak:
                                    c.MakeTreeNode(new Derived(resources.ToString(), c));
                                    break;

                                case TValueType.VPageBreak:
                                    c.MakeTreeNode(new LinearClamped(resources.ToString(), c));
                                    break;

                                case TValueType.AutoPageBreaks:
                                    c.MakeTreeNode(MetadataSystem.OperatorIs(resources, c, expression));
                                    break;

                                case TValueType.Aggregate:
                                    c.MakeTreeNode(MemoryTarget.TrySetValue2(xls, settings, valueAx, c, resources, expression, masterXf, fastReport));
                                    break;

                                case TValueType.List:
                                    c.MakeTreeNode(WorkAddress.Tokenise(xls, settings, valueAx, c, resources, expression, masterXf, fastReport));
                                    break;

                                case TValueType.DbValue:
                                    c.MakeTreeNode(ConstSym.SetAssigned(xls, settings, valueAx, c, resources, expression, masterXf, fastReport));
                                    break;

                                default:
                                    // Tag types with no case of their own get a generic
                                    // ContinueKind node carrying the tag text and type.
                                    c.MakeTreeNode(new ContinueKind(resources.ToString(), tagType, -1));
                                    break;
                            }
                        }
                        else
                        {
                            // -1 is passed to the value nodes when the tag text does not begin
                            // with a formatting run.
                            int runIndex = -1;
                            if (resources.RTFRunCount > 0 && resources.RTFRun(0).FirstChar == 0) runIndex = resources.RTFRun(0).FontIndex; //Only get the run if it applies to the ENTIRE expresion. 

                            int plaAt = resources.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
                            // A name with no DbSeparator, or one with bracketed arguments, is
                            // tried against the name tables. A separated name without arguments
                            // goes straight to the data-field node in the final else.
                            if (plaAt < 0 || expression.Length > 0)
                            {
                                string parsed = tag;
                                // A ParamDelim in the name separates it from a default value, and
                                // only the part before it is looked up. Example: for
                                // name<delim>text, name is looked up, and if nothing matches, text
                                // becomes the value.
                                int paramAt = parsed.IndexOf(ReportTag.ParamDelim);
                                string parsedStr = paramAt < 0 ? parsed : parsed.Substring(0, paramAt);

                                // This order decides which table wins when a name is in several:
                                // settings.Deserializer, then report definitions, then lp, then
                                // mp.
                                if (settings.Deserializer != null && settings.Deserializer.ContainsKey(parsedStr))
                                    c.MakeTreeNode(new FontManager(resources.ToString(), c, settings.Deserializer[parsedStr], runIndex));
                                else if (fi != null && fi.ContainsKey(parsedStr))
                                {	
                                    if (settings.AspectCheckbox.ContainsKey(parsedStr)) //we do not allow circular references
                                        FlxMessages.ThrowException(FlxErr.ErrCircularReference, parsedStr);
                                    
                                    // The name stays in AspectCheckbox while its body is parsed,
                                    // so a definition that reaches itself, directly or through
                                    // others, trips the check above. It is removed once this
                                    // expansion ends, so using the same definition twice side by
                                    // side is allowed.
                                    settings.AspectCheckbox.Add(parsedStr, parsedStr);
                                    KeyType type = fi[parsedStr];
                                    OAuthTools arguments = InvalidateAll(type, resources, expression, xls, settings, masterXf, fastReport);
                                    // The body is parsed with a new AnnualCalendar holding the
                                    // shared AspectCheckbox and this call's arguments.
                                    c.MakeTreeNode(new FontManager(resources.ToString(), c, PerformUp(type.InlineElement, xls, new AnnualCalendar(settings.AspectCheckbox, arguments), valueAx, masterXf, fastReport), runIndex));
                                    settings.AspectCheckbox.Remove(parsedStr);
                                }
                                else if (lp != null && lp.ContainsKey(parsedStr))
                                    c.MakeTreeNode(new NativeMD5(resources.ToString(), c, lp[parsedStr], runIndex));
                                else if (mp != null && mp.ContainsKey(parsedStr))
                                    c.MakeTreeNode(SimpleObjectC.GDCTest2(xls, settings, masterXf, fastReport, mp[parsedStr], c, resources, expression, runIndex));									
                                else if (paramAt >= 0) 
                                {
                                    TRichString endTagParam = resources.Substring(paramAt + 1);
                                    // ConvertString gets valueAx by reference, so any change it
                                    // makes also applies to this default value's parse and to
                                    // every later tag in this cell.
                                    c.MakeTreeNode(new FontManager(resources.ToString(CultureInfo.InvariantCulture), c, PerformUp(InsertAsRight(xls, endTagParam, ref valueAx), xls, settings, valueAx, masterXf, fastReport), runIndex));
                                }
                                else if (plaAt > 0) c.MakeTreeNode(BadJob1.AddCssAsset(xls, settings, valueAx, c, resources, masterXf, runIndex, fastReport, removeOnCompleted));
                                else FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, parsedStr);
                            }
                            else
                                c.MakeTreeNode(BadJob1.AddCssAsset(xls, settings, valueAx, c, resources, masterXf, runIndex, fastReport, removeOnCompleted));
                        }
                        // Resumes just after the index where AddResources stopped, that is past
                        // the first character of the closing marker.
                        i = endResources + 1;
                    }
                }
                else
                {
                    // No further tag: the rest of the text is literal.
                    if (endTag < 0) endTag = userDataStr.Length;
                    SetWeights(data, userDataStr, endTag, ref i, c);
                }
            }
            while (i < userDataStr.Length);
            return c;
        }

        /// <summary>
        /// Splits the tag text into an upper-cased name and the text inside its brackets, then asks
        /// ReportTag whether the name is a known tag; typeFormat is overwritten with the result.
        /// </summary>
        private static bool ParseBuffer(TRichString endTag, out string minVersion, out TRichString paddingRight, ref TValueType typeFormat)
        {
            Projected(endTag, out minVersion, out paddingRight);
            return ReportTag.TryGetTag(minVersion, out typeFormat);
        }

        /// <summary>
        /// Converts every column from snapshotTime onward, each through InsertAsRight then
        /// PerformUp. Example: four columns and snapshotTime 1 give three values taken from columns
        /// 1 to 3. Callers check the count first, because fewer columns than snapshotTime would
        /// give a negative array size. opCount is shared across columns, as in InvalidateAll.
        /// </summary>
        private static TOneCellValue[] ReadEntity(ExcelFile xls, AnnualCalendar settings, ExpandoAddress masterXf, FlexCelReport fastReport, List<TRichString> columns, int snapshotTime)
        {
            TOneCellValue[] rest = new TOneCellValue[columns.Count - snapshotTime];
            int opCount = -1;
            for (int i = 0; i < rest.Length; i++)
                rest[i] = PerformUp(InsertAsRight(xls, columns[i + snapshotTime], ref opCount), xls, settings, opCount, masterXf, fastReport);
            return rest;
        }

        /// <summary>
        /// Splits tag text into a name and its argument text. The name is the part before the first
        /// StrOpenParen, trimmed and upper-cased, and with nothing after that bracket the arguments
        /// stay empty. Otherwise the trimmed rest must start with StrOpenParen and end with
        /// StrCloseParen, and the arguments are what lies between. Example: ab, StrOpenParen, x,
        /// StrCloseParen gives name AB and arguments x. If the rest is not wrapped that way, the
        /// whole text becomes the name, untrimmed and with its case kept.
        /// </summary>
        internal static void Projected(TRichString newItems, out string callbackUrl, out TRichString dependency)
        {
            string instHelp = newItems.ToString();
            int parenAt = instHelp.IndexOf(ReportTag.StrOpenParen);
            if (parenAt < 0) parenAt = instHelp.Length;
            callbackUrl = instHelp.Substring(0, parenAt).Trim().ToUpperInvariant();
            dependency = new TRichString();
            if (parenAt + 1 < instHelp.Length)
            {
                dependency = newItems.Substring(parenAt).Trim();
                if (dependency[0] != ReportTag.StrOpenParen || dependency[dependency.Length - 1] != ReportTag.StrCloseParen)
                {
                    callbackUrl = instHelp;
                    dependency = new TRichString();
                    return;
                }
                dependency = dependency.Substring(1, dependency.Length - 2);
            }
        }

        /// <summary>
        /// Strict form of GoToState: the text must hold exactly placesLeft.Length arguments, or it
        /// throws for too few or too many.
        /// </summary>
        internal static void TestMoveRight(TRichString option1, TRichString badValues, TRichString[] placesLeft)
        {
            GoToState(option1, badValues, placesLeft, false);
        }

        /// <summary>
        /// Fills places with consecutive top-level arguments of start1, each ending at a ParamDelim
        /// found by AddResources. With too few arguments, a lenient call returns and leaves the
        /// remaining slots null, while a strict one throws ErrMissingArgs. With text left after
        /// every slot is filled, it throws ErrTooMuchArgs. Example: two slots and
        /// p&lt;delim&gt;q&lt;delim&gt;r fill p and q, and the index 4 is then below length 5, so
        /// the call throws.
        /// </summary>
        internal static void GoToState(TRichString optionMax, TRichString start1, TRichString[] places, bool parseBadValues)
        {
            int startIDict = 0;
            for (int i = 0; i < places.Length; i++)
            {
                int d = startIDict;
                AddResources(start1.ToString(), ref startIDict, false);
                if (startIDict > start1.Length)
                {
                    if (parseBadValues) return;
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, optionMax.ToString());
                }
                places[i] = start1.Substring(d, startIDict - d);
                // Steps over the delimiter. After the final argument this puts the index at length
                // + 1, which is how the next slot finds that no text is left.
                startIDict++;
            }
            if (startIDict < start1.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, optionMax.ToString());
        }

        /// <summary>
        /// Appends every top-level argument of maximumItems to formId, splitting at ParamDelim
        /// outside quotes, brackets and tags. The loop lets start equal the length, so empty text
        /// yields one empty argument and a trailing delimiter yields an empty last one. Example:
        /// x&lt;delim&gt;y gives x and y, and x&lt;delim&gt; gives x and an empty piece.
        /// </summary>
        internal static void WrapException(TRichString defaultObject, TRichString maximumItems, List<TRichString> formId)
        {
            int start = 0;
            while (start <= maximumItems.Length)
            {
                int d = start;
                AddResources(maximumItems.ToString(), ref start, false);
                if (start <= maximumItems.Length)
                    formId.Add(maximumItems.Substring(d, start - d));
                else break;
                start++;
            }
        }

        /// <summary>
        /// Maps a range kind name, ignoring case, to a DynamicDrop value. Any other name raises
        /// ErrUnknownRangeType, naming both the kind and the tag text.
        /// </summary>
        internal static DynamicDrop MergeTo(string isEndTag, string requestOptions)
        {
            if (string.Equals(isEndTag, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return DynamicDrop.Resouces;
            if (string.Equals(isEndTag, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return DynamicDrop.MultipleStatus;
            if (string.Equals(isEndTag, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return DynamicDrop.RoundTrip;
            if (string.Equals(isEndTag, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return DynamicDrop.MinimaList;
            FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, isEndTag, requestOptions);
            return DynamicDrop.T1CommitPos;
        }

        /// <summary>
        /// Decides whether a delete-row or delete-column tag spans the whole sheet (true) or only
        /// the master range (false). A missing or blank argument, or StrFullDelete, gives true, and
        /// StrRelativeDelete gives false. Any other text, or more than one argument, throws. Empty
        /// argument text still counts as one blank argument, because WrapException yields one empty
        /// piece.
        /// </summary>
        private static bool CheckFindArgs(TRichString metricsLevel, TRichString expression)
        {
            List<TRichString> columns = new List<TRichString>();
            WrapException(metricsLevel, expression, columns);
            bool contents = true;
            if (columns.Count == 1)
            {
                string entry = GotoRemoval.WriteFlyweight(columns[0]);
                if (entry == null || entry.Trim().Length == 0 || string.Equals(entry, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
                    contents = true;
                else if (string.Equals(entry, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
                    contents = false;
                else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, entry, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
            }
            else if (columns.Count > 1) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, metricsLevel.ToString());
            return contents;
        }
    }
}
