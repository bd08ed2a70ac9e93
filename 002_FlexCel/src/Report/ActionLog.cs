/*
 * Turns a report cell's value into a TOneCellValue made of chunks. CtorNullSigner scans text for
 * tag openers and keeps the plain stretches between them as fixed text. Each tag's content goes to
 * a builder picked by its tag type; if the name is not a known tag, it is looked up in expression
 * parameters, user expressions, two tables on the report, and finally the database. SetDisabled is
 * the shared scanner that finds where a tag or argument ends, respecting quotes and parentheses.
 * AddTab splits a tag into name and parameters, and AddContent and ObjectFromYaml cut the
 * parameters into arguments. Arguments are resolved by recursing through DisableAsync, so nested
 * tags follow the same path.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal static class ActionLog
	{
		/// <summary>
		/// Returns the smaller of two positions, treating negatives as "not found". For example,
		/// (5, 3) gives 3, (5, -1) gives 5 and (-1, -1) gives -1.
		/// </summary>
		internal static int DoParse(int SemicolonToken, int Detector)
		{
			if (SemicolonToken >= 0) 
			{
				if (Detector >= 0)
                    return Math.Min(SemicolonToken, Detector);

				return SemicolonToken;
			} 

			if (Detector >= 0) 
				return Detector;

			return -1;
		}

		/// <summary>
		/// Emits the text from Sender up to (not including) BirthdayDate as one fixed chunk on
		/// WideSpaceWidth, then moves Sender to BirthdayDate so the caller's scan continues after
		/// it. For example, Sender 3 and BirthdayDate 8 emit five characters and leave Sender at 8.
		/// </summary>
		private static void RemoveJob(object RowKey, string DebuggeeState, int BirthdayDate, ref int Sender, TOneCellValue WideSpaceWidth)
		{
            object substr = DebuggeeState.Substring(Sender, BirthdayDate - Sender);
            TRichString Rich = RowKey as TRichString;
			// When the source is rich text, the piece is rebuilt from Rich at offset Sender so its
			// formatting runs line up with the cut.
			if (Rich != null) substr = new TRichString((string)substr, Rich, Sender);
			
			WideSpaceWidth.SelectMedia(new FixedTextChunk(WideSpaceWidth, substr));			
			Sender = BirthdayDate;
		}

		/// <summary>
		/// Advances FormatVersion from its start to the end of one argument, or of one tag when
		/// IsReadyForSend is true. It tracks three things: whether it is inside a quoted string,
		/// the parenthesis depth, and the tag-marker depth. It stops on a parameter delimiter found
		/// at depth zero outside quotes, or on the closing marker that brings the tag depth back to
		/// zero in tag mode. Otherwise it stops at Methodk.Length. For example, if the third
		/// character of the text is a bare delimiter, starting at 0 leaves the position at 2.
		/// </summary>
		internal static void SetDisabled(string Methodk, ref int FormatVersion, bool IsReadyForSend)
		{
            int BrackPos = 0;
            int ParenPos = 0;
            bool InStr = false;
			while(FormatVersion < Methodk.Length)
			{
				// A doubled quote inside a string is an escaped quote. Skipping its second
				// character keeps the scan inside the string.
				if (Methodk[FormatVersion] == ReportTag.StrQuote)
				{
					if (!InStr)
					{
						InStr = true;
					}
					else if (FormatVersion + 1 < Methodk.Length && Methodk[FormatVersion + 1] == ReportTag.StrQuote)
					{
						FormatVersion++;
					}
					else //in String
					{
						InStr = false;
					}
				}
				else if (!InStr)
				{
					// Outside strings, parentheses only change depth. Delimiters and tag markers
					// inside them are ignored, so function-call arguments are not split.
					if (Methodk[FormatVersion] == ReportTag.StrOpenParen)
					{
						ParenPos ++;
					}
					else if (Methodk[FormatVersion] == ReportTag.StrCloseParen)
					{
						ParenPos --;
						// A closing parenthesis with no matching opener raises an error at once,
						// reporting the character and its position.
						if (ParenPos < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Methodk[FormatVersion], FormatVersion, Methodk);
					}
					else if (ParenPos == 0)
					{
						// Markers are matched as whole strings at the current index, so a
						// multi-character opener or closer counts once, at its first character.
						if (Methodk.IndexOf(ReportTag.StrOpen, FormatVersion, StringComparison.Ordinal) == FormatVersion)
						{
							BrackPos ++;
						}
						else if (Methodk.IndexOf(ReportTag.StrClose, FormatVersion, StringComparison.Ordinal) == FormatVersion && BrackPos > 0)
						{
							BrackPos--;
							// In tag mode this returns with FormatVersion on the first character
							// of the closing marker that ends the outer tag.
							if (BrackPos == 0 & IsReadyForSend) break;
							if (BrackPos < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, FormatVersion, Methodk);
						}
						else if (BrackPos == 0 && Methodk[FormatVersion] == ReportTag.ParamDelim) break;
					}
				}

				FormatVersion++;
			}

			// Reaching the end while still inside a string, a parenthesis or a tag is an error. A
			// normal stop leaves FormatVersion at the delimiter, the closer, or Methodk.Length.
			if (InStr) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Methodk);
			if (ParenPos > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, Methodk);
			if (BrackPos > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, Methodk); 
		}

		/// <summary>
		/// Strips the surrounding quotes, so a lone pair of quotes gives the empty text. Null passes
		/// through.
		/// </summary>
		internal static TRichString CreateShape(TRichString SpeechRegion)
		{
			if (SpeechRegion == null) return SpeechRegion;
			// Both checks need at least two characters, so a lone quote is returned unchanged
			// instead of being cut to a negative length.
			if (SpeechRegion.Length >= 2 && SpeechRegion[0] == ReportTag.StrQuote && SpeechRegion[SpeechRegion.Length -1] == ReportTag.StrQuote) 
				return SpeechRegion.Substring(1, SpeechRegion.Length - 2);

			return SpeechRegion;
		}

		/// <summary>
		/// Turns one argument's text into a value. Null gives null, and a quoted argument becomes
		/// its inner text without going through the workbook.
		/// </summary>
		internal static object Listen(ExcelFile RequestCount, TRichString Chunks, ref int IfToken)
		{
			if (Chunks == null) return null;
			if (Chunks.Length >= 2 && Chunks[0] == ReportTag.StrQuote && Chunks[Chunks.Length -1]  == ReportTag.StrQuote) 
                return Chunks.Substring(1, Chunks.Length - 2);

            // Anything unquoted is handed to ExcelFile.ConvertString. IfToken is passed by
            // reference, and callers feed its updated value into the DisableAsync call that
            // follows.
            return RequestCount.ConvertString(Chunks, ref IfToken);
		}

        /// <summary>
        /// Splits tag content at its first open parenthesis. The name part is trimmed and
        /// upper-cased with the invariant culture; the parameter part is returned without its
        /// surrounding parentheses. For example, "name(a)" gives "NAME" and "a". Text with no
        /// parenthesis gives the whole trimmed text upper-cased and empty parameters.
        /// </summary>
        internal static void AddTab(TRichString MemberProvider, out string ServerUrl, out TRichString ModulesFolder)
        {
            string text = MemberProvider.ToString();
            int brack = text.IndexOf(ReportTag.StrOpenParen);
            if (brack < 0) brack = text.Length;

            ServerUrl = text.Substring(0, brack).Trim().ToUpperInvariant();
            ModulesFolder = new TRichString();
            // Only when at least one character follows the parenthesis is there a parameter part.
            // A parenthesis as the last character leaves the parameters empty.
            if (brack + 1 < text.Length) //param part
            {
                ModulesFolder = MemberProvider.Substring(brack).Trim();
                // If the trimmed rest does not end in a closing parenthesis, as in "x(a) y", the
                // whole untrimmed text becomes the name and there are no parameters.
                if (ModulesFolder[0] != ReportTag.StrOpenParen || ModulesFolder[ModulesFolder.Length - 1] != ReportTag.StrCloseParen)
                {
                    ServerUrl = text;
                    ModulesFolder = new TRichString();
                }
                else ModulesFolder = ModulesFolder.Substring(1, ModulesFolder.Length - 2);
            }
        }

        /// <summary>
        /// Splits the tag with AddTab and reports whether its name is a known tag type, storing
        /// that type in AttributeCount.
        /// </summary>
        private static bool CharRight(TRichString VisualTop, out string Product, out TRichString BodyHandler, ref TValueType AttributeCount)
		{
            AddTab(VisualTop, out Product, out BodyHandler);
			return ReportTag.TryGetTag(Product, out AttributeCount);
		}

        /// <summary>
        /// Strict form of AddContent: the parameters must supply exactly one argument per slot.
        /// </summary>
        internal static void ComputeStats(TRichString RatingSignals, TRichString IsDeferred, TRichString[] Copyright)
        {
            AddContent(RatingSignals, IsDeferred, Copyright, false);
        }

        /// <summary>
        /// Cuts the parameters into exactly DrawFrame.Length arguments, calling SetDisabled once
        /// per slot and stepping over each delimiter. For example, text "a", delimiter, "b" with
        /// two slots gives "a" and "b". With three slots it reports missing arguments; with one
        /// slot, too many. Empty parameters fill one slot with empty text. When ForeachToken is
        /// true, missing trailing slots are left null instead of raising an error.
        /// </summary>
        internal static void AddContent(TRichString InExpression, TRichString IsLast, TRichString[] DrawFrame, bool ForeachToken)
		{
			int formatPos = 0;
			for (int i = 0; i < DrawFrame.Length; i++)
			{
				int lastFormat = formatPos;
				SetDisabled(IsLast.ToString(), ref formatPos, false);
				// Only true when the previous argument already ended at the text's end and the
				// step past its delimiter overshot it.
				if (formatPos > IsLast.Length)
				{
					if (ForeachToken) return;
					FlxMessages.ThrowException(FlxErr.ErrMissingArgs, InExpression.ToString()); 
				}
				DrawFrame[i] = IsLast.Substring(lastFormat, formatPos - lastFormat);
				formatPos ++;
			}

			if (formatPos < IsLast.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, InExpression.ToString()); 
		}

        /// <summary>
        /// Cuts the parameters into as many arguments as they hold and appends them to
        /// OptAttributes. The loop runs at least once, so empty text gives one empty argument, and
        /// a trailing delimiter adds a final empty one.
        /// </summary>
        internal static void ObjectFromYaml(TRichString ExceptionRef, TRichString IntegralSets, List<TRichString> OptAttributes)
        {
            int formatPos = 0;
            do
            {
                int lastFormat = formatPos;
                SetDisabled(IntegralSets.ToString(), ref formatPos, false);
                if (formatPos <= IntegralSets.Length)
                {
                    OptAttributes.Add(IntegralSets.Substring(lastFormat, formatPos - lastFormat));
                }
                formatPos++;
            } while (formatPos <= IntegralSets.Length);
        }

        /// <summary>
        /// Maps a range-type word, ignoring case, to one of four InsertsEntity values. Any other
        /// word raises an error that names both the word and the tag text in FormIndex.
        /// </summary>
        internal static InsertsEntity GetSymReader(string Acknowledged, string FormIndex)
		{
			if (string.Equals(Acknowledged, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase))
				return InsertsEntity.SomeList;
			if (string.Equals(Acknowledged, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase))
				return InsertsEntity.WithEvents;
			if (string.Equals(Acknowledged, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase))
				return InsertsEntity.ClusterSizeCmd;
			if (string.Equals(Acknowledged, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase))
				return InsertsEntity.EndElement;
			
			FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, Acknowledged, FormIndex); 
			return InsertsEntity.ReqStream;
		}

        /// <summary>
        /// Binds a user expression's arguments to its parameter names, for a call like name(args).
        /// Each argument is resolved with Listen and then DisableAsync, and stored under its
        /// trimmed parameter name. The argument count must equal the number of names.
        /// </summary>
        private static Dictionary<string, TOneCellValue> SaveAsXml(ProxyOptions PrimaryKeySql, TRichString SkipFinally, TRichString BearerToken, ExcelFile ProviderHelper, MainStrings Projects,
			MasterWithList UserStackFrame, FlexCelReport AccessCode)
		{
			List<TRichString> myArgs = new List<TRichString>();
            ObjectFromYaml(SkipFinally, BearerToken, myArgs);

			int myIndex = -1;
            Dictionary<string, TOneCellValue> myHash = null;
			
			if (PrimaryKeySql.Adapter != null && PrimaryKeySql.Adapter.Length > 0)
			{
                myHash = new Dictionary<string, TOneCellValue>();
				if (myArgs.Count < PrimaryKeySql.Adapter.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, SkipFinally.ToString());
				if (myArgs.Count > PrimaryKeySql.Adapter.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, SkipFinally.ToString());

				for (int i = 0; i < PrimaryKeySql.Adapter.Length; i++)
				{
					// myIndex is shared across iterations: each Listen call may update it before
					// its value goes into DisableAsync.
					myHash.Add(PrimaryKeySql.Adapter[i].Trim(), DisableAsync(Listen(ProviderHelper, myArgs[i], ref myIndex), ProviderHelper, Projects, myIndex, UserStackFrame, AccessCode));
				}
			}
			else if (BearerToken.Trim().Length > 0)
			{
				// With no declared parameters, any non-blank argument text counts as too many
				// arguments.
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, SkipFinally);
			}

			// Null when the expression declares no parameters. The caller still wraps the result
			// in a new MainStrings.
			return myHash;
		}

		/// <summary>
		/// Parses a value with the defaults used everywhere except the database path: HasCookies
		/// false and both trailing integers zero.
		/// </summary>
		internal static TOneCellValue DisableAsync(object QBitCount, ExcelFile WholeSalePrice, MainStrings FacebookName, int IsEmail, MasterWithList ShowExpander, FlexCelReport PropertyKeys)
		{
			return CtorNullSigner(QBitCount, WholeSalePrice, FacebookName, IsEmail, ShowExpander, PropertyKeys, false, 0, 0);
        }

		/// <summary>
		/// Main parser. It builds a fresh TOneCellValue and appends one chunk per text stretch or
		/// tag, using SelectMedia. The integers FloatGlobalId and ShouldValidate are only forwarded
		/// into the Joiner objects of FormatCell and FormatRange, and HasCookies only to the
		/// database lookup. SecondId may be null; tags that need the report then produce nothing or
		/// a placeholder.
		/// </summary>
		internal static TOneCellValue CtorNullSigner(object CurrentSize, ExcelFile AnyChar, MainStrings MessageList, int Counter9, MasterWithList OffLabel, FlexCelReport SecondId,
			bool HasCookies, int FloatGlobalId, int ShouldValidate)
		{			
			HeightTree remove = null;
            if (SecondId != null) remove = SecondId.DelayTime;

			ExecuteMethod includes = null;
			if (SecondId != null) includes = SecondId.ChildSections;

			ConsumerInfo forceRedraw = null;
			if (SecondId != null) forceRedraw = SecondId.EndOfInput;

			// Every optional field is reset here because only the FormatRow and FormatCol tags
			// below fill them in. Each new value must start from these defaults.
			TOneCellValue ret = new TOneCellValue(AnyChar);
			ret.IdleWaitTime = Counter9;
			ret.Enterprise = new ModuleForNancy(null, null);
			ret.Pushref = new ModuleForNancy(null, null);
			ret.DirectCast = null;
			ret.StreamDeleter = null;
			ret.LinqKeywords = null;
			ret.CacheDirectory = null;

			// Values that are not text become one fixed chunk holding the raw object, with no tag
			// scanning.
			if (!(CurrentSize is String) && !(CurrentSize is TRichString))
			{
				ret.SelectMedia(new FixedTextChunk(ret, CurrentSize));
				return ret;
			}

			string msx = CurrentSize.ToString();
			TRichString RichDrawTag = CurrentSize as TRichString;
            if (RichDrawTag == null) RichDrawTag = new TRichString(msx);

			// Because this is a do-while loop, even an empty string runs once. IndexOf finds
			// nothing, so one empty text chunk is emitted.
			int i = 0;
			do 
			{
				int posBrStart = msx.IndexOf(ReportTag.StrOpen, i, StringComparison.Ordinal);
                int posDefEnd = -1;

                int posV1 = DoParse(posBrStart, posDefEnd);
						
				// Either the next opener lies further on, or there is none (-1, replaced by the
				// text length). Either way, the text up to it becomes a fixed chunk and i moves to
				// it.
				if (posV1 != i) //found text before tag or at end of tag.
				{
					if (posV1 < 0) posV1 = msx.Length;
					RemoveJob(CurrentSize, msx, posV1, ref i, ret);
				}
				else //beginTag. posBrStart == posV1
				{
                    int posBrEnd = posV1;

                    int len = 0;
                    int sols = 0;
                    if (posV1 == posBrStart)
                    {
                        // In tag mode SetDisabled leaves posBrEnd on the closing marker that
                        // matches this opener, so nested tags stay inside the content.
                        SetDisabled(msx, ref posBrEnd, true);
                        sols = 1;
                        len = ReportTag.StrOpen.Length;

                        // A '#' right after the opener is skipped, so it never becomes part of the
                        // tag name.
                        if (posV1 + ReportTag.StrOpen.Length < msx.Length && msx[posV1 + ReportTag.StrOpen.Length] == '#')
                        {
                            len++;
                        }
                    }
                    else
                    {
                        posBrEnd = msx.Length - 1;
                        len = 2;
                    }

					if (posBrEnd < 0) 
						RemoveJob(CurrentSize, msx, msx.Length, ref i, ret);
					else 
					{
						// Content runs from just after the opener, plus the skipped '#' if
						// present, to just before the closing marker. For example, an opener at 4
						// with length L and a closer found at 20 gives content starting at 4 + L
						// and ending at 19.
						TRichString drawTag = RichDrawTag.Substring(i + len, posBrEnd - (i + len) -  sols + 1);
						TRichString drawProp = null;

						String propertyName = String.Empty;
						TValueType actionTaken = TValueType.Comment;
						// Known tag names build their own chunk kind. Anything else falls through
						// to name resolution in the else branch.
						if (CharRight(drawTag, out propertyName, out drawProp, ref actionTaken)) 
						{
							switch (actionTaken)
							{
								// Comment tags add no chunk, so they contribute nothing to the
								// cell.
								case TValueType.Comment:
									break;
				
								case TValueType.IF:
                                    ret.SelectMedia(ZeroIdChecker.DownloadItem(AnyChar, MessageList, Counter9, OffLabel, SecondId, ret, drawTag, drawProp));
									break;

                                case TValueType.IFS:
                                    ret.SelectMedia(ModelDto3.BinaryRead(AnyChar, MessageList, Counter9, OffLabel, SecondId, ret, drawTag, drawProp));
                                    break;

								case TValueType.SWITCH:
                                    ret.SelectMedia(RESTCommand.TestSlaveOk(AnyChar, MessageList, Counter9, OffLabel, SecondId, ret, drawTag, drawProp));
                                    break;

                                case TValueType.Evaluate:
                                    ret.SelectMedia(FakeSkill.ReadUInt64(drawTag.ToString(), drawProp, ret, AnyChar, OffLabel, SecondId, MessageList));
                                    break;
				
								case TValueType.Equal:
									ret.SelectMedia(PosConverter.SchedulerError(AnyChar, MessageList, Counter9, OffLabel, SecondId, drawTag.ToString(), ret, drawProp, -1));
									break;
			
								case TValueType.Preprocess:
									// Preprocess adds no chunk. It only sets the Shadows flag on
									// the result.
									ret.Shadows = true;
									break;

                                case TValueType.Defined:
									ret.SelectMedia(new ActivityBase(ret, drawTag, drawProp, MessageList, SecondId, OffLabel));
									break;
				
								case TValueType.DefinedFormat:
									// These tags need the report's Aborted and TimeTriggers
									// objects. Without a report they are dropped.
									if (SecondId == null) break;
                                    int myIndex = -1;
                                    TOneCellValue expr = DisableAsync(drawProp.ToString(), AnyChar, MessageList, myIndex, OffLabel, SecondId);
                                    ModuleForNancy enableSpell = new ModuleForNancy(SecondId.Aborted, SecondId.TimeTriggers);
                                    ret.SelectMedia(MockRealm.RaiseEventPair(drawTag.ToString(), ret, expr, enableSpell));
									break;

								case TValueType.FormatCell:
									if (SecondId == null) break;
									List<TRichString> formatCellArgs = new List<TRichString>();
                                    ObjectFromYaml(drawTag, drawProp, formatCellArgs);
									if (formatCellArgs.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, drawTag.ToString());
									int newIndex = -1;
									// The first argument is parsed as template text itself, not
									// through Listen, so its quotes are kept. The remaining
									// arguments are resolved by TryFindParent.
									TOneCellValue format = DisableAsync(formatCellArgs[0].ToString(), AnyChar, MessageList, newIndex, OffLabel, SecondId);

									// Arguments from index 1 onward become the extra operands.
									// FormatRange below starts at index 2 because it takes two
									// leading arguments.
									TOneCellValue[] exprs = TryFindParent(AnyChar, MessageList, OffLabel, SecondId, formatCellArgs, 1);
									
									ModuleForNancy xvals = new ModuleForNancy(SecondId.Aborted, SecondId.TimeTriggers);
									ret.SelectMedia(Something.StopService(drawTag.ToString(), ret, new Joiner(xvals, null, format, exprs, FloatGlobalId, ShouldValidate)));
									break;

                                case TValueType.Html:
                                    TRichString[] expr2 = new TRichString[1];
                                    ComputeStats(drawTag, drawProp, expr2);
                                    bool suffix = false;
                                    // The single argument must match the formula language's TRUE
                                    // or FALSE token, ignoring case. Anything else raises an error
                                    // that lists both accepted words.
                                    if (string.Equals(expr2[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) suffix = true;
                                    else if (!string.Equals(expr2[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                                        FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, expr2[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));

                                    ret.SelectMedia(new MathUtils(drawTag.ToString(), ret, suffix));
									break;

								case TValueType.FormatRange:
									if (SecondId == null) break;
									List<TRichString> formRangeArgs = new List<TRichString>();
                                    ObjectFromYaml(drawTag, drawProp, formRangeArgs);
									if (formRangeArgs.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, drawTag.ToString());
									int formRangeIndex = -1;
									TOneCellValue range1 = DisableAsync(formRangeArgs[0].ToString(), AnyChar, MessageList, formRangeIndex, OffLabel, SecondId);
									TOneCellValue range2 = DisableAsync(formRangeArgs[1].ToString(), AnyChar, MessageList, formRangeIndex, OffLabel, SecondId);

									TOneCellValue[] myOps = TryFindParent(AnyChar, MessageList, OffLabel, SecondId, formRangeArgs, 2);

									ModuleForNancy xvalSt = new ModuleForNancy(SecondId.Aborted, SecondId.TimeTriggers);
									ret.SelectMedia(new BsonSymbol(drawTag.ToString(), ret, new Joiner(xvalSt, range1, range2, myOps, FloatGlobalId, ShouldValidate)));
									break;
				
								case TValueType.FormatRow:
									if (SecondId == null) break;
									List<TRichString> formatRowArgs = new List<TRichString>();
                                    ObjectFromYaml(drawTag, drawProp, formatRowArgs);
									if (formatRowArgs.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, drawTag.ToString());
									int newRideIndex = -1;
                                    TOneCellValue expr1 = DisableAsync(formatRowArgs[0].ToString(), AnyChar, MessageList, newRideIndex, OffLabel, SecondId);
									// Row and column formats are stored on the result itself
									// rather than in a chunk. The SearchPanel added afterwards
									// only holds the tag's place in the text.
									ret.DirectCast = expr1;
									ret.LinqKeywords = TryFindParent(AnyChar, MessageList, OffLabel, SecondId, formatRowArgs, 1);
									ModuleForNancy xvalS = new ModuleForNancy(SecondId.Aborted, SecondId.TimeTriggers);
                                    ret.Enterprise = xvalS;
                                    ret.SelectMedia(new SearchPanel(drawTag.ToString(), actionTaken, -1));
									break;
				
								case TValueType.FormatCol:
									if (SecondId == null) break;
									List<TRichString> formatColArgs = new List<TRichString>();
									ObjectFromYaml(drawTag, drawProp, formatColArgs);
									if (formatColArgs.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, drawTag.ToString());
									int newColIndex = -1;
									TOneCellValue expr0 = DisableAsync(formatColArgs[0].ToString(), AnyChar, MessageList, newColIndex, OffLabel, SecondId);
									ret.StreamDeleter = expr0;
                                    ret.CacheDirectory = TryFindParent(AnyChar, MessageList, OffLabel, SecondId, formatColArgs, 1);
                                    ModuleForNancy xvalE = new ModuleForNancy(SecondId.Aborted, SecondId.TimeTriggers);
                                    ret.Pushref = xvalE;
                                    ret.SelectMedia(new SearchPanel(drawTag.ToString(), actionTaken, -1));
									break;
				
								case TValueType.RowHeight:
                                    TRichString[] drawPr = new TRichString[5];
                                    // Lenient split: up to five arguments, and any not supplied
                                    // stay null for the chunk to handle.
                                    AddContent(drawTag, drawProp, drawPr, true);
                                    ret.SelectMedia(new StaticContent(drawTag.ToString(), ret, drawPr, AnyChar, MessageList, OffLabel, SecondId));
									break;

                                case TValueType.ColumnWidth:
                                    TRichString[] drawP = new TRichString[5];
                                    AddContent(drawTag, drawProp, drawP, true);
                                    ret.SelectMedia(new RandomClass(drawTag.ToString(), ret, drawP, AnyChar, MessageList, OffLabel, SecondId));
                                    break;

                                case TValueType.AutofitSettings:
                                    TRichString[] drawP2 = new TRichString[5];
                                    AddContent(drawTag, drawProp, drawP2, true);
                                    ret.SelectMedia(new ArrayWrapper(drawTag.ToString(), ret, drawP2[0].ToString().Trim(),
                                        SearchPane.AddScope(drawP2[1]).Trim(), SearchPane.AddScope(drawP2[2]).Trim(), SearchPane.AddScope(drawP2[3]).Trim(), SearchPane.AddScope(drawP2[4]).Trim()));
                                    break;

								case TValueType.DeleteRange: 
                                    int deleteExprIndex = -1; 

                                    TRichString[] delParams = new TRichString[2];
                                    ComputeStats(drawTag, drawProp, delParams);

                                    TOneCellValue delExpr = DisableAsync(delParams[0].ToString(), AnyChar, MessageList, deleteExprIndex, OffLabel, SecondId);
                                    // The second argument selects the range type through
                                    // GetSymReader. An unknown word raises an error.
                                    InsertsEntity delMode = GetSymReader(delParams[1].ToString(), drawTag.ToString());
                                 
                                    ret.SelectMedia(new ToolBarButton(drawTag.ToString(), ret, new SingleVNode(delExpr, delMode, FloatGlobalId, ShouldValidate)));
									break;

								case TValueType.DeleteRow: 
                                    // A full delete (no argument or the full-delete word) is built
                                    // with 1 and FlxConsts.Max_Columns + 1. A relative delete uses
                                    // the Left and Right of OffLabel.ShowSpinner instead.
                                    // DeleteCol mirrors this with rows, Top and Bottom.
                                    if (ReverseString(drawTag, drawProp)) ret.SelectMedia(new KayakRegistry(drawTag.ToString(), ret, new FlexCel.Core.LetExpr(0, 1, FlxConsts.Max_Columns + 1, 0)));
									else ret.SelectMedia(new KayakRegistry(drawTag.ToString(), ret, new FlexCel.Core.LetExpr(0, OffLabel.ShowSpinner.Left, OffLabel.ShowSpinner.Right, 0)));

									break;

								case TValueType.DeleteCol: 
									if (ReverseString(drawTag, drawProp)) ret.SelectMedia(new ImportExpr(drawTag.ToString(), ret, new BsonDouble(0, 1, FlxConsts.Max_Rows + 1, 0)));
									else ret.SelectMedia(new ImportExpr(drawTag.ToString(), ret, new BsonDouble(0, OffLabel.ShowSpinner.Top, OffLabel.ShowSpinner.Bottom,  0)));

									break;

								case TValueType.MergeRange: 
									TRichString[] mergeParams = new TRichString[1];
                                    ComputeStats(drawTag, drawProp, mergeParams);
									ret.SelectMedia(new TreeTraversal(AnyChar, MessageList, OffLabel, SecondId, drawTag.ToString(), ret, mergeParams[0].ToString()));
									break;

								case TValueType.Formula: 
									ret.SelectMedia(new ProcessorMatch(drawTag.ToString(), ret));
									break;

								case TValueType.Ref: 
									List<TRichString> refArgs = new List<TRichString>();
                                    ObjectFromYaml(drawTag, drawProp, refArgs);
									ret.SelectMedia(new ModifierEntity(AnyChar, ret, drawTag.ToString(), refArgs));
                                    break;

                                case TValueType.ImgSize:
									ret.SelectMedia(RouteResponses.VisitSelect(AnyChar, MessageList, OffLabel, SecondId, ret, drawTag, drawProp));
									break;

								case TValueType.ImgPos:
									ret.SelectMedia(GzipSerializer.Argument(AnyChar, MessageList, OffLabel, SecondId, ret, drawTag, drawProp));
									break;

								case TValueType.ImgFit:
									ret.SelectMedia(TBandType.OnBeginClose(AnyChar, MessageList, OffLabel, SecondId, ret, drawTag, drawProp));
									break;

								case TValueType.ImgDelete:
									ret.SelectMedia(new StatementList(SearchPane.AddScope(drawTag), ret));
									break;

								case TValueType.Lookup:
									ret.SelectMedia(ActionCommand.TryReadNext(AnyChar, MessageList, OffLabel, SecondId, ret, drawTag, drawProp));
                                    break;

                                case TValueType.Array:
									ret.SelectMedia(ResultReport.TestAppend(AnyChar, MessageList, OffLabel, SecondId, ret, drawTag, drawProp));
									break;

								case TValueType.Include:
									// Without a report an Include tag is kept as a placeholder
									// instead of being dropped.
									if (SecondId != null) 
                                        ret.SelectMedia(JConstructor.ForceSync(AnyChar, MessageList, OffLabel, SecondId, ret, drawTag, drawProp));
									else
                                        ret.SelectMedia(new SearchPanel(drawTag.ToString(), actionTaken, -1));

									break;

								case TValueType.Regex: 
									ret.SelectMedia(TcpConnection.HasExtension(AnyChar, MessageList, Counter9, OffLabel, SecondId, ret, drawTag, drawProp));
									break;

								case TValueType.HPageBreak:
									ret.SelectMedia(new GrandParent(drawTag.ToString(), ret));
									break;

								case TValueType.VPageBreak:
									ret.SelectMedia(new Seqable(drawTag.ToString(), ret));
									break;

								case TValueType.AutoPageBreaks: 
									ret.SelectMedia(SMHasher.IsAnonymous(drawTag, ret, drawProp));
									break;

                                case TValueType.Aggregate: 
                                    ret.SelectMedia(IndexedSeq.ShortenThis(AnyChar, MessageList, Counter9, ret, drawTag, drawProp, OffLabel, SecondId));
                                    break;

								case TValueType.List:
									ret.SelectMedia(AllQualifier.GetSystemMenu(AnyChar, MessageList, Counter9, ret, drawTag, drawProp, OffLabel, SecondId));
									break;

								case TValueType.DbValue: 
									ret.SelectMedia(RelationType.MiLightGreen(AnyChar, MessageList, Counter9, ret, drawTag, drawProp, OffLabel, SecondId));
									break;
				
								// Known tag types with no case here are kept as a SearchPanel
								// carrying the tag text and type.
								default:
									ret.SelectMedia(new SearchPanel(drawTag.ToString(), actionTaken, -1));
									break;
							}
							
						}
						else
						{
                            int DataColor = -1;
							// If the tag's first formatting run starts at character 0, its font
							// index is passed to the value chunk; otherwise -1.
							if (drawTag.RTFRunCount > 0 && drawTag.RTFRun(0).FirstChar == 0) DataColor = drawTag.RTFRun(0).FontIndex;
							int dbIndex = drawTag.ToString().IndexOf(ReportTag.DbSeparator, System.StringComparison.Ordinal);
							// Tags with parameters, or without a database separator, are resolved
							// by name. A bare tag containing the separator goes straight to the
							// database lookup.
							if (dbIndex < 0 || drawProp.Length > 0)
							{
								string tag = propertyName;
								int comma = tag.IndexOf(ReportTag.ParamDelim);
								// Only the text before the first parameter delimiter is the name
								// to look up. For example, "name", delimiter, "x" looks up "name".
								String myTag = comma < 0 ? tag : tag.Substring(0, comma);
								// Lookups run in a fixed order and the first table holding the
								// name wins: values in scope, user expressions, the DelayTime
								// table, the EndOfInput table.
								if (MessageList.BuffPosition != null && MessageList.BuffPosition.ContainsKey(myTag))
								{
									ret.SelectMedia(new PosConverter(drawTag.ToString(), ret, MessageList.BuffPosition[myTag], DataColor));
								}
								else if (includes != null && includes.ContainsKey(myTag))
								{
									// MinValue counts how deeply user expressions are nested. An
									// expression that refers to itself keeps raising it until it
									// passes ExpressionRecursionLimit and a circular-reference
									// error is raised. It is decremented after a normal expansion.
									MessageList.MinValue++;
									if (MessageList.MinValue > SecondId.ExpressionRecursionLimit) FlxMessages.ThrowException(FlxErr.ErrCircularReference, myTag);
                                    ProxyOptions pHash = includes[myTag];
									Dictionary<string, TOneCellValue> pRows = SaveAsXml(pHash, drawTag, drawProp, AnyChar, MessageList, OffLabel, SecondId);
									// The expression body is parsed with a new MainStrings built
									// from the nesting count and the bound arguments, so its
									// parameter names resolve in the first lookup above.
									ret.SelectMedia(new PosConverter(drawTag.ToString(), ret, DisableAsync(pHash.InlineSig, AnyChar, new MainStrings(MessageList.MinValue, pRows), Counter9, OffLabel, SecondId), DataColor));
									MessageList.MinValue--;
								}
								else if (remove != null && remove.ContainsKey(myTag))
								{
									ret.SelectMedia(new HoistedField(drawTag.ToString(), ret, remove[myTag], DataColor));
								}
								else if (forceRedraw != null && forceRedraw.ContainsKey(myTag))
								{
									ret.SelectMedia(RawBsonArray.MouseUp(AnyChar, MessageList, OffLabel, SecondId, forceRedraw[myTag], ret, drawTag, drawProp, DataColor));
								}
								else if (comma >= 0)
								{
									// The text after the delimiter is resolved as a value.
									// Counter9 is passed by reference, so any change Listen makes
									// also affects later tags in this same cell.
									TRichString paramPart = drawTag.Substring(comma + 1);
									ret.SelectMedia(new PosConverter(drawTag.ToString(CultureInfo.InvariantCulture), ret, 
										DisableAsync(Listen(AnyChar, paramPart, ref Counter9), AnyChar, MessageList, Counter9, OffLabel, SecondId), DataColor));
								}
								else if (dbIndex > 0)
								{
									ret.SelectMedia(UrlNewTarget.FindWord4(AnyChar, MessageList, Counter9, ret, drawTag, OffLabel, DataColor, SecondId, HasCookies));
								}
								else
								{
									FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, myTag);
								}
							}
							else //all Unknown tags go to database to get the value.
							{
								ret.SelectMedia(UrlNewTarget.FindWord4(AnyChar, MessageList, Counter9, ret, drawTag, OffLabel, DataColor, SecondId, HasCookies));
							}
						}
					}
					// Scanning resumes one past where SetDisabled stopped, so text after the tag
					// begins a new stretch.
					i = posBrEnd + 1; 
				}
			} while ( i < msx.Length); 

			return ret;
		}

		/// <summary>
		/// Resolves every argument from index NavigateToData onward, using Listen and then
		/// DisableAsync. Because myIndex is shared, each call sees the value left by the one
		/// before.
		/// </summary>
		private static TOneCellValue[] TryFindParent(ExcelFile TopMessage, MainStrings FavoriteFlavor, MasterWithList AdjustContent, FlexCelReport IssuedUtc, List<TRichString> IntValues, int NavigateToData)
		{
			TOneCellValue[] ep = new TOneCellValue[IntValues.Count - NavigateToData];
			int myIndex = -1;
			for (int i = 0; i < ep.Length; i++)
			{
				ep[i] = DisableAsync(Listen(TopMessage, IntValues[i + NavigateToData], ref myIndex), TopMessage, FavoriteFlavor, myIndex, AdjustContent, IssuedUtc);
			}
			return ep;
		}

		/// <summary>
		/// Returns true for a full delete and false for a relative one. No argument, a blank
		/// argument or the full-delete word give true; the relative-delete word gives false. Any
		/// other word, or more than one argument, raises an error.
		/// </summary>
		private static bool ReverseString(TRichString FormName, TRichString PasswordFormat)
		{
			List<TRichString> myArgs = new List<TRichString>();
            ObjectFromYaml(FormName, PasswordFormat, myArgs);

			bool rel = true;
			if (myArgs.Count == 1)
			{
				string sr = SearchPane.AddScope(myArgs[0]);
				// The comparison uses the argument without trimming, so the words must match
				// exactly apart from case.
				if (sr == null || sr.Trim().Length == 0 || string.Equals(sr, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase)) rel = true;
				else if (string.Equals(sr, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase)) rel = false;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, sr, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
			}
			else if (myArgs.Count > 1)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, FormName.ToString());
			}

			return rel;
		}
	}
}
