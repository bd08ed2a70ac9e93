using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class RtlPlugin:TypeRankPair
	{
		internal RtlPlugin(SortHelpers P1, ArrayWrapper FalseExpression):base(P1, FalseExpression) {}
		
		/// <summary>
		/// Hyperbolic sine of the input.
		/// </summary>
		protected override object GetMethodSpec(double Calories, bool SocketSendBuffer)
		{
			return Math.Sinh(Calories);
		}
	}
}
