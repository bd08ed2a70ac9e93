/*
 * Aggregators that reduce cell ranges during formula evaluation: a maximum, the N-th smallest or
 * largest value, a sum of powered deviations from a centre, and a logical AND, plus a token that
 * holds a string constant. Each aggregator has three entry points. OnFailed scans a block of
 * workbook cells sheet by sheet, row by row, and column by column. AdditionalDots merges two
 * partial results, where null means no result yet. CopyValues reduces an in-memory object[,]
 * array. Only the maximum reads and writes the workbook's cached results.
 */
using System;
using System.Linq;
using FlexCel.Core;

#pragma warning disable 1591 // Missing XML Comment

namespace FlexCel.Core
{
#region NumericInformation
		#region QueryBlock
	/// <summary>
	/// Returns the largest numeric value in a range, or null when the range holds no number.
	/// </summary>
	internal class QueryBlock: TRangeAggregator
	{
		/// <summary>
		/// When true, bools count as numbers and text counts as 0. It also chooses the cache
		/// identifier, so the two instances never share a cached result.
		/// </summary>
		readonly bool Ordinal;
		private QueryBlock(bool JobFactory): base()
		{
			Ordinal = JobFactory;
		}
		/// <summary>
		/// The two shared instances differ only in Ordinal; the constructor is private, so no other
		/// instances exist.
		/// </summary>
		internal static readonly QueryBlock LastDateTime = new QueryBlock(false);
		internal static readonly QueryBlock Albatross = new QueryBlock(true);

		internal override object OnFailed(TFormulaCellContext SecretLength, string Backend, int ChannelType, int RootNamespace, int IsAccepted, int ClientType, int IsRunning, int IsAsync,  TEvalState RequestGender, TEvaluationId Relation)
		{
			// The six bounds are passed by ref before anything else, so the cache key and the
			// loops use the values SendRunnerPage leaves in them.
			SendRunnerPage(ref ChannelType, ref RootNamespace, ref IsAccepted, ref ClientType, ref IsRunning, ref IsAsync);
			double Dummy, Ret;
			bool First = true;
			PackerEncoding Key = new PackerEncoding(ChannelType, RootNamespace, IsAccepted, ClientType, IsRunning, IsAsync, RequestGender);
			CryptoKey Counter = Ordinal? CryptoKey.C_FuncID_Max : CryptoKey.C_FuncID_Min;
			// On a cache hit for this range, evaluation state and identifier, the stored maximum
			// is returned without scanning any cells.
			if (SecretLength.Workbook.Unused.InterfaceNames(Counter, Key, out Dummy)) return Dummy;
			Ret = 0;
			for (int C = ChannelType; C <= RootNamespace; C++)
			{
				int RowCount = SecretLength.Workbook.GetRowCount(C);
				for (int R = IsAccepted; R <= IsRunning; R++)
				{
                    if (R > RowCount) break;
					if (RequestGender.Viewport3D && SecretLength.Workbook.GetRowHidden(C, R)) continue;
					// Columns are visited through index positions, starting at the position for
					// the right bound IsAsync and counting down. Column 0 and columns past IsAsync
					// are skipped, and the walk stops at the first column left of ClientType.
					for (int Ind = SecretLength.Workbook.ColToIndex(C, R, IsAsync); Ind > 0; Ind--)
					{
                        int Col = SecretLength.Workbook.ColFromIndex(C, R, Ind);
                        if (Col <= IsAsync && Col != 0)
						{
							if (Col < ClientType) break;
							TCellType T;
							TFlxFormulaErrorValue Error;
							double RV = SecretLength.Workbook.InvokeCallsNth(C, R, Col, Ind, RequestGender, Relation, out T, out Error);
							// Any value other than Analyze_Utf counts as an error. It is returned
							// at once unless the evaluation state's Comment flag asks for
							// erroneous cells to be skipped.
							if (Error != TFlxFormulaErrorValue.Analyze_Utf)
							{
								if (!RequestGender.Comment) return Error;
								continue;
							}
							// With Ordinal set, a bool is used with its numeric value and a text
							// cell with 0. For example, cells "abc" and -2 give a maximum of 0.
							if (T == TCellType.Bool && Ordinal) T = TCellType.Number;
							if (T == TCellType.String && Ordinal)
							{
								RV = 0;
								T = TCellType.Number;
							}
							if (T != TCellType.Number) continue;
							// First makes the first number seen the result, so all-negative ranges
							// work. For example, -3 and -1 give -1, not the initial 0.
							if (First || RV > Ret) {Ret = RV; First = false;}
						}
					}
				}
			}
			// A range with no numeric cell yields null and is not stored in the cache.
			if (First) return null;
			SecretLength.Workbook.Unused.RewindStream(Counter, Key, Ret);
			return Ret;
		}


