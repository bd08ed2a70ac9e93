/*
 * Turns a cell's text into a TOneCellValue by splitting it into literal runs and tags, with each
 * piece handed to the value's Invalidate method. AsyncNewArray runs the main loop. It finds each
 * tag opener, uses ConvertFrom to find where the tag ends, and uses TimeTest and CheckTarget to
 * split the tag into an upper-cased name and an argument list. Known tag kinds are dispatched to
 * their own builders. Other names are looked up in the function-parameter map on FuncUtil, then in
 * three tables held by the FlexCelReport. Tag arguments are split by ClickAndWait or TestOfTypeB
 * and evaluated by calling ReadGuid again, so nested tags recurse through the same parser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Interprets a Flexcel report tag.
	/// </summary>
	internal static class MockBuilder
	{
		/// <summary>
		/// Returns the smaller of two indexes, ignoring any that are negative, or -1 when both are
		/// negative. For example (5, -1) gives 5, (-1, 3) gives 3, and (4, 2) gives 2.
		/// </summary>
		internal static int FromInt32(int RegexType, int SmartInterior)
		{
			if (RegexType < 0)
			{
				if (SmartInterior >= 0)
					return SmartInterior;

				return -1;
			}

			if (SmartInterior >= 0)
				return Math.Min(RegexType, SmartInterior);

			return RegexType;
		}

		/// <summary>
		/// Takes the text from ConnectTimeout up to, but not including, OnFirstWrite and hands it
		/// to HoistedThis.Invalidate as a QueryOptions part. It then moves ConnectTimeout to
		/// OnFirstWrite, so the caller's scan resumes after the copied run.
		/// </summary>
		private static void NewAlpha(object TextProvider, string Headers, int OnFirstWrite, ref int ConnectTimeout, TOneCellValue HoistedThis)
		{
			Object ts = (Headers.Substring(ConnectTimeout, OnFirstWrite - ConnectTimeout));
			TRichString sss = TextProvider as TRichString;
			// When the source is rich text, the piece is rebuilt from the source at the same
			// offset so that its formatting runs are kept; plain strings stay as strings.
			if (sss != null)
				ts = new TRichString((string)ts, sss, ConnectTimeout);

			HoistedThis.Invalidate(new QueryOptions(HoistedThis, ts));
			ConnectTimeout = OnFirstWrite;
		}

		/// <summary>
		/// Scans forward from DialogName and leaves it at the first top-level parameter delimiter.
		/// With CanvasSize it can instead stop at the first character of the closer that balances
		/// the first tag opener. Otherwise it stops at the end of the text, where DialogName equals
		/// the length. Quoted text is skipped, parentheses are counted in m, and tag nesting is
		/// counted in a. Delimiters and tag markers only count at paren depth zero.
		/// </summary>
		internal static void ConvertFrom(string RBracketToken, ref int DialogName, bool CanvasSize)
		{
			int a = 0;
			int m = 0;
			bool IsInString = false;
			while (DialogName < RBracketToken.Length)
			{
				if (RBracketToken[DialogName] == ReportTag.StrQuote)
				{
					if (!IsInString)
						IsInString = true;
					else
					{
						// Two quotes in a row inside a string are an escaped quote. The extra
						// index step skips the second quote so that it does not close the string.
						if (DialogName + 1 < RBracketToken.Length && RBracketToken[DialogName + 1] == ReportTag.StrQuote) DialogName++;
						else IsInString = false;
					}
				}
				else
				{
					if (!IsInString)
					{
						// Parentheses are counted only outside strings. A close paren with no
						// matching open paren throws at once, with its position.
						if (RBracketToken[DialogName] == ReportTag.StrOpenParen) m++;
						else
						{
							if (RBracketToken[DialogName] == ReportTag.StrCloseParen)
							{
								m--;
								if (m < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, RBracketToken[DialogName], DialogName, RBracketToken);
							}
							else
							{
								if (m == 0)
								{
									// Only the first character of the opener is matched here; the
									// other characters of the marker are then scanned one by one
									// as ordinary text.
									if (RBracketToken.IndexOf(ReportTag.StrOpen, DialogName, StringComparison.Ordinal) == DialogName) a++;
									else
									{
										// A closer counts only while a tag is open. A stray closer
										// at depth zero falls through to the delimiter test and is
										// otherwise treated as text.
										if (RBracketToken.IndexOf(ReportTag.StrClose, DialogName, StringComparison.Ordinal) == DialogName && a > 0)
										{
											a--;
											// With CanvasSize set, the scan stops as soon as the
											// outermost tag closes. DialogName is then left on the
											// first character of its closer, which the caller uses
											// as the tag's end.
											if (a == 0 && CanvasSize) break;

											if (a < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, DialogName, RBracketToken);
										}
										else 
										{
											// A parameter delimiter splits arguments only outside
											// strings, parentheses and nested tags. A delimiter
											// inside a nested tag stays part of the current
											// argument.
											if (a == 0 && RBracketToken[DialogName] == ReportTag.ParamDelim) break;
										}
									}
								}
							}
						}
					}
				}

				DialogName ++;
			}

			// Running off the end inside a string, with open parentheses, or with an unclosed tag
			// each throw their own error.
			if (IsInString) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, RBracketToken);
			if (m > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, RBracketToken);
			if (a > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, RBracketToken);
		}

		/// <summary>
		/// Strips one pair of enclosing quotes, so a bare pair of quotes gives the empty text.
		/// </summary>
		internal static TRichString CreateIndex(TRichString MaximumValue)
		{
			if (MaximumValue == null) return MaximumValue;
			// At least two characters are needed, so a single quote character on its own is
			// returned unchanged rather than stripped to nothing.
			if (MaximumValue.Length >= 2 && MaximumValue[0] == ReportTag.StrQuote && MaximumValue[MaximumValue.Length - 1] == ReportTag.StrQuote)
			{
				return (MaximumValue.Substring(1, MaximumValue.Length - 2));
			}
			return MaximumValue;
		}

		/// <summary>
		/// Works like CreateIndex, but text that is not fully quoted goes through
		/// ExcelFile.ConvertString, which may also update IsDefType. Quoted text is returned
		/// without its quotes and without that conversion.
		/// </summary>
		internal static Object ShowMenu(ExcelFile PropInt, TRichString NeedLocation, ref int IsDefType)
		{
			if (NeedLocation == null) return null;
			if (NeedLocation.Length >= 2 && NeedLocation[0] == ReportTag.StrQuote && NeedLocation[NeedLocation.Length - 1] == ReportTag.StrQuote)
			{
				return (NeedLocation.Substring(1, NeedLocation.Length - 2));
			}
			return PropInt.ConvertString(NeedLocation, ref IsDefType);
		}

		/// <summary>
		/// Splits "NAME(args)" into the trimmed, upper-cased name and the rich arguments without
		/// their outer parentheses. For example "value(1, 2)" gives "VALUE" and "1, 2". Text with
		/// no open paren becomes the whole name, with empty arguments.
		/// </summary>
		internal static void TimeTest(TRichString ReceiveCalls, out string IsEverAssigned, out TRichString BaseDeleteTask)
		{
			string aa = ReceiveCalls.ToString();
			int i = aa.IndexOf(ReportTag.StrOpenParen);
			if (i < 0) i = aa.Length;
			IsEverAssigned = aa.Substring(0, i).Trim().ToUpperInvariant();
			BaseDeleteTask = new TRichString();

			// When the open paren is the last character, as in "SUM(", nothing follows it; the
			// name is taken from before the paren and the arguments stay empty.
			if (i + 1 < aa.Length)
			{
				BaseDeleteTask = ReceiveCalls.Substring(i).Trim();
				// If the text after the paren does not end with a close paren, as in "A(b)c", the
				// whole original text is used as the name. It is not trimmed or upper-cased, and
				// the arguments are empty.
				if (BaseDeleteTask[0] != ReportTag.StrOpenParen || BaseDeleteTask[BaseDeleteTask.Length - 1] != ReportTag.StrCloseParen)
				{
					IsEverAssigned = aa;
					BaseDeleteTask = new TRichString();
					return;
				}
				BaseDeleteTask = BaseDeleteTask.Substring(1, BaseDeleteTask.Length - 2);
			}
		}

		/// <summary>
		/// Splits a tag's contents with TimeTest and reports whether the name is a known tag kind,
		/// setting RegisterValue to that kind.
		/// </summary>
		private static bool CheckTarget(TRichString CommitCalled, out string SpaPackage1, out TRichString ListItemValue, ref TValueType RegisterValue)
		{
			TimeTest(CommitCalled, out SpaPackage1, out ListItemValue);
			return ReportTag.TryGetTag(SpaPackage1, out RegisterValue);
		}

		/// <summary>
		/// Strict form of ClickAndWait: the arguments must fill every slot exactly.
		/// </summary>
		internal static void GetPageDetails(TRichString Adjustments, TRichString ShowLines, TRichString[] HandlerName)
		{
			ClickAndWait(Adjustments, ShowLines, HandlerName, false);
		}

		/// <summary>
		/// Fills Resident with exactly Resident.Length arguments, cut at top-level delimiters by
		/// ConvertFrom. Each slot holds the text between the previous delimiter and the next one.
		/// With BlockStack, trailing slots may be left unfilled. Empty argument text still fills
		/// the first slot with empty text.
		/// </summary>
		internal static void ClickAndWait(TRichString Evening, TRichString Orientation, TRichString[] Resident, bool BlockStack)
		{
			int f = 0;
			for (int t = 0; t < Resident.Length; t++)
			{
				int b = f;
				ConvertFrom(Orientation.ToString(), ref f, false);
				// ConvertFrom never moves past the length, so f can only exceed it after the
				// previous f++ stepped past the last delimiter, which means the text ran out
				// before every slot was filled.
				if (f > Orientation.Length)
				{
					// In the lenient form, the remaining slots are left as they were (null in a
					// new array) and the method returns without the extra-argument check.
					if (BlockStack)	return;

					FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Evening.ToString());
				}

				Resident[t] = Orientation.Substring(b, f - b);
				f++;
			}

			// Text left over after the last slot means more arguments were given than there are
			// slots.
			if (f < Orientation.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Evening.ToString());
		}

		/// <summary>
		/// Splits TypeParsers at top-level delimiters into as many parts as it holds, always adding
		/// at least one. For example "a;b" gives "a" and "b", with obj ending at 4. A trailing
		/// delimiter adds a final empty part, and empty text gives one empty part.
		/// </summary>
		internal static void TestOfTypeB(TRichString AddressLine, TRichString TypeParsers, List<TRichString> IsNonVariant)
		{
			int obj = 0;
			do
			{
				int l = obj;
				ConvertFrom(TypeParsers.ToString(), ref obj, false);
				if (obj <= TypeParsers.Length)	IsNonVariant.Add(TypeParsers.Substring(l, obj - l));
				obj++;
			} while (obj <= TypeParsers.Length);
		}

		/// <summary>
		/// Maps a range-type keyword, compared case-insensitively, to its PdbFunction value. An
		/// unknown keyword throws with the tag text WhatsNearby for context; the last return is
		/// reached only if ThrowException returns.
		/// </summary>
		internal static PdbFunction SimulateData(string HasEquals, string WhatsNearby)
		{
			if (string.Equals(HasEquals, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return PdbFunction.TypeUsageCount;
			if (string.Equals(HasEquals, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return PdbFunction.LicenseFile;
			if (string.Equals(HasEquals, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return PdbFunction.VariableA;
			if (string.Equals(HasEquals, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return PdbFunction.InPattern;
			if (string.Equals(HasEquals, ReportTag.StrDontInsertRanges, StringComparison.OrdinalIgnoreCase)) return PdbFunction.RxNull;
			FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, HasEquals, WhatsNearby);
			return PdbFunction.SearchInfo;
		}

		/// <summary>
		/// Builds the name-to-value map for a call to the GenericItem in BottomFrames. The argument
		/// count must equal the number of names in RecvAsyncs, and each argument is converted by
		/// ShowMenu and evaluated by ReadGuid. With no names, any non-blank arguments throw and the
		/// result is null.
		/// </summary>
		private static Asserts CanResolve(GenericItem BottomFrames, TRichString RankCodeKey, TRichString IsDeferred, ExcelFile HasCookies, FuncUtil ShowMinButton, 
			PowerSetting MeetingLink, FlexCelReport ButtonWidget)
		{
			var RowDatesType = new List<TRichString>();
			// The same w is passed by ref to each ShowMenu call and then on to ReadGuid, so a
			// value set while converting one argument carries into the next.
			int w = -1;
			TestOfTypeB(RankCodeKey, IsDeferred, RowDatesType);
			
			Asserts FixValues = null;
			if (BottomFrames.RecvAsyncs != null && BottomFrames.RecvAsyncs.Length > 0)
			{
				FixValues = new Asserts();

				// TestOfTypeB always gives at least one part, so blank arguments count as one
				// empty argument. A function with two names called with blank arguments therefore
				// reports missing arguments.
				if (RowDatesType.Count < BottomFrames.RecvAsyncs.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, RankCodeKey.ToString());
				if (RowDatesType.Count > BottomFrames.RecvAsyncs.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, RankCodeKey.ToString());

				for (int i = 0; i < BottomFrames.RecvAsyncs.Length; i++)
				{
					FixValues.Add(BottomFrames.RecvAsyncs[i].Trim(), ReadGuid(ShowMenu(HasCookies, RowDatesType[i], ref w), HasCookies, ShowMinButton, w, MeetingLink, ButtonWidget));
				}
			}
			else if (IsDeferred.Trim().Length > 0) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, RankCodeKey);
			
			return FixValues;
		}

		[UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "This will propagate to all classes in FlexCelReport, which isn't AOT compatible anyway.")]
		[UnconditionalSuppressMessage("AOT", "IL3050:Calling members annotated with 'RequiresDynamicCodeAttribute' may break functionality when AOT compiling.", Justification = "This will propagate to all classes in FlexCelReport, which isn't AOT compatible anyway.")]
		internal static TOneCellValue ReadGuid(Object MessageId, ExcelFile CanInvoke, FuncUtil Hotels, int ViewState, PowerSetting UnsafeToken, FlexCelReport IdentityInsert)
		{
			// Entry point for nested evaluation: it calls AsyncNewArray with SpaWaxing false and
			// zero for the last two values, which BsonChunk and FlowBranching receive.
			return AsyncNewArray(MessageId, CanInvoke, Hotels, ViewState, UnsafeToken, IdentityInsert, false, 0, 0);
		}

		/// <summary>
		/// Runs the parsing loop described in the overview. Each pass of the loop either copies
		/// literal text up to the next opener or handles one whole tag and moves l past it. Every
		/// result is handed to Arrays.Invalidate in the order it occurs in the text.
		/// </summary>
		[RequiresUnreferencedCode("Part of FlexCelReport")]
		[RequiresDynamicCode("Part of FlexCelReport")]
		internal static TOneCellValue AsyncNewArray(Object TestStreamName, ExcelFile KindName, FuncUtil EmailContent, int UncheckedToken, PowerSetting RuntimeValue, FlexCelReport TokenValidator, bool SpaWaxing, int ImageName, int Magenta)
		{
			// The three lookup tables come from the report and stay null without one, which turns
			// off the matching branches in the name lookup below.
			AssetReference TestResourceData = null;
			if (TokenValidator != null) TestResourceData = TokenValidator.ShowNext;
			Assert OnReadResource = null;
			if (TokenValidator != null) OnReadResource = TokenValidator.Floatprec;
			NullPointer TestBenchmark = null;
			if (TokenValidator != null) TestBenchmark = TokenValidator.ResultBar;

			
			var Arrays = new TOneCellValue(KindName);
			// The row and column format fields start empty or as blank AsExpression objects; only
			// the FormatRow and FormatCol tags fill them.
			Arrays.AnchorTree = UncheckedToken;
			Arrays.ReleaseManage = new AsExpression(null, null);
			Arrays.SnOmapFromSrc = new AsExpression(null, null);
			Arrays.ValidateServer = null;
			Arrays.NoOverwrite = null;
			Arrays.HttpOnlyToken = null;
			Arrays.OBJECT = null;
			
			// A value that is neither a string nor rich text becomes one part holding the object
			// itself, with no tag parsing.
			if (!(TestStreamName is string) && !(TestStreamName is TRichString))
			{
				Arrays.Invalidate(new QueryOptions(Arrays, TestStreamName));
				return Arrays;
			}

			string xReceiveData = TestStreamName.ToString();
			TRichString richHandler = TestStreamName as TRichString;
			if (richHandler == null)
				richHandler = new TRichString(xReceiveData);

			int l = 0;
			do
			{
				int a = xReceiveData.IndexOf(ReportTag.StrOpen, l, StringComparison.Ordinal);
				int e = -1;
				// Because e is always -1 here, f is simply the next opener's index, or -1 when
				// there are no more tags.
				int f = FromInt32(a, e);
				// Text before the next tag is copied as a literal. When no tag remains, f becomes
				// the length and the rest of the text is copied.
				if (f != l)
				{
					if (f < 0) 
						f = xReceiveData.Length;

					NewAlpha(TestStreamName, xReceiveData, f, ref l, Arrays);
				}
				else
				{           // <#
					int y = f;
					int LogCreationTime = 0;
					int  LoggingConfiguration= 0;
					if (f == a)
					{
						// y starts on the opener and ends on the first character of the closer
						// that balances it, so nested tags in the arguments are skipped.
						ConvertFrom(xReceiveData, ref y, true);
						LoggingConfiguration = 1;
						LogCreationTime = ReportTag.StrOpen.Length;
						// A '#' right after the opener is also skipped, so it does not become part
						// of the tag's name.
						if (f + ReportTag.StrOpen.Length < xReceiveData.Length && xReceiveData[f + ReportTag.StrOpen.Length] == '#') LogCreationTime++;
					}
					else
					{
						y = xReceiveData.Length - 1;
						LogCreationTime = 2;
					}

					// If no tag end was found, the rest of the text is copied as a literal.
					if (y < 0) NewAlpha(TestStreamName, xReceiveData, xReceiveData.Length, ref l, Arrays);
					else
					{
						// The length simplifies to y - l - LogCreationTime. For example, with the
						// tag at l = 5, an opener of length 2 and no '#', and y = 12, the contents
						// are characters 7 to 11.
						var FastUpdates = richHandler.Substring(l + LogCreationTime, y - (l + LogCreationTime) - LoggingConfiguration + 1);
						TRichString ChangeList = null;
						string PerformanceTestTools = string.Empty;
						TValueType EndsWithBackup = TValueType.Comment;
						// Known tag kinds are built by their own handlers. Other names fall to the
						// variable and function lookup in the else branch.
						if (CheckTarget(FastUpdates, out PerformanceTestTools, out ChangeList, ref EndsWithBackup))
						{
							switch (EndsWithBackup)
							{
								// Comment and Hyperlink tags add nothing to the value, so they
								// produce no output.
								case TValueType.Comment:

									break;

								case TValueType.Hyperlink:

									break;

								case TValueType.IF:
									Arrays.Invalidate(PendingEvent.OnPostScavenge(KindName, EmailContent, UncheckedToken, RuntimeValue, TokenValidator, Arrays, FastUpdates, ChangeList));
									break;

								case TValueType.IFS:
									Arrays.Invalidate(AssociationRow.GetQueryString(KindName, EmailContent, UncheckedToken,  RuntimeValue, TokenValidator, Arrays, FastUpdates, ChangeList));
									break;

								case TValueType.SWITCH:
									Arrays.Invalidate(ModuleWriter.ValueFor(KindName, EmailContent,  UncheckedToken, RuntimeValue, TokenValidator, Arrays, FastUpdates, ChangeList));
									break;

								case TValueType.Evaluate:
									Arrays.Invalidate(LevelsEffect.MetastreamOf(FastUpdates.ToString(), ChangeList, Arrays, KindName, RuntimeValue, TokenValidator, EmailContent));
									break;

								case TValueType.Equal:
									Arrays.Invalidate(ConnectionData.OnEnterScript(KindName, EmailContent, UncheckedToken, RuntimeValue, TokenValidator, FastUpdates.ToString(), Arrays, ChangeList, -1));
									break;

								case TValueType.Preprocess:
									// Preprocess adds no part; it only sets a flag on the value.
									Arrays.AsKeywordRole = true;
									break;

								case TValueType.Defined:
									Arrays.Invalidate(new CaptureGui(Arrays, FastUpdates, ChangeList, EmailContent, TokenValidator, RuntimeValue));
									break;

								case TValueType.DefinedFormat:
									// The format tags need a report; without one they add nothing.
									if (TokenValidator == null) break; 

									int to = -1;
									// The whole argument text is evaluated as one template by
									// ReadGuid, not through ShowMenu, so quotes are not stripped
									// here.
									TOneCellValue o = ReadGuid(ChangeList.ToString(), KindName, EmailContent, to, RuntimeValue, TokenValidator);
									AsExpression then = new AsExpression(TokenValidator.ASCENDING, TokenValidator.Custom);
									Arrays.Invalidate(DataBag.CheckNode(FastUpdates.ToString(), Arrays, o, then));
									break;

								case TValueType.FormatCell:
									if (TokenValidator == null) break;

									var UnionStreams = new List<TRichString>();
									TestOfTypeB(FastUpdates, ChangeList, UnionStreams);
									if (UnionStreams.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, FastUpdates.ToString());

									int ConstructorInfo = -1;
									// The first argument is evaluated as raw text. The remaining
									// ones go through TestDateLocal, which strips quotes or
									// converts each one first.
									TOneCellValue TransitEncoding = ReadGuid(UnionStreams[0].ToString(), KindName, EmailContent, ConstructorInfo, RuntimeValue, TokenValidator);
									TOneCellValue[] ReadList = TestDateLocal(KindName, EmailContent, RuntimeValue, TokenValidator, UnionStreams, 1);
									AsExpression SafeSaving = new AsExpression(TokenValidator.ASCENDING, TokenValidator.Custom);
									Arrays.Invalidate(GotoOrigin.CreateObject(FastUpdates.ToString(), Arrays, new BsonChunk(SafeSaving, null, TransitEncoding, ReadList, ImageName, Magenta)));
									break;

								case TValueType.Html:
									TRichString[] BrowserUtility = new TRichString[1];
									GetPageDetails(FastUpdates, ChangeList, BrowserUtility);
									bool ddd = false; 
									// The single argument must match the formula true or false
									// token text, ignoring case; any other value throws, listing
									// both accepted words.
									if (string.Equals(BrowserUtility[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
										ddd = true; 
									else if (!string.Equals(BrowserUtility[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
										FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam,
											BrowserUtility[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));

									Arrays.Invalidate(new CV_PUBSYMFLAGS(FastUpdates.ToString(), Arrays, ddd));
									break;

								case TValueType.FormatRange:
									if (TokenValidator == null) break;

									var ForwardStream = new List<TRichString>();
									TestOfTypeB(FastUpdates, ChangeList, ForwardStream);
									// FormatRange needs at least two leading arguments, both
									// evaluated as raw text, before the optional rest.
									if (ForwardStream.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, FastUpdates.ToString());

									int QueryService = -1;
									TOneCellValue ReceiveStreamName = ReadGuid(ForwardStream[0].ToString(), KindName, EmailContent, QueryService, RuntimeValue, TokenValidator);
									TOneCellValue DoSelect = ReadGuid(ForwardStream[1].ToString(), KindName, EmailContent, QueryService, RuntimeValue, TokenValidator);
									TOneCellValue[] FetchJob = TestDateLocal(KindName, EmailContent, RuntimeValue, TokenValidator, ForwardStream, 2);
									AsExpression ValidExpression = new AsExpression(TokenValidator.ASCENDING, TokenValidator.Custom);
									Arrays.Invalidate(new FakePolicy4(FastUpdates.ToString(), Arrays, new BsonChunk(ValidExpression, ReceiveStreamName, DoSelect, FetchJob, ImageName, Magenta)));
									break;

								case TValueType.FormatRow:
									if (TokenValidator == null) break; 

									var BinaryDeclarations = new List<TRichString>();
									TestOfTypeB(FastUpdates, ChangeList, BinaryDeclarations);
									if (BinaryDeclarations.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, FastUpdates.ToString());

									int StartWriting = -1;
									TOneCellValue ContainsEncodedStreams = ReadGuid(BinaryDeclarations[0].ToString(), KindName, EmailContent, StartWriting, RuntimeValue, TokenValidator);
									// Instead of building a format part, FormatRow stores its
									// evaluated arguments and an ordering expression on the value
									// itself. A SkipException part is then added for the tag.
									Arrays.ValidateServer = ContainsEncodedStreams;
									Arrays.HttpOnlyToken = TestDateLocal(KindName, EmailContent, RuntimeValue, TokenValidator, BinaryDeclarations, 1);
									AsExpression PrintQueryResult = new AsExpression(TokenValidator.ASCENDING, TokenValidator.Custom);
									Arrays.ReleaseManage = PrintQueryResult;
										
									Arrays.Invalidate(new SkipException(FastUpdates.ToString(), EndsWithBackup, -1 ));
									break;

								case TValueType.FormatCol:
									if (TokenValidator == null) break; 

									var AfterStrings = new List<TRichString>();
									TestOfTypeB(FastUpdates, ChangeList, AfterStrings);
									if (AfterStrings.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, FastUpdates.ToString());

									int SetXmlValue = -1;
									TOneCellValue IntToByteArray = ReadGuid(AfterStrings[0].ToString(), KindName, EmailContent, SetXmlValue, RuntimeValue, TokenValidator);
									Arrays.NoOverwrite = IntToByteArray;
									Arrays.OBJECT = TestDateLocal(KindName, EmailContent, RuntimeValue, TokenValidator, AfterStrings, 1);
									AsExpression FindInBlock = new AsExpression(TokenValidator.ASCENDING, TokenValidator.Custom);
									Arrays.SnOmapFromSrc = FindInBlock;
										
									Arrays.Invalidate(new SkipException(FastUpdates.ToString(), EndsWithBackup, -1));
									break;


								case TValueType.RowHeight:
									TRichString[] PaddedPosition = new TRichString[5];
									// Up to five arguments are accepted; missing trailing ones
									// stay null in the array.
									ClickAndWait(FastUpdates, ChangeList, PaddedPosition, true);
									Arrays.Invalidate(new ArrayShape(FastUpdates.ToString(), Arrays, PaddedPosition, KindName, EmailContent, RuntimeValue, TokenValidator));
									break;


								case TValueType.ColumnWidth:
									TRichString[] TextValue = new TRichString[5];
									ClickAndWait(FastUpdates, ChangeList, TextValue, true);
									Arrays.Invalidate(new Convertible(FastUpdates.ToString(), Arrays, TextValue, KindName, EmailContent, RuntimeValue, TokenValidator));
									break;

								case TValueType.SheetVisible:
									TRichString[] BoolExpanded = new TRichString[1];
									// SheetVisible takes exactly one argument; zero or two throw.
									ClickAndWait(FastUpdates, ChangeList, BoolExpanded, false);
									Arrays.Invalidate(new MapperRegistry(FastUpdates.ToString(), Arrays, BoolExpanded, KindName, EmailContent, RuntimeValue, TokenValidator));
									break;

								case TValueType.AutofitSettings:
									TRichString[] SafeSend = new TRichString[5];
									ClickAndWait(FastUpdates, ChangeList, SafeSend, true);
									Arrays.Invalidate(new BlobAttributes(FastUpdates.ToString(), Arrays, SafeSend[0].ToString().Trim(), LogWriter.RemoveHandlers(SafeSend[1]).Trim(), LogWriter.RemoveHandlers(SafeSend[2]).Trim(),
										LogWriter.RemoveHandlers(SafeSend[3]).Trim(), LogWriter.RemoveHandlers(SafeSend[4]).Trim()));
									break;

								case TValueType.DeleteRange:
									int PutQueryResult = -1;

									TRichString[] CreateTextFile = new TRichString[2];
									GetPageDetails(FastUpdates, ChangeList, CreateTextFile);
									// DeleteRange takes exactly two arguments: an evaluated range
									// and a range-type keyword checked by SimulateData.
									Arrays.Invalidate(new TextMessage(FastUpdates.ToString(), Arrays, new FlowBranching(ReadGuid(CreateTextFile[0].ToString(),
										KindName, EmailContent, PutQueryResult, RuntimeValue, TokenValidator), 
										SimulateData(CreateTextFile[1].ToString(), FastUpdates.ToString()), ImageName, Magenta)));
									break;

								case TValueType.DeleteRow:
									// When UseNLog returns true, the span runs from 1 to
									// Max_Columns + 1. Otherwise it takes the Left and Right of
									// RuntimeValue.DefaultObject.
									if (UseNLog(FastUpdates, ChangeList))
									{
										Arrays.Invalidate(new MvxSetupState(FastUpdates.ToString(), Arrays, new VisualLineText(0, 1, FlxConsts.Max_Columns + 1, 0)));
									}
									else
									{
										Arrays.Invalidate(new MvxSetupState(FastUpdates.ToString(), Arrays, new VisualLineText(0, RuntimeValue.DefaultObject.Left,
											RuntimeValue.DefaultObject.Right, 0)));
									}
									break;

								case TValueType.DeleteCol:
									if (UseNLog(FastUpdates, ChangeList))
									{
										Arrays.Invalidate(new ComparerFunc(FastUpdates.ToString(), Arrays, new ClassWithEnum(0, 1, FlxConsts.Max_Rows + 1, 0)));
									}
									else
									{
										Arrays.Invalidate(new ComparerFunc(FastUpdates.ToString(), Arrays, new ClassWithEnum(0, RuntimeValue.DefaultObject.Top, 
											RuntimeValue.DefaultObject.Bottom, 0)));
									}
									break;

								case TValueType.MergeRange:
									TRichString[] DataContent = new TRichString[1];
									GetPageDetails(FastUpdates, ChangeList, DataContent);
									Arrays.Invalidate(new SubDestination(KindName, EmailContent, RuntimeValue, TokenValidator, FastUpdates.ToString(), Arrays, DataContent[0].ToString()));
									break;

								case TValueType.Formula:
									Arrays.Invalidate(new StubActivator(FastUpdates.ToString(), Arrays));
									break;

								case TValueType.Ref:
									var Collections = new List<TRichString>();
									TestOfTypeB(FastUpdates, ChangeList, Collections);
									Arrays.Invalidate(new VersionClass(KindName, EmailContent, RuntimeValue, TokenValidator, Arrays, FastUpdates.ToString(), Collections));
									break;

								case TValueType.ImgSize:
									Arrays.Invalidate(AXUtilities.ScheduleJob(KindName, EmailContent, RuntimeValue, TokenValidator, Arrays, FastUpdates, ChangeList));
									break;

								case TValueType.ImgPos:
									Arrays.Invalidate(Generator.OperatorNN(KindName, EmailContent, RuntimeValue, TokenValidator, Arrays, FastUpdates, ChangeList));
									break;

								case TValueType.ImgFit:
									Arrays.Invalidate(ServiceBuilder.GenerateKey(KindName, EmailContent, RuntimeValue, TokenValidator, Arrays, FastUpdates, ChangeList));
									break;

								case TValueType.ImgDelete:
									Arrays.Invalidate(new MdbReader(LogWriter.RemoveHandlers(FastUpdates), Arrays));
									break;

								case TValueType.Lookup:
									Arrays.Invalidate(TypeExpr.VariablesColor(KindName, EmailContent, RuntimeValue, TokenValidator, Arrays, FastUpdates, ChangeList));
									break;

								case TValueType.Array:
									Arrays.Invalidate(AnonymousType.CanProcess1(KindName, EmailContent, RuntimeValue, TokenValidator, Arrays, FastUpdates, ChangeList));
									break;

								case TValueType.Include:
									// Without a report, Include becomes a SkipException part
									// instead of being expanded.
									if (TokenValidator != null) Arrays.Invalidate(MergeEntity.Birthdates(KindName, EmailContent, RuntimeValue, TokenValidator, Arrays, FastUpdates, ChangeList));
									else Arrays.Invalidate(new SkipException(FastUpdates.ToString(), EndsWithBackup, -1));
									break;

								case TValueType.Regex:
									Arrays.Invalidate(InstanceCache.AbsoluteUrls(KindName, EmailContent, UncheckedToken, RuntimeValue, TokenValidator, Arrays, FastUpdates, ChangeList));
									break;

								case TValueType.HPageBreak:
									Arrays.Invalidate(new AlphaFixture(FastUpdates.ToString(), Arrays));
									break;
								
								case TValueType.VPageBreak:
									Arrays.Invalidate(new FooLayout(FastUpdates.ToString(), Arrays));
									break;

								case TValueType.AutoPageBreaks:
									Arrays.Invalidate(BaseEntity.Transport(FastUpdates, Arrays, ChangeList));
									break;

								case TValueType.Aggregate:
									Arrays.Invalidate(MethodFactory.TryEvaluateIf(KindName, EmailContent, UncheckedToken, Arrays, FastUpdates, ChangeList, RuntimeValue, TokenValidator));
									break;

								case TValueType.List:
									Arrays.Invalidate(BehaviorNode.BeforeRollback(KindName, EmailContent, UncheckedToken, Arrays, FastUpdates, ChangeList, RuntimeValue, TokenValidator));
									break;

								case TValueType.DbValue:
									Arrays.Invalidate(MvxStopWatch.GetDirectories(KindName, EmailContent, UncheckedToken, Arrays, FastUpdates, ChangeList, RuntimeValue, TokenValidator));
									break;

								case TValueType.SwapChartSeries:
									Arrays.Invalidate(CssResponse.GetPoints2(KindName, EmailContent, UncheckedToken, Arrays, FastUpdates, ChangeList, RuntimeValue, TokenValidator));
									break;

								// Any other known tag kind adds a SkipException part carrying its
								// type.
								default:
									Arrays.Invalidate(new SkipException(FastUpdates.ToString(), EndsWithBackup, -1));
									break;
							}
						}
						else  
						{
							int numericValue = -1;
							// A rich first run that starts at character 0 gives its font index,
							// which is passed along with the value; otherwise -1 is used.
							if (FastUpdates.RTFRunCount > 0 && FastUpdates.RTFRun(0).FirstChar == 0)
								numericValue = FastUpdates.RTFRun(0).FontIndex;

							int sss = FastUpdates.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
							// Plain names, and any name with arguments, go through the lookup
							// chain. A bare name that contains the separator goes straight to
							// SpecialsBag.
							if (sss < 0 || ChangeList.Length > 0)
							{
								string propName = PerformanceTestTools;
								int ddd = propName.IndexOf(ReportTag.ParamDelim);
								// The name is cut at the first parameter delimiter. For example
								// "X;5" looks up "X", and "5" serves as a fallback value below.
								string data = ddd < 0 ? propName : propName.Substring(0, ddd);
								TOneCellValue action;
								// The lookup order is: the current function's parameters, then
								// user functions, then ShowNext, then ResultBar, then the fallback
								// after the delimiter, then SpecialsBag. The first match wins.
								if (EmailContent.EndOfArray != null && EmailContent.EndOfArray.TryGetValue(data, out action))
									Arrays.Invalidate(new ConnectionData(FastUpdates.ToString(), Arrays, action, numericValue));
								else if (OnReadResource != null && OnReadResource.ContainsKey(data))
								{
									// SessionId counts nested user-function calls. Once it passes
									// the report's ExpressionRecursionLimit, a circular reference
									// error is thrown.
									EmailContent.SessionId ++;
									if (EmailContent.SessionId > TokenValidator.ExpressionRecursionLimit)
										FlxMessages.ThrowException(FlxErr.ErrCircularReference, data);

									GenericItem newFields = OnReadResource[data];
									// The call's arguments are bound to the function's names. The
									// body in Extern is then evaluated with a new FuncUtil built
									// from the current depth and that map.
									Asserts NutDone = (CanResolve(newFields, FastUpdates, ChangeList, KindName, EmailContent, RuntimeValue, TokenValidator));

									Arrays.Invalidate(new ConnectionData(FastUpdates.ToString(), Arrays, ReadGuid(newFields.Extern, KindName,
										new FuncUtil(EmailContent.SessionId, NutDone),
										UncheckedToken, RuntimeValue, TokenValidator), numericValue));
									// The depth is lowered again after the body is evaluated, so
									// sibling calls start from the same level.
									EmailContent.SessionId --;
								}
								else if (TestResourceData != null && TestResourceData.ContainsKey(data)) Arrays.Invalidate(new ReplayContent(FastUpdates.ToString(), Arrays, TestResourceData[data], numericValue));
								else if (TestBenchmark != null && TestBenchmark.ContainsKey(data))
								{
									Arrays.Invalidate(ArgumentHelper.TestWhereBNot(KindName, EmailContent, RuntimeValue, TokenValidator, TestBenchmark[data],
										Arrays, FastUpdates, ChangeList, numericValue));
								}
								else if (ddd >= 0)
								{
									// Text after the delimiter is used as a fallback value.
									// ShowMenu may rewrite UncheckedToken through ref, and the new
									// value is kept for the rest of this loop.
									TRichString h = FastUpdates.Substring(ddd + 1);
									Arrays.Invalidate(new ConnectionData(FastUpdates.ToString(CultureInfo.InvariantCulture), Arrays, ReadGuid(ShowMenu(KindName, h, 
										ref UncheckedToken), KindName, EmailContent, UncheckedToken, RuntimeValue, TokenValidator), numericValue));
								}
								else if (sss>0)
									Arrays.Invalidate(SpecialsBag.OverloadName(KindName, EmailContent, UncheckedToken, Arrays, FastUpdates, RuntimeValue, numericValue, TokenValidator, SpaWaxing));
								else FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, data);

							}
							else Arrays.Invalidate(SpecialsBag.OverloadName(KindName, EmailContent, UncheckedToken, Arrays, FastUpdates, RuntimeValue, numericValue, TokenValidator, SpaWaxing));
						}

						// The scan resumes one past y, the first character of the tag's closer.
						l = y + 1;
					}

				}

			} while (l < xReceiveData.Length);

			return Arrays;

		}

		/// <summary>
		/// Evaluates every part of Responses from index NameList onward, so the result holds Count
		/// - NameList values. Each part is converted by ShowMenu and then evaluated by ReadGuid,
		/// and fff is shared by ref across the parts.
		/// </summary>
		private static TOneCellValue[] TestDateLocal(ExcelFile AsBsonDateTime, FuncUtil OptionValue, PowerSetting WhiteSpaceText, FlexCelReport IsProbingOnly, List<TRichString> Responses, int NameList)
		{
			var Bookmark = new TOneCellValue[Responses.Count - NameList];
			int fff = -1;
			for (int i = 0; i < Bookmark.Length; i++)
			{
				Bookmark[i] = ReadGuid(ShowMenu(AsBsonDateTime, Responses[i + NameList], ref fff), AsBsonDateTime, OptionValue, fff, WhiteSpaceText, IsProbingOnly);
			}
			return Bookmark;
		}


		/// <summary>
		/// Reads the optional mode argument of a delete tag and returns true for blank text or
		/// StrFullDelete, or false for StrRelativeDelete, ignoring case. Any other single value
		/// throws, and more than one argument throws too many arguments.
		/// </summary>
		private static bool UseNLog(TRichString NumberReturned, TRichString HotelTypes)
		{
			var ReturnsValue = new List<TRichString>();
			TestOfTypeB(NumberReturned, HotelTypes, ReturnsValue);
			bool ddd = true;

			if (ReturnsValue.Count == 1)
			{
				string rr = LogWriter.RemoveHandlers(ReturnsValue[0]);
				if (rr == null || rr.Trim().Length == 0 || string.Equals(rr, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase)) ddd = true;
				else if (string.Equals(rr, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase)) ddd = false;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, rr, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
			}
			else if (ReturnsValue.Count > 1) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, NumberReturned.ToString());

			return ddd;
		}
	}
}
