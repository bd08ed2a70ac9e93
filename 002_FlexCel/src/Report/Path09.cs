/*
 * Parses the text of a report cell into a TOneCellValue. RequestEvents walks the text, copying
 * literal runs with WhileTrue and finding where each tag ends with VariadicArgs3d, which tracks
 * quotes, parentheses and nested tags. Each tag is split by OpenFolder into an upper-cased name
 * and its parenthesised parameters. Known tag kinds are sent to their own handlers; other names
 * are resolved as scoped variables, user-defined expressions, report lookups or data set fields.
 * Argument lists are split either into a fixed number of slots (WhenCompleteDo, DeleteById) or
 * into a variable-length list (PercentEncode). The remaining types are small helpers: a DataView
 * wrapper with a cached key, a case-insensitive dictionary of them, an object-array comparer and a
 * one-column virtual table.
 */
using System;
using System.IO; 
using FlexCel.Core;
using System.Collections.Generic;
using System.Collections; 
using System.Data; 
using System.Globalization; 
using System.Runtime.CompilerServices;


namespace FlexCel.Report
{
    /// <summary>
    /// Stateless helpers for parsing report tags; RequestEvents is the entry point and the other
    /// members support it.
    /// </summary>
    internal static class AddFilesTo7Zip
    {
        /// <summary>
        /// Returns the smaller of the two positions that are non-negative, or -1 when both are
        /// negative. For example, (5, 3) gives 3, (-1, 7) gives 7 and (-1, -1) gives -1.
        /// RequestEvents always passes -1 as the second value, so there the result is just the
        /// first position.
        /// </summary>
        internal static int WriteZero(int HasError, int OpenTime)
        {
            if (HasError >= 0)
            {
                if (OpenTime >= 0)
                    return Math.Min(HasError, OpenTime);
                
                return HasError;
            }
            if (OpenTime >= 0)
                return OpenTime;

            return -1;
        }


        /// <summary>
        /// Appends the literal text from LastEventId up to CategoryName (exclusive) to the cell
        /// value, then moves LastEventId to CategoryName so the caller resumes after it. For
        /// example, with Placement "ab&lt;tag&gt;", LastEventId 0 and CategoryName 2, "ab" is
        /// appended and LastEventId becomes 2.
        /// </summary>
        private static void WhileTrue(Object Responses, string Placement, int CategoryName, ref int LastEventId, TOneCellValue IsBsonNull)
        {
            // CategoryName must not be less than LastEventId, or the length passed to Substring
            // would be negative.
            object formattedValue = Placement.Substring(LastEventId, CategoryName - LastEventId);
            // When the source is rich text, the piece is rebuilt with the source's formatting,
            // offset by LastEventId so that the font runs line up with the extracted characters.
            if (Responses is TRichString template)
                formattedValue = new TRichString((string)formattedValue, template, LastEventId);

            IsBsonNull.OnRenamed(new Midpoint(IsBsonNull, formattedValue));
            LastEventId = CategoryName;
        }

