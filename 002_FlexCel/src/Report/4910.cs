/*
 * Three dictionaries keyed by string that ignore case through ordinal comparison, so keys
 * differing only in letter case are treated as the same entry.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
 {
	internal sealed class BasicTagger : Dictionary<string, object>
	{
		public BasicTagger()
			  : base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	internal sealed class Settable : Dictionary<string, TOneCellValue>
	{
		public Settable()
			  : base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	internal sealed class RejectOrder : Dictionary<string, ClassWithArray>
	{
		public RejectOrder()
			  : base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
