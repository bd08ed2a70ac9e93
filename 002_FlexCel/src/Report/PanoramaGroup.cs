/*
 * Turns a template cell's text into a TOneCellValue made of parts: runs of literal text and tags
 * that open with ReportTag.StrOpen and close with ReportTag.StrClose. LowestSetBit scans the text
 * and uses Ancestors to find where each tag ends, skipping quoted text, parentheses and nested
 * tags. GetMessageById splits a tag into a name and the text inside its parentheses. A known tag
 * name is handled by the switch; any other name is looked up in the cell's table, then the
 * report's JobExecDates, Partition and TypeNamePrefix tables, with database fields as the last
 * resort. Arguments are split at ReportTag.ParamDelim, by BaseTestMethod for any count or by
 * CancelAsync for a fixed count, and each argument goes back through StringifyHtml, so tags can
 * nest.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal static class PanoramaGroup
	{
		/// <summary>
		/// Picks the earlier of two search results where a negative value means "not found": (5,
		/// -1) gives 5, (3, 7) gives 3, and (-1, -1) gives -1.
		/// </summary>
		internal static int ThirdAction(int a, int b)
		{
			if (a < 0) return b < 0 ? -1 : b;
			if (b < 0) return a;
			return Math.Min(a, b);
		}


		/// <summary>
		/// Adds the text from f up to i, not including i, as a literal part and then moves f to i,
		/// so the main loop resumes at the next tag. When the source is rich text, the part is
		/// built from the original TRichString and the offset f.
		/// </summary>
		private static void UseNLog(object oValue, string s, int i, ref int f, TOneCellValue ret)
		{
		  object obj = s.Substring(f, i - f);
			TRichString tr = oValue as TRichString;
			if (tr != null) obj = new TRichString((string)obj, tr, f);
			ret.AddPart(new ConsoleDriver(ret, obj));
			f = i;
		}

		/// <summary>
		/// Moves i forward to the end of the current argument or tag and leaves it on the stopping
		/// character. It stops on a ParamDelim that is outside any parentheses and nested tags.
		/// With findEndChar it stops instead on the StrClose that closes the first StrOpen. If it
		/// finds neither, i ends at s.Length.
		/// </summary>
		internal static void Ancestors(string s, ref int i, bool findEndChar)
		{
			int Brackets = 0;
			int Parenthesis = 0;
			bool InString = false;

			while (i < s.Length)
			{
				// Inside a quoted string a doubled quote is an escaped quote. Skipping the second
				// quote keeps the string open, so delimiters and brackets inside quotes are never
				// counted.
				if (s[i] == ReportTag.StrQuote)
				{
					if (!InString)
						InString = true;
					else if (i + 1 < s.Length && s[i + 1] == ReportTag.StrQuote)
					{
						i++;
					}
					else InString = false;
				}
				else if (!InString)
				{
					if (s[i] == ReportTag.StrOpenParen) Parenthesis++;
					else if (s[i] == ReportTag.StrCloseParen)
					{
						Parenthesis--;
						if (Parenthesis < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, s[i], i, s);
					}
					else if (Parenthesis == 0)
					{
						// StrOpen and StrClose can be longer than one character, so the code
						// checks whether the token starts exactly at i. Tag brackets are counted
						// only outside parentheses, so a delimiter inside a function call's
						// parentheses never splits the arguments.
						if (s.IndexOf(ReportTag.StrOpen, i, StringComparison.Ordinal) == i)
							Brackets++;
						else if (s.IndexOf(ReportTag.StrClose, i, StringComparison.Ordinal) == i && Brackets > 0)
						{
							Brackets--;
							if (Brackets == 0 && findEndChar) break;
							if (Brackets < 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, i, s);
						}
						else if (Brackets == 0 && s[i] == ReportTag.ParamDelim) break;
					}
				}
				i++;
			}

			// All three checks run after the scan, so an unclosed quote, parenthesis or tag is
			// reported for the whole text instead of silently ending an argument.
			if (InString) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, s);
			if (Parenthesis > 0) FlxMessages.ThrowException(FlxErr.ErrMissingParen, s);
			if (Brackets > 0) FlxMessages.ThrowException(FlxErr.ErrMissingEOT, s);
		}

		/// <summary>
		/// Strips one pair of enclosing quotes, so a bare pair of quotes gives the empty text.
		/// </summary>
		internal static TRichString LessThanTest(TRichString trs)
		{
			if (trs == null) return trs;
			if (trs.Length >= 2 && trs[0] == ReportTag.StrQuote && trs[trs.Length - 1] == ReportTag.StrQuote)
				return trs.Substring(1, trs.Length - 2);
			return trs;
		}

		/// <summary>
		/// Quoted text is returned without its quotes and is not converted. Any other text goes to
		/// ExcelFile.ConvertString, which receives FromFont by reference. Callers then pass the
		/// FromFont it leaves as the font argument of StringifyHtml.
		/// </summary>
		internal static object TransformToCss(ExcelFile xls, TRichString trs, ref int FromFont)
		{
			if (trs == null) return null;
			if (trs.Length >= 2 && trs[0] == ReportTag.StrQuote && trs[trs.Length - 1] == ReportTag.StrQuote)
				return trs.Substring(1, trs.Length - 2);

			
			return xls.ConvertString(trs, ref FromFont);
		}


		/// <summary>
		/// Splits "Name (args)" into the name, trimmed and upper-cased ("NAME"), and the text
		/// inside the outer parentheses ("args"). With no parenthesis, the whole text becomes the
		/// name and param is empty.
		/// </summary>
		internal static void GetMessageById(TRichString RefIndex, out string s, out TRichString param)
		{
			string index = RefIndex.ToString();
			int iParen = index.IndexOf(ReportTag.StrOpenParen);
			if (iParen < 0) iParen = index.Length;
			s = index.Substring(0, iParen).Trim().ToUpperInvariant();

			param = new TRichString();

			// "f(" has nothing after its parenthesis, so it only yields the name "F".
			if (iParen + 1 < index.Length)
			{
				param = RefIndex.Substring(iParen).Trim();
				// If anything other than ")" follows the last closing parenthesis, as in "f(x) y",
				// the whole original text becomes the name, without trimming or upper-casing, and
				// the parameter is empty.
				if (param[0] != ReportTag.StrOpenParen || param[param.Length - 1] != ReportTag.StrCloseParen)
				{
					s = index;
					param = new TRichString();
				}
				else
					param = param.Substring(1, param.Length - 2);
			}
		}

		/// <summary>
		/// rTag and rParam are filled whether or not the name is a known tag. The caller uses them
		/// for the variable and expression lookups when this returns false.
		/// </summary>
		private static bool Overwrite(TRichString lIndex, out string rTag, out TRichString rParam, ref TValueType ServerVariables)
		{
			GetMessageById(lIndex, out rTag, out rParam);
			return ReportTag.TryGetTag(rTag, out ServerVariables);
		}

		internal static void DoResolve(TRichString HeadlineCaption, TRichString Title, TRichString[] result)
		{
			CancelAsync(HeadlineCaption, Title, result, false);
		}

		/// <summary>
		/// Fills result with exactly result.Length arguments. For "x&lt;delim&gt;y" and a length of
		/// 2, the first pass stops at index 1 and gives "x"; the second pass starts at 2 and gives
		/// "y". If the text runs out early, CopyCellValue makes it return and leave the remaining
		/// entries null; otherwise it throws. result[0] is always filled, because the first scan
		/// starts at 0 and never passes the end.
		/// </summary>
		internal static void CancelAsync(TRichString HeadlineCaption, TRichString Title, TRichString[] result, bool CopyCellValue)
		{
			int FromChar = 0;

			for (int Params = 0; Params < result.Length; Params++)
			{
				int WriteControlName = FromChar;
				Ancestors(Title.ToString(), ref FromChar, false);

				if (FromChar > Title.Length)
				{
					if (CopyCellValue) return;
					FlxMessages.ThrowException(FlxErr.ErrMissingArgs, HeadlineCaption.ToString());
				}

				result[Params] = Title.Substring(WriteControlName, FromChar - WriteControlName);
				// Skips the delimiter. After the last argument FromChar is Length + 1, and the
				// next pass tests exactly that to detect missing arguments.
				FromChar++;
			}

			// Text left over after the last expected argument means there are too many, so "x;y;z"
			// read into two entries throws.
			if (FromChar < Title.Length)
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, HeadlineCaption.ToString());
		}

		/// <summary>
		/// Splits the parameter text into as many arguments as it holds. Empty text gives one empty
		/// argument, and a trailing delimiter gives an empty last argument, so Params always ends
		/// with at least one entry.
		/// </summary>
		internal static void BaseTestMethod(TRichString Text, TRichString AlternativeTextRun, List<TRichString> Params)
		{
			int FromChar = 0;

			do
			{
				int WriteControlName = FromChar;
				Ancestors(AlternativeTextRun.ToString(), ref FromChar, false);
				if (FromChar <= AlternativeTextRun.Length)
					Params.Add(AlternativeTextRun.Substring(WriteControlName, FromChar - WriteControlName));

				FromChar++;
			} while (FromChar <= AlternativeTextRun.Length);
		}

		/// <summary>
		/// Maps a range-type word, compared without regard to case, to one of four FragmentEffect
		/// values. An unknown word throws, naming both the word and the tag.
		/// </summary>
		internal static FragmentEffect TryRead(string dimAsString, string keyName)
		{
			if (string.Equals(dimAsString, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase)) return FragmentEffect.SubFactories;
			if (string.Equals(dimAsString, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase)) return FragmentEffect.FirstEvent;
			if (string.Equals(dimAsString, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase)) return FragmentEffect.RelatedFinder;
			if (string.Equals(dimAsString, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase)) return FragmentEffect.Collapsed;

			FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, dimAsString, keyName);
			return FragmentEffect.VimDataImpl;
		}

		/// <summary>
		/// Builds the name-to-value table for a JobExecDates entry that declares parameter names.
		/// The number of arguments must match the declared names exactly. Each argument is
		/// converted and stored under its trimmed name. When the entry declares no names, any
		/// non-blank argument text is an error, and the result is null.
		/// </summary>
		private static PlainScript IsCorrupt(ModelBind va, TRichString LabelName, TRichString source, ExcelFile xls, MetroImage cells, Charge PropName, FlexCelReport report)
		{
			List<TRichString> Params = new List<TRichString>();
			int FromFont = -1;
			BaseTestMethod(LabelName, source, Params);
			PlainScript arrayTranslation = null;

			if (va.Implementation != null && va.Implementation.Length != 0)
			{
				arrayTranslation = new PlainScript();
				if (Params.Count < va.Implementation.Length) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, LabelName.ToString());
				if (Params.Count > va.Implementation.Length) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, LabelName.ToString());

				for (int i = 0; i < va.Implementation.Length; i++)
				{
					// C# evaluates arguments from left to right, so StringifyHtml reads the
					// FromFont that TransformToCss has just set for this argument.
					arrayTranslation.Add(va.Implementation[i].Trim(), StringifyHtml(TransformToCss(xls, Params[i], ref FromFont), xls, cells, FromFont, PropName, report));
				}
			}
			else if (source.Trim().Length > 0)
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, LabelName);

			return arrayTranslation;
		}

		internal static TOneCellValue StringifyHtml(object oValue, ExcelFile xls, MetroImage cells, int c, Charge PropName, FlexCelReport report)
		{
			return LowestSetBit(oValue, xls, cells, c, PropName, report, false, 0, 0);
		}

		/// <summary>
		/// This is the main parser. lower is passed on only to database-field parts. W and V are
		/// passed on only to the format and delete-range objects.
		/// </summary>
		internal static TOneCellValue LowestSetBit(object oValue, ExcelFile xls, MetroImage cells, int c, Charge PropName, FlexCelReport report,
			bool lower, int W, int V)
		{
			// Each of these tables stays null when there is no report, and then its step in the
			// name lookup below is skipped.
			TraceTarget variablesTable = null;
            if (report != null) variablesTable = report.Partition;
			XXHashUnsafe cachedValues = null;
			if (report != null) cachedValues = report.JobExecDates;
			QuartzServer safeMethods = null;
			if (report != null) safeMethods = report.TypeNamePrefix;

			TOneCellValue ret = new TOneCellValue(xls);

			// The format fields are reset on every new value. A FormatRow or FormatCol tag later
			// in the text fills them.
			ret.InvoicePayment = c;
			ret.FirstPunct = new IsExpression(null, null);
			ret.ElementResult = new IsExpression(null, null);
			ret.NewProxy = null;
			ret.TestChunk = null;
			ret.WasContentSet = null;
			ret.SetProperty = null;

			// A value that is neither a string nor rich text is not parsed. It becomes a single
			// part as it is.
			if (!(oValue is string) && !(oValue is TRichString))
			{
				ret.AddPart(new ConsoleDriver(ret, oValue));
				return ret;
			}

			string s = oValue.ToString();
			TRichString trs = oValue as TRichString;
			if (trs == null) trs = new TRichString(s);

			int FromChar = 0;
			do
			{
				int BraceAndBracket = s.IndexOf(ReportTag.StrOpen, FromChar, StringComparison.Ordinal);
				int Bracket = -1;
				int StartTag = ThirdAction(BraceAndBracket, Bracket);

				// Literal text comes before the next tag, or there is no tag left, in which case
				// StartTag becomes s.Length. An empty string therefore yields one empty literal
				// part. The continue in this do-while loop jumps to the loop condition, so the
				// scan either ends or reaches the tag.
				if (StartTag != FromChar)
				{
					if (StartTag < 0) StartTag = s.Length;
					UseNLog(oValue, s, StartTag, ref FromChar, ret);
					continue;
				}

				int EndTag = StartTag;
				int IdSkip = 0;
				int diff = 0;

				// Ancestors leaves EndTag on the closing StrClose. With diff = 1, the tag text
				// runs from after the opener to the character just before EndTag. A '#' right
				// after the opener is skipped too.
				if (StartTag == BraceAndBracket)
				{
					Ancestors(s, ref EndTag, true);
					diff = 1;
					IdSkip = ReportTag.StrOpen.Length;
					if ((StartTag + ReportTag.StrOpen.Length < s.Length) && (s[StartTag + ReportTag.StrOpen.Length] == '#'))
						IdSkip++;
				}
				else
				{
					EndTag = s.Length - 1;
					IdSkip = 2;
				}

				if (EndTag >= 0)
				{
					TRichString tag = trs.Substring(FromChar + IdSkip, EndTag - (FromChar + IdSkip) - diff + 1);

					TRichString param = null;
					string exTag = string.Empty;
					TValueType tv = TValueType.Comment;

					// tv arrives as Comment; Overwrite replaces it only when the name is a known
					// tag.
					if (Overwrite(tag, out exTag, out param, ref tv))
					{
						switch (tv)
						{
							// Comment tags produce no part, so they vanish from the output.
							case TValueType.Comment:
								break;

							case TValueType.IF:
								ret.AddPart(ChromeBehavior.SaveList(xls, cells, c, PropName, report, ret, tag, param));
								break;

							case TValueType.IFS:
								ret.AddPart(ChildDto.ToRoute(xls, cells, c, PropName, report, ret, tag, param));
								break;

							case TValueType.SWITCH:
								ret.AddPart(OAuthType.IsUsingLine(xls, cells, c, PropName, report, ret, tag, param));
								break;

							case TValueType.Evaluate:
								ret.AddPart(HardLinkCopy.AddNonceRow(tag.ToString(), param, ret, xls, PropName, report, cells));
								break;

							case TValueType.Equal:
								ret.AddPart(MvxApplicable.OnCollapsing(xls, cells, c, PropName, report, tag.ToString(), ret, param, -1));
								break;

							case TValueType.Preprocess:
								// Preprocess only sets a flag on the value and adds no part.
								ret.ErrorPages = true;
								break;

							case TValueType.Defined:
								ret.AddPart(new SystemMessage(ret, tag, param, cells, report, PropName));
								break;

							// This case and the four Format cases that follow add nothing when
							// there is no report. In them, the first argument is converted from
							// its plain string, so its rich formatting is dropped. Any remaining
							// arguments go through GetLanguage.
							case TValueType.DefinedFormat:
								if (report != null)
								{
									int FromFont = -1;
									TOneCellValue cValue = StringifyHtml(param.ToString(), xls, cells, FromFont, PropName, report);
									IsExpression parsedVarName = new IsExpression(report.BaseCommitRev, report.TagWrap);

									ret.AddPart(TypeNameKey.CreateRSA(tag.ToString(), ret, cValue, parsedVarName));
								}
								break;

							case TValueType.FormatCell:
								if (report != null)
								{
									List<TRichString> Params = new List<TRichString>();
									BaseTestMethod(tag, param, Params);
									if (Params.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag.ToString());

									int FromFont = -1;
									TOneCellValue cValue = StringifyHtml(Params[0].ToString(), xls, cells, FromFont, PropName, report);
									TOneCellValue[] expression = GetLanguage(xls, cells, PropName, report, Params, 1);

									IsExpression parsedVarName = new IsExpression(report.BaseCommitRev, report.TagWrap);
									ret.AddPart(DoubleClass.GetEncodedPath(tag.ToString(), ret, new ThreadSym32(parsedVarName, null, cValue, expression, W, V)));
								}
								break;

							case TValueType.Html:
								// Exactly one argument is expected. It must match the formula
								// tokens for true or false, compared without regard to case.
								TRichString[] ctlParamResult = new TRichString[1];
								DoResolve(tag, param, ctlParamResult);
								bool htmlMode = false;
								if (string.Equals(ctlParamResult[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) htmlMode = true;
								else if (string.Equals(ctlParamResult[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) htmlMode = false;
								else
								{
									FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, ctlParamResult[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));
								}
								ret.AddPart(new FlexCel.Core.BinderWrapper(tag.ToString(), ret, htmlMode));
								break;

							case TValueType.FormatRange:
								if (report != null)
								{
									List<TRichString> Params = new List<TRichString>();
									BaseTestMethod(tag, param, Params);
									if (Params.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag.ToString());

									int FromFont = -1;
									TOneCellValue cValue1 = StringifyHtml(Params[0].ToString(), xls, cells, FromFont, PropName, report);
									TOneCellValue cValue2 = StringifyHtml(Params[1].ToString(), xls, cells, FromFont, PropName, report);
									TOneCellValue[] expression = GetLanguage(xls, cells, PropName, report, Params, 2);

									IsExpression parsedVarName = new IsExpression(report.BaseCommitRev, report.TagWrap);
									ret.AddPart(new FieldsSample(tag.ToString(), ret, new ThreadSym32(parsedVarName, cValue1, cValue2, expression, W, V)));
								}
								break;

							case TValueType.FormatRow:
								if (report != null)
								{
									List<TRichString> Params = new List<TRichString>();
									BaseTestMethod(tag, param, Params);
									if (Params.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag.ToString());

									int FromFont = -1;
									TOneCellValue cValue = StringifyHtml(Params[0].ToString(), xls, cells, FromFont, PropName, report);
									// FormatRow stores its values on ret instead of in a part. The
									// EnumSerializer part only marks the tag's position in the
									// text.
									ret.NewProxy = cValue;
									ret.WasContentSet = GetLanguage(xls, cells, PropName, report, Params, 1);

									IsExpression parsedVarName = new IsExpression(report.BaseCommitRev, report.TagWrap);
									ret.FirstPunct = parsedVarName;

									ret.AddPart(new EnumSerializer(tag.ToString(), tv, -1));
								}
								break;

							case TValueType.FormatCol:
								if (report != null)
								{
									List<TRichString> Params = new List<TRichString>();
									BaseTestMethod(tag, param, Params);
									if (Params.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag.ToString());

									int FromFont = -1;
									TOneCellValue cValue = StringifyHtml(Params[0].ToString(), xls, cells, FromFont, PropName, report);
									ret.TestChunk = cValue;
									ret.SetProperty = GetLanguage(xls, cells, PropName, report, Params, 1);

									IsExpression parsedVarName = new IsExpression(report.BaseCommitRev, report.TagWrap);
									ret.ElementResult = parsedVarName;

									ret.AddPart(new EnumSerializer(tag.ToString(), tv, -1));
								}
								break;

							case TValueType.RowHeight:
								// These three tags accept up to five arguments and tolerate fewer,
								// because CopyCellValue is true; unfilled entries stay null.
								TRichString[] rHParamResult = new TRichString[5];
								CancelAsync(tag, param, rHParamResult, true);
								ret.AddPart(new GeocodePoint(tag.ToString(), ret, rHParamResult, xls, cells, PropName, report));
								break;

							case TValueType.ColumnWidth:
								TRichString[] cWParamResult = new TRichString[5];
								CancelAsync(tag, param, cWParamResult, true);
								ret.AddPart(new FlexCel.Core.TFunctionAndCache(tag.ToString(), ret, cWParamResult, xls, cells, PropName, report));
								break;

							case TValueType.AutofitSettings:
								TRichString[] autofitParamResult = new TRichString[5];
								CancelAsync(tag, param, autofitParamResult, true);
								ret.AddPart(new HttpParameter(tag.ToString(), ret,
									autofitParamResult[0].ToString().Trim(),
									FlexCel.Core.RavenSnapshot.AssertHelper(autofitParamResult[1]).Trim(),
									FlexCel.Core.RavenSnapshot.AssertHelper(autofitParamResult[2]).Trim(),
									FlexCel.Core.RavenSnapshot.AssertHelper(autofitParamResult[3]).Trim(),
									FlexCel.Core.RavenSnapshot.AssertHelper(autofitParamResult[4]).Trim()));
								break;

							case TValueType.DeleteRange:
								int FromFont1 = -1;
								// DeleteRange needs exactly two arguments: the range to delete and
								// a range-type word that TryRead reads.
								TRichString[] delRngParamRes = new TRichString[2];
								DoResolve(tag, param, delRngParamRes);
								ret.AddPart(new TypeOfPattern(tag.ToString(), ret, new UpsertCommand(StringifyHtml(delRngParamRes[0].ToString(), xls, cells, FromFont1, PropName, report),
									TryRead(delRngParamRes[1].ToString(), tag.ToString()), W, V)));
								break;

							case TValueType.DeleteRow:
								// In full mode the span goes from 1 to FlxConsts.Max_Columns + 1.
								// In relative mode it comes from the current PropName.Iterations
								// Left and Right. DeleteCol below does the same with rows and Top
								// and Bottom.
								if (CommandMode1(tag, param))
									ret.AddPart(new Associative(tag.ToString(), ret, new MongoServer(0, 1, FlxConsts.Max_Columns + 1, 0)));
								else
									ret.AddPart(new Associative(tag.ToString(), ret, new MongoServer(0, PropName.Iterations.Left, PropName.Iterations.Right, 0)));
								break;

							case TValueType.DeleteCol:
								if (CommandMode1(tag, param))
									ret.AddPart(new CompileAsset(tag.ToString(), ret, new ElementAuto(0, 1, FlxConsts.Max_Rows + 1, 0)));
								else
									ret.AddPart(new CompileAsset(tag.ToString(), ret, new ElementAuto(0, PropName.Iterations.Top, PropName.Iterations.Bottom, 0)));
								break;

							case TValueType.MergeRange:
								TRichString[] mRParamResult = new TRichString[1];
								DoResolve(tag, param, mRParamResult);
								ret.AddPart(new Topics(xls, cells, PropName, report, tag.ToString(), ret, mRParamResult[0].ToString()));
								break;

							case TValueType.Formula:
								ret.AddPart(new NodeReplaced(tag.ToString(), ret));
								break;

							case TValueType.Ref:
								List<TRichString> arrayParams = new List<TRichString>();
								BaseTestMethod(tag, param, arrayParams);
								ret.AddPart(new SetState(xls, ret, tag.ToString(), arrayParams));
								break;

							case TValueType.ImgSize:
								ret.AddPart(AdoOptions.WordFromBlank(xls, cells, PropName, report, ret, tag, param));
								break;

							case TValueType.ImgPos:
								ret.AddPart(PdbScope.GetLineNumber(xls, cells, PropName, report, ret, tag, param));
								break;

							case TValueType.ImgFit:
								ret.AddPart(DarkenBlendOp.ReadTypeName(xls, cells, PropName, report, ret, tag, param));
								break;

							case TValueType.ImgDelete:
								ret.AddPart(new InputKind(FlexCel.Core.RavenSnapshot.AssertHelper(tag), ret));
								break;

							case TValueType.Lookup:
								ret.AddPart(CustomMod.DoImpersonate(xls, cells, PropName, report, ret, tag, param));
								break;

							case TValueType.Array:
								ret.AddPart(AspHelper.GetKeyMapping1(xls, cells, PropName, report, ret, tag, param));
								break;

							case TValueType.Include:
								// Without a report, Include degrades to a placeholder part instead
								// of failing.
								if (report != null)
									ret.AddPart(CircleBrush.TestHsl(xls, cells, PropName, report, ret, tag, param));
								else
									ret.AddPart(new EnumSerializer(tag.ToString(), tv, -1));
								break;

							case TValueType.Regex:
								ret.AddPart(MethodDefSig.TestPolygon2D(xls, cells, c, PropName, report, ret, tag, param));
								break;

							case TValueType.HPageBreak:
								ret.AddPart(new CountedTagger(tag.ToString(), ret));
								break;

							case TValueType.VPageBreak:
								ret.AddPart(new ProcessHelper(tag.ToString(), ret));
								break;

							case TValueType.AutoPageBreaks:
								ret.AddPart(Base64Helpers.Test2142(tag, ret, param));
								break;

							case TValueType.Aggregate:
								ret.AddPart(ArgReader.IntFromYaml(xls, cells, c, ret, tag, param, PropName, report));
								break;

							case TValueType.List:
								ret.AddPart(LeafNestTypeEx.BindWhere(xls, cells, c, ret, tag, param, PropName, report));
								break;

							case TValueType.DbValue:
								ret.AddPart(BlobProperties.TestLength9(xls, cells, c, ret, tag, param, PropName, report));
								break;

							// Any other known tag becomes a placeholder part that records its tag
							// type.
							default:
								ret.AddPart(new EnumSerializer(tag.ToString(), tv, -1));
								break;
						}
					}
					else
					{
						int mergedFont = -1;
						// The value keeps the font of the first rich-text run, but only when that
						// run starts at the tag's first character; otherwise mergedFont stays -1.
						if (tag.RTFRunCount > 0 && tag.RTFRun(0).FirstChar == 0) mergedFont = tag.RTFRun(0).FontIndex;

						int dbIndex = tag.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
						// A name without DbSeparator, or any name followed by parentheses, goes
						// through the lookup chain. A bare name with a separator goes straight to
						// the database-field lookup.
						if (dbIndex == -1 || param.Length > 0)
						{
							string str = exTag;
							int iParam = str.IndexOf(ReportTag.ParamDelim);
							// Only the part before the first ParamDelim is looked up. Any text
							// after the delimiter serves as a fallback value further below.
							// Lookups use the name as GetMessageById left it.
							string simplerExTag = iParam < 0 ? str : str.Substring(0, iParam);

							if (cells.EndConstructor != null && cells.EndConstructor.ContainsKey(simplerExTag))
								ret.AddPart(new MvxApplicable(tag.ToString(), ret, cells.EndConstructor[simplerExTag], mergedFont));
							else if (cachedValues != null && cachedValues.ContainsKey(simplerExTag))
							{
								// CloseTypes counts how deeply expressions are nested while each
								// body is parsed. Going over report.ExpressionRecursionLimit is
								// reported as a circular reference. Here report is never null,
								// because cachedValues comes from it.
								cells.CloseTypes++;

								if (cells.CloseTypes > report.ExpressionRecursionLimit)
									FlxMessages.ThrowException(FlxErr.ErrCircularReference, simplerExTag);

								ModelBind sourceTableInfo = cachedValues[simplerExTag];
								PlainScript VarTable = IsCorrupt(sourceTableInfo, tag, param, xls, cells, PropName, report);

								ret.AddPart(new MvxApplicable(tag.ToString(), ret,
									StringifyHtml(sourceTableInfo.EnglishOnly, xls, new MetroImage(cells.CloseTypes, VarTable), c, PropName, report), mergedFont));

								cells.CloseTypes--;
							}
							else if (variablesTable != null && variablesTable.ContainsKey(simplerExTag))
								ret.AddPart(new FromDateTime(tag.ToString(), ret, variablesTable[simplerExTag], mergedFont));
							else if (safeMethods != null && safeMethods.ContainsKey(simplerExTag))
							{
								ret.AddPart(ContainsASrc.ReadXmlString(xls, cells, PropName, report, safeMethods[simplerExTag], ret, tag, param, mergedFont));
							}
							else if (iParam >= 0)
							{
                                TRichString valStr = tag.Substring(iParam + 1);
								ret.AddPart(new MvxApplicable(tag.ToString(CultureInfo.InvariantCulture), ret, StringifyHtml(TransformToCss(xls, valStr, ref c), xls, cells, c, PropName, report), mergedFont));
							}
							else if (dbIndex > 0)
								ret.AddPart(PrivateSetter.IsCoreTable(xls, cells, c, ret, tag, PropName, mergedFont, report, lower));
							else
								FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, simplerExTag);
						}
						else
							ret.AddPart(PrivateSetter.IsCoreTable(xls, cells, c, ret, tag, PropName, mergedFont, report, lower));

					}

					// Scanning resumes at the character after the tag's closing character.
					FromChar = EndTag + 1;
				}
				else
					UseNLog(oValue, s, s.Length, ref FromChar, ret);
			}
			while (FromChar < s.Length);

			return ret;
		}

		/// <summary>
		/// Converts the arguments from index skipFirst on. Callers first check that there are at
		/// least skipFirst arguments. FromFont is not reset between arguments, so a font set while
		/// converting one argument carries over to the next.
		/// </summary>
		private static TOneCellValue[] GetLanguage(ExcelFile xls, MetroImage cells, Charge PropName, FlexCelReport report, List<TRichString> Params, int skipFirst)
		{
			TOneCellValue[] expression = new TOneCellValue[Params.Count - skipFirst];
			int FromFont = -1;

			for (int i = 0; i < expression.Length; i++)
				expression[i] = StringifyHtml(TransformToCss(xls, Params[i + skipFirst], ref FromFont), xls, cells, FromFont, PropName, report);
			return expression;
		}

		/// <summary>
		/// Returns true for full deletion and false for relative deletion. Because BaseTestMethod
		/// always yields at least one argument, missing or blank text counts as full.
		/// </summary>
		private static bool CommandMode1(TRichString tag, TRichString param)
		{
			List<TRichString> Params = new List<TRichString>();
			BaseTestMethod(tag, param, Params);

			bool deleteMode = true;
			if (Params.Count == 1)
			{
				string delType = FlexCel.Core.RavenSnapshot.AssertHelper(Params[0]);
				// A blank value or StrFullDelete selects full mode and StrRelativeDelete selects
				// relative mode, compared without regard to case. Any other word throws, listing
				// both accepted words.
				if (delType == null || delType.Trim().Length == 0 || string.Equals(delType, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
					deleteMode = true;
				else if (string.Equals(delType, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
					deleteMode = false;
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, delType, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
				}
			}
			else if (Params.Count > 1) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag.ToString());
			return deleteMode;
		}
	}
}
