using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class AbstractType:TypeRankPair
	{
		internal AbstractType(SortHelpers Controlled, ArrayWrapper MetodoPagamento):base(Controlled, MetodoPagamento) {}
		
		/// <summary>
		/// Inverse hyperbolic cosine, ln(x + sqrt(x+1)·sqrt(x-1)). For example, 1 gives 0.
		/// </summary>
		protected override object GetMethodSpec(double R3, bool Canbeclassitems)
		{
			return Math.Log(R3 + Math.Sqrt(R3 + 1) * Math.Sqrt(R3 - 1));
		}
	}
}
