/*
 * Folds formula arguments into one number, or into an array of per-cell results when an argument
 * is an array the evaluator flags for element-wise handling. AMB_Settings.Evaluate walks the
 * arguments from FromTime on, converts each to a double and hands it to the virtual Start4, which
 * subclasses override to keep a running minimum or maximum. Once an array argument appears, the
 * scalar result so far seeds every cell, and later arguments are folded into each cell, with
 * shapes broadcast when one side has a single row or column. A second path, TestSaveClass, builds
 * a ProjectsSample sum/count pair, which WriteEnd turns into an average or a count. TextSourceView
 * and ProjectionTask hold a grid of cell-reference lists or error values, addressed with the same
 * single-row/column broadcasting.
 */
using System;

namespace FlexCel.Core
{
    #region Aggregate Math Base
	internal abstract class AMB_Settings: TFunctionToken
	{
        /// <summary>
        /// Index of the first argument to aggregate; earlier arguments are not read by Evaluate or
        /// AdjustBy.
        /// </summary>
        protected int FromTime;
        /// <summary>
        /// Passed to TestSaveClass as DefaultObject: when true, bools become 1 or 0 and any other
        /// non-null, non-double value becomes 0.
        /// </summary>
        protected bool PftNonZero;
        /// <summary>
        /// When true, MdbReader values are left out instead of converted: FindSeatTypes skips them
        /// and TestSaveClass does not turn them into 0.
        /// </summary>
        protected bool StartMouseXY;

        internal AMB_Settings(int NumArgs, TParsedTokenKind SortDirection, TFunctionAndCache Cancel, int FirstArgument, bool NumbersOnly, bool SkipSpecialValues) :base(NumArgs, SortDirection, Cancel)
        {
            FromTime = FirstArgument;
            PftNonZero = NumbersOnly;
            StartMouseXY = SkipSpecialValues;
        }

		/// <summary>
		/// Returns either a boxed double or an object[,] of per-cell doubles and errors. Example,
		/// for a Start4 that keeps the minimum, with arguments 5 and {3,7}: ret becomes 5, the
		/// array then seeds [5,5], and folding gives [3,5].
		/// </summary>
		internal override object  Evaluate(TParsedTokenList reader, TFormulaCellContext context, TRangeAggregator GetCellValueFromRange, TEvalState isRange, TEvaluationId SourceProgramSystem)
		{
            bool first = true;
            double ret = 0;
			object[,] matrixAggregate = null;
            bool[,] treatAsDate = null;
			
			// BusEvents is forced to true for the whole loop and restored in the finally block, so
			// an early error return still puts the caller's state back.
			bool oldRange = isRange.BusEvents;
			isRange.BusEvents = true;

			try
			{
				for (int i = FromTime; i < FArgCount; i++)
				{
					isRange.MapDefined = false; //Here we dont want error checks to happen, but we need to know if its within a range.
					object v = reader.EvaluateNextWith(context, GetCellValueFromRange, isRange, SourceProgramSystem); //This gets values without validating; But without FormulaErrors
					object[,] r = v as object[,];
					// Only arrays the evaluator marked as in a range and that pass WriteMaxKey are
					// aggregated cell by cell; any other array is collapsed through CopyValues and
					// handled like a scalar.
					if (r != null)
					{
						//checking range here.
						if (isRange.MapDefined && TParsedToken.WriteMaxKey(r))
						{
							// first and ret are passed by value: they only seed the new matrix.
							// After this point every argument, scalar or array, is folded per cell
							// rather than into ret.
							DestroyCore(context, GetCellValueFromRange, isRange, SourceProgramSystem, first, ret, ref matrixAggregate, ref treatAsDate, v, r);
                            continue;
						}
						v = GetCellValueFromRange.CopyValues(r);//if somehow we end here.
					}

                    // Before any array has been seen, an error argument ends the whole evaluation
                    // and is returned at once.
                    if (matrixAggregate == null)
                    {
                        TFlxFormulaErrorValue newFerr = FindSeatTypes(v, context, GetCellValueFromRange, ref ret, ref first);
						if (newFerr != ProjectionTask.NoError)
						{
							return newFerr;
						}
						continue;
					}

                    // With a matrix in place, a scalar argument is folded into every cell, so a
                    // scalar error marks every cell that is not already an error.
                    AddFault(context, GetCellValueFromRange, matrixAggregate, treatAsDate, v, null);
				}
			}
			finally
			{
				isRange.BusEvents = oldRange;
			}

			if (matrixAggregate != null)
			{ 
				return matrixAggregate; 
			}

			return ret;
		}

