/*
 * Gives a string-keyed dictionary of GROUP_AFFINITY values its own type name.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class SpeakHelper : Dictionary<string, GROUP_AFFINITY>
	{
		public SpeakHelper()
		{
		}
	}
}
