/*
 * A hash set of ConstantCast values, with a helper that fetches a report's CodeOnly set.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class LayerActions: HashSet<ConstantCast>
	{
		internal static LayerActions OnResponse(FlexCelReport MinVersion)
		{
			// A null report gives null, not an empty set.
			if (MinVersion == null) return null;

			return MinVersion.CodeOnly;
		}

		public LayerActions()
			: base()
		{

		}
	}
}
