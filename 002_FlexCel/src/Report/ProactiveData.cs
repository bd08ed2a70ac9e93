/*
 * Maps names to user formats, matching names case-insensitively with ordinal comparison.
 */
namespace FlexCel.Report
{
	using System.Collections.Generic;
	using System;
	using FlexCel.Core;

	internal sealed class ProactiveData : Dictionary<string, TFlexCelUserFormat>
	{
		public ProactiveData(): base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
