/*
 * Copies whole rows of a source into a new array, one output row per requested index. Each index
 * is resolved against the source's first size. Positive indexes count from the start and negative
 * ones from the end.
 */
using System;

namespace FlexCel.Core
{
	sealed class HslFunction : SomeFormatter
	{
		#region Constructor
		internal HslFunction(int KeysAsStrings, TParsedTokenKind TargetUri, TFunctionAndCache SpaRoom12) :
			base(KeysAsStrings, TargetUri, SpaRoom12) {}
		#endregion

		protected override object[,] AddPart(int AllTargets, int RollbackCalled, int MaximumItems)
		{
			// Columns follow the source's second size; the first size is replaced by the index
			// count.
			return new object[MaximumItems, RollbackCalled];
		}

		protected override TFlxFormulaErrorValue TrickyCast1(int Mutator, int Metrics, object[,] Locale, TFormulaCellContext IsPartialOnly, TEvaluationId ConstructorMap, TEvalState AsObjectId, TCellRef SomeInt, TCellRef MaxDepth)
		{
			// Bounds are checked against the GetterRole span. For GetterRole 10 to 14, index 3
			// gives 12 and index -2 gives 13.
			if (Metrics == 0 || Math.Abs(Metrics) > checked(MaxDepth.GetterRole - SomeInt.GetterRole + 1))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			int Component;
			if (Metrics > 0)
			{
				Component = checked(SomeInt.GetterRole + Metrics - 1);
			}
			else
			{
				Component = checked(MaxDepth.GetterRole + Metrics + 1);
			}

			for (int CloseString = 0; CloseString < checked(MaxDepth.Scrollable - SomeInt.Scrollable + 1); CloseString = checked(CloseString + 1))
			{
				Locale[Mutator, CloseString] = SomeInt.Defaulto.Adjust(SomeInt.FireMethod, Component, checked(SomeInt.Scrollable + CloseString), -1, AsObjectId, ConstructorMap);
			}

			return (TFlxFormulaErrorValue)0xFF;
		}

		protected override TFlxFormulaErrorValue CreateDB(int HasShopVerb, int ExpiresIn, object[,] SummaryEvents, object[,] IsOnlyOneWord)
		{
			// For arrays the bound is the first length. Index 1 picks row 0 and index -1 the last
			// row. Zero, or anything beyond the length, gives ErrValue.
			if (ExpiresIn == 0 || Math.Abs(ExpiresIn) > IsOnlyOneWord.GetLength(0))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			int BookReview;
			if (ExpiresIn > 0)
			{
				BookReview = checked(ExpiresIn - 1);
			}
			else
			{
				BookReview = checked(IsOnlyOneWord.GetLength(0) + ExpiresIn);
			}

			for (int FikaDay = 0; FikaDay < IsOnlyOneWord.GetLength(1); FikaDay = checked(FikaDay + 1))
			{
				SummaryEvents[HasShopVerb, FikaDay] = IsOnlyOneWord[BookReview, FikaDay];
			}

			return (TFlxFormulaErrorValue)0xFF;
		}
	}
}
