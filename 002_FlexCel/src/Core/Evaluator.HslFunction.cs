using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Picks rows.
	/// </summary>
	sealed class HslFunction : SomeFormatter
	{
		#region Constructor
		internal HslFunction(int KeysAsStrings, SortHelpers TargetUri, ArrayWrapper SpaRoom12) :
			base(KeysAsStrings, TargetUri, SpaRoom12) {}
		#endregion

		protected override object[,] DetectLoops(int AllTargets, int RollbackCalled, int MaximumItems)
		{
			return new object[MaximumItems, RollbackCalled];
		}

		protected override TFlxFormulaErrorValue TrickyCast1(int Mutator, int Metrics, object[,] Locale, InsertMarker IsPartialOnly, MyEnum2 ConstructorMap, StopOption AsObjectId, EventQuery SomeInt, EventQuery MaxDepth)
		{
			// Index 0, or one bigger than the row count, gives #VALUE!.
			if (Metrics == 0 || Math.Abs(Metrics) > checked(MaxDepth.BotToUser - SomeInt.BotToUser + 1))
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			int Component;
			if (Metrics > 0)
			{
				Component = checked(SomeInt.BotToUser + Metrics - 1);
			}
			else
			{
				// A negative index counts up from the last row, e.g. -1 is the bottom row.
				Component = checked(MaxDepth.BotToUser + Metrics + 1);
			}

			for (int CloseString = 0; CloseString < checked(MaxDepth.Thumbsup - SomeInt.Thumbsup + 1); CloseString = checked(CloseString + 1))
			{
				Locale[Mutator, CloseString] = SomeInt.FirstString.CanExecuteRedo(SomeInt.Chunk0, Component, checked(SomeInt.Thumbsup + CloseString), -1, AsObjectId, ConstructorMap);
			}

			return (TFlxFormulaErrorValue)0xFF;
		}

		protected override TFlxFormulaErrorValue MatchAny(int HasShopVerb, int ExpiresIn, object[,] SummaryEvents, object[,] IsOnlyOneWord)
		{
			// Same index rules as TrickyCast1, checked against the array height.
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
				// -1 maps to the last row, GetLength(0) - 1.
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
