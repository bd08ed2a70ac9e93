/*
 * Orders Direction items by their Encoders strings using ordinal, culture-independent,
 * case-sensitive comparison.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class InputHandler: IComparer<Direction>
	{
		#region IComparer Members

		public int Compare(Direction x, Direction y)
		{
			return string.Compare(x.Encoders, y.Encoders, StringComparison.Ordinal);
		}

		#endregion
	}
}
