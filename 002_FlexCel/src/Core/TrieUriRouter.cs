using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class TrieUriRouter:TypeRankPair
	{
		internal TrieUriRouter(SortHelpers Parameter1, ArrayWrapper Substrings):base(Parameter1, Substrings){}
		
		/// <summary>
		/// Tangent of an angle given in radians.
		/// </summary>
		protected override object GetMethodSpec(double Test, bool Test2)
		{
			return Math.Tan(Test);
		}
	}
}
