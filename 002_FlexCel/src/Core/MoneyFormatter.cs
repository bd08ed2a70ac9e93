/*
 * Hyperbolic secant computed as 2/(e^x + e^-x), returning #DIV/0! if that sum is exactly zero; for
 * example, 0 gives 2/2 = 1.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core 
{
	internal sealed class MoneyFormatter:TUnaryNumberFunction
	{
		internal MoneyFormatter(TParsedTokenKind Boeing, TFunctionAndCache PreferenceHandler):base(Boeing, PreferenceHandler){}
		
		protected override object MinusKey1(double Entiiyname, bool ArrayListEcho)
		{
			double Ret1 = Math.Exp(Entiiyname);
			double Ret2 = Math.Exp(-Entiiyname);
			
			return Ret1 + Ret2 == 0 ? TFlxFormulaErrorValue.ErrDiv0 : 2/(Ret1 + Ret2); 


		}
	}
}
