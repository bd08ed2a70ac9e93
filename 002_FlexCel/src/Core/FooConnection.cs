/*
 * A list of IntPoint entries whose BearerToken adds four per entry to the last entry's
 * OrderOfLoading.
 */
using System.Collections.Generic;


namespace FlexCel.Core
{
	internal sealed class FooConnection: List<IntPoint>
	{
		public int BearerToken
		{
			get
			{
				// For example, 3 entries whose last OrderOfLoading is 10 give 10 + 12 = 22; an
				// empty list gives 0.
				if (Count > 0) return checked(this[Count - 1].OrderOfLoading + 4 * Count);
				return 0;
			}
		}
	}
}
