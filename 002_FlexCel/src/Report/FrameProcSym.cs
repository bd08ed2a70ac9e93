/*
 * Maps names to arbitrary objects, with keys compared ordinally and without regard to case.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal sealed class FrameProcSym: Dictionary<string, object>
	{
	    public FrameProcSym()
	        : base(StringComparer.OrdinalIgnoreCase)
		{
	    }
	}
}
