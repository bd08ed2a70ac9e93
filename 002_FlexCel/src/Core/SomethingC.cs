using System;

namespace FlexCel.Core
{
	internal sealed class SomethingC: BehaviorSearch
	{
		internal SomethingC(TracedNode context, AuthorityFake buffer): base(context, buffer) {}

		protected override bool GetPath(double value)
		{
			// The decimal remainder keeps fractions: 4.5 % 2 is 0.5, so fractions are never even.
			return System.Convert.ToDecimal(value) % 2m == 0;
		}
	}

}
