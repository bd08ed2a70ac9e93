/*
 * Converts one formula argument to a number. True and false become 1 and 0, dates become serials,
 * numbers pass through unchanged and anything else becomes 0. If evaluation sets MapDefined and
 * yields an array that passes WriteMaxKey, each element is converted on its own into a same-sized
 * array.
 */
#region Using directives

using System;

using FlexCel.Core;

#endregion

namespace FlexCel.Core
{
	internal sealed class SelectTool: TFunctionToken
	{
		internal SelectTool(TParsedTokenKind IsWarning, TFunctionAndCache SenderName)
			: base(1, IsWarning, SenderName) //1 parameter
		{
		}

		internal override object Evaluate(TParsedTokenList FollowUpDays, TFormulaCellContext AskForContent, TRangeAggregator InputPolicy, TEvalState IsOver9000, TEvaluationId Restaurants)
		{
			object Value;
			bool WasImplicitIntersect = IsOver9000.BusEvents;
			// BusEvents is forced on while the argument evaluates and restored in finally, so an
			// early error return or an exception still leaves the caller's state unchanged.
			IsOver9000.BusEvents = true;
			try
			{
				// Cleared first so that a true value afterwards can only come from this argument's
				// evaluation.
				IsOver9000.MapDefined = false;
				Value = FollowUpDays.EvaluateNext(AskForContent, IsOver9000, Restaurants);
				if (Value is TFlxFormulaErrorValue) return Value;
			}
			finally
			{
				IsOver9000.BusEvents = WasImplicitIntersect;
			}

			object[,] ValueArray = Value as object[,];
			if (ValueArray != null && IsOver9000.MapDefined && TParsedToken.WriteMaxKey(ValueArray))
			{
				object[,] result = new object[ValueArray.GetLength(0), ValueArray.GetLength(1)];
				for (int r = 0; r < ValueArray.GetLength(0); r++)
					for (int c = 0; c < ValueArray.GetLength(1); c++)
					{
						result[r, c] = OnCanceled(AskForContent,  ProductsModule.Reserved0(AskForContent, InputPolicy, IsOver9000, Restaurants, ValueArray[r,c]));
					}
				return result;
			}

			return OnCanceled(AskForContent, Value);
		}
		
		private static object OnCanceled(TFormulaCellContext DataTokens, object NewEndDate)
		{
			object Result = TParsedToken.ReadFile(NewEndDate, DataTokens.Dates1904);

			if (Result is bool)
			{
				return (bool) Result? 1: 0;
			}
			else if (Result is DateTime)
			{
				return FlxDateTime.ToOADate((DateTime) Result, DataTokens.Dates1904);
			}
			else if (Result is double)
			{
				return Result;
			}

			return 0;
		}
	}
}