        /// <summary>
        /// Returns the position where the string ends.
        /// </summary>
        /// <param name="TheText">The string to evaluate.</param>
        /// <param name="To">Returns the position where the string ends.</param>
        internal static void VariadicArgs3d(string TheText, ref int To, bool PrevTokenKind)
        {
            // EOtPending counts top-level tag openings not yet closed, ParenLevel counts open
            // parentheses, and OnString is true while inside a quoted string.
            int EOtPending = 0;
            int ParenLevel = 0;
            bool OnString = false;
            // Scans from the starting position. If nothing stops the scan, To ends equal to
            // TheText.Length, which callers read as "no delimiter found".
            while (To < TheText.Length)
            {
                //Check strings first.
                if (TheText[To] == ReportTag.StrQuote)
                {
                    if (!OnString)
                    {
                        OnString = true;
                    }
                    else
                    {
                        // Inside a string, a doubled quote is an escaped quote. Skipping the
                        // second one keeps the string open, so a quoted a""b stays a single
                        // string.
                        if (To+1 < TheText.Length && TheText[To+1] == ReportTag.StrQuote)
                        {
                            To += 1; //Skip quote.
                        }
                        else
                        {
                            OnString = false;
                        }
                    }
                }
                else if (!OnString)
                {
                    if (TheText[To] == ReportTag.StrOpenParen)
                    {
                        ParenLevel++;
                    }
                    else if (TheText[To] == ReportTag.StrCloseParen)
                    {
                        ParenLevel--;
                        // A closing parenthesis with no matching opening one is reported together
                        // with its position.
                        if (ParenLevel < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, TheText[To].ToString(), To, TheText);
                    }
                    else
                    {
                        // Tag markers and argument delimiters count only at parenthesis level 0.
                        // This way a comma inside f(a,b) does not split the arguments.
                        if (ParenLevel == 0)
                        {
                            //Check before strings. We are only intersted in top level tags.
                            if (TheText.IndexOf(ReportTag.StrOpen, To, StringComparison.Ordinal) == To)
                            {
                                // IndexOf(..., To) == To tests whether an opening marker starts
                                // exactly at the current position.
                                EOtPending++;
                            }
                            else if (TheText.IndexOf(ReportTag.StrClose, To, StringComparison.Ordinal) == To && EOtPending > 0)
                            {
                                // A close marker counts only while a tag is open. Otherwise it
                                // falls through and is treated as ordinary text.
                                EOtPending--;
                                // In tag mode (PrevTokenKind true), the scan stops on the close
                                // marker that balances the first opening marker, leaving To on
                                // that marker's first character.
                                if (EOtPending == 0 && PrevTokenKind)
                                    break;

                                if (EOtPending < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, To, TheText);
                            }
                            else
                            {
                                // In argument mode, the scan stops on a delimiter that is outside
                                // every tag, parenthesis and string. To is left on the delimiter.
                                if (EOtPending == 0 && TheText[To] == ReportTag.ParamDelim)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }       

                To++;
            }
            // Reaching the end of the text while still inside a string, a parenthesis or a tag is
            // an error. A scan that stopped at a break always has all three balanced, so these
            // checks pass in that case.
            if (OnString) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, TheText);
            if (ParenLevel > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, TheText);
            if (EOtPending > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, TheText);
        }

        /// <summary>
        /// If Val is a string with quotes around it, it returns the substring that does not include those quotes. Otherwise, it just returns Val.
        /// </summary>
        internal static TRichString WithModel(TRichString SomeBool)
        {
            // Null is returned as null rather than raising an error.
            if (SomeBool == null) return SomeBool;

            // A bare pair of quotes ("") is turned into an empty string too.
            if (SomeBool.Length >= 2 && SomeBool[(int)0] == ReportTag.StrQuote && SomeBool[SomeBool.Length-1] == ReportTag.StrQuote)
                return SomeBool.Substring(1, SomeBool.Length - 2);
            
            // Text that is shorter than two characters, or not wrapped in quotes on both ends, is
            // returned unchanged.
            return SomeBool;
        }

        /// <summary>
        /// If the string has quotes around it, returns the text between them. Otherwise converts the string with the workbook.
        /// </summary>
        internal static object SkipWhitespace(ExcelFile Translation, TRichString UpdatedTime, ref int EffectiveName)
        {
            // Null input gives null, and EffectiveName is left untouched.
            if (UpdatedTime == null) return null;   

            // Quoted text is returned as a plain string with the quotes removed, so it is never
            // converted to a number or date.
            if (UpdatedTime.Length >= 2 && UpdatedTime[(int)0] == ReportTag.StrQuote && UpdatedTime[UpdatedTime.Length-1] == ReportTag.StrQuote)
                return UpdatedTime.Substring(1, UpdatedTime.Length - 2);

            // Unquoted text goes to the workbook's ConvertString, which receives EffectiveName by
            // reference and may change it.
            return Translation.ConvertString(UpdatedTime, ref EffectiveName);
        }

        /// <summary>
        /// Splits tag text of the form "name(params)" into a trimmed, upper-cased name and the
        /// parameter text without its outer parentheses. For example, " sum (a,b) " gives "SUM" and
        /// "a,b". Text with no parenthesis becomes the name alone, with empty parameters.
        /// </summary>
        internal static void OpenFolder(TRichString WatermarkText, out string ObjectType, out TRichString IntoVariable)
        {
            string WTag = WatermarkText.ToString();

            int FirstParen = WTag.IndexOf(ReportTag.StrOpenParen);

            // With no parenthesis, the whole text is taken as the name.
            if (FirstParen < 0) FirstParen = WTag.Length;
            ObjectType = WTag.Substring(0, FirstParen).Trim().ToUpperInvariant();

            IntoVariable = new TRichString();

            // When the first parenthesis is the last character, as in "name(", the parameters stay
            // empty.
            if (FirstParen + 1 < WTag.Length)
            {
                IntoVariable = WatermarkText.Substring(FirstParen).Trim();
                // After trimming, the text begins at the first parenthesis, so this test in effect
                // checks that the text ends with a closing parenthesis. For example, "a(b)c" fails
                // the test and becomes the literal name "a(b)c": not trimmed, not upper-cased, and
                // with no parameters.
                if (IntoVariable[(int)0] != ReportTag.StrOpenParen || IntoVariable[IntoVariable.Length - 1] != ReportTag.StrCloseParen)
                {
                    //If the tag doesnt end in parenthesis, its a literal.
                    
                    ObjectType = WTag;
                    IntoVariable = new TRichString();
                    return;

                }
                // Strips the outer pair, so "(x,y)" becomes "x,y". Any inner parentheses are kept.
                IntoVariable = IntoVariable.Substring(1, IntoVariable.Length - 2);
            }

        }

        /// <summary>
        /// Splits the tag and asks ReportTag.TryGetTag whether the name is a known tag kind. The
        /// kind is written to SizeOfToken, and the name and parameters are returned through the out
        /// values.
        /// </summary>
        private static bool AsQueryable(TRichString LeftMargins, out string CssResponse, out TRichString TestServer, ref TValueType SizeOfToken)
        {
            AddFilesTo7Zip.OpenFolder(LeftMargins, out CssResponse, out TestServer);
            return ReportTag.TryGetTag(CssResponse, out SizeOfToken);
        }

        /// <summary>
        /// Splits a string by commas, and skipping commas while they are inside nested parens. Ignores empty arguments (the last one). 
        /// A string with a comma will always have at least 2 parameters eg: "(,)" -> "", "".
        /// </summary>
        /// <param name="TheTextBox">The tag, used in error messages.</param>
        /// <param name="CurrentUser">The parameters.</param>
        /// <param name="IsUnique">The array to copy all the parameters</param>
        internal static void DeleteById(TRichString TheTextBox, TRichString CurrentUser, TRichString[] IsUnique)
        {
            // Fixed-count split in which missing arguments are an error. Extra arguments are
            // always an error.
            WhenCompleteDo(TheTextBox, CurrentUser, IsUnique, false);
        }

        /// <summary>
        /// Fills exactly TextVersion.Length slots. For each slot it scans to the next top-level
        /// delimiter, takes the text before it and steps past the delimiter. WorkerThreads true
        /// tolerates missing trailing arguments by returning early and leaving those slots unset.
        /// </summary>
        internal static void WhenCompleteDo(TRichString CodeSize, TRichString Int32Property, TRichString[] TextVersion, bool WorkerThreads)
        {
            int To = 0;
            for (int p = 0; p < TextVersion.Length; p++)
            {
                // EffectiveName marks where the current argument begins. To is then advanced to
                // the delimiter or to the end of the text.
                int EffectiveName = To;
                VariadicArgs3d(Int32Property.ToString(), ref To, false);

                // To passes the text length only when the previous argument already used up the
                // text. Trace "a,b" with 3 slots: slot 0 is "a" and To becomes 2; slot 1 is "b"
                // and To becomes 4; for slot 2 the scan cannot advance, and 4 > 3 means an
                // argument is missing.
                if (To > Int32Property.Length)
                {
                    if (WorkerThreads) //dont return an error if arguments are missing.
                        return;
                    
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, CodeSize);                        
                }

                // Empty text with one slot yields one empty argument, because the scan leaves To
                // at 0 and the substring has length 0.
                TextVersion[p] = Int32Property.Substring(EffectiveName, To - EffectiveName);
                To ++;
            }
            // Text left after every slot is filled means there were too many arguments. For
            // example, "a,b,c" with 2 slots stops with To at 4, which is less than 5.
            if (To < Int32Property.Length)
            {
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, CodeSize);
            }
        }

