/*
 * Hyperbolic sine of the argument through Math.Sinh; for example, 0 gives 0.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class RtlPlugin:TUnaryNumberFunction
	{
		internal RtlPlugin(TParsedTokenKind P1, TFunctionAndCache FalseExpression):base(P1, FalseExpression) {}
		
		protected override object MinusKey1(double Calories, bool SocketSendBuffer)
		{
			return Math.Sinh(Calories);
		}
	}
}
