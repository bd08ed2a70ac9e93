/*
 * Function tokens of a formula evaluator and the numeric aggregation they share. Asserts ties a
 * token kind and argument count to a function, and a token cache keeps one instance per
 * combination. BoolConstant parses its single argument, element by element when it is an array.
 * ActionOption folds arguments into a running double through the Start4 hook and switches to
 * per-cell totals for qualifying arrays, while its static Disable gathers a sum or product with a
 * count. PolygonData and TypeOfField turn such totals into geometric and harmonic means.
 */
using System;

namespace FlexCel.Core
{
	internal abstract class Asserts : TParsedToken
	{
		
		
		/// <summary>
		/// The token kind; CaptureHeader changes it in place, while ForController changes it only
		/// on a copy.
		/// </summary>
		private TParsedTokenKind SimpleOperand;
		[Borrower] protected JobRunShell JumpList;

		/// <summary>
		/// When a cache is supplied, the new token registers itself under its function's
		/// WriterList, kind and argument count, which is the key that ForController later looks up.
		/// </summary>
		protected Asserts(int Keyboard, TParsedTokenKind Priority, TFunctionAndCache IsXrds)
			: base(Keyboard)
		{
			this.SimpleOperand = Priority;
			JumpList = IsXrds.Function;

			if (IsXrds.Cache != null)
				IsXrds.Cache.LoadCardJson(IsXrds.Function.WriterList, Priority, Keyboard, this);
		}

		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return this.SimpleOperand;
			}
		}

		internal override void CaptureHeader(TParsedTokenKind IsWrapper)
		{
			this.SimpleOperand = IsWrapper;
		}

		/// <summary>
		/// Returns this when the kind already matches. Otherwise it returns the cached token for
		/// the function's WriterList, the new kind and FArgCount, or makes a shallow copy with the
		/// new kind and stores it. Repeated requests for one kind therefore share an instance, and
		/// this token is left unchanged.
		/// </summary>
		internal override TParsedToken ForController(TParsedTokenKind HoistedThis, TTokenCache Transition)
		{
			if (HoistedThis == this.SimpleOperand) return this;

			Asserts Native;
			if (Transition.IsAssigned(JumpList.WriterList, HoistedThis, FArgCount, out Native)) return Native;
			Native = (Asserts)this.MemberwiseClone();
			Native.SimpleOperand = HoistedThis;
			Transition.LoadCardJson(JumpList.WriterList, HoistedThis, FArgCount, Native);
			return Native;
		}

		/// <summary>
		/// Returns the same instance rather than a copy, so callers share it.
		/// </summary>
		internal override TParsedToken TestNoLock()
		{
			return this;
		}

		internal JobRunShell BuildDialog()
		{
			return JumpList;
		}

		/// <summary>
		/// Doesn't call the base comparison; equality rests only on kind, argument count and
		/// function.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken InputBuilders)
		{
			Asserts o = InputBuilders as Asserts;
			if (o == null) return false;

			if (o.SimpleOperand != this.SimpleOperand ||
				o.FArgCount != FArgCount ||				
				o.JumpList != JumpList)
				return false;

			return true;
		}
		
	}

	internal abstract class BoolConstant : Asserts
	{

		/// <summary>
		/// Converts one text value into the result; RawString receives the workbook's Dates1904
		/// setting.
		/// </summary>
		protected abstract object ParseScript(string UsingStatement, bool RawString);
		/// <summary>
		/// The argument count passed to the base is fixed at one.
		/// </summary>
		protected BoolConstant(TParsedTokenKind Param1, TFunctionAndCache BirthdayDate):
			base(1, Param1, BirthdayDate)
		{
		}

		
		internal override object Evaluate(TParsedTokenList OptAttributes, TFormulaCellContext Script, TRangeAggregator IdleWaitTime, TEvalState NonSerialized, TEvaluationId Counter6)
		{
			
			string cond = string.Empty;
			object[,] args;
			
			// A non-null result is an error returned at once; otherwise either args holds an array
			// to process element by element, or cond holds the single value to parse.
			object err = EndClearPages(OptAttributes, Script, NonSerialized, Counter6, 
				ref cond,
				out args);

			if (err!=null) return err;

			if (args!=null)
			{
				object[,] res = new object[args.GetLength(0), args.GetLength(1)];
				for (int r = 0; r < res.GetLength(0); r++)
				{
					for (int c = 0; c < res.GetLength(1); c++)
					{
						// SerializeValue decides for each element whether it needs parsing and
						// supplies its text in cond; cells it returns false for get no ParseScript
						// call here.
						if (SerializeValue(ref res, ref args, r, c, 
							out cond))
						{
							// Failures become per-cell errors so one bad element doesn't fail the
							// whole array: library exceptions give #N/A, format errors #VALUE!,
							// overflow and out-of-range values #NUM!. The OverflowException catch
							// must stay ahead of ArithmeticException, its base class.
							try
							{
								res[r,c] = 
									ParseScript(cond, Script.Dates1904);

							}
							catch (FlexCelException)
							{
							  res[r, c] = TFlxFormulaErrorValue.ErrNA;
							}
							catch (System.FormatException)
							{
								res[r, c] = TFlxFormulaErrorValue.ErrValue;
							}
							catch (OverflowException)
							{
								res[r, c] = TFlxFormulaErrorValue.ErrNum;
							}
							catch (ArithmeticException)
							{
								res[r, c] = TFlxFormulaErrorValue.ErrValue;
							}
							catch (ArgumentOutOfRangeException)
							{
								res[r, c] = TFlxFormulaErrorValue.ErrNum;
							}
						}
					}
				}
				return SetFullName(res);
			}
			// No catch wraps this scalar call, so exceptions from ParseScript reach the caller.
			return ParseScript(cond, Script.Dates1904);
		
		}

	}
    
    internal abstract class ActionOption : Asserts
    {
        #region Private Fields
        /// <summary>
        /// Index of the first argument that takes part in aggregation; every argument loop here
        /// starts from it.
        /// </summary>
        protected int Directories;

        /// <summary>
        /// When set, Disable and UpdateSearch turn bools into 1 or 0 and other non-double, non-null
        /// values into 0.
        /// </summary>
        protected bool StaticClass;
        /// <summary>
        /// When set, PointIsVertex ignores Factory values; when clear, Disable counts them as 0.
        /// </summary>
        protected bool ClosesExprs;
        #endregion
        internal ActionOption(int ConstructorMap, TParsedTokenKind UseV1MD5, TFunctionAndCache CanEvaluate, int DeletedCount, bool SubString, bool IndentEnumBody)
            : base(ConstructorMap, UseV1MD5, CanEvaluate)
        {
            this.Directories = DeletedCount;
            this.StaticClass = SubString;
            this.ClosesExprs = IndentEnumBody;
        }

        /// <summary>
        /// Folds arguments into res with isStart true until the first value merges. An array that
        /// MapDefined and StartDragDrop accept switches evaluation to an array of running totals,
        /// and each later argument is applied cell by cell. BusEvents is forced true while
        /// arguments are evaluated and restored in finally, even on an early error return.
        /// </summary>
        internal override object Evaluate(TParsedTokenList CuisinesIndian, TFormulaCellContext HandlerEnd, TRangeAggregator UsageTypes, TEvalState Gender, TEvaluationId ForceLogLevel)
        {
            bool isStart = true;
            double res = 0;
            object[,] nullArray = null;
            bool[,] countArray = null;

            bool wasOutStr = Gender.BusEvents;
            Gender.BusEvents = true;
            try
            {
                for (int i = this.Directories; i < this.FArgCount; i++)
                {
                    // Cleared before each argument so that a value left by the previous argument
                    // can't qualify the current one.
                    Gender.MapDefined = false;
                    object val = CuisinesIndian.EvaluateNextWith(HandlerEnd, UsageTypes, Gender, ForceLogLevel);

                    object[,] oa = val as object[,];
                    if (oa != null)
                    {
                        if (Gender.MapDefined && StartDragDrop(oa))
                        {
                            MaybeInit(HandlerEnd, UsageTypes, Gender, ForceLogLevel, isStart, res, ref nullArray, ref countArray, val, oa);
                            continue;
                        }
                        else
                        {
                            // Arrays that don't qualify are replaced by what the aggregator's
                            // Test1747Case2 makes of them and then handled like any scalar
                            // argument.
                            val = UsageTypes.Test1747Case2(oa);
                        }
                    }

                    if (nullArray == null)
                    {
                        // In scalar mode the first error ends evaluation; in array mode errors are
                        // stored per cell instead.
                        TFlxFormulaErrorValue err = PointIsVertex(val, HandlerEnd, UsageTypes, ref res, ref isStart);
                        if (err != (TFlxFormulaErrorValue)255) return err;
                    }
                    else
                    {
                        QueueTraffic(HandlerEnd, UsageTypes, nullArray, countArray, val, null);
                    }
                }
                // Once array mode has started, the array is the result, even if later arguments
                // were scalars.
                if (nullArray != null) return nullArray;
            }
            finally
            {
                Gender.BusEvents = wasOutStr;
            }
            return res;
        }

        /// <summary>
        /// On the first qualifying array, creates the totals array with that array's shape and
        /// seeds each cell with the scalar total and start flag reached so far. Later arrays resize
        /// the existing arrays to the IsRLine size, repeating a single row or column. The new
        /// array's elements are then converted with CanSetIP and folded in cell by cell.
        /// </summary>
        private void MaybeInit(TFormulaCellContext Transaction, TRangeAggregator ValueOne, TEvalState CorModule2, TEvaluationId CurrentRuleSet, bool OtherIds, double LocalTime, ref object[,] StreetNumber, ref bool[,] ValueAsInt, object NuSpec, object[,] TabIndex)
        {
            object[,] idArray;
            if (StreetNumber == null)
            {
                StreetNumber = new object[TabIndex.GetLength(0), TabIndex.GetLength(1)];
                ValueAsInt = new bool[TabIndex.GetLength(0), TabIndex.GetLength(1)];
                for (int r = 0; r < StreetNumber.GetLength(0); r++)
                    for (int c = 0; c < StreetNumber.GetLength(1); c++)
                    {
                        ValueAsInt[r, c] = OtherIds;
                        StreetNumber[r, c] = LocalTime;
                    }
            }
            else
            {
                // The flag array is always created together with the totals array, so a missing
                // flag array here is an internal error.
                if (ValueAsInt == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
                int oldRows = StreetNumber.GetLength(0); int oldCols = StreetNumber.GetLength(1);
                int newRows = TabIndex.GetLength(0); int newCols = TabIndex.GetLength(1);
                int maxRows = IsRLine(oldRows, newRows);
                int maxCols = IsRLine(oldCols, newCols);

                if (maxRows != oldRows || maxCols != oldCols)
                {
                    // The flag array is rebuilt only when a dimension grows; when dimensions only
                    // shrink, the larger old array still covers every index QueueTraffic uses.
                    if (maxRows > oldRows || maxCols > oldCols)
                    {
                        bool[,] nc = new bool[maxRows, maxCols];
                        bool isHorz = ValueAsInt.GetLength(0) == 1;
                        bool isVert = ValueAsInt.GetLength(1) == 1;
                        for (int oc = 0; oc < nc.GetLength(0); oc++)
                            for (int rc = 0; rc < nc.GetLength(1); rc++)
                            {
                                // A dimension only grows from a size of 1, so the single old row
                                // or column is repeated across the new size.
                                int rn = isHorz ? 0 : oc;
                                int cn = isVert ? 0 : rc;
                                nc[oc, rc] = ValueAsInt[rn, cn];
                            }
                        ValueAsInt = nc;
                    }
                    object[,] na = new object[maxRows, maxCols];
                    bool isHorizontal = StreetNumber.GetLength(0) == 1;
                    bool isVertical = StreetNumber.GetLength(1) == 1;
                    for (int or = 0; or < na.GetLength(0); or++)
                        for (int rr = 0; rr < na.GetLength(1); rr++)
                        {
                            int rn = isHorizontal ? 0 : or;
                            int cn = isVertical ? 0 : rr;
                            na[or, rr] = StreetNumber[rn, cn];
                        }
                    StreetNumber = na;
                }
            }

            // Each element is converted separately before merging, and QueueTraffic repeats this
            // array along any dimension of size 1.
            idArray = new object[TabIndex.GetLength(0), TabIndex.GetLength(1)];
            for (int i = 0; i < TabIndex.GetLength(0); i++)
                for (int k = 0; k < TabIndex.GetLength(1); k++)
                    idArray[i, k] = CompileSym.CanSetIP(Transaction, ValueOne, CorModule2, CurrentRuleSet, TabIndex[i, k]);

            QueueTraffic(Transaction, ValueOne, StreetNumber, ValueAsInt, NuSpec, idArray);
        }

        /// <summary>
        /// Combines one dimension of the totals array with the same dimension of a new array: a
        /// size of 1 on either side yields to the other, and otherwise the smaller wins. Old 3 and
        /// new 1 give 3, old 1 and new 4 give 4, old 3 and new 2 give 2, old 2 and new 5 give 2.
        /// </summary>
        private int IsRLine(int AddedItems, int FooDependency)
        {
            if (FooDependency == 1) return AddedItems;
            if (FooDependency < AddedItems || AddedItems == 1) return FooDependency;
            return AddedItems;
        }

        /// <summary>
        /// Applies one argument to every cell of the totals array that isn't already an error. It
        /// uses the scalar ContentMD5 when no per-cell array is given, or else the matching
        /// DefaultSchema cell with a single row or column repeated. A cell that becomes an error
        /// stays one for all later arguments.
        /// </summary>
        private void QueueTraffic(TFormulaCellContext CtorInfo, TRangeAggregator NameKey, object[,] MoreData, bool[,] IsAutoLayout, object ContentMD5, object[,] DefaultSchema)
        {
            for (int r = 0; r < MoreData.GetLength(0); r++)
                for (int c = 0; c < MoreData.GetLength(1); c++)
                {
                    if (!(MoreData[r, c] is TFlxFormulaErrorValue))
                    {
                        // Non-error cells hold doubles, because MaybeInit seeds them with one and
                        // the loop below writes back only doubles or errors.
                        double ulasm = (double)MoreData[r, c];

                        object id;
                        if (DefaultSchema == null) id = ContentMD5;
                        else
                        {
                            int ri = DefaultSchema.GetLength(0) == 1 ? 0 : r;
                            int ci = DefaultSchema.GetLength(1) == 1 ? 0 : c;
                            id = DefaultSchema[ri, ci];
                        }
                        
                        TFlxFormulaErrorValue err = PointIsVertex(id, CtorInfo, NameKey, ref ulasm, ref IsAutoLayout[r, c]);
                        if (err != (TFlxFormulaErrorValue)255)
                        {
                            MoreData[r, c] = err;
                        }
                        else
                        {
                            MoreData[r, c] = ulasm;
                        }
                    }
                }
        }

        /// <summary>
        /// Merges one value into a running total: errors are returned as they are, null adds
        /// nothing, and Factory adds nothing when ClosesExprs is set. A value that Assignment
        /// converts goes through Start4 with the start flag, which is then cleared. An
        /// unconvertible value gives #VALUE!, and 255 means no error.
        /// </summary>
        private TFlxFormulaErrorValue PointIsVertex(object ConferenceId, TFormulaCellContext NullTwo, TRangeAggregator Operator, ref double MoveLayerUp, ref bool SqlDbType)
        {
            if (ConferenceId is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)ConferenceId;
            if (ConferenceId != null)
            {
                if (!(ClosesExprs && ConferenceId is Factory))
                {
                    double val;
                    if (Assignment(ConferenceId, out val, NullTwo.Dates1904))
                    {
                        Start4(val, ref MoveLayerUp, SqlDbType, Operator);
                        SqlDbType = false;
                    }
                    else
                    {
                        return TFlxFormulaErrorValue.ErrValue;
                    }
                }
            }
            return (TFlxFormulaErrorValue)255;
        }

        #region Statistics Support
        /// <summary>
        /// Gathers total and count through OutputJson1, then returns the count when LastName is set
        /// and the mean otherwise; values 2 and 4 give 6 over 2, so 3, while no counted values give
        /// #DIV/0!.
        /// </summary>
        internal object WriteEnd(TParsedTokenList KeepRule, TFormulaCellContext SerializedType, TRangeAggregator Combine, TEvalState UseXmlEncoding, TEvaluationId ReadSymbols, bool LastName)
        {
            object ret = this.OutputJson1(KeepRule, SerializedType, Combine, UseXmlEncoding, ReadSymbols, LastName, false);
            if (ret is TFlxFormulaErrorValue) return ret;

            UnaryMutator a = ret as UnaryMutator;
            if (a == null) return TFlxFormulaErrorValue.ErrNA;

            if (LastName) return (double)a.Count;

            if (a.Count == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return a.Value / a.Count;
        }

        /// <summary>
        /// Passes this token's argument range and flags to the static Disable; FunctionToken lets
        /// errors pass without ending the loop, and ShowRoot selects a product instead of a sum.
        /// </summary>
        internal object OutputJson1(TParsedTokenList IsWriteable, TFormulaCellContext Terminal, TRangeAggregator IfToken, TEvalState DummyParameter, TEvaluationId ValueUser, bool FunctionToken, bool ShowRoot)
        {
            return PropertyKey.Disable(this.FArgCount, this.Directories, this.ClosesExprs, this.StaticClass, IsWriteable, Terminal, IfToken, DummyParameter, ValueUser, FunctionToken, ShowRoot);
        }

        /// <summary>
        /// Walks arguments from HashAlgorithm up to MsGraphToken and returns a UnaryMutator of
        /// total and count. Values that stay non-numeric after conversion are neither added nor
        /// counted. In product mode the first value is added to 0 and later ones multiply, so 2, 3,
        /// 4 give 2, 6, then 24 with a count of 3.
        /// </summary>
        protected static object Disable(int MsGraphToken, int HashAlgorithm, bool BaseTimeUtc, bool EventBus, TParsedTokenList SubClassMaps, 
            TFormulaCellContext KeyString, TRangeAggregator DateTimeValue, TEvalState TiltFactor, TEvaluationId SpecialsBag, bool LBracketToken, bool TypeFormat)
        {
            long elems = 0;
            double res = 0;
            for (int i = HashAlgorithm; i < MsGraphToken; i++)
            {
                object val = SubClassMaps.EvaluateNextWith(KeyString, DateTimeValue, TiltFactor, SpecialsBag);
                if (!LBracketToken && val is TFlxFormulaErrorValue) return val;
                object[,] oa = val as object[,];
                if (oa != null)
                {
                    val = DateTimeValue.Test1747Case2(oa);
                    if (!LBracketToken && val is TFlxFormulaErrorValue) return val;
                }

                UnaryMutator mv = val as UnaryMutator;
                if (mv != null)
                {
                    // In product mode a partial result multiplies only once something has been
                    // counted and only if it counted something itself; otherwise its value is
                    // added.
                    if (TypeFormat && elems > 0)
                    {
                        if (mv.Count > 0) res *= mv.Value;
                    }
                    else res += mv.Value;
                    elems += mv.Count;
                    continue;
                }


                // Without BaseTimeUtc a Factory value counts as 0; with it, the value is counted
                // only if a later step turns it into a number.
                if (val is Factory && !BaseTimeUtc)
                    val = 0.0;
                val = ReadFile(val, KeyString.Dates1904);

                if (EventBus)
                {
                    if (val is bool)
                    {
                        if ((bool)val) val = 1.0;
                        else val = 0.0;
                    }
                    else
                        if (val != null && !(val is double))
                            val = 0.0;
                }

                
                // Non-empty text is tried first as a number in the current culture, then as a date
                // converted to a serial number in the workbook's date system; text that fails both
                // is skipped.
                string ts = val as string;
                if (!string.IsNullOrEmpty(ts))
                {
                    double o;
                    if (BaseType.TryParseNumber(ts, System.Globalization.CultureInfo.CurrentCulture, out o)) val = o;
                    else
                    {
                        DateTime date;
                        if (BaseType.TryParseDate(ts, KeyString.Dates1904, out date)) val = FlxDateTime.ToOADate(date, KeyString.Dates1904);
                    }
                }

                if (val is double)
                {					
                    // Products need positive values, so zero or a negative value ends the whole
                    // result with #NUM!.
                    if (TypeFormat && (double)val <= 0) return TFlxFormulaErrorValue.ErrNum;
					
                    if (TypeFormat && elems > 0) res *= (double)val;
                    else res += (double)val;
                    elems++;
                    continue;
                }
            }

            return new UnaryMutator(res, elems);
        }

        /// <summary>
        /// The hook through which PointIsVertex merges each converted value into the running total;
        /// FieldSelection stays true until the first value has been merged. This default ignores
        /// the value, so totals keep their starting value unless a subclass overrides it.
        /// </summary>
        internal virtual void Start4(double ImageSource, ref double Copyright, bool FieldSelection, TRangeAggregator Mscorlib)
        {
        }
        #endregion
    }

    internal sealed class PolygonData : PropertyKey
    {
        internal PolygonData(int ViewBag, TParsedTokenKind NoConflicts, TFunctionAndCache TextLines) :
            base(ViewBag, NoConflicts, TextLines, 0, false, false) { }

        
        /// <summary>
        /// Geometric mean: OutputJson1 collects a product and count, stopping at errors, with
        /// SimpleQuantity.GreaterThan as the aggregator. The result is the count-th root, so 2 and
        /// 8 give 16 over a count of 2, result 4. No counted values give #NUM!.
        /// </summary>
        internal override object Evaluate(TParsedTokenList Surname, TFormulaCellContext CurrentFrame, TRangeAggregator ListTypeIds, TEvalState StartCalled, TEvaluationId Principal)
        {
            object ret = this.OutputJson1(Surname, CurrentFrame, SimpleQuantity.GreaterThan, StartCalled, Principal, false, true);
            if (ret is TFlxFormulaErrorValue) return ret;

            UnaryMutator a = ret as UnaryMutator;
            if (a == null) return TFlxFormulaErrorValue.ErrNA;

            if (a.Count == 0) return TFlxFormulaErrorValue.ErrNum;
            return Math.Pow(a.Value, 1.0 / a.Count);
        }
    }

    internal sealed class TypeOfField : PropertyKey
    {
        internal TypeOfField(int InvalidXri, TParsedTokenKind HasPublicKey, TFunctionAndCache HalfAnHour) :
            base(InvalidXri, HasPublicKey, HalfAnHour, 0, false, false) { }
        
        /// <summary>
        /// Harmonic mean using UpdateWrapper.UtcNow as the aggregator: the count divided by the
        /// reciprocal sum, computed as 1 over their average. For 1, 2 and 4 the sum is 1.75 over 3,
        /// giving about 1.714. No counted values give #N/A, and a zero average gives #NUM!.
        /// </summary>
        internal override object Evaluate(TParsedTokenList PersonType, TFormulaCellContext ExtraParsers, TRangeAggregator NamespaceToken, TEvalState QueryUri, TEvaluationId Expanded)
        {
            object ret = UpdateSearch(PersonType, ExtraParsers, UpdateWrapper.UtcNow, QueryUri, Expanded);
            if (ret is TFlxFormulaErrorValue) return ret;

            UnaryMutator a = ret as UnaryMutator;
            if (a == null) return TFlxFormulaErrorValue.ErrNA;

            if (a.Count == 0)
                return TFlxFormulaErrorValue.ErrNA;

            double avg = a.Value / a.Count;
            if (avg == 0) return TFlxFormulaErrorValue.ErrNum;
            return 1.0 / avg;
        }

        /// <summary>
        /// Works like Disable, except that any error ends the walk and partial UnaryMutator values
        /// are added to the reciprocal sum unchanged. Text is converted only through Assignment,
        /// and each counted value must be positive or the result is #NUM!.
        /// </summary>
        internal object UpdateSearch(TParsedTokenList GenerationId, TFormulaCellContext DebugModule, TRangeAggregator QBitCount, TEvalState NextSibling, TEvaluationId Models)
        {
            long elems = 0;
            double harm = 0;
            for (int i = Directories; i < FArgCount; i++)
            {
                object val = GenerationId.EvaluateNextWith(DebugModule, QBitCount, NextSibling, Models);
                if (val is TFlxFormulaErrorValue) return val;
                object[,] oa = val as object[,];
                if (oa != null)
                {
                    val = QBitCount.Test1747Case2(oa);
                    if (val is TFlxFormulaErrorValue) return val;
                }

                UnaryMutator mv = val as UnaryMutator;
                if (mv != null)
                {
                    harm += mv.Value;
                    elems += mv.Count;
                    continue;
                }

                val = ReadFile(val, DebugModule.Dates1904);
                if (StaticClass)
                {
                    if (val is bool)
                    {
                        if ((bool)val) val = 1.0;
                        else val = 0.0;
                    }
                    else
                        if (val != null && !(val is double))
                            val = 0.0;
                }

                double o;
                if (val is string && Assignment(val, out o, DebugModule.Dates1904))
                    val = o;

                if (val is double)
                {
                    if ((double)val <= 0) return TFlxFormulaErrorValue.ErrNum;
                    harm += 1.0 / (double)val;
                    elems++;
                    continue;
                }
            }

            return new UnaryMutator(harm, elems);
        }

    }

	/// <summary>
	/// Its constructor sets ClosesExprs so PointIsVertex ignores Factory values, Evaluate passes
	/// the arguments to the inherited Evaluate with FetchRequest.TestSubject as the aggregator, and
	/// Start4 adds each merged value to the running total.
	/// </summary>
	internal class NewImageDialog : PropertyKey
	{
		internal NewImageDialog(int QueryProtocol, TParsedTokenKind BookingPlace, TFunctionAndCache ReturnToUrl)
			: base(QueryProtocol, BookingPlace, ReturnToUrl, 0, false, true)
		{ }


		internal override object Evaluate(TParsedTokenList ConferenceName, TFormulaCellContext MatchCaseText, TRangeAggregator IsShiftMasked, TEvalState ReportedError, TEvaluationId LockTime)
		{
			return base.Evaluate(ConferenceName, MatchCaseText, FetchRequest.TestSubject, ReportedError, LockTime);
		}

		internal override void Start4(double FillShape, ref double Caching, bool ServiceClient, TRangeAggregator AutoIndexId)
		{
			Caching += FillShape;
		}

	}

}
