/*
 * Parses report cell text into a TOneCellValue that holds its literal pieces and parsed tags in
 * text order. GetStartOffset and GetMembersImpl drive the work: ProcessLogin finds the next open
 * marker, MiLightRed finds the matching close, and AddNewJoin with TestAscending2 splits the tag
 * into a name and its argument text. WriteModifiers and SetDayExcluded split arguments into a
 * fixed count, while MakeLevelsAuto takes any count. Arguments are evaluated through recursive
 * GetStartOffset calls, so nested tags parse the same way. Names that are not built-in tags are
 * looked up in the report's tables, and a depth counter on the shared RegExNode limits nested user
 * expressions.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Every member is static and works only on its arguments and on the objects passed in to it.
	/// </summary>
	internal static class MvxAppStart
	{
		#region Parser
		/// <summary>
		/// Returns the smaller of two positions, where a negative value means "not found". For
		/// example (7, 3) gives 3, (7, -1) gives 7, and (-1, -1) gives -1.
		/// </summary>
		internal static int ProcessLogin(int EndRegex, int FillShape)
		{
			if (EndRegex >= 0)
			{
				if (FillShape >= 0)
					return Math.Min(EndRegex, FillShape);
				else
					return EndRegex;
			}
			else
			{
				if (FillShape >= 0)
					return FillShape;
				else
					return -1;
			}
		}
		/// <summary>
		/// Adds the characters from IndexFilePath up to PreComments as one InputNode, then moves
		/// IndexFilePath to PreComments so the caller's scan continues there.
		/// </summary>
		private static void StatusMessage1(object AskForDuration, string BuildLogger, int PreComments, ref int IndexFilePath, TOneCellValue Firstname) //object is string or TRichString. If we only receive a string, we will use only a substring to print a message.
		{
			object aux = BuildLogger.Substring(IndexFilePath, PreComments - IndexFilePath);
			TRichString r = AskForDuration as TRichString;
			// A rich source rebuilds the piece with the formatting that starts at offset
			// IndexFilePath, so the output keeps its fonts.
			if (r != null) aux = new TRichString((string)aux, r, IndexFilePath);
			Firstname.HttpHeadAsync(new InputNode(Firstname, aux));
			IndexFilePath = PreComments;
		}

		/// <summary>
		/// Advances EncryptedKey from its starting value to the end of one argument or tag. Quoted
		/// text is skipped, parentheses must balance, and tag open and close markers are counted
		/// only outside parentheses. The scan stops at a top-level ParamDelim while no tag is open,
		/// at the close that balances the tags when LargeImage is true, or at DockItem.Length.
		/// </summary>
		internal static void MiLightRed(string DockItem, ref int EncryptedKey, bool LargeImage)
		{
			int OpenCount = 0;
			int parenCount = 0;
			bool InString = false;

			while (EncryptedKey < DockItem.Length)
			{
				if (DockItem[EncryptedKey] == ReportTag.StrQuote)
				{
					if (!InString) InString = true;
					else if (EncryptedKey + 1 < DockItem.Length && DockItem[EncryptedKey + 1] == ReportTag.StrQuote) EncryptedKey++;
					else InString = false;
				}
				else if (InString)
				{
					//Do nothing
				}
				else if (DockItem[EncryptedKey] == ReportTag.StrOpenParen)
					parenCount ++;
				else if (DockItem[EncryptedKey] == ReportTag.StrCloseParen)
				{
					parenCount --;
					// A close paren without a matching open fails at once and reports its
					// position.
					if (parenCount < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, DockItem[EncryptedKey], EncryptedKey, DockItem);
				}
				else if (parenCount == 0)
				{
					// IndexOf returning EncryptedKey itself means the open marker starts exactly
					// at the current position.
					if (DockItem.IndexOf(ReportTag.StrOpen, EncryptedKey, StringComparison.Ordinal) == EncryptedKey)
						OpenCount ++;
					else if (DockItem.IndexOf(ReportTag.StrClose, EncryptedKey, StringComparison.Ordinal) == EncryptedKey && OpenCount > 0)
					{
						OpenCount --;
						// In tag mode the scan halts with EncryptedKey on the first character of
						// the balancing close marker. GetMembersImpl uses that position as TagEnd.
						if (OpenCount == 0 & LargeImage) break;
						if (OpenCount < 0)
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, EncryptedKey, DockItem); 
					}
					else if (OpenCount == 0 && DockItem[EncryptedKey] == ReportTag.ParamDelim)
						break;
				}
				EncryptedKey++;
			}
			// Any quote, paren or tag left open when the text runs out is reported here.
			if (InString)
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, DockItem); 
			if (parenCount > 0)
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, DockItem); 
			if (OpenCount > 0)
				FlxMessages.ThrowException(FlxErr.ErrMissingEOT, DockItem); 
		}

		/// <summary>
		/// Removes surrounding quotes, so a lone pair of quotes gives the empty text.
		/// </summary>
		internal static TRichString Discover(TRichString IsFlaged)
		{
			if (IsFlaged == null) return IsFlaged;

			if (IsFlaged.Length >= 2 && IsFlaged[0] == ReportTag.StrQuote && IsFlaged[IsFlaged.Length - 1] == ReportTag.StrQuote)
				return IsFlaged.Substring(1, IsFlaged.Length - 2);
			else
				return IsFlaged;
		}

		/// <summary>
		/// Works like Discover, but text that is not wrapped in quotes goes through
		/// IsAutoLayout.ConvertString, which may also update Asserts. Quoted text comes back as
		/// literal text without conversion, and null stays null.
		/// </summary>
		internal static object UpdateOne(ExcelFile IsAutoLayout, TRichString DatabaseReset, ref int Asserts)
		{
			if (DatabaseReset == null) return null;

			if (DatabaseReset.Length >= 2 && DatabaseReset[0] == ReportTag.StrQuote && DatabaseReset[DatabaseReset.Length - 1] == ReportTag.StrQuote)
				return DatabaseReset.Substring(1, DatabaseReset.Length - 2);
			else
				return IsAutoLayout.ConvertString(DatabaseReset, ref Asserts);
		}

		/// <summary>
		/// Splits tag text into an upper-cased, trimmed name and the argument text between the
		/// outer parens. Example: a 10-character text with StrOpenParen at index 3 and
		/// StrCloseParen last gives a name from characters 0 to 2 and arguments from characters 4
		/// to 8.
		/// </summary>
		internal static void TestAscending2(TRichString RChevron, out string AddressLine, out TRichString ClientUsername)
		{
			string AutoLayout = RChevron.ToString();
			int ParenIndex = AutoLayout.IndexOf(ReportTag.StrOpenParen);
			// With no open paren, the whole text is the name and the arguments stay empty.
			if (ParenIndex < 0) ParenIndex = AutoLayout.Length;

			AddressLine = AutoLayout.Substring(0, ParenIndex).Trim().ToUpperInvariant();
			ClientUsername = new TRichString();
			// If the open paren is the last character, nothing follows it, so the arguments stay
			// empty and only the text before the paren becomes the name.
			if (ParenIndex + 1 < AutoLayout.Length)
			{
				ClientUsername = RChevron.Substring(ParenIndex).Trim();
				// The trimmed tail always starts with the paren that was found, so this test fails
				// only when the text does not end with StrCloseParen. In that case the whole
				// original text, untrimmed and not upper-cased, becomes the name.
				if (ClientUsername[0] != ReportTag.StrOpenParen || ClientUsername[ClientUsername.Length - 1] != ReportTag.StrCloseParen)
				{
					AddressLine = AutoLayout;
					ClientUsername = new TRichString();
				}
				else
					ClientUsername = ClientUsername.Substring(1, ClientUsername.Length - 2);
			}
		}

		/// <summary>
		/// Returns whether the name is a built-in tag and sets AllFolders to its type. Both out
		/// values are set even when the lookup fails, and GetMembersImpl relies on that for names
		/// that are not tags.
		/// </summary>
		private static bool AddNewJoin(TRichString CommandType, out string MemberFinder, out TRichString HandlesClause, ref TValueType AllFolders)
		{
			TestAscending2(CommandType, out MemberFinder, out HandlesClause);
			return ReportTag.TryGetTag(MemberFinder, out AllFolders);
		}

		/// <summary>
		/// Requires exactly DatetimeV2.Length arguments; too few or too many throws.
		/// </summary>
		internal static void SetDayExcluded(TRichString CountChanging, TRichString MaxDisplaySize, TRichString[] DatetimeV2)
		{
			WriteModifiers(CountChanging, MaxDisplaySize, DatetimeV2, false);
		}
		
		/// <summary>
		/// Fills ConstantValue with consecutive top-level arguments of IsVariadic. OpenCount is the
		/// scan position and skips the delimiter after each argument. Example with a 3-character
		/// text whose delimiter is at index 1: two slots take [0,1) and [2,3) and end at 4, which
		/// is accepted. Three slots make the third scan start at 4, past the end, so arguments are
		/// missing. One slot ends at 2, below 3, so there are too many.
		/// </summary>
		internal static void WriteModifiers(TRichString BoolValue, TRichString IsVariadic, TRichString[] ConstantValue, bool IntoKeyword)
		{
			int OpenCount = 0;
			for (int i = 0; i < ConstantValue.Length; i++)
			{
				int ThisOpenCount = OpenCount;
				MiLightRed(IsVariadic.ToString(), ref OpenCount, false);
				// A start beyond the length means the previous argument already reached the end of
				// the text. In lenient mode the method returns and leaves the remaining slots
				// null.
				if (OpenCount > IsVariadic.Length) 
				{
					if (IntoKeyword) return;
					FlxMessages.ThrowException(FlxErr.ErrMissingArgs, BoolValue.ToString());
				}
				ConstantValue[i] = IsVariadic.Substring(ThisOpenCount, OpenCount - ThisOpenCount);
				OpenCount ++;
			}
			// Stopping before the end means a delimiter followed the last slot, so arguments
			// remain. This fails even in lenient mode.
			if (OpenCount < IsVariadic.Length)
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, BoolValue.ToString());
		}

		/// <summary>
		/// Splits every top-level argument of Flushes into IsAssembly, however many there are.
		/// Empty text still yields one empty entry. A trailing delimiter yields an empty last
		/// entry: for a 2-character text with the delimiter at index 1, the entries are [0,1) and
		/// an empty one at 2. DocComment is not read.
		/// </summary>
		internal static void MakeLevelsAuto(TRichString DocComment, TRichString Flushes, List<TRichString> IsAssembly)
		{
			int OpenCount = 0;
			do
			{
				int ThisOpenCount = OpenCount;
				MiLightRed(Flushes.ToString(), ref OpenCount, false);
				// A scan that ends at Length was the last argument. The position then becomes
				// Length + 1 and the loop ends.
				if (OpenCount <= Flushes.Length) IsAssembly.Add(Flushes.Substring(ThisOpenCount, OpenCount - ThisOpenCount));
				OpenCount ++;
			}
			while (OpenCount <= Flushes.Length);
		}

		/// <summary>
		/// Maps a range-type keyword, compared without regard to case, to a CommonSteps value.
		/// PrimaryMail is used only in the error message for an unknown keyword.
		/// </summary>
		internal static CommonSteps SetClassLayout(string HasBounds, string PrimaryMail)
		{
			if (string.Equals(HasBounds, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return CommonSteps.Segments;
			else if (string.Equals(HasBounds, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return CommonSteps.HotelTypeName;
			else if (string.Equals(HasBounds, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return CommonSteps.SegCod;
			else if (string.Equals(HasBounds, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return CommonSteps.IdentitySym;
			else if (string.Equals(HasBounds, ReportTag.StrDontInsertRanges, StringComparison.OrdinalIgnoreCase)) return CommonSteps.ParamCount;
			else FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, HasBounds, PrimaryMail);
			return CommonSteps.FHasSetJmp;
		}

		/// <summary>
		/// Binds the call's arguments to the parameter names of a user-defined expression. Each
		/// argument is unquoted or converted by UpdateOne, then evaluated by GetStartOffset. The
		/// result is stored under its trimmed parameter name, and the argument count must equal the
		/// name count.
		/// </summary>
		private static LeafClass IntFromYaml(ParamProps RouteIndex, TRichString CleanShutdown, TRichString OtherValue, ExcelFile ArrayProperty, RegExNode ObjectCount, CorpubPublish CardText, FlexCelReport FamilyName)
		{
			List<TRichString> MainNodes = new List<TRichString>();
			int NumArgs = -1;
			MakeLevelsAuto(CleanShutdown, OtherValue, MainNodes);

			LeafClass NewNamedValues = null;
			// An expression without parameter names returns null and accepts only blank argument
			// text. Because MakeLevelsAuto always returns at least one entry, a one-parameter
			// expression called with blank arguments receives one empty argument.
			if (RouteIndex.NewOffset != null && RouteIndex.NewOffset.Length > 0)
			{
				NewNamedValues = new LeafClass();
				if (MainNodes.Count < RouteIndex.NewOffset.Length)
					FlxMessages.ThrowException(FlxErr.ErrMissingArgs, CleanShutdown.ToString());
				if (MainNodes.Count > RouteIndex.NewOffset.Length)
					FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, CleanShutdown.ToString());

				for (int i = 0; i < RouteIndex.NewOffset.Length; i++)
				{
					// NumArgs is not reset between iterations. Whatever UpdateOne leaves in it
					// goes to GetStartOffset and into the next UpdateOne call.
					NewNamedValues.Add(RouteIndex.NewOffset[i].Trim(), GetStartOffset(UpdateOne(ArrayProperty, MainNodes[i], ref NumArgs), ArrayProperty, ObjectCount, NumArgs, CardText, FamilyName));
				}
			}
			else
			{
				if (OtherValue.Trim().Length > 0) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, CleanShutdown);
			}

			return NewNamedValues;
		}

		#endregion

		#region Run

		/// <summary>
		/// Evaluates one value through GetMembersImpl with Somethings false and with zero for
		/// AString and TypeRequested. Those three only reach the FormatCell, FormatRange and
		/// DeleteRange nodes and the RefSym2 calls.
		/// </summary>
		[UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "This will propagate to all classes in FlexCelReport, which isn't AOT compatible anyway.")]
		[UnconditionalSuppressMessage("AOT", "IL3050:Calling members annotated with 'RequiresDynamicCodeAttribute' may break functionality when AOT compiling.", Justification = "This will propagate to all classes in FlexCelReport, which isn't AOT compatible anyway.")]
		internal static TOneCellValue GetStartOffset(object AutoScroll, ExcelFile IsAbsolute, RegExNode Counter8, int EventParsing, CorpubPublish CurrentRuleSet, FlexCelReport FormIndex)
		{
			return GetMembersImpl(AutoScroll, IsAbsolute, Counter8,  EventParsing, CurrentRuleSet, FormIndex, false, 0, 0);
		}

		/// <summary>
		/// DocComment is the scan position. The literal text up to the next open marker becomes one
		/// node. Each tag, from its open marker to its close, becomes one node built by the switch
		/// or by the name lookup. Arguments are evaluated through GetStartOffset with the same
		/// RegExNode, except user expressions, which get a new one.
		/// </summary>
		[RequiresUnreferencedCode("Part of FlexCelReport")]
		[RequiresDynamicCode("Part of FlexCelReport")]
		internal static TOneCellValue GetMembersImpl(object Lightness, ExcelFile DaysExcluded, RegExNode EmittedEvents, int UsingToken, CorpubPublish AlphaBlending, FlexCelReport ActionMethod, bool Somethings, int AString, int TypeRequested)
		{
			// Each lookup table stays null without a FlexCelReport, so the name lookups below skip
			// it.
			TagController CSharpCode = null;
			if (ActionMethod != null) CSharpCode = ActionMethod.Tokens;
			SegmentMatch MainProperties = null;
			if (ActionMethod != null) MainProperties = ActionMethod.IconProperty;
			MutexProtector DelegateField = null;
			if (ActionMethod != null) DelegateField = ActionMethod.GenericMi;

			// The row and column format fields start as null or as empty MixFixtures. Only
			// FormatRow and FormatCol tags fill them.
			TOneCellValue ReportValue = new TOneCellValue(DaysExcluded);
			ReportValue.SaltSize = UsingToken;
			ReportValue.EsConnection = new MixFixture(null, null);
			ReportValue.ActionQueue = new MixFixture(null, null);
			ReportValue.DebugPort = null;
			ReportValue.BestFitMask = null;
			ReportValue.DbLock = null;
			ReportValue.SsaForm = null;

			// A value that is not text is wrapped whole in one node and never scanned for tags.
			if (Lightness is not string && Lightness is not TRichString)
			{
				ReportValue.HttpHeadAsync(new InputNode(ReportValue, Lightness));
				return ReportValue;
			}

			string Peaking = Lightness.ToString();
			TRichString Comments = Lightness as TRichString;
			// The rich copy keeps the formatting, and its indexes line up with Peaking, the plain
			// copy used for searching.
			if (Comments == null) Comments = new TRichString(Peaking);
			int DocComment = 0;
			// The loop runs at least once. Empty text therefore yields one empty literal node,
			// with DocComment staying at 0.
			do
			{
				int FillShape = Peaking.IndexOf(ReportTag.StrOpen, DocComment, StringComparison.Ordinal);
				int ChangeOfDataSet = -1;

				// ChangeOfDataSet is always -1 here, so NextOpen equals FillShape.
				int NextOpen = ProcessLogin(FillShape, ChangeOfDataSet);

				// When the marker is not at the scan position, literal text is emitted up to it,
				// or to the end if no marker remains. Example: with a marker at 6, characters 0 to
				// 5 become a node and DocComment becomes 6, so the next pass takes the tag branch.
				if (NextOpen != DocComment)
				{
					if (NextOpen < 0) NextOpen = Peaking.Length;
					StatusMessage1(Lightness, Peaking, NextOpen, ref DocComment, ReportValue);
				}
				else
				{
					int TagEnd = NextOpen;
					int OpenLength = 0;
					int SkipLensEnd = 0;

					if (NextOpen == FillShape)
					{
						// Unbalanced markers throw inside MiLightRed. Otherwise TagEnd lands on
						// the first character of the closing marker.
						MiLightRed(Peaking, ref TagEnd, true);
						SkipLensEnd = 1;
						OpenLength = ReportTag.StrOpen.Length;
						if (NextOpen + ReportTag.StrOpen.Length < Peaking.Length && Peaking[NextOpen + ReportTag.StrOpen.Length] == '#')
							OpenLength ++; //[[#
					}
					else 
					{
						TagEnd = Peaking.Length - 1;
						OpenLength = 2; //]]
					}

					if (TagEnd < 0)
						StatusMessage1(Lightness, Peaking, Peaking.Length, ref DocComment, ReportValue);
					else
					{
						// The name runs from just after the open marker to the character before
						// TagEnd. Example: a tag at 6 with a 2-character open marker and TagEnd 15
						// gives length 15 - 8 - 1 + 1 = 7, which covers indexes 8 to 14.
						TRichString AttributeName = Comments.Substring(DocComment + OpenLength, TagEnd - (DocComment + OpenLength) - SkipLensEnd + 1);
						TRichString TokenString = null;
						string BindedProperty = string.Empty;
						TValueType ValueType = TValueType.Comment;
						// Built-in tag names go to the switch. Any other name falls to the lookup
						// in the else branch, using the name and arguments that AddNewJoin set
						// anyway.
						if (AddNewJoin(AttributeName, out BindedProperty, out TokenString, ref ValueType))
						{
							switch(ValueType)
							{
								// Comment and Hyperlink tags add no node, so their text disappears
								// from the result.
								case TValueType.Comment:
									break;

								case TValueType.Hyperlink:
									break;

								case TValueType.IF:
									ReportValue.HttpHeadAsync(MvxFileStore.AddNullValue(DaysExcluded, EmittedEvents, UsingToken, AlphaBlending, ActionMethod, 
										ReportValue, AttributeName, TokenString));
									break;

								case TValueType.IFS:
                                    ReportValue.HttpHeadAsync(LevelsData.RenderFont(DaysExcluded, EmittedEvents, UsingToken, AlphaBlending, ActionMethod, 
										ReportValue, AttributeName, TokenString)); 
									break;

								case TValueType.SWITCH:
                                    ReportValue.HttpHeadAsync(MemberSpec.PurgeDocuments(DaysExcluded, EmittedEvents, UsingToken, AlphaBlending, ActionMethod, 
										ReportValue, AttributeName, TokenString));
									break;

								case TValueType.Evaluate:
									ReportValue.HttpHeadAsync(AnyEnumerable.ArglistCall(AttributeName.ToString(), TokenString, ReportValue, DaysExcluded, AlphaBlending, ActionMethod, EmittedEvents));
									break;

								case TValueType.Equal:
                                    ReportValue.HttpHeadAsync(GeoJsonPoint.HasDefinedType(DaysExcluded, EmittedEvents, UsingToken, AlphaBlending, ActionMethod, 
										AttributeName.ToString(), ReportValue, TokenString, -1));
									break;

								case TValueType.Preprocess:
									// Preprocess only sets a flag on the value and adds no node.
									ReportValue.InputPolicy = true;
									break;

                                case TValueType.Defined:
									ReportValue.HttpHeadAsync(new FormattingMode(ReportValue, AttributeName, TokenString, EmittedEvents, ActionMethod, AlphaBlending));
									break;

								case TValueType.DefinedFormat:
									if (ActionMethod == null) break; //we are calling from external application.
									int NewValArgs = -1;
									// The argument text is evaluated as a nested value and paired
									// with a MixFixture built from the report's TextArea and
									// MapFunc.
									TOneCellValue VAliasValue = GetStartOffset(TokenString.ToString(), DaysExcluded, EmittedEvents, NewValArgs, AlphaBlending, ActionMethod);
									MixFixture DFormat = new MixFixture(ActionMethod.TextArea, ActionMethod.MapFunc);
									ReportValue.HttpHeadAsync(Int32Enum.MakePost(AttributeName.ToString(), ReportValue, VAliasValue, DFormat));
									break;

								case TValueType.FormatCell:
									if (ActionMethod == null) break; //we are calling from external application.
									List<TRichString> PrFormatArgs = new List<TRichString>();
									MakeLevelsAuto(AttributeName, TokenString, PrFormatArgs);
									// The first argument is evaluated on its own. The arguments
									// from index 1 onward become extra values through
									// GetFieldSetter.
									if (PrFormatArgs.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, AttributeName.ToString());
									int PCellArgs = -1; 
									TOneCellValue VCellValue = GetStartOffset(PrFormatArgs[0].ToString(), DaysExcluded, EmittedEvents, PCellArgs, AlphaBlending, ActionMethod);
									TOneCellValue[] ValsCell = GetFieldSetter(DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod, PrFormatArgs, 1);
									MixFixture FCell = new MixFixture(ActionMethod.TextArea, ActionMethod.MapFunc);

                                    ReportValue.HttpHeadAsync(DockedPane.DoEdge2(AttributeName.ToString(), ReportValue, new TypeArguments(FCell, null, VCellValue, ValsCell, AString, TypeRequested)));
									break;

								case TValueType.Html:
									TRichString[] dtFormats = new TRichString[1];
									SetDayExcluded(AttributeName, TokenString, dtFormats);
									bool AutoConvert = false;
									// Html takes exactly one argument, which must match the
									// formula TRUE or FALSE token without regard to case. Anything
									// else throws, naming both allowed values.
									if (string.Equals(dtFormats[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
										AutoConvert = true;
									else if (!string.Equals(dtFormats[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
										FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, dtFormats[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));
									ReportValue.HttpHeadAsync(new ResponseStatus(AttributeName.ToString(), ReportValue, AutoConvert));
									break;

								case TValueType.FormatRange:
									if (ActionMethod == null) break; //we are calling from external application.
									List<TRichString> RangeArgs1 = new List<TRichString>();
									MakeLevelsAuto(AttributeName, TokenString, RangeArgs1);
									// The first two arguments become the range's two values, and
									// the arguments from index 2 onward become the extras.
									if (RangeArgs1.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, AttributeName.ToString());
									int NumRangeArgs = -1;
									TOneCellValue VRange1 = GetStartOffset(RangeArgs1[0].ToString(), DaysExcluded, EmittedEvents, NumRangeArgs, AlphaBlending, ActionMethod);
									TOneCellValue VRange2 = GetStartOffset(RangeArgs1[1].ToString(), DaysExcluded, EmittedEvents, NumRangeArgs, AlphaBlending, ActionMethod);
									TOneCellValue[] ValsR = GetFieldSetter(DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod, RangeArgs1, 2);
									MixFixture FRange = new MixFixture(ActionMethod.TextArea, ActionMethod.MapFunc);
									ReportValue.HttpHeadAsync(new DatePrompt(AttributeName.ToString(), ReportValue, new TypeArguments(FRange, VRange1, VRange2, ValsR, AString, TypeRequested)));
									break;

								case TValueType.FormatRow:
									if (ActionMethod == null) break; //we are calling from external application.
									List<TRichString> RowHeightArgsOld = new List<TRichString>();
									MakeLevelsAuto(AttributeName, TokenString, RowHeightArgsOld);
									if (RowHeightArgsOld.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, AttributeName.ToString());
									int PRowArgs = -1;
									TOneCellValue VRowValue = GetStartOffset(RowHeightArgsOld[0].ToString(), DaysExcluded, EmittedEvents, PRowArgs, AlphaBlending, ActionMethod);
									// Here the parsed pieces are stored on ReportValue's fields.
									// The node that is added is only a placeholder with -1.
									ReportValue.DebugPort = VRowValue;
									ReportValue.DbLock = GetFieldSetter(DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod, RowHeightArgsOld, 1);
									MixFixture  FRow = new MixFixture(ActionMethod.TextArea, ActionMethod.MapFunc);
									ReportValue.EsConnection = FRow;
									ReportValue.HttpHeadAsync(new NodeList(AttributeName.ToString(), ValueType, -1)); //no tag for autosize rows.
									break;

								case TValueType.FormatCol:
									if (ActionMethod == null) break; //we are calling from external application.
									List<TRichString> ColumnWidthArgsOld = new List<TRichString>();
									MakeLevelsAuto(AttributeName, TokenString, ColumnWidthArgsOld);
									if (ColumnWidthArgsOld.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, AttributeName.ToString());
									int PColArgs = -1;
									TOneCellValue VColValue = GetStartOffset(ColumnWidthArgsOld[0].ToString(), DaysExcluded, EmittedEvents, PColArgs, AlphaBlending, ActionMethod);
									// This mirrors FormatRow but fills the column fields.
									ReportValue.BestFitMask = VColValue;
									ReportValue.SsaForm = GetFieldSetter(DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod, ColumnWidthArgsOld, 1);
									MixFixture FCol = new MixFixture(ActionMethod.TextArea, ActionMethod.MapFunc);
									ReportValue.ActionQueue = FCol;
									ReportValue.HttpHeadAsync(new NodeList(AttributeName.ToString(), ValueType, -1)); //no tag for autosize cols
									break;

								case TValueType.RowHeight:
									TRichString[] RowHeightArgs = new TRichString[5];
									// Accepts up to five arguments. Fewer leave null slots, and
									// more throw.
									WriteModifiers(AttributeName, TokenString, RowHeightArgs, true);
                                    ReportValue.HttpHeadAsync(new LazyLogger(AttributeName.ToString(), ReportValue, RowHeightArgs, DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod));
									break;

								case TValueType.ColumnWidth:
									TRichString[] ColumnWidthArgs = new TRichString[5];
									WriteModifiers(AttributeName, TokenString, ColumnWidthArgs, true);
									ReportValue.HttpHeadAsync(new SearchBox(AttributeName.ToString(), ReportValue, ColumnWidthArgs, DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod));
									break;

								case TValueType.SheetVisible:
									TRichString[] SheetVisibleArgs = new TRichString[1];
									// SheetVisible takes exactly one argument.
									WriteModifiers(AttributeName, TokenString, SheetVisibleArgs, false);
									ReportValue.HttpHeadAsync(new MyLogger(AttributeName.ToString(), ReportValue, SheetVisibleArgs, DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod));
									break;

								case TValueType.AutofitSettings:
									TRichString[] convs = new TRichString[5];
									WriteModifiers(AttributeName, TokenString, convs, true);
									// convs[0] is always filled because the first slot is never
									// short. The other slots pass through Anchor.LoadLayout before
									// trimming.
									ReportValue.HttpHeadAsync(new TracedNode(AttributeName.ToString(), ReportValue, convs[0].ToString().Trim(), Anchor.LoadLayout(convs[1]).Trim(), 
										Anchor.LoadLayout(convs[2]).Trim(), Anchor.LoadLayout(convs[3]).Trim(), Anchor.LoadLayout(convs[4]).Trim()));
									break;

								case TValueType.DeleteRange:
									int NewDelRange = -1;
									TRichString[] ranges = new TRichString[2];
									// DeleteRange takes exactly two arguments: an evaluated value
									// and a range-type keyword read by SetClassLayout.
									SetDayExcluded(AttributeName, TokenString, ranges);
									ReportValue.HttpHeadAsync(new OAuthType(AttributeName.ToString(), ReportValue, new RegistryImport(GetStartOffset(ranges[0].ToString(), DaysExcluded, EmittedEvents, NewDelRange, AlphaBlending, ActionMethod), 
										SetClassLayout(ranges[1].ToString(), AttributeName.ToString()), AString, TypeRequested)));
									break;

								case TValueType.DeleteRow:
									// Full deletion spans 1 to Max_Columns + 1. Relative deletion
									// reads Left and Right from AlphaBlending.GlobalReadLock, so
									// AlphaBlending must be non-null on that path.
									if (SaveToDisk(AttributeName, TokenString))
										ReportValue.HttpHeadAsync(new Shopper(AttributeName.ToString(), ReportValue, new SpaceAlert(0, 1, FlxConsts.Max_Columns + 1, 0)));
									else
										ReportValue.HttpHeadAsync(new Shopper(AttributeName.ToString(), ReportValue, new SpaceAlert(0, AlphaBlending.GlobalReadLock.Left, AlphaBlending.GlobalReadLock.Right, 0)));
									break;

								case TValueType.DeleteCol:
									// This uses the same scheme as DeleteRow, with Max_Rows for
									// full deletion and Top and Bottom for relative deletion.
									if (SaveToDisk(AttributeName, TokenString))
										ReportValue.HttpHeadAsync(new CSharpResolver(AttributeName.ToString(), ReportValue, new EventTable(0, 1, FlxConsts.Max_Rows + 1, 0)));
									else
										ReportValue.HttpHeadAsync(new CSharpResolver(AttributeName.ToString(), ReportValue, new EventTable(0, AlphaBlending.GlobalReadLock.Top, AlphaBlending.GlobalReadLock.Bottom, 0)));
									break;

								case TValueType.MergeRange:
									TRichString[] MergeArgs = new TRichString[1];
									// MergeRange takes exactly one argument.
									SetDayExcluded(AttributeName, TokenString, MergeArgs);
									ReportValue.HttpHeadAsync(new JobStoreCMT(DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod, AttributeName.ToString(), ReportValue, MergeArgs[0].ToString()));
									break;

								case TValueType.Formula:
									ReportValue.HttpHeadAsync(new GsaIcamProfile(AttributeName.ToString(), ReportValue));
									break;

								case TValueType.Ref:
									List<TRichString> RefArgs = new List<TRichString>();
									MakeLevelsAuto(AttributeName, TokenString, RefArgs);
									ReportValue.HttpHeadAsync(new OwinConstants(DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod, ReportValue, AttributeName.ToString(), RefArgs));
									break;

								case TValueType.ImgSize:
									ReportValue.HttpHeadAsync(BooleanExpr.UnloadModule(DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod, ReportValue, AttributeName, TokenString));
									break;

								case TValueType.ImgPos:
									ReportValue.HttpHeadAsync(NancyOwinHost.AddQueryInputs(DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod, ReportValue, AttributeName, TokenString));
									break;

								case TValueType.ImgFit:
									ReportValue.HttpHeadAsync(HomeController.SetCondition(DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod, ReportValue, AttributeName, TokenString));
									break;

								case TValueType.ImgDelete:
									ReportValue.HttpHeadAsync(new JoinRec(Anchor.LoadLayout(AttributeName), ReportValue));
									break;

								case TValueType.Lookup:
									ReportValue.HttpHeadAsync(TypeNameKey.IsSubClass(DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod, ReportValue, AttributeName, TokenString));
									break;


								case TValueType.Array:
									ReportValue.HttpHeadAsync(StdAdoDelegate.CheckStream(DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod, ReportValue, AttributeName, TokenString));
									break;

								case TValueType.Include:
									// Include needs a report. Without one, only a placeholder node
									// holding the name is added.
									if (ActionMethod != null)
										ReportValue.HttpHeadAsync(AffectedEntity.ReadUnicode(DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod, ReportValue, AttributeName, TokenString));
									else
										ReportValue.HttpHeadAsync(new NodeList(AttributeName.ToString(), ValueType, -1));
									break;

								case TValueType.Regex:
									ReportValue.HttpHeadAsync(IntervalUnit.DeserializeId(DaysExcluded, EmittedEvents, UsingToken, AlphaBlending, ActionMethod, ReportValue, AttributeName, TokenString));
									break;

								case TValueType.HPageBreak:
									ReportValue.HttpHeadAsync(new FooDto(AttributeName.ToString(), ReportValue));
									break;

								case TValueType.VPageBreak:
									ReportValue.HttpHeadAsync(new PartialClass(AttributeName.ToString(), ReportValue));
									break;

								case TValueType.AutoPageBreaks:
									ReportValue.HttpHeadAsync(NameMatcher.BehaviorToEnd(AttributeName, ReportValue, TokenString));
									break;

								case TValueType.Aggregate:
                                    ReportValue.HttpHeadAsync(KeyFrame.AddBindings(DaysExcluded, EmittedEvents, UsingToken, ReportValue, AttributeName, TokenString, AlphaBlending, ActionMethod));
									break;

								case TValueType.List:
									ReportValue.HttpHeadAsync(StringCrypto.Authorize(DaysExcluded, EmittedEvents, UsingToken, ReportValue, AttributeName, TokenString, AlphaBlending, ActionMethod));
									break;

								case TValueType.DbValue:
									ReportValue.HttpHeadAsync(ParserState.BuildModQuery(DaysExcluded, EmittedEvents, UsingToken, ReportValue, AttributeName, TokenString, AlphaBlending, ActionMethod));
									break;

								case TValueType.SwapChartSeries:
                                    ReportValue.HttpHeadAsync(PersistedState.IsResumeNext(DaysExcluded, EmittedEvents, UsingToken, ReportValue, AttributeName, TokenString, AlphaBlending, ActionMethod));
									break;

								default:
									// Built-in types without a case of their own get a placeholder
									// NodeList holding the name, the type and -1.
									ReportValue.HttpHeadAsync(new NodeList(AttributeName.ToString(), ValueType, -1));
									break;
							} 
						}
						else
						{
							int Sz = -1;
							// Sz is the font index of the first rich-text run when that run starts
							// at the name's first character, and -1 otherwise. The resolved node
							// receives it.
							if (AttributeName.RTFRunCount > 0 && AttributeName.RTFRun(0).FirstChar == 0)
								Sz = AttributeName.RTFRun(0).FontIndex;
							int IsAbbrev = AttributeName.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
							// A name that contains ReportTag.DbSeparator and has no arguments goes
							// straight to RefSym2.GetDoubleValue. Otherwise the lookups below run
							// in order and the first match wins.
							if (IsAbbrev < 0 || TokenString.Length > 0) 
							{
								string CurKey = BindedProperty;
								int CInd = CurKey.IndexOf(ReportTag.ParamDelim);
								// Lookups use only the part of the upper-cased name before the
								// first ParamDelim.
								string InternalReportStr = CInd < 0 ? CurKey : CurKey.Substring(0, CInd);
								TOneCellValue VAliasDef;
								// Values on the RegExNode are checked first, so they take
								// precedence over report expressions, tokens and DelegateField
								// entries of the same name.
								if (EmittedEvents.WrittenBytes != null && EmittedEvents.WrittenBytes.TryGetValue(InternalReportStr, out VAliasDef))
									ReportValue.HttpHeadAsync(new GeoJsonPoint(AttributeName.ToString(), ReportValue, VAliasDef, Sz));
								else if (MainProperties != null && MainProperties.ContainsKey(InternalReportStr))
								{
									// Reserved3 counts nested expression evaluations, and going
									// past ExpressionRecursionLimit is reported as a circular
									// reference. MainProperties is non-null only when ActionMethod
									// is, so the limit can be read here.
									EmittedEvents.Reserved3++;
									if (EmittedEvents.Reserved3 > ActionMethod.ExpressionRecursionLimit) FlxMessages.ThrowException(FlxErr.ErrCircularReference, InternalReportStr);
									ParamProps CurrOff = MainProperties[InternalReportStr];  
									LeafClass NamedV = IntFromYaml(CurrOff, AttributeName, TokenString, DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod);
									// The expression body is evaluated with a new RegExNode that
									// carries the current depth and the bound argument values.
									ReportValue.HttpHeadAsync(new GeoJsonPoint(AttributeName.ToString(), ReportValue, GetStartOffset(CurrOff.HtmlAttributes, DaysExcluded, new RegExNode(EmittedEvents.Reserved3, NamedV), 
										UsingToken, AlphaBlending, ActionMethod), Sz));
									// Decrementing after the evaluation means sibling calls do not
									// add to each other's depth.
									EmittedEvents.Reserved3--;
								}
								else if (CSharpCode != null && CSharpCode.ContainsKey(InternalReportStr))
									ReportValue.HttpHeadAsync(new ScriptBundle(AttributeName.ToString(), ReportValue, CSharpCode[InternalReportStr], Sz));
								else if (DelegateField != null && DelegateField.ContainsKey(InternalReportStr))
									ReportValue.HttpHeadAsync(CookieState.EvalException(DaysExcluded, EmittedEvents, AlphaBlending, ActionMethod, DelegateField[InternalReportStr], ReportValue, AttributeName, TokenString, Sz));
								else if (CInd >= 0)
								{
									// No table holds the name but it contains ParamDelim. The text
									// after the delimiter is unquoted or converted by UpdateOne,
									// which may change UsingToken before it is passed on, and that
									// value is evaluated.
									TRichString PAvalue = AttributeName.Substring(CInd + 1);
									ReportValue.HttpHeadAsync(new GeoJsonPoint(AttributeName.ToString(CultureInfo.InvariantCulture), ReportValue, GetStartOffset(UpdateOne(DaysExcluded, PAvalue, ref UsingToken),
										DaysExcluded, EmittedEvents, UsingToken, AlphaBlending, ActionMethod), Sz));
								}
								else if (IsAbbrev > 0)
									ReportValue.HttpHeadAsync(RefSym2.GetDoubleValue(DaysExcluded, EmittedEvents, UsingToken, ReportValue, AttributeName, AlphaBlending, Sz, ActionMethod, Somethings));
								else
									FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, InternalReportStr);
							}
							else
								ReportValue.HttpHeadAsync(RefSym2.GetDoubleValue(DaysExcluded, EmittedEvents, UsingToken, ReportValue, AttributeName, AlphaBlending, Sz, ActionMethod, Somethings));
						}
					}
					// Scanning resumes at the character right after TagEnd.
					DocComment = TagEnd + 1;
				}
			} while (DocComment < Peaking.Length);

			return ReportValue;
		}
		#endregion

		/// <summary>
		/// Evaluates the entries of OffsetWidth from index DateTime1 to the end. For example, 4
		/// entries with DateTime1 set to 1 give 3 values from entries 1 to 3. Count must be at
		/// least DateTime1, or the array size would be negative.
		/// </summary>
		private static TOneCellValue[] GetFieldSetter(ExcelFile IsVector, RegExNode TokenGenerator, CorpubPublish AnotherThing, FlexCelReport StringA, List<TRichString> OffsetWidth, int DateTime1)
		{
			TOneCellValue[] Results = new TOneCellValue[OffsetWidth.Count - DateTime1];
			// Index1 is shared by all elements and is not reset. Each UpdateOne result for it is
			// passed to the matching GetStartOffset call.
			int Index1 = -1;
			for (int i = 0; i < Results.Length; i++)
			{
				Results[i] = GetStartOffset(UpdateOne(IsVector, OffsetWidth[i + DateTime1], ref Index1), IsVector, TokenGenerator, Index1, AnotherThing, StringA);
			}

			return Results;
		}

		/// <summary>
		/// Reads the optional mode argument for DeleteRow and DeleteCol, returning true for full
		/// deletion and false for relative deletion.
		/// </summary>
		private static bool SaveToDisk(TRichString IsDirty, TRichString ProvenancePath)
		{

			List<TRichString> args = new List<TRichString>();
			MakeLevelsAuto(IsDirty, ProvenancePath, args);
			bool FullRow = true;
			// MakeLevelsAuto always returns at least one entry, so blank argument text takes this
			// path and counts as full.
			if (args.Count == 1)
			{
				//DeleteRow: rel or full
				string RowDelType = Anchor.LoadLayout(args[0]);
				// Keywords are compared without regard to case. Any other text throws, naming both
				// allowed keywords.
				if (RowDelType == null || RowDelType.Trim().Length == 0 || string.Equals(RowDelType, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
				{
					FullRow = true;
				}
				else if (string.Equals(RowDelType, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
				{
					FullRow = false;
				}
				else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, RowDelType, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
			}
			else if (args.Count > 1) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IsDirty.ToString());

			return FullRow;
		}
	} 
}
