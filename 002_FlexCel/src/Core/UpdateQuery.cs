/*
 * Cosecant, 1/sin(x) for x in radians, returning #DIV/0! when the sine comes out exactly zero, as
 * at 0.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class UpdateQuery:TUnaryNumberFunction
	{
		internal UpdateQuery(TParsedTokenKind Servides, TFunctionAndCache Luokka):base(Servides, Luokka) {}
		
		protected override object MinusKey1(double Decorations, bool Section)
		{
			double Ret = Math.Sin(Decorations);
			return Ret == 0 ? TFlxFormulaErrorValue.ErrDiv0 : 1/Ret;
		}
	}
}
