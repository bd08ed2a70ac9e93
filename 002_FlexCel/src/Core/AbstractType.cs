using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class AbstractType:TUnaryNumberFunction
	{
		internal AbstractType(TParsedTokenKind Controlled, TFunctionAndCache MetodoPagamento):base(Controlled, MetodoPagamento) {}
		
		/// <summary>
		/// Inverse hyperbolic cosine, ln(x + sqrt(x+1)·sqrt(x-1)). For example, 1 gives 0; below 1 it is #NUM!.
		/// </summary>
		protected override object MinusKey1(double R3, bool Canbeclassitems)
		{
			if (R3 < 1) return TFlxFormulaErrorValue.ErrNum;
			return Math.Log(R3 + Math.Sqrt(R3 + 1) * Math.Sqrt(R3 - 1));
		}
	}
}
