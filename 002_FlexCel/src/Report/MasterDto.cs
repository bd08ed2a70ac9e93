/*
 * A string-to-string dictionary whose keys match by ordinal comparison that ignores case.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal sealed class MasterDto: Dictionary<string, string>
	{
		public MasterDto():
			base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
