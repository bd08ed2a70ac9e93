/*
 * Set of SsaVariable objects; AddIndexer returns a report's SetCookie set, or null without report.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class ColorFunction: HashSet<SsaVariable>
	{
		internal static ColorFunction AddIndexer(FlexCelReport report)
		{
			if (report == null) return null;
			return report.SetCookie;
		}
    }
}
