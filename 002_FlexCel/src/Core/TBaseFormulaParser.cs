using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
    abstract partial class TBaseFormulaParser
    {
        /// <summary>
        /// Besides the check in Advance, TwoWay hands this bound to TCellAddress.AcceptsAny, so
        /// R1C1 reading obeys the same limit.
        /// </summary>
        protected int FMaxPosition;
        /// <summary>
        /// Index of the next unread char. Readers that try one interpretation save it and restore
        /// it on failure (UpsertMany, IsFlagsEnum, SetCallCache, ForMessage), so its value on
        /// return is part of each method's contract.
        /// </summary>
        protected int FPosition;
        protected readonly string FFormula;
        /// <summary>
        /// Cached once; every peek (IsOnSurface, GetLocalCount, CountOfOneItem) compares against
        /// it, so looking past the end yields false instead of an index error.
        /// </summary>
        private readonly int FFormulaLength;
        /// <summary>
        /// Whitespace records: ForLoop hands one to GetImageUrl whenever text remains after the
        /// skipped whitespace, and AcceptTypedRef, InsertItemAt and CreateFunction take the latest
        /// back with SkipsComments; CreateTwo throws an internal error unless IsPrimary is zero at
        /// the end.
        /// </summary>
        private readonly NodeSeq Thistype;
        /// <summary>
        /// Type CreateTwo requires of the whole formula, checked through VerifyAccess after the
        /// top-level expression.
        /// </summary>
        protected TFmReturnType FReturnType;
        /// <summary>
        /// Name resolver from the workbook's SetNavigator, or null without a workbook;
        /// RouteResolver then returns -1, so no defined name is found.
        /// </summary>
        protected NancyFxSection FooWaiter;
        /// <summary>
        /// Set by CreateTwo when the text opens with the array bracket; CreateTwo then demands the
        /// matching close bracket after the expression.
        /// </summary>
        internal bool HeaderProperty;
        [Borrower]
        protected ExcelFile FWorkbook;
        /// <summary>
        /// Set by the constructor; when true, TestLength0 registers user-defined function names in
        /// the workbook through TestMinValue or IsCharacter before emitting them.
        /// </summary>
        protected bool GeneralUpper;
        /// <summary>
        /// Starting value of both anchor flags in ThreadNameTest, before any '$' is read.
        /// </summary>
        protected bool FieldLayout;
        /// <summary>
        /// True for array formulas. It relaxes checks: unknown names and functions are accepted,
        /// local table names need not exist, the _xlfn. and _xlws. prefixes are stripped, and names
        /// with _xlpm. or _xlop. count as lambda parameters.
        /// </summary>
        protected bool AssertVar;
        /// <summary>
        /// When true, Test2x3 accepts a name it cannot resolve, as AssertVar and the workbook's
        /// AllowEnteringUnknownFunctionsAndNames also do.
        /// </summary>
        protected bool CorILFrame;
        /// <summary>
        /// Passed through to FiltersTest when the book named before a table reference is resolved.
        /// </summary>
        protected bool AsyncAwait;
        /// <summary>
        /// Together with AssertVar, lets '!' start an operand (GetCachedValue); also passed to
        /// FiltersTest.
        /// </summary>
        protected bool SecParent;
        /// <summary>
        /// Taken from the constructor's last argument and passed wherever a sheet index is
        /// expected: name lookups in OnPaste and TestMinValue, and GetTableName in UndoLast.
        /// </summary>
        protected int Regex;
        /// <summary>
        /// True when the workbook uses R1C1 style; ThreadNameTest then reads addresses through
        /// TwoWay, and an R1C1 address with only a row or only a column becomes a full range.
        /// </summary>
        protected bool CountdownEvent;
        /// <summary>
        /// Base row and column for relative R1C1 offsets; UndoLast adds one to each to name the
        /// cell whose table an unqualified bracket reference belongs to.
        /// </summary>
        protected int FBaseRow;
        protected int FBaseCol;

        /// <summary>
        /// Output sinks implemented by the subclass. Operands arrive before the operator or
        /// function that combines them, so "1+2*3" gives AddNumber(1), AddNumber(2), AddNumber(3),
        /// AddOperator(Mul), AddOperator(Add).
        /// </summary>
        protected abstract void AddInt(int value);
        protected abstract void AddNumber(double value);
        protected abstract void AddString(string value);
        protected abstract void AddBool(bool value);
        protected abstract void AddError(TFlxFormulaErrorValue value);
        protected abstract void AddName(int nameIndex);
        protected abstract void AddExternalName(int externSheet, int nameIndex);
        protected abstract void AddExternalBookName(string externBook, string name);
        /// <summary>
        /// Row and column are zero-based here; the readers subtract one from the one-based values
        /// ThreadNameTest returns.
        /// </summary>
        protected abstract void AddCellReference(int row, int col, bool anchorCol, bool anchorRow);
        protected abstract void AddInvalidCellReference();
        protected abstract void AddRangeReference(int minRow, int maxRow, int minCol, int maxCol, bool anchorCol1, bool anchorCol2, bool anchorRow1, bool anchorRow2);
        protected abstract void AddCellReference3d(string externBook, int row, int col, bool anchorCol, bool anchorRow);
        protected abstract void AddInvalidCellReference3d(string externBook);
        protected abstract void AddRangeReference3d(string externBook, int minRow, int maxRow, int minCol, int maxCol, bool anchorCol1, bool anchorCol2, bool anchorRow1, bool anchorRow2);
        protected abstract void AddTableReference(int externSheet, string tableName, string specifier);
        /// <summary>
        /// Replays a whitespace count of the given kind, taken from a Thistype record by
        /// AcceptTypedRef or InsertItemAt.
        /// </summary>
        protected abstract void SetVersionInfo(byte count, ConferenceDao kind);
        /// <summary>
        /// Called by NameEquals once a parenthesised expression and its closing parenthesis have
        /// been read.
        /// </summary>
        protected abstract void LoadBitmap();
        protected abstract void AddReferenceOperator(byte token);
        protected abstract void AddOperator(TOperator op);
        /// <summary>
        /// Closes a function call with its definition and argument count; the callers convert the
        /// count with checked byte casts, so more than 255 arguments throws.
        /// </summary>
        protected abstract void MakePlural(TBuiltInFunctionDef func, byte argCount);
        /// <summary>
        /// Emits an empty argument, as in the middle of "F(1,,2)".
        /// </summary>
        protected abstract void FormatDocument();
        /// <summary>
        /// Receives an array constant as a rows-by-columns grid filled row by row.
        /// </summary>
        protected abstract void AddArray(object[,] values);
        /// <summary>
        /// Emits a reference to a lambda parameter by name; CreateDefault decides when a name is
        /// one.
        /// </summary>
        protected abstract void WithOne(string name);
        /// <summary>
        /// Declares a lambda parameter read by SetCallCache; the flag is true for optional
        /// parameters, written in brackets or with the _xlop. prefix.
        /// </summary>
        protected abstract void StartOperation(string name, bool optional);
        /// <summary>
        /// Checks the operand just emitted against the type its consumer expects; for function
        /// arguments isOutlet carries the definition's IsOutlet flag.
        /// </summary>
        protected abstract void TestDate(TFmReturnType returnType, BindingProxy state, bool isOutlet);
        /// <summary>
        /// Asked before whitespace is taken as intersection and around each range or union operand;
        /// false makes GetPosition decline and GzipEchoValue throw.
        /// </summary>
        protected abstract bool PointIsVertex();
        protected abstract void IsStale();
        /// <summary>
        /// Looks up a built-in function by its uppercase name; null sends TestLength0 to the
        /// workbook's user-defined functions.
        /// </summary>
        protected abstract TBuiltInFunctionDef TestSatAndSun(string name);

        /// <summary>
        /// Scope of lambda parameter names: TestPrecision opens a level with DoResolve and closes
        /// it in a finally block with TryGetOneValue, EndWritePages receives each parameter name
        /// once a later argument starts, and CreateDefault asks ContainsItem to tell a parameter
        /// from a defined name.
        /// </summary>
        public InputKind TheCall = new InputKind();

        protected TBaseFormulaParser(ExcelFile aWorkbook, bool namesAreR1C1, string aFormula, TFmReturnType aMultiFactor, bool aIsArrayFormula, int aMethodReference)
        {
            // FMaxPosition caps how far the cursor may advance, and Advance throws when it
            // reaches the cap.
            FMaxPosition = FlxConsts.Max_FormulaLen;
            // Array formulas get the start token prepended when it is missing.
            FFormula = WithStartToken(aFormula, aIsArrayFormula);
            FFormulaLength = FFormula.Length;
            FPosition = 0;
            Thistype = new NodeSeq();
            FReturnType = aMultiFactor;

            FWorkbook = aWorkbook;
            GeneralUpper = true;
            AssertVar = aIsArrayFormula;

            Regex = aMethodReference;

            // Without a workbook there is no name resolver, and RouteResolver reports every name
            // as missing.
            FooWaiter = (aWorkbook == null)? null: aWorkbook.SetNavigator();

            // Left false without a workbook, so the A1 reader is used.
            if (aWorkbook != null) CountdownEvent = aWorkbook.FormulaReferenceStyle == TReferenceStyle.R1C1;
        }

        /// <summary>
        /// For an array formula, returns the text with the start token in front unless it already
        /// begins with it; a null array formula yields just the token. Other formulas pass through
        /// unchanged.
        /// </summary>
        private static string WithStartToken(string aFormula, bool aIsArrayFormula)
        {
            if (!aIsArrayFormula)
                return aFormula;

            string leftSymbol = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula);

            if (aFormula != null && aFormula.StartsWith(leftSymbol))
                return aFormula;

             return leftSymbol + aFormula;
        }

        internal static char TokenChar(TFormulaToken aToken)
        {
            return TFormulaMessages.TokenChar(aToken);
        }
        private static bool IsDigitChar(char c)
        {
            return Char.IsDigit(c);
        }

        /// <summary>
        /// Number recogniser fed one char at a time through LoadResources. The first char must be a
        /// digit or '.'; after that digits are free, one 'e' or 'E' is allowed, a sign only right
        /// after it, and a '.' only while fewer than two have been seen. Once a char breaks the
        /// pattern, OverheadValid stays false and only the digit test remains. "1.5e-3" is accepted
        /// throughout; "1.2.3" breaks at the second '.'.
        /// </summary>
        private static bool IsNumberChar(char c, ref TypeClass state)
        {
            // HasSecurity keeps the validity from before this char, so when a scan stops on a char
            // that ends the token it tells whether everything consumed was a number: after "12)"
            // it is true, after "A1" false.
            state.HasSecurity = state.OverheadValid;

            // With the pattern broken, digits are still accepted, so names such as "A1" keep
            // scanning.
            if (!state.OverheadValid) return IsDigitChar(c);

            // TextViewList marks the first char; only a digit or '.' may start a number.
            if (state.TextViewList && c == '.')
            {
                state.TextViewList = false;
                checked {state.Specials++;}
                state.SkipCheck = false;
                return true;
            }

            if (IsDigitChar(c))
            {
                state.TextViewList = false;
                state.SkipCheck = false;
                return true;
            }

            // A first char that is neither digit nor '.' ends number recognition for the rest of
            // the token.
            if (state.TextViewList)
            {
                state.OverheadValid = false;
                return false;
            }

            state.TextViewList = false;
            // The exponent count allows a single 'e'; a second one breaks the pattern. SkipCheck
            // then lets one sign follow.
            if (c == 'e' || c == 'E')
            {
                checked { state.ArgType++; }
                state.SkipCheck = true;

                if (state.ArgType > 1)
                {
                    state.OverheadValid = false;
                    return false;
                }
                else
                    return true;
            }

            // A sign belongs to the number only directly after the exponent mark, as in "1e+5";
            // elsewhere it falls through and breaks the pattern.
            if (c == '+' || c == '-')
            {
                if (state.SkipCheck)
                {
                    state.SkipCheck = false;
				    return true;
                }
            }

            // Specials also counts a leading dot, so a second dot anywhere breaks the pattern.
            if (c == '.')
            {
                checked {state.Specials++;}
                if (state.Specials < 2)
                {
                    state.SkipCheck = false;
                    return true;
                }
            }

            state.OverheadValid = false;
            return false;

        }

        /// <summary>
        /// Chars that may begin a defined name; digits are not among them, and IsNameChar adds
        /// every char above 0x7F.
        /// </summary>
        private static bool IsNameStartChar(char c)
        {
            return Char.IsLetter(c) || c == '_' || c == '\\';
        }

        private static bool IsNameChar(char c)
        {
            return Char.IsLetter(c) || c == '_' || c == '\\' || c > '\x7f';
        }

        private static bool IsAsciiLetter(char c)
        {
            return c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z';
        }

        /// <summary>
        /// Maps 'A'..'Z' in either case to 1..26 for base-26 column letters; MakeService tests
        /// IsAsciiLetter first.
        /// </summary>
        private static int LetterValue(char c)
        {
            return checked(Char.ToUpperInvariant(c) - 'A' + 1);
        }

        /// <summary>
        /// Every consuming step goes through this method or AdvanceInText, so the length cap covers
        /// the whole parse.
        /// </summary>
        protected void Advance()
        {
            FPosition = checked(FPosition + 1);
            if (FPosition >= FMaxPosition) FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, FFormula);
        }

        /// <summary>
        /// Like Advance, but does nothing at the end of the text. It is used where an optional char
        /// may already have been consumed.
        /// </summary>
        protected void AdvanceInText()
        {
            if (FPosition >= FFormulaLength) return;
            FPosition = checked(FPosition + 1);
            if (FPosition >= FMaxPosition) FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, FFormula);
        }

        /// <summary>
        /// Text not yet consumed, or an empty string once the cursor is at or past the end.
        /// </summary>
        public string ParseCode
        {
            get 
            { 
                if (FPosition < FFormulaLength) return FFormula.Substring(FPosition);
                return String.Empty;
            }
        }
     
        /// <summary>
        /// Peeks the char under the cursor without consuming it. At the end it returns false and
        /// leaves c untouched, which is why callers preset c: the preset value is what error
        /// messages then receive.
        /// </summary>
        private bool IsOnSurface(ref char c)
        {
            if (FPosition >= FFormulaLength) return false;
            c = FFormula[FPosition];
            return true;
        }
        
        /// <summary>
        /// Peeks the char after the cursor; used to recognise a doubled quote as one escaped quote.
        /// </summary>
        private bool GetLocalCount(ref char v)
        {
            bool ret = checked(FPosition + 1 < FFormulaLength);
            if (ret) v = FFormula[checked(FPosition + 1)];
            return ret;
        }

        /// <summary>
        /// Finds the next char that is not a space, CR or LF without moving the cursor. Operator
        /// loops peek with it, then call ForLoop to consume and record the skipped whitespace.
        /// </summary>
        private bool CountOfOneItem(ref char c)
        {
            int i = FPosition;
            for (; i < FFormulaLength && (FFormula[i] == ' ' || (FFormula[i] == '\n' || FFormula[i] == '\r')); i = checked(i + 1));
            bool ret = i < FFormulaLength;
            if (ret) c = FFormula[i];
            return ret;
        }

        /// <summary>
        /// Reads a double-quoted string literal at the cursor and emits it with AddString. A
        /// doubled quote inside stands for one, so "a""b" yields a"b. The loop runs while it sees
        /// an ordinary char or a doubled quote, and stops on a lone quote or at the end.
        /// </summary>
        private void GetExtent1()
        {
            StringBuilder sb = new StringBuilder();

            char c = ' ';
            
            if (!IsOnSurface(ref c) || c != TokenChar(TFormulaToken.fmStr))
                FlxMessages.ThrowException(FlxErr.ErrNotAString, FFormula);

            Advance();

            bool repeat = false;
            do
            {
                repeat = false;
                if (IsOnSurface(ref c) && c != TokenChar(TFormulaToken.fmStr))
                {
                    sb.Append(c); 
                    Advance(); 
                    repeat = true;
                }
                else 
                {
                    char c1 = ' ';
                    char c2 = ' ';
                    if (IsOnSurface(ref c1) && c1 == TokenChar(TFormulaToken.fmStr) && GetLocalCount(ref c2) && c2 == TokenChar(TFormulaToken.fmStr))
                    {
                        sb.Append(TokenChar(TFormulaToken.fmStr));  
                        Advance(); 
                        Advance(); 
                        repeat = true;
                    }
                }
            } 
            while (repeat);

            // The loop stops either on a single quote or at the end of text; only the first closes
            // the string.
            if (!IsOnSurface(ref c))
                FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, FFormula);

            Advance();
            
            AddString(sb.ToString());
        }

        /// <summary>
        /// Reads an operand that starts with a name char, digit, '.' or an allowed '!', then
        /// decides what it is, in this order: function call, prefix before an external-reference
        /// separator, cell or range reference, structured table reference, number, TRUE or FALSE,
        /// lambda parameter, defined name, and finally an unknown name created in the workbook.
        /// Earlier tests win, so "A1" becomes a reference before it could be a name.
        /// </summary>
        private void Test2x3(BindingProxy state)
        {
		    int name = FPosition;

            char c = ' ';
            int qualifiedNamePosition = -1;

            // LoadResources updates this state with each char, so aState.HasSecurity later tells
            // whether the whole token was numeric.
            TypeClass aState = TypeClass.IsHexDigit();

            while (IsOnSurface(ref c) && LoadResources(c, qualifiedNamePosition, ref aState))
            {
                Advance();
                // LoadResources accepts ':' only while none has been seen, so this records the
                // position just past the first colon.
                if (c == ':') qualifiedNamePosition = FPosition;
            }

            string origName = FFormula.Substring(name, checked(FPosition - name));
            string tName = origName.ToUpperInvariant();

			// Text before the colon: in "Data:B5" the colon is at index 4, qualifiedNamePosition
			// is 5, and this takes the 4 chars "Data".
			string qualifiedName = (qualifiedNamePosition < 0)? origName: FFormula.Substring(name, checked(qualifiedNamePosition - name - 1));

            bool lastCCompleted = IsOnSurface(ref c);
            if (lastCCompleted)
            {
                // A '(' starts a call only when no colon was read.
                if (qualifiedNamePosition < 0 && c == TokenChar(TFormulaToken.fmOpenParen))
                {
                    FindForwarder(state, origName, tName);
                    return;
                }
                else if (c == TokenChar(TFormulaToken.fmExternalRef))
                {
                    TrySubscribe(tName, state);
                    return;
                }
            }

            // The token is re-read from its start as a reference; on failure UpsertMany puts the
            // cursor back at the token's end.
            if (UpsertMany(name)) return;

            // A bracket after a name that TCellAddress does not reserve starts a table reference
            // in the local workbook.
            if (lastCCompleted && c == TokenChar(TFormulaToken.fmWorkbookOpen) && FindBaseEvents(origName))
            {
                TryGetMethod(null, origName, state);
                return;
            }

			// Only a token the recogniser accepted entirely is tried as a number; Delete6 can
			// still refuse it when parsing fails, as for "1E".
			if (aState.HasSecurity && Delete6(tName))
				return;

            if (EmitToVariable(tName))
                return;
            
            string inflatedName = origName;
            // CreateDefault may rewrite the name, for example stripping _xlpm. in array formulas.
            if (CreateDefault(ref inflatedName))
            {
                WithOne(inflatedName);
                return;
            }
            
            // The name ends at the colon: the cursor goes back to the colon so the caller parses
            // it as a range operator, and lookup uses the text before it.
            if (qualifiedNamePosition >= 0)
            {
                FPosition = checked(qualifiedNamePosition - 1);
                tName = qualifiedName.ToUpperInvariant();
            }

            bool isBuiltIn;
            // Known defined names are emitted at once; Regex gives the sheet for local names.
            if (OnPaste(TXlsNamedRange.GetReplies(qualifiedName, out isBuiltIn), Regex, true))
                return;
            
            bool isValidXlsName = TXlsNamedRange.IsValidRangeName(tName, out isBuiltIn);
            // An unknown name is accepted only when unknown names are allowed (array formula, the
            // workbook option, or CorILFrame) and it is a valid range name that is not built in;
            // otherwise ErrUnexpectedId is thrown.
            if (!(AssertVar || (FWorkbook != null && FWorkbook.AllowEnteringUnknownFunctionsAndNames) || CorILFrame) || !isValidXlsName || isBuiltIn)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, tName, FFormula);
            ExactInference(TXlsNamedRange.GetReplies(qualifiedName, out isBuiltIn));
        }

        /// <summary>
        /// Handles a name followed by '(' as a call: a lambda parameter becomes a WithOne
        /// reference, anything else goes to TestLength0. Each "(...)" directly after calls the
        /// previous result, so "f(1)(2)" parses the second list and emits the Value function with
        /// one extra argument for the callee.
        /// </summary>
        private void FindForwarder(BindingProxy state, string origName, string tName)
        {
            if (CreateDefault(ref origName))
                WithOne(origName);
            else
                TestLength0(null, tName, origName, state);

            char c = ' ';
            while (IsOnSurface(ref c) && c == TokenChar(TFormulaToken.fmOpenParen))
            {
                int numArgs = 0;
                ForLoop();
                TestPrecision(null, ref numArgs, state.RotateImage(true));
                MakePlural(BuiltInFunctionTable.GetById(TFunctionParamTypes.Value), checked((byte)(numArgs + 1)));
            }
        }

        /// <summary>
        /// Decides whether a name refers to a lambda parameter. In array formulas only the prefixes
        /// count: "_xlpm.x" becomes "x" and "_xlop.y" becomes "[y]", and TheCall is not consulted.
        /// Otherwise the name must be in TheCall's current scope.
        /// </summary>
        private bool CreateDefault(ref string aFname)
        {
            if (AssertVar)
            {
                if (aFname.StartsWith("_xlpm.", StringComparison.OrdinalIgnoreCase))
                {
                    aFname = aFname.Substring(6);
                    return true;
                }
                if (aFname.StartsWith("_xlop.", StringComparison.OrdinalIgnoreCase))
                {
                    aFname = "[" + aFname.Substring(6) + "]";
                    return true;
                }
                return false;
            }

            return TheCall.ContainsItem(aFname);
        }

        /// <summary>
        /// A name may prefix a table reference only when TCellAddress.NameIsReserved does not
        /// reserve it.
        /// </summary>
        private static bool FindBaseEvents(string origName)
        {
            return !TCellAddress.NameIsReserved(origName);
        }

        /// <summary>
        /// Reads the bracket part of a structured reference after its table name and emits
        /// AddTableReference. The specifier keeps its inner text without the outer brackets:
        /// "T[[#Data],[Col]]" gives "[#Data],[Col]". An apostrophe escapes the next char, so "'["
        /// or "']" does not change the depth; both chars stay in the text.
        /// </summary>
        private void TryGetMethod(string wb, string sheet, BindingProxy state)
        {
            // Local tables must exist unless this is an array formula; tables in another book (wb
            // set) are not checked here.
            if (!AssertVar && String.IsNullOrEmpty(wb) && !FWorkbook.HasTable(sheet))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidTable, sheet, FPosition, FFormula);
            }

            StringBuilder sb = new StringBuilder();

			char c = ' ';

            if (!IsOnSurface(ref c) || c != TokenChar(TFormulaToken.fmWorkbookOpen))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, FPosition, FFormula);

            // Depth starts at one for the opening bracket; the loop ends once the matching close
            // bracket has been appended.
            int stBraks = 1;
            Advance();

            while (IsOnSurface(ref c) && stBraks > 0)
            {
                sb.Append(c);
                if (c == '\'')
                {
                    Advance();
                    if (IsOnSurface(ref c))
                        sb.Append(c);
                    else
                        FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FFormula);

                    Advance();
                }
                else
                {
                    if (c == TokenChar(TFormulaToken.fmWorkbookOpen)) 
                        stBraks = checked(stBraks + 1);
                    else if (c == TokenChar(TFormulaToken.fmWorkbookClose))
                        stBraks = checked(stBraks - 1);

                    Advance();
                }
            }

            // The text ended before the brackets balanced.
            if (stBraks > 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, FPosition, FFormula);
            if (sb.Length < 1 || sb[checked(sb.Length - 1)] != TokenChar(TFormulaToken.fmWorkbookClose))
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, FPosition, FFormula);

            // -1 stands for the current workbook; a named book is resolved to an index through
            // FiltersTest.
            int activeSheet = -1;
            if (wb != null)
            {
                bool builtIn;
                int counter;
                activeSheet = FWorkbook.FiltersTest(wb, false, AssertVar, AsyncAwait, SecParent, false, out builtIn, out counter);
            }
            // Drops the final close bracket, which the loop appended.
            AddTableReference(activeSheet, sheet, sb.ToString(0, checked(sb.Length - 1)));
        }

        /// <summary>
        /// Creates or finds the name through CreateSalt and emits its index; used for names
        /// accepted without being defined.
        /// </summary>
        private void ExactInference(string aName)
        {
            int nameIndex = FWorkbook.CreateSalt(aName, 0, 0);
            AddName(nameIndex);
        }

        /// <summary>
        /// Decides whether a char continues the token scanned by Test2x3 or ShowUsage. IsNumberChar
        /// runs first for every char so the number state stays current. Accepted are digits and
        /// number chars, any char above 127, name-start chars, '$', '.', '?', the
        /// XlfException.Definitions char, and ':' only while qualifiedNamePosition is negative.
        /// </summary>
        private static bool LoadResources(char code, int qualifiedNamePosition, ref TypeClass state)
        {
            bool ret = IsNumberChar(code, ref state);
            if (code > 127) return true;

            if (!ret && !IsNameStartChar(code) && code != '$' && code != '.')
                if (code != ':' || qualifiedNamePosition >= 0)
                    if (code != '?')
                        if (code != (char)XlfException.Definitions)
                            return false;

            return true;
        }

        /// <summary>
        /// Lambda parameter names use one char test for the first char and another for the rest,
        /// both from InputKind.
        /// </summary>
        private static bool GetGacPath(char c, bool firstTime)
        {
            if  (firstTime) return InputKind.BindModelsWith(c);
			return InputKind.CheckCondition(c);
        }

        /// <summary>
        /// Collapses doubled quotes inside an array-constant string: a""b becomes a"b. The loop
        /// checks that every quote has a partner, so a lone one, as in a"b, throws
        /// ErrUnterminatedString; after each pair it resumes two chars later.
        /// </summary>
        private static string GetViewEngines(string val)
        {
            for (int i = val.IndexOf(TokenChar(TFormulaToken.fmStr), 0); i >= 0; i = val.IndexOf(TokenChar(TFormulaToken.fmStr), checked(i + 2)))
            {
                if (checked(i + 1 >= val.Length || val[i + 1] != TokenChar(TFormulaToken.fmStr))) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, val);
                if (checked(i + 2 >= val.Length)) break; 
            }

            return val.Replace(TokenString(TFormulaToken.fmStr) + TokenString(TFormulaToken.fmStr), TokenString(TFormulaToken.fmStr));
        }

        /// <summary>
        /// Converts one array-constant member, trying in order: quoted string (outer quotes
        /// removed, inner pairs collapsed), TRUE or FALSE in any case, an error value when the text
        /// starts with the error token, and a number in the invariant culture. Empty members and
        /// text matching none of these throw.
        /// </summary>
        private static object PathFor(string val, string formula)
        {
            string sVal = val.Trim();
            
            if (sVal.Length <= 0) FlxMessages.ThrowException(FlxErr.ErrEmptyArrayMember, formula);

            if (sVal[0] == TokenChar(TFormulaToken.fmStr))
            {
                if (sVal.Length <= 1 || sVal[checked (sVal.Length - 1)] != TokenChar(TFormulaToken.fmStr))
                    FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, sVal);
                return GetViewEngines(sVal.Substring(1, checked (sVal.Length - 2)));
            }

            if (string.Equals(sVal, TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(sVal, TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) return false;
            
            if (sVal[0] == TokenChar(TFormulaToken.fmErrStart)) return (TFlxFormulaErrorValue)TFormulaMessages.LookupPrefix(sVal, true);

            double d;
            if (!BaseType.TryParseNumber(sVal, System.Globalization.CultureInfo.InvariantCulture, out d)) FlxMessages.ThrowException(FlxErr.ErrInvalidArrayMember, val, formula);

            return d;
        }

        /// <summary>
        /// Emits a numeric literal when the text parses in the invariant culture, and returns false
        /// otherwise so Test2x3 can try other readings. The text must start with a digit or '.';
        /// NumberStyles.Any also allows exponents.
        /// </summary>
        private bool Delete6(string value)
        {
            if (value == null || value.Length < 1 ||
                !IsDigitChar(value[0]) && value[0] != '.') return false;
    
            double d = 0;

            if (!Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d))
                return false;

            if (Math.Floor(d) == d && d <= 65535 && d >= 0)
            {
                UInt16 value2 = (UInt16)d;
                AddNumber(value2);
            }
            else
            {
                AddNumber(d);
            }

			return true;
        }

        #region Array
        /// <summary>
        /// Reads an array constant such as {1,2;3,4}, checks that it is rectangular and emits it
        /// with AddArray. For that example the column separator raises cols to 2, the row separator
        /// stores prevCols = 2 and starts row 2, and at the close bracket rows = 2, cols = 2 and
        /// four members are held, so a 2 by 2 grid is filled row by row.
        /// </summary>
        private void HasAlias()
        {
            List<object> tempArray = new List<object>();

            int rows = 1;
            int cols = 1;
            int prevCols = 0;

            char c = ' ';
            if (!IsOnSurface(ref c) || c != TokenChar(TFormulaToken.fmOpenArray)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, FPosition, FFormula);
            
            StringBuilder sb = new StringBuilder();
            Advance(); 

            while (IsOnSurface(ref c) && c != TokenChar(TFormulaToken.fmCloseArray))
            {
                // The char is consumed before it is classified, so a string member enters
                // GetFakeUser just past its opening quote.
                Advance();
                if (c == TokenChar(TFormulaToken.fmArrayRowSep))
                {
                    // The first row fixes the expected width; each later row is compared when its
                    // separator is reached.
                    if (rows == 1) prevCols = cols;
                    else if (cols != prevCols) FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, FFormula);

                    rows = checked(rows + 1);
                    cols = 1;
                    tempArray.Add(PathFor(sb.ToString(), FFormula));
                    sb.Length = 0;
                }
                else if (c == TokenChar(TFormulaToken.fmArrayColSep)) 
                {
                    cols = checked (cols + 1);
                    tempArray.Add(PathFor(sb.ToString(), FFormula));
                    sb.Length = 0;
                }
                else if (c == TokenChar(TFormulaToken.fmStr))
                {
                    GetFakeUser(sb);
                }
                else
                {
                    sb.Append(c); 
                }
            }

            // The member before the close bracket has no separator after it, so it is added here;
            // the last row's width is checked next.
            tempArray.Add(PathFor(sb.ToString(), FFormula));
        
            if (rows > 1 && prevCols != cols) FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, FFormula);
            if (tempArray.Count != checked(rows * cols)) FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, FFormula);
            // The loop also stops at the end of text, where there is no close bracket to consume.
            if (!IsOnSurface(ref c)) FlxMessages.ThrowException(FlxErr.ErrMissingParen, FFormula);

            Advance();

            var internalArray = new object[rows, cols];

            int counter = 0;
            for (var i = 0; i < rows; i = checked(i + 1))
            {
                for (var k = 0; k < cols; k = checked(k + 1))
                {
                    internalArray[i, k] = tempArray[counter++];
                }
            }
            AddArray(internalArray);
        }
        
        /// <summary>
        /// Reads a quoted array member into the builder, which must hold only whitespace so far. It
        /// writes the opening quote and every char up to and including the closing quote, keeping
        /// doubled quotes as two chars for PathFor and GetViewEngines to collapse: "a""b" is stored
        /// with its quotes as "a""b". The cursor ends just past the closing quote.
        /// </summary>
        private void GetFakeUser(StringBuilder paletteCount)
        {
            char c;
            for(int i = 0; i < paletteCount.Length; i = checked(i + 1))
                if (!Char.IsWhiteSpace(paletteCount[i]))
                    FlxMessages.ThrowException(FlxErr.ErrInvalidArrayMember, paletteCount + "\" ", FFormula);

            paletteCount.Length = 0;
            paletteCount.Append('"');
            c = '\0';

            while (IsOnSurface(ref c))
            {
                paletteCount.Append(c);
                Advance();

                if (c == TokenChar(TFormulaToken.fmStr))
				{
					char c2 = ' ';
					// If the text ends right after a quote, the loop ends as well and the string
					// is reported unterminated; an array would still need its close bracket there.
					if (IsOnSurface(ref c2))
						if (c2 == TokenChar(TFormulaToken.fmStr))
						{
							paletteCount.Append(c2);
							Advance();
						}
						else
							return;
				}
            }

            // Reached only when the text runs out inside the string.
            FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, FFormula);
        }
        #endregion

        /// <summary>
        /// Parses an argument list with the cursor on '(' and leaves the cursor past ')'. The ref
        /// count is the argument index while parsing and the number of arguments at the end. For
        /// definitions whose last tag is lambda or params_lambda, arguments may be parameter names;
        /// the rest are expressions. Empty arguments become FormatDocument tokens, "F()" counts
        /// zero, and the count is checked against the definition's SiteUrl and NewReference bounds.
        /// </summary>
        private void TestPrecision(TBuiltInFunctionDef f, ref int adaptiveStrategyAlert, BindingProxy state)
        {
            AdvanceInText();
            char c = ' ';

            bool continueLoop = true;
            // Opens a level of lambda parameter names; the finally block closes it even when
            // parsing throws.
            TheCall.DoResolve();
            string listsEntityTable = "";
            bool requiredSeen = false;
            string prevParam = "";
            try
            {
                while (continueLoop)
                {
                    bool nameFrozen = false;
                    int paramBegin = FPosition;
                    // Once the definition reports an Array-typed argument, TargetAlias stays set
                    // for the rest of the list.
                    if (!state.TargetAlias && f != null)
                    state.TargetAlias = f.FindCycles(adaptiveStrategyAlert) == TFmReturnType.Array;

                    if (f != null && (f.LastTag == TFunctionParamTypes.lambda || f.LastTag == TFunctionParamTypes.params_lambda))
                    {
                        // A new argument after an expression has been taken where only the last
                        // argument may be one is an error naming that expression; this rejects
                        // anything after the body.
                        if (prevParam != "")
                            FlxMessages.ThrowException(FlxErr.ErrInvalidLambdaParameterName, prevParam, FFormula);

                        string lambdaParamName;
                    	bool lastParams = f.LastTag == TFunctionParamTypes.params_lambda;
                        // In name/value lists (params_lambda) SetCallCache refuses odd positions,
                        // which hold values, so only even positions can be names.
                        if (SetCallCache(adaptiveStrategyAlert, lastParams, out lambdaParamName, ref requiredSeen))
                        {
                            nameFrozen = true;
                            // A new name makes the previous one visible: it reaches EndWritePages
                            // only now, so in a name/value list a value never sees the name it is
                            // assigned to.
                            if (listsEntityTable != "")
                                TheCall.EndWritePages(listsEntityTable, FFormula, AssertVar, CountdownEvent);

                            listsEntityTable = lambdaParamName;
                        }
                        else
                        {
                            // Before an expression that may be the body (any position in a lambda
                            // list, even positions in a name/value list), the pending name is
                            // handed over so the body can use it.
                            if (!lastParams || adaptiveStrategyAlert % 2 == 0)
                            {
                                if (listsEntityTable != "")
                                {
                                    TheCall.EndWritePages(listsEntityTable, FFormula, AssertVar, CountdownEvent);
                                    listsEntityTable = "";
                                }
                            }

                            StateFormatter(state.AcceptSession());
                            if (!lastParams || adaptiveStrategyAlert % 2 == 0)
                                prevParam = FFormula.Substring(paramBegin, checked(FPosition - paramBegin));
                        }
                    }
                    else
                    {
                        StateFormatter(state.AcceptSession());
                    }

                    // The cursor did not move, so the argument was empty: NameEquals rewound
                    // through CreateFunction.
                    if (FPosition == paramBegin)
                    {
                        ForLoop();
                        // A later position, or a separator right after, means a missing argument
                        // as in "F(1,)" or "F(,1)". Otherwise it is "F()": the whitespace record
                        // is taken back and the count lowered so the increment below leaves it at
                        // zero.
                        if (adaptiveStrategyAlert > 0 || (IsOnSurface(ref c) && c == TokenChar(TFormulaToken.fmFunctionSep)))
                        {
                            GetParameters();
                            FormatDocument();
                        }
                        else
                        {
                            AcceptTypedRef();
                            adaptiveStrategyAlert = checked(adaptiveStrategyAlert - 1);
                        }                        
                    }
                    else
                    {
                        // Parameter names are not type-checked; other arguments are checked
                        // against the type the definition gives for this position.
                        if (f != null && !nameFrozen) TestDate(f.FindCycles(adaptiveStrategyAlert), state, f.IsOutlet);
                        ForLoop();
                        InsertItemAt();
                    }

                    // After each argument only a separator or ')' may follow, and a separator must
                    // be followed by more text.
                    if (IsOnSurface(ref c))
                    {
                        if (c == TokenChar(TFormulaToken.fmFunctionSep))
                        {
                            Advance();
                            if (!IsOnSurface(ref c)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FFormula);
                        }
                        else if (c == TokenChar(TFormulaToken.fmCloseParen))
                        {
                            continueLoop = false;
                        }
                        else
                        {
                            FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, FPosition, FFormula);
                        }
                    }
                    else
                    {
                        FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FFormula);
                    }

                    adaptiveStrategyAlert = checked(adaptiveStrategyAlert + 1);
                }
            }
            finally 
            {
                TheCall.TryGetOneValue();
            }

            if (!IsOnSurface(ref c)) FlxMessages.ThrowException(FlxErr.ErrMissingParen, FFormula);
            Advance();

            // Too few or too many arguments throws ErrInvalidNumberOfParams; f is null for calls
            // on a result, which are not counted against a definition.
            if (f != null && (adaptiveStrategyAlert < f.SiteUrl || adaptiveStrategyAlert > f.NewReference)) 
                FlxMessages.ThrowException(FlxErr.ErrInvalidNumberOfParams, f.RegexType, f.SiteUrl, f.NewReference, adaptiveStrategyAlert);

        }

        /// <summary>
        /// Tries to read a lambda parameter name at the cursor: "name", "[name]" for optional (not
        /// in name/value lists), or "_xlpm.name" and "_xlop.name". It succeeds only when the name
        /// is directly followed by the argument separator (for bracketed names, after the ']' and
        /// any spaces), which stays unconsumed; otherwise the cursor is restored and false
        /// returned. On success it declares the parameter with StartOperation and rejects a
        /// required parameter after an optional one.
        /// </summary>
        private bool SetCallCache(int iParam, bool lastParams, out string nameParam, ref bool lambdaParamDesired)
        {
            nameParam = "";
            if (lastParams && iParam % 2 != 0) return false;

            int printBegin = FPosition;
            char c = ' ';
            
            while (IsOnSurface(ref c) && Char.IsWhiteSpace(c))
                Advance();
            
            bool optional = false;
            int nameBegin = FPosition;

            if (!lastParams && IsOnSurface(ref c) && c == '[')
            {
                optional = true;
                Advance(); 
                nameBegin = checked(nameBegin + 1);
            }

            while (IsOnSurface(ref c) && GetGacPath(c, FPosition == nameBegin)) Advance();
            
            string name = FFormula.Substring(nameBegin, checked(FPosition - nameBegin));
            bool valuesFirst = name == "_xlop";

            if (valuesFirst && optional) FlxMessages.ThrowException(FlxErr.ErrInvalidLambdaParameterName, "[" + name, this.FFormula);

            // The prefix is only the first part; the char after it is skipped and the real name
            // read from there.
            if (name == "_xlpm" || valuesFirst)
            {
                Advance();
                nameBegin = FPosition;
                while (IsOnSurface(ref c) && GetGacPath(c, FPosition == nameBegin)) Advance();
                name = FFormula.Substring(nameBegin, checked(FPosition - nameBegin));

            }
            
            // An optional name must close with ']'; without it the text is not a parameter and the
            // cursor is restored.
            if (optional)
            {
                if (IsOnSurface(ref c) && c == ']') Advance();
                else
                {
                    FPosition = printBegin;
                    return false;
                }

                while (IsOnSurface(ref c) && Char.IsWhiteSpace(c)) Advance();
            }

            if (!IsOnSurface(ref c) || c != TokenChar(TFormulaToken.fmFunctionSep))
            {
                FPosition = printBegin;
                return false;
            }

            // _xlop. names count as optional just like bracketed ones. In "[a],b," the name b
            // throws ErrRequiredLambdaParameterAfterOptional.
            bool lambdaParam = valuesFirst || optional;
            StartOperation(name, lambdaParam);
            nameParam = name;
            if (lambdaParamDesired && !lambdaParam)
            {
                FlxMessages.ThrowException(FlxErr.ErrRequiredLambdaParameterAfterOptional, name, FFormula);
            }
            lambdaParamDesired = lambdaParam;
            return true;
        }

        /// <summary>
        /// Parses a call of the function whose uppercase name is sheet and whose written name is
        /// origname, with the cursor on '('; awb names the external book when the call came after a
        /// book prefix. Built-in functions are looked up first. Otherwise a user-defined function
        /// found in the workbook, or any name when unknowns are allowed, is called through the
        /// Value function with the name emitted as an extra first operand, and MakePlural closes
        /// the call.
        /// </summary>
        private void TestLength0(string awb, string sheet, string origname, BindingProxy state)
        {
            int iParam = 0;
            int lambdaCondition = 0;

            // Unknown functions are allowed in array formulas, when the workbook allows them, or
            // when a defined name of that spelling exists on the active sheet or at workbook
            // level.
            bool activeUserParted = AssertVar || (FWorkbook != null && FWorkbook.AllowEnteringUnknownFunctionsAndNames) || GetColumn(sheet);

            // In array formulas the _xlfn. prefix, and after it _xlws., are stripped before
            // lookup: "_xlfn._xlws.ABC" is looked up as "ABC".
            if (AssertVar && sheet.StartsWith("_xlfn.", StringComparison.OrdinalIgnoreCase))
            {
                sheet = sheet.Substring("_xlfn.".Length);            
                if (sheet.StartsWith("_xlws.", StringComparison.OrdinalIgnoreCase))
                {
                    sheet = sheet.Substring("_xlws.".Length);            
                }
            }

            TBuiltInFunctionDef thread = TestSatAndSun(sheet);

            if (FWorkbook != null && thread == null && !String.IsNullOrEmpty(sheet))
            {
                LazySeq au = FWorkbook.InflateMember(sheet);
                
                if (au != null || activeUserParted)
                {
                    // A name allowed as unknown but not defined is Internal unless it came after
                    // an external book in an array formula, where it stays External.
                    TUserDefinedFunctionLocation af = TUserDefinedFunctionLocation.External;
                    string ns = origname; 

                    if (au != null)
                    {
                        ns = au.Enabled.InternalName;
                        af = au.Prepared;
                    }

                    if (activeUserParted && au == null)
                    {
                        if (awb == null || !AssertVar) 
                            af = TUserDefinedFunctionLocation.Internal;
                    }

                    // The call is the Value function with the name operand emitted below as its
                    // first argument, hence iParam = 1: a user function given two arguments is
                    // closed with a count of 3.
                    thread = BuiltInFunctionTable.GetById(TFunctionParamTypes.Value);
                    int nameBlockRepaired = 0;
                    int nameAlloc = 0;

                    if (af == TUserDefinedFunctionLocation.Internal)
                    {
                        if (GeneralUpper) 
                            FWorkbook.TestMinValue(ns, Regex, false, out nameAlloc);

                        AddName(nameAlloc);
                    }
                    else
                    {                    
                        if (GeneralUpper)
                        {
                            if (awb != null) AddExternalBookName(awb, ns);
                            else
                            {
                                FWorkbook.IsCharacter(ns, out nameBlockRepaired, out nameAlloc);
                                AddExternalName(nameBlockRepaired, nameAlloc);
                            }
                        }                        
                    }
                }
            
                // Reached even when no definition was found and unknowns are not allowed; thread
                // then stays null and the check below throws.
                iParam = 1;
                ForLoop();
            }
            
            if (thread == null) FlxMessages.ThrowException(FlxErr.ErrFunctionNotFound, sheet, FFormula);

            // Built-in definitions with the Height flag also register their IsEventBus name in the
            // workbook when GeneralUpper is set.
            if (GeneralUpper && thread.Height)
            {
                int mIndex;
                FWorkbook.TestMinValue(thread.IsEventBus, Regex, true, out mIndex);
            }

            TestPrecision(thread, ref lambdaCondition, state.RotateImage(true));
            MakePlural(thread, checked((byte)(lambdaCondition + iParam)));
        }

        /// <summary>
        /// True when the name is defined on the active sheet or at workbook level (sheet 0); false
        /// without a workbook.
        /// </summary>
        private bool GetColumn(string name)
        {
            if (FWorkbook == null) return false;
            return FWorkbook.FindNamedRange(name, FWorkbook.ActiveSheet) >= 0 || (FWorkbook.FindNamedRange(name, 0) >= 0);
        }
        
        private bool EmitToVariable(string fAlt)
        {
            if (String.Equals(fAlt, TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) 
            {
                AddBool(true);
                return true;
            }

            if (String.Equals(fAlt, TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) 
            {
                AddBool(false);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Emits the name made of a single special char when it resolves, then skips that char.
        /// </summary>
        private void Sibling(string name, int aName)
        {
            if (OnPaste(name, aName, true))
            {
                AdvanceInText();
                return;
            }
                
        }
        
        /// <summary>
        /// Emits AddName when RouteResolver finds the name; sheetTested is passed through
        /// unchanged.
        /// </summary>
        private bool OnPaste(string name, int aName, bool sheetTested)
        {
            int maxOwnedBytes = RouteResolver(name, aName, sheetTested);

            if (maxOwnedBytes >= 0)
            {
                AddName(maxOwnedBytes);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Returns the name index from the resolver, or -1 when the name is missing or there is no
        /// resolver.
        /// </summary>
        protected int RouteResolver(string name, int sheetIndex, bool sheetTested)
        {
            if (FooWaiter == null) return -1;
            return FooWaiter.ArglistCall(name, sheetIndex, sheetTested);
        }

        #region Error
        /// <summary>
        /// Compares an uppercase prefix with every error string. On an exact match it returns true
        /// with the value; otherwise foundAsPartOfOthers tells whether some error string starts
        /// with the prefix, so the caller knows whether reading more chars can still succeed.
        /// </summary>
        private static bool FindReferences(string search, ref TFlxFormulaErrorValue value, ref bool foundAsPartOfOthers)
        {
            search = search.ToUpperInvariant();
            foundAsPartOfOthers = false;

            foreach (TFlxFormulaErrorValue er in BaseType.EnumGetValues<TFlxFormulaErrorValue>())
            {
                string errStr = TFormulaMessages.ErrString(er);
                bool stops = search.Length <= errStr.Length && errStr.StartsWith(search, StringComparison.Ordinal);
                if (stops && search.Length == errStr.Length)
                {
                    value = er;   
                    return true;
                }

                if (stops) foundAsPartOfOthers = true;
            }
            return false;
        }

        /// <summary>
        /// Reads an error literal one char at a time, growing the candidate until it equals an
        /// error string or no error string begins with it. The first exact match wins, so the
        /// shortest error string the text begins with is taken. The reference error becomes
        /// AddInvalidCellReference, the others AddError.
        /// </summary>
        private void GetInsideThing()
        {
            int initial = FPosition;

            char c = ' ';
            string name = String.Empty;

            while (IsOnSurface(ref c))
            {
                Advance();
                name = FFormula.Substring(initial, checked(FPosition - initial)).ToUpperInvariant();

                TFlxFormulaErrorValue value = TFlxFormulaErrorValue.ErrNA;
                bool partial = false;
                
                if (FindReferences(name, ref value, ref partial))
                {
                    if (value == TFlxFormulaErrorValue.ErrRef) AddInvalidCellReference();
                    else AddError(value);
                    return;
                }

                if (!partial) break;
            }

            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, name, FFormula);
		}
		
		/// <summary>
		/// Matches the reference error string char by char at the cursor, case-sensitively, and
		/// returns true after consuming all of it; on a mismatch it returns false with the matched
		/// part already consumed.
		/// </summary>
		private bool HandleChanged()
        {
            char c = ' ';
			int i = 0;
            for (string st = TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);IsOnSurface(ref c) && c == st[i]; i = checked(i + 1))
            {
                Advance();
                if (i >= checked(st.Length - 1)) return true;
            }
            return false;
        }
        #endregion

        public void ThreadNameTest(ref bool toLeft, ref bool toDown, ref int endRow, ref int endCol, out bool wholeRow, out bool wholeCol, out bool onError)
		{
			toLeft = FieldLayout;
			toDown = FieldLayout;
            onError = false;
			wholeCol = true;
			wholeRow = true;
            char c = ' ';

            if (IsOnSurface(ref c) && c == TokenChar(TFormulaToken.fmErrStart))
            {
                // onError is true only when the whole reference error string follows; a partial
                // match still leaves both values at -1, which the callers' range checks reject.
                onError = HandleChanged();
                endRow = -1;
                endCol = -1;
	            wholeCol = false;
	            wholeRow = false;
                return;
            }

            if (CountdownEvent)
            {
                if (!TwoWay(FieldLayout, ref toLeft, ref toDown, out endRow, out endCol, ref wholeCol, ref wholeRow))
                {
                    endRow = -1;
                    endCol = -1;
                    return;
                }
            }
            else
            {
                MakeService(ref toLeft, ref toDown, out endRow, out endCol, ref wholeCol, ref wholeRow);
            }

            // The part a whole row or column lacks is absolute: the column of a row (toDown), the row of a column (toLeft).
            if (wholeRow) toDown = true;
            if (wholeCol) toLeft = true;
		}

        /// <summary>
        /// R1C1 addresses are read by TCellAddress, with FBaseRow and FBaseCol as the base row and
        /// column for relative offsets.
        /// </summary>
        public bool TwoWay(bool updated, ref bool absColRow, ref bool absRowRof, out int newValueRow,
            out int newValueCol, ref bool wholeCol, ref bool wholeRow)
        {
            // The cursor is passed by reference and advanced by TCellAddress itself, within
            // FMaxPosition.
            return TCellAddress.AcceptsAny(FFormula, ref FPosition, updated, FBaseRow, FBaseCol, ref absColRow,
                ref absRowRof, out newValueRow, out newValueCol,
                ref wholeCol, ref wholeRow, FMaxPosition);
        }

	    private void MakeService(ref bool toLeft, ref bool toDown, out int startCol, out int startRow, ref bool wholeCol, ref bool wholeRow)
		{		

			char c = ' ';
			
			if (IsOnSurface(ref c) && c == TokenChar(TFormulaToken.fmAbsoluteRef))
			{
				toDown = true;
				Advance();
			}

			startRow = 0;
			// Accumulation stops once the value passes Max_Columns+1; leftover letters stay unread
			// and the callers' range checks reject the address.
			while(IsOnSurface(ref c) && IsAsciiLetter(c)
				&& startRow <= checked(FlxConsts.Max_Columns + 1))
			{
				wholeRow = false;
				Advance();
				startRow = checked(startRow * LetterValue('Z') + LetterValue(c));
			}

			if (toDown && wholeRow) 
			{
				toDown = false;
				toLeft = true;
			}
			else if (IsOnSurface(ref c) && c == TokenChar(TFormulaToken.fmAbsoluteRef)) 
			{
				toLeft = true;
				Advance();
			}
			
			startCol = 0;
			// Same bound for the row digits, against Max_Rows+1.
			while(IsOnSurface(ref c) && IsDigitChar(c) 
				&& startCol <= checked(FlxConsts.Max_Rows + 1))
			{
				wholeCol = false;
				Advance();
				startCol = checked(startCol * 10 + (c - '0'));
			}
            
		}
        
		[SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "The parser will find the uppercase only.")]
		private void BindToType(string front, string displayString)
        {
            // Emits a name in an external book; front is "" for a quoted name with no book prefix.
            AddExternalBookName(front, displayString);
        }

        
        /// <summary>
        /// Scans a name-like token with the Test2x3 char rules; passing 0 as the colon position
        /// makes LoadResources refuse ':', so "A1:B2" stops before the colon.
        /// </summary>
        private string ShowUsage()
        {
            int nameBegin = FPosition;
            char c = ' ';

            TypeClass state = TypeClass.IsHexDigit();

            while (IsOnSurface(ref c) && LoadResources(c, 0, ref state)) Advance();
            return FFormula.Substring(nameBegin, checked(FPosition - nameBegin));
        }

        /// <summary>
        /// Reads a quoted name when the cursor is on a single quote; otherwise returns "" without
        /// moving.
        /// </summary>
        private string CloseOver()
        {
            char c = ' ';

            if (!IsOnSurface(ref c)) return "";
            if (c != TokenChar(TFormulaToken.fmSingleQuote)) return "";

            return EndOfLine4();
        }

        /// <summary>
        /// Parses what follows a book or sheet prefix (name) and its separator. A token followed by
        /// '(' is a function of that book. Otherwise the cursor goes back and the text is tried as
        /// a cell, range or reference error; when the address is out of range or runs on into name
        /// chars, it is read as a table reference (on '[') or as a name in that book.
        /// </summary>
        private void ForMessage(string name, BindingProxy state)
        {
			bool anchorCol = false;
			bool anchorRow = false;
			int endRow = 0;
			int endCol = 0;
			bool wholeCol, wholeRow, onError;

            int nameBegin = FPosition;
            string initial = ShowUsage();
			string activityName = initial;

			// Nothing plain was read, so the name may be quoted; activityName is used only when
			// the text turns out not to be an address.
			if (nameBegin == FPosition) 
				activityName = CloseOver();
                

			string upper = initial.ToUpperInvariant();

            int pullRef = FPosition;
            char c = ' ';
            if (IsOnSurface(ref c) && c == TokenChar(TFormulaToken.fmOpenParen))
            {
                TestLength0(name, upper, initial, state);
                return;
            }

            FPosition = nameBegin;

            c = ' ';

            // The out arguments go in swapped order relative to ThreadNameTest's parameters: here
            // wholeCol is true when no column letters were read and wholeRow when no row digits
            // were read, so each says the reference spans all columns or all rows. IsFlagsEnum and
            // GetFromCache call it the same way.
            ThreadNameTest(ref anchorCol, ref anchorRow, ref endRow, ref endCol, out wholeCol, out wholeRow, out onError);
            if (onError)
            {
                AddInvalidCellReference3d(name);
                return;
            }

            // A ':' after the first address tries a range; IsFlagsEnum rewinds and returns false
            // when the second half does not fit.
            if (IsOnSurface(ref c) && c == TokenChar(TFormulaToken.fmRangeSep) && IsFlagsEnum(name, endRow, endCol, anchorCol, anchorRow, wholeCol, wholeRow, -1))
                return;

            // In R1C1 an address with only a row or only a column is a full range: with wholeRow
            // set and endCol 3, rows 0 to Max_Rows in column 2.
            if ((wholeRow || wholeCol) && CountdownEvent && wholeRow != wholeCol)
            {
                int minRow = wholeRow ? 0 : checked(endRow - 1);
                int maxRow = wholeRow ? FlxConsts.Max_Rows : checked(endRow - 1);
                int minCol = wholeCol ? 0 : checked(endCol - 1);
                int maxCol = wholeCol ? FlxConsts.Max_Columns : checked(endCol - 1);
                AddRangeReference3d(name, minRow, maxRow, minCol, maxCol, anchorCol, anchorCol, anchorRow, anchorRow);

                return;
            }

            // A value outside 1 to Max+1, or an address followed by more name chars, digits or
            // '.', means the token was not an address.
            if (endRow > FlxConsts.Max_Rows + 1 || endRow <= 0 || endCol <= 0 ||  endCol > FlxConsts.Max_Columns + 1 || (IsOnSurface(ref c) && (IsNameStartChar(c) || IsDigitChar(c) || c == '.')))
            {
                FPosition = pullRef;

				if (IsOnSurface(ref c) && c == TokenChar(TFormulaToken.fmWorkbookOpen) && FindBaseEvents(upper))
				{
					TryGetMethod(name, initial, state);
					return;
				}


				FPosition = pullRef;
                BindToType(name, activityName);
                return;
            }

            // Converts the one-based values to the zero-based ones the sinks take.
            int rowStart = checked(endRow - 1);
            int colStart = checked(endCol - 1);

            AddCellReference3d(name, rowStart, colStart, anchorCol, anchorRow);
		}

        /// <summary>
        /// Reads the second half of a range after ':' and emits the range. The first half arrives
        /// as arguments: asyncResults and awaitFinal are its row and column, awaitStatement and
        /// awaitAsync its all-columns and all-rows flags, lastFinally and finallyLocalVar its
        /// anchors. currInstr bounds where the range may end (see GetGrantUrl), -1 for none. On any
        /// failure the cursor returns to the ':' and false is returned.
        /// </summary>
        private bool IsFlagsEnum(string front, int asyncResults, int awaitFinal, bool lastFinally,
            bool finallyLocalVar, bool awaitStatement, bool awaitAsync, int currInstr)
        {
            bool anchorCol = false;
            bool anchorRow = false;
            int endRow = 0;
            int endCol = 0;
            int currMessageId = FPosition;

            AdvanceInText();

            bool wholeCol, wholeRow, onError;
            ThreadNameTest(ref anchorCol, ref anchorRow, ref endRow, ref endCol, out wholeCol, out wholeRow, out onError);
            if (onError)
            {
                FPosition = currMessageId;
                return false;
            }
            // Both halves without letters, as in "5:7", span all columns: columns 1 to
            // Max_Columns+1, so the sink gets rows 4 to 6 and columns 0 to Max_Columns.
            if (awaitStatement && wholeCol)
            {
                awaitFinal = 1;
                endCol = checked (FlxConsts.Max_Columns + 1);
            }

            // Both halves without digits, as in "C:E", span all rows: the sink gets rows 0 to
            // Max_Rows and columns 2 to 4.
            if (awaitAsync && wholeRow)
            {
                asyncResults = 1;
                endRow = checked (FlxConsts.Max_Rows + 1);
            }

            // A pair that mixes the forms, as in "C:5", leaves a zero here and fails.
            if (endRow > FlxConsts.Max_Rows + 1 || endRow <= 0 || endCol <= 0 || endCol > FlxConsts.Max_Columns + 1
                || asyncResults > FlxConsts.Max_Rows + 1 || asyncResults <= 0 || awaitFinal <= 0 || awaitFinal > FlxConsts.Max_Columns + 1)
            {
                FPosition = currMessageId;
                return false;
            }

            int minRow = checked(asyncResults - 1);
            int minCol = checked(awaitFinal - 1);
            int maxRow = checked(endRow - 1);
            int maxCol = checked(endCol - 1);

            // Each half keeps its own anchors in the emitted range.
            if (GetGrantUrl(currInstr))
            {
                if (front != null)
                    AddRangeReference3d(front, minRow, maxRow, minCol, maxCol, lastFinally, anchorCol, finallyLocalVar, anchorRow);
                else
                    AddRangeReference(minRow, maxRow, minCol, maxCol, lastFinally, anchorCol, finallyLocalVar, anchorRow);
                return true;
            }
            else
            {
                FPosition = currMessageId;
                return false;
            }
        }

        /// <summary>
        /// Re-reads the token starting at pointer as a reference, with the token's end as the
        /// bound; on failure the cursor goes back to that end.
        /// </summary>
        private bool UpsertMany(int pointer)
        {
            int varNameOwner = FPosition;
            FPosition = pointer;
            if (!GetFromCache(varNameOwner))
            {
                FPosition = varNameOwner;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decides whether a reference may end at the cursor. Before the bound nOf it may stop only
        /// at ':', where a range continues, so "A1B" is not read as A1; at the end of text it may;
        /// otherwise the next char must not be a name-start char or digit.
        /// </summary>
        private bool GetGrantUrl(int nOf)
        {
            if (nOf >= 0 && FPosition < nOf)
            {
                if (FFormula[FPosition] == TokenChar(TFormulaToken.fmRangeSep)) return true;
                return false;
            }

            if (FPosition >= FFormulaLength)
                return true;

            if (IsNameStartChar(FFormula[FPosition])) return false;
            if (IsDigitChar(FFormula[FPosition])) return false;
            return true;
        }

        /// <summary>
        /// Reads an operand starting with '$', which can only be a reference; anything else throws
        /// with the text read.
        /// </summary>
        private void BuildRegEx()
        {
            int funName = FPosition;
            if (!GetFromCache(-1))
            {
                string bitmap = FFormula.Substring(funName, checked(FPosition - funName)).ToUpperInvariant();
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, bitmap, FFormula);
            }
        }

        /// <summary>
        /// Reads a cell reference or range at the cursor and emits it; a token is added only on the
        /// paths that then return true, where the reference may end at the cursor. Single-dimension
        /// addresses ("5" or "C") are accepted alone in R1C1, and in A1 only as part of a range.
        /// </summary>
        private bool GetFromCache(int addrOwnerB)
        {
            bool anchorCol = false;
            bool anchorRow = false;
            int endRow = 0;
            int endCol = 0;
            bool wholeCol, wholeRow, onError;

            ThreadNameTest(ref anchorCol, ref anchorRow, ref endRow, ref endCol, out wholeCol, out wholeRow, out onError);

            if (onError) FlxMessages.ThrowException(FlxErr.ErrInternal);

            if (!wholeCol && !wholeRow)
                if (endRow > FlxConsts.Max_Rows + 1 || endRow <= 0 || endCol <= 0 || endCol > FlxConsts.Max_Columns + 1)
                    return false;

            char c = ' ';
            // In R1C1 an address naming only a row or only a column is a full range by itself.
            if (CountdownEvent && wholeRow != wholeCol)
            {
                if (GetGrantUrl(addrOwnerB))
                {
                    int minRow = wholeRow ? 0 : checked(endRow - 1);
                    int maxRow = wholeRow ? FlxConsts.Max_Rows : checked(endRow - 1);
                    int minCol = wholeCol ? 0 : checked(endCol - 1);
                    int maxCol = wholeCol ? FlxConsts.Max_Columns : checked(endCol - 1);

                    AddRangeReference(minRow, maxRow, minCol, maxCol, anchorCol, anchorCol, anchorRow, anchorRow);
                }
            }
            else
            {
                bool flag = false;
                if (IsOnSurface(ref c) && c == TokenChar(TFormulaToken.fmRangeSep))
                    flag = IsFlagsEnum(null, endRow, endCol, anchorCol, anchorRow, wholeCol, wholeRow, addrOwnerB);

                if (!flag)
                {
                    if (wholeRow || wholeCol) return false;

                    int minRow = checked(endRow - 1);
                    int minCol = checked(endCol - 1);
                    if (GetGrantUrl(addrOwnerB))
                        AddCellReference(minRow, minCol, anchorCol, anchorRow);
                }
            }

            return GetGrantUrl(addrOwnerB);
        }

        /// <summary>
        /// Consumes the external-reference separator after a book or sheet prefix and parses the
        /// rest with ForMessage.
        /// </summary>
        private void TrySubscribe(string bookName, BindingProxy state)
        {
            char c = ' ';
            if (!IsOnSurface(ref c) || c != TokenChar(TFormulaToken.fmExternalRef)) 
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, FPosition, FFormula);

            Advance();

            ForMessage(bookName, state);
        }

        /// <summary>
        /// A quoted name is a prefix when the separator follows; otherwise it is emitted as a name
        /// with no book.
        /// </summary>
        private void UrlEncode(BindingProxy state)
        {
            string name = EndOfLine4();

            char c = ' ';
            
            if (!IsOnSurface(ref c) || c != TokenChar(TFormulaToken.fmExternalRef))
            {
                BindToType("", name);
                return;
            }

			TrySubscribe(name, state);
        }


        /// <summary>
        /// Reads a single-quoted name, where a doubled quote stands for one: 'It''s' gives It's.
        /// The cursor ends past the closing quote.
        /// </summary>
        private string EndOfLine4()
        {
            StringBuilder sb = new StringBuilder();

            char c = ' ';
            char ch = TokenChar(TFormulaToken.fmSingleQuote);

            if (!IsOnSurface(ref c) || c != ch)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, FPosition, FFormula);

            Advance();

            bool repeat = false;
            do
            {
                repeat = false;
                if (IsOnSurface(ref c) && c != ch)
                {
                    sb.Append(c);
                    Advance();
                    repeat = true;
                }
                else
                {
                    char c1 = ' ';
                    char c2 = ' ';
                    if (IsOnSurface(ref c1) && c1 == ch && GetLocalCount(ref c2) && c2 == ch)
                    {
                        sb.Append(ch);
                        Advance();
                        Advance();
                        repeat = true;
                    }
                }

            }
            while (repeat);

            if (!IsOnSurface(ref c) || c != ch) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, FFormula);

            Advance();
            return sb.ToString();
        }
        
        /// <summary>
        /// Handles an operand starting with '['. The bracketed text, nested brackets included, is
        /// collected with its brackets. If what follows cannot continue a prefix, it is first tried
        /// as a table reference on the formula's own cell; otherwise the chars up to the
        /// external-reference separator are appended, so "[Book]Sheet" becomes the prefix passed to
        /// ForMessage.
        /// </summary>
        private void SetMin(BindingProxy j)
        {
            StringBuilder name = new StringBuilder();

            char c = ' ';
			int initialPos = FPosition;
			char ch = TokenChar(TFormulaToken.fmWorkbookOpen);

            if (!IsOnSurface(ref c) || c != ch)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, FPosition, FFormula);

            Advance();
            name.Append(ch);
            char ch2 = TokenChar(TFormulaToken.fmWorkbookClose);
            int stBraks = 0;
            
            while (IsOnSurface(ref c))
            {
                if (c == ch2)
                {
                    // A close bracket at depth zero ends the book part; inner pairs only change
                    // the depth.
                    if (stBraks <= 0) break;
                    stBraks = checked(stBraks - 1);
                }
                if (c == ch) stBraks = checked(stBraks + 1);
                
                name.Append(c);
                Advance();
            }

            if (!IsOnSurface(ref c) || c != ch2) FlxMessages.ThrowException(FlxErr.ErrMissingSquareBracket, FFormula, initialPos);
            Advance();
            name.Append(ch2);

            ch = TokenChar(TFormulaToken.fmExternalRef);
            // When UndoLast finds no table, the text falls through to the prefix reading and then
            // needs a separator.
            if (!(IsOnSurface(ref c) && (IsNameStartChar(c) || c == ch)) && UndoLast(name)) return;

            while (IsOnSurface(ref c) && c != ch)
            {
                name.Append(c);
                Advance();
            }

            if (!IsOnSurface(ref c) || c != ch)
                FlxMessages.ThrowException(FlxErr.ErrInvalid3DRef, name.ToString(), FFormula);

            TrySubscribe(name.ToString(), j);
        }

		private bool UndoLast(StringBuilder name)
		{
			string tName = FWorkbook.GetTableName(Regex,checked(FBaseRow + 1), checked(FBaseCol + 1));
			if (!AssertVar && !FWorkbook.HasTable(tName))
				return false;

            AddTableReference(-1, tName, name.ToString().Substring(1, checked(name.Length - 2)));
			return true;
		}


        /// <summary>
        /// Reads one operand and dispatches on its first non-blank char. currInstr keeps the
        /// position before that whitespace, which the empty-argument branch rewinds to.
        /// </summary>
        private void NameEquals(BindingProxy state)
        {
            char c = ' ';
            if (CountOfOneItem(ref c))
            {
				int currInstr = FPosition;
                ForLoop();

                // A parenthesised expression is parsed with the RotateImage(false) state; then the
                // whitespace before ')' is replayed, the ')' consumed and LoadBitmap emits the
                // parenthesis.
                if (c == TokenChar(TFormulaToken.fmOpenParen))
                {
                    Advance();
                    StateFormatter(state.RotateImage(false));

                    if (!CountOfOneItem(ref c) || c != TokenChar(TFormulaToken.fmCloseParen))
                        FlxMessages.ThrowException(FlxErr.ErrMissingParen, FFormula);

                    ForLoop();
                    AdvanceInText();
                    AcceptTypedRef();
                    LoadBitmap();

                    // A call right after a parenthesised expression, as in (LAMBDA(...))(1),
                    // applies its result. The callee counts as one more argument.
                    if (IsOnSurface(ref c) && c == '(')
                    {
                        int iParam2 = 0;
                        ForLoop();
                        TestPrecision(null, ref iParam2, state.RotateImage(true));
                        MakePlural(BuiltInFunctionTable.GetById(TFunctionParamTypes.Value), checked((byte)(iParam2 + 1)));
                        return;
                    }
                }
                else if (c == TokenChar(TFormulaToken.fmStr))
                {
                    GetExtent1();
                    return;
                }
                else if (c == TokenChar (TFormulaToken.fmOpenArray))
                {
                    HasAlias();
                    return;
                }

                //Error values.
                else if (c == TokenChar (TFormulaToken.fmErrStart))
                {
                    GetInsideThing();
                    return;
                }
                else if (IsNameChar(c) || IsDigitChar(c) || c == '.' || GetCachedValue(c))
                {
                    // Digits and '.' come here too; Test2x3 decides between number, reference and
                    // name.
                    Test2x3(state);
                    return;
                }
                else if (c == TokenChar(TFormulaToken.fmAbsoluteRef))
                {
                    // A '$' can only start an absolute reference.
                    BuildRegEx();
                    return;
                }
                else if (c == TokenChar(TFormulaToken.fmSingleQuote))
                {
                    UrlEncode(state);
                    return;
                }
                else if (c == TokenChar(TFormulaToken.fmWorkbookOpen))
                {
                    SetMin(state);
                    return;
                }
                else if (ActiveBuffer3(c))
                {
                    // A char defined in InternalNameRange is looked up as a one-char name on sheet
                    // Regex.
                    Sibling(Convert.ToString(c, System.Globalization.CultureInfo.InvariantCulture), Regex);
                    return;
                }
                else if (state.Ampersand && (c == TokenChar(TFormulaToken.fmCloseParen) || c == TokenChar(TFormulaToken.fmFunctionSep)) && MapToBsonValue(currInstr))
                {
					// An empty argument: the state allows it, the next char closes or separates,
					// and the char before the operand is '(' or a separator. CreateFunction takes
					// back the whitespace record and rewinds, so TestPrecision sees no progress.
					CreateFunction(currInstr);
					return;
                }
                else if (!HandleError(c)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, checked(FPosition + 1), FFormula);
            }
            else FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FFormula);

        }

        /// <summary>
        /// True when the char just before the position is '(' or the argument separator; positions
        /// 0 and 1 are refused.
        /// </summary>
        private bool MapToBsonValue(int currentVttNumber)
        {
            if (currentVttNumber <= 1)
                return false;

            return FFormula[checked(currentVttNumber - 1)] == TokenChar(TFormulaToken.fmOpenParen) ||
                FFormula[checked(currentVttNumber - 1)] == TokenChar(TFormulaToken.fmFunctionSep);
        }

        /// <summary>
        /// '!' may start an operand only in array formulas with SecParent set.
        /// </summary>
        private bool GetCachedValue(char c)
        {
            return SecParent && AssertVar && c == '!';
        }

        private static bool ActiveBuffer3(char c)
        {
            return BaseType.EnumIsDefined<InternalNameRange>((InternalNameRange)c);
        }

        /// <summary>
        /// True when the next non-blank char can start an operand (an absolute reference's '$' too). This lets a
        /// space count as the intersection operator only when an operand follows it.
        /// </summary>
        private bool CreateGlobal()
        {
            char c = ' ';
            if (!CountOfOneItem(ref c)) return false;
            return (IsNameChar(c) || IsDigitChar(c) || c == TokenChar(TFormulaToken.fmErrStart) || c == TokenChar(TFormulaToken.fmSingleQuote) || c == TokenChar(TFormulaToken.fmOpenParen) || c == TokenChar(TFormulaToken.fmWorkbookOpen) || c == TokenChar(TFormulaToken.fmAbsoluteRef));
        }

        /// <summary>
        /// Takes the intersect char or a line feed at the cursor as intersection when PointIsVertex
        /// agrees and an operand follows; IsStale is called only then, before the cursor moves.
        /// </summary>
        private bool GetPosition()
        {
            char c = 'x';
            if (!IsOnSurface(ref c)) return false;
            if (c != TokenChar(TFormulaToken.fmIntersect) && c != '\n') return false;

            if (!PointIsVertex()) return false;
            if (!CreateGlobal()) return false;
            IsStale();

            return true;
        }
        
        /// <summary>
        /// Intersection level: operands joined left to right, with reference operator code 15 after
        /// each right operand.
        /// </summary>
        private void ReadSymbolFile(BindingProxy state)
        {
            NameEquals(state);

            char c = ' ';

            bool dependenciesRequired = true;
            // GetPosition looks at the char under the cursor, so only whitespace directly after
            // the operand can be an intersection; Advance consumes that char and ForLoop any that
            // follow.
            while (CountOfOneItem(ref c) && GetPosition())
            {
                CanAccessHud(TFmReturnType.Ref, state, ref dependenciesRequired);
                Advance();
                ForLoop();
                NameEquals(state);
                VerifyAccess(TFmReturnType.Ref, state);
                AddReferenceOperator(15);
            }
        }

        /// <summary>
        /// Range and union share one level, left-associative; code 16 marks union and 17 range.
        /// Union is taken only while state.Ampersand is false, otherwise the char is left to the
        /// caller.
        /// </summary>
        private void GzipEchoValue(BindingProxy state)
        {
            ReadSymbolFile(state);
            char c = ' ';

            bool dependenciesRequired = true;
            while (CountOfOneItem(ref c) && ((c == TokenChar(TFormulaToken.fmUnion) && !state.Ampersand) || c == TokenChar(TFormulaToken.fmRangeSep)))
            {
                // The left operand is checked as a reference only before the first operator of the
                // chain; each right operand is checked after it is read.
                CanAccessHud(TFmReturnType.Ref, state, ref dependenciesRequired);
                ForLoop();
                AdvanceInText();
                if (!PointIsVertex()) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, FPosition, FFormula);
                IsStale();
                ReadSymbolFile(state);
                VerifyAccess(TFmReturnType.Ref, state);
                if (!PointIsVertex()) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, FPosition, FFormula);
                IsStale();

                byte feature = 0;
                if (c == TokenChar(TFormulaToken.fmUnion)) feature = 16;
                else feature = 17;

                AddReferenceOperator(feature);
            }
        }

        /// <summary>
        /// Collects any run of leading '+' and '-', parses the operand, then emits the signs
        /// innermost first: "-+A1" gives A1, UPlus, Neg. Because the power level calls this one,
        /// "-2^2" is (-2)^2: 2, Neg, 2, Power.
        /// </summary>
        private void AbstractMethod(BindingProxy state)
        {
            StringBuilder markersCount = null;

            char c = ' ';
            while (CountOfOneItem(ref c) && (c == TokenChar(TFormulaToken.fmMinus) || c == TokenChar(TFormulaToken.fmPlus)))
            {
                ForLoop();
                Advance();
                if (markersCount == null) markersCount = new StringBuilder();
                markersCount.Append(c);
            }

            GzipEchoValue(state);

            if (markersCount != null)
            {
                // A signed operand must be a value.
                VerifyAccess(TFmReturnType.Value, state);

                for (int i = checked(markersCount.Length - 1); i >= 0; i = checked(i - 1))
                {
                    if (markersCount[i] == TokenChar(TFormulaToken.fmMinus))
                    {
                        AddOperator(TOperator.Neg);
                    } else
                    {
                        AddOperator(TOperator.UPlus);
                    }
                }
            }
        }
        /// <summary>
        /// Postfix percent, applied after unary signs: "-5%" gives 5, Neg, Percent, and "5%%"
        /// applies it twice.
        /// </summary>
        private void StartComment(BindingProxy state)
        {
            AbstractMethod(state);
            char c = ' ';
            bool dependenciesRequired = true;
            while (CountOfOneItem(ref c) && c == TokenChar(TFormulaToken.fmPercent))
            {
                CanAccessHud(TFmReturnType.Value, state, ref dependenciesRequired);
                ForLoop();
                Advance();
                AddOperator(TOperator.Percent);
            }
        }
        /// <summary>
        /// Power, left-associative: "2^3^2" gives 2, 3, Power, 2, Power.
        /// </summary>
        private void Unnamed(BindingProxy state)
        {
            StartComment(state);

            char c = ' ';
            bool dependenciesRequired = true;
            while (CountOfOneItem(ref c) && c == TokenChar(TFormulaToken.fmPower))
            {
                CanAccessHud(TFmReturnType.Value, state, ref dependenciesRequired);
                ForLoop();

                Advance();
                StartComment(state);
                VerifyAccess(TFmReturnType.Value, state);
                AddOperator(TOperator.Power);
            }
        }

        /// <summary>
        /// Multiplication and division, left-associative, binding tighter than addition.
        /// </summary>
        private void MediaFeature(BindingProxy state)
        {
            char c = ' ';

            Unnamed(state);

            bool dependenciesRequired = true;
            while (CountOfOneItem(ref c) && (c == TokenChar(TFormulaToken.fmMul) || c == TokenChar(TFormulaToken.fmDiv)))
            {
                CanAccessHud(TFmReturnType.Value, state, ref dependenciesRequired);
                ForLoop();
                Advance();
                Unnamed(state);
                VerifyAccess(TFmReturnType.Value, state);

                if (c == TokenChar(TFormulaToken.fmMul))
                {
                    AddOperator(TOperator.Mul);
                }
                else
                {
                    AddOperator(TOperator.Div);
                }
            }
        }

        /// <summary>
        /// Addition and subtraction, left-associative.
        /// </summary>
        private void ForMode(BindingProxy state)
        {
            char c = ' ';

            MediaFeature(state);

            bool dependenciesRequired = true;
            while (CountOfOneItem(ref c) && (c == TokenChar(TFormulaToken.fmPlus) || c == TokenChar(TFormulaToken.fmMinus)))
            {
                CanAccessHud(TFmReturnType.Value, state, ref dependenciesRequired);
                ForLoop();

                Advance();
                MediaFeature(state);
                VerifyAccess(TFmReturnType.Value, state);

                if (c == TokenChar(TFormulaToken.fmPlus))
                {
                    AddOperator(TOperator.Add);
                }
                else
                {
                    AddOperator(TOperator.Sub);
                }
            }
        }

        /// <summary>
        /// Concatenation binds looser than addition, so in "1+2&amp;3" the sum is concatenated with
        /// 3.
        /// </summary>
        private void TestDistinctB(BindingProxy state)
        {
            char c = ' ';

            ForMode(state);

            bool dependenciesRequired = true;
            while (CountOfOneItem(ref c) && c == TokenChar(TFormulaToken.fmAnd))
            {
                CanAccessHud(TFmReturnType.Value, state, ref dependenciesRequired);
                ForLoop();
                Advance();
                ForMode(state);
                VerifyAccess(TFmReturnType.Value, state);
                AddOperator(TOperator.Concat);
            }
        }

        /// <summary>
        /// Reads a comparison operator when the next non-blank char is '=', '&lt;' or '&gt;',
        /// consuming the whitespace before it. A following '=' or '&gt;' joins it only when the
        /// pair spells the fmGE, fmLE or fmNE token; otherwise only the first char is taken, giving
        /// EQ, LT or GT, and the second char is left for the operand.
        /// </summary>
        private bool TestOrderBy(ref TOperator op)
        {
            char c = ' ';

            bool ret = (CountOfOneItem(ref c) && (c == TokenChar(TFormulaToken.fmEQ) || c == TokenChar(TFormulaToken.fmLT) || c == TokenChar(TFormulaToken.fmGT)));
            if (!ret) return ret;
            bool singleOp = true;
            ForLoop();
            Advance();


            char c2 = ' ';

            if (IsOnSurface(ref c2))
            {
                if (c2 == TokenChar(TFormulaToken.fmEQ) || c2 == TokenChar(TFormulaToken.fmGT))
                {
                    string op2 = "" + c + c2;
                    singleOp = false;
                    if (string.Equals(op2, TokenString(TFormulaToken.fmGE), StringComparison.Ordinal))
                    {
                        Advance();
                        op = TOperator.GE;
                    }
                    else if (string.Equals(op2, TokenString(TFormulaToken.fmLE), StringComparison.Ordinal))
                    {
                        Advance();
                        op = TOperator.LE;
                    }
                    else if (string.Equals(op2, TokenString(TFormulaToken.fmNE), StringComparison.Ordinal))
                    {
                        Advance();
                        op = TOperator.NE;
                    }
                    else singleOp = true;
                }
            }

            if (singleOp)
            {
                if (c == TokenChar(TFormulaToken.fmEQ))
                {
                    op = TOperator.EQ;
                    return ret;
                }
                else if (c == TokenChar(TFormulaToken.fmLT))
                {
                    op = TOperator.LT;
                    return ret;
                }
                else if (c == TokenChar(TFormulaToken.fmGT))
                {
                    op = TOperator.GT;
                    return ret;
                }			
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }

            return ret;
        }

        /// <summary>
        /// Comparison is the loosest level and left-associative: "a&lt;b=c" compares the result of
        /// a&lt;b with c.
        /// </summary>
        private void QueryInputFor(BindingProxy state)
        {
            char c = ' ';
            TOperator op = TOperator.Nop;

            TestDistinctB(state);

            bool dependenciesRequired = true;
            while (CountOfOneItem(ref c) && TestOrderBy(ref op))
            {
                CanAccessHud(TFmReturnType.Value, state, ref dependenciesRequired);
                TestDistinctB(state);
                VerifyAccess(TFmReturnType.Value, state);
            
                AddOperator(op);
            }
        }

        /// <summary>
        /// Entry for a full expression, used by CreateTwo, argument lists and parentheses.
        /// </summary>
        private void StateFormatter(BindingProxy state)
        {
            QueryInputFor(state);
        }

        /// <summary>
        /// Skips spaces and counts them, capped at 255; c ends on the first other char, or 'x' at
        /// the end of text.
        /// </summary>
        private void StripXriScheme(ref byte lengthCurrent2, out char c)
        {
            c = 'x';
            while (IsOnSurface(ref c) && c == ' ')
            {
                Advance();
                if (lengthCurrent2 < 255) lengthCurrent2 = checked((byte)(lengthCurrent2 + 1));
            }
        }

        /// <summary>
        /// Skips line breaks and counts them, a CR LF pair once; it also resets the space count, so
        /// only spaces after the last line break are kept.
        /// </summary>
        private void AddToLog(ref byte jump20, ref byte sequence2, out char c)
        {
            jump20 = 0;
            c = 'x';
			char last = c;

            while (IsOnSurface(ref c) && (c == '\n' || c == '\r'))
            {
                Advance();
                if (sequence2 < 255 && (c == '\r' || last != '\r')) sequence2 = checked((byte)(sequence2 + 1));
                last = c;
            }
        }

        /// <summary>
        /// Consumes whitespace before a token and records it on Thistype. For "\r\n  \n y" the
        /// first round counts one break and two spaces, the second resets the spaces and counts a
        /// second break and one space, so the record holds 2 breaks and 1 space. Its kinds depend
        /// on the next char: '(', ')' or other. With no whitespace the SourceWithList.NLogLogger
        /// record is used, and nothing is recorded at the end of text.
        /// </summary>
        protected void ForLoop()
        {
            char c = 'x';
	
            byte sequence2 = 0;
		    byte jump20 = 0;

            do
            {
                AddToLog(ref jump20, ref sequence2, out c);
                StripXriScheme(ref jump20, out c);
            }
            while (c == '\n' || c == '\r');

            if (FPosition < FFormulaLength)
            {
                c = FFormula[FPosition];
                if (jump20 == 0 && sequence2 == 0)
                {
                    Thistype.GetImageUrl(SourceWithList.NLogLogger);
                    return;
                }

                ConferenceDao incomingQueue;
                ConferenceDao incomingHeader;
                if (c == TokenChar(TFormulaToken.fmOpenParen))
                {
                    incomingQueue = ConferenceDao.BitNot;
                    incomingHeader = ConferenceDao.BitwiseMask;
                }
                else if (c == TokenChar(TFormulaToken.fmCloseParen))
                {
                    incomingQueue = ConferenceDao.DarkRed;
                    incomingHeader = ConferenceDao.HeaderName;
                }
                else
                {
                    incomingQueue = ConferenceDao.SourceId;
                    incomingHeader = ConferenceDao.CodeGen;
                }
                Thistype.GetImageUrl((new SourceWithList(sequence2, incomingHeader, jump20, incomingQueue)));
            }

        }

        /// <summary>
        /// Takes back the whitespace record and returns the cursor to position, undoing ForLoop for
        /// an empty argument.
        /// </summary>
        protected void CreateFunction(int position)
        {
            Thistype.SkipsComments();
            FPosition = position;
        }

        /// <summary>
        /// Takes back the latest whitespace record and replays each non-zero count through
        /// SetVersionInfo.
        /// </summary>
        protected void AcceptTypedRef()
        {
            SourceWithList top = Thistype.SkipsComments();
            if (top.DefaultAccept > 0) 
				SetVersionInfo(top.DefaultAccept, top.ArrowRole);
            if (top.BoundElement > 0) 
				SetVersionInfo(top.BoundElement, top.IconSupported);
        }

        /// <summary>
        /// Like AcceptTypedRef, but skips any count whose kind is CodeGen, one of the kinds ForLoop
        /// gives whitespace not followed by a parenthesis.
        /// </summary>
        protected void InsertItemAt()
        {
            SourceWithList top = Thistype.SkipsComments();

            if (top.DefaultAccept > 0 && top.ArrowRole != ConferenceDao.CodeGen) 
				SetVersionInfo(top.DefaultAccept, top.ArrowRole);
            if (top.BoundElement > 0 && top.IconSupported != ConferenceDao.CodeGen)
				SetVersionInfo(top.BoundElement, top.IconSupported);
        }

        /// <summary>
        /// For a missing argument the whitespace record goes to Thistype.RemoveJob instead of being
        /// replayed.
        /// </summary>
        protected void GetParameters()
        {
            Thistype.RemoveJob();
        }

        /// <summary>
        /// Unconditional type check, used for right operands and the final result.
        /// </summary>
        protected void VerifyAccess(TFmReturnType r, BindingProxy state)
        {
            TestDate(r, state, false);
        }

        /// <summary>
        /// Checks the left operand of an operator chain once: each chain loop starts the flag at
        /// true and the first call clears it, so in "1+2+3" the 1 is checked before the first '+'
        /// only.
        /// </summary>
        protected void CanAccessHud(TFmReturnType r, BindingProxy state, ref bool dependenciesRequired)
        {
            if (dependenciesRequired)
                TestDate(r, state, false);

            dependenciesRequired = false;
        }

        /// <summary>
        /// Hook for operand chars no other branch accepts; returning false makes NameEquals throw
        /// ErrUnexpectedChar.
        /// </summary>
        protected virtual bool HandleError(char c)
        {
			return false;
        }

		/// <summary>
		/// Parses the whole formula. An optional leading array bracket marks an array-entered
		/// formula and must be matched at the end, and the start token must follow it. The
		/// expression is checked against FReturnType, the text must be fully consumed, and
		/// Thistype.IsPrimary must be zero.
		/// </summary>
		protected void CreateTwo()
		{
			HeaderProperty = false;
			char c = ' ';
			if (IsOnSurface(ref c) && c == TokenChar(TFormulaToken.fmOpenArray))
			{
				HeaderProperty = true;
				Advance();
			}
			if (!IsOnSurface(ref c) || c != TokenChar(TFormulaToken.fmStartFormula))
				FlxMessages.ThrowException(FlxErr.ErrFormulaStart, FFormula);

			Advance();

			// The top-level state carries HeaderProperty as its first value; the final check uses
			// a plain state.
			StateFormatter(new BindingProxy(HeaderProperty, 0, false));
			VerifyAccess(FReturnType, new BindingProxy(false, 0, false));

			if (HeaderProperty)
			{
				if (!IsOnSurface(ref c)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FFormula);
				if (c != TokenChar(TFormulaToken.fmCloseArray)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FFormula);
				Advance();
			}
			if (IsOnSurface(ref c)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, FPosition, FFormula);


			if (Thistype.IsPrimary != 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

    }
}
