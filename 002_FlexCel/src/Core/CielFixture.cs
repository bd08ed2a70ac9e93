/*
 * Parses one spreadsheet formula string by recursive descent and reports what it recognizes to
 * abstract callbacks that a subclass implements, with operands reported before their operators
 * (postfix order). ComputeCtor is the entry point. It descends through comparison, concatenation,
 * add/sub, mul/div, power, percent, sign, union/range and intersection down to PeekFactor, which
 * dispatches on the next non-space character to strings, arrays, errors, parentheses, quoted
 * sheets, workbook or table references and identifiers. All methods share one cursor, Google, into
 * Unidentified; GetHandle and TestAsBsonNull move it and throw once it reaches Openid, and
 * backtracking code saves and restores it. Whitespace before tokens is measured by TestNullKey,
 * recorded in WhitespaceStack, and later emitted or dropped by RescheduleJob, UrlPolicy or
 * GetSaturation. Cell references are read in A1 or R1C1 form depending on the workbook's reference
 * style.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization; //keep

namespace FlexCel.Core
{
	internal abstract class CielFixture
	{
		#region Variables
		/// <summary>
		/// Length limit, set to FlxConsts.Max_FormulaLen; GetHandle throws ErrFormulaTooLong as
		/// soon as the cursor reaches it.
		/// </summary>
		protected int Openid;
		/// <summary>
		/// Current read position in Unidentified. Every peek reads here, and backtracking paths
		/// save it and put it back.
		/// </summary>
		protected int Google;
		protected readonly string Unidentified;
		/// <summary>
		/// Cached length of the formula; all peeks return false at or past this index.
		/// </summary>
		private readonly int LenFormula;
		/// <summary>
		/// Receives a whitespace record from each TestNullKey call that finds a token after it.
		/// RescheduleJob, UrlPolicy and GetSaturation take records back with StartUndoGroup.
		/// ComputeCtor demands Defines == 0 at the end.
		/// </summary>
		private MvxSingleton WhitespaceStack;
		/// <summary>
		/// Expected type of the whole formula, passed to the final PartialCycle in ComputeCtor.
		/// </summary>
		protected TFmReturnType IndexerName;
		/// <summary>
		/// Null when there is no workbook. ParseTopLevel then returns -1, so no defined name ever
		/// resolves.
		/// </summary>
		protected ListLayoutAuto ChunksLocker;
		/// <summary>
		/// Set by ComputeCtor when the formula is wrapped in fmOpenArray / fmCloseArray.
		/// </summary>
		internal bool EditorOptions;
		protected ExcelFile IsChecked;
		/// <summary>
		/// The constructor sets it true. When false, ProcessFunction skips registering function
		/// names with the workbook.
		/// </summary>
		protected bool StandardValues;
		protected bool ArgLocals;
		/// <summary>
		/// Taken from aCommaAsCharacter. When true, the parser accepts unknown functions, names and
		/// tables, and strips an "_xlfn." prefix from function names.
		/// </summary>
		protected bool OneLineBlock;
		protected bool NLogLogger;
		protected bool MethodOpened;
		protected bool PositiveLimit;
		/// <summary>
		/// Taken from aMaxLen. Passed as MaxLen to name lookups and to GetTableName.
		/// </summary>
		protected int StagedEvents;
		/// <summary>
		/// True when the workbook uses R1C1 style, which makes EmitContainer call SaveToMemento
		/// instead of ReadA1Ref.
		/// </summary>
		protected bool Structure;
		/// <summary>
		/// Passed unchanged to TCellAddress.AssignSetting and, plus one, to GetTableName.
		/// </summary>
		protected int Automatic;
		protected int Entities;
		#endregion

		#region Expression Evaluation
		protected abstract void BindWhere(int FixedInstances);

		/// <summary>
		/// Receives a numeric literal from TryReadNumber.
		/// </summary>
		protected abstract void CanMatch(double IsBuffering);

		/// <summary>
		/// Receives the unescaped contents of a string literal; doubled quotes are already
		/// collapsed to one.
		/// </summary>
		protected abstract void AtomDollar3(string DocumentSize);

		/// <summary>
		/// Receives a TRUE or FALSE literal from PeekSpecialWords.
		/// </summary>
		protected abstract void IncludeEvent(bool DocComment);

		/// <summary>
		/// Receives any matched error literal except ErrRef, which goes to GetHmacLength.
		/// </summary>
		protected abstract void SwapSides(TFlxFormulaErrorValue TitlebarHeight);

		/// <summary>
		/// Receives an index returned by a defined-name lookup, by registering an unknown name, or
		/// by registering an internal user function.
		/// </summary>
		protected abstract void SetMargins(int CausedBy);

		/// <summary>
		/// Receives the two out values of AtomHeadOfWord for an external function with no sheet
		/// prefix.
		/// </summary>
		protected abstract void UpdateContent(int SharedSet, int UsingScope);

		/// <summary>
		/// Receives a sheet-qualified name, or a sheet-qualified external function name.
		/// </summary>
		protected abstract void AssetPaths(string CanSet, string Int64Null);

		/// <summary>
		/// Receives a single cell with no sheet, as zero-based row and column followed by the row
		/// and column absolute flags.
		/// </summary>
		protected abstract void AllColumns(int IsInteger, int ProfileName, bool CustomerÆøå, bool SubSub);

		/// <summary>
		/// Called for a matched ErrRef error literal, so a following sheet prefix can still be
		/// handled.
		/// </summary>
		protected abstract void GetHmacLength();

		/// <summary>
		/// Receives an area with no sheet: minRow, maxRow, minCol, maxCol (all zero-based), then
		/// absolute flags for row1, row2, col1, col2.
		/// </summary>
		protected abstract void GetTheType(int OpenFailed, int EffectData, int Integer, int PreviousNodes, bool LineTrackers, bool TheTextBox, bool NumberToLimit, bool ChunkSize);

		/// <summary>
		/// Receives a sheet-qualified single cell: sheet, zero-based row and column, then the row
		/// and column absolute flags.
		/// </summary>
		protected abstract void CanInlineInto(string Favorited, int Formats, int ReadCallCount, bool ValueTwo, bool DataUri);

		/// <summary>
		/// Receives the sheet of a sheet-qualified ErrRef reference.
		/// </summary>
		protected abstract void HasCondition(string BirthdayDT);

		/// <summary>
		/// Receives a sheet-qualified area, with the same argument order as GetTheType after the
		/// sheet.
		/// </summary>
		protected abstract void CreateAction(string MainBus, int RootPath, int StartsWithAny, int ContextInfo, int PlaParent, bool ABoolean, bool PublicKey, bool LargeImage, bool UncheckedToken);

		/// <summary>
		/// Receives a table reference: the sheet index (or -1 when no sheet was given), the table
		/// name, and the text inside the outer brackets without the closing bracket.
		/// </summary>
		protected abstract void GetCachedValue(int Create, string IsError, string CorStepper);

		/// <summary>
		/// Receives a whitespace count and its kind, as recorded by TestNullKey.
		/// </summary>
		protected abstract void SetIsUsed(byte SqlDbType, SparkleShare CustomProperty);

		/// <summary>
		/// Called after a parenthesized expression and its closing parenthesis have been read.
		/// </summary>
		protected abstract void IntSpecGroups();

		/// <summary>
		/// Receives a binary reference operator code: 15 from ProcessIntersection, 16 for union and
		/// 17 for range from ProcessUnionAndRange.
		/// </summary>
		protected abstract void BatchInsert(byte ShowLines);

		/// <summary>
		/// Receives an operator after both of its operands have been reported.
		/// </summary>
		protected abstract void TruncateAfter(TOperator DownVotes);

		/// <summary>
		/// Receives a function after its arguments. The count includes one extra for a user-defined
		/// function.
		/// </summary>
		protected abstract void NotifyExited(Detail Func, byte IsMapReduce);

		/// <summary>
		/// Called for an empty argument inside a function's argument list.
		/// </summary>
		protected abstract void GetModel();

		/// <summary>
		/// Receives an array constant as a rows × columns matrix filled in row-major order.
		/// </summary>
		protected abstract void IgnoreMethods(object[,] PhysicalPath);

		/// <summary>
		/// Receives the type expected for the operand just reported. The flag is the function's
		/// ResponseTo for arguments, and false everywhere else.
		/// </summary>
		protected abstract void TraceMessage(TFmReturnType DocumentType, SparkleGitBin ForeachToken, bool CreatedOn);

		/// <summary>
		/// Subclass gate for intersection, union and range operators. False makes IsIntersection
		/// decline and makes ProcessUnionAndRange throw.
		/// </summary>
		protected abstract bool GetArgument();

		/// <summary>
		/// Looks up a function by its upper-cased name; null means it is not a known function.
		/// </summary>
		protected abstract Detail Replace4(string NewImageWidth);
		#endregion

		/// <summary>
		/// aFormula must not be null, because its Length is read here. The cursor starts at 0.
		/// </summary>
		protected CielFixture(ExcelFile aXls, bool aIsArrayFormula, string aFormula, TFmReturnType aResultType, bool aCommaAsCharacter, int aMaxLen)
		{
			Openid = FlxConsts.Max_FormulaLen;
			Unidentified = aFormula;
			LenFormula = Unidentified.Length;
			Google = 0;

			WhitespaceStack = new MvxSingleton();

			IndexerName = aResultType;
			IsChecked = aXls;
			StandardValues = true;

			OneLineBlock = aCommaAsCharacter;
			StagedEvents = aMaxLen;

			ChunksLocker = (aXls == null) ? null : aXls.TraverseChunk();
			// Without a workbook, Structure stays false, so references are read in A1 form.
			if (aXls != null)
				Structure = aXls.FormulaReferenceStyle == TReferenceStyle.R1C1;
		}

		#region Utils

		/// <summary>
		/// Single-character form of a token; used wherever one character is compared.
		/// </summary>
		internal static char CreateKey(TFormulaToken aToken)
		{
			return TFormulaMessages.TokenChar(aToken);
		}

		/// <summary>
		/// String form of a token; used for multi-character tokens such as fmGE or fmTrue.
		/// </summary>
		internal static string SetUnchecked(TFormulaToken aToken)
		{
			return TFormulaMessages.TokenString(aToken);
		}

		private static bool IsDigit(char aChar)
		{
			return Char.IsDigit(aChar);
		}

		/// <summary>
		/// Tracks, one character at a time, whether the identifier read so far could still be a
		/// number. NextMsgId means "still numeric", and ContentMd5 receives its value from before
		/// this character. ConcatString means no digit has been seen yet. SystemAssembly counts
		/// dots and ShowArguments counts exponent markers. HasSemantics allows a sign right after
		/// the exponent. Trace for 1.5E+3: digit, one dot, digit, E (count 1, sign allowed), +
		/// (accepted), digit. A second dot or a second E ends the numeric state.
		/// </summary>
		private static bool IsValidSuffix(char aChar, ref DictionaryKey VariableInfo)
		{
			VariableInfo.ContentMd5 = VariableInfo.NextMsgId;
			if (!VariableInfo.NextMsgId)
				return IsDigit(aChar);

			if (VariableInfo.ConcatString && aChar == '.')
			{
				VariableInfo.ConcatString = false;
				VariableInfo.SystemAssembly++;
				VariableInfo.HasSemantics = false;
				return true;
			}

			if (IsDigit(aChar))
			{
				VariableInfo.ConcatString = false;
				VariableInfo.HasSemantics = false;
				return true;
			}

			// While ConcatString is set, only a digit or a dot keeps the text numeric.
			if (VariableInfo.ConcatString)
			{
				VariableInfo.NextMsgId = false;
				return false;
			}

			VariableInfo.ConcatString = false;
			if (aChar == 'e' || aChar == 'E')
			{
				VariableInfo.ShowArguments++;
				VariableInfo.HasSemantics = true;
				if (VariableInfo.ShowArguments > 1)
				{
					VariableInfo.NextMsgId = false;
					return false;
				}
				return true;
			}

			if (aChar == '+' || aChar == '-')
			{
				if (VariableInfo.HasSemantics)
				{
					VariableInfo.HasSemantics = false;
					return true;
				}
			}

			if (aChar == '.')
			{
				VariableInfo.SystemAssembly++;
				if (VariableInfo.SystemAssembly < 2)
				{
					VariableInfo.HasSemantics = false;
					return true;
				}
			}
			VariableInfo.NextMsgId = false;
			return false;
		}

		/// <summary>
		/// Letters (any script), underscore and backslash may start an identifier.
		/// </summary>
		private static bool IsValidIdStartChar(char aChar)
		{
			return Char.IsLetter(aChar) || aChar == '_' || aChar == '\\';
		}

		/// <summary>
		/// Only ASCII letters can form an A1 column, unlike Char.IsLetter.
		/// </summary>
		private static bool IsColumnLetter(char aChar)
		{
			return ((aChar >= 'A' && aChar <= 'Z') || (aChar >= 'a' && aChar <= 'z'));
		}

		/// <summary>
		/// Maps 'A' or 'a' to 1 and 'Z' or 'z' to 26, the digits of the base-26 column number.
		/// </summary>
		private static int ColStrToInt(char aChar)
		{
			return Char.ToUpperInvariant(aChar) - 'A' + 1;
		}

		/// <summary>
		/// Advances without checking LenFormula; callers peek first.
		/// </summary>
		protected void GetHandle()
		{
			++Google;
			if (Google >= Openid)
				FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, Unidentified);
		}

		/// <summary>
		/// Advances only when a character remains, so it is harmless at the end of the formula.
		/// </summary>
		protected void TestAsBsonNull()
		{
			if (Google >= LenFormula)
				return;
			++Google;
			if (Google >= Openid)
				FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, Unidentified);
		}

		/// <summary>
		/// Text from the cursor to the end; empty once everything has been read.
		/// </summary>
		public string IsPublished
		{
			get
			{
				if (Google < LenFormula)
					return Unidentified.Substring(Google);
				return string.Empty;
			}
		}

		/// <summary>
		/// Leaves peekChar unchanged when at the end, so callers' initial ' ' may appear in error
		/// messages.
		/// </summary>
		private bool PeekChar(ref char peekChar)
		{
			if (Google >= LenFormula)
				return false;
			peekChar = Unidentified[Google];
			return true;
		}

		private bool PeekNextChar(ref char nextChar)
		{
			bool Result = (Google + 1 < LenFormula);
			if (Result)
				nextChar = Unidentified[Google + 1];

			return Result;
		}

		/// <summary>
		/// Skips spaces, LF and CR without moving the cursor; tabs are not skipped.
		/// </summary>
		private bool PeekNextNonSpaceChar(ref char nextChar)
		{
			int Pos = Google;
			while (Pos < LenFormula && (Unidentified[Pos] == ' ' || Unidentified[Pos] == '\n' || Unidentified[Pos] == '\r')) Pos++;

			bool Result = (Pos < LenFormula);
			if (Result)
				nextChar = Unidentified[Pos];

			return Result;
		}
		#endregion

		#region Strings & Id

		/// <summary>
		/// Reads an fmStr-quoted literal in which a doubled quote stands for one quote, for example
		/// a""b becomes a"b. The loop stops at a lone quote or at the end of the text; the end case
		/// throws ErrUnterminatedString.
		/// </summary>
		private void PeekString()
		{
			StringBuilder str = new StringBuilder();
			char c = ' ';
			if (!PeekChar(ref c) || c != CreateKey(TFormulaToken.fmStr))
				FlxMessages.ThrowException(FlxErr.ErrNotAString, Unidentified);

			GetHandle();
			bool LoopAgain = false;

			do
			{
				LoopAgain = false;
				if (PeekChar(ref c) && c != CreateKey(TFormulaToken.fmStr))
				{
					str.Append(c);
					GetHandle();
					LoopAgain = true;
				}
				else
				{
					char nextChar = ' ', dummy = ' ';
					if (PeekChar(ref nextChar) && nextChar == CreateKey(TFormulaToken.fmStr) &&
						PeekNextChar(ref dummy) && dummy == CreateKey(TFormulaToken.fmStr))
					{
						str.Append(CreateKey(TFormulaToken.fmStr));
						GetHandle(); //Escaped ".
						GetHandle();
						LoopAgain = true;
					}
				}
			}
			while (LoopAgain);

			if (!PeekChar(ref c))
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Unidentified);

			GetHandle();
			AtomDollar3(str.ToString());
		}

		/// <summary>
		/// Reads a run of identifier characters and then tries, in order: function call, sheet
		/// prefix, cell reference, table reference, number, TRUE/FALSE, defined name and unknown
		/// name. The first success returns.
		/// </summary>
		private void PeekId(SparkleGitBin InnerContent)
		{
			int startPos = Google;
			char c = ' ';
			int ColonPos = -1;
			DictionaryKey VariableInfo = DictionaryKey.SetShowDiskLoc();

			while (PeekChar(ref c) && IsValidChar(c, ColonPos, ref VariableInfo))
			{
				GetHandle();
				if (c == ':')
					ColonPos = Google;
			}

			string aId = Unidentified.Substring(startPos, Google - startPos);
			string UCaseId = aId.ToUpperInvariant();
			// For A1:B2 read from 0, Google is 5 and ColonPos is 3, so RealId is Substring(0, 2) =
			// A1.
			string RealId = ColonPos < 0 ? aId : Unidentified.Substring(startPos, ColonPos - startPos - 1);

			bool Peeked = PeekChar(ref c);
			if (Peeked)
			{
				if (ColonPos < 0 && c == CreateKey(TFormulaToken.fmOpenParen))
				{
					ProcessFunction(null, UCaseId, InnerContent);
					return;
				}

				if (c == CreateKey(TFormulaToken.fmExternalRef))
				{
					ProcessSheetRef(UCaseId, InnerContent);
					return;
				}
			}

			// Rewinds to startPos and reads the whole run as a reference; on failure the cursor
			// returns to the end of the run.
			if (TryReadRef(startPos))
				return;

			if (Peeked && c == CreateKey(TFormulaToken.fmWorkbookOpen) && CanBeTableName(aId))
			{
				ReadTableRef(null, aId, InnerContent);
				return;
			}

			// ContentMd5 says whether the identifier still looked numeric, so TryReadNumber only
			// runs for numeric-looking text.
			if (VariableInfo.ContentMd5 && TryReadNumber(UCaseId))
				return;

			if (PeekSpecialWords(UCaseId))
				return;

			if (ColonPos >= 0)
			{
				// Moves the cursor back onto the colon, so the range operator can process it after
				// the name part.
				Google = ColonPos - 1;
				UCaseId = RealId.ToUpperInvariant();
			}

			bool Error;
			if (ReadXlsName(TXlsNamedRange.AssertInBounds(RealId, out Error), StagedEvents, true))
				return;

			bool ValidRange = TXlsNamedRange.IsValidRangeName(UCaseId, out Error);
			// An unknown name is only accepted in a permissive mode, and only if it is a valid
			// range name with no error.
			if (!(OneLineBlock || (IsChecked != null && IsChecked.AllowEnteringUnknownFunctionsAndNames) || NLogLogger) || !ValidRange || Error)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, UCaseId, Unidentified);

			// Registers the name with the workbook and reports the index it returns.
			AddUnknownName(TXlsNamedRange.AssertInBounds(RealId, out Error));
		}

		private bool CanBeTableName(string s)
		{
			return !TCellAddress.NameIsReserved(s);
		}

		/// <summary>
		/// Reads a table specifier that starts at fmWorkbookOpen, counting nested open and close
		/// brackets. A single quote takes the next character literally. The table is checked to
		/// exist only when there is no sheet and the parser is not permissive; IsChecked must be
		/// non-null on that path.
		/// </summary>
		private void ReadTableRef(string Sheet, string TableName, SparkleGitBin InnerContent)
		{
			if (!OneLineBlock && String.IsNullOrEmpty(Sheet) && !IsChecked.HasTable(TableName))
				FlxMessages.ThrowException(FlxErr.ErrInvalidTable, TableName, Google, Unidentified);

			StringBuilder Scope = new StringBuilder();
			char c = ' ';
			if (!PeekChar(ref c) || c != CreateKey(TFormulaToken.fmWorkbookOpen))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, Google, Unidentified);

			int OpenCount = 1;
			GetHandle();
			while (PeekChar(ref c) && OpenCount > 0)
			{
				Scope.Append(c);
				if (c == '\'')
				{
					GetHandle();
					if (PeekChar(ref c))
						Scope.Append(c);
					else FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Unidentified);
					GetHandle();
				}
				else
				{
					if (c == CreateKey(TFormulaToken.fmWorkbookOpen)) OpenCount++;
					else if (c == CreateKey(TFormulaToken.fmWorkbookClose)) OpenCount--;

					GetHandle();
				}
			}
			if (OpenCount > 0)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, Google, Unidentified);

			// The last character collected must be the closing bracket that brought the count to
			// zero; it is dropped before GetCachedValue.
			if (Scope.Length < 1 || Scope[Scope.Length - 1] != CreateKey(TFormulaToken.fmWorkbookClose))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, Google, Unidentified);

			int StartSheet = -1;
			if (Sheet != null)
			{
				bool Error;
				int dummy;
				// Resolves the sheet name to a sheet index through the workbook.
				StartSheet = IsChecked.ObjectToString(Sheet, false, OneLineBlock, MethodOpened, PositiveLimit, false, out Error, out dummy);
			}

			GetCachedValue(StartSheet, TableName, Scope.ToString(0, Scope.Length - 1));
		}

		private void AddUnknownName(string Name)
		{
			int nl = IsChecked.ShowWidget(Name, 0, 0);
			SetMargins(nl);
		}

		/// <summary>
		/// Calls IsValidSuffix first so the numeric state sees every character. Characters above
		/// 127 are always accepted. A colon is accepted only if none has been seen, and '?' and
		/// U+061F are accepted as well.
		/// </summary>
		private static bool IsValidChar(char aChar, int ColonPos, ref DictionaryKey VariableInfo)
		{
			bool Result = IsValidSuffix(aChar, ref VariableInfo);
			if (aChar > 127)
				return true;

			return Result || IsValidIdStartChar(aChar) || aChar == '$' || aChar == '.' ||
				(aChar == ':' && ColonPos < 0) || aChar == '?' || aChar == '\u061F';
		}

		/// <summary>
		/// Checks that each fmStr inside the text is doubled, then collapses each pair. For example
		/// ab""c gives ab"c, while ab"c throws ErrUnterminatedString.
		/// </summary>
		private static string PrepareString(string tks)
		{
			for (int i = tks.IndexOf(CreateKey(TFormulaToken.fmStr), 0); i > 0; i = tks.IndexOf(CreateKey(TFormulaToken.fmStr), i + 2))
			{
				if (i + 1 >= tks.Length || tks[i + 1] != CreateKey(TFormulaToken.fmStr))
					FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, tks);
				if (i + 2 >= tks.Length)
					break;
			}

			return tks.Replace(SetUnchecked(TFormulaToken.fmStr) + SetUnchecked(TFormulaToken.fmStr), SetUnchecked(TFormulaToken.fmStr));
		}

		/// <summary>
		/// Converts one array-constant cell. Empty text gives null. Quoted text gives a string,
		/// TRUE/FALSE (any case) give bool, fmErrStart text gives an error value, and anything else
		/// is parsed as a float.
		/// </summary>
		private static object ConvertArrayValue(string s)
		{
			if (s.Length <= 0)
				return null;

			if (s[0] == CreateKey(TFormulaToken.fmStr))
			{
				if (s.Length <= 1 || (s[s.Length - 1] != CreateKey(TFormulaToken.fmStr)))
					FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, s);
				return PrepareString(s.Substring(1, s.Length - 2));
			}

			if (String.Equals(s, SetUnchecked(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
				return true;
			if (String.Equals(s, SetUnchecked(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
				return false;

			if (s[0] == CreateKey(TFormulaToken.fmErrStart))
				return (TFlxFormulaErrorValue)TFormulaMessages.GetConverters(s, true);

			return TFormulaMessages.StringToFloat(s);
		}

		/// <summary>
		/// Parses with the invariant culture, so the decimal point is always '.'. Whole values from
		/// 0 to 65535, such as 1.5E3 = 1500, take the ushort branch; 70000 or 2.5 take the other
		/// branch.
		/// </summary>
		private bool TryReadNumber(string UCaseId)
		{
			if (UCaseId == null || UCaseId.Length < 1 || !IsDigit(UCaseId[0]) && UCaseId[0] != '.')
				return false;

			double d = 0;

			if (!SimpleObject.SetIdMember(UCaseId, CultureInfo.InvariantCulture, out d))
				return false;

			if (Math.Floor(d) == d && d <= ushort.MaxValue && d >= 0)
			{
				ushort us = Convert.ToUInt16(d);
				CanMatch(us);
			}
			else
				CanMatch(d);
			return true;
		}
		#endregion

		#region Arrays

		/// <summary>
		/// Splits the text between fmOpenArray and fmCloseArray on column and row separators. It
		/// records the column count of the first row and requires every later row to match. For
		/// 1,2;3,4 this gives Rows 2, Columns 2 and four values. For 1,2;3 the last row has 1
		/// column against 2, so it throws ErrArrayNotSquared.
		/// </summary>
		private void PeekArray()
		{
			List<Object> Arr = new List<Object>();
			int Rows = 1;
			int Columns = 1;
			int Columns1stRow = 0;

			char c = ' ';
			if (!PeekChar(ref c) || c != CreateKey(TFormulaToken.fmOpenArray))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, Google, Unidentified);

			StringBuilder Current = new StringBuilder();
			GetHandle();
			while (PeekChar(ref c) && c != CreateKey(TFormulaToken.fmCloseArray))
			{
				GetHandle();
				if (c == CreateKey(TFormulaToken.fmArrayRowSep))
				{
					// The first row separator fixes the expected column count; later ones compare
					// against it.
					if (Rows == 1) Columns1stRow = Columns;
					else if (Columns != Columns1stRow)
						FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, Unidentified);
					++Rows;
					Columns = 1;

					Arr.Add(ConvertArrayValue(Current.ToString()));
					Current.Length = 0;
				}
				else if (c == CreateKey(TFormulaToken.fmArrayColSep))
				{
					++Columns;
					Arr.Add(ConvertArrayValue(Current.ToString()));
					Current.Length = 0;
				}
				else
					Current.Append(c);
			}
			// The value after the last separator is stored here, since only separators store
			// values inside the loop.
			Arr.Add(ConvertArrayValue(Current.ToString()));
			if (Rows > 1 && Columns1stRow != Columns)
				FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, Unidentified);
			if (Arr.Count != Rows * Columns)
				FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, Unidentified);

			// Reaching the end of the text without fmCloseArray throws ErrMissingParen.
			if (!PeekChar(ref c))
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, Unidentified);

			GetHandle();

			object[,] Data = new object[Rows, Columns];

			int Ind = 0;
			for (int r = 0; r < Rows; r++)
				for (int i = 0; i < Columns; i++)
					Data[r, i] = Arr[Ind++];

			IgnoreMethods(Data);
		}
		#endregion

		#region Functions

		/// <summary>
		/// Parses arguments after the opening parenthesis, which TestAsBsonNull skips. An argument
		/// that does not move the cursor is empty. It is reported through GetModel if it follows a
		/// separator or comes before one; otherwise the list is empty and the count is decremented
		/// to cancel the increment below. For SUM(1,,2) the count is 3; for NOW() it is 0.
		/// </summary>
		private void ProcessFunctionArguments(Detail Func, ref int ArgsCount, SparkleGitBin InnerContent)
		{
			TestAsBsonNull();
			char c = ' ';
			bool FirstArg = true;

			while (FirstArg)
			{
				int OldCP = Google;
				// Once a parameter expects an array, Lexeme stays set for the rest of the
				// arguments.
				if (!InnerContent.Lexeme)
					InnerContent.Lexeme = (Func.GetDbCommand(ArgsCount) == TFmReturnType.Array);

				PeekExpression(InnerContent.IsFixed());
				if (Google == OldCP)
				{
					TestNullKey();
					if (ArgsCount > 0 || (PeekChar(ref c) && c == CreateKey(TFormulaToken.fmFunctionSep)))
					{
						DefineField();
						GetModel();
					}
					else
					{
						RescheduleJob();
						ArgsCount = ArgsCount - 1;
					}
				}
				else
				{
					TraceMessage(Func.GetDbCommand(ArgsCount), InnerContent, Func.ResponseTo);

					TestNullKey();
					// After a non-empty argument, only whitespace before a parenthesis is emitted;
					// see UrlPolicy.
					UrlPolicy();
				}

				if (PeekChar(ref c))
				{
					if (c == CreateKey(TFormulaToken.fmFunctionSep))
					{
						GetHandle();
						if (!PeekChar(ref c))
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Unidentified);
					}
					else if (c == CreateKey(TFormulaToken.fmCloseParen))
						FirstArg = false;
					else
						FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, Google, Unidentified);
				}
				else
					FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Unidentified);

				ArgsCount = ArgsCount + 1;
			}

			if (!PeekChar(ref c))
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, Unidentified);
			GetHandle();
			// CssResponse and IsGroupJoin are the accepted minimum and maximum argument counts.
			if (ArgsCount < Func.CssResponse || ArgsCount > Func.IsGroupJoin)
				FlxMessages.ThrowException(FlxErr.ErrInvalidNumberOfParams, Func.OptionalInput, Func.CssResponse, Func.IsGroupJoin, ArgsCount);
		}

		/// <summary>
		/// Resolves a function name. A built-in found by Replace4 is used directly. Otherwise a
		/// user function defined in the workbook, or any name in a permissive mode, is treated as
		/// user-defined. It is registered as internal or external, and one extra argument is
		/// counted for it.
		/// </summary>
		private void ProcessFunction(string Sheet, string FuncName, SparkleGitBin InnerContent)
		{
			int NumArgs = 0;
			int ExtraArgs = 0;
			bool AllowAny = OneLineBlock || (IsChecked != null && IsChecked.AllowEnteringUnknownFunctionsAndNames);

			if (OneLineBlock && FuncName.StartsWith("_xlfn.", StringComparison.OrdinalIgnoreCase))
				FuncName = FuncName.Substring("_xlfn.".Length);

			Detail Func = Replace4(FuncName);
			if (IsChecked != null && Func == null && FuncName != null && FuncName.Length > 0)
			{
				MyObject so = IsChecked.IsDefined(FuncName);
				if (so != null || AllowAny)
				{
					TUserDefinedFunctionLocation Loc = TUserDefinedFunctionLocation.External;
					string ExternalName = FuncName;

					if (so != null)
					{
						ExternalName = so.CallGetter.InternalName;
						Loc = so.DecrementRole;
					}

					// In the workbook's allow-unknown mode (but not OneLineBlock), an undefined
					// name is registered as an internal function.
					if (AllowAny && !OneLineBlock && so == null) Loc = TUserDefinedFunctionLocation.Internal;

					Func = NullDispatcher.FormatMessage(255);

					int peekPage = 0;
					int rc = 0;
					if (Loc == TUserDefinedFunctionLocation.Internal)
					{
						if (StandardValues)
							IsChecked.HeaderKeyPress(ExternalName, false, out rc);
						SetMargins(rc);
					}
					else
					{
						if (StandardValues)
						{
							if (Sheet != null)
								AssetPaths(Sheet, ExternalName);
							else
							{
								IsChecked.AtomHeadOfWord(ExternalName, out peekPage, out rc);
								UpdateContent(peekPage, rc);
							}
						}
					}
				}
				// Set even when no function is found; in that case Func stays null and the next
				// check throws.
				ExtraArgs = 1;
				TestNullKey();
			}

			if (Func == null)
				FlxMessages.ThrowException(FlxErr.ErrFunctionNotFound, FuncName, Unidentified);

			if (StandardValues && Func.VerbatimBit)
			{
				int dummy;
				IsChecked.HeaderKeyPress(Func.StringA, true, out dummy);
			}

			ProcessFunctionArguments(Func, ref NumArgs, InnerContent.EnterStopped(true));
			NotifyExited(Func, (byte)(NumArgs + ExtraArgs));
		}

		/// <summary>
		/// Case-insensitive match against the token strings for TRUE and FALSE.
		/// </summary>
		private bool PeekSpecialWords(string UCaseID)
		{
			if (String.Equals(UCaseID, SetUnchecked(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
			{
				IncludeEvent(true);
				return true;
			}
			if (String.Equals(UCaseID, SetUnchecked(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
			{
				IncludeEvent(false);
				return true;
			}
			return false;
		}
		#endregion

		#region Constants
		/// <summary>
		/// Handles a one-character predefined name. The cursor moves past it only when the lookup
		/// succeeds.
		/// </summary>
		private void ReadConstant(string Name, int MaxLen)
		{
			if (ReadXlsName(Name, MaxLen, true))
			{
				TestAsBsonNull();
				return;
			}
		}

		private bool ReadXlsName(string Name, int MaxLen, bool Option)
		{
			int ResultLen = ParseTopLevel(Name, MaxLen, Option);
			if (ResultLen >= 0)
			{
				SetMargins(ResultLen);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns -1 when there is no workbook or the name is not found, and the name's index
		/// otherwise.
		/// </summary>
		protected int ParseTopLevel(string Name, int MaxLen, bool Option)
		{
			if (ChunksLocker == null)
				return -1;

			return ChunksLocker.EnsureSize(Name, MaxLen, Option);
		}

		/// <summary>
		/// Compares the upper-cased text with each error string. An exact match returns true at
		/// once. Mapped becomes true if the text is a prefix of any error string, meaning more
		/// characters could still complete a match.
		/// </summary>
		private static bool FindErrorString(string ErrText, ref TFlxFormulaErrorValue ErrValue, ref bool Mapped)
		{
			ErrText = ErrText.ToUpperInvariant();

			Mapped = false;

			foreach (TFlxFormulaErrorValue Err in SimpleObject.ReadNativeType(typeof(TFlxFormulaErrorValue)))
			{
				string str = TFormulaMessages.ErrString(Err);
				bool TotalMatch = ErrText.Length <= str.Length && str.StartsWith(ErrText, StringComparison.Ordinal);
				if (TotalMatch && ErrText.Length == str.Length)
				{
					ErrValue = Err;
					return true;
				}

				if (TotalMatch)
					Mapped = true;
			}

			return false;
		}

		/// <summary>
		/// Grows the text one character at a time until it equals an error string. It throws as
		/// soon as no error string starts with it. For #N/A, the checks are #, #N, #N/ (all
		/// prefixes) and then #N/A (exact).
		/// </summary>
		private void PeekErrorString()
		{
			int StartPos = Google;
			char actChar = ' ';
			string actStr = string.Empty;

			while (PeekChar(ref actChar))
			{
				GetHandle();
				actStr = Unidentified.Substring(StartPos, Google - StartPos).ToUpperInvariant();

				TFlxFormulaErrorValue ErrSearch = TFlxFormulaErrorValue.ErrNA;
				bool Mapped = false;
				if (FindErrorString(actStr, ref ErrSearch, ref Mapped))
				{
					if (ErrSearch == TFlxFormulaErrorValue.ErrRef) //to detect 3D refs. #REF!Sheet1!A1
						GetHmacLength();
					else
						SwapSides(ErrSearch);
					return;
				}

				if (!Mapped)
					break;
			}

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, actStr, Unidentified);
		}

		/// <summary>
		/// Consumes characters while they match the ErrRef string and returns true only when all of
		/// it has been read. A partial match leaves the matched characters consumed.
		/// </summary>
		private bool ReadRefError()
		{
			char actChar = ' ';
			int pos = 0;
			string TestStr = TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
			while (PeekChar(ref actChar) && actChar == TestStr[pos])
			{
				GetHandle();
				if (pos >= TestStr.Length - 1)
					return true;

				++pos;
			}
			return false;
		}

		/// <summary>
		/// Reads one reference endpoint. Row and column come back one-based, or -1 on failure.
		/// IsInt64 means no column part and DbConnection means no row part; both start true.
		/// AtLineStart reports an ErrRef endpoint. A missing part is marked absolute, so for the
		/// whole column A the row is absolute.
		/// </summary>
		public void EmitContainer(ref bool EmptyTemplate, ref bool IsVirtual, ref int HasPublicKey, ref int Artist, out bool IsInt64, out bool DbConnection, out bool AtLineStart)
		{
			EmptyTemplate = ArgLocals;
			IsVirtual = ArgLocals;
			AtLineStart = false;

			DbConnection = true;
			IsInt64 = true;

			char actChar = ' ';
			if (PeekChar(ref actChar) && actChar == CreateKey(TFormulaToken.fmErrStart))
			{
				// The ErrRef case clears both "missing part" flags and sets both numbers to -1;
				// callers check AtLineStart first.
				AtLineStart = ReadRefError();
				HasPublicKey = -1;
				Artist = -1;
				IsInt64 = false;
				DbConnection = false;
				return;
			}

			if (Structure)
			{
				if (!SaveToMemento(ArgLocals, ref EmptyTemplate, ref IsVirtual, out HasPublicKey, out Artist, ref IsInt64, ref DbConnection))
				{
					HasPublicKey = -1;
					Artist = -1;
					// A failed R1C1 read returns before the absolute-flag adjustments at the end.
					return;
				}
			}
			else
			{
				ReadA1Ref(ref EmptyTemplate, ref IsVirtual, out HasPublicKey, out Artist, ref IsInt64, ref DbConnection);
			}

			if (DbConnection)
				EmptyTemplate = true;
			if (IsInt64)
				IsVirtual = true;
		}

		/// <summary>
		/// Delegates R1C1 parsing to TCellAddress.AssignSetting, which moves the cursor by ref and
		/// also receives Automatic, Entities and the Openid limit.
		/// </summary>
		public bool SaveToMemento(bool AsOfUtc, ref bool Descriptor, ref bool KeyToken, out int XmlSerializer, out int ThreadPoolSize, ref bool IsOver9000, ref bool IDontWork)
		{
			return TCellAddress.AssignSetting(Unidentified, ref Google, AsOfUtc, Automatic, Entities, ref Descriptor, ref KeyToken, out XmlSerializer, out ThreadPoolSize, ref IsOver9000, ref IDontWork, Openid);
		}

		/// <summary>
		/// Reads optional fmAbsoluteRef, base-26 column letters, optional fmAbsoluteRef, then
		/// decimal row digits. AB gives 1*26+2 = 28. Each loop stops once its value passes the
		/// maximum plus one, so long inputs cannot grow the number without limit.
		/// </summary>
		private void ReadA1Ref(ref bool RowAbs, ref bool ColAbs, out int Row, out int Col, ref bool NoCol, ref bool NoRow)
		{
			char c = ' ';
			if (PeekChar(ref c) && c == CreateKey(TFormulaToken.fmAbsoluteRef))
			{
				ColAbs = true;
				GetHandle();
			}

			Col = 0;
			while (PeekChar(ref c) && IsColumnLetter(c) && Col <= FlxConsts.Max_Columns + 1)
			{
				NoCol = false;
				GetHandle();
				Col = Col * (ColStrToInt('Z')) + ColStrToInt(c);
			}

			// A leading fmAbsoluteRef with no letters after it belongs to the row, for a row-only
			// endpoint.
			if (ColAbs && NoCol)
			{
				ColAbs = false;
				RowAbs = true;
			}
			else if (PeekChar(ref c) && c == CreateKey(TFormulaToken.fmAbsoluteRef))
			{
				RowAbs = true;
				GetHandle();
			}

			Row = 0;
			while (PeekChar(ref c) && IsDigit(c) && Row <= FlxConsts.Max_Rows + 1)
			{
				NoRow = false;
				GetHandle();
				Row = Row * 10 + (c - '0');
			}
		}

		private void ProcessExternalName(string Sheet, string Name)
		{
			AssetPaths(Sheet, Name);
		}

		/// <summary>
		/// Like PeekId's scan, but without the numeric state; any number of dots and colons are
		/// accepted.
		/// </summary>
		private string PeekRefId()
		{
			int StartPos = Google;
			char c = ' ';
			while (PeekChar(ref c) && (IsValidIdStartChar(c) || IsDigit(c) || c == '.' || c == ':'))
			{
				GetHandle();
			}

			return Unidentified.Substring(StartPos, Google - StartPos);
		}

		private string PeekQuotedId()
		{
			char c = ' ';
			if (!PeekChar(ref c))
				return "";

			if (c != CreateKey(TFormulaToken.fmSingleQuote))
				return "";

			return ReadQuotedString();
		}

		/// <summary>
		/// Parses what follows a sheet prefix. It tries a function call, then a cell endpoint:
		/// ErrRef, a range, an R1C1 whole row or column, or a single cell. Anything that is not a
		/// valid cell falls back to a table reference or an external name.
		/// </summary>
		private void Process3DRef(string Sheet, SparkleGitBin InnerContent)
		{
			bool IsP1Mixed = false;
			bool IsP1AbsRow = false;

			int P1Rows = 0;
			int P1Cols = 0;
			bool P1Relative;
			bool P1Index;
			bool P1ThenCol;

			int FuncDefNameStart = Google;
			string ReadFuncName = PeekRefId(); //trying to read a function name.
			string NameOrString = ReadFuncName;
			// Nothing unquoted was read, so the name may be a quoted one instead.
			if (FuncDefNameStart == Google)
				NameOrString = PeekQuotedId(); //trying to read a quoted name.

			string UCaseID = ReadFuncName.ToUpperInvariant();
			int FuncDefRefStart = Google;
			char c = ' ';
			if (PeekChar(ref c) && c == CreateKey(TFormulaToken.fmOpenParen))
			{
				ProcessFunction(Sheet, UCaseID, InnerContent);
				return;
			}

			// Rewinds so the cell reader starts at the beginning of the identifier.
			Google = FuncDefNameStart;

			char dummy = ' ';

			EmitContainer(ref IsP1Mixed, ref IsP1AbsRow, ref P1Rows, ref P1Cols, out P1Relative, out P1Index, out P1ThenCol);

			if (P1ThenCol)
			{
				HasCondition(Sheet);
				return;
			}

			c = ' ';
			if (PeekChar(ref c) && c == CreateKey(TFormulaToken.fmRangeSep) && ProcessRangeEnd(Sheet, P1Rows, P1Cols, IsP1Mixed, IsP1AbsRow, P1Relative, P1Index, -1))
				return;

			// In R1C1 style, an endpoint missing exactly one part covers a whole row or column:
			// rows 0..Max_Rows when the row is missing, and columns 0..Max_Columns when the column
			// is missing.
			if (P1Relative | P1Index && Structure && P1Relative ^ P1Index)
			{
				int rmin = P1Index ? 0 : P1Rows - 1;
				int rmax = P1Index ? FlxConsts.Max_Rows : P1Rows - 1;
				int cmin = P1Relative ? 0 : P1Cols - 1;
				int cmax = P1Relative ? FlxConsts.Max_Columns : P1Cols - 1;
				CreateAction(Sheet, rmin, rmax, cmin, cmax, IsP1Mixed, IsP1Mixed, IsP1AbsRow, IsP1AbsRow);
				return;
			}

			// If we read a partial cell (e.g. "A"), but the next char is a letter, number or dot, this is not a ref, but a name,
			// so we reread it as a name.
			if ((P1Rows > FlxConsts.Max_Rows + 1 || P1Rows <= 0 || P1Cols <= 0 || P1Cols > FlxConsts.Max_Columns + 1 ||
				(PeekChar(ref dummy) && (IsValidIdStartChar(dummy) || IsDigit(dummy) || dummy == '.'))))
			{
				// FuncDefRefStart is the position just after the identifier, so the fallbacks
				// continue from there.
				Google = FuncDefRefStart;
				if (PeekChar(ref c) && c == CreateKey(TFormulaToken.fmWorkbookOpen) && CanBeTableName(UCaseID))
				{
					ReadTableRef(Sheet, ReadFuncName, InnerContent);
					return;
				}

				Google = FuncDefRefStart;
				ProcessExternalName(Sheet, NameOrString);
				return;
			}

			int Row = P1Rows - 1;
			int Col = P1Cols - 1;

			CanInlineInto(Sheet, Row, Col, IsP1Mixed, IsP1AbsRow);
		}

		/// <summary>
		/// Reads the endpoint after fmRangeSep, whose position is Ref2Start. If neither endpoint
		/// has a column, columns become 1..Max_Columns+1. If neither has a row, rows become
		/// 1..Max_Rows+1. For 3:5 this gives zero-based columns 0..Max_Columns. On any failure the
		/// cursor returns to Ref2Start and false lets the caller reread.
		/// </summary>
		private bool ProcessRangeEnd(string Sheet, int Row1, int Col1, bool RowAbs1, bool ColAbs1, bool FullRow1, bool FullCol1, int MaxPos)
		{
			bool IsP2Mixed = false;
			bool IsP2AbsRow = false;

			int P2Rows = 0;
			int P2Cols = 0;

			int Ref2Start = Google;

			TestAsBsonNull();

			bool P2Relative;
			bool P2Index, P2ThenCol;
			EmitContainer(ref IsP2Mixed, ref IsP2AbsRow, ref P2Rows, ref P2Cols, out P2Relative, out P2Index, out P2ThenCol);

			if (P2ThenCol)
			{
				Google = Ref2Start;
				return false;
			}

			if (FullRow1 & P2Relative)
			{
				Col1 = 1;
				P2Cols = FlxConsts.Max_Columns + 1;
			}

			if (FullCol1 & P2Index)
			{
				Row1 = 1;
				P2Rows = FlxConsts.Max_Rows + 1;
			}

			if ((P2Rows > FlxConsts.Max_Rows + 1 || P2Rows <= 0 || P2Cols <= 0 || P2Cols > FlxConsts.Max_Columns + 1)
				|| Row1 > FlxConsts.Max_Rows + 1 || Row1 <= 0 || Col1 <= 0 || Col1 > FlxConsts.Max_Columns + 1)
			{
				Google = Ref2Start;  //not a valid range end, re read it as a name.
				return false;
			}

			int minRow = Row1 - 1;
			int minCol = Col1 - 1;
			int maxRow = P2Rows - 1;
			int maxCol = P2Cols - 1;

			// Reported as a sheet area or a plain area only when the reference really ends here;
			// see IsRefEnd.
			if (IsRefEnd(MaxPos))
			{
				if (Sheet != null)
					CreateAction(Sheet, minRow, maxRow, minCol, maxCol, RowAbs1, IsP2Mixed, ColAbs1, IsP2AbsRow);
				else
					GetTheType(minRow, maxRow, minCol, maxCol, RowAbs1, IsP2Mixed, ColAbs1, IsP2AbsRow);
				return true;
			}

			Google = Ref2Start;
			return false;
		}

		/// <summary>
		/// Rewinds to StartOfRef and reads a reference that must end by the current position, which
		/// becomes MaxPos. On failure the cursor is restored.
		/// </summary>
		private bool TryReadRef(int StartOfRef)
		{
			int StartPos = Google;
			Google = StartOfRef;
			if (!ReadRef(StartPos))
			{
				Google = StartPos;
				return false;
			}

			return true;
		}

		/// <summary>
		/// With no limit, or once the limit is reached, the reference ends at the end of the text
		/// or before a character that cannot continue a name (so A1B is not a reference). Before
		/// the limit, only a following fmRangeSep ends it. Example: for A1:B2 with MaxPos 5, after
		/// A1 the cursor is at 2 and the colon follows, so the result is true.
		/// </summary>
		private bool IsRefEnd(int MaxPos)
		{
			if (MaxPos < 0 || Google >= MaxPos)
			{
				if (Google >= LenFormula)
					return true;

				return (!IsValidIdStartChar(Unidentified[Google]) && !IsDigit(Unidentified[Google]));
			}

			//The ref was read before reaching MaxPos: it only ends here if a range separator follows.
			if (Google < MaxPos && Unidentified[Google] == CreateKey(TFormulaToken.fmRangeSep))
				return true;

			return false;
		}

		/// <summary>
		/// Used when a factor starts with fmAbsoluteRef, which must begin a reference; otherwise
		/// the consumed text is reported as an unexpected id.
		/// </summary>
		private void ReadAbsoluteRef()
		{
			int StartPos = Google;
			if (!ReadRef(-1))
			{
				string id = Unidentified.Substring(StartPos, Google - StartPos).ToUpperInvariant();
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, id, Unidentified);
			}
		}

		private bool ReadRef(int MaxPos)
		{
			bool IsP2Mixed = false;
			bool IsP2AbsRow = false;

			int P2Rows = 0;
			int P2Cols = 0;
			bool P2Relative;
			bool P2Index, P2ThenCol;

			EmitContainer(ref IsP2Mixed, ref IsP2AbsRow, ref P2Rows, ref P2Cols, out P2Relative, out P2Index, out P2ThenCol);

			// An ErrRef endpoint is not expected on this path and raises ErrInternal.
			if (P2ThenCol)
				FlxMessages.ThrowException(FlxErr.ErrInternal);

			if (!P2Relative && !P2Index)
			{
				if (P2Rows > FlxConsts.Max_Rows + 1 || P2Rows <= 0 || P2Cols <= 0 || P2Cols > FlxConsts.Max_Columns + 1)
					return false;
			}

			char c = ' ';
			// An R1C1 endpoint missing exactly one part is a whole row or column and needs no
			// second endpoint.
			if (Structure && P2Index ^ P2Relative)
			{
				if (IsRefEnd(MaxPos))
				{
					int dminRow = P2Index ? 0 : P2Rows - 1;
					int dmaxRow = P2Index ? FlxConsts.Max_Rows : P2Rows - 1;
					int dminCol = P2Relative ? 0 : P2Cols - 1;
					int dmaxCol = P2Relative ? FlxConsts.Max_Columns : P2Cols - 1;

					GetTheType(dminRow, dmaxRow, dminCol, dmaxCol, IsP2Mixed, IsP2Mixed, IsP2AbsRow, IsP2AbsRow);
				}
			}
			else
			{
				bool done = false;
				if (PeekChar(ref c) && c == CreateKey(TFormulaToken.fmRangeSep))
				{
					done = ProcessRangeEnd(null, P2Rows, P2Cols, IsP2Mixed, IsP2AbsRow, P2Relative, P2Index, MaxPos);
				}

				if (!done)
				{
					// In A1 style, a partial endpoint such as a lone column is only valid as part
					// of a range.
					if (P2Index | P2Relative)
						return false;

					int maxRow = P2Rows - 1;
					int maxCol = P2Cols - 1;
					if (IsRefEnd(MaxPos))
						AllColumns(maxRow, maxCol, IsP2Mixed, IsP2AbsRow);
				}
			}
			return IsRefEnd(MaxPos);
		}

		private void ProcessSheetRef(string Sheet, SparkleGitBin InnerContent)
		{
			char c = ' ';

			if (!PeekChar(ref c) || c != CreateKey(TFormulaToken.fmExternalRef))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, Google, Unidentified);

			GetHandle();
			Process3DRef(Sheet, InnerContent);
		}

		/// <summary>
		/// Quoted text not followed by fmExternalRef is treated as a name with an empty sheet.
		/// </summary>
		private void ProcessQuotedSheet(SparkleGitBin InnerContent)
		{
			string Sheet = ReadQuotedString();
			char c = ' ';
			if (!PeekChar(ref c) || c != CreateKey(TFormulaToken.fmExternalRef))
			{
				ProcessExternalName("", Sheet);
				return;
			}

			ProcessSheetRef(Sheet, InnerContent);
		}

		/// <summary>
		/// Reads a single-quoted string in which a doubled quote is an escaped quote: It''s becomes
		/// It's. A missing closing quote throws ErrUnterminatedString.
		/// </summary>
		private string ReadQuotedString()
		{
			StringBuilder Root = new StringBuilder();
			char c = ' ';
			char SingleQuote = CreateKey(TFormulaToken.fmSingleQuote);
			if (!PeekChar(ref c) || c != SingleQuote)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, Google, Unidentified);
			GetHandle();

			bool LoopAgain = false;
			do
			{
				LoopAgain = false;
				if (PeekChar(ref c) && c != SingleQuote)
				{
					Root.Append(c);
					GetHandle();
					LoopAgain = true;
				}
				else
				{
					char nextChar = ' ', dummy = ' ';
					if (PeekChar(ref nextChar) && nextChar == SingleQuote &&
						PeekNextChar(ref dummy) && dummy == SingleQuote)
					{
						Root.Append(SingleQuote);
						GetHandle();
						GetHandle(); //Escaped '.
						LoopAgain = true;
					}
				}
			}
			while (LoopAgain);

			if (!PeekChar(ref c) || c != SingleQuote)
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Unidentified);
			GetHandle();
			return Root.ToString();
		}

		/// <summary>
		/// Reads a bracketed workbook part, counting nested brackets. If nothing usable follows, it
		/// tries the content as a table reference. Otherwise it appends the sheet name up to
		/// fmExternalRef, so the sheet passed on is the bracket part plus the sheet name.
		/// </summary>
		private void ProcessWorkbookRef(SparkleGitBin InnerContent)
		{
			StringBuilder ExternalName = new StringBuilder();
			char c = ' ';
			char StartRef = CreateKey(TFormulaToken.fmWorkbookOpen);
			if (!PeekChar(ref c) || c != StartRef)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, Google, Unidentified);
			GetHandle();
			ExternalName.Append(StartRef);
			char EndRef = CreateKey(TFormulaToken.fmWorkbookClose);
			int OpenQuotes = 0;
			while (PeekChar(ref c))
			{
				if (c == EndRef)
				{
					if (OpenQuotes <= 0)
						break;

					--OpenQuotes;
				}
				if (c == StartRef)
					++OpenQuotes;

				ExternalName.Append(c);
				GetHandle();
			}

			if (!PeekChar(ref c) || c != EndRef)
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Unidentified);
			GetHandle();
			ExternalName.Append(EndRef);

			StartRef = CreateKey(TFormulaToken.fmExternalRef);
			// PeekExternalPlaceHolderObject runs only when the next character cannot start a name
			// or a sheet separator. If it declines, the sheet scan continues.
			if (!(PeekChar(ref c) && (IsValidIdStartChar(c) || c == StartRef)) && PeekExternalPlaceHolderObject(ExternalName))
				return;

			while (PeekChar(ref c) && c != StartRef) //Excel Name
			{
				ExternalName.Append(c);
				GetHandle();
			}

			if (!PeekChar(ref c) || c != StartRef)
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Unidentified);

			ProcessSheetRef(ExternalName.ToString(), InnerContent);
		}

		/// <summary>
		/// Gets a table name for the current position from the workbook and passes the text between
		/// the brackets (both brackets stripped). An unknown table is declined unless the parser is
		/// permissive.
		/// </summary>
		private bool PeekExternalPlaceHolderObject(StringBuilder Duration)
		{
			string TableName = IsChecked.GetTableName(StagedEvents, Automatic + 1, Entities + 1);
			if (!OneLineBlock && !IsChecked.HasTable(TableName))
				return false;

			GetCachedValue(-1, TableName, Duration.ToString().Substring(1, Duration.Length - 2));
			return true;
		}
		#endregion

		private void PeekFactor(SparkleGitBin InnerContent)
		{
			char c = ' ';
			if (PeekNextNonSpaceChar(ref c))
			{
				// StartPos is taken before whitespace is consumed, so GetSaturation can rewind to
				// it.
				int StartPos = Google;
				TestNullKey();

				if (c == CreateKey(TFormulaToken.fmOpenParen))
				{
					GetHandle();
					PeekExpression(InnerContent.EnterStopped(false));

					if (!PeekNextNonSpaceChar(ref c) || c != CreateKey(TFormulaToken.fmCloseParen))
						FlxMessages.ThrowException(FlxErr.ErrMissingParen, Unidentified);

					// Whitespace before the closing parenthesis is recorded, the parenthesis is
					// consumed, and then the whitespace is emitted ahead of IntSpecGroups.
					TestNullKey();
					TestAsBsonNull();
					RescheduleJob();
					IntSpecGroups();
				}
				else if (c == CreateKey(TFormulaToken.fmStr))
					PeekString();
				else if (c == CreateKey(TFormulaToken.fmOpenArray))
					PeekArray();
				else if (c == CreateKey(TFormulaToken.fmErrStart))
					PeekErrorString();
				else if (IsValidIdStartChar(c) || IsDigit(c) || c == '.' || IsBangStart(c))
				{
					PeekId(InnerContent);
				}
				else if (c == CreateKey(TFormulaToken.fmAbsoluteRef))
				{
					ReadAbsoluteRef();
				}
				else if (c == CreateKey(TFormulaToken.fmSingleQuote))
				{
					ProcessQuotedSheet(InnerContent);
				}
				else if (c == CreateKey(TFormulaToken.fmWorkbookOpen))
				{
					ProcessWorkbookRef(InnerContent);
				}
				else if (IsPredefinedName(c))
				{
					ReadConstant(Convert.ToString(c, CultureInfo.InvariantCulture), StagedEvents);
				}
				else if (InnerContent.FoundIssues &&
					(c == CreateKey(TFormulaToken.fmCloseParen) || c == CreateKey(TFormulaToken.fmFunctionSep)) &&
					IsEmptyArgument(StartPos))
				{
					// An empty argument: the whitespace record is dropped and the cursor goes back
					// to StartPos. ProcessFunctionArguments then sees no movement and reports an
					// empty argument.
					GetSaturation(StartPos);
				}
				else if (!ToJsonRaw(c))
					FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, Google + 1, Unidentified);
			}
			else
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Unidentified);
		}

		/// <summary>
		/// True when the character before Pos is an opening parenthesis or a function separator;
		/// positions 0 and 1 always give false.
		/// </summary>
		private bool IsEmptyArgument(int Pos)
		{
			if (Pos <= 1)
				return false;

			return Unidentified[Pos - 1] == CreateKey(TFormulaToken.fmOpenParen) || Unidentified[Pos - 1] == CreateKey(TFormulaToken.fmFunctionSep);
		}

		private bool IsBangStart(char aChar)
		{
			// A leading '!' is accepted only when both PositiveLimit and OneLineBlock are set.
			return PositiveLimit && OneLineBlock && aChar == '!';
		}

		/// <summary>
		/// A character is a predefined name when its code is a defined InternalNameRange value.
		/// </summary>
		private static bool IsPredefinedName(char aChar)
		{
			return Enum.IsDefined(typeof(InternalNameRange), (InternalNameRange)aChar);
		}

		#region Grammar
		private bool NextIsOperand()
		{
			char curChar = ' ';
			if (!PeekNextNonSpaceChar(ref curChar))
				return false;

			return IsValidIdStartChar(curChar) || IsDigit(curChar)
				|| curChar == CreateKey(TFormulaToken.fmErrStart) || curChar == CreateKey(TFormulaToken.fmSingleQuote)
				|| curChar == CreateKey(TFormulaToken.fmOpenParen) || curChar == CreateKey(TFormulaToken.fmWorkbookOpen)
				|| curChar == CreateKey(TFormulaToken.fmAbsoluteRef);
		}

		/// <summary>
		/// An intersection needs fmIntersect at the cursor, the subclass's consent through
		/// GetArgument, and an operand after it.
		/// </summary>
		private bool IsIntersection()
		{
			char curChar = 'x';

			if (!PeekChar(ref curChar))
				return false;
			if (curChar != CreateKey(TFormulaToken.fmIntersect))
				return false;
			if (!GetArgument())
				return false;
			if (!NextIsOperand())
				return false;
			return true;
		}

		// <Factor> { intersection <Factor> }
		private void ProcessIntersection(SparkleGitBin InnerContent)
		{
			// Chains are left-associative: each loop reports the right factor, its type hint and
			// then operator 15.
			PeekFactor(InnerContent);
			char c = ' ';
			bool FirstPass = true;

			while (PeekNextNonSpaceChar(ref c) && IsIntersection())
			{
				HasElementType(TFmReturnType.Ref, InnerContent, ref FirstPass);

				GetHandle();
				TestNullKey();
				PeekFactor(InnerContent);
				PartialCycle(TFmReturnType.Ref, InnerContent);

				BatchInsert(15);
			}
		}

		// <Intersection> { union | range <Intersection> }
		private void ProcessUnionAndRange(SparkleGitBin InnerContent)
		{
			ProcessIntersection(InnerContent);
			char c = ' ';
			bool FirstPass = true;

			// Union is recognized only while InnerContent.FoundIssues is false; range is always
			// recognized.
			while (PeekNextNonSpaceChar(ref c) &&
				(c == CreateKey(TFormulaToken.fmUnion) && !InnerContent.FoundIssues ||
				c == CreateKey(TFormulaToken.fmRangeSep)))
			{
				HasElementType(TFmReturnType.Ref, InnerContent, ref FirstPass);
				TestNullKey();
				TestAsBsonNull();

				if (!GetArgument())
					FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, Google, Unidentified);

				ProcessIntersection(InnerContent);
				PartialCycle(TFmReturnType.Ref, InnerContent);

				if (!GetArgument())
					FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, Google, Unidentified);

				byte Op = 0;
				if (c == CreateKey(TFormulaToken.fmUnion))
					Op = 16;
				else
					Op = 17;

				BatchInsert(Op);
			}
		}

		/// <summary>
		/// Collects any run of prefix signs, parses the operand, then applies the signs from the
		/// innermost outward. For -+5 this reports 5, UPlus, Neg.
		/// </summary>
		private void ProcessSign(SparkleGitBin InnerContent)
		{
			StringBuilder signstr = null;
			char c = ' ';
			while (PeekNextNonSpaceChar(ref c) && (c == CreateKey(TFormulaToken.fmMinus) || c == CreateKey(TFormulaToken.fmPlus)))
			{
				TestNullKey();
				GetHandle();

				if (signstr == null)
					signstr = new StringBuilder();

				signstr.Append(c);
			}

			ProcessUnionAndRange(InnerContent);

			if (signstr != null)
			{
				PartialCycle(TFmReturnType.Value, InnerContent);
				for (int i = signstr.Length - 1; i >= 0; i--)
				{
					if (signstr[i] == CreateKey(TFormulaToken.fmMinus))
						TruncateAfter(TOperator.Neg);
					else
						TruncateAfter(TOperator.UPlus);
				}
			}
		}

		// <Sign> { % }
		private void ProcessPercent(SparkleGitBin InnerContent)
		{
			// Percent is postfix and may repeat, for example 5%%.
			ProcessSign(InnerContent);
			char c = ' ';
			bool FirstPass = true;

			while (PeekNextNonSpaceChar(ref c) && c == CreateKey(TFormulaToken.fmPercent))
			{
				HasElementType(TFmReturnType.Value, InnerContent, ref FirstPass);
				TestNullKey();

				GetHandle();

				TruncateAfter(TOperator.Percent);
			}
		}

		// <Percent> { ^ <Percent> }
		private void ProcessPower(SparkleGitBin InnerContent)
		{
			// The loop makes power left-associative: 2^3^2 is reported as 2, 3, Power, 2, Power.
			ProcessPercent(InnerContent);
			char c = ' ';
			bool FirstPass = true;

			while (PeekNextNonSpaceChar(ref c) && c == CreateKey(TFormulaToken.fmPower))
			{
				HasElementType(TFmReturnType.Value, InnerContent, ref FirstPass);
				TestNullKey();

				GetHandle();

				ProcessPercent(InnerContent);
				PartialCycle(TFmReturnType.Value, InnerContent);
				TruncateAfter(TOperator.Power);
			}
		}

		// <Power> { / | * <Power> }
		private void ProcessMulDiv(SparkleGitBin InnerContent)
		{
			char c = ' ';
			ProcessPower(InnerContent);

			bool FirstPass = true;

			while (PeekNextNonSpaceChar(ref c) && (c == CreateKey(TFormulaToken.fmMul) || c == CreateKey(TFormulaToken.fmDiv)))
			{
				HasElementType(TFmReturnType.Value, InnerContent, ref FirstPass);
				TestNullKey();

				GetHandle();

				ProcessPower(InnerContent);
				PartialCycle(TFmReturnType.Value, InnerContent);

				if (c == CreateKey(TFormulaToken.fmMul))
					TruncateAfter(TOperator.Mul);
				else
					TruncateAfter(TOperator.Div);
			}
		}

		// <MulDiv> { + | - <MulDiv> }
		private void ProcessAddSub(SparkleGitBin InnerContent)
		{
			char c = ' ';
			ProcessMulDiv(InnerContent);

			bool FirstPass = true;
			while (PeekNextNonSpaceChar(ref c) && (c == CreateKey(TFormulaToken.fmPlus) || c == CreateKey(TFormulaToken.fmMinus)))
			{
				HasElementType(TFmReturnType.Value, InnerContent, ref FirstPass);
				TestNullKey();

				GetHandle();

				ProcessMulDiv(InnerContent);
				PartialCycle(TFmReturnType.Value, InnerContent);

				if (c == CreateKey(TFormulaToken.fmPlus))
					TruncateAfter(TOperator.Add);
				else
					TruncateAfter(TOperator.Sub);
			}
		}

		// <AddSub> { "&" <AddSub> }
		private void ProcessConcat(SparkleGitBin InnerContent)
		{
			char c = ' ';
			ProcessAddSub(InnerContent);

			bool FirstPass = true;
			while (PeekNextNonSpaceChar(ref c) && c == CreateKey(TFormulaToken.fmAnd))
			{
				HasElementType(TFmReturnType.Value, InnerContent, ref FirstPass);
				TestNullKey();

				GetHandle();

				ProcessAddSub(InnerContent);
				PartialCycle(TFmReturnType.Value, InnerContent);
				TruncateAfter(TOperator.Concat);
			}
		}
		#endregion

		#region Comparison

		/// <summary>
		/// Reads one comparison operator. When fmEQ or fmGT follows, the two characters are
		/// compared with fmGE, fmLE and fmNE, and a match consumes both. Otherwise the single
		/// character decides, so &lt;&gt; gives NE and &lt; alone gives LT.
		/// </summary>
		private bool ReadComparisonOperator(ref TOperator Op)
		{
			char c = ' ';
			bool Found = PeekNextNonSpaceChar(ref c) &&
				(c == CreateKey(TFormulaToken.fmEQ) || c == CreateKey(TFormulaToken.fmLT) || c == CreateKey(TFormulaToken.fmGT));

			if (Found)
			{
				bool Remove = true;

				TestNullKey();
				GetHandle();

				char nextChar = ' ';
				if (PeekChar(ref nextChar))
				{
					if (nextChar == CreateKey(TFormulaToken.fmEQ) || nextChar == CreateKey(TFormulaToken.fmGT))
					{
						string nextChar2 = c.ToString() + nextChar.ToString();
						Remove = false;
						if (String.Equals(nextChar2, SetUnchecked(TFormulaToken.fmGE), StringComparison.Ordinal))
						{
							GetHandle();
							Op = TOperator.GE;
						}
						else if (String.Equals(nextChar2, SetUnchecked(TFormulaToken.fmLE), StringComparison.Ordinal))
						{
							GetHandle();
							Op = TOperator.LE;
						}
						else if (String.Equals(nextChar2, SetUnchecked(TFormulaToken.fmNE), StringComparison.Ordinal))
						{
							GetHandle();
							Op = TOperator.NE;
						}
						else
							Remove = true;
					}
				}

				if (Remove)
				{
					if (c == CreateKey(TFormulaToken.fmEQ))
						Op = TOperator.EQ;
					else if (c == CreateKey(TFormulaToken.fmLT))
						Op = TOperator.LT;
					else if (c == CreateKey(TFormulaToken.fmGT))
						Op = TOperator.GT;
					else
						FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
			}

			return Found;
		}

		//<Comparison>::={<Concat><rel_operator><Concat>}
		private void ProcessComparison(SparkleGitBin InnerContent)
		{
			char c = ' ';
			TOperator Op = TOperator.Nop;

			ProcessConcat(InnerContent);

			bool FirstPass = true;
			while (PeekNextNonSpaceChar(ref c) && ReadComparisonOperator(ref Op))
			{
				HasElementType(TFmReturnType.Value, InnerContent, ref FirstPass);

				ProcessConcat(InnerContent);
				PartialCycle(TFmReturnType.Value, InnerContent);
				TruncateAfter(Op);
			}
		}
		#endregion

		#region Expression
		private void PeekExpression(SparkleGitBin InnerContent)
		{
			ProcessComparison(InnerContent);
		}
		#endregion

		#region White Space

		/// <summary>
		/// Counts spaces only; the count stops at 255 so the byte cannot wrap.
		/// </summary>
		private void SkipSpaces(ref byte SpaceCount, out char LastChar)
		{
			LastChar = 'x';

			while (PeekChar(ref LastChar) && LastChar == ' ') //No CrLf
			{
				GetHandle();
				if (SpaceCount < 255)
					SpaceCount = (byte)(SpaceCount + 1);
			}
		}

		/// <summary>
		/// Resets the space count, so only spaces after the last line break are kept. A CR followed
		/// by LF is one line. PrevChar starts as 'x', so a leading LF counts.
		/// </summary>
		private void SkipLineBreaks(ref byte SpaceCount, ref byte LineCount, out char LastChar)
		{
			SpaceCount = 0;
			LastChar = 'x';
			char PrevChar = LastChar;
			while (PeekChar(ref LastChar) && (LastChar == '\n' || LastChar == '\r')) //With CrLf
			{
				GetHandle();
				if (LineCount < 255)
				{
					// A CR followed by LF counts as a single line break.
					if (LastChar == '\r' || PrevChar != '\r')
						LineCount = (byte)(LineCount + 1);
				}
				PrevChar = LastChar;
			}
		}
		#endregion

		#region Call token listeners

		/// <summary>
		/// Consumes spaces and line breaks before the next token and records them. For a run of two
		/// spaces, CRLF and two spaces before x, the result is 1 line and 2 spaces. No whitespace
		/// records the ConditionRole entry. Otherwise the kind depends on whether the next
		/// character is an opening parenthesis, a closing parenthesis or something else. Whitespace
		/// at the end of the text is consumed but not recorded.
		/// </summary>
		protected void TestNullKey()
		{
			char NextChar = 'x';
			byte curnrlf = 0;
			byte curnsp = 0;

			do
			{
				SkipLineBreaks(ref curnsp, ref curnrlf, out NextChar);
				SkipSpaces(ref curnsp, out NextChar);
			}
			while (NextChar == '\n' || NextChar == '\r');//Crlf

			if (Google < LenFormula)
			{
				NextChar = Unidentified[Google];

				if (curnsp == 0 && curnrlf == 0)
				{
					WhitespaceStack.TestAll(ArglistAccess.ConditionRole);
				}
				else
				{
					SparkleShare CrType;
					SparkleShare SpaceType;

					if (NextChar == CreateKey(TFormulaToken.fmOpenParen))
					{
						SpaceType = SparkleShare.FullSize;
						CrType = SparkleShare.WriteThrough;
					}
					else if (NextChar == CreateKey(TFormulaToken.fmCloseParen))
					{
						SpaceType = SparkleShare.RequestPathKey;
						CrType = SparkleShare.SourceId;
					}
					else
					{
						SpaceType = SparkleShare.ViewPath;
						CrType = SparkleShare.Preferred;
					}
					WhitespaceStack.TestAll(new ArglistAccess(curnrlf, CrType, curnsp, SpaceType));
				}
			}
		}

		/// <summary>
		/// Drops the whitespace record and rewinds the cursor, undoing a read.
		/// </summary>
		protected void GetSaturation(int Pos)
		{
			WhitespaceStack.StartUndoGroup();
			Google = Pos;
		}

		/// <summary>
		/// Takes the whitespace record back and emits each nonzero count with its kind.
		/// </summary>
		protected void RescheduleJob()
		{
			ArglistAccess Temp = WhitespaceStack.StartUndoGroup();

			if (Temp.Binary > 0)
				SetIsUsed(Temp.Binary, Temp.EsNeither);

			if (Temp.Processor > 0)
				SetIsUsed(Temp.Processor, Temp.HandlePadding);
		}

		/// <summary>
		/// Like RescheduleJob, but drops the Preferred and ViewPath kinds, which TestNullKey uses
		/// when the next character is not a parenthesis.
		/// </summary>
		protected void UrlPolicy()
		{
			ArglistAccess Temp = WhitespaceStack.StartUndoGroup();

			if (Temp.Binary > 0 && Temp.EsNeither != SparkleShare.Preferred)
				SetIsUsed(Temp.Binary, Temp.EsNeither);

			if (Temp.Processor > 0 && Temp.HandlePadding != SparkleShare.ViewPath)
				SetIsUsed(Temp.Processor, Temp.HandlePadding);
		}

		protected void DefineField()
		{
			WhitespaceStack.IsEnum();
		}

		protected void PartialCycle(TFmReturnType ReturnType, SparkleGitBin InnerContent)
		{
			TraceMessage(ReturnType, InnerContent, false);
		}

		/// <summary>
		/// Only the first operator of a chain reports the left operand's type. For 1+2+3, the hint
		/// after 1 comes from here, and the hints after 2 and 3 come from PartialCycle.
		/// </summary>
		protected void HasElementType(TFmReturnType ReturnType, SparkleGitBin InnerContent, ref bool FirstPass)
		{
			if (FirstPass)
			{
				TraceMessage(ReturnType, InnerContent, false);
			}
			FirstPass = false;
		}

		#endregion

		protected virtual bool ToJsonRaw(char aChar)
		{
			return false;
		}

		/// <summary>
		/// Accepts an optional fmOpenArray, then requires fmStartFormula. It parses one expression,
		/// reports the expected result type, and requires the matching fmCloseArray when braces
		/// were opened. Any character left over throws, and unbalanced whitespace bookkeeping
		/// raises ErrInternal.
		/// </summary>
		protected void ComputeCtor()
		{
			EditorOptions = false;
			char c = ' ';
			if (PeekChar(ref c) && c == CreateKey(TFormulaToken.fmOpenArray))
			{
				EditorOptions = true;
				GetHandle();
			}

			if (!PeekChar(ref c) || c != CreateKey(TFormulaToken.fmStartFormula))
				FlxMessages.ThrowException(FlxErr.ErrFormulaStart, Unidentified);
			GetHandle();

			PeekExpression(new SparkleGitBin(EditorOptions, 0, false));
			PartialCycle(IndexerName, new SparkleGitBin(false, 0, false));

			if (EditorOptions)
			{
				if (!PeekChar(ref c))
					FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Unidentified);

				if (c != CreateKey(TFormulaToken.fmCloseArray))
					FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Unidentified);

				GetHandle();
			}

			if (PeekChar(ref c))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, Google, Unidentified);

			if (WhitespaceStack.Defines != 0)
				FlxMessages.ThrowException(FlxErr.ErrInternal);
		}
	}
}
