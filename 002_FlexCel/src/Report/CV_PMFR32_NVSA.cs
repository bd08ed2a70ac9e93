using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// A case-insensitive dictionary of user-defined functions.
	/// </summary>
	internal sealed class CV_PMFR32_NVSA:  Dictionary<string, TFlexCelUserFunction>
	{
		/// <summary>
		/// Function names are looked up ignoring case, using ordinal comparison.
		/// </summary>
		public CV_PMFR32_NVSA(): base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	/// <summary>
	/// A case-insensitive dictionary of strings.
	/// </summary>
	internal sealed class MinifyAssets: Dictionary<string, string>
	{
		public MinifyAssets(): base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