		/// <summary>
		/// Merges two partial maxima. An error on either side wins, a null side yields the other
		/// side unchanged, and otherwise both sides are converted to double and the larger is
		/// returned.
		/// </summary>
		internal override object AdditionalDots(object PauseRequested, object NavigateBack, bool HasParams)
		{
			if (PauseRequested is TFlxFormulaErrorValue) return PauseRequested;
			if (NavigateBack is TFlxFormulaErrorValue) return NavigateBack;

			double Value1 = 0;
			if (PauseRequested == null) return NavigateBack;
			if (!TParsedToken.InvokeDispose(PauseRequested, out Value1, HasParams)) return TFlxFormulaErrorValue.ErrValue;

			double Value2 = 0;
			if (NavigateBack == null) return PauseRequested;
			if (!TParsedToken.InvokeDispose(NavigateBack, out Value2, HasParams)) return TFlxFormulaErrorValue.ErrValue;

			return Math.Max(Value1, Value2);
		}



		internal override object CopyValues(object[,] INCREASING)
		{
			object Ret = null;
			for (int R = 0; R < INCREASING.GetLength(0); R++)
				for (int C = 0; C < INCREASING.GetLength(1); C++)
				{
					object O = INCREASING[R, C];
					// The first error in row-major order is returned. Values that are not doubles
					// are otherwise ignored, and null is returned if no double is found.
					if (O is TFlxFormulaErrorValue) return O;
					if (O is double)
					{
						double D = (double)O;
						if (Ret == null || (double)Ret < D) Ret = D;
					}
				}
			return Ret;
		}
	}
		#endregion

		#region RadialBlurData
	/// <summary>
	/// Keeps the ContentLength best values in a sorted buffer and returns the last one, which is
	/// the N-th smallest value or, with ESCAPE, the N-th largest.
	/// </summary>
	internal class RadialBlurData: TRangeAggregator
	{
		private readonly int ContentLength;
        private readonly bool ESCAPE;
		/// <summary>
		/// Set to true by every evaluation entry point of this instance.
		/// </summary>
		internal bool Isnested;

		internal RadialBlurData(int UnderlyingName, bool Access)
		{
			ContentLength = UnderlyingName;
			ESCAPE = Access;
			Isnested = false;
		}

		internal override object OnFailed(TFormulaCellContext Conneg, string TypeArgument, int RangeValidator, int HasValues, int Shield, int Bodychassis, int InsertionTime, int OffsetWidth, TEvalState MinVersion, TEvaluationId CurrentType)
		{
			Isnested = true;
			// A count of zero or less cannot select any value, so #NUM! is returned before
			// scanning.
			if (ContentLength <= 0) return TFlxFormulaErrorValue.ErrNum;
			double[] Values = new double[ContentLength];

			int NValuesInNTrue = 0;

			SendRunnerPage(ref RangeValidator, ref HasValues, ref Shield, ref Bodychassis, ref InsertionTime, ref OffsetWidth);

			for (int C = RangeValidator; C <= HasValues; C++)
			{
				int RowCount = Conneg.Workbook.GetRowCount(C);
				for (int R = Shield; R <= InsertionTime; R++)
				{
                    if (R > RowCount) break;
                    if (MinVersion.Viewport3D && Conneg.Workbook.GetRowHidden(C, R)) continue;
					for (int Ind = Conneg.Workbook.ColToIndex(C, R, OffsetWidth); Ind > 0; Ind--)
					{
                        int Col = Conneg.Workbook.ColFromIndex(C, R, Ind);
                        if (Col <= OffsetWidth && Col != 0)
						{
							if (Col < Bodychassis) break;
							TCellType T;
							TFlxFormulaErrorValue Error;
							double RV = Conneg.Workbook.InvokeCallsNth(C, R, Col, Ind, MinVersion, CurrentType, out T, out Error);
							if (Error != TFlxFormulaErrorValue.Analyze_Utf)
							{
								if (!MinVersion.Comment) return Error;
								continue;
							}
							if (T != TCellType.Number) continue;
							UniqueElements(Values, ref NValuesInNTrue, RV);
						}
					}
				}
			}

			// Fewer numeric values than ContentLength leaves the buffer short, and the result is
			// #NUM!.
			if (NValuesInNTrue != Values.Length) return TFlxFormulaErrorValue.ErrNum;
			return Values[Values.Length - 1];
		}

