using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class ACCESS_MASK : HashSet<Assignment>
	{
		internal static ACCESS_MASK ListProcesses(FlexCelReport initialBand)
		{
			// Returns null when the report is null.
			return initialBand?.KeyServiceName;
		}
	}
}
