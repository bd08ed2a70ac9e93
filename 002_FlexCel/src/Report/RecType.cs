/*
 * Parses report template cell text into a TOneCellValue: plain text becomes literal slices, and
 * each tag becomes a handler object appended in order through TestEmpty. TestEventFlow walks the
 * text. IsToken finds where a tag or argument ends while honouring quotes, parentheses and nested
 * tags. CreateBrowser and StartNewTask split a tag into an upper-cased name and its parenthesised
 * argument text. ListTemplates (fixed count) or AddPutRoute (any count) then split that argument
 * text, and most arguments are parsed again through GetInterceptor, so nested tags are handled
 * recursively. Names that are not built-in tags are looked up in the report's parameter,
 * expression, value and validation tables, guarded by a recursion counter on the SetterBinder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// The class has no fields; parsing state travels through the TOneCellValue being built, the
    /// SetterBinder recursion counter and the ref position arguments.
    /// </summary>
    internal static class RecType
    {
        /// <summary>
        /// Returns the smaller of two IndexOf results, treating a negative value as not found: (5,
        /// 3) gives 3, (5, -1) gives 5 and (-1, -1) gives -1. TestEventFlow uses it to pick the
        /// nearest upcoming tag start.
        /// </summary>
        internal static int SetWindowPos(int RewriteHtml, int OrderedNodes)
        {
            if (RewriteHtml >= 0)
            {
                if (OrderedNodes >= 0)
                    return Math.Min(RewriteHtml, OrderedNodes);
                else return RewriteHtml;
            }
            else
            {
                if (OrderedNodes >= 0)
                    return OrderedNodes;
                else return -1;
            }
        }

        /// <summary>
        /// Emits the literal text between StartColor and ReadBufferFull as one SliceQualifier, then
        /// moves StartColor to ReadBufferFull so the caller resumes after it. When the source
        /// object is a TRichString, the slice is rebuilt from it at offset StartColor so the rich
        /// formatting of that range is kept; for plain strings the substring is used as it is.
        /// </summary>
        private static void CanTemplate(object IsWindows, string IsFaulted, int ReadBufferFull, ref int StartColor, TOneCellValue NextStatement)
        {
            object s = IsFaulted.Substring(StartColor, ReadBufferFull - StartColor);
            TRichString rs = IsWindows as TRichString;
            if (rs != null) s = new TRichString((string)s, rs, StartColor);
            NextStatement.TestEmpty(new SliceQualifier(NextStatement, s));
            StartColor = ReadBufferFull;
        }

        /// <summary>
        /// Advances FollowUpDays from its current value to the end of the current token and leaves
        /// it there. With OldState false it stops on the first ParamDelim outside quotes,
        /// parentheses and nested tags, which is how arguments are split. With OldState true it
        /// also stops on the close marker that balances the first open marker, which is how a whole
        /// tag is found. If nothing stops it, it ends at Length.
        /// </summary>
        internal static void IsToken(string WasProcessed, ref int FollowUpDays, bool OldState)
        {
            // ssDepth counts open tag markers and pDepth open parentheses, both only outside
            // quoted text; inText is true between quotes.
            int ssDepth = 0;
            int pDepth = 0;
            bool inText = false;

            while (FollowUpDays < WasProcessed.Length)
            {
                if (WasProcessed[FollowUpDays] == ReportTag.StrQuote)
                {
                    // A doubled quote inside text is an escaped quote: the extra increment skips
                    // its second character so it does not end the text.
                    if (!inText) inText = true;
                    else if (FollowUpDays + 1 < WasProcessed.Length && WasProcessed[FollowUpDays + 1] == ReportTag.StrQuote)
                        FollowUpDays++;
                    else
                        inText = false;
                }
                else if (!inText)
                {
                    // Parenthesis depth is checked before tag markers, so markers and delimiters
                    // inside parentheses never end the token; a close paren with no matching open
                    // one is an error at that position.
                    if (WasProcessed[FollowUpDays] == ReportTag.StrOpenParen)
                    {
                        pDepth++;
                    }
                    else if (WasProcessed[FollowUpDays] == ReportTag.StrCloseParen)
                    {
                        pDepth--;
                        if (pDepth < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, WasProcessed[FollowUpDays], FollowUpDays, WasProcessed);
                    }
                    else if (pDepth == 0)
                    {
                        // Markers are matched with IndexOf at the current position because they
                        // may be longer than one character.
                        if (WasProcessed.IndexOf(ReportTag.StrOpen, FollowUpDays, StringComparison.Ordinal) == FollowUpDays)
                        {
                            ssDepth++;
                        }
                        else if (WasProcessed.IndexOf(ReportTag.StrClose, FollowUpDays, StringComparison.Ordinal) == FollowUpDays && ssDepth > 0)
                        {
                            // A close marker counts only while a tag is open, so stray close
                            // markers in plain text are ignored. With OldState set, when the
                            // outermost tag closes the scan stops with FollowUpDays on the first
                            // character of that close marker.
                            ssDepth--;
                            if (ssDepth == 0 && OldState) break;
                            if (ssDepth < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, FollowUpDays, WasProcessed);
                        }
                        else if (ssDepth == 0 && WasProcessed[FollowUpDays] == ReportTag.ParamDelim)
                        {
                            break; //Found end of tag
                        }
                    }
                }

                // Every step that does not break moves one character; after a break FollowUpDays
                // stays on the delimiter or close marker, so callers step over it themselves.
                FollowUpDays++;
            }

            // After a break all three counters are back at zero, so these errors can only fire
            // when the scan reaches the end of the text with a quote, parenthesis or tag still
            // open.
            if (inText) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, WasProcessed);
            if (pDepth > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, WasProcessed);
            if (ssDepth > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, WasProcessed);

        }

        internal static TRichString OnStateChange(TRichString LastAccessDate)
        {
            if (LastAccessDate == null) return LastAccessDate;
            // Strips surrounding quotes; a bare pair of quotes gives the empty text. Doubled quotes
            // inside are not unescaped.
            if (LastAccessDate.Length >= 2 && LastAccessDate[0] == ReportTag.StrQuote && LastAccessDate[LastAccessDate.Length - 1] == ReportTag.StrQuote)
                return LastAccessDate.Substring(1, LastAccessDate.Length - 2);
            return LastAccessDate;
        }

        /// <summary>
        /// Turns one argument into a value: quoted text becomes the TRichString between the quotes,
        /// with doubled quotes left as they are, and anything else goes through
        /// ExcelFile.ConvertString, which receives CountryRegion by ref. Callers pass that same
        /// variable on to GetInterceptor, so whatever ConvertString leaves in it becomes the
        /// HostBrowser of the parsed value.
        /// </summary>
        internal static object LengthIs60(ExcelFile ClassType, TRichString MoveLayerDown, ref int CountryRegion)
        {
            if (MoveLayerDown == null) return null;
            if (MoveLayerDown.Length >= 2 && MoveLayerDown[0] == ReportTag.StrQuote && MoveLayerDown[MoveLayerDown.Length - 1] == ReportTag.StrQuote)
                return MoveLayerDown.Substring(1, MoveLayerDown.Length - 2);

            return ClassType.ConvertString(MoveLayerDown, ref CountryRegion);
        }

        /// <summary>
        /// Splits tag text into an upper-cased name and the text between its outer parentheses. For
        /// a 10-character string with the open paren at index 4 and a close paren last, DataTokens
        /// is characters 0 to 3, trimmed and upper-cased, and Statuses is the 4 characters between
        /// the parens.
        /// </summary>
        internal static void CreateBrowser(TRichString SafePaths, out string DataTokens, out TRichString Statuses)
        {
            string s = SafePaths.ToString();
            int ind = s.IndexOf(ReportTag.StrOpenParen);
            // With no parenthesis, the whole text is the name and the arguments stay empty.
            if (ind < 0) ind = s.Length;
            DataTokens = s.Substring(0, ind).Trim().ToUpperInvariant();
            Statuses = new TRichString();
            // An open paren that is the last character leaves the arguments empty, and the text
            // before it is still used as the name.
            if (ind + 1 < s.Length)
            {
                Statuses = SafePaths.Substring(ind).Trim();
                // If the trimmed text from the open paren does not end with a close paren, the
                // name becomes the whole original text, neither trimmed nor upper-cased, and there
                // are no arguments.
                if (Statuses[0] != ReportTag.StrOpenParen || Statuses[Statuses.Length - 1] != ReportTag.StrCloseParen)
                {
                    DataTokens = s;
                    Statuses = new TRichString();
                }
                else
                    Statuses = Statuses.Substring(1, Statuses.Length - 2);
            }
        }

        /// <summary>
        /// Returns true and sets Finders when the name is a built-in tag; the name and argument
        /// text are set either way, because the property lookup in TestEventFlow needs them too.
        /// </summary>
        private static bool StartNewTask(TRichString ImageId, out string OwnerName, out TRichString AutoFlush, ref TValueType Finders)
        {
            CreateBrowser(ImageId, out OwnerName, out AutoFlush);
            return ReportTag.TryGetTag(OwnerName, out Finders);
        }

        /// <summary>
        /// Splits the arguments into exactly InputDateTime.Length parts, throwing when there are
        /// fewer or more.
        /// </summary>
        internal static void GetModule(TRichString CaretBrush, TRichString Workspaces, TRichString[] InputDateTime)
        {
            ListTemplates(CaretBrush, Workspaces, InputDateTime, false);
        }

        /// <summary>
        /// Fills TypeConverters from Co2emission, one argument per slot. Trace a 3-character text
        /// whose delimiter is at index 1, with two slots: slot 0 scans from 0 to 1 and takes [0,1),
        /// and i becomes 2; slot 1 scans to 3 and takes [2,3), and i becomes 4; 4 is not less than
        /// 3, so the count matches. With one slot, i ends at 2 and the leftover text throws
        /// ErrTooMuchArgs. An empty text fills one slot with an empty argument.
        /// </summary>
        internal static void ListTemplates(TRichString SuperProp, TRichString Co2emission, TRichString[] TypeConverters, bool CanShutdown)
        {
            int i = 0;
            for (int j = 0; j < TypeConverters.Length; j++)
            {
                int iStart = i;
                IsToken(Co2emission.ToString(), ref i, false);
                // i only passes Length when the previous argument already reached the end of the
                // text, so the slots outnumber the arguments. With CanShutdown the method returns
                // and the unfilled slots stay null, so callers using that mode must allow null
                // entries; otherwise it throws ErrMissingArgs.
                if (i > Co2emission.Length)
                {
                    if (CanShutdown) return;
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, SuperProp.ToString());
                }

                // The slice stops before the delimiter at i, and the increment that follows steps
                // over it.
                TypeConverters[j] = Co2emission.Substring(iStart, i - iStart);
                i++;
            }

            // Text left after the last slot means there were more arguments than slots.
            if (i < Co2emission.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, SuperProp.ToString());
        }

        /// <summary>
        /// Splits FontColor into all its top-level arguments, appending each to Rollovers. Because
        /// of the do-while, an empty text yields one empty argument and a trailing delimiter yields
        /// a trailing empty argument. For a 2-character text with the delimiter at index 1, the
        /// loop adds [0,1), then scans from 2, adds the empty [2,2) and stops at i = 3.
        /// </summary>
        internal static void AddPutRoute(TRichString ServiceUris, TRichString FontColor, List<TRichString> Rollovers)
        {
            int i = 0;
            do
            {
                int iStart = i;
                IsToken(FontColor.ToString(), ref i, false);
                if (i <= FontColor.Length)
                    Rollovers.Add(FontColor.Substring(iStart, i - iStart));
                i++;
            } while (i <= FontColor.Length);

        }

        /// <summary>
        /// Maps a range-type keyword, compared case-insensitively, to a CorDebugClass value; any
        /// other text throws ErrUnknownRangeType with the keyword and the tag text. The last return
        /// is reached only if ThrowException returns.
        /// </summary>
        internal static CorDebugClass DeleteImpl(string LineStrings, string XmlSerializer)
        {
            if (string.Equals(LineStrings, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return CorDebugClass.ModelDto;
            if (string.Equals(LineStrings, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return CorDebugClass.JsType;
            if (string.Equals(LineStrings, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return CorDebugClass.GroupWatermark;
            if (string.Equals(LineStrings, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return CorDebugClass.WindowBounds;
            if (string.Equals(LineStrings, ReportTag.StrDontInsertRanges, StringComparison.OrdinalIgnoreCase)) return CorDebugClass.Collapsed;
            FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, LineStrings, XmlSerializer);
            return CorDebugClass.Vendor;
        }

        /// <summary>
        /// Builds the argument bindings for a call to a user expression tag. Each parameter name in
        /// CallbackUri.EventRow is trimmed and paired with its argument, which LengthIs60 converts
        /// first and which is then parsed as a template value, so arguments may themselves contain
        /// tags. The argument count must match the parameter count exactly. An expression with no
        /// parameters returns null, and giving it non-blank argument text is an error.
        /// </summary>
        private static OPWrapper3 SimplePInvoke(TextMarker CallbackUri, TRichString IsHoisted, TRichString MsDateLocal, ExcelFile IsPublished, SetterBinder SpacePaths, PullOperation LowestSeqNo, FlexCelReport ShowPrevious)
        {
            List<TRichString> args = new List<TRichString>();
            // pos starts at -1 and is shared by all arguments, so each LengthIs60 call starts from
            // the value the previous one left.
            int pos = -1;
            AddPutRoute(IsHoisted, MsDateLocal, args);

            OPWrapper3 pl = null;

            if (CallbackUri.EventRow != null && CallbackUri.EventRow.Length > 0)
            {
                pl = new OPWrapper3();
                if (args.Count < CallbackUri.EventRow.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, IsHoisted.ToString());
                if (args.Count > CallbackUri.EventRow.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IsHoisted.ToString());
                for (int i = 0; i < CallbackUri.EventRow.Length; i++)
                {
                    // Arguments are bound by position: args[i] goes to the i-th parameter name.
                    pl.Add(CallbackUri.EventRow[i].Trim(), GetInterceptor(LengthIs60(IsPublished, args[i], ref pos), IsPublished, SpacePaths, pos, LowestSeqNo, ShowPrevious));
                }
            }
            else if (MsDateLocal.Trim().Length > 0)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IsHoisted);
            return pl;
        }

        /// <summary>
        /// Parses a value with SeatInfo off and zero for the two trailing integers that FormatCell,
        /// FormatRange and DeleteRange pass on to their handlers.
        /// </summary>
        internal static TOneCellValue GetInterceptor(object AdjustDuration, ExcelFile Virtual, SetterBinder DocumentHeight, int DefaultIntent, PullOperation UsageTypes, FlexCelReport ReturnToUrl)
        {
            return TestEventFlow(AdjustDuration, Virtual, DocumentHeight, DefaultIntent, UsageTypes, ReturnToUrl, false, 0, 0);
        }

        /// <summary>
        /// Builds a TOneCellValue from one value. Non-text values become a single slice. Text is
        /// walked from left to right: CanTemplate emits the literal runs between tags. Each tag is
        /// cut out with IsToken and split into name and arguments, then either dispatched by its
        /// built-in tag type or resolved as a parameter, expression, value, validation or data
        /// field reference. NominalType may be null, in which case the report tables are null and
        /// tags that need the report emit nothing.
        /// </summary>
        internal static TOneCellValue TestEventFlow(object WriteCallCount, ExcelFile MatcherNames, SetterBinder Folder, int ObjectIdType, PullOperation OpenTime, FlexCelReport NominalType, bool SeatInfo, int TcpSecEndPoint, int SavePalette)
        {
            InflectorRule pr = null;
            // The three report tables are read once, up front; each stays null without a report,
            // which lets the lookups below skip them.
            if (NominalType != null) pr = NominalType.ExpectedOutput;

            DockItem ci = null;
            if (NominalType != null) ci = NominalType.Readers;

            IgnoredRoute cv = null;
            if (NominalType != null) cv = NominalType.Validation;

            // ObjectIdType is stored on the value, and the row and column format slots start
            // empty; only FormatRow and FormatCol fill them.
            TOneCellValue v = new TOneCellValue(MatcherNames);
            v.HostBrowser = ObjectIdType;
            v.HasRet = new BooleanPattern(null, null);
            v.InvokeBuilder = new BooleanPattern(null, null);
            v.FHasSetJmp = null;
            v.Priority = null;
            v.HoverLogic = null;
            v.StandAloneSig = null;

            // Anything other than a string or a TRichString, null included, is kept as one slice
            // with no tag parsing.
            if (!(WriteCallCount is string || WriteCallCount is TRichString))
            {
                v.TestEmpty(new SliceQualifier(v, WriteCallCount));
                return v;
            }

            string s = WriteCallCount.ToString();
            // rs carries the rich formatting for tag bodies; a plain string is wrapped so that
            // Substring works the same way for both.
            TRichString rs = WriteCallCount as TRichString;
            if (rs == null) rs = new TRichString(s);
            int UpdatedTo = 0;
            // The do-while runs at least once, so an empty string still emits one empty literal
            // slice: IndexOf gives -1, i becomes 0, CanTemplate copies [0,0) and the loop ends. A
            // continue jumps to the while test after UpdatedTo has already been advanced.
            do
            {
                int i1 = s.IndexOf(ReportTag.StrOpen, UpdatedTo, StringComparison.Ordinal);
                int i2 = -1;
                // i2 is always -1 here, so i is the next open marker position, or -1 when there is
                // none.
                int i = SetWindowPos(i1, i2);

                // When the next marker is not at the current position, the text up to it, or to
                // the end if there is no marker, is a literal. For example, with a marker at index
                // 6 and UpdatedTo at 0, characters 0 to 5 are emitted; the next pass starts at 6,
                // where i equals UpdatedTo and the tag is parsed.
                if (i != UpdatedTo)
                {
                    if (i < 0) i = s.Length;
                    CanTemplate(WriteCallCount, s, i, ref UpdatedTo, v);
                    continue;
                }//else i == UpdatedTo

                int iEnd = i;
                int oldStr = 0;
                int oldEnd = 0;
                // For a tag, IsToken moves iEnd to the first character of the balancing close
                // marker. oldStr is the open marker length, plus one for a # directly after it,
                // and oldEnd drops the character at iEnd.
                if (i == i1)
                {
                    IsToken(s, ref iEnd, true);
                    oldEnd = 1;
                    oldStr = ReportTag.StrOpen.Length;
                    if (i + ReportTag.StrOpen.Length < s.Length && s[i + ReportTag.StrOpen.Length] == '#') oldStr++;
                }
                else
                {
                    iEnd = s.Length - 1;
                    oldStr = 2;
                }

                if (iEnd < 0)
                {
                    CanTemplate(WriteCallCount, s, s.Length, ref UpdatedTo, v);
                    continue;
                }
                // midTag is the tag body: it starts oldStr characters past the tag start and ends
                // just before iEnd, since its length is iEnd minus the start, minus oldEnd, plus
                // one. It is cut from rs so its font runs are kept.
                TRichString midTag = rs.Substring(UpdatedTo + oldStr, iEnd - (UpdatedTo + oldStr) - oldEnd + 1);
                TRichString param = null;
                string paramName = string.Empty;
                TValueType taskFinder = TValueType.Comment;
                // Built-in tags are dispatched on their TValueType; each case appends its handler
                // to v through TestEmpty, except where noted.
                if (StartNewTask(midTag, out paramName, out param, ref taskFinder))
                {
                    switch (taskFinder)
                    {
                        // Comment and Hyperlink tags produce nothing, so they vanish from the
                        // output.
                        case TValueType.Comment:
                            {
                                break;
                            }

                        case TValueType.Hyperlink:
                            {
                                //do nothing
                                break;
                            }
                        case TValueType.IF:
                            {
                                v.TestEmpty(FuncBuilder.ArgumentsAll(MatcherNames, Folder, ObjectIdType, OpenTime, NominalType, v, midTag, param));
                                break;
                            }
                        case TValueType.IFS:
                            {
                                v.TestEmpty(BlowUpModule.AssertRegister(MatcherNames, Folder, ObjectIdType, OpenTime, NominalType, v, midTag, param));
                                break;
                            }
                        case TValueType.SWITCH:
                            {
                                v.TestEmpty(UIntConstant.ParseJoin(MatcherNames, Folder, ObjectIdType, OpenTime, NominalType, v, midTag, param));
                                break;
                            }

                        case TValueType.Evaluate:
                            {
                                v.TestEmpty(LeafMFunc.WithSchedule(midTag.ToString(), param, v, MatcherNames, OpenTime, NominalType, Folder));
                                break;
                            }
                        case TValueType.Equal:
                            {
                                v.TestEmpty(ToolBoxPad.UseIfValid(MatcherNames, Folder, ObjectIdType, OpenTime, NominalType, midTag.ToString(), v, param, -1));
                                break;
                            }

                        // Preprocess adds no slice; it only sets Always on the value.
                        case TValueType.Preprocess:
                            {
                                v.Always = true;
                                break;
                            }

                        case TValueType.Defined:
                            {
                                v.TestEmpty(new BusyManager(v, midTag, param, Folder, NominalType, OpenTime));
                                break;
                            }

                        case TValueType.DefinedFormat:
                            {
                                // Tags that need report-level formats emit nothing when there is
                                // no report.
                                if (NominalType == null) break;
                                int pos = -1;
                                // The argument text is parsed as a template value in its own
                                // right, so the format name may itself be built from tags.
                                TOneCellValue oFormat = GetInterceptor(param.ToString(), MatcherNames, Folder, pos, OpenTime, NominalType);
                                BooleanPattern fi = new BooleanPattern(NominalType.HandlerType, NominalType.Nodes);
                                v.TestEmpty(OAuthReporting.ParseAliases(midTag.ToString(), v, oFormat, fi));
                                break;
                            }
                        case TValueType.FormatCell:
                            {
                                if (NominalType == null) break;
                                // args[0] is the format, and any further arguments are parsed as
                                // format parameters from index 1; at least one argument is
                                // required.
                                List<TRichString> args = new List<TRichString>();
                                AddPutRoute(midTag, param, args);
                                if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, midTag.ToString());

                                int pos = -1;
                                TOneCellValue oFormat = GetInterceptor(args[0].ToString(), MatcherNames, Folder, pos, OpenTime, NominalType);
                                TOneCellValue[] oFormatParams = Input6(MatcherNames, Folder, OpenTime, NominalType, args, 1);
                                BooleanPattern fi = new BooleanPattern(NominalType.HandlerType, NominalType.Nodes);
                                v.TestEmpty(CloudPageBlob.OutputJson1(midTag.ToString(), v, new ConfigGraph(fi, null, oFormat, oFormatParams, TcpSecEndPoint, SavePalette)));
                                break;
                            }
                        case TValueType.Html:
                            {

                                TRichString[] strParams = new TRichString[1];
                                GetModule(midTag, param, strParams);
                                bool utf = false;
                                // The single argument must be the formula text for TRUE or FALSE,
                                // compared case-insensitively; TRUE turns utf on, and anything
                                // else throws ErrInvalidHtmlParam.
                                if (string.Equals(strParams[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
                                    utf = true;
                                else if (!string.Equals(strParams[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                                    FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, strParams[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));

                                v.TestEmpty(new MyEnumerator(midTag.ToString(), v, utf));
                                break;
                            }

                        case TValueType.FormatRange:
                            {
                                if (NominalType == null) break;
                                List<TRichString> args = new List<TRichString>();
                                AddPutRoute(midTag, param, args);
                                // FormatRange takes the range in args[0], the format in args[1]
                                // and parameters from index 2, so two arguments are the minimum.
                                if (args.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, midTag.ToString());

                                int pos = -1;
                                TOneCellValue oRange = GetInterceptor(args[0].ToString(), MatcherNames, Folder, pos, OpenTime, NominalType);
                                TOneCellValue oFormat = GetInterceptor(args[1].ToString(), MatcherNames, Folder, pos, OpenTime, NominalType);
                                TOneCellValue[] oFormatParams = Input6(MatcherNames, Folder, OpenTime, NominalType, args, 2);
                                BooleanPattern fi = new BooleanPattern(NominalType.HandlerType, NominalType.Nodes);
                                v.TestEmpty(new DarkenBlendOp(midTag.ToString(), v, new ConfigGraph(fi, oRange, oFormat, oFormatParams, TcpSecEndPoint, SavePalette)));
                                break;
                            }

                        case TValueType.FormatRow:
                            {
                                if (NominalType == null) break;
                                List<TRichString> args = new List<TRichString>();
                                AddPutRoute(midTag, param, args);
                                if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, midTag.ToString());

                                int pos = -1;
                                TOneCellValue oFormat = GetInterceptor(args[0].ToString(), MatcherNames, Folder, pos, OpenTime, NominalType);
                                // FormatRow stores its format, parameters and format table on v's
                                // row slots instead of in a ConfigGraph, and adds a ReadIndexStats
                                // marker for the tag; FormatCol below does the same with the
                                // column slots.
                                v.HoverLogic = Input6(MatcherNames, Folder, OpenTime, NominalType, args, 1);
                                BooleanPattern fi = new BooleanPattern(NominalType.HandlerType, NominalType.Nodes);
                                v.FHasSetJmp = oFormat;
                                v.HasRet = fi;
                                v.TestEmpty(new ReadIndexStats(midTag.ToString(), taskFinder, -1));
                                break;
                            }
                        case TValueType.FormatCol:
                            {
                                if (NominalType == null) break;
                                List<TRichString> args = new List<TRichString>();
                                AddPutRoute(midTag, param, args);
                                if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, midTag.ToString());

                                int pos = -1;
                                TOneCellValue oFormat = GetInterceptor(args[0].ToString(), MatcherNames, Folder, pos, OpenTime, NominalType);
                                v.StandAloneSig = Input6(MatcherNames, Folder, OpenTime, NominalType, args, 1);
                                BooleanPattern fi = new BooleanPattern(NominalType.HandlerType, NominalType.Nodes);
                                v.Priority = oFormat;
                                v.InvokeBuilder = fi;
                                v.TestEmpty(new ReadIndexStats(midTag.ToString(), taskFinder, -1));
                                break;
                            }

                        case TValueType.RowHeight:
                            {
                                TRichString[] strParams = new TRichString[5];
                                // RowHeight, ColumnWidth and AutofitSettings accept up to five
                                // arguments; with fewer, the remaining entries stay null.
                                ListTemplates(midTag, param, strParams, true);

                                v.TestEmpty(new ScopeProps(midTag.ToString(), v, strParams, MatcherNames, Folder, OpenTime, NominalType));
                                break;
                            }

                        case TValueType.ColumnWidth:
                            {
                                TRichString[] strParams = new TRichString[5];
                                ListTemplates(midTag, param, strParams, true);

                                v.TestEmpty(new ProcessOutput(midTag.ToString(), v, strParams, MatcherNames, Folder, OpenTime, NominalType));
                                break;
                            }

                        case TValueType.SheetVisible:
                            {
                                TRichString[] strParams = new TRichString[1];
                                // SheetVisible needs exactly one argument.
                                ListTemplates(midTag, param, strParams, false);

                                v.TestEmpty(new StringPadder(midTag.ToString(), v, strParams, MatcherNames, Folder, OpenTime, NominalType));
                                break;
                            }

                        case TValueType.AutofitSettings:
                            {
                                TRichString[] strParams = new TRichString[5];
                                ListTemplates(midTag, param, strParams, true);

                                v.TestEmpty(new BraceStyle(midTag.ToString(), v,
                                    strParams[0].ToString().Trim(),
                                    FlexCel.Core.Logger.MakeResult(strParams[1]).Trim(),
                                    FlexCel.Core.Logger.MakeResult(strParams[2]).Trim(),
                                    FlexCel.Core.Logger.MakeResult(strParams[3]).Trim(),
                                    FlexCel.Core.Logger.MakeResult(strParams[4]).Trim()
                                    ));
                                break;
                            }

                        case TValueType.DeleteRange:
                            {
                                int pos = -1;
                                TRichString[] strParams = new TRichString[2];
                                // DeleteRange takes exactly two arguments: a value that is parsed
                                // as a template, and a range-type keyword that DeleteImpl checks.
                                GetModule(midTag, param, strParams);

                                v.TestEmpty(new CreateDelegate(midTag.ToString(), v, new PdbFileHeader(GetInterceptor(strParams[0].ToString(), MatcherNames, Folder, pos, OpenTime, NominalType), DeleteImpl(strParams[1].ToString(), midTag.ToString()), TcpSecEndPoint, SavePalette)));
                                break;
                            }

                        case TValueType.DeleteRow:
                            {
                                // Split1 picks full or relative deletion. Full deletion spans
                                // columns 1 to Max_Columns + 1, and relative deletion takes its
                                // left and right bounds from OpenTime.HasMethods. DeleteCol below
                                // does the same with rows and the top and bottom bounds.
                                if (Split1(midTag, param))
                                {
                                    v.TestEmpty(new SettingFilter(midTag.ToString(), v, new WriteMode(0, 1, FlxConsts.Max_Columns + 1, 0)));
                                }
                                else
                                {
                                    v.TestEmpty(new SettingFilter(midTag.ToString(), v, new WriteMode(0, OpenTime.HasMethods.Left, OpenTime.HasMethods.Right, 0)));
                                }
                                break;
                            }

                        case TValueType.DeleteCol:
                            {
                                if (Split1(midTag, param))
                                {
                                    v.TestEmpty(new HelpBuilder(midTag.ToString(), v, new FlexCel.Core.HostBuilder(0, 1, FlxConsts.Max_Rows + 1, 0)));
                                }
                                else
                                {
                                    v.TestEmpty(new HelpBuilder(midTag.ToString(), v, new FlexCel.Core.HostBuilder(0, OpenTime.HasMethods.Top, OpenTime.HasMethods.Bottom, 0)));
                                }
                                break;
                            }

                        case TValueType.MergeRange:
                            {
                                TRichString[] strParams = new TRichString[1];
                                GetModule(midTag, param, strParams);

                                v.TestEmpty(new DbReference(MatcherNames, Folder, OpenTime, NominalType, midTag.ToString(), v, strParams[0].ToString()));
                                break;
                            }

                        case TValueType.Formula:
                            {
                                v.TestEmpty(new PortsHelper(midTag.ToString(), v));
                                break;
                            }

                        case TValueType.Ref:
                            {
                                List<TRichString> args = new List<TRichString>();
                                AddPutRoute(midTag, param, args);
                                v.TestEmpty(new RealInput(MatcherNames, Folder, OpenTime, NominalType, v, midTag.ToString(), args));
                                break;
                            }
                        case TValueType.ImgSize:
                            {
                                v.TestEmpty(Scanbeam.CreateGeneric(MatcherNames, Folder, OpenTime, NominalType, v, midTag, param));
                                break;
                            }
                        case TValueType.ImgPos:
                            {
                                v.TestEmpty(ReadPage.LoadFiles(MatcherNames, Folder, OpenTime, NominalType, v, midTag, param));
                                break;
                            }
                        case TValueType.ImgFit:
                            {
                                v.TestEmpty(CodedIndex.EvaluateNode(MatcherNames, Folder, OpenTime, NominalType, v, midTag, param));
                                break;
                            }
                        case TValueType.ImgDelete:
                            {
                                v.TestEmpty(new ReplDelegate(FlexCel.Core.Logger.MakeResult(midTag), v));
                                break;
                            }
                        case TValueType.Lookup:
                            {
                                v.TestEmpty(AjaxExtensions.TestPopFirst(MatcherNames, Folder, OpenTime, NominalType, v, midTag, param));
                                break;
                            }
                        case TValueType.Array:
                            {
                                v.TestEmpty(AARole.AddScope(MatcherNames, Folder, OpenTime, NominalType, v, midTag, param));
                                break;
                            }
                        case TValueType.Include:
                            {
                                if (NominalType != null)
                                    v.TestEmpty(ScriptCsArgs.ParseElements(MatcherNames, Folder, OpenTime, NominalType, v, midTag, param));
                                else
                                    v.TestEmpty(new ReadIndexStats(midTag.ToString(), taskFinder, -1));
                                break;
                            }
                        case TValueType.Regex:
                            {
                                v.TestEmpty(SeatDifference.GetParamProps(MatcherNames, Folder, ObjectIdType, OpenTime, NominalType, v, midTag, param));
                                break;
                            }
                        case TValueType.HPageBreak:
                            {
                                v.TestEmpty(new SeatAssignment(midTag.ToString(), v));
                                break;
                            }
                        case TValueType.VPageBreak:
                            {
                                v.TestEmpty(new FlexCel.Core.TReportValue(midTag.ToString(), v));
                                break;
                            }
                        case TValueType.AutoPageBreaks:
                            {
                                v.TestEmpty(SubItemDto.GetContentNode(midTag, v, param));
                                break;
                            }
                        case TValueType.Aggregate:
                            {
                                v.TestEmpty(ElementAuto.RegexRange(MatcherNames, Folder, ObjectIdType, v, midTag, param, OpenTime, NominalType));
                                break;
                            }
                        case TValueType.List:
                            {
                                v.TestEmpty(TheResource.LengthWorks(MatcherNames, Folder, ObjectIdType, v, midTag, param, OpenTime, NominalType));
                                break;
                            }
                        case TValueType.DbValue:
                            {
                                v.TestEmpty(ServiceRemoved.CollapseLines(MatcherNames, Folder, ObjectIdType, v, midTag, param, OpenTime, NominalType));
                                break;
                            }
                        case TValueType.SwapChartSeries:
                            {
                                v.TestEmpty(RuleBuilder.TestTakeWhile(MatcherNames, Folder, ObjectIdType, v, midTag, param, OpenTime, NominalType));
                                break;
                            }


                        default:
                            {
                                v.TestEmpty(new ReadIndexStats(midTag.ToString(), taskFinder, -1));
                                break;
                            }
                    }
                }
                else
                {
                    // Not a built-in tag: the name is a parameter, expression, value, validation
                    // or data field reference.
                    int formatId = -1;
                    // If the first rich run of the tag body starts at character 0, its font index
                    // is passed to the handlers as formatId; otherwise formatId stays -1.
                    if (midTag.RTFRunCount > 0 && midTag.RTFRun(0).FirstChar == 0) formatId = midTag.RTFRun(0).FontIndex;

                    //Some special tags. If none consider it a property
                    int contextDataIndex = midTag.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
                    // Text with no DbSeparator, or with parenthesised arguments, goes through the
                    // named lookups; text with a separator and no arguments goes straight to the
                    // data field handler.
                    if (contextDataIndex < 0 || param.Length > 0)
                    {
                        //has param
                        string pn = paramName;
                        int iParam = pn.IndexOf(ReportTag.ParamDelim);
                        // prop is the name before any ParamDelim; paramName was upper-cased by
                        // CreateBrowser, unless CreateBrowser's fallback kept the original text.
                        string prop = (iParam < 0) ? pn : pn.Substring(0, iParam);

                        // The lookup order sets precedence: current expression parameters in
                        // Folder.OverlayOp, then report expressions, then ExpectedOutput values,
                        // then Validation entries. A name in an earlier table hides the same name
                        // in a later one.
                        if (Folder.OverlayOp != null && Folder.OverlayOp.ContainsKey(prop))
                            v.TestEmpty(new ToolBoxPad(midTag.ToString(), v, Folder.OverlayOp[prop], formatId));

                        else if (ci != null && ci.ContainsKey(prop))
                        {
                            // Folder.Liquid counts nested expression expansions, and passing
                            // ExpressionRecursionLimit is treated as a circular reference. The
                            // nested parse gets a new SetterBinder holding the current depth and
                            // the bound arguments, and the counter is lowered again after the
                            // call.
                            if (++Folder.Liquid > NominalType.ExpressionRecursionLimit) FlxMessages.ThrowException(FlxErr.ErrCircularReference, prop);
                            TextMarker tag = ci[prop];
                            OPWrapper3 argList = SimplePInvoke(tag, midTag, param, MatcherNames, Folder, OpenTime, NominalType);
                            v.TestEmpty(new ToolBoxPad(midTag.ToString(), v, GetInterceptor(tag.Device, MatcherNames, new SetterBinder(Folder.Liquid, argList), ObjectIdType, OpenTime, NominalType), formatId));
                            Folder.Liquid--;
                        }
                        else if (pr != null && pr.ContainsKey(prop))
                            v.TestEmpty(new RoleTransfer(midTag.ToString(), v, pr[prop], formatId));

                        else if (cv != null && cv.ContainsKey(prop))
                            v.TestEmpty(EditActions.GetInputQueue(MatcherNames, Folder, OpenTime, NominalType, cv[prop], v, midTag, param, formatId));

                        else if (iParam >= 0)
                        {
                            // A name with a ParamDelim but no table entry takes the text of midTag
                            // after position iParam as a value: LengthIs60 converts it, possibly
                            // updating ObjectIdType, and it is then parsed as a template.
                            TRichString rparam = midTag.Substring(iParam + 1);
                            v.TestEmpty(new ToolBoxPad(midTag.ToString(CultureInfo.InvariantCulture), v, GetInterceptor(LengthIs60(MatcherNames, rparam, ref ObjectIdType), MatcherNames, Folder, ObjectIdType, OpenTime, NominalType), formatId));
                        }
                        else if (contextDataIndex > 0)
                        {
                            // A separator after the first character marks a data field reference;
                            // one at position 0 falls through to ErrPropertyNotFound.
                            v.TestEmpty(OrderStatusDto.EatWhitespace(MatcherNames, Folder, ObjectIdType, v, midTag, OpenTime, formatId, NominalType, SeatInfo));
                        }
                        else
                            FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, prop);
                    }
                    else
                    {
                        //No param
                        v.TestEmpty(OrderStatusDto.EatWhitespace(MatcherNames, Folder, ObjectIdType, v, midTag, OpenTime, formatId, NominalType, SeatInfo));
                    }
                }

                // Resumes one character past iEnd, the character that was left out of midTag.
                UpdatedTo = iEnd + 1;
            } while (UpdatedTo < s.Length);

            return v;
        }
        /// <summary>
        /// Parses the arguments from index CommentUri to the end into template values. Callers
        /// first check that Count is at least CommentUri, so the array size never goes negative;
        /// when Count equals CommentUri the result is empty. pos is shared across the arguments as
        /// in SimplePInvoke.
        /// </summary>
        private static TOneCellValue[] Input6(ExcelFile ParentControl, SetterBinder VersionMajor, PullOperation StaticName, FlexCelReport Uppercase, List<TRichString> ConversationId, int CommentUri)
        {
            TOneCellValue[] newParams = new TOneCellValue[ConversationId.Count - CommentUri];
            int pos = -1;
            for (int i = 0; i < newParams.Length; i++)
                newParams[i] = GetInterceptor(LengthIs60(ParentControl, ConversationId[i + CommentUri], ref pos), ParentControl, VersionMajor, pos, StaticName, Uppercase);
            return newParams;
        }

        /// <summary>
        /// Reads the optional argument of DeleteRow and DeleteCol, returning true for full deletion
        /// and false for relative. A blank or null argument or StrFullDelete gives true, and
        /// StrRelativeDelete gives false. Any other word throws ErrInvalidRowColDelete, and more
        /// than one argument throws ErrTooMuchArgs.
        /// </summary>
        private static bool Split1(TRichString IsZeroInteger, TRichString UserHeaders)
        {
            List<TRichString> args2 = new List<TRichString>();
            AddPutRoute(IsZeroInteger, UserHeaders, args2);
            bool full = true;
            if (args2.Count == 1)
            {
                string straux = FlexCel.Core.Logger.MakeResult(args2[0]);
                if (straux == null || straux.Trim().Length == 0 || string.Equals(straux, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
                {
                    full = true;
                }
                else if (string.Equals(straux, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
                {
                    full = false;
                }
                else
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, straux, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
                }
            }
            else if (args2.Count > 1) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IsZeroInteger.ToString());
            return full;
        }

    }
}
