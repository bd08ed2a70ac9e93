/*
 * Returns Schedule.GetValidTypes(n/2, m/2), the upper regularized incomplete gamma, for a whole
 * number n read through DeleteClient with bounds 1 and 10000000000 and a non-negative m.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class FindReferences: Article
	{
		internal FindReferences(TParsedTokenKind parameters, TFunctionAndCache range): base(2, parameters, range){}
		internal override object Evaluate(TParsedTokenList client, TFormulaCellContext state, TRangeAggregator cancellationToken, TEvalState skip, TEvaluationId rows)
		{
			long dN;
			object oN = client.EvaluateNext(state, skip, rows);
			if (oN is TFlxFormulaErrorValue) return oN;
			TFlxFormulaErrorValue error;
			if(!TParsedToken.DeleteClient(oN, 1, 10000000000, true, out dN, out error)) return error;

			double dM;
			object oM = client.EvaluateNext(state, skip, rows);
			if (oM is TFlxFormulaErrorValue) return oM;
			if(!TParsedToken.Whitespace(oM, out dM, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (dM < 0) return TFlxFormulaErrorValue.ErrNum;

			// Dividing by 2.0 keeps an odd n from being truncated; for n = 2 and m = 2 this is
			// GetValidTypes(1, 1) = e^-1, about 0.3679.
			double resultado = Schedule.GetValidTypes(dN/2.0, dM/2);
			if (Double.IsInfinity(resultado) || Double.IsNaN(resultado)) return TFlxFormulaErrorValue.ErrNum;
			return resultado;
		}
	}
}
