/*
 * Maps names to Launchpad2 entries, with keys compared ordinally and without regard to case.
 */
using System;
using System.Collections.Generic;
namespace FlexCel.Report
{
	internal sealed class Connected: Dictionary<string, Launchpad2>
	{
	    public Connected():
            base(StringComparer.OrdinalIgnoreCase)
		{
		}

	}

}
