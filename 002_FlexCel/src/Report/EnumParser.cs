/*
 * A string-keyed dictionary of SpecificWriter values whose key lookups ignore case ordinally.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.Report
{
	internal sealed class EnumParser: Dictionary<string, SpecificWriter>
	{
		public EnumParser(): base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
