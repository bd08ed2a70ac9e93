/*
 * Formula tokens that compute on numbers from one or many arguments, which may be scalars or
 * arrays, plus range scans that total cell values matching a criterion. ATransientSet carries a
 * token kind and the function description it was built from. It registers itself and its kind
 * variants in a shared cache, so equal tokens are reused. CallStackItem and Interactivity apply a
 * per-value computation to arrays cell by cell and turn thrown exceptions into error values, while
 * the JobStoreCMT subclasses supply one-value accumulation steps. SearchSym scans a criteria
 * range, optionally paired with a second range read at the same offsets, and hands each matching
 * value to CompileResults; MinimiseClick and Blacken then finish the total, and the subclasses
 * sum, average or count.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace FlexCel.Core

{
	#region CalcErrors
	/// <summary>
	/// Holds the value used in this code as the "no error" marker: methods returning
	/// TFlxFormulaErrorValue report success with None, and callers compare against it before going
	/// on.
	/// </summary>
	static class CalcErrors
	{
		internal const TFlxFormulaErrorValue None = (TFlxFormulaErrorValue)255;
	}
	#endregion

	#region ATransientSet
	/// <summary>
	/// Base for function tokens whose token kind can change; equality and caching are keyed on
	/// kind, argument count and the shared SetMethod reference.
	/// </summary>
	abstract class ATransientSet: TParsedToken
	{

		#region Private Members
		/// <summary>
		/// Current token kind; DualIdentifier changes it in place and Test2Keys changes it only in
		/// a clone.
		/// </summary>
		private TParsedTokenKind JobsToDelete;
		[Borrower]
		protected Created SetMethod;
		#endregion
		#region Constructors
		/// <summary>
		/// When the function description carries a cache, the new token registers itself under the
		/// function's CommitID, its kind and Concierge, so a later Test2Keys call for that kind can
		/// find it instead of cloning.
		/// </summary>
		protected ATransientSet(int Concierge, TParsedTokenKind LastWarning, TFunctionAndCache BtmRightPoint)
			: base(Concierge)
		{
			JobsToDelete = LastWarning;
			SetMethod = BtmRightPoint.MaxEvents;

			if (BtmRightPoint.MustOverride != null)
				BtmRightPoint.MustOverride.FindAllUsers(BtmRightPoint.MaxEvents.CommitID, LastWarning, Concierge, this); 
		}
		#endregion
		#region Properties
		internal override TParsedTokenKind TokenKind
		{
			get {return JobsToDelete;}
		}

		#endregion
		#region Overrides
		/// <summary>
		/// Changes the kind of this instance in place, while Test2Keys leaves this instance alone
		/// and returns another one.
		/// </summary>
		internal override void DualIdentifier(TParsedTokenKind Centimeters)
		{
			JobsToDelete = Centimeters;
		}

		/// <summary>
		/// Returns a token of the requested kind: this one if the kind already matches, else a
		/// cached variant from Param1, else a new MemberwiseClone with the new kind that is added
		/// to Param1, so the next request for the same key returns it.
		/// </summary>
		internal override TParsedToken Test2Keys(TParsedTokenKind FieldProps, TPowerToken Param1)
		{
			if (FieldProps == JobsToDelete) return this;

			ATransientSet clone;

			//First see if we can find a clone that is already cached.
			if (Param1.LoadFileData(SetMethod.CommitID, FieldProps, FArgCount, out clone)) return clone;
		
			//If not, create a new one.
			clone = (ATransientSet)MemberwiseClone();
			// The clone shares SetMethod and every other reference field with this token; only the
			// kind differs.
			clone.JobsToDelete = FieldProps;
			Param1.FindAllUsers(SetMethod.CommitID, FieldProps, FArgCount, clone);
			return clone;
		}

		internal override TParsedToken TestNoLock()
		{
			return this;
		}

		#endregion
		#region Auxiliary Methods
		internal Created GetGetter()
		{
			return SetMethod;
		}

		/// <summary>
		/// Both tokens must be ATransientSet with the same kind and the same FArgCount, and
		/// SetMethod must be the very same object, compared by reference rather than by value.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken EndColor)
		{
			ATransientSet O = EndColor as ATransientSet;

			if (O == null) return false;

			if (O.JobsToDelete != JobsToDelete || O.FArgCount != FArgCount || !object.ReferenceEquals(O.SetMethod, SetMethod)) return false;

			return true;
		}
		#endregion
	}
	#endregion

	#region CallStackItem
	/// <summary>
	/// Single-argument numeric function: Evaluate reads one value or array and applies IsNullable
	/// to each number, passing the 1904 date flag of the cell context.
	/// </summary>
	abstract class CallStackItem: ATransientSet
	{

		#region Constructors
		protected CallStackItem(TParsedTokenKind Address1, TFunctionAndCache ErrorUri)
			: base(1, Address1, ErrorUri){}
		#endregion
		#region Compilation
		internal override object Evaluate(TParsedTokenList SqlDbType, TFormulaCellContext IsRequired, TRangeAggregator RequestedUrl, TEvalState FlipHorizontal, TEvaluationId HttpStatusCode)
		{
            double n = 0;
			object[,] Parms;

			// Without either returns an error that is passed straight back, fills n for a scalar
			// argument, or sets Parms when the argument is an array.
			object e = TParsedToken.Without(SqlDbType, IsRequired, FlipHorizontal, HttpStatusCode, ref n, out Parms);
			if (e != null) return e;

			if (Parms != null)
			{
				// The result array has the same shape as the argument.
				object[,] Ret = new object[Parms.GetLength(0), Parms.GetLength(1)];

				for (int i = 0; i < Ret.GetLength(0); i++)
					for (int j = 0; j < Ret.GetLength(1); j++)
					{
						// Only cells for which SetClusterDns returns true are computed, with the
						// number it puts into n; other cells keep whatever SetClusterDns put into
						// Ret.
						if (TParsedToken.SetClusterDns(ref Ret, ref Parms, i, j, out n, IsRequired.Dates1904))
						{
                            // Exceptions from IsNullable become error values per cell, so one bad
                            // element does not abort the whole array: FlexCelException gives
                            // ErrNA, FormatException and other ArithmeticException give ErrValue,
                            // and OverflowException and ArgumentOutOfRangeException give ErrNum.
                            // OverflowException derives from ArithmeticException, so its catch
                            // must stay first or it would map to ErrValue.
                            try
                            {
                                Ret[i, j] = IsNullable(n, IsRequired.Dates1904);
                            }
                            catch (FlexCelException)
                            {
                                Ret[i, j] = TFlxFormulaErrorValue.ErrNA;
                            }
                            catch (FormatException)
                            {
                                Ret[i, j] = TFlxFormulaErrorValue.ErrValue;
                            }
                            catch (OverflowException)
                            {
                                Ret[i, j] = TFlxFormulaErrorValue.ErrNum;
                            }
                            catch (ArithmeticException)
                            {
                                Ret[i, j] = TFlxFormulaErrorValue.ErrValue;
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                Ret[i, j] = TFlxFormulaErrorValue.ErrNum;
                            }
						}
					}

				return TParsedToken.SetFullName(Ret);
			}

			// The scalar path has no catch, so an exception from IsNullable reaches the caller
			// instead of becoming an error value.
			return IsNullable(n, IsRequired.Dates1904);
		}

		protected abstract object IsNullable(double TypeParameters, bool FormId); 

		
		#endregion
	}

	#endregion

	#region Interactivity
	/// <summary>
	/// Multi-argument form of the same scheme: every argument is read as a number or an array, and
	/// CheckAddPage gets one number per argument.
	/// </summary>
	abstract class Interactivity: ATransientSet
	{
		#region Constructors
		protected Interactivity(int CreatedDate, TParsedTokenKind TypeElements, TFunctionAndCache Provenance): base(CreatedDate, TypeElements, Provenance){}
		#endregion
		#region Compilation
		internal override object Evaluate(TParsedTokenList JumpList, TFormulaCellContext ViewModel, TRangeAggregator JobGroup, TEvalState ArrayProperty, TEvaluationId FriendlyDate)
		{
			double[] Ns = new double[FArgCount];
			object[][,] Parms = new object[FArgCount][,];

			
			// AsWrite runs before the arguments are read, so a subclass can place starting values
			// in Ns; each value is then passed by ref to Without for its argument.
			AsWrite(ref Ns);

			
			//Iterate over all array params to check for errors, and find out the max rows and cols.
			bool isArr = false;
			for (int i = 0; i < FArgCount; i++)
			{
				// The first argument that yields an error ends evaluation with that error, and
				// later arguments are not evaluated.
				object e2 = TParsedToken.Without(JumpList, ViewModel, ArrayProperty, FriendlyDate, ref Ns[i], out Parms[i]);
				if (e2 != null) return e2;

				if (Parms[i] != null) isArr = true;
			}

			if (isArr) //Else we will calculate a single value as there are no arrays.
			{

				// The result size starts at 1x1, and ResetVisited widens it while comparing each
				// argument with the next, possibly transposing one of them; with a single argument
				// that loop body never runs.
				int MaxRows = 1;
				int MaxCols = 1;

				//We need to swap rows and cols on some params.
				for (int i = 0; i < FArgCount - 1; i++)
					TParsedToken.ResetVisited(ref Parms[i], ref Parms[i+1], Ns[i], Ns[i+1], ref MaxRows, ref MaxCols);

				object[,] Ret = new object[MaxRows, MaxCols];
				for (int i = 0; i < Ret.GetLength(0); i++)
					for (int j = 0; j < Ret.GetLength(1); j++)
					{
						// Each cell needs a number from every argument; if SetClusterDns rejects
						// any of them, the cell keeps what was set there and CheckAddPage is not
						// called. Ns is reused for every cell, so after the loops it holds the
						// last cell's values.
						bool atLeastOneElse = true;
						for (int k = 0; k < FArgCount; k++)
						{
							if (!TParsedToken.SetClusterDns(ref Ret, ref Parms[k], i, j, out Ns[k], ViewModel.Dates1904))
							{
								atLeastOneElse = false;
								break;
							}
						}

						if (atLeastOneElse)
						{
							// Uses the same exception-to-error mapping as CallStackItem.
							try
							{
								Ret[i, j] = CheckAddPage(Ns, ViewModel.Dates1904);
							}
							catch (FlexCelException)
							{
								Ret[i, j] = TFlxFormulaErrorValue.ErrNA;
							}
							catch (FormatException)
							{
								Ret[i, j] = TFlxFormulaErrorValue.ErrValue;
							}
                            catch (OverflowException)
                            {
                                Ret[i, j] = TFlxFormulaErrorValue.ErrNum;
                            }
                            catch (ArithmeticException)
                            {
                                Ret[i, j] = TFlxFormulaErrorValue.ErrValue;
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                Ret[i, j] = TFlxFormulaErrorValue.ErrNum;
                            }
						}
					}

				return TParsedToken.SetFullName(Ret);
			}

			// With no array arguments there is a single call and no exception mapping.
			return CheckAddPage(Ns, ViewModel.Dates1904);

		}

        protected abstract object CheckAddPage(double[] EndDateTime, bool PlaParent);

        /// <summary>
        /// The default does nothing, which leaves every entry of Ns at 0.
        /// </summary>
        protected virtual void AsWrite(ref double[] IsPrimaryBlob)
        {
        }
 
		#endregion
	}
	#endregion

	#region QueryBinder

	/// <summary>
	/// Token for a function without an evaluator: evaluation records a MissingFunction issue in the
	/// cell context under the function's name, or "Unknown Function" when SetMethod has none, and
	/// yields ErrNA.
	/// </summary>
	sealed class QueryBinder: ATransientSet
	{
		#region Constructors
		internal QueryBinder(int MaximumSize, TParsedTokenKind LastExpr, TFunctionAndCache ValueOne): base(MaximumSize, LastExpr, ValueOne)
		{
		}
		#endregion
		#region Compilation
		internal override object Evaluate(TParsedTokenList DataWorkQ, TFormulaCellContext WriteCount, TRangeAggregator HttpConflict, TEvalState HasLayout, TEvaluationId LineRange)
		{
			string name = (SetMethod.HasSecurity != null ? SetMethod.HasSecurity : "Unknown Function");

			WriteCount.LanguageBind(TUnsupportedFormulaErrorType.MissingFunction, name);

			return TFlxFormulaErrorValue.ErrNA;
		}

		#endregion
	 }
	#endregion

	#region TValueAndCount
	/// <summary>
	/// Value and count pair for combining partial results; every combining method builds a new
	/// TValueAndCount instead of changing an operand.
	/// </summary>
	class ErrorStatus
	{
		public double EncodingLookup;
		public long AtomJson;
        public bool BaseComparer;

		public TFlxFormulaErrorValue DarkGrayBrush;


		/// <summary>
		/// BaseComparer starts false, and DarkGrayBrush keeps its default value.
		/// </summary>
		public ErrorStatus(double Browser, long RevertToSelf)
		{
            EncodingLookup = Browser;
            AtomJson = RevertToSelf;
            BaseComparer = false;
		}

        /// <summary>
        /// Adds values and counts: (3, 2) with (4, 1) gives (7, 3).
        /// </summary>
        internal TValueAndCount EnumSamples(TValueAndCount AccessCode)
		{
            return new TValueAndCount(this.Value + AccessCode.Value, this.Count + AccessCode.Count);
		}
		
		/// <summary>
		/// Multiplies values and adds counts, treating an empty side as the identity: (3, 2) with
		/// (4, 1) gives (12, 3), and if either count is 0 the other operand is returned unchanged.
		/// </summary>
		internal TValueAndCount GetCaller(TValueAndCount ChildSpaces)
		{
            if (this.Count == 0) return ChildSpaces;
            if (ChildSpaces.Count == 0) return this;
            else return new TValueAndCount(this.Value * ChildSpaces.Value, this.Count + ChildSpaces.Count);
		}

        /// <summary>
        /// Plain addition like EnumSamples; the double argument is not used.
        /// </summary>
        internal TValueAndCount TestSatAndSun(TValueAndCount IsCompiling, double DerivedPerson)
		{
            return new TValueAndCount(this.Value + IsCompiling.Value, this.Count + IsCompiling.Count);
        }

        /// <summary>
        /// Plain addition; the extra double and int arguments are not used.
        /// </summary>
        internal TValueAndCount AddKnownType(TValueAndCount Counter7, double NullableDate, int MessageCount)
        {
            return new TValueAndCount(this.Value + Counter7.Value, this.Count + Counter7.Count);
        }

        /// <summary>
        /// Plain addition; the double argument is not used.
        /// </summary>
        internal TValueAndCount TestCode(TValueAndCount Scheme, double HttpWebRequest)
        {
            return new TValueAndCount(this.Value + Scheme.Value, this.Count + Scheme.Count);
        }
	}
	#endregion

    #region HttpEndSend
    /// <summary>
    /// Sum of squares over the values that JobStoreCMT scans.
    /// </summary>
    class HttpEndSend: JobStoreCMT
    {
        internal HttpEndSend(int DefaultKey, TParsedTokenKind TheBool2, TFunctionAndCache RChevron): base(DefaultKey,
              TheBool2, RChevron, 0, false, true) { }

        internal override object Evaluate(TParsedTokenList EmitCount, TFormulaCellContext MaxLines, TRangeAggregator RunTrotterStep, TEvalState SessionType, TEvaluationId RegisterText)
        {
            // Ignores the RunTrotterStep aggregator passed in and always evaluates with
            // Source2.ImplAttributes.
            return base.Evaluate(EmitCount, MaxLines, (TRangeAggregator)Source2.ImplAttributes, SessionType, RegisterText);
        }
        
        internal override void LoadWordList(double EndPoint, ref double Exhaust, bool WriteTimeout, TRangeAggregator Telescope)
        {
            // Adds the square of each value: values 2 and 3 starting from 0 give 0 + 4 + 9 = 13.
            Exhaust = Exhaust + EndPoint * EndPoint;
        }
    }
    #endregion

    #region GoogleGraph
    /// <summary>
    /// Minimum over the scanned values.
    /// </summary>
    sealed class GoogleGraph: JobStoreCMT
	{
       
        internal GoogleGraph(int ExtraMembers, TParsedTokenKind UrlOverride, TFunctionAndCache RefundAmount):base(ExtraMembers,
             UrlOverride, RefundAmount, 0, true, false) { }

		internal override void LoadWordList(double RequestCount, ref double Successor, bool InputHint, TRangeAggregator IndentLevel)
		{
			// When InputHint is true the value replaces the running result unconditionally,
			// otherwise only if it is smaller; values 5 (flag set), 3 and 7 move the result
			// through 5, 3, 3.
			if (InputHint || RequestCount < Successor) Successor = RequestCount;
		}

        internal override object Evaluate(TParsedTokenList TestDataPath, TFormulaCellContext DateRangeType, TRangeAggregator AccountKey, TEvalState OptionValues, TEvaluationId RenderResult)
        {
            // Always evaluates with ProjectionMode.Hseparator3 as the aggregator, whatever
            // AccountKey holds.
            return base.Evaluate(TestDataPath, DateRangeType, (TRangeAggregator)ProjectionMode.Hseparator3, OptionValues, RenderResult);
        }

	}

	#endregion

    #region CloudPageBlob
    /// <summary>
    /// Maximum over the scanned values.
    /// </summary>
    sealed class CloudPageBlob: JobStoreCMT
    {
        internal CloudPageBlob(int TokenValue, TParsedTokenKind ImageFileName, TFunctionAndCache NumberOfYields): base(TokenValue, 
          ImageFileName,NumberOfYields, 0, false, false) {}

        internal override void LoadWordList(double MaxLength, ref double ConstantValue, bool StreamRevision, TRangeAggregator Street)
        {
            // Mirror of GoogleGraph: values 5 (flag set), 3 and 7 move the result through 5, 5, 7.
            if (StreamRevision || MaxLength > ConstantValue) ConstantValue = MaxLength;
        }
        internal override object Evaluate(TParsedTokenList IsExecuting, TFormulaCellContext TrackingLink, TRangeAggregator TypeNames, TEvalState BadExtension, TEvaluationId ShowPrevious)
        {
            // Always evaluates with SimpleProperty.ChildTokens as the aggregator.
            return base.Evaluate(IsExecuting, TrackingLink, (TRangeAggregator)SimpleProperty.ChildTokens, BadExtension, ShowPrevious);
        }
    }

    #endregion


    #region SearchSym
    /// <summary>
    /// Evaluate resolves the arguments and result shape, IntComplex checks the ranges and handles
    /// an array criterion, and DeleteFromSEL runs the scan through OneToMany and finishes with
    /// MinimiseClick and Blacken. Subclasses decide through CompileResults what each matching value
    /// adds.
    /// </summary>
    abstract class SearchSym: MvcApplication
    {
        #region Constructors
        internal SearchSym(int IsAssembly, TParsedTokenKind TryToken, TFunctionAndCache AssignToken): base(IsAssembly, TryToken, AssignToken) {}
        #endregion
        #region Compilation

        internal override object Evaluate(TParsedTokenList MaxValueCount, TFormulaCellContext Scores, TRangeAggregator IsEmptyElement, TEvalState OtherSub, TEvaluationId IsEmpty)
		{
            WithClause Criteria = null;
			object[,] Criteriarange;
			object[,] sumRange = null;

            bool wasEmptyAsZero = OtherSub.BusEvents;
            OtherSub.BusEvents = true; //Don't need to err if ref is not numeric.

            //Run in a try finally block to be sure that the preceding line is always restored no matter what happens.
			try
			{
				// DoAssert fills Criteria and sumRange; with two arguments both stay null and the
				// criteria range is also the value range.
				if (FArgCount > 2)
				{
					TFlxFormulaErrorValue err = DoAssert(MaxValueCount, Scores, OtherSub, ref IsEmpty, ref Criteria, out sumRange);
					if (err != CalcErrors.None) return err;
				}


                // The list position is saved before the criterion is evaluated. If the criterion
                // is an error, the list goes back to that level with FillProperties, and unless
                // Retrieve then returns true the result is ErrNA.
                int incLevel = MaxValueCount.AssignTest();
                object range = MaxValueCount.EvaluateNext(Scores, OtherSub, IsEmpty);
                if (range is TFlxFormulaErrorValue)
                {
                    MaxValueCount.FillProperties(incLevel);
                    if (!MaxValueCount.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
                }
                
				WithClause CriteriaItem = null;

				// Reads the criteria range as CriteriaItem, and also as Criteriarange when it
				// comes as an array.
				TFlxFormulaErrorValue Err = TParsedToken.DecompileNodes(MaxValueCount, Scores, OtherSub, IsEmpty, out CriteriaItem, out Criteriarange, Scores.CurrentSearch);
				if (Err != CalcErrors.None) return Err;

				// An array result is built when either range came as an array. Its size per
				// dimension is the smaller of the two shapes, or the only one given: a 3x2
				// Criteriarange with a 2x4 sumRange gives 2x2, and sumRange alone gives its own
				// size.
				if (Criteriarange != null || sumRange != null)
				{
					int mr = 0;
					int mc = 0;
					if (Criteriarange != null)
					{
						mr = Criteriarange.GetLength(0);
						mc = Criteriarange.GetLength(1);
					}

					if (sumRange != null)
					{
						if (Criteriarange == null || sumRange.GetLength(0) < mr) mr = sumRange.GetLength(0);
						if (Criteriarange == null || sumRange.GetLength(1) < mc) mc = sumRange.GetLength(1);
					}


					object[,] ret = new object[mr, mc];
					object[,] fRange = range as object[,];
					for (int row = 0; row < mr; row++)
						for (int col = 0; col < mc; col++)
						{
							// A cell is computed only when neither IsCandidate call sets isEq. s
							// and c are the per-cell criteria and value ranges, and IsCandidate
							// gets ret and the position, so it can fill that cell itself.
							bool isEq = false;
							WithClause s = MvcApplication.IsCandidate(Criteriarange, CriteriaItem, ret, row, col, out isEq);
							if (!isEq)
							{
								WithClause c = MvcApplication.IsCandidate(sumRange, Criteria, ret, row, col, out isEq);
								if (!isEq)
								{
									// Picks the criterion for this cell: a scalar as is, the only
									// element of a 1x1 array, otherwise the element at the same
									// position.
									object f = range;
									if (fRange != null)
									{
										if (fRange.GetLength(0) == 1 && fRange.GetLength(1) == 1) f = fRange[0, 0];
										else
										{
											int mp = row;
											int mq = col;
											// A single-column criterion against a one-row result,
											// or a single-row one against a one-column result, is
											// read transposed: with mr = 1, mc = 3 and a 3x1
											// criterion, cell (0, 2) uses fRange[2, 0]. Positions
											// outside the criterion array get false.
											if ((mr == 1 && fRange.GetLength(1) == 1) ||
												(mc == 1 && fRange.GetLength(0) == 1))
											{ mp = col; mq = row; }

											if (mp < fRange.GetLength(0) && mq < fRange.GetLength(1)) f = fRange[mp, mq];
											else f = false;
										}
									}

									ret[row, col] = IntComplex(Scores, OtherSub, IsEmpty, c, ref f, s);
								}
							}
						}

					return TParsedToken.SetFullName(ret);
				}

                // Scalar case: the whole range is scanned once with the single criterion.
                return IntComplex(Scores, OtherSub, IsEmpty, Criteria, ref range, CriteriaItem);
			}
			finally
			{
                OtherSub.BusEvents = wasEmptyAsZero;
			}
		}



        /// <summary>
        /// The criteria range XriResolver must be exactly one area with GetNestedTypes false, else
        /// the result is ErrValue. The same test applies to Cusine, and when Cusine is null the
        /// criteria range is also the value range.
        /// </summary>
        private object IntComplex(TFormulaCellContext OpenMethods, TEvalState AutoPostBack, TEvaluationId IsChildContext, WithClause Cusine, ref object IsUnpausing, WithClause XriResolver)
        {
            if (XriResolver.GetNestedTypes() || XriResolver.IsArbiterOnly != 1) return TFlxFormulaErrorValue.ErrValue;

            WithClause Range = (Cusine == null ? XriResolver : Cusine);
            if (Range.GetNestedTypes() || Range.IsArbiterOnly != 1) return TFlxFormulaErrorValue.ErrValue;

            object[,] retRng = null;
            object[,] rngToGet = null;
            // An array criterion gives an array result of the same shape, with one scan per
            // element, and each element is first converted with ReadFile under the 1904 flag.
            // IsUnpausing is reassigned at each step, so the caller's variable ends up holding the
            // last converted element.
            if (TParsedToken.GetBehaviors(IsUnpausing, out retRng, out rngToGet))
            {
                for (int i = 0; i < retRng.GetLength(0); i++)
                    for (int j = 0; j < retRng.GetLength(1); j++)
                    {
                        IsUnpausing = TParsedToken.ReadFile(rngToGet[i, j], OpenMethods.Dates1904);
                        // The criteria range passes both corners of its first area and the value
                        // range only its first corner; the value range takes its size from the
                        // criteria range.
                        retRng[i, j] = DeleteFromSEL(XriResolver[0][0].Defaulto,
                                                     XriResolver[0][0].FireMethod,
                                                     XriResolver[0][0].GetterRole,
                                                     XriResolver[0][0].Scrollable,
                                                     XriResolver[0][1].GetterRole,
                                                     XriResolver[0][1].Scrollable,

                                                     Range[0][0].Defaulto,
                                                     Range[0][0].FireMethod,
                                                     Range[0][0].GetterRole,
                                                     Range[0][0].Scrollable,

                                                     IsUnpausing, AutoPostBack, IsChildContext);
                    }


                return TParsedToken.SetFullName(retRng);
            }
            else
            {
                IsUnpausing = TParsedToken.ReadFile(IsUnpausing, OpenMethods.Dates1904);
                return DeleteFromSEL(XriResolver[0][0].Defaulto,
                                             XriResolver[0][0].FireMethod,
                                             XriResolver[0][0].GetterRole,
                                             XriResolver[0][0].Scrollable,
                                             XriResolver[0][1].GetterRole,
                                             XriResolver[0][1].Scrollable,

                                             Range[0][0].Defaulto,
                                             Range[0][0].FireMethod,
                                             Range[0][0].GetterRole,
                                             Range[0][0].Scrollable,

                                             IsUnpausing, AutoPostBack, IsChildContext);
            }
        }
		
        /// <summary>
        /// Runs one criteria scan. OneToMany feeds matching values into oCs and counts the stored
        /// cells it visits, MinimiseClick gets that count and the rectangle's total cell count, and
        /// Blacken turns the accumulated pair into the result.
        /// </summary>
        internal object DeleteFromSEL(ExcelFile UpdateObject, int SourceCodeLine, int AutoCrop, int IsNative, int TwitterSearch, int Numerator,
            ExcelFile ResetPeriod, int IsDisplayClass, int IsSentinel, int Buttons, 

            object AutoScroll, TEvalState CalculatedSize, TEvaluationId Nonces)
		{
			int start=0;


            // Command4 may adjust the four corner values in place before they are used; start
            // fills both of its first two slots and is not read afterwards.
            TParsedToken.Command4(ref start,  ref start, ref AutoCrop, ref IsNative, ref TwitterSearch, ref Numerator);

			TValueAndCount oCs = new TValueAndCount(0, 0);
            // Cs tests values against the criterion AutoScroll, and its answer for null decides
            // whether cells never visited are taken into account.
            OAuthWindow Cs = OAuthWindow.AcceptElements(AutoScroll, -1, true);
			// sameRange is true when the value range differs from the criteria range in file,
			// sheet or first corner. OneToMany uses it to choose between reading values from the
			// value range and reading the criteria cells themselves.
			bool sameRange = !(UpdateObject == ResetPeriod && SourceCodeLine == IsDisplayClass && AutoCrop == IsSentinel && IsNative == Buttons);
			long count = 0;
			
			
			// OneToMany stops once the outer index passes this count.
			int maxRow = UpdateObject.GetRowCount(SourceCodeLine);
			OneToMany(UpdateObject, SourceCodeLine, AutoCrop, IsNative, TwitterSearch, Numerator, ResetPeriod, IsDisplayClass, IsSentinel, Buttons, CalculatedSize, Nonces, ref oCs, sameRange, ref count, maxRow, Cs);
			// Total cells in the rectangle, (TwitterSearch - AutoCrop + 1) * (Numerator - IsNative
			// + 1), computed in long: with 1..3 and 2..3 that is 3 * 2 = 6.
			MinimiseClick(count, ((long)TwitterSearch - AutoCrop + 1)*(Numerator - IsNative + 1), ref oCs, Cs);
            return Blacken(oCs);
		}

		/// <summary>
		/// The outer index c runs from Topics to CANCELLED and stops once it passes UrlPrefix.
		/// Within each c, the stored cells are walked from the one at KeyName downward until a
		/// position falls below Tenant, so blank cells are never visited here.
		/// </summary>
		protected void OneToMany(ExcelFile NeedTime, int FillText, int Topics, int Tenant, int CANCELLED, int KeyName, ExcelFile ColorOutHigh, int OriginalObject, int AdjustSubject, int Markdown,
            TEvalState BTreeMatches, TEvaluationId MyList, ref TValueAndCount HardwareId, bool Artist, ref long SelectionEnd, int UrlPrefix, OAuthWindow NewListName)
		{
			bool tryGetRefs = (Artist && NewListName.BindOrderBy(null));

			for (int c = Topics; c <= CANCELLED; c++)
			{
                if (c > UrlPrefix) break; //no more cols, so we have processed all the range.

                for (int i = NeedTime.ColToIndex(FillText, c, KeyName); i > 0; i--)
				{
					int r = NeedTime.ColFromIndex(FillText, c, i);
					if (r <= KeyName && r != 0) //r = 0 happens if cell is blank. This checks cells in the current sheet.
					{
						// Positions fall as i decreases, so the first one below Tenant ends this
						// walk.
						if (r < Tenant) break;
						// SelectionEnd counts stored cells inside the rectangle; MinimiseClick
						// relies on it to know how many cells were not visited.
						SelectionEnd++;


                        //Get the arg. The other param can be a ref, so we don't need to get a value.
                        object arg = TParsedToken.ReadFile(NeedTime.Adjust(FillText, c, r, i, BTreeMatches, MyList), NeedTime.OptionsDates1904);
						// If the read sets StateDef, the scan ends at once and the partial totals
						// are kept.
						if ( BTreeMatches.StateDef) return;
						
                        if (NewListName.BindOrderBy(arg))
						{
							//Proccess the other param.
							double currentVal;
							TCellType celltype; TFlxFormulaErrorValue errValue;

							// With a separate value range, the value is read at the same offset
							// from that range's first corner, on sheet OriginalObject at
							// AdjustSubject + c - Topics and Markdown + r - Tenant; otherwise the
							// criteria cell's own value is converted to a number.
							if (Artist) 
                                currentVal = ColorOutHigh.UpdateQuery(OriginalObject, AdjustSubject + c - Topics, Markdown + r - Tenant, -1, BTreeMatches, MyList, out celltype, out errValue);
							else
							    currentVal = TExcelTypes.SetJMC(arg, out celltype, out errValue);
							
							if ( BTreeMatches.StateDef) return;

							// celltype tells CompileResults whether the value is a number, which
							// lets subclasses skip other types.
							CompileResults(currentVal, celltype == TCellType.Number, ref HardwareId);
						}

					}
				}

				// When the criterion matches null and values come from a separate range, the value
				// range's stored cells on the matching line are walked, and each one whose
				// criteria cell has no stored value is counted and added.
				if (tryGetRefs)
				{
					// Last value-range position that maps into the rectangle: with Tenant = 2,
					// KeyName = 5 and Markdown = 10 that is 13, and rRow = 12 maps back to
					// criteria position 4.
					int initRow = Markdown + KeyName - Tenant;
                    for (int j = ColorOutHigh.ColToIndex(OriginalObject, AdjustSubject + c - Topics, initRow); j > 0; j--)
					{
                        int rRow = ColorOutHigh.ColFromIndex(OriginalObject, AdjustSubject + c - Topics, j);
						if (rRow <= initRow && rRow != 0)
						{							
							if (rRow < Markdown) break;
							int i = NeedTime.ColToIndex(FillText, c, Tenant + rRow - Markdown);
							// The criteria range has no stored cell at the mapped position, so the
							// first walk never saw this cell.
							if (NeedTime.ColFromIndex(FillText, c, i) != Tenant + rRow - Markdown)
							{
								SelectionEnd++;
								TCellType celltype;
								TFlxFormulaErrorValue errValue;
                                var currentVal = ColorOutHigh.UpdateQuery(OriginalObject, AdjustSubject + c - Topics, rRow, j, BTreeMatches, MyList, out celltype, out errValue);
								if ( BTreeMatches.StateDef) return;
                                CompileResults(currentVal, celltype == TCellType.Number, ref HardwareId);
							}
						}
					}
				}

			}
		}

        /// <summary>
        /// Called once after the scan with the number of stored cells visited and the rectangle's
        /// total cell count, so subclasses can account for cells that were never visited.
        /// </summary>
        protected abstract void MinimiseClick(long ViewFactory, long Postal, ref TValueAndCount ReaderType, OAuthWindow IsSecondary);

        #endregion
    }
    #endregion

    #region SessionFixture
    /// <summary>
    /// Sum: only numeric matches add to Value and the count stays unused; with no separate value
    /// range, the criteria cells themselves are summed.
    /// </summary>
    class SessionFixture: SearchSym
	{
		internal SessionFixture(int CacheFilename, TParsedTokenKind CallbackUrl, TFunctionAndCache CONFUSED): base(CacheFilename, CallbackUrl, CONFUSED){}

        protected override void CompileResults(double CurrentContent, bool Shopping, ref TValueAndCount UserName)
		{
			if (Shopping) UserName.Value += CurrentContent;
		}

        protected override void MinimiseClick(long IsCData, long FrameworkName, ref TValueAndCount Fullscreen, OAuthWindow ShowSpinner)
		{
			//no op.
		}

        protected override object Blacken(TValueAndCount IsMain)
        {
            return IsMain.Value;
        }
	}
	#endregion

	#region OddballService
	/// <summary>
	/// Average of the numeric matches.
	/// </summary>
	class OddballService: SearchSym
	{
		internal OddballService(int FirstOne, TParsedTokenKind BaseAddress, TFunctionAndCache Unique): base(FirstOne, BaseAddress, Unique){}

        protected override void CompileResults(double QueueCount, bool Updateable, ref TValueAndCount IsOverride)
		{
			if (Updateable)
			{
                IsOverride.Value += QueueCount;
                IsOverride.Count++;
			}
		}

        protected override void MinimiseClick(long LockStatement, long VirtualPaths, ref TValueAndCount BookName, OAuthWindow SomeBoolean)
		{
			//no op.
		}

        protected override object Blacken(TValueAndCount PropertyMaps)
        {
            // No numeric matches give ErrDiv0; matches 2, 4 and 9 give 15 / 3 = 5.
            if (PropertyMaps.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0;
            return PropertyMaps.Value / PropertyMaps.Count;
        }
	}
	#endregion

    #region IntIComparer

    /// <summary>
    /// Count of matching cells. The argument count is fixed at 2, so DoAssert is never called and
    /// only the criteria range is scanned.
    /// </summary>
    class IntIComparer : SearchSym
    {
        internal IntIComparer(TParsedTokenKind ViewCache, TFunctionAndCache SelectionLayer) : base(2, ViewCache, SelectionLayer) { }

        protected override void CompileResults(double AlwaysVisible, bool BytesCopied, ref TValueAndCount IsBsonArray)
        {
            // Every matching stored cell counts, whatever its type.
            IsBsonArray.Count++;
        }

        protected override void MinimiseClick(long CompareToValue, long JobStoreClass, ref TValueAndCount MsGraphToken, OAuthWindow SyncingFolder)
        {
            // When the criterion matches null, the cells that were never visited are added: a 3x2
            // rectangle with 4 stored cells adds 6 - 4 = 2.
            if (SyncingFolder.BindOrderBy(null))
            {
                MsGraphToken.Count += JobStoreClass - CompareToValue;
            }
        }

        protected override object Blacken(TValueAndCount BlockStack)
        {
            return (double)BlockStack.Count;
        }
    }


    #endregion
}
