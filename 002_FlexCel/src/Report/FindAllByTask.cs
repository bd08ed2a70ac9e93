/*
 * Maps names to user functions, matching names case-insensitively with ordinal comparison.
 */
namespace FlexCel.Report
{
	using System.Collections.Generic;
	using System;

	internal sealed class FindAllByTask : Dictionary<string, TFlexCelUserFunction>
	{
		public FindAllByTask(): base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
