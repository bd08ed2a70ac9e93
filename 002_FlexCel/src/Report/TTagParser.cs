/*
 * Parses the text of a report cell into a TOneCellValue, a list of units that mixes literal text
 * with tag handlers. MaybeConvert walks the string and copies plain runs through AddMessage. For
 * each tag it finds the extent with Test1x3 and splits it into an action and a parenthesized
 * argument list with AtomDollar1. It then either dispatches known tags by TValueType or resolves
 * the name against expression parameters, user expressions, the report's other dictionaries, a
 * format suffix or a database field. Arguments are split on top-level delimiters by GetActiveFrame
 * (fixed slot count) or RuleTypeFor (variable count), and many are parsed again recursively
 * through SetFieldValue, with nested user expressions tracking depth on TLevelExpressions.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// Holds no state; every method works only on its arguments and the workbook and report objects
	/// passed in.
	/// </summary>
	internal static class TTagParser
	{
		#region Tests
		/// <summary>
		/// Treats negative indexes as "not found" and returns the nearer real one: (5, 3) gives 3,
		/// (5, -1) gives 5, (-1, -1) gives -1.
		/// </summary>
		internal static int ParseMember(int i1, int i2)
		{

			if (i1 >= 0)
			{
				if (i2 >= 0) return Math.Min(i1,i2);
				else return i1;
			}

			if (i2 >= 0) return i2;
			else return -1;
		}

		/// <summary>
		/// Appends the literal run s[sPos..pPos) to cVal as an EqualityUnit and moves sPos to pPos
		/// so the caller's scan resumes there. When the source value is rich text, the run is
		/// rebuilt as a TRichString with the formatting of rs from offset sPos, so font runs
		/// survive the split; plain strings are added as a string.
		/// </summary>
		private static void AddMessage(object val, string s, int pPos, ref int sPos, TOneCellValue cVal)
		{
			object o = s.Substring(sPos, checked(pPos - sPos));

			TRichString rs = val as TRichString;

			if (rs != null) o = new TRichString((string)o, rs, sPos);

			cVal.Add(new EqualityUnit(cVal, o));
			sPos = pPos;
		}


		/// <summary>
		/// Advances pos over one argument or one whole tag. Quotes switch on a string state in
		/// which nothing is interpreted. Parenthesis depth is tracked, and tag openers and closers
		/// are counted only at depth zero, so a closer inside parentheses or quotes does not end a
		/// tag. With arrows false the scan stops at the first top-level ParamDelim, or at b.Length
		/// if there is none.
		/// </summary>
		internal static void Test1x3(string b, ref int pos, bool arrows)
		{
			int level = 0;
			int parenLevel = 0;
			bool inString = false;

			while (pos < b.Length)
			{
				if (b[pos] == ReportTag.StrQuote)
				{
					// For a doubled quote inside a string, this pos++ plus the one at the bottom
					// skips both characters and leaves inString set, so it reads as an escaped
					// quote.
					if (!inString) inString = true;
					else
						if (pos + 1 < b.Length && b[pos + 1] == ReportTag.StrQuote) pos++;
					else
						inString = false;
				}
				else
					if (!inString)
				{
					if (b[pos] == ReportTag.StrOpenParen) parenLevel++;
					else if (b[pos] == ReportTag.StrCloseParen)
					{
						parenLevel--;
						// A close paren with no matching open throws at once, with its position,
						// instead of at the end.
						if (parenLevel < 0)  
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, b[pos], pos, b);
					}
					else if (parenLevel == 0)
					{
						// Tokens are matched with IndexOf anchored at pos, so a multi-character
						// opener or closer is recognized at its first character, and its remaining
						// characters are then stepped over one by one like other text.
						if (b.IndexOf(ReportTag.StrOpen, pos, StringComparison.Ordinal)==pos) level++;
						else if (b.IndexOf(ReportTag.StrClose, pos, StringComparison.Ordinal)==pos && level > 0) 
						{
							level--;
							// With arrows true and pos starting on an opener, breaking here leaves
							// pos on the first character of the matching closer; MaybeConvert uses
							// that position to cut out the tag name.
							if (level == 0 && arrows)
								break;
							if (level < 0)  
								FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, pos, b);
						}
						else if (level == 0 && b[pos] == ReportTag.ParamDelim) break;
					}
				}
				pos++;
			}

			// Reaching the end is only accepted with strings, parentheses and tags all closed; a
			// tag without a closer ends here with ErrMissingEOT.
			if (inString) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, b);
			if (parenLevel > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, b);
			if (level > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, b);
		}

		//Strips quotes if necessary.
		internal static TRichString CreateMethod(TRichString id)
		{
			if (id == null) return id;
			// Needs at least two characters so a single quote character is not taken as both ends;
			// "\"abc\"" becomes "abc", and doubled quotes inside are left as they are.
			if (id.Length >= 2 && id[0] == ReportTag.StrQuote && id[checked(id.Length-1)] == ReportTag.StrQuote)
				return id.Substring(1, checked(id.Length-2));
			return id;
		}

		internal static object AsSingleLine(ExcelFile xls, TRichString s, ref int lastCellRef)
		{
			// Null stays null. A quoted argument is returned as literal text and leaves
			// lastCellRef untouched. Anything else goes to the workbook's ConvertString, which may
			// update lastCellRef, and callers pass that value on to SetFieldValue.
			if (s == null) return null;
			if (s.Length >= 2 && s[0] == ReportTag.StrQuote && s[checked(s.Length-1)] == ReportTag.StrQuote)
				return s.Substring(1, checked(s.Length-2));

			return xls.ConvertString(s, ref lastCellRef);
		}
		#endregion

		internal static void AtomDollar1(TRichString s, out string Action, out TRichString Params)
		{
			// Splits tag text into an upper-cased action and the text inside the outer
			// parentheses: "sum(a;b)" gives Action "SUM" and Params "a;b". Text without "(", or
			// ending right after it as in "abc(", gives empty Params. If the part from the first
			// "(" does not also end with ")", as in "a(b)c", the whole raw string becomes the
			// Action, neither trimmed nor upper-cased, and Params is empty.
			string str = s.ToString();

			int inPar = str.IndexOf(ReportTag.StrOpenParen);
			if (inPar < 0) inPar = str.Length;

			Action = str.Substring(0, inPar).Trim().ToUpperInvariant();
			Params = new TRichString();

			if (checked(inPar + 1) < str.Length)
			{
				Params = s.Substring(inPar).Trim();
				// Params starts at the "(" found above, so in practice only the trailing ")" can
				// fail this test.
				if (Params[0] != ReportTag.StrOpenParen || Params[checked(Params.Length-1)] != ReportTag.StrCloseParen)
				{
					Action = str; 
					Params = new TRichString();
					return;
				}

				Params = Params.Substring(1, checked(Params.Length-2));
			}
		}

		private static bool RangeChanged(TRichString s, out string Action, out TRichString Params, out TValueType type)
		{
			// True when the action names a known tag, with its kind in type; Action and Params are
			// filled either way, and the caller also uses them for names that are not tags.
			AtomDollar1(s, out Action, out Params);
			return ReportTag.TryGetTag(Action, out type);
		}

		internal static void ThenIdIs(TRichString name, TRichString Params, TRichString[] paramStrings)
		{
			// Requires exactly paramStrings.Length arguments, throwing on too few or too many.
			GetActiveFrame(name, Params, paramStrings, false);
		}

		internal static void GetActiveFrame(TRichString name, TRichString Params, TRichString[] paramStrings, bool carryOver)
		{
			// Fills the slots from left to right, each ending at the next top-level ParamDelim,
			// with pos left one past that delimiter. A slot whose start lies past the end means
			// the arguments ran out: with carryOver that slot and the rest stay null, otherwise
			// ErrMissingArgs is thrown. Example: "a;b" into two slots gives "a" and "b"; into
			// three, the third finds pos 4 > 3. The first scan can never pass the end, so slot 0
			// is always filled, and empty Params gives one empty argument.
			int pos = 0;

			for (int i = 0; i < paramStrings.Length; i++)
			{
				int oldPos = pos;
				Test1x3(Params.ToString(), ref pos, false);
                if (pos > Params.Length)
				{
					if (carryOver) return;
					FlxMessages.ThrowException(FlxErr.ErrMissingArgs, name.ToString());
				}
				paramStrings[i] = Params.Substring(oldPos, checked(pos-oldPos));
				pos++;
			}

			// Text left after the last slot means extra arguments: "a;b;c" into two slots ends
			// with pos 4 < 5 and throws.
			if (pos < Params.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, name.ToString());
		}

		internal static void RuleTypeFor(TRichString name, TRichString Params, List<TRichString> alParams)
		{
			// Splits Params into a list of any length. There is always at least one entry: ""
			// gives one empty argument, "a;b" gives "a" and "b", and "a;" gives "a" plus an empty
			// one. The loop runs while pos, one past the last delimiter, has not gone beyond the
			// end.
			int pos = 0;

			do
			{
				int oldPos = pos;
				Test1x3(Params.ToString(), ref pos, false);
                if (pos <= Params.Length) alParams.Add(Params.Substring(oldPos, checked(pos-oldPos))); 
				pos++;
			} while(pos <= Params.Length);
		}

		internal static TBandType GatherComments(string valueString, string command)
		{
			// Keywords are compared ignoring case; any other word throws ErrUnknownRangeType,
			// naming the command.
			if (string.Equals(valueString, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return TBandType.FullColumns;
			if (string.Equals(valueString, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return TBandType.FullRows;
			if (string.Equals(valueString, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return TBandType.ColumnRange;
			if (string.Equals(valueString,ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return TBandType.RowRange;
			if (string.Equals(valueString, ReportTag.StrDontInsertRanges, StringComparison.OrdinalIgnoreCase)) return TBandType.RowsNoInsert;
			FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, valueString, command);
			// Reached only if ThrowException returns.
			return TBandType.UNSUPPORTED;
		}

		private static TExpressionDictionary CompleteRaw(TDataPath raw, TRichString name, TRichString Params, ExcelFile workbook, TLevelExpressions foreachSteps, TBand storeOut, FlexCelReport flxCelReport)
		{
			// Binds the call arguments of a user expression to its parameter names. The count must
			// match Names exactly, and each argument is stored under its trimmed name after
			// AsSingleLine and SetFieldValue, with lastRef carried from one argument to the next.
			// Because RuleTypeFor always yields one entry, a one-parameter expression called with
			// empty parentheses gets an empty argument rather than ErrMissingArgs.
			List<TRichString> alParams = new List<TRichString>();
			int lastRef = -1;
			RuleTypeFor(name, Params, alParams);

			TExpressionDictionary timer = null;
			if (raw.Names != null && raw.Names.Length > 0)
			{
				timer = new TExpressionDictionary();
				if (alParams.Count < raw.Names.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, name.ToString());
				if (alParams.Count > raw.Names.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, name.ToString());
				for (int i = 0; i < raw.Names.Length; i++) 

					timer.Add(raw.Names[i].Trim(), SetFieldValue(AsSingleLine(workbook, alParams[i], ref lastRef), workbook, foreachSteps, lastRef, storeOut, flxCelReport));
			}
			else if (Params.Trim().Length > 0) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, name);

			return timer;
		}

		#region Tests

		[System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "This will propagate to all classes in FlexCelReport, which isn't AOT compatible anyway.")]
		[System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("AOT", "IL3050:Calling members annotated with 'RequiresDynamicCodeAttribute' may break functionality when AOT compiling.", Justification = "This will propagate to all classes in FlexCelReport, which isn't AOT compatible anyway.")]
		internal static TOneCellValue SetFieldValue(object val, ExcelFile xls, TLevelExpressions foreachSteps, int lastCellRef, TBand storeOut, FlexCelReport flxCelReport)
		{
			// Parses with dBorder false and zero for the two range values that format and delete
			// handlers receive.
			return MaybeConvert(val, xls, foreachSteps, lastCellRef, storeOut, flxCelReport, false, 0, 0);
		}

        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("Part of FlexCelReport")]
        [System.Diagnostics.CodeAnalysis.RequiresDynamicCode("Part of FlexCelReport")]
        internal static TOneCellValue MaybeConvert(object val, ExcelFile xls, TLevelExpressions foreachSteps, int lastCellRef, TBand storeOut, FlexCelReport flxCelReport, bool dBorder, int textReferenceResult, int lossTriangleWidth)
        {

            // The report's dictionaries are read once; with no report they stay null and the name
            // lookups below skip them.
            SomeResult portable = null;
            if (flxCelReport != null)
            {
                portable = flxCelReport.Portable;
            }

            TDataPathDictionary commitTimeout = null;
            if (flxCelReport != null)
            {
                commitTimeout = flxCelReport.CommitTimeout;
            }

            TUserFunctionDictionary nodeStartIndex = null;
            if (flxCelReport != null)
            {
                nodeStartIndex = flxCelReport.NodeStartIndex;
            }
            TOneCellValue cVal = new TOneCellValue(xls);
			// XF takes the caller's lastCellRef, and the row and column format fields start empty;
			// FormatRow and FormatCol tags replace them later.
			cVal.XF=lastCellRef;

			cVal.RowFormats = new TFormatDictionaries(null, null);
			cVal.ColFormats = new TFormatDictionaries(null, null);
			cVal.RowFormatSource = null;
			cVal.ColFormatSource = null;
			cVal.RowFormatParams = null;
			cVal.ColFormatParams = null;

			// A value that is not text is stored whole as one literal unit and no tag parsing
			// happens.
			if (!(val is string) && !(val is TRichString))
			{
				cVal.Add(new EqualityUnit(cVal, val));
				return cVal;
			}

			string str = val.ToString();
			// sVal keeps the rich text so that tag names keep their font runs; a plain string gets
			// a TRichString without runs.
			TRichString sVal = val as TRichString;
			if (sVal == null) sVal = new TRichString(str);

			// Each pass either copies the literal text up to the next opener or consumes one whole
			// tag, and pos only moves forward, so the loop ends at str.Length. An empty string
			// runs one pass and yields a single empty literal unit.
			int pos=0;
			do
			{
				int posOpen = str.IndexOf(ReportTag.StrOpen, pos, StringComparison.Ordinal);
				int posYear = -1;


				// posYear is fixed at -1, so pPos is the next opener, or -1 when none is left.
				int pPos = ParseMember(posOpen, posYear);

				// Text before the next tag, or the rest of the string when no tag remains, becomes
				// one literal unit.
				if (pPos != pos)
				{
                    if (pPos < 0)
                    {
                        pPos = str.Length;
                    }
                    AddMessage(val, str, pPos, ref pos, cVal);
				}
				else
				{
					int endIndex = pPos;
					int length = 0;
					int open = 0;
					if (pPos == posOpen) 
					{

						// Moves endIndex to the first character of the matching closer, skipping
						// nested tags, parenthesized text and quoted text.
						Test1x3(str, ref endIndex, true);
						open = 1; 
						
						length = ReportTag.StrOpen.Length;
						// A '#' right after the opener is counted as part of the opener and kept
						// out of the tag name.
						if (pPos + ReportTag.StrOpen.Length < str.Length && str[pPos + ReportTag.StrOpen.Length] == '#')
							length++;

					}
					else
					{
						endIndex = checked(str.Length-1);
						length = 2;
					}

					if (endIndex < 0)
					{
                        AddMessage(val, str, str.Length, ref pos, cVal);
					}
					else
					{
						// The name runs from after the opener to just before the closer. With a
						// two-character opener at pos 0 and the closer at 9, the call is
						// Substring(2, 9 - 2 - 1 + 1), which gives 7 characters, indexes 2 to 8.
						TRichString fullName = checked(sVal.Substring(pos+length,endIndex - (pos+length)- open + 1));
						TRichString Params = null;
						string ActionString = string.Empty;
						TValueType type = TValueType.Comment;
						// Known tag words go to the switch; any other name is resolved in the else
						// branch.
						if (RangeChanged(fullName, out ActionString, out Params, out type))
						{
							switch(type)
							{
								// These kinds add nothing to cVal.
								case TValueType.Comment:
								case TValueType.Hyperlink:
									break;

								case TValueType.IF:
									cVal.Add(AssetLink.GetJsonText(xls,foreachSteps,lastCellRef,storeOut,flxCelReport,cVal,fullName,Params));
									break;

								case TValueType.IFS:
									cVal.Add(NullCaseClause.HasField(xls,foreachSteps,lastCellRef,storeOut,flxCelReport,cVal,fullName,Params));
									break;

								case TValueType.SWITCH:
									cVal.Add(IntIComparer.TestPushTwice(xls,foreachSteps,lastCellRef,storeOut,flxCelReport,cVal,fullName,Params));
									break;

								case TValueType.Evaluate:
									cVal.Add(UIntLiteral.TestExplain(fullName.ToString(),Params,cVal,xls,storeOut,flxCelReport,foreachSteps));
									break;

								case TValueType.Equal:
									cVal.Add(ZeroIdChecker.RemoveEffect(xls, foreachSteps, lastCellRef, storeOut, flxCelReport, fullName.ToString(), cVal, Params, -1));
									break;

								case TValueType.Preprocess:
									// Only flags the cell; no unit is added.
									cVal.LiteralSingle = true;
									break;

								case TValueType.Defined:
									cVal.Add(new DbUtil(cVal,fullName,Params,foreachSteps,flxCelReport,storeOut));
									break;

								case TValueType.DefinedFormat:
									// Format tags need the report's format dictionaries; without a
									// report they add nothing.
									if (flxCelReport == null) break;
									int defFmtTextRef = -1;
									// The whole parameter text is parsed as a nested cell value
									// with its own text reference of -1.
									TOneCellValue dateValue = SetFieldValue(Params.ToString(), xls, foreachSteps, defFmtTextRef, storeOut, flxCelReport);
									TFormatDictionaries definedFormat = new TFormatDictionaries(flxCelReport.ContainsKey, flxCelReport.AsyncMoveNext);

									cVal.Add(BundleConfig.ReadDateTime(fullName.ToString(), cVal, dateValue, definedFormat));
									break;

								case TValueType.FormatCell:
									if (flxCelReport == null) break;
									List<TRichString> paramFormatCell = new List<TRichString>();
									// The first argument goes to SetFieldValue as it stands,
									// without AsSingleLine; the arguments after it go through
									// AsSingleLine in TestAsObjectId.
									RuleTypeFor(fullName, Params, paramFormatCell);
									if (paramFormatCell.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, fullName.ToString());

									int textRefFmtCell = -1;
									TOneCellValue value = SetFieldValue(paramFormatCell[0].ToString(), xls, foreachSteps, textRefFmtCell, storeOut, flxCelReport);
									TOneCellValue[] afterText =TestAsObjectId(xls, foreachSteps, storeOut, flxCelReport, paramFormatCell, 1);

                                    TFormatDictionaries formatCell = new TFormatDictionaries(flxCelReport.ContainsKey, flxCelReport.AsyncMoveNext);
                                    cVal.Add(CaptureProxy.EnumSignatures(fullName.ToString(), cVal, new TFormatRange(formatCell, null, value, afterText, textReferenceResult, lossTriangleWidth)));
									break;

								case TValueType.Html:
									TRichString[] pA=new TRichString[1];
									// Exactly one argument, which must equal, ignoring case, the
									// formula text for true or false; anything else throws
									// ErrInvalidHtmlParam.
									ThenIdIs(fullName, Params, pA);

									bool flagHtml = false;
									if (string.Equals(pA[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) flagHtml = true;
									else if (!string.Equals(pA[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, pA[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));

									cVal.Add(new StringEndpoint(fullName.ToString(),cVal, flagHtml));

                                    break;

								case TValueType.FormatRange:
									if (flxCelReport == null) break;
									List<TRichString> paramFormatRange = new List<TRichString>();
									RuleTypeFor(fullName, Params, paramFormatRange);
									// Needs at least two arguments, which become the two range
									// values; any further ones are extra parameters.
									if (paramFormatRange.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, fullName.ToString());

									int textRefFmtRange = -1;
									TOneCellValue value1 = SetFieldValue(paramFormatRange[0].ToString(), xls, foreachSteps, textRefFmtRange, storeOut, flxCelReport);
									TOneCellValue value2 = SetFieldValue(paramFormatRange[1].ToString(), xls, foreachSteps, textRefFmtRange, storeOut, flxCelReport);

									TOneCellValue[] afterText1 =TestAsObjectId(xls, foreachSteps, storeOut, flxCelReport, paramFormatRange, 2);

                                    TFormatDictionaries formatRange = new TFormatDictionaries(flxCelReport.ContainsKey, flxCelReport.AsyncMoveNext);
                                    cVal.Add(new AndMatcher(fullName.ToString(), cVal, new TFormatRange(formatRange, value1, value2, afterText1, textReferenceResult, lossTriangleWidth)));
									break;

								case TValueType.FormatRow:
									if (flxCelReport == null) break;
									List<TRichString> paramFormatRow = new List<TRichString>();
									RuleTypeFor(fullName, Params, paramFormatRow);
									if (paramFormatRow.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, fullName.ToString());

									int textRefRow = -1;
									// Stores the source and parameters on cVal itself, replacing
									// the empty defaults set at the start, and adds only a
									// TTagValue marker; FormatCol does the same for columns.
									cVal.RowFormatSource = SetFieldValue(paramFormatRow[0].ToString(), xls, foreachSteps, textRefRow, storeOut, flxCelReport);
									cVal.RowFormatParams = TestAsObjectId(xls, foreachSteps, storeOut, flxCelReport, paramFormatRow, 1);
                                    cVal.RowFormats = new TFormatDictionaries(flxCelReport.ContainsKey, flxCelReport.AsyncMoveNext);
									cVal.Add(new TTagValue(fullName.ToString(), type, -1));
									break;

								case TValueType.FormatCol:
									if (flxCelReport == null) break;
									List<TRichString> paramFormatCol = new List<TRichString>();
									RuleTypeFor(fullName, Params, paramFormatCol);
									if (paramFormatCol.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, fullName.ToString());

									int textRefFmtCol = -1;
									cVal.ColFormatSource = SetFieldValue(paramFormatCol[0].ToString(), xls, foreachSteps, textRefFmtCol, storeOut, flxCelReport);
									cVal.ColFormatParams = TestAsObjectId(xls, foreachSteps, storeOut, flxCelReport, paramFormatCol, 1);
                                    cVal.ColFormats = new TFormatDictionaries(flxCelReport.ContainsKey, flxCelReport.AsyncMoveNext);
									cVal.Add(new TTagValue(fullName.ToString(), type, -1));
									break;

								case TValueType.RowHeight:
									TRichString[] pA1 = new TRichString[5];
									// Up to five arguments; with carryOver, slots past the last
									// one given stay null.
									GetActiveFrame(fullName, Params, pA1, true);
									cVal.Add(new Service2(fullName.ToString(), cVal, pA1, xls, foreachSteps, storeOut, flxCelReport));
									break;

								case TValueType.ColumnWidth:
									TRichString[] pA2 = new TRichString[5];
									GetActiveFrame(fullName, Params, pA2, true);
									cVal.Add(new VarReader(fullName.ToString(), cVal, pA2, xls, foreachSteps, storeOut, flxCelReport));
									break;

								case TValueType.SheetVisible:
									TRichString[] pA3 = new TRichString[1];
									// Exactly one argument.
									GetActiveFrame(fullName, Params, pA3, false);
									cVal.Add(new ManualMapper(fullName.ToString(), cVal, pA3, xls, foreachSteps, storeOut, flxCelReport));
									break;	

								case TValueType.AutofitSettings:
									TRichString[] pA5 = new TRichString[5];
									GetActiveFrame(fullName, Params, pA5, true);
									// Slot 0 is always filled by GetActiveFrame and is read
									// directly; the optional slots, which may be null, go through
									// ValueToText.
									cVal.Add(new OwinResponse(fullName.ToString(), cVal, pA5[0].ToString().Trim(), FlexCel.Core.ReactiveList.ValueToText(pA5[1]).Trim(), FlexCel.Core.ReactiveList.ValueToText(pA5[2]).Trim(), FlexCel.Core.ReactiveList.ValueToText(pA5[3]).Trim(), FlexCel.Core.ReactiveList.ValueToText(pA5[4]).Trim()));
									break;

								case TValueType.DeleteRange:
									int lastRefDeleteRange = -1;
									TRichString[] pA6 = new TRichString[2];
									// Exactly two arguments: the range, parsed as a value, and a
									// range-type word checked by GatherComments.
									ThenIdIs(fullName, Params, pA6);
									cVal.Add(new ErrorLogger(fullName.ToString(), cVal, new TDeleteRange(SetFieldValue(pA6[0].ToString(), xls, foreachSteps, lastRefDeleteRange, storeOut, flxCelReport), GatherComments(pA6[1].ToString(), fullName.ToString()), textReferenceResult, lossTriangleWidth)));
									break;

								case TValueType.DeleteRow:
									// The full form spans columns 1 to Max_Columns + 1; the
									// relative form uses only the band's Left to Right columns.
									// DeleteCol below mirrors this with rows.
									if (CtorNullString(fullName, Params)) cVal.Add(new LevelsDialog(fullName.ToString(), cVal, new TDeleteRow(0, 1, checked(FlexCel.Core.FlxConsts.Max_Columns + 1), 0)));
									else cVal.Add(new LevelsDialog(fullName.ToString(), cVal, new TDeleteRow(0, storeOut.Range.Left, storeOut.Range.Right, 0)));
									break;

								case TValueType.DeleteCol:
									if (CtorNullString(fullName, Params)) cVal.Add(new GatherVisitor(fullName.ToString(), cVal, new TDeleteColumn(0, 1, checked(FlexCel.Core.FlxConsts.Max_Rows + 1), 0)));
									else cVal.Add(new GatherVisitor(fullName.ToString(), cVal, new TDeleteColumn(0, storeOut.Range.Top, storeOut.Range.Bottom, 0)));
									break;

								case TValueType.MergeRange:
									TRichString[] pA7 = new TRichString[1];
									ThenIdIs(fullName, Params, pA7);
									cVal.Add(new AdalTokenCache(xls, foreachSteps, storeOut, flxCelReport, fullName.ToString(), cVal, pA7[0].ToString()));
									break;

								case TValueType.Formula:
									cVal.Add(new Invocation(fullName.ToString(), cVal));
									break;

								case TValueType.Ref:
									List<TRichString> paramRef = new List<TRichString>();
									RuleTypeFor(fullName, Params, paramRef);
									cVal.Add(new TypeOfMethod(xls, foreachSteps, storeOut, flxCelReport, cVal, fullName.ToString(), paramRef));
									break;

								case TValueType.ImgSize:
									cVal.Add(MyEndpoints.TestOutMerge(xls,foreachSteps,storeOut,flxCelReport,cVal,fullName,Params));
									break;

                                case TValueType.ImgPos:
                                    cVal.Add(RestRequest.GetImageSource(xls, foreachSteps, storeOut, flxCelReport, cVal, fullName, Params));
                                    break;

								case TValueType.ImgFit:
									cVal.Add(LambdaMethod.CreateJObject(xls,foreachSteps,storeOut,flxCelReport,cVal,fullName,Params));
									break;

								case TValueType.ImgDelete:
									cVal.Add(new OrderExpired(FlexCel.Core.ReactiveList.ValueToText(fullName), cVal));
									break;

								case TValueType.Lookup:
									cVal.Add(StdScheduler.MapFrom(xls, foreachSteps, storeOut, flxCelReport, cVal, fullName, Params));
									break;

								case TValueType.Array:
									cVal.Add(PollInterval.TestSum(xls, foreachSteps, storeOut, flxCelReport, cVal, fullName, Params));
									break;

                                case TValueType.Include:
                                    // Without a report, Include is kept only as a plain TTagValue
                                    // marker.
                                    if (flxCelReport != null)
                                    {
                                        cVal.Add(Utility.GetFirst(xls, foreachSteps, storeOut, flxCelReport, cVal, fullName, Params));
                                    }
                                    else
                                    {
                                    	cVal.Add(new TTagValue(fullName.ToString(), type, -1));
                                    }
                                    break;

                                case TValueType.Regex:
									cVal.Add(HostInstaller.TestMoveLeft(xls, foreachSteps, lastCellRef, storeOut, flxCelReport, cVal, fullName, Params));
									break;

								case TValueType.HPageBreak:
									cVal.Add(new CorTokenType(fullName.ToString(), cVal));
									break;

								case TValueType.VPageBreak:
									cVal.Add(new HelperResult(fullName.ToString(), cVal));
									break;

								case TValueType.AutoPageBreaks:
									cVal.Add(LineCurveTool.WrapNotHandled(fullName,cVal,Params));
									break;

								case TValueType.Aggregate:
									cVal.Add(MvxCommand.WithCookies(xls, foreachSteps, lastCellRef, cVal, fullName, Params, storeOut, flxCelReport));
									break;

								case TValueType.List:
									cVal.Add(PapeUtilities.ServicesFor(xls, foreachSteps, lastCellRef, cVal, fullName, Params, storeOut, flxCelReport));
									break;

                                case TValueType.DbValue:
									cVal.Add(IndexKeys.OnRealized(xls, foreachSteps, lastCellRef, cVal, fullName, Params, storeOut, flxCelReport));
									break;

								case TValueType.SwapChartSeries:
									cVal.Add(EventResult.EmitWriteField(xls, foreachSteps, lastCellRef, cVal, fullName, Params, storeOut, flxCelReport));
									break;

								default:
									cVal.Add(new TTagValue(fullName.ToString(), type, -1));
									break;
							}
						}
						else
						{
							// If the tag's text begins with a rich text run at character 0, that
							// run's font index goes with the result; otherwise PrefixFormat stays
							// -1.
							int PrefixFormat = -1;
							if (fullName.RTFRunCount > 0 && fullName.RTFRun(0).FirstChar == 0) PrefixFormat = fullName.RTFRun(0).FontIndex;

							int dbRegionRef = fullName.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

							// Names with parameters, or without DbSeparator, go through the
							// lookups below; a separated name without parameters goes straight to
							// the field lookup.
							if (dbRegionRef < 0 || Params.Length >0)
							{
                                // ActionString is usually the upper-cased text before "(", so the
                                // lookups use that form, and the name ends at the first
                                // ParamDelim.
                                string indexRef = ActionString;
								int delim = indexRef.IndexOf(ReportTag.ParamDelim);
								string propName = delim < 0 ? indexRef : indexRef.Substring(0, delim);

                                TOneCellValue stepValue;
                                // Order decides which meaning wins: parameters of the expression
                                // being expanded come first, then user expressions, Portable,
                                // NodeStartIndex, a format suffix and last a database field.
                                if (foreachSteps.Expressions != null && foreachSteps.Expressions.TryGetValue(propName, out stepValue))
                                {
                                    cVal.Add(new ZeroIdChecker(fullName.ToString(), cVal, stepValue, PrefixFormat));
                                }
                                else if(commitTimeout != null && commitTimeout.ContainsKey(propName))
                                {
                                	// Depth rises before the expansion and falls after it, and the
                                	// nested parse gets a new TLevelExpressions starting at the
                                	// raised level, so depth adds up along the call chain. A
                                	// self-referring expression therefore throws
                                	// ErrCircularReference once the depth passes
                                	// ExpressionRecursionLimit. commitTimeout is only non-null
                                	// when flxCelReport is, so the limit can be read.
                                	foreachSteps.Level = checked(foreachSteps.Level + 1);
                                	if (foreachSteps.Level > flxCelReport.ExpressionRecursionLimit)
                                	{
                                		FlxMessages.ThrowException(FlxErr.ErrCircularReference, propName);
                                	}
                                	TDataPath raw = commitTimeout[propName];
                                	TExpressionDictionary timer = CompleteRaw(raw, fullName, Params, xls, foreachSteps, storeOut, flxCelReport);
                                	// The body raw.Data is parsed with the bound arguments as its
                                	// only parameter set.
                                	cVal.Add(new ZeroIdChecker(fullName.ToString(), cVal, SetFieldValue(raw.Data, xls, new TLevelExpressions(foreachSteps.Level, timer), lastCellRef, storeOut, flxCelReport), PrefixFormat));
                                	foreachSteps.Level = checked(foreachSteps.Level - 1);
                                }
                                else if (portable != null && portable.ContainsKey(propName))
                                {
                                    cVal.Add(new ReadType(fullName.ToString(), cVal, portable[propName], PrefixFormat));
                                }
								else if (nodeStartIndex != null && nodeStartIndex.ContainsKey(propName))
								{
									cVal.Add(ActionSource.MsgtryPkg(xls, foreachSteps, storeOut, flxCelReport, nodeStartIndex[propName], cVal, fullName, Params, PrefixFormat));
								}
                                else if (delim >= 0) //is a formatted string
                                {
                                    // The text after the delimiter is parsed as a value, quoted
                                    // text taken literally, and the result is added as one unit.
                                    TRichString format = fullName.Substring(checked(delim + 1));
                                    cVal.Add(new ZeroIdChecker(fullName.ToString(CultureInfo.InvariantCulture), cVal, SetFieldValue(AsSingleLine(xls, format, ref lastCellRef), xls, foreachSteps, lastCellRef, storeOut, flxCelReport), PrefixFormat));
                                }
                                else if (dbRegionRef > 0)
                                {
                                    cVal.Add(CollectionInfo.FlushTest(xls, foreachSteps, lastCellRef, cVal, fullName, storeOut, PrefixFormat, flxCelReport, dBorder));
                                }
                                else
                                {
                                    // Reached when nothing matched, including a name whose
                                    // separator sits at index 0.
                                    FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, propName);
                                }
							}
                            else
                            {
                                cVal.Add(CollectionInfo.FlushTest(xls, foreachSteps, lastCellRef, cVal, fullName, storeOut, PrefixFormat, flxCelReport, dBorder));
                            }
                        }
					}
					// Steps past the character at endIndex, the closer's first character.
					pos = checked(endIndex + 1);
				}

			} while (pos < str.Length);
			return cVal;
		}

		private static TOneCellValue[] TestAsObjectId(ExcelFile xls, TLevelExpressions foreachSteps, TBand storeOut, FlexCelReport flxCelReport, List<TRichString> paramFormatCell, int skip)
		{
			// Parses every argument from index skip onward through AsSingleLine and SetFieldValue,
			// sharing one text reference among them. Callers check first that Count is at least
			// skip, which this array size needs.
			TOneCellValue[] afterText = new TOneCellValue[checked(paramFormatCell.Count-skip)];
			int lastRefFmtCell = -1;

			for (int i = 0; i < afterText.Length; i++)
			{
                afterText[i] = SetFieldValue(AsSingleLine(xls, paramFormatCell[checked(i + skip)], ref lastRefFmtCell), xls, foreachSteps, lastRefFmtCell, storeOut, flxCelReport);
			}
			return afterText;
		}

		private static bool CtorNullString(TRichString name, TRichString Params)
		{
			// Chooses between a full and a relative delete. RuleTypeFor always returns at least
			// one entry, so no arguments means one blank entry: blank or StrFullDelete gives true,
			// StrRelativeDelete gives false, and any other word throws ErrInvalidRowColDelete.
			// More than one argument throws ErrTooMuchArgs.
			List<TRichString> paramFormatRowCol = new List<TRichString>();
			RuleTypeFor(name, Params, paramFormatRowCol);

			bool full = true;

			if (paramFormatRowCol.Count == 1) 
			{
				string where = FlexCel.Core.ReactiveList.ValueToText(paramFormatRowCol[0]);
				if (where == null || where.Trim().Length == 0 || string.Equals(where, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase)) full = true;
				else if (string.Equals(where, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase)) full = false;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, where, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
			}
			else if (paramFormatRowCol.Count >1) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, name.ToString());
			return full;
		}
		#endregion
	}

}
