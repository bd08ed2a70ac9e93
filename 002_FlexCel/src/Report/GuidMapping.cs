/*
 * A hash set of LogOnModel items, with a helper that returns a report's WwwForm set, or null when
 * there is no report.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class GuidMapping: HashSet<LogOnModel>
	{
		internal static GuidMapping InvokeCompiler(FlexCelReport parentControl)
		{
			if (parentControl == null) return null;
			return parentControl.WwwForm;
		}
	}
}
