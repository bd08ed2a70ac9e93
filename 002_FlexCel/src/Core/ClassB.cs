/*
 * Parses spreadsheet formula text by recursive descent and reports each recognized piece through
 * abstract methods that a derived class implements. CreateNew checks the start token. TestElement
 * then descends through comparison, concatenation, additive, multiplicative, power, percent,
 * unary, union/range and intersection levels to SetRangeIL, which picks a parser for strings,
 * arrays, errors, numbers, names, functions, cells, sheets, external books and tables. All of
 * these share the text RadiusInt and the cursor ImATeapot: peeks never move the cursor, while
 * EmptyLine and Respond advance it. Whitespace skipped by Reverse is recorded in CallerInfo and
 * read back by MixinCall, GetMongoQuery or AddRight.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Security;

namespace FlexCel.Core
{
    /// <summary>
    /// Derived classes supply the abstract emitters that build the parsed result. The constructor
    /// starts the cursor at 0, and CreateNew does not reset it, so CreateNew parses from wherever
    /// ImATeapot stands.
    /// </summary>
    internal abstract class ClassB
    {
        /// <summary>
        /// The formula text being parsed; it is also the text attached to every parse error thrown
        /// below.
        /// </summary>
        protected readonly string RadiusInt;
        /// <summary>
        /// Upper limit for the cursor, taken from FlxConsts.Max_FormulaLen. EmptyLine and Respond
        /// throw ErrFormulaTooLong when ImATeapot reaches it, and SetCallCache passes it on to the
        /// R1C1 parser.
        /// </summary>
        protected int UnknownType;
        /// <summary>
        /// Cursor: index of the next unread character of RadiusInt. Backtracking code saves it in a
        /// local and writes it back when an attempt fails.
        /// </summary>
        protected int ImATeapot;
        /// <summary>
        /// Cached length of RadiusInt; any cursor value at or past it means the end of the input.
        /// </summary>
        private readonly int FIsAlias;
        /// <summary>
        /// Receives one record per Reverse call that reaches a following character. GetCallee in
        /// MixinCall, GetMongoQuery and AddRight reads records back, and CreateNew checks its
        /// JoinKeyword at the end.
        /// </summary>
        private readonly ScriptFixture CallerInfo = new ScriptFixture();

        /// <summary>
        /// Return type that CreateNew converts the whole formula to, through IndentLines, after the
        /// top expression is parsed.
        /// </summary>
        protected TFmReturnType CacheOrder;
        /// <summary>
        /// Obtained from the workbook in the constructor and null when there is no workbook;
        /// AddRepository returns -1 without it, so no name lookup succeeds through ReadTask.
        /// </summary>
        protected NancyFxSection CoClass;
        /// <summary>
        /// Set by CreateNew when the formula begins with fmOpenArray; a matching fmCloseArray is
        /// then required after the expression.
        /// </summary>
        internal bool SystemClass;

		/// <summary>
		/// Workbook the formula belongs to; may be null, and the checks for null guard only some of
		/// the name and function paths.
		/// </summary>
		[Borrower] protected ExcelFile ZeroTag;
        /// <summary>
        /// When false, QueueSASTest skips the CheckType, TestLightness and GenerateETag
        /// registration calls, but still emits HashElements with whatever index it holds.
        /// </summary>
        protected bool ColorOutHigh = true;
        /// <summary>
        /// Initial value of both absolute flags in GetTestFlow, before any fmAbsoluteRef character
        /// is read.
        /// </summary>
        protected bool Subtype;
        /// <summary>
        /// Mode flag that enables the _xlfn., _xlws., _xlpm. and _xlop. prefix handling, skips
        /// table existence checks and lets unknown functions and names through.
        /// </summary>
        protected bool PaymentDaoMock;
        /// <summary>
        /// Also lets an unknown but validly formed name pass in GetRawResponse instead of throwing
        /// ErrUnexpectedId.
        /// </summary>
        protected bool XrdsNamespace;
        
        protected bool Policy;
        /// <summary>
        /// Passed to ZeroTag.TrimLeft together with Policy; combined with PaymentDaoMock it also
        /// lets '!' start an operand in IsIndexValid.
        /// </summary>
        protected bool RegularExit;

        /// <summary>
        /// Sheet index passed to name lookups, CheckType and GetTableName.
        /// </summary>
        protected int JobGroup;

        /// <summary>
        /// True when the workbook uses R1C1 references; it switches GetTestFlow to SetCallCache and
        /// enables whole-row and whole-column areas from a single part.
        /// </summary>
        protected bool Margin;
        /// <summary>
        /// Row and column given to the R1C1 parser and, each plus one, to GetTableName in
        /// SetResetPeriod; the constructor does not set them, so they stay 0 unless a derived class
        /// assigns them.
        /// </summary>
        protected int AssemblyRefOS;
		protected int InternalIpJson;

        /// <summary>
        /// Emitters called as each construct is recognized; only OnPostVisiting and OnRowChanged
        /// return values that steer the parse.
        /// </summary>
        protected abstract void GetRegister(int GoBackToStart);
        protected abstract void SetupMessaging(double ImageId);
        protected abstract void MultipleDots(string QueryTimeout);
        protected abstract void TagType(bool DrawChart);
        protected abstract void GenProtoLight(TFlxFormulaErrorValue IsFiltering);
        protected abstract void HashElements(int DatabaseName);
        protected abstract void SkipShouldSkip(int IndentBlocks, int UncheckedToken);
        protected abstract void TestLightness(string ItemsSource, string ILRange);
        protected abstract void GetClientRule(int IsConditional, int ColorInLow, bool Decimal2, bool Remote);
        protected abstract void AddAwaiter();
        protected abstract void IsCopyComplete(int Optimisation, int CanShutdown, int SnapshotAge, int UniversalTime, bool HasRows, bool Formatters, bool ValueIUser, bool SourceFooValue);
        protected abstract void ReadOver(string PurgeStorage, int SecurePassword, int Projector, bool XriResolver, bool FolderSize);
        protected abstract void ObjectEquals(string TypeProperty);
        protected abstract void EndSetMetadata(string HasPublicKey, int AsyncState, int ImportsClauses, int IsExpando, int ExcludedDates, bool NestedDocument, bool HasGetHashCode, bool MyselfConst, bool HasScopes);
        protected abstract void LoadDefinition(int ResultType, string PROMPT, string IsShuttingDown);
        protected abstract void RemoveNodes(byte MagicDate, LeaseStatus OnExpression);
        protected abstract void IsNewLine();
        protected abstract void CreateOutRec(byte Posted);
        protected abstract void SetWhere(TOperator BindName);
        protected abstract void ScriptName(TFunctionSpec Func, byte FauxResultPath);
        protected abstract void SetIsChecked();
        protected abstract void Substitute5(object[,] RequestMessage);
        protected abstract void ForEach(string HasDefault);
        protected abstract void ComRelease(string MapFunction, bool IsManaged);
        protected abstract void TestExec(TFmReturnType NumberUpdated, TableHeap ParentGroup, bool OptionValues);
        protected abstract bool OnPostVisiting();
        protected abstract void IA64Module();
        protected abstract TFunctionSpec OnRowChanged(string AggregateType);

        /// <summary>
        /// Scope of lambda parameter names: WhenStarted asks it whether a name is a parameter, and
        /// AsNotFound opens and closes a level around every argument list.
        /// </summary>
        public CaseBlock CopyUnknownId = new CaseBlock();

		/// <summary>
		/// Footer may be null, leaving CoClass null and Margin false. Flags64 must not be null,
		/// because its Length is read at once. IsWarning becomes the sheet index JobGroup.
		/// </summary>
		protected ClassB(ExcelFile Footer, bool AuthorSummary, string Flags64, TFmReturnType FunctionToken, bool Params, int IsWarning)
		{
			UnknownType = FlxConsts.Max_FormulaLen;
			RadiusInt = Flags64;
			FIsAlias = RadiusInt.Length;
			ImATeapot = 0;

			CacheOrder = FunctionToken;
			ZeroTag = Footer;
			PaymentDaoMock = Params;
			JobGroup = IsWarning;

			CoClass = Footer == null ? null : Footer.IsUnresolved();
			if (Footer != null)
			{
				Margin = Footer.FormulaReferenceStyle == TReferenceStyle.R1C1;
			}
        }

        /// <summary>
        /// Maps a token to its single character, so every delimiter comparison in the parser goes
        /// through TFormulaMessages.
        /// </summary>
        internal static char MemberType(TFormulaToken Checkpoint)
        {
			return TFormulaMessages.TokenChar(Checkpoint);
        }

        internal static string ReadVariables(TFormulaToken NLogDir)
        {
			return TFormulaMessages.TokenString(NLogDir);
        }

        #region Basic Actions
        /// <summary>
        /// char.IsDigit accepts any Unicode decimal digit, not only '0' to '9'.
        /// </summary>
        private static bool Invariants(char EndLocation)
        {
            return char.IsDigit(EndLocation);
        }

        /// <summary>
        /// Feeds one character to the number recognizer kept in TypeClass. HasSecurity keeps the
        /// validity from before this character, so after GetRawResponse stops, it tells whether the
        /// text scanned so far looked like a number. While TextViewList is set, only a digit or '.'
        /// keeps the text valid; Specials counts dots, ArgType counts exponent letters and
        /// SkipCheck allows one sign right after an exponent. Example "1.5e-3": '.' makes Specials
        /// 1, 'e' makes ArgType 1, '-' is taken, digits pass. Once invalid, it only reports
        /// IsDigit.
        /// </summary>
        private static bool Route2(char LabelWidth, ref TypeClass Schedules)
        {
            Schedules.HasSecurity = Schedules.OverheadValid;

            if (!Schedules.OverheadValid)
                return Invariants(LabelWidth);

            if (Schedules.TextViewList && LabelWidth == '.')
            {
                Schedules.TextViewList = false; Schedules.Specials++; Schedules.SkipCheck = false; return true;
            }

            if (Invariants(LabelWidth))
            {
                Schedules.TextViewList = false; Schedules.SkipCheck = false; return true;
            }

            if (Schedules.TextViewList)
            {
                Schedules.OverheadValid = false; return false;
            }

            Schedules.TextViewList = false;
            if (LabelWidth == 'e' || LabelWidth == 'E')
            {
                Schedules.ArgType++; Schedules.SkipCheck = true;
                if (Schedules.ArgType > 1)
                {
                    Schedules.OverheadValid = false; return false;
                }
                else return true;
            }

            if (LabelWidth == '+' || LabelWidth == '-')
                if (Schedules.SkipCheck)
                {
                    Schedules.SkipCheck = false; return true;
                }

            if (LabelWidth == '.')
            {
                Schedules.Specials++;
                if (Schedules.Specials < 2)
                {
                    Schedules.SkipCheck = false; return true;
                }
            }

            Schedules.OverheadValid = false; return false;
        }

        /// <summary>
        /// Characters that can continue a name. ValidateCookie uses it to reject a cell reference
        /// glued to more name text, such as "A1B".
        /// </summary>
        private static bool RefType(char OptionOne)
        {
            return char.IsLetter(OptionOne) || OptionOne == '_' || OptionOne == '\\'; 
        }

        /// <summary>
        /// Like RefType but also accepts any character above 127; SetRangeIL uses it to decide that
        /// an operand starts a name.
        /// </summary>
        private static bool CSharpName(char OptionKeyword)
        {
            return char.IsLetter(OptionKeyword) || OptionKeyword == '_' || OptionKeyword == '\\' || OptionKeyword > (char)127; 
        }

        /// <summary>
        /// ASCII letters only, so column letters never include accented or other Unicode letters.
        /// </summary>
        private static bool SetRVA(char DeleteAllTasks)
        {
            return DeleteAllTasks >= 'A' && DeleteAllTasks <= 'Z' || DeleteAllTasks >= 'a' && DeleteAllTasks <= 'z';
        }

        /// <summary>
        /// One-based alphabet position: 'A' or 'a' gives 1 and 'Z' gives 26, which ParseValuePair
        /// uses as the base for column letters.
        /// </summary>
        private static int GetProcessId(char ImplAttributes)
        {
            return Char.ToUpperInvariant(ImplAttributes) - 'A' + 1;
        }

        /// <summary>
        /// Advances unconditionally, even past the end of the text, and throws as soon as the
        /// cursor reaches UnknownType.
        /// </summary>
        protected void EmptyLine()
        {
            ImATeapot++;
            if (ImATeapot >= UnknownType)
                FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, RadiusInt);
        }

        /// <summary>
        /// Same as EmptyLine but does nothing at the end of the input; used where the character to
        /// consume may be missing.
        /// </summary>
        protected void Respond()
        {
            if (ImATeapot >= FIsAlias)
                return;

            ImATeapot++;
            if (ImATeapot >= UnknownType)
                FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, RadiusInt);
        }

        /// <summary>
        /// Unparsed remainder of the formula, or an empty string once the cursor is at or past the
        /// end.
        /// </summary>
        public string PostField
        {
            get 
            {
                if (ImATeapot < FIsAlias)
                    return RadiusInt.Substring(ImATeapot);

                return string.Empty;
            }
        }

        /// <summary>
        /// Peeks the current character without moving. At the end it returns false and leaves
        /// Mirror untouched, which is why callers initialize the variable first.
        /// </summary>
        private bool UnscheduleJobs(ref char Mirror)
        {
            if (ImATeapot >= FIsAlias)
                return false;

            Mirror = RadiusInt[ImATeapot];
            return true;
        }

        /// <summary>
        /// Peeks one character past the cursor; ConstantType and AddDashes use it to recognize a
        /// doubled delimiter.
        /// </summary>
        private bool GetBlobIndex(ref char SerializeJson)
        {
            if (ImATeapot + 1 >= FIsAlias)
                return false;

            SerializeJson = RadiusInt[ImATeapot + 1];
            return true;
        }

        /// <summary>
        /// Peeks the first character that is not a space, CR or LF, without moving the cursor;
        /// Reverse is what actually skips that whitespace.
        /// </summary>
        private bool VerifyReplace(ref char AutoCreate)
        {
            int ProjectLen = ImATeapot;
            while (ProjectLen < FIsAlias && (RadiusInt[ProjectLen] == ' ' || RadiusInt[ProjectLen] == '\n' || RadiusInt[ProjectLen] == '\r'))
                ProjectLen++;

            if (ProjectLen >= FIsAlias)
                return false;

            AutoCreate = RadiusInt[ProjectLen];
            return true;
        }
        #endregion

        #region String Handling

        #region Constant Strings
        /// <summary>
        /// Reads a string literal delimited by the fmStr character, where a doubled delimiter
        /// inside stands for one. For example, with a quote as delimiter the text "a""b" yields
        /// a"b, which is passed to MultipleDots.
        /// </summary>
        private void ConstantType()
        {
            StringBuilder CmdKeyword = new StringBuilder();
            char Object2 = ' ';
            if (!UnscheduleJobs(ref Object2) || Object2 != MemberType(TFormulaToken.fmStr))
                FlxMessages.ThrowException(FlxErr.ErrNotAString, RadiusInt);

            EmptyLine();
            bool HasEcchi = false;

            do
            {
                // Each pass copies one ordinary character or one doubled delimiter; a lone
                // delimiter or the end of the text matches neither branch and ends the loop.
                HasEcchi = false;
                if (UnscheduleJobs(ref Object2) && Object2 != MemberType(TFormulaToken.fmStr))
                {
                    CmdKeyword.Append(Object2);
                    EmptyLine();
                    HasEcchi = true;
                    continue;
                }

                char FutureString = ' ';
                char ThirdChar = ' ';
                if (UnscheduleJobs(ref FutureString) && FutureString == MemberType(TFormulaToken.fmStr)
                    && GetBlobIndex(ref ThirdChar) && ThirdChar == MemberType(TFormulaToken.fmStr))
                {
                    CmdKeyword.Append(MemberType(TFormulaToken.fmStr));
                    EmptyLine();
                    EmptyLine();
                    HasEcchi = true;
                }

            } while (HasEcchi);

            // After the loop the cursor must be on the closing delimiter; reaching the end of the
            // text instead means the literal was never closed.
            if (!UnscheduleJobs(ref Object2))
                FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, RadiusInt);

            EmptyLine();
            MultipleDots(CmdKeyword.ToString());
        }
        #endregion

        #region Mud Strings
        /// <summary>
        /// Parses an operand that starts with a letter, digit or '.', scanning the longest run that
        /// GetMachine accepts, with at most one ':' so that "A1:B2" can be tried as a whole. The
        /// run is then tried, in order, as a function call, a sheet prefix, a cell or area, a table
        /// reference, a number, TRUE or FALSE, a lambda parameter and finally a defined name. The
        /// order matters: "A1" must become a cell before it could become a name.
        /// </summary>
        private void GetRawResponse(TableHeap LogOnProvider)
        {
            int AsBefore = ImATeapot;
            char RepairQuestion = ' ';
            int Suffix = -1;
            TypeClass ProgressEvent = TypeClass.IsHexDigit();
            while (UnscheduleJobs(ref RepairQuestion) && GetMachine(RepairQuestion, Suffix, ref ProgressEvent))
            {
                EmptyLine();
                // Suffix is the position just after the first colon; once it is set, GetMachine
                // rejects any later colon because LogLevel is no longer negative.
                if (RepairQuestion == ':')
                    Suffix = ImATeapot;
            }

            string ConnectedAdab = RadiusInt.Substring(AsBefore, ImATeapot - AsBefore);
            string UcsMask = ConnectedAdab.ToUpperInvariant();
            // Takes the text before the colon; the extra -1 drops the colon itself. Example:
            // "Name:X" at position 0 gives Suffix 5 and PkgString Substring(0, 4), which is
            // "Name".
            string PkgString = Suffix < 0 ? ConnectedAdab : RadiusInt.Substring(AsBefore, Suffix - AsBefore - 1);

			bool TestPress = UnscheduleJobs(ref RepairQuestion);
            
			// A call is recognized only when no colon was scanned, so "A:SUM(" is not read as a
			// function name.
			if (TestPress && Suffix < 0 && RepairQuestion == MemberType(TFormulaToken.fmOpenParen))
            {
                Test3438(LogOnProvider, ConnectedAdab, UcsMask);
                return;
            }

			if (TestPress && RepairQuestion == MemberType(TFormulaToken.fmExternalRef))
			{
				CanAccess(UcsMask, LogOnProvider);
				return;
			}

			// Re-parses the run from its start as a cell or area reference, restoring the cursor
			// if that fails.
			if (SetHandler(AsBefore)) return;

			if  (TestPress && RepairQuestion == MemberType(TFormulaToken.fmWorkbookOpen) && IsAsynchronous(ConnectedAdab))
			{
				JValueConvert(null, ConnectedAdab, LogOnProvider);
				return;
			}
			
			#region Expression type
			// HasSecurity only pre-filters; CloseDocument still parses the text and returns false
			// when parsing fails.
			if (ProgressEvent.HasSecurity)
			{
				if (CloseDocument(UcsMask)) return;
			}
			if (CStyleComment(UcsMask)) return;
            string TinyUrnSite = ConnectedAdab;
            // Lambda parameter names are checked only after numbers and booleans, so a parameter
            // cannot hide TRUE, FALSE or a numeric literal.
            if (WhenStarted(ref TinyUrnSite))
            {
                ForEach(TinyUrnSite);
                return;
            }
			#endregion

            
			// Moves the cursor back onto the colon so that Scavenge later treats it as the range
			// operator, and only the text before it is looked up as a name.
			if (Suffix >= 0)
			{
				ImATeapot = Suffix - 1;
				UcsMask = PkgString.ToUpperInvariant();
			}

			#region Named Range
		    bool BcFuture;
		    string UcsPkgString = TXlsNamedRange.GetCairoColor(PkgString, out BcFuture);
            if (ReadTask(UcsPkgString, JobGroup, true))
                return;

            bool HttpLint = TXlsNamedRange.IsValidRangeName(UcsMask, out BcFuture);
            // The BcFuture returned by GetCairoColor is overwritten here. The name throws when
            // unknown names are not allowed or it is not a valid range name, and in every case
            // where IsValidRangeName sets BcFuture.
            if ((!(PaymentDaoMock || ZeroTag != null && ZeroTag.AllowEnteringUnknownFunctionsAndNames || XrdsNamespace) || !HttpLint) | BcFuture)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, UcsMask, RadiusInt);

			// Reached only for an unknown name that was allowed; EndUndoGroup adds it to the
			// workbook before emitting it.
			EndUndoGroup(UcsPkgString);
			return;
			#endregion
        }

        /// <summary>
        /// True when TCellAddress does not reserve the text; this gates whether a following
        /// fmWorkbookOpen is read as a table reference.
        /// </summary>
        private static bool IsAsynchronous(string SubjectFormat)
        {
            return !TCellAddress.NameIsReserved(SubjectFormat);
        }

        /// <summary>
        /// Parses a call such as F(a)(b): the first name goes through WhenStarted or QueueSASTest,
        /// and each further parenthesized list is a call on the previous result, emitted with spec
        /// GetById(255) and one added to its argument count.
        /// </summary>
        private void Test3438(TableHeap SpaRoom4, string OperatorName, string Employees)
        {
            //First one cannot be a defined name, since defined names cannot be 3D.
            if (WhenStarted(ref OperatorName))
				ForEach(OperatorName);
            else
                QueueSASTest(null, Employees, OperatorName, SpaRoom4);

            char MemberId = ' ';
            while (UnscheduleJobs(ref MemberId) && MemberId == MemberType(TFormulaToken.fmOpenParen))
            {
                int SizeBits = 0;
                Reverse();
								AsNotFound(null, ref SizeBits, SpaRoom4.SwitchMode7(true));
                ScriptName(FunctionSpecTable.GetById(255), (byte)(SizeBits + 1));
            }
        }

        /// <summary>
        /// With PaymentDaoMock the answer rests only on the prefix: "_xlpm.x" becomes "x" and
        /// "_xlop.y" becomes "[y]", and the scope is not consulted. Otherwise
        /// CopyUnknownId.ReadScope decides and the name is left unchanged.
        /// </summary>
        private bool WhenStarted(ref string PrecedingQuery)
        {
            bool easPolicyRuleFailureEvent = PaymentDaoMock;
            if (easPolicyRuleFailureEvent)
            {
                if (PrecedingQuery.StartsWith("_xlpm.", StringComparison.OrdinalIgnoreCase))
                {
                    PrecedingQuery = PrecedingQuery.Substring(6);
                    return true;
                }
                if (PrecedingQuery.StartsWith("_xlop.", StringComparison.OrdinalIgnoreCase))
                {
                    PrecedingQuery = "[" + PrecedingQuery.Substring(6) + "]";
                    return true;
                }
                return false;
            }

            return CopyUnknownId.ReadScope(PrecedingQuery);
        }

        /// <summary>
        /// Reads a structured table reference: the bracketed body after the table name is copied
        /// with nesting tracked. It is emitted through LoadDefinition together with the external
        /// book index resolved from PreviousPage, or -1 without one.
        /// </summary>
        private void JValueConvert(string PreviousPage, string SensorType, TableHeap CommandResult)
        {
            // Table existence is checked only for the local workbook and outside PaymentDaoMock;
            // ZeroTag must be non-null here.
            if (!PaymentDaoMock && string.IsNullOrEmpty(PreviousPage) && !ZeroTag.HasTable(SensorType))
                FlxMessages.ThrowException(FlxErr.ErrInvalidTable, SensorType, ImATeapot, RadiusInt);

            StringBuilder Dump = new StringBuilder();
            char SecondString = ' ';
            if (!UnscheduleJobs(ref SecondString) || SecondString != MemberType(TFormulaToken.fmWorkbookOpen))
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, SecondString, ImATeapot, RadiusInt);

            // Bracket depth, starting at 1 for the opening bracket just matched. The loop stops
            // after the bracket that brings it back to 0 has been appended and consumed.
            int Yellow = 1;
            EmptyLine();
            while (UnscheduleJobs(ref SecondString) && Yellow > 0)
            {
                Dump.Append(SecondString);
                // A quote character escapes the next one: both are copied and the escaped
                // character is never counted as a bracket.
                if (SecondString == '\'')
                {
                    EmptyLine();
                    if (!UnscheduleJobs(ref SecondString))
                        FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, RadiusInt);
                    
                    Dump.Append(SecondString);
                    EmptyLine();
                    continue;
                }

                if (SecondString == MemberType(TFormulaToken.fmWorkbookOpen))
                    Yellow++;
                else if (SecondString == MemberType(TFormulaToken.fmWorkbookClose))
                    Yellow--;

                EmptyLine();
            }

            if (Yellow > 0)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, SecondString, ImATeapot, RadiusInt);

            // An empty copy or one not ending in the closing bracket means the input ended while
            // brackets were still open.
            if (Dump.Length < 1 || Dump[Dump.Length - 1] != MemberType(TFormulaToken.fmWorkbookClose))
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, SecondString, ImATeapot, RadiusInt);

            int SelectLogs = -1;
            if (PreviousPage != null)
            {
                bool Debug2;
                int FirstEnhancer;
                // TrimLeft turns the book text into an external index; its two other outputs are
                // discarded here.
                SelectLogs = ZeroTag.TrimLeft(PreviousPage, false, PaymentDaoMock, Policy, RegularExit, false, out Debug2, out FirstEnhancer);
            }

            LoadDefinition(SelectLogs, SensorType, Dump.ToString(0, Dump.Length - 1));
        }

        private void EndUndoGroup(string AddinManager)
        {
            int MonazatAddinIndex = ZeroTag.FromHsv(AddinManager, 0, 0);

			HashElements(MonazatAddinIndex);
        }

        /// <summary>
        /// Accepts one name character. Anything above 127 passes, and otherwise the character
        /// passes if the number recognizer accepts it or it is a name character, '$', '.', '?', or
        /// a ':' while LogLevel is still negative. Route2 runs first, so the number state advances
        /// even for characters accepted by the other rules.
        /// </summary>
        private static bool GetMachine(char CanRedo, int LogLevel, ref TypeClass LastIntent)
        {
            bool RefBool = Route2(CanRedo, ref LastIntent);
            if (CanRedo > 127)
                return true;

            if (!RefBool &&
                !RefType(CanRedo) && CanRedo != '$' && CanRedo != '.' && (CanRedo != ':' || LogLevel >= 0) && CanRedo != '?' && CanRedo != (char)1567)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies CaseBlock's first-character rule when TrueExpression is set, and its
        /// following-character rule otherwise.
        /// </summary>
        private static bool CtorTypes(char GetName, bool TrueExpression)
        {
            if (TrueExpression)
                return CaseBlock.BuildGraph(GetName);
            else
                return CaseBlock.LogHandler(GetName);
        }

        /// <summary>
        /// Checks that every fmStr inside an array string comes as a doubled pair, stepping by 2
        /// past each pair, then collapses the pairs. With a quote delimiter, a""b becomes a"b,
        /// while a"b throws ErrUnterminatedString.
        /// </summary>
        private static string LoadFunctions(string HasResources)
        {
            for (int RetentionOne = HasResources.IndexOf(MemberType(TFormulaToken.fmStr)); RetentionOne >= 0; RetentionOne = HasResources.IndexOf(MemberType(TFormulaToken.fmStr), RetentionOne + 2))
            {
                if (RetentionOne + 1 >= HasResources.Length || HasResources[RetentionOne + 1] != MemberType(TFormulaToken.fmStr))
                    FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, HasResources);
                
 				if (RetentionOne + 2 >= HasResources.Length)
					break;
            }

            return HasResources.Replace(ReadVariables(TFormulaToken.fmStr) + ReadVariables(TFormulaToken.fmStr), ReadVariables(TFormulaToken.fmStr)); //doble quotes in internal represetation are replaced by single ones.
        }

        /// <summary>
        /// Converts one trimmed array member, in this order, to a string, a boolean, an error value
        /// or a double; an empty member throws ErrEmptyArrayMember.
        /// </summary>
        private static object ScrollCanvas(string CallConcierge, string Manifest)
        {
            string S = CallConcierge.Trim();
            if (S.Length <= 0)
                FlxMessages.ThrowException(FlxErr.ErrEmptyArrayMember, Manifest);

            if (S[0] == MemberType(TFormulaToken.fmStr))
            {
                if (S.Length <= 1 || S[S.Length - 1] != MemberType(TFormulaToken.fmStr))
                    FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, S);

                return LoadFunctions(S.Substring(1, S.Length - 2));
            }

            if (string.Equals(S, ReadVariables(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(S, ReadVariables(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) return false;

            if (S[0] == MemberType(TFormulaToken.fmErrStart))
                return (TFlxFormulaErrorValue)TFormulaMessages.ForMember(S, true);

            double Pool;
            // Numbers use KVPair.FixUpOldFormat with the invariant culture; text it rejects throws
            // ErrInvalidArrayMember with the untrimmed member.
            if (!KVPair.FixUpOldFormat(S, CultureInfo.InvariantCulture, out Pool))
                FlxMessages.ThrowException(FlxErr.ErrInvalidArrayMember, CallConcierge, Manifest);

            return Pool;
        }

        /// <summary>
        /// Emits a numeric literal when the text starts with a digit or '.' and double.TryParse
        /// with NumberStyles.Any accepts it. Whole values from 0 to UInt16.MaxValue are converted
        /// through ushort before SetupMessaging; values such as 1.5 or 70000 are passed as parsed.
        /// Returns false without emitting anything when parsing fails.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool CloseDocument(string RootUrl)
        {
            if (RootUrl == null || RootUrl.Length < 1 || !Invariants(RootUrl[0]) && RootUrl[0] != '.')
                return false;

            double TmpValue = 0;
            if (!double.TryParse(RootUrl, NumberStyles.Any, CultureInfo.InvariantCulture, out TmpValue))
                return false;

            if (Math.Floor(TmpValue) == TmpValue && TmpValue <= UInt16.MaxValue && TmpValue >= 0)
            {
                ushort AvConfigFile = Convert.ToUInt16(TmpValue);
                SetupMessaging(AvConfigFile);
            }
            else
                SetupMessaging(TmpValue);

            return true;
        }
        #endregion
        #endregion

        #region Arrays
        /// <summary>
        /// Parses an array constant into a rectangular object[,]. Members are split at
        /// fmArrayColSep and fmArrayRowSep, and every row must have as many columns as the first.
        /// For example, two rows of two members give Rows 2, Cols 2, and four items placed row by
        /// row.
        /// </summary>
        private void AsFailed()
        {
			List<object> ArrayData = new List<object>();
			int Rows = 1;
			int Cols = 1;
			int Cols0 = 0;


			char Object2 = ' ';
			if (!UnscheduleJobs(ref Object2) || Object2 != MemberType(TFormulaToken.fmOpenArray))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Object2, ImATeapot, RadiusInt);

			StringBuilder Tok = new StringBuilder();
			EmptyLine();
			while (UnscheduleJobs(ref Object2) && Object2 != MemberType(TFormulaToken.fmCloseArray))
            {
                EmptyLine();
				// Cols0 is fixed by the first row separator; each later separator compares the
				// finished row against it.
				if (Object2 == MemberType(TFormulaToken.fmArrayRowSep))
				{
					if (Rows == 1)
						Cols0 = Cols;
					else if (Cols != Cols0)
						FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, RadiusInt);

					Rows++;
					Cols = 1;
					ArrayData.Add(ScrollCanvas(Tok.ToString(), RadiusInt));
					Tok.Length = 0;
					continue;
				}

				if (Object2 == MemberType(TFormulaToken.fmArrayColSep))
				{
					Cols++;
					ArrayData.Add(ScrollCanvas(Tok.ToString(), RadiusInt));
					Tok.Length = 0;
					continue;
				}

                // A string member is read whole by CreateSettings, so separators inside quotes do
                // not split it.
                if (Object2 == MemberType(TFormulaToken.fmStr))
                {
                    CreateSettings(Tok);
                    continue;
                }

				Tok.Append(Object2);
            }
            ArrayData.Add(ScrollCanvas(Tok.ToString(), RadiusInt));

			if (Rows > 1 && Cols0 != Cols)
				FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, RadiusInt);

			// Also catches a row that ends with too few members, since the flat list must hold
			// exactly Rows * Cols items.
			if (ArrayData.Count != Rows * Cols)
				FlxMessages.ThrowException(FlxErr.ErrArrayNotSquared, RadiusInt);

			// The loop stops either on fmCloseArray or at the end of the text; only the first case
			// has a character left to consume.
			if (!UnscheduleJobs(ref Object2))
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, RadiusInt);

			EmptyLine();

			object[,] ArrayItems = new object[Rows, Cols];
			int PrintPageSpecifics = 0;
			for (int ClosePopup = 0; ClosePopup < Rows; ClosePopup++)
			{
				for (int Period = 0; Period < Cols; Period++)
				{
					ArrayItems[ClosePopup, Period] = ArrayData[PrintPageSpecifics++];

				}
			}

			Substitute5(ArrayItems);
        }

        /// <summary>
        /// Reads a quoted array member after its opening quote has already been consumed. Only
        /// whitespace may come before the quote. The member is rebuilt as '"' plus its characters
        /// including the closing quote, with doubled quotes kept doubled, so that ScrollCanvas
        /// later recognizes it and LoadFunctions collapses the pairs.
        /// </summary>
        private void CreateSettings(StringBuilder AllocSize)
        {
            for (int NwButton = 0; NwButton < AllocSize.Length; NwButton++)
            {
                if (!Char.IsWhiteSpace(AllocSize[NwButton]))
                    FlxMessages.ThrowException(FlxErr.ErrInvalidArrayMember, AllocSize.ToString() + "\" ", RadiusInt);
            }
            AllocSize.Length = 0;
            AllocSize.Append('"');

            char CurrentChar = '\0';
            while (UnscheduleJobs(ref CurrentChar))
            {
                AllocSize.Append(CurrentChar);
                EmptyLine();
                // A quote followed by another quote is kept as a pair; a quote followed by any
                // other character ends the member, with the cursor left on that character.
                if (CurrentChar == MemberType(TFormulaToken.fmStr))
                {
                    char OtherChar = ' ';
                    if (UnscheduleJobs(ref OtherChar))
                    {
                        if (OtherChar == MemberType(TFormulaToken.fmStr))
                        {
                            AllocSize.Append(OtherChar);
                            EmptyLine();
                        }
                        else
                            return;
                    }
                }
            }

            // Reached when the text ends inside the member, including a closing quote that is the
            // very last character.
            FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, RadiusInt);
        }
        #endregion

        #region Exp

        #region Functions

        /// <summary>
        /// Parses an argument list after its opening parenthesis, counting arguments in CustomType
        /// and checking the final count against the spec's range. A CopyUnknownId level is opened
        /// around the list and closed in the finally block even when an error is thrown.
        /// </summary>
        private void AsNotFound(TFunctionSpec Func, ref int CustomType, TableHeap LeftExpression)
        {
            // Consumes the opening parenthesis; Respond tolerates an input that has already ended.
            Respond();

            char SpreadsheetType = ' ';
            bool Possibility = true;

			CopyUnknownId.TryReadNext();
			string Boom = "";
		    bool PropBag = false;
			string NextName = "";

		    try
		    {
                while (Possibility)
                {
                    bool IsLambda = false;
                    int StartOfExpression = ImATeapot;
                    // Once an argument position expects an array, KILLED stays true for the rest
                    // of this list.
                    if (!LeftExpression.KILLED && Func != null)
                        LeftExpression.KILLED = Func.TestGreyscale(CustomType) == TFmReturnType.Array;

					// Functions with TokenStoreData 612 or 613 may declare parameter names in
					// their arguments; with 613 only even positions can hold a name, because
					// LoadTestModule refuses odd ones.
					if (Func != null && (Func.TokenStoreData == 612 || Func.TokenStoreData == 613))
					{
						// NextName holds the text of an expression that sat in a name position;
						// any argument after it means that expression was not the final body, so
						// it is reported as an invalid parameter name.
						if (NextName != "") 
							FlxMessages.ThrowException(FlxErr.ErrInvalidLambdaParameterName, NextName, RadiusInt);

						string PossibleName;
						bool CheckFor1234 = Func.TokenStoreData == 613;
						if (LoadTestModule(CustomType, CheckFor1234, out PossibleName, ref PropBag))
						{
							IsLambda = true;
							// A pending name is registered with WasObserved only when the next
							// name or an expression in a name position arrives. With 613, a value
							// argument is therefore parsed before its own name is registered.
							if (Boom != "")
								CopyUnknownId.WasObserved(Boom, RadiusInt, PaymentDaoMock, Margin);

							Boom = PossibleName;
						}
						else
						{
							if (!CheckFor1234 || CustomType % 2 == 0)
							{
								if (Boom != "")
								{
									CopyUnknownId.WasObserved(Boom, RadiusInt, PaymentDaoMock, Margin); 
									Boom = "";
								}
							}

							TestElement(LeftExpression.OnDeleteLine());

							if (!CheckFor1234 || CustomType % 2 == 0)
								NextName = RadiusInt.Substring(StartOfExpression, ImATeapot - StartOfExpression);
						}
					}
					else
						TestElement(LeftExpression.OnDeleteLine());

					// Nothing was consumed, so the argument is empty. When it is the first
					// argument and is followed directly by ')', as in a call with no arguments,
					// CustomType is decremented so that the increment below leaves 0.
					if (ImATeapot == StartOfExpression) //Functions like NOW(), or PI()
					{
						Reverse();
						if (CustomType > 0 || (UnscheduleJobs(ref SpreadsheetType) && SpreadsheetType == MemberType(TFormulaToken.fmFunctionSep)))
						{
							HasIdentifier();
							SetIsChecked();
						}
						else
						{
							MixinCall();
							CustomType--;
						}
					}
					else
					{
						if (Func != null && !IsLambda) 
							TestExec(Func.TestGreyscale(CustomType), LeftExpression, Func.ParameterType);

						Reverse();
						GetMongoQuery();
					}

                    // After each argument only a separator or the closing parenthesis may follow;
                    // the closing parenthesis is left for the consumption after the loop.
                    if (UnscheduleJobs(ref SpreadsheetType))
                    {
                        if (SpreadsheetType == MemberType(TFormulaToken.fmFunctionSep))
                        {
                            EmptyLine();
                            if (!UnscheduleJobs(ref SpreadsheetType))
                                FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, RadiusInt);
                        }
                        else if (SpreadsheetType == MemberType(TFormulaToken.fmCloseParen))
                            Possibility = false;
                        else
                            FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, SpreadsheetType, ImATeapot, RadiusInt);
                    }
                    else
                        FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, RadiusInt);

                    CustomType++;
                }
            }
            finally
            {
				CopyUnknownId.IsBoolean();
            }

            if (!UnscheduleJobs(ref SpreadsheetType))
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, RadiusInt);

            EmptyLine();

            if (Func != null)
            {
                // Example: a spec with FullNameCache 1 and Denominator 3 accepts one to three
                // arguments, and four arguments throw ErrInvalidNumberOfParams.
                if (CustomType < Func.FullNameCache || CustomType > Func.Denominator)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidNumberOfParams, Func.FillShape, Func.FullNameCache, Func.Denominator, CustomType);
            }
        }

		/// <summary>
		/// Tries to read one lambda parameter declaration: optional whitespace, an optional '['
		/// (only when RotationZ is false), a name possibly carrying an _xlpm or _xlop prefix, the
		/// matching ']', and then the function separator. On any mismatch the cursor returns to
		/// StartIndex and false is returned, so the text is parsed as an ordinary argument. The
		/// separator itself is left for AsNotFound.
		/// </summary>
		private bool LoadTestModule(int VoiceName, bool RotationZ, out string IsAtSafePoint, ref bool Visibility)
		{
			IsAtSafePoint = "";
			if (RotationZ && VoiceName % 2 != 0) return false;

			int StartIndex = ImATeapot;
			char Dump = ' ';
			while (UnscheduleJobs(ref Dump) && char.IsWhiteSpace(Dump))
				EmptyLine();

			bool OptionalValue = false;
			int NameStart = ImATeapot;
			if (!RotationZ && UnscheduleJobs(ref Dump) && Dump == '[')
			{
				OptionalValue = true;
				EmptyLine();
				NameStart++;
			}
			while (UnscheduleJobs(ref Dump) && CtorTypes(Dump, ImATeapot == NameStart))
				EmptyLine();

			string Name = RadiusInt.Substring(NameStart, ImATeapot - NameStart);
			bool IsOptional = Name == "_xlop";
			if (IsOptional && OptionalValue)
				FlxMessages.ThrowException(FlxErr.ErrInvalidLambdaParameterName, "[" + Name, RadiusInt);

			// The EmptyLine skips the single character after the prefix before the real name is
			// read.
			if (Name == "_xlpm" || IsOptional)
			{
				EmptyLine();
				NameStart = ImATeapot;
				while (UnscheduleJobs(ref Dump) && CtorTypes(Dump, ImATeapot == NameStart))
					EmptyLine();

				Name = RadiusInt.Substring(NameStart, ImATeapot - NameStart);
			}

			if (OptionalValue)
			{
				if (UnscheduleJobs(ref Dump) && Dump == ']')
					EmptyLine();
				else
				{
					ImATeapot = StartIndex;
					return false;
				}
			}

			while (UnscheduleJobs(ref Dump) && char.IsWhiteSpace(Dump))
				EmptyLine();

			if (!UnscheduleJobs(ref Dump) || Dump != MemberType(TFormulaToken.fmFunctionSep))
			{
				ImATeapot = StartIndex;
				return false;
			}

			bool IsOptionalV1 = IsOptional || OptionalValue;
			ComRelease(Name, IsOptionalV1);
			IsAtSafePoint = Name;
			// Visibility remembers whether an optional parameter was seen; a required one after it
			// throws ErrRequiredLambdaParameterAfterOptional.
			if (Visibility && !IsOptionalV1)
				FlxMessages.ThrowException(FlxErr.ErrRequiredLambdaParameterAfterOptional, Name, RadiusInt);

			Visibility = IsOptionalV1;

			return true;
		}

        //This function can also handle UDFs with prefix. We can use this also for Names with prefix.
        //Non existent functions should produce a FlxErr.
        private void QueueSASTest(string QueueLimit, string ScheduledItems, string OptionalList, TableHeap Localities)
		{
			// Resolution order: built-in function, then a user-defined function found by WarnTest,
			// then, if allowed, an unknown name. QueueLimit is the external book text, or null for
			// a local call.
			int ClaimAmount = 0;
			int UsePageSum = 0;

            // Unknown functions are allowed in PaymentDaoMock, when the workbook permits them, or
            // when the name is a defined name on the active sheet or at index 0.
            bool Hilal = PaymentDaoMock || ZeroTag != null && ZeroTag.AllowEnteringUnknownFunctionsAndNames || GetDriveRoots(ScheduledItems);
            if (PaymentDaoMock)
            {
                if (ScheduledItems.StartsWith("_xlfn.", StringComparison.OrdinalIgnoreCase))
                {
                    ScheduledItems = ScheduledItems.Substring("_xlfn.".Length);

                    if (ScheduledItems.StartsWith("_xlws.", StringComparison.OrdinalIgnoreCase))
                    {
                        ScheduledItems = ScheduledItems.Substring("_xlws.".Length);
                    }
                }
                
            }

            TFunctionSpec Hwnd = OnRowChanged(ScheduledItems);
			
			// User-defined functions are looked up only with a workbook, and only when no built-in
			// spec matched.
			if (ZeroTag != null && Hwnd == null && !String.IsNullOrEmpty(ScheduledItems))
			{
				TextType NoteNodeID = ZeroTag.WarnTest(ScheduledItems);

			    if (NoteNodeID != null || Hilal)
				{
					TUserDefinedFunctionLocation Timestamp = TUserDefinedFunctionLocation.External;
					string NoteIndex = OptionalList;
					if (NoteNodeID != null)
					{
						NoteIndex = NoteNodeID.UndoGroupDepth.InternalName;
						Timestamp = NoteNodeID.FirstChild;
					}

					// An unknown allowed name is internal unless PaymentDaoMock is set and an
					// external book was given.
					if (Hilal && NoteNodeID == null)
                    {
                        if (!PaymentDaoMock || QueueLimit == null)
						    Timestamp = TUserDefinedFunctionLocation.Internal;
                    }

                    Hwnd = FunctionSpecTable.GetById(255);
                    int Msb = 0;
					int Strategy = 0;

                    if (Timestamp == TUserDefinedFunctionLocation.Internal)
                    {
                        if (ColorOutHigh)
                            ZeroTag.CheckType(NoteIndex, JobGroup, false, out Strategy);
                        HashElements(Strategy);
                    }
                    else
                    {
                        if (ColorOutHigh)
                            if (QueueLimit != null)
                            {
                                TestLightness(QueueLimit, NoteIndex);
                            }
                            else
                            {
                                ZeroTag.GenerateETag(NoteIndex, out Msb, out Strategy);
                                SkipShouldSkip(Msb, Strategy);
                            }
					}
				}

				// UsePageSum adds one to the emitted argument count for the name that
				// HashElements, TestLightness or SkipShouldSkip emitted before the arguments.
				UsePageSum = 1;
				Reverse();
			}

			// Also reached when no workbook is present and the name is not built in, because the
			// user-defined branch is skipped.
			if (Hwnd == null)
				FlxMessages.ThrowException(FlxErr.ErrFunctionNotFound, ScheduledItems, RadiusInt);

			// A built-in spec with TypeReference also registers its TotalLength name on the sheet
			// before its arguments are parsed.
			if (ColorOutHigh && Hwnd.TypeReference)
			{
				int SegmentIndex;
				ZeroTag.CheckType(Hwnd.TotalLength, JobGroup, true, out SegmentIndex);
			}

			AsNotFound(Hwnd, ref ClaimAmount, Localities.SwitchMode7(true));
			ScriptName(Hwnd, (byte)(ClaimAmount + UsePageSum));
        }

        /// <summary>
        /// True when the name is defined on the active sheet or at index 0; false without a
        /// workbook.
        /// </summary>
        private bool GetDriveRoots(string IsValueType)
		{
			if (ZeroTag == null)
				return false;

			return ZeroTag.FindNamedRange(IsValueType, ZeroTag.ActiveSheet) >= 0 || ZeroTag.FindNamedRange(IsValueType, 0) >= 0;
		}

        /// <summary>
        /// Emits TRUE or FALSE, compared without regard to case against the token strings.
        /// </summary>
        private bool CStyleComment(string OriginalEvent)
        {
            if (string.Equals(OriginalEvent, ReadVariables(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
            {
                TagType(true);
                return true;
            }

            if (string.Equals(OriginalEvent, ReadVariables(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
            {
                TagType(false);
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Used for one-character internal names; the character is consumed only when ReadTask
        /// found it.
        /// </summary>
        private void GetParentPanel(string Maximumspeed, int OwnerEmail)
        {
            if (ReadTask(Maximumspeed, OwnerEmail, true))
                Respond();
        }

        /// <summary>
        /// Emits the name's index through HashElements when AddRepository finds it, and reports
        /// whether it did.
        /// </summary>
        private bool ReadTask(string StateValue, int IncludeLinks, bool EqualsSign)
        {
			int NamedRangePos = AddRepository(StateValue, IncludeLinks, EqualsSign);
			if (NamedRangePos >= 0)
            {
				HashElements(NamedRangePos);
				return true;
            }

			return false;
        }

        protected int AddRepository(string SchedulerType, int IsVirtualCall, bool PrimaryKeySql)
		{
			if (CoClass == null)
				return -1;
			
			return CoClass.ArglistCall(SchedulerType, IsVirtualCall, PrimaryKeySql);
		}

		/// <summary>
		/// Compares the upper-cased text with every error string. An exact match returns that
		/// error, and MetaObject reports whether some error string still starts with the text,
		/// meaning more characters might still match.
		/// </summary>
		private static bool ChooseNamePart(string MaxLevel, ref TFlxFormulaErrorValue RoomType, ref bool MetaObject)
		{
			MaxLevel = MaxLevel.ToUpperInvariant();
			MetaObject = false;
			foreach (TFlxFormulaErrorValue ErrIndex in KVPair.EnumGetValues<TFlxFormulaErrorValue>())
			{
				string ErrString = TFormulaMessages.ErrString(ErrIndex);
				bool LikeErrString = MaxLevel.Length <= ErrString.Length && ErrString.StartsWith(MaxLevel, StringComparison.Ordinal);
                if (LikeErrString && MaxLevel.Length == ErrString.Length)
				{
					RoomType = ErrIndex;
					return true;
				}
                if (LikeErrString)
					MetaObject = true;
			}

			return false;
		}

		/// <summary>
		/// Reads an error literal by growing the text one character at a time until it equals an
		/// error string. It stops early as soon as no error string starts with the text, which then
		/// throws ErrUnexpectedId with the text read so far.
		/// </summary>
		private void WithSchedule()
		{
			int StartErr = ImATeapot;

			char Lalo = ' ';
			string UcsError = string.Empty;
			while (UnscheduleJobs(ref Lalo))
			{
				EmptyLine();
				UcsError = RadiusInt.Substring(StartErr, ImATeapot - StartErr).ToUpperInvariant();
				TFlxFormulaErrorValue Err = TFlxFormulaErrorValue.ErrNA;
				bool MoreMatches = false;
                if (ChooseNamePart(UcsError, ref Err, ref MoreMatches))
				{
					if (Err == TFlxFormulaErrorValue.ErrRef)
					{
						AddAwaiter(); //If we have a REF error, we will write the same error when it was originally written.
						return;
					}

					GenProtoLight(Err);
					return;
				}

				if (!MoreMatches)
					break; //if it is even one invalid char, we can stop.

			}

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, UcsError, RadiusInt);
		}

        /// <summary>
        /// Consumes characters while they follow the ErrRef string, returning true only when all of
        /// it matched; a partial match leaves the cursor partway through.
        /// </summary>
        private bool TestPassives()
        {
            char C = ' ';
            int j = 0;
            for (string S = TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef); UnscheduleJobs(ref C) && C == S[j]; j++)
            {
                EmptyLine();
                if (j >= S.Length - 1)
                    return true;
            }
            return false;
        }

		/// <summary>
		/// Reads one cell reference part. MemberNames receives the 1-based row and Attendees the
		/// 1-based column, CachedChunks and BookMeeting the row and column absolute flags, and
		/// OptionSet and ADouble report a missing column or row. InvalidScheme is set when the part
		/// is the ErrRef error text, in which case both numbers are -1.
		/// </summary>
		public void GetTestFlow(ref bool CachedChunks, ref bool BookMeeting, ref int MemberNames, ref int Attendees, out bool OptionSet, out bool ADouble, out bool InvalidScheme)
        {
            CachedChunks = Subtype;
            BookMeeting = Subtype;
            InvalidScheme = false;
			ADouble = true;
			OptionSet = true;

            char T = ' ';
            if (UnscheduleJobs(ref T) && T == MemberType(TFormulaToken.fmErrStart))
            {
                InvalidScheme = TestPassives();
                MemberNames = -1;
                Attendees = -1;
                OptionSet = false;
                ADouble = false;
                return;
            }
            

            if (Margin)
            {
                if (!SetCallCache(Subtype, ref CachedChunks, ref BookMeeting, out MemberNames, out Attendees, ref OptionSet, ref ADouble))
                {
                    MemberNames = -1;
                    Attendees = -1;                    
                    return;
                }
            }
            else
                ParseValuePair(ref CachedChunks, ref BookMeeting, out MemberNames, out Attendees, ref OptionSet, ref ADouble);   

            // A part without a row, as in a whole-column reference, gets its missing row marked
            // absolute; likewise a missing column.
            if (ADouble)
                CachedChunks = true;

            if (OptionSet)
                BookMeeting = true;

        }

        /// <summary>
        /// Delegates R1C1 parsing to TCellAddress.JRawValue, which moves ImATeapot directly and
        /// also receives AssemblyRefOS, InternalIpJson and the length limit.
        /// </summary>
        public bool SetCallCache(bool ShowSelection, ref bool ImageSource, ref bool CommitStamp, out int IconFile, out int QueryUrl, ref bool AfterRequest, ref bool DateTimeValue)
        {
            return TCellAddress.JRawValue(RadiusInt, ref ImATeapot, ShowSelection, AssemblyRefOS, InternalIpJson, ref ImageSource, ref CommitStamp, out IconFile, out QueryUrl, ref AfterRequest, ref DateTimeValue, UnknownType);
        }

		/// <summary>
		/// Parses an A1 part: an optional fmAbsoluteRef, column letters read in base 26, another
		/// optional fmAbsoluteRef, then row digits. Example "$C$12" gives column 3 and row 12 with
		/// both flags set, and "AB" gives 1*26+2 = 28. The Max_Columns+1 and Max_Rows+1 bounds stop
		/// the accumulation before it can overflow.
		/// </summary>
		private void ParseValuePair(ref bool IsSpecialName, ref bool QueryProtocol, out int ClassSize, out int TestString, ref bool FullNames, ref bool DefaultTitle)
		{
			char LastChar = ' ';

            if (UnscheduleJobs(ref LastChar) && LastChar == MemberType(TFormulaToken.fmAbsoluteRef))
            {
                QueryProtocol = true;
                EmptyLine();
            }

			TestString = 0;
			while (UnscheduleJobs(ref LastChar) && SetRVA(LastChar) && TestString <= FlxConsts.Max_Columns + 1)
            {
				FullNames = false;
                EmptyLine();
				TestString = TestString * GetProcessId('Z') + GetProcessId(LastChar);
            }
			
			// A leading absolute marker with no letters belonged to the row, as in "$1", so it is
			// moved from the column flag to the row flag.
			if (QueryProtocol && FullNames)
			{
				QueryProtocol = false;
				IsSpecialName = true;
			}
			else if (UnscheduleJobs(ref LastChar) && LastChar == MemberType(TFormulaToken.fmAbsoluteRef))
			{
				IsSpecialName = true;
				EmptyLine();
			}

            ClassSize = 0;
			while (UnscheduleJobs(ref LastChar) && Invariants(LastChar) && ClassSize <= FlxConsts.Max_Rows + 1)
            {
				DefaultTitle = false;
                EmptyLine();
				ClassSize = ClassSize * 10 + (LastChar - '0');
            }
        }

        private void AddSource(string EmptyContent, string RewriteHtml)
        {
            TestLightness(EmptyContent, RewriteHtml);
        }

        /// <summary>
        /// Scans a name run like GetRawResponse but with AnsiQuotes 0, so GetMachine rejects any
        /// ':'.
        /// </summary>
        private string ResetOptions()
        {
            int StartId = ImATeapot;
            char Lahat = ' ';
            int AnsiQuotes = 0;
            TypeClass Package = TypeClass.IsHexDigit();
            while (UnscheduleJobs(ref Lahat) && GetMachine(Lahat, AnsiQuotes, ref Package))
                EmptyLine();

            return RadiusInt.Substring(StartId, ImATeapot - StartId);
        }

        /// <summary>
        /// Returns a quoted name when the next character is fmSingleQuote and "" otherwise,
        /// consuming nothing in that case.
        /// </summary>
        private string AddSeparators()
        {
            char Program2 = ' ';
            if (!UnscheduleJobs(ref Program2)) 
                return "";  //pseudo error

            if (Program2 != MemberType(TFormulaToken.fmSingleQuote))
                return "";

            return AddDashes();
        }

        /// <summary>
        /// Parses what follows a sheet prefix. In order, it tries a function call, a ref error, an
        /// area, an R1C1 whole row or column, a table reference or named reference, and finally a
        /// single cell emitted through ReadOver with 0-based row and column.
        /// </summary>
        private void IsSassOrScss(string DeletedCount, TableHeap AllModes)
        {
            bool Implements = false;
            bool AbstractMethods = false;
            int UnknownIdentifier2 = 0;
            int ReverseDate = 0;
            bool Actualroot;
            bool Customprop;
            bool Theblackknightsays;

            int LogDestinationStart = ImATeapot;

            string DuplicateItem = ResetOptions();
            string ExitParams = DuplicateItem;
            // When no plain name was scanned, the text is read as a quoted name instead, and only
            // that form is used for AddSource.
            if (LogDestinationStart == ImATeapot)
                ExitParams = AddSeparators();

            string ExtendsList = DuplicateItem.ToUpperInvariant();
            int RangeStart = ImATeapot;

            char TokenThreeD = ' ';
            if (UnscheduleJobs(ref TokenThreeD) && TokenThreeD == MemberType(TFormulaToken.fmOpenParen))
            {
                QueueSASTest(DeletedCount, ExtendsList, DuplicateItem, AllModes);
                return;
            }
            // Rewinds so that GetTestFlow re-reads the same text as a reference.
            ImATeapot = LogDestinationStart;

            char ExpressionRange = ' ';
            GetTestFlow(ref Implements, ref AbstractMethods, ref UnknownIdentifier2, ref ReverseDate, out Actualroot, out Customprop, out Theblackknightsays);
            if (Theblackknightsays)
            {
                ObjectEquals(DeletedCount);
                return;
            }
            
            if (UnscheduleJobs(ref TokenThreeD) && TokenThreeD == MemberType(TFormulaToken.fmRangeSep) && IsInSection(DeletedCount, UnknownIdentifier2, ReverseDate, Implements, AbstractMethods, Actualroot, Customprop, -1))
                return;

			if ((Customprop || Actualroot) && Margin && Customprop != Actualroot)
			{
				int MinRowInd = Customprop ? 0 : UnknownIdentifier2 - 1;
				int MaxRowInd = Customprop ? FlxConsts.Max_Rows : UnknownIdentifier2 - 1;

				int MinColInd = Actualroot ? 0 : ReverseDate - 1;
				int MaxColInd = Actualroot ? FlxConsts.Max_Columns : ReverseDate - 1;


				EndSetMetadata(DeletedCount, MinRowInd, MaxRowInd, MinColInd, MaxColInd, Implements, Implements, AbstractMethods, AbstractMethods);
				return;
			}

            //If it is not a ref it has to be a function. This is used to support expressions like sheet1:sum(A1:B2)
            //All other cases that are checked below, don't make much sense.
			if ( UnknownIdentifier2 > FlxConsts.Max_Rows + 1 || UnknownIdentifier2 <= 0 || ReverseDate <= 0 || ReverseDate > FlxConsts.Max_Columns + 1
                || (UnscheduleJobs(ref ExpressionRange) && (RefType(ExpressionRange) || Invariants(ExpressionRange) || ExpressionRange  == '.')))
            {
                ImATeapot = RangeStart;
                if ((UnscheduleJobs(ref TokenThreeD) && TokenThreeD == MemberType(TFormulaToken.fmWorkbookOpen)) && IsAsynchronous(ExtendsList))
                {
                    JValueConvert(DeletedCount, DuplicateItem, AllModes);
                    return;
                }
				
                ImATeapot = RangeStart;
                AddSource(DeletedCount, ExitParams);
                return;
            }


            int MaxRow = UnknownIdentifier2 - 1;
            int MaxCol = ReverseDate - 1;

            ReadOver(DeletedCount, MaxRow, MaxCol, Implements, AbstractMethods);
        }

        /// <summary>
        /// Reads the second part of an area after ':' and emits it with the first, restoring the
        /// cursor and returning false when it does not form a valid area. The emitters receive
        /// first row, second row, first column and second column, all 0-based, then the matching
        /// absolute flags. Whole rows such as "1:3" get columns 1 to Max_Columns+1, and whole
        /// columns such as "A:C" get rows 1 to Max_Rows+1, before the 1-based bounds are checked.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private bool IsInSection(string BaseIdentifier, int IsComment, int ForceLogLevel, bool Passwd, bool Sources, bool IsSingleton, bool NewAction, int IsPolymorphic)
        {
            bool Cheer = false;
            bool Favourites = false;
            int ForceCount = 0;
            int CheckPeriod = 0;
            int StartOfExpression = ImATeapot;

            Respond(); //we have checked a ':' before calling this routine.
            bool A, B, C;
            GetTestFlow(ref Cheer, ref Favourites, ref ForceCount, ref CheckPeriod, out A, out B, out C);
            if (C)
            {
                ImATeapot = StartOfExpression;
                return false;
            }

            if (IsSingleton && A)
            {
                ForceLogLevel = 1;
                CheckPeriod = FlxConsts.Max_Columns + 1;
            }

            if (NewAction && B)
            {
                IsComment = 1;
                ForceCount = FlxConsts.Max_Rows + 1;
            }

			if ( ForceCount > FlxConsts.Max_Rows + 1 || ForceCount <= 0 || CheckPeriod <= 0 || CheckPeriod > FlxConsts.Max_Columns + 1
                || IsComment > FlxConsts.Max_Rows + 1 || IsComment <= 0 || ForceLogLevel <= 0 || ForceLogLevel > FlxConsts.Max_Columns + 1)
            {
                ImATeapot = StartOfExpression;
                return false;
            }

            int MaxRow = IsComment - 1;
            int MaxCol = ForceLogLevel - 1;
            int MinRow = ForceCount - 1;
            int MinCol = CheckPeriod - 1; 
            // IsPolymorphic limits the area to the scanned run; see ValidateCookie.
            if (ValidateCookie(IsPolymorphic))
            {
                if (BaseIdentifier != null)
                    EndSetMetadata(BaseIdentifier, MaxRow, MinRow, MaxCol, MinCol, Passwd, Cheer, Sources, Favourites);
                else
                    IsCopyComplete(MaxRow, MinRow, MaxCol, MinCol, Passwd, Cheer, Sources, Favourites);

                return true;
            }

            ImATeapot = StartOfExpression;
            return false;
        }

        /// <summary>
        /// Used by GetRawResponse: Updates is the start of the scanned run, and the old cursor
        /// becomes the limit ToStream must not pass without a ':'.
        /// </summary>
        private bool SetHandler(int Updates)
        {
            int Setup = ImATeapot;
            ImATeapot = Updates;
            if (!ToStream(Setup))
            {
                ImATeapot = Setup;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides whether a reference may end at the cursor. Past the limit, or without one (a
        /// negative value), the text must end or the next character must not be a name character or
        /// digit. Inside the limit only a following fmRangeSep is accepted, which leaves "A1:Name"
        /// as A1 followed by the range operator for Scavenge.
        /// </summary>
        private bool ValidateCookie(int Values1)
        {
            if (Values1 < 0 || ImATeapot >= Values1)
            {
                if (ImATeapot >= FIsAlias)
                    return true;

                return !RefType(RadiusInt[ImATeapot]) && !Invariants(RadiusInt[ImATeapot]);
            }

            if (ImATeapot < Values1 && RadiusInt[ImATeapot] == MemberType(TFormulaToken.fmRangeSep))
                return true;

            return false;
        }
        
        /// <summary>
        /// Handles an operand that starts with fmAbsoluteRef, which must be a reference; otherwise
        /// the consumed text is reported as an unexpected identifier.
        /// </summary>
        private void ResetEnum()
        {
            int RectangleLen = ImATeapot;
            if (!ToStream(-1))
            {
                string MarshalStr = RadiusInt.Substring(RectangleLen, ImATeapot - RectangleLen).ToUpperInvariant();
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, MarshalStr, RadiusInt);
            }
        }

        /// <summary>
        /// Parses a cell, area or R1C1 whole row or column at the cursor and emits it, returning
        /// false when the text does not end as a reference. A ref error is not expected here and
        /// raises ErrInternal. Without ':' a part missing its row or column fails; with ':'
        /// IsInSection tries the area first.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private bool ToStream(int IsUserDefined)
        {
            bool Cheer = false;
            bool Favourites = false;
            int ForceCount = 0;
            int CheckPeriod = 0;
            bool A, B, C;

            GetTestFlow(ref Cheer, ref Favourites, ref ForceCount, ref CheckPeriod, out A, out B, out C);
            if (C)          //pseudo error
                FlxMessages.ThrowException(FlxErr.ErrInternal);

            if (!A && !B)
            {
				if (ForceCount > FlxConsts.Max_Rows + 1 || ForceCount <= 0 || CheckPeriod <= 0 || CheckPeriod > FlxConsts.Max_Columns + 1)
                    return false;
            }

            char T = ' ';
			if (Margin && B != A)
			{
				if (ValidateCookie(IsUserDefined))
				{
					int MinRowInd = B ? 0 : ForceCount - 1;
					int MaxRowInd = B ? FlxConsts.Max_Rows : ForceCount - 1;

					int MinColInd = A ? 0 : CheckPeriod - 1;
					int MaxColInd = A ? FlxConsts.Max_Columns : CheckPeriod - 1;

					IsCopyComplete(MinRowInd, MaxRowInd, MinColInd, MaxColInd, Cheer, Cheer, Favourites, Favourites);
				}
			}
			else
			{
				bool ResultType = false;

				if (UnscheduleJobs(ref T) && T == MemberType(TFormulaToken.fmRangeSep))
				{
					ResultType = IsInSection(null, ForceCount, CheckPeriod, Cheer, Favourites, A, B, IsUserDefined);
				}

				if (!ResultType)
				{
					if (A || B) 
						return false;

					int MaxRow = ForceCount - 1;
					int MaxCol = CheckPeriod - 1;

					if (ValidateCookie(IsUserDefined))
						GetClientRule(MaxRow, MaxCol, Cheer, Favourites);
				}
			}

			return ValidateCookie(IsUserDefined);
        }

        /// <summary>
        /// Consumes the fmExternalRef after a sheet or book prefix and parses the reference that
        /// follows it.
        /// </summary>
        private void CanAccess(string MyChild, TableHeap Identifier)
        {
            char Deprecated = ' ';
            if (!UnscheduleJobs(ref Deprecated) || Deprecated != MemberType(TFormulaToken.fmExternalRef))
                            FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Deprecated, ImATeapot, RadiusInt);            
                            
            EmptyLine();

            IsSassOrScss(MyChild, Identifier);
        }

        /// <summary>
        /// Handles a quoted operand: with a following fmExternalRef it is a sheet prefix; otherwise
        /// the quoted text is passed to AddSource as a name with no sheet.
        /// </summary>
        private void GetAccountById(TableHeap FoldersPath)
        {
            string InputString = AddDashes();

            char Formula4 = ' ';
			if (!UnscheduleJobs(ref Formula4) || Formula4 != MemberType(TFormulaToken.fmExternalRef))
            {
				AddSource(string.Empty, InputString);
				return;
			}

            CanAccess(InputString, FoldersPath);
        }

        /// <summary>
        /// Reads fmSingleQuote-delimited text, where a doubled quote stands for one, so 'It''s'
        /// yields It's.
        /// </summary>
        private string AddDashes()
        {
            StringBuilder NonceStrength = new StringBuilder();
            char Program = ' ';
            char Dash = MemberType(TFormulaToken.fmSingleQuote);
            if (!UnscheduleJobs(ref Program) || Program != Dash)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Program, ImATeapot, RadiusInt);

            EmptyLine();
            bool RolloverExpirationOff = false;

            do
            {
                RolloverExpirationOff = false;
                if (UnscheduleJobs(ref Program) && Program != Dash)
                {
                    NonceStrength.Append(Program);
                    EmptyLine();
                    RolloverExpirationOff = true;
                    continue;
                }

                char MyCharacter = ' ';
                char CharOfId = ' ';
                if (UnscheduleJobs(ref MyCharacter) && MyCharacter == Dash && GetBlobIndex(ref CharOfId) && CharOfId == Dash)
                {
                    NonceStrength.Append(Dash);
                    EmptyLine();
                    EmptyLine();
                    RolloverExpirationOff = true;
                }
            } while (RolloverExpirationOff);

            if (!UnscheduleJobs(ref Program) || Program != Dash)
                FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, RadiusInt);

            EmptyLine();
            return NonceStrength.ToString();
        }

        /// <summary>
        /// Parses an operand starting with fmWorkbookOpen. The bracketed text, including nested
        /// brackets and both outer brackets, is kept. If no name character or fmExternalRef follows
        /// and SetResetPeriod finds a table, it is a table reference; otherwise the sheet name up
        /// to fmExternalRef is appended and the whole text is passed to CanAccess.
        /// </summary>
        private void NotExists(TableHeap Cursor)
        {
            StringBuilder DeleteTimeout = new StringBuilder();
            char Counter1 = ' ';
            int BodyStart = ImATeapot;
            char OpenSquare = MemberType(TFormulaToken.fmWorkbookOpen);
            if (!UnscheduleJobs(ref Counter1) || Counter1 != OpenSquare)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Counter1, ImATeapot, RadiusInt);

            EmptyLine();
            DeleteTimeout.Append(OpenSquare);
            char CloseSquare = MemberType(TFormulaToken.fmWorkbookClose);
            int YearLogDate = 0;

            // A closing bracket at depth 0 ends the loop without being consumed; the check after
            // the loop consumes it.
            while (UnscheduleJobs(ref Counter1))
            {
                if (Counter1 == CloseSquare)
                {
                    if (YearLogDate <= 0)
                        break;
                    
                    YearLogDate--;
                }

                if (Counter1 == OpenSquare) 
					YearLogDate++;

                DeleteTimeout.Append(Counter1);
                EmptyLine();
            }

            if (!UnscheduleJobs(ref Counter1) || Counter1 != CloseSquare)
                FlxMessages.ThrowException(FlxErr.ErrMissingSquareBracket, RadiusInt, BodyStart);

            EmptyLine();
            DeleteTimeout.Append(CloseSquare);

            OpenSquare = MemberType(TFormulaToken.fmExternalRef);
            if ((!UnscheduleJobs(ref Counter1) || !RefType(Counter1) && Counter1 != OpenSquare) && SetResetPeriod(DeleteTimeout))
                return;

            while (UnscheduleJobs(ref Counter1) && Counter1 != OpenSquare)
            {
                DeleteTimeout.Append(Counter1);
                EmptyLine();
            }

            if (!UnscheduleJobs(ref Counter1) || Counter1 != OpenSquare)
                FlxMessages.ThrowException(FlxErr.ErrInvalid3DRef, DeleteTimeout.ToString(), RadiusInt);

            CanAccess(DeleteTimeout.ToString(), Cursor);
        }

        /// <summary>
        /// Uses the table GetTableName returns for JobGroup and the 1-based AssemblyRefOS and
        /// InternalIpJson; the text is passed without its outer brackets.
        /// </summary>
        private bool SetResetPeriod(StringBuilder IconSize)
        {
            string Size = ZeroTag.GetTableName(JobGroup, AssemblyRefOS + 1, InternalIpJson + 1);
            if (!PaymentDaoMock && !ZeroTag.HasTable(Size))
                return false;

            LoadDefinition(-1, Size, IconSize.ToString().Substring(1, IconSize.Length - 2));
            return true;
        }

		/// <summary>
		/// Parses one operand, dispatching on its first non-whitespace character; reaching the end
		/// of the text throws ErrUnexpectedEof.
		/// </summary>
		private void SetRangeIL(TableHeap MessageCounter)
		{
			char Sphere = ' ';
			if (VerifyReplace(ref Sphere))
			{
				int StartSphere = ImATeapot;
				Reverse();

				// A parenthesized expression. Its result may itself be called, as in (expr)(args),
				// which is parsed like the calls in Test3438.
				if (Sphere == MemberType(TFormulaToken.fmOpenParen))
				{
					EmptyLine();
					TestElement(MessageCounter.SwitchMode7(false));
                    if (!VerifyReplace(ref Sphere) || Sphere != MemberType(TFormulaToken.fmCloseParen))
                        FlxMessages.ThrowException(FlxErr.ErrMissingParen, RadiusInt);
                    
                    Reverse();
					Respond();
					MixinCall();
					IsNewLine();

                    if (UnscheduleJobs(ref Sphere) && Sphere == '(') //named function.
                    {
                        int SelectionChanged = 0; 
						Reverse();
						AsNotFound(null, ref SelectionChanged, MessageCounter.SwitchMode7(true));
						ScriptName(FunctionSpecTable.GetById(255), (byte)(SelectionChanged + 1));
                        return;
                    }
				}
				else if (Sphere == MemberType(TFormulaToken.fmStr))
				{
					ConstantType();
				}
				else if (Sphere == MemberType(TFormulaToken.fmOpenArray)) //Array
				{
					AsFailed();
				}
                else if (Sphere == MemberType(TFormulaToken.fmErrStart))
                {
					WithSchedule();
                }
                else if (CSharpName(Sphere) || Invariants(Sphere) || Sphere == '.' || IsIndexValid(Sphere))
				{
					GetRawResponse(MessageCounter);
				}
				else if (Sphere == MemberType(TFormulaToken.fmAbsoluteRef))
				{
					ResetEnum();
				}
				else if (Sphere == MemberType(TFormulaToken.fmSingleQuote))
				{
					GetAccountById(MessageCounter);
				}
                else if (Sphere == MemberType(TFormulaToken.fmWorkbookOpen))
				{
                    NotExists(MessageCounter);
				}
				else if (ArrayListTest(Sphere))
				{
					GetParentPanel(Convert.ToString(Sphere, CultureInfo.InvariantCulture), JobGroup);
				}
				else
				{
					// An empty argument before ')' or the function separator is accepted only
					// where NWButton is set and the previous character is '(' or a separator;
					// AddRight then discards the Reverse record and restores the cursor so
					// AsNotFound sees an empty argument.
					if (MessageCounter.NWButton)
					{
						if (Sphere == MemberType(TFormulaToken.fmCloseParen) || Sphere == MemberType(TFormulaToken.fmFunctionSep))
						{
							//An argument was a missing, which can be ok, since we support "a,,b". But 
							//we only support it in the case of an operator like AND or OR or if it is an argument.
							if (GenerateCode(StartSphere))
							{
								AddRight(StartSphere);
								return;
							}
						}
					}

					// CloseSocket lets a derived class accept further operand characters; the
					// error position here is one past the cursor.
					if (!CloseSocket(Sphere))
						FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Sphere, ImATeapot + 1, RadiusInt);
				}
			}
            else
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, RadiusInt);
		}

        /// <summary>
        /// Looks at the character before the given position; positions 0 and 1 are never treated as
        /// following '(' or a separator.
        /// </summary>
        private bool GenerateCode(int Emptyweight)
        {
            if (Emptyweight <= 1) return false;

            return RadiusInt[Emptyweight - 1] == MemberType(TFormulaToken.fmOpenParen) ||
                RadiusInt[Emptyweight - 1] == MemberType(TFormulaToken.fmFunctionSep);
        }

        private bool IsIndexValid(char AppInfo)
        {
            return RegularExit && PaymentDaoMock && AppInfo == '!';
        }

		/// <summary>
		/// True when the character, cast to InternalNameRange, is a defined value of that enum.
		/// </summary>
		private static bool ArrayListTest(char DownloadedPath)
		{
			return KVPair.EnumIsDefined<InternalNameRange>((InternalNameRange)DownloadedPath);
		}

		/// <summary>
		/// Peeks whether the next non-whitespace character can start an operand.
		/// </summary>
		private bool TransferTo()
		{
			char S = ' ';
			if (!VerifyReplace(ref S))
				return false;

			return CSharpName(S) || Invariants(S) || S == MemberType(TFormulaToken.fmErrStart) || S == MemberType(TFormulaToken.fmSingleQuote) || S == MemberType(TFormulaToken.fmOpenParen) || S == MemberType(TFormulaToken.fmWorkbookOpen) || S == MemberType(TFormulaToken.fmAbsoluteRef);
		}

		/// <summary>
		/// Intersection is recognized only when the raw current character is fmIntersect,
		/// OnPostVisiting agrees and an operand follows; IA64Module runs only after all three
		/// checks pass.
		/// </summary>
		private bool AddPropertyMap()
		{
			char S = 'x';
			if (!UnscheduleJobs(ref S)) return false;
			if (S != MemberType(TFormulaToken.fmIntersect)) return false;
			if (!OnPostVisiting()) return false;
			if (!TransferTo()) return false;
			IA64Module();
			return true;
		}


        /// <summary>
        /// Intersection level: operands joined by the intersection token, each pair emitted with
        /// CreateOutRec(15). VerifyReplace only ensures non-whitespace text remains, while
        /// AddPropertyMap inspects the unskipped character.
        /// </summary>
        private void FlushTest(TableHeap ViewType)
        {
            SetRangeIL(ViewType);

            char Files = ' ';
            bool FileList = true;
            while (VerifyReplace(ref Files) && AddPropertyMap())
            {
                CastValid(TFmReturnType.Ref, ViewType, ref FileList);
                EmptyLine();
                Reverse();
                SetRangeIL(ViewType);
				IndentLines(TFmReturnType.Ref, ViewType);
				CreateOutRec(15);
            }
        }
		/// <summary>
		/// Union and range level: fmRangeSep is always taken, but fmUnion only when NWButton is
		/// false. Pairs are emitted with CreateOutRec(16) for union and CreateOutRec(17) for a
		/// range.
		/// </summary>
		private void Scavenge(TableHeap DeleteRole)
        {
			FlushTest(DeleteRole);

            char Entered2 = ' ';
            bool Valid = true;
			while (VerifyReplace(ref Entered2) && ((Entered2 == MemberType(TFormulaToken.fmUnion) && !DeleteRole.NWButton) || Entered2 == MemberType(TFormulaToken.fmRangeSep)))
            {
                CastValid(TFmReturnType.Ref, DeleteRole, ref Valid);

                Reverse();
                Respond();
                if (!OnPostVisiting())
                    FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Entered2, ImATeapot, RadiusInt);

                IA64Module();
				FlushTest(DeleteRole);
				IndentLines(TFmReturnType.Ref, DeleteRole);
                if (!OnPostVisiting())
                    FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Entered2, ImATeapot, RadiusInt);

                IA64Module();
                byte DonorObjects = 0;
                if (Entered2 == MemberType(TFormulaToken.fmUnion))
                    DonorObjects = 16;
                else
                    DonorObjects = 17;

                CreateOutRec(DonorObjects);
            }

        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private void CheckName(TableHeap ArrivalTime)
		{
			StringBuilder Entered1 = null;
			char Completion = ' ';
			while (VerifyReplace(ref Completion) && (Completion == MemberType(TFormulaToken.fmMinus) || Completion == MemberType(TFormulaToken.fmPlus)))
			{
                Reverse();
                EmptyLine();
				if (Entered1 == null)
					Entered1 = new StringBuilder();
			
				Entered1.Append(Completion);
			}
			Scavenge(ArrivalTime);

			if (Entered1 != null)
			{
				IndentLines(TFmReturnType.Value, ArrivalTime);
				for (int Interpreters = Entered1.Length - 1; Interpreters >= 0; Interpreters--)
				{
					if (Entered1[Interpreters] == MemberType(TFormulaToken.fmMinus))
						SetWhere(TOperator.Neg);
					else
						SetWhere(TOperator.UPlus);
				}
			}
		}

		/// <summary>
		/// Postfix percent, repeatable, so "50%%" emits Percent twice after the value.
		/// </summary>
		private void RegexRange(TableHeap StatsPeriodSec)
        {
			CheckName(StatsPeriodSec);
            char Shortages = ' ';
            bool Package3 = true;
            while (VerifyReplace(ref Shortages) && Shortages == MemberType(TFormulaToken.fmPercent))
            {
                CastValid(TFmReturnType.Value, StatsPeriodSec, ref Package3);

                Reverse();
                EmptyLine();
                SetWhere(TOperator.Percent);
            }
        }

		/// <summary>
		/// Power level; the loop makes it left associative, so "2^3^2" is (2^3)^2.
		/// </summary>
		private void MyThread(TableHeap ValueUser)
		{
			RegexRange(ValueUser);
			char Package4 = ' ';
			bool Package5 = true;
			while (VerifyReplace(ref Package4) && Package4 == MemberType(TFormulaToken.fmPower))
			{
				CastValid(TFmReturnType.Value, ValueUser, ref Package5);

				Reverse();
				EmptyLine();
				RegexRange(ValueUser);
				IndentLines(TFmReturnType.Value, ValueUser);
				SetWhere(TOperator.Power);
			}
		}

		/// <summary>
		/// Multiplication and division level, left associative.
		/// </summary>
		private void SetCultureInfo(TableHeap IsZeroInteger)
		{
			char Package6 = ' ';
			MyThread(IsZeroInteger);
			bool Package7 = true;
			while (VerifyReplace(ref Package6) && (Package6 == MemberType(TFormulaToken.fmMul) || Package6 == MemberType(TFormulaToken.fmDiv)))
			{
				CastValid(TFmReturnType.Value, IsZeroInteger, ref Package7);

				Reverse();
				EmptyLine();
				MyThread(IsZeroInteger);
				IndentLines(TFmReturnType.Value, IsZeroInteger);
				if (Package6 == MemberType(TFormulaToken.fmMul))
					SetWhere(TOperator.Mul);
				else
					SetWhere(TOperator.Div);
			}
		}

		/// <summary>
		/// Addition and subtraction level, left associative.
		/// </summary>
		private void ForProperty(TableHeap Wanted)
		{
			char Starttab = ' ';
			SetCultureInfo(Wanted);
			bool Package9 = true;
			while (VerifyReplace(ref Starttab) && (Starttab == MemberType(TFormulaToken.fmPlus) || Starttab == MemberType(TFormulaToken.fmMinus)))
			{
				CastValid(TFmReturnType.Value, Wanted, ref Package9);

				Reverse();
				EmptyLine();
				SetCultureInfo(Wanted);
				IndentLines(TFmReturnType.Value, Wanted);
				if (Starttab == MemberType(TFormulaToken.fmPlus))
					SetWhere(TOperator.Add);
				else
					SetWhere(TOperator.Sub);
			}
		}

		/// <summary>
		/// Concatenation level, above the arithmetic levels in the call chain.
		/// </summary>
		private void PrependTime(TableHeap InstanceCache)
        {
			char Col = ' ';
            ForProperty(InstanceCache);
            bool Package9 = true;
			while (VerifyReplace(ref Col) && Col == MemberType(TFormulaToken.fmAnd))
            {
                CastValid(TFmReturnType.Value, InstanceCache, ref Package9);

                Reverse();
                EmptyLine();
                ForProperty(InstanceCache);
				IndentLines(TFmReturnType.Value, InstanceCache);
                SetWhere(TOperator.Concat);
            }
        }

        /// <summary>
        /// Reads a comparison operator, consuming it itself. Two characters are combined only when
        /// they spell fmGE, fmLE or fmNE; otherwise just the first character is used and the second
        /// is left for the next operand.
        /// </summary>
        private bool DumpObject(ref TOperator Counter7)
        {
            char Package10 = ' ';
            bool Counter2 = VerifyReplace(ref Package10) && (Package10 == MemberType(TFormulaToken.fmEQ) || Package10 == MemberType(TFormulaToken.fmLT) || Package10 == MemberType(TFormulaToken.fmGT));
            if (Counter2)
            {
                bool Counter6 = true;
                Reverse();
                EmptyLine();
                char Package11 = ' ';
                if (UnscheduleJobs(ref Package11))
                {
                    if (Package11 == MemberType(TFormulaToken.fmEQ) || Package11 == MemberType(TFormulaToken.fmGT))
                    {
                        string UcsExternalName = Package10.ToString() + Package11.ToString();
                        Counter6 = false;
                        if (string.Equals(UcsExternalName, ReadVariables(TFormulaToken.fmGE), StringComparison.Ordinal))
                        {
                            EmptyLine();
                            Counter7 = TOperator.GE;
                        }
                        else if (string.Equals(UcsExternalName, ReadVariables(TFormulaToken.fmLE), StringComparison.Ordinal))
                        {
                            EmptyLine();
                            Counter7 = TOperator.LE;
                        }
                        else if (string.Equals(UcsExternalName, ReadVariables(TFormulaToken.fmNE), StringComparison.Ordinal))
                        {
                            EmptyLine();
                            Counter7 = TOperator.NE;
                        }
                        else
                            Counter6 = true;
                    }
                }

                if (Counter6)
                {
                    if (Package10 == MemberType(TFormulaToken.fmEQ))
                    {
                        Counter7 = TOperator.EQ;
                        return Counter2;
                    }
                    if (Package10 == MemberType(TFormulaToken.fmLT))
                    {
                        Counter7 = TOperator.LT;
                        return Counter2;
                    }
                    if (Package10 == MemberType(TFormulaToken.fmGT))
                    {
                        Counter7 = TOperator.GT;
                        return Counter2;
                    }
                    
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                }
            }
            return Counter2;
        }

		/// <summary>
		/// Comparison level, the top of the expression chain; the left operand is converted only
		/// once, through the Namespace flag in CastValid.
		/// </summary>
		private void SetFields(TableHeap MarkerType)
		{
			char Namespaceprefix = ' ';
			TOperator Namespaceuri = TOperator.Nop;
			PrependTime(MarkerType);
			bool Namespace = true;
			while (VerifyReplace(ref Namespaceprefix) && DumpObject(ref Namespaceuri))
			{
				CastValid(TFmReturnType.Value, MarkerType, ref Namespace);

				PrependTime(MarkerType);
				IndentLines(TFmReturnType.Value, MarkerType);
				SetWhere(Namespaceuri);
			}
		}

		/// <summary>
		/// Entry point for any full expression, including each function argument and parenthesized
		/// group.
		/// </summary>
		private void TestElement(TableHeap TokenGenerator)
        {
			SetFields(TokenGenerator);
        }
        #endregion

        #region Queue
        /// <summary>
        /// Counts spaces into PersistCommit, capped at 255, and returns the first non-space
        /// character in Iteration.
        /// </summary>
        private void IsAccessor(ref byte PersistCommit, out char Iteration)
        {
            Iteration = 'x';
            while (UnscheduleJobs(ref Iteration) && Iteration == ' ')
            {
                EmptyLine();
                if (PersistCommit < 255)
                    PersistCommit++;
            }
        }

        /// <summary>
        /// Resets CallMethod and counts line breaks into EmailPrompt, capped at 255; "\r\n" counts
        /// once because an '\n' right after '\r' is not counted.
        /// </summary>
        private void SetEntryPoint(ref byte CallMethod, ref byte EmailPrompt, out char TypeArguments)
        {
            CallMethod = 0;
            TypeArguments = 'x';
            char LastChar = TypeArguments;
            while (UnscheduleJobs(ref TypeArguments) && (TypeArguments == '\n' || TypeArguments == '\r'))
            {
                EmptyLine();
                if (EmailPrompt < 255)
                {
                    if (TypeArguments == '\r' || LastChar != '\r')
                        EmailPrompt++;
                }
                LastChar = TypeArguments;
            }
        }

        /// <summary>
        /// Skips whitespace and records it in CallerInfo. SetEntryPoint receives the locals
        /// swapped, so ChangeCalled accumulates line breaks and EmailPrompt keeps only the spaces
        /// after the last break. Example "  \r\n   x" gives ChangeCalled 1 and EmailPrompt 3.
        /// Nothing is recorded at the end of the text, Transaction is recorded when there was no
        /// whitespace, and otherwise the kinds depend on whether the next character is fmOpenParen,
        /// fmCloseParen or anything else.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "NewObject")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        [SuppressMessage("Microsoft.Naming", "CA1719:ParameterNamesShouldNotMatchMemberNames", MessageId = "1")]
        protected void Reverse()
        {
            char Middle = 'x';
            byte ChangeCalled = 0;
            byte EmailPrompt = 0;
            do
            {
                SetEntryPoint(ref EmailPrompt, ref ChangeCalled, out Middle);
                IsAccessor(ref EmailPrompt, out Middle);

            } while (Middle == '\n' || Middle == '\r');

            if (ImATeapot < FIsAlias)
            {
                Middle = RadiusInt[ImATeapot];
                if (EmailPrompt == 0 && ChangeCalled == 0)
                {
                    CallerInfo.GetTypeKind(MvxAppStart.Transaction);
                    return;
                }

                LeaseStatus Provide;
                LeaseStatus InlineArg;

                if (Middle == MemberType(TFormulaToken.fmOpenParen))
                {
                    InlineArg = LeaseStatus.FloatRect;
                    Provide = LeaseStatus.Access;
                }
                else if (Middle == MemberType(TFormulaToken.fmCloseParen))
                {
                    InlineArg = LeaseStatus.Defines;
                    Provide = LeaseStatus.InlineArg;
                }
                else
                {
                    InlineArg = LeaseStatus.StringField3;
                    Provide = LeaseStatus.CanSetText;
                }

                CallerInfo.GetTypeKind(new MvxAppStart(ChangeCalled, Provide, EmailPrompt, InlineArg));
            }
        }

        /// <summary>
        /// Discards one CallerInfo record and moves the cursor back to the given position.
        /// </summary>
        protected void AddRight(int NonceStrength)
        {
            CallerInfo.GetCallee();
            ImATeapot = NonceStrength;
        }

        /// <summary>
        /// Takes one record and emits both of its whitespace counts, whatever their kinds.
        /// </summary>
        protected void MixinCall()
        {
            MvxAppStart Value = CallerInfo.GetCallee();
            if (Value.SetHeaders > 0)
                RemoveNodes(Value.SetHeaders, Value.AvailableBytes);
            if (Value.PopupWidth > 0)
                RemoveNodes(Value.PopupWidth, Value.SeqRange4);
        }

        /// <summary>
        /// Like MixinCall, but skips a count whose kind is CanSetText or the default LeaseStatus.
        /// </summary>
        protected void GetMongoQuery()
        {
            MvxAppStart Value = CallerInfo.GetCallee();
            if (Value.SetHeaders > 0 && Value.AvailableBytes != LeaseStatus.CanSetText)
                RemoveNodes(Value.SetHeaders, Value.AvailableBytes);
            if (Value.PopupWidth > 0 && Value.SeqRange4 != default(LeaseStatus))
                RemoveNodes(Value.PopupWidth, Value.SeqRange4);
        }

        protected void HasIdentifier()
        {
            CallerInfo.HandleEsc();
        }

		/// <summary>
		/// Converts the operand just parsed to the given type; binary operators call it on their
		/// right operand.
		/// </summary>
		protected void IndentLines(TFmReturnType FirstSegment, TableHeap OptionType)
        {
			TestExec(FirstSegment, OptionType, false);
        }
		
		/// <summary>
		/// Converts a left operand only while the flag is still true and then clears it, so a chain
		/// such as a+b+c converts only a.
		/// </summary>
		protected void CastValid(TFmReturnType TheBool2, TableHeap WrappedObject, ref bool Values2)
		{
			if (Values2)
				TestExec(TheBool2, WrappedObject, false);

			Values2 = false;
		}
        #endregion

        /// <summary>
        /// Hook for derived classes to accept an operand character that SetRangeIL does not
        /// recognize; returning false makes SetRangeIL throw.
        /// </summary>
        protected virtual bool CloseSocket(char Issued)
        {
            return false;
        }

        /// <summary>
        /// Parses a whole formula: an optional fmOpenArray marking an array formula, the required
        /// fmStartFormula, one expression converted to CacheOrder, and the matching fmCloseArray
        /// when needed. Any leftover character throws, and a nonzero CallerInfo.JoinKeyword
        /// afterwards raises ErrInternal.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "base")]
		protected void CreateNew()
		{
			SystemClass = false;

			char SpecialTest = ' ';
			if (UnscheduleJobs(ref SpecialTest) && SpecialTest == MemberType(TFormulaToken.fmOpenArray))
			{
				SystemClass = true;
				EmptyLine();
			}


			if (!UnscheduleJobs(ref SpecialTest) || SpecialTest != MemberType(TFormulaToken.fmStartFormula))
				FlxMessages.ThrowException(FlxErr.ErrFormulaStart, RadiusInt);

			EmptyLine();
			TestElement(new TableHeap(SystemClass, 0, false));
			IndentLines(CacheOrder, new TableHeap(false, 0, false));

			if (SystemClass)
			{
				if (!UnscheduleJobs(ref SpecialTest)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, RadiusInt);
				if (SpecialTest != MemberType(TFormulaToken.fmCloseArray)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, RadiusInt);
				EmptyLine();
			}

			if (UnscheduleJobs(ref SpecialTest))			
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, SpecialTest, ImATeapot, RadiusInt);

		    if (CallerInfo.JoinKeyword != 0)
			    FlxMessages.ThrowException(FlxErr.ErrInternal);
		}
		
    }
}
