using System.Collections.Generic;
using FlexCel.Core;

#if(WPF)
#endif

namespace FlexCel.Report
{
	class Constructor : HashSet<CookieValue>
	{
		internal static Constructor IsFalse(FlexCelReport report)
		{
			if (report == null)
				return null;
			return report.Unchecked;
		}
	}
}
