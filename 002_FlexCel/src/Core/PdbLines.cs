/*
 * Evaluation helpers shared by formula-function tokens that take a fixed number of arguments. Each
 * subclass holds that count and evaluates against a token list, cell context, evaluation state and
 * ConvCast. Static helpers here turn raw evaluated values into bool, int, long, double and string,
 * turn references into pairs of LinkedResource, and compare values. SendIntroCard fetches
 * arguments through ParseUndefined. When any argument comes back as an array, it applies the
 * function's ParseRuntime once per result cell, repeating 1-row or 1-column arrays and scalars
 * across the grid. Several helpers return the error value 255 when they produce a result, and
 * callers go on only when they receive it.
 */
using System;
using System.Globalization;

using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
	[Alias("Object", "TFormulaValue")]
	internal abstract class PdbLines{
		/// <summary>
		/// Number of arguments set by the constructor; it is the loop bound in ThreadNameTest and
		/// GetInt32 and is exposed through FrameIndex.
		/// </summary>
		protected int FullName;

		internal abstract object Evaluate(TParsedTokenList BodyHandler, TFormulaCellContext ItemConverter, TRangeAggregator Variadic, TEvalState MethodCount, ConvCast TempDirectory);
		internal abstract LeafSkip RemoteUrl{get;}

		internal PdbLines(int PropInt)
		{
			this.FullName = PropInt;
		}

		internal int FrameIndex {get {return FullName;}}

		/// <summary>
		/// Calls Center on the token list once per stored argument and stops at the first false.
		/// With a count of 0 the loop does not run and the result is true.
		/// </summary>
		internal virtual bool ThreadNameTest(TParsedTokenList SpaRoom10)
		{
			for (int i = 0; i < FullName; i++)
			{
				if (!SpaRoom10.Center()) return false;
			}
			return true;
		}

        /// <summary>
        /// The base version returns ErrNA without touching any argument, so only subclasses that
        /// override it give a real result.
        /// </summary>
        internal virtual object ToBool(TParsedTokenList CurrentPC, TFormulaCellContext OptionValue, TEvalState Values3, ConvCast Schema)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }

		/// <summary>
		/// Passes the abstract RemoteUrl through InSearch2, so subclasses change this result only
		/// by changing RemoteUrl or by overriding this property.
		/// </summary>
		internal virtual LeafSkip IsRecurContext
		{
			get{return InSearch2(RemoteUrl);}
		}

		internal virtual LeafSkip CorThread
		{
			get{return RemoteUrl;}
		}

		/// <summary>
		/// Remaps a flag value by bits. Negative values pass through unchanged. Otherwise only the
		/// low six bits are kept, and bit 32 is forced on when bit 64 was set. For example, 70 (64
		/// + 6) gives (70 | 32) &amp; 63 = 38, while 5 stays 5.
		/// </summary>
		internal static LeafSkip InSearch2(LeafSkip DateTimeNull)
		{
			if ((int)DateTimeNull < 0) return DateTimeNull;
			if (((int)DateTimeNull & 64) == 64)
			{
				return (LeafSkip)(((int)DateTimeNull | 32) & 63);
			}
			else
			{
				return (LeafSkip)((int)DateTimeNull & 63);
			}
		}

		/// <summary>
		/// Empty hook that subclasses may override; the base version ignores both strings.
		/// </summary>
		internal virtual void VaryBy(string SendEmails, string ForeignKeysSql)
		{
		}


        /// <summary>
        /// Unwraps a 1x1 object array to its single element. Larger arrays, empty arrays and
        /// non-array values come back unchanged, so scalar conversions downstream can accept a
        /// single-cell array as a scalar.
        /// </summary>
        internal static object GetTaskID(object PasswordFormat)
        {
            object[,] ls = PasswordFormat as object[,];
            if (ls != null && ls.GetLength(0) == 1 && ls.GetLength(1) == 1) return ls[0,0];
            return PasswordFormat;
        }

        /// <summary>
        /// Same unwrap as GetTaskID for a value already typed as a 2D array; SendIntroCard uses it
        /// so a 1x1 per-cell result becomes a plain value.
        /// </summary>
        internal static object SetFixture(object[,] LogFactory)
        {
            if ((LogFactory != null && LogFactory.GetLength(0) == 1 && LogFactory.GetLength(1) == 1)) return LogFactory[0, 0];
            return LogFactory;
        }


        /// <summary>
        /// Unlike GetTaskID, this takes the top-left element of any non-empty array. A 3x2 array
        /// therefore yields element [0,0], and only non-arrays and empty arrays pass through
        /// unchanged.
        /// </summary>
        internal static object NotACmd(object SpaSwedish)
        {
            object[,] ls = SpaSwedish as object[,];
            if (ls != null && ls.GetLength(0) > 0 && ls.GetLength(1) > 0) return ls[0, 0];
            return SpaSwedish;
        }

		#region Conversions

        /// <summary>
        /// Converts a value to bool and reports whether it could. A 1x1 array is unwrapped first,
        /// numbers map to nonzero = true (2.5 gives true, 0 gives false), and strings are matched
        /// against the TRUE/FALSE token text, ignoring case under the current culture. ChildPrivate
        /// becomes false. Anything else, including a string that matches neither token, fails with
        /// Validator false.
        /// </summary>
        internal static bool LogExtension(object BeginRegexType, out bool Validator)
        {
            BeginRegexType = PdbLines.GetTaskID(BeginRegexType);
            if (BeginRegexType is double) { if ((double)BeginRegexType == 0) BeginRegexType = false; else BeginRegexType = true; }
            string s = BeginRegexType as string;
            if (s != null)
            {
                if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.CurrentCultureIgnoreCase)) BeginRegexType = true;
                else if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.CurrentCultureIgnoreCase)) BeginRegexType = false;
            }
            // ChildPrivate counts as false here rather than as a failure.
            if (BeginRegexType is ChildPrivate) BeginRegexType = false;
            if (!(BeginRegexType is bool)) { Validator = false; return false; }

            Validator = (bool)BeginRegexType;
            return true;

        }

        /// <summary>
        /// Converts to double for callers that accept bools and dates. True gives 1 and false gives
        /// 0, a DateTime becomes an OADate under the date-system flag, and all other values go
        /// through TestUnique.
        /// </summary>
        internal static bool CharRight(object SearchMode, out double Snapshot, bool ShowEmailIndex)
        {
            SearchMode = PdbLines.GetTaskID(SearchMode);
            Snapshot = 0;
            if (SearchMode is bool) { if ((bool)SearchMode) Snapshot = 1; else Snapshot = 0; return true; }
            if (SearchMode is DateTime) { Snapshot = FlxDateTime.ToOADate((DateTime)SearchMode, ShowEmailIndex); return true; }
            return TestUnique(SearchMode, out Snapshot, ShowEmailIndex);
        }

        /// <summary>
        /// Converts to a non-negative int by truncation, so 3.7 gives 3. An empty string fails with
        /// ErrValue, values above int.MaxValue fail with ErrNum, and negative values (even -0.5)
        /// fail with ErrValue. An InvalidCastException from the conversion is caught and reported
        /// as a plain failure with ErrValue.
        /// </summary>
        internal static bool Uncollapse(object SubSomething, out int Rulers, out TFlxFormulaErrorValue ScriptPack)
        {
            SubSomething = PdbLines.GetTaskID(SubSomething);
            Rulers = 0; ScriptPack = TFlxFormulaErrorValue.ErrValue;

            try
            {
                var s = SubSomething as string;
                // An empty string is rejected before numeric conversion and keeps the default
                // ErrValue.
                if (s != null && s.Length == 0) return false;

                double doub; if (!InPlaceControl.TestReturn(SubSomething, out doub)) return false;
                if (doub > int.MaxValue) { ScriptPack = TFlxFormulaErrorValue.ErrNum; return false; }
                if (doub < 0) { ScriptPack = TFlxFormulaErrorValue.ErrValue; return false; }
                Rulers = (int)doub;
            }
            catch (InvalidCastException)
            {
                return false;
            }

            if (Rulers < 0) return false;
            return true;
        }

        /// <summary>
        /// Converts to a long in the inclusive range from AdoUtil to IsAmbiguous. Out-of-range
        /// values give ErrNum. When CorDebug is false, fractions are also rejected: 2.5 truncates
        /// to 2, 2.0 differs from 2.5, so the result is ErrNum. When CorDebug is true the value is
        /// truncated and accepted.
        /// </summary>
        internal static bool RemovePair(object DbPath, long AdoUtil, long IsAmbiguous, bool CorDebug, out long ImportsClauses, out TFlxFormulaErrorValue ActiveEvals)
        {
            DbPath = PdbLines.GetTaskID(DbPath);
            ImportsClauses = 0; ActiveEvals = TFlxFormulaErrorValue.ErrValue;
            try
            {
                var s = DbPath as string;
                if (s != null && s.Length == 0) return false;
                double doub; if (!InPlaceControl.TestReturn(DbPath, out doub)) return false;
                if (doub > IsAmbiguous) { ActiveEvals = TFlxFormulaErrorValue.ErrNum; return false; }
                if (doub < AdoUtil) { ActiveEvals = TFlxFormulaErrorValue.ErrNum; return false; }
                ImportsClauses = (long)doub;
                if (!CorDebug && (double)ImportsClauses != doub) { ActiveEvals = TFlxFormulaErrorValue.ErrNum; return false; }
            }
            catch (InvalidCastException)
            {
                return false;
            }

            // Repeats the range test on the converted long after the try block.
            if (ImportsClauses < AdoUtil || ImportsClauses > IsAmbiguous) return false;
            return true;
        }

        /// <summary>
        /// Converts to double. Error values and empty strings fail. Strings are parsed first as
        /// numbers under the current culture, then as dates that become OADates under the Counter2
        /// date-system flag. Other values go to InPlaceControl.TestReturn. InvalidCastException and
        /// FormatException are turned into a false result instead of propagating.
        /// </summary>
        internal static bool TestUnique(object InnerException, out double OnLabel, bool Counter2)
        {
            InnerException = PdbLines.GetTaskID(InnerException);
            OnLabel = 0;
            // Error values are refused before any parsing, so an error never converts to a number.
            if (InnerException is TFlxFormulaErrorValue) return false;
            try
            {
                string s = InnerException as string;
                if (s != null)
                {
                    if (s.Length == 0) return false;
                    if (OAuthStrings.Optionals(s, CultureInfo.CurrentCulture, out OnLabel)) return true;
                    DateTime date;
                    // Date strings succeed only if TryToOADate can represent the date under the
                    // chosen date system.
                    if (OAuthStrings.CanSerialize(s, out date)) return FlxDateTime.TryToOADate(date, Counter2, out OnLabel);
                    return false;
                }
                return InPlaceControl.TestReturn(InnerException, out OnLabel);
            }
            catch (InvalidCastException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Converts to int by flooring, so 2.9 gives 2 and -2.5 gives -3. Values outside the int
        /// range give ErrNum. Negative results are allowed, unlike in Uncollapse.
        /// </summary>
        internal static bool RegisterMember(object TestDatabase, out int Matchers, out TFlxFormulaErrorValue JoinVariable)
        {
            TestDatabase = PdbLines.GetTaskID(TestDatabase);
            Matchers = 0; JoinVariable = TFlxFormulaErrorValue.ErrValue;
            try
            {
                var s = TestDatabase as string;
                if (s != null && s.Length == 0) return false;
                double doub; if (!InPlaceControl.TestReturn(TestDatabase, out doub)) return false;
                if (doub > int.MaxValue || doub < int.MinValue) { JoinVariable = TFlxFormulaErrorValue.ErrNum; return false; }
                Matchers = (int)Math.Floor(doub);
            }
            catch (InvalidCastException)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Range

        /// <summary>
        /// Resolves one argument to a pair of LinkedResource or to an array, with both trailing
        /// flags of ParsePostValue set to true.
        /// </summary>
        internal static TFlxFormulaErrorValue ApiVersion(TParsedTokenList Terminal, TFormulaCellContext ConstructorMap, TEvalState KindName, ConvCast AskForContent, out LinkedResource StreamRevision, out LinkedResource MidName, out object[,] AmountChanged, TFlxFormulaErrorValue OutputFiles, bool RouteLength)
        {
            return ParsePostValue(Terminal, ConstructorMap, KindName, AskForContent, out StreamRevision, out MidName, out AmountChanged, OutputFiles, RouteLength, true, true);
        }


        /// <summary>
        /// Evaluates one argument through SetDeleteRole. If it yields an array, TargetResult is
        /// set, both resources stay null and 255 is returned. If it yields a CloudBlockBlob holding
        /// exactly one pair, the two LinkedResource of that pair are returned. A collection of any
        /// other size returns TrimWhiteSpace as the error.
        /// </summary>
        internal static TFlxFormulaErrorValue ParsePostValue(TParsedTokenList CacheDecorator, TFormulaCellContext IsCancelled, TEvalState Departures, ConvCast Denominator, out LinkedResource ContentToShow, out LinkedResource Interactivity, out object[,] TargetResult, TFlxFormulaErrorValue TrimWhiteSpace, bool SourceContext, bool JobFiles, bool HasOperators)
        {
            CloudBlockBlob TargetPath = null;
            ContentToShow = null;
            Interactivity = null;
            TFlxFormulaErrorValue er = SetDeleteRole(CacheDecorator, IsCancelled, Departures, Denominator, out TargetPath, out TargetResult, TrimWhiteSpace, SourceContext, JobFiles, HasOperators);
            // A value other than 255 is an error from evaluation or conversion and is passed
            // straight back.
            if (er != (TFlxFormulaErrorValue)255) return er;
            // With 255 and no array, PrintBoolean has set TargetPath, so the dereference below
            // cannot see null.
            if (TargetResult != null) return (TFlxFormulaErrorValue)255;
            if (TargetPath.BuildingEngine != 1) return TrimWhiteSpace;
            ContentToShow = TargetPath[0][0];
            Interactivity = TargetPath[0][1];
            return (TFlxFormulaErrorValue)255;
        }

        /// <summary>
        /// ApiVersion with ErrRef as the error used when the value is not a single pair.
        /// </summary>
        internal static TFlxFormulaErrorValue MethodTests(TParsedTokenList MinCount, TFormulaCellContext HasBeenSeeked, TEvalState TheInt2, ConvCast CacheControl, out LinkedResource BindingCreator, out LinkedResource TableMappings, out object[,] MatchCase, bool CreatedAt)
        {
            return ApiVersion(MinCount, HasBeenSeeked, TheInt2, CacheControl, out BindingCreator, out TableMappings, out MatchCase, TFlxFormulaErrorValue.ErrRef, CreatedAt);
        }

        /// <summary>
        /// Same pair extraction as ParsePostValue but for a value that is already evaluated, with
        /// no array path. NextPage is returned when the value is not a pair or holds more than one.
        /// </summary>
        internal static TFlxFormulaErrorValue GivenBundle(object RefNum, out LinkedResource UserFlags, out LinkedResource FullyTrusted, TFlxFormulaErrorValue NextPage)
        {
            CloudBlockBlob InfoType = null;
            UserFlags = null;
            FullyTrusted = null;
            TFlxFormulaErrorValue er = PrintBoolean(RefNum, out InfoType, NextPage);
            if (er != (TFlxFormulaErrorValue)255) return er;
            if (InfoType.BuildingEngine != 1) return NextPage;
            UserFlags = InfoType[0][0];
            FullyTrusted = InfoType[0][1];
            return (TFlxFormulaErrorValue)255;
        }

        #endregion

        #region Functions

        /// <summary>
        /// SetDeleteRole with ErrRef for non-reference values and the two trailing flags fixed to
        /// true.
        /// </summary>
        protected static TFlxFormulaErrorValue AddAutoMapper(TParsedTokenList BtmRightPoint, TFormulaCellContext StateUrl, TEvalState PropertyFunc, ConvCast Touched, out CloudBlockBlob Customers, out object[,] DumbName, bool DecimalValue)
        {
            return SetDeleteRole(BtmRightPoint, StateUrl, PropertyFunc, Touched, out Customers, out DumbName, TFlxFormulaErrorValue.ErrRef, DecimalValue, true, true);
        }

        /// <summary>
        /// Forwards to DoRegistration, discards the EndTag output and takes the date-system flag
        /// from the cell context.
        /// </summary>
        protected static TFlxFormulaErrorValue SetDeleteRole(TParsedTokenList ExceptionInfo, TFormulaCellContext IsFixed, TEvalState ByStream, ConvCast HasIntent, out CloudBlockBlob TargetPath, out object[,] Artists, TFlxFormulaErrorValue TestMethod, bool AskForDetail, bool SubFlowMode, bool ConnectTimeout)
        {
            bool endTag; return DoRegistration(ExceptionInfo, IsFixed, ByStream, HasIntent, out TargetPath, out Artists, TestMethod, AskForDetail, SubFlowMode, ConnectTimeout, out endTag, IsFixed.Dates1904);
        }

        /// <summary>
        /// Evaluates the next argument as a reference. Arrays whose cells are all errors or
        /// references, and (when SendEmail is set) all-error results, are evaluated a second time
        /// via ToSnapshot. That second result may come back as an error, an array in
        /// UncheckedToken, or a scalar wrapped in a 1x1 array with EndTag set. Other values go to
        /// PrintBoolean to become a CloudBlockBlob.
        /// </summary>
        internal static TFlxFormulaErrorValue DoRegistration(TParsedTokenList HasWidget, TFormulaCellContext Ancestors, TEvalState HasContent, ConvCast FastModInsert, out CloudBlockBlob NotIgnored, out object[,] UncheckedToken, TFlxFormulaErrorValue Buttons, bool SendEmail, bool HasValues, bool Relation, out bool EndTag, bool LoadedAssembly)
        {
            NotIgnored = null;
            UncheckedToken = null;
            EndTag = false;

            // The value read here is handed back to Reserved0 before the second evaluation, so the
            // second pass starts from the same value as the first.
            int column = HasWidget.ToDecimal();
            // Cleared before evaluating so that, after Process2, the flag shows only what this
            // evaluation set.
            HasContent.TheoryData = false;

            object V = HasWidget.Process2(Ancestors, HasContent, FastModInsert);

            bool hasUserDefReferences = IsAmbiguous(V);
            // When the array of references is kept and the evaluation set TheoryData, the array is
            // returned as-is with 255 and no second pass.
            if (SendEmail && hasUserDefReferences && HasContent.TheoryData)
            {
                UncheckedToken = (object[,])V;
                return (TFlxFormulaErrorValue)255;
            }

            // TestMin is true for a single error value and for arrays made only of errors.
            if ((SendEmail && TestMin(V)) || hasUserDefReferences)
            {
                HasWidget.Reserved0(column);
                bool oldVal = Ancestors.CurrentSearch;
                // CurrentSearch is raised just for the second evaluation and restored in the
                // finally block, so an exception from ToSnapshot cannot leave it changed.
                Ancestors.CurrentSearch = true;
                try
                {
                    V = HasWidget.ToSnapshot(Ancestors, DeleteMessage.Committed2, HasContent, FastModInsert);
                }
                finally
                {
                    Ancestors.CurrentSearch = oldVal;
                }

                if (V is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)V;
                UncheckedToken = V as object[,];
                if (UncheckedToken == null)
                {
                    double oaDate;
                    // When Relation is set, a scalar convertible to a number is stored as a
                    // number. HasValues decides whether that is allowed at all; without it the
                    // result is ErrNA.
                    if (Relation && CharRight(V, out oaDate, LoadedAssembly))
                    {
                        if (!HasValues) return TFlxFormulaErrorValue.ErrNA;
                        UncheckedToken = new object[1, 1];
                        UncheckedToken[0, 0] = oaDate;
                        EndTag = true;
                    }
                    else
                    {
                        // Without Relation, or when the number conversion fails, the raw scalar is
                        // wrapped only if HasValues is set. Otherwise UncheckedToken stays null
                        // and the value falls through to PrintBoolean below.
                        if (HasValues)
                        {
                            UncheckedToken = new object[1, 1];
                            UncheckedToken[0, 0] = V;
                            EndTag = true;
                        }
                    }
                }

                if (UncheckedToken != null) return (TFlxFormulaErrorValue)255;
            }

            if (V is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)V;
            // Reached with the first-pass value, or with a second-pass scalar that was not
            // wrapped; PrintBoolean decides whether it is a reference pair.
            return PrintBoolean(V, out NotIgnored, Buttons);
        }


		#region GetBaseCells
		/// <summary>
		/// True for a single error value, and for an array in which every cell is an error. An
		/// empty array also gives true because its loops never run.
		/// </summary>
		private static bool TestMin(object DrawFrame)
		{
			if (DrawFrame is TFlxFormulaErrorValue) return true;
			object[,] ls = DrawFrame as object[,];
			if (ls == null) return false;

			for (int r = 0; r < ls.GetLength(0); r++)
				for (int c = 0; c < ls.GetLength(1); c++)
				{
					if (!(ls[r, c] is TFlxFormulaErrorValue)) return false;
				}

			return true;
		}


		/// <summary>
		/// True only for an array whose cells are each an error, a LinkedResource or a
		/// LinkedResource[]. A single error value gives false; an empty array gives true.
		/// </summary>
		protected static bool IsAmbiguous(object XamlSource)
		{
			if (XamlSource is TFlxFormulaErrorValue) return false;
			object[,] ls = XamlSource as object[,];
			if (ls == null) return false;

			for (int r = 0; r < ls.GetLength(0); r++)
				for (int c = 0; c < ls.GetLength(1); c++)
				{
                    bool r1 = ls[r, c] is LinkedResource || ls[r, c] is LinkedResource[];
					if (!(ls[r, c] is TFlxFormulaErrorValue) && !r1) return false;
				}

			return true;
		}

		#endregion

		/// <summary>
		/// Accepts a CloudBlockBlob as it is. Otherwise it builds one from a pair: a
		/// LinkedResource[] supplies elements 0 and 1, while a single value is used as both ends.
		/// An error in either end is returned, and an end that is not a LinkedResource gives
		/// MaxRedirects.
		/// </summary>
		internal static TFlxFormulaErrorValue PrintBoolean(object FooBar, out CloudBlockBlob IdGenerator, TFlxFormulaErrorValue MaxRedirects)
		{
			IdGenerator = null;
			CloudBlockBlob ah = FooBar as CloudBlockBlob;
			if (ah != null)
			{
				IdGenerator = ah;
				return (TFlxFormulaErrorValue)255;
			}

			// By default both ends are the same object, so one LinkedResource becomes the pair (r,
			// r).
			object o2 = FooBar;
			LinkedResource[] rs = FooBar as LinkedResource[];
			if (rs != null)
			{
				FooBar = rs[0];
				o2 = rs[1];
			}

			if (FooBar is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)FooBar;
			if (o2 is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)o2;

            LinkedResource[] rs2 = new LinkedResource[]{FooBar as LinkedResource, o2 as LinkedResource};
            if (rs2[0] == null) return MaxRedirects;
            if (rs2[1] == null) return MaxRedirects;

            IdGenerator = new CloudBlockBlob(rs2);
			return (TFlxFormulaErrorValue)255;
		}

		#endregion

		#region GetArguments

        /// <summary>
        /// Evaluates the next argument as a non-negative int. It returns null on success or when
        /// the value is left alone, and returns the error otherwise. An array goes to ResponseText,
        /// and ChildPrivate leaves ObjectsToParse at the caller's default. For a failed conversion,
        /// er holds ErrValue or ErrNum as set by Uncollapse.
        /// </summary>
        protected static object IsInSection(TParsedTokenList IsCapped, TFormulaCellContext RenderResult, TEvalState BindName, ConvCast AssistantLogo, ref int ObjectsToParse, out object[,] ResponseText)
        {
            ResponseText = null;
            object V = IsCapped.EvaluateNext(RenderResult, BindName, AssistantLogo); if (V is TFlxFormulaErrorValue) return V;
            TFlxFormulaErrorValue er;
            // The conditions short-circuit, so Uncollapse runs only for values that are neither
            // arrays nor ChildPrivate.
            if (!WithTimeout(V, out ResponseText) && !(V is ChildPrivate) && !Uncollapse(V, out ObjectsToParse, out er)) return er;
            return null;
        }

        /// <summary>
        /// Long counterpart of IsInSection: bounds come from MethodGroup and SlidingTimeout, and
        /// WrittenEvents allows fractions to be truncated.
        /// </summary>
        protected static object FindBaseMember(TParsedTokenList ThirdOne, TFormulaCellContext NextMarker, TEvalState QueueEndpoint, ConvCast FlyWeight, bool WrittenEvents, long MethodGroup, long SlidingTimeout, ref long OnceProperties, out object[,] PeopleCustom)
        {
            PeopleCustom = null;
            object V = ThirdOne.EvaluateNext(NextMarker, QueueEndpoint, FlyWeight); if (V is TFlxFormulaErrorValue) return V;
            TFlxFormulaErrorValue er;
            if (!WithTimeout(V, out PeopleCustom) && !(V is ChildPrivate) && !RemovePair(V, MethodGroup, SlidingTimeout, WrittenEvents, out OnceProperties, out er)) return er;
            return null;
        }



        /// <summary>
        /// Int counterpart that floors and allows negatives through RegisterMember.
        /// </summary>
        protected static object ClearContext(TParsedTokenList CheckSum, TFormulaCellContext TextArea, TEvalState KbQuestion, ConvCast InnerSteps, ref int IsPublic, out object[,] GlobalLock)
        {
            GlobalLock = null;
            object V = CheckSum.EvaluateNext(TextArea, KbQuestion, InnerSteps); if (V is TFlxFormulaErrorValue) return V;
            TFlxFormulaErrorValue er;
            if (!WithTimeout(V, out GlobalLock) && !(V is ChildPrivate) && !RegisterMember(V, out IsPublic, out er)) return er;
            return null;
        }

        /// <summary>
        /// Bool counterpart; a failed conversion returns ErrValue because LogExtension reports no
        /// error code.
        /// </summary>
        protected static object FileSystem(TParsedTokenList LastIndexSize, TFormulaCellContext MyAmbrosia, TEvalState ItemId, ConvCast Combine, ref bool HasGetHashCode, out object[,] TypeConverters)
        {
            TypeConverters = null;
            object V = LastIndexSize.EvaluateNext(MyAmbrosia, ItemId, Combine); if (V is TFlxFormulaErrorValue) return V;
            if (!WithTimeout(V, out TypeConverters) && !(V is ChildPrivate) && !LogExtension(V, out HasGetHashCode)) return TFlxFormulaErrorValue.ErrValue;
            return null;
        }

        /// <summary>
        /// Double counterpart; dates in strings use the cell context's date system.
        /// </summary>
        protected static object GetDoubleValue(TParsedTokenList StartYear, TFormulaCellContext OldState, TEvalState CompareTo, ConvCast SASToken, ref double CryptoKey, out object[,] AString)
        {
            AString = null;
            object V = StartYear.EvaluateNext(OldState, CompareTo, SASToken); if (V is TFlxFormulaErrorValue) return V;
            if (!WithTimeout(V, out AString) && !(V is ChildPrivate) && !TestUnique(V, out CryptoKey, OldState.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            return null;
        }

        /// <summary>
        /// String counterpart; any scalar other than ChildPrivate is accepted through TestPlugins,
        /// so only an evaluation error can be returned.
        /// </summary>
        protected static object UpdateSize(TParsedTokenList NumberOfFiles, TFormulaCellContext Expiration, TEvalState IsByRef, ConvCast IsSprite, ref string LogDate, out object[,] SpanColor)
        {
            SpanColor = null;
            object V = NumberOfFiles.EvaluateNext(Expiration, IsByRef, IsSprite); if (V is TFlxFormulaErrorValue) return V;
            if (!WithTimeout(V, out SpanColor) && !(V is ChildPrivate)) LogDate = InPlaceControl.TestPlugins(V);
            return null;
        }

        /// <summary>
        /// Stores any scalar other than ChildPrivate unconverted.
        /// </summary>
        protected static object ConstructUsing(TParsedTokenList IsRendering, TFormulaCellContext ColorOutHigh, TEvalState StreetName, ConvCast MaxDisplaySize, ref object LastLineNumber, out object[,] ReadOnly)
        {
            ReadOnly = null;
            object V = IsRendering.EvaluateNext(ColorOutHigh, StreetName, MaxDisplaySize); if (V is TFlxFormulaErrorValue) return V;
            if (!WithTimeout(V, out ReadOnly) && !(V is ChildPrivate)) LastLineNumber = V;
            return null;
        }

        #endregion

        #region ParseRuntime

        /// <summary>
        /// Fetches MarginSize arguments into EqualsSign, converting each by its kind in HasCookies,
        /// and puts array arguments in ClientSecret. It returns the first error, or null. If
        /// GroupByAlias is set, it stores each error in its slot and carries on instead of
        /// returning.
        /// </summary>
        protected static object ParseUndefined(TParsedTokenList CurrentLayout, TFormulaCellContext ListItemText, TEvalState CursorID, ConvCast Schemas, int MarginSize, ref object[] EqualsSign, ref object[][,] ClientSecret, TArrayArgKind[] HasCookies, bool GroupByAlias)
        {
            // Arguments are fetched from the last index down to 0, so each EvaluateNext call fills
            // the slot one position earlier.
            for (int k = MarginSize - 1; k >= 0; k--)
            {
                switch (HasCookies[k])
                {

                    case TArrayArgKind.Serializable:
                        // The slot's default is unboxed by exact type, so it must already hold an
                        // int; a double or null here throws.
                        int int1 = (int)EqualsSign[k];
                        object t = IsInSection(CurrentLayout, ListItemText, CursorID, Schemas, ref int1, out ClientSecret[k]);
                        EqualsSign[k] = int1;
                        if (t != null)
                        {
                            // The error replaces the converted value in the slot, and later
                            // per-cell code reads it from there.
                            if (GroupByAlias) EqualsSign[k] = t;
                            else return t;
                        }
                        break;

                    case TArrayArgKind.Log4netLogger:
                        int int2 = (int)EqualsSign[k];
                        t = ClearContext(CurrentLayout, ListItemText, CursorID, Schemas, ref int2, out ClientSecret[k]);
                        EqualsSign[k] = int2;
                        if (t != null)
                        {
                            if (GroupByAlias) EqualsSign[k] = t;
                            else return t;
                        }
                        break;

                    case TArrayArgKind.ShortName:
                        double doub = (double)EqualsSign[k];
                        t = GetDoubleValue(CurrentLayout, ListItemText, CursorID, Schemas, ref doub, out ClientSecret[k]);
                        EqualsSign[k] = doub;
                        if (t != null)
                        {
                            if (GroupByAlias) EqualsSign[k] = t;
                            else return t;
                        }
                        break;

                    case TArrayArgKind.SnapshotsRate:
                        string s = (string)EqualsSign[k];
                        t = UpdateSize(CurrentLayout, ListItemText, CursorID, Schemas, ref s, out ClientSecret[k]);
                        EqualsSign[k] = s;
                        if (t != null)
                        {
                            if (GroupByAlias) EqualsSign[k] = t;
                            else return t;
                        }
                        break;

                    case TArrayArgKind.PriorityField:
                        bool bool1 = (bool)EqualsSign[k];
                        t = FileSystem(CurrentLayout, ListItemText, CursorID, Schemas, ref bool1, out ClientSecret[k]);
                        EqualsSign[k] = bool1;
                        if (t != null)
                        {
                            if (GroupByAlias) EqualsSign[k] = t;
                            else return t;
                        }
                        break;

					case TArrayArgKind.ListView:
						object v1 = EqualsSign[k];
						t = ConstructUsing(CurrentLayout, ListItemText, CursorID, Schemas,  ref v1, out ClientSecret[k]);
						EqualsSign[k] = v1;
						if (t != null)
						{
							if (GroupByAlias) EqualsSign[k] = t;
							else return t;
						}
						break;

				}

			}

			return null;

		}

		/// <summary>
		/// Takes one cell of an array argument, broadcast through UnclosedTest, and converts it by
		/// kind into UseSsl. An error cell, or a failed conversion, writes the error into the same
		/// cell of the result array HasVariables and returns false. ChildPrivate gives the default
		/// LivePreview. A kind not handled below returns false with ErrNA and leaves the result
		/// cell untouched.
		/// </summary>
		protected static bool AssertMapping(ref object[,] HasVariables, ref object[,] Compilation, int IsBuffering, int RequestID, object LivePreview, out object UseSsl, TArrayArgKind TimesTriggered, bool CastTypeToken)
		{
			UseSsl = TFlxFormulaErrorValue.ErrNA;

			object mo = UnclosedTest(Compilation, IsBuffering, RequestID);
			if (mo is TFlxFormulaErrorValue)
			{
				HasVariables[IsBuffering, RequestID] = mo;
				return false;
			}

			if (mo is ChildPrivate)
			{
				UseSsl = LivePreview;
				return true;
			}

			TFlxFormulaErrorValue error;
			switch (TimesTriggered)
			{
				case TArrayArgKind.Serializable:
					int i;
					if (!Uncollapse(mo, out i, out error))
					{
						HasVariables[IsBuffering, RequestID] = error;
						return false;
					}
					UseSsl = i;
					return true;
					
				case TArrayArgKind.Log4netLogger:
					int i2;
					if (!RegisterMember(mo, out i2, out error))
					{
						HasVariables[IsBuffering, RequestID] = error;
						return false;
					}
					UseSsl = i2;
					return true;
	
				case TArrayArgKind.ShortName:
					double d1;
					if (!CharRight(mo, out d1, CastTypeToken))
					{
						HasVariables[IsBuffering, RequestID] = TFlxFormulaErrorValue.ErrValue;
						return false;
					}
					UseSsl = d1;
					return true;

				case TArrayArgKind.SnapshotsRate:
					UseSsl = InPlaceControl.TestPlugins(mo);
					return true;

				case TArrayArgKind.PriorityField:
					bool b1;
					if (!LogExtension(mo, out b1))
					{
						HasVariables[IsBuffering, RequestID]  = TFlxFormulaErrorValue.ErrValue;
						return false;
					}
					UseSsl = b1;
					return true;

				case TArrayArgKind.ListView:
					UseSsl = mo;
					return true;
			}

			return false;

		}

		/// <summary>
		/// Per-cell version of the non-negative int conversion; failures are written into the
		/// matching cell of GlobalSettings.
		/// </summary>
		protected static bool ComputeAlpha(ref object[,] GlobalSettings, ref object[,] CommandScript, int ResultPaths, int MaximumSize, out int IsTopLevel)
		{
			IsTopLevel = 0;

            object mo = UnclosedTest(CommandScript, ResultPaths, MaximumSize);
            if (mo is TFlxFormulaErrorValue)
            {
                GlobalSettings[ResultPaths, MaximumSize] = mo;
                return false;
            }

			TFlxFormulaErrorValue error;
			if (!Uncollapse(mo, out IsTopLevel, out error))
			{
				GlobalSettings[ResultPaths, MaximumSize] = error;
				return false;
			}

			return true;
		}


        /// <summary>
        /// Per-cell version of RemovePair; the range and the truncation flag are passed through,
        /// and errors go into EventHubName at the same cell.
        /// </summary>
        protected static bool Analyze(bool Subscription, long ContentFormat, long NumberOfErrors, ref object[,] EventHubName, ref object[,] RatingCount, int CommentUri, int Morning, out long MockDatabase)
        {
            MockDatabase = 0;

            object mo = UnclosedTest(RatingCount, CommentUri, Morning);
            if (mo is TFlxFormulaErrorValue)
            {
                EventHubName[CommentUri, Morning] = mo;
                return false;
            }

            TFlxFormulaErrorValue error;
            if (!RemovePair(mo, ContentFormat, NumberOfErrors, Subscription, out MockDatabase, out error))
            {
                EventHubName[CommentUri, Morning] = error;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Per-cell floored int conversion through RegisterMember.
        /// </summary>
        protected static bool GetOverlayIcon(ref object[,] InputBindings, ref object[,] IsSelected, int LastEventId, int Coolness, out int InputItems)
		{
			InputItems = 0;

            object mo = UnclosedTest(IsSelected, LastEventId, Coolness);
            if (mo is TFlxFormulaErrorValue)
            {
                InputBindings[LastEventId, Coolness] = mo;
                return false;
            }

            TFlxFormulaErrorValue error;
            if (!RegisterMember(mo, out InputItems, out error))
			{
                InputBindings[LastEventId, Coolness] = error;
				return false;
			}

			return true;
		}


        /// <summary>
        /// Per-cell bool conversion; a failure writes ErrValue since LogExtension has no error
        /// code.
        /// </summary>
        protected static bool CheckGeneral(ref object[,] Target, ref object[,] InMemorySize, int Upsert, int SyncRoot, out bool NewStartDate)
        {
            NewStartDate = false;

            object mo = UnclosedTest(InMemorySize, Upsert, SyncRoot);
            if (mo is TFlxFormulaErrorValue)
            {
                Target[Upsert, SyncRoot] = mo;
                return false;
            }

            if (!LogExtension(mo, out NewStartDate))
            {
                Target[Upsert, SyncRoot] = TFlxFormulaErrorValue.ErrValue;
                return false;
            }

            return true;
        }


        /// <summary>
        /// Per-cell double conversion through CharRight, so bools and dates are accepted; a failure
        /// writes ErrValue.
        /// </summary>
        protected static bool ZipItem1(ref object[,] TypeKeyword, ref object[,] Navigate, int DeviceType, int ContinueKind, out double Access, bool ProxyUri)
        {
            Access = 0;

            object mo = UnclosedTest(Navigate, DeviceType, ContinueKind);
            if (mo is TFlxFormulaErrorValue)
            {
                TypeKeyword[DeviceType, ContinueKind] = mo;
                return false;
            }

            if (!CharRight(mo, out Access, ProxyUri))
            {
                TypeKeyword[DeviceType, ContinueKind] = TFlxFormulaErrorValue.ErrValue;
                return false;
            }

            return true;
        }


        /// <summary>
        /// Per-cell string conversion; only an error cell can fail.
        /// </summary>
        protected static bool VisitUnary(ref object[,] FieldOfView, ref object[,] GetSnapshot, int RunCount, int AllNames, out string IsLocalHoliday)
        {
            IsLocalHoliday = null;

            object mo = UnclosedTest(GetSnapshot, RunCount, AllNames);
            if (mo is TFlxFormulaErrorValue)
            {
                FieldOfView[RunCount, AllNames] = mo;
                return false;
            }

            IsLocalHoliday = InPlaceControl.TestPlugins(mo);
            return true;
        }





        #endregion

        /// <summary>
        /// Evaluates the arguments and, when none is an array, calls ParseRuntime once. Otherwise
        /// it sizes the result to the largest row and column counts, converts each argument's cell
        /// for each result cell, and calls ParseRuntime with that cell's values. A 3x1 array with a
        /// scalar gives a 3x1 result. For a 2x3 and a 3x1, the result is 3x3, and row 2 gets ErrNA
        /// because the 2x3 has no row 2 to repeat.
        /// </summary>
        protected object SendIntroCard(TParsedTokenList Surface, TFormulaCellContext Deletions, TEvalState FirstOne, ConvCast AddNewLayer, int HasText, ref object[] ModifierToken, TArrayArgKind[] FireTimestamp, bool CurrentMember)
        {
            // The defaults are copied before ParseUndefined overwrites them; ChildPrivate cells
            // fall back to these copies.
            object[] DebugValues = (object[])ModifierToken.Clone();
            object[][,] us = new object[ModifierToken.Length][,];
            object T = ParseUndefined(Surface, Deletions, FirstOne, AddNewLayer, HasText, ref ModifierToken, ref us, FireTimestamp, CurrentMember);
            if (T != null) return T;

            bool anyArray = false;
            for (int i = 0; i < us.Length; i++)
            {
                if (us[i] != null) { anyArray = true; break; }
            }

            if (anyArray)
            {
                int MaxRows = 1;
                int MaxCols = 1;
                // Each pair of neighbours is passed so every null array slot becomes a 1x1 array
                // holding the scalar already converted for it. Scalars are then repeated to each
                // cell by UnclosedTest, and the size only grows.
                for (int i = 0; i < us.Length - 1; i++)
                {
                    GetLongValue(ref us[i], ref us[i + 1], ModifierToken[i], ModifierToken[i + 1], ref MaxRows, ref MaxCols);
                }

                object[,] FullResult = new object[MaxRows, MaxCols];

                for (int Row = 0; Row < FullResult.GetLength(0); Row++)
                    for (int Col = 0; Col < FullResult.GetLength(1); Col++)
                    {
                        bool Ok = true;
                        for (int w = 0; w < us.Length; w++)
                        {
                            object mo;
                            // AssertMapping has already written an error into this cell on
                            // failure, so ParseRuntime is skipped for it.
                            if (!AssertMapping(ref FullResult, ref us[w], Row, Col, DebugValues[w], out mo, FireTimestamp[w], Deletions.Dates1904))
                            {
                                Ok = false;
                                break;
                            }
                            ModifierToken[w] = mo;
                        }
                        // ModifierToken is reused for each cell, and each slot was overwritten
                        // just above before the call.
                        if (Ok) FullResult[Row, Col] = ParseRuntime(Deletions, ModifierToken);
                    }

                // A 1x1 result is returned as a plain value.
                return SetFixture(FullResult);
            }
            else
            {
                return ParseRuntime(Deletions, ModifierToken);
            }
        }

		/// <summary>
		/// Per-cell function body for SendIntroCard; the base version returns ErrNA.
		/// </summary>
		protected virtual object ParseRuntime(TFormulaCellContext Sublocation, object[] ToDoSynonym)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}

        #region Compare
        /// <summary>
        /// Compares two values and returns a boxed int or an error. Errors are returned first, two
        /// nulls compare as 0, and a single null takes the other side's empty value (0.0, "" or
        /// false). Numbers sort before strings and strings before bools; strings compare
        /// case-insensitively under the current culture. A double against a string gives -1, and
        /// the reverse gives 1.
        /// </summary>
        internal static object MediaBubbling5(object IsShiftMasked, object NominalType)
        {
            if (IsShiftMasked is TFlxFormulaErrorValue) return IsShiftMasked;
            if (NominalType is TFlxFormulaErrorValue) return NominalType;
            if (IsShiftMasked == null)
            {
                if (NominalType == null) return 0;
                if (NominalType is double) IsShiftMasked = 0.0;
                if (NominalType is string) IsShiftMasked = string.Empty;
                if (NominalType is bool) IsShiftMasked = false;
            }
            if (NominalType == null)
            {
                if (IsShiftMasked is double) NominalType = 0.0;
                if (IsShiftMasked is string) NominalType = string.Empty;
                if (IsShiftMasked is bool) NominalType = false;
            }

            // A double against any non-double, including a bool or an unconverted null, gives -1.
            if (IsShiftMasked is double)
            {
                if (NominalType is double) return ((double)IsShiftMasked).CompareTo((double)NominalType);
                return -1;
            }

            if (IsShiftMasked is string)
            {
                if (NominalType is string) return string.Compare((string)IsShiftMasked, (string)NominalType, StringComparison.CurrentCultureIgnoreCase);
                if (NominalType is double) return 1;
                return -1;
            }

            // A bool against a type other than bool, double or string falls through to ErrNA, as
            // does a left side of any other type.
            if (IsShiftMasked is bool)
            {
                if (NominalType is bool) return ((bool)IsShiftMasked).CompareTo((bool)NominalType);
                if (NominalType is double || NominalType is string) return 1;
            }
            return TFlxFormulaErrorValue.ErrNA;
        }

        /// <summary>
        /// When EncodedName is set and both values are strings, the match is done by
        /// SCM_ACCESS.SwitchTo, with the second string passed first; the result is 0 on a match and
        /// -1 otherwise. All other cases use MediaBubbling5.
        /// </summary>
        internal static object NoColoringTest(object OptionName, object Jobdatamap, bool EncodedName, bool Operations)
        {
            if (!EncodedName) return MediaBubbling5(OptionName, Jobdatamap);
            string s1 = OptionName as string;
            if (s1 == null) return MediaBubbling5(OptionName, Jobdatamap);
            string s2 = Jobdatamap as string;
            if (s2 == null) return MediaBubbling5(OptionName, Jobdatamap);
            if (SCM_ACCESS.SwitchTo(s2, s1, StringComparison.CurrentCultureIgnoreCase, Operations)) return 0;
            return -1;
        }

        #endregion

        /// <summary>
        /// False when the first value is null. A null second value is treated as the double 0.0, so
        /// it matches only a double first value.
        /// </summary>
        protected static bool TemplateFor(object IsSingleton, object CopyId)
        {
            if (IsSingleton == null) return false;
            if (CopyId == null) CopyId = 0.0;
            return IsSingleton.GetType() == CopyId.GetType();
        }

        /// <summary>
        /// Reads up to FullName values from the token list, calling Center after each. When Center
        /// returns false, IsDocumentType is set and the array is returned with the remaining
        /// entries left at 0.
        /// </summary>
        protected int[] GetInt32 (TParsedTokenList PendingInvite, out bool IsDocumentType)
		{
			int[] retval = new int[FullName];
			for (int i = 0; i < FullName; i++)
			{
				retval[i] = PendingInvite.ToDecimal();
				if (!PendingInvite.Center()) 
				{
					IsDocumentType = true;
					return retval;
				}
			}
			IsDocumentType = false;
			return retval;
		}

        /// <summary>
        /// Converts a single value through TExcelTypes.ConvertToAllowedObject under the given flag.
        /// </summary>
        protected static object WriteReference(object SpaRoom2, bool ShowEventIndex)
        {
			return TExcelTypes.ConvertToAllowedObject(SpaRoom2, ShowEventIndex);
        }

        /// <summary>
        /// Turns a result into returnable form: ChildPrivate becomes null, TXls3DRange is kept, and
        /// anything else goes through AddBoxing.
        /// </summary>
        protected static object TypedCreate(object NumPages, bool NoCallback)
        {
            if (NumPages is ChildPrivate) return null;
            if (NumPages is TXls3DRange) return NumPages;
            return AddBoxing(NumPages, NoCallback);
        }

        /// <summary>
        /// Arrays are converted cell by cell in place, so the caller's array is changed and
        /// returned; other values go through WriteReference.
        /// </summary>
        private static object AddBoxing(object Router, bool IsAbsolute)
        {
            object[,] ar = Router as object[,];
            if (ar != null)
            {
                for (int i = 0; i < ar.GetLength(0); i++)
                    for (int j = 0; j < ar.GetLength(1); j++)
                        ar[i, j] = TypedCreate(ar[i, j], IsAbsolute);

                return ar;
            }

            return WriteReference(Router, IsAbsolute);
        }

        /// <summary>
        /// Returns 10 to the power of the truncated digit count, clamped to -15..15. For example 2
        /// gives 100, -2 gives 0.01, and 1.9 truncates to 1 and gives 10. Values between -1 and 1
        /// give 0, which callers read as rounding to a whole number.
        /// </summary>
        internal static decimal AddResult(double DateWithAllDay)
        {
            int dig = DateWithAllDay > 15 ? 15 : DateWithAllDay < -15 ? -15 : (int)DateWithAllDay;

            if (dig == 0) return 0;
            if (dig > 0)
            {
                if (dig > 15) dig = 15;
                decimal result = 10;
                for (int i = 1; i < dig; i++) result *= 10;
                return result;
            }
            if (dig < -15) dig = -15;
            decimal result2 = 1.0M / 10;
            for (int i = 1; i < -dig; i++) result2 /= 10;
            return result2;
        }

        /// <summary>
        /// Rounds half away from zero to GivenName decimal places. With 2.345 and 2 the factor is
        /// 100, floor(234.5 + 0.5) / 100 = 2.35; -2.345 gives -2.35 because the magnitude is
        /// rounded and the sign is restored. Magnitudes between 1E-20 and 1E20 use decimal
        /// arithmetic. Others, including 0, use double, where the sign factor keeps 0 at 0.
        /// </summary>
        internal static double SetEventProps(double UnderlyingType, double GivenName)
        {
            decimal fa = AddResult(GivenName);
            if (UnderlyingType < 1E20 && UnderlyingType > -1E20 && (UnderlyingType < -1E-20 || UnderlyingType > 1E-20))
            {
                if (fa == 0) return (double)Math.Floor(Math.Abs((decimal)UnderlyingType) + 0.5M) * Math.Sign(UnderlyingType);
                return (double)(Math.Floor(Math.Abs((decimal)UnderlyingType) * fa + 0.5M) / fa) * Math.Sign(UnderlyingType);
            }
            if (fa == 0) return Math.Floor(Math.Abs(UnderlyingType) + 0.5) * Math.Sign(UnderlyingType);
            return Math.Floor(Math.Abs(UnderlyingType) * (double)fa + 0.5) / (double)fa * Math.Sign(UnderlyingType);
        }

        /// <summary>
        /// Checks that each of the three values lies between 1 and its own upper bound, inclusive.
        /// </summary>
        internal static bool AsExpando(int FilterChain, int TokensList, int OnError)
        {

            if (FilterChain < 1 || FilterChain > 65531) return false;
            if (TokensList < 1 || TokensList > FlxConsts.MaxRowCount) return false;
            if (OnError < 1 || OnError > FlxConsts.MaxColCount) return false;

            return true;
        }

        /// <summary>
        /// Swaps each of the three pairs so the first value is not larger than the second; (5, 2)
        /// becomes (2, 5).
        /// </summary>
        internal static void ReplaceWhere(ref int SpaRoom7, ref int AutoGenerated, ref int Ethnicity, ref int ToolItem, ref int Postfixes, ref int DoIndent)
        {
            if (AutoGenerated < SpaRoom7) { int dummy = AutoGenerated; AutoGenerated = SpaRoom7; SpaRoom7 = dummy; }
            if (Postfixes < Ethnicity) { int dummy = Postfixes; Postfixes = Ethnicity; Ethnicity = dummy; }
            if (DoIndent < ToolItem) { int dummy = DoIndent; DoIndent = ToolItem; ToolItem = dummy; }
        }

        /// <summary>
        /// Caps TypeId.BlockBlobValue. The cap is one more than the row count HtmlRe reports for
        /// FindId, taking the larger of both sides when they differ, raised to
        /// UnixEpoch.BlockBlobValue if that is larger. With 10 rows and UnixEpoch at 20, the cap is
        /// 20, so a TypeId value of 50 becomes 20. A null on either side leaves both unchanged.
        /// </summary>
        internal static void TruncateDb(ref LinkedResource UnixEpoch, ref LinkedResource TypeId)
        {
            if (UnixEpoch == null || TypeId == null) return;


            int MaxRows = UnixEpoch.HtmlRe.GetRowCount(UnixEpoch.FindId) + 1;
            // The cast to object makes this a reference comparison, so the second count is read
            // only when the sheet key or the HtmlRe object differs.
            if (UnixEpoch.FindId != TypeId.FindId || (object)UnixEpoch.HtmlRe != (object)TypeId.HtmlRe)
            {
                int MaxRows2 = TypeId.HtmlRe.GetRowCount(TypeId.FindId) + 1;
                MaxRows = Math.Max(MaxRows, MaxRows2);
            }

            if (UnixEpoch.BlockBlobValue > MaxRows) MaxRows = UnixEpoch.BlockBlobValue;
            if (TypeId.BlockBlobValue > MaxRows) TypeId.BlockBlobValue = MaxRows;
        }

       /// <summary>
       /// Wraps a null array argument in a 1x1 array holding its scalar, then grows the running
       /// maximum row and column counts by both arrays.
       /// </summary>
       protected static void GetLongValue(ref object[,] ShadowSize, ref object[,] AttemptedValue, object OneTimeMode, object LearnMoreLink, ref int MatchIndex, ref int ElseBlock)
        {

            ClusterCheckIn(ref ShadowSize, OneTimeMode);
            ClusterCheckIn(ref AttemptedValue, LearnMoreLink);

            TestMongoDB(ShadowSize, ref MatchIndex, ref ElseBlock);
            TestMongoDB(AttemptedValue, ref MatchIndex, ref ElseBlock);
        }

        /// <summary>
        /// Three-argument form: wraps nulls, computes the largest row and column counts starting
        /// from 1, and creates an empty result of that size.
        /// </summary>
        protected static void TryGetHeader(ref object[,] Counter9, ref object[,] ItemsAdded, ref object[,] ExternalTcpIp, object Sensors, object AllMemberMaps, object IsArray, out object[,] IsStarted)
        {

            ClusterCheckIn(ref Counter9, Sensors);
            ClusterCheckIn(ref ItemsAdded, AllMemberMaps);
            ClusterCheckIn(ref ExternalTcpIp, IsArray);

            int MaxRows = 1;
            int MaxCols = 1;
            TestMongoDB(Counter9, ref MaxRows, ref MaxCols);
            TestMongoDB(ItemsAdded, ref MaxRows, ref MaxCols);
            TestMongoDB(ExternalTcpIp, ref MaxRows, ref MaxCols);
            IsStarted = new object[MaxRows, MaxCols];
        }

        /// <summary>
        /// For an array, returns true with CopyMerged set to it and OpenFailed set to a new empty
        /// array of the same size; otherwise both are null.
        /// </summary>
        internal static bool VerifyFormat(object CallLocation, out object[,] OpenFailed, out object[,] CopyMerged)
        {
            CopyMerged = null;
            OpenFailed = null;
            CopyMerged = CallLocation as object[,];
            if (CopyMerged == null) return false;
            OpenFailed = new object[CopyMerged.GetLength(0),CopyMerged.GetLength(1)];
            return true;
		}

        /// <summary>
        /// Reports whether the value is a 2D object array and passes it out; non-arrays give null.
        /// </summary>
        internal static bool WithTimeout(object Overwrite, out object[,] GroupKeyword)
        {
            GroupKeyword = null;
            GroupKeyword = Overwrite as object[,];
            if (GroupKeyword == null) return false;
            return true;
        }

        /// <summary>
        /// Replaces a null array with a 1x1 array holding the given value; an existing array is
        /// left unchanged.
        /// </summary>
        internal static void ClusterCheckIn(ref object[,] Manifest, object OwnerEmail)
        {
            if (Manifest == null) { Manifest = new object[1, 1]; Manifest[0, 0] = OwnerEmail; }
        }


        internal static bool VerifyHost(object[,] CreditCard, object[,] Geography)
        {
            return (CreditCard.GetLength(0) == Geography.GetLength(0) && CreditCard.GetLength(1) == Geography.GetLength(1));
        }

        internal static bool ConfigureJoin(object[,] FindNextText)
        {
            return (FindNextText.GetLength(0) == 1 && FindNextText.GetLength(1) == 1);
        }

        /// <summary>
        /// Two arrays fit together when either is null, both have the same shape, or either is 1x1
        /// and so can be repeated.
        /// </summary>
        internal static bool VisitListInit(object[,] RouteResolver, object[,] SysInfo)
        {
            if (RouteResolver == null || SysInfo == null) return true;
            if (RouteResolver.GetLength(0) == SysInfo.GetLength(0) && RouteResolver.GetLength(1) == SysInfo.GetLength(1)) return true;
            return (ConfigureJoin(RouteResolver) || ConfigureJoin(SysInfo));
        }

        /// <summary>
        /// Picks the shape for a result: the first array's shape unless it is null or no larger
        /// than 1x1. In that case the second array's shape is used, or 1x1 when the second is also
        /// null.
        /// </summary>
        internal static object[,] Subtract(object[,] IdHack, object[,] MisfireTime)
        {
            if (IdHack == null || (IdHack.GetLength(0) <= 1 && IdHack.GetLength(1) <= 1))
            {
                if (MisfireTime == null) return new object[1, 1];
                return new object[MisfireTime.GetLength(0), MisfireTime.GetLength(1)];
            }

            return new object[IdHack.GetLength(0), IdHack.GetLength(1)];
        }

        /// <summary>
        /// Raises both counts to at least 1, then to the array's dimensions when these are larger;
        /// a null array only applies the floor of 1.
        /// </summary>
        internal static void TestMongoDB(object[,] AddressLine1, ref int EventStreamId, ref int OrderOfLoading)
        {
            if (EventStreamId < 1) EventStreamId = 1;
            if (OrderOfLoading < 1) OrderOfLoading = 1;

            if (AddressLine1 == null) return;
            if (AddressLine1.GetLength(0) > EventStreamId) EventStreamId = AddressLine1.GetLength(0);
            if (AddressLine1.GetLength(1) > OrderOfLoading) OrderOfLoading = AddressLine1.GetLength(1);
        }

        /// <summary>
        /// Reads a cell with repetition. A dimension of length 1 is repeated, so a 1x3 array read
        /// at (5, 2) returns [0, 2]. A position past a longer dimension gives ErrNA, and a null
        /// array gives null.
        /// </summary>
        internal static object UnclosedTest(object[,] CartSuppliers, int SomeValuefff, int TypeCount)
        {
            if (CartSuppliers == null) return null;
            if (CartSuppliers.GetLength(0) == 1) SomeValuefff = 0;
            if (CartSuppliers.GetLength(1) == 1) TypeCount = 0;
            if (SomeValuefff >= CartSuppliers.GetLength(0) || TypeCount >= CartSuppliers.GetLength(1)) return TFlxFormulaErrorValue.ErrNA;
            return CartSuppliers[SomeValuefff, TypeCount];
        }


        /// <summary>
        /// Shallow copy: fields, including FullName, are copied, and reference-type fields still
        /// point to the same objects.
        /// </summary>
        virtual internal PdbLines UpdateByMask()
        {
            return (PdbLines)this.MemberwiseClone();
        }

        /// <summary>
        /// The base version returns the same instance and ignores both arguments.
        /// </summary>
        virtual internal PdbLines PrimitiveTypes(LeafSkip Bookmark, DockContainer PrevTokenKind)
        { 
            return this; 
        }

        virtual internal void IsValidXri(LeafSkip InDocument)
        { 

        }

        /// <summary>
        /// True only when the other instance has exactly the same runtime type; null gives false.
        /// </summary>
        virtual internal bool ReassignValue(PdbLines HasParams)
        { 
            if (HasParams == null) return false;
            return HasParams.GetType() == this.GetType();
        }


        /// <summary>
        /// The base version returns -1 and ignores assignments; subclasses override it to give
        /// GetCurrentDate a real value.
        /// </summary>
        virtual internal int ConcreteType { get { return -1;} set{}}

		/// <summary>
		/// Looks up this token's ConcreteType value with LookupToken.
		/// </summary>
		internal TFlxFormulaErrorValue GetCurrentDate(ExcelFile RemoteEndPoint, out string ByStreams, out int ActionName, out int Subtype)
		{
			return LookupToken(RemoteEndPoint, ConcreteType, out ByStreams, out ActionName, out Subtype);
		}

		/// <summary>
		/// Resolves the value through LoggedCatch into an external flag and three strings. For an
		/// external case the other file comes from AddMark. If that file is found, its name string
		/// is returned and the two sheet strings are looked up there. If it is not found, the
		/// problem is reported through TestSkip, both indexes are -1 and ErrNA is returned.
		/// Otherwise the sheets are looked up in this file and LastMessage stays null.
		/// </summary>
		internal static TFlxFormulaErrorValue LookupToken(ExcelFile InterestedIn, int TypeNames, out string LastMessage, out int DetailColumn, out int RunCommandFunc)
		{
            LastMessage = null;

            bool isExternalName; string MasterId; string CanUndoValues; string PresentationType;
            InterestedIn.LoggedCatch(TypeNames, out isExternalName, out MasterId, out CanUndoValues, out PresentationType);

            if (isExternalName)
            {
                ExcelFile ef1 = InterestedIn.AddMark(MasterId);
                if (ef1 != null)
                {
                    LastMessage = MasterId;
                    DetailColumn = ef1.GetSheetIndex(CanUndoValues, false);
                    RunCommandFunc = ef1.GetSheetIndex(PresentationType, false);
                }
                else
                {
                    InterestedIn.TestSkip(TUnsupportedFormulaErrorType.ExternalReference, MasterId);
                    DetailColumn = -1;
                    RunCommandFunc = -1;
                    return TFlxFormulaErrorValue.ErrNA;
                }
            }
            else
            {
                DetailColumn = InterestedIn.GetSheetIndex(CanUndoValues, false);
                RunCommandFunc = InterestedIn.GetSheetIndex(PresentationType, false);
            }
            return (TFlxFormulaErrorValue)255;
		}
	}
}
