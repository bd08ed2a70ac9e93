/*
 * Maps names to ATransientSet entries, matching names case-insensitively by ordinal comparison.
 */
namespace FlexCel.Report
{
	using System.Collections.Generic;
	using System;

	internal sealed class XmlCodec : Dictionary<string, ATransientSet>
	{
		public XmlCodec(): base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