		/// <summary>
		/// Adds a value while keeping the buffer ordered. A value that ranks after the current last
		/// one is appended; otherwise it is inserted in place. Once the buffer is full, each
		/// insertion drops the worst value. Trace with N=2, ascending: 5 gives [5]; 3 gives [3,5];
		/// 4 gives [3,4].
		/// </summary>
		private void UniqueElements(double[] Cronexpression, ref int Lexeme, double Orderer)
		{
			if (Lexeme < Cronexpression.Length)
			{
				if (Lexeme == 0 || RShiftInteger(Orderer, Cronexpression[Lexeme - 1])) Cronexpression[Lexeme] = Orderer;
				else Negation(Cronexpression, Lexeme, Orderer);
				Lexeme++;
			}
			else
			{
				Negation(Cronexpression, Lexeme, Orderer);
			}
		}

		/// <summary>
		/// Walks back from position ShippingCode - 1, moving each element that ranks after Claims
		/// one slot right, then writes Claims into the gap.
		/// </summary>
		private void Negation(double[] TheInt1, int ShippingCode, double Claims)
		{
			int Idx;
			for (Idx = ShippingCode - 1; Idx >= 0; Idx--)
			{
				if (!RShiftInteger(TheInt1[Idx], Claims)) break;
				if (Idx + 1 < TheInt1.Length) TheInt1[Idx + 1] = TheInt1[Idx];
			}

			// When the buffer is full and Claims ranks after every kept value, Idx + 1 equals the
			// length and the value is discarded.
			if (Idx + 1 < TheInt1.Length) TheInt1[Idx + 1] = Claims;
		}


		/// <summary>
		/// Defines the buffer order. With ESCAPE false it is ascending and keeps the smallest
		/// values; with ESCAPE true it is descending and keeps the largest.
		/// </summary>
		internal bool RShiftInteger(double InferenceScore, double LastLineNumber)
		{
			return ESCAPE? InferenceScore < LastLineNumber : InferenceScore > LastLineNumber;
		}

		/// <summary>
		/// Does not merge numerically. It flattens both operands into one single-column array so a
		/// later CopyValues can rank all values together.
		/// </summary>
		internal override object AdditionalDots(object IsNLogPresent, object Asserted, bool IsPrimaryBlob)
		{
			Isnested = true;
			int Count = 0;
			UnloadModule(IsNLogPresent, ref Count);
			UnloadModule(Asserted, ref Count);

			// The first pass counts the slots and the second fills them. For example, a 2x3 array
			// plus a scalar gives a 7x1 array.
			object[,] Ret = new object[Count, 1];
			int Ind = 0;
			KeywordCompare(IsNLogPresent, Ret, ref Ind);
			KeywordCompare(Asserted, Ret, ref Ind);
			return Ret;
		}

		/// <summary>
		/// Copies an array operand in row-major order, or a scalar as one slot, starting at
		/// AllFoldings and advancing it.
		/// </summary>
		private void KeywordCompare(object TypeOfParsing, object[,] WriteSymbols, ref int AllFoldings)
		{
			object[,] Array = TypeOfParsing as object[,];
			if (Array != null)
			{
				for (int R = 0; R < Array.GetLength(0); R++)
					for (int C = 0; C < Array.GetLength(1); C++)
					{
						WriteSymbols[AllFoldings, 0] = Array[R,C];
						AllFoldings++;
					}
			}
			else
			{
				WriteSymbols[AllFoldings, 0] = TypeOfParsing;
				AllFoldings++;
			}
		}

		private static void UnloadModule(object PrivateData, ref int ColorInHigh)
		{
			object[,] Array = PrivateData as object[,];
			if (Array != null)
				ColorInHigh += Array.GetLength(0) * Array.GetLength(1);
			else
				ColorInHigh++;
		}

