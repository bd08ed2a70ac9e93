/*
 * Turns template cell text into a TOneCellValue built from sections. OnContinue walks the text and
 * copies each literal run through EnterMode. At each tag opening it uses ParseTypeName to find
 * where the tag closes, honoring quotes, parentheses and nested tags. ApplyRules and WriteAsXml
 * split the tag into an uppercase name and its parameter text, and the name then picks a handler
 * that appends a section through RenderFont. Parameter text is split by GetObject into a fixed
 * number of slots or by Trivial into a list. Names that are not tags are resolved against the
 * RequestTrace and report collections, and those lookups recurse through HasCondition.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal static class InsertedNode
	{
		/// <summary>
		/// Picks the nearer of two search hits, where a negative value means not found. For example
		/// (5, 3) gives 3, (-1, 7) gives 7 and (-1, -1) gives -1.
		/// </summary>
		internal static int NameEndsWith(int BinaryValue, int InputProperty)
		{
			if (BinaryValue >= 0)
			{
				if (InputProperty >= 0) return Math.Min(BinaryValue, InputProperty);
				return BinaryValue;
			}
			if (InputProperty >= 0) return InputProperty;
			return -1;
		}
		/// <summary>
		/// Emits the text from WatermarkText up to WrappedProxy as one section. When the source is
		/// a TRichString, the piece is rebuilt as rich text taken from offset WatermarkText so its
		/// formatting is kept. WatermarkText is then moved to WrappedProxy, so the caller's scan
		/// resumes after the literal.
		/// </summary>
		private static void EnterMode(object WatermarkColor, string CamelCaseText, int WrappedProxy, ref int WatermarkText, TOneCellValue KnownTypeCode)
		{
			object text3 = CamelCaseText.Substring(WatermarkText, WrappedProxy - WatermarkText);
			FlexCel.Core.TRichString IncludedBody2 = WatermarkColor as FlexCel.Core.TRichString;
			if (IncludedBody2 != null) text3 = new FlexCel.Core.TRichString((string)text3, IncludedBody2, WatermarkText);
			KnownTypeCode.RenderFont(new XshdElement(KnownTypeCode, text3));
			WatermarkText = WrappedProxy;
		}

		/// <summary>
		/// Advances the position up to the end of the current tag or parameter.
		/// </summary>
		/// <param name="LastName">The text to scan</param>
		/// <param name="CharValue">Start position; returns the position where scanning stopped</param>
		/// <param name="WordWrap">When true, stops at the close of the first tag</param>
		internal static void ParseTypeName(string LastName, ref int CharValue, bool WordWrap)
		{
			// JobTemplateCount is the nesting depth of tag openings, _delimCount is the
			// parenthesis depth and _readingText is true inside a quoted literal. Tag markers and
			// the parameter delimiter only count when outside quotes and at parenthesis depth 0.
			int JobTemplateCount = 0;			
			int _delimCount = 0;

			bool _readingText = false;
			while (CharValue < LastName.Length)
			{
				// A quote opens a literal. Inside a literal, a doubled quote stands for one quote
				// character and is skipped, while a single quote closes the literal.
				if (LastName[CharValue] == ReportTag.StrQuote)
				{
					if (!_readingText) _readingText = true;
					else
					{
						if (CharValue + 1 < LastName.Length && LastName[CharValue + 1] == ReportTag.StrQuote)
							CharValue++; //ignore repeated "
						else _readingText = false;
					}
				}
				else if (!_readingText)
				{
					if (LastName[CharValue] == ReportTag.StrOpenParen) _delimCount++;
					else if (LastName[CharValue] == ReportTag.StrCloseParen)
					{
						_delimCount--;
						// A closing parenthesis with no matching open one fails at once and
						// reports the character and its position.
						if (_delimCount < 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrUnexpectedChar, LastName[CharValue].ToString(), CharValue, LastName);
					}
					else if (_delimCount == 0)
					{
						// A closing marker counts only once an opening marker has been seen, so a
						// closing marker before any tag is an ordinary character.
						if (LastName.IndexOf(ReportTag.StrOpen, CharValue, StringComparison.Ordinal) == CharValue)
							JobTemplateCount++;
						else if (LastName.IndexOf(ReportTag.StrClose, CharValue, StringComparison.Ordinal) == CharValue && JobTemplateCount > 0)
						{
							JobTemplateCount--;
							// With WordWrap, scanning stops when the outermost tag closes, and
							// CharValue is left on the first character of the closing marker.
							if (JobTemplateCount == 0 && WordWrap) break;
							if (JobTemplateCount < 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrUnexpectedChar, ReportTag.StrClose, CharValue, LastName);
						}
						else if (JobTemplateCount == 0 && LastName[CharValue] == ReportTag.ParamDelim)
							break;
					}
				}
				CharValue++;
			}

			// Reaching the end of the text with an open literal, parenthesis or tag is an error.
			// Each check has its own error code.
			if (_readingText) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrUnterminatedString, LastName);
			if (_delimCount > 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingParen, LastName);
			if (JobTemplateCount > 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingEOT, LastName);
		}

		/// <summary>
		/// Strips the outer quotes from a quoted literal, so a lone pair of quotes gives the empty
		/// text. Inner doubled quotes are not unescaped here.
		/// </summary>
		internal static object Assert404(FlexCel.Core.TRichString LoadedScripts)
		{
			// A null input is returned as null.
			if (LoadedScripts == null) return LoadedScripts;
			// For example, a quoted "ab" gives ab and a lone pair of quotes gives the empty text.
			// Text shorter than two characters, or not quoted at both ends, is returned unchanged.
			if (LoadedScripts.Length >= 2 && LoadedScripts[0] == ReportTag.StrQuote && LoadedScripts[LoadedScripts.Length - 1] == ReportTag.StrQuote) 
				return LoadedScripts.Substring(1, LoadedScripts.Length - 2);

			return LoadedScripts;
		}

		/// <summary>
		/// A quoted argument becomes its inner text with no conversion. Anything else is passed to
		/// ExcelFile.ConvertString, which may update AsLocalTime through the ref.
		/// </summary>
		internal static object TypeForward2(FlexCel.Core.ExcelFile SomeMethod, FlexCel.Core.TRichString IncludeLength, ref int AsLocalTime)
		{
			if (IncludeLength.Length >= 2 && IncludeLength[0] == ReportTag.StrQuote && IncludeLength[IncludeLength.Length - 1] == ReportTag.StrQuote) 
				return IncludeLength.Substring(1, IncludeLength.Length - 2);

			return SomeMethod.ConvertString(IncludeLength, ref AsLocalTime);
		}
		
		/// <summary>
		/// Splits tag text into an uppercase name, which is the trimmed part before the first
		/// opening parenthesis, and the text inside the parentheses. For example, "if(a)" gives
		/// HasBounds "IF" and CurrentTokens "a". Text with no parenthesis gives the whole trimmed
		/// text as the name and empty parameters.
		/// </summary>
		internal static void WriteAsXml(FlexCel.Core.TRichString IDontWork, out string HasBounds, out FlexCel.Core.TRichString CurrentTokens)
		{
			string text = IDontWork.ToString();
			int delimCount = text.IndexOf(ReportTag.StrOpenParen);

			if (delimCount < 0) delimCount = text.Length;

			HasBounds = text.Substring(0, delimCount).Trim().ToUpperInvariant();
			CurrentTokens = new FlexCel.Core.TRichString();

			// Parameter text is only taken when at least one character follows the opening
			// parenthesis.
			if (delimCount + 1 < text.Length)
			{
				CurrentTokens = IDontWork.Substring(delimCount).Trim();

				// After trimming, the parameter part must start with an opening parenthesis and
				// end with a closing one. For example, "a(b) x" fails here.
				if (CurrentTokens[0] != ReportTag.StrOpenParen || CurrentTokens[CurrentTokens.Length - 1] != ReportTag.StrCloseParen) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingParen, CurrentTokens.ToString());
				
				CurrentTokens = CurrentTokens.Substring(1, CurrentTokens.Length - 2);
			}
		}

		/// <summary>
		/// Returns whether the uppercase name is a known tag, with FirstRecord set to its type. On
		/// false, OnContinue treats the name as a value to look up.
		/// </summary>
		private static bool ApplyRules(FlexCel.Core.TRichString ShowArguments, out string Mapped, out FlexCel.Core.TRichString EmittedEvents, ref TValueType FirstRecord)
		{
			WriteAsXml(ShowArguments, out Mapped, out EmittedEvents);

			return ReportTag.TryGetTag(Mapped, out FirstRecord);
		}

		/// <summary>
		/// The strict form of GetObject, where too few arguments is an error.
		/// </summary>
		internal static void OnToolRemoved(FlexCel.Core.TRichString IntRange, FlexCel.Core.TRichString LastChangeDate, FlexCel.Core.TRichString[] LastEvent)
		{
			GetObject(IntRange, LastChangeDate, LastEvent, false);
		}
		/// <summary>
		/// Fills every slot of TokenNotFound with one top-level parameter, using ParseTypeName to
		/// stop at each delimiter. OpeningBracket makes missing trailing arguments allowed: the
		/// method returns early and later slots keep their existing contents, which is null for a
		/// fresh array.
		/// </summary>
		internal static void GetObject(FlexCel.Core.TRichString TokenValue, FlexCel.Core.TRichString NullableInt, FlexCel.Core.TRichString[] TokenNotFound, bool OpeningBracket)
		{
			int CharValue = 0;

			for (int n = 0; n < TokenNotFound.Length; n++)
			{
				int p0 = CharValue;
				ParseTypeName(NullableInt.ToString(), ref CharValue, false);
				// Once the text is used up, the step past the last delimiter puts CharValue beyond
				// the end. For example, take a three-character text made of "a", a delimiter and
				// "b", with three slots. Slot 0 ends at 1 and slot 1 ends at 3, so the next step
				// gives 4, and 4 > 3 means the third argument is missing.
				if (CharValue > NullableInt.Length) 
				{
					if (OpeningBracket) return;
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingArgs, TokenValue.ToString());
				}

				TokenNotFound[n] = NullableInt.Substring(p0, CharValue - p0);
				CharValue++;
			}
			// Text left over after every slot is filled means too many arguments.
			if (CharValue < NullableInt.Length) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooMuchArgs, TokenValue.ToString());
		}

		/// <summary>
		/// Splits parameter text into as many top-level parameters as it holds. Empty text yields
		/// one empty entry, and a trailing delimiter yields a trailing empty entry: for "a"
		/// followed by a delimiter, "a" is added, CharValue becomes 2, and the empty text at 2 is
		/// added before the loop ends at 3.
		/// </summary>
		internal static void Trivial(FlexCel.Core.TRichString Jobgroup, FlexCel.Core.TRichString FontWeight, List<FlexCel.Core.TRichString> NewMember)
		{
			int CharValue = 0;
			do
			{
				int p0 = CharValue;
				ParseTypeName(FontWeight.ToString(), ref CharValue, false);
				if (CharValue <= FontWeight.Length) NewMember.Add(FontWeight.Substring(p0, CharValue - p0));
				CharValue++;
			} while (CharValue <= FontWeight.Length);
		}
		/// <summary>
		/// Maps the four range-type names, matched case-insensitively, to Log4NetLogger values. Any
		/// other name raises ErrUnknownRangeType with the tag text. The final return only follows
		/// ThrowException.
		/// </summary>
		internal static Log4NetLogger IsNullableInt(string GenerationId, string ConventionPack)
		{
			if (string.Equals(GenerationId, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return Log4NetLogger.InNsSym;
			if (string.Equals(GenerationId, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return Log4NetLogger.FileContents;
			if (string.Equals(GenerationId, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return Log4NetLogger.Replace;
			if (string.Equals(GenerationId, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return Log4NetLogger.Rankdir;

			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrUnknownRangeType, GenerationId, ConventionPack);
			return Log4NetLogger.NameDefault;
		}

		/// <summary>
		/// Binds the arguments of a call to the parameter names in IsWindows.FileVersion, and the
		/// argument count must match exactly. Each argument is unquoted or converted by
		/// TypeForward2, then evaluated by HasCondition and stored under its trimmed name. Returns
		/// null when no parameter names are declared.
		/// </summary>
		private static PosDouble TimeFind(ExistingArrays IsWindows, FlexCel.Core.TRichString EncodedValue, FlexCel.Core.TRichString LoadedSchemas, FlexCel.Core.ExcelFile Sprites, RequestTrace IsSynchronized, StubBehavior Weather, FlexCelReport ExitKind)
		{
			List<FlexCel.Core.TRichString> ResolveCast = new List<FlexCel.Core.TRichString>();
			int FirstQualname = -1;
			Trivial(EncodedValue, LoadedSchemas, ResolveCast);

			PosDouble PrintHalf0 = null;
			if (IsWindows.FileVersion != null && IsWindows.FileVersion.Length > 0)
			{
				PrintHalf0 = new PosDouble();
				if (ResolveCast.Count < IsWindows.FileVersion.Length) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingArgs, EncodedValue.ToString());
				if (ResolveCast.Count > IsWindows.FileVersion.Length) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooMuchArgs, EncodedValue.ToString());

				for (int n = 0; n < IsWindows.FileVersion.Length; n++)
				{
					// FirstQualname is shared across iterations. It starts at -1, and each
					// conversion may update it before that argument is evaluated with it.
					PrintHalf0.Add(IsWindows.FileVersion[n].Trim(), HasCondition(TypeForward2(Sprites, ResolveCast[n], ref FirstQualname), Sprites, IsSynchronized, FirstQualname, Weather, ExitKind));
				}
			}
			else if (LoadedSchemas.Trim().Length > 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooMuchArgs, EncodedValue.ToString());
			return PrintHalf0;
		}

		/// <summary>
		/// Parses a value into a cell value, evaluating the tags it contains.
		/// </summary>
		/// <param name="Canvas">Value to evaluate</param>
		/// <param name="ScopeCompleted">Excelfile used to evaluate formulas.</param>
		/// <param name="DecimalValue"></param>
		/// <param name="InternalName"></param>
		/// <param name="CanUndo"></param>
		/// <param name="ProjectItems">Report used to get properties (groups, tables, etc).</param>
		internal static TOneCellValue HasCondition(object Canvas, FlexCel.Core.ExcelFile ScopeCompleted, RequestTrace DecimalValue, int InternalName, StubBehavior CanUndo, FlexCelReport ProjectItems)
		{
			// Same as OnContinue with the final flag false. That flag is only passed on to
			// FormInput.GetValueType.
			return OnContinue(Canvas, ScopeCompleted, DecimalValue, InternalName, CanUndo, ProjectItems, false);
		}

		internal static TOneCellValue OnContinue(object HandlerName, FlexCel.Core.ExcelFile AutoDetect, RequestTrace Exporter, int AllNames, StubBehavior IsComplex, FlexCelReport TypeCharacter, bool LBraceToken)
		{
			// These collections are only read when a report is given. Without one they stay null,
			// so the format tags that need BrushFlexCelReport add nothing, and the name lookups
			// below skip these collections.
			FlexCel.Report.Generics BrushFlexCelReport = null; if (TypeCharacter != null) BrushFlexCelReport = TypeCharacter.DarkGrayBrush;
			Logging Logger = null; if (TypeCharacter != null) Logger = TypeCharacter.AuthDeny403;
			Candidate TypeAccessCheck = null; if (TypeCharacter != null) TypeAccessCheck = TypeCharacter.Stsfld;
			LogEventInfo LogEvent = null; if (TypeCharacter != null) LogEvent = TypeCharacter.InlineField;


			// A fresh value is made for each call, and FeedReader records the number passed in.
			// The four cleared slots are filled only by FormatRow and FormatCol.
			TOneCellValue OneCellValue = new TOneCellValue(AutoDetect);
			OneCellValue.FeedReader = AllNames;
			OneCellValue.Chunk3 = null;
			OneCellValue.OutStr = null;
			OneCellValue.Resolving = null;
			OneCellValue.RETURN = null;

			// Values that are neither text nor rich text become a single section unchanged.
			if (!(HandlerName is string || HandlerName is FlexCel.Core.TRichString))
			{
				OneCellValue.RenderFont(new XshdElement(OneCellValue, HandlerName));
				return OneCellValue;
			}

			string IgnoreCertifiedFile = HandlerName.ToString();
			FlexCel.Core.TRichString IncludedBody131 = HandlerName as FlexCel.Core.TRichString;
			// Plain strings are wrapped as rich text, so later Substring calls work the same way
			// on both kinds of input.
			if (IncludedBody131 == null) IncludedBody131 = new FlexCel.Core.TRichString(IgnoreCertifiedFile);

			int CharValue = 0;
			do
			{
				int ResumedHandlers = IgnoreCertifiedFile.IndexOf(ReportTag.StrOpen, CharValue, StringComparison.Ordinal);
				int p2 = -1;
				// p2 is always -1, so FirstQualname is the position of the next tag opening, or -1
				// when there is none.
				int FirstQualname = NameEndsWith(ResumedHandlers, p2);

				// Text before the next tag, or all remaining text when there is no tag, is emitted
				// as a literal. In a do-while, continue goes to the loop test, with CharValue
				// already advanced by EnterMode.
				if (FirstQualname != CharValue)
				{
					if (FirstQualname < 0) FirstQualname = IgnoreCertifiedFile.Length;
					EnterMode(HandlerName, IgnoreCertifiedFile, FirstQualname, ref CharValue, OneCellValue);
					continue;
				}

				//Formula
				int p1 = FirstQualname;
				int PeriodCount = 0;
				int WatermarkText = 0;

				if (FirstQualname == ResumedHandlers)
				{
					// p1 ends on the first character of the matching closing marker. PeriodCount
					// skips the opening marker, plus one more character when a '#' follows it.
					ParseTypeName(IgnoreCertifiedFile, ref p1, true);
					WatermarkText = 1;
					PeriodCount = ReportTag.StrOpen.Length;
					if (FirstQualname + ReportTag.StrOpen.Length < IgnoreCertifiedFile.Length && IgnoreCertifiedFile[FirstQualname + ReportTag.StrOpen.Length] == '#') PeriodCount += 1;
				}
				else
				{
					p1 = IgnoreCertifiedFile.Length - 1;
					PeriodCount = 2;
				}

				// A negative end position emits the rest of the text as a literal and ends the
				// scan.
				if (p1 < 0)
				{
					EnterMode(HandlerName, IgnoreCertifiedFile, IgnoreCertifiedFile.Length, ref CharValue, OneCellValue);
					break;
				}

				// Takes the tag body between the markers. For example, with a two-character
				// opening marker at 0, no '#' and the closing marker at 7, the call is
				// Substring(2, 7 - 2 - 1 + 1), which gives the five characters at 2 to 6.
				FlexCel.Core.TRichString AccountNumbers1 = IncludedBody131.Substring(CharValue + PeriodCount, p1 - (CharValue + PeriodCount) - WatermarkText + 1);
				FlexCel.Core.TRichString AsyncResult = null;
				string TimeStart = string.Empty;
				// Comment is the starting type, and its case adds nothing, so a comment tag leaves
				// no output.
				TValueType SomeMethod = TValueType.Comment;

				if (ApplyRules(AccountNumbers1, out TimeStart, out AsyncResult, ref SomeMethod))
				{
					switch (SomeMethod)
					{
						case TValueType.Comment:
							break;
						case TValueType.IF:
							OneCellValue.RenderFont(TextChanged.Separator2(AutoDetect, Exporter, AllNames, IsComplex, TypeCharacter, OneCellValue, AccountNumbers1, AsyncResult));
							break;
						case TValueType.Evaluate:
							OneCellValue.RenderFont(new HeightTree(AccountNumbers1.ToString(), OneCellValue, new Topics(AsyncResult.ToString(), AutoDetect, IsComplex, TypeCharacter, Exporter)));
							break;
						case TValueType.Equal:
							OneCellValue.RenderFont(FileScanJob.BindConvert(AutoDetect, Exporter, AllNames, IsComplex, TypeCharacter, AccountNumbers1.ToString(), OneCellValue, AsyncResult, -1));
							break;
						case TValueType.Preprocess:
							// Preprocess only sets a flag on the value and adds no section.
							OneCellValue.DbPathCmd = true;
							break;
						case TValueType.Defined:
							OneCellValue.RenderFont(new FakeInput(OneCellValue, AccountNumbers1, AsyncResult, Exporter, TypeCharacter, IsComplex));
							break;
						case TValueType.DefinedFormat:
							// DefinedFormat and the format cases below need the report's
							// collection, and without it the tag is dropped. Their parameter text
							// is itself evaluated as a template.
							if (BrushFlexCelReport == null) break;
							{
								int p_EmptyValue = -1;
								TOneCellValue p_NewValue = HasCondition(AsyncResult.ToString(), AutoDetect, Exporter, p_EmptyValue, IsComplex, TypeCharacter);
								OneCellValue.RenderFont(UpsertCommand.UnsafeError(AccountNumbers1.ToString(), OneCellValue, p_NewValue, BrushFlexCelReport));
							}
							break;
						case TValueType.FormatCell:
							if (BrushFlexCelReport == null) break;
							{
								int p_EmptyValue = -1;
								TOneCellValue p_NewValue0 = HasCondition(AsyncResult.ToString(), AutoDetect, Exporter, p_EmptyValue, IsComplex, TypeCharacter);
								OneCellValue.RenderFont(PushOperation.ToEnumerables(AccountNumbers1.ToString(), OneCellValue, new PageWrite(BrushFlexCelReport, null, p_NewValue0)));
							}
							break;

						case TValueType.Html:
						{
							// Html takes exactly one argument. It must equal the formula token
							// text for true or false, ignoring case, and any other value raises
							// ErrInvalidHtmlParam.
							FlexCel.Core.TRichString[] text20b0 = new FlexCel.Core.TRichString[1];
							OnToolRemoved(AccountNumbers1, AsyncResult, text20b0);
							bool shortValue0 = false;
							if (string.Equals(text20b0[0].ToString(), FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
								shortValue0 = true;
							else if (!string.Equals(text20b0[0].ToString(), FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
								FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidHtmlParam, text20b0[0].ToString(), FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmFalse), FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmTrue));
							OneCellValue.RenderFont(new EventProcessor(AccountNumbers1.ToString(), OneCellValue, shortValue0));
							break;
						}
						case TValueType.FormatRange://Format
							if (BrushFlexCelReport == null) break;
							{
								// FormatRange takes exactly two arguments, and each is evaluated
								// separately before both are wrapped in one PageWrite.
								FlexCel.Core.TRichString[] Parameters31 = new FlexCel.Core.TRichString[2];
								OnToolRemoved(AccountNumbers1, AsyncResult, Parameters31);
								int p_EmptyValue = -1;
								TOneCellValue PureTedTedIgnoredBar = HasCondition(Parameters31[0].ToString(), AutoDetect, Exporter, p_EmptyValue, IsComplex, TypeCharacter);
								TOneCellValue p_NewValue1 = HasCondition(Parameters31[1].ToString(), AutoDetect, Exporter, p_EmptyValue, IsComplex, TypeCharacter);
								OneCellValue.RenderFont(new StringSeq(AccountNumbers1.ToString(), OneCellValue, new PageWrite(BrushFlexCelReport, PureTedTedIgnoredBar, p_NewValue1)));
							}
							break;
						case TValueType.FormatRow:
							if (BrushFlexCelReport == null) break;
							{

								int p_EmptyValue = -1;
								// FormatRow stores its evaluated argument and the format
								// collection on the value itself, not in a section. It then adds a
								// PdbSource entry that records the tag type. FormatCol below does
								// the same in the other pair of slots.
								TOneCellValue MyOldValue = HasCondition(AsyncResult.ToString(), AutoDetect, Exporter, p_EmptyValue, IsComplex, TypeCharacter);
								OneCellValue.Resolving = MyOldValue;
								OneCellValue.Chunk3 = BrushFlexCelReport;
								OneCellValue.RenderFont(new PdbSource(AccountNumbers1.ToString(), SomeMethod, -1));
							}
							break;
						case TValueType.FormatCol:
							if (BrushFlexCelReport == null) break;
							{

								int p_EmptyValue = -1;
								TOneCellValue THREE_xOld1 = HasCondition(AsyncResult.ToString(), AutoDetect, Exporter, p_EmptyValue, IsComplex, TypeCharacter);
								OneCellValue.RETURN = THREE_xOld1;
								OneCellValue.OutStr = BrushFlexCelReport;
								OneCellValue.RenderFont(new PdbSource(AccountNumbers1.ToString(), SomeMethod, -1));
							}
							break;
						case TValueType.RowHeight:
						{
							// RowHeight, ColumnWidth and AutofitSettings use the lenient split, so
							// up to five, four and five arguments may be given, and missing ones
							// stay null.
							FlexCel.Core.TRichString[] Double05 = new FlexCel.Core.TRichString[5];
							GetObject(AccountNumbers1, AsyncResult, Double05, true);
							OneCellValue.RenderFont(new DoubleParser(AccountNumbers1.ToString(), OneCellValue, Double05));
						}
							break;
						case TValueType.ColumnWidth:
						{
							FlexCel.Core.TRichString[] info4 = new FlexCel.Core.TRichString[4];
							GetObject(AccountNumbers1, AsyncResult, info4, true);
							OneCellValue.RenderFont(new ConstSym(AccountNumbers1.ToString(), OneCellValue, info4));
						}
							break;
						case TValueType.AutofitSettings:
						{
							FlexCel.Core.TRichString[] args = new FlexCel.Core.TRichString[5];
							GetObject(AccountNumbers1, AsyncResult, args, true);
							OneCellValue.RenderFont(new ProjectionMode(AccountNumbers1.ToString(), OneCellValue, args[0].ToString().Trim(), FlexCel.Core.TypeOf.CloseBlock(args[1]).Trim(), FlexCel.Core.TypeOf.CloseBlock(args[2]).Trim(), FlexCel.Core.TypeOf.CloseBlock(args[3]).Trim(), FlexCel.Core.TypeOf.CloseBlock(args[4]).Trim()));
						}
							break;
						case TValueType.DeleteRange:
						{

							// DeleteRange takes two arguments. The first is evaluated as a
							// template, and the second must be one of the four range-type names.
							int p_ReturnedValue = -1;
							FlexCel.Core.TRichString[] text16d0 = new FlexCel.Core.TRichString[2];
							OnToolRemoved(AccountNumbers1, AsyncResult, text16d0);
							OneCellValue.RenderFont(new CustomerDTO(AccountNumbers1.ToString(), OneCellValue, new JsonException(HasCondition(text16d0[0].ToString(), AutoDetect, Exporter, p_ReturnedValue, IsComplex, TypeCharacter), IsNullableInt(text16d0[1].ToString(), AccountNumbers1.ToString()))));
						}
							break;
						case TValueType.DeleteRow:
						{
							// BeginAsync true gives columns 1 to Max_Columns + 1. False limits the
							// span to the Left to Right columns of IsComplex.Member6.
							if (BeginAsync(AccountNumbers1, AsyncResult))
								OneCellValue.RenderFont(new XmlContentType(AccountNumbers1.ToString(), OneCellValue, new ProdTypeB(0, 1, FlexCel.Core.FlxConsts.Max_Columns + 1)));
							else
								OneCellValue.RenderFont(new XmlContentType(AccountNumbers1.ToString(), OneCellValue, new ProdTypeB(0, IsComplex.Member6.Left, IsComplex.Member6.Right)));
						}
							break;
						case TValueType.DeleteCol:
						{
							// Works like DeleteRow, but with rows 1 to Max_Rows + 1, or the Top to
							// Bottom rows of IsComplex.Member6.
							if (BeginAsync(AccountNumbers1, AsyncResult))
								OneCellValue.RenderFont(new TimeAuto(AccountNumbers1.ToString(), OneCellValue, new HttpHelper(0, 1, FlexCel.Core.FlxConsts.Max_Rows + 1)));
							else
								OneCellValue.RenderFont(new TimeAuto(AccountNumbers1.ToString(), OneCellValue, new HttpHelper(0, IsComplex.Member6.Top, IsComplex.Member6.Bottom)));
						}
							break;
						case TValueType.MergeRange:
						{
							FlexCel.Core.TRichString[] text12816 = new FlexCel.Core.TRichString[1];
							OnToolRemoved(AccountNumbers1, AsyncResult, text12816);
							OneCellValue.RenderFont(new DbImage(AutoDetect, Exporter, IsComplex, TypeCharacter, AccountNumbers1.ToString(), OneCellValue, text12816[0].ToString()));
						}
							break;
						case TValueType.Formula:
							OneCellValue.RenderFont(new DockItemStatus(AccountNumbers1.ToString(), OneCellValue));
							break;
						case TValueType.Ref:
						{
							// Ref accepts any number of arguments, so it uses Trivial instead of a
							// fixed-size array.
							List<FlexCel.Core.TRichString> ScreenshotDescription = new List<FlexCel.Core.TRichString>();
							Trivial(AccountNumbers1, AsyncResult, ScreenshotDescription);
							OneCellValue.RenderFont(new Reporting(AutoDetect, OneCellValue, AccountNumbers1.ToString(), ScreenshotDescription));
						}
							break;
						case TValueType.ImgSize:
							OneCellValue.RenderFont(SanityCheck.PublishByType(AutoDetect, Exporter, IsComplex, TypeCharacter, OneCellValue, AccountNumbers1, AsyncResult));
							break;
						case TValueType.ImgPos:
							OneCellValue.RenderFont(Source.InsertScanbeam(AutoDetect, Exporter, IsComplex, TypeCharacter, OneCellValue, AccountNumbers1, AsyncResult));
							break;
						case TValueType.ImgFit:
							OneCellValue.RenderFont(Source2.CreateRegex(AutoDetect, Exporter, IsComplex, TypeCharacter, OneCellValue, AccountNumbers1, AsyncResult));
							break;
						case TValueType.ImgDelete:
							OneCellValue.RenderFont(new DebuggerObject(FlexCel.Core.TypeOf.CloseBlock(AccountNumbers1), OneCellValue));
							break;
						case TValueType.Lookup:
							OneCellValue.RenderFont(BsonMinKey.EmitScanField(AutoDetect, Exporter, IsComplex, TypeCharacter, OneCellValue, AccountNumbers1, AsyncResult));
							break;
						case TValueType.Array:
							OneCellValue.RenderFont(PartialClass.WriteDelete(AutoDetect, Exporter, IsComplex, TypeCharacter, OneCellValue, AccountNumbers1, AsyncResult));
							break;
						case TValueType.Include:
							// Without a report, Include only records the tag type.
							if (TypeCharacter == null) OneCellValue.RenderFont(new PdbSource(AccountNumbers1.ToString(), SomeMethod, -1));
							else OneCellValue.RenderFont(FlushTimeMeter.AsyncTerminate(AutoDetect, Exporter, IsComplex, TypeCharacter, OneCellValue, AccountNumbers1, AsyncResult));
							break;
						case TValueType.Regex:
							OneCellValue.RenderFont(TableQuery.TestTwoInts(AutoDetect, Exporter, AllNames, IsComplex, TypeCharacter, OneCellValue, AccountNumbers1, AsyncResult));
							break;
						case TValueType.HPageBreak:
							OneCellValue.RenderFont(new PullOperation(AccountNumbers1.ToString(), OneCellValue));
							break;
						case TValueType.VPageBreak:
							OneCellValue.RenderFont(new CryptoKey(AccountNumbers1.ToString(), OneCellValue));
							break;
						case TValueType.AutoPageBreaks:
							OneCellValue.RenderFont(GenDelegate.SetIndexerTest(AccountNumbers1, OneCellValue, AsyncResult));
							break;
						case TValueType.Aggregate:
							OneCellValue.RenderFont(CsrfFixture.ResolveBase(AutoDetect, Exporter, AllNames, OneCellValue, AccountNumbers1, AsyncResult, IsComplex, TypeCharacter));
							break;
						case TValueType.List:
							OneCellValue.RenderFont(EmittedLinkTo.AsAddSetting(AutoDetect, Exporter, AllNames, OneCellValue, AccountNumbers1, AsyncResult, IsComplex, TypeCharacter));
							break;
						case TValueType.DbValue:
							OneCellValue.RenderFont(ColdObservable.RunInference(AutoDetect, Exporter, AllNames, OneCellValue, AccountNumbers1, AsyncResult, IsComplex, TypeCharacter));
							break;
						default:
							// Known tag types with no case above only record their type in a
							// PdbSource entry.
							OneCellValue.RenderFont(new PdbSource(AccountNumbers1.ToString(), SomeMethod, -1));
							break;
					}
				}
				else
				{
					int IsIgnored = -1;
					// When the tag body's first rich-text run starts at character 0, its font
					// index is passed on with the result. Otherwise -1 is passed.
					if (AccountNumbers1.RTFRunCount > 0 && AccountNumbers1.RTFRun(0).FirstChar == 0)
						IsIgnored = AccountNumbers1.RTFRun(0).FontIndex;

					// Text with no DbSeparator, or text with parameters, is treated as a name.
					// Other text, which holds a separator and has no parameters, goes to
					// FormInput.GetValueType.
					if (AccountNumbers1.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0 || AsyncResult.Length > 0)
					{
						string TypeCode = TimeStart;
						int GraphManager = TypeCode.IndexOf(ReportTag.ParamDelim);
						string Blockindex = GraphManager < 0 ? TypeCode : TypeCode.Substring(0, GraphManager);
						// Blockindex is the uppercase name up to the first parameter delimiter.
						// Lookups try SecondEvent first, then TypeAccessCheck, Logger and
						// LogEvent. Only after all of those fails does a delimiter in the name
						// mean the rest is read as a value.
						if (Exporter.SecondEvent != null && Exporter.SecondEvent.ContainsKey(Blockindex))
						{
							OneCellValue.RenderFont(new FileScanJob(AccountNumbers1.ToString(), OneCellValue, Exporter.SecondEvent[Blockindex], IsIgnored));
						}
						else if (TypeAccessCheck != null && TypeAccessCheck.ContainsKey(Blockindex))
						{ 
							// SubProperName holds the names being expanded at the moment. Meeting
							// one of them again inside its own expansion raises
							// ErrCircularReference.
							if (Exporter.SubProperName.ContainsKey(Blockindex)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrCircularReference, Blockindex);
							Exporter.SubProperName.Add(Blockindex, Blockindex);
							ExistingArrays RawSubProtocol = TypeAccessCheck[Blockindex];
							PosDouble MetaTags = TimeFind(RawSubProtocol, AccountNumbers1, AsyncResult, AutoDetect, Exporter, IsComplex, TypeCharacter);
							// The entry's text is evaluated under a new RequestTrace that shares
							// SubProperName and carries the bound arguments. The name is removed
							// afterwards, so later uses of the same name still expand.
							OneCellValue.RenderFont(new FileScanJob(AccountNumbers1.ToString(), OneCellValue, HasCondition(RawSubProtocol.EpochManager, AutoDetect, new RequestTrace(Exporter.SubProperName, MetaTags), AllNames, IsComplex, TypeCharacter), IsIgnored));
							Exporter.SubProperName.Remove(Blockindex);
						}
						else if (Logger != null && Logger.ContainsKey(Blockindex))
						{
							OneCellValue.RenderFont(new ExportSym(AccountNumbers1.ToString(), OneCellValue, Logger[Blockindex], IsIgnored));
						}
						else if (LogEvent != null && LogEvent.ContainsKey(Blockindex))
						{
							OneCellValue.RenderFont(PollInterval.Test3x1(AutoDetect, Exporter, IsComplex, TypeCharacter, LogEvent[Blockindex], OneCellValue, AccountNumbers1, AsyncResult, IsIgnored));
						}
						else if (GraphManager >= 0)
						{ 
							// The text after the delimiter is unquoted or converted by
							// TypeForward2, with AllNames updated through the ref, and then
							// evaluated as a template.
							FlexCel.Core.TRichString TestFixture = AccountNumbers1.Substring(GraphManager + 1);
							OneCellValue.RenderFont(new FileScanJob(AccountNumbers1.ToString(), OneCellValue, HasCondition(TypeForward2(AutoDetect, TestFixture, ref AllNames), AutoDetect, Exporter, AllNames, IsComplex, TypeCharacter), IsIgnored));
						}
						else
						{
							// A name found in no collection, with no delimiter, raises
							// ErrPropertyNotFound.
							FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrPropertyNotFound, Blockindex);
						}
					}
					else
					{
						OneCellValue.RenderFont(FormInput.GetValueType(AutoDetect, Exporter, AllNames, OneCellValue, AccountNumbers1, IsComplex, IsIgnored, TypeCharacter, LBraceToken));
					}
				}

				// Scanning resumes one character past p1.
				CharValue = p1 + 1;
			}
			while (CharValue < IgnoreCertifiedFile.Length);

			return OneCellValue;
		}

		/// <summary>
		/// Returns false if the row/col should be deleted on each iteration. (RowDelete2/ColDelete2)
		/// </summary>
		private static bool BeginAsync(FlexCel.Core.TRichString DefaultRadius2, FlexCel.Core.TRichString AllPlans)
		{
			// Returns true for full deletion and false for relative deletion, and more than one
			// argument is an error. Empty parameter text gives one empty entry through Trivial,
			// which counts as blank and so returns true.
			List<FlexCel.Core.TRichString> DefaultRadius3 = new List<FlexCel.Core.TRichString>();
			Trivial(DefaultRadius2, AllPlans, DefaultRadius3);

			bool Crumb2 = true;

			if (DefaultRadius3.Count == 1)
			{
				string DefaultRadius10 = FlexCel.Core.TypeOf.CloseBlock(DefaultRadius3[0]);
				// CloseBlock may give null. Null, blank or StrFullDelete all choose full deletion,
				// all matched case-insensitively. Any other value raises ErrInvalidRowColDelete.
				if (DefaultRadius10 == null || DefaultRadius10.Trim().Length == 0 || string.Equals(DefaultRadius10, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
					Crumb2 = true;
				else if (string.Equals(DefaultRadius10, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
					Crumb2 = false;
				else
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColDelete, DefaultRadius10, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
			}
			else if (DefaultRadius3.Count > 1)
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooMuchArgs, DefaultRadius2.ToString());
			return Crumb2;
		}
	}
}
