/*
 * Turns template cell text into a TOneCellValue: GoToNextNode walks the text, appends each literal
 * run as a plain piece, and turns each tag section into a piece chosen by the tag's type or by a
 * named property, field or parameter lookup. TranslatedAdd is the one scanner under all of it; it
 * moves a position passed by ref past quoted strings, parentheses and nested tags, and stops at a
 * top-level delimiter, at the close of the outer tag, or at the end. UseLog4Net and MergeChild
 * split a tag body into an upper-cased name and its parenthesized parameters. OnPaused,
 * InstallService and Combinator cut those parameters into arguments. AssertPoint feeds arguments
 * back into GoToNextNode, so tags can nest. While a user-defined property expands, its name sits
 * in RetryToolTip.DoubleOBjN, which is how a property that refers to itself is detected.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	static class ProgressDialog
	{
        /// <summary>
        /// Returns the smaller of two positions when both are found (non-negative), the one that
        /// was found when only one is, and -1 when neither is. For example, (5, 3) gives 3, (5, -1)
        /// gives 5 and (-1, -1) gives -1.
        /// </summary>
        internal static int TestBinaryRead(int Topics, int ServerVariable)
        {
            if (Topics >= 0)
			{
                if (ServerVariable >= 0) return Math.Min(Topics, ServerVariable);
				else return Topics;
			}
			else
			{
                if (ServerVariable >= 0) return ServerVariable;
				return -1;
			}
		}

		

		/// <summary>
		/// Appends the text from ParentProperty up to, but not including, IsWrapper as one literal
		/// piece, then moves ParentProperty to IsWrapper. For "ab" followed by a tag at index 2,
		/// with ParentProperty 0 and IsWrapper 2, it appends "ab" and leaves ParentProperty at 2.
		/// </summary>
		private static void TestVersion12(object OutputValues, string SupportsMeta, int IsWrapper, ref int ParentProperty, TOneCellValue FastModInsert)
		{
			object s =SupportsMeta.Substring(ParentProperty, IsWrapper - ParentProperty);
			TRichString RichString = OutputValues as TRichString;
			// When the source is rich text, the piece is built from the substring, the original
			// rich string and the start offset, so the literal can keep its formatting runs
			// instead of becoming plain text.
			if (RichString != null) s = new TRichString((string)s, RichString, ParentProperty);
			FastModInsert.ColumnText16(new LRUCache(FastModInsert, s));
			// The caller's loop depends on this update to move forward; without it, the same
			// literal would be found again and again.
			ParentProperty = IsWrapper;
		}



        /// <summary>
        /// Scans forward from OperatorName and leaves it either on the character where the scan
        /// stopped or at AnotherValue.Length when the text ran out. With AllAfter false, it stops
        /// on a ParamDelim that sits outside strings, parentheses and tags. With AllAfter true, it
        /// stops on the first character of the close tag that balances the first open tag.
        /// </summary>
        internal static void TranslatedAdd(string AnotherValue, ref int OperatorName, bool AllAfter)
        {
            int bracket = 0;
            int paren = 0;
            bool inString = false;

            while (OperatorName < AnotherValue.Length)
            {
                if (AnotherValue[OperatorName] == ReportTag.StrQuote)
                {
                    // A quote inside a string that is followed by a second quote is an escaped
                    // quote. The extra increment skips the pair, so the string stays open.
                    if (!inString) inString = true;
                    else if (OperatorName + 1 < AnotherValue.Length && AnotherValue[OperatorName+1] == ReportTag.StrQuote) OperatorName++; //double quote.
                    else inString = false;
                }
                else if (!inString)
                {
                    // Parentheses are counted only outside strings. Tag markers and delimiters are
                    // looked at only at parenthesis depth zero, so a delimiter inside a function
                    // call never splits an argument.
                    if (AnotherValue[OperatorName] == ReportTag.StrOpenParen) paren++;
                    else if (AnotherValue[OperatorName] == ReportTag.StrCloseParen)
                    {
                        paren--;
                        // A close parenthesis with no open one before it throws at once and
                        // reports the character and its position.
                        if (paren < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, AnotherValue[OperatorName], OperatorName, AnotherValue);
                    }
                    else if (paren == 0)
                    {
                        // IndexOf with a start index is used here as a test that the
                        // multi-character open marker begins exactly at the current position.
                        if (AnotherValue.IndexOf(ReportTag.StrOpen, OperatorName, StringComparison.Ordinal) == OperatorName) bracket++;
                        else if (AnotherValue.IndexOf(ReportTag.StrClose, OperatorName, StringComparison.Ordinal) == OperatorName && bracket > 0)
                        {
                            bracket--;
                            // The break comes before the increment below, so OperatorName stays on
                            // the close marker's first character. GoToNextNode relies on this when
                            // it measures the tag body.
                            if (bracket == 0 & AllAfter) break;
                            if (bracket < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, OperatorName, AnotherValue);
                        }
                        else if (bracket == 0 && AnotherValue[OperatorName] == ReportTag.ParamDelim) break;
                    }
                }
                // Only one character is consumed per pass, even when a multi-character marker was
                // matched.
                OperatorName++;
            }
            // These checks run only after the scan ends. A scan that stops early always has
            // balanced strings and parentheses, so in practice they fire when the text ends while
            // something is still open.
            if (inString) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, AnotherValue);
            if (paren > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, AnotherValue);
            if (bracket > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, AnotherValue);
        }

        /// <summary>
        /// Removes surrounding quotes; a bare pair of quotes gives the empty text.
        /// </summary>
        internal static TRichString TryGetMember(TRichString PhotoId)
        {
            if (PhotoId == null) return PhotoId;
            // Both ends must be quotes and the text must be at least two characters long, so a
            // lone quote character is returned unchanged.
            if (PhotoId.Length >= 2 && PhotoId[0] == ReportTag.StrQuote && PhotoId[PhotoId.Length-1] == ReportTag.StrQuote)
                return PhotoId.Substring(1, PhotoId.Length - 2);
            return PhotoId;
        }
		/// <summary>
		/// Quoted arguments come back as their inner text and leave Insertions alone. Any other
		/// argument goes to ExcelFile.ConvertString, which may update Insertions through the ref
		/// parameter. The return type is object because the two paths can give different kinds of
		/// value.
		/// </summary>
		internal static object TryHandlePaste(ExcelFile PresetBorder, TRichString ColumnTemplate, ref int Insertions)
        {
            if (ColumnTemplate == null) return null;
            if (ColumnTemplate.Length >= 2 && ColumnTemplate[0] == ReportTag.StrQuote && ColumnTemplate[ColumnTemplate.Length-1] == ReportTag.StrQuote)
                return ColumnTemplate.Substring(1, ColumnTemplate.Length - 2);

            return PresetBorder.ConvertString(ColumnTemplate, ref Insertions);
		}

		/// <summary>
		/// Splits a tag body of the form name(params) into an upper-cased, trimmed name and the
		/// params without their outer parentheses. For " value (a) ", the open parenthesis is at
		/// index 7, the name is "VALUE", and the params become "a" after trimming "(a)" and
		/// removing its parentheses.
		/// </summary>
		internal static void UseLog4Net(TRichString MultipleEntry, out string BirthDay, out TRichString EndKey)
		{
			string Name = MultipleEntry.ToString();
			int Paren = Name.IndexOf(ReportTag.StrOpenParen);
			// When there is no parenthesis, the whole body is the name and the params stay empty.
			if (Paren < 0) Paren = Name.Length;
			BirthDay = Name.Substring(0, Paren).Trim().ToUpperInvariant();

			EndKey = new TRichString();
			// A parenthesis that is the last character leaves the params empty, so "x(" gives the
			// name "X" with no params.
			if (Paren + 1 < Name.Length)
			{
				EndKey = MultipleEntry.Substring(Paren).Trim();
				// When the text from the parenthesis onward does not end with a close parenthesis,
				// as in "a(b)c", the split is abandoned. The name becomes the whole untrimmed body
				// in its original case, and the params stay empty.
				if (EndKey[0] != ReportTag.StrOpenParen || EndKey[EndKey.Length - 1] != ReportTag.StrCloseParen)
				{
					BirthDay = Name;
					EndKey = new TRichString();
				}
				else EndKey = EndKey.Substring(1, EndKey.Length - 2);
			}
		}

		/// <summary>
		/// The bool result of ReportTag.TryGetTag on the split name decides, in GoToNextNode,
		/// between the tag switch and the property or field lookup. HasRows and IsUserDefined are
		/// filled either way.
		/// </summary>
		private static bool MergeChild(TRichString AllPlans, out string HasRows, out TRichString IsUserDefined, ref TValueType Aggregator)
		{
			UseLog4Net(AllPlans, out HasRows, out IsUserDefined);
			return ReportTag.TryGetTag(HasRows, out Aggregator);
		}

        /// <summary>
        /// The strict form: missing arguments throw instead of leaving slots unfilled.
        /// </summary>
        internal static void OnPaused(TRichString ElseBlock, TRichString MaximumValue, TRichString[] FavoriteTeams)
        {
            InstallService(ElseBlock, MaximumValue, FavoriteTeams, false);
        }

        /// <summary>
        /// Fills exactly InMainThread.Length slots from the top-level arguments in OptAttributes.
        /// Each scan stops on a delimiter or at the end, and pos++ steps over that delimiter. If
        /// pos has already passed the end before a slot is filled, the text has run out. HasYield
        /// true returns and leaves the later slots null; otherwise the call throws for missing
        /// arguments. For "a", delimiter, "b" and two slots: slot 0 is "a" and pos becomes 2, slot
        /// 1 is "b" and pos becomes 4.
        /// </summary>
        internal static void InstallService(TRichString NamingStyle, TRichString OptAttributes, TRichString[] InMainThread, bool HasYield)
        {
            int pos = 0;

            for (int i = 0; i < InMainThread.Length; i++)
            {
                int begin = pos;
                TranslatedAdd(OptAttributes.ToString(), ref pos, false);
                if (pos > OptAttributes.Length)
                {
                    if (HasYield) return;
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, NamingStyle.ToString());
                }
                InMainThread[i] = OptAttributes.Substring(begin, pos - begin);
                pos++; //skip end delim.

            }
            // Text that is still left after every slot is filled means more arguments were given
            // than expected. Empty params still fill one slot with empty text.
            if (pos < OptAttributes.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, NamingStyle.ToString());

        }

		/// <summary>
		/// Splits into as many top-level arguments as the text holds. The loop runs while pos is
		/// less than or equal to the length, so empty text gives one empty argument, and a trailing
		/// delimiter gives a trailing empty argument. For "a" followed by a delimiter, the result
		/// is "a" and "". The list therefore always grows by at least one entry.
		/// </summary>
		internal static void Combinator(TRichString CatchType, TRichString Thumbnail, List<TRichString> AsBoolean)
		{
			int pos = 0;
			while (pos <= Thumbnail.Length)
			{
				int begin = pos;
                TranslatedAdd(Thumbnail.ToString(), ref pos, false);
                if (pos <= Thumbnail.Length) AsBoolean.Add(Thumbnail.Substring(begin, pos - begin));
				pos++;
			}
		}
		
    /// <summary>
    /// Maps a range-type keyword, compared case-insensitively with the invariant culture, to one of
    /// four JsonCodec values. Any other keyword throws an error that names both the keyword and the
    /// tag text.
    /// </summary>
    internal static JsonCodec ReadGenericArg(string ProperName, string Performers)
        {
            if (string.Equals(ProperName, ReportTag.ColFull1, StringComparison.InvariantCultureIgnoreCase)) return JsonCodec.DetailColumn;
			if (string.Equals(ProperName, ReportTag.RowFull1, StringComparison.InvariantCultureIgnoreCase)) return JsonCodec.Stats;
			if (string.Equals(ProperName, ReportTag.ColRange1, StringComparison.InvariantCultureIgnoreCase)) return JsonCodec.InputBus;
			if (string.Equals(ProperName, ReportTag.RowRange1, StringComparison.InvariantCultureIgnoreCase)) return JsonCodec.HiddenForm;

			FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, ProperName, Performers);
			return JsonCodec.LoopUntil;
        }

    /// <summary>
    /// Builds the named arguments for a call to a user-defined property. When the property declares
    /// parameter names in CexTryCount, the argument count must match exactly. Each argument is
    /// unquoted or converted, parsed by AssertPoint, and stored under its trimmed parameter name.
    /// The single insertions counter, starting at -1, is passed through every argument in turn.
    /// </summary>
    private static ChromeBehavior AddChildren(TextMarker OnceProp, TRichString IsInitOnly, TRichString UpdateMillis, ExcelFile RequestOptions, TextAnchorNode DefaultRadius, HostControl RegisterUrl, FlexCelReport ImportFromFile)
        {
            List<TRichString> Arguments = new List<TRichString>();
            int insertions = -1;
            Combinator(IsInitOnly, UpdateMillis, Arguments);

			ChromeBehavior parameters = null;
            if (OnceProp.CexTryCount != null && OnceProp.CexTryCount.Length != 0)
            {
                parameters = new ChromeBehavior();
                if (Arguments.Count < OnceProp.CexTryCount.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, IsInitOnly.ToString());
                if (Arguments.Count > OnceProp.CexTryCount.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IsInitOnly.ToString());

                for (int i = 0; i < OnceProp.CexTryCount.Length; i++)
                    parameters.Add(OnceProp.CexTryCount[i].Trim(), AssertPoint(TryHandlePaste(RequestOptions, Arguments[i], ref insertions), 
                        RequestOptions, DefaultRadius, insertions, RegisterUrl, ImportFromFile));
            }
            else if (UpdateMillis.Trim().Length > 0) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IsInitOnly);
			return parameters;
		}

		/// <summary>
		/// The usual entry for parsing a nested value: NewSaltLength is false and the last two
		/// numbers are zero.
		/// </summary>
		internal static TOneCellValue AssertPoint(object TypeParsers, ExcelFile ProductName, TextAnchorNode IsVector, int LastSendTime, HostControl DeliveryDate, FlexCelReport LivePreview)
		{
			return GoToNextNode(TypeParsers, ProductName, IsVector, LastSendTime, DeliveryDate, LivePreview, false, 0, 0);
		}

    /// <summary>
    /// Each pass of the loop below consumes either one literal run or one whole tag, appends its
    /// piece to Value, and moves start past what it used, until the text is used up.
    /// </summary>
    internal static TOneCellValue GoToNextNode(object AsBsonNull, ExcelFile IsBackground, TextAnchorNode RetryToolTip, int BasePath, HostControl ReplicaSetName, FlexCelReport TimeReporter, bool NewSaltLength, int SenderFactory, int LanguageVendor)
        {
            LeafAlias IntProperty = null;
            // The three name tables come from the report. Without a report they stay null, and the
            // property lookup below skips them.
            if (TimeReporter != null) IntProperty = TimeReporter.TypeCache;
            LeafNestType OnceProp = null;
            if (TimeReporter != null) OnceProp = TimeReporter.DbghdrSize;
            ToolBarLabel SvrProperty = null;
            if (TimeReporter != null) SvrProperty = TimeReporter.Minfos;

            // The format and registry fields start empty. Only the FormatRow and FormatCol tags
            // fill them, directly on the value.
            TOneCellValue Value = new TOneCellValue(IsBackground);
            Value.InsertModeImpl = BasePath;
            Value.EntityNotFound = new SomeRegistry(null, null);
            Value.TotalMemory = new SomeRegistry(null, null);
            Value.Prepares2 = null;
			Value.Event0 = null;
            Value.CurrentEncoder = null;
            Value.Items = null;

            // Only text is parsed for tags. Any other object becomes one piece unchanged in the
            // else branch.
            if (AsBsonNull is string || AsBsonNull is TRichString)
            {
                string text = AsBsonNull.ToString();
                TRichString rtext = AsBsonNull as TRichString;
                // Plain strings are wrapped in a TRichString so the tag body can always be cut
                // with the rich-text Substring.
                if (rtext == null) rtext = new TRichString(text);

                int start = 0;
                do
                {
                    int bracket = text.IndexOf(ReportTag.StrOpen, start, StringComparison.Ordinal);
                    // percent is always -1, so next is simply the position of the next open
                    // marker, or -1 when there is none.
                    int percent = -1;

                    int next = TestBinaryRead(bracket, percent);
                    // When the next tag does not begin at start, the text before it (or all the
                    // rest, when no tag is left) is a literal. For a literal "ab" before a tag at
                    // 2, the first pass appends "ab"; the next pass finds next equal to start and
                    // parses the tag.
                    if (next != start) //is an string literal.
                    {
                        if (next < 0) next = text.Length;
                        TestVersion12(AsBsonNull, text, next, ref start, Value);
                    }
                    else
                    {
                        int end = next;
                        int beginAdjust = 0;
                        int endAdjust = 0;
                        if (next == bracket)
                        {
                            // With AllAfter true, end lands on the first character of the matching
                            // close marker, so nested tags inside the body stay in the body.
                            TranslatedAdd(text, ref end, true);
                            endAdjust = 1;
                            beginAdjust = ReportTag.StrOpen.Length;
                            // A '#' right after the open marker is skipped as well, so it never
                            // becomes part of the tag name.
                            if (next + ReportTag.StrOpen.Length < text.Length && text[next + ReportTag.StrOpen.Length] == '#') beginAdjust++;
                        }
                        else
                        {
                            end = text.Length - 1;
                            beginAdjust = 2;
                        }
                        if (end < 0)
                        {
                            TestVersion12(AsBsonNull, text, text.Length, ref start, Value);
                            continue;
                        }

                        // Since start equals next here, the body length works out to end - start -
                        // beginAdjust. For a two-character open marker at 0 and a close marker at
                        // 5, the body is characters 2 to 4.
                        TRichString ReportPath = rtext.Substring(start + beginAdjust, end - (start + beginAdjust) - endAdjust + 1);
                        TRichString Properties = null;
               string tag = string.Empty;
                        TValueType itemType = TValueType.Comment;
						// Known tag names go through the switch by their TValueType. Any other
						// name is treated as a property, parameter or field reference in the else
						// branch.
						if (MergeChild(ReportPath, out tag, out Properties, ref itemType)) switch (itemType)
                        {
                            case TValueType.Comment: break;
                            case TValueType.IF: Value.ColumnText16(DataDirectory.TagSelector(IsBackground, RetryToolTip, BasePath, ReplicaSetName, TimeReporter, Value, ReportPath, Properties)); break;
                            case TValueType.IFS: Value.ColumnText16(BaseToken.GoForward(IsBackground, RetryToolTip, BasePath, ReplicaSetName, TimeReporter, Value, ReportPath, Properties)); break;
                            case TValueType.SWITCH: Value.ColumnText16(BsonJavaScript.GetGenerator(IsBackground, RetryToolTip, BasePath, ReplicaSetName, TimeReporter, Value, ReportPath, Properties)); break;
                            
							case TValueType.Evaluate:   Value.ColumnText16(new OffOnConverter(ReportPath.ToString(), Value, 
                                new CompilerAssign(Properties.ToString(), IsBackground, ReplicaSetName, TimeReporter, RetryToolTip))); break;
							case TValueType.Equal:      Value.ColumnText16(VectorReader.Permute(IsBackground, RetryToolTip, BasePath, ReplicaSetName, TimeReporter, ReportPath.ToString(), Value, Properties, -1)); break;
							// Preprocess only sets a flag on the value and adds no piece.
							case TValueType.Preprocess: Value.DisposedPool = true; break;
							case TValueType.Defined:      Value.ColumnText16(new QueryDocument(Value, ReportPath, Properties, RetryToolTip, TimeReporter, ReplicaSetName)); break;
							case TValueType.DefinedFormat:
							{
								// The format tags below need a report for their registries.
								// Without one they add nothing at all.
								if (TimeReporter == null) break;
								int formatInsertions = -1;
								// The format name is parsed as its own nested value and starts
								// with an insertions count of -1.
								TOneCellValue name= AssertPoint(Properties.ToString(), IsBackground, RetryToolTip, formatInsertions, ReplicaSetName, TimeReporter);
				SomeRegistry anns  = new SomeRegistry(TimeReporter.IntProperty1, TimeReporter.CountLocals);
								Value.ColumnText16(CaretDisplay.TestCleanup(ReportPath.ToString(), Value, name, anns));
								break;
							}

							case TValueType.FormatCell:
					{
						if (TimeReporter == null) break;
						var Formats = new List<TRichString>();
						// The first argument is the format. ReadPointers parses the rest starting
						// at index 1.
						Combinator(ReportPath, Properties, Formats);
						if (Formats.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ReportPath.ToString());
						int formatInsertions = -1;

						TOneCellValue Format = AssertPoint(Formats[0].ToString(), IsBackground, RetryToolTip, formatInsertions, ReplicaSetName, TimeReporter);
						TOneCellValue[] Pointers = ReadPointers(IsBackground, RetryToolTip, ReplicaSetName, TimeReporter, Formats, 1);
						SomeRegistry RouteSet = new SomeRegistry(TimeReporter.IntProperty1, TimeReporter.CountLocals);
						Value.ColumnText16(OperationBase.Grouping1(ReportPath.ToString(), Value, new RandomClass(RouteSet, null, Format, Pointers, SenderFactory, LanguageVendor)));
						break;
					}
			
							case TValueType.Html: 
								// Html takes exactly one argument, which must be the formula true
								// or false token in any case. Anything else throws and the error
								// lists both accepted tokens.
								TRichString[] Params = new TRichString[1];
								OnPaused(ReportPath, Properties, Params);
								bool noHeaders = false;
                    if (string.Equals(Params[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.InvariantCultureIgnoreCase)) noHeaders = true;
                    else if (!string.Equals(Params[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.InvariantCultureIgnoreCase)) 
						FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, Params[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));

							    Value.ColumnText16(new NLogLogWriter(ReportPath.ToString(), Value, noHeaders));
							break;
							
					
							case TValueType.FormatRange:
					{
						if (TimeReporter == null) break;
						var Formats = new List<TRichString>();
						Combinator(ReportPath, Properties, Formats);
						// FormatRange needs a top format and a bottom format, so its extra
						// arguments start at index 2.
						if (Formats.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ReportPath.ToString());
						int formatInsertions = -1;

						TOneCellValue FormatTop = AssertPoint(Formats[0].ToString(), IsBackground, RetryToolTip, formatInsertions, ReplicaSetName, TimeReporter);
						TOneCellValue FormatBottom  = AssertPoint(Formats[1].ToString(), IsBackground, RetryToolTip, formatInsertions, ReplicaSetName, TimeReporter);
						TOneCellValue[] Pointers = ReadPointers(IsBackground, RetryToolTip, ReplicaSetName, TimeReporter, Formats, 2);
						SomeRegistry RouteSet = new SomeRegistry(TimeReporter.IntProperty1, TimeReporter.CountLocals);
						Value.ColumnText16(new GeneralAdorner(ReportPath.ToString(), Value, new RandomClass(RouteSet, FormatTop, FormatBottom, Pointers, SenderFactory, LanguageVendor)));
						break;
					}
					case TValueType.FormatRow:
					{
						if (TimeReporter == null) break;
						var Formats = new List<TRichString>();
						Combinator(ReportPath, Properties, Formats);
						if (Formats.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ReportPath.ToString());
						int formatInsertions = -1;

						TOneCellValue WrapperInstance = AssertPoint(Formats[0].ToString(), IsBackground, RetryToolTip, formatInsertions, ReplicaSetName, TimeReporter);
						// Unlike FormatCell, FormatRow stores its format, extra values and
						// registry on the value itself, and adds only a TemplateFile marker of its
						// type. FormatCol below mirrors this with its own three fields.
						Value.Prepares2 = WrapperInstance;
						Value.CurrentEncoder = ReadPointers(IsBackground, RetryToolTip, ReplicaSetName, TimeReporter, Formats, 1);
						SomeRegistry RouteSet = new SomeRegistry(TimeReporter.IntProperty1, TimeReporter.CountLocals);
						Value.EntityNotFound = RouteSet;
						Value.ColumnText16(new TemplateFile(ReportPath.ToString(), itemType, -1));
						break;
					}
					case TValueType.FormatCol:
					{
						if (TimeReporter == null) break;
						var Formats = new List<TRichString>();
						Combinator(ReportPath, Properties, Formats);
						if (Formats.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ReportPath.ToString());
						int formatInsertions = -1;

						TOneCellValue Format = AssertPoint(Formats[0].ToString(), IsBackground, RetryToolTip, formatInsertions, ReplicaSetName, TimeReporter);
						Value.Event0 = Format;
						Value.Items = ReadPointers(IsBackground, RetryToolTip, ReplicaSetName, TimeReporter, Formats, 1);
						SomeRegistry RouteSet = new SomeRegistry(TimeReporter.IntProperty1, TimeReporter.CountLocals);
						Value.TotalMemory = RouteSet;
						Value.ColumnText16(new TemplateFile(ReportPath.ToString(), itemType, -1));
						break;
					}
					case TValueType.RowHeight: 
								TRichString[] HeightParams = new TRichString[5];
								// This passes true, so up to five arguments are read and unused
								// slots stay null.
								InstallService(ReportPath, Properties, HeightParams, true);
			    Value.ColumnText16(new MySQLDelegate(ReportPath.ToString(), Value, HeightParams, IsBackground, RetryToolTip, ReplicaSetName, TimeReporter));
								break;
					case TValueType.ColumnWidth: 
								TRichString[] WidthParams = new TRichString[5];
								InstallService(ReportPath, Properties, WidthParams, true);
				Value.ColumnText16(new JsonTokenType(ReportPath.ToString(), Value, WidthParams, IsBackground, RetryToolTip, ReplicaSetName, TimeReporter));
								break;
					case TValueType.AutofitSettings: 
								TRichString[] AutofitParams = new TRichString[5];
								InstallService(ReportPath, Properties, AutofitParams, true);
								Value.ColumnText16(new CustomAssert(ReportPath.ToString(), Value, AutofitParams[0].ToString().Trim(), CascadeMode.GetBase(AutofitParams[1]).Trim(),
									CascadeMode.GetBase(AutofitParams[2]).Trim(), CascadeMode.GetBase(AutofitParams[3]).Trim(), CascadeMode.GetBase(AutofitParams[4]).Trim()));
								break;
					case TValueType.DeleteRange: 
					{
						// DeleteRange expects two arguments: a range expression that is parsed as
						// a value, and a range-type keyword read by ReadGenericArg.
						int deleteInsertions = -1;
						TRichString[] DelParams = new TRichString[2];
						OnPaused(ReportPath, Properties, DelParams);
				Value.ColumnText16(new MvxStoreSetup(ReportPath.ToString(), Value, 
							new ReactiveList(AssertPoint(DelParams[0].ToString(), IsBackground, RetryToolTip, deleteInsertions, ReplicaSetName, TimeReporter), 
							ReadGenericArg(DelParams[1].ToString(), ReportPath.ToString()), SenderFactory, LanguageVendor)));
						break;
					}
					case TValueType.DeleteRow: 
						// The full mode spans from 1 to FlxConsts.Max_Columns + 1. The relative
						// mode uses the Left to Right span of ReplicaSetName.TheTextBox. DeleteCol
						// below does the same with rows and Top to Bottom.
						if (TestUnique(ReportPath, Properties)) Value.ColumnText16(new XrdsStrings(ReportPath.ToString(), Value,
							new BaseSource(0, 1, FlexCel.Core.FlxConsts.Max_Columns + 1, 0)));
						else Value.ColumnText16(new XrdsStrings(ReportPath.ToString(), Value, new BaseSource(0, ReplicaSetName.TheTextBox.Left, ReplicaSetName.TheTextBox.Right, 0)));
						break;
					case TValueType.DeleteCol:
						if (TestUnique(ReportPath, Properties)) Value.ColumnText16(new VenuesResponse(ReportPath.ToString(), Value,
							new ModelDto2(0, 1, FlexCel.Core.FlxConsts.Max_Rows + 1, 0)));
						else Value.ColumnText16(new VenuesResponse(ReportPath.ToString(), Value, new ModelDto2(0, ReplicaSetName.TheTextBox.Top, ReplicaSetName.TheTextBox.Bottom, 0)));
						break;
					case TValueType.MergeRange: 
								TRichString[] MergeParams = new TRichString[1];
								OnPaused(ReportPath, Properties, MergeParams);
					// MergeRange takes exactly one argument, which is passed on as text.
					Value.ColumnText16(new SentinelType(IsBackground, RetryToolTip, ReplicaSetName, TimeReporter, ReportPath.ToString(), Value, MergeParams[0].ToString()));
								break;
					
			
						
					case TValueType.Formula:   Value.ColumnText16(new UshortParser(ReportPath.ToString(), Value)); break;
						   
					case TValueType.Ref:
						var References = new List<TRichString>();
						// Ref passes every top-level argument on, with no fixed count.
						Combinator(ReportPath, Properties, References);
						Value.ColumnText16(new ProcessorMatch(IsBackground, Value, ReportPath.ToString(), References));
						break;

					case TValueType.ImgSize: Value.ColumnText16(LeafFriendFcn.BackquotesWork(IsBackground, RetryToolTip, ReplicaSetName, TimeReporter, Value, ReportPath, Properties)); break;
					case TValueType.ImgPos:  Value.ColumnText16(BindableBase.EmitYieldBreak(IsBackground, RetryToolTip, ReplicaSetName, TimeReporter, Value, ReportPath, Properties)); break;
					case TValueType.ImgFit:  Value.ColumnText16(JsonArray.ReadElem(IsBackground, RetryToolTip, ReplicaSetName, TimeReporter, Value, ReportPath, Properties)); break;

					case TValueType.ImgDelete:Value.ColumnText16(new CacheMiss(CascadeMode.GetBase(ReportPath), Value)); break;

                    case TValueType.Lookup: Value.ColumnText16(LineCurveTool.EndOfWord4(IsBackground, RetryToolTip, ReplicaSetName, TimeReporter, Value, ReportPath, Properties)); break;
					case TValueType.Array:Value.ColumnText16(GetPath.SetResult(IsBackground, RetryToolTip, ReplicaSetName, TimeReporter, Value, ReportPath, Properties)); break;
			
					// Without a report, Include becomes a TemplateFile placeholder of its type
					// instead of being expanded.
					case TValueType.Include: if (TimeReporter != null) Value.ColumnText16(FormInput.HandleResize(IsBackground, RetryToolTip, ReplicaSetName, TimeReporter, Value, ReportPath, Properties)); 
						else Value.ColumnText16(new TemplateFile(ReportPath.ToString(), itemType, -1)); 
						break;
					case TValueType.Regex: Value.ColumnText16(InstallOption.GetFooterBytes(IsBackground, RetryToolTip, BasePath, ReplicaSetName, TimeReporter, Value, ReportPath, Properties)); break;
                    case TValueType.HPageBreak: Value.ColumnText16(new MemberList(ReportPath.ToString(), Value)); break;
					case TValueType.VPageBreak: Value.ColumnText16( new SpecialModel(ReportPath.ToString(), Value)); break;

					case TValueType.AutoPageBreaks: Value.ColumnText16(SavedAdorner.DeleteUser(ReportPath, Value, Properties)); break;

					case TValueType.Aggregate: Value.ColumnText16(RestRequest.ExtractIconEx(IsBackground, RetryToolTip, BasePath, Value, ReportPath, Properties, ReplicaSetName, TimeReporter)); break;
					case TValueType.List: Value.ColumnText16(AssetFinder.GetSummary(IsBackground, RetryToolTip, BasePath, Value, ReportPath, Properties, ReplicaSetName, TimeReporter)); break;


						case TValueType.DbValue: Value.ColumnText16(ImageWriter.PushComments(IsBackground, RetryToolTip, BasePath, Value, ReportPath, Properties, ReplicaSetName, TimeReporter)); break;
							// Known tag types with no handling of their own become a TemplateFile
							// placeholder that keeps the type.
							default: Value.ColumnText16(new TemplateFile(ReportPath.ToString(), itemType, -1)); break;
                        }
                        else
                        {
                            int fontIndex = -1;
                            // When the body's first formatting run starts at its first character,
                            // that run's font index is kept so the substituted value can take the
                            // tag's font.
                            if (ReportPath.RTFRunCount > 0 && ReportPath.RTFRun(0).FirstChar == 0) fontIndex = ReportPath.RTFRun(0).FontIndex;
                            int dot = ReportPath.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
                            // Names without the DbSeparator, and any name with params, go through
                            // the lookups below. A dotted name with no params goes straight to
                            // field access.
                            if (dot < 0 || Properties.Length > 0)
                            {
                                // The lookups run in order: call parameters in RelyingParty, then
                                // user-defined properties, then the report's two other tables,
                                // then a name with a delimiter, then a dotted name. If nothing
                                // matches, the name is reported as not found.
                                int parenPos = tag.IndexOf(ReportTag.ParamDelim);
                                string propName = parenPos < 0 ? tag : tag.Substring(0, parenPos);

                                if (RetryToolTip.RelyingParty != null && RetryToolTip.RelyingParty.ContainsKey(propName)) Value.ColumnText16(new VectorReader(ReportPath.ToString(), Value, RetryToolTip.RelyingParty[propName], fontIndex));
                                else if (OnceProp != null && OnceProp.ContainsKey(propName))
                                {
                                    // A user-defined property's name stays in DoubleOBjN while its
                                    // body expands. If property P refers to P, the inner lookup
                                    // finds P already listed and throws a circular-reference
                                    // error.
                                    if (RetryToolTip.DoubleOBjN.ContainsKey(propName)) FlxMessages.ThrowException(FlxErr.ErrCircularReference, propName);
                                    RetryToolTip.DoubleOBjN.Add(propName, propName);
                                    TextMarker sprop = OnceProp[propName];
                                    ChromeBehavior parameters = AddChildren(sprop, ReportPath, Properties, IsBackground, RetryToolTip, ReplicaSetName, TimeReporter);
                                    // The body is parsed with a new TextAnchorNode built from the
                                    // shared DoubleOBjN and this call's parameters. The name is
                                    // removed from DoubleOBjN right after, so the same property
                                    // can still be used again later in the text.
                                    Value.ColumnText16( new VectorReader(ReportPath.ToString(), Value, AssertPoint(sprop.InsertionPoint, IsBackground, new TextAnchorNode(RetryToolTip.DoubleOBjN, parameters), BasePath, ReplicaSetName, TimeReporter), fontIndex));
                                    RetryToolTip.DoubleOBjN.Remove(propName);
                                }
                                else if (IntProperty != null && IntProperty.ContainsKey(propName)) Value.ColumnText16( new VectorParent(ReportPath.ToString(), Value,IntProperty[propName], fontIndex));
				else if (SvrProperty != null && SvrProperty.ContainsKey(propName)) Value.ColumnText16(HostInstaller.CreateDelegate(IsBackground, RetryToolTip, ReplicaSetName, TimeReporter, SvrProperty[propName], Value, ReportPath, Properties, fontIndex));
                                else if (parenPos >= 0)
                                {
                                    // The text after the delimiter is unquoted or converted and
                                    // then parsed. ConvertString may change BasePath here through
                                    // the ref parameter.
                                    TRichString refText = ReportPath.Substring(parenPos + 1);
                                    Value.ColumnText16( new VectorReader(ReportPath.ToString(CultureInfo.InvariantCulture), Value, AssertPoint(TryHandlePaste(IsBackground, refText, ref BasePath), IsBackground, RetryToolTip, BasePath, ReplicaSetName, TimeReporter), fontIndex));
                                }
                                else if (dot > 0) Value.ColumnText16(MixinMatch.ETagHeader(IsBackground, RetryToolTip, BasePath, Value, ReportPath, ReplicaSetName, fontIndex, TimeReporter, NewSaltLength));
                                else FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, propName);
                            }
                            else Value.ColumnText16( MixinMatch.ETagHeader(IsBackground, RetryToolTip, BasePath, Value, ReportPath, ReplicaSetName, fontIndex, TimeReporter, NewSaltLength));
                        }
                        // Parsing resumes on the character after the one the scan stopped on.
                        start = end + 1;
                    }
                } while (start < text.Length);
            }
            else
            {
                // A value that is not text is stored as a single piece, as it is.
                Value.ColumnText16(new LRUCache(Value, AsBsonNull));
            }
            return Value;
        }

        /// <summary>
        /// Parses the arguments from index Classification onward into an array, so the array is
        /// Classification entries shorter than the list. For 3 arguments and Classification 1,
        /// items 1 and 2 become the 2 entries. One insertions counter is shared across all of them.
        /// </summary>
        private static TOneCellValue[] ReadPointers(ExcelFile LoggingRules, TextAnchorNode LineId, HostControl TheItems, FlexCelReport IsNested, List<TRichString> FontSize, int Classification)
        {
            TOneCellValue[] array = new TOneCellValue[FontSize.Count - Classification];
            int insertions = -1;
            for (int i = 0; i < array.Length; i++)
                array[i] = (AssertPoint(TryHandlePaste(LoggingRules, FontSize[i + Classification], ref insertions), LoggingRules, LineId, insertions, TheItems, IsNested));
            return array;
        }

        /// <summary>
        /// Returns true for a full delete and false for a relative one. An empty argument, or the
        /// full keyword in any case, means full. The relative keyword means relative. Any other
        /// word throws, and more than one argument also throws.
        /// </summary>
        private static bool TestUnique(TRichString IsReuseSlot, TRichString IsToken)
        {
            List<TRichString> Args = new List<TRichString>();
            Combinator(IsReuseSlot, IsToken, Args);
            bool full = true;
            if (Args.Count == 1)
            {
                string arg = CascadeMode.GetBase(Args[0]);
                if (arg == null || arg.Trim().Length == 0 || string.Equals(arg, ReportTag.StrFullDelete, StringComparison.InvariantCultureIgnoreCase))
                    full = true;
                else if (string.Equals(arg, ReportTag.StrRelativeDelete, StringComparison.InvariantCultureIgnoreCase)) full = false;
                else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, arg, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
            }
            else if (Args.Count > 1) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IsReuseSlot.ToString());
            return full;
        }
	}
}
