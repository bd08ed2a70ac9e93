/*
 * Converts radians to degrees by dividing by pi and multiplying by 180; for example, pi gives 180.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class ChromedEnpoint:TUnaryNumberFunction
	{
		internal ChromedEnpoint(TParsedTokenKind Upper, TFunctionAndCache Axb):base(Upper, Axb) {}
		
		protected override object MinusKey1(double Test1, bool Test2)
		{
			return Test1 / Math.PI * 180;
		}
	}
}