		/// <summary>
		/// Merges one array argument into the running matrix XmlNamespace, whose per-cell "first
		/// value" flags are kept in NumberTwo. NewState and ShowRequestId are the scalar state
		/// reached before the first array, used only when the matrix is created.
		/// </summary>
		private void DestroyCore(TFormulaCellContext context, TRangeAggregator ToFormat, TEvalState IsEnabled, TEvaluationId LastIndexSize, bool NewState, double ShowRequestId, ref object[,] XmlNamespace, ref bool[,] NumberTwo, object CuisinesGerman, object[,] NameFullPath)
		{
            object[,] linearValues;

			//Aggregate
			if (XmlNamespace == null)
			{
                // The first array fixes the initial shape; every cell starts with the scalar
                // result and flag gathered so far.
                XmlNamespace = new object[NameFullPath.GetLength(0), NameFullPath.GetLength(1)];
                NumberTwo = new bool[NameFullPath.GetLength(0), NameFullPath.GetLength(1)];
                for (int i = 0; i < XmlNamespace.GetLength(0); i++)
				{
                    for (int j = 0; j < XmlNamespace.GetLength(1); j++)
					{
                        NumberTwo[i,j] = NewState;
                        XmlNamespace[i, j] = ShowRequestId;
					}
				}
			}
			else
			{
                if (NumberTwo == null) FlxMessages.ThrowException(FlxErr.ErrInternal); //Can never get here.
                int rows = XmlNamespace.GetLength(0);
                int cols = XmlNamespace.GetLength(1);
                int rna2D0 = NameFullPath.GetLength(0);
                int rna2D1 = NameFullPath.GetLength(1);
				// Target shape follows GenerateInc per dimension. A 1x3 matrix meeting a 4x1 array
				// becomes 4x3.
				int numRows = GenerateInc(rows, rna2D0);
				int numCols = GenerateInc(cols, rna2D1);


                // Resizing replicates single rows or columns; otherwise cells keep their own
                // index, so shrinking a dimension drops the cells past the new size.
                if (numRows != rows || numCols != cols)
				{
					//Resize the arrays, filling extraneous items.
                    if (numRows > rows || numCols > cols)
					{
						// The flag array is rebuilt only when a dimension grows. When both
						// dimensions shrink, the old, larger flag array is kept and indexed as
						// before.
						bool[,] boolA = new bool[numRows, numCols];
                        bool singleValA = NumberTwo.GetLength(0) == 1;
                        bool singleValB = NumberTwo.GetLength(1) == 1;
						for (int i = 0; i < boolA.GetLength(0); i++)
						{
							for (int j = 0; j < boolA.GetLength(1); j++)
							{
                                int ai = singleValA ? 0 : i;
                                int bi = singleValB ? 0 : j;
                                boolA[i, j] = NumberTwo[ai, bi];
							}	
						}
                        NumberTwo = boolA;
					}

					object[,] retA = new object[numRows, numCols];
                    bool singleValI = XmlNamespace.GetLength(0) == 1;
                    bool singleValJ = XmlNamespace.GetLength(1) == 1;
					for (int i = 0; i < retA.GetLength(0); i++)
					{
						for (int j = 0; j < retA.GetLength(1); j++)
						{
                            int ai = singleValI ? 0 : i;
                            int bi = singleValJ ? 0 : j;
                            retA[i, j] = XmlNamespace[ai, bi];
						}	
					}
                    XmlNamespace = retA;
				}
			}

            // Each element goes through ProductsModule.Reserved0 before folding. The result has
            // the array's own shape, and AddFault broadcasts it onto the matrix.
            linearValues = new object[NameFullPath.GetLength(0), NameFullPath.GetLength(1)];
            for (int i = 0; i < NameFullPath.GetLength(0); i++)
            {
                for (int j = 0; j < NameFullPath.GetLength(1); j++)
                {
                    linearValues[i, j] = ProductsModule.Reserved0(context, ToFormat, IsEnabled, LastIndexSize, NameFullPath[i, j]);
                }
            }
            AddFault(context, ToFormat, XmlNamespace, NumberTwo, CuisinesGerman, linearValues);
		}

