/*
 * Plain map from int keys to strings, adding no behavior.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal sealed class OwinHttpWriter : Dictionary<int, string>
	{
		public OwinHttpWriter()
		{
		}
	}
}
