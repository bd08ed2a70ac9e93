/*
 * Maps names to TFlexCelUserFunction entries, matching names ordinally and ignoring case.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal sealed class NotJson3 : Dictionary<string,TFlexCelUserFunction>
	{
		public NotJson3():
			base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
	
}
