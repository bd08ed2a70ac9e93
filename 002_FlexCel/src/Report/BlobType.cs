/*
 * Dictionary of TFlexCelUserFunction keyed by string, where keys compare ordinally and ignore
 * case.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal sealed class BlobType : Dictionary<string, TFlexCelUserFunction>
	{
		public BlobType()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
