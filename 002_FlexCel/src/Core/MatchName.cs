/*
 * Three-argument function computing an exponential law from a flag, a positive rate lambda and a
 * non-negative x, read in that order.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class MatchName: Article
	{
		internal MatchName(TParsedTokenKind parameters, TFunctionAndCache range): base(3, parameters, range){}
		internal override object Evaluate(TParsedTokenList client, TFormulaCellContext state, TRangeAggregator cancellationToken, TEvalState skip, TEvaluationId rows)
		{
			bool densityFunction;
			object oProb = client.EvaluateNext(state, skip, rows);
			if (oProb is TFlxFormulaErrorValue) return oProb;
			if(!TParsedToken.UpdateSeats(oProb, out densityFunction)) return TFlxFormulaErrorValue.ErrValue;

			double dLambda;
			object oLambda = client.EvaluateNext(state, skip, rows);
			if (oLambda is TFlxFormulaErrorValue) return oLambda;
			if(!TParsedToken.Whitespace(oLambda, out dLambda, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			// lambda of zero or below gives #NUM!, as does a negative x below.
			if (dLambda <= 0) return TFlxFormulaErrorValue.ErrNum;

			double dX;
			object oX = client.EvaluateNext(state, skip, rows);
			if (oX is TFlxFormulaErrorValue) return oX;
			if(!TParsedToken.Whitespace(oX, out dX, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (dX < 0) return TFlxFormulaErrorValue.ErrNum;

			// A true flag selects the cumulative form 1 - e^(-lambda*x) and false the density
			// lambda*e^(-lambda*x); for lambda = 2 and x = 0.5 these are about 0.632 and 0.736.
			if (densityFunction) return 1 - Math.Exp(-dLambda * dX);

			return dLambda*Math.Exp(-dLambda*dX);
		}
	}
}
