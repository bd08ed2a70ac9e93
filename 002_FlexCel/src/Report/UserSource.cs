/*
 * Turns a cell value into a TOneCellValue made of literal text pieces and parsed report tags, in
 * the order they occur. DecodeRot13 scans a string or TRichString for tag openers, copies the text
 * between tags through AddText, and finds where each tag ends with EnforceMerge, which respects
 * quotes, parentheses and nested tags. AssignTypes splits a tag into an upper-cased name and its
 * parameters. Built-in names go to a switch on TValueType; other names are looked up in the
 * context, then the report's expressions, variables and user functions. Parameters are split by
 * EndMethod for a fixed count or by HasValidRule for any count, and nested values recurse back
 * into DecodeRot13 with the same Context.QuitRequested.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	static class UserSource
	{
		/// <summary>
		/// Returns the smaller of the two positions that are not negative, or -1 when both are
		/// negative: (7, 3) gives 3, (7, -1) gives 7 and (-1, -1) gives -1.
		/// </summary>
		internal static int TestUtcNow(int Pos1, int Pos2)
		{
			if (Pos1 >= 0)
			{

				if (Pos2 >= 0)
				{
					return Math.Min(Pos1, Pos2);
				}
				return Pos1;
			}

			if (Pos2 >= 0)
				return Pos2;

			return -1;
		}


		/// <summary>
		/// Appends Text from StartPos up to but not including EndPos as one literal piece of
		/// Result, then moves StartPos to EndPos so the caller's scan continues after it. A rich
		/// original is rebuilt from the rich value and StartPos instead of being kept as a plain
		/// substring.
		/// </summary>
		private static void AddText(object OriginalValue, string Text, int EndPos,  ref int StartPos, TOneCellValue Result)
		{
			object Value = Text.Substring(StartPos, EndPos - StartPos);
			if (OriginalValue is TRichString r)
                Value = new TRichString((string)Value, r, StartPos);

			Result.GetTypeValue(new TBandSet(Result, Value));
			StartPos = EndPos;
		}

        /// <summary>
        /// Advances Pos to the end of one parameter or tag, leaving it on the character that
        /// stopped the scan, or at Text.Length when nothing did. Inside quotes nothing is counted.
        /// Tag openers and closers count only outside parentheses. It stops on ParamDelim only at
        /// tag and paren level zero, and, when StopAtClose is set, on the closer that brings the
        /// tag level back to zero.
        /// </summary>
        internal static void EnforceMerge(string Text, ref int Pos, bool StopAtClose)
        {
            int TagLevel = 0;
			int ParenLevel = 0;
			bool InQuote = false;
			while (Pos < Text.Length)  
			{
				if (Text[Pos] == ReportTag.StrQuote)
				{
					if (!InQuote)
						InQuote = true;
					else
					{
						// A doubled quote is an escaped quote: both characters are stepped over
						// and the string stays open.
						if (Pos + 1 < Text.Length && Text[Pos + 1] == ReportTag.StrQuote)
							Pos++;
						else
							InQuote = false;
					}
				}
				else if (!InQuote)
				{
					if (Text[Pos] == ReportTag.StrOpenParen)
						ParenLevel++;
					else if (Text[Pos] == ReportTag.StrCloseParen)
					{
						ParenLevel--;
						// A closing parenthesis with no opening one before it is rejected at once,
						// with its character and position.
						if (ParenLevel < 0)
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Text[Pos], Pos, Text);
					}
					else if (ParenLevel == 0)
					{
						// A closer seen while no tag is open is treated as ordinary text.
						if (Text.IndexOf(ReportTag.StrOpen, Pos, StringComparison.Ordinal) == Pos)
							TagLevel++;

						else if (Text.IndexOf(ReportTag.StrClose, Pos, StringComparison.Ordinal) == Pos && TagLevel > 0)
						{
							TagLevel--;
							// Pos is left on the first character of the closer; the caller steps
							// over it.
							if (TagLevel == 0 && StopAtClose)
								break;
						}
						else if (TagLevel == 0 && Text[Pos] == ReportTag.ParamDelim)
							break;
					}
				}
				Pos++;
			}
			// These errors can only come from reaching the end of the text, since both breaks
			// above happen with no quote, parenthesis or tag open.
			if (InQuote)
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Text);

			if (ParenLevel > 0)
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, Text);

			if (TagLevel > 0)
				FlxMessages.ThrowException(FlxErr.ErrMissingEOT, Text);
		}

		/// <summary>
		/// Only the outer pair of quotes is removed; doubled quotes inside are kept as they are.
		/// </summary>
		internal static TRichString HasNewEndpoint(TRichString Text)
		{
			if (Text == null) return Text;
			// A lone pair of quotes gives the empty text.
			if (Text.Length >= 2 && Text[0] == ReportTag.StrQuote && Text[Text.Length - 1] == ReportTag.StrQuote)
				return Text.Substring(1, Text.Length - 2);
			return Text;
		}

		/// <summary>
		/// Quoted text is returned as the TRichString between the quotes, so it stays text.
		/// Anything else goes to Xls.ConvertString, which can also change XF through the ref
		/// parameter; callers pass that XF on when they evaluate the result.
		/// </summary>
		internal static object ToMont(ExcelFile Xls, TRichString Text, ref int XF)
		{
			if (Text == null) return null;
			if (Text.Length >= 2 && Text[0] == ReportTag.StrQuote && Text[Text.Length - 1] == ReportTag.StrQuote)
			{
				return Text.Substring(1, Text.Length - 2);
			}
			return Xls.ConvertString(Text, ref XF);
		} 

		/// <summary>
		/// Splits a tag such as Sum( x ) at its first opening parenthesis: the part before it is
		/// trimmed and upper-cased to SUM, and the rest, trimmed to ( x ), loses its outer
		/// parentheses, leaving " x " with its inner spaces.
		/// </summary>
		internal static void AssignTypes(TRichString Tag, out string TagName, out TRichString TagParams)
		{
			var Value = Tag.ToString();
			int i = Value.IndexOf(ReportTag.StrOpenParen);
			// Without a parenthesis the whole tag becomes the name and the parameters stay empty.
			if (i < 0) i = Value.Length;
			TagName = Value.Substring(0, i).Trim().ToUpperInvariant();

			TagParams = new TRichString();
			// A parenthesis as the very last character also leaves the parameters empty, so Sum(
			// gives just SUM.
			if (i + 1 < Value.Length)
			{
				TagParams = Tag.Substring(i).Trim();
				// When text follows the closing parenthesis, as in A(b)c, the whole original text,
				// neither trimmed nor upper-cased, becomes the name and the parameters are
				// cleared.
				if (TagParams[0] != ReportTag.StrOpenParen || TagParams[TagParams.Length - 1] != ReportTag.StrCloseParen)
				{
					TagName = Value;
					TagParams = new TRichString();
				}
				else
					TagParams = TagParams.Substring(1, TagParams.Length - 2);
			}

		} 

		/// <summary>
		/// Fills the name and parameters even when the name is not a built-in tag, because the
		/// caller then uses them for its lookups.
		/// </summary>
		private static bool TryGetTagType(TRichString Tag, out string TagName, out TRichString TagParams, ref TValueType TagType)
		{
			AssignTypes(Tag, out TagName, out TagParams);
			return ReportTag.TryGetTag(TagName, out TagType);
		}

		internal static void TestEqOperator(TRichString FullTag, TRichString Params, TRichString[] Args)
		{
			EndMethod(FullTag, Params, Args, false);
		}

		/// <summary>
		/// Cuts Params into Args.Length consecutive pieces, each ending where EnforceMerge stops at
		/// a top-level ParamDelim, and Pos++ steps over that delimiter. For the text a, delimiter,
		/// b and two slots, the first piece ends at 1 and Pos becomes 2; the second ends at 3 and
		/// Pos becomes 4, so nothing is left over. With one slot, Pos stops at 2, which is below 3,
		/// so the text has too many arguments.
		/// </summary>
		internal static void EndMethod(TRichString FullTag, TRichString Params, TRichString[] Args, bool AllowMissing)
		{
            int Pos = 0;
			for (int i = 0; i < Args.Length; i++)
			{
				int j = Pos;
				EnforceMerge(Params.ToString(), ref Pos, false);
				// Pos passes Params.Length only when the previous piece already reached the end,
				// so the text ran out before this slot; with AllowMissing the remaining slots stay
				// null.
				if (Pos > Params.Length)
				{
					if (AllowMissing) return; //most c# functions don't need to have all parameters specified while xlr need to have them all.
					FlxMessages.ThrowException(FlxErr.ErrMissingArgs, FullTag);
				}
				Args[i] = Params.Substring(j, Pos - j);
				Pos++;
			}
			// Empty Params fills the first slot with empty text, so a single required argument is
			// never reported missing.
			if (Pos < Params.Length)
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, FullTag);

		}


		/// <summary>
		/// Splits Params into as many top-level pieces as it holds, in order. The do-while runs at
		/// least once, so empty Params gives one empty piece, and a trailing delimiter gives a
		/// final empty piece: a followed by a delimiter gives a and empty text.
		/// </summary>
		internal static void HasValidRule(TRichString FullTag, TRichString Params, List<TRichString> Args)
		{
            int Pos = 0;
			do
			{
				int p = Pos;
				EnforceMerge(Params.ToString(), ref Pos, false);
				if (Pos <= Params.Length)
					Args.Add(Params.Substring(p, Pos - p));

				Pos++;

			} while(Pos <= Params.Length);

		} 


		/// <summary>
		/// Compares the range type name to four names, ignoring case; any other name throws with
		/// both the name and the full tag.
		/// </summary>
		internal static DisposeHandler GetTPForType(string RangeType, string FullTag)
		{
			if (string.Equals(RangeType, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase))
				return DisposeHandler.IDENTIFIER;

			if (string.Equals(RangeType, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase))
				return DisposeHandler.IconMargin;

			if (string.Equals(RangeType, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase))
				return DisposeHandler.AvailablePorts;

			if (string.Equals(RangeType, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase))
				return DisposeHandler.UnitTest;

			FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, RangeType, FullTag);
			return DisposeHandler.SyncUp;
		}

        /// <summary>
        /// Binds the arguments written after a report expression's name to the parameter names in
        /// its IsDismissed array, and returns null when it declares none. When it declares
        /// parameters, the counts must match exactly. Each argument goes through ToMont and is
        /// evaluated, and the result is stored under the trimmed parameter name.
        /// </summary>
        private static TypeContainer GetExpressionParams(ReferencedList Expression, TRichString FullTag, TRichString Params, ExcelFile Xls, RouteAttribute Context, SsaVariable Band, FlexCelReport Report)
        {
            List<TRichString> Args = new List<TRichString>();
            // Tail is shared by ref across all arguments, so a format set while converting one
            // argument carries into the next.
            int Tail = -1;

            HasValidRule(FullTag, Params, Args);

            TypeContainer Variables = null;
            if (Expression.IsDismissed != null && Expression.IsDismissed.Length > 0)
            {
                Variables = new TypeContainer();
                if (Args.Count < Expression.IsDismissed.Length)
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, FullTag);

                if (Args.Count > Expression.IsDismissed.Length)
                    FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, FullTag);


                for (int i = 0; i < Expression.IsDismissed.Length; i++)
                {
                    Variables.Add(Expression.IsDismissed[i].Trim(), Decompile(ToMont(Xls, Args[i], ref Tail), Xls, Context, Tail, Band, Report));
                }
            }
            else
            {
                // Without declared parameters, HasValidRule gives one piece, so any text that is
                // not blank counts as too many arguments.
                if (Params.Trim().Length > 0)
                    FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, FullTag);
            }
            return Variables;
        }


        /// <summary>
        /// Evaluates a value with Flag false; nested values and parameters recurse through here.
        /// </summary>
        internal static TOneCellValue Decompile(
		object	 Value, 
		ExcelFile Xls, 
		RouteAttribute Context, 
		int XF,
        SsaVariable Band,
        FlexCelReport Report)
        {
			return DecodeRot13(Value, Xls, Context, XF, Band, Report, false);
        }

        /// <summary>
        /// Each pass of the loop either copies the literal text up to the next tag opener or parses
        /// one whole tag and appends what it resolves to, then moves Pos past it, until the end of
        /// the text. Flag is only handed on to RareFields.GetMsgTypeId.
        /// </summary>
        internal static TOneCellValue DecodeRot13(
		object	 CellValue, 
		ExcelFile Xls, 
		RouteAttribute Context, 
		int XF,
        SsaVariable Band,
        FlexCelReport Report, 
		bool Flag)
		{
            LeafEnum Formats = null;
			// With no Report all four collections stay null, so their lookups are skipped and the
			// Format tags add nothing.
			if (Report != null)
				Formats = Report.SocketTimeout;

            States ReportVariables = null;
			if (Report != null)
				ReportVariables = Report.Wildcard;

            StatusForDto Expressions = null;
			if (Report != null)
				Expressions = Report.Pushr4;

            MyBehavior UserFunctions = null;
			if (Report != null)
				UserFunctions = Report.Faults;

            // Result starts with XF, and the four fields that only FormatRow and FormatCol fill
            // are cleared.
            TOneCellValue Result = new TOneCellValue(Xls);
			Result.Statistics = XF;
			Result.JsonSettings = null;
			Result.LineTrackers = null;
			Result.DrawingSurface = null;
			Result.ReqStream = null;

			//its faster to use a string than a TRichString, that doesn't create garbage when ToString is called, so we use a internal string object.
			if (!(CellValue is string || CellValue is TRichString))
			{
				// A value that is neither string nor TRichString becomes a single piece, with no
				// scan for tags.
				Result.GetTypeValue(new TBandSet(Result, CellValue)); 
				return Result;
			}


			string Value = CellValue.ToString();
			// A plain string is wrapped so that tags are always cut from a TRichString and carry
			// its formatting runs.
			TRichString RichValue = CellValue as TRichString;
			if (RichValue == null)
				RichValue = new TRichString(Value);

			int Pos = 0;
			do
			{
				int OpenPos = Value.IndexOf(ReportTag.StrOpen, Pos, StringComparison.Ordinal);
				// With -1 as the second value this gives OpenPos, or -1 when no opener is left.
				int TagStart = TestUtcNow(OpenPos, -1);
				// Text before the next opener, or all the rest when there is no opener, is copied
				// as one literal piece.
				if (TagStart != Pos) 
				{
					if (TagStart < 0)
						TagStart = Value.Length;

					AddText(CellValue, Value, TagStart, ref Pos, Result);
				}
				else 
				{
					int EndOfExpr = TagStart;
					int TagOffset = 0;
					int CloseLen = 0;
					if (TagStart == OpenPos)
					{
						// EndOfExpr moves to this tag's closer, skipping nested tags and quoted or
						// parenthesised text; a tag with no closer throws.
						EnforceMerge(Value, ref EndOfExpr, true);
						CloseLen = 1;
						TagOffset = ReportTag.StrOpen.Length;
						// A # right after the opener is skipped too, so it is not part of the tag
						// text.
						if (TagStart + ReportTag.StrOpen.Length < Value.Length && Value[TagStart + ReportTag.StrOpen.Length] == '#')
							TagOffset += 1;
					}
					else
					{
						EndOfExpr = Value.Length - 1;
						TagOffset = 2;
					}

					if (EndOfExpr < 0)
					{
						AddText(CellValue, Value, Value.Length, ref Pos, Result);
					}
					else
					{
						// For an opener of length L at 0 and a closer at 10, the tag text starts
						// at L and has length 10 - L, and Pos becomes 11 at the end of this pass.
						TRichString FullTag = RichValue.Substring(Pos + TagOffset, EndOfExpr - (Pos + TagOffset) - CloseLen + 1);

						TRichString TagParams = null;
						string TagName = String.Empty;
						TValueType TagType = TValueType.Comment;
						if (!TryGetTagType(FullTag, out TagName, out TagParams, ref TagType))
						{
							int FontIndex = -1;
							// The font of the first rich run is kept only when that run starts at
							// the tag's first character; otherwise it is -1.
							if (FullTag.RTFRunCount > 0 && FullTag.RTFRun(0).FirstChar == 0)
								FontIndex = FullTag.RTFRun(0).FontIndex;
							int DotPos2 = FullTag.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
							// A name without DbSeparator, or one with parameters, is tried in this
							// order: context values, report expressions, report variables, user
							// functions. A dotted name without parameters goes straight to
							// RareFields.GetMsgTypeId.
							if (DotPos2 < 0 || TagParams.Length > 0)
							{
								string Value2 = TagName;
								int q = Value2.IndexOf(ReportTag.ParamDelim);
								// The key is the name up to ParamDelim, when the name has one.
								string Key = q < 0 ? Value2 : Value2.Substring(0, q);
								if (Context.VersionKey != null && Context.VersionKey.ContainsKey(Key)) 
									Result.GetTypeValue(new Interface(FullTag.ToString(), Result, Context.VersionKey[Key], FontIndex));

                                else if (Expressions != null && Expressions.ContainsKey(Key))
                                {
                                    // QuitRequested holds the expressions being expanded on the
                                    // current path, so meeting a key again means the expression
                                    // refers back to itself, directly or through others.
                                    if (Context.QuitRequested.ContainsKey(Key))
                                        FlxMessages.ThrowException(FlxErr.ErrCircularReference, Key);

									Context.QuitRequested.Add(Key, Key);
									ReferencedList Vars = Expressions[Key];
                                    TypeContainer Variables = GetExpressionParams(Vars, FullTag, TagParams, Xls, Context, Band, Report);
                                    // The body is evaluated in a new context that shares
                                    // QuitRequested and holds the bound parameters. The key is
                                    // removed afterwards, so the same expression can be used again
                                    // elsewhere in the cell.
                                    Result.GetTypeValue(new Interface(FullTag.ToString(), Result, 
									Decompile(Vars.DefaultSigSize, Xls, new RouteAttribute(Context.QuitRequested, Variables), XF, Band, Report), FontIndex));
									Context.QuitRequested.Remove(Key);
                                }
                                else if (ReportVariables != null && ReportVariables.ContainsKey(Key))
                                    Result.GetTypeValue(new AbsFixture(FullTag.ToString(), Result, ReportVariables[Key], FontIndex));

                                else if (UserFunctions != null && UserFunctions.ContainsKey(Key))
                                    Result.GetTypeValue(ViewModel3.OnLoad(Xls, Context, Band, Report, UserFunctions[Key], Result, FullTag, TagParams, FontIndex));

                                else if (q >= 0) 
                                {
                                    // When a name with ParamDelim matches nothing, the text after
                                    // the delimiter is converted with ToMont and evaluated, and
                                    // its result is wrapped under the full tag.
                                    TRichString AParameter = FullTag.Substring(q + 1);
									Result.GetTypeValue(new Interface(FullTag.ToString(CultureInfo.InvariantCulture), Result, 
										Decompile(ToMont(Xls, AParameter, ref XF), Xls, Context, XF, Band, Report), FontIndex));
                                }

                                else if (DotPos2 > 0)
                                    Result.GetTypeValue(RareFields.GetMsgTypeId(Xls, Context, XF, Result, FullTag, Band, FontIndex, Report, Flag));
								
								else
									FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, Key);
							}
							else
							{
								Result.GetTypeValue(RareFields.GetMsgTypeId(Xls, Context, XF, Result, FullTag, Band, FontIndex, Report, Flag));
							}
						} 
						else
						{
							switch(TagType)
							{
								// Comment tags add nothing to Result.
								case TValueType.Comment :
									break;

								case TValueType.IF : 
									Result.GetTypeValue(TReportFormulaParser.ReadFatMethod(Xls, Context, XF, Band, Report, Result, FullTag, TagParams));
									break;

								case TValueType.IFS : 
									Result.GetTypeValue(FieldBinder.WriteCompleted(Xls, Context, XF, Band, Report, Result, FullTag, TagParams));
									break;

								case TValueType.SWITCH : 
									Result.GetTypeValue(ScopeFixture.TestBlobSAS(Xls, Context, XF, Band, Report, Result, FullTag, TagParams));
									break;


								case TValueType.Evaluate : 
									Result.GetTypeValue(new PartitionKind(FullTag.ToString(), Result, 
										new CMODType(TagParams.ToString(), Xls, Band, Report, Context))); 
									break;

								case TValueType.Equal : 
									Result.GetTypeValue(Interface.ElementMatch(Xls, Context, XF, Band, Report, FullTag.ToString(), Result, TagParams, -1));
									break;

								case TValueType.Preprocess : 
									// Preprocess adds no piece and only sets a flag on Result.
									Result.BlockedJobs = true; 
									break;

								case TValueType.Defined : 
									Result.GetTypeValue(new ResourceAsset(Result, FullTag, TagParams, Context, Report, Band));
									break;

								case TValueType.DefinedFormat : 
									// Parameters of this and the other Format tags are evaluated
									// with -1 as the format.
									if (Formats != null)
									{
										int DstRow = -1;
										var Value2 = Decompile(TagParams.ToString(), Xls, Context, DstRow, Band, Report);
										Result.GetTypeValue(Associations.CheckMethod(FullTag.ToString(), Result, Value2, Formats));
									}
									break;

								case TValueType.FormatCell : 
									if (Formats != null)
									{
										int DstRow = -1;
										var Value2 = Decompile(TagParams.ToString(), Xls, Context, DstRow, Band, Report);
										Result.GetTypeValue(PowFunction.OnBeginOpen(FullTag.ToString(), Result, new PolyFillType(Formats, null, Value2)));
									}
									break;

								case TValueType.Html : 
									// Takes exactly one argument, which must match the true or
									// false token ignoring case; any other text throws, naming
									// both accepted words.
									TRichString[] Args = new TRichString[1];

									TestEqOperator(FullTag, TagParams, Args);
									bool HtmlOn = false;
									if (string.Equals(Args[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
										HtmlOn = true;
									else if (!string.Equals(Args[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
										FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, Args[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));

									Result.GetTypeValue(new FlexCel.Core.MemberAccess(FullTag.ToString(), Result, HtmlOn));
									break;

								case TValueType.FormatRange : 
									if (Formats != null)
									{
										TRichString[] Args2 = new TRichString[2];
										TestEqOperator(FullTag, TagParams, Args2);
										int DstRow = -1;
										TOneCellValue DstRows = Decompile(Args2[0].ToString(), Xls, Context, DstRow, Band, Report);
										TOneCellValue DstCols = Decompile(Args2[1].ToString(), Xls, Context, DstRow, Band, Report);
										Result.GetTypeValue(new SnippetElement(FullTag.ToString(), Result, new PolyFillType(Formats, DstRows, DstCols)));
									}
									break;

								case TValueType.FormatRow : 
									if (Formats != null)
									{
										int DstRow = -1;
										var Value2 = Decompile(TagParams.ToString(), Xls, Context, DstRow, Band, Report);
										// The evaluated value and the formats go into Result's own
										// fields, and a placeholder holding the tag type is
										// appended.
										Result.DrawingSurface = Value2;
										Result.JsonSettings = Formats;
										Result.GetTypeValue(new FlexCel.Core.SpecialModel(FullTag.ToString(), TagType, -1));
									}
									break;

								case TValueType.FormatCol : 
									if (Formats != null)
									{
										int DstRow = -1;
										var Value2 = Decompile(TagParams.ToString(), Xls, Context, DstRow, Band, Report);
										Result.ReqStream = Value2;
										Result.LineTrackers = Formats;
										Result.GetTypeValue(new FlexCel.Core.SpecialModel(FullTag.ToString(), TagType, -1));
									}
									break;

								case TValueType.RowHeight : 
									TRichString[] Args1 = new TRichString[5];

									// AllowMissing lets the tag leave out trailing arguments, and
									// their slots stay null.
									EndMethod(FullTag, TagParams, Args1, true);
									Result.GetTypeValue(new InMemoryBus(FullTag.ToString(), Result, Args1));
									break;

								case TValueType.ColumnWidth :
									TRichString[] Args2c = new TRichString[4];

									EndMethod(FullTag, TagParams, Args2c, true);
									Result.GetTypeValue(new MongoQuery(FullTag.ToString(), Result, Args2c));
									break;

								case TValueType.AutofitSettings : 
									TRichString[] Args3 = new TRichString[5];

									EndMethod(FullTag, TagParams, Args3, true);
									Result.GetTypeValue(new OrderValidator(FullTag.ToString(), Result, 
										Args3[0].ToString().Trim(), JpegFormat.ReplyNotFound(Args3[1]).Trim(), JpegFormat.ReplyNotFound(Args3[2]).Trim(), JpegFormat.ReplyNotFound(Args3[3]).Trim(), JpegFormat.ReplyNotFound(Args3[4]).Trim()));
									break;

								case TValueType.DeleteRange : 
									int DstRow1 = -1;
									TRichString[] Args5 = new TRichString[2];

									TestEqOperator(FullTag, TagParams, Args5);
									// The first argument is evaluated as a value; the second names
									// the range type.
									Result.GetTypeValue(new TwoSettings(FullTag.ToString(), Result, 
										new InputHandler(Decompile(Args5[0].ToString(), Xls, Context, DstRow1, Band, Report), GetTPForType(Args5[1].ToString(), FullTag.ToString()))));
									break;

								case TValueType.DeleteRow : 
									// With no argument, or the full-delete word, the deletion
									// spans column 1 to Max_Columns + 1; the relative word limits
									// it to the band's left and right columns.
									bool FullDeleteRow = IsFullDelete(FullTag, TagParams);
									if (FullDeleteRow)
										Result.GetTypeValue(new BackingField(FullTag.ToString(), Result, new AdoConstants(0, 1, FlxConsts.Max_Columns + 1)));
									else
										Result.GetTypeValue(new BackingField(FullTag.ToString(), Result, new AdoConstants(0, Band.Streamable.Left, Band.Streamable.Right)));
									break;

								case TValueType.DeleteCol : 
									bool FullDeleteCol = IsFullDelete(FullTag, TagParams);
									// The same choice for columns spans rows 1 to Max_Rows + 1, or
									// the band's top and bottom rows.
									if (FullDeleteCol)
										Result.GetTypeValue(new AnyNode(FullTag.ToString(), Result, new GuidMapping(0, 1, FlxConsts.Max_Rows + 1)));
									else
										Result.GetTypeValue(new AnyNode(FullTag.ToString(), Result, new GuidMapping(0, Band.Streamable.Top, Band.Streamable.Bottom)));
									break;
	
								case TValueType.MergeRange :
									TRichString[] Args7 = new TRichString[1];
									TestEqOperator(FullTag, TagParams, Args7);
									Result.GetTypeValue(new SortTypeFlag(Xls, Context, Band, Report, 
										FullTag.ToString(), Result, Args7[0].ToString()));
									break;

								case TValueType.Formula :
									Result.GetTypeValue(new AutoHideBox(FullTag.ToString(), Result));
									break;

								case TValueType.Ref :
									// Ref accepts any number of arguments.
									List<TRichString> Args8 = new List<TRichString>();
									HasValidRule(FullTag, TagParams, Args8);
									Result.GetTypeValue(new MvxThreadSleep(Xls, Result, FullTag.ToString(), Args8));
									break;

								case TValueType.ImgSize :
									Result.GetTypeValue(StringMatcher.Commands3(Xls, Context, Band, Report, Result, FullTag, TagParams));
									break;

								case TValueType.ImgPos :
									Result.GetTypeValue(SearchCommands.AsNumberValue(Xls, Context, Band, Report, Result, FullTag, TagParams));
									break;

								case TValueType.ImgFit :
									Result.GetTypeValue(TableOperation.ComputeHmac256(Xls, Context, Band, Report, Result, FullTag, TagParams));
									break;

								case TValueType.ImgDelete :
									Result.GetTypeValue(new UInt32Enum(JpegFormat.ReplyNotFound(FullTag), Result));
									break;

								case TValueType.Lookup :
									Result.GetTypeValue(NullIdentifier.GetAtIndex(Xls, Context, Band, Report, Result, FullTag, TagParams));
									break;

								case TValueType.Array :
									Result.GetTypeValue(ActionOption.BindToName(Xls, Context, Band, Report, Result, FullTag, TagParams));
									break;

								case TValueType.Include :
									// Without a Report, the Include tag is kept as a placeholder
									// instead of being processed.
									if (Report != null)
										Result.GetTypeValue(Slink32.GuidToString(Xls, Context, Band, Report, Result, FullTag, TagParams));
									else
										Result.GetTypeValue(new FlexCel.Core.SpecialModel(FullTag.ToString(), TagType, -1));
									break;

								case TValueType.Regex :
									Result.GetTypeValue(PairingHeap.QueueResize(Xls, Context, XF, Band, Report, Result, FullTag, TagParams));
									break;

								case TValueType.HPageBreak :
									Result.GetTypeValue(new SimpleServer(FullTag.ToString(), Result));
									break;

								case TValueType.VPageBreak :
									Result.GetTypeValue(new EmitContext(FullTag.ToString(), Result));
									break;

								case TValueType.AutoPageBreaks :
									Result.GetTypeValue(ComplexItem.CreateRequests(FullTag, Result, TagParams));
									break;

								case TValueType.Aggregate :
									Result.GetTypeValue(LeaseAction.OnEnterScript(Xls, Context, XF, Result, FullTag, TagParams, Band, Report));
									break;

								case TValueType.List :
									Result.GetTypeValue(Caching.GetCredentials(Xls, Context, XF, Result, FullTag, TagParams, Band, Report));
									break;

								case TValueType.DbValue :
									Result.GetTypeValue(FoeList.BusyTimeout(Xls, Context, XF, Result, FullTag, TagParams, Band, Report));
									break;
							
								default:
									// Any other built-in tag type is appended as a placeholder
									// holding the tag text and its type.
									Result.GetTypeValue(new FlexCel.Core.SpecialModel(FullTag.ToString(), TagType, -1));
									break;
							}
						}
						// Resumes right after the character at EndOfExpr, where the closer starts.
						Pos = EndOfExpr + 1;
					}
				}
			} while(Pos < Value.Length);
			return Result;
		}

		/// <summary>
		/// Reads the optional single argument of a row or column delete. HasValidRule always gives
		/// at least one piece, so a tag with no argument arrives as one empty piece and means a
		/// full delete. The relative word, ignoring case, means a delete within the band; any other
		/// word, or more than one argument, throws.
		/// </summary>
		private static bool IsFullDelete(TRichString FullTag, TRichString Params)
		{
			List<TRichString> Args = new List<TRichString>();
			HasValidRule(FullTag, Params, Args);
			bool FullDelete = true;
			if (Args.Count == 1)
			{
				string Value = JpegFormat.ReplyNotFound(Args[0]);
				if (Value == null || Value.Trim().Length == 0 || string.Equals(Value, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
					FullDelete = true;
				else if (string.Equals(Value, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
					FullDelete = false;
				else
					FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, Value, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);	
			}
			else if (Args.Count > 1)
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, FullTag.ToString());
		
			return FullDelete;
		}
	}
}
