/*
 * Inverse hyperbolic tangent computed as (ln(1+x) - ln(1-x))/2; for example, 0 gives 0.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class NullableEnums:TUnaryNumberFunction
	{
		internal NullableEnums(TParsedTokenKind Address2, TFunctionAndCache MaxCount1):base(Address2, MaxCount1){}

		protected override object MinusKey1(double Mashup, bool Lax)
		{
			return (Math.Log(1+Mashup) - Math.Log(1-Mashup))/2;
		}
	}
}
