/*
 * Turns a report template cell value into a TOneCellValue built from literal text runs and parsed
 * tag segments. GetLogPattern walks the text, uses BuildMetadata to find where each tag ends, and
 * uses Configured to split the tag into an uppercased name and argument text. Names known to
 * ReportTag are dispatched by TValueType. Other names are looked up in Visited.Select, the
 * report's ProtocolOn, VersionElement and TheGraph tables, or treated as a DbSeparator field
 * reference. Arguments are split at top-level ParamDelim characters by BeginAsync or TestMapRegex,
 * and are often evaluated recursively through OnStateChange, so nested tags become nested
 * TOneCellValue objects sharing one Visited.RelatedFinder.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;




namespace FlexCel.Report
{
    internal static class Slink32
    {
        // whichever is nonneg and smaller OR -1 if both negative
        internal static int IsOpen(int Following, int Discount)
        {
            // For example, IsOpen(7, 3) gives 3 and IsOpen(-1, 4) gives 4.
            if (Following >= 0 && Discount >= 0) return Math.Min(Following, Discount);
            else if (Following >= 0) return Following;
            else if (Discount >= 0) return Discount;
            return -1;
        }

       
        /// <summary>
        /// Appends the literal run Value[start, end) to retval and moves start to end, so the
        /// caller's scan position resumes right after the run.
        /// </summary>
        private static void CreateString(object obj, String Value, int end, ref int start, TOneCellValue retval)
        {
            object s = Value.Substring(start, end - start);
            // When the source is rich text, the run is rebuilt as a TRichString from rs and the
            // offset start rather than as a plain string.
            TRichString rs = obj as TRichString;
            if (rs != null) s = new TRichString((string)s, rs, start);
            retval.GetUnchecked(new CultureChange(retval, s));
            start = end;
        }


        /// <summary>
        /// Advances i from its starting value to the end of one item. Stopping points: a ParamDelim
        /// outside quotes, parentheses and nested tags; when Controls is true, the start of the
        /// StrClose that balances the first StrOpen. Otherwise i stops at s.Length.
        /// </summary>
        internal static void BuildMetadata(string s, ref int i, bool Controls)
        {
            // ParLevel counts open report tags, BracketLevel counts open parentheses, and InString
            // is true inside a quoted literal.
            int ParLevel = 0;
            int BracketLevel = 0;
            bool InString = false;
            while (i < s.Length)
            {
                // A doubled StrQuote inside a string is an escaped quote; the extra i++ skips its
                // second character so the string stays open.
                if (s[i] == ReportTag.StrQuote)
                {
                    if (!InString) InString = true;
                    else
                        if (i + 1 < s.Length && s[i + 1] == ReportTag.StrQuote) i++;
                        else InString = false;
                }
                else if (!InString)
                {
                    // Parentheses are only counted outside strings, so quoted text such as a lone
                    // close paren cannot unbalance the count.
                    if (s[i] == ReportTag.StrOpenParen) BracketLevel++;
                    else if (s[i] == ReportTag.StrCloseParen)
                    {
                        BracketLevel--;
                        // More StrCloseParen than StrOpenParen seen so far is a syntax error at
                        // that index.
                        if (BracketLevel < 0)
                            FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, s[i], i, s);
                    }
                    else if (BracketLevel == 0)
                    {
                        // Tag delimiters are only counted outside parentheses, so tags written
                        // inside a function's argument list are left to that argument's own parse.
                        if (s.IndexOf(ReportTag.StrOpen, i, StringComparison.Ordinal) == i) ParLevel++;
                        else if (s.IndexOf(ReportTag.StrClose, i, StringComparison.Ordinal) == i && ParLevel > 0)
                        {
                            ParLevel--;
                            // With Controls set, the scan ends on the first character of the
                            // closing tag, leaving i there so the caller can cut the tag name just
                            // before it.
                            if (ParLevel == 0 && Controls) break;
                            if (ParLevel < 0)
                                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, i, s);
                        }
                        else if (ParLevel == 0 && s[i] == ReportTag.ParamDelim) break;
                    }
                }
                // Only one character is consumed per step, even when a multi-character StrOpen or
                // StrClose was matched at i.
                i++;
            }
            // These checks run only when the loop ran off the end of s. A break leaves all
            // counters balanced, apart from a still-open parenthesis or tag.
            if (InString) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, s);
            if (BracketLevel > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, s);
            if (ParLevel > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, s);
        }

		/// <summary>
		/// Returns FilterString unchanged unless it is wrapped in StrQuote at both ends. Unlike
		/// SetStaticType, it never converts the text.
		/// </summary>
		internal static TRichString StatusMessage6(TRichString FilterString)
		{
			if (FilterString == null) return FilterString;
            // Quotes are stripped from quoted text, so a bare pair of quotes gives the empty text.
            if (FilterString.Length >= 2 && FilterString[0] == ReportTag.StrQuote && FilterString[FilterString.Length - 1] == ReportTag.StrQuote) return FilterString.Substring(1, FilterString.Length - 2);
            return FilterString;
		}

        /// <summary>
        /// Turns one parameter's text into a value: null stays null, quoted text loses its quotes
        /// and is kept as text, and anything else goes to xls.ConvertString. NCol is passed on by
        /// ref and is used by the callers as FirstRecord.
        /// </summary>
        internal static object SetStaticType(ExcelFile xls, TRichString OneParam, ref int NCol)
        {
            if (OneParam == null) return null;
            if (OneParam.Length >= 2 && OneParam[0] == ReportTag.StrQuote && OneParam[OneParam.Length - 1] == ReportTag.StrQuote) return OneParam.Substring(1, OneParam.Length - 2);
            return xls.ConvertString(OneParam, ref NCol);
        }

        /// <summary>
        /// Splits tag text into an uppercased, trimmed Name (the part before the first
        /// StrOpenParen) and ExtraData (the text inside the parentheses).
        /// </summary>
        internal static void Configured(TRichString From, out string Name, out TRichString ExtraData)
        {
            string s = From.ToString();
            int i0 = s.IndexOf(ReportTag.StrOpenParen);
            // With no parenthesis the whole trimmed text becomes Name and ExtraData stays empty.
            if (i0 < 0) i0 = s.Length;
            Name = s.Substring(0, i0).Trim().ToUpperInvariant();
            ExtraData = new TRichString();

            // If StrOpenParen is the last character, this is false, so Name keeps the text before
            // it and ExtraData stays empty.
            if (i0 + 1 < s.Length)
            {
                // Trailing spaces are removed first, so StrCloseParen only has to be the last
                // non-space character.
                ExtraData = From.Substring(i0).Trim();
                // For example, with StrOpenParen at 3 and StrCloseParen last in a 10-character
                // From, Name is chars 0-2 trimmed and uppercased and ExtraData is chars 4-8. A
                // mismatch keeps the whole untrimmed text as Name.
                if (ExtraData[0] != ReportTag.StrOpenParen || ExtraData[ExtraData.Length - 1] != ReportTag.StrCloseParen) { Name = s; ExtraData = new TRichString(); } //Not a function.
                else ExtraData = ExtraData.Substring(1, ExtraData.Length - 2); //Get rid of parenthesis
            }
        }

        /// <summary>
        /// Returns whether the tag name is a known ReportTag; dtRetval receives its type when it
        /// is. Key and Data are set either way, so the fallback lookup can still use them.
        /// </summary>
        private static bool InsertClient(TRichString Value, out string Key, out TRichString Data, ref TValueType dtRetval)
        {
            Configured(Value, out Key, out Data);
            return ReportTag.TryGetTag(Key, out dtRetval);
        }





        /// <summary>
        /// Requires exactly Args.Length arguments in Data.
        /// </summary>
        internal static void ReceiveNull(TRichString C, TRichString Data, TRichString[] Args)
        {
            BeginAsync(C, Data, Args, false);
        }

        /// <summary>
        /// Fills Args with consecutive top-level items of Data. Too few throws ErrMissingArgs,
        /// unless AllowLess, which returns early and leaves the unfilled slots null; leftovers
        /// throw ErrTooMuchArgs.
        /// </summary>
        internal static void BeginAsync(TRichString C, TRichString Data, TRichString[] Args, bool AllowLess)
        {
            // p is the start of the next item. For a 7-char Data with a top-level ParamDelim at 3,
            // Args[0] is chars 0-2 and p becomes 4. Args[1] is chars 4-6 and p becomes 8. A third
            // slot finds p > 7 and is missing.
            int p = 0;
            for (int i = 0; i < Args.Length; i++)
            {
                int pOld = p;

                BuildMetadata(Data.ToString(), ref p, false);
                        
                // p can exceed Data.Length only after the previous item ended at the end of Data
                // and p++ stepped past it.
                if (p > Data.Length)
                {
                    if (AllowLess) return;
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, C.ToString());
                }
                Args[i] = Data.Substring(pOld, p - pOld); 
                // Skips the ParamDelim that ended this item.
                p++;					
            }

            // If p is still inside Data after every slot is filled, text remains that no slot
            // took.
            if (p < Data.Length)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, C.ToString());
        }

        /// <summary>
        /// Splits Data into however many top-level items it holds, appending each to Args. Empty
        /// Data yields one empty item, and a trailing ParamDelim yields a trailing empty item.
        /// </summary>
        internal static void TestMapRegex(TRichString C, TRichString Data, List<TRichString> Args)
        {
            int p = 0;
            do
            {
                int pOld = p;

                BuildMetadata(Data.ToString(), ref p, false);
                // The last item ends at p == Data.Length; after p++ the loop condition fails.
                if (p <= Data.Length) Args.Add(Data.Substring(pOld, p - pOld));

                p++;
            } while (p <= Data.Length);
        }



        /// <summary>
        /// Maps a range-type word, compared case-insensitively, to a NewLineFinder value. Any other
        /// word goes to ErrUnknownRangeType with the tag text for context.
        /// </summary>
        internal static NewLineFinder LoadFunctions(string D, string TheRest)
		{
            if (string.Equals(D, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return NewLineFinder.MergeChunks;
            if (string.Equals(D, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return NewLineFinder.LastPrepareId;
            if (string.Equals(D, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return NewLineFinder.Exterior;
            if (string.Equals(D, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return NewLineFinder.OriginalName;
            FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, D, TheRest);
			return NewLineFinder.ExternKeyword;
		}

        /// <summary>
        /// Builds the named parameter set for a user definition A from the call's argument text.
        /// Each item of TableNameRegex is a parameter name, and the argument count must match it
        /// exactly.
        /// </summary>
        private static DataStream GetFormatters(XmlFoldStart A, TRichString Key, TRichString Value, ExcelFile xls, 
            CsrfFixture Visited, IndexBased Objects, FlexCelReport report)
        {
            var ParamList = new List<TRichString>();
            // NCol is passed by ref through every SetStaticType call and then used as the
            // FirstRecord of that parameter's evaluation, so one conversion's result carries into
            // the next.
            int NCol = -1;
            // Even empty Value yields one empty item here, so a definition with one parameter
            // accepts a call with no arguments as an empty argument.
            TestMapRegex(Key, Value, ParamList);
            DataStream Params = null;
            if (A.TableNameRegex != null && A.TableNameRegex.Length > 0)
            {
                Params = new DataStream();

                if (ParamList.Count < A.TableNameRegex.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Key.ToString());
                if (ParamList.Count > A.TableNameRegex.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Key.ToString());

                for (int i = 0; i < A.TableNameRegex.Length; i++)
                {
                    // Each argument is evaluated as a template of its own and stored under the
                    // trimmed parameter name.
                    Params.Add(A.TableNameRegex[i].Trim(), OnStateChange(SetStaticType(xls, ParamList[i], ref NCol), xls, Visited, NCol, Objects, report));
                }
            }
            else if (Value.Trim().Length > 0)
            {
                // A definition without parameters accepts only blank argument text; Params then
                // stays null.
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Key);
            }
            return Params;
        }

        /// <summary>
        /// Evaluates Value with no REF flag and zero row and column offsets.
        /// </summary>
        internal static TOneCellValue OnStateChange(object Value, ExcelFile xls, CsrfFixture Visited, int FirstRecord, IndexBased Objects, FlexCelReport report)
        {
            return GetLogPattern(Value, xls, Visited, FirstRecord, Objects, report, false, 0, 0);
        }

        /// <summary>
        /// Parses Value into a fresh TOneCellValue. RefFlag is only forwarded to
        /// FilterItems.UpdateName. RowOffset and ColOffset are only forwarded to the range-based
        /// segments.
        /// </summary>
        internal static TOneCellValue GetLogPattern(object Value, ExcelFile xls, CsrfFixture Visited, int FirstRecord, IndexBased Objects, FlexCelReport report, bool RefFlag, int RowOffset, int ColOffset)
        {
			// These three lookup tables come from the report and stay null when report is null,
			// which turns off the name lookups that use them.
			GreenFoo Aliases=null;
			if (report!=null) Aliases=report.VersionElement;

			NancyCookie DbType=null;
			if (report!=null) DbType=report.ProtocolOn;

			OrderLine ExternalDataRanges=null;
			if (report!=null) ExternalDataRanges=report.TheGraph;

            // The format slots are reset here, so only tags inside this Value fill them. A later
            // FormatRow or FormatCol tag in the same value replaces an earlier one.
            TOneCellValue retval = new TOneCellValue(xls);
            retval.VimBufferRaw = FirstRecord;
			retval.KILLED=new BsonMemberMap(null, null);
			retval.EmptyArray=new BsonMemberMap(null, null);
			retval.NextBehavior = null;
			retval.HttpErrorMask=null;
			retval.Unwrap=null;
			retval.UserId=null;

			// Values that are not text are wrapped whole as one segment and never scanned for
			// tags.
			if (!(Value is String) && !(Value is TRichString))
            {
                retval.GetUnchecked(new CultureChange(retval, Value));
                return retval;
            }

            string ValueString = Value.ToString();
            // rValue keeps the rich-text runs, so every Key cut from it carries its formatting;
            // ValueString is used only for searching.
            TRichString rValue = Value as TRichString ?? new TRichString(ValueString);

            // c is the scan position. Each pass appends either the literal run before the next tag
            // or one whole tag, then moves c past it.
            int c = 0;
            do
            {
                int i = ValueString.IndexOf(ReportTag.StrOpen, c, StringComparison.Ordinal);
                int j = -1;

                // fa is the start of the next tag at or after c, or -1 when none is left.
                int fa = IsOpen(i, j);
                // For example, with c = 0 and StrOpen at 5, chars 0-4 are appended as text and c
                // becomes 5, so the next pass handles the tag.
                if (fa != c)
                {
                    if (fa < 0) //we found no more functions
                        fa = ValueString.Length;

                    CreateString(Value, ValueString, fa, ref c, retval);
                }
                else
                {
                    int n = fa;
                    int s = 0;
                    int ToSubstract = 0;
                    if (fa == i) //function
                    {
                        // Starting at the tag's own StrOpen, BuildMetadata counts it and stops at
                        // the first character of the matching StrClose, so n is that index.
                        BuildMetadata(ValueString, ref n, true);
                        ToSubstract = 1;
                        s = ReportTag.StrOpen.Length;
                        // A '#' right after StrOpen is skipped so it does not become part of the
                        // tag name.
                        if (fa + ReportTag.StrOpen.Length < ValueString.Length && ValueString[fa + ReportTag.StrOpen.Length] == '#') s++;
                    }
                    else //field.
                    {
                        n = ValueString.Length - 1;
                        s = 2;
                    }

                    if (n < 0)
                    {
                        CreateString(Value, ValueString, ValueString.Length, ref c, retval);
                    }
                    else
                    {
                        // Length is n - c - s once ToSubstract cancels the +1. With c = 5, s = 2
                        // and n = 12, Key is the five chars at 7 through 11, ending just before
                        // the closing tag.
                        TRichString Key = rValue.Substring(c+s, n-(c+s)-ToSubstract+1);
                        TRichString Arguments = null;
                        string ShortKey=String.Empty;

                        // ret only matters when TryGetTag succeeds and sets it.
                        TValueType ret = TValueType.Comment;
                        if (InsertClient(Key, out ShortKey, out Arguments, ref ret))
                        {
                            switch (ret)
                            {
                                case TValueType.Comment:
                                    break;

                                case TValueType.IF:
                                    retval.GetUnchecked(ExistingArrays.TestVersion123(xls, Visited, FirstRecord, Objects, report, retval, Key, Arguments));
                                    break;

                                case TValueType.IFS:
                                    retval.GetUnchecked(DBSemaphore.LoadResource(xls, Visited, FirstRecord, Objects, report, retval, Key, Arguments));
                                    break;

                                case TValueType.SWITCH:
                                    retval.GetUnchecked(LastfmBase.PartialCycle2(xls, Visited, FirstRecord, Objects, report, retval, Key, Arguments));
                                    break;

                                case TValueType.Evaluate:
                                    retval.GetUnchecked(new GraphVizEdge(Key.ToString(), retval, new BitSet(Arguments.ToString(), xls, Objects, report, Visited)));
                                    break;

                                case TValueType.Equal:
                                    retval.GetUnchecked(UnassignSeat.DoCommute(xls, Visited, FirstRecord, Objects, report, Key.ToString(), retval, Arguments, -1));
                                    break;

                                case TValueType.Preprocess:
                                    // Preprocess only flags the value and adds no segment.
                                    retval.Aspect43 = true;
                                    break;

                                case TValueType.Defined:
                                    retval.GetUnchecked(new NormalBlendOp(retval, Key, Arguments, Visited, report, Objects));
                                    break;

                                case TValueType.DefinedFormat:
                                    // The format tags need the report's CurveR and HtmlRe, so
                                    // without a report they add nothing.
                                    if (report == null) break;
                                    int WhereToDeleteId = -1;
								    // The argument text is evaluated as a nested template with
								    // FirstRecord -1, not the caller's FirstRecord.
								    TOneCellValue ReturnF = OnStateChange(Arguments.ToString(), xls, Visited, WhereToDeleteId, Objects, report);
									BsonMemberMap FormatFunction = new BsonMemberMap(report.CurveR, report.HtmlRe);
                                    retval.GetUnchecked(ProgramBase.MatchStringXml(Key.ToString(), retval, ReturnF, FormatFunction));
                                    break;
								
								case TValueType.FormatCell:
								if (report == null) break;
								var ParamListC = new List<TRichString>();
										TestMapRegex(Key, Arguments, ParamListC);
									// FormatCell needs at least one argument: the first is
									// evaluated alone and the rest, from index 1, go through
									// TagMatcher as extra parameters.
									if (ParamListC.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Key.ToString());
                                    WhereToDeleteId = -1;
								    TOneCellValue ReturnC = OnStateChange(ParamListC[0].ToString(), xls, Visited, WhereToDeleteId, Objects, report);
									TOneCellValue[] ParametersToPassC = TagMatcher(xls, Visited, Objects, report, ParamListC, 1);
									BsonMemberMap FormatFunctionC = new BsonMemberMap(report.CurveR, report.HtmlRe);
                                    retval.GetUnchecked(ClassWithTitle.TranslateSkip(Key.ToString(), retval, new DisableAll(FormatFunctionC, null, ReturnC, ParametersToPassC, RowOffset, ColOffset)));
                                    break;

                                case TValueType.Html:
                                    TRichString[] PValue = new TRichString[1];
                                    ReceiveNull(Key, Arguments, PValue);
                                    bool LocalHtml = false;
                                    // The single argument must equal the formula TRUE or FALSE
                                    // token text, ignoring case; anything else throws
                                    // ErrInvalidHtmlParam.
                                    if (string.Equals(PValue[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) LocalHtml = true;
                                    else if (!string.Equals(PValue[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                                        FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, PValue[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse),
                                            TFormulaMessages.TokenString(TFormulaToken.fmTrue));

                                    retval.GetUnchecked(new ArityException(Key.ToString(), retval, LocalHtml));
                                    break;

								case TValueType.FormatRange:									
									if (report == null) break;
									var ParamListR = new List<TRichString>();
										TestMapRegex(Key, Arguments, ParamListR);
									// FormatRange needs two leading arguments, each evaluated on
									// its own; extra parameters start at index 2.
									if (ParamListR.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Key.ToString());
                                    WhereToDeleteId = -1;
								    TOneCellValue ReturnR = OnStateChange(ParamListR[0].ToString(), xls, Visited, WhereToDeleteId, Objects, report);
									TOneCellValue ReturnR2 = OnStateChange(ParamListR[1].ToString(), xls, Visited, WhereToDeleteId, Objects, report);
									TOneCellValue[] ParametersToPassR = TagMatcher(xls, Visited, Objects, report, ParamListR, 2);
									BsonMemberMap FormatFunctionR = new BsonMemberMap(report.CurveR, report.HtmlRe);
                                    retval.GetUnchecked(new InstallOption(Key.ToString(), retval, new DisableAll(FormatFunctionR, ReturnR, ReturnR2, ParametersToPassR, RowOffset, ColOffset)));

                                    break;

								case TValueType.FormatRow:
									if (report == null) break;
									var ParamList4 = new List<TRichString>();
										TestMapRegex(Key, Arguments, ParamList4);
									if (ParamList4.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Key.ToString());
                                    WhereToDeleteId = -1;
								    TOneCellValue Return4 = OnStateChange(ParamList4[0].ToString(), xls, Visited, WhereToDeleteId, Objects, report);
									// FormatRow stores its pieces in retval's own slots instead of
									// a segment and appends only a placeholder segment for the
									// tag.
									retval.NextBehavior = Return4;
									retval.Unwrap = TagMatcher(xls, Visited, Objects, report, ParamList4, 1);
									retval.KILLED=new BsonMemberMap(report.CurveR, report.HtmlRe); 									
									retval.GetUnchecked(new ComboBoxWidget(Key.ToString(), ret, -1));
									break;

								case TValueType.FormatCol:
									if (report == null) break;
									var ParamList5 = new List<TRichString>();
										TestMapRegex(Key, Arguments, ParamList5);
									if (ParamList5.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Key.ToString());
                                    WhereToDeleteId = -1;
								    TOneCellValue Return5 = OnStateChange(ParamList5[0].ToString(), xls, Visited, WhereToDeleteId, Objects, report);
									// FormatCol fills the matching column slots in the same way as
									// FormatRow.
									retval.HttpErrorMask = Return5;
									retval.UserId = TagMatcher(xls, Visited, Objects, report, ParamList5, 1);
									retval.EmptyArray=new BsonMemberMap(report.CurveR, report.HtmlRe); 
									retval.GetUnchecked(new ComboBoxWidget(Key.ToString(), ret, -1));
									break;

                                case TValueType.RowHeight:
                                    TRichString[] RowHeightArgs = new TRichString[5];
                                    // AllowLess lets these tags take up to five arguments; unused
                                    // slots stay null.
                                    BeginAsync(Key, Arguments, RowHeightArgs, true);
                                    retval.GetUnchecked(new SpecBaseBase(Key.ToString(), retval, RowHeightArgs, xls, Visited, Objects, report));
                                    break;

                                case TValueType.ColumnWidth:
                                    TRichString[] ColumnWidthArgs = new TRichString[5];
                                    BeginAsync(Key, Arguments, ColumnWidthArgs, true);
                                    retval.GetUnchecked(new TBandList(Key.ToString(), retval, ColumnWidthArgs, xls, Visited, Objects, report));
                                    break;
								
								case TValueType.AutofitSettings:
                                    TRichString[] AutofitSettingsArgs = new TRichString[5];
                                    BeginAsync(Key, Arguments, AutofitSettingsArgs, true);
                                    // The first setting is taken as plain trimmed text, and the
                                    // other four pass through OrMatcher.BindSelect before
                                    // trimming.
                                    retval.GetUnchecked(new AcmeResponse(Key.ToString(), retval,
										AutofitSettingsArgs[0].ToString().Trim(),
										OrMatcher.BindSelect(AutofitSettingsArgs[1]).Trim(),
										OrMatcher.BindSelect(AutofitSettingsArgs[2]).Trim(),
										OrMatcher.BindSelect(AutofitSettingsArgs[3]).Trim(),
										OrMatcher.BindSelect(AutofitSettingsArgs[4]).Trim()));
                                    break;

                                case TValueType.DeleteRange:
                                    int WhereToDelete = -1;

                                    TRichString[] DeleteAt = new TRichString[2];
                                    // DeleteRange takes exactly two arguments: a range expression
                                    // that is evaluated, and a range-type word decoded by
                                    // LoadFunctions.
                                    ReceiveNull(Key, Arguments, DeleteAt);
                                    
                                    retval.GetUnchecked(new RootNamespace(Key.ToString(), retval, 
                                        new StatsContainer(OnStateChange(DeleteAt[0].ToString(), xls, Visited, WhereToDelete, Objects, report), 
                                            LoadFunctions(DeleteAt[1].ToString(), Key.ToString()),
                                            RowOffset, ColOffset)));
                                    break;

                                case TValueType.DeleteRow:
                                    // ToHtml is true for a blank argument or StrFullDelete. Then
                                    // the row deletion is built with 1 and FlxConsts.Max_Columns +
                                    // 1; StrRelativeDelete uses the Left and Right of
                                    // Objects.NoInlining.
                                    if (ToHtml(Key, Arguments))
                                    {
                                        retval.GetUnchecked(new StatController(Key.ToString(), retval, new ChainPredicate(0, 1, FlxConsts.Max_Columns + 1, 0)));
									}
                                    else
                                    {
                                        retval.GetUnchecked(new StatController(Key.ToString(), retval, new ChainPredicate(0, Objects.NoInlining.Left, Objects.NoInlining.Right, 0)));
                                    }
                                    break;

                                case TValueType.DeleteCol:
                                    // Column deletion mirrors row deletion, using Max_Rows or the
                                    // Top and Bottom of Objects.NoInlining.
                                    if (ToHtml(Key, Arguments))
                                    {
                                        retval.GetUnchecked(new TRelationship(Key.ToString(), retval, new EventTable(0, 1, FlxConsts.Max_Rows + 1, 0)));
									}
                                    else
                                    {
                                        retval.GetUnchecked(new TRelationship(Key.ToString(), retval, new EventTable(0, Objects.NoInlining.Top, Objects.NoInlining.Bottom, 0)));
                                    }
                                    break;

                                case TValueType.MergeRange:
                                    TRichString[] OrderedSetAlt = new TRichString[1];
                                    ReceiveNull(Key, Arguments, OrderedSetAlt);

                                    retval.GetUnchecked(new PageRange(xls, Visited, Objects, report, Key.ToString(), retval, OrderedSetAlt[0].ToString()));
                                    break;


                                case TValueType.Formula:
                                    retval.GetUnchecked(new Evaluator(Key.ToString(), retval));
                                    break;

								case TValueType.Ref:
									List<TRichString> RefParams = new List<TRichString>();
									// REF keeps all of its arguments unevaluated, however many
									// there are.
									TestMapRegex(Key, Arguments, RefParams);

                                    retval.GetUnchecked(new EffectData(xls, retval, Key.ToString(), RefParams));
									break;

                                case TValueType.ImgSize:
                                    retval.GetUnchecked(CheckboxAuto.MaxDepth(xls, Visited, Objects, report, retval, Key, Arguments));
                                    break;

                                case TValueType.ImgPos:
                                    retval.GetUnchecked(PanoramaTile.CloseInternal(xls, Visited, Objects, report, retval, Key, Arguments));
                                    break;

                                case TValueType.ImgFit:
                                    retval.GetUnchecked(ModifierEntity.Donate(xls, Visited, Objects, report, retval, Key, Arguments));
                                    break;

                                case TValueType.ImgDelete:
                                    retval.GetUnchecked(new WithStatement(OrMatcher.BindSelect(Key), retval));
                                    break;

                                case TValueType.Lookup:
                                    retval.GetUnchecked(FacebookGraph.SetTimeRange(xls, Visited, Objects, report, retval, Key, Arguments));
                                    break;

                                case TValueType.Array:
                                    retval.GetUnchecked(EndpointDriver.ApplyConneg(xls, Visited, Objects, report, retval, Key, Arguments));
                                    break;

								case TValueType.Include:
									// Without a report, an INCLUDE tag becomes only a placeholder
									// segment.
									if (report != null)
									{
										retval.GetUnchecked(SnToolTask.MoveTo(xls, Visited, Objects, report, retval, Key, Arguments));
									}else
									{
										retval.GetUnchecked(new ComboBoxWidget(Key.ToString(), ret, -1));
									}
									break;
                                    

                                case TValueType.Regex:
                                    retval.GetUnchecked(DefTypeParser.ClampToByte(xls, Visited, FirstRecord, Objects, report, retval, Key, Arguments));
                                    break;
								
								case TValueType.HPageBreak:
                                    retval.GetUnchecked(new WarningRegions(Key.ToString(), retval));
                                    break;

                                case TValueType.VPageBreak:
                                    retval.GetUnchecked(new ElementAccess(Key.ToString(), retval));
                                    break;

                                case TValueType.AutoPageBreaks:
                                    retval.GetUnchecked(MemberAccess.ClearBundles(Key, retval, Arguments));
                                    break;

                                case TValueType.Aggregate:
                                    retval.GetUnchecked(ChildWindow.CloseDocument(xls, Visited, FirstRecord, retval, Key, Arguments, Objects, report));
                                    break;

                                case TValueType.List:
                                    retval.GetUnchecked(XrdsNode.AddBody(xls, Visited, FirstRecord, retval, Key, Arguments, Objects, report));
                                    break;

                                case TValueType.DbValue:
                                    retval.GetUnchecked(FileUtil.NewNonce(xls, Visited, FirstRecord, retval, Key, Arguments, Objects, report));
                                    break;
								
								
                                // Recognized tag types with no case here become a generic
                                // placeholder segment.
                                default:
                                    retval.GetUnchecked(new ComboBoxWidget(Key.ToString(), ret, -1));
                                    break;
							}
						}
                        else
                        {
							// If the tag name's first rich run starts at char 0, its font is
							// passed on so the substituted value can keep it.
							int FontIndex = -1;
							if (Key.RTFRunCount>0)
							{
								TRichTextRun run = Key.RTFRun(0);
								if (run.FirstChar == 0) FontIndex = run.FontIndex;
							}
							int Dot = Key.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

							// Names without DbSeparator, or called with arguments, are looked up
							// in order: Visited.Select, report definitions, aliases, external
							// ranges, an inline ParamDelim value, and then a dotted field.
							if (Dot < 0 || Arguments.Length > 0)
							{
								string Key1 = ShortKey;
								int djp = Key1.IndexOf(ReportTag.ParamDelim);
								// Key2 is the uppercased name cut at the first ParamDelim, so a
								// name carrying an inline value is looked up by its bare part.
								string Key2 = (djp < 0)? Key1 : Key1.Substring(0, djp);
								if (Visited.Select != null && Visited.Select.ContainsKey(Key2))
								{
									retval.GetUnchecked(new UnassignSeat(Key.ToString(), retval, Visited.Select[Key2], FontIndex));
								}
								else if (DbType != null && DbType.ContainsKey(Key2))
								{
									// RelatedFinder holds the definitions being expanded on the
									// current recursion path. Meeting Key2 again means the
									// definition reaches itself.
									if (Visited.RelatedFinder.ContainsKey(Key2)) FlxMessages.ThrowException(FlxErr.ErrCircularReference, Key2);

									Visited.RelatedFinder.Add(Key2, Key2);
									XmlFoldStart db = DbType[Key2];
									// The call's arguments are bound to the definition's parameter
									// names before its body is evaluated.
									DataStream ParDB = GetFormatters(db, Key, Arguments, xls, Visited, Objects, report);
									
									// The body is evaluated with a new CsrfFixture built from the
									// same RelatedFinder and ParDB.
									retval.GetUnchecked(new UnassignSeat(Key.ToString(), retval, OnStateChange(db.ActionEntries, xls, 
										new CsrfFixture(Visited.RelatedFinder, ParDB), FirstRecord, Objects, report), FontIndex)); 

									// Removing the name after expansion lets the same definition
									// be used again later in the value, in sibling tags or in
									// separate branches.
									Visited.RelatedFinder.Remove(Key2);
								}
								else if (Aliases != null && Aliases.ContainsKey(Key2))
								{
									retval.GetUnchecked(new PaintBrushTool(Key.ToString(), retval, Aliases[Key2], FontIndex));
								}
								else if (ExternalDataRanges != null && ExternalDataRanges.ContainsKey(Key2))
								{
									retval.GetUnchecked(TenantType.OnPaused(xls, Visited, Objects, report, ExternalDataRanges[Key2], retval, Key, Arguments, FontIndex));
						 		}
									
								else if (djp >= 0)
								{
									// The text after the ParamDelim is a literal value. Passing
									// FirstRecord by ref lets the conversion change it for this
									// and every later tag in the loop.
									TRichString fdx = Key.Substring(djp+1);
									retval.GetUnchecked(new UnassignSeat(Key.ToString(CultureInfo.InvariantCulture), retval, OnStateChange(SetStaticType(xls, fdx, ref FirstRecord), xls, Visited, FirstRecord, Objects, report), FontIndex));
								}
								else if (Dot > 0)
								{
									// Dot must be past position 0 here; a name starting with
									// DbSeparator and carrying arguments falls through to
									// ErrPropertyNotFound.
									retval.GetUnchecked(FilterItems.UpdateName(xls, Visited, FirstRecord, retval, Key, Objects, FontIndex, report, RefFlag));
								}
								else FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, Key2);	
							}
							else
							{
								// A name with DbSeparator and no arguments is resolved as a field
								// without trying the named tables.
								retval.GetUnchecked(FilterItems.UpdateName(xls, Visited, FirstRecord, retval, Key, Objects, FontIndex, report, RefFlag));
							}
                        }

                        // Scanning resumes one character after n, the index where the closing tag
                        // starts.
                        c = n + 1;
                    }
                }
            } while (c < ValueString.Length);

            return retval;
        }

        /// <summary>
        /// Evaluates ParamList items from ParStart to the end. Callers check the count first, so
        /// the array has zero or more entries and never a negative size.
        /// </summary>
        private static TOneCellValue[] TagMatcher(ExcelFile xls, CsrfFixture Visited, IndexBased Objects, FlexCelReport report, List<TRichString> ParamList, int ParStart)
        {
            TOneCellValue[] ff = new TOneCellValue[ParamList.Count - ParStart];
            // NCol is shared across the items, as in GetFormatters.
            int NCol = -1;
            for (int i = 0; i < ff.Length; i++)
            {
                ff[i] = OnStateChange(SetStaticType(xls, ParamList[i + ParStart], ref NCol), xls, Visited, NCol, Objects, report);
            }
            return ff;
        }



        /// <summary>
        /// Reads the optional argument of DELETEROW or DELETECOL. It returns true for a blank
        /// argument or StrFullDelete and false for StrRelativeDelete; any other word or a second
        /// argument throws.
        /// </summary>
        private static bool ToHtml(TRichString C, TRichString Data)
        {
            List<TRichString> ReturnList = new List<TRichString>();
            // The split always yields at least one item, so a missing argument shows up as one
            // blank item.
            TestMapRegex(C, Data, ReturnList);
            bool relative = true;
            if (ReturnList.Count == 1)
            {
                string DR = OrMatcher.BindSelect(ReturnList[0]);
                if (DR == null || DR.Trim().Length == 0 || string.Equals(DR, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase)) relative = true;
                else if (string.Equals(DR, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase)) relative = false;
                else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, DR, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
            }
            else if (ReturnList.Count > 1)
            {
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, C.ToString());
            }
            return relative;
        }
    }

    /// <summary>
    /// Keys are compared with StringComparer.OrdinalIgnoreCase, so names differing only in letter
    /// case hit the same entry and cannot both be added.
    /// </summary>
    internal sealed class AddWriter : Dictionary<string, DropPlace>
    {
        public AddWriter() : base(StringComparer.OrdinalIgnoreCase) { }
    }



}
