/*
 * Parses the text of a spreadsheet formula by recursive descent and reports each piece through
 * abstract callbacks that subclasses turn into tokens, operands before their operators.
 * GetNamedColor starts the parse. TestOneSymbol then descends through one method per precedence
 * level, from comparisons down to GetForeground, which picks the reader for an operand by its
 * first character. Every reader moves the shared cursor Newline over Accessor, and many read ahead
 * and restore it when a guess fails. Blanks between tokens are recorded by GetHttpVerb in
 * LeftOverBytes and later emitted or dropped by SetRawValue, Loader or ContainsKey.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.ComponentModel;
using FlexCel.Core;

namespace FlexCel.Core
{
	/// <summary>
	/// Parses the text of a formula.
	/// </summary>
	internal abstract class GenderEncoder 
	{
		/// <summary>
		/// Upper bound for the cursor: AddCompilation and ConvertCore throw ErrFormulaTooLong once
		/// Newline reaches it, and MakeJsonPost passes it on to the R1C1 reader.
		/// </summary>
		protected int LastStage = FlxConsts.Max_FormulaLen;
		
		/// <summary>
		/// Shared helper for lambda parameter names: Cached asks it about names outside SizeOfData
		/// mode, CoalesceTest calls CreateVim before and OnRowDeleting after each argument list,
		/// and parameter names are handed to it through FindButton.
		/// </summary>
		public Notify BaseType = new Notify();

		/// <summary>
		/// Consumes the current character without checking for the end of the text, so callers peek
		/// with DeviceCodeADAL first.
		/// </summary>
		protected void AddCompilation() {Newline++; if (Newline >= LastStage) FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, Accessor);}

		/// <summary>
		/// Steps past one character if there is one; at the end of the text it does nothing, so it
		/// suits places where the skipped character may be absent.
		/// </summary>
		protected void ConvertCore()
		{
			if (Newline >= MergeFile) return;
			Newline++;
			if (Newline >= LastStage) FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, Accessor);
		}

		/// <summary>
		/// Rest of the text from the cursor on, or empty when the cursor is at or past the end.
		/// </summary>
		public string Capped {get {return Newline < MergeFile? Accessor.Substring(Newline) : string.Empty;}}
				
		/// <summary>
		/// Peeks at the cursor without consuming; at the end it returns false and leaves the
		/// argument unchanged, which is why callers test the result before the character.
		/// </summary>
		private bool DeviceCodeADAL(ref char RawDocuments) {if (Newline >= MergeFile) return false; RawDocuments = Accessor[Newline]; return true;}

		/// <summary>
		/// Peeks one character beyond the cursor, used to tell an escaped doubled quote from a
		/// closing one.
		/// </summary>
		private bool IsShiftPressed(ref char IsInMemory)
		{
			bool Result = (Newline + 1 < MergeFile);
			if (Result) IsInMemory = Accessor[Newline + 1];
			return Result;
		}

		/// <summary>
		/// Looks past spaces, line feeds and carriage returns to the first significant character
		/// without moving the cursor; operator loops use it to see whether another operator
		/// follows, and GetHttpVerb later consumes and records the skipped blanks.
		/// </summary>
		private bool TryCombine(ref char LeaseStatus)
		{
			int i = Newline;
			while (i < MergeFile && (Accessor[i] == ' ' || Accessor[i] == '\n' || Accessor[i] == '\r')) i++;

			bool Result = (i < MergeFile);
			if (Result) LeaseStatus = Accessor[i];
				return Result;
		}
		
		/// <summary>
		/// Reads a double-quoted literal at the cursor and reports its unescaped text through
		/// BindNull. For the text "a""b" the loop copies a, then turns the doubled quote into one
		/// quote while skipping two characters, copies b, and stops at the final quote.
		/// </summary>
		private void Passes()
		{
			System.Text.StringBuilder s = new StringBuilder();

			char ch = ' ';

			if (!DeviceCodeADAL(ref ch) || ch != AddMatcher(TFormulaToken.fmStr))
				FlxMessages.ThrowException(FlxErr.ErrNotAString, Accessor);
			AddCompilation();

			bool Done;
			do
			{
				Done = false;

				// Any character other than a quote is copied; a quote ends the loop unless the
				// character after it is also a quote.
				if (DeviceCodeADAL(ref ch) && ch != AddMatcher(TFormulaToken.fmStr))
				{
					s.Append(ch);
					AddCompilation();
					Done = true;						
				}
				else
				{
					char ch1 = ' ';
					char ch2 = ' ';

					//double quote like ""
					if (DeviceCodeADAL(ref ch1) && ch1 == AddMatcher(TFormulaToken.fmStr) && 
						IsShiftPressed(ref ch2) && ch2 == AddMatcher(TFormulaToken.fmStr))
					{
						// Two quotes become one, and both are consumed.
						s.Append(AddMatcher(TFormulaToken.fmStr));
						AddCompilation(); AddCompilation();
						Done = true;
					}
				}
			} while (Done);

			// The loop also stops at the end of the text, so the closing quote must still be
			// present here.
			if (!DeviceCodeADAL(ref ch))
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Accessor);
			AddCompilation();
			BindNull(s.ToString());
		}

		protected abstract void GetMarshalInfo(int Sender);

		/// <summary>
		/// Handles a token that starts with a name character, digit or dot. It scans the longest
		/// run Invoke accepts, which may include one colon, then tries in order a function call, a
		/// sheet prefix, a cell or range reference, a structured table reference, a number, TRUE or
		/// FALSE, a lambda parameter, a defined name, and finally an unknown name where allowed.
		/// The order matters: text like A1 is taken as a reference before it could be a defined
		/// name.
		/// </summary>
		private void AddArgs(BytesFormatter Param1)  
		{
			int StartId = Newline;

			char ch = ' ';
			int ColonPosition = -1;
			// Number-scanning state that Invoke updates per character; afterwards StreamsStream
			// tells whether the scanned text still had the shape of a number.
			DebugType Score = DebugType.BeginUpdate();
			while (DeviceCodeADAL(ref ch) && Invoke(ch, ColonPosition, ref Score))
			{
				AddCompilation();
				// Stores the index just after the colon, so ColonPosition - 1 is the colon itself;
				// a second colon ends the scan because Invoke rejects ':' once ColonPosition is
				// set.
				if (ch == ':') ColonPosition = Newline;
			}
			
			string s = Accessor.Substring(StartId, Newline - StartId);
			string sUpper = s.ToUpperInvariant();
			// Text before the colon, used when the whole token fails and the cursor is rolled back
			// to the colon.
			string nameOrig = ColonPosition < 0 ? s : Accessor.Substring(StartId, ColonPosition - StartId - 1);
			
			bool Success = DeviceCodeADAL(ref ch);
			if (Success)
			{
				//Function
				if (ColonPosition < 0 && ch == AddMatcher(TFormulaToken.fmOpenParen))
				{
					// A function call needs a name without a colon followed directly by the open
					// parenthesis.
					RunStep1( Param1, s, sUpper);
					return;
				}
			
				//Extern workbook ref
				if (ch == AddMatcher(TFormulaToken.fmExternalRef)) 
				{
					// A name followed by the external-reference token is a sheet or workbook
					// prefix; OnWarning consumes the token and parses what follows in that sheet.
					OnWarning(sUpper, Param1);
					return;
				}
			}

			//Reference
			if (OverloadName(StartId)) return;

			//3D Table
			if (Success && ch == AddMatcher(TFormulaToken.fmWorkbookOpen) && TestReturn(s))
			{
				// A name directly followed by the open-bracket token and not reserved as a
				// cell-style name is read as a table for a structured reference.
				AssertLog(null, s, Param1);
				return;
			}

			//numbers
			if (Score.StreamsStream && AddSuffix(sUpper)) return;

			//true, false
			if (TryAppend(sUpper)) return;

			//lambda parameters
			string OrigValue = s;
			// Lambda parameter names, and in SizeOfData mode the _xlpm. and _xlop. forms, are
			// reported through PeekByte.
			if (Cached(ref OrigValue)) {PeekByte(OrigValue); return;}

			// For MyName:A1, if the whole token matches none of the readings above, the cursor
			// returns to the colon and only MyName is looked up, leaving :A1 for the range
			// operator in IsThisAssigned.
			if (ColonPosition >= 0) {Newline = ColonPosition - 1; sUpper = nameOrig.ToUpperInvariant();} //Only rol the sheet name back when failing.

			bool HasTable;
			// Looks the name up through IteratorRole in scope ConfirmNumber; a match emits its
			// index through NewNonce.
			if (BindModel(TXlsNamedRange.HasAssignment(nameOrig, out HasTable), ConfirmNumber, true)) return;

			// Unknown names pass only in SizeOfData mode, when the workbook allows unknown names,
			// or when NextLine is set, and even then only if valid as a range name and without a
			// table part; otherwise ErrUnexpectedId is thrown.
			bool Valid = TXlsNamedRange.IsValidRangeName(sUpper, out HasTable);
			if (!(SizeOfData || OperationsRaw != null && OperationsRaw.AllowEnteringUnknownFunctionsAndNames || NextLine) || !Valid || HasTable) 
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, sUpper, Accessor);

			// The unknown name goes to RemoveRecord on the workbook, and the index it returns is
			// emitted.
			ApplyFunction(TXlsNamedRange.HasAssignment(nameOrig, out HasTable));
		}

		/// <summary>
		/// Parses a call whose name is already read and whose open parenthesis is at the cursor. A
		/// lambda parameter name is emitted as a value, any other name goes to EnqueueEvents. The
		/// loop then handles calls applied to that result, as in f(1)(2): each further argument
		/// list is parsed and emitted through SetSetting with GetExpectedSet(255) and one more than
		/// its argument count.
		/// </summary>
		private void RunStep1(BytesFormatter ProgressSpeed, string NullableInt, string LastSendTime)
		{
			if (Cached(ref NullableInt)) PeekByte(NullableInt);
			else EnqueueEvents(null, LastSendTime, NullableInt, ProgressSpeed);
			
			while (true)
			{
				char ch = ' ';
				if (!DeviceCodeADAL(ref ch) || ch != AddMatcher(TFormulaToken.fmOpenParen)) return;

				int args = 0;
				GetHttpVerb(); 
				CoalesceTest(null, ref args, ProgressSpeed.TestHexData(true));

				SetSetting(CommonUtils.GetExpectedSet(255), (byte)(args + 1));
			}
		}

		/// <summary>
		/// Decides whether a name is a lambda parameter and may rewrite it. In SizeOfData mode only
		/// prefixed names count: _xlpm.x becomes x and _xlop.x becomes [x], 6 being the prefix
		/// length. Otherwise BaseType decides and the name is left as it is.
		/// </summary>
		private bool Cached(ref string InPath)
		{
			if (SizeOfData)
			{
				if (InPath.StartsWith("_xlpm.", StringComparison.OrdinalIgnoreCase))
				{
					InPath = InPath.Substring(6);
					return true;
				}
				if (InPath.StartsWith("_xlop.", StringComparison.OrdinalIgnoreCase))
				{
					InPath = "[" + InPath.Substring(6) + "]";
					return true;
				}			
				return false;

			}

			return BaseType.ProcessValue(InPath);
		}
		
		/// <summary>
		/// True when the text is not a reserved cell-style name, so it may be a table name.
		/// </summary>
		private bool TestReturn(string RenderContext) 
		{
			return !TCellAddress.NameIsReserved(RenderContext);
		}

		/// <summary>
		/// Reads the bracketed part of a structured reference after the table name StartYear and
		/// reports it through PopPosition. Outside SizeOfData mode a local table must exist in the
		/// workbook. Brackets nest, and an apostrophe makes the next character literal. For T[[A]]
		/// the counter goes 1, 2, 1, 0, TableName collects [A]] and the last bracket is cut, giving
		/// [A].
		/// </summary>
		private void AssertLog(string RouteName, string StartYear, BytesFormatter HttpBadGateway)  
		{
			if (!SizeOfData && string.IsNullOrEmpty(RouteName) && !OperationsRaw.HasTable(StartYear))
				FlxMessages.ThrowException(FlxErr.ErrInvalidTable, StartYear, Newline, Accessor);

			var TableName = new System.Text.StringBuilder();
			char ch = ' ';
			if (!DeviceCodeADAL(ref ch) || ch != AddMatcher(TFormulaToken.fmWorkbookOpen))
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ch, Newline, Accessor); 

			// The opening bracket is counted before it is consumed; the loop stops right after the
			// bracket that brings the count to zero, which has already been appended.
			int brackets = 1;
			AddCompilation();
			while (DeviceCodeADAL(ref ch) && brackets > 0)
			{
				TableName.Append(ch);
				// Both the apostrophe and the escaped character are kept in the text, and the
				// escaped character is never counted as a bracket.
				if (ch == '\'')
				{
					AddCompilation();					
					if (DeviceCodeADAL(ref ch))
						TableName.Append(ch);
					else FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Accessor);

					AddCompilation();
				}
				else
				{

					if (ch == AddMatcher(TFormulaToken.fmWorkbookOpen)) ++brackets;
					else if (ch == AddMatcher(TFormulaToken.fmWorkbookClose)) --brackets;
					AddCompilation();
				}
			}
			// The text ended before the brackets balanced.
			if (brackets > 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ch, Newline, Accessor); 

			if (TableName.Length < 1 || TableName[TableName.Length - 1] != AddMatcher(TFormulaToken.fmWorkbookClose))
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ch, Newline, Accessor); 

			// -1 means no link; with a sheet or workbook prefix the link index comes from
			// GetDataForSpan.
			int link = -1;
			if (RouteName != null)
			{
				bool IsExternal;
				int ExternalIndex;

				link = OperationsRaw.GetDataForSpan(RouteName, false, SizeOfData, ViewResolver, Parent, false, out IsExternal, out ExternalIndex);
			}

			PopPosition(link, StartYear, TableName.ToString(0, TableName.Length - 1));
		}

		private void ApplyFunction(string IsConfigurable)
		{
			// Passes the name to RemoveRecord on the workbook and emits the index it returns.
			int Index = OperationsRaw.RemoveRecord(IsConfigurable, 0, 0);
			NewNonce(Index);
		}


        /// <summary>
        /// Tests whether a character may continue the token scanned by AddArgs and ReadNativeType.
        /// The number state is always updated first, so characters that fit a number, such as
        /// digits or a sign right after an exponent, are accepted through dotProcessed. Otherwise
        /// it accepts characters above 127, letters, underscore, backslash, dollar, dot, both
        /// question marks, and a colon only while MessageType is negative; ReadNativeType passes 0,
        /// so there a colon always ends the token.
        /// </summary>
        private static bool Invoke(char ServiceCtor, int MessageType, ref DebugType ServiceClient)
		{
			bool dotProcessed = UpdateOffsets(ServiceCtor, ref ServiceClient);

			if (ServiceCtor > 127) return true;
			if (!dotProcessed && !FromOrdinal(ServiceCtor)
				&& ServiceCtor != '$' && ServiceCtor != '.' 
				&& !(ServiceCtor == ':' && MessageType < 0) && ServiceCtor != '?' && ServiceCtor != (char)1567 )//U+061F arabic question mark
				return false;
			
			return true;
		}

		/// <summary>
		/// Steps a small state machine that tracks whether the scanned text still looks like a
		/// number, with QuickEdit true while it does; StreamsStream keeps the value from before the
		/// current character. With QuickEdit set, 1.5e+3 runs: digit, first dot (LogOut 1), digit,
		/// e (FinishedTokenQ 1, Coral set), a sign allowed by Coral, digit. A second dot or second
		/// e clears QuickEdit, so 1.2.3 stops being a number at the second dot, though Invoke still
		/// takes the dot as a name character.
		/// </summary>
		private static bool UpdateOffsets(char SessionMode, ref DebugType IsDisabled)
		{

			IsDisabled.StreamsStream = IsDisabled.QuickEdit;
			if (!IsDisabled.QuickEdit) return ProcessWrites(SessionMode);

			// CurrentHi marks the first character: there a dot is the one decimal point, and
			// anything other than a digit or dot ends the number.
			if (IsDisabled.CurrentHi && SessionMode == '.')
			{
				IsDisabled.CurrentHi = false;
				IsDisabled.LogOut++;
				IsDisabled.Coral = false;
				return true;
			}
			if (ProcessWrites(SessionMode))
			{
				IsDisabled.CurrentHi = false;
				IsDisabled.Coral = false;
				return true;
			}
			if (IsDisabled.CurrentHi)
			{
				IsDisabled.QuickEdit = false;
				return false;
			}

			IsDisabled.CurrentHi = false;
			// An exponent letter may appear once, and Coral then lets exactly one sign follow.
			if (SessionMode == 'e' || SessionMode == 'E')
			{
				IsDisabled.FinishedTokenQ++;
				IsDisabled.Coral = true;
				if (IsDisabled.FinishedTokenQ > 1) {IsDisabled.QuickEdit = false; return false;}
				return true;
			}
			if (SessionMode == '+' || SessionMode == '-')
			{
				if (IsDisabled.Coral) {IsDisabled.Coral = false; return true;}
			}
			if (SessionMode == '.')
			{
				IsDisabled.LogOut++;
				if (IsDisabled.LogOut < 2) 
				{
					IsDisabled.Coral = false;
					return true;
				}
			}
			IsDisabled.QuickEdit = false;
			return false;
		}

        /// <summary>
        /// Letters, underscore and backslash: characters that may start or continue a name.
        /// </summary>
        private static bool FromOrdinal(char Iterators) {return char.IsLetter(Iterators) || Iterators == '_' || Iterators == '\\';}
        /// <summary>
        /// Like FromOrdinal but also any character above 127; GetForeground uses it to choose the
        /// name path.
        /// </summary>
        private static bool MaxLinesTest(char Squirrel) {return char.IsLetter(Squirrel) || Squirrel == '_' || Squirrel == '\\' || Squirrel > 127;}
        private static bool ProcessWrites(char Relevant) {return char.IsDigit(Relevant);}


		/// <summary>
		/// Checks a lambda parameter character through Notify, with separate rules for the first
		/// character.
		/// </summary>
		private static bool GetOrientation(char IsByteArray, bool TextWrapping)
		{
			return TextWrapping ? Notify.IntValueConst(IsByteArray) : Notify.IocConstruct(IsByteArray);
		}

		/// <summary>
		/// Collapses doubled quotes in an array string member after checking that every quote is
		/// doubled; a lone quote throws ErrUnterminatedString. For a""b the search finds the pair
		/// at 1, resumes at 3, finds none, and the result is a"b.
		/// </summary>
		private static string DoAssert(string Declaration)
		{								
			for (int i = Declaration.IndexOf(AddMatcher(TFormulaToken.fmStr)); i >= 0; i = Declaration.IndexOf(AddMatcher(TFormulaToken.fmStr), i + 2))
			{
				if (i + 1>= Declaration.Length || Declaration[i + 1] != AddMatcher(TFormulaToken.fmStr)) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Declaration);
				if (i+ 2 >= Declaration.Length) break;
			}
			return Declaration.Replace(AssertData(TFormulaToken.fmStr) + AssertData(TFormulaToken.fmStr), AssertData(TFormulaToken.fmStr));
		}
		
		/// <summary>
		/// Converts one trimmed member of an array constant: a quoted string with outer quotes
		/// removed and inner ones unescaped, TRUE or FALSE in any case, an error literal, or a
		/// number read with the invariant culture. Empty members and anything else throw, naming
		/// the whole formula.
		/// </summary>
		private static object ReverseKitchen(string ColorReference, string ResolvedLinkTo)
		{
			string Result = ColorReference.Trim();
			if (Result.Length <= 0) FlxMessages.ThrowException(FlxErr.ErrEmptyArrayMember, ResolvedLinkTo);
			if (Result[0] == AddMatcher(TFormulaToken.fmStr))
			{
				if (Result.Length <= 1 || Result[Result.Length - 1] != AddMatcher(TFormulaToken.fmStr)) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Result);
				return DoAssert(Result.Substring(1, Result.Length - 2));
			}

			if (string.Equals(Result, AssertData(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(Result, AssertData(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) return false;
			if (Result[0] == AddMatcher(TFormulaToken.fmErrStart)) return (TFlxFormulaErrorValue)TFormulaMessages.TypeForward2(Result, true);

			double y;
			if (!CopyDataStruct.CreateResolved(Result, CultureInfo.InvariantCulture, out y)) FlxMessages.ThrowException(FlxErr.ErrInvalidArrayMember, ColorReference, ResolvedLinkTo);
			return y;
		}

		/// <summary>
		/// Reports a numeric literal through Fields when the text starts with a digit or dot and
		/// parses with the invariant culture. Whole values from 0 to 65535 go through a ushort
		/// conversion first, other values go as double; text starting with a sign fails the first
		/// test.
		/// </summary>
		private bool AddSuffix(string IsRetargetable)
		{
			if (IsRetargetable == null || IsRetargetable.Length < 1 || !ProcessWrites(IsRetargetable[0]) && IsRetargetable[0] != '.') return false;

			double d = 0;
			if (!double.TryParse(IsRetargetable, NumberStyles.Any, CultureInfo.InvariantCulture, out d)) return false;

			if (Math.Floor(d) == d && d <= 65535 && d >= 0)
			{
				ushort i = Convert.ToUInt16(d);
				Fields(i);
			}
			else Fields(d);

			return true;
		}

		protected abstract void Fields(double Phones);

		/// <summary>
		/// Parses an array constant such as {1,2;3,4} into a two-dimensional array for
		/// AssertionInfo. Members split on the column and row separators are converted by
		/// ReverseKitchen, and Cols keeps the width of the first row so later rows can be compared.
		/// Trace: after 1 and the column separator MaxCols is 2; the row separator sets Cols to 2
		/// and MaxRows to 2; the second row again reaches 2 columns, and 4 values fill a 2 by 2
		/// array.
		/// </summary>
		private	void EnterReadLock()
		{
			List<object> Values = new List<object>();
			int MaxRows = 1;
			int MaxCols = 1;
			int Cols = 0;
			char ch = ' ';
			if (!DeviceCodeADAL(ref ch) || ch != AddMatcher(TFormulaToken.fmOpenArray))
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ch, Newline, Accessor); 

			StringBuilder CurWord = new StringBuilder();

			AddCompilation();
			while (DeviceCodeADAL(ref ch) && ch != AddMatcher(TFormulaToken.fmCloseArray))
			{
				AddCompilation();
				if (ch == AddMatcher(TFormulaToken.fmArrayRowSep))
				{
					if (MaxRows == 1) 
					{
						Cols = MaxCols;
					}
					else
					{
						if (MaxCols != Cols) FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, Accessor);
					}
					MaxRows++; MaxCols = 1;
					Values.Add(ReverseKitchen(CurWord.ToString(), Accessor));
					CurWord.Length = 0;
				}
				else if (ch == AddMatcher(TFormulaToken.fmArrayColSep))
				{
					MaxCols++;
					Values.Add(ReverseKitchen(CurWord.ToString(), Accessor));
					CurWord.Length = 0;
				}
				else if (ch == AddMatcher(TFormulaToken.fmStr))
				{
					// A quote starts a string member; TestWriteTo reads it with its quotes into
					// CurWord so separators inside it are not split on.
					TestWriteTo(CurWord);
				}
				else
				{
					CurWord.Append(ch);
				}
			}
			Values.Add(ReverseKitchen(CurWord.ToString(), Accessor));

			// The last row has no separator after it, so its width is checked here; the value
			// count must also equal rows times columns.
			if (MaxRows > 1 && Cols != MaxCols) FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, Accessor);
			if (Values.Count != MaxRows * MaxCols) FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, Accessor);

			// The loop stops either at the close token or at the end of the text; only the first
			// case leaves a character to consume.
			if (!DeviceCodeADAL(ref ch)) FlxMessages.ThrowException(FlxErr.ErrMissingParen, Accessor);
			AddCompilation();

			object[,] arr = new object[MaxRows, MaxCols];
			int j = 0;
			for (int i = 0; i < MaxRows; i++)
				for (int k = 0; k < MaxCols; k++)
					arr[i, k] = Values[j++];

			AssertionInfo(arr);
		}

		protected abstract void TransformText(TFlxFormulaErrorValue HasChanged);

		/// <summary>
		/// Reads a quoted member of an array constant into the buffer, keeping the outer quotes and
		/// doubled inner quotes for ReverseKitchen and DoAssert. Only whitespace may come before
		/// the quote within the member. It returns after a closing quote that some other character
		/// follows; a closing quote at the very end of the text falls through to
		/// ErrUnterminatedString.
		/// </summary>
		private void TestWriteTo(StringBuilder INCREASING)
		{
			for (int i = 0; i < INCREASING.Length; i++) if (!char.IsWhiteSpace(INCREASING[i])) FlxMessages.ThrowException(FlxErr.ErrInvalidArrayMember, INCREASING.ToString() + "\" ", Accessor);

			INCREASING.Length = 0;
			INCREASING.Append('"');
			char ch = '\0';
			while (DeviceCodeADAL(ref ch))
			{
				INCREASING.Append(ch);						
				AddCompilation();

				if (ch == AddMatcher(TFormulaToken.fmStr))
				{
					char ch1 = ' ';
					if (DeviceCodeADAL(ref ch1)) 
					{
						if (ch1 == AddMatcher(TFormulaToken.fmStr))
						{
							INCREASING.Append(ch1);
							AddCompilation();
						}
						else return;
					}
				}
			}

			FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Accessor);
		}

		
		/// <summary>
		/// Parses a parenthesized argument list, counting arguments in ImportsClauses and, when
		/// Func is known, checking the count against its limits. An empty argument, as in f(1,,2),
		/// takes the GetFFuncType and GetWindowTitle path, while f() ends with a count of 0 because
		/// the decrement cancels the increment. CreateVim and OnRowDeleting bracket the loop in
		/// try/finally, so OnRowDeleting runs even when parsing throws.
		/// </summary>
		private void CoalesceTest(NLogLogger Func, ref int ImportsClauses, BytesFormatter TimeDelta)
		{
			ConvertCore();
			char ch = ' ';
			bool First = true;
			BaseType.CreateVim();
			var ArgName = "";
			bool bracketArgName = false;
			string pendingArgument = "";

			//args
			try
			{
				while (First)
				{
					bool ArgNameFound = false;
					int start = Newline;
					// Once an argument of this call expects an array, the flag stays set for all
					// later arguments.
					if (!TimeDelta.WorkerThreads && Func != null) 
						TimeDelta.WorkerThreads = Func.BatchTaskAsync(ImportsClauses) == TFmReturnType.Array;
					// Functions whose CapturedScopes is 612 or 613 may take parameter names as
					// arguments. With 612 only the last argument may be an expression; with 613
					// names go at even positions and values at odd ones. A name reaches FindButton
					// only when the next name or expression begins, so in X,1,Y,X+1,Y under 613
					// the name X is visible from X+1 on, not in its own value 1.
					if (Func != null && (Func.CapturedScopes == 612 || Func.CapturedScopes == 613))
					{
						if (pendingArgument != "") FlxMessages.ThrowException(FlxErr.ErrInvalidLambdaParameterName, pendingArgument, Accessor);

						string ArgNameCandidate;
						bool forceNameArg = Func.CapturedScopes == 613;
						if (GetFakeUrl(ImportsClauses, forceNameArg, out ArgNameCandidate, ref bracketArgName))
						{
							ArgNameFound = true;
							if (ArgName != "") BaseType.FindButton(ArgName, Accessor, SizeOfData, Discovery);
							ArgName = ArgNameCandidate;
						}
						else
						{
							if (!forceNameArg || ImportsClauses % 2 == 0)
							{
								if (ArgName != "") 
								{
									BaseType.FindButton(ArgName, Accessor, SizeOfData, Discovery);
									ArgName = "";
								}
							}
							TestOneSymbol(TimeDelta.IsDigit2());
							if (!forceNameArg || ImportsClauses % 2 == 0) pendingArgument = Accessor.Substring(start, Newline - start);
						}
					}
					else TestOneSymbol(TimeDelta.IsDigit2());

					// Nothing was consumed, so the argument is empty.
					if (Newline == start)
					{
						GetHttpVerb(); //Get the last char, and maybe ; or ,
						if (ImportsClauses > 0 || DeviceCodeADAL(ref ch) && ch == AddMatcher(TFormulaToken.fmFunctionSep))
						{
							GetFFuncType(); //workaround for formulas that start with ,												
							GetWindowTitle();
						}
						else 
						{
							SetRawValue(); //dispose GetHttpVerb()
							// An empty first argument with no separator means an empty list; the
							// decrement cancels the increment at the end of the loop.
							ImportsClauses--;
						}
					}
					else
					{
						// A value argument is checked against the type the function expects at
						// this position; parameter names skip the check.
						if (Func != null && !ArgNameFound) SafeStart(Func.BatchTaskAsync(ImportsClauses), TimeDelta, Func.HasSetter);
						GetHttpVerb(); //Get the last char, and maybe ; or ,						
						Loader();
					}

					if (DeviceCodeADAL(ref ch))
					{
						// After a separator another argument must follow, so the end of the text
						// here throws.
						if (ch == AddMatcher(TFormulaToken.fmFunctionSep)) {AddCompilation(); if(!DeviceCodeADAL(ref ch)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Accessor);}
						else if (ch == AddMatcher(TFormulaToken.fmCloseParen)) First = false;
						else FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ch, Newline, Accessor);
					}
					else FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Accessor);

					ImportsClauses++;
				}
				
			}
			finally
			{
				BaseType.OnRowDeleting();
			}

			if (!DeviceCodeADAL(ref ch)) FlxMessages.ThrowException(FlxErr.ErrMissingParen, Accessor);
			AddCompilation();

			if (Func != null)
			{
				// The count must lie between OpeningBracket and AutoSelect; calls without Func,
				// such as calls on a parenthesized result, are not checked.
				if (ImportsClauses < Func.OpeningBracket || ImportsClauses > Func.AutoSelect)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidNumberOfParams, Func.DockItem, Func.OpeningBracket, Func.AutoSelect, ImportsClauses); 
			}
		}

		/// <summary>
		/// Tries to read a lambda parameter name followed by the argument separator, restoring the
		/// cursor and returning false otherwise. Outside forced mode a name in brackets like [b] is
		/// optional, as is the _xlop. form, and _xlpm.x yields x. Once an optional parameter was
		/// seen, LoginLabel makes any later required one throw. In forced mode odd positions are
		/// values and return false at once.
		/// </summary>
		private bool GetFakeUrl(int NameKey, bool DefaultModel, out string BreakAfter, ref bool LoginLabel)
		{
			BreakAfter = "";
			if (DefaultModel && NameKey % 2 != 0) return false;

			int RevertPoint = Newline;
			char ch = ' ';
			while (DeviceCodeADAL(ref ch) && char.IsWhiteSpace(ch)) AddCompilation();

			bool HasOptBr = false;
			int StartOfName = Newline;
			if (!DefaultModel && DeviceCodeADAL(ref ch) && ch == '[') {HasOptBr = true; AddCompilation(); ++StartOfName;}
			while (DeviceCodeADAL(ref ch) && GetOrientation(ch, Newline == StartOfName)) AddCompilation();
			string s = Accessor.Substring(StartOfName, Newline - StartOfName);
			bool OptFound = (s == "_xlop");
			if (OptFound && HasOptBr) FlxMessages.ThrowException(FlxErr.ErrInvalidLambdaParameterName, "[" + s, Accessor);

			if (s == "_xlpm" || OptFound)
			{
				// For the prefixed forms the dot is skipped without checking, and the part after
				// it becomes the name.
				AddCompilation();
				StartOfName = Newline;
				while (DeviceCodeADAL(ref ch) && GetOrientation(ch, Newline == StartOfName)) AddCompilation();
				s = Accessor.Substring(StartOfName, Newline - StartOfName);
			}

			if (HasOptBr)
			{
				if (!DeviceCodeADAL(ref ch) || ch != ']') {Newline = RevertPoint; return false;} //we do not allow names like [term], as it can be used for structured references.
				AddCompilation();
			}
			while (DeviceCodeADAL(ref ch) && char.IsWhiteSpace(ch)) AddCompilation();

			// Only a name followed, after blanks, by the separator counts; a name that closes the
			// list is left to be parsed as an expression.
			if (!DeviceCodeADAL(ref ch) || ch != AddMatcher(TFormulaToken.fmFunctionSep)) {Newline = RevertPoint; return false;}

			bool IsOptional = (OptFound || HasOptBr);
			FindUnique(s, IsOptional);
			BreakAfter = s;
			if (LoginLabel && !IsOptional) FlxMessages.ThrowException(FlxErr.ErrRequiredLambdaParameterAfterOptional, s, Accessor);
			LoginLabel = IsOptional;
			return true;


		}


		/// <summary>
		/// Emits a call to a named function whose argument list starts at the cursor. Built-ins
		/// come from CreateNew; in SizeOfData mode the _xlfn. and then _xlws. prefixes are removed
		/// first, so _xlfn._xlws.SORT is looked up as SORT. Other names are treated as user-defined
		/// functions when the workbook knows them or IsInternal holds; the function name is then
		/// emitted first and FuncToken adds one to the count given to SetSetting. LastChangeDate is
		/// the sheet or workbook prefix, or null.
		/// </summary>
		private	void EnqueueEvents(string LastChangeDate, string LuisActionType, string IpAddress, BytesFormatter IsCool)  
		{
            
			int Args = 0;
			int FuncToken = 0;
			// Names also count as internal when a defined name with this text exists on the active
			// sheet or globally.
			bool IsInternal = SizeOfData || OperationsRaw != null && OperationsRaw.AllowEnteringUnknownFunctionsAndNames || NextNewLine(LuisActionType);
			if (SizeOfData && LuisActionType.StartsWith("_xlfn.", StringComparison.OrdinalIgnoreCase))
			{
				LuisActionType = LuisActionType.Substring("_xlfn.".Length);

				if (LuisActionType.StartsWith("_xlws.", StringComparison.OrdinalIgnoreCase)) 
					LuisActionType = LuisActionType.Substring("_xlws.".Length);
			}

			//check built-in functions.
			NLogLogger Func = CreateNew(LuisActionType);
			if (OperationsRaw != null && Func == null && !string.IsNullOrEmpty(LuisActionType))
			{
				Joiner FunctionDef = OperationsRaw.JValueAddition(LuisActionType);
				if (FunctionDef != null || IsInternal)
				{
					TUserDefinedFunctionLocation Location = TUserDefinedFunctionLocation.External;
					string Name = IpAddress;
					if (FunctionDef != null) {Name = FunctionDef.LayoutEnglish.InternalName; Location = FunctionDef.DefaultMod;}
					if (IsInternal && FunctionDef == null)
					{
						// A name the workbook does not define becomes internal unless it came with
						// a prefix in SizeOfData mode.
						if (!SizeOfData || LastChangeDate == null) Location = TUserDefinedFunctionLocation.Internal;
					}

					Func = CommonUtils.GetExpectedSet(255); //if an internal function or a user defined function is used instead of _xll or _xlf, ignore and put 255

					int ExternIndex = 0;
					int TableToken = 0;
					if (Location == TUserDefinedFunctionLocation.Internal)
					{
						// Without RegexGreedy the name is not looked up and index 0 is emitted.
						if (RegexGreedy) OperationsRaw.TestHelp(Name, false, out TableToken);
						NewNonce(TableToken); //it IS an internal name.
					}
					else
					{
						if (RegexGreedy)
						{
							// With a prefix the name is emitted as a name in that sheet or
							// workbook; without one it is resolved by LinkedResource and emitted
							// through GDCTest2.
							if (LastChangeDate != null) Because(LastChangeDate, Name);
							else
							{
								OperationsRaw.LinkedResource(Name, out ExternIndex, out TableToken);
								GDCTest2(ExternIndex, TableToken);
							}
						}
					}
				}
				FuncToken = 1;
				GetHttpVerb();
			}


			if (Func == null) FlxMessages.ThrowException(FlxErr.ErrFunctionNotFound, LuisActionType, Accessor); //function not found

			// When DockBarBottom is set, the name in ExcludePaths goes to TestHelp before the
			// arguments are read.
			if (RegexGreedy && Func.DockBarBottom)
			{
				int ValIndex;
				OperationsRaw.TestHelp(Func.ExcludePaths , true, out ValIndex);				
			}

			CoalesceTest(Func, ref Args, IsCool.TestHexData(true));
			SetSetting(Func, (byte)(Args + FuncToken));
		}
		
		/// <summary>
		/// True when a defined name with this text exists in the active sheet's scope or in scope
		/// 0; false without a workbook.
		/// </summary>
		private bool NextNewLine(string MinLength)
		{
			if (OperationsRaw == null) return false;

			return OperationsRaw.FindNamedRange(MinLength, OperationsRaw.ActiveSheet) >= 0 || OperationsRaw.FindNamedRange(MinLength, 0) >= 0;
		}

		private bool TryAppend(string PropertyA)
		{
			if (string.Equals(PropertyA, AssertData(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) {AsNamespaced(true); return true;}
			if (string.Equals(PropertyA, AssertData(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) {AsNamespaced(false); return true;}
			return false;
		}

		/// <summary>
		/// Emits a single-character internal name and steps past it when it resolves; otherwise
		/// nothing is emitted and the cursor stays.
		/// </summary>
		private void ToDictionaries(string SelectedText, int DaysFormat) {
			if (BindModel(SelectedText, DaysFormat, true)) {ConvertCore(); return;}
		}

		private bool BindModel(string BoolNull, int TypeResolver, bool InstanceCache)
		{
			int ExtIndex = IsLocalPngUrl(BoolNull, TypeResolver, InstanceCache);
			if (ExtIndex >= 0) {NewNonce(ExtIndex); return true;}

			return false;
		}

		/// <summary>
		/// Resolves a name through IteratorRole, giving -1 when there is none.
		/// </summary>
		protected int IsLocalPngUrl(string FormattedPhone, int IsRequired, bool AutoSort) {return IteratorRole == null ? -1 : IteratorRole.OnCopy(FormattedPhone, IsRequired, AutoSort);}

		/// <summary>
		/// Compares the upper-cased text with the text of every error value: returns true with that
		/// value on an exact match, and sets DataSubtype when the text is a prefix of at least one
		/// error, so more characters may still complete it.
		/// </summary>
		private static bool DeleteDefault(string AutoScroll, ref TFlxFormulaErrorValue SharedSet, ref bool DataSubtype)
		{
			AutoScroll = AutoScroll.ToUpperInvariant();
			DataSubtype = false;
			foreach (TFlxFormulaErrorValue e in CopyDataStruct.WithMessage(typeof(TFlxFormulaErrorValue)))
			{
				var errString = TFormulaMessages.ErrString(e);
				bool WasFirst = (AutoScroll.Length <= errString.Length && errString.StartsWith(AutoScroll, StringComparison.Ordinal));
				if (WasFirst && AutoScroll.Length == errString.Length) {SharedSet = e; return true;}
				if (WasFirst) DataSubtype = true;
			}
			return false;
		}

		/// <summary>
		/// Reads an error literal one character at a time, stopping as soon as the text read equals
		/// an error's text or is no longer a prefix of any. #REF! goes to SerializeStack, other
		/// errors to TransformText, and text matching nothing throws ErrUnexpectedId.
		/// </summary>
		private void WriteAttribute()
		{
			int start1 = Newline;
			char ch = ' '; 
			string s = string.Empty;

			while (DeviceCodeADAL(ref ch))
			{
				AddCompilation();
				s = Accessor.Substring(start1, Newline - start1).ToUpperInvariant();
				var type = TFlxFormulaErrorValue.ErrNA;
				bool FirstHalf = false;
				if (DeleteDefault(s, ref type, ref FirstHalf))
				{
					if (type == TFlxFormulaErrorValue.ErrRef) {SerializeStack(); return;} //#REF! error
					TransformText(type);
					return;
				}
				if (!FirstHalf) break;
			}

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, s, Accessor);
		}
		
		/// <summary>
		/// Checks whether the text at the cursor spells the #REF! error, consuming matching
		/// characters as it goes; on a mismatch it returns false without rewinding.
		/// </summary>
		private bool DrawImageTop()
		{
			char ch = ' ';
			int CharPos = 0;
			var s = TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
			while (DeviceCodeADAL(ref ch) && ch == s[CharPos])
			{
				AddCompilation();
				if (CharPos >= s.Length - 1) return true;
				CharPos++;				
			}
			return false;
		}

		/// <summary>
		/// Gets the Ref of a single cell.
		/// </summary>
		public void ToEnumerable(ref bool FormId, ref bool TildeToken, ref int PocoChild, ref int Forename, out bool SomeInt, out bool AsInt32, out bool TargetName)
		{
			// Absolute flags start from UNSAFE; the R1C1 reader receives them by reference.
			FormId = UNSAFE;
			TildeToken = UNSAFE;
			TargetName = false;

			// AsInt32 stays true when no row part is read and SomeInt when no column part is read;
			// the readers clear them.
			AsInt32 = true;
			SomeInt = true;
			
			char ch = ' ';

			// At an error-start character only #REF! is possible; TargetName tells the caller, and
			// row and column are set to -1.
			if (DeviceCodeADAL(ref ch) && ch == AddMatcher(TFormulaToken.fmErrStart))
			{
				TargetName = DrawImageTop();
				PocoChild = -1; Forename = -1;
				SomeInt = false; AsInt32 = false;
				return;
			}
			
			if (Discovery)
			{
				// A failed R1C1 read returns with -1 coordinates.
				if (!MakeJsonPost(UNSAFE, ref FormId, ref TildeToken, out PocoChild, out Forename, ref SomeInt, ref AsInt32))
				{
					PocoChild = -1; Forename = -1;
					return;
				}
			}
			else IsEqual(ref FormId, ref TildeToken, out PocoChild, out Forename, ref SomeInt, ref AsInt32);

			// A reference with no row part has its row marked absolute, and one with no column
			// part has its column marked absolute.
			if (AsInt32) FormId = true;
			if (SomeInt) TildeToken = true;
		}
        
		/// <summary>
		/// Reads an R1C1 reference through TCellAddress, which advances Newline directly, stops at
		/// LastStage and also receives CommandUtil and CurrentBlock.
		/// </summary>
		public bool MakeJsonPost(bool DefaultCursor, ref bool ClientUsername, ref bool InputDateTime, out int ImageFormats, out int IsFromFile, ref bool FieldType, ref bool ListTypeIds)
        {
	        return TCellAddress.JobScheduled(Accessor, ref Newline, DefaultCursor, CommandUtil, CurrentBlock, ref ClientUsername, ref InputDateTime, out ImageFormats, out IsFromFile, ref FieldType, ref ListTypeIds, LastStage);
        }
	
		/// <summary>
		/// Reads an A1 reference: optional dollar, column letters in base 26, optional dollar, row
		/// digits, all 1-based, so A is 1 and AB is 1*26+2=28. Each loop stops once its value
		/// passes the sheet limit plus one, so long runs cannot overflow and callers reject them. A
		/// dollar with no letters after it, as in $5, is moved to the row.
		/// </summary>
		private void IsEqual(ref bool ADateTime, ref bool IsGuid, out int CurrentResult, out int LastStatus, ref bool RecreateState, ref bool Orderings)
		{
			char ch = ' '; 

			if (DeviceCodeADAL(ref ch) && ch == AddMatcher(TFormulaToken.fmAbsoluteRef))
			{
				IsGuid = true;
				AddCompilation();
			}

			LastStatus = 0;
			while (DeviceCodeADAL(ref ch) && TestNear(ch) && LastStatus <= FlxConsts.Max_Columns + 1)
			{
				RecreateState = false;
				AddCompilation();
				LastStatus = LastStatus * SaveChunk('Z') + SaveChunk(ch);
			}

			if (IsGuid && RecreateState)
			{
				IsGuid = false; ADateTime = true;
			}
			else if (DeviceCodeADAL(ref ch) && ch == AddMatcher(TFormulaToken.fmAbsoluteRef))
			{
				ADateTime = true;
				AddCompilation(); 
			}
			
			CurrentResult = 0;
			while (DeviceCodeADAL(ref ch) && ProcessWrites(ch) && CurrentResult <= FlxConsts.Max_Rows + 1)
			{
				Orderings = false;
				AddCompilation();
				CurrentResult = CurrentResult * 10 + (ch - '0');
			}
		}

        private static bool TestNear(char SetMethod) {return SetMethod >= 'A' && SetMethod <= 'Z' || SetMethod >= 'a' && SetMethod <= 'z';}

		/// <summary>
		/// Letter value from 1 to 26, ignoring case.
		/// </summary>
		private static int SaveChunk(char IsShiftMasked)
		{
			return Char.ToUpperInvariant(IsShiftMasked) - 'A' + 1;
		}

		private void Because(string AskForTitle, string Writer)  
		{
			GetIndexes(AskForTitle, Writer);
		}

		protected abstract void GDCTest2(int UseXmlEncoding, int ByteArray);

		/// <summary>
		/// Reads the name after a sheet prefix with the same character rules as AddArgs, except
		/// that a colon always ends it.
		/// </summary>
		private string ReadNativeType()
		{
			int StartId = Newline;
			char ch = ' '; 
			int ColonPosition = 0;
			DebugType Score = DebugType.BeginUpdate();

			while (DeviceCodeADAL(ref ch) && Invoke(ch, ColonPosition , ref Score))
			{
				AddCompilation();
			}
			return Accessor.Substring(StartId, Newline - StartId);
		}
		
		/// <summary>
		/// Reads a quoted name if one starts at the cursor; otherwise returns empty without moving.
		/// </summary>
		private string DrawSpline()
		{
			char ch = ' '; 
			if (!DeviceCodeADAL(ref ch)) return "";
			if (ch != AddMatcher(TFormulaToken.fmSingleQuote)) return "";
			
			return AsComplete();
		}
		
		/// <summary>
		/// Parses what follows a sheet or workbook prefix, given as ShouldValidate: a function in
		/// that book, #REF!, a range, a whole row or column in R1C1 style, a structured table
		/// reference, a defined name, or a single cell. The name is read only to see whether an
		/// open parenthesis follows, then the cursor rewinds and a cell reference is tried.
		/// </summary>
		private void ClassStart(string ShouldValidate, BytesFormatter TimeAcquiring)
		{
			bool FirstHalf = false;
			bool DataSubtype = false;
			int PocoChild = 0;
			int Forename = 0;

			bool SomeInt, AsInt32, TargetName;
            int afterBorr = Newline;
			string s = ReadNativeType();
			string origS = s;
			// When no name characters were read the text may be a quoted name, used only for the
			// defined-name fallback.
			if (afterBorr == Newline) origS = DrawSpline();

			string sUpper = s.ToUpperInvariant();
			int afterFirst = Newline;

			char ch = ' ';
			if (DeviceCodeADAL(ref ch) && ch == AddMatcher(TFormulaToken.fmOpenParen)) {EnqueueEvents(ShouldValidate, sUpper, s, TimeAcquiring); return;}

			// The name was only read ahead; the reference is parsed again from the same start.
			Newline = afterBorr;

			// Testing if we do have a CellRef 
			//RegEx  = (((\$[a-z]{1,2})?(\$[0-9]+)?)|(((rc)|(r\[(-)?[0-9]+\]))(((c)|(c\[(-)?[0-9]+\]))?))
			char ch1 = ' ';
			ToEnumerable(ref FirstHalf, ref DataSubtype, ref PocoChild, ref Forename, out SomeInt, out AsInt32, out TargetName);
			if (TargetName)
			{
				WithAnnotation(ShouldValidate);
				return;
			}

			// We should not get here if this was a function.
			if (DeviceCodeADAL(ref ch1) && ch1 == AddMatcher(TFormulaToken.fmRangeSep) && IsMetastream(ShouldValidate, PocoChild, Forename, FirstHalf, DataSubtype, SomeInt, AsInt32, -1))
			{
				//arrayname:arrayname. This will get here and be parsed as a Range. Already parsed.
				return; 
			}

			// In R1C1 style a reference with only a row or only a column part spans the whole row
			// or column: no row part gives rows 0 to Max_Rows.
			if ((AsInt32 || SomeInt) && Discovery && AsInt32 ^ SomeInt)
			{
				int r1 = AsInt32 ? 0 : PocoChild - 1;
				int r2 = AsInt32 ? FlxConsts.Max_Rows : PocoChild - 1;
				int c1 = SomeInt ? 0 : Forename - 1;
				int c2 = SomeInt ? FlxConsts.Max_Columns : Forename - 1;

				UnmapProperty(ShouldValidate, r1, r2, c1, c2, FirstHalf, FirstHalf, DataSubtype, DataSubtype);
				return;
			}

			// Out-of-range coordinates, or name characters right after the reference as in A1X,
			// mean this is not a cell.
			if (PocoChild > FlxConsts.Max_Rows+1 || PocoChild <= 0 || Forename <= 0 || Forename > FlxConsts.Max_Columns + 1 
				|| DeviceCodeADAL(ref ch1) && (FromOrdinal(ch1) || ProcessWrites(ch1) || ch1 == '.'))
			{
				// Back to the end of the name so the table and name lookups use it.
				Newline = afterFirst;
				//this can be valid if:
				//AAA(1,2) with AAA a workbook 3D reference.
				if (DeviceCodeADAL(ref ch) && ch == AddMatcher(TFormulaToken.fmWorkbookOpen) && TestReturn(sUpper)) 
				{
					AssertLog(ShouldValidate, s, TimeAcquiring); 
					return;
				}

				Newline = afterFirst; 
				Because(ShouldValidate, origS);
				return;
			}

			// Coordinates are 1-based while reading and 0-based when emitted.
			int row = PocoChild - 1;
			int col = Forename - 1;
			GenUnboxArg(ShouldValidate, row, col, FirstHalf, DataSubtype);
		}

		/// <summary>
		/// Parses the second half of a range after the colon at the cursor, given the first half's
		/// values, and emits the area; on failure the cursor returns to the colon and false is
		/// returned. ChainIndex and FormatVersion carry the first cell's row and column, so col1
		/// and col2 hold that row and column, and the calls receive row, row, column, column.
		/// </summary>
		private bool IsMetastream(string ArrayRank, int ChainIndex, int FormatVersion, bool RotateCCW, bool Calendarname, bool ShouldRefresh, bool VoiceName, int PropertyFunc) 
		{
			bool FirstHalf = false;
			bool DataSubtype = false;
			int PocoChild = 0;
			int Forename = 0;
            int afterFirst = Newline;
			ConvertCore();

			bool SomeInt, AsInt32, TargetName;
			ToEnumerable(ref FirstHalf, ref DataSubtype, ref PocoChild, ref Forename, out SomeInt, out AsInt32, out TargetName);

			if (TargetName) {Newline = afterFirst; return false;}

			// When both halves lack a column part, the first column becomes 1 and the second
			// Max_Columns+1, so 2:5 covers every column; the next line does the same for rows of
			// whole columns.
			if (ShouldRefresh && SomeInt) {FormatVersion = 1; Forename = FlxConsts.Max_Columns + 1;} //A2:1.
			if (VoiceName && AsInt32)  {ChainIndex = 1; PocoChild = FlxConsts.Max_Rows + 1;} //A:2.

			if (PocoChild > FlxConsts.Max_Rows + 1 || PocoChild <= 0 || Forename <= 0 || Forename > FlxConsts.Max_Columns + 1
				|| ChainIndex > FlxConsts.Max_Rows + 1 || ChainIndex <= 0 || FormatVersion <= 0 || FormatVersion > FlxConsts.Max_Columns + 1)
			{
				Newline = afterFirst; 
				return false;
			}

			int col1 = ChainIndex - 1;
			int col2 = FormatVersion - 1;
			int row1 = PocoChild - 1;
			int row2 = Forename - 1;

			// The range must end here, or, with a limit given, may stop before it only at a range
			// separator.
			if (ValidateNext(PropertyFunc))
			{
				if (ArrayRank != null) UnmapProperty(ArrayRank, col1, row1, col2, row2, RotateCCW, FirstHalf, Calendarname, DataSubtype);
				else SetScriptState(col1, row1, col2, row2, RotateCCW, FirstHalf, Calendarname, DataSubtype);
				return true;
			}


			Newline = afterFirst; return false;
		}

		/// <summary>
		/// Tries a reference from Branch, the start of the token, with the old cursor marking where
		/// the scanned token ended; on failure the cursor goes back there.
		/// </summary>
		private bool OverloadName(int Branch)
		{
            int originalPos = Newline;
			Newline = Branch;
			if (!AddChunk(originalPos))
			{
				Newline = originalPos; return false;
			}
			return true;
		}

		/// <summary>
		/// Checks that a reference ends properly. With a limit, stopping before it is allowed only
		/// at a range separator, as when A1 is read out of the token A1:B2; without one the
		/// reference must end the text or be followed by neither letter nor digit, so A1B is
		/// rejected.
		/// </summary>
		private bool ValidateNext(int AstNodes)
		{
			if (AstNodes >= 0 && Newline < AstNodes) return Accessor[Newline] == AddMatcher(TFormulaToken.fmRangeSep);
			if (Newline >= MergeFile) return true;
			return !FromOrdinal(Accessor[Newline]) && !ProcessWrites(Accessor[Newline]);
		}

		/// <summary>
		/// A token starting with a dollar must be a reference; anything else throws with the text
		/// read so far.
		/// </summary>
		private void BitAnd()
		{
            int start1 = Newline;
			if (!AddChunk(-1))
			{
				string s = Accessor.Substring(start1, Newline - start1).ToUpperInvariant();
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, s, Accessor);
			}
		}

		/// <summary>
		/// Reads a cell reference and emits a cell, a range through IsMetastream, or in R1C1 style
		/// a whole row or column. It returns whether the reference ends properly per ValidateNext,
		/// and false tells the caller to try other readings. In A1 style a reference lacking a row
		/// or column part is accepted only as the start of a range.
		/// </summary>
		private bool AddChunk(int MaxServerCount)
		{
			bool FirstHalf = false;
			bool DataSubtype = false;
			int PocoChild = 0;
			int Forename = 0;
			bool SomeInt, AsInt32, TargetName;

			ToEnumerable(ref FirstHalf, ref DataSubtype, ref PocoChild, ref Forename, out SomeInt, out AsInt32, out TargetName);

			// Callers reach here from a name character, digit, dot or dollar, so a #REF! result
			// counts as an internal error.
			if (TargetName) FlxMessages.ThrowException(FlxErr.ErrInternal);

			if (!AsInt32 && !SomeInt)
			{
				if (PocoChild > FlxConsts.Max_Rows + 1 || PocoChild <= 0 || Forename <= 0 || Forename > FlxConsts.Max_Columns + 1)
					return false;
			}

			char ch = ' ';

			if (Discovery && AsInt32 ^ SomeInt)
			{
				if (ValidateNext(MaxServerCount))
				{
					int r1 = AsInt32 ? 0 : PocoChild - 1, r2 = AsInt32 ? FlxConsts.Max_Rows : PocoChild - 1, c1 = SomeInt ? 0 : Forename - 1, c2 = SomeInt ? FlxConsts.Max_Columns : Forename - 1;
					SetScriptState(r1, r2, c1, c2, FirstHalf, FirstHalf, DataSubtype, DataSubtype);
				}
			}
			else
			{
				bool IsTableEnd = false;
				if (DeviceCodeADAL(ref ch) && ch == AddMatcher(TFormulaToken.fmRangeSep)) IsTableEnd = IsMetastream(null, PocoChild, Forename, FirstHalf, DataSubtype, SomeInt, AsInt32, MaxServerCount);

				if (!IsTableEnd)
				{
					if (AsInt32 || SomeInt) return false;
					int row = PocoChild - 1;
					int col = Forename - 1;
					if (ValidateNext(MaxServerCount)) MakeByRefType(row, col, FirstHalf, DataSubtype);
				}
			}
			return ValidateNext(MaxServerCount);
		}

		/// <summary>
		/// Consumes the external-reference token after a prefix and parses the rest in that sheet
		/// or workbook; BadExtension is the prefix text.
		/// </summary>
		private void OnWarning(string BadExtension, BytesFormatter BottomPadding)
		{
			char ch = ' ';
			if (!DeviceCodeADAL(ref ch) || ch != AddMatcher(TFormulaToken.fmExternalRef))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ch, Newline, Accessor); 

			AddCompilation();
			ClassStart(BadExtension, BottomPadding);
		}

		/// <summary>
		/// Handles a quoted name such as 'My Sheet'!A1; without the external-reference token after
		/// it the quoted text is treated as a defined name.
		/// </summary>
		private void TestFindByName(BytesFormatter Deletions)
		{
			string val = AsComplete();

			char ch = ' ';
			if (!DeviceCodeADAL(ref ch) || ch != AddMatcher(TFormulaToken.fmExternalRef))
			{
				Because("", val);
				return;
			}
			OnWarning(val, Deletions);
		}
		
		/// <summary>
		/// Reads a single-quoted name in which two apostrophes stand for one: 'It''s' gives It's.
		/// </summary>
		private string AsComplete()
		{
			StringBuilder s = new StringBuilder();

			char ch = ' ';
			char ApostropheChar = AddMatcher(TFormulaToken.fmSingleQuote);

			if (!DeviceCodeADAL(ref ch) || ch != ApostropheChar)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ch, Newline, Accessor); 
			AddCompilation();

			bool Done;
			do
			{
				Done = false;

				if (DeviceCodeADAL(ref ch) && ch != ApostropheChar)
				{
					s.Append(ch);							
					AddCompilation();
					Done = true;						
				}
				else
				{
					char ch1 = ' ';
					char ch2 = ' ';

					//double quote like '' inside a quoted name.
					if (DeviceCodeADAL(ref ch1) && ch1 == ApostropheChar && 
						IsShiftPressed(ref ch2) && ch2 == ApostropheChar)
					{
						s.Append(ApostropheChar);							
						AddCompilation(); AddCompilation();
						Done = true;
					}
				}
			} while (Done);

			if (!DeviceCodeADAL(ref ch) || ch != ApostropheChar)
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Accessor);
			AddCompilation();
			return s.ToString();
		}
		
		/// <summary>
		/// Handles text starting with the workbook-open bracket: an external prefix like
		/// [Book]Sheet followed by the external-reference token, or, when nothing name-like follows
		/// the closing bracket, a structured reference to the table at the current cell. Brackets
		/// inside may nest, and the first unmatched close bracket ends the part.
		/// </summary>
		private void Delete5(BytesFormatter BreakBefore)
		{
			StringBuilder s = new StringBuilder();

			char ch = ' ';
			// Start position, reported if the close bracket is missing.
			int ss = Newline;
			char WorkbookOpenChar = AddMatcher(TFormulaToken.fmWorkbookOpen);
			if (!DeviceCodeADAL(ref ch) || ch != WorkbookOpenChar)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ch, Newline, Accessor); 
			AddCompilation();
			s.Append(WorkbookOpenChar);

			char WorkBookCloseChar = AddMatcher(TFormulaToken.fmWorkbookClose);
			int brackets = 0; 
			while (DeviceCodeADAL(ref ch)) 
			{
				if (ch == WorkBookCloseChar) 
				{
					if (brackets <= 0) break;
					brackets --;
				}
				if (ch == WorkbookOpenChar) brackets ++;
				s.Append(ch);
				AddCompilation();
			}

			if (!DeviceCodeADAL(ref ch) || ch != WorkBookCloseChar) FlxMessages.ThrowException(FlxErr.ErrMissingSquareBracket, Accessor, ss);
			AddCompilation();
			s.Append(WorkBookCloseChar);
			// The variable is reused to hold the external-reference token.
			WorkbookOpenChar = AddMatcher(TFormulaToken.fmExternalRef);
			// SetBucketSize is tried only when the next character is neither a name character nor
			// the external-reference token; if it finds no table, the text is read as a workbook
			// prefix instead.
			if (DeviceCodeADAL(ref ch) && (FromOrdinal(ch) || ch == WorkbookOpenChar) || !SetBucketSize(s)) 
			{
				while (DeviceCodeADAL(ref ch) && ch != WorkbookOpenChar) 
				{
					s.Append(ch);
					AddCompilation();
				}
			}
			else return;

			if (!DeviceCodeADAL(ref ch) || ch != WorkbookOpenChar) FlxMessages.ThrowException(FlxErr.ErrInvalid3DRef, s.ToString(), Accessor);

			OnWarning(s.ToString(), BreakBefore);
		}

		/// <summary>
		/// Looks up the table at the current cell (CommandUtil and CurrentBlock, plus one) and, if
		/// it exists or SizeOfData is set, emits a structured reference with the outer brackets
		/// removed.
		/// </summary>
		private bool SetBucketSize(StringBuilder CastTypeToken)
		{
			var TableName = (OperationsRaw.GetTableName(ConfirmNumber, CommandUtil + 1 , CurrentBlock + 1));

			if (!SizeOfData && !OperationsRaw.HasTable(TableName)) return false;
			PopPosition(-1, TableName, CastTypeToken.ToString().Substring(1, CastTypeToken.Length - 2));

			return true;
		}
        
		
		/// <summary>
		/// Parses one operand, choosing the reader by its first non-blank character; z is the
		/// position before the blanks, which GetHttpVerb consumes and records. A parenthesized
		/// expression is reported with GetToolbar and may itself be called. When DefaultPooled is
		/// set and a close parenthesis or separator directly follows an open parenthesis or
		/// separator, the argument is empty: ContainsKey drops the record and rewinds to z so
		/// CoalesceTest sees nothing consumed.
		/// </summary>
		private void GetForeground(BytesFormatter Details)
		{
			char ch = ' ';
			if (TryCombine(ref ch))
			{
				int z = Newline;
				GetHttpVerb(); //To get the last char
				if (ch == AddMatcher(TFormulaToken.fmOpenParen)) //sub expression
				{
					AddCompilation();
					TestOneSymbol(Details.TestHexData(false));
					if (!TryCombine(ref ch) ||  ch != AddMatcher(TFormulaToken.fmCloseParen))  
						FlxMessages.ThrowException(FlxErr.ErrMissingParen, Accessor); 
					GetHttpVerb(); //to get the last char.
					ConvertCore();
                    SetRawValue(); //Parenthesis token.
					GetToolbar();

					if (DeviceCodeADAL(ref ch) && ch == '(') //this is a function of a subexpression. (a)(b)
					{
						int args = 0;
						GetHttpVerb();
						CoalesceTest(null, ref args, Details.TestHexData(true));
						SetSetting(CommonUtils.GetExpectedSet(255), (byte)(args + 1));
						return;
					}
				}
				else if (ch == AddMatcher(TFormulaToken.fmStr))  
				{
					Passes();
				}
				else if (ch == AddMatcher(TFormulaToken.fmOpenArray))
				{
					EnterReadLock();
				}
				else if (ch == AddMatcher(TFormulaToken.fmErrStart))  
				{
					WriteAttribute();
				}
				else if (MaxLinesTest(ch) || ProcessWrites(ch) || ch == '.' || GetNodeByIndex(ch)) 
				{
					AddArgs(Details);
				}
				else if (ch == AddMatcher(TFormulaToken.fmAbsoluteRef))  
				{
					BitAnd();
				}
				else if (ch == AddMatcher(TFormulaToken.fmSingleQuote))  
				{
					TestFindByName(Details);
				}
				else if (ch == AddMatcher(TFormulaToken.fmWorkbookOpen))  
				{
					Delete5(Details);
				}
				else if (Relocate(ch))  
				{
					ToDictionaries(Convert.ToString(ch, CultureInfo.InvariantCulture), ConfirmNumber);
				}
				else if (Details.DefaultPooled && (ch == AddMatcher(TFormulaToken.fmCloseParen) || ch == AddMatcher(TFormulaToken.fmFunctionSep)) && ReadLongString(z))
				{																											 
                    ContainsKey(z);
                }
				else if (!ParsePostValue(ch)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ch, Newline + 1, Accessor);
			}
			else 
			{
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Accessor); 
			}
		}
		
		/// <summary>
		/// True when the character just before SubtypeId is an open parenthesis or separator;
		/// positions 0 and 1 give false.
		/// </summary>
		private bool ReadLongString(int SubtypeId) 
		{
			if (SubtypeId <= 1) 
				return false;
			return Accessor[SubtypeId - 1] == AddMatcher(TFormulaToken.fmOpenParen) || Accessor[SubtypeId - 1] == AddMatcher(TFormulaToken.fmFunctionSep);
		}

		/// <summary>
		/// An exclamation mark may start a name only when both Parent and SizeOfData are set.
		/// </summary>
		private bool GetNodeByIndex(char FontSize) {return Parent && SizeOfData && FontSize == '!';}
        /// <summary>
        /// Characters whose code is a defined InternalNameRange value stand for internal names.
        /// </summary>
        private static bool Relocate(char CurrentVersion) {return Enum.IsDefined(typeof(InternalNameRange), (InternalNameRange)CurrentVersion);}

		/// <summary>
		/// True when the next non-blank character can start a reference operand, which the
		/// intersection operator needs on its right.
		/// </summary>
		private bool BucketSort()
		{
			char ch = 'x';
			if (!TryCombine(ref ch)) return false;
			return MaxLinesTest(ch) || ProcessWrites(ch) || ch == AddMatcher(TFormulaToken.fmErrStart) 
				|| ch == AddMatcher(TFormulaToken.fmSingleQuote) || ch == AddMatcher(TFormulaToken.fmOpenParen) || ch == AddMatcher(TFormulaToken.fmWorkbookOpen) || ch == AddMatcher(TFormulaToken.fmAbsoluteRef);
		}
		
		/// <summary>
		/// Recognizes the intersection operator at the cursor itself, without skipping blanks, and
		/// only when Member allows it and a reference can follow; ItemStar3 runs on success.
		/// </summary>
		private bool FirstMatch()
		{
			char ch = 'x';
			if (!DeviceCodeADAL(ref ch)) return false;
			if (ch != AddMatcher(TFormulaToken.fmIntersect)) return false;
			if (!Member()) return false;
			if (!BucketSort()) return false;

			ItemStar3();
			return true;
		}

		/// <summary>
		/// Highest binary level: operands joined by the intersection operator, each pair followed
		/// by ShowNextPage(15).
		/// </summary>
		private void FloatToString(BytesFormatter NestingLevel)
		{
			GetForeground(NestingLevel);
			char ch = ' ';
			bool Needed = true;
			
			while (TryCombine(ref ch) && FirstMatch())
			{
				GetTable(TFmReturnType.Ref, NestingLevel, ref Needed);
				AddCompilation();
				GetHttpVerb(); //to get the last char
				GetForeground(NestingLevel);
				DidTagsChange(TFmReturnType.Ref, NestingLevel);
				ShowNextPage(15);
			}
		}

		/// <summary>
		/// Union and range operators between intersection terms. The union token counts only when
		/// DefaultPooled is off, so where it is set that character is left for the caller. Member
		/// is checked around the right operand, and the operator byte is 16 for union and 17 for
		/// range.
		/// </summary>
		private void IsThisAssigned(BytesFormatter EventId)
		{
			FloatToString(EventId);
			char ch = ' ';
			bool Needed = true;
			
			while (TryCombine(ref ch) && (ch == AddMatcher(TFormulaToken.fmUnion) && !EventId.DefaultPooled || ch == AddMatcher(TFormulaToken.fmRangeSep)))
			{
				GetTable(TFmReturnType.Ref, EventId, ref Needed);
				GetHttpVerb(); //To get the last char
				ConvertCore();
				if (!Member()) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ch, Newline, Accessor); 
				ItemStar3();
				FloatToString(EventId);
				DidTagsChange(TFmReturnType.Ref, EventId);
				if (!Member()) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ch, Newline, Accessor); 
				ItemStar3();
				byte OpToken = 0;
				if (ch == AddMatcher(TFormulaToken.fmUnion)) OpToken = 16; else OpToken = 17;
				ShowNextPage(OpToken);
			}
		}

		/// <summary>
		/// Unary plus and minus: signs are collected, the operand below is parsed, then signs are
		/// emitted from the innermost out, so -+A1 gives A1, UPlus, Neg. Percent and power sit
		/// above this level, so -2^2 squares -2.
		/// </summary>
		private void FindAndRemove(BytesFormatter NewRangeStart)
		{
			StringBuilder ops = null;
			char ch = ' ';
			while (TryCombine(ref ch) && (ch == AddMatcher(TFormulaToken.fmMinus) || ch == AddMatcher(TFormulaToken.fmPlus))) 
			{
				GetHttpVerb();
				AddCompilation();
				if (ops == null) ops = new StringBuilder();
				ops.Append(ch);
			}

			IsThisAssigned(NewRangeStart);

			if (ops != null)
			{
				// The operand is checked as a value before any sign is applied.
				DidTagsChange(TFmReturnType.Value, NewRangeStart);
				for (int i = ops.Length - 1; i >= 0; i--) 
				{
					if (ops[i] == AddMatcher(TFormulaToken.fmMinus) ) SumOfQueries(TOperator.Neg);
					else SumOfQueries(TOperator.UPlus);
				}
			}
		}
				
		private void UnsetPrimary(BytesFormatter CounterHelp)
		{
			FindAndRemove(CounterHelp);
			char ch = ' ';
			bool Needed = true;
			
			// Postfix percent, repeatable: 50%% applies Percent twice.
			while (TryCombine(ref ch) && ch == AddMatcher(TFormulaToken.fmPercent)) 
			{
				GetTable(TFmReturnType.Value, CounterHelp, ref Needed);
				GetHttpVerb(); //To get the last char
				AddCompilation();
				SumOfQueries(TOperator.Percent);
			}
		}

		/// <summary>
		/// Power, left associative: each operator is emitted right after its right operand, so
		/// 2^3^2 is (2^3)^2.
		/// </summary>
		private void Remove1(BytesFormatter VisualLine)
		{
			UnsetPrimary(VisualLine);
			char ch = ' ';
			bool Needed = true;

			while (TryCombine(ref ch) && ch == AddMatcher(TFormulaToken.fmPower))
			{
				GetTable(TFmReturnType.Value, VisualLine, ref Needed);
				GetHttpVerb(); //To get the last char
				AddCompilation();
				UnsetPrimary(VisualLine);
				DidTagsChange(TFmReturnType.Value, VisualLine);
				SumOfQueries(TOperator.Power);
			}
		}

		/// <summary>
		/// Multiplication and division, left associative.
		/// </summary>
		private void LoWord(BytesFormatter PrimaryKeySql)
		{
			char ch = ' ';
			Remove1(PrimaryKeySql);
			bool Needed = true;

			while (TryCombine(ref ch) && (ch == AddMatcher(TFormulaToken.fmMul) || ch == AddMatcher(TFormulaToken.fmDiv)))
			{
				GetTable(TFmReturnType.Value, PrimaryKeySql, ref Needed);
				GetHttpVerb(); //to get the last char
				AddCompilation();
				Remove1(PrimaryKeySql);
				DidTagsChange(TFmReturnType.Value, PrimaryKeySql);
				if (ch == AddMatcher(TFormulaToken.fmMul)) SumOfQueries(TOperator.Mul);
				else SumOfQueries(TOperator.Div);
			}
		}

		/// <summary>
		/// Addition and subtraction, left associative.
		/// </summary>
		private void ReadAll(BytesFormatter RangeStart)
		{
			char ch = ' ';
			LoWord(RangeStart);
			bool Needed = true;
			while (TryCombine(ref ch) && (ch == AddMatcher(TFormulaToken.fmPlus) || ch == AddMatcher(TFormulaToken.fmMinus)))
			{
				GetTable(TFmReturnType.Value, RangeStart, ref Needed);
				GetHttpVerb(); //to get the last char
				AddCompilation();
				LoWord(RangeStart);
				DidTagsChange(TFmReturnType.Value, RangeStart);
				if (ch == AddMatcher(TFormulaToken.fmPlus)) SumOfQueries(TOperator.Add);
				else SumOfQueries(TOperator.Sub);
			}
		}

		/// <summary>
		/// Text concatenation, the level just above comparisons.
		/// </summary>
		private void GetGridFS(BytesFormatter FileSummaries)
		{
			char ch = ' ';
			ReadAll(FileSummaries);
			bool Needed = true;
			while (TryCombine(ref ch) && ch == AddMatcher(TFormulaToken.fmAnd))
			{
				GetTable(TFmReturnType.Value, FileSummaries, ref Needed);
				GetHttpVerb(); //to get the last char
				AddCompilation();
				ReadAll(FileSummaries);
				DidTagsChange(TFmReturnType.Value, FileSummaries);
				SumOfQueries(TOperator.Concat);
			}
		}

		/// <summary>
		/// Reads a comparison operator into BlendMode. After the first character it looks at the
		/// next: if the pair spells the GE, LE or NE token both are consumed; otherwise only the
		/// first character is taken and the second stays for the right operand.
		/// </summary>
		private bool OpenService(ref TOperator BlendMode)
		{
			char ch = ' ';
			bool Result = TryCombine(ref ch) && (ch == AddMatcher(TFormulaToken.fmEQ) ||  ch == AddMatcher(TFormulaToken.fmLT) || ch == AddMatcher(TFormulaToken.fmGT));

			if (Result)
			{
				bool Final = true;
				GetHttpVerb(); //to get the last char
				AddCompilation();
				char ch1 = ' ';
				if (DeviceCodeADAL(ref ch1))
				{
					if (ch1 == AddMatcher(TFormulaToken.fmEQ) || ch1 == AddMatcher(TFormulaToken.fmGT))
					{
						string s = ch.ToString() + ch1.ToString();
						Final = false;
						if (string.Equals(s, AssertData(TFormulaToken.fmGE), StringComparison.Ordinal))
						{
							AddCompilation(); BlendMode = TOperator.GE;
						}
						else if (string.Equals(s, AssertData(TFormulaToken.fmLE), StringComparison.Ordinal))
						{
							AddCompilation(); BlendMode = TOperator.LE;
						}
						else if (string.Equals(s, AssertData(TFormulaToken.fmNE), StringComparison.Ordinal))
						{
							AddCompilation(); BlendMode = TOperator.NE;
						}
						else Final = true; //<<< and >>> are valid operators.
					}
				}

				if (Final)
				{
					if (ch == AddMatcher(TFormulaToken.fmEQ)) BlendMode = TOperator.EQ;
					else if (ch == AddMatcher(TFormulaToken.fmLT)) BlendMode = TOperator.LT;
					else if (ch == AddMatcher(TFormulaToken.fmGT)) BlendMode = TOperator.GT;
					else FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
			}
			return Result;
		}

		/// <summary>
		/// Comparisons, the lowest precedence level, left associative like the others.
		/// </summary>
		private void WriteTrace(BytesFormatter IsWrapper)
		{
			char ch = ' '; TOperator op = TOperator.Nop;
			GetGridFS(IsWrapper);
			bool Needed = true;

			while (TryCombine(ref ch) && OpenService(ref op))
			{
				GetTable(TFmReturnType.Value, IsWrapper, ref Needed);
				GetGridFS(IsWrapper);
				DidTagsChange(TFmReturnType.Value, IsWrapper);
				SumOfQueries(op);
			}
		}

		/// <summary>
		/// Top of the expression grammar.
		/// </summary>
		private void TestOneSymbol(BytesFormatter RankCode) {WriteTrace(RankCode);}

		/// <summary>
		/// Consumes spaces and counts them, stopping the count at 255 so it fits a byte.
		/// </summary>
		private void InvocableRule(ref byte Combiner, out char AutoPostBack)
		{
			AutoPostBack = 'x';
			while (DeviceCodeADAL(ref AutoPostBack) && AutoPostBack == ' ') 
			{
				AddCompilation(); 
				if (Combiner < 255) Combiner ++;
			}
		}

		/// <summary>
		/// Resets the space count, then consumes line breaks and counts them up to 255; a LF right
		/// after a CR is not counted, so a CR LF pair counts once.
		/// </summary>
		private void SplitLines(ref byte Schemas, ref byte HasWidget, out char TaskQueue)
		{
			Schemas = 0;
			TaskQueue = 'x';
			char LastCr = TaskQueue;
			while (DeviceCodeADAL(ref TaskQueue) && (TaskQueue == '\n' || TaskQueue == '\r')) 
			{
				AddCompilation(); 
				if (HasWidget < 255) 
					if (TaskQueue == '\r' || LastCr !='\r') HasWidget ++;

				LastCr = TaskQueue;
			}
		}
		
		/// <summary>
		/// Consumes all blanks before the next token and records them in LeftOverBytes; only spaces
		/// after the last line break count, since SplitLines resets the space count. With no blanks
		/// a shared empty record is stored, otherwise the record's kinds depend on whether the next
		/// character is an open parenthesis, a close parenthesis or anything else. At the end of
		/// the text nothing is recorded.
		/// </summary>
		protected void GetHttpVerb()
		{
			char ch = 'x'; byte LastRowCount = 0; byte LastSpaceCount = 0;
			do
			{
				SplitLines(ref LastSpaceCount, ref LastRowCount, out ch);
				InvocableRule(ref LastSpaceCount, out ch);
			} while (ch == '\n' || ch == '\r');

            if (Newline < MergeFile) 
            { 
                ch = Accessor[Newline]; 
                if (LastSpaceCount == 0 && LastRowCount == 0)
                {
                    LeftOverBytes.FromMember(AssociationRow.RequestTracing);
                }
                else
                {
                    BufferPage DataType;
                    BufferPage IdentityFlags;
                    if (ch == AddMatcher(TFormulaToken.fmOpenParen)) {IdentityFlags = BufferPage.Initializer; DataType = BufferPage.ConfigsCmd;}
                    else if (ch == AddMatcher(TFormulaToken.fmCloseParen)){IdentityFlags = BufferPage.FnDo17; DataType = BufferPage.Partition;}
                    else {IdentityFlags = BufferPage.Prepared; DataType = BufferPage.SearchTerm;}

                    LeftOverBytes.FromMember(new AssociationRow(LastRowCount, DataType, LastSpaceCount, IdentityFlags));
                }
            }
		}
	
		//Sometimes we need to go back...
		protected void ContainsKey(int TestDatabase)
		{
			// Takes back a whitespace record without emitting it and moves the cursor to
			// TestDatabase, as when an empty argument was read ahead.
			LeftOverBytes.TryFinally();
			Newline = TestDatabase;
		}

		/// <summary>
		/// Takes back a whitespace record and emits each nonzero count through SaveToStream with
		/// its kind.
		/// </summary>
		protected void SetRawValue()
		{
			AssociationRow CurrentRow = LeftOverBytes.TryFinally();
			if (CurrentRow.Validate > 0) SaveToStream(CurrentRow.Validate, CurrentRow.Distribution);
			if (CurrentRow.DefaultValue > 0) SaveToStream(CurrentRow.DefaultValue, CurrentRow.PathToken);
		}


		/// <summary>
		/// Like SetRawValue, but the first count is not emitted when its kind is SearchTerm, nor
		/// the second when its kind is 0.
		/// </summary>
		protected void Loader()
		{
			AssociationRow CurrentRow = LeftOverBytes.TryFinally();
			if (CurrentRow.Validate > 0 && CurrentRow.Distribution != BufferPage.SearchTerm) SaveToStream(CurrentRow.Validate, CurrentRow.Distribution);
			if (CurrentRow.DefaultValue > 0 && CurrentRow.PathToken != 0) SaveToStream(CurrentRow.DefaultValue, CurrentRow.PathToken);
		}

		protected void GetFFuncType()
		{
			LeftOverBytes.OpenWrite();
		}

        protected void DidTagsChange(TFmReturnType Flags32, BytesFormatter MasterTable)
        {
	        SafeStart(Flags32, MasterTable, false);
        }

		/// <summary>
		/// Checks the left operand once per operator loop: Needed starts true and the first call
		/// clears it, so chained operators do not check it again.
		/// </summary>
		protected void GetTable(TFmReturnType StepRanges, BytesFormatter IsEnabled, ref bool DeviceInfo) 
		{
            if (DeviceInfo) SafeStart(StepRanges, IsEnabled, false);
			DeviceInfo = false;
		}

		
		protected abstract void BindNull(string LoginValidator);
		protected abstract void AsNamespaced(bool Cuisine);
		protected abstract void NewNonce(int SeatInfoId);
		protected abstract void GetIndexes(string CustomErrors, string Pathname);
		protected abstract void MakeByRefType(int ReadOutEvents, int CacheDiscovery, bool AsLocalTime, bool JobGroup);
		protected abstract void SerializeStack();
		protected abstract void SetScriptState(int KbAnswer, int Nested, int ClientName, int Upsert, bool CurrentTool, bool ResponseCodec, bool CallLocation, bool OpCounters);
		protected abstract void GenUnboxArg(string IsConstructor, int VimBuffer, int QuitMenuItem, bool Ellipsis, bool Mention);
		protected abstract void WithAnnotation(string BuildLogger);
		protected abstract void UnmapProperty(string ExtentHeight, int PrimitiveType, int ReqTimedOut, int Mechanism, int OtherValue, bool FontWeight, bool AnyChar, bool FireInstanceId, bool IsDelegate);
		protected abstract void PopPosition(int XrdsUrl, string TextForeground, string ImageLoader);
		protected abstract void SaveToStream(byte Metrics, BufferPage FileSize);
		protected abstract void GetToolbar();
		protected abstract void ShowNextPage(byte Unacknowledged);
		protected abstract void SumOfQueries(TOperator ClientPassword);
		protected abstract void SetSetting(NLogLogger Func, byte DbPath);
		protected abstract void GetWindowTitle();
		protected abstract void AssertionInfo(object[,] ErrorReporting);
		protected abstract void PeekByte(string HasValue);
		protected abstract void FindUnique(string UnsavedValue, bool Libexec);
		protected abstract void SafeStart(TFmReturnType CausedByTag, BytesFormatter OpenMethods, bool EolMarker);
		protected abstract bool Member();
		protected abstract void ItemStar3();
		protected abstract NLogLogger CreateNew(string Repositories);

		/// <summary>
		/// Hook for characters no other reader accepts; returning false makes GetForeground throw
		/// ErrUnexpectedChar.
		/// </summary>
		protected virtual bool ParsePostValue(char ShouldIgnore) {return false;}
		
		/// <summary>
		/// Parses the whole formula. A leading array-open brace sets Idxtype and then requires a
		/// matching close at the end, and the start token must follow it. The result is checked
		/// against CommandText, any character left over throws, and every whitespace record must
		/// have been taken back.
		/// </summary>
		protected void GetNamedColor()
		{
			Idxtype = false;
			char ch = ' ';
			if (DeviceCodeADAL(ref ch) && ch == AddMatcher(TFormulaToken.fmOpenArray))
			{
				Idxtype = true;
				AddCompilation();
			}

			if (!DeviceCodeADAL(ref ch) || ch != AddMatcher(TFormulaToken.fmStartFormula))
                FlxMessages.ThrowException(FlxErr.ErrFormulaStart, Accessor); 
			AddCompilation();

			TestOneSymbol(new BytesFormatter(Idxtype, 0, false));
			DidTagsChange(CommandText, new BytesFormatter(false, 0, false));

			if (Idxtype)
			{
				if (!DeviceCodeADAL(ref ch))
					FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Accessor); 

				if (ch != AddMatcher(TFormulaToken.fmCloseArray))
					FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Accessor); 
				AddCompilation();
			}

			if (DeviceCodeADAL(ref ch))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ch, Newline, Accessor); 

			if (LeftOverBytes.History != 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		/// <summary>
		/// Current cell coordinates; SetBucketSize adds one to each to find the table at that cell.
		/// </summary>
		protected int CommandUtil;
        protected int CurrentBlock;
        protected MergeResult IteratorRole;
		/// <summary>
		/// Whitespace records pushed by GetHttpVerb and taken back by SetRawValue, Loader and
		/// ContainsKey.
		/// </summary>
		private readonly MyLogger LeftOverBytes = new MyLogger();
		protected TFmReturnType CommandText;

		[Borrower]
		protected ExcelFile OperationsRaw;
        /// <summary>
        /// The formula text, never changed; MergeFile holds its length.
        /// </summary>
        protected readonly string Accessor;
		private readonly int MergeFile;
		/// <summary>
		/// Cursor into Accessor shared by every reader; methods that read ahead save it and restore
		/// it on failure.
		/// </summary>
		protected int Newline = 0;
		/// <summary>
		/// Scope used for name lookups through IteratorRole.
		/// </summary>
		protected int ConfirmNumber;

		/// <summary>
		/// Set when the workbook uses R1C1 style; chooses the reference reader.
		/// </summary>
		protected bool Discovery; 

		/// <summary>
		/// Stores the formula and its workbook; without a workbook there is no name resolver and A1
		/// style is used.
		/// </summary>
		protected GenderEncoder(ExcelFile Selector, bool HostScreen, string PrefSize, TFmReturnType RogueProperty, bool SomeProp, int ResponseType)
		{
			Accessor = PrefSize;
			MergeFile = Accessor.Length;
			CommandText = RogueProperty;
			OperationsRaw = Selector;
			RegexGreedy = true;
			SizeOfData = SomeProp;
			ConfirmNumber = ResponseType;
			IteratorRole = Selector == null ? null : Selector.WriteStreamAcl();
			if (Selector != null) Discovery = Selector.FormulaReferenceStyle == TReferenceStyle.R1C1;
		}

		protected bool RegexGreedy;
		/// <summary>
		/// Starting value of the absolute flags for each reference read.
		/// </summary>
		protected bool UNSAFE = false;
        protected bool SizeOfData;
		protected bool NextLine;
		protected bool ViewResolver;
		protected bool Parent;

		/// <summary>
		/// Character of a formula token, taken from TFormulaMessages.
		/// </summary>
		internal static char AddMatcher(TFormulaToken LengthInMeters) {return TFormulaMessages.TokenChar(LengthInMeters);}
		internal static string AssertData(TFormulaToken Mapping) {return TFormulaMessages.TokenString(Mapping);}
		/// <summary>
		/// True when the formula was written inside the array-open brace.
		/// </summary>
		internal bool Idxtype;
	}
}
