/*
 * Evaluates formula function tokens. These include a per-element text converter, a fallback for
 * unknown functions, and aggregators that walk the argument list and fold numbers into a running
 * double or an AllUsersReader sum and count. UserValidator.Evaluate drives the scalar fold through
 * the virtual Start4 step, which subclasses override to add, add squares, multiply, or keep a
 * minimum or maximum. WriteEnd and ScopedCulture.KeyDown4 instead collect a total and a count and
 * then divide or return the count. Between helpers, the value 255 cast to TFlxFormulaErrorValue is
 * the marker for "no error". EnumerateUsers adds static helpers that turn evaluated arguments into
 * ranges and criteria grids.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Base for functions that turn text into a value through ParseScript. An array argument is
	/// converted element by element, and each element's failure becomes an error value in that cell
	/// instead of an exception.
	/// </summary>
	internal abstract class WCount : TFunctionToken
	{
		protected WCount(TParsedTokenKind Prepare3, TFunctionAndCache Prepare4): base(1, Prepare3, Prepare4)
		{
		}

		internal override object Evaluate(TParsedTokenList OnListCleared, TFormulaCellContext OnScriptResult, TRangeAggregator ClientCorrelationID, TEvalState OnValueProvider, TEvaluationId YesNo)
		{
			string Name = string.Empty;
			object[,] Arguments;
			// A non-null result from EndClearPages is returned as is. Otherwise either Arguments
			// holds an array, or Name holds the single text to convert.
			object Result = TParsedToken.EndClearPages(OnListCleared, OnScriptResult, OnValueProvider, YesNo, ref Name, out Arguments);

			if (Result != null) return Result;

			if (Arguments != null)
			{
				// The result keeps the argument's shape, so a 2x3 input gives a 2x3 array of
				// converted values.
				object[,] Ret = new object[Arguments.GetLength(0), Arguments.GetLength(1)];
				for (int i = 0; i < Ret.GetLength(0); i++)
					for (int j = 0; j < Ret.GetLength(1); j++)
					{
						// ResolveCref sets Name and decides per element whether to convert. When
						// it returns false, no conversion is tried, and Ret[i, j] keeps whatever
						// ResolveCref left there.
						if (TParsedToken.ResolveCref(ref Ret, ref Arguments, i, j, out Name))
							try
							{
								// Each failure kind maps to its own error value: FlexCelException
								// gives #N/A, format and other arithmetic failures give #VALUE!,
								// and overflow and out-of-range give #NUM!.
								Ret [i, j] = ParseScript(Name, OnScriptResult.Dates1904);
							}
							catch (FlexCelException)
							{
								Ret [i, j] = TFlxFormulaErrorValue.ErrNA;
							}
							catch (FormatException)
							{
								Ret [i, j] = TFlxFormulaErrorValue.ErrValue;
							}
							catch (OverflowException)
							{
								// OverflowException derives from ArithmeticException, so this
								// handler must stay above the ArithmeticException one; the
								// compiler rejects the reverse order.
								Ret [i, j] = TFlxFormulaErrorValue.ErrNum;
							}
							catch (ArithmeticException)
							{
								Ret [i, j] = TFlxFormulaErrorValue.ErrValue;
							}
							catch (ArgumentOutOfRangeException)
							{
								Ret [i, j] = TFlxFormulaErrorValue.ErrNum;
							}
					}
				return TParsedToken.SetFullName(Ret);
			}
			// On the single-value path, exceptions from ParseScript reach the caller instead of
			// becoming error values.
			return ParseScript(Name, OnScriptResult.Dates1904);
		}
		
		/// <summary>
		/// Converts one string to the function's value and receives the context's Dates1904 flag as
		/// its second argument.
		/// </summary>
		protected abstract object ParseScript(string Translate, bool WebSiteName);
	}

	/// <summary>
	/// Token for a function the evaluator cannot run: evaluating it reports a MissingFunction entry
	/// to the cell context and yields #N/A.
	/// </summary>
	internal sealed class UniquePolicy : TFunctionToken
	{

		internal UniquePolicy(int TotalValueFn, TParsedTokenKind ReadExternalAssemblies, TFunctionAndCache PostReadHandler): base(TotalValueFn, ReadExternalAssemblies, PostReadHandler)
		{
		}

		internal override object Evaluate(TParsedTokenList Default, TFormulaCellContext RemoveSql, TRangeAggregator NegativeResponseHandler, TEvalState SecureHost, TEvaluationId OnStyle)
		{
			// Falls back to a fixed label when TwoWay.ResourceFiles is null, so the report always
			// carries a name.
			string Arg = TwoWay.ResourceFiles == null ? "Unknown Function" : TwoWay.ResourceFiles;
			RemoveSql.ListIterations(TUnsupportedFormulaErrorType.MissingFunction, Arg);
			return TFlxFormulaErrorValue.ErrNA;
		}
	}



	/// <summary>
	/// Base for aggregating functions over a variable argument list. Its three fields, set once in
	/// the constructor, control which arguments are read and how non-numeric values are treated.
	/// </summary>
	internal abstract class UserValidator : TFunctionToken
	{
		/// <summary>
		/// The loops run i from TotalItems up to FArgCount, so FArgCount - TotalItems arguments are
		/// evaluated, in order.
		/// </summary>
		protected int TotalItems;
		/// <summary>
		/// When true, TestMySql65 (through AddUndo) and KeyDown4 turn booleans into 1 or 0 and any
		/// other non-null, non-double value into 0 instead of ignoring it.
		/// </summary>
		protected bool Policies;
		/// <summary>
		/// When true, BeforeMap skips ServiceAdded values without error, and TestMySql65 keeps them
		/// from being turned into 0.
		/// </summary>
		protected bool EncMap;


		internal UserValidator(int PrimaryVersion, TParsedTokenKind ReadWrite, TFunctionAndCache LuisAuthoringKey, int DefaultPoint, bool WhereProperty, bool KeyNamingLimit):base(PrimaryVersion, ReadWrite, LuisAuthoringKey)
		{
			this.TotalItems = DefaultPoint;
			this.Policies = WhereProperty;
			this.EncMap = KeyNamingLimit;
		}

		/// <summary>
		/// Folds each argument into Ret through BeforeMap and Start4 while all arguments are
		/// scalars. Once ManyToOne accepts an array, the result becomes the element-wise array Arr
		/// with per-cell First flags. Later scalars are then applied to every cell by
		/// MarkAsReserved.
		/// </summary>
		internal override object Evaluate(TParsedTokenList GroupHash, TFormulaCellContext FieldEmail, TRangeAggregator OrdersBy, TEvalState FullMapFunction, TEvaluationId CurrentMapFunction)
		{
			bool First = true;
			double Ret = 0;
			object[,] Arr = null;
			bool[,] FirstArr = null;
			// BusEvents is forced on during evaluation and restored in finally, so an early return
			// or an exception leaves the caller's setting intact.
			bool PrevLine = FullMapFunction.BusEvents;
			FullMapFunction.BusEvents = true;
			try
			{
				for (int i = TotalItems; i < FArgCount; i++)
				{
					// MapDefined is cleared before each argument, so afterwards it reflects only
					// that argument's evaluation.
					FullMapFunction.MapDefined = false;
					object Cell2 = GroupHash.EvaluateNextWith(FieldEmail, OrdersBy, FullMapFunction, CurrentMapFunction);
					object[,] Arr2 = Cell2 as object[,];
					if (Arr2 != null)
					{
						// An array is kept element-wise only when evaluation set MapDefined and
						// LookupAlias accepts the array. Any other array is reduced to one value
						// by the aggregator's Test1747Case2.
						if (FullMapFunction.MapDefined && TParsedToken.LookupAlias(Arr2))
						{
							ManyToOne(FieldEmail, OrdersBy, FullMapFunction, CurrentMapFunction, First, Ret, ref Arr, ref FirstArr, Cell2, Arr2);
							continue;
						}

						Cell2 = OrdersBy.Test1747Case2(Arr2);
					}

					// While no array result exists, the scalar fold applies. A BeforeMap error
					// ends evaluation with that error, and 255 means go on.
					if (Arr == null)
					{
						TFlxFormulaErrorValue Err = BeforeMap(Cell2, FieldEmail, OrdersBy, ref Ret, ref First);
						if (Err == (TFlxFormulaErrorValue)255) continue;
						return Err;
					}

					MarkAsReserved(FieldEmail, OrdersBy, Arr, FirstArr, Cell2, null);
				}

				// An array result takes precedence over Ret. With no arguments to read, Ret stays
				// 0.
				if (Arr != null) return Arr;

				return Ret;
			}
			finally
			{
				FullMapFunction.BusEvents = PrevLine;
			}
		}

		/// <summary>
		/// Merges one array argument into the element-wise result. The first array creates Arr and
		/// FirstArr filled with the scalar state gathered so far, Ret and First, so earlier scalar
		/// arguments count in every cell. Later arrays resize Arr by the AddFormField rule before
		/// their elements are folded in.
		/// </summary>
		private void ManyToOne(TFormulaCellContext FileCompletionInfo, TRangeAggregator FileSizeLimit, TEvalState FileSignature, TEvaluationId FileSignature2, bool First, double Ret, ref object[,] Arr, ref bool[,] FirstArr, object Cell2, object[,] Arr2)
		{
			if (Arr == null) 
			{
				Arr = new object[Arr2.GetLength(0), Arr2.GetLength(1)];
				FirstArr = new bool[Arr2.GetLength(0), Arr2.GetLength(1)];
				for (int i = 0; i < Arr.GetLength(0); i++)
					for (int j = 0; j < Arr.GetLength(1); j++) 
					{
						FirstArr[i, j] = First;
						Arr[i, j] = Ret;
					}
			}
			else 
			{
				// FirstArr must exist whenever Arr does, because the two are always created
				// together above.
				if (FirstArr == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
				int r1 = Arr.GetLength(0);
				int c1 = Arr.GetLength(1);
				int r2 = Arr2.GetLength(0);
				int c2 = Arr2.GetLength(1);
				// For example, Arr of 1x3 and Arr2 of 4x1 give r = 4 and c = 3, and Arr's single
				// row is repeated four times below.
				int r = AddFormField(r1, r2);
				int c = AddFormField(c1, c2);

				//resize
				if (r != r1 || c != c1)
				{
					// FirstArr is rebuilt only when a dimension grows. On a pure shrink the larger
					// FirstArr is kept, and only indexes within the new size are read later.
					if (r > r1 || c > c1)
					{
						bool[,] temp = new bool[r, c];
						bool fr1 = FirstArr.GetLength(0) == 1;
						bool fc1 = FirstArr.GetLength(1) == 1;
						for (int i = 0; i < temp.GetLength(0); i++)
							for (int j = 0; j < temp.GetLength(1); j++)
							{
								// A length-1 dimension is broadcast by always reading index 0.
								// Other dimensions are copied index for index, which stays in
								// bounds because AddFormField never makes a dimension longer than
								// an existing length other than 1.
								int i1 = fr1 ? 0 : i;
								int j1 = fc1 ? 0 : j;
								temp[i, j] = FirstArr[i1, j1];
							}
						FirstArr = temp;
					}

					object[,] t2 = new object[r, c];
					bool fr = Arr.GetLength(0) == 1;
					bool fc = Arr.GetLength(1) == 1;
					for (int i = 0; i < t2.GetLength(0); i++)
						for (int j = 0; j < t2.GetLength(1); j++)
						{
							int i1 = fr ? 0 : i;
							int j1 = fc ? 0 : j;
							t2[i, j] = Arr[i1, j1];
						}
					Arr = t2;
				}
			}
			// Each incoming element is first passed through MvxException.ValidateChange, and the
			// resulting array is then folded into Arr cell by cell.
			object[,] Err = new object[Arr2.GetLength(0), Arr2.GetLength(1)];
			for (int i = 0; i < Arr2.GetLength(0); i++)
				for (int j = 0; j < Arr2.GetLength(1); j++)
				{
					Err[i,j] = MvxException.ValidateChange(FileCompletionInfo, FileSizeLimit, FileSignature, FileSignature2, Arr2[i,j]);
				}
			MarkAsReserved(FileCompletionInfo, FileSizeLimit, Arr, FirstArr, Cell2, Err);
		}

		/// <summary>
		/// Combines two dimension lengths: a length of 1 on either side adopts the other, and
		/// otherwise the smaller wins. For example, (3,1) gives 3, (1,4) gives 4, (5,2) gives 2 and
		/// (2,5) gives 2.
		/// </summary>
		private int AddFormField(int r1, int r2)
		{
			if (r2 == 1) return r1;
			if (r2 < r1 || r1 == 1) return r2;
			return r1;
		}

		/// <summary>
		/// Applies one argument to every cell of Arr. A cell already holding an error is skipped,
		/// so the first error in a cell sticks. Values come from Cell1 when it is given, with its
		/// length-1 dimensions broadcast; otherwise the scalar Cell2 is used for every cell.
		/// </summary>
		private void MarkAsReserved(TFormulaCellContext FeedIcon, TRangeAggregator PhotoUrl, object[,] Arr, bool[,] FirstArr, object Cell2, object[,] Cell1)
		{
			for (int i = 0; i < Arr.GetLength(0); i++)
				for (int j = 0; j < Arr.GetLength(1); j++)
				{
					if (Arr[i, j] is TFlxFormulaErrorValue) continue;
					// Non-error cells always hold a double here, because Arr is only ever filled
					// with Ret, error values or DCell2.
					double DCell2 = (double)Arr[i, j];
					object Cell;
					if (Cell1 != null) 
					{
						int i1 = Cell1.GetLength(0) == 1 ? 0 : i;
						int j1 = Cell1.GetLength(1) == 1 ? 0 : j;
						Cell = Cell1[i1, j1];
					} 
					else Cell = Cell2;
					// FirstArr[i, j] is passed by reference, so each cell tracks on its own
					// whether it has received its first number.
					TFlxFormulaErrorValue Err = BeforeMap(Cell, FeedIcon, PhotoUrl, ref DCell2, ref FirstArr[i, j]);
					if (Err != (TFlxFormulaErrorValue)255)
						Arr[i, j] = Err;
					else
						Arr[i, j] = DCell2;
				}
		}

		/// <summary>
		/// Folds one scalar into Ret. It returns the value itself if it is an error, #VALUE! if
		/// Whitespace cannot read a non-null value as a number, and 255 otherwise. Null, and
		/// ServiceAdded when EncMap is set, leave Ret and First untouched.
		/// </summary>
		private TFlxFormulaErrorValue BeforeMap(object Cell2, TFormulaCellContext FormHasErrors, TRangeAggregator AreaMaxWidth, ref double Ret, ref bool First)
		{
			if (Cell2 is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)Cell2;
			if (Cell2 != null) 
			{
			
				if (EncMap && Cell2 is ServiceAdded) { }
				else
				{
					double t;
					if (TParsedToken.Whitespace(Cell2, out t, FormHasErrors.Dates1904))
					{
						Start4(t, ref Ret, First, AreaMaxWidth);
						// First is cleared only after a number is actually folded, so skipped
						// values do not affect the seeding done by Start4 overrides.
						First = false;
					}
					else 
						return TFlxFormulaErrorValue.ErrValue;
				}
			}
			return (TFlxFormulaErrorValue)255;
		}

		/// <summary>
		/// Runs the total-and-count pass through AddUndo, then returns the count when NeuButton is
		/// true, or otherwise total divided by count. For example, 2, 4 and 9 give KeyFinder 15 and
		/// CatchBlocks 3, so the result is 5; with no numbers the result is #DIV/0!.
		/// </summary>
		internal object WriteEnd(TParsedTokenList CustomKeywords, TFormulaCellContext SeqValue, TRangeAggregator SettleMeleeActions, TEvalState DomainName, TEvaluationId AllowedExcelTags, bool NeuButton)
		{
			// NeuButton is also passed as EntityType, so in count mode error arguments do not end
			// the pass early, while the dividing mode stops at the first error.
			object AddUndo = this.AddUndo(CustomKeywords, SeqValue, SettleMeleeActions, DomainName, AllowedExcelTags, NeuButton, false);
			if (AddUndo is TFlxFormulaErrorValue) return AddUndo;
			AllUsersReader Avg = AddUndo as AllUsersReader;
			// Anything other than an AllUsersReader from AddUndo becomes #N/A.
			if (Avg == null) return TFlxFormulaErrorValue.ErrNA;
			if (NeuButton) return (double)Avg.CatchBlocks;

			if (Avg.CatchBlocks == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return Avg.KeyFinder / Avg.CatchBlocks;
		}


		/// <summary>
		/// Passes this token's argument range and switches to TestMySql65; Logging selects product
		/// mode.
		/// </summary>
		internal object AddUndo(TParsedTokenList Authors, TFormulaCellContext ArbController, TRangeAggregator TranslationSrc, TEvalState ImportBase, TEvaluationId EntityManagementSystems, bool EntityType, bool Logging)
		{
			return TestMySql65(FArgCount, TotalItems, EncMap, Policies, Authors, ArbController, TranslationSrc, ImportBase, EntityManagementSystems, EntityType, Logging);
		}


		/// <summary>
		/// Walks arguments FnPk to StartInFnLast - 1 and returns an AllUsersReader of the
		/// accumulated value and the count of numbers. AllUsersReader values from array reduction
		/// are merged directly. Other values are normalized: ServiceAdded becomes 0 unless Haggle
		/// is set, Mq turns booleans into 1 or 0 and other non-numbers into 0, and non-empty text
		/// is parsed. Only doubles are counted.
		/// </summary>
		protected static object TestMySql65(int StartInFnLast, int FnPk, bool Haggle, bool Mq, TParsedTokenList Authors, TFormulaCellContext ArbController, TRangeAggregator TranslationSrc, TEvalState ImportBase, TEvaluationId EntityManagementSystems, bool EntityType, bool Logging)
		{
			long n = 0;
			double SD = 0;
			for (int i = FnPk; i < StartInFnLast; i++)
			{
				object Cell2 = Authors.EvaluateNextWith(ArbController, TranslationSrc, ImportBase, EntityManagementSystems);
				if (!EntityType)
				{
					if (Cell2 is TFlxFormulaErrorValue) return Cell2;
				}
				object[,] Arr2 = Cell2 as object[,];
				if (Arr2 != null)
				{
					Cell2 = TranslationSrc.Test1747Case2(Arr2);
					if (!EntityType && Cell2 is TFlxFormulaErrorValue)  return Cell2;
				}
				
				AllUsersReader Average = Cell2 as AllUsersReader;
				if (Average != null)
				{
					// In product mode, the first contribution is added to the starting 0 and later
					// ones multiply. For example, 2, 3 and 4 give 24 with n = 3.
					if (Logging && n > 0)
					{
						if (Average.CatchBlocks > 0)
							SD *= Average.KeyFinder;
					}
					else
						SD += Average.KeyFinder;
					n += Average.CatchBlocks;
				}
				else
				{
					if (Cell2 is ServiceAdded && !Haggle)
						Cell2 = 0.0;

					Cell2 = TParsedToken.ReadFile(Cell2, ArbController.Dates1904);
					
					if (Mq) 
					{
						if (Cell2 is bool)
						{
							if ((bool)Cell2) Cell2 = 1.0;
							else Cell2 = 0.0;
						}
						else if (Cell2 != null && !(Cell2 is double))
							Cell2 = 0.0;
					} 
					string s = Cell2 as string;
					if (!string.IsNullOrEmpty(s)) 
					{
						double CellD;
						// Text is tried as a number in the current culture first, and only if that
						// fails as a date. A date is stored as its serial number in the date
						// system chosen by Dates1904.
						if (BaseType.TryParseNumber(s, System.Globalization.CultureInfo.CurrentCulture, out CellD))
							Cell2 = CellD;
						else
						{
							DateTime Dt;
							if (BaseType.TryParseDate(s, ArbController.Dates1904, out Dt))
								Cell2 = FlxDateTime.ToOADate(Dt, ArbController.Dates1904);
						}
					}
					if (Cell2 is double)
					{
						// In product mode, a value of 0 or below returns #NUM! at once, even after
						// earlier numbers were accepted.
						if (Logging && (double)Cell2 <= 0) return TFlxFormulaErrorValue.ErrNum;
						if (Logging && n > 0)
						{
							SD = SD * (double)Cell2;
						}
						else
							SD += (double)Cell2;
						n++;
					}
				}
			}
			return new AllUsersReader(SD, n);
		}
		
		/// <summary>
		/// Fold step that combines one number T1 into the running value T; First is true for the
		/// first number. This version leaves T unchanged, so scalar results stay 0 unless a
		/// subclass overrides it.
		/// </summary>
		internal virtual void Start4(double T1, ref double T, bool First, TRangeAggregator Arr)
		{
		}

		
	}

	/// <summary>
	/// Partial aggregate: KeyFinder is the accumulated value and CatchBlocks is how many numbers
	/// went into it. The merge methods return new instances, or one of the inputs, and never modify
	/// either input.
	/// </summary>
	internal class AllUsersReader
	{
		public AllUsersReader(double S3, long N)
		{
			this.KeyFinder = S3;
			this.CatchBlocks = N;
			this.Writing = false;
		}
		
		/// <summary>
		/// Additive merge: totals and counts are added, so (6, 2) and (4, 1) give (10, 3).
		/// </summary>
		internal AllUsersReader OnInlineByte(AllUsersReader ToAdd)
		{
			return new AllUsersReader(KeyFinder + ToAdd.KeyFinder, CatchBlocks + ToAdd.CatchBlocks);
		}

		internal AllUsersReader TransformNode(AllUsersReader ToAdd)
		{
			// Multiplicative merge: an empty side (count 0) yields the other instance itself, so
			// multiplying by an empty aggregate's 0 cannot zero the result.
			if (CatchBlocks == 0) return ToAdd;
			if (ToAdd.CatchBlocks == 0) return this;
			return new AllUsersReader(KeyFinder * ToAdd.KeyFinder, CatchBlocks + ToAdd.CatchBlocks);
		}

		/// <summary>
		/// Merges by adding totals and counts, with the same result as OnInlineByte.
		/// </summary>
		internal AllUsersReader CtorCountZero(AllUsersReader ToAdd, double AuthorAge)
		{
			return new AllUsersReader(KeyFinder + ToAdd.KeyFinder, CatchBlocks + ToAdd.CatchBlocks);
		}

		internal AllUsersReader GetTPForType(AllUsersReader ToAdd, double IsBuiltIn, int ServiceClient)
		{
			return new AllUsersReader(this.KeyFinder + ToAdd.KeyFinder, CatchBlocks + ToAdd.CatchBlocks);
		}

		internal AllUsersReader SetTimeout(AllUsersReader ToAdd, double IsGeneric)
		{
			return new AllUsersReader(this.KeyFinder + ToAdd.KeyFinder, CatchBlocks + ToAdd.CatchBlocks);
		}

		/// <summary>
		/// Accumulated value: a sum, a product, or, in KeyDown4, a sum of reciprocals.
		/// </summary>
		public double KeyFinder;
		/// <summary>
		/// Number of values folded into KeyFinder; WriteEnd and ScopedCulture divide by it.
		/// </summary>
		public long CatchBlocks;
		public bool Writing;
		public TFlxFormulaErrorValue Group;
	}

	/// <summary>
	/// Mean of the arguments: WriteEnd in dividing mode with Evaluator.ShouldEmbedUrl as the
	/// aggregator, stopping at the first error.
	/// </summary>
	sealed class TagReader : PropertyKey
	{
		internal TagReader(int PrimaryVersion, TParsedTokenKind ReadWrite, TFunctionAndCache LuisAuthoringKey):base(PrimaryVersion, ReadWrite, LuisAuthoringKey, 0, false, false)
		{
		}

		internal override object Evaluate(TParsedTokenList Authors, TFormulaCellContext ArbController, TRangeAggregator TranslationSrc, TEvalState ImportBase, TEvaluationId EntityManagementSystems)
		{
			return this.WriteEnd(Authors, ArbController, Evaluator.ShouldEmbedUrl, ImportBase, EntityManagementSystems, false);
		}
	}

	/// <summary>
	/// Same mean as TagReader, differing only in its aggregator and in passing true as the first of
	/// the two base flags.
	/// </summary>
	sealed class SpecialsBag : PropertyKey
	{
		internal SpecialsBag(int PrimaryVersion, TParsedTokenKind ReadWrite, TFunctionAndCache LuisAuthoringKey):base(PrimaryVersion, ReadWrite, LuisAuthoringKey, 0, true, false)
		{
		}

		internal override object Evaluate(TParsedTokenList Authors, TFormulaCellContext ArbController, TRangeAggregator TranslationSrc, TEvalState ImportBase, TEvaluationId EntityManagementSystems)
		{
			return this.WriteEnd(Authors, ArbController, Evaluator.InlineObjects, ImportBase, EntityManagementSystems, false);
		}
	}

	/// <summary>
	/// Harmonic mean: KeyDown4 collects the sum of reciprocals and the count, and the result is the
	/// count over that sum. For example, 1, 2 and 4 give 1.75 over 3 numbers, so 3 / 1.75 ≈ 1.714.
	/// No numbers gives #N/A.
	/// </summary>
	sealed class ScopedCulture : PropertyKey
	{
		internal ScopedCulture(int PrimaryVersion, TParsedTokenKind ReadWrite, TFunctionAndCache LuisAuthoringKey):base(PrimaryVersion, ReadWrite, LuisAuthoringKey, 0, false, false)
		{
		}

		internal override object Evaluate(TParsedTokenList Default, TFormulaCellContext RemoveSql, TRangeAggregator NegativeResponseHandler, TEvalState SecureHost, TEvaluationId OnStyle)
		{
			object AddUndo = KeyDown4(Default, RemoveSql,  CorSymVarFlag.RPRealmUri, SecureHost, OnStyle);
			if (AddUndo is TFlxFormulaErrorValue) return AddUndo;
			AllUsersReader Avg = AddUndo as AllUsersReader;
			if (Avg == null) return TFlxFormulaErrorValue.ErrNA;
			if (Avg.CatchBlocks == 0) return TFlxFormulaErrorValue.ErrNA;
			double harma = Avg.KeyFinder / Avg.CatchBlocks;
			// Guards the final 1 / harma against division by zero.
			if (harma == 0) return TFlxFormulaErrorValue.ErrNum;
			return 1 / harma;
		}

		/// <summary>
		/// Unlike TestMySql65, any error from an argument or from array reduction returns
		/// immediately, and text counts only when Whitespace reads it as a number. Every counted
		/// number must be positive; 0 or a negative value gives #NUM!.
		/// </summary>
		internal object KeyDown4(TParsedTokenList NewChild, TFormulaCellContext FieldValueLink, TRangeAggregator AvgRow, TEvalState AvgCol, TEvaluationId CurrentRow)
		{
			long n = 0;
			double harmonic = 0;
			for (int i = TotalItems; i < FArgCount; i++)
			{
				object Cell2 = NewChild.EvaluateNextWith(FieldValueLink, AvgRow, AvgCol, CurrentRow);
				if (Cell2 is TFlxFormulaErrorValue) return Cell2;

				object[,] Arr2 = Cell2 as object[,];
				if (Arr2 != null) Cell2 = AvgRow.Test1747Case2(Arr2);
				if (Cell2 is TFlxFormulaErrorValue) return Cell2;
				
				AllUsersReader Avg = Cell2 as AllUsersReader;
				if (Avg != null)
				{
					// An AllUsersReader from array reduction is added as is, so its KeyFinder
					// enters the reciprocal sum unchanged.
					harmonic += Avg.KeyFinder;
					n += Avg.CatchBlocks;
				}
				else
				{
					Cell2 = TParsedToken.ReadFile(Cell2, FieldValueLink.Dates1904);
					if (Policies)
					{
						if (Cell2 is bool)
						{
							if ((bool)Cell2) Cell2 = 1.0;
							else Cell2 = 0.0;
						}
						else if (Cell2 != null && !(Cell2 is double))
							Cell2 = 0.0;
					} 
					double d;
					if (Cell2 is string && TParsedToken.Whitespace(Cell2, out d, FieldValueLink.Dates1904))
						Cell2 = d;

					if (Cell2 is double)
					{
						if ((double)Cell2 <= 0) return TFlxFormulaErrorValue.ErrNum;

						harmonic += 1.0 / (double)Cell2;
						n++;
					}
				}
			}

			return new AllUsersReader(harmonic, n);
		}

	}

	/// <summary>
	/// Running total through the base fold, with AbstractMargin.InEmacs used in place of the
	/// aggregator passed in.
	/// </summary>
	internal class BsonMemberMap : PropertyKey
	{
		internal BsonMemberMap(int PrimaryVersion, TParsedTokenKind ReadWrite, TFunctionAndCache LuisAuthoringKey):base(PrimaryVersion, ReadWrite, LuisAuthoringKey, 0, false, true)
		{
		}

		internal override object Evaluate(TParsedTokenList RChevron, TFormulaCellContext TipsEnabled, TRangeAggregator DiscardableOnce, TEvalState OutElement, TEvaluationId CustomAttribute)
		{
			return base.Evaluate(RChevron, TipsEnabled, (TRangeAggregator)AbstractMargin.InEmacs, OutElement, CustomAttribute);
		}

		internal override void Start4(double T1, ref double T, bool First, TRangeAggregator Arr)
		{
			// Adds each number, so 1, 2 and 3 give 6.
			T = T + T1;
		}
	}

	/// <summary>
	/// Sum of squares through the base fold, with ProjectionMode.HasErrors used as the aggregator.
	/// </summary>
	class FieldRVATable : PropertyKey
	{
		internal FieldRVATable(int PrimaryVersion, TParsedTokenKind ReadWrite, TFunctionAndCache LuisAuthoringKey):base(PrimaryVersion, ReadWrite, LuisAuthoringKey, 0, false, true)
		{
		}

		internal override object Evaluate(TParsedTokenList RChevron, TFormulaCellContext TipsEnabled, TRangeAggregator DiscardableOnce, TEvalState OutElement, TEvaluationId CustomAttribute)
		{
			return base.Evaluate(RChevron, TipsEnabled, (TRangeAggregator)ProjectionMode.HasErrors, OutElement, CustomAttribute);
		}

		internal override void Start4(double T1, ref double T, bool First, TRangeAggregator Arr)
		{
			// For example, 1, 2 and 3 give 1 + 4 + 9 = 14.
			T = T + T1 * T1;
		}
	}


	/// <summary>
	/// Product through the base fold, with AzureADClient.IterationCount used as the aggregator.
	/// </summary>
	class CurrentChain : PropertyKey
	{
		internal CurrentChain(int PrimaryVersion, TParsedTokenKind ReadWrite, TFunctionAndCache LuisAuthoringKey):base(PrimaryVersion, ReadWrite, LuisAuthoringKey, 0, false, true)
		{
		}

		internal override object Evaluate(TParsedTokenList RChevron, TFormulaCellContext TipsEnabled, TRangeAggregator DiscardableOnce, TEvalState OutElement, TEvaluationId CustomAttribute)
		{
			return base.Evaluate(RChevron, TipsEnabled, (TRangeAggregator)AzureADClient.IterationCount, OutElement, CustomAttribute);
		}

		internal override void Start4(double T1, ref double T, bool First, TRangeAggregator Arr)
		{
			// The first number replaces T instead of multiplying its starting 0, so 2, 3 and 4
			// give 24.
			if (First)
				T = T1;
			else
				T = T * T1;
		}
	}

	/// <summary>
	/// Count mode: WriteEnd returns, as a double, how many numbers TestMySql65 accepted, and error
	/// arguments do not end the pass early.
	/// </summary>
	class Caching : PropertyKey
	{
		internal Caching(int PrimaryVersion, TParsedTokenKind ReadWrite, TFunctionAndCache LuisAuthoringKey):base(PrimaryVersion, ReadWrite, LuisAuthoringKey, 0, false, false)
		{
		}

		internal override object Evaluate(TParsedTokenList Authors, TFormulaCellContext ArbController, TRangeAggregator TranslationSrc, TEvalState ImportBase, TEvaluationId EntityManagementSystems)
		{
			return this.WriteEnd(Authors, ArbController, MvxThreadSleep.TypeArgs, ImportBase, EntityManagementSystems, true);
		}

	}

	/// <summary>
	/// Count mode like Caching, with its own aggregator and true as the first base flag.
	/// </summary>
	class AzureAdOptions : PropertyKey
	{
		internal AzureAdOptions(int PrimaryVersion, TParsedTokenKind ReadWrite, TFunctionAndCache LuisAuthoringKey):base(PrimaryVersion, ReadWrite, LuisAuthoringKey, 0, true, false)
		{
		}

		internal override object Evaluate(TParsedTokenList Default, TFormulaCellContext RemoveSql, TRangeAggregator NegativeResponseHandler, TEvalState SecureHost, TEvaluationId OnStyle)
		{
			return this.WriteEnd(Default, RemoveSql, ValueGetter.NavPage2, SecureHost, OnStyle, true);
		}

	}

	/// <summary>
	/// Count mode like AzureAdOptions, using ValueGetter.EvalContext as the aggregator.
	/// </summary>
	class KnownLayer : PropertyKey
	{
		internal KnownLayer(int PrimaryVersion, TParsedTokenKind ReadWrite, TFunctionAndCache LuisAuthoringKey):base(PrimaryVersion, ReadWrite, LuisAuthoringKey, 0, true, false)
		{
		}

		internal override object Evaluate(TParsedTokenList Default, TFormulaCellContext RemoveSql, TRangeAggregator NegativeResponseHandler, TEvalState SecureHost, TEvaluationId OnStyle)
		{
			return this.WriteEnd(Default, RemoveSql, ValueGetter.EvalContext, SecureHost, OnStyle, true);
		}

	}

	/// <summary>
	/// Minimum through the base fold, with TokenReader.RemoteAddress as the aggregator.
	/// </summary>
	sealed class CorDebugClass : PropertyKey
	{
		internal CorDebugClass(int PrimaryVersion, TParsedTokenKind ReadWrite, TFunctionAndCache LuisAuthoringKey):base(PrimaryVersion, ReadWrite, LuisAuthoringKey, 0, false, false)
		{
		}

		internal override void Start4(double T1, ref double T, bool First, TRangeAggregator Arr)
		{
			// The first number seeds T and any smaller one replaces it, so 5, 2 and 8 give 2.
			if (First || T1 < T)
				T = T1;
		}

		internal override object Evaluate(TParsedTokenList RChevron, TFormulaCellContext TipsEnabled, TRangeAggregator DiscardableOnce, TEvalState OutElement, TEvaluationId CustomAttribute)
		{
			return base.Evaluate(RChevron, TipsEnabled, (TRangeAggregator)TokenReader.RemoteAddress, OutElement, CustomAttribute);
		}
	}

	
	/// <summary>
	/// Maximum through the base fold, with VectorReader.MinErrDist as the aggregator.
	/// </summary>
	sealed class EpochRecordDto : PropertyKey
	{
		internal EpochRecordDto(int PrimaryVersion, TParsedTokenKind ReadWrite, TFunctionAndCache LuisAuthoringKey):base(PrimaryVersion, ReadWrite, LuisAuthoringKey, 0, false, false)
		{
		}

		internal override void Start4(double T1, ref double T, bool First, TRangeAggregator Arr)
		{
			// The first number seeds T and any larger one replaces it, so 5, 2 and 8 give 8.
			if (First || T1 > T)
				T = T1;
		}

		internal override object Evaluate(TParsedTokenList RChevron, TFormulaCellContext TipsEnabled, TRangeAggregator DiscardableOnce, TEvalState OutElement, TEvaluationId CustomAttribute)
		{
			return base.Evaluate(RChevron, TipsEnabled, (TRangeAggregator)VectorReader.MinErrDist, OutElement, CustomAttribute);
		}
	}
	/// <summary>
	/// Same maximum step as EpochRecordDto, but with VectorReader.ExSubject as the aggregator and
	/// true as the first base flag.
	/// </summary>
	sealed class Animal : PropertyKey
	{
		internal Animal(int PrimaryVersion, TParsedTokenKind ReadWrite, TFunctionAndCache LuisAuthoringKey):base(PrimaryVersion, ReadWrite, LuisAuthoringKey, 0, true, false)
		{
		}

		internal override void Start4(double T1, ref double T, bool First, TRangeAggregator Arr)
		{
			if (First || T1 > T)
				T = T1;
		}

		internal override object Evaluate(TParsedTokenList RChevron, TFormulaCellContext TipsEnabled, TRangeAggregator DiscardableOnce, TEvalState OutElement, TEvaluationId CustomAttribute)
		{
			return base.Evaluate(RChevron, TipsEnabled, (TRangeAggregator)VectorReader.ExSubject, OutElement, CustomAttribute);
		}
	}


	/// <summary>
	/// Base whose subclasses implement ClearRules and FetchPage over an AllUsersReader; its static
	/// helpers prepare range and criteria arguments.
	/// </summary>
	abstract class EnumerateUsers : TFunctionToken
	{
		internal EnumerateUsers(int PrimaryVersion, TParsedTokenKind ReadWrite, TFunctionAndCache LuisAuthoringKey):base(PrimaryVersion, ReadWrite, LuisAuthoringKey)
		{
		}

		/// <summary>
		/// Picks the range for one element. With no array (Tolerance null) it returns AutoSort
		/// unchanged. An error element is copied into NavigateBack at the same position, TryToken
		/// is set and null is returned. Otherwise the element is a TCellRef[] pair, or a single
		/// TCellRef doubled so both ends of the range are that cell.
		/// </summary>
		public static LuisEntities IsValidXri(object[,] Tolerance, LuisEntities AutoSort, object[,] NavigateBack, int Window, int StartPoint, out bool TryToken)
		{
			TryToken = false;
			if (Tolerance != null)
			{
				if (Tolerance[Window, StartPoint] is TFlxFormulaErrorValue)
				{
					NavigateBack[Window, StartPoint] = Tolerance[Window, StartPoint];
					TryToken = true;
					return null;
				}
				else
				{
					TCellRef[] Ry = Tolerance[Window, StartPoint] as TCellRef[];
					if (Ry == null)
					{
						Ry = new TCellRef[2];
						Ry[0] = (TCellRef)Tolerance[Window, StartPoint];
						Ry[1] = Ry[0];
					}
										
					return new LuisEntities(Ry);
				}
			}
			else
				return AutoSort;
		}

		protected abstract void ClearRules(double P0, bool Row, ref AllUsersReader Current);	
		protected abstract object FetchPage(AllUsersReader Average);
		
		/// <summary>
		/// Returns whatever InitializeNew reports, an error or 255. Var2Value is passed by
		/// reference but only read here.
		/// </summary>
		protected static TFlxFormulaErrorValue AddKeywords(TParsedTokenList Authors, TFormulaCellContext ArbController, TEvalState ImportBase, ref TEvaluationId Var2Value, ref LuisEntities LocalVar2Value, out object[,] Arr2)
		{
			TFlxFormulaErrorValue Err = TParsedToken.InitializeNew(Authors, ArbController, ImportBase, Var2Value, out LocalVar2Value, out Arr2, ArbController.T1CommitPos);
			if (Err != (TFlxFormulaErrorValue)255) return Err;
			return (TFlxFormulaErrorValue)255;
		}
		
		/// <summary>
		/// Evaluates the next argument into a grid of criteria: an array (per IsBaseProperty)
		/// yields one SpecBaseBase per element, and anything else a 1x1 grid. On an error, the
		/// value from AssignTest is handed to FillProperties; if Retrieve then returns false, Exit
		/// is set and null is returned, otherwise the error value itself becomes a criterion.
		/// </summary>
		protected static SpecBaseBase[,] EnableShutdown(TParsedTokenList Name, TFormulaCellContext MembershipType, TEvalState UserReference, TEvaluationId EmailAddress, out bool Exit)
		{
			Exit = false;
            SpecBaseBase[,] vol = null;
            int N = Name.AssignTest();
            object Label1 = Name.EvaluateNext(MembershipType, UserReference, EmailAddress);
			if (Label1 is TFlxFormulaErrorValue)
			{
				Name.FillProperties(N);
				if (!Name.Retrieve())
				{
					Exit = true;
					return null;
				}
			}
			object[,] Arr1;
			if (TParsedToken.IsBaseProperty(Label1, out Arr1))
			{
				vol = new SpecBaseBase[Arr1.GetLength(0), Arr1.GetLength(1)];
				for (int i = 0; i < Arr1.GetLength(0); i++)
					for (int j = 0; j < Arr1.GetLength(1); j++)
					{
						object Cell1b = TParsedToken.ReadFile(Arr1[i, j], MembershipType.Dates1904);
						vol[i, j] = SpecBaseBase.IsContributing(Cell1b, -1, true);
					}
				return vol;
			}
			else
			{
				Label1 = TParsedToken.ReadFile(Label1, MembershipType.Dates1904);
				vol = new SpecBaseBase[1, 1];
				vol[0, 0] = SpecBaseBase.IsContributing(Label1, -1, true);
				return vol;
			}
		}

		/// <summary>
		/// Tests one cell against every criteria set in Cri.Label5 and returns true only if all
		/// accept it. A 1x1 grid applies to every cell; a larger grid is indexed by Row and Clin,
		/// and a cell outside that grid fails.
		/// </summary>
		protected bool Iterator(ObservedChange Cri, object Cell, int Row, int Clin)
		{
			foreach (XmlProcessor P in Cri.Label5)
			{
				if (P.Prepare4.GetLength(0) == 1 && P.Prepare4.GetLength(1) == 1)
				{
					if (!P.Prepare4[0, 0].DataConsumer(Cell)) //Error <> false means stop
						return false;
				}
				else
				{
					if (Row >= P.Prepare4.GetLength(0)) return false;
					if (Clin >= P.Prepare4.GetLength(1)) return false;
					if (!P.Prepare4[Row, Clin].DataConsumer(Cell)) //Error <> false means stop
						return false;
				}
			}
			// An empty Label5 accepts every cell.
			return true;
		}
	}
}
