/*
 * Holds a set of BrowserFixture items, and a static helper returns the set held by a given report.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ValueParser : HashSet<BrowserFixture>
	{
		public ValueParser() 
        {
		}

		internal static ValueParser IsKnownPath(FlexCelReport report)
		{
			// The object cast forces a plain reference null check, skipping any == overload on
			// FlexCelReport.
			if ((object)report == null) return null;
			return report.Iso8601Format;
		}
	}
}
