/*
 * Hyperbolic cosine of the argument through Math.Cosh; for example, 0 gives 1.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class RevertsSample:TUnaryNumberFunction
	{
		internal RevertsSample(TParsedTokenKind Rvus, TFunctionAndCache CollectionID):base(Rvus, CollectionID) {}
		
		
		protected override object MinusKey1(double Number3, bool Value6)
		{
			return Math.Cosh(Number3);
		}
	}
}
