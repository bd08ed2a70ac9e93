/*
 * Matches one value against a list of candidates and returns the result paired with the first
 * equal candidate, with an optional trailing default. TestIsNumber reads the argument positions
 * and evaluates the value. It then hands off to CreateSeed for a scalar, or to ParseStatement for
 * an array, where each cell is matched separately. Evaluate and ReadResolution differ only in the
 * aggregator and in whether results come from EvaluateNextWith or TestMonthShift.
 */
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Schema;

namespace FlexCel.Core
{
	internal sealed class OrderExpired: TFunctionToken
	{
		internal OrderExpired( int CaretDisplay, TParsedTokenKind CanWrite, TFunctionAndCache FooDependency)
			: base(CaretDisplay, CanWrite, FooDependency)
		{
		}

		#region TParsedType Members


		internal override object Evaluate(TParsedTokenList SimpleProperty, TFormulaCellContext Bookmark, TRangeAggregator Queues, TEvalState PrimaryColor, TEvaluationId ListDatabases)
		{
			return TestIsNumber(SimpleProperty, Bookmark, Queues, PrimaryColor, ListDatabases, false);
		}

		private object TestIsNumber(TParsedTokenList ModFlags, TFormulaCellContext IsOrganizer, TRangeAggregator CompileUnits, TEvalState LabelText, TEvaluationId LogOnProvider, bool PrimaryAddress)
		{

			bool InvalidFormulaRecalc;
			// ParseExternal gives one position per argument, with the value to match at the last
			// index and candidate/result pairs below it.
			int[] DefinedName = ParseExternal(ModFlags, out InvalidFormulaRecalc);
			if (InvalidFormulaRecalc) return TFlxFormulaErrorValue.ErrNA;

			int Size = DefinedName.Length - 1;
			ModFlags.FillProperties(DefinedName[Size]);

			object Condition = ModFlags.EvaluateNext(IsOrganizer, LabelText, LogOnProvider);
			if (Condition is TFlxFormulaErrorValue) return Condition;

			if (Condition == null) Condition = false;

			object[,] Arr;

			if (IsBaseProperty(Condition, out Arr))
				return ParseStatement(ModFlags, IsOrganizer, CompileUnits, LabelText, LogOnProvider, DefinedName, Size, ref Condition, ref Arr, PrimaryAddress);

			return CreateSeed(ModFlags, IsOrganizer, CompileUnits, LabelText, LogOnProvider, DefinedName, Size, ref Condition, PrimaryAddress);
		}

		private static object CreateSeed(TParsedTokenList RedirectUrl, TFormulaCellContext SerializedType, TRangeAggregator Headliner, TEvalState IsPublic, TEvaluationId Hotels, int[] LockHandler, int DeclaredKeys, ref object ValueString, bool HasValues)
		{
			// Pairs are walked from the top. With six positions, Size is 5, candidates sit at 4
			// and 2 with results at 3 and 1, and reaching i of 0 returns position 0 as the
			// default. With five positions, i runs 3 then 1, so there is no default and an
			// unmatched value gives #N/A.
			for (int i = DeclaredKeys-1; i>=0; i-=2)
			{
				RedirectUrl.FillProperties(LockHandler[i]);
				object TermsExpanded2 = RedirectUrl.EvaluateNext(SerializedType, IsPublic, Hotels);
				if (i == 0) return TermsExpanded2;
				if (TermsExpanded2 is TFlxFormulaErrorValue) return TermsExpanded2;
				object Condition = CV_prop.ShowLineMargin(OnPromptAsync(ValueString, TermsExpanded2));
				if (!(Condition is bool)) return Condition;

				if ((bool)Condition)
				{
					RedirectUrl.FillProperties(LockHandler[i-1]);

					object ret = HasValues 
						? RedirectUrl.TestMonthShift(SerializedType, IsPublic, Hotels) 
						: RedirectUrl.EvaluateNextWith(SerializedType, Headliner, IsPublic, Hotels);

					// The list is left at LockHandler[0] whichever pair matched.
					RedirectUrl.FillProperties(LockHandler[0]);
					return ret;
				}
			}
			return TFlxFormulaErrorValue.ErrNA;
		}

