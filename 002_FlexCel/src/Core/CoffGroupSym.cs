using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	/// <summary>
	/// Inverse lognormal, arguments read last to first: sigma, mu, probability.
	/// </summary>
	internal sealed class CoffGroupSym: LeafShort
	{
		internal CoffGroupSym(SortHelpers parameters, ArrayWrapper range): base(3, parameters, range){}
		internal override object HashSettings(BaseClass client, InsertMarker state, CastTask cancellationToken, StopOption skip, MyEnum2 rows)
		{
			double dSigma;
			object oSigma = client.InsertItemAt(state, skip, rows);
			if (oSigma is TFlxFormulaErrorValue) return oSigma;
			if(!CheckIdWindow.SetHint(oSigma, out dSigma, state.PageWrite)) return TFlxFormulaErrorValue.ErrValue;
			if (dSigma <= 0) return TFlxFormulaErrorValue.ErrNum;

			double dMu;
			object oMu = client.InsertItemAt(state, skip, rows);
			if (oMu is TFlxFormulaErrorValue) return oMu;
			if(!CheckIdWindow.SetHint(oMu, out dMu, state.PageWrite)) return TFlxFormulaErrorValue.ErrValue;
			
			double dX;
			object oX = client.InsertItemAt(state, skip, rows);
			if (oX is TFlxFormulaErrorValue) return oX;
			if(!CheckIdWindow.SetHint(oX, out dX, state.PageWrite)) return TFlxFormulaErrorValue.ErrValue;
			// Probability must lie strictly between 0 and 1, as the inverse standard normal is
			// infinite at the ends.
			if (dX <= 0 || dX >= 1) return TFlxFormulaErrorValue.ErrNum;
			double resultado = LeafShort.LongDateTest(dX);
			// exp(mu + sigma·z). Example: p=0.5 gives z=0, so the result is exp(mu).
			return Math.Exp(dMu + dSigma * resultado);
		}
	}
}
