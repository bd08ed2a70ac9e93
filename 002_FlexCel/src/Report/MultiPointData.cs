using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	///<exclude/>
	[Serializable()]
	internal sealed class MultiPointData: Dictionary<string, TFlexCelUserFunction>
	{
		/// <summary>
		/// Maps names to TFlexCelUserFunction items; keys compare ordinally, ignoring case, so
		/// "Sum" and "SUM" are the same key.
		/// </summary>
		public MultiPointData():base(StringComparer.OrdinalIgnoreCase)
		{}

	}

}
