/*
 * Set of bands; ListProcesses gives a report's AllBands, or null for none.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class TBandSet : HashSet<TBand>
	{
		internal static TBandSet ListProcesses(FlexCelReport initialBand)
		{
			return initialBand?.AllBands;
		}
	}
}
