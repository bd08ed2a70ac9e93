/*
 * Turns report cell text into a TOneCellValue built from accessor objects. CreateSalt walks the
 * text, adding the plain runs between tag openings as constants and handing each tag body to
 * FormatValue, which splits it into an upper-cased name and a parenthesised parameter list.
 * Registered tag names dispatch through a switch to their own accessors; other bodies resolve
 * through lookups in names, local expressions, data sets and images, or through
 * HomeEndpoint.TestMapDouble. ReadDecimal finds tag ends and parameter boundaries, and Delete6 and
 * GDCTest2 split parameter lists with it. Nested values recurse through TestEnUs, and
 * names.TxtPort tracks expressions being expanded.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

using System.IO;

namespace FlexCel.Report
{
	internal static class UrlEndpoints
	{
		#region Private Methods
		/// <summary>
		/// Picks the earlier of two search results where a negative value means not found:
		/// PopBack(3, 7) is 3, PopBack(5, -1) is 5, and two negatives give -1.
		/// </summary>
		internal static Int32 PopBack(Int32 first, Int32 second)
		{
				return (first >= 0)? (second >= 0)? Math.Min(first, second) : first : (second >= 0)? second : -1;
		}

		/// <summary>
		/// Adds s from start up to endPos as one constant part of cell, then moves start to endPos
		/// so the caller's scan resumes there. When value is a TRichString, the piece is rebuilt
		/// from the source rich string and the start offset instead of staying a plain string.
		/// </summary>
		static void AddConstant(object value, string s, int endPos, ref int start, TOneCellValue cell)
		{
			object aux = s.Substring(start, endPos - start);
			TRichString t = value as TRichString;
			if (t != null) aux = new TRichString((string)aux, t, start);

			cell.GetAccessors(new FileCheckpoint(cell, aux));

			start = endPos;
		}

		/// <summary>
		/// Moves pos forward from where the caller put it until a stop point, tracking whether it
		/// is inside a quoted string, the depth of round parentheses (counted in curlyBrackets) and
		/// the depth of nested tags (counted in brackets). It stops at a parameter delimiter found
		/// outside quotes, parentheses and tags, or, when stopAtTagEnd is set, on the first
		/// character of the close marker that brings tag depth back to zero; otherwise it runs to
		/// s.Length. A quote, parenthesis or tag still open at the stop throws.
		/// </summary>
		internal static void ReadDecimal(string s, ref Int32 pos, bool stopAtTagEnd)
		{
			int brackets = 0;
			int curlyBrackets = 0;
			bool quote = false;

			while (pos < s.Length)
			{
				// Inside a quoted string a doubled quote stands for one literal quote; skipping
				// its second character keeps it from ending the string.
				if (s[pos] == ReportTag.StrQuote)
				{
					if (!quote)
						quote = true;
					else
					{
						if (pos + 1 < s.Length && s[pos + 1] == ReportTag.StrQuote)
						{
							pos++;
						}
						else
							quote = false;
					}
				}
				else
				{
					if (!quote)
					{
						if (s[pos] == ReportTag.StrOpenParen)
							curlyBrackets++;
						else if (s[pos] == ReportTag.StrCloseParen)
						{
							curlyBrackets--;
							// A close paren with no open one before it fails at once, reporting
							// the character and its position.
							if (curlyBrackets < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, s[pos], pos, s);
						}
						else if (curlyBrackets == 0)
						{
							// IndexOf equal to pos means the multi-character open marker starts
							// exactly here. Markers are only counted outside parentheses, so a
							// marker inside a parenthesised argument does not change tag depth.
							if (s.IndexOf(ReportTag.StrOpen, pos, System.StringComparison.Ordinal) == pos)
								brackets++;
							else if (s.IndexOf(ReportTag.StrClose, pos, System.StringComparison.Ordinal) == pos && brackets > 0)
							{
								brackets--;
								if (brackets == 0)
								{
									// Breaking here leaves pos on the first character of the close
									// marker, which CreateSalt uses to cut out the tag body.
									if (stopAtTagEnd) break;
								}
								if (brackets < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, pos, s);
							}
							else if (brackets == 0)
							{
								// Only a delimiter at top level ends a parameter, so delimiters
								// inside parentheses, quotes or nested tags stay part of it.
								if (s[pos] == ReportTag.ParamDelim) break;
							}
						}
					}
				}
				pos++;
			}

			// Checked after the scan, so reaching the end of s with anything still open reports
			// which kind was left open.
			if (quote) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, s);
			if (curlyBrackets > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, s);
			if (brackets > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, s);
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Returns null for null input; a lone quote character is returned unchanged because
		/// stripping needs at least two characters.
		/// </summary>
		internal static object SwitchMode7(TRichString s)
		{
			if (s == null) return null;
			// Strips one pair of surrounding quotes, so a bare pair of quotes gives the empty text.
			return (s.Length >= 2 && s[0] == ReportTag.StrQuote && s[s.Length - 1] == ReportTag.StrQuote)? s.Substring(1, s.Length - 2): s;
		}

        /// <summary>
        /// Quoted text becomes its inner literal without touching xf; anything else goes to
        /// xls.ConvertString, which receives xf by reference. Unlike SwitchMode7 there is no null
        /// check, so s must not be null.
        /// </summary>
        internal static object MergeTo(ExcelFile xls, TRichString s, ref int xf)
		{
			return (s.Length >= 2 && s[0] == ReportTag.StrQuote && s[s.Length - 1] == ReportTag.StrQuote)? s.Substring(1, s.Length - 2): xls.ConvertString(s, ref xf);
		}

		/// <summary>
		/// The name is everything before the first open paren, trimmed and upper-cased; the
		/// parameters are what lies between that paren and a close paren that must be the last
		/// non-blank character. Example: "  if (a, b) " gives the name IF and the parameters "a,
		/// b". Without a paren, or with the paren as the very last character of the text, tagParams
		/// stays empty. Parameters are cut from the rich tag rather than from the plain string.
		/// </summary>
		internal static void FormatValue(TRichString tag, out string tagName, out TRichString tagParams)
		{
			string s = tag.ToString();
			int index = s.IndexOf(ReportTag.StrOpenParen);
			if (index < 0) index = s.Length;
			tagName = s.Substring(0, index).Trim().ToUpperInvariant();
			tagParams = new TRichString();
			if (index + 1 < s.Length)
			{
				tagParams = tag.Substring(index).Trim();
				if (tagParams[0] == ReportTag.StrOpenParen && tagParams[tagParams.Length - 1] == ReportTag.StrCloseParen)
					tagParams = tagParams.Substring(1, tagParams.Length - 2);
				else
					FlxMessages.ThrowException(FlxErr.ErrMissingParen, tagParams);
			}
		}
	
		/// <summary>
		/// Parses the body even when it is not a tag, because CreateSalt still uses tagParams for
		/// plain expressions; the result only says whether ReportTag knows the upper-cased name.
		/// </summary>
		static bool IsTag(TRichString formula, out string tagName, out TRichString tagParams, ref TValueType tagType)
		{
			FormatValue(formula, out tagName, out tagParams);

			return ReportTag.TryGetTag(tagName, out tagType);
		}

		/// <summary>
		/// Requires exactly results.Length parameters; missing or extra ones throw.
		/// </summary>
		internal static void GetRegions(TRichString tag, TRichString tagParams, TRichString[] results)
		{
			Delete6(tag, tagParams, results, false);
		}

		/// <summary>
		/// Fills results with consecutive top-level parameters, each found by ReadDecimal and
		/// skipped past its delimiter with end++. Trace with "x", a delimiter and "y" (length 3)
		/// and two slots: the first call stops at 1 giving "x" and end 2, the second stops at 3
		/// giving "y" and end 4. A third slot would start past the text and report missing
		/// arguments; a single slot would leave end at 2, below 3, and report too many. Empty
		/// parameters fill one slot with empty text.
		/// </summary>
		internal static void Delete6(TRichString tag, TRichString tagParams, TRichString[] results, bool optional)
		{
			int end = 0;

			for (int i = 0; i < results.Length; i++)
			{
				int start = end;
				UrlEndpoints.ReadDecimal(tagParams.ToString(), ref end, false);
				if (end > tagParams.Length)
				{
					// Optional callers accept fewer parameters; the unfilled slots keep their old
					// contents, null for a fresh array.
					if (optional) return;
					FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag);
				}
				results[i] = tagParams.Substring(start, end - start);
				end++;
			}

			// Text left after the last slot means more parameters than slots.
			if (end < tagParams.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag);
		}

		/// <summary>
		/// Splits tagParams into however many top-level parameters it holds, always adding at least
		/// one: empty parameters give one empty entry, and a trailing delimiter gives an empty last
		/// entry. The loop goes on while end has not passed the text length.
		/// </summary>
		internal static void GDCTest2(TRichString tag, TRichString tagParams, List<TRichString> results)
		{
			int end = 0;
			do
			{
				int start = end;
				UrlEndpoints.ReadDecimal(tagParams.ToString(), ref end, false);
				if (end <= tagParams.Length) results.Add(tagParams.Substring(start, end - start));
				end++;
			} while (end <= tagParams.Length);
		}

		/// <summary>
		/// Maps a range type keyword, compared without regard to case, to its TimeAuto value; any
		/// other keyword throws ErrUnknownRangeType naming the range type and the tag.
		/// </summary>
		internal static TimeAuto HasDefinedType(string rangeType, string tag)
		{
			if (string.Equals(rangeType, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase))
			{
				return TimeAuto.Suggestion;
			}
			else if (string.Equals(rangeType, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase))
			{
				return TimeAuto.ImageHeight;
			}
			else if (string.Equals(rangeType, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase))
			{
				return TimeAuto.TheWriter;
			}
			else if (string.Equals(rangeType, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase))
			{
				return TimeAuto.RoutedEvent;
			}
			FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, rangeType, tag);
			return TimeAuto.ListDict;
		}

		/// <summary>
		/// Builds the parameter values for a call to a local expression. When the expression
		/// declares parameter names in MarkMap, the call must pass exactly that many arguments;
		/// each is turned into a value by MergeTo, evaluated by TestEnUs and stored under its
		/// trimmed declared name. An expression with no declared names accepts only blank
		/// parameters and returns null. Because GDCTest2 always yields one entry, a call with no
		/// arguments counts as one empty argument against MarkMap.
		/// </summary>
		private static PluginFinder GetLocalParams(UserBlendOp expression, TRichString tag, TRichString tagParams, ExcelFile xls, EventNumber names, FieldSpec band, FlexCelReport report)
		{
			List<TRichString> parameters = new List<TRichString>();
			// The same sourceRow is passed by reference to every MergeTo call, so any value left
			// by one conversion is still there when the next argument starts.
			int sourceRow = -1;
			GDCTest2(tag, tagParams, parameters);

			PluginFinder localTags = null;
			if (expression.MarkMap != null && expression.MarkMap.Length > 0)
			{
				localTags = new PluginFinder();
				if (parameters.Count < expression.MarkMap.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag);
				if (parameters.Count > expression.MarkMap.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag);
				for (int i = 0; i < expression.MarkMap.Length; i++)
				{
					localTags.Add(expression.MarkMap[i].Trim(), UrlEndpoints.TestEnUs(UrlEndpoints.MergeTo(xls, parameters[i], ref sourceRow), xls, names, sourceRow, band, report));
				}
			}
			else if (tagParams.Trim().Length > 0) 
			{
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag);
			}
			return localTags;
		}

		/// <summary>
		/// Same as CreateSalt with option false.
		/// </summary>
		internal static TOneCellValue TestEnUs(object value, ExcelFile xls, EventNumber names, Int32 xf, FieldSpec band, FlexCelReport report)
		{
			return UrlEndpoints.CreateSalt(value, xls, names, xf, band, report, false);
		}

		/// <summary>
		/// Builds the cell value for value. Strings and rich strings are scanned in a loop where
		/// each pass consumes either the plain text before the next tag opening or one whole tag,
		/// advancing start until the text is used up; every other value becomes a single constant.
		/// Tags and expressions add accessors to oCell, and nested parameters are evaluated by
		/// recursive calls with their own TOneCellValue.
		/// </summary>
		internal static TOneCellValue CreateSalt(object value, ExcelFile xls, EventNumber names, Int32 xf, FieldSpec band, FlexCelReport report, bool option)
		{
			LongOps theReportScript = null;
			WithClause theDataSet = null;
			StuffView localTags = null;
			ObservedChange theImages = null;
  
			// Without a report these stay null, so the lookups that need them are skipped and the
			// format tags that need the data set add nothing.
			if (report != null)
			{
				theReportScript = report.DataSet;
				theDataSet = report.OwnerTree;
				localTags = report.Subscription;
				theImages = report.DoubleOBjNull;
			}

			TOneCellValue oCell = new TOneCellValue(xls);
			// The four link fields start cleared; only the FormatRow and FormatCol tags below set
			// them.
			oCell.Eventbox = xf;
			oCell.PIMapping = null;
			oCell.IsPressed = null;
			oCell.ResolveLinkTo = null;
			oCell.SnTokenRidMap = null;

			if (value is string || value is TRichString)
			{
				string theString = value.ToString();
				TRichString auxRichText = value as TRichString;
				// Substrings are taken from this rich copy so a plain string and a TRichString are
				// parsed the same way.
				if (auxRichText == null) auxRichText = new TRichString(theString);

				int start = 0;
				do
				{
					int brackets = theString.IndexOf(ReportTag.StrOpen, start, System.StringComparison.Ordinal);
					int curlyBrackets = -1;
					// With the second index fixed at -1, PopBack returns the position of the next
					// open marker, or -1 when none is left.
					int firstBracket = UrlEndpoints.PopBack(brackets, curlyBrackets);
					if (firstBracket != start)
					{
						// No marker left means the rest of the text is one constant.
						if (firstBracket < 0) firstBracket = theString.Length;
						AddConstant(value, theString, firstBracket, ref start, oCell);
					}
					else
					{
						int end = firstBracket;
						int brackets1 = 0;
						int eqLength = 0;
						if (firstBracket == brackets)
						{
							// end stops on the first character of the matching close marker.
							UrlEndpoints.ReadDecimal(theString, ref end, true);
							eqLength = 1;
							brackets1 = ReportTag.StrOpen.Length;
							// A '#' right after the open marker is skipped by widening the prefix,
							// so it is not part of the formula.
							if (firstBracket + ReportTag.StrOpen.Length < theString.Length - 0)
							{
								if (theString[firstBracket + ReportTag.StrOpen.Length] == '#') brackets1++;
							}
						}
						else
						{
							end = theString.Length - 1;
							brackets1 = 2;
						}

						if (end < 0)
						{
							AddConstant(value, theString, theString.Length, ref start, oCell);
						}
						else
						{
							// Cuts the body between the prefix and the close marker; the length
							// works out to end - start - brackets1. Example: a marker at 0 with a
							// prefix of 2 and a close marker at 10 gives a length of 8, characters
							// 2 to 9.
							TRichString formula = auxRichText.Substring(start + brackets1, end - (start + brackets1) - eqLength + 1);
							TRichString auxParams = null;
							string expandedTag = string.Empty;
							TValueType reportTag = TValueType.Comment;

							if (!IsTag(formula, out expandedTag, out auxParams, ref reportTag))
							{
								int sourceRow = -1;
								// sourceRow takes the font index of a rich-text run that starts at
								// the formula's first character, otherwise it stays -1; it is
								// handed to whichever accessor resolves the expression.
								if (formula.RTFRunCount > 0 && formula.RTFRun(0).FirstChar == 0)
								{
									sourceRow = formula.RTFRun(0).FontIndex;
								}
		
								// Expressions without the data separator, or with parenthesised
								// parameters, are looked up by name; a separated name with no
								// parameters goes to HomeEndpoint.TestMapDouble instead.
								if (formula.ToString().IndexOf(ReportTag.DbSeparator, System.StringComparison.Ordinal) < 0 || auxParams.Length > 0)
								{
									// Lookups run in a fixed order and the first hit wins: names
									// by the text before any parameter delimiter, local
									// expressions by the upper-cased tag name, then data sets,
									// then images, then the fallback after the delimiter.
									string theTag = formula.ToString();
									int auxInt = theTag.IndexOf(ReportTag.ParamDelim);
									string firstTag = (auxInt < 0)? theTag: theTag.Substring(0, auxInt);
									if (names.Child2 != null && names.Child2.ContainsKey(firstTag))
									{
										oCell.GetAccessors(new FakeConsumer(formula.ToString(), oCell, names.Child2[firstTag], sourceRow));
									}
									else if (localTags != null && localTags.ContainsKey(expandedTag))
									{
										// TxtPort holds every local expression currently being
										// expanded; meeting one again while it is still there
										// means it refers to itself directly or through others.
										if (names.TxtPort.ContainsKey(expandedTag))
										{
											FlxMessages.ThrowException(FlxErr.ErrCircularReference, expandedTag);
										}
										else
										{
											// Added before the recursive evaluation and removed
											// after it, so only the current chain of expansions is
											// tracked and the same expression may appear again
											// elsewhere in the text.
											names.TxtPort.Add(expandedTag, expandedTag);
											UserBlendOp  aux = localTags[expandedTag];
											PluginFinder newTags = GetLocalParams(aux, formula, auxParams, xls, names, band, report);
											// The body in BreakTargets is evaluated with a new
											// EventNumber that shares TxtPort but carries this
											// call's parameter values.
											oCell.GetAccessors(new FakeConsumer(formula.ToString(), oCell, TestEnUs(aux.BreakTargets, xls, new EventNumber(names.TxtPort, newTags), xf, band, report), sourceRow));
											names.TxtPort.Remove(expandedTag);
										}
									}
									else if (theDataSet != null && theDataSet.ContainsKey(firstTag))
									{
										oCell.GetAccessors(new UnassignSeat(formula.ToString(), oCell, theDataSet[firstTag], sourceRow));
									}
									else if (theImages != null && theImages.ContainsKey(expandedTag))
									{
										oCell.GetAccessors(TypeDefinition.CreateGeometry(xls, names, band, report, theImages[expandedTag], oCell, formula, auxParams, sourceRow));
									}
									else if (auxInt >= 0)
									{
										// With no match, text after the first parameter delimiter
										// is a fallback value, converted by MergeTo and evaluated
										// recursively. Because xf goes by reference, a format set
										// by the conversion also applies to later parts of this
										// text.
										TRichString param = formula.Substring(auxInt + 1);
										oCell.GetAccessors(new FakeConsumer(formula.ToString(), oCell, TestEnUs(UrlEndpoints.MergeTo(xls, param, ref xf), xls, names, xf, band, report), sourceRow));
									}
									else
									{
										FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, firstTag);
									}
								}
								else
								{
									oCell.GetAccessors(HomeEndpoint.TestMapDouble(xls, names, xf, oCell, formula, band, sourceRow, report, option));
								}
							}
							else //it's a tag
							{
								// Comment adds nothing and Preprocess only sets oCell.Executes;
								// every other known tag adds one accessor, except the format tags
								// that stop when there is no data set.
								switch (reportTag)
								{
									case TValueType.Comment:
										break;
									case TValueType.IF:
										oCell.GetAccessors(BsonJavaScript.ToGdkPoint(xls, names, xf, band, report, oCell, formula, auxParams));
										break;
									case TValueType.Evaluate:
										oCell.GetAccessors(new MapEquivalence(formula.ToString(), oCell, new SparkleChange(auxParams.ToString(), xls, band, report, names)));
										break;
									case TValueType.Equal:
										oCell.GetAccessors(FakeConsumer.SaveContext(xls, names, xf, band, report, formula.ToString(), oCell, auxParams, -1));
										break;
									case TValueType.Preprocess:
										oCell.Executes = true;
										break;
									case TValueType.Defined:
										oCell.GetAccessors(new HtmlTagOutput(oCell, formula, auxParams, names, report, band));
										break;
									case TValueType.DefinedFormat:
										// DefinedFormat, FormatCell, FormatRange, FormatRow and
										// FormatCol all need the report's data set and add nothing
										// without one; their parameters are evaluated as nested
										// cell values with format -1.
										if (theReportScript == null) break;
										int curlyBrackets0 = -1;
										TOneCellValue aux = UrlEndpoints.TestEnUs(auxParams.ToString(), xls, names, curlyBrackets0, band, report);
										oCell.GetAccessors(NodeRemoved.MatchMember(formula.ToString(), oCell, aux, theReportScript));
										break;

									case TValueType.FormatCell:
										if (theReportScript == null) break;
										int curlyBrackets1 = -1;
										TOneCellValue aux1 = UrlEndpoints.TestEnUs(auxParams.ToString(), xls, names, curlyBrackets1, band, report);
										oCell.GetAccessors(EventSourced.ShowErrorImage(formula.ToString(), oCell,  new AjaxExtensions(theReportScript, null, aux1)));
										break;

									case TValueType.Html:
										TRichString[] aHtmlP = new TRichString[1];
										GetRegions(formula, auxParams, aHtmlP);
										bool iso = false;
										// The single parameter must match the formula true or
										// false token, ignoring case; anything else throws naming
										// both accepted words.
										if (string.Compare(aHtmlP[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase) == 0)
										{
											iso = true;
										}
										else if (string.Compare(aHtmlP[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase) == 0)
										{
											iso = false;
										}
										else
											FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, aHtmlP[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));

										oCell.GetAccessors(new CompileSym(formula.ToString(), oCell, iso));
										break;

									case TValueType.FormatRange:
										if (theReportScript == null) break;
										TRichString[]  auxF = new TRichString[2];
										GetRegions(formula, auxParams, auxF);
										int curlyBrackets2 = -1;
										TOneCellValue auxF1 = UrlEndpoints.TestEnUs(auxF[0].ToString(), xls, names, curlyBrackets2, band, report);
										TOneCellValue auxF2 = UrlEndpoints.TestEnUs(auxF[1].ToString(), xls, names, curlyBrackets2, band, report);
										oCell.GetAccessors(new ButtonMixin(formula.ToString(), oCell,  new AjaxExtensions(theReportScript, auxF1, auxF2)));
										break;

									case TValueType.FormatRow:
										if (theReportScript == null) break;
										int curlyBrackets3 = -1;
										TOneCellValue aux3 = UrlEndpoints.TestEnUs(auxParams.ToString(), xls, names, curlyBrackets3, band, report);
										// FormatRow and FormatCol store the evaluated parameter
										// and the data set on oCell fields, and add a Require
										// accessor that carries only the tag text and type.
										oCell.ResolveLinkTo = aux3;
										oCell.PIMapping = theReportScript;
										oCell.GetAccessors(new Require(formula.ToString(), reportTag, -1));
										break;
									case TValueType.FormatCol:
										if (theReportScript == null) break;
										int curlyBrackets4 = -1;
										TOneCellValue aux4 = UrlEndpoints.TestEnUs(auxParams.ToString(), xls, names, curlyBrackets4, band, report);
										oCell.SnTokenRidMap = aux4;
										oCell.IsPressed = theReportScript;
										oCell.GetAccessors(new Require(formula.ToString(), reportTag, -1));
										break;
									case TValueType.RowHeight:
										TRichString[] aRow = new TRichString[5];
										// RowHeight, ColumnWidth and AutofitSettings accept up to
										// 5, 4 and 5 parameters; slots not given stay null.
										Delete6(formula, auxParams, aRow, true);
										oCell.GetAccessors(new MessageHandler(formula.ToString(), oCell, aRow));
										break;
									case TValueType.ColumnWidth:
										TRichString[] aCol = new TRichString[4];
										Delete6(formula, auxParams, aCol, true);
										oCell.GetAccessors(new SpritePackage(formula.ToString(), oCell, aCol));
										break;
									case TValueType.AutofitSettings:
										TRichString[] aAutofit = new TRichString[5];
										Delete6(formula, auxParams, aAutofit, true);
										oCell.GetAccessors(new Snapshot(formula.ToString(), oCell, aAutofit[0].ToString().Trim(), aAutofit[1].NewString().Trim(), aAutofit[2].NewString().Trim(), aAutofit[3].NewString().Trim(), aAutofit[4].NewString().Trim()));
										break;
									case TValueType.DeleteRange:
										int curlyBrackets5 = -1;
										TRichString[] auxC = new TRichString[2];
										GetRegions(formula, auxParams, auxC);
										// Takes two parameters: the first is evaluated as a cell
										// value and the second must be one of the four range type
										// keywords read by HasDefinedType.
										oCell.GetAccessors(new _LARGE_INTEGER(formula.ToString(), oCell, new OtherMap(UrlEndpoints.TestEnUs(auxC[0].ToString(), xls, names, curlyBrackets5, band, report), UrlEndpoints.HasDefinedType(auxC[1].ToString(), formula.ToString()))));
										break;
									case TValueType.DeleteRow:
										bool del = UrlEndpoints.IsFullDelete(formula, auxParams);
										// A full delete spans columns 1 to Max_Columns + 1; a
										// relative one uses the band's Left and Right bounds.
										if (del) oCell.GetAccessors(new EmitContext(formula.ToString(), oCell, new FakeBehavior(0, 1, FlxConsts.Max_Columns + 1)));
										else oCell.GetAccessors(new EmitContext(formula.ToString(), oCell, new FakeBehavior(0, band.Validator.Left, band.Validator.Right)));
										break;
									case TValueType.DeleteCol:
										bool delC = UrlEndpoints.IsFullDelete(formula, auxParams);
										// A full delete spans rows 1 to Max_Rows + 1; a relative
										// one uses the band's Top and Bottom bounds.
										if (delC) oCell.GetAccessors(new CharacterClass(formula.ToString(), oCell, new Model5(0, 1, FlxConsts.Max_Rows + 1)));
										else oCell.GetAccessors(new CharacterClass(formula.ToString(), oCell, new Model5(0, band.Validator.Top, band.Validator.Bottom)));
										break;
									case TValueType.MergeRange:
										TRichString[] auxF3 = new TRichString[1];
										GetRegions(formula, auxParams, auxF3);
										oCell.GetAccessors(new CustomerDTO(xls, names, band, report, formula.ToString(), oCell, auxF3[0].ToString()));
										break;
									case TValueType.Formula:
										oCell.GetAccessors(new TReportFormula(formula.ToString(), oCell));
										break;
									case TValueType.Ref:
										List<TRichString> parameters = new List<TRichString>();
										UrlEndpoints.GDCTest2(formula, auxParams, parameters);
										oCell.GetAccessors(new Workspace(xls, oCell, formula.ToString(), parameters));
										break;
									case TValueType.ImgSize:
										oCell.GetAccessors(ErrorEventArgs.CreateViews(xls, names, band, report, oCell, formula, auxParams));
										break;
									case TValueType.ImgPos:
										oCell.GetAccessors(OutputNode.CreateResponse(xls, names, band, report, oCell, formula, auxParams));
										break;
									case TValueType.ImgFit:
										oCell.GetAccessors(TFormatRangeList.IsLeapYear(xls, names, band, report, oCell, formula, auxParams));
										break;
									case TValueType.ImgDelete:
										oCell.GetAccessors(new SetDelegate(formula.NewString(), oCell));
										break;
									case TValueType.Lookup:
										oCell.GetAccessors(Exceptions.TestMoveLeft(xls, names, band, report, oCell, formula, auxParams));
										break;
									case TValueType.Array:
										oCell.GetAccessors(TYPE_ENUM.ReadEntryPoint(xls, names, band, report, oCell, formula, auxParams));
										break;
									case TValueType.Include:
										// Without a report Include is not expanded and only
										// records the tag in a Require accessor, as unhandled tags
										// do in the default case.
										if (report != null) oCell.GetAccessors(NullCaseClause.MarkReachable(xls, names, band, report, oCell, formula, auxParams));
										else oCell.GetAccessors(new Require(formula.ToString(), reportTag, -1));
										break;
									case TValueType.Regex:
										oCell.GetAccessors(NonceRow.MakeArray(xls, names, xf, band, report, oCell, formula, auxParams));
										break;
									case TValueType.HPageBreak:
										oCell.GetAccessors(new MemberLookup(formula.ToString(), oCell));
										break;
									case TValueType.VPageBreak:
										oCell.GetAccessors(new CommandFactory(formula.ToString(), oCell));
										break;
									case TValueType.AutoPageBreaks:
										oCell.GetAccessors(GoodSource.ReceiveMessage(formula, oCell, auxParams));
										break;
									case TValueType.Aggregate:
										oCell.GetAccessors(StringOperator.WriteLog(xls, names, xf, oCell, formula, auxParams, band, report));
										break;
									case TValueType.List:
										oCell.GetAccessors(MySource.VerifyAssigned(xls, names, xf, oCell, formula, auxParams, band, report));
										break;
									case TValueType.DbValue:
										oCell.GetAccessors(UIConstants.CloneIfShared(xls, names, xf, oCell, formula, auxParams, band, report));
										break;

									default:
										oCell.GetAccessors(new Require(formula.ToString(), reportTag, -1));
										break;
								}
						
							}
						}
						// The next pass begins one character after end.
						start = end + 1;
					}
				} while (start < theString.Length);

				return oCell;
			}
			// Values that are not text, including null, become a single constant part.
			oCell.GetAccessors(new FileCheckpoint(oCell, value));
			return oCell;
		}
		/// <summary>
		/// Decides between a full and a relative row or column delete from at most one parameter. A
		/// blank parameter, or the full keyword, means full; the relative keyword means relative;
		/// keywords are compared ignoring case but without trimming, so surrounding spaces make a
		/// keyword invalid. More than one parameter throws.
		/// </summary>
		static bool IsFullDelete(TRichString tag, TRichString tagParams)
		{
			List<TRichString> parameters = new List<TRichString>();
			UrlEndpoints.GDCTest2(tag, tagParams, parameters);
			bool del = true;
			if (parameters.Count == 1)
			{
				string param = parameters[0].NewString();
				if (param == null || param.Trim().Length == 0 || string.Equals(param, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
				{
					del = true;
				}
				else if (string.Equals(param, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
				{
					del = false;
				}
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, param, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
				}
			}
			else if (parameters.Count > 1)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag.ToString());
			}
			return del;
		}
	}
		#endregion
}
