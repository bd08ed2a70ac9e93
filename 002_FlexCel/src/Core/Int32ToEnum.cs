/*
 * Parses the formula text held in Status with one shared cursor, CaretOpacity, which most readers
 * advance through QueueResize or GetConstant; both throw ErrFormulaTooLong once the cursor reaches
 * InCall. SetNewModifier is the entry point. It checks the optional array brace and the start
 * token, then descends one method per precedence level: comparisons, concatenation, add/subtract,
 * multiply/divide, power, percent, unary signs, union/range and intersection, down to
 * PushInstance, which dispatches on an operand's first character. Each recognised piece goes to an
 * abstract method in reading order, so an operator is reported after its operands. Whitespace
 * skipped by ReadBlobIndex is recorded in the shared SetProperty object and later reported or
 * dropped by NameStartsWith, RegisterAsync, IsInputKey and ListContinuous.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;


namespace FlexCel.Core
{
	internal abstract class Int32ToEnum
	{
		/// <summary>
		/// Upper limit for the cursor, set to FlxConsts.Max_FormulaLen; QueueResize and GetConstant
		/// throw as soon as the cursor reaches it, even if the text is longer.
		/// </summary>
		protected int InCall;
		/// <summary>
		/// Index of the next unread character of Status. Backtracking paths assign it directly to
		/// restore an earlier position, and Comments passes it by ref so the R1C1 reader can move
		/// it.
		/// </summary>
		protected int CaretOpacity;
		/// <summary>
		/// The formula text being parsed; its length is cached in RequestTokens and bounds every
		/// read.
		/// </summary>
		protected readonly string Status;
		private readonly int RequestTokens;
		/// <summary>
		/// Holds the whitespace entries that ReadBlobIndex records; SetNewModifier requires
		/// SampleSize to be back at zero after a full parse.
		/// </summary>
		private readonly BehaviorNode SetProperty;
		/// <summary>
		/// Return type given to the final Generate call in SetNewModifier.
		/// </summary>
		protected TFmReturnType DueTime;
		/// <summary>
		/// Taken from the workbook in the constructor, or null without one; OnTextInput then
		/// returns -1 and no name lookup succeeds.
		/// </summary>
		protected SuspensionHost QueryHost;

		/// <summary>
		/// Set by SetNewModifier when the formula opens with the fmOpenArray token; a matching
		/// fmCloseArray must then end the text.
		/// </summary>
		internal bool HtmlRe;
		/// <summary>
		/// Workbook the formula belongs to; it may be null, which BinaryText and FeatureSetup test
		/// for before using it.
		/// </summary>
		[Borrower]
		protected ExcelFile GrfStateBits;
		/// <summary>
		/// While true, FeatureSetup registers function references with the workbook through
		/// AnotherAction or AppendType before emitting them.
		/// </summary>
		protected bool SELECT;
		/// <summary>
		/// Starting value for both absolute flags in HandleMaximize; it is also handed to the R1C1
		/// reader.
		/// </summary>
		protected bool ThisName;
		/// <summary>
		/// Relaxes existence checks: unknown tables, names and functions are accepted, the "_xlfn."
		/// prefix is stripped from function names, and with Units a '!' may start an identifier.
		/// </summary>
		protected bool MutableS;
		/// <summary>
		/// A further switch that lets BinaryText accept a name that QueryHost did not resolve.
		/// </summary>
		protected bool Unresolved;
		protected bool TheoryData;
		protected bool Units;
		/// <summary>
		/// Passed as the second argument to QueryHost lookups and as the first argument of
		/// GetTableName.
		/// </summary>
		protected int Indented;		
		/// <summary>
		/// True when the workbook uses R1C1 reference style; HandleMaximize then reads references
		/// through Comments instead of TextMessage.
		/// </summary>
		protected bool RelatedFinder;
		/// <summary>
		/// Evaluated and PointerRole are passed to the R1C1 reader and, each plus one, to
		/// GetTableName.
		/// </summary>
		protected int Evaluated;
		protected int PointerRole;

		/// <summary>
		/// Output callbacks implemented by a subclass. The parser calls them in reading order, and
		/// only LoadSchemaSet and SetCapacity return values that steer the parse.
		/// </summary>
		protected abstract void VisitTag(int ImageId);
		protected abstract void GetKeyMapping(double IsFromFile);
		protected abstract void IsInterface(string NeedDuration);
		protected abstract void Test1760(bool ViewFactory);
		protected abstract void FindUser(TFlxFormulaErrorValue RawUrl);
		protected abstract void LoadXshd(int ProcessingLag);
		protected abstract void FormatLines(int Restarted, int InReceive);
		protected abstract void YahooFinance(string ViewModelPath, string ArrayItemCount);
		protected abstract void RemapNormal(int DBProvider, int FireTimeUtc, bool InferredType, bool Numbers);
		protected abstract void IsAccessibleAs();
		protected abstract void CheckMethod(int RequestEmail, int BarValue2, int LightColor, int RequiresAmount, bool RunningSince, bool Business, bool Folder, bool SqlFilter);
		protected abstract void BeforeMethod(string WasDisposed, int ItemChanging, int InputType, bool CommandRunner, bool ExplicitHeight);
		protected abstract void GetRVA(string Append);
		protected abstract void Piratize(string BackingField, int DurationType, int OutputValues, int UrlReferrer, int ZOrder, bool PromptText, bool ParsedFile, bool ParentId, bool OperationState);
		protected abstract void PrePost(int CompletionText, string Outputs, string ThreeSection);
		protected abstract void HasErrors(byte AllHidden, RoleAssignment TypeFormat);
		protected abstract void SetDeleteRoles();
		protected abstract void UseTestHost(byte Secure);
		protected abstract void GetGenerator(TOperator AllDay);
		protected abstract void CustomMarshal2(NewExpr Func, byte ColorOutLow);
		protected abstract void TypeListEquals();
		protected abstract void GetDefaultWeb(object[,] RequestTracing);
		protected abstract void GetBySubject(TFmReturnType VariableInfo, TrackWrapper IsEditable, bool JoinIdentifier);
		/// <summary>
		/// Asked before an intersection, union or range operator is taken; a false result stops
		/// that operator.
		/// </summary>
		protected abstract bool LoadSchemaSet();
		protected abstract void OnPostShutdown();
		/// <summary>
		/// Looks up a function by its upper-cased name; null sends FeatureSetup down the
		/// user-defined function path.
		/// </summary>
		protected abstract NewExpr SetCapacity(string HasPInvokeInfo);

		/// <summary>
		/// UnexpectedType is the formula text and must not be null, since its Length is read at
		/// once. The cursor starts at 0 and Accept may be null, in which case no name lookup host
		/// or R1C1 switch is set.
		/// </summary>
		protected Int32ToEnum(ExcelFile Accept, bool IncrementValue, string UnexpectedType, TFmReturnType IsUnpausing, bool UpdateMD5, int ValidationData)
		{
			InCall = FlxConsts.Max_FormulaLen;
			Status = UnexpectedType;
			RequestTokens = Status.Length;
			CaretOpacity = 0;

			SetProperty = new BehaviorNode();
			DueTime = IsUnpausing;
			GrfStateBits = Accept;

			HtmlRe = false;
			SELECT = true;
			
			MutableS = UpdateMD5;			
			Indented = ValidationData;

			QueryHost = Accept == null? null: Accept.PopTail();
			if (Accept != null) RelatedFinder = Accept.FormulaReferenceStyle == TReferenceStyle.R1C1;
		
		}

		internal static char TestBool(TFormulaToken VisualLines)
		{
			return TFormulaMessages.TokenChar(VisualLines);
		}

		internal static string AtomHat1(TFormulaToken IsUnrealized)
		{
			return TFormulaMessages.TokenString(IsUnrealized);
		}
		
		/// <summary>
		/// char.IsDigit accepts any Unicode decimal digit, not just '0' to '9'.
		/// </summary>
		private static bool ShowWebPage(char MeetingInfo)
		{
			return char.IsDigit(MeetingInfo);
		}

		/// <summary>
		/// Incremental number recogniser over the fields of the state struct. SelectVarCount says
		/// whether the characters so far still form a number, and once false the method only
		/// answers IsDigit. Managed keeps that verdict from before this character. ReloadTimer
		/// marks the leading part where only a digit or one dot may follow. HTTOPLEFT marks "just
		/// after an exponent letter", where a sign is allowed. FoldDataRaw counts exponent letters
		/// and MaxBlobSize counts dots. Trace "1.5E+3": each character returns true; a second 'E'
		/// or a second dot ends the number.
		/// </summary>
		private static bool CreatePipeline(char SubName, ref OpenIdElement KeyRemapMode)
		{
			KeyRemapMode.Managed = KeyRemapMode.SelectVarCount;
			if (!KeyRemapMode.SelectVarCount) return ShowWebPage(SubName);
			if (KeyRemapMode.ReloadTimer && SubName == '.')
			{
				KeyRemapMode.ReloadTimer = false;
				KeyRemapMode.MaxBlobSize++;
				KeyRemapMode.HTTOPLEFT = false;
				return true;
			}
			if (ShowWebPage(SubName))
			{
				KeyRemapMode.ReloadTimer = false;
				KeyRemapMode.HTTOPLEFT = false;
				return true;
			}
			if (KeyRemapMode.ReloadTimer)
			{
				KeyRemapMode.SelectVarCount = false;
				return false;
			}
			
			KeyRemapMode.ReloadTimer = false;

			// A second exponent letter makes FoldDataRaw 2 and ends the number.
			if (SubName == 'e' || SubName == 'E')
			{
				KeyRemapMode.FoldDataRaw++;
				KeyRemapMode.HTTOPLEFT = true;
				if (KeyRemapMode.FoldDataRaw > 1)
				{
					KeyRemapMode.SelectVarCount = false;
					return false;
				}
				return true;
			}

			// A sign is accepted only straight after the exponent letter, because any digit or
			// sign clears HTTOPLEFT.
			if ((SubName == '+' || SubName == '-') && KeyRemapMode.HTTOPLEFT)
			{
				KeyRemapMode.HTTOPLEFT = false;
				return true;
			}
			if (SubName == '.')
			{
				KeyRemapMode.MaxBlobSize++;
				if (KeyRemapMode.MaxBlobSize < 2)
				{
					KeyRemapMode.HTTOPLEFT = false;
					return true;
				}
			}
			KeyRemapMode.SelectVarCount = false;
			return false;
		}

		/// <summary>
		/// Characters that may start or continue a name: letters, underscore and backslash.
		/// </summary>
		private static bool ClearLocation(char RelativePath)
		{
			return char.IsLetter(RelativePath) || RelativePath == '_' || RelativePath == '\\';
		}

		/// <summary>
		/// ASCII letters only, used for column letters in A1 references.
		/// </summary>
		private static bool BindInt(char SqlDbType)
		{
			return (SqlDbType >= 'A' && SqlDbType <= 'Z' || SqlDbType >= 'a' && SqlDbType <= 'z');
		}

		/// <summary>
		/// Maps 'A' or 'a' to 1 through 'Z' to 26, so GetParameter('Z') is the base-26 radix used
		/// by TextMessage.
		/// </summary>
		private static int GetParameter(char IsBsonArray)
		{
			return char.ToUpperInvariant(IsBsonArray) - (int)'A' +1;
		}

		/// <summary>
		/// Advances one character without checking for end of text; the only guard is the InCall
		/// limit.
		/// </summary>
		protected void QueueResize()
		{
			CaretOpacity++;
			if (CaretOpacity >= InCall) FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, Status);
		}

		/// <summary>
		/// Like QueueResize but stays put at end of text, so callers can skip a character that may
		/// be missing.
		/// </summary>
		protected void GetConstant()
		{
			if (CaretOpacity >= RequestTokens) return;
			CaretOpacity++;
			if (CaretOpacity >= InCall) FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, Status);
		}

		/// <summary>
		/// The unread remainder of the formula, or an empty string at the end.
		/// </summary>
		public string SuperProp
		{
			get
			{
				if (CaretOpacity < RequestTokens) return Status.Substring(CaretOpacity);
				return string.Empty;
			}
		}

		/// <summary>
		/// Peeks the current character without moving; at end of text it returns false and leaves
		/// the ref untouched, which is why callers preset it to ' ' or 'x'.
		/// </summary>
		private bool OnOrderExpired(ref char LastSegment)
		{
			if (CaretOpacity >= RequestTokens) return false;
			LastSegment = Status[CaretOpacity];
			return true;
		}

		/// <summary>
		/// Peeks the character after the current one, returning false when there is none.
		/// </summary>
		private bool BuildTree(ref char Departures)
		{
			bool CheckAD;
			if ((CheckAD = CaretOpacity + 1 < RequestTokens) == true) Departures = Status[CaretOpacity + 1];
			return CheckAD;
		}

		/// <summary>
		/// Peeks the first character at or after the cursor that is not a space, CR or LF, without
		/// moving the cursor; tabs are not skipped.
		/// </summary>
		private bool WindowsToIana(ref char Param1)
		{
			int i;
			for (i = CaretOpacity; i < RequestTokens && (Status[i] == ' ' || Status[i] == '\n' || Status[i] == '\r'); i++) {}
			bool Result;
			if ((Result = i < RequestTokens) == true) Param1 = Status[i];
			return Result;
		}

		/// <summary>
		/// Reads a literal delimited by the fmStr character. Inside it, a doubled delimiter yields
		/// one delimiter and the loop skips both; a single delimiter or end of text stops the loop.
		/// For a, delimiter, delimiter, b the value is a, delimiter, b. The text must then hold the
		/// closing delimiter, which is consumed before the value goes to IsInterface.
		/// </summary>
		private void NoSecret()
		{  
			StringBuilder SB = new StringBuilder();
			char LC = ' ';
			if (OnOrderExpired(ref LC) == false || LC != TestBool(TFormulaToken.fmStr))
				FlxMessages.ThrowException(FlxErr.ErrNotAString, Status);

			QueueResize();
			bool MoreTokens;
			do
			{
				MoreTokens = false;
				if (OnOrderExpired(ref LC) == true && LC != TestBool(TFormulaToken.fmStr))
				{
					SB.Append(LC);
					QueueResize();
					MoreTokens = true;
				}
				else
				{
					char C1 = ' ';
					char C2 = ' ';
					if (OnOrderExpired(ref C1) == true && C1 == TestBool(TFormulaToken.fmStr) && BuildTree(ref C2) == true && C2 == TestBool(TFormulaToken.fmStr))
					{
						SB.Append(TestBool(TFormulaToken.fmStr));
						QueueResize();
						QueueResize();
						MoreTokens = true;
					}
				}
			} while (MoreTokens);

			if (OnOrderExpired(ref LC) == false) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Status);

			QueueResize();
			IsInterface(SB.ToString());
		}

		/// <summary>
		/// Reads an identifier-like operand and decides what it is, in this order: function call,
		/// external-reference prefix, cell reference or range (re-read from the start), structured
		/// table reference, number, TRUE/FALSE, a name found by QueryHost, and finally a name added
		/// to the workbook. UpdateInfo accepts ':' only while PosColumn is negative, so at most one
		/// colon is taken, and PosColumn records the position just after it.
		/// </summary>
		private void BinaryText(TrackWrapper Country)
		{
			int LastPos = CaretOpacity;
			char LC  = ' ';
			int PosColumn = -1;

			OpenIdElement UserOrSpace = OpenIdElement.TestJoinConfig();

			while (OnOrderExpired(ref LC) == true && UpdateInfo(LC, PosColumn, ref UserOrSpace))
			{
				QueueResize();
				// For "ab:cd" starting at 0, the colon is at 2, so PosColumn becomes 3 and
				// SheetName below becomes Substring(0, 2) = "ab".
				if (LC == ':') PosColumn = CaretOpacity;
			}

			string Token = Status.Substring(LastPos, CaretOpacity - LastPos);
			string TokenUpper = Token.ToUpperInvariant();
			string SheetName = PosColumn < 0 ? Token : Status.Substring(LastPos, PosColumn - LastPos - 1);

			bool IsOpenParen = OnOrderExpired(ref LC);
			if (IsOpenParen == true)
			{
				if (PosColumn < 0 && LC == TestBool(TFormulaToken.fmOpenParen))
				{
					FeatureSetup(null, TokenUpper, Token, Country);
					return;
				}
				if (LC == TestBool(TFormulaToken.fmExternalRef))
				{
					ConvertItems(TokenUpper, Country);
					return;
				}
			}
			// Rewinds to the token start and tries a cell reference that may end no later than the
			// scanned token; on failure the cursor returns to where the scan stopped.
			if (NewCombGuid(LastPos)) return;

		    if (IsOpenParen && LC == TestBool(TFormulaToken.fmWorkbookOpen) && CreateSession(Token))
			{
				GetClientRule(null, Token, Country);
				return;
			}
			// Managed is the number verdict from before the last character examined, so only text
			// the recogniser still considered numeric is tried as a number.
			if (UserOrSpace.Managed && InitToolbar(TokenUpper)) return;

			if (BeginScope(TokenUpper)) return;

			// With a colon, the cursor goes back to the colon itself, leaving the part after it
			// for the caller, and only the text before the colon is looked up.
			if (PosColumn >= 0)
			{
				CaretOpacity = PosColumn - 1;
				TokenUpper = SheetName.ToUpperInvariant();
			}
			
			bool ConsiderErrors;
			if (ExecuteSync(TXlsNamedRange.GetFromTo(SheetName, out ConsiderErrors), Indented, true)) return;

			bool ValidName = TXlsNamedRange.IsValidRangeName(TokenUpper, out ConsiderErrors);
			// Invalid names, or names for which ConsiderErrors was set, always fail. Otherwise an
			// unresolved name is rejected unless MutableS, the workbook's
			// AllowEnteringUnknownFunctionsAndNames or Unresolved permits it.
			if (((!MutableS && (GrfStateBits == null || !GrfStateBits.AllowEnteringUnknownFunctionsAndNames) && !Unresolved) || !ValidName) || ConsiderErrors)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, TokenUpper, Status);

			VarArgs(TXlsNamedRange.GetFromTo(SheetName, out ConsiderErrors));
		}

		/// <summary>
		/// Names that TCellAddress reserves cannot start a structured table reference.
		/// </summary>
		private bool CreateSession(string EndOffset)
		{
			return !TCellAddress.NameIsReserved(EndOffset);
		}

		/// <summary>
		/// Reads a bracketed table specifier starting on fmWorkbookOpen. ParenCount tracks nesting,
		/// and a single quote copies the next character unchecked. For "[A]" the buffer ends as
		/// "A]" and "A" is passed on. The table must exist unless MutableS is set or an external
		/// prefix is given. WIndex stays -1 without a prefix; otherwise UseIfValid resolves it.
		/// </summary>
		private void GetClientRule(string TextAlignment, string MethodCount, TrackWrapper SafePaths)
		{
			if (MutableS == false && (string.IsNullOrEmpty(TextAlignment) == true && GrfStateBits.HasTable(MethodCount) == false)) 
				FlxMessages.ThrowException(FlxErr.ErrInvalidTable, MethodCount, CaretOpacity, Status);

			StringBuilder SB = new StringBuilder();
			char C = ' ';
			
			if (OnOrderExpired(ref C) == false || C != TestBool(TFormulaToken.fmWorkbookOpen))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, C, CaretOpacity, Status);

			int ParenCount = 1;
			QueueResize();

			while (OnOrderExpired(ref C) == true && ParenCount > 0)
			{
				SB.Append(C);
				// The quote and the character it protects are both kept in the text, and neither
				// affects ParenCount.
				if (C == '\'')
				{
					QueueResize();
					if (OnOrderExpired(ref C) == true) SB.Append(C);
					else FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Status);					
					QueueResize();
				}
				else
				{
					if (C == TestBool(TFormulaToken.fmWorkbookOpen)) ParenCount++;
					else if (C == TestBool(TFormulaToken.fmWorkbookClose)) ParenCount--;
					QueueResize();
				}
			}

			if (ParenCount > 0)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, C, CaretOpacity, Status);
			
			// The loop appends the final closing bracket before stopping, so the last buffer
			// character must be that bracket, and it is cut off at the PrePost call.
			if (SB.Length < 1 || SB[SB.Length - 1] != TestBool(TFormulaToken.fmWorkbookClose))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, C, CaretOpacity, Status);

			int WIndex = -1;

			if (TextAlignment != null)
			{
				bool IsLocal;
				int RefSheetIndex;
				WIndex = GrfStateBits.UseIfValid(TextAlignment, false, MutableS, TheoryData, Units, false, out IsLocal, out RefSheetIndex);
			}

			PrePost(WIndex, MethodCount, SB.ToString(0, SB.Length - 1));
		}

		/// <summary>
		/// Registers an unknown name with the workbook and emits its index.
		/// </summary>
		private void VarArgs(string AllRules)
		{
			int Index = GrfStateBits.AddJoin(AllRules, 0, 0);
			LoadXshd(Index);
		}

		/// <summary>
		/// Runs the number recogniser first on every character so its state stays in step even when
		/// the character is accepted for another reason. Besides numeric characters and those above
		/// 127, it accepts name characters, '$', '.', '?', one further fixed code and ':' only
		/// while BlobString is negative.
		/// </summary>
		private static bool UpdateInfo(char UserStackFrame, int BlobString, ref OpenIdElement SchedName)
		{
			// ReSharper disable NegativeEqualityExpression
			bool NumberParsing = CreatePipeline(UserStackFrame, ref SchedName);
			if (UserStackFrame > 127) return true; // range name/function allow unicode chars.
			if (!NumberParsing && !ClearLocation(UserStackFrame) && UserStackFrame != '$' && UserStackFrame != '.' && !(UserStackFrame == ':' && BlobString < 0) && UserStackFrame != '?' && UserStackFrame != (char)0x61F) return false;
			// ReSharper restore NegativeEqualityExpression
			return true;
		}

		/// <summary>
		/// Requires each fmStr character inside an array string element to be doubled, throwing
		/// ErrUnterminatedString otherwise, then collapses each pair to one; x, delimiter,
		/// delimiter, y becomes x, delimiter, y.
		/// </summary>
		private static string ZipFill(string TrackingCommit)
		{
			for (int i = TrackingCommit.IndexOf(TestBool(TFormulaToken.fmStr), 0); i > 0 && i < TrackingCommit.Length; i = TrackingCommit.IndexOf(TestBool(TFormulaToken.fmStr), i + 2))
			{
				if (i + 1 >= TrackingCommit.Length || TrackingCommit[i+1] != TestBool(TFormulaToken.fmStr)) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, TrackingCommit);
				if (i + 2 >= TrackingCommit.Length) break;
			}
			return TrackingCommit.Replace(AtomHat1(TFormulaToken.fmStr) + AtomHat1(TFormulaToken.fmStr), AtomHat1(TFormulaToken.fmStr));
		}

		/// <summary>
		/// Converts one array-constant element after trimming: empty throws; a delimited string is
		/// unescaped; TRUE and FALSE match case-insensitively; text starting with fmErrStart
		/// becomes an error value; anything else must parse as an invariant-culture number or
		/// ErrInvalidArrayMember is thrown.
		/// </summary>
		private static object VisitDeepAlias(string WMajority, string SelectionPath)
		{
			string LLine = WMajority.Trim();
			if (LLine.Length <= 0) FlxMessages.ThrowException(FlxErr.ErrEmptyArrayMember, SelectionPath);
			if (LLine[0] == TestBool(TFormulaToken.fmStr))
			{
				if (LLine.Length <= 1 || LLine[LLine.Length - 1] != TestBool(TFormulaToken.fmStr)) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, LLine);
				return ZipFill(LLine.Substring(1, LLine.Length - 2));
			}
			if (string.Equals(LLine, AtomHat1(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(LLine, AtomHat1(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) return false;
			if (LLine[0] == TestBool(TFormulaToken.fmErrStart)) return (TFlxFormulaErrorValue)TFormulaMessages.EndChangeLease(LLine, true);

			double Result;
			if (!StatsStorage.AppendTo(LLine, CultureInfo.InvariantCulture, out Result)) FlxMessages.ThrowException(FlxErr.ErrInvalidArrayMember, WMajority, SelectionPath);
			return Result;
		}


		/// <summary>
		/// Accepts a token as a number only when it starts with a digit or '.' and double.TryParse
		/// with NumberStyles.Any and the invariant culture succeeds. Values that are whole and
		/// within 0 to 65535 pass through a ushort before reaching GetKeyMapping.
		/// </summary>
		private bool InitToolbar(string HasExited)
		{
			if (HasExited == null || HasExited.Length < 1 || (!ShowWebPage(HasExited[0]) && HasExited[0] != '.')) return false;
			double StringNumber = 0;
			if (!double.TryParse(HasExited, NumberStyles.Any, CultureInfo.InvariantCulture, out StringNumber)) return false;

			if (Math.Floor(StringNumber) == StringNumber && StringNumber <= ushort.MaxValue && StringNumber >= 0) 
			{
				ushort IStringNumber = Convert.ToUInt16(StringNumber);
				GetKeyMapping(IStringNumber);
			}
			else GetKeyMapping(StringNumber);
			return true;
		}

		/// <summary>
		/// Reads an array constant between fmOpenArray and fmCloseArray. Column separators raise
		/// col, and row separators check width against the first row. For "{1,2;3,4}": at the row
		/// separator colFirstRow becomes 2; at the end row=2, col=2 and four values fill a 2x2
		/// array row by row. "{1,2;3}" ends with col 1 against 2 and throws ErrArrayNotSquared.
		/// </summary>
		private void AtomDollar4()
		{
			List<object> RPN = new List<object>();
			int row = 1;
			int col = 1;
			int colFirstRow = 0;
			char LC = ' ';
			if (OnOrderExpired(ref LC) == false || LC != TestBool(TFormulaToken.fmOpenArray)) 
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, LC, CaretOpacity, Status);


			StringBuilder SB = new StringBuilder();
			QueueResize();

			while (OnOrderExpired(ref LC) && LC != TestBool(TFormulaToken.fmCloseArray))
			{
				QueueResize();
				if (LC == TestBool(TFormulaToken.fmArrayRowSep))
				{
					if (row == 1) colFirstRow = col;
					else if (col != colFirstRow) FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, Status);

					row ++;
					col = 1;
					RPN.Add(VisitDeepAlias(SB.ToString(), Status));
					SB.Length = 0;
				} else if (LC == TestBool(TFormulaToken.fmArrayColSep))
				{
					col++;
					RPN.Add(VisitDeepAlias(SB.ToString(), Status));
					SB.Length = 0;
				}
				else SB.Append(LC);
			}

			RPN.Add(VisitDeepAlias(SB.ToString(), Status));

			if (row > 1 && colFirstRow != col) FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, Status);
			if (RPN.Count != row * col) FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, Status);
			// The loop stops either on the closing token or at end of text; only the end-of-text
			// case reaches this throw.
			if (OnOrderExpired(ref LC) == false) FlxMessages.ThrowException(FlxErr.ErrMissingParen, Status);

			QueueResize();
			object[,] ObjValues = new object[row, col];

			int k = 0;
			for (int i = 0; i < row; i++)
				for (int j = 0; j < col; j++)
				{
					ObjValues[i, j] = RPN[k++];
				}

			GetDefaultWeb(ObjValues);
		}

		/// <summary>
		/// Parses the argument list of Func; Manifest counts arguments. An empty argument is
		/// detected by the cursor not moving. Such an argument is emitted as a missing value when
		/// it is not the first or a separator follows. Otherwise the call has no arguments, so its
		/// whitespace is reported and Manifest drops back to 0 after the increment. "F()" ends with
		/// 0 and "F(,1)" with 2; the final count must lie between Func.Indexed and Func.IsFriend.
		/// </summary>
		private void MixedMethod(NewExpr Func, ref int Manifest, TrackWrapper WebMethod)
		{
			GetConstant(); //skip open paren;
			char LC = ' ';
			bool MoreParams = true;
			while (MoreParams)
			{				
				int Pos = CaretOpacity;

				// Once an argument position expects an array, the flag stays set for the remaining
				// arguments of this call.
				if (WebMethod.ZeroPad == false) WebMethod.ZeroPad = Func.InvokeCallsNth(Manifest) == TFmReturnType.Array;
				ConvertOrCast(WebMethod.RunActions());
				if (CaretOpacity == Pos) //empty arg
				{
					ReadBlobIndex();
					if (Manifest > 0 || (OnOrderExpired(ref LC) && LC == TestBool(TFormulaToken.fmFunctionSep)))
					{
						ListContinuous();
						TypeListEquals();
					}
					else
					{
						NameStartsWith();
						Manifest--;
					}
				}
				else
				{
					GetBySubject(Func.InvokeCallsNth(Manifest), WebMethod, Func.Decimal2);
					ReadBlobIndex();
					RegisterAsync();
				}
				
				if (OnOrderExpired(ref LC)) 
				{
					if (LC == TestBool(TFormulaToken.fmFunctionSep))
					{
						QueueResize();
						if (OnOrderExpired(ref LC) == false)
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Status);
					}
					else if (LC == TestBool(TFormulaToken.fmCloseParen)) {MoreParams = false;}
					else FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, LC,  CaretOpacity, Status);
				}
				else FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Status);

				Manifest++;
			}

			if (OnOrderExpired(ref LC) == false) FlxMessages.ThrowException(FlxErr.ErrMissingParen, Status);
			QueueResize();
			if (Manifest < Func.Indexed || Manifest > Func.IsFriend) 
				FlxMessages.ThrowException(FlxErr.ErrInvalidNumberOfParams, Func.StartTags, Func.Indexed, Func.IsFriend, Manifest);
		}

				
		/// <summary>
		/// Parses a function call. Built-in functions come from SetCapacity. Otherwise, with a
		/// workbook, ContextFactory may give a user-defined function, or an unknown one is allowed
		/// when CanAddToArgBuffer. It is emitted as an internal name or an external/prefixed
		/// reference, and AdditionalAdds adds one to the argument count passed to CustomMarshal2
		/// for that extra reference.
		/// </summary>
		private void FeatureSetup(string ImportFromFile, string UploadScript, string CallbackPath, TrackWrapper StartColor)
		{          
			int FunctionParams = 0;
			int AdditionalAdds = 0;

			bool CanAddToArgBuffer = MutableS || (GrfStateBits != null && GrfStateBits.AllowEnteringUnknownFunctionsAndNames);

            if (MutableS && UploadScript.StartsWith("_xlfn.", StringComparison.OrdinalIgnoreCase)) UploadScript = UploadScript.Substring("_xlfn.".Length);
            
		    NewExpr Func = SetCapacity(UploadScript);
			if (GrfStateBits != null && Func == null && UploadScript != null && UploadScript.Length > 0)
			{
				StopHost UDF = GrfStateBits.ContextFactory(UploadScript);				
				
				if (UDF != null || CanAddToArgBuffer)
				{
					TUserDefinedFunctionLocation FuncLocation = TUserDefinedFunctionLocation.External;
					string s = CallbackPath;

					if (UDF != null)
					{
						s = UDF.Longitude.InternalName;
						FuncLocation = UDF.Subscribed;
					}
					// An unknown function accepted through the workbook setting, outside MutableS,
					// is treated as internal.
					if (CanAddToArgBuffer && !MutableS && UDF == null) FuncLocation = TUserDefinedFunctionLocation.Internal;
					
					// Func is replaced by the descriptor AstBuilder returns for 255, so the
					// argument-count check in MixedMethod uses its limits.
					Func = AstBuilder.BitwiseOrTest(255);
					int SheetIndex;
					int AssemblyIndex = 0;
                    if (FuncLocation == TUserDefinedFunctionLocation.Internal)
					{
						if (SELECT) GrfStateBits.AnotherAction(s, false, out AssemblyIndex);
						LoadXshd(AssemblyIndex);
					}
					else 
					{
						if (SELECT)
						{
							if (ImportFromFile != null) TestTwoInt32s(ImportFromFile, s);
							else
							{
								GrfStateBits.AppendType(s, out SheetIndex, out AssemblyIndex);
								FormatLines(SheetIndex, AssemblyIndex);
							}
						}
					}
				}

				AdditionalAdds = 1; //add ref to extern.
				ReadBlobIndex();
			}

			// Reached with null when no built-in matched and the user-defined path did not apply,
			// including when there is no workbook.
			if (Func == null) FlxMessages.ThrowException(FlxErr.ErrFunctionNotFound, UploadScript, Status);

			if (SELECT && Func.MethodDef) 
			{
				int ExternSheetIndex;
				GrfStateBits.AnotherAction(Func.FunctionToken, true, out ExternSheetIndex);
			}
			MixedMethod(Func, ref FunctionParams, StartColor.TestDistinctB(true));
			CustomMarshal2(Func, (byte)(FunctionParams + AdditionalAdds));
		}

		/// <summary>
		/// Emits a boolean literal when the upper-cased token equals the fmTrue or fmFalse text,
		/// ignoring case.
		/// </summary>
		private bool BeginScope(string ReadSymbols)
		{
			if (string.Equals(ReadSymbols, AtomHat1(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
			{
				Test1760(true);
				return true;
			}

			if (string.Equals(ReadSymbols, AtomHat1(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
			{
				Test1760(false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Looks up a single-character name and steps past that character only when the lookup
		/// succeeds.
		/// </summary>
		private void Defaults(string IsDoubleColon, int ParentSpaceId)
		{
			if (ExecuteSync(IsDoubleColon, ParentSpaceId, true)) 
			{
				GetConstant();
			}
			return;
		}

		/// <summary>
		/// Emits the found index through LoadXshd when the lookup returns 0 or more.
		/// </summary>
		private bool ExecuteSync(string RecoveryResult, int NewReference, bool HttpStatusCode)
		{
			int Index = OnTextInput(RecoveryResult, NewReference, HttpStatusCode);
			if (Index >= 0) 
			{
				LoadXshd(Index);
				return true;
			}
			return false;
		}

		protected int OnTextInput(string Inventory, int Answer, bool Component2)
		{
			if (QueryHost == null) return -1;
			return QueryHost.EnumEventProps(Inventory, Answer, Component2);
		}

		/// <summary>
		/// Compares the upper-cased text with every error string. An exact match returns true with
		/// the value, and TimeMinutes is set when the text is a proper prefix of some error string.
		/// If one error string were "#AB", input "#A" would return false with TimeMinutes true,
		/// telling the caller to read one more character.
		/// </summary>
		private static bool SetNormalColor(string Entries, ref TFlxFormulaErrorValue BufferPool, ref bool TimeMinutes)
		{
			Entries = Entries.ToUpperInvariant();
			TimeMinutes = false;
			foreach (TFlxFormulaErrorValue Err in StatsStorage.EndAbortCopy(typeof(TFlxFormulaErrorValue)))
			{
				string ErrS = TFormulaMessages.ErrString(Err);
				bool IsErr = Entries.Length <= ErrS.Length && ErrS.StartsWith(Entries, StringComparison.Ordinal);

				if (IsErr && Entries.Length == ErrS.Length)
				{
					BufferPool = Err;
					return true;
				}
				if (IsErr) TimeMinutes = true;
			}
			return false;
		}

		/// <summary>
		/// Grows the token one character at a time from the cursor and stops at the first exact
		/// error match, or throws once no error string starts with the token. The fmRef error goes
		/// to IsAccessibleAs instead of FindUser.
		/// </summary>
		private void HtmlEncode()
		{
			int Pos = CaretOpacity;
			char LC  = ' ';
			string Token = string.Empty;
			while (OnOrderExpired(ref LC))
			{
				QueueResize();
				Token = Status.Substring(Pos, CaretOpacity - Pos).ToUpperInvariant();
				TFlxFormulaErrorValue Err = TFlxFormulaErrorValue.ErrNA;
				bool OtherErrors = false;
				if (SetNormalColor(Token, ref Err, ref OtherErrors))
				{
					if (Err == TFlxFormulaErrorValue.ErrRef)
					{
						IsAccessibleAs();
						return;
					}
					FindUser(Err);
					return;
				}

				if (!OtherErrors) break;
			}
			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, Status);
		}

		/// <summary>
		/// Consumes characters while they match the ErrRef string, returning true only after the
		/// whole string matched; after a partial match the cursor stays where the mismatch
		/// occurred.
		/// </summary>
		private bool Checkpoint()
		{
			char LC  = ' ';
			int CompPos = 0;
			string RefComp = TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
			while (OnOrderExpired(ref LC) && LC == RefComp[CompPos])
			{
				QueueResize();
				if (CompPos >= RefComp.Length - 1) return true;
				CompPos++;
			}
			return false;
		}

		/// <summary>
		/// Reads one cell reference from the cursor, in R1C1 or A1 form. When it starts with
		/// fmErrStart, ViewResolver reports a complete ErrRef match, both positions are -1 and both
		/// "missing" flags are false. Otherwise AsOfUtc stays true when no row digits were read and
		/// TargetForm when no column letters were read. Positions are 1-based, so "AB12" gives row
		/// 12 and column 28.
		/// </summary>
		public void HandleMaximize(ref bool ClientUsername, ref bool DirectDelegate, ref int NextInChain, ref int CtorInfo, out bool AsOfUtc, out bool TargetForm, out bool ViewResolver)
		{			
			ClientUsername = ThisName;
			DirectDelegate = ThisName;
			ViewResolver = false;

			TargetForm = true;
			AsOfUtc = true;

			char LC = ' ';

			if (OnOrderExpired(ref LC) && LC == TestBool(TFormulaToken.fmErrStart))
			{
				ViewResolver = Checkpoint();
				NextInChain = -1;
				CtorInfo = -1;
				AsOfUtc = false;
				TargetForm = false;
				return;
			}
			if (RelatedFinder)
			{
				if (!Comments(ThisName, ref ClientUsername, ref DirectDelegate, out NextInChain, out CtorInfo, ref AsOfUtc, ref TargetForm))
				{
					NextInChain = -1;
					CtorInfo = -1;
					return;
				}
			}
			else TextMessage(ref ClientUsername, ref DirectDelegate, out NextInChain, out CtorInfo, ref AsOfUtc, ref TargetForm);

			// A missing column part forces the first absolute flag true, and a missing row part
			// forces the second.
			if(TargetForm) ClientUsername = true;
			if (AsOfUtc) DirectDelegate = true;
		}

		/// <summary>
		/// Delegates R1C1 parsing to TCellAddress.RemapBlockCopy, which moves the cursor by ref and
		/// receives InCall as its limit.
		/// </summary>
		public bool Comments(bool SetupState, ref bool Parameters, ref bool AttributeCount, out int Aggregator, out int ReadRole, ref bool Entity, ref bool TimeFormatHour)
		{
			return TCellAddress.RemapBlockCopy(Status, ref CaretOpacity, SetupState, Evaluated, PointerRole, ref Parameters, ref AttributeCount, out Aggregator, out ReadRole, ref Entity, ref TimeFormatHour, InCall);
		}

		/// <summary>
		/// Reads an A1 reference: an optional fmAbsoluteRef, column letters in base 26 (for "AB":
		/// 1, then 1*26+2 = 28), another optional fmAbsoluteRef, then decimal row digits. Each loop
		/// stops once its value passes the maximum plus one, which keeps the sums from overflowing
		/// and leaves later characters unread.
		/// </summary>
		private void TextMessage(ref bool IsCount, ref bool ConceptId, out int TitleBar, out int AskForTime, ref bool JobStoreClass, ref bool AXFormats)
		{
			char LC = ' ';

			if (OnOrderExpired(ref LC) && LC == TestBool(TFormulaToken.fmAbsoluteRef))
			{
				ConceptId = true;
				QueueResize();
			}

			AskForTime = 0;
			while (OnOrderExpired(ref LC) && BindInt(LC) && AskForTime <= FlxConsts.Max_Columns + 1)
			{
				JobStoreClass = false;
				QueueResize();
				AskForTime = AskForTime*GetParameter('Z') + GetParameter(LC);
			}

			// A marker with no letters after it, as in "$3", is moved from the column flag to the
			// row flag.
			if (ConceptId && JobStoreClass)
			{
				ConceptId = false;
				IsCount = true;
			} 
			else if (OnOrderExpired(ref LC) && LC == TestBool(TFormulaToken.fmAbsoluteRef)) 
			{
				IsCount = true;
				QueueResize();
			}

			TitleBar = 0;
			while (OnOrderExpired(ref LC) && ShowWebPage(LC) && TitleBar <= FlxConsts.Max_Rows + 1)
			{
				AXFormats = false;
				QueueResize();
				TitleBar = TitleBar*10 + LC - '0';
			}
		}

		private void TestTwoInt32s(string IsWarnEnabled, string Include)
		{
			YahooFinance(IsWarnEnabled, Include);
		}

		/// <summary>
		/// Reads identifier characters; ColonCount stays 0, so UpdateInfo rejects ':' and the read
		/// stops at a colon.
		/// </summary>
		private string SimpleFieldSet()
		{
			int LastPos = CaretOpacity;
			char LC  = ' ';		
		   
			int ColonCount = 0;
			OpenIdElement UserOrSpace = OpenIdElement.TestJoinConfig();
			while (OnOrderExpired(ref LC) == true && UpdateInfo(LC, ColonCount, ref UserOrSpace))
			{
				QueueResize();
			}

			return Status.Substring(LastPos, CaretOpacity - LastPos);
		}
	   
        /// <summary>
        /// Returns a quoted name when the cursor is on fmSingleQuote, otherwise an empty string.
        /// </summary>
        private string ParseIf()
		{
			char LC = ' ';
			if (!OnOrderExpired(ref LC)) return "";
			if (LC != TestBool(TFormulaToken.fmSingleQuote)) return "";
			return TestOneBinary();
		}

		/// <summary>
		/// Parses what follows an external-reference prefix (Locality). It tries a function whose
		/// name contains '.', then re-reads from SinceLastPos as a cell reference or range.
		/// Whole-row or whole-column references come next in R1C1 mode, then a table specifier.
		/// Anything else is a name in that scope via YahooFinance. WorksheetName falls back to a
		/// quoted name only when no identifier characters were read.
		/// </summary>
		private void EvalHsl(string Locality, TrackWrapper Stateless)
		{
			bool ShowVlctName = false;
			bool IconLabel = false;

			int RowBreak = 0;
			int ChoiceMatcher = 0;


			bool IgnoreRow;
			bool NoRow;
			bool BadRefs;

			int SinceLastPos = CaretOpacity;

			string Sheet1 = SimpleFieldSet();

			string WorksheetName = Sheet1; 
			if (SinceLastPos == CaretOpacity) 
			{
				WorksheetName = ParseIf();
			}

			string Sheet1U = Sheet1.ToUpperInvariant();

			int LastPos = CaretOpacity;
			char LC = ' ';
			if (OnOrderExpired(ref LC) && LC == TestBool(TFormulaToken.fmOpenParen)) //Named function with '.'
			{
				FeatureSetup(Locality, Sheet1U, Sheet1, Stateless);
				return;
			}

			CaretOpacity = SinceLastPos;

			char Next = ' ';

			HandleMaximize(ref ShowVlctName, ref IconLabel, ref RowBreak, ref ChoiceMatcher, out IgnoreRow, out NoRow, out BadRefs);
			if (BadRefs) 
			{
				GetRVA(Locality);
				return;
			}

			LC = ' ';
			if (OnOrderExpired(ref LC) && LC == TestBool(TFormulaToken.fmRangeSep))
			{
				if (FindFieldProps(Locality, RowBreak, ChoiceMatcher, ShowVlctName, IconLabel, IgnoreRow, NoRow, -1)) return;
			}

			// In R1C1 mode, when exactly one part is missing the reference spans a whole line:
			// with NoRow the rows run 0 to Max_Rows, with IgnoreRow the columns run 0 to
			// Max_Columns.
			if (NoRow || IgnoreRow)
			{
				if (RelatedFinder)
				{
				    if (IgnoreRow ^ NoRow)
				    {
				        int Row1 = NoRow? 0: RowBreak-1;
				        int Row2 = NoRow? FlxConsts.Max_Rows: RowBreak-1;    
				        int Col1 = IgnoreRow? 0: ChoiceMatcher-1;
				        int Col2 = IgnoreRow? FlxConsts.Max_Columns: ChoiceMatcher-1;
				        Piratize(Locality, Row1, Row2, Col1, Col2, ShowVlctName, ShowVlctName,IconLabel, IconLabel);
				        return;
				    }                    
				}				
			}

			// Out-of-range numbers, or a following letter, digit or '.' (as in "A1B"), mean the
			// text is not a cell reference, so the cursor returns after the identifier and the
			// name and table paths are tried.
			if (RowBreak > FlxConsts.Max_Rows + 1 || RowBreak <= 0 || ChoiceMatcher <= 0 || ChoiceMatcher > FlxConsts.Max_Columns + 1 || (OnOrderExpired(ref Next) && (ClearLocation(Next) || ShowWebPage(Next) || Next == '.')))
			{
				CaretOpacity = LastPos;

				if (OnOrderExpired(ref LC) && LC == TestBool(TFormulaToken.fmWorkbookOpen) && CreateSession(Sheet1U))
				{
					GetClientRule(Locality, Sheet1, Stateless);
					return;
				}
				CaretOpacity = LastPos;
				TestTwoInt32s(Locality, WorksheetName);
				return;
			}

			int Row = RowBreak - 1;
			int Col = ChoiceMatcher - 1;
		   
			BeforeMethod(Locality, Row, Col, ShowVlctName, IconLabel);
		}

		/// <summary>
		/// Reads the second corner after a range separator, with TodayLower and LongValue holding
		/// the first corner's 1-based row and column. Both corners are bounds-checked and made
		/// zero-based. They are passed as first row, second row, first column, second column, so
		/// "A1:C5" gives 0, 4, 0, 2. The cursor is restored on every false return.
		/// </summary>
		private bool FindFieldProps(string TextVersion, int TodayLower, int LongValue, bool CurrentPage, bool RequestCount, bool IsEverAssigned, bool SomeStrings, int ReduceFunction)
		{
			bool ShowVlctName = false;
			bool IconLabel = false;

			int RowTop = 0;
			int ColTop = 0;

			int WithLastPos = CaretOpacity;
			GetConstant();

			bool EndRow;
			bool EndCol;
			bool BadRefs;

			HandleMaximize(ref ShowVlctName, ref IconLabel, ref RowTop, ref ColTop, out EndRow, out EndCol, out BadRefs);
			if (BadRefs)
			{
				CaretOpacity = WithLastPos;
				return false;
			}

			// When both corners lack row digits, LongValue becomes 1 and ColTop becomes
			// Max_Columns+1; the next block does the same for TodayLower and RowTop when both lack
			// column letters.
			if ((IsEverAssigned && EndRow))
			{
				LongValue = 1; 
				ColTop = FlxConsts.Max_Columns + 1;
			}

			if (SomeStrings && EndCol) 
			{
				TodayLower = 1;
				RowTop = FlxConsts.Max_Rows + 1;
			}
				

			if (RowTop > FlxConsts.Max_Rows + 1 || RowTop <= 0 || ColTop <= 0 || ColTop > FlxConsts.Max_Columns + 1
				|| TodayLower > FlxConsts.Max_Rows + 1 || TodayLower <= 0 || LongValue <= 0 || LongValue > FlxConsts.Max_Columns + 1)
			{
				CaretOpacity = WithLastPos;
				return false;
			}

			int Col1 = TodayLower  - 1;
			int Col2 = LongValue  - 1;
			int Row1 = RowTop - 1;
			int Row2 = ColTop - 1;

			if (SetNextNode(ReduceFunction)) 
			{
				if (TextVersion != null) Piratize(TextVersion, Col1, Row1, Col2, Row2, CurrentPage, ShowVlctName, RequestCount, IconLabel);
				else
				{
					CheckMethod(Col1, Row1, Col2, Row2, CurrentPage, ShowVlctName, RequestCount, IconLabel);
				}
				return true;
			}
			
			CaretOpacity = WithLastPos;
			return false;
		}


		/// <summary>
		/// Rewinds to FamilyName to try a cell reference, using the position reached before the
		/// rewind as the limit for SetNextNode; on failure that position is restored.
		/// </summary>
		private bool NewCombGuid(int FamilyName)
		{
			int LastPos = CaretOpacity;

			CaretOpacity = FamilyName;
			if (!Process1(LastPos)) 
			{
				CaretOpacity = LastPos;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Decides whether a reference may end here. With no limit, or at or past it, the reference
		/// may end at end of text or before a character that cannot continue a name or number.
		/// Before the limit, only a range separator at the cursor qualifies. So in a scanned token
		/// "A1:B2", "A1" may end at the colon.
		/// </summary>
		private bool SetNextNode(int LuisServiceIds)
		{
			if (LuisServiceIds < 0 || CaretOpacity >= LuisServiceIds)
			{
				if (CaretOpacity >= RequestTokens) return true;
				return !(ClearLocation(Status[CaretOpacity]) || ShowWebPage(Status[CaretOpacity]));
			}
			else if (CaretOpacity < LuisServiceIds && Status[CaretOpacity] == TestBool(TFormulaToken.fmRangeSep)) return true;

			return false;
		}

		/// <summary>
		/// An operand that starts with fmAbsoluteRef must be a cell reference; otherwise the text
		/// consumed so far is reported in ErrUnexpectedId.
		/// </summary>
		private void EqualsTest()
		{
			int Pos = CaretOpacity;
			if (!Process1(-1))
			{
				string Token = Status.Substring(Pos, CaretOpacity - Pos).ToUpperInvariant();
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, Status);
			}
		}

		/// <summary>
		/// Reads a reference and emits it as a whole row or column (R1C1 with exactly one part
		/// missing), a range or a single cell. It returns false for out-of-range numbers, for a
		/// partial reference that is not a range, or when the reference cannot end at the cursor.
		/// </summary>
		private bool Process1(int JoinVariable)
		{            
			bool ShowVlctName = false;
			bool IconLabel = false;

			int RowBreak = 0;
			int ChoiceMatcher = 0;

			bool IgnoreRow;
			bool NoRow;
			bool BadRefs;

			HandleMaximize(ref ShowVlctName, ref IconLabel, ref RowBreak, ref ChoiceMatcher, out IgnoreRow, out NoRow, out BadRefs);
			if (BadRefs) FlxMessages.ThrowException(FlxErr.ErrInternal);

			if (!NoRow && !IgnoreRow) 
			{
				if (RowBreak > FlxConsts.Max_Rows + 1 || RowBreak <= 0 || ChoiceMatcher <= 0 || ChoiceMatcher > FlxConsts.Max_Columns + 1)
				{
					return false;
				}
			}

			char LC = ' ';

			if (RelatedFinder && IgnoreRow ^ NoRow) 
			{
				if (SetNextNode(JoinVariable)) 
				{
					int Row1 = NoRow? 0: RowBreak-1;
					int Row2 = NoRow? FlxConsts.Max_Rows: RowBreak-1;    
					int Col1 = IgnoreRow? 0: ChoiceMatcher-1;
					int Col2 = IgnoreRow? FlxConsts.Max_Columns: ChoiceMatcher-1;
					CheckMethod(Row1, Row2, Col1, Col2, ShowVlctName, ShowVlctName, IconLabel, IconLabel);
				}
			}
			else
			{
				bool HasRange = false;
				if (OnOrderExpired(ref LC) && LC == TestBool(TFormulaToken.fmRangeSep)) HasRange = FindFieldProps(null, RowBreak, ChoiceMatcher, ShowVlctName, IconLabel, IgnoreRow, NoRow, JoinVariable);

				if (!HasRange)
				{
					if (IgnoreRow || NoRow) return false;

					int Row = RowBreak - 1;
					int Col = ChoiceMatcher - 1;
					if (SetNextNode(JoinVariable)) RemapNormal(Row, Col, ShowVlctName, IconLabel);
				}
			}

			return SetNextNode(JoinVariable);
		}

		/// <summary>
		/// Consumes the external-reference marker and parses the rest with IsMultiline as prefix.
		/// </summary>
		private void ConvertItems(string IsMultiline, TrackWrapper AsBsonNull)
		{
			char LC = ' ';
			if (OnOrderExpired(ref LC) == false || LC != TestBool(TFormulaToken.fmExternalRef)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, LC, CaretOpacity, Status);

			QueueResize();
			EvalHsl(IsMultiline, AsBsonNull);
		}


		/// <summary>
		/// A quoted name followed by the external-reference marker is a prefix; without the marker
		/// it is treated as a name with an empty prefix.
		/// </summary>
		private void HasType(TrackWrapper PreviousLine)
		{
			string Sheet = TestOneBinary();
			char LC = ' ';
			if (OnOrderExpired(ref LC) == false || LC != TestBool(TFormulaToken.fmExternalRef))
			{
				TestTwoInt32s(string.Empty, Sheet);
				return;
			}

			ConvertItems(Sheet, PreviousLine);
		}

		/// <summary>
		/// Reads a fmSingleQuote-delimited text, where a doubled quote yields one quote, and
		/// consumes the closing quote.
		/// </summary>
		private string TestOneBinary()
		{
			StringBuilder SB = new StringBuilder();
			char C = ' ';
			char Esc = TestBool(TFormulaToken.fmSingleQuote);

			if (OnOrderExpired(ref C) == false || C != Esc) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, C, CaretOpacity, Status);

			QueueResize();
			bool MoreTokens;
			do
			{
				MoreTokens = false;
				if (OnOrderExpired(ref C) == true && C != Esc)
				{
					SB.Append(C);
					QueueResize();
					MoreTokens = true;
				}
				else
				{
					char C1 = ' ';
					char C2 = ' ';
					if (OnOrderExpired(ref C1) && C1 == Esc && BuildTree(ref C2) && C2 == Esc)
					{
						SB.Append(Esc);
						QueueResize();
						QueueResize();
						MoreTokens = true;
					}
				}
			} while (MoreTokens);

			if (OnOrderExpired(ref C) == false || C != Esc) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Status);
			
			QueueResize();
			return SB.ToString();
		}

		/// <summary>
		/// Reads a bracketed prefix, keeping the brackets and counting nested ones in SkipTo. If
		/// nothing usable follows, it is tried as a specifier of the current table. Otherwise the
		/// text up to the external-reference marker is appended and the whole string becomes the
		/// prefix.
		/// </summary>
		private void GetUtcOffset(TrackWrapper ByNameLookup)
		{
			StringBuilder SB = new StringBuilder();
			char C = ' ';
			char Esc = TestBool(TFormulaToken.fmWorkbookOpen);
			char CloseEsc = TestBool(TFormulaToken.fmWorkbookClose);

			if (OnOrderExpired(ref C) == false || C != Esc) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, C, CaretOpacity, Status);
			
			QueueResize();
			SB.Append(Esc);

			int SkipTo = 0;

			while (OnOrderExpired(ref C))
			{
				if (C == CloseEsc)
				{
					if (SkipTo <= 0) break;
					SkipTo--;
				}
				if (C == Esc) SkipTo++;
				SB.Append(C);
				QueueResize();
			}

			if (OnOrderExpired(ref C) == false || C != CloseEsc) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Status);
			
			QueueResize();
			SB.Append(CloseEsc);

			Esc = TestBool(TFormulaToken.fmExternalRef);
			// When TestBsonMaxKey declines, parsing falls through to the prefix loop below.
			if ((!OnOrderExpired(ref C) || (!ClearLocation(C) && C != Esc)) && TestBsonMaxKey(SB)) return;

			while (OnOrderExpired(ref C) && C != Esc)
			{
				SB.Append(C);
				QueueResize();
			}

			if (OnOrderExpired(ref C) == false || C != Esc) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Status);

			ConvertItems(SB.ToString(), ByNameLookup);
		}

		/// <summary>
		/// Uses the workbook's table name at Indented and Evaluated+1, PointerRole+1 and passes the
		/// specifier with its outer brackets removed, so "[x]" gives "x". It declines when the
		/// table does not exist, unless MutableS.
		/// </summary>
		private bool TestBsonMaxKey(StringBuilder WebSiteName)
		{
			string WorkbookName = GrfStateBits.GetTableName(Indented, Evaluated + 1, PointerRole +1);

			if (!MutableS && GrfStateBits.HasTable(WorkbookName) == false) return false;

			PrePost(-1, WorkbookName, WebSiteName.ToString().Substring(1, WebSiteName.Length - 2));
			return true;
		}

		/// <summary>
		/// Dispatches an operand on its first non-whitespace character. TempStart is taken before
		/// ReadBlobIndex consumes the whitespace. A parenthesised expression is parsed with
		/// TestDistinctB(false); after it, the closing paren, its whitespace and SetDeleteRoles are
		/// handled.
		/// </summary>
		private void PushInstance(TrackWrapper SpaPackage2)
		{
			char LC = ' ';
			if (WindowsToIana(ref LC)) 
			{				
				int TempStart = CaretOpacity;
				ReadBlobIndex();

				if (LC == TestBool(TFormulaToken.fmOpenParen))
				{
					QueueResize();
					ConvertOrCast(SpaPackage2.TestDistinctB(false));
					if (!WindowsToIana(ref LC) || LC != TestBool(TFormulaToken.fmCloseParen)) FlxMessages.ThrowException(FlxErr.ErrMissingParen, Status);
					ReadBlobIndex();
					GetConstant();
					NameStartsWith();
					SetDeleteRoles();
					return;
				}
				if (LC == TestBool(TFormulaToken.fmStr)) 
				{
					NoSecret();
					return;
				}
				if (LC == TestBool(TFormulaToken.fmOpenArray)) 
				{
					AtomDollar4();
					return;
				}
				if (LC == TestBool(TFormulaToken.fmErrStart))
				{
					HtmlEncode();
					return;
				}
				if (ClearLocation(LC) || ShowWebPage(LC) || LC == '.' || ToUint(LC))
				{
					BinaryText(SpaPackage2);
					return;
				}
				if (LC == TestBool(TFormulaToken.fmAbsoluteRef)) 
				{
					EqualsTest();
					return;
				}
				if (LC == TestBool(TFormulaToken.fmSingleQuote))
				{
					HasType(SpaPackage2);
					return;
				}
				if (LC == TestBool(TFormulaToken.fmWorkbookOpen))
				{
					GetUtcOffset(SpaPackage2);
					return;
				}
				if (CompareTypeTo(LC))
				{
					Defaults(System.Convert.ToString(LC, CultureInfo.InvariantCulture), Indented);
					return;
				}
				// A close paren or separator right after an open paren or separator inside
				// function arguments is an empty argument. IsInputKey drops the whitespace entry
				// and rewinds to TempStart, so MixedMethod sees no progress.
				if (SpaPackage2.InitCollection && (LC == TestBool(TFormulaToken.fmCloseParen) || LC == TestBool(TFormulaToken.fmFunctionSep)) && CreateDatabase(TempStart))
				{
					IsInputKey(TempStart);
					return;
				}

				// Subclasses may accept further operand starts through SignOutAsync; otherwise the
				// error reports CaretOpacity + 1.
				if (!SignOutAsync(LC))
					FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, LC, CaretOpacity + 1, Status);
			}
			else FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Status);
		}

		/// <summary>
		/// True when the character before MisfireTime is an open paren or argument separator;
		/// positions 1 and below return false.
		/// </summary>
		private bool CreateDatabase(int MisfireTime)
		{
			if (MisfireTime <= 1) return false;
			return Status[MisfireTime - 1] == TestBool(TFormulaToken.fmOpenParen) || Status[MisfireTime - 1] == TestBool(TFormulaToken.fmFunctionSep);
		}

		private bool ToUint(char SubscriptionId)
		{
			return Units && MutableS && SubscriptionId == '!';
		}

		/// <summary>
		/// A character whose code is a defined InternalNameRange value is looked up as a
		/// one-character name.
		/// </summary>
		private static bool CompareTypeTo(char ArgumentCount)
		{
			return Enum.IsDefined(typeof(InternalNameRange), (InternalNameRange)ArgumentCount);
		}


		/// <summary>
		/// Tells whether the next non-space character could begin an operand, which decides whether
		/// a space acts as the intersection operator.
		/// </summary>
		private bool GetFoldingsAt()
		{
			char LC = ' ';
			if (!WindowsToIana(ref LC)) return false;

			return (ClearLocation(LC) || ShowWebPage(LC) || 
				LC == TestBool(TFormulaToken.fmErrStart) || //For errors
				LC == TestBool(TFormulaToken.fmSingleQuote) || //For hashtypes
				LC == TestBool(TFormulaToken.fmOpenParen) || //Operands can start with parens.
				LC == TestBool(TFormulaToken.fmWorkbookOpen) || //For structured refs
				LC == TestBool(TFormulaToken.fmAbsoluteRef));
		}

		/// <summary>
		/// Recognises the intersection operator without consuming it: the current character must be
		/// fmIntersect, LoadSchemaSet must agree and an operand must follow.
		/// </summary>
		private bool GetArgNames()
		{
			char LC = 'x'; //Avoid garbage, init.
			if (!OnOrderExpired(ref LC)) return false;

			if (LC != TestBool(TFormulaToken.fmIntersect)) return false;
			if (!LoadSchemaSet()) return false;
			if (!GetFoldingsAt()) return false;
			OnPostShutdown();
			return true;
		}

		/// <summary>
		/// Intersection level. ResumeJobs emits the left operand only before the first operator,
		/// because later left operands are earlier results; the right operand is emitted after it,
		/// followed by code 15.
		/// </summary>
		private void IndexExists(TrackWrapper Writes)
		{
			PushInstance(Writes);

			char LC = ' ';
			bool FirstArg = true;
			while (WindowsToIana(ref LC) && GetArgNames())
			{
				ResumeJobs(TFmReturnType.Ref, Writes, ref FirstArg);
				QueueResize();
				
				ReadBlobIndex();
				PushInstance(Writes);
				
				Generate(TFmReturnType.Ref, Writes);
				UseTestHost(15);
			}
		}


		/// <summary>
		/// Union and range level. Union is not taken while InitCollection is set. LoadSchemaSet
		/// must allow the operator both before and after the right operand, and code 16 or 17
		/// follows.
		/// </summary>
		private void OnMouseDown(TrackWrapper TypeParsers)
		{
			IndexExists(TypeParsers);
			char LC = ' ';
			bool FirstArg = true;
			while ((WindowsToIana(ref LC) && ((LC == TestBool(TFormulaToken.fmUnion) && !TypeParsers.InitCollection) || LC == TestBool(TFormulaToken.fmRangeSep))))
			{
				ResumeJobs(TFmReturnType.Ref, TypeParsers, ref FirstArg);

				ReadBlobIndex();
				GetConstant();
				if (!LoadSchemaSet()) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, LC, CaretOpacity, Status);
				OnPostShutdown();

				IndexExists(TypeParsers);

				Generate(TFmReturnType.Ref, TypeParsers);

				if (!LoadSchemaSet()) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, LC, CaretOpacity, Status);
				OnPostShutdown();

				if (LC == TestBool(TFormulaToken.fmUnion)) UseTestHost(16);
				else UseTestHost(17);
			}
		}

		/// <summary>
		/// Collects leading '+' and '-' signs, then applies them after the operand from the
		/// innermost outward. For "-+x" the operand comes first, then UPlus, then Neg.
		/// </summary>
		private void TestValidate(TrackWrapper Occupied)
		{
			StringBuilder SignLib = null;
			char LC = ' ';
			while (WindowsToIana(ref LC) && (LC == TestBool(TFormulaToken.fmMinus) || LC == TestBool(TFormulaToken.fmPlus)))
			{
				ReadBlobIndex();
				QueueResize();
				if (SignLib == null) SignLib = new StringBuilder();
				SignLib.Append(LC);
			}

			OnMouseDown(Occupied);

			if (SignLib != null)
			{
				Generate(TFmReturnType.Value, Occupied);
				for (int i = SignLib.Length - 1; i >= 0; i--)
				{
					if (SignLib[i] == TestBool(TFormulaToken.fmMinus)) GetGenerator(TOperator.Neg);
					else GetGenerator(TOperator.UPlus);
				}
			}
		}

		/// <summary>
		/// Postfix percent level; each fmPercent character adds one Percent operator.
		/// </summary>
		private void ConcatTrees(TrackWrapper Stepper)
		{
			TestValidate(Stepper);
			char LC = ' ';
			bool FirstArg = true;
			while (WindowsToIana(ref LC) && LC == TestBool(TFormulaToken.fmPercent))
			{
				ResumeJobs(TFmReturnType.Value, Stepper, ref FirstArg);
				ReadBlobIndex();
				QueueResize();
				GetGenerator(TOperator.Percent);
			}
		}

		/// <summary>
		/// Power level; repeated operators are applied left to right as the loop meets them.
		/// </summary>
		private void HomeIs(TrackWrapper DirectlyToMe)
		{
			ConcatTrees(DirectlyToMe);

			char LC = ' ';
			bool FirstArg = true;
			while (WindowsToIana(ref LC) && LC == TestBool(TFormulaToken.fmPower))
			{
				ResumeJobs(TFmReturnType.Value, DirectlyToMe, ref FirstArg);
				ReadBlobIndex();
				QueueResize();
				ConcatTrees(DirectlyToMe);
				Generate(TFmReturnType.Value, DirectlyToMe);
				GetGenerator(TOperator.Power);
			}
		}
       
		private void ReadElement(TrackWrapper Template)
		{
			char LC = ' ';
			HomeIs(Template);

			bool FirstArg = true;
			while (WindowsToIana(ref LC) && (LC == TestBool(TFormulaToken.fmMul) || LC == TestBool(TFormulaToken.fmDiv)))
			{
				ResumeJobs(TFmReturnType.Value, Template, ref FirstArg);
				ReadBlobIndex();
				QueueResize();
				HomeIs(Template);
				Generate(TFmReturnType.Value, Template);
				if (LC == TestBool(TFormulaToken.fmMul)) GetGenerator(TOperator.Mul);
				else GetGenerator(TOperator.Div);
			}
		}

		private void CommandRan1(TrackWrapper Jobtype)
		{
			char LC = ' ';
			ReadElement(Jobtype);
			bool FirstArg = true;
			while (WindowsToIana(ref LC) && (LC == TestBool(TFormulaToken.fmPlus) || LC == TestBool(TFormulaToken.fmMinus)))
			{
				ResumeJobs(TFmReturnType.Value, Jobtype, ref FirstArg);
				ReadBlobIndex();
				QueueResize();
				ReadElement(Jobtype);
				Generate(TFmReturnType.Value, Jobtype);				 
				if (LC == TestBool(TFormulaToken.fmPlus)) GetGenerator(TOperator.Add);
				else GetGenerator(TOperator.Sub);
			}
		}

		private void AddReferences(TrackWrapper AstNodes)
		{
			char LC = ' ';
			CommandRan1(AstNodes);
			bool FirstArg = true;
			while (WindowsToIana(ref LC) && LC == TestBool(TFormulaToken.fmAnd)) 
			{
				ResumeJobs(TFmReturnType.Value, AstNodes, ref FirstArg);
				ReadBlobIndex();
				QueueResize();
				CommandRan1(AstNodes);
				Generate(TFmReturnType.Value, AstNodes);
				GetGenerator(TOperator.Concat);
			}
		}

		/// <summary>
		/// Recognises a comparison operator at the next non-space character and consumes it. When
		/// the following character is fmEQ or fmGT and the pair spells the fmGE, fmLE or fmNE
		/// token, both characters are taken. Otherwise only the first is consumed and EQ, LT or GT
		/// is chosen.
		/// </summary>
		private bool BucketSort(ref TOperator UsingScope)
		{
			char LC = ' ';
			bool IsOper = WindowsToIana(ref LC) && (LC == TestBool(TFormulaToken.fmEQ) || LC == TestBool(TFormulaToken.fmLT) || LC == TestBool(TFormulaToken.fmGT));

			if (IsOper) 
			{
				bool NonSimple = true;
				ReadBlobIndex();
				QueueResize();
				char LC2 = ' ';
				if (OnOrderExpired(ref LC2)) 
				{
					if (LC2 == TestBool(TFormulaToken.fmEQ) || LC2 == TestBool(TFormulaToken.fmGT))
					{
						string NewOp = LC.ToString() + LC2.ToString();
						NonSimple = false;
						if (string.Equals(NewOp, AtomHat1(TFormulaToken.fmGE), StringComparison.Ordinal)) 
						{
							QueueResize();
							UsingScope = TOperator.GE;
						} 
						else if (string.Equals(NewOp, AtomHat1(TFormulaToken.fmLE), StringComparison.Ordinal))
						{
							QueueResize();
							UsingScope = TOperator.LE;
						}
						else if (string.Equals(NewOp, AtomHat1(TFormulaToken.fmNE), StringComparison.Ordinal))
						{
							QueueResize();
							UsingScope =  TOperator.NE;
						} else NonSimple = true; 
					}
				}

				if (NonSimple)
				{
					if (LC == TestBool(TFormulaToken.fmEQ)) UsingScope = TOperator.EQ;
					else if (LC == TestBool(TFormulaToken.fmLT)) UsingScope = TOperator.LT;
					else if (LC == TestBool(TFormulaToken.fmGT)) UsingScope = TOperator.GT;
					else FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
			}
			return IsOper;
		}

		/// <summary>
		/// Comparison level, the lowest precedence; each operator is emitted after its right
		/// operand.
		/// </summary>
		private void IsAmbiguous(TrackWrapper CreatorMaps)
		{
			char LC = ' ';
			TOperator CurrentOp = TOperator.Nop;
			AddReferences(CreatorMaps);
			bool FirstArg = true;
			while (WindowsToIana(ref LC) && BucketSort(ref CurrentOp))
			{
				ResumeJobs(TFmReturnType.Value, CreatorMaps, ref FirstArg);
				AddReferences(CreatorMaps);
				Generate(TFmReturnType.Value, CreatorMaps);
				GetGenerator(CurrentOp);
			}
		}

		private void ConvertOrCast(TrackWrapper BeginRegexType)
		{
			IsAmbiguous(BeginRegexType);
		}

		/// <summary>
		/// Counts consecutive spaces into Continuation, capped at 255.
		/// </summary>
		private void CheckContext(ref byte Continuation, out char MatcherNames)
		{
			MatcherNames = 'x'; //Use x instead of 0 to avoid accidental garbage.
			while (OnOrderExpired(ref MatcherNames) && MatcherNames == ' ') 
			{
				QueueResize();
				if (Continuation < 255) Continuation++;
			}
		}

		/// <summary>
		/// Counts consecutive line breaks, capped at 255, and resets the indentation count, since
		/// spaces before a break are not kept. A break counts when it is '\r' or follows a
		/// non-'\r', so "\r\n" counts once but "\n\r" counts twice.
		/// </summary>
		private void TestAllNulls(ref byte DateTime1, ref byte LastExtentSize, out char OptionOne)
		{
			DateTime1 = 0;
			OptionOne = 'x'; // Use x instead of 0 to avoid accidental garbage.
			char OptionOne2 = OptionOne;
			while (OnOrderExpired(ref OptionOne) && (OptionOne == '\n' || OptionOne == '\r'))
			{
				QueueResize();
				if (LastExtentSize < 255)
				{
					if (OptionOne == '\r' || OptionOne2 != '\r') LastExtentSize++; //This way "\r\n" only counts as one line.
				}
				OptionOne2 = OptionOne;
			}				
		}

		/// <summary>
		/// Skips whitespace and records one SetProperty entry with the line-break and space counts,
		/// tagged by the next character. For "  \n   x" the loop ends with 1 break and 3 spaces. At
		/// end of text nothing is recorded, and with no whitespace a Severity.Regex entry is
		/// stored.
		/// </summary>
		protected void ReadBlobIndex()
		{
			char LC = 'x'; 
			byte BreakCount = 0;
			byte IdentCount = 0;
		
			do
			{
				TestAllNulls(ref IdentCount, ref BreakCount, out LC);
				CheckContext(ref IdentCount, out LC);
			}
			while (LC == '\n' || LC == '\r'); //we need to do this because identation can appear before the linebreak.

			if (CaretOpacity < RequestTokens) 
			{
				LC = Status[CaretOpacity];
				if (IdentCount == 0 && BreakCount == 0)
				{
					SetProperty.SetWriteRole(Severity.Regex);
					return;
				}
				RoleAssignment Super;
				RoleAssignment Other;

				if (LC == TestBool(TFormulaToken.fmOpenParen))
				{
					Super = RoleAssignment.RevisionNumber;
					Other = RoleAssignment.StateValid;
				}
				else if (LC == TestBool(TFormulaToken.fmCloseParen))
				{
					Super = RoleAssignment.MHWNDSource;
					Other = RoleAssignment.MoveBack;
				}
				else
				{
					Super = RoleAssignment.InvalidInput;
					Other = RoleAssignment.DelegateType;
				}

				SetProperty.SetWriteRole(new Severity(BreakCount, Other, IdentCount, Super));
			}				
		}
        
		/// <summary>
		/// Drops the latest whitespace entry and moves the cursor back to RowKey.
		/// </summary>
		protected void IsInputKey(int RowKey) //go back one parenthesis
		{
			SetProperty.RenderLink();
			CaretOpacity = RowKey;
		}

		/// <summary>
		/// Takes back the latest entry and reports each nonzero count with its role.
		/// </summary>
		protected void NameStartsWith()
		{
			Severity StateCount = SetProperty.RenderLink();
			if (StateCount.Saturation > 0) HasErrors(StateCount.Saturation, StateCount.FullMutex);
			if (StateCount.EmptySelection > 0) HasErrors(StateCount.EmptySelection, StateCount.Unnecessary);
		}

		/// <summary>
		/// Like NameStartsWith, but skips spaces tagged DelegateType and line breaks whose role is
		/// zero.
		/// </summary>
		protected void RegisterAsync()
		{
			Severity StateCount = SetProperty.RenderLink();
			if (StateCount.Saturation > 0 && StateCount.FullMutex != RoleAssignment.DelegateType) HasErrors(StateCount.Saturation, StateCount.FullMutex);
			if (StateCount.EmptySelection > 0 && StateCount.Unnecessary != 0) HasErrors(StateCount.EmptySelection, StateCount.Unnecessary);
		}
		
		protected void ListContinuous()
		{
			SetProperty.WriteInternal();
		}

		protected void Generate(TFmReturnType VersionMinor, TrackWrapper IsAttached)
		{
			GetBySubject(VersionMinor, IsAttached, false);
		}
		
		/// <summary>
		/// Emits the pending left operand only on the first call, then clears the flag for the rest
		/// of the loop.
		/// </summary>
		protected void ResumeJobs(TFmReturnType Exists, TrackWrapper ResultUrl, ref bool EndRegex)
		{
			if (EndRegex) GetBySubject(Exists, ResultUrl, false);
			EndRegex = false;
		}

		protected virtual bool SignOutAsync(char DisplayName)
		{
			return false;
		}
		/// <summary>
		/// Parses a whole formula: an optional fmOpenArray, the required fmStartFormula, one
		/// expression, and the matching fmCloseArray when the formula opened with one. Any
		/// character left afterwards throws ErrUnexpectedChar, and a leftover whitespace entry
		/// throws ErrInternal.
		/// </summary>
		protected void SetNewModifier()
		{
			HtmlRe = false;
			char LC = ' ';
			if (OnOrderExpired(ref LC) && LC == TestBool(TFormulaToken.fmOpenArray)) 
			{
				HtmlRe = true;
				QueueResize();
			}

			if (OnOrderExpired(ref LC) == false || LC != TestBool(TFormulaToken.fmStartFormula)) FlxMessages.ThrowException(FlxErr.ErrFormulaStart, Status);

			QueueResize();
			ConvertOrCast(new TrackWrapper(HtmlRe, 0, false));
			Generate(DueTime, new TrackWrapper(false, 0, false));

			if (HtmlRe)
			{
				if (!OnOrderExpired(ref LC)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Status);
				if (LC != TestBool(TFormulaToken.fmCloseArray)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Status);
				QueueResize();
			}
			if (OnOrderExpired(ref LC))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, LC, CaretOpacity, Status);

			if (SetProperty.SampleSize != 0)
				FlxMessages.ThrowException(FlxErr.ErrInternal);			
		} 
	}

	
}
