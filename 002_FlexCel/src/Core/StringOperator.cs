/*
 * Formula function that reads a probability p in [0, 1], a count of at least 1 and a non-negative
 * number. For small totals it returns p^count*(1-p)^number times
 * Endpoint.EvenHourDate(number+count-1, count-1); for large totals it returns
 * InputArg.RemoveTest1's value times p.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class StringOperator: Article
	{
		internal StringOperator(int paramCount, TParsedTokenKind parameters, TFunctionAndCache range): base(paramCount, parameters, range){}

		private static double ParseFormData(int number, int count, double p)
		{
			// checked applies only to the integer sums: an overflow in number + count - 1 throws
			// OverflowException, while the double products follow normal floating-point rules.
			return checked(Endpoint.EvenHourDate(number + count - 1, count - 1) * Math.Pow(p, count) * Math.Pow(1-p, number));
		}

		internal override object Evaluate(TParsedTokenList client, TFormulaCellContext state, TRangeAggregator cancellationToken, TEvalState skip, TEvaluationId rows)
		{
			double p;
			object oP = client.EvaluateNext(state, skip, rows);
			if (oP is TFlxFormulaErrorValue) return oP;
			if(!TParsedToken.Whitespace(oP, out p, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			if (p < 0 || p > 1) return TFlxFormulaErrorValue.ErrNum;

			int count;
			object oCount = client.EvaluateNext(state, skip, rows);
			if (oCount is TFlxFormulaErrorValue) return oCount;
			TFlxFormulaErrorValue err;
			if(!TParsedToken.SpecTestSub(oCount, out count, out err)) return err;
			if (count < 1) return TFlxFormulaErrorValue.ErrNum;

			int number;
			object oNumber = client.EvaluateNext(state, skip, rows);
			if (oNumber is TFlxFormulaErrorValue) return oNumber;
			if(!TParsedToken.SpecTestSub(oNumber, out number, out err)) return err;

			if (number < 0) return TFlxFormulaErrorValue.ErrNum;


			// The switch is on number + count - 1: below 1030 the direct product is used, so count
			// = 3 and number = 5 (a total of 7) stay on that path.
			if (checked(number + count - 1) < 1030) return ParseFormData(number, count, p);
			return checked(InputArg.RemoveTest1(count - 1, number + count - 1, p, false)) * p;
		}
	}
}
