using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
/// <summary>
/// Stores the user defined formats by name.
/// </summary>
/// <seealso cref="CoreTick"/>
/// <seealso cref="WeeklyCalendar"/>
internal sealed class AtomSpecs: Dictionary<string, TFlexCelUserFormat>
{
	/// <summary>
	/// Format names are matched ignoring case.
	/// </summary>
	public AtomSpecs()
		: base(StringComparer.OrdinalIgnoreCase)
	{
	}
}}
