/*
 * Inverse hyperbolic cotangent, ln((1+x)/(x-1))/2, defined only for |x| above 1, otherwise #NUM!;
 * for example, 3 gives ln(2)/2.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class FlashProvider:TUnaryNumberFunction
	{
		internal FlashProvider(TParsedTokenKind Aur, TFunctionAndCache NCm):base(Aur, NCm){}
		
		protected override object MinusKey1(double  AllDay, bool D)
		{
			return Math.Abs(AllDay)<=1 ? TFlxFormulaErrorValue.ErrNum : Math.Log((1+AllDay)/(AllDay-1))/2;
		}
	}
}
