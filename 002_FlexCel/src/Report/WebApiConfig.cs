/*
 * Maps names to FakeRouteCache entries, with keys compared ordinally and without regard to case.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	#region WebApiConfig
	internal sealed class WebApiConfig: Dictionary<string, FakeRouteCache>
	{
		#region Constructor
		public WebApiConfig()
			:base(StringComparer.OrdinalIgnoreCase)
		{
		}
		#endregion		
	}
	#endregion
}
