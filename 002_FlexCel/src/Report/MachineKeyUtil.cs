/*
 * Parses the text of a report template cell into a TOneCellValue made of pieces. TryMove walks the
 * text: literal runs between tags become constant pieces through GetHeight. For each tag it finds
 * the end with CtorsCache, splits name from parameters with ToLines, and classifies the name with
 * ReportTag.TryGetTag. Known tag kinds go to per-kind builders. Other names are looked up in local
 * parameters, then in the report's definition and value tables, before falling back to a default
 * value or a dotted data reference. Parameter lists are split by GetQueryByName or WriteJsonDates,
 * and nested values are built by recursive ReadCallback calls.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    internal static class MachineKeyUtil
    {
        /// <summary>
        /// Picks the earlier of two search positions where a negative value means "not found": (5,
        /// 3) gives 3, (5, -1) gives 5, (-1, 7) gives 7, and two negatives give -1.
        /// </summary>
        internal static int TestRename(int Partitions, int TopMessage)
        {
            if (Partitions >= 0)
            {
                if (TopMessage >= 0) 
                {
                    return Math.Min(Partitions, TopMessage);
                }

                return Partitions;
            }


            if (TopMessage >= 0)
            {
                return TopMessage;
            }

            return -1;
        }

        /// <summary>
        /// Adds the literal slice of UrlPath from the cursor HasPublicKey up to, but not including,
        /// TimeToLive as a constant piece of PublicBlobName, then moves the cursor to TimeToLive.
        /// TimeToLive must not be below the cursor.
        /// </summary>
        private static void GetHeight(Object StringValue, String UrlPath, int TimeToLive, ref int HasPublicKey, TOneCellValue PublicBlobName)
        {
            // The length is end minus start, so cursor 3 and end 8 take the characters at 3 to 7.
            object ExprS = UrlPath.Substring(HasPublicKey, TimeToLive - HasPublicKey);

            // When the source is rich text, the piece is rebuilt from the plain slice together
            // with the source and the start offset, rather than kept as a plain string.
            TRichString cs = StringValue as TRichString;
            if (cs != null)
            {
                ExprS = new TRichString((string)ExprS, cs, HasPublicKey);
            }

            PublicBlobName.ResolveUsing(new Thoroughfare(PublicBlobName, ExprS));
            // Moving the caller's cursor is what lets TryMove's loop continue after the literal;
            // without it the same text would be emitted again.
            HasPublicKey = TimeToLive;
        }

        /// <summary>
        /// Advances NextCommandId from its current value to the end of one argument or one tag.
        /// Quoted text and anything inside parentheses is skipped, and nested tag markers are
        /// counted only outside parentheses. With IsHideBySig false, it stops on a ParamDelim at
        /// top level or at the end of the string. With IsHideBySig true, it stops where the close
        /// marker that balances the first open marker begins. The index is left on the delimiter or
        /// close marker, not past it.
        /// </summary>
        internal static void CtorsCache(String SelectionLayer, ref int NextCommandId, bool IsHideBySig)
        {
            // OpenBrackets counts open tag markers, OpenParen counts parentheses and Text is true
            // while inside quotes. They all start from zero, whatever the starting index.
            int OpenBrackets = 0;
            int OpenParen = 0;
            bool Text = false;

            // Reaching the end leaves NextCommandId equal to the length, which callers treat as
            // "last argument".
            while (NextCommandId < SelectionLayer.Length)
            {
                // A quote opens text; inside text, a doubled quote is an escaped quote, and a
                // single quote closes the text.
                if (SelectionLayer[NextCommandId] == ReportTag.StrQuote)
                {
                    if (!Text)
                    {
                        Text = true;
                    }
                    else if (NextCommandId + 1 < SelectionLayer.Length && SelectionLayer[NextCommandId + 1] == ReportTag.StrQuote)
                    {
                        // Skips the second quote of a pair, so in "a""b" the text stays open and
                        // only the final quote closes it.
                        NextCommandId++;
                    }
                    else
                    {
                        Text = false;
                    }
                }
                else if (!Text)
                {
                    // Parentheses are only counted outside quoted text, so a "(" inside a string
                    // literal does not unbalance the scan.
                    if (SelectionLayer[NextCommandId] == ReportTag.StrOpenParen)
                    {
                        OpenParen++;
                    }
                    else if (SelectionLayer[NextCommandId] == ReportTag.StrCloseParen)
                    {
                        OpenParen--;
                        // A close parenthesis with no matching open one throws at once, reporting
                        // the character and its index.
                        if (OpenParen < 0)
                        {
                            FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, SelectionLayer[NextCommandId], NextCommandId, SelectionLayer);
                        }
                    }
                    else if (OpenParen == 0)
                    {
                        // IndexOf from the current index returns the current index only when the
                        // multi-character marker starts exactly here, so this tests for a marker
                        // at this position.
                        if (SelectionLayer.IndexOf(ReportTag.StrOpen, NextCommandId, StringComparison.Ordinal) == NextCommandId)
                        {
                            OpenBrackets++;
                        }
                        else if (SelectionLayer.IndexOf(ReportTag.StrClose, NextCommandId, StringComparison.Ordinal) == NextCommandId && OpenBrackets > 0)
                        {
                            OpenBrackets--;
                            // In tag mode, returning to depth zero means the outer tag is closed,
                            // and the index stays on the first character of its close marker.
                            if ((OpenBrackets == 0)& IsHideBySig)
                            {
                                break;
                            }
                            if (OpenBrackets < 0)
                            {
                                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, NextCommandId, SelectionLayer);
                            }
                        }
                        else if (OpenBrackets == 0 && SelectionLayer[NextCommandId] == ReportTag.ParamDelim)
                        {
                            break;
                        }
                    }
                }

                NextCommandId++;
            }

            // The checks run after the scan, so a string, parenthesis or tag left open at the end
            // of the text raises its own error.
            if (Text)
            {
                FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, SelectionLayer);
            }
            
            if (OpenParen > 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, SelectionLayer);
            }
            
            // In tag mode, a tag that never closes is reported here rather than returning an
            // index.
            if (OpenBrackets > 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrMissingEOT, SelectionLayer);
            }
        }

        #region Helper Functions
        /// <summary>
        /// Strips one pair of surrounding quotes, so a bare "" gives the empty text. Null passes
        /// through.
        /// </summary>
        internal static TRichString CreateIfNeeded(TRichString CustomType)
        {
            if (CustomType == null) return CustomType;
            // Requiring two or more characters keeps a lone quote from counting as both the
            // opening and the closing quote.
            if (CustomType.Length >= 2 && CustomType[0] == ReportTag.StrQuote && CustomType[CustomType.Length - 1] == ReportTag.StrQuote)
            {
                return CustomType.Substring(1, CustomType.Length - 2);
            }
            return CustomType;
        }

        /// <summary>
        /// Turns one argument's text into a value: null stays null, and a quoted argument returns
        /// the text between the quotes with no other change. Anything else goes to
        /// MidName.ConvertString, which may update ContinueLabel; callers then pass that value on
        /// to ReadCallback.
        /// </summary>
        internal static object ParseType(ExcelFile MidName, TRichString WebsiteUrl, ref int ContinueLabel)
        {
            if (WebsiteUrl == null) return null;
            if (WebsiteUrl.Length >= 2 && WebsiteUrl[0] == ReportTag.StrQuote && WebsiteUrl[WebsiteUrl.Length - 1] == ReportTag.StrQuote)
            {
                return WebsiteUrl.Substring(1, WebsiteUrl.Length - 2);
            }
            return MidName.ConvertString(WebsiteUrl, ref ContinueLabel);
        }

        /// <summary>
        /// Splits tag text such as " if(a;b) " into the trimmed, upper-cased name "IF" and the
        /// parameter text "a;b". Text with no "(" gives the whole text upper-cased and empty
        /// parameters.
        /// </summary>
        internal static void ToLines(TRichString NullableGuid, out string NumberScanned, out TRichString IsModifiable)
        {
            string Cad = NullableGuid.ToString();
            // Only the first "(" counts, so nested parentheses stay inside the parameter text.
            int OpenParen = Cad.IndexOf(ReportTag.StrOpenParen);

            // With no parenthesis the whole text becomes the name.
            if (OpenParen < 0) OpenParen = Cad.Length;

            NumberScanned = Cad.Substring(0, OpenParen).Trim().ToUpperInvariant();
            IsModifiable = new TRichString();
            // At least one character must follow the "(": for "X(", index 1 plus 1 is not below
            // length 2, so the parameters stay empty and the name is "X".
            if (OpenParen + 1 < Cad.Length)
            {
                IsModifiable = NullableGuid.Substring(OpenParen).Trim();
                // The slice always starts with "(", so in practice the trailing ")" decides. For
                // "a(b)c" it fails, and the untrimmed, original-case text becomes the name with no
                // parameters.
                if (IsModifiable[0] != ReportTag.StrOpenParen || IsModifiable[IsModifiable.Length - 1] != ReportTag.StrCloseParen)
                {
                    NumberScanned = Cad;
                    IsModifiable = new TRichString();
                    return;
                }
                // Drops the outer parentheses, keeping the text between them as the parameters.
                IsModifiable = IsModifiable.Substring(1, IsModifiable.Length - 2);
            }
        }

        /// <summary>
        /// Splits the tag with ToLines and reports whether its name is a known tag kind, storing
        /// that kind in FastModInsert.
        /// </summary>
        private static bool ReleaseObject(TRichString ButtonText, out string AssignToken, out TRichString Channels, ref TValueType FastModInsert)
        {
            ToLines(ButtonText, out AssignToken, out Channels);
            return ReportTag.TryGetTag(AssignToken, out FastModInsert);
        }

        /// <summary>
        /// Fixed-count split in which fewer or more arguments than CartSuppliers has slots is an
        /// error.
        /// </summary>
        internal static void GenLetFnInits(TRichString HttpConflict, TRichString MaxPoolSize, TRichString[] CartSuppliers)
        {
            GetQueryByName(HttpConflict, MaxPoolSize, CartSuppliers, false);
        }

        /// <summary>
        /// Fills each slot of DBDatabase with one top-level argument of ExitFlag. Fewer arguments
        /// throw ErrMissingArgs unless ResultType is true, in which case the remaining slots keep
        /// their prior contents. Extra arguments throw ErrTooMuchArgs. Empty text yields one empty
        /// argument.
        /// </summary>
        internal static void GetQueryByName(TRichString MappedId, TRichString ExitFlag, TRichString[] DBDatabase, bool ResultType)
        {
            int CurrentIndex = 0;

            for (int i = 0; i < DBDatabase.Length; i++)
            {
                int LastIndex = CurrentIndex;
                // Each call moves the cursor to the next delimiter or to the end. For "a;b" it
                // stops at 1, then at 3.
                CtorsCache(ExitFlag.ToString(), ref CurrentIndex, false);
                // A cursor past the length means the previous argument already reached the end.
                // For "a;b" with three slots, the third pass starts at 4, which is above the
                // length of 3.
                if (CurrentIndex > ExitFlag.Length)
                {
                    if (ResultType)
                    {
                        return;
                    }
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, MappedId.ToString());
                }

                // The slice runs from the argument start up to the delimiter, excluding it.
                DBDatabase[i] = ExitFlag.Substring(LastIndex, CurrentIndex - LastIndex);
                // Steps over the delimiter so the next argument starts after it.
                CurrentIndex++;
            }

            // A cursor still inside the text means more arguments remain. For "a;b;c" with two
            // slots the cursor is 4, below the length of 5.
            if (CurrentIndex < ExitFlag.Length)
            {
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, MappedId.ToString());
            }
        }

        /// <summary>
        /// Splits every top-level argument into RoutePattern, with no count limit. There is always
        /// at least one part: "" gives [""], "a;b" gives ["a","b"], and "a;" gives ["a",""].
        /// </summary>
        internal static void WriteJsonDates(TRichString FormsService, TRichString EmailAddress, List<TRichString> RoutePattern)
        {
            int CurrentIndex = 0;

            do
            {
                int LastIndex = CurrentIndex;
                CtorsCache(EmailAddress.ToString(), ref CurrentIndex, false);

                // After the trailing delimiter of "a;", the cursor is 2, equal to the length, so
                // an empty final argument is still added before the loop ends at 3.
                if (CurrentIndex <= EmailAddress.Length)
                {
                    RoutePattern.Add(EmailAddress.Substring(LastIndex, CurrentIndex - LastIndex));
                }
                CurrentIndex++;
            } while (CurrentIndex <= EmailAddress.Length);
        }
        #endregion Helper Functions

        /// <summary>
        /// Maps a range-type keyword, compared case-insensitively, to its SortHelpers value. Any
        /// other keyword throws ErrUnknownRangeType, reporting both the keyword and the tag text in
        /// BagType.
        /// </summary>
        internal static SortHelpers ReadUInt8(string ExpiresUtc, string BagType)
        {
            if (string.Equals(ExpiresUtc, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return SortHelpers.GlobalMsgId;
            if (string.Equals(ExpiresUtc, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return SortHelpers.PageToken;
            if (string.Equals(ExpiresUtc, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return SortHelpers.NoSpec;
            if (string.Equals(ExpiresUtc, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return SortHelpers.QueryProcess;
            if (string.Equals(ExpiresUtc, ReportTag.StrDontInsertRanges, StringComparison.OrdinalIgnoreCase)) return SortHelpers.Alignment3;

            FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, ExpiresUtc, BagType);
            return SortHelpers.SubDelimeters;
        }

        /// <summary>
        /// Binds each parameter name declared in ImageAlign.DefaultHost to the evaluated value of
        /// the matching argument in HadErrors. The argument count must equal the parameter count.
        /// With no declared parameters, the result is null and any non-blank argument text is an
        /// error.
        /// </summary>
        private static EventSourced ApplyDefaults(SimpleFactory ImageAlign, TRichString ReleaseDate, TRichString HadErrors, ExcelFile SendCalls, LeafAlias GrandChild, MyResources FlushCount, FlexCelReport WatermarkColor)
        {
            List<TRichString> Parts = new List<TRichString>();
            // One LastOperator is shared across all arguments: ParseType may update it and
            // ReadCallback then receives its current value.
            int LastOperator = -1;

            WriteJsonDates(ReleaseDate, HadErrors, Parts);
            EventSourced oerReplacements = null;

            if (ImageAlign.DefaultHost != null && ImageAlign.DefaultHost.Length != 0)
            {
                oerReplacements = new EventSourced();
                // Both counts are checked before any argument is evaluated, so a count mismatch
                // throws without building partial bindings.
                if (Parts.Count < ImageAlign.DefaultHost.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ReleaseDate.ToString());
                if (Parts.Count > ImageAlign.DefaultHost.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ReleaseDate.ToString());

                for (int i = 0; i < ImageAlign.DefaultHost.Length; i++)
                {
                    // Parameter names are trimmed, so spaces around the declared names do not
                    // affect later lookups.
                    oerReplacements.Add(ImageAlign.DefaultHost[i].Trim(), ReadCallback(ParseType(SendCalls, Parts[i], ref LastOperator), SendCalls, GrandChild, LastOperator, FlushCount, WatermarkColor));
                }
            }
            else if (HadErrors.Trim().Length > 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ReleaseDate);
            }

            return oerReplacements;
        }

        /// <summary>
        /// Entry point for nested values, calling TryMove with FirstName false and both
        /// ConsumedData and CreatedType set to zero.
        /// </summary>
        internal static TOneCellValue ReadCallback(Object Translator, ExcelFile MyselfConst, LeafAlias OriginalXri, int Modifier, MyResources GivenName, FlexCelReport OptionTwo)
        {
            return TryMove(Translator, MyselfConst, OriginalXri, Modifier, GivenName, OptionTwo, false, 0, 0);
        }

        /// <summary>
        /// Builds the value for one piece of cell content. Non-text input becomes a single constant
        /// piece. Text is scanned left to right, and each literal run and each tag adds to
        /// SubnodeType through ResolveUsing.
        /// </summary>
        internal static TOneCellValue TryMove(Object SalePrice, ExcelFile AccessorAdd, LeafAlias IsEverAssigned, int DefaultLayout, MyResources AsToken, FlexCelReport VirtualMember, bool FirstName, int ConsumedData, int CreatedType)
        {
            // The three name tables come from the report only when one is given; with a null
            // report they stay null and their lookups below are skipped.
            SparkleInvite WeekOfMonth = null;
            if (VirtualMember != null) WeekOfMonth = VirtualMember.LoBounds;

            TBuiltInFunctionDef ExternalAppId = null;
            if (VirtualMember != null) ExternalAppId = VirtualMember.BlockIdPrefix;

            DatabaseRunner ValuesMode = null;
            if (VirtualMember != null) ValuesMode = VirtualMember.SchedType;

            // LastOperator records the caller's value, and the row and column format slots start
            // empty so that only FormatRow and FormatCol tags fill them.
            TOneCellValue SubnodeType = new TOneCellValue(AccessorAdd);
            SubnodeType.LastOperator = DefaultLayout;
            SubnodeType.ReadonlyField = new LoggerImpl(null, null);
            SubnodeType.TheInner = new LoggerImpl(null, null);
            SubnodeType.Field1 = null;
            SubnodeType.FirstOrder = null;
            SubnodeType.FirstOne = null;
            SubnodeType.CopyIdMismatch = null;


            // Values that are neither string nor TRichString are not scanned for tags; they become
            // one constant piece.
            if (!(SalePrice is string) && !(SalePrice is TRichString))
            {
                SubnodeType.ResolveUsing(new Thoroughfare(SubnodeType, SalePrice));
                return SubnodeType;
            }

            // Cad is the plain text used for searching. Result is the rich form, used when slicing
            // tag bodies out.
            string Cad = SalePrice.ToString();
            TRichString Result = SalePrice as TRichString;

            if (Result == null)
            {
                Result = new TRichString(Cad);
            }

            // The do-while runs at least once, so empty text still adds one empty constant piece
            // before the loop ends with the cursor at 0.
            int CurrentCharPoint = 0;
            do
            {
                #region Find (
                int B1 = Cad.IndexOf(ReportTag.StrOpen, CurrentCharPoint, StringComparison.Ordinal);
                int B2 = -1;

                // With B2 fixed at -1, FindPos is B1, or -1 when no further open marker exists.
                int FindPos = TestRename(B1, B2);

                // When the next marker is not at the cursor, the text up to it becomes literal.
                // With the cursor at 0 and a marker at 5, characters 0 to 4 are added and the next
                // pass starts on the marker.
                if (FindPos != CurrentCharPoint)
                {
                    #region Before (
                    // With no marker left, the literal runs to the end of the text.
                    if (FindPos < 0) FindPos = Cad.Length;
                    GetHeight(SalePrice, Cad, FindPos, ref CurrentCharPoint, SubnodeType);
                    #endregion Before (
                }
                else
                {
                    int CloseParen = FindPos;
                    int PrefixLength = 0;
                    int ButtonSource = 0;
                    if (FindPos == B1)
                    {
                        // Tag mode moves CloseParen to where the balancing close marker begins,
                        // skipping quoted text and nested tags.
                        CtorsCache(Cad, ref CloseParen, true);
                        ButtonSource = 1;
                        PrefixLength = ReportTag.StrOpen.Length;

                        // A "#" right after the open marker is counted in the prefix, so it is not
                        // part of the tag body.
                        if (FindPos + ReportTag.StrOpen.Length < Cad.Length && Cad[FindPos + ReportTag.StrOpen.Length] == '#') PrefixLength++;
                    }
                    else
                    {
                        CloseParen = Cad.Length - 1;
                        PrefixLength = 2;
                    }

                    if (CloseParen < 0)
                    {
                        GetHeight(SalePrice, Cad, Cad.Length, ref CurrentCharPoint, SubnodeType);
                    }
                    else
                    {
                        // The body runs from after the prefix to just before the close marker.
                        // With the cursor at 10, a prefix of 3 and the close at 20, it starts at
                        // 13 with length 20-13-1+1, giving 7 characters, 13 to 19.
                        TRichString GroupId = Result.Substring(CurrentCharPoint + PrefixLength, CloseParen - (CurrentCharPoint + PrefixLength) - ButtonSource + 1);
                        TRichString Channels = null;
                        string AssignToken = string.Empty;
                        // Comment is only the starting value; ReleaseObject overwrites it whenever
                        // the name is a known tag.
                        TValueType FastModInsert = TValueType.Comment;

                        if (ReleaseObject(GroupId, out AssignToken, out Channels, ref FastModInsert))
                        {
                            switch (FastModInsert)
                            {
                                // A comment tag adds no piece, and scanning resumes after it.
                                case TValueType.Comment: //Comment (ignore)
                                    break;

                                // Each builder receives the whole tag body and its parameter text
                                // and returns the piece to add.
                                case TValueType.IF: //Conditional
                                    SubnodeType.ResolveUsing(NamespaceEntry.EnumeratorTest(AccessorAdd, IsEverAssigned, DefaultLayout, AsToken, VirtualMember, SubnodeType, GroupId, Channels));
                                    break;

                                case TValueType.IFS:
                                    SubnodeType.ResolveUsing(TabTextElement.LoadList(AccessorAdd, IsEverAssigned, DefaultLayout, AsToken, VirtualMember, SubnodeType, GroupId, Channels));
                                    break;

                                case TValueType.SWITCH:
                                    SubnodeType.ResolveUsing(BsonClassMap.FillRegion(AccessorAdd, IsEverAssigned, DefaultLayout, AsToken, VirtualMember, SubnodeType, GroupId, Channels));
                                    break;

                                case TValueType.Evaluate:
                                    SubnodeType.ResolveUsing(DbResult.SaveEditText(GroupId.ToString(), Channels, SubnodeType, AccessorAdd, AsToken, VirtualMember, IsEverAssigned));
                                    break;

                                case TValueType.Equal:
                                    SubnodeType.ResolveUsing(MapEnumerator.GetLines3(AccessorAdd, IsEverAssigned, DefaultLayout, AsToken, VirtualMember, GroupId.ToString(), SubnodeType, Channels, -1));
                                    break;

                                case TValueType.Preprocess:
                                    // Preprocess adds no piece; it only marks the cell through the
                                    // VnodeProcess flag.
                                    SubnodeType.VnodeProcess = true;
                                    break;

                                case TValueType.Defined: //Define Name
                                    SubnodeType.ResolveUsing(new CV_Line(SubnodeType, GroupId, Channels, IsEverAssigned, VirtualMember, AsToken));
                                    break;

                                case TValueType.DefinedFormat:
                                    // Without a report the tag is dropped and adds nothing.
                                    if (VirtualMember == null) break;
                                    {
                                        int MyLastIndex = -1;

                                        // The whole parameter text is evaluated as one nested
                                        // value, starting from -1.
                                        var Strict2 = ReadCallback(Channels.ToString(), AccessorAdd, IsEverAssigned, MyLastIndex, AsToken, VirtualMember);
                                        var UserList = new LoggerImpl(VirtualMember.SystemLogger, VirtualMember.NsSymbol);


                                        SubnodeType.ResolveUsing(TimerScheduler.BindTo(GroupId.ToString(), SubnodeType, Strict2, UserList));

                                        break;
                                    }

                                case TValueType.FormatCell: //Format Cell
                                    if (VirtualMember == null) break;
                                    {
                                        var NormalizeFn = new List<TRichString>();
                                        WriteJsonDates(GroupId, Channels, NormalizeFn);

                                        // At least one argument is required. The first gives the
                                        // main value and any further arguments, from index 1, are
                                        // evaluated by PlusRegister1.
                                        if (NormalizeFn.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, GroupId.ToString());
                                        int MyLastIndex1 = -1;
                                        var Validate1 = ReadCallback(NormalizeFn[0].ToString(), AccessorAdd, IsEverAssigned, MyLastIndex1, AsToken, VirtualMember);

                                        var Validate2 = PlusRegister1(AccessorAdd, IsEverAssigned, AsToken, VirtualMember, NormalizeFn, 1);

                                        var UserList3 = new LoggerImpl(VirtualMember.SystemLogger, VirtualMember.NsSymbol);

                                        SubnodeType.ResolveUsing(WhereClass.Backpatch(GroupId.ToString(), SubnodeType, new DisposeHandler(UserList3, null, Validate1, Validate2, ConsumedData, CreatedType)));
                                        break;
                                    }

                                case TValueType.Html:
                                    {
                                        TRichString[] Rows = new TRichString[1];
                                        GenLetFnInits(GroupId, Channels, Rows);

                                        bool Values = false;

                                        // Exactly one argument is accepted (GenLetFnInits throws
                                        // otherwise), and it must match the text of the true or
                                        // false formula token, ignoring case.
                                        if (string.Equals(Rows[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
                                        {
                                            Values = true;
                                        }
                                        else if (!string.Equals(Rows[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                                        {
                                            FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, Rows[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));
                                        }

                                        SubnodeType.ResolveUsing(new StopCore(GroupId.ToString(), SubnodeType, Values));
                                        break;
                                    }

                                case TValueType.FormatRange: //Format Range
                                    if (VirtualMember == null) break;
                                    {
                                        var NormalizeFn1 = new List<TRichString>();
                                        WriteJsonDates(GroupId, Channels, NormalizeFn1);

                                        // At least two arguments are required. The first two are
                                        // evaluated singly and the rest, from index 2, form the
                                        // extra list.
                                        if (NormalizeFn1.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, GroupId.ToString());
                                        int MyLastIndex2 = -1;
                                        var Validate3 = ReadCallback(NormalizeFn1[0].ToString(), AccessorAdd, IsEverAssigned, MyLastIndex2, AsToken, VirtualMember);
                                        var Validate4 = ReadCallback(NormalizeFn1[1].ToString(), AccessorAdd, IsEverAssigned, MyLastIndex2, AsToken, VirtualMember);

                                        var Validate5 = PlusRegister1(AccessorAdd, IsEverAssigned, AsToken, VirtualMember, NormalizeFn1, 2);

                                        var UserList5 = new LoggerImpl(VirtualMember.SystemLogger, VirtualMember.NsSymbol);


                                        SubnodeType.ResolveUsing(new FileType(GroupId.ToString(), SubnodeType, new DisposeHandler(UserList5, Validate3, Validate4, Validate5, ConsumedData, CreatedType)));

                                        break;
                                    }

                                case TValueType.FormatRow: //Format Row
                                    if (VirtualMember == null) break;
                                    {
                                        var NormalizeFn2 = new List<TRichString>();
                                        WriteJsonDates(GroupId, Channels, NormalizeFn2);

                                        // Unlike the other format tags, this stores its evaluated
                                        // arguments in the row slots of SubnodeType (Field1,
                                        // FirstOne, ReadonlyField). It adds only a WeirdEndPoint
                                        // piece that records the tag kind.
                                        if (NormalizeFn2.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, GroupId.ToString());
                                        int MyLastIndex3 = -1;
                                        var Groups = ReadCallback(NormalizeFn2[0].ToString(), AccessorAdd, IsEverAssigned, MyLastIndex3, AsToken, VirtualMember);
                                        SubnodeType.Field1 = Groups;
                                        SubnodeType.FirstOne = PlusRegister1(AccessorAdd, IsEverAssigned, AsToken, VirtualMember, NormalizeFn2, 1);

                                        var UserList6 = new LoggerImpl(VirtualMember.SystemLogger, VirtualMember.NsSymbol);
                                        SubnodeType.ReadonlyField = UserList6;

                                        SubnodeType.ResolveUsing(new WeirdEndPoint(GroupId.ToString(), FastModInsert, -1));
                                        break;
                                    }

                                case TValueType.FormatCol:  //Format Column
                                    if (VirtualMember == null) break;
                                    {
                                        var NormalizeFn3 = new List<TRichString>();
                                        WriteJsonDates(GroupId, Channels, NormalizeFn3);

                                        // The column form mirrors the row form but writes
                                        // FirstOrder, CopyIdMismatch and TheInner instead.
                                        if (NormalizeFn3.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, GroupId.ToString());
                                        int MyLastIndex4 = -1;
                                        var Offsets = ReadCallback(NormalizeFn3[0].ToString(), AccessorAdd, IsEverAssigned, MyLastIndex4, AsToken, VirtualMember);
                                        SubnodeType.FirstOrder = Offsets;
                                        SubnodeType.CopyIdMismatch = PlusRegister1(AccessorAdd, IsEverAssigned, AsToken, VirtualMember, NormalizeFn3, 1);

                                        var UserList7 = new LoggerImpl(VirtualMember.SystemLogger, VirtualMember.NsSymbol);
                                        SubnodeType.TheInner = UserList7;

                                        SubnodeType.ResolveUsing(new WeirdEndPoint(GroupId.ToString(), FastModInsert, -1));
                                        break;
                                    }

                                case TValueType.RowHeight:
                                    {
                                        TRichString[] Info = new TRichString[5];
                                        // Up to five arguments are taken; ResultType true lets
                                        // fewer be given, and slots with no argument keep their
                                        // prior contents.
                                        GetQueryByName(GroupId, Channels, Info, true);


                                        SubnodeType.ResolveUsing(new FlexCel.Core.HttpCookie(GroupId.ToString(), SubnodeType, Info, AccessorAdd, IsEverAssigned, AsToken, VirtualMember));

                                        break;
                                    }

                                case TValueType.ColumnWidth:
                                    {
                                        TRichString[] Info = new TRichString[5];
                                        GetQueryByName(GroupId, Channels, Info, true);


                                        SubnodeType.ResolveUsing(new MatchName(GroupId.ToString(), SubnodeType, Info, AccessorAdd, IsEverAssigned, AsToken, VirtualMember));

                                        break;
                                    }

                                case TValueType.AutofitSettings:
                                    {
                                        TRichString[] Info = new TRichString[5];
                                        GetQueryByName(GroupId, Channels, Info, true);


                                        // The first argument is used as trimmed plain text, while
                                        // the other four go through FileTable.FindVariable before
                                        // trimming.
                                        SubnodeType.ResolveUsing(new FlexCel.Core.CielFixture(GroupId.ToString(), SubnodeType, Info[0].ToString().Trim(), FileTable.FindVariable(Info[1]).Trim(), FileTable.FindVariable(Info[2]).Trim(), FileTable.FindVariable(Info[3]).Trim(), FileTable.FindVariable(Info[4]).Trim()));

                                        break;
                                    }

                                case TValueType.DeleteRange: //Delete Range
                                    {
                                        int MyLastIndex5 = -1;
                                        TRichString[] Validate6 = new TRichString[2];
                                        // Exactly two arguments: a range expression, evaluated as
                                        // a value, and a range-type keyword, decoded by ReadUInt8.
                                        GenLetFnInits(GroupId, Channels, Validate6);


                                        SubnodeType.ResolveUsing(new FakeBehavior(GroupId.ToString(), SubnodeType, new AtomicBoolean(ReadCallback(Validate6[0].ToString(), AccessorAdd, IsEverAssigned, MyLastIndex5, AsToken, VirtualMember), ReadUInt8(Validate6[1].ToString(), GroupId.ToString()), ConsumedData, CreatedType)));
                                        break;
                                    }

                                case TValueType.DeleteRow: //Delete Row
                                    // InvokeCallsNth chooses full deletion, which uses the span 1
                                    // to FlxConsts.Max_Columns + 1. Otherwise the Left and Right
                                    // of AsToken.OnErrorHook give the span.
                                    if (InvokeCallsNth(GroupId, Channels))
                                    {
                                        SubnodeType.ResolveUsing(new HmacSha(GroupId.ToString(), SubnodeType, new ElementAccess(0, 1, FlxConsts.Max_Columns + 1, 0)));
                                    }
                                    else
                                    {
                                        SubnodeType.ResolveUsing(new HmacSha(GroupId.ToString(), SubnodeType, new ElementAccess(0, AsToken.OnErrorHook.Left, AsToken.OnErrorHook.Right, 0)));
                                    }
                                    break;

                                case TValueType.DeleteCol: //Delete Column
                                    // Same choice as for rows, with full deletion using 1 to
                                    // FlxConsts.Max_Rows + 1. Otherwise the Top and Bottom of
                                    // AsToken.OnErrorHook give the span.
                                    if (InvokeCallsNth(GroupId, Channels))
                                    {
                                        SubnodeType.ResolveUsing(new FlexCel.Core.MvxCoordinates(GroupId.ToString(), SubnodeType, new ExitCommand(0, 1, FlxConsts.Max_Rows + 1, 0)));
                                    }
                                    else
                                    {
                                        SubnodeType.ResolveUsing(new FlexCel.Core.MvxCoordinates(GroupId.ToString(), SubnodeType, new ExitCommand(0, AsToken.OnErrorHook.Top, AsToken.OnErrorHook.Bottom, 0)));
                                    }
                                    break;

                                case TValueType.MergeRange: //Merge/Unmerge Range
                                    {
                                        TRichString[] Validate10 = new TRichString[1];
                                        // Exactly one argument, passed on as plain text.
                                        GenLetFnInits(GroupId, Channels, Validate10);

                                        SubnodeType.ResolveUsing(new QuartzThread(AccessorAdd, IsEverAssigned, AsToken, VirtualMember, GroupId.ToString(), SubnodeType, Validate10[0].ToString()));

                                        break;
                                    }

                                case TValueType.Formula:
                                    SubnodeType.ResolveUsing(new ProcessRunner(GroupId.ToString(), SubnodeType));
                                    break;

                                case TValueType.Ref: //Ref
                                    {
                                        var UserList12 = new List<TRichString>();
                                        // Every top-level argument is passed on, with no count
                                        // check here.
                                        WriteJsonDates(GroupId, Channels, UserList12);

                                        SubnodeType.ResolveUsing(new MisfireHandler(AccessorAdd, IsEverAssigned, AsToken, VirtualMember, SubnodeType, GroupId.ToString(), UserList12));

                                        break;
                                    }

                                case TValueType.ImgSize: //Image: Size
                                    SubnodeType.ResolveUsing(StubAsset.AskTaskIndex(AccessorAdd, IsEverAssigned, AsToken, VirtualMember, SubnodeType, GroupId, Channels));
                                    break;

                                case TValueType.ImgPos: //Image Position
                                    SubnodeType.ResolveUsing(ViewProcessor.AddToBookmarks(AccessorAdd, IsEverAssigned, AsToken, VirtualMember, SubnodeType, GroupId, Channels));
                                    break;

                                case TValueType.ImgFit: //Image Fit
                                    SubnodeType.ResolveUsing(SymbolProvider.DetachDragDrop(AccessorAdd, IsEverAssigned, AsToken, VirtualMember, SubnodeType, GroupId, Channels));
                                    break;

                                case TValueType.ImgDelete: //Image Delete
                                    // The parameters are not split; the whole tag body goes
                                    // through FileTable.FindVariable.
                                    SubnodeType.ResolveUsing(new SubItemDto(FileTable.FindVariable(GroupId), SubnodeType));
                                    break;

                                case TValueType.Lookup:

                                    SubnodeType.ResolveUsing(TDeleteRange.TestWTimeout(AccessorAdd, IsEverAssigned, AsToken, VirtualMember, SubnodeType, GroupId, Channels));

                                    break;

                                case TValueType.Array:
                                    SubnodeType.ResolveUsing(AllUsersReader.WriteMemory(AccessorAdd, IsEverAssigned, AsToken, VirtualMember, SubnodeType, GroupId, Channels));
                                    break;

                                case TValueType.Include:
                                    // Without a report, Include adds only a placeholder piece that
                                    // records the tag kind.
                                    if (VirtualMember != null)
                                    {
                                        SubnodeType.ResolveUsing(IndexOption.FindBaseMember(AccessorAdd, IsEverAssigned, AsToken, VirtualMember, SubnodeType, GroupId, Channels));
                                        break;
                                    }
                                    else
                                    {
                                        SubnodeType.ResolveUsing(new WeirdEndPoint(GroupId.ToString(), FastModInsert, -1));
                                        break;
                                    }

                                case TValueType.Regex:
                                    SubnodeType.ResolveUsing(NullableInfo.IntCompound(AccessorAdd, IsEverAssigned, DefaultLayout, AsToken, VirtualMember, SubnodeType, GroupId, Channels));
                                    break;

                                case TValueType.HPageBreak:
                                    SubnodeType.ResolveUsing(new MapperRegistry(GroupId.ToString(), SubnodeType));
                                    break;

                                case TValueType.VPageBreak:
                                    SubnodeType.ResolveUsing(new FlexCel.Core.SuperKlass(GroupId.ToString(), SubnodeType));
                                    break;

                                case TValueType.AutoPageBreaks:
                                    SubnodeType.ResolveUsing(FormattingMode.FileHandler(GroupId, SubnodeType, Channels));
                                    break;

                                case TValueType.Aggregate:
                                    SubnodeType.ResolveUsing(EditingMode.ReOpenDb(AccessorAdd, IsEverAssigned, DefaultLayout, SubnodeType, GroupId, Channels, AsToken, VirtualMember));
                                    break;

                                case TValueType.List:
                                    SubnodeType.ResolveUsing(Emitter.FindPreferred(AccessorAdd, IsEverAssigned, DefaultLayout, SubnodeType, GroupId, Channels, AsToken, VirtualMember));
                                    break;

                                case TValueType.DbValue:
                                    SubnodeType.ResolveUsing(TimedLock.ResolveAlias(AccessorAdd, IsEverAssigned, DefaultLayout, SubnodeType, GroupId, Channels, AsToken, VirtualMember));
                                    break;

                                // Known tag kinds with no case of their own add a placeholder
                                // piece that carries the kind.
                                default:
                                    SubnodeType.ResolveUsing(new WeirdEndPoint(GroupId.ToString(), FastModInsert, -1));
                                    break;
                            }
                        }
                        else
                        {

                            // The font of the first rich run is kept only when that run starts at
                            // the first character of the tag; otherwise -1 is passed on.
                            int FontIndex = -1;
                            if (GroupId.RTFRunCount > 0 && GroupId.RTFRun(0).FirstChar == 0)
                            {
                                FontIndex = GroupId.RTFRun(0).FontIndex;
                            }

                            int PosDot = GroupId.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

                            // A name with no data separator, or one with parameters, goes through
                            // the name lookups. A plain dotted name goes straight to
                            // TableType.TryInvoke.
                            if (PosDot < 0 || Channels.Length > 0)
                            {
                                string FormatData = AssignToken;
                                // Text before the first ParamDelim is the name, and any text after
                                // it is a default. For "x;0", the name is "x" and "0" is used when
                                // no table knows "x". AssignToken was upper-cased by ToLines
                                // unless ToLines fell back to the raw text.
                                int PosChar3 = FormatData.IndexOf(ReportTag.ParamDelim);
                                string PropertyName = PosChar3 < 0 ? FormatData : FormatData.Substring(0, PosChar3);

                                // Lookup order matters. Local parameters bound by ApplyDefaults
                                // are tried first, so inside a definition a parameter hides report
                                // names. Then come the report's definitions, LoBounds and
                                // SchedType.
                                if (IsEverAssigned.ExtraHigh != null && IsEverAssigned.ExtraHigh.ContainsKey(PropertyName))
                                {
                                    SubnodeType.ResolveUsing(new MapEnumerator(GroupId.ToString(), SubnodeType, IsEverAssigned.ExtraHigh[PropertyName], FontIndex));
                                }
                                else if (ExternalAppId != null && ExternalAppId.ContainsKey(PropertyName))
                                {
                                    // WriteByte counts nested definition expansions. A definition
                                    // that refers to itself raises it once per nesting until it
                                    // passes ExpressionRecursionLimit, and ErrCircularReference is
                                    // thrown.
                                    IsEverAssigned.WriteByte++;

                                    if (IsEverAssigned.WriteByte > VirtualMember.ExpressionRecursionLimit)
                                        FlxMessages.ThrowException(FlxErr.ErrCircularReference, PropertyName);
                                    var HasPublicKey = ExternalAppId[PropertyName];
                                    // The tag's arguments are bound to the definition's parameter
                                    // names. The body is then evaluated under a new LeafAlias, so
                                    // inner references find those bindings.
                                    EventSourced aggReplacements = ApplyDefaults(HasPublicKey, GroupId, Channels, AccessorAdd, IsEverAssigned, AsToken, VirtualMember);
                                    var EnableTracing = ReadCallback(HasPublicKey.VbDemo1, AccessorAdd, new LeafAlias(IsEverAssigned.WriteByte, aggReplacements), DefaultLayout, AsToken, VirtualMember);

                                    SubnodeType.ResolveUsing(new MapEnumerator(GroupId.ToString(), SubnodeType, EnableTracing, FontIndex));
                                    // Restores the depth once this expansion is done, so sibling
                                    // references start from the same count.
                                    IsEverAssigned.WriteByte--;
                                }
                                else if (WeekOfMonth != null && WeekOfMonth.ContainsKey(PropertyName))
                                {
                                    SubnodeType.ResolveUsing(new BsonTypeMapper(GroupId.ToString(), SubnodeType, WeekOfMonth[PropertyName], FontIndex));
                                }
                                else if (ValuesMode != null && ValuesMode.ContainsKey(PropertyName))
                                {
                                    SubnodeType.ResolveUsing(HeightTreeNode.TestIncDouble(AccessorAdd, IsEverAssigned, AsToken, VirtualMember, ValuesMode[PropertyName], SubnodeType, GroupId, Channels, FontIndex));
                                }
                                else if (PosChar3 >= 0)
                                {
                                    // The default text after the delimiter is parsed by ParseType
                                    // and evaluated, and DefaultLayout is updated through ref.
                                    TRichString Text = GroupId.Substring(PosChar3 + 1);
                                    SubnodeType.ResolveUsing(new MapEnumerator(GroupId.ToString(CultureInfo.InvariantCulture), SubnodeType, ReadCallback(ParseType(AccessorAdd, Text, ref DefaultLayout), AccessorAdd, IsEverAssigned, DefaultLayout, AsToken, VirtualMember), FontIndex));
                                }
                                else if (PosDot > 0)
                                {
                                    // A name containing the separator after its first character is
                                    // handled as a data reference.
                                    SubnodeType.ResolveUsing(TableType.TryInvoke(AccessorAdd, IsEverAssigned, DefaultLayout, SubnodeType, GroupId, AsToken, FontIndex, VirtualMember, FirstName));
                                }

                                else
                                {
                                    // Reached when no table knows the name, there is no default
                                    // and no usable separator; a separator at position 0 also ends
                                    // here.
                                    FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, PropertyName);
                                }
                            }
                            else
                            {
                                SubnodeType.ResolveUsing(TableType.TryInvoke(AccessorAdd, IsEverAssigned, DefaultLayout, SubnodeType, GroupId, AsToken, FontIndex, VirtualMember, FirstName));

                            }
                        }

                        // Resumes one character after the position where the close marker begins.
                        CurrentCharPoint = CloseParen + 1;
                    }
                }

                #endregion Find (
            } while (CurrentCharPoint < Cad.Length);

            return SubnodeType;
        }

        /// <summary>
        /// Evaluates the arguments from index ClosingBracket to the end: four parts starting at 1
        /// give three values. Callers check the count first, so the array length is not negative.
        /// </summary>
        private static TOneCellValue[] PlusRegister1(ExcelFile MethodFlags, LeafAlias Converted, MyResources IsExplicit, FlexCelReport Supplier, List<TRichString> HttpResponse, int ClosingBracket)
        {
            TOneCellValue[] Parms = new TOneCellValue[HttpResponse.Count - ClosingBracket];
            // One LastIndex is shared: ParseType may update it, and each evaluation receives the
            // value left by the previous argument.
            int LastIndex = -1;

            for (int i = 0; i < Parms.Length; i++)
            {
                Parms[i] = ReadCallback(ParseType(MethodFlags, HttpResponse[i + ClosingBracket], ref LastIndex), MethodFlags, Converted, LastIndex, IsExplicit, Supplier);
            }

            return Parms;
        }

        /// <summary>
        /// Returns true for full deletion and false for relative deletion, based on the tag's
        /// optional single argument. WriteJsonDates always yields at least one part, so empty
        /// parameters arrive as one blank argument and mean full deletion.
        /// </summary>
        private static bool InvokeCallsNth(TRichString EpochNumber, TRichString ZipCode)
        {
            List<TRichString> Parts = new List<TRichString>();
            WriteJsonDates(EpochNumber, ZipCode, Parts);

            bool FullDelete = true;
            if (Parts.Count == 1)
            {
                // A null, blank or StrFullDelete value means full deletion, and StrRelativeDelete
                // means relative deletion. Both are compared ignoring case, and any other value
                // throws ErrInvalidRowColDelete.
                string Delete = FileTable.FindVariable(Parts[0]);
                if (Delete == null || Delete.Trim().Length == 0 || string.Equals(Delete, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
                {
                    FullDelete = true;
                }
                else if (string.Equals(Delete, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
                {
                    FullDelete = false;
                }
                else
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, Delete, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
                }
            }
            else if (Parts.Count > 1)
            {
                // More than one argument is rejected with ErrTooMuchArgs.
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, EpochNumber.ToString());
            }
            return FullDelete;
        }

    }

}
