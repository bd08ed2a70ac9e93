using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	/// <summary>
	/// Exponential distribution, arguments read last to first: cumulative flag, lambda, x.
	/// </summary>
	internal sealed class MatchName: LeafShort
	{
		internal MatchName(SortHelpers parameters, ArrayWrapper range): base(3, parameters, range){}
		internal override object HashSettings(BaseClass client, InsertMarker state, CastTask cancellationToken, StopOption skip, MyEnum2 rows)
		{
			bool densityFunction;
			object oProb = client.InsertItemAt(state, skip, rows);
			if (oProb is TFlxFormulaErrorValue) return oProb;
			if(!CheckIdWindow.HandleEsc(oProb, out densityFunction)) return TFlxFormulaErrorValue.ErrValue;

			double dLambda;
			object oLambda = client.InsertItemAt(state, skip, rows);
			if (oLambda is TFlxFormulaErrorValue) return oLambda;
			if(!CheckIdWindow.SetHint(oLambda, out dLambda, state.PageWrite)) return TFlxFormulaErrorValue.ErrValue;
			if (dLambda <= 0) return TFlxFormulaErrorValue.ErrNum;

			double dX;
			object oX = client.InsertItemAt(state, skip, rows);
			if (oX is TFlxFormulaErrorValue) return oX;
			if(!CheckIdWindow.SetHint(oX, out dX, state.PageWrite)) return TFlxFormulaErrorValue.ErrValue;
			// Negative x is rejected rather than given zero density.
			if (dX < 0) return TFlxFormulaErrorValue.ErrNum;

			// The flag selects the cumulative 1−e^(−λx). Example: λ=1, x=1 gives about 0.632.
			if (densityFunction) return 1 - Math.Exp(-dLambda * dX);

			// Density λ·e^(−λx).
			return dLambda*Math.Exp(-dLambda*dX);
		}
	}
}