        /// <summary>
        /// Splits a string by commas, and skipping commas while they are inside nested parens. 
        /// Adds a new entry when finds an empty argument (the last one). A string with a comma will always have at least 1 parameters eg: "," -> "", "".
        /// </summary>
        /// <param name="IsGranted">The tag including parameters.</param>
        /// <param name="ResultString">The parameters.</param>
        /// <param name="IsEnabled">The list to add the parameters to already split.</param>
        internal static void PercentEncode(TRichString IsGranted, TRichString ResultString, List<TRichString> IsEnabled)
        {
            // Unlike WhenCompleteDo, the count here is not fixed. The do-while loop always adds at
            // least one entry, so empty text gives one empty argument. A trailing delimiter adds a
            // final empty entry, so "a," gives "a" and "".
            int To = 0;
            do
            {
                int EffectiveName = To;
                VariadicArgs3d(ResultString.ToString(), ref To, false);

                if (To <= ResultString.Length)
                {
                    IsEnabled.Add(ResultString.Substring(EffectiveName, To - EffectiveName));
                }

                // Skips the delimiter. After the last argument, To goes one past the length and
                // the loop stops.
                To ++;
            } while (To <= ResultString.Length);
        }

        /// <summary>
        /// Maps a range-type keyword, matched without regard to case, to its Authorize value. Any
        /// other keyword throws ErrUnknownRangeType, naming the keyword and the tag it came from.
        /// </summary>
        internal static Authorize WriteRsrc(string InterestedIn, string ColorReference)
        {
            if (String.Equals(InterestedIn, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return Authorize.CheckedFunc;
            if (String.Equals(InterestedIn, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return Authorize.AsyncState;
            if (String.Equals(InterestedIn, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return Authorize.AddMethod;
            if (String.Equals(InterestedIn, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return Authorize.NumExecutions;

            FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, InterestedIn, ColorReference);
            return Authorize.UIntLogTable;
        }

        /// <summary>
        /// Binds the call arguments of a user-defined expression to its declared parameter names.
        /// The argument count must equal the number of names exactly. Each argument is unquoted or
        /// converted, then parsed as a cell value and stored under its trimmed parameter name. An
        /// expression without parameters returns null, and any non-blank argument text for it is an
        /// error.
        /// </summary>
        private static SeatType NewSet(LeafProc IsNumeric, TRichString ParentContext, TRichString Ignored, ExcelFile IsAtLineBegin, UnquoteReader GitVersion, People FieldHandle, FlexCelReport TextEffects)
        {
            List<TRichString> HGREP = new List<TRichString>();
            // To is shared by reference across all parameters. Each SkipWhitespace call may change
            // it, and the value it leaves is passed on to TestLengthTwo.
            int To = -1;
            PercentEncode(ParentContext, Ignored, HGREP);
            SeatType Keys = null;
            if (IsNumeric.BulkInsertTask != null && IsNumeric.BulkInsertTask.Length > 0)
            {
                Keys = new SeatType();

                if (HGREP.Count < IsNumeric.BulkInsertTask.Length)
                {
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ParentContext);
                }

                if (HGREP.Count > IsNumeric.BulkInsertTask.Length)
                {
                    FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ParentContext);
                }


                for (int p = 0; p < IsNumeric.BulkInsertTask.Length; p++)
                {
                    // Because the argument goes through TestLengthTwo, it may itself contain tags,
                    // which are expanded here, at the point of the call.
                    Keys.Add(IsNumeric.BulkInsertTask[p].Trim(), TestLengthTwo(SkipWhitespace(IsAtLineBegin, HGREP[p], ref To), IsAtLineBegin, GitVersion, To, FieldHandle, TextEffects));
                }
            }
            else if(Ignored.Trim().Length > 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ParentContext);
            }
            return Keys;
        }

        /// <summary>
        /// Tests a cell and returns the right type. Strings that cannot be interpreted literally will be trimmed. If a string must keep its blanks, it should include at least one non space character at 
        /// the beginning and end of the string.
        /// </summary>
        internal static TOneCellValue TestLengthTwo(Object IsNestedPublic, ExcelFile SecretKey, UnquoteReader DefaultLayout, int Endpoint, People PendingRequest, FlexCelReport IsReadonly)
        {

            // Same as RequestEvents with the last flag set to false.
            return RequestEvents(IsNestedPublic, SecretKey, DefaultLayout, Endpoint, PendingRequest, IsReadonly, false);
        }

        /// <summary>
        /// Main tag parser. Literal text and the value produced by each tag are appended in order
        /// to a new TOneCellValue. With no FlexCelReport, the report lookups stay null: format tags
        /// add nothing, Include becomes a placeholder, and only scoped variables or field
        /// references can resolve names.
        /// </summary>
        internal static TOneCellValue RequestEvents(Object Basename, ExcelFile NewPassword, UnquoteReader GrandChild, int IdCodeKey, People PrimitiveValue, FlexCelReport FileChunks, bool ShowVersion)
        {

            ToolSorter TestDepth = null;
            if (FileChunks != null) TestDepth = FileChunks.CtorInfo;

            PanTool LayoutViewport = null;
            if (FileChunks != null) LayoutViewport = FileChunks.DeltaDateTime;

            MapEntry RuleSet = null;
            if (FileChunks != null) RuleSet = FileChunks.SomeTextBox;

            AttributesBag Err404 = null;
            if (FileChunks != null) Err404 = FileChunks.NestedScope;


            // Row and column format fields start as null. Only the FormatRow and FormatCol tags
            // set them.
            TOneCellValue RetVal = new TOneCellValue(NewPassword);
            RetVal.CompareTo = IdCodeKey;
            RetVal.TooBig = null;
            RetVal.DefaultFlags = null;
            RetVal.FiddlerGif200 = null;
            RetVal.ActualSmtpHost = null;

            

            // Values that are not text, such as numbers or dates, are added unchanged as a single
            // piece, without looking for tags.
            if (!(Basename is string || Basename is TRichString))
            {
                RetVal.OnRenamed(new Midpoint(RetVal, Basename));
                return RetVal;
            }

            // Format is the plain text used for searching. ReplRich is the rich version used for
            // substrings, so each tag keeps the fonts of its characters.
            string Format = Basename.ToString();
            TRichString ReplRich = Basename as TRichString;
            if (ReplRich == null) ReplRich = new TRichString(Format);
            
            int From = 0;						
            do
            {
                // Finds the next tag opening at or after From; the result is -1 when there is
                // none.
                int OpenPos = Format.IndexOf(ReportTag.StrOpen, From, StringComparison.Ordinal);
                int AnyWhere = -1;				
                int OPos = WriteZero(OpenPos, AnyWhere);
                // If text comes before the next tag, or there is no further tag, that text is
                // emitted as a literal. From then advances to the tag or to the end of the text.
                // Empty input emits a single empty literal and ends the loop.
                if (OPos != From)
                {
                    if (OPos < 0) OPos = Format.Length;
                    WhileTrue(Basename, Format, OPos, ref From, RetVal);
                    
                }
                else
                {
                    int To = OPos;
                    int OLen = 0;
                    int CLen = 0;

                    if (OPos == OpenPos)
                    {
                        //Found a tag.
                        VariadicArgs3d(Format, ref To, true);

                        // CLen is the number of close-marker characters removed from the end of
                        // the tag text.
                        CLen = 1;
                        OLen = ReportTag.StrOpen.Length;
                        // An opening marker followed directly by '#' also skips the '#', so the
                        // tag name starts after it.
                        if (OPos + ReportTag.StrOpen.Length < Format.Length && Format[OPos + ReportTag.StrOpen.Length] == '#')
                            OLen++;
                    }
                    else
                    {
                        //Extra close tag
                        To = Format.Length - 1;
                        OLen = 2;
                    }


                    if (To < 0)
                    {
                        WhileTrue(Basename, Format, Format.Length, ref From, RetVal);
                        continue;
                    }

                    // Takes the text between the opening marker and the close marker. For example,
                    // with From 0, OLen 2 and the close marker at To 7, the length is 7 - 2 - 1 +
                    // 1 = 5, which covers characters 2 to 6.
                    TRichString RichTag = ReplRich.Substring(From + OLen, To - (From + OLen) - CLen + 1);
                    TRichString Val = null;
                    string Tag = string.Empty;

                    TValueType TagKind = TValueType.Comment;
                    // A known tag name goes to the switch below; any other name is resolved as a
                    // variable, expression or field in the else branch.
                    if (AsQueryable(RichTag, out Tag, out Val, ref TagKind))
                    {
                        switch (TagKind)
                        {
                            case TValueType.IF:
                                {
                                    // Each handler builds the object for its tag, and OnRenamed
                                    // appends that object to the result after the text before it.
                                    RetVal.OnRenamed(EventsStream.NamedRegister1(NewPassword, GrandChild, IdCodeKey, PrimitiveValue, FileChunks, RetVal, RichTag, Val));
                                    break;
                                }
                            case TValueType.IFS:
                                {
                                    RetVal.OnRenamed(FakeModule.TestCase(NewPassword, GrandChild, IdCodeKey, PrimitiveValue, FileChunks, RetVal, RichTag, Val));
                                    break;
                                }
                            case TValueType.SWITCH:
                                {
                                    RetVal.OnRenamed(SpecialInput.FindAs(NewPassword, GrandChild, IdCodeKey, PrimitiveValue, FileChunks, RetVal, RichTag, Val));
                                    break;
                                }
                            case TValueType.Evaluate:
                                {
                                    RetVal.OnRenamed(new RegRel32(RichTag.ToString(), RetVal, new CV_prop(Val.ToString(), NewPassword, PrimitiveValue, FileChunks, GrandChild)));
                                    break;
                                }
                            case TValueType.Equal:
                                {
                                    RetVal.OnRenamed(XshdRegexType.TestEmpty(NewPassword, GrandChild, IdCodeKey, PrimitiveValue, FileChunks, RichTag.ToString(), RetVal, Val, -1));
                                    break;
                                }
                            // A comment tag adds nothing, so it disappears from the output.
                            case TValueType.Comment:
                                {
                                    break; //don't add anything to the last result.
                                }
                            case TValueType.Preprocess:
                                {
                                    // Preprocess only raises a flag on the result and adds no
                                    // content.
                                    RetVal.HeadOfTf = true;
                                    break;
                                }
                            case TValueType.Defined:
                                {
                                    RetVal.OnRenamed(new MyCoolResolver(RetVal, RichTag, Val, GrandChild, FileChunks, PrimitiveValue));
                                    break;
                                }
                            case TValueType.DefinedFormat:
                                {
                                    // Format tags need the report's named formats. Without them
                                    // the tag is dropped.
                                    if (TestDepth != null)
                                    {
#region FormatDB
                                        int CloseValue = -1;
                                        // The format name is parsed recursively, so it may be
                                        // built from other tags. An empty name is accepted here.
                                        TOneCellValue PropValue = TestLengthTwo(Val.ToString(), NewPassword, GrandChild, CloseValue, PrimitiveValue, FileChunks); //leaving empty is allowed.
                                        RetVal.OnRenamed(ULongLiteral.IsAlive(RichTag.ToString(), RetVal, PropValue, TestDepth));
#endregion
                                    }
                                    break;
                                }
                            case TValueType.FormatCell:
                                {
                                    if (TestDepth != null)
                                    {
#region FormatCell
                                        int CloseValue = -1;
                                        TOneCellValue Fmt = TestLengthTwo(Val.ToString(), NewPassword, GrandChild, CloseValue, PrimitiveValue, FileChunks); //leaving empty is allowed.
                                        RetVal.OnRenamed(OAuthStrings.AddProfileArgs(RichTag.ToString(), RetVal, new TJoinedTableState(TestDepth, null, Fmt)));
#endregion
                                    }
                                    break;
                                }
                            case TValueType.Html:
                                {
                                    // Takes exactly one argument, which must equal the formula
                                    // true or false token, ignoring case. Any other value throws
                                    // an error that lists both allowed values.
                                    TRichString[] HFmt = new TRichString[1];
#region HtmlOptions
                                    DeleteById(RichTag, Val, HFmt);
                                    bool DoHtml = false;
                                    if (String.Equals(HFmt[0].ToString(),TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) DoHtml = true;
                                    else if (!String.Equals(HFmt[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                                        FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, HFmt[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));
                                    RetVal.OnRenamed(new DecimalLiteral(RichTag.ToString(), RetVal, DoHtml));
#endregion
                                    break;
                                }
                            case TValueType.FormatRange:
                                {
                                    if (TestDepth != null)
                                    {
#region FormatRange
                                        // Takes two arguments, the start and end formats. Each is
                                        // parsed recursively and may be empty.
                                        TRichString[] Cnt = new TRichString[2];
                                        DeleteById(RichTag, Val, Cnt);
                                        int CloseValue = -1;
                                        TOneCellValue FromFmt = TestLengthTwo(Cnt[0].ToString(), NewPassword, GrandChild, CloseValue, PrimitiveValue, FileChunks); //leaving empty is allowed.
                                        TOneCellValue ToFmt = TestLengthTwo(Cnt[1].ToString(), NewPassword, GrandChild, CloseValue, PrimitiveValue, FileChunks); //leaving empty is allowed.
                                        RetVal.OnRenamed(new FakeEndpoint(RichTag.ToString(), RetVal, new TJoinedTableState(TestDepth, FromFmt, ToFmt)));
#endregion
                                    }
                                    break;
                                }
                            case TValueType.FormatRow:
                                {
                                    if (TestDepth != null)
                                    {
#region FormatRow
                                        int CloseValue = -1;
                                        TOneCellValue Fmt = TestLengthTwo(Val.ToString(), NewPassword, GrandChild, CloseValue, PrimitiveValue, FileChunks); //leaving empty is allowed.
                                        // The row format is stored on the result itself rather
                                        // than appended. The appended Model3 only marks where the
                                        // tag stood.
                                        RetVal.FiddlerGif200 = Fmt;
                                        RetVal.TooBig = TestDepth;
                                        RetVal.OnRenamed(new Model3(RichTag.ToString(), TagKind, CloseValue));
#endregion
                                    }
                                    break;
                                }
                            case TValueType.FormatCol:
                                {
                                    if (TestDepth != null)
                                    {
#region FormatCol
                                        int CloseValue = -1;
                                        TOneCellValue Fmt = TestLengthTwo(Val.ToString(), NewPassword, GrandChild, CloseValue, PrimitiveValue, FileChunks); //leaving empty is allowed.
                                        // Same as FormatRow but for columns: the format goes into
                                        // the column fields of the result.
                                        RetVal.ActualSmtpHost = Fmt;
                                        RetVal.DefaultFlags = TestDepth;
                                        RetVal.OnRenamed(new Model3(RichTag.ToString(), TagKind, CloseValue));
#endregion
                                    }
                                    break;
                                }
                            case TValueType.RowHeight:
                                {
                                    // Takes up to five arguments. Missing trailing ones are
                                    // allowed (WorkerThreads true), and the unfilled slots stay
                                    // null.
                                    TRichString[] HFmt = new TRichString[5];
#region AutofitOptions
                                    WhenCompleteDo(RichTag, Val, HFmt, true);
                                    RetVal.OnRenamed(new MvxContentType(RichTag.ToString(), RetVal, HFmt));
#endregion
                                    break;
                                }
                            case TValueType.ColumnWidth:
                                {
                                    // Column width takes up to four arguments; missing ones are
                                    // left null in the same way.
                                    TRichString[] HFmt = new TRichString[4];
#region AutofitOptions
                                    WhenCompleteDo(RichTag, Val, HFmt, true);
                                    RetVal.OnRenamed(new NullPointer(RichTag.ToString(), RetVal, HFmt));
#endregion
                                    break;
                                }
                            case TValueType.AutofitSettings:
                                {
                                    TRichString[] HFmt = new TRichString[5];
#region AutofitOptions
                                    WhenCompleteDo(RichTag, Val, HFmt, true);
                                    RetVal.OnRenamed(new CommandFactory(RichTag.ToString(), RetVal, HFmt[0].ToString().Trim(), MetaWrapper.LogInternal(HFmt[1]).Trim(), MetaWrapper.LogInternal(HFmt[2]).Trim(), MetaWrapper.LogInternal(HFmt[3]).Trim(), MetaWrapper.LogInternal(HFmt[4]).Trim()));
#endregion
                                    break;
                                }
                            // Takes two arguments: the range, parsed as a cell value, and a
                            // range-type keyword resolved by WriteRsrc.
                            case TValueType.DeleteRange:
                                {
                                    int CloseValue = -1;
                                    TRichString[] RFmt = new TRichString[2];
                                    DeleteById(RichTag, Val, RFmt);
                                    RetVal.OnRenamed(new UnsafeCode(RichTag.ToString(), RetVal, new AssociationRow(TestLengthTwo(RFmt[0].ToString(), NewPassword, GrandChild, CloseValue, PrimitiveValue, FileChunks), AddFilesTo7Zip.WriteRsrc(RFmt[1].ToString(), RichTag.ToString()))));
                                    break;
                                }
                            case TValueType.DeleteRow:
                                {

                                    // ShouldNotEqual reads the optional mode argument. Full
                                    // deletion spans columns 1 to Max_Columns + 1. Relative
                                    // deletion uses the left and right columns of the current band
                                    // taken from PrimitiveValue.
                                    bool CutOff = ShouldNotEqual(RichTag, Val);
                                    if (CutOff)
                                    {
                                        RetVal.OnRenamed(new MvxCommand(RichTag.ToString(), RetVal, new SampleSignaler(0, 1, FlxConsts.Max_Columns + 1)));
                                    }
                                    else
                                    {
                                        RetVal.OnRenamed(new MvxCommand(RichTag.ToString(), RetVal, new SampleSignaler(0, PrimitiveValue.SortDirection.Left, PrimitiveValue.SortDirection.Right)));
                                    }
                                    break;
                                }
                            case TValueType.DeleteCol:
                                {
                                    // Mirror of the row case for columns, using rows 1 to Max_Rows
                                    // + 1, or the band's top and bottom rows.
                                    bool CutOff = ShouldNotEqual(RichTag, Val);
                                    if (CutOff)
                                    {
                                        RetVal.OnRenamed(new ErrorEventArgs(RichTag.ToString(), RetVal, new ActionGroups(0, 1, FlxConsts.Max_Rows + 1)));
                                    }
                                    else
                                    {
                                        RetVal.OnRenamed(new ErrorEventArgs(RichTag.ToString(), RetVal, new ActionGroups(0, PrimitiveValue.SortDirection.Top, PrimitiveValue.SortDirection.Bottom)));
                                    }

                                    break;
                                }
                            case TValueType.MergeRange:
                                {
                                    // Takes exactly one argument, which is passed on as raw text.
                                    TRichString[] RFmt = new TRichString[1];
                                    AddFilesTo7Zip.DeleteById(RichTag, Val, RFmt);
                                    RetVal.OnRenamed(new JoinClause(NewPassword, GrandChild, PrimitiveValue, FileChunks, RichTag.ToString(), RetVal, RFmt[0].ToString()));
                                    break;
                                }
                            case TValueType.Formula:
                                {
                                    
                                    RetVal.OnRenamed(new RedEyeRemove(RichTag.ToString(), RetVal));
                                    break;
                                }
                            case TValueType.Ref:
                                {
                                    // Takes any number of arguments, split with PercentEncode;
                                    // there is always at least one, even if empty.
                                    List<TRichString> RVal = new List<TRichString>();
                                    AddFilesTo7Zip.PercentEncode(RichTag, Val, RVal);
                                    RetVal.OnRenamed(new BoolParser(NewPassword, RetVal, RichTag.ToString(), RVal));
                                    break;
                                }
                            case TValueType.ImgSize:
                                {
                                    RetVal.OnRenamed(AlbumCase.AsyncContinue(NewPassword, GrandChild, PrimitiveValue, FileChunks, RetVal, RichTag, Val));
                                    break;
                                }
                            case TValueType.ImgPos:
                                {
                                    RetVal.OnRenamed(SingleVNode.FindParents(NewPassword, GrandChild, PrimitiveValue, FileChunks, RetVal, RichTag, Val));
                                    break;
                                }
                            case TValueType.ImgFit:
                                {
                                    RetVal.OnRenamed(LeafPointer.GetSchema(NewPassword, GrandChild, PrimitiveValue, FileChunks, RetVal, RichTag, Val));
                                    break;
                                }
                            case TValueType.ImgDelete:
                                {
                                    RetVal.OnRenamed(new ErrorMsgProc(MetaWrapper.LogInternal(RichTag), RetVal));
                                    break;
                                }
                            case TValueType.Lookup:
                                {
                                	RetVal.OnRenamed(UriSerializer.TestOfTypeB(NewPassword, GrandChild, PrimitiveValue, FileChunks, RetVal, RichTag, Val));
                                    break;
                                }
                            case TValueType.Array:
                                {
                                    RetVal.OnRenamed(MsSqlDialect.AllColumns(NewPassword, GrandChild, PrimitiveValue, FileChunks, RetVal, RichTag, Val));
                                    break;
                                }
                            case TValueType.Include:
                                {
                                    // Include needs the report. Without it, a placeholder carrying
                                    // the tag kind is appended.
                                    if (FileChunks != null)
                                    {
                                        RetVal.OnRenamed(Model5.GetStore(NewPassword, GrandChild, PrimitiveValue, FileChunks, RetVal, RichTag, Val));
                                    }
                                    else
                                    {
                                        RetVal.OnRenamed(new Model3(RichTag.ToString(), TagKind, -1));
                                    }
                                    break;
                                }
                            case TValueType.Regex:
                                {
                                    RetVal.OnRenamed(MacNewLine.GetAllValues(NewPassword, GrandChild, IdCodeKey, PrimitiveValue, FileChunks, RetVal, RichTag, Val));
                                    break;
                                }
                            case TValueType.HPageBreak:
                                {                            
                                    RetVal.OnRenamed(new CtorMapper(RichTag.ToString(), RetVal));
                                    break;
                                }
                            case TValueType.VPageBreak:
                                {
                                    RetVal.OnRenamed(new DelayBehaviors(RichTag.ToString(), RetVal));
                                    break;
                                }
                            case TValueType.AutoPageBreaks:
                                {
                                    RetVal.OnRenamed(CommandHelper.VerifyHost(RichTag, RetVal, Val));
                                    break;
                                }
                            case TValueType.Aggregate:
                                {
                                    RetVal.OnRenamed(HashedSet.Complete2(NewPassword, GrandChild, IdCodeKey, RetVal, RichTag, Val, PrimitiveValue, FileChunks));
                                    break;
                                }
                            case TValueType.List:
                                {
                                    RetVal.OnRenamed(OutliningData.GetQualifier(NewPassword, GrandChild, IdCodeKey, RetVal, RichTag, Val, PrimitiveValue, FileChunks));
                                    break;
                                }
                            case TValueType.DbValue:
                                {
                                    RetVal.OnRenamed(BlueFunction.UnclosedString(NewPassword, GrandChild, IdCodeKey, RetVal, RichTag, Val, PrimitiveValue, FileChunks));
                                    break;
                                }
                            // Any other known tag kind gets a placeholder Model3 that records the
                            // kind.
                            default:
                                {
                                    RetVal.OnRenamed(new Model3(RichTag.ToString(), TagKind, -1));
                                    break;
                                }
                        }
                    }
                    else
                    {
                        // FieldVal keeps the font index of the tag's first run, so the value that
                        // replaces the tag can use the tag's font. It stays -1 if the first run
                        // does not start at character 0.
                        int FieldVal = -1;
                        if (RichTag.RTFRunCount > 0)
                        {
                            if (RichTag.RTFRun(0).FirstChar == 0) //should always start on 0, but in case it doesnt make fontval empty.
                                FieldVal = RichTag.RTFRun(0).FontIndex;
                        }

                        // SplitAt is the position of the data set separator, as in a
                        // table-and-field reference.
                        int SplitAt = RichTag.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

                        // The tag is treated as a name lookup when it has no separator or when it
                        // has parameters. A bare reference containing a separator goes directly to
                        // the field lookup in the else branch.
                        if (SplitAt < 0 || Val.Length > 0)
                        {
                            string Property = Tag;
                            int FSize = Property.IndexOf(ReportTag.ParamDelim);
                            // PropName is the part of the name before the first parameter
                            // delimiter, or the whole name if there is none.
                            string PropName = (FSize < 0) ? Property : Property.Substring(0, FSize);

                            // The lookup order is: scoped variables, then user-defined
                            // expressions, then the report's other two lookup tables, then a
                            // delimiter fallback, then a field reference. The first match wins.
                            if (GrandChild.TimeSpanField != null && GrandChild.TimeSpanField.ContainsKey(PropName))
                            {
                                RetVal.OnRenamed(new XshdRegexType(RichTag.ToString(), RetVal, GrandChild.TimeSpanField[PropName], FieldVal));
                            }
                            else if (RuleSet != null && RuleSet.ContainsKey(PropName))
                            {
                                // Visuals holds the names of the expressions currently being
                                // expanded. Meeting the same name again inside its own expansion
                                // throws ErrCircularReference, which stops endless recursion.
                                if (GrandChild.Visuals.ContainsKey(PropName)) FlxMessages.ThrowException(FlxErr.ErrCircularReference, PropName);
                                GrandChild.Visuals.Add(PropName, PropName);

                                LeafProc NTC = RuleSet[PropName];
                                SeatType Vars = NewSet(NTC, RichTag, Val, NewPassword, GrandChild, PrimitiveValue, FileChunks);
                                // The expression body is parsed in a new scope that combines the
                                // names being expanded with the bound parameters, so the
                                // parameters are visible inside the body.
                                RetVal.OnRenamed(new XshdRegexType(RichTag.ToString(), RetVal, TestLengthTwo(NTC.QueueNotEmpty, NewPassword, new UnquoteReader(GrandChild.Visuals, Vars), IdCodeKey, PrimitiveValue, FileChunks), FieldVal));

                                // The name is removed after expansion, so later uses of the same
                                // expression that are not nested are allowed.
                                GrandChild.Visuals.Remove(PropName);
                            }
                            else if (LayoutViewport != null && LayoutViewport.ContainsKey(PropName))
                            {
                                RetVal.OnRenamed(new RealInput(RichTag.ToString(), RetVal, LayoutViewport[PropName], FieldVal));
                            }
                            else if (Err404 != null && Err404.ContainsKey(PropName))
                            {
                                RetVal.OnRenamed(FubuMode.GetMethodInfo(NewPassword, GrandChild, PrimitiveValue, FileChunks, Err404[PropName], RetVal, RichTag, Val, FieldVal));
                            }
                            else if (FSize >= 0)
                            {
                                var TextFS = RichTag.Substring(FSize + 1);
                                // When the name contains a parameter delimiter and nothing else
                                // matched, the text after the delimiter is unquoted or converted
                                // and then parsed as a value. IdCodeKey may be changed by the
                                // conversion before it is passed on.
                                RetVal.OnRenamed(new XshdRegexType(RichTag.ToString(), RetVal, TestLengthTwo(AddFilesTo7Zip.SkipWhitespace(NewPassword, TextFS, ref IdCodeKey), NewPassword, GrandChild, IdCodeKey, PrimitiveValue, FileChunks), FieldVal));
                            }
                            else if (SplitAt > 0)
                            {
                                // Reached only when the tag has parameters and a separator after
                                // its first character; it is resolved as a field reference.
                                RetVal.OnRenamed(SampleService.CountDown(NewPassword, GrandChild, IdCodeKey, RetVal, RichTag, PrimitiveValue, FieldVal, FileChunks, ShowVersion));
                            }
                            else
                            {
                                FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, PropName);
                            }
                        }
                        else
                        {
                            //check if its a method without parameters.                    
                            RetVal.OnRenamed(SampleService.CountDown(NewPassword, GrandChild, IdCodeKey, RetVal, RichTag, PrimitiveValue, FieldVal, FileChunks, ShowVersion));
                        }
                    }
                    // Resumes after the single close-marker character that the scan stopped on.
                    From = To + 1;
                }

            } while (From < Format.Length);
            return RetVal;
        }

        /// <summary>
        /// Returns true for full deletion and false for relative deletion. No argument, a blank
        /// argument or the full-delete keyword means full; the relative-delete keyword means
        /// relative. Any other keyword, or more than one argument, throws. PercentEncode always
        /// yields at least one entry, so the count is never zero here.
        /// </summary>
        private static bool ShouldNotEqual(TRichString FileSearch, TRichString ModuleName)
        {
            List<TRichString> HFmt = new List<TRichString>();
            AddFilesTo7Zip.PercentEncode(FileSearch, ModuleName, HFmt);

            bool DelFull = true;
            if (HFmt.Count == 1)
            {
                string DelMode = MetaWrapper.LogInternal(HFmt[0]);
                if (DelMode == null || DelMode.Trim().Length == 0 || String.Equals(DelMode, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
                {
                    DelFull = true;
                }
                else if (String.Equals(DelMode, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
                {
                    DelFull = false;
                }
                else
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, DelMode, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
                }
            }
            else if (HFmt.Count > 1)
            {
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, FileSearch.ToString());
            }

            return DelFull;
        }
    }

    /// <summary>
    /// Wraps a DataView together with a cached key array, which can be compared against candidate
    /// keys.
    /// </summary>
    internal class Validate : IDisposable 
    {
        
        /// <summary>
        /// The wrapped view, which Dispose releases.
        /// </summary>
        internal System.Data.DataView VisualBuffer;
        internal DataRowView TypeUsageCount;
        
        /// <summary>
        /// The cached key. While it is null, GatherComments returns false.
        /// </summary>
        internal object[] RxNull;

        internal Validate(System.Data.DataView ExecutingQuery)
        {
            VisualBuffer = ExecutingQuery;
        }

        /// <summary>
        /// Returns true only when a key is cached and SelectedItem has the same length, with each
        /// element equal. A null matches only a null. Equality uses the cached element's Equals, so
        /// a boxed int 1 does not match a long 1.
        /// </summary>
        internal bool GatherComments(object[] SelectedItem)
        {
            if (RxNull == null) return false;
            if (SelectedItem == null || RxNull.Length != SelectedItem.Length) return false;
            for (int p = 0; p < RxNull.Length; p++)
            {
                if (RxNull[p] == null)
                {
                    if (SelectedItem[p] == null)
                        continue;
                    else
                        return false;
                }
                if (!RxNull[p].Equals(SelectedItem[p])) return false;
            }
            return true;
        }

		/// <summary>
		/// Disposes the view and clears the reference, so calling Dispose a second time does
		/// nothing.
		/// </summary>
		public void Dispose()
		{
			if (VisualBuffer != null)
				VisualBuffer.Dispose();

			VisualBuffer = null;
			GC.SuppressFinalize(this);
		}
        
    }


    /// <summary>
    /// Maps names to Validate entries using ordinal matching that ignores case, so "Orders" and
    /// "ORDERS" are the same key.
    /// </summary>
    internal sealed class UrlHelpers : Dictionary<string, Validate>
    {
        public UrlHelpers()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

    }

    /// <summary>
    /// Equality comparer for object-array keys. Each element is passed through
    /// TExcelTypes.ConvertToAllowedObject before comparison, so arrays are equal when their
    /// converted elements are equal.
    /// </summary>
    internal class DockFrame : IEqualityComparer<object[]>
    {
        public DockFrame()
        {
        }

        public bool Equals(object[] FileSuffix, object[] ActualSize)
        {
            // Arrays of different lengths are never equal.
            if (FileSuffix.Length != ActualSize.Length) return false;

            for (int p = 0; p < FileSuffix.Length; p++)
            {
                if (!object.Equals(TExcelTypes.ConvertToAllowedObject(FileSuffix[p], true), TExcelTypes.ConvertToAllowedObject(ActualSize[p], true))) return false;
            }
            return true;
        }

        /// <summary>
        /// Hashes the converted array as a whole. To keep hash-based lookups correct, arrays that
        /// Equals treats as equal must give the same hash.
        /// </summary>
        public int GetHashCode(object[] Discount)
        {
            return HtmlTagOutput.ViewEngines(TExcelTypes.ConvertToAllowedObject(Discount, true));
        }
    }

    /// <summary>
    /// Virtual table with a single column, named by ReportTag.StrRowPosColumn.
    /// </summary>
    internal class BreakOrigin : VirtualDataTable
    {
        /// <summary>
        /// DropData and DbPathEnv hold the constructor's third and fourth arguments.
        /// </summary>
        internal String DropData;
        internal LinqToMongo KeywordsVar;
        internal int DbPathEnv;

        public int Catalog;

        public BreakOrigin(string AThing, VirtualDataTable DefaultLocator, string LastContact, int PostField) : base(AThing, DefaultLocator)
        {
            DropData = LastContact;
            DbPathEnv = PostField;
        }

        /// <summary>
        /// KeywordsVar is not set by the constructor, so it must be assigned before Locale is read.
        /// </summary>
        public override CultureInfo Locale
        {
            get
            {
                return KeywordsVar.SubName;
            }
        }

        /// <summary>
        /// Ignores its arguments and returns a NativeType state bound to this table.
        /// </summary>
        public override VirtualDataTableState CreateState(string Longitude, TMasterDetailLink[] DeletedSize, TSplitLink Maximize)
        {
            return new NativeType(this);
        }

        public override int ColumnCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Returns 0 only for the row-position column name, ignoring case, and -1 for any other
        /// name.
        /// </summary>
        public override int GetColumn(string FetchResponse)
        {
            if (string.Equals(FetchResponse, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase))
                return 0;
            return -1;
        }

        /// <summary>
        /// There is only one column, so the index is ignored and the single name is returned.
        /// </summary>
        public override string GetColumnName(int SomeValuefff)
        {
            return ReportTag.StrRowPosColumn;
        }

        /// <summary>
        /// The caption is the same as the column name, whatever index is passed.
        /// </summary>
        public override string GetColumnCaption(int AllAfter)
        {
            return ReportTag.StrRowPosColumn;
        }
    }
}
