/*
 * Parses template cell text into a TOneCellValue. MakeReference walks the text: it copies plain
 * stretches as literal pieces through GoToFile1, and turns each tag into a node that it appends
 * through AtHourOfDay. ProcessLine is the shared scanner that respects quotes, parentheses and
 * nested tags; GetChunkName, RequestNull and CreateDefault use it to cut argument lists at
 * top-level delimiters. Names that are not built-in tags are resolved against report lookup
 * tables, and user-defined entries get their arguments bound by EmptyLine. Test3655Case4 re-enters
 * the parser for argument text, so arguments can contain tags themselves.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal static class DbiModuleInfo
    {
        #region Shorthands
        /// <summary>
        /// Returns the smaller of two positions, ignoring negative ones, which mean not found, and
        /// returns -1 only when both are negative. For example, (7, 3) gives 3, (7, -1) gives 7 and
        /// (-1, -1) gives -1.
        /// </summary>
        internal static int Shorthands(int Representation, int ShowMinButton)
        {
            if (Representation >= 0)
            {
                if (ShowMinButton >=0) return Math.Min(Representation, ShowMinButton);
                return Representation;
            }
            if (ShowMinButton >= 0) return ShowMinButton;
            return -1;
        }
        #endregion

        #region GoToFile1
        /// <summary>
        /// Appends the text from IsOnProvider up to, but not including, InsertMode to RequireSsl as
        /// one Shopper piece. It then moves IsOnProvider to InsertMode so the caller's scan
        /// continues after that text. With IsOnProvider 0 and InsertMode 4, the piece is characters
        /// 0 to 3.
        /// </summary>
        private static void GoToFile1(object OriginalString, string LineStrings, int InsertMode, ref int IsOnProvider, TOneCellValue RequireSsl)
        {
            object SusbtitutedString = LineStrings.Substring(IsOnProvider, InsertMode - IsOnProvider);
            TRichString OriginalRString = OriginalString as TRichString;
            // When the source is rich text, the piece is rebuilt from the original TRichString and
            // the start offset instead of staying a plain string, so it is tied to the matching
            // part of the formatted original.
            if (OriginalRString != null)
                SusbtitutedString = new TRichString((string)SusbtitutedString, OriginalRString, IsOnProvider);

            RequireSsl.AtHourOfDay(new Shopper(RequireSsl, SusbtitutedString));

            IsOnProvider = InsertMode;
        }
        #endregion

        #region ProcessLine
        /// <summary>
        /// Advances TryEnd to the end of one argument or tag. With KeyVals false, it stops on the
        /// first ParamDelim outside quotes, parentheses and tags, or at the text length if there is
        /// none. With KeyVals true, it stops on the first character of the close marker that
        /// balances the open marker at the start. Unbalanced quotes, parentheses or tags are
        /// reported as errors after the scan.
        /// </summary>
        internal static void ProcessLine(string SpriteImage, ref int TryEnd, bool KeyVals)
        {                   
            // NumOpened counts nested open tag markers and NumOpenedParams the parenthesis depth;
            // both must be zero for a delimiter to end the scan.
            int NumOpened = 0;
            int NumOpenedParams = 0;
            bool InString = false;

            while (TryEnd < SpriteImage.Length)
            {
                if (SpriteImage[TryEnd] == ReportTag.StrQuote)
                {
                    // Inside a string, a quote followed by another quote is an escaped quote: both
                    // characters are skipped and the string stays open.
                    if (!InString) InString = true;
                    else if (TryEnd + 1 < SpriteImage.Length && SpriteImage[TryEnd + 1] == ReportTag.StrQuote)
                    {
                        TryEnd++; //scape quote "".
                    }
                    else InString = false;
                }
                else if (!InString)
                {
                    // Inside parentheses no tag marker or delimiter counts, so a call with several
                    // parameters stays one argument.
                    if (SpriteImage[TryEnd] == ReportTag.StrOpenParen) NumOpenedParams++;
                    else if (SpriteImage[TryEnd] == ReportTag.StrCloseParen)
                    {
                        NumOpenedParams--;
                        // A close parenthesis with none open is reported at its position.
                        if (NumOpenedParams < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, SpriteImage[TryEnd], TryEnd, SpriteImage);
                    }
                    else if (NumOpenedParams == 0)
                    {
                        // Only the position where a marker starts is matched here; the remaining
                        // characters of the marker are then scanned one at a time like plain text.
                        if (SpriteImage.IndexOf(ReportTag.StrOpen, TryEnd, StringComparison.Ordinal) == TryEnd)
                        {
                            NumOpened++;
                        }
                        else if (SpriteImage.IndexOf(ReportTag.StrClose, TryEnd, StringComparison.Ordinal) == TryEnd && NumOpened > 0)
                        {
                            // A close marker only counts while a tag is open; with none open it is
                            // ordinary text and can still be tested as a delimiter below.
                            NumOpened--;
                            // The break comes before the increment at the end of the loop, so in
                            // KeyVals mode TryEnd stays on the first character of the balancing
                            // close marker, not past it.
                            if (NumOpened == 0) { if (KeyVals) break; }
                            if (NumOpened < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, TryEnd, SpriteImage);
                        }
                        else if (NumOpened == 0 && SpriteImage[TryEnd] == ReportTag.ParamDelim) break;
                    }
                }
                TryEnd++;

            }
            // Reaching the end of the text is normal for the last argument; only an open quote,
            // parenthesis or tag at that point is an error.
            if (InString) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, SpriteImage);
            if (NumOpenedParams > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, SpriteImage);
            if (NumOpened > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, SpriteImage);
        }
        #endregion

        #region TestOneE
        /// <summary>
        /// Strips one pair of surrounding quotes, so a bare pair of quotes gives the empty text. A
        /// null input returns null.
        /// </summary>
        internal static TRichString TestOneE(TRichString IsEndTag)
        {
            if (IsEndTag == null) return IsEndTag;
            // Both ends must be separate characters, so a lone quote of length 1 is returned
            // unchanged.
            if (IsEndTag.Length >= 2 && IsEndTag[0] == ReportTag.StrQuote && IsEndTag[IsEndTag.Length - 1] == ReportTag.StrQuote)
            {
                return IsEndTag.Substring(1, IsEndTag.Length - 2);
            }
            return IsEndTag;
        }
        #endregion

        #region FromNewFormat
        /// <summary>
        /// Turns an argument into a value. Text wrapped in quotes is taken literally without its
        /// quotes and skips conversion. Anything else goes through ExcelFile.ConvertString, which
        /// receives MaxHistory by reference, so the caller sees any value it sets.
        /// </summary>
        internal static object FromNewFormat(ExcelFile SecondaryColor, TRichString BottomFrames, ref int MaxHistory)
        {
            if (BottomFrames.Length >= 2 && BottomFrames[0] == ReportTag.StrQuote && BottomFrames[BottomFrames.Length - 1] == ReportTag.StrQuote)
            {
                return BottomFrames.Substring(1, BottomFrames.Length - 2);
            }
            return SecondaryColor.ConvertString(BottomFrames, ref MaxHistory);
        }
        #endregion

        #region GetFileContent
        /// <summary>
        /// Splits a tag body at the first StrOpenParen into a trimmed, upper-cased name
        /// (RotateZoom) and the text between the parentheses (County). Text with no open
        /// parenthesis becomes the whole name, with County empty.
        /// </summary>
        internal static void GetFileContent(TRichString JobStoreType, out string RotateZoom, out TRichString County)
        {
            string keyWithParams = JobStoreType.ToString();
            int pos = keyWithParams.IndexOf(ReportTag.StrOpenParen);
            if (pos < 0) pos = keyWithParams.Length;

            RotateZoom = keyWithParams.Substring(0, pos).Trim().ToUpperInvariant();
            County = new TRichString();
            // A lone open parenthesis as the last character leaves County empty and keeps only the
            // name before it.
            if (pos + 1 < keyWithParams.Length)
            {
                County = JobStoreType.Substring(pos).Trim();
                // If the text from the first parenthesis on does not also end with a close
                // parenthesis, as when more text follows the call, it is not taken as a call.
                // RotateZoom becomes the whole original string, neither trimmed nor upper-cased,
                // and there are no arguments.
                if (County[0] != ReportTag.StrOpenParen || County[County.Length - 1] != ReportTag.StrCloseParen)
                {
                    RotateZoom = keyWithParams;
                    County = new TRichString();
                    return;
                }

                County = County.Substring(1, County.Length - 2);
            }
        }
        #endregion

        #region BuildCache
        /// <summary>
        /// Splits the command and returns whether its name is a known tag, with ReadWriteProp
        /// receiving the tag type. ClientMode and ResourceFiles are filled even when the name is
        /// unknown, so the caller can still resolve it another way.
        /// </summary>
        private static bool BuildCache(TRichString VisualLineMode, out string ClientMode, out TRichString ResourceFiles, ref TValueType ReadWriteProp)
        {
            GetFileContent(VisualLineMode, out ClientMode, out ResourceFiles);

            return ReportTag.TryGetTag(ClientMode, out ReadWriteProp);
        }
        #endregion

        #region RequestNull
        /// <summary>
        /// Strict form of GetChunkName: the text must hold exactly DefaultPoint.Length arguments,
        /// and both too few and too many are errors.
        /// </summary>
        internal static void RequestNull(TRichString Subtype, TRichString ByteBuffer, TRichString[] DefaultPoint)
        {
            GetChunkName(Subtype, ByteBuffer, DefaultPoint, false);
        }
        #endregion

        #region GetChunkName
        /// <summary>
        /// Fills CausesDirty with consecutive top-level arguments of HasNamed. Each ProcessLine
        /// call stops on a delimiter or at the text end, and Pos++ skips that delimiter. Take a
        /// text of length 3 that is one character, delimiter, one character: Pos goes 1, 2, 3, 4.
        /// Two slots are filled without error. A third slot would start at 4 &gt; 3 and report
        /// missing arguments. With a single slot, Pos ends at 2 &lt; 3 and reports too many.
        /// </summary>
        internal static void GetChunkName(TRichString Value5, TRichString HasNamed, TRichString[] CausesDirty, bool Rulers)
        {
            int Pos = 0;

            for (int i = 0; i < CausesDirty.Length; i++)
            {
                int P = Pos;
                ProcessLine(HasNamed.ToString(), ref Pos, false);
                if (Pos > HasNamed.Length)
                {
                    // With Rulers true, the slots not reached stay null, so callers of the lenient
                    // form must accept fewer filled entries.
                    if (Rulers) return; //missing arguments are allowed here, so existing templates keep working.
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Value5);
                }
                // Empty text still yields one empty argument, because ProcessLine leaves Pos at 0,
                // which is not past the length.
                CausesDirty[i] = HasNamed.Substring(P, Pos - P);
                Pos++;
            }
            if (Pos < HasNamed.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Value5);
        }
        #endregion

        #region CreateDefault
        /// <summary>
        /// Splits OtherSub into all of its top-level arguments and appends them to RefireCount. The
        /// loop always runs once, so empty text adds one empty entry. A trailing delimiter adds a
        /// final empty entry: one character followed by a delimiter (length 2) gives that character
        /// and an empty string.
        /// </summary>
        internal static void CreateDefault(TRichString SubJoinQuery, TRichString OtherSub, List<TRichString> RefireCount)
        {
            int Pos = 0;
            do
            {
                int P = Pos;
                ProcessLine(OtherSub.ToString(), ref Pos, false);
                if (Pos <= OtherSub.Length) RefireCount.Add(OtherSub.Substring(P, Pos - P));

                Pos++;
            } while (Pos <= OtherSub.Length);
        }
        #endregion

        #region GetTableLength
        /// <summary>
        /// Maps a range type name, compared without regard to case, to its NanoContainer value.
        /// IsLiteral is used only as context in the error for an unknown name.
        /// </summary>
        internal static NanoContainer GetTableLength(string MaxMessageSize, string IsLiteral)
        {
            if (string.Equals(MaxMessageSize, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return NanoContainer.UNCHECKED;
            if (string.Equals(MaxMessageSize, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return NanoContainer.EditorOptions;
            if (string.Equals(MaxMessageSize, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return NanoContainer.SortedEdges;
            if (string.Equals(MaxMessageSize, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return NanoContainer.MaxAgeToken;

            FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, MaxMessageSize, IsLiteral);
            return NanoContainer.NAMESPACE;
        }
        #endregion

        /// <summary>
        /// Binds call arguments to the parameter names of a user-defined entry. When
        /// OptionIndex.EmailTextBox lists names, the argument count must match and each trimmed
        /// name maps to its argument parsed as a cell value. With no names the result is null, and
        /// any non-blank argument text is an error.
        /// </summary>
        private static SsaFormBuilder EmptyLine(MethodTable OptionIndex, TRichString TypeHandle, TRichString DbMetadata, ExcelFile WriteState, HomeEndpoint NameToken, CookieValue OnlyFor, FlexCelReport Repository)
        {
            List<TRichString> EncErrors = new List<TRichString>();
            // MaxHistory starts at -1 and is shared by reference across all arguments, so a value
            // set while converting one argument is what later conversions and their Test3655Case4
            // calls receive.
            int MaxHistory = -1;

            CreateDefault(TypeHandle, DbMetadata, EncErrors);
            SsaFormBuilder IntervalKey = null;
            if (OptionIndex.EmailTextBox != null && OptionIndex.EmailTextBox.Length > 0)
            {
                IntervalKey = new SsaFormBuilder();

                // CreateDefault returns one empty entry for empty text, so a call with no
                // arguments counts as one argument here; a definition with two names then reports
                // missing arguments.
                if (EncErrors.Count < OptionIndex.EmailTextBox.Length)
                {
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TypeHandle);
                }
                if (EncErrors.Count > OptionIndex.EmailTextBox.Length)
                {
                    FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, TypeHandle);
                }

                for (int i = 0; i < OptionIndex.EmailTextBox.Length; i++)
                {
                    IntervalKey.Add(OptionIndex.EmailTextBox[i].Trim(), Test3655Case4(FromNewFormat(WriteState, EncErrors[i], ref MaxHistory), WriteState, NameToken, MaxHistory, OnlyFor, Repository));
                }
            }
            else if (DbMetadata.Trim().Length > 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, TypeHandle);
            }
            return IntervalKey;
        }

        /// <summary>
        /// Parses a value with OriginalXri false; nested arguments and parameter bodies are parsed
        /// through here.
        /// </summary>
        internal static TOneCellValue Test3655Case4(object RandomGuid, ExcelFile EndCharacters, HomeEndpoint TooltipText, int Values5, CookieValue IsStarted, FlexCelReport DefaultObject)
        {
            return MakeReference(RandomGuid, EndCharacters, TooltipText, Values5, IsStarted, DefaultObject, false);
        }

        #region MakeReference
        /// <summary>
        /// Builds the cell value for Collections. Text is walked from Pos: stretches before an open
        /// marker become literal pieces, and each tag is cut out, split into name and arguments and
        /// turned into one node. Result therefore holds the pieces in text order. IsShiftMasked is
        /// a local copy that an inline property can change during the walk, affecting later tags in
        /// the same text.
        /// </summary>
        internal static TOneCellValue MakeReference(object Collections, ExcelFile FooValueBar, HomeEndpoint ReadState, int IsShiftMasked, CookieValue PaddingRight, FlexCelReport IsPublicAPI, bool OriginalXri)
        {
            // The four lookup sources are read from the report once. With no report they stay
            // null: tags that need DataSrc produce nothing, and names resolve only through
            // ReadState.FindConditions, an inline property or a database field.
            Source2 DataSrc = null;
            if (IsPublicAPI != null) DataSrc = IsPublicAPI.Startpoint;

            LeafOct NewState = null;
            if (IsPublicAPI != null) NewState = IsPublicAPI.RedoStack;

            Tracks SourcePath = null;
            if (IsPublicAPI != null) SourcePath = IsPublicAPI.Oldest3;

            VenueSearch OptionNames = null;
            if (IsPublicAPI != null) OptionNames = IsPublicAPI.SourceStep;

            TOneCellValue Result = new TOneCellValue(FooValueBar);
            Result.Microseconds = IsShiftMasked;
            // These pairs are set only by the FormatRow and FormatCol cases below; clearing them
            // first means a value without those tags carries none.
            Result.DefaultVerSize = null;
            Result.InNsSym = null;
            Result.TopHeight = null;
            Result.Invoking = null;


            // A value other than plain or rich text, such as a number, is kept as a single literal
            // piece with no tag parsing.
            if (!(Collections is string) && !(Collections is TRichString))
            {
                Result.AtHourOfDay(new Shopper(Result, Collections));
                return Result;
            }
            string TestVal = Collections.ToString();

            TRichString TestValR = Collections as TRichString;
            // TestVal drives all index math while TestValR supplies the pieces, so a plain string
            // is wrapped to give both the same characters.
            if (TestValR == null) TestValR = new TRichString(TestVal);

            int Pos = 0;
            int EndPos;
            // A do-while, so even empty text runs once and produces one empty literal piece.
            do
            {
                int Tag1 = TestVal.IndexOf(ReportTag.StrOpen, Pos, StringComparison.Ordinal);
                int Tag2 = -1;

                int Tag = Shorthands(Tag1, Tag2);
                // Tag differs from Pos when there is literal text before the next open marker, or
                // no marker is left (-1, turned into the text length). That text is added and Pos
                // moves to Tag. For 5 characters followed by a tag, the first pass adds characters
                // 0 to 4; the second pass has Tag equal to Pos 5 and parses the tag.
                if (Tag != Pos)
                {
                    if (Tag < 0) Tag = TestVal.Length;
                    GoToFile1(Collections, TestVal, Tag, ref Pos, Result);
                }
                else
                {
                    EndPos = Tag;

                    int StartTag = 0;
                    int EndTag = 0;


                    
                    if (Tag == Tag1)
                    {
                        // EndPos ends on the first character of the matching close marker; an
                        // unclosed tag raises an error inside ProcessLine.
                        ProcessLine(TestVal, ref EndPos, true);
                        EndTag = 1;
                        StartTag = ReportTag.StrOpen.Length;
                        // A '#' right after the open marker is skipped as well, so it does not
                        // become part of the command name.
                        if (Tag + ReportTag.StrOpen.Length < TestVal.Length && TestVal[Tag + ReportTag.StrOpen.Length] == '#')
                            StartTag++;
                    }
                    else
                    {
                        EndPos = TestVal.Length - 1;
                        StartTag = 2;
                    }

                    if (EndPos < 0)
                    {
                        GoToFile1(Collections, TestVal, TestVal.Length, ref Pos, Result);
                    }
                    else
                    {
                        // The command runs from just after the open marker to just before EndPos.
                        // With Pos 10, StartTag 3 and EndPos 20, it starts at 13 with length 20 -
                        // 13 - 1 + 1 = 7, covering characters 13 to 19.
                        TRichString TestValRCommand = TestValR.Substring(Pos + StartTag, EndPos - (Pos + StartTag) - EndTag + 1);
                        TRichString NextParts = null;
                        string RSecondary = string.Empty;

                        // TM is only meaningful when BuildCache returns true.
                        TValueType TM = TValueType.Comment;
                        if (BuildCache(TestValRCommand, out RSecondary, out NextParts, ref TM))
                        {
                            switch (TM)
                            {
                                case TValueType.Comment: // is a comment, and will be ignored
                                    break;

                                case TValueType.IF:  //if
                                    Result.AtHourOfDay(SystemMessage.IndexOfAny(FooValueBar, ReadState, IsShiftMasked, PaddingRight, IsPublicAPI, Result, TestValRCommand, NextParts));
                                    break;

                                case TValueType.Evaluate: //evaluate
                                    Result.AtHourOfDay(new JsonSchemaNode(TestValRCommand.ToString(), Result, new FubuRuntime(NextParts.ToString(), FooValueBar, PaddingRight, IsPublicAPI, ReadState)));
                                    break;

                                case TValueType.Equal:  //equal
                                    Result.AtHourOfDay(PropertyChain.IsEndStmtAhead(FooValueBar, ReadState, IsShiftMasked, PaddingRight, IsPublicAPI, TestValRCommand.ToString(), Result, NextParts, -1));
                                    break;

                                case TValueType.Preprocess:   //preprocess
                                    // Preprocess adds no node; it only sets a flag on Result.
                                    Result.EventPtr = true;
                                    break;

                                case TValueType.Defined: //define.
                                    Result.AtHourOfDay(new TableBehaviors(Result, TestValRCommand, NextParts, ReadState, IsPublicAPI, PaddingRight));
                                    break;

                                case TValueType.DefinedFormat: //Format cell to Defined Name.
                                    // Without a data source this tag adds nothing, yet Pos still
                                    // moves past it, so its text vanishes from the output. The
                                    // same holds for the other cases that test DataSrc.
                                    if (DataSrc == null) break;
                                    int MaxHistory = -1;

                                    // The argument text is parsed as a cell value of its own, so
                                    // it may contain nested tags.
                                    TOneCellValue DesiredName = Test3655Case4(NextParts.ToString(), FooValueBar, ReadState, MaxHistory, PaddingRight, IsPublicAPI);
                                    Result.AtHourOfDay(EditingMode.AppendPrintTo(TestValRCommand.ToString(), Result, DesiredName, DataSrc));
                                    break;

                                case TValueType.FormatCell: //Format absolute cell.
                                    if (DataSrc == null) break;
                                    int MaxHistory1 = -1;
                                    TOneCellValue Column21 = Test3655Case4(NextParts.ToString(), FooValueBar, ReadState, MaxHistory1, PaddingRight, IsPublicAPI);

                                    Result.AtHourOfDay(MARGINS.ReadFatSection(TestValRCommand.ToString(), Result, new HomeView(DataSrc, null, Column21)));
                                    break;

                                case TValueType.Html: //Format html text.
                                    // Html takes exactly one argument, which must equal the true
                                    // or false formula token, ignoring case. Any other value is an
                                    // error that names both allowed tokens.
                                    TRichString[] TRHtml = new TRichString[1];
                                    RequestNull(TestValRCommand, NextParts, TRHtml);

                                    bool IsHtml = false;
                                    if (string.Equals(TRHtml[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) 
                                        IsHtml = true;
                                    else if (!string.Equals(TRHtml[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) 
                                        FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, TRHtml[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));

                                    Result.AtHourOfDay(new StartBuilder(TestValRCommand.ToString(), Result, IsHtml));
                                    break;

                                case TValueType.FormatRange: //Format cell to Named range.
                                    if (DataSrc == null) break;
                                    // Both arguments are required; each is parsed on its own as a
                                    // cell value, both starting from MaxHistory2 at -1.
                                    TRichString[] TRFrmRange = new TRichString[2];
                                    RequestNull(TestValRCommand, NextParts, TRFrmRange);
                                    int MaxHistory2 = -1;
                                    TOneCellValue Column1 = Test3655Case4(TRFrmRange[0].ToString(), FooValueBar, ReadState, MaxHistory2, PaddingRight, IsPublicAPI);
                                    TOneCellValue Column2 = Test3655Case4(TRFrmRange[1].ToString(), FooValueBar, ReadState, MaxHistory2, PaddingRight, IsPublicAPI);

                                    Result.AtHourOfDay(new SparkleChange(TestValRCommand.ToString(), Result, new HomeView(DataSrc, Column1, Column2)));
                                    break;

                                case TValueType.FormatRow: //Format height of relative row.
                                    if (DataSrc == null) break;
                                    int MaxHistory3 = -1;
                                    TOneCellValue Row1 = Test3655Case4(NextParts.ToString(), FooValueBar, ReadState, MaxHistory3, PaddingRight, IsPublicAPI);
                                    // FormatRow keeps the parsed row argument and the data source
                                    // on Result itself; the node added is a generic CSharpParser
                                    // holding only the command text and tag type.
                                    Result.TopHeight = Row1;
                                    Result.DefaultVerSize = DataSrc;
                                    Result.AtHourOfDay(new CSharpParser(TestValRCommand.ToString(), TM, -1));
                                    break;

                                case TValueType.FormatCol: //Format width of relative col.
                                    if (DataSrc == null) break;
                                    int MaxHistory4 = -1;
                                    TOneCellValue Col1 = Test3655Case4(NextParts.ToString(), FooValueBar, ReadState, MaxHistory4, PaddingRight, IsPublicAPI);
                                    // Same pattern as FormatRow, using the column pair of Result
                                    // fields.
                                    Result.Invoking = Col1;
                                    Result.InNsSym = DataSrc;
                                    Result.AtHourOfDay(new CSharpParser(TestValRCommand.ToString(), TM, -1));
                                    break;

                                case TValueType.RowHeight: //set row height of absolute row
                                    // Lenient split: fewer than five arguments are accepted, and
                                    // the slots not reached stay null.
                                    TRichString[] TRRowH = new TRichString[5];
                                    GetChunkName(TestValRCommand, NextParts, TRRowH, true);
                                    Result.AtHourOfDay(new SystemSettings(TestValRCommand.ToString(), Result, TRRowH));
                                    break;

                                case TValueType.ColumnWidth: //set col width of absolute col
                                    // Lenient split into up to four arguments; unfilled slots stay
                                    // null.
                                    TRichString[] TRColW = new TRichString[4];
                                    GetChunkName(TestValRCommand, NextParts, TRColW, true);
                                    Result.AtHourOfDay(new QueuedHandler(TestValRCommand.ToString(), Result, TRColW));
                                    break;

                                case TValueType.AutofitSettings: //autofit row or columns with given settings
                                    // Lenient split into up to five slots. The first is used as
                                    // plain text, and the other four go through
                                    // MockSocket.WithTypeName before trimming.
                                    TRichString[] TAutoF = new TRichString[5];
                                    GetChunkName(TestValRCommand, NextParts, TAutoF, true);
                                    Result.AtHourOfDay(new InsertFlags(TestValRCommand.ToString(), Result, TAutoF[0].ToString().Trim(), MockSocket.WithTypeName(TAutoF[1]).Trim(), MockSocket.WithTypeName(TAutoF[2]).Trim(), MockSocket.WithTypeName(TAutoF[3]).Trim(), MockSocket.WithTypeName(TAutoF[4]).Trim()));
                                    break;

                                case TValueType.DeleteRange: //delete cells.
                                    int MaxHistory5 = -1;
                                    // Two strict arguments: the cell value to delete, and a range
                                    // type name that GetTableLength maps, failing on unknown
                                    // names.
                                    TRichString[] TRDel = new TRichString[2];
                                    RequestNull(TestValRCommand, NextParts, TRDel);
                                    Result.AtHourOfDay(new CV_SourceFile(TestValRCommand.ToString(), Result, new TFormatRangeList(Test3655Case4(TRDel[0].ToString(), FooValueBar, ReadState, MaxHistory5, PaddingRight, IsPublicAPI), GetTableLength(TRDel[1].ToString(), TestValRCommand.ToString()))));
                                    break;

                                case TValueType.DeleteRow: //delete row
                                    // When DeleteAbsolute is true, the deletion spans columns 1 to
                                    // FlxConsts.Max_Columns + 1. When it is false, it is limited
                                    // to the Left and Right bounds of PaddingRight.PointerAddress.
                                    bool DeleteAbsolute = JobExists(TestValRCommand, NextParts);
                                    if (DeleteAbsolute) Result.AtHourOfDay(new SortTypeFlag(TestValRCommand.ToString(), Result, new QuitValue(0, 1, FlxConsts.Max_Columns + 1)));
                                    else Result.AtHourOfDay(new SortTypeFlag(TestValRCommand.ToString(), Result, new QuitValue(0, PaddingRight.PointerAddress.Left, PaddingRight.PointerAddress.Right)));
                                    break;

                                case TValueType.DeleteCol: //delete col
                                    // Mirrors the row case with rows: 1 to FlxConsts.Max_Rows + 1,
                                    // or the Top and Bottom bounds of PaddingRight.PointerAddress.
                                    bool DeleteAbsolute1 = JobExists(TestValRCommand, NextParts);
                                    if (DeleteAbsolute1) Result.AtHourOfDay(new SelectQuery(TestValRCommand.ToString(), Result, new FakeEngine(0, 1, FlxConsts.Max_Rows + 1)));
                                    else Result.AtHourOfDay(new SelectQuery(TestValRCommand.ToString(), Result, new FakeEngine(0, PaddingRight.PointerAddress.Top, PaddingRight.PointerAddress.Bottom)));
                                    break;

                                case TValueType.MergeRange:
                                    // Exactly one argument, passed as text.
                                    TRichString[] TRange = new TRichString[1];
                                    RequestNull(TestValRCommand, NextParts, TRange);
                                    Result.AtHourOfDay(new CustomAssert(FooValueBar, ReadState, PaddingRight, IsPublicAPI, TestValRCommand.ToString(), Result, TRange[0].ToString()));
                                    break;

                                case TValueType.Formula: //formula
                                    Result.AtHourOfDay(new ImageActions(TestValRCommand.ToString(), Result));
                                    break;

                                case TValueType.Ref://Ref
                                    // Ref accepts any number of arguments and passes them all on;
                                    // empty text gives one empty entry.
                                    List<TRichString> Params = new List<TRichString>();
                                    CreateDefault(TestValRCommand, NextParts, Params);
                                    Result.AtHourOfDay(new PixelOp(FooValueBar, Result, TestValRCommand.ToString(), Params));
                                    break;

                                case TValueType.ImgSize: //change image size
                                    Result.AtHourOfDay(Invocation.FirstActions(FooValueBar, ReadState, PaddingRight, IsPublicAPI, Result, TestValRCommand, NextParts));
                                    break;

                                case TValueType.ImgPos: //change image position
                                    Result.AtHourOfDay(AnchorSegment.OnPreRender(FooValueBar, ReadState, PaddingRight, IsPublicAPI, Result, TestValRCommand, NextParts));
                                    break;

                                case TValueType.ImgFit: //change image position and size.
                                    Result.AtHourOfDay(Process.UnscheduleJobs(FooValueBar, ReadState, PaddingRight, IsPublicAPI, Result, TestValRCommand, NextParts));
                                    break;

                                case TValueType.ImgDelete: //delete image
                                    Result.AtHourOfDay(new CurvesDialog(MockSocket.WithTypeName(TestValRCommand), Result));
                                    break;

                                case TValueType.Lookup: //Lookup
                                    Result.AtHourOfDay(ByLengthHasher.ParseFontStyle(FooValueBar, ReadState, PaddingRight, IsPublicAPI, Result, TestValRCommand, NextParts));
                                    break;

                                case TValueType.Array: //Array
                                    Result.AtHourOfDay(BpRelSym32.Test2Completed(FooValueBar, ReadState, PaddingRight, IsPublicAPI, Result, TestValRCommand, NextParts));
                                    break;

                                case TValueType.Include: //Include
                                    // Include needs a report; without one, the tag becomes a
                                    // generic node with its text and type.
                                    if (IsPublicAPI != null)
                                        Result.AtHourOfDay(CommandBuilder.GetCallback(FooValueBar, ReadState, PaddingRight, IsPublicAPI, Result, TestValRCommand, NextParts));
                                    else
                                        Result.AtHourOfDay(new CSharpParser(TestValRCommand.ToString(), TM, -1));
                                    break;

                                case TValueType.Regex: //Regex
                                    Result.AtHourOfDay(TimeAuto.TryStart(FooValueBar, ReadState, IsShiftMasked, PaddingRight, IsPublicAPI, Result, TestValRCommand, NextParts));
                                    break;

                                case TValueType.HPageBreak: //Horizontal page break
                                    Result.AtHourOfDay(new SelectionLayer(TestValRCommand.ToString(), Result));
                                    break;

                                case TValueType.VPageBreak: //Vertical page break
                                    Result.AtHourOfDay(new StringAuto(TestValRCommand.ToString(), Result));
                                    break;

                                case TValueType.AutoPageBreaks: //Clear page breaks.
                                    Result.AtHourOfDay(Base64Encoder.DelayBind(TestValRCommand, Result, NextParts));
                                    break;

                                case TValueType.Aggregate: //Aggregate
                                    Result.AtHourOfDay(ETagDto.LoadResource(FooValueBar, ReadState, IsShiftMasked, Result, TestValRCommand, NextParts, PaddingRight, IsPublicAPI));
                                    break;
                                case TValueType.List: //List
                                    Result.AtHourOfDay(Selection.BuildSchema(FooValueBar, ReadState, IsShiftMasked, Result, TestValRCommand, NextParts, PaddingRight, IsPublicAPI));
                                    break;
                                case TValueType.DbValue: //DbValue
                                    Result.AtHourOfDay(EventSourced.ApplyModifiers(FooValueBar, ReadState, IsShiftMasked, Result, TestValRCommand, NextParts, PaddingRight, IsPublicAPI));
                                    break;
                                // Known tag types not handled above become a generic node holding
                                // the command text and type.
                                default:
                                    Result.AtHourOfDay(new CSharpParser(TestValRCommand.ToString(), TM, -1));
                                    break;
                            }

                        }
                        else
                        {
                            // SourceFont is the font of the first rich run when that run starts at
                            // the command's first character, and -1 otherwise. It is passed to the
                            // node that replaces the tag.
                            int SourceFont = -1;
                            if (TestValRCommand.RTFRunCount > 0 && TestValRCommand.RTFRun(0).FirstChar == 0) SourceFont = TestValRCommand.RTFRun(0).FontIndex;

                            // A separator at any position, with no parenthesized arguments, is
                            // taken as a database field at once.
                            int SourceSep = TestValRCommand.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
                            if (SourceSep >= 0 && NextParts.Length <= 0) //Database Command. Note that the command must not end in ParamDelim, but that is taken care of when calling ProcessLine, so it will never happen.
                            {
                                Result.AtHourOfDay(LengthAdapter.GetRepository(FooValueBar, ReadState, IsShiftMasked, Result, TestValRCommand, PaddingRight, SourceFont, IsPublicAPI, OriginalXri));
                            }
                            else
                            {
                                // RSecondary is the name part from GetFileContent, trimmed and
                                // upper-cased unless that method fell back to the whole text. The
                                // text before its first ParamDelim is the name looked up below.
                                string TestValRCommandS = RSecondary;
                                int commaPos = TestValRCommandS.IndexOf(ReportTag.ParamDelim);
                                string TestSecondaryValRCommand = commaPos < 0 ? TestValRCommandS : TestValRCommandS.Substring(0, commaPos);

                                // Resolution order is ReadState.FindConditions, then user-defined
                                // entries, then the report's two other tables, then an inline
                                // property, then a database field; the first match wins.
                                if (ReadState.FindConditions != null && ReadState.FindConditions.ContainsKey(TestSecondaryValRCommand))
                                {
                                    Result.AtHourOfDay(new PropertyChain(TestValRCommand.ToString(), Result, ReadState.FindConditions[TestSecondaryValRCommand], SourceFont));
                                }
                                else if (SourcePath != null && SourcePath.ContainsKey(TestSecondaryValRCommand))
                                {
                                    // LockObj holds the names being expanded on the current path.
                                    // Finding this name already there means its definition reaches
                                    // itself, directly or through other entries, and is reported
                                    // as circular.
                                    if (ReadState.LockObj.ContainsKey(TestSecondaryValRCommand))
                                        FlxMessages.ThrowException(FlxErr.ErrCircularReference, TestSecondaryValRCommand);
                                    ReadState.LockObj.Add(TestSecondaryValRCommand, TestSecondaryValRCommand);

                                    MethodTable Range = SourcePath[TestSecondaryValRCommand];
                                    // Arguments are bound to parameter names first. The body
                                    // Range.Field2 is then parsed with a new HomeEndpoint that
                                    // shares LockObj and carries these bindings.
                                    SsaFormBuilder RangeGroups = EmptyLine(Range, TestValRCommand, NextParts, FooValueBar, ReadState, PaddingRight, IsPublicAPI);
                                    Result.AtHourOfDay(new PropertyChain(TestValRCommand.ToString(), Result, Test3655Case4(Range.Field2, FooValueBar, new HomeEndpoint(ReadState.LockObj, RangeGroups), IsShiftMasked, PaddingRight, IsPublicAPI), SourceFont));
                                    // Removing the name after parsing lets the same entry appear
                                    // again in a later, non-nested position without being flagged
                                    // as circular.
                                    ReadState.LockObj.Remove(TestSecondaryValRCommand);
                                }
                                else if (NewState != null && NewState.ContainsKey(TestSecondaryValRCommand))
                                {
                                    Result.AtHourOfDay(new TDeleteRange(TestValRCommand.ToString(), Result, NewState[TestSecondaryValRCommand], SourceFont));
                                }
                                else if (OptionNames != null && OptionNames.ContainsKey(TestSecondaryValRCommand))
                                {
                                    Result.AtHourOfDay(NullSimpleType.AddType(FooValueBar, ReadState, PaddingRight, IsPublicAPI, OptionNames[TestSecondaryValRCommand], Result, TestValRCommand, NextParts, SourceFont));
                                }
                                else if (commaPos >= 0) //An Inline property.
                                {
                                    // The text after position commaPos is the property value. It
                                    // is converted like an argument, and the ref update to
                                    // IsShiftMasked carries over to the rest of this cell's tags.
                                    TRichString PropValue = TestValRCommand.Substring(commaPos + 1);
                                    Result.AtHourOfDay(new PropertyChain(TestValRCommand.ToString(), Result, Test3655Case4(FromNewFormat(FooValueBar, PropValue, ref IsShiftMasked), FooValueBar, ReadState, IsShiftMasked, PaddingRight, IsPublicAPI), SourceFont));
                                }
                                else if (SourceSep > 0) //if it can be a field, then try it as so. The risk of trying it is that this will not be a field.
                                {
                                    // A separator after the first character still tries a field
                                    // even with arguments present. A separator at position 0 in
                                    // that case falls through to the not-found error.
                                    Result.AtHourOfDay(LengthAdapter.GetRepository(FooValueBar, ReadState, IsShiftMasked, Result, TestValRCommand, PaddingRight, SourceFont, IsPublicAPI, OriginalXri));
                                }
                                else FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, TestSecondaryValRCommand);
                            }
                        }
                        // Pos steps one past EndPos, the first character of the close marker,
                        // before the next search for an open marker.
                        Pos = EndPos + 1;
                    }
                }
            }
            while (Pos < TestVal.Length);
            return Result;
        }
        #endregion

        #region JobExists
        /// <summary>
        /// Reads the optional single argument of a row or column delete, comparing without regard
        /// to case. No argument, a blank one or StrFullDelete gives true, meaning absolute;
        /// StrRelativeDelete gives false. Any other value, or more than one argument, is an error.
        /// </summary>
        private static bool JobExists(TRichString ValuePlusTwo, TRichString ChunksCount)
        {
            List<TRichString> Params = new List<TRichString>();
            DbiModuleInfo.CreateDefault(ValuePlusTwo, ChunksCount, Params);
            bool DeleteAbsolute = true;
            // With no argument text, CreateDefault still yields one empty entry, which falls into
            // the blank case and gives true.
            if (Params.Count == 1)
            {
                string Pnrv = MockSocket.WithTypeName(Params[0]);
                if (Pnrv == null || Pnrv.Trim().Length == 0 || string.Equals(Pnrv, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase)) DeleteAbsolute = true;
                else if (string.Equals(Pnrv, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase)) DeleteAbsolute = false;
                else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, Pnrv, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
            }
            else if (Params.Count > 1)
            {
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ValuePlusTwo.ToString());
            }
            return DeleteAbsolute;
        }
        #endregion
    }
}
