/*
 * Dictionary of objects keyed by string, where keys compare ordinally and ignore case.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal sealed class RegexCache : Dictionary<string, object>
	{
		public RegexCache()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
