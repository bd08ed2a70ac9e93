/*
 * Secant: returns 1/cos(x) for x in radians, or #DIV/0! when the cosine comes out exactly zero.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class BraceStyle:TUnaryNumberFunction
	{
		internal BraceStyle(TParsedTokenKind Chase, TFunctionAndCache LAG):base(Chase, LAG){}
	
		protected override object MinusKey1(double Context, bool SignedExpr)
		{
			double Ret = Math.Cos(Context);
			return Ret == 0 ? TFlxFormulaErrorValue.ErrDiv0 : 1/Ret;
		}
	}
}
