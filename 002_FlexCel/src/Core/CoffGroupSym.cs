/*
 * Three-argument function returning exp(mu + sigma * Article.LongDateTest(x)), reading sigma, then
 * mu, then x from the token list.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class CoffGroupSym: Article
	{
		internal CoffGroupSym(TParsedTokenKind parameters, TFunctionAndCache range): base(3, parameters, range){}
		internal override object Evaluate(TParsedTokenList client, TFormulaCellContext state, TRangeAggregator cancellationToken, TEvalState skip, TEvaluationId rows)
		{
			double dSigma;
			object oSigma = client.EvaluateNext(state, skip, rows);
			if (oSigma is TFlxFormulaErrorValue) return oSigma;
			if(!TParsedToken.Whitespace(oSigma, out dSigma, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			// sigma must be positive; mu, read next, has no range check.
			if (dSigma <= 0) return TFlxFormulaErrorValue.ErrNum;

			double dMu;
			object oMu = client.EvaluateNext(state, skip, rows);
			if (oMu is TFlxFormulaErrorValue) return oMu;
			if(!TParsedToken.Whitespace(oMu, out dMu, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			
			double dX;
			object oX = client.EvaluateNext(state, skip, rows);
			if (oX is TFlxFormulaErrorValue) return oX;
			if(!TParsedToken.Whitespace(oX, out dX, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			// x must lie strictly between 0 and 1, so both endpoints give #NUM! before
			// LongDateTest is called.
			if (dX <= 0 || dX >= 1) return TFlxFormulaErrorValue.ErrNum;
			double resultado = Article.LongDateTest(dX);
			return Math.Exp(dMu + dSigma * resultado);
		}
	}
}