		private static object OnPromptAsync(object Compiler, object StatsPeriodSec)
		{
			TFlxFormulaErrorValue V2_SIZE;
			int r = SpriteImages(Compiler, StatsPeriodSec, out V2_SIZE);
			// A comparison error other than N_A is returned as it is; otherwise the values match
			// when SpriteImages returns 0.
			if (V2_SIZE != TFlxFormulaErrorValue.N_A) return V2_SIZE;
			return r == 0;
		}

		private static object ParseStatement(TParsedTokenList DbAccessor, TFormulaCellContext StepOver, TRangeAggregator ManagedType, TEvalState ExitKindToken, TEvaluationId OnSerialized, int[] Preferred, int Attempts, ref object ScriptName, ref object[,] RequestID, bool SetupState)
		{

			int RawImageHeight = RequestID.GetLength(0);
			int RawImageWidth = RequestID.GetLength(1);
			object[,] Result = new object[RawImageHeight, RawImageWidth];
			bool[,] CurrentRow = new bool[RawImageHeight, RawImageWidth];
			int CellsRemaining = RawImageWidth * RawImageHeight;

			// Every cell starts as #N/A and keeps it if no candidate matches.
			for (int r = 0; r<Result.GetLength(0); r++)
				for (int c = 0; c < Result.GetLength(1); c++)
					Result[r, c] = TFlxFormulaErrorValue.ErrNA;

			for (int i = Attempts - 1; i >= 0; i -= 2)
			{
				DbAccessor.FillProperties(Preferred[i]);

				object[,] Arr2;
				// At i of 0 no candidate is evaluated: the value array is compared with itself and
				// the list stays at Preferred[0], so a matching cell takes the value found there.
				if (i>0)
				{
					ScriptName = DbAccessor.EvaluateNext(StepOver, ExitKindToken, OnSerialized);
					if (ScriptName is TFlxFormulaErrorValue) return ScriptName;

					DbAccessor.FillProperties(Preferred[i-1]);
					Arr2 = GetResponse(ScriptName);
				}
				else Arr2 = RequestID;

				object Arg = null;
				bool HasArg = false;

				for (int r = 0; r < Result.GetLength(0); r++)
					for (int c = 0; c < Result.GetLength(1); c++)
					{
						if (!CurrentRow[r, c])
						{
							object Condition = CV_prop.ShowLineMargin(OnPromptAsync(UpperCaseTest(RequestID, r, c), UpperCaseTest(Arr2, r, c)));
							if (Condition is bool)
							{
								if ((bool)Condition)
								{
									// Each pair's result is evaluated once, on its first matching
									// cell, and shared by later matches; an array result is
									// indexed by cell.
									if (!HasArg)
									{
										HasArg = true;
										if (SetupState)
											Arg = DbAccessor.TestMonthShift(StepOver, ExitKindToken, OnSerialized);
										else
											Arg = DbAccessor.EvaluateNextWith(StepOver, ManagedType, ExitKindToken, OnSerialized);
									}

									object[,] Arr1 = Arg as object[,];
									if (!ReferenceEquals(Arr1, null)) Result[r, c] = UpperCaseTest(Arr1, r, c);
									else Result[r, c] = Arg;
									CurrentRow[r, c] = true;
									CellsRemaining--;
									// Returns as soon as every cell is settled, skipping the
									// remaining pairs.
									if (CellsRemaining <= 0) return SetFullName(Result);
								}
							}
							else
							{
								// A cell whose comparison is not a bool is closed but keeps #N/A
								// rather than the comparison error.
								CurrentRow[r, c] = true;
								CellsRemaining--;
								if (CellsRemaining <= 0) return SetFullName(Result);
							}
						}
					}
			}

			return SetFullName(Result);
		}

		private static object[,] GetResponse(object TargetKeyword)
		{
			object[,] Arr2 = TargetKeyword as object[,];
			SetName(ref Arr2, TargetKeyword);
			return Arr2;
		}

		internal override object ReadResolution(TParsedTokenList HasText, TFormulaCellContext XrdsAutoAnswer, TEvalState Timezone, TEvaluationId MainQueue)
		{
			return TestIsNumber(HasText, XrdsAutoAnswer, RegSym.ShowFullPaths, Timezone, MainQueue, true);
		}
		#endregion
	}
}