		/// <summary>
		/// Only doubles are ranked here. Errors, text and other values in the array are skipped
		/// silently.
		/// </summary>
		internal override object CopyValues(object[,] ShouldValidate)
		{
			Isnested = true;
			if (ContentLength <= 0) return TFlxFormulaErrorValue.ErrNum;
			double[] Values = new double[ContentLength];
			int NValuesInNTrue = 0;

			for (int R = 0; R < ShouldValidate.GetLength(0); R++)
				for (int C = 0; C < ShouldValidate.GetLength(1); C++)
				{
					object O = ShouldValidate[R, C];
					if (!(O is double)) continue;
					double D = (double)O;
					UniqueElements(Values, ref NValuesInNTrue, D);
				}

			if (NValuesInNTrue != Values.Length) return TFlxFormulaErrorValue.ErrNum;
			return Values[Values.Length - 1];
		}
	}
		#endregion

		#region NameVariables
	/// <summary>
	/// Accumulates the sum of (value - InstanceName) raised to the power Filesystem, together with
	/// the count of values, as a ProjectsSample.
	/// </summary>
	internal class NameVariables: TRangeAggregator
	{
		/// <summary>
		/// InstanceName is the centre subtracted from each value, and Filesystem is the exponent.
		/// </summary>
		private readonly double InstanceName;
        private readonly bool Finders;
		private readonly int Filesystem;

		internal NameVariables(double FailCounter, bool CurrentIndent, int WithTheSubject)
		{
			InstanceName = FailCounter;
			Finders = CurrentIndent;
			Filesystem = WithTheSubject;
		}

		internal override object OnFailed(TFormulaCellContext EventHour, string Language, int ShowWarnings, int CurrentProcess, int DependencyType, int ResponseStatus, int Department, int GitCommitId, TEvalState Contexts, TEvaluationId Services)
		{
			SendRunnerPage(ref ShowWarnings, ref CurrentProcess, ref DependencyType, ref ResponseStatus, ref Department, ref GitCommitId);
			double DevilTime = 0;
			long LestKilledDataSince = 0;
			for (int C = ShowWarnings; C <= CurrentProcess; C++)
			{
				int RowCount = EventHour.Workbook.GetRowCount(C);
				for (int R = DependencyType; R <= Department; R++)
				{
                    if (R > RowCount) break;
					if (Contexts.Viewport3D && EventHour.Workbook.GetRowHidden(C, R)) continue;
					for (int Ind = EventHour.Workbook.ColToIndex(C, R, GitCommitId); Ind > 0; Ind--)
					{
                        int Col = EventHour.Workbook.ColFromIndex(C, R, Ind);
                        if (Col <= GitCommitId && Col != 0)
						{
							if (Col < ResponseStatus) break;
							TCellType T;
							TFlxFormulaErrorValue Error;
							double RV = EventHour.Workbook.InvokeCallsNth(C, R, Col, Ind, Contexts, Services, out T, out Error);
							if (Error != TFlxFormulaErrorValue.Analyze_Utf)
							{
								if (!Contexts.Comment) return Error;
								continue;
							}

							// With Finders set, bools count with their numeric value and text
							// counts as 0, and both are included in the count.
							if (Finders)
							{
								if (T == TCellType.Bool) T = TCellType.Number;
								if (T == TCellType.String)
								{
									RV = 0;
									T = TCellType.Number;
								}
							}
							if (T != TCellType.Number) continue;

							// Example: centre 2, exponent 2, values 1 and 4 give (1-2)^2 + (4-2)^2
							// = 5 with count 2.
							double Diff = RV - InstanceName;
							DevilTime += Math.Pow(Diff, Filesystem);
							LestKilledDataSince++;
						}
					}
				}
			}

			// A pair is returned even when no cell counted, with sum 0 and count 0.
			return new ProjectsSample(DevilTime, LestKilledDataSince);
		}


