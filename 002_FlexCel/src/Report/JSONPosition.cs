/*
 * Parses the text of a report cell into a TOneCellValue, an ordered list of consumers made of
 * plain text chunks and of the tagged sections between the report's open and close tokens.
 * EmitEpilogue, usually reached through FromInt64, scans the text and uses ListSections to find
 * where each tag ends, skipping quotes, parentheses and nested tags. ShowWebPage and TryGetTagInfo
 * then split the tag body into an upper-cased name and its parameter text. Names that ReportTag
 * knows are dispatched by TValueType to their builders, and other names are resolved against the
 * lookup tables of recCallers and CellInfo. Parameter text is split by SkipName (fixed slot count)
 * or PrintMethod (any count), and arguments are evaluated by calling FromInt64 again, so nested
 * tags are parsed recursively.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.Report
{
    /// <summary>
    /// Takes a string, gets its info and  adds it to the ast tree incrementally.
    /// </summary>
    internal static class JsonPosition
    {
        /// <summary>
        /// Returns the earlier of two positions, where a negative value means not found. Two
        /// non-negative values give the minimum, one gives that one, and none gives -1. For example
        /// (7, 3) yields 3, (7, -1) yields 7 and (-1, -1) yields -1. EmitEpilogue compares the
        /// result with its scan index to decide whether a tag starts there.
        /// </summary>
        internal static int CallNextHookEx(int startSource, int startTarget)
        {
            if (startSource >= 0)
            {
                if (startTarget >= 0)
                {
                    return Math.Min(startSource, startTarget);
                }
                else
                {
                    return startSource;
                }
            }
            else
            {
                if (startTarget >= 0)
                {
                    return startTarget;
                }
            }
            return -1;
        }
        /// <summary>
        /// Emits the text from index up to but not including next as one plain chunk consumer, then
        /// moves index to next so the caller's scan resumes there. When the source is rich text,
        /// the chunk is rebuilt from it with the start offset so its formatting runs can follow the
        /// chunk. A plain string source gives a plain string chunk.
        /// </summary>
        private static void AddTextChunk(object source, string s, int next, ref int index, TOneCellValue cellValue)
        {
            object o = s.Substring(index, next - index);
            TRichString rts = source as TRichString;
            if (rts != null) o = new TRichString((string)o, rts, index);
            cellValue.AddConsumer(new SZARRAY(cellValue, o));
            index = next;
        }

        /// <summary>
        /// Advances i to the end of one section and leaves it on the stopping character, or at
        /// s.Length. The section ends at the next parameter delimiter outside quotes, parentheses
        /// and nested tags. Callers take the text between the old and new i. With ExceptionText
        /// set, the scan instead stops on the close token that brings tag nesting back to zero,
        /// which lets EmitEpilogue find the end of a whole tag.
        /// </summary>
        internal static void ListSections(string s, ref int i, bool ExceptionText)
        {
            // open counts tag nesting and par counts parenthesis depth; both change only outside
            // quotes, so tokens inside a quoted run are ignored.
            int open = 0;
            int par = 0;
            bool quote = false;
            while (i < s.Length)
            {
                // A doubled quote inside a quoted run is an escaped quote: i skips the second one,
                // so the run stays open.
                if (s[i] == ReportTag.StrQuote)
                {
                    if (!quote) quote = true;
                    else if (i + 1 < s.Length && s[i + 1] == ReportTag.StrQuote) i++; //it is a repeated quote.
                    else quote = false;
                }
                else //quote
                {
                    if (!quote)
                    {
                        // A close paren with no matching open makes par negative and raises an
                        // unexpected-character error at once, reporting its position.
                        if (s[i] == ReportTag.StrOpenParen) par++;
                        else if (s[i] == ReportTag.StrCloseParen)
                        {
                            par--;
                            if (par < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, s[i], i, s);
                        }
                        else if (par == 0)
                        {
                            // Tag tokens and delimiters count only at parenthesis depth zero, so a
                            // delimiter inside a function call's parentheses never ends the
                            // section. IndexOf(..., i) == i tests whether a token begins exactly
                            // at i.
                            if (s.IndexOf(ReportTag.StrOpen, i, StringComparison.Ordinal) == i) open++;
                            else if (s.IndexOf(ReportTag.StrClose, i, StringComparison.Ordinal) == i && open > 0)
                            {
                                open--;
                                // Depth back to zero on a close token means the outer tag is
                                // complete, so the scan stops with i on the first character of
                                // that close token.
                                if (open == 0 & ExceptionText) break; //this is only for the error message, which we want to capture the whole string.
                                if (open < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, i, s);
                            }
                            else
                                if (open == 0 && s[i] == ReportTag.ParamDelim) break;
                        }
                    } //quote
                } //if (c=='"')
                // The scan moves one character at a time, so a token is recognised only where it
                // begins.
                i++;
            } //while

            // Any state still open after the scan means the text ended too early. An unclosed
            // quote, an unmatched open paren and an unclosed tag each raise their own error,
            // checked in that order.
            if (quote) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, s);
            if (par > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, s);
            if (open > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, s);
        }

        /// <summary>
        /// This function will remove any encapsulating quotes, but will leave embeded quotes.
        /// </summary>
        internal static TRichString CheckGeneral(TRichString s)
        {
            // A bare pair of quotes is unwrapped too, to the empty text.
            if (s == null) return s;
            // Only a quote at both ends is stripped, one from each side, and inner doubled quotes
            // stay as they are. A lone quote character has length 1 and is returned unchanged.
            if (s.Length >= 2 &&
                s[0] == ReportTag.StrQuote &&
                s[s.Length - 1] == ReportTag.StrQuote)
            {
                return s.Substring(1, s.Length - 2);
            }
            return s;
        }

        /// <summary>
        /// Turns one argument text into a value. Text wrapped in quotes becomes the rich text
        /// between them with no conversion. Other text goes to ExcelFile.ConvertString, which
        /// receives oldType by reference and may change it. A null input gives null.
        /// </summary>
        internal static object GetManagedCopy(ExcelFile xls, TRichString s, ref int oldType)
        {
            if (s == null) return null;
            if (s.Length >= 2 &&
                s[0] == ReportTag.StrQuote &&
                s[s.Length - 1] == ReportTag.StrQuote)
            {
                return s.Substring(1, s.Length - 2);
            }

            return xls.ConvertString(s, ref oldType);
        }

        /// <summary>
        /// Splits a tag body into its trimmed, upper-cased name before the first open paren and the
        /// rich text inside the parens. With no open paren, the whole text is the name and the
        /// parameters are empty. If the text after the paren does not end in a close paren, it is
        /// taken as a formula: the whole untrimmed, non-upper-cased text becomes the name and the
        /// parameters stay empty.
        /// </summary>
        internal static void ShowWebPage(TRichString FullText, out string BaseString, out TRichString MessageOrdinal)
        {
            string FullString = FullText.ToString();
            int posParen = FullString.IndexOf(ReportTag.StrOpenParen);
            // Setting posParen to the length makes the name the whole text and skips the parameter
            // block below.
            if (posParen < 0) posParen = FullString.Length;

            BaseString = FullString.Substring(0, posParen).Trim().ToUpperInvariant();
            MessageOrdinal = new TRichString();
            // An open paren as the very last character leaves the parameters empty, with the name
            // taken from the text before it.
            if (posParen + 1 < FullString.Length)
            {
                // The rich substring keeps formatting. Trim removes outer spaces so the paren
                // checks test the real first and last characters.
                MessageOrdinal = FullText.Substring(posParen).Trim();
                if (MessageOrdinal[0] != ReportTag.StrOpenParen ||
                   MessageOrdinal[MessageOrdinal.Length - 1] != ReportTag.StrCloseParen)
                {
                    //It is probably a formula.
                    BaseString = FullString;
                    MessageOrdinal = new TRichString();
                    return;
                }

                // Drops the enclosing parens: a trimmed text of length 5, made of two parens
                // around three characters, gives Substring(1, 3), which keeps those three.
                MessageOrdinal = MessageOrdinal.Substring(1, MessageOrdinal.Length - 2);
            }
        }

        /// <summary>
        /// Returns whether the upper-cased name is a report tag. BaseString and MessageOrdinal are
        /// filled either way, so the caller can fall back to a field lookup when it is not.
        /// </summary>
        private static bool TryGetTagInfo(TRichString FullText, out string BaseString, out TRichString MessageOrdinal, ref TValueType ta)
        {
            ShowWebPage(FullText, out BaseString, out MessageOrdinal);
            return ReportTag.TryGetTag(BaseString, out ta);
        }

        /// <summary>
        /// Strict form of SkipName: the argument count must match ToEval.Length exactly, or an
        /// error is raised.
        /// </summary>
        internal static void OpenQueryScope(TRichString FullText, TRichString ToRender, TRichString[] ToEval)
        {
            SkipName(FullText, ToRender, ToEval, false);
        }

        /// <summary>
        /// Splits the parameters into ToEval. If there are fewer parameters than items, an error is raised,
        /// unless NonStrictNumberOfArgs is true, in which case the missing items are left as they are.
        /// </summary>
        internal static void SkipName(TRichString FullText, TRichString ToRender, TRichString[] ToEval, bool NonStrictNumberOfArgs)
        {
            string All = ToRender.ToString();

            int j = 0;
            // Trace with two slots over a text of length 3 whose delimiter is at index 1. The
            // first pass stops j at 1, fills slot 0 with character 0 and moves j to 2. The second
            // pass stops at 3, fills slot 1 with character 2 and moves j to 4, which is not below
            // 3, so no too-many error is raised.
            for (int i = 0; i < ToEval.Length; i++)
            {

                int lasti = j;
                ListSections(All, ref j, false);
                // j passes the end only when the previous slot already took the last section and
                // stepped past it. With one section and two slots, j is 2 against a length of 1 on
                // the second pass. Non-strict callers return here and keep the remaining slots as
                // they were, which is null in a fresh array.
                if (j > All.Length)
                {
                    if (NonStrictNumberOfArgs) return;
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, FullText.ToString());
                }

                // The delimiter at j is excluded from the slot and skipped by j++. An empty
                // parameter text fills a single slot with empty text.
                ToEval[i] = ToRender.Substring(lasti, j - lasti);
                j++;
            }
            // Text left over after the last slot means more sections than slots. For example,
            // three sections of length 5 with two slots leave j at 4.
            if (j < ToRender.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, FullText.ToString());
        }

        /// <summary>
        /// Splits the parameter text into as many expressions as it holds and appends them to
        /// FinalExpressions. Empty text yields one empty expression, so the list is never left
        /// empty. A trailing delimiter yields a trailing empty expression: "a" plus a delimiter,
        /// length 2, adds "a" with i at 2, then adds empty text at i 2, and stops once i is 3.
        /// </summary>
        internal static void PrintMethod(TRichString FullText, TRichString Params, List<TRichString> FinalExpressions)
        {
            int i = 0;
            do
            {
                int lasti = i;

                string All = Params.ToString();

                ListSections(All, ref i, false);
                // After the pass that consumed the last section, i has already stepped past the
                // end, so the guard and the loop condition end the loop there.
                if (i <= Params.Length) FinalExpressions.Add(Params.Substring(lasti, i - lasti));
                i++;
            } while (i <= Params.Length);
        }

        /// <summary>
        /// Maps a range-type name, ignoring case, to one of four FakeEndpoint values. Any other
        /// name raises ErrUnknownRangeType with that name and the tag text.
        /// </summary>
        internal static FakeEndpoint AddHeaders(string db, string FullText)
        {
            if (string.Equals(db, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return FakeEndpoint.TheSource;
            if (string.Equals(db, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return FakeEndpoint.OptionTypeRole;
            if (string.Equals(db, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return FakeEndpoint.SegmentSize;
            if (string.Equals(db, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return FakeEndpoint.TotalSend;
            FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, db, FullText);
            return FakeEndpoint.IndexEntrySize;
        }

        /// <summary>
        /// Binds the call arguments of a user-defined expression to its declared parameter names in
        /// brd.DumpResponse, evaluating each argument at bind time. Here exp is the whole tag and
        /// FullText its parameter text, in PrintMethod's order.
        /// </summary>
        private static LayerPosition GetUserDefinedParams(Launchpad2 brd, TRichString exp, TRichString FullText, ExcelFile xls, LeafOEM2 recCallers, MethodSpec dopsin, FlexCelReport Report)
        {
            List<TRichString> FinalExpressions = new List<TRichString>();
            int vt = -1;
            PrintMethod(exp, FullText, FinalExpressions);
            LayerPosition pars = null;


            // With declared parameters the argument count must match exactly. Because PrintMethod
            // returns one empty expression for empty text, a call with no arguments still counts
            // as one.
            if (brd.DumpResponse  != null && brd.DumpResponse.Length > 0)
            {
                pars = new LayerPosition();
                if (FinalExpressions.Count < brd.DumpResponse.Length)
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, exp.ToString());
                if (FinalExpressions.Count > brd.DumpResponse.Length)
                    FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, exp.ToString());

                for (int i = 0; i < brd.DumpResponse.Length; i++)
                {
                    // Parameter names are trimmed. Each value is first stripped of quotes or
                    // converted by GetManagedCopy, then parsed as a cell value. vt starts at -1
                    // and is passed by reference through each conversion in turn.
                    pars.Add(brd.DumpResponse [i].Trim(), FromInt64(GetManagedCopy(xls, FinalExpressions[i], ref vt), xls, recCallers, vt, dopsin, Report));
                }                       
            }
            else if (FullText.Trim().Length > 0) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, exp);
            // Null when the expression declares no parameters. In that case any non-blank argument
            // text has already raised ErrTooMuchArgs.
            return pars;
        }

        /// <summary>
        /// Entry point for parsing a nested value with default settings: commentUntil false and
        /// both indexes zero.
        /// </summary>
        internal static TOneCellValue FromInt64(object str, ExcelFile xls, LeafOEM2 recCallers, int vt, MethodSpec sref, FlexCelReport CellInfo)
        {
            return EmitEpilogue(str, xls, recCallers, vt, sref, CellInfo, false, 0, 0);
        }

        /// <summary>
        /// Builds the TOneCellValue for one cell text. The text is walked left to right, and each
        /// plain run or tag becomes a consumer added to sl in text order. Tags that carry arguments
        /// parse those arguments by calling FromInt64 again, so nested tags are handled
        /// recursively. indexSentinel and startBlockIndex are passed only into the range, cell and
        /// delete format builders.
        /// </summary>
        internal static TOneCellValue EmitEpilogue(object str, ExcelFile xls, LeafOEM2 recCallers, int vt, MethodSpec sref, FlexCelReport CellInfo, bool commentUntil, int indexSentinel, int startBlockIndex)
        {
            // The three lookup tables come from CellInfo and stay null without it, and each later
            // lookup checks for null first.
            FrameProcSym autoobj = null;
            if (CellInfo != null) autoobj = CellInfo.ChunkEndNumber;
            Connected biobj = null;
            if (CellInfo != null) biobj = CellInfo.PftNegative;
            SslSettings ntvobj = null;
            if (CellInfo != null) ntvobj = CellInfo.ImportName;


            // The row and column format slots start empty, so only a FormatRow or FormatCol tag in
            // this text fills them. A later tag of the same kind overwrites the earlier one.
            TOneCellValue sl = new TOneCellValue(xls);
            sl.ListParent = vt;
            sl.HttpErrorMask = new FieldFinder(null, null);
            sl.BinderTarget = new FieldFinder(null, null);
            sl.BehaviorIds = null;
            sl.Setupv1 = null;
            sl.PairSplitter = null;
            sl.EnumeratorCtor = null;



            #region Fastest path 
            // A value that is neither string nor rich text is passed through whole as a single
            // chunk, with no tag scan.
            if (!(str is string) && !(str is TRichString))
            {
                sl.AddConsumer(new SZARRAY(sl, str));
                return sl;
            }

            #endregion



            // r is the rich form of the text, so tag bodies cut from it keep their formatting even
            // when the input was a plain string.
            string FullText = str.ToString();
            TRichString r = str as TRichString;
            if (r == null) r = new TRichString(FullText);
            int i = 0;
            do
            {
                int open = FullText.IndexOf(ReportTag.StrOpen, i, StringComparison.Ordinal);

                int close = -1;
                // close stays -1, so first is either the next open token or -1.
                int first = CallNextHookEx(open, close);
                // Text before the next tag is emitted as one chunk. With a tag starting at index 2
                // and i at 0, characters 0 and 1 become a chunk, i moves to 2, and the next pass
                // handles the tag.
                if (first != i)
                {
                    // No further tag means the rest of the text, from i to the end, is one final
                    // chunk.
                    if (first < 0) first = FullText.Length;
                    AddTextChunk(str, FullText, first, ref i, sl);
                }
                else
                {
                    //From here. (open == i || (close == i && close > open)) 
                    int next = first;
                    int openLen = 0;
                    int dontDeleteClose = 0;
                    if (first == open)
                    {
                        // The scan starts on the open token, so nesting becomes 1 at once and
                        // delimiters inside the tag never stop it. next ends on the matching close
                        // token.
                        ListSections(FullText, ref next, true);
                        dontDeleteClose = 1;
                        openLen = ReportTag.StrOpen.Length;
                        // A '#' right after the open token is counted in openLen, so it is not
                        // part of the tag body.
                        if (first + ReportTag.StrOpen.Length < FullText.Length &&
                            FullText[first + ReportTag.StrOpen.Length] == '#')
                        {
                            openLen++;
                        }
                    }
                    else //close
                    {
                        next = FullText.Length - 1;
                        openLen = 2;
                    }

                    if (next < 0)
                    {
                        AddTextChunk(str, FullText, FullText.Length, ref i, sl);
                    }
                    else
                    {
                        // rr covers positions i + openLen up to next, excluding the close token.
                        // With i at 10, openLen 3 and next at 20, the length is 20 - 13 - 1 + 1 =
                        // 7, giving positions 13 to 19.
                        TRichString rr = r.Substring(i + openLen, next - (i + openLen) - dontDeleteClose + 1);
                        TRichString Params = null;
                        string BaseString = String.Empty;

                        TValueType ta = TValueType.Comment;
                        if (TryGetTagInfo(rr, out BaseString, out Params, ref ta))
                        {
                            switch (ta)
                            {
                                // A Comment tag adds no consumer, so it leaves nothing in the
                                // output.
                                case TValueType.Comment:
                                    //nothing
                                    break;

                                case TValueType.IF:
                                    sl.AddConsumer(ForeignKey.MyClassCleanup(xls, recCallers, vt, sref, CellInfo, sl, rr, Params));
                                    break;

                                case TValueType.IFS:
                                    sl.AddConsumer(FindsEntity.RemoveInstance(xls, recCallers, vt, sref, CellInfo, sl, rr, Params));
                                    break;

                                case TValueType.SWITCH:
                                    sl.AddConsumer(DTOObject.MoveCaretDown2(xls, recCallers, vt, sref, CellInfo, sl, rr, Params));
                                    break;

                                case TValueType.Evaluate:
                                    sl.AddConsumer(new TransformToSsa(rr.ToString(), sl, new OwinResponse(Params.ToString(), xls, sref, CellInfo, recCallers)));
                                    break;

                                case TValueType.Equal:

                                    sl.AddConsumer(BaseObject.Invert(xls, recCallers, vt, sref, CellInfo, rr.ToString(), sl, Params, -1));
                                    break;

                                case TValueType.Preprocess:
                                    // Preprocess adds no consumer; it only sets a flag on the cell
                                    // value.
                                    sl.EmptyTypes = true;
                                    break;

                                case TValueType.Defined:
                                    sl.AddConsumer(new EffectHelper(sl, rr, Params, recCallers, CellInfo, sref));
                                    break;

                                case TValueType.DefinedFormat:
                                    // The format tags read formats from CellInfo. Without it, they
                                    // add nothing and the tag is dropped.
                                    if (CellInfo == null) break;
                                    TOneCellValue tocvDFC = FromInt64(Params.ToString(), xls, recCallers, -1, sref, CellInfo);
                                    FieldFinder tcfDFC = new FieldFinder(CellInfo.Method1, CellInfo.LabelError);
                                    sl.AddConsumer(NewFolding.AddButton(rr.ToString(), sl, tocvDFC, tcfDFC));
                                    break;

                                case TValueType.FormatCell:
                                    if (CellInfo == null) break;
                                    List<TRichString> FinalExpressionsCF = new List<TRichString>();
                                    // The first argument is the format name, parsed as a cell
                                    // value. All arguments after it are evaluated by
                                    // ParseFormatParams starting at index 1.
                                    PrintMethod(rr, Params, FinalExpressionsCF);
                                    if (FinalExpressionsCF.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, rr.ToString());
                                    TOneCellValue tocv1 = FromInt64(FinalExpressionsCF[0].ToString(), xls, recCallers, -1, sref, CellInfo);
                                    TOneCellValue[] tocCF = ParseFormatParams(xls, recCallers, sref, CellInfo, FinalExpressionsCF, 1);
                                    FieldFinder tcfCF = new FieldFinder(CellInfo.Method1, CellInfo.LabelError);
                                    sl.AddConsumer(Genders.AsDeleteLeft(rr.ToString(), sl, new ObjectCreator(tcfCF, null, tocv1, tocCF, indexSentinel, startBlockIndex)));
                                    break;

                                case TValueType.Html:
                                    TRichString[] FinalExpressionsHtml = new TRichString[1];
                                    OpenQueryScope(rr, Params, FinalExpressionsHtml);
                                    bool htmlInterpret = false;
                                    // The single Html argument must equal the formula true or
                                    // false token, ignoring case; any other text raises
                                    // ErrInvalidHtmlParam.
                                    if (string.Equals(FinalExpressionsHtml[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
                                    {
                                        htmlInterpret = true;
                                    }
                                    else if (!string.Equals(FinalExpressionsHtml[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                                    {
                                        FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, FinalExpressionsHtml[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));
                                    }

                                    sl.AddConsumer(new ElementRule(rr.ToString(), sl, htmlInterpret));
                                    break;

                                case TValueType.FormatRange:

                                    if (CellInfo == null) break;
                                    List<TRichString> FinalExpressionsRF = new List<TRichString>();
                                    PrintMethod(rr, Params, FinalExpressionsRF);
                                    // FormatRange needs at least two leading arguments, both
                                    // parsed as cell values. Extra arguments are evaluated from
                                    // index 2 on.
                                    if (FinalExpressionsRF.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, rr.ToString());
                                    TOneCellValue tocv2 = FromInt64(FinalExpressionsRF[0].ToString(), xls, recCallers, -1, sref, CellInfo);
                                    TOneCellValue tocv3 = FromInt64(FinalExpressionsRF[1].ToString(), xls, recCallers, -1, sref, CellInfo);
                                    TOneCellValue[] tocRF = ParseFormatParams(xls, recCallers, sref, CellInfo, FinalExpressionsRF, 2);
                                    FieldFinder tcfRF = new FieldFinder(CellInfo.Method1, CellInfo.LabelError);
                                    sl.AddConsumer(new DestinationDto(rr.ToString(), sl, new ObjectCreator(tcfRF, tocv2, tocv3, tocRF, indexSentinel, startBlockIndex)));
                                    break;

                                case TValueType.FormatRow:

                                    if (CellInfo == null) break;
                                    List<TRichString> FinalExpressionsRow = new List<TRichString>();
                                    PrintMethod(rr, Params, FinalExpressionsRow);
                                    if (FinalExpressionsRow.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, rr.ToString());
                                    TOneCellValue tocvRow = FromInt64(FinalExpressionsRow[0].ToString(), xls, recCallers, -1, sref, CellInfo);

                                    // FormatRow stores its format on sl rather than in a consumer,
                                    // and the ExplicitBlock added below keeps the tag's place in
                                    // the consumer list. FormatCol does the same with its own
                                    // slots.
                                    sl.BehaviorIds = tocvRow;
                                    sl.PairSplitter = ParseFormatParams(xls, recCallers, sref, CellInfo, FinalExpressionsRow, 1);

                                    FieldFinder tcfRow = new FieldFinder(CellInfo.Method1, CellInfo.LabelError);
                                    sl.HttpErrorMask = tcfRow;
                                    sl.AddConsumer(new ExplicitBlock(rr.ToString(), ta, -1));
                                    break;

                                case TValueType.FormatCol:
                                    if (CellInfo == null) break;
                                    List<TRichString> FinalExpressionsCol = new List<TRichString>();
                                    PrintMethod(rr, Params, FinalExpressionsCol);
                                    if (FinalExpressionsCol.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, rr.ToString());
                                    TOneCellValue tocvCol = FromInt64(FinalExpressionsCol[0].ToString(), xls, recCallers, -1, sref, CellInfo);

                                    sl.Setupv1 = tocvCol;
                                    sl.EnumeratorCtor = ParseFormatParams(xls, recCallers, sref, CellInfo, FinalExpressionsCol, 1);

                                    FieldFinder tcfCol = new FieldFinder(CellInfo.Method1, CellInfo.LabelError);
                                    sl.BinderTarget = tcfCol;
                                    sl.AddConsumer(new ExplicitBlock(rr.ToString(), ta, -1));
                                    break;

                                case TValueType.RowHeight:
                                    // Up to five arguments are accepted non-strictly, so arguments
                                    // that are left out stay null in the array passed on.
                                    TRichString[] FinalExpressionsRH = new TRichString[5];
                                    SkipName(rr, Params, FinalExpressionsRH, true);
                                    sl.AddConsumer(new FooScreenModel(rr.ToString(), sl, FinalExpressionsRH, xls, recCallers, sref, CellInfo));
                                    break;

                                case TValueType.ColumnWidth:
                                    TRichString[] FinalExpressionsCW = new TRichString[5];
                                    SkipName(rr, Params, FinalExpressionsCW, true);
                                    sl.AddConsumer(new NamingStyle(rr.ToString(), sl, FinalExpressionsCW, xls, recCallers, sref, CellInfo));
                                    break;

                                case TValueType.AutofitSettings:
                                    TRichString[] FinalExpressionsA = new TRichString[5];
                                    SkipName(rr, Params, FinalExpressionsA, true);
                                    // The first argument is used as raw trimmed text. The other
                                    // four go through IntRect.RemoveAt before trimming.
                                    sl.AddConsumer(new FlexCel.Core.AttributesBag(rr.ToString(), sl,
                                        FinalExpressionsA[0].ToString().Trim(),
                                        IntRect.RemoveAt(FinalExpressionsA[1]).Trim(),
                                        IntRect.RemoveAt(FinalExpressionsA[2]).Trim(),
                                        IntRect.RemoveAt(FinalExpressionsA[3]).Trim(),
                                        IntRect.RemoveAt(FinalExpressionsA[4]).Trim()));
                                    break;

                                case TValueType.DeleteRange:
                                    TRichString[] FinalExpressionsDR = new TRichString[2];
                                    // DeleteRange takes exactly two arguments: a value parsed as a
                                    // cell value, and a range-type name mapped by AddHeaders.
                                    OpenQueryScope(rr, Params, FinalExpressionsDR);
                                    sl.AddConsumer(new FlexCel.Core.SeatUnassigned(rr.ToString(), sl,
                                        new FlexCel.Core.AddSeats(
                                            FromInt64(FinalExpressionsDR[0].ToString(), xls, recCallers, -1, sref, CellInfo),
                                            AddHeaders(FinalExpressionsDR[1].ToString(), rr.ToString()), indexSentinel, startBlockIndex)));
                                    break;

                                case TValueType.DeleteRow:
                                    // A full delete spans columns 1 to Max_Columns + 1. A relative
                                    // delete uses the Left and Right of sref.AllVariables instead.
                                    if (IsFullDelete(rr, Params)) sl.AddConsumer(new ScopeDocument(rr.ToString(), sl,
                                        new FlexCel.Core.EntryThisSym(0, 1, FlxConsts.Max_Columns + 1, 0)));
                                    else sl.AddConsumer(new ScopeDocument(rr.ToString(), sl, new FlexCel.Core.EntryThisSym(0, sref.AllVariables.Left, sref.AllVariables.Right, 0)));
                                    break;

                                case TValueType.DeleteCol:
                                    // Same choice for columns, using rows 1 to Max_Rows + 1 or the
                                    // Top and Bottom of sref.AllVariables.
                                    if (IsFullDelete(rr, Params)) sl.AddConsumer(new FlexCel.Core.SourceFoo(rr.ToString(), sl,
                                        new MongoGridFS(0, 1, FlxConsts.Max_Rows + 1, 0)));
                                    else sl.AddConsumer(new FlexCel.Core.SourceFoo(rr.ToString(), sl, new MongoGridFS(0,
                                        sref.AllVariables.Top, sref.AllVariables.Bottom, 0)));
                                    break;

                                case TValueType.MergeRange:

                                    TRichString[] FinalExpressionsRE = new TRichString[1];
                                    OpenQueryScope(rr, Params, FinalExpressionsRE);
                                    sl.AddConsumer(new Account(xls, recCallers, sref, CellInfo, rr.ToString(), sl, FinalExpressionsRE[0].ToString()));
                                    break;

                                case TValueType.Formula:
                                    sl.AddConsumer(new JValue(rr.ToString(), sl));
                                    break;

                                case TValueType.Ref:
                                    // Ref passes on every argument PrintMethod finds, with no
                                    // count check here.
                                    List<TRichString> FinalExpressionsRef = new List<TRichString>();
                                    PrintMethod(rr, Params, FinalExpressionsRef);
                                    sl.AddConsumer(new HomeAddress(xls, sl, rr.ToString(), FinalExpressionsRef));
                                    break;

                                case TValueType.ImgSize:
                                    sl.AddConsumer(LeafUShort.Reset1(xls, recCallers, sref, CellInfo, sl, rr, Params));
                                    break;

                                case TValueType.ImgPos:
                                    sl.AddConsumer(InstallHost.OldIndex(xls, recCallers, sref, CellInfo, sl, rr, Params));
                                    break;

                                case TValueType.ImgFit:
                                    sl.AddConsumer(MainPage.AddPolicies(xls, recCallers, sref, CellInfo, sl, rr, Params));
                                    break;

                                case TValueType.ImgDelete:
                                    sl.AddConsumer(new CV_ptrtype(IntRect.RemoveAt(rr), sl));
                                    break;

                                case TValueType.Lookup:
                                    sl.AddConsumer(NoWritersMatch.MoveViewDown(xls, recCallers, sref, CellInfo, sl, rr, Params));
                                    break;

                                case TValueType.Array:
                                    sl.AddConsumer(TypeOfPattern.ValidateCache(xls, recCallers, sref, CellInfo, sl, rr, Params));
                                    break;

                                case TValueType.Include:
                                    // Without CellInfo, Include only leaves an ExplicitBlock
                                    // marker in place of the include.
                                    if (CellInfo != null) sl.AddConsumer(ModelSubObject.EndOpWithCatch(xls, recCallers, sref, CellInfo, sl, rr, Params));
                                    else sl.AddConsumer(new ExplicitBlock(rr.ToString(), ta, -1));
                                    break;

                                case TValueType.Regex:
                                    sl.AddConsumer(SqlCeDialect.IsValueClass(xls, recCallers, vt, sref, CellInfo, sl, rr, Params));
                                    break;

                                case TValueType.HPageBreak:
                                    sl.AddConsumer(new ViewLocator(rr.ToString(), sl));
                                    break;

                                case TValueType.VPageBreak:
                                    sl.AddConsumer(new PointData(rr.ToString(), sl));
                                    break;

                                case TValueType.AutoPageBreaks:
                                    sl.AddConsumer(FlushTimeMeter.GetBase(rr, sl, Params));
                                    break;

                                case TValueType.Aggregate:
                                    sl.AddConsumer(CacheHelpers.FindMemberRef(xls, recCallers, vt, sl, rr, Params, sref, CellInfo));
                                    break;

                                case TValueType.List:
                                    sl.AddConsumer(SecondEnum.GetPEKind(xls, recCallers, vt, sl, rr, Params, sref, CellInfo));
                                    break;

                                case TValueType.DbValue:
                                    sl.AddConsumer(AfterMapAction.ApplyRules(xls, recCallers, vt, sl, rr, Params, sref, CellInfo));
                                    break;

                                default:
                                    // Any other tag type becomes an ExplicitBlock holding its text
                                    // and type.
                                    sl.AddConsumer(new ExplicitBlock(rr.ToString(), ta, -1));
                                    break;
                            }
                        }
                        else
                        {
                            int Font = -1; //Bug fix, since RTFRun(0) might not be bold, but any other run of text higher in the string could. So we assume the whole string has the font of the first run.
                            if (rr.RTFRunCount > 0 && rr.RTFRun(0).FirstChar == 0) Font = rr.RTFRun(0).FontIndex;  
                            // anyDb is the position of the first database separator in the tag
                            // body, or -1 when there is none.
                            int anyDb = rr.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
                            // The name lookup is used when there is no separator, or when there
                            // are call parameters. A bare separated name goes straight to
                            // MongoCursor.AreEqual below.
                            if (anyDb < 0 || Params.Length > 0) //no Db.Field or Field(Param) and not html
                            {
                                string db = BaseString;
                                // The field name is the name up to the first parameter delimiter,
                                // if there is one.
                                int param = db.IndexOf(ReportTag.ParamDelim);
                                string field = (param < 0? db : db.Substring(0, param));
                                // Names are looked up in order in recCallers.NextInLML, biobj,
                                // autoobj and ntvobj. The first table that holds the field wins,
                                // so a name in an earlier table shadows the same name in a later
                                // one.
                                if (recCallers.NextInLML != null && recCallers.NextInLML.ContainsKey(field))
                                {
                                    sl.AddConsumer(new BaseObject(rr.ToString(), sl, recCallers.NextInLML[field], Font));
                                }
                                else if (biobj != null && biobj.ContainsKey(field))
                                {
                                    // VirtualAddress holds the names being expanded. A name is
                                    // added before its body is evaluated and removed afterwards,
                                    // so a body that refers back to a name still being expanded
                                    // raises ErrCircularReference.
                                    if (recCallers.VirtualAddress.ContainsKey(field))
                                        FlxMessages.ThrowException(FlxErr.ErrCircularReference, field);
                                    recCallers.VirtualAddress.Add(field, field);
                                    Launchpad2 brd = biobj[field];
                                    LayerPosition pars = GetUserDefinedParams(brd, rr, Params, xls, recCallers, sref, CellInfo);
                                    // The body is parsed with a new LeafOEM2 built from the shared
                                    // VirtualAddress and the bound arguments, so nested references
                                    // see both the guard and the parameters.
                                    sl.AddConsumer(new BaseObject(rr.ToString(), sl, FromInt64(brd.WindowsRuntime, xls, new LeafOEM2(recCallers.VirtualAddress, pars), vt, sref, CellInfo), Font));
                                    recCallers.VirtualAddress.Remove(field);
                                }
                                else if (autoobj != null && autoobj.ContainsKey(field))
                                {
                                    sl.AddConsumer(new MapperRegistry(rr.ToString(), sl, autoobj[field], Font));
                                }
                                else if (ntvobj != null && ntvobj.ContainsKey(field))
                                {
                                    sl.AddConsumer(JsonLists.ResetLastError(xls, recCallers, sref, CellInfo, ntvobj[field], sl, rr, Params, Font));
                                }
                                else if (param >= 0)
                                {
                                    // The text after the delimiter position is taken as a literal,
                                    // stripped of quotes or converted, then parsed as a nested
                                    // value.
                                    TRichString s2 = rr.Substring(param + 1);
                                    sl.AddConsumer(new BaseObject(rr.ToString(CultureInfo.InvariantCulture), sl, FromInt64(GetManagedCopy(xls, s2, ref vt), xls, recCallers, vt, sref, CellInfo), Font));
                                }
                                else if (anyDb > 0) 
                                {
                                    // A separator after the first character with call parameters
                                    // is handled as a database field reference.
                                    sl.AddConsumer(MongoCursor.AreEqual(xls, recCallers, vt, sl, rr, sref, Font, CellInfo, commentUntil));
                                }
                                else
                                {
                                    // A name found in no table, with no delimiter and no separator
                                    // after the start, is an unknown property.
                                    FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, field);
                                }
                            }
                            else
                            {
                                sl.AddConsumer(MongoCursor.AreEqual(xls, recCallers, vt, sl, rr, sref, Font, CellInfo, commentUntil));
                            }
                        }
                        // Resumes the scan just after the position where the tag's close token
                        // begins.
                        i = next + 1;
                    }
                }
            } while (i < FullText.Length);
            return sl;
        }

        /// <summary>
        /// Evaluates FinalExpressions from FirstToParse onward into cell values. Callers check the
        /// count first, so the result array is never of negative length.
        /// </summary>
        private static TOneCellValue[] ParseFormatParams(ExcelFile xls, LeafOEM2 recCallers, MethodSpec sref, FlexCelReport CellInfo, List<TRichString> FinalExpressions, int FirstToParse)
        {
            TOneCellValue[] tocCF = new TOneCellValue[FinalExpressions.Count - FirstToParse];
            int oldType = -1;
            for (int i = 0; i < tocCF.Length; i++)
            {
                // oldType is shared across the loop and passed by reference, so each conversion
                // starts from the type left by the previous one.
                tocCF[i] = FromInt64(GetManagedCopy(xls, FinalExpressions[i + FirstToParse], ref oldType), xls, recCallers, oldType, sref, CellInfo);
            }
            return tocCF;
        }

        /// <summary>
        /// Decides between a full and a relative row or column delete. No argument, a blank
        /// argument or the full-delete keyword means full, and the relative keyword means relative,
        /// both ignoring case. Any other single argument raises ErrInvalidRowColDelete, and more
        /// than one raises ErrTooMuchArgs.
        /// </summary>
        private static bool IsFullDelete(TRichString FullText, TRichString Params)
        {
            List<TRichString> FinalExpressions = new List<TRichString>();
            PrintMethod(FullText, Params, FinalExpressions);
            bool Full = true;

            if (FinalExpressions.Count == 1)
            {
                // The single argument goes through IntRect.RemoveAt before the keyword comparison,
                // and a null result also counts as a full delete.
                string FullStr = IntRect.RemoveAt(FinalExpressions[0]);
                if (FullStr == null || FullStr.Trim().Length == 0 || string.Equals(FullStr, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase)) Full = true;
                else if (string.Equals(FullStr, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase)) Full = false;
                else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, FullStr, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
            }
            else if (FinalExpressions.Count > 1) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, FullText.ToString());
            return Full;
        }
    }
}
