/*
 * String-to-string map whose keys match case-insensitively by ordinal rules.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	class PatternMatcher:Dictionary<string,string>
	{
		public PatternMatcher():base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