		/// <summary>
		/// A null operand means no result yet, so the other side is returned. A non-null value that
		/// is not a ProjectsSample gives #VALUE!.
		/// </summary>
		internal override object AdditionalDots(object Bookmark, object ReadOnlyProxy, bool DownloadedPath)
		{
			if (Bookmark is TFlxFormulaErrorValue) return Bookmark;
			if (ReadOnlyProxy is TFlxFormulaErrorValue) return ReadOnlyProxy;

			ProjectsSample Value1 = Bookmark as ProjectsSample;
			ProjectsSample Value2 = ReadOnlyProxy as ProjectsSample;
			if (Value1 == null)
			{
				if (Bookmark == null) return Value2;		//We do not yet have any result.
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (Value2 == null)
			{
				if (ReadOnlyProxy == null) return Value1;		//We do not yet have any result.
				return TFlxFormulaErrorValue.ErrValue;
			}

			// Combining two samples is left to FindImpl, which receives the same centre and
			// exponent used to build them.
			return Value1.FindImpl(Value2, InstanceName, Filesystem);
		}



		/// <summary>
		/// Only doubles contribute, and errors in the array are ignored. The result always starts
		/// as a new sample with sum 0 and count 0.
		/// </summary>
		internal override object CopyValues(object[,] ExplainEndKey)
		{
			ProjectsSample Ret = new ProjectsSample(0, 0);
			for (int R = 0; R < ExplainEndKey.GetLength(0); R++)
				for (int C = 0; C < ExplainEndKey.GetLength(1); C++)
				{
					object O = ExplainEndKey[R, C];
					if (!(O is double)) continue;
					double Diff = (double)O - InstanceName;
					Ret.Value += Math.Pow(Diff, Filesystem);
					Ret.Count++;
				}
			return Ret;
		}

		/// <summary>
		/// Adds one value to an existing sample with the same deviation-and-power rule as the range
		/// scan.
		/// </summary>
		internal override void ApplyMisfire(ProjectsSample HasChildren, double RevertToSelf)
		{
			double Diff = RevertToSelf - InstanceName;
			HasChildren.Value += Math.Pow(Diff, Filesystem);
			HasChildren.Count++;
		}
	}
		#endregion
#endregion

#region TextInformation
		#region MainPage
	/// <summary>
	/// Logical AND over a range, through the single shared instance TextContent.
	/// </summary>
	internal class MainPage: TRangeAggregator
	{
		public static readonly MainPage TextContent = new MainPage();
		private MainPage()
		{
		}

		internal override object OnFailed(TFormulaCellContext SubSomething, string BindName, int SpecialChars, int ZoomCollection, int VisibleObjects, int LastExtentSize, int CountryType, int IsNotId, TEvalState HasLoadError, TEvaluationId KeyNonceStore)
		{
			bool NValuesInNTrue = false;
			SendRunnerPage(ref SpecialChars, ref ZoomCollection, ref VisibleObjects, ref LastExtentSize, ref CountryType, ref IsNotId);
			// A one-cell range is evaluated directly and its value returned without bool
			// conversion.
			if (SpecialChars == ZoomCollection && VisibleObjects == CountryType && LastExtentSize == IsNotId)
			{
				return ToFloat64(SubSomething.Workbook.Adjust(SpecialChars, VisibleObjects, LastExtentSize, -1, HasLoadError, KeyNonceStore), SubSomething.Dates1904);
			}

			for (int C = SpecialChars; C <= ZoomCollection; C++)
			{
				int RowCount = SubSomething.Workbook.GetRowCount(C);
				for (int R = VisibleObjects; R <= CountryType; R++)
				{
                    if (R > RowCount) break;
					if (HasLoadError.Viewport3D && SubSomething.Workbook.GetRowHidden(C, R)) continue;
					for (int Ind = SubSomething.Workbook.ColToIndex(C, R, IsNotId); Ind > 0; Ind--)
					{
                        int Col = SubSomething.Workbook.ColFromIndex(C, R, Ind);
                        if (Col <= IsNotId && Col != 0)
						{
							if (Col < LastExtentSize) break;
							object V = ToFloat64(SubSomething.Workbook.Adjust(C, R, Col, Ind, HasLoadError, KeyNonceStore), SubSomething.Dates1904);
							if (V is TFlxFormulaErrorValue)
							{
								if (!HasLoadError.Comment) return V;
								continue;
							}

							// When LockedToETag is set, the first non-error cell reached ends the
							// scan with #N/A.
							if (HasLoadError.LockedToETag) return TFlxFormulaErrorValue.ErrNA;
							bool Val;
							// A value that cannot be converted to bool is skipped. The first false
							// ends the scan with false, and any true marks that a logical value
							// was seen.
							if (TParsedToken.UpdateSeats(V, out Val))
							{
								if (!Val) return false;
								NValuesInNTrue = true;
							}
						}
					}
				}
			}

			// A range with no convertible value gives #VALUE! rather than true.
			if (NValuesInNTrue) return true;
			return TFlxFormulaErrorValue.ErrValue;
		}

