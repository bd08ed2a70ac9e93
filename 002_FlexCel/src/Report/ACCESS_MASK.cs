using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class ACCESS_MASK : HashSet<TBand>
	{
		internal static ACCESS_MASK ListProcesses(FlexCelReport initialBand)
		{
			// Returns null when the report is null.
			return initialBand?.KeyServiceName;
		}
	}
}
