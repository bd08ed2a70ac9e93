/*
 * Maps names to user functions, with names compared case-insensitively by ordinal rules.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	class IndexOrder:Dictionary<string,TFlexCelUserFunction>
	{
		public IndexOrder():base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
