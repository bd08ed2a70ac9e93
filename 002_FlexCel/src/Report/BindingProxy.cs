/*
 * Maps names to cell values, matching names case-insensitively by ordinal comparison.
 */
namespace FlexCel.Report
{
	using System.Collections.Generic;
	using System;

	internal sealed class BindingProxy : Dictionary<string, TOneCellValue>
	{
		public BindingProxy(): base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