		/// <summary>
		/// Errors propagate first, then a null side yields the other side unconverted. Otherwise
		/// both sides must convert to bool and are ANDed.
		/// </summary>
		internal override object AdditionalDots(object Operators, object VersionMajor, bool IsDocumentType)
		{
			if (Operators is TFlxFormulaErrorValue) return Operators;
			if (VersionMajor is TFlxFormulaErrorValue) return VersionMajor;

			bool Value1 = false;
			if (Operators == null) return VersionMajor;
			if (!TParsedToken.UpdateSeats(Operators, out Value1)) return TFlxFormulaErrorValue.ErrValue;

			bool Value2 = false;
			if (VersionMajor == null) return Operators;
			if (!TParsedToken.UpdateSeats(VersionMajor, out Value2)) return TFlxFormulaErrorValue.ErrValue;

			return Value1 && Value2;
		}


		/// <summary>
		/// Only actual bools count. Any false returns false at once, even if errors appear later in
		/// the array; no bools at all gives #VALUE!.
		/// </summary>
		internal override object CopyValues(object[,] LocalSettings)
		{
			bool NValuesInNTrue = false;
			for (int R = 0; R < LocalSettings.GetLength(0); R++)
				for (int C = 0; C < LocalSettings.GetLength(1); C++)
				{
					object O = LocalSettings[R, C];
					if (!(O is bool)) continue;
					if (!(bool)O) return false;
					NValuesInNTrue = true;
				}
			if (NValuesInNTrue) return true;
			return TFlxFormulaErrorValue.ErrValue;
		}
	}
		#endregion
#endregion

#region HistoryPadBlock
	/// <summary>
	/// Base for tokens whose TestNoLock hands back the same instance instead of a new one.
	/// </summary>
	internal abstract class TargetWithISet: TParsedToken
	{
		protected TargetWithISet(int ServiceUris) : base(ServiceUris)
		{}

		internal override TParsedToken TestNoLock()
		{
			return this;
		}

	}
#endregion


#region HomeValueInformation
		#region HomeAddress
	/// <summary>
	/// This class exists to save an string value in the item stack.
	/// </summary>
	internal sealed class HomeAddress: ArrayWrapper
	{
		private readonly string Violet;
		/// <summary>
		/// The length limit is checked only when CalculatedSize is true. Jobtype is used only in
		/// the error raised when the string exceeds Max_FormulaStringConstant.
		/// </summary>
		internal HomeAddress(string PipelineItems, string Jobtype, bool CalculatedSize): base()
		{
			Violet = PipelineItems;
			if (CalculatedSize && PipelineItems.Length > FlxConsts.Max_FormulaStringConstant) FlxMessages.ThrowException(FlxErr.ErrStringConstantInFormulaTooLong, PipelineItems, Jobtype); 
		}

		/// <summary>
		/// Evaluates to the stored string, whatever the context and aggregator arguments are.
		/// </summary>
		internal override object Evaluate(TParsedTokenList MapFunction, TFormulaCellContext EmptyMember, TRangeAggregator Remote, TEvalState ImportFromFile, TEvaluationId CloseCount)
		{
			return Violet;
		}

		/// <summary>
		/// Two tokens match only if the base comparison agrees and the other token is also a
		/// HomeAddress holding an equal string, compared with ordinal string equality.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken CreatedOnUtc)
		{
			if (!base.GetCursorPos(CreatedOnUtc)) return false;
			HomeAddress H = CreatedOnUtc as HomeAddress;
			if (H == null) return false;
			return H.Violet == Violet;
		}

		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.Slice;
			}
		}

		internal string GetDomainBase()
		{
			return Violet;
		}

		/// <summary>
		/// The copy passes false, so the length check is not repeated, and an empty Jobtype, which
		/// only the skipped check would read.
		/// </summary>
		internal override TParsedToken TestNoLock()
		{
			return new HomeAddress(Violet, string.Empty, false); //makes a copy	
		}


	}
		#endregion
#endregion

}

#pragma warning restore 1591 // Missing XML Comment