        /// <summary>
        /// Combines two sizes of one dimension: if either is 1, the other wins; otherwise the
        /// smaller wins. (3,1) gives 3, (1,4) gives 4, (5,3) gives 3.
        /// </summary>
        private int GenerateInc(int BarValue2, int TokenNotFound)
        {
            if (TokenNotFound == 1) return BarValue2;
            if (TokenNotFound < BarValue2 || BarValue2 == 1) return TokenNotFound;
            return BarValue2;
        }

        /// <summary>
        /// Folds a value into each non-error cell of AlsoInPath in place. It uses the matching
        /// element of ReadLocalTime when that array is given, otherwise the scalar LinePosition,
        /// and tracks each cell's flag in BoolProperty.
        /// </summary>
        private void AddFault(TFormulaCellContext Sequence, TRangeAggregator ChildPopup, object[,] AlsoInPath, bool[,] BoolProperty, object LinePosition, object[,] ReadLocalTime)
        {
            for (int i = 0; i < AlsoInPath.GetLength(0); i++)
            {
                for (int j = 0; j < AlsoInPath.GetLength(1); j++)
                {
                    // Once a cell holds an error it is never updated again. Any other cell is
                    // assumed to hold a boxed double.
                    if (!(AlsoInPath[i, j] is TFlxFormulaErrorValue))
                    {
                        double n = (double)AlsoInPath[i, j];

                        object v;
                        if (ReadLocalTime != null)
                        {
                            // A one-row or one-column source is replicated across the matrix, the
                            // same broadcasting used when resizing.
                            int rr = ReadLocalTime.GetLength(0) == 1 ? 0 : i;
                            int rc = ReadLocalTime.GetLength(1) == 1 ? 0 : j;
                            v = ReadLocalTime[rr, rc];
                        }
                        else
                        {
                            v = LinePosition;
                        }
                        

                        // The cell's own flag is passed by reference, so each cell records its own
                        // first number.
                        TFlxFormulaErrorValue e = FindSeatTypes(v, Sequence, ChildPopup, ref n, ref BoolProperty[i, j]);
                        if (e != ProjectionTask.NoError)
                        {
                            AlsoInPath[i, j] = e;
                        }
                        else
                        {
                            AlsoInPath[i, j] = n;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Folds one value into ConversationId and clears TypeMap after the first number. An error
        /// value is returned unchanged, null is ignored, and a value that cannot be converted gives
        /// ErrValue; otherwise it returns NoError.
        /// </summary>
        private TFlxFormulaErrorValue FindSeatTypes(object IsCount, TFormulaCellContext ServiceClient, TRangeAggregator NSDiag, ref double ConversationId, ref bool TypeMap)
        {
            if (IsCount is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)IsCount;

            if (IsCount != null)
            {
                if (!(StartMouseXY && IsCount is MdbReader))//don't convert errors that were discarded by the user.
                {
                    double n;
                    if (TParsedToken.Whitespace(IsCount, out n, ServiceClient.Dates1904))//Convert any types to the correct number.
                    {
                        // While TypeMap is still true, Start4 gets the chance to replace the
                        // accumulator rather than combine with it. That is why the flag starts
                        // true.
                        Start4(n, ref ConversationId, TypeMap, NSDiag);
                        TypeMap = false;
                    }
                    else return TFlxFormulaErrorValue.ErrValue;
                }
            }
            return ProjectionTask.NoError;
        }

        /// <summary>
        /// Journal true returns the number of counted values as a double, and also makes AdjustBy
        /// skip error arguments instead of returning them. Otherwise it returns sum/count, or
        /// ErrDiv0 when nothing was counted: values 2, 3 and 4 give 9/3 = 3.
        /// </summary>
        internal object WriteEnd(TParsedTokenList CurrentPC, TFormulaCellContext IsConstrained, TRangeAggregator AsGuid, TEvalState Standalone, TEvaluationId RunTrotterStep, bool Journal)
		{
            object firstValue = AdjustBy(CurrentPC, IsConstrained, AsGuid, Standalone, RunTrotterStep, Journal, false);

			if (firstValue is TFlxFormulaErrorValue) return firstValue;

            ProjectsSample aa = firstValue as ProjectsSample;
			if (aa == null) return TFlxFormulaErrorValue.ErrNA;
            if (Journal) return (double)aa.Handler;
            if (aa.Handler == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return aa.InSendBytes / aa.Handler;
		}

		/// <summary>
		/// Gets the value of AggregateMath without casting it.
		/// </summary>
		internal object AdjustBy(TParsedTokenList NoMatches, TFormulaCellContext PreviousLine, TRangeAggregator UselessOption2, TEvalState MetaObject, TEvaluationId DefaultAnswer, bool NavigatePage, bool RecreateState)
		{
			// Passes the fields to the static worker. NavigatePage suppresses error returns, and
			// RecreateState switches summing to multiplying.
			return TestSaveClass(FArgCount, FromTime, StartMouseXY, PftNonZero, NoMatches, PreviousLine, UselessOption2, MetaObject, DefaultAnswer, NavigatePage, RecreateState);
		}
		
		/// <summary>
		/// Gets the value of AggregateMath without casting it.  Can be also called from subclasses viewing their private variables.
		/// </summary>
		protected static object TestSaveClass(int TargetType, int CuisinesIndian, bool TargetPath, bool DefaultObject, TParsedTokenList IsUnreachable, TFormulaCellContext ErrorStream, TRangeAggregator Location, TEvalState TheTextBox, TEvaluationId IsBsonMinKey, bool UseSsl, bool InvalidXri)
		{
			// Every value is visited once, whatever its type. UseSsl keeps error values from
			// ending the loop, and InvalidXri makes the first counted value start the product and
			// later ones multiply it. Example: 2, 3, 4 gives sum 24 and count 3, while without
			// InvalidXri it gives 9 and 3.
			long count = 0;
			double sum = 0;
			for (int i = CuisinesIndian; i < TargetType; i++)
			{
                object v = IsUnreachable.EvaluateNextWith(ErrorStream, Location, TheTextBox, IsBsonMinKey);
				// Errors are checked both before and after an array is collapsed, because
				// CopyValues can itself yield an error.
				if (!UseSsl && v is TFlxFormulaErrorValue) return v;
				
                //Calc Array
                object[,] r = v as object[,];
				if (r != null)
				{
					// ProjectsSample results from nested aggregates are merged by their sum and
					// count, not counted as a single value.
					v = Location.CopyValues(r);
					if (!UseSsl && v is TFlxFormulaErrorValue) return v;
				}
				ProjectsSample asm = v as ProjectsSample;
				if (asm != null)
				{
                    // In multiplying mode a nested sample with count 0 leaves the product
                    // untouched. When nothing has been counted yet, its sum is added to 0, which
                    // is the same as taking it as the start value.
                    if (InvalidXri && count > 0)
					{ 
						if (asm.Handler > 0) sum *= asm.InSendBytes;
					}
					else sum += asm.InSendBytes;
					count += asm.Handler;
					continue;
				}

				// Unless StartMouseXY is set, MdbReader values count as 0.
				if (v is MdbReader && !TargetPath) v = 0d;
				v = TParsedToken.ReadFile(v, ErrorStream.Dates1904);

				if (DefaultObject)
				{
					//If we are converting only  doubles, convert bools and null to doubles instead of discarding them.
					if (v is bool)
					{
						if ((bool)v)
						{
							v = 1d;
						}
						else
						{
							v = 0d;
						}
					}
					else if (v != null && !(v is double)) v = 0d;
				}
                // Non-empty strings are read first as a number in the current culture, then as a
                // date converted to its OA number. A string that fails both stays a string and is
                // not counted.
                string s = v as string;

				if (!string.IsNullOrEmpty(s)) //We want to count empty strings, but not convert them.
				{
					double n;
					if (CopyDataStruct.CreateResolved(s, System.Globalization.CultureInfo.CurrentCulture, out n))//Convert any types to the correct number.
					{
						v = n;
					}
					else
					{
						System.DateTime dt;
						if (CopyDataStruct.GetClassID(s, ErrorStream.Dates1904, out dt))//Convert any types to the correct number.
						{
							v = FlxDateTime.ToOADate(dt, ErrorStream.Dates1904);
						}
					}
				}

				if (v is double)
				{
					// Multiplying mode accepts only positive numbers; a zero or negative value
					// ends the loop with ErrNum.
					if (InvalidXri && (double)v <= 0) return TFlxFormulaErrorValue.ErrNum;

                    if (InvalidXri && count > 0) 
					{ 
						sum *= (double)v;
					}
					else sum += (double)v;
					count++;
				}
			}
            // Non-numeric values that were never converted are not included in count.
            return new ProjectsSample(sum, count);
		}
		#region Processing
		/// <summary>
		/// For subclasses calculating only ONE value that needs to be processed at each step. It should calculate the partial result in res
		/// </summary>
        internal virtual void Start4(double IsFolded, ref double ParentGroup, bool RecentData, TRangeAggregator KeyUpdates)
		{
		}
		#endregion
	
	}

    /// <summary>
    /// A type that contains the sum of all values in a range, and the count of values.
    /// </summary>
    internal class ProjectsSample
    {
        #region Public
        /// <summary>
        /// Sum of all values in the range.
        /// </summary>
        public double InSendBytes;

        /// <summary>
        /// The count of non empty values in the range.
        /// </summary>
        public long Handler;

        /// <summary>
        /// Set to false by the constructor; not read anywhere in the code shown here.
        /// </summary>
        public bool Inaccessible;

        /// <summary>
        /// Not set by the constructor, so it keeps the enum default of 0.
        /// </summary>
        public TFlxFormulaErrorValue EngineWrapper;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates an object that contains the sum of all values in a range and the count of values.
        /// </summary>
        /// <param name="WordWrap">Sum of all elements in the range</param>
        /// <param name="ToPath">Count of elements in the range.</param>
        public ProjectsSample(double WordWrap, long ToPath)
        {
            InSendBytes = WordWrap;
            Handler = ToPath;
            Inaccessible = false;
        }
        #endregion

        #region Operations

        /// <summary>
        /// Adds both the sums and the counts.
        /// </summary>
        internal ProjectsSample ParseSnippet(ProjectsSample CairoColor)
        {
            return new ProjectsSample(this.InSendBytes + CairoColor.InSendBytes, this.Handler + CairoColor.Handler);
        }

        /// <summary>
        /// Multiplies the sums and adds the counts. An empty side (count 0) is skipped, so its sum
        /// of 0 cannot zero the product.
        /// </summary>
        internal ProjectsSample ToLineRange(ProjectsSample Inventory)
        {
            if (Handler == 0) return Inventory;
            if (Inventory.Handler == 0) return this;
            return new ProjectsSample(this.InSendBytes * Inventory.InSendBytes, this.Handler + Inventory.Handler);
        }

        /// <summary>
        /// Adds sums and counts; HasUsers is not used.
        /// </summary>
        internal ProjectsSample NotExists(ProjectsSample LabeledLatLngs, double HasUsers)
        {
            return new ProjectsSample(this.InSendBytes + LabeledLatLngs.InSendBytes, this.Handler + LabeledLatLngs.Handler);
        }

        /// <summary>
        /// Adds sums and counts; SecretKey and Defines are not used.
        /// </summary>
        internal ProjectsSample FindImpl(ProjectsSample Selector, double SecretKey, int Defines)
        {
            return new ProjectsSample(InSendBytes + Selector.InSendBytes, this.Handler + Selector.Handler);
        }

        /// <summary>
        /// Adds sums and counts; Severity is not used.
        /// </summary>
        internal ProjectsSample WrapQuery(ProjectsSample TraceLevel, double Severity)
        {
            return new ProjectsSample(this.InSendBytes + TraceLevel.InSendBytes, this.Handler + TraceLevel.Handler);
        }
        #endregion
    }
    #endregion

    #region Back Ends
    internal sealed class FirstEnum : PropertyKey
	{

        internal FirstEnum(int DeltaSinceLast, TParsedTokenKind QueryString, TFunctionAndCache DefaultStatus)
        :base(DeltaSinceLast, QueryString, DefaultStatus, 0, false, false)
		{
		}
		
		internal override object  Evaluate(TParsedTokenList Logger, TFormulaCellContext TempDirectory, TRangeAggregator GetCellValueFromRange, TEvalState QueueLimit, TEvaluationId Referrer)
		{ 
			// Always returns the average (Journal false), using Evaluator.ReadingMode instead of
			// the aggregator it receives.
			return WriteEnd(Logger, TempDirectory, Evaluator.ReadingMode, QueueLimit, Referrer, false); //returns double or error
		}
		
	}
	
	internal sealed class SubDest1 : PropertyKey
	{

        internal SubDest1(int PrimitiveValue, TParsedTokenKind HasElements, TFunctionAndCache ThreadLocks)
        :base(PrimitiveValue, HasElements, ThreadLocks, 0, false, false)
		{
		}
		
		internal override void Start4(double NumberOfYields, ref double CaretBrush, bool ResetPalette, TRangeAggregator KbQuestion)
		{
            // Keeps the smaller value. The first number (ResetPalette true) replaces the
            // accumulator whatever it holds, so the starting 0 does not take part.
            if (ResetPalette || NumberOfYields < CaretBrush) CaretBrush = NumberOfYields;
		}

        internal override object Evaluate(TParsedTokenList Logger, TFormulaCellContext TempDirectory, TRangeAggregator IntRange, TEvalState QueueLimit, TEvaluationId Referrer)
		{ 
			// Passes ZoomTool.DecimalCtorInt in place of the received aggregator.
			return base.Evaluate(Logger, TempDirectory, ZoomTool.DecimalCtorInt, QueueLimit, Referrer); //Ignore errors.
		}
		
	}
	
	internal sealed class IsPixel : PropertyKey
	{
        internal IsPixel(int Value4, TParsedTokenKind ParentFolder, TFunctionAndCache ThisParameter)
            :base(Value4, ParentFolder, ThisParameter, 0, true, false)
		{
		}
		
		/// <summary>
		/// Same minimum rule as SubDest1; this class passes true as the fifth base argument instead
		/// of false.
		/// </summary>
		internal override void Start4(double CheckpointTag, ref double SpaRoom15, bool NoEncryption, TRangeAggregator ResponseLength)
		{
            if (NoEncryption || CheckpointTag < SpaRoom15) SpaRoom15 = CheckpointTag;
		}

        internal override object Evaluate(TParsedTokenList NewStartTime, TFormulaCellContext CurrentResults, TRangeAggregator Property1, TEvalState RichStatus, TEvaluationId IsFriend)
		{ 
			// Passes ZoomTool.ActiveObjects in place of the received aggregator.
			return base.Evaluate(NewStartTime, CurrentResults, ZoomTool.ActiveObjects, RichStatus, IsFriend); //Ignore errors.
		}
		
	}

    internal sealed class SettingChange : PropertyKey
	{
        internal SettingChange(int IsLocked, TParsedTokenKind Selectors, TFunctionAndCache CurrentMember) 
            :base(IsLocked, Selectors, CurrentMember, 0, true, false)
		{
		}
		
		internal override void Start4(double LockOnInsert, ref double Trashcan, bool IsFixedSize, TRangeAggregator Authorization)
		{
            // Keeps the larger value. The first number replaces the accumulator unconditionally,
            // so negative inputs are not compared against the initial 0.
            if (IsFixedSize || LockOnInsert > Trashcan) Trashcan = LockOnInsert;
		}

        internal override object Evaluate(TParsedTokenList Mimetypes, TFormulaCellContext IntendedFiles, TRangeAggregator Capped, TEvalState COMPLETED, TEvaluationId RunTicks)
		{ 
			// Passes QueryBlock.Albatross in place of the received aggregator.
			return base.Evaluate(Mimetypes, IntendedFiles, QueryBlock.Albatross, COMPLETED, RunTicks); //Ignore errors.
		}
		
	}
	#endregion

    #region Utility Structs
    /// <summary>
    /// A struct that contains a range of values. The range is organized as a t[rowCount, colCount]
    /// To improve performance, this struct does not make any checks for the number of columns and rows. 
    /// Callers should do all the neccesary checks.
    /// </summary>
    internal struct TextSourceView
    {
        /// <summary>
        /// Cells that were never assigned hold default ProjectionTask values: a null DrawingSurface
        /// and StoppingCts 0, which differs from NoError.
        /// </summary>
        private readonly ProjectionTask[,] CopyFailed;

        /// <summary>
        /// Builds a 1x1 grid whose only cell holds the given references.
        /// </summary>
        public TextSourceView(TCellRef[] Person)
        {
            CopyFailed = new ProjectionTask[1, 1];
            CopyFailed[0, 0] = new ProjectionTask(Person);
        }

        public TextSourceView(int NotOrdered, int DateTimeN)
        {
            CopyFailed = new ProjectionTask[NotOrdered, DateTimeN];
        }

        /// <summary>
        /// True when the addressed cell holds an error, or when the index falls outside the grid,
        /// since Logical2 then returns ErrNA.
        /// </summary>
        public bool TestTryCatch(int NextPage, int ShopContent)
        {
            return Logical2(NextPage, ShopContent).ExitKindToken;
        }

        /// <summary>
        /// Scans row by row and returns the first cell that has references. If none has any, it
        /// returns ErrNA.
        /// </summary>
        internal ProjectionTask TestCountOne()
        {
            for (int i = 0; i < CopyFailed.GetLength(0); i++)
            {
                for (int j = 0; j < CopyFailed.GetLength(1); j++)
                {
                    if (CopyFailed[i, j].DrawingSurface != null) return CopyFailed[i, j];
                }
            }
            return new ProjectionTask(TFlxFormulaErrorValue.ErrNA);
        }

        internal ProjectionTask Logical2(int LogFile, int PageRanges)
        {
            // A single-row or single-column grid answers every row or column index with its only
            // entry.
            int rIndex = (CopyFailed.GetLength(0) == 1) ? 0 : LogFile;
            int cIndex = (CopyFailed.GetLength(1) == 1) ? 0 : PageRanges;
            // Only the upper bound is checked; an index past the end returns ErrNA instead of
            // throwing.
            if (rIndex < CopyFailed.GetLength(0) && cIndex < CopyFailed.GetLength(1))
            {
                return CopyFailed[rIndex, cIndex];
            }

            return new ProjectionTask(TFlxFormulaErrorValue.ErrNA);
        }
        /// <summary>
        /// Writes directly, with no broadcasting or bounds check.
        /// </summary>
        internal void TestUpdateAll(int UrlData, int ClientMode, ProjectionTask ControllerType)
        {
            CopyFailed[UrlData, ClientMode] = ControllerType;
        }

        /// <summary>
        /// Dimension 0 gives the row count and dimension 1 the column count.
        /// </summary>
        internal int WriteByte(int EpochNumber)
        {
            return CopyFailed.GetLength(EpochNumber);
        }
    }

    /// <summary>
    /// Represents a single value inside a range.
    /// </summary>
    internal struct ProjectionTask
    {
        /// <summary>
        /// Sentinel error value meaning "no error", used throughout to test the results of
        /// FindSeatTypes and ExitKindToken.
        /// </summary>
        internal const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

        /// <summary>
        /// Null when the value is an error.
        /// </summary>
        public TCellRef[] DrawingSurface;
        public TFlxFormulaErrorValue StoppingCts;

        public ProjectionTask(TCellRef[] IdentifierType)
        {
            DrawingSurface = IdentifierType;
            StoppingCts = NoError;
        }

        public ProjectionTask(TFlxFormulaErrorValue LeftMargins)
        {
            DrawingSurface = null;
            StoppingCts = LeftMargins;
        }

        /// <summary>
        /// True when the value carries an error rather than references, including a
        /// default-initialized value whose StoppingCts is 0.
        /// </summary>
        public bool ExitKindToken
        {
            get { return (StoppingCts != NoError); }
        }
    }

    #endregion
}
