/*
 * MouseHandler passes on its argument only when ReadFile yields a string, and gives an empty
 * string otherwise. Launchpad evaluates its argument with BusEvents forced on and MapDefined
 * cleared, then converts the result to a number. When MapDefined was set and Equality3 holds, an
 * array result is first mapped element by element through Murmur2Unsafe.DeleteUser.
 */
using System;

namespace FlexCel.Core
{
	#region Nested

	internal sealed class MouseHandler : TFunctionToken
	{
		internal MouseHandler(TParsedTokenKind node, TFunctionAndCache info)
			: base(1, node, info)
		{
		}

		internal override object Evaluate(TParsedTokenList tokens,
			TFormulaCellContext context, TRangeAggregator address,
			TEvalState state, TEvaluationId stack)
		{
			object l = tokens.EvaluateNext(context, state, stack);
			if (l is TFlxFormulaErrorValue) return l;

			string s = TParsedToken.ReadFile(l, context.Dates1904) as string;
			if (s == null) return string.Empty; //Excel returns an empty string when pasing any non string.

			return s;

		}
	}
	#endregion

	#region Nested

	internal sealed class Launchpad : TFunctionToken
	{
		internal Launchpad(TParsedTokenKind node, TFunctionAndCache info)
			: base(1, node, info)
		{
		}

		internal override object Evaluate(TParsedTokenList tokens,
			TFormulaCellContext context, TRangeAggregator address,
			TEvalState state, TEvaluationId stack)
		{
			object obj;
			// The finally block restores the caller's BusEvents, even on an early error return or
			// an exception.
			bool lastValueBusEvents = state.BusEvents;
			state.BusEvents = true;
			try
			{
				// Cleared so that a true value afterwards can only come from evaluating this
				// argument.
				state.MapDefined = false;
				obj = tokens.EvaluateNext(context, state, stack);
				if (obj is TFlxFormulaErrorValue) return obj;
			}
			finally
			{
				state.BusEvents = lastValueBusEvents;
			}

			
			if (obj is object[,] resArr && state.MapDefined && TParsedToken.Equality3(resArr))
			{
				var oAr = new object[resArr.GetLength(0), resArr.GetLength(1)];
				for (int r = 0; r < resArr.GetLength(0); r++)
				{
					for (int c = 0; c < resArr.GetLength(1); c++)
					{
						oAr[r, c] = ToNumber(context, Murmur2Unsafe.DeleteUser(context, address, state, stack, resArr[r, c]));
					}
				}
				return oAr;
			}

			return ToNumber(context, obj);
		}

		/// <summary>
		/// Booleans give 1 or 0, and DateTime values give serial numbers. Doubles pass through, and
		/// anything else, such as text, gives 0.
		/// </summary>
		private static object ToNumber(TFormulaCellContext context, object value)
		{
			object res = TParsedToken.ReadFile(value, context.Dates1904);
			if (res is bool)
			{
				if ((bool)res) return 1d;
				return 0d;
			}

			if (res is DateTime) return FlxDateTime.ToOADate((DateTime)res, context.Dates1904);
			if (res is double) return res;
			return 0d;
		}
	}
	#endregion

}
