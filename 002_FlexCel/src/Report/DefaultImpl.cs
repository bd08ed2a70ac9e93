/*
 * Turns the text of a template value into a TOneCellValue made of ordered parts: runs of plain
 * text, references to named values, and handlers for recognised tags. GetCodePage scans for tag
 * openers. HandleSeeAlso finds the closer that balances each opener, or the next top-level
 * argument delimiter, while skipping quoted and parenthesised text. ToUInt64 then splits the tag
 * text into an upper-cased name and its parenthesised arguments. Argument helpers (ReadObjectId,
 * SkipAssembly, EvaluateAll, ReadScope) call NameConflict again, so arguments can contain tags
 * themselves. Two values are threaded through the recursion: the Enable's CheckPeriodMs nesting
 * depth, and the format index (IsUndecided or CallZone) that conversions may update by reference.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Report.Helpers;


namespace FlexCel.Report
{
    internal static class DefaultImpl
    {
        /// <summary>
        /// Returns the smaller of two positions, where a negative value means not found. For
        /// example, (5,3) gives 3, (5,-1) gives 5 and (-1,3) gives 3. Only when both are negative
        /// is -1 returned.
        /// </summary>
        internal static int BitCount(int Secure, int SelectColumns)
        {
            if (Secure >= 0)
            {
                if (SelectColumns >= 0) return Math.Min(Secure, SelectColumns);
                else return Secure;
            }

            if (SelectColumns >= 0) return SelectColumns;
            return -1;
        }

		/// <summary>
		/// Emits the text from InitialCatalog up to, but not including, CacheFilename as one plain
		/// part of MethodInfos. It then moves InitialCatalog to CacheFilename so the caller's scan
		/// resumes there. When the source is a TRichString, the slice is rebuilt from it at offset
		/// InitialCatalog so its formatting runs line up with the slice.
		/// </summary>
		private static void GetDictionary(object ConnectionPool, string Surrounding, int CacheFilename, ref int InitialCatalog, TOneCellValue MethodInfos)
        {
            object sPlain = Surrounding.Substring(InitialCatalog, CacheFilename - InitialCatalog);
            TRichString rsPlain = ConnectionPool as TRichString;
            if (rsPlain != null) sPlain = new TRichString((string)sPlain, rsPlain, InitialCatalog);
            MethodInfos.DoTiming(new AnyActionMatch(MethodInfos, sPlain));
            InitialCatalog = CacheFilename;
        }

        /// <summary>
        /// Advances GuidValue from its current position while tracking three things: quoting,
        /// parenthesis depth and tag nesting. It stops at a ParamDelim found outside quotes,
        /// parentheses and tags. When ClrNamespace is true, it also stops at the closer that brings
        /// tag nesting back to zero. Otherwise it runs to the end and leaves GuidValue equal to the
        /// length, which callers use to detect the last argument.
        /// </summary>
        internal static void HandleSeeAlso(string ControllerName, ref int GuidValue, bool ClrNamespace)
        {
            int iScope = 0;
            int iPar = 0;
            bool bQuote = false;
            while (GuidValue < ControllerName.Length)
            {
                char ch = ControllerName[GuidValue];
                // The first quote opens a string. Inside a string, two quotes in a row are one
                // escaped quote: the extra index step skips the second one so it cannot close the
                // string.
                if (ch == ReportTag.StrQuote)
                {
                    if (!bQuote) bQuote = true;
                    else if (GuidValue + 1 < ControllerName.Length && ControllerName[GuidValue + 1] == ReportTag.StrQuote) //double quote
                    {
                        GuidValue++;
                    }
                    else bQuote = false;
                }
                else if (!bQuote)
                {
                    if (ch == ReportTag.StrOpenParen) iPar++;
                    else if (ch == ReportTag.StrCloseParen)
                    {
                        iPar--;
                        // A closing parenthesis with none open is an error and reports the
                        // character and its position.
                        if (iPar < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ControllerName[GuidValue], GuidValue, ControllerName);

                    }
                    else if (iPar == 0)
                    {
                        // Openers and closers are counted only outside parentheses. A closer
                        // counts only while a tag is open, so a stray closer at top level is
                        // treated as ordinary text.
                        if (ControllerName.IndexOf(ReportTag.StrOpen, GuidValue, StringComparison.Ordinal) == GuidValue)
                        {
                            iScope++;
                        }
                        else if (ControllerName.IndexOf(ReportTag.StrClose, GuidValue, StringComparison.Ordinal) == GuidValue && iScope > 0)
                        {
                            iScope--;
                            // In closing mode the scan stops with GuidValue on the first character
                            // of the balancing closer, and the caller cuts the tag content just
                            // before it.
                            if (iScope == 0 & ClrNamespace) break;
                            if (iScope < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, GuidValue, ControllerName);
                        }
                        else if (iScope == 0 && ch == ReportTag.ParamDelim) break;
                    }
                }
                GuidValue++;
            }

            // Every break happens with the quote flag off and both counters at zero, so these
            // checks can only fire when the text ends first: inside a string, with an unclosed
            // parenthesis, or with an unclosed tag.
            if (bQuote) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, ControllerName);
            if (iPar > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, ControllerName);
            if (iScope > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, ControllerName);
        }

        /// <summary>
        /// Removes one pair of surrounding quotes, so an empty quoted string gives the empty text.
        /// </summary>
        internal static TRichString BuildTrie(TRichString NullableEnum)
        {
            if (NullableEnum == null) return null;
            if (NullableEnum.Length >= 2 && NullableEnum[0] == ReportTag.StrQuote && NullableEnum[NullableEnum.Length - 1] == ReportTag.StrQuote) return NullableEnum.Substring(1, NullableEnum.Length - 2);
            return NullableEnum;
        }

        /// <summary>
        /// Text wrapped in quotes is returned with the quotes removed and no conversion. Any other
        /// text goes to ExcelFile.ConvertString, which can update CallZone by reference. Callers
        /// pass that updated value on as the format index of the nested value.
        /// </summary>
        internal static object TestSetAliases(ExcelFile SizeOnDisk,TRichString SizeOfToken, ref int CallZone)
        {
            if (SizeOfToken == null) return null;
            if (SizeOfToken.Length >= 2 && SizeOfToken[0] == ReportTag.StrQuote && SizeOfToken[SizeOfToken.Length - 1] == ReportTag.StrQuote)  return SizeOfToken.Substring(1, SizeOfToken.Length - 2);
            return SizeOnDisk.ConvertString(SizeOfToken, ref CallZone);
        }

        /// <summary>
        /// Splits tag text into a name and an argument list. For example, "sum(a,b)" gives name
        /// "SUM" and arguments "a,b", and "f()" gives "F" and empty arguments. Text with no
        /// parenthesis is only trimmed and upper-cased.
        /// </summary>
        internal static void ToUInt64(TRichString HmacLength, out string AddComments, out TRichString OkCommand)
        {
            string sMethod = HmacLength.ToString();
            int iParam = sMethod.IndexOf(ReportTag.StrOpenParen);
            if (iParam < 0) iParam = sMethod.Length;
            AddComments = sMethod.Substring(0, iParam).Trim().ToUpperInvariant();
            OkCommand = new TRichString();

            // Arguments are read only if at least one character follows the opening parenthesis.
            // So "f(" ends up as name "F" with empty arguments.
            if (iParam + 1 < sMethod.Length)
            {
                OkCommand = HmacLength.Substring(iParam).Trim();
                // If the trimmed rest does not both start with "(" and end with ")", as in "f(x)
                // y", the whole original text becomes the name, without upper-casing, and the
                // arguments are empty.
                if (OkCommand[0] != ReportTag.StrOpenParen || OkCommand[OkCommand.Length - 1] != ReportTag.StrCloseParen)
                {
                    AddComments = sMethod;
                    OkCommand = new TRichString();
                    return;
                }

                // Drops the outer parentheses. Inner ones stay for HandleSeeAlso to balance when
                // the arguments are split.
                OkCommand = OkCommand.Substring(1, OkCommand.Length - 2);
            }
        }

        /// <summary>
        /// Splits the tag text, then reports whether the upper-cased name is a known tag. The tag
        /// kind comes back through Unlucky.
        /// </summary>
        private static bool HandleAwait(TRichString NumParams, out string IsInternal, out TRichString Factories, ref TValueType Unlucky)
        {
            ToUInt64(NumParams, out IsInternal, out Factories);
            return ReportTag.TryGetTag(IsInternal, out Unlucky);
        }

        /// <summary>
        /// Strict form of ReadObjectId: the argument count must equal the array length.
        /// </summary>
        internal static void MergeStatus(TRichString VarianceToken, TRichString ActionName, TRichString[] JobName)
        {
            ReadObjectId(VarianceToken, ActionName, JobName, false);
        }

        /// <summary>
        /// Fills LogOnType with exactly that many top-level arguments from Decimal1. Example with 2
        /// slots and "a,b": the first scan stops at index 1 and gives "a", p becomes 2. The second
        /// scan runs to 3 and gives "b". With only 1 slot, p ends at 2, which is below 3, so "too
        /// many arguments" is thrown.
        /// </summary>
        internal static void ReadObjectId(TRichString BoolNull, TRichString Decimal1, TRichString[] LogOnType, bool SelectedIndex)
        {
            int p = 0;
            for (int i = 0; i < LogOnType.Length; i++)
            {
                int start = p;
                HandleSeeAlso(Decimal1.ToString(), ref p, false);
                // The scan ran past the text, so there are fewer arguments than slots. When
                // SelectedIndex is true, the remaining slots are left unset. Slot 0 is always
                // filled, because the first scan starts at 0 and cannot pass the end.
                if (p > Decimal1.Length)
                {
                    if (SelectedIndex) return;
                    else FlxMessages.ThrowException(FlxErr.ErrMissingArgs, BoolNull.ToString());
                }
                LogOnType[i] = Decimal1.Substring(start, p - start);
                // Steps over the delimiter so the next argument starts after it.
                p++;
            }

            // Text left after the last slot means there were more arguments than slots.
            if (p < Decimal1.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, BoolNull.ToString());
        }

        /// <summary>
        /// Appends every top-level argument of SpeechRegion to Detail, so the list always has at
        /// least one entry. Empty text gives one empty argument. "a,b" gives "a" and "b". "a,"
        /// gives "a" and then an empty last argument.
        /// </summary>
        internal static void SkipAssembly(TRichString LogOutput, TRichString SpeechRegion, List<TRichString> Detail)
        {
            int p = 0;
            do
            {
                int start = p;
                HandleSeeAlso(SpeechRegion.ToString(), ref p, false);
                if (p <= SpeechRegion.Length) Detail.Add(SpeechRegion.Substring(start, p - start));
                p++;
            } while (p <= SpeechRegion.Length);
        }

        /// <summary>
        /// Maps a range-type word, matched case-insensitively, to one of four ProcSymIa64 values.
        /// Any other word throws ErrUnknownRangeType, naming the word and the tag text.
        /// </summary>
        internal static ProcSymIa64 BracesInQuotes(string UseInlinePath, string SelectedItem)
        {
            if (String.Equals(UseInlinePath, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return ProcSymIa64.PQTermType;
            if (String.Equals(UseInlinePath, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return ProcSymIa64.DarkGreen;
            if (String.Equals(UseInlinePath, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return ProcSymIa64.VarArg;
            if (String.Equals(UseInlinePath, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return ProcSymIa64.HasWidth;

            FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, UseInlinePath, SelectedItem);
            return ProcSymIa64.FlushLocker;
        }

        /// <summary>
        /// Evaluates the arguments of a call to Executor ErrorPrinter. Each argument is bound to
        /// the matching trimmed name in FInlSpec, and the result is returned as a CustomAssert. The
        /// argument count must equal the number of names. A call to an executor with no names may
        /// only have blank arguments, and then the result is null.
        /// </summary>
        private static CustomAssert EvaluateAll(Executor ErrorPrinter, TRichString Products, TRichString WriteRole, ExcelFile Databases, Enable TestAnswers, SeatUnassigned ParentProperty, FlexCelReport LockHandler)
        {
            List<TRichString> lParams = new List<TRichString>();
            int pCallZone = -1;
            SkipAssembly(Products, WriteRole, lParams);

            CustomAssert ref1 = null;
            if (ErrorPrinter.FInlSpec != null && ErrorPrinter.FInlSpec.Length > 0)
            {
                ref1 = new CustomAssert();
                if (lParams.Count < ErrorPrinter.FInlSpec.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Products.ToString());
                if (lParams.Count > ErrorPrinter.FInlSpec.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Products.ToString());

                for (int i = 0; i < ErrorPrinter.FInlSpec.Length; i++)
                {
                    // pCallZone is shared across the loop, so the format index left by converting
                    // one argument is the starting index for the next one.
                    ref1.Add(ErrorPrinter.FInlSpec[i].Trim(), NameConflict(TestSetAliases(Databases, lParams[i], ref pCallZone), Databases, TestAnswers, pCallZone, ParentProperty, LockHandler));
                }
            }
            else if (WriteRole.Trim().Length > 0)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Products);

            return ref1;
        }

        /// <summary>
        /// Parses a value with Instagram false and both StartColor and Version1 at 0, which are
        /// passed on to the range and cell format parts.
        /// </summary>
        internal static TOneCellValue NameConflict(object TriggerFlags, ExcelFile Runner, Enable AccessorSecond, int IsConstructor, SeatUnassigned Object2, FlexCelReport SpaRoom6)
        {
            return GetCodePage(TriggerFlags, Runner, AccessorSecond, IsConstructor, Object2, SpaRoom6, false, 0, 0);
        }

        /// <summary>
        /// Builds the parts of one value. Non-text input becomes a single part. Text is cut into
        /// plain runs and tags, and each tag is dispatched either as a reference to a named value
        /// or by its tag kind. IsUndecided is the format index given to nested values.
        /// </summary>
        internal static TOneCellValue GetCodePage(object UserMapper, ExcelFile ValueToCompare, Enable FormattedPhone, int IsUndecided, SeatUnassigned TokenIssuer, FlexCelReport Symbols, bool Instagram, int StartColor, int Version1)
        {
            // The three name dictionaries are read only when a FlexCelReport is given. When it is
            // not, they stay null and their lookups below are skipped.
            SubDest2 CaseList = null;
            if (Symbols != null) CaseList = Symbols.MockLog;
            HslaFixture BadLinks = null;
            if (Symbols != null) BadLinks = Symbols.IsDisposed;
            PlainScript DollarProperty = null;
            if (Symbols != null) DollarProperty = Symbols.TypeNormalizer;

            // Starts a fresh value with empty handlers and cleared row and column format fields.
            // Only the FormatRow and FormatCol tags fill those fields in.
            TOneCellValue NegativeNumber = new TOneCellValue(ValueToCompare);
            NegativeNumber.ProbeType = IsUndecided;
            NegativeNumber.QueryKeywords = new LevelsDialog(null, null);
            NegativeNumber.SearchTexts = new LevelsDialog(null, null);
            NegativeNumber.BloggerTab = null;
            NegativeNumber.TestExpr = null;
            NegativeNumber.Expressions = null;
            NegativeNumber.SelectForLock = null;

            // Values that are not text are stored as they are, as one part, with no tag parsing.
            if (!(UserMapper is string) && !(UserMapper is TRichString))
            {
                NegativeNumber.DoTiming(new AnyActionMatch(NegativeNumber, UserMapper));
                return NegativeNumber;
            }

            string sValue = UserMapper.ToString();
            TRichString rsValue = UserMapper as TRichString;
            // Plain strings are wrapped so that slices can always be cut from a TRichString.
            if (rsValue == null) rsValue = new TRichString(sValue);

            int iPart;
            int iTokenLen;
            int iStart = 0;
            // At the top of each pass, iStart is where the next part begins. Each pass emits one
            // part, or none for comments, and moves iStart forward. Empty text takes one pass and
            // yields a single empty plain part.
            do
            {
                int iFirst = sValue.IndexOf(ReportTag.StrOpen, iStart, StringComparison.Ordinal);
                int iWORange = -1;
                
                // With iWORange at -1, iEnd is iFirst, or -1 when no opener remains.
                int iEnd = BitCount(iFirst, iWORange);
                // The next opener is later or absent, so the text before it, or the rest of the
                // string, becomes a plain part. continue jumps to the loop test with iStart now at
                // the opener or at the end.
                if (iEnd != iStart)
                {
                    if (iEnd < 0) iEnd = sValue.Length;
                    
                    GetDictionary(UserMapper, sValue, iEnd, ref iStart, NegativeNumber);
                    continue;
                }

                iPart = iEnd;
                iTokenLen = 0;
                int iCorrection = 0;
                if (iEnd == iFirst)
                {
                    // Moves iPart to the closer that balances this opener, stepping over nested
                    // tags, quoted text and parentheses.
                    HandleSeeAlso(sValue, ref iPart, true);
                    iCorrection = 1;
                    iTokenLen = ReportTag.StrOpen.Length;
                    // A '#' directly after the opener is counted as part of the opening token and
                    // is left out of the content.
                    if (iEnd + ReportTag.StrOpen.Length < sValue.Length && sValue[iEnd + ReportTag.StrOpen.Length] == '#') iTokenLen++;
                }
                else
                {
                    iPart = sValue.Length - 1;
                    iTokenLen = 2;
                }

                if (iPart < 0)
                {
                    GetDictionary(UserMapper, sValue, sValue.Length, ref iStart, NegativeNumber);//final part.
                    continue;
                }

                // Cuts the content between the opening token and the closer. For example, with
                // iStart 5, iTokenLen 2 and iPart 12, the content starts at 7 and has 12-7-1+1 = 5
                // characters, indexes 7 to 11.
                TRichString rsPlain = rsValue.Substring(iStart + iTokenLen, iPart - (iStart + iTokenLen) - iCorrection + 1);
                TRichString RsOriginalToken = null;

                string sPlain = string.Empty;
                TValueType tTokenType = TValueType.Comment;
                // When the name is not a known tag, the content is a reference to a named value or
                // a data field.
                if (!HandleAwait(rsPlain, out sPlain, out RsOriginalToken,ref tTokenType))
                {
                    int NumParams = -1;
                    // The font index of a formatting run that starts at the content's first
                    // character, or -1, is passed to every reference part.
                    if (rsPlain.RTFRunCount > 0 && rsPlain.RTFRun(0).FirstChar == 0)
                        NumParams = rsPlain.RTFRun(0).FontIndex;

                    int NumObjects = rsPlain.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

                    // Named lookups apply when the text has no DbSeparator or when it carries
                    // parenthesised arguments. Otherwise the text goes straight to
                    // LineRange.AddReference at the final else.
                    if (NumObjects < 0 || RsOriginalToken.Length > 0)
                    {
                        string sObject = sPlain;
	                    // The name to look up is the text before the first ParamDelim. This text
	                    // comes from ToUInt64, so it is upper-cased unless its parentheses did not
	                    // match.
	                    int p = sObject.IndexOf(ReportTag.ParamDelim);
	                    string sScopeName = p < 0? sObject: sObject.Substring(0, p);
	                    if (FormattedPhone.Nominator != null && FormattedPhone.Nominator.ContainsKey(sScopeName))
	                    {
	                        NegativeNumber.DoTiming(new ResultPair(rsPlain.ToString(), NegativeNumber, FormattedPhone.Nominator[sScopeName], NumParams));
	                    }
	                    else if (BadLinks != null && BadLinks.ContainsKey(sScopeName))
                        {
                            FormattedPhone.CheckPeriodMs++;
                            // Each nested evaluation raises CheckPeriodMs. Going past the report's
                            // ExpressionRecursionLimit is reported as a circular reference, which
                            // stops executors that refer to themselves.
                            if (FormattedPhone.CheckPeriodMs > Symbols.ExpressionRecursionLimit) FlxMessages.ThrowException(FlxErr.ErrCircularReference, sScopeName);
                            Executor ItemPath1 = BadLinks[sScopeName];

                            CustomAssert lParams = EvaluateAll(ItemPath1, rsPlain, RsOriginalToken, ValueToCompare, FormattedPhone, TokenIssuer, Symbols);

                            // The executor's body is parsed with a new Enable that carries the
                            // current depth and the bound arguments.
                            NegativeNumber.DoTiming(new ResultPair(rsPlain.ToString(), NegativeNumber, NameConflict(ItemPath1.WebRequest, ValueToCompare, new Enable(FormattedPhone.CheckPeriodMs,lParams), IsUndecided, TokenIssuer, Symbols), NumParams));
                            // Restores the depth so that the next reference in this text starts at
                            // the same level.
                            FormattedPhone.CheckPeriodMs--;
                        }
                        else if (CaseList != null && CaseList.ContainsKey(sScopeName))
                        {
                            NegativeNumber.DoTiming(new FlexCel.Core.CStringId(rsPlain.ToString(), NegativeNumber, CaseList[sScopeName], NumParams));
                        }
                        else if (DollarProperty != null && DollarProperty.ContainsKey(sScopeName))
                        {
                            NegativeNumber.DoTiming(ByteEnum.AddTaskAsync(ValueToCompare, FormattedPhone, TokenIssuer, Symbols, DollarProperty[sScopeName], NegativeNumber, rsPlain, RsOriginalToken, NumParams));
                        }
                        else if (p >= 0)		//Literal value separated by ,. f(1.1,Hi!,2.5), the second parameter is a literal.
                        {
                            TRichString rsLiteral = rsPlain.Substring(p + 1);
                            // The text after the first delimiter is converted as a literal.
                            // Because IsUndecided is passed by reference here, the index this
                            // conversion leaves is also what later tags in this same text receive.
                            NegativeNumber.DoTiming(new ResultPair(rsPlain.ToString((IFormatProvider)CultureInfo.InvariantCulture), NegativeNumber, NameConflict(TestSetAliases(ValueToCompare, rsLiteral, ref IsUndecided), ValueToCompare, FormattedPhone, IsUndecided, TokenIssuer, Symbols), NumParams));
                        }
                        else if (NumObjects > 0)
                        {
	                        NegativeNumber.DoTiming(LineRange.AddReference(ValueToCompare, FormattedPhone, IsUndecided, NegativeNumber, rsPlain, TokenIssuer, NumParams, Symbols, Instagram));
                        }
                        else
                            FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, sScopeName);
                    }
                    else
                    {
                        NegativeNumber.DoTiming(LineRange.AddReference(ValueToCompare, FormattedPhone, IsUndecided, NegativeNumber, rsPlain, TokenIssuer, NumParams, Symbols, Instagram));
                    }
                    // Resumes one character past iPart, after the closer.
                    iStart = iPart + 1;
                    continue;
                }
                switch (tTokenType)
                {
                    // Comment tags add no part, so their text disappears from the result.
                    case TValueType.Comment:
                        break;

                    case TValueType.IF:
                        NegativeNumber.DoTiming(CaseStatement.MinCapacity(ValueToCompare, FormattedPhone, IsUndecided, TokenIssuer, Symbols, NegativeNumber, rsPlain, RsOriginalToken));
                        break;

                    case TValueType.IFS:
                        NegativeNumber.DoTiming(XmlProcessor.Reformat(ValueToCompare, FormattedPhone, IsUndecided, TokenIssuer, Symbols, NegativeNumber, rsPlain, RsOriginalToken));
                        break;

                    case TValueType.SWITCH:
                        NegativeNumber.DoTiming(CancelStrings.GetOutMidColor(ValueToCompare, FormattedPhone, IsUndecided, TokenIssuer, Symbols, NegativeNumber, rsPlain, RsOriginalToken));
                        break;

                    case TValueType.Evaluate:
                        NegativeNumber.DoTiming(Flags64.CreateShape(((string)rsPlain.ToString()), RsOriginalToken, NegativeNumber, ValueToCompare, TokenIssuer, Symbols, FormattedPhone));
                        break;

                    case TValueType.Equal:
                        NegativeNumber.DoTiming(ResultPair.PurgeDocuments(ValueToCompare, FormattedPhone, IsUndecided, TokenIssuer, Symbols, rsPlain.ToString(), NegativeNumber, RsOriginalToken, -1));
                        break;

                    case TValueType.Preprocess:
                        // This tag only sets a flag on the value and adds no part.
                        NegativeNumber.UnprotectThunk = true;
                        break;

                    case TValueType.Defined:
                        NegativeNumber.DoTiming(new DisplayModel(NegativeNumber, rsPlain, RsOriginalToken, FormattedPhone, Symbols, TokenIssuer));
                        break;

                    case TValueType.DefinedFormat:
                        {
							// Tags that need report context add nothing when there is no
							// FlexCelReport.
							if (Symbols == null) break;

                            int RowObj;
                            // The argument text is parsed as its own value with a fresh format
                            // index of -1.
                            TOneCellValue mParam1 = NameConflict(RsOriginalToken.ToString(), ValueToCompare, FormattedPhone, RowObj = -1, TokenIssuer, Symbols);
							LevelsDialog ParamHandler = new LevelsDialog(Symbols.NugetFile, Symbols.BackendError);
                            NegativeNumber.DoTiming(Razor2.BeginResize(rsPlain.ToString(), NegativeNumber, mParam1, ParamHandler));
                            break;
                        }

                    case TValueType.FormatCell:
                        {
							if (Symbols == null) break;

                            List<TRichString> lParams = new List<TRichString>();
                            SkipAssembly(rsPlain, RsOriginalToken, lParams);
                            // The first argument is the format and is required. Any further
                            // arguments are evaluated by ReadScope.
                            if (lParams.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, rsPlain.ToString());

                            int iZone;
                            TOneCellValue mParam1 = NameConflict(lParams[0].ToString(), ValueToCompare, FormattedPhone, iZone = -1, TokenIssuer, Symbols);

                            TOneCellValue[] rParams = ReadScope(ValueToCompare, FormattedPhone, TokenIssuer, Symbols, lParams, 1);
							LevelsDialog BraceHandler = new LevelsDialog(Symbols.NugetFile, Symbols.BackendError);
                            NegativeNumber.DoTiming(BrushSorter.TestFlow(rsPlain.ToString(), NegativeNumber, new TableOperators(BraceHandler,null,mParam1,rParams, StartColor,Version1)));
                        }
                        break;

                    case TValueType.Html:
                        {
                            TRichString[] Params = new TRichString[1];
                            MergeStatus(rsPlain, RsOriginalToken, Params);
                            bool Val = false;
                            // The single required argument must be the TRUE or FALSE token text,
                            // compared case-insensitively. Anything else throws
                            // ErrInvalidHtmlParam, which lists both allowed words.
                            if (String.Equals(Params[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
                            {
                                Val = true;
                            }
                            else if (!String.Equals(Params[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                            {
                                FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, Params[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));
                            }
                            NegativeNumber.DoTiming(new ResponseTypes(rsPlain.ToString(), NegativeNumber, Val));
                            break;
                        }
                    case TValueType.FormatRange:
                        {

							if (Symbols == null) break;

                            List<TRichString> lParams = new List<TRichString>();
                            SkipAssembly(rsPlain, RsOriginalToken, lParams);
                            // Needs at least two arguments. The first two become separate values,
                            // and any others go through ReadScope starting at index 2.
                            if (lParams.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, rsPlain.ToString());

                            int iZone;
                            TOneCellValue mParam1 = NameConflict(lParams[0].ToString(), ValueToCompare, FormattedPhone, iZone = -1, TokenIssuer, Symbols);
                            TOneCellValue mParam2 = NameConflict(lParams[1].ToString(), ValueToCompare, FormattedPhone, iZone, TokenIssuer, Symbols);
                            TOneCellValue[] rParams = ReadScope(ValueToCompare, FormattedPhone, TokenIssuer, Symbols, lParams, 2);

							LevelsDialog RangeHandler = new LevelsDialog(Symbols.NugetFile, Symbols.BackendError);
                            NegativeNumber.DoTiming(new DerivedDto(rsPlain.ToString(), NegativeNumber, new TableOperators(RangeHandler, mParam1, mParam2, rParams, StartColor, Version1)));
                        }
                        break;

					case TValueType.FormatRow:
                        {
							if (Symbols == null) break;

                            List<TRichString> lParams = new List<TRichString>();
                            SkipAssembly(rsPlain, RsOriginalToken, lParams);
                            if (lParams.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, rsPlain.ToString());

                            int iZone;
                            TOneCellValue mParam1 = NameConflict(lParams[0].ToString(), ValueToCompare, FormattedPhone, iZone = -1, TokenIssuer, Symbols);
							// Row formats are not added as their own part. The format, extra
							// arguments and handler are stored on the value, and a placeholder
							// Endpoint part marks the tag.
							NegativeNumber.BloggerTab = mParam1;
							NegativeNumber.Expressions = ReadScope(ValueToCompare, FormattedPhone, TokenIssuer, Symbols, lParams, 1);
						    LevelsDialog NoBrushHandler = new LevelsDialog(Symbols.NugetFile, Symbols.BackendError);
							NegativeNumber.QueryKeywords= NoBrushHandler;
                            NegativeNumber.DoTiming(new Endpoint(rsPlain.ToString(), tTokenType, -1));
                        }
                        break;

					case TValueType.FormatCol:
                        {
							if (Symbols == null) break;

                            List<TRichString> lParams = new List<TRichString>();
                            SkipAssembly(rsPlain, RsOriginalToken, lParams);
                            if (lParams.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, rsPlain.ToString());

                            int iZone;
                            TOneCellValue mParam1 = NameConflict(lParams[0].ToString(), ValueToCompare, FormattedPhone, iZone = -1, TokenIssuer, Symbols);
							// Same as FormatRow, but the value's column fields are filled instead.
							NegativeNumber.TestExpr = mParam1;
							NegativeNumber.SelectForLock = ReadScope(ValueToCompare, FormattedPhone, TokenIssuer, Symbols, lParams, 1);
 						    LevelsDialog NoBrushHandler = new LevelsDialog(Symbols.NugetFile, Symbols.BackendError);
			                NegativeNumber.SearchTexts= NoBrushHandler;
                            NegativeNumber.DoTiming(new Endpoint(rsPlain.ToString(), tTokenType, -1));
                        }
                        break;

                    case TValueType.RowHeight:
                        TRichString[] RowHeightParams = new TRichString[5];
                        // Takes up to five optional arguments. Slots after the last argument given
                        // stay unset.
                        ReadObjectId(rsPlain, RsOriginalToken, RowHeightParams, true);
                        NegativeNumber.DoTiming(new FooBase(rsPlain.ToString(), NegativeNumber, RowHeightParams, ValueToCompare, FormattedPhone, TokenIssuer, Symbols));
                        break;
                    case TValueType.ColumnWidth:
                        TRichString[] ColumnWidthParams = new TRichString[5];
                        ReadObjectId(rsPlain, RsOriginalToken, ColumnWidthParams, true);
                        NegativeNumber.DoTiming(new EnumMember(rsPlain.ToString(), NegativeNumber, ColumnWidthParams, ValueToCompare, FormattedPhone, TokenIssuer, Symbols));
                        break;
                    case TValueType.AutofitSettings:
                        TRichString[] FitParams = new TRichString[5];
                        ReadObjectId(rsPlain, RsOriginalToken, FitParams, true);
                        NegativeNumber.DoTiming(new SortedTable(rsPlain.ToString(), NegativeNumber, FitParams[0].ToString().Trim(), FlexCel.Core.ReturnSym.SendPlotPoints(FitParams[1]).Trim(), FlexCel.Core.ReturnSym.SendPlotPoints(FitParams[2]).Trim(), FlexCel.Core.ReturnSym.SendPlotPoints(FitParams[3]).Trim(), FlexCel.Core.ReturnSym.SendPlotPoints(FitParams[4]).Trim()));
                        break;

                    case TValueType.DeleteRange:
                        int pCallZone1 = -1;
                        TRichString[] DeleteParams = new TRichString[2];
                        MergeStatus(rsPlain, RsOriginalToken, DeleteParams);

                        // Needs exactly two arguments: a value for the range and a word that
                        // BracesInQuotes maps to a range type.
                        NegativeNumber.DoTiming(new MemberKind(rsPlain.ToString(), NegativeNumber, new FoldingMargin(NameConflict(DeleteParams[0].ToString(), ValueToCompare, FormattedPhone, pCallZone1, TokenIssuer, Symbols), BracesInQuotes(DeleteParams[1].ToString(), rsPlain.ToString()), StartColor, Version1)));
                        break;

                    case TValueType.DeleteRow:
                        // A full delete spans bounds 1 to FlxConsts.Max_Columns + 1. A relative
                        // delete uses the Left and Right bounds from TokenIssuer.MainMenu.
                        if (AfterRender(rsPlain, RsOriginalToken))
                        {
                            NegativeNumber.DoTiming(new DeviceRequest(rsPlain.ToString(), NegativeNumber, new SeqReadResult(0, 1, FlxConsts.Max_Columns + 1, 0)));
                        }
                        else
                        {
                            NegativeNumber.DoTiming(new DeviceRequest(rsPlain.ToString(), NegativeNumber, new SeqReadResult(0, TokenIssuer.MainMenu.Left, TokenIssuer.MainMenu.Right, 0)));
                        }
                        break;
                    case TValueType.DeleteCol:
                        // Mirrors DeleteRow for columns, using FlxConsts.Max_Rows and the Top and
                        // Bottom bounds.
                        if (AfterRender(rsPlain, RsOriginalToken))
                        {
                            NegativeNumber.DoTiming(new ClusterExample(rsPlain.ToString(), NegativeNumber, new SimpleServer(0, 1, FlxConsts.Max_Rows + 1, 0)));
                        }
                        else
                        {
                            NegativeNumber.DoTiming(new ClusterExample(rsPlain.ToString(), NegativeNumber, new SimpleServer(0, TokenIssuer.MainMenu.Top, TokenIssuer.MainMenu.Bottom, 0)));
                        }
                        break;

                    case TValueType.MergeRange:
                        TRichString[] MergeParams = new TRichString[1];
                        MergeStatus(rsPlain, RsOriginalToken, MergeParams);
                        NegativeNumber.DoTiming(new MockData(ValueToCompare, FormattedPhone, TokenIssuer, Symbols, rsPlain.ToString(), NegativeNumber, MergeParams[0].ToString()));
                        break;

                    case TValueType.Formula:
                        NegativeNumber.DoTiming(new AjaxController(rsPlain.ToString(), NegativeNumber));
                        break;

                    case TValueType.Ref:
                        List<TRichString> lParams1 = new List<TRichString>();
                        SkipAssembly(rsPlain, RsOriginalToken, lParams1);
                        NegativeNumber.DoTiming(new FubuMode(ValueToCompare, NegativeNumber, rsPlain.ToString(), lParams1));
                        break;

                    case TValueType.ImgSize:
                        NegativeNumber.DoTiming(SafeModeResult.IsAltGr(ValueToCompare, FormattedPhone, TokenIssuer, Symbols, NegativeNumber, rsPlain, RsOriginalToken));
                        break;

                    case TValueType.ImgPos:
                        NegativeNumber.DoTiming(SepiaEffect.AddHeader(ValueToCompare, FormattedPhone, TokenIssuer, Symbols, NegativeNumber, rsPlain, RsOriginalToken));
                        break;

                    case TValueType.ImgFit:
                        NegativeNumber.DoTiming(SharpenEffect.AppendText(ValueToCompare, FormattedPhone, TokenIssuer, Symbols, NegativeNumber, rsPlain, RsOriginalToken));
                        break;

                    case TValueType.ImgDelete:
                        NegativeNumber.DoTiming(new MongoFixture(FlexCel.Core.ReturnSym.SendPlotPoints(rsPlain), NegativeNumber));
                        break;

                    case TValueType.Lookup:
                        NegativeNumber.DoTiming(ResolveOptions.NotOutputJson1(ValueToCompare, FormattedPhone, TokenIssuer, Symbols, NegativeNumber, rsPlain, RsOriginalToken));
                        break;

                    case TValueType.Array:
                        NegativeNumber.DoTiming(MySQLDelegate.ParsePrototype(ValueToCompare, FormattedPhone, TokenIssuer, Symbols, NegativeNumber, rsPlain, RsOriginalToken));
                        break;

                    case TValueType.Include:
                        // Without a FlexCelReport, the include is kept only as a placeholder part.
                        if (Symbols != null) NegativeNumber.DoTiming(SelectMany.EmitEmbedded(ValueToCompare, FormattedPhone, TokenIssuer, Symbols, NegativeNumber, rsPlain, RsOriginalToken));
                        else NegativeNumber.DoTiming(new Endpoint(rsPlain.ToString(), tTokenType, -1));
                        break;

                    case TValueType.Regex:
                        NegativeNumber.DoTiming(EntityDTO.CheckLiteral(ValueToCompare, FormattedPhone, IsUndecided, TokenIssuer, Symbols, NegativeNumber, rsPlain, RsOriginalToken));
                        break;

                    case TValueType.HPageBreak:
                        NegativeNumber.DoTiming(new ControlFlow(rsPlain.ToString(), NegativeNumber));
                        break;

                    case TValueType.VPageBreak:
                        NegativeNumber.DoTiming(new NullAccessor(rsPlain.ToString(), NegativeNumber));
                        break;

                    case TValueType.AutoPageBreaks:
                        NegativeNumber.DoTiming(AdalTokenCache.DeleteFold1(rsPlain, NegativeNumber, RsOriginalToken));
                        break;

                    case TValueType.Aggregate:
                        NegativeNumber.DoTiming(ReaderWorkItem.RenewLease(ValueToCompare, FormattedPhone, IsUndecided, NegativeNumber, rsPlain, RsOriginalToken, TokenIssuer, Symbols));
                        break;

                    case TValueType.List:
                        NegativeNumber.DoTiming(Hasher.RemoveNodes(ValueToCompare, FormattedPhone, IsUndecided, NegativeNumber, rsPlain, RsOriginalToken, TokenIssuer, Symbols));
                        break;

                    case TValueType.DbValue:
                        NegativeNumber.DoTiming(ServiceControl.ToNative(ValueToCompare, FormattedPhone, IsUndecided, NegativeNumber, rsPlain, RsOriginalToken, TokenIssuer, Symbols));
                        break;

                    default:
                        // Any other tag kind is kept as a placeholder part that carries its kind.
                        NegativeNumber.DoTiming(new Endpoint(rsPlain.ToString(), tTokenType, -1));
                        break;
                }

                iStart = iPart + 1;
            } while (iStart < sValue.Length);

            return NegativeNumber;
        }

        /// <summary>
        /// Evaluates the entries of BaseMarkTask from index CardText onward. For example, with
        /// entries [fmt, a, b] and CardText 1, the result holds the values of a and b. As in
        /// EvaluateAll, the format index i1 carries over from one entry to the next.
        /// </summary>
        private static TOneCellValue[] ReadScope(ExcelFile SystemFlags, Enable FillColor, SeatUnassigned SecondOne, FlexCelReport TargetForm, List<TRichString> BaseMarkTask, int CardText)
        {
            TOneCellValue[] ref1 = new TOneCellValue[BaseMarkTask.Count - CardText];
            int i1;
            i1 = -1;
            for (int i = 0; i < ref1.Length; i++)
            {
                ref1[i] = NameConflict(TestSetAliases(SystemFlags, BaseMarkTask[i + CardText], ref i1), SystemFlags, FillColor, i1, SecondOne, TargetForm);
            }
            return ref1;
        }

        /// <summary>
        /// Decides between a full delete (true) and a relative delete (false) from at most one
        /// argument. An empty or blank argument, or StrFullDelete, gives true, so "()" means a full
        /// delete. StrRelativeDelete gives false, and any other word throws. More than one argument
        /// throws ErrTooMuchArgs.
        /// </summary>
        private static bool AfterRender(TRichString ValueInt, TRichString ChildObject)
        {
            List<TRichString> lParams1 = new List<TRichString>();
            SkipAssembly(ValueInt, ChildObject, lParams1);

            bool Update = true;
            if (lParams1.Count == 1)
            {
                string szDeleteType = FlexCel.Core.ReturnSym.SendPlotPoints(lParams1[0]);
                if (szDeleteType == null || szDeleteType.Trim().Length == 0 || string.Equals(szDeleteType, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
                {
                    Update = true;
                }
                else if (string.Equals(szDeleteType, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
                {
                    Update = false;
                }
                else
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, szDeleteType, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
                }
            }
            else if (lParams1.Count > 1) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ValueInt.ToString());
            return Update;
        }
    }
}
