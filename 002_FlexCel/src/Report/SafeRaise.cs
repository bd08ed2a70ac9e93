using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
/// <summary>
/// Stores user defined functions
/// </summary>
/// <seealso cref="CoreTick"/>
internal sealed class SafeRaise : Dictionary<string, TFlexCelUserFunction>
{
	/// <summary>
	/// Function names are matched ignoring case.
	/// </summary>
	public SafeRaise()
		: base(StringComparer.OrdinalIgnoreCase)
	{
	}
}
}
