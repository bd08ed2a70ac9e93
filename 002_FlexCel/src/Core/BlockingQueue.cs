/*
 * Chooses between two argument expressions by a condition. When the condition is a scalar, only
 * the chosen branch is evaluated; when it is an array, both branches are evaluated. Evaluate and
 * ReadResolution follow the same steps: record argument positions, evaluate the condition, then
 * pick one branch or merge the branch results cell by cell. InvokeMethod evaluates a branch with
 * EvaluateNextWith and an aggregator, while CreateThunk uses TestMonthShift. Each branch helper
 * moves the list to the branch and then back, so the list's final position does not depend on the
 * branch taken.
 */
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Schema;

namespace FlexCel.Core
{
	internal sealed class BlockingQueue: TFunctionToken
	{
		internal BlockingQueue(int TypeId, TParsedTokenKind RatingCount, TFunctionAndCache PageLocation) : base(TypeId, RatingCount, PageLocation)
		{ }

		internal override object Evaluate(TParsedTokenList IsReadOnly, TFormulaCellContext Answer, TRangeAggregator Counter5, TEvalState ParentId, TEvaluationId Dbtype)
		{
			// Positions are recorded with AssignTest before each Retrieve. The false branch's
			// position is taken first and only moved past when there are more than two arguments,
			// and a false from Retrieve ends with #N/A.
			int FalsePos = IsReadOnly.AssignTest();
			if (FArgCount > 2 && !IsReadOnly.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

			int TruePos = IsReadOnly.AssignTest();
			if (!IsReadOnly.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

			object Condition = IsReadOnly.EvaluateNext(Answer, ParentId, Dbtype);
			if (Condition is TFlxFormulaErrorValue) return Condition;

			// An empty condition counts as false, so it selects the false branch.
			if (Condition == null) Condition = false;

			object[,] Arr1;
			if (IsBaseProperty(Condition, out Arr1))
			{
				// With an array condition both branches are evaluated, with no aggregator, because
				// different cells may pick different branches.
				object t2 = InvokeMethod(true, TruePos, FalsePos, IsReadOnly, Answer, null, ParentId, Dbtype);
				object t3 = InvokeMethod(false, TruePos, FalsePos, IsReadOnly, Answer, null, ParentId, Dbtype);
				object[,] Arr2 = t2 as object[,];
				object[,] Arr3 = t3 as object[,];
				object[,] Result;
				AddKeywords(ref Arr1, ref Arr2, ref Arr3, Condition, t2, t3, out Result);
				for (int R = 0; R < Result.GetLength(0); R++)
					for (int C = 0; C < Result.GetLength(1); C++)
					{
						// A cell whose condition does not convert keeps the error from
						// ShowLineMargin instead of a branch value. For example, a condition array
						// whose first cell is true and second false takes its first cell from the
						// true branch's result and its second from the false branch's.
						Result[R, C] = ShowLineMargin(UpperCaseTest(Arr1, R, C));
						if (Result[R, C] is bool)
						{
							if ((bool)Result[R, C])
								Result[R, C] = UpperCaseTest(Arr2, R, C);
							else
								Result[R, C] = UpperCaseTest(Arr3, R, C);
						}
					}

				return SetFullName(Result);
			}

			object Result1 = ShowLineMargin(Condition);
			if (!(Result1 is bool)) return Result1;

			// Only here is the caller's aggregator passed on, since only one branch is evaluated.
			return InvokeMethod((bool)Result1, TruePos, FalsePos, IsReadOnly, Answer, Counter5, ParentId, Dbtype);
		}

		internal override object ReadResolution(TParsedTokenList IsMasterResult, TFormulaCellContext ReferenceCount, TEvalState AString, TEvaluationId SiteUrl)
		{
			int FalsePos = IsMasterResult.AssignTest();
			if (FArgCount > 2 && !IsMasterResult.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

			int TruePos = IsMasterResult.AssignTest();
			if (!IsMasterResult.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

			object Condition = IsMasterResult.EvaluateNext(ReferenceCount, AString, SiteUrl);
			if (Condition is TFlxFormulaErrorValue) return Condition;

			if (Condition == null) Condition = false;

			object[,] Arr1;
			if (IsBaseProperty(Condition, out Arr1))
			{
				object t2 = CreateThunk(true, TruePos, FalsePos, IsMasterResult, ReferenceCount, AString, SiteUrl);
				object t3 = CreateThunk(false, TruePos, FalsePos, IsMasterResult, ReferenceCount, AString, SiteUrl);
				object[,] Arr2 = t2 as object[,];
				object[,] Arr3 = t3 as object[,];
				object[,] Result;
				AddKeywords(ref Arr1, ref Arr2, ref Arr3, Condition, t2, t3, out Result);
				for (int R = 0; R < Result.GetLength(0); R++)
					for (int C = 0; C < Result.GetLength(1); C++)
					{
						Result[R, C] = ShowLineMargin(UpperCaseTest(Arr1, R, C));
						if (Result[R, C] is bool)
						{
							if ((bool)Result[R, C])
								Result[R, C] = UpperCaseTest(Arr2, R, C);
							else
								Result[R, C] = UpperCaseTest(Arr3, R, C);
						}
					}

				return SetFullName(Result);
			}

			object Result1 = ShowLineMargin(Condition);
			if (!(Result1 is bool)) return Result1;

			return CreateThunk((bool)Result1, TruePos, FalsePos, IsMasterResult, ReferenceCount, AString, SiteUrl);
		}

		/// <summary>
		/// Errors pass through unchanged; any other value that CtorNullString cannot turn into a
		/// bool becomes #VALUE!.
		/// </summary>
		internal static object ShowLineMargin(object IsCached)
		{
			if (IsCached is TFlxFormulaErrorValue) return IsCached;
			bool r;
			if (!CtorNullString(IsCached, out r)) return TFlxFormulaErrorValue.ErrValue;
			return r;
		}

		private object InvokeMethod(bool CancelText, int EventTypes, int Tasklist, TParsedTokenList Length, TFormulaCellContext SourceVersion, TRangeAggregator RogueProperty, TEvalState Secondaries, TEvaluationId HasBeenFlushed)
		{
			int EndPos = Length.AssignTest();
			if (CancelText)
			{
				Length.FillProperties(EventTypes);
				object r = Length.EvaluateNextWith(SourceVersion, RogueProperty, Secondaries, HasBeenFlushed);
				Length.FillProperties(EndPos);
				return r;
			}
			else if (FArgCount >= 3)
			{
				Length.FillProperties(Tasklist);
				object r = Length.EvaluateNextWith(SourceVersion, RogueProperty, Secondaries, HasBeenFlushed);
				Length.FillProperties(EndPos);
				return r;
			}
			// With fewer than three arguments, a false condition yields false without evaluating
			// anything.
			return false;
		}
		/// <summary>
		/// Works like InvokeMethod but evaluates with TestMonthShift and takes no aggregator.
		/// </summary>
		private object CreateThunk(bool NumberOfYields, int StartDate, int KeepRule, TParsedTokenList RequestUri, TFormulaCellContext GrandChild, TEvalState DisplayFlags, TEvaluationId DetailTable)
		{
			int EndPos = RequestUri.AssignTest();
			if (NumberOfYields)
			{
				RequestUri.FillProperties(StartDate);
				object r = RequestUri.TestMonthShift(GrandChild, DisplayFlags, DetailTable);
				RequestUri.FillProperties(EndPos);
				return r;
			}
			else if (FArgCount >= 3)
			{
				RequestUri.FillProperties(KeepRule);
				object r = RequestUri.TestMonthShift(GrandChild, DisplayFlags, DetailTable);
				RequestUri.FillProperties(EndPos);
				return r;
			}

			return false;
		}

	}
}
