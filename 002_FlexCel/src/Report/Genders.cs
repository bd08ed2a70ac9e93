using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// Case insensitive dictionary of FakeContext.
	/// </summary>
	internal sealed class Genders: Dictionary<string, FakeContext>
	{
		/// <summary>
		/// Keys are compared ordinally with case ignored, so "Name" and "NAME" hit the same entry.
		/// </summary>
		public Genders(): base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}
}
