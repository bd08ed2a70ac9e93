using System;
using System.Collections.Generic;

#pragma warning disable 1591
namespace FlexCel.Report
{
#if (MONOTOUCH || MONOANDROID || COREIOS || COREANDROID)
#else
[Serializable()]
#endif
	internal sealed class VenueSearch : Dictionary<string, TFlexCelUserFunction>
	{
		public VenueSearch()
			: base(StringComparer.OrdinalIgnoreCase) 
		{
		}
	}
}
