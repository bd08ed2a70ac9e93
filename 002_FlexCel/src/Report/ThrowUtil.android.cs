/*
 * Parses report-template cell text into a TOneCellValue. EscapingQuotes walks the string, copies
 * literal runs, and turns each tagged region into a typed piece that it adds through
 * ReadXmlContent. SetBehaviors finds where a tag or argument ends by tracking quotes, parentheses
 * and nested tag markers; GetSafeModel and MakeSafeValue use it to split argument lists, and
 * GetInterceptor separates a tag name from its parenthesized parameters. TestQueryIn unquotes or
 * converts each argument, and BinaryRead evaluates it, so nested tags go back through the same
 * parser. Names that are not tags are looked up in parameters, user-defined expressions and other
 * report lookups, and a depth counter on PersonList limits recursion.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.Globalization;


namespace FlexCel.Report
{
	/// <summary>
	/// Declares no fields. All state lives in the objects passed in, such as the MutableS depth
	/// counter on PersonList and the Result being filled.
	/// </summary>
	internal static class ThrowUtil
	{

        /// <summary>
        /// Returns the smaller of two positions while treating negatives as "not found", and
        /// returns -1 only when both are negative. Examples: (5,-1) gives 5, (-1,-1) gives -1,
        /// (3,7) gives 3.
        /// </summary>
        internal static int RemapBlockCopy(int NextMarker, int PrefixString)
        {
            if (NextMarker < 0)
            {
                // Neither position was found, so -1 tells the caller to treat the rest of the text
                // as literal.
                if (PrefixString < 0) return -1;
                else return PrefixString;
            }
            else
            {
                if (PrefixString < 0) return NextMarker;
                else return Math.Min(NextMarker, PrefixString);
            }
        }

        private static void CreatePopup(object ContentToShow, string UpdatedTime, int ServerVersion, ref int ToDoSynonym, TOneCellValue OPIdentifier)
        {
            // The second argument is a length. Example: start 4 and end 10 copy six characters, 4
            // through 9.
            object text = UpdatedTime.Substring(ToDoSynonym, ServerVersion - ToDoSynonym);
            TRichString ttor = ContentToShow as TRichString;
            // When the source is rich text, the slice is rebuilt with the formatting runs of ttor
            // offset by the start index, so fonts survive in the literal piece.
            if (ttor != null) text = new TRichString((string)text, ttor, ToDoSynonym);
            OPIdentifier.ReadXmlContent(new Schedule(OPIdentifier, text));
            ToDoSynonym = ServerVersion;
        }

        /// <summary>
        /// Scans from LabelWidth and leaves it at the end of the current argument or tag. With
        /// PoolCount false, it stops at the first ParamDelim that is outside quotes, parentheses
        /// and tags. With PoolCount true, it stops on the close marker that balances the first open
        /// marker. If neither is found, LabelWidth ends at NewLineChars.Length. It raises errors
        /// for an unmatched close paren, an unterminated string, a missing paren or a missing end
        /// of tag.
        /// </summary>
        internal static void SetBehaviors(string NewLineChars, ref int LabelWidth, bool PoolCount)
        {
            int OpenCount = 0;
            int ParenCount = 0;
            bool InString = false;

            while (LabelWidth < NewLineChars.Length)
            {
                // Quote handling comes first, so parentheses, tag markers and delimiters inside a
                // quoted string are ignored.
                if (NewLineChars[LabelWidth] == ReportTag.StrQuote)
                {
                    if (!InString)
                    {
                        InString = true;
                    }
                    else
                    {
                        // Two quotes in a row inside a string stand for one escaped quote. The
                        // extra increment skips the second quote so the string stays open.
                        if ((LabelWidth + 1 < NewLineChars.Length) && (NewLineChars[LabelWidth + 1] == ReportTag.StrQuote))
                        {
                            LabelWidth++;
                        }
                        else
                        {
                            InString = false;
                        }
                    }
                }
                else if (!InString)
                {
                    // Paren depth is counted only outside strings. While depth is above zero, tag
                    // markers and delimiters are not examined, so a delimiter inside a call such
                    // as f(a<delim>b) does not split the argument.
                    if (NewLineChars[LabelWidth] == ReportTag.StrOpenParen) ParenCount++;
                    else if (NewLineChars[LabelWidth] == ReportTag.StrCloseParen)
                    {
                        ParenCount--;
                        if (ParenCount < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, NewLineChars[LabelWidth], LabelWidth, NewLineChars);
                    }
                    else if (ParenCount == 0)
                    {
                        // Markers are compared ordinally as whole substrings at the current index,
                        // so multi-character markers work without tokenizing.
                        if (string.CompareOrdinal(NewLineChars, LabelWidth, ReportTag.StrOpen, 0, ReportTag.StrOpen.Length) == 0)
                        {
                            OpenCount++;
                        }
                        else if (string.CompareOrdinal(NewLineChars, LabelWidth, ReportTag.StrClose, 0, ReportTag.StrClose.Length) == 0 && OpenCount > 0)
                        {
                            OpenCount--;
                            // In PoolCount mode the scan stops with LabelWidth on the first
                            // character of the close marker that balances the first open.
                            // EscapingQuotes relies on this position to cut out the tag body.
                            if (OpenCount == 0 & PoolCount) break;
                            if (OpenCount < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, LabelWidth, NewLineChars);
                        }
                        else if (OpenCount == 0 && NewLineChars[LabelWidth] == ReportTag.ParamDelim) break;
                    }
                }

                // After a stop, LabelWidth is not advanced, so callers see the delimiter or close
                // position itself and step past it themselves.
                LabelWidth++;
            }

            // These checks run only when the scan reached the end of the text without a break, so
            // an unbalanced quote, paren or tag is reported against the whole string.
            if (InString) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, NewLineChars);
            if (ParenCount > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, NewLineChars);
            if (OpenCount > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, NewLineChars);
        }

        /// <summary>
        /// Strips one pair of surrounding quotes from rich text. It returns the input unchanged
        /// when it is null, two characters or shorter, or not quoted at both ends, so a bare pair
        /// of quotes stays as is.
        /// </summary>
        internal static TRichString IsDelegate(TRichString LoginLinkText)
        {
            if (LoginLinkText == null) return LoginLinkText;
            if (LoginLinkText.Length <= 2) return LoginLinkText;
            if (LoginLinkText[0] != ReportTag.StrQuote) return LoginLinkText;
            if (LoginLinkText[LoginLinkText.Length - 1] != ReportTag.StrQuote) return LoginLinkText;
            return LoginLinkText.Substring(1, LoginLinkText.Length - 2);
        }

        /// <summary>
        /// Like IsDelegate, but unquoted text is handed to the workbook's ConvertString, which may
        /// turn it into another value and update HasDefault through the ref. Quoted text comes back
        /// as the inner rich text, and HasDefault is left alone. Example: a quoted abc returns abc
        /// as text, while 12 is passed to ConvertString.
        /// </summary>
        internal static object TestQueryIn(ExcelFile SomeDate, TRichString DrawFrame, ref int HasDefault)
        {
            if (DrawFrame == null) return null;
            if (DrawFrame.Length <= 2) return SomeDate.ConvertString(DrawFrame, ref HasDefault);
            if (DrawFrame[0] != ReportTag.StrQuote) return SomeDate.ConvertString(DrawFrame, ref HasDefault);
            if (DrawFrame[DrawFrame.Length - 1] != ReportTag.StrQuote) return SomeDate.ConvertString(DrawFrame, ref HasDefault);
            return DrawFrame.Substring(1, DrawFrame.Length - 2);
        }

        /// <summary>
        /// Splits "NAME(params)" into the upper-cased, trimmed name and the text between the outer
        /// parentheses. Example: "if(a)" gives "IF" and "a". Without a paren, the whole trimmed
        /// text becomes the name and the parameters are empty.
        /// </summary>
        internal static void GetInterceptor(TRichString RootUrl, out string StringC, out TRichString ValueToCompare)
        {
            string sValue = RootUrl.ToString();
            int pos = sValue.IndexOf(ReportTag.StrOpenParen);
            if (pos < 0) pos = sValue.Length;
            StringC = sValue.Substring(0, pos).Trim().ToUpperInvariant();

            ValueToCompare = new TRichString();
            // A paren that is the last character leaves nothing after it, so the parameters stay
            // empty and the name is the text before the paren.
            if (pos + 1 < sValue.Length)
            {
                ValueToCompare = RootUrl.Substring(pos).Trim();
                // pos points at the paren, so the trimmed tail starts with it. The test that
                // matters is whether the text ends with the close paren. Example: "x(1) y" fails,
                // so the untouched original string becomes the name and there are no parameters.
                if (ValueToCompare[0] != ReportTag.StrOpenParen || ValueToCompare[ValueToCompare.Length - 1] != ReportTag.StrCloseParen)
                {
                    StringC = sValue;
                    ValueToCompare = new TRichString();
                }
                else 
                    ValueToCompare = ValueToCompare.Substring(1, ValueToCompare.Length - 2);
            }
        }

        /// <summary>
        /// Combines GetInterceptor with a tag-table lookup. It returns true when the extracted name
        /// is a known tag, and CurrentChunk then holds its type. The name and parameters are set
        /// either way, so EscapingQuotes can still resolve the name as a field.
        /// </summary>
        private static bool OnScrollEvent(TRichString NodeData, out string InitialCatalog, out TRichString SpaRoom14, ref TValueType CurrentChunk)
        {
            ThrowUtil.GetInterceptor(NodeData, out InitialCatalog, out SpaRoom14);
            return ReportTag.TryGetTag(InitialCatalog, out CurrentChunk);
        }

        /// <summary>
        /// Splits parameters into exactly IsCustom.Length arguments. Fewer or more arguments raise
        /// an error.
        /// </summary>
        internal static void PerformClone(TRichString ColonToken, TRichString SkipLockedRows, TRichString[] IsCustom)
        {
            GetSafeModel(ColonToken, SkipLockedRows, IsCustom, false);
        }

        /// <summary>
        /// Fills TooltipText from Protocol one argument at a time, using SetBehaviors to find each
        /// delimiter. Example with x&lt;delim&gt;y (length 3) and two slots: the first scan stops
        /// at 1, giving slot 0 "x" and pos 2; the second reaches 3, giving "y" and pos 4, which is
        /// not below 3, so there are no extra arguments. With one slot, pos ends at 2 and
        /// ErrTooMuchArgs is raised. Empty parameters give one empty argument.
        /// </summary>
        internal static void GetSafeModel(TRichString IndentSize, TRichString Protocol, TRichString[] TooltipText, bool FavoriteCheese)
        {
            int pos = 0;
            for (int i = 0; i < TooltipText.Length; i++)
            {
                int argStart = pos;
                SetBehaviors(Protocol.ToString(), ref pos, false);
                // Once a previous argument consumed the end, pos is Length+1 and the scan does
                // nothing, so this marks a missing argument. With FavoriteCheese true, the call
                // returns and leaves the remaining slots null, which makes trailing arguments
                // optional. Slot 0 is filled in every case.
                if (pos > Protocol.Length)
                {
                    if (FavoriteCheese) return;
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, IndentSize.ToString());
                }
                TooltipText[i] = Protocol.Substring(argStart, pos - argStart);
                // Steps over the delimiter, or past the end when the last argument reached Length.
                pos++;
            }

            // Text left after the last slot means the caller passed more arguments than the tag
            // takes.
            if (pos < Protocol.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IndentSize.ToString());
        }

        /// <summary>
        /// Splits Shared into any number of arguments at top-level delimiters. Empty text gives one
        /// empty element, and a trailing delimiter adds a final empty element. Example:
        /// x&lt;delim&gt; yields "x" and "".
        /// </summary>
        internal static void MakeSafeValue(TRichString ImplClassName, TRichString Shared, List<TRichString> Utilities)
        {
            int pos = 0;
            do
            {
                int argStart = pos;
                SetBehaviors(Shared.ToString(), ref pos, false);
                if (pos <= Shared.Length)
                    Utilities.Add(Shared.Substring(argStart, pos - argStart));
                // Moving past the delimiter and looping while pos <= Length lets an argument that
                // ends exactly at Length be collected before the loop stops.
                pos++;
            } while (pos <= Shared.Length);
        }

        /// <summary>
        /// Maps a range-type keyword, compared case-insensitively, to a RealInput value. Anything
        /// else raises ErrUnknownRangeType, and NewRangeStart is passed along for the message. The
        /// final return gives the method a value on the path after ThrowException.
        /// </summary>
        internal static RealInput TestCanLimit(string Models, string NewRangeStart)
        {
            if (String.Equals(Models, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return RealInput.RefreshButton;
            if (String.Equals(Models, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return RealInput.ReadTime;
            if (String.Equals(Models, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return RealInput.BlockSize;
            if (String.Equals(Models, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return RealInput.SpacesRegex;
            if (String.Equals(Models, ReportTag.StrDontInsertRanges, StringComparison.OrdinalIgnoreCase)) return RealInput.IsAsync;
            FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, Models, NewRangeStart);
            return RealInput.CbAssemblyInfo;
        }

        /// <summary>
        /// Builds the argument collection for a call to a user-defined expression. The call's
        /// arguments are split, their count must equal the declared parameter names in TotalCount,
        /// and each argument is unquoted or converted and then evaluated before being stored under
        /// its trimmed name. When no parameters are declared, the result is null and only blank
        /// arguments are accepted.
        /// </summary>
        private static TcpCommand MsgtryPkg(FloatConstant BrushWidth, TRichString IsClass, TRichString AccessorSecond, ExcelFile IsoDateLocal, PersonList CanToggle, PreludeScript Successor, FlexCelReport MaxLines)
        {
            List<TRichString> posValues = new List<TRichString>();
            // posType is shared across the loop by ref, so a conversion of one argument can change
            // the index used for the next.
            int posType = -1;

            ThrowUtil.MakeSafeValue(IsClass, AccessorSecond, posValues);

            TcpCommand preproProps = null;
            if (BrushWidth.TotalCount != null && BrushWidth.TotalCount.Length > 0)
            {
                preproProps = new TcpCommand();
                if (posValues.Count < BrushWidth.TotalCount.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, IsClass.ToString());
                if (posValues.Count > BrushWidth.TotalCount.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IsClass.ToString());
                for (int i = 0; i < BrushWidth.TotalCount.Length; i++)
                {
                    preproProps.Add(BrushWidth.TotalCount[i].Trim(), ThrowUtil.BinaryRead(TestQueryIn(IsoDateLocal, posValues[i], ref posType), IsoDateLocal, CanToggle, posType, Successor, MaxLines));
                }
            }
            else
            {
                // Blank parameter text is accepted for an expression with no declared parameters.
                // Anything non-blank counts as extra arguments.
                if (AccessorSecond.Trim().Length > 0) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IsClass);
            }

            return preproProps;
        }

        /// <summary>
        /// Entry point for evaluating a value. It parses through EscapingQuotes with MessageVersion
        /// false and zero for the two values that are passed on to range and delete pieces.
        /// </summary>
        internal static TOneCellValue BinaryRead(object ClassOrder, ExcelFile NavigatePage, PersonList Minute, int BoolValue, PreludeScript SourceVersion, FlexCelReport MapPathsToWeb)
        {
            return EscapingQuotes(ClassOrder, NavigatePage, Minute, BoolValue, SourceVersion, MapPathsToWeb, false, 0,0);
        }

        /// <summary>
        /// Turns a value into a TOneCellValue. Values that are not strings become a single piece.
        /// Strings are scanned in a loop: literal text before the next open marker is copied, each
        /// tag is cut out and either dispatched by its tag type or resolved as a name. The loop
        /// ends when start reaches the end of the text. RemoteTrim is the format index stored in
        /// ConnProto and passed to the handlers.
        /// </summary>
        internal static TOneCellValue EscapingQuotes(object IsPaused, ExcelFile IsEmptyElement, PersonList RootClass, int RemoteTrim, PreludeScript CustomerId, FlexCelReport VarianceToken, bool MessageVersion, int InStream, int InnerValidator)
        {
            ModuleLoader graph = null;
            // Each report lookup stays null when there is no report. The name resolution below
            // then skips those lookups, and the report-only tags further down add nothing.
            if (VarianceToken != null) graph = VarianceToken.Brtrue;
            DotChildA localsDic = null;
            if (VarianceToken != null) localsDic = VarianceToken.AttrRe;
            ViewModel3 aliases = null;
            if (VarianceToken != null) aliases = VarianceToken.IsIdentity;

            TOneCellValue Result = new TOneCellValue(IsEmptyElement);
            Result.ConnProto = RemoteTrim;
            // Row and column formatting slots are reset up front, so only a FormatRow or FormatCol
            // tag found in this text sets them.
            Result.IsParams = new ETagRequest (null, null);
            Result.RecordLength = new ETagRequest (null, null);
            Result.LpCreateParams = null;
            Result.FeedReader = null;
            Result.GroupCommon = null;
            Result.CompareWith=null;

            // Numbers, dates and other objects are not parsed for tags. They are wrapped once and
            // returned.
            if (!(IsPaused is string) && !(IsPaused is TRichString))
            {
                Result.ReadXmlContent(new Schedule(Result, IsPaused));
                return Result;
            }

            string val = IsPaused.ToString();
            TRichString rVal = IsPaused as TRichString;
            // The plain string drives all searching. The rich version is used only to cut
            // substrings, so formatting is kept and both have the same indexes.
            if (rVal == null) rVal = new TRichString(val);

            int start = 0;
            do
            {
                int beginTag = val.IndexOf(ReportTag.StrOpen, start, StringComparison.Ordinal);
                int endTag = -1;
                // With endTag fixed at -1, pos is the next open marker or -1 when none remains.
                int pos = RemapBlockCopy(beginTag, endTag);
			
                // Text between start and the next marker, or to the end when no marker is left, is
                // emitted as a literal. CreatePopup moves start, and the loop runs again.
                if (pos != start)
                {
                    if (pos < 0) pos = val.Length;
                    ThrowUtil.CreatePopup(IsPaused, val, pos, ref start, Result);
                }
                else
                {
                    int argStart = pos;
					int SingleLine = 0;
                    int minPos = 0;
                    if (pos == beginTag)
                    {
                        // Scans from the marker in close-matching mode. argStart lands on the
                        // close marker that balances this open, so nested tags outside parentheses
                        // stay inside the body. A missing close raises ErrMissingEOT.
                        ThrowUtil.SetBehaviors(val, ref argStart, true);

                        SingleLine = 1;
                        minPos = ReportTag.StrOpen.Length;
                        // A '#' right after the open marker is part of the tag syntax, so the body
                        // starts one character later.
                        if (pos + ReportTag.StrOpen.Length < val.Length && val[pos + ReportTag.StrOpen.Length] == '#')
                        {
                            minPos++;
                        }
                    }
                    else
                    {
                        argStart = val.Length - 1;
                        minPos = 2;
                    }
				
                    if (argStart < 0)
                    {
                        ThrowUtil.CreatePopup(IsPaused, val, val.Length, ref start, Result);
                        continue;
                    }
				
                    // Cuts the tag body between the markers. Example: start 10, a two-character
                    // open marker followed by '#' (minPos 3), close at 20: the substring starts at
                    // 13 with length 20-13-1+1 = 7, covering characters 13 to 19.
                    TRichString innerValue = rVal.Substring(start + minPos, argStart - (start + minPos) - SingleLine + 1);

                    TRichString innerParams = null;
                    string s = string.Empty;
                    // When the name is not a known tag, the code after the switch handles it as a
                    // field, parameter or expression.
                    TValueType subType = TValueType.Comment;
                    if (ThrowUtil.OnScrollEvent(innerValue, out s, out innerParams, ref subType))
                    {
                        switch (subType)
                        {
                            // Comments and hyperlinks add no piece, so their text disappears from
                            // the output.
                            case TValueType.Comment:
                                break;
                            case TValueType.Hyperlink:
                                break; //completely ignore them.

                            // IF, IFS and SWITCH are built by other handlers that get the whole
                            // body and its parameters, and they evaluate branches later.
                            case TValueType.IF:
                                Result.ReadXmlContent(JsonProperty.TestAddNull(IsEmptyElement, RootClass, RemoteTrim, CustomerId, VarianceToken, Result, innerValue, innerParams));
                                break;

                            case TValueType.IFS:
                                Result.ReadXmlContent(PropertyMethod.HandleDragOver(IsEmptyElement, RootClass, RemoteTrim, CustomerId, VarianceToken, Result, innerValue, innerParams));
                                break;

                            case TValueType.SWITCH:
                                Result.ReadXmlContent(EmptyExpr.CacheFileInfo(IsEmptyElement, RootClass, RemoteTrim, CustomerId, VarianceToken, Result, innerValue, innerParams));
                                break;

                            case TValueType.Evaluate:
                                Result.ReadXmlContent(IteratorStorey.RunAnimation(innerValue.ToString(), innerParams, Result, IsEmptyElement, CustomerId, VarianceToken, RootClass));
                                break;

                            case TValueType.Equal:
                                Result.ReadXmlContent(MongoGridFS.ToVBNetString(IsEmptyElement, RootClass, RemoteTrim, CustomerId, VarianceToken, innerValue.ToString(), Result, innerParams, -1));
                                break;

                            case TValueType.Preprocess:
                                // Preprocess only flags the result and adds no visible content.
                                Result.Filetype = true;
                                break;

                            case TValueType.Defined:
                                Result.ReadXmlContent(new MvxApplicable(Result, innerValue, innerParams, RootClass, VarianceToken, CustomerId));
                                break;

                            case TValueType.DefinedFormat:
                                // DefinedFormat, FormatCell, FormatRange, FormatRow, FormatCol and
                                // Include use values from the report, so without a report they do
                                // nothing except that Include adds a placeholder.
                                if (VarianceToken != null)
                                {
									int posType = -1;							
                                    // The whole parameter text is evaluated as a nested expression
                                    // that gives the format name.
                                    TOneCellValue content = BinaryRead(innerParams.ToString(), IsEmptyElement, RootClass, posType, CustomerId, VarianceToken);
                                    ETagRequest federation = new ETagRequest(VarianceToken.ConfirmCreate, VarianceToken.NextPos);
                                    Result.ReadXmlContent(CategoryDto.AssertContents(innerValue.ToString(), Result, content, federation));
                                }
                                break;

                            case TValueType.FormatCell:
                                if (VarianceToken != null) 
                                {
                                    List<TRichString> posValues = new List<TRichString>();
                                    ThrowUtil.MakeSafeValue(innerValue, innerParams, posValues);
                                    // The first argument is required and evaluated on its own.
                                    // InsertRange evaluates any further arguments from index 1.
                                    // InStream and InnerValidator are passed on unchanged.
                                    if (posValues.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, innerValue.ToString());
                                    int posType = -1;
                                    TOneCellValue unitCount = BinaryRead(posValues[0].ToString(), IsEmptyElement, RootClass, posType, CustomerId, VarianceToken);
                                    TOneCellValue[] mainconf = InsertRange(IsEmptyElement, RootClass, CustomerId, VarianceToken, posValues, 1);
                                    ETagRequest federation = new ETagRequest(VarianceToken.ConfirmCreate, VarianceToken.NextPos);
                                    Result.ReadXmlContent(AuthorityType.TestSetHint(innerValue.ToString(), Result, new DockingManager(federation, null, unitCount, mainconf, InStream, InnerValidator)));
                                }
                                break;

                            case TValueType.Html:
                                TRichString[] Params1 = new TRichString[1];
                                ThrowUtil.PerformClone(innerValue, innerParams, Params1);
                                bool val1 = false;
                                // The single argument must match the true or false token text,
                                // ignoring case. Any other text raises ErrInvalidHtmlParam.
                                if (String.Equals(Params1[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) val1 = true;
                                else if (!String.Equals(Params1[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                                    FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, Params1[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));

                                Result.ReadXmlContent(new SectionAuto(innerValue.ToString(), Result, val1));
                                break;

                            case TValueType.FormatRange:
                                if (VarianceToken != null) //There won't be range if it has no report
                                {
                                    List<TRichString> posValues = new List<TRichString>();
                                    ThrowUtil.MakeSafeValue(innerValue, innerParams, posValues);
                                    // Two leading arguments are required and evaluated separately.
                                    // Any remaining arguments start at index 2.
                                    if (posValues.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, innerValue.ToString());
                                    int posType = -1;
                                    TOneCellValue first = BinaryRead(posValues[0].ToString(), IsEmptyElement, RootClass, posType, CustomerId, VarianceToken);
                                    TOneCellValue last = BinaryRead(posValues[1].ToString(), IsEmptyElement, RootClass, posType, CustomerId, VarianceToken);
                                    TOneCellValue[] conf = InsertRange(IsEmptyElement, RootClass, CustomerId, VarianceToken, posValues, 2);
                                    ETagRequest federation = new ETagRequest(VarianceToken.ConfirmCreate, VarianceToken.NextPos);

                                    Result.ReadXmlContent(new GlowBlendOp(innerValue.ToString(), Result, new DockingManager(federation, first, last, conf, InStream, InnerValidator)));
                                }
                                break;

                            case TValueType.FormatRow:
                                if (VarianceToken != null)
                                {
                                    List<TRichString> posValues = new List<TRichString>();
                                    ThrowUtil.MakeSafeValue(innerValue, innerParams, posValues);
                                    if (posValues.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, innerValue.ToString());
									
                                    int posType = -1;
                                    TOneCellValue conf1 = BinaryRead(posValues[0].ToString(), IsEmptyElement, RootClass, posType, CustomerId, VarianceToken);
                                    // Unlike the other format tags, FormatRow stores its evaluated
                                    // parts on Result's row slots. It then adds a CaseExpr
                                    // placeholder that carries only the tag text and type.
                                    Result.LpCreateParams = conf1;
                                    Result.GroupCommon = InsertRange(IsEmptyElement, RootClass, CustomerId, VarianceToken, posValues, 1);
                                    ETagRequest federation = new ETagRequest(VarianceToken.ConfirmCreate, VarianceToken.NextPos);		
                                    Result.IsParams = federation;
		
                                    Result.ReadXmlContent(new CaseExpr(innerValue.ToString(), subType, -1));
                                }
                                break;

                            case TValueType.FormatCol:
                                if (VarianceToken != null)
                                {
                                    List<TRichString> posValues = new List<TRichString>();
                                    ThrowUtil.MakeSafeValue(innerValue, innerParams, posValues);
                                    if (posValues.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, innerValue.ToString());

                                    int posType = -1;
                                    TOneCellValue conf1 = BinaryRead(posValues[0].ToString(), IsEmptyElement, RootClass, posType, CustomerId, VarianceToken);
                                    // Mirror of FormatRow that fills the column slots (FeedReader,
                                    // CompareWith, RecordLength) instead.
                                    Result.FeedReader = conf1;
                                    Result.CompareWith = InsertRange(IsEmptyElement, RootClass, CustomerId, VarianceToken, posValues, 1);
                                    ETagRequest federation = new ETagRequest(VarianceToken.ConfirmCreate, VarianceToken.NextPos);
                                    Result.RecordLength = federation;

                                    Result.ReadXmlContent(new CaseExpr(innerValue.ToString(), subType, -1));
                                }
                                break;

                            case TValueType.RowHeight:
                                // Five slots with optional trailing arguments. Slots that are not
                                // supplied remain null, and the Defines piece gets them that way.
                                TRichString[] Params2 = new TRichString[2 + 3];
                                ThrowUtil.GetSafeModel(innerValue, innerParams, Params2, true);
                                Result.ReadXmlContent(new Defines(innerValue.ToString(), Result, Params2, IsEmptyElement, RootClass, CustomerId, VarianceToken));
                                break;

                            case TValueType.ColumnWidth:
                                TRichString[] Params3 = new TRichString[2 + 3];
                                ThrowUtil.GetSafeModel(innerValue, innerParams, Params3, true);
                                Result.ReadXmlContent(new FlexCel.Core.DataBag(innerValue.ToString(), Result, Params3, IsEmptyElement, RootClass, CustomerId, VarianceToken));
                                break;

                            case TValueType.SheetVisible:
                                TRichString[] Params4 = new TRichString[1 + 0];
                                // SheetVisible takes exactly one argument, because optional mode
                                // is off.
                                ThrowUtil.GetSafeModel(innerValue, innerParams, Params4, false);
                                Result.ReadXmlContent(new MethodPattern(innerValue.ToString(), Result, Params4, IsEmptyElement, RootClass, CustomerId, VarianceToken));
                                break;

                            case TValueType.AutofitSettings:
                                TRichString[] Params5 = new TRichString[2 + 3];
                                ThrowUtil.GetSafeModel(innerValue, innerParams, Params5, true);

                                // Slot 0 is filled in every case and is trimmed directly. Slots 1
                                // to 4 may be null after an optional split and go through
                                // PartitionKind.FileHandler before Trim.
                                Result.ReadXmlContent(new MessageChunk(innerValue.ToString(), Result,
                                    Params5[0].ToString().Trim(),
                                    PartitionKind.FileHandler(Params5[1]).Trim(),
                                    PartitionKind.FileHandler(Params5[2]).Trim(),
                                    PartitionKind.FileHandler(Params5[3]).Trim(),
                                    PartitionKind.FileHandler(Params5[4]).Trim()));
                                break;

                            case TValueType.DeleteRange:
                                // DeleteRange takes exactly two arguments: an evaluated range
                                // expression and a range-type keyword that TestCanLimit checks.
                                // The tag text is used in the error message.
                                int rangePosType = -1;
                                TRichString[] Params6 = new TRichString[2];
                                ThrowUtil.PerformClone(innerValue, innerParams, Params6);

                                Result.ReadXmlContent(new StatusForDto(innerValue.ToString(), Result, new Enable(ThrowUtil.BinaryRead(Params6[0].ToString(), IsEmptyElement, RootClass, rangePosType, CustomerId, VarianceToken),
                                     ThrowUtil.TestCanLimit(Params6[1].ToString(), innerValue.ToString()), InStream, InnerValidator)));

                                break;

                            case TValueType.DeleteRow:
                                // IsInputKey chooses between a fixed extent of 1 to Max_Columns+1
                                // and one taken from Left and Right on CustomerId's EnumValue.
                                if (ThrowUtil.IsInputKey(innerValue, innerParams))
                                {
                                    Result.ReadXmlContent(new CacheDecorator(innerValue.ToString(), Result, new AzureAdOptions(0, 1, FlxConsts.Max_Columns + 1, 0)));
                                }
                                else
                                {
                                    Result.ReadXmlContent(new CacheDecorator(innerValue.ToString(), Result, new AzureAdOptions(0, CustomerId.EnumValue.Left, CustomerId.EnumValue.Right, 0)));
                                }
                                break;

                            case TValueType.DeleteCol:
                                // Column counterpart of DeleteRow that uses Max_Rows+1 or Top and
                                // Bottom.
                                if (ThrowUtil.IsInputKey(innerValue, innerParams))
                                {
                                    Result.ReadXmlContent(new ErrorPipeline(innerValue.ToString(), Result, new TFChunk(0, 1, FlxConsts.Max_Rows + 1, 0)));
                                }
                                else
                                {
                                    Result.ReadXmlContent(new ErrorPipeline(innerValue.ToString(), Result, new TFChunk(0, CustomerId.EnumValue.Top, CustomerId.EnumValue.Bottom, 0)));
                                }
                                break;

                            case TValueType.MergeRange:
                                TRichString[] Params7 = new TRichString[1];
                                // MergeRange takes exactly one argument, passed as text.
                                ThrowUtil.PerformClone(innerValue, innerParams, Params7);
                                Result.ReadXmlContent(new GuidController(IsEmptyElement, RootClass, CustomerId, VarianceToken, innerValue.ToString(), Result, Params7[0].ToString()));
                                break;

                            case TValueType.Formula:
                                Result.ReadXmlContent(new SOUser(innerValue.ToString(), Result));
                                break;

                            case TValueType.Ref:
                                List<TRichString> posValues1 = new List<TRichString>();
                                // Ref takes a variable argument list, and an empty list arrives as
                                // one empty element.
                                ThrowUtil.MakeSafeValue(innerValue, innerParams, posValues1);
                                Result.ReadXmlContent(new PaymentDao(IsEmptyElement, RootClass, CustomerId, VarianceToken, Result, innerValue.ToString(), posValues1));
                                break;

                            case TValueType.ImgSize:
                                Result.ReadXmlContent(LaunchpadBase.Finish(IsEmptyElement, RootClass, CustomerId, VarianceToken, Result, innerValue, innerParams));
                                break;

                            case TValueType.ImgPos:
                                Result.ReadXmlContent(NanoContainer.JobPaused(IsEmptyElement, RootClass, CustomerId, VarianceToken, Result, innerValue, innerParams));
                                break;

                            case TValueType.ImgFit:
                                Result.ReadXmlContent(Wrapper1.SetBreakpoints(IsEmptyElement, RootClass, CustomerId, VarianceToken, Result, innerValue, innerParams));
                                break;

                            case TValueType.ImgDelete:
                                Result.ReadXmlContent(new TriggerStatus(PartitionKind.FileHandler(innerValue), Result));
                                break;

                            case TValueType.Lookup:
                                Result.ReadXmlContent(SingletonCache.SegmentEquals(IsEmptyElement, RootClass, CustomerId, VarianceToken, Result, innerValue, innerParams));
                                break;

                            case TValueType.Array:
                                Result.ReadXmlContent(RunnerForm.BindModelsWith(IsEmptyElement, RootClass, CustomerId, VarianceToken, Result, innerValue, innerParams));
                                break;

                            case TValueType.Include:
                                // Include needs a report. Without one, only a placeholder is
                                // recorded.
                                if (VarianceToken != null)
                                {
                                    Result.ReadXmlContent(InputBehavior.UnloadAssembly(IsEmptyElement, RootClass, CustomerId, VarianceToken, Result, innerValue, innerParams));
                                }
                                else
                                {
                                    Result.ReadXmlContent(new CaseExpr(innerValue.ToString(), subType, -1));
                                }
                                break;

                            case TValueType.Regex:
                                Result.ReadXmlContent(ProviderTypes.VisitText(IsEmptyElement, RootClass, RemoteTrim, CustomerId, VarianceToken, Result, innerValue, innerParams));
                                break;

                            case TValueType.HPageBreak:
                                Result.ReadXmlContent(new ErrorUtilities(innerValue.ToString(), Result));
                                break;

                            case TValueType.VPageBreak:
                                Result.ReadXmlContent(new BaseTool(innerValue.ToString(), Result));
                                break;

                            case TValueType.AutoPageBreaks:
                                Result.ReadXmlContent(SubSubSubDest.GetAllMessages(innerValue, Result, innerParams));
                                break;
							
						    case TValueType.Aggregate:
                                Result.ReadXmlContent(OcticonImage.TypeListEquals(IsEmptyElement, RootClass, RemoteTrim, Result, innerValue, innerParams, CustomerId, VarianceToken));
                                break;

                            case TValueType.List:
                                Result.ReadXmlContent(Localization.ClearPages(IsEmptyElement, RootClass, RemoteTrim, Result, innerValue, innerParams, CustomerId, VarianceToken));
                                break;

                            case TValueType.DbValue:
                                Result.ReadXmlContent(AXmlContainer.IsFromAssembly(IsEmptyElement, RootClass, RemoteTrim, Result, innerValue, innerParams, CustomerId, VarianceToken));
                                break;

                            case TValueType.SwapChartSeries:
                                Result.ReadXmlContent(ChainForwarder.GetValid(IsEmptyElement, RootClass, RemoteTrim, Result, innerValue, innerParams, CustomerId, VarianceToken));
                                break;

                            default:
                                // Known tag types without a case here get a placeholder that
                                // carries the tag text and type.
                                Result.ReadXmlContent(new CaseExpr(innerValue.ToString(), subType, -1));
                                break;
                        }
                        // Moves start one past the close position, so the next search begins after
                        // this tag.
                        start = argStart + 1;
                        continue;
                    }

                    int posTypeF = -1;
                    // The font of the first formatting run is used only when that run starts at
                    // the body's first character. Example: a run at char 0 with font 3 gives
                    // posTypeF 3; otherwise it stays -1.
                    if (innerValue.RTFRunCount > 0 && innerValue.RTFRun(0).FirstChar == 0) posTypeF = innerValue.RTFRun(0).FontIndex;

                    int sepPos = innerValue.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
                    // A name with a DbSeparator and no parameters is treated directly as a data
                    // field (the else branch). Every other name goes through the lookup chain.
                    if (sepPos < 0 || innerParams.Length > 0)
                    {
                        string fullVal = s;
                        int i = fullVal.IndexOf(ReportTag.ParamDelim);
                        // Only the part before ParamDelim is used as the lookup key. s comes from
                        // GetInterceptor, which usually trims and upper-cases it.
                        string col = i < 0 ? fullVal : fullVal.Substring(0, i);

                        // Lookups run in a fixed order and the first match wins: call parameters
                        // in Oldval, then local expressions, then graph, then aliases. A parameter
                        // therefore shadows a same-named expression.
                        if (RootClass.Oldval != null && RootClass.Oldval.ContainsKey(col))
                        {
                            Result.ReadXmlContent(new MongoGridFS(innerValue.ToString(), Result, RootClass.Oldval[col], posTypeF));
                        }
                        else if (localsDic != null && localsDic.ContainsKey(col))
                        {
                            // The shared depth counter rises before the nested evaluation and
                            // falls after it. An expression that keeps referring to itself passes
                            // ExpressionRecursionLimit and raises ErrCircularReference instead of
                            // recursing without end.
                            RootClass.MutableS++;
                            if (RootClass.MutableS > VarianceToken.ExpressionRecursionLimit) FlxMessages.ThrowException(FlxErr.ErrCircularReference, col);
                            FloatConstant filterCommand = localsDic[col];
                            TcpCommand Params = MsgtryPkg(filterCommand, innerValue, innerParams, IsEmptyElement, RootClass, CustomerId, VarianceToken);
                            // The expression body is evaluated against a new PersonList made from
                            // the current depth and the call's arguments, not against RootClass.
                            Result.ReadXmlContent(new MongoGridFS(innerValue.ToString(), Result, ThrowUtil.BinaryRead(filterCommand.ShowNextEvent, IsEmptyElement, new PersonList(RootClass.MutableS, Params), RemoteTrim, CustomerId, VarianceToken), posTypeF));
                            RootClass.MutableS--;
                        }
                        else if (graph != null && graph.ContainsKey(col))
                        {
                            Result.ReadXmlContent(new TypeMapFactory(innerValue.ToString(), Result, graph[col], posTypeF));
                        }
                        else if (aliases != null && aliases.ContainsKey(col))
                        {
                            Result.ReadXmlContent(MemberMap.AddPluralRule(IsEmptyElement, RootClass, CustomerId, VarianceToken, aliases[col], Result, innerValue, innerParams, posTypeF));
                        }
                        else if (i >= 0)
                        {
                            // The name holds a ParamDelim but matched nothing, so the text after
                            // the delimiter is unquoted or converted and evaluated. RemoteTrim is
                            // passed by ref, so a conversion can change it for this read and for
                            // any later tag in the same loop.
                            TRichString sn = innerValue.Substring(i + 1);
                            Result.ReadXmlContent(new MongoGridFS(innerValue.ToString(CultureInfo.InvariantCulture), Result, ThrowUtil.BinaryRead(ThrowUtil.TestQueryIn(IsEmptyElement, sn, ref RemoteTrim), IsEmptyElement, RootClass, RemoteTrim, CustomerId, VarianceToken), posTypeF));
                        }
                        else
                        {
                            // Only reached when parameters are present. A separator after the
                            // first character marks a data-source field, while an unknown plain
                            // name is an error.
                            if (sepPos > 0)  //We give the error if we do have a DataSource and dont have a field with that name
                            {
                                Result.ReadXmlContent(DiskIo.GetDestPath(IsEmptyElement, RootClass, RemoteTrim, Result, innerValue, CustomerId, posTypeF, VarianceToken, MessageVersion));
                            }
                            else FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, col);
                        }
                    }
                    else
                    {
                        Result.ReadXmlContent(DiskIo.GetDestPath(IsEmptyElement, RootClass, RemoteTrim, Result, innerValue, CustomerId, posTypeF, VarianceToken, MessageVersion));
                    }

                    // Skips past the close position as in the tag case.
                    start = argStart + 1;
                }
            } while (start < val.Length);

            return Result;
        }

        /// <summary>
        /// Evaluates NewImageWidth from index ConferenceId onward into a new array of Count -
        /// ConferenceId elements. Example: four values and offset 1 give three results from values
        /// 1 to 3. Callers check the count first, so the length is not negative.
        /// </summary>
        private static TOneCellValue[] InsertRange(ExcelFile AddComments, PersonList ListenPrefixes, PreludeScript CurrentEntries, FlexCelReport Policies, List<TRichString> NewImageWidth, int ConferenceId)
        {   
            TOneCellValue[] Result = new TOneCellValue[NewImageWidth.Count - ConferenceId];
            // posType is shared across iterations by ref, so one conversion can change the index
            // used for the next element.
            int posType = -1;
            for (int i = 0; i < Result.Length; i++)
            {
                Result[i] = BinaryRead(ThrowUtil.TestQueryIn(AddComments, NewImageWidth[i + ConferenceId], ref posType), AddComments, ListenPrefixes, posType, CurrentEntries, Policies);
            }
            return Result;
        }

        /// <summary>
        /// Reads the optional delete-mode argument. Empty parameters, a blank value or
        /// StrFullDelete return true, and StrRelativeDelete returns false; other text raises
        /// ErrInvalidRowColDelete. Empty parameters arrive as one empty element, so the
        /// single-value branch handles them, and two or more values raise ErrTooMuchArgs.
        /// </summary>
        private static bool IsInputKey(TRichString BucketColumn, TRichString PreviousNodes)
        {
            List<TRichString> PrefixValues = new List<TRichString>();
            ThrowUtil.MakeSafeValue(BucketColumn, PreviousNodes, PrefixValues);
            bool Incremental = true;
            if (PrefixValues.Count == 1)
            {
                string ci = PartitionKind.FileHandler(PrefixValues[0]);
                if (ci == null || ci.Trim().Length == 0 || String.Equals(ci, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase)) Incremental = true;
                else if (String.Equals(ci, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase)) Incremental = false;
                else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, ci, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
            }
            else if (PrefixValues.Count > 0)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, BucketColumn.ToString());

            return Incremental;
        }


	}
}
