using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// Stores <i>any</i> object in the global _inner_ parameter table for use within
	/// all xlsx templates.
	/// </summary>
	/// <seealso cref="CoreTick"/>
	/// <seealso cref="WeeklyCalendar"/>
	internal sealed class Artist : Dictionary<string, TOneCellValue>
	{
		/// <summary>
		/// Parameter names are matched ignoring case.
		/// </summary>
		public Artist() : base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
