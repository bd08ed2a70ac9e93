/*
 * Maps names to TFlexCelUserFunction objects with ordinal, case-insensitive keys, so "Sum" and
 * "SUM" name the same entry.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal sealed class SslSettings:Dictionary<string, TFlexCelUserFunction>
	{
	    /// <summary>
		/// Defaulted constructor
		/// </summary>
		public SslSettings()
            : base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
