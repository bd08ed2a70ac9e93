using System;

namespace FlexCel.Core
{
	internal sealed class SomethingC: BehaviorSearch
	{
		internal SomethingC(TParsedTokenKind context, TFunctionAndCache buffer): base(context, buffer) {}

		protected override bool GetPath(double value)
		{
			// The fraction is cut off first, so 4.5 counts as 4 and is even.
			return System.Math.Truncate(System.Convert.ToDecimal(value)) % 2m == 0;
		}
	}

}
