using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class ChromedEnpoint:TypeRankPair
	{
		internal ChromedEnpoint(SortHelpers Upper, ArrayWrapper Axb):base(Upper, Axb) {}
		
		/// <summary>
		/// Converts radians to degrees: pi gives 180.
		/// </summary>
		protected override object GetMethodSpec(double Test1, bool Test2)
		{
			return Test1 / Math.PI * 180;
		}
	}
}
