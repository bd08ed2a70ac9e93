using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class RevertsSample:TypeRankPair
	{
		internal RevertsSample(SortHelpers Rvus, ArrayWrapper CollectionID):base(Rvus, CollectionID) {}
		
		
		/// <summary>
		/// Hyperbolic cosine of the input.
		/// </summary>
		protected override object GetMethodSpec(double Number3, bool Value6)
		{
			return Math.Cosh(Number3);
		}
	}
}
