/*
 * Maps names to AbstractParser instances, matching keys without regard to case.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal sealed class ContentFolder:Dictionary<string,AbstractParser>
	{
		public ContentFolder():base(StringComparer.OrdinalIgnoreCase)
		{
		}


	}
}
