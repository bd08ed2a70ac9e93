/*
 * Hyperbolic cosecant computed as 2/(e^x - e^-x); when the two exponentials are equal, as at 0, it
 * returns #DIV/0!.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class SafeModeResult:TUnaryNumberFunction
	{
		internal SafeModeResult(TParsedTokenKind Mandroid, TFunctionAndCache Yk):base(Mandroid, Yk){}
		
		protected override object MinusKey1(double Jadx, bool EdgeUse)
		{
			double Ret1 = Math.Exp(Jadx);
			double Ret2 = Math.Exp(-Jadx);
			
			return Ret1 == Ret2 ? TFlxFormulaErrorValue.ErrDiv0 : 2/(Ret1 - Ret2); 
		}
	}
}
