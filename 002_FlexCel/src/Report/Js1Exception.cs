/*
 * Turns report cell text into a TOneCellValue built from pieces: runs of literal text and tag
 * expressions. WriteIntFixed walks the text and hands each literal stretch to HandleSubCount. It
 * uses TestMapMember to find where each tag ends, honouring quotes, parentheses and nested tags.
 * BadInput and AlsoListenTo split a tag into a name and its argument text, and known tag types are
 * dispatched through a switch to builders in other classes. Arguments are split by NotJson1 (fixed
 * slots) or CreateComplete (any count) and are usually parsed again through Schedule, so nested
 * expressions recurse. Names that are not tags are looked up among variables, parameters, names
 * and arguments, and a counter on FileActions limits how deeply parameters can expand.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using FlexCel.Core;
using FlexCel.Render;
using System.Security;
using System.Xml;


namespace FlexCel.Report
{
	/// <summary>
	/// Static helpers with no fields. All state comes from the arguments, mainly the TOneCellValue
	/// being filled and the FileActions depth counter.
	/// </summary>
	internal static class Js1Exception
	{
		/// <summary>
		/// Returns the smaller of two positions and treats negative values as "not found": (5,3)
		/// gives 3, (5,-1) gives 5 and (-1,-1) gives -1. WriteIntFixed passes -1 as the second
		/// value, so there it just passes the search result through.
		/// </summary>
		internal static int CompareField(int LeaseId, int IsSentinel)
        {
			if (LeaseId >= 0)
			{
				if (IsSentinel >= 0)
				{
					return Math.Min(LeaseId, IsSentinel);
				}
				else
				{
					return LeaseId;
				}
			}
			else
			{
				if (IsSentinel >= 0)
				{
					return IsSentinel;
				}
				else
				{
					return -1;
				}
			}
		}


        /// <summary>
        /// Adds the literal text from Protection up to, but not including, InQueryString as one
        /// piece of NumberOfYields. It then moves Protection to InQueryString, so the caller's
        /// cursor continues after that text. When the source is a TRichString, the piece is built
        /// as a TRichString from the substring, the source and the start offset instead of as a
        /// plain string.
        /// </summary>
        private static void HandleSubCount(object Flushes, string TypeInstance, int InQueryString, ref int Protection, TOneCellValue NumberOfYields)
        {
			Object UnformattedText = TypeInstance.Substring(Protection, InQueryString - Protection);

			TRichString StrUnformattedText = Flushes as TRichString;
			if (StrUnformattedText != null) UnformattedText = new TRichString((string)UnformattedText, StrUnformattedText, Protection);

			NumberOfYields.OnEndRequest(new ClassMapBase(NumberOfYields, UnformattedText));

			Protection = InQueryString;
        }


        /// <summary>
        /// Moves SecondsRunning from its starting point to the end of one token. A quote switches
        /// to a quoted state in which nothing else counts. Outside quotes it tracks parenthesis
        /// depth and, at depth zero, how deeply tag openers and closers are nested. It stops on a
        /// ParamDelim at top level with no open tag. When Frames is true it also stops on the
        /// closer that brings tag nesting back to zero. Otherwise it runs to the end of the text.
        /// Unbalanced quotes, parentheses or tags throw once the scan is over.
        /// </summary>
        internal static void TestMapMember(string DefaultToken, ref int SecondsRunning, bool Frames)
        {
			int UncloseParens = 0;
			int OpenParens = 0;

			bool Quoted = false;
			while(SecondsRunning < DefaultToken.Length)
			{
				if (DefaultToken[SecondsRunning] == ReportTag.StrQuote)
				{
					if (!Quoted)
					{
						Quoted = true;
					}
					else
					{
						// Two quotes in a row inside a quoted run stand for one literal quote.
						// This extra step plus the increment at the bottom skip both, and the
						// quoted state stays on.
						if (SecondsRunning + 1 < DefaultToken.Length && DefaultToken[SecondsRunning + 1] == ReportTag.StrQuote)
						{
							SecondsRunning += 1;
						}
						else
						{
							Quoted = false;
						}
					}
					
				}
				else if (!Quoted)
				{
					if (DefaultToken[SecondsRunning] == ReportTag.StrOpenParen) OpenParens++;
					else if (DefaultToken[SecondsRunning] == ReportTag.StrCloseParen) 
					{
						OpenParens--;
						if (OpenParens < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, DefaultToken[SecondsRunning], SecondsRunning, DefaultToken);   //I don't expect to get here, since the extra ")" is ignored before TestMapMember. In any case, an exception is better than a stack overflow.
					}
					else if (OpenParens == 0)
					{
                        // Tag markers are only counted outside parentheses, so a tag opener inside
                        // a function argument does not change the nesting. A closer with no open
                        // tag is ignored rather than counted.
                        if (DefaultToken.IndexOf(ReportTag.StrOpen, SecondsRunning, StringComparison.Ordinal) == SecondsRunning) UncloseParens++;
                        else if (DefaultToken.IndexOf(ReportTag.StrClose, SecondsRunning, StringComparison.Ordinal) == SecondsRunning && UncloseParens > 0)
						{
							UncloseParens--;
							// With Frames set, SecondsRunning is left on the first character of
							// the closer that matches the opening tag. WriteIntFixed uses that
							// position as the end of the tag.
							if (UncloseParens == 0 && Frames) break;
							if (UncloseParens < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, SecondsRunning, DefaultToken);   //I don't expect to get here, since the extra ")" is ignored before TestMapMember. In any case, an exception is better than a stack overflow.
						}
                        else if (UncloseParens == 0 && DefaultToken[SecondsRunning] == ReportTag.ParamDelim)break;
					}
				}
				SecondsRunning++;
			}

			// After a normal end SecondsRunning equals the text length. These checks reject text
			// that opened a quote, a parenthesis or a tag and never closed it.
			if (Quoted) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, DefaultToken);
            if (OpenParens > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, DefaultToken);
            if (UncloseParens > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, DefaultToken);
        }

        /// <summary>
        /// Strips surrounding quotes, so a bare pair of quotes gives the empty text.
        /// </summary>
        internal static TRichString DeleteTag(TRichString OrderItem)
        {
            if (OrderItem == null) return OrderItem;
            // The length check keeps a lone quote character as it is. Two quotes with nothing
            // between them give empty text.
            if (OrderItem.Length >= 2 && OrderItem[0] == ReportTag.StrQuote && OrderItem[OrderItem.Length - 1] == ReportTag.StrQuote) return OrderItem.Substring(1, OrderItem.Length - 2);
            return OrderItem;
        }
        /// <summary>
        /// Turns one argument into a value. Null stays null. Text wrapped in quotes becomes the
        /// text inside them, with no conversion and IsUnreadOnly left untouched. Anything else goes
        /// to the ExcelFile's ConvertString, which receives IsUnreadOnly by reference.
        /// </summary>
        internal static object BalanceLeftDel(FlexCel.Core.ExcelFile EpochId, TRichString ErrorContext, ref int IsUnreadOnly)
        {
            if (ErrorContext == null) return null;
            if (ErrorContext.Length >= 2 && ErrorContext[0] == ReportTag.StrQuote && ErrorContext[ErrorContext.Length - 1] == ReportTag.StrQuote) return ErrorContext.Substring(1, ErrorContext.Length - 2);

            return EpochId.ConvertString(ErrorContext, ref IsUnreadOnly);
        }

		/// <summary>
		/// Splits tag text of the form "NAME(args)" into the trimmed, upper-cased name and the text
		/// inside the outer parentheses. For example, " if (a,b) " gives "IF" and "a,b". Without a
		/// '(' the whole text is the name. A '(' as the last character gives the name before it and
		/// no arguments.
		/// </summary>
		internal static void BadInput(TRichString ChannelName, out string WriteState, out TRichString SpaRoom8)
		{
			string Cmd1 = ChannelName.ToString();
			int i = Cmd1.IndexOf(ReportTag.StrOpenParen);
			if (i < 0) i = Cmd1.Length;

			WriteState = Cmd1.Substring(0, i).Trim().ToUpperInvariant();
			SpaRoom8 = new TRichString();

			if (i + 1 < Cmd1.Length)
			{
				// The arguments are cut from the rich text rather than from the plain string, so
				// they keep their formatting runs.
				SpaRoom8 = ChannelName.Substring(i).Trim();

				// The trimmed rest always begins with the '(' found above, so this rejects text
				// whose last character is not ')'. In that case the original text, neither trimmed
				// nor upper-cased, becomes the name and the arguments are empty.
				if (SpaRoom8[0] != ReportTag.StrOpenParen || SpaRoom8[SpaRoom8.Length - 1] != ReportTag.StrCloseParen)
				{
					WriteState = Cmd1;
					SpaRoom8 = new TRichString();
					return;
				}
				SpaRoom8 = SpaRoom8.Substring(1, SpaRoom8.Length - 2);
			}
		}

		/// <summary>
		/// Splits the tag text and looks the name up in ReportTag. True means the name is a known
		/// tag, and AddDevices then holds its type.
		/// </summary>
		private static bool AlsoListenTo(TRichString IsCount, out string BaseText, out TRichString ClientMode, ref TValueType AddDevices)
		{
			BadInput(IsCount, out BaseText, out ClientMode);
			return ReportTag.TryGetTag(BaseText, out AddDevices);
		}
        /// <summary>
        /// Splits into exactly BlacklistHosts.Length arguments. Fewer or more arguments throw.
        /// </summary>
        internal static void MergeInto(TRichString StrokeText, TRichString Suffix, TRichString[] BlacklistHosts)
        {
            NotJson1(StrokeText, Suffix, BlacklistHosts, false);
        }

        /// <summary>
        /// Fills ContentMD5 with consecutive arguments of MainToolBar. TestMapMember is used so
        /// that delimiters inside quotes, parentheses or nested tags do not split. Taking ',' as
        /// the delimiter, "a,b" into three slots works like this: slot 0 gets "a" and the cursor
        /// moves to 2; slot 1 gets "b" and the cursor moves to 4; on the third pass the cursor is
        /// past the length. With HasInput that returns early and leaves slot 2 null; without it the
        /// call throws for missing arguments. Slot 0 is always filled, possibly with empty text.
        /// </summary>
        internal static void NotJson1(TRichString MySyntaxErrors, TRichString MainToolBar, TRichString[] ContentMD5, bool HasInput)
        {
            int SecondsRunning = 0;
            for (int i = 0; i < ContentMD5.Length; i++)
            {
                int CorrectCurs = SecondsRunning;
                TestMapMember(MainToolBar.ToString(), ref SecondsRunning, false);
                // The cursor can only pass the length when the previous argument already reached
                // the end and the increment below stepped past it. That means the text held fewer
                // arguments than slots.
                if (SecondsRunning > MainToolBar.Length)
                {
                    if (HasInput) return;
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, MySyntaxErrors.ToString());
                }
                ContentMD5[i] = MainToolBar.Substring(CorrectCurs, SecondsRunning - CorrectCurs);
                SecondsRunning++;
            }
            // Text left after the last slot means there were more arguments than slots. For
            // example, "a,b,c" into two slots leaves the cursor at 4 of 5.
            if (SecondsRunning < MainToolBar.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, MySyntaxErrors.ToString());
        }
        /// <summary>
        /// Splits ContextKey into all of its top-level arguments and appends them to BuilderStack.
        /// At least one item is always added: empty text gives one empty argument, and a trailing
        /// delimiter gives a trailing empty one ("a," gives "a" and "").
        /// </summary>
        internal static void CreateComplete(FlexCel.Core.TRichString LineItems, TRichString ContextKey, List<TRichString> BuilderStack)
        {
            int SecondsRunning = 0;

            do
            {
                int CorrectCurs = SecondsRunning;
                TestMapMember(ContextKey.ToString(), ref SecondsRunning, false);
                if (SecondsRunning <= ContextKey.Length)
                {
                    BuilderStack.Add(ContextKey.Substring(CorrectCurs, SecondsRunning - CorrectCurs));
                }
                SecondsRunning++;
            }
            while (SecondsRunning <= ContextKey.Length);
        }

		/// <summary>
		/// Maps a range-type keyword, compared without case, to the ParserState that DeleteRange
		/// uses. Unknown keywords are reported through FlxMessages.ThrowException together with the
		/// whole tag text. The final return only gives that path a value.
		/// </summary>
		internal static ParserState CreateTwo(string GrandParent, string OutputFiles)
		{
			if (string.Equals(GrandParent, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return ParserState.NotSet;
			if (string.Equals(GrandParent, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return ParserState.Hash2;
			if (string.Equals(GrandParent, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return ParserState.Oauth2ScopeBox;
			if (string.Equals(GrandParent, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return ParserState.UuidStandard;
			if (string.Equals(GrandParent, ReportTag.StrDontInsertRanges, StringComparison.OrdinalIgnoreCase)) return ParserState.QueueDisabled;
			FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, GrandParent, OutputFiles);
			return ParserState.OffParent;
		}

		/// <summary>
		/// Builds the name-to-value map for a call to a report parameter. The argument text is
		/// split with CreateComplete, and the count must exactly equal the number of names declared
		/// in Package. Because empty text still yields one argument, a parameter with two names
		/// called with nothing fails as missing arguments. Each name is trimmed and bound to its
		/// argument, which is parsed through BalanceLeftDel and Schedule. A parameter with no
		/// declared names accepts only blank argument text and then returns null.
		/// </summary>
		private static MessageHandler OnStepComplete(QueryOperator QueryUrl, TRichString InlineCssFiles, TRichString HasRows, ExcelFile SingleEntry, 
             FileActions Clauses, ConstantCast DesiredValue, FlexCelReport SitePrecedence)
		{
			List<TRichString> ScriptStream = new List<TRichString>();
			// One value is shared by all arguments and passed by reference. Whatever ConvertString
			// sets while reading one argument carries over into the parsing of the next.
			int Hotfixes = -1;
			CreateComplete(InlineCssFiles, HasRows, ScriptStream);

			MessageHandler CurArgs = null;
			if (QueryUrl.Package != null && QueryUrl.Package.Length > 0)
			{
				CurArgs = new MessageHandler();

				if (ScriptStream.Count < QueryUrl.Package.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, InlineCssFiles.ToString());
				if (ScriptStream.Count > QueryUrl.Package.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, InlineCssFiles.ToString());

				for (int i = 0; i < QueryUrl.Package.Length; i++)
				{
					CurArgs.Add(QueryUrl.Package[i].Trim(), Schedule(BalanceLeftDel(SingleEntry, ScriptStream[i], ref Hotfixes), SingleEntry,Clauses, Hotfixes, DesiredValue, SitePrecedence));
				}
			}
			else
			{
				if (HasRows.Trim().Length > 0) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, InlineCssFiles);
			}
			return CurArgs;
		}

		/// <summary>
		/// Parses with defaults: KeyUpdates off and zero for the two values that are passed on to
		/// ObjectReader and SimpleJob1.
		/// </summary>
		internal static TOneCellValue Schedule(object SchedulerType, ExcelFile DetailColumn,
			FileActions EventBus, int Combinator, ConstantCast ErrorUri, FlexCelReport Maximumspeed)
		{
			return WriteIntFixed(SchedulerType, DetailColumn, EventBus, Combinator, ErrorUri, Maximumspeed, false, 0, 0);
		}

		/// <summary>
		/// Fills a new TOneCellValue with pieces through OnEndRequest, in text order. A value that
		/// is not text becomes a single constant piece. Text is scanned in a loop. The stretch
		/// before the next tag opener becomes a literal piece. Each tag is cut out, split into name
		/// and arguments, and then either dispatched by its tag type or resolved as a data
		/// reference. Tag arguments are parsed by calling Schedule again, so nested tags recurse.
		/// </summary>
		internal static TOneCellValue WriteIntFixed(object GetOnly, ExcelFile FooValueBar,
			FileActions Deployments, int AccessTokenUrl, ConstantCast UrlPrefix, FlexCelReport Iterations, 
			bool KeyUpdates, int IsExplicit, int AlsoInPath)
		{
			// These three lookups come from the report: names, parameters and arguments. Without a
			// report they stay null, which turns off the matching lookup branches further down.
			RepositoryStub MyTimeOut = null;
			if (Iterations != null) MyTimeOut = Iterations.IsEditing;

			BundlePipeline FirstMemberBase = null;
			if (Iterations != null) FirstMemberBase = Iterations.ProviderPrompt;

			NewLineFinder MainArgument = null;
			if (Iterations != null) MainArgument = Iterations.ConfigsDefault;


			
			// The row and column format slots are reset here, so only FormatRow and FormatCol tags
			// in this text can fill them.
			TOneCellValue CellPosition = new TOneCellValue(FooValueBar);
			CellPosition.Value3 = AccessTokenUrl;
			CellPosition.JsonURL = new CV_SIGNATURE(null, null);
			CellPosition.RecOEM = new CV_SIGNATURE(null, null);
			CellPosition.GrowLimit = null;
			CellPosition.EndColumn = null;
			CellPosition.RemoveMethod = null;
			CellPosition.SequencePoint = null;

			if (!(GetOnly is string) && !(GetOnly is TRichString))
			{
				CellPosition.OnEndRequest(new ClassMapBase(CellPosition, GetOnly));
				return CellPosition;
			}

			string AllParms = GetOnly.ToString();
			TRichString ParentProc = GetOnly as TRichString;
			if (ParentProc == null) ParentProc = new TRichString(AllParms);
			int SecondsRunning = 0;
			do
			{
				int StrNewCurPos = AllParms.IndexOf(ReportTag.StrOpen, SecondsRunning, StringComparison.Ordinal);
				int IgnoreTags = CompareField(StrNewCurPos, -1);

				// No tag starts at the cursor. Everything up to the next opener, or to the end
				// when there is none, becomes one literal piece.
				if (IgnoreTags != SecondsRunning)
				{
					if (IgnoreTags < 0) IgnoreTags = AllParms.Length;
					HandleSubCount(GetOnly, AllParms, IgnoreTags, ref SecondsRunning, CellPosition);
				}
				else
				{
					int IntNewCurPos = IgnoreTags;
					int IntPosDif = 0;
					int CurPosDif = 0;
					if (IgnoreTags == StrNewCurPos)
					{
						// The scan starts at the opener itself, so tags nested inside this tag are
						// skipped and it stops on the matching closer.
						TestMapMember(AllParms, ref IntNewCurPos, true);
						CurPosDif = 1;
						IntPosDif = ReportTag.StrOpen.Length;
						// A '#' right after the opener is skipped as well and is not part of the
						// tag text.
						if (IgnoreTags + ReportTag.StrOpen.Length < AllParms.Length && AllParms[IgnoreTags + ReportTag.StrOpen.Length] == '#') IntPosDif++;
					}
					else
					{
						IntNewCurPos = AllParms.Length - 1;
						IntPosDif = 2;
					}

					//ParseParam
					if (IntNewCurPos < 0) HandleSubCount(GetOnly, AllParms, AllParms.Length, ref SecondsRunning, CellPosition);
					else
					{
						// The inner text runs from after the opener up to the start of the closer.
						// Example: with an opener of length 2 at position 4 and a closer starting
						// at 9, the length is 9 - 6 - 1 + 1 = 3, which covers positions 6 to 8.
						TRichString AllParams = ParentProc.Substring(SecondsRunning + IntPosDif, IntNewCurPos - (SecondsRunning + IntPosDif) - CurPosDif + 1);

						TRichString BlankContextMsg = null;
						string ScreenReader = string.Empty;
						TValueType CellType = TValueType.Comment;

						// Known tag names go to the switch. Anything else falls through to the
						// data-reference lookup below.
						if (AlsoListenTo(AllParams, out ScreenReader, out BlankContextMsg, ref CellType))
						{
							switch (CellType)
							{
								// Comment and Hyperlink tags add no piece. Their text is consumed
								// and dropped.
								case TValueType.Comment:
									break;
								case TValueType.Hyperlink:
									break;
								case TValueType.IF:
									CellPosition.OnEndRequest(MethodDefSig.AsOperator(FooValueBar, Deployments, AccessTokenUrl, UrlPrefix,
										Iterations, CellPosition, AllParams, BlankContextMsg));
									break;
								case TValueType.IFS:
									CellPosition.OnEndRequest(NewLineType.InfoException(FooValueBar, Deployments, AccessTokenUrl, UrlPrefix,
										Iterations, CellPosition, AllParams, BlankContextMsg));
									break;
								case TValueType.SWITCH:
									CellPosition.OnEndRequest(InnerSource.CollectStats(FooValueBar, Deployments, AccessTokenUrl, UrlPrefix,
										Iterations, CellPosition, AllParams, BlankContextMsg));
									break;
								case TValueType.Evaluate:
									CellPosition.OnEndRequest(DenialReason.Receive(AllParams.ToString(), BlankContextMsg, 	CellPosition, 
										FooValueBar,	UrlPrefix,	Iterations, Deployments));
									break;
								case TValueType.Equal:
									CellPosition.OnEndRequest(CacheItem.IListInsert(FooValueBar, Deployments, AccessTokenUrl, UrlPrefix, 
										Iterations, 	AllParams.ToString(), CellPosition, BlankContextMsg, -1));
									break;
								case TValueType.Preprocess:
									// Only sets a flag on the cell value and adds no piece.
									CellPosition.TrimmedLength = true; //Can only appear as the first command.
									break;
								case TValueType.Defined:
									CellPosition.OnEndRequest(new FlexCel.Core.AudienceScope(CellPosition, AllParams, BlankContextMsg, Deployments, Iterations, UrlPrefix));
									break;
								case TValueType.DefinedFormat:
								{
									if (Iterations == null) break; //Shouldn't happen.
									int CurrParseState = -1;
									// The tag's whole argument text is parsed as one expression,
									// with the state reset to -1, and the result becomes the
									// format source.
									TOneCellValue Class1 = Schedule(BlankContextMsg.ToString(), FooValueBar, 	Deployments, CurrParseState, UrlPrefix, Iterations); //Parameter formats (date, currency, etc) are not allowed in the parameters = { p: { "Format": "yyyy"} } for example. Use "....../Format"
									CV_SIGNATURE CheckTrim = new CV_SIGNATURE(Iterations.Filter2,	Iterations.GetAllUrl);
									CellPosition.OnEndRequest(OptionalNode.NameStartsWith(AllParams.ToString(), CellPosition, Class1, CheckTrim));
								}
									break;
								case TValueType.FormatCell:
								{
									if (Iterations == null) break; //Shouldn't happen.

									// The first argument is the format expression. Any further
									// arguments are parsed by VerifyProtocol into extra values,
									// and everything is packed into an ObjectReader together with
									// the report's Filter2 and GetAllUrl.
									List<TRichString> Sml = new List<TRichString>();
									CreateComplete(AllParams, BlankContextMsg, Sml);

									if (Sml.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, AllParams.ToString());

									int CurrParseState = -1;
									TOneCellValue Class1 = Schedule(Sml[0].ToString(), FooValueBar, 	Deployments, CurrParseState, UrlPrefix, Iterations); //Parameter formats (date, currency, etc) are not allowed in the parameters = { p: { "Format": "yyyy"} } for example. Use "....../Format"
									TOneCellValue[] method1 = VerifyProtocol(FooValueBar, Deployments, UrlPrefix, Iterations, Sml, 1);
									CV_SIGNATURE CheckTrim = new CV_SIGNATURE(Iterations.Filter2,	Iterations.GetAllUrl);
									CellPosition.OnEndRequest(Health.ParseTestCase(AllParams.ToString(), 	CellPosition, new ObjectReader(CheckTrim, null, Class1, method1, IsExplicit, AlsoInPath)));
								}
									break;
								case TValueType.Html:
									TRichString[] ConstructorTypes = new TRichString[1];
									MergeInto(AllParams, BlankContextMsg, ConstructorTypes);
									bool ListenerName = false;
									// Html takes exactly one argument, which must be the formula
									// engine's text for TRUE or FALSE, in any case. Anything else
									// throws.
									if (string.Equals(ConstructorTypes[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) ListenerName = true;
									else if (!string.Equals(ConstructorTypes[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) FlxMessages.ThrowException(
										FlxErr.ErrInvalidHtmlParam, ConstructorTypes[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), 
										TFormulaMessages.TokenString(TFormulaToken.fmTrue));
									CellPosition.OnEndRequest(new ActionCommand(AllParams.ToString(), CellPosition, ListenerName));
									break;
								case TValueType.FormatRange:
								{
									if (Iterations == null) break; //Shouldn't happen.
									List<TRichString> CanonicalFileNames = new List<TRichString>();
									CreateComplete(AllParams, BlankContextMsg, CanonicalFileNames);
									// FormatRange needs at least two arguments. The first two are
									// parsed as separate values, and any extra values start at
									// index 2.
									if (CanonicalFileNames.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, AllParams.ToString());

									int CurrParseState = -1;
									TOneCellValue QuoteMode = Schedule(CanonicalFileNames[0].ToString(), FooValueBar, Deployments, CurrParseState, UrlPrefix, Iterations); //Parameter formats (date, currency, etc) are not allowed in the parameters = { p: { "Format": "yyyy"} } for example. Use "....../Format"
									TOneCellValue Class1 = Schedule(CanonicalFileNames[1].ToString(), FooValueBar, Deployments, CurrParseState, UrlPrefix, Iterations); //Parameter formats (date, currency, etc) are not allowed in the parameters = { p: { "Format": "yyyy"} } for example. Use "....../Format"
									TOneCellValue[] method1 = VerifyProtocol(FooValueBar, Deployments, UrlPrefix, Iterations, CanonicalFileNames, 2);
									CV_SIGNATURE CheckTrim = new CV_SIGNATURE(Iterations.Filter2,	Iterations.GetAllUrl);
									CellPosition.OnEndRequest(new CronTrigger(AllParams.ToString(), CellPosition, 
										new ObjectReader(CheckTrim, QuoteMode, Class1, method1, IsExplicit, AlsoInPath)));
								}
									break;
								case TValueType.FormatRow:
								{
									if (Iterations == null) break; //Shouldn't happen.

									List<TRichString> Sml = new List<TRichString>();
									CreateComplete(AllParams, BlankContextMsg, Sml);

									if (Sml.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, AllParams.ToString());

									int CurrParseState = -1;
									TOneCellValue Class1 = Schedule(Sml[0].ToString(), FooValueBar, 	Deployments, CurrParseState, UrlPrefix, Iterations); //Parameter formats (date, currency, etc) are not allowed in the parameters = { p: { "Format": "yyyy"} } for example. Use "....../Format"
									// FormatRow builds no piece of its own. It stores the format
									// value, the extra values and the signature on the cell value
									// itself, then adds a MarshalInfo marker for the tag.
									CellPosition.GrowLimit = Class1;
									CellPosition.RemoveMethod = VerifyProtocol(FooValueBar, Deployments, UrlPrefix, Iterations, Sml, 1);
									CV_SIGNATURE CheckTrim = new CV_SIGNATURE(Iterations.Filter2,	Iterations.GetAllUrl);
									CellPosition.JsonURL = CheckTrim;
									CellPosition.OnEndRequest(new MarshalInfo(AllParams.ToString(), CellType, -1));
								}
									break;
								case TValueType.FormatCol:
								{
									if (Iterations == null) break; //Shouldn't happen.

									List<TRichString> Sml = new List<TRichString>();
									CreateComplete(AllParams, BlankContextMsg, Sml);

									if (Sml.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, AllParams.ToString());

									int CurrParseState = -1;
									TOneCellValue Class1 = Schedule(Sml[0].ToString(), FooValueBar, 	Deployments, CurrParseState, UrlPrefix, Iterations); //Parameter formats (date, currency, etc) are not allowed in the parameters = { p: { "Format": "yyyy"} } for example. Use "....../Format"
									// Same as FormatRow, but using the column slots EndColumn,
									// SequencePoint and RecOEM.
									CellPosition.EndColumn = Class1;
									CellPosition.SequencePoint = VerifyProtocol(FooValueBar, Deployments, UrlPrefix, Iterations, Sml, 1);
									CV_SIGNATURE CheckTrim = new CV_SIGNATURE(Iterations.Filter2,	Iterations.GetAllUrl);
									CellPosition.RecOEM = CheckTrim;
									CellPosition.OnEndRequest(new MarshalInfo(AllParams.ToString(), CellType, -1));
								}
									break;
								case TValueType.RowHeight:
									TRichString[] Constraints = new TRichString[5];
									// Takes up to five arguments. With HasInput true fewer are
									// accepted, and the unused slots stay null.
									NotJson1(AllParams, BlankContextMsg, Constraints, true);
									CellPosition.OnEndRequest(new ModelProcessor(AllParams.ToString(), CellPosition, Constraints, FooValueBar, 	Deployments, UrlPrefix, Iterations));
									break;
								case TValueType.ColumnWidth:
									TRichString[] Constraints1 = new TRichString[5];
									NotJson1(AllParams, BlankContextMsg, Constraints1, true);
									CellPosition.OnEndRequest(new XmlPIMapping(AllParams.ToString(), CellPosition, Constraints1, FooValueBar, 	Deployments, UrlPrefix, Iterations));
									break;
								case TValueType.SheetVisible:
									TRichString[] Constraints2 = new TRichString[1];
									// Exactly one argument. With HasInput false, fewer or more
									// throw.
									NotJson1(AllParams, BlankContextMsg, Constraints2, false);
									CellPosition.OnEndRequest(new ModuleForNancy(AllParams.ToString(), CellPosition, Constraints2, FooValueBar, 	Deployments, UrlPrefix, Iterations));
									break;
								case TValueType.AutofitSettings:
									TRichString[] Constraints3 = new TRichString[5];
									NotJson1(AllParams, BlankContextMsg, Constraints3, true);
									// NotJson1 always fills slot 0, so it is read directly. The
									// later slots may be null and go through IdentityTest1.
									CellPosition.OnEndRequest(new RecType(AllParams.ToString(), CellPosition, Constraints3[0].ToString().Trim(), JsonException.IdentityTest1(Constraints3[1]).Trim(), 
										JsonException.IdentityTest1(Constraints3[2]).Trim(), JsonException.IdentityTest1(Constraints3[3]).Trim(), JsonException.IdentityTest1(Constraints3[4]).Trim()));
									break;
								case TValueType.DeleteRange:
								{
									int CurrParseState = -1;
									TRichString[] TypeMemberCount = new TRichString[2];
									// DeleteRange takes exactly two arguments: the range
									// expression, which is parsed as a value, and a range-type
									// keyword that CreateTwo maps.
									MergeInto(AllParams, BlankContextMsg, TypeMemberCount);

									CellPosition.OnEndRequest(new ProjectsSample(AllParams.ToString(), CellPosition, new SimpleJob1(Schedule(TypeMemberCount[0].ToString(), FooValueBar,
										Deployments, CurrParseState, UrlPrefix, Iterations), CreateTwo(TypeMemberCount[1].ToString(), AllParams.ToString()), IsExplicit, AlsoInPath)));
								}
									break;
								case TValueType.DeleteRow:
								{
									// When Deactivate returns true the delete spans 1 to
									// Max_Columns + 1. Otherwise the span comes from the Left and
									// Right of UrlPrefix.WatermarkText.
									if (Deactivate(AllParams, BlankContextMsg)) CellPosition.OnEndRequest(new PdbSource(AllParams.ToString(), CellPosition, new ChildWindow(0, 1, FlxConsts.Max_Columns + 1, 0)));
									else CellPosition.OnEndRequest(new PdbSource(AllParams.ToString(), CellPosition, new ChildWindow(0, UrlPrefix.WatermarkText.Left, UrlPrefix.WatermarkText.Right, 0)));
								}
									break;
								case TValueType.DeleteCol:
								{
									// Same rule for columns, using Max_Rows + 1 or the Top and
									// Bottom of UrlPrefix.WatermarkText.
									if (Deactivate(AllParams, BlankContextMsg)) CellPosition.OnEndRequest(new PolyFillType(AllParams.ToString(), CellPosition, new RedBranch(0, 1, FlxConsts.Max_Rows + 1, 0)));
									else CellPosition.OnEndRequest(new PolyFillType(AllParams.ToString(), CellPosition, new RedBranch(0, UrlPrefix.WatermarkText.Top, UrlPrefix.WatermarkText.Bottom, 0)));
								}
									break;
								case TValueType.MergeRange:
									TRichString[] Dialog = new TRichString[1];
									// Exactly one argument, passed on as plain text.
									MergeInto(AllParams, BlankContextMsg, Dialog);
									CellPosition.OnEndRequest(new FlexCel.Core.Int32Enum(	FooValueBar, Deployments, 	UrlPrefix, Iterations, AllParams.ToString(), CellPosition, Dialog[0].ToString()));
									break;
								case TValueType.Formula:
									CellPosition.OnEndRequest(new CV_LVARFLAGS(AllParams.ToString(), CellPosition));
									break;
								case TValueType.Ref:
								{
									List<TRichString> Sml = new List<TRichString>();
									// Ref keeps all of its arguments, however many there are,
									// without parsing them.
									CreateComplete(AllParams, BlankContextMsg, Sml);
									CellPosition.OnEndRequest(new ProxyBehavior(FooValueBar, Deployments, UrlPrefix, Iterations, CellPosition, AllParams.ToString(), Sml));
								}
									break;
								case TValueType.ImgSize:
									CellPosition.OnEndRequest(DraftOrderItem.AsSingleton(FooValueBar, Deployments,
										UrlPrefix, Iterations, CellPosition, 	AllParams, BlankContextMsg));
									break;
								case TValueType.ImgPos:
									CellPosition.OnEndRequest(CommandHelper.TryHandleCopy(FooValueBar, Deployments, UrlPrefix, Iterations, CellPosition, AllParams, 
                                       BlankContextMsg));
									break;
								case TValueType.ImgFit:
									CellPosition.OnEndRequest(ArraySeq_ulong.ThreadNameTest(FooValueBar, Deployments, UrlPrefix, Iterations, CellPosition, AllParams, 
                                       BlankContextMsg));
									break;
								case TValueType.ImgDelete:
									// Passes the whole tag text through IdentityTest1 instead of
									// the split arguments.
									CellPosition.OnEndRequest(new InputNode(JsonException.IdentityTest1(AllParams), CellPosition));
									break;
								case TValueType.Lookup:
									CellPosition.OnEndRequest(LeafULong.WithCount(FooValueBar, 	Deployments, UrlPrefix, Iterations, CellPosition, AllParams, BlankContextMsg));
									break;
								case TValueType.Array:
									CellPosition.OnEndRequest(RouteFixture.GetNextReply(FooValueBar, Deployments, UrlPrefix, Iterations, CellPosition, AllParams, 	BlankContextMsg));
									break;
								case TValueType.Include:
									// Include needs a report. Without one, only a marker piece is
									// added.
									if (Iterations != null)	CellPosition.OnEndRequest(CecilLoader.WhenAny(FooValueBar, Deployments, UrlPrefix,	Iterations, CellPosition, AllParams, 
										BlankContextMsg));
									else CellPosition.OnEndRequest(new MarshalInfo(AllParams.ToString(), CellType, -1));
									break;
								case TValueType.Regex:
									CellPosition.OnEndRequest(FeedReader.BuildList(FooValueBar, 	Deployments, AccessTokenUrl, UrlPrefix, Iterations, 	CellPosition, AllParams, 
                                       BlankContextMsg));
									break;
								case TValueType.HPageBreak:
									CellPosition.OnEndRequest(new JsonConverter(AllParams.ToString(), CellPosition));
									break;
								case TValueType.VPageBreak:
									CellPosition.OnEndRequest(new EndpointDriver(AllParams.ToString(), CellPosition));
									break;
								case TValueType.AutoPageBreaks:
									CellPosition.OnEndRequest(CachedMethods.KeyDown2(AllParams, CellPosition, BlankContextMsg));
									break;
								case TValueType.Aggregate:
									CellPosition.OnEndRequest(FlashProvider.PortInUse(FooValueBar, Deployments, AccessTokenUrl, CellPosition, AllParams, BlankContextMsg, 
                                       UrlPrefix, Iterations));
									break;
								case TValueType.List:
									CellPosition.OnEndRequest(GeneralDTO.FindTypeMember(FooValueBar, 	Deployments, AccessTokenUrl, CellPosition, AllParams, BlankContextMsg, UrlPrefix, Iterations));
									break;
								case TValueType.DbValue:
									CellPosition.OnEndRequest(MainProgram.GetDropTarget(FooValueBar,	Deployments, AccessTokenUrl, CellPosition, AllParams, BlankContextMsg, UrlPrefix, Iterations));
									break;
								case TValueType.SwapChartSeries:
									CellPosition.OnEndRequest(NotFoundRoute.ConvertToSByte(FooValueBar,	Deployments, AccessTokenUrl, CellPosition, AllParams, BlankContextMsg, UrlPrefix, Iterations));
									break;
								// Recognised tag types that have no handling of their own here get
								// a MarshalInfo marker that carries the tag type.
								default:
									CellPosition.OnEndRequest(new MarshalInfo(AllParams.ToString(), CellType, -1));
									break;
							}

							// In a do-while loop, continue jumps to the loop condition, so the
							// cursor has to be moved past the tag first.
							SecondsRunning = IntNewCurPos + 1;
							continue;
						}

						int CodeCart = -1;
						// If the first formatted run starts at character 0, its font index is
						// passed to the value piece. Otherwise -1 is passed.
						if (AllParams.RTFRunCount > 0 && AllParams.RTFRun(0).FirstChar == 0) CodeCart = AllParams.RTFRun(0).FontIndex;

                        // Position of DbSeparator, which decides below between a plain name and a
                        // dotted data-set field.
                        int FormInfo = AllParams.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

                        // The plain-name path is taken when there is no separator or when the tag
                        // had parenthesised arguments. Lookups are tried in order: variables in
                        // ImContext, parameters, names, cell arguments, free-form arguments, then
                        // a dotted field. The first match wins, so a parameter hides a name with
                        // the same text.
                        if (FormInfo < 0 || BlankContextMsg.Length > 0)      //ignore ".." in a format like ##0.0.  Format always go with a "," before.
						{
							string FirstArg = ScreenReader;
							int DebugImpact = FirstArg.IndexOf(ReportTag.ParamDelim);
							// Only the part before the first ParamDelim is the name. For example,
							// "A1,count=33" looks up "A1".
							string ChangeElapse = (DebugImpact < 0) ? FirstArg : FirstArg.Substring(0, DebugImpact);

							if (Deployments.ImContext != null && Deployments.ImContext.ContainsKey(ChangeElapse)) //takes from a php variable ($...)
							{
								CellPosition.OnEndRequest(new CacheItem(AllParams.ToString(), CellPosition, Deployments.ImContext[ChangeElapse], CodeCart));
							}
							else  if (FirstMemberBase != null && FirstMemberBase.ContainsKey(ChangeElapse)) //it is a parameter
							{
								// OutIdx counts nested parameter expansions. Each expansion raises
								// it, and going over the report's ExpressionRecursionLimit is
								// reported as a circular reference.
								Deployments.OutIdx++;
								if (Deployments.OutIdx > Iterations.ExpressionRecursionLimit) FlxMessages.ThrowException(FlxErr.ErrCircularReference, ChangeElapse);
								QueryOperator UrlQuery = FirstMemberBase[ChangeElapse];
								// The parameter's definition is parsed with a new FileActions that
								// carries the current depth and the bound arguments. This is how
								// the definition sees the arguments of this call.
								MessageHandler Subquery = OnStepComplete(UrlQuery, AllParams, BlankContextMsg, FooValueBar, Deployments, UrlPrefix, Iterations);
								CellPosition.OnEndRequest(new CacheItem(AllParams.ToString(), CellPosition, Schedule(UrlQuery.ShowVersionEnv, 
									FooValueBar, new FileActions(Deployments.OutIdx, Subquery), AccessTokenUrl, UrlPrefix, Iterations), CodeCart));
								Deployments.OutIdx--;
							}
							else if (MyTimeOut != null && MyTimeOut.ContainsKey(ChangeElapse)) //name
							{
								CellPosition.OnEndRequest(new CustomProfile1(AllParams.ToString(), CellPosition, MyTimeOut[ChangeElapse], CodeCart));
							}
								//here we should pass through non-arguments names before trying to add more arguments, or it would throw an unclear exception
							else if (MainArgument != null && MainArgument.ContainsKey(ChangeElapse)) //new argument (cell with specific ref) $A1
							{
								CellPosition.OnEndRequest(StatsContainer.GetRouteData(FooValueBar, Deployments, UrlPrefix, Iterations, MainArgument[ChangeElapse], CellPosition, 
                                   AllParams, BlankContextMsg, CodeCart));
							}
							else if (DebugImpact >= 0) //new argument (free form) $A1, count=33, mul=3  We need this one or it can be confused with the new argument $A1, where $A1, now is an old-style argument.
							{
								// Everything after the first delimiter is parsed as the value.
								// AccessTokenUrl is this method's own parameter and is passed by
								// reference, so ConvertString may change it for this piece and for
								// all later pieces of the text.
								TRichString Expression = AllParams.Substring(DebugImpact + 1);
								CellPosition.OnEndRequest(new CacheItem(AllParams.ToString(CultureInfo.InvariantCulture), CellPosition, 	
									Schedule(BalanceLeftDel(FooValueBar, Expression, ref AccessTokenUrl),	FooValueBar, Deployments, AccessTokenUrl, 
									UrlPrefix, Iterations), CodeCart));
							}
							else if (FormInfo > 0)  //ignore ".." in a param like ${{p,{x},y}}. Actually ignoring it will trigger an exception later, but it's a safer tone.
							{
								// Reached only when the separator is not at position 0. A
								// separator at position 0 with no arguments ends in the
								// property-not-found error.
								CellPosition.OnEndRequest(_Default.CheckIsFrozen(FooValueBar, Deployments, AccessTokenUrl, CellPosition, AllParams, UrlPrefix, CodeCart, Iterations, KeyUpdates));
							}
							else FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, ChangeElapse);
						}
						else
						{
							// A dotted field reference with no arguments, handled by the same
							// builder as the dotted case above.
							CellPosition.OnEndRequest(_Default.CheckIsFrozen(FooValueBar, Deployments, AccessTokenUrl, CellPosition, AllParams, UrlPrefix, CodeCart, Iterations, KeyUpdates));
						}

						SecondsRunning = IntNewCurPos + 1;
					}
				}
			} while (SecondsRunning < AllParms.Length);

			return CellPosition;
		}


        /// <summary>
        /// Parses the list items from index EmployerIds onward into values; for example, four items
        /// with one skipped give three. Callers check the count first, so the array length is never
        /// negative. FormSetup starts at -1 and is shared by reference across the items.
        /// </summary>
        private static TOneCellValue[] VerifyProtocol(ExcelFile BreakAfter, FileActions RequestQueue, ConstantCast BaseDate, FlexCelReport BaseCodec, 
             List<TRichString> HasLayout, int EmployerIds)
        {
            TOneCellValue[] SingleHeaderPatterns = new TOneCellValue[HasLayout.Count - EmployerIds];
            int FormSetup = -1;
            for (int i = 0; i < SingleHeaderPatterns.Length; i++)
            {
                SingleHeaderPatterns[i] = Schedule(BalanceLeftDel(BreakAfter, HasLayout[i + EmployerIds], ref FormSetup), BreakAfter, RequestQueue, 	FormSetup, BaseDate, BaseCodec);
            }

            return SingleHeaderPatterns;
        }

		/// <summary>
		/// Reads the delete mode of DeleteRow and DeleteCol. No argument, a blank one or the
		/// full-delete keyword gives true. The relative keyword gives false. Anything else, or more
		/// than one argument, throws. CreateComplete always yields at least one item, so an empty
		/// argument list arrives as one blank item.
		/// </summary>
		private static bool Deactivate(TRichString IsOrganizer, TRichString IsReturnValue)
        {
			List<TRichString> Sml = new List<TRichString>();
			CreateComplete(IsOrganizer, IsReturnValue, Sml);

			bool Deactivated = true;
			if (Sml.Count == 1)
			{
				string Ret2 = JsonException.IdentityTest1(Sml[0]);
                if (Ret2 == null || Ret2.Trim().Length == 0 || string.Equals(Ret2, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase)) Deactivated = true;
                else if (string.Equals(Ret2, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase)) Deactivated = false;
                else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, Ret2, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
			}
			else if (Sml.Count > 1) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IsOrganizer.ToString());

			return Deactivated;
        }
    }
}
