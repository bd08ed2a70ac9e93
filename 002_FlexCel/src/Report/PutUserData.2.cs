/*
 * Parses a report cell value into a TOneCellValue made of ordered parts: literal text runs, and
 * one part for each embedded tag. IsInteger walks the text and uses BeginCreate to find where each
 * tag ends, honouring quotes, parentheses and nested tags. It splits the tag into a name and
 * parameters with GetStringToken, then either builds a tag-specific part or resolves the name as a
 * data field, variable, user function or default. Parameter lists are split by TestUnixEpoch for
 * fixed counts or by GlobalIsAlias for open counts, and nested expressions are parsed by calling
 * SetupBase recursively. User function expansion records names in the context's in-progress set,
 * so a function that reaches itself again is reported as circular.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
	/// <summary>
	/// Has no fields; every method works only on its arguments and on the report objects passed in.
	/// </summary>
	internal static class PutUserData
	{
        /// <summary>
        /// Picks the earlier of two search results, where a negative value means not found. Both
        /// found gives the smaller, one found gives that one, and neither gives -1. For example,
        /// (7, 3) gives 3, (7, -1) gives 7 and (-1, -1) gives -1.
        /// </summary>
        internal static int MinusKey2(int first, int second)
        {
            if (first >= 0)
            {
                if (second >= 0)
                {
                    return Math.Min(first, second);
                }
                return first;
            }
            else
            {
                if (second >= 0)
                {
                    return second;
                }
            }
            return -1;
        }

        /// <summary>
        /// Appends text from startPos up to, but not including, endPos as a literal part. It then
        /// moves startPos to endPos so the caller's scan resumes there. When the source is rich
        /// text, the piece is rebuilt from it at offset startPos so its font runs follow the
        /// substring; plain strings are stored as string.
        /// </summary>
        private static void AddTextValue(object source, string text, int endPos, ref int startPos, TOneCellValue result)
        {
            object value = text.Substring(startPos, (endPos - startPos));

            TRichString richSource = source as TRichString;
            if (richSource != null)
            {
                value = new TRichString((string)value, richSource, startPos);
            }

            result.MakeParameters(new FlexCel.Core.CielFixture(result, value));
            startPos = endPos;
        }

        /// <summary>
        /// Advances pos to where the current item ends. It stops at a top-level parameter delimiter
        /// while no tag is open, or, with stopAtTagEnd, on the closer that brings tag depth back to
        /// zero, leaving pos on that closer. Otherwise pos ends at text.Length. Parentheses and tag
        /// markers are counted only outside strings, and tag markers only at parenthesis depth
        /// zero.
        /// </summary>
        internal static void BeginCreate(string text, ref int pos, bool stopAtTagEnd)
        {
            int eotLevel = 0;
            int parenLevel = 0;
            bool inString = false;

            while (pos < text.Length)
            {
                // A quote toggles string mode, except that two quotes in a row inside a string are
                // consumed together as one literal quote and leave the string open.
                if (text[pos] == ReportTag.StrQuote)
                {
                    if (!inString)
                    {
                        inString = true;
                    }
                    else
                    {
                        if (pos + 1 < text.Length && text[pos + 1] == ReportTag.StrQuote)
                        {
                            pos++;
                        }
                        else
                        {
                            inString = false;
                        }
                    }
                }
                else if (!inString)
                {
                    if (text[pos] == ReportTag.StrOpenParen)
                    {
                        parenLevel++;
                    }
                    else if (text[pos] == ReportTag.StrCloseParen)
                    {
                        parenLevel--;
                        // A closing parenthesis with no matching opener is reported at its own
                        // position.
                        if (parenLevel < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, text[pos], pos, text);
                    }
                    else if (parenLevel == 0)
                    {
                        // The opener is matched as a whole string at pos, so a nested tag raises
                        // the depth and its closer cannot end the outer tag.
                        if (text.IndexOf(ReportTag.StrOpen, pos, StringComparison.Ordinal) == pos)
                        {
                            eotLevel++;
                        }
                        else if (text.IndexOf(ReportTag.StrClose, pos, StringComparison.Ordinal) == pos && eotLevel > 0)
                        {
                            // A closer counts only while a tag is open; at depth zero it is
                            // treated as ordinary text.
                            eotLevel--;
                            if (eotLevel == 0)
                            {
                                if (stopAtTagEnd)
                                {
                                    break;
                                }
                            }
                            if (eotLevel < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, pos, text);
                        }
                        else if (eotLevel == 0 && text[pos] == ReportTag.ParamDelim)
                        {
                            // A delimiter splits parameters only outside strings, parentheses and
                            // nested tags, so a parameter that is itself a tag with delimiters
                            // stays whole.
                            break;
                        }
                    }
                }
                pos++;
            }
            // Running off the end with an open string, parenthesis or tag is an error; the checks
            // run in that order, so the string case is reported first.
            if (inString) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, text);
            if (parenLevel > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, text);
            if (eotLevel > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, text);
        }

        /// <summary>
        /// Null is passed through. Other values lose one pair of outer quotes only when both the
        /// first and last characters are quotes; anything else is returned untouched.
        /// </summary>
        internal static object SetToolTip(TRichString value)
        {
            if (value == null) return value;

            // A value wrapped in quotes has them removed, so an empty string in quotes gives the
            // empty text.
            if (value.Length >= 2 && value[0] == ReportTag.StrQuote && value[value.Length - 1] == ReportTag.StrQuote)
            {
                return value.Substring(1, value.Length - 2);
            }

            return value;
        }
        /// <summary>
        /// Turns parameter text into a value. A quoted value becomes its inner text with no
        /// conversion, so quoting keeps something that looks like a number as text. Anything else
        /// goes through the workbook's ConvertString, which receives format by reference.
        /// </summary>
        internal static object GetAction(ExcelFile workbook, TRichString value, ref int format)
        {
            if (value.Length >= 2 && value[0] == ReportTag.StrQuote && value[value.Length - 1] == ReportTag.StrQuote)
            {
                return value.Substring(1, value.Length - 2);
            }

            return workbook.ConvertString(value, ref format);
        }

        /// <summary>
        /// Splits tag text into an upper-cased, trimmed name before the first opening parenthesis
        /// and the parameter text inside the outer parentheses. For example, name(x) gives NAME and
        /// x. A tag with no parenthesis gives its whole trimmed text as the name and empty
        /// parameters.
        /// </summary>
        internal static void GetStringToken(TRichString tag, out string tagName, out TRichString tagParams)
        {
            string tagText = tag.ToString();
            int parenPos = tagText.IndexOf(ReportTag.StrOpenParen);
            if (parenPos < 0)
            {
                parenPos = tagText.Length;
            }

            tagName = tagText.Substring(0, parenPos).Trim().ToUpperInvariant();
            tagParams = new TRichString();

            // Parameters are read only when at least one character follows the parenthesis. The
            // rest of the tag, trimmed, must then start with an opening parenthesis and end with a
            // closing one, so text after the closing parenthesis raises a missing-paren error.
            if (parenPos + 1 < tagText.Length)
            {
                tagParams = tag.Substring(parenPos).Trim();
                if (tagParams[0] != ReportTag.StrOpenParen || tagParams[tagParams.Length - 1] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrMissingParen, tagParams);
                tagParams = tagParams.Substring(1, tagParams.Length - 2);
            }
        }

        /// <summary>
        /// Always fills tagName and tagParams, even when the name is not a known tag, because the
        /// caller uses both for its fallback lookups.
        /// </summary>
        private static bool TryGetTag(TRichString tag, out string tagName, out TRichString tagParams, ref TValueType tagType)
		{
			GetStringToken(tag, out tagName, out tagParams);

			return ReportTag.TryGetTag(tagName, out tagType);
		}

        /// <summary>
        /// Requires exactly parameters.Length pieces, raising errors for too few or too many.
        /// </summary>
        internal static void FromInt32(TRichString tag, TRichString paramText, TRichString[] parameters)
        {
            TestUnixEpoch(tag, paramText, parameters, false);
        }

        /// <summary>
        /// Fills each slot with the text up to the next top-level delimiter found by BeginCreate,
        /// then steps pos over the delimiter. If the text runs out before the slots do,
        /// allowMissing returns early and leaves the remaining slots null; otherwise it raises
        /// missing arguments. Text left after the last slot raises too many arguments. With two
        /// slots, the text "a" fills slot one and leaves pos at 2, past the length of 1, so slot
        /// two is missing.
        /// </summary>
        internal static void TestUnixEpoch(TRichString tag, TRichString paramText, TRichString[] parameters, bool allowMissing)
		{
			int pos = 0;

			for (int i = 0; i < parameters.Length; i++)
			{
				int   start = pos;
                BeginCreate(paramText.ToString(), ref pos, false);

				// pos passes the length only when the previous piece reached the end and the
				// delimiter step moved one beyond it; a trailing delimiter instead gives an empty
				// last slot.
				if (pos > paramText.Length) 
				{
                    if (allowMissing) return;
                    FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag);
				}
				parameters[i] = paramText.Substring(start, pos - start);
				pos++;
			}

			if (pos < paramText.Length)
            {
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag); 
            }
		}

		/// <summary>
		/// Splits parameter text at top-level delimiters into as many pieces as it holds. The loop
		/// runs at least once, so empty text yields one empty piece, and a trailing delimiter
		/// yields a trailing empty piece. For a three-character text of a, delimiter, b, it adds
		/// "a" and then "b", and pos ends at 4.
		/// </summary>
		internal static void GlobalIsAlias(TRichString tag, TRichString paramText, List<TRichString> parameters)
		{
			int pos = 0;
			do
			{
				int start = pos;
                BeginCreate(paramText.ToString(), ref pos, false);

				if (pos <= paramText.Length) 
				{
					parameters.Add(paramText.Substring(start, pos - start));
                }

                pos++;

            } while (pos <= paramText.Length);

        }

        /// <summary>
        /// Maps a range type name, compared without case, onto one of four table behaviours used by
        /// the delete-range part. Any other name raises an unknown-range-type error naming the tag.
        /// </summary>
        internal static TableBehaviors CompareUnary(string rangeType, string tag)
        {
            if (string.Equals(rangeType, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return TableBehaviors.ReturnType;
            if (string.Equals(rangeType, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return TableBehaviors.GenderRow;
            if (string.Equals(rangeType, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return TableBehaviors.DataReader;
            if (string.Equals(rangeType, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return TableBehaviors.Default;

            FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, rangeType, tag);
            // Reached only if the error call returns, so the method has a value on every path.
            return TableBehaviors.WriterType;
        }

        /// <summary>
        /// Builds the argument set for a user function call. A function that declares parameter
        /// names needs exactly that many pieces; each piece is converted with GetAction, parsed
        /// with SetupBase and stored under its trimmed declared name. A function with no declared
        /// names accepts only blank parameter text and returns null.
        /// </summary>
        private static Settable GetCallParams(ClassWithArray userFunction, TRichString tag, TRichString paramText, ExcelFile workbook, DebugLogger context, MiniObject band, FlexCelReport report)
        {
            List<TRichString> parameters = new List<TRichString>();
            int format = -1;
            GlobalIsAlias(tag, paramText, parameters);
            Settable result = null;
            if (userFunction.DecimalType != null && userFunction.DecimalType.Length > 0)
            {
                result = new Settable();
                // Because GlobalIsAlias yields one empty piece for empty text, a one-parameter
                // function called with nothing gets an empty argument, while a two-parameter
                // function raises missing arguments.
                if (parameters.Count < userFunction.DecimalType.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag);
                if (parameters.Count > userFunction.DecimalType.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag);

                for (int i = 0; i < userFunction.DecimalType.Length; i++)
                {
                    // The same format variable is passed for every argument, so a format written
                    // while converting one argument is still present for the next.
                    result.Add(userFunction.DecimalType[i].Trim(), SetupBase(GetAction(workbook, parameters[i], ref format), workbook, context, format, band, report));
                }
            }
            else
            {
                if (paramText.Trim().Length > 0)
                {
                    FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag);
                }
            }
            return result;
        }

        /// <summary>
        /// Parses a value with valueOption off; used for nested expressions such as tag parameters
        /// and function bodies.
        /// </summary>
        internal static TOneCellValue SetupBase(object value, ExcelFile workbook, DebugLogger context, int format, MiniObject band, FlexCelReport report)
        {
            return IsInteger(value, workbook, context, format, band, report, false);
        }

        /// <summary>
        /// Builds the parts of one cell value. Non-text values become a single part. Text is walked
        /// from pos 0: literal runs are added through AddTextValue, and each tag is cut out,
        /// identified and turned into a part, after which pos moves past the tag. The do-while
        /// always runs once, so empty text still yields one empty literal part.
        /// </summary>
        internal static TOneCellValue IsInteger(object value, ExcelFile workbook, DebugLogger context, int format, MiniObject band, FlexCelReport report, bool valueOption)
        {
            // Without a report, the detail table and lookup collections stay null, which turns off
            // the tags and lookups that need them.
            PngSerializer detailTable = null;
            if (report != null) detailTable = report.DetailTable;
            BasicTagger noRecurVar = null;
            if (report != null) noRecurVar = report.NoRecurVar;
            RejectOrder fieldMarshal = null;
            if (report != null) fieldMarshal = report.FieldMarshal;
            QueryCommand components = null;
            if (report != null) components = report.Components;
            TOneCellValue result = new TOneCellValue(workbook);
            // The row and column format fields start cleared; only the row and column format tags
            // below set them.
            result.LineMiddle = format;
            result.GitPath = null;
            result.CommandMargin = null;
            result.InputLength = null;
            result.KeywordList = null;
            // Values that are neither plain nor rich strings, such as numbers, are stored whole
            // and never scanned for tags.
            if (!(value is string) && !(value is TRichString))
            {
                result.MakeParameters(new FlexCel.Core.CielFixture(result, value));
                return result;
            }

            string text = value.ToString();

            // A plain string is wrapped so that tags can be cut out with the same rich-text
            // Substring calls.
            TRichString richText = value as TRichString;
            if (richText == null)
            {
                richText = new TRichString(text);
            }

            int pos = 0;

            do
            {
                int openPos = text.IndexOf(ReportTag.StrOpen, pos, StringComparison.Ordinal);
                int closePos = -1;

                // With no closer search, tagStart is the next opener, or -1 when none is left.
                int tagStart = MinusKey2(openPos, closePos);
                // Text before the next tag, or all remaining text when there is none, is emitted
                // first. AddTextValue moves pos to tagStart, so the next pass begins on the
                // opener. With a tag at index 5 and pos 0, this pass emits characters 0 to 4.
                if (tagStart != pos)
                {
                    if (tagStart < 0)
                    {
                        tagStart = text.Length;
                    }

                    AddTextValue(value, text, tagStart, ref pos, result);
                    continue;
                }

                int tagEnd = tagStart;

                int prefixLen = 0;
                int suffixLen = 0;

                if (tagStart == openPos)
                {
                    // BeginCreate leaves tagEnd on the matching closer, skipping over any nested
                    // tags.
                    BeginCreate(text, ref tagEnd, true);
                    suffixLen = 1;
                    prefixLen = ReportTag.StrOpen.Length;
                    // A '#' right after the opener is counted as prefix, so it is left out of the
                    // tag text.
                    if (tagStart + ReportTag.StrOpen.Length < text.Length && text[tagStart + ReportTag.StrOpen.Length] == '#') prefixLen++;
                }
                else
                {
                    tagEnd = text.Length - 1;
                    prefixLen = 2;
                }

                if (tagEnd < 0)
                {
                    AddTextValue(value, text, text.Length, ref pos, result);
                    continue;
                }

                // The tag text runs from the end of the prefix up to, but not including, tagEnd;
                // with suffixLen 1, the length works out to tagEnd minus that start.
                TRichString tag = richText.Substring(pos + prefixLen, tagEnd - (pos + prefixLen) - suffixLen + 1);
                TRichString tagParams = null;
                string TagName = string.Empty;
                TValueType TagType = TValueType.Comment;
                // Known tag names produce a dedicated part; unknown names fall through to the
                // field, variable and function lookups below.
                if (TryGetTag(tag, out TagName, out tagParams, ref TagType))
                {
                    switch (TagType)
                    {
                        // Comment tags add no part, so they leave nothing in the output.
                        case TValueType.Comment:
                            break;

                        case TValueType.IF:
                            result.MakeParameters(MvxException.ExecuteActions(workbook, context, format, band, report, result, tag, tagParams));
                            break;

                        case TValueType.Evaluate:
                            result.MakeParameters(new SqlBlobStorage(tag.ToString(), result, new FlexCel.Core.Traced(tagParams.ToString(), workbook, band, report, context)));
                            break;

                        case TValueType.Equal:
                            result.MakeParameters(VariableSlot.NullString(workbook, context, format, band, report, tag.ToString(), result, tagParams, -1));
                            break;

                        case TValueType.Preprocess:
                            // Only flags the result; no part is added.
                            result.Frequency = true;
                            break;

                        case TValueType.Defined:
                            result.MakeParameters(new LeafBClass(result, tag, tagParams, context, report, band));
                            break;

                        case TValueType.DefinedFormat:
                            // The formatting tags need the report's detail table and add nothing
                            // without one; their parameter text is parsed as a nested value with
                            // format -1.
                            if (detailTable == null) break;
                            int definedFormat = -1;
                            TOneCellValue definedFormatter = SetupBase(tagParams.ToString(), workbook, context, definedFormat, band, report);
                            result.MakeParameters(PropertyTarget.IoCConstruct(tag.ToString(), result, definedFormatter, detailTable));
                            break;

                        case TValueType.FormatCell:
                            if (detailTable == null) break;
                            int cellFormat = -1;
                            TOneCellValue cellFormatter = SetupBase(tagParams.ToString(), workbook, context, cellFormat, band, report);
                            result.MakeParameters(ReplDelegate.ConvertNum(tag.ToString(), result, new CookieParser(detailTable, null, cellFormatter)));
                            break;

                        // Takes one parameter, which must equal the true or false token, compared
                        // without case.
                        case TValueType.Html:
                            TRichString[] paramList1 = new TRichString[1];

                            FromInt32(tag, tagParams, paramList1);
                            bool isHtml = false;
                            if (string.Equals(paramList1[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
                            {
                                isHtml = true;
                            }
                            else
                            {
                                if (!string.Equals(paramList1[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                                {
                                    FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, paramList1[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));
                                }
                            }
                            result.MakeParameters(new Snippet(tag.ToString(), result, isHtml));
                            break;

                        case TValueType.FormatRange:
                            // Needs two parameters, each parsed as its own nested value.
                            if (detailTable == null) break;
                            TRichString[] paramList2 = new TRichString[2];
                            FromInt32(tag, tagParams, paramList2);
                            int rangeFormat = -1;
                            TOneCellValue rangeFormatter1 = SetupBase(paramList2[0].ToString(), workbook, context, rangeFormat, band, report);
                            TOneCellValue rangeFormatter2 = SetupBase(paramList2[1].ToString(), workbook, context, rangeFormat, band, report);
                            result.MakeParameters(new SimpleService(tag.ToString(), result, new CookieParser(detailTable, rangeFormatter1, rangeFormatter2)));
                            break;

                        case TValueType.FormatRow:
                            // Row and column format tags store their formatter and the detail
                            // table on the result's own fields, besides adding a placeholder part.
                            if (detailTable == null) break;
                            int rowFormat = -1;
                            TOneCellValue rowFormatter = SetupBase(tagParams.ToString(), workbook, context, rowFormat, band, report);
                            result.InputLength = rowFormatter;
                            result.GitPath = detailTable;
                            result.MakeParameters(new FlexCel.Core.ChromeNode(tag.ToString(), TagType, -1));
                            break;

                        case TValueType.FormatCol:
                            if (detailTable == null) break;
                            int colFormat = -1;
                            TOneCellValue colFormatter = SetupBase(tagParams.ToString(), workbook, context, colFormat, band, report);
                            result.KeywordList = colFormatter;
                            result.CommandMargin = detailTable;
                            result.MakeParameters(new FlexCel.Core.ChromeNode(tag.ToString(), TagType, -1));
                            break;

                        case TValueType.RowHeight:
                            // Row height reads up to five parameters and column width up to four;
                            // slots that are not given stay null and are passed on that way.
                            TRichString[] paramList3 = new TRichString[5];
                            TestUnixEpoch(tag, tagParams, paramList3, true);
                            result.MakeParameters(new MdbWriter(tag.ToString(), result, paramList3));
                            break;

                        case TValueType.ColumnWidth:
                            TRichString[] paramList4 = new TRichString[4];
                            TestUnixEpoch(tag, tagParams, paramList4, true);
                            result.MakeParameters(new LogEvent(tag.ToString(), result, paramList4));
                            break;

                        case TValueType.AutofitSettings:
                            TRichString[] paramList5 = new TRichString[5];
                            TestUnixEpoch(tag, tagParams, paramList5, true);
                            result.MakeParameters(new LazyInit(tag.ToString(), result, paramList5[0].ToString().Trim(), ResponseStatus.IsAjaxRequest(paramList5[1]).Trim(), ResponseStatus.IsAjaxRequest(paramList5[2]).Trim(), ResponseStatus.IsAjaxRequest(paramList5[3]).Trim(), ResponseStatus.IsAjaxRequest(paramList5[4]).Trim()));
                            break;

                        // Needs two parameters: the range expression, parsed as a nested value,
                        // and the range type, mapped by CompareUnary.
                        case TValueType.DeleteRange:
                            int deleteFormat = -1;
                            TRichString[] paramList6 = new TRichString[2];
                            FromInt32(tag, tagParams, paramList6);
                            result.MakeParameters(new FlexCel.Core.RefSym(tag.ToString(), result, new JsonArray(SetupBase(paramList6[0].ToString(), workbook, context, deleteFormat, band, report), CompareUnary(paramList6[1].ToString(), tag.ToString()))));
                            break;

                        case TValueType.DeleteRow:
                            // A full delete covers columns 1 to Max_Columns + 1; a relative one
                            // covers only the band's NextStatement columns from Left to Right.
                            bool FullDelete = IsFullDelete(tag, tagParams);
                            if (FullDelete) result.MakeParameters(new AbstractParser(tag.ToString(), result, new JObject(0, 1, FlxConsts.Max_Columns + 1)));
                            else result.MakeParameters(new AbstractParser(tag.ToString(), result, new JObject(0, band.NextStatement.Left, band.NextStatement.Right)));
                            break;

                        case TValueType.DeleteCol:
                            // As with rows: a full delete spans rows 1 to Max_Rows + 1, while a
                            // relative one spans the band's rows from Top to Bottom.
                            bool FullDelete2 = IsFullDelete(tag, tagParams);
                            if (FullDelete2) result.MakeParameters(new Bundle(tag.ToString(), result, new InstallBuilder(0, 1, FlxConsts.Max_Rows + 1)));
                            else result.MakeParameters(new Bundle(tag.ToString(), result, new InstallBuilder(0, band.NextStatement.Top, band.NextStatement.Bottom)));
                            break;

                        case TValueType.MergeRange:
                            TRichString[] paramList7 = new TRichString[1]; 
                            FromInt32(tag, tagParams, paramList7);
                            result.MakeParameters(new FlexCel.Core.RestRequest(workbook, context, band, report, tag.ToString(), result, paramList7[0].ToString()));
                            break;

                        case TValueType.Formula:
                            result.MakeParameters(new FlexCel.Core.InstanceOfExpr(tag.ToString(), result));
                            break;

                        case TValueType.Ref:
                            // References take any number of parameters.
                            List<TRichString> refParms = new List<TRichString>();
                            GlobalIsAlias(tag, tagParams, refParms);
                            result.MakeParameters(new Flattening(workbook, result, tag.ToString(), refParms));
                            break;

                        case TValueType.ImgSize:
                            result.MakeParameters(CInt32Id.NormalMode2(workbook, context, band, report, result, tag, tagParams));
                            break;

                        case TValueType.ImgPos:
                            result.MakeParameters(AXmlElement.MaybeType(workbook, context, band, report, result, tag, tagParams));
                            break;

                        case TValueType.ImgFit:
                            result.MakeParameters(LeafProc.SetToZero(workbook, context, band, report, result, tag, tagParams));
                            break;

                        case TValueType.ImgDelete:
                            result.MakeParameters(new BecomeShutdown(ResponseStatus.IsAjaxRequest(tag), result));
                            break;

                        case TValueType.Lookup:
                            result.MakeParameters(HttpCookie.Primitives1(workbook, context, band, report, result, tag, tagParams));
                            break;

                        case TValueType.Array:
                            result.MakeParameters(RuntimeVersion.TestReadString(workbook, context, band, report, result, tag, tagParams));
                            break;

                        case TValueType.Include:
                            // Without a report an include cannot be expanded, so it gets only a
                            // placeholder part.
                            if (report == null) result.MakeParameters(new FlexCel.Core.ChromeNode(tag.ToString(), TagType, -1));
                            else result.MakeParameters(Attendee.TestRgbPercent(workbook, context, band, report, result, tag, tagParams));
                            break;

                        case TValueType.Regex:
                            result.MakeParameters(BulkUpdater.GetResult(workbook, context, format, band, report, result, tag, tagParams));
                            break;

                        case TValueType.HPageBreak:
                            result.MakeParameters(new BenchEngine(tag.ToString(), result));
                            break;

                        case TValueType.VPageBreak:
                            result.MakeParameters(new UnknownOption(tag.ToString(), result));
                            break;

                        case TValueType.AutoPageBreaks:
                            result.MakeParameters(ParamTable.UpdateOpacity(tag, result, tagParams));
                            break;

                        case TValueType.Aggregate:
                            result.MakeParameters(Workspace.ReadCodeWScope(workbook, context, format, result, tag, tagParams, band, report));
                            break;

                        case TValueType.List:
                            result.MakeParameters(SizeOf.IsFlagsEnum(workbook, context, format, result, tag, tagParams, band, report));
                            break;

                        case TValueType.DbValue:
                            result.MakeParameters(WithStatement.ColumnInt64(workbook, context, format, result, tag, tagParams, band, report));
                            break;

                        default:
                            // Other known tag types get a placeholder part holding the tag text
                            // and its type.
                            result.MakeParameters(new FlexCel.Core.ChromeNode(tag.ToString(), TagType, -1));
                            break;
                    }

                    // Moving one past tagEnd skips the closer character that the tag text stopped
                    // before.
                    pos = tagEnd + 1;
                    continue;
                }

                int FontIndex = -1;
                // When the tag's first character starts a rich-text run, that run's font index is
                // passed to the value part; otherwise it stays -1.
                if (tag.RTFRunCount > 0 && (tag.RTFRun(0).FirstChar == 0))
                {
                    FontIndex = tag.RTFRun(0).FontIndex;
                }

                // A tag that contains the data separator and has no parenthesised parameters is a
                // data field reference.
                if (tag.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) >= 0 && tagParams.Length <= 0)
                {
                    result.MakeParameters(HeadResponse.GetRegister(workbook, context, format, result, tag, band, FontIndex, report, valueOption));

                    pos = tagEnd + 1;
                    continue;
                }

                // Variable lookups use the text before the first parameter delimiter, and anything
                // after it serves as a default. TagName from GetStringToken is upper-cased and cut
                // at the parenthesis, so the lookups below use two different keys.
                string TagStr = tag.ToString();
                int CurrentIndex = TagStr.IndexOf(ReportTag.ParamDelim);
                string CanonicalID = CurrentIndex < 0 ? TagStr : TagStr.Substring(0, CurrentIndex);

                // Lookups run in this order: context entries, user functions, report variables,
                // components, then the default. The first match wins.
                if (context.KeyboardId != null && context.KeyboardId.ContainsKey(CanonicalID))
                {
                    result.MakeParameters(new VariableSlot(tag.ToString(), result, context.KeyboardId[CanonicalID], FontIndex));
                }
                else
                {
                    if (fieldMarshal != null && fieldMarshal.ContainsKey(TagName))
                    {
                        // The in-progress set holds the names of functions being expanded; meeting
                        // one again means the function reaches itself.
                        if (context.ModifierNone.ContainsKey(TagName))
                        {
                            FlxMessages.ThrowException(FlxErr.ErrCircularReference, TagName);
                        }

                        // The name stays in the set while the body is parsed, including any nested
                        // calls, and is removed once this part is built.
                        context.ModifierNone.Add(TagName, TagName);
                        ClassWithArray newContext = fieldMarshal[TagName];
                        Settable actualParams = GetCallParams(newContext, tag, tagParams, workbook, context, band, report);

                        // The body is parsed in a new context that shares the in-progress set and
                        // carries this call's arguments.
                        result.MakeParameters(new VariableSlot(tag.ToString(), result, SetupBase(newContext.ProbingMode, workbook, new DebugLogger(context.ModifierNone, actualParams), format, band, report), FontIndex));
                        context.ModifierNone.Remove(TagName);
                    }
                    else
                    {
                        if (noRecurVar != null && noRecurVar.ContainsKey(CanonicalID))
                        {
                            result.MakeParameters(new Exceptions(tag.ToString(), result, noRecurVar[CanonicalID], FontIndex));
                        }
                        else
                        {
                            if (components != null && components.ContainsKey(TagName))
                            {
                                result.MakeParameters(HostControl.TestMapBoolean(workbook, context, band, report, components[TagName], result, tag, tagParams, FontIndex));
                            }
                            else
                            {
                                // With no match, the text after the delimiter is the default and
                                // is converted like a parameter; a tag with no delimiter is
                                // unknown and raises an error.
                                if (CurrentIndex >= 0)
                                {
                                    TRichString s = tag.Substring(CurrentIndex + 1);
                                    result.MakeParameters(new VariableSlot(tag.ToString(), result, SetupBase(GetAction(workbook, s, ref format), workbook, context, format, band, report), FontIndex));
                                }
                                else
                                {
                                    FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, CanonicalID);
                                }
                            }
                        }
                    }
                }

                // The loop ends once pos reaches the text length.
                pos = tagEnd + 1;
            }
            while (pos < text.Length);

            return result;
        }

        /// <summary>
        /// Reads the optional single parameter of a row or column delete, comparing words without
        /// case. Blank text, which GlobalIsAlias still returns as one empty piece, gives true, as
        /// does the full-delete word. The relative word gives false. Any other word raises an error
        /// listing both choices, and more than one parameter raises too many arguments.
        /// </summary>
        private static bool IsFullDelete(TRichString tag, TRichString paramText)
        {
            List<TRichString> range = new List<TRichString>();
            GlobalIsAlias(tag, paramText, range);
            bool fullDelete = true;
            if (range.Count == 1)
            {

                string s = ResponseStatus.IsAjaxRequest(range[0]);
                if (s == null || s.Trim().Length == 0 || string.Equals(s, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
                {
                    fullDelete = true;
                }
                else if (string.Equals(s, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
                {
                    fullDelete = false;
                }
                else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, s, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
            }
            else
            {
                if (range.Count > 1)
                {
                    FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag.ToString()); 
                }
            }
            return fullDelete;
        }
    }
}
#pragma warning restore 1591
