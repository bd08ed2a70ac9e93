/*
 * Builds function tokens for the formula evaluator. TFunctionToken holds the function definition,
 * argument count and token kind, and shares copies of other kinds through a TTokenCache.
 * TUnaryNumberFunction and PersonalInfo turn their arguments into doubles and call an abstract
 * method on them; when an argument is an array they repeat this for each cell, turning exceptions
 * into error values. PropertyKey folds any number of scalar or array arguments into a running
 * value, or into a sum or product with a count (TValueAndCount), which WriteEnd turns into an
 * average or a count. MemberMap and PropertyHelper are two such averages.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Pairs a function definition with the cache that a new token registers itself in; when Cache
	/// is null the token is not registered.
	/// </summary>
	internal struct TFunctionAndCache
	{
		internal TTokenCache Cache;
		internal TBuiltInFunctionDef Function;

		internal TFunctionAndCache(TBuiltInFunctionDef HasFiles, TTokenCache MultipleEntry)
		{
			Function = HasFiles;
            Cache = MultipleEntry;
        }
	}

    /// <summary>
    /// Base of the function tokens here. It holds the token kind and the function definition, and
    /// clones made by ForController share that definition.
    /// </summary>
    internal abstract class TFunctionToken : TParsedToken
	{
        private TParsedTokenKind FTokenKind;
        [Borrower]
        protected TBuiltInFunctionDef FFunction;

        /// <summary>
        /// When a cache is given, the new token is stored under the function's LastTag, its kind
        /// and its argument count, so ForController can find it later instead of cloning again.
        /// </summary>
        protected TFunctionToken(int ReceiveCalls, TParsedTokenKind Reject, TFunctionAndCache MaxDepth) : base(ReceiveCalls)
        {
            FTokenKind = Reject;
            FFunction = MaxDepth.Function;
            if (MaxDepth.Cache != null) MaxDepth.Cache.AddToken(MaxDepth.Function.LastTag, Reject, ReceiveCalls, this);
        }

        internal override TParsedTokenKind TokenKind => FTokenKind;

        internal override void SetTokenKind(TParsedTokenKind StateValue)
        {
            FTokenKind = StateValue;
        }

        internal virtual bool MediaBubbling5()
		{
			return false;
		}

        /// <summary>
        /// Returns a token for the same function with the requested kind. That is this token when
        /// the kind already matches, the cached one when the cache has it, and otherwise a new
        /// clone, which is cached under the same key so the next request reuses it.
        /// </summary>
        internal override TParsedToken ForController(TParsedTokenKind QueryResult, TTokenCache Rulers)
        {
			if (QueryResult == FTokenKind) return this;
			if (Rulers.TryGetToken(FFunction.LastTag, QueryResult, FArgCount, out TFunctionToken same)) return same;

            // MemberwiseClone gives a shallow copy, so the clone shares FFunction with this
            // instance.
            same = (TFunctionToken)MemberwiseClone();
            // Only the clone's kind changes; this instance keeps its own.
            same.FTokenKind = QueryResult;
            Rulers.AddToken(FFunction.LastTag, QueryResult, FArgCount, same);

            return same;
        }

        internal override TParsedToken TestNoLock() { return this; }

        internal TBuiltInFunctionDef Substitute2() { return FFunction; }


        internal override bool GetCursorPos(TParsedToken Heading)
        {
            if (!(Heading is TFunctionToken o)) return false;
	
			// Equality compares the type, the argument count and the same FFunction
			// reference.
			if (o.FTokenKind != FTokenKind || o.FArgCount != FArgCount || o.FFunction != FFunction) 
                return false;
	
			return true;
		}
    }

    /// <summary>
    /// Base for functions of one numeric argument. Subclasses supply MinusKey1, which maps the
    /// double to the result and may throw.
    /// </summary>
    internal abstract class TUnaryNumberFunction: TFunctionToken
	{
		protected abstract object MinusKey1(double BaseCodec, bool Partitions);

		protected TUnaryNumberFunction(TParsedTokenKind NameToken, TFunctionAndCache TypeFullName) : base(1, NameToken, TypeFullName){}

		internal override object Evaluate(TParsedTokenList VisualElement, TFormulaCellContext SmtpPassword, TRangeAggregator OrderOfLoading, TEvalState ExceptionType, TEvaluationId MeetingInfo)
		{
			double d1 = 0;
	        object[,] array;
            // Without fills either d1 with a scalar or array with the argument's array. A non-null
            // return is an error and ends the evaluation.
            object Err = Without(VisualElement, SmtpPassword, ExceptionType, MeetingInfo, ref d1, out array);
	        if (Err != null) return Err;

	        if (array != null)
	        {
	            // The result has the argument array's shape, with one output cell for each input
	            // cell.
	            object[,] ret = new object[array.GetLength(0), array.GetLength(1)];
	            for (int r = 0; r < ret.GetLength(0); r++)
	                for (int c = 0; c < ret.GetLength(1); c++)
	                {
	                    // CharLeft loads the element into d1 and returns true when it can be
	                    // computed. When it returns false, MinusKey1 is skipped and the cell keeps
	                    // whatever CharLeft wrote into ret, if anything.
	                    bool IsEmpty4 = CharLeft(ref ret, ref array, r, c, out d1, SmtpPassword.Dates1904);
	                    if (IsEmpty4)
	                    {
	                        // An exception affects only its own cell, so the other cells are still
	                        // computed. OverflowException derives from ArithmeticException, so it
	                        // has to be caught first to give ErrNum rather than ErrValue.
	                        try
	                        {
	                            ret[r, c] = MinusKey1(d1, SmtpPassword.Dates1904);
	                        }
	                        catch (FlexCelException)
	                        {
	                            ret[r, c] = TFlxFormulaErrorValue.ErrNA;
                            }
                            catch (System.FormatException)
	                        {
	                            ret[r, c] = TFlxFormulaErrorValue.ErrValue;
                            }
	                        catch (System.OverflowException)
	                        {
	                            ret[r, c] = TFlxFormulaErrorValue.ErrNum;
                            }
                            catch (System.ArithmeticException)
	                        {
	                            ret[r, c] = TFlxFormulaErrorValue.ErrValue;
                            }
                            catch (System.ArgumentOutOfRangeException) 
	                        {
	                            ret[r, c] = TFlxFormulaErrorValue.ErrNum;
                            }
                        }
	                }
	            return SetFullName(ret);
	        }
	        else return MinusKey1(d1, SmtpPassword.Dates1904);
	    }
	}

    /// <summary>
    /// Base for functions with a fixed number of numeric arguments (FArgCount). BinaryFold gets all
    /// of them as one double array and may throw.
    /// </summary>
    internal abstract class PersonalInfo : TFunctionToken
    {
        protected abstract object BinaryFold(double[] FavoriteNumber, bool RouteCache);

        protected PersonalInfo(int MojeIme, TParsedTokenKind EllipseOffset, TFunctionAndCache CommandType) : base(MojeIme, EllipseOffset, CommandType) { }

        internal override object Evaluate(TParsedTokenList QuitMenuItem, TFormulaCellContext LastSegment, TRangeAggregator CompletionData, TEvalState Policies, TEvaluationId WriteCount2)
        {
            // d holds one double for each argument and array holds one optional array for each
            // argument. InitVars may preset d before any argument is read.
            double[] d = new double[FArgCount];
            object[][,] array = new object[FArgCount][,];

            InitVars(ref d);

            bool isArray = false;

            for (int i = 0; i < FArgCount; i++)
            {
                // Arguments are read in order, and the first error returned ends the evaluation
                // before the later arguments are read.
                object err = Without(QuitMenuItem, LastSegment, Policies, WriteCount2, ref d[i], out array[i]);
                if (err != null) return err;
                if (array[i] != null) isArray = true;
            }

            // If at least one argument is an array, the result is an array computed cell by cell;
            // otherwise BinaryFold runs once on the scalars.
            if (isArray)
            {
                int rows = 1;
                int cols = 1;

                // DualIdentifier runs on each neighbouring pair of arguments and adjusts rows and
                // cols, which start at 1. With three arguments it runs for (0,1) and then (1,2).
                for (int i = 0; i < FArgCount - 1; i++)
                {
                    DualIdentifier(ref array[i], ref array[i + 1], d[i], d[i + 1], ref rows, ref cols);
                }
                // A lone argument has no neighbour to be paired with above: its array sizes the result.
                if (FArgCount == 1) CreateCache(array[0], ref rows, ref cols);

                object[,] Result = new object[rows, cols];

                for (int r = 0; r < Result.GetLength(0); r++)
                    for (int c = 0; c < Result.GetLength(1); c++)
                    {
                        // A cell is computed only when CharLeft succeeds for every argument. The
                        // first argument for which it returns false stops the check, and that cell
                        // skips BinaryFold. d is reused, so it is reloaded for every cell.
                        bool IsEmpty = true;
                        for (int i = 0; i < FArgCount; i++)
                        {
                            bool IsEmpty4 = CharLeft(ref Result, ref array[i], r, c, out d[i], LastSegment.Dates1904);
                            if (!IsEmpty4)
                            {
                                IsEmpty = false;
                                break;
                            }
                        }
                        if (IsEmpty)
                        {
                            // Exceptions are mapped to error values as in TUnaryNumberFunction,
                            // with OverflowException caught before its base ArithmeticException.
                            try
                            {
                                Result[r, c] = BinaryFold(d, LastSegment.Dates1904);
                            }
                            catch (FlexCelException)
                            {
                                Result[r, c] = TFlxFormulaErrorValue.ErrNA;
                            }
                            catch (System.FormatException)
                            {
                                Result[r, c] = TFlxFormulaErrorValue.ErrValue;
                            }                           
                            catch (System.OverflowException)
                            {
                                Result[r, c] = TFlxFormulaErrorValue.ErrNum;
							}
							catch (System.ArithmeticException)
                            {
                                Result[r, c] = TFlxFormulaErrorValue.ErrValue;
							}
                            catch (System.ArgumentOutOfRangeException) 
                            {
                                Result[r, c] = TFlxFormulaErrorValue.ErrNum;
                            }
                        }
                    }
                return SetFullName(Result);
            }
            else return BinaryFold(d, LastSegment.Dates1904);
        }

        /// <summary>
        /// Here you can add custom initializations. For example for a min, you want to initialize d to +Infinity.
        /// Initial value is 0.
        /// </summary>
        protected virtual void InitVars(ref double[] PropertyMaps)
        {
        }
    }

	/// <summary>
	/// Token for a function that cannot be evaluated. It reports MissingFunction with the
	/// function's RegexType, or "Unknown Function" when that is null, and yields ErrNA.
	/// </summary>
	internal sealed class CV_int: TFunctionToken
	{
        internal CV_int(int SenderFactory, TParsedTokenKind WrittenEvents, TFunctionAndCache Centimeters) : base(SenderFactory, WrittenEvents, Centimeters){}

        internal override object Evaluate(TParsedTokenList Substitution, TFormulaCellContext Representation, TRangeAggregator AskForLocation, TEvalState UniqueKey, TEvaluationId Transient)
        {
            string fn = FFunction.RegexType != null ? FFunction.RegexType : "Unknown Function";
            Representation.ListIterations(TUnsupportedFormulaErrorType.MissingFunction, fn);
            return TFlxFormulaErrorValue.ErrNA;
        }
    }

    /// <summary>
    /// Base for functions that fold many arguments into one number. CurrentTotal is the index of
    /// the first argument that takes part. TagLine makes non-numeric values other than logicals
    /// count as 0 in ReassignValue. StateArray makes missing arguments be skipped instead of
    /// counted as 0.
    /// </summary>
    internal abstract class PropertyKey : TFunctionToken
    {
		protected int CurrentTotal;
        protected bool TagLine;
        protected bool StateArray;
        internal PropertyKey(int Flags32, TParsedTokenKind DelegateType, TFunctionAndCache Containers, int Exclude, bool Protected, bool DeclaredKeys) : base(Flags32, DelegateType, Containers)
        {
			CurrentTotal = Exclude;
            TagLine = Protected;
            StateArray = DeclaredKeys;
        }
        
        /// <summary>
        /// Folds the arguments through Start4 into Low. Once an argument comes back as an array
        /// that Equality3 accepts, folding moves into an array of running values with that array's
        /// shape. LowValues stays true until the first number is folded and is passed to Start4 as
        /// the first-value flag.
        /// </summary>
        internal override object Evaluate(TParsedTokenList DefaultToken, TFormulaCellContext InpcProperty, TRangeAggregator SystemFlags, TEvalState Interactivity, TEvaluationId MetaWriteRole)
        {
	        bool LowValues = true;
	        double Low = 0.0d;
	        object[,] lowArray = null;
	        bool[,] isArgLow = null;

	        // BusEvents is forced on while the arguments are evaluated and restored in finally, so
	        // the caller's setting survives an early return or an exception.
	        bool oldBusEvents = Interactivity.BusEvents;
	        Interactivity.BusEvents = true;
	        try
	        {
	            for (int i = CurrentTotal; i < FArgCount; i++)
	            {
	                // MapDefined is cleared before each argument so that, after evaluation, it
	                // reflects only that argument.
	                Interactivity.MapDefined = false;
	                object Value = DefaultToken.EvaluateNextWith(InpcProperty, SystemFlags, Interactivity, MetaWriteRole);
	                object[,] valueArray = Value as object[,];
	                if (valueArray != null)
	                {
	                    if (Interactivity.MapDefined && Equality3(valueArray))
	                    {
	                        ApplyMisfire(InpcProperty, SystemFlags, Interactivity, MetaWriteRole, LowValues, Low, ref lowArray, ref isArgLow, Value, valueArray);
	                        continue;
	                    }
	                    // Arrays that are not handled element by element are collapsed by
	                    // Test1747Case2 and then treated as a scalar.
	                    Value = SystemFlags.Test1747Case2(valueArray);
	                }

	                if (lowArray == null)
	                {
	                    // While there is no array result, each scalar is folded into Low, and an
	                    // error ends the evaluation with that error.
	                    var err = DoParse(Value, InpcProperty, SystemFlags, ref Low, ref LowValues);
	                    if (err == (TFlxFormulaErrorValue)byte.MaxValue) continue;
	                    return err;
	                }
	                // Once an array result exists, a later scalar is folded into every element of
	                // it that is not already an error.
	                IsNextToMargin(InpcProperty, SystemFlags, lowArray, isArgLow, Value, null);
	            }
	            // An array result is returned in place of Low even when scalars came first,
	            // because ApplyMisfire seeds each element with the scalar total so far.
	            if (lowArray != null) return lowArray;
	        }
	        finally
	        {
	            Interactivity.BusEvents = oldBusEvents;
            }

            return Low;
        }

	    /// <summary>
	    /// Folds one array argument into the running array. The first array creates the running
	    /// values in its own shape, seeding every element with Low and the first-value flag. Later
	    /// arrays reshape each dimension through GetValueFromY, where a size of 1 broadcasts. For
	    /// example, a running 1x3 array with a 4x3 argument becomes 4x3, with row 0 copied into
	    /// every row.
	    /// </summary>
	    private void ApplyMisfire(TFormulaCellContext IsDefType, TRangeAggregator ModelResult, TEvalState NumberToReturn, TEvaluationId OriginalXri, bool CreateDirs, double ValueIUser, ref object[,] ControlName, ref bool[,] IsExtension, object Expires, object[,] Translations)
	    {
	        object[,] low2;
	        if (ControlName == null)
	        {
	            ControlName = new object[Translations.GetLength(0), Translations.GetLength(1)];
	            IsExtension = new bool[Translations.GetLength(0), Translations.GetLength(1)];
	            for (int i = 0; i < ControlName.GetLength(0); i++)
	                for (int j = 0; j < ControlName.GetLength(1); j++)
	                {
	                    IsExtension[i, j] = CreateDirs;
	                    ControlName[i, j] = ValueIUser;
	                }
	        }
	        else
	        {
	            // The flag array is always created together with the value array, so a missing
	            // flag array is an internal error.
	            if (IsExtension == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
	            int MaxRows = ControlName.GetLength(0);
	            int MaxCols = ControlName.GetLength(1);

	            int Rows = Translations.GetLength(0);
	            int Cols = Translations.GetLength(1);

	            int newRows = GetValueFromY(MaxRows, Rows);
	            int newCols = GetValueFromY(MaxCols, Cols);
	            if (newRows != MaxRows || newCols != MaxCols)
	            {
	                // The flags are rebuilt only when a dimension grows, which happens only from
	                // size 1. When the shape only shrinks, the larger flag array is kept and only
	                // its leading part is used.
	                if (newRows > MaxRows || newCols > MaxCols)
	                {
	                    bool[,] lowArg = new bool[newRows, newCols];
	                    bool rowSingle = IsExtension.GetLength(0) == 1;
	                    bool colSingle = IsExtension.GetLength(1) == 1;

	                    for (int i = 0; i < lowArg.GetLength(0); i++)
	                        for (int j = 0; j < lowArg.GetLength(1); j++)
	                        {
	                            int Ri = rowSingle ? 0 : i;
	                            int Ci = colSingle ? 0 : j;

	                            lowArg[i, j] = IsExtension[Ri, Ci];
	                        }

	                    IsExtension = lowArg;
	                }

	                // Values are copied into the new shape in the same way; a shrinking dimension
	                // keeps its leading rows or columns.
	                low2 = new object[newRows, newCols];
	                
	                bool rowSingle2 = ControlName.GetLength(0) == 1;
	                bool colSingle2 = ControlName.GetLength(1) == 1;

	                for (int i = 0; i < low2.GetLength(0); i++)
	                    for (int j = 0; j < low2.GetLength(1); j++)
	                    {
	                        int Ri = rowSingle2 ? 0 : i;
	                        int Ci = colSingle2 ? 0 : j;

	                        low2[i, j] = ControlName[Ri, Ci];
	                    }

	                ControlName = low2;
	            }
	        }

	        // Each element of the argument is evaluated through Murmur2Unsafe.DeleteUser before it
	        // is folded in.
	        low2 = new object[Translations.GetLength(0), Translations.GetLength(1)];

	        for (int i = 0; i < Translations.GetLength(0); i++)
	            for (int j = 0; j < Translations.GetLength(1); j++)
	            {
	                low2[i, j] = Murmur2Unsafe.DeleteUser(IsDefType, ModelResult, NumberToReturn, OriginalXri, Translations[i, j]);
	            }

	        IsNextToMargin(IsDefType, ModelResult, ControlName, IsExtension, Expires, low2);
        }

	    /// <summary>
	    /// Returns the other value if one of notifications or rights is 1, or the smaller of both otherwise.
	    /// </summary>
	    private int GetValueFromY(int Notifications, int Rights)
	    {
	        // For example, (5,1) gives 5, (1,3) gives 3, and both (5,3) and (3,5) give 3, so a
	        // size of 1 never limits the result.
	        if (Rights == 1) return Notifications;
	        if (Rights < Notifications || Notifications == 1) return Rights;
	        return Notifications;
        }

	    /// <summary>
	    /// Folds a value into each element of Statuses that is not already an error. The value is
	    /// the scalar AsOfUtc, or the matching element of IsTopLevel when that is given, with a
	    /// dimension of 1 broadcast. An element that gets an error keeps it from then on.
	    /// </summary>
	    private void IsNextToMargin(TFormulaCellContext RowKey, TRangeAggregator GenderEncoder, object[,] Statuses, bool[,] HasChildNodes, object AsOfUtc, object[,] IsTopLevel)
	    {
	        for (int i = 0; i < Statuses.GetLength(0); i++)
	            for (int j = 0; j < Statuses.GetLength(1); j++)
	            {
	                if (!(Statuses[i, j] is TFlxFormulaErrorValue))
	                {
	                    double qs = (double)Statuses[i, j];
	                    object Value;
	                    if (IsTopLevel == null) Value = AsOfUtc;
	                    else
	                    {
	                        int Rv = IsTopLevel.GetLength(0) == 1 ? 0 : i;
	                        int Cv = IsTopLevel.GetLength(1) == 1 ? 0 : j;
	                        Value = IsTopLevel[Rv, Cv];
	                    }
	                    // HasChildNodes[i, j] is this element's own first-value flag, and DoParse
	                    // clears it once a number has been folded in.
	                    var err2 = DoParse(Value, RowKey, GenderEncoder, ref qs, ref HasChildNodes[i, j]);
	                    if (err2 != (TFlxFormulaErrorValue)byte.MaxValue) Statuses[i, j] = err2;
	                    else Statuses[i, j] = qs;
	                }
	            }
	    }

        /// <summary>
        /// Folds one value into SpaRoom15 through Start4. An error is returned as it is, null adds
        /// nothing, and a value that Whitespace cannot turn into a double gives ErrValue. The
        /// byte.MaxValue cast is the "no error" result that the callers test for.
        /// </summary>
        private TFlxFormulaErrorValue DoParse(object ElementCount, TFormulaCellContext Journal, TRangeAggregator PointerAddress, ref double SpaRoom15, ref bool FileSummaries)
        {
            if (ElementCount is TFlxFormulaErrorValue result) return result;
                    
            if (ElementCount != null)
            {
                if (!StateArray || !(ElementCount is TMissingArg)) //Empty cells are ignored when StateArray is set.
                {
                    if (Whitespace(ElementCount, out double d, Journal.Dates1904))
                    {
                        Start4(d, ref SpaRoom15, FileSummaries, PointerAddress);
                        FileSummaries = false;
                    }
                    else return TFlxFormulaErrorValue.ErrValue;
                }
            }

            return (TFlxFormulaErrorValue)byte.MaxValue;
	    }

        /// <summary>
        /// Turns the sum and count from ResetValues into a result: the count when IsDisposed is
        /// set, and otherwise the average, with ErrDiv0 when nothing was counted. For example,
        /// values 2, 4 and 9 give 15 / 3 = 5.
        /// </summary>
        internal object WriteEnd(TParsedTokenList TypeParsers, TFormulaCellContext ArrowToken, TRangeAggregator LastMessage, TEvalState LastIntent, TEvaluationId IsAddOn, bool IsDisposed)
        {
            object err = ResetValues(TypeParsers, ArrowToken, LastMessage, LastIntent, IsAddOn, IsDisposed, false);

            if (err is TFlxFormulaErrorValue errorValue) return errorValue;
            if (!(err is TValueAndCount s)) return TFlxFormulaErrorValue.ErrNA;

            if (IsDisposed)
                return (double)s.Count;

            if (s.Count == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return s.Value / s.Count;
        }

        /// <summary>
        /// Passes this token's argument range and flags to ReassignValue. ColorInLow keeps going
        /// past errors, and IsFrozen selects a product instead of a sum.
        /// </summary>
        internal object ResetValues(TParsedTokenList Widget, TFormulaCellContext CssResponse, TRangeAggregator LookupIndex, TEvalState BuildInfo, TEvaluationId TextEffects, bool ColorInLow, bool IsFrozen)
        {
            return ReassignValue(FArgCount, CurrentTotal, StateArray, TagLine, Widget, CssResponse, LookupIndex, BuildInfo, TextEffects, ColorInLow, IsFrozen);
        }

        /// <summary>
        /// Evaluates arguments Superposition through IsSynthetic - 1 in order, folding their
        /// numbers into d and counting them in n. With CurrentView set, numbers are multiplied
        /// instead of added, and the first one is added to 0: values 2 and 3 give d = 2, then 6,
        /// with n = 2. Unless VarCallsites is set, the first error stops the fold and is returned.
        /// </summary>
        protected static object ReassignValue(int IsSynthetic, int Superposition, bool NamespaceUri, bool Lightness, TParsedTokenList Confirm, TFormulaCellContext MailSourceType, TRangeAggregator ImportsClauses, TEvalState Cookie, TEvaluationId StartKey, bool VarCallsites, bool CurrentView)
        {
            long n = 0;
            double d = 0;

            for (int i = Superposition; i < IsSynthetic; i++)
            {
                object Value = Confirm.EvaluateNextWith(MailSourceType, ImportsClauses, Cookie, StartKey);
                if (!VarCallsites && Value is TFlxFormulaErrorValue)
                    return Value;

                if (Value is object[,] valueArray)
                {
                    Value = ImportsClauses.Test1747Case2(valueArray);
                    if (!VarCallsites && Value is TFlxFormulaErrorValue)
                        return Value;
                }

                if (Value is TValueAndCount avg)
                {
                    // A partial result is multiplied in only when its count is above 0, so a
                    // partial result that counted nothing leaves the product unchanged.
                    if (CurrentView && n > 0)
                    {
                        if (avg.Count > 0)
                            d *= avg.Value;
                    }
                    else d += avg.Value;
                    n += avg.Count;
                }
                else
                {
                    // A missing argument becomes 0 unless NamespaceUri is set.
                    if (Value is TMissingArg && !NamespaceUri) Value = 0.0;
                    Value = ReadFile(Value, MailSourceType.Dates1904);

                    // A logical value typed in the arguments counts as 1 or 0 (in a range it is left out).
                    if (Value is bool boolVal)
                    {
                        if (boolVal) Value = 1.0; else Value = 0.0;
                    }
                    else if (Lightness && Value != null && !(Value is double)) Value = 0.0;

                    //Add numbers in string cells.
                    if (Value is string str && !string.IsNullOrEmpty(str))
                    {
                        // Text is tried first as a number in the current culture, then as a date
                        // converted to a serial number. An empty string is not parsed and not
                        // counted. When Lightness is set, text has already been turned into 0
                        // above, so this branch runs only without it.
                        if (BaseType.TryParseNumber(str, System.Globalization.CultureInfo.CurrentCulture, out double sval))
                        {
                            Value = sval;
                        }
                        else if (BaseType.TryParseDate(str, MailSourceType.Dates1904, out DateTime val))
                        {
                            Value = FlxDateTime.ToOADate(val, MailSourceType.Dates1904);
                        }
                        else if (!VarCallsites) return TFlxFormulaErrorValue.ErrValue; // Other text typed in the arguments.
                    }

                    if (Value is double)
                    {
                        // In product mode, a value of 0 or less gives ErrNum.
                        if (CurrentView && (double)Value <= 0)
                            return TFlxFormulaErrorValue.ErrNum;

                        if (CurrentView && n > 0)
                        {
                            d *= (double)Value;
                        }
                        else d += (double)Value;

                        n++;
                    }
                }
            }

            return new TValueAndCount(d, n);
        }

        /// <summary>
        /// Folds one number into the running value; the base version does nothing. SchedulerType is
        /// true only for the first number folded into that running value.
        /// </summary>
        internal virtual void Start4(double OperatorToken, ref double HasSymbols, bool SchedulerType, TRangeAggregator Component2)
        {
        }

        #region The same flags and sum under the names the variance functions (TVarianceFunction) use
        protected bool EncMap => StateArray;
        protected bool Policies => TagLine;

        protected static object TestMySql65(int IsSynthetic, int Superposition, bool NamespaceUri, bool Lightness, TParsedTokenList Confirm, TFormulaCellContext MailSourceType, TRangeAggregator ImportsClauses, TEvalState Cookie, TEvaluationId StartKey, bool MatrixVul, bool TotalTime)
        {
            return ReassignValue(IsSynthetic, Superposition, NamespaceUri, Lightness, Confirm, MailSourceType, ImportsClauses, Cookie, StartKey, MatrixVul, TotalTime);
        }
        #endregion
    }

    /// <summary>
    /// Partial result of an aggregate: Value is the sum or product so far, and Count is how many
    /// numbers went into it.
    /// </summary>
    internal class TValueAndCount
    {
        public double Value;
        public long Count;
        public bool InsideGrip;
        public TFlxFormulaErrorValue Custom;

        public TValueAndCount(double LastWriteTime, long FieldProps)
        {
            Value = LastWriteTime;
	        Count = FieldProps;
            InsideGrip = false;
	    }

        /// <summary>
        /// Combines two sums by adding values and counts, so (5, 2) and (3, 1) give (8, 3).
        /// </summary>
        internal TValueAndCount RedirectAction(TValueAndCount PaddingFactor)
        {
            return new TValueAndCount(Value + PaddingFactor.Value, Count + PaddingFactor.Count);
        }

        /// <summary>
        /// Combines two products. A side that counted nothing is ignored and the other side is
        /// returned as it is. Otherwise values multiply and counts add, so (6, 2) and (4, 1) give
        /// (24, 3).
        /// </summary>
        internal TValueAndCount DispatchTo(TValueAndCount IsUnknownBang)
        {
            if (Count == 0) return IsUnknownBang;
            if (IsUnknownBang.Count == 0) return this;

            return new TValueAndCount(Value * IsUnknownBang.Value, Count + IsUnknownBang.Count);
        }

        internal TValueAndCount PullAll(TValueAndCount FileReader, double Script)
        {
            return new TValueAndCount(Value + FileReader.Value, Count + FileReader.Count);
        }

        internal TValueAndCount GetException(TValueAndCount DefaultFilter, double Decorator, int IsError)
        {
            return new TValueAndCount(Value + DefaultFilter.Value, Count + DefaultFilter.Count);
        }

        internal TValueAndCount OnActionUndone(TValueAndCount TooltipText, double ModifierTokens)
        {
            return new TValueAndCount(Value + TooltipText.Value, Count + TooltipText.Count);
        }
    }

    /// <summary>
    /// Averages all arguments from the first one, using Evaluator.ReadingMode as the range
    /// aggregator. Missing arguments count as 0, and text follows ReassignValue's parsing rules.
    /// </summary>
    internal sealed class MemberMap : PropertyKey
    {
        internal MemberMap(int CommitPosition, TParsedTokenKind Tomorrow, TFunctionAndCache TypeNames) : base(CommitPosition, Tomorrow, TypeNames, 0, false, false) { }

        internal override object Evaluate(TParsedTokenList HttpCache, TFormulaCellContext MessageLength, TRangeAggregator Attendees, TEvalState Buttons, TEvaluationId Domain)
        {
            return WriteEnd(HttpCache, MessageLength, Evaluator.ReadingMode, Buttons, Domain, false);
        }
	}

	/// <summary>
	/// Computes the same average as MemberMap, but with TagLine set, so any non-numeric value that
	/// is not a logical counts as 0. It uses Evaluator.SearchTextBox as the range aggregator.
	/// </summary>
	internal sealed class PropertyHelper : PropertyKey
    {
        internal PropertyHelper(int ByteCount, TParsedTokenKind UndoStack, TFunctionAndCache Country) : base(ByteCount, UndoStack, Country, 0, true, false) { }

        internal override object Evaluate(TParsedTokenList CCFormat, TFormulaCellContext DepartureTime, TRangeAggregator OnError, TEvalState ErrorCode, TEvaluationId DataSize)
        {
            return WriteEnd(CCFormat, DepartureTime, Evaluator.SearchTextBox, ErrorCode, DataSize, false);
        }
	}
}
