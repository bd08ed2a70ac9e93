/*
 * Hyperbolic cotangent computed as (e^x + e^-x)/(e^x - e^-x); when the two exponentials are equal,
 * as at 0, it returns #DIV/0!.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class Session:TUnaryNumberFunction
	{
		internal Session(TParsedTokenKind Aru, TFunctionAndCache Ctorparms):base(Aru, Ctorparms){}
		
		protected override object MinusKey1(double Webproxy, bool LastRewrittenHost)
		{
			double Ret1 = Math.Exp(Webproxy);
			double Ret2 = Math.Exp(-Webproxy);
			
			return Ret1 == Ret2 ? TFlxFormulaErrorValue.ErrDiv0 : (Ret1 + Ret2)/(Ret1 - Ret2); 

		}
	}
}
