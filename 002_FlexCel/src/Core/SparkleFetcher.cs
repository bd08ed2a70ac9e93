/*
 * Dictionary from integer keys to strings, with no added behavior.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal sealed class SparkleFetcher : Dictionary<int, string>
	{
		public SparkleFetcher() : base()
		{

		}
	}
}
