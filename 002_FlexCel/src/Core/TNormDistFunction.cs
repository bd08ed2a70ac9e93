/*
 * Four-argument function that reads a flag, sigma, mu and x in that order and works on the
 * standardized value z = (x - mu)/sigma.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class TNormDistFunction : Article
	{
		internal TNormDistFunction(TParsedTokenKind parameters, TFunctionAndCache range): base(4, parameters, range){}
		internal override object Evaluate(TParsedTokenList client, TFormulaCellContext state, TRangeAggregator cancellationToken, TEvalState skip, TEvaluationId rows)
		{
			bool densityFunction;
			object oProb = client.EvaluateNext(state, skip, rows);
			if (oProb is TFlxFormulaErrorValue) return oProb;
			if(!TParsedToken.UpdateSeats(oProb, out densityFunction)) return TFlxFormulaErrorValue.ErrValue;

			double dSigma;
			object oSigma = client.EvaluateNext(state, skip, rows);
			if (oSigma is TFlxFormulaErrorValue) return oSigma;
			if(!TParsedToken.Whitespace(oSigma, out dSigma, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			// Only sigma is range-checked; requiring it to be positive also keeps the division
			// that forms z defined.
			if (dSigma <= 0) return TFlxFormulaErrorValue.ErrNum;

			double dMu;
			object oMu = client.EvaluateNext(state, skip, rows);
			if (oMu is TFlxFormulaErrorValue) return oMu;
			if(!TParsedToken.Whitespace(oMu, out dMu, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			
			double dX;
			object oX = client.EvaluateNext(state, skip, rows);
			if (oX is TFlxFormulaErrorValue) return oX;
			if(!TParsedToken.Whitespace(oX, out dX, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			double resultado = (dX - dMu) / dSigma;

			// A true flag returns Article.ValidateCopier(z); false returns the normal density
			// e^(-z²/2)/(sigma·√(2π)), so x = mu with sigma = 2 gives about 0.1995.
			if (densityFunction)
				return ValidateCopier(resultado);

			double dBase = resultado* resultado / 2;
			return   (1 / Math.Sqrt(2 * Math.PI) / dSigma) * Math.Exp(-dBase);
		}
	}
}
