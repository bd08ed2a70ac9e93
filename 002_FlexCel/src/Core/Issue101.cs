using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	/// <summary>
	/// Normal distribution. Arguments are read last to first: the cumulative flag, then sigma, mu
	/// and x.
	/// </summary>
	internal sealed class Issue101 : LeafShort
	{
		internal Issue101(SortHelpers parameters, ArrayWrapper range): base(4, parameters, range){}
		internal override object HashSettings(BaseClass client, InsertMarker state, CastTask cancellationToken, StopOption skip, MyEnum2 rows)
		{
			bool densityFunction;
			object oProb = client.InsertItemAt(state, skip, rows);
			if (oProb is TFlxFormulaErrorValue) return oProb;
			if(!CheckIdWindow.HandleEsc(oProb, out densityFunction)) return TFlxFormulaErrorValue.ErrValue;

			double dSigma;
			object oSigma = client.InsertItemAt(state, skip, rows);
			if (oSigma is TFlxFormulaErrorValue) return oSigma;
			if(!CheckIdWindow.SetHint(oSigma, out dSigma, state.PageWrite)) return TFlxFormulaErrorValue.ErrValue;
			// A zero sigma would divide by zero in the standardisation below, so it is rejected
			// with #NUM.
			if (dSigma <= 0) return TFlxFormulaErrorValue.ErrNum;

			double dMu;
			object oMu = client.InsertItemAt(state, skip, rows);
			if (oMu is TFlxFormulaErrorValue) return oMu;
			if(!CheckIdWindow.SetHint(oMu, out dMu, state.PageWrite)) return TFlxFormulaErrorValue.ErrValue;
			
			double dX;
			object oX = client.InsertItemAt(state, skip, rows);
			if (oX is TFlxFormulaErrorValue) return oX;
			if(!CheckIdWindow.SetHint(oX, out dX, state.PageWrite)) return TFlxFormulaErrorValue.ErrValue;

			// Standardised value z. Example: x=12, mu=10, sigma=2 gives z=1.
			double resultado = (dX - dMu) / dSigma;

			// When the flag is true the cumulative value of z is returned, not the density.
			if (densityFunction)
				return ValidateCopier(resultado);

			double dBase = resultado* resultado / 2;
			// Density exp(-z²/2)/(sigma·√(2π)); for z=1, sigma=2 this is about 0.121.
			return   (1 / Math.Sqrt(2 * Math.PI) / dSigma) * Math.Exp(-dBase);
		}
	}
}
