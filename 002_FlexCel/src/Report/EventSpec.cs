/*
 * Parses report template cell text into a TOneCellValue made of literal pieces and tag nodes.
 * FromDocument walks the text and sends plain stretches to DeleteImpl. For each tag it finds the
 * end with FromServiceXml and splits the body into keyword and parameters with MakeNullable. It
 * then either builds the node for a known tag or looks the name up in Dispatched.UriRouter, the
 * report's dictionaries and data fields. Parameters are split by HasBounds or GetFirstLine, which
 * also use FromServiceXml, so delimiters inside quotes, parentheses or nested tags don't split
 * them. Nested values are parsed recursively through Polygon, with Dispatched.SemErr shared across
 * that recursion to catch user functions that use themselves.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal static class EventSpec
	{
		#region Private methods
		/// <summary>
		/// Combines two candidate positions where a negative value means not found. It gives the
		/// smaller when both are found, the found one otherwise, and -1 when neither is. For
		/// example (7, 3) gives 3, (7, -1) gives 7 and (-1, -1) gives -1.
		/// </summary>
		internal static int ResetTitle(int Conventions, int OptionalInt)
		{
			if (Conventions >= 0)
			{
				if (OptionalInt >= 0)
				{
					return Math.Min(Conventions, OptionalInt);
				}
				return Conventions;
			}
			if (OptionalInt >= 0)
			{
				return OptionalInt;
			}
			return -1;
		}

		/// <summary>
		/// Appends the plain text from ExtentHeight up to, but not including, RuntimeValue to
		/// Numeric as one LinearRetry piece, then moves ExtentHeight to RuntimeValue so the
		/// caller's scan resumes there. When the source is a TRichString, the piece is rebuilt as a
		/// TRichString that takes the source's formatting from offset ExtentHeight, so font runs
		/// carry over; a plain string source gives a plain substring.
		/// </summary>
		private static void DeleteImpl(object SourceIds, string EndLine, int RuntimeValue,
			ref int ExtentHeight, TOneCellValue Numeric)
		{
			object sub = EndLine.Substring(ExtentHeight, RuntimeValue - ExtentHeight);
			TRichString trich = SourceIds as TRichString;
			if (trich != null)
			{
				sub = new TRichString(sub.ToString(), trich, ExtentHeight);
			}

			Numeric.GetProtocol(new LinearRetry(Numeric, sub));
			// Must come after the substring and the rich-text copy, which both read the old start.
			ExtentHeight = RuntimeValue;
		}

		/// <summary>
		/// Advances ParentElement to the end of the current argument or tag. Quoted text is
		/// skipped, parentheses are counted, and tag open and close markers are counted only
		/// outside parentheses. The scan stops on a parameter delimiter found outside quotes,
		/// parentheses and tags, or, when DarkColor is set, on the close marker that brings the tag
		/// depth back to zero. ParentElement is then left on the delimiter or on the first char of
		/// that marker. Otherwise the scan runs to TimeMinutes.Length and reports any open string,
		/// parenthesis or tag.
		/// </summary>
		internal static void FromServiceXml(string TimeMinutes, ref int ParentElement, bool DarkColor)
		{
			// A semicolon or equal can be temporariliy disabled by placing it in ().
			Int32 nInBrackets = 0;
			// A semicolon can be temporarily disabled by using { } brackets.
			Int32 nInSquare = 0;
			// Strings are disabled in quotes.
			bool inString = false;


			while (ParentElement < TimeMinutes.Length)
			{
				// Quote handling comes first, so parentheses, markers and delimiters inside a
				// quoted string are ignored.
				if (TimeMinutes[ParentElement] == ReportTag.StrQuote)
				{
					// Inside a string, two quotes in a row stand for one literal quote: the index
					// steps over the second and the string stays open, while a single quote closes
					// it.
					if (!inString)
					{
						inString = true;
					}
					else
						if (ParentElement + 1 < TimeMinutes.Length && TimeMinutes[ParentElement + 1] == ReportTag.StrQuote)
							ParentElement++;
						else
							inString = false;
				}
				else if (!inString)
				{
					if (TimeMinutes[ParentElement] == ReportTag.StrOpenParen)
					{
						nInBrackets++;
					}
					else if (TimeMinutes[ParentElement] == ReportTag.StrCloseParen)
					{
						nInBrackets--;
						// A close paren with no matching open one is an error at once, without
						// waiting for the end of the text.
						if (nInBrackets < 0)
						{
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, TimeMinutes[ParentElement], ParentElement, TimeMinutes);
						}
					}
					else if (nInBrackets == 0)
					{
						// IndexOf at the current position returning that same position means the
						// marker starts exactly here.
						if (TimeMinutes.IndexOf(ReportTag.StrOpen, ParentElement, StringComparison.Ordinal) == ParentElement)
						{
							nInSquare++;
						}
						else if (TimeMinutes.IndexOf(ReportTag.StrClose, ParentElement, StringComparison.Ordinal) == ParentElement
							     && nInSquare > 0)
						{
							// A close marker only counts while a tag is open; with no open tag it
							// falls through to the delimiter check below like any other char.
							nInSquare--;
							// With DarkColor set the scan ends on the outermost close marker;
							// argument splitters pass false and go on to the next delimiter.
							if (nInSquare == 0 & DarkColor)
							{
								return;
							}
							if (nInSquare < 0)
							{
								FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ReportTag.StrClose, ParentElement, TimeMinutes);
							}
						}
						else if (nInSquare == 0 && TimeMinutes[ParentElement] == ReportTag.ParamDelim)
						{
							// A delimiter at top level ends the argument; ParentElement stays on
							// it and callers step over it themselves.
							return;
						}
					}
				}
				ParentElement++;
			}

			// Reaching the end is normal for the last argument, so only unbalanced quotes,
			// parentheses or tags are errors here.
			if (inString)
			{
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, TimeMinutes);
			}
			if (nInBrackets > 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, TimeMinutes);
			}
			if (nInSquare > 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrMissingEOT, TimeMinutes);
			}
		}


		/// <summary>
		/// Strips one pair of surrounding quotes, so an empty quoted string gives the empty text.
		/// </summary>
		internal static TRichString ToObject(TRichString ContextInfo)
		{
			// Null comes back as null; text shorter than two chars or not quoted at both ends is
			// returned unchanged.
			if (ContextInfo == null) return ContextInfo;
			if (ContextInfo.Length >= 2 && ContextInfo[0] == ReportTag.StrQuote && ContextInfo[ContextInfo.Length - 1] == ReportTag.StrQuote)
			{
				return ContextInfo.Substring(1, ContextInfo.Length - 2);
			}

			return ContextInfo;
		}

		/// <summary>
		/// Turns an argument's text into a value. Quoted text gives its inner text as a TRichString
		/// with no conversion. Other text goes to the workbook's ConvertString, which takes Trigger
		/// by ref and may change it; callers pass that value on as the index argument of Polygon.
		/// Null gives null.
		/// </summary>
		internal static object FromRgbColor(ExcelFile Unique, TRichString RestartMessage, ref int Trigger)
		{
			if (RestartMessage == null) return null;
			if (RestartMessage.Length >= 2 && RestartMessage[0] == ReportTag.StrQuote && RestartMessage[RestartMessage.Length - 1] == ReportTag.StrQuote)
			{
				return RestartMessage.Substring(1, RestartMessage.Length - 2);
			}
			return Unique.ConvertString(RestartMessage, ref Trigger);
		}

		/// <summary>
		/// Splits tag text into a keyword and its parameter text. The keyword is the text before
		/// the first open paren, trimmed and upper-cased, and the parameters lie between that paren
		/// and the final close paren. For example "if(x)" gives "IF" and "x", and "now" gives "NOW"
		/// with empty parameters.
		/// </summary>
		internal static void MakeNullable(TRichString SmallInteger, out string CompletedTask, out TRichString LibraryVersion)
		{
			string s = SmallInteger.ToString();
			int i = s.IndexOf(ReportTag.StrOpenParen);
			// With no paren the whole text is the keyword.
			if (i < 0) i = s.Length;

			CompletedTask = s.Substring(0, i).Trim().ToUpperInvariant();

			LibraryVersion = new TRichString();
			// An open paren as the very last char leaves the parameters empty, so "NAME(" gives
			// the keyword "NAME".
			if (i + 1 < s.Length)
			{
				LibraryVersion = SmallInteger.Substring(i).Trim();
				// The trimmed tail always starts with the paren found above, so this rejects text
				// that goes on after the close paren, such as "f(x)y". Then the keyword is the
				// whole untrimmed text, not upper-cased, and there are no parameters.
				if (LibraryVersion[0] != ReportTag.StrOpenParen || LibraryVersion[LibraryVersion.Length - 1] != ReportTag.StrCloseParen)
				{
					CompletedTask = s;
					LibraryVersion = new TRichString();
					return;
				}

				LibraryVersion = LibraryVersion.Substring(1, LibraryVersion.Length - 2);
			}
		}

		/// <summary>
		/// Parses the tag text, then reports whether the keyword names a built-in tag. On true,
		/// AccelGroup holds the tag's type. The keyword and parameters come back either way, for
		/// the name lookups in FromDocument.
		/// </summary>
		private static bool AddTerminal(TRichString ReplaceBanner, out string HoistedReturn, out TRichString MapPath, ref TValueType AccelGroup)
		{
			MakeNullable(ReplaceBanner, out HoistedReturn, out MapPath);
			return ReportTag.TryGetTag(HoistedReturn, out AccelGroup);
		}

		/// <summary>
		/// Strict split: the argument count must equal KeyFile.Length exactly, else an error is
		/// raised.
		/// </summary>
		internal static void OnAnyFailure(TRichString BaseDirectory, TRichString Regular, TRichString[] KeyFile)
		{
			HasBounds(BaseDirectory, Regular, KeyFile, false);
		}

		/// <summary>
		/// Fills IsEditing with consecutive arguments of SitePrecedence, one per slot. Fewer
		/// arguments than slots raise a missing-args error, unless DayEntryHTML is set; then the
		/// later slots are left as they were, which is null for a new array. Text left over after
		/// the last slot raises a too-many-args error. For "a" with three slots and DayEntryHTML
		/// set, slot 0 is "a" and slots 1 and 2 stay untouched.
		/// </summary>
		internal static void HasBounds(TRichString LoggerOrdinal, TRichString SitePrecedence, TRichString[] IsEditing, bool DayEntryHTML)
		{
			int i = 0;
			for (int j = 0; j < IsEditing.Length; j++)
			{
				int from = i;

				FromServiceXml(SitePrecedence.ToString(), ref i, false);
				// FromServiceXml never moves past the end, so i exceeds the length only when the
				// previous argument ended at the end and the skip below stepped one past it. Slot
				// 0 is therefore always filled, even for empty text.
				if (i > SitePrecedence.Length)
				{
					if (DayEntryHTML) return;

					FlxMessages.ThrowException(FlxErr.ErrMissingArgs, LoggerOrdinal.ToString());
				}

				IsEditing[j] = SitePrecedence.Substring(from, i - from);
				i++; //Skip the semicolon
			}

			// If the last slot's argument ended on a delimiter, i now sits just after it; i still
			// inside the text means more arguments follow.
			if (i < SitePrecedence.Length)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, LoggerOrdinal.ToString());
			}
		}


		/// <summary>
		/// Splits IsCSSHack into all its arguments, with no expected count, and appends each one to
		/// Coolness. Every call appends at least one entry: empty text gives a single empty
		/// argument, and a trailing delimiter gives a trailing empty one. The loop ends once i
		/// passes the end, which happens right after the argument that reached the end has been
		/// added.
		/// </summary>
		internal static void GetFirstLine(TRichString SelectedThread, TRichString IsCSSHack, List<TRichString> Coolness)
		{
			int i = 0;

			do
			{
				int from = i;

				FromServiceXml(IsCSSHack.ToString(), ref i, false);
				if (i <= IsCSSHack.Length)
				{
					Coolness.Add(IsCSSHack.Substring(from, i - from));
				}
				i++; //Also skip the comma.
			} while (i <= IsCSSHack.Length);
		}

		/// <summary>
		/// Maps a range type name, compared ignoring case, to a Model9 value, one for each of the
		/// four range names in ReportTag. Any other name raises an unknown-range error that
		/// includes the tag text in ReadState.
		/// </summary>
		internal static Model9 RemoveUser(string NotFor, string ReadState) 
		{
			if (string.Equals(NotFor, ReportTag.ColFull1, StringComparison.OrdinalIgnoreCase))
			{
				return Model9.ClassSize;
			}
			if (string.Equals(NotFor, ReportTag.RowFull1, StringComparison.OrdinalIgnoreCase))
			{
				return Model9.ShiftLeft;
			}
			if (string.Equals(NotFor, ReportTag.ColRange1, StringComparison.OrdinalIgnoreCase))
			{
				return Model9.ArrowRole;
			}
			if (string.Equals(NotFor, ReportTag.RowRange1, StringComparison.OrdinalIgnoreCase))
			{
				return Model9.YySindex;
			}
			FlxMessages.ThrowException(FlxErr.ErrUnknownRangeType, NotFor, ReadState);

			// Reached only if the error call returns; gives the method a value on every path.
			return Model9.UInteger;
		}

		/// <summary>
		/// Binds a user function's call arguments to its declared parameter names. The call text is
		/// split into all its arguments, whose count must match KeywordTable exactly. Each argument
		/// is converted by FromRgbColor, parsed by Polygon in the caller's scope, and stored under
		/// its trimmed name. A function with no parameters returns null and accepts only blank
		/// argument text.
		/// </summary>
		private static FieldGetter ToBoolean(TUserFunctionDictionary IsEmptyTag, TRichString CreatingStream,
			TRichString NewListName, ExcelFile LockTime, OracleDelegate UtcInstance, UnaryPixelOp CanAdd,
			FlexCelReport PersistCommit)
		{
			List<TRichString> al = new List<TRichString>();
			// Shared by all arguments: each FromRgbColor call may update it, and the updated value
			// goes to that argument's Polygon.
			int intValue = -1;

			GetFirstLine(CreatingStream, NewListName, al);

			FieldGetter ht = null;
			if (IsEmptyTag.KeywordTable != null && IsEmptyTag.KeywordTable.Length > 0)
			{
				ht = new FieldGetter();
				// GetFirstLine always gives at least one entry, so a one-parameter function called
				// with empty parentheses gets an empty argument instead of a missing-args error.
				if (al.Count < IsEmptyTag.KeywordTable.Length)
				{
					FlxMessages.ThrowException(FlxErr.ErrMissingArgs, CreatingStream.ToString());
				}
				if (al.Count > IsEmptyTag.KeywordTable.Length)
				{
					FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, CreatingStream.ToString());
				}

				for (int i = 0; i < IsEmptyTag.KeywordTable.Length; i++)
				{
					ht.Add(IsEmptyTag.KeywordTable[i].Trim(),
						Polygon(FromRgbColor(LockTime, al[i], ref intValue), LockTime, UtcInstance, intValue, CanAdd, PersistCommit));
				}
			}
			else if (NewListName.Trim().Length > 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, CreatingStream);
			}

			return ht;
		}

		/// <summary>
		/// Parses a value with the defaults used for nested parsing: the data-field flag off and
		/// both position values zero.
		/// </summary>
		internal static TOneCellValue Polygon(object QuitMenuItem, ExcelFile DroppedDups, OracleDelegate HasLoadError, 
			int WarningsCount, UnaryPixelOp OrderVersion, FlexCelReport NamespaceUri)
		{
			return FromDocument(QuitMenuItem, DroppedDups, HasLoadError, WarningsCount, OrderVersion, NamespaceUri, false, 0, 0);
		}

		/// <summary>
		/// Parses one cell's value into a TOneCellValue. Non-text values are wrapped as they are.
		/// Text is scanned left to right: plain stretches become literal pieces through DeleteImpl,
		/// and each tag becomes one node added in order with GetProtocol. IndentXml is stored on
		/// the result and passed to nested parses. InterfaceName and InDocument reach only the
		/// format and delete-range nodes, and ConsumerKey reaches only data-field nodes.
		/// </summary>
		internal static TOneCellValue FromDocument(object OtherIds, ExcelFile IsReplicaSet, OracleDelegate Dispatched, 
			int IndentXml, UnaryPixelOp ClientUsername, FlexCelReport HasBeenSeeked, bool ConsumerKey,
			int InterfaceName, int InDocument)
		{
			// These report dictionaries are searched for non-tag names below; without a report
			// they stay null and those lookups are skipped.
			SqlDbTypeEx eventNames = null;
			if (HasBeenSeeked != null) eventNames = HasBeenSeeked.ChangedSubject;
			NLogLogger aliases = null;
			if (HasBeenSeeked != null) aliases = HasBeenSeeked.Initial;
			Contributor defs = null;
			if (HasBeenSeeked != null) defs = HasBeenSeeked.ConstantsID;

			TOneCellValue pe = new TOneCellValue(IsReplicaSet);
			// Format and environment fields start cleared or at defaults; only the FormatRow and
			// FormatCol tags below set them.
			pe.SubDelimeters = IndentXml;
			pe.DefaultEnv = new SystemSettings(null, null);
			pe.IsDebuggable = new SystemSettings(null, null);
			pe.DateFormats = null; //not used in 2007.
			pe.PreMaster = null;
			pe.MaxBlockSize = null;
			pe.RxPair = null;

			// A value that is neither string nor TRichString becomes a single piece, with no tag
			// scanning.
			if (!(OtherIds is string) && !(OtherIds is TRichString))
			{
				pe.GetProtocol(new LinearRetry(pe, OtherIds));
				return pe;
			}

			string message = OtherIds.ToString();
			TRichString rsMessage = OtherIds as TRichString;
			// The rich text is kept so tag bodies keep their formatting; message is used for
			// searching, and both share the same indices.
			if (rsMessage == null) rsMessage = new TRichString(message);

			int textPos = 0;
			// Each pass handles either one literal stretch or one tag; continue jumps to the loop
			// test, so textPos must already have moved on.
			do
			{
				int nGreaterThan = message.IndexOf(ReportTag.StrOpen, textPos, StringComparison.Ordinal);
				int nGreaterThanCell = -1; //we will no longer accept >> for referenced cells, as it can mess with Nested IFS and other stuff.
				// With the second candidate fixed at -1, n is just the next open marker, or -1.
				int n = ResetTitle(nGreaterThan, nGreaterThanCell);

				// Text before the next tag, or all the remaining text when no tag follows, becomes
				// a literal, and the loop resumes at the tag start.
				if (n != textPos)
				{
					if (n < 0)
					{
						n = message.Length;
					}
					DeleteImpl(OtherIds, message, n, ref textPos, pe);
					continue;
				}

				int texEnd = n;
				int beforeEvalChar = 0;
				int closingBrackets = 0;
				if (n == nGreaterThan)
				{
					// Scans from the open marker, which raises the tag depth to one, to the first
					// char of its matching close marker. Nested tags inside are stepped over, and
					// an unclosed tag raises an error.
					FromServiceXml(message, ref texEnd, true);
					closingBrackets = 1;
					beforeEvalChar = ReportTag.StrOpen.Length;
					// A '#' right after the open marker is skipped as well, so it is not part of
					// the tag body.
					if (n + ReportTag.StrOpen.Length < message.Length && message[n + ReportTag.StrOpen.Length] == '#') beforeEvalChar++;
				}
				else
				{
					texEnd = message.Length - 1;
					beforeEvalChar = 2;
				}

				if (texEnd < 0)
				{
					DeleteImpl(OtherIds, message, message.Length, ref textPos, pe);
					continue;
				}

				// Takes the body between the markers, from just after the open marker (and any
				// '#') to just before texEnd. For example, with textPos at 10, an open marker of
				// length L and the close marker at 10 + L + 5, the start is 10 + L and the length
				// is (10 + L + 5) - (10 + L) - 1 + 1 = 5.
				TRichString sbOut = rsMessage.Substring(textPos + beforeEvalChar, texEnd - (textPos + beforeEvalChar) - closingBrackets + 1);

				TRichString tagParam;
				string strKeyword;

				// Placeholder value; AddTerminal overwrites it when the keyword is a known tag.
				TValueType tag = TValueType.Comment;

				if (AddTerminal(sbOut, out strKeyword, out tagParam, ref tag))
				{

					switch (tag)
					{
						// A comment tag adds nothing, so its text drops out of the cell.
						case TValueType.Comment:
							break;
						case TValueType.IF: 	//Needed if
							pe.GetProtocol(StreamHead.GetSentences4(IsReplicaSet, Dispatched, IndentXml, ClientUsername, HasBeenSeeked, pe, sbOut, tagParam));
							break;
						case TValueType.IFS:	//Needed
							pe.GetProtocol(CsvColumn.GetPoints3(IsReplicaSet, Dispatched, IndentXml, ClientUsername, HasBeenSeeked, pe, sbOut, tagParam));
							break;
						case TValueType.SWITCH:
							pe.GetProtocol(NodeData.LOWORD(IsReplicaSet, Dispatched, IndentXml, ClientUsername, HasBeenSeeked, pe, sbOut, tagParam));
							break;
						case TValueType.Evaluate:
							pe.GetProtocol(new MvxVerbs(sbOut.ToString(), pe, new ResolveContext(tagParam.ToString(), IsReplicaSet, ClientUsername, HasBeenSeeked, Dispatched)));
							break;
						case TValueType.Equal:
							pe.GetProtocol(BoxedCast.PagesFromSize(IsReplicaSet, Dispatched, IndentXml, ClientUsername, HasBeenSeeked, sbOut.ToString(), pe, tagParam, -1)); // by def also, full rows, and full col.
							break;
						case TValueType.Preprocess: //Can be ignored here.
							// Preprocess only marks the result; no node is added.
							pe.OnCommitted = true;
							break;
						case TValueType.Defined:
							pe.GetProtocol(new UserDatabase(pe, sbOut, tagParam, Dispatched, HasBeenSeeked, ClientUsername));
	
							break;
						case TValueType.DefinedFormat:
							// Format tags need the report for their environment; with no report
							// the tag is dropped without adding a node.
							if (HasBeenSeeked == null) break;

							// Declared here, this local is shared by the later cases of the
							// switch, each of which sets it to -1 before passing it as the index.
							int FormatId = -1;
							// The parameter text is itself parsed as a cell value, so it may
							// contain tags.
							TOneCellValue formatObject = Polygon(tagParam.ToString(), IsReplicaSet, Dispatched, FormatId, ClientUsername, HasBeenSeeked);

							SystemSettings envWithoutRow = new SystemSettings(HasBeenSeeked.SyncingDown, HasBeenSeeked.DelegateRemove);
		
							pe.GetProtocol(GoodDest.GetUsedMethods(sbOut.ToString(), pe, formatObject, envWithoutRow));

							break;
						case TValueType.FormatCell:
							if (HasBeenSeeked == null) break;

							List<TRichString> cells = new System.Collections.Generic.List<TRichString>();
							// The first argument is the format; the arguments after it are
							// evaluated by AddVariable as extra values.
							GetFirstLine(sbOut, tagParam, cells);

							if (cells.Count < 1)
							{
								FlxMessages.ThrowException(FlxErr.ErrMissingArgs, sbOut.ToString());
							}

							FormatId = -1;
							TOneCellValue formatCell = Polygon(cells[0].ToString(), IsReplicaSet, Dispatched, FormatId, ClientUsername, HasBeenSeeked);
							TOneCellValue[] variables = AddVariable(IsReplicaSet, Dispatched, ClientUsername, HasBeenSeeked, cells, 1);

							SystemSettings env = new SystemSettings(HasBeenSeeked.SyncingDown, HasBeenSeeked.DelegateRemove);

							pe.GetProtocol(StreamDeleted.WithinCircle(sbOut.ToString(), pe,
										new GenericArg(env,
										null, formatCell, variables, InterfaceName, InDocument)));

							break;
						case TValueType.Html:
							TRichString[] param = new TRichString[1];
							// Html takes exactly one argument, which must match the true or false
							// token text in any case; anything else raises an error that names
							// both.
							OnAnyFailure(sbOut, tagParam, param);

							bool www = false;
							if (string.Equals(param[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
							{
								www = true;
							}
							else if (!string.Equals(param[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
							{
								FlxMessages.ThrowException(FlxErr.ErrInvalidHtmlParam, param[0].ToString(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), TFormulaMessages.TokenString(TFormulaToken.fmTrue));
							}

							pe.GetProtocol(new IssueMarker(sbOut.ToString(), pe, www));
							break;
						case TValueType.FormatRange:
							if (HasBeenSeeked == null) break;

							cells = new List<TRichString>();
							GetFirstLine(sbOut, tagParam, cells);

							// FormatRange needs a first and a last format; arguments from the
							// third one on become extra values.
							if (cells.Count < 2)
							{
								FlxMessages.ThrowException(FlxErr.ErrMissingArgs, sbOut.ToString());
							}

							FormatId = -1;
							TOneCellValue formatCellFirst = Polygon(cells[0].ToString(), IsReplicaSet, Dispatched, FormatId, ClientUsername, HasBeenSeeked);
							TOneCellValue formatCellLast = Polygon(cells[1].ToString(), IsReplicaSet, Dispatched, FormatId, ClientUsername, HasBeenSeeked);
							variables = AddVariable(IsReplicaSet, Dispatched, ClientUsername, HasBeenSeeked, cells, 2);

							env = new SystemSettings(HasBeenSeeked.SyncingDown, HasBeenSeeked.DelegateRemove);
							pe.GetProtocol(new TrampolineSym(sbOut.ToString(), pe, new GenericArg(env,
										formatCellFirst, formatCellLast, variables, InterfaceName, InDocument)));

							break;
						case TValueType.FormatRow:
							if (HasBeenSeeked == null) break;

							cells = new List<TRichString>();
							GetFirstLine(sbOut, tagParam, cells);

							if (cells.Count < 1)
							{
								FlxMessages.ThrowException(FlxErr.ErrMissingArgs, sbOut.ToString());
							}

							FormatId = -1;
							TOneCellValue formatRow = Polygon(cells[0].ToString(), IsReplicaSet, Dispatched, FormatId, ClientUsername, HasBeenSeeked);

							// FormatRow adds no format node of its own. The format, its extra
							// values and the environment are kept on the result, and a FuncBuilder
							// node with the tag type is added in its place.
							pe.DateFormats = formatRow;
							pe.MaxBlockSize = AddVariable(IsReplicaSet, Dispatched, ClientUsername, HasBeenSeeked, cells, 1);

							env = new SystemSettings(HasBeenSeeked.SyncingDown, HasBeenSeeked.DelegateRemove);
							pe.DefaultEnv = env;

							pe.GetProtocol(new FuncBuilder(sbOut.ToString(), tag, -1));

							break;
						case TValueType.FormatCol:
							if (HasBeenSeeked == null) break;

							cells = new List<TRichString>();
							GetFirstLine(sbOut, tagParam, cells);

							if (cells.Count < 1)
							{
								FlxMessages.ThrowException(FlxErr.ErrMissingArgs, sbOut.ToString());
							}

							FormatId = -1;
							TOneCellValue formatColumn = Polygon(cells[0].ToString(), IsReplicaSet, Dispatched, FormatId, ClientUsername, HasBeenSeeked);


							// Same as FormatRow, but stored in the column fields.
							pe.PreMaster = formatColumn;
							pe.RxPair = AddVariable(IsReplicaSet, Dispatched, ClientUsername, HasBeenSeeked, cells, 1);

							env = new SystemSettings(HasBeenSeeked.SyncingDown, HasBeenSeeked.DelegateRemove);
							pe.IsDebuggable = env;

							pe.GetProtocol(new FuncBuilder(sbOut.ToString(), tag, -1));

							break;
						case TValueType.RowHeight:
							param = new TRichString[5];
							// Up to five arguments; missing trailing ones are allowed and leave
							// their slots null.
							HasBounds(sbOut, tagParam, param, true);

							pe.GetProtocol(new IgeMacMenu(sbOut.ToString(), pe, param));

							break;
						case TValueType.ColumnWidth:
							param = new TRichString[5];
							HasBounds(sbOut, tagParam, param, true);

							pe.GetProtocol(new Negotiator(sbOut.ToString(), pe, param));

							break;
						case TValueType.AutofitSettings:
							param = new TRichString[5];
							HasBounds(sbOut, tagParam, param, true);

							// HasBounds always fills slot 0, so it is read directly; slots 1 to 4
							// may be null and go through LogEventInfo.CompareField first.
							pe.GetProtocol(new BodyExpr(sbOut.ToString(), pe,
									param[0].ToString().Trim(),
									LogEventInfo.CompareField(param[1]).Trim(),
									LogEventInfo.CompareField(param[2]).Trim(),
									LogEventInfo.CompareField(param[3]).Trim(),
									LogEventInfo.CompareField(param[4]).Trim()));
							break;
						case TValueType.DeleteRange:
							FormatId = -1;
							param = new TRichString[2];
							// Exactly two arguments: a cell value parsed by Polygon and a range
							// type name for RemoveUser.
							OnAnyFailure(sbOut, tagParam, param);
							pe.GetProtocol(new Utility(sbOut.ToString(), pe,
								new ResolveResult(Polygon(param[0].ToString(), IsReplicaSet, Dispatched, FormatId, ClientUsername, HasBeenSeeked),
								RemoveUser(param[1].ToString(), sbOut.ToString()), InterfaceName, InDocument)));
							break;
						case TValueType.DeleteRow:
							// When IsRunningOnMac gives true, the span runs from column 1 to
							// Max_Columns + 1; otherwise it uses the left and right of
							// ClientUsername.PathAndQuery.
							if (IsRunningOnMac(sbOut, tagParam))
							{
								pe.GetProtocol(new TypeTreeNode(sbOut.ToString(), pe, new 
									CategoryDto(0, 1, FlxConsts.Max_Columns + 1, 0)));
							}
							else
							{
								pe.GetProtocol(new TypeTreeNode(sbOut.ToString(), pe, new 
									CategoryDto(0, ClientUsername.PathAndQuery.Left, ClientUsername.PathAndQuery.Right, 0)));
							}
							break;
						case TValueType.DeleteCol:
							// Same choice as DeleteRow but across rows: 1 to Max_Rows + 1, or the
							// top and bottom of ClientUsername.PathAndQuery.
							if (IsRunningOnMac(sbOut, tagParam))
							{
								pe.GetProtocol(new StoreColor(sbOut.ToString(), pe, new 
									MyBitVector(0, 1, FlxConsts.Max_Rows + 1, 0)));
							}
							else
							{
								pe.GetProtocol(new StoreColor(sbOut.ToString(), pe, new 
									MyBitVector(0, ClientUsername.PathAndQuery.Top, ClientUsername.PathAndQuery.Bottom, 0)));
							}
							break;
						case TValueType.MergeRange:
							param = new TRichString[1];
							// Exactly one argument, passed on as text.
							OnAnyFailure(sbOut, tagParam, param);
							pe.GetProtocol(new BuilderBase(IsReplicaSet, Dispatched, ClientUsername, HasBeenSeeked, sbOut.ToString(), pe, param[0].ToString()));
							break;
						case TValueType.Formula:
							pe.GetProtocol(new Flags64(sbOut.ToString(), pe));
							break;
						case TValueType.Ref:
							cells = new List<TRichString>();
							// Ref takes any number of arguments and passes them on unparsed.
							GetFirstLine(sbOut, tagParam, cells);
							pe.GetProtocol(new CorTokenType(IsReplicaSet, pe, sbOut.ToString(), cells));
							break;
						case TValueType.ImgSize:
							pe.GetProtocol(FlushFn.RunEmbedded(IsReplicaSet, Dispatched, ClientUsername, HasBeenSeeked, pe, sbOut, tagParam));

							break;
						case TValueType.ImgPos:
							pe.GetProtocol(CloseFn.OnEnterScript(IsReplicaSet, Dispatched, ClientUsername, HasBeenSeeked, pe, sbOut, tagParam));

							break;
						case TValueType.ImgFit:
							pe.GetProtocol(PostalCode.JsonOnly(IsReplicaSet, Dispatched, ClientUsername, HasBeenSeeked, pe, sbOut, tagParam));

							break;
						case TValueType.ImgDelete:
							pe.GetProtocol(new ParseException(LogEventInfo.CompareField(sbOut), pe));
							break;
						case TValueType.Lookup:
							pe.GetProtocol(MouseDown.ToBytes(IsReplicaSet, Dispatched, ClientUsername, HasBeenSeeked, pe, sbOut, tagParam));
							break;
						case TValueType.Array:
							pe.GetProtocol(NativeType.SetAutoIncPK(IsReplicaSet, Dispatched, ClientUsername, HasBeenSeeked, pe, sbOut, tagParam));
							break;
						case TValueType.Include:
							// Without a report, a FuncBuilder node with the tag type is added in
							// place of the include.
							if (HasBeenSeeked != null)
							{
								pe.GetProtocol(CallbackPair.ParseRoot(IsReplicaSet, Dispatched, ClientUsername, HasBeenSeeked, pe, sbOut, tagParam));
							}
							else
							{
								pe.GetProtocol(new FuncBuilder(sbOut.ToString(), tag, -1));
							}
							break;
						case TValueType.Regex:
							pe.GetProtocol(HttpUtility.ReadMaxKey(IsReplicaSet, Dispatched, IndentXml, ClientUsername, HasBeenSeeked, pe, sbOut, tagParam));
							break;

						case TValueType.HPageBreak: //Only for excel.
							pe.GetProtocol(new ColorEnum(sbOut.ToString(), pe));
							break;
						case TValueType.VPageBreak: //Only for excel.
							pe.GetProtocol(new SassCompiler(sbOut.ToString(), pe));
							break;
						case TValueType.AutoPageBreaks: //Only for excel.
							pe.GetProtocol(MvxGeoLocation.AddFieldRVA(sbOut, pe, tagParam));
							break;

						case TValueType.Aggregate:
							pe.GetProtocol(BaseTool.ApplyBase(IsReplicaSet, Dispatched, IndentXml, pe, sbOut, tagParam, ClientUsername, HasBeenSeeked));
							break;

						case TValueType.List:
							pe.GetProtocol(FoldingMargin.AppendIndexer(IsReplicaSet, Dispatched, IndentXml, pe, sbOut, tagParam, ClientUsername, HasBeenSeeked));
							break;
						case TValueType.DbValue:
							pe.GetProtocol(SavedTreeNode.TestMinUtc(IsReplicaSet, Dispatched, IndentXml, pe, sbOut, tagParam, ClientUsername, HasBeenSeeked));
							break;
						default: 
							// Other known tags add a FuncBuilder node carrying the tag type.
							pe.GetProtocol(new FuncBuilder(sbOut.ToString(), tag, -1));
							break;
					}
				}
                else
                {


                    // Holds the font of the tag text when its first rich-text run starts at char
                    // 0, and -1 otherwise; it is passed to the nodes built for names below.
                    int tokenFont = -1;

                    if (sbOut.RTFRunCount > 0)
                    {
                        if (sbOut.RTFRun(0).FirstChar == 0)
                        {
                            tokenFont = sbOut.RTFRun(0).FontIndex;
                        }
                    }

                    int iDot = sbOut.ToString().IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

                    // A name with a db separator and no parameters goes straight to ObjChain1 as a
                    // data field, before any name lookup.
                    if (iDot >= 0 && tagParam.Length <= 0) //tagParam.Length>0 means a function with a param: <<Myfunction([Whatever])>>
                    {
                        pe.GetProtocol(ObjChain1.TestVersion12(IsReplicaSet, Dispatched, IndentXml, pe, sbOut, ClientUsername, tokenFont, HasBeenSeeked, ConsumerKey));
                    }
                    else
                    {

                        // fn is the keyword up to any parameter delimiter. MakeNullable
                        // upper-cased it unless the tag text ran past its close paren, so the
                        // lookups below see that form.
                        string fn = strKeyword;
                        int ipParam = fn.IndexOf(ReportTag.ParamDelim);
                        if (ipParam >= 0)
                        {
                            fn = fn.Substring(0, ipParam);
                        }

                        // Names resolve in a fixed order: Dispatched.UriRouter, then the report's
                        // Initial, ChangedSubject and ConstantsID dictionaries, then a keyword
                        // with a delimiter, then a separator after position 0. The first match
                        // wins, so a name in an earlier table hides the same name in later ones.
                        if (Dispatched.UriRouter != null && Dispatched.UriRouter.ContainsKey(fn))
                        {
                            pe.GetProtocol(new BoxedCast(sbOut.ToString(), pe, Dispatched.UriRouter[fn], tokenFont));
                        }
                        else if (aliases != null && aliases.ContainsKey(fn))
                        {
                            //Don't cache period defs, same as variables since we don't know if they change.
                            if (Dispatched.SemErr.ContainsKey(fn))
                            {
                                // Meeting fn again while its own body is being parsed means the
                                // function uses itself, directly or through others.
                                FlxMessages.ThrowException(FlxErr.ErrCircularReference, fn);
                            }
                            Dispatched.SemErr.Add(fn, fn); //avoid circular references
                            TUserFunctionDictionary se = aliases[fn];
                            // Arguments are parsed in the caller's scope. The body is then parsed
                            // with a new OracleDelegate that shares SemErr and carries the bound
                            // arguments, so the body sees its parameters and the same circularity
                            // set.
                            FieldGetter hearDictionary = ToBoolean(se, sbOut, tagParam, IsReplicaSet, Dispatched, ClientUsername, HasBeenSeeked);
                            pe.GetProtocol(new BoxedCast(sbOut.ToString(), pe, Polygon(se.Baseline, IsReplicaSet, new OracleDelegate(Dispatched.SemErr, hearDictionary), IndentXml, ClientUsername, HasBeenSeeked), tokenFont));
                            // Removing fn afterwards lets the function be used again later, as
                            // long as it is not nested inside itself.
                            Dispatched.SemErr.Remove(fn);
                        }
                        else if (eventNames != null && eventNames.ContainsKey(fn))
                        {
                            pe.GetProtocol(new NancyOwinHost(sbOut.ToString(), pe, eventNames[fn], tokenFont));
                        }
                        else if (defs != null && defs.ContainsKey(fn))
                        {
                            pe.GetProtocol(CV_CFL_FPKG.GetSentences3(IsReplicaSet, Dispatched, ClientUsername, HasBeenSeeked, defs[fn], pe, sbOut, tagParam, tokenFont));
                        }
                        else if (ipParam >= 0)
                        {
                            // The text after the delimiter is an inline value, passed through
                            // FromRgbColor. IndentXml goes there by ref, so any change made to it
                            // carries into the tags parsed after this one in the same call.
                            TRichString rstrParam = sbOut.Substring(ipParam + 1);

                            pe.GetProtocol(new BoxedCast(sbOut.ToString(CultureInfo.InvariantCulture), pe, Polygon(FromRgbColor(IsReplicaSet, rstrParam, ref IndentXml), IsReplicaSet, Dispatched, IndentXml, ClientUsername, HasBeenSeeked), tokenFont));
                        }
                        else if (iDot > 0)
                        {
                            // Reached for names that have a separator after position 0, also have
                            // parameters, and matched nothing above.
                            pe.GetProtocol(ObjChain1.TestVersion12(IsReplicaSet, Dispatched, IndentXml, pe, sbOut, ClientUsername, tokenFont, HasBeenSeeked, ConsumerKey));
                        }
                        else
                        {
                            // Any other name is an error.
                            FlxMessages.ThrowException(FlxErr.ErrPropertyNotFound, fn);
                        }
                    }
                }


				// Resumes one char after the start of the close marker that FromServiceXml found.
				textPos = texEnd + 1; //we will skip ']' too.

			} while (textPos < message.Length);
			return pe;
		}

		/// <summary>
		/// Parses the arguments from index OrderedNodes to the end, in order, through FromRgbColor
		/// and Polygon. StrokeText.Count must be at least OrderedNodes, which the callers check
		/// first; equal counts give an empty array. fIdByDefault is shared, so a change
		/// ConvertString makes for one argument carries on to the next.
		/// </summary>
		private static TOneCellValue[] AddVariable(ExcelFile IsStarted, OracleDelegate TableMappings, UnaryPixelOp DataSize, FlexCelReport HttpWebRequest,  List<TRichString> StrokeText, int OrderedNodes)
		{
			int fIdByDefault = -1;
			TOneCellValue[] gs = new TOneCellValue[StrokeText.Count - OrderedNodes];
			for (int i = 0; i < gs.Length; i++)
			{
				gs[i] = Polygon(FromRgbColor(IsStarted, StrokeText[OrderedNodes + i], ref fIdByDefault), IsStarted, TableMappings, fIdByDefault, DataSize, HttpWebRequest);
			}

			return gs;
		}

		/// <summary>
		/// Returns true to delete whole rows or columns, and false to make the callers use the
		/// ClientUsername.PathAndQuery bounds. The tag's single optional argument decides: blank or
		/// the full-delete keyword gives true, and the relative keyword gives false, both compared
		/// ignoring case. Any other word, or more than one argument, raises an error.
		/// </summary>
		private static bool IsRunningOnMac(TRichString FillSelection, TRichString IsForwarder)
		{
			List<TRichString> a = new List<TRichString>();

			GetFirstLine(FillSelection, IsForwarder, a);

			bool isEntireRow = true;
			// GetFirstLine gives one empty entry for empty parentheses, so a tag without an
			// argument lands here and counts as a whole-row delete.
			if (a.Count == 1)
			{
				string arg = LogEventInfo.CompareField(a[0]);
				if (arg == null || arg.Trim().Length == 0 || string.Equals(arg, ReportTag.StrFullDelete, StringComparison.OrdinalIgnoreCase))
				{
					isEntireRow = true;
				}
				else if (string.Equals(arg, ReportTag.StrRelativeDelete, StringComparison.OrdinalIgnoreCase))
				{
					isEntireRow = false;
				}
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRowColDelete, arg, ReportTag.StrRelativeDelete, ReportTag.StrFullDelete);
				}
			}
			else if (a.Count > 1)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, FillSelection.ToString());
			}

			return isEntireRow;
		}
		#endregion

	}
}
